using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test as a new play would, with the game's output caught.</summary>
static class Play {
	static StringWriter output = new StringWriter();

	public static string Output { get { return output.ToString(); } }

	/// <summary>
	/// An empty engine, and Modifiers' static dictionaries emptied: Unity gives every play that fresh
	/// start, and LoadModifiers throws on a key it already holds.
	/// </summary>
	public static void Fresh() {
		Engine.Reset();
		foreach (string field in new[] { "mods", "settings" }) {
			((IDictionary)typeof(Modifiers).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		}
		output = new StringWriter();
		Console.SetOut(output);
		Scenes.Register();
	}

	/// <summary>The example's scenes after their first frame: "main" in the level's splash.</summary>
	public static Level Main() {
		Fresh();
		Engine.LoadScene("splash");
		Engine.LoadScene("main");
		Engine.Step();
		return Level.Instance;
	}

	/// <summary>A round under way, the modifiers set first (key, value, ...) as a settings screen would.</summary>
	public static Level Round(params string[] mods) {
		Level level = Main();
		for (int i = 0; i < mods.Length; i += 2) {
			while (Modifiers.GetModifier(mods[i]) != mods[i + 1]) Modifiers.CycleMod(mods[i]);
		}
		Tap(0, 540, 1500);
		Engine.Step(1.5f);
		return level;
	}

	public static void Swipe(int finger, float x, float y, float dx, float dy) {
		Engine.Touch(finger, TouchPhase.Began, x, y);
		Engine.Step();
		Engine.Touch(finger, TouchPhase.Moved, x + dx, y + dy);
		Engine.Step();
		Engine.Touch(finger, TouchPhase.Ended, x + dx, y + dy);
		Engine.Step();
	}

	public static void Tap(int finger, float x, float y) {
		Engine.Touch(finger, TouchPhase.Began, x, y);
		Engine.Step();
		Engine.Touch(finger, TouchPhase.Ended, x, y);
		Engine.Step();
	}

	public static int Count(string line) {
		return Output.Split('\n').Count(l => l.TrimEnd() == line);
	}
}
