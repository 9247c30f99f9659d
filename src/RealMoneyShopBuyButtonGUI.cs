/*
 * Stores a RealMoneyItemDefinition on a game object and hides it from the Unity Inspector.
 */
using UnityEngine;

public class RealMoneyShopBuyButtonGUI : MonoBehaviour
{
	[HideInInspector]
	public RealMoneyItemDefinition itemState;
}
