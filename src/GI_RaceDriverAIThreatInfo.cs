using UnityEngine;

/// <summary>
/// Plain data holder with no logic; every field is public and set by whatever code detects the
/// hazard.
/// </summary>
public class GI_RaceDriverAIThreatInfo
{
    public GameObject tiGameObject;       // car or road object

    public Collider tiCollider;     // car (has no trigger attribute)

	public Vector3 tiContact;  // the current contact point

	public float tiDistance; // the distance to the contact point

    public Collider tiTrigger;

    public GameObject tiClosestFrontSpaceObject;

    /// <summary>
    /// Forward offset along the local Z axis, measured relative to the car.
    /// </summary>
    public float tiClosestFrontSpaceObjectLocalZ;
}
