/*
 * Acts as a directional barrier for Agents that lack the unblockable trait. Entering or staying in
 * its trigger makes the agent's driver block DOWN when the agent is above this object, or UP when
 * it is at or below.
 */
using UnityEngine;

public class MovementBlocker : MonoBehaviour {

    private Transform mytransform;

    public bool blocksUp = true;
    public bool blocksDown = true;

    // Use this for initialization
    void Awake () {
        mytransform = transform;
    }

    void OnCollisionEnter(Collision collision) {
        // Only logs the collision and does not block anything.
        Debug.Log("collided with "+collision.gameObject.name);
    }

    void OnTriggerEnter(Collider other) {
        Agent agent = other.gameObject.GetComponent<Agent>();
        if (agent != null && !agent.traits.unblockable) {
            // An agent at exactly the same height counts as below. An agent above a blocker with
            // blocksDown off matches neither branch, so nothing is blocked.
            if (agent.mytransform.position.y > mytransform.position.y && blocksDown) {
                agent.driver.BlockDirection(EDirection.DOWN, 3);
            } else if (blocksUp && agent.mytransform.position.y <= mytransform.position.y) {
                agent.driver.BlockDirection(EDirection.UP, 3);
            }
        }
    }

	/// <summary>
	/// Runs the same check as OnTriggerEnter on each physics step while the agent overlaps, so the
	/// block is requested again every step.
	/// </summary>
	void OnTriggerStay(Collider other) {
        Agent agent = other.gameObject.GetComponent<Agent>();
        if (agent != null && !agent.traits.unblockable) {
            if (agent.mytransform.position.y > mytransform.position.y && blocksDown) {
                agent.driver.BlockDirection(EDirection.DOWN, 3);
            } else if (blocksUp && agent.mytransform.position.y <= mytransform.position.y) {
                agent.driver.BlockDirection(EDirection.UP, 3);
            }
        }
    }
}
