using System;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Vex.Tests
{
	public class AdTests : GameTest
	{
		// Three stages played since the menu and the bonus stage tried: going back to Stage Select earns an ad
		static LevelManager AfterThreeStages()
		{
			Menus.StageSelect();
			LevelManager lm = StartStage("Stage5");
			// Setting the counter and the first bonus percent by hand meets the ad conditions
			// without playing three stages.
			LevelManager.levelsPlayedSinceReturnedToMenu = 3;
			PlayerManager.bonusLevelPercent[0] = 20;
			return lm;
		}

		static bool AdShown => admob.Admob.Instance().Shown.Contains("interstitial");

		[Fact]
		public void J16_BackToStageSelectAfterThreeStagesShowsAnInterstitial_MusicMutedWhileLoading_ThenTheSceneLoads()
		{
			LevelManager lm = AfterThreeStages();
			bool mutedDuringAd = false;
			// The handler runs inside showInterstitial as the ad opens, so it sees whether the
			// music was muted and the background volume was 0 while the ad was up.
			admob.Admob.Instance().interstitialEventHandler += (name, msg) => mutedDuringAd |= name == admob.AdmobEvent.onAdOpened && AudioManager.instance.mute && AudioManager.instance.backgroundTrack.volume == 0;
			lm.GotoSceneInstant("Stage Select");
			Assert.True(RunUntil(() => AdShown, 2));
			Assert.True(mutedDuringAd);
			Assert.True(RunUntil(() => Host.SceneName == "Stage Select", 2));
			Assert.False(AudioManager.instance.mute);
			// adLastSeen is stamped when the ad plays; the next test shows a recent stamp holds
			// back the next ad.
			Assert.True((DateTime.Now - SceneSwitcher.adLastSeen).TotalSeconds < 5);
		}

		[Fact]
		public void NoAdWithinTwoMinutes_WhenAdFree_OnWebGL_OrAfterFewerStages_ButFromTheShopToTheMainMenuAndOnAMarathonReload()
		{
			// Each action breaks one condition on its own, and none of the four scene changes may
			// show an ad.
			foreach (Action rule in new Action[] {
				() => SceneSwitcher.adLastSeen = DateTime.Now.AddMinutes(-1),
				() => PlayerManager.adFree = 1,
				() => PlayerManager.webGL = true,
				() => LevelManager.levelsPlayedSinceReturnedToMenu = 2 })
			{
				LevelManager lm = AfterThreeStages();
				rule();
				lm.GotoSceneInstant("Stage Select");
				Assert.True(RunUntil(() => Host.SceneName == "Stage Select", 2));
				Assert.False(AdShown);
				Restart();
			}

			Menus.MainMenu();
			Menus.Shop();
			Host.LoadScene("Shop");
			Host.Step();
			PlayerManager.lastScene = "Shop";
			LevelManager.instance.sceneDestination = "Main Menu";
			LevelManager.instance.transition.GetComponent<SceneSwitcher>().TransitionDone();
			Assert.True(RunUntil(() => AdShown && Host.SceneName == "Main Menu", 2));

			// Three minutes back lies past the wait that the first case showed blocks an ad.
			SceneSwitcher.adLastSeen = DateTime.Now.AddMinutes(-3);
			int shown = admob.Admob.Instance().Shown.Count;
			LevelManager.marathonMode = true;
			SceneSwitcher.reloadingMarathon = true;
			LevelManager.levelsPlayedSinceReturnedToMenu = 3;
			LevelManager.instance.sceneDestination = "Stage4";
			LevelManager.instance.transition.GetComponent<SceneSwitcher>().TransitionDone();
			// The count is compared rather than Contains, because an interstitial was already
			// recorded by the shop step.
			Assert.True(RunUntil(() => admob.Admob.Instance().Shown.Count == shown + 1, 1));
		}
	}
}
