/*
 * Checks the real-money store reached through the item shop. Each test builds a saved game with
 * ShopTests.ToShop, taps into the store and reads the labels Play.Run prints, each as an object
 * path followed by its text. Every purchase fails until a test calls SetPurchasedForTest on the
 * billing service with a product ID, and a few frames then let the game grant the reward.
 * Play.Start installs a new billing service on every start, so a reported purchase does not carry
 * into the next test.
 */
using UnityEngine;
using Xunit;

// The real-money store inside the item shop, with a billing service that is never paid unless a test reports a purchase.
public class RealMoneyShopTests
{
	/// <summary>
	/// Item is a prefix: appending a one-based index and a child path, as in Item + "2/NameLabel",
	/// addresses one pack's button in the store's scroll view.
	/// </summary>
	const string S = ShopTests.S, RM = ShopTests.RM, Item = RM + "GroupToMove/RealMoneyShopScrollView/RMItemButton";
	/// <summary>
	/// Read through the application instance on each use, since Play.Start sets a new service every
	/// time it runs.
	/// </summary>
	static TabTale.BillingService Billing { get { return TabTale.GameApplication.Instance.BillingService; } }

	/// <summary>
	/// Returns the printout after the store button is tapped; the tests below find the video offer
	/// and the coin pack as items 1 and 2 there, so the store opens on its coins tab.
	/// </summary>
	static string ToStore()
	{
		ShopTests.ToShop();
		return Play.Run("tap " + S + "TabsPanel/RMStoreButton", "frames 10");
	}

	[Fact]
	public void StoreOpensOnItsTabsWithEachPacksNameRewardAndPriceAndThePlayersMoney()
	{
		ShopTests.ToShop();
		// The coin plus button opens the store straight on its coins tab, with the 1000 coins and
		// 20 gems that ToShop gave the player.
		string coins = Play.Run("tap UI Root (2D)/Camera/CoinPlusButton", "frames 10");
		Assert.Contains(S + "TabLabel: SHOP", coins);
		Assert.Contains(RM + "goldTotal/RMgoldLabel: 1000", coins);
		Assert.Contains(RM + "gemTotal/RMgemLabel: 20", coins);
		Assert.Contains(Item + "1/NameLabel: Free Coins", coins);
		Assert.Contains(Item + "1/RewardLabel: 50", coins);
		Assert.Contains(Item + "2/NameLabel: Bag of Coins", coins);
		Assert.Contains(Item + "2/RewardLabel: 1,000", coins);
		Assert.Contains(Item + "2/BuyButton/PriceLabel: $0.99", coins);
		// The gem plus button refills the same two item buttons with gem packs.
		string gems = Play.Run("tap UI Root (2D)/Camera/GemPlusButton", "frames 10");
		Assert.Contains(Item + "1/NameLabel: Handful of Gems", gems);
		Assert.Contains(Item + "1/RewardLabel: 50", gems);
		Assert.Contains(Item + "2/NameLabel: Chest of Gems", gems);
		Assert.Contains(Item + "2/RewardLabel: 300", gems);
		Assert.Contains(Item + "2/BuyButton/PriceLabel: $4.99", gems);
		string extras = Play.Run("tap " + RM + "Tabs/TabExtras", "frames 5");
		Assert.Contains(Item + "1/NameLabel: Coin Booster", extras);
		Assert.Contains(Item + "1/DescriptionLabel: 50% more coins from every drop.", extras);
		Assert.Contains(Item + "1/BuyButton/PriceLabel: $2.99", extras);
		string heroes = Play.Run("tap " + RM + "Tabs/TabHeroes", "frames 5");
		Assert.Contains(Item + "1/NameLabel: Merlin", heroes);
		Assert.Contains(Item + "1/BuyButton/PriceLabel: $3.99", heroes);
	}

	[Fact]
	public void BuyingAPackFailsWithTheStoresMessageGrantsNothingAndLeavesTheShopUsable()
	{
		ToStore();
		// With no purchase reported the buy fails, and the confirm panel shows the pack's name
		// with Failed where an amount would be.
		string failed = Play.Run("tap " + Item + "2/BuyButton", "frames 3");
		Assert.Contains(RM + "RMConfirmPanel/BuyItemNameLabel: Bag of Coins", failed);
		Assert.Contains(RM + "RMConfirmPanel/ForAmountLabel: Failed", failed);
		Assert.Equal(1000, HQ.center.currency.gold);
		Assert.Contains(RM + "goldTotal/RMgoldLabel: 1000", failed);
		// Dismissing the panel must remove it and leave the shop working: a floor card bought with
		// coins still takes 100 of the 1000, leaving 900, and raises its level to 2.
		Play.Run("tap " + RM + "RMConfirmPanel/OKButton", "frames 2");
		Assert.Null(Program.Find(RM + "RMConfirmPanel"));
		Assert.Contains(Item + "2/NameLabel: Chest of Gems", Play.Run("tap " + RM + "Tabs/TabGems", "frames 5"));
		Play.Run("tap " + S + "TabsPanel/FloorsButton", "frames 3");
		ShopTests.Buy(1);
		Assert.Equal(900, HQ.center.currency.gold);
		Assert.Equal(2, HQ.center.mapState.floorItemStates[(int)Floor.Kind.SACK_TRAP].currentLevel);
	}

	[Fact]
	public void CoinsForAVideoAreNotAvailableWithoutAnAd()
	{
		string coins = ToStore();
		Assert.Contains(Item + "1/PlayLabel: PLAY", coins);
		// Item 1 on the coins tab is the video offer; with no ad its buy button is disabled, so
		// the tap below must neither grant coins nor open the confirm panel.
		Assert.False(Program.Find(Item + "1/BuyButton").GetComponent<UIButton>().isEnabled);
		Play.Run("tap " + Item + "1/BuyButton", "frames 3");
		Assert.Equal(1000, HQ.center.currency.gold);
		Assert.Null(Program.Find(RM + "RMConfirmPanel"));
	}

	[Fact]
	public void RestoringPurchasesFindsNothingAndTheStoreSaysSo()
	{
		ToStore();
		// Restore is reached through the settings panel; with nothing bought the panel reports no
		// items and the possessions list stays empty.
		string restored = Play.Run("tap UI Root (2D)/Camera/SettingsButton", "frames 3", "tap UI Root (2D)/Camera/SettingPanel/RestoreButton", "frames 3");
		Assert.Contains(RM + "RMConfirmPanel/ForAmountLabel: To restore.", restored);
		Assert.Contains(RM + "RMConfirmPanel/BuyItemNameLabel: No items", restored);
		Assert.Equal(1000, HQ.center.currency.gold);
		Assert.Empty(HQ.center.playerState.allRealMoneyItemsInPlayerPossesion);
	}

	[Fact]
	public void AReportedCoinPackPurchaseAddsItsCoins()
	{
		ToStore();
		// The buy is tried and its failure dismissed before the purchase is reported: the pack's
		// 1000 coins on top of the 1000 start give 2000 in the currency and on the label, and the
		// panel shows SUCCESS.
		Play.Run("tap " + Item + "2/BuyButton", "frames 3", "tap " + RM + "RMConfirmPanel/OKButton", "frames 2");
		Billing.SetPurchasedForTest("com.norsano.hightower.coinspack");
		string bought = Play.Run("frames 2");
		Assert.Equal(2000, HQ.center.currency.gold);
		Assert.Contains(RM + "goldTotal/RMgoldLabel: 2000", bought);
		Assert.Contains(RM + "RMConfirmPanel/ForAmountLabel: SUCCESS", bought);
	}

	// Rules the jobs rest on.

	[Fact]
	public void AReportedBoosterPurchaseIsKeptAndLeavesTheExtrasTab()
	{
		// A booster is not paid out as coins: it sets the gold increase to 50 percent, leaves the
		// coins at 1000 and is kept once in the possessions list, and switching tabs away and back
		// rebuilds the extras tab without it.
		ToStore();
		Play.Run("tap " + RM + "Tabs/TabExtras", "frames 5");
		Billing.SetPurchasedForTest("com.norsano.hightower.coinbooster");
		Play.Run("frames 3");
		Assert.Equal(50, HQ.center.playerState.goldIncrease);
		Assert.Equal(1000, HQ.center.currency.gold);
		Assert.Equal("CoinBooster", Assert.Single(HQ.center.playerState.allRealMoneyItemsInPlayerPossesion).itemID);
		Assert.DoesNotContain(Item + "1/NameLabel: Coin Booster", Play.Run("tap " + RM + "Tabs/TabCoins", "frames 5", "tap " + RM + "Tabs/TabExtras", "frames 5"));
	}
}
