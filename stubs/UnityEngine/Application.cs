// Stand-in for the Unity engine: the running application; levels come from the host's scene table.
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isEditor { get { return false; } }
		// The folder that holds Resources/.
		public static string dataPath { get { return Path.GetDirectoryName(Engine.Resources()); } }
		// Where saves go; the host or a test names it.
		public static string persistentDataPath = Path.GetFullPath("save");

		// The level is swapped in at the end of the frame.
		public static void LoadLevel(string name) { Engine.Load(name, new AsyncOperation { progress = 0.9f }); }

		// The level loads over a few frames, then isDone.
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.Load(name, op);
			return op;
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}
}
