/*
 * Exercises the statistics pane against scores recorded on NPBinding.GameServices, along with the
 * Facebook login and share flow from the main menu. StatisticsWindow keeps its panel in
 * currentPanel: 2 for the board list and 3 for one board. The back button steps it down and then
 * closes the pane. The Facebook test checks the login reward, the button's child states and a
 * marathon share.
 */
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Vex.Tests
{
	public class SocialTests : GameTest
	{
		static void OpenMainMenu()
		{
			Menus.MainMenu();
			Host.LoadScene("Main Menu");
			Host.Step();
		}

		static StatisticsWindow OpenStatistics()
		{
			OpenMainMenu();
			LevelManager.instance.CallStatisticsPane();
			Host.Step(2);
			return StatisticsWindow.instance;
		}

		[Fact]
		public void J14_StatisticsSignsIn_LoadsTheNineMarathonBoards_ShowsThePlayersTimeAndRank_AndPagesThroughARow()
		{
			GameServices services = NPBinding.GameServices;
			// Ten runners score 9000 to 9900 in steps of 100, plus the player's 9549. Six scores
			// are lower, so the player ranks seventh.
			for (int i = 0; i < 10; i++) services.Record("marathon0", "Runner " + i, 9000 + i * 100);
			services.Record("marathon0", "You", 9549);
			StatisticsWindow stats = OpenStatistics();
			Assert.True(services.LocalUser.IsAuthenticated);
			Assert.Equal(2, stats.currentPanel);
			Assert.Equal("You", stats.username.text);
			Assert.Equal("01:35:49", stats.leaderboardTiles[0].transform.Find("Time").GetComponent<Text>().text);
			Assert.Equal("World: #7", stats.leaderboardTiles[0].transform.Find("Place").GetComponent<Text>().text);
			Assert.Equal("Unplaced", stats.leaderboardTiles[1].transform.Find("Place").GetComponent<Text>().text);

			stats.OpenLeaderboard(1);
			Assert.Equal(3, stats.currentPanel);
			// A page holds rows 1 to 8. The player's row, scores[6], takes playerNameColour while
			// the others stay white, and scores[8] stays hidden while results exist.
			Assert.Equal(Enumerable.Range(1, 8).Select(r => r.ToString()), stats.scores.Take(8).Select(s => s.rank.text));
			Assert.Equal(stats.scores[6].playerNameColour, stats.scores[6].username.color);
			Assert.Equal("01:35:49", stats.scores[6].time.text);
			Assert.Equal(Color.white, stats.scores[5].username.color);
			Assert.False(stats.scores[8].gameObject.activeSelf);

			stats.GotoNextPage();
			// Eleven scores leave ranks 9 to 11 on the second page.
			Assert.Equal(new[] { "9", "10", "11" }, stats.scores.Where(s => s.gameObject.activeSelf).Select(s => s.rank.text));
			stats.GotoPrevPage();
			Assert.Equal("1", stats.scores[0].rank.text);

			// Back from a board returns to panel 2 and resets the open board to 0. A second back
			// closes the pane after a step.
			LevelManager.instance.BackButton();
			Assert.Equal(2, stats.currentPanel);
			Assert.Equal(0, stats.currentLeaderboardOpenID);
			LevelManager.instance.BackButton();
			Host.Step();
			Assert.Null(GameObject.Find("Statistics Pane"));
		}

		[Fact]
		public void ALeaderboardWithNoScoresShowsTheNoResultsRow()
		{
			StatisticsWindow stats = OpenStatistics();
			stats.OpenLeaderboard(3);
			// An empty board shows only the no-results row, scores[8].
			Assert.True(stats.scores[8].gameObject.activeSelf);
			Assert.False(stats.scores[0].gameObject.activeSelf);
		}

		[Fact]
		public void J15_FacebookInitsOnOpen_LogsInOnceForTwoHundredFiftyCoins_LogsOut_AndSharesTheMarathonTime()
		{
			OpenMainMenu();
			Restart();
			OpenMainMenu();
			Assert.True(RunUntil(() => FB.IsInitialized, 1));
			GameObject button = GameObject.Find("Facebook Button");
			Assert.Equal(new Color(0.3f, 0.55f, 1f), button.GetComponent<Image>().color);
			Assert.True(button.transform.GetChild(1).gameObject.activeSelf);

			// Login completes only after a step. The first login pays 250 coins and saves
			// facebookActive, and later logins pay nothing more, even after a logout.
			LevelManager.instance.LogInToFacebookBasic();
			Assert.False(FB.IsLoggedIn);
			Host.Step();
			Assert.True(FB.IsLoggedIn);
			Assert.Contains("public_profile", AccessToken.CurrentAccessToken.Permissions);
			Assert.Equal(250, PlayerManager.coins);
			Assert.Equal(1, PlayerPrefs.GetInt("facebookActive"));
			Assert.True(button.transform.GetChild(2).gameObject.activeSelf);
			LevelManager.instance.LogInToFacebookBasic();
			Assert.Equal(250, PlayerManager.coins);

			// Logging out shows the button's child 0 again.
			PluginManager.instance.LogOutOfFacebook();
			Assert.False(FB.IsLoggedIn);
			Assert.True(button.transform.GetChild(0).gameObject.activeSelf);
			LevelManager.instance.LogInToFacebookBasic();
			Host.Step();
			Assert.True(FB.IsLoggedIn);
			Assert.Equal(250, PlayerManager.coins);

			// The last stage of act 0's marathon finished: its window shares the time
			GiftFoundWindow window = MarathonTests.FinishLastStage(3);
			// Sharing hides the share button and records one share whose name embeds the window's
			// time text.
			window.ShareToFacebook();
			Assert.False(window.transform.Find("Facebook Share").gameObject.activeSelf);
			var share = Assert.Single(FB.Shares);
			Assert.Equal("I just got " + window.time.text + " on a Vex marathon!", share.name);
			Assert.StartsWith("00:00:", window.time.text);
			Assert.Contains("vex-mobile", share.link.ToString());
		}
	}
}
