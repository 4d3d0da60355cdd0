using UnityEngine;
using System;
using System.Collections.Generic;

// Moves its object through Waypoints in order. Each leg runs from the pose the object had when
// the leg began to the target waypoint's pose, at the target's MoveSpeed (legs per second) and
// eased by its Curve (linear when it is null or has no keys). Reaching waypoint i targets i+1
// and then reports i to the registered callbacks; after the last one the object stays put.
public class GI_CameraWaypointAnimator : MonoBehaviour
{
	public List<GI_CameraWaypointAnimator_Waypoint> Waypoints = new List<GI_CameraWaypointAnimator_Waypoint>();

	private int Target;
	private float Progress;
	private Vector3 FromPosition;
	private Quaternion FromRotation;
	private Action<int> WaypointChanged;

	void Start()
	{
		SetCurrentWaypoint(0);
	}

	void Update()
	{
		if (Target >= Waypoints.Count)
			return;

		GI_CameraWaypointAnimator_Waypoint wp = Waypoints[Target];
		Progress = Mathf.Min(1.0f, Progress + wp.MoveSpeed * Time.deltaTime);
		float eased = (wp.Curve != null && wp.Curve.length > 0) ? wp.Curve.Evaluate(Progress) : Progress;
		if (wp.Waypoint != null)
		{
			transform.position = Vector3.Lerp(FromPosition, wp.Waypoint.position, eased);
			transform.rotation = Quaternion.Slerp(FromRotation, wp.Waypoint.rotation, eased);
		}

		if (Progress >= 1.0f)
			Reached(Target);
	}

	// The next target is set before the callbacks run, so a callback may redirect the camera.
	private void Reached(int index)
	{
		SetCurrentWaypoint(index + 1);
		if (WaypointChanged != null)
			WaypointChanged(index);
	}

	public void RegisterCameraWaypointChangeCallback(Action<int> callback)
	{
		WaypointChanged += callback;
	}

	// Makes waypoint index the next target, starting from the current pose.
	public void SetCurrentWaypoint(int index)
	{
		Target = index;
		Progress = 0.0f;
		FromPosition = transform.position;
		FromRotation = transform.rotation;
	}

	// Jumps to the current target at once, reports it and heads for the next one.
	public void AdvanceWaypoint()
	{
		if (Target >= Waypoints.Count)
			return;

		Transform t = Waypoints[Target].Waypoint;
		if (t != null)
		{
			transform.position = t.position;
			transform.rotation = t.rotation;
		}
		Reached(Target);
	}

	public void AddWaypoint(Transform waypoint, float speed)
	{
		GI_CameraWaypointAnimator_Waypoint wp = new GI_CameraWaypointAnimator_Waypoint();
		wp.Waypoint = waypoint;
		wp.MoveSpeed = speed;
		Waypoints.Add(wp);
	}
}
