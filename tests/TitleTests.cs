/*
 * Covers the title screen from a fresh start: the loading tips, when a touch starts a game, the
 * tutorial level for a new game and the map for a saved one, the social login buttons, and
 * progress kept across a save. Tests drive it with Play and check both the printed labels and the
 * game's state objects.
 */
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

public class TitleTests
{
	static string Title() { return Program.Find("Camera/tapToPlay").GetComponent<TextMesh>().text; }

	[Fact]
	public void NewGamePlaysTheTutorialLevelWithItsFloorAndPower()
	{
		Play.Start();
		// The predicate runs two more frames for each tip it tries, so the loading screen is
		// checked over successive frames until one shown tip matches.
		Assert.Contains(Tables.tips, tip => Play.Run("frames 2").Contains("Camera/loadingTip: " + tip));
		// the back key on the title is not the level's
		Assert.Contains("Camera/tapToPlay: Tap to play", Play.Run("frames 300", "key Escape"));
		// A new game's touch loads the tutorial level unpaused at normal speed, with one floor and
		// one power at level 1, the player's base as island and wave set, and no baron.
		Play.Run("touch 320 700", "frames 30");
		HQ hq = HQ.center;
		Assert.Equal("level", Application.loadedLevelName);
		Assert.False(Game.manager.isPaused);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal("SACK_TRAP:1", string.Join(",", hq.playerState.battleFloors.Select(f => f.kind + ":" + f.level)));
		Assert.Equal("SLIDE:1", string.Join(",", hq.playerState.battlePowers.Select(p => p.kind + ":" + p.level)));
		Assert.Same(hq.mapState.islands["playerBase"], hq.currentIsland);
		Assert.Equal("playerBase", hq.currentWaveSet.name);
		Assert.Equal(Strategist.ID.UNDEFINED, hq.baronID);
	}

	[Fact]
	public void ASavedGameGoesToTheMap()
	{
		string save = Play.ToTitle();
		// the tutorial level plays itself out to its victory, which saves the game
		Play.Run("touch 320 700", "frames 30");
		// The wait for the tutorial's victory is bounded at 400 steps of 10 frames.
		for (int i = 0; i < 400 && !Game.manager.isGameOver; i++)
			Play.Run("frames 10");
		// Reopening the same folder, now holding a save, sends the title touch to the map and
		// removes the title text.
		Play.ToTitle(save);
		Assert.Contains("Camera/tapToPlay: Tap to play", Play.Run());
		Play.Run("touch 320 700", "frames 30");
		Assert.Equal("map", Application.loadedLevelName);
		Assert.Null(Program.Find("Camera/tapToPlay"));
		Assert.Equal(1, Time.timeScale);
	}

	// The login fails; a second Facebook login has no sync to wait for: the focus given back after its dialog frees the title 3 s later.
	[Fact]
	public void FacebookAndGooglePlayButtonsSayConnectingThenTapToPlay()
	{
		Play.ToTitle();
		// Touches at 150,227 hit the Facebook button and at 490,227 the Google Play one, which is
		// gone after its touch while the Facebook button stays.
		Assert.Contains("Camera/tapToPlay: Tap to play", Play.Run("touch 150 227", "frames 1"));
		Assert.Contains("Camera/tapToPlay: Connecting...", Play.Run("touch 150 227", "frames 1", "touch 320 700", "frames 80"));
		Assert.Contains("Camera/tapToPlay: Tap to play", Play.Run("frames 10"));
		Assert.Contains("Camera/tapToPlay: Tap to play", Play.Run("touch 490 227", "frames 1"));
		Assert.Null(Program.Find("Camera/gpButton"));
		Assert.NotNull(Program.Find("Camera/fbButton"));
		Play.Run("touch 320 700", "frames 30");
		Assert.Null(Program.Find("Camera/tapToPlay"));
	}

	[Fact]
	public void ProgressIsKeptFromOneRunToTheNext()
	{
		string save = Play.ToTitle();
		HQ hq = HQ.center;
		hq.currency.gold = 1234;
		hq.currency.gems = 56;
		hq.mapState.GetState("Island_2");
		HQ.strategy.takeOverIsland(HQ.strategy.worldState, "Island_2", Strategist.ID.PLAYER);
		hq.mapState.floorItemStates.Values.First().LevelUp();
		hq.mapState.powerItemStates.Values.Last().LevelUp();
		hq.mapState.heroStatsStates.Values.First().statStates.Values.First().LevelUp();
		hq.mapState.heroes["Hero3"].purchased = true;
		hq.mapState.specialItemStates.Values.First().amount = 2;
		hq.tutorialState.shopUpgradeTutorialDone = true;
		// Levels is taken before saving, so the check after reloading covers every floor, power,
		// armoury and hero stat level, not only the two raised here.
		string levels = Levels(hq);
		hq.SaveGame();

		Play.ToTitle(save);
		hq = HQ.center;
		Assert.Equal(1234, hq.currency.gold);
		Assert.Equal(56, hq.currency.gems);
		Assert.Equal(Strategist.ID.PLAYER, hq.mapState.islands["Island_2"].owner);
		Assert.Equal(levels, Levels(hq));
		Assert.True(hq.mapState.heroes["Hero3"].purchased);
		Assert.Equal(2, hq.mapState.specialItemStates.Values.First().amount);
		Assert.True(hq.tutorialState.shopUpgradeTutorialDone);
		// A flag that was never set must load back as false.
		Assert.False(hq.tutorialState.shopOpenTutorialStarted);
	}

	[Fact]
	public void TouchesBeforeTheLoadEndsOrUnderTheSessionPopupStayOnTheTitle()
	{
		Play.Start();
		// Three frames in, the load has not ended: the title text is not printed yet and the touch
		// must be ignored.
		Assert.DoesNotContain("tapToPlay", Play.Run("frames 3", "touch 320 700", "frames 1"));
		Play.Run("frames 300");
		// While the session start popup is up, touches stay on the title; dispatching false closes
		// it, and the next touch leaves the title.
		HQ.center.publishingEventHandler.sessionStartPopupSignal.Dispatch(true);
		Assert.Contains("Camera/tapToPlay: Tap to play", Play.Run("touch 320 700", "frames 30"));
		HQ.center.publishingEventHandler.sessionStartPopupSignal.Dispatch(false);
		Play.Run("touch 320 700", "frames 30");
		Assert.Null(Program.Find("Camera/tapToPlay"));
	}

	/// <summary>
	/// Joins every floor, power, armoury and hero stat as name:level in dictionary order, so two
	/// loads compare equal only if every level and the order match.
	/// </summary>
	static string Levels(HQ hq)
	{
		MapStateModel m = hq.mapState;
		return string.Join(",", m.floorItemStates.Values.Concat(m.powerItemStates.Values).Concat(m.armoryItemStates.Values)
			.Concat(m.heroStatsStates.Values.SelectMany(h => h.statStates.Values)).Select(s => s.definition.name + ":" + s.currentLevel));
	}
}
