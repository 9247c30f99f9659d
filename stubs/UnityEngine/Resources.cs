// Stand-in for the Unity engine: text assets from the Resources folder, prefabs from the host's table.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		static readonly string[] extensions = { ".xml", ".json", ".txt" };

		public static Object Load(string path)
		{
			Object asset;
			if (Engine.assets.TryGetValue(path, out asset))
				return asset;
			asset = Engine.Template(path);
			foreach (string ext in extensions)
			{
				string file = Path.Combine(Engine.Resources(), path + ext);
				if (asset == null && File.Exists(file))
					asset = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
			}
			if (asset != null)
				Engine.assets[path] = asset;
			return asset;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		// Everything under the folder path, in name order.
		public static Object[] LoadAll(string path)
		{
			SortedSet<string> names = new SortedSet<string>(System.StringComparer.Ordinal);
			string root = Engine.Resources(), dir = Path.Combine(root, path);
			if (Directory.Exists(dir))
				foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
					if (System.Array.IndexOf(extensions, Path.GetExtension(file)) >= 0)
						names.Add(Path.ChangeExtension(Path.GetRelativePath(root, file), null).Replace('\\', '/'));
			foreach (string key in Engine.Prefabs.Keys)
				if (key.StartsWith(path.TrimEnd('/') + "/"))
					names.Add(key);
			List<Object> list = new List<Object>();
			foreach (string name in names)
				list.Add(Load(name));
			return list.ToArray();
		}

		/// <summary>
		/// This frees nothing and is done at once. In Unity it unloads assets that are no longer
		/// referenced and completes over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1 }; }
	}
}
