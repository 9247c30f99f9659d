// The host's table for the map scene's shops and the prefabs it loads.
using UnityEngine;

public static class ShopScene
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
