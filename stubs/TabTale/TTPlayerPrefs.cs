// Stand-in for TabTale's framework: TTPlayerPrefs (bools kept in PlayerPrefs) and StringExtensions.
using System.Text;
using UnityEngine;

namespace TabTale
{
	public static class TTPlayerPrefs
	{
		public static bool GetValue(string key, bool defaultValue)
		{
			return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
		}

		public static void SetValue(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
		}
	}

	public static class StringExtensions
	{
		public static byte[] ToByteArray(this string text)
		{
			return Encoding.UTF8.GetBytes(text);
		}
	}
}
