// Stand-in for the GameAnalytics SDK: the resource flow directions the game reports.
namespace GameAnalyticsSDK
{
	public static class GA_Resource
	{
		public enum GAResourceFlowType
		{
			GAResourceFlowTypeSource,
			GAResourceFlowTypeSink
		}
	}
}
