/*
 * Drives the level's HUD each frame from the game state: ore, the enemy count, the wave countdown,
 * and the power, build and upgrade buttons. It loads the map once the end sequence finishes. Start
 * hides the menus, sets up one build button per battle floor the player carries, and hooks the
 * clicks and three EventManager events. OnDestroy unhooks those events through
 * RemoveEventsFromLevel. The click handlers spend ore or gems, pass the act to the player, the
 * tower or the wave manager, and count it in the ForGA fields. The player's death opens the revive
 * menu and pauses the game until a gem revive, a watched video or a refusal closes it.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;
using TabTale.Publishing;

// the level's UI: ore, the power buttons, the build panel, the revive and pause menus, and the way back to the map
public class InGameUI : MonoBehaviour
{
	// the floors the player took into battle, built at the hero's floor, and the upgrade of the floor he stands on; all paid with ore
	public class BuildPanel : MonoBehaviour
	{
		/// <summary>
		/// Start hides the buttons past the player's battle floor count. Button i builds
		/// battleFloors[i].
		/// </summary>
		public List<ChangeableFloor> floorButtons = new List<ChangeableFloor>();
		public UIButton upgradeButton;
		public UILabel upgradePriceLabel;
		/// <summary>
		/// This holds the previous frame's result of Update's affordability check, so the build
		/// pointer is requested only when something becomes affordable.
		/// </summary>
		[HideInInspector] public bool isThereBuildableFloor;
	}

	public static InGameUI manager = null;

	public UILabel oreLabel;
	// the enemies come so far of the level's, and the wave coming with its countdown
	public UILabel enemiesLabel;
	public UILabel waveLabel;
	// during the countdown: the wave comes at once, for ore
	public UIButton nextWaveButton;
	public UIButton power1Button;
	public UIButton power2Button;
	public UIButton power3Button;
	public BuildPanel buildPanel;

	public GameObject reviveMenu;
	public UILabel reviveCostLabel;
	public UIButton reviveGemsButton;
	public UIButton reviveVideoButton;
	public UIButton reviveNoButton;
	/// <summary>
	/// This many gems are taken per revive. The gem button is enabled only when the player holds at
	/// least this many.
	/// </summary>
	public int reviveCost = 10;

	public GameObject pauseMenu;
	public UIButton pauseButton;
	public UIButton resumeButton;

	public UnlockItemPopup unlockPopup;
	public GameObject unlockPopupShownPosition;
	public GameObject rmConfirmPanel;

	[HideInInspector] public bool reviveMenuActive;
	[HideInInspector] public bool reviveExitAnimationFinished = true;
	[HideInInspector] public bool freeReviveVideoisStarted;

	/// <summary>
	/// These are per-level counts. ReportRevive sends the sum of both revive counts.
	/// </summary>
	[HideInInspector] public int timesRevivedForGA, timesRevivedFreeVideoForGA;
	[HideInInspector] public int timesUsedPower1ForGA, timesUsedPower2ForGA, timesUsedPower3ForGA;
	[HideInInspector] public string usedPower1KindForGA, usedPower2KindForGA, usedPower3KindForGA;
	[HideInInspector] public int timesUsedFloor1ForGA, timesUsedFloor2ForGA, timesUsedFloor3ForGA;
	[HideInInspector] public string usedFloor1KindForGA, usedFloor2KindForGA, usedFloor3KindForGA;
	[HideInInspector] public int timesUpgradedFloor1ForGA, timesUpgradedFloor2ForGA, timesUpgradedFloor3ForGA;
	[HideInInspector] public string upgradedFloor1KindForGA, upgradedFloor2KindForGA, upgradedFloor3KindForGA;
	[HideInInspector] public float colectedCoinsForGA, colectedGemsForGA;
	[HideInInspector] public int rewardedCoinsForGA, rewardedGemsForGA;

	/// <summary>
	/// Awake builds this in power order, so a button's index here is its index into the player's
	/// powers.
	/// </summary>
	UIButton[] powerButtons;
	/// <summary>
	/// This is the ore price of upgrading the floor above the hero's, recomputed every Update. -1
	/// means there is nothing to upgrade.
	/// </summary>
	int upgradePrice = -1;
	/// <summary>
	/// Set once the level has ended, so the save and the map load run only once.
	/// </summary>
	bool leaving = false;
	/// <summary>
	/// Seconds until the announced wave. It keeps falling below zero, which hides both the number
	/// and the next-wave button.
	/// </summary>
	float waveCountdown;
	string waveName = string.Empty;

	void Awake()
	{
		manager = this;
		// Awake runs before Start, so the array exists when Start subscribes the buttons.
		powerButtons = new UIButton[] { power1Button, power2Button, power3Button };
	}

	void Start()
	{
		reviveMenu.SetActive(false);
		pauseMenu.SetActive(false);

		List<BattleFloor> battleFloors = HQ.center.playerState.battleFloors;
		for (int i = 0; i < buildPanel.floorButtons.Count; i++)
		{
			ChangeableFloor button = buildPanel.floorButtons[i];
			button.gameObject.SetActive(i < battleFloors.Count);
			if (i >= battleFloors.Count)
				continue;
			button.kind = battleFloors[i].kind;
			// Every button is priced at level 1 of its floor kind, and that price goes into all of
			// its labels. Unlike Update's TryGetValue, this indexer needs a state for every
			// carried kind.
			button.price = HQ.center.mapState.floorItemStates[(int)button.kind].GetCostOre(1);
			foreach (UILabel label in button.GetComponentsInChildren<UILabel>())
				label.text = button.price.ToString();
			UIEventListener.Get(button.gameObject).onClick += BuildClicked;
		}
		foreach (UIButton button in powerButtons)
			UIEventListener.Get(button.gameObject).onClick += PowerClicked;
		UIEventListener.Get(buildPanel.upgradeButton.gameObject).onClick += UpgradeClicked;
		UIEventListener.Get(nextWaveButton.gameObject).onClick += NextWaveClicked;
		// The gem handler ignores the clicked object, which lets the public ReviveYesClicked take
		// no argument.
		UIEventListener.Get(reviveGemsButton.gameObject).onClick += delegate { ReviveYesClicked(); };
		UIEventListener.Get(reviveVideoButton.gameObject).onClick += ReviveVideoClicked;
		UIEventListener.Get(reviveNoButton.gameObject).onClick += ReviveNoClicked;
		UIEventListener.Get(pauseButton.gameObject).onClick += delegate { ShowPauseMenu(true); };
		UIEventListener.Get(resumeButton.gameObject).onClick += delegate { ShowPauseMenu(false); };

		// Only these three subscriptions are undone by RemoveEventsFromLevel. The button listeners
		// are not removed there.
		EventManager.manager.playerKilled += PlayerKilled;
		EventManager.manager.onBackButtonClick += PauseGameNotBackButtonPressed;
		EventManager.manager.waveCountdownStart += WaveCountdownStart;
	}

	void WaveCountdownStart(float time, string name)
	{
		waveCountdown = time;
		waveName = name;
	}

	void OnDestroy()
	{
		RemoveEventsFromLevel();
		manager = null;
	}

	void Update()
	{
		Game game = Game.manager;
		EndSequence.State end = game.endSequence.state;
		// Either finished end state leaves. The leaving flag keeps later frames from saving and
		// loading again.
		if (!leaving && (end == EndSequence.State.WIN_FINISHED || end == EndSequence.State.LOSE_FINISHED))
		{
			leaving = true;
			colectedCoinsForGA = HQ.center.coinsColletedInLevel;
			colectedGemsForGA = HQ.center.gemsCollectedInLevel;
			// the drops collected after the win
			HQ.center.SaveGame();
			LevelLoader.LoadMap();
		}

		// The buttons below work only while the game is neither paused nor over.
		bool playing = !game.isPaused && !game.isGameOver;
		oreLabel.text = game.Ore.ToString();
		// the enemies the waves have brought so far (the baron's imps are not the waves')
		int come = 0;
		// Only finished groups count, and each adds all its instances at once. For example,
		// finished groups of 5 and 3 out of 20 show "8/20".
		foreach (Wave wave in HQ.center.currentWaveSet.waves)
			foreach (WaveGroup group in wave.groups)
				if (group.finished)
					group.spawns.ForEach(spawn => come += spawn.numInstances);
		enemiesLabel.text = come + "/" + WaveManager.manager.totalEnemies;
		waveCountdown -= Game.deltaTime;
		// Name "3" with 4.6 s left shows "Wave 3 in 5", and at zero or below just "Wave 3". The
		// label stays empty until the first countdown event.
		waveLabel.text = waveName == string.Empty ? string.Empty : "Wave " + waveName + (waveCountdown > 0 ? " in " + Mathf.RoundToInt(waveCountdown) : string.Empty);
		nextWaveButton.gameObject.SetActive(playing && waveCountdown > 0);

		List<PowerSheet> powers = game.thePlayer.powers;
		for (int i = 0; i < powerButtons.Length; i++)
		{
			// Buttons past the power count are hidden. A shown button works only while playing,
			// with the player alive and its power's cooldown at or below zero.
			powerButtons[i].gameObject.SetActive(i < powers.Count);
			if (i < powers.Count)
				powerButtons[i].isEnabled = playing && !game.thePlayer.isDead && powers[i].cooldownLeft <= 0;
		}

		bool buildable = false;
		foreach (ChangeableFloor floor in buildPanel.floorButtons)
		{
			// Hidden buttons get enabled as well, but only active ones count toward buildable.
			bool affordable = playing && floor.price <= game.Ore;
			floor.GetComponent<UIButton>().isEnabled = affordable;
			buildable |= affordable && floor.gameObject.activeSelf;
		}
		// The pointer is requested only on the change from nothing affordable to something
		// affordable.
		if (buildable && !buildPanel.isThereBuildableFloor)
			EventManager.manager.ShowBuildFloorPointer();
		buildPanel.isThereBuildableFloor = buildable;

		upgradePrice = -1;
		// int.MaxValue is taken as no floor to upgrade. Otherwise the floor one index above is
		// upgraded, so a hero at 2 upgrades floors[3].
		int index = Tower.sharedTower.HeroFloor();
		if (index != int.MaxValue)
		{
			Floor floor = Tower.sharedTower.floors[index + 1];
			ShopItemState state;
			if (HQ.center.mapState.floorItemStates.TryGetValue((int)floor.kind, out state))
				upgradePrice = state.GetCostOre(floor.level + 1);
		}
		buildPanel.upgradeButton.isEnabled = playing && upgradePrice >= 0 && upgradePrice <= game.Ore;
		buildPanel.upgradePriceLabel.text = upgradePrice >= 0 ? upgradePrice.ToString() : string.Empty;
	}

	void PowerClicked(GameObject go)
	{
		// The button's index is the power's index, by the order set in Awake.
		int i = System.Array.IndexOf(powerButtons, go.GetComponent<UIButton>());
		PowerSheet.Kind kind = Game.manager.thePlayer.powers[i].kind;
		Game.manager.thePlayer.Receive(Message.USE_POWER, null, kind);
		if (i == 0) { timesUsedPower1ForGA++; usedPower1KindForGA = kind.ToString(); }
		else if (i == 1) { timesUsedPower2ForGA++; usedPower2KindForGA = kind.ToString(); }
		else { timesUsedPower3ForGA++; usedPower3KindForGA = kind.ToString(); }
	}

	void NextWaveClicked(GameObject go)
	{
		// Zeroing the countdown hides the number and this button on the next Update.
		waveCountdown = 0;
		WaveManager.manager.SpeedUpWaveOffsetForActiveWaves();
	}

	void BuildClicked(GameObject go)
	{
		ChangeableFloor button = go.GetComponent<ChangeableFloor>();
		// No check is made here, because Update enables the button only when the price is at most
		// the ore.
		Game.manager.Ore -= button.price;
		Tower.sharedTower.AddFloorAtHero(button.kind);
		int i = buildPanel.floorButtons.IndexOf(button);
		// Only the first three buttons are counted.
		if (i == 0) { timesUsedFloor1ForGA++; usedFloor1KindForGA = button.kind.ToString(); }
		else if (i == 1) { timesUsedFloor2ForGA++; usedFloor2KindForGA = button.kind.ToString(); }
		else if (i == 2) { timesUsedFloor3ForGA++; usedFloor3KindForGA = button.kind.ToString(); }
		Tower.sharedTower.CheckFloorButtonsToDisableBuildPointer();
	}

	void UpgradeClicked(GameObject go)
	{
		// The kind is read before upgrading. upgradePrice is the value from the last Update.
		Floor.Kind kind = Tower.sharedTower.floors[Tower.sharedTower.HeroFloor() + 1].kind;
		Game.manager.Ore -= upgradePrice;
		Tower.sharedTower.UpgradeFloorAtHero();
		// The upgrade is credited to the first active build button of the same kind. With no match
		// (-1), nothing is counted.
		int i = buildPanel.floorButtons.FindIndex(b => b.kind == kind && b.gameObject.activeSelf);
		if (i == 0) { timesUpgradedFloor1ForGA++; upgradedFloor1KindForGA = kind.ToString(); }
		else if (i == 1) { timesUpgradedFloor2ForGA++; upgradedFloor2KindForGA = kind.ToString(); }
		else if (i == 2) { timesUpgradedFloor3ForGA++; upgradedFloor3KindForGA = kind.ToString(); }
		Tower.sharedTower.CheckFloorButtonsToDisableBuildPointer();
	}

	void PlayerKilled()
	{
		// No revive is offered once the game is over.
		if (Game.manager.isGameOver)
			return;
		reviveMenuActive = true;
		reviveExitAnimationFinished = false;
		BackButtonMenager.reviveScreenIsOn = true;
		reviveCostLabel.text = reviveCost.ToString();
		// The gem button needs enough gems, and the video button needs a ready rewarded ad.
		reviveGemsButton.isEnabled = HQ.center.currency.gems >= reviveCost;
		reviveVideoButton.isEnabled = GameApplication.Instance.RewardedAds.IsReady;
		reviveMenu.SetActive(true);
		Game.manager.Pause(true);
	}

	// the revive paid with gems
	public void ReviveYesClicked()
	{
		HQ.center.currency.gems -= reviveCost;
		timesRevivedForGA++;
		ReportRevive(false, true);
		CloseReviveMenu();
		Game.manager.thePlayer.Receive(Message.REVIVE, null);
	}

	void ReviveVideoClicked(GameObject go)
	{
		freeReviveVideoisStarted = true;
		// The menu stays open while the video plays, and the result callback decides the outcome.
		GameApplication.Instance.RewardedAds.Show(ApplicationLocation.RewardedAds, OnReviveVideoResult, true);
	}

	void OnReviveVideoResult(IModalHandle handle, PopupResult result)
	{
		freeReviveVideoisStarted = false;
		// Only fully consumed content revives. Any other result leaves the menu open for another
		// choice.
		if (result.Result != PopupEndResult.ContentConsumed)
			return;
		timesRevivedFreeVideoForGA++;
		ReportRevive(true, false);
		CloseReviveMenu();
		Game.manager.thePlayer.Receive(Message.REVIVE, null);
	}

	void ReviveNoClicked(GameObject go)
	{
		ReportRevive(false, false);
		CloseReviveMenu();
		// The failure delegate is invoked after the menu closes and the game is unpaused.
		EventManager.manager.heroReviveFailDelegate();
	}

	void ReportRevive(bool videoUsed, bool lifeUsed)
	{
		// This reports the two buttons' enabled states, which choice was used, and the total
		// revives in this level.
		HQ.center.AnalticsRevive(HQ.center.islandNumberOnTheBanner, reviveVideoButton.isEnabled, reviveGemsButton.isEnabled, videoUsed, lifeUsed, false, timesRevivedForGA + timesRevivedFreeVideoForGA);
	}

	public void CloseReviveMenu()
	{
		reviveMenu.SetActive(false);
		reviveMenuActive = false;
		reviveExitAnimationFinished = true;
		BackButtonMenager.reviveScreenIsOn = false;
		Game.manager.Pause(false);
	}

	void ShowPauseMenu(bool pause)
	{
		pauseMenu.SetActive(pause);
		Game.manager.Pause(pause);
	}

	// the back button in a level: pause, or go on when paused
	public void PauseGameNotBackButtonPressed()
	{
		// Ignored while the revive menu is up or the game is over. Otherwise it toggles the pause
		// menu.
		if (!reviveMenuActive && !Game.manager.isGameOver)
			ShowPauseMenu(!pauseMenu.activeSelf);
	}

	public void PauseIfGameNotInFokus(bool pause)
	{
		// This sets the pause directly, without the revive-menu check.
		ShowPauseMenu(pause);
	}

	public void RemoveAllProjectilesAfterWinOrLose()
	{
		// Iterating a copy keeps the loop valid even if Dispose removes entries from
		// existingProjectiles.
		foreach (Projectile projectile in ProjectileFactory.factory.existingProjectiles.ToArray())
			ProjectileFactory.factory.Dispose(projectile);
	}

	public void RemoveEventsFromLevel()
	{
		EventManager.manager.playerKilled -= PlayerKilled;
		EventManager.manager.onBackButtonClick -= PauseGameNotBackButtonPressed;
		EventManager.manager.waveCountdownStart -= WaveCountdownStart;
	}
}
