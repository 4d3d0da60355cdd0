/*
 * Turns an emissive surface on whenever the track is not both in Day and Clear conditions. Each
 * frame it polls the track manager's time of day and visibility, and writes to the material only
 * when either value differs from the cached pair.
 */
using UnityEngine;

public class Lamps : MonoBehaviour
{
	private GI_RaceTrackManager TrackManager;
	private Material EmissiveSurface;
	private GI_RaceTrackManager_TimeOfDay TimeOfDay;
	private GI_RaceTrackManager_Visibility Visibility;
	public float Intensity = 50f;
	public Color VMOffColor = Color.black;
	public Color VMOnColor = Color.white;
	
	void Awake()
    {
		this.TrackManager = GI_RaceTrackManager.Instance;
		// renderer.material gives this renderer its own material instance, so changes here do not
		// touch other objects that share the material.
		this.EmissiveSurface = this.renderer.material;
		// The cache starts at Day and the material starts in the off state to match. Visibility
		// keeps its default enum value, so the first Update may apply the state again.
		this.TimeOfDay = GI_RaceTrackManager_TimeOfDay.Day;

		this.EmissiveSurface.SetFloat("_Intensity", 0f);
		this.EmissiveSurface.SetColor("_VMColor", this.VMOffColor);
    }
	
    void Update()
	{
		if (this.EmissiveSurface == null || this.TrackManager == null)
			return;
		
		GI_RaceTrackManager_TimeOfDay TOD = this.TrackManager.TimeOfDay;
		GI_RaceTrackManager_Visibility VIS = this.TrackManager.Visibility;
		if (this.TimeOfDay != TOD || this.Visibility != VIS)
		{
			// Only Day together with Clear switches the lamp off. For example, Day with any other
			// visibility turns it on.
			if (TOD == GI_RaceTrackManager_TimeOfDay.Day && VIS == GI_RaceTrackManager_Visibility.Clear)
			{
				this.EmissiveSurface.SetFloat("_Intensity", 0f);
				this.EmissiveSurface.SetColor("_VMColor", this.VMOffColor);
			}
			else
			{
				this.EmissiveSurface.SetFloat("_Intensity", this.Intensity);
				this.EmissiveSurface.SetColor("_VMColor", this.VMOnColor);
			}
							
			this.TimeOfDay = TOD;
			this.Visibility = VIS;
		}
	}
}
