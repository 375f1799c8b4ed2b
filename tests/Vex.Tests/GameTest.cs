using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Reflection;
using Facebook.Unity;
using UnityHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Vex.Tests
{
	/// <summary>Each test starts on a fresh device: engine stand-in, SDK stand-ins and every game static reset, an empty prefs file.</summary>
	public abstract class GameTest : IDisposable
	{
		/// <summary>
		/// A unique file per test instance, so no two tests share saved prefs.
		/// </summary>
		protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "vex-test-" + Guid.NewGuid().ToString("N") + ".prefs");

		protected GameTest()
		{
			FB.ResetStandIn();
			admob.Admob.ResetStandIn();
			NPBinding.ResetStandIn();
			Restart();
		}

		// The game's statics as their initialisers left them, taken once: .NET runs a static constructor only once.
		static List<(FieldInfo field, object value)> initialStatics;

		/// <summary>The app closed and opened again: the engine and the game's statics start over, the prefs file stays.</summary>
		protected void Restart()
		{
			Host.Reset(prefsFile);
			if (initialStatics == null)
			{
				initialStatics = new List<(FieldInfo, object)>();
				foreach (Type type in typeof(PlayerManager).Assembly.GetTypes())
				{
					// Open generic types cannot run a static constructor or give static field
					// values, so they are skipped.
					if (type.ContainsGenericParameters) continue;
					// Forces the static initialisers to run now, before their values are read.
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
					// Constants have no storage, and readonly statics are left out, so neither is
					// ever reset.
					foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!field.IsLiteral && !field.IsInitOnly) initialStatics.Add((field, Copy(field.GetValue(null), new Dictionary<object, object>(ReferenceEqualityComparer.Instance))));
				}
			}
			// Copied again on every restore, so changes a test makes to a restored object never
			// reach the snapshot.
			foreach (var (field, value) in initialStatics) field.SetValue(null, Copy(value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance)));
		}

		/// <summary>
		/// A deep copy that keeps shared references shared and ends cycles. The map is keyed by
		/// reference identity, so any object already copied resolves to its one copy.
		/// </summary>
		static object Copy(object value, Dictionary<object, object> copies)
		{
			// These are returned as they are. Strings are immutable, and engine objects, delegates
			// and types stay shared.
			if (value == null || value is string || value is Delegate || value is UnityEngine.Object || value is Type) return value;
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum) return value;
			// Boxed value types have no identity worth tracking, so only reference types go
			// through the map.
			if (!type.IsValueType && copies.TryGetValue(value, out object done)) return done;
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				// Recorded before the elements are copied, so an element that points back to this
				// array gets the copy.
				copies[value] = copy;
				for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), copies), i);
				return copy;
			}
			// MemberwiseClone is protected, so it is called through reflection.
			object clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
			if (!type.IsValueType) copies[value] = clone;
			// DeclaredOnly sees only one type's fields, so the walk up the base types is needed to
			// reach inherited private fields.
			for (Type t = type; t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(clone, Copy(f.GetValue(value), copies));
			return clone;
		}

		/// <summary>Loads the example's course (or the given one) under this stage's name and runs until the player has spawned.</summary>
		protected static LevelManager StartStage(string name = "Stage1", Action<UnityEngine.Transform> course = null)
		{
			Stage1.Register(name, course);
			Host.LoadScene(name);
			// Waits up to 3 seconds for the level manager to exist, the player to be alive and the
			// game to be unpaused.
			Assert.True(RunUntil(() => LevelManager.instance != null && !LevelManager.instance.playerDead && !LevelManager.gamePaused, 3));
			return LevelManager.instance;
		}

		/// <summary>Steps frames until the condition holds; false if it never did within the time.</summary>
		protected static bool RunUntil(Func<bool> condition, float seconds)
		{
			// The condition is checked before each frame and once more after the last one.
			for (float t = 0; t < seconds; t += Play.FrameTime)
			{
				if (condition()) return true;
				Host.Step(1, Play.FrameTime);
			}
			return condition();
		}

		/// <summary>Set by a test whose path logs a script exception in Unity too.</summary>
		protected bool scriptErrorsExpected;

		public void Dispose()
		{
			File.Delete(prefsFile);
			// Any script error logged during the test fails it, unless the test has said to expect
			// errors.
			if (!scriptErrorsExpected) Assert.Empty(Host.Errors);
		}
	}
}
