// Stand-in for Unity's Object: names, fake null for destroyed objects, deferred Destroy, Instantiate by deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string ownName = "";
		internal bool destroyed;

		public string name
		{
			get { Component c = this as Component; return c != null && (object)c.go != null ? c.go.ownName : ownName; }
			set { Component c = this as Component; if (c != null && (object)c.go != null) c.go.ownName = value; else ownName = value; }
		}

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool da = Dead(a), db = Dead(b); return da || db ? da && db : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Engine.QueueDestroy(obj); }
		public static void DestroyObject(Object obj) { Engine.QueueDestroy(obj); }

		// Marks the object's root; roots so marked survive Application.LoadLevel.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).go : null);
			if ((object)go != null) go.transform.root.gameObject.persistent = true;
		}

		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }

		// The array's runtime type is type[], as in Unity, so `as T[]` works.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject g in Engine.objects)
			{
				if (g.destroyed || g.prefab || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) found.Add(g);
				foreach (Component c in g.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		// Clones the whole hierarchy of a GameObject (or of a Component's object, returning the copied component).
		// Fields are copied; arrays, List<T> and [Serializable] plain classes deeply; references into the source
		// hierarchy point at the copy; other references (assets) are shared. [NonSerialized] fields keep their initial value.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if ((object)src == null)
			{
				// An object outside any hierarchy gets a shallow MemberwiseClone here, so arrays
				// and other reference fields stay shared with the original; Unity copies such
				// objects through serialization.
				Object copy = (Object)original.MemberwiseClone();
				copy.id = ++nextId;
				copy.ownName = original.ownName + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var sources = new List<GameObject>();
			src.transform.Subtree(sources);
			var pairs = new List<KeyValuePair<Component, Component>>();
			Engine.BeginBuild();
			try
			{
				foreach (GameObject s in sources)
				{
					var d = new GameObject(s.name) { tag = s.tag, layer = s.layer };
					d.active = s.active;
					map[s] = d;
					map[s.transform] = d.transform;
					Transform st = s.transform, dt = d.transform;
					if (s != src) dt.Attach((Transform)map[st.parent]);
					dt.localPosition = st.localPosition;
					dt.localRotation = st.localRotation;
					dt.localScale = st.localScale;
					foreach (Component c in s.components)
						if (!(c is Transform))
						{
							Component n = d.AddRaw(c.GetType());
							map[c] = n;
							pairs.Add(new KeyValuePair<Component, Component>(c, n));
						}
				}
				GameObject root = (GameObject)map[src];
				root.name = src.name + "(Clone)";
				root.transform.localPosition = position;
				root.transform.localRotation = rotation;
				foreach (var p in pairs)
				{
					// This stub also copies private fields that lack SerializeField, whereas
					// Unity's clone copies only serialized fields and leaves the rest at their
					// initial values.
					for (Type t = p.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(p.Value, Copy(f.GetValue(p.Key), map));
					if (p.Key is Behaviour) ((Behaviour)p.Value).en = ((Behaviour)p.Key).en;
				}
			}
			finally { Engine.EndBuild(); }
			return (Object)map[original];
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string) return v;
			object done;
			if (v is Object) return map.TryGetValue(v, out done) ? done : v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum) return v;
			if (!t.IsValueType && map.TryGetValue(v, out done)) return done;
			if (v is Array)
			{
				var a = (Array)v;
				var n = (Array)a.Clone();
				map[v] = n;
				Type e = t.GetElementType();
				if (a.Rank == 1 && !e.IsPrimitive && !e.IsEnum)
					for (int i = 0; i < n.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				map[v] = n;
				foreach (object e in (IList)v) n.Add(Copy(e, map));
				return n;
			}
			if (!t.IsDefined(typeof(SerializableAttribute), false) || v is Delegate || t.FullName.StartsWith("System.")) return v;
			object c = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType) map[v] = c;
			for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(c, Copy(f.GetValue(v), map));
			return c;
		}
	}
}
