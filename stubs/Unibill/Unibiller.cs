// Stand-in for Unibill: the store plug-in, where nothing has been paid for; an item asked for is given with its id, no price and this machine's currency.
using System.Globalization;

public static class Unibiller
{
	public static PurchasableItem GetPurchasableItemById(string id)
	{
		PurchasableItem item = new PurchasableItem();
		item.Id = id;
		item.priceInLocalCurrency = 0m;
		item.isoCurrencySymbol = RegionInfo.CurrentRegion.ISOCurrencySymbol;
		return item;
	}
}
