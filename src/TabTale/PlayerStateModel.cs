/*
 * Keeps the player's progress, battle loadout and purchases in a Data object saved under the state
 * name playerState, with one property forwarding to each field. Zeppelin and TutorialControl both
 * read zeppelinIslandName through HQ.center.playerState: the airship sets it on every arrival, and
 * PlayerIsInTutorialLevel is derived from it. SaveData calls the base Save.
 */
using System.Collections.Generic;

namespace TabTale
{
	public class PlayerStateModel : StateModel<PlayerStateModel.Data>
	{
		public class Data : IStateData
		{
			public string zeppelinIslandName = string.Empty;	// empty until the tutorial level is won
			public string selectedHero = string.Empty;
			public string preBattleSelectionsLastIslandName = string.Empty;
			public bool preBattleSelectionsResetDone;
			public List<BattleFloor> battleFloors = new List<BattleFloor>();
			public List<BattlePower> battlePowers = new List<BattlePower>();
			public BredDragon battleDragon;
			public List<EquippedItem> equippedItems = new List<EquippedItem>();
			public List<RealMoneyItemInPlayerPossesion> allRealMoneyItemsInPlayerPossesion = new List<RealMoneyItemInPlayerPossesion>();
			public int goldIncrease;
			public int towerHPIncrease;
			public int startGameOre;
			public bool skipAds;
			/// <summary>
			/// Sheets.maxAttacksPerDay is read each time a Data object is built, so a later change
			/// to it does not reach an existing Data object.
			/// </summary>
			public int remainingAttacks = Sheets.maxAttacksPerDay;
			public int baronHealth;
			public int baronMaxHealth;

			public string GetStateName() { return "playerState"; }
			/// <summary>
			/// MemberwiseClone copies references, so a clone shares all five lists with its
			/// original, and entries added to one show in the other.
			/// </summary>
			public IStateData Clone() { return (IStateData)MemberwiseClone(); }
		}

		public string zeppelinIslandName { get { return _data.zeppelinIslandName; } set { _data.zeppelinIslandName = value; } }
		public string selectedHero { get { return _data.selectedHero; } set { _data.selectedHero = value; } }
		public string preBattleSelectionsLastIslandName { get { return _data.preBattleSelectionsLastIslandName; } set { _data.preBattleSelectionsLastIslandName = value; } }
		public bool preBattleSelectionsResetDone { get { return _data.preBattleSelectionsResetDone; } set { _data.preBattleSelectionsResetDone = value; } }
		/// <summary>
		/// The lists have no setters, so callers add and remove entries in place.
		/// </summary>
		public List<BattleFloor> battleFloors { get { return _data.battleFloors; } }
		public List<BattlePower> battlePowers { get { return _data.battlePowers; } }
		public BredDragon battleDragon { get { return _data.battleDragon; } set { _data.battleDragon = value; } }
		public List<EquippedItem> equippedItems { get { return _data.equippedItems; } }
		public List<RealMoneyItemInPlayerPossesion> allRealMoneyItemsInPlayerPossesion { get { return _data.allRealMoneyItemsInPlayerPossesion; } }
		public int goldIncrease { get { return _data.goldIncrease; } set { _data.goldIncrease = value; } }
		public int towerHPIncrease { get { return _data.towerHPIncrease; } set { _data.towerHPIncrease = value; } }
		public int startGameOre { get { return _data.startGameOre; } set { _data.startGameOre = value; } }
		public bool skipAds { get { return _data.skipAds; } set { _data.skipAds = value; } }
		public int remainingAttacks { get { return _data.remainingAttacks; } set { _data.remainingAttacks = value; } }
		public int baronHealth { get { return _data.baronHealth; } set { _data.baronHealth = value; } }
		public int baronMaxHealth { get { return _data.baronMaxHealth; } set { _data.baronMaxHealth = value; } }

		public bool PlayerIsInTutorialLevel
		{
			// Any non-empty island name ends the tutorial state, including one set by
			// Zeppelin.jumpTo; only the empty string means tutorial.
			get { return zeppelinIslandName == string.Empty; }
		}

		// Nothing to rebuild: every field is read back as it was saved.
		public void LoadPostProcessing()
		{
		}

		public void SaveData()
		{
			Save();
		}
	}
}
