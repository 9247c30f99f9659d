/*
 * An NPC that lurks on a floor, then fires a hook upward and climbs to the floor above. Setup
 * registers a lurking and a grappling action and starts with lurking. Lurking counts down a random
 * timer; when it expires with no targets and a non-roof floor above, Move, Attack and Lurking are
 * swapped out for Grappling. Grappling advances one phase at a time (aim, shoot, extend rope,
 * climb, land) and then restores the earlier actions. While canFall is set, destroying the Hook
 * makes the HookMan fall and die.
 */
using UnityEngine;

public class HookMan : NPC
{
	public Hook theHook;
	public GameObject hook;
	public GameObject rope;

	GrapplingAction grappling;
	AgentAction lurking;
	/// <summary>
	/// True only from the moment the hook anchors until landing begins; outside that span
	/// HookDestroyed does nothing.
	/// </summary>
	bool canFall = false;

	//What's the duration of the hook fire animation in seconds?
	public float hookFireTime = 1.5f;

	/// <summary>
	/// Effect created on the HookMan when the hook is fired.
	/// </summary>
	public EffectSheet hookFireEffect = new EffectSheet();

	protected override void Setup()
	{
		base.Setup();

		// The action objects and their callbacks are created on the first Setup only; later calls
		// reuse the same objects.
		if (grappling == null)
		{
			grappling = new GrapplingAction();
			RegisterAction(grappling, GrapplingStart, Grappling);
		}
		else
		{
			RegisterAction(grappling);
		}

		if (lurking == null)
		{
			lurking = new AgentAction();
			lurking.kind = AgentAction.Kind.Lurking;
			RegisterAction(lurking, LurkingStart, Lurking);
		}
		else
		{
			RegisterAction(lurking);
		}

		AddAction(lurking);

		hook.SetActive(false);
		rope.SetActive(false);

		canFall = false;
	}

	public void HookDestroyed()
	{
		if (canFall == true)
		{
			hook.SetActive(false);
			rope.SetActive(false);

			isFalling = true;
			Die();
		}
	}

	void GrapplingStart(AgentAction action)
	{
		if (isDead == true)
		{
			return;
		}

		GrapplingAction grappleAction = (GrapplingAction) action;
		grappleAction.state = GrapplingAction.State.AIMING;
		PlayAnimation("hookaim");

		// The HookMan cannot be hit while grappling; the collider comes back at the end of
		// LANDING.
		collider.enabled = false;

		canFall = false;

		grappleAction.Activate();
	}

	void Grappling(AgentAction action)
	{
		if (isDead == true)
		{
			return;
		}

		GrapplingAction grappleAction = (GrapplingAction) action;
		if (grappleAction.state == GrapplingAction.State.AIMING)
		{
			// Waits for the aim animation to end. The target is 7.2 − 0.2 = 7.0 above the current
			// height, so from y = 10 the hook aims for 17.
			if (anim.IsPlaying("hookaim") == false)
			{
				grappleAction.hookTargetY = mytransform.position.y + 7.2f - 0.2f;
				grappleAction.state = GrapplingAction.State.SHOOTING;
				PlayAnimation("hookshoot");

				AudioController.Play("Hookman_fires_hook");

				// magic casting effects?
				EffectFactory.Create(hookFireEffect, this, this, null);
			}
		}
		else if (grappleAction.state == GrapplingAction.State.SHOOTING)
		{
				// Runs on the tick after SHOOTING begins. Hook speed is 7.2 / hookFireTime, so the
				// default 1.5 s gives 4.8 units per second.
				hook.SetActive(true);
				rope.SetActive(true);
				grappleAction.state = GrapplingAction.State.RELEASIING;
				grappleAction.hookTargetDistance = 7.2f;
				grappleAction.hookSpeed = grappleAction.hookTargetDistance / hookFireTime;
				grappleAction.hookTransform = hook.transform;
				grappleAction.ropeTransform = rope.transform;
		}
		else if (grappleAction.state == GrapplingAction.State.RELEASIING)
		{
			Vector3 hookPos = grappleAction.hookTransform.position;
			// The hook moves by speed × deltaTime each tick, and the rope's y scale is 11.3 times
			// the local height gap between hook and rope.
			float delta = grappleAction.hookSpeed * HQ.deltaTime;
			hookPos.y += delta;
			grappleAction.hookTransform.position = hookPos;

			Vector3 ropeScale = grappleAction.ropeTransform.localScale;
			float ropeDiff = grappleAction.hookTransform.localPosition.y - grappleAction.ropeTransform.localPosition.y;
			ropeScale.y = ropeDiff* 11.3f;
			grappleAction.ropeTransform.localScale = ropeScale;

			// Once the target is reached, climbing speed becomes 7.2 / actTime, so an actTime of 2
			// gives 3.6 units per second.
			if (grappleAction.hookTransform.position.y >= grappleAction.hookTargetY)
			{
				grappleAction.state = GrapplingAction.State.CLIMBING;
				grappleAction.hookSpeed = grappleAction.hookTargetDistance / traits.actTime;
				PlayAnimation("hookclimb");
				AudioController.Play("Hookman_attached");

				canFall = true;
				theHook.Activate();
			}
			// Set on every tick, so the anchor is the height the hook finally reached, which can
			// overshoot the target by up to one step.
			grappleAction.hookAnchoredAt = grappleAction.hookTransform.position.y;
		}
		else if (grappleAction.state == GrapplingAction.State.CLIMBING)
		{
			Vector3 mypos = mytransform.position;
			float delta = grappleAction.hookSpeed * HQ.deltaTime;
			mypos.y += delta;
			mytransform.position = mypos;

			Vector3 hookPos = grappleAction.hookTransform.position;
			// Writing the hook's world height back each tick keeps it at the anchor while the
			// HookMan rises.
			hookPos.y = grappleAction.hookAnchoredAt;
			grappleAction.hookTransform.position = hookPos;

			Vector3 ropeScale = grappleAction.ropeTransform.localScale;
			float ropeDiff = grappleAction.hookTransform.localPosition.y- grappleAction.ropeTransform.localPosition.y ;
			ropeScale.y = ropeDiff * 11.3f;
			grappleAction.ropeTransform.localScale = ropeScale;

			// Landing starts within 2 units below the anchor; the hook and rope are hidden and
			// falling is no longer possible.
			if (mytransform.position.y >= grappleAction.hookAnchoredAt - 2.0f)
			{
				//animation change to land
				grappleAction.state = GrapplingAction.State.LANDING;
				PlayAnimation("hookland");

				hook.SetActive(false);
				rope.SetActive(false);

				canFall = false;
			}
		}
		else if (grappleAction.state == GrapplingAction.State.LANDING)
		{
			// When the landing animation ends, the HookMan is placed through floorDriver and its
			// normal actions return; until then it keeps rising at 3 units per second, clamped at
			// the anchor height.
			if (anim.IsPlaying("hookland") == false)
			{
				//place down at the floor center, remove grappling, insert back attack/move
				floorDriver.SetPosition(mytransform.position);

				RemoveAction(actions[AgentAction.Kind.Grappling]);
				AddAction(actions[AgentAction.Kind.Move]);
				AddAction(actions[AgentAction.Kind.Attack]);
				AddAction(actions[AgentAction.Kind.Lurking]);

				collider.enabled = true;
			}
			else
			{
				Vector3 mypos = mytransform.position;
				float delta = 3f * HQ.deltaTime;
				mypos.y += delta;

				if (mypos.y >= grappleAction.hookAnchoredAt)
				{
					mypos.y = grappleAction.hookAnchoredAt;
				}

				mytransform.position = mypos;
			}
		}
	}

	void LurkingStart(AgentAction self)
	{
		if (isDead == true)
		{
			return;
		}

		// Waiting time is picked between the cooldown and staytime traits.
		self.timer = Random.Range(traits.cooldown, traits.staytime);

		self.Activate();
	}

	void Lurking(AgentAction self)
	{
		// The countdown pauses while the HookMan is approaching the tower, stunned, sliding back,
		// or dead.
		if (actions[AgentAction.Kind.ApproachTower].isActive || actions[AgentAction.Kind.Stunned].isActive || actions[AgentAction.Kind.SlideBack].isActive || isDead == true)
		{
			return;
		}

		self.timer -= HQ.deltaTime;
		// The floor above is probed 7.21 above the current height. If either probe finds no floor,
		// the timer stays at or below zero and the check repeats every tick.
		if (self.timer <= 0 && targetList.targets.Count == 0)
		{
			Floor floor = Tower.sharedTower.GetFloorAtHeight(mytransform.position.y);
			if (floor != null)
			{
				Floor nextFloor = Tower.sharedTower.GetFloorAtHeight(mytransform.position.y + 7.2f + 0.01f);
				if (nextFloor != null)
				{
					if (nextFloor.kind == Floor.Kind.ROOF)
					{
						// Below a roof the HookMan only stops lurking; Move and Attack stay and no
						// climb starts.
						RemoveAction(actions[AgentAction.Kind.Lurking]);
					}
					else
					{
						RemoveAction(actions[AgentAction.Kind.Lurking]);
						RemoveAction(actions[AgentAction.Kind.Move]);
						RemoveAction(actions[AgentAction.Kind.Attack]);
						AddAction(actions[AgentAction.Kind.Grappling]);					
					}
				}
			}
		}
	}
}
