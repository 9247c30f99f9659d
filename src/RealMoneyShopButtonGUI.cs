/*
 * A shop button holding one item definition; clicking it plays a sound and starts that item's
 * purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale.Publishing;
using TabTale;

public class RealMoneyShopButtonGUI : MonoBehaviour
{
    public RealMoneyItemDefinition itemState;
    
    // Use this for initialization
    void Start()
    {

    }

    public void BuyClick()
    {
        AudioController.Play("button");
        RealMoneyShop.BuyItem(itemState.id);

        // For the "Character" item, the guide book's hero display is updated right after the
        // purchase starts, before any result arrives.
        if (itemState.id == "Character")
        {
            GuideBookBottom.manager.HeroChange();
        }
    }

    void OnBecameVisible()
    {

    }

    public void resetAlertVisibility()
    {
    }

    public void removeAlert()
    {

    }

    private void initializeAlertIcon()
    {
    }

    void Update()
    {
    }
}
