using System;
using System.IO;
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

// The level: the tower, the waves, the hero on touches, the win, the loss and the tutorial, as a player plays them.
public class BattleTests
{
	/// <summary>
	/// Same root as MapTests.C.
	/// </summary>
	const string UI = "UI Root (2D)/Camera/";

	// A new game's tutorial level, just started by the title's touch.
	static Game Tutorial()
	{
		Play.ToTitle();
		// The title screen starts a new game on this touch. A new game opens in the tutorial
		// level.
		Play.Run("touch 320 700", "frames 10");
		return Game.manager;
	}

	// A new game: the tutorial level, which the hero wins on his own, tapped through its end screen to the map; the daily reward collected. The save folder.
	static string ToMap()
	{
		string save = Play.ToTitle();
		Play.Run("touch 320 700");
		// No input is given: the hero wins the tutorial level unaided.
		Until(() => Shown("EndSequence/Win/PlayButton"));
		Play.Run("tap " + UI + "EndSequence/Win/PlayButton", "frames 60", "tap " + UI + "UnlockPopup/CoolButton", "frames 400", "tap " + UI + "DailyRewardsConfirmPanel/CollectButton", "frames 30");
		Assert.Equal("map", Application.loadedLevelName);
		return save;
	}

	// The island's popup on the map and its Fight button: the level starts (at once with three floors and three powers at most).
	static Game Fight(string island)
	{
		// The 100 frames cover loading the level. With at most three floors and powers no battle
		// screen stands in between.
		Play.Run("tap " + MapTests.M + island, "frames 60", "tap " + MapTests.P + "FightButton", "frames 100");
		Assert.Equal("level", Application.loadedLevelName);
		return Game.manager;
	}

	// Runs frames until the condition holds; what `show` printed then.
	static string Until(Func<bool> done, int frames = 9000)
	{
		// The condition is checked every 10 frames, up to the bound (default 9000 frames, 900
		// checks). If it still fails, the assert fails the test rather than hanging.
		for (int i = 0; i < frames && !done(); i += 10)
			Play.Run("frames 10");
		Assert.True(done());
		return Play.Run();
	}

	/// <summary>
	/// n copies of one touch, each run as its own command.
	/// </summary>
	static string[] Touches(int x, int y, int n) { return Enumerable.Repeat("touch " + x + " " + y, n).ToArray(); }

	static bool Shown(string path) { return Program.Find(UI + path) != null; }

	// The number a label at the path shows in what `show` printed.
	static int Number(string shown, string path)
	{
		// A shown line reads "path: value". The path plus ": " (2 characters) is cut off and any
		// 'x' at either end trimmed, so "x25" gives 25. First throws when no line has that path.
		return int.Parse(shown.Split('\n').First(l => l.StartsWith(UI + path + ": ")).Substring(UI.Length + path.Length + 2).Trim('x'));
	}

	static string Label(string path) { return Program.Find(UI + path).GetComponent<UILabel>().text; }

	[Fact]
	public void TheTowerIsBuiltFromTheIslandsFloorsWithTheRoofAndBaseAndTheHeroOnTheTopStorey()
	{
		Game game = Tutorial();
		Tower tower = Tower.sharedTower;
		Assert.Equal("GROUND STANDARD_STONE STANDARD_STONE ROOF", string.Join(" ", tower.floors.Select(f => f.kind)));
		// Storeys are 3.6 apart. Rounding to one decimal absorbs float noise in the positions.
		Assert.Equal(new[] { 0f, 3.6f, 7.2f, 10.8f }, tower.floors.Select(f => (float)Math.Round(f.transform.position.y, 1)));
		// The top storey's last waypoint leads on to the roof's first, so walkers pass between
		// them.
		Assert.Same(tower.floors[2].waypoints.Last().next, tower.floors[3].waypoints[0]);
		Assert.Same(game.theBase, tower.roof.GetComponentInChildren(typeof(Base)));
		Assert.Equal(200, game.theBase.traits.health);
		Assert.Equal("Hero1", game.thePlayer.defaultSheetName);
		Assert.Same(tower.floors[2], game.thePlayer.driver.state.currentFloor);
		// The hero starts on the top storey's last waypoint.
		Assert.Equal(tower.floors[2].waypoints.Last().transform.position, game.thePlayer.transform.position);
		Assert.Equal(Floor.Kind.SACK_TRAP, InGameUI.manager.buildPanel.floorButtons[0].kind);
		Assert.Contains(UI + "BuildPanel/Floor1Button/Price: 20", Play.Run());
		// Only the sack trap is available here, so a single build button shows.
		Assert.False(Shown("BuildPanel/Floor2Button"));
		Assert.Contains(tower.floorTemplates, f => f.kind == Floor.Kind.SACK_TRAP && f.level == 1);
	}

	[Fact]
	public void WavesComeAsTheWaveSetSaysAndTheEnemiesClimbTheTowerAndHitTheHero()
	{
		Game game = Tutorial();
		string shown = Until(() => game.enemies.Count > 0);
		Assert.Contains(UI + "HUD/Enemies: 1/6", shown);
		Assert.Contains(UI + "HUD/Wave: Wave 1", shown);
		NPC knight = (NPC)game.enemies[0];
		Assert.Equal("knight", knight.defaultSheetName);
		Assert.Contains(UI + "HUD/Wave: Wave 2 in 10", Until(() => Label("HUD/Wave").StartsWith("Wave 2")));
		// The knight is awaited on each of the lower three floors in turn, so he must reach them
		// in this order.
		foreach (Floor floor in Tower.sharedTower.floors.Take(3))
			Until(() => knight.floorDriver.state.currentFloor == floor);
		Assert.Contains(UI + "HUD/Enemies: 6/6", Until(() => game.thePlayer.traits.health < game.thePlayer.traits.baseHealth));
	}

	[Fact]
	public void TheHeroClimbsOnTheLeftAndGoesDownOnTheRightThenKillsWhatComesInReach()
	{
		Game game = Tutorial();
		HumanPlayer hero = game.thePlayer;
		float y = hero.transform.position.y;
		// Right-side touches lower the hero 0.01 each: 60 give 0.6. Thirty on the left then raise
		// him 0.3.
		Play.Run(Touches(500, 100, 60).Append("frames 1").ToArray());
		Assert.Equal(y - 0.6f, hero.transform.position.y, 2);
		Play.Run(Touches(100, 300, 30).Append("frames 1").ToArray());
		Assert.Equal(y - 0.3f, hero.transform.position.y, 2);
		Play.Run(Touches(100, 500, 30).Append("frames 1").ToArray());
		// The second batch of left-side touches, lower on the screen, leaves him where he was.
		Assert.Equal(y - 0.3f, hero.transform.position.y, 2);
		Agent killed = null;
		// Subscribed before waiting, so the first kill is caught by the closure.
		EventManager.manager.enemyKilled += (agent, at) => killed = agent;
		Until(() => killed != null);
		Assert.Equal("knight", killed.defaultSheetName);
		Assert.True(hero.traits.health < hero.traits.baseHealth);
		Assert.Equal(y - 0.3f, hero.transform.position.y, 2);
	}

	[Fact]
	public void WinningCountsTheRewardShowsTheUnlockAndTheMapComesBackWithTheIslandWonAndTheCoinsSaved()
	{
		string save = ToMap();
		HQ hq = HQ.center;
		int gold = hq.currency.gold, gems = hq.currency.gems;
		Game game = Fight("Island_2");
		Until(() => game.isGameOver);
		// Sampled at game over. Drops collected after the win raise it further.
		float collected = hq.coinsColletedInLevel;
		string shown = Until(() => game.endSequence.state == EndSequence.State.WIN_SEQUENCE_FULLY_DISPLAYED);
		int coins = Number(shown, "EndSequence/winCoinsLabelGroup");
		// The win screen's coin reward for Island_2 falls in 20..40.
		Assert.InRange(coins, 20, 40);
		Assert.Equal(0, Number(shown, "EndSequence/winGemsLabelGroup"));
		Assert.DoesNotContain(UI + "HUD/", shown);
		Assert.Contains(UI + "UnlockPopup/itemNameLabel: Stab", Play.Run("tap " + UI + "EndSequence/Win/PlayButton", "frames 60"));
		Play.Run("tap " + UI + "UnlockPopup/CoolButton", "frames 100");
		Assert.Equal("map", Application.loadedLevelName);
		Assert.Equal(Strategist.ID.PLAYER, hq.mapState.islands["Island_2"].owner);
		// the reward, and the drops the hero collected, some of them after the win
		Assert.True(hq.coinsColletedInLevel > collected);
		// Gold after the level = gold before + win reward + drops collected in the level.
		Assert.Equal(gold + coins + hq.coinsColletedInLevel, hq.currency.gold);
		Assert.Equal(gems + hq.gemsCollectedInLevel, hq.currency.gems);
		Assert.Equal("", string.Join("\n", Engine.Errors));
		gold = hq.currency.gold;
		// The game restarts from the save folder, so the gold must have been written to the save.
		Play.ToTitle(save);
		Assert.Equal(gold, HQ.center.currency.gold);
	}

	// The hero is hurt, then left with one hit point: the enemies of the islands open to a new game hurt him but pass him by to the base
	// (even when he meets them at the bottom), so the host has no practical way to his death.
	// The 15 gems for the revive would be bought in the real-money shop, whose purchases only a test's own call completes.
	static HumanPlayer Killed(Game game)
	{
		// The revive costs 10 gems. 15 allow one revive and leave 5, too few for a second.
		HQ.center.currency.gems = 15;
		HumanPlayer hero = game.thePlayer;
		Until(() => hero.traits.health < hero.traits.baseHealth);
		// After the first hit he is left at 1 health, so the next hit kills him.
		hero.traits.health = 1;
		Until(() => hero.isDead);
		return hero;
	}

	[Fact]
	public void WhenTheHeroDiesTheReviveForGemsIsOfferedAndDeclinedReportedTheDefeatShowsAndTheMapComesBack()
	{
		ToMap();
		Game game = Fight("Island_2");
		HQ hq = HQ.center;
		Killed(game);
		string shown = Play.Run();
		Assert.Contains(UI + "ReviveMenu/Cost: 10", shown);
		// 15 gems cover the cost of 10, so the gems button is enabled. The video button stays
		// disabled.
		Assert.True(Program.Find(UI + "ReviveMenu/GemsButton").GetComponent<UIButton>().isEnabled);
		Assert.False(Program.Find(UI + "ReviveMenu/VideoButton").GetComponent<UIButton>().isEnabled);
		Assert.True(game.isPaused);
		float baseHealth = game.theBase.traits.health;
		// A fresh log holds only what the No tap writes.
		Engine.Log = new StringWriter();
		Play.Run("tap " + UI + "ReviveMenu/NoButton");
		Assert.Contains("AnalyticEvent Sent to http://127.0.0.1:8765/analytics/reviveReport?gsdkVersion=1.0, data: {", Engine.Log.ToString());
		Assert.Contains("\"level\":2,\"videoAvailable\":false,\"lifeAvailable\":true,\"videoUsed\":false,\"lifeUsed\":false,\"nothingUsed\":true", Engine.Log.ToString());
		Assert.False(Shown("ReviveMenu"));
		Until(() => game.endSequence.state == EndSequence.State.LOSE_SEQUENCE_FULLY_DISPLAYED);
		// The lost level is awaited until the base has been hit after the hero's death.
		Until(() => game.theBase.traits.health < baseHealth);
		Play.Run("tap " + UI + "EndSequence/Lose/PlayButton", "frames 100");
		Assert.Equal("map", Application.loadedLevelName);
		Assert.Equal(Strategist.ID.NEUTRAL, hq.mapState.islands["Island_2"].owner);
		// Declining the revive spends no gems.
		Assert.Equal(15, hq.currency.gems);
		Assert.Equal("", string.Join("\n", Engine.Errors));
	}

	[Fact]
	public void TheTutorialLevelsBubblesLeadThroughItsStepsToTheMap()
	{
		Game game = Tutorial();
		Assert.Contains(UI + "PrincessBubble/SpeechBubble/Label: Tap the left side of the screen to climb up and the right side to go down!", Play.Run());
		// 101 right-side touches walk the hero down far enough for the next bubble.
		Assert.Contains("Stand next to an enemy", Play.Run(Touches(500, 100, 101).Append("frames 2").ToArray()));
		Until(() => !Shown("PrincessBubble"));
		// the ore the knights drop
		Assert.Contains(UI + "TowerBubble/label: You have enough ore: build a floor!", Until(() => Shown("TowerBubble/label")));
		// 20 ore is exactly the sack trap's price on the build panel.
		Assert.Equal(20, game.Ore);
		Play.Run("tap " + UI + "BuildPanel/Floor1Button", "frames 40");
		// The new floor goes in at index 3, between the top storey and the roof.
		Assert.Equal(Floor.Kind.SACK_TRAP, Tower.sharedTower.floors[3].kind);
		Assert.False(Shown("TowerBubble"));
		Assert.Contains(UI + "PrincessBubble/SpeechBubble/Label: Tap the power button to use your power!", Play.Run());
		Play.Run("tap " + UI + "HUD/Power1Button", "frames 40");
		Assert.False(Shown("PrincessBubble"));
		Assert.Contains(UI + "PrincessBubble/SpeechBubble/Label: You did it! The tower is safe!", Until(() => game.isGameOver));
		Until(() => Shown("EndSequence/Win/PlayButton"));
		// the "+5" of each ore drop collected rises, fades out and is gone
		Assert.DoesNotContain(Engine.Objects().Select(o => o.GetComponent<TextMesh>()), t => t != null && t.GetComponent<MoveDropText>() != null && t.color.a <= 0);
		Play.Run("tap " + UI + "EndSequence/Win/PlayButton", "frames 60", "tap " + UI + "UnlockPopup/CoolButton", "frames 100");
		Assert.Equal("map", Application.loadedLevelName);
		Assert.False(HQ.center.playerState.PlayerIsInTutorialLevel);
		// Finishing the tutorial unlocks the rolling fireball at level 1.
		Assert.Equal(1, HQ.center.mapState.floorItemStates[(int)Floor.Kind.ROLLING_FIREBALL].currentLevel);
		Assert.Equal("", string.Join("\n", Engine.Errors));
	}

	[Fact]
	public void TheReviveCostsGemsAndIsRefusedWhenTheyRunShort()
	{
		ToMap();
		Game game = Fight("Island_2");
		HumanPlayer hero = Killed(game);
		Play.Run("tap " + UI + "ReviveMenu/GemsButton");
		// 15 - 10 = 5.
		Assert.Equal(5, HQ.center.currency.gems);
		Assert.False(Shown("ReviveMenu"));
		Until(() => !hero.isDead);
		Assert.Equal(hero.traits.baseHealth, hero.traits.health);
		Assert.False(game.isPaused);
		hero.traits.health = 1;
		Until(() => hero.isDead);
		Play.Run("tap " + UI + "ReviveMenu/GemsButton");
		// 5 gems are short of the cost of 10: nothing is spent and the hero stays dead with the
		// menu open.
		Assert.Equal(5, HQ.center.currency.gems);
		Assert.True(hero.isDead);
		Assert.True(Shown("ReviveMenu"));
	}

	[Fact]
	public void TheHeroWalksNoHigherThanTheRoofLandingAndNoLowerThanTheGround()
	{
		Game game = Tutorial();
		Transform hero = game.thePlayer.transform;
		Play.Run(Touches(100, 100, 60));
		// Upward walking stops 0.3 above the roof position.
		Assert.Equal(Tower.sharedTower.roofPos.y + 0.3f, hero.position.y, 1);
		// 1200 touches at 0.01 each move 12 units, more than the tower's height, so he must end on
		// the ground's lowest waypoint.
		Play.Run(Touches(500, 100, 1200));
		Assert.Equal(Tower.sharedTower.groundFloor.GetLowerWalkLimitWayPoint().transform.position, hero.position);
	}

	// The ore of the next-wave button builds a floor; the hero then waits on the roof's landing while an enemy climbs past the floor's sack to the base.
	[Fact]
	public void TheFallenBaseEndsTheLevelLikeItsOtherEndsWithoutAReviveAndTheDefeatShowsTheMoneyHeld()
	{
		ToMap();
		Game game = Fight("Island_2");
		HQ hq = HQ.center;
		Until(() => Shown("HUD/NextWaveButton"));
		// Calling the next wave early gives the ore for the sack trap, built in the same run.
		Play.Run("tap " + UI + "HUD/NextWaveButton", "tap " + UI + "BuildPanel/Floor1Button");
		Assert.Equal(1, hq.GetComponent<AchievementsDataCollection>().amountOfConstructedFloors);
		// Left-side touches hold the hero at the roof landing, so enemies climb unopposed.
		Play.Run(Touches(100, 100, 1300));
		Until(() => game.isGameOver);
		// Sampled at game over, to match what the defeat screen's top bar shows.
		int gold = hq.currency.gold, gems = hq.currency.gems;
		Assert.True(game.theBase.isDead);
		Assert.False(Shown("ReviveMenu"));
		// the level's end reached: its listeners count the floors built in the level afresh
		Assert.Equal(0, hq.GetComponent<AchievementsDataCollection>().amountOfConstructedFloors);
		string shown = Until(() => game.endSequence.state == EndSequence.State.LOSE_SEQUENCE_FULLY_DISPLAYED);
		// the money held when the level was lost
		Assert.Contains(UI + "EndSequence/TopBar/Coins: " + gold, shown);
		Assert.Contains(UI + "EndSequence/TopBar/Gems: " + gems, shown);
		Assert.True(gold > 0);
	}

	[Fact]
	public void AnIslandThatForbidsDamageToTheBaseIsLostAtTheFirstHit()
	{
		ToMap();
		Game game = Fight("Island_2");
		Until(() => Shown("EndSequence/Win/PlayButton"));
		Play.Run("tap " + UI + "EndSequence/Win/PlayButton", "frames 60", "tap " + UI + "UnlockPopup/CoolButton", "frames 300");
		// Island_4 is fought through the battle screen, choosing powers when needed.
		MapTests.Fight("Island_4");
		game = Game.manager;
		Assert.Equal(Game.Mode.NO_DAMAGE_TO_BASE, HQ.center.currentIsland.myDefinition.gameMode);
		Play.Run(Touches(100, 100, 1300));
		Until(() => game.isGameOver);
		// The level ends on the first hit to the base while the base still lives, and the lose
		// sequence has started.
		Assert.Equal(EndSequence.State.LOSE_SEQUENCE_STARTING_DELAY, game.endSequence.state);
		Assert.False(game.theBase.isDead);
	}

	// The floors that count the agent as walking on them.
	static Floor[] CountedOn(Agent agent) { return Tower.sharedTower.floors.Where(f => f.agents.Contains(agent)).ToArray(); }

	// With a pack's ore at the start and the sack trap's second level and the castle floor bought: the sack trap built at the hero's
	// floor and, the hero walked up onto it, upgraded; then, the hero walked down to the ground, the castle built above it, whose guard
	// walks down to the ground's last step and past it.
	[Fact]
	public void TheFloorsCountTheAgentsWalkingOnThemThroughAnUpgradeAndAGuardsWalkDown()
	{
		MapTests.ToMap(() =>
		{
			HQ.center.mapState.floorItemStates[(int)Floor.Kind.SACK_TRAP].currentLevel = 2;
			HQ.center.mapState.floorItemStates[(int)Floor.Kind.Castle].currentLevel = 1;
			// 90 ore at the start pays for the sack trap, its upgrade and the castle floor.
			HQ.center.playerState.startGameOre = 90;
		});
		MapTests.Fight("Island_2");
		Tower tower = Tower.sharedTower;
		HumanPlayer hero = Game.manager.thePlayer;
		Play.Run("tap " + UI + "BuildPanel/Floor1Button");
		// At most 90 left-side touches, stopping once the hero stands 0.5 above the new floor's
		// base.
		for (int i = 0; i < 90 && hero.transform.position.y < tower.floors[3].transform.position.y + 0.5f; i++)
			Play.Run("touch 100 100");
		Play.Run("frames 1", "tap " + UI + "BuildPanel/UpgradeButton");
		Assert.Equal(2, tower.floors[3].level);
		// After the upgrade the hero is counted on the upgraded floor only.
		Assert.Equal(new[] { tower.floors[3] }, CountedOn(hero));
		Assert.Same(tower.floors[3], hero.driver.state.currentFloor);
		// 1500 right-side touches take the hero all the way to the ground.
		Play.Run(Touches(500, 100, 1500));
		Play.Run("tap " + UI + "BuildPanel/Floor2Button");
		// The castle is built as floors[1], just above the ground. Its guard is the floor's joined
		// ally.
		NPC guard = tower.floors[1].joinedAlly as NPC;
		Until(() => guard.floorDriver.state.currentFloor == tower.groundFloor);
		Assert.Equal(new[] { tower.groundFloor }, CountedOn(guard));
		// Past the ground's last step the guard has no current floor and no floor counts him, yet
		// he stays alive.
		Until(() => guard.floorDriver.state.currentFloor == null);
		Assert.False(guard.isDead);
		Assert.Empty(CountedOn(guard));
	}

	[Fact]
	public void TheLevelIsWonWhenTheLastEnemiesDieBeforeTheLastWaveHasFinished()
	{
		Game game = Tutorial();
		// The damage below is dealt only once every enemy has spawned.
		Until(() => WaveManager.manager.totalSpawned == WaveManager.manager.totalEnemies);
		// what a floor's turret would do to them as they come: the hero cannot reach them underground before the last wave's end
		foreach (Character enemy in game.enemies.ToArray())
			enemy.Receive(Message.DAMAGE, null, new Damage { physicalDmg = 100 });
		// The win is not immediate: it must come within 300 frames.
		Assert.False(game.isGameOver);
		Until(() => game.isGameOver, 300);
		Assert.Equal(EndSequence.State.WIN_SEQUENCE_STARTING_DELAY, game.endSequence.state);
	}
}
