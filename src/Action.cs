/*
 * Small action classes for player abilities and states, each binding the owning agent and fixing
 * its Kind in the constructor, with public fields that other code fills and reads while the action
 * runs. Actions that spawn visual atoms send them a DIE_AFTER message when they end, so the
 * effects fade after a short delay rather than vanishing at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerStun : AgentAction {
	public float stunTime;
	public Atom stunEffect;

	public PlayerStun(Agent agent) {
		this.agent = agent;	
		kind = AgentAction.Kind.Stunned;
	}
	
	public override void Stop() {
		// Base Stop runs first; then the stun effect, if one was attached, is told to die after
		// 0.01 seconds.
		base.Stop();
		if (stunEffect != null) {
			stunEffect.Receive(Message.DIE_AFTER, agent, new object[] { 0.01f } );
		}
	}
}

public class PlayerShockwave : AgentAction {
	public float time;

	public PlayerShockwave(Agent agent) {
		this.agent = agent;	
		kind = AgentAction.Kind.ShockWave;
	}
}

public class PlayerLightningBall : AgentAction {
	public LightningBallPower power;
	public float time;

	public PlayerLightningBall(Agent agent) {
		this.agent = agent;
		kind = AgentAction.Kind.LightningBall;
	}
}

public class PlayerGriffinStorm : AgentAction {
	public GriffinStormPower power;

	public PlayerGriffinStorm(Agent agent) {
		this.agent = agent;
		kind = AgentAction.Kind.GriffinStorm;
	}
}

public class PlayerSlide : AgentAction {
	public float time;
	public SlidePower power;
	public float speed;
	public List<Atom> spawnedEffects = new List<Atom>();

	public PlayerSlide(Agent agent) {
		this.agent = agent;
		kind = AgentAction.Kind.Slide;
	}

	/// <summary>
	/// Each spawned effect still alive is told to die after 0.2 seconds; null entries are skipped.
	/// </summary>
	public void OnRemove() {
		foreach (Atom atom in spawnedEffects) {
			if (atom != null) {
				atom.Receive(Message.DIE_AFTER, agent, new object[] { 0.2f } );
			}
		}
		// Clearing the list means a second OnRemove sends no further DIE_AFTER messages.
		spawnedEffects.Clear();
	}
}

public class PlayerTeleport : AgentAction {
	public TeleportPower power;

	public PlayerTeleport(Agent agent) {
		this.agent = agent;
		kind = AgentAction.Kind.Teleport;
	}
}

public class PlayerStab : AgentAction {
	public StabPower power;
	public bool stabbed;
	public Damage damage = new Damage();

	public PlayerStab(Agent agent) {
		this.agent = agent;	
		kind = AgentAction.Kind.SpecialAttack_1;
	}
}
