/*
 * Lays out the item widgets of one battle-preparation list and handles taps on them. Update fills
 * the list once the battle screen reports its lists as filled. It fills it again after rebuildList
 * or OnDisable clear listRefilled, though for special items it waits while the confirm panel is
 * open. fillList reuses the template as the first widget and clones it for the rest, placing them
 * on a grid. A tap either opens the confirm panel for special items or toggles selection in
 * itemsData, dropping the oldest choice at the limit. It then refreshes the widgets, the
 * selected-slot list and the battle button.
 */
using UnityEngine;
using System.Collections.Generic;

// the floors or powers of the battle-preparation screen, laid out from the "ItemWidget" template; a tap selects or deselects an item
public class BattleScreenItemListGUI : MonoBehaviour
{
	/// <summary>
	/// When true, widgets wrap onto rows as wide as the panel; otherwise all of them sit on one
	/// row.
	/// </summary>
	public bool wrapItems;
	/// <summary>
	/// Extra gap between widgets as a fraction of a widget's size; with 0.1, a 100-wide widget
	/// steps by 110.
	/// </summary>
	public float spacingFactor = 0.1f;
	// the special items on sale: a tap opens the confirm panel to buy one
	public bool specialItems;

	[HideInInspector]
	public BattleScreenItemListData itemsData;
	[HideInInspector]
	public bool allItemsLocked;
	[HideInInspector]
	public string preChosenFloorsTip = string.Empty;
	[HideInInspector]
	public BattleScreenSelectedItemsList selectedItemsList;

	/// <summary>
	/// Every laid-out widget, with the template itself as the first one.
	/// </summary>
	List<GameObject> items = new List<GameObject>();
	GameObject templateItem;
	Vector3 templateLocalPosition;
	BattleScreenGUI battleScreenGUI;
	/// <summary>
	/// False whenever the list must be rebuilt on the next Update.
	/// </summary>
	bool listRefilled;

	void Start()
	{
		battleScreenGUI = HQ.center.uiManager.battleScreen.GetComponent<BattleScreenGUI>();
		templateItem = transform.Find("ItemWidget").gameObject;
		templateLocalPosition = templateItem.transform.localPosition;
	}

	void OnDisable()
	{
		listRefilled = false;
	}

	public void rebuildList()
	{
		listRefilled = false;
	}

	void Update()
	{
		// the special items are listed again, with the money left, when the confirm panel has closed
		if (battleScreenGUI.itemListsFilled && !listRefilled && !(specialItems && battleScreenGUI.confirmPanel.activeSelf))
		{
			fillList();
			listRefilled = true;
		}
	}

	void fillList()
	{
		foreach (GameObject item in items)
		{
			// The template survives because it is reused as the first widget; only its clones are
			// destroyed.
			if (item != templateItem) Destroy(item);
		}
		items.Clear();
		// Special items are rebuilt from the map state on each fill, which replaces itemsData.
		if (specialItems)
			fillSpecialItemDefs();

		List<BattleScreenItemDefinition> defs = itemsData.itemDefs;
		// With no items the template is hidden rather than destroyed, so it is still there for the
		// next fill.
		templateItem.SetActive(defs.Count > 0);
		UIWidget widget = templateItem.GetComponent<UIWidget>();
		float stepX = widget.width * (1f + spacingFactor);
		float stepY = widget.height * (1f + spacingFactor);
		// Number of columns that fit the panel, at least one; a panel 500 wide with a step of 110
		// gives 4. Unwrapped, every item shares one row.
		int columns = wrapItems ? Mathf.Max(1, (int)(GetComponent<UIPanel>().width / stepX)) : defs.Count;

		for (int i = 0; i < defs.Count; i++)
		{
			GameObject item = templateItem;
			if (i > 0)
			{
				item = Instantiate(templateItem) as GameObject;
				item.transform.parent = transform;
				item.transform.localScale = templateItem.transform.localScale;
				item.name = "ItemWidget" + i;
			}
			// Row and column come from the index: with 4 columns, item 5 lands in column 1 of row
			// 1, one step right and one step down.
			item.transform.localPosition = templateLocalPosition + new Vector3(stepX * (i % columns), -stepY * (i / columns), 0f);
			// The handler listens on the child button and later finds the definition on the
			// button's parent.
			UIEventListener.Get(item.transform.Find("ItemButton").gameObject).onClick = onClickItemHandler;
			FillItemData(item, defs[i]);
			items.Add(item);
		}
		refreshSelection();
	}

	void fillSpecialItemDefs()
	{
		itemsData = new BattleScreenItemListData();
		foreach (SpecialItemState state in HQ.center.mapState.specialItemStates.Values)
		{
			Boost boost = state.boostDef;
			bool affordable = HQ.center.currency.gold >= boost.costGold && HQ.center.currency.gems >= boost.costGems;
			// An item can be tapped if the player holds some already or can pay both its gold and
			// its gem cost.
			itemsData.itemDefs.Add(new BattleScreenItemDefinition { itemName = state.name, iconName = boost.iconName, costGold = boost.costGold, costGems = boost.costGems, amount = state.amount, available = state.amount > 0 || affordable });
		}
	}

	public void FillItemData(GameObject item, BattleScreenItemDefinition itemDefinition)
	{
		GameObject itemButton = item.transform.Find("ItemButton").gameObject;
		itemButton.GetComponent<UISprite>().spriteName = itemDefinition.iconName;
		itemButton.GetComponent<UIButton>().isEnabled = itemDefinition.available;
		itemButton.transform.Find("HighlightFrame").gameObject.SetActive(itemDefinition.selected);
		item.GetComponent<BattleScreenItemGUI>().itemDefinition = itemDefinition;
	}

	public void RefreshItems()
	{
		foreach (GameObject item in items)
		{
			FillItemData(item, item.GetComponent<BattleScreenItemGUI>().itemDefinition);
		}
	}

	public void SetEnabledForAllItems(bool enabled)
	{
		foreach (GameObject item in items)
		{
			item.transform.Find("ItemButton").GetComponent<UIButton>().isEnabled = enabled;
		}
	}

	void onClickItemHandler(GameObject buttonClicked)
	{
		AudioController.Play("button");
		if (specialItems)
		{
			battleScreenGUI.confirmPanel.GetComponent<BattleScreenConfirmPanel>().openPanel(buttonClicked.transform.parent.GetComponent<BattleScreenItemGUI>().itemDefinition);
			// Forces a refill, which Update delays until the confirm panel closes, so amounts and
			// availability are shown afresh.
			listRefilled = false;
			return;
		}

		if ((itemsData.listKind == BattleScreenItemListData.ListKind.FLOORS && battleScreenGUI.floorsTutorialNotReachedYet())
		    || (itemsData.listKind == BattleScreenItemListData.ListKind.POWERS && battleScreenGUI.powersTutorialNotReachedYet())
		    || HQ.center.showBSTutorialArrow)
		{
			return;	// no choice to make here
		}

		BattleScreenItemGUI itemGUI = buttonClicked.transform.parent.GetComponent<BattleScreenItemGUI>();
		BattleScreenItemDefinition itemDefinition = itemGUI.itemDefinition;
		if (allItemsLocked)
		{
			PrincessBubbleMap.Show(preChosenFloorsTip, false, 4.0f);
			return;
		}
		if (itemDefinition.preSelected)
		{
			PrincessBubbleMap.Show("This item is locked, you must use it on this level!", false, 4.0f);
			return;
		}
		if (itemDefinition.selected)
		{
			deselectElement(itemGUI);
			return;
		}

		if (itemsData.numSelectedByPlayer >= itemsData.maxToSelect)
		{
			// all slots taken: the earliest choice makes room
			if (itemsData.selectionOrderList.Count == 0) return;
			// Example: with a limit of 2 and A then B chosen, tapping C unselects A, leaving B and
			// C.
			itemsData.selectionOrderList[0].selected = false;
			itemsData.selectionOrderList.RemoveAt(0);
			itemsData.numSelectedByPlayer--;
		}
		itemDefinition.selected = true;
		itemsData.selectionOrderList.Add(itemDefinition);
		itemsData.numSelectedByPlayer++;
		selectionChanged();
	}

	public void deselectElement(BattleScreenItemGUI item)
	{
		item.itemDefinition.selected = false;
		// The count drops only if the item was in the order list, so deselecting twice does not
		// lower it twice.
		if (itemsData.selectionOrderList.Remove(item.itemDefinition))
		{
			itemsData.numSelectedByPlayer--;
		}
		selectionChanged();
	}

	void selectionChanged()
	{
		RefreshItems();
		refreshSelection();

		// Only a full selection goes on to the tutorial checks below.
		if (itemsData.numSelectedByPlayer < itemsData.maxToSelect) return;

		// a full choice ends the selection tutorial of this list
		if (itemsData.listKind == BattleScreenItemListData.ListKind.FLOORS && battleScreenGUI.inFloorsTutorial())
		{
			HQ.center.tutorialState.floorSelectionTutorialDone = true;
			battleScreenGUI.floorSelectionTutorialArrow.SetActive(false);
			if (PrincessBubbleMap.IsShown()) PrincessBubbleMap.Hide();
			// The powers arrow is shown next only if the powers tutorial is running.
			battleScreenGUI.powerSelectionTutorialArrow.SetActive(battleScreenGUI.inPowersTutorial());
		}
		else if (itemsData.listKind == BattleScreenItemListData.ListKind.POWERS && battleScreenGUI.inPowersTutorial())
		{
			HQ.center.tutorialState.powerSelectionTutorialDone = true;
			battleScreenGUI.powerSelectionTutorialArrow.SetActive(false);
		}
	}

	void refreshSelection()
	{
		// The slots list registers itself in its own Start, so it can still be null here.
		if (selectedItemsList != null) selectedItemsList.RefreshSlots();
		battleScreenGUI.refreshSelectedItemsAndBattleButton();
	}
}
