// Stand-in for Unibill: a store item (id, price, currency).
public class PurchasableItem
{
	public string Id;
	public decimal priceInLocalCurrency;
	public string isoCurrencySymbol;
}
