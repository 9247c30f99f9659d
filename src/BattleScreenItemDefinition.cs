// a floor or power offered on the battle-preparation screen
public class BattleScreenItemDefinition
{
	public string itemName;
	public string kindStr;
	public string iconName;
	public string description;
	public bool selected;
	public bool available;
	public bool preSelected;
	public bool isDragon;
	public bool isDefaultPower;
	public int costGold;
	public int costGems;
	public int amount;
}
