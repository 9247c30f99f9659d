/// <summary>
/// An unlocked hero, floor, power or dragon, with the strings used to present it.
/// </summary>
public class UnlockedItemData
{
	public enum Kind {HERO, FLOOR, POWER, DRAGON};

	public Kind kind;
	public string id;
	public string title;
	public string displayName;
	public string iconName;
	public string prefabName;
	public string messageText;
	public string description;
}
