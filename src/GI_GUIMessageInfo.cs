using UnityEngine;

public class GI_GUIMessageInfo
{
	#region /***** PUBLIC VARIABLES AND PROPERTIES *****/
	// THE CONTROLLER USED FOR DETERMINING WHEN TO REMOVE THE MESSAGE
	public GI_RaceDriverAbstractController TheController = null;
	
	// MESSAGE INFO
	public string TheMessage;
	/// <summary>
	/// Seconds the message stays shown; zero is the default.
	/// </summary>
	public float TheDuration = 0.0f;
	#endregion
}
