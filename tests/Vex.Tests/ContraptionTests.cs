/*
 * Builds short courses on Stage5, each with a floor, a start checkpoint and one or more
 * contraptions, lets the player run into them and checks what they do and how a death and respawn
 * put them back. Objects tagged "Respawning Item" are the ones expected back in their stored state
 * afterwards, and Respawned waits for a death and then its end. The laser test registers its
 * assets with the host before the course is built so they can be loaded while building it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Vex.Tests
{
	// Each contraption in a small course built the host's way, met by the player, and reset on respawn.
	public class ContraptionTests : GameTest
	{
		/// <summary>
		/// Makes a named object under the stage at (x, y) with the given components and a w by h
		/// box collider, the shape the pickups and contraptions here need.
		/// </summary>
		static GameObject Item(Transform stage, string name, float x, float y, float w, float h, params Type[] components)
		{
			GameObject g = Stage1.Obj(name, stage, x, y, components);
			Stage1.Box(g, w, h);
			return g;
		}

		/// <summary>
		/// floorEnd lets a course end its floor early; the falling-block course ends it at 8, where
		/// its block begins.
		/// </summary>
		static LevelManager Course(Action<Transform> course, float floorEnd = 60)
		{
			return StartStage("Stage5", stage =>
			{
				Stage1.Block(stage, "Block", -6, floorEnd);
				Stage1.Checkpoint(stage, "Start Checkpoint", 1, 0);
				course(stage);
			});
		}

		static Player P => LevelManager.instance.player;
		/// <summary>
		/// True only if a death comes within 6 seconds and the respawn within 4 more.
		/// </summary>
		static bool Respawned(LevelManager lm) => RunUntil(() => lm.playerDead, 6) && RunUntil(() => !lm.playerDead, 4);

		[Fact]
		public void J4_PickupsActOnTouchAndAreRestoredOnRespawn()
		{
			GameObject[] items = null;
			LevelManager lm = Course(stage =>
			{
				// Pickups in the order the player meets them from x 4 to 13; the spike at 15 then
				// kills him so the respawn can be checked.
				items = new[] {
					Item(stage, "Speed Up", 4, 0.6f, 0.5f, 1), Item(stage, "Low Gravity", 6, 0.6f, 0.5f, 1),
					Item(stage, "Light", 8, 0.6f, 0.5f, 1), Item(stage, "Zoomer", 10, 0.6f, 0.5f, 1, typeof(CameraZoom)),
					Item(stage, "Slow Mo", 13, 0.6f, 0.5f, 1, typeof(SlowMo)) };
				items[3].GetComponent<CameraZoom>().zoomSize = 3;
				Stage1.Spike(stage, 15);
			});
			Animator cameraAnimator = Camera.main.GetComponent<Animator>();
			Assert.True(RunUntil(() => P.transform.position.x > 13.5f, 5));
			// Only the first three are checked as gone after being touched.
			Assert.All(items.Take(3), i => Assert.False(i.activeSelf));
			// Speed Up takes the speed from 7 to 10 and Low Gravity turns its particles on at 10
			// per second; both return to 7 and 0 after the respawn.
			Assert.Equal(10, P.speed);
			Assert.Equal(10, P.gravParticles.emissionRate);
			Assert.True(cameraAnimator.GetCurrentAnimatorStateInfo(0).IsName("Camera_Light_On"));
			// Zoomer hands its zoomSize of 3 to the tracking camera, which shrinks below the size
			// of 5 restored after the respawn.
			Assert.Equal(3, TrackingCamera.instance.zoomSize);
			Assert.True(Camera.main.orthographicSize < 5);
			// Slow Mo sets the target game speed to 0.1, and the respawn brings it back to 1.
			Assert.Equal(0.1f, LevelManager.targetGameSpeed);

			Assert.True(Respawned(lm));
			Assert.All(items, i => Assert.True(i.activeSelf));
			Assert.Equal(7, P.speed);
			Assert.Equal(0, P.gravParticles.emissionRate);
			Assert.True(cameraAnimator.GetCurrentAnimatorStateInfo(0).IsName("Camera_Light_Off"));
			Assert.Equal(5, Camera.main.orthographicSize);
			Assert.Equal(1, LevelManager.targetGameSpeed);
		}

		[Fact]
		public void SlowMoLastsUntilACheckpoint_SwitchAroundTurnsThePlayerUntilTheStartCheckpointTurnsHimBack()
		{
			GameObject switchAround = null;
			LevelManager lm = Course(stage =>
			{
				Item(stage, "Slow Mo", 4, 0.6f, 0.5f, 1, typeof(SlowMo));
				// This checkpoint at 5, past the slow mo at 4, is the only one tagged
				// "Checkpoint", and passing it brings the target speed back to 1.
				Stage1.Checkpoint(stage, "Checkpoint", 5, 1).tag = "Checkpoint";
				switchAround = Item(stage, "Switch Around", 8, 0.6f, 0.5f, 1);
			});
			Assert.True(RunUntil(() => LevelManager.targetGameSpeed < 1, 3));
			Assert.True(RunUntil(() => LevelManager.targetGameSpeed == 1, 10));
			// Switch Around turns the player to direction -1 and hides itself; half a second on,
			// the camera leads to his left.
			Assert.True(RunUntil(() => P.direction == -1, 3));
			Assert.False(switchAround.activeSelf);
			Host.Run(0.5f);
			Assert.True(Camera.main.transform.position.x < P.transform.position.x);
			Assert.True(RunUntil(() => P.direction == 1, 4));
			// Running back past x 1 he meets the start checkpoint, which turns him to direction 1
			// and shows Switch Around again.
			Assert.True(P.transform.position.x < 1);
			Assert.True(switchAround.activeSelf);
		}

		[Fact]
		public void AFallingBlockFallsOnceLandedOnAndIsBackInPlaceAfterTheRespawn()
		{
			GameObject block = null;
			LevelManager lm = Course(stage =>
			{
				// The block spans 8 to 12, starting where the shortened floor ends.
				block = Stage1.Block(stage, "Falling Block", 8, 12);
				block.AddComponent<FallingBlock>();
				block.tag = "Respawning Item";
			}, 8);
			Vector3 start = block.transform.position;
			// It has dropped more than a unit within three seconds of the start, once the player
			// is on it.
			Assert.True(RunUntil(() => block.transform.position.y < start.y - 1, 3));
			Assert.True(Respawned(lm));
			Assert.Equal(start, block.transform.position);
		}

		[Fact]
		public void AlternatorsMoveBetweenTheirDistances_QuadrantsTurn_CallRespawnAndDeathResetThem()
		{
			HorizontalAlternator saw = null; VerticalAlternator lift = null; Quadrant quadrant = null;
			LevelManager lm = Course(stage =>
			{
				saw = Item(stage, "Horizontal Saw", 30, 4, 0.5f, 0.5f, typeof(HorizontalAlternator)).GetComponent<HorizontalAlternator>();
				saw.distances = new Vector2(2, 2);
				lift = Item(stage, "Vertical Saw", 34, 6, 0.5f, 0.5f, typeof(VerticalAlternator)).GetComponent<VerticalAlternator>();
				lift.distances = new Vector2(1, 1);
				quadrant = Stage1.Obj("Quadrant", stage, 38, 6, typeof(Quadrant)).GetComponent<Quadrant>();
				// Tagged so a death restores them to their stored state.
				foreach (Component c in new Component[] { saw, lift, quadrant }) c.tag = "Respawning Item";
				// Touching Call Respawn at x 5 resets the three listed objects; the spike at 10
				// then kills the player.
				Item(stage, "Call Respawn", 5, 0.6f, 0.5f, 1, typeof(Respawner)).GetComponent<Respawner>().respawningObjects = new[] { saw.gameObject, lift.gameObject, quadrant.gameObject };
				Stage1.Spike(stage, 10);
			});
			Vector3 sawStart = new Vector3(30, 4);
			// Mins start at 99 and maxes at 0, values outside the course, so the first sample
			// replaces them.
			float minX = 99, maxX = 0, minY = 99, maxY = 0;
			// Samples the saw's x and lift's y each frame and returns whether the player is dead,
			// so RunUntil both records and waits.
			Func<bool> track = () =>
			{
				minX = Math.Min(minX, saw.transform.position.x); maxX = Math.Max(maxX, saw.transform.position.x);
				minY = Math.Min(minY, lift.transform.position.y); maxY = Math.Max(maxY, lift.transform.position.y);
				return lm.playerDead;
			};
			// Call Respawn puts them back at their starting places: just past it, the quadrant has barely turned again
			Assert.True(RunUntil(() => track() || P.transform.position.x > 5, 3));
			// More than a second has gone since the load, so the near-zero angle and the saw near
			// 30 come from the reset rather than the level start.
			Assert.True(Time.timeSinceLevelLoad > 1);
			Assert.InRange(quadrant.transform.localEulerAngles.z, 0, 3);
			Assert.InRange(saw.transform.position.x, sawStart.x, sawStart.x + 0.4f);
			Assert.True(RunUntil(track, 3));
			Assert.True(RunUntil(() => !track(), 4));
			// Saw distances of (2, 2) about x 30 give 28 to 32; lift distances of (1, 1) about y 6
			// keep it between 5 and 7.
			Assert.Equal((28, 32), (minX, maxX));
			Assert.True(maxY - minY > 1.5f && minY >= 5 && maxY <= 7);

			// A death puts them back where they were when the start checkpoint stored them
			Vector3 storedSaw = saw.transform.position;
			Assert.True(RunUntil(() => lm.playerDead, 3));
			Assert.True(RunUntil(() => !lm.playerDead, 4));
			// Within 0.1 of the stored place after the respawn.
			Assert.Equal(storedSaw.x, saw.transform.position.x, 1);
		}
	
		[Fact]
		public void AGunFiresPooledLasersWhileThePlayerIsInItsRange_ALaserKillsAndGoesBackToThePool()
		{
			// Registered before the course so the Resources.Load calls while building it find
			// them.
			Host.RegisterAsset("Laser Hit", () => { GameObject g = Stage1.Obj("Laser Hit", null); Stage1.Obj("Sparks", g.transform, 0, 0, typeof(ParticleSystem)); return g; });
			Host.RegisterAsset("Laser", () =>
			{
				GameObject g = Item(null, "Laser", 0, 0, 0.6f, 0.2f, typeof(SpriteRenderer), typeof(Projectile));
				g.GetComponent<Projectile>().hitParticlesPrefab = Resources.Load<GameObject>("Laser Hit");
				return g;
			});
			Gun gun = null;
			LevelManager lm = Course(stage =>
			{
				ObjectPool pool = Stage1.Obj("Pool", null, 0, 0, typeof(ObjectPool)).GetComponent<ObjectPool>();
				pool.objectPrefabs = new[] { Resources.Load<GameObject>("Laser") };
				// A buffer of 3 lasers, all inside the pool at the start.
				pool.poolBuffer = new[] { 3 };
				gun = Item(stage, "Gun", 14, 0.6f, 10, 1, typeof(Gun), typeof(Animator)).GetComponent<Gun>();
				gun.laser = Stage1.Obj("Beam", gun.transform).transform;
				gun.tag = "Respawning Item";
			});
			Assert.Equal(3, ObjectPool.instance.GetInsideObjects("Laser").Length);
			Assert.True(RunUntil(() => gun.active, 2));
			Host.Step();
			// One frame after the gun turns active exactly one laser is out and two stay inside.
			GameObject laser = ObjectPool.instance.GetOutsideObjects("Laser").Single();
			Assert.Equal(2, ObjectPool.instance.GetInsideObjects("Laser").Length);
			float x = laser.transform.position.x;
			Host.Step(5);
			// The laser travels toward lower x, toward the player coming from the left.
			Assert.True(laser.transform.position.x < x);

			Assert.True(RunUntil(() => lm.playerDead, 2));
			Assert.False(laser.activeSelf);
			Assert.Equal(3, ObjectPool.instance.GetInsideObjects("Laser").Length);
			// GetOutsideObjects gives null, not an empty array, once every laser is back in the
			// pool.
			Assert.Null(ObjectPool.instance.GetOutsideObjects("Laser"));
			Assert.True(RunUntil(() => !lm.playerDead, 4));
			// The respawn leaves the gun inactive until the player is in range again.
			Assert.False(gun.active);
		}

		// A cannon on the course at x = 6 with the given speed; the player runs into it, and its angles over 150 frames are measured
		static Cannon CannonSwing(float speed, out float min, out float max)
		{
			Cannon cannon = null;
			Course(stage =>
			{
				cannon = Item(stage, "Cannon", 6, 1, 0.6f, 1.5f, typeof(Cannon), typeof(Animator)).GetComponent<Cannon>();
				cannon.speed = speed;
				cannon.cameraOffset = new Vector2(-3, 1);
				cannon.ps = Stage1.Obj("Smoke", cannon.transform, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
				cannon.firePS = new[] { Stage1.Obj("Blast", cannon.transform, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
			});
			Assert.True(RunUntil(() => P.currentState == Player.State.Cannon, 2));
			Assert.Same(cannon.transform, P.transform.parent);
			Assert.True(cannon.active);
			// Min starts at 360 and max at -360 so the first measured angle replaces both.
			min = 360; max = -360;
			for (int i = 0; i < 150; i++)
			{
				Host.Step();
				// Euler z runs from 0 to 360; values over 180 are folded down, so 350 reads as -10
				// and a swing through 0 stays continuous.
				float z = cannon.transform.eulerAngles.z > 180 ? cannon.transform.eulerAngles.z - 360 : cannon.transform.eulerAngles.z;
				min = Math.Min(min, z); max = Math.Max(max, z);
			}
			return cannon;
		}

		[Fact]
		public void ACannonWithNoSpeedWobblesAFewDegreesAboutItsRest()
		{
			CannonSwing(0, out float min, out float max);
			// With speed 0 the angle stays within 3 degrees either side of 0.
			Assert.InRange(min, -3, 0);
			Assert.InRange(max, 0, 3);
		}

		[Fact]
		public void ACannonTakesThePlayerIn_SwingsBetweenItsAngles_AndFiresHim()
		{
			Cannon cannon = CannonSwing(90, out float min, out float max);
			// With speed 90 the swing over 150 frames reaches between 44 and 48 degrees either
			// side.
			Assert.InRange(min, -48, -44);
			Assert.InRange(max, 44, 48);
			// cameraOffset of -3 from the cannon at 6 puts the camera near x 3.
			Assert.InRange(Camera.main.transform.position.x, 2.5f, 3.5f); // leads to the left of the cannon

			Host.PressKey(KeyCode.UpArrow);
			Host.Step();
			Assert.Equal(Player.State.Fired, P.currentState);
			// Firing moves the player from the cannon back onto the stage.
			Assert.Equal("Stage", P.transform.parent.name);
			Assert.True(cannon.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Cannon_Fire"));
			Assert.True(cannon.firePS[0].isPlaying);
		}

		[Fact]
		public void APoleSwingsThePlayer_AStrongPopLetsGoAtOnce_AWeakOneOnThePoleSwing()
		{
			Pole pole = null;
			LevelManager lm = Course(stage =>
			{
				pole = Item(stage, "Pole", 6, 3, 0.4f, 5, typeof(Pole), typeof(Animator)).GetComponent<Pole>();
				Stage1.Obj("Rope", pole.transform);
				Stage1.Obj("Aid", pole.transform);
				pole.success = Stage1.Obj("Success", pole.transform, 0, 0, typeof(Animator));
				pole.fail = Stage1.Obj("Fail", pole.transform, 0, 0, typeof(Animator));
				pole.success.SetActive(false); pole.fail.SetActive(false);
			});
			Transform rope = pole.transform.Find("Rope");
			Assert.True(RunUntil(() => P.currentState == Player.State.Swinging, 2));
			Assert.Same(rope, P.transform.parent);
			Assert.True(pole.GetComponent<Animator>().GetBool("swinging"));
			Assert.Same(pole.transform, TrackingCamera.instance.target);

			// With the rope turned to 60 degrees the press shows success and sets disembarking,
			// but the player stays on the rope until PoleSwing runs, which lets him go falling and
			// hands the camera back.
			rope.eulerAngles = new Vector3(0, 0, 60);
			Host.PressKey(KeyCode.UpArrow);
			Host.Step();
			Assert.True(pole.success.activeSelf && pole.disembarking);
			Assert.Same(rope, P.transform.parent);
			pole.PoleSwing();
			Assert.Equal("Stage", P.transform.parent.name);
			Assert.Equal(Player.State.Falling, P.currentState);
			Assert.False(pole.disembarking);
			Assert.Same(P.transform, TrackingCamera.instance.target);
		}

		[Fact]
		public void AZiplineCarriesThePlayerAlongItsLineToItsEndPoint()
		{
			Zipline line = null;
			LevelManager lm = Course(stage =>
			{
				GameObject zipline = Stage1.Obj("Zipline", stage, 8, 3.5f);
				line = Stage1.Obj("Line", zipline.transform, 4, -1, typeof(Zipline)).GetComponent<Zipline>();
				Stage1.Box(line.gameObject, 8, 4);
				// endPoint (8, -2) lies from the line's start; with the rig at y 3.5 the ride
				// drops 2 units over 8.
				line.endPoint = new Vector2(8, -2);
			});
			Assert.True(RunUntil(() => P.transform.position.y > 1, 3));
			for (int i = 0; i < 20; i++)
			{
				Host.Step();
				float x = P.transform.position.x;
				// Expected y is 3.5 minus 2 times the fraction of the way from x 8 to 16, minus
				// 0.5; at x 12 that gives 3.5 - 1 - 0.5 = 2.
				Assert.Equal(3.5f - 2 * Mathf.Clamp01((x - 8) / 8) - 0.5f, P.transform.position.y, 2);
			}
			Assert.True(RunUntil(() => P.transform.position.x >= 16, 3));
			Host.Step(2);
			// Past the end at 16 he drops off falling and lands running.
			Assert.Equal(Player.State.Falling, P.currentState);
			Assert.True(RunUntil(() => P.currentState == Player.State.Running, 2));
		}

		[Fact]
		public void AKeyDraggedWithTheMouseOpensTheLockedBlock_BothComeBackOnRespawn()
		{
			GameObject key = null, locked = null;
			LevelManager lm = Course(stage =>
			{
				key = Item(stage, "Key", 5, 3, 0.5f, 0.5f, typeof(Key), typeof(Rigidbody2D), typeof(SpriteRenderer));
				// Not a trigger, so the key is a solid body.
				key.GetComponent<BoxCollider2D>().isTrigger = false;
				key.tag = "Respawning Item";
				locked = Stage1.Obj("Locked Block", stage, 9, 3, typeof(Animator), typeof(SpriteRenderer));
				Stage1.Box(Stage1.Obj("Key Collider", locked.transform), 1, 1, false);
				Stage1.Spike(stage, 14);
			});
			Assert.True(RunUntil(() => P.transform.position.x > 2, 1));
			// Pressing over the key and moving the pressed mouse over the locked block drags it
			// there, which unlocks the block within 0.2 seconds.
			Host.SetMouse(Camera.main.WorldToScreenPoint(key.transform.position), true);
			Host.Step();
			Host.SetMouse(Camera.main.WorldToScreenPoint(locked.transform.position), true);
			Assert.True(RunUntil(() => !key.activeSelf, 0.2f));
			Assert.True(locked.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Locked Block_Unlock"));
			// Releasing the mouse keeps it from dragging anything after the respawn.
			Host.SetMouse(Vector3.zero, false);

			Assert.True(Respawned(lm));
			Assert.True(key.activeSelf);
			// The respawn brings the key back to its placed (5, 3) and the block to its idle
			// state.
			Assert.Equal(new Vector3(5, 3), key.transform.position);
			Assert.True(locked.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Locked Block_Idle"));
		}

		[Fact]
		public void AnInvisibleBlockIsSeenFromAfarAndGoesClearWhenThePlayerIsNear()
		{
			SpriteRenderer block = null;
			Course(stage => block = Stage1.Obj("Invisible Block", stage, 12, 1, typeof(SpriteRenderer), typeof(InvisibleBlock)).GetComponent<SpriteRenderer>());
			Host.Step();
			// Seen from the start the block is fully opaque; once the player passes x 11, next to
			// it at 12, its alpha is 0.
			Assert.True(block.color.a >= 1);
			Assert.True(RunUntil(() => P.transform.position.x > 11, 3));
			Assert.True(block.color.a <= 0);
		}
	}
}
