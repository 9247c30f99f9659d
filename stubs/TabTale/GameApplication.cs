// Stand-in for TabTale's framework: GameApplication with its settings (Resources/Config/<name>.json) and its outside services, none of which shows anything.
using System;
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using TabTale.Data;
using TabTale.Publishing;
using UnityEngine;

namespace TabTale
{
	public class GameApplication
	{
		static GameApplication _instance;

		public static GameApplication Instance
		{
			get
			{
				if (_instance == null)
					_instance = new GameApplication();
				return _instance;
			}
		}

		public readonly BillingService BillingService = new BillingService();
		public readonly RewardedAdsService RewardedAds = new RewardedAdsService();
		public readonly LocationManager LocationManager = new LocationManager();
		public readonly AppShelf AppShelf = new AppShelf();
		public readonly SocialServices SocialServices = new SocialServices();

		public static DataElement GetConfiguration(string name)
		{
			TextAsset asset = Resources.Load("Config/" + name) as TextAsset;
			return new DataElement(asset == null ? null : JsonMapper.ToObject<Dictionary<string, object>>(asset.text));
		}
	}

	public enum ApplicationLocation
	{
		Interstitial,
		MoreApps,
		RewardedAds
	}

	public interface IModalHandle
	{
	}

	// Interstitials: none to show.
	public class LocationManager
	{
		public void Show(ApplicationLocation location, bool force)
		{
			Debug.Log(GetType().Name + ": nothing to show at " + location);
		}
	}

	// More apps: none to show either.
	public class AppShelf : LocationManager
	{
	}

	// Rewarded videos: never ready, so a Show ends at once without the content consumed.
	public class RewardedAdsService
	{
		public bool IsReady
		{
			get { return false; }
		}

		// onResult is an (IModalHandle, PopupResult) method; PopupResult is the game's own type, so it is made here from its (PopupEndResult, object) constructor.
		public void Show(ApplicationLocation location, Delegate onResult, bool force)
		{
			Debug.Log("RewardedAds: no video to show at " + location);
			object result = Activator.CreateInstance(onResult.Method.GetParameters()[1].ParameterType, PopupEndResult.NoContent, null);
			onResult.Method.Invoke(onResult.Target, BindingFlags.DoNotWrapExceptions, null, new object[] { null, result }, null);
		}
	}

	// Leaderboard scores and achievement progress, kept here and logged instead of sent.
	public class SocialServices
	{
		public readonly List<KeyValuePair<string, int>> playerScores = new List<KeyValuePair<string, int>>();
		public readonly List<KeyValuePair<string, double>> progressReports = new List<KeyValuePair<string, double>>();

		public void SetPlayerScore(string leaderboardId, int score)
		{
			playerScores.Add(new KeyValuePair<string, int>(leaderboardId, score));
			Debug.Log("SocialServices: score " + score + " on leaderboard " + leaderboardId);
		}

		public void ReportProgress(string achievementId, double progress)
		{
			progressReports.Add(new KeyValuePair<string, double>(achievementId, progress));
			Debug.Log("SocialServices: achievement " + achievementId + " at " + progress + "%");
		}
	}
}

namespace TabTale.Data
{
	// A setting read from JSON: IsNull when the file is missing.
	public class DataElement
	{
		Dictionary<string, object> _values;

		public DataElement(Dictionary<string, object> values)
		{
			_values = values;
		}

		public bool IsNull
		{
			get { return _values == null; }
		}

		public bool ContainsKey(string key)
		{
			return _values != null && _values.ContainsKey(key);
		}

		public object this[string key]
		{
			get { return _values[key]; }
		}
	}
}

namespace TabTale.Publishing
{
	public enum PopupEndResult
	{
		ContentConsumed,
		NoContent
	}
}
