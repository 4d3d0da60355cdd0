/// <summary>
/// Three navigation modes, with LineFollowing as the zero default.
/// </summary>
public enum GI_RaceDriverNavigationMode
{
	LineFollowing,
	Recovery,
	SpeedAveraging
}
