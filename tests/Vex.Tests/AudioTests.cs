/*
 * Plays a stage through the host and checks the AudioManager's sources: the looping stage track,
 * its target pitch at a checkpoint and its reset at a death, the portal fading the music, the
 * sounds left after a reload, mute, and the report for an unknown clip.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Vex.Tests
{
	public class AudioTests : GameTest
	{
		/// <summary>
		/// True when any AudioSource on the manager is playing the named clip, so several effects
		/// can be checked at once.
		/// </summary>
		static bool Playing(string clip) => AudioManager.instance.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip);

		[Fact]
		public void J19_StageLoopPlays_PitchRisesPerCheckpointAndResetsOnRespawn()
		{
			LevelManager lm = StartStage();
			AudioManager audio = AudioManager.instance;
			Assert.Equal("easy loop 1", audio.backgroundTrack.clip.name);
			Assert.True(audio.backgroundTrack.isPlaying && audio.backgroundTrack.loop);
			float start = audio.backgroundTrackStartPitch;

			Assert.True(RunUntil(() => Playing("checkpoint") && lm.playerCheckpoint.x > Stage1.CheckpointX - 1, 4));
			// One checkpoint raises the target pitch by 0.1; the actual pitch moves toward it over
			// time, which the next second of running shows.
			Assert.Equal(start + 0.1f, audio.backgroundTrackTargetPitch, 3);
			Assert.True(Playing("coincollect"));
			Host.Run(1);
			Assert.True(audio.backgroundTrack.pitch > start + 0.05f);

			Assert.True(RunUntil(() => lm.playerDead, 3));
			Assert.False(audio.backgroundTrack.isPlaying);
			Assert.True(RunUntil(() => !lm.playerDead, 3));
			Assert.Equal(start, audio.backgroundTrackTargetPitch);
			Assert.True(audio.backgroundTrack.isPlaying);
		}

		[Fact]
		public void ThePortalFadesTheMusicOut_AReloadStopsAll_MuteSilencesEffects_AMissingClipIsReported()
		{
			LevelManager lm = StartStage();
			AudioManager audio = AudioManager.instance;
			Host.PressKey(KeyCode.Space);
			Assert.True(RunUntil(() => Playing("portal"), 0.2f));
			Assert.True(RunUntil(() => !audio.backgroundTrack.isPlaying, 1));
			Assert.Equal(0, audio.backgroundTrack.volume);

			lm.ReloadScene();
			// Just after ReloadScene only the reverse effect is playing; the loop and every other
			// sound have stopped.
			Assert.Equal(new[] { "reverse" }, audio.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name));
			Assert.True(RunUntil(() => LevelManager.instance != lm && Playing("easy loop 1"), 2));
			// The same manager carries over the reload, so its sources are the ones checked
			// before.
			Assert.Same(audio, AudioManager.instance);

			audio.mute = true;
			audio.Play("coincollect");
			Assert.False(Playing("coincollect"));
			audio.mute = false;

			// The unknown clip is reported on standard error, which is captured and put back in
			// finally so later output still reaches the console.
			TextWriter error = Console.Error;
			StringWriter captured = new StringWriter();
			Console.SetError(captured);
			try { audio.Play("no such sound"); }
			finally { Console.SetError(error); }
			Assert.Contains("no such sound", captured.ToString());
		}
	}
}
