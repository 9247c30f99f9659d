// Stand-in for the Unity engine: player preferences kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> prefs;
		static string loadedFrom;

		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs == null || loadedFrom != File)
				{
					loadedFrom = File;
					prefs = System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, object>();
				}
				return prefs;
			}
		}

		public static float GetFloat(string key, float defaultValue) { return Prefs.TryGetValue(key, out object v) ? Convert.ToSingle(v) : defaultValue; }

		public static void SetFloat(string key, float value) { Set(key, value); }

		public static int GetInt(string key, int defaultValue) { return Prefs.TryGetValue(key, out object v) ? Convert.ToInt32(v) : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }

		static void Set(string key, object value)
		{
			Prefs[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			// The file is written on every Set here. Unity keeps changes in memory until
			// PlayerPrefs.Save is called or the application quits.
			System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(prefs));
		}
	}
}
