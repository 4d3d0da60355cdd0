/*
 * Switches a neon sign material between a day look and a night look. It checks the track manager
 * each frame and rewrites the material only when time of day or visibility changes. Only time of
 * day decides which look is used.
 */
using UnityEngine;

public class NeonSign : MonoBehaviour
{
	public float NightimeIntensity = 50f;
	public Color DaytimeReflectColor;
	public Color NightimeReflectColor;
	public Color VMOffColor = Color.black;
	public Color VMOnColor = Color.white;
	
	private GI_RaceTrackManager TrackManager;
	private Material SurfaceMaterial;
	private GI_RaceTrackManager_TimeOfDay TimeOfDay;
	private GI_RaceTrackManager_Visibility Visibility;
	
	void Awake()
    {
		this.TrackManager = GI_RaceTrackManager.Instance;
		this.SurfaceMaterial = this.renderer.material;
		this.TimeOfDay = GI_RaceTrackManager_TimeOfDay.Day;

		// The day values are applied up front so the material matches the cached Day state before
		// the first Update.
		this.SurfaceMaterial.SetFloat("_Intensity", 1f);
		this.SurfaceMaterial.SetColor("_ReflectColor", this.DaytimeReflectColor);
		this.SurfaceMaterial.SetColor("_VMColor", this.VMOffColor);
    }
	
    void Update()
	{
		if (this.SurfaceMaterial == null || this.TrackManager == null)
			return;
		
		GI_RaceTrackManager_TimeOfDay TOD = this.TrackManager.TimeOfDay;
		GI_RaceTrackManager_Visibility VIS = this.TrackManager.Visibility;
		// A visibility change alone also enters this block, but it writes the same look again
		// because the branch below checks only TOD.
		if (this.TimeOfDay != TOD || this.Visibility != VIS)
		{
			if (TOD == GI_RaceTrackManager_TimeOfDay.Day)
			{
				this.SurfaceMaterial.SetFloat("_Intensity", 1f);
				this.SurfaceMaterial.SetColor("_ReflectColor", this.DaytimeReflectColor);
				this.SurfaceMaterial.SetColor("_VMColor", this.VMOffColor);
			}
			else
			{
				// Any value other than Day uses the night look: higher intensity, the night
				// reflect color and VMOnColor.
				this.SurfaceMaterial.SetFloat("_Intensity", this.NightimeIntensity);
				this.SurfaceMaterial.SetColor("_ReflectColor", this.NightimeReflectColor);
				this.SurfaceMaterial.SetColor("_VMColor", this.VMOnColor);
			}
							
			this.TimeOfDay = TOD;
			this.Visibility = VIS;
		}
	}
}
