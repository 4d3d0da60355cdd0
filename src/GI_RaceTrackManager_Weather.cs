/// <summary>
/// Dry, the zero default, or Wet.
/// </summary>
public enum GI_RaceTrackManager_Weather
{
	Dry,
	Wet
}
