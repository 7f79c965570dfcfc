/*
 * Plays rounds with chosen modifiers and checks the rules they set: hit points of blocks and
 * players, hidden blocks, step time, tiles breaking under a player kept still, and ninja fading.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayRulesTests {

	static void Shoot(string key) {
		Engine.Key(key);
		Engine.Step(0.7f);
	}

	[Fact]
	public void TwoHitPointsMakeBlocksAndPlayersTakeASecondShot() {
		Level level = Play.Round("blocks", "off", "block_hp", "2", "player_hp", "2");
		level.player2.MoveToGridPosition(new Vector2(3, 3));
		level.SpawnBlock(new Vector2(3, 2));
		Entity block = GameObject.FindGameObjectsWithTag("Block")[0].GetComponent<Entity>();
		Shoot("1");
		Assert.False(block.dead);
		Shoot("1");
		Assert.True(block.dead);
		// Two shots break the 2-point block, so the third reaches player 2, which survives with
		// one of its two points.
		Shoot("1");
		Assert.False(level.player2.dead);
		level.End(2);
		Engine.Step(3);
		Play.Tap(0, 540, 400);
		Engine.Step(1.5f);
		level.player2.MoveToGridPosition(new Vector2(3, 3));
		// The new round restores full hit points. Player 2 again survives one shot and falls to
		// the second, which ends the round.
		Shoot("1");
		Assert.False(level.player2.dead);
		Shoot("1");
		Assert.True(level.player2.dead && level.over);
	}

	[Fact]
	public void InvisibleBlocksAreHiddenInPlayAndShownAtTheEnd() {
		Level level = Play.Round("blocks", "lots", "invis_blocks", "on");
		SpriteRenderer[] blocks = GameObject.FindGameObjectsWithTag("Block").Select(b => b.GetComponent<SpriteRenderer>()).ToArray();
		Assert.NotEmpty(blocks);
		Assert.All(blocks, b => Assert.False(b.enabled));
		level.End(1);
		Assert.All(blocks, b => Assert.True(b.enabled));
	}

	[Theory]
	[InlineData("slow", 0.8f)]
	[InlineData("fast", 0.05f)]
	public void MovementScalesTheTimeOfAStep(string movement, float time) {
		Level level = Play.Round("blocks", "off", "movement", movement);
		Play.Swipe(0, 800, 400, 0, 100);
		int frames = 1;
		for (; level.player1.transitioning; frames++) Engine.Step();
		// Slow must finish within 0.8 to 0.85 s of counted frames, and fast within 0.05 to 0.1 s.
		Assert.InRange(frames * Engine.FrameTime, time, time + 0.05f);
		Assert.Equal(new Vector2(3, 1), level.player1.GetGridPosition());
	}

	[Fact]
	public void APlayerStillTooLongFallsThroughItsTileAndLoses() {
		Level level = Play.Round("blocks", "off", "break_tiles", "3");
		Entity tile = level.GetTile(new Vector2(3, 0));
		// Player 2 steps, which starts its own count again.
		Play.Swipe(1, 300, 1500, 0, -100);
		// With break_tiles 3, the tile is still whole 2.2 s after the swipe. By 3.2 s it has
		// broken and ended the round, while the tile at (0, 2) stays whole.
		Engine.Step(2.2f);
		Assert.False(tile.dead);
		Assert.False(level.over);
		Engine.Step(1);
		Assert.True(tile.dead && level.over);
		Assert.False(level.GetTile(new Vector2(0, 2)).dead);
		Engine.Step(3);
		Assert.True(level.player1.transform.localScale == Vector3.zero);
		Assert.True(level.topWinText.gameObject.activeSelf);
	}

	[Theory]
	[InlineData("always", 1)]
	[InlineData("timed", 5)]
	public void NinjaPlayersFadeOutInSmokeUntilAFlash(string ninja, float time) {
		Level level = Play.Round("blocks", "off", "ninja", ninja);
		Player p1 = level.player1;
		SpriteRenderer sprite = p1.GetComponent<SpriteRenderer>();
		p1.Flash();
		Engine.Touch(0, TouchPhase.Began, 800, 400);
		// The player stays visible until just before the ninja time (1 s or 5 s) and is hidden
		// just after it. By then two smoke sounds have played, and no more play while hidden.
		Engine.Step(time - 0.1f);
		Assert.Equal(1, sprite.color.a);
		Engine.Step(0.2f);
		Assert.Equal(0, sprite.color.a);
		Assert.Equal(0, p1.shadow.renderer.material.color.a);
		Assert.True(p1.ninjaMode);
		Assert.NotNull(GameObject.Find("Smoke(Clone)"));
		Assert.Equal(2, Play.Count("sound smoke_player"));
		Engine.Step(0.2f);
		Assert.Equal(2, Play.Count("sound smoke_player"));
		p1.Flash();
		Assert.Equal(1, sprite.color.a);
	}
}
