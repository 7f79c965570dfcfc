/*
 * Plays the example's scenes headlessly and checks audio clip lookup and muting, finding and timed
 * killing of board tiles, block spawning into free cells, and that ending a round mid-flicker
 * leaves the tile alive.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTests {

	[Fact]
	public void AudioPlaysANamesClipUnlessTurnedOff() {
		Play.Main();
		AudioController audio = AudioController.Instance;
		audio.Play("hit_block");
		audio.Play("thunder");
		// Count matches whole output lines, so exactly one line is printed. A name with no clip
		// prints nothing, gives a null clip and has volume 0.
		Assert.Equal(1, Play.Count("sound hit_block"));
		Assert.DoesNotContain("thunder", Play.Output);
		Assert.Equal("hit_block", audio.GetClip("hit_block").name);
		Assert.Null(audio.GetClip("thunder"));
		Assert.Equal(1, audio.GetVolume("hit_block"));
		Assert.Equal(0, audio.GetVolume("thunder"));
		audio.turnOff = true;
		audio.Play("hit_block");
		Assert.Equal(1, Play.Count("sound hit_block"));
	}

	[Fact]
	public void TilesAreFoundKilledAfterAFlickerAndFilledWithBlocks() {
		// A board size of 3 gives cells 0 to 2, so (3, 3) is off the board and the miss is logged.
		Level level = Play.Round("blocks", "off", "board_size", "3");
		Assert.Null(level.GetTile(new Vector2(3, 3)));
		Assert.Contains("No tile found at (3.0, 3.0)", Play.Output);

		Entity tile = level.GetTile(new Vector2(1, 1));
		level.KillTileAt(new Vector2(1, 1), 0.1f, 0.5f);
		Assert.False(tile.GetComponent<SpriteRenderer>().enabled);
		// At 0.15 s the flicker has shown the sprite again but the tile still lives. By 0.55 s it
		// is dead.
		Engine.Step(0.15f);
		Assert.True(tile.GetComponent<SpriteRenderer>().enabled);
		Assert.False(tile.dead);
		Engine.Step(0.4f);
		Assert.True(tile.dead);

		// Every cell but (0, 0) and the players' corners.
		foreach (Vector2 cell in new[] { new Vector2(0, 1), new Vector2(1, 0), new Vector2(1, 1), new Vector2(1, 2), new Vector2(2, 1), new Vector2(2, 2) }) {
			level.SpawnBlock(cell);
		}
		Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("Block"), b => b.GetComponent<Entity>().GetGridPosition() == Vector2.zero);
		// With every other free cell filled, (0, 0) is the only place left for a random block.
		level.SpawnRandomBlock();
		Assert.Contains(GameObject.FindGameObjectsWithTag("Block"), b => b.GetComponent<Entity>().GetGridPosition() == Vector2.zero);
	}

	[Fact]
	public void ATileFlickeringAsTheRoundEndsStaysWhole() {
		Level level = Play.Round("blocks", "off");
		Entity tile = level.GetTile(new Vector2(1, 1));
		level.KillTile(tile, 0.1f, 0.5f);
		level.End(1);
		Engine.Step(0.6f);
		Assert.False(tile.dead);
	}
}
