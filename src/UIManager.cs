/*
 * Central controller for the map screen and its panels. Awake registers it as HQ.center.uiManager
 * so other components can reach the map, shop and battle screen through it. It switches between
 * the map view, the upgrade/real-money shop and the pre-battle battle screen by turning panels on
 * and off. It also subscribes and unsubscribes the back-button handler, and gates shop entry
 * during tutorial steps with princess speech bubbles. Start caches the components that later
 * handlers rely on. goToBattleAndDontLookBack records the chosen island and level-start state
 * before showing the battle loading screen.
 */
using UnityEngine;
using System.Collections.Generic;
using GameAnalyticsSDK;

public class UIManager : MonoBehaviour
{
    public GameObject headerPanel;
    public GameObject mainPanel;
    public GameObject cornerElements;
    public GameObject itemShop;
    public GameObject anchor;
    public GameObject winButton;
    public GameObject zeppelinButton;
    public GameObject mapScrollPanel;
    public GameObject kingIcon;
    public GameObject map;
    public GameObject lowClouds;
    public GameObject highClouds;
    public GameObject skyPanel;
    public GameObject battleScreen;
    public GameObject battleLoadingScreen;
    public GameObject uiCamera;
    public GameObject settingsButton;
    public GameObject googlePlayStore;
    public PrePreBattlePopup prePreBattlePopup;
    public GameObject credits;
    public UIButton battleButton;
    public GameObject navBar;
    public GameObject menuBottomMainTabs;
    public GameObject navBarBack;
    public MapTutorialPanel mapTutorialPanel;

    /// <summary>
    /// The [HideInInspector] fields below are filled in code, mostly in Start.
    /// </summary>
    public GameObject DarkBlockBackground;

    [HideInInspector]
    public ItemShopConfirmPanelGUI itemShopConfirmPanelGUI;
    [HideInInspector]
    public ItemShopGUI itemShopGUI;
    [HideInInspector]
    public UIScrollView uiScrollViewMap;
    [HideInInspector]
    public UIScrollMap uiScrollMap;
    [HideInInspector]
    public UIRoot uiRoot;
    [HideInInspector]
    public UIPanel uiRootPanel;
    [HideInInspector]
    public UISprite screenSprite;
    [HideInInspector]
    public MapUI mapUI;
    [HideInInspector]
    public Map mapScript;
    /// <summary>
    /// When true, showZeppelinLocator always hides the zeppelin button.
    /// </summary>
    [HideInInspector]
    public bool surpressZeppelinLocator = false;
    [HideInInspector]
    public BattleScreenGUI battleScreenGUI;
    [HideInInspector]
    public Bounds screenBounds;

    private GameObject mapPanel;
    private Zeppelin zeppelin;
    GameObject zeppelinLocatorBlinkingSprite;
    /// <summary>
    /// Set when the shop is opened from the battle screen, so TryToCloseShop skips re-showing the
    /// map. Cleared by openBSAfterReturnFromShop.
    /// </summary>
    bool backToBattleScreen;
    /// <summary>
    /// The shop is activated once in the first Update; shopAccesible decides whether LateUpdate
    /// hides it again.
    /// </summary>
    bool shopInitialized;
    [HideInInspector]
    public bool shopAccesible;
    /// <summary>
    /// Static flag that is true while the battle screen is entered from the map, and cleared when
    /// leaving it by back, battle or upgrades.
    /// </summary>
    public static bool enterInBattleScreen = false;
    bool upgradeIsOpen;

    // Use this for initialization
    void Awake()
    {
        // Registers this instance on the shared HQ hub before any Start runs; other Start methods
        // can then use HQ.center.uiManager.
        HQ.center.SayHi();
        HQ.center.uiManager = this;
        uiRoot = GetComponent<UIRoot>();
        uiRootPanel = GetComponent<UIPanel>();
        battleButton.isEnabled = true;

    }

    /// <summary>
    /// Re-applies the stored sound and music volumes, then caches map, shop, screen-bounds and
    /// battle-screen components and sets the starting panel visibility.
    /// </summary>
    void Start()
    {

        //MENAGMENT MUSICK
        HQ.SetLevelSFXVolume(HQ.GetLevelSFXVolume());

        HQ.SetLevelMusicVolume(HQ.GetLevelMusicVolume());

        map.SetActive(true);


        // mapPanel is the map's parent. showMap and the zeppelin lookup below depend on it being
        // assigned first.
        mapPanel = map.transform.parent.gameObject;
        mapScript = map.GetComponent<Map>();
        uiScrollMap = mapPanel.GetComponent<UIScrollMap>();
        showMap(true);

        mapUI = uiCamera.GetComponent<MapUI>();

        mainPanel.SetActive(true);

        cornerElements.SetActive(true);

        anchor.SetActive(true);

        itemShop.SetActive(false);
        kingIcon.SetActive(false);
        battleScreen.SetActive(false);

        showZeppelinLocator(false);

        zeppelin = mapPanel.transform.Find("Zeppelin").gameObject.GetComponent<Zeppelin>();

        winButton.SetActive(false);


        battleScreen.SetActive(false);
        battleLoadingScreen.SetActive(false);
        prePreBattlePopup.gameObject.SetActive(false);


        itemShopGUI = itemShop.GetComponent<ItemShopGUI>();
        itemShopConfirmPanelGUI = itemShopGUI.confirmPanel.GetComponent<ItemShopConfirmPanelGUI>();

        // screenBounds is computed from a sprite placed for that purpose, in the UI camera's
        // space; the sprite is then hidden.
        screenSprite = uiCamera.transform.Find("ScreenBounds").GetComponent<UISprite>();
        screenBounds = HQ.center.uiManager.screenSprite.CalculateBounds(uiCamera.transform);
        screenSprite.gameObject.SetActive(false);

        battleScreenGUI = battleScreen.GetComponent<BattleScreenGUI>();

        // itemShopGUI must be assigned before this call.
        refreshAllAlerts();

        zeppelinLocatorBlinkingSprite = zeppelinButton.transform.FindChild("AlertSprite").gameObject;
        surpressZeppelinLocator = false;

		DailyReward.OpenDailyReward ();

		googlePlayStore.GetComponent<UISprite>().spriteName = "topbar_btn_googleplay";
    }

    /// <summary>
    /// Activates the shop on the first frame so its components start up; LateUpdate in the same
    /// frame hides it again unless the shop is accessible.
    /// </summary>
    void Update()
    {
        if (!shopInitialized)
        {
            itemShop.SetActive(true);
            shopInitialized = true;
        }
    }

    /// <summary>
    /// While the shop is not accessible, this hides it at the end of every frame. Any other code
    /// that activates itemShop is undone before rendering.
    /// </summary>
    void LateUpdate()
    {
        if (shopInitialized && !shopAccesible)
        {
            itemShop.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the flag first so LateUpdate stops hiding the shop, then shows it.
    /// </summary>
    public void makeShopAccessible()
    {
        shopAccesible = true;
        itemShop.SetActive(true);
    }

    void OnDestroy()
    {
    }


    public void refreshAllAlerts()
    {
        if (itemShopGUI != null && itemShopGUI.gameObject.activeSelf)
        {
            itemShopGUI.refreshAllTabAlerts();
        }
        refreshShopButtonAlert();
    }

    public void refreshShopButtonAlert()
    {
        bool anyUpgradePossible = !(HQ.center.checkAlerts(Alert.Kind.STATS, string.Empty, string.Empty) == null);

        foreach (KeyValuePair<string, HeroDef> entry in Sheets.mapSheet.heroDefs)
        {
            HeroDef heroDef = entry.Value;
            ShopItemDefinition itemDef = Sheets.powerItemSheet.shopItemDefinitions[(heroDef.defaultPowerKind).ToString()];
            bool powerUpgradePossible = !(HQ.center.checkAlerts(Alert.Kind.POWER, itemDef.name, heroDef.prefabName) == null);
            anyUpgradePossible = (anyUpgradePossible || powerUpgradePossible);

        }
        anyUpgradePossible = (anyUpgradePossible || HQ.center.checkAlerts(Alert.Kind.FLOOR, string.Empty, string.Empty) != null);
        anyUpgradePossible = (anyUpgradePossible || HQ.center.checkAlerts(Alert.Kind.POWER, string.Empty, string.Empty) != null);
    }

    public void announce(string announcement, string targetName, Alert.Kind alertKind)
    {
    }

    public void onShopCloseClickHandler()
    {
        if (TryToCloseShop())
            mapScript.closeShopOnCloseButton();
    }

    /// <summary>
    /// Returns true if the shop is closed or was already closed. It returns false and keeps the
    /// shop open while the shop-upgrade tutorial or the mage-unlock selection tutorial has started
    /// but not finished.
    /// </summary>
    public bool TryToCloseShop(bool goingToRMStore = false)
    {      
        if (itemShop == null || !itemShop.activeSelf)
            return true;
        
        if (HQ.center.tutorialState.shopOpenTutorialStarted && !HQ.center.tutorialState.shopUpgradeTutorialDone)
            return false;
        if (HQ.center.tutorialState.mageUnlockOpenShopStarted && !HQ.center.tutorialState.mageUnlockSelectDone)
            return false;
        
        // Starts closing the shop and drops this handler from the back button so a later back
        // press does not close it again.
        itemShopGUI.startClosingShop(goingToRMStore);

        EventManager.manager.onBackButtonClick -= this.onShopCloseClickHandler;

        if (backToBattleScreen)
        {
            //Called when we close shop from battle screen!

        }
        else
        {
            // Closing back to the map turns map clicks back on and shows the map layers.
            Map.manager.enableClicking();
            showMap(true);
        }

        return true;

    }

    /// <summary>
    /// Reopens the battle screen after a shop visit started from it. The item lists are re-prepared
    /// and rebuilt first so any purchases show up.
    /// </summary>
    public void openBSAfterReturnFromShop()
    {
        BackButtonMenager.handleBackButton = true;
        enterInBattleScreen = true;
        mainPanel.SetActive(false);
        HQ.center.prepareItemDefListsAndCountEnabledItems();
        battleScreenGUI.rebuildAllLists();
        battleScreen.SetActive(true);
        backToBattleScreen = false;
    }

    public void onWinButtonClickHandler()
    {
    }

    /// <summary>
    /// Switches from the map to the battle screen and routes the back button to onBackClickHandler,
    /// which undoes these steps.
    /// </summary>
    public void showBattleScreen()
    {
        Debug.Log("2 - ovde!");
        EventManager.manager.onBackButtonClick += this.onBackClickHandler;
        BackButtonMenager.handleBackButton = true;
        enterInBattleScreen = true;
        mainPanel.SetActive(false);
        navBar.SetActive(false);
        menuBottomMainTabs.SetActive(false);
        itemShop.SetActive(false);
        battleScreen.SetActive(true);
        skyPanel.SetActive(false);
        showMap(false);
    }

    /// <summary>
    /// Shows or hides both cloud layers, the map panel and the zeppelin locator together.
    /// </summary>
    public void showMap(bool enable)
    {
        lowClouds.SetActive(enable);
        highClouds.SetActive(enable);
        mapPanel.SetActive(enable);
        showZeppelinLocator(enable);
    }

 

    /// <summary>
    /// The battle button stays disabled from here on; only Awake enables it in this class.
    /// </summary>
    public void onBattleClickHandler()
    {


        AudioController.Play("button");
        battleButton.isEnabled = false;
        Debug.Log("BRRRRR!!!");
        EventManager.manager.onBackButtonClick -= onBackClickHandler;
        enterInBattleScreen = false;
        HQ.center.showBSTutorialArrow = false;
        goToBattleAndDontLookBack();
    }

    /// <summary>
    /// Records analytics and moves the pre-battle selection into the battle state. The island to
    /// attack is the zeppelin's island when its state is HQ.center.currentIsland; otherwise it is
    /// found on the map by that island's name.
    /// </summary>
    public void goToBattleAndDontLookBack()
    {
        HQ.center.gameAnalyticsEvents.incLevelAttempts();

        HQ.center.playerState.preBattleSelectionsResetDone = false;
        HQ.center.pourBattlePrepSelectionIntoBattle();

        HQ.center.gameAnalyticsEvents.levelPowersChosen();
        HQ.center.gameAnalyticsEvents.levelFloorsChosen();
        MapIsland zeppelinIsland = zeppelin.currentIsland.GetComponent<MapIsland>();
        MapIsland battleIsland=null;
        if (zeppelinIsland.myState == HQ.center.currentIsland)
        {
            battleIsland = zeppelinIsland;
        }
        else
        {
            battleIsland = map.GetComponent<Map>().findIsland(HQ.center.currentIsland.name);
        }
        // Island type, attack bookkeeping, hero stats and the saved map state are all set before
        // the loading screen is shown.
        HQ.center.islandType = battleIsland.getIslandType();
        battleIsland.doAttackBookkeeping();
        HQ.center.prepareSelectedHeroStatsForTheBattle();
        HQ.center.saveCurrentMapState(battleIsland.myState);

        GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusStart, "Map1", battleIsland.bannerNumber.ToString());

        // Takes a snapshot of gold at level start and zeroes the level's coin and gem counters.
        HQ.center.coinsOnLevelStart = HQ.center.currency.gold;
        HQ.center.coinsColletedInLevel = 0;
        HQ.center.gemsCollectedInLevel = 0;
        battleLoadingScreen.SetActive(true);
    }

    /// <summary>
    /// Leaves the battle screen for the map: restores the sky, shop, tabs and nav bar, then reopens
    /// the pre-battle popup for the island last tapped.
    /// </summary>
    public void onBackClickHandler()
    {
        AudioController.Play("button");
        EventManager.manager.onBackButtonClick -= this.onBackClickHandler;
        enterInBattleScreen = false;
        HQ.center.pourBattlePrepSelectionIntoBattle();
        mapScript.anyIslandTapped = false;
        skyPanel.SetActive(true);
        itemShop.SetActive(true);
        battleScreenGUI.hideTutorialObjects();
        HQ.center.uiManager.menuBottomMainTabs.SetActive(true);
        HQ.center.uiManager.navBar.SetActive(true);
        battleScreen.SetActive(false);
        showMap(true);
        PrePrePopupDef def = mapScript.findIsland(HQ.center.tappedIslandName).fillPrePrePopupDef();

        prePreBattlePopup.openPanel(def);

        googlePlayStore.SetActive(true);

    }

    /// <summary>
    /// The back handler is removed and the flag cleared even when the shop is not yet accessible
    /// and the method returns early.
    /// </summary>
    public void onUpgradesClickHandler()
    {
        EventManager.manager.onBackButtonClick -= this.onBackClickHandler;
        enterInBattleScreen = false;
        AudioController.Play("button");
        if (!shopAccesible)
            return;
        mainPanel.SetActive(true);
        itemShop.SetActive(true);
        winButton.SetActive(false);
        ItemShopGUI gui = itemShop.GetComponent<ItemShopGUI>();
        battleScreenGUI.hideTutorialObjects();
        battleScreenGUI.gameObject.SetActive(false);
        // Marks this as a shop visit from the battle screen so TryToCloseShop leaves the map
        // hidden.
        backToBattleScreen = true;
        gui.openShopFromBattleScreen();
    }

    public void onAnnouncementsClickHandler()
    {
        AudioController.Play("button");
    }

    public void onZeppelinTapHandler()
    {
    }

    /// <summary>
    /// Ignores taps while a map scroll is under way and has not reached its target. Otherwise it
    /// clears the alert dot and scrolls the map to the zeppelin.
    /// </summary>
    public void onZeppelinButtonClickHandler()
    {
        AudioController.Play("button");
        if (uiScrollMap.scrollingStarted && !uiScrollMap.reachedTarget)
        {
            return;
        }
        zeppelinButton.transform.FindChild("AlertSprite").gameObject.SetActive(false);
        uiScrollMap.scrollMap(zeppelin.gameObject, false, true);
    }

    /// <summary>
    /// Opens the real-money store on the coins tab (index 0). During the listed tutorial stages it
    /// shows a princess bubble for 4 seconds instead.
    /// </summary>
    public void onCoinPlusButtonClickHandler()
    {
        AudioController.Play("button");

        if (PrincessBubbleMap.IsShown())
            PrincessBubbleMap.Hide();

        if (HQ.center.uiManager.mapScript.betweenFirstAndSecondIsland())
        {
            PrincessBubbleMap.Show("We'll shop later, let's first reclaim another island!", false, 4f);
            return;
        }
        if (HQ.center.uiManager.mapScript.justConqueredWizardUnlockIsland() || HQ.center.tutorialState.mageUnlockOpenShopStarted || HQ.center.tutorialState.mageUnlockSelectStarted)
            if (!HQ.center.tutorialState.mageUnlockSelectDone)
            {
                PrincessBubbleMap.Show("Don't fool around, tap the wizard!", false, 4f);
                return;
            }

        // Records whether the upgrade shop is already showing, and passes that to the real-money
        // store.
        if (HQ.center.uiManager.itemShop != null && HQ.center.uiManager.itemShopGUI.gameObject.activeSelf)
            upgradeIsOpen = true;
        else
            upgradeIsOpen = false;


		SendGAEvents.instanc.OpenRMStore ("counter");
        HQ.center.uiManager.itemShopGUI.SetRealMoneyStore(Sheets.realCoinsItemSheet.realMoneyItemDefinitions, RealMoneyShop.RMCalledFromLocation.MAP_PLUS_BUTTON, upgradeIsOpen, true, "coins");
        HQ.center.uiManager.itemShopGUI.switchTabTo(Alert.Kind.RM_STORE, 0);
    }

    /// <summary>
    /// Same as the coin handler, but opens the gems tab (index 1). It also blocks the store right
    /// after the shop-unlocking island until the shop upgrade tutorial has started.
    /// </summary>
    public void onGemPlusButtonClickHandler()
    {
        AudioController.Play("button");

        if (PrincessBubbleMap.IsShown())
            PrincessBubbleMap.Hide();

        if (HQ.center.uiManager.mapScript.betweenFirstAndSecondIsland())
        {
            PrincessBubbleMap.Show("We'll shop later, let's first reclaim another island!", false, 4f);
            return;
        }
        if (HQ.center.uiManager.mapScript.justConqueredShopUnlockingIsland() && !HQ.center.tutorialState.shopUpgradeTutorialStarted)
        {
            PrincessBubbleMap.Show("Not there, look where the finger is pointing!", false, 4f);
            return;
        }
        if (HQ.center.uiManager.mapScript.justConqueredWizardUnlockIsland() || HQ.center.tutorialState.mageUnlockOpenShopStarted || HQ.center.tutorialState.mageUnlockSelectStarted)
            if (!HQ.center.tutorialState.mageUnlockSelectDone)
            {
                PrincessBubbleMap.Show("Don't fool around, tap the wizard!", false, 4f);
                return; 
            }

        if (HQ.center.uiManager.itemShop != null && HQ.center.uiManager.itemShopGUI.gameObject.activeSelf)
            upgradeIsOpen = true;
        else
            upgradeIsOpen = false;


		SendGAEvents.instanc.OpenRMStore ("counter");
        HQ.center.uiManager.itemShopGUI.SetRealMoneyStore(Sheets.realGemsItemSheet.realMoneyItemDefinitions, RealMoneyShop.RMCalledFromLocation.MAP_PLUS_BUTTON, upgradeIsOpen, true, "coins");
        HQ.center.uiManager.itemShopGUI.switchTabTo(Alert.Kind.RM_STORE, 1);
    }

    public void onGooglePlayButtonClickHandler()
    {
        AudioController.Play("button");
       
        HQ.center.socialService.ShowAchievements();
    }

    public void onSettingsButtonClickHandler()
    {
        AudioController.Play("button");
        SettingPanelGUI.OpenSettingPanel();
    }
    
    /// <summary>
    /// The suppress flag forces the locator hidden. The blinking alert is turned on only when the
    /// button goes from hidden to shown; if the button is already active, the alert's state is left
    /// as it is.
    /// </summary>
    public void showZeppelinLocator(bool enable)
    {
        if (surpressZeppelinLocator)
        {
            enable = false;
        }

        bool activateBlinking = false;
        if (enable && zeppelinButton.activeSelf == false)
        {
            activateBlinking = true;
        }
        zeppelinButton.SetActive(enable);
        if (activateBlinking)
        {
            zeppelinLocatorBlinkingSprite.SetActive(enable);
        }

    }

    public void lockedShopTabButtonClickHandler()
    {
        PrincessBubbleMap.Show("Conquer island 5 to unlock these!", false, 3f);
    }
}
