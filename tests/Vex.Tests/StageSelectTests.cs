/*
 * Drives the stage select scene from a prepared save. OpenStageSelect fills PlayerManager
 * progress, recomputes the star totals, loads the scene and waits for act 1's unlock animation to
 * end, so every test starts with act 1 half locked (actsUnlocked[1] == 1). The first test reads
 * the act buttons' texts and animator states. It then buys act 1 with one badge, after closing the
 * locked help window, and opens act 0 and its second stage before going to Stage1. The second test
 * starts with no badges, so a purchase attempt opens the IAP screen instead, and it checks the map
 * scroll and where level 0 leads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Vex.Tests
{
	public class StageSelectTests : GameTest
	{
		/// <summary>
		/// Finds an act button by its object name, e.g. Act(1) looks up "Act 1 Button".
		/// </summary>
		static StageButton Act(int id) => GameObject.Find("Act " + id + " Button").GetComponent<StageButton>();
		/// <summary>
		/// Reads animator layer 0: "open" for the unlock state, "locked" for the full lock state,
		/// and "other" for anything else, the half locked state included.
		/// </summary>
		static string State(Component c) => c.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Stage_Button_Unlock") ? "open"
			: c.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Stage_Button_Full_Lock") ? "locked" : "other";

		// Act 0 done with three stars, Skull Castle's bonus stage tried: act 1 wants four stars
		static void OpenStageSelect(int badges)
		{
			// Levels 0 to 3 are complete, and star 0 of levels 0, 1 and 2 is earned: three stars,
			// which the test later sees as "3/12" and "3/4".
			for (int i = 0; i < 4; i++) PlayerManager.levelsComplete[i] = true;
			for (int i = 0; i < 3; i++) PlayerManager.levelStarsGot[i][0] = true;
			// Level 1's five deaths appear later as "5" on "Stage 1 Button".
			PlayerManager.levelDeaths[1] = 5;
			PlayerManager.bonusLevelPercent[0] = 40;
			// Marked as seen here; the first test sets it back to 0 when it wants the help window
			// to appear.
			PlayerManager.helpSeen[(int)HelpMessageEvent.LOCKED] = 1;
			PlayerManager.badges = badges;
			// Totals are recomputed after the star flags are set and before the scene loads, so
			// the buttons show the new counts.
			PlayerManager.TotalStars();
			Menus.StageSelect();
			Host.LoadScene("Stage Select");
			// One step lets ScrollBackground start the act 1 unlock before it is asserted.
			Host.Step();
			// The map first shows act 1 going from locked to half locked
			Assert.Same(Act(1), ScrollBackground.instance.unlockingStage);
			Assert.True(RunUntil(() => ScrollBackground.instance.unlockingStage == null, 8));
			Assert.Equal(1, PlayerManager.actsUnlocked[1]);
		}

		[Fact]
		public void J7_ActsShowTheirLocks_AHalfLockedActIsBoughtWithBadgesAndUnlocks_AnActOpensItsStagesAndAStagePlays()
		{
			// One badge is exactly the act 1 price shown as "1" below.
			OpenStageSelect(badges: 1);
			Assert.Equal("open", State(Act(0)));
			Assert.Equal("3/12", Act(0).starCount.text);
			Assert.True(Act(1).stageLocked);
			Assert.Equal("3/4", Act(1).starsNeeded.text);
			Assert.Equal("1", Act(1).badgesNeeded.text);
			Assert.True(Act(2).stageLocked);
			Assert.Equal("locked", State(Act(2)));

			// With the help unseen, the first OpenStages only shows the help window; the badge
			// count stays at 1.
			PlayerManager.helpSeen[(int)HelpMessageEvent.LOCKED] = 0;
			Act(1).OpenStages();
			Host.Step();
			GameObject.Find("Help Window").GetComponent<GiftFoundWindow>().CloseWindow();
			Assert.True(RunUntil(() => GameObject.Find("Help Window") == null, 1.5f));
			Assert.Equal(1, PlayerManager.badges);
			// The second tap buys the act: badges go 1 to 0, and the purchase is saved under
			// "act1Purchased".
			Act(1).OpenStages();
			Assert.Equal(0, PlayerManager.badges);
			Assert.True(PlayerManager.actsPurchased[1]);
			Assert.Equal(1, PlayerPrefs.GetInt("act1Purchased"));
			// The act then moves to full unlock, state 2, through the half-to-unlock animation.
			Assert.True(RunUntil(() => PlayerManager.actsUnlocked[1] == 2, 8));
			Assert.True(Act(1).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Stage_Button_HalftoUnlock"));
			Assert.True(RunUntil(() => ScrollBackground.instance.unlockingStage == null, 2));

			Act(0).OpenStages();
			Assert.Equal(0, LevelManager.instance.onStage);
			Assert.True(GameObject.Find("Canvas").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Stage_Select_OpenAct0"));
			Host.Run(1);
			// After a second, the background colour must be within 0.02 of act 0's tint, summed
			// over the r, g and b differences.
			Color tint = GameObject.Find("Main Camera").GetComponent<StageSelect>().colouredBackgrounds[0], now = GameObject.Find("Background").GetComponent<SpriteRenderer>().color;
			Assert.InRange(Mathf.Abs(tint.r - now.r) + Mathf.Abs(tint.g - now.g) + Mathf.Abs(tint.b - now.b), 0, 0.02f);
			// "Stage 1 Button" is level index 1, hence its 5 deaths and the window title "2. Stage
			// 2".
			StageButton stage2 = GameObject.Find("Stage 1 Button").GetComponent<StageButton>();
			Assert.Equal("5", stage2.deathCount.text);
			Assert.Equal("Star Unlocked", stage2.stars[0].sprite.name);
			// The null-conditional lets an unset sprite count as not unlocked.
			Assert.NotEqual("Star Unlocked", stage2.stars[1].sprite?.name);

			stage2.OpenWindow();
			StageWindow window = GameObject.Find("Stage Window").GetComponent<StageWindow>();
			Assert.Equal("2. Stage 2", window.title.GetComponent<Text>().text);
			Assert.Equal("Collect 30 coins", window.goals[1].text);
			Assert.Equal("Get 8 or less deaths", window.goals[2].text);
			Assert.Equal(new[] { true, false, false }, window.checks.Select(c => c.activeSelf));
			Assert.Equal(2, window.skulls.Count(s => s.color != window.skullColours[5]));

			// Stage1 is registered before GotoLevel so that the "Stage1" scene can load.
			Stage1.Register("Stage1");
			LevelManager.instance.GotoLevel();
			Assert.True(RunUntil(() => Host.SceneName == "Stage1", 2));
		}

		[Fact]
		public void ShortOfBadgesTheIAPOpens_TheFirstStageGoesToTheOpeningScene_TheMapEasesToTheNextAct()
		{
			// With no badges, OpenStages cannot buy act 1, so the act stays unpurchased and the
			// IAP object appears.
			OpenStageSelect(badges: 0);
			Act(1).OpenStages();
			Assert.False(PlayerManager.actsPurchased[1]);
			Assert.NotNull(GameObject.Find("IAP"));

			// The x position is rounded before the comparison because the map eases toward -360
			// rather than jumping there.
			Assert.True(RunUntil(() => Mathf.Round(ScrollBackground.instance.stage.localPosition.x) == -360, 3));

			// Level 0 sends the player to "Opening Scene" instead of a stage scene.
			LevelManager.instance.onLevel = 0;
			LevelManager.instance.GotoLevel();
			Assert.Equal("Opening Scene", LevelManager.instance.sceneDestination);
		}
	}
}
