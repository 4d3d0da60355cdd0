using UnityEngine;
using System.Collections;

/// <summary>
/// Fades the warning screen in, holds it until a key is pressed or the time runs out, fades it out,
/// then opens quick race selection.
/// </summary>
public class GI_SceneManager_ControllerWarning : MonoBehaviour {

	public Material FadeOutMaterial;
	
	// Use this for initialization
	void Start () {

		if (FadeOutMaterial != null) {
		
			// Starts fully black (alpha 1), so the fade-in reveals the warning.
			FadeOutMaterial.SetColor("_Color", Color.black);	
		
		} // end if
		
		StartCoroutine(ShowMessage());
		
	} // end Start
	
	private IEnumerator ShowMessage() {
	
		const float fadeTime = 1;
		const float displayTime = 5;
		
		float timer = 0;

		while (timer < fadeTime) {
			
			timer += Time.deltaTime;
			
			FadeOutMaterial.SetColor("_Color", new Color(0,0,0, 1 - Mathf.Clamp01(timer/fadeTime)));

			yield return null;			

		} // end while
		
		timer = 0;
		
		while (timer < displayTime) {

			// Any key skips the rest of the hold, but the fade-out still runs.
			if (Input.anyKeyDown) { // if the player presses anything, end the message
				
				break;
				
			} // end if
			
			timer += Time.deltaTime;
			
			yield return null;			
		
		} // end while		

		timer = 0;
		
		while (timer < fadeTime) {
			
			timer += Time.deltaTime;
			
			FadeOutMaterial.SetColor("_Color", new Color(0,0,0, Mathf.Clamp01(timer/fadeTime)));

			yield return null;			

		} // end while		
	
		if (GI_GameManager.Instance != null) {
		
			GI_GameManager.Instance.ShowQuickRaceSelection();
			
		}	
		
	} // end ShowMessage
	
} // end GI_SceneManager_ControllerWarning
