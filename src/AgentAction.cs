/*
 * Defines serializable animation definitions and the state machine for agent actions. An
 * AgentAction holds two delegates, a starting one and an update one. Start selects the starting
 * delegate, Activate switches to the update delegate, and Act calls whichever is selected, passing
 * the action itself. So the starting delegate runs on every Act until Activate is called. Pause,
 * Resume and Stop change only the state that isActive and isPaused report.
 */
using UnityEngine;

// Add new entries to the end of the list.
// Serialization of existing instances is using these numbers.

[System.Serializable]
public class AnimDef {

		public enum Kind {

				NONE,
				CAN_BE_OVERRIDEN,
				/// <summary>
				/// Agent.PlayAnimation queues a new request rather than interrupting a clip of this
				/// kind.
				/// </summary>
				MUST_FINISH,
		}


		public Kind kind;
		public string name = string.Empty;

		[HideInInspector]
		public AnimationClip animation;
		public float speed = -1f; //this value is INVALID if it is equal of smaller then 0

		public AnimDef() {
				kind = Kind.NONE;
				name = string.Empty;
				speed = -1f;
		}
}

[System.Serializable]
public class AgentAction {
       
		// agents perform states in temporal actions

		public enum ActivitySate {
				STOPPED,
				STARTING,
				ACTIVE,
				PAUSED,
		};

		public enum Kind {

				NONE,
				Move,
				Stand,
				Attack,
				PlayerInput,
				SlideBack,
				Slide,
				Fall,
				Dead,
				ShockWave,
				Stunned,
				Grappling,
				Lurking,
				PreparePortal,
				Open,
				Act,
				LookForTargets,
				ApproachTower,
				SwitchFaction,
				SpecialAttack_1,
				GriffinStorm,
				Teleport,
				Revive,
				Invlunerable,
				LightningBall,
				AvoidancePower
		}


		/// <summary>
		/// Defaults to STOPPED, the enum's first value, so isActive is false until Start is called.
		/// </summary>
		protected ActivitySate activity;

		Act _method;
		Act _methodStarting;
		Act _methodUpdate;

		public Kind kind;
		public Agent agent;
		public bool constrained;
		public float timer;
		public float timerLimit;
		public int priority = 1;


		public bool isStarting {
				get {
						return activity == ActivitySate.STARTING;
				}
		}

		public bool isActive {
				get {
						// STARTING also counts as active, so Agent.DoActions calls Act during the
						// starting phase too.
						return activity == ActivitySate.ACTIVE || activity == ActivitySate.STARTING;
				}
		}

		public bool isPaused {
				get {
						return activity == ActivitySate.PAUSED;
				}
		}

		public Act startMethod {
				set {
						_methodStarting = value;
				}
		}

		public Act updateMethod {
				set {
						_methodUpdate = value;
				}
		}

		public void Act() {
				// The delegate is null before Start, or when no method was set for the current
				// phase.
				if (_method == null) {
		  
						Debug.LogWarning(">>>> no method for action " + kind + " on " + agent.gameObject.name);
						return;
				}
				_method(this);
		}

		// start only once

		public virtual void Start() {
				activity = ActivitySate.STARTING;
				_method = _methodStarting;
		}

		// stop

		public virtual void Stop() {
				activity = ActivitySate.STOPPED;
		}

		// suspend

		public virtual void Pause() {
				// A stopped action can't be paused. Resume acts only on a paused action and always
				// sets ACTIVE.
				if (activity != ActivitySate.STOPPED) {
						activity = ActivitySate.PAUSED;
				}
		}

		public virtual void Resume() {
				if (activity == ActivitySate.PAUSED) {
						activity = ActivitySate.ACTIVE;
				}
		}

		// activate

		public virtual void Activate() {
				activity = ActivitySate.ACTIVE;
				_method = _methodUpdate;
		}     
}
