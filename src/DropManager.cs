/*
 * Keeps the live instance in a static field and destroys drops when asked.
 */
using UnityEngine;

public class DropManager : MonoBehaviour
{
	public static DropManager manager = null;

	void Awake()
	{
		manager = this;
	}

	void OnDestroy()
	{
		manager = null;
	}

	public void DestroyDrop(Drop drop)
	{
		Destroy(drop.gameObject);
	}
}
