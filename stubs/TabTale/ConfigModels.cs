// Stand-in for TabTale's framework: the general-parameter, leaderboard and achievement config models (entries {id, value|leaderboardId|achievementId} in Resources/Config/<entry type>.json).
using System.Linq;

namespace TabTale
{
	public class GeneralParameterConfigData : IConfigData
	{
		public string id;
		public string value;

		public string GetTableName() { return "generalParameters_Config"; }
		public string GetId() { return id; }
		public IConfigData Clone() { return (IConfigData)MemberwiseClone(); }
	}

	public class GeneralParameterConfigModel : ConfigModel<GeneralParameterConfigData>
	{
		public int GetInt(string key, int defaultValue)
		{
			GeneralParameterConfigData parameter = _configs.FirstOrDefault(x => x.id == key);
			int value;
			return parameter != null && int.TryParse(parameter.value, out value) ? value : defaultValue;
		}
	}

	public class LeaderboardConfigData : IConfigData
	{
		public string id;
		public string leaderboardId;

		public string GetTableName() { return "leaderboards_Config"; }
		public string GetId() { return id; }
		public IConfigData Clone() { return (IConfigData)MemberwiseClone(); }
	}

	public class LeaderboardConfigModel : ConfigModel<LeaderboardConfigData>
	{
		public string GetLeaderboardId(string name)
		{
			LeaderboardConfigData leaderboard = _configs.FirstOrDefault(x => x.id == name);
			return leaderboard != null ? leaderboard.leaderboardId : null;
		}
	}

	public class AchievementConfigData : IConfigData
	{
		public string id;
		public string achievementId;

		public string GetTableName() { return "achievements_Config"; }
		public string GetId() { return id; }
		public IConfigData Clone() { return (IConfigData)MemberwiseClone(); }
	}

	public class AchievementsConfigModel : ConfigModel<AchievementConfigData>
	{
		public string GetAchievementId(string name)
		{
			AchievementConfigData achievement = _configs.FirstOrDefault(x => x.id == name);
			return achievement != null ? achievement.achievementId : null;
		}
	}
}
