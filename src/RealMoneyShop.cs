/*
 * Runs real-money purchases through static state shared by the whole game. BuyItem either shows a
 * rewarded ad for VideoCoins or asks the billing service for the item. Billing results return
 * through ShopRespone(string, string); on "Purchased", AddPurchasedItemDataToPlayer turns the
 * item's awards into currency, boosters, heroes or the ad flag and saves. Restores go through
 * ShopRespone(bool) and RemoveRestoredItems. LoadRealMoneyStore builds the panel once and keeps it
 * in realMoneyShop until closeRealMoneyStore destroys it, while the hero and booster sheet clones
 * lose each owned item.
 */
using UnityEngine;
using TabTale.Publishing;
using TabTale;
using DG.Tweening;

public class RealMoneyShop : MonoBehaviour
{
    /// <summary>
    /// Stored in rmcalledfromlocation by LoadRealMoneyStore; RemoveRestoredItems sets RESTORE
    /// before each grant it makes.
    /// </summary>
    public enum RMCalledFromLocation
    {
        NONE = 0,
        MAP_RM_SHOP = 1,
        MAP_PLUS_BUTTON = 2,
        LEVEL_REVIVE = 3,
        LEVEL_PLUS_BUTTON = 4,
        SHOP = 5,
        RM_SHOP = 6,
        RESTORE = 7
    }
    /// <summary>
    /// These constants reuse RealMoneyType numbers, so coins is 0, gems is 1 and
    /// itemKind.specialEvent is BOOSTER's 2.
    /// </summary>
    public static class currencyKind { public const int coins = (int)RealMoneyItemSheetUtil.RealMoneyType.COINS, gems = (int)RealMoneyItemSheetUtil.RealMoneyType.GEMS; }
    public static class itemKind { public const int coins = (int)RealMoneyItemSheetUtil.RealMoneyType.COINS, gems = (int)RealMoneyItemSheetUtil.RealMoneyType.GEMS, specialEvent = (int)RealMoneyItemSheetUtil.RealMoneyType.BOOSTER; }

    /// <summary>
    /// Holds the prefab last loaded by LoadRealMoneyStore, either the mini panel or the full one.
    /// </summary>
    static GameObject prefab = null;
    /// <summary>
    /// The live panel instance; null means no shop is open, and many calls check it before touching
    /// the panel's GUI components.
    /// </summary>
    public static GameObject realMoneyShop = null;
    public static RealMoneyShopGUI realMoneyShopGUI;

    /// <summary>
    /// LoadRealMoneyStore resets this to false, and only LoadRealMoneyStoreFromIngame sets it true
    /// afterwards. closeRealMoneyStore reads it to decide whether to raise
    /// realMoneyShopClosedDelegate.
    /// </summary>
    static bool calledFromIngame = false;
    public static Transform uiRootGUI;

    //real items data
    static int toReceiveGold = 0;
    /// <summary>
    /// These totals, with the gold one above, are reset at the start of each
    /// AddPurchasedItemDataToPlayer call. They only carry values from its award scan to its grant
    /// steps.
    /// </summary>
    static int toReceiveGems = 0;
    static string toReceiveHero = string.Empty;
    static string toReceiveBooster = string.Empty;
    static int toIncreaseCoins = 0;
    static int toIncreaseTowerHP = 0;
    static int toStartWithOre = 0;
    /// <summary>
    /// Set by BuillingState. Nothing in this class reads it besides that method.
    /// </summary>
    static bool buillingIsReady = false;

    /// <summary>
    /// Copied from closeShopOnSUCCESS on each LoadRealMoneyStore call that gets past its early
    /// return.
    /// </summary>
    public static bool closeOnSUCCESS = false;

    public static RealMoneyShop.RMCalledFromLocation rmcalledfromlocation;

    /// <summary>
    /// RemoveRestoredItems counts grants here, and ShopRespone(bool) uses the count to pick its
    /// "Restored" or "No items" message.
    /// </summary>
    static int numberOfRestoredItems = 0;

    /// <summary>
    /// BuyItem sets both fields and clears tempItem when it returns. tempOrigin persists, so
    /// AddPurchasedItemDataToPlayer can check for a "shop" origin later. BuillingState retries only
    /// a tempItem that is still set.
    /// </summary>
    private static string tempItem = "";
    private static string tempOrigin = "";

    static bool openedFromPreBattlePopup = false;
    /// <summary>
    /// Set when LoadRealMoneyStore runs while the item shop is open. closeRealMoneyStore reopens
    /// that shop and clears the flag.
    /// </summary>
    static bool openedFromUpgradeStore = false;
    /// <summary>
    /// Chooses where ShopRespone(string, string) shows its result. False uses the real-money
    /// panel's confirm panel, which then needs realMoneyShop to exist. True uses the in-game
    /// rmConfirmPanel.
    /// </summary>
    public static bool shopWithoutRMStore = false;

    /// <summary>
    /// When true, a gold grant refreshes the item shop so its prices reflect the new balance.
    /// </summary>
    public static bool openUpgradeShop = false;

    //restore
    public static bool restoreItem = false;

    //Sheets
    public static System.Collections.Generic.Dictionary<string, RealMoneyItemDefinition> sheetLoaded;

    /// <summary>
    /// The scene must contain "UI Root (2D)" with a "Camera" child. GameObject.Find returns null
    /// otherwise, and the .transform access then throws.
    /// </summary>
    void Awake()
    {
        uiRootGUI = GameObject.Find("UI Root (2D)").transform.FindChild("Camera");

        shopWithoutRMStore = false;
    }

    // Use this for initialization
    void Start()
    {
		UnityEngine.Debug.LogError ("alo");
        // BuyItem also calls InAppListener.Init before each purchase.
        InAppListener.Init();
    }

    void Reset()
    {

    }

    void Update()
    {
    }

    /// <summary>
    /// Buillings store the current state (ready or not)
    /// </summary>
    /// <param name="state">state.</param>
    public static void BuillingState(bool state)
    {
        // A ready state replays the pending purchase in tempItem with its origin. A not-ready
        // state reports a connection failure for that item.
        buillingIsReady = state;
        if (buillingIsReady == true)
        {
            if (tempItem != string.Empty)
            {
                BuyItem(tempItem, tempOrigin);
            }
        }
        else
        {
            EventManager.manager.realMoneyShopItemPurchaseConnectionProblem(tempItem, "ConnectionFailed");
        }
    }

    /// <summary>
    /// The purchase result does not come back from this call. For VideoCoins it arrives in
    /// OnRewardedAdsResult; for billing items it arrives through the billing listener, which ends
    /// in ShopRespone.
    /// </summary>
    public static void BuyItem(string itemID, string origin = "rm_store")
    {
        tempOrigin = origin;
        tempItem = itemID;

        InAppListener.Init();

        if (itemID == InAppType.VideoCoins.ToString())
        {
            SendGAEvents.instanc.UserClickOnVideoReward();
            GameApplication.Instance.RewardedAds.Show(ApplicationLocation.RewardedAds, OnRewardedAdsResult, true);
        }
        else
        {
            // Shows a blocking overlay only when the panel exists. The overlay covers the wait for
            // the billing response.
            if (realMoneyShop != null)
                RealMoneyShopGUI.blockWaitForRespone.SetActive(true);
            SendGAEvents.instanc.UserClickOnItem(itemID, origin);
            // The id must be an InAppType name; otherwise Enum.Parse throws and the last line,
            // which clears tempItem, is skipped. InApps.GetName then maps the enum to the store
            // product name.
            InAppType purchaseType = (InAppType)System.Enum.Parse(typeof(InAppType), itemID);
            GameApplication.Instance.BillingService.PurchaseItem(InApps.GetName(purchaseType));
        }
        tempItem = "";
    }

    public static void OnRewardedAdsResult(IModalHandle handle, PopupResult result)
    {
        Debug.Log("Received Rewarded Ads result");

        // Only a fully watched ad grants coins. Any other result grants nothing and leaves the
        // buttons unchanged.
        if (result.Result == PopupEndResult.ContentConsumed)
        {
            AddPurchasedItemDataToPlayer(InAppType.VideoCoins.ToString());
            // Logs a coin source to GameAnalytics, using the amount that GetItemAwardAmount reads
            // from the same definition.
            GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, "COINS", RealMoneyShop.GetItemAwardAmount(InAppType.VideoCoins.ToString()), "COINS", InAppType.VideoCoins.ToString());
            RealMoneyShopGUI.realShopGUI.TestForAllButtonsEnable(true);
        }
    }

    /// <summary>
    /// Sheets are checked in order: booster, coins, gems, hero, then realMoneyAllItems. The first
    /// sheet holding the id wins, so an id present in both booster and coins resolves to the
    /// booster entry.
    /// </summary>
    public static RealMoneyItemDefinition GetRealitemdefinition(string itemID)
    {
        if (Sheets.realBoosterItemSheet.realMoneyItemDefinitions.ContainsKey(itemID))
            return Sheets.realBoosterItemSheet.realMoneyItemDefinitions[itemID];
        if (Sheets.realCoinsItemSheet.realMoneyItemDefinitions.ContainsKey(itemID))
            return Sheets.realCoinsItemSheet.realMoneyItemDefinitions[itemID];
        if (Sheets.realGemsItemSheet.realMoneyItemDefinitions.ContainsKey(itemID))
            return Sheets.realGemsItemSheet.realMoneyItemDefinitions[itemID];
        if (Sheets.realHeroSheet.realMoneyItemDefinitions.ContainsKey(itemID))
            return Sheets.realHeroSheet.realMoneyItemDefinitions[itemID];
        else
            return Sheets.realMoneyAllItems[itemID];
    }

    public static void AddPurchasedItemDataToPlayer(string itemID)
    {
        // Inside the "level" scene, the pause handler is added back to the back button when it is
        // missing. Delegate.Method reports only the last method in a multicast list, so this test
        // looks at the most recently added handler.
        if (Application.loadedLevelName == "level" &&
            EventManager.manager.onBackButtonClick != null &&
            ((System.Delegate)EventManager.manager.onBackButtonClick).Method.Name.Contains("PauseGameNotBackButtonPressed") == false)
        {
            EventManager.manager.onBackButtonClick += InGameUI.manager.PauseGameNotBackButtonPressed;
        }

        //search for the itemID
        RealMoneyItemDefinition itemToUpdateFromOUrSheet = GetRealitemdefinition(InApps.GetInAppType(itemID).ToString());

        //gold gems
        toReceiveGold = 0;
        toReceiveGems = 0;
        toReceiveHero = string.Empty;
        toReceiveBooster = string.Empty;
        toIncreaseCoins = 0;
        toIncreaseTowerHP = 0;
        toStartWithOre = 0;


        // Coins and gems add up across awards, while hero, booster, ore, tower HP and coin
        // increase keep the last matching entry. For example, awards COINS 100, COINS 50,
        // START_ORE 5 and START_ORE 10 give 150 gold and 10 ore.
        for (int i = 0; i < itemToUpdateFromOUrSheet.Award.Count; i++)
        {
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.COINS)
            {
                toReceiveGold += itemToUpdateFromOUrSheet.Award[i].amount;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.GEMS)
            {
                toReceiveGems += itemToUpdateFromOUrSheet.Award[i].amount;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.HERO)
            {
                toReceiveHero = itemToUpdateFromOUrSheet.Award[i].name;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.BOOSTER)
            {
                toReceiveBooster = itemToUpdateFromOUrSheet.Award[i].name;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.START_ORE)
            {
                toStartWithOre = itemToUpdateFromOUrSheet.Award[i].amount;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.TOWER_HP_INCREASE)
            {
                toIncreaseTowerHP = itemToUpdateFromOUrSheet.Award[i].amount;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.COIN_INCREASE)
            {
                toIncreaseCoins = itemToUpdateFromOUrSheet.Award[i].amount;
            }
        }


        int amount = 0;
        string name = "";
        string itemKind = "";

        int oldGold = HQ.center.currency.gold;
        int oldGems = HQ.center.currency.gems;

        if (toReceiveGold > 0)
        {
            itemKind = "COINS";
            amount = toReceiveGold;
            name = "gold";

            // The purchase event fires before the balance changes, so listeners still see the old
            // gold.
            EventManager.manager.CoinsPurchased(toReceiveGold);
            HQ.center.currency.gold += toReceiveGold;

            if (openUpgradeShop == true)
                HQ.center.uiManager.itemShopGUI.RefreshItems();
        }

        if (toReceiveGems > 0)
        {
            itemKind = "GEMS";
            amount = toReceiveGems;
            name = "gems";

            EventManager.manager.GemsPurchased(toReceiveGems);
            HQ.center.currency.gems += toReceiveGems;

        }

        // The three booster effects replace any earlier value in playerState rather than adding to
        // it. Each one records the item as owned through RemoveItemFromList.
        if (toIncreaseCoins > 0)
        {
            itemKind = "BOOSTER";
            HQ.center.playerState.goldIncrease = toIncreaseCoins;
            RemoveItemFromList(itemToUpdateFromOUrSheet);
        }

        if (toIncreaseTowerHP > 0)
        {
            itemKind = "BOOSTER";
            HQ.center.playerState.towerHPIncrease = toIncreaseTowerHP;
            RemoveItemFromList(itemToUpdateFromOUrSheet);
        }

        if (toStartWithOre > 0)
        {
            itemKind = "BOOSTER";
            HQ.center.playerState.startGameOre = toStartWithOre;
            RemoveItemFromList(itemToUpdateFromOUrSheet);
        }


        if (toReceiveHero != string.Empty)
        {
            itemKind = "HERO";
            RemoveItemFromList(itemToUpdateFromOUrSheet);

            // During a restore the hero goes through restoreBuyHero. A normal buy uses buyHero and
            // logs hero-completed analytics only when the purchase began with origin "shop".
            if (restoreItem == true)
            {
                HQ.center.uiManager.itemShop.GetComponent<ItemShopGUI>().heroList.restoreBuyHero(toReceiveHero);
            }
            else
            {
                HQ.center.uiManager.itemShop.GetComponent<ItemShopGUI>().heroList.buyHero(toReceiveHero);

                if (tempOrigin == "shop")
                    HQ.center.gameAnalyticsEvents.buyHeroHeroesCompleted(toReceiveHero, tempOrigin);
            }
        }

        // The ad-removal item is recognised by its definition id, not by an award kind.
        if (itemToUpdateFromOUrSheet.id == "NoAds")
        {
            itemKind = "BOOSTER";
            HQ.center.playerState.skipAds = true;
            RemoveItemFromList(itemToUpdateFromOUrSheet);
        }


        // Para não dar erro qd o player nao tem a loja de moeda a funcionar
        if (realMoneyShop != null)
        {
            realMoneyShop.GetComponent<RealMoneyShopGUI>().UpdateMoney();
        }
        // Both stores are saved after every grant, so each restored item in RemoveRestoredItems is
        // also saved on its own.
        HQ.center.playerState.SaveData();
        HQ.center.currency.SaveData();
    }

    /// <summary>
    /// Returns the amount of the last positive award among coins, gems, ore, tower HP and coin
    /// increase; hero and booster awards are ignored. For COINS 100 then GEMS 5 it returns 5. With
    /// no such award, amount stays -1, the parse is skipped, and the result is 0.
    /// </summary>
    public static float GetItemAwardAmount(string itemID)
    {
        RealMoneyItemDefinition itemToUpdateFromOUrSheet = GetRealitemdefinition(InApps.GetInAppType(itemID).ToString());

        //gold gems
        float amount = -1;
        string itemKind = string.Empty;

        float totalItems = 0;

        for (int i = 0; i < itemToUpdateFromOUrSheet.Award.Count; i++)
        {
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.COINS && itemToUpdateFromOUrSheet.Award[i].amount > 0)
            {
                amount = itemToUpdateFromOUrSheet.Award[i].amount;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.GEMS && itemToUpdateFromOUrSheet.Award[i].amount > 0)
            {
                amount = itemToUpdateFromOUrSheet.Award[i].amount;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.START_ORE && itemToUpdateFromOUrSheet.Award[i].amount > 0)
            {
                amount = itemToUpdateFromOUrSheet.Award[i].amount;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.TOWER_HP_INCREASE && itemToUpdateFromOUrSheet.Award[i].amount > 0)
            {
                amount = itemToUpdateFromOUrSheet.Award[i].amount;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.COIN_INCREASE && itemToUpdateFromOUrSheet.Award[i].amount > 0)
            {
                amount = itemToUpdateFromOUrSheet.Award[i].amount;
            }
        }


        // To PASS TO GA
        if (amount > 0)
        {
            float.TryParse(amount.ToString(), out totalItems);
        }

        return totalItems;
    }

    /// <summary>
    /// Returns the kind of the last qualifying award. Hero and booster awards qualify by a
    /// non-empty name, the rest by a positive amount. With none, it returns 0, the same number as
    /// COINS.
    /// </summary>
    public static int GetItemAwardKind(string itemID)
    {
        RealMoneyItemDefinition itemToUpdateFromOUrSheet = GetRealitemdefinition(InApps.GetInAppType(itemID).ToString());

        //gold gems
        int itemKind = 0;

        for (int i = 0; i < itemToUpdateFromOUrSheet.Award.Count; i++)
        {
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.COINS && itemToUpdateFromOUrSheet.Award[i].amount > 0)
            {
                itemKind = itemToUpdateFromOUrSheet.Award[i].kind;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.GEMS && itemToUpdateFromOUrSheet.Award[i].amount > 0)
            {
                itemKind = itemToUpdateFromOUrSheet.Award[i].kind;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.HERO && itemToUpdateFromOUrSheet.Award[i].name != string.Empty)
            {
                itemKind = itemToUpdateFromOUrSheet.Award[i].kind;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.BOOSTER && itemToUpdateFromOUrSheet.Award[i].name != string.Empty)
            {
                itemKind = itemToUpdateFromOUrSheet.Award[i].kind;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.START_ORE && itemToUpdateFromOUrSheet.Award[i].amount > 0)
            {
                itemKind = itemToUpdateFromOUrSheet.Award[i].kind;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.TOWER_HP_INCREASE && itemToUpdateFromOUrSheet.Award[i].amount > 0)
            {
                itemKind = itemToUpdateFromOUrSheet.Award[i].kind;
            }
            if (itemToUpdateFromOUrSheet.Award[i].kind == (int)RealMoneyItemSheetUtil.RealMoneyType.COIN_INCREASE && itemToUpdateFromOUrSheet.Award[i].amount > 0)
            {
                itemKind = itemToUpdateFromOUrSheet.Award[i].kind;
            }
        }

        return itemKind;
    }

    /// <summary>
    /// Shops the respone.
    /// </summary>
    /// <param name="state">If set to <c>true</c> state.</param>
    public static void ShopRespone(bool state)
    {
        Debug.Log("Restored       " + state.ToString());

        RemoveRestoredItems();

        if (realMoneyShop != null)
        {
            if (numberOfRestoredItems > 0)
            {
                realMoneyShop.GetComponent<RealMoneyShopGUI>().confirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>().ConfirmComplete("Restored.", "All items");

            }
            else
            {
                realMoneyShop.GetComponent<RealMoneyShopGUI>().confirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>().ConfirmComplete("To restore.", "No items");

            }
        }

        // If both the shop panel and the settings panel exist, both show a result.
        if (SettingPanelGUI.settingPanel != null)
        {
            if (numberOfRestoredItems > 0)
            {
                DialogBoxYesNoGUI.OpenDialogBoxPanel("Restored All items", false);

            }
            else
            {
                DialogBoxYesNoGUI.OpenDialogBoxPanel("To restore No items", false);
            }
        }

        // Ends restore mode that the "Failed" branch of the other ShopRespone set, so later hero
        // grants go through buyHero again.
        restoreItem = false;
    }

    /// <summary>
    /// Walks every InAppType except None, Logout and VideoCoins. Each product the billing service
    /// reports as purchased and not consumable is granted again and counted.
    /// </summary>
    public static void RemoveRestoredItems()
    {
        numberOfRestoredItems = 0;
        for (int i = 0; i < System.Enum.GetValues(typeof(TabTale.InAppType)).Length; i++)
        {
            if ((TabTale.InAppType)System.Enum.GetValues(typeof(TabTale.InAppType)).GetValue(i) != TabTale.InAppType.None && (TabTale.InAppType)System.Enum.GetValues(typeof(TabTale.InAppType)).GetValue(i) != InAppType.Logout && (TabTale.InAppType)System.Enum.GetValues(typeof(TabTale.InAppType)).GetValue(i) != InAppType.VideoCoins)
            {
                string iapName = InApps.GetName((TabTale.InAppType)System.Enum.GetValues(typeof(TabTale.InAppType)).GetValue(i));
                // Types with no store name are skipped.
                if (iapName != null)
                {
                    if (!GameApplication.Instance.BillingService.IsConsumable(iapName) && GameApplication.Instance.BillingService.IsPurchased(iapName))
                    {
                        numberOfRestoredItems++;
                        rmcalledfromlocation = RMCalledFromLocation.RESTORE;
                        AddPurchasedItemDataToPlayer(iapName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only "Purchased" grants anything; the other states only show their text on a confirm panel.
    /// A state string not listed here does nothing.
    /// </summary>
    public static void ShopRespone(string itemId, string state)
    {
        switch (state)
        {
            case "Purchased":
                AddPurchasedItemDataToPlayer(itemId);
                if (!shopWithoutRMStore)
                {
                    realMoneyShop.GetComponent<RealMoneyShopGUI>().confirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>().ConfirmComplete("SUCCESS", itemId);
                }
                else
                {
                    InGameUI.manager.rmConfirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>().ConfirmComplete("SUCCESS", itemId);
                }
                break;
            case "Cancelled":
                if (!shopWithoutRMStore)
                {
                    realMoneyShop.GetComponent<RealMoneyShopGUI>().confirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>().ConfirmComplete("Cancelled", itemId);
                }
                else
                {
                    InGameUI.manager.rmConfirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>().ConfirmComplete("Cancelled", itemId);
                }
                break;
            case "Deferred":
                if (!shopWithoutRMStore)
                {
                    realMoneyShop.GetComponent<RealMoneyShopGUI>().confirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>().ConfirmComplete("Deferred", itemId);
                }
                else
                {
                    InGameUI.manager.rmConfirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>().ConfirmComplete("Deferred", itemId);
                }
                break;

            case "Failed":

                // A non-consumable that fails because it is already owned switches to restore mode
                // and asks the billing service to restore purchases, instead of showing "Failed".
                if (!GameApplication.Instance.BillingService.IsConsumable(itemId) && GameApplication.Instance.BillingService.IsPurchased(itemId))
                {
                    restoreItem = true;
                    GameApplication.Instance.BillingService.RestorePurchases();
                }
                else
                {
                    if (!shopWithoutRMStore)
                    {
                        realMoneyShop.GetComponent<RealMoneyShopGUI>().confirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>().ConfirmComplete("Failed", itemId);
                    }
                    else
                    {
                        InGameUI.manager.rmConfirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>().ConfirmComplete("Failed", itemId);
                    }
                }
                break;
            case "ConnectionFailed":
                if (!shopWithoutRMStore)
                {
                    realMoneyShop.GetComponent<RealMoneyShopGUI>().confirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>().ConfirmComplete("Connection Failed", itemId);
                }
                else
                {
                    InGameUI.manager.rmConfirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>().ConfirmComplete("Connection Failed", itemId);
                }
                break;
        }
    }

    // Avoid NGUI scaling problem
    public static Transform GetUIRootNGUI()
    {
        if (uiRootGUI == null)
        {

            uiRootGUI = GameObject.Find("UI Root (2D)").transform.FindChild("Camera");

        }
        return uiRootGUI;
    }

    /// <summary>
    /// A call with the same sheet while the panel is open returns early, after openUpgradeShop has
    /// already been updated. Other calls record the context, mark the shop open and filter owned
    /// items. They then build the panel if needed and open it with the sheet. An existing panel is
    /// reused for a different sheet.
    /// </summary>
    public static void LoadRealMoneyStore(System.Collections.Generic.Dictionary<string, RealMoneyItemDefinition> sheet, RMCalledFromLocation loadfromlocation, bool openIsUpgradeShop, bool showTabs = true, string miniShopType = "coins", bool closeShopOnSUCCESS = false)
    {
        openUpgradeShop = openIsUpgradeShop;

        if (realMoneyShop != null && sheetLoaded == sheet)
        {
            return;
        }

        sheetLoaded = sheet;

        closeOnSUCCESS = closeShopOnSUCCESS;

        // Opening over a visible, open item shop makes closeRealMoneyStore return to that shop.
        if (HQ.center != null && HQ.center.uiManager != null && HQ.center.uiManager.itemShop != null && HQ.center.uiManager.itemShop.activeSelf && HQ.center.uiManager.itemShopGUI.isOpen())
        {
            openedFromUpgradeStore = true;
        }

        // LoadRealMoneyStoreFromIngame sets this back to true after this method returns.
        calledFromIngame = false;

        setRealShopOpen(true);

        // Repeated calls are harmless, because already-removed ids fail the ContainsKey checks.
        FilterItemsHeOwn();

        if (showTabs)
        {
            HQ.center.uiManager.itemShopGUI.lastSheetLoaded = sheet;
        }

        // Para criar a loja
        if (realMoneyShop == null)
        {
            // Without tabs, the mini panel sits directly under the NGUI camera. The full panel
            // goes under ItemShopPanel/RMStorePage. Each one copies its parent's scale.
            if (showTabs == false)
            {
                prefab = Resources.Load("Prefabs/RealMoneyShopPanelMini") as GameObject;
                realMoneyShop = Object.Instantiate(prefab) as GameObject;
                realMoneyShop.name = "RealMoneyShopPanelMini";
                realMoneyShop.transform.parent = GetUIRootNGUI();
                realMoneyShop.transform.localScale = GetUIRootNGUI().localScale;
            }
            else
            {
                prefab = Resources.Load("Prefabs/RealMoneyShopPanel") as GameObject;
                realMoneyShop = Object.Instantiate(prefab) as GameObject;
                realMoneyShop.name = "RealMoneyShopPanel";
                realMoneyShop.transform.parent = GameObject.Find("UI Root (2D)").transform.FindChild("Camera").transform.FindChild("ItemShopPanel").transform.FindChild("RMStorePage");
                realMoneyShop.transform.localScale = GameObject.Find("UI Root (2D)").transform.FindChild("Camera").transform.FindChild("ItemShopPanel").transform.FindChild("RMStorePage").localScale;
            }
            // Cached only when a panel is created. Later calls reuse it with the existing panel.
            realMoneyShopGUI = realMoneyShop.GetComponent<RealMoneyShopGUI>();
        }


        rmcalledfromlocation = loadfromlocation;

        realMoneyShopGUI.openShop(sheet, showTabs, miniShopType);
    }

    public static void LoadRealMoneyStoreFromIngame(System.Collections.Generic.Dictionary<string, RealMoneyItemDefinition> sheet, RMCalledFromLocation loadfromlocation, bool openUpgradeShop, bool showTabs = true, string miniShopType = "coins", bool closeShopOnSUCCESS = false)
    {
        LoadRealMoneyStore(sheet, loadfromlocation, openUpgradeShop, showTabs, miniShopType, closeShopOnSUCCESS);
        calledFromIngame = true;
    }

    /// <summary>
    /// This is also attached as the back-button handler, so each branch removes it from
    /// onBackButtonClick. In the "level" scene outside the revive screen, the pause handler is
    /// restored when the last handler isn't it.
    /// </summary>
    public static void closeRealMoneyStore()
    {
        if (HQ.center.playerState.PlayerIsInTutorialLevel)
        {
            EventManager.manager.onBackButtonClick -= closeRealMoneyStore;
        }
        else if (Application.loadedLevelName == "level")
        {
            if (BackButtonMenager.reviveScreenIsOn == true)
            {
                EventManager.manager.onBackButtonClick -= closeRealMoneyStore;
                BackButtonMenager.handleBackButton = false;
            }
            else
            {
                EventManager.manager.onBackButtonClick -= closeRealMoneyStore;
                if (EventManager.manager.onBackButtonClick != null && ((System.Delegate)EventManager.manager.onBackButtonClick).Method.Name.Contains("PauseGameNotBackButtonPressed") == false)
                {
                    EventManager.manager.onBackButtonClick += InGameUI.manager.PauseGameNotBackButtonPressed;
                }
            }
        }

        AudioController.Play("button");
        // Clearing the loaded sheet lets the next LoadRealMoneyStore with the same sheet pass its
        // early return.
        sheetLoaded = null;

        // Aplicar so se entrar por cima do jogo
        if (calledFromIngame)
        {
            EventManager.manager.realMoneyShopClosedDelegate();
            calledFromIngame = false;
        }

        if (realMoneyShop != null)
        {
            // realMoneyShop is nulled after Destroy so checks elsewhere treat the shop as closed
            // and the next load builds a new panel.
            Object.Destroy(realMoneyShop);
            realMoneyShop = null;
        }

        if (openedFromUpgradeStore == true)
        {
            openedFromUpgradeStore = false;
            HQ.center.uiManager.itemShopGUI.openShopFromRealMoneyStore();
        }

        setRealShopOpen(false);
    }

    public static void setRealShopOpen(bool state)
    {
        RealMoneyShopGUI.realShopIsOpen = state;
    }

    /// <summary>
    /// Records the item in the player's possessions under the definition's own kind. For hero and
    /// booster definitions, the item is then removed from the matching sheet clone. An open panel
    /// is refilled from that clone and switched to the HERO or EXTRAS tab.
    /// </summary>
    public static void RemoveItemFromList(RealMoneyItemDefinition itemToRemove)
    {
        RealMoneyItemInPlayerPossesion item = new RealMoneyItemInPlayerPossesion();

        item.name = itemToRemove.name;
        item.iconName = itemToRemove.iconName;
        item.itemID = itemToRemove.id;
        item.itemKind = RealMoneyItemSheetUtil.kindToString(itemToRemove.kind, itemToRemove.realShopType);

        HQ.center.playerState.allRealMoneyItemsInPlayerPossesion.Add(item);

        if (itemToRemove.kind == (int)RealMoneyItemSheetUtil.RealMoneyType.HERO)
        {
            if (Sheets.realHeroSheetClone.ContainsKey(itemToRemove.id))
            {
                Sheets.realHeroSheetClone.Remove(itemToRemove.id);
                if (realMoneyShop != null)
                {
                    realMoneyShop.GetComponent<RealMoneyShopGUI>().fillShop(Sheets.realHeroSheetClone);
                    realMoneyShop.GetComponent<RealMoneyShopGUI>().switchToTab(RealMoneyShopGUI.Tab.HERO);
                }
            }
        }
        else if (itemToRemove.kind == (int)RealMoneyItemSheetUtil.RealMoneyType.BOOSTER)
        {
            if (Sheets.realBoosterItemSheetClone.ContainsKey(itemToRemove.id))
            {
                Sheets.realBoosterItemSheetClone.Remove(itemToRemove.id);
                if (realMoneyShop != null)
                {
                    realMoneyShop.GetComponent<RealMoneyShopGUI>().fillShop(Sheets.realBoosterItemSheetClone);
                    realMoneyShop.GetComponent<RealMoneyShopGUI>().switchToTab(RealMoneyShopGUI.Tab.EXTRAS);
                }
            }
        }
    }

    /// <summary>
    /// filters the items he already has. TO CALL ONLY WHEN CREATING THE STORE FOR THE FIRST TIME.
    /// </summary>
    public static void FilterItemsHeOwn()
    {
        foreach (RealMoneyItemInPlayerPossesion current in HQ.center.playerState.allRealMoneyItemsInPlayerPossesion)
        {
            if (Sheets.realHeroSheetClone.ContainsKey(current.itemID))
            {
                Sheets.realHeroSheetClone.Remove(current.itemID);
            }
            if (Sheets.realBoosterItemSheetClone.ContainsKey(current.itemID))
            {
                Sheets.realBoosterItemSheetClone.Remove(current.itemID);
            }
        }
    }
}
