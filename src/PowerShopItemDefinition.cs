/*
 * Shop item definition for the power shop. It fixes shopType to POWER_SHOP, names its config
 * table, and builds its id from kind and that shop type.
 */
using TabTale;

public class PowerShopItemDefinition : ShopItemDefinition, IConfigData
{
    public PowerShopItemDefinition()
        : base()
	{
		shopType = ShopItemSheetUtil.ShopType.POWER_SHOP;
	}

	public override string GetTableName()
	{
		return "powerShopItemDefinition_Config";
	}

	public override string GetId()
	{
        return ShopItemSheetUtil.kindToString(kind, ShopItemSheetUtil.ShopType.POWER_SHOP);
	}

	/// <summary>
	/// Copies by writing this object to JSON and parsing it back as the same subclass.
	/// </summary>
	public override IConfigData Clone()
	{
		string copyData = LitJson.JsonMapper.ToJson(this);
		PowerShopItemDefinition item = LitJson.JsonMapper.ToObject<PowerShopItemDefinition>(copyData);
		return item;
	}
}
