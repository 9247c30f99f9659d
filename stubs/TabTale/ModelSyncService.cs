// Stand-in for TabTale's framework: cloud sync with nothing to sync (its signals never fire; the max progress is kept in PlayerPrefs), the local game DB, and server time from this machine's clock.
using System;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
	public class ModelSyncService
	{
		public Signal modelSyncStartSignal = new Signal();
		public Signal<bool> modelSyncCompletedSignal = new Signal<bool>();

		// Not logged in to any network: nothing is uploaded or downloaded.
		public void SyncData()
		{
		}

		public int GetMaxProgress()
		{
			return PlayerPrefs.GetInt("maxProgress", 0);
		}

		public void ReportMaxProgress(int progress)
		{
			PlayerPrefs.SetInt("maxProgress", progress);
		}
	}

	public interface IGameDB
	{
		string LoadSyncInfo(string key);
	}

	// Sync info (playerId, createdDate, configVersion, token) comes from a server sync, which never happens here.
	public class GameDB : IGameDB
	{
		public string LoadSyncInfo(string key)
		{
			return string.Empty;
		}
	}

	public class ServerTime
	{
		public DateTime GetCurrentTime()
		{
			return DateTime.Now;
		}
	}
}
