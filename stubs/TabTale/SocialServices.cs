// Stand-in for TabTale's framework: the social network (Facebook) and social service (Google Play) sign-ins, never logged in: Login and Authenticate fail at once and say so through their signals; Login's dialog takes the focus away and gives it back.
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
	public class SocialSyncCompletedSignal : Signal
	{
	}

	public class SocialServiceAuthenticateSignal : Signal<bool, string>
	{
	}

	public interface ISocialNetworkService
	{
		bool IsLoggedIn { get; }
		void Login();
	}

	public interface ISocialService
	{
		bool IsAuthenticated { get; }
		void Authenticate();
		void ShowAchievements();
	}

	public class OfflineSocialNetworkService : ISocialNetworkService
	{
		[Inject]
		public SocialSyncCompletedSignal socialSyncCompletedSignal { get; set; }

		public bool IsLoggedIn
		{
			get { return false; }
		}

		// The login dialog takes the focus away and gives it back.
		public void Login()
		{
			Engine.Focus(false);
			Debug.Log("SocialNetwork: no network here, login failed");
			socialSyncCompletedSignal.Dispatch();
			Engine.Focus(true);
		}
	}

	public class OfflineSocialService : ISocialService
	{
		[Inject]
		public SocialServiceAuthenticateSignal authenticateSignal { get; set; }

		public bool IsAuthenticated
		{
			get { return false; }
		}

		public void Authenticate()
		{
			Debug.Log("SocialService: no network here, authentication failed");
			authenticateSignal.Dispatch(false, string.Empty);
		}

		public void ShowAchievements()
		{
			Debug.Log("SocialService: not authenticated, no achievements to show");
		}
	}
}
