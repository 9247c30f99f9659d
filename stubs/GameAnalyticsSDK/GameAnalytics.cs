// Stand-in for the GameAnalytics SDK: keeps each event the game sends in a list and writes it to the log; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static readonly List<string> events = new List<string>();

		static void Add(string e)
		{
			events.Add(e);
			Debug.Log("GameAnalytics " + e);
		}

		public static void NewDesignEvent(string eventName)
		{
			Add("design " + eventName);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Add("design " + eventName + " " + eventValue);
		}

		public static void NewProgressionEvent(GA_Progression.GAProgressionStatus status, string progression01, string progression02)
		{
			Add("progression " + status + " " + progression01 + " " + progression02);
		}

		public static void NewProgressionEvent(GA_Progression.GAProgressionStatus status, string progression01, string progression02, int score)
		{
			Add("progression " + status + " " + progression01 + " " + progression02 + " " + score);
		}

		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
		{
			Add("business " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType);
		}

		public static void NewResourceEvent(GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Add("resource " + flowType + " " + currency + " " + amount + " " + itemType + " " + itemId);
		}
	}
}
