/*
 * Holds a frame-counted red hit flash for a mesh renderer, and more player action classes that
 * only bind the agent and set a Kind. The avoidance action also keeps a list of spawned effect
 * atoms and fades them out with a 0.2 second DIE_AFTER when removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageEffectActivity : Activity {
	private enum State {
		IDLE,
		RED,
	}

	public MeshRenderer renderer;

	private State state;
	private int timer;

	public DamageEffectActivity() : base() {
	}

	public override void Start() {
		// A Start during an active flash is ignored, so repeated hits do not restart or extend it.
		if (state == State.RED) {
			return;
		}
		// Counted in Update calls, not seconds: the color goes back to white on the eighth Update
		// after Start.
		timer = 8;
		state = State.RED;
		renderer.material.color = Color.red;
	}

	public override void Update() {
		if (state == State.RED) {
			timer--;
			if (timer <= 0) {
				renderer.material.color = Color.white;
				state = State.IDLE;
			}
		}
	}

	/// <summary>
	/// Ends the flash by state alone, so the next Start can begin a new one.
	/// </summary>
	public void ForceStop() {
		state = State.IDLE;
	}
}

public class PlayerReactToInput : AgentAction
{
		public bool blockInput;
		public int fingerId = -1;

		public PlayerReactToInput (Agent agent)
		{
				this.agent = agent;
				this.blockInput = false;
				kind = AgentAction.Kind.PlayerInput;
		}
}

public class PlayerRevive : AgentAction {

	public PlayerRevive(Agent agent) {
		this.agent = agent;
		kind = AgentAction.Kind.Revive;
	}
}

public class PlayerInvulnerability : AgentAction {
	public float time;
	public Atom effect;

	public PlayerInvulnerability (Agent agent)
		{
				this.agent = agent;
				kind = AgentAction.Kind.Invlunerable;
		}
}

public class PlayerAvoidancePower : AgentAction {
	public float time;
	public AvoidancePower power;
	public float speed;
	public List<Atom> spawnedEffects = new List<Atom>();

	public PlayerAvoidancePower(Agent agent) {
		this.agent = agent;
		kind = AgentAction.Kind.AvoidancePower;
	}

	public void OnRemove() {
		foreach (Atom atom in spawnedEffects) {
			if (atom != null) {
				atom.Receive(Message.DIE_AFTER, agent, new object[] { 0.2f } );
			}
		}
		// Clearing the list keeps a repeated OnRemove from messaging the same atoms again.
		spawnedEffects.Clear();
	}
}
