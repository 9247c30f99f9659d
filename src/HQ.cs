/*
 * HQ is one persistent game object that stays alive across scene loads and ties the campaign map
 * to the battles. It holds the injected state models and prepares each battle: which island is
 * played, the difficulty, the wave set, any baron in the fight, and the floors, powers and hero
 * stats the player takes in. After the battle it writes the result back into the world state,
 * saves, and sends analytics both to an HTTP endpoint and to GameAnalytics. Between battles it
 * keeps the shop alert list, the list of upgrading items, the drop boosts, the attack-refill
 * timer, the audio and quality settings. The usual order is center, Initialize, prepareForAttack,
 * pourBattlePrepSelectionIntoBattle, then setGameStateAfterVictory or setGameStateAfterDefeat.
 * Those calls share currentIsland, baronID, currentWaveSet and difficultyParam.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System.Threading;
using TabTale;
using System.Xml.Serialization;
using System.Data;
using System;
using GameAnalyticsSDK;


public class HQ : Atom
{
	/// <summary>
	/// Upper bound of the baron power level that AddBaronToWaveSet scales by difficultyParam. A
	/// difficulty of 0 gives level 1 and a difficulty of 1 gives this value.
	/// </summary>
	private const int MAX_BARON_POWER_LEVEL = 10;
	/// <summary>
	/// Upper bound of the baron weapon level, scaled the same way as the power level.
	/// </summary>
	private const int MAX_BARON_WEAPON_LEVEL = 15;
	
	/// <summary>
	/// Set only by the center getter, which builds the game object on first access.
	/// </summary>
	private static HQ _instance;
    /// <summary>
    /// Cached by GetQualityLevel. While it still equals NONE, detection runs again on every call.
    /// </summary>
    private static QualityLevel qualityLevel;

	[Inject] public CurrencyStateModel currency { get; set; }
	[Inject] public PlayerStateModel playerState { get; set; }
	[Inject] public TutorialStateModel tutorialState { get; set; }
	[Inject] public MapStateModel mapState { get; set; }
	[Inject] public AchievementsTrackerModel achievementsTrackerModel { get; set; }
	
	[Inject] public SocialSyncCompletedSignal socialSyncCompletedSignal { get; set; }
	[Inject] public SocialServiceAuthenticateSignal authenticateSignal { get; set; }
	[Inject] public LeaderboardConfigModel leaderboardConfigModel { get; set; }
	[Inject] public AchievementsConfigModel achievementsConfigModel { get; set; }
	
	[Inject] public ModelSyncService modelSync { get; set; }
	[Inject] public ISocialNetworkService socialNetwork { get; set; }
	[Inject] public ISocialService socialService { get; set; }
	
	[Inject] public PublishingEventsHandler publishingEventHandler { get; set; }

	[Inject] public IRateUsService rateUsService { get; set;}
	[Inject] public RateUsStateModel rateUsModel { get; set;}
	[Inject] public GeneralParameterConfigModel generalParametersConfigModel { get; set;}

	[Inject] public RewardStateModel rewardStateModel { get; set; }
	[Inject] public RewardConfigModel rewardConfigModel { get; set; }
	[Inject] public RewardItemConfigModel rewardItemConfigModel { get; set; }
	[Inject] public ServerTime serverTime { get; set; }
	[Inject] public RewardClaimedSignal rewardClaimedSignal { get; set; }
	
	/// <summary>
	/// Component on the HQ game object. It is added in center and replaced by a new one in Reset.
	/// </summary>
	public static Strategy strategy;
	public UIManager uiManager;

	public string tappedIslandName = string.Empty;

	public float coinsOnLevelStart;
	public float coinsColletedInLevel;
	public float gemsCollectedInLevel;
		
	/// <summary>
	/// The island being played or prepared. Set by prepareForAttack, saveCurrentMapState and
	/// SetTest; most post-battle methods read it without a null check.
	/// </summary>
	private IslandState _currentIsland = null;
	
	public MapIsland.IslandType islandType;

	/// <summary>
	/// UNDEFINED means no baron takes part in the current battle. Any other value is also used as
	/// an index into worldState.baronStates.
	/// </summary>
	public Strategist.ID baronID;
	
	public WaveSet currentWaveSet;
	/// <summary>
	/// Treated as a 0..1 fraction when baron levels and reward weights are derived from it.
	/// </summary>
	public float difficultyParam;

	public int currentBaronPowerLevel;
	public int currentBaronWeaponLevel;

	/// <summary>
	/// Snapshot of the player's tower, taken when an owned island is replayed, so that
	/// setGameStateAfterDefeat can put the old tower back.
	/// </summary>
	public TowerDefinition previousTowerForReplay;
	public bool replayingIsland;

	/// <summary>
	/// One list per Boost.Kind of boosts active in the current battle. It is filled by
	/// activateEquippedItemsForBattle and read by AddGold and AddGems.
	/// </summary>
	private Dictionary<Boost.Kind, List<Boost>> _boosts;
	public Armory.Kind equippedWeaponKind;
	public int equippedWeaponLevel;
	public Armory.Kind equippedArmorKind;
	public int equippedArmorLevel;
	
	public int heroMaxHealth;
	public int heroDmg;
	public int heroMagicDmg;
	public int heroArmor;
	public int heroMagicArmor;

	/// <summary>
	/// Open alerts. checkAlerts and getNextNewAlert search this list; Initialize and
	/// turnOffAlertsRaisedBeforeOpeningOfTheShop empty it.
	/// </summary>
	public List<Alert> alerts = new List<Alert>();
	/// <summary>
	/// Items whose upgrading flag was set when Initialize ran. Update ticks them while no battle is
	/// running.
	/// </summary>
	public List<ShopItemState> upgradingItems = new List<ShopItemState>();
	public bool showBSTutorialArrow = true;
	
	private Rewards rewards = new Rewards();

	public bool loadingMapStarted = false;
	public bool loadingMapFinished = false;
	
	/// <summary>
	/// Copy of Time.deltaTime, refreshed in every Update of this object.
	/// </summary>
	public static float deltaTime = 0;
	
	public static string loadWhat = string.Empty;
	/// <summary>
	/// Seconds the supplies spent defending, computed lazily from suppliesTimeStamp by the
	/// suppliesTimeWhileDefending getter.
	/// </summary>
	private float _suppliesTimeWhileDefending = 0f;
	private float suppliesTimeStamp = 0f;

	public UISprite templateTowerAnimationSprite;

	public float towerToAnimationXRatio = 0;
	public float towerToAnimationYRatio = 0;

	public bool playerRequestedReplay;
	public bool mapTutorialFinished;

	/// <summary>
	/// Level number shown to the player. It is reported as max progress, as the leaderboard score
	/// and in every analytics event.
	/// </summary>
	public int islandNumberOnTheBanner = 0;

	/// <summary>
	/// Counts written by prepareItemDefListsAndCountEnabledItems through the out parameters of the
	/// fill methods.
	/// </summary>
	public int numFloorsEnabled = 0;
	public int numPowersEnabled = 0;
	public int numDragonsEnabled = 0;

	public BattleScreenItemListData powersData = new BattleScreenItemListData();
	public BattleScreenItemListData floorsData = new BattleScreenItemListData();
	
	public bool gameFrameworkInitialized = false;

	public GameAnalyticsEvents gameAnalyticsEvents;

	/// <summary>
	/// Saves each of the five models and only then asks modelSync to sync, so the sync is requested
	/// after every local save has run.
	/// </summary>
	public void SaveGame()
	{
		currency.SaveData();
		playerState.SaveData();
		tutorialState.SaveData();
		mapState.SaveData();
		achievementsTrackerModel.SaveData();
		modelSync.SyncData();
	}
	
	/// <summary>
	/// Reads through center, so touching it can create the singleton. The dictionary is null until
	/// InitializeBoosts has run once.
	/// </summary>
	public static Dictionary<Boost.Kind, List<Boost>> boosts {
        get { return center._boosts; }
	}
	public UnlockedItemData justUnlockedItemData;

	public int satisfactionPointsThreshold = 0;
	public int coolDown = 0;
	/// <summary>
	/// Runs after injection has set the properties. Both values default to 0 when the general
	/// parameters do not define them.
	/// </summary>
	[PostConstruct]
	public void InitRateUs() {
		satisfactionPointsThreshold = generalParametersConfigModel.GetInt("RateUsSatisfactionPointsThreshold", 0);
		coolDown = generalParametersConfigModel.GetInt("RateUsCoolDown", 0);
	}

	/// <summary>
	/// Lazy singleton. On first access it reloads the sheets, builds a game object holding HQ and
	/// its companion components, and marks it DontDestroyOnLoad so one instance survives scene
	/// changes. The injected properties are not set in this getter.
	/// </summary>
	public static HQ center {
		get {
			if (_instance == null) {
				// Sheets are purged and loaded before any component is added, so components
				// created here find fresh sheet data.
				Sheets.Purge();
				Sheets.Load(false);
				
				GameObject go = new GameObject();
				go.AddComponent<HQ>();
				go.AddComponent<BackButtonMenager>();
				go.AddComponent<AchievementsDataCollection>();
				go.AddComponent<InAppListener>();
				go.AddComponent<SendGAEvents>();
				strategy = go.AddComponent<Strategy>();
				go.name = "HQ";

				
				_instance = go.GetComponent<HQ>();
				
				// Keeps the object across Application.LoadLevel calls such as LoadMenu and
				// OnModelUpdated.
				DontDestroyOnLoad(go);

				go.AddComponent<ConfigUpload>();
				
				_instance.gameFrameworkInitialized = false;

                _instance.gameAnalyticsEvents = new GameAnalyticsEvents();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Can run more than once: after a model download (OnModelUpdated) and from Reset. It re-wires
	/// handlers, starts strategy, and rebuilds upgradingItems and the alert state from the saved
	/// map state for hero stats, floors and powers. It ends by starting a purchase restore and
	/// reading firstVisit from prefs.
	/// </summary>
	public void Initialize()
	{
		// Each listener is removed before it is added, so repeated calls leave exactly one
		// registration per handler.
		modelSync.modelSyncCompletedSignal.RemoveListener(OnModelUpdated);
		modelSync.modelSyncCompletedSignal.AddListener(OnModelUpdated);
		socialSyncCompletedSignal.RemoveListener (OnSocialSyncCompleted);
		socialSyncCompletedSignal.AddListener (OnSocialSyncCompleted);
		publishingEventHandler.sessionStartPopupSignal.RemoveListener(OnCB);
		publishingEventHandler.sessionStartPopupSignal.AddListener(OnCB);

		// Clears the island left over from an earlier session before strategy is initialized.
		currentIsland = null;
		
		strategy.Initialize();
		
		upgradingItems.Clear();
		alerts.Clear();
		
		// Hero stat items are nested per hero, so alerts raised here carry that hero's id.
		foreach (KeyValuePair<string, HeroStatsState> pair in center.mapState.heroStatsStates) {
			HeroStatsState heroStatsState = pair.Value;
			foreach (KeyValuePair<int, ShopItemState> pair1 in heroStatsState.statStates) {
				ShopItemState itemState = pair1.Value;
				if(itemState.upgrading){
					upgradingItems.Add(itemState);
				}
				
				if(itemState.alertRaised && !itemState.alertSeen){
					
					// An alert that was raised but not yet seen is raised again with its saved
					// phase and level, so it reappears after a restart.
					itemState.raiseAlert(Alert.Kind.STATS, itemState.alertPhase, itemState.alertRaisedForLevel, itemState.alertRaised, itemState.alertSeen, heroStatsState.heroId);
					
				}else if(!itemState.alertRaised && itemState.alertSeen){
					// A seen alert whose raised flag is off only gets its kind back, so that
					// checkAlerts can find it by kind later, for example from removeAlertIfSeen.
					itemState.alertKind = Alert.Kind.STATS;
					
					
				}
			}
		}
		foreach (KeyValuePair<int, ShopItemState> pair1 in center.mapState.floorItemStates) {
			ShopItemState itemState = pair1.Value;
			if(itemState.upgrading){
				upgradingItems.Add(itemState);
			}
			
			if(itemState.alertRaised && !itemState.alertSeen){
				
				itemState.raiseAlert(Alert.Kind.FLOOR, itemState.alertPhase, itemState.alertRaisedForLevel, itemState.alertRaised, itemState.alertSeen, string.Empty);
				
			}else if(!itemState.alertRaised && itemState.alertSeen){
				itemState.alertKind = Alert.Kind.FLOOR;
				
			}
		}
		
		foreach (KeyValuePair<int, ShopItemState> pair1 in center.mapState.powerItemStates) {
			ShopItemState itemState = pair1.Value;
			if(itemState.upgrading){
				upgradingItems.Add(itemState);
			}
			
			if(itemState.alertRaised && !itemState.alertSeen){
				
				itemState.raiseAlert(Alert.Kind.POWER, itemState.alertPhase, itemState.alertRaisedForLevel, itemState.alertRaised, itemState.alertSeen, itemState.definition.heroID);
				
			}else if(!itemState.alertRaised && itemState.alertSeen){
				itemState.alertKind = Alert.Kind.POWER;
				
			}
		}
		
		// Boost lists are reset before the event handlers are hooked; the handlers are unhooked
		// first to avoid doubles.
		InitializeBoosts();
		EventManager.manager.structureOwnerChanged -= StructureOwnerChanged;
		EventManager.manager.structureOwnerChanged += StructureOwnerChanged;
		EventManager.manager.levelFinishedInAnyWayDelegate -= this.SendGAEventsOnLevelEnd;
		EventManager.manager.levelFinishedInAnyWayDelegate += this.SendGAEventsOnLevelEnd;
		
		// The flag is set before RestorePurchases is requested, and the request goes to the
		// billing service.
		RealMoneyShop.restoreItem = true;
		TabTale.GameApplication.Instance.BillingService.RestorePurchases();
		// Defaults to true when the pref has never been written. AnalyticsLevelFinished later
		// updates it.
		firstVisit = TTPlayerPrefs.GetValue("firstVisit", true);
	}

	/// <summary>
	/// Marks every raised but unseen alert in the three item groups as seen, then empties alerts
	/// and upgradingItems. The alertRaised flags stay true.
	/// </summary>
	public void turnOffAlertsRaisedBeforeOpeningOfTheShop()
	{
		foreach (KeyValuePair<string, HeroStatsState> pair in center.mapState.heroStatsStates) {
			HeroStatsState heroStatsState = pair.Value;
			foreach (KeyValuePair<int, ShopItemState> pair1 in heroStatsState.statStates) {
				ShopItemState itemState = pair1.Value;
				if(itemState.alertRaised && !itemState.alertSeen){
					
					itemState.alertSeen = true;
				}
			}
		}
		foreach (KeyValuePair<int, ShopItemState> pair1 in center.mapState.floorItemStates) {
			ShopItemState itemState = pair1.Value;
			if(itemState.alertRaised && !itemState.alertSeen){
				
				itemState.alertSeen = true;
			}
		}
		
		foreach (KeyValuePair<int, ShopItemState> pair1 in center.mapState.powerItemStates) {
			ShopItemState itemState = pair1.Value;
			if(itemState.alertRaised && !itemState.alertSeen){
				
				itemState.alertSeen = true;
			}
		}
		// After this, Update ticks no upgrading items until Initialize fills the list again.
		upgradingItems.Clear();
		alerts.Clear();
	}
	
	/// <summary>
	/// Unhooks the EventManager handlers and sends the session's level-attempt counts as the object
	/// is destroyed.
	/// </summary>
	public void OnDestroy()
	{
		EventManager.manager.structureOwnerChanged -= StructureOwnerChanged;
		EventManager.manager.levelFinishedInAnyWayDelegate -= this.SendGAEventsOnLevelEnd;
		this.gameAnalyticsEvents.sendLevelAttemptsPerSession();
	}

	public IslandState currentIsland {
		get { return _currentIsland; }
		set {_currentIsland = value; }
	}

	/// <summary>
	/// An empty name selects the set called "default". currentWaveSet gets the Clone() of the first
	/// sheet set with that name; if none matches, currentWaveSet keeps its old value.
	/// </summary>
	public void SetupWaveSet(string name) {
		if (name == string.Empty)
		{
			name = "default";
		}
		// Linear search; the break keeps the first set when several share a name.
		foreach (WaveSet set in Sheets.levelSheet.waveSets)
		{
			if (set.name == name)
			{
				currentWaveSet = set.Clone();
				break;
			}
		}
	}

	/// <summary>
	/// Fills the floor and power selection lists for the battle-prep screen. The reset flag is
	/// cleared when the island differs from the last one prepared, then set again after filling, so
	/// a reset happens only once per change of island. currentIsland must not be null.
	/// </summary>
	public void prepareItemDefListsAndCountEnabledItems()
	{
		// The fill methods below run while this flag is false, which is the first preparation for
		// a new island.
		if (playerState.preBattleSelectionsLastIslandName != currentIsland.name)
		{
			playerState.preBattleSelectionsResetDone = false;
		}

		floorsData.listKind = BattleScreenItemListData.ListKind.FLOORS;
		powersData.listKind = BattleScreenItemListData.ListKind.POWERS;
		floorsData.fillFloorDefList(out numFloorsEnabled);
		powersData.fillPowerDefList(out numPowersEnabled, out numDragonsEnabled);

		// The current island name is recorded so that a second preparation on the same island
		// keeps the player's selections.
		if (!playerState.preBattleSelectionsResetDone)
		{
			playerState.preBattleSelectionsResetDone = true;
			playerState.preBattleSelectionsLastIslandName = center.currentIsland.name;
		}
	}

	/// <summary>
	/// Turns the selected battle-prep entries into playerState battle data by matching each
	/// selected name against the item states. Floors and powers are stored with their current
	/// level; a selected dragon is looked up in mapState.dragons. The previous battle lists and
	/// dragon are cleared first.
	/// </summary>
	public void pourBattlePrepSelectionIntoBattle()
	{
		playerState.battleFloors.Clear();
		foreach (BattleScreenItemDefinition itemDef in floorsData.itemDefs)
		{
			if (itemDef.selected)
			{
				// Every floor state with the selected name adds one BattleFloor, so duplicate
				// names would add duplicate entries.
				foreach (KeyValuePair<int, ShopItemState> pair in center.mapState.floorItemStates) {
					ShopItemState itemState = pair.Value;
			
					if (itemDef.itemName == itemState.definition.name)
					{
						BattleFloor battleFloor = new BattleFloor();
						battleFloor.kind = (Floor.Kind)itemState.definition.kind;
						battleFloor.level = itemState.currentLevel;
						
						center.playerState.battleFloors.Add(battleFloor);
					}
				}	
			}
		}

		center.playerState.battlePowers.Clear();
		center.playerState.battleDragon = null;
		foreach (BattleScreenItemDefinition itemDef in powersData.itemDefs)
		{
			if (itemDef.selected)
			{
				if (itemDef.isDragon)
				{
					// No break: if several dragons share the name, the last one wins. If none
					// match, battleDragon stays null.
					foreach (BredDragon dragon in center.mapState.dragons)
					{
				    		if (itemDef.itemName == dragon.name)
						{
							center.playerState.battleDragon = dragon;
						}
					}
				}
				else
				{
					foreach (KeyValuePair<int, ShopItemState> pair in center.mapState.powerItemStates) {
						ShopItemState itemState = pair.Value;
				
						if (itemDef.itemName == itemState.definition.name)
						{
							BattlePower battlePower = new BattlePower();
							battlePower.kind = (PowerSheet.Kind) itemState.definition.kind;
							battlePower.level = itemState.currentLevel;

							center.playerState.battlePowers.Add(battlePower);
						}
					}	
				}
			}
		}
	}

	/// <summary>
	/// Adds one to the visit count at the location index, then refreshes the stored island state
	/// from the world state.
	/// </summary>
	public void visitIsland(Location location)
    {
        strategy.worldState.numVisits[location.index]++;

        IslandState islandState = center.mapState.islands[location.name];
        islandState.copyFromWorldState();
    }

	/// <summary>
	/// Chooses the opponent, difficulty and waves for the battle on islandState. With no location
	/// (the player base) it reads the "playerBase" difficulty and skips barons. Otherwise a baron
	/// is picked first, then one of four cases runs: a never-conquered island, a replay of a player
	/// island, a baron attack, or a normal enemy island. A baron wave is inserted afterwards in any
	/// case where a baron was picked.
	/// </summary>
	public void prepareForAttack(IslandState islandState, int islandNumber)
    {
		currentIsland = islandState;
		replayingIsland = false;
		islandNumberOnTheBanner = islandNumber;
		// The base has no world location, so it returns before any world-state lookup that needs
		// location.
		if (islandState.location == null)
		{
			difficultyParam = strategy.getIslandDifficultyParamFromFile("playerBase");
			SetupWaveSet(islandState.myDefinition.waveSetName);
			baronID = Strategist.ID.UNDEFINED;
			return;
		}

		// UNDEFINED here means no baron joins this fight.
		baronID = strategy.worldState.pickBaronOpponent(islandState.location);
		bool isBaronAttack = baronID != Strategist.ID.UNDEFINED;
		// The first two cases use the island's own wave set and file difficulty, even if a baron
		// was picked; the baron is still added at the end.
		if (strategy.worldState.neverConqueredByPlayer(islandState.location))
		{
			difficultyParam = strategy.getIslandDifficultyParamFromFile(islandState.location.name);
			SetupWaveSet(islandState.myDefinition.waveSetName);
		}
		else if (strategy.worldState.getOwner(islandState.location) == Strategist.ID.PLAYER)
		{
			// The tower is cloned before the fight so setGameStateAfterDefeat can restore it if
			// the replay is lost.
			replayingIsland = true;
			previousTowerForReplay = center.mapState.islands[islandState.name].myTower.Clone();
			difficultyParam = strategy.getIslandDifficultyParamFromFile(islandState.location.name);
			SetupWaveSet(islandState.myDefinition.waveSetName);
			
		}
		else
		if (isBaronAttack) //enemy island attacked by barons
		{
			
			// A baron attack uses the baron's current difficulty and an army generated for that
			// baron, instead of the island's wave set.
			difficultyParam = strategy.worldState.baronStates[(int)baronID].waveDifficultyParam;
			currentWaveSet = Sheets.levelSheet.createBaronArmy(baronID, difficultyParam);
			
		}
		else //enemy island not attacked by barons
		{
			
			// Difficulty comes from the world state for this location, and the generated army
			// belongs to the island's owner.
			difficultyParam = strategy.worldState.getBaronArmyDifficulty (islandState.location);
			currentWaveSet = Sheets.levelSheet.createBaronArmy (islandState.owner, difficultyParam);
			
		}
		// Runs after currentWaveSet has been set by any branch, so the baron wave goes into the
		// final set.
		if (isBaronAttack)
		{
			AddBaronToWaveSet(currentWaveSet, difficultyParam);
		}

	}

	/// <summary>
	/// Returns 0 while the tutorial is unfinished; otherwise returns the victory count at the
	/// island's location index, so currentIsland.location must be set.
	/// </summary>
	public int getNumPreviousVictoriesOnCurrentIsland()
	{
		if (mapState.tutorialNotFinished())
		{
			return 0;
		}

		return strategy.worldState.numVictories[currentIsland.location.index];
	}

	/// <summary>
	/// Same difficulty rule as prepareForAttack: a baron's current difficulty if one is given, else
	/// the island's value from file.
	/// </summary>
	public float getIslandDifficultyParam(MapIsland island, Strategist.ID baronID)
	{
		if (baronID != Strategist.ID.UNDEFINED)
		{
			return strategy.worldState.baronStates[(int)baronID].waveDifficultyParam;
		}
		
		return strategy.getIslandDifficultyParamFromFile(island.name);
	}

	/// <summary>
	/// Adds the first baron listed at the current island to waveSet. The set takes over that
	/// baron's gold, gem, XP and item-level ranges, and a clone of the baron's first wave is
	/// inserted as the second wave. Baron health and levels are stored for the battle. With no
	/// baron at the location, only the wave order is renumbered.
	/// </summary>
	public void AddBaronToWaveSet(WaveSet waveSet, float difficultyParam)
	{
		List<Strategist.ID> barons = strategy.worldState.getBarons(currentIsland.location.index);
		if (barons.Count > 0)
		{
			Strategist.ID baron = barons[0];
			BaronState baronState = strategy.worldState.baronStates[(int)baron];
			WaveSet baronWaveSet = Sheets.levelSheet.baronWaveSets[baron.ToString()];

			//inherit difficulty settings from baron wave set
			waveSet.goldMin = baronWaveSet.goldMin;
			// The baron's ranges overwrite the set's own, so getRewardsForCurrentIsland
			// interpolates within baron values.
			waveSet.goldMax = baronWaveSet.goldMax;
			waveSet.gemsMin = baronWaveSet.gemsMin;
			waveSet.gemsMax = baronWaveSet.gemsMax;
			waveSet.xpMin = baronWaveSet.xpMin;
			waveSet.xpMax = baronWaveSet.xpMax;
			waveSet.itemLevelMin = baronWaveSet.itemLevelMin;
			waveSet.itemLevelMax = baronWaveSet.itemLevelMax;
			
			// The baron's first wave is cloned, so the timeOffset change below applies only to
			// this battle's copy.
			Wave baronWave = baronWaveSet.waves[0].Clone();

			baronWave.timeOffset = 0.4f;

			// List.Insert(1, ...) needs at least one wave already in waveSet, and it places the
			// baron right after the opening wave.
			waveSet.waves.Insert(1, baronWave);

			// Battle health starts from the persisted baron state; handleBaronAfterBattle writes
			// it back after the fight.
			center.playerState.baronMaxHealth = strategy.worldState.baronStates[(int)baron].maxHealth;
			center.playerState.baronHealth = strategy.worldState.baronStates[(int)baron].health;

			string agentName = baronWave.groups[0].spawns[0].name;

			AgentSheet agent = Sheets.agentSheets[agentName];

			// Example: difficultyParam 0.25 gives power 1 + RoundToInt(9 × 0.25 = 2.25) = 3 and
			// weapon 1 + RoundToInt(14 × 0.25 = 3.5) = 5.
			center.currentBaronPowerLevel = 1 + Mathf.RoundToInt( (MAX_BARON_POWER_LEVEL - 1) * difficultyParam );
			center.currentBaronWeaponLevel = 1 + Mathf.RoundToInt( (MAX_BARON_WEAPON_LEVEL - 1) * difficultyParam);
		}

		// The insertion shifted every later wave, so each wave's order is reset to its list index.
		fixWaveOrdering();
	}

	/// <summary>
	/// Applies a win. Baron health is written back first; outside the tutorial the island is taken
	/// over, tower height stored and the victory counted; then progress, leaderboard and analytics
	/// are reported and the game is saved. checkHeroUnlocking runs after the takeover because it
	/// tests whether the player owns the unlocking island.
	/// </summary>
	public void setGameStateAfterVictory(bool doUIStuff)
	{
		// Baron health must be written back even on a win, since the fight may have damaged or
		// killed the baron.
		if (baronID != Strategist.ID.UNDEFINED)
		{
			handleBaronAfterBattle();
		}
        // The empty branch skips the world-state change during the tutorial.
        if (mapState.tutorialNotFinished())
        {
        }
        else if (strategy.worldState.neverConqueredByPlayer(currentIsland.location))
        {
            strategy.worldState.markIslandInhabitableByBaronArmies(currentIsland.location);
        }
        
        if (mapState.tutorialNotFinished())
        {
        }
        else
        {
            // Ownership changes before checkHeroUnlocking and before the map island is refreshed
            // from world state below.
            strategy.takeOverIsland(strategy.worldState, currentIsland.name, Strategist.ID.PLAYER);
            storeNewTowerHeightToWorldState();
        }
        checkHeroUnlocking();

        // The count is raised before AnalyticsLevelFinished runs, so a first win reads 1 there.
        if (!mapState.tutorialNotFinished())
        {
            strategy.worldState.numVictories[center.currentIsland.location.index]++;
        }

		// Progress is reported only when it does not move backwards; an equal value is reported
		// again.
		if (modelSync.GetMaxProgress() <= islandNumberOnTheBanner)
		{
			modelSync.ReportMaxProgress(islandNumberOnTheBanner);
		}
        Dictionary<string, IslandState> islands = center.mapState.islands;

		// The leaderboard is skipped in the editor.
		if (!Application.isEditor)
		{
			var leaderboardId = center.leaderboardConfigModel.GetLeaderboardId("Highest Level Reached");
			GameApplication.Instance.SocialServices.SetPlayerScore(leaderboardId, islandNumberOnTheBanner);
		}
		
		GameAnalytics.NewProgressionEvent(GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "Map1", center.islandNumberOnTheBanner.ToString());
		// During the tutorial the zeppelin is sent back to the player base instead of refreshing
		// the map island; both paths save.
		if (mapState.tutorialNotFinished()){
			center.playerState.zeppelinIslandName = "playerBase";
			center.SaveGame();
		} else {
			center.mapState.islands[center.currentIsland.name].copyFromWorldState();
			center.SaveGame();
		}
		Debug.Log("Sakupljeno zlata >>>>>>>>>>>>" + (center.coinsOnLevelStart - center.currency.gold));
		this.AnalyticsLevelFinished(islandNumberOnTheBanner, true, islandNumberOnTheBanner);
	}
	
	/// <summary>
	/// Applies a loss. Baron health is written back, the island's ownership may change, the tower
	/// is reset, then the defeat sequence ends, a GameAnalytics fail event with the reached wave is
	/// sent, and the game is saved.
	/// </summary>
	public void setGameStateAfterDefeat()
	{
		if (baronID != Strategist.ID.UNDEFINED)
		{
			handleBaronAfterBattle();
		}

		Location currentLocation = currentIsland.location;
		bool changeOnEnd = false;
		Strategist.ID owner = Strategist.ID.NEUTRAL;

		// If the island is being fought over, the side attacking it gets it.
		if (strategy.worldState.isUnderAttack(currentLocation))
		{
			owner = strategy.worldState.getAttacker(currentLocation);
			changeOnEnd = true;
		}
		else if (strategy.isBaron(currentIsland.owner) || currentIsland.owner == Strategist.ID.NEUTRAL)
		{
			// A baron or neutral island is taken over again by its current owner. A player island
			// that is not under attack keeps its owner.
			owner = currentIsland.owner;
			changeOnEnd = true;
		}
		
		if (changeOnEnd)
		{
			strategy.takeOverIsland(strategy.worldState, currentIsland.name, owner);
        }
        // A lost replay gets its saved tower back; any other loss gets a fresh clone of the
        // starting tower.
        if (replayingIsland)
        {
            currentIsland.myTower = previousTowerForReplay;
        }
        else
        {
            currentIsland.myTower = Game.manager.getStartingTower().Clone();
        }

        EventManager.manager.defeatSequenceEnded();
		GameAnalytics.NewProgressionEvent(GA_Progression.GAProgressionStatus.GAProgressionStatusFail, "Map1", center.islandNumberOnTheBanner.ToString(), WaveManager.manager.waveIndexGlobal);
		center.SaveGame();
	}
	
	private void removeFloorSelectionsAfterPreChosenMod()
	{
		center.playerState.battleFloors.Clear();
	}

	/// <summary>
	/// Counts floors whose kind is not NONE and stores that count as the tower height at the
	/// island's location. Example: floors [A, NONE, B] store 2.
	/// </summary>
	public void storeNewTowerHeightToWorldState()
	{
		int numFloors = 0;
		foreach (FloorDefinition floor in center.currentIsland.myTower.floors)
        {
			if (floor.kind != Floor.Kind.NONE)
            {
                numFloors++;
            }
        }
        int index = -1;
        strategy.worldState.towerHeights[center.currentIsland.location.index] = numFloors;
	}

	/// <summary>
	/// Copies the battle's remaining baron health into the world state and kills the baron at 0 or
	/// below. Callers check that baronID is not UNDEFINED before calling, since it is used as an
	/// array index.
	/// </summary>
	public void handleBaronAfterBattle()
	{
		strategy.worldState.baronStates[(int)baronID].health = playerState.baronHealth;
		if (playerState.baronHealth <= 0)
			strategy.worldState.killBaron(baronID);
	}

	/// <summary>
	/// Sets each wave's order to its position in currentWaveSet, so order matches list order after
	/// insertions.
	/// </summary>
	private void fixWaveOrdering()
    {
		for (int i = 0; i < currentWaveSet.waves.Count; ++i)
		{
			Wave wave = currentWaveSet.waves[i];
			wave.order = i;
		}
	}

    /// <summary>
    /// During the opening tutorial, marks the default floor's popup as shown (when it is still at
    /// level 1 with popup -1). It levels the rolling fireball floor from 0 to 1 and returns its
    /// unlock card the first time that popup is shown. Returns null in every other case.
    /// </summary>
    public UnlockedItemData unlockBeginningTutorialItems()
    {
        bool found = false;

        ShopItemState defaultFloorState = center.mapState.floorItemStates[(int)TutorialFloor.defaultFloor];
        // A popup value of -1 means the popup for that item has not yet been shown.
        if (defaultFloorState.currentLevel == 1 && center.mapState.shownPopupForItem[defaultFloorState.definition.name] == -1)
        {
            center.mapState.shownPopupForItem[defaultFloorState.definition.name] = 1;
        }

        Floor.Kind kind = Floor.Kind.ROLLING_FIREBALL;
        ShopItemState rollingFireballState = center.mapState.floorItemStates[(int)kind];
        // Runs only while the item is still at level 0, so repeated calls do not level it again.
        if (rollingFireballState.currentLevel == 0)
        {
            rollingFireballState.LevelUp();
            if (center.mapState.shownPopupForItem[rollingFireballState.definition.name] == -1)
            {
                center.mapState.shownPopupForItem[rollingFireballState.definition.name] = 1;
                string itemName = Sheets.floorItemSheet.shopItemDefinitions[kind.ToString()].name;
                foreach (KeyValuePair<int, ShopItemState> pair in center.mapState.floorItemStates) {
                    
                    ShopItemState itemState = pair.Value;
                    if (itemState.definition.kind == (int)kind)
                    {
                        UnlockedItemData unlockData = new UnlockedItemData();
                        ShopItemLevel shopItemLevel = itemState.definition.levels[0];
                        unlockData.kind = UnlockedItemData.Kind.FLOOR;
                        unlockData.title = "NEW FLOOR!";
                        unlockData.id = ((Floor.Kind)itemState.definition.kind).ToString();
                        unlockData.displayName = itemState.definition.name;
                        unlockData.iconName = shopItemLevel.iconName;
                        unlockData.messageText = "You have gained new knowledge from ruins!";
                        unlockData.description = shopItemLevel.description;

                        return unlockData;
                    }
                }
            }
        }

        return null;
    }

	/// <summary>
	/// Gives the player every hero not yet purchased whose unlocksAfterIsland location is now owned
	/// by the player. It fires the purchase event and creates a HERO_UNLOCKED alert for each one.
	/// </summary>
	public void checkHeroUnlocking()
	{
		foreach(KeyValuePair<string, HeroState> pair in center.mapState.heroes)
		{
			HeroState hero = pair.Value;
			if (!hero.purchased)
			{
				HeroDef heroDef = Sheets.mapSheet.heroDefs[hero.prefabName];
				// An empty unlocksAfterIsland means the hero is never unlocked here.
				if (heroDef.unlocksAfterIsland != string.Empty)
				{
					Location unlockingLocation = strategy.namedLocations[heroDef.unlocksAfterIsland];
					if (strategy.worldState.getOwner(unlockingLocation) == Strategist.ID.PLAYER)
					{
						hero.purchased = true;
						bool brandNew = true;
                        EventManager.manager.HeroBoughtSuccess(heroDef.prefabName);
						Alert alert = Alert.createAlert(Alert.Kind.HERO_UNLOCKED, Alert.Phase.NEW, 0, heroDef.prefabName, heroDef.prefabName, out brandNew);
						
						// The shop tabs are refreshed only for a brand-new alert and only when the
						// shop UI exists.
						if (alert != null && brandNew && center.uiManager != null && center.uiManager.itemShopGUI != null)
						{
							center.uiManager.itemShopGUI.refreshAllTabAlerts();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds the card for the next unlock popup from getNextNewAlert, which also marks the alert
	/// as shown, so each alert yields a card once. Returns null when nothing is pending. If no
	/// definition matches the alert name, an UnlockedItemData with default fields is returned.
	/// </summary>
	public UnlockedItemData getNextUnlockedItem()
	{
        string shopItemLevelIconName = string.Empty;
		string dragonPrefabName = string.Empty;

		// Side effect: the alert's popup entry gets its level, so it is not picked again.
		Alert nextNewAlert = getNextNewAlert();
		if (nextNewAlert == null)
        {
            return null;
        }

        UnlockedItemData unlockData = new UnlockedItemData();
		// Hero alerts use the alert's heroID as the key into the hero definitions.
		if (nextNewAlert.kind == Alert.Kind.HERO_UNLOCKED)
		{
			HeroDef heroDef = Sheets.mapSheet.heroDefs[nextNewAlert.heroID];
			unlockData.kind = UnlockedItemData.Kind.HERO;
            unlockData.title = "NEW HERO!";
            unlockData.id = nextNewAlert.heroID;
            unlockData.displayName = heroDef.name;
            unlockData.iconName = heroDef.iconName;
			unlockData.messageText = "A new hero has joined your conquest!";
			unlockData.description = heroDef.desc;
		}
        else if(nextNewAlert.kind == Alert.Kind.FLOOR)
		{
			foreach (KeyValuePair<int, ShopItemState> pair in center.mapState.floorItemStates)
			{
				ShopItemState itemState = pair.Value;

				if(itemState.definition.name == nextNewAlert.name)
				{
					ShopItemLevel shopItemLevel = itemState.definition.levels[0];
		            unlockData.kind = UnlockedItemData.Kind.FLOOR;
		            unlockData.title = "NEW FLOOR!";
		            unlockData.id = ((Floor.Kind) itemState.definition.kind).ToString();
		            unlockData.displayName = nextNewAlert.name;
		            unlockData.iconName = shopItemLevel.iconName;
					unlockData.messageText = "You have uncovered enemy's plans for new type of floor!";
		            unlockData.description = shopItemLevel.description;
				
					break;
				}
			}
		}
		else if(nextNewAlert.kind == Alert.Kind.POWER)
		{
			// These three names mark a POWER alert as a dragon, which is looked up in the dragon
			// definitions instead of the power items.
			if(nextNewAlert.name == "Red Dragon" || nextNewAlert.name == "Frost Dragon" || nextNewAlert.name == "Green Dragon")
			{
				DragonDef dragonDef = null;
				foreach(KeyValuePair<string, DragonDef> kvp in Sheets.mapSheet.dragonDefs)
				{
					dragonDef = kvp.Value;
					if(dragonDef.name == nextNewAlert.name)
					{
			            unlockData.kind = UnlockedItemData.Kind.DRAGON;
			            unlockData.title = "NEW DRAGON!";
			            unlockData.id = dragonDef.prefabName;
			            unlockData.displayName = dragonDef.name;
						unlockData.iconName = dragonDef.powerIconName;
			            unlockData.prefabName = dragonDef.prefabName;
						unlockData.messageText = "You have liberated a dragon from the chains of your enemy!";
			            unlockData.description = dragonDef.desc;
						break;
					}
				}
			}
			else
			{
		    	// No break here: if several power items share the name, the last match fills the
		    	// card.
		    	foreach (KeyValuePair<int, ShopItemState> pair in center.mapState.powerItemStates)
				{
					ShopItemState itemState = pair.Value;
					
		    		if(itemState.definition.name == nextNewAlert.name)
		    		{
		    			ShopItemLevel shopItemLevel = itemState.definition.levels[0];
			            unlockData.kind = UnlockedItemData.Kind.FLOOR;
			            unlockData.title = "NEW POWER!";
			            unlockData.id = ((PowerSheet.Kind) itemState.definition.kind).ToString();
			            unlockData.displayName = itemState.definition.name;
			            unlockData.iconName = shopItemLevel.iconName;
			            unlockData.description = shopItemLevel.description;
						if(((PowerSheet.Kind) itemState.definition.kind).ToString() == "FOOTMAN")
						{
							unlockData.messageText = "You have conquered enemy's facilities for training an army!";
						}
						else
						{
							unlockData.messageText = "You've learned a new power from manuscripts found on island!";
						}
		    			shopItemLevelIconName = shopItemLevel.iconName;
		    		}
				}
			}
		}
		
		return unlockData;
	}
	
	/// <summary>
	/// Logs the current alerts and the popup table. It then returns the first non-STATS alert in
	/// phase NEW whose popup value is still -1, after storing the alert level in that table.
	/// Returns null if there is none.
	/// </summary>
	private Alert getNextNewAlert(){
		Debug.Log("================= ALERTS ====================");
		foreach(Alert alert in alerts){
			Debug.Log(alert.name + " " + alert.phase + " " + alert.kind + " level " + alert.level + " heroid:" + alert.heroID);
		}
		Debug.Log("=========== SHOWN POPUPS FOR ================");
		foreach(KeyValuePair<string, int> kvp in center.mapState.shownPopupForItem){
			Debug.Log(kvp.Key + " " + kvp.Value);
		}
		
		// STATS alerts never produce unlock popups.
		foreach(Alert alert in alerts){
			if(alert.kind == Alert.Kind.STATS){
				continue;
			}else if(alert.phase == Alert.Phase.NEW && center.mapState.shownPopupForItem[alert.name] == -1){
				
				center.mapState.shownPopupForItem[alert.name] = alert.level;
				return alert;
				
			}
		}
		
		
		
		return null;
	}	
	
	/// <summary>
	/// The first read after saveCurrentMapState turns the timestamp into elapsed seconds and zeroes
	/// the timestamp, so the value stays fixed until the next save. Example: saved at Time.time
	/// 100, first read at 130 gives 30, and later reads still give 30.
	/// </summary>
	public float suppliesTimeWhileDefending
	{
		get{ 
			// Computes only while no value is stored and a timestamp is pending.
			if(_suppliesTimeWhileDefending == 0 && suppliesTimeStamp != 0)
			{
				_suppliesTimeWhileDefending = Time.time - suppliesTimeStamp;
				suppliesTimeStamp = 0f;
			}
			return _suppliesTimeWhileDefending;
		}
	}
	
	/// <summary>
	/// Sets the current island and starts the supplies timer, clearing the old measurement, then
	/// saves the game.
	/// </summary>
	public void saveCurrentMapState(IslandState islandState)
	{
		_currentIsland = islandState;
		suppliesTimeStamp = Time.time;
		_suppliesTimeWhileDefending = 0;
		center.SaveGame();
	}
	
	/// <summary>
	/// Computes the selected hero's battle stats, each as the sheet's start value plus the value of
	/// the stat item's current level. No selection falls back to "Hero1". Stat keys 0, 3 and 4
	/// (health, armor, magic armor) must exist; keys 1 and 2 (damage, magic damage) may be missing
	/// and then add nothing.
	/// </summary>
	public void prepareSelectedHeroStatsForTheBattle()
	{
		if(center.playerState.selectedHero == string.Empty){
			center.playerState.selectedHero = "Hero1";
		}

		string selectedHeroId = center.playerState.selectedHero;

		// The hero's entry in heroStatsStates must exist, or the dictionary indexer throws.
		HeroStatsState heroStatsState = mapState.heroStatsStates[selectedHeroId];
		ShopItemState healthState = heroStatsState.statStates[0];
		ShopItemState dmgState = null;
		int dmgUID = 1;

		// TryGetValue already sets dmgState to null on a miss; the assignment inside repeats that.
		if (!heroStatsState.statStates.TryGetValue(dmgUID, out dmgState))
		{
			dmgState = null;
		}
		
		ShopItemState magicDmgState = null;
		int magicDmgUID = 2;
		if (!heroStatsState.statStates.TryGetValue(magicDmgUID, out magicDmgState))
		{
			magicDmgState = null;
		}
		
		ShopItemState armorState = heroStatsState.statStates[3];
		ShopItemState magicArmorState = heroStatsState.statStates[4];
		
		// Levels are 1-based, so index currentLevel - 1, and a required stat at level 0 would
		// index -1. Example: startHealth 100 and levels[2].value 40 at level 3 give 140.
		heroMaxHealth = Sheets.heroStatsSheet.heroStatsDefs[selectedHeroId].startHealth + healthState.definition.levels[healthState.currentLevel - 1].value;
		heroDmg = Sheets.heroStatsSheet.heroStatsDefs[selectedHeroId].startDmg;
		if(dmgState != null){
			heroDmg += dmgState.definition.levels[dmgState.currentLevel - 1].value;
		}
		heroMagicDmg = Sheets.heroStatsSheet.heroStatsDefs[selectedHeroId].startMagicDmg;
		if(magicDmgState != null){
			heroMagicDmg += magicDmgState.definition.levels[magicDmgState.currentLevel - 1].value;
		}
		
		heroArmor = Sheets.heroStatsSheet.heroStatsDefs[selectedHeroId].startArmor + armorState.definition.levels[armorState.currentLevel - 1].value;
		heroMagicArmor = Sheets.heroStatsSheet.heroStatsDefs[selectedHeroId].startMagicArmor + magicArmorState.definition.levels[magicArmorState.currentLevel - 1].value;
	}

	public void SayHi()
	{
	}
	
	/// <summary>
	/// Returns the first alert of alertKind whose name and hero id match; an empty targetName or
	/// heroID matches any. Returns null when none passes.
	/// </summary>
	public Alert checkAlerts(Alert.Kind alertKind, string targetName, string heroID = ""){
		foreach(Alert alert in alerts){
			if(alert.kind == alertKind){
				if(targetName == string.Empty || targetName == alert.name){
					if(heroID == string.Empty || alert.heroID == heroID){
						//ovo je verovatno bug, ali je tu zbog problema sa lvl 0
						if(alertKind == Alert.Kind.STATS && alert.level == 0){
							continue;
						}

						// Stat alerts of heroes that are not purchased are skipped, and the
						// indexer needs alert.heroID to be a known hero.
						if(alertKind == Alert.Kind.STATS && !center.mapState.heroes [alert.heroID].purchased) {
							continue;
						}

						// An unnamed POWER query skips hero-bound powers, so it finds only general
						// power alerts.
						if (alertKind == Alert.Kind.POWER && targetName == string.Empty && alert.heroID != string.Empty) {
							continue;
						}
						
						return alert;
					}
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Finds the item's alert by kind, name and hero id, and if the item has been seen, clears its
	/// raised flag and removes that alert. If no alert matches, Remove gets null and leaves the
	/// list unchanged.
	/// </summary>
	public void removeAlertIfSeen(ShopItemState itemState){
		
		Alert alert = center.checkAlerts(itemState.alertKind, itemState.definition.name, itemState.definition.heroID);
		
		if(itemState.alertSeen)
		{
			itemState.alertRaised = false;
			center.alerts.Remove(alert);
		}
	}
	
	public void logAllAlerts(){
		Debug.Log("===ALERTS:====");
		foreach(Alert alert in alerts){
			string heroString = alert.heroID != string.Empty ? " (" + alert.heroID + ")" : string.Empty;
			Debug.Log(alert.name  + alert.heroID + " " + alert.level + " " + alert.phase + " " + alert.kind);
		}
	}
	
	/// <summary>
	/// Editor setup: when no island is set, creates an "EditorTest" island with a cloned sheet
	/// tower and the "test" wave set. It does nothing when an island already exists.
	/// </summary>
	public void SetTest()
	{
		if (_currentIsland == null)
		{
			_currentIsland = new IslandState();
			_currentIsland.name = "EditorTest";
			_currentIsland.myTower = Sheets.gameSheet.towerDefinition.Clone();
			_currentIsland.myDefinition = new IslandDefinition();
			SetupWaveSet("test");
		}
    }

    /// <summary>
    /// Asks the map script to toggle its segments; uiManager and its mapScript must already be set.
    /// </summary>
    public void signalMapLoaded()
    {
        center.uiManager.mapScript.toggleMapSegments();
    }

	
	/// <summary>
	/// Starts or restarts the countdown for the next attack slot. The timer named
	/// "PermissionRefill" is reused when ActivityCenter has it; otherwise a counting-down timer is
	/// built that calls SlotRefilled when it finishes and is kept after finishing.
	/// </summary>
	public static void startRefillTimer(float timeInSeconds){
		float timeInSec = 0;
		
		Timer slotRefillTimer = ActivityCenter.GetByName("PermissionRefill") as Timer;
		
		if(slotRefillTimer == null){
			slotRefillTimer = new Timer();
			slotRefillTimer.name = "PermissionRefill";
			slotRefillTimer.autoUpdate = true;
			slotRefillTimer.forgetAfterFinish = false;
			
			// Finishing the countdown adds an attack through SlotRefilled.
			slotRefillTimer.OnFinishedEvent = HQ.SlotRefilled;
			
			
			slotRefillTimer.countDown = true;

		}
		
		slotRefillTimer.SetTime(timeInSeconds);
	}
	
	/// <summary>
	/// Adds one remaining attack and restarts the countdown while still below
	/// Sheets.maxAttacksPerDay; at the cap the timer is left stopped. It then fires
	/// refillSlotChanged. The "PermissionRefill" timer must already exist.
	/// </summary>
	public static void SlotRefilled(){
		
		center.playerState.remainingAttacks++;
		
		Timer slotRefillTimer = ActivityCenter.GetByName("PermissionRefill") as Timer;
		
		if(center.playerState.remainingAttacks < Sheets.maxAttacksPerDay){
			slotRefillTimer.SetTime(HQ.calculatePermissionRefillTime());
		}else{
			//zaustavi refresh dok se opet ne potrosi
		}

		EventManager.manager.refillSlotChanged();
	}
	
	/// <summary>
	/// The returned refill time is Sheets.minTimeForSlot.
	/// </summary>
	public static float calculatePermissionRefillTime(){
		
		int missingAttacks = Sheets.maxAttacksPerDay - center.playerState.remainingAttacks;
		
		return Sheets.minTimeForSlot;
	}
	

	public void PlayerLevelChanged(int newLevel) 	{
		checkShopItemsAvailability();
	}
	
	/// <summary>
	/// Both handlers run the same availability check, since a level change or a change of owner can
	/// make new shop items affordable or allowed.
	/// </summary>
	public void StructureOwnerChanged(Location loc) 	{
		checkShopItemsAvailability();
	}

	/// <summary>
	/// Runs the availability check for every hero's stat items, then for floors and powers, each
	/// with its own alert kind.
	/// </summary>
	public void checkShopItemsAvailability() {
		foreach(KeyValuePair<string, HeroStatsState> kvp in center.mapState.heroStatsStates){
			HeroStatsState state = kvp.Value;
			checkItemsAvailabilityForTab(state.statStates, Alert.Kind.STATS);
			
		}
		
		checkItemsAvailabilityForTab(center.mapState.floorItemStates, Alert.Kind.FLOOR);
		checkItemsAvailabilityForTab(center.mapState.powerItemStates, Alert.Kind.POWER);
		
	}

	/// <summary>
	/// For each item that can level up, decides whether its next level is newly available and, if
	/// so, raises a NEW alert for that level. An item at level 0 that has no hero is then leveled
	/// up to 1.
	/// </summary>
	private void checkItemsAvailabilityForTab (Dictionary<int, ShopItemState> shopItemStates, Alert.Kind alertKind)
	{
		bool nextLevelValid = true;
		bool structureValid = true;
		bool dragonValid = true;
		
		foreach (KeyValuePair<int, ShopItemState> pair in shopItemStates)
		{
			ShopItemState shopItemState = pair.Value;
			// The flags are reset for every item, so one item's missing structure does not block
			// the next item.
			nextLevelValid = true;
			structureValid = true;
			dragonValid = true;
			
			// Items that cannot level up are skipped entirely.
			if (shopItemState.canLevelUp() )
			{
				ShopItemLevel shopItemLevel = shopItemState.getNextLevelDefinition();
				
				// All required structures must be owned in at least the required amount; one
				// shortfall makes structureValid false.
				foreach(StructureRequired structureRequired in shopItemLevel.structuresRequired)
				{
					StructureState structureState = center.mapState.structures[structureRequired.structureName];
					if(structureRequired.amount > structureState.amount)
				    {
						structureValid = false;
					}
					else
					{
					}
				}
				

				// A required dragon counts as met when any bred dragon has that name.
				if(shopItemLevel.dragonRequired != null)
				{
					bool found = false;

					foreach(BredDragon dragon in center.mapState.dragons)
					{
						if(dragon.name == shopItemLevel.dragonRequired.dragonName)
						{
							found = true;
							break;
						}
					}
					dragonValid = found;
				}
				
				
				// The next level must be above the level the last alert was raised for, and the
				// item must be at level 0 or affordable in gold or gems. Example:
				// alertRaisedForLevel 2, next level 3, costGold 500 and 600 gold make it
				// available.
				bool isAvailable = (shopItemLevel.level > shopItemState.alertRaisedForLevel)
									&& ((shopItemState.currentLevel == 0 || (shopItemLevel.costGold > 0 && center.currency.gold >= shopItemLevel.costGold))
										|| (shopItemLevel.costGems > 0 && center.currency.gems >= shopItemLevel.costGems));
				
				if(isAvailable)
				{
					
					// Structure and dragon requirements are ignored for hero stats and for
					// hero-bound powers.
					if((structureValid && dragonValid) || alertKind == Alert.Kind.STATS || (alertKind == Alert.Kind.POWER && shopItemState.definition.heroID != string.Empty))
					{
						
						string heroID = alertKind==Alert.Kind.STATS || alertKind == Alert.Kind.POWER ? shopItemState.definition.heroID : string.Empty;
						
						        // A hero's default power kind never raises an alert.
						        if(alertKind == Alert.Kind.POWER && shopItemState.definition.heroID != string.Empty){
									if((int) Sheets.mapSheet.heroDefs[shopItemState.definition.heroID].defaultPowerKind == shopItemState.definition.kind){
										continue;
									}
								}
						    
						        Alert alert = checkAlerts (alertKind, shopItemState.definition.name, heroID);
						        // An alert is raised only when none exists yet or the existing one
						        // is for a lower level, so repeated checks add no duplicates.
						        if (alert == null || shopItemLevel.level > alert.level)
						        {
						        	// Hero-bound items raise alerts only for purchased heroes.
						        	if (heroID == string.Empty || center.mapState.heroes[heroID].purchased) {
						            	shopItemState.raiseAlert(alertKind, Alert.Phase.NEW, shopItemLevel.level, true, false, heroID);
						        		Debug.Log("RAISE ALERT: " + alertKind.ToString() + " NEW " + shopItemState.definition.name +  " " + shopItemLevel.level + " " + heroID);
						        	}

									// Leveling a level-0 item to 1 here marks it unlocked while
									// its NEW alert still drives the popup.
									if (heroID == string.Empty && shopItemState.currentLevel == 0) {
										//ovo je da tutorial popup iskoci ali da se state stetluje
										shopItemState.LevelUp();
									}
						        }
				        // The UI is refreshed once for each available item, whether or not a new
				        // alert was raised.
				        if(center.uiManager != null)
				        {
				        	center.uiManager.refreshAllAlerts();
			        	}
					}
			}
			}
			
		}
	}
	
	/// <summary>
	/// On first use creates an empty list for every Boost.Kind; afterwards clears the same lists in
	/// place. Either way every kind has a key, which AddGold and AddGems rely on when they index
	/// boosts.
	/// </summary>
	public static void InitializeBoosts()
	{
		// Reads center, so this static method can create the singleton.
		if (center._boosts == null)
		{
        	center._boosts = new Dictionary<Boost.Kind, List<Boost>>();
        	Boost.Kind[] kinds = (Boost.Kind[]) System.Enum.GetValues(typeof(Boost.Kind));
			foreach (Boost.Kind kind in kinds)
			{
				center._boosts[kind] = new List<Boost>();
			}
		}
		else
		{
			foreach (List<Boost> boostList in center._boosts.Values)
			{
				boostList.Clear();
			}
		}
	}

	/// <summary>
	/// Clears the boosts, then applies each equipped item. An ARMOR or SWORD item sets the equipped
	/// kind and level from the armory state with the same name (last match wins). An ITEM adds
	/// every sheet boost with that name to its kind's list. Other item types are ignored.
	/// </summary>
	public void activateEquippedItemsForBattle()
	{
		InitializeBoosts();
		foreach (EquippedItem equipped in center.playerState.equippedItems)
		{
			if (equipped.itemType == "ARMOR")
			{
				foreach (KeyValuePair<int, ShopItemState> pair in center.mapState.armoryItemStates) {
					ShopItemState itemState = pair.Value;
					if (itemState.definition.name == equipped.name)
					{
						center.equippedArmorKind = (Armory.Kind) itemState.definition.kind;
						center.equippedArmorLevel = itemState.currentLevel;
					}
					else
					{
					}
				}
			}
			else if (equipped.itemType == "SWORD")
			{
				foreach (KeyValuePair<int, ShopItemState> pair in center.mapState.armoryItemStates) {
					ShopItemState itemState = pair.Value;
					if (itemState.definition.name == equipped.name)
					{
						center.equippedWeaponKind = (Armory.Kind) itemState.definition.kind;
						center.equippedWeaponLevel = itemState.currentLevel;
					}
					else
					{
					}
				}
			}
			else if (equipped.itemType == "ITEM")
			{
				foreach (KeyValuePair<string, Boost> pair in Sheets.boosts)
				{
					Boost boost = pair.Value;
					
					if (boost.name == equipped.name)
					{
						boosts[boost.kind].Add(boost);
					}
					else
					{
					}
				}	
			}
		}
	}
	
	/// <summary>
	/// Uses up spendable equipped boosts after a battle: each one loses one unit and is unequipped.
	/// Non-spendable boosts, armor and weapons stay equipped.
	/// </summary>
	public void spendEquippedItems()
	{
		// Walks backwards so RemoveAt does not shift entries that have not been visited yet.
		for (int i = center.playerState.equippedItems.Count -1; i >= 0; --i)
		{
			EquippedItem equipped = center.playerState.equippedItems[i];
			SpecialItemState boostItem = null;
			// The item must exist in specialItemStates and its boost definition must be marked
			// spendable.
			if (equipped.itemType == "ITEM" && center.mapState.specialItemStates.TryGetValue(equipped.name, out boostItem) && boostItem.boostDef.spendable)
			{
				boostItem.amount--;
				center.playerState.equippedItems.RemoveAt(i);
			}
			
		}
	}

	/// <summary>
	/// Adds gold and returns the amount actually added. Only DROP gold is raised: each GOLD_DROP
	/// boost adds its flat change plus its percent of the amount as already raised, so boosts
	/// compound, and then playerState.goldIncrease percent is applied. Example with flat boosts
	/// only: 100 with changes 5 and 10 becomes 115. Other origins add the amount as given.
	/// </summary>
	public int AddGold(int amount, Game.ResourceOrigin origin)
	{
		List<Boost> dropBoosts = null;
		int bonus = 0;
		// LEVEL_REWARD and every other origin skip all bonuses.
		if (origin == Game.ResourceOrigin.DROP)
		{
			dropBoosts = boosts[Boost.Kind.GOLD_DROP];
			// amount grows inside the loop, so each later boost's percent applies to the
			// already-boosted amount.
			foreach (Boost boost in dropBoosts)
			{
				bonus = 0;
				bonus = (int)boost.gameModifier.change;
				bonus += (int)((boost.gameModifier.percentChange / 100) * amount);
				amount += bonus;
			}
			
			// The player's gold increase applies after the boosts, so it multiplies the boosted
			// amount.
			float goldIncreaseFactor = (center.playerState.goldIncrease / 100);
			int goldForInc = (int)(amount * goldIncreaseFactor);
			amount += goldForInc;
		}
		center.currency.gold += amount;
		
		return amount;
	}

	/// <summary>
	/// Same as AddGold with GEM_DROP boosts and without a player-wide increase.
	/// </summary>
	public int AddGems(int amount, Game.ResourceOrigin origin)
	{
		List<Boost> dropBoosts = null;
		int bonus = 0;
		if (origin == Game.ResourceOrigin.DROP)
		{
			dropBoosts = boosts[Boost.Kind.GEM_DROP];
			
			foreach (Boost boost in dropBoosts)
			{
				bonus = 0;
				bonus = (int)boost.gameModifier.change;
				bonus += (int)((boost.gameModifier.percentChange / 100) * amount);
				amount += bonus;
			}
		}
		center.currency.gems += amount;
		
		return amount;
	}

	/// <summary>
	/// Computes gold and gems for the current win. For a baron fight, or an island owned by a
	/// baron, the rewards are interpolated by how far the difficulty has risen from the baron's
	/// start difficulty toward 1. Other islands roll random values within the wave set's ranges.
	/// </summary>
	public Rewards getRewardsForCurrentIsland()
	{
		List<Boost> dropBoosts = null;
		int dropedBoosts = 0;
		if (center.baronID != Strategist.ID.UNDEFINED) {
			dropedBoosts = 1;
		} else {
			if (UnityEngine.Random.Range ((float)0, (float)100) < 40) {
				dropedBoosts = 1;
			}
		}
				
		Rewards rewards = new Rewards();
		
		int itemLevelMin = 0;
		int itemLevelMax = 0;
		Location currentLocation = center.currentIsland.location;
		// With a baron in the fight, its current world difficulty is used; on a baron-owned island
		// without one, difficultyParam is used.
		if (center.baronID != Strategist.ID.UNDEFINED)
		{
			float baronCurrDifficulty = strategy.worldState.baronStates[(int)center.baronID].waveDifficultyParam;
			float baronStartDifficulty = Sheets.mapSheet.baronDefs[center.baronID.ToString()].startDifficulty;
			// Example: start difficulty 0.2 and current 0.6 give a weight of 0.4 / 0.8 = 0.5, so a
			// gold range of 100 to 300 yields 200.
			float weight = (baronCurrDifficulty - baronStartDifficulty) / (1 - baronStartDifficulty);
			float levelMin = center.currentWaveSet.itemLevelMin;
			float levelMax = center.currentWaveSet.itemLevelMax;
			int medianLevel = Mathf.RoundToInt( levelMin + (levelMax - levelMin) * weight );

			//keep min and max within 1 level distance
			itemLevelMin = medianLevel > 1 ? medianLevel - 1 : 1;
			// The median level is taken with one level of room on each side, clamped to at least 1
			// and to at most the set's maximum.
			itemLevelMax = medianLevel < center.currentWaveSet.itemLevelMax ? medianLevel + 1 : center.currentWaveSet.itemLevelMax;			
			
			rewards.gemsGain = Mathf.RoundToInt(center.currentWaveSet.gemsMin + (center.currentWaveSet.gemsMax - center.currentWaveSet.gemsMin) * weight);
			rewards.goldGain = Mathf.RoundToInt(center.currentWaveSet.goldMin + (center.currentWaveSet.goldMax - center.currentWaveSet.goldMin) * weight);
		}
		else if (strategy.isBaron(center.currentIsland.owner))
		{
			float baronCurrDifficulty = center.difficultyParam;
			float baronStartDifficulty = Sheets.mapSheet.baronDefs[center.currentIsland.owner.ToString()].startDifficulty;
			float weight = (baronCurrDifficulty - baronStartDifficulty) / (1 - baronStartDifficulty);
			float levelMin = center.currentWaveSet.itemLevelMin;
			float levelMax = center.currentWaveSet.itemLevelMax;
			int medianLevel = Mathf.RoundToInt( levelMin + (levelMax - levelMin) * weight );
			
			
			//keep min and max within 1 level distance
			itemLevelMin = medianLevel > 1 ? medianLevel - 1 : 1;
			itemLevelMax = medianLevel < center.currentWaveSet.itemLevelMax ? medianLevel + 1 : center.currentWaveSet.itemLevelMax;
			
			rewards.gemsGain = Mathf.RoundToInt(center.currentWaveSet.gemsMin + (center.currentWaveSet.gemsMax - center.currentWaveSet.gemsMin) * weight);
			rewards.goldGain = Mathf.RoundToInt(center.currentWaveSet.goldMin + (center.currentWaveSet.goldMax - center.currentWaveSet.goldMin) * weight );
		}
		else
		{
			// The int overload of Random.Range excludes its maximum, so gemsMax and goldMax are
			// never rolled unless they equal the minimum.
			rewards.gemsGain = UnityEngine.Random.Range(center.currentWaveSet.gemsMin, center.currentWaveSet.gemsMax);
			rewards.goldGain = UnityEngine.Random.Range(center.currentWaveSet.goldMin, center.currentWaveSet.goldMax);
	        itemLevelMin = center.currentWaveSet.itemLevelMin;
	        itemLevelMax = center.currentWaveSet.itemLevelMax;
		}
		
		return rewards;
	}

	/// <summary>
	/// Uses the LEVEL_REWARD origin, so drop boosts and the gold increase do not apply to level
	/// rewards.
	/// </summary>
	public void applyRewards(Rewards rewards)
	{
		AddGold(rewards.goldGain, Game.ResourceOrigin.LEVEL_REWARD);
		AddGems(rewards.gemsGain, Game.ResourceOrigin.LEVEL_REWARD);
	}

	/// <summary>
	/// Picks uniformly among the sheet boosts of exactly itemLevel; returns null when there are
	/// none.
	/// </summary>
	private Boost pickRandomItemOfLevel(int itemLevel)
	{
		List<Boost> candidates = new List<Boost>();
		foreach (KeyValuePair<string, Boost> pair in Sheets.boosts)
		{
			Boost def = pair.Value;
			if (def.level == itemLevel)
			{
				candidates.Add(def);
			}
		}

		if (candidates.Count == 0)
		{
			return null;
		}

		int number = UnityEngine.Random.Range(0, candidates.Count);
		return candidates [number];
	}
	
	/// <summary>
	/// Refreshes deltaTime and ticks upgrading shop items, but only when no battle Game.manager
	/// exists.
	/// </summary>
	private void Update(){
		deltaTime = Time.deltaTime;
		
		// Walks backwards, so an item may leave the list during its own Update without being
		// skipped.
		if(Game.manager == null){
			for(int i = upgradingItems.Count -1; i >= 0 ; i--){
				
				ShopItemState itemState = upgradingItems[i];
				itemState.Update();
				
			}
		}
		
		
	} 
		
	/// <summary>
	/// Applies the stored in-level music and SFX volumes to their audio categories; both default to
	/// 1 when never saved.
	/// </summary>
	public static void SetupLevelAudioVolumeLevels()
	{
		float volumeMusicInLevel = PlayerPrefs.GetFloat("InLevelMusic", 1);
		AudioController.SetCategoryVolume("MainTheme", volumeMusicInLevel);
		float volumeSFXInLevel = PlayerPrefs.GetFloat("InLevelSFX", 1);
		AudioController.SetCategoryVolume("SFX", volumeSFXInLevel);
	}

	public static void SetLevelMusicVolume(float volume)
	{
		AudioController.SetCategoryVolume("MainTheme", volume);
		PlayerPrefs.SetFloat("InLevelMusic", volume);
	}
	
	public static void SetLevelSFXVolume(float volume)
	{
		AudioController.SetCategoryVolume("SFX", volume);
		PlayerPrefs.SetFloat("InLevelSFX", volume);
	}
	
	public static float GetLevelMusicVolume()
	{
		return PlayerPrefs.GetFloat("InLevelMusic", 1);
	}
	
	public static float GetLevelSFXVolume()
	{
		return PlayerPrefs.GetFloat("InLevelSFX", 1);
	}
	
	/// <summary>
	/// After a sync that downloaded data, post-processes the map and player models, runs Initialize
	/// again and reloads the menu scene; without new data it only logs.
	/// </summary>
	private void OnModelUpdated(bool dataWasDownloaded)
	{
		if (dataWasDownloaded)
		{
			Debug.LogWarning("MODEL UPDATED - HQ!");
			mapState.LoadPostProcessing();
			playerState.LoadPostProcessing();
			
			Initialize();
			Application.LoadLevel("menu");
		}
		else
		{
			Debug.LogWarning("MODEL UPDATED - no data!");
		}
	}
	
	private void OnSocialSyncCompleted()
	{
	}
	
	/// <summary>
	/// Stores whether the session-start popup was shown.
	/// </summary>
	private void OnCB (bool shown)
	{
		cbShown = shown;
	}
	
	/// <summary>
	/// Replaces the strategy component with a fresh one before Initialize runs, since Initialize
	/// calls strategy.Initialize; then signals that the map is loaded.
	/// </summary>
	public static void Reset()
	{
		strategy.RemoveSelf();
		strategy = center.gameObject.AddComponent<Strategy>();
		center.Initialize();
		strategy.signalMapLoaded();
	}
	
	/// <summary>
	/// Records the scene being loaded, frees unused assets, then loads the menu.
	/// </summary>
	public static void LoadMenu()
	{
		loadWhat = "menu";
		Resources.UnloadUnusedAssets();
		Application.LoadLevel("menu");
		
		Debug.LogWarning(">>>> Mem: " + SystemInfo.systemMemorySize);
	}

	/// <summary>
	/// Picks a quality level once and caches it. The screen diagonal in inches is
	/// sqrt((width/xdpi)² + (height/ydpi)²). With at least 1024 MB of memory and a height of at
	/// least 1024 pixels, a diagonal of 5 inches or more gives HIGH and one from 4 up to 5 gives
	/// STANDARD; every other device gets STANDARD.
	/// </summary>
	public static QualityLevel GetQualityLevel()
	{
		if (qualityLevel!=QualityLevel.NONE)
			return qualityLevel;
		
		// The sum is formatted as a string and parsed back before Mathf.Sqrt.
		var x = Mathf.Pow(DisplayMetricsAndroid.WidthPixels /DisplayMetricsAndroid.XDPI, 2);
		var y = Mathf.Pow(DisplayMetricsAndroid.HeightPixels /DisplayMetricsAndroid.YDPI, 2);
		double screenInches = Mathf.Sqrt(float.Parse((x + y).ToString()));

		Debug.Log("debug Screen inches : " + screenInches);
		
		var systemMemorySize = SystemInfo.systemMemorySize;
		Debug.Log("SystemInfo.systemMemorySize : " + systemMemorySize);
		
		
		// A tall screen with a diagonal under 4 inches sets nothing, so NONE is returned and
		// detection runs again next time.
		if(systemMemorySize >=1024)	
		{
			if (DisplayMetricsAndroid.HeightPixels >= 1024)
			{
				if (screenInches>7){
					print("--->Platform: Pad 3/4");
					qualityLevel = QualityLevel.HIGH;
				}
				else if ((screenInches>=5) ){
					print("--->Platform: Pad 2/mini");
					qualityLevel = QualityLevel.HIGH;
				}
				else if ((screenInches>=4)){
					// The 4 to 5 inch range is the only tall-screen case that gets STANDARD.
					print("--->Platform: iphone5");
					qualityLevel = QualityLevel.STANDARD;
				}
			}
			else
			{
				print("--->Platform: 1024 Android");
				qualityLevel = QualityLevel.STANDARD; 
			}
		}
		else
		{
			//android device
			print("--->Platform: Android");
			qualityLevel = QualityLevel.STANDARD; 
		}
		return qualityLevel;
	}

	/// <summary>
	/// Pauses the battle when the app loses focus in the "level" scene, but not while a revive
	/// video, the real-money shop, the end sequence, the revive screen or a dialog is showing, or
	/// when the game is already paused.
	/// </summary>
	private void OnApplicationFocus(bool focusStatus){
		if(MainMenu.persistentInstance != null)
			return;
		
		// All of these must be false, and focusStatus false, before pausing.
		if(Application.loadedLevelName == "level"
			&& !InGameUI.manager.freeReviveVideoisStarted
			&& !RealMoneyShopGUI.realShopIsOpen
			&& !Game.manager.endSequence.endSequenceIsVisible
			&& !BackButtonMenager.reviveScreenIsOn
			&& !BackButtonMenager.dialogBoxOnScreen
			&& !Game.manager.isPaused
			&& !focusStatus){
			
			
			
			InGameUI.manager.PauseIfGameNotInFokus(true);
			
		}
		
		
		
	}
	
    public bool cbShown = false;
	#region analytics
	
	
	[Inject]
	public IGameDB gdb { get; set; }
	
	/// <summary>
	/// Sends a "reviveReport" event with the sync ids and the revive choices of this attempt.
	/// </summary>
	public void AnalticsRevive(int lvl,bool videoAvailable, bool lifeAvailable,bool videoUsed,bool lifeUsed,bool iapBuy, int ReviveCounter, int popupType = 0){
		// True only when neither a video nor a life was used.
		bool nothingUsed = (!videoUsed && !lifeUsed);
		StartCoroutine(this.SendEvent("reviveReport", new Dictionary<string, object>{
			{"playerId", this.gdb.LoadSyncInfo("playerId")},
			{"createdDate", this.gdb.LoadSyncInfo("createdDate").Replace("\"", string.Empty)},
			{"configVersion", this.gdb.LoadSyncInfo("configVersion")},
			{"platform", "Android"},
			{"level", lvl},
			{"videoAvailable", videoAvailable},
			{"lifeAvailable", lifeAvailable},
			{"videoUsed", videoUsed},
			{"lifeUsed", lifeUsed},
			{"nothingUsed", nothingUsed},
			{"iapBuy", iapBuy},
			{"ReviveCounter", ReviveCounter},
			{"popupType", popupType}
		}));
	}

	public bool firstVisit = true;

	/// <summary>
	/// Sends a "levelReport" event and keeps the persisted firstVisit flag up to date.
	/// </summary>
	public void AnalyticsLevelFinished(int lvl, bool win, int score)
	{
		// Level 1 always reads victory index 1; any other level reads the current island's
		// location index.
		int index = lvl != 1 ? this.currentIsland.location.index : 1;
		// A win whose victory count is at most 1 counts as a first win.
		bool firstWin = win && strategy.worldState.numVictories[index] <= 1;
		int maxProgress = this.modelSync.GetMaxProgress();
		// firstTime holds when firstVisit is set and either a win came at the highest level
		// reached or the level is one past it.
		bool firstTime = (win && maxProgress == lvl || lvl == maxProgress + 1) && firstVisit;
		StartCoroutine(SendEvent("levelReport", new Dictionary<string, object>
		{
			{"playerId", this.gdb.LoadSyncInfo("playerId")},
			{"createdDate", this.gdb.LoadSyncInfo("createdDate").Replace("\"", string.Empty)},
			{"configVersion", this.gdb.LoadSyncInfo("configVersion")},
			{"platform", "Android"},
			{"level", lvl},
			{"firstTime", firstTime},
			{"firstWin", firstWin},
			{"win", win},
			{"lose", !win},
			{"score", 0}
		}));

		// Playing that frontier level clears firstVisit; a first win sets it back to true, so the
		// next new level is reported as first time again.
		if (win && maxProgress == lvl || lvl == maxProgress + 1) {
			this.firstVisit = false;
			TabTale.TTPlayerPrefs.SetValue("firstVisit", this.firstVisit);
		}
		if (firstWin)
		{
			this.firstVisit = true;
			TabTale.TTPlayerPrefs.SetValue("firstVisit", this.firstVisit);
		}
	}
	string analyticsURL = string.Empty;

	/// <summary>
	/// Coroutine that POSTs eventParams as JSON to the analytics base URL plus the event name, with
	/// the sync token and the gsdkVersion query value. It yields until the request finishes and
	/// does not inspect the response.
	/// </summary>
	IEnumerator SendEvent(string eventName, IDictionary<string, object> eventParams)
	{
		// The base URL is resolved once and reused for later events.
		if(string.IsNullOrEmpty(analyticsURL))
		{
			SetURL();
		}
		byte[] data = TabTale.StringExtensions.ToByteArray(LitJson.JsonMapper.ToJson(eventParams,false));
		var headers =  new Dictionary<string, string>();
		headers["token"] = gdb.LoadSyncInfo("token");
		headers["Content-Type"] = "application/json";
		headers["Content-Length"] = data.Length.ToString();
		
		// Example: with base B and event "levelReport" the request goes to
		// B/levelReport?gsdkVersion=0.0 when no version is configured.
		string url = analyticsURL+"/"+eventName+"?gsdkVersion="+GSDKversion();
		Debug.Log(string.Format("AnalyticEvent Sent to {1}, data: {0}", LitJson.JsonMapper.ToJson(eventParams,false),  url));
		WWW www = new WWW(url, data, headers);
		yield return www;
	}
	
	/// <summary>
	/// Resolves the analytics base from the "connection" configuration. Its "server" value names
	/// another key whose value is the base; when either is missing, a built-in base is used.
	/// "analytics" is then appended.
	/// </summary>
	private void SetURL()
	{
		TabTale.Data.DataElement connection = TabTale.GameApplication.GetConfiguration("connection");
		// A missing or null connection element also falls back to the built-in base.
		if(!connection.IsNull && connection.ContainsKey("server")){
			string server = (string)connection["server"];
			
			if(connection.ContainsKey(server)){
				
				analyticsURL= (string)connection[server];
				
			}else{
				
				analyticsURL= "https://analytics-server.example/";
				
			}
		}else{
			
			analyticsURL = "https://analytics-server.example/";
			
		}
		
		// Appended with no separator, so a configured base needs a trailing slash.
		analyticsURL = analyticsURL+"analytics";
	}
	
	/// <summary>
	/// Returns the configured gsdkVersion, or "0.0" when the connection config has none.
	/// </summary>
	private string GSDKversion()
	{
		TabTale.Data.DataElement connection = TabTale.GameApplication.GetConfiguration("connection");
		if(!connection.IsNull && connection.ContainsKey("gsdkVersion")){
			
			return (string)connection["gsdkVersion"];
		}
		
		return "0.0";
	}
	
	#endregion
	/// <summary>
	/// Debug helper that logs every island whose wave set spawns the named agent. The header is
	/// printed once, at the first hit.
	/// </summary>
	public void DebugWhereIsEnemy(string enemyAgentName)
	{
		bool found = false;
		string islandName = string.Empty;
		
		foreach (KeyValuePair<string, IslandDefinition> pair1 in Sheets.mapSheet.islandDefinitions)
		{
			foreach (WaveSet waveSet in Sheets.levelSheet.waveSets)
			{
				if (pair1.Value.waveSetName == waveSet.name)
				{
					foreach (Wave wave in waveSet.waves)
					{
						foreach (WaveGroup group in wave.groups)
						{
							foreach (SpawnDef spawn in group.spawns)
							{
								if (spawn.name == enemyAgentName)
								{
									if (!found)
									{
										Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ " + spawn.name);
										found = true;
									}
									// An island is logged only when it differs from the last one
									// logged, so several hits in the same island print one line.
									if (pair1.Key != islandName)
									{
										Debug.Log("+++++ Island name: " + pair1.Key + " - wave set: " + pair1.Value.waveSetName);
										islandName = pair1.Key;
									}
								}
							}
						}
					}
				}
			}
		}
		Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ ");
	}
	
	/// <summary>
	/// Sends GameAnalytics design events when a level ends, each named "category:world:level_NNN"
	/// plus an optional kind suffix. Counters of 0 are skipped. Tower health, minimal health and
	/// the last spawned wave are always sent. InGameUI.manager, Game.manager, WaveManager.manager
	/// and TutorialControl.shared must exist when it runs.
	/// </summary>
	private void SendGAEventsOnLevelEnd()
    {
        // Pads the level to three digits, for example 7 becomes "007".
        string islandNumberPadded = islandNumberOnTheBanner.ToString().PadLeft(3, '0');
        string worldId = gameAnalyticsEvents.getWorldID();
        float value = 0;
        string eventName = string.Empty;

        //----revive----
        value = InGameUI.manager.timesRevivedForGA;
        // Zero counts are skipped so unused features send no events.
        if (value > 0)
        {
            eventName = "revival:" + worldId + ":level_" + islandNumberPadded;
            GameAnalytics.NewDesignEvent(eventName, value);
        }
        value = InGameUI.manager.timesRevivedFreeVideoForGA;
        if (value > 0)
        {
            eventName = "revival_video:" + worldId + ":level_" + islandNumberPadded;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        //----Powers----
        value = InGameUI.manager.timesUsedPower1ForGA;
        if (value > 0)
        {
            eventName = "level_powers_used:" + worldId + ":level_" + islandNumberPadded + ":" + InGameUI.manager.usedPower1KindForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }
        value = InGameUI.manager.timesUsedPower2ForGA;
        eventName = "level_powers_used:" + worldId + ":level_" + islandNumberPadded + ":" + InGameUI.manager.usedPower2KindForGA;
        if (value > 0)
        {
            GameAnalytics.NewDesignEvent(eventName, value);
        }
        value = InGameUI.manager.timesUsedPower3ForGA;
        if (value > 0)
        {
            eventName = "level_powers_used:" + worldId + ":level_" + islandNumberPadded + ":" + InGameUI.manager.usedPower3KindForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        //----Floors----
        value = InGameUI.manager.timesUsedFloor1ForGA;
        if (value > 0)
        {
            eventName = "level_floor_built:" + worldId + ":level_" + islandNumberPadded + ":" + InGameUI.manager.usedFloor1KindForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }
        value = InGameUI.manager.timesUsedFloor2ForGA;
        if (value > 0)
        {
            eventName = "level_floor_built:" + worldId + ":level_" + islandNumberPadded + ":" + InGameUI.manager.usedFloor2KindForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }
        value = InGameUI.manager.timesUsedFloor3ForGA;
        if (value > 0)
        {
            eventName = "level_floor_built:" + worldId + ":level_" + islandNumberPadded + ":" + InGameUI.manager.usedFloor3KindForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        //----Upgraded Floors----
        value = InGameUI.manager.timesUpgradedFloor1ForGA;
        if (value > 0)
        {
            eventName = "level_floor_upgraded:" + worldId + ":level_" + islandNumberPadded + ":" + InGameUI.manager.upgradedFloor1KindForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }
        value = InGameUI.manager.timesUpgradedFloor2ForGA;
        if (value > 0)
        {
            eventName = "level_floor_upgraded:" + worldId + ":level_" + islandNumberPadded + ":" + InGameUI.manager.upgradedFloor2KindForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }
        value = InGameUI.manager.timesUpgradedFloor3ForGA;
        if (value > 0)
        {
            eventName = "level_floor_upgraded:" + worldId + ":level_" + islandNumberPadded + ":" + InGameUI.manager.upgradedFloor3KindForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        //----Collectables----
        value = InGameUI.manager.colectedCoinsForGA;
        if (value > 0)
        {
            eventName = "coins_collected:" + worldId + ":level_" + islandNumberPadded;
            GameAnalytics.NewDesignEvent(eventName, value);
        }
        value = InGameUI.manager.colectedGemsForGA;
        if (value > 0)
        {
            eventName = "gems_collected:" + worldId + ":level_" + islandNumberPadded;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        //----Rewards----
        value = InGameUI.manager.rewardedCoinsForGA;
        if (value > 0)
        {
            eventName = "coins_rewarded:" + worldId + ":level_" + islandNumberPadded;
            GameAnalytics.NewDesignEvent(eventName, value);
        }
        value = InGameUI.manager.rewardedGemsForGA;
        if (value > 0)
        {
            eventName = "gems_rewarded:" + worldId + ":level_" + islandNumberPadded;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        //----Tower health----
        float playerBaseHealth = Game.manager.theBase.traits.health;
        float playerMaxHealth = Game.manager.theBase.traits.baseHealth;

        // Remaining base health as a percentage. Example: 333 of 1000 gives 33.3, sent as 33 after
        // rounding.
        float playerHealthPercent = playerBaseHealth / playerMaxHealth * 100;
        // Health below zero after a defeat is clamped to 0.
        if (playerHealthPercent < 0)
            playerHealthPercent = 0;
        playerHealthPercent = Mathf.Round(playerHealthPercent);

        eventName = "tower_health:" + worldId + ":level_" + islandNumberPadded;
        GameAnalytics.NewDesignEvent(eventName, playerHealthPercent);

        //----Minimal health----
        eventName = "minimal_health:" + worldId + ":level_" + islandNumberPadded;
        GameAnalytics.NewDesignEvent(eventName, Game.manager.thePlayer.minHealthDurinLevelForGA);

        //----Last spawned wave----
        string waveSetNameForGA = HQ.center.currentWaveSet.name;
        // Spaces in the wave set name become underscores so the name fits into one event name
        // segment.
        waveSetNameForGA = waveSetNameForGA.Replace(" ", "_");
        eventName = "last_spawned_wave:" + worldId + ":level_" + islandNumberPadded + ":" + waveSetNameForGA;

        GameAnalytics.NewDesignEvent(eventName, WaveManager.manager.lastSpawnedWaveInWaveSetForGA);

        // Hero and level length events are sent through gameAnalyticsEvents.
        gameAnalyticsEvents.levelHero();

        gameAnalyticsEvents.levelLengthSend();
        #region tutorials anEvents
        //-Lvl 1-
        value = TutorialControl.shared.lvl1Tut1EventValueForGA;
        // Each tutorial step reports only when its value is above 0, under a category for the
        // level that holds that tutorial.
        if (value > 0)
        {
            eventName = "tutorial_level_1:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl1Tut1EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        value = TutorialControl.shared.lvl1Tut2EventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_level_1:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl1Tut2EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        value = TutorialControl.shared.lvl1Tut3EventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_level_1:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl1Tut3EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        value = TutorialControl.shared.lvl1Tut4EventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_level_1:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl1Tut4EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        value = TutorialControl.shared.lvl1Tut5EventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_level_1:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl1Tut5EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        value = TutorialControl.shared.lvl1Tut6EventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_level_1:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl1Tut6EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        value = TutorialControl.shared.lvl1Tut7EventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_level_1:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl1Tut7EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        //-Lvl 2-
        value = TutorialControl.shared.lvl2Tut1EventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_level_2:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl2Tut1EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        //-Lvl 3-
        value = TutorialControl.shared.lvl3Tut1EventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_level_3:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl3Tut1EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        value = TutorialControl.shared.lvl3Tut2EventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_level_3:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl3Tut2EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        //-Lvl 6-
        value = TutorialControl.shared.lvl6Tut1EventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_level_6:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl6Tut1EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        value = TutorialControl.shared.lvl6Tut2EventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_level_6:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl6Tut2EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        value = TutorialControl.shared.lvl6Tut3EventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_level_6:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl6Tut3EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        //-Lvl 17-
        value = TutorialControl.shared.lvl17Tut1EventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_level_17:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.lvl17Tut1EventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        //-Tips---
        value = TutorialControl.shared.tutYouAreHurtEventValueForGA;
        if (value > 0)
        {
            eventName = "tutorial_health:" + worldId + ":level_" + islandNumberPadded + ":" + TutorialControl.shared.tutYouAreHurtEventNameForGA;
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        #endregion tutorials anEvents
    }

}
