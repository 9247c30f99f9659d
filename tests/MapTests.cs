/*
 * Checks the map scene and supplies the helpers that the battle tests share. ToMap makes a save
 * just past the tutorial, lets setup change it, saves it and restarts from the title. Won writes
 * into HQ.center the state a victory leaves, and Fight and Battle play a level through by taps
 * back to the map. State reaches the map only through the saved game, unless it is set in
 * beforeTouch after the restart. ToBaronBlood stacks two wins and gems for the longest test, which
 * plays many battles in a row as the barons' turns.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
	/// <summary>
	/// M, P and G extend C to the map itself, the island popup and the guide book.
	/// </summary>
	public const string C = "UI Root (2D)/Camera/", M = C + "MapPanel/map/", P = C + "PrePreBattlePopup/", G = C + "ItemShopPanel/GuideBookPage/GuideBook/";

	// A saved game just past the tutorial (as its victory leaves it, with what setup adds), run again from the title and touched onto the map.
	internal static string ToMap(Action setup = null, Action beforeTouch = null, int frames = 300)
	{
		// Play.Start gives the save folder that ToTitle reloads below and that ToMap returns.
		string save = Play.Start();
		Play.Run("frames 300");
		// These two are set before setup, so setup can override them. Won, for example, moves the
		// zeppelin to the won island.
		HQ.center.playerState.zeppelinIslandName = "playerBase";
		HQ.center.playerState.selectedHero = "Hero1";
		if (setup != null) setup();
		// Setup's changes are written before the restart from the title, so the map is built from
		// them.
		HQ.center.SaveGame();
		Play.ToTitle(save);
		// beforeTouch runs on the restarted game, after the reload. The RateUs test sets the
		// banner number here.
		if (beforeTouch != null) beforeTouch();
		// Returns the screen text after the touch. The default 300 frames pass the opening
		// sequence, while the first test uses 20 to stop partway.
		return Play.Run("touch 320 700", "frames " + frames);
	}

	// What winning the island's battle leaves in the game: the island is the player's and the zeppelin stays on it.
	internal static void Won(string island, int banner)
	{
		IslandState state = HQ.center.mapState.GetState(island);
		// The location is filled in from the strategy's named locations before prepareForAttack
		// takes the state.
		state.location = HQ.strategy.namedLocations[island];
		HQ.center.prepareForAttack(state, banner);
		HQ.center.setGameStateAfterVictory(false);
		// Set last, so the zeppelin sits on the island that was just won.
		HQ.center.playerState.zeppelinIslandName = island;
	}

	internal static MapIsland Island(string name) { return Map.manager.findIsland(name); }

	static GameObject Find(string path) { return Program.Find(path); }

	internal static bool Popup() { return HQ.center.uiManager.prePreBattlePopup.gameObject.activeSelf; }

	[Fact]
	public void EnteringTheMapRevealsTheNextSegmentFliesTheZeppelinOnAndWaitsForATap()
	{
		// Twenty frames stop the sequence while the clouds are still covering the next segment.
		ToMap(() => Won("Island_2", 2), null, 20);
		Assert.Equal(Map.MapSequencePhase.WAITING_CLOUD_REVEAL, Map.manager.mapSequencePhase);
		Assert.False(Island("Island_4").gameObject.activeSelf);
		float cloudsY = Map.manager.movingCoverClouds.transform.localPosition.y;
		// 280 more frames make 300 in all, enough for the clouds to lift and the zeppelin to reach
		// Island_4.
		string map = Play.Run("frames 280");
		Assert.True(Map.manager.movingCoverClouds.transform.localPosition.y > cloudsY && !Map.manager.movingCoverClouds.gameObject.activeSelf);
		Assert.Equal("Island_4", HQ.center.playerState.zeppelinIslandName);
		Assert.Equal(Map.MapSequencePhase.WAITING_TAP, Map.manager.mapSequencePhase);
		Assert.True(Find(M + "Segment2") != null && Find(M + "Island_4") != null);
		Assert.Contains(M + "IslandNumbers/Banner5/IslandNumberLabel: 5", map);
		Assert.Equal(new[] { "banner_player", "banner_yellow", "banner_enemy" }, new[] { "Island_2", "Island_4", "Island_6" }.Select(i => Island(i).bannerSprite.spriteName));
		Assert.Equal(new[] { "tower_built", "tower_new", "tower_taken", "tower_taken" }, new[] { "Island_2", "Island_4", "Island_6", "Island_18" }.Select(i => Island(i).towerSprite.spriteName));
		Assert.Equal("baron_blood", Island("Island_6").opponent1Sprite.spriteName);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ACloudDriftingPastTheBottomOfTheScreenComesBackInAtTheTop()
	{
		ToMap();
		Transform cloud = Find(C + "SkyPanel").transform.Find("Cloud");
		cloud.gameObject.SetActive(true);
		// The highest point seen over 400 frames must lie within 10 below 0.6 of the screen
		// height, which shows the cloud was placed back at the top.
		float top = 0.6f * Screen.height, highest = float.MinValue;
		for (int i = 0; i < 400; i++)
		{
			Play.Run("frames 1");
			highest = Math.Max(highest, cloud.localPosition.y);
		}
		Assert.InRange(highest, top - 10, top);
	}

	[Fact]
	public void TheMapScrollsUpToItsLastSegmentAndTheZeppelinButtonScrollsBackToTheZeppelin()
	{
		ToMap(() => Won("Island_2", 2));
		// The popup and battle screen are opened and closed first, leaving the map in its waiting
		// state.
		Play.Run("tap " + M + "Island_4", "frames 60", "tap " + P + "FightButton", "frames 5", "tap " + C + "BattleScreen/BackButton", "tap " + P + "CloseButton", "frames 60");
		Transform panel = Find(C + "MapPanel").transform, zeppelin = Find(C + "MapPanel/Zeppelin").transform;
		// A drag of 2500 leaves the panel near -2130, so scrolling stops at the last segment.
		Play.Run("drag " + M + "Island_2 -2500", "frames 60");
		Assert.InRange(panel.localPosition.y, -2140, -2120);
		// The zeppelin button scrolls until the zeppelin is near y 0.
		Play.Run("tap " + C + "ZeppelinButton", "frames 150");
		Assert.InRange(zeppelin.position.y, -0.05f, 0.05f);
	}

	[Fact]
	public void TappingTheNextIslandBuildsItsTowerAndOpensItsPopupAndClosingItReturnsToTheMap()
	{
		// The message may appear in either the entry text or the tap's text, so the two are
		// checked together.
		Assert.Contains("We've just conquered it, let's go to the next one!", ToMap() + Play.Run("tap " + M + "playerBase", "frames 2"));
		Assert.False(Popup());
		Play.Run("tap " + M + "Island_2", "frames 10");
		// After ten frames the tower's build animation is still playing. The popup shows fifty
		// frames later.
		Assert.StartsWith("Tower_Build_Anim_", Find(M + "Island_2/towerBuildingAnim(Clone)").GetComponent<UISprite>().spriteName);
		string popup = Play.Run("frames 50");
		Assert.Equal("tower_built", Island("Island_2").towerSprite.spriteName);
		Assert.Contains(P + "IslandNameLabel: GREEN HILLS", popup);
		Assert.Contains(P + "GoalLabel: Reclaim the Island", popup);
		Assert.Contains(P + "TwoRewardsPanel/GoldReward/GoldLabel: 29", popup);
		Assert.Contains(P + "TwoRewardsPanel/GemReward/GemLabel: 0", popup);
		Assert.Equal("portrait_knight portrait_mage", Find(P + "EnemyList/ItemWidget/ItemButton").GetComponent<UISprite>().spriteName + " " + Find(P + "EnemyList/ItemWidget2/ItemButton").GetComponent<UISprite>().spriteName);
		Play.Run("tap " + P + "CloseButton", "frames 50");
		Assert.False(Popup());
		// Closing the popup resets the tower sprite and the map's tapped flag.
		Assert.Equal("tower_new", Island("Island_2").towerSprite.spriteName);
		Assert.False(Map.manager.anyIslandTapped);
	}

	[Fact]
	public void AnEnemysPortraitOpensTheGuideBookOnItAndBackReturnsToThePopup()
	{
		ToMap();
		Play.Run("tap " + M + "Island_2", "frames 60");
		// ItemWidget2 is the mage portrait, as the popup test found.
		string book = Play.Run("tap " + P + "EnemyList/ItemWidget2/ItemButton", "frames 10");
		Assert.False(Popup());
		Assert.Contains(G + "Page/NameLabel: Mage", book);
		Assert.Contains(G + "Page/StatsLabel: Health: 20\nMagic damage: 6\nMagic armor: 20", book);
		Assert.Contains(P + "IslandNameLabel: GREEN HILLS", Play.Run("tap " + C + "NavBarBack/BackArrow", "frames 10"));
		// the back key returns to the popup whole too
		Play.Run("tap " + P + "EnemyList/ItemWidget2/ItemButton", "frames 10");
		// The Escape key does the same as the back arrow.
		Assert.Contains(P + "TwoRewardsPanel/GoldReward/GoldLabel: 29", Play.Run("key Escape", "frames 10"));
	}

	[Fact]
	public void TheDailyRewardIsOfferedOnEnteringTheMapAndCollected()
	{
		const string D = C + "DailyRewardsConfirmPanel";
		string map = ToMap();
		Assert.Contains(D + "/amountLabel: +100", map);
		Assert.Equal("pouch_of_coins", Find(D + "/itemIcon").GetComponent<UISprite>().spriteName);
		int gold = HQ.center.currency.gold;
		// Watching leaves the panel open, and only Collect closes it and pays.
		Play.Run("tap " + D + "/WatchButton", "frames 10");
		Assert.NotNull(Find(D));
		Play.Run("tap " + D + "/CollectButton", "frames 30");
		Assert.Null(Find(D));
		Assert.Equal(gold + 100, HQ.center.currency.gold);
		Assert.Equal(1, HQ.center.rewardStateModel.GetClaimCount("dailyReward"));
	}

	[Fact]
	public void TheGuideBookOpenedFromTheShopShowsEachUnlockedEnemyFloorAndPower()
	{
		ToMap(() => { Won("Island_2", 2); HQ.center.achievementsTrackerModel.deathCountForEveryEnemy["knight"] = 2; });
		Assert.Contains(G + "Page/NameLabel: Knight", Play.Run("tap " + C + "ItemShopPanel/TabsPanel/GuideBookButton", "frames 15"));
		Assert.Contains(G + "Page/DescLabel: A foot soldier with a sword.", Play.Run("tap " + G + "MatrixEnemies/mage"));
		Assert.Contains(G + "Page/NameLabel: Skullcracker", Play.Run("tap " + G + "TabFloors"));
		Assert.Contains(G + "Page/NameLabel: Griffin Slide", Play.Run("tap " + G + "TabPowers"));
		Assert.Contains(G + "Page/NameLabel: Teleport", Play.Run("tap " + G + "MatrixPowers/TELEPORT"));
		Assert.Contains(G + "Page/NameLabel: Teleport", Play.Run("tap " + G + "MatrixPowers/GRIFFIN_STORM"));
	}

	[Fact]
	public void SettingsToggleMusicAndSoundRestoreNothingShowCreditsAndRestart()
	{
		const string S = C + "SettingPanel/";
		ToMap();
		Play.Run("tap " + C + "SettingsButton", "frames 3", "tap " + S + "SoundButton", "tap " + S + "SFXButton");
		Assert.Equal("sound_off mute_off", Find(S + "SoundButton").GetComponent<UISprite>().spriteName + " " + Find(S + "SFXButton").GetComponent<UISprite>().spriteName);
		// Both defaults are 1, so the sum is 0 only if both were stored as 0.
		Assert.Equal(0, PlayerPrefs.GetFloat("InLevelMusic", 1) + PlayerPrefs.GetFloat("InLevelSFX", 1));
		Play.Run("tap " + S + "SoundButton");
		// The default here is 0, so only a stored 1 passes.
		Assert.Equal(1, PlayerPrefs.GetFloat("InLevelMusic", 0));
		// A sum of 1 fits music back on with sound effects still off.
		Assert.Equal(1, AudioController.Instance.categoryVolumes["MainTheme"] + AudioController.Instance.categoryVolumes["SFX"]);
		Assert.Contains(C + "DialogBoxYesNo/MessageLabel: To restore No items", Play.Run("tap " + S + "RestoreButton", "frames 2"));
		Play.Run("tap " + C + "DialogBoxYesNo/OKButton", "tap " + S + "MoreGamesButton");
		Assert.Contains(C + "Credits/Label: Credits", Play.Run("tap " + S + "CreditsButton"));
		// Restart, once confirmed, returns to the menu with the tutorial unfinished. The next
		// touch then starts the level again.
		Play.Run("tap " + C + "Credits/CloseButton", "tap " + S + "RestartButton", "tap " + S + "ConfirmPanel/YesButton", "frames 3");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.True(HQ.center.mapState.tutorialNotFinished());
		Assert.Contains("Camera/tapToPlay: Tap to play", Play.Run("frames 300"));
		Play.Run("touch 320 700", "frames 30");
		Assert.Equal("level", Application.loadedLevelName);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RateUsShowsAfterTheNinthIslandAndNeverAgainIsKept()
	{
		const string R = C + "RateUs/";
		// The banner number is set in beforeTouch, so the saved game leaves it as set.
		Assert.Contains(R + "TextLabel: Enjoying the game? Rate us!", ToMap(null, () => HQ.center.islandNumberOnTheBanner = 9));
		Play.Run("tap " + R + "NeverButton", "tap " + R + "CloseButton", "frames 20");
		Assert.Null(Find(C + "RateUs"));
		Assert.True(HQ.center.rateUsModel.NeverShow);
		// Opened by hand after Never, the dialog closes on Rate.
		RateUsGUI.OpenRateUs();
		Play.Run("tap " + R + "RateButton", "frames 20");
		Assert.Null(Find(C + "RateUs"));
	}

	// The rules under the map's jobs.

	// Taps the island, its popup's Fight and the battle screen's battle button (choosing three powers first when none are chosen).
	internal static void Fight(string island)
	{
		const string W = C + "BattleScreen/PowersPanel/ScrollViewPowers/";
		// The 30 frames give the battle screen time to open before its button is looked for.
		Play.Run("tap " + M + island, "frames 60", "tap " + P + "FightButton", "frames 30");
		if (Find(C + "BattleScreen/BattleButton") == null)
			Play.Run("tap " + W + "ItemWidget/ItemButton", "tap " + W + "ItemWidget1/ItemButton", "tap " + W + "ItemWidget3/ItemButton");
		Play.Run("tap " + C + "BattleScreen/BattleButton", "frames 100");
		Assert.Equal("level", Application.loadedLevelName);
	}

	// Plays the level out, calling the next wave as soon as it can and reviving the hero for gems, then taps through its end to the map.
	internal static void Battle()
	{
		while (!Game.manager.isGameOver)
		{
			GameObject next = InGameUI.manager.nextWaveButton.gameObject;
			// Every 30 frames, the next-wave button is tapped only while it is active, and the
			// revive-for-gems button is tapped each pass.
			Play.Run("frames 30", next.activeInHierarchy ? "tap " + Engine.PathOf(next) : "", "tap " + C + "ReviveMenu/GemsButton");
		}
		while (Application.loadedLevelName == "level")
			Play.Run("frames 30", "tap " + C + "EndSequence/Win/PlayButton", "tap " + C + "EndSequence/Lose/PlayButton", "tap " + C + "UnlockPopup/CoolButton");
		Play.Run("frames 300");
	}

	// A saved game with Island_2 and Island_4 won and gems for revives, on the map with the shop and the daily reward closed.
	internal static void ToBaronBlood()
	{
		// Island_4 is won with banner 5. The 500 gems pay for Battle's revives.
		ToMap(() => { Won("Island_2", 2); Won("Island_4", 5); HQ.center.tutorialState.shopUpgradeTutorialDone = true; HQ.center.currency.gems = 500; });
		// After 400 frames, Escape closes the shop, and then the daily reward is collected.
		Play.Run("frames 400", "key Escape", "frames 60", "tap " + C + "DailyRewardsConfirmPanel/CollectButton", "frames 60");
	}

	[Fact]
	public void BaronBloodKilledOnHisIslandStaysDeadAfterARestartThenComesBackUndeadAttacksAndTakesAnIsland()
	{
		ToBaronBlood();
		Fight("Island_6");
		Battle();
		StrategyWorldState world = HQ.strategy.worldState;
		Assert.False(world.baronIsAlive(Strategist.ID.BARON_0));

		// quit and start again: he is still dead and resting, and the war goes on
		Play.Run("quit");
		// The restart uses the save on disk, not a folder prepared by ToMap.
		Play.ToTitle(Application.persistentDataPath);
		Play.Run("touch 320 700", "frames 400", "key Escape", "frames 100");
		world = HQ.strategy.worldState;
		Assert.False(world.baronIsAlive(Strategist.ID.BARON_0));
		Assert.True(world.baronStates[0].baronIsRestingInPeace());
		Assert.True(world.warStarted);
		Assert.Equal(Strategist.ID.PLAYER, Island("Island_6").myState.owner);

		// each battle is a turn of the barons': he comes back undead where he died, and from his other island attacks the player's
		Location goldMine = Island("Island_4").myState.location;
		// The mine count is taken now so that the loss of one can be checked after the island
		// falls.
		int mines = HQ.center.mapState.structures["GoldMine"].amount;
		// Up to 14 battles are played, stopping as soon as the gold mine's location is under
		// attack.
		for (int turn = 0; turn < 14 && !world.isUnderAttack(goldMine); turn++)
		{
			Fight("Island_2");
			Battle();
			// The state is read again after each battle, so the condition and the checks see it as
			// it stands then.
			world = HQ.strategy.worldState;
		}
		Assert.True(world.baronStates[0].undead);
		Assert.Equal(Strategist.ID.BARON_0, world.getAttacker(goldMine));
		Assert.Equal("tower_under_attack", Island("Island_4").towerSprite.spriteName);
		Assert.Equal("baron_blood", Island("Island_4").opponent1Sprite.spriteName);
		Play.Run("tap " + M + "Island_4", "frames 200");
		Assert.Equal("portrait_BaronBlood", Find(P + "EnemyList/ItemWidget3/ItemButton").GetComponent<UISprite>().spriteName);
		Play.Run("tap " + P + "CloseButton", "frames 60");
		// Two more battles give the attacker Island_4.
		for (int turn = 0; turn < 2; turn++)
		{
			Fight("Island_2");
			Battle();
		}
		Assert.Equal(Strategist.ID.BARON_0, Island("Island_4").myState.owner);
		Assert.Equal("banner_enemy", Island("Island_4").bannerSprite.spriteName);
		// the player has a gold mine fewer
		Assert.Equal(mines - 1, HQ.center.mapState.structures["GoldMine"].amount);

		// from there he attacks the next island, where the player beats him off and keeps it
		Location greenHills = Island("Island_2").myState.location;
		// Up to three battles are played until Island_2 comes under attack. The battle after that
		// beats the attack off.
		for (int turn = 0; turn < 3 && !HQ.strategy.worldState.isUnderAttack(greenHills); turn++)
		{
			Fight("Island_2");
			Battle();
		}
		Assert.Equal(Strategist.ID.BARON_0, HQ.strategy.worldState.getAttacker(greenHills));
		Fight("Island_2");
		Battle();
		world = HQ.strategy.worldState;
		Assert.False(world.isUnderAttack(greenHills));
		Assert.Equal(Strategist.ID.PLAYER, world.getOwner(greenHills));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void OnlyIslandsBorderingThePlayersCanBeTapped()
	{
		ToMap(() => Won("Island_2", 2));
		// Only the colliders of Island_2 and Island_4 are enabled, so Island_6 takes no tap and
		// opens no popup.
		Assert.Equal(new[] { true, true, false, false }, new[] { "Island_2", "Island_4", "Island_6", "Island_18" }.Select(i => Island(i).GetComponent<BoxCollider>().enabled));
		Play.Run("tap " + M + "Island_6", "frames 60");
		Assert.False(Popup());
	}
}
