// Stand-in for TabTale's framework: the PSDK settings (this build's version) and its AppsFlyer service, which only logs.
using UnityEngine;

namespace TabTale
{
	public class PsdkSerializedData
	{
		public static readonly PsdkSerializedData Instance = new PsdkSerializedData();

		public string bundleVersion = "1.1.49";
	}
}

namespace TabTale.Plugins.PSDK
{
	public class PSDKMgr
	{
		public static readonly PSDKMgr Instance = new PSDKMgr();

		AppsFlyerService _appsFlyer = new AppsFlyerService();

		public AppsFlyerService GetAppsFlyerService()
		{
			return _appsFlyer;
		}
	}

	public class AppsFlyerService
	{
		public void ReportPurchase(string price, string currency)
		{
			Debug.Log("AppsFlyer: purchase " + price + " " + currency);
		}
	}
}
