/*
 * Checks daily quests and the daily bonus through PlayerManager's statics, PlayerPrefs and the
 * screens that show them. A new day is made by saving and then writing yesterday's day of year
 * into DailyQuestDay, and Restart followed by LoadGame shows what is kept in saved data. The bonus
 * tests open the gift window from the Main Menu, claim it, and read counters back, one of them by
 * reflection.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Vex.Tests
{
	public class DailyTests : GameTest
	{
		/// <summary>
		/// The day key is written after SaveGame so it is the value LoadGame reads next.
		/// </summary>
		static void SaveAsIfYesterday()
		{
			PlayerManager.SaveGame();
			PlayerPrefs.SetInt("DailyQuestDay", DateTime.Today.AddDays(-1).DayOfYear);
		}

		[Fact]
		public void J8_ANewDayDealsFourQuests_ProgressPaysOnceAndShowsAtTheStageEnd_AllFourGiveThePack_TheScreenShowsThem()
		{
			PlayerManager.LoadGame();
			// Every quest's progress is set to 1 so the reset to 0 on the new day shows.
			foreach (DailyQuest q in PlayerManager.quests.Values) q.dailyProgress = 1;
			SaveAsIfYesterday();
			Restart();
			PlayerManager.LoadGame();
			int[] today = PlayerManager.dailyQuests.ToArray();
			Assert.Equal(4, today.Distinct().Count());
			Assert.All(today, q => Assert.Equal(0, PlayerManager.quests[q].dailyProgress));
			int difficulty = today.Sum(q => PlayerManager.quests[q].difficulty);
			// The rank follows the four difficulties' sum: under 5 gives 0, 5 to 9 gives 1, 10 or
			// more gives 2; a sum of 7 gives rank 1.
			Assert.Equal(difficulty < 5 ? 0 : difficulty < 10 ? 1 : 2, PlayerManager.packRank);
			// The four quests are saved under DailyQuest0 to DailyQuest3.
			Assert.Equal(today, Enumerable.Range(0, 4).Select(i => PlayerPrefs.GetInt("DailyQuest" + i)));
			Restart();
			PlayerManager.LoadGame();
			// A reload on the same day keeps the same four quests.
			Assert.Equal(today, PlayerManager.dailyQuests);

			// Today: play four games (three played), collect 250 coins (240 so far), and two quests already met
			PlayerManager.dailyQuests = new[] { 0, 1, 2, 3 };
			PlayerManager.packRank = 1;
			PlayerManager.quests[0].dailyProgress = 3;
			PlayerManager.quests[1].dailyProgress = 240;
			PlayerManager.quests[2].dailyProgress = PlayerManager.quests[3].dailyProgress = 1;
			// Reset to 0 so the rise from this stage end reads as exactly 1.
			PlayerManager.quests[9].total = 0;
			PlayerManager.SaveGame();
			LevelManager lm = StartStage();
			// Near the spike the UpArrow press makes the jump that ends the stage.
			Assert.True(RunUntil(() => lm.player.transform.position.x > Stage1.SpikeX - 2.5f, 6));
			Host.PressKey(KeyCode.UpArrow);
			DailyQuestComplete quest = null;
			Assert.True(RunUntil(() => (quest = GameObject.Find("Daily Quest Complete(Clone)")?.GetComponent<DailyQuestComplete>()) != null, 10));
			// The bank holds the stage's coins plus 50 and 150 more from the quests met at this
			// stage end.
			Assert.Equal(lm.coins + 50 + 150, PlayerManager.coins);
			// All four quests done at pack rank 1 gives one uncommon pack.
			Assert.Equal(1, PlayerManager.uncommonPacks);
			Assert.Equal(1, PlayerManager.quests[9].total);
			// The complete window waits while the quest popups show.
			Assert.False(lm.completeWindow.activeSelf);
			Assert.Equal("Gettin' By", quest.title.text);
			Assert.Equal((1, 50), (quest.GetComponentInChildren<Prize>().prize, quest.GetComponentInChildren<Prize>().amount));
			quest.ClaimReward();
			// Claiming the first popup brings a new instance, and claiming that one lets the
			// complete window appear.
			Assert.True(RunUntil(() => GameObject.Find("Daily Quest Complete(Clone)")?.GetComponent<DailyQuestComplete>() != quest && GameObject.Find("Daily Quest Complete(Clone)") != null, 1));
			GameObject.Find("Daily Quest Complete(Clone)").GetComponent<DailyQuestComplete>().ClaimReward();
			Assert.True(RunUntil(() => lm.completeWindow.activeSelf, 1));

			// Marking the gift help as seen keeps its message off Stage Select.
			PlayerManager.helpSeen[(int)HelpMessageEvent.GIFT] = 1;
			Menus.StageSelect();
			Host.LoadScene("Stage Select");
			Host.Step();
			Assert.Null(GameObject.Find("Quest Notifications"));
			Assert.NotNull(GameObject.Find("Quests Button"));
			LevelManager.instance.CallDailyQuests();
			Host.Step(2);
			GameObject screen = GameObject.Find("Daily Quests");
			// All four quests done, so the screen reports the reward as taken and ticks the first
			// quest.
			Assert.Equal("Reward got!", screen.GetComponent<DailyQuestScreen>().rewardText.text);
			DailyQuestUI first = screen.transform.Find("Quest 0").GetComponent<DailyQuestUI>();
			Assert.Equal("Welcoming Party", first.title.text);
			Assert.True(first.tick.activeSelf);
		}

		[Fact]
		public void AQuestScreenMidwayShowsProgressAndThePackStillToWin()
		{
			// Rank 2 is named as a Rare Pack, and the timer text starts with "Only ".
			PlayerManager.packRank = 2;
			PlayerManager.quests[1].dailyProgress = 100;
			Menus.StageSelect();
			Host.LoadScene("Stage Select");
			Host.Step();
			LevelManager.instance.CallDailyQuests();
			Host.Step(2);
			DailyQuestScreen screen = GameObject.Find("Daily Quests").GetComponent<DailyQuestScreen>();
			Assert.Equal("Reward: Rare Pack", screen.rewardText.text);
			Assert.StartsWith("Only ", screen.timer.text);
			DailyQuestUI coins = screen.transform.Find("Quest 1").GetComponent<DailyQuestUI>();
			// 100 of 250 coins gives a fill of 0.4 and the text "100/250 (40%)".
			Assert.Equal(0.4f, coins.progressBar.fillAmount, 3);
			Assert.Equal("100/250 (40%)", coins.progressText.text);
			Assert.False(coins.tick.activeSelf);
		}

		static GiftFoundWindow OpenDailyBonus()
		{
			Menus.MainMenu();
			Host.LoadScene("Main Menu");
			Host.Step();
			LevelManager.instance.CallDailyBonus();
			Host.Step();
			return GameObject.Find("Gift Found").GetComponent<GiftFoundWindow>();
		}

		[Fact]
		public void J9_TheDailyBonusGivesTodaysPrize_StartsTheRun_AdvancesTheDay_AndShowsTheTicks_OnceADay()
		{
			GiftFoundWindow gift = OpenDailyBonus();
			Assert.Equal("Daily Bonus!", gift.transform.Find("Title").GetComponent<Text>().text);
			// The first bonus day gives prize type 1, 150 coins, and starts a 30-day run from
			// today.
			Assert.Equal((1, 150), (gift.prize.prize, gift.prize.amount));
			gift.ClaimReward();
			Assert.Equal(150, PlayerManager.coins);
			Assert.Equal(DateTime.Today.DayOfYear, PlayerManager.dailyBonusUnlockDay);
			Assert.Equal((DateTime.Today.DayOfYear, DateTime.Today.DayOfYear + 30), (PlayerManager.startDay, PlayerManager.endDay));
			Assert.Equal(1, PlayerManager.currentBonus);
			Assert.Equal(1, PlayerPrefs.GetInt("currentBonus"));
			Host.Step();
			GameObject screen = GameObject.Find("Daily Bonus Screen");
			// The first tile's tick shows and the second's does not.
			Assert.True(screen.transform.Find("Tile1").GetChild(3).gameObject.activeSelf);
			Assert.False(screen.transform.Find("Tile2").GetChild(3).gameObject.activeSelf);

			LevelManager.instance.BackButton();
			// After BackButton closes the gift, a second call on the same day shows only the bonus
			// screen: no new gift and coins unchanged.
			Assert.True(RunUntil(() => GameObject.Find("Gift Found") == null, 1.5f));
			LevelManager.instance.CallDailyBonus();
			Host.Step();
			Assert.Null(GameObject.Find("Gift Found"));
			Assert.NotNull(GameObject.Find("Daily Bonus Screen"));
			Assert.Equal(150, PlayerManager.coins);

			Restart();
			PlayerManager.LoadGame();
			// The bonus day and run start survive a restart.
			Assert.Equal((1, DateTime.Today.DayOfYear), (PlayerManager.currentBonus, PlayerManager.startDay));
		}

		[Theory]
		[InlineData(1, "badges")]
		[InlineData(3, "rarePacks")]
		[InlineData(6, "ultraRarePacks")]
		[InlineData(9, "legendaryPacks")]
		public void EachBonusDayGrantsItsPrizeType(int day, string counter)
		{
			PlayerManager.currentBonus = day;
			// The unlock day is yesterday so today's bonus can be claimed.
			PlayerManager.dailyBonusUnlockDay = DateTime.Today.AddDays(-1).DayOfYear;
			OpenDailyBonus().ClaimReward();
			// The counter is read by field name through reflection, since each day fills a
			// different static.
			Assert.Equal(PlayerManager.GetDailyBonusAmount(day), (int)typeof(PlayerManager).GetField(counter).GetValue(null));
		}

		[Fact]
		public void LoadGameClearsTheBonusRunOnceItsEndDayHasPassed_ButNotBefore()
		{
			PlayerManager.LoadGame();
			PlayerManager.currentBonus = 12;
			PlayerManager.startDay = DateTime.Today.DayOfYear - 31;
			PlayerManager.endDay = DateTime.Today.DayOfYear - 1;
			PlayerManager.SaveGame();
			Restart();
			PlayerManager.LoadGame();
			// An end day already passed makes LoadGame clear the run to bonus 0 and start day -1.
			Assert.Equal((0, -1), (PlayerManager.currentBonus, PlayerManager.startDay));

			PlayerManager.currentBonus = 12;
			PlayerManager.endDay = DateTime.Today.DayOfYear + 5;
			PlayerManager.SaveGame();
			Restart();
			PlayerManager.LoadGame();
			// An end day still ahead keeps the run.
			Assert.Equal(12, PlayerManager.currentBonus);
		}
	}
}
