/*
 * Runs the Baron boss NPC. One attack action is set up once and updated every frame. Each frame it
 * first runs every configured power's callback, so cooldowns keep counting down. A power that
 * reports ready takes over. Otherwise the boss runs its own target-driven cast-and-attack cycle.
 * At the end of the frame it removes or restores the Move action, depending on whether anything is
 * holding the boss still. Setup resets the look and health and rebuilds the powers from the sheet.
 * Incoming damage writes health into player state and swaps visual stages as health falls.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;

public class Baron : NPC
{
	/// <summary>
	/// Created on the first Setup only; later Setups register the same instance again.
	/// </summary>
	private BaronAttack baronAttack;
	/// <summary>
	/// Looked up only while null, so the first matching locator found is kept across Setups.
	/// </summary>
	private Transform lightningSpawn;
	/// <summary>
	/// Shown from Setup until health falls to 70% or less.
	/// </summary>
	public List<GameObject> phase1Look = new List<GameObject>();
	/// <summary>
	/// Hidden at Setup, shown from 70% down, and hidden again at 30% or less.
	/// </summary>
	public List<GameObject> phase2Look = new List<GameObject>();
	
	/// <summary>
	/// Rebuilt on every Setup in sheet order. Order matters: when several powers are ready in one
	/// frame, the last one in the list is the one activated.
	/// </summary>
	List<BaronPower> powers = new List<BaronPower>();
	/// <summary>
	/// Visual stage 1, 2 or 3; it only moves forward in SetupAppearance and goes back to 1 only in
	/// Setup.
	/// </summary>
	private int appearance = 1;
	
	protected override void Setup()
	{
		base.Setup();
		
		// On first use the action is registered with BaronAttackStart and BaronAttack as its start
		// and update callbacks.
		if (baronAttack == null)
		{
			baronAttack = new BaronAttack(this);
			RegisterAction(baronAttack, BaronAttackStart, BaronAttack);
		}
		else
		{
	    	RegisterAction(baronAttack);
		}
		
		AddAction(baronAttack);
		
		appearance = 1;
		
		foreach (GameObject g in phase1Look)
		{
			g.SetActive(true);
		}
		foreach (GameObject g in phase2Look)
		{
			g.SetActive(false);
		}
		
		// Health goes back to full on every Setup, so a reused boss starts at stage 1 with full
		// health.
		traits.health = traits.baseHealth;
		
		if (lightningSpawn == null)
		{
			foreach(Locator loc in locators)
			{
				if (loc.location == Locator.Location.MISSILE_FIRING_LOW_POINT)
				{
					lightningSpawn = loc.transform;
					break;
				}
			}
		}
		
		// Cleared first so that repeated Setups do not stack duplicate powers.
		powers.Clear();
		if (sheet.powerInfos != null)
		{
			foreach (PowerInfo pInfo in sheet.powerInfos)
			{
				// Power sheets are looked up by the power kind's name, and each entry is a list of
				// per-level sheets.
				ListConfigData<PowerSheet> levelSheets = Sheets.powers[pInfo.kind.ToString()];
				PowerSheet powerSheet = null;
				
				// Converts the 1-based level to an index and clamps it to the last sheet. For
				// example, level 2 becomes index 1, and level 5 with 3 sheets becomes index 2.
				int levelIndex = pInfo.level-1;
				if (levelIndex > levelSheets.Count-1)
					levelIndex = levelSheets.Count-1;
				
				// The clone is the object whose cooldownLeft the power callbacks count down and
				// reset.
				powerSheet = levelSheets[levelIndex].Clone();
				powerSheet.Init();
				
				// Each kind is paired with the BaronPower type that holds its runtime state and
				// with the Baron method that drives it. Kinds not matched here add no power.
				if (powerSheet.kind == PowerSheet.Kind.BARON_LIGHTNING)
				{
					BaronPower curP = new BaronPower();
					curP.powerSheet = powerSheet;
					curP.action = BaronLightning;
					powers.Add(curP);
				}
				else if (powerSheet.kind == PowerSheet.Kind.BARON_SPAWN_IMP)
				{
					BaronPower_Imp curP = new BaronPower_Imp();
					curP.powerSheet = powerSheet;
					curP.action = BaronImps;
					powers.Add(curP);
				}
				else if (powerSheet.kind == PowerSheet.Kind.BARON_TREMOR)
				{
					BaronPower_Tremor curP = new BaronPower_Tremor();
					curP.powerSheet = powerSheet;
					curP.action = BaronTremor;
					powers.Add(curP);
				}
				else if (powerSheet.kind == PowerSheet.Kind.BARON_VAMPIRE_BREATH)
				{
					BaronPower_VampireBreath curP = new BaronPower_VampireBreath();
					curP.powerSheet = powerSheet;
					curP.action = BaronVampireBreath;
					powers.Add(curP);
				}
			}
		}
	}
	
	/// <summary>
	/// The attack action starts only while the ApproachTower action is not active.
	/// </summary>
	private void BaronAttackStart(AgentAction self)
	{
	    if (!actions[AgentAction.Kind.ApproachTower].isActive)
	    {
	        self.Activate();
	    }
	}
	
	private void BaronAttack(AgentAction action)
	{
		BaronAttack baronAction = (BaronAttack)action;
		
		// The attack cooldown counts down in every state, including while a power is running.
		baronAction.attackCooldownLeft -= Game.deltaTime;
		
		bool petrified = false;
		
		BaronPower curActivePower = null;
		
		// Every power's callback runs each frame, even when inactive, so cooldowns and readiness
		// stay current. Any power that blocks movement keeps the boss still.
		foreach (BaronPower p in powers)
		{
			p.action(p);
			if (p.blockMovement)
				petrified = true;
			
			if (p.readyForAction)
				curActivePower = p;
		}
		
		// A ready power preempts the normal cycle. Because state becomes USING_POWER here, the
		// WAITING/CASTING branches below are skipped this same frame. A power already in use is
		// never replaced by another.
		if (curActivePower != null && baronAction.state != global::BaronAttack.State.USING_POWER)
		{
			curActivePower.Activate();
			baronAction.activePower = curActivePower;
			
			baronAction.state = global::BaronAttack.State.USING_POWER;
		}
		
	    // In WAITING, just having targets keeps the boss still, whether or not the cooldown has
	    // run out.
	    if (baronAction.state == global::BaronAttack.State.WAITING)
		{
			TargetsKeepUp();
			
			if (targetList.targets.Count != 0)
			{
				petrified = true;
			}

			// The cooldown must be below zero, not just zero. Cast length is taken from the
			// current weapon's prepareTime.
			if (baronAction.attackCooldownLeft < 0 && 
			    targetList.targets.Count != 0)
			{
				baronAction.castTime = currentWeapon.prepareTime;
				baronAction.state = global::BaronAttack.State.CASTING;
				
				PlayAnimation("casting");
				
				if (currentWeapon.fireEffects != null)
				{
				    foreach (EffectSheet effectInfo in currentWeapon.fireEffects)
				    {
				        if (effectInfo.occurance == EffectSheet.Occurance.ON_CAST_START)
				        {
				            Atom effect = EffectFactory.Create(effectInfo, this, this);
							// Cast-start effects are told to die after castTime, so they end with
							// the cast.
							effect.Receive(Message.DIE_AFTER, this, baronAction.castTime);
				        }
				    }
				}
			}
		}
		else if (baronAction.state == global::BaronAttack.State.CASTING)
		{
			petrified = true;
			baronAction.castTime -= Game.deltaTime;
			
			if (baronAction.castTime <= 0)
			{
			    // The cast resolves with a fixed 2-second cooldown. The weapon fires once at each
			    // target in the list, so 3 targets give 3 shots.
			    baronAction.state = global::BaronAttack.State.ATTACK;
				PlayAnimation("attack");
				PlayAnimation("idle");
			    baronAction.attackCooldownLeft = 2;
				if (targetList.targets.Count != 0)
				{
					foreach(Target target in targetList.targets)
					{
						currentWeapon.FireAt(target.agent, this, null, null);
					}
				}
			}
		}
		else if (baronAction.state == global::BaronAttack.State.ATTACK)
		{
			// The boss stays in ATTACK and keeps still until the "attack" animation stops playing.
			petrified = true;
			
			if (anim.IsPlaying("attack") == false)
			{
				baronAction.state = global::BaronAttack.State.WAITING;
			}
		}
		else if (baronAction.state == global::BaronAttack.State.USING_POWER)
		{
			// The power ends itself by clearing active, either at the end of its phase chain or
			// through DeActivate. Until then the boss stays in USING_POWER.
			if (baronAction.activePower.active == false)
			{
				baronAction.activePower = null;
				baronAction.state = global::BaronAttack.State.WAITING;
			}
		}
		
		// Move is removed while anything holds the boss still and re-added as soon as nothing
		// does.
		if (petrified)
		{
			if (actions[AgentAction.Kind.Move].isActive)
			{
				RemoveAction(actions[AgentAction.Kind.Move]);
			}
		}
		else
		{
			if (!petrified && actions[AgentAction.Kind.Move].isActive == false)
			{
				AddAction(actions[AgentAction.Kind.Move]);
			}
		}
	}
	
	/// <summary>
	/// Vampire breath is ready once its cooldown is done and the player's y lies between the boss's
	/// y and that y plus breathRange. When active it goes through these steps: "magic" animation, a
	/// looping cast with a prepare effect for castTime, then a breath effect for breathDuration
	/// that damages the player every breathDamageInterval.
	/// </summary>
	private void BaronVampireBreath(BaronPower bpower)
	{
		BaronPower_VampireBreath self = (BaronPower_VampireBreath)bpower;
		BaronVampireBreathPower power = (BaronVampireBreathPower)self.powerSheet;
		
		// Cleared every frame, so readiness holds only on frames where the range check passes.
		self.readyForAction = false;
		
		// The cooldown keeps decreasing below zero while the boss waits for the player to come
		// into range.
		power.cooldownLeft -= Game.deltaTime;
		if (power.cooldownLeft <= 0)
		{
			self.cooldownReady = true;
			if (Game.manager.thePlayer.mytransform.position.y < mytransform.position.y ||
				Game.manager.thePlayer.mytransform.position.y > mytransform.position.y + power.breathRange)
				self.readyForAction = false;
			else
				self.readyForAction = true;
		}
		
		if (self.active == false)
			return;
		
		if (self.phase == BaronPower.Phase.IDLE)
		{
			self.blockMovement = true;
			self.phase = BaronPower.Phase.PHASE_1;
			PlayAnimation("magic");
		}
		else if (self.phase == BaronPower.Phase.PHASE_1)
		{
			self.blockMovement = true;
			if (anim.IsPlaying("magic") == false)
			{
				PlayAnimation("magic_loop");
				self.castTime = power.castTime;
				EffectFactory.Create(power.prepareEffect, this, this);
				self.phase = BaronPower.Phase.PHASE_2;	
			}
		}
		else if (self.phase == BaronPower.Phase.PHASE_2)
		{
			self.blockMovement = true;
			self.castTime -= Game.deltaTime;
			if (self.castTime <= 0)
			{
				self.breathEffect = EffectFactory.Create(power.breathEffect, this, this);
				self.duration = power.breathDuration;
				self.damageInterval = power.breathDamageInterval;
				self.phase = BaronPower.Phase.PHASE_3;
			}
		}
		else if (self.phase == BaronPower.Phase.PHASE_3)
		{
			self.blockMovement = true;
			self.duration -= Game.deltaTime;
			self.damageInterval -= Game.deltaTime;
			
			if (self.damageInterval <= 0)
			{
				// The interval timer is refilled before the range check, so ticks keep their
				// rhythm even when the player is out of range.
				self.damageInterval = power.breathDamageInterval;
				
				if (Game.manager.thePlayer.mytransform.position.y >= mytransform.position.y &&
					Game.manager.thePlayer.mytransform.position.y <= mytransform.position.y + power.breathRange)
				{
						// The player's reply to DAMAGE is treated as a float heal for the boss,
						// capped at baseHealth. For example, with base 100 and health 90, a reply
						// of 15 gives 105, which is capped to 100.
						object vampireHeal = Game.manager.thePlayer.Receive(Message.DAMAGE, this, power.breathDamage);
						if (vampireHeal != null)
						{
							float health = (float)vampireHeal;
							traits.health += health;
							if (traits.health > traits.baseHealth)
								traits.health = traits.baseHealth;
						}
					if (healthBar != null)
					{
						healthBar.Show(traits.health/traits.baseHealth);
					}
				}
			}
			
			// Ending the breath destroys its effect and restarts the cooldown from full.
			if (self.duration <= 0)
			{
				self.blockMovement = false;
				self.active = false;
				self.phase = BaronPower.Phase.IDLE;
				EffectFactory.DestroyEffect(self.breathEffect);
				self.breathEffect = null;
				power.cooldownLeft = power.cooldown;
			}
		}
	}
	
	/// <summary>
	/// Tremor is ready once its cooldown is done and there are targets. When active it casts,
	/// charges for chargeTime, then plays "summon" once per tremor. Each summon spawns a tremor
	/// agent on a randomly chosen floor, with timeBetweenTremors between summons.
	/// </summary>
	private void BaronTremor(BaronPower bpower)
	{
		BaronPower_Tremor self = (BaronPower_Tremor)bpower;
		BaronTremorPower power = (BaronTremorPower)self.powerSheet;
		
		self.readyForAction = false;
		
		power.cooldownLeft -= Game.deltaTime;
		if (power.cooldownLeft <= 0)
		{
			self.cooldownReady = true;
			self.cooldownReady = true;
			
			TargetsKeepUp();
			
			if (targetList.targets.Count != 0)
				self.readyForAction = true;
			else
				self.readyForAction = false;
		}
		
		if (self.active == false)
			return;
		
		if (self.phase == BaronPower.Phase.IDLE)
		{
			self.blockMovement = true;
			PlayAnimation("casting");
			self.timer = power.castTime;
			// floorTargets gets the current floor plus numberOfTremors random floors, so it holds
			// numberOfTremors + 1 entries and never runs empty before the count ends the power.
			self.floorTargets.Clear();
			int curFloor = Tower.sharedTower.GetFloorIndexFromWorldPos(mytransform.position);
			self.floorTargets.Add(curFloor);
			// Integer division, so a floorReach of 5 gives a range of 2 floors each way.
			int range = power.floorReach/2;
			
			int min = 0;
			if (min < curFloor-range)
				min = curFloor-range;
			
			// The upper bound is clamped to floors.Count - 2. For example, with curFloor 5, range
			// 2 and 6 floors, the range is 3..4. Random.Range on ints excludes its max, hence the
			// + 1 below.
			int max = Tower.sharedTower.floors.Count-2;
			if (max >= curFloor+range)
				max = curFloor+range;
			
			for (int i = 0; i < power.numberOfTremors; ++i)
			{
				int rFloor = Random.Range(min, max + 1);
				self.floorTargets.Add(rFloor);
			}
			
			self.tremorsSpawned = 0;
			
			self.phase = BaronPower.Phase.PHASE_1;
		}
		else if (self.phase == BaronPower.Phase.PHASE_1)
		{
			if (anim.IsPlaying("casting") == false)
			{
				PlayAnimation("charging");
				self.timer = power.chargeTime;
				
				if (power.chargingEffect != null)
				{
					EffectFactory.Create(power.chargingEffect, this, this);
				}
				
				if (power.chargingEffect2 != null)
				{
					EffectFactory.Create(power.chargingEffect2, this, this);
				}
				
				self.phase = BaronPower.Phase.PHASE_2;
			}
		}
		else if (self.phase == BaronPower.Phase.PHASE_2)
		{
			self.timer -= Game.deltaTime;
			if (self.timer <= 0)
			{
				PlayAnimation("summon");
				self.phase = BaronPower.Phase.PHASE_3;
			}
		}
		else if (self.phase == BaronPower.Phase.PHASE_3)
		{
			if (anim.IsPlaying("summon") == false)
			{
				// Picks a random listed floor and removes it, then places the tremor at a random
				// waypoint on that floor. The tremor receives its damage, position, and duration,
				// charge and interval data.
				int targetIndex = Random.Range(0, self.floorTargets.Count);
				int targetFloor = self.floorTargets[targetIndex];
				Floor theFloor = Tower.sharedTower.floors[targetFloor];
				self.floorTargets.RemoveAt(targetIndex);
				var waypointIndex = Random.Range(0, theFloor.waypoints.Count);
				
				Vector3 floorPos = theFloor.waypoints[waypointIndex].transform.position;

				Agent tremor = WaveManager.manager.CreateAgentNotInWave(power.tremorAgentName, floorPos);
				tremor.Receive(Message.SETUP_DAMAGE, this, power.tremorDamage);
				tremor.Receive(Message.SET_POSITION, this, floorPos);
				tremor.Receive(Message.SET_CUSTOM_DATA, this, power.tremorDuration, 
								power.tremorChargeTime, power.tremorDamageInterval);
			
				
				// After numberOfTremors spawns the power ends and restarts its cooldown. Otherwise
				// it goes back to PHASE_2 to wait timeBetweenTremors before the next summon.
				self.tremorsSpawned++;
				if (self.tremorsSpawned >= power.numberOfTremors)
				{
					power.cooldownLeft = power.cooldown;
					self.phase = BaronPower.Phase.IDLE;
					self.active = false;
					self.blockMovement = false;
					
				}
				else
				{
					self.phase = BaronPower.Phase.IDLE;
					self.blockMovement = true;
					self.timer = power.timeBetweenTremors;
					self.phase = BaronPower.Phase.PHASE_2;
				}
			}
		}
	}
	
	/// <summary>
	/// Lightning is ready once its cooldown is done and there are targets. When active it casts,
	/// charges for chargeTime, plays "summon", and spawns bolts when the summon ends.
	/// </summary>
	private void BaronLightning(BaronPower self)
	{
		BaronLightningPower power = (BaronLightningPower)self.powerSheet;
		
		self.readyForAction = false;
		
		power.cooldownLeft -= Game.deltaTime;
		if (power.cooldownLeft <= 0)
		{
			self.cooldownReady = true;
			TargetsKeepUp();
			
			if (targetList.targets.Count != 0)
				self.readyForAction = true;
			else
				self.readyForAction = false;
		}
		
		if (self.active == false)
			return;

		if (self.phase == BaronPower.Phase.IDLE)
		{
			self.blockMovement = true;
	    	PlayAnimation("casting");
			self.timer = power.castTime;
			
			self.phase = BaronPower.Phase.PHASE_1;
		}
		else if (self.phase == BaronPower.Phase.PHASE_1)
		{
			if (anim.IsPlaying("casting") == false)
			{
				PlayAnimation("charging");
				self.timer = power.chargeTime;
				
				if (power.chargingEffect != null)
				{
					EffectFactory.Create(power.chargingEffect, this, this);
				}
				
				self.phase = BaronPower.Phase.PHASE_2;	
			}
		}
		else if (self.phase == BaronPower.Phase.PHASE_2)
		{
			self.timer -= Game.deltaTime;
			if (self.timer <= 0)
			{
				PlayAnimation("summon");
				self.phase = BaronPower.Phase.PHASE_3;
			}
		}
		else if (self.phase == BaronPower.Phase.PHASE_3)
		{
			if (anim.IsPlaying("summon") == false)
			{
				// The power is ended before spawning, so the boss is released this same frame.
				self.phase = BaronPower.Phase.IDLE;
				
				self.active = false;
				self.blockMovement = false;
				
				// One bolt always spawns at the lightning locator.
				var spawnPos = lightningSpawn.position;
				{
					Agent lightning = WaveManager.manager.CreateAgentNotInWave(power.lightningAgentName, spawnPos);
					lightning.Receive(Message.SETUP_DAMAGE, this, power.lightningDamage);
					lightning.Receive(Message.SET_POSITION, this, spawnPos);
				}
				
				{
					// A second bolt 3.6 units higher spawns unless the boss is on the roof, and
					// only if that height is below the base's y.
					if (floorDriver.state.currentFloor != Tower.sharedTower.roof)
					{
						spawnPos.y = lightningSpawn.position.y+3.6f;
						if(spawnPos.y < Game.manager.theBase.mytransform.position.y)
						{
							Agent lightning = WaveManager.manager.CreateAgentNotInWave(power.lightningAgentName, spawnPos);
							lightning.Receive(Message.SETUP_DAMAGE, this, power.lightningDamage);
							lightning.Receive(Message.SET_POSITION, this, spawnPos);
						}
					}

					// A third bolt 3.6 units lower spawns unless the boss is on the ground floor,
					// so a boss in the middle of the tower can fire up to three bolts.
					if (floorDriver.state.currentFloor != Tower.sharedTower.groundFloor)
					{
						spawnPos.y = lightningSpawn.position.y-3.6f;
	
						Agent lightning = WaveManager.manager.CreateAgentNotInWave(power.lightningAgentName, spawnPos);
						lightning.Receive(Message.SETUP_DAMAGE, this, power.lightningDamage);
						lightning.Receive(Message.SET_POSITION, this, spawnPos);
					}
				}
				
				power.cooldownLeft = power.cooldown;
			}
		}
	}
	
	/// <summary>
	/// The imp power is ready as soon as its cooldown is done, with no target check. When active it
	/// plays "magic" with a charging effect, swaps that effect for a spawn loop, and spawns imps
	/// one at a time. It then waits a fixed 1.5 seconds before ending.
	/// </summary>
	private void BaronImps(BaronPower bpower)
	{
		BaronPower_Imp self = (BaronPower_Imp)bpower;
		BaronImpPower power = (BaronImpPower)self.powerSheet;
		
		self.readyForAction = false;
		
		power.cooldownLeft -= Game.deltaTime;
		if (power.cooldownLeft <= 0)
		{
			self.cooldownReady = true;
			self.readyForAction = true;
		}
		
		if (self.active == false)
			return;
		
		if (self.phase == BaronPower.Phase.IDLE)
		{
			self.blockMovement = true;
			self.phase = BaronPower.Phase.PHASE_1;
			PlayAnimation("magic");
			
			self.totalSpawned = 0;
			// spawnCooldown starts at 0, so the first imp spawns on the first PHASE_2 frame.
			self.spawnCooldown = 0;
			
			self.blockMovement = true;
			
			// Spawn and goto locators are searched only while spawnPoint is null. With no break,
			// the last matching locator of each kind wins.
			if (self.spawnPoint == null)
			{
				foreach (var locator in locators)
				{
					if (locator.location == Locator.Location.SPAWN_POINT)
					{
						self.spawnPoint = locator.transform;
					}
					else if (locator.location == Locator.Location.GOTO_POINT)
					{
						self.targetPoint = locator.transform;
					}
				}
			}
			
			if (power.chargingEffect != null)
			{
				self.chargingEffect = EffectFactory.Create(power.chargingEffect, this, this);
			}
		}
		else if (self.phase == BaronPower.Phase.PHASE_1)
		{
			self.blockMovement = true;
			if (anim.IsPlaying("magic") == false)
			{
				PlayAnimation("magic_loop");
				self.phase = BaronPower.Phase.PHASE_2;
				
				if (self.chargingEffect != null)
				{
					EffectFactory.DestroyEffect(self.chargingEffect);
					self.chargingEffect = null;
				}
				
				if (power.spawnImpLoopEffect != null)
				{
					self.spawnImpLoopEffect = EffectFactory.Create(power.spawnImpLoopEffect, this, this);
				}
			}
		}
		else if (self.phase == BaronPower.Phase.PHASE_2)
		{
			self.blockMovement = true;
			self.spawnCooldown -= Game.deltaTime;
			if (self.spawnCooldown <= 0)
			{
				// Each imp is started toward the goto point and given the power's damage. Later
				// imps follow at timeBetweenImps intervals until numberOfImpsToSpawn is reached.
				Agent imp = WaveManager.manager.CreateAgent("Imp_red", self.spawnPoint.position);
				imp.Receive(Message.START, this, self.spawnPoint, self.targetPoint);
				imp.Receive(Message.SETUP_DAMAGE, this, power.impDamage);
				self.spawnCooldown = power.timeBetweenImps;
				self.totalSpawned++;
				
				if (self.totalSpawned >= power.numberOfImpsToSpawn)
				{
					self.phase = BaronPower.Phase.PHASE_3;
					self.timer = 1.5f;
				}
			}
		}
		else if (self.phase == BaronPower.Phase.PHASE_3)
		{
			self.blockMovement = true;
			self.timer -= Game.deltaTime;
			if (self.timer <= 0)
			{
				self.phase = BaronPower.Phase.IDLE;
				self.active = false;
				self.blockMovement = false;
				power.cooldownLeft = power.cooldown;
				
				if (self.spawnImpLoopEffect != null)
				{
					EffectFactory.DestroyEffect(self.spawnImpLoopEffect);
					self.spawnImpLoopEffect = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Moves the look forward by health fraction. A single large hit can pass both checks in one
	/// call: with base 1000, dropping from 800 to 250 (0.25) goes from stage 1 straight to stage 3
	/// with every look hidden.
	/// </summary>
	private void SetupAppearance()
	{
		float healthFraction = traits.health/traits.baseHealth;
		
		if (appearance == 1 && healthFraction <= .7f)
		{
			appearance = 2;
			foreach (GameObject g in phase1Look)
			{
				g.SetActive(false);
			}
			foreach (GameObject g in phase2Look)
			{
				g.SetActive(true);
			}
		}
		
		if (appearance == 2 && healthFraction <= .3f)
		{
			appearance = 3;
		foreach (GameObject g in phase1Look)
			{
				g.SetActive(false);
			}
			foreach (GameObject g in phase2Look)
			{
				g.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Health is written to player state as a truncated int after each hit. It is set to -1 once
	/// the boss is dead, and appearance changes only while alive.
	/// </summary>
	protected override float ReceiveDamage(Damage damage)
	{
		float value = base.ReceiveDamage(damage);
		HQ.center.playerState.baronHealth = (int)traits.health;

		if (!isDead)
		{
			SetupAppearance();
		}
		else
		{
			HQ.center.playerState.baronHealth = -1;
		}
		
		return value;
	}
	
	/// <summary>
	/// Faction change messages are ignored and return null. Every other message goes to the base
	/// handler.
	/// </summary>
	public override object Receive(Message message, Atom sender, params object[] args)
	{
		if (message != Message.CHANGE_FACTION)
		{
			return base.Receive(message, sender, args);
		}
		
		return null;
	}
}
