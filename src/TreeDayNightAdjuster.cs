/*
 * Tints a tree material with DaytimeColor or NightimeColor to follow the track manager's time of
 * day. Each frame it compares that value with its cache and sets _Color only when the value
 * changes.
 */
using UnityEngine;

public class TreeDayNightAdjuster : MonoBehaviour
{
	public Color DaytimeColor;
	public Color NightimeColor;
	
	private GI_RaceTrackManager TrackManager;
	private Material SurfaceMaterial;
	private GI_RaceTrackManager_TimeOfDay TimeOfDay;
	
	void Awake()
    {
		this.TrackManager = GI_RaceTrackManager.Instance;
		this.SurfaceMaterial = this.renderer.material;
		this.TimeOfDay = GI_RaceTrackManager_TimeOfDay.Day;

		this.SurfaceMaterial.SetColor("_Color", this.DaytimeColor);
    }
	
    void Update()
	{
		if (this.SurfaceMaterial == null || this.TrackManager == null)
			return;
		
		GI_RaceTrackManager_TimeOfDay TOD = this.TrackManager.TimeOfDay;
		// Visibility is not tracked here, so only time-of-day changes cause a material write.
		if (this.TimeOfDay != TOD)
		{
			if (TOD == GI_RaceTrackManager_TimeOfDay.Day)
			{
				this.SurfaceMaterial.SetColor("_Color", this.DaytimeColor);
			}
			else
			{
				// Any time of day other than Day uses the night tint.
				this.SurfaceMaterial.SetColor("_Color", this.NightimeColor);
			}
							
			this.TimeOfDay = TOD;
		}
	}
}
