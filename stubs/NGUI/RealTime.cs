// Stand-in for NGUI: time that ignores the time scale, read from the engine's unscaled clock.
using UnityEngine;

public static class RealTime
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
