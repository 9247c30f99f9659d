/*
 * Initialize sizes each per-island array to the location count and sets owners from the island
 * definitions and the barons' start islands. It also takes the barons and the war flag from
 * HQ.center.mapState, and copyToMapState writes them back. baronStates holds the barons in
 * Strategist.ID order, so every method indexes it with the id cast to int. The copy constructor
 * clones every array and builds new BaronState objects, but it shares the locations list.
 */
using System.Collections.Generic;
using UnityEngine;

// The world the barons' strategy plays on: per-location arrays indexed by Location.index, and the barons.
public class StrategyWorldState
{
	/// <summary>
	/// startAttack sets the counter to this value, and each processAttack takes one off, so two
	/// calls bring it to 0.
	/// </summary>
	public const int attackTurns = 2;

	public List<Location> locations;
	public Strategist.ID[] owners;
	public Strategist.ID[] attackers;
	public int[] attackCounters;	// turns until the attacker takes the island, -1 when not under attack
	public int[] towerHeights;
	public int[] numVictories;
	public int[] numVisits;
	public bool[] inhabitable;	// conquered by the player at least once
	public List<BaronState> baronStates = new List<BaronState>();
	public bool warStarted = false;

	public StrategyWorldState()
	{
	}

	public StrategyWorldState(StrategyWorldState other)
	{
		locations = other.locations;
		owners = (Strategist.ID[])other.owners.Clone();
		attackers = (Strategist.ID[])other.attackers.Clone();
		attackCounters = (int[])other.attackCounters.Clone();
		towerHeights = (int[])other.towerHeights.Clone();
		numVictories = (int[])other.numVictories.Clone();
		numVisits = (int[])other.numVisits.Clone();
		inhabitable = (bool[])other.inhabitable.Clone();
		foreach (BaronState baronState in other.baronStates)
		{
			baronStates.Add(new BaronState(baronState));
		}
		warStarted = other.warStarted;
	}

	public void Initialize(List<Location> locations, int numBarons)
	{
		int n = locations.Count;
		this.locations = locations;
		owners = new Strategist.ID[n];
		attackers = new Strategist.ID[n];
		attackCounters = new int[n];
		towerHeights = new int[n];
		numVictories = new int[n];
		numVisits = new int[n];
		inhabitable = new bool[n];
		for (int i = 0; i < n; i++)
		{
			// The island named playerBase belongs to the player. Every other island takes its
			// owner from its island definition, and the loop below overwrites the owners of the
			// baron start islands.
			owners[i] = locations[i].name == "playerBase" ? Strategist.ID.PLAYER : Sheets.mapSheet.islandDefinitions[locations[i].name].owner;
			attackers[i] = Strategist.ID.UNDEFINED;
			// -1 means no attack, and isUnderAttack treats every value above it as an attack.
			attackCounters[i] = -1;
		}

		// the barons and the war as the map state keeps them; a baron never placed (-2) starts on his island
		warStarted = HQ.center.mapState.warStarted;
		baronStates.Clear();
		for (int i = 0; i < numBarons; i++)
		{
			Strategist.ID id = (Strategist.ID)i;
			// The map state's own BaronState objects are added, not copies, so changes made here
			// also show in the map state.
			BaronState baronState = HQ.center.mapState.baronStates[id];
			baronStates.Add(baronState);
			// Find gives null when no location has the baron's start island name, and such a baron
			// is neither placed nor made owner of any island.
			Location start = locations.Find(l => l.name == Sheets.mapSheet.baronDefs[id.ToString()].startIslandName);
			if (start != null)
			{
				// Any other locationIndex, including -1 for a dead baron, is kept as it is; the
				// start island is his either way.
				if (baronState.locationIndex == -2)
					placeAt(id, start);
				owners[start.index] = id;
			}
		}
	}

	// Before a save: the barons and the war go into the map state.
	public void copyToMapState(TabTale.MapStateModel mapState)
	{
		// Entries are replaced by baronID, and a map state entry with no matching baron here is
		// left as it was.
		foreach (BaronState baronState in baronStates)
			mapState.baronStates[baronState.baronID] = baronState;
		mapState.warStarted = warStarted;
	}

	// Owners

	public Strategist.ID getOwner(Location loc)
	{
		return owners[loc.index];
	}

	public void setOwner(int index, Strategist.ID owner)
	{
		owners[index] = owner;
	}

	public int getNumLocations()
	{
		return owners.Length;
	}

	public void markIslandInhabitableByBaronArmies(Location loc)
	{
		inhabitable[loc.index] = true;
	}

	public bool conqueredByPlayer(Location loc)
	{
		return inhabitable[loc.index];
	}

	public bool neverConqueredByPlayer(Location loc)
	{
		return !conqueredByPlayer(loc);
	}

	// Attacks

	public bool isUnderAttack(Location loc)
	{
		// A counter of 0 still counts as an attack: after startAttack and two processAttack calls
		// the counter is 0 and this returns true.
		return attackCounters[loc.index] > -1;
	}

	public int timeUntilAttack(Location loc)
	{
		return attackCounters[loc.index];
	}

	public void processAttack(Location loc)
	{
		attackCounters[loc.index]--;
	}

	public void startAttack(Strategist.ID attacker, int index)
	{
		attackers[index] = attacker;
		attackCounters[index] = attackTurns;
	}

	public void finishAttack(Location loc)
	{
		Strategist.ID attacker = attackers[loc.index];
		// Only a non-negative id indexes baronStates, so only a baron attacker gets flagged; any
		// other id just has the attack cleared.
		if ((int)attacker >= 0)
		{
			baronStates[(int)attacker].justFinishedAnAttack = true;
			baronStates[(int)attacker].attackingFromLocationIndex = -1;
		}
		attackers[loc.index] = Strategist.ID.UNDEFINED;
		attackCounters[loc.index] = -1;
	}

	public Strategist.ID getAttacker(Location loc)
	{
		return attackers[loc.index];
	}

	public void repellAttack(Location loc, Strategist.ID attacker, Strategist.ID owner, Location retreat)
	{
		finishAttack(loc);
		placeAt(attacker, retreat);
	}

	public void expelDefender(Location loc, Strategist.ID attacker, Strategist.ID owner, Location retreat)
	{
		placeAt(owner, retreat);
	}

	// Barons

	public List<Strategist.ID> getBarons(int index)
	{
		List<Strategist.ID> barons = new List<Strategist.ID>();
		// A dead baron has locationIndex -1, so for a real island index only live barons match.
		foreach (BaronState baronState in baronStates)
		{
			if (baronState.locationIndex == index)
			{
				barons.Add(baronState.baronID);
			}
		}
		return barons;
	}

	public void placeAt(Strategist.ID baronID, Location loc)
	{
		// baronIsAlive only checks locationIndex >= 0, so placing a baron also counts him as
		// alive.
		baronStates[(int)baronID].locationIndex = loc.index;
	}

	// The baron the player fights on this island: none, the one sitting there, or TWO_BARONS when they fight each other.
	public Strategist.ID pickBaronOpponent(Location loc)
	{
		List<Strategist.ID> barons = getBarons(loc.index);
		if (barons.Count == 0)
		{
			return Strategist.ID.UNDEFINED;
		}
		return barons.Count == 1 ? barons[0] : Strategist.ID.TWO_BARONS;
	}

	public void pissTheOwnerOff(Strategist.ID trespasser, int index)
	{
		// The owner's id is used as an index into baronStates, so the island must belong to a
		// baron.
		baronStates[(int)owners[index]].lastTrespasser = trespasser;
	}

	// The baron's own islands next to him that no other baron sits on.
	public List<Location> findRetreats(Strategist.ID baronID)
	{
		List<Location> retreats = new List<Location>();
		// The alive check also keeps locations from being indexed with -1 below.
		if ((int)baronID < 0 || !baronIsAlive(baronID))
		{
			return retreats;
		}
		foreach (Location neighbor in locations[baronStates[(int)baronID].locationIndex].neighbors)
		{
			// Example: a baron on an island with neighbours A and B, owning both, while another
			// baron sits on B, gets only A.
			if (owners[neighbor.index] == baronID && getBarons(neighbor.index).Count == 0)
			{
				retreats.Add(neighbor);
			}
		}
		return retreats;
	}

	public void killBaron(Strategist.ID baronID)
	{
		BaronState baronState = baronStates[(int)baronID];
		// handleRespawnCycle later puts him back at this index.
		baronState.diedAtLocationIndex = baronState.locationIndex;
		baronState.locationIndex = -1;
		baronState.health = 0;
		// Unity's integer Random.Range excludes its max, hence the +1: a min of 2 and a max of 4
		// give 2, 3 or 4 turns.
		baronState.RIPCounter = Random.Range(baronState.minTurnsToRestInPeace, baronState.maxTurnsToRestInPeace + 1);
	}

	public bool baronIsAlive(Strategist.ID baronID)
	{
		return baronStates[(int)baronID].locationIndex >= 0;
	}

	public bool isFighting(Strategist.ID baronID)
	{
		int index = baronStates[(int)baronID].locationIndex;
		return index >= 0 && attackCounters[index] > -1;
	}

	// A dead baron rests in peace, then is called back over maxTurnsToCome turns, and returns undead and stronger where he died.
	public bool handleRespawnCycle(Strategist.ID baronID)
	{
		BaronState baronState = baronStates[(int)baronID];
		baronState.justArrived = false;
		if (baronIsAlive(baronID))
		{
			return false;
		}
		if (baronState.baronIsRestingInPeace())
		{
			// The counter drops before the test. With RIPCounter 3, the third call reaches 0, sets
			// it to -1 and starts the resurrection count.
			if (--baronState.RIPCounter == 0)
			{
				baronState.RIPCounter = -1;
				baronState.startCountingForResurrection();
			}
			return false;
		}
		// A negative comingCounter means no return is pending. With 2, the first call leaves 1 and
		// returns false, and on the second call the baron returns.
		if (baronState.comingCounter < 0 || --baronState.comingCounter > 0)
		{
			return false;
		}
		baronState.comingCounter = -1;
		baronState.undead = true;
		baronState.justArrived = true;
		baronState.health = baronState.maxHealth;
		// Each return adds his definition's difficultyIncrease, which getBaronArmyDifficulty then
		// reports for the islands he owns.
		baronState.waveDifficultyParam += Sheets.mapSheet.baronDefs[baronID.ToString()].difficultyIncrease;
		baronState.locationIndex = baronState.diedAtLocationIndex;
		return true;
	}

	public float getBaronArmyDifficulty(Location loc)
	{
		Strategist.ID owner = owners[loc.index];
		// A baron owner gives his current waveDifficultyParam, and any negative owner id falls
		// back to the island definition's difficulty.
		if ((int)owner >= 0)
		{
			return baronStates[(int)owner].waveDifficultyParam;
		}
		return Sheets.mapSheet.islandDefinitions[loc.name].difficulty;
	}
}
