using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Builds the armor, sword and item lists from map state, marks what playerState has equipped, and
/// writes the selection back to playerState.
/// </summary>
public class SpecialItemsPanelGUI : MonoBehaviour
{
	public GameObject armorList;
	public GameObject swordList;
	public GameObject itemList;
	public GameObject infoPanel;
	public GameObject confirmPanel;

	[HideInInspector] public SpecialItemsListGUI armorListGUI;
	[HideInInspector] public SpecialItemsListGUI swordListGUI;
	[HideInInspector] public SpecialItemsListGUI itemListGUI;

	/// <summary>
	/// Armor 1 + sword 1 + items 2 gives 4 slots. refreshSelectedItems indexes templates by
	/// equipped position, so equippedItems must never hold more than this.
	/// </summary>
	static int MAX_EQUIPPED_ITEMS = 4;

	[HideInInspector] public UIScrollView selectedScrollView;	// references an object in the same prefab that this panel script is attached to.
	[HideInInspector] public UIScrollView specialItemsScrollView;	// references the specialsScrollView in the main gui prefab

	[HideInInspector] public bool itemListsFilled = false;
	private List<GameObject> equippedItemTemplates = new List<GameObject>();
	private bool equippedIconTemplatesCreated = false;

	public List<SpecialItemGUIDef> itemDefList = new List<SpecialItemGUIDef>();


	void Awake()
	{
	}
	
	void OnEnable()
	{
	}

	void Start ()
	{
		infoPanel.SetActive(false);
		confirmPanel.SetActive(false);
	}

	/// <summary>
	/// Clearing the flag makes the first Update after re-enabling refill every list.
	/// </summary>
	void OnDisable()
	{
		itemListsFilled = false;
	}

	public void rebuildAllLists()
	{
		itemListsFilled = false;

		armorListGUI.rebuildList();
		swordListGUI.rebuildList();
		itemListGUI.rebuildList();
	}
	
	/// <summary>
	/// Fills lists once per enable, on the first frame rather than in OnEnable.
	/// </summary>
	void Update()
	{
		if (!itemListsFilled)
		{
			prepareItemDefsForListFilling();

			// make sure lists are PRE-built
			armorList.SetActive(true);
			swordList.SetActive(true);
			itemList.SetActive(true);

			itemListsFilled = true;
		}
	}


	public void prepareItemDefsForListFilling()
	{
		// memorizeEquipped rebuilds equippedItems from this list alone, so every armor, sword and
		// item entry must be in it before that call.
		itemDefList.Clear();

		// get armor
		armorListGUI = armorList.GetComponent<SpecialItemsListGUI>();
		armorListGUI.itemList.Clear();
		armorListGUI.selectionOrderList.Clear();

		// Armor and sword always need exactly one selection: if none is selected,
		// the first unselected slot gets selected and added to the selection order list.
		armorListGUI.minSelected = 1;
		armorListGUI.maxSelected = 1;
		armorListGUI.numSelected = 0;

		// get swords
		swordListGUI = swordList.GetComponent<SpecialItemsListGUI>();
		swordListGUI.itemList.Clear();
		swordListGUI.selectionOrderList.Clear();

		swordListGUI.minSelected = 1;
		swordListGUI.maxSelected = 1;
		swordListGUI.numSelected = 0;

		// This collects ARMOR and SWORDS

		foreach(KeyValuePair<int, ShopItemState> kvp in HQ.center.mapState.armoryItemStates)
		{
			ShopItemState state = kvp.Value;
			ShopItemDefinition def = state.definition;
			string armoryClassKey = ((Armory.Kind)state.definition.kind).ToString();

			// Level 0 or lower is skipped, except ARMOR_1 and SWORD_1, which are always listed.
			if (state.currentLevel <= 0 && armoryClassKey != "ARMOR_1" && armoryClassKey != "SWORD_1")
			{
				continue;
			}

			ShopItemLevel levelDef = state.getCurrentLevelDefinition();

			SpecialItemGUIDef gui = new SpecialItemGUIDef();
			gui.itemName = state.definition.name;
			gui.kind = def.kind;
			gui.iconName = levelDef.iconName;
			gui.alwaysPresent = false;
			gui.spendable = false;
			gui.amount = 1;
			gui.costGems = 0;
			gui.costGold = 0;
			gui.description = levelDef.description;
			gui.lockedByLevelRequirements = false;	// armor and sword are never locked out.
			gui.playerLevelReq = 0;
			
			// armor and swords are separated by the class type in the armory sheet
			string classType = Sheets.armory[((Armory.Kind)def.kind).ToString()]["1"].classType;

			if (classType == "Armor")
			{
				gui.itemType = SpecialItemGUIDef.ItemType.ARMOR;
				gui.listGUI = armorListGUI;
				armorListGUI.itemList.Add(gui);
			}
			else if (classType == "Weapon")
			{
				gui.itemType = SpecialItemGUIDef.ItemType.SWORD;
				gui.listGUI = swordListGUI;
				swordListGUI.itemList.Add(gui);
			}
			
			itemDefList.Add(gui);

			//  find all the armor and sword items that are equipped according to the playerState, so they can be marked as selected

			foreach(EquippedItem playerStateEquippedItem in HQ.center.playerState.equippedItems)
			{
				// Matched by name; each matching equipped entry bumps numSelected, so duplicate
				// names push it above maxSelected.
				if (playerStateEquippedItem.name == state.definition.name)
				{
					gui.selected = true;

					// rebuild ordered lists of what's currently selected
					if (classType == "Armor")
					{
						armorListGUI.numSelected++;
						armorListGUI.selectionOrderList.Add(gui);
					}
					else if (classType == "Weapon")
					{
						swordListGUI.numSelected++;
						swordListGUI.selectionOrderList.Add(gui);
					}
				}
			}
		}


		// (sanity check) if fewer than the minimum number of armor or swords are selected, select defaults until the minimum is reached.

		if (armorListGUI.numSelected < armorListGUI.minSelected)
		{
			foreach(SpecialItemGUIDef gui in armorListGUI.itemList)
			{
				if(!gui.selected)
				{
					gui.selected = true;
					armorListGUI.numSelected++;
					armorListGUI.selectionOrderList.Add(gui);

					if (armorListGUI.numSelected == armorListGUI.minSelected)
					{
						break;
					}
				}
			}
		}


		if (swordListGUI.numSelected < swordListGUI.minSelected)
		{
			foreach(SpecialItemGUIDef gui in swordListGUI.itemList)
			{
				if(!gui.selected)
				{
					gui.selected = true;
					swordListGUI.numSelected++;
					swordListGUI.selectionOrderList.Add(gui);

					if (swordListGUI.numSelected == swordListGUI.minSelected)
					{
						break;
					}
				}
			}
		}


		// get the special items that are always present or acquired
		itemListGUI = itemList.GetComponent<SpecialItemsListGUI>();
		itemListGUI.itemList.Clear();

		itemListGUI.numSelected = 0;
		itemListGUI.minSelected = 0;
		itemListGUI.maxSelected = 2;
		itemListGUI.selectionOrderList.Clear();


		// This collects POTIONS

		foreach(KeyValuePair<string, SpecialItemState> kvp in HQ.center.mapState.specialItemStates)
		{
			SpecialItemState item = kvp.Value;

			// items are listed when always present or when at least one of them was acquired
			if (item.boostDef.alwaysPresent || item.aquired > 0)
			{
				int equippedCount = 0;
				int amount = 1;

				// collect all the equipped items that match this basic definition
				foreach(EquippedItem playerStateEquppedItem in HQ.center.playerState.equippedItems)
				{
					if (playerStateEquppedItem.name == item.boostDef.name)
					{
						equippedCount++;
					}
				}

				// A spendable item gets one entry carrying its stock count; a non-spendable item
				// gets one entry per acquired copy. An always-present, non-spendable item with 0
				// acquired therefore gets no entry.
				if (!item.boostDef.spendable)
				{
					amount = item.aquired;
				}
				
				for (; amount > 0; amount--)
				{
					SpecialItemGUIDef gui = new SpecialItemGUIDef();
					gui.itemType = SpecialItemGUIDef.ItemType.ITEM;
					gui.kind = (int)item.boostDef.kind;
					gui.itemName = item.boostDef.name;
					gui.iconName = item.boostDef.iconName;
					gui.alwaysPresent = item.boostDef.alwaysPresent;
					gui.spendable = item.boostDef.spendable;
					
					if (item.boostDef.spendable)
					{
						gui.amount = item.amount;
					}
					else
					{
						// Entries are built with amount counting down. With aquired 3 and amount
						// 1, the threshold is 2, so the first entry gets 1 and the next two get 0.
						gui.amount = ((amount > (item.aquired - item.amount))) ? 1 : 0;
					}
					
					gui.costGems = item.GetCostGem();
					gui.costGold = item.GetCostGold();
					gui.description = item.boostDef.desc;
					
					gui.lockedByLevelRequirements = item.boostDef.IsLocked();
					gui.playerLevelReq = item.boostDef.level;

					gui.listGUI = itemListGUI;
					itemDefList.Add(gui);
					
					itemListGUI.itemList.Add(gui);
					
					//  mark the items that are equipped according to the playerState as selected

					if (equippedCount > 0)
					{
						gui.selected = true;
						itemListGUI.numSelected++;
						itemListGUI.selectionOrderList.Add(gui);
						equippedCount--;
					}
				}
			}			
		}

		// Needs a child named "SelectedScrollView"; Find returns null otherwise.
		selectedScrollView = transform.Find("SelectedScrollView").GetComponent<UIScrollView>();

		// create templates for the 4 equipable items in the selected items container
		if (!equippedIconTemplatesCreated)
		{
			equippedIconTemplatesCreated = true;

			GameObject hiddenTemplateItem = null;
			GameObject selectedTemplateItem = null;

			// Slot 0 is the existing first child; each later slot is a clone whose left anchor
			// sits on the previous slot, so the slots form a row. This runs only once per
			// component.
			for (int i = 0; i < MAX_EQUIPPED_ITEMS; i++)
			{
				if (i == 0)
				{
					hiddenTemplateItem = selectedScrollView.transform.GetChild(0).gameObject;
					hiddenTemplateItem.SetActive(true);
				}
				else
				{
					hiddenTemplateItem = UnityEngine.Object.Instantiate(selectedTemplateItem, selectedTemplateItem.transform.position, selectedTemplateItem.transform.rotation) as GameObject;
					hiddenTemplateItem.transform.parent = selectedTemplateItem.transform.parent;
					hiddenTemplateItem.transform.localScale = selectedTemplateItem.transform.localScale;
					hiddenTemplateItem.name = "ItemPanel" + i;
					
					UISprite itemSprite = hiddenTemplateItem.GetComponent<UISprite>();
					itemSprite.leftAnchor.target = selectedTemplateItem.transform;
					itemSprite.leftAnchor.Set(1.10f, 0);
				}

				equippedItemTemplates.Add(hiddenTemplateItem);
				selectedTemplateItem = hiddenTemplateItem;
			}
		}

		// Must run before refreshSelectedItems, which reads the equippedItems that
		// memorizeEquipped writes.
		memorizeEquipped();
		refreshSelectedItems();
	}



	// This is how the callers clear all panels when it's time to transition.
	public void disableAllItems()
	{
		armorListGUI.DisableAllItems();
		swordListGUI.DisableAllItems();
		itemListGUI.DisableAllItems();
	}


	public void RefreshAllItems()
	{
		armorListGUI.RefreshItems();
		swordListGUI.RefreshItems();
		itemListGUI.RefreshItems();
	}


	public void refreshSelectedItems()
	{
		// rebuild the equipped icons container
		int index = 0;
		
		foreach(EquippedItem equippedItem in HQ.center.playerState.equippedItems)
		{
			GameObject templateItem = equippedItemTemplates[index];
			UISprite templateItemSprite = templateItem.GetComponent<UISprite>();
			templateItemSprite.spriteName = equippedItem.iconName;
			templateItem.SetActive(true);
			
			index++;
		}

		// hide the unused icon slots.
		for (int i = index; i < MAX_EQUIPPED_ITEMS; i++)
		{
			GameObject templateItem = equippedItemTemplates[i];
			templateItem.SetActive(false);
		}
	}




	/// <summary>
	/// Replaces equippedItems wholesale, in itemDefList order (armor and swords first, then items),
	/// not in selection order.
	/// </summary>
	public void memorizeEquipped()
	{
		// memorize equipped
		HQ.center.playerState.equippedItems.Clear();
		
		foreach(SpecialItemGUIDef gui in itemDefList)
		{
			if (gui.selected)
			{
				EquippedItem equippedItem = new EquippedItem();
				equippedItem.name = gui.itemName;
				equippedItem.itemType = gui.itemType.ToString();
				equippedItem.iconName = gui.iconName;
				
				HQ.center.playerState.equippedItems.Add(equippedItem);
			}
		}
	}
}
