// Stand-in for TabTale's framework: the general-parameter, leaderboard and achievement config models (entries {id, value|leaderboardId|achievementId} in Resources/Config/<entry type>.json).
namespace TabTale
{
	public class GeneralParameterConfigData : IdConfigData
	{
		public string value;
	}

	public class GeneralParameterConfigModel : ConfigModel<GeneralParameterConfigData>
	{
		public int GetInt(string key, int defaultValue)
		{
			GeneralParameterConfigData parameter = _configs.Find(x => x.id == key);
			int value;
			return parameter != null && int.TryParse(parameter.value, out value) ? value : defaultValue;
		}
	}

	public class LeaderboardConfigData : IdConfigData
	{
		public string leaderboardId;
	}

	public class LeaderboardConfigModel : ConfigModel<LeaderboardConfigData>
	{
		public string GetLeaderboardId(string name)
		{
			LeaderboardConfigData leaderboard = _configs.Find(x => x.id == name);
			return leaderboard != null ? leaderboard.leaderboardId : null;
		}
	}

	public class AchievementConfigData : IdConfigData
	{
		public string achievementId;
	}

	public class AchievementsConfigModel : ConfigModel<AchievementConfigData>
	{
		public string GetAchievementId(string name)
		{
			AchievementConfigData achievement = _configs.Find(x => x.id == name);
			return achievement != null ? achievement.achievementId : null;
		}
	}
}
