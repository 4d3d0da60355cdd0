/*
 * Sets up a preview stage. Awake puts the game manager in Preview mode with no race GUI or start
 * sequence, turns off scene and track audio, loops music, and loads the current track's scene;
 * Update returns to the main menu while Menu is held.
 */
using UnityEngine;

public class GI_SceneManager_NextStage : MonoBehaviour {

	void Awake() {
	
		GI_GameManager gameManager = GI_GameManager.Instance; 
		GI_AudioManager audioManager = GI_AudioManager.Instance;
		
		if (gameManager != null) {
		
			gameManager.RenderRaceGUI = false;
			gameManager.PlayStartSequence = false;
			gameManager.RaceType = GI_GameManager_RaceType.Preview;
								
		} // end if
		
		if (audioManager != null) {
		
			audioManager.SetTrackEnabled(GI_AudioTrack.Scene, false);
			audioManager.SetTrackEnabled(GI_AudioTrack.Track1, false);

			audioManager.SetTrackVolume(GI_AudioTrack.Music, 1);
			audioManager.PlayMusic("Game Music 2", 3, true);	
							
		} // end if
		
		if (Application.isPlaying && gameManager != null) {
			
			// The track scene is loaded additively, so it joins this scene rather than replacing
			// it.
			Application.LoadLevelAdditiveAsync(gameManager.GetCurrentTrackInfo().SceneName);
		
		} // end if
		
	} // end Awake
	
	void Update() {
	
		if (Input.GetButton("Menu") && GI_GameManager.Instance != null) {
		
			GI_GameManager.Instance.ShowMainMenu();
		
		} // end if
	
	} // end Update
	
} // end GI_SceneManager_NextStage
