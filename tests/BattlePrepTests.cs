/*
 * Drives the battle-preparation screen through the game's own taps and checks what it shows and
 * what it leaves in the player state. ToBattleScreen builds a save with Island_2 won and opens
 * Island_4's screen. Pick taps power widgets by index, in order, so the order of the indexes
 * decides which slot each power takes. Slots reads the icons placed in a panel's three slots, and
 * Kinds reads the floors and powers that the player state carries into the level. Tests run one
 * after another on the same game objects, so each one starts from a fresh save made through
 * MapTests.ToMap.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattlePrepTests
{
	const string B = MapTests.C + "BattleScreen/", F = B + "FloorsPanel/", W = B + "PowersPanel/", I = B + "ItemsPanel/ScrollViewItems/";

	// Island_2 won, the daily reward collected: Island_4's popup, then Fight, shows the battle-preparation screen (three floors, five powers).
	static BattleScreenGUI ToBattleScreen()
	{
		// Marking Island_2 as won with banner 2 makes Island_4 the next island that can be tapped.
		MapTests.ToMap(() => MapTests.Won("Island_2", 2));
		// The daily reward panel opens on entering the map, so it is collected before the island
		// tap.
		Play.Run("tap " + MapTests.C + "DailyRewardsConfirmPanel/CollectButton", "frames 30", "tap " + MapTests.M + "Island_4", "frames 60", "tap " + MapTests.P + "FightButton", "frames 5");
		return HQ.center.uiManager.battleScreenGUI;
	}

	static void Pick(params int[] powers)
	{
		// Index 0 taps "ItemWidget" with no suffix, and any other index appends its number. For
		// example, Pick(0, 3) taps ItemWidget, then ItemWidget3.
		foreach (int i in powers)
			Play.Run("tap " + W + "ScrollViewPowers/ItemWidget" + (i == 0 ? "" : i.ToString()) + "/ItemButton");
	}

	// The chosen items' icons in the slots.
	static string Slots(string panel)
	{
		// Slots ItemSprite0 to ItemSprite2 are looked up and missing icons are dropped. Two filled
		// slots give "a b", and no filled slot gives "".
		return string.Join(" ", Enumerable.Range(0, 3).Select(i => Program.Find(panel + "ItemSprite" + i + "/ItemIcon")).Where(g => g != null).Select(g => g.GetComponent<UISprite>().spriteName));
	}

	static string Kinds()
	{
		// Floors are joined with commas, then a space, then the powers. For example,
		// "SACK_TRAP,Castle SLIDE,SHOCKWAVE,TELEPORT" means two floors and three powers.
		return string.Join(",", HQ.center.playerState.battleFloors.Select(f => f.kind)) + " " + string.Join(",", HQ.center.playerState.battlePowers.Select(p => p.kind));
	}

	[Fact]
	public void WithMoreThanThreePowersTheScreenListsThemAndChoosingFillsTheSlotsCountersAndButton()
	{
		ToBattleScreen();
		string screen = Play.Run();
		Assert.False(MapTests.Popup());
		Assert.Contains(B + "HeroNameLabel: Sir Roland", screen);
		Assert.Contains(F + "Counter: 3/3", screen);
		Assert.Contains(W + "Counter: 0/3", screen);
		Assert.Equal("floor_sack floor_fireball floor_castle", Slots(F + "SelectedFloors/"));
		// Six power widgets are listed, which is more than the three slots.
		Assert.Equal(6, Engine.Objects().Count(g => g.activeInHierarchy && g.name.StartsWith("ItemWidget") && g.transform.parent.name == "ScrollViewPowers"));
		Assert.False(Program.Find(W + "ScrollViewPowers/ItemWidget2/ItemButton").GetComponent<UIButton>().isEnabled);
		// Widget 2 is disabled, so its tap adds nothing. Widgets 0, 1 and 3 fill the slots with
		// slide, shockwave and teleport.
		Pick(0, 1, 2, 3);
		Assert.Contains(W + "Counter: 3/3", Play.Run());
		Assert.Equal("power_slide power_shockwave power_teleport", Slots(W + "SelectedPowers/"));
		Assert.NotNull(Program.Find(B + "BattleButton"));
		Assert.NotNull(Program.Find(W + "Circles/greenCircle3"));
		// Tapping the middle slot's icon removes shockwave. The other two keep their order, and
		// the battle button turns gray until three powers are chosen again.
		Play.Run("tap " + W + "SelectedPowers/ItemSprite1/ItemIcon");
		Assert.Contains(W + "Counter: 2/3", Play.Run());
		Assert.Equal("power_slide power_teleport", Slots(W + "SelectedPowers/"));
		Assert.Null(Program.Find(B + "BattleButton"));
		Assert.NotNull(Program.Find(B + "BattleButtonGray"));
		Assert.Null(Program.Find(W + "Circles/greenCircle3"));
	}

	[Fact]
	public void WithThreeOrFewerFloorsAndPowersTheAttackStartsAtOnce()
	{
		MapTests.ToMap();
		Play.Run("tap " + MapTests.M + "Island_2", "frames 60", "tap " + MapTests.P + "FightButton");
		Assert.False(HQ.center.uiManager.battleScreen.activeSelf);
		Assert.NotNull(Program.Find(MapTests.C + "BattleLoadingScreen"));
		Play.Run("frames 100");
		Assert.Equal("level", Application.loadedLevelName);
		// With only two floors and three powers, no choice is needed, and these go into battle as
		// they stand.
		Assert.Equal("SACK_TRAP,Castle SLIDE,SHOCKWAVE,TELEPORT", Kinds());
	}

	// The special items on the screen: the gold potion (100 coins) bought through the confirm panel; the gem potion (3 gems) too dear to tap.
	[Fact]
	public void ASpecialItemTappedIsBoughtOnTheConfirmPanelAndOneTooDearCannotBeTapped()
	{
		ToBattleScreen();
		int gold = HQ.center.currency.gold, gems = HQ.center.currency.gems;
		// This precondition must hold, or the affordable and unaffordable cases below would check
		// nothing.
		Assert.True(gold >= 100 && gems < 3);
		Assert.Contains(B + "ConfirmPanel/BuyItemNameLabel: Buy Gold Potion", Play.Run("tap " + I + "ItemWidget/ItemButton", "frames 1"));
		Assert.Contains(B + "ConfirmPanel/ForAmountLabel:  for 100?", Play.Run());
		Play.Run("tap " + B + "ConfirmPanel/ConfirmButton", "frames 1");
		Assert.Null(Program.Find(B + "ConfirmPanel"));
		Assert.Equal(gold - 100, HQ.center.currency.gold);
		Assert.Equal(1, HQ.center.mapState.specialItemStates["Gold Potion"].amount);
		// ItemWidget1 is the gem potion. No panel opens, and neither the gems nor its amount
		// change.
		Play.Run("tap " + I + "ItemWidget1/ItemButton", "frames 1");
		Assert.Null(Program.Find(B + "ConfirmPanel"));
		Assert.Equal(gems, HQ.center.currency.gems);
		Assert.Equal(0, HQ.center.mapState.specialItemStates["Gem Potion"].amount);
	}

	[Fact]
	public void TheBattleButtonTakesTheChoiceIntoBattleSavesAndLoadsTheLevel()
	{
		ToBattleScreen();
		// Widgets 0, 3 and 4 give slide, teleport and stab.
		Pick(0, 3, 4);
		Play.Run("tap " + B + "BattleButton");
		Assert.Equal("SACK_TRAP,ROLLING_FIREBALL,Castle SLIDE,TELEPORT,STAB", Kinds());
		// The saved player state stores each power by its numeric kind, together with its level.
		Assert.Contains("\"battlePowers\":[{\"kind\":1,\"level\":1},{\"kind\":4,\"level\":1},{\"kind\":5,\"level\":1}]", File.ReadAllText(Path.Combine(Application.persistentDataPath, "playerState.json")));
		Assert.NotNull(Program.Find(MapTests.C + "BattleLoadingScreen"));
		Play.Run("frames 100");
		Assert.Equal("level", Application.loadedLevelName);
		// The same choice is still held after the level scene has loaded.
		Assert.Equal("SACK_TRAP,ROLLING_FIREBALL,Castle SLIDE,TELEPORT,STAB", Kinds());
	}

	// The rules under the battle-preparation screen.

	[Fact]
	public void AFourthPowerTakesTheSlotOfTheEarliestChoice()
	{
		ToBattleScreen();
		// Slide, shockwave and teleport fill the slots, then stab drops slide, the earliest. The
		// rest move left, giving shockwave, teleport, stab.
		Pick(0, 1, 3, 4);
		Assert.Equal("power_shockwave power_teleport power_stab", Slots(W + "SelectedPowers/"));
		Assert.Contains(W + "Counter: 3/3", Play.Run());
	}

	[Fact]
	public void BackOnTheSameIslandTheLastChoiceIsKeptAndANewIslandStartsEmpty()
	{
		ToBattleScreen();
		Pick(1, 3, 5);
		// Back, then Fight on the same island, reopens the screen with the three powers kept.
		Play.Run("tap " + B + "BackButton", "tap " + MapTests.P + "FightButton", "frames 5");
		Assert.Equal("power_shockwave power_teleport power_avoidance", Slots(W + "SelectedPowers/"));
		// the island won before, played again
		Play.Run("tap " + B + "BackButton", "tap " + MapTests.P + "CloseButton", "frames 60", "tap " + MapTests.M + "Island_2", "frames 60", "tap " + MapTests.P + "FightButton", "frames 5");
		// On reopening for a different island, the counter and the slots start empty.
		Assert.Contains(W + "Counter: 0/3", Play.Run());
		Assert.Equal("", Slots(W + "SelectedPowers/"));
	}
}
