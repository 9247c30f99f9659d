/*
 * Shows a buy confirmation dialog for one battle-screen item, takes gold or gems from the shared
 * currency when the player confirms, and writes the item's new amount back to the map state.
 * openPanel must run first: it looks up the child buttons and labels, fills them from the item
 * definition, disables every item in the parent BattleScreenGUI and then activates the panel.
 * Confirm, Cancel and OK all end in closePanel, which refreshes the parent lists and hides the
 * panel.
 */
using UnityEngine;

public class BattleScreenConfirmPanel : MonoBehaviour
{
	GameObject goldButton;
	GameObject gemButton;
	
	[HideInInspector]
	GameObject confirmButton;
	[HideInInspector]
	GameObject closeButton;
	[HideInInspector]
	GameObject okButton;

	int goldAmount;
	int gemsAmount;

	public BattleScreenItemDefinition chosenItemDefinition;
	BattleScreenGUI battleScreenGUI;



	// Use this for initialization
	void Start ()
	{
		// Start runs only on the first activation, so these button fields must already have been
		// filled by openPanel; the OK button closes the panel just like Cancel.
		UIEventListener.Get(closeButton).onClick += onCloseEventHandler;
		UIEventListener.Get(confirmButton).onClick += onConfirmEventHandler;
		UIEventListener.Get(okButton).onClick += onCloseEventHandler;	
	}

	public void openPanel(BattleScreenItemDefinition itemDefinition)
	{
		this.chosenItemDefinition = itemDefinition;

		confirmButton = transform.Find("ConfirmButton").gameObject;
		closeButton = transform.Find("CancelButton").gameObject;
		okButton = transform.Find("OKButton").gameObject;


		confirmButton.SetActive(true);
		closeButton.SetActive(true);
		okButton.SetActive(false);
		
		GameObject nameLabelGO = transform.Find("BuyItemNameLabel").gameObject;
		UILabel nameLabel    = nameLabelGO.GetComponent<UILabel>();
		nameLabel.text = "Buy " + itemDefinition.itemName;
		
		goldAmount = itemDefinition.costGold;
		gemsAmount = itemDefinition.costGems;
		GameObject forAmountLabelGO = transform.Find("ForAmountLabel").gameObject;
		UILabel forAmountLabel    = forAmountLabelGO.GetComponent<UILabel>();
		// Gold takes precedence in the label: costGold 20 with costGems 5 reads " for 20?", and
		// only a zero gold cost shows the gem price.
		string value = goldAmount>0 ? goldAmount.ToString() : gemsAmount.ToString();
		forAmountLabel.text = " for " + value + "?";
		
		transform.Find("GoldIconSprite").gameObject.SetActive(goldAmount>0);
		transform.Find("GemIconSprite").gameObject.SetActive(gemsAmount>0);
		
		GameObject parentGO = this.transform.parent.gameObject;
		battleScreenGUI = parentGO.GetComponent<BattleScreenGUI>();
		
		battleScreenGUI.SetEnabledForAllItems(false);
		
		gameObject.SetActive(true);
	}

	
	public void onCloseEventHandler(GameObject closeButton)
	{
		closePanel();
	}

	public void onConfirmEventHandler(GameObject confirmButton)
	{
		int nCurrencyLeftForTransaction = 0;
		string currencyGemOrGold = string.Empty;

		int currentGold = HQ.center.currency.gold;
		int currentGems = HQ.center.currency.gems;

		// An amount of zero means the item is bought: gold is used when it has a price and the
		// player has enough, otherwise gems. Example: costGold 0, costGems 5 and 12 gems leave 7
		// gems.
		if(chosenItemDefinition.amount == 0 )//Buy
		{
			if(goldAmount>0 && currentGold>= goldAmount)
			{
				nCurrencyLeftForTransaction = goldAmount;
				currencyGemOrGold = "gold";
				HQ.center.currency.gold -= goldAmount;
			}
			else if(currentGems >= gemsAmount)
			{
				nCurrencyLeftForTransaction = gemsAmount;
				currencyGemOrGold = "gems";
				HQ.center.currency.gems -= gemsAmount;
			}
		}

		// A zero amount becomes 1 and any other amount drops by one; the result is copied into the
		// map state entry keyed by the item name.
		if(chosenItemDefinition.amount == 0 )//Buy
		{
			chosenItemDefinition.amount++;
		}
		else
		{
			chosenItemDefinition.amount--;
		}

		HQ.center.mapState.specialItemStates[chosenItemDefinition.itemName].amount =  chosenItemDefinition.amount;

		closePanel();
	}

	private void closePanel()
	{
		battleScreenGUI.RefreshAllItems();
		gameObject.SetActive(false);
	}


	// Update is called once per frame
	void Update ()
	{
	}
}
