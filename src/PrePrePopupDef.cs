// what the pre-battle popup shows of the tapped island
public class PrePrePopupDef
{
	public enum UnlockItemKind { NONE, HERO, SHOP_ITEM }

	// gameMod holds the island's game mode; NONE is the mode without a modifier
	public static class GameMod
	{
		public const Game.Mode NONE = Game.Mode.NORMAL;
	}

	public string locationName;
	public string islandDescriptiveName;
	public string islandDesc;
	public string goal;
	public Game.Mode gameMod;
	public int rewardGems;
	public int rewardGold;
	public UnlockItemKind unlockItemKind;
	public string rewardItemSpriteName;
}
