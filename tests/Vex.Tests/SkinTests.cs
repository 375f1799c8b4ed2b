/*
 * Starts stages with chosen skins and checks how Player dresses itself: sprites from the skins
 * sheet, extra child objects, the second Animator layer and the UFO follower. Also covers a
 * preview Player that sets the skin without playing, and the ChangeSkin cycle.
 */
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Vex.Tests
{
	public class SkinTests : GameTest
	{
		[Fact]
		public void J23_TheSkinsSheetDressesThePlayer_Skin5BringsTheUfoThatFollows()
		{
			PlayerManager.skin = 5;
			LevelManager lm = StartStage();
			// Expects ten renderers carrying PlayerSkin_5_0 through PlayerSkin_5_9 in order.
			Assert.Equal(Enumerable.Range(0, 10).Select(i => "Player Skins/PlayerSkin_5_" + i), lm.player.playerSpriteRenderers.Select(r => r.sprite.name));
			PlayerFollower ufo = GameObject.Find("UFO(Clone)").GetComponent<PlayerFollower>();
			Assert.Same(lm.player, ufo.target);
			float start = ufo.transform.position.x;
			// Over 1.5 the UFO must advance more than 5 in x while staying within 2.5 of the
			// player.
			Host.Run(1.5f);
			Assert.True(ufo.transform.position.x > start + 5);
			Assert.True(Vector2.Distance(ufo.transform.position, lm.player.transform.position) < 2.5f);
		}

		[Fact]
		public void Skin16ShowsItsExtras_Skins18And69UseTheSecondAnimatorLayer_OthersNeither()
		{
			PlayerManager.skin = 16;
			Player p = StartStage().player;
			Assert.True(p.playerSpriteRenderers[1].transform.GetChild(0).gameObject.activeSelf && p.playerSpriteRenderers[1].transform.GetChild(1).gameObject.activeSelf);
			Assert.Equal(0, p.GetComponent<Animator>().GetLayerWeight(1));
			Assert.Null(GameObject.Find("UFO(Clone)"));

			foreach (int skin in new[] { 18, 69 })
			{
				PlayerManager.skin = skin;
				p = StartStage().player;
				Assert.Equal(1, p.GetComponent<Animator>().GetLayerWeight(1));
				Assert.False(p.playerSpriteRenderers[1].transform.GetChild(0).gameObject.activeSelf);
			}
		}

		[Fact]
		public void APlayerSkinObjectPreviewsItsSkinWithoutPlaying()
		{
			Stage1.Register();
			Host.RegisterScene("Preview", () =>
			{
				Player p = Stage1.BuildPlayer(null, 0, 0);
				p.name = "Player Skin";
				p.playerSkin = 7;
				p.sparkParticles = Stage1.Obj("Sparks", p.transform, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
				Stage1.Obj("Sparks Child", p.sparkParticles.transform, 0, 0, typeof(ParticleSystem));
			});
			Host.LoadScene("Preview");
			Host.Run(0.5f);
			Player preview = GameObject.Find("Player Skin").GetComponent<Player>();
			// The preview's playerSkin 7 becomes the current skin and the game is paused, so the
			// preview stays at the origin.
			Assert.Equal(7, PlayerManager.skin);
			Assert.Equal("Player Skins/PlayerSkin_7_0", preview.playerSpriteRenderers[0].sprite.name);
			Assert.True(LevelManager.gamePaused);
			Assert.Equal(Vector3.zero, preview.transform.position);
		}

		[Fact]
		public void ChangeSkinCyclesThroughTheFirstTwelve()
		{
			LevelManager lm = StartStage();
			PlayerManager.skin = 3;
			lm.ChangeSkin();
			Assert.Equal(4, PlayerManager.skin);
			// Skin 11 is the last of the twelve, so the next one wraps to 0.
			PlayerManager.skin = 11;
			lm.ChangeSkin();
			Assert.Equal(0, PlayerManager.skin);
		}
	}
}
