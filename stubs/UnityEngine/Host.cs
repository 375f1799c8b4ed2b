// The host's controls over the engine stand-in: what Unity's player and editor would do here.
// Register scenes, prefabs and other assets, animation-clip events and clips that leave their
// object inactive; choose the PlayerPrefs file and the platform; feed input; step frames; reset
// everything. Not part of Unity's API.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityHost
{
	public static class Host
	{
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Func<UnityEngine.Object>> assets = new Dictionary<string, Func<UnityEngine.Object>>();
		static readonly Dictionary<string, List<(float time, string method, object arg)>> clipEvents = new Dictionary<string, List<(float, string, object)>>();
		static readonly HashSet<string> clipsEndingInactive = new HashSet<string>();
		static float fixedAccumulated;

		/// <summary>Forgets every object, scene, asset, clip event, input and timer, and sets time back to zero.</summary>
		public static void Reset(string prefsFile = null)
		{
			World.Reset(); Physics2D.Reset();
			scenes.Clear(); assets.Clear(); clipEvents.Clear(); clipsEndingInactive.Clear(); Resources.loaded.Clear();
			Time.time = Time.fixedTime = Time.timeSinceLevelLoad = 0; Time.timeScale = 1; Time.fixedDeltaTime = 0.02f;
			fixedAccumulated = 0;
			Input.keysDown.Clear(); Input.mouseHeld = Input.mouseDown = Input.mouseUp = false; Input.mousePosition = Vector3.zero;
			Application.platformChoice = null; Application.quitRequested = false; Application.openedUrls.Clear(); Application.targetFrameRate = -1;
			AudioListener.pause = false;
			PlayerPrefs.Use(prefsFile);
		}

		public static void RegisterScene(string name, Action build) => scenes[name] = build;
		/// <summary>A prefab or other asset that Resources.Load finds under this path; built once, outside the scene.</summary>
		public static void RegisterAsset(string path, Func<UnityEngine.Object> build) => assets[path] = build;
		/// <summary>An event of an animation clip: the method is sent to the animator's object when the state's normalized time passes the time.</summary>
		public static void RegisterClipEvent(string state, float time, string method, object arg = null)
		{
			if (!clipEvents.TryGetValue(state, out var list)) clipEvents[state] = list = new List<(float, string, object)>();
			if (!list.Contains((time, method, arg))) list.Add((time, method, arg));
		}
		/// <summary>A clip that keys its object's active state off: the object is left inactive when the state's time reaches its end.</summary>
		public static void RegisterClipEndingInactive(string state) => clipsEndingInactive.Add(state);
		public static void UsePrefsFile(string path) => PlayerPrefs.Use(path);
		public static void SetPlatform(RuntimePlatform platform) => Application.platformChoice = platform;
		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
		public static bool QuitRequested => Application.quitRequested;
		public static IReadOnlyList<string> OpenedUrls => Application.openedUrls;
		public static string SceneName => World.sceneName;
		/// <summary>Exceptions thrown by scripts during messages, logged and passed over as Unity does.</summary>
		public static IReadOnlyList<Exception> Errors => World.errors;

		/// <summary>Loads a scene now, as the player does at start.</summary>
		public static void LoadScene(string name) => World.LoadNow(name);

		/// <summary>A key pressed in the coming frame.</summary>
		public static void PressKey(KeyCode key) => Input.keysDown.Add(key);
		/// <summary>The pointer for the coming frames: its screen position and whether the button is held.</summary>
		public static void SetMouse(Vector3 screenPosition, bool held)
		{
			Input.mousePosition = screenPosition;
			Input.mouseDown |= held && !Input.mouseHeld;
			Input.mouseUp |= !held && Input.mouseHeld;
			Input.mouseHeld = held;
		}

		/// <summary>Runs frames of the player loop: SDK answers due, fixed steps with physics, Start, Update, Invoke timers, animation, end of frame.</summary>
		public static void Step(int frames = 1, float frameTime = 0.02f)
		{
			for (int f = 0; f < frames && !Application.quitRequested; f++)
			{
				float dt = frameTime * Time.timeScale;
				World.unscaledTime += frameTime;
				World.RunAnswers();
				World.StartPending();
				fixedAccumulated += dt;
				while (fixedAccumulated >= Time.fixedDeltaTime - 1e-6f)
				{
					fixedAccumulated -= Time.fixedDeltaTime;
					Time.fixedTime += Time.fixedDeltaTime;
					Time.deltaTime = Time.fixedDeltaTime;
					World.Broadcast("FixedUpdate");
					Physics2D.Step();
				}
				Time.deltaTime = dt;
				Time.time += dt; Time.timeSinceLevelLoad += dt;
				if (Input.mouseDown) Physics2D.MousePress();
				World.StartPending();
				World.Broadcast("Update");
				World.RunInvokes();
				foreach (GameObject g in World.objects.Where(g => !g.destroyed && g.activeInHierarchy).ToList())
				{
					foreach (Component c in g.components.ToArray())
					{
						if (c is Animator a && a.enabled) a.Advance(dt);
						else if (c is ParticleSystem p) p.Advance(dt);
						else if (c is AudioSource s) s.Advance(dt);
					}
				}
				World.Broadcast("LateUpdate");
				Physics2D.Visibility();
				World.EndOfFrame();
				Input.keysDown.Clear(); Input.mouseDown = Input.mouseUp = false;
			}
		}
		/// <summary>Steps frames until the given number of seconds of unscaled time have passed.</summary>
		public static void Run(float seconds, float frameTime = 0.02f) => Step(Math.Max(1, (int)Math.Round(seconds / frameTime)), frameTime);

		internal static void FireClipEvents(Animator animator, string state, float before, float after)
		{
			if (animator.owner == null || animator.owner.asset) return;
			if (clipEvents.TryGetValue(state, out var list))
				foreach (var e in list.ToList())
					if (e.time > before && e.time <= after && !animator.destroyed) World.SendToObject(animator.gameObject, e.method, e.arg);
			if (before < 1 && after >= 1 && clipsEndingInactive.Contains(state) && !animator.destroyed) animator.gameObject.SetActive(false);
		}
	}
}
