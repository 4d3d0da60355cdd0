// Stand-in for Unity's Input: axes, buttons and the mouse are what the host sets (SetAxis, Hold, Press...).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> held = new HashSet<string>();
		static HashSet<string> pendingDown = new HashSet<string>(), pendingPress = new HashSet<string>();
		static HashSet<string> down = new HashSet<string>(), pressed = new HashSet<string>();
		static bool pendingAny, anyDown;

		public static Vector3 mousePosition { get; private set; }
		public static bool anyKeyDown { get { return anyDown; } }

		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
		public static bool GetButton(string buttonName) { return held.Contains(buttonName) || pressed.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }

		public static void SetAxis(string name, float value) { axes[name] = value; }

		// Held from the next frame until Release; that first frame is also its button-down (and any-key-down) frame.
		public static void Hold(string name)
		{
			if (held.Add(name)) pendingDown.Add(name);
		}

		public static void Release(string name) { held.Remove(name); }

		// Down (and held) for exactly the next frame.
		public static void Press(string name)
		{
			pendingDown.Add(name);
			pendingPress.Add(name);
		}

		public static void PressAnyKey() { pendingAny = true; }

		// Bottom-left origin, as Unity's.
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }

		internal static void BeginFrame()
		{
			down = pendingDown;
			pressed = pendingPress;
			pendingDown = new HashSet<string>();
			pendingPress = new HashSet<string>();
			anyDown = pendingAny || down.Count > 0;
			pendingAny = false;
		}

		internal static void Reset()
		{
			axes.Clear();
			held.Clear();
			pendingDown.Clear();
			pendingPress.Clear();
			pendingAny = false;
			BeginFrame();
			mousePosition = Vector3.zero;
		}
	}
}
