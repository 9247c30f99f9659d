// what the daily reward popup reports to analytics
public class DailyRewardGUI
{
	public static DailyRewardGUI dailyrewardGUI = new DailyRewardGUI();

	public string fbState
	{
		get { return HQ.center.socialNetwork.IsLoggedIn ? "fb_connected" : "fb_not_connected"; }
	}
}
