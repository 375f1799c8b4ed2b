// Stand-in for Unity's player loop: the live objects, their lifecycle messages (Awake, OnEnable,
// Start, FixedUpdate, Update, OnDisable, OnDestroy), Invoke timers, end-of-frame destruction and
// scene loads. A plain stand-in written for this project, not Unity; the host drives it through
// UnityHost.Host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class World
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static bool buildingAsset, loadingScene;
		internal static string sceneName = "";
		internal static string pendingScene;
		static readonly List<(Object target, float at)> doomed = new List<(Object, float)>();
		class Timer { public MonoBehaviour target; public string method; public float at, repeat; }
		static readonly List<Timer> timers = new List<Timer>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static readonly List<Exception> errors = new List<Exception>();
		// What outside code (an SDK) answers after its call has returned, on a later frame; unscaled seconds.
		static readonly List<(float at, Action answer)> answers = new List<(float, Action)>();
		internal static float unscaledTime;

		internal static void Reset()
		{
			objects.Clear(); doomed.Clear(); timers.Clear(); errors.Clear(); answers.Clear(); unscaledTime = 0;
			sceneName = ""; pendingScene = null; buildingAsset = loadingScene = false;
		}

		// Messages: Unity calls a script's method by name, private or public, if it declares one.
		internal static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[(type, name)] = m;
		}
		internal static bool Send(Component c, string name, object arg = null)
		{
			if (c.destroyed || !(c is MonoBehaviour)) return false;
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
			// As in Unity, an exception in a message is logged and the frame goes on.
			try { m.Invoke(c, args); }
			catch (TargetInvocationException e)
			{
				errors.Add(e.InnerException);
				Debug.LogError(e.InnerException.GetType().Name + " in " + c.GetType().Name + "." + name + ": " + e.InnerException.Message);
			}
			return true;
		}
		internal static void SendToObject(GameObject g, string name, object arg = null)
		{
			// Only enabled scripts get the message in this stub, whereas Unity also sends trigger
			// and collision messages to disabled MonoBehaviours.
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour m && m.enabled && g.activeInHierarchy) Send(c, name, arg);
		}

		// Lifecycle
		internal static void Added(Component c)
		{
			if (loadingScene || !c.owner.activeInHierarchy) return;
			if (c is MonoBehaviour m) Wake(m); else Enabled(c);
		}
		// A particle system set to play on awake starts whenever its object becomes active.
		static void Enabled(Component c)
		{
			if (c is ParticleSystem p && p.playOnAwake) { p.time = 0; p.Play(); }
		}
		static void Wake(MonoBehaviour m)
		{
			if (!m.awoken) { m.awoken = true; Send(m, "Awake"); }
			if (m.enabled && !m.destroyed && m.owner.activeInHierarchy) Send(m, "OnEnable");
		}
		internal static void ActivationChanged(GameObject g, bool nowActive)
		{
			if (g.asset || loadingScene) return;
			foreach (GameObject o in Hierarchy(g).ToList())
			{
				if (o != g && !o.isActive) continue;
				foreach (Component c in o.components.ToArray())
				{
					if (!(c is MonoBehaviour m)) { if (nowActive) Enabled(c); continue; }
					if (nowActive) Wake(m);
					else if (m.enabled && m.awoken) Send(m, "OnDisable");
				}
			}
		}
		internal static IEnumerable<GameObject> Hierarchy(GameObject g)
		{
			yield return g;
			foreach (Transform c in g.transform.children.ToArray())
				foreach (GameObject o in Hierarchy(c.owner)) yield return o;
		}
		// Awake and OnEnable for everything a scene builder or Instantiate made, in hierarchy order.
		internal static void WakeAll(IEnumerable<GameObject> made)
		{
			foreach (GameObject g in made.ToList())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour m) { if (!m.awoken) Wake(m); }
						else Enabled(c);
		}

		static IEnumerable<MonoBehaviour> Running() => objects.ToArray().Where(g => !g.destroyed && g.activeInHierarchy)
			.SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(m => m.enabled && m.awoken && !m.destroyed);

		internal static void StartPending()
		{
			foreach (MonoBehaviour m in Running().Where(m => !m.started).ToList())
				if (m.enabled && !m.destroyed && m.owner.activeInHierarchy && !m.started) { m.started = true; Send(m, "Start"); }
		}
		internal static void Broadcast(string message)
		{
			foreach (MonoBehaviour m in Running().Where(m => m.started).ToList())
				if (m.enabled && !m.destroyed && m.owner.activeInHierarchy) Send(m, message);
		}

		// Invoke timers run on scaled time, like Unity's.
		internal static void AddInvoke(MonoBehaviour m, string method, float delay, float repeat) => timers.Add(new Timer { target = m, method = method, at = Time.time + delay, repeat = repeat });
		internal static void CancelInvoke(MonoBehaviour m, string method) => timers.RemoveAll(t => t.target == m && (method == null || t.method == method));
		internal static bool IsInvoking(MonoBehaviour m, string method) => timers.Any(t => t.target == m && t.method == method);
		internal static void RunInvokes()
		{
			foreach (Timer t in timers.OrderBy(x => x.at).ToList())
			{
				if (!timers.Contains(t) || t.at > Time.time + 1e-5f) continue;
				if (t.target == null) { timers.Remove(t); continue; }
				if (t.repeat > 0) t.at += t.repeat; else timers.Remove(t);
				if (t.target.owner.activeInHierarchy || t.repeat <= 0) Send(t.target, t.method);
			}
		}

		internal static void AnswerLater(float seconds, Action answer) => answers.Add((unscaledTime + seconds, answer));
		internal static void RunAnswers()
		{
			foreach (var a in answers.Where(a => a.at <= unscaledTime + 1e-5f).ToList())
			{
				answers.Remove(a);
				try { a.answer(); }
				catch (Exception e) { errors.Add(e); Debug.LogError(e.GetType().Name + " in an answer: " + e.Message); }
			}
		}

		// Destruction happens at the end of the frame, as in Unity.
		internal static void DestroyLater(Object o, float delay) => doomed.Add((o, Time.time + delay));
		internal static void EndOfFrame()
		{
			foreach (var d in doomed.Where(d => d.at <= Time.time + 1e-5f).ToList())
			{
				doomed.Remove(d);
				if (!Object.Dead(d.target)) DestroyNow(d.target);
			}
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadNow(s); }
		}
		internal static void DestroyNow(Object o)
		{
			if (o is GameObject g)
			{
				foreach (GameObject x in Hierarchy(g).Reverse().ToList())
				{
					foreach (Component c in x.components.ToArray())
						if (c is MonoBehaviour m && m.awoken && !x.asset) { if (m.enabled && x.activeInHierarchy) Send(m, "OnDisable"); Send(m, "OnDestroy"); }
					foreach (Component c in x.components) c.destroyed = true;
					x.destroyed = true;
					objects.Remove(x);
					timers.RemoveAll(t => t.target.owner == x);
				}
				g.transform.parentTransform?.children.Remove(g.transform);
				g.transform.parentTransform = null;
			}
			else if (o is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour m && m.awoken) { if (m.enabled) Send(m, "OnDisable"); Send(m, "OnDestroy"); }
				c.destroyed = true;
				c.owner.components.Remove(c);
			}
			else o.destroyed = true;
		}

		// Scenes
		internal static void LoadNow(string name)
		{
			foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.kept).ToList()) DestroyNow(g);
			doomed.Clear();
			sceneName = name;
			Time.timeSinceLevelLoad = 0;
			int before = objects.Count;
			UnityHost.Host.scenes.TryGetValue(name, out Action build);
			loadingScene = true;
			try { build?.Invoke(); } finally { loadingScene = false; }
			List<GameObject> made = objects.Skip(before).ToList();
			WakeAll(made);
			// OnLevelWasLoaded always gets 0 here, whereas Unity passes the index of the level
			// that was loaded.
			foreach (GameObject g in objects.Where(g => g.kept).ToList())
				foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour m && m.awoken && g.activeInHierarchy) Send(m, "OnLevelWasLoaded", 0);
		}
	}
}
