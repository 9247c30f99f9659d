// One stat line of a shop card: its name, the value at the current level and at the next one.
public class ItemStats
{
	public string name;
	public string value1;
	public string value2;
	public ItemShopStatsWidget widget;
}
