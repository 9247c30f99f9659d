/*
 * Signals an enemy spawn whenever a living Agent enters this trigger collider.
 */
using UnityEngine;

public class SpawnDetector : MonoBehaviour {

	void OnTriggerEnter(Collider other) {
		Agent agent = other.gameObject.GetComponent<Agent>();
		if ( agent != null && !agent.isDead )
		{
			EventManager.manager.EnemySpawnDetected();
		}
	}
}
