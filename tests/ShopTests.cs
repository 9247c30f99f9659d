/*
 * Drives the item shop and the special items panel on the map through Play, starting each test
 * from ToShop. ToShop edits a fresh game's state, saves it and restarts from the title, so the
 * shop is built from the saved file. Tests tap object paths, then check both the printed labels
 * and the game's model: currency, stat levels, item amounts and the equipped list. Buy opens a
 * card before tapping its buy button, Trade confirms a special item's trade, and one test carries
 * equipped items into a battle through MapTests.Fight.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The item shop and the special items, from the map of a game past the tutorial.
public class ShopTests
{
	/// <summary>
	/// Public so RealMoneyShopTests builds its paths from the same prefixes; Card takes a card
	/// index, as in Card + 2 + "/PriceLabel".
	/// </summary>
	public const string S = "UI Root (2D)/Camera/ItemShopPanel/", Card = S + "ScrollView/ItemButton", RM = S + "RMStorePage/RealMoneyShopPanel/";
	/// <summary>
	/// L prefixes the panel's two lists, ArmorList and ItemList, each addressed by item name and
	/// child path.
	/// </summary>
	const string SP = "UI Root (2D)/Camera/SpecialItemsPanel/", L = SP + "SpecialItemsScrollView/";

	// A saved game past the shop's tutorial (islands up to Island_6 taken, 1000 coins and 20 gems), run again from the title onto the map,
	// where the shop opens by itself on its heroes tab.
	public static string ToShop(Action setup = null)
	{
		// The title is reached first so the game's state objects exist; the edits below stay in
		// memory and reach the next run only through SaveGame.
		string save = Play.ToTitle();
		foreach (string island in new[] { "playerBase", "Island_2", "Island_4", "Island_6" })
		{
			// Each island gets its map state first, is taken over in the strategy world, and is
			// then copied back into the map's island, so both views hold the same owner.
			HQ.center.mapState.GetState(island);
			HQ.strategy.worldState.markIslandInhabitableByBaronArmies(HQ.strategy.namedLocations[island]);
			HQ.strategy.takeOverIsland(HQ.strategy.worldState, island, Strategist.ID.PLAYER);
			HQ.center.mapState.islands[island].copyFromWorldState();
		}
		HQ.center.playerState.zeppelinIslandName = "Island_6";
		// The shop's upgrade tutorial is marked done so it does not run; setup comes after these
		// defaults so a test can override them, such as lowering the coins to 50.
		HQ.center.tutorialState.shopUpgradeTutorialDone = true;
		HQ.center.currency.gold = 1000;
		HQ.center.currency.gems = 20;
		if (setup != null)
			setup();
		HQ.center.SaveGame();
		// The same save folder is reopened so the game starts again from its file; the title touch
		// then leads onto the map, and 100 frames let the shop open by itself.
		Play.ToTitle(save);
		return Play.Run("touch 320 700", "frames 100");
	}

	// The card's buy button (shown once the card is opened) tapped.
	public static string Buy(int card)
	{
		// The description button is tapped first to open the card; tests that tap BuyButton alone
		// do so on a card that is already open.
		return Play.Run("tap " + Card + card + "/DescButton", "tap " + Card + card + "/BuyButton", "frames 3");
	}

	static bool On(string path) { return Program.Find(path) != null; }
	/// <summary>
	/// Stat kind 0 is the stat that card 2 on the heroes tab upgrades, as the buying test shows.
	/// </summary>
	static ShopItemState Stat(string hero, int kind) { return HQ.center.mapState.heroStatsStates[hero].statStates[kind]; }
	/// <summary>
	/// Each equipped entry as its item type and name, such as "ARMOR Leather Armor", in list order,
	/// so a test can compare the whole list at once.
	/// </summary>
	static string[] Equipped { get { return HQ.center.playerState.equippedItems.Select(e => e.itemType + " " + e.name).ToArray(); } }

	static string Trade(string item)
	{
		// Buying and selling go through the same trade button and confirm button; the label shows
		// BUY while none is owned and SELL after a buy.
		return Play.Run("tap " + L + "ItemList/" + item + "/TradeButton", "frames 2", "tap " + SP + "ConfirmPanel/ConfirmButton", "frames 2");
	}

	[Fact]
	public void ShopOpensOnItsTabsWithEachCardsLevelPriceAndUnlock()
	{
		string heroes = ToShop();
		Assert.Contains(S + "TabLabel: HEROES", heroes);
		Assert.Contains(S + "HeroPanel/HeroNameLabel: Sir Roland", heroes);
		Assert.Contains(Card + "2/NameLabel: Health", heroes);
		Assert.Contains(Card + "2/PriceLabel: 100", heroes);
		// The level bar marks a reached level with a Reached child: at level 1 only Level1 has
		// one, while Level3 exists unreached.
		Assert.True(On(Card + "2/LevelBar/Level1/Reached") && !On(Card + "2/LevelBar/Level2/Reached") && On(Card + "2/LevelBar/Level3"));
		string floors = Play.Run("tap " + S + "TabsPanel/FloorsButton", "frames 3");
		Assert.Contains(S + "TabLabel: FLOORS", floors);
		Assert.Contains(Card + "2/NameLabel: Fireball Cannon", floors);
		Assert.Contains(Card + "2/PriceLabel: 150", floors);
		Assert.True(On(Card + "2/GoldIcon"));
		string powers = Play.Run("tap " + S + "TabsPanel/PowersButton", "frames 3");
		Assert.Contains(S + "TabLabel: POWERS", powers);
		Assert.Contains(Card + "2/NameLabel: Griffin Storm", powers);
		// A power above the player's progress shows the island where it unlocks and has no level
		// reached.
		Assert.Contains(Card + "2/LockedLabel: Unlocks at\nisland 5", powers);
		Assert.False(On(Card + "2/LevelBar/Level1/Reached"));
	}

	[Fact]
	public void BuyingWithCoinsThenGemsTakesThePriceRaisesTheLevelAndShowsTheNextPrice()
	{
		ToShop();
		// Card 2 costs 100 coins at level 1, so 1000 becomes 900 and the level 2; the next level
		// is priced 5 in gems, shown by a gem icon in place of the gold one.
		string after = Buy(2);
		Assert.Equal(900, HQ.center.currency.gold);
		Assert.Equal(2, Stat("Hero1", 0).currentLevel);
		Assert.Contains(Card + "2/PriceLabel: 5", after);
		Assert.True(On(Card + "2/BuyButton/GemIcon") && !On(Card + "2/GoldIcon"));
		Assert.True(On(Card + "2/LevelBar/Level2/Reached"));
		// The second buy spends 5 of the 20 gems, leaving 15 with the coins untouched; at level 3
		// the card shows no price and no buy button.
		after = Play.Run("tap " + Card + "2/BuyButton", "frames 3");
		Assert.Equal(15, HQ.center.currency.gems);
		Assert.Equal(900, HQ.center.currency.gold);
		Assert.Equal(3, Stat("Hero1", 0).currentLevel);
		Assert.DoesNotContain(Card + "2/PriceLabel", after);
		Assert.False(On(Card + "2/BuyButton"));
	}

	[Fact]
	public void ABoughtHeroCanBeChosenAndHisStatsUpgraded()
	{
		ToShop();
		// Tapping buy in the store's heroes tab leaves the hero unbought; only the reported
		// purchase sets purchased, and it does so at once, before any frames run.
		Play.Run("tap " + S + "TabsPanel/RMStoreButton", "frames 10", "tap " + RM + "Tabs/TabHeroes", "frames 5");
		Play.Run("tap " + RM + "GroupToMove/RealMoneyShopScrollView/RMItemButton1/BuyButton", "frames 3");
		Assert.False(HQ.center.mapState.heroes["Hero3"].purchased);
		TabTale.GameApplication.Instance.BillingService.SetPurchasedForTest("com.norsano.hightower.herowizard");
		Assert.True(HQ.center.mapState.heroes["Hero3"].purchased);
		Play.Run("tap " + RM + "RMConfirmPanel/OKButton", "tap " + S + "TabsPanel/StatsButton", "frames 5");
		// With Merlin bought, the first hero item in the stats tab selects him as Hero3, and card
		// 2 then upgrades his stat rather than the first hero's.
		string merlin = Play.Run("tap " + S + "HeroPanel/ScrollViewHeroes/HeroItem1", "frames 3");
		Assert.Contains(S + "HeroPanel/HeroNameLabel: Merlin", merlin);
		Assert.Equal("Hero3", HQ.center.playerState.selectedHero);
		Buy(2);
		Assert.Equal(2, Stat("Hero3", 0).currentLevel);
		Assert.Equal(900, HQ.center.currency.gold);
	}

	[Fact]
	public void SpecialItemsPanelEquipsOneArmourOneSwordAndAtMostTwoItems()
	{
		ToShop();
		Assert.Equal(new[] { "ARMOR Leather Armor", "SWORD Iron Sword" }, Equipped);
		// Choosing the second armour replaces the first. Three items are then bought and tapped,
		// but at most two stay equipped: the last two remain, and the first loses its highlight.
		Play.Run("tap " + L + "ArmorList/ItemPanel2/ItemButton", "frames 2");
		Trade("ItemWidget");
		Trade("ItemPanel2");
		Trade("ItemPanel3");
		foreach (string item in new[] { "ItemWidget", "ItemPanel2", "ItemPanel3" })
			Play.Run("tap " + L + "ItemList/" + item + "/ItemButton", "frames 2");
		Assert.Equal(new[] { "ARMOR Chain Mail", "SWORD Iron Sword", "ITEM Gem Potion", "ITEM Swift Mushroom" }, Equipped);
		Assert.False(On(L + "ItemList/ItemWidget/ItemButton/HighlightIcon"));
		Assert.True(On(L + "ArmorList/ItemPanel2/ItemButton/HighlightIcon") && !On(L + "ArmorList/ItemWidget/ItemButton/HighlightIcon"));
	}

	[Fact]
	public void SpecialItemsTradeForCoinsOrGems()
	{
		ToShop();
		// Play.Run with no commands prints the current screen.
		Assert.Contains(L + "ItemList/ItemWidget/TradeButton/TradeLabel: BUY", Play.Run());
		// The first trades buy a Gold Potion for 100 coins and a Gem Potion for 3 gems, giving 900
		// and 17; selling the Gem Potion returns all 3 gems for 20, brings its amount to 0 and
		// counts one sale.
		Assert.Contains(L + "ItemList/ItemWidget/TradeButton/TradeLabel: SELL", Trade("ItemWidget"));
		Trade("ItemPanel2");
		Assert.Equal(900, HQ.center.currency.gold);
		Assert.Equal(17, HQ.center.currency.gems);
		Assert.Equal(1, HQ.center.mapState.specialItemStates["Gold Potion"].amount);
		Assert.Equal(1, HQ.center.mapState.specialItemStates["Gem Potion"].amount);
		string sold = Trade("ItemPanel2");
		Assert.Equal(20, HQ.center.currency.gems);
		Assert.Equal(0, HQ.center.mapState.specialItemStates["Gem Potion"].amount);
		Assert.Equal(1, HQ.center.mapState.specialItemStates["Gem Potion"].sold);
		Assert.Contains(L + "ItemList/ItemPanel2/ItemButton/AmountLabel: 0", sold);
	}

	[Fact]
	public void EquippedItemsAreUsedInTheNextBattle()
	{
		ToShop();
		Play.Run("tap " + L + "ArmorList/ItemPanel2/ItemButton", "frames 2");
		Trade("ItemWidget");
		Play.Run("tap " + L + "ItemList/ItemWidget/ItemButton", "frames 2");
		// the shop closed, the next island's level through its popup and the battle screen (three powers chosen)
		Play.Run("tap " + S + "TabsPanel/StatsButton", "frames 100");
		MapTests.Fight("Island_18");
		// The chain mail chosen in the shop enters the battle as ARMOR_2, and the iron sword as
		// SWORD_1.
		Assert.Equal(Armory.Kind.ARMOR_2, HQ.center.equippedArmorKind);
		Assert.Equal(Armory.Kind.SWORD_1, HQ.center.equippedWeaponKind);
		// the first coins the hero picks up: a drop of 10 and half as much again
		int gold = HQ.center.currency.gold;
		// Both loops stop after 400 steps of 10 frames, so a battle that never pays or never ends
		// fails its assertion instead of hanging.
		for (int i = 0; i < 400 && HQ.center.currency.gold == gold; i++)
			Play.Run("frames 10");
		Assert.Equal(gold + 15, HQ.center.currency.gold);
		for (int i = 0; i < 400 && !Game.manager.isGameOver; i++)
			Play.Run("frames 10");
		// The battle uses up the Gold Potion, and with none left it drops off the equipped list,
		// leaving the armour and the sword.
		Assert.Equal(0, HQ.center.mapState.specialItemStates["Gold Potion"].amount);
		Assert.Equal(new[] { "ARMOR Chain Mail", "SWORD Iron Sword" }, Equipped);
	}

	// Rules the jobs rest on.

	[Fact]
	public void TooFewCoinsOpensTheStoreOnItsCoinsTabWhereAFailedPurchaseSaysSoAndABoughtPackLeadsBack()
	{
		// With 50 coins the 100-coin card still shows its price; tapping buy opens the store on
		// its coin packs, charges nothing and leaves the level at 1.
		string heroes = ToShop(() => HQ.center.currency.gold = 50);
		Assert.Contains(Card + "2/PriceLabel: 100", heroes);
		string store = Buy(2) + Play.Run("frames 10");
		Assert.Contains("RMItemButton2/NameLabel: Bag of Coins", store);
		Assert.Equal(50, HQ.center.currency.gold);
		Assert.Equal(1, Stat("Hero1", 0).currentLevel);
		string failed = Play.Run("tap " + RM + "GroupToMove/RealMoneyShopScrollView/RMItemButton2/BuyButton", "frames 3");
		Assert.Contains(RM + "RMConfirmPanel/ForAmountLabel: Failed", failed);
		Play.Run("tap " + RM + "RMConfirmPanel/OKButton", "frames 2");
		// The reported pack adds 1000 to the 50 coins, giving 1050, and the shop goes back to its
		// heroes tab by itself.
		TabTale.GameApplication.Instance.BillingService.SetPurchasedForTest("com.norsano.hightower.coinspack");
		Assert.Contains(S + "TabLabel: HEROES", Play.Run("frames 10"));
		Assert.Equal(1050, HQ.center.currency.gold);
	}

	// The card's price shown while the coins were enough, the coins then spent on a special item: the price is not taken from the gems, nor given.
	[Fact]
	public void AGoldPriceTheCoinsNoLongerCoverIsNotBoughtForNothing()
	{
		ToShop(() => HQ.center.currency.gold = 150);
		// The card is opened while 150 coins cover its 100 price; the Gold Potion then takes 100,
		// so the later tap on its buy button faces only 50 coins.
		Play.Run("tap " + Card + "2/DescButton", "frames 3");
		Trade("ItemWidget");
		Assert.Equal(50, HQ.center.currency.gold);
		Play.Run("tap " + Card + "2/BuyButton", "frames 3");
		Assert.Equal(1, Stat("Hero1", 0).currentLevel);
		Assert.Equal(50, HQ.center.currency.gold);
		Assert.Equal(20, HQ.center.currency.gems);
	}

	[Fact]
	public void SellingTheLastOfAnEquippedItemUnequipsIt()
	{
		ToShop();
		// Buying and selling the only Gold Potion refunds all 100 coins; with none left the potion
		// leaves the equipped list, and tapping it again does not equip it.
		Trade("ItemWidget");
		Play.Run("tap " + L + "ItemList/ItemWidget/ItemButton", "frames 2");
		Assert.Contains("ITEM Gold Potion", Equipped);
		Trade("ItemWidget");
		Assert.Equal(1000, HQ.center.currency.gold);
		Assert.DoesNotContain("ITEM Gold Potion", Equipped);
		Play.Run("tap " + L + "ItemList/ItemWidget/ItemButton", "frames 2");
		Assert.DoesNotContain("ITEM Gold Potion", Equipped);
	}
}
