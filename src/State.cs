/*
 * Base for agent states, whose subclasses override Start and Do; Suspend and UnSuspend change a
 * nesting count, so each Suspend needs a matching UnSuspend.
 */
using UnityEngine;

public class State
{
	public int category;
	public bool started;
	protected Agent agent;

	protected int suspendCount = 0;

	public State()
	{
	}

	public void Init(Agent agent)
	{
		this.agent = agent;
	}

	public virtual void Start()
	{
	}

	public virtual void Do()
	{
	}

	public virtual void Suspend()
	{
		suspendCount++;
	}

	
	public virtual void UnSuspend()
	{
		suspendCount--;
	}
}
