/*
 * Drives a spawned projectile along the tower's floors, either on a plain circular path or homing
 * on a target, and ends it by exploding or by quiet removal. OnSpawn places it, sets its heading
 * and direction, clones its damage, applies floor combo modifiers and fires its on-spawn effects.
 * Init registers the single movement action that Update runs each frame after counting down
 * lifetime and running modifiers. Hits arrive through OnTriggerEnter or the homing proximity
 * check, and each ending destroys the tracked fired effects and hands the object back to
 * ProjectileFactory.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Projectile : Agent {
	
	/// <summary>
	/// Read once in Init to pick the movement action; changing it later does not switch an
	/// initialized projectile.
	/// </summary>
	public bool isHoming = false;
	
	public float homingOffset = 1.2f;
	/// <summary>
	/// Hit radius for the homing check; it is compared squared, so 0.3 means a squared distance
	/// below 0.09.
	/// </summary>
	public float proximity = 0.3f;
	/// <summary>
	/// Point the homing action closes on; it follows the target while chasing and stays at the
	/// target's last position once the target dies.
	/// </summary>
	Vector3 targetPos = Vector3.zero;
	
	[HideInInspector]
	public Damage damage;
	
	public Agent homingTarget;
	Agent owner;
	AgentAction move;
	
	FloorDriver floorDriver;
	
	/// <summary>
	/// Created lazily by AddEffectToFired and null until then; holds the on-spawn effects that must
	/// be destroyed along with the projectile.
	/// </summary>
	List<GameObject> firedEffects;
	
	/// <summary>
	/// This prevents goblin explosions from hurting the base
	/// </summary>
	private bool dontDamageBase = false;
	
	/// <summary>
	/// The floor driver must exist before OnSpawn, Start and the actions use it. One movement
	/// action is registered: a Homing action with separate start and update callbacks, or a plain
	/// move action that uses Move for both.
	/// </summary>
	protected override void Init () {
		base.Init ();
		floorDriver = FloorDriver.CreateFrom(this, mytransform);
		floorDriver.homingOffset = homingOffset;
		
		driver = floorDriver;
		
		if (isHoming) {
			move = new Homing();
			RegisterAction(move, new Act(HomingStart), new Act(Homing));
			AddAction(move);
		}
		else {
			move = new AgentAction();
			move.kind = AgentAction.Kind.Move;
			RegisterAction(move, new Act(Move), new Act(Move));
			AddAction(move);
		}
	}
	
	public virtual void OnSpawn(Agent owner, Agent parent, Agent target, EffectSheet initData, Damage dmg, object spawnPosition = null, Locator preferredLocation = null) {
		this.owner = owner;
		// Projectiles whose owner uses the TeamGoblin sheet are flagged so that OnTriggerEnter can
		// skip base agents.
		if(this.owner.defaultSheetName == "TeamGoblin")
		{
			dontDamageBase = true;
		}
		else
		{
			dontDamageBase = false;
		}
		homingTarget = target;
		
		// Enemy-owned projectiles travel UP the tower, all others DOWN.
		EDirection dir = owner.kind.isOfAgentKind(AgentSheet.Kind.ENEMY) ? EDirection.UP : EDirection.DOWN;
		
		// PARENT_POS and TARGET_POS use those agents' positions, PARENT_TAG takes the first parent
		// locator of the configured kind, and if nothing matches the point stays at the origin.
		Vector3 projectilePosition = Vector3.zero;
		if (initData.location == EffectSheet.Location.PARENT_POS) {
			projectilePosition = parent.mytransform.position;
		}
		else if (initData.location == EffectSheet.Location.TARGET_POS) {
			projectilePosition = target.mytransform.position;
		}
		else if (preferredLocation == null && initData.location == EffectSheet.Location.PARENT_TAG) {
			foreach (Locator locator in parent.locators) {
				if (locator.location == initData.locatorKind) {
					projectilePosition = locator.transform.position;
					break;
				}
			}		
		}
		
		if (preferredLocation != null) {
			projectilePosition = preferredLocation.transform.position;
		}
		// ABSOLUTE_POSITIION uses the caller's spawnPosition, which must be a boxed Vector3;
		// without one the transform is left where it was.
		if (initData.location == EffectSheet.Location.ABSOLUTE_POSITIION) {
			if (spawnPosition != null) {
				mytransform.position = (Vector3) spawnPosition;	
			}
		}
		else {
			mytransform.position = projectilePosition;
		}
		
		if (floorDriver != null) {
			Waypoint waypoint = Tower.sharedTower.GetClosestWaypointTo(projectilePosition);
			floorDriver.SetHeading(waypoint);
			floorDriver.SetDirection(dir);
		}
		
		// NegativeInfinity in the sheet means no override; the same value in traits.lifetime makes
		// Update skip the countdown.
		if (initData.lifeTime != float.NegativeInfinity) {
			traits.lifetime = initData.lifeTime;
		}
		
		// Damage is cloned before the floor combo modifiers below, so DAMAGE modifiers added
		// through Receive bind to this projectile's own copy.
		if (dmg != null) {
			damage = dmg.Clone();
		}
		
		// Each active combo on the spawn floor that targets projectiles adds clones of its
		// modifiers through Receive ADD_MODIFIER.
		if (traits.affectedByFloorCombo) {
			int currentFloorIndex = Tower.sharedTower.GetFloorIndexFromWorldPos (mytransform.position);
			Floor currentFloor = Tower.sharedTower.floors[currentFloorIndex];
			
			foreach (FloorComboDescription desc in currentFloor.comboDescriptions) {
				if (desc.isActive && desc.combo.modifyWhat == FloorCombo.ModifyWhat.PROJECTILE) {
					foreach (TraitModifier modifier in desc.combo.modifiers) {
						TraitModifier clone = modifier.Clone ();
						Receive (Message.ADD_MODIFIER, this, new object[]{ clone } );
					}
				}
			}
		}
		if (sheet.effects != null) {
			foreach (EffectSheet effect in sheet.effects) {
				if (effect.occurance == EffectSheet.Occurance.ON_SPAWN) {
					Atom spawnedEffect = EffectFactory.Create(effect, this, this, target);
					if (!effect.selfSustained) {
						AddEffectToFired(spawnedEffect.gameObject);
					}
				}	
			}
		}
		
	}
	
	void AddEffectToFired(GameObject effect) {
		if (firedEffects == null) {
			firedEffects = new List<GameObject>();	
		}
		firedEffects.Add(effect);	
	}
	
	public override void Start () {
		base.Start ();
		floorDriver.Start();
	}
	
	void Update() {
		// Example: lifetime 1.5 with deltaTime 0.5 reaches 0 on the third frame and explodes; the
		// return skips modifiers and actions once Explode has handed the projectile to the
		// factory.
		if (traits.lifetime != float.NegativeInfinity) {
			traits.lifetime -= Game.deltaTime;
			if (traits.lifetime <= 0) { 
				Explode();
				return;
			}
		}
		ExecuteModifiers();
		DoActions();
	}
	
	/// <summary>
	/// At the end of the road below the ground floor, plain projectiles are removed without the
	/// ON_DEATH effects that Explode would spawn.
	/// </summary>
	void Move(AgentAction self) {
		floorDriver.CircularMotion(traits.speed);
		
		if (floorDriver.state.endOfTheRoad) {
			if (mytransform.position.y < Tower.sharedTower.groundFloor.mytransform.position.y + Tower.FLOOR_OFFSET) {
				if (firedEffects != null) {
					foreach (GameObject firedEffect in firedEffects) {
						UnityEngine.Object.Destroy(firedEffect);
					}
				}
				ProjectileFactory.factory.Dispose(this);
			}
		}
	}
	
	void HomingStart(AgentAction action) {
		Homing projAction = (Homing) action;
		targetPos = homingTarget.mytransform.position;
		projAction.chasingTarget = true;
		
		// Direction is UP when the target is level with or above the projectile.
		EDirection dir = homingTarget.mytransform.position.y >= mytransform.position.y ? EDirection.UP : EDirection.DOWN;
		Waypoint waypoint = Tower.sharedTower.GetClosestWaypointTo(mytransform.position);
		floorDriver.SetHeading(waypoint);
		floorDriver.SetDirection(dir);
		projAction.Activate();
	}
	
	void Homing(AgentAction action) {
		Homing projAction = (Homing) action;
		// Facing follows travel direction: DOWN faces RIGHT, UP faces LEFT.
		if (floorDriver.state.direction == EDirection.DOWN) {
			defaultOrientation = Orientation.RIGHT;
		}
		else	if (floorDriver.state.direction == EDirection.UP) {
			defaultOrientation = Orientation.LEFT;	
		}
		floorDriver.Homing(traits.speed);
		
		
		// Running out of waypoints below the ground floor counts as a miss and explodes without
		// damage.
		if (floorDriver.state.targetWaypoint == null) {
			if (mytransform.position.y < Tower.sharedTower.groundFloor.mytransform.position.y + Tower.FLOOR_OFFSET) {
				Explode();
				return;
			}
		}
		
		// The target's position is read before chasing stops, so after it dies the projectile
		// still flies to where it died.
		if (projAction.chasingTarget) {
			targetPos = homingTarget.mytransform.position;
			if (homingTarget.isDead) {
				projAction.chasingTarget = false;
			}
		}
		Vector3 distance = mytransform.position - targetPos;
		// Example: proximity 0.3 gives 0.09, and an offset of (0.2, 0.2, 0) has squared length
		// 0.08, so it counts as a hit. Damage is sent only while still chasing; otherwise the
		// projectile just explodes at the spot.
		if (distance.sqrMagnitude < proximity * proximity) {
			if (projAction.chasingTarget)
				homingTarget.Receive(Message.DAMAGE, owner, damage);
			Explode();
		}
	}
	
	/// <summary>
	/// ON_DEATH effects are credited to the owner, and absolute-position ones are moved to
	/// targetPos.
	/// </summary>
	void Explode() {
		if (sheet.effects != null) {
			foreach (EffectSheet effect in sheet.effects) {
				if (effect.occurance == EffectSheet.Occurance.ON_DEATH) {
					Atom spawnedEffect = EffectFactory.Create(effect, owner, this, null);
					if (effect.location == EffectSheet.Location.ABSOLUTE_POSITIION) {
						spawnedEffect.Receive(Message.SET_POSITION, this, targetPos);
					}
				}	
			}
		}
		
		if (firedEffects != null) {
			foreach (GameObject firedEffect in firedEffects) {
				UnityEngine.Object.Destroy(firedEffect);	
			}
		}
		ProjectileFactory.factory.Dispose(this);
	}
	
	void MoveAwayStart(AgentAction action) {
		MoveAway moveAwayAction = (MoveAway) action;
		Vector3 position = mytransform.position;
		position *= 1.3f;
		position.y = mytransform.position.y;
		moveAwayAction.targetPos = position;
		moveAwayAction.selfOrientToCamera = selfOrientToCamera;
		moveAwayAction.Activate();
	}
	
	void MoveAway(AgentAction action) {
		MoveAway moveAwayAction = (MoveAway) action;
		if (floorDriver.MoveToPosition(traits.speed, moveAwayAction.targetPos))
		{
			EDirection dir = homingTarget.mytransform.position.y >= mytransform.position.y ? EDirection.UP : EDirection.DOWN;
			Waypoint waypoint = Tower.sharedTower.GetClosestWaypointTo(mytransform.position);
			floorDriver.SetHeading(waypoint);
            floorDriver.SetDirection(dir);
			Debug.LogWarning("setting direction " + dir + " to chase target " + homingTarget.gameObject.name);
			RemoveAction(moveAwayAction);
			AddAction(actions[AgentAction.Kind.Move]);
			selfOrientToCamera = moveAwayAction.selfOrientToCamera;
		}
	}
	
	protected override void OnTriggerEnter(Collider other) {
		// Colliders tagged ignoreTargeting are passed through without a hit.
		if(other.gameObject.tag == "ignoreTargeting")
			return;
		Agent agent = other.gameObject.GetComponent<Agent>();
		if (agent != null) {
			if (!agent.kind.isOfAgentKind(AgentSheet.Kind.ELUSIVE)
				&& !agent.kind.isOfAgentKind(AgentSheet.Kind.NON_TARGETABLE)) {
				
				// Goblin-owned projectiles leave base agents untouched unless the projectile
				// itself accepts BASE targets.
				if (dontDamageBase && 
					!acceptsTargets.isOfAgentKind(AgentSheet.Kind.BASE) &&
					agent.kind.isOfAgentKind(AgentSheet.Kind.BASE))
					return;
				
				// Here the projectile is the damage sender, whereas the homing hit sends the
				// owner.
				agent.Receive(Message.DAMAGE, this, damage);
				if (sheet.effects != null) {
					foreach (EffectSheet effect in sheet.effects) {
						if (effect.occurance == EffectSheet.Occurance.ON_HIT) {
							EffectFactory.Create(effect, owner, this, agent);
						}
					}
				}
				
				// Projectiles with survivesImpact keep flying after a hit and can hit further
				// agents.
				if (traits.survivesImpact == false) {
					Explode();
					ProjectileFactory.factory.Dispose(this);
				}
				
			}
		}
	}
	
	public override object Receive(Message message, Atom sender, params object[] args)
	{
		base.Receive(message, sender, args);
		if (message == Message.SET_POSITION)
		{
			Vector3 position;
			// With no argument the current position is re-applied;
			// ProjectileFactory.ReevaluateProjectilePositions uses this to resnap every live
			// projectile.
			if (args.Length == 0) {
				position = mytransform.position;
			}
			else {
				position = (Vector3) args[0];
			}
			
			if (floorDriver != null) {
				floorDriver.SetPosition(position);
			}
		}
		else if (message == Message.ADD_MODIFIER) {
			TraitModifier modifier = (TraitModifier) args[0];
			if (modifier != null) {
				modifiers.Add(modifier);
				// DAMAGE modifiers are pointed at this projectile's damage object before Start, so
				// they act on the copy cloned in OnSpawn.
				if (modifier.kind == TraitModifier.Kind.DAMAGE) {
	    			DamageModifier damageModifier = (DamageModifier) modifier;
					damageModifier.damage = damage;
				}
				modifier.Start(this);
			}
		}
		return null;
	}
}


public class MoveAway : AgentAction 
{
    public bool selfOrientToCamera=false;
	public Vector3 targetPos;
	
	public MoveAway() {
		kind = Kind.ApproachTower;
	}
}
