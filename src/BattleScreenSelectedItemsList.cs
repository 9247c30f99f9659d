/*
 * Shows the chosen items of a source list in a row of slots. Start links this component to the
 * source list, so that list's selection changes call RefreshSlots, and asks the battle screen to
 * create the slot templates. RefreshSlots fills the slots in list order with the icons of selected
 * items. Selected items beyond the slot count are skipped, and any leftover slots hide their
 * icons.
 */
using UnityEngine;
using System.Collections.Generic;

// the slots showing the items chosen in sourceItemList; a tap on a slot's icon gives the item back (BattleScreenGUI)
public class BattleScreenSelectedItemsList : MonoBehaviour
{
	public GameObject sourceItemList;

	List<GameObject> slots = new List<GameObject>();
	BattleScreenItemListGUI listGUI;

	void Start()
	{
		listGUI = sourceItemList.GetComponent<BattleScreenItemListGUI>();
		listGUI.selectedItemsList = this;
		HQ.center.uiManager.battleScreen.GetComponent<BattleScreenGUI>().createIconTemplates(GetComponent<UIScrollView>(), slots);
	}

	public void RefreshSlots()
	{
		int index = 0;
		foreach (BattleScreenItemDefinition itemDef in listGUI.itemsData.itemDefs)
		{
			if (itemDef.selected && index < slots.Count)
			{
				GameObject icon = slots[index++].transform.Find("ItemIcon").gameObject;
				icon.SetActive(true);
				icon.GetComponent<UISprite>().spriteName = itemDef.iconName;
			}
		}
		for (; index < slots.Count; index++)
		{
			slots[index].transform.Find("ItemIcon").gameObject.SetActive(false);
		}
	}
}
