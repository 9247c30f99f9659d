/*
 * In the tutorial level only, Start runs as a coroutine that waits frame by frame for the hero to
 * move, kill an enemy, build a floor and use a power. After each step it sets the matching
 * EventValueForGA field to 1. Update shows the help bubble once the tower loses health after Start
 * has enabled checkTowerHealth. In every level, it shows the hurt tip when the hero drops below
 * hurtHealthPart of his base health; in the tutorial that tip pauses the game until
 * tutorailDeathwishTapisDetected is true. Kills arrive through the enemyKilled event, which Awake
 * subscribes to and OnDestroy removes.
 */
using UnityEngine;
using System.Collections;

// the tutorial level's steps told by the princess and the tower, and the tip for a badly hurt hero in any level
public class TutorialControl : MonoBehaviour
{
	/// <summary>
	/// Points at the live instance from Awake until OnDestroy.
	/// </summary>
	public static TutorialControl shared = null;

	// the tutorial stops the game and waits for the hero to run back up
	public static bool deathwishTapToBackStarted;
	public static bool tutorailDeathwishTapisDetected;

	public UISprite princessNormalPicture;
	public UISprite princessDistressedPicture;
	public float hurtHealthPart = 0.3f;

	// the tower's health when the princess last stopped asking for help
	[HideInInspector] public float currentHealth;
	[HideInInspector] public bool checkTowerHealth;

	[HideInInspector] public int lvl1Tut1EventValueForGA, lvl1Tut2EventValueForGA, lvl1Tut3EventValueForGA, lvl1Tut4EventValueForGA, lvl1Tut5EventValueForGA, lvl1Tut6EventValueForGA, lvl1Tut7EventValueForGA;
	[HideInInspector] public int lvl2Tut1EventValueForGA, lvl3Tut1EventValueForGA, lvl3Tut2EventValueForGA, lvl6Tut1EventValueForGA, lvl6Tut2EventValueForGA, lvl6Tut3EventValueForGA, lvl17Tut1EventValueForGA;
	[HideInInspector] public int tutYouAreHurtEventValueForGA;
	public string lvl1Tut1EventNameForGA = "move", lvl1Tut2EventNameForGA = "attack", lvl1Tut3EventNameForGA = "build_floor", lvl1Tut4EventNameForGA = "use_power";
	public string lvl1Tut5EventNameForGA = "run_back", lvl1Tut6EventNameForGA = "tower_help", lvl1Tut7EventNameForGA = "victory";
	public string lvl2Tut1EventNameForGA, lvl3Tut1EventNameForGA, lvl3Tut2EventNameForGA, lvl6Tut1EventNameForGA, lvl6Tut2EventNameForGA, lvl6Tut3EventNameForGA, lvl17Tut1EventNameForGA;
	public string tutYouAreHurtEventNameForGA = "you_are_hurt";

	bool tutorialLevel;
	int kills;

	void Awake()
	{
		shared = this;
		// Statics outlive the object, so Awake resets both flags each time this component is
		// created.
		deathwishTapToBackStarted = false;
		tutorailDeathwishTapisDetected = false;
		// Read once here, so it stays fixed for the component's life.
		tutorialLevel = HQ.center.playerState.PlayerIsInTutorialLevel;
		EventManager.manager.enemyKilled += EnemyKilled;
		EventManager.manager.allWavesKilled += AllWavesKilled;
	}

	void OnDestroy()
	{
		EventManager.manager.enemyKilled -= EnemyKilled;
		EventManager.manager.allWavesKilled -= AllWavesKilled;
		shared = null;
	}

	IEnumerator Start()
	{
		// the level starts in this frame
		yield return null;
		if (!tutorialLevel)
			yield break;

		// This baseline is what Update compares the tower's health with, and the first drop below
		// it triggers the help bubble.
		currentHealth = Game.manager.theBase.traits.health;
		checkTowerHealth = true;
		HumanPlayer hero = Game.manager.thePlayer;
		float startY = hero.mytransform.position.y;
		PrincessBubble.Show("Tap the left side of the screen to climb up and the right side to go down!");
		// Waits until the hero is at least one unit above or below his starting height.
		while (Mathf.Abs(hero.mytransform.position.y - startY) < 1f)
			yield return null;
		lvl1Tut1EventValueForGA = 1;

		// Reset so that only kills made after this prompt end the step.
		kills = 0;
		PrincessBubble.Show("Stand next to an enemy and you will hit it!");
		while (kills == 0)
			yield return null;
		lvl1Tut2EventValueForGA = 1;
		PrincessBubble.Hide();

		while (!InGameUI.manager.buildPanel.isThereBuildableFloor)
			yield return null;
		TowerBubble.Show("You have enough ore: build a floor!");
		// The step ends once the floor count differs from the tower's initial count.
		while (Tower.sharedTower.floors.Count == Tower.sharedTower.numberOfInitialFloors)
			yield return null;
		lvl1Tut3EventValueForGA = 1;
		TowerBubble.Hide();

		// A hero without powers ends the coroutine here, leaving lvl1Tut4EventValueForGA at 0.
		if (hero.powers.Count == 0)
			yield break;
		PrincessBubble.Show("Tap the power button to use your power!");
		// A power counts as used once its cooldown is running.
		while (!hero.powers.Exists(power => power.cooldownLeft > 0))
			yield return null;
		lvl1Tut4EventValueForGA = 1;
		PrincessBubble.Hide();
	}

	void Update()
	{
		HumanPlayer hero = Game.manager.thePlayer;
		// checkTowerHealth is cleared on the first drop, so the help bubble shows only once.
		if (checkTowerHealth && Game.manager.theBase.traits.health < currentHealth)
		{
			checkTowerHealth = false;
			lvl1Tut6EventValueForGA = 1;
			PrincessBubble.Show("Help! They are breaking into the tower!", PrincessBubble.ShowingState.HELP, false, 3f);
		}

		// The hurt event value doubles as a once-only flag that stays 1 after the first tip.
		// Example: baseHealth 100 with hurtHealthPart 0.3 triggers below 30 health, unless the
		// hero is dead or the game is over.
		if (tutYouAreHurtEventValueForGA == 0 && !hero.isDead && !Game.manager.isGameOver && hero.traits.health < hero.traits.baseHealth * hurtHealthPart)
		{
			tutYouAreHurtEventValueForGA = 1;
			if (tutorialLevel)
			{
				// In the tutorial the game stays paused until the tap flag checked below turns
				// true; in other levels only a three-second tip shows.
				Game.manager.Pause(true);
				deathwishTapToBackStarted = true;
				PrincessBubble.Show("You are badly hurt! Tap the left side to run up and heal!", PrincessBubble.ShowingState.DISTRESSED);
			}
			else
				TowerBubble.Show("Keep away from the enemies for a while to heal!", false, 3f);
		}

		// Both statics must be true, the pause started here and a tap detected, before the game
		// resumes and the bubble hides.
		if (deathwishTapToBackStarted && tutorailDeathwishTapisDetected)
		{
			deathwishTapToBackStarted = false;
			lvl1Tut5EventValueForGA = 1;
			Game.manager.Pause(false);
			PrincessBubble.Hide();
		}
	}

	void EnemyKilled(Agent agent, Vector3 position)
	{
		kills++;
	}

	void AllWavesKilled()
	{
		// Outside the tutorial, clearing all waves does nothing here.
		if (!tutorialLevel)
			return;
		lvl1Tut7EventValueForGA = 1;
		PrincessBubble.Show("You did it! The tower is safe!");
	}
}
