/// <summary>
/// Four race states, from NotInitialized (0) to Racing (3).
/// </summary>
public enum GI_RaceTrackManager_RaceStatus
{
	NotInitialized,
	GetReady,
	Countdown,
	Racing
}
