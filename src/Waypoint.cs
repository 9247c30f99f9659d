using UnityEngine;

public class Waypoint : MonoBehaviour
{
	// linked by the floors
	[HideInInspector]
	public Waypoint next;
	[HideInInspector]
	public Waypoint prev;
	[HideInInspector]
	public Floor myFloor;
	// below 0: under the ground
	public int order;
}
