// Stand-in for the Unity engine: frame time, a fixed step of 1/30 s scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		const float Step = 1f / 30;
		internal static double timeD, realD;

		public static float timeScale = 1;
		internal static int frameCount;
		public static float deltaTime { get { return Step * timeScale; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float time { get { return (float)timeD; } }
		public static float realtimeSinceStartup { get { return (float)realD; } }

		internal static void Advance()
		{
			frameCount++;
			timeD += deltaTime;
			realD += Step;
		}

		internal static void Reset()
		{
			timeD = realD = 0;
			frameCount = 0;
			timeScale = 1;
		}
	}
}
