// Stand-in for Unity's Application: level loads through Engine's registered scene builders.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get { return Engine.LoadedLevel; } }

		// UNITY_PERSISTENT_DATA_PATH, else a folder in the system temp directory.
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		// Destroys every object not kept with DontDestroyOnLoad, then builds the scene (at the end of the frame).
		public static void LoadLevel(string name) { Engine.Load(name, null); }

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			var op = new AsyncOperation();
			Engine.Load(name, op);
			return op;
		}
	}
}
