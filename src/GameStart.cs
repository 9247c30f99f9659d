/*
 * Binds the services and initializes Sheets and HQ in dependency order, then marks the framework
 * ready and loads the menu scene.
 */
using UnityEngine;
using TabTale;
using strange.extensions.context.impl;
using strange.extensions.injector.api;

// The first scene's start: sets the framework going, readies HQ and loads the menu.
public class GameStart : MonoBehaviour {

	void Start () {
		InjectionBinder binder = new Context().injectionBinder;
		binder.Bind<ISocialNetworkService>().To<OfflineSocialNetworkService>();
		binder.Bind<ISocialService>().To<OfflineSocialService>();
		binder.Bind<IGameDB>().To<GameDB>();
		Sheets.Init(binder.GetInstance<SheetsInjected>());

		HQ hq = HQ.center;
		// RateUs is bound before Inject(hq) so that HQ's injection can receive it, and both states
		// are post-processed before hq.Initialize runs.
		binder.Bind<IRateUsService>().ToValue(hq.gameObject.AddComponent<RateUs>());
		binder.injector.Inject(hq);
		hq.mapState.LoadPostProcessing();
		hq.playerState.LoadPostProcessing();
		InAppListener.Init();
		hq.Initialize();
		GameApplication.Instance.BillingService.Init();
		hq.gameFrameworkInitialized = true;
		Application.LoadLevel("menu");
	}
}
