// Stand-in for Unity's Component, Behaviour and MonoBehaviour: shortcuts, enabled state and coroutines.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awakeSent, enableSent, startSent;

		public Component() { go = Engine.constructing; }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		/// <summary>
		/// Getter only here, while in Unity Component.tag can also be set.
		/// </summary>
		public string tag { get { return go.tag; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool en = true;

		public bool enabled
		{
			get { return en; }
			set { if (en != value) { en = value; Engine.EnabledChanged(this); } }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		// Invokes the IEnumerator method of that name (any access), passing value if it takes a parameter.
		public Coroutine StartCoroutine(string methodName, object value)
		{
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
					var args = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++) args[i] = i == 0 ? value : ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
					return Coroutine.Start(this, (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null), methodName);
				}
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
			return null;
		}

		// Stops only the coroutines started by this name on this behaviour.
		public void StopCoroutine(string methodName) { Coroutine.Stop(this, methodName); }
	}
}
