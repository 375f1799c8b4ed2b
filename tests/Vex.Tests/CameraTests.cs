/*
 * Checks camera and visual code in scenes built through Host.RegisterScene or Stage1 and stepped
 * frame by frame: the tracking camera's lead on the player, its pan back at a death and its snap
 * on respawn, CameraTrack fitting two targets and fading a shake, a mouse swipe drawn and read as
 * a jump, entrance items rising into place, and confetti taking a new colour.
 */
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Vex.Tests
{
	public class CameraTests : GameTest
	{
		static Vector3 Camera3 => Camera.main.transform.position;

		[Fact]
		public void J22_TheTrackingCameraLeadsThePlayer_PansBackToTheCheckpointAtADeath_AndSnapsOnRespawn()
		{
			LevelManager lm = StartStage();
			Host.Run(1);
			Vector3 p = lm.player.transform.position;
			// After a second of running the camera sits 2 to 3.5 units ahead of the player and 0.5
			// to 1.5 above.
			Assert.InRange(Camera3.x - p.x, 2, 3.5f);
			Assert.InRange(Camera3.y - p.y, 0.5f, 1.5f);
			Assert.Equal(-10, Camera3.z);

			Assert.True(RunUntil(() => lm.playerDead, 4));
			// During the death it pans back left, more than 5 units short of the spike.
			Assert.True(RunUntil(() => Camera3.x < Stage1.SpikeX - 5, 3));
			Assert.True(RunUntil(() => !lm.playerDead, 3));
			// Right after the respawn the camera is within 0.05 of the player plus (3, 1) at z
			// -10, so it snapped there rather than easing in.
			Assert.True(Vector3.Distance(lm.player.transform.position + new Vector3(3, 1, -10 - lm.player.transform.position.z), Camera3) < 0.05f);
		}

		[Fact]
		public void CameraTrackFollowsAndZoomsToFitItsTargets_AndShakesAfterAddShake()
		{
			CameraTrack track = null;
			Host.RegisterScene("Two Targets", () =>
			{
				track = Stage1.Obj("Camera Rig", null, 0, 0, typeof(CameraTrack)).GetComponent<CameraTrack>();
				Stage1.Obj("Camera", track.transform, 0, 0, typeof(Camera)).tag = "MainCamera";
				track.targetObjects = new[] { Stage1.Obj("A", null, 0, 0).transform, Stage1.Obj("B", null, 20, 4).transform }.ToList();
			});
			Host.LoadScene("Two Targets");
			Host.Run(3);
			// With targets at (0, 0) and (20, 4), after three seconds the rig settles at about
			// (12, 2.5).
			Assert.Equal(12, track.transform.position.x, 1);
			Assert.Equal(2.5f, track.transform.position.y, 1);
			// The expected size is 12 over the camera's aspect ratio plus the rig's padding,
			// within 0.05.
			float fit = 12 / Camera.main.aspect + track.screenEdgePadding;
			Assert.InRange(Camera.main.orthographicSize, fit - 0.05f, fit + 0.05f);

			Vector3 still = track.transform.position;
			track.AddShake(0.1f);
			Host.Step(3);
			Assert.NotEqual(still, track.transform.position);
			// Three frames after AddShake(0.1) the rig has moved and the intensity has begun to
			// fall but not ended; a second later it is 0.
			Assert.InRange(track.shakeIntensity, 0.01f, 0.1f);
			Host.Run(1);
			Assert.Equal(0, track.shakeIntensity);
		}

		[Fact]
		public void ASwipeUpIsDrawnAndMakesThePlayerJump()
		{
			LevelManager lm = StartStage();
			Vector3 from = new Vector3(900, 300), to = new Vector3(920, 700);
			Host.SetMouse(from, true);
			Host.Step();
			Host.SetMouse(to, true);
			Host.Step();
			LineRenderer line = GameObject.Find("Swipe Display").GetComponent<LineRenderer>();
			// The line's tenth point lies on the mouse's world position and its first over three
			// units away, so the drag is drawn along its length.
			Assert.True(Vector2.Distance(Camera.main.ScreenToWorldPoint(to), line.GetPosition(9)) < 0.2f);
			Assert.True(Vector2.Distance(line.GetPosition(0), line.GetPosition(9)) > 3);
			Host.SetMouse(to, false);
			Host.Step();
			// Releasing the mouse registers the upward swipe; five frames later the player is
			// falling above y 1.
			Assert.True(SwipeTracker.swipes[(int)SwipeTracker.SWIPES.UP]);
			Host.Step(5);
			Assert.Equal(Player.State.Falling, lm.player.currentState);
			Assert.True(lm.player.transform.position.y > 1);
		}

		[Fact]
		public void EntranceItemsInViewAtTheStartRiseIntoPlace_OthersStay()
		{
			SpriteRenderer near = null, far = null;
			Stage1.Register("Stage1", stage =>
			{
				Stage1.Block(stage, "Block", -6, 60);
				near = Stage1.Obj("Tree", stage, 4, 2, typeof(SpriteRenderer), typeof(EntranceItem)).GetComponent<SpriteRenderer>();
				far = Stage1.Obj("Far Tree", stage, 40, 2, typeof(SpriteRenderer), typeof(EntranceItem)).GetComponent<SpriteRenderer>();
			});
			Host.LoadScene("Stage1");
			Host.Step();
			// A frame after loading, the tree in view sits at y 0 and fully transparent; in 1.5
			// seconds it rises to its placed y of 2 and fades in.
			Assert.Equal(0, near.transform.position.y, 1);
			Assert.Equal(0, near.color.a);
			Host.Run(1.5f);
			Assert.Equal(2, near.transform.position.y, 1);
			Assert.True(near.color.a > 0.9f);
			// The tree at x 40 is outside the starting view and keeps its place.
			Assert.Equal(new Vector3(40, 2), far.transform.position);
		}

		[Fact]
		public void ConfettiTakesTheBaseColourAndReplays()
		{
			Host.RegisterScene("Party", () =>
			{
				Confetti c = Stage1.Obj("Confetti", null, 0, 0, typeof(Confetti)).GetComponent<Confetti>();
				c.particles = new[] { Stage1.Obj("Bits", c.transform, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
			});
			Host.LoadScene("Party");
			Confetti confetti = GameObject.Find("Confetti").GetComponent<Confetti>();
			Host.Run(1);
			confetti.ChangeBaseColours(Color.red);
			ParticleSystem bits = confetti.particles[0];
			Assert.InRange(bits.startColor.r, 0.99f, 1.01f);
			Assert.Equal(0, bits.startColor.g);
			// ChangeBaseColours recolours the system and restarts it, so its time is back at 0 and
			// it is playing.
			Assert.Equal(0, bits.time);
			Assert.True(bits.isPlaying);
		}
	}
}
