/*
 * Builds and runs the scrolling list of purchasable offers in the in-app store panel, along with
 * its tab strip and its coin and gem counters. openShop anchors and layers the panel and toggles
 * the tab and header groups. A coroutine then updates the totals and calls fillShop, which reuses
 * the template row for the first item, clones the previous row for each later one and places the
 * rows at a fixed vertical step. After short delays the tabs are shown once, the remembered tab is
 * reloaded through switchToTab, the buy buttons get their enable rules and the panel slides in.
 * closeShop removes the back-button handler, slides the panel out and clears every row except the
 * template. The static realShopGUI and realShopIsOpen, the itemButtons list and the tab flags
 * carry the shared state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Json = fastJSON.JSON;
using Prime31;
using DG.Tweening;
using TabTale;

// Script controlling the GUI of the RealMoneyShop
public class RealMoneyShopGUI : MonoBehaviour {		
    /// <summary>
    /// Static handle to the instance, assigned in Start. WaitForFrame shows the tabs through it, so
    /// it must be set before a shop is filled.
    /// </summary>
    static public RealMoneyShopGUI realShopGUI = null;

    public GameObject confirmPanel;            // Dialog box for confirming a sale
    public GameObject templateButton;          // Template item button for creating new item buttons (populating the realmoneyshop)
    public GameObject scrollView;              // Scroll panel where the item buttons are created
    public GameObject switchShopPanel;

    public GameObject[] bigShop;               //array is bouth case buttons have been changed
    public GameObject[] miniShop;              //array is bouth case buttons have been changed
    /// <summary>
    /// Tab buttons indexed in Tab order. switchToTab resets entries 0 to 3 and lights the chosen
    /// one, and choosing ALLITEMS uses index 4.
    /// </summary>
    public GameObject[] shopTabs;              //Shop tabs

    public GameObject restoreButton;           // The restore button
    /// <summary>
    /// Static, so every instance shares it. Start finds it by child name and hides it.
    /// </summary>
    public static GameObject blockWaitForRespone;   // A transparent panel blocking input for anything but the receipt validation process in progress

    public TweenPosition      tweenPosRM;            // Reference to the TweenPosition script attached ot the sourounding panel (for sliding a new panel in)   
    public GameObject         tweenGroup;
    /// <summary>
    /// When true, filling and closing skip PlayForward and PlayReverse, so the panel appears and
    /// disappears without the slide.
    /// </summary>
    public bool tweenRMIfHideTabs;

    /// <summary>
    /// Rows currently built by fillShop, in sheet order, with the reused template first. The enable
    /// and refresh passes walk only this list, and clearShop empties it.
    /// </summary>
    private System.Collections.ArrayList itemButtons = new System.Collections.ArrayList();        // A list of the newly created item buttons
    private UIScrollView uiScroll;

    [HideInInspector]
    public GameObject lastBuyButtonClicked;

    /// <summary>
    /// Set in Start once BottomHolder is hidden, so that step does not run again.
    /// </summary>
    public bool scrollViewInitialized = false;

    public Bounds initialScrollViewBounds;	// The ColliderBounds for the first item in the RealMoneyShopScrollView (needed for resetting the view properly)

    private bool opening = false;
		
    public static bool realShopIsOpen;
    /// <summary>
    /// True while the tab buttons are active. switchToTab restyles tabs and reloads a sheet only
    /// when this is set; otherwise it only records the request.
    /// </summary>
    private bool tabsAreShow;
    /// <summary>
    /// Starts true and is cleared the first time WaitForFrame shows the tabs, so later fills
    /// neither reshow them nor replay the requested tab. closeShop sets it back to true.
    /// </summary>
    private bool tabsAreShowOnScrean = true;
    private bool adisready;

    /// <summary>
    /// Holds this object's UIPanel once openShop has run; its four edges are re-anchored there.
    /// </summary>
    public UIPanel anchoreTo;

    /// <summary>
    /// Scratch totals written by FillButtonData for the row being filled. Only the last matching
    /// award of each kind is kept.
    /// </summary>
    private int receiveGold;
    private int receiveGems;

    #region Invoke
    void Awake()
    {
    }

    /// <summary>
    /// Runs once when the component starts. It caches child references and hides the confirm panel,
    /// the input blocker and the restore button before any shop is opened.
    /// </summary>
    void Start()
    {
        restoreButton.SetActive(false);
        // RealMoneyShopGUI has been created so have it set itself up
        realShopGUI = this;

        // Deactivate the confirm panel
        confirmPanel.gameObject.SetActive(false);

        adisready = GameApplication.Instance.RewardedAds.IsReady;

        uiScroll = scrollView.GetComponent<UIScrollView>();

        blockWaitForRespone = transform.FindChild("BlockWaitForRespone").gameObject;
        blockWaitForRespone.SetActive(false);

        // Get a reference to the templatebutton
        templateButton = scrollView.transform.FindChild("RMItemButton1").gameObject;

        // The row found above is the one fillShop reuses as its first row and the one child
        // clearShop keeps, so its buy button is enabled here. This lookup replaces any inspector
        // value.
        templateButton.transform.FindChild("BuyButton").GetComponent<UIButton>().isEnabled = true;

        // Have we initialized the scroll view or not? Do so if we need
        if (!scrollViewInitialized)
        {
            // BottomHolder is hidden only while scrollViewInitialized is still false.
            GameObject bottomHolder = uiScroll.transform.FindChild("BottomHolder").gameObject;
            bottomHolder.SetActive(false);

            scrollViewInitialized = true;
        }
    }
    #endregion

    #region Invoke
  
    /// <summary>
    /// Activates the real money shop, clears any existing itembuttons and loads the specific realmoneyitemsheet
    /// </summary>
    public void openShop(Dictionary<string, RealMoneyItemDefinition> sheet, bool showTabs, string miniShopType)
    {
        // Each openShop adds one closeShop subscription to the back button and each closeShop
        // removes one, so opens and closes need to stay paired.
        EventManager.manager.onBackButtonClick += closeShop;

        gameObject.SetActive(true);

        opening = true;
        anchoreTo = gameObject.GetComponent<UIPanel>();

        GameObject anchorTo = null;

        // With tabs, the panel is anchored inside the item shop's RMStorePage. Without tabs it is
        // anchored to the UI root object itself.
        if (showTabs)
        {
            anchorTo = GameObject.Find("UI Root (2D)")
                .transform.FindChild("Camera")
                .transform.FindChild("ItemShopPanel")
                .transform.FindChild("RMStorePage").gameObject;
        }
        else
        {
            anchorTo = GameObject.Find("UI Root (2D)");
        }

        anchoreTo.SetAnchor(anchorTo.gameObject);

        // Relative 1 on the right and top edges and 0 on the left and bottom pins each edge to the
        // matching edge of the target, so the panel spans the target.
        anchoreTo.rightAnchor.target = anchorTo.transform;
        anchoreTo.rightAnchor.relative = 1;

        anchoreTo.leftAnchor.target = anchorTo.transform;
        anchoreTo.leftAnchor.relative = 0;

        anchoreTo.topAnchor.target = anchorTo.transform;
        anchoreTo.topAnchor.relative = 1;

        anchoreTo.bottomAnchor.target = anchorTo.transform;
        anchoreTo.bottomAnchor.relative = 0;

        // Tabbed mode drops the panel 200 units and keeps the scroll view one depth above the
        // switch panel. Standalone mode lifts both to depth 160 and moves tweenGroup to world y
        // -630.
        if (showTabs)
        {
            gameObject.transform.localPosition = new Vector3(0, -200, 0);

            scrollView.GetComponent<UIPanel>().depth = 7;
            switchShopPanel.GetComponent<UIPanel>().depth = 6;
        }
        else
        {
            gameObject.transform.localPosition = new Vector3(0, 0, 0);
            tweenGroup.transform.position = new Vector3(0, -630, 0);

            scrollView.GetComponent<UIPanel>().depth = 160;
            switchShopPanel.GetComponent<UIPanel>().depth = 160;
        }
        // Applies the new anchor targets now rather than waiting for the panel's next update.
        anchoreTo.UpdateAnchors();

        // While the tabbed shop opens, the tabs are hidden (showTabs true passes false here), and
        // WaitForFrame shows them after the fill. After that first time this step is skipped until
        // closeShop resets the flag.
        if (tabsAreShowOnScrean)
        {
            SetShopTabs(!showTabs);
        }

        // The big-shop group shows only with tabs, the mini-shop group only without them.
        SetBigShop(showTabs);
        SetMiniShop(!showTabs, miniShopType);

        // Defers the totals and the list building to the end of the frame, after the activation
        // and anchor changes above.
        StartCoroutine(WaitFrame(sheet));
    }

    IEnumerator WaitFrame(Dictionary<string, RealMoneyItemDefinition> sheet)
    {
        yield return new WaitForEndOfFrame();

        UpdateMoney();
        fillShop(sheet);

    }

    /// <summary>
    /// tabsAreShow is updated even when the store object is missing, but the buttons are toggled
    /// only when it exists.
    /// </summary>
    public void SetShopTabs(bool state)
    {
        tabsAreShow = state;

        if (RealMoneyShop.realMoneyShop != null)
        {
            for (int i = 0; i < shopTabs.Length; i++)
            {
                shopTabs[i].SetActive(state);
            }
        }
       
    }

    /// <summary>
    /// Does nothing when the store object is missing, unlike SetMiniShop.
    /// </summary>
    public void SetBigShop(bool state)
    {
        if (RealMoneyShop.realMoneyShop != null)
        {
            for (int i = 0; i < bigShop.Length; i++)
            {
                bigShop[i].SetActive(state);
            }
        }
            
    }

    /// <summary>
    /// Each entry whose name contains Label gets a title: "coins" gives Coins, "gems" gives Gems,
    /// and any other type clears it. All entries then take the same active state.
    /// </summary>
    void SetMiniShop(bool state, string miniShopType)
    {
        for(int i = 0; i < miniShop.Length; i ++)
        {
            if(miniShop[i].name.Contains("Label"))
            {
                miniShop[i].GetComponent<UILabel>().text = string.Empty;

                if(miniShopType == "coins")
                {
                    miniShop[i].GetComponent<UILabel>().text = "Coins";
                }
                else if(miniShopType == "gems")
                {
                    miniShop[i].GetComponent<UILabel>().text = "Gems";
                }
            }

            miniShop[i].SetActive(state);
        }
    }
		
    /// <summary>
    /// Writes the current gold and gem totals into the store's counter labels. Nothing happens
    /// without the store object, and a missing child path throws on .gameObject.
    /// </summary>
    public void UpdateMoney()
    {
        if (RealMoneyShop.realMoneyShop != null)
        {
            GameObject goldLabelHolder = RealMoneyShop.realMoneyShop.transform.FindChild("goldTotal/RMgoldLabel").gameObject;
            UILabel goldLabel = goldLabelHolder.GetComponent<UILabel>();
            goldLabel.text = HQ.center.currency.gold.ToString();

            GameObject gemLabelHolder = RealMoneyShop.realMoneyShop.transform.FindChild("gemTotal/RMgemLabel").gameObject;
            UILabel gemLabel = gemLabelHolder.GetComponent<UILabel>();
            gemLabel.text = HQ.center.currency.gems.ToString();
        }
    }

    /// <summary>
    /// Destroys every scroll-view child except the template row, then empties itemButtons. Destroy
    /// takes effect at the end of the frame, so the child count read before the loop stays valid
    /// while iterating.
    /// </summary>
    public void clearShop()
    {
        //if only the RM Shop panel is open  clear shop
        if (RealMoneyShop.realMoneyShop != null)
        {
            Transform rmScrollView = scrollView.transform;
            int numChildren = rmScrollView.childCount;

            for (int i = 0; i < numChildren; i++)
            {
                GameObject child = rmScrollView.GetChild(i).gameObject;
                if (child != templateButton)
                {
                    Destroy(child);          // Destroy the child
                }
                else
                {
                    // Reaching the template re-enables the rows still in itemButtons, which
                    // happens before the list is cleared below.
                    SetEnabledForAllButtons(true);
                }
            }

            itemButtons.Clear();
        }
    }

// Force close the RealMoneyShop
    public void closeShop()
    {
        EventManager.manager.onBackButtonClick -= closeShop;

        if (RealMoneyShop.realMoneyShop != null)
        {
            // Slides the panel back unless tweenRMIfHideTabs is set. realShopIsOpen is cleared
            // before DestroyShop so that its guard passes.
            if (!tweenRMIfHideTabs)
            {
                tweenPosRM.PlayReverse();
            }
            realShopIsOpen = false;
            DestroyShop();
            // Lets the next fill show the tabs and replay requestedTab again.
            tabsAreShowOnScrean = true;
        }

        // Reset even when the store object is missing.
        RealMoneyShop.rmcalledfromlocation = RealMoneyShop.RMCalledFromLocation.NONE;
    }

    /// <summary>
    /// Tears down only while realShopIsOpen is false. It clears the rows, deactivates this object
    /// and has RealMoneyShop close the store.
    /// </summary>
    public void DestroyShop()
    {
        if (!realShopIsOpen)
        {
            realShopIsOpen = false;

            clearShop();
            gameObject.SetActive(false);
            RealMoneyShop.closeRealMoneyStore();
        }
    }

    // Fill the new store with items
    public void fillShop(Dictionary<string,RealMoneyItemDefinition> realMoneyItemDefinitions)
    {
        UIScrollView uiScrollView = scrollView.GetComponent<UIScrollView>();
        // The template is looked up again through the store's path. This variable then moves on to
        // each newly built row, which becomes the source of the next clone.
        GameObject templateButtonComponent = RealMoneyShop.realMoneyShop.transform.FindChild("GroupToMove/RealMoneyShopScrollView").Find("RMItemButton1").gameObject;

        // An empty sheet hides the template and leaves no rows. The enable pass here touches the
        // previous rows just before clearShop removes them.
        if (realMoneyItemDefinitions.Count == 0)
        {
            SetEnabledForAllButtons(true);
            templateButtonComponent.SetActive(false);
            clearShop();
            uiScrollView.ResetPosition();
        }
        else
        {
            SetEnabledForAllButtons(true);
            templateButtonComponent.SetActive(true);
            // Updates the template sprite and its anchors before drawingDimensions is read below.
            templateButtonComponent.GetComponent<UISprite>().Update();
            templateButtonComponent.GetComponent<UISprite>().UpdateAnchors();
            clearShop();
            uiScrollView.ResetPosition();
            
            int index = 0;

            UISprite spriteComponent = templateButtonComponent.GetComponent<UISprite>();

            // The step between rows is twice the y value of the template's drawingDimensions.
            // Example: with y = -60 the step is -120, so rows land at y0, y0 - 120 and y0 - 240
            // from the template's start y0.
            float incrementY = spriteComponent.drawingDimensions.y * 2;
            float currY = templateButtonComponent.transform.localPosition.y;

            // 1-based counter. It selects the template for the first item and names the clones
            // RMItemButton2, RMItemButton3 and so on.
            int rollingCount = 1;
            foreach (KeyValuePair<string, RealMoneyItemDefinition> pair in realMoneyItemDefinitions)
            {
                GameObject newButton;

                // The first item reuses the cached template instead of cloning it. Clearing its
                // top and bottom anchor targets keeps the y set below from being re-anchored.
                if (rollingCount == 1)
                {
                    newButton = templateButton;
                    UISprite templateWidget = templateButton.GetComponents<UISprite>()[0];
                    templateWidget.UpdateAnchors();

                    templateWidget.bottomAnchor.target = null;
                    templateWidget.topAnchor.target = null;            
                }
                else
                {
                    // Clones the previous row at its world position and rotation, then reparents
                    // it under the same scroll view. Local scale is copied because assigning
                    // transform.parent keeps the world transform.
                    newButton = Instantiate(templateButtonComponent, templateButtonComponent.transform.position, templateButtonComponent.transform.rotation) as GameObject;
                    newButton.transform.parent = templateButtonComponent.transform.parent;
                    newButton.transform.localScale = templateButtonComponent.transform.localScale;
                    newButton.name = "RMItemButton" + rollingCount.ToString();

                    UISprite newButtonWidget = newButton.GetComponents<UISprite>()[0];

                    newButtonWidget.bottomAnchor.target = null;
                    newButtonWidget.topAnchor.target = null;   
                }

                // Fill the button with item data (state)
                FillButtonData(newButton, pair.Value);
                // Rows are appended in the dictionary's enumeration order, which is also their
                // on-screen order.
                itemButtons.Add(newButton);

                // Move the new button a bit down (one height down) each time
                Vector3 modifiedPosition = new Vector3(newButton.transform.localPosition.x, currY, newButton.transform.localPosition.z);
                newButton.transform.localPosition = modifiedPosition;

                // Kepp the most recent button for the next iteration
                templateButtonComponent = newButton;			

                // Increment positions for the items
                currY += incrementY;

                rollingCount ++;
            }

            // Resets the scroll position again once all rows exist, then applies the per-item
            // enable rules.
            uiScrollView.ResetPosition();
            TestForAllButtonsEnable();
        }

        // Both coroutines start after either branch, including an empty sheet.
        StartCoroutine(WaitFrameForShopToOpen());
        StartCoroutine(WaitForFrame());
    }

    /// <summary>
    /// Waits three end-of-frames, then re-applies the enable rules and slides the panel in unless
    /// tweenRMIfHideTabs is set.
    /// </summary>
    IEnumerator WaitFrameForShopToOpen()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        TestForAllButtonsEnable();

        if (!tweenRMIfHideTabs)
        {
            tweenPosRM.PlayForward();
        }
    }

    /// <summary>
    /// After one end-of-frame plus 0.1 s, shows the tabs the first time only and replays
    /// requestedTab, which reloads that tab's sheet through switchToTab.
    /// </summary>
    IEnumerator WaitForFrame()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.1f);

        if (tabsAreShowOnScrean)
        {
            tabsAreShowOnScrean = false;

            realShopGUI.SetShopTabs(true);

            switchToTab(requestedTab);
        }
    }
    #endregion						

    #region onlysamescreen
    // Called when an buybutton has been clicked (mouse up),
    // save the clicked buy-button and start buying the item
    void onClickHandler(GameObject buttonClicked)
    {
	    // Records the pressed button in lastBuyButtonClicked, then starts the purchase with the
	    // item id that FillButtonData stored on it and the source tag rm_store.
	    RealMoneyShopConfirmPanelGUI confirmGUI = confirmPanel.GetComponent<RealMoneyShopConfirmPanelGUI>();
	  
	    RealMoneyShopBuyButtonGUI rmBuyButtonGUI = buttonClicked.GetComponent<RealMoneyShopBuyButtonGUI>();
		RealMoneyShopButtonGUI rmButtonGUI = buttonClicked.transform.parent.GetComponent<RealMoneyShopButtonGUI>();
	    
	    // Save the clicked buy-button
	    lastBuyButtonClicked = buttonClicked;

		RealMoneyShop.BuyItem(rmBuyButtonGUI.itemState.id, "rm_store");
     }

    IEnumerator WaitMeFrame(string itemId)
    {
        yield return new WaitForEndOfFrame();
    }

    void onSwitchHandler(GameObject buttonClicked)
    {
    }

    #endregion

    #region onlydifferentscreen

    /// <summary>
    /// Logs the open, then loads the coins sheet from the map counter. COINS is recorded, but the
    /// tab is restyled and reloaded only if tabs are already showing.
    /// </summary>
    public void onCoinPlusButtonClickHandler()
    {
        SendGAEvents.instanc.OpenRMStore("counter");
        RealMoneyShop.LoadRealMoneyStore(Sheets.realCoinsItemSheetClone, RealMoneyShop.RMCalledFromLocation.MAP_PLUS_BUTTON, false, false, "coins", false);

        switchToTab(Tab.COINS);
    }

    /// <summary>
    /// Same flow as the coin handler, using the gems sheet and the GEMS tab.
    /// </summary>
    public void onGemsPlusButtonClickHandler()
    {
        SendGAEvents.instanc.OpenRMStore("counter");
        RealMoneyShop.LoadRealMoneyStore(Sheets.realGemsItemSheetClone, RealMoneyShop.RMCalledFromLocation.MAP_PLUS_BUTTON, false, false, "gems", false);

        switchToTab(Tab.GEMS);
    }

    /// <summary>
    /// The order matches the shopTabs indexes used in switchToTab: COINS 0, GEMS 1, HERO 2, EXTRAS
    /// 3, ALLITEMS 4.
    /// </summary>
    public enum Tab
    {
        COINS,
        GEMS,
        HERO,
        EXTRAS,
        ALLITEMS,
    };

    /// <summary>
    /// Stored even while the tabs are hidden, so WaitForFrame can replay it once they appear.
    /// Starts on EXTRAS.
    /// </summary>
    private Tab requestedTab = Tab.EXTRAS;

    /// <summary>
    /// Always stores the request. With tabs showing, it resets entries 0 to 3 to their unlit sprite
    /// and default label colour, plays the button sound, lights the chosen tab with a white label
    /// and loads that tab's sheet.
    /// </summary>
    public void switchToTab(Tab buttonClicked)
    {
        requestedTab = buttonClicked;
        if (tabsAreShow)
        {
            for (int i = 0; i < shopTabs.Length; i ++)
            {
                if (i == 0)
                {
                    shopTabs[i].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_01";
                    shopTabs[i].gameObject.transform.FindChild("Label").GetComponent<UILabel>().color = new Color(0.96f, 0.8f, 0.223f);
                }
                if (i == 1)
                {
                    shopTabs[i].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_02";
                    shopTabs[i].gameObject.transform.FindChild("Label").GetComponent<UILabel>().color = new Color(0.96f, 0.8f, 0.223f);
                }
                if (i == 2)
                {
                    shopTabs[i].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_02";
                    shopTabs[i].gameObject.transform.FindChild("Label").GetComponent<UILabel>().color = new Color(0.96f, 0.8f, 0.223f);
                }
                if (i == 3)
                {
                    shopTabs[i].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_01";
                    shopTabs[i].gameObject.transform.FindChild("Label").GetComponent<UILabel>().color = new Color(0.96f, 0.8f, 0.223f);
                }
            }
            AudioController.Play("button");

            switch (buttonClicked)
            {
                case Tab.COINS:
                    // COINS, GEMS and HERO also store their index in the item shop's lastTabClict
                    // and pass the same sheet to its SetRealMoneyStore. EXTRAS stores its index
                    // without that call, and ALLITEMS does neither.
                    shopTabs[0].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_01_lit";
                    HQ.center.uiManager.itemShopGUI.lastTabClict = 0;
                    shopTabs[0].gameObject.transform.FindChild("Label").GetComponent<UILabel>().color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);

                    RealMoneyShop.LoadRealMoneyStore(Sheets.realCoinsItemSheet.realMoneyItemDefinitions, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, true, true, "coins", false);
                    HQ.center.uiManager.itemShopGUI.SetRealMoneyStore(Sheets.realCoinsItemSheet.realMoneyItemDefinitions, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, true, true, "coins", false);
                    SendGAEvents.instanc.ClickOnCoinsTab();
                    break;
                case Tab.GEMS:
                    shopTabs[1].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_02_lit";
                    HQ.center.uiManager.itemShopGUI.lastTabClict = 1;
                    shopTabs[1].gameObject.transform.FindChild("Label").GetComponent<UILabel>().color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);

                    RealMoneyShop.LoadRealMoneyStore(Sheets.realGemsItemSheet.realMoneyItemDefinitions, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, true, true, "coins", false);
                    HQ.center.uiManager.itemShopGUI.SetRealMoneyStore(Sheets.realGemsItemSheet.realMoneyItemDefinitions, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, true, true, "coins", false);
                    SendGAEvents.instanc.ClickOnGemsTab();
                    break;
                case Tab.HERO:
                    shopTabs[2].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_02_lit";
                    HQ.center.uiManager.itemShopGUI.lastTabClict = 2;
                    shopTabs[2].gameObject.transform.FindChild("Label").GetComponent<UILabel>().color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);

                    RealMoneyShop.LoadRealMoneyStore(Sheets.realHeroSheetClone, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, true, true, "coins", false);
                    HQ.center.uiManager.itemShopGUI.SetRealMoneyStore(Sheets.realHeroSheetClone, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, true, true, "coins", false);
                    SendGAEvents.instanc.ClickOnHeroesTab();
                    break;
                case Tab.EXTRAS:
                    shopTabs[3].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_01_lit";
                    HQ.center.uiManager.itemShopGUI.lastTabClict = 3;
                    shopTabs[3].gameObject.transform.FindChild("Label").GetComponent<UILabel>().color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);

                    RealMoneyShop.LoadRealMoneyStore(Sheets.realBoosterItemSheetClone, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, false, true, "coins", false);
                    SendGAEvents.instanc.ClickOnUpgradesTab();
                    break;
                // Lights shopTabs[4], so the array needs five entries when this tab is chosen.
                case Tab.ALLITEMS:
                    shopTabs[4].GetComponent<UISprite>().spriteName = "nav_sub_rm_btn_01_lit";
                    shopTabs[4].gameObject.transform.FindChild("Label").GetComponent<UILabel>().color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);

                    RealMoneyShop.LoadRealMoneyStore(Sheets.realMoneyAllItems, RealMoneyShop.RMCalledFromLocation.MAP_RM_SHOP, false, true, "coins", false);
                    break;
                default:
                    break;
            }
        }	
    }

    /// <summary>
    /// Shows the tab's AlertSprite child when checkAlerts returns an alert for the given kind, and
    /// hides it otherwise.
    /// </summary>
    void checkTabAlerts(GameObject tabButton, Alert.Kind alertKind)
    {
        GameObject alertSpriteHolder = tabButton.transform.FindChild("AlertSprite").gameObject;
        bool hasAlert = HQ.center.checkAlerts(alertKind, "", "") != null;
        alertSpriteHolder.SetActive(hasAlert);
    }

    /// <summary>
    /// Looks up the item's alert by kind and name. Only when the item is marked seen does it clear
    /// the seen and raised flags and remove that alert.
    /// </summary>
    public void removeAlertIfSeen(ShopItemState itemState)
    {
        Alert alertItem = HQ.center.checkAlerts(itemState.alertKind, itemState.definition.name, "");
        if (itemState.alertSeen)
        {
            itemState.alertSeen = false;
            itemState.alertRaised = false;
            HQ.center.alerts.Remove(alertItem);
        }
    }

    #endregion

    #region Update

    void Update()
    {
    }

    #endregion Update

    #region Invoke
    // Refresh the all the items with the current item states (e.g. after a purchase or an achievement unlock)
    public void RefreshRMItems()
    {
        // Each row is rebuilt from the definition that FillButtonData stored on its BuyButton, so
        // rows keep their items and only text, price and icons change. Every FillButtonData call
        // also re-anchors all rows.
        foreach (GameObject rmItemButton in itemButtons)
        {
			GameObject buyButton = rmItemButton.transform.FindChild("BuyButton").gameObject;
			RealMoneyShopBuyButtonGUI buyButtonGUI = buyButton.GetComponent<RealMoneyShopBuyButtonGUI>();
        	FillButtonData(rmItemButton, buyButtonGUI.itemState);
        }
    }
    #endregion

    #region Invoke

    /// <summary>
    /// Needs all eleven named parts on every row (PriceLabel sits under BuyButton), or .gameObject
    /// throws. Each widget updates its anchors, runs its update and is told its parent changed,
    /// then the scroll panel is refreshed.
    /// </summary>
    public void RefreshAnchorsRMItems()
    {
        foreach (GameObject rmItemButton in itemButtons)
        {
            GameObject _itemIcon = rmItemButton.transform.FindChild("ItemIcon").gameObject;
            GameObject _nameLabel = rmItemButton.transform.FindChild("NameLabel").gameObject;
            GameObject _rewardLabel = rmItemButton.transform.FindChild("RewardLabel").gameObject;
            GameObject _buyButton = rmItemButton.transform.FindChild("BuyButton").gameObject;
            GameObject _priceLabel = _buyButton.transform.FindChild("PriceLabel").gameObject;
            GameObject _descriptionLabel = rmItemButton.transform.FindChild("DescriptionLabel").gameObject;
            GameObject _buyLabel = rmItemButton.transform.FindChild("BuyLabel").gameObject;
            GameObject _goldIcon = rmItemButton.transform.FindChild("GoldIcon").gameObject;
            GameObject _gemIcon = rmItemButton.transform.FindChild("GemIcon").gameObject;

            GameObject _videoMessage = rmItemButton.transform.FindChild("PlayLabel").gameObject;
            GameObject _cameraIcon = rmItemButton.transform.FindChild("cameraIcon").gameObject;

            _itemIcon.GetComponent<UISprite>().UpdateAnchors();
            _itemIcon.GetComponent<UISprite>().Update();
            _itemIcon.GetComponent<UISprite>().ParentHasChanged();

            _nameLabel.GetComponent<UILabel>().UpdateAnchors();
            _nameLabel.GetComponent<UILabel>().Update();
            _nameLabel.GetComponent<UILabel>().ParentHasChanged();

            _rewardLabel.GetComponent<UILabel>().UpdateAnchors();
            _rewardLabel.GetComponent<UILabel>().Update();
            _rewardLabel.GetComponent<UILabel>().ParentHasChanged();


            _buyButton.GetComponent<UISprite>().UpdateAnchors();
            _buyButton.GetComponent<UISprite>().Update();
            _buyButton.GetComponent<UISprite>().ParentHasChanged();

            _priceLabel.GetComponent<UILabel>().UpdateAnchors();
            _priceLabel.GetComponent<UILabel>().Update();
            _priceLabel.GetComponent<UILabel>().ParentHasChanged();


            _descriptionLabel.GetComponent<UILabel>().UpdateAnchors();
            _descriptionLabel.GetComponent<UILabel>().Update();
            _descriptionLabel.GetComponent<UILabel>().ParentHasChanged();

            _buyLabel.GetComponent<UILabel>().UpdateAnchors();
            _buyLabel.GetComponent<UILabel>().Update();
            _buyLabel.GetComponent<UILabel>().ParentHasChanged();

            _goldIcon.GetComponent<UISprite>().UpdateAnchors();
            _goldIcon.GetComponent<UISprite>().Update();
            _goldIcon.GetComponent<UISprite>().ParentHasChanged();

            _gemIcon.GetComponent<UISprite>().UpdateAnchors();
            _gemIcon.GetComponent<UISprite>().Update();
            _gemIcon.GetComponent<UISprite>().ParentHasChanged();

            _videoMessage.GetComponent<UILabel>().UpdateAnchors();
            _videoMessage.GetComponent<UILabel>().Update();
            _videoMessage.GetComponent<UILabel>().ParentHasChanged();

            _cameraIcon.GetComponent<UISprite>().UpdateAnchors();
            _cameraIcon.GetComponent<UISprite>().Update();
            _cameraIcon.GetComponent<UISprite>().ParentHasChanged();
        }
        scrollView.GetComponent<UIPanel>().Refresh();
    }
    #endregion

    #region Invoke
    // Enable or disable all buy buttons
    public void SetEnabledForAllButtons(bool enabled)
    {
        // Touches only rows in itemButtons. Each row's UIButton and its BuyButton get the same
        // state, the buy button's default colour becomes white and the row colour is refreshed at
        // once.
        foreach (GameObject rmItemButton in itemButtons)
        {
            UIButton itemButton = rmItemButton.GetComponent<UIButton>();

            itemButton.isEnabled = enabled;

            itemButton.transform.Find("BuyButton").GetComponent<UIButton>().isEnabled = enabled;
            itemButton.transform.Find("BuyButton").GetComponent<UIButton>().defaultColor = Color.white;
            itemButton.UpdateColor(enabled, false);
        }
    }

    /// <summary>
    /// Coin rows follow the parameter, except VideoCoins, whose buy button is enabled and coloured
    /// by rewarded-ad readiness at call time. Any non-coin row calls SetEnabledForAllButtons(true),
    /// which enables every listed row.
    /// </summary>
    public void TestForAllButtonsEnable(bool enabled = true)
    {
        foreach (GameObject rmItemButton in itemButtons)
        {
            UIButton itemButton = rmItemButton.GetComponent<UIButton>();

            if (rmItemButton.transform.FindChild("BuyButton").GetComponent<RealMoneyShopBuyButtonGUI>().itemState.kind == (int)RealMoneyItemSheetUtil.Kind.COINS)
            {
                if (rmItemButton.transform.FindChild("BuyButton").GetComponent<RealMoneyShopBuyButtonGUI>().itemState.id == "VideoCoins")
                {
                    itemButton.transform.Find("BuyButton").GetComponent<UIButton>().isEnabled = GameApplication.Instance.RewardedAds.IsReady;
                    itemButton.transform.Find("BuyButton").GetComponent<UIButton>().UpdateColor(GameApplication.Instance.RewardedAds.IsReady, !GameApplication.Instance.RewardedAds.IsReady);
                }
                else
                {
                    itemButton.transform.Find("BuyButton").GetComponent<UIButton>().isEnabled = enabled;
                    itemButton.transform.Find("BuyButton").GetComponent<UIButton>().UpdateColor(enabled, false);
                }
            }
            else
            {
                SetEnabledForAllButtons(true);
            }          
        }
    }

    // Fill a given item button with corresponding data according to state
    public void FillButtonData(GameObject button, RealMoneyItemDefinition itemState)
    {
        // Needs the same named children as RefreshAnchorsRMItems.
        GameObject icon      = button.transform.FindChild("ItemIcon").gameObject;
        GameObject buyButton = button.transform.FindChild("BuyButton").gameObject;
        GameObject descLabel = button.transform.FindChild("DescriptionLabel").gameObject;
        GameObject nameLabel = button.transform.FindChild("NameLabel").gameObject;

        GameObject buyLabel  = button.transform.FindChild("BuyLabel").gameObject;
        GameObject priceLabel = buyButton.transform.FindChild("PriceLabel").gameObject;
        GameObject rewardLabel = button.transform.FindChild("RewardLabel").gameObject;
        GameObject videoMessageLabel = button.transform.FindChild("PlayLabel").gameObject;
        GameObject cameraIcon = button.transform.FindChild("cameraIcon").gameObject;

        // Set the item state on the 'button'
        RealMoneyShopButtonGUI buttonGUI           = button.GetComponent<RealMoneyShopButtonGUI>();
        buttonGUI.itemState            = itemState;

        // Set the item state on the buy button
        RealMoneyShopBuyButtonGUI buyButtonGUI     = buyButton.GetComponent<RealMoneyShopBuyButtonGUI>();
        // The definition goes on both the row and its buy button. Purchases and RefreshRMItems
        // read it from the buy button.
        buyButtonGUI.itemState                   = itemState;

        bool locked = false;
        
        // Set the sprite
        UISprite sprite       = icon.GetComponent<UISprite>();
        sprite.spriteName     = itemState.iconName;

        UILabel priceLabelComponent = priceLabel.GetComponent<UILabel> ();
        // The item id must be an InAppType member name, or Enum.Parse throws. The localized price
        // is written back into the definition and shown, with $ 0.99 shown when it comes back
        // empty.
        InAppType temp = (InAppType)System.Enum.Parse(typeof(InAppType), itemState.id);
        itemState.price = GameApplication.Instance.BillingService.GetLocalizedPriceString (InApps.GetName(temp));
        priceLabelComponent.text = itemState.price != string.Empty ? itemState.price : "$ 0.99";

        UILabel desLabelComponent = descLabel.GetComponent<UILabel>();
        UIButton bbUiButtonComponent = buyButton.GetComponent<UIButton>();

        // locked stays false here, so the real item name is always shown.
        nameLabel.GetComponent<UILabel>().text = locked ? "?????????" : itemState.name;

        // The VideoCoins row gets the green button, camera icon and play label in place of the buy
        // and price labels. Every other row gets the gold button.
        if (itemState.id == "VideoCoins")
        {
            buyLabel.SetActive(false);
            priceLabel.SetActive(false);
            cameraIcon.SetActive(true);

            buyButton.GetComponent<UISprite> ().spriteName = "shop_btn_green";
            videoMessageLabel.SetActive(true);
        }
        else
        {
            videoMessageLabel.SetActive(false);
            cameraIcon.SetActive(false);

            buyButton.GetComponent<UISprite> ().spriteName = "shop_btn_gold";
            buyLabel.SetActive(true);
            priceLabel.SetActive(true);
        }

        // Icons change only for the award kinds present, so a row without a coin award keeps its
        // current GoldIcon state.
        receiveGold = receiveGems = 0;
        foreach ( RealMoneyAward _award in itemState.Award)
        {
           
            if (_award.kind == (int)RealMoneyAward.Kind.Coins)
            {
                // HERO and BOOSTER rows never show the currency icons. Other rows show an icon
                // only for a positive amount.
                if (itemState.kind == (int)RealMoneyItemSheetUtil.Kind.HERO || itemState.kind == (int)RealMoneyItemSheetUtil.Kind.BOOSTER)
                {
                    button.transform.FindChild("GoldIcon").gameObject.SetActive(false);
                }
                else
                {
                    button.transform.FindChild("GoldIcon").gameObject.SetActive(_award.amount > 0);
                }

                // Overwritten for each award, so with two coin awards the later amount wins.
                receiveGold = _award.amount;

            }

            if (_award.kind == (int)RealMoneyAward.Kind.Gems)
            {
                if (itemState.kind == (int)RealMoneyItemSheetUtil.Kind.HERO || itemState.kind == (int)RealMoneyItemSheetUtil.Kind.BOOSTER)
                {
                    button.transform.FindChild("GemIcon").gameObject.SetActive(false);          
                }
                else
                {
                    button.transform.FindChild("GemIcon").gameObject.SetActive(_award.amount > 0);
                }
                               
                receiveGems = _award.amount;
            }
        }

        // Boosters and heroes show the description. All other kinds show the reward amount.
        if (itemState.kind == (int)RealMoneyItemSheetUtil.Kind.BOOSTER)
        {
            descLabel.gameObject.SetActive(true);
            rewardLabel.gameObject.SetActive(false);
        }
        else if(itemState.kind == (int)RealMoneyItemSheetUtil.Kind.HERO)
        {
            descLabel.gameObject.SetActive(true);
            rewardLabel.gameObject.SetActive(false);
        }
        else
        {
            descLabel.gameObject.SetActive(false);
            rewardLabel.gameObject.SetActive(true);
        }

        // Shows the larger of the two totals with n0 formatting. Example: 5000 gold and 0 gems
        // gives 5,000 in a culture using commas. Equal totals show the gem value.
        if (rewardLabel.gameObject.activeInHierarchy)
            rewardLabel.GetComponent<UILabel>().text = receiveGold > receiveGems ? receiveGold.ToString("n0") : receiveGems.ToString("n0");

        desLabelComponent.text = itemState.description;

        // Re-anchors every listed row, not only this one.
        RefreshAnchorsRMItems();
     }
    #endregion
}
