/*
 * Drives one item card in the shop's scroll view. At start it builds an extra stats widget. It
 * fills stat rows from the item's current and next level, shows them, and plays a sprite-frame
 * blink. Each frame, while the card's alert sprite is active, it compares the card's bounds with
 * the scroll view bounds held by itemShopGUI. A card fully inside the view marks its alert seen,
 * while an unseen card above or below the view bumps the up or down arrow's counter, which that
 * arrow reads and resets in its own LateUpdate. Removing an alert updates the shared item state,
 * then refreshes the central alert records, the tab alerts and the hero list alerts.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemShopButtonGUI : MonoBehaviour
{
    //maximum number of stats for upgradable shop
    public const int MAX_STATS = 2;
    
	public UISprite itemIcon;
    public UISprite itemIconGray;

    public UILabel nameLabel;
    public UIButton buyButton;
    public UISprite buyButtonFrame;
    public UILabel upgradeLabel;
    public UILabel priceLabel;
    public UISprite goldIcon;
    public UILabel lockedLabel;
    public UILabel descLabel;
    public ItemShopUpgradeBarGUI upgradeBarGUI;
    public GameObject levelBar;
    public UIButton descButton;
    public ItemShopStatsWidget statsWidget;
    public UISprite blinkSprite;
    public UISprite shortUpgradeBarCover;
    public UISprite shortUpgradeBarAmount;

    public ItemShopGUI itemShopGUI;

    [HideInInspector]
    public bool notEnoughCurrency;
    [HideInInspector]
    public ShopItemState itemState;

	// The number of stats that separate into one row only
	// We need to set it as variable since in the wide fonts, we need to separate the stats into 1 stat per row
	[HideInInspector]
	public int numRows;

    private UIWidget itemWidget;
    private float halfHeight;
    private UIScrollView uiScrollView;
    private UIPanel scrollViewPanel;
    private UIDragScrollView uiDragable;

    private UISprite alertSprite;
    private UILabel alertLabel;
    
	[HideInInspector]
	public float yPosition;
    [HideInInspector]
    public bool outOfSight;
	[HideInInspector]
	public bool descOpen;

    [HideInInspector]
    public bool stillUnknown;
    
    [HideInInspector]
    public List<ItemStats> itemStats = new List<ItemStats>();
    
	// how many stats in a row
	[HideInInspector]
	public int statsInARow = 2;

	[HideInInspector]
	//how many rows of stats
	public int numStats = 1;
    /// <summary>
    /// blinkStarted gates the whole animation block in Update; blink() sets it, and it is cleared
    /// after the last frame or by OnBecameVisible.
    /// </summary>
    private bool blinkStarted;
    private float blinkTimePassed;
    //blinkDuration is the animation time
    private static float blinkDuration = 0.8f;
    //blinkNumFrames is the total frames
    private static int blinkNumFrames = 9;
    //blinkFrame is current frame
    private int blinkFrame;
    /// <summary>
    /// blink() resets this to 0, and Update writes the sprite name whenever blinkFrame differs from
    /// it.
    /// </summary>
    private int blinkLastFrame;
    //the time frame of each animation
    private static float blinkFrameDuration = blinkDuration / blinkNumFrames;
	
	void Start ()
	{        
        itemWidget = GetComponent<UIWidget>();
        halfHeight = itemWidget.height / 2f;
        // The card must be a direct child of the scroll view object, because both the scroll view
        // and its panel are looked up through transform.parent.
        uiScrollView = transform.parent.GetComponent<UIScrollView>();
		scrollViewPanel = uiScrollView.GetComponent<UIPanel> ();
        // Start needs a child named "AlertSprite" that has its own child "Label"; if either is
        // missing, the chained GetComponent throws.
        alertSprite = transform.FindChild("AlertSprite").GetComponent<UISprite>();
        alertLabel = alertSprite.transform.FindChild("Label").GetComponent<UILabel>();        
        outOfSight = false;		
		
		// add stats widget related to the definition value
		createStatFields ();
	}		
	
	/// <summary>
	/// Called by Flash button.
	/// </summary>
	public void Click() {
		//to remove the alert sign since we are showing the description / tips (from upgrade to unlock)
        removeAlert();
        // The description button's GameObject is what the shop GUI receives, so the handler sees
        // the same sender as a tap on that button.
        itemShopGUI.onDescTapHandler(descButton.gameObject);        
    }

    /// <summary>
    /// Stops any running blink and resets its timer whenever a renderer on this object becomes
    /// visible.
    /// </summary>
    void OnBecameVisible() {        
        blinkStarted = false;
        blinkTimePassed = 0;
    }
	
	/// <summary>
	/// Call this after the start upgrade finish to set the alert sign visibility.
	/// </summary>
    public void setAlertVisibilityForStartUpgrade()
    {           
            // Clearing outOfSight lets Update call removeAlert again later, and shouldRefreshIcon
            // makes Update re-run initializeAlertIcon, but only while the alert sprite is active.
            outOfSight = false;
            itemState.shouldRefreshIcon = true;                   
        
    }

    public void removeAlert() {        
        itemState.alertSeen = true;
        itemState.alertRaised = false;
        itemState.shouldRefreshIcon = true;        
        // Hiding the alert sprite also switches off the whole alert block in Update, since that
        // block needs the sprite active.
        alertSprite.gameObject.SetActive(false);
        // After the local state is updated, the central record, the tab alerts and every hero
        // alert in the hero selector are refreshed, so those views read the new seen/raised flags.
        HQ.center.removeAlertIfSeen(itemState);
        HQ.center.uiManager.itemShopGUI.refreshAllTabAlerts();
        HeroList heroList = HQ.center.uiManager.itemShopGUI.heroSelector.GetComponent<HeroList>();
        heroList.refreshAllHeroAlerts();
    }

    void initializeAlertIcon()
    {

        Alert.Phase alertPhase = itemState.alertPhase;
        // Only the STARTED phase changes the icon, to a plain notification with no count; other
        // phases leave the sprite and label as they were.
        if (alertPhase == Alert.Phase.STARTED) {
            alertSprite.spriteName = "notification";
            alertLabel.text = string.Empty;
        }
    }
	
	void Update ()
	{
        // show a alert sign on top of item logo and count number like downloads/upgrades available
        if (itemState != null && alertSprite.gameObject.activeSelf)
        {            
            if (itemState.shouldRefreshIcon)
            {
                if(alertSprite.gameObject.activeSelf)
                {
                    alertSprite.gameObject.SetActive(true);
                }
                
                initializeAlertIcon();
                itemState.shouldRefreshIcon = false;                
            }       
                        
            // Both bounds are in the UI camera's space, so their y values can be compared
            // directly.
            Bounds currentScrollViewBounds = itemShopGUI.currentScrollViewBounds;
            Bounds itemShopButtonBounds = NGUIMath.CalculateRelativeWidgetBounds(
                HQ.center.uiManager.uiCamera.transform, this.itemWidget.transform);            
            
            float distFromScrollViewTop = currentScrollViewBounds.max.y - itemShopButtonBounds.max.y;
            float distFromScrollViewBottom = currentScrollViewBounds.min.y - itemShopButtonBounds.min.y;
            // Example: with view y from -100 to 100 and card y from 10 to 50, the top gap is 50 (≥
            // 0) and the bottom gap is -110 (≤ 0), so the card is fully inside and its alert
            // counts as seen.
            if (distFromScrollViewTop >= 0 && distFromScrollViewBottom <= 0)
            {                
                itemState.alertSeen = true;
            }
            else if(itemState.alertSeen && !outOfSight)
            {                
                // outOfSight is set first, so a seen card leaving the view calls removeAlert only
                // once until something clears the flag.
                outOfSight = true;
                removeAlert();
            }
            else if(!itemState.alertSeen) {
                // Example: a card whose top is at 120 in a view topping at 100 gives a top gap of
                // -20, so it adds to the up arrow's count for this frame.
                if (distFromScrollViewTop < 0)
                {                    
                    HQ.center.uiManager.itemShopGUI.alertArrowUpGUI.addInvisibleItem();
                }   
                else if (distFromScrollViewBottom > 0)
                {                    
                    HQ.center.uiManager.itemShopGUI.alertArrowDownGUI.addInvisibleItem();
                }
            }
        }
        
        if (blinkStarted)
        {
            if (blinkFrame == 0)
            {
                blinkTimePassed = 0;
                Debug.Log("***************************************************************************");
            }
            else
            {
                blinkTimePassed += HQ.deltaTime;
            }
            
            // The frame advances only when the elapsed time passes one frame duration; the timer
            // then restarts at 0.
            if (blinkTimePassed > blinkFrameDuration) { blinkFrame ++; blinkTimePassed = 0; }

            if (blinkFrame != blinkLastFrame)
            {
                Debug.Log("frame:" + blinkFrame);
                blinkSprite.spriteName = "Power-Ready_0" + blinkFrame;
            }

            // After frame 9 is passed, the blink sprite is hidden and the animation stops.
            if (blinkFrame > blinkNumFrames)
            {
                blinkSprite.gameObject.SetActive(false);
                blinkStarted = false;
            }
        }
	}

    void LateUpdate()
    {
    }

    //create stats fields depending on how many stats will be shown
    public void createStatFields() {
		// counter starts at 1, so the first copy sits one widget width to the right of the
		// original.
		int counter = 1;
        // current row position
        int row = 0;

        GameObject lastStatsWidget = statsWidget.gameObject;
		UIWidget statsWidgetUIWidget = statsWidget.GetComponent<UIWidget>();

		// The original's top anchor is saved here and given back to each copy after it is placed.
		Transform anchorSavedTarget = statsWidgetUIWidget.topAnchor.target;
		float relativeSavedTopAnchor = statsWidgetUIWidget.topAnchor.relative;

        Debug.Log("Fill stats====" + this.name + " ==========");

        // With these bounds the loop runs once, with i = 2, making a single copy named
        // "StatsWidget2".
        for (int i = 2; i <= 2; i++) { 

			// Instantiate new copy
            GameObject statsCopy = Instantiate(statsWidget.gameObject, statsWidget.transform.position, statsWidget.transform.rotation) as GameObject;

			// Set Parent & Scale
            statsCopy.transform.parent = statsWidget.transform.parent;
            statsCopy.transform.localScale = statsWidget.transform.localScale;

			// ID
            statsCopy.name = "StatsWidget" + i;
            Debug.Log(statsCopy.name);

			// Get UIWidget and remove top anchors
            UIWidget copyWidget = statsCopy.GetComponent<UIWidget>();
            // The top anchor is cleared before bounds are measured and the widget is moved, so the
            // anchor does not pull the copy back while it is placed.
            copyWidget.topAnchor.target = null;

			// Get slot bounds
            Bounds bounds = copyWidget.CalculateBounds(transform);
            
            // Get slot position
            Vector3 slotPos = new Vector3 (statsWidget.transform.localPosition.x + counter * bounds.size.x, 
				statsWidget.transform.localPosition.y - row*bounds.size.y, 1);
            
            // Change its position
            statsCopy.transform.localPosition = slotPos;
            copyWidget.topAnchor.target = anchorSavedTarget;
            copyWidget.topAnchor.relative = relativeSavedTopAnchor;
                     
            counter++;

            // Check if we need to switch to the next row
            if(counter == statsInARow)
            {
                counter = 0;
                row ++;

                anchorSavedTarget = lastStatsWidget.transform;
                relativeSavedTopAnchor = 0;                
            }
            
            Debug.Log("slotPos: " + slotPos + "  localPos: " + statsCopy.transform.localPosition);
            
            lastStatsWidget = statsCopy;

        }
    }

    //fill itemStats list from itemState
    public void fillItemStats(ShopItemState itemState) {

        itemStats.Clear();
        // Stats come from the level before currentLevel, so a currentLevel of 3 reads levels[2]; 0
        // and 1 both read levels[0].
        int level = itemState.currentLevel == 0 ? 0 : itemState.currentLevel - 1;
        for (int i=0; i<itemState.definition.levels[level].stats.Count; i++) {
            ShopItemStat stat = itemState.definition.levels[level].stats[i];
            ItemStats itemStat = new ItemStats();
            itemStat.name = stat.name;
            itemStat.value1 = stat.value;
            // The next level's value is read only when one exists; for example, with 4 levels and
            // index 2, value2 comes from levels[3]. At the last level value2 stays empty. Stats
            // are matched by index, so the next level needs at least as many stats.
            if (level < itemState.definition.numLevels-1) {
                itemStat.value2 = itemState.definition.levels[level+1].stats[i].value;
            } else {
                itemStat.value2 = string.Empty;
            }
            itemStats.Add(itemStat);
        }
    }

	// Shows or hides stats depending on the currency and passed property.
	public void showStats(bool showStat, bool showUpgradeData) {
        for (int i=0; i<itemStats.Count; i++) {
            // Stat i is shown in the child named "StatsWidget" + (i + 1), so the first stat goes
            // to "StatsWidget1" and the second to the copy made by createStatFields.
            Transform statsTransform = transform.FindChild("StatsWidget" + (i+1));
            ItemShopStatsWidget widget = statsTransform.gameObject.GetComponent<ItemShopStatsWidget>();
            ItemStats stat = itemStats[i];
            stat.widget = widget;
            if (widget != null) {
                // Show stats?
                widget.gameObject.SetActive(showStat);
            
                // Ok now set up the variables


                widget.statNameLabel.text = stat.name + ": ";
                widget.statValue1Label.text = stat.value1;
                widget.arrowLabel.gameObject.SetActive(showStat && showUpgradeData);
                // An empty value2 leaves the label's old text in place; only its visibility
                // follows showStat and showUpgradeData.
                if (stat.value2 != string.Empty) widget.statValue2Label.text = stat.value2;
                widget.statValue2Label.gameObject.SetActive(showStat && showUpgradeData);
            }
        }

        // Everything else set to inactive
        for (int i=itemStats.Count; i < MAX_STATS; i++) {
            Transform statsTransform = transform.FindChild("StatsWidget" + (i+1));
            ItemShopStatsWidget widget = statsTransform.gameObject.GetComponent<ItemShopStatsWidget>();
            widget.gameObject.SetActive(false);
        }
    }

    //Start blink animation
    public void blink()
    {
        blinkStarted = true;
        // Starting at frame 1 skips the timer reset in Update, and blinkLastFrame = 0 makes the
        // first Update write the frame-1 sprite name.
        blinkFrame = 1;
        blinkLastFrame = 0;
        blinkTimePassed = 0;
        blinkSprite.gameObject.SetActive(true);
    }

	public void updateAnchors()
	{
	}
}
