// Stand-in for Unity's Time: a fixed 1/60 s frame scaled by timeScale, a 0.02 s fixed step.
namespace UnityEngine
{
	public sealed class Time
	{
		internal static double t, fixedT;
		internal static bool inFixed;
		static float frameDelta = 1f / 60f;

		public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get { return (float)(inFixed ? fixedT : t); } }
		/// <summary>
		/// Takes any value, unlike Unity, which rejects a timeScale outside 0 to 100.
		/// </summary>
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			frameDelta = (float)(timeScale / 60.0);
			t += timeScale / 60.0;
		}

		internal static void Reset()
		{
			t = fixedT = 0;
			inFixed = false;
			frameDelta = 1f / 60f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
