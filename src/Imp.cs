/*
 * Defines an enemy that swaps its base approach and attack actions for its own: it jumps from a
 * start point to an end point, runs along its floor, and explodes. A START message supplies the
 * jump points and begins the jump-out, which hands over to the Move action on arrival. The explode
 * action deals damage by vertical distance once its animation ends, using damage data that must
 * arrive through SETUP_DAMAGE first.
 */
using UnityEngine;
using System;

public class Imp : NPC {
	private ImpMove impMove;
	private ImpJumpOut impJumpout;
	private AgentAction noAttack;
	private ImpExplode impExplode;
	private Damage damage;

	protected override void DebugSay () {
		base.DebugSay();
		
		ConsoleLine.line.Show("my targets count: " + targetList.Count.ToString(), 3f);
		Debug.LogWarning("my targets count: " + targetList.Count.ToString());
	}

	/// <summary>
	/// Actions are created on the first Setup and reused on later ones; only the first registration
	/// passes the start and update handlers.
	/// </summary>
	protected override void Setup() {
		base.Setup();

		RemoveAction(actions[AgentAction.Kind.ApproachTower]);
		visualAppearance.gameObject.SetActive(true);

		if (impJumpout == null) {
			impJumpout = new ImpJumpOut(this);
			RegisterAction(impJumpout, JumpoutStart, Jumpout);
		} else {
			RegisterAction(impJumpout);
		}
		if (impMove == null) {
			impMove = new ImpMove(this);
			RegisterAction(impMove, ImpMoveStart, ImpMoving);
		} else {
			RegisterAction(impMove);
		}

		RemoveAction(actions[AgentAction.Kind.Attack]);
		// An Attack-kind action with no handlers takes the slot of the removed attack, so no
		// attack code of this class runs.
		if (noAttack == null) {
			noAttack = new AgentAction();
			noAttack.agent = this;
			noAttack.kind = AgentAction.Kind.Attack;
			RegisterAction(noAttack, null, null);	
		} else {
			RegisterAction(noAttack);
		}

		if (impExplode == null) {
			impExplode = new ImpExplode(this);
			RegisterAction(impExplode, ImpExplodeStart, this.ImpExplode);
		} else {
			RegisterAction(impExplode);
		}
	}

	private void JumpoutStart(AgentAction action) {
		ImpJumpOut iAction = (ImpJumpOut)action;
		mytransform.position = iAction.startPoint.position;
		iAction.Activate();
	}

	private void Jumpout(AgentAction action) {
		ImpJumpOut iAction = (ImpJumpOut)action;
		Vector3 toTarget = iAction.endPoint.position - mytransform.position;
		mytransform.LookAt(mytransform.position + new Vector3(toTarget.x, 0, toTarget.z));
		// Moves at twice the trait speed straight toward the end point, while turning to face it
		// only in the horizontal plane.
		mytransform.position += toTarget.normalized * Game.deltaTime * (traits.speed * 2);

		Vector3 toTargetAfter = iAction.endPoint.position - mytransform.position;
		bool isFinish = false;
		// A step that ends farther away has overshot, so it snaps to the end point; otherwise it
		// finishes within 0.4 units, since 0.16 is 0.4 squared, measured before the step.
		if (toTargetAfter.sqrMagnitude > toTarget.sqrMagnitude) {
			mytransform.position = iAction.endPoint.position;
			isFinish = true;
		} else if (toTarget.sqrMagnitude < 0.16f) {
			isFinish = true;
		}
		if (isFinish) {
			RemoveAction(iAction);
			AddAction(actions[AgentAction.Kind.Move]);
		}
	}

	private void ImpMoveStart(AgentAction action) {
		ImpMove iAction = (ImpMove)action;
		SetupMovementParams();
		PlayAnimation(iAction.GetAnim());
		iAction.Activate();
	}

	private void ImpMoving(AgentAction action) {
		ImpMove iAction = (ImpMove)action;
		// Any target in sight, or climbing above the base's height, ends the run through Die.
		if (targetList.targets.Count > 0 || mytransform.position.y > Game.manager.theBase.mytransform.position.y) {
			Die();
			return;
		}
		if (!anim.isPlaying) {
			PlayAnimation(iAction.GetAnim());
		}
		floorDriver.LinearMotion(traits.speed);
	}

	private void ImpExplodeStart(AgentAction action) {
		ImpExplode iAction = (ImpExplode)action;
		PlayAnimation("explode");
		iAction.Activate();
	}

	private void ImpExplode(AgentAction action) {
		// Effects and damage wait until the explode animation has finished; then the object is
		// deactivated.
		if (!anim.IsPlaying("explode")) {
			foreach (EffectSheet effSheet in sheet.effects) {
				if (effSheet.occurance == EffectSheet.Occurance.ON_DEATH) {
					EffectFactory.Create(effSheet, null, this, null);
				}
			}
			float myFloorY = mytransform.position.y;
			for (int i=Game.manager.playerAndAllies.Count-1; i>=0; i--) {
				Character ch = Game.manager.playerAndAllies[i];
			 	// Only the vertical gap counts, so with radius 2 a character 1.5 units higher is
			 	// hit wherever it stands on the floor.
			 	if (Mathf.Abs(ch.mytransform.position.y-myFloorY) < damage.radius) {
			 		ch.Receive(Message.DAMAGE, this, damage);
			 	}
			}
			if (Mathf.Abs(Game.manager.theBase.mytransform.position.y-myFloorY) < damage.radius) {
				Game.manager.theBase.Receive(Message.DAMAGE, this, damage);
			}
			gameObject.SetActive(false);
		}
	}

	public override object Receive (Message message, Atom sender, params object[] args) {
		if (message == Message.START) {
			// START expects the jump start and end Transforms as its first two arguments; Receive
			// returns null for every message.
			impJumpout.startPoint = (Transform)args[0];
			impJumpout.endPoint = (Transform)args[1];
			AddAction(impJumpout);
		} else if (message == Message.SETUP_DAMAGE) {
			damage = (Damage)args[0];
        }else {
			base.Receive (message, sender, args);
		}
		return null;
	}
}

public class ImpMove : NPCAction {
	public ImpMove (NPC agent) {
		this.agent = agent;
		this.npc = agent;
		kind = AgentAction.Kind.Move;
	}
	public string GetAnim() {
		// The integer upper bound is exclusive, so this picks run_1, run_2 or run_3.
		int i = UnityEngine.Random.Range(1, 4);
		return "run_" + i.ToString();
	}
}

public class ImpJumpOut : NPCAction {
	public Transform startPoint;
	public Transform endPoint;

	public ImpJumpOut (NPC agent) {
		this.agent = agent;
		this.npc = agent;
		kind = AgentAction.Kind.ApproachTower;
	}
}

public class ImpExplode : NPCAction {
	public ImpExplode (NPC agent) {
		this.agent = agent;
		this.npc = agent;
		kind = AgentAction.Kind.Dead;
	}
}
