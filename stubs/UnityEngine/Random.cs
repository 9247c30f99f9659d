// Stand-in for the Unity engine: random numbers from a fixed seed (set again when the engine is reset).
namespace UnityEngine
{
	public static class Random
	{
		internal static System.Random random = new System.Random(0);

		// An int in [min, max), a float in [min, max].
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}
}
