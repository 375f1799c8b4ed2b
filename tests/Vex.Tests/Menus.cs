/*
 * Builds in code the menu scenes and window prefabs that the tests load through UnityHost. Each
 * scene is a builder handed to Host.RegisterScene and each prefab a factory handed to
 * Host.RegisterAsset, and game code fetches the prefabs with Resources.Load by their registered
 * path. Register is the shared base: it registers Stage1's content and all the windows, then
 * builds the camera, audio manager, canvas with its transition, quest and shop buttons, and a
 * LevelManager marked onMenu. The scene's own builder runs after that. Child object names matter
 * because game code finds them by name. RegisterClipEvent makes a named method run at a set time
 * of an animation clip.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using UnityStandardAssets.ImageEffects;
using static Stage1;

namespace Vex.Tests
{
	/// <summary>The menu scenes and the window prefabs the tests load, built the host's way with what the game's code looks up there.</summary>
	public static class Menus
	{
		/// <summary>A menu scene: camera, audio, canvas with the transition, and a LevelManager saved with onMenu.</summary>
		public static void Register(string name, Action<Transform, LevelManager> build)
		{
			// Registering Stage1's content and the windows here means any menu scene can open the
			// gift, marathon, options and other window prefabs.
			Stage1.Register();
			RegisterWindows();
			Host.RegisterScene(name, () =>
			{
				new GameObject("Audio Manager", typeof(AudioManager));
				GameObject cam = Obj("Main Camera", null, 0, 0, typeof(Camera), typeof(BloomOptimized));
				// The MainCamera tag is what Unity's Camera.main looks up.
				cam.tag = "MainCamera";
				cam.transform.position = new Vector3(0, 0, -10);
				Transform canvas = UI("Canvas", null, typeof(Canvas), typeof(Animator)).transform;
				// The transition has three wipe images and a Loading group, and it starts
				// inactive.
				GameObject transition = UI("Transition", canvas, typeof(Animator), typeof(SceneSwitcher));
				for (int i = 0; i < 3; i++) UI("Wipe " + i, transition.transform, typeof(Image));
				UI("Loading", transition.transform, typeof(CanvasGroup));
				transition.SetActive(false);
				GameObject quests = UI("Quests Button", canvas, typeof(Image));
				Label("Quest Notifications", UI("Notification", quests.transform, typeof(Image)).transform);
				GameObject shop = UI("Shop Button", canvas, typeof(Image), typeof(Animator));
				UI("Icon", shop.transform, typeof(Image));
				Label("Label", shop.transform, "Shop");
				Label("Shop Notifications", UI("Notification", shop.transform, typeof(Image)).transform);
				UI("Bottom Panel", canvas, typeof(Image));
				UI("Back Button", canvas, typeof(Image), typeof(CanvasButton));
				// The LevelManager's fields are set before build runs, so a scene's builder can
				// read them or override them.
				LevelManager lm = new GameObject("LevelManager").AddComponent<LevelManager>();
				lm.onMenu = true;
				lm.playerDead = false;
				lm.windowCallDelay = 0;
				lm.transition = transition;
				lm.coinText = Label("Coins Text", canvas);
				lm.badgesText = Label("Badges Text", canvas);
				// The scene's own parts are added last, under the same canvas and LevelManager.
				build(canvas, lm);
			});
		}

		/// <summary>Stage Select: the scrolling camera, acts 0 to 2, the stages of act 0, the Stage Window and, for each act given, its marathon button.</summary>
		public static void StageSelect(params int[] marathons)
		{
			// Stage Select adds a ScrollBackground and a StageSelect tint to the shared camera.
			// The scrolling content is the "Acts" object under the canvas.
			Register("Stage Select", (canvas, lm) =>
			{
				GameObject cam = GameObject.Find("Main Camera");
				ScrollBackground scroll = cam.AddComponent<ScrollBackground>();
				scroll.stage = UI("Acts", canvas).transform;
				scroll.parallaxLayers = new Transform[0];
				scroll.canvasRestriction = new Vector2(2000, 0);
				StageSelect tint = cam.AddComponent<StageSelect>();
				tint.background = Obj("Background", null, 0, 0, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
				tint.diamonds = Obj("Diamonds", null, 0, 0, typeof(SpriteRenderer), typeof(Animator)).GetComponent<SpriteRenderer>();
				tint.guiComponents = new Image[0];
				tint.colouredGUI = new Color[0];
				// The nine background colours step from (0, 0.5, 1) at index 0 to (8/9, 0.5, 1/9)
				// at index 8, so each entry is different.
				tint.colouredBackgrounds = new Color[9];
				for (int i = 0; i < 9; i++) tint.colouredBackgrounds[i] = new Color(i / 9f, 0.5f, 1 - i / 9f);
				tint.defaultBackgroundTarget = Color.white;

				GameObject window = UI("Stage Window", canvas, typeof(Image), typeof(Animator));
				// The Stage Window has three goal labels, three ticks and five skull images. The
				// colour list has six entries, one more than the skulls.
				StageWindow sw = window.AddComponent<StageWindow>();
				sw.title = Label("Name", window.transform, "Stage").gameObject;
				sw.goals = new[] { Label("Goal 1", window.transform), Label("Goal 2", window.transform), Label("Goal 3", window.transform) };
				sw.checks = new[] { UI("Tick 1", window.transform), UI("Tick 2", window.transform), UI("Tick 3", window.transform) };
				sw.skulls = new Image[5];
				for (int i = 0; i < 5; i++) sw.skulls[i] = UI("Skull " + i, window.transform, typeof(Image)).GetComponent<Image>();
				sw.skullColours = new[] { Color.green, Color.yellow, new Color(1, 0.5f, 0), Color.red, new Color(1, 0, 1), Color.grey };

				// The act buttons sit at local x 180, 360 and 540. Each act's stage group is named
				// "Tutorial" for act 0 or "Act n" otherwise, and every group starts hidden.
				for (int act = 0; act < 3; act++)
				{
					StageButton a = Button("Act " + act + " Button", scroll.stage, act, 180 * act + 180);
					a.stagesIncluded = UI(act == 0 ? "Tutorial" : "Act " + act, canvas, typeof(Animator));
					if (act == 0)
						for (int stage = 0; stage < 4; stage++)
						{
							// Only act 0 gets stage buttons: IDs 0 to 3, renamed "Stage 1" to
							// "Stage 4", with difficulty 1 to 4.
							StageButton b = Button("Stage " + stage + " Button", a.stagesIncluded.transform, stage, 0);
							b.actButton = false;
							b.name = "Stage " + (stage + 1);
							b.difficulty = stage + 1;
						}
					a.stagesIncluded.SetActive(false);
				}
				// Each act passed in gets a holder with a trophy, a saw and a marathon button. The
				// button's stageID is the act, and the test finds it by the name "Marathon
				// Button".
				foreach (int act in marathons)
				{
					GameObject holder = UI("Marathon " + act, canvas);
					GameObject trophy = UI("Trophy Icon", holder.transform);
					UI("Incomplete", trophy.transform);
					UI("Completed", trophy.transform);
					UI("Saw Under", holder.transform, typeof(Image), typeof(Animator));
					StageButton b = Button("Marathon Button", holder.transform, act, 0);
					b.actButton = false; b.marathonButton = true; b.name = "Marathon " + (act + 1);
					// The reward panel with its title label lives under the marathon button.
					b.rewardPanel = UI("Reward Panel", b.transform, typeof(Image));
					Label("Reward Title", b.rewardPanel.transform);
				}
			});
			// At time 1 of each of these three button clips, ReturnMenuActivity is called.
			Host.RegisterClipEvent("Stage_Button_FulltoUnlock", 1, "ReturnMenuActivity");
			Host.RegisterClipEvent("Stage_Button_FulltoHalf", 1, "ReturnMenuActivity");
			Host.RegisterClipEvent("Stage_Button_HalftoUnlock", 1, "ReturnMenuActivity");
		}

		/// <summary>
		/// Builds one StageButton and all the parts it references. The lock, its title and Tap To
		/// Play start hidden. The id is stored as stageID, and x is only the local position.
		/// </summary>
		static StageButton Button(string name, Transform parent, int id, float x)
		{
			GameObject g = UI(name, parent, typeof(Image), typeof(Animator));
			g.transform.localPosition = new Vector3(x, 0);
			StageButton b = g.AddComponent<StageButton>();
			b.stageID = id;
			b.title = Label("Title", g.transform);
			Label("Lock Title", b.title.transform).gameObject.SetActive(false);
			b.deathCount = Label("Deaths", g.transform);
			b.deathIcon = UI("Death Icon", g.transform, typeof(Image)).GetComponent<Image>();
			b.starCount = Label("Star Count", g.transform);
			GameObject stars = UI("Stars", g.transform);
			b.stars = new Image[3];
			for (int i = 0; i < 3; i++) b.stars[i] = UI("Star " + i, stars.transform, typeof(Image)).GetComponent<Image>();
			// The star sprite and the font are bare objects, present so that assigning them works.
			b.starUnlocked = new Sprite { name = "Star Unlocked" };
			b.locked = UI("Locked", g.transform);
			Label("Stars Needed", b.locked.transform);
			UI("Question Mark", UI("Locked Details", b.locked.transform).transform);
			b.locked.SetActive(false);
			b.starsNeeded = Label("Stars Needed Text", g.transform);
			b.starsIcon = UI("Stars Icon", g.transform, typeof(Image)).GetComponent<Image>();
			b.marathonsNeeded = Label("Marathons Needed", g.transform);
			b.marathonsIcon = UI("Marathons Icon", g.transform, typeof(Image)).GetComponent<Image>();
			b.badgesNeeded = Label("Badges Needed", g.transform);
			b.badgesIcon = UI("Badges Icon", g.transform, typeof(Image)).GetComponent<Image>();
			b.screenshot = UI("Screenshot", g.transform, typeof(Image));
			b.tapToPlay = UI("Tap To Play", g.transform);
			b.tapToPlay.SetActive(false);
			b.giftNotification = UI("Gift", g.transform, typeof(Image));
			b.lockedFont = new Font();
			return b;
		}

		/// <summary>Main Menu with its daily bonus button, Facebook button and progress texts.</summary>
		public static void MainMenu(Action<Transform, LevelManager> extra = null)
		{
			// The Main Menu's Facebook button starts with only "Log in" showing, and its reward
			// and logged-in labels are hidden.
			Register("Main Menu", (canvas, lm) =>
			{
				GameObject bonus = UI("Daily Bonus Button", canvas, typeof(Image));
				Label("Label", bonus.transform, "Daily Bonus");
				UI("Icon", bonus.transform, typeof(Image));
				UI("Claimed", bonus.transform, typeof(Image));
				// The daily bonus button carries a prize object named "Today" and is handed to the
				// LevelManager.
				PrizeObject("Today", bonus.transform);
				lm.dailyBonusButton = bonus;
				GameObject facebook = UI("Facebook Button", canvas, typeof(Image));
				Label("Log In", facebook.transform, "Log in");
				Label("Reward", facebook.transform, "+250").gameObject.SetActive(false);
				Label("Logged In", facebook.transform, "Logged in").gameObject.SetActive(false);
				Label("Story Progress Text", canvas);
				UI("Story Progress Bar", canvas, typeof(Image));
				Label("Character Progress", canvas);
				// SetParent with worldPositionStays false keeps the preview's local position and
				// scale under Story Mode.
				SlotItemObject("Character Preview", false).transform.SetParent(UI("Story Mode", canvas).transform, false);
				// extra lets a test add its own parts after the standard Main Menu.
				extra?.Invoke(canvas, lm);
			});
		}

		/// <summary>
		/// Rarity names in index order. Index i names the pack button, the character tab and the
		/// grid, and grid.rarity is set to the same i.
		/// </summary>
		static readonly string[] ranks = { "Common", "Uncommon", "Rare", "Ultra Rare", "Legends" };

		/// <summary>The Shop: pack buttons with their notifications and respin, the five character tabs and their grids, the character slot and the slot machine prefab.</summary>
		public static void Shop()
		{
			// Slot Item and Shop Button are registered as assets because the Slot Machine factory
			// and the shop grids load them by path.
			Host.RegisterAsset("Slot Item", () => SlotItemObject("Slot Item", true));
			Host.RegisterAsset("Shop Button", () =>
			{
				GameObject g = UI("Shop Button", null, typeof(Image), typeof(ShopButton));
				ShopButton b = g.GetComponent<ShopButton>();
				b.head = UI("Head", g.transform, typeof(Image)).GetComponent<Image>();
				b.unlockedSprite = new Sprite { name = "Unlocked" };
				b.lockedSprite = new Sprite { name = "Locked" };
				return g;
			});
			Host.RegisterAsset("Slot Machine", () =>
			{
				GameObject g = UI("Slot Machine", null, typeof(Animator), typeof(SlotMachine));
				SlotMachine m = g.GetComponent<SlotMachine>();
				GameObject character = UI("Player Character", g.transform);
				UI("Shade", character.transform, typeof(Image));
				GameObject inner = SlotItemObject("Slot Item", false);
				inner.transform.SetParent(character.transform, false);
				UI("Items", g.transform);
				UI("Back", g.transform, typeof(Image));
				UI("Top", g.transform, typeof(Image));
				UI("Ticker", g.transform, typeof(Animator));
				m.itemPrefab = Resources.Load<GameObject>("Slot Item");
				m.items = new System.Collections.Generic.List<GameObject>();
				// All four piece fields share one array from Blanks(2).
				m.uncommonPieces = m.rarePieces = m.ultraRarePieces = m.legendaryPieces = Blanks(2);
				m.confetti = Resources.Load<GameObject>("Prefabs/Confetti");
				// The particles object is created under the machine, and so are the hidden tapping
				// tutorial and its window.
				m.particles = Obj("Particles", g.transform, 0, 0, typeof(ParticleSystem));
				m.tappingTutorial = UI("Tapping Tutorial", g.transform, typeof(Animator));
				UI("Window", m.tappingTutorial.transform, typeof(Image));
				m.tappingTutorial.SetActive(false);
				return g;
			});
			// The Shop scene gives the camera an Animator, and the LevelManager gets the slot
			// machine prefab.
			Register("Shop", (canvas, lm) =>
			{
				GameObject.Find("Main Camera").AddComponent<Animator>();
				UI("Slots", canvas);
				UI("Character Selected", canvas, typeof(Image));
				SlotItemObject("Character Slot", false).transform.SetParent(canvas, false);
				lm.slotMachine = Resources.Load<GameObject>("Slot Machine");
				lm.packButtons = new GameObject[5];
				lm.slotMachineButtonNotifications = new GameObject[5];
				GameObject tabs = UI("Character Buttons", canvas);
				CharacterButton chooser = UI("Character Chooser", canvas, typeof(CharacterButton)).GetComponent<CharacterButton>();
				chooser.characters = UI("Characters", canvas);
				chooser.characterButtons = new GameObject[5];
				chooser.characterContainers = new GameObject[5];
				// Each rank gets a pack button with its notification and count, a tab with
				// progress text, a bar and three parts, and a container whose grid builds Shop
				// Button prefabs for that rarity.
				for (int i = 0; i < 5; i++)
				{
					GameObject pack = lm.packButtons[i] = UI(ranks[i] + " Pack", canvas, typeof(Image));
					Label("Coins Text", pack.transform);
					lm.slotMachineButtonNotifications[i] = UI("Notification", pack.transform, typeof(Image));
					Label("Count", lm.slotMachineButtonNotifications[i].transform);
					GameObject tab = chooser.characterButtons[i] = UI(ranks[i] + " Button", tabs.transform, typeof(Image));
					Label("Progress Text", tab.transform);
					UI("Progress Bar", tab.transform, typeof(Image));
					for (int j = 0; j < 3; j++) UI("Part " + j, tab.transform, typeof(Image));
					chooser.characterContainers[i] = UI(ranks[i] + " Characters", chooser.characters.transform);
					ButtonContainer grid = UI("Grid", chooser.characterContainers[i].transform, typeof(ButtonContainer)).GetComponent<ButtonContainer>();
					grid.rarity = i;
					grid.buttonPrefab = Resources.Load<GameObject>("Shop Button");
				}
				// The respin button with its cost and notification starts hidden.
				lm.respinButton = UI("Respin Button", canvas, typeof(Image));
				Label("Coins Text", lm.respinButton.transform);
				Label("Off", UI("Respin Notification", lm.respinButton.transform, typeof(Image)).transform);
				lm.respinButton.SetActive(false);
			});
			// At time 1 of Slot_Exit, DestroyThis is called. At time 0.5 of Slot_Item_Win, SlotWin
			// is called.
			Host.RegisterClipEvent("Slot_Exit", 1, "DestroyThis");
			Host.RegisterClipEvent("Slot_Item_Win", 0.5f, "SlotWin");
		}

		// A character in a slot: frame, name, and the ten body parts dressed from the skin's sheet
		static GameObject SlotItemObject(string name, bool inMachine)
		{
			GameObject g = UI(name, null, typeof(Image), typeof(Animator));
			GameObject character = UI("Character", g.transform, typeof(Animator));
			SlotItem item = g.AddComponent<SlotItem>();
			// A title label exists only on slot machine items and on the Character Slot. Any other
			// item gets null.
			item.title = inMachine || name == "Character Slot" ? Label("Title", g.transform) : null;
			item.rankings = Blanks(6);
			Image[] parts = new Image[10];
			// The ten parts are created in a fixed order, and the next two lines map them from
			// index 0 (head) to index 9 (backCalf).
			for (int i = 0; i < 10; i++) parts[i] = UI("Part " + i, character.transform, typeof(Image)).GetComponent<Image>();
			item.head = parts[0]; item.body = parts[1]; item.frontArm = parts[2]; item.frontForearm = parts[3]; item.backArm = parts[4];
			item.backForearm = parts[5]; item.frontLeg = parts[6]; item.frontCalf = parts[7]; item.backLeg = parts[8]; item.backCalf = parts[9];
			item.ps = Obj("Win Particles", g.transform, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			return g;
		}

		/// <summary>The opening cutscene: the camera's clip runs the CutsceneManager's events, the "Cutscene" plays the action.</summary>
		public static void OpeningScene()
		{
			Register("Opening Scene", (canvas, lm) =>
			{
				GameObject cam = GameObject.Find("Main Camera");
				// The camera tracks a Scene Player sprite and carries the CutsceneManager. The
				// camera's Animator starts playing Opening_Camera as the scene is built.
				cam.AddComponent<TrackingCamera>().target = Obj("Scene Player", null, 0, 0, typeof(SpriteRenderer)).transform;
				cam.AddComponent<CutsceneManager>();
				cam.AddComponent<Animator>().Play("Opening_Camera");
				Obj("Cutscene", null, 0, 0, typeof(Animator));
			});
			// These six events run in clip order, from the camera offset at 0.1 s to StartGame at
			// 1 s.
			Host.RegisterClipEvent("Opening_Camera", 0.1f, "OpeningCameraOffset");
			Host.RegisterClipEvent("Opening_Camera", 0.2f, "PlayAction");
			Host.RegisterClipEvent("Opening_Camera", 0.4f, "PlayDramaticBGM");
			Host.RegisterClipEvent("Opening_Camera", 0.6f, "OpeningCameraOffset2");
			Host.RegisterClipEvent("Opening_Camera", 0.8f, "PortalSound");
			Host.RegisterClipEvent("Opening_Camera", 1f, "StartGame");
		}

		/// <summary>The Statistics Pane: connecting, unable, tiles, leaderboard and no-page panels; nine tiles; eight rows and the "no results" row.</summary>
		static GameObject StatisticsPane()
		{
			// There are five panels. Panel 0 holds the connecting text, panel 2 the nine tiles and
			// panel 3 the nine score rows.
			GameObject g = UI("Statistics Pane", null, typeof(Image));
			StatisticsWindow w = g.AddComponent<StatisticsWindow>();
			w.panels = new CanvasGroup[5];
			for (int i = 0; i < 5; i++) w.panels[i] = UI("Panel " + i, g.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			w.connectingText = Label("Connecting Text", w.panels[0].transform);
			w.leaderboardTiles = new GameObject[9];
			for (int i = 0; i < 9; i++)
			{
				w.leaderboardTiles[i] = UI("Tile " + i, w.panels[2].transform, typeof(Image));
				Label("Time", w.leaderboardTiles[i].transform);
				Label("Place", w.leaderboardTiles[i].transform);
			}
			// Nine score rows are built, and each has rank and name backgrounds plus username,
			// time and rank labels.
			w.scores = new LeaderboardScore[9];
			for (int i = 0; i < 9; i++)
			{
				GameObject row = UI("Row " + i, w.panels[3].transform, typeof(Animator), typeof(LeaderboardScore));
				LeaderboardScore score = w.scores[i] = row.GetComponent<LeaderboardScore>();
				score.rankBackground = UI("Rank Background", row.transform, typeof(Image)).GetComponent<Image>();
				score.nameBackground = UI("Name Background", row.transform, typeof(Image)).GetComponent<Image>();
				score.username = Label("Username", row.transform);
				score.time = Label("Time", row.transform);
				score.rank = Label("Rank", row.transform);
			}
			// The three colour fields share one array of ten default colours.
			w.panelColours = w.leaderboardRankColours = w.leaderboardNameColours = new Color[10];
			w.mainPanel = g.GetComponent<Image>();
			w.buttons = new[] { UI("Back", g.transform, typeof(Image)).GetComponent<Image>() };
			w.usernamePanel = UI("Username Panel", g.transform, typeof(Image), typeof(CanvasGroup)).GetComponent<Image>();
			w.username = Label("Username", w.usernamePanel.transform);
			w.titlePanel = UI("Title Panel", g.transform, typeof(Image)).GetComponent<Image>();
			return g;
		}

		/// <summary>The window prefabs (Gift Found, Marathon Window, Countdown, Confetti, Ad Loading).</summary>
		public static void RegisterWindows()
		{
			// Each window prefab is registered under the path that game code passes to
			// Resources.Load.
			Host.RegisterAsset("Prefabs/Countdown", () => UI("Countdown", null, typeof(Animator)));
			Host.RegisterAsset("Prefabs/Confetti", () =>
			{
				GameObject g = Obj("Confetti", null, 0, 0, typeof(Confetti));
				g.GetComponent<Confetti>().particles = new[] { Obj("Bits", g.transform, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
				return g;
			});
			Host.RegisterAsset("Prefabs/Ad Loading", () => { GameObject g = UI("Ad Loading", null, typeof(Image)); Label("Back out", g.transform); return g; });
			Host.RegisterAsset("Prefabs/Marathon Window", () => GiftWindow("Marathon Window", true));
			Host.RegisterAsset("Prefabs/Gift Found", () => GiftWindow("Gift Found", false));
			Host.RegisterAsset("Prefabs/Statistics Pane", StatisticsPane);
			Host.RegisterAsset("Prefabs/Options", () =>
			{
				GameObject g = UI("Options", null, typeof(Image));
				GameObject panel = UI("Panel", g.transform);
				GameObject buttons = UI("Buttons", panel.transform);
				// There are eight option buttons, each with a title and an active label that has a
				// shadow. Only Clear Save gets a Hold image for its timed progress.
				foreach (string option in new[] { "Power Saver Mode", "Audio", "Credits", "Facebook", "Google Play", "Restore Purchases", "Remove Ads", "Clear Save" })
				{
					GameObject b = UI(option, buttons.transform, typeof(Image), typeof(Animator));
					OptionButton o = b.AddComponent<OptionButton>();
					o.optionTitle = Label("Title", b.transform, option);
					o.activeText = Label("Active", b.transform);
					o.activeText.gameObject.AddComponent<Shadow>();
					o.defaultColour = Color.white; o.offColour = Color.grey;
					if (option == "Clear Save") o.timedProgress = UI("Hold", b.transform, typeof(Image)).GetComponent<Image>();
				}
				UI("Back Button Options", panel.transform, typeof(Image), typeof(CanvasButton));
				return g;
			});
			Host.RegisterAsset("Prefabs/Daily Quests", () =>
			{
				GameObject g = UI("Daily Quests", null, typeof(Image));
				DailyQuestScreen screen = g.AddComponent<DailyQuestScreen>();
				screen.timePanel = UI("Time Panel", g.transform, typeof(Image));
				screen.timer = Label("Timer", screen.timePanel.transform);
				screen.rewardText = Label("Reward", g.transform);
				// The Daily Quests screen has four quest panels, and each has a title,
				// description, prize, icons, progress bar, done text and tick.
				for (int i = 0; i < 4; i++)
				{
					GameObject q = UI("Quest " + i, g.transform, typeof(Image));
					DailyQuestUI ui = q.AddComponent<DailyQuestUI>();
					ui.title = Label("Title", q.transform);
					ui.desc = Label("Desc", q.transform);
					ui.prize = Label("Prize", q.transform);
					ui.rewardIcon = UI("Reward Icon", q.transform, typeof(Image)).GetComponent<Image>();
					ui.badgeSprite = new Sprite { name = "Badge" };
					ui.backdrop = q.GetComponent<Image>();
					ui.icon = UI("Icon", q.transform, typeof(Image)).GetComponent<Image>();
					ui.progress = UI("Progress", q.transform);
					ui.progressBar = UI("Bar", ui.progress.transform, typeof(Image)).GetComponent<Image>();
					ui.progressText = Label("Progress Text", ui.progress.transform);
					ui.doneText = UI("Done", q.transform);
					ui.tick = UI("Tick", q.transform, typeof(Image));
				}
				return g;
			});
			Host.RegisterAsset("Prefabs/Daily Bonus Screen", () =>
			{
				GameObject g = UI("Daily Bonus Screen", null, typeof(Image));
				// The bonus screen has thirty tiles, Tile1 to Tile30, and each tile's tick starts
				// hidden.
				for (int day = 1; day <= 30; day++)
				{
					GameObject tile = UI("Tile" + day, g.transform, typeof(Image), typeof(DailyBonusTile));
					UI("Day", tile.transform, typeof(Text));
					UI("Icon", tile.transform, typeof(Image));
					UI("Amount", tile.transform, typeof(Text));
					UI("Tick", tile.transform, typeof(Image)).SetActive(false);
				}
				return g;
			});
			Host.RegisterAsset("Prefabs/Help Window", () =>
			{
				GameObject g = UI("Help Window", null, typeof(Image), typeof(Animator));
				// The Help Window uses GiftFoundWindow with helpWindow set and no prize. It has
				// three help texts and a claim button.
				GiftFoundWindow w = g.AddComponent<GiftFoundWindow>();
				w.helpWindow = true;
				Label("Help1", g.transform, "A locked act opens with stars, marathons or badges.");
				Label("Help2", g.transform, "A bonus stage gives three lives.");
				Label("Desc", UI("Help3", g.transform).transform, "Gifts open in the shop.");
				UI("Backdrop Gift", g.transform, typeof(Image));
				UI("Backdrop", g.transform, typeof(Image));
				UI("Claim Button", g.transform, typeof(Image));
				return g;
			});
		}

		/// <summary>A GiftFoundWindow: the gift, daily bonus and marathon windows share it.</summary>
		static GameObject GiftWindow(string name, bool marathon)
		{
			// The Daily Bonus Banner starts hidden. The prize object and title are shared by every
			// window built here.
			GameObject g = UI(name, null, typeof(Image), typeof(Animator));
			GameObject daily = UI("Daily Bonus Banner", g.transform);
			daily.SetActive(false);
			GiftFoundWindow w = g.AddComponent<GiftFoundWindow>();
			w.marathonWindow = marathon;
			w.prize = PrizeObject("Prize", g.transform);
			Label("Title", g.transform, "Gift Found!");
			UI("Ray", g.transform, typeof(Image));
			UI("Glow", g.transform, typeof(Image));
			w.claimButton = UI("Claim Button", g.transform, typeof(Image));
			w.doubleButton = UI("Double Button", g.transform, typeof(Image));
			// The window keeps the registered Confetti prefab to use on a claim.
			w.confetti = Resources.Load<GameObject>("Prefabs/Confetti");
			// Only the marathon window gets Win and Lose Buttons, a share button, the time panel
			// and a connecting window whose Unable and Sent parts are hidden. Win and Lose Buttons
			// both start active here, and MarathonTests expects the window itself to hide one of
			// them.
			if (marathon)
			{
				UI("Win Buttons", g.transform);
				UI("Lose Buttons", g.transform);
				UI("Facebook Share", g.transform, typeof(Image));
				w.timePanel = UI("Time Panel", g.transform, typeof(Image));
				w.time = Label("Time", w.timePanel.transform);
				w.connectingWindow = UI("Connecting", g.transform, typeof(Image)).GetComponent<RectTransform>();
				Label("Connecting Text", w.connectingWindow);
				UI("Unable", w.connectingWindow).SetActive(false);
				UI("Sent", w.connectingWindow).SetActive(false);
			}
			return g;
		}
	}
}
