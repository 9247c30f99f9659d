// Stand-in for the Unity engine: facts about this machine.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		// Megabytes of memory available to the program.
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
	}
}
