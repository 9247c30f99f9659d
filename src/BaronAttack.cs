/*
 * Holds the Baron's attack-loop state, cast and cooldown timers, and the power in use. Stopping
 * the action also deactivates that power.
 */
using UnityEngine;

public class BaronAttack : NPCAction
{
	public enum State
	{
		WAITING,
		CASTING,
		ATTACK,
		USING_POWER
	}
	
	public State state;
	
	public float castTime;
	public float chargeTime;
	public float attackCooldownLeft;
	
	public BaronPower activePower;
	
	public BaronAttack(NPC agent)
	{
		this.agent = agent;
	    this.npc = agent;
	    kind = Kind.Attack;
	}

	public override void Stop()
	{
	    base.Stop();
		
		if (activePower != null)
		{
			activePower.DeActivate();
		}
	}
}
