/*
 * Maps each InAppType to its store product id and back, using one static dictionary for both
 * directions.
 */
using System;
using System.Collections.Generic;

namespace TabTale
{
	// The game's catalogue of in-app products and their store ids.
	public static class InApps
	{
		static Dictionary<InAppType, string> storeIds = new Dictionary<InAppType, string>
		{
			{ InAppType.VideoCoins, "com.norsano.hightower.videocoins" },
			{ InAppType.NoAds, "com.norsano.hightower.noads" },
			{ InAppType.CoinsPack, "com.norsano.hightower.coinspack" },
			{ InAppType.GemsPackSmall, "com.norsano.hightower.gemspacksmall" },
			{ InAppType.GemsPackLarge, "com.norsano.hightower.gemspacklarge" },
			{ InAppType.CoinBooster, "com.norsano.hightower.coinbooster" },
			{ InAppType.HeroWizard, "com.norsano.hightower.herowizard" },
		};

		public static string GetName(InAppType type)
		{
			string id;
			// TryGetValue leaves id null for a type with no entry, so None and Logout give null.
			storeIds.TryGetValue(type, out id);
			return id;
		}

		// Accepts a store id or the name of an InAppType.
		public static InAppType GetInAppType(string id)
		{
			// Store ids are checked before enum names by a scan over the seven entries. An id that
			// matches neither a store id nor an enum name gives None.
			foreach (KeyValuePair<InAppType, string> pair in storeIds)
			{
				if (pair.Value == id)
					return pair.Key;
			}
			InAppType type;
			return Enum.TryParse(id, out type) ? type : InAppType.None;
		}
	}
}
