using UnityEngine;

/// <summary>
/// Starts the shared menu music when the profile screen loads.
/// </summary>
public class GI_SceneManager_Profile : MonoBehaviour {

	void Awake() {
		
		GI_AudioManager audioManager = GI_AudioManager.Instance;
		 
		if (audioManager != null) {
		
			audioManager.PlayMusic("Game Music 2", 3, true);	
							
		} // end if
		
	} // end Awake
	
} // end GI_SceneManager_Profile
