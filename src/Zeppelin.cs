/*
 * Start places the airship at the island saved in the player state, or at playerBase when that
 * name is empty. travelTo sets a target that Update moves toward at speed units per second, while
 * jumpTo lands at once and cancels any travel. Both end in arrive, which saves the island's
 * MapIsland name to the player state.
 */
using UnityEngine;

// the player's airship on the map: it flies (travelTo) or jumps (jumpTo) to an island and records it as the player's island
public class Zeppelin : MonoBehaviour
{
	public GameObject arrow;
	public float speed = 300f;
	public Vector3 offset;

	[HideInInspector]
	public GameObject currentIsland;

	GameObject targetIsland;

	void Start()
	{
		string islandName = HQ.center.playerState.zeppelinIslandName;
		MapIsland island = Map.manager.findIsland(islandName == string.Empty ? "playerBase" : islandName);
		if (island != null)
		{
			currentIsland = island.gameObject;
			transform.localPosition = positionAt(currentIsland);
		}
		arrow.SetActive(false);
	}

	public void travelTo(GameObject island)
	{
		targetIsland = island;
	}

	public void jumpTo(GameObject island)
	{
		targetIsland = null;
		transform.localPosition = positionAt(island);
		arrive(island);
	}

	public void hideArrow()
	{
		arrow.SetActive(false);
	}

	void Update()
	{
		if (targetIsland == null) return;

		Vector3 target = positionAt(targetIsland);
		Vector3 delta = target - transform.localPosition;
		float step = speed * Time.deltaTime;
		// Within one frame's step of the target, the airship snaps onto it and never overshoots.
		// Example: speed 300 at 0.02 seconds a frame moves 6 units.
		if (delta.magnitude > step)
		{
			transform.localPosition = transform.localPosition + delta.normalized * step;
			return;
		}
		transform.localPosition = target;
		GameObject island = targetIsland;
		// Clearing the target stops further movement, and only a completed travel, not a jump,
		// shows the arrow.
		targetIsland = null;
		arrive(island);
		arrow.SetActive(true);
	}

	Vector3 positionAt(GameObject island)
	{
		// Works in the parent's local space, as localPosition does, with offset added.
		return transform.parent.InverseTransformPoint(island.transform.position) + offset;
	}

	void arrive(GameObject island)
	{
		currentIsland = island;
		HQ.center.playerState.zeppelinIslandName = island.GetComponent<MapIsland>().name;
	}
}
