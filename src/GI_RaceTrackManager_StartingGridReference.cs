/*
 * Pairs a starting-grid scene object with the race-line index it belongs to.
 */
using UnityEngine;

[System.Serializable]
public class GI_RaceTrackManager_StartingGridReference {
	public GameObject ReferenceObject;
	public int RaceLineIndex;
	
	public GI_RaceTrackManager_StartingGridReference()
	{
		ReferenceObject = null;
		RaceLineIndex = 0;
	}
	
	public GI_RaceTrackManager_StartingGridReference(GameObject refObject, int raceLineIndex)
	{
		ReferenceObject = refObject;
		RaceLineIndex = raceLineIndex;
	}
}
