/*
 * Drives the game's menus through scenes built by Menus and Stage1, and checks the scene changes,
 * transitions and rewards they produce. Each test registers the scenes it needs and opens one. It
 * then calls LevelManager, Menu or PlayerManager members directly and asserts on scene objects and
 * saved state. Reached and RunUntil step the host until a condition holds or their limit runs out,
 * so later assertions see the settled scene.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Vex.Tests
{
	public class NavigationTests : GameTest
	{
		/// <summary>
		/// Steps once after loading, so the new scene has run a frame before the test looks up its
		/// objects.
		/// </summary>
		static void Open(string scene)
		{
			Host.LoadScene(scene);
			Host.Step();
		}

		/// <summary>
		/// Polls through RunUntil until the host reports the named scene, with 3 as the limit.
		/// </summary>
		static bool Reached(string scene) => RunUntil(() => Host.SceneName == scene, 3);

		[Fact]
		public void J17_MainMenuShowsProgressAndTheDailyBonus_PlayOpensTheModesOrTheOpeningScene_TabsSnap_ButtonsNavigate()
		{
			PlayerManager.LoadGame(); // opened before: this launch loads the save
			PlayerManager.levelsComplete[0] = true;
			PlayerManager.levelStarsGot[0][0] = true;
			PlayerManager.skinsUnlocked[3] = true;
			PlayerManager.TotalStars();
			PlayerManager.SaveGame();
			MainMenu tabs = null;
			Menus.MainMenu((canvas, lm) =>
			{
				GameObject modes = Stage1.UI("Menu", canvas, typeof(Animator), typeof(Menu));
				tabs = Stage1.UI("Tabs", canvas, typeof(MainMenu)).GetComponent<MainMenu>();
				tabs.tabs = new[] { Stage1.UI("Play Tab", tabs.transform).GetComponent<RectTransform>(), Stage1.UI("Shop Tab", tabs.transform).GetComponent<RectTransform>(), Stage1.UI("More Tab", tabs.transform).GetComponent<RectTransform>() };
				tabs.background = Stage1.Obj("Menu Background", null).transform;
				Stage1.UI("Characters", canvas, typeof(Image), typeof(CanvasButton));
			});
			Open("Main Menu");
			Assert.True(RunUntil(() => GameObject.Find("Canvas").GetComponent<Animator>().speed == 1, 8)); // the launch's loading screen ends
			// One unit done gives 1 / ((36 + 2) * 3 + 28 + 9) = 1/151, about 0.0066. The text
			// rounds 0.66 to "1%", and the bar is compared to three decimals.
			float progress = 1 / ((36 + 2) * 3f + 28 + 9);
			Assert.Equal(Mathf.RoundToInt(progress * 100) + "%", GameObject.Find("Story Progress Text").GetComponent<Text>().text);
			Assert.Equal(progress, GameObject.Find("Story Progress Bar").GetComponent<Image>().fillAmount, 3);
			// Two characters are expected unlocked, one of them skin 3 set above.
			Assert.Equal("2/" + PlayerManager.GetKnownPlayersLength(), GameObject.Find("Character Progress").GetComponent<Text>().text);
			Prize today = LevelManager.instance.dailyBonusButton.transform.GetChild(3).GetComponent<Prize>();
			Assert.Equal((1, 150), (today.prize, today.amount));

			Menu menu = GameObject.Find("Menu").GetComponent<Menu>();
			menu.PlayGame();
			Assert.True(menu.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Menu_Open_Modes"));
			menu.Back();
			Assert.True(menu.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Menu_Close_Modes"));

			// A press at x 1200 is dragged 400 pixels left to 800 and then released. After the
			// settle, the strip must rest on tab 1, shifted left by one tab width.
			Host.SetMouse(new Vector3(1200, 500), true);
			Host.Step();
			Host.SetMouse(new Vector3(800, 500), true);
			Host.Step();
			Host.SetMouse(new Vector3(800, 500), false);
			Host.Run(2);
			Assert.Equal(1, tabs.currentTab);
			Assert.Equal(-tabs.tabSize, tabs.GetComponent<RectTransform>().anchoredPosition.x, 0);

			Menus.Shop();
			// Leaves for the Shop, recording Main Menu as the last scene and setting the
			// transition colour checked below.
			GameObject.Find("Characters").GetComponent<CanvasButton>().MouseDown();
			Assert.True(Reached("Shop"));
			Assert.Equal("Main Menu", PlayerManager.lastScene);
			Assert.Equal(new Color(0.11f, 0.75f, 1.00f), LevelManager.transitionColour);
			Host.Step();
			LevelManager.instance.BackButton();
			Assert.True(Reached("Main Menu"));
		}

		[Fact]
		public void BeforeStageOneIsDonePlayGoesToTheOpeningScene_GotoSceneWaitsItsTime_TheTransitionTakesTheDestinationsColour()
		{
			Menus.MainMenu((canvas, lm) => Stage1.UI("Menu", canvas, typeof(Animator), typeof(Menu)));
			Menus.OpeningScene();
			Menus.StageSelect();
			Open("Main Menu");
			// With no completed level saved, PlayGame targets the opening scene instead of opening
			// the modes.
			GameObject.Find("Menu").GetComponent<Menu>().PlayGame();
			Assert.Equal("Opening Scene", LevelManager.instance.sceneDestination);

			Open("Main Menu");
			// With a delay of 0.5, the scene is still Main Menu after 0.4 and changes only
			// afterwards.
			LevelManager.instance.GotoScene("Stage Select", 0.5f);
			Host.Run(0.4f);
			Assert.Equal("Main Menu", Host.SceneName);
			Assert.True(Reached("Stage Select"));

			Host.Step();
			LevelManager.instance.GotoSceneInstant("Stage9");
			Assert.Equal(new Color(0.96f, 0.53f, 0.22f), LevelManager.instance.transition.transform.GetChild(0).GetComponent<Image>().color);
		}

		[Fact]
		public void ToDoListPaysARarePackThenFiveHundredCoins_OnceEach()
		{
			Menus.StageSelect();
			Open("Stage Select");
			LevelManager lm = LevelManager.instance;
			lm.ToDoList();
			Assert.Equal((1, 0), (PlayerManager.rarePacks, PlayerManager.coins));
			Assert.Single(Host.OpenedUrls);
			lm.ToDoList();
			Assert.Equal((1, 500), (PlayerManager.rarePacks, PlayerManager.coins));
			Assert.Equal(1, NPBinding.Utility.RateMyApp.ReviewsAsked);
			lm.ToDoList();
			Assert.Equal((1, 500), (PlayerManager.rarePacks, PlayerManager.coins));
			Assert.Equal(2, PlayerPrefs.GetInt("todoList"));
		}

		[Fact]
		public void J18_TheOpeningCutscenePlaysItsClipEventsAndStartsStageZero()
		{
			Menus.OpeningScene();
			Stage1.Register("Stage0");
			Open("Opening Scene");
			// The cutscene's clip events must arrive in order, each within a short limit. First
			// come cinematic state 1 with its offset, the Opening_Stolen state and the background
			// loop. Then come a second offset, the portal sound and finally Stage0.
			Assert.True(RunUntil(() => TrackingCamera.instance.cinematicState == 1, 0.2f));
			Assert.Equal(new Vector3(3f, 0.75f, -10f), TrackingCamera.instance.cameraOffset3);
			Assert.True(RunUntil(() => GameObject.Find("Cutscene").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Opening_Stolen"), 0.2f));
			Assert.True(RunUntil(() => AudioManager.instance.backgroundTrack?.clip.name == "hardcore loop 1", 0.3f));
			Assert.True(RunUntil(() => TrackingCamera.instance.cameraOffset2 == new Vector2(3.5f, 1.0f), 0.3f));
			Assert.True(RunUntil(() => AudioManager.instance.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip.name == "portal"), 0.3f));
			Assert.True(Reached("Stage0"));
		}

		[Fact]
		public void J21_CallHelpOpensOnlyThatHelp_MarksItSeen_AndPauses_CloseResumes_ASecondCallDoesNothing()
		{
			Menus.StageSelect();
			Open("Stage Select");
			foreach (var (help, seen) in new[] { ("locked", 0), ("bonus", 1), ("gift", 2) })
			{
				LevelManager.instance.CallHelp(help);
				GameObject window = GameObject.Find("Help Window");
				Assert.NotNull(window);
				Assert.True(LevelManager.gamePaused);
				Assert.Equal(1, PlayerManager.helpSeen[seen]);
				// Only the panel matching the current help is active.
				Assert.Equal(new[] { help == "locked", help == "bonus", help == "gift" }, new[] { "Help1", "Help2", "Help3" }.Select(h => window.transform.Find(h).gameObject.activeSelf));

				// A call while a help window is open keeps that same window.
				LevelManager.instance.CallHelp("bonus");
				Assert.Equal(window, GameObject.Find("Help Window"));

				// CloseWindow unpauses at once, while the window itself disappears only within the
				// following 1.5.
				Host.Step();
				window.GetComponent<GiftFoundWindow>().CloseWindow();
				Assert.False(LevelManager.gamePaused);
				Assert.True(RunUntil(() => GameObject.Find("Help Window") == null, 1.5f));
			}
			Assert.Contains("defaultBanner", admob.Admob.Instance().RemovedBanners);
			Menus.MainMenu();
			LevelManager.instance.GotoSceneInstant("Main Menu");
			Assert.True(Reached("Main Menu"));
		}
	}
}
