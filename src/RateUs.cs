using System;
using System.Runtime.InteropServices;
using UnityEngine;
using TabTale;

public class RateUs : MonoBehaviour, IRateUsService
{
	[DllImport ("__Internal")]
	private static extern void _DisplayRateUsModal(string applicationId);
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	private bool serviceActive = true;
	
	#region IRateUsService implementation
	public bool SmallSatisfactionPointReached()
	{
		CheckLastAppVersionUpdatedByService();
		AddSatisfactionPoint(1);
		return ShouldShow(false);
	}
	
	public bool LargeSatisfactionPointReached()
	{
		CheckLastAppVersionUpdatedByService();
		AddSatisfactionPoint(HQ.center.satisfactionPointsThreshold);
		return ShouldShow(false);
	}
	
	private void CheckLastAppVersionUpdatedByService()
	{
		string currentVersion = PsdkSerializedData.Instance.bundleVersion;
		Version currentVersionNumber = new Version(currentVersion);
		
		Version rateUsServiceLastVersionNumber;
		bool isParsed = Version.TryParse(HQ.center.rateUsModel.LastUpdateVersion, out rateUsServiceLastVersionNumber);
		
		if (!isParsed) {
			Debug.LogWarning("[RateUsService] Warning - Could not parse last version updated by rate us service");
		}
		
		if (currentVersionNumber > rateUsServiceLastVersionNumber)
		{
			HQ.center.rateUsModel.LastUpdateVersion = currentVersion;
			HQ.center.rateUsModel.SatisfactionPoints = 0;			
		}
	}
	
	public bool ShouldShowRateUs()
	{
		return ShouldShow();
	}
	
	public void SetActive(bool active)
	{
		serviceActive = active;
	}
	
	public void DialogResultEvent(RateUsDialogResult result, bool neverShow)
	{
		switch(result)
		{
		case RateUsDialogResult.Close:
			break;
		case RateUsDialogResult.Rate:
			Debug.Log("[RateUsService] OPENING STORE FOR RATING!!");
#if UNITY_IPHONE
					_DisplayRateUsModal(Application.platform == RuntimePlatform.Android ? PsdkSerializedData.Instance.bundleIdentifier : PsdkSerializedData.Instance.iosId);
#elif UNITY_ANDROID
				Application.OpenURL ("market://details?id=" + PsdkSerializedData.Instance.bundleIdentifier);
#endif
			break;
		case RateUsDialogResult.Later:
			break;
		default:
			break;
		}
		
		if (neverShow)
		{
			HQ.center.rateUsModel.NeverShow = true;
		}
	}
	#endregion
	
	private bool ShouldShow(bool resetPoints = true)
	{
		if (serviceActive == false || HQ.center.rateUsModel.NeverShow)
		{
			return false;
		}
		
		bool atLeastCooldownHasPassed = DateTime.Now.Subtract(HQ.center.rateUsModel.LastDisplayed).TotalMinutes >= HQ.center.coolDown;
		bool satisfactionPointsReached = HQ.center.rateUsModel.SatisfactionPoints >= HQ.center.satisfactionPointsThreshold; // if threshold is 0 then we also want to show the 
		
		if (!satisfactionPointsReached || !atLeastCooldownHasPassed)
		{
			return false;
		}
		
		if (resetPoints)
		{
			HQ.center.rateUsModel.SatisfactionPoints = 0;
		}
		
		return true;
	}
	
	private void AddSatisfactionPoint(int points)
	{
		HQ.center.rateUsModel.SatisfactionPoints += points;
	}
	
}
