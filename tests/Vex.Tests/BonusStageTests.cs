/*
 * Builds small bonus stages with limited lives and checks their scoring: each death records the
 * progress as a percent, stars follow the best percent, coins are banked when the lives run out,
 * and reaching the portal gives three stars and a hidden character. Results are read from
 * PlayerManager statics and PlayerPrefs, and Restart followed by LoadGame shows what was saved.
 */
using UnityEngine;
using UnityHost;
using Xunit;

namespace Vex.Tests
{
	public class BonusStageTests : GameTest
	{
		/// <summary>
		/// A floor from -6 to 60, a start checkpoint at 1, one coin at 5, a spike at spikeX and a
		/// portal at 40; where the spike sits decides how far the player gets and so the percent
		/// recorded at each death.
		/// </summary>
		static LevelManager StartBonus(string name, float spikeX)
		{
			// Marking the bonus help as seen keeps its message from stopping play.
			PlayerManager.helpSeen[(int)HelpMessageEvent.BONUS] = 1;
			Stage1.Register(name, stage =>
			{
				Stage1.Block(stage, "Block", -6, 60);
				Stage1.Checkpoint(stage, "Start Checkpoint", 1, 0);
				Stage1.Coin(stage, 5, 0.6f);
				Stage1.Spike(stage, spikeX);
				GameObject portal = Stage1.Obj("Portal", stage, 40, 1, typeof(SpriteRenderer), typeof(Animator), typeof(Portal));
				Stage1.Box(portal, 1, 2);
				Stage1.Obj("Portal Glow", portal.transform).SetActive(false);
			}, lm => lm.unlimitedLives = false);
			Host.LoadScene(name);
			Assert.True(RunUntil(() => LevelManager.instance.player != null && !LevelManager.instance.playerDead, 3));
			return LevelManager.instance;
		}

		[Fact]
		public void J5_ThreeLivesThenOutOfLivesGivesTheStarsOfTheBestProgress_KeepsItAndBanksTheCoins()
		{
			LevelManager lm = StartBonus("Bonus Stage I", 24);
			GameObject bar = GameObject.Find("Marathon Bar");
			Assert.NotNull(bar);
			Assert.Equal("3 lives", GameObject.Find("Deaths Text").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(RunUntil(() => lm.playerDead, 5));
			// A spike at 24 gives a percent between 55 and 60, and being the first try it is
			// marked as a new best.
			Assert.InRange(lm.progress, 55, 60);
			Assert.True(lm.newBest.activeSelf);
			Assert.Equal(lm.progress / 100f, bar.transform.Find("Bar").GetComponent<UnityEngine.UI.Image>().fillAmount, 1);

			Assert.True(RunUntil(() => lm.livesRemaining == 0, 12));
			// One star for the first bonus stage and none for the second, which has not been
			// played.
			Assert.Equal(new[] { 1, 0 }, PlayerManager.bonusLevelStars);
			int best = PlayerManager.bonusLevelPercent[0];
			Assert.InRange(best, 55, 60);
			Assert.Equal("Best: " + best + "%", lm.completeWindow.GetComponent<StageWindow>().deaths.text);
			Assert.True(lm.completeWindow.activeSelf);
			Assert.Equal(lm.coins, PlayerManager.coins);
			Assert.Equal(best, PlayerPrefs.GetInt("bonusLevel0Score"));
			Assert.Equal(1, PlayerPrefs.GetInt("bonusLevel0Stars"));
			Assert.True(RunUntil(() => lm.completeWindow.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Stage Summary Buttons"), 5));
			// The no-deaths prize shows x10 and fails, since this run ended in deaths.
			Assert.Equal("x10", NoDeathsMultiplier.instance.prize.text);
			Assert.False(NoDeathsMultiplier.instance.success);
		}

		[Fact]
		public void SeventyFivePercentGivesTwoStars_FinishingTheVexationGivesThreeAndItsHiddenCharacter()
		{
			LevelManager lm = StartBonus("The Vexation", 31);
			// A spike at 31 gives 75 to 80 percent, enough for two stars.
			Assert.True(RunUntil(() => lm.livesRemaining == 0, 16));
			Assert.Equal(2, PlayerManager.bonusLevelStars[1]);
			Assert.InRange(PlayerManager.bonusLevelPercent[1], 75, 80);

			int banked = PlayerManager.coins;
			// With the spike at 90, past the portal at 40, the second run can reach the portal.
			lm = StartBonus("The Vexation", 90);
			Assert.True(RunUntil(() => lm.coins == 1, 1));
			Host.PressKey(KeyCode.Space);
			Assert.True(RunUntil(() => PlayerManager.bonusLevelPercent[1] == 100, 3));
			// Finishing banks the single coin on top of what the earlier run banked.
			Assert.Equal(banked + 1, PlayerManager.coins);
			Assert.Equal(3, PlayerManager.bonusLevelStars[1]);
			Assert.Equal(3, lm.livesRemaining);
			Assert.Equal("Great job!", lm.completeWindow.transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(RunUntil(() => lm.completeWindow.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Stage Summary Buttons"), 3));
			Assert.Equal("x25", NoDeathsMultiplier.instance.prize.text);
			Assert.True(NoDeathsMultiplier.instance.success);

			// The hidden character at 75 is not unlocked in memory; it shows only once LoadGame
			// reads the saved data.
			Assert.False(PlayerManager.skinsUnlocked[75]);
			Restart();
			PlayerManager.LoadGame();
			Assert.True(PlayerManager.skinsUnlocked[75]);
		}

		[Fact]
		public void HiddenCharactersUnlockByTheirRules()
		{
			PlayerManager.RefreshHiddenCharacters();
			Assert.False(PlayerManager.skinsUnlocked[76] || PlayerManager.skinsUnlocked[77] || PlayerManager.skinsUnlocked[78]);
			PlayerManager.levelsComplete[35] = true;
			PlayerManager.stars = (36 + 2) * 3;
			for (int i = 0; i < PlayerManager.totalGifts; i++) PlayerManager.prizesFound[i] = true;
			// With stage 35 complete, stars at (36 + 2) * 3 = 114 and every gift found, characters
			// 76, 77 and 78 unlock, while 75 stays locked because it needs The Vexation finished,
			// as the previous test shows.
			PlayerManager.RefreshHiddenCharacters();
			Assert.True(PlayerManager.skinsUnlocked[76] && PlayerManager.skinsUnlocked[77] && PlayerManager.skinsUnlocked[78]);
			Assert.False(PlayerManager.skinsUnlocked[75]);
		}
	}
}
