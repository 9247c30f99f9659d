/*
 * Builds GameAnalytics design-event names from colon-separated parts and sends them, some with a
 * numeric value. The parts are a fixed world id, a zero-padded level number read from HQ.center,
 * and hero, outcome or item ids. Each instance keeps two pieces of state: an attempt counter,
 * raised by incLevelAttempts and reported by sendLevelAttemptsPerSession, and a start time, set by
 * levelLengthTimerStart and read by levelLengthSend, so the start must come first.
 */
using UnityEngine;

public class GameAnalyticsEvents
{
	private float rememberedTime;
	private float playingTime;
	private int numLevelAttemptsPerSession;

	public GameAnalyticsEvents()
	{
		playingTime = 0;

	}

	public string getWorldID()
	{
		return "world_001";
	}

	public string formatedLevelID()
	{
		// The "000" format pads to at least three digits, so island 7 gives "level_007" and island
		// 1234 gives "level_1234".
		return "level_" + HQ.center.islandNumberOnTheBanner.ToString("000");
	}

	public void incLevelAttempts()
	{
		numLevelAttemptsPerSession++;
	}

	public void sendLevelAttemptsPerSession()
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("session_levels", numLevelAttemptsPerSession);
	}


	public void levelHero()
	{

		// This is the remaining health as a percentage: health 30 of base 120 gives 25.
		// Multiplying by 100f first makes the division float.
		float eventValue = 100f * Game.manager.thePlayer.traits.health / Game.manager.thePlayer.traits.baseHealth;
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("level_hero:" + getWorldID() + ":" + formatedLevelID() + ":" + HQ.center.playerState.selectedHero, eventValue);
	}


	public void levelCompleted()
	{
		levelEnd("completed");

	}

	public void levelFailed()
	{
		levelEnd("failed");
	}

	public void levelRestarted()
	{
		levelEnd("restarted");
	}

	public void levelAbandoned()
	{
		levelEnd("abandoned");
	}

	/// <summary>
	/// All four outcomes share this event shape and always send a value of 0.
	/// </summary>
	private void levelEnd(string outcome)
	{
		float eventValue = 0;

		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(
			"level_end:" + getWorldID() + ":" + formatedLevelID() + ":" + outcome, 
			eventValue);
	}

	public void levelLengthTimerStart()
	{
		rememberedTime = Time.time;
	}

	public void levelLengthTimerPause()
	{

	}

	public void levelLengthTimerUnpause()
	{

	}

	public void levelLengthSend()
	{
		// The result is seconds of Unity time. If the timer was never started, rememberedTime is
		// still 0, so this reports the time since startup.
		playingTime = Time.time - rememberedTime;
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("levelLength:" + getWorldID() + ":" + formatedLevelID(), playingTime);
	}

	public void upgradesTabStore()
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("upgrades_tab");
	}

	public void buyHero(string heroID, string origin)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("buy_hero:" + heroID + ":" + origin);
	}

	public void buyHeroHeroesCompleted(string heroID, string origin)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("buy_hero_completed:" + heroID + ":" + origin);
	}

	public void levelPowersChosen()
	{
		// One event is sent per selected power, and none if the list is empty.
		foreach (BattlePower p in HQ.center.playerState.battlePowers) {

			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("level_powers_chosen:" + getWorldID() + ":" + formatedLevelID() + ":" + p.kind.ToString());
		}
	}
	public void levelFloorsChosen()
	{
		foreach (BattleFloor f in HQ.center.playerState.battleFloors) {

			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("level_floors_chosen:" + getWorldID() + ":" + formatedLevelID() + ":" + f.kind.ToString());
		}
	}



	public void floorsUpgradeLevel(string floorID, int level)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("floor_level:" + floorID, level);
	}

	public void powersUpgradeLevel(string powerID, int level)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("powers_level:" + powerID, level);
	}

	public void heroStatUpgradeLevel(string heroID, string statID, int level)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("hero_skill_level:" + heroID + ":" + statID, level);
	}

	public void tutorialShopStep1()
	{
		// Both tutorial steps use the same event name and are told apart only by the value 1 or 2.
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("tutorial_shop", 1);
	}

	public void tutorialShopStep2()
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("tutorial_shop", 2);
	}

}
