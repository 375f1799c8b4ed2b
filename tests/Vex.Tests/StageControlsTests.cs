/*
 * Checks in-stage controls on built stages. These are pause with its canvas animation, mute, and
 * the retry pop-up and reload. They also include the skip pop-up after repeated deaths and
 * keyboard shortcuts per platform. The tests wait on LevelManager.gamePaused, deaths, and a new
 * LevelManager.instance after a reload.
 */
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Vex.Tests
{
	public class StageControlsTests : GameTest
	{
		static Animator Canvas => GameObject.Find("Canvas").GetComponent<Animator>();

		[Fact]
		public void J3_PauseResumesOnceTheCanvasClipEnds_MuteFlips_RetryReloadsTheStage()
		{
			LevelManager lm = StartStage("Stage5");
			lm.TogglePause();
			Assert.True(LevelManager.gamePaused);
			Assert.True(Canvas.GetCurrentAnimatorStateInfo(0).IsName("Canvas_Level End"));
			Assert.True(Canvas.GetBool("Paused"));
			float x = lm.player.transform.position.x;
			Host.Run(0.5f);
			Assert.Equal(x, lm.player.transform.position.x);

			// An immediate second toggle keeps the game paused. After a further 0.6, the toggle
			// resumes it and clears Paused.
			lm.TogglePause();
			Assert.True(LevelManager.gamePaused);
			Host.Run(0.6f);
			lm.TogglePause();
			Assert.False(LevelManager.gamePaused);
			Assert.False(Canvas.GetBool("Paused"));
			Assert.True(RunUntil(() => lm.player.transform.position.x > x + 1, 1));

			lm.ToggleMute();
			Assert.True(AudioListener.pause);
			lm.ToggleMute();
			Assert.False(AudioListener.pause);

			lm.CallPopUp("Retry");
			Assert.NotNull(GameObject.Find("Retry Pop Up"));
			lm.ReloadScene();
			Assert.True(RunUntil(() => LevelManager.instance != lm, 2));
			Assert.Equal("Stage5", Host.SceneName);
			Assert.Equal(0, LevelManager.instance.deaths);
		}

		[Fact]
		public void SkipPopUpOpensAtTheSeventhDeath_GotoNextCheckpointSpendsThreeBadges_ElseCallsTheIAP()
		{
			LevelManager lm = StartStage("Stage5");
			PlayerManager.badges = 3;
			// The seventh death on Stage5 opens the skip pop-up and pauses the game.
			Assert.True(RunUntil(() => lm.deaths == 7, 30));
			Assert.NotNull(GameObject.Find("Skip Pop Up"));
			Assert.True(LevelManager.gamePaused);
			Host.Run(2.5f); // read while dead: the death particles have finished

			// With 3 badges, the skip spends all three, closes the pop-up and resumes. It also
			// moves the checkpoint to Checkpoint2X, where the player respawns.
			lm.player.GotoNextCheckpoint();
			Assert.Equal(0, PlayerManager.badges);
			Assert.Null(GameObject.Find("Skip Pop Up"));
			Assert.False(LevelManager.gamePaused);
			Assert.Equal(Stage1.Checkpoint2X, lm.playerCheckpoint.x, 1);
			Assert.True(RunUntil(() => !lm.playerDead, 3));
			Assert.Equal(Stage1.Checkpoint2X, lm.player.transform.position.x, 1);

			lm.ReloadScene();
			Assert.True(RunUntil(() => LevelManager.instance != lm && !LevelManager.instance.playerDead, 4));
			lm = LevelManager.instance;
			Assert.True(RunUntil(() => lm.deaths == 7, 30));
			// Badges are now 0, so the skip opens the IAP and the pop-up stays.
			lm.player.GotoNextCheckpoint();
			Assert.Equal(0, PlayerManager.badges);
			Assert.NotNull(GameObject.Find("IAP"));
			Assert.NotNull(GameObject.Find("Skip Pop Up"));
		}

		[Fact]
		public void TheSkipPopUpIsRefusedOnTheFirstStages()
		{
			LevelManager lm = StartStage("Stage1");
			Assert.True(RunUntil(() => lm.deaths == 7, 30));
			Assert.Null(GameObject.Find("Skip Pop Up"));
			Assert.False(LevelManager.gamePaused);
		}

		[Fact]
		public void RunKeyboard_WebGLHasPauseMuteRetryAndEscape_OtherPlatformsSpaceToThePortal()
		{
			LevelManager lm = StartStage("Stage5");
			// Off WebGL, Space takes the player to the portal's x within one step.
			Host.PressKey(KeyCode.Space);
			Host.Step();
			Assert.Equal(GameObject.Find("Portal").transform.position.x, lm.player.transform.position.x, 1);

			Host.SetPlatform(RuntimePlatform.WebGLPlayer);
			// SetPlatformSettings is private and static, so it is invoked through reflection to
			// apply the WebGL setting before the next stage starts.
			typeof(PlayerManager).GetMethod("SetPlatformSettings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
			lm = StartStage("Stage5");
			Host.PressKey(KeyCode.P);
			Host.Step();
			Assert.True(LevelManager.gamePaused);
			// Waits past the pause clip, since a resume before it ends leaves the game paused.
			Host.Run(1.1f);
			Host.PressKey(KeyCode.Escape);
			Host.Step();
			Assert.False(LevelManager.gamePaused);
			Host.PressKey(KeyCode.M);
			Host.Step();
			Assert.True(AudioListener.pause);
			Host.PressKey(KeyCode.R);
			Host.Step();
			Assert.NotNull(GameObject.Find("Retry Pop Up"));
			// Space with the retry pop-up open reloads the stage.
			Host.PressKey(KeyCode.Space);
			Assert.True(RunUntil(() => LevelManager.instance != lm, 2));
		}
	}
}
