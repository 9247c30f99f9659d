using System;
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

// The level: the tower, the waves, the hero on touches, the win, the loss and the tutorial, as a player plays them.
public class BattleTests
{
	const string UI = "UI Root (2D)/Camera/";

	// A new game's tutorial level, just started by the title's touch.
	static Game Tutorial()
	{
		Play.ToTitle();
		Play.Run("touch 320 700", "frames 10");
		return Game.manager;
	}

	// A game past the tutorial, saved and started again to the map, then the island's level as the map starts it.
	static Game Island(string name, int number)
	{
		MapTests.ToMap(frames: 100);
		HQ hq = HQ.center;
		hq.prepareForAttack(hq.mapState.islands[name], number);
		hq.prepareSelectedHeroStatsForTheBattle();
		LevelLoader.LoadLevel();
		Play.Run("frames 60");
		Assert.Equal("level", Application.loadedLevelName);
		return Game.manager;
	}

	// Runs frames until the condition holds; what `show` printed then.
	static string Until(Func<bool> done, int frames = 9000)
	{
		for (int i = 0; i < frames && !done(); i += 10)
			Play.Run("frames 10");
		Assert.True(done());
		return Play.Run();
	}

	static string[] Touches(int x, int y, int n) { return Enumerable.Repeat("touch " + x + " " + y, n).ToArray(); }

	static bool Shown(string path) { return Program.Find(UI + path) != null; }

	// The number a label at the path shows in what `show` printed.
	static int Number(string shown, string path)
	{
		return int.Parse(shown.Split('\n').First(l => l.StartsWith(UI + path + ": ")).Substring(UI.Length + path.Length + 2).Trim('x'));
	}

	static string Label(string path) { return Program.Find(UI + path).GetComponent<UILabel>().text; }

	[Fact]
	public void TheTowerIsBuiltFromTheIslandsFloorsWithTheRoofAndBaseAndTheHeroOnTheTopStorey()
	{
		Game game = Tutorial();
		Tower tower = Tower.sharedTower;
		Assert.Equal("GROUND STANDARD_STONE STANDARD_STONE ROOF", string.Join(" ", tower.floors.Select(f => f.kind)));
		Assert.Equal(new[] { 0f, 3.6f, 7.2f, 10.8f }, tower.floors.Select(f => (float)Math.Round(f.transform.position.y, 1)));
		Assert.Same(tower.floors[2].waypoints.Last().next, tower.floors[3].waypoints[0]);
		Assert.Same(game.theBase, tower.roof.GetComponentInChildren(typeof(Base)));
		Assert.Equal(200, game.theBase.traits.health);
		Assert.Equal("Hero1", game.thePlayer.defaultSheetName);
		Assert.Same(tower.floors[2], game.thePlayer.driver.state.currentFloor);
		Assert.Equal(tower.floors[2].waypoints.Last().transform.position, game.thePlayer.transform.position);
		Assert.Equal(Floor.Kind.SACK_TRAP, InGameUI.manager.buildPanel.floorButtons[0].kind);
		Assert.Contains(UI + "BuildPanel/Floor1Button/Price: 20", Play.Run());
		Assert.False(Shown("BuildPanel/Floor2Button"));
		Assert.Contains(tower.floorTemplates, f => f.kind == Floor.Kind.SACK_TRAP && f.level == 1);
	}

	[Fact]
	public void WavesComeAsTheWaveSetSaysAndTheEnemiesClimbTheTowerAndHitTheHero()
	{
		Game game = Tutorial();
		string shown = Until(() => game.enemies.Count > 0);
		Assert.Contains(UI + "HUD/Enemies: 1/3", shown);
		Assert.Contains(UI + "HUD/Wave: Wave 1", shown);
		NPC knight = (NPC)game.enemies[0];
		Assert.Equal("knight", knight.defaultSheetName);
		Assert.Contains(UI + "HUD/Wave: Wave 2 in 10", Until(() => Label("HUD/Wave").StartsWith("Wave 2")));
		foreach (Floor floor in Tower.sharedTower.floors.Take(3))
			Until(() => knight.floorDriver.state.currentFloor == floor);
		Assert.Contains(UI + "HUD/Enemies: 3/3", Until(() => game.thePlayer.traits.health < game.thePlayer.traits.baseHealth));
	}

	[Fact]
	public void TheHeroClimbsOnTheLeftAndGoesDownOnTheRightThenKillsWhatComesInReach()
	{
		Game game = Tutorial();
		HumanPlayer hero = game.thePlayer;
		float y = hero.transform.position.y;
		Play.Run(Touches(500, 100, 60).Append("frames 1").ToArray());
		Assert.Equal(y - 0.6f, hero.transform.position.y, 2);
		Play.Run(Touches(100, 300, 30).Append("frames 1").ToArray());
		Assert.Equal(y - 0.3f, hero.transform.position.y, 2);
		Play.Run(Touches(100, 500, 30).Append("frames 1").ToArray());
		Assert.Equal(y - 0.3f, hero.transform.position.y, 2);
		Agent killed = null;
		EventManager.manager.enemyKilled += (agent, at) => killed = agent;
		Until(() => killed != null);
		Assert.Equal("knight", killed.defaultSheetName);
		Assert.True(hero.traits.health < hero.traits.baseHealth);
		Assert.Equal(y - 0.3f, hero.transform.position.y, 2);
	}

	[Fact]
	public void WinningCountsTheRewardShowsTheUnlockAndTheMapComesBackWithTheIslandWon()
	{
		Game game = Island("Island_2", 2);
		HQ hq = HQ.center;
		int gold = hq.currency.gold, gems = hq.currency.gems;
		string shown = Until(() => game.endSequence.state == EndSequence.State.WIN_SEQUENCE_FULLY_DISPLAYED);
		int coins = Number(shown, "EndSequence/winCoinsLabelGroup");
		Assert.InRange(coins, 20, 40);
		Assert.Equal(0, Number(shown, "EndSequence/winGemsLabelGroup"));
		Assert.DoesNotContain(UI + "HUD/", shown);
		Assert.Contains(UI + "UnlockPopup/titleLabel: NEW FLOOR!", Play.Run("tap " + UI + "EndSequence/Win/PlayButton", "frames 60"));
		Play.Run("tap " + UI + "UnlockPopup/CoolButton", "frames 100");
		Assert.Equal("map", Application.loadedLevelName);
		Assert.Equal(Strategist.ID.PLAYER, hq.mapState.islands["Island_2"].owner);
		// the reward, and the drops the hero collected
		Assert.Equal(gold + coins + hq.coinsColletedInLevel, hq.currency.gold);
		Assert.Equal(gems + hq.gemsCollectedInLevel, hq.currency.gems);
		Assert.Equal("", string.Join("\n", Engine.Errors));
	}

	[Fact]
	public void WhenTheHeroDiesTheReviveForGemsIsOfferedAndDeclinedTheDefeatShowsAndTheMapComesBack()
	{
		Game game = Island("Island_2", 2);
		HQ hq = HQ.center;
		hq.currency.gems = 15;
		HumanPlayer hero = game.thePlayer;
		Until(() => hero.traits.health < hero.traits.baseHealth);
		hero.traits.health = 1;
		string shown = Until(() => hero.isDead);
		Assert.Contains(UI + "ReviveMenu/Cost: 10", shown);
		Assert.True(Program.Find(UI + "ReviveMenu/GemsButton").GetComponent<UIButton>().isEnabled);
		Assert.False(Program.Find(UI + "ReviveMenu/VideoButton").GetComponent<UIButton>().isEnabled);
		Assert.True(game.isPaused);
		float baseHealth = game.theBase.traits.health;
		Play.Run("tap " + UI + "ReviveMenu/NoButton");
		Assert.False(Shown("ReviveMenu"));
		Until(() => game.endSequence.state == EndSequence.State.LOSE_SEQUENCE_FULLY_DISPLAYED);
		Until(() => game.theBase.traits.health < baseHealth);
		Play.Run("tap " + UI + "EndSequence/Lose/PlayButton", "frames 100");
		Assert.Equal("map", Application.loadedLevelName);
		Assert.Equal(Strategist.ID.NEUTRAL, hq.mapState.islands["Island_2"].owner);
		Assert.Equal(15, hq.currency.gems);
		Assert.Equal("", string.Join("\n", Engine.Errors));
	}

	[Fact]
	public void TheTutorialLevelsBubblesLeadThroughToTheMap()
	{
		Game game = Tutorial();
		Assert.Contains(UI + "PrincessBubble/SpeechBubble/Label: Tap the left side of the screen to climb up and the right side to go down!", Play.Run());
		Assert.Contains("Stand next to an enemy", Play.Run(Touches(500, 100, 101).Append("frames 2").ToArray()));
		Until(() => !Shown("PrincessBubble"));
		// the ore a drop brings
		game.AddOre(20, Game.ResourceOrigin.DROP);
		Assert.Contains(UI + "TowerBubble/label: You have enough ore: build a floor!", Play.Run("frames 40"));
		Play.Run("tap " + UI + "BuildPanel/Floor1Button", "frames 40");
		Assert.Equal(Floor.Kind.SACK_TRAP, Tower.sharedTower.floors[3].kind);
		Assert.False(Shown("TowerBubble"));
		Assert.Contains(UI + "PrincessBubble/SpeechBubble/Label: You did it! The tower is safe!", Until(() => game.isGameOver));
		Until(() => Shown("EndSequence/Win/PlayButton"));
		Play.Run("tap " + UI + "EndSequence/Win/PlayButton", "frames 60", "tap " + UI + "UnlockPopup/CoolButton", "frames 100");
		Assert.Equal("map", Application.loadedLevelName);
		Assert.False(HQ.center.playerState.PlayerIsInTutorialLevel);
		Assert.Equal(1, HQ.center.mapState.floorItemStates[(int)Floor.Kind.ROLLING_FIREBALL].currentLevel);
		Assert.Equal("", string.Join("\n", Engine.Errors));
	}

	[Fact]
	public void TheReviveCostsGemsAndIsRefusedWhenTheyRunShort()
	{
		Game game = Island("Island_2", 2);
		HQ.center.currency.gems = 15;
		HumanPlayer hero = game.thePlayer;
		Until(() => hero.traits.health < hero.traits.baseHealth);
		hero.traits.health = 1;
		Until(() => hero.isDead);
		Play.Run("tap " + UI + "ReviveMenu/GemsButton");
		Assert.Equal(5, HQ.center.currency.gems);
		Assert.False(Shown("ReviveMenu"));
		Until(() => !hero.isDead);
		Assert.Equal(hero.traits.baseHealth, hero.traits.health);
		Assert.False(game.isPaused);
		hero.traits.health = 1;
		Until(() => hero.isDead);
		Play.Run("tap " + UI + "ReviveMenu/GemsButton");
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
		Assert.Equal(Tower.sharedTower.roofPos.y + 0.3f, hero.position.y, 1);
		Play.Run(Touches(500, 100, 1200));
		Assert.Equal(Tower.sharedTower.groundFloor.GetLowerWalkLimitWayPoint().transform.position, hero.position);
	}

	[Fact]
	public void TheFallenBaseLosesTheLevelWithoutAReviveAndAnIslandThatForbidsDamageLosesAtTheFirstHit()
	{
		Game game = Tutorial();
		game.theBase.Receive(Message.DAMAGE, null, new Damage { physicalDmg = 10 });
		Play.Run("frames 10");
		Assert.False(game.isGameOver);
		game.theBase.Receive(Message.DAMAGE, null, new Damage { physicalDmg = 190 });
		Play.Run("frames 10");
		Assert.True(game.isGameOver);
		Assert.Equal(EndSequence.State.LOSE_SEQUENCE_STARTING_DELAY, game.endSequence.state);
		Assert.False(Shown("ReviveMenu"));

		game = Island("Island_4", 3);
		game.theBase.Receive(Message.DAMAGE, null, new Damage { physicalDmg = 1 });
		Play.Run("frames 10");
		Assert.Equal(EndSequence.State.LOSE_SEQUENCE_STARTING_DELAY, game.endSequence.state);
	}

	[Fact]
	public void TheLevelIsWonWhenTheLastEnemiesDieBeforeTheLastWaveHasFinished()
	{
		Game game = Tutorial();
		Until(() => WaveManager.manager.totalSpawned == WaveManager.manager.totalEnemies);
		// what a floor's turret would do to them as they come
		foreach (Character enemy in game.enemies.ToArray())
			enemy.Receive(Message.DAMAGE, null, new Damage { physicalDmg = 100 });
		Assert.False(game.isGameOver);
		Until(() => game.isGameOver, 300);
		Assert.Equal(EndSequence.State.WIN_SEQUENCE_STARTING_DELAY, game.endSequence.state);
	}
}
