/*
 * Runs an NPC as registered actions that Update steps each frame, after applying constraints and
 * modifiers. Setup creates the action objects once, registers their start and step handlers, and
 * queues approachTower. That action hands over to move plus attack, and attack swaps move out
 * while targets are in reach. Stun and slide-back pause moving and fighting for a timer. Death
 * drops every action and deactivates the object after deadTime. Messages start stuns, faction
 * changes, movement blocks and modifiers, and a pool reset restores the NPC and runs Setup again.
 */
using UnityEngine;

// a character the game drives: enemies come to the tower and climb it, allies walk down it; both fight what they meet
public class NPC : Character
{
	public OverheadHealthBar healthBar;
	[HideInInspector]
	public FloorDriver floorDriver;
	[HideInInspector]
	public bool isFalling;

	NPCMove move;
	NPCAction attack;
	NPCAction approachTower;
	NPCAction stunned;
	NPCAction slideBack;
	NPCAction dead;
	NPCAction switchFaction;

	protected override void Init()
	{
		base.Init();
		floorDriver = FloorDriver.CreateFrom(this, mytransform);
		driver = floorDriver;
		Setup();
	}

	protected virtual void Setup()
	{
		// The guard keeps pooled NPCs from building new action objects on every reset.
		// Registration still runs each time.
		if (move == null)
		{
			move = new NPCMove(this);
			attack = new NPCAction(this, AgentAction.Kind.Attack);
			approachTower = new NPCAction(this, AgentAction.Kind.ApproachTower);
			stunned = new NPCAction(this, AgentAction.Kind.Stunned);
			slideBack = new NPCAction(this, AgentAction.Kind.SlideBack);
			dead = new NPCAction(this, AgentAction.Kind.Dead);
			switchFaction = new NPCAction(this, AgentAction.Kind.SwitchFaction);
		}
		RegisterAction(move, MoveStart, Move);
		RegisterAction(attack, Attack, Attack);
		RegisterAction(approachTower, MoveStart, ApproachTower);
		RegisterAction(stunned, StunnedStart, Stunned);
		RegisterAction(slideBack, SlideBackStart, SlideBack);
		RegisterAction(dead, DeadStart, Dead);
		RegisterAction(switchFaction, FactionTimer, FactionTimer);

		if (healthBar != null)
		{
			healthBar.gameObject.SetActive(true);
			healthBar.Setup();
			healthBar.Show(1f);
		}

		// Every NPC starts by approaching the tower, but only enemies actually walk.
		AddAction(approachTower);
	}

	void Update()
	{
		ApplyConstraints();
		ExecuteModifiers();
		DoActions();
	}

	EDirection Heading()
	{
		// Enemies climb and every other kind walks down, so a faction switch also turns the NPC
		// around.
		return kind.isOfAgentKind(AgentSheet.Kind.ENEMY) ? EDirection.UP : EDirection.DOWN;
	}

	// puts the driver on the path where the NPC stands, going its way
	public void SetupMovementParams()
	{
		floorDriver.state.direction = EDirection.NONE;
		floorDriver.SetHeading(Tower.sharedTower.GetClosestWaypointTo(mytransform.position));
		floorDriver.SetDirection(Heading());
	}

	// drops the targets that are gone, dead or no longer accepted
	public void TargetsKeepUp()
	{
		for (int i = targetList.targets.Count - 1; i >= 0; --i)
		{
			Agent agent = targetList.targets[i].agent;
			// The loop runs backwards so RemoveAt skips nothing. The kind test drops a target
			// carrying any bit outside acceptsTargets; for example, ENEMY|ELUSIVE fails against
			// ENEMY alone.
			if (agent == null || !agent.gameObject.activeSelf || agent.isDead || !agent.traits.validTarget || (agent.kind & acceptsTargets) != agent.kind)
				targetList.targets.RemoveAt(i);
		}
	}

	protected virtual void DebugSay()
	{
		ConsoleLine.line.Show(gameObject.name + ": health " + traits.health + ", going " + floorDriver.state.direction, 3f);
	}

	void CreateEffects(EffectSheet.Occurance occurance)
	{
		foreach (EffectSheet effect in sheet.effects)
		{
			if (effect.occurance == occurance)
				EffectFactory.Create(effect, this, this);
		}
	}

	// stops or lets go on the moving and fighting
	void Hold(bool hold)
	{
		// Only these three are held. Stun, slide-back, death and faction actions keep running.
		foreach (AgentAction.Kind held in new AgentAction.Kind[] { AgentAction.Kind.Move, AgentAction.Kind.Attack, AgentAction.Kind.ApproachTower })
		{
			if (hold)
				actions[held].Pause();
			else
				actions[held].Resume();
		}
	}

	// enemies walk from where they spawn to the foot of the tower; allies stand on it already
	void ApproachTower(AgentAction action)
	{
		// An enemy stays in this action until MoveToPosition returns true at the ground floor's
		// start waypoint. Others hand over on the first step.
		if (kind.isOfAgentKind(AgentSheet.Kind.ENEMY) &&
			!floorDriver.MoveToPosition(traits.speed, Tower.sharedTower.groundFloor.GetStartWaypoint().transform.position))
			return;

		RemoveAction(action);
		SetupMovementParams();
		AddAction(actions[AgentAction.Kind.Move]);
		AddAction(actions[AgentAction.Kind.Attack]);
	}

	void MoveStart(AgentAction action)
	{
		PlayAnimation("run");
		action.Activate();
	}

	void Move(AgentAction action)
	{
		floorDriver.LinearMotion(traits.speed);
	}

	// stops to fight what is in reach, then walks on
	void Attack(AgentAction action)
	{
		// The cooldown runs down even with no target, so a newly found target can be hit on the
		// first frame.
		attackCooldownLeft -= Game.deltaTime;
		TargetsKeepUp();

		if (targetList.Count == 0)
		{
			// Walking resumes only when a fight ends. With no target and no fight, nothing
			// changes.
			if (isAttacking)
			{
				isAttacking = false;
				AddAction(actions[AgentAction.Kind.Move]);
			}
			return;
		}

		if (!isAttacking)
		{
			isAttacking = true;
			RemoveAction(actions[AgentAction.Kind.Move]);
			PlayAnimation("idle");
		}

		if (attackCooldownLeft <= 0)
		{
			// Each cooldown fires once at the first target.
			attackCooldownLeft = currentWeapon.cooldown;
			PlayAnimation("attack");
			PlayAnimation("idle");
			currentWeapon.FireAt(targetList.targets[0].agent, this);
		}
	}

	void StunnedStart(AgentAction action)
	{
		Hold(true);
		PlayAnimation("stun");
		CreateEffects(EffectSheet.Occurance.ON_STUN);
		action.Activate();
	}

	void Stunned(AgentAction action)
	{
		// Receive(STUN) sets the timer before the action is added.
		action.timer -= Game.deltaTime;
		if (action.timer <= 0)
		{
			RemoveAction(action);
			Hold(false);
			PlayAnimation("idle");
		}
	}

	// knocked back down the path for a while
	void SlideBackStart(AgentAction action)
	{
		Hold(true);
		floorDriver.SetSlideBack();
		action.Activate();
	}

	void SlideBack(AgentAction action)
	{
		// The NPC slides at the larger of slideDown and speed. The slide ends on the timer or when
		// the driver's direction drops to NONE.
		floorDriver.LinearMotion(Mathf.Max(traits.slideDown, traits.speed));
		action.timer -= Game.deltaTime;
		if (action.timer <= 0 || floorDriver.state.direction == EDirection.NONE)
		{
			RemoveAction(action);
			// The heading comes from kind, which a faction switch may have changed during the
			// slide.
			floorDriver.SetDirection(Heading());
			Hold(false);
		}
	}

	void DeadStart(AgentAction action)
	{
		collider.enabled = false;
		floorDriver.Deactivate();
		if (healthBar != null)
			healthBar.gameObject.SetActive(false);
		PlayAnimation(isFalling ? "fall" : "die");
		CreateEffects(isFalling ? EffectSheet.Occurance.ON_FALL_FROM_TOWER : EffectSheet.Occurance.ON_DEATH);
		CreateEffects(EffectSheet.Occurance.ON_DEATH_OF_ANY_KIND);
		// A falling body sinks 10 units per second for deadTime seconds.
		action.timer = sheet.deadTime;
		action.Activate();
	}

	void Dead(AgentAction action)
	{
		if (isFalling)
			mytransform.position += Vector3.down * 10f * Game.deltaTime;

		action.timer -= Game.deltaTime;
		if (action.timer <= 0)
		{
			RemoveAction(action);
			CreateEffects(EffectSheet.Occurance.ON_DECOMPOSE);
			// The object is deactivated rather than destroyed, so RESET_FROM_POOL can bring it
			// back.
			gameObject.SetActive(false);
		}
	}

	// a seduced enemy fights for the player until its time runs out
	void FactionTimer(AgentAction action)
	{
		action.timer -= Game.deltaTime;
		if (action.timer <= 0)
		{
			RemoveAction(action);
			// Reverts to the sheet's own kind.
			SwitchFaction(sheet.kind);
		}
	}

	void SwitchFaction(AgentSheet.Kind newKind)
	{
		Leave();
		kind = newKind;
		// A switched NPC targets ENEMY, ELUSIVE and NON_SEDUCIBLE kinds. Switching back to the
		// sheet's kind restores the sheet's accepted targets.
		acceptsTargets = newKind == sheet.kind ? sheet.acceptsTargets : AgentSheet.Kind.ENEMY | AgentSheet.Kind.ELUSIVE | AgentSheet.Kind.NON_SEDUCIBLE;
		Join();
		targetList.targets.Clear();
		floorDriver.SetDirection(Heading());
		EventManager.manager.agentChangedFaction(this);
	}

	protected override void Die()
	{
		// Guards against a second death, for example a knock-off arriving after death.
		if (isDead)
			return;

		base.Die();
		// Every action, including a running stun or faction timer, is dropped before dead is
		// queued.
		foreach (AgentAction action in actions.Values)
		{
			RemoveAction(action);
		}
		AddAction(actions[AgentAction.Kind.Dead]);
		// The event is raised for every NPC death, allies included.
		EventManager.manager.enemyKilled(this, mytransform.position);
	}

	protected override float ReceiveDamage(Damage damage)
	{
		float taken = base.ReceiveDamage(damage);
		if (isDead)
			return taken;

		if (healthBar != null)
			healthBar.Show(traits.health / traits.baseHealth);

		// A stun on the hit takes the place of any knockback from it.
		if (damage.stunTime > 0)
		{
			Receive(Message.STUN, this, damage.stunTime);
		}
		else if (damage.knockback && !traits.immuneToKnockback)
		{
			// knockOffChance: percent of the knocks that throw it off the tower
			if (Random.Range(0f, 100f) < damage.knockOffChance)
			{
				// A knockOffChance of 25 throws the NPC off on about one knock in four.
				isFalling = true;
				Die();
			}
			else
			{
				slideBack.timer = Random.Range(damage.knockbackTime.min, damage.knockbackTime.max);
				AddAction(slideBack);
			}
		}
		return taken;
	}

	public override object Receive(Message message, Atom sender, params object[] args)
	{
		if (message == Message.STUN)
		{
			if (!isDead)
			{
				// A new stun extends a running one but never shortens it, so 2 s left plus a 1 s
				// stun keeps 2 s.
				stunned.timer = Mathf.Max(stunned.timer, (float)args[0]);
				if (!stunned.isActive)
					AddAction(stunned);
			}
		}
		else if (message == Message.CHANGE_FACTION)
		{
			// The arguments are the new kind, a duration in seconds, and an optional effect.
			// FactionTimer switches back when the duration runs out.
			SwitchFaction((AgentSheet.Kind)args[0]);
			switchFaction.timer = (float)args[1];
			AddAction(switchFaction);
			if (args[2] != null)
				EffectFactory.Create((EffectSheet)args[2], this, this, this);
		}
		else if (message == Message.BLOCK_MOVEMENT)
		{
			// Adds a constraint on the Move action that lasts args[0] seconds.
			Constraint constraint = new Constraint();
			constraint.kind = Constraint.Kind.ACTION;
			constraint.actionKind = AgentAction.Kind.Move;
			constraint.lifeTime = (float)args[0];
			constraint.agent = this;
			constraints.Add(constraint);
		}
		else if (message == Message.APPEAR)
		{
			CreateEffects(EffectSheet.Occurance.ON_SPAWN);
		}
		else if (message == Message.RESET_FROM_POOL)
		{
			// Restores a pooled NPC's flags, state, targets, driver and collider. Setup then
			// re-registers the actions and queues approachTower before the object is shown and
			// joined.
			isDead = false;
			isFalling = false;
			isAttacking = false;
			InitState();
			acceptsTargets = sheet.acceptsTargets;
			ClearActions();
			ClearModifiers();
			constraints.Clear();
			targetList.targets.Clear();
			floorDriver.state.deactivated = false;
			collider.enabled = true;
			Setup();
			gameObject.SetActive(true);
			Join();
		}
		else if (message == Message.ADD_MODIFIER)
		{
			TraitModifier modifier = (TraitModifier)args[0];
			if (modifier != null)
			{
				modifier.Start(this);
				modifiers.Add(modifier);
			}
			// The effect argument is optional.
			if (args.Length > 1 && args[1] != null)
				EffectFactory.Create((EffectSheet)args[1], this, this, this);
		}
		else if (message == Message.SET_POSITION)
		{
			// With no argument, the driver is set to the NPC's current position.
			floorDriver.SetPosition(args.Length == 0 ? mytransform.position : (Vector3)args[0]);
		}
		else
		{
			return base.Receive(message, sender, args);
		}
		return null;
	}
}
