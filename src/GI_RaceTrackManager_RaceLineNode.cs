/*
 * One race-line point across a track interface: T is its fraction between the left and right
 * walls, plus its position and target speed.
 */
using UnityEngine;

[System.Serializable]
public class GI_RaceTrackManager_RaceLineNode {

	public float T;
	public Vector3 Position;
	public float Speed;
	
	public GI_RaceTrackManager_RaceLineNode()
	{
		T = 0.5f;
		Position = Vector3.zero;
		Speed = 100.0f;
	}
	
	/// <summary>
	/// Scales Speed by the track manager's TrackPerformanceFactor when one exists, otherwise
	/// returns Speed unchanged.
	/// </summary>
	public float GetProcessedSpeed()
	{
		if (GI_RaceTrackManager.Instance)
		{
			return Speed * GI_RaceTrackManager.Instance.TrackPerformanceFactor;	
		}
		
		return Speed;
	}
	
}
