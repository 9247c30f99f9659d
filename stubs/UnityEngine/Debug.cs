// Stand-in for the Unity engine: the log, written to standard output (Engine.Log); errors are also kept in Engine.Errors.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }

		public static void LogWarning(object message) { Write("Warning: " + message); }

		public static void LogError(object message)
		{
			Engine.Errors.Add("" + message);
			Write("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Engine.Errors.Add(exception.ToString());
			Write(exception.ToString());
		}

		static void Write(string line)
		{
			if (Engine.Log != null)
				Engine.Log.WriteLine(line);
		}
	}
}
