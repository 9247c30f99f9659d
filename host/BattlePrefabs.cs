// The host's table for the level's traps, turrets, baron and power prefabs.
using UnityEngine;

public static class BattlePrefabs
{
	// Adds these prefabs to Engine.Prefabs.
	public static void Register()
	{
	}
}
