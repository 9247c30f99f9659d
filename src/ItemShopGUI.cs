/*
 * Runs the in-map item shop. The shop is a sliding panel with tabs for floor, power and hero-stat
 * upgrades, and it also hosts a guide book page and a real-money store page. Start records each
 * tab's base sprites and resting height, measures the template row and the scroll area, and parks
 * the panel at its closed position. The entry points then go through startOpeningShop and
 * switchTabTo. switchTabTo clears the rows and builds a card list, fillShop clones the template
 * row for each card, and FillButtonData draws each row from its ShopItemState. Update slides the
 * panel by yDistance per frame between the two positions and calls finalizeShopOpening or
 * finalizeShopClosing at the ends. A buy tap goes onBuyTapHandler, then softPurchase, then
 * RefreshItems, which redraws every row in itemButtons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemShopGUI : MonoBehaviour {

    /// <summary>
    /// Start replaces this inspector value with the "ConfirmPanel" child and hides it.
    /// </summary>
    public GameObject confirmPanel;

    public GameObject tabsPanel;
    public UILabel tabLabel;
    public UISprite tabLabelBg;
   
    public GameObject heroPanel;
    public GameObject heroSelector;
    public UILabel heroDescLabel;
    public UILabel heroNameLabel;
    public GameObject templateItem;
    public GameObject scrollView;
    public GameObject alertArrowUp;
    public GameObject alertArrowDown;
    public GameObject continueToMapButton;
    public GameObject parchmentShort;
    public GameObject parchmentFull;
    /// <summary>
    /// These four lists run in parallel: index 0 is floors, 1 powers, 2 stats, 3 guide book and 4
    /// the real-money store. toggleTabButton, lockOrUnlockShopTabs and the subTabindex values in
    /// switchTabTo all depend on this order.
    /// </summary>
    private List<GameObject> tabButtons = new List<GameObject>();
    private List<string> tabButtonSpriteNames = new List<string>();
    private List<string> tabButtonBgSpriteNames = new List<string>();
    private List<float> tabButtonYs = new List<float>();
    public GameObject locatorOpenPosition;
    public GameObject locatorClosedPosition;
	public GameObject levelBarLocator;
    public GameObject shopTutorialArrow;
    public PrincessBubbleMap bubbleMap;
    public GameObject backgroundPanel;

    public GameObject statsButton;
    public GameObject floorsButton;
    public GameObject powersButton;
    public GameObject guideBookButton;
    public GameObject rmStoreButton;

    public GameObject threeInOnePage;
    public GameObject guideBookPage;
    public GameObject rmShopPage;
    public GameObject guideBookInStore;
    public GameObject rmShopInStore;
    
    public GameObject slidingCoverPanel;
    
    [HideInInspector]
    public HeroList heroList;
    	
    private UIScrollView uiScroll;
    [HideInInspector]
    public ItemShopAlertArrow alertArrowUpGUI;
    [HideInInspector]
    public ItemShopAlertArrow alertArrowDownGUI;
    [HideInInspector]
    public GameObject lastBuyButtonClicked;
    /// <summary>
    /// Holds the rows filled by the last fillShop, in fill order. It includes the template row when
    /// that row is reused. clearShop empties it, and RefreshItems, SetEnabledForAllButtons and
    /// enableScrolling only reach rows listed here.
    /// </summary>
    private ArrayList itemButtons = new ArrayList();
    private GameObject tabSelectorDecoration;
    private UIWidget templateItemWidget;
    /// <summary>
    /// This is the collapsed row height, measured once in Start. fillShop uses it as the fixed
    /// distance between rows, and the expanded-height calculation uses it as its base.
    /// </summary>
    private float templateItemHeight;
    private float scrollViewShortTopAnchorValue;
    private float scrollViewShortBottomAnchorValue;
    /// <summary>
    /// A relative top anchor for the scroll panel on the floor and power tabs, and any tab other
    /// than stats. The stats tab uses the short top value captured from the scene, which leaves
    /// room for the hero panel above the list.
    /// </summary>
    private float scrollViewFullTopAnchorValue = 0.90f;
	private float scrollViewFullBottomAnchorValue;
	private float itemTopAnchorInitValue;

	[HideInInspector]
	public float descYExpandFactor = 4f;

    private Color rushButtonLabelColor;

    //Animation open/close stuffs
    [HideInInspector]
    public bool scrollViewInitialized = false;
    [HideInInspector]
    public Bounds currentScrollViewBounds;
    private Bounds scrollViewBoundsShort;
    private Bounds scrollViewBoundsFull;
    /// <summary>
    /// The tab currently shown. Update's wait, FillButtonData's hero-lock check,
    /// finalizeShopOpening's re-switch and onTapHandler's "tap the same tab to close" test all read
    /// it.
    /// </summary>
    private Alert.Kind tabAlertKind = Alert.Kind.STATS;
    /// <summary>
    /// The panel moves through closed, opening, open, closing and back to closed. The start methods
    /// set opening or closing, and Update clears them when the panel reaches the target position.
    /// </summary>
    private bool open = false;
    private bool closed = true;
    private bool opening = false;
    private bool closing = false;
	[HideInInspector]
	public bool openedFromBattleScreen = false;
    private bool switchingTabDueToOpeningFromBattleScreen = false; //when open from battle screen set the tab label and make other updates that are done when tabs are pressed
	/// <summary>
	/// When returning from the real-money store, Update uses this flag to skip one frame before the
	/// slide begins.
	/// </summary>
	private bool framePassedBeforeOpeningFromRealMoneyShop = false;
	/// <summary>
	/// Each of these flags makes Update jump straight to the end position in a single frame. Update
	/// clears the flag after one use.
	/// </summary>
	private bool openingWithoutASlide = false;
	private bool closingWithoutASlide = false;
    /// <summary>
    /// The slide is split into this many equal steps. Start divides the distance between the two
    /// positions by it to get yDistance.
    /// </summary>
    private int numOpeningFrames = 10;
    private Vector3 closedPosition;
    private Vector3 openPosition;
    private float yDistance;
	[HideInInspector]
	private UIWidget openPositionWidget;
	[HideInInspector]
	private UIWidget closedPositionWidget;
	
	//Dictionary for RMS of Coins, Gems and Potions
	private Dictionary<string, RealMoneyItemDefinition> _sheet = Sheets.realCoinsItemSheet.realMoneyItemDefinitions;
	private RealMoneyShop.RMCalledFromLocation _loadfromlocation = RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP;
	private bool _openUpgradeShop = false;
	private bool _showTabs = true;
	private string _miniShopType = "coins";	
	private bool _closeShopOnSUCCESS = false;

    /// <summary>
    /// startOpeningShop sets this flag. While it is set, Update holds the slide until one frame has
    /// passed after fillShop, and on the stats tab until the hero list reports it has been
    /// refilled.
    /// </summary>
    private bool waitForSubPanels;
    /// <summary>
    /// fillShop resets this to false, so Update always waits at least one frame after rows are
    /// built.
    /// </summary>
    private bool framePassedAfterFilling;

    private Color buyButtonLabelColor;
    private Color buyButtonLabelEffectColor;

    private Color navbarButtonLabelColor;

    private GameObject navBarBackButton;

    //Guide book 
    private int clikedTabBeforeGuideBookReload;
    private string clickedEnemyBeforeReload = string.Empty;
    private string clickedFloorBeforeReload = string.Empty;
    private string clickedPowerBeforeReload = string.Empty;
	/// <summary>
	/// When leaving for the real-money store, hideShopContents only hides the rows instead of
	/// destroying them. On return, startOpeningShop shows them again and refreshes them in place.
	/// </summary>
	private bool visitingRealMoneyStore = false;
	private bool returningFromRealMoneyStore = false;

    /// <summary>
    /// The tutorial Cave purchase sets this to false. softPurchase then skips the floor achievement
    /// event once and sets it back to true.
    /// </summary>
    private bool towerUpgradForAchivements = true;

    /// <summary>
    /// switchTabTo uses this sheet whenever the real-money store was not opened from the map plus
    /// button. onBuyTapHandler sets it to the coins sheet before redirecting.
    /// </summary>
    public Dictionary<string ,RealMoneyItemDefinition> lastSheetLoaded = Sheets.realCoinsItemSheetClone;

    [HideInInspector]
    public Vector3 topPrincessPositionMapTutorial;
    [HideInInspector]
    public Transform topPrincessBottomAnchor;
    [HideInInspector]
    public Transform topPrincessTopAnchor;


    //GuideBook
    [HideInInspector]
    private UIButton currentGuideBookButtonInMatrix;

    /// <summary>
    /// The floors tab sprite depth, read in Start. A selected tab is raised 6 above it, and its
    /// icon, label, close background and arrow stack at +1 to +4 above that.
    /// </summary>
    private int defaultButtonDepth;

    /// <summary>
    /// Captured when the shop opens from the battle screen, and cleared on the way back. While it
    /// is set, the stats tab fills and lock-checks rows for this hero instead of the hero list's
    /// selection.
    /// </summary>
    private HeroItemDefinition selectedHeroDefFromBS = null;

    /// <summary>
    /// Returns true only while the panel is sliding in, that is, from startOpeningShop until Update
    /// reaches openPosition.
    /// </summary>
    public bool GetOpeningFlag()
    {
        return this.opening;
    }

	/// <summary>
	/// Replaces any inspector value of bubbleMap with the princess bubble found on the map tutorial
	/// panel.
	/// </summary>
	private void Awake() {
		bubbleMap = HQ.center.uiManager.mapTutorialPanel.princessBubble.GetComponent<PrincessBubbleMap>();
	}

	// Use this for initialization
	void Start() {
        // Start must run in this order. The sprite names and heights have to be memorized before
        // any toggleTabButton call, because toggleTabButton appends suffixes and offsets to them.
        // The scroll bounds need uiScroll and templateItemWidget set first. lockOrUnlockShopTabs
        // needs tabButtons filled.
        confirmPanel = transform.Find("ConfirmPanel").gameObject;
        confirmPanel.SetActive(false);

        guideBookPage.SetActive(false);

        currentGuideBookButtonInMatrix = null;

        navBarBackButton = HQ.center.uiManager.navBarBack.transform.FindChild("BackArrow").gameObject;
        rmShopPage.SetActive(false);

        uiScroll = scrollView.GetComponent<UIScrollView>();   

        UISprite itemShopBgYellowSprite = backgroundPanel.transform.Find("ItemShopBgYellow").GetComponent<UISprite>();

        // All five tabs share onTapHandler, which tells them apart by the clicked object. Only the
        // three item tabs get an alert badge check.
        UIEventListener.Get(statsButton).onClick += this.onTapHandler;
        checkTabAlerts(statsButton, Alert.Kind.STATS);
        UIEventListener.Get(floorsButton).onClick += this.onTapHandler;
        checkTabAlerts(floorsButton, Alert.Kind.FLOOR);
        UIEventListener.Get(powersButton).onClick += this.onTapHandler;
        checkTabAlerts(powersButton, Alert.Kind.POWER);
        UIEventListener.Get(guideBookButton).onClick += this.onTapHandler;
        UIEventListener.Get(rmStoreButton).onClick += this.onTapHandler;

         //get init positions and sprites and save them

        tabButtonSpriteNames.Clear();
        // The lists are cleared before memorizing so that indexes 0 to 4 line up with the
        // tabButtons order built below.
        tabButtonBgSpriteNames.Clear();
        tabButtonYs.Clear();

        memorizeButtonData(floorsButton);
        memorizeButtonData(powersButton);
        memorizeButtonData(statsButton);
        memorizeButtonData(guideBookButton);
        memorizeButtonData(rmStoreButton);

        this.defaultButtonDepth = floorsButton.GetComponent<UISprite>().depth;  
        UILabel floorLabel = floorsButton.transform.FindChild("Label").GetComponent<UILabel>();
        navbarButtonLabelColor = floorLabel.color;

        // This runs before tabButtons is filled. That is safe because it passes each button
        // directly, but it still needs the memorized names from the step above.
        toggleAllTabsButtonToOff();

        this.heroList = this.heroPanel.transform.Find("ScrollViewHeroes").GetComponent<HeroList>();
		this.heroDescLabel = this.heroDescLabel.GetComponent<UILabel>();
		this.heroNameLabel = this.heroNameLabel.GetComponent<UILabel>();
        tabButtons.Clear();
        tabButtons.Add(floorsButton);
        tabButtons.Add(powersButton);
        tabButtons.Add(statsButton);
        tabButtons.Add(guideBookButton);
        tabButtons.Add(rmStoreButton);

		// Only the template row is subscribed here. fillShop subscribes each clone, and clearShop
		// unsubscribes and destroys the clones.
		UIEventListener.Get(this.templateItem.transform.FindChild("BuyButton").gameObject).onClick += this.onBuyTapHandler;
		UIEventListener.Get(this.templateItem.transform.FindChild("DescButton").gameObject).onClick += this.onDescTapHandler;
		this.templateItemWidget = this.templateItem.GetComponent<UIWidget>();
		
		// The height is measured relative to the row's parent (the scroll view), which gives the
		// same units as the rows' localPosition.y used for layout.
		Bounds templateItemBounds = templateItemWidget.CalculateBounds(templateItemWidget.parent.transform);
		this.templateItemHeight = templateItemBounds.size.y;

		UILabel upgradeRushLabel = this.templateItem.transform.Find("BuyButton").Find("UpgradeBar").Find("RushLabel").gameObject.GetComponent<UILabel>();
        this.rushButtonLabelColor = upgradeRushLabel.color;

        // The buy label's normal colors are stored so FillButtonData can restore them after it
        // grays out a locked row.
        UILabel buyButtonLabel = this.templateItem.transform.Find("BuyButton").Find("Label").GetComponent<UILabel>();

        buyButtonLabelColor = buyButtonLabel.color;
        buyButtonLabelEffectColor = buyButtonLabel.effectColor;

		//calculate all scroll view positions
        if (!this.scrollViewInitialized)
        {
            this.calculateInitialScrollViewBounds();
            this.scrollViewInitialized = true;
        }

        this.alertArrowUpGUI = this.alertArrowUp.GetComponent<ItemShopAlertArrow>();
        this.alertArrowDownGUI = this.alertArrowDown.GetComponent<ItemShopAlertArrow>();
        this.openPositionWidget = this.locatorOpenPosition.GetComponent<UIWidget>();
        this.closedPositionWidget = this.locatorClosedPosition.GetComponent<UIWidget>();

        itemShopBgYellowSprite.topAnchor.target = null; //uiAnchor uses target's corners for each anchoring point, on start of shop opened there would be target offset

        // The offset keeps the panel's distance to the locators. openPosition.y works out to the
        // panel's current y, because the open locator's y cancels out. closedPosition is the
        // closed locator's y plus the same offset. For example, with the panel at 1.2 and the open
        // locator at 1.0, the offset is 0.2; a closed locator at -1.0 gives a closed y of -0.8.
        float yOffset = ((transform.position.y) - this.openPositionWidget.transform.position.y);
        this.openPosition = new Vector3(transform.position.x, this.openPositionWidget.transform.position.y + yOffset, transform.position.z);
		this.closedPosition = new Vector3(transform.position.x, this.closedPositionWidget.transform.position.y + yOffset, transform.position.z);
		
        this.transform.position = this.closedPosition;
		
        // Example: open at 1.2 and closed at -0.8 gives 2.0 / 10 = 0.2 per frame. Update adds this
        // while opening and subtracts it while closing, which assumes the open position is above
        // the closed one.
        this.yDistance = (openPosition.y - closedPosition.y)/this.numOpeningFrames; //move using position, and animate difference to next position

        // The background stays hidden until showShopContents runs during startOpeningShop.
        this.backgroundPanel.SetActive(false);


		Camera camera = HQ.center.uiManager.uiCamera.GetComponent<Camera>();

        // The default and castle floors are levelled before the tab lock styling is applied.
        this.unlockDefaultFloors();
        lockOrUnlockShopTabs();
    }

    /// <summary>
    /// The indexes passed here must match the memorizeButtonData order, because toggleTabButton
    /// looks up base sprite names and resting heights by index.
    /// </summary>
    public void toggleAllTabsButtonToOff() {
        toggleTabButton(0, floorsButton, false);
        toggleTabButton(1, powersButton, false);
        toggleTabButton(2, statsButton, false);
        toggleTabButton(3, guideBookButton, false);
        toggleTabButton(4, rmStoreButton, false);
    }

    /// <summary>
    /// Stores the icon sprite, background sprite and resting local y of one tab. toggleTabButton
    /// builds selected and unselected looks from these, and lockOrUnlockShopTabs builds the "_off"
    /// look.
    /// </summary>
    private void memorizeButtonData(GameObject button) {
        UISprite sprite = button.transform.FindChild("IconSprite").GetComponent<UISprite>();
        UISprite backgroundSprite = button.transform.GetComponent<UISprite>();
        tabButtonSpriteNames.Add(sprite.spriteName);
        tabButtonBgSpriteNames.Add(backgroundSprite.spriteName);
        tabButtonYs.Add(button.transform.localPosition.y);
    }

    /// <summary>
    /// The shop is locked while the zeppelin is at the base or at islands 2, 3 or 5. It is also
    /// locked at island 4 while the upgrade tutorial island has never been conquered by the player.
    /// Every other location unlocks it.
    /// </summary>
    public bool isShopUnlocked() {
        bool unlocked = true;
        Location baseIsland = HQ.center.uiManager.mapScript.upgradeTutorialIslandLoc;
        if (HQ.center.playerState.zeppelinIslandName == "playerBase" || 
            HQ.center.playerState.zeppelinIslandName == "Island_2" || 
            HQ.center.playerState.zeppelinIslandName == "Island_3" ||
            HQ.center.playerState.zeppelinIslandName == "Island_5" ||
            (HQ.center.playerState.zeppelinIslandName == "Island_4" && HQ.strategy.worldState.neverConqueredByPlayer(baseIsland))
        ) {
                unlocked = false;
        }

        return unlocked;
    }

    /// <summary>
    /// Only the first three tabs (floors, powers, stats) get the locked look: an "_off" icon, the
    /// Lock child and a gray label. When unlocked, the UI manager is told the shop is accessible;
    /// when locked, nothing is revoked.
    /// </summary>
    public void lockOrUnlockShopTabs() {
        bool unlocked = isShopUnlocked();
        if (unlocked) {
            HQ.center.uiManager.makeShopAccessible();
        }

        for (int i = 0; i < 3; i++) {
            UISprite sprite = tabButtons[i].transform.FindChild("IconSprite").gameObject.GetComponent<UISprite>();
            UILabel label = tabButtons[i].transform.FindChild("Label").gameObject.GetComponent<UILabel>();
            string suffix = unlocked ? string.Empty : "_off";
            sprite.spriteName = tabButtonSpriteNames[i] + suffix;
            tabButtons[i].transform.FindChild("Lock").gameObject.SetActive(!unlocked);
            if (!unlocked) {
                // Gray doubles as a marker. toggleTabButton leaves gray labels alone, so a locked
                // tab keeps its gray label even when selected.
                label.color = Color.gray;
            }
            else {
                label.color = navbarButtonLabelColor;
            }
        }

    }

    /// <summary>
    /// Ensures the default tutorial floor and the Castle floor are owned. Any state of those kinds
    /// still at level 0 is raised once to level 1. Because levels above 0 are skipped, repeated
    /// Start calls do not level them again.
    /// </summary>
    private void unlockDefaultFloors() {
        foreach (KeyValuePair<int, ShopItemState> kvp in HQ.center.mapState.floorItemStates)
        {
            ShopItemState itemState = kvp.Value;
            if (itemState.definition.kind == (int)TutorialFloor.defaultFloor && itemState.currentLevel == 0) {
                itemState.LevelUp();
            }
            if (itemState.definition.kind == (int)Floor.Kind.Castle && itemState.currentLevel == 0)
            {
                itemState.LevelUp();
            }
        }
    }

    /*
     * unsubscribe for events
     */
    private void Destroy() {
        Transform childrenRoot = this.scrollView.transform;
        int itemCount = childrenRoot.childCount; //the first child is the template item

        bool descOpen = false;
        float lastItemButtonY = this.templateItem.transform.localPosition.y;
        for(int i = 0;i < itemCount;i++){
            GameObject itemButton = childrenRoot.GetChild(i).gameObject;
            ItemShopButtonGUI itemGUI = itemButton.GetComponent<ItemShopButtonGUI>();
            if(itemGUI == null) continue;
            UIEventListener.Get(itemGUI.transform.FindChild("BuyButton").gameObject).onClick -= this.onBuyTapHandler;
            UIEventListener.Get(itemGUI.transform.FindChild("DescButton").gameObject).onClick -= this.onDescTapHandler;
        }
    }

    /// <summary>
    /// Computes the scroll area bounds in camera space, and stores the anchors that switchTabTo
    /// restores for each tab. The short bounds are the panel as laid out in the scene. The full
    /// bounds take the parchment and shift both edges by the gap between the parchment bottom and
    /// the panel bottom. For example, parchment -1.0 to 1.0 with panel bottom -0.8 gives a gap of
    /// -0.2 and full bounds of -1.2 to 1.2.
    /// </summary>
    private void calculateInitialScrollViewBounds() {
        UIPanel uiPanel = this.scrollView.GetComponent<UIPanel>();
        Bounds uiPanelBounds = NGUIMath.CalculateRelativeWidgetBounds(HQ.center.uiManager.uiCamera.transform, uiPanel.transform);
        Bounds parchmentShortBounds = NGUIMath.CalculateRelativeWidgetBounds(HQ.center.uiManager.uiCamera.transform, this.transform);
        // BottomHolder stays inactive after this. clearShop and onDescTapHandler skip it anyway,
        // since it has no BuyButton or ItemShopButtonGUI.
        this.uiScroll.transform.Find("BottomHolder").gameObject.SetActive(false); //the bottom holder confuses the calculation
        
        //remember initial uiPanel's top and bottom anchors, they are widely used for uiPanel (scrollView) bounds calculations
        this.scrollViewShortTopAnchorValue = uiPanel.topAnchor.relative;
        this.scrollViewFullBottomAnchorValue = uiPanel.bottomAnchor.relative;

        // The template row's initial top anchor value is stored here for later use.
        this.itemTopAnchorInitValue = this.templateItemWidget.topAnchor.relative;

        this.scrollViewBoundsShort = uiPanelBounds; //uiPanel is the sub-badge which has gray background
        this.scrollViewBoundsFull = uiPanelBounds;

        
		float scrollViewFullMaxYOffsetRelativeToScreen = parchmentShortBounds.min.y - uiPanelBounds.min.y;

        Vector3 scrollViewFullMin = new Vector3(this.scrollViewBoundsFull.min.x, parchmentShortBounds.min.y + scrollViewFullMaxYOffsetRelativeToScreen, this.scrollViewBoundsFull.min.z); //calculate full height of the scrollView
        Vector3 scrollViewFullMax = new Vector3(this.scrollViewBoundsFull.max.x, parchmentShortBounds.max.y - scrollViewFullMaxYOffsetRelativeToScreen, this.scrollViewBoundsFull.max.z);

		this.scrollViewBoundsFull.SetMinMax(scrollViewFullMin, scrollViewFullMax);

        // The scroll view starts with the full bounds. switchTabTo switches to the short bounds
        // only for the stats tab.
        this.currentScrollViewBounds = this.scrollViewBoundsFull;
    }

    /// <summary>
    /// Swaps the back handling. The nav bar back arrow and the device back button both go to the
    /// battle-screen return path instead of the UI manager's handler, and
    /// backToBSFromShopForAndoridBack reverses the swap. openedFromBattleScreen is set before
    /// startOpeningShop, so the cover panel is skipped and LateUpdate switches to the stats tab.
    /// </summary>
    public void openShopFromBattleScreen() {
		this.openedFromBattleScreen = true;
        UIEventListener.Get(this.navBarBackButton).onClick += this.backToBSFromShop;
        EventManager.manager.onBackButtonClick -= HQ.center.uiManager.onBackClickHandler;
        EventManager.manager.onBackButtonClick += this.backToBSFromShopForAndoridBack;

        // The battle screen's selected hero is captured now. The stats tab fills its rows for this
        // hero rather than for the shop's own hero list selection.
        selectedHeroDefFromBS = HQ.center.uiManager.battleScreen.GetComponent<BattleScreenGUI>().scrollViewHeroes.GetComponent<HeroList>().selectedHeroDef;

		HQ.center.uiManager.navBar.SetActive(true);
		HQ.center.uiManager.navBarBack.SetActive(true);
		HQ.center.uiManager.showMap(true);
		HQ.center.uiManager.skyPanel.SetActive(true);
        this.startOpeningShop();
	}

    public void backToBSFromShop(GameObject buttonClicked) {
        // The nav bar click and the device back key share one return path; this wrapper only drops
        // the clicked-object argument.
        this.backToBSFromShopForAndoridBack();
    }

    /// <summary>
    /// Undoes every subscription made in openShopFromBattleScreen, shows the battle screen again
    /// and closes the panel in a single frame. The flag and captured hero are cleared right away,
    /// while the actual close finishes in a later Update.
    /// </summary>
    public void backToBSFromShopForAndoridBack() {
        HQ.center.uiManager.openBSAfterReturnFromShop();
        UIEventListener.Get(this.navBarBackButton).onClick -= this.backToBSFromShop;
        EventManager.manager.onBackButtonClick += HQ.center.uiManager.onBackClickHandler;
        EventManager.manager.onBackButtonClick -= this.backToBSFromShopForAndoridBack;
        HQ.center.uiManager.battleScreen.SetActive(true);
        HQ.center.uiManager.navBar.SetActive(false);
        HQ.center.uiManager.navBarBack.SetActive(false);
        this.startClosinShopWithoutSlide();
        this.openedFromBattleScreen = false;
        this.selectedHeroDefFromBS = null;
    }

	/// <summary>
	/// The return flag makes startOpeningShop show and refresh the kept rows, makes Update wait one
	/// frame before sliding, and makes finalizeShopOpening skip re-switching tabs.
	/// </summary>
	public void openShopFromRealMoneyStore() {
		this.returningFromRealMoneyStore = true;
		this.startOpeningShop();
	}
    
    /// <summary>
    /// Picks the starting tab. A sliding open shows floors. An instant open shows stats when
    /// nothing was just unlocked or a hero was; floors for a floor; powers for a power or dragon.
    /// Any other unlock kind leaves the current tab unchanged.
    /// </summary>
    public void openShopAutomaticallyOnLevelEntrance(bool slide) {
        this.openingWithoutASlide = !slide;
        this.closingWithoutASlide = false;
        if (slide) {
            switchTabTo(Alert.Kind.FLOOR); 
        }
        else if (HQ.center.justUnlockedItemData == null)
        {
            switchTabTo(Alert.Kind.STATS);
        }
        else
        {
            switch (HQ.center.justUnlockedItemData.kind)
            {
                case UnlockedItemData.Kind.HERO:
                    switchTabTo(Alert.Kind.STATS);
                    break;
                case UnlockedItemData.Kind.FLOOR:
                    switchTabTo(Alert.Kind.FLOOR);
                    break;
                case UnlockedItemData.Kind.POWER:
                case UnlockedItemData.Kind.DRAGON:
                    switchTabTo(Alert.Kind.POWER);
                    break;

            }
        }
        
        this.startOpeningShop();        
    }

    public void openGuideBookFromPreBattleOnEnemy(UIButton buttonClicked) {
        // The guide book is reached through the UI manager's shop rather than this instance. The
        // clicked enemy button is kept, so the guide book opens on that entry.
        GuideBook guideBook = HQ.center.uiManager.itemShop.GetComponent<ItemShopGUI>().guideBookInStore.GetComponent<GuideBook>();

        guideBook.openedFrom = GuideBook.GuideBookOpenedFrom.FROM_PRE_BATTLE_ON_ENEMY;
        openGuideBookFromPreBattle(buttonClicked);
    }

    public void openGuideBookFromPreBattleOnBottom() {
        // The bottom entry passes no button, so the guide book opens on its general view instead
        // of a specific entry.
        GuideBook guideBook = HQ.center.uiManager.itemShop.GetComponent<ItemShopGUI>().guideBookInStore.GetComponent<GuideBook>();
        guideBook.openedFrom = GuideBook.GuideBookOpenedFrom.FROM_PRE_BATTLE_BOTTOM;
        openGuideBookFromPreBattle(null);
    }

    /// <summary>
    /// switchTabTo reads the stored button and the guide book's openedFrom value. It uses them to
    /// choose the page to show and the nav-bar back handler to hook.
    /// </summary>
    private void openGuideBookFromPreBattle(UIButton button) {
        currentGuideBookButtonInMatrix = button;

        HQ.center.uiManager.cornerElements.SetActive(true);
        HQ.center.uiManager.prePreBattlePopup.gameObject.SetActive(false);

        switchTabTo(Alert.Kind.GUIDE_BOOK);
    }

    /// <summary>
    /// Blocked while the floor-selection tutorial arrow is showing. Otherwise it swaps the battle
    /// screen for the map layers and this shop. The FROM_BS_BOTTOM origin makes switchTabTo open
    /// without a slide and hook backToBSFromGuideBook to the back arrow.
    /// </summary>
    public void openGuideBookFromBS() {
        UIManager uiManager = HQ.center.uiManager;

        if (uiManager.battleScreen.GetComponent<BattleScreenGUI>().floorSelectionTutorialArrow.activeSelf && !HQ.center.tutorialState.floorSelectionTutorialDone) {
            PrincessBubbleMap.Show("Leave book for now and just follow the instructions!", false, -1);
            return;
        }
      
        uiManager.battleScreen.SetActive(false);        
        uiManager.skyPanel.SetActive(true);
        uiManager.showMap(true);
        uiManager.itemShop.SetActive(true);
        uiManager.cornerElements.SetActive(true); 

        GuideBook guideBook = HQ.center.uiManager.itemShop.GetComponent<ItemShopGUI>().guideBookInStore.GetComponent<GuideBook>();
        guideBook.openedFrom = GuideBook.GuideBookOpenedFrom.FROM_BS_BOTTOM;
        
        currentGuideBookButtonInMatrix = null;
        switchTabTo(Alert.Kind.GUIDE_BOOK);
    }

    /// <summary>
    /// Unhooks itself, so each guide-book visit from the battle screen adds and removes exactly one
    /// handler. The shop then closes in a single frame.
    /// </summary>
    private void backToBSFromGuideBook(GameObject buttonClicked) {
        this.openingWithoutASlide = false;
        HQ.center.uiManager.battleScreen.SetActive(true);
        HQ.center.uiManager.navBar.SetActive(false);

        UIEventListener.Get(this.navBarBackButton).onClick -= this.backToBSFromGuideBook;
        HQ.center.uiManager.navBarBack.SetActive(false);
        this.startClosinShopWithoutSlide();
    }

    /// <summary>
    /// Restores the pre-battle popup and rebuilds its lists before closing. Setting itemListsFilled
    /// records that this refill has already been done.
    /// </summary>
    private void backToPreBattleFromGuideBook(GameObject buttonClicked) {
        this.openingWithoutASlide = false;
        HQ.center.uiManager.prePreBattlePopup.gameObject.SetActive(true);
        HQ.center.uiManager.prePreBattlePopup.fillGUI();
        HQ.center.uiManager.prePreBattlePopup.fillEnemyDefList();
        HQ.center.uiManager.prePreBattlePopup.itemListsFilled = true;
        HQ.center.uiManager.navBar.SetActive(false);
        UIEventListener.Get(this.navBarBackButton).onClick -= this.backToPreBattleFromGuideBook;
        HQ.center.uiManager.navBarBack.SetActive(false);
        this.startClosinShopWithoutSlide();
    }

	/// <summary>
	/// Starts the slide-in: it sets the flags that Update acts on and shows the background. The
	/// cover panel blocks taps on the map below, except when the shop came from the battle screen.
	/// The UI manager's close handler is subscribed to the back button on every call.
	/// </summary>
	public void startOpeningShop() {
		if (!openedFromBattleScreen) {
			this.slidingCoverPanel.SetActive(true); //this cover panel obstructs clicks on underlying map
		}
		// finalizeShopOpening stores the current RealMoneyShop.realMoneyShop here, and each reopen
		// destroys it before it is picked up again.
		if(this.rmShopInStore != null){
			Destroy(this.rmShopInStore);
			this.rmShopInStore = null;
		}

		// The rows were hidden rather than destroyed when leaving for the store. They are shown
		// again and redrawn with current currency and levels.
		if (this.returningFromRealMoneyStore == true) {	
			this.visitingRealMoneyStore = false;	
			this.scrollView.SetActive(true);
			HQ.center.uiManager.itemShopGUI.RefreshItems();
			this.framePassedBeforeOpeningFromRealMoneyShop = false;
		}
     
        EventManager.manager.onBackButtonClick += HQ.center.uiManager.onShopCloseClickHandler;
        this.opening = true;
		this.closed = false;
		
		// Update will not start moving the panel until the rows are ready (see waitForSubPanels).
		this.waitForSubPanels = true;

        if (this.openedFromBattleScreen) {
            this.switchingTabDueToOpeningFromBattleScreen = true;
        }

        if(this.continueToMapButton != null) this.continueToMapButton.SetActive(true);
		
        HQ.center.uiManager.surpressZeppelinLocator = true;
        this.showShopContents();

        GuideBookBottom.manager.EnableUnlockedElementsInAllMatrix();
        
    }

    /// <summary>
    /// Update calls this once the panel reaches openPosition. After a normal open on an item tab,
    /// it switches to the same tab again to rebuild the rows. The first time the unlocked shop
    /// opens, it starts the upgrade tutorial and disables row dragging; the tutorial Cave purchase
    /// re-enables dragging later.
    /// </summary>
    public void finalizeShopOpening() {
		if (this.openedFromBattleScreen) {
			this.openedFromBattleScreen = false;
		}
		this.framePassedBeforeOpeningFromRealMoneyShop = false;
		if (returningFromRealMoneyStore)
			this.returningFromRealMoneyStore = false;
		else if(this.tabAlertKind == Alert.Kind.FLOOR || this.tabAlertKind == Alert.Kind.POWER || this.tabAlertKind == Alert.Kind.STATS){
			this.switchToLastTab();
		}
        if (isShopUnlocked()) {
            if (!HQ.center.tutorialState.shopUpgradeTutorialDone && !HQ.center.tutorialState.shopUpgradeTutorialStarted) {
                HQ.center.tutorialState.shopUpgradeTutorialStarted = true;
                PrincessBubbleMap.Show("You won't stand a chance if you don't upgrade!", false);
                HQ.center.uiManager.mapTutorialPanel.shopUpgradeTutorialArrow.SetActive(true);
                enableScrolling(false);
            }
            if (HQ.center.tutorialState.mageUnlockOpenShopStarted && !HQ.center.tutorialState.mageUnlockOpenShopDone) {
                HQ.center.tutorialState.mageUnlockOpenShopDone = true;
                HQ.center.tutorialState.mageUnlockSelectStarted = true;
                // The mage tutorial moves from "open the shop" to "select the wizard" here, only
                // once, guarded by its Done flag.
                startMageSelectTutorial();
            }
        }

        if (rmShopInStore == null) {
            rmShopInStore = RealMoneyShop.realMoneyShop;
        }

        // The cover panel stays up for a few more frames after opening before it is removed.
        StartCoroutine(WaitForFrame());
    }

    /// <summary>
    /// Waits five end-of-frame points, then removes the cover panel, giving the rows time to settle
    /// before taps reach them.
    /// </summary>
    private IEnumerator WaitForFrame() {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        this.slidingCoverPanel.SetActive(false);
    }

    /// <summary>
    /// The flag makes Update snap to closedPosition on the next frame instead of sliding.
    /// </summary>
    public void startClosinShopWithoutSlide() {
        this.closingWithoutASlide = true;
        this.startClosingShop(false);
    }

	/// <summary>
	/// Only raises the cover and the closing flag; Update does the rest. If called while still
	/// opening, Update finishes the opening first, because it checks opening before closing.
	/// goingToRMStore decides whether hideShopContents keeps or destroys the rows.
	/// </summary>
	public void startClosingShop(bool goingToRMStore) {
		this.slidingCoverPanel.SetActive(true);
		this.visitingRealMoneyStore = goingToRMStore;

        this.closing = true;
    }

    /// <summary>
    /// Update calls this once the panel reaches closedPosition. It resets the tabs, hides or clears
    /// the rows, destroys an open real-money shop and rebuilds the guide book matrices. It then
    /// removes the cover and the zeppelin locator suppression.
    /// </summary>
    public void finalizeShopClosing() {
		lockOrUnlockShopTabs();
        this.hideShopContents();        
        if (this.openedFromBattleScreen) {
            this.gameObject.SetActive(false);            
			this.openedFromBattleScreen = false;
        }
        else {
            if(this.continueToMapButton != null) this.continueToMapButton.SetActive(false);
			HQ.center.uiManager.googlePlayStore.SetActive(true);
        }
		// A real-money shop that is still open is destroyed together with its game object.
		if (RealMoneyShopGUI.realShopIsOpen == true) {
			Destroy(RealMoneyShop.realMoneyShop.gameObject);
		}
        clikedTabBeforeGuideBookReload = GuideBookBottom.manager.typeElementsInMatrix;
        clickedEnemyBeforeReload = GuideBookBottom.currentClassNameEnemies;
        clickedFloorBeforeReload = GuideBookBottom.currentClassNameFloors;
        clickedPowerBeforeReload = GuideBookBottom.currentClassNamePowers;
        GuideBookBottom.manager.ReloadAllElementsInEachMatrix();  // When ItemSHop is Closed We Destroy all cells
        GuideBookBottom.manager.typeElementsInMatrix = clikedTabBeforeGuideBookReload;
        GuideBookBottom.currentClassNameEnemies = clickedEnemyBeforeReload;
        GuideBookBottom.currentClassNameFloors = clickedFloorBeforeReload;
        GuideBookBottom.currentClassNamePowers = clickedPowerBeforeReload;
       
        this.guideBookInStore.GetComponent<GuideBook>().openedFrom = GuideBook.GuideBookOpenedFrom.NONE;
        HQ.center.uiManager.surpressZeppelinLocator = false;
        this.slidingCoverPanel.SetActive(false);
	}

    /// <summary>
    /// True from Start until startOpeningShop, and again once closing finishes. It is false during
    /// both slides.
    /// </summary>
    public bool isClosed() {
        return closed;
    }

    /// <summary>
    /// True only from the end of the slide-in until the end of the slide-out. It is false while
    /// opening and stays true while closing.
    /// </summary>
    public bool isOpen() {
        return open;
    }

    /// <summary>
    /// Opening only needs the background shown; the rows are built by switchTabTo.
    /// </summary>
    public void showShopContents() {
        this.backgroundPanel.SetActive(true);
    }

    // Turns OFF everything when closing Shop
    public void hideShopContents() {
        this.toggleAllTabsButtonToOff();
		lockOrUnlockShopTabs();
		this.backgroundPanel.SetActive(false);
		if(this.visitingRealMoneyStore) {
			this.scrollView.SetActive(false);
            this.currentGuideBookButtonInMatrix = null;
		}
		else {
			this.clearShop();
            this.currentGuideBookButtonInMatrix = null;
		}
        HQ.center.uiManager.refreshAllAlerts();
    }

    private void startMageSelectTutorial() {
        PrincessBubbleMap.Show("Tap on the Wizard to select him!", false);
        HQ.center.uiManager.mapTutorialPanel.mageUnlockSelectFinger.SetActive(true);
    }

	/// <summary>
	/// Three phases run in order. First, the wait for the rows skips the frame right after fillShop
	/// and, on the stats tab, every frame until the hero list is refilled; returning here also
	/// stops the slide. Then comes one opening step, or else one closing step, never both in the
	/// same frame.
	/// </summary>
	private void Update() {
	    if (waitForSubPanels) {
            if(!framePassedAfterFilling) {
                this.framePassedAfterFilling = true;
                return;
            }
            if (tabAlertKind == Alert.Kind.STATS) {
                if (!this.heroList.listRefilled) {
                    return;
                }
                waitForSubPanels = false;
            }
            else {
                waitForSubPanels = false;
            }
         }
       
        if (opening) {
			// One extra frame is skipped when coming back from the real-money store, after the
			// rows have been shown again in startOpeningShop.
			if (returningFromRealMoneyStore && !framePassedBeforeOpeningFromRealMoneyShop) {
				framePassedBeforeOpeningFromRealMoneyShop = true;
				return;
			}
            Vector3 finalPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            if (openingWithoutASlide) {
                finalPosition.y = this.openPosition.y;
                openingWithoutASlide = false;
            }
            else {
                finalPosition.y += this.yDistance;
            }

            // Because of the >= test, the last step may overshoot; the panel is then clamped to
            // openPosition. finalizeShopOpening runs before that final assignment, while the panel
            // is still at its previous step position.
            if (finalPosition.y >= openPosition.y) {
                opening = false;
                open = true;
                finalizeShopOpening();
                transform.position = openPosition;                
            }
            else {
                transform.position = finalPosition;
            }
        }
        else if (closing) {
            Vector3 finalPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            if (closingWithoutASlide) {
                finalPosition.y = this.closedPosition.y;
                closingWithoutASlide = false;
            }
            else {
                finalPosition.y -= this.yDistance;
            }
            // Same as the opening check, mirrored. The flags are updated before
            // finalizeShopClosing, so isClosed is already true inside it.
            if (finalPosition.y <= closedPosition.y) {
                closing = false;
                open = false;
                closed = true;
                finalizeShopClosing();
                transform.position = closedPosition;
            }
            else {
                transform.position = finalPosition;
            }
        }
    }

    // UPDATE ends before start => first I set scroll view button data(labels etc.) and only after it I call for sub tab reload
    private void LateUpdate() {
        // Runs after every Update this frame, so the stats tab is built after the opening step has
        // run.
        if (this.switchingTabDueToOpeningFromBattleScreen) {
            this.switchTabTo(Alert.Kind.STATS);
            this.switchingTabDueToOpeningFromBattleScreen = false;
        }
    }

    /// <summary>
    /// Walks every scroll-view child that has a BuyButton and unlinks its item state, dropping seen
    /// alerts. The template row is reset and kept: collapsed, visible and its icon marked for
    /// refresh. Every other row is unsubscribed and destroyed. Object.Destroy takes effect at the
    /// end of the frame, so childCount stays valid during the loop.
    /// </summary>
    public void clearShop() {
        Transform childrenRoot = this.scrollView.transform;
        int itemCount = childrenRoot.childCount;
        for (int i = 0; i < itemCount; i++) {
            GameObject itemButton = childrenRoot.GetChild(i).gameObject;
			Transform buyButtonTransform = itemButton.transform.FindChild("BuyButton");
			if(buyButtonTransform == null) continue;
			Transform descButtonTransform = itemButton.transform.FindChild("DescButton");
            Transform upgradeBarTransform = buyButtonTransform.FindChild("UpgradeBar");
            ItemShopUpgradeBarGUI upgradeBarGUI = upgradeBarTransform.GetComponent<ItemShopUpgradeBarGUI>();
            if (upgradeBarGUI != null && upgradeBarGUI.itemState != null) {
                HQ.center.removeAlertIfSeen(upgradeBarGUI.itemState);
                upgradeBarGUI.itemState.itemButton = null;
            }
            
			if (itemButton == this.templateItem) {
				ItemShopButtonGUI itemGUI = itemButton.GetComponent<ItemShopButtonGUI>();
				itemGUI.outOfSight = false;
				itemGUI.descOpen = false;
                if (itemGUI.itemState != null) {  
                    itemGUI.itemState.shouldRefreshIcon = true;
                }                       
                buyButtonTransform.gameObject.SetActive(true);
                continue;
			}
			UIEventListener.Get(buyButtonTransform.gameObject).onClick -= this.onBuyTapHandler;
			UIEventListener.Get(descButtonTransform.gameObject).onClick -= this.onDescTapHandler;
			Destroy(itemButton);
        }

		// Tab badges are rechecked after the seen alerts above were removed.
		refreshAllTabAlerts();
        this.itemButtons.Clear();
    }

    /// <summary>
    /// Gates run in order. The shop-unlocking and wizard islands ignore taps until their tutorials
    /// start. The upgrade tutorial allows only the floors tab, and the wizard tutorial blocks every
    /// tab. A locked shop blocks the three item tabs. The guide book and store have further
    /// tutorial gates. Tapping the tab already shown while open closes the shop; any other tap
    /// switches tabs.
    /// </summary>
    public void onTapHandler(GameObject buttonClicked) {
        AudioController.Play("button");
        if (HQ.center.uiManager.mapScript.justConqueredShopUnlockingIsland() && !HQ.center.tutorialState.shopUpgradeTutorialStarted) {
            return;
        }
        if (HQ.center.uiManager.mapScript.justConqueredWizardUnlockIsland() && !HQ.center.tutorialState.mageUnlockOpenShopStarted) {
            return;
        }
        if (HQ.center.tutorialState.shopUpgradeTutorialStarted && !HQ.center.tutorialState.shopUpgradeTutorialDone) {
			// The back button stays disabled until the tutorial Cave purchase in onBuyTapHandler
			// turns it back on.
			BackButtonMenager.handleBackButton = false;

            if (buttonClicked != this.floorsButton) {
                PrincessBubbleMap.Show("You'll browse the shop later, now upgrade by pressing the marked button!", false);
                return;
            }
        }
        if (HQ.center.tutorialState.mageUnlockSelectStarted && !HQ.center.tutorialState.mageUnlockSelectDone) {
            PrincessBubbleMap.Show("Don't fool around, just tap the Wizard icon!", false);
            return;
        }
        if (!isShopUnlocked()) {
            if (buttonClicked == this.floorsButton || buttonClicked == this.powersButton || buttonClicked == this.statsButton) {
                PrincessBubbleMap.Show("Conquer island 5 to unlock this!", false, 3);
                return;
            }
        }
            
        Alert.Kind tabKind = Alert.Kind.NONE;
		if(buttonClicked == this.statsButton){
			tabKind = Alert.Kind.STATS;
		}
		else if (buttonClicked == this.floorsButton) {
			tabKind = Alert.Kind.FLOOR;
		}
		else if (buttonClicked == this.powersButton) {
			tabKind = Alert.Kind.POWER;
		}
		else if (buttonClicked == this.guideBookButton) {
			tabKind = Alert.Kind.GUIDE_BOOK;
		}
		else if (buttonClicked == this.rmStoreButton) {
			SendGAEvents.instanc.OpenRMStore("rm_store_button");
			tabKind = Alert.Kind.RM_STORE;
		}

        if (tabKind == Alert.Kind.GUIDE_BOOK) {
            if (HQ.center.uiManager.mapScript.betweenFirstAndSecondIsland()) {
                PrincessBubbleMap.Show("You'll read books later, let's first reclaim another island!", false, 4);
                return;
            }
            if (HQ.center.tutorialState.shopOpenTutorialStarted && !HQ.center.tutorialState.shopUpgradeTutorialDone) {
                PrincessBubbleMap.Show("Leave that book alone and follow my instructions! Tap where the finger is tapping!", false);
                return;
            }
            if (HQ.center.tutorialState.mageUnlockOpenShopStarted && !HQ.center.tutorialState.mageUnlockSelectDone) {
                PrincessBubbleMap.Show("Not that one! See that big finger tapping down there? THAT one!", false);
                return;
            }
        }
        else if (tabKind == Alert.Kind.RM_STORE) {
            if (PrincessBubbleMap.IsShown()) {
                PrincessBubbleMap.Hide();
            }
            if (HQ.center.uiManager.mapScript.betweenFirstAndSecondIsland()) {
                PrincessBubbleMap.Show("We'll shop later, let's first reclaim another island!", false, 4);
                return;
            }
        }
        // Tapping the current tab acts as a close, routed through the UI manager's close handler.
        if (this.open && tabKind == this.tabAlertKind) {
            HQ.center.uiManager.onShopCloseClickHandler();
        }
        else {
            switchTabTo(tabKind);
        }
    }    

	/// <summary>
	/// Call this before switchTabTo(RM_STORE): the values are only read when that tab is built. The
	/// static rmcalledfromlocation is also set here, and switchTabTo reads it to choose between the
	/// stored sheet and sub-tab and lastSheetLoaded with lastTabClict.
	/// </summary>
	public void SetRealMoneyStore(Dictionary<string, RealMoneyItemDefinition> sheet,
		RealMoneyShop.RMCalledFromLocation loadfromlocation,
		bool openUpgradeShop, bool showTabs = true, string miniShopType = "coins", bool closeShopOnSUCCESS = false) {
		_sheet = sheet;
		RealMoneyShop.rmcalledfromlocation = loadfromlocation;
		_loadfromlocation = loadfromlocation;
		_openUpgradeShop = openUpgradeShop;
		_showTabs = showTabs;
		_miniShopType = miniShopType;
	    _closeShopOnSUCCESS = closeShopOnSUCCESS;
				
	}

	/// <summary>
	/// Returns to the tab recorded by onBuyTapHandler before it redirected to the store. Between
	/// the first and second islands it only shows the bubble and stays put.
	/// </summary>
	public void switchToLastTabAfterPurchase() {
            if (PrincessBubbleMap.IsShown()) {
                PrincessBubbleMap.Hide();
            }
			if (HQ.center.uiManager.mapScript.betweenFirstAndSecondIsland()) {
				PrincessBubbleMap.Show("We'll shop later, let's first reclaim another island!", false, 4);
				return;
			}
			switchTabTo (this.tabToReturn);
	}

	public void switchToLastTab() {
		switchTabTo(this.tabAlertKind);		
	}

	/// <summary>
	/// onBuyTapHandler sets this when it redirects an unaffordable purchase to the store.
	/// </summary>
	Alert.Kind tabToReturn;

	/// <summary>
	/// The real-money store sub-tab used when the store was not opened from the map plus button.
	/// onBuyTapHandler resets it to 0.
	/// </summary>
	public int lastTabClict=0;

    /// <summary>
    /// Rebuilds the shop for one tab. Rows are cleared and the scroll panel is re-anchored only
    /// when the shop is unlocked. The page for the tab is filled and its label set. The tabs are
    /// restyled at the end, and the shop starts opening if it was closed and the battle screen is
    /// not showing. indexOfSubTab matters only when the store was opened from the map plus button.
    /// </summary>
    public void switchTabTo(Alert.Kind alertKind, int indexOfSubTab = 0) {
        UIScrollView scrollView = this.scrollView.GetComponent<UIScrollView>();
        UIPanel uiPanel = this.scrollView.GetComponent<UIPanel>();     
		if (this.isShopUnlocked()) {
            this.clearShop();
		}
        Alert.Kind lastAlertKind = this.tabAlertKind;
		// Any unlocked-hero alert is removed when leaving the stats tab.
		if (lastAlertKind == Alert.Kind.STATS) {
			this.heroList.removeUnlockedHeroAlertIfAny();
		}
        
		this.tabAlertKind = alertKind;
		if (this.isShopUnlocked()) {
			// The stats tab uses the short top so the hero panel above stays clear; every other
			// tab uses the full top. The anchors are applied, the panel updated and the scroll
			// reset immediately, so the rows filled below are laid out against the new area.
			uiPanel.topAnchor.relative = alertKind == Alert.Kind.STATS ? this.scrollViewShortTopAnchorValue : this.scrollViewFullTopAnchorValue;
			uiPanel.bottomAnchor.relative = this.scrollViewFullBottomAnchorValue;
			uiPanel.UpdateAnchors();
			uiPanel.Update();
			scrollView.ResetPosition();

			this.currentScrollViewBounds = alertKind == Alert.Kind.STATS ? this.scrollViewBoundsShort : this.scrollViewBoundsFull;

			// The template row's top is anchored to the scroll panel, so later clones inherit the
			// same anchor target.
			this.templateItemWidget.topAnchor.target = uiPanel.transform;
			this.templateItemWidget.topAnchor.absolute = uiPanel.topAnchor.absolute;
			this.templateItemWidget.UpdateAnchors();
			this.heroDescLabel.gameObject.SetActive(alertKind == Alert.Kind.STATS);
		}
		// subTabindex is the tabButtons index of the tab being shown. It drives the badge reset
		// and the selected styling at the end.
		int subTabindex = 0;
		int shopTabindex = 0;
		// For example, the redirect from onBuyTapHandler comes from SHOP, so it opens sub-tab
		// lastTabClict (0) with lastSheetLoaded. Only the map plus button uses indexOfSubTab and
		// keeps the sheet given to SetRealMoneyStore.
		if (RealMoneyShop.rmcalledfromlocation != RealMoneyShop.RMCalledFromLocation.MAP_PLUS_BUTTON) {
			shopTabindex = lastTabClict;
			_sheet = lastSheetLoaded;
		} else {
			shopTabindex = indexOfSubTab;
		}

		this.scrollView.SetActive(alertKind == Alert.Kind.FLOOR || alertKind == Alert.Kind.POWER || alertKind == Alert.Kind.STATS);
        
        string tabText = string.Empty;
        switch (alertKind) {
            case Alert.Kind.FLOOR:
				this.threeInOnePage.SetActive(true);
				this.guideBookPage.SetActive(false);
				this.rmShopPage.SetActive(false);
                this.heroPanel.SetActive(false);
                this.parchmentShort.SetActive(false);
                this.parchmentFull.SetActive(true); //in item shop there's no emboss
				List<ItemShopCardDef> floorCards = this.getShopItems(Sheets.sortedFloors, HQ.center.mapState.floorItemStates, Alert.Kind.FLOOR);
				this.fillShop(floorCards);
				subTabindex = 0;
				tabText = "FLOORS";
				break;
			case Alert.Kind.POWER:
				this.threeInOnePage.SetActive(true);
				this.guideBookPage.SetActive(false);
				this.rmShopPage.SetActive(false);
                this.heroPanel.SetActive(false);
                this.parchmentShort.SetActive(false);
                this.parchmentFull.SetActive(true); //in item shop there's no emboss
				List<ItemShopCardDef> powerCards = this.getShopItems(Sheets.sortedPowers, HQ.center.mapState.powerItemStates, Alert.Kind.POWER);
				this.fillShop(powerCards);
				subTabindex = 1;
				tabText = "POWERS";
				break;
            case Alert.Kind.STATS:
				this.threeInOnePage.SetActive(true);
				this.guideBookPage.SetActive(false);
				this.rmShopPage.SetActive(false);
				this.heroPanel.SetActive(true);
                this.parchmentShort.SetActive(true);
                this.parchmentFull.SetActive(false); //in item shop there's no emboss
				// If the player has no selected hero, the first unlocked one is selected before
				// its id is read below.
				if (HQ.center.playerState.selectedHero == string.Empty) {
					this.heroList.selectFirstUnlockedHero();
				}

				string heroId = string.Empty;
                // Coming from the battle screen, the captured hero is used, and listRefilled is
                // cleared. Update then holds the slide while it stays false.
                if (this.openedFromBattleScreen) {
                    heroId = this.selectedHeroDefFromBS.heroID;
                    this.heroList.listRefilled = false;
                }
                else {
                    heroId = this.heroList.selectedHeroDef.heroID;
                }

				List<ItemShopCardDef> heroCards = this.getStatsAndPowerItems(heroId);
				this.fillShop(heroCards);
				heroNameLabel.text = Sheets.mapSheet.heroDefs[heroId].name;
				heroDescLabel.text = Sheets.mapSheet.heroDefs[heroId].desc;
				subTabindex = 2;
				tabText = "HEROES";
                break;
			case Alert.Kind.GUIDE_BOOK:
				this.threeInOnePage.SetActive(false);
				this.guideBookPage.SetActive(true);
				this.rmShopPage.SetActive(false);
                GuideBook guideBook = this.guideBookInStore.GetComponent<GuideBook>();
                // From the battle screen or pre-battle, the guide book appears without a slide.
                // The nav bar back arrow then gets the matching return handler, and each handler
                // unhooks itself when used.
                if (guideBook.openedFrom == GuideBook.GuideBookOpenedFrom.FROM_BS_BOTTOM) {
                    this.openingWithoutASlide = true; 
                    HQ.center.uiManager.menuBottomMainTabs.SetActive(false);
                    HQ.center.uiManager.navBar.SetActive(true);
                    HQ.center.uiManager.navBarBack.SetActive(true);
                    UIEventListener.Get(this.navBarBackButton).onClick += this.backToBSFromGuideBook;
                }
                else if (guideBook.openedFrom == GuideBook.GuideBookOpenedFrom.FROM_PRE_BATTLE_BOTTOM || guideBook.openedFrom == GuideBook.GuideBookOpenedFrom.FROM_PRE_BATTLE_ON_ENEMY) {
                    this.openingWithoutASlide = true;                    
                    HQ.center.uiManager.menuBottomMainTabs.SetActive(false);
                    HQ.center.uiManager.navBar.SetActive(true);
                    HQ.center.uiManager.navBarBack.SetActive(true);
                    UIEventListener.Get(this.navBarBackButton).onClick += this.backToPreBattleFromGuideBook;
                }
                else {
                    HQ.center.uiManager.menuBottomMainTabs.SetActive(true);
                    HQ.center.uiManager.navBar.SetActive(true);
                }

                if (this.currentGuideBookButtonInMatrix != null) {
                    guideBook.ShowGuideBookBattleScreen(this.currentGuideBookButtonInMatrix);
                }
                else {
				    guideBook.ShowGuideBook();
                }
				subTabindex = 3;
                tabText = "GUIDE";
				break;
			case Alert.Kind.RM_STORE:
				this.threeInOnePage.SetActive(false);
				this.guideBookPage.SetActive(false);
				this.rmShopPage.SetActive(true);
				this.heroPanel.SetActive(false);
				this.parchmentShort.SetActive(false);
				this.parchmentFull.SetActive(false);
				// The values stored by SetRealMoneyStore are passed through, with _sheet possibly
				// replaced above by lastSheetLoaded.
				RealMoneyShop.LoadRealMoneyStore (this._sheet,this._loadfromlocation,
						this._openUpgradeShop,this._showTabs,this._miniShopType, _closeShopOnSUCCESS);
				RealMoneyShop.realMoneyShopGUI.switchToTab ((RealMoneyShopGUI.Tab)shopTabindex);
				subTabindex = 4;
                tabText = "SHOP";
				break;

        }
        this.tabLabel.text = tabText;

		refreshAllTabAlerts();
        
		if (subTabindex < 3) { //guide book and real money store tabs have no tab alert
			turnOffTabAlert(this.tabButtons[subTabindex]);
		}

        // The scroll position is reset again after the rows were filled, so the list starts at its
        // top.
        scrollView.ResetPosition();       

		// Switching tabs while the shop is closed opens it, unless the battle screen is showing.
		if (!this.open && !HQ.center.uiManager.battleScreen.activeSelf) {
			this.startOpeningShop();
		}
		// The lock styling runs before the selection styling, because toggleTabButton keeps "_off"
		// icons and gray labels as they are.
		lockOrUnlockShopTabs();
		for(int i = 0; i < this.tabButtons.Count; i++) {	
			this.toggleTabButton(i, this.tabButtons[i], i == subTabindex);
		}
     }

    /// <summary>
    /// Hides the red badge on one tab button.
    /// </summary>
    private void turnOffTabAlert(GameObject tabButton) {
        GameObject alertSprite = tabButton.transform.FindChild("AlertSprite").gameObject;
        alertSprite.SetActive(false);
    }

    /// <summary>
    /// Styles one tab. When selected, the icon gets "_on", the background "_lit", the label turns
    /// white, a back arrow shows and the tab is raised above the others in depth. It is also lifted
    /// by half the close background's height. For example, a resting y of 100 with a 20-unit close
    /// background gives a selected y of 110. A locked "_off" icon and a gray label are left
    /// unchanged.
    /// </summary>
    private void toggleTabButton(int index, GameObject button, bool selected) {
        UISprite sprite = button.transform.FindChild("IconSprite").GetComponent<UISprite>();
        UISprite backgroundSprite = button.transform.GetComponent<UISprite>();
        string suffix = selected ? "_on" : string.Empty;
		if (sprite.spriteName != tabButtonSpriteNames [index] + "_off") {
			sprite.spriteName = tabButtonSpriteNames[index] + suffix;
		}
        string bgSuffix = selected ? "_lit" : string.Empty;
        backgroundSprite.spriteName = tabButtonBgSpriteNames[index] + bgSuffix;
        GameObject iconObject = button.transform.FindChild("IconSprite").gameObject;
        iconObject.SetActive(true);

        Vector3 pos = button.transform.localPosition;        
        UISprite closeBg = button.transform.FindChild("CloseBg").GetComponent<UISprite>();
        UISprite backArrow = closeBg.transform.FindChild("BackArrow").GetComponent<UISprite>();
        Bounds closeBgBounds = closeBg.CalculateBounds(button.transform);
        pos.y = selected ? tabButtonYs[index] + closeBgBounds.extents.y * 1f : tabButtonYs[index];
        button.transform.localPosition = pos;
        UILabel label = button.transform.FindChild("Label").GetComponent<UILabel>();
        if (label.color != Color.gray) {
            label.color = selected ? Color.white : navbarButtonLabelColor;
        }
        // The scale is 1 either way. The icon's x-scale sign is copied so a mirrored tab keeps a
        // mirrored background.
        float bgScale = selected ? 1f  : 1.0f;
        float signX = Mathf.Sign(iconObject.transform.localScale.x);
        backgroundSprite.transform.localScale = new Vector3(signX*bgScale, bgScale, bgScale);
        backgroundSprite.depth = selected ? this.defaultButtonDepth + 6 : this.defaultButtonDepth;
        sprite.depth = backgroundSprite.depth + 1;
        label.depth = backgroundSprite.depth + 2;
        closeBg.depth = backgroundSprite.depth + 3;
        backArrow.depth = backgroundSprite.depth + 4;
        backArrow.gameObject.SetActive(selected);
        backgroundSprite.UpdateAnchors();
        closeBg.UpdateAnchors();
        label.UpdateAnchors();
        closeBg.UpdateAnchors();
        backArrow.UpdateAnchors();
    }

	/// <summary>
	/// Builds the stats tab list. The hero's default power card comes first, matched by kind
	/// against the power sheet, followed by the hero's stat items in sorted order. Each card pairs
	/// a definition with its current state; the dictionary lookups throw if the hero id is missing
	/// from the sheets.
	/// </summary>
	private List<ItemShopCardDef> getStatsAndPowerItems (string hero) {
		List<ItemShopCardDef> result = new List<ItemShopCardDef>();
		HeroDef heroDef = Sheets.mapSheet.heroDefs[hero];
		//add the default power item of the hero
        foreach (KeyValuePair<string, ShopItemDefinition> powerItem in Sheets.powerItemSheet.shopItemDefinitions) {
            ShopItemDefinition powerOrDragonItemDef = powerItem.Value;
			if (powerOrDragonItemDef.kind == (int)heroDef.defaultPowerKind) {//only default item for curernt hero
				ItemShopCardDef itemCard = new ItemShopCardDef();
				itemCard.itemDef = powerOrDragonItemDef;
				itemCard.itemState = HQ.center.mapState.powerItemStates[powerOrDragonItemDef.kind];
				result.Add(itemCard);  
			}


        }
		//add hero stats items
        foreach (KeyValuePair<int, ShopItemDefinition> itemDefKv in Sheets.heroStatsSheet.heroStatsDefs[hero].sortedItemDefs) {
            ShopItemDefinition heroStatDef = itemDefKv.Value;
			ItemShopCardDef itemCard = new ItemShopCardDef();
			itemCard.itemDef = heroStatDef;
			itemCard.itemState = HQ.center.mapState.heroStatsStates[hero].statStates[heroStatDef.kind];
			result.Add(itemCard);
		}


        return result;
    }

	/// <summary>
	/// Builds the floor or power tab list in sorted order. Any power-shop item that is some hero's
	/// default power is left out, because it appears on the stats tab instead. Floor items never
	/// match that test, so none are skipped.
	/// </summary>
	private List<ItemShopCardDef> getShopItems(SortedList<int, ShopItemDefinition> sortedItemDefs, Dictionary<int, ShopItemState> shopItemStates, Alert.Kind alertKind) {
		List<ItemShopCardDef> result = new List<ItemShopCardDef>();
        foreach (KeyValuePair<int, ShopItemDefinition> itemDefKv in sortedItemDefs) {
            ShopItemDefinition itemDef = itemDefKv.Value;
			bool isHeroDefaultPower = false;
            foreach (KeyValuePair<string, HeroDef> heros in Sheets.mapSheet.heroDefs) {
                HeroDef heroDef = heros.Value;
                if(itemDef.shopType == ShopItemSheetUtil.ShopType.POWER_SHOP && (int)heroDef.defaultPowerKind == itemDef.kind) {
					isHeroDefaultPower = true;
					break;
				}
			}
			if (!isHeroDefaultPower) {
				ItemShopCardDef itemCard = new ItemShopCardDef();
				itemCard.itemDef = itemDef;
				itemCard.itemState = shopItemStates [itemDef.kind];
				result.Add (itemCard);

			}
		}

        return result;
    }

	/// <summary>
	/// Rechecks the badges on the three item tabs and the hero list's badges. It returns early in
	/// the one case the existing comment describes.
	/// </summary>
	public void refreshAllTabAlerts() {
		if (HQ.center.uiManager && HQ.center.uiManager.itemShopGUI && HQ.center.uiManager.shopAccesible
			&& HQ.center.uiManager.itemShopGUI.tabSelectorDecoration != null
			&& !HQ.center.uiManager.itemShopGUI.tabSelectorDecoration.activeSelf) {
			//disable update for gameObject with animator and not active in hierarchy
			return;
		}
		checkTabAlerts(statsButton, Alert.Kind.STATS);
		checkTabAlerts(floorsButton, Alert.Kind.FLOOR);
		checkTabAlerts(powersButton, Alert.Kind.POWER);
		if (heroList != null) {
			heroList.refreshAllHeroAlerts();			
		}
	}
	
    /// <summary>
    /// A tab shows its badge when there is an alert of its kind. For the stats tab, a hero-unlocked
    /// alert or a default-power upgrade alert for any hero also counts. While the shop is locked,
    /// the badge is always hidden.
    /// </summary>
    private void checkTabAlerts(GameObject tabButton, Alert.Kind alertKind) {
		GameObject alertSprite = tabButton.transform.Find("AlertSprite").gameObject;
        
        if (!isShopUnlocked()) {
            alertSprite.SetActive(false);
			return;

        }
        bool alert = HQ.center.checkAlerts(alertKind, string.Empty) != null;
        if (alertKind == Alert.Kind.STATS) {
			foreach (KeyValuePair<string, HeroDef> h in Sheets.mapSheet.heroDefs) { //for each hero summon alert
                HeroDef hDef = h.Value;
                bool heroUnlock = HQ.center.checkAlerts(Alert.Kind.HERO_UNLOCKED, hDef.prefabName, hDef.prefabName) != null;
                alert = alert || heroUnlock;

                PowerSheet.Kind powerKind = hDef.defaultPowerKind;                
                // The power sheet is keyed by the enum member's name, so a kind missing from the
                // sheet makes this indexer throw.
                string powerItemName = Sheets.powerItemSheet.shopItemDefinitions[powerKind.ToString()].name;
                bool powerItemUpgr = HQ.center.checkAlerts(Alert.Kind.POWER, powerItemName, hDef.prefabName) != null;
                alert = alert || powerItemUpgr;
			}
        }
		alertSprite.SetActive(alert);
    }
    
    /// <summary>
    /// Lays out one row per card. Cards named "Standard Stone" and items whose first level needs
    /// player level -1 are skipped, and skipped cards do not advance the row number. The first kept
    /// card reuses the template. Each later row is cloned from the row before it and subscribed to
    /// the tap handlers. Rows sit one collapsed height apart: with the template at y 0 and a height
    /// of 50, they go to 0, -50, -100.
    /// </summary>
    public void fillShop(List<ItemShopCardDef> itemCards) {
        //use default kv as template for cloning
		GameObject refPrefab = this.templateItem;
		UISprite templateItemBg = this.templateItem.GetComponent<UISprite>();
		float yPosition = refPrefab.transform.localPosition.y;
        int cardNumber = 1;
        foreach(ItemShopCardDef itemCard in itemCards) {
            if(itemCard.itemDef.name == "Standard Stone") {
                continue;
            }
            ShopItemDefinition itemDef = itemCard.itemDef;
            if (itemDef.levels[0].playerLevelReq == -1) {
                continue;
            }

            ShopItemState itemState = itemCard.itemState;
            GameObject itemButton;
            if(cardNumber == 1) { //let the first row be from a template
                itemButton = this.templateItem;
            }
            else {
                itemButton = Instantiate(refPrefab, refPrefab.transform.position, refPrefab.transform.rotation) as GameObject;
			itemButton.transform.parent = refPrefab.transform.parent;
			itemButton.transform.localScale = refPrefab.transform.localScale;
                itemButton.name = "ItemButton" + cardNumber;
				UnityEngine.GameObject buyButtonGameObject = itemButton.transform.FindChild("BuyButton").gameObject;
				UnityEngine.GameObject descButtonGameObject = itemButton.transform.FindChild("DescButton").gameObject;

				UIEventListener.Get(buyButtonGameObject).onClick += this.onBuyTapHandler;
				UIEventListener.Get(descButtonGameObject).onClick += this.onDescTapHandler;
            }
            // The row's top and bottom anchor targets are cleared, so the localPosition set below
            // is not overridden by anchoring.
            UIWidget widget = itemButton.GetComponent<UIWidget>();
            widget.topAnchor.target = null;
            widget.bottomAnchor.target = null;
            widget.UpdateAnchors();

            //assign itemGui values
            GameObject upgradeBarGO = itemButton.transform.Find("BuyButton").Find("UpgradeBar").gameObject;
            upgradeBarGO.GetComponent<ItemShopUpgradeBarGUI>().Initialize(itemState);
            this.FillButtonData(itemButton, itemState);
            this.itemButtons.Add(itemButton);
            ItemShopButtonGUI itemGUI = itemButton.GetComponent<ItemShopButtonGUI>();
            itemGUI.yPosition = yPosition;
            Vector3 position = new Vector3(itemButton.transform.localPosition.x, yPosition, itemButton.transform.localPosition.z);
            itemButton.transform.localPosition = position;

            // Instantiate copies the previous row's component state. FillButtonData above has
            // already redrawn each row, so nothing stale shows.
            refPrefab = itemButton; //from now on use newly cloned card as a refference
            yPosition -= this.templateItemHeight; //but all the cards will be on fixed height distance
            cardNumber++;
        }
		// Update waits at least one frame after this fill before sliding.
		framePassedAfterFilling = false;
    }

    /// <summary>
    /// Counts "\n" occurrences and adds one. For example, "a\nb\nc" gives 2 + 1 = 3, and text
    /// without newlines, including an empty string, gives 1.
    /// </summary>
    public int getNumRows(string text) {
        int index = 0;
        int newlineCount = 0;
        while(index >= 0) {
            index = text.IndexOf("\n", index);
            if (index >= 0)
            {
                newlineCount++;
                index++;
            }
        }
        return newlineCount + 1;
    }

    /// <summary>
    /// Draws one row from its item state and links the two both ways; clearShop later breaks the
    /// link. The row's look depends on three things: whether the hero is locked, whether the next
    /// level's structure or dragon requirements are missing, and whether the item can level up or
    /// is already at max. The method then sizes the row, its bottom line, description arrow and
    /// collider from the expanded or collapsed height.
    /// </summary>
    public void FillButtonData(GameObject button, ShopItemState itemState) {
        itemState.itemButton = button;
        ItemShopButtonGUI itemGUI = button.GetComponent<ItemShopButtonGUI>();
        itemGUI.itemState = itemState;
        UISprite itemIcon = itemGUI.itemIcon;
        UISprite itemIconGray = itemGUI.itemIconGray;
        UIButton basicButton = itemGUI.buyButton;
        UILabel nameLabel = itemGUI.nameLabel;
        GameObject goldIcon = itemGUI.goldIcon.gameObject;
        UILabel priceLabel = itemGUI.priceLabel;
        UILabel descLabel = itemGUI.descLabel;
        UILabel lockedLabel = itemGUI.lockedLabel;
        GameObject levelBarPanel = itemGUI.levelBar;
        GameObject descButton = itemGUI.descButton.gameObject;
        GameObject unknownSprite = itemIcon.transform.Find("UnknownSprite").gameObject;
        GameObject hintLabel = button.transform.Find("HintNextLevelLabel").gameObject;
        GameObject progressBar = basicButton.transform.Find("UpgradeBar").gameObject;
        GameObject ubRushLabel = progressBar.transform.Find("RushLabel").gameObject;
        GameObject ubRushPriceLabel = progressBar.transform.Find("RushPriceLabel").gameObject;
        GameObject ubRushGoldIcon = progressBar.transform.Find("RushGoldIcon").gameObject;
        GameObject timerBg = progressBar.transform.Find("TimerBg").gameObject;
        GameObject timerLabel = timerBg.transform.Find("TimerLabel").gameObject;
        GameObject gemIcon = basicButton.transform.Find("GemIcon").gameObject;
        GameObject alertSprite = button.transform.Find("AlertSprite").gameObject;

        bool heroIsLocked = false;
        // Only the stats tab can have a locked hero. The hero comes from the battle-screen capture
        // when present, otherwise from the hero list.
        if(this.tabAlertKind == Alert.Kind.STATS) {            
            HeroItemDefinition heroDef = null;
            if (this.openedFromBattleScreen) {
                heroDef = this.selectedHeroDefFromBS;
                this.heroList.listRefilled = false;
            }
            else {
                heroDef = this.heroList.selectedHeroDef;
            }
            if (heroDef.locked) {
                heroIsLocked = true;
            }
        }

        List<GameObject> currentLevelMeters = new List<GameObject>();
        int numLvlsBar = itemState.definition.numLevels;
        levelBarPanel.SetActive(true);
        GameObject firstBar = levelBarPanel.transform.GetChild(0).gameObject;

		GameObject lastBar = levelBarPanel.transform.GetChild (4).gameObject;
		// The bar has five fixed segments, and segments beyond the item's level count are hidden.
		// Segment 0 keeps its sprite; later segments get the middle sprite, and the last one the
		// right-end sprite. Yellow fill covers segments below the current level. For example, 3
		// levels at level 2 shows segments 0 to 2, with 2 as the right end and yellow on 0 and 1.
		for (int i = 0; i < 5; i++) {
            GameObject child = levelBarPanel.transform.GetChild(i).gameObject;
			child.SetActive(i < numLvlsBar);
			GameObject yellowProgressBar = child.transform.GetChild(0).gameObject;
			UISprite sprite = child.GetComponent<UISprite>();
			UISprite spriteYellowProgressBar = yellowProgressBar.GetComponent<UISprite>();
			if (i > 0) {
				if (i < numLvlsBar - 1) {
					sprite.spriteName = "progres_bar_middle";
					spriteYellowProgressBar.spriteName = "progres_bar_middle_yellow";
				} else {
					sprite.spriteName = "progres_bar_right";
					spriteYellowProgressBar.spriteName = "progres_bar_right_yellow";
				}
			}

			yellowProgressBar.SetActive(!heroIsLocked && itemState.currentLevel > i);
        }
		// Single-level items get a cover over the upgrade bar.
		itemGUI.shortUpgradeBarCover.gameObject.SetActive(numLvlsBar ==1);
        ItemShopBuyButtonGUI buyButtonGUI = basicButton.gameObject.GetComponent<ItemShopBuyButtonGUI>();
        buyButtonGUI.itemState = itemState;
        basicButton.isEnabled = true;
        basicButton.defaultColor = Color.white;        
        itemState.upgradeBar = progressBar.GetComponent<ItemShopUpgradeBarGUI>();

        ShopItemLevel nextLevel = null;

        ShopItemDefinition itemDef = itemState.definition;
        UILabel hintLabelText = hintLabel.GetComponent<UILabel>();
        hintLabelText.color = Color.red;
        bool structureLack = false;
        bool notOwnedDragon = false;
        bool heroTooLowLevel = false;
        bool probablyNoSkill = false;
        int numStructuresWeCanGetBack = 0;
        // These requirements are only checked when another level exists, so structureLack and
        // notOwnedDragon stay false for a maxed item. If several structures are short, the count
        // of ones that can be won back comes from the last short structure checked.
        if (itemState.canLevelUp()) {
            nextLevel = itemState.getNextLevelDefinition();
            foreach(StructureRequired structure in nextLevel.structuresRequired) {
                StructureState structureState = HQ.center.mapState.structures[structure.structureName];               
                if(structure.amount > structureState.amount) {
                    structureLack = true;
                    if(structureState.amount < structureState.maxAmountOwned) {
                        numStructuresWeCanGetBack = structureState.maxAmountOwned - structureState.amount;
                    }
                }
            }
            if(nextLevel.dragonRequired != null) {
                bool ownedDragon = false;
                foreach(BredDragon dragon in HQ.center.mapState.dragons) {
                    if(dragon.name == nextLevel.dragonRequired.dragonName) {
                        ownedDragon = true;
                        break;
                    }
                }
                notOwnedDragon = !ownedDragon;
            }
        }

        //search for island where to unlock it
        DragonDef reqDragonDef = null;
        // Finds the dragon definition with the same name as this item; if there are several, the
        // last match wins.
        foreach(KeyValuePair<string, DragonDef> dragonDefKv in Sheets.mapSheet.dragonDefs) {
            if(itemDef.name == dragonDefKv.Value.name) {
                reqDragonDef = dragonDefKv.Value;
            }
        }

        ShopItemLevel firstLevel = itemDef.levels[0];
        StructureDef reqStructureDef = null;
        // Only the first structure required by level 1 is used to find where the item unlocks.
        if(firstLevel.structuresRequired.Count > 0) {
            StructureRequired reqStructure = firstLevel.structuresRequired[0];
            reqStructureDef = Sheets.mapSheet.structureDefs[reqStructure.structureName];
        }

        MapIsland unlockIsland = null;
        // The unlock island is the first location that is the required dragon's birth island or
        // holds the required structure, and only if it has a map island.
        foreach(Location loc in HQ.strategy.locations) {
            if((reqDragonDef != null && reqDragonDef.birthIslandName == loc.name) || (reqStructureDef != null && loc.structure != null && loc.structure.name == reqStructureDef.name)) {
                if(loc.mapIsland != null) {
                    unlockIsland = loc.mapIsland.GetComponent<MapIsland>();
                    break;
                }
            }
        }

        if (unlockIsland != null) {
            lockedLabel.text = "Unlocks at\nisland " + unlockIsland.bannerNumberLabel.text;
        }
        
        bool unknown = structureLack || notOwnedDragon;

        // A row is "still unknown" only at level 0 with a missing requirement. onBuyTapHandler
        // ignores taps on such rows, and the height calculation gives them extra space.
        itemGUI.stillUnknown = (itemState.currentLevel == 0 && (structureLack || notOwnedDragon));
        UISprite unknownSpriteUIS = unknownSprite.GetComponent<UISprite>();
        unknownSprite.SetActive(itemGUI.stillUnknown || heroIsLocked);
        string kindName = itemDef.name;
        nameLabel.text = kindName;
        string hint = (nextLevel == null) ? string.Empty : "Reach level " + nextLevel.playerLevelReq + "\nto advance this skill";
        descButton.SetActive(true);

        UISprite upgradeButtonUISprite = basicButton.GetComponent<UISprite>();
        UILabel upgradeButtonUILabel = basicButton.transform.FindChild("Label").GetComponent<UILabel>();

        // A locked row shows the next level's gray icon, a gray button and the requirement hint.
        // nextLevel is always set here, because unknown can only become true inside the canLevelUp
        // branch above.
        if (itemState.currentLevel == 0 && unknown) {   //item locked, next level not unlocked

            priceLabel.gameObject.SetActive(false);
			goldIcon.SetActive(false);
            lockedLabel.gameObject.SetActive(!heroIsLocked);

            ubRushPriceLabel.SetActive(false);
            ubRushLabel.SetActive(false);
            gemIcon.SetActive(false);
            hintLabel.SetActive(false);

            if (structureLack || notOwnedDragon) {
                nameLabel.text = itemDef.name;
                descLabel.text = nextLevel.hint;
            }
            else if (heroTooLowLevel) {
                hint = "Only heroes of level " + nextLevel.playerLevelReq + "\ncan handle this";
                descLabel.text = hint;
            }

            itemIconGray.spriteName = itemState.getNextLevelDefinition().iconName + "_gray";
            itemIconGray.gameObject.SetActive(true);

            upgradeButtonUISprite.spriteName = "shop_btn_green_grey";
            upgradeButtonUILabel.color = Color.black;
            upgradeButtonUILabel.effectColor = Color.gray;
            itemGUI.shortUpgradeBarAmount.gameObject.SetActive(false);
        }
        else {   //item either learning next level or on max level                  
            itemIconGray.gameObject.SetActive(false);
            itemGUI.shortUpgradeBarAmount.gameObject.SetActive(true);
            upgradeButtonUISprite.spriteName = "shop_btn_green";
            upgradeButtonUILabel.color = this.buyButtonLabelColor;
            upgradeButtonUILabel.effectColor = this.buyButtonLabelEffectColor;
            descLabel.text = itemState.getCurrentLevelDefinition().description;

            // reset data
            priceLabel.gameObject.SetActive(!unknown);
            goldIcon.gameObject.SetActive(!unknown);
            lockedLabel.gameObject.SetActive(unknown);
            progressBar.SetActive(!unknown && itemState.upgrading);
            levelBarPanel.SetActive(true);
            // canLevelUp is tested first, so nextLevel is never read while it is null for a maxed
            // item.
            goldIcon.SetActive(itemState.canLevelUp() && nextLevel.costGold > 0);
            gemIcon.SetActive(itemState.canLevelUp() && nextLevel.costGems > 0);

            // A gold price takes precedence over a gem price. notEnoughCurrency is read by
            // onBuyTapHandler, which sends the player to the real-money store instead of buying.
            if (itemState.canLevelUp()) {
                if (nextLevel.costGold > 0) {
                    priceLabel.text = itemState.getNextLevelDefinition().costGold.ToString("n0");
                    itemGUI.notEnoughCurrency = HQ.center.currency.gold < nextLevel.costGold;
                    priceLabel.color = itemGUI.notEnoughCurrency ? new Color(0.77254f, 0.101f, 0.101f, 1f) : Color.black;
                }
                else if (nextLevel.costGems > 0) {
                    priceLabel.text = itemState.getNextLevelDefinition().costGems.ToString("n0");
                    itemGUI.notEnoughCurrency = HQ.center.currency.gems < nextLevel.costGems;
                    priceLabel.color = itemGUI.notEnoughCurrency ? new Color(0.77254f, 0.101f, 0.101f, 1f) : Color.black;
                }
            }
            else { //item is on its last level						
                ubRushPriceLabel.SetActive(false);
            }

            // The hint shows only when a requirement is missing. Regaining lost facilities takes
            // priority over the next level's own hint text.
            if (itemState.canLevelUp()) {
                hintLabel.SetActive(unknown);
                if (itemState.currentLevel != 0) {
                    if (numStructuresWeCanGetBack > 0 && itemState.canLevelUp()) {
                        hintLabelText.text = "Regain the facilities you've lost to continue development.";
                    }
                    else if (structureLack || notOwnedDragon) {
                        hintLabelText.text = itemState.getNextLevelDefinition().hint;
                    }
                    else if (heroTooLowLevel) {
                        hintLabelText.text = hint;
                    }
                }

                // At level 0 there is no current level definition yet, so the icon comes from the
                // next level.
                if (itemState.currentLevel == 0) {
                    itemIcon.spriteName = itemState.getNextLevelDefinition().iconName;
                }
                else {
                    itemIcon.spriteName = itemState.getCurrentLevelDefinition().iconName;
                }

                // While upgrading, the rush label and its price replace the normal price. The
                // label reads "CAN'T SKIP!" in red when gold is below the current rush price.
                ubRushLabel.SetActive(itemState.upgrading);
                ubRushPriceLabel.SetActive(itemState.upgrading);
                priceLabel.gameObject.SetActive(!itemState.upgrading);
                goldIcon.SetActive(!itemState.upgrading && nextLevel.costGold > 0);
                if (itemState.upgrading) {
                    bool canAffordRush = HQ.center.currency.gold >= itemState.currentRushPrice;
                    ubRushLabel.GetComponent<UILabel>().text = canAffordRush ? "SKIP" : "CAN'T SKIP!";
                    goldIcon.SetActive(false);
                    gemIcon.SetActive(false);
                    Color rushLabelColor = canAffordRush ? this.rushButtonLabelColor : Color.red;
                    ubRushLabel.GetComponent<UILabel>().color = rushLabelColor;
                    ubRushPriceLabel.GetComponent<UILabel>().color = rushLabelColor;
                }
            }
            else {
                itemIcon.spriteName = itemState.getCurrentLevelDefinition().iconName;
                priceLabel.gameObject.SetActive(false);
				goldIcon.gameObject.SetActive(false);
				lockedLabel.gameObject.SetActive(false);
                ubRushLabel.SetActive(false);
                hintLabel.SetActive(false);
            }
        }
        // Layout runs after the content is set, because the height depends on the description's
        // processed text. The description and buy button show only when the row is expanded. The
        // buy button also needs another level to exist.
        itemGUI.fillItemStats(itemState);
		float itemHeight = this.calculateItemHeightDependingOnDescription(itemGUI);
		float verticalDelta = -itemHeight;
		descLabel.gameObject.SetActive(itemGUI.descOpen);
        descButton.gameObject.SetActive(!itemGUI.descOpen);
		basicButton.gameObject.SetActive(itemGUI.descOpen && itemState.canLevelUp());
        lockedLabel.gameObject.SetActive(unknown);
        itemGUI.showStats(itemGUI.descOpen && itemState.currentLevel > 0, itemState.canLevelUp());

        UISprite border = itemGUI.transform.FindChild("BottomLine").GetComponent<UISprite>();

		// The row's top is at local y 0, so the bottom line goes to minus the row height. The
		// description arrow is aligned with it, and both anchors are cleared so these positions
		// stick.
		border.bottomAnchor.target = null;
		Vector3 bLocalPosition = new Vector3 (border.transform.localPosition.x, verticalDelta, border.transform.localPosition.z);
		border.transform.localPosition = bLocalPosition;
		
		UISprite descButtonSprite = descButton.GetComponent<UISprite> ();
		descButtonSprite.spriteName = itemGUI.descOpen ? "item_arrow_up" : "item_arrow_down";
		descButtonSprite.bottomAnchor.target = null;
		Vector3 descButtonPosition = new Vector3 (descButtonSprite.transform.localPosition.x, border.transform.localPosition.y, descButtonSprite.transform.localPosition.z);
		descButtonSprite.transform.localPosition = descButtonPosition;
		upgradeButtonUISprite.UpdateAnchors();
        foreach (ItemStats itemStat in itemGUI.itemStats) {
            itemStat.widget.GetComponent<UIWidget>().UpdateAnchors();
            itemStat.widget.statNameLabel.UpdateAnchors();
            itemStat.widget.statValue1Label.UpdateAnchors();
            itemStat.widget.statValue2Label.UpdateAnchors();
        }
		// The collider is resized while keeping its top-left corner fixed. For example, a center y
		// of 0 with height 40 has its top at 20; at height 60 the new center is 20 - 30 = -10, so
		// it grows only downward.
		BoxCollider boxCollider =itemGUI.transform.GetComponent<BoxCollider>();
		Vector3 upperLeftCorner = new Vector3(boxCollider.center.x - (boxCollider.size.x / 2),boxCollider.center.y + (boxCollider.size.y /2), boxCollider.center.z  - (boxCollider.size.z /2));
		Vector3 newSize = new Vector3 (boxCollider.size.x,itemHeight,boxCollider.size.z);
		boxCollider.size = newSize;
		Vector3 newCenter = new Vector3(upperLeftCorner.x + newSize.x / 2,upperLeftCorner.y - newSize.y / 2, upperLeftCorner.z + newSize.z / 2);
		boxCollider.center = newCenter;
        // For a locked hero, the buy button is removed and a gray version of whatever icon was
        // chosen above is shown.
        if(heroIsLocked) {
            basicButton.gameObject.SetActive(false);
            itemIconGray.gameObject.SetActive(true);
            itemIconGray.spriteName = itemIcon.spriteName + "_gray";
        }

        string heroId = string.Empty;
        if (this.tabAlertKind == Alert.Kind.STATS) {
            heroId = itemState.definition.heroID;
        }
        // Stats rows at level 0 never show a badge. Other rows look up an alert by item name and,
        // on the stats tab, by hero id; a locked hero suppresses the badge.
        bool unlockTabAlert = !(this.tabAlertKind == Alert.Kind.STATS && itemState.currentLevel == 0);
        if (unlockTabAlert) { 
            unlockTabAlert = HQ.center.checkAlerts(itemState.alertKind, itemState.definition.name, heroId) != null;
        }
        if (heroIsLocked) {
            unlockTabAlert = false;
        }
        alertSprite.SetActive(unlockTabAlert);
    }

    /// <summary>
    /// Redraws every current row from the item state stored on its buy button. Anchors are updated
    /// in a second pass, after all rows have their final content.
    /// </summary>
    public void RefreshItems() {
        foreach (GameObject itemButton in this.itemButtons) {
            GameObject buyButton = itemButton.transform.Find("BuyButton").gameObject;
            ItemShopBuyButtonGUI buyButtonGUI = buyButton.GetComponent<ItemShopBuyButtonGUI>();
            this.FillButtonData(itemButton, buyButtonGUI.itemState);
        }
        foreach (GameObject itemButton in this.itemButtons) {
             ItemShopButtonGUI buttonGUI = itemButton.GetComponent<ItemShopButtonGUI>();
             buttonGUI.updateAnchors();
        }

    }

    /// <summary>
    /// Enables or disables each row's button and its buy button; rows built later are not affected.
    /// </summary>
    public void SetEnabledForAllButtons(bool enabled) {
        foreach (GameObject itemButton in this.itemButtons) {
            UIButton itemUIButton = itemButton.GetComponent<UIButton>();
            itemUIButton.isEnabled = enabled;
            UIButton buyUIButton = itemUIButton.transform.Find("BuyButton").GetComponent<UIButton>();
            buyUIButton.isEnabled = enabled;
        }
    }

    /// <summary>
    /// Toggles the tapped row's description and collapses every other row, so at most one stays
    /// open. It then lays the rows out again, top to bottom, in sibling order. During the upgrade
    /// tutorial only the Cave row can be expanded.
    /// </summary>
    public void onDescTapHandler(GameObject tappedDescButton) {
        ItemShopButtonGUI itemGUI = tappedDescButton.transform.parent.GetComponent<ItemShopButtonGUI>();
        bool tutorialStartConditionFulfilled = HQ.center.tutorialState.shopOpenTutorialStarted && !HQ.center.tutorialState.shopUpgradeTutorialDone;
        if (tutorialStartConditionFulfilled) {
            if (itemGUI.itemState.definition.kind != (int)Buildings.Kind.Cave) {
                PrincessBubbleMap.Show("Later! First tap this button!", false);                
                return;
            }
            else {
                HQ.center.gameAnalyticsEvents.tutorialShopStep1();
            }
        }
        
        AudioController.Play("button");
        //align list
        Transform childrenRoot = this.scrollView.transform;
        int itemCount = childrenRoot.childCount;
        // The running y starts at the template row and drops by each row's height. For example,
        // with 50-unit rows and the second row opened to 120, rows go to 0, -50 and -170.
        float lastItemButtonY = this.templateItem.transform.localPosition.y;
        for(int i = 0; i < itemCount; i++) {          
            GameObject itemButton = childrenRoot.GetChild(i).gameObject;
            
            ItemShopButtonGUI buttonGUI = itemButton.GetComponent<ItemShopButtonGUI>();
            if(buttonGUI == null) continue;
            GameObject itemDescButton = buttonGUI.transform.FindChild("DescButton").gameObject;
            // Each row is placed before its own height is known; only the rows after it depend on
            // that height.
            Vector3 newPosition = new Vector3(buttonGUI.transform.localPosition.x, lastItemButtonY, buttonGUI.transform.localPosition.z);
            buttonGUI.transform.localPosition = newPosition;

            float itemButtonHeight = this.templateItemHeight;
            if (buttonGUI.descOpen)
                itemButtonHeight = this.calculateItemHeightDependingOnDescription(buttonGUI);

            //expand if tapped
            bool willChangeState = false;
            bool parentPositionSeted = false;
            
            if (itemDescButton == tappedDescButton) {
                buttonGUI.descOpen = !buttonGUI.descOpen;
                this.FillButtonData(itemButton, buttonGUI.itemState);
                itemButtonHeight = this.calculateItemHeightDependingOnDescription(buttonGUI);
            }
            else { //contract
                if (buttonGUI.descOpen) {
                    buttonGUI.descOpen = false;
                    this.FillButtonData(itemButton, buttonGUI.itemState);
                    itemButtonHeight = this.calculateItemHeightDependingOnDescription(buttonGUI);
                }
            }

            lastItemButtonY -= itemButtonHeight;
        }
    }

    /// <summary>
    /// A collapsed row is one template height. An expanded row adds one unit per description line,
    /// where a unit is the template height divided by 5.8235292, plus extra units for an unknown or
    /// stat row. For example, a template of 99 gives units of about 17; two lines with stats gives
    /// about 99 + 34 + 34 = 167.
    /// </summary>
    private float calculateItemHeightDependingOnDescription(ItemShopButtonGUI itemGUI) {
        float heightAddition = this.templateItemHeight;
		float rowHeight = 5.8235292f;
		float height = this.templateItemHeight /rowHeight;
		if(itemGUI.descOpen) {
            UILabel descLabel = itemGUI.descLabel;
            int lineCount = this.getNumRows(itemGUI.descLabel.processedText);
            heightAddition = this.templateItemHeight + lineCount * height;
            if (itemGUI.stillUnknown) {
                heightAddition += 0.7f * height;
                // An unknown row with a one-line hint gets another half unit on top of the 0.7.
                if (lineCount == 1) {
                    heightAddition += 0.5f * height;
                }
            }
            else if (itemGUI.itemStats.Count > 0) {
				// Rows with stats add two units in total, one for the stat line and one for
				// spacing, whatever the stat count.
				int statCount = 1;
                heightAddition += statCount*height ;
				heightAddition += height ;
            }
            else {
				heightAddition += 0.6f*height;
            }

        }

        return heightAddition;
    }

    /// <summary>
    /// Hides the row's description, shows the down arrow and redraws the row from its state.
    /// </summary>
    private void collapseItem(ItemShopButtonGUI itemGUI, float relativeDelta) {
        UISprite bottomLine = itemGUI.transform.FindChild("BottomLine").GetComponent<UISprite>();
        UISprite descButton = itemGUI.transform.FindChild("DescButton").GetComponent<UISprite>();
        descButton.spriteName = "item_arrow_down";
        
        UILabel descLabel = itemGUI.transform.FindChild("DescLabel").GetComponent<UILabel>();
        descLabel.gameObject.SetActive(false);
        ShopItemState itemState = itemGUI.itemState;
        FillButtonData(itemGUI.gameObject, itemState);
    }

    /// <summary>
    /// Checks run in order. Still-unknown rows are ignored. During the upgrade tutorial only the
    /// Cave item can be bought, and buying it ends the tutorial. The wizard tutorial blocks buying.
    /// An unaffordable price or rush redirects to the coins page of the real-money store. Otherwise
    /// the item is bought if another level exists and the game is saved.
    /// </summary>
    private void onBuyTapHandler(GameObject buyButton) { 		
        AudioController.Play("button");

        ItemShopBuyButtonGUI buyButtonGUI = buyButton.GetComponent<ItemShopBuyButtonGUI>();
        ItemShopButtonGUI itemShopButtonGUI = buyButton.transform.parent.GetComponent<ItemShopButtonGUI>();
        ShopItemState itemState = buyButton.GetComponent<ItemShopBuyButtonGUI>().itemState;
        
        if(itemShopButtonGUI.stillUnknown) {
            return;
        }
        if(HQ.center.tutorialState.shopUpgradeTutorialStarted && !HQ.center.tutorialState.shopUpgradeTutorialDone) {
            // The Cave purchase ends the upgrade tutorial and saves. It also restores the back
            // button and row dragging, and suppresses the floor achievement for this one purchase.
            if (itemState.definition.kind == (int)Buildings.Kind.Cave)
            {
                PrincessBubbleMap.Hide();
                HQ.center.uiManager.mapTutorialPanel.shopUpgradeTutorialArrow.SetActive(false);
				BackButtonMenager.handleBackButton = true;
				this.towerUpgradForAchivements = false;
				HQ.center.tutorialState.shopUpgradeTutorialDone = true;
				HQ.center.SaveGame ();
				enableScrolling (true);

				HQ.center.gameAnalyticsEvents.tutorialShopStep2();
			}
            else {
                PrincessBubbleMap.Show("I thought you were smart enough to understand that 'skullcracker' meant the item the finger is pointing at", false);
                return;
            }
        }
        if (HQ.center.tutorialState.mageUnlockSelectStarted && !HQ.center.tutorialState.mageUnlockSelectDone) {
            PrincessBubbleMap.Show("There's plenty of time for shopping later, now tap the Wizard icon!", false);
            return;
        }

        // Before switching to the store, the current tab is recorded for
        // switchToLastTabAfterPurchase, along with the coins sheet and sub-tab 0.
        if (itemShopButtonGUI.notEnoughCurrency && !itemState.upgrading) {
			tabToReturn = this.tabAlertKind;
			lastSheetLoaded = Sheets.realCoinsItemSheet.realMoneyItemDefinitions;
			lastTabClict = 0;
			SendGAEvents.instanc.OpenRMStore ("insufficient_funds");
			HQ.center.uiManager.itemShopGUI.SetRealMoneyStore (
				Sheets.realCoinsItemSheet.realMoneyItemDefinitions,
				RealMoneyShop.RMCalledFromLocation.SHOP,true,true,"coins", true);
			HQ.center.uiManager.itemShopGUI.switchTabTo (Alert.Kind.RM_STORE);
            return;
        }
		// An upgrade in progress costs the rush price in gold; below it, the same store redirect
		// applies.
		if (itemState.upgrading) {
			bool haveNecessaryGoldForRush = HQ.center.currency.gold >= itemState.currentRushPrice;

			if (!haveNecessaryGoldForRush) {
				SendGAEvents.instanc.OpenRMStore ("insufficient_funds");
				tabToReturn = this.tabAlertKind;
				lastSheetLoaded = Sheets.realCoinsItemSheet.realMoneyItemDefinitions;
				lastTabClict = 0;
				HQ.center.uiManager.itemShopGUI.SetRealMoneyStore(Sheets.realCoinsItemSheet.realMoneyItemDefinitions,RealMoneyShop.RMCalledFromLocation.SHOP,true,true,"coins", true);
				HQ.center.uiManager.itemShopGUI.switchTabTo(Alert.Kind.RM_STORE);
				return;
			}
        }
		itemShopButtonGUI.removeAlert();
        if(buyButtonGUI.itemState.canLevelUp()) {
            this.lastBuyButtonClicked = buyButton;
            softPurchase(itemShopButtonGUI);
            HQ.center.SaveGame();
        }

		// The guide book's stats lists are refilled after every buy tap that gets this far, even
		// when nothing was bought.
		GuideBookBottom.manager.RefillStatsListForFloorsAndPowers ();
    }

    /// <summary>
    /// A rush costs gold only, at the price from the upgrade bar. Otherwise the next level's gold
    /// and gem prices apply. Gold is paid when the gold price is positive and affordable. Gems are
    /// paid only when the gold price is 0 or less and enough gems are owned. For example, gold 0,
    /// gems 5 while owning 3 pays nothing and nothing changes. A successful payment levels up the
    /// item and redraws all rows.
    /// </summary>
    private void softPurchase(ItemShopButtonGUI itemGUI) {
        int costGold;
        int costGems;

        ShopItemState itemState = itemGUI.buyButton.gameObject.GetComponent<ItemShopBuyButtonGUI>().itemState;
        if (itemState.upgrading) {
            costGems = 0;
            costGold = itemGUI.upgradeBarGUI.calculateRushPrice();
        }
        else {
            costGold = itemState.GetCostGold(itemState.currentLevel + 1);
            costGems = itemState.GetCostGem(itemState.currentLevel + 1);
        }
        int paid = 0;
        string currencyType = string.Empty;
        int ownedGold = HQ.center.currency.gold;
        int ownedGems = HQ.center.currency.gems;
		if (costGold > 0 && ownedGold >= costGold) {
			paid = costGold;
            currencyType = "gold";
			HQ.center.currency.gold -= costGold;

			string eventType = string.Empty;
			string itemLevelkind = string.Empty;
			switch (itemState.alertKind) {
			case Alert.Kind.STATS:
				eventType = "HERO_STAT_UPGRADE";
				itemLevelkind = ((HeroStatsDef.Kind)itemState.definition.kind).ToString();

				break;
			case Alert.Kind.FLOOR:
				itemLevelkind = ((Floor.Kind)itemState.definition.kind).ToString();
				eventType = "FLOOR_UPGRADE";
				break;
			case Alert.Kind.POWER:
				eventType = "POWER_UPGRADE";
				itemLevelkind = ((PowerSheet.Kind)itemState.definition.kind).ToString();
				break;
			default:
				break;
			}

			// Only gold payments are reported as a resource sink, tagged with the tab type and the
			// item kind's enum name.
			GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, "COINS", costGold,
				eventType, itemLevelkind);
        }
        else if (costGold <= 0 && ownedGems >= costGems) {
            paid = costGems;
            currencyType = "gems";
            HQ.center.currency.gems -= costGems;
        }
        if (currencyType != string.Empty) { //if something paid, then upgrade..
            itemState.LevelUp();
            AudioController.Play("Upgrade_Shop_Item");
            itemGUI.blink();
            switch (itemState.alertKind) {
            case Alert.Kind.STATS:
        		string heroId = HQ.center.playerState.selectedHero;
                HeroStatsDef heroStatsDef = Sheets.heroStatsSheet.heroStatsDefs[heroId];
                string heroStatType = ((HeroStatsDef.Kind)itemState.definition.kind).ToString();
                HQ.center.gameAnalyticsEvents.heroStatUpgradeLevel(heroId, heroStatType, itemState.currentLevel);
                break;
            case Alert.Kind.POWER:
                string powerType = ((PowerSheet.Kind)itemState.definition.kind).ToString();
                HQ.center.gameAnalyticsEvents.powersUpgradeLevel(powerType, itemState.currentLevel);
                break;
            case Alert.Kind.FLOOR:
                string floorType = ((Floor.Kind)itemState.definition.kind).ToString();
                HQ.center.gameAnalyticsEvents.floorsUpgradeLevel(floorType, itemState.currentLevel);
                break;
            }
          
            RefreshItems();

			// Only the first purchase after the tutorial Cave purchase skips the achievement. The
			// flag then resets, so every later floor purchase reports its new level.
			if (HQ.center.tutorialState.shopUpgradeTutorialDone && this.towerUpgradForAchivements == false) {
				this.towerUpgradForAchivements = true;
				return;
			}
            ShopItemDefinition itemDefinition = null;

            if(itemState.definition.shopType == ShopItemSheetUtil.ShopType.FLOOR_SHOP) {
                Floor.Kind floorKind = (Floor.Kind)itemState.definition.kind;
                if(Sheets.floorItemSheet.shopItemDefinitions.TryGetValue(floorKind.ToString(), out itemDefinition) && itemDefinition != null) {
                    int itemDemandKind = itemState.definition.kind;
                    Debug.Log("Kind >>>> " + itemDemandKind);
                    EventManager.manager.FloorAchiveUpgraded(HQ.center.mapState.floorItemStates[itemDemandKind].currentLevel.ToString());
                }
            }   
        }
    }

    /// <summary>
    /// Turns drag scrolling on or off for the rows currently in itemButtons only.
    /// </summary>
    private void enableScrolling(bool scrollingEnabled) {
        foreach (GameObject itemButton in this.itemButtons) {
            UIDragScrollView dragScrollView = itemButton.GetComponent<UIDragScrollView>();
            dragScrollView.enabled = scrollingEnabled;
        }
    }
}
