/*
 * Holds one map island's saved state and mirrors it into the shared strategy world state. Setup
 * looks up the island's definition by name. When no tower was loaded, it clones the island's own
 * tower definition, or the game's default one. PostLoad simply runs Setup after loading.
 * copyFromWorldState and copyToWorldState move the per-island fields through the arrays of
 * HQ.strategy.worldState, at the index of the island's named location. ToJson writes those fields
 * together with supplies and the tower, and leaves out the location and the definition.
 */
using UnityEngine;
using LitJson;

// The saved state of a map island; it carries the island's share of the strategy world state between sessions.
public class IslandState
{
	public string name;
	[JsonIgnore]
	public Location location;
	[JsonIgnore]
	public IslandDefinition myDefinition;
	public TowerDefinition myTower;

	public Strategist.ID owner = Strategist.ID.NEUTRAL;
	public Strategist.ID attacker = Strategist.ID.UNDEFINED;
	public int attackCounter = -1;
	public int towerHeight;
	public int numVictories;
	public int numVisits;
	public bool conqueredByPlayer;

	public float supplies;
	public bool readyToCollect;

	public void Setup()
	{
		myDefinition = Sheets.mapSheet.islandDefinitions[name];
		if (myTower == null)
		{
			TowerDefinition tower;
			if (!Sheets.mapSheet.mapDefinitions.TryGetValue(name, out tower))
			{
				tower = Sheets.gameSheet.towerDefinition;
			}
			myTower = tower.Clone();
			// The tower takes the island's name even when it comes from the game's default
			// definition.
			myTower.name = name;
		}
	}

	public void PostLoad()
	{
		Setup();
	}

	// Supplies pile up on the player's islands until the mine is full.
	public void AddTime(float time)
	{
		if (owner == Strategist.ID.PLAYER)
		{
			// Supplies are capped at maxSupplies: with a cap of 100, supplies of 95 and time of
			// 10, supplies become 100 and readyToCollect turns true. A cap of 0 never makes the
			// island ready.
			supplies = Mathf.Min(supplies + time, myDefinition.maxSupplies);
			readyToCollect = myDefinition.maxSupplies > 0 && supplies >= myDefinition.maxSupplies;
		}
	}

	public void ChangeOwner(Strategist.ID newOwner)
	{
		owner = newOwner;
	}

	public void copyFromWorldState()
	{
		StrategyWorldState world = HQ.strategy.worldState;
		int i = HQ.strategy.namedLocations[name].index;
		owner = world.owners[i];
		attacker = world.attackers[i];
		attackCounter = world.attackCounters[i];
		towerHeight = world.towerHeights[i];
		numVictories = world.numVictories[i];
		numVisits = world.numVisits[i];
		conqueredByPlayer = world.inhabitable[i];
	}

	public void copyToWorldState()
	{
		StrategyWorldState world = HQ.strategy.worldState;
		int i = HQ.strategy.namedLocations[name].index;
		world.owners[i] = owner;
		world.attackers[i] = attacker;
		world.attackCounters[i] = attackCounter;
		world.towerHeights[i] = towerHeight;
		world.numVictories[i] = numVictories;
		world.numVisits[i] = numVisits;
		world.inhabitable[i] = conqueredByPlayer;
	}

	public void ToJson(JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("name");
		writer.Write(name);
		writer.WritePropertyName("owner");
		writer.Write((int)owner);
		writer.WritePropertyName("attacker");
		writer.Write((int)attacker);
		writer.WritePropertyName("attackCounter");
		writer.Write(attackCounter);
		writer.WritePropertyName("towerHeight");
		writer.Write(towerHeight);
		writer.WritePropertyName("numVictories");
		writer.Write(numVictories);
		writer.WritePropertyName("numVisits");
		writer.Write(numVisits);
		writer.WritePropertyName("conqueredByPlayer");
		writer.Write(conqueredByPlayer);
		writer.WritePropertyName("supplies");
		writer.Write(supplies);
		writer.WritePropertyName("myTower");
		myTower.ToJson(writer);
		writer.WriteObjectEnd();
	}
}
