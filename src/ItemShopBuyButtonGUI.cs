/*
 * Holds the shop item state that a buy button works on, hidden from the inspector.
 */
using UnityEngine;

public class ItemShopBuyButtonGUI : MonoBehaviour
{
	[HideInInspector]
	public ShopItemState itemState;
}
