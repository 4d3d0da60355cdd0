// Stand-in for Unity's Screen, QualitySettings and PlayerPrefs: plain settings, preferences kept in memory only.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Screen
	{
		public static int width { get; private set; } = 1680;
		public static int height { get; private set; } = 1050;
		public static bool showCursor = true;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The fullscreen flag is ignored and the size changes at once; Unity applies a new
			// resolution only after the current frame.
			Screen.width = width;
			Screen.height = height;
		}
	}

	public sealed class QualitySettings : Object
	{
		public static float shadowDistance = 150f;
	}

	public sealed class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue) { return prefs.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static void DeleteAll() { prefs.Clear(); }
	}
}
