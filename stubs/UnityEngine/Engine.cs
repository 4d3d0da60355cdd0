// Stand-in for Unity's player loop: object registry, scene builders, messages, destroys and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<GameObject> pendingWake = new List<GameObject>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly Dictionary<(Type, string, bool), KeyValuePair<MethodInfo, int>> methods = new Dictionary<(Type, string, bool), KeyValuePair<MethodInfo, int>>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static int buildDepth, prefabDepth, callDepth;
		static bool stepping, loading;
		internal static GameObject constructing;

		public static string LoadedLevel { get; private set; } = "";

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// Objects created inside build are prefab objects: no messages, not found, kept across loads.
		public static GameObject Prefab(Func<GameObject> build)
		{
			prefabDepth++;
			try { return build(); }
			finally { prefabDepth--; }
		}

		public static IEnumerable<GameObject> SceneObjects() { return objects.FindAll(g => !g.destroyed && !g.prefab); }

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

		public static void Reset()
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			scenes.Clear();
			pendingWake.Clear();
			pendingDestroy.Clear();
			pendingLoads.Clear();
			Coroutine.all.Clear();
			buildDepth = prefabDepth = callDepth = 0;
			stepping = loading = false;
			constructing = null;
			LoadedLevel = "";
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			PlayerPrefs.DeleteAll();
		}

		public static void Step()
		{
			stepping = true;
			try
			{
				Input.BeginFrame();
				Time.Advance();
				CallAll("Start", true);
				while (Time.fixedT + Time.fixedDeltaTime <= Time.t + 1e-6)
				{
					Time.fixedT += Time.fixedDeltaTime;
					Time.inFixed = true;
					try
					{
						CallAll("FixedUpdate", false);
						Physics.Simulate(Time.fixedDeltaTime);
					}
					finally { Time.inFixed = false; }
				}
				CallAll("Update", false);
				Coroutine.RunFrame();
				CallAll("LateUpdate", false);
				GUI.BeginPass();
				// OnGUI runs once per frame here, while Unity calls it several times a frame, for
				// the Layout and Repaint events and for each input event.
				try { CallAll("OnGUI", false); }
				finally { GUI.EndPass(); }
				DestroyPending();
			}
			finally { stepping = false; }
			DoLoads();
			objects.RemoveAll(g => g.destroyed);
		}

		// Components of type T on active scene objects (not prefabs, not destroyed); Behaviours only when enabled.
		internal static List<T> FindActive<T>() where T : Component
		{
			var found = new List<T>();
			foreach (GameObject g in objects)
				if (InScene(g))
					foreach (Component c in g.components)
						if (c is T && (!(c is Behaviour) || ((Behaviour)c).en)) found.Add((T)c);
			return found;
		}

		internal static bool InScene(GameObject g) { return !g.destroyed && !g.prefab && g.activeInHierarchy; }

		// Calls the message (any access, 0 or 1 parameter) on every enabled MonoBehaviour of an active object.
		internal static void SendMessage(GameObject go, string method, object arg)
		{
			if (go.destroyed || !go.live || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && Runs(c)) Call(c, method, arg, true);
		}

		static bool Runs(Component c) { return !c.destroyed && ((Behaviour)c).en && c.go.activeInHierarchy; }

		static void CallAll(string message, bool start)
		{
			foreach (GameObject g in objects.ToArray())
				if (g.live && !g.destroyed && g.activeInHierarchy)
					for (int i = 0; i < g.components.Count; i++)
					{
						Component c = g.components[i];
						if (c is MonoBehaviour && c.startSent != start && Runs(c))
						{
							c.startSent = true;
							Call(c, message, null, false);
						}
					}
		}

		// Finds the message on the most derived type declaring it (private, protected or public) and calls it.
		static void Call(Component c, string message, object arg, bool withArg)
		{
			if (!(c is MonoBehaviour)) return;
			var key = (c.GetType(), message, withArg);
			KeyValuePair<MethodInfo, int> m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = key.Item1; m.Key == null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (x.Name == message && !x.IsGenericMethod && x.GetParameters().Length <= (withArg ? 1 : 0))
						{
							m = new KeyValuePair<MethodInfo, int>(x, x.GetParameters().Length);
							break;
						}
				methods[key] = m;
			}
			if (m.Key == null) return;
			callDepth++;
			try
			{
				object r = m.Key.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.Value == 1 ? new[] { arg } : null, null);
				// Here any message that returns an IEnumerator starts as a coroutine, while Unity
				// allows that for messages such as Start but not for Update.
				if (r is IEnumerator) Coroutine.Start((MonoBehaviour)c, (IEnumerator)r, null);
			}
			catch (Exception e) { Debug.LogException(e); }
			finally { callDepth--; }
		}

		internal static void Register(GameObject g)
		{
			objects.Add(g);
			if (prefabDepth > 0) g.prefab = true;
			else if (buildDepth > 0) pendingWake.Add(g);
			else g.live = true;
		}

		internal static void BeginBuild() { buildDepth++; }

		// When the outermost build ends, its objects go live and get Awake/OnEnable in creation order.
		internal static void EndBuild()
		{
			if (--buildDepth > 0) return;
			GameObject[] woken = pendingWake.ToArray();
			pendingWake.Clear();
			foreach (GameObject g in woken) g.live = true;
			foreach (GameObject g in woken) Wake(g);
		}

		internal static void Wake(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) Wake(c);
		}

		internal static void Wake(Component c)
		{
			if (c.destroyed || !c.go.live || !c.go.activeInHierarchy) return;
			if (!c.awakeSent)
			{
				c.awakeSent = true;
				Call(c, "Awake", null, false);
			}
			if (c is Behaviour && ((Behaviour)c).en && !c.enableSent && !c.destroyed && c.go.activeInHierarchy)
			{
				c.enableSent = true;
				Call(c, "OnEnable", null, false);
			}
		}

		static void Off(Component c)
		{
			if (c.enableSent) { c.enableSent = false; Call(c, "OnDisable", null, false); }
			if (c is MonoBehaviour) Coroutine.Stop((MonoBehaviour)c, null);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.destroyed || !b.go.live || !b.go.activeInHierarchy) return;
			if (b.en) Wake(b);
			else if (b.enableSent) { b.enableSent = false; Call(b, "OnDisable", null, false); }
		}

		// Runs change (an activation or re-parenting) and sends OnEnable/OnDisable to objects whose state flipped.
		internal static void ChangeActivation(GameObject root, Action change)
		{
			var list = new List<GameObject>();
			root.transform.Subtree(list);
			List<bool> was = list.ConvertAll(g => g.activeInHierarchy);
			change();
			for (int i = 0; i < list.Count; i++)
			{
				GameObject g = list[i];
				if (!g.live || g.destroyed || g.activeInHierarchy == was[i]) continue;
				if (was[i]) foreach (Component c in g.components.ToArray()) Off(c);
				else Wake(g);
			}
		}

		static void DestroyPending()
		{
			for (int i = 0; i < pendingDestroy.Count; i++) DestroyNow(pendingDestroy[i]);
			pendingDestroy.Clear();
		}

		internal static void QueueDestroy(Object o)
		{
			if (o) pendingDestroy.Add(o);
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			var g = o as GameObject;
			var comp = o as Component;
			if ((object)g == null && (object)comp == null) { o.destroyed = true; return; }
			// A Transform is skipped silently here, while Unity also refuses but logs an error.
			if (comp is Transform) return;
			var list = new List<GameObject>();
			if ((object)g != null) g.transform.Subtree(list);
			var comps = new List<Component>();
			if ((object)comp != null) comps.Add(comp);
			foreach (GameObject x in list) comps.AddRange(x.components);
			foreach (Component c in comps) if (c.go.live) Off(c);
			foreach (Component c in comps) if (c.go.live && c.awakeSent) Call(c, "OnDestroy", null, false);
			foreach (Component c in comps) c.destroyed = true;
			if ((object)comp != null) comp.go.components.Remove(comp);
			foreach (GameObject x in list) x.destroyed = true;
			if ((object)g != null) g.transform.Attach(null);
		}

		internal static void Load(string name, AsyncOperation op)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.Log("Level '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			// Outside a frame and outside any build or message call, the load runs at once, while
			// Unity's LoadLevel completes only in the next frame.
			if (!stepping && buildDepth == 0 && callDepth == 0) DoLoads();
		}

		// Loads asked for so far; loads asked for while these build wait for the next frame's end.
		static void DoLoads()
		{
			if (loading || pendingLoads.Count == 0) return;
			DestroyPending();
			var now = pendingLoads.ToArray();
			pendingLoads.Clear();
			loading = true;
			try
			{
				foreach (var l in now)
				{
					if (l.Value == null)
					{
						foreach (GameObject g in objects.ToArray())
							if (!g.destroyed && !g.prefab && !g.persistent && (object)g.transform.parent == null) DestroyNow(g);
						objects.RemoveAll(g => g.destroyed);
						LoadedLevel = l.Key;
					}
					BeginBuild();
					try { scenes[l.Key](); }
					finally { EndBuild(); }
					if (l.Value != null) l.Value.isDone = true;
				}
			}
			finally { loading = false; }
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (types.TryGetValue(name, out t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null && typeof(Component).IsAssignableFrom(t)) break;
				t = null;
			}
			return types[name] = t;
		}
	}
}
