using UnityEngine;

// a marked point on an agent where effects and projectiles start
public class Locator : MonoBehaviour
{
	public enum Location
	{
		MISSILE_FIRING_LOW_POINT,
		MISSILE_FIRING_HIGH_POINT,
		SPAWN_POINT,
		GOTO_POINT,
	}

	public Location location;
}
