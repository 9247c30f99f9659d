using System;
using System.Collections.Generic;
using TabTale;

// the daily reward offered on entering the map: due once the reward's first delay has passed since the last claim;
// a claim made before its last delay runs out moves on to the next day's items, a later one starts again from the first day
public static class DailyReward
{
	public const string rewardId = "dailyReward";

	public static List<GameElementData> rewardList = new List<GameElementData>();

	static int day;

	public static void OpenDailyReward()
	{
		List<int> delays = HQ.center.rewardConfigModel.GetDelays(rewardId);
		TimeSpan sinceClaim = HQ.center.serverTime.GetCurrentTime() - HQ.center.rewardStateModel.GetLastClaimTime(rewardId);
		if (sinceClaim < span(delays[0])) return;

		day = sinceClaim < span(delays[delays.Count - 1]) ? HQ.center.rewardStateModel.GetClaimCount(rewardId) : 0;
		rewardList = new List<GameElementData>();
		foreach (GameElementData item in HQ.center.rewardItemConfigModel.GetRewardItems(rewardId, day))
		{
			GameElementData copy = new GameElementData();
			copy.key = item.key;
			copy.value = item.value;
			rewardList.Add(copy);
		}
		if (rewardList.Count > 0)
		{
			DailyRewardsConfirmPanel.OpenDRConfirmPanel(rewardList[0]);
		}
	}

	public static void CollectReward(List<GameElementData> rewards)
	{
		foreach (GameElementData item in rewards)
		{
			if (item.key == "GEMS")
				HQ.center.currency.gems += item.value;
			else
				HQ.center.currency.gold += item.value;
			HQ.center.rewardClaimedSignal.Dispatch(item);
		}
		HQ.center.currency.SaveData();
		HQ.center.rewardStateModel.SetClaimed(rewardId, HQ.center.serverTime.GetCurrentTime(), day + 1);
		rewards.Clear();
	}

	// watching the rewarded video multiplies the reward
	public static void ActivateRVFactor(List<GameElementData> rewards)
	{
		int factor = HQ.center.generalParametersConfigModel.GetInt("DailyRewardRVFactor", 2);
		foreach (GameElementData item in rewards)
		{
			item.value *= factor;
		}
	}

	static TimeSpan span(int amount)
	{
		switch (HQ.center.rewardConfigModel.GetDelayType(rewardId))
		{
			case DelayType.Seconds: return TimeSpan.FromSeconds(amount);
			case DelayType.Minutes: return TimeSpan.FromMinutes(amount);
			case DelayType.Hours: return TimeSpan.FromHours(amount);
			default: return TimeSpan.FromDays(amount);
		}
	}
}
