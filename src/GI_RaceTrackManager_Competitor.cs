/*
 * Holds one competitor's race record: object and controller links, lap, distance, position, lap
 * times, final result, points and retirement. Its getters clamp raw values: the lap reads at least
 * 1, total distance is never negative, and the current lap time reads 0 before lap 1.
 */
using UnityEngine;

public class GI_RaceTrackManager_Competitor : GI_RaceTrackManager_CompetitorInfo {
	
	//Object Info
	public Transform ObjectTransform;
	public GI_RaceDriverAbstractController Controller;

	// Race Info
	public int CurrentLap;
	public float CurrentLapDistance;
	public int CurrentPosition;
	public float TotalDistance;
	
	// Times
	public float BestLapTime;
	public float CurrentLapTime;
	
	// Final Position in race
	public int FinalPosition;
	
	// Driver Name
	public string DriverName;
	
	// Reference for managing class
	public int GameManagerID;
	
	// For persistent game world
	public int BonusPoints;
	public int FinalPoints;
	
	// For persistent game world
	public bool Retired;

	public GI_RaceTrackManager_Competitor()
	{
		ObjectTransform = null;
		Controller = null;
		CurrentLap = 0;
		CurrentLapDistance = 0.0f;
		CurrentPosition = 0;
		TotalDistance = 0.0f;
		BestLapTime = 0.0f;
		CurrentLapTime = 0.0f;
		FinalPosition = 0;
		FinalPoints = 0;
		BonusPoints = 0;
		DriverName = string.Empty;
		Retired = false;
		// Starts at -1 until a managing class assigns an ID.
		GameManagerID = -1;
	}
	
	// Query Methods
	public int GetPosition(){return CurrentPosition;}
	public int GetFinalPosition(){return FinalPosition;}
	/// <summary>
	/// Before the first lap is counted, CurrentLap is 0 but 1 is reported.
	/// </summary>
	public int GetLap(){return Mathf.Max(1,CurrentLap);}
	public float GetLapDistance(){return CurrentLapDistance;}
	public float GetTotalDistance(){return Mathf.Max(TotalDistance,0.0f);}
	public float GetBestLapTime(){return BestLapTime;}
	public float GetCurrentLapTime(){return (CurrentLap < 1) ? 0.0f : CurrentLapTime;}
	public string GetDriverName(){return DriverName;}
}
