using UnityEngine;

// a trigger beside a trap that tells the trap of each target coming in its reach (the sack trap's eye)
public class TargetDetector : MonoBehaviour
{
	void OnTriggerStay(Collider other)
	{
		Agent owner = transform.parent.GetComponent<Agent>();
		Agent agent = other.GetComponent<Agent>();
		if (agent != null && !agent.isDead && (agent.kind & owner.acceptsTargets) != AgentSheet.Kind.NONE)
		{
			Target target = new Target();
			target.agent = agent;
			owner.TargetDetected(target);
		}
	}
}
