/*
 * Shop item definition for the floor shop. It fixes shopType to FLOOR_SHOP, names its config
 * table, and builds its id from kind and that shop type.
 */
using TabTale;

public class FloorShopItemDefinition : ShopItemDefinition, IConfigData
{
	public FloorShopItemDefinition() : base()
	{
		shopType = ShopItemSheetUtil.ShopType.FLOOR_SHOP;
	}

	public override string GetTableName()
	{
		return "floorShopItemDefinition_Config";
	}

	public override string GetId()
	{
        return ShopItemSheetUtil.kindToString(kind, ShopItemSheetUtil.ShopType.FLOOR_SHOP);
	}

	/// <summary>
	/// Copies by writing this object to JSON and parsing it back as the same subclass.
	/// </summary>
	public override IConfigData Clone()
	{
		string copyData = LitJson.JsonMapper.ToJson(this);
		FloorShopItemDefinition item = LitJson.JsonMapper.ToObject<FloorShopItemDefinition>(copyData);
		return item;
	}
}
