// Stand-in for Unity's GameObject: components, active state, tag/layer and scene-wide look-ups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's GameObject: an object registers with Engine when built and gets its
	/// Transform first, AddRaw creates components while Engine.constructing points at it, and
	/// look-ups scan Engine.objects.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, prefab, live, persistent;
		readonly Transform tr;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Engine.Register(this);
			tr = (Transform)AddRaw(typeof(Transform));
		}

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get { return tr; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && ((object)tr == null || (object)tr.parent == null || tr.parent.go.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active != value) Engine.ChangeActivation(this, () => active = value);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Adds what [RequireComponent] asks for first; Awake/OnEnable run at once on a live active object.
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type q in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (q != null && !q.IsAbstract && q != typeof(Collider) && GetComponent(q) == null) AddComponent(q);
			Component c = AddRaw(type);
			Engine.Wake(c);
			return c;
		}

		public Component AddComponent(string className)
		{
			Type t = Engine.FindType(className);
			if (t != null) return AddComponent(t);
			Debug.LogError("AddComponent: no component class named '" + className + "'");
			return null;
		}

		internal Component AddRaw(Type type)
		{
			GameObject before = Engine.constructing;
			Engine.constructing = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			finally { Engine.constructing = before; }
			c.go = this;
			components.Add(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		// Itself first, then depth-first; objects inactive in the hierarchy only with includeInactive.
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			var objs = new List<GameObject>();
			tr.Subtree(objs);
			var found = new List<T>();
			foreach (GameObject g in objs)
				if (includeInactive || g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is T) found.Add((T)c);
			return found.ToArray();
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject g in Engine.objects)
				if (Engine.InScene(g) && g.name == name) return g;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// An undefined tag gives an empty array here, and null from FindGameObjectWithTag, unlike
		/// Unity, which throws for a tag missing from the tag manager.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var found = new List<GameObject>();
			foreach (GameObject g in Engine.objects)
				if (Engine.InScene(g) && g.tag == tag) found.Add(g);
			return found.ToArray();
		}
	}
}
