using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using TabTale;
using UnityEngine;
using Xunit;

public class AchievementTests
{
	// From a new game into the tutorial level.
	static string ToTutorial()
	{
		string save = Play.ToTitle();
		Play.Run("touch 320 700", "frames 30");
		return save;
	}

	[Fact]
	public void LevelAndReviveReportsGoToTheLocalServer()
	{
		List<string> got = new List<string>();
		using HttpListener server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:8765/");
		server.Start();
		Task.Run(() =>
		{
			while (true)
			{
				HttpListenerContext c = server.GetContext();
				lock (got)
					got.Add(c.Request.Url.PathAndQuery + " " + new StreamReader(c.Request.InputStream).ReadToEnd());
				c.Response.Close();
			}
		});
		ToTutorial();
		EventManager.manager.allWavesKilled();
		HQ.center.AnalticsRevive(1, false, true, false, true, false, 1);
		for (int i = 0; i < 100 && !got.ToArray().Any(r => r.StartsWith("/analytics/reviveReport")); i++)
		{
			Play.Run("frames 1");
			Task.Delay(20).Wait();
		}
		lock (got)
		{
			Assert.Contains(got, r => r.StartsWith("/analytics/levelReport?gsdkVersion=1.0 ") && r.Contains("\"level\":1,") && r.Contains("\"win\":true"));
			Assert.Contains(got, r => r.StartsWith("/analytics/reviveReport?gsdkVersion=1.0 ") && r.Contains("\"lifeUsed\":true"));
		}
	}

	[Fact]
	public void AFailedReportLeavesTheGameRunning()
	{
		ToTutorial();
		Engine.Log = new StringWriter();
		HQ.center.AnalticsRevive(1, false, true, false, true, false, 1);
		Play.Run("frames 60");
		Assert.Contains("AnalyticEvent Sent to http://127.0.0.1:8765/analytics/reviveReport", Engine.Log.ToString());
		Assert.DoesNotContain(Engine.Errors, e => e.Contains("HQ"));
		Assert.Equal("level", Application.loadedLevelName);
	}

	// An enemy of the kind spawned by the level's wave manager and killed by a blow.
	static void Kill(string kind)
	{
		WaveManager.manager.CreateAgent(kind, Vector3.zero).Receive(Message.DAMAGE, null, new Damage { physicalDmg = 100000 });
	}

	[Fact]
	public void CountersComeFromTheGamesEventsAreSavedAndAFinishedAchievementIsReportedOnce()
	{
		SocialServices social = GameApplication.Instance.SocialServices;
		social.progressReports.Clear();
		social.playerScores.Clear();
		string save = ToTutorial();
		HQ hq = HQ.center;
		for (int i = 0; i < 11; i++)
			Kill("knight");
		Kill("mage");
		EventManager.manager.missileExplodedInTheAir();
		EventManager.manager.SpecialPowerUsed();
		EventManager.manager.FloorAchiveUpgraded("2");
		EventManager.manager.FloorAchiveUpgraded("2");
		hq.mapState.GetState("Island_18");
		HQ.strategy.takeOverIsland(HQ.strategy.worldState, "Island_18", Strategist.ID.PLAYER);
		Assert.Equal(1, hq.GetComponent<AchievementsDataCollection>().numberOfUsedSpecialPowers);
		// the tutorial won: the wizard unlocked by Island_18, level 1 reached, all saved
		EventManager.manager.allWavesKilled();
		Assert.Equal(new[] { "clashofsteel", "homeimprovement", "putonyourrobeandwizardhat" },
			social.progressReports.Select(r => r.Key.Substring(r.Key.LastIndexOf('.') + 1) + (r.Value == 100 ? "" : "?")).OrderBy(k => k));
		Assert.Contains(new KeyValuePair<string, int>(hq.leaderboardConfigModel.GetLeaderboardId("Highest Level Reached"), 1), social.playerScores);

		Play.ToTitle(save);
		AchievementsTrackerModel tracker = HQ.center.achievementsTrackerModel;
		Assert.Equal(12, tracker.numberOfKilledEnemys);
		Assert.Equal("[knight, 11],[mage, 1]", string.Join(",", tracker.deathCountForEveryEnemy.OrderBy(p => p.Key)));
		Assert.Equal(1, tracker.numberOfAvoidedMissiles);
		Assert.Equal(1, tracker.firstTimeFloorUpgraded);
		Assert.Equal(3, tracker.allFinishedAchievements.Count);
		Assert.True(HQ.center.GetComponent<AchievementsDataCollection>().isThisAchievementDone("Clash of Steel"));
	}

	[Fact]
	public void TheAchievementsButtonAsksTheSocialServiceToShowThem()
	{
		ShopTests.ToShop();
		Engine.Log = new StringWriter();
		Play.Run("tap " + MapTests.C + "GooglePlayButton");
		Assert.Contains("SocialService: not authenticated, no achievements to show", Engine.Log.ToString());
	}

	[Fact]
	public void ProgressionDesignBusinessAndResourceEventsReachTheAnalyticsLog()
	{
		List<string> log = GameAnalyticsSDK.GameAnalytics.events;
		log.Clear();
		ToTutorial();
		EventManager.manager.allWavesKilled();
		Play.Run("frames 300", "tap UI Root (2D)/Camera/EndSequence/Win/PlayButton", "frames 30", "tap UI Root (2D)/Camera/UnlockPopup/CoolButton", "frames 300");
		Assert.Equal("map", Application.loadedLevelName);
		Assert.Contains("progression GAProgressionStatusComplete Map1 1", log);
		Assert.Contains("design level_hero:world_001:level_001:Hero1 100", log);
		Assert.Contains("design coins_rewarded:world_001:level_001 10", log);
		ShopTests.ToShop();
		Play.Run("tap " + ShopTests.S + "TabsPanel/FloorsButton", "frames 3");
		ShopTests.Buy(1);
		Assert.Contains(log, e => e.StartsWith("resource GAResourceFlowTypeSink COINS 100"));
		Play.Run("tap " + ShopTests.S + "TabsPanel/RMStoreButton", "frames 10");
		GameApplication.Instance.BillingService.SetPurchasedForTest("com.norsano.hightower.coinspack");
		Assert.Contains(log, e => e.StartsWith("business ") && e.EndsWith(" CoinsPack MAP_RM_SHOP"));
		Assert.Contains("resource GAResourceFlowTypeSource COINS 1000 COINS CoinsPack", log);
	}

	// Rules the jobs rest on.

	[Fact]
	public void AFloorUpgradedInTheShopAndAHeroBoughtThenUnlockedFinishTheirAchievementsOnce()
	{
		SocialServices social = GameApplication.Instance.SocialServices;
		social.progressReports.Clear();
		ShopTests.ToShop();
		Play.Run("tap " + ShopTests.S + "TabsPanel/FloorsButton", "frames 3");
		ShopTests.Buy(1);
		Play.Run("tap " + ShopTests.S + "TabsPanel/RMStoreButton", "frames 10", "tap " + ShopTests.RM + "Tabs/TabHeroes", "frames 5");
		Play.Run("tap " + ShopTests.RM + "GroupToMove/RealMoneyShopScrollView/RMItemButton1/BuyButton", "frames 3");
		GameApplication.Instance.BillingService.SetPurchasedForTest("com.norsano.hightower.herowizard");
		HQ.center.mapState.GetState("Island_18");
		HQ.strategy.takeOverIsland(HQ.strategy.worldState, "Island_18", Strategist.ID.PLAYER);
		HQ.center.checkHeroUnlocking();
		Assert.Equal(new[] { "homeimprovement", "putonyourrobeandwizardhat" }, social.progressReports.Select(r => r.Key.Substring(r.Key.LastIndexOf('.') + 1)));
		Assert.Equal(1, HQ.center.achievementsTrackerModel.firstTimeFloorUpgraded);
	}
}
