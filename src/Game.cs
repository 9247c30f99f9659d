/*
 * Start reads the current island's mode, tower and starting ore, builds the tower and the hero,
 * then enables the waves. Update publishes the frame time, which is 0 while paused, and raises a
 * loss when the base falls. Win and Lose arrive as EventManager events, and isGameOver lets each
 * run at most once. Floor combo changes are collected and then announced together by
 * FinishAddingRemovingFloorCombos.
 */
using UnityEngine;
using System.Collections.Generic;

// the level: starts the battle in order, keeps its actors, its ore and the floor combos, and ends it in a win or a loss
public class Game : MonoBehaviour
{
	public enum Mode
	{
		NORMAL,
		LOCKED_FLOORS_AND_POWERS,
		SURVIVE_WITH_GIVEN_TOWER,
		SURVIVE_WITH_PRE_CHOSEN_FLOORS,
		NO_DAMAGE_TO_BASE,
		TIMED_VICTORY
	}

	public enum ResourceOrigin
	{
		DROP,
		START_WAVE_REWARD,
		LEVEL_REWARD
	}

	public static Game manager = null;

	// the frame's time for the battle: 0 while the game is paused
	public static float deltaTime = 0;

	public EndSequence endSequence;

	// below 0 counts from the top: -1 is the roof
	public int startingFloor = -1;
	public int startingWaypoint = 0;

	[HideInInspector] public HumanPlayer thePlayer;
	[HideInInspector] public Base theBase;
	[HideInInspector] public List<Character> enemies = new List<Character>();
	[HideInInspector] public List<Character> playerAndAllies = new List<Character>();
	[HideInInspector] public List<Agent> otherAgents = new List<Agent>();
	[HideInInspector] public List<FloorComboDescription> activeFloorCombos = new List<FloorComboDescription>();
	[HideInInspector] public int Ore;
	[HideInInspector] public bool isPaused;
	[HideInInspector] public bool isGameOver;
	Mode mode;

	TowerDefinition startingTower;
	List<FloorComboDescription> addedCombos = new List<FloorComboDescription>();
	List<FloorComboDescription> removedCombos = new List<FloorComboDescription>();

	void Awake()
	{
		manager = this;
		deltaTime = 0;
		// EventManager outlives the scene, so OnDestroy must remove these same handlers, or a
		// later event would reach this destroyed Game.
		EventManager.manager.allWavesKilled += Win;
		EventManager.manager.heroReviveFailDelegate += Lose;
		EventManager.manager.levelEnderReached += Lose;
	}

	void Start()
	{
		IslandState island = HQ.center.currentIsland;
		mode = island.myDefinition.gameMode;
		startingTower = island.myTower.Clone();
		Ore = HQ.center.playerState.startGameOre;
		HQ.SetupLevelAudioVolumeLevels();
		HQ.center.activateEquippedItemsForBattle();

		// The order matters: the tower exists before the hero appears, StartUp needs thePlayer to
		// be set by the instantiated prefab, and the waves are enabled only after that.
		Tower.sharedTower.Init();
		// the hero's own Init makes him thePlayer
		Instantiate(Resources.Load("Prefabs/" + HQ.center.playerState.selectedHero));
		thePlayer.StartUp();
		WaveManager.manager.enabled = true;

		HQ.center.gameAnalyticsEvents.levelLengthTimerStart();
	}

	void Update()
	{
		deltaTime = isPaused ? 0f : Time.deltaTime;
		if (isGameOver)
			return;
		// In NO_DAMAGE_TO_BASE mode any health below baseHealth counts as a loss, e.g. 99 of 100.
		// Raising levelEnderReached calls Lose through the handler added in Awake.
		if (theBase.isDead || (mode == Mode.NO_DAMAGE_TO_BASE && theBase.traits.health < theBase.traits.baseHealth))
			EventManager.manager.levelEnderReached();
	}

	void OnDestroy()
	{
		EventManager.manager.allWavesKilled -= Win;
		EventManager.manager.heroReviveFailDelegate -= Lose;
		EventManager.manager.levelEnderReached -= Lose;
		manager = null;
		deltaTime = 0;
	}

	public void Pause(bool pause)
	{
		// Setting deltaTime here lets code later in the same frame see 0, rather than waiting for
		// the next Update.
		isPaused = pause;
		if (pause)
			deltaTime = 0;
	}

	public int AddOre(int amount, ResourceOrigin origin)
	{
		Ore += amount;
		return amount;
	}

	public TowerDefinition getStartingTower()
	{
		return startingTower;
	}

	public void AddFloorCombo(FloorComboDescription combo)
	{
		combo.isActive = true;
		activeFloorCombos.Add(combo);
		addedCombos.Add(combo);
	}

	public void RemoveFloorCombo(FloorComboDescription combo)
	{
		combo.isActive = false;
		activeFloorCombos.Remove(combo);
		removedCombos.Add(combo);
	}

	/// <summary>
	/// Removals are announced before additions. Both lists are reused and cleared right afterwards,
	/// so a listener must copy any list it wants to keep.
	/// </summary>
	public void FinishAddingRemovingFloorCombos()
	{
		if (removedCombos.Count > 0)
			EventManager.manager.floorCombosRemovedEvent(removedCombos);
		if (addedCombos.Count > 0)
			EventManager.manager.floorCombosAddedEvent(addedCombos);
		removedCombos.Clear();
		addedCombos.Clear();
	}

	void Win()
	{
		if (isGameOver)
			return;
		isGameOver = true;
		thePlayer.Receive(Message.VICTORY, null);

		HQ hq = HQ.center;
		bool tutorial = hq.mapState.tutorialNotFinished();
		Rewards rewards = hq.getRewardsForCurrentIsland();
		// A replay scales gold by the sheet's percentage and gives no gems, and the gold bonus is
		// then added on top. For example, 200 gold at 50% is 100, and a goldIncrease of 20 makes
		// it 120, while the end screen still gets 100.
		if (hq.getNumPreviousVictoriesOnCurrentIsland() > 0)
		{
			rewards.goldGain = (int)(rewards.goldGain * Sheets.gameSheet.percentOfRewardOnReplay / 100.0f);
			rewards.gemsGain = 0;
		}
		int gold = rewards.goldGain;
		bool coinsDoubled = hq.playerState.goldIncrease > 0;
		rewards.goldGain += (int)(gold * (hq.playerState.goldIncrease / 100.0f));

		hq.spendEquippedItems();
		// The tutorial items are looked up before the victory is recorded. Only when there are
		// none is the next unlock asked for, and that happens after the victory is recorded.
		UnlockedItemData unlocked = tutorial ? hq.unlockBeginningTutorialItems() : null;
		hq.setGameStateAfterVictory(true);
		if (unlocked == null)
			unlocked = hq.getNextUnlockedItem();

		// the end screen counts up from the coins and gems the player had before the reward
		endSequence.Win(gold, rewards.gemsGain, unlocked, coinsDoubled);
		hq.applyRewards(rewards);
		hq.SaveGame();
	}

	void Lose()
	{
		if (isGameOver)
			return;
		isGameOver = true;
		HQ.center.spendEquippedItems();
		// the tutorial island has no map location until the map is first shown
		if (!HQ.center.mapState.tutorialNotFinished())
			HQ.center.setGameStateAfterDefeat();
		endSequence.Lose();
	}
}
