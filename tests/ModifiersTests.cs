/*
 * Checks the modifier store against a new settings folder for each test. It covers creating
 * custom.json when it is missing, reading saved choices back over a preset, fallbacks for bad or
 * unknown keys, cycling with wraparound, and the descriptions.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ModifiersTests {

	/// <summary>
	/// A random temp folder as the persistent data path gives each test its own custom.json.
	/// </summary>
	static string Folder() {
		Play.Fresh();
		Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Modifiers.LoadModifiers();
		return Application.persistentDataPath;
	}

	[Fact]
	public void CustomSettingsAreWrittenWhenMissingAndReadBackAfterSaving() {
		string folder = Folder();
		Modifiers.LoadCustomSettings();
		Assert.Equal("{}", File.ReadAllText(Path.Combine(folder, "custom.json")));

		Modifiers.CycleMod("weapon");
		Modifiers.SaveCustomSettings();
		Modifiers.LoadPreset("Presets/simple");
		Assert.Equal("beam", Modifiers.GetModifier("weapon"));
		Modifiers.LoadCustomSettings();
		// The preset had set weapon to beam, so reading projectile back shows the cycled value was
		// saved and overrides the preset.
		Assert.Equal("projectile", Modifiers.GetModifier("weapon"));
		Assert.True(Modifiers.CheckModifier("weapon", "projectile"));
		Assert.False(Modifiers.CheckModifier("weapon", "beam"));
	}

	[Fact]
	public void GetModifierFallsBackToTheDefaultThenToEmpty() {
		string folder = Folder();
		File.WriteAllText(Path.Combine(folder, "custom.json"), "{\"board_size\": \"9\", \"movement\": \"fast\"}");
		Modifiers.LoadCustomSettings();

		Assert.Equal("fast", Modifiers.GetModifier("movement"));
		// The mod does not offer 9 as a board size, so its default of 4 is used. Gravity is not a
		// mod at all and gives the empty string.
		Assert.Equal("4", Modifiers.GetModifier("board_size"));
		Assert.Equal("", Modifiers.GetModifier("gravity"));
	}

	[Fact]
	public void CycleModWrapsAndLeavesAnUnknownKeyAlone() {
		Folder();
		Modifiers.LoadPreset("Presets/simple");
		Modifiers.CycleMod("board_size");
		// From the preset's 4, cycling gives 5 and then wraps to 3.
		Assert.Equal("5", Modifiers.GetModifier("board_size"));
		Modifiers.CycleMod("board_size");
		Assert.Equal("3", Modifiers.GetModifier("board_size"));

		Modifiers.CycleMod("gravity");
		Assert.Equal("", Modifiers.GetModifier("gravity"));
		Assert.DoesNotContain("gravity", Modifiers.GetModDescriptions().Keys);
	}

	[Fact]
	public void DescriptionsNameEachModAndItsCurrentValue() {
		Folder();
		Modifiers.LoadPreset("Presets/simple");
		Dictionary<string, string[]> descriptions = Modifiers.GetModDescriptions();

		Assert.Equal(9, descriptions.Count);
		Assert.Equal(new[] { "Board size", "4 x 4 tiles" }, descriptions["board_size"]);
		Assert.Equal(new[] { "Weapon", "A beam that hits at once" }, descriptions["weapon"]);
	}
}
