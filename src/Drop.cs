using UnityEngine;

// something an enemy leaves behind for the hero to collect
public class Drop : MonoBehaviour
{
	public enum Kind
	{
		ORE,
		GOLD,
		GEMS,
	}

	public Kind kind;
	[HideInInspector]
	public Transform mytransform;
}
