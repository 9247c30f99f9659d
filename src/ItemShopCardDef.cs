// One card of the item shop: the item's definition and the player's state of it.
public class ItemShopCardDef
{
	public ShopItemDefinition itemDef;
	public ShopItemState itemState;
}
