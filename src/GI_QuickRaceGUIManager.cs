/*
 * Draws only a background texture for the quick race screen, on every GUI pass and also in the
 * editor. In Offset mode it fits a 1920x1280 image to the screen width and centres it vertically;
 * otherwise it stretches it to the full screen height.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GI_QuickRaceGUIManager : MonoBehaviour 
{
	#region /***** PUBLIC VARIABLES AND PROPERTIES *****/
	// QUICK RACE SETUP
	public GI_GUIResultsFitMode FitMode;
	public GUISkin MySkin;
	public Texture2D BackgroundTexture;
	#endregion



	#region /***** PRIVATE VARIABLES AND PROPERTIES *****/
	private float Offset = 0.0f;
	#endregion



	#region /***** GUI FUNCTIONS *****/
	private void OnGUI()
	{
		Screen.showCursor = true;
		GUI.skin = this.MySkin;

		float BasisScreenSpace;
		if (this.FitMode == GI_GUIResultsFitMode.Offset)
		{
			// At 1920x1080 the basis height is 1280, so Offset is -100 and the image overflows
			// equally at top and bottom.
			BasisScreenSpace = 1280.0f * (Screen.width / 1920.0f);
			Offset = (Screen.height - BasisScreenSpace) / 2.0f;
		}
		else
		{
			BasisScreenSpace = Screen.height;
			Offset = 0.0f;
		}
		if (this.BackgroundTexture)
		{
			Rect TextRect = new Rect(0, this.Offset, Screen.width, BasisScreenSpace);

			GUI.DrawTexture(TextRect, this.BackgroundTexture);
		}
	}
	#endregion
}
