/// <summary>
/// Names an equipped item, its item type and its icon.
/// </summary>
public class EquippedItem
{
	public string name;
	public string itemType;
	public string iconName;
}
