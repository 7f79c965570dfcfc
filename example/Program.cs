using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The start: does Unity's part for the game. It registers the scenes, loads "splash" as Unity loads
/// the first scene, and plays an input script, a line a frame.
/// </summary>
public static class Program {

	public static void Main(string[] args) {
		Scenes.Register();
		Engine.LoadScene("splash");
		using (TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In) {
			Play(input);
		}
	}

	/// <summary>Runs the script's lines until it ends or the game quits.</summary>
	public static void Play(TextReader input) {
		string line;
		while (!Engine.QuitRequested && (line = input.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			switch (words[0]) {
			case "touch":
				Engine.Touch(int.Parse(words[1]), Enum.Parse<TouchPhase>(words[2], true), Number(words[3]), Number(words[4]));
				Engine.Step();
				break;
			case "click":
				Engine.Click(Number(words[1]), Number(words[2]));
				Engine.Step();
				break;
			case "key":
				Engine.Key(words[1]);
				Engine.Step();
				break;
			case "send":
				GameObject.Find(words[1]).SendMessage(words[2]);
				Engine.Step();
				break;
			case "wait":
				Engine.Step(Number(words[1]));
				break;
			case "seed":
				Engine.Seed(int.Parse(words[1]));
				break;
			case "show":
				Console.WriteLine(Show());
				break;
			default:
				throw new FormatException("Unknown script line: " + line);
			}
		}
	}

	static float Number(string word) {
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The board, a character a cell with rows from the top: '.' a live tile, 'x' a broken one, '#' a
	/// block, '?' a hidden block, arrows for the players' facing; then the round's state.
	/// </summary>
	public static string Show() {
		Level level = UnityEngine.Object.FindObjectOfType(typeof(Level)) as Level;
		if (level == null || level.inSplash || !level.started) return "splash";
		int width = (int)level.gridDimensions.x;
		int height = (int)level.gridDimensions.y;
		char[,] cells = new char[width, height];
		foreach (Entity tile in level.GetTiles().Select(t => t.GetComponent<Entity>())) {
			Put(cells, tile.GetGridPosition(), tile.dead ? 'x' : '.');
		}
		foreach (Entity block in GameObject.FindGameObjectsWithTag("Block").Select(b => b.GetComponent<Entity>()).Where(b => !b.dead)) {
			Put(cells, block.GetGridPosition(), block.GetComponent<SpriteRenderer>().enabled ? '#' : '?');
		}
		Put(cells, level.player1.GetGridPosition(), Arrow(level.player1, "↑→↓←"));
		Put(cells, level.player2.GetGridPosition(), Arrow(level.player2, "⇑⇒⇓⇐"));
		StringBuilder board = new StringBuilder();
		for (int y = height - 1; y >= 0; y--) {
			for (int x = 0; x < width; x++) board.Append(cells[x, y] == '\0' ? ' ' : cells[x, y]);
			board.AppendLine();
		}
		if (!level.over) return board + "playing";
		if (level.botWinText.gameObject.activeSelf) return board + "over: player 1 wins";
		if (level.botLoseText.gameObject.activeSelf) return board + "over: player 2 wins";
		return board + (level.botDrawText.gameObject.activeSelf ? "over: draw" : "over");
	}

	static void Put(char[,] cells, Vector2 position, char c) {
		int x = (int)position.x;
		int y = (int)position.y;
		if (x >= 0 && y >= 0 && x < cells.GetLength(0) && y < cells.GetLength(1)) cells[x, y] = c;
	}

	static char Arrow(Player player, string arrows) {
		Vector2 d = player.direction;
		return arrows[d.y > 0.5f ? 0 : d.x > 0.5f ? 1 : d.y < -0.5f ? 2 : 3];
	}
}
