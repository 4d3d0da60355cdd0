// Stand-in for Unity's Collider, BoxCollider and SphereCollider: axis-aligned world bounds only, no physics engine.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		// The nearest Rigidbody up the hierarchy, this object first.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null)
						return r;
				}
				return null;
			}
		}

		/// <summary>
		/// Bounds come from the transform even when the collider is disabled or its object
		/// inactive, while Unity gives an empty box in that case.
		/// </summary>
		public Bounds bounds { get { return WorldBounds(); } }

		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

		public Vector3 ClosestPointOnBounds(Vector3 p)
		{
			Bounds b = bounds;
			Vector3 mn = b.min, mx = b.max;
			return new Vector3(Mathf.Clamp(p.x, mn.x, mx.x), Mathf.Clamp(p.y, mn.y, mx.y), Mathf.Clamp(p.z, mn.z, mx.z));
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		// The box scaled by lossyScale, turned with the transform, and enclosed in an axis-aligned box.
		internal override Bounds WorldBounds()
		{
			Transform t = transform;
			Vector3 s = t.lossyScale, r = t.right, u = t.up, f = t.forward;
			float hx = Mathf.Abs(size.x * s.x) * 0.5f, hy = Mathf.Abs(size.y * s.y) * 0.5f, hz = Mathf.Abs(size.z * s.z) * 0.5f;
			Vector3 e = new Vector3(
				Mathf.Abs(r.x) * hx + Mathf.Abs(u.x) * hy + Mathf.Abs(f.x) * hz,
				Mathf.Abs(r.y) * hx + Mathf.Abs(u.y) * hy + Mathf.Abs(f.y) * hz,
				Mathf.Abs(r.z) * hx + Mathf.Abs(u.z) * hy + Mathf.Abs(f.z) * hz);
			return new Bounds(t.TransformPoint(center), e * 2f);
		}
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
		}
	}
}
