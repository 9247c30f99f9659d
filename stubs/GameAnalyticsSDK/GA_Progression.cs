// Stand-in for the GameAnalytics SDK: the progression statuses the game reports.
namespace GameAnalyticsSDK
{
	public static class GA_Progression
	{
		public enum GAProgressionStatus
		{
			GAProgressionStatusStart,
			GAProgressionStatusComplete,
			GAProgressionStatusFail
		}
	}
}
