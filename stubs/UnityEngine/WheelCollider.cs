// Stand-in for Unity's WheelCollider and its structs: a ground ray plus the motor, brake and steering that Physics.Simulate applies.
namespace UnityEngine
{
	public struct JointSpring
	{
		public float spring;
		public float damper;
	}

	// Kept as set; the plain physics has no tyre slip.
	public struct WheelFrictionCurve
	{
		public float extremumSlip { get; set; }
		public float extremumValue { get; set; }
		public float asymptoteSlip { get; set; }
		public float asymptoteValue { get; set; }
		public float stiffness { get; set; }
	}

	public struct WheelHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider collider { get; set; }
		public float force { get; set; }
	}

	public sealed class WheelCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public float suspensionDistance { get; set; } = 0.3f;
		public JointSpring suspensionSpring { get; set; } = new JointSpring { spring = 35000f, damper = 4500f };
		public float mass { get; set; } = 1f;
		public WheelFrictionCurve forwardFriction { get; set; }
		public WheelFrictionCurve sidewaysFriction { get; set; }
		public float motorTorque { get; set; }
		public float brakeTorque { get; set; }
		public float steerAngle { get; set; }
		public float rpm { get; internal set; }
		public bool isGrounded { get { return grounded; } }

		bool grounded;
		WheelHit hit;

		public bool GetGroundHit(out WheelHit h)
		{
			h = grounded ? hit : new WheelHit();
			return grounded;
		}

		internal override Bounds WorldBounds() { return new Bounds(transform.position, Vector3.one * (2f * radius)); }

		// Casts down from the wheel's position, radius + suspensionDistance + 0.1 long, onto solid colliders of other bodies.
		internal void Cast(System.Collections.Generic.List<Collider> cols, System.Collections.Generic.List<Rigidbody> bodies, Rigidbody own)
		{
			RaycastHit h;
			grounded = Physics.Cast(transform.position, -transform.up, 0f, radius + suspensionDistance + 0.1f, -1, cols, bodies, own, out h);
			hit = grounded ? new WheelHit { point = h.point, normal = h.normal, collider = h.collider } : new WheelHit();
		}

		// Force is the wheel's share of the body's weight.
		internal void SetLoad(float force)
		{
			if (grounded)
				hit.force = force;
		}
	}
}
