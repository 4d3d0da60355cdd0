/// <summary>
/// Clear, the zero default, or LightFog.
/// </summary>
public enum GI_RaceTrackManager_Visibility
{
	Clear,
	LightFog
}
