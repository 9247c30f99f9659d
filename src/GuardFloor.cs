/*
 * A floor that revives its joined ally: once the ally is dead, it waits cooldown seconds (25 by
 * default), then resets and re-shows the ally and watches again.
 */
using UnityEngine;

public class GuardFloor : Floor 
{
	public enum State
	{
		NORMAL,
		
		GUARD_DEAD,
	}
	
	State state;
	
	public float cooldown = 25;
	float cooldownLeft;
	
	void Update()
	{
		switch(state)
		{
		case State.NORMAL:
			if(joinedAlly.isDead)
			{
				state = State.GUARD_DEAD;
				cooldownLeft = cooldown;
			}
			break;
		case State.GUARD_DEAD:
			cooldownLeft -= Game.deltaTime;
			if(cooldownLeft <= 0)
			{
				joinedAlly.Receive(Message.RESET_FROM_POOL, this);
				joinedAlly.Receive(Message.APPEAR, this);
				state = State.NORMAL;
			}
			break;
		}
	}
}
