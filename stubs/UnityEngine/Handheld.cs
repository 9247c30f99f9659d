// Stand-in for the Unity engine: the phone's full-screen movie player; no movie is shown.
namespace UnityEngine
{
	public enum FullScreenMovieControlMode
	{
		CancelOnInput = 2
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return false; }
	}
}
