/*
 * Tests for Act 1's marathon, which plays stages 4 to 7 in a row from the Stage Select marathon
 * button. OpenStageSelect marks those stages complete, builds Stage Select with the act 1 marathon
 * button, and registers a course for each stage. InStage waits until the named scene has a living,
 * unpaused player. The tests press Space once the stage's coin count is above zero and then wait
 * for the next stage or for the Marathon Window. A run with no input in Stage 5 ends with no lives
 * left, and the lose path is checked that way. FinishLastStage skips to a marathon's last stage by
 * setting LevelManager's statics directly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Vex.Tests
{
	public class MarathonTests : GameTest
	{
		// Act 1's marathon: stages 4 to 7, all with three stars so that the marathon is open
		static StageButton OpenStageSelect()
		{
			for (int i = 4; i < 8; i++) { PlayerManager.levelStars[i] = 3; PlayerManager.levelsComplete[i] = true; }
			// Only act 1 gets a marathon button. Its object is named "Marathon " plus the act plus
			// 1, which gives "Marathon 2".
			Menus.StageSelect(1);
			for (int i = 4; i < 8; i++) Stage1.Register("Stage" + i);
			Host.LoadScene("Stage Select");
			Host.Step();
			return GameObject.Find("Marathon Button").GetComponent<StageButton>();
		}

		/// <summary>
		/// Six seconds covers the countdown and the scene switch before the player is free to move.
		/// </summary>
		static bool InStage(int stage) => RunUntil(() => Host.SceneName == "Stage" + stage && LevelManager.instance.player != null && !LevelManager.gamePaused && !LevelManager.instance.playerDead, 6);

		[Fact]
		public void J6_FourStagesInARowThenTheMarathonWindowGivesThePrize_ReportsTheTime_AndClaimReturnsToStageSelect()
		{
			StageButton marathon = OpenStageSelect();
			Assert.Equal("Marathon 2", marathon.title.text);
			// Opening the window turns on marathonMode and loads Stage4. The stage begins paused
			// behind a countdown, with one life.
			marathon.OpenWindow();
			Assert.True(LevelManager.marathonMode);
			Assert.True(RunUntil(() => GameObject.Find("Countdown(Clone)") != null, 2));
			Assert.Equal("Stage4", Host.SceneName);
			Assert.True(LevelManager.gamePaused);
			Assert.Equal(1, LevelManager.instance.livesRemaining);

			for (int stage = 4; stage < 8; stage++)
			{
				Assert.True(InStage(stage));
				Assert.True(RunUntil(() => LevelManager.instance.coins > 0, 1));
				Host.PressKey(KeyCode.Space);
				Host.Step();
			}
			// Daily quests met on the way (four games today) are claimed before the marathon window
			GiftFoundWindow window = null;
			// A quest popup can still be found on later frames before it closes, so the set makes
			// sure each one is claimed only once.
			System.Collections.Generic.HashSet<GameObject> claimed = new System.Collections.Generic.HashSet<GameObject>();
			Assert.True(RunUntil(() =>
			{
				GameObject quest = GameObject.Find("Daily Quest Complete(Clone)");
				if (quest != null && claimed.Add(quest)) quest.GetComponent<DailyQuestComplete>().ClaimReward();
				// The lambda assigns the captured window as a side effect, so the loop ends
				// holding the window it found.
				return (window = GameObject.Find("Marathon Window(Clone)")?.GetComponent<GiftFoundWindow>()) != null;
			}, 6));
			Host.Step();
			Assert.Equal(4, LevelManager.marathonStagesComplete);
			Assert.Equal("Marathon Success", window.transform.Find("Title").GetComponent<Text>().text);
			// This marathon's prize is (3, 1). It is marked done in marathonsDone as soon as the
			// window shows, before any claim.
			Assert.Equal((3, 1), (window.prize.prize, window.prize.amount));
			Assert.True(PlayerManager.marathonsDone[1]);
			Assert.True(LevelManager.marathonCoins > 0);
			// The stages' coins are banked once, beside the coins of the quests met (four games, Stage 8 with no deaths)
			Assert.Equal(LevelManager.marathonCoins + PlayerManager.quests[0].prizeAmount + PlayerManager.quests[3].prizeAmount, PlayerManager.coins);
			float time = LevelManager.GetMarathonTime();
			Assert.InRange(time, 2, 4);
			// The leaderboard score is the time in hundredths, rounded down. For example, 2.345 s
			// is reported as 234.
			Leaderboard board = NPBinding.GameServices.CreateLeaderboardWithGlobalID("marathon1");
			board.LoadTopScores(null);
			Assert.Equal(Mathf.FloorToInt(time * 100), board.LocalUserScore.Value);

			window.ClaimReward();
			// Claiming prize 3 adds one to uncommonPacks, saves marathon1Done and returns to Stage
			// Select with marathonMode off.
			Assert.Equal(1, PlayerManager.uncommonPacks);
			Assert.Equal(1, PlayerPrefs.GetInt("marathon1Done"));
			Assert.True(RunUntil(() => Host.SceneName == "Stage Select", 2));
			Assert.False(LevelManager.marathonMode);
		}
	
		[Fact]
		public void ADeathEndsTheMarathonWithTheLoseButtons_RestartGoesBackToItsFirstStage_ReturnGoesToStageSelect()
		{
			OpenStageSelect().OpenWindow();
			Assert.True(InStage(4));
			Assert.True(RunUntil(() => LevelManager.instance.coins > 0, 1));
			Host.PressKey(KeyCode.Space);
			// Nothing is pressed in Stage 5, and the player loses the marathon's only life there.
			Assert.True(InStage(5));
			GiftFoundWindow window = null;
			Assert.True(RunUntil(() => (window = GameObject.Find("Marathon Window(Clone)")?.GetComponent<GiftFoundWindow>()) != null, 6));
			Host.Step();
			Assert.Equal(0, LevelManager.instance.livesRemaining);
			Assert.False(window.transform.Find("Win Buttons").gameObject.activeSelf);
			Assert.True(window.transform.Find("Lose Buttons").gameObject.activeSelf);
			// The losing window offers prize 1 worth the coins gathered so far. Those coins are
			// already banked, and the marathon is not marked done.
			Assert.Equal((1, LevelManager.marathonCoins), (window.prize.prize, window.prize.amount));
			Assert.Equal(LevelManager.marathonCoins, PlayerManager.coins);
			Assert.False(PlayerManager.marathonsDone[1]);

			// Restart sends the run back to Stage4 with the stage count reset to 0 and marathon
			// mode still on.
			window.RestartGame();
			Assert.True(RunUntil(() => Host.SceneName == "Stage4", 3));
			Assert.Equal(0, LevelManager.marathonStagesComplete);
			Assert.True(LevelManager.marathonMode);

			// With no input the first stage is lost again, which brings the window back within ten
			// seconds.
			Assert.True(RunUntil(() => (window = GameObject.Find("Marathon Window(Clone)")?.GetComponent<GiftFoundWindow>()) != null, 10));
			window.ReturnToMenu();
			Assert.True(RunUntil(() => Host.SceneName == "Stage Select", 3));
			Assert.False(LevelManager.marathonMode);
		}

		/// <summary>A marathon with three stages done: its last stage is loaded and finished, and its Marathon Window shows.</summary>
		internal static GiftFoundWindow FinishLastStage(int lastStage)
		{
			// Setting the mode and a count of three makes the next finished stage the fourth, so
			// finishing it ends the marathon.
			LevelManager.marathonMode = true;
			LevelManager.marathonStagesComplete = 3;
			Stage1.Register("Stage" + lastStage);
			// No menu scene is registered on this path, so the window prefabs are registered here
			// directly.
			Menus.RegisterWindows();
			Host.LoadScene("Stage" + lastStage);
			Assert.True(InStage(lastStage));
			Host.PressKey(KeyCode.Space);
			GiftFoundWindow window = null;
			Assert.True(RunUntil(() => (window = GameObject.Find("Marathon Window(Clone)")?.GetComponent<GiftFoundWindow>()) != null, 4));
			Host.Step();
			return window;
		}

		/// <summary>
		/// The marathon index is (lastStage - 3) / 4. Stage 3 gives 0, stage 7 gives 1, stage 11
		/// gives 2, and stage 35 gives (35 - 3) / 4 = 8.
		/// </summary>
		[Theory]
		[InlineData(3, 1, 100)]
		[InlineData(11, 1, 500)]
		[InlineData(35, 6, 1)]
		public void TheMarathonPrizeFollowsTheMarathon(int lastStage, int prize, int amount)
		{
			GiftFoundWindow window = FinishLastStage(lastStage);
			Assert.Equal((prize, amount), (window.prize.prize, window.prize.amount));
			Assert.True(PlayerManager.marathonsDone[(lastStage - 3) / 4]);
		}
	}
}
