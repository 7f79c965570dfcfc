/*
 * Holds game modifiers and the chosen option for each. Each entry in the "mods" resource has a
 * description, a default_value and a values table mapping option names to option descriptions.
 * settings maps a modifier key to its chosen option and is filled from a preset resource or from
 * custom.json in persistent storage. GetModifier resolves the effective option, which CycleMod
 * advances and GetModDescriptions reports. SaveCustomSettings relies on LoadCustomSettings having
 * set the save path first.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Text;

using MiniJSON;

public static class Modifiers {
	private static string savePath;
	private static Dictionary<string, Dictionary<string, object>> mods = new Dictionary<string, Dictionary<string, object>>();
	private static Dictionary<string, string> settings = new Dictionary<string, string>();

	public static void LoadModifiers() {
		string modJson = (Resources.Load("mods", typeof(TextAsset)) as TextAsset).text;
		Dictionary<string, object> root = (Json.Deserialize(modJson) as Dictionary<string, object>);

		foreach (string key in root.Keys) {
			Dictionary<string, object> values = root[key] as Dictionary<string, object>;
			// Add throws on a key already present, so a second call without clearing mods fails.
			mods.Add(key, values);
		}
	}

	public static void LoadPreset(string preset) {
		string settingsJson = (Resources.Load(preset, typeof(TextAsset)) as TextAsset).text;

		settings.Clear();
		Dictionary<string, object> root = (Json.Deserialize(settingsJson) as Dictionary<string, object>);

		foreach (string key in root.Keys) {
			Debug.Log("add " + key + " " + (string)root[key]);
			// Each preset value is cast to string, so a number or boolean in the JSON throws
			// instead of loading.
			settings.Add(key, (string)root[key]);
		}
	}

	public static void LoadCustomSettings() {
		// Web player builds keep no file, so settings are just emptied.
		if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer) {
			settings.Clear();
			return;
		}

		savePath = Path.Combine(Application.persistentDataPath, "custom.json");
		if (File.Exists(savePath)) {
			string settingsJson;
			using (StreamReader sr = File.OpenText(savePath)) {
				settingsJson = sr.ReadToEnd();
			}

			settings.Clear();
			Dictionary<string, object> root = (Json.Deserialize(settingsJson) as Dictionary<string, object>);

			foreach (string key in root.Keys) {
				settings.Add(key, (string)root[key]);
			}
		}
		else {
			// With no file yet, an empty settings table is written so the file exists afterwards.
			settings.Clear();
			SaveCustomSettings();
		}
	}

	public static void SaveCustomSettings() {
		if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer) {
			return;
		}

		string json = Json.Serialize(settings);
		using (FileStream sr = File.Create(savePath)){
			byte[] info = new UTF8Encoding(true).GetBytes(json);
			sr.Write(info, 0, info.Length);
		}
	}

	public static Dictionary<string, string[]> GetModDescriptions() {
		Dictionary<string, string[]> descriptions = new Dictionary<string, string[]>();

		foreach (string mod in mods.Keys) {
			string[] values = new string[2];
			values[0] = (string)mods[mod]["description"];

			Dictionary<string, object> valuesDict = mods[mod]["values"] as Dictionary<string, object>;
			string modifier = GetModifier(mod);
			string optionDescription = string.Empty;

			// When GetModifier yields an empty string, no option matches and the second entry
			// stays empty.
			if (valuesDict.ContainsKey(modifier)) {
				optionDescription = (string)valuesDict[modifier];
			}

			values[1] = optionDescription;
			descriptions.Add(mod, values);
		}
		return descriptions;
	}

	public static void CycleMod(string key) {
		string modifier = GetModifier(key);
		if (modifier == string.Empty) {
			return;
		}

		Dictionary<string, object> valuesDict = mods[key]["values"] as Dictionary<string, object>;
		List<string> keys = new List<string>();
		int currKeyIndex = 0;

		// Finds where the current option sits in the order the values table enumerates its keys.
		// Example: with options a, b, c and c current, the index is 2, and (2 + 1) % 3 wraps to a.
		foreach (string k in valuesDict.Keys) {
			if (k == modifier) {
				currKeyIndex = keys.Count;
			}
			keys.Add(k);
		}

		currKeyIndex = (currKeyIndex + 1) % keys.Count;

		if (settings.ContainsKey(key)) {
			settings[key] = keys[currKeyIndex];
		}
		else {
			settings.Add(key, keys[currKeyIndex]);
		}


	}


	public static string GetModifier(string key) {
		if (mods.ContainsKey(key)) {
			Dictionary<string, object> valuesDict = mods[key]["values"] as Dictionary<string, object>;

			// A stored choice counts only if it names an existing option. Otherwise the default is
			// used, and an unknown key or an invalid default gives an empty string.
			if (settings.ContainsKey(key) && valuesDict.ContainsKey(settings[key])) {
				return settings[key];
			}
			else if (valuesDict.ContainsKey((string)mods[key]["default_value"])) {
				return (string)mods[key]["default_value"];
			}
		}

		return string.Empty;
	}

	public static bool CheckModifier(string key, string value) {
		return GetModifier(key) == value;
	}
}
