/*
 * A base view that registers once with its context, in Awake, Start or ForceInject, by calling
 * OnRegister (and so AddListeners). OnDestroy calls OnUnRegister when registeredWithContext is
 * true. Start hooks the injected start and scene-start signals to virtual handlers, and OnDestroy
 * unhooks them. Update forwards to OnUpdate only after the game state reports that the game has
 * started.
 */
using strange.extensions.mediation.impl;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;

namespace TabTale
{
	public abstract class GameView : View 
	{
		public bool forceInjectOnAwake = false;
		/// <summary>
		/// Ensures OnRegister runs at most once, whichever entry point reaches Register first.
		/// </summary>
		protected bool _isRegisterFired = false;

		#region injections
		[Inject]
		public StartSignal startSignal { get; set; }
		[Inject]
		public StartSceneSignal sceneStartSignal {get;set;}

		[Inject]
		public GameStateModel gameStateModel { get; set; }
		#endregion

		#region public funcitons

		public void ForceInject()
		{
			if (Context.firstContext != null && _isRegisterFired == false)
			{
				// Bubbles this view to a context so that it gets injected, then registers at once.
				bubbleToContext(this, true, true);
				Register ();
			}
		}
		#endregion

		#region Unity life cycle
		protected override void Awake()
		{
			base.Awake ();

			if(forceInjectOnAwake)
			{
				ForceInject ();
			}
			else if (ShouldRegister() == true)
			{
				Register ();
			}
		}

		void Register()
		{
			_isRegisterFired = true;
			OnRegister ();
		}

		protected override void Start()
		{
			base.Start ();
			startSignal.AddListener (OnStartGame);	
			sceneStartSignal.AddListener (OnStartScene);
			// Registers here when injection happened after Awake.
			if (ShouldRegister () == true)
			{
				Register ();
			}
		}

		private bool ShouldRegister()
		{
			return registeredWithContext && _isRegisterFired == false;
		}

		protected override void OnDestroy()
		{
			if(sceneStartSignal != null)
				sceneStartSignal.RemoveListener (OnStartScene);
			if(startSignal != null)
				startSignal.RemoveListener (OnStartGame);
			if(registeredWithContext == true)
				OnUnRegister ();

			base.OnDestroy ();
		}

		void Update()
		{
			// Stays null until injection, so earlier frames skip OnUpdate.
			if(gameStateModel == null)
			{
				return;
			}
			if(!gameStateModel.GameStarted)
			{
				return;
			}
			OnUpdate ();	
		}

		#endregion
		protected virtual void OnStartGame(){
		}
		protected virtual void OnStartScene(string sceneName){
		}
		protected virtual void OnRegister()
		{
			AddListeners ();
		}

		protected virtual void OnUnRegister()
		{
			RemoveListeners ();
		}

		protected virtual void OnUpdate()
		{
		}
		#region functions for implentation

		protected virtual void AddListeners()
		{
		}

		protected virtual void RemoveListeners()
		{
		}



		#endregion
	}
}	
