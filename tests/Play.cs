using System;
using System.Collections;
using System.IO;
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
	}
}
