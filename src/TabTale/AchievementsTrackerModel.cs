/*
 * Keeps achievement counters and flags in a Data object saved under the state name
 * achievementsTracker. Each property reads or writes the matching Data field, and SaveData calls
 * the base Save.
 */
using System.Collections.Generic;

namespace TabTale
{
	public class AchievementsTrackerModel : StateModel<AchievementsTrackerModel.Data>
	{
		public class Data : IStateData
		{
			public int numberOfAvoidedMissiles;
			public int numberOfKilledEnemys;
			public bool playerIsAboveTenLevel;
			public int firstTimeFloorUpgraded;
			public int secondTimeFloorUpgraded;
			public Dictionary<string, int> deathCountForEveryEnemy = new Dictionary<string, int>();
			public Dictionary<string, bool> allFinishedAchievements = new Dictionary<string, bool>();

			public string GetStateName() { return "achievementsTracker"; }
			/// <summary>
			/// MemberwiseClone copies field values, so a clone shares both dictionaries with its
			/// original, and an entry changed in one shows in the other.
			/// </summary>
			public IStateData Clone() { return (IStateData)MemberwiseClone(); }
		}

		public int numberOfAvoidedMissiles { get { return _data.numberOfAvoidedMissiles; } set { _data.numberOfAvoidedMissiles = value; } }
		public int numberOfKilledEnemys { get { return _data.numberOfKilledEnemys; } set { _data.numberOfKilledEnemys = value; } }
		public bool playerIsAboveTenLevel { get { return _data.playerIsAboveTenLevel; } set { _data.playerIsAboveTenLevel = value; } }
		public int firstTimeFloorUpgraded { get { return _data.firstTimeFloorUpgraded; } set { _data.firstTimeFloorUpgraded = value; } }
		public int secondTimeFloorUpgraded { get { return _data.secondTimeFloorUpgraded; } set { _data.secondTimeFloorUpgraded = value; } }
		/// <summary>
		/// The dictionaries have getters only: callers change their entries in place, never the
		/// dictionary references.
		/// </summary>
		public Dictionary<string, int> deathCountForEveryEnemy { get { return _data.deathCountForEveryEnemy; } }
		public Dictionary<string, bool> allFinishedAchievements { get { return _data.allFinishedAchievements; } }

		public void SaveData()
		{
			Save();
		}
	}
}
