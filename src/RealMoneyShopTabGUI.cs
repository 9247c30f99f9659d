/*
 * Forwards a tab click to the store's RealMoneyShopGUI, switching to the Tab set on this button.
 */
using UnityEngine;
using Json = fastJSON.JSON;

public class RealMoneyShopTabGUI : MonoBehaviour
{
    public RealMoneyShopGUI.Tab tab;

	void Start () 
	{

    }
	
	void Update () {
	
	}

    public void onButtonClick()
    {
        RealMoneyShop.realMoneyShop.GetComponent<RealMoneyShopGUI>().switchToTab(tab);
    }
}
