/*
 * Checks that the first LoadGame seeds a save, and that progress written by SaveGame comes back
 * through LoadGame after a restart. Also checks that ClearSave requests a quit and leaves the next
 * launch empty. Restart resets in-memory state, so each LoadGame reads only what was persisted.
 */
using System;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Vex.Tests
{
	public class SaveTests : GameTest
	{
		[Fact]
		public void J1_FirstOpenSeedsTheSave_ProgressSurvivesARestart_ClearSaveWipesIt()
		{
			PlayerManager.LoadGame();
			// The first load marks the first open, stamps today's day of year and seeds daily
			// quests 0 to 3.
			Assert.Equal(1, PlayerPrefs.GetInt("firstOpen"));
			Assert.Equal(DateTime.Today.DayOfYear, PlayerPrefs.GetInt("DailyQuestDay"));
			Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { PlayerPrefs.GetInt("DailyQuest0"), PlayerPrefs.GetInt("DailyQuest1"), PlayerPrefs.GetInt("DailyQuest2"), PlayerPrefs.GetInt("DailyQuest3") });

			PlayerManager.coins = 321;
			PlayerManager.badges = 4;
			PlayerManager.levelsComplete[1] = true;
			PlayerManager.levelDeaths[1] = 6;
			PlayerManager.levelStarsGot[1][2] = true;
			PlayerManager.skinsUnlocked[7] = true;
			PlayerManager.prizesFound[3] = true;
			PlayerManager.quests[1].dailyProgress = 120;
			PlayerManager.commonPacks = 1; PlayerManager.uncommonPacks = 2; PlayerManager.rarePacks = 3; PlayerManager.ultraRarePacks = 4; PlayerManager.legendaryPacks = 5;
			PlayerManager.SaveGame();

			Restart();
			// Nothing is loaded right after Restart, so coins read 0 until LoadGame runs.
			Assert.Equal(0, PlayerManager.coins);
			PlayerManager.LoadGame();
			Assert.Equal(321, PlayerManager.coins);
			Assert.Equal(4, PlayerManager.badges);
			Assert.True(PlayerManager.levelsComplete[1]);
			Assert.Equal(6, PlayerManager.levelDeaths[1]);
			Assert.True(PlayerManager.levelStarsGot[1][2]);
			Assert.True(PlayerManager.skinsUnlocked[7]);
			Assert.True(PlayerManager.prizesFound[3]);
			Assert.Equal(120, PlayerManager.quests[1].dailyProgress);
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, new[] { PlayerManager.commonPacks, PlayerManager.uncommonPacks, PlayerManager.rarePacks, PlayerManager.ultraRarePacks, PlayerManager.legendaryPacks });
			Assert.Equal(new[] { 0, 1, 2, 3 }, PlayerManager.dailyQuests);

			PlayerManager.ClearSave();
			// ClearSave asks the host to quit, and the following launch loads defaults.
			Assert.True(Host.QuitRequested);
			Restart();
			PlayerManager.LoadGame();
			Assert.Equal(0, PlayerManager.coins);
			Assert.False(PlayerManager.levelsComplete[1]);
			Assert.False(PlayerManager.skinsUnlocked[7]);
		}
	}
}
