// Stand-in for TabTale's framework: reward config entries (Resources/Config/RewardConfigData.json), the game elements they give, and the reward state.
using System;
using System.Collections.Generic;

namespace TabTale
{
	public enum RewardType
	{
		Daily
	}

	public enum DelayType
	{
		Seconds,
		Minutes,
		Hours
	}

	public class GameElementData
	{
		public string key;
		public int value;
	}

	public class RewardConfigData : IdConfigData
	{
		public RewardType rewardType;
		public List<GameElementData> restrictions = new List<GameElementData>();
		public List<int> delays = new List<int>();
		public DelayType delayType;
	}

	// The items a reward gives on one day of its run (Resources/Config/RewardItemConfigData.json, the days in order).
	public class RewardItemConfigData : IdConfigData
	{
		public List<GameElementData> items = new List<GameElementData>();
	}

	public class RewardItemConfigModel : ConfigModel<RewardItemConfigData>
	{
		// The items of the given day; past the last day the run starts again.
		public List<GameElementData> GetRewardItems(string id, int day)
		{
			List<RewardItemConfigData> days = _configs.FindAll(c => c.id == id);
			return days.Count == 0 ? new List<GameElementData>() : days[day % days.Count].items;
		}
	}

	public class RewardStateData : IStateData
	{
		public Dictionary<string, DateTime> lastClaimTimes = new Dictionary<string, DateTime>();
		public Dictionary<string, int> claimCounts = new Dictionary<string, int>();

		public string GetStateName() { return "rewardState"; }
		public IStateData Clone() { return (IStateData)MemberwiseClone(); }
	}

	public class RewardStateModel : StateModel<RewardStateData>
	{
		public DateTime GetLastClaimTime(string id)
		{
			DateTime time;
			return _data.lastClaimTimes.TryGetValue(id, out time) ? time : DateTime.MinValue;
		}

		public int GetClaimCount(string id)
		{
			int count;
			return _data.claimCounts.TryGetValue(id, out count) ? count : 0;
		}

		public void SetClaimed(string id, DateTime time, int count)
		{
			_data.lastClaimTimes[id] = time;
			_data.claimCounts[id] = count;
			Save();
		}
	}
}
