// The host's table for the Map scene's objects and the prefabs it loads.
using UnityEngine;

public static class MapScene
{
	// Adds this part's prefabs to Engine.Prefabs.
	public static void Register()
	{
	}

	// Builds this part's objects (Build.Begin has run).
	public static void Make()
	{
	}
}
