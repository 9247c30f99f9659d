/*
 * Runs the strategy map's turn loop. Initialize builds the locations from the map sheet and one
 * baron strategist per baron definition, then seeds worldState. While it is the barons' turn,
 * Update lets each baron think over several frames against imaginedWorldState, a copy of
 * worldState, and queues each chosen action as a ScheduledAction. When enough barons have moved,
 * the queue is applied to the real worldState and the turn passes to the player.
 * switchTurnTo(BARONS) resolves attacks and respawns and takes a fresh imagined copy, so it must
 * run before the barons think.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Strategy : MonoBehaviour {
	/// <summary>
	/// Adds up fractional baronsPerTurn across turns. With 0.5, the first barons' turn reaches 0.5
	/// and is skipped; the second reaches 1.0, resets to 0 and lets the barons move.
	/// </summary>
	float baronTurnParam;
	/// <summary>
	/// Keyed by island name from the map sheet. The locations list holds the same objects ordered
	/// by their assigned index, so locations[loc.index] is loc.
	/// </summary>
	public Dictionary<string, Location> namedLocations = new Dictionary<string, Location> ();
	public List<Location> locations = new List<Location> ();
	public Strategist playerStrategist = new Strategist(Strategist.ID.PLAYER);
	/// <summary>
	/// Indexed by baron ID cast to int, because calculateEnemyMove reads enemyStrategists[(int)
	/// enemyID].
	/// </summary>
	public List<Strategist> enemyStrategists = new List<Strategist>();
	/// <summary>
	/// The baron that is thinking now. It is set when that baron's imagining starts and reused on
	/// later frames until its action is chosen.
	/// </summary>
	public Strategist enemyStrategist;
	public static float maxStartBaronDifficulty = 0.5f;

	public float baronsPerTurn;

	bool calculatingBaronMove = false;
	/// <summary>
	/// Counts the barons handled in this turn, including dead barons that are skipped.
	/// </summary>
	int baronsMovedInThisTurn = 0;
	/// <summary>
	/// Stays -1 until Initialize reads the baron definitions.
	/// </summary>
	public int numBarons = -1;
	/// <summary>
	/// Position in baronOrder. It wraps to 0 at the end, so a later turn continues from the next
	/// baron in the order.
	/// </summary>
	int baronToMoveIndex = 0;
	List <int> baronOrder = new List<int>();

	// A main world state to be modified by the in-game actions

	public StrategyWorldState worldState = new StrategyWorldState ();
	// A private copy of the world state for the computer to imagine ahead in time

	public StrategyWorldState imaginedWorldState;
	/// <summary>
	/// Actions and announcements waiting to be applied. Entries marked definite survive
	/// clearScheduledActions.
	/// </summary>
	public List<ScheduledAction> scheduledActions = new List<ScheduledAction> ();

	public Strategist.Turn whoseTurn;

	void Start() {
	}

	//  Use this for initialization
	public void Initialize() {
		// takeOverIsland looks locations up through HQ.strategy, so this must be set before any
		// island changes hands.
		HQ.strategy = this;
		namedLocations.Clear ();
		locations.Clear ();
		baronOrder.Clear ();
		
		// Loop to create the locations
		foreach (KeyValuePair<string, IslandDefinition> entry in Sheets.mapSheet.islandDefinitions) {
			IslandDefinition islandDef = entry.Value;
			
			// Create the island
			Location loc;

			// If this isn't a named location yet, create it and add it to the lookup table
			if (!namedLocations.TryGetValue (entry.Key, out loc)) {
				loc = new Location(entry.Key);
			} else {
				
				Debug.Log("ERROR: location already exists");
			}
			namedLocations.Add (loc.name, loc);

			// Set its kind according to the file
			loc.isDragon = islandDef.isDragon;
			
			// Set its hardcodedness according to the file
			loc.scripted = islandDef.scripted;
		}
		// Indices follow the dictionary's enumeration order and address the world state's
		// per-location arrays, such as owners and towerHeights.
		int i = 0;
		foreach (KeyValuePair<string, Location> entry in namedLocations) {
			entry.Value.index = i;
			locations.Add(entry.Value);
			i++;
		}
		
		
		// Load the Baron Defs
		numBarons = Sheets.mapSheet.baronDefs.Count;
		for (int baronIndex = 0; baronIndex < numBarons; baronIndex++) {
			// Baron IDs are the enum values 0 to numBarons-1, which matches isBaron treating any
			// non-negative ID as a baron.
			Strategist.ID id = (Strategist.ID) baronIndex;
			StrategistBaron baron = new StrategistBaron(id);
			enemyStrategists.Add(baron);
			baronOrder.Add(baronIndex);
		}
		
		// By default every baron moves once per barons' turn. Values below 1 make Update skip
		// turns through baronTurnParam.
		baronsPerTurn = numBarons;
		
		worldState.Initialize(locations, numBarons);
	}
	
	
	
	// Getting rid of the Strategy Object and children, after exiting the game
	public void RemoveSelf(){
		Destroy(this);
	}
	
	/// <summary>
	/// These start at extreme values so that the first island read by calculateMinMaxY replaces
	/// both of them.
	/// </summary>
	float islandsMinY = 10000000;
	float islandsMaxY = -10000000;
	
	bool firstTurn = true;
	bool turnImaginingJustStarted = true;
	DateTime turnStart;
	
	TimeSpan maxThinkingLength = new TimeSpan(0, 0, 1);
	/// <summary>
	/// Offset that scheduleAction adds to lastPlannedTurn for actions planned for a later turn.
	/// </summary>
	TimeSpan nextTurnLength = new TimeSpan(0, 1, 0);
	DateTime lastPlannedTurn;
	
	bool turnImaginingFinished = false;
	
	int maxFutureTurns = 2;
	int currentTurn;

	public bool automaticWin = false;
	
	void Awake() {
	}

	// Update is called once per frame
	void Update() {
		switch (whoseTurn) {
			case Strategist.Turn.BARONS:
				// Runs once when a barons' turn begins. If baronsPerTurn is below 1, the turn is
				// skipped and the player gets control back until baronTurnParam reaches 1.
				if (!calculatingBaronMove) {
					if (baronsPerTurn < 1.0f) {
						baronTurnParam += baronsPerTurn;
						if (baronTurnParam < 1.0f) {
							applyScheduledActions();
							switchTurnTo(Strategist.Turn.PLAYER);
							return;
						} else {
							baronTurnParam = 0;
						}
					}
					calculatingBaronMove = true;
				}
				// Each frame works on a single baron. A baron that is dead in the imagined state
				// counts as moved at once. Otherwise calculateEnemyMove returns true only on the
				// frame when its action is scheduled.
				Strategist.ID currentBaronID = (Strategist.ID) baronOrder[baronToMoveIndex];
				if (!imaginedWorldState.baronIsAlive(currentBaronID) || calculateEnemyMove(currentBaronID)) {
					resetThinkingForNextBaron();
					baronsMovedInThisTurn += 1;
					baronToMoveIndex += 1;
					if (baronToMoveIndex == baronOrder.Count) {
						baronToMoveIndex = 0;
					}

					// With 3 barons, the turn ends after the third one moves. This turn's
					// scheduled actions then reach the real world before the player gets control.
					// Clearing calculatingBaronMove makes the next barons' turn check the skip
					// rule again.
					if (baronsMovedInThisTurn >= baronsPerTurn) {
						baronsMovedInThisTurn = 0; // for the next turn
						applyScheduledActions();
						switchTurnTo(Strategist.Turn.PLAYER);
						calculatingBaronMove = false;
					}
				}
				break;
			case Strategist.Turn.PLAYER:
				break;
		}
	}
	
	
	/// <summary>
	/// Builds the neighbor graph from each island object's MapIsland neighbor list. It looks
	/// neighbors up by GameObject name, which must match a location key. Because Location.connect
	/// ignores links that already exist, repeated calls add no duplicates.
	/// </summary>
	public void ConnectIslands () {
		foreach (KeyValuePair<string, Location> entry in namedLocations) {
			Location loc = entry.Value;
			
			if (loc.mapIsland != null){
				
				MapIsland myMapIsland = loc.mapIsland.GetComponent<MapIsland>();
				
				foreach (GameObject neighborObj in myMapIsland.neighbors){
					if (neighborObj != null){
						
						MapIsland otherMapIsland = neighborObj.GetComponent<MapIsland>();
						Location neighbor = namedLocations[otherMapIsland.name];
						
						Location.connect(loc, neighbor);
						
					}
				}
				
			}
			
		}
	}

	/// <summary>
	/// On the first map load, this only records the island height range, resets the turn counter
	/// and refreshes the visuals. On later loads it also passes the turn to the barons if the
	/// player holds it, and it may reopen the battle when a replay was requested.
	/// </summary>
	public void signalMapLoaded () {
		HQ.center.uiManager.makeShopAccessible();
		playerStrategist.surveySituation(worldState);
		Map map = HQ.center.uiManager.map.GetComponent<Map>();
		map.mapInitialized = true;

		// IF first turn, set the territory data to the game beginning state
		if (firstTurn) {
			firstTurn = false;
			firstMapLoadInitialization();

			// Update map visuals
			RefreshMapVisuals();
			if (HQ.center.uiManager.shopAccesible) {
				HQ.center.uiManager.refreshAllAlerts();
			}
			return;
		}
		
		// Following Initialization
		// Update map visuals
		RefreshMapVisuals ();
		
		HQ.center.uiManager.refreshAllAlerts ();
		if (whoseTurn == Strategist.Turn.PLAYER) {
			switchTurnTo (Strategist.Turn.BARONS);
		}

		// do we need to do a replay?
		if (HQ.center.playerRequestedReplay) {
			if (HQ.center.numFloorsEnabled < 4 && HQ.center.numPowersEnabled < 4){
				HQ.center.uiManager.goToBattleAndDontLookBack();
			} else {
				HQ.center.uiManager.showBattleScreen ();
			}
		}
		
	}

	public void firstMapLoadInitialization () {
		calculateMinMaxY ();
		currentTurn = 0;
	}

	/// <summary>
	/// Reconnects the islands first, then refreshes every location whose island object has a
	/// MapIsland component.
	/// </summary>
	public void RefreshMapVisuals () {
		ConnectIslands();
		foreach (Location loc in locations) {
			GameObject islandObj = locations [loc.index].mapIsland;
			if (islandObj != null) {
				MapIsland mapIsland = islandObj.GetComponent<MapIsland> ();
				if (mapIsland != null){
					mapIsland.RefreshVisuals ();
				}
			}
		}
	}
	
	/// <summary>
	/// Only ever widens the stored range, and it skips locations that have no island object.
	/// </summary>
	public void calculateMinMaxY() {
		foreach (Location loc in locations) {
			GameObject islandObj = loc.mapIsland;
			if (islandObj == null) {
				continue;
			}
			
			float y = islandObj.transform.localPosition.y;
			
			if (y > islandsMaxY) {
				islandsMaxY = y;
			}
			if (y < islandsMinY) {
				islandsMinY = y;
			}
		}
	}
	
	/// <summary>
	/// Maps a height linearly into the stored range. With a minimum of 0 and a maximum of 200, y =
	/// 50 gives 0.25. calculateMinMaxY must have run first.
	/// </summary>
	public float getIslandDifficultyParamByHeight(float y) {
		return (y - islandsMinY) / (islandsMaxY - islandsMinY);
	}
	
	public float getIslandDifficultyParamFromFile(string name){
		return Sheets.mapSheet.islandDefinitions [name].difficulty;
	}
	
	public bool isBaron(Strategist.ID strategistID) {
		return (int) strategistID >= 0;
	}
	
	
	

	//Inquiry messages (Getters)
	
	
	
	public void tickAttackCounters(StrategyWorldState worldState, bool imaginary){
		// Advances every ongoing attack by one step and resolves the attacks whose countdown
		// reaches 0. When imaginary is true, it changes only the given state and skips the visual
		// refreshes and takeOverIsland. It first clears every baron's justFinishedAnAttack flag.
		foreach (BaronState baronState in worldState.baronStates){
			baronState.justFinishedAnAttack = false;
		}
		foreach (Location loc in locations) {
			// If the island is under attack, decrement the countdown timer
			if (worldState.isUnderAttack (loc)) {
				// processAttack runs only while the countdown is positive. A countdown that
				// reaches 0 here is resolved just below, in the same tick.
				if (worldState.timeUntilAttack (loc) > 0) {
					worldState.processAttack (loc);
					if (!imaginary){
						if (loc.mapIsland != null){
							loc.mapIsland.GetComponent<MapIsland>().RefreshVisuals();
						}
					}
				}
				
				// If it just hit 0, then have the invader conquer it
				if (worldState.timeUntilAttack (loc) == 0) {
					Strategist.ID attackerID = worldState.attackers [loc.index];
					Strategist.ID ownerID = worldState.owners [loc.index];
					string attackerName = Sheets.mapSheet.baronDefs [attackerID.ToString()].name.ToUpper();
					string ownerName = ownerID == Strategist.ID.PLAYER? "YOUR": Sheets.mapSheet.baronDefs [ownerID.ToString()].name.ToUpper();
					bool nobodyKilled = false;

					// if the owner has another baron sitting on the island
					if (worldState.getBarons(loc.index).Count == 2){
						// see if the owner has any non-occupied adjacent islands to retreat
						int attackTasteAdded = 0;
						List<Location> ownersRetreatChoices = worldState.findRetreats(ownerID);
						List<Location> enemysRetreatChoices = worldState.findRetreats(attackerID);
						if (ownersRetreatChoices.Count == 0) {
							if (enemysRetreatChoices.Count > 0){
								attackTasteAdded = 1;
							} else {
								worldState.killBaron(attackerID);
								worldState.finishAttack(loc);
								HQ.center.uiManager.announce(ownerName + " KILLED  " + attackerName + "!", loc.mapIsland.name, Alert.Kind.MAP);
								if (!imaginary){
									RefreshMapVisuals();
								}
								continue;
							}
						}

						if (attackTasteAdded == 1) {
							List<Location> chosen_questionable_locs = new List<Location>(enemysRetreatChoices);
							// The int overload of Random.Range excludes its upper bound, so every
							// index in the list can be picked.
							Location chosenLoc = chosen_questionable_locs[UnityEngine.Random.Range(0, chosen_questionable_locs.Count)];
							worldState.repellAttack(loc, attackerID, ownerID, chosenLoc);
							if (!imaginary){
								RefreshMapVisuals();
							}
							continue;

						} else {
							List<Location> chosen_questionable_locs = new List<Location>(ownersRetreatChoices);
							Location chosenLoc = chosen_questionable_locs[UnityEngine.Random.Range(0, chosen_questionable_locs.Count)];
							worldState.expelDefender(loc, attackerID, ownerID, chosenLoc);
						}


					}


					// Imagined ticks only set the owner and end the attack. The real path goes
					// through takeOverIsland, which also updates structures, dragons, the map
					// state and events.
					if (imaginary) {
						worldState.setOwner(loc.index, attackerID);
						worldState.finishAttack(loc);
					} else {
						takeOverIsland(worldState, loc.name, attackerID);
						if (ownerID != Strategist.ID.PLAYER){
							ownerName += "'S";
						}
						if (!nobodyKilled) {
							if (ownerID == Strategist.ID.PLAYER) {
								HQ.center.uiManager.announce(attackerName + " CONQUERED " + ownerName + " ISLAND!", loc.mapIsland.name, Alert.Kind.MAP);
							}
						}
					}
				}
			}
		}
	}
	
	public void awakeGodOfWar () {
		worldState.warStarted = true;
	}
	
	//Commands
	
	public void resetThinkingForNextBaron () {
		// Makes calculateEnemyMove start a fresh survey for the baron on its next call.
		turnImaginingJustStarted = true;
		turnImaginingFinished = false;
	}
	
	/// <summary>
	/// Also clears calculatingBaronMove, so the next Update checks the skip rule again before any
	/// baron thinks.
	/// </summary>
	public void resetThinkingForNextFutureTurn () {
		calculatingBaronMove = false;
		turnStart = DateTime.Now;
		resetThinkingForNextBaron();
	}
	
	bool enemyThinkingTimeUp () {
		return false;
	}

	//Actions
	//For Enemies...
	public void takeOverIsland(StrategyWorldState worldState, string name, Strategist.ID newOwner) {
		// takeOverStructure compares the new owner with the owner stored in this component's
		// worldState, so it has to run before setOwner changes that owner.
		Location loc = HQ.strategy.namedLocations [name];
		
		takeOverStructure (loc.name, newOwner);
		worldState.setOwner (loc.index, newOwner);
		worldState.finishAttack (loc);

		if (Sheets.mapSheet.islandDefinitions [name].isDragon) {
			takeOverDragon (name, newOwner);
		}
		
		HQ.center.mapState.islands [name].ChangeOwner (newOwner);
		EventManager.manager.structureOwnerChanged.Invoke (loc);
		// When a baron gains the island, the player strategist surveys the changed state again.
		if (isBaron (newOwner)) {
			playerStrategist.surveySituation (worldState);
		}
		
		RefreshMapVisuals ();
		
		if (automaticWin) {
			foreach (Location l in locations) {
				MapIsland isl = l.mapIsland.GetComponent<MapIsland> ();
				if (isl != null) {
					isl.RefreshVisuals();
				}
				
			}
		}
		
		
	}

	void takeOverDragon(string islandName, Strategist.ID newOwner) {
		
		// When the player becomes the owner, the island's dragon is marked available, or a new
		// BredDragon is added if the player has none by that name. When a baron takes the island,
		// an existing entry becomes unavailable and no new entry is added.
		DragonDef street_dragon = Sheets.mapSheet.getDragon (islandName);
		if (street_dragon == null) { return; }
		
		bool already_had_it = false;
		foreach (BredDragon def in HQ.center.mapState.dragons) {
			if (def.name == street_dragon.name) {
				
				// HACK - Need to remove dragons available in game that player/enemy owns/lost
				def.available = (newOwner == Strategist.ID.PLAYER);
				already_had_it = true;
			}
		}
		
		if (!already_had_it && newOwner == Strategist.ID.PLAYER) {
			BredDragon d = new BredDragon (street_dragon.name);
			HQ.center.mapState.dragons.Add(d);
		}
	}

	/// <summary>
	/// Tracks the player's count of each structure. The count goes up by 1 when the player gains
	/// the island from someone else, down by 1 when the player loses it, and stays the same
	/// otherwise, such as when one baron takes an island from another. A StructureState is created
	/// on first use, and the change is applied to it.
	/// </summary>
	void takeOverStructure(string islandName, Strategist.ID newOwner) {
		Location loc = namedLocations [islandName];
		StructureDef structDef = loc.structure;
		if (structDef == null) { return; }

		int change = 0;
		if (newOwner == Strategist.ID.PLAYER) {
			change = worldState.getOwner(loc) == Strategist.ID.PLAYER? 0: 1;
		} else if (worldState.getOwner(loc) == Strategist.ID.PLAYER) {
			change = -1;
		}
		StructureState structState;
		HQ.center.mapState.structures.TryGetValue(structDef.name, out structState);
		if (structState == null) {
			structState = new StructureState(structDef.name);
			HQ.center.mapState.structures[structDef.name] = structState;
		}
		structState.amount += change;
	}

	/// <summary>
	/// Searches in linear order and returns the first definition born on this island, or null if
	/// there is none.
	/// </summary>
	public DragonDef getDragonDef(string islandName) {
		foreach (KeyValuePair<string, DragonDef> entry in Sheets.mapSheet.dragonDefs) {
			DragonDef d = entry.Value;
			if (d != null && d.birthIslandName == islandName) {
				return d;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Works on a copy and replaces worldState at the end, then refreshes the island that was left
	/// and the target island. A baron records its old location as attackingFromLocationIndex and is
	/// then placed on the target. ATTACK starts a countdown. CLAIM takes the island over only if
	/// the actor does not already own it. SPAWN_BARON changes nothing beyond the placement.
	/// </summary>
	void applyActionToRealWorld(StrategistAction action, StrategyWorldState currentWorldState) {
		StrategyWorldState mutableWS = new StrategyWorldState(currentWorldState);
		
		int prevLocationIndex = -1;
		
		if (isBaron(action.strategistID)) {
			BaronState baronState = mutableWS.baronStates[(int) action.strategistID];
			baronState.attackingFromLocationIndex = baronState.locationIndex;
			prevLocationIndex = baronState.locationIndex;
			mutableWS.placeAt(action.strategistID, action.targetLocation);
		}

		if (action.kind == StrategistAction.Kind.ATTACK) {
			mutableWS.startAttack(action.strategistID, action.targetLocation.index);
		} else if (action.kind == StrategistAction.Kind.CLAIM) {
			if (mutableWS.getOwner(action.targetLocation) != action.strategistID) {
				takeOverIsland(mutableWS, action.targetLocation.name, action.strategistID);
			}
		} else if (action.kind == StrategistAction.Kind.SPAWN_BARON) {
			
		}
		
		worldState = mutableWS;
		// The index stays -1 for actions that are not a baron's, so only the target island is
		// refreshed.
		if (prevLocationIndex != -1 && locations[prevLocationIndex].mapIsland != null) {
			MapIsland MapIsl = locations[prevLocationIndex].mapIsland.GetComponent<MapIsland>();
			MapIsl.RefreshVisuals();
		}
		if (action.targetLocation.mapIsland != null) {
			
			MapIsland MapIsl = action.targetLocation.mapIsland.GetComponent<MapIsland>();
			MapIsl.RefreshVisuals();
		}
	}


	/// <summary>
	/// Collects the indices of non-empty floors from the highest index down, so removing one never
	/// shifts an index that is still waiting to be removed. Floors are removed one at a time until
	/// no more remain than the island's tower height. For example, 5 decorated floors and a height
	/// of 3 remove the two decorated floors with the highest indices.
	/// </summary>
	public void removeExcessFloors (Location loc) {

		TowerDefinition tower = HQ.center.mapState.islands [loc.name].myTower;
		List<int> decorationIndices = new List<int> ();
		for (int i = tower.floors.Count - 1; i >= 0; i--) {
			if (tower.floors[i].kind != Floor.Kind.NONE) {
				decorationIndices.Add(i);
			}
		}

		int numRemovable = 1;
		int removalIndexIndex = 0;
		int decorCount = decorationIndices.Count;
		while (decorCount > worldState.towerHeights[loc.index]) {
			int range = decorCount >= numRemovable? numRemovable: decorCount;
			for (int i = range; i > 0; i--) {
				tower.floors.RemoveAt(decorationIndices[removalIndexIndex]);
				removalIndexIndex++;
				decorCount--;
			}
		}
	}
	
	/// <summary>
	/// Called before the action is applied, so it describes the target as it was. A CLAIM, or an
	/// attack on an island the player does not own, returns an empty string, which
	/// applyScheduledActions treats as no announcement. On a player island where one baron is
	/// present, the message names that baron as challenged.
	/// </summary>
	string getAnnouncement(StrategistAction action, StrategyWorldState imaginedWorldState) {
		string myName = Sheets.mapSheet.baronDefs [action.strategistID.ToString ()].name.ToUpper ();
		if (action.kind == StrategistAction.Kind.CLAIM) {
			return string.Empty;
		} else if (action.kind == StrategistAction.Kind.ATTACK) {
			Strategist.ID otherID = imaginedWorldState.getOwner(action.targetLocation);
			string isl = otherID == Strategist.ID.PLAYER? "YOUR ISLAND": Sheets.mapSheet.baronDefs[otherID.ToString()].name.ToUpper() + "'S ISLAND";
			string ann = string.Empty;
			if (otherID == Strategist.ID.PLAYER) {
				if (imaginedWorldState.getOwner(action.targetLocation) == Strategist.ID.PLAYER && imaginedWorldState.towerHeights[action.targetLocation.index] == 0) {
					ann = myName + " HAS ATTACKED " + isl + "!";
				} else if (imaginedWorldState.getBarons(action.targetLocation.index).Count == 1) {
					ann = myName + " HAS CHALLENGED " + Sheets.mapSheet.baronDefs[imaginedWorldState.getBarons(action.targetLocation.index)[0].ToString()].name.ToUpper() + "!";
				} else {
					ann = myName + " HAS ATTACKED " + isl + "!";
				}
			}
			return ann;
		} else if (action.kind == StrategistAction.Kind.SPAWN_BARON) {
			return myName + " IS BACK FROM THE DEAD, STRONGER THAN EVER!";
		} else {
			return myName + " HAS DONE SOMETHING THAT'S NOT CODED YET!";
		}

	}

	/// <summary>
	/// Keeps only the definite entries, dropping the barons' tentative plans at the start of each
	/// barons' turn.
	/// </summary>
	void clearScheduledActions() {
		List<ScheduledAction> stillScheduled = new List<ScheduledAction>();
		foreach (ScheduledAction schedAct in scheduledActions) {
			if (schedAct.definite) {
				stillScheduled.Add(schedAct);
			}
		}
		scheduledActions = stillScheduled;
	}

	private void handleAllBaronRespawnCyclesWithAnnouncements() {
		for (int i = 0; i < numBarons; i++) {
			handleRespawnCycleWithAnnouncement((Strategist.ID) i);
		}
	}
	
	/// <summary>
	/// Advances the baron's respawn countdown in the real world state. While the baron is dead and
	/// the counter is positive, it queues a definite entry that only makes an announcement. A baron
	/// that has just arrived gets a definite SPAWN_BARON action at its new location.
	/// </summary>
	private void handleRespawnCycleWithAnnouncement(Strategist.ID baronID) {
		BaronState baronState = worldState.baronStates[(int) baronID];
		var respawned = worldState.handleRespawnCycle(baronID);
		if (!worldState.baronIsAlive(baronID)) {
			if (baronState.comingCounter >= 0) {
				int turnsToCome = baronState.comingCounter;
				string apology = "";
				// At the full countdown, the message is a hint rather than a turn count. Otherwise
				// a counter of 3 reads "... resurrected in 3 turns!".
				if (turnsToCome == baronState.maxTurnsToCome) {
					apology = "A person in a cloak has been asking around for a necromancer...";
				} else {
					apology = Sheets.mapSheet.baronDefs[baronID.ToString()].name + " will be resurrected in " + (turnsToCome == 1? " the next turn!": (turnsToCome.ToString() + " turns!"));
				}
				if (turnsToCome > 0) {
					scheduleAction(null, currentTurn, apology, true);
				}
			}
		} else if (baronState.justArrived) {
			string spawnMessage = Sheets.mapSheet.baronDefs[baronID.ToString()].name.ToUpper() + " has returned from the land of the dead!";
			Location loc = locations[baronState.locationIndex];
			StrategistAction spawn = new StrategistAction(baronID, StrategistAction.Kind.SPAWN_BARON, loc);
			scheduleAction(spawn, currentTurn, spawnMessage, true);
		}
	}
	
	public Location getBaronLocation (StrategyWorldState worldState, Strategist.ID baronID) {
		int locIndex = worldState.baronStates [(int) baronID].locationIndex;
		// A locationIndex of -1 marks a dead baron.
		if (locIndex == -1) { // Is Dead
			return null;
		} else { // Alive and available
			
			return locations[locIndex]; 
		}
	}
	
	// Called when a strategist finishes choosing his action
	public void switchTurnTo(Strategist.Turn whoseTurn){
		
		if (this.whoseTurn == whoseTurn) {
			Debug.Log("ERROR: switching turn to current player!");
		}
		
		this.whoseTurn = whoseTurn;
		
		// Attacks are resolved and respawns queued on the real state before imaginedWorldState is
		// copied from it, so the barons plan from the updated state.
		if (whoseTurn == Strategist.Turn.BARONS) {
			tickAttackCounters (worldState, false);
			clearScheduledActions();
			handleAllBaronRespawnCyclesWithAnnouncements();
			lastPlannedTurn = DateTime.Now;
			resetThinkingForNextFutureTurn();
			imaginedWorldState = new StrategyWorldState (worldState);
		} else if (whoseTurn == Strategist.Turn.PLAYER) {
			// currentTurn advances only when the player gets the turn, so every action in one
			// barons' turn shares one turn number.
			currentTurn += 1;
			playerStrategist.surveySituation(worldState);
		} else {
			Debug.Log ("ERROR: switching to no player!");
		}
		
	}
	
	/// <summary>
	/// Actions for the current turn start now. Actions for other turns are chained nextTurnLength
	/// after the last planned start. Either way, lastPlannedTurn moves to the new start.
	/// </summary>
	void scheduleAction (StrategistAction action, int plannedTurn, string announcementText, bool definite) {
		DateTime start;
		if (plannedTurn == currentTurn) {
			start = DateTime.Now;
		} else {
			start = lastPlannedTurn + nextTurnLength;	//schedule the chosen action for the next X seconds in the future.
		}
		ScheduledAction schedAct = new ScheduledAction(action, plannedTurn, start, announcementText, definite);
		scheduledActions.Add(schedAct);
		lastPlannedTurn = start;
	}
	
	// Called when it is the enemy's move
	bool calculateEnemyMove(Strategist.ID enemyID) {
		// Spreads one baron's thinking over several frames. The first call surveys, lists the
		// actions and runs one evaluation pass. Later calls keep evaluating until
		// evaluateAvailableActions reports it is done. The call after that applies the best action
		// to imaginedWorldState, so later barons plan around it, and schedules it. Only that last
		// call returns true.
		if (turnImaginingJustStarted) {
			turnImaginingJustStarted = false;
			enemyStrategist = enemyStrategists[(int) enemyID];
			enemyStrategist.surveySituation(imaginedWorldState);
			enemyStrategist.findAvailableActions(imaginedWorldState);
			turnImaginingFinished = enemyStrategist.evaluateAvailableActions(imaginedWorldState);
			return false;
		} else if (!turnImaginingFinished && !enemyThinkingTimeUp()) {
			turnImaginingFinished = enemyStrategist.evaluateAvailableActions(imaginedWorldState);
			return false;
		} else {
			StrategistAction chosenAction = enemyStrategist.chooseBestActionSoFar();
			if (chosenAction != null) {
				
				// Check for a relevant visualization message
				string announcement = getAnnouncement(chosenAction, imaginedWorldState);
				imaginedWorldState = enemyStrategist.applyAction(chosenAction, imaginedWorldState);
				
				// Save it, to be applied to the real world when it is time.
				scheduleAction(chosenAction, currentTurn, announcement, false);
			}
			
			return true; // Turn is finished
		}
	}
	
	
	/// <summary>
	/// Sorts with ScheduleSorter, then removes entries from the front while their turn is not after
	/// currentTurn. Entries for later turns stay queued. Entries with no action only make their
	/// announcement, with an empty island name.
	/// </summary>
	void applyScheduledActions () {
		scheduledActions.Sort(new ScheduleSorter());
		while (scheduledActions.Count > 0 && scheduledActions[0].turn <= currentTurn) {
			ScheduledAction sched = scheduledActions[0];
			scheduledActions.RemoveAt(0);
			if (sched.action != null) {
				applyActionToRealWorld(sched.action, worldState);
			}
			GameObject targetIsland = (sched.action != null)? sched.action.targetLocation.mapIsland: null;
			string targetName = (targetIsland != null)? targetIsland.name: string.Empty;
			if (sched.announcementText != string.Empty) {
				HQ.center.uiManager.announce(sched.announcementText, targetName, Alert.Kind.MAP);
			}
		}
	}
}
