/*
 * Serializable pairing of a waypoint transform with an animation curve and move speed.
 */
using UnityEngine;
using System;

[Serializable()]
public class GI_CameraWaypointAnimator_Waypoint
{
	public Transform Waypoint;
	public AnimationCurve Curve;
	public float MoveSpeed = 0.001f;
}
