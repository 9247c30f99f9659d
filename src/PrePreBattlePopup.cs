/*
 * Drives a pre-battle popup for a map location. openPanel stores the popup definition, subscribes
 * to the back button, builds the enemy list from the current wave set and fills the labels,
 * sprites and reward amounts. The player then fights through onFight or backs out through
 * onCloseEventHandler. Both paths end in closePanel, which unsubscribes the back handler, hides
 * the tutorial arrow and deactivates the popup.
 */
using UnityEngine;
using System.Collections.Generic;


public class PrePreBattlePopup: MonoBehaviour {
    
    public UILabel islandNameLabel;
    public UILabel islandDescLabel;
    public PrePrePopupEnemyList enemyListGUI;
    public UILabel goalLabel;
    [HideInInspector] public UILabel gemsLabel;
    [HideInInspector] public UILabel goldLabel;
    public UISprite heroSprite;
    public UISprite shopItemSprite;
    public UIPanel twoRewardsPanel;    
    public UIPanel threeRewardsPanel;    
    public Map map;
    public GameObject fightTutorialArrow;

    [HideInInspector] public bool itemListsFilled = false;
    [HideInInspector] public bool framePassedAfterListFilling = false;
    private PrePrePopupDef popupDef;
    private List<PrePrePopupItemDefinition> enemyDefList = new List<PrePrePopupItemDefinition>();
    private PopupSlideInSlideOut slideInOutManager;
    /// <summary>
    /// Cached original goal label color; it starts as the default Color so fillGUI can tell it has
    /// not been captured yet.
    /// </summary>
    private Color goalTextColor = new Color();

    void OnEnable() {
        twoRewardsPanel.gameObject.SetActive( false );
        threeRewardsPanel.gameObject.SetActive( false );
    }

    void OnDisable()  {
        itemListsFilled = false;
    }

    void Start () {

    }

    public void rebuildAllLists() {
        itemListsFilled = false;
        enemyListGUI.rebuildList();
    }
    
    void Update () {
       
       
    }
    
    public void fillGUI() {

        islandNameLabel.text = popupDef.islandDescriptiveName.ToUpper();
        islandDescLabel.text = popupDef.islandDesc;
        goalLabel.text = popupDef.goal;
        // The label's color is copied only while the cache still equals the default Color, so the
        // first fill records the label's own color, which later fills restore after showing red.
        if ( goalTextColor.Equals( new Color() ) ) {
            goalTextColor = goalLabel.color;
        }
        // A game mod other than NONE turns the goal red, except at the listed locations, where it
        // keeps the cached color.
        goalLabel.color = popupDef.gameMod == PrePrePopupDef.GameMod.NONE ? goalTextColor : Color.red;
        if (popupDef.locationName =="playerBase" || popupDef.locationName =="Island_3" || popupDef.locationName =="Island_2" || popupDef.locationName =="Island_3")
                goalLabel.color = goalTextColor;
        
                                                         
        twoRewardsPanel.gameObject.SetActive( popupDef.unlockItemKind == PrePrePopupDef.UnlockItemKind.NONE );
        threeRewardsPanel.gameObject.SetActive( !(popupDef.unlockItemKind == PrePrePopupDef.UnlockItemKind.NONE) );
        if ( popupDef.unlockItemKind != PrePrePopupDef.UnlockItemKind.NONE ) {
            heroSprite.gameObject.SetActive( popupDef.unlockItemKind == PrePrePopupDef.UnlockItemKind.HERO );
            shopItemSprite.gameObject.SetActive( popupDef.unlockItemKind == PrePrePopupDef.UnlockItemKind.SHOP_ITEM );
            if ( popupDef.unlockItemKind == PrePrePopupDef.UnlockItemKind.HERO ) {
                heroSprite.spriteName = popupDef.rewardItemSpriteName;
            } else {
                shopItemSprite.spriteName = popupDef.rewardItemSpriteName;
            }
        }
        UIPanel panel = popupDef.unlockItemKind == PrePrePopupDef.UnlockItemKind.NONE ? twoRewardsPanel : threeRewardsPanel;
        // The gem and gold labels are looked up under whichever panel is active, so they are found
        // again on every fill rather than kept from an earlier definition.
        gemsLabel = panel.transform.FindChild( "GemReward/GemLabel" ).GetComponent<UILabel>();
        goldLabel = panel.transform.FindChild( "GoldReward/GoldLabel" ).GetComponent<UILabel>();
        
        int goldReward = popupDef.rewardGold;
        int gemsReward = popupDef.rewardGems;
        // On a replay the gold is scaled by percentOfRewardOnReplay and truncated to an int, and
        // gems are dropped; for example 333 gold at 50 percent gives 166.5, shown as 166, with 0
        // gems.
        if (HQ.center.getNumPreviousVictoriesOnCurrentIsland() > 0)
        {
            goldReward = (int)(popupDef.rewardGold * Sheets.gameSheet.percentOfRewardOnReplay / 100.0f);
            gemsReward = 0;
        }
        
        gemsLabel.text = gemsReward.ToString();
        goldLabel.text = goldReward.ToString();
        
        
    }

    public void openPanel( PrePrePopupDef popupDef ) {
        
        if (PrincessBubbleMap.IsShown() )
        {
            PrincessBubbleMap.Hide();
        }
        
        // Each open must be followed by a close that removes this subscription, since a C#
        // delegate accepts the same handler more than once.
        EventManager.manager.onBackButtonClick += onCloseEventHandler;
        this.popupDef = popupDef;
        gameObject.SetActive( true );
        fillEnemyDefList();
        // popupDef has to be set before fillGUI, which reads it.
        fillGUI();
        itemListsFilled = true;
        // The tutorial arrow flag is recalculated only while it is still set, and becomes the
        // result of neverConqueredByPlayer for the location named Island_2.
        if ( HQ.center.showBSTutorialArrow ) {
            Location location = HQ.strategy.namedLocations[ "Island_2" ];
            HQ.center.showBSTutorialArrow = HQ.strategy.worldState.neverConqueredByPlayer( location );
        }
    }
    
    public   void onFight() {
        AudioController.Play( "button" );
        HQ.center.prepareItemDefListsAndCountEnabledItems();
        // Both counts must be under 4 to skip the battle screen; for example 3 floors with 5
        // powers still goes through showBattleScreen.
        if ( HQ.center.numFloorsEnabled < 4 && HQ.center.numPowersEnabled < 4 ) {
            HQ.center.uiManager.goToBattleAndDontLookBack();
        } else {
            HQ.center.uiManager.showBattleScreen();
        }
        closePanel();
    }
    
    public void onCloseEventHandler() {
        
        EventManager.manager.onBackButtonClick -= onCloseEventHandler;
        // The map island's tower deconstruction starts only on the current island with no previous
        // victory, and only when its owner is not a baron; a missing map island is skipped.
        if (popupDef.locationName == HQ.center.currentIsland.myDefinition.name && HQ.center.getNumPreviousVictoriesOnCurrentIsland() == 0 )
        {
            Location iloc = HQ.strategy.namedLocations[popupDef.locationName];
            if ( !HQ.strategy.isBaron(HQ.strategy.worldState.getOwner(iloc))){
                MapIsland theIsland = map.findIsland( popupDef.locationName);
                if(theIsland!=null) theIsland.startDeconstructingTower();
            }
        }
        HQ.center.uiManager.navBar.SetActive(true);
        HQ.center.uiManager.menuBottomMainTabs.SetActive(true);
        HQ.center.uiManager.itemShop.GetComponent<ItemShopGUI>().toggleAllTabsButtonToOff();
        HQ.center.uiManager.itemShopGUI.lockOrUnlockShopTabs();
        AudioController.Play( "button" );
        // closePanel also removes onCloseEventHandler, which was already removed above; removing a
        // handler that is not attached has no effect.
        closePanel();
        HQ.center.uiManager.mainPanel.SetActive(true);
    }
    

    
    public void closePanelAfterBattelScrean() {
        // Pairs with openGuideBookFromBattelScrean, which removes this same closePanel
        // subscription.
        EventManager.manager.onBackButtonClick += closePanel;
    }
    
    public void openGuideBookFromBattelScrean()
    {
        EventManager.manager.onBackButtonClick -= closePanel;
    }
    
    
    void closePanel() {
        EventManager.manager.onBackButtonClick -= onCloseEventHandler;
        HQ.center.uiManager.mapScript.anyIslandTapped = false;
        fightTutorialArrow.SetActive( false );
        HQ.center.uiManager.prePreBattlePopup.gameObject.SetActive( false );
        itemListsFilled = false;
    }
    
    public void fillEnemyDefList() {

        // The old list is cleared before it is replaced, so any other holder of that reference
        // also sees it empty; enemyListGUI then gets the new list.
        enemyDefList.Clear();
        enemyDefList = new List<PrePrePopupItemDefinition>();
        enemyListGUI.itemList = enemyDefList;
        enemyListGUI.wrapItems = false;
        
        Dictionary<string,EnemyItem> dictOfEnemyItems = new Dictionary<string,EnemyItem>();
        foreach ( Wave wave in HQ.center.currentWaveSet.waves ) {
            foreach ( WaveGroup wg in wave.groups ) {
                foreach ( SpawnDef spawnDef in wg.spawns ) {
                    // Spawns are merged by name across every wave and group, adding up
                    // numInstances; an enemy with 3 in one wave and 2 in another ends up as one
                    // entry with a count of 5.
                    if ( !dictOfEnemyItems.ContainsKey( spawnDef.name ) ) {
                        EnemyItem item = new EnemyItem();
                        item.name = spawnDef.name;
                        item.count = spawnDef.numInstances;
                        item.spawnDef = spawnDef;
                        dictOfEnemyItems.Add( item.name, item );
                    } else {
                        dictOfEnemyItems[ spawnDef.name ].count += spawnDef.numInstances;
                    }
                }
            }
        }

        foreach ( KeyValuePair<string,EnemyItem> kvp in dictOfEnemyItems ) {
            EnemyItem enemy = kvp.Value;
            PrePrePopupItemDefinition item = new PrePrePopupItemDefinition();
            item.itemName = enemy.name;
            // The icon name is "portrait_" followed by the name of the agent sheet keyed by the
            // spawn's name.
            item.iconName = "portrait_" + Sheets.agentSheets[ enemy.spawnDef.name ].name;
            enemyDefList.Add( item );
        }
     
        

    }
    

}
