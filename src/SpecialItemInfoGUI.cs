/*
 * Shows an item's icon, name, description and any level lock in a read-only panel, greying out the
 * parent SpecialItemsPanelGUI's items while open and refreshing them when OK closes it. Start
 * subscribes to okButton, so openPanel, which finds that button, has to run before the panel first
 * activates.
 */
using UnityEngine;

public class SpecialItemInfoGUI : MonoBehaviour {
	public GameObject okButton;
	private SpecialItemsPanelGUI specialItemsPanelGUI;

	public void openPanel(SpecialItemGUIDef itemDefinition){
		okButton = transform.Find("OKButton").gameObject;
		okButton.SetActive(true);
		UISprite itemSprite = transform.Find("ItemSprite").gameObject.GetComponent<UISprite>();
		itemSprite.spriteName = itemDefinition.iconName;
		GameObject itemNameLabel = transform.Find("NameLabel").gameObject;
		UILabel itemNameUILabel = itemNameLabel.GetComponent<UILabel>();
		itemNameUILabel.text = itemDefinition.itemName;
		UILabel itemDescLabel = transform.Find("DescLabel").gameObject.GetComponent<UILabel>();
		itemDescLabel.text = itemDefinition.description;
		UILabel lockedLabel = transform.Find("LockedLabel").gameObject.GetComponent<UILabel>();
		// The lock label is shown only for level-locked items, and its text, built from
		// playerLevelReq, is set only then.
		lockedLabel.gameObject.SetActive(itemDefinition.lockedByLevelRequirements);
		if(itemDefinition.lockedByLevelRequirements){
			lockedLabel.text = "ONLY HEROS OF LEVEL "+itemDefinition.playerLevelReq+" CAN USE THIS ITEM";
		}
		GameObject specialPanel = transform.parent.gameObject;
		specialItemsPanelGUI = specialPanel.GetComponent<SpecialItemsPanelGUI>();
		specialItemsPanelGUI.disableAllItems();
		gameObject.SetActive(true);
	}

	void Start () {
		UIEventListener.Get(okButton).onClick += this.onCloseEventHandler;
	}

	public void onCloseEventHandler (GameObject closeButton){
		closePanel();
	}
	
	private void closePanel(){
		specialItemsPanelGUI.RefreshAllItems();
		gameObject.SetActive(false);
	}
	
	void Update () {
	}
}
