using UnityEngine;

// One entry of the special items' lists: an armor, a sword or a boost item, as the panel shows it.
public class SpecialItemGUIDef
{
	public enum ItemType {ARMOR, SWORD, ITEM};

	public ItemType itemType;
	public int kind;
	public string itemName;
	public string iconName;
	public string description;
	public bool alwaysPresent;
	public bool spendable;
	public int amount;
	public int costGold;
	public int costGems;
	public bool lockedByLevelRequirements;
	public int playerLevelReq;
	public bool selected;

	public SpecialItemsListGUI listGUI;
	public GameObject itemPanel;
}
