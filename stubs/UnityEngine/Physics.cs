// Stand-in for Unity's Physics, RaycastHit, Collision and ContactPoint: bounds-based casts, plain stepping and contact messages.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform
		{
			get
			{
				Rigidbody r = rigidbody;
				return r != null ? r.transform : collider != null ? collider.transform : null;
			}
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; } // points from the other collider towards the receiver
	}

	public class Collision
	{
		internal Collision(Collider other, Rigidbody body, Vector3 relative, Vector3 point, Vector3 normal)
		{
			collider = other;
			rigidbody = body;
			relativeVelocity = relative;
			contacts = new ContactPoint[] { new ContactPoint { point = point, normal = normal } };
		}

		public Collider collider { get; private set; }
		public Rigidbody rigidbody { get; private set; }
		public Vector3 relativeVelocity { get; private set; } // receiver's velocity minus the other's
		public ContactPoint[] contacts { get; private set; }
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
	}

	public class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		const float Skin = 0.01f; // solid pairs this close still count as touching

		static HashSet<(Collider, Collider)> triggerPairs = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> touchPairs = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, 0f, distance, layerMask, Engine.FindActive<Collider>(), null, null, out hitInfo);
		}

		// Ray against the solid colliders' bounds grown by the radius; every hit within the distance.
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			direction = direction.normalized;
			foreach (Collider c in Engine.FindActive<Collider>())
			{
				RaycastHit h;
				if (Hit(c, origin, direction, radius, distance, layerMask, out h))
					hits.Add(h);
			}
			return hits.ToArray();
		}

		// Closest hit, skipping colliders of the rigidbody own (bodies[i] is cols[i]'s attachedRigidbody when given).
		internal static bool Cast(Vector3 o, Vector3 d, float radius, float distance, int mask, List<Collider> cols, List<Rigidbody> bodies, Rigidbody own, out RaycastHit best)
		{
			best = new RaycastHit();
			bool any = false;
			d = d.normalized;
			for (int i = 0; i < cols.Count; i++)
			{
				RaycastHit h;
				if (own != null && (bodies != null ? bodies[i] : cols[i].attachedRigidbody) == own)
					continue;
				if (Hit(cols[i], o, d, radius, distance, mask, out h) && (!any || h.distance < best.distance))
				{
					best = h;
					any = true;
				}
			}
			return any;
		}

		// Slab test of a ray against an enabled solid collider's bounds grown by radius; a ray starting inside misses.
		static bool Hit(Collider c, Vector3 o, Vector3 d, float radius, float distance, int mask, out RaycastHit hit)
		{
			hit = new RaycastHit();
			if (!c.enabled || c.isTrigger || c is WheelCollider || (mask & (1 << c.gameObject.layer)) == 0)
				return false;
			Bounds b = c.bounds;
			Vector3 grow = Vector3.one * radius, mn = b.min - grow, mx = b.max + grow;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < mn[i] || o[i] > mx[i])
						return false;
					continue;
				}
				float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
				if (t1 > t2)
				{
					float s = t1;
					t1 = t2;
					t2 = s;
				}
				if (t1 > tmin)
				{
					tmin = t1;
					axis = i;
				}
				tmax = Mathf.Min(tmax, t2);
			}
			if (axis < 0 || tmin > tmax || tmin < 0f || tmin > distance)
				return false;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0f ? -1f : 1f;
			hit.point = o + d * tmin - n * radius;
			hit.normal = n;
			hit.distance = tmin;
			hit.collider = c;
			return true;
		}

		// One fixed step: wheel ground casts, body motion, then trigger and collision messages.
		internal static void Simulate(float dt)
		{
			List<Collider> cols = new List<Collider>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			List<WheelCollider> wheels = new List<WheelCollider>();
			List<Rigidbody> wheelBodies = new List<Rigidbody>();
			foreach (Collider c in Engine.FindActive<Collider>())
			{
				if (!c.enabled)
					continue;
				WheelCollider w = c as WheelCollider;
				(w != null ? wheelBodies : bodies).Add(c.attachedRigidbody);
				if (w != null)
					wheels.Add(w);
				else
					cols.Add(c);
			}

			Dictionary<Rigidbody, List<WheelCollider>> byBody = new Dictionary<Rigidbody, List<WheelCollider>>();
			for (int i = 0; i < wheels.Count; i++)
			{
				Rigidbody r = wheelBodies[i];
				wheels[i].Cast(cols, bodies, r);
				if (r == null)
					continue;
				List<WheelCollider> l;
				if (!byBody.TryGetValue(r, out l))
					byBody[r] = l = new List<WheelCollider>();
				l.Add(wheels[i]);
			}
			foreach (KeyValuePair<Rigidbody, List<WheelCollider>> p in byBody)
			{
				int n = 0;
				foreach (WheelCollider w in p.Value)
					if (w.isGrounded)
						n++;
				foreach (WheelCollider w in p.Value)
					w.SetLoad(n > 0 ? p.Key.mass * 9.81f / n : 0f);
			}

			foreach (Rigidbody r in Engine.FindActive<Rigidbody>())
			{
				List<WheelCollider> l;
				r.Step(dt, byBody.TryGetValue(r, out l) ? l : null);
			}

			Contacts(cols, bodies);
		}

		// Pairs of different bodies with at least one rigidbody: a trigger pair overlapping gets OnTriggerEnter (first step)
		// and OnTriggerStay (every step), and OnTriggerExit when apart; a solid pair with a moving body gets OnCollisionEnter
		// (first step) or OnCollisionStay and is pushed apart along the axis of least overlap.
		static void Contacts(List<Collider> cols, List<Rigidbody> bodies)
		{
			int count = cols.Count;
			Bounds[] box = new Bounds[count];
			for (int i = 0; i < count; i++)
				box[i] = cols[i].bounds;
			HashSet<(Collider, Collider)> trig = new HashSet<(Collider, Collider)>(), touch = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < count; i++)
				for (int j = i + 1; j < count; j++)
				{
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ra == rb)
						continue;
					Collider a = cols[i], b = cols[j];
					// The project's layer matrix: "Car Trigger" (car sensors, track zones) does not meet itself.
					if (a.gameObject.layer == 13 && b.gameObject.layer == 13)
						continue;
					Vector3 lo = Vector3.Max(box[i].min, box[j].min), hi = Vector3.Min(box[i].max, box[j].max), pen = hi - lo;
					if (a.isTrigger || b.isTrigger)
					{
						if (pen.x <= 0f || pen.y <= 0f || pen.z <= 0f || !AlongBoxAxes(a, box[j]) || !AlongBoxAxes(b, box[i]))
							continue;
						trig.Add((a, b));
						if (!Has(triggerPairs, a, b))
						{
							Send(a, ra, "OnTriggerEnter", b);
							Send(b, rb, "OnTriggerEnter", a);
						}
						Send(a, ra, "OnTriggerStay", b);
						Send(b, rb, "OnTriggerStay", a);
					}
					else if ((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))
					{
						if (pen.x < -Skin || pen.y < -Skin || pen.z < -Skin)
							continue;
						touch.Add((a, b));
						Collide(a, ra, b, rb, box[i], box[j], lo, hi, !Has(touchPairs, a, b));
					}
				}
			foreach ((Collider a, Collider b) in triggerPairs)
				if (a && b && !Has(trig, a, b))
				{
					Send(a, a.attachedRigidbody, "OnTriggerExit", b);
					Send(b, b.attachedRigidbody, "OnTriggerExit", a);
				}
			triggerPairs = trig;
			touchPairs = touch;
		}

		static void Collide(Collider a, Rigidbody ra, Collider b, Rigidbody rb, Bounds ba, Bounds bb, Vector3 lo, Vector3 hi, bool enter)
		{
			Vector3 pen = hi - lo, n = Vector3.zero;
			int axis = pen.x <= pen.y && pen.x <= pen.z ? 0 : pen.y <= pen.z ? 1 : 2;
			n[axis] = ba.center[axis] >= bb.center[axis] ? 1f : -1f; // from b towards a
			Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
			bool ma = ra != null && !ra.isKinematic, mb = rb != null && !rb.isKinematic;
			float depth = Mathf.Max(0f, pen[axis]);
			if (ma)
				ra.Block(n, mb ? depth * 0.5f : depth);
			if (mb)
				rb.Block(-n, ma ? depth * 0.5f : depth);
			string message = enter ? "OnCollisionEnter" : "OnCollisionStay";
			Vector3 point = (lo + hi) * 0.5f;
			Send(a, ra, message, new Collision(b, rb, va - vb, point, n));
			Send(b, rb, message, new Collision(a, ra, vb - va, point, -n));
		}

		// A trigger box turned with its object meets the other's bounds only if they also overlap along the box's own
		// axes (its axis-aligned bounds alone would make a car's side sensors reach all round it in a bend).
		static bool AlongBoxAxes(Collider c, Bounds other)
		{
			BoxCollider b = c as BoxCollider;
			if (b == null)
				return true;
			Transform t = b.transform;
			Vector3 s = t.lossyScale, d = other.center - t.TransformPoint(b.center), e = other.extents;
			Vector3[] axes = { t.right, t.up, t.forward };
			for (int k = 0; k < 3; k++)
			{
				Vector3 n = axes[k];
				if (Mathf.Abs(Vector3.Dot(d, n)) > Mathf.Abs(b.size[k] * s[k]) * 0.5f + Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z)
					return false;
			}
			return true;
		}

		static bool Has(HashSet<(Collider, Collider)> set, Collider a, Collider b) { return set.Contains((a, b)) || set.Contains((b, a)); }

		// To the collider's object, and to its rigidbody's object when that is another one.
		static void Send(Collider c, Rigidbody body, string message, object arg)
		{
			GameObject go = c.gameObject;
			Engine.SendMessage(go, message, arg);
			if (body != null && body.gameObject != go)
				Engine.SendMessage(body.gameObject, message, arg);
		}
	}
}
