/*
 * Tests for the hidden gift on Stage 5. Each test builds a course with a block, a start checkpoint
 * and a bonus Portal at x 8, y 2. It runs the player right past x 6.5, presses Up, and takes the
 * "Gift Found" window that opens. A claim is then checked against PlayerManager's counters, the
 * saved prefs, the daily quests and a respawn. The double claim goes through the admob class's
 * rewarded video. GameTest supplies each test with a fresh prefs file and reset statics, so every
 * counter starts from its initial value.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Vex.Tests
{
	public class GiftTests : GameTest
	{
		// Stage 5 with a hidden gift above the run: a jump reaches it
		static LevelManager GiftStage(int reward)
		{
			// The gift window and the Confetti prefab it loads are fetched by path when the portal
			// opens, so they are registered before the stage loads.
			Menus.RegisterWindows();
			return StartStage("Stage5", stage =>
			{
				Stage1.Block(stage, "Block", -6, 60);
				Stage1.Checkpoint(stage, "Start Checkpoint", 1, 0);
				// The portal's 1 by 1.5 box sits 2 units above the run at x 8, so the player only
				// reaches it by jumping.
				GameObject gift = Stage1.Obj("Bonus Portal", stage, 8, 2, typeof(Portal));
				Stage1.Box(gift, 1, 1.5f);
				// The bonus flag and the reward index are set on the component here, and that
				// index decides the prize the window offers.
				gift.GetComponent<Portal>().bonus = true;
				gift.GetComponent<Portal>().reward = reward;
			});
		}

		static GiftFoundWindow TakeTheGift(LevelManager lm)
		{
			// A jump started once x passes 6.5 arcs into the portal box at x 8.
			Assert.True(RunUntil(() => lm.player.transform.position.x > 6.5f, 3));
			Host.PressKey(KeyCode.UpArrow);
			Assert.True(RunUntil(() => GameObject.Find("Gift Found") != null, 2));
			// One more frame passes before the window's component and prize are read.
			Host.Step();
			return GameObject.Find("Gift Found").GetComponent<GiftFoundWindow>();
		}

		[Fact]
		public void J10_TheBonusPortalOpensTheGift_ClaimGrantsIt_MarksTheStage_MovesTheGiftQuests_AndRespawns()
		{
			// Quests 26 and 27 are placed in today's list and saved before the stage loads, so the
			// claim below has to move each of them by exactly one.
			PlayerManager.dailyQuests = new[] { 26, 27, 2, 3 };
			PlayerManager.SaveGame();
			LevelManager lm = GiftStage(1);
			Assert.Equal("Bonus Portal", GameObject.Find("Bonus Portal").name);
			Assert.True(GameObject.Find("Bonus Portal").GetComponent<Portal>().bonusPrefab);
			GiftFoundWindow gift = TakeTheGift(lm);
			Assert.True(LevelManager.gamePaused);
			// Reward 1 offers prize 1 with amount 250, and the coin check below expects those 250
			// on top of another 100.
			Assert.Equal((1, 250), (gift.prize.prize, gift.prize.amount));

			gift.ClaimReward();
			Assert.Equal(250 + 100, PlayerManager.coins);
			Assert.True(PlayerManager.prizesFound[5]);
			Assert.Equal(1, PlayerPrefs.GetInt("level5Gift"));
			Assert.Equal(1, PlayerManager.quests[26].dailyProgress);
			Assert.Equal(1, PlayerManager.quests[27].dailyProgress);
			Assert.False(LevelManager.gamePaused);
			// After the claim the player dies and respawns with deaths still at 0, back near the
			// checkpoint at x 1, so the checks accept x from 0 to 2.
			Assert.True(RunUntil(() => lm.playerDead, 1));
			Assert.Equal(0, lm.deaths);
			Assert.True(RunUntil(() => !lm.playerDead, 3));
			Assert.InRange(lm.player.transform.position.x, 0, 2);
			Assert.True(RunUntil(() => lm.player.transform.position.x > 6.5f, 3));
			// On the second pass the jump no longer pauses the game and the player carries on past
			// x 8.5, so a claimed gift does not open again.
			Host.PressKey(KeyCode.UpArrow);
			Host.Run(1);
			Assert.False(LevelManager.gamePaused);
			Assert.True(lm.player.transform.position.x > 8.5f);

			// After a reload the saved level5Gift mark leaves the stage without its Bonus Portal.
			lm.ReloadScene();
			Assert.True(RunUntil(() => LevelManager.instance != lm && LevelManager.instance.player != null, 3));
			Host.Step();
			Assert.Null(GameObject.Find("Bonus Portal"));
		}

		[Fact]
		public void ClaimDoubleWatchesARewardedAdAndGrantsTwice()
		{
			LevelManager lm = GiftStage(3);
			GiftFoundWindow gift = TakeTheGift(lm);
			// Reward 3 offers prize 4, amount 1, and the doubled grant lands in rarePacks as 2.
			Assert.Equal((4, 1), (gift.prize.prize, gift.prize.amount));
			gift.ClaimRewardDouble();
			Assert.NotNull(GameObject.Find("Ad Loading"));
			// Audio is muted while the video plays, then unmuted with the background track back at
			// volume 1 two frames after the grant.
			Assert.True(RunUntil(() => AudioManager.instance.mute, 0.5f));
			Assert.True(RunUntil(() => PlayerManager.rarePacks == 2, 2));
			Assert.Contains("rewarded", admob.Admob.Instance().Shown);
			Assert.True(PlayerManager.prizesFound[5]);
			Host.Step(2);
			Assert.False(AudioManager.instance.mute);
			Assert.Equal(1, AudioManager.instance.backgroundTrack.volume);
			Assert.Null(GameObject.Find("Ad Loading"));
		}

		[Fact]
		public void ClosingTheVideoBeforeItsRewardGrantsNothingAndLeavesTheGiftToClaim()
		{
			LevelManager lm = GiftStage(3);
			GiftFoundWindow gift = TakeTheGift(lm);
			gift.ClaimRewardDouble();
			Assert.True(RunUntil(() => AudioManager.instance.mute, 0.5f));
			Host.Run(0.5f);
			// If the video is closed before its reward, rarePacks stays 0 and the window stays
			// open, so a plain claim afterwards still grants 1.
			admob.Admob.Instance().CloseVideoEarly();
			Host.Run(2);
			Assert.Equal(0, PlayerManager.rarePacks);
			Assert.False(AudioManager.instance.mute);
			gift.ClaimReward();
			Assert.Equal(1, PlayerManager.rarePacks);
		}

		/// <summary>
		/// Each case pairs a reward index with the PlayerManager field that should count its prize
		/// and the expected value after one claim. The field is read by reflection, so a renamed
		/// field makes GetField return null and the test throw.
		/// </summary>
		[Theory]
		[InlineData(0, "coins", 100)]
		[InlineData(2, "uncommonPacks", 1)]
		[InlineData(4, "ultraRarePacks", 1)]
		[InlineData(5, "coins", 5000)]
		public void EachRewardGrantsItsPrize(int reward, string counter, int amount)
		{
			LevelManager lm = GiftStage(reward);
			TakeTheGift(lm).ClaimReward();
			Assert.Equal(amount, (int)typeof(PlayerManager).GetField(counter).GetValue(null));
		}
	}
}
