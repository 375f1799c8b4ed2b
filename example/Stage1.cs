// The host's part for one stage: what Unity's editor would have saved in the scene "Stage1" and in
// the prefabs its start loads, built in code (art is blank), plus the animation-clip events the run
// needs. The game's own scripts do everything else.
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Register hands Host a scene builder, prefab factories and clip events; the builders run later,
/// when the host loads the scene or a prefab.
/// </summary>
public static class Stage1
{
	/// <summary>
	/// Course x positions: the spike at 24 lies between the checkpoint at 12 and the one at 30, and
	/// the portal at 40 is past all of them.
	/// </summary>
	public const float SpikeX = 24f, CheckpointX = 12f, Checkpoint2X = 30f, PortalX = 40f;
	/// <summary>
	/// Looked up once in Register and read by Block, BuildPlayer and PlayerCollider, so Register
	/// has to run before any scene is built.
	/// </summary>
	static int groundLayer, playerLayer;

	/// <summary>Registers the scene "Stage1" (or the same course under another stage's name), the prefabs it loads and its clip events.</summary>
	public static void Register(string sceneName = "Stage1", Action<Transform> course = null, Action<LevelManager> saved = null)
	{
		groundLayer = LayerMask.NameToLayer("Ground");
		playerLayer = LayerMask.NameToLayer("Player");
		// The lambda is stored, not run; course falls back to BuildCourse, and saved lets a caller
		// preset LevelManager fields before the course and player exist.
		Host.RegisterScene(sceneName, () => BuildScene(course ?? BuildCourse, saved));
		RegisterPrefabs();
		RegisterClipEvents();
		// Each blank clip is named after its sound, so AudioManager's lookup under "Audio/" + name
		// finds it and its clip.name comparison matches the requested name.
		foreach (string sound in Sounds) Host.RegisterAsset("Audio/" + sound, () => new AudioClip { name = sound });
	}

	// The game's sounds, as blank clips under Resources/Audio
	public static readonly string[] Sounds = {
		"Claim Gift", "IAP_Open", "Menu Back", "New Character", "Open Stage Tap", "Quest Done", "Quests", "Reward", "Scene Change Tap",
		"Small Tap", "Won Bonus", "cannon", "checkpoint", "coincollect", "death0", "death1", "death2", "easy loop 1", "easy loop 2",
		"easy loop 3", "fall block", "footstep", "gift", "gravity_down", "hang", "hard loop 1", "hard loop 2", "hard loop 3", "hard loop 4",
		"hardcore loop 1", "hardcore loop 2", "hardcore loop 3", "hardcore loop 4", "intro", "intro track", "jackpot", "key", "laser",
		"laser_hit", "losetempo", "medium loop 1", "medium loop 2", "medium loop 3", "medium loop 4", "menu loop", "night vision",
		"open slot", "opendoor", "pole", "portal", "rev", "reverse", "shutdown", "slide", "spawn", "swoosh", "tick", "vexation loop",
		"wallgrab", "win", "win2" };

	// Helpers: a named object under a parent, at a local position, with components
	public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, params Type[] components)
	{
		GameObject g = new GameObject(name, components);
		// SetParent with false keeps local values, so the position set next is relative to the
		// parent; with no parent the object stays at the root and the position is a world one.
		if (parent != null) g.transform.SetParent(parent, false);
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}
	public static GameObject UI(string name, Transform parent, params Type[] components)
	{
		// RectTransform goes first in the component list, so a UI object gets it ahead of any
		// other component passed in.
		Type[] all = new Type[components.Length + 1];
		all[0] = typeof(RectTransform);
		components.CopyTo(all, 1);
		return Obj(name, parent, 0, 0, all);
	}
	public static Text Label(string name, Transform parent, string text = "") { Text t = UI(name, parent, typeof(Text)).GetComponent<Text>(); t.text = text; return t; }
	public static BoxCollider2D Box(GameObject g, float w, float h, bool trigger = true, float offsetY = 0)
	{
		BoxCollider2D b = g.AddComponent<BoxCollider2D>();
		b.size = new Vector2(w, h); b.isTrigger = trigger; b.offset = new Vector2(0, offsetY);
		return b;
	}
	/// <summary>
	/// Each slot gets its own fresh blank Sprite.
	/// </summary>
	public static Sprite[] Blanks(int count) { Sprite[] s = new Sprite[count]; for (int i = 0; i < count; i++) s[i] = new Sprite(); return s; }

	static void BuildScene(Action<Transform> course, Action<LevelManager> saved)
	{
		// The audio manager and the swipe objects are created first, ahead of the camera, canvas
		// and LevelManager.
		new GameObject("Audio Manager", typeof(AudioManager));
		new GameObject("Swipe Tracker", typeof(SwipeTracker));
		GameObject swipe = new GameObject("Swipe Display", typeof(LineRenderer), typeof(SwipeDisplay));

		GameObject cam = Obj("Main Camera", null, 3, 1, typeof(Camera), typeof(TrackingCamera), typeof(BloomOptimized), typeof(Animator));
		cam.tag = "MainCamera";
		// Obj left z at 0; the camera is then moved to z = -10 so it sits in front of the stage
		// plane.
		cam.transform.position = new Vector3(3, 1, -10);
		// Twenty units ahead of the camera puts the gradient at world z = 10, behind the stage.
		Obj("Gradient", cam.transform, 0, 0, typeof(SpriteRenderer)).transform.localPosition = new Vector3(0, 0, 20);

		// The canvas has to exist before the LevelManager, whose newBest is found through the
		// object named "Canvas".
		BuildCanvas(out GameObject transition);

		GameObject level = new GameObject("LevelManager");
		LevelManager lm = level.AddComponent<LevelManager>();
		lm.windowCallDelay = 0;
		lm.transition = transition;
		lm.newBest = GameObject.Find("Canvas").transform.Find("New Best").gameObject;
		// Runs after the LevelManager's links are set but before the stage, course and player are
		// built.
		saved?.Invoke(lm);

		GameObject stage = Obj("Stage", null);
		course(stage.transform);
		// The player starts at (0, 1) in the stage, just short of the start checkpoint at x = 1.
		Player player = BuildPlayer(stage.transform, 0, 1);
		cam.GetComponent<TrackingCamera>().target = player.transform;
		// The camera target and lm.player are both set from the same freshly built player.
		lm.player = player;
	}

	static void BuildCanvas(out GameObject transition)
	{
		GameObject canvas = UI("Canvas", null, typeof(Canvas), typeof(Animator));
		Transform c = canvas.transform;
		Color panel = new Color(0.2f, 0.6f, 1f);

		GameObject coins = UI("Coins", c, typeof(Image));
		coins.GetComponent<Image>().color = panel;
		UI("Icon", coins.transform, typeof(Image));
		Label("Coins Text", coins.transform, "0");
		GameObject deaths = UI("Deaths", c, typeof(Image));
		deaths.GetComponent<Image>().color = panel;
		UI("Icon", deaths.transform, typeof(Image));
		Label("Deaths Text", deaths.transform, "0");
		UI("Small Pause Button", c, typeof(Image));
		// New Best starts hidden.
		UI("New Best", c, typeof(Image)).SetActive(false);
		UI("Small Retry Button", c, typeof(Image));

		GameObject paused = UI("Paused", c);
		GameObject buttons = UI("Paused Buttons", paused.transform);
		for (int i = 0; i < 3; i++) UI("Button " + i, buttons.transform, typeof(Image));
		// The title label sits in an inner "Paused" object under the outer one and gets a Shadow.
		Label("Title", UI("Paused", paused.transform).transform, "Paused").gameObject.AddComponent<Shadow>();

		// Both pop-ups get the same layout: close button, text, confirm, badge icon and badge
		// amount.
		foreach (string popUp in new[] { "Retry Pop Up", "Skip Pop Up" })
		{
			GameObject p = UI(popUp, c, typeof(Image));
			UI("Close Button", p.transform, typeof(Image));
			Label("Text", p.transform);
			Label("Confirm", p.transform);
			UI("Badge Icon", p.transform, typeof(Image));
			Label("Badge Amount", p.transform);
		}

		BuildStageWindow(c);

		transition = UI("Transition", c, typeof(Animator), typeof(SceneSwitcher));
		for (int i = 0; i < 3; i++) UI("Wipe " + i, transition.transform, typeof(Image));
		UI("Loading", transition.transform, typeof(CanvasGroup));
		// The transition stays inactive until something switches it on; lm.transition holds it for
		// that.
		transition.SetActive(false);
	}

	static void BuildStageWindow(Transform canvas)
	{
		GameObject window = UI("Stage Window", canvas, typeof(Image), typeof(Animator));
		Transform w = window.transform;
		// "Stage1" becomes "Stage 1": Substring(5) keeps what follows "Stage"; any other scene
		// name is shown unchanged.
		Label("Name", w, Host.SceneName.StartsWith("Stage") ? "Stage " + Host.SceneName.Substring(5) : Host.SceneName);
		Label("How to", w);
		UI("Coin Icon", w, typeof(Image));
		StageWindow sw = window.AddComponent<StageWindow>();
		// Three goals and ticks, one per star, five skulls and six skull colours, which stay at
		// the default colour.
		sw.goals = new Text[3];
		sw.checks = new GameObject[3];
		sw.skulls = new Image[5];
		sw.skullColours = new Color[6];
		for (int i = 0; i < 3; i++)
		{
			GameObject star = UI("Star" + (i + 1), w, typeof(Image), typeof(Animator));
			UI("Star", star.transform, typeof(Image));
			sw.goals[i] = Label("Goal", star.transform);
			UI("Glow", star.transform, typeof(Image));
			sw.checks[i] = UI("Tick" + (i + 1), w, typeof(Image));
		}
		// A bonus stage's scene holds the no-deaths multiplier that StageWindow.Start adds on the others
		if (Host.SceneName == "Bonus Stage I" || Host.SceneName == "The Vexation")
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/No deaths multiplier"), w.Find("Star3")).name = "No deaths multiplier";
		// Skulls are filled in index order, Skull0 to Skull4.
		for (int i = 0; i < sw.skulls.Length; i++) sw.skulls[i] = UI("Skull" + i, w, typeof(Image)).GetComponent<Image>();
		sw.deaths = Label("Deaths", w);
		sw.coins = Label("Coins", w);
		foreach (string b in new[] { "Play Button", "Retry Button", "Menu Button" }) UI(b, w, typeof(Image));
	}

	// A course along the ground: coins, a start checkpoint, two checkpoints, a spike and the portal.
	static void BuildCourse(Transform stage)
	{
		// Ground from x = -6 to 60: 66 wide, centred at 27, surface at height 0, under every
		// feature of the course.
		Block(stage, "Block", -6, 60);

		// The start checkpoint is untagged and found by its name; the two numbered ones are tagged
		// so a tag search returns them.
		Checkpoint(stage, "Start Checkpoint", 1, 0);
		Checkpoint(stage, "Checkpoint", CheckpointX, 1).tag = "Checkpoint";
		Checkpoint(stage, "Checkpoint", Checkpoint2X, 2).tag = "Checkpoint";

		// First row: 16 coins from 3 to 14.25 in steps of 0.75; second row: 16 from 14 to 21.5 in
		// steps of 0.5, so all 32 lie before the spike.
		for (int i = 0; i < 16; i++) Coin(stage, 3 + i * 0.75f, 0.6f);
		for (int i = 0; i < 16; i++) Coin(stage, 14 + i * 0.5f, 0.6f);

		Spike(stage, SpikeX);

		GameObject portal = Obj("Portal", stage, PortalX, 1, typeof(SpriteRenderer), typeof(Animator), typeof(Portal));
		Box(portal, 1, 2);
		Obj("Portal Glow", portal.transform).SetActive(false);
	}

	public static GameObject Spike(Transform stage, float x)
	{
		GameObject spike = Obj("Spike", stage, x, 0.25f, typeof(SpriteRenderer));
		// A 0.8 × 0.5 trigger centred 0.25 up, covering ground level to 0.5.
		Box(spike, 0.8f, 0.5f);
		return spike;
	}

	// A block whose surface is at the given height; the game reads its colliders by name (Top, Left, Right, Base)
	public static GameObject Block(Transform stage, string name, float from, float to, float top = 0)
	{
		// Centred between from and to at height top; the four colliders are placed relative to
		// that centre.
		GameObject block = Obj(name, stage, (from + to) / 2, top, typeof(SpriteRenderer));
		Transform colliders = Obj("Colliders", block.transform).transform;
		float width = to - from;
		// Height 0.55 with offset -0.225 spans from 0.5 below the surface to 0.05 above it.
		Box(Obj("Top", colliders), width, 0.55f, false, -0.225f);
		// Side walls at the two ends, 1.8 tall centred 1 below the surface, reaching from 1.9 to
		// 0.1 below it.
		Box(Obj("Left", colliders, -width / 2, -1), 0.1f, 1.8f, false);
		Box(Obj("Right", colliders, width / 2, -1), 0.1f, 1.8f, false);
		Box(Obj("Base", colliders, 0, -2), width, 0.1f, false);
		// Enumerating a Transform yields its direct children, so only Top, Left, Right and Base
		// get the ground layer; the block itself keeps its default layer.
		foreach (Transform t in colliders) t.gameObject.layer = groundLayer;
		return block;
	}

	public static GameObject Checkpoint(Transform stage, string name, float x, int index)
	{
		// Trigger 0.5 wide and 2 tall centred at y = 1, spanning the ground to 2 above it.
		GameObject g = Obj(name, stage, x, 1, typeof(SpriteRenderer));
		Box(g, 0.5f, 2);
		Obj("Glow", g.transform).SetActive(false);
		Obj("Text", g.transform, 0, 1.5f, typeof(SpriteRenderer), typeof(Animator));
		Checkpoint c = g.AddComponent<Checkpoint>();
		c.checkpoint = index;
		c.direction = 1;
		// Whether a checkpoint is the start one follows from its name alone.
		c.startCheckpoint = name == "Start Checkpoint";
		c.randomSprites = Blanks(6);
		// One blank Sprite is shared by all three fields.
		c.enabledSprite = c.perfectSprite = c.lastCheckpointSprite = new Sprite();
		c.marathonTime = Label("Marathon Time", g.transform);
		c.marathonTime.gameObject.SetActive(false);
		return g;
	}

	public static void Coin(Transform stage, float x, float y)
	{
		GameObject coin = Obj("Coin", stage, x, y, typeof(SpriteRenderer), typeof(Animator), typeof(Coin));
		Box(coin, 0.4f, 0.4f);
	}

	public static Player BuildPlayer(Transform stage, float x, float y)
	{
		GameObject g = Obj("Player", stage, x, y, typeof(Animator), typeof(Rigidbody2D));
		// Half scale: child offsets and collider sizes below are local, so they shrink by half in
		// the world.
		g.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		g.layer = playerLayer;
		Transform t = g.transform;
		Obj("Bounds", t, 0, 0, typeof(Animator));
		GameObject upper = Obj("Upper Body", t);
		// Ten renderers in a fixed order: head, body, both arms with forearms, both legs with
		// lower legs.
		SpriteRenderer[] renderers = new SpriteRenderer[10];
		renderers[0] = Obj("Head", upper.transform, 0, 0.6f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		renderers[1] = Obj("Body", upper.transform, 0, 0, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		Obj("Extra 0", renderers[1].transform).SetActive(false);
		Obj("Extra 1", renderers[1].transform).SetActive(false);
		renderers[2] = Obj("Front Arm", upper.transform, 0.2f, 0, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		renderers[3] = Obj("Front Forearm", renderers[2].transform, 0, -0.3f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		renderers[4] = Obj("Back Arm", upper.transform, -0.2f, 0, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		renderers[5] = Obj("Back Forearm", renderers[4].transform, 0, -0.3f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		renderers[6] = Obj("Front Leg", t, 0.1f, -0.5f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		renderers[7] = Obj("Front Leg Bottom", renderers[6].transform, 0, -0.3f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		renderers[8] = Obj("Back Leg", t, -0.1f, -0.5f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		renderers[9] = Obj("Back Leg Bottom", renderers[8].transform, 0, -0.3f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

		Player p = g.AddComponent<Player>();
		p.playerSpriteRenderers = renderers;
		p.deathLines = Blanks(8);
		// A mask holding only the ground layer's bit; if that layer is 8 the mask is 256.
		p.raycastLayer = 1 << groundLayer;
		// -1 has every bit set, so every layer is included.
		p.mainCameraMask = -1;
		// Local sizes at the player's 0.5 scale: body 0.5 x 0.8, feet reach 0.85 below the centre
		p.body = PlayerCollider(t, p, "Body Collider", 0, 0, 1, 1.6f);
		p.head = PlayerCollider(t, p, "Head Collider", 0, 0.8f, 0.8f, 0.4f);
		p.feet = PlayerCollider(t, p, "Feet Collider", 0, -0.9f, 0.6f, 1.6f);
		// The hands sit 0.6 ahead of the centre, 0.3 in world units at half scale.
		p.hands = PlayerCollider(t, p, "Hands Collider", 0.6f, 0.2f, 0.4f, 0.6f);
		p.speedParticles = Obj("Speed Particles", t, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		p.gravParticles = Obj("Gravity Particles", t, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		p.firedParticles = Obj("Fired Particles", t, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		Obj("Smoke", p.firedParticles.transform, 0, 0, typeof(ParticleSystem));
		return p;
	}

	static BoxCollider2D PlayerCollider(Transform player, Player p, string name, float x, float y, float w, float h)
	{
		// Each collider child is on the player layer and points back to p through PlayersCollider;
		// Box's default makes it a trigger.
		GameObject g = Obj(name, player, x, y);
		g.layer = playerLayer;
		g.AddComponent<PlayersCollider>().player = p;
		return Box(g, w, h);
	}

	static void RegisterPrefabs()
	{
		// Each factory is tied to a Resources path and builds a new object every time it runs.
		Host.RegisterAsset("BillingManager", () => new GameObject("BillingManager", typeof(BillingManager)));
		Host.RegisterAsset("Plugin Manager", () => new GameObject("Plugin Manager", typeof(PluginManager)));
		Host.RegisterAsset("Prefabs/Bottom Panel", () =>
		{
			GameObject g = UI("Bottom Panel", null, typeof(Image), typeof(Animator));
			CurrencyPanel cp = g.AddComponent<CurrencyPanel>();
			cp.coins = Label("Coins", g.transform);
			cp.badges = Label("Badges", g.transform);
			return g;
		});
		Host.RegisterAsset("Prefabs/Daily Quests Small", () =>
		{
			GameObject g = UI("Daily Quests Small", null);
			for (int i = 0; i < 4; i++) UI("Quest " + i, g.transform, typeof(Image));
			return g;
		});
		Host.RegisterAsset("Prefabs/Stage Goals", () =>
		{
			GameObject g = UI("Stage Goals", null, typeof(Image));
			for (int i = 1; i <= 3; i++) Label("Goal", UI("Star" + i, g.transform, typeof(Image)).transform);
			return g;
		});
		Host.RegisterAsset("Stage Text", () => Obj("Stage Text", null, 0, 0, typeof(SpriteRenderer), typeof(Animator)));
		Host.RegisterAsset("Spawning Player", () =>
		{
			GameObject g = Obj("Spawning Player", null, 0, 0, typeof(ParticleCheck));
			ParticleSystem ps = Obj("Portal Particles", g.transform, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			// The portal particles wait 1.55 s, then run once for 1 s without looping.
			ps.startDelay = 1.55f;
			ps.loop = false;
			ps.duration = 1;
			return g;
		});
		Host.RegisterAsset("Sparks", () => Particles("Sparks", "Sparks Child"));
		Host.RegisterAsset("Coins Pickup", () => Particles("Coins Pickup", null));
		Host.RegisterAsset("Death", () =>
		{
			GameObject g = Obj("Death", null);
			// Inactive from the start, with its children added afterwards.
			g.SetActive(false);
			ParticleSystem ps = Obj("Death Particles", g.transform, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			ps.duration = 2;
			ps.loop = false;
			Obj("Text", g.transform, 0, 0, typeof(SpriteRenderer), typeof(Animator));
			return g;
		});
		Host.RegisterAsset("Body Part", () => Obj("Body Part", null, 0, 0, typeof(SpriteRenderer), typeof(Rigidbody2D)));
		Host.RegisterAsset("Prefabs/No deaths multiplier", () =>
		{
			GameObject g = UI("No deaths multiplier", null, typeof(Animator));
			NoDeathsMultiplier m = g.AddComponent<NoDeathsMultiplier>();
			m.prize = Label("Prize", g.transform);
			m.coinValue = Label("Coin Value", g.transform);
			m.tapToWin = UI("Tap To Win", g.transform, typeof(Animator));
			m.tapToWin.SetActive(false);
			return g;
		});
		Host.RegisterAsset("Prefabs/Marathon Bar", () =>
		{
			GameObject g = UI("Marathon Bar", null, typeof(Image), typeof(Animator));
			foreach (string part in new[] { "Head", "Bar", "Icon" }) UI(part, g.transform, typeof(Image));
			Label("Title", g.transform);
			Label("Time", g.transform);
			return g;
		});
		Host.RegisterAsset("Prefabs/Prize", () => PrizeObject("Prize", null).gameObject);
		Host.RegisterAsset("Prefabs/Daily Quest Complete", () =>
		{
			GameObject g = UI("Daily Quest Complete", null, typeof(Image), typeof(Animator));
			UI("Quest", g.transform, typeof(Image));
			DailyQuestComplete d = g.AddComponent<DailyQuestComplete>();
			d.title = Label("Title", g.transform);
			d.desc = Label("Desc", g.transform);
			d.icon = UI("Icon", g.transform, typeof(Image)).GetComponent<Image>();
			// All three effect fields share the "Coins Pickup" object registered above, loaded
			// through Resources.
			d.confetti = d.coinParticles = d.badgeParticles = Resources.Load<GameObject>("Coins Pickup");
			return g;
		});
		Host.RegisterAsset("Prefabs/Bonus Portal", () =>
		{
			GameObject g = Obj("Bonus Portal", null, 0, 0, typeof(SpriteRenderer), typeof(Animator), typeof(Portal));
			// The same Portal script as the stage portal, marked as the bonus kind and given a 1 ×
			// 1 trigger.
			g.GetComponent<Portal>().bonusPrefab = true;
			Box(g, 1, 1);
			Obj("Gift Glow", g.transform).SetActive(false);
			return g;
		});
		Host.RegisterAsset("Prefabs/UFO", () => Obj("UFO", null, 0, 0, typeof(SpriteRenderer), typeof(PlayerFollower)));
		Host.RegisterAsset("Prefabs/IAP", () =>
		{
			GameObject g = UI("IAP", null, typeof(Image));
			IAPScreen iap = g.AddComponent<IAPScreen>();
			string[] products = { "Legend Pack", "Starter Pack", "Standard Pack", "Premium Pack", "Hero's Pack", "Winner's Pack", "Champ's Pack", "Remove Ads" };
			iap.purchaseButtons = new GameObject[products.Length];
			for (int i = 0; i < products.Length; i++)
			{
				iap.purchaseButtons[i] = UI(products[i] + " Button", g.transform, typeof(Image));
				Label("Name", iap.purchaseButtons[i].transform, products[i]);
				Label("Value Text", iap.purchaseButtons[i].transform);
			}
			// The last button, "Remove Ads", doubles as adFreeButton; its index 7 matches the
			// Remove Ads id in BillingManager.
			iap.adFreeButton = iap.purchaseButtons[products.Length - 1];
			return g;
		});
		Host.RegisterAsset("Prefabs/Glow", () => UI("Glow", null, typeof(Image)));
		Host.RegisterAsset("Prefabs/Tick Glow", () => UI("Tick Glow", null, typeof(Image)));
	}

	/// <summary>A Prize: one object per prize type (badges, coins, the five packs), the first two with their amount.</summary>
	public static Prize PrizeObject(string name, Transform parent)
	{
		Prize prize = UI(name, parent, typeof(Prize)).GetComponent<Prize>();
		// Seven slots, each with a Prize label and starting inactive.
		prize.prizes = new GameObject[7];
		for (int i = 0; i < prize.prizes.Length; i++)
		{
			prize.prizes[i] = UI("Prize " + i, prize.transform);
			Label("Prize", prize.prizes[i].transform);
			prize.prizes[i].SetActive(false);
		}
		return prize;
	}

	static GameObject Particles(string name, string child)
	{
		GameObject g = Obj(name, null, 0, 0, typeof(ParticleSystem));
		// A child particle system only when a child name is given: "Sparks" has one, "Coins
		// Pickup" none.
		if (child != null) Obj(child, g.transform, 0, 0, typeof(ParticleSystem));
		return g;
	}

	static void RegisterClipEvents()
	{
		// Each event names a clip, a point in it and the method to call; Player_Run gets two
		// footstep calls, at 0.25 and 0.75.
		Host.RegisterClipEvent("Wipe Transition", 1, "TransitionDone");
		Host.RegisterClipEvent("Transition_Load Done", 1, "LoadingDone");
		Host.RegisterClipEvent("Coin_Collect", 1, "Disable");
		Host.RegisterClipEvent("No_Deaths_Success", 1, "noDeathDone");
		Host.RegisterClipEvent("No_Deaths_Failure", 1, "noDeathDone");
		Host.RegisterClipEvent("No_Deaths_Success_Check", 1, "noDeathDone");
		Host.RegisterClipEvent("Player_Run", 0.25f, "SoundFX_Footstep");
		Host.RegisterClipEvent("Player_Run", 0.75f, "SoundFX_Footstep");
		// These two clips are registered apart from the named events, by clip name only.
		Host.RegisterClipEndingInactive("Portal_Shrink");
		Host.RegisterClipEndingInactive("Daily Quest Complete Exit");
	}
}
