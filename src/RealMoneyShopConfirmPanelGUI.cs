/*
 * Runs the confirmation dialog for real-money purchases. openPanel sums an item's coin and gem
 * awards, fills the name and price labels, shows Confirm and Cancel, and disables the buttons of
 * the parent RealMoneyShopGUI. Once a purchase finishes, ConfirmComplete reuses the same panel to
 * show the result: it hides the icons and the Confirm and Cancel buttons, shows OK, and stores the
 * result text in stateOfBuy. closePanel reads stateOfBuy to choose between returning to the
 * upgrade shop, closing the store, reviving, or unpausing.
 */
using UnityEngine;

public class RealMoneyShopConfirmPanelGUI : MonoBehaviour {
	
	public GameObject RMConfirmPanel;
	
	private GameObject goldButton;
	private GameObject gemButton;
	private GameObject confirmButton;
	private GameObject closeButton;
	private GameObject okButton;	
	private GameObject rmConfirmPanel;
	private GameObject itemNameLabel;	
	private GameObject forAmountLabel;	
	
	/// <summary>
	/// Totals of the chosen item's coin and gem awards, recomputed on each openPanel call.
	/// </summary>
	private int toReceiveGold;
	private int toReceiveGems;
	/// <summary>
	/// Result text set by ConfirmComplete and compared with "SUCCESS" in closePanel. It stays null
	/// until ConfirmComplete runs, so closePanel skips its success branches before then.
	/// </summary>
	private string stateOfBuy;	
	
	private RealMoneyItemDefinition chosenItemState;
	
	private RealMoneyShopGUI realMoneyShopGUI;
	
	public void openPanel(RealMoneyItemDefinition itemState) {
		
		chosenItemState = itemState;
		
		// Reset first so the totals do not carry over from an earlier opening.
		toReceiveGold = 0;
		toReceiveGems = 0;
		
		// Example: awards of 100 coins, 50 coins and 5 gems give gold 150 and gems 5. Awards of
		// any other kind are ignored.
		foreach (RealMoneyAward award in itemState.Award) {
			
			if (award.kind == RealMoneyShop.currencyKind.coins) {
				
				toReceiveGold += award.amount;
			}
			
			
			if (award.kind == RealMoneyShop.currencyKind.gems) {
				
				toReceiveGems += award.amount;
			}
		}
		
		RMConfirmPanel.gameObject.SetActive(true);
		
		
		
		// Finds the panel by child name under the static RealMoneyShop.realMoneyShop, not through
		// the RMConfirmPanel field, so that instance must exist here.
		rmConfirmPanel = RealMoneyShop.realMoneyShop.transform.FindChild("RMConfirmPanel").gameObject;
		
		confirmButton = rmConfirmPanel.transform.FindChild("ConfirmButton").gameObject;
		closeButton = rmConfirmPanel.gameObject.transform.FindChild("CancelButton").gameObject;
		okButton = rmConfirmPanel.gameObject.transform.FindChild("OKButton").gameObject;
		
		
		// Pre-purchase layout. ConfirmComplete later reverses these three states.
		confirmButton.SetActive(true);
		closeButton.SetActive(true);
		okButton.SetActive(false);
		
		
		itemNameLabel = rmConfirmPanel.transform.FindChild("BuyItemNameLabel").gameObject;
		UILabel chosenItemName = itemNameLabel.GetComponent<UILabel>();
		chosenItemName.text = itemState.name;
		
		forAmountLabel = rmConfirmPanel.transform.FindChild("ForAmountLabel").gameObject;
		UILabel forAmountLbl = forAmountLabel.GetComponent<UILabel>();
		// Each string falls back to the other currency when its own total is zero. For example,
		// gold 0 and gems 20 make coinString "20".
		string coinString = toReceiveGold > 0 ? toReceiveGold.ToString() : toReceiveGems.ToString();
        string gemString = toReceiveGems > 0 ? toReceiveGems.ToString() : toReceiveGold.ToString();
		
		
		
		// For this id the label starts empty. Otherwise it starts with the price, and a line for
		// the item's kind is appended after it.
		if (itemState.id == "com.norsano.hightower.videocoins")
        {
           forAmountLbl.text = string.Empty; 
        }
		else
        {
            forAmountLbl.text = "BUY FOR " + itemState.price;
        }
        if (itemState.kind == RealMoneyShop.itemKind.coins)
        {
            forAmountLbl.text = forAmountLbl.text + "\n Coins : " + coinString + " ?";
        }
        if (itemState.kind == RealMoneyShop.itemKind.gems)
        {
            forAmountLbl.text = forAmountLbl.text + "\n Gems : " + gemString + "?";
        } 
        // The icon sprites are children of this object, not of RMConfirmPanel. Special-event items
        // hide both icons. Other items show each icon only when its total is positive.
        if (itemState.kind == RealMoneyShop.itemKind.specialEvent)
        {
            base.gameObject.transform.FindChild("GoldIconSprite").gameObject.SetActive(false);
            base.gameObject.transform.FindChild("GemIconSprite").gameObject.SetActive(false);
        }
        else
        {
            base.gameObject.transform.FindChild("GoldIconSprite").gameObject.SetActive(toReceiveGold > 0);
            base.gameObject.transform.FindChild("GemIconSprite").gameObject.SetActive(toReceiveGems > 0);
        }
		
		// The parent object must carry RealMoneyShopGUI. The shop's buttons stay disabled while
		// this dialog is open.
		GameObject parentGO = base.transform.parent.gameObject;

        realMoneyShopGUI = parentGO.GetComponent<RealMoneyShopGUI>();
		
		realMoneyShopGUI.SetEnabledForAllButtons(false);
	}
	
	
	/// <summary>
	/// Caches the panel's children and wires the handlers. The OK and Cancel buttons both go to
	/// onCloseEventHandler.
	/// </summary>
	void Start() {

        confirmButton = RMConfirmPanel.transform.FindChild("ConfirmButton").gameObject;
		closeButton = RMConfirmPanel.gameObject.transform.FindChild("CancelButton").gameObject;
		okButton = RMConfirmPanel.gameObject.transform.FindChild("OKButton").gameObject;
        itemNameLabel = RMConfirmPanel.transform.FindChild("BuyItemNameLabel").gameObject;
        forAmountLabel = RMConfirmPanel.transform.FindChild("ForAmountLabel").gameObject;
		//add the event listeners for the buttons
	
		UIEventListener.Get (closeButton).onClick += onCloseEventHandler;
		UIEventListener.Get (confirmButton).onClick += onConfirmEventHandler;	
		UIEventListener.Get (okButton).onClick += onCloseEventHandler;	
	}
	
	
	public void onCloseEventHandler (GameObject closeButton) {	
		
		closePanel();
		
		
	}
	
	public void onConfirmEventHandler(GameObject confirmButton) {

}

	/// <summary>
	/// Plays the button sound, then does the rest only when a shop instance exists or the game is
	/// in shop-without-store mode. The blocking overlay is hidden only when a store is present.
	/// </summary>
	public void closePanel() {
		
		
		AudioController.Play("button");
		
		
		
		if (RealMoneyShop.realMoneyShop != null || (RealMoneyShop.realMoneyShop == null && RealMoneyShop.shopWithoutRMStore) ){
			
			if (!RealMoneyShop.shopWithoutRMStore) {
			
		RealMoneyShopGUI.blockWaitForRespone.SetActive(false);
		}
		
		gameObject.SetActive(false);
		
		
		
		 // On a success with closeOnSUCCESS set, it goes back to the upgrade shop's last tab or
		 // closes the store, then raises the closed-with-no-purchase event.
		 if (RealMoneyShop.closeOnSUCCESS && stateOfBuy == "SUCCESS") {
         
           
			
				if (RealMoneyShop.openUpgradeShop){
					
				HQ.center.uiManager.itemShopGUI.switchToLastTabAfterPurchase();
				}
				else {
					
					RealMoneyShop.closeRealMoneyStore();
				}
				
				EventManager.manager.RealMoneyShopClosedWithNoPurchase();
				
		}
						
		// In shop-without-store mode, a success triggers the revive. Any other result clears the
		// mode flag and unpauses the game.
		if (RealMoneyShop.shopWithoutRMStore && stateOfBuy == "SUCCESS") {
			
			InGameUI.manager.ReviveYesClicked();
			
		}
		else if (RealMoneyShop.shopWithoutRMStore  && stateOfBuy != "SUCCESS"){
			
			RealMoneyShop.shopWithoutRMStore = false;
			Game.manager.Pause (false);
			
		}			
		
	   }
		
      
		
	}
	
	
	public void ConfirmComplete (string discription, string itemId)
	{
		// Because && binds tighter than ||, this passes when the settings panel or the shop
		// instance exists, or when there is no shop but shop-without-store mode is on.
		if (SettingPanelGUI.settingPanel != null || RealMoneyShop.realMoneyShop != null || RealMoneyShop.realMoneyShop == null && RealMoneyShop.shopWithoutRMStore) {
		
		Debug.Log("string     "+ discription +"        string       "+ itemId);
		
		
		stateOfBuy = discription;
		
		RMConfirmPanel.gameObject.SetActive(true);	
		
		// The children are looked up again so the references are set even if this runs before
		// Start has cached them.
		confirmButton = RMConfirmPanel.transform.FindChild("ConfirmButton").gameObject;
		closeButton = RMConfirmPanel.gameObject.transform.FindChild("CancelButton").gameObject;
		okButton = RMConfirmPanel.gameObject.transform.FindChild("OKButton").gameObject;
		itemNameLabel = RMConfirmPanel.transform.FindChild("BuyItemNameLabel").gameObject;
		forAmountLabel = RMConfirmPanel.transform.FindChild("ForAmountLabel").gameObject;
		
		
		
		base.gameObject.transform.FindChild("GoldIconSprite").gameObject.SetActive(false);
		
		base.gameObject.transform.FindChild("GemIconSprite").gameObject.SetActive(false);
		confirmButton.SetActive(false);
		closeButton.SetActive(false);
		okButton.SetActive(true);
		
		UILabel chosenItemName = itemNameLabel.GetComponent<UILabel>();
		// "All items" and "No items" are shown as they are. Any other id is mapped to its in-app
		// type, and the enum's name is used to fetch the item definition whose name is displayed.
		if ((itemId != "All items") && (itemId != "No items")) {

            TabTale.InAppType type = TabTale.InApps.GetInAppType(itemId);

			string itemName = System.Enum.GetName(typeof(TabTale.InAppType), type);
			
			RealMoneyItemDefinition itemState = RealMoneyShop.GetRealitemdefinition (itemName);
			
			chosenItemName.text = string.Empty;
		
			chosenItemName.text = itemState.name;
		}
		else {
			
			chosenItemName.text = string.Empty;
		
			chosenItemName.text = itemId;
			
		}
		
		// A "Cancelled" result replaces the item name with "Purchase".
		if (discription == "Cancelled") {
			
			chosenItemName.text = string.Empty;
			chosenItemName.text = "Purchase";
			
		}
		
		
		
		UILabel forAmountLbl = forAmountLabel.GetComponent<UILabel>();
		forAmountLbl.text = string.Empty;
		forAmountLbl.text = discription;
				
		RealMoneyShop.restoreItem = false;
		
		// Closes right away on a success. closePanel then sees stateOfBuy as "SUCCESS" and takes
		// its success branches.
		if (RealMoneyShop.closeOnSUCCESS && discription == "SUCCESS") {closePanel();}
		}
		
	}
	
	void Update() {
		
	}	
}
