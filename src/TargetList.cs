using UnityEngine;
using System.Collections.Generic;

// the agents in reach that one agent may attack
public class TargetList
{
	public List<Target> targets = new List<Target>();

	public int Count
	{
		get { return targets.Count; }
	}

	// takes the agent on the object if every flag of its kind is accepted
	public void Add(GameObject go, AgentSheet.Kind accepted)
	{
		Agent agent = go.GetComponent<Agent>();
		if (agent == null || agent.kind == AgentSheet.Kind.NONE || (agent.kind & accepted) != agent.kind)
			return;
		foreach (Target target in targets)
		{
			if (target.agent == agent)
				return;
		}
		Target newTarget = new Target();
		newTarget.agent = agent;
		targets.Add(newTarget);
	}

	public void Remove(GameObject go)
	{
		targets.RemoveAll(target => target.agent == null || target.agent.gameObject == go);
	}
}
