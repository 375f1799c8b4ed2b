/*
 * Plays Stage1 with a single UpArrow press at 6.45 seconds and samples the death count, player x
 * and checkpoint at each log line that contains "respawned". It then checks for exactly one
 * respawn at the checkpoint and that finishing the stage saved level 1 to both PlayerManager and
 * PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Vex.Tests
{
	public class StageTests : GameTest
	{
		[Fact]
		public void J2_DeathAtTheSpikeRespawnsAtTheCheckpoint_ThePortalCompletesAndSavesTheStage()
		{
			Stage1.Register();
			List<(int deaths, float x, Vector2 checkpoint)> respawns = new List<(int, float, Vector2)>();
			Play.Run(new[] { (6.45f, KeyCode.UpArrow) }, line =>
			{
				if (line.Contains("respawned"))
					respawns.Add((LevelManager.instance.deaths, LevelManager.instance.player.transform.position.x, LevelManager.instance.playerCheckpoint));
			});

			// Assert.Single fails unless there was exactly one respawn, and that respawn must come
			// after the first death.
			Assert.Equal(1, Assert.Single(respawns).deaths);
			// The last argument is decimal precision, so the x values need to match only to one
			// place.
			Assert.Equal(Stage1.CheckpointX, respawns[0].checkpoint.x, 1);
			Assert.Equal(Stage1.CheckpointX, respawns[0].x, 1);

			LevelManager lm = LevelManager.instance;
			// The coin star depends on how many coins this run collected against the level's
			// requirement, so with too few coins the expected row is true, false, true and
			// level1Star1 is 0.
			bool coinStar = lm.coins >= PlayerManager.levelStarReqs[1][1];
			Assert.True(PlayerManager.levelsComplete[1]);
			Assert.Equal(new[] { true, coinStar, true }, PlayerManager.levelStarsGot[1]);
			Assert.Equal(1, PlayerManager.levelDeaths[1]);
			Assert.Equal(lm.coins, PlayerManager.coins);
			Assert.Equal(1, PlayerPrefs.GetInt("level1Complete"));
			Assert.Equal(1, PlayerPrefs.GetInt("level1Deaths"));
			Assert.Equal(new[] { 1, coinStar ? 1 : 0, 1 }, new[] { PlayerPrefs.GetInt("level1Star0"), PlayerPrefs.GetInt("level1Star1"), PlayerPrefs.GetInt("level1Star2") });
			Assert.Equal(lm.coins, PlayerPrefs.GetInt("coins"));
		}
	}
}
