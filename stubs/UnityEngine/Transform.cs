// Stand-in for Unity's Transform: hierarchy and world/local maths, no rendering.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;
		Transform par;
		readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return (object)par == null ? lp : par.TransformPoint(lp); }
			set { lp = (object)par == null ? value : par.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)par == null ? lr : par.rotation * lr; }
			set { lr = (object)par == null ? value : Quaternion.Inverse(par.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return (object)par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		// Setting the parent keeps the world pose, as Unity does.
		public Transform parent
		{
			get { return par; }
			set
			{
				if (ReferenceEquals(value, par)) return;
				for (Transform a = value; (object)a != null; a = a.par)
					if (a == this) return;
				Vector3 wp = position, wsc = lossyScale;
				Quaternion wr = rotation;
				Engine.ChangeActivation(go, () =>
				{
					Attach(value);
					position = wp;
					rotation = wr;
					ls = (object)par == null ? wsc : Div(wsc, par.lossyScale);
				});
			}
		}

		internal void Attach(Transform p)
		{
			if ((object)par != null) par.children.Remove(this);
			par = p;
			if ((object)p != null) p.children.Add(this);
		}

		public Transform root { get { Transform t = this; while ((object)t.par != null) t = t.par; return t; } }
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here; Unity throws
		/// its own "Transform child out of bounds" exception.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		// Objects of this subtree, this one first, depth-first.
		internal void Subtree(List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform c in children) c.Subtree(list);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = lp + lr * Vector3.Scale(ls, p);
			return (object)par == null ? q : par.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = (object)par == null ? p : par.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(lr) * (q - lp), ls);
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Rotate(Vector3 eulerAngles) { lr = lr * Quaternion.Euler(eulerAngles); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		// Direct children by name (inactive ones too); "a/b" walks down a path.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part) { next = c; break; }
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
	}
}
