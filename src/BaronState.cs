/*
 * Holds the changing per-turn state of one baron: location, health, power, undead status,
 * resurrection counters and the last strategists it fought. The copy constructor duplicates it,
 * Initialize resets part of it from the baron's definition, and ToJson writes every field as one
 * JSON object. Location fields and counters start at -1.
 */
using System;
using UnityEngine;

[Serializable]

public class BaronState
{
	public Strategist.ID baronID;

	public int locationIndex = -1;

	public int health;
	public int maxHealth;

	public float powerLevel = 1.0f;

	public float waveDifficultyParam;

	public bool undead = false;

	public bool justArrived;
	public bool justFinishedAnAttack;

	public int diedAtLocationIndex = -1;

	public int maxTurnsToRestInPeace = 8;
	public int minTurnsToRestInPeace = 2;
	public int maxTurnsToCome = 3;

	/// <summary>
	/// Both counters start at -1, and baronIsRestingInPeace treats any other RIPCounter value as
	/// resting.
	/// </summary>
	public int RIPCounter = -1;
	public int comingCounter = -1;

	public int attackingFromLocationIndex = -1;

	public Strategist.ID lastVictim = Strategist.ID.UNDEFINED;
	public Strategist.ID lastTrespasser = Strategist.ID.UNDEFINED;

	public BaronState()
	{
	}
	
	/// <summary>
	/// Copies all eighteen fields one by one; a field added to the class that is left out here
	/// falls back to its default in the copy.
	/// </summary>
	public BaronState(BaronState originalState)
	{
		this.baronID = originalState.baronID;
		this.locationIndex = originalState.locationIndex;
		this.health = originalState.health;
		this.maxHealth = originalState.maxHealth;
		this.powerLevel = originalState.powerLevel;
		this.waveDifficultyParam = originalState.waveDifficultyParam;
		this.undead = originalState.undead;
		this.diedAtLocationIndex = originalState.diedAtLocationIndex;
		this.maxTurnsToCome = originalState.maxTurnsToCome;
		this.maxTurnsToRestInPeace = originalState.maxTurnsToRestInPeace;
		this.minTurnsToRestInPeace = originalState.minTurnsToRestInPeace;
		this.RIPCounter = originalState.RIPCounter;
		this.comingCounter = originalState.comingCounter;
		this.justArrived = originalState.justArrived;
		this.attackingFromLocationIndex = originalState.attackingFromLocationIndex;
		this.justFinishedAnAttack = originalState.justFinishedAnAttack;
		this.lastVictim = originalState.lastVictim;
		this.lastTrespasser = originalState.lastTrespasser;
	}

	
	/// <summary>
	/// Resets only identity, location, health, power, difficulty, undead and death location; the
	/// turn counters, flags, attack origin and last victim and trespasser keep their current
	/// values.
	/// </summary>
	public void Initialize(Strategist.ID baronID)
	{
		this.baronID = baronID;

		// Uses -2, a value distinct from the field default of -1.
		this.locationIndex = -2;

		// Looks up the definition by the ID's enum name, so BARON_2 reads the "BARON_2" entry, and
		// the baron starts at full health.
		this.maxHealth = Sheets.mapSheet.baronDefs[this.baronID.ToString()].startHealth;
		this.health = this.maxHealth;

		this.powerLevel = 1.0f;
		this.waveDifficultyParam = Sheets.mapSheet.baronDefs[this.baronID.ToString()].startDifficulty;

		this.undead = false;

		this.diedAtLocationIndex = -1;
	}


	public void startCountingForResurrection()
	{
		// Starts the countdown at maxTurnsToCome, which is 3 unless changed.
		comingCounter = maxTurnsToCome;
	}


	public bool baronIsRestingInPeace()
	{
		return RIPCounter != -1;
	}
	

	public void ToJson(LitJson.JsonWriter writer)
	{
		writer.WriteObjectStart();
	
			// #####################  BARONID  #####################
	
			writer.WritePropertyName("baronID");
			// Enum IDs are written as integers, so UNDEFINED is stored as -3 and BARON_0 as 0, and
			// a reader has to cast them back.
			writer.Write((int)this.baronID);
	
			// #####################  LOCATION INDEX  #####################
		
			writer.WritePropertyName("locationIndex");
			writer.Write(this.locationIndex);

			// #####################  HEALTH  #####################
		
			writer.WritePropertyName("health");
			writer.Write(this.health);
        
			writer.WritePropertyName("maxHealth");
			writer.Write(this.maxHealth);

			// #####################  POWER LEVEL  #####################
		
			writer.WritePropertyName("waveDifficultyParam");
			writer.Write(this.waveDifficultyParam);

			writer.WritePropertyName("powerLevel");
			writer.Write(this.powerLevel);

			// #####################  UNDEAD  #####################
		
			writer.WritePropertyName("undead");
			writer.Write(this.undead);

			writer.WritePropertyName("diedAtLocationIndex");
			writer.Write(this.diedAtLocationIndex);

			writer.WritePropertyName("maxTurnsToRestInPeace");
			writer.Write(this.maxTurnsToRestInPeace);

			writer.WritePropertyName("minTurnsToRestInPeace");
			writer.Write(this.minTurnsToRestInPeace);

			writer.WritePropertyName("maxTurnsToCome");
			writer.Write(this.maxTurnsToCome);

			writer.WritePropertyName("RIPCounter");
			writer.Write(this.RIPCounter);

			writer.WritePropertyName("comingCounter");
			writer.Write(this.comingCounter);

			writer.WritePropertyName("justArrived");
			writer.Write(this.justArrived);

			writer.WritePropertyName("attackingFromLocationIndex");
			writer.Write(this.attackingFromLocationIndex);

			writer.WritePropertyName("justFinishedAnAttack");
			writer.Write(this.justFinishedAnAttack);
		
			writer.WritePropertyName("lastTrespasser");
			writer.Write((int)this.lastTrespasser);
		
			writer.WritePropertyName("lastVictim");
			writer.Write((int)this.lastVictim);

		writer.WriteObjectEnd();	
	}
}
