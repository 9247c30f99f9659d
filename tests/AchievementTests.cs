/*
 * Checks that play in a level and purchases in the shop finish achievements, reach the
 * achievements tracker and are reported. The first test starts a local HTTP listener that records
 * each request's path, query and body in a locked list. It then plays the baron's island through
 * the MapTests and Play helpers and checks the tracker's kill counts, the social service's
 * progress reports and the analytics event log. Next it polls the recorded requests for the level
 * and revive reports, and finally returns to the title to see that the kill counts survived.
 */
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
	/// <summary>
	/// MapTests' path prefix, joined to object names such as BuildPanel/Floor1Button to form tap
	/// and find targets.
	/// </summary>
	const string C = MapTests.C;

	// Baron Blood's island played: a floor built, the hero's death revived for gems, the baron killed and the level won.
	// The kills reach the tracker (saved) and finish the baron's achievement, and the revive and the win are reported to the analytics server.
	[Fact]
	public void ABattleWonOverBaronBloodCountsItsKillsFinishesHisAchievementAndReportsTheReviveAndTheWin()
	{
		// The listener thread and the test thread both use this list, so every access locks it.
		List<string> got = new List<string>();
		using HttpListener server = new HttpListener();
		// The listener is started before the level is played, so no report sent to this address is
		// missed.
		server.Prefixes.Add("http://127.0.0.1:8765/");
		server.Start();
		// The loop never returns by itself; once the listener is disposed at the end of the test,
		// GetContext throws and the task ends.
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
		SocialServices social = GameApplication.Instance.SocialServices;
		// Cleared so that the single-element Assert.Equal below sees only this test's reports.
		social.progressReports.Clear();
		List<string> log = GameAnalyticsSDK.GameAnalytics.events;
		log.Clear();
		MapTests.ToBaronBlood();
		MapTests.Fight("Island_6");
		GameObject next = InGameUI.manager.nextWaveButton.gameObject;
		// Polls in 10-frame steps with no limit until the next-wave button shows.
		while (!next.activeInHierarchy)
			Play.Run("frames 10");
		Play.Run("tap " + Engine.PathOf(next), "tap " + C + "BuildPanel/Floor1Button");
		Assert.False(HQ.center.GetComponent<AchievementsDataCollection>().PlayerFinishLevelWithoutFloors());
		while (Program.Find(C + "ReviveMenu") == null)
			Play.Run("frames 10");
		// the waves' enemies, not the baron's imps
		Assert.Matches("HUD/Enemies: [0-7]/7\n", Play.Run());
		MapTests.Battle();

		AchievementsTrackerModel tracker = HQ.center.achievementsTrackerModel;
		Assert.Equal(1, tracker.deathCountForEveryEnemy["BaronBlood"]);
		Assert.True(tracker.deathCountForEveryEnemy["knight"] > 0 && tracker.deathCountForEveryEnemy["mage"] > 0);
		// Keeps the part after the last dot, so a key ending in ".idontdrinkwine" gives
		// "idontdrinkwine".
		Assert.Equal(new[] { "idontdrinkwine" }, social.progressReports.Select(r => r.Key.Substring(r.Key.LastIndexOf('.') + 1)));
		Assert.Contains("progression GAProgressionStatusComplete Map1 9", log);
		Assert.Contains("design level_hero:world_001:level_009:Hero1 100", log);
		System.Func<string, bool> win = r => r.StartsWith("/analytics/levelReport?gsdkVersion=1.0 ") && r.Contains("\"level\":9,") && r.Contains("\"win\":true");
		System.Func<string, bool> revive = r => r.StartsWith("/analytics/reviveReport?gsdkVersion=1.0 ") && r.Contains("\"lifeUsed\":true");
		System.Func<System.Func<string, bool>, bool> has = f => { lock (got) return got.Any(f); };
		// Waits at most 250 × 20 ms = 5 s for both reports to arrive.
		for (int i = 0; i < 250 && !(has(win) && has(revive)); i++)
			Task.Delay(20).Wait();
		lock (got)
		{
			Assert.Contains(got, r => win(r));
			Assert.Contains(got, r => revive(r));
		}
		// Sorted by key so that the comparison does not depend on dictionary order; each pair
		// prints as "[knight, 3]".
		string kills = string.Join(",", tracker.deathCountForEveryEnemy.OrderBy(p => p.Key));
		Play.ToTitle(Application.persistentDataPath);
		Assert.Equal(kills, string.Join(",", HQ.center.achievementsTrackerModel.deathCountForEveryEnemy.OrderBy(p => p.Key)));
		Assert.True(HQ.center.GetComponent<AchievementsDataCollection>().isThisAchievementDone("I don't drink...wine"));
	}

	[Fact]
	public void TheAchievementsButtonAsksTheSocialServiceToShowThem()
	{
		ShopTests.ToShop();
		// Replaced so that the log written during the tap can be read back.
		Engine.Log = new StringWriter();
		Play.Run("tap " + C + "GooglePlayButton");
		Assert.Contains("SocialService: not authenticated, no achievements to show", Engine.Log.ToString());
	}

	// Rules the jobs rest on.

	[Fact]
	public void AFloorUpgradedInTheShopAndAHeroBoughtFinishTheirAchievementsAndTheirPaymentsAreLogged()
	{
		SocialServices social = GameApplication.Instance.SocialServices;
		social.progressReports.Clear();
		List<string> log = GameAnalyticsSDK.GameAnalytics.events;
		ShopTests.ToShop();
		// Cleared after reaching the shop, so that only the purchases' events are checked.
		log.Clear();
		Play.Run("tap " + ShopTests.S + "TabsPanel/FloorsButton", "frames 3");
		ShopTests.Buy(1);
		// The floor upgrade bought in step 470 should appear as a 100-coin sink.
		Assert.Contains(log, e => e.StartsWith("resource GAResourceFlowTypeSink COINS 100"));
		Play.Run("tap " + ShopTests.S + "TabsPanel/RMStoreButton", "frames 10", "tap " + ShopTests.RM + "Tabs/TabHeroes", "frames 5");
		Play.Run("tap " + ShopTests.RM + "GroupToMove/RealMoneyShopScrollView/RMItemButton1/BuyButton", "frames 3");
		// Completes the real-money purchase through the billing service's test hook.
		GameApplication.Instance.BillingService.SetPurchasedForTest("com.norsano.hightower.herowizard");
		Assert.Contains(log, e => e.StartsWith("business ") && e.Contains(" MAP_RM_SHOP"));
		// The order matters: the floor's achievement comes first, then the hero's.
		Assert.Equal(new[] { "homeimprovement", "putonyourrobeandwizardhat" }, social.progressReports.Select(r => r.Key.Substring(r.Key.LastIndexOf('.') + 1)));
		Assert.Equal(1, HQ.center.achievementsTrackerModel.firstTimeFloorUpgraded);
	}
}
