/// <summary>
/// Day, the zero default, or Night.
/// </summary>
public enum GI_RaceTrackManager_TimeOfDay
{
	Day,
	Night
}
