/*
 * Bridges the billing service to the game's EventManager: Init subscribes this listener's handlers
 * to the billing events and wires RealMoneyShop's handlers to the matching EventManager delegates.
 * Each billing callback then logs and raises the matching delegate with the item id and a status
 * word. A completed purchase also reports a business event and, for most item kinds, a resource
 * event to GameAnalytics, and reports the price to the AppsFlyer service.
 */
using UnityEngine;
using TabTale;
using TabTale.Plugins.PSDK;

public class InAppListener : MonoBehaviour
{
		/// <summary>
		/// Last biller readiness, passed on with the biller-ready event; true only after a plain
		/// Success.
		/// </summary>
		bool stateService;
      // Flag to make sure we only subscribe to events once
      bool listenersSubscribed;
      static InAppListener _listener = null;
      public static void Init()
      {
	      Debug.Log("START >>>>> InAppListener");
              // The listener is the component on HQ.center, not necessarily this instance, and the
              // subscribe-once flag is read and set on that component.
              _listener = HQ.center.GetComponent<InAppListener>();
              Debug.Log("START >>>>> EVENT");
              // Without this flag a second Init would add every handler again, and each purchase
              // would then be reported twice.
              if (!_listener.listenersSubscribed)
              {
                      GameApplication.Instance.BillingService.OnBillerReadyEvent += _listener.onBillerReady;
                      GameApplication.Instance.BillingService.OnPurchasedEvent += _listener.onPurchased;
                      GameApplication.Instance.BillingService.OnPurchaseCancelledEvent += _listener.onCancelled;
                      GameApplication.Instance.BillingService.OnPurchaseFailedEvent += _listener.onFailed;

                      GameApplication.Instance.BillingService.OnTransactionsRestoredEvent += _listener.onTransactionsRestored;

			EventManager.manager.realMoneyShopBillerReady += RealMoneyShop.BuillingState;
			EventManager.manager.realMoneyShopItemPurchased += RealMoneyShop.ShopRespone;
			EventManager.manager.realMoneyShopItemPurchasCancelled += RealMoneyShop.ShopRespone;
			EventManager.manager.realMoneyShopItemPurchasFailed += RealMoneyShop.ShopRespone;
			EventManager.manager.realMoneyShopItemPurchasDeferred += RealMoneyShop.ShopRespone;
			EventManager.manager.realMoneyShopItemPurchaseConnectionProblem += RealMoneyShop.ShopRespone;
			EventManager.manager.realMoneyShopItemPurchaseRestor += RealMoneyShop.ShopRespone;

			_listener.listenersSubscribed = true;
              }
      }
	  private void Start()
	  {	  
		Init();
	  }

	private void onBillerReady(TabTale.BillerInitState state)
	{
		switch (state) {
			case TabTale.BillerInitState.Success:
				stateService=true;
				break;
			case TabTale.BillerInitState.Critical_Error:
				stateService=false;
				break;
			// Success with errors counts as not ready; a state not listed here leaves the previous
			// value unchanged.
			case TabTale.BillerInitState.Success_With_Errors	:
				stateService=false;
				break;
		}

		EventManager.manager.realMoneyShopBillerReady(stateService);
	}

	private void onTransactionsRestored(bool success)
	{
		Debug.Log("Transactions restored.");
		EventManager.manager.realMoneyShopItemPurchaseRestor(success);
	}

	private void onPurchased(TabTale.InAppPurchasableItem e)
	{
		PurchasableItem gg = Unibiller.GetPurchasableItemById(e.id);

		int ggg; 
		// The price becomes an integer in hundredths by truncation: 4.99 gives 499, and 4.999 also
		// gives 499.
		int.TryParse(decimal.Truncate(gg.priceInLocalCurrency*100).ToString(), out ggg);

		Debug.Log("onPurchased >>>>>>>>> VALUTA >"+gg.isoCurrencySymbol+" Cena >> "+ggg);

		SendGAEvents.instanc.UserCompletedPurchase	();
		// The shop item definition is found from the in-app type of the purchased id, and its
		// kind, its id and the shop's calling location label the event.
		GameAnalyticsSDK.GameAnalytics.NewBusinessEvent(gg.isoCurrencySymbol,ggg,RealMoneyShop.GetRealitemdefinition(InApps.GetInAppType(e.id).ToString()).kind.ToString(), RealMoneyShop.GetRealitemdefinition(InApps.GetInAppType(e.id).ToString()).id, RealMoneyShop.rmcalledfromlocation.ToString());
		// Items whose definition kind is 2 or 3 skip the resource event; other kinds report their
		// award amount and award kind as a resource source.
		if (RealMoneyShop.GetRealitemdefinition(InApps.GetInAppType(e.id).ToString()).kind!=3
		    && RealMoneyShop.GetRealitemdefinition(InApps.GetInAppType(e.id).ToString()).kind!=2)
		{	
		GameAnalyticsSDK.GameAnalytics.NewResourceEvent (GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource,((RealMoneyItemSheetUtil.Kind)RealMoneyShop.GetRealitemdefinition(InApps.GetInAppType(e.id).ToString()).kind).ToString(),
		                                                RealMoneyShop.GetItemAwardAmount(e.id),
		                                                ((RealMoneyItemSheetUtil.Kind)RealMoneyShop.GetItemAwardKind(e.id)).ToString(),
			                                              RealMoneyShop.GetRealitemdefinition(InApps.GetInAppType(e.id).ToString()).id);
		} 
		// Game-side listeners hear of the purchase only after the analytics events are sent.
		EventManager.manager.realMoneyShopItemPurchased(e.id,"Purchased");
		// This report uses the price as a decimal string, not the hundredths integer used above.
		TabTale.Plugins.PSDK.PSDKMgr.Instance.GetAppsFlyerService().ReportPurchase(gg.priceInLocalCurrency.ToString(),gg.isoCurrencySymbol);
	
	}

	private void onCancelled(TabTale.InAppPurchasableItem item)
	{
		Debug.Log("Purchase cancelled: " + item.id);
		EventManager.manager.realMoneyShopItemPurchasCancelled(item.id,"Cancelled");
	}

	private void onDeferred(PurchasableItem item)
	{
		Debug.Log("Purchase deferred blud: " + item.Id);
		EventManager.manager.realMoneyShopItemPurchasDeferred(item.Id,"Deferred");
	}

	private void onFailed(TabTale.InAppPurchasableItem item)
	{
		Debug.Log("Purchase failed: " + item.id);
		EventManager.manager.realMoneyShopItemPurchasFailed(item.id,"Failed");
	}
}
