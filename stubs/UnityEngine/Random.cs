// Stand-in for the Unity engine: random numbers from a seed.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random random = new System.Random(0);
		static int s;

		public static int seed
		{
			get { return s; }
			set { s = value; random = new System.Random(value); }
		}

		// An int in [min, max), a float in [min, max].
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}
}
