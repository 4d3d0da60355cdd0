// Read-only view of a competitor's race state, as the track manager hands it out.
public interface GI_RaceTrackManager_CompetitorInfo
{
	string GetDriverName();
	int GetFinalPosition();
	int GetLap();
	float GetBestLapTime();
	float GetCurrentLapTime();
	int GetPosition();
	float GetTotalDistance();
}
