using UnityEngine;

/// <summary>
/// Used by scenes with no special setup: a cinematic start with no race HUD, and music and scene
/// audio both at full volume.
/// </summary>
public class GI_SceneManager_Default : MonoBehaviour {

	// The mandatory game manager for important game data
	private GI_GameManager GameManager;
	// The mandatory audio manager for sound effects
	private GI_AudioManager AudioManager;
	
	// Use this for initialization
	void Awake () {

		GameManager = GI_GameManager.Instance; 
		AudioManager = GI_AudioManager.Instance;
		
		if (GameManager != null) {
		
			GameManager.RenderRaceGUI = false;
			GameManager.PlayStartSequence = true;
			GameManager.RaceType = GI_GameManager_RaceType.Cinematic;
								
		} // end if
		
		if (AudioManager != null) {
		
			AudioManager.SetTrackVolume(GI_AudioTrack.Music, 1);
			// Unlike the closing credits, scene audio stays audible here.
			AudioManager.SetTrackVolume(GI_AudioTrack.Scene, 1);
			AudioManager.SetTrackVolume(GI_AudioTrack.Track1, 0);

			AudioManager.PlayMusic("Game Music 1", 3, true);	
							
		} // end if
		
	} // end Awake
	
} // end GI_SceneManager_Default
