/*
 * Holds distances, planes and a direction for a track section's two walls.
 */
using UnityEngine;

public class GI_RaceTrackManager_TrackData {

	public float LeftWallDistance;
	public float RightWallDistance;
	
	public Plane LeftWallPlane, RightWallPlane;
	
	public Vector3 Direction;
								
}
