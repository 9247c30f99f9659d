/*
 * Drives the pre-battle screen where the player fills up to three floor slots and three power
 * slots, shows the selected hero and its default power, and enables the battle button once both
 * selections are full. Its two BattleScreenItemListGUI views are bound in Start to the floor and
 * power data held by HQ.center. Update rebuilds the screen whenever itemListsFilled is cleared,
 * which happens on disable and in rebuildAllLists, and one Update later runs the tutorial check.
 * Counters, lit sprites and indicator circles are derived from the selected flags in the item
 * data, and the island's game mode decides which floor controls are shown and how many floors
 * count as full.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleScreenGUI : MonoBehaviour
{
    public GameObject floorsPanel;
	public GameObject powersPanel;
	public GameObject enemiesPanel;	
	public GameObject confirmPanel;	
	public GameObject battleButton;
	public GameObject battleButtonGray;

	public GameObject playTutorialArrow;
	public GameObject floorSelectionTutorialArrow;
	public GameObject powerSelectionTutorialArrow;

	public GameObject princessBubble;
	public UISprite heroSprite;
	public UILabel heroNameLabel;
	public UISprite defaultPowerIcon;
	public UILabel defaultPowerLabel;
	public UISprite floorsIcon;
	public UISprite powersIcon;
	public UILabel floorsCounter;
    public UILabel powersCounter;
	public UISprite floorsFrameSprite;
    public UISprite powersFrameSprite;
	public UISprite floorsPlate;
	public UISprite powersPlate;
	public GameObject indicatorPowerControlCircles;
	public GameObject indicatorFloorControlCircles;
	public GameObject heroStatsPanel;
    public GameObject scrollViewHeroes;

	/// <summary>
	/// Gap between neighbouring slot templates as a fraction of a slot's width; see
	/// createIconTemplates.
	/// </summary>
	float selectionSpacingFactor = 0.05f;
	
	enum Difficulty
	{
		WEAK,
		WORTHY,
		MENACING,
		FORMIDABLE,
		EXTREME
	}
	
	/// <summary>
	/// Upper bound on selected floors and on selected powers, and the count above which the
	/// selection tutorials apply.
	/// </summary>
	static int MAX_SELECTED_ITEMS = 3;	

    /// <summary>
    /// Counter text colours, read in Start from the counters as laid out, so the floors counter
    /// must start in its unlit style and the powers counter in its lit one.
    /// </summary>
    Color litFontGradientTop;
    Color litFontGradientBottom;
    Color unlitFontGradientTop;
    Color unlitFontGradientBottom;

	[HideInInspector]
	public UILabel modGivenTowerTitleLabel;
	[HideInInspector]
	public UILabel modGivenTowerTextLabel;
	[HideInInspector]
	public BattleScreenItemListGUI   floorListGUI;
	[HideInInspector]
	public BattleScreenItemListGUI   powerListGUI;
	[HideInInspector]
	BattleScreenItemListData floorsData;
	[HideInInspector]
	BattleScreenItemListData powersData;

	/// <summary>
	/// Filled by createIconTemplates with the slot objects of each selected-items bar.
	/// </summary>
	List<GameObject> selectedFloorTemplates = new List<GameObject>();
	List<GameObject> selectedPowerTemplates = new List<GameObject>();

	bool iconTemplatesCreated;
	UILabel descLabel;
	
	string playButtonDisabledComment = string.Empty;

	/// <summary>
	/// Cleared to make Update rebuild the screen on its next call.
	/// </summary>
	[HideInInspector]
	public bool itemListsFilled;

	[HideInInspector]
	public bool framePassedAfterListFilling;
	
	/// <summary>
	/// Together with framePassedAfterListFilling, delays checkTutorialPhase by one Update after the
	/// lists were filled.
	/// </summary>
	[HideInInspector]
	public bool tutorialPhaseCheckingStarted;
	
	/// <summary>
	/// Set by prepareGUI when any hero other than Hero1 has been bought.
	/// </summary>
	[HideInInspector]
	public bool additionalHeroesAvailable;

	void Awake()
	{

	}

	void OnEnable()
	{

	}
	
    void OnDestroy()
    {

    }
	
	void Start ()
	{
		// Both list views read the same floor and power data objects that the counting methods
		// below scan.
		floorListGUI = floorsPanel.transform.Find("ScrollViewFloors").GetComponent<BattleScreenItemListGUI>();
		powerListGUI = powersPanel.transform.Find("ScrollViewPowers").GetComponent<BattleScreenItemListGUI>();

		floorsData = HQ.center.floorsData;
		floorListGUI.itemsData = floorsData;
		floorListGUI.wrapItems = true;
		
		powersData = HQ.center.powersData;
		powerListGUI.itemsData = powersData;
		powerListGUI.wrapItems = true;

		modGivenTowerTitleLabel = floorsPanel.transform.Find("ModTitleLabel").GetComponent<UILabel>();
		modGivenTowerTextLabel = floorsPanel.transform.Find("ModTextLabel").GetComponent<UILabel>();

		confirmPanel.SetActive(false);

		floorSelectionTutorialArrow.SetActive(false);
		powerSelectionTutorialArrow.SetActive(false);

		unlitFontGradientTop = floorsCounter.gradientTop;
		unlitFontGradientBottom = floorsCounter.gradientBottom;

		litFontGradientTop = powersCounter.gradientTop;
		litFontGradientBottom = powersCounter.gradientBottom;
    }
	
	void OnDisable()
	{
		// Forces a full rebuild in Update the next time the screen is shown.
		itemListsFilled = false;
	}

	public void rebuildAllLists()
	{
		// Clearing the flag makes Update redo prepareGUI and the tutorial check after the lists
		// are rebuilt.
		itemListsFilled = false;
		floorListGUI.rebuildList();
		powerListGUI.rebuildList();
	}

	// Update is called once per frame
	void Update()
	{
 		// First Update after a rebuild request: prepares header, hero and mode controls, shows the
 		// three panels, hides the confirm panel and arms the tutorial check for the next Update.
 		if(!itemListsFilled)
		{
			prepareGUI();
			enemiesPanel.SetActive(true);
			floorsPanel.SetActive(true);
			powersPanel.SetActive(true);
			confirmPanel.SetActive(false);

			refreshSelectedFloors();
			refreshSelectedPowers();

			itemListsFilled = true;
			tutorialPhaseCheckingStarted = true;
			framePassedAfterListFilling = false;
		}
		else if(tutorialPhaseCheckingStarted && !framePassedAfterListFilling)
		{
			// Second Update: runs the tutorial check once and disarms it until the next rebuild.
			checkTutorialPhase ();
			framePassedAfterListFilling = true;
			tutorialPhaseCheckingStarted = false;
		}
	}

	public void prepareGUI()
	{
		UISprite battleScreenBg = transform.Find("BattleScreenBg").GetComponent<UISprite>();
		UILabel headerIslandLabel = battleScreenBg.transform.Find("HeaderIslandLabel").GetComponent<UILabel>();
		UIButton heroSpriteButton = heroSprite.GetComponent<UIButton>();
		
		descLabel = battleScreenBg.transform.Find("HeaderDescLabel").GetComponent<UILabel>();
		
		// Chooses which floor controls are visible for the island's game mode before the hero is
		// shown.
		checkForMods();

		if(!iconTemplatesCreated)
		{
			iconTemplatesCreated = true;
		}

		refreshSelectedFloors ();
		refreshSelectedPowers ();

		// With no hero chosen yet, the item shop's hero list picks the first unlocked one before
		// selectedHero is used as the heroDefs key.
		if( HQ.center.playerState.selectedHero == string.Empty)
		{
			HQ.center.uiManager.itemShopGUI.heroList.selectFirstUnlockedHero();
		}

		HeroDef selectedHeroDef = Sheets.mapSheet.heroDefs[HQ.center.playerState.selectedHero];
		heroSprite.spriteName = selectedHeroDef.iconName;
		heroNameLabel.text = selectedHeroDef.name;
		
		additionalHeroesAvailable = false;
		// Stops at the first purchased hero other than Hero1; owning only Hero1 leaves the flag
		// false.
		foreach(KeyValuePair<string, HeroState> heroPair in HQ.center.mapState.heroes)
		{
			HeroState state = heroPair.Value;
			
			if(heroPair.Key != "Hero1" && state.purchased)
			{
				additionalHeroesAvailable = true;
				break;
			}
		}

		// The default power's shop definition is looked up by the name of the hero's
		// defaultPowerKind, and its first level supplies the icon.
		ShopItemDefinition defaultPowerDef = Sheets.powerItemSheet.shopItemDefinitions[selectedHeroDef.defaultPowerKind.ToString()];
		defaultPowerIcon.spriteName = defaultPowerDef.levels[0].iconName;
		defaultPowerLabel.text = defaultPowerDef.name;

		// In the given-tower mode the island description is replaced by a fixed header.
		if(HQ.center.currentIsland.myDefinition.gameMode == Game.Mode.SURVIVE_WITH_GIVEN_TOWER)
			descLabel.text = "Defend the Tower!";
		else
			descLabel.text = HQ.center.currentIsland.myDefinition.description;
	}
	
	/// <summary>
	/// Builds MAX_SELECTED_ITEMS slot objects in a row: slot 0 is the scroll view's first child,
	/// each further slot is a clone of the one before, shifted right by its width plus the spacing
	/// factor. Every slot's ItemIcon child gets onClickSlotIconHandler; destroyTemplateIconHandlers
	/// detaches them again.
	/// </summary>
	public void createIconTemplates(UIScrollView scrollView, List<GameObject> templateGOList)
	{
		GameObject  saveTemplateGO    = null;
		GameObject  previousTemplateGO    = null;
		Bounds slotSpriteBounds = default(Bounds);

		Matrix4x4 localToWorld;
		Transform rootTransform = HQ.center.uiManager.uiRoot.transform;
		localToWorld = rootTransform.localToWorldMatrix;          

		for(int i=0; i < MAX_SELECTED_ITEMS; ++i)
		{
			if(i == 0)
			{
				//Calculate the width of the first floor selection template
				saveTemplateGO = scrollView.transform.GetChild(0).gameObject;
				saveTemplateGO.SetActive(true);
				// Bounds are measured relative to the UI root, so the width is in root-local
				// units.
				slotSpriteBounds = NGUIMath.CalculateRelativeWidgetBounds(rootTransform, saveTemplateGO.transform);
				float width = slotSpriteBounds.max.y;
			}
			else
			{
				//create an new object as a duplicate of itemTemplateGO                
				saveTemplateGO = (GameObject)GameObject.Instantiate(previousTemplateGO, previousTemplateGO.transform.position, previousTemplateGO.transform.rotation);
				saveTemplateGO.transform.parent = previousTemplateGO.transform.parent;
				saveTemplateGO.transform.localScale = previousTemplateGO.transform.localScale;
				
				//calculate the offset of the new template by aligning it to the right of the previous template
				Vector3 widthOffset = new Vector3(slotSpriteBounds.size.x * (1 + selectionSpacingFactor), 0, 0);
				Vector3 relativeOffset = localToWorld.MultiplyVector(widthOffset);
				Vector3 newTemplatePosition = previousTemplateGO.transform.position + relativeOffset;                
				
				//set new template position
				saveTemplateGO.transform.position = newTemplatePosition;

				//set the item name to its actual item number
				saveTemplateGO.name = "ItemSprite" + i;
				
				UISprite sprite = saveTemplateGO.GetComponent<UISprite>();
				// Clearing the top anchor target keeps NGUI from repositioning the clone against
				// the anchor it took over from the previous slot.
				sprite.topAnchor.target = null;
			}
			
			//Add the template to the used list
			templateGOList.Add(saveTemplateGO);

			//Add a click event on the Item to deselect it
			GameObject itemSprite    = saveTemplateGO.transform.Find("ItemIcon").gameObject;
			UIEventListener.Get(itemSprite).onClick += onClickSlotIconHandler;		
			previousTemplateGO = saveTemplateGO;
		}        
	}

	public void destroyTemplateIconHandlers(UIScrollView scrollView)
	{
		// Without a scroll view there is nothing to detach.
		if( scrollView == null)
			return;

		for(int i = 0; i < scrollView.transform.childCount; i++)
		{
			GameObject itemTemplateGO = scrollView.transform.GetChild(i).gameObject;
			UIEventListener.Get(itemTemplateGO.transform.Find("ItemIcon").gameObject).onClick -= onClickSlotIconHandler;
		}
	}

	///////////////////////////////////////////////////////////////
	//event handler when clicking on an icon in the slot bar
	/////////////////////////////////////////////////////////////// 

	void onClickSlotIconHandler(GameObject iconClicked)
	{
		AudioController.Play("button");

		//find the item previously selected according to the spriteName of the Icon
		//iterate over all items in the corresponding scrollView and find the previously selected items containing that name in the full list
		UISprite sprite = iconClicked.GetComponent<UISprite>();
		
		// A slot icon sits two levels below its BattleScreenSelectedItemsList, whose
		// sourceItemList points at the full list the item came from.
		BattleScreenSelectedItemsList selectedListGUI = iconClicked.transform.parent.parent.GetComponent<BattleScreenSelectedItemsList>();
		BattleScreenItemListGUI fullListGUI = selectedListGUI.sourceItemList.GetComponent<BattleScreenItemListGUI>();

		// Deselection is refused while the floors or powers on the clicked side all fit into the
		// slots, and while the battle-screen tutorial arrow is shown.
		if( (fullListGUI.itemsData.listKind == BattleScreenItemListData.ListKind.FLOORS)
		    && floorsTutorialNotReachedYet() )
		{
			return;
		}
		else if( (fullListGUI.itemsData.listKind == BattleScreenItemListData.ListKind.POWERS)
		         && powersTutorialNotReachedYet())
		{
			return;
		}
		else if(HQ.center.showBSTutorialArrow)
		{
			return;
		}

		BattleScreenItemGUI itemToDeselect = null;
		// The clicked slot is matched to a full-list entry by comparing its sprite name with each
		// entry's ItemButton sprite; the first match wins.
		for(int i = 0; i < fullListGUI.transform.childCount; i++)
		{
			GameObject itemGO = fullListGUI.transform.GetChild(i).gameObject;
			UISprite itemSprite = itemGO.transform.FindChild("ItemButton").GetComponent<UISprite>();
			if(sprite.spriteName == itemSprite.spriteName)
			{
				itemToDeselect = itemGO.GetComponent<BattleScreenItemGUI>();
				break;
			}
		}

		//don't allow to deselect items that were preselected by the level mod
		if(itemToDeselect.itemDefinition.preSelected)
		{
			// Items fixed by the level mode stay selected, and the bubble explains this for 4
			// seconds.
			PrincessBubbleMap.Show("This item is locked, you must use it on this level!", false, 4.0f);
			return;
		}

		// The full list performs the actual deselection.
		fullListGUI.deselectElement(itemToDeselect);
	}
	
	public void SetEnabledForAllItems(bool enabled)
	{
		// Used by BattleScreenConfirmPanel to lock both lists while it is open.
		floorListGUI.SetEnabledForAllItems(enabled);
		powerListGUI.SetEnabledForAllItems(enabled);
	}

	/// <summary>
	/// Overwrites entry 0 of the power list with the name, kind, icon and description of the
	/// selected hero's default power, at the level the player owns. A power qualifies only if it is
	/// the default of some hero and equals the selected hero's default kind.
	/// </summary>
	public void ReplaceDefaultPower()
	{
		//replace the icon of the default power (e.g. Diether => rook (as long as the player doesn't have a dragon) or rook dragon)
		foreach(KeyValuePair<int, ShopItemDefinition> pair in Sheets.sortedPowers)
		{
			ShopItemDefinition powerDef = pair.Value;
			ShopItemState state = HQ.center.mapState.powerItemStates[powerDef.kind];
			
			bool defaultPowerFound = false;
			//find the default power in the default powers list
			foreach(KeyValuePair<string, HeroDef> heroPair in Sheets.mapSheet.heroDefs)
			{
				HeroDef heroDef = heroPair.Value;
				if(state.definition.kind == (int)heroDef.defaultPowerKind)
				{
					defaultPowerFound = true;
					break;
				}
			}
			
			// Maps the level to a levels index: level 3 reads levels[2], while levels 0 and 1 both
			// read levels[0].
			int levelAdjustment = state.currentLevel == 0 ? 0 : state.currentLevel - 1;
			PowerSheet.Kind defaultPowerKind = Sheets.mapSheet.heroDefs[HQ.center.playerState.selectedHero].defaultPowerKind;
			if(defaultPowerFound && (state.definition.kind == (int)defaultPowerKind))
			{
				powerListGUI.itemsData.itemDefs[0].itemName = state.definition.name;
				powerListGUI.itemsData.itemDefs[0].kindStr = ((PowerSheet.Kind)state.definition.kind).ToString();
				powerListGUI.itemsData.itemDefs[0].iconName = state.definition.levels[levelAdjustment].iconName;
				powerListGUI.itemsData.itemDefs[0].description = state.definition.levels[levelAdjustment].description;
			}
		}
	}

	public void RefreshAllItems()
	{
		floorListGUI.RefreshItems();
		powerListGUI.RefreshItems();		
	}	

	/// <summary>
	/// Recomputes the selection counts and brings counters, sprites, indicator circles, the battle
	/// button and frame pulsing in line with them.
	/// </summary>
	public void refreshSelectedItemsAndBattleButton()
	{
		int numFloorsSelected = refreshSelectedFloors();
		int numPowersSelected = refreshSelectedPowers();

		// In the given-tower and pre-chosen-floors modes the maximum equals the current count, so
		// the floor side always counts as full.
		int trueMaxFloors = Mathf.Min(HQ.center.numFloorsEnabled, MAX_SELECTED_ITEMS);
		
		if(HQ.center.currentIsland.myDefinition.gameMode == Game.Mode.SURVIVE_WITH_GIVEN_TOWER)
			trueMaxFloors = numFloorsSelected;
		else if(HQ.center.currentIsland.myDefinition.gameMode == Game.Mode.SURVIVE_WITH_PRE_CHOSEN_FLOORS)
			trueMaxFloors = numFloorsSelected;

		// A dragon adds one selectable power: 2 powers with a dragon give 3, capped at
		// MAX_SELECTED_ITEMS, while 1 power without a dragon gives 1.
		int numSelectablePowers = HQ.center.numDragonsEnabled > 0 ? HQ.center.numPowersEnabled + 1 : HQ.center.numPowersEnabled;
		int trueMaxPowers = Mathf.Min(numSelectablePowers, MAX_SELECTED_ITEMS);

		string floorExtension = "/" + trueMaxFloors.ToString();
		
		// Given-tower mode always shows the floor counter over 0, for example "0/0".
		if(HQ.center.currentIsland.myDefinition.gameMode == Game.Mode.SURVIVE_WITH_GIVEN_TOWER)
			floorExtension = "/" + 0;
		
		floorsCounter.text = numFloorsSelected.ToString() + floorExtension;
		powersCounter.text = numPowersSelected.ToString() + "/" + trueMaxPowers;

		// A full side uses the lit colours, icons and plates, any other side the unlit ones.
		floorsCounter.gradientTop = (numFloorsSelected == trueMaxFloors) ? litFontGradientTop : unlitFontGradientTop;
		floorsCounter.gradientBottom = (numFloorsSelected == trueMaxFloors) ? litFontGradientBottom : unlitFontGradientBottom;

		powersCounter.gradientTop = (numPowersSelected == trueMaxPowers) ? litFontGradientTop : unlitFontGradientTop;
		powersCounter.gradientBottom = (numPowersSelected == trueMaxPowers) ? litFontGradientBottom : unlitFontGradientBottom;

		floorsIcon.spriteName = (numFloorsSelected == trueMaxFloors) ? "nav_tower_on" : "nav_tower";
		powersIcon.spriteName = (numPowersSelected == trueMaxPowers) ? "nav_power_on" : "nav_power";

		floorsPlate.spriteName = (numFloorsSelected == trueMaxFloors) ? "battle_frm_powertower_lit" : "battle_frm_powertower";
		powersPlate.spriteName = (numPowersSelected == trueMaxPowers) ? "battle_frm_powertower_lit" : "battle_frm_powertower";

		// Circles greenCircle1 up to the maximum are shown for selected slots and hidden for the
		// rest: 2 of 3 floors shows circles 1 and 2 and hides 3; circles above the maximum are
		// left as they are.
		for(int i=1; i <= trueMaxFloors; ++i)
		{
			if(i <= numFloorsSelected)
				indicatorFloorControlCircles.transform.FindChild("greenCircle" + i).gameObject.SetActive(true);
			else
				indicatorFloorControlCircles.transform.FindChild("greenCircle" + i).gameObject.SetActive(false);
		}
		
		for(int i=1; i <= trueMaxPowers; ++i)
		{
			if(i <= numPowersSelected)
				indicatorPowerControlCircles.transform.FindChild("greenCircle" + i).gameObject.SetActive(true);
			else
				indicatorPowerControlCircles.transform.FindChild("greenCircle" + i).gameObject.SetActive(false);
		}

		// The real battle button is shown only when both sides are full, otherwise its grey
		// version.
		bool enable = (numFloorsSelected == trueMaxFloors) && (numPowersSelected == trueMaxPowers);
		battleButton.SetActive(enable);
		battleButtonGray.SetActive(!enable);

		// A full side stops the pulsing started by onPlayGrayClick.
		if(numFloorsSelected == trueMaxFloors)
			floorsFrameSprite.GetComponent<BattleScreenItemFrame>().stopPulsing();
		if(numPowersSelected == trueMaxPowers)
			powersFrameSprite.GetComponent<BattleScreenItemFrame>().stopPulsing();
	}
	
	/// <summary>
	/// Runs when the grey battle button is clicked: each side still below its maximum gets a
	/// pulsing frame to point the player at it. Here only given-tower mode sets the floor maximum
	/// to the current count.
	/// </summary>
	public void onPlayGrayClick()
	{
		int numFloorsSelected = getNumSelectedFloors();
		int numPowersSelected = getNumSelectedPowers();
		
		int trueMaxFloors = Mathf.Min(HQ.center.numFloorsEnabled, MAX_SELECTED_ITEMS);
		
		if(HQ.center.currentIsland.myDefinition.gameMode == Game.Mode.SURVIVE_WITH_GIVEN_TOWER)
			trueMaxFloors = numFloorsSelected;
		
		int numSelectablePowers = HQ.center.numDragonsEnabled > 0 ? HQ.center.numPowersEnabled + 1 : HQ.center.numPowersEnabled;
		int trueMaxPowers = Mathf.Min(numSelectablePowers, MAX_SELECTED_ITEMS);
		
		if(numFloorsSelected < trueMaxFloors)
			floorsFrameSprite.GetComponent<BattleScreenItemFrame>().startPulsing();
		if(numPowersSelected < trueMaxPowers)
			powersFrameSprite.GetComponent<BattleScreenItemFrame>().startPulsing();
	}

	/// <summary>
	/// Counts the floor definitions flagged selected, the same number refreshSelectedFloors
	/// returns.
	/// </summary>
	private int getNumSelectedFloors()
	{
		List<BattleScreenItemDefinition> selectedFloors = new List<BattleScreenItemDefinition>();
		foreach(BattleScreenItemDefinition floorDef in floorsData.itemDefs)
		{
			if(floorDef.selected)
				selectedFloors.Add(floorDef);
		}
		
		return selectedFloors.Count;
	}
	
	private int getNumSelectedPowers()
	{
		List<BattleScreenItemDefinition> selectedPowers = new List<BattleScreenItemDefinition>();
		foreach(BattleScreenItemDefinition powerDef in powersData.itemDefs)
		{
			if(powerDef.selected)
				selectedPowers.Add(powerDef);
		}
		
		return selectedPowers.Count;
	}
	
	/// <summary>
	/// Only counts the selected floor definitions; no display is changed.
	/// </summary>
	public int refreshSelectedFloors()
	{
		int numSelectedItems = 0;
		foreach(BattleScreenItemDefinition floorDef in floorsData.itemDefs)
		{
			if(floorDef.selected)
			{
				numSelectedItems++;
			}
		}
		return numSelectedItems;
	}
	
	public int refreshSelectedPowers()
	{
		int numSelectedItems = 0;
		foreach(BattleScreenItemDefinition powerDef in powersData.itemDefs)
		{
			if(powerDef.selected)
			{
				numSelectedItems++;
			}
		}
		return numSelectedItems;
	}
	
	public void refreshEquippedItems()
	{
	}
	
	/// <summary>
	/// Given-tower mode hides the floor list and shows the mode labels, pre-chosen floors keeps the
	/// list visible but locks every item with a tip, and any other mode shows the list unlocked and
	/// hides the labels.
	/// </summary>
	private void checkForMods()
	{
		// Reset first so a lock from an earlier pre-chosen-floors island does not carry over.
		floorListGUI.allItemsLocked = false;
		
		switch(HQ.center.currentIsland.myDefinition.gameMode)
		{
			case Game.Mode.SURVIVE_WITH_GIVEN_TOWER:
				modGivenTowerTitleLabel.gameObject.SetActive(true);
				modGivenTowerTextLabel.gameObject.SetActive(true);
				floorListGUI.gameObject.SetActive(false);
				break;
			
			case Game.Mode.SURVIVE_WITH_PRE_CHOSEN_FLOORS:
				floorListGUI.allItemsLocked = true;
				floorListGUI.preChosenFloorsTip = "Only the given floors are allowed here!";
				floorListGUI.gameObject.SetActive(true);
				modGivenTowerTitleLabel.gameObject.SetActive(false);
				modGivenTowerTextLabel.gameObject.SetActive(false);
				break;

			default:
				floorListGUI.gameObject.SetActive(true);
				modGivenTowerTitleLabel.gameObject.SetActive(false);
				modGivenTowerTextLabel.gameObject.SetActive(false);
				bool modActive = HQ.center.currentIsland.myDefinition.gameMode != Game.Mode.NORMAL;
				break;
		}
	} 
	
	/// <summary>
	/// Hides the tutorial arrows and bubble, then shows at most one hint: the floor bubble and
	/// arrow while the floor tutorial is unfinished and more than MAX_SELECTED_ITEMS floors are
	/// enabled, else the power arrow while its tutorial is unfinished and more than four powers are
	/// enabled.
	/// </summary>
	private void checkTutorialPhase()
	{
		floorSelectionTutorialArrow.SetActive(false);
		powerSelectionTutorialArrow.SetActive(false);

		princessBubble.SetActive(false);
		
		bool floorSelectionTutorial = false;
		bool powerSelectionTutorial = false;
		
		// The arrow flag stays on only while Island_2 has never been conquered by the player.
		if(HQ.center.showBSTutorialArrow) //needed when coming from players own maps
		{
			Location island2 = HQ.strategy.namedLocations["Island_2"];
			HQ.center.showBSTutorialArrow = HQ.strategy.worldState.neverConqueredByPlayer(island2);
		}
		
		floorSelectionTutorial = HQ.center.numFloorsEnabled > MAX_SELECTED_ITEMS;

		// The power arrow uses its own threshold of more than four enabled powers, with dragons
		// not counted.
		bool powersAboveFour = HQ.center.numPowersEnabled > 4;

		int numSelectablePowers = HQ.center.numDragonsEnabled > 0 ? HQ.center.numPowersEnabled + 1 : HQ.center.numPowersEnabled;
		powerSelectionTutorial = numSelectablePowers > MAX_SELECTED_ITEMS;
		
		if(!HQ.center.tutorialState.floorSelectionTutorialDone && floorSelectionTutorial)
		{
			GameObject tutorialPanel = HQ.center.uiManager.mapTutorialPanel.gameObject;
			MapTutorialPanel mapTutorialPanel = tutorialPanel.GetComponent<MapTutorialPanel>();
			GameObject tutorialBubbleGO = mapTutorialPanel.princessBubble;
			PrincessBubbleMap bubble = tutorialBubbleGO.GetComponent<PrincessBubbleMap>();
			bubble.switchHeightforBattlescreenTutorial();

			PrincessBubbleMap.Show("You can only go into battle with 3 floor types! Choose wisely!", false, -1);
			
			floorSelectionTutorialArrow.SetActive(true);
		}
		else if(!HQ.center.tutorialState.powerSelectionTutorialDone && powersAboveFour)
		{
			powerSelectionTutorialArrow.SetActive(true);
		}
		
		// When neither selection tutorial applies, playButtonDisabledComment keeps its previous
		// text.
		if(floorSelectionTutorial && powerSelectionTutorial)
		{
			playButtonDisabledComment = "First choose floors and powers!";
		}
		else if(floorSelectionTutorial)
		{
			playButtonDisabledComment = "Select 3 floors to start!";
		}
		else if(powerSelectionTutorial)
		{
			playButtonDisabledComment = "Select 3 powers to start!";
		}
		
		darkenDisabledButtonSpritesBasedOnTutorialPhase();
	}
	
	public void darkenDisabledButtonSpritesBasedOnTutorialPhase()
	{
	}


	/// <summary>
	/// True when all enabled floors fit into the slots (3 or fewer); used to block deselecting
	/// floors.
	/// </summary>
	public bool floorsTutorialNotReachedYet()
	{
		return HQ.center.numFloorsEnabled <= MAX_SELECTED_ITEMS;
	}
	
	/// <summary>
	/// The same test for powers, counting one extra when a dragon is enabled.
	/// </summary>
	public bool powersTutorialNotReachedYet()
	{
		int numSelectablePowers = HQ.center.numDragonsEnabled > 0 ? HQ.center.numPowersEnabled + 1 : HQ.center.numPowersEnabled;
		return numSelectablePowers <= MAX_SELECTED_ITEMS;
	}

	/// <summary>
	/// Matches the condition checkTutorialPhase uses for the floor hint.
	/// </summary>
	public bool inFloorsTutorial()
	{
		return (!HQ.center.tutorialState.floorSelectionTutorialDone
		        && HQ.center.numFloorsEnabled > MAX_SELECTED_ITEMS);
	}
	
	public bool inPowersTutorial()
	{
		int numSelectablePowers = HQ.center.numDragonsEnabled > 0 ? HQ.center.numPowersEnabled + 1 : HQ.center.numPowersEnabled;
		return (!HQ.center.tutorialState.powerSelectionTutorialDone
		        && numSelectablePowers > MAX_SELECTED_ITEMS );
	}

	/// <summary>
	/// Hides the arrows owned by the shared map tutorial panel, not the arrows on this screen, and
	/// closes the princess bubble.
	/// </summary>
	public void hideTutorialObjects()
	{
		HQ.center.uiManager.mapTutorialPanel.floorSelectionTutorialArrow.SetActive(false);
		HQ.center.uiManager.mapTutorialPanel.powerSelectionTutorialArrow.SetActive(false);
		HQ.center.uiManager.mapTutorialPanel.playTutorialArrow.SetActive(false);
		PrincessBubbleMap.Hide();
	}
}
