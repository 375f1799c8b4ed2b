/*
 * Checks the no-deaths multiplier shown at the end of a stage. JumpTheSpike waits until the player
 * is 2.5 units before Stage1.SpikeX and then presses up. MultiplierDecided waits until the
 * multiplier either succeeds or plays its failure animation. The tests cover a deathless run
 * paying once, a run with a death paying nothing, and the label each stage shows.
 */
using UnityEngine;
using UnityHost;
using Xunit;

namespace Vex.Tests
{
	public class StageWindowTests : GameTest
	{
		/// <summary>
		/// The instance is read again on each access and is null until the multiplier appears.
		/// </summary>
		static NoDeathsMultiplier Multiplier => NoDeathsMultiplier.instance;

		static void JumpTheSpike(LevelManager lm)
		{
			Assert.True(RunUntil(() => lm.player.transform.position.x >= Stage1.SpikeX - 2.5f, 6));
			Host.PressKey(KeyCode.UpArrow);
		}

		/// <summary>
		/// The null test comes first so that nothing is read before the multiplier exists.
		/// </summary>
		static bool MultiplierDecided() => Multiplier != null && (Multiplier.success || Multiplier.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("No_Deaths_Failure"));

		[Fact]
		public void J20_NoDeathsPaysTheStageMultiplierOnceWhenTapped()
		{
			LevelManager lm = StartStage();
			JumpTheSpike(lm);
			Assert.True(RunUntil(MultiplierDecided, 15));
			Assert.Equal(0, lm.deaths);
			Assert.True(Multiplier.success);
			Assert.Equal("x1.2", Multiplier.prize.text);
			int banked = PlayerManager.coins;
			Assert.Equal(lm.coins, banked);

			Multiplier.MultiplierTapped();
			// The x1.2 prize pays a bonus of 0.2 times the stage coins, rounded: 30 coins gives 6,
			// shown as "+6".
			int bonus = Mathf.RoundToInt(lm.coins * 0.2f);
			Assert.True(bonus > 0);
			Assert.Equal(banked + bonus, PlayerManager.coins);
			Assert.Equal("+" + bonus, Multiplier.coinValue.text);
			Assert.Equal(1, PlayerManager.helpSeen[(int)HelpMessageEvent.NO_DEATHS]);
			// A second tap must not pay again.
			Multiplier.MultiplierTapped();
			Assert.Equal(banked + bonus, PlayerManager.coins);
			Assert.True(RunUntil(() => lm.completeWindow.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Stage Summary Buttons"), 3));
		}

		[Fact]
		public void ADeathPastTheStageAllowancePlaysFailureAndTappingPaysNothing()
		{
			LevelManager lm = StartStage("Stage6");
			// Stage6 waits for the first death and its respawn before jumping, so the run ends
			// with one death and the multiplier fails.
			Assert.True(RunUntil(() => lm.deaths == 1 && !lm.playerDead, 6));
			JumpTheSpike(lm);
			Assert.True(RunUntil(MultiplierDecided, 15));
			Assert.False(Multiplier.success);
			int coins = PlayerManager.coins;
			Multiplier.MultiplierTapped();
			Assert.Equal(coins, PlayerManager.coins);
			Assert.Equal(0, PlayerManager.helpSeen[(int)HelpMessageEvent.NO_DEATHS]);
		}

		[Theory]
		[InlineData("Stage3", "x1.2")]
		[InlineData("Stage4", "x1.4")]
		[InlineData("Stage31", "x5")]
		[InlineData("Stage32", "x10")]
		public void TheMultiplierFollowsTheStageTable(string stage, string multiplier)
		{
			LevelManager lm = StartStage(stage);
			// Space is pressed, then the test waits up to 4 seconds for the multiplier to appear
			// before reading its label.
			Host.PressKey(KeyCode.Space);
			Assert.True(RunUntil(() => Multiplier != null, 4));
			Assert.Equal(multiplier, Multiplier.prize.text);
		}
	}
}
