using UnityEngine;

/// <summary>
/// Sets up the closing credits scene: a cinematic race with no race HUD, and only the music track
/// audible.
/// </summary>
public class GI_SceneManager_ClosingCredits : MonoBehaviour {

	// The mandatory game manager for important game data
	private GI_GameManager GameManager;
	// The mandatory audio manager for sound effects
	private GI_AudioManager AudioManager;

	void Awake() {

		// As usual
		GameManager = GI_GameManager.Instance; 
		AudioManager = GI_AudioManager.Instance;
		
		if (GameManager != null) {
		
			GameManager.RenderRaceGUI = false;
			GameManager.PlayStartSequence = true;
			GameManager.RaceType = GI_GameManager_RaceType.Cinematic;
								
		} // end if
		
		if (AudioManager != null) {
		
			// Only the music track is audible here. The scene and Track1 tracks are muted but stay
			// enabled.
			AudioManager.SetTrackVolume(GI_AudioTrack.Music, 1);
			AudioManager.SetTrackVolume(GI_AudioTrack.Scene, 0);
			AudioManager.SetTrackVolume(GI_AudioTrack.Track1, 0);

			// Fades the song in over 3 seconds and loops it.
			AudioManager.PlayMusic("GI Racing Song", 3, true);	
							
		} // end if		
		
	} // end Awake
	
} // end GI_SceneManager_ClosingCredits
