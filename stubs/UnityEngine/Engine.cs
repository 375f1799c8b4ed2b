// Stand-in for Unity's engine services: Time, Debug, Resources, PlayerPrefs, Application, Screen,
// Input, Camera, renderers, assets (Sprite, Font, Shader, AudioClip), audio, Animator,
// ParticleSystem, CanvasGroup, Canvas, LayerMask, attributes and SceneManager.
// A plain stand-in written for this project, not Unity: nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; } = 0.02f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void Log(object message, Object context) => Console.Error.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		internal const int BlankSheetSize = 16;

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type)
		{
			Object asset = Registered(path);
			if (asset is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			if (asset != null) return type.IsInstanceOfType(asset) ? asset : null;
			return Blank(type, path);
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object asset = Registered(path);
			if (asset is T one) return new[] { one };
			if (asset != null) return new T[0];
			// An unregistered path gives BlankSheetSize (16) placeholders named path_0 to path_15,
			// whereas Unity gives an empty array.
			return Enumerable.Range(0, BlankSheetSize).Select(i => (T)Blank(typeof(T), path + "_" + i)).Where(x => x != null).ToArray();
		}
		static Object Registered(string path)
		{
			if (loaded.TryGetValue(path, out Object o) && !Object.Dead(o)) return o;
			if (!UnityHost.Host.assets.TryGetValue(path, out Func<Object> build)) return null;
			bool was = World.buildingAsset; World.buildingAsset = true;
			try { o = build(); } finally { World.buildingAsset = was; }
			return loaded[path] = o;
		}
		// Art that nobody registered is a blank placeholder; prefabs and sounds that are missing are null, as in Unity.
		static Object Blank(Type type, string path)
		{
			if (type == typeof(Sprite) || type == typeof(Font))
				return (Object)Activator.CreateInstance(type, true) is Object o ? Named(o, path) : null;
			return null;
		}
		static Object Named(Object o, string path) { o.name = path; return o; }
	}

	public class Sprite : Object { }
	public class Font : Object { }
	public class AudioClip : Object { public float length = 1; }
	public class Shader : Object { }

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		internal static string file;
		internal static void Use(string path)
		{
			file = path; values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
			}
		}
		static void Save() { if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value)); }
		/// <summary>
		/// Each set rewrites the whole file at once, unlike Unity, which keeps changes in memory
		/// until PlayerPrefs.Save or quitting.
		/// </summary>
		static void Set(string key, string value) { values[key] = value; Save(); }
		public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteAll() { values.Clear(); Save(); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

	public static class Application
	{
		internal static RuntimePlatform? platformChoice;
		internal static readonly List<string> openedUrls = new List<string>();
		internal static bool quitRequested;
		public static RuntimePlatform platform => platformChoice ?? (OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer);
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName => World.sceneName;
		public static void LoadLevel(string name) => World.pendingScene = name;
		/// <summary>
		/// Only a flag is set here, and Host.Step checks it before each frame, so the current frame
		/// runs to its end; Unity's player closes instead.
		/// </summary>
		public static void Quit() => quitRequested = true;
		public static void OpenURL(string url) => openedUrls.Add(url);
	}

	public struct Resolution { public int width, height; }
	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
	public static class Screen
	{
		public static int width { get; internal set; } = 1920;
		public static int height { get; internal set; } = 1080;
		public static Resolution currentResolution => new Resolution { width = width, height = height };
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public enum KeyCode { None, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static bool mouseHeld, mouseDown, mouseUp;
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		/// <summary>
		/// Only button 0 is modelled: any other button reads as not pressed here, unlike Unity,
		/// which reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public int cullingMask = -1;
		public float aspect => (float)Screen.width / Screen.height;
		public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			// The mapping here assumes an orthographic camera with no rotation, whereas Unity's
			// uses the camera's projection and full transform.
			return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width, ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
		}
		internal Bounds view => new Bounds(transform.position, new Vector3(2 * orthographicSize * aspect, 2 * orthographicSize, 0));
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		internal bool seen;
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
	public class LineRenderer : Renderer
	{
		internal readonly List<Vector3> points = new List<Vector3>();
		public int positionCount { get => points.Count; set { while (points.Count < value) points.Add(Vector3.zero); if (points.Count > value) points.RemoveRange(value, points.Count - value); } }
		/// <summary>
		/// An index past the end grows the line here, whereas Unity leaves positionCount unchanged.
		/// </summary>
		public void SetPosition(int index, Vector3 position) { if (index >= positionCount) positionCount = index + 1; points[index] = position; }
		public Vector3 GetPosition(int index) => points[index];
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, time;
		public bool loop, mute;
		public bool isPlaying { get; internal set; }
		public void Play() { isPlaying = clip != null; time = 0; }
		public void Stop() { isPlaying = false; }
		// Time passes for a playing source; a clip that is not looped ends.
		internal void Advance(float dt)
		{
			if (!isPlaying || clip == null) return;
			time += dt * Math.Abs(pitch);
			if (time >= clip.length) { if (loop) time %= clip.length; else { isPlaying = false; time = 0; } }
		}
	}
	public static class AudioListener { public static bool pause; }

	public struct AnimatorStateInfo
	{
		internal string state;
		public float normalizedTime { get; internal set; }
		public bool IsName(string name) => state == name || state.EndsWith("." + name);
	}

	public class Animator : Behaviour
	{
		// One state per layer; clips last one second, so normalized time is seconds x speed.
		internal Dictionary<int, string> states = new Dictionary<int, string>();
		internal Dictionary<int, float> times = new Dictionary<int, float>();
		internal Dictionary<string, object> parameters = new Dictionary<string, object>();
		internal Dictionary<int, float> weights = new Dictionary<int, float>();
		public float speed = 1;

		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
		public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
		public void Play(string stateName, int layer, float normalizedTime)
		{
			int l = Math.Max(0, layer);
			bool same = states.TryGetValue(l, out string s) && s == stateName;
			states[l] = stateName;
			if (!float.IsNegativeInfinity(normalizedTime)) times[l] = normalizedTime;
			else if (!same) times[l] = 0;
			if (times[l] <= 0) UnityHost.Host.FireClipEvents(this, stateName, float.NegativeInfinity, times[l]);
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = states.TryGetValue(layer, out string s) ? s : "", normalizedTime = times.TryGetValue(layer, out float t) ? t : 0 };
		/// <summary>
		/// There are no transitions here, so the next state is always empty; in Unity it is set
		/// during a crossfade.
		/// </summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = "" };
		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
		public void SetInteger(string name, int value) => parameters[name] = value;
		public int GetInteger(string name) => parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
		public void SetLayerWeight(int layer, float weight) => weights[layer] = weight;
		public float GetLayerWeight(int layer) => weights.TryGetValue(layer, out float w) ? w : layer == 0 ? 1 : 0;
		internal void Advance(float dt)
		{
			foreach (int l in states.Keys.ToList())
			{
				if (!states.TryGetValue(l, out string s)) continue;
				float before = times[l];
				times[l] = before + dt * speed;
				UnityHost.Host.FireClipEvents(this, s, before, times[l]);
			}
		}
	}

	public class ParticleSystem : Component
	{
		public struct Burst { public float time; public short count; public Burst(float time, short count) { this.time = time; this.count = count; } }
		public struct EmissionModule
		{
			internal ParticleSystem system;
			public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
			public void SetBursts(Burst[] bursts) => system.bursts = bursts;
		}
		internal bool emissionEnabled = true;
		internal Burst[] bursts = new Burst[0];
		public float emissionRate = 10, startDelay, duration = 5, time;
		public Color startColor = Color.white;
		public bool loop = true, playOnAwake = true;
		public bool isPlaying { get; internal set; }
		public bool isPaused { get; internal set; }
		public EmissionModule emission => new EmissionModule { system = this };
		public void Play() { Play2(); foreach (ParticleSystem c in Children()) c.Play2(); }
		// A system that has finished (stopped, not paused) starts over.
		void Play2() { if (!isPlaying && !isPaused) time = 0; isPlaying = true; isPaused = false; }
		public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } foreach (ParticleSystem c in Children()) c.Pause2(); }
		void Pause2() { if (isPlaying) { isPlaying = false; isPaused = true; } }
		public void Clear() { time = 0; }
		IEnumerable<ParticleSystem> Children() => gameObject.GetComponentsInChildren<ParticleSystem>().Where(p => p != this);
		internal void Advance(float dt)
		{
			if (!isPlaying) return;
			time += dt;
			if (time >= duration + startDelay) { if (loop) time -= duration; else { time = duration + startDelay; isPlaying = false; } }
		}
	}

	public class CanvasGroup : Component { public float alpha = 1; }
	public class Canvas : Behaviour { public bool pixelPerfect; public Camera worldCamera; }

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
		public static int NameToLayer(string name)
		{
			int i = names.IndexOf(name);
			if (i >= 0) return i;
			// An unknown name is added as a new layer here, so repeated calls give the same new
			// index; Unity returns -1 for a layer that is not defined.
			names.Add(name);
			return names.Count - 1;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene { public string name { get; internal set; } }
	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = World.sceneName };
		public static void LoadScene(string name) => World.pendingScene = name;
	}
}
