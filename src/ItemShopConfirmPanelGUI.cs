/*
 * Shows a confirmation panel for buying or rushing a shop item, charges the player on confirm,
 * then moves the item's state forward. openPanel caches the confirm and cancel buttons, fills the
 * labels and activates the panel. Start subscribes the click handlers to those cached buttons, so
 * openPanel has to run before the panel is first activated. On confirm, gold is charged when the
 * item has a gold price, otherwise gems. Only when a charge succeeds does the item rush, start a
 * timed upgrade or level up, and the parent shop refresh. The static helper reuses the same panel
 * to show a message with an OK button.
 */
using UnityEngine;

public class ItemShopConfirmPanelGUI : MonoBehaviour
{
	
	private GameObject goldButton;
	private GameObject gemButton;
	private GameObject confirmButton;
	private GameObject closeButton;
	
	private int toPayGold;
	private int toPayGems;
	public ShopItemState chosenItemState;
	
	private ItemShopGUI itemShopGUI;

	public void openPanel(ShopItemState itemState)
	{
		chosenItemState = itemState;
		confirmButton = this.transform.Find("ConfirmButton").gameObject;
		closeButton = this.transform.Find("CancelButton").gameObject;
		
		confirmButton.SetActive(true);
		closeButton.SetActive(true);

		GameObject itemText = this.transform.Find("BuyItemNameLabel").gameObject;
		UILabel itemLabel = itemText.GetComponent<UILabel>();
		// An item already upgrading is rushed, so it is labelled with the rush verb instead of
		// buy.
		string verb = itemState.upgrading ? "RUSH " : "BUY ";
		itemLabel.text = verb + itemState.definition.name;
		
		if (itemState.upgrading) {
			toPayGems = 0;
			// The rush price comes from the upgrade bar under the parent shop's last clicked buy
			// button and is always charged in gold.
			GameObject upgradeBarObj = this.transform.parent.GetComponent<ItemShopGUI>().lastBuyButtonClicked.transform.Find("UpgradeBar").gameObject;
			ItemShopUpgradeBarGUI upgradeBar = upgradeBarObj.GetComponent<ItemShopUpgradeBarGUI>();
			toPayGold = upgradeBar.calculateRushPrice(-1f);
		} else {
			// A purchase costs the price of the next level, in gold, gems or both.
			toPayGold = itemState.GetCostGold(itemState.currentLevel + 1);
			toPayGems = itemState.GetCostGem(itemState.currentLevel + 1);
		}

		GameObject forAmountText = this.transform.Find("ForAmountLabel").gameObject;
		UILabel forAmountLabel = forAmountText.GetComponent<UILabel>();

		// A gold price takes precedence over gems. For example, currentLevel 2 with gold 0 and
		// gems 5 reads "LEVEL 3 FOR 5?".
		string price = toPayGold > 0 ? toPayGold.ToString() : toPayGems.ToString();
		forAmountLabel.text = "LEVEL " + (chosenItemState.currentLevel + 1).ToString() + " FOR " + price + "?";
		
		this.transform.Find("GoldIconSprite").gameObject.SetActive(toPayGold > 0);
		this.transform.Find("GemIconSprite").gameObject.SetActive(toPayGems > 0);
		
		GameObject itemShopParentObj = this.transform.parent.gameObject;
		itemShopGUI = itemShopParentObj.GetComponent<ItemShopGUI>();
		// Caches the parent shop, which the confirm handler uses afterwards.
		itemShopGUI.SetEnabledForAllButtons(true);
		
		this.gameObject.SetActive(true);
	}

	void Start () 
	{
		UIEventListener.Get(closeButton).onClick += onCloseEventHandler;
		UIEventListener.Get(confirmButton).onClick += onConfirmEventHandler;
	}
	
	public void onCloseEventHandler(GameObject closeButton)
	{
		closePanel();
	}
	
	public void onConfirmEventHandler(GameObject confirmButton)
	{
		int toSpend = 0;
		string resource = string.Empty;
		int availableGold = HQ.center.currency.gold;
		int availableGems = HQ.center.currency.gems;
		// A positive gold price with too little gold matches neither branch, because the gem
		// branch needs toPayGold <= 0. With a price of 100 and 80 gold, nothing is spent, but the
		// panel still closes.
		if (toPayGold > 0 && availableGold >= toPayGold) {
			toSpend = toPayGold;
			resource = "gold";
			HQ.center.currency.gold -= toPayGold;
		} else if (toPayGold <= 0 && availableGems >= toPayGems) {
			toSpend = toPayGems;
			resource = "gems";
			HQ.center.currency.gems -= toPayGems;
		}

		closePanel();

		// An empty resource means nothing was charged, so the item state stays unchanged.
		if (resource != string.Empty)
		{
			GameObject upgradeBarObj = itemShopGUI.lastBuyButtonClicked.transform.Find("UpgradeBar").gameObject;
			if (chosenItemState.upgrading) {
				chosenItemState.FinishUpgrade();
				upgradeBarObj.SetActive(false);
			} else if (chosenItemState.getNextLevelDefinition().upgradeTime > 0.0f) {
				chosenItemState.StartUpgrade();
				ItemShopUpgradeBarGUI upgradeBar = upgradeBarObj.GetComponent<ItemShopUpgradeBarGUI>();
				upgradeBar.StartUpgradeGUIUpdate();
			} else {
				chosenItemState.LevelUp();
			}
			
			itemShopGUI.RefreshItems();
		}
	}
	
	private void closePanel() {
		this.gameObject.SetActive(false);	
	}
	
	public static void OpenConfriemMessage(string discription,string itemId)
	{
		// Does nothing while a RealMoneyShop instance exists. Otherwise it swaps confirm and
		// cancel for OK and hides both price icons.
		if(RealMoneyShop.realMoneyShop==null){

			Transform panel = HQ.center.uiManager.itemShopConfirmPanelGUI.transform;
			panel.gameObject.SetActive(true);
			panel.Find("ConfirmButton").gameObject.SetActive(false);
			panel.Find("CancelButton").gameObject.SetActive(false);
			panel.Find("OKButton").gameObject.SetActive(true);
			panel.Find("GoldIconSprite").gameObject.SetActive(false);
			panel.Find("GemIconSprite").gameObject.SetActive(false);
	
			GameObject itemText = panel.Find("BuyItemNameLabel").gameObject;
			UILabel itemLabel = itemText.GetComponent<UILabel>();
           itemLabel.text =RealMoneyShop.GetRealitemdefinition(itemId).name;
	
			GameObject forAmountText =panel.Find("ForAmountLabel").gameObject;
			UILabel forAmountLabel = forAmountText.GetComponent<UILabel>();
	        forAmountLabel.text =string.Empty;
	        forAmountLabel.text = discription;
	      
		}
	}

	public void announceUpgradeComplete()
	{
		// Reuses the panel's labels to announce the level that chosenItemState has now reached. It
		// relies on the buttons cached by openPanel.
		GameObject itemText = this.transform.Find("BuyItemNameLabel").gameObject;
		UILabel itemLabel = itemText.GetComponent<UILabel>();
		itemLabel.text = chosenItemState.definition.name + " has just";
		
		GameObject forAmountText = this.transform.Find("ForAmountLabel").gameObject;
		UILabel forAmountLabel = forAmountText.GetComponent<UILabel>();
		forAmountLabel.text = "upgraded to level " + chosenItemState.currentLevel + "!";
		
		this.transform.Find("GoldIconSprite").gameObject.SetActive(false);
		this.transform.Find("GemIconSprite").gameObject.SetActive(false);
		
		confirmButton.SetActive(false);
		closeButton.SetActive(false);
	}
	
	void Update () 
	{
	
	}
}
