/*
 * Fills an info panel with one battle-screen item's icon, name and description; openPanel does not
 * activate the panel itself, and the close button hides it again.
 */
using UnityEngine;

public class BattleScreenInfoGUI : MonoBehaviour
{
    public GameObject closeButton;
    
    BattleScreenGUI battleScreenGUI;



	// Use this for initialization
	void Start ()
	{
		UIEventListener.Get(closeButton).onClick += onCloseEventHandler;
	}

	public void openPanel(BattleScreenItemDefinition itemDefinition)
	{
		UISprite itemSprite    = transform.Find("InfoBgSprite").Find("ItemSprite").gameObject.GetComponent<UISprite>();
        itemSprite.spriteName = itemDefinition.iconName;

		GameObject nameLabelGO = transform.Find("NameLabel").gameObject;
		UILabel nameLabel    = nameLabelGO.GetComponent<UILabel>();
		nameLabel.text = itemDefinition.itemName;

		UILabel descLabel = transform.Find("DescLabel").gameObject.GetComponent<UILabel>();
		descLabel.text = itemDefinition.description;
	}

	
	public void onCloseEventHandler(GameObject closeButton)
	{
		closePanel();
	}

	private void closePanel()
	{
		// The list refresh is skipped while no BattleScreenGUI is linked; the panel is hidden
		// either way.
		if(battleScreenGUI != null)
			battleScreenGUI.RefreshAllItems();
		gameObject.SetActive(false);
	}


	// Update is called once per frame
	void Update ()
	{
	}
}
