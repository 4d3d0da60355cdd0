/*
 * Makes this object follow Target with a smoothed rotation. Start detaches the object from its
 * parent and seeds the history buffers. Update then sets the rotation to the average of the last
 * ten target rotations, and LateUpdate copies the target position exactly.
 */
using UnityEngine;

public class GI_CarBodySmoothTransform : MonoBehaviour
{
	public Transform Target;
	private Transform MyTransform;	
	/// <summary>
	/// Rotation history with the newest entry at index 0; its length sets how many frames the
	/// rotation is averaged over.
	/// </summary>
	private Quaternion[] RotationKeyFrames = new Quaternion[10];	
	private Vector3[] PositionKeyFrames = new Vector3[1];

	void Start() 
	{
		this.MyTransform = this.transform;
		// With no parent, the world rotation set in Update is not combined with a parent's
		// movement.
		this.MyTransform.parent = null;
		
		if (this.Target != null)
		{
			this.MyTransform.position = this.Target.position;

			// Every slot is seeded with the current rotation, so the first averages do not mix in
			// default all-zero quaternions.
			for(int i = 0; i < this.RotationKeyFrames.Length; i++)
			{
				this.RotationKeyFrames[i] = this.Target.rotation;
			}
			
			for(int i = 0; i < this.PositionKeyFrames.Length; i++)
			{
				this.PositionKeyFrames[i] = this.Target.position;
			}
		}
	}

	void FixedUpdate() 
	{
		if (this.Target == null)
			return;

		for(int i = this.PositionKeyFrames.Length - 1; i > 0; i--)
		{
			this.PositionKeyFrames[i] = this.PositionKeyFrames[i-1];
		}

		this.PositionKeyFrames[0] = this.Target.position;
	}

	void Update() 
	{
		if (this.Target != null) 
		{
			for(int i = this.RotationKeyFrames.Length - 1; i > 0; i--)
			{
				this.RotationKeyFrames[i] = this.RotationKeyFrames[i - 1];
			}

			this.RotationKeyFrames[0] = this.Target.rotation;
				
			// The sum starts at zero, so the first Dot is 0 and the first q is added negated. This
			// still works because q and -q are the same rotation, and later entries are then
			// sign-matched to that running sum.
			Quaternion averageRotation = new Quaternion(0f, 0f, 0f, 0f);
			foreach (Quaternion q in this.RotationKeyFrames)
			{
				// Avoid the problem of handling the quaternion wraparound by negating it if it's more than 180 degrees from the current rotation value
				if (Quaternion.Dot(q, averageRotation) > 0.0f)
				{
					averageRotation.x += q.x; averageRotation.y += q.y; averageRotation.z += q.z; averageRotation.w += q.w;
				}
				else
				{
					averageRotation.x += -q.x; averageRotation.y += -q.y; averageRotation.z += -q.z; averageRotation.w += -q.w;
				}
			}
			
			// Normalizing the sum gives a unit quaternion. If the entries nearly cancel, the code
			// falls back to the newest rotation.
			float magnitude = Mathf.Sqrt(averageRotation.x * averageRotation.x + averageRotation.y * averageRotation.y + averageRotation.z * averageRotation.z + averageRotation.w * averageRotation.w);
			if (magnitude > 0.0001)
			{
				averageRotation.x /= magnitude; averageRotation.y /= magnitude; averageRotation.z /= magnitude; averageRotation.w /= magnitude;
			}
			else
			{
				averageRotation = this.RotationKeyFrames[0];
			}
				
			this.MyTransform.rotation = averageRotation;
		
			Vector3 averagePosition = Vector3.zero;
			foreach (Vector3 p in this.PositionKeyFrames)
			{
				averagePosition += p;
			}
		}
	}

	void LateUpdate()
	{
		// Running in LateUpdate picks up the target's position after it has moved this frame.
		if(this.Target)
		{
			this.MyTransform.position = this.Target.position;
		}
	}
}
