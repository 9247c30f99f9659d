/*
 * Shows a buy-or-sell confirmation for one special item, and on confirm moves gold or gems and
 * changes the owned count in both the item definition and the map state. openPanel must run before
 * the object is first activated, because Start subscribes the handlers to the buttons that
 * openPanel looks up. Opening the panel greys out the parent SpecialItemsPanelGUI's items. Confirm
 * and cancel both close through closePanel, which asks that panel to refresh its items and then
 * hides this one.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialItemConfirmPanel : MonoBehaviour {

	private GameObject goldButton;
	private GameObject gemButton;

	[HideInInspector]
	private GameObject confirmButton;
	[HideInInspector]
	private GameObject closeButton;
	[HideInInspector]
	private GameObject okButton;

	private int toPayGold;
	private int toPayGems;

	public SpecialItemGUIDef chosenItemDefinition;

	private SpecialItemsPanelGUI specialItemsPanelGUI;

	void Start () {
		UIEventListener.Get(closeButton).onClick += this.onCloseEventHandler;
		UIEventListener.Get(confirmButton).onClick += this.onConfirmEventHandler;
		UIEventListener.Get(okButton).onClick += this.onCloseEventHandler;
	}
	
	public void openPanel(SpecialItemGUIDef itemDefinition){
		chosenItemDefinition = itemDefinition;
		confirmButton = transform.Find("ConfirmButton").gameObject;
		closeButton = transform.Find("CancelButton").gameObject;
		okButton = transform.Find("OKButton").gameObject;
		confirmButton.SetActive(true);
		closeButton.SetActive(true);
		okButton.SetActive(false);
		GameObject itemNameLabel = transform.Find("TradeItemNameLabel").gameObject;
		UILabel itemNameUILabel =itemNameLabel.GetComponent<UILabel>();
		// An amount of zero means the player owns none, so the panel offers a purchase; any other
		// amount offers a sale, and onConfirmEventHandler applies the same rule.
		string title = itemDefinition.amount==0?"Buy ":"Sell ";
		itemNameUILabel.text = title + itemDefinition.itemName;
		toPayGold = itemDefinition.costGold;
		toPayGems = itemDefinition.costGems;
		GameObject forAmountLabel = transform.Find("ForAmountLabel").gameObject;
		UILabel forAmountUILabel =forAmountLabel.GetComponent<UILabel>();
		// Gold takes precedence: the shown price is the gold cost when it is above zero, otherwise
		// the gem cost.
		string price = toPayGold>0?toPayGold.ToString():toPayGems.ToString();
		forAmountUILabel.text = " for "+price+"?";
		transform.Find("GoldIconSprite").gameObject.SetActive(toPayGold>0);
		transform.Find("GemIconSprite").gameObject.SetActive(toPayGems>0);
		GameObject specialPanel = transform.parent.gameObject;
		specialItemsPanelGUI = specialPanel.GetComponent<SpecialItemsPanelGUI>();
		specialItemsPanelGUI.disableAllItems();

		gameObject.SetActive(true);
	}
	
	public void onCloseEventHandler (GameObject closeButton){
		closePanel();
	}

	public void onConfirmEventHandler (GameObject confirmButton){
		int amount = 0;
		string type = string.Empty;
		int goldBefore = HQ.center.currency.gold;
		int gemsBefore = HQ.center.currency.gems;
		// Example: buying with costGold 50 while holding 200 gold leaves 150 gold and raises the
		// amount from 0 to 1; gems are untouched because gold is checked first.
		bool buying = chosenItemDefinition.amount==0;
		if(toPayGold>0){
			amount = toPayGold;
			type = "gold";
			if(buying){
				HQ.center.currency.gold-= toPayGold;
			}
			else{
				HQ.center.currency.gold+= toPayGold;
			}
		}
		else if(toPayGems>0){
			amount = toPayGems;
			type = "gems";
			if(buying){
				HQ.center.currency.gems-= toPayGems;
			}
			else{
				HQ.center.currency.gems+= toPayGems;
			}
		}
		int diff=0;
		if(buying){
			chosenItemDefinition.amount++;
			diff = 1;
		}
		else {
			chosenItemDefinition.amount--;
			diff = -1;
		}
		// The map state changes by the same step as the definition.
		HQ.center.mapState.specialItemStates[chosenItemDefinition.itemName].amount += diff;
		if(!buying) HQ.center.mapState.specialItemStates[chosenItemDefinition.itemName].sold++;

		// Selling the last unit of a selected item unselects it, lowers the owning list's count
		// and drops the first equipped entry with the same name, stopping right after that
		// removal.
		if(chosenItemDefinition.selected && chosenItemDefinition.amount==0){
			chosenItemDefinition.selected = false;
			chosenItemDefinition.listGUI.numSelected--;
			foreach(EquippedItem item in HQ.center.playerState.equippedItems){
				if(item.name==chosenItemDefinition.itemName){
					HQ.center.playerState.equippedItems.Remove(item);
					break;
				}
			}
		}
		closePanel();
	}

	private void closePanel(){
		specialItemsPanelGUI.RefreshAllItems();
		gameObject.SetActive(false);
	}
	
	void Update () {
	}
}
