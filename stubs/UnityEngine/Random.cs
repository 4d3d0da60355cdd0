// Stand-in for Unity's Random, backed by System.Random and seedable through Random.seed.
namespace UnityEngine
{
	public sealed class Random
	{
		static int s_Seed = System.Environment.TickCount;
		static System.Random rng = new System.Random(s_Seed);

		public static int seed { get { return s_Seed; } set { s_Seed = value; rng = new System.Random(value); } }

		// In [0, 1], both ends included.
		public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }
		// Excludes max, as Unity; with max < min the result lies in (max, min].
		public static int Range(int min, int max)
		{
			return max > min ? rng.Next(min, max) : max < min ? max + 1 + rng.Next(min - max) : min;
		}
	}
}
