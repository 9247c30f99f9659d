/*
 * Base component for game characters. It loads traits from a sheet looked up by name, builds a
 * name lookup of animation definitions, and keeps per-frame work in several lists that callers
 * drive. Actions are stored by kind, and additions and removals are staged until the end of
 * DoActions. Modifiers, agent-local activities and constraints are walked in reverse and dropped
 * once finished. Trigger colliders feed targetList while an object overlaps and newTargets only
 * until LateUpdate, which also plays queued animations and orients the driver.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class Inclination {
       
		public bool use;
		public float whenGoingDown;
		public float whenGoingUp;
		public float whenIdle;

		public Inclination() {
               
		}

		public void CopyFrom(Inclination other) {
				use = other.use;
				whenGoingDown = other.whenGoingDown;
				whenGoingUp = other.whenGoingUp;
				whenIdle = other.whenIdle;
		}
		/// <summary>
		/// Turns use on and sets all three values to 0.
		/// </summary>
		public void Zero() {
				use = true;
				whenIdle = 0f;
				whenGoingUp = 0f;
				whenGoingDown = 0f;
		}
}
public class Agent : Atom {
		[HideInInspector]
		public UnityEngine.Transform mytransform;
		public Transform visualAppearance;
		public Animation anim;
		protected AnimDef currentAnim;
		protected AnimDef nextAnim;

		public AgentSheet.Kind acceptsTargets;


		public List<Locator> locators;
		public Orientation startingOrientation;
		public Orientation defaultOrientation;

		public List<AppliedFloorCombo> combosAffectingMe;

		public bool isDead;

		public AgentTraits traits;

		[HideInInspector]
		public Target currentTarget;
		[HideInInspector]
		public AgentSheet.Kind kind;

		public bool selfOrientToCamera = true;

		public Inclination inclination = new Inclination();


		public List<AnimDef> animationDefinitions = new List<AnimDef>();
		protected Dictionary<string, AnimDef> animations = new Dictionary<string, AnimDef>();

		public string defaultSheetName = string.Empty;

		[HideInInspector]
		public AgentSheet sheet = AgentSheet.nil;

		public Driver driver = Driver.nil;

		public List<Activity> activities = new List<Activity>();
		public List<TraitModifier> modifiers = new List<TraitModifier>();

		[HideInInspector]
		public TargetList targetList = new TargetList();

		[HideInInspector]
		public TargetList newTargets = new TargetList();

		public Dictionary<AgentAction.Kind, AgentAction> activeActions = new Dictionary<AgentAction.Kind, AgentAction>();

		public HashSet<AgentAction> added = new HashSet<AgentAction>();
		public List<AgentAction> removed = new List<AgentAction>();
		public Dictionary<AgentAction.Kind, AgentAction> actions = new Dictionary<AgentAction.Kind, AgentAction>();

		[HideInInspector]
		public List<Constraint> constraints = new List<Constraint>();

		public static float fINVALID_VALUE = -1;

		/// <summary>
		/// Init runs inside Awake, so sheet data and the animation lookup exist before any Start.
		/// </summary>
		void Awake() {
				mytransform = this.transform;
				Init();
		}

		protected virtual void Init() {
				InitFromSheet(Sheets.GetAgentSheetByName(defaultSheetName));
				InitAnimations();
		}

		/// <summary>
		/// Init calls this with the sheet named by defaultSheetName. InitState then replaces kind
		/// and traits from the sheet, so calling this again overwrites the current traits.
		/// </summary>
		public virtual void InitFromSheet(AgentSheet sheet) {
				this.sheet = sheet;
				acceptsTargets = sheet.acceptsTargets;
				InitState();
		}

		public virtual void Start() {

		}

		public virtual void Restart() {
		}
	

		public virtual void InitState() {
				traits = sheet.traits.Clone();
				kind = sheet.kind;
		}



		public void ExecuteModifiers() {
				// Walking backwards lets RemoveAt drop a finished modifier without skipping the
				// next one. Stop runs before the modifier is removed.
				for (int nModifierIdx = modifiers.Count - 1; nModifierIdx >= 0; nModifierIdx--) {
						modifiers[nModifierIdx].Update();
						if (modifiers[nModifierIdx].finished) {
								modifiers[nModifierIdx].Stop();
								modifiers.RemoveAt(nModifierIdx);
						}
				}
		}

		public void ClearModifiers() {
				modifiers.Clear();
		}

		protected bool HasCombo(FloorComboDescription comboDesc) {
				foreach (AppliedFloorCombo currFloorCombo in combosAffectingMe) {
						
						// We always route the combo to the stronger relation, so no need to compare them here
						if (currFloorCombo.comboDescription.isEqual(comboDesc) == FloorCombo.Relation.Equal) {
								return true;
						}
				}
				return false;
		}


		/// <summary>
		/// EffectFactory builds each effect with this agent in all three roles. Null results are
		/// skipped, and the list is created on first use.
		/// </summary>
		protected void ApplyFloorComboEffects(FloorComboDescription combo, AppliedFloorCombo appliedCombo) {
				if (combo.combo.effects != null) {
						if (appliedCombo.appliedEffects == null) {
								appliedCombo.appliedEffects = new List<Atom>();
						}

						foreach (EffectSheet currEffectSheet in combo.combo.effects) {
								Atom effect = EffectFactory.Create(currEffectSheet, this, this, this);
								if (effect != null) {
										appliedCombo.appliedEffects.Add(effect);
								}
						}
				}
		}

		protected void RemoveFloorComboEffects(AppliedFloorCombo appliedCombo) {
				if (appliedCombo.appliedEffects != null) {
						foreach (Atom effect in appliedCombo.appliedEffects) {
								if (effect != null) {
										EffectFactory.DestroyEffect(effect);
								}
						}
				}



		}



		// inside triggered collider


		protected virtual void OnTriggerEnter(Collider other) {
				// targetList holds objects for as long as they overlap. newTargets is cleared in
				// every LateUpdate, so it holds only entries added since the last one.
				targetList.Add(other.gameObject, acceptsTargets);
				newTargets.Add(other.gameObject, acceptsTargets);
		}


		/// <summary>
		/// Only targetList is trimmed here; LateUpdate empties newTargets anyway.
		/// </summary>
		protected virtual void OnTriggerExit(Collider other) {
				targetList.Remove(other.gameObject);
		}

		public virtual void TargetDetected(Target target) {
		}


		protected void InitAnimations() {

				// Falls back to the first Animation found on this object or its children.
				if (anim == null) {
						anim = (Animation)GetComponentInChildren(typeof(Animation));
				}

				foreach (AnimDef animDef in animationDefinitions) {
						animDef.animation = anim.GetClip(animDef.name);
						// A speed of 0 or below counts as unset, which matches the -1 default in
						// AnimDef.
						if (animDef.speed > 0) {
								anim[animDef.name].speed = animDef.speed;
						}

						// Dictionary.Add throws if two definitions share a name.
						animations.Add(animDef.name, animDef);
				}

		}

		/// <summary>
		/// Names without a definition are ignored. While a MUST_FINISH clip is playing, the request
		/// is queued in nextAnim, replacing any earlier request, and LateUpdate starts it once the
		/// clip stops. Otherwise the clip plays at once and the queue is cleared. Example: during a
		/// MUST_FINISH attack, calling walk and then idle leaves only idle queued.
		/// </summary>
		public void PlayAnimation(string animationName) {
				
				if (animationName.Length == 0) {
						Debug.LogError("animation with no name!");
				}
				if (!animations.ContainsKey(animationName)) {
						return;
				}

				if (anim.isPlaying && currentAnim != null) {
						if (currentAnim.kind != AnimDef.Kind.MUST_FINISH) {
								currentAnim = animations[animationName];
								anim.Play(animationName);
								nextAnim = null;
						} else {
								nextAnim = animations[animationName];
						}
				} else {
						currentAnim = animations[animationName];
						nextAnim = null;
						anim.Play(animationName);
				}
				
		}


		public void StopAnimations() {
				if(anim != null)
					anim.Stop();
		}

		public void ClearAnimations() {
				StopAnimations();
				currentAnim = null;
				nextAnim = null;
		}


		/// <summary>
		/// The driver calls are skipped when the field is null.
		/// </summary>
		void LateUpdate() {


				if (driver != null) {
						driver.LookAtCamera(selfOrientToCamera);
						driver.ClearDirectionBlocks();
				}

				// Starts the clip that PlayAnimation deferred, once the current clip has stopped.
				// A queued entry with an empty name is dropped with a warning.
				if (nextAnim != null && !anim.isPlaying) {
						if (nextAnim.name.Length == 0) {
		  
								Debug.LogWarning("next anim exitz but no name!");
								nextAnim = null;
						} else {
								currentAnim = nextAnim;
								nextAnim = null;
								anim.Play(currentAnim.name);
				
						}
				}
		
				newTargets.targets.Clear();
		}

		#region Actions

		/// <summary>
		/// Stores the action under its kind, replacing any earlier one. The overload also sets the
		/// two methods that AgentAction.Act calls in its starting and active phases.
		/// </summary>
		protected void RegisterAction(AgentAction action) {
				actions[action.kind] = action;
		}

		protected void RegisterAction(AgentAction action, Act startMethod, Act updateMethod) {

				actions[action.kind] = action;
				action.startMethod = startMethod;
				action.updateMethod = updateMethod;
		}


		/// <summary>
		/// Starts the action now, but it enters activeActions only at the end of the next
		/// DoActions.
		/// </summary>
		public void AddAction(AgentAction action) {
				if (action == null) {
						return;
				}  
				
				added.Add(action);
				action.Start();
		}

		/// <summary>
		/// Stops the action now; its slot in activeActions is set to null at the end of the next
		/// DoActions.
		/// </summary>
		public void RemoveAction(AgentAction action) {
				if (action == null) {
						return;
				}
				action.Stop();
				removed.Add(action);
		}

		/// <summary>
		/// Runs every active action, then applies staged removals, then staged additions. Staging
		/// avoids changing activeActions while its Values are being enumerated. Because removals
		/// come first, removing one Move action and adding another in the same frame leaves the new
		/// one in the Move slot.
		/// </summary>
		public void DoActions() {
		
				foreach (AgentAction action in activeActions.Values) {
						if (action != null && action.isActive) {
								action.Act();
						}
				}

				if (removed.Count > 0) {
						foreach (AgentAction action in removed) {
								// The key is kept with a null value, which the loop above skips.
								activeActions[action.kind] = null;
						}
						removed.Clear();
				}
				if (added.Count > 0) {
						foreach (AgentAction action in added) {
								activeActions[action.kind] = action;
						}
						added.Clear();
				}
		}

		public void ClearActions() {
				added.Clear();
				removed.Clear();
				activeActions.Clear();
		}

		#endregion Actions

		#region Temporal Actions

		public void DoActivities() {

				// The reverse walk lets finished activities be removed in place. Activities with
				// forgetAfterFinish false stay in the list after finishing.
				for (int nIdx = activities.Count - 1; nIdx >= 0; nIdx--) {
						Activity activity = activities[nIdx];
						activity.Update();

						if (activity.forgetAfterFinish && activity.finished) {
								activities.RemoveAt(nIdx);
						}
				}

		}

		#endregion Temporal Actions

		protected void ApplyConstraints() {
				// Same reverse walk: a finished constraint is dropped after its last Update.
				for (int nIdx = constraints.Count - 1; nIdx >= 0; nIdx--) {
						Constraint constraint = constraints[nIdx];
						constraint.Update();
						if (constraint.finished) {
								constraints.RemoveAt(nIdx);
						}
				}
		}
}
