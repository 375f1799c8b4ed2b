// Stand-in for the admob Unity plugin (namespace admob): interstitial and rewarded-video ads.
// A load fills at once; showing an ad raises the events a real one raises (a rewarded video
// starts when shown, and rewards and closes once it has played, on a later frame, unless the
// viewer closes it early: then it closes with no reward). A plain
// stand-in written for this project, not Google's SDK: no ad network is reached and nothing is shown.
using System.Collections.Generic;

namespace admob
{
	public delegate void AdmobEventHandler(string eventName, string msg);

	public static class AdmobEvent
	{
		public const string onAdLoaded = "onAdLoaded", onAdFailedToLoad = "onAdFailedToLoad", onAdOpened = "onAdOpened",
			onAdClosed = "onAdClosed", onAdLeftApplication = "onAdLeftApplication", onRewardedVideoStarted = "onRewardedVideoStarted",
			onRewarded = "onRewarded";
	}

	public class Admob
	{
		static Admob instance;
		public static Admob Instance() => instance ?? (instance = new Admob());
		public static void ResetStandIn() => instance = null;

		public event AdmobEventHandler interstitialEventHandler, rewardedVideoEventHandler;
		bool interstitialLoaded, rewardedLoaded, videoPlaying;
		public string interstitialUnit, bannerUnit;
		const float VideoSeconds = 1;
		public readonly List<string> Shown = new List<string>();
		public readonly List<string> RemovedBanners = new List<string>();

		public void initAdmob(string bannerId, string interstitialId) { bannerUnit = bannerId; interstitialUnit = interstitialId; }

		public bool isInterstitialReady() => interstitialLoaded;
		public void loadInterstitial() { interstitialLoaded = true; interstitialEventHandler?.Invoke(AdmobEvent.onAdLoaded, ""); }
		public void showInterstitial()
		{
			if (!interstitialLoaded) return;
			interstitialLoaded = false;
			Shown.Add("interstitial");
			interstitialEventHandler?.Invoke(AdmobEvent.onAdOpened, "");
			interstitialEventHandler?.Invoke(AdmobEvent.onAdClosed, "");
		}

		public bool isRewardedVideoReady() => rewardedLoaded;
		public void loadRewardedVideo(string rewardedVideoId) { rewardedLoaded = true; rewardedVideoEventHandler?.Invoke(AdmobEvent.onAdLoaded, rewardedVideoId); }
		public void showRewardedVideo()
		{
			if (!rewardedLoaded) return;
			rewardedLoaded = false;
			Shown.Add("rewarded");
			rewardedVideoEventHandler?.Invoke(AdmobEvent.onRewardedVideoStarted, "");
			videoPlaying = true;
			UnityEngine.World.AnswerLater(VideoSeconds, () =>
			{
				if (!videoPlaying) return;
				videoPlaying = false;
				rewardedVideoEventHandler?.Invoke(AdmobEvent.onRewarded, "");
				rewardedVideoEventHandler?.Invoke(AdmobEvent.onAdClosed, "");
			});
		}

		// The viewer closes a playing video before its end: it closes with no reward (a user's act, which tests perform).
		internal void CloseVideoEarly()
		{
			if (!videoPlaying) return;
			videoPlaying = false;
			rewardedVideoEventHandler?.Invoke(AdmobEvent.onAdClosed, "");
		}

		public void removeBanner(string name) => RemovedBanners.Add(name);
	}
}
