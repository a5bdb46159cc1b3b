// Stand-in for the maker's RRPlugin services (sign-in, leaderboards, alerts and ads): each call is printed.
using UnityEngine;

namespace RRPlugin
{
	public class RRPlugins
	{
		private static RRPlugins instance;
		public RRGameNetwork GameNetwork = new RRGameNetwork();
		public RRAlert Alert = new RRAlert();

		public RRMediation.RRMediationController MediationController
		{
			get { return RRMediation.RRMediationController.INSTANCE; }
		}

		public static RRPlugins GetInstance()
		{
			if (instance == null)
			{
				instance = new RRPlugins();
			}
			return instance;
		}

		/// <summary>
		/// A fresh start of the device: signed out.
		/// </summary>
		public static void Reset()
		{
			instance = null;
		}
	}

	public class RRGameNetwork
	{
		public static event System.Action OnLoggedInEvent;
		private bool authenticated;

		public bool IsAuthenticated()
		{
			return authenticated;
		}

		public void Login()
		{
			Debug.Log("GameNetwork.Login: login started");
		}

		/// <summary>
		/// The player finishes signing in.
		/// </summary>
		public void CompleteLogin()
		{
			authenticated = true;
			Debug.Log("GameNetwork: logged in");
			if (OnLoggedInEvent != null)
			{
				OnLoggedInEvent();
			}
		}

		public void ShowLeaderboard(string id)
		{
			Debug.Log("GameNetwork.ShowLeaderboard: " + id);
		}

		public void ReportLeaderboardScore(long score, string id)
		{
			Debug.Log("GameNetwork.ReportLeaderboardScore: " + score + " to " + id);
		}

		public void ReportAchievements(string id)
		{
			Debug.Log("GameNetwork.ReportAchievements: " + id);
		}
	}

	public class RRAlert
	{
		public void showAlertWithTitleMessageAndButton(string title, string message, string button)
		{
			Debug.Log("Alert: " + title + " / " + message + " [" + button + "]");
		}
	}
}

namespace RRMediation
{
	public class RRMediationController
	{
		public static readonly RRMediationController INSTANCE = new RRMediationController();
		public event System.Action videoAdRequestCancelledEvent;
		public event System.Action videoAdRequestFailedEevent;
		public event System.Action fullscreenAdClosedEvent;
		public event System.Action<int> rewardReceivedEvent;

		/// <summary>
		/// Whether a full-screen ad is loaded; a test may say none is.
		/// </summary>
		public bool fullScreenAdLoaded = true;

		public static bool IsVaild() { return true; }
		public bool IsImplemented() { return true; }
		public bool IsVideoAdLoaded() { return true; }
		public void ShowBannerAd() { Debug.Log("Mediation: banner shown"); }
		public void CloseBannerAd() { Debug.Log("Mediation: banner closed"); }
		public void ShowVideoAd() { Show("video ad"); }
		public void ShowFullScreenMediumAd() { Show("medium full-screen ad"); }

		public bool ShowFullScreenAd()
		{
			if (fullScreenAdLoaded)
			{
				Show("full-screen ad");
			}
			return fullScreenAdLoaded;
		}

		/// <summary>
		/// An ad covers the screen and takes its input until it ends.
		/// </summary>
		private void Show(string ad)
		{
			Debug.Log("Mediation: " + ad + " shown");
			UIManager.instance.LockInput();
		}

		/// <summary>
		/// The ad on show ends: "closed", "reward", "failed" or "cancelled".
		/// </summary>
		public void EndAd(string how, int reward)
		{
			Debug.Log("Mediation: ad " + how);
			System.Action done = how == "closed" ? fullscreenAdClosedEvent : how == "failed" ? videoAdRequestFailedEevent : how == "cancelled" ? videoAdRequestCancelledEvent : null;
			if (done != null)
			{
				done();
			}
			else if (how == "reward" && rewardReceivedEvent != null)
			{
				rewardReceivedEvent(reward);
			}
		}
	}
}
