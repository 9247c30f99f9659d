// Stand-in for the Unity engine: the screen, a fixed portrait size the host may change.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 640;
		public static int height = 1136;
	}
}
