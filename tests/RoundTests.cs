/*
 * Drives whole rounds through the Play and Engine helpers and checks the board, the players, the
 * sounds and the objects on screen. Each test starts a round with Play.Round or Play.Main, feeds
 * in swipes, taps or keys, then moves time on with Engine.Step before asserting, so the step
 * lengths decide which animations have finished. Unless board_size is given, the board is 4 by 4:
 * player 1 starts at (3,0) facing up, player 2 starts at (0,3), and (4,1) lies off the board.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests {

	/// <summary>
	/// Returns the grid position of each object tagged Block, looked up again on every call so that
	/// spawned or broken blocks are seen.
	/// </summary>
	static Vector2[] Blocks() {
		return GameObject.FindGameObjectsWithTag("Block").Select(b => b.GetComponent<Entity>().GetGridPosition()).ToArray();
	}

	[Fact]
	public void ARoundStartsWithPlayersInOppositeCornersAndMirroredBlocks() {
		// With board_size 5 the start corners move to (4,0) and (0,4), and the board holds 25
		// tiles.
		Level level = Play.Round("board_size", "5", "blocks", "lots");
		Assert.Equal(25, level.GetTiles().Length);
		Assert.Equal(new Vector2(4, 0), level.player1.GetGridPosition());
		Assert.Equal(new Vector2(0, 4), level.player2.GetGridPosition());
		Assert.Equal(new Vector2(0, 1), level.player1.direction);
		Assert.Equal(new Vector2(0, -1), level.player2.direction);
		Assert.True(level.player1.transform.localScale == Vector3.one);
		Assert.Contains("sound game_start", Play.Output);

		Vector2[] blocks = Blocks();
		// The upper bound is maxBlocks + 1, so one block past maxBlocks still passes.
		Assert.InRange(blocks.Length, level.minBlocks, level.maxBlocks + 1);
		foreach (Vector2 b in blocks) {
			// Blocks are mirrored through the centre of the board: a block at (1,3) needs a
			// partner at (4-1, 4-3) = (3,1).
			Assert.Contains(new Vector2(4 - b.x, 4 - b.y), blocks);
			Assert.NotEqual(new Vector2(4, 0), b);
			Assert.NotEqual(new Vector2(0, 4), b);
		}
	}

	[Fact]
	public void EveryRoundKeepsBothStartCornersFree() {
		Level level = Play.Main();
		// Each of twenty seeds sets up the same level again, and after one step neither start
		// corner may hold a block.
		for (int seed = 0; seed < 20; seed++) {
			Engine.Seed(seed);
			level.Init();
			Engine.Step();
			Assert.DoesNotContain(new Vector2(3, 0), Blocks());
			Assert.DoesNotContain(new Vector2(0, 3), Blocks());
		}
	}

	[Fact]
	public void SwipesStepTurnAndBumpTheirOwnHalfsPlayer() {
		Level level = Play.Round("blocks", "off");
		Player p1 = level.player1;
		// A swipe on player 1's half along its facing direction (0,1) steps it from (3,0) to (3,1)
		// and hides the move hint.
		Play.Swipe(0, 800, 400, 0, 100);
		Engine.Step(0.3f);
		Assert.Equal(new Vector2(3, 1), p1.GetGridPosition());
		Assert.Contains("sound player_move", Play.Output);
		Assert.False(p1.moveInstrutions.activeSelf);

		// A swipe across the facing direction only turns the player to (1,0) and leaves its cell
		// unchanged.
		Play.Swipe(0, 800, 400, 100, 0);
		Engine.Step(0.3f);
		Assert.Equal(new Vector2(1, 0), p1.direction);
		Assert.Equal(new Vector2(3, 1), p1.GetGridPosition());
		Assert.Contains("sound player_rotate", Play.Output);

		// Swiping right again steps toward (4,1), which is off the board, so the player bumps and
		// settles back on the world centre of (3,1).
		Play.Swipe(0, 800, 400, 100, 0);
		Engine.Step(0.4f);
		Assert.Equal(new Vector2(3, 1), p1.GetGridPosition());
		Assert.True(p1.transform.position == new Vector3(3.75f, -1.25f, 0));
		Assert.Contains("sound player_bump", Play.Output);

		// A swipe on the upper half (y 1500) moves player 2 down from (0,3) to (0,2).
		Play.Swipe(1, 300, 1500, 0, -100);
		Engine.Step(0.3f);
		Assert.Equal(new Vector2(0, 2), level.player2.GetGridPosition());
	}

	/// <summary>
	/// At exactly 45 and 225 degrees the swipe resolves to right and to left, and the up and down
	/// rows are nudged half a unit so that they fall just inside their own sectors.
	/// </summary>
	[Theory]
	[InlineData(100, 100, 1, 0)]
	[InlineData(-100, 100.5f, 0, 1)]
	[InlineData(-100, -100, -1, 0)]
	[InlineData(100, -100.5f, 0, -1)]
	public void SwipeSectorsGiveTheirBoundariesCounterClockwise(float dx, float dy, float x, float y) {
		Level level = Play.Round("blocks", "off");
		Play.Swipe(0, 500, 400, dx, dy);
		Engine.Step(0.4f);
		Assert.Equal(new Vector2(x, y), level.player1.direction);
	}

	[Fact]
	public void InputWhileBusyIsKeptAndReplayed() {
		Level level = Play.Round("blocks", "off");
		// The second swipe comes while the first step is still running; it is held and played
		// afterwards, so the two steps end at (3,2).
		Play.Swipe(0, 800, 400, 0, 100);
		Play.Swipe(0, 800, 400, 0, 100);
		Assert.True(level.player1.transitioning);
		Engine.Step(0.5f);
		Assert.Equal(new Vector2(3, 2), level.player1.GetGridPosition());
	}

	[Fact]
	public void TileOpenRefusesEdgesBlocksPlayersAndBrokenTiles() {
		Level level = Play.Round("blocks", "off");
		// (-1,1), (4,1) and (1,4) lie outside the 4 by 4 board, and player 1 stands on (3,0).
		Assert.True(level.TileOpen(new Vector2(1, 1)));
		Assert.False(level.TileOpen(new Vector2(-1, 1)));
		Assert.False(level.TileOpen(new Vector2(4, 1)));
		Assert.False(level.TileOpen(new Vector2(1, 4)));
		Assert.False(level.TileOpen(new Vector2(3, 0)));
		level.SpawnBlock(new Vector2(1, 1));
		Assert.False(level.TileOpen(new Vector2(1, 1)));
		level.KillTileAt(new Vector2(2, 2));
		Assert.False(level.TileOpen(new Vector2(2, 2)));

		// The cell a player is stepping into is taken too.
		Play.Swipe(0, 800, 400, 0, 100);
		// No time passes after the swipe, so the cell counts as taken from the moment the step
		// begins.
		Assert.False(level.TileOpen(new Vector2(3, 1)));
	}

	[Fact]
	public void AShotKicksBackAndFreezesSoASecondShotWaits() {
		Level level = Play.Round("blocks", "off");
		Player p1 = level.player1;
		// Key 1 fires for player 1, which freezes it and kicks it 0.3 below its row-0 height of
		// -3.75, which is 2.5 under the -1.25 of row 1.
		Engine.Key("1");
		Engine.Step();
		Assert.Equal(-3.75f - 0.3f, p1.transform.position.y, 3);
		Assert.True(p1.frozen);
		Assert.Equal(1, Play.Count("sound player_shoot"));
		Engine.Step(0.3f);
		Assert.False(p1.shootInstrutions.activeSelf);

		// A shot fired while still frozen is dropped, not queued, so the count stays at 1 even
		// after the freeze ends.
		Engine.Key("1");
		Engine.Step();
		Assert.Equal(1, Play.Count("sound player_shoot"));
		Engine.Step(0.3f);
		// Once the freeze is over, a tap on player 1's half fires too.
		Play.Tap(0, 800, 400);
		Assert.Equal(2, Play.Count("sound player_shoot"));
	}

	[Fact]
	public void TheBeamBreaksTheFirstBlockThenKillsTheOpponent() {
		Level level = Play.Round("blocks", "off");
		// Player 2 is placed in player 1's column with a block between them at (3,2), so the first
		// beam stops at the block.
		level.player2.MoveToGridPosition(new Vector2(3, 3));
		level.SpawnBlock(new Vector2(3, 2));
		Engine.Key("1");
		Engine.Step();
		Assert.True(GameObject.FindGameObjectsWithTag("Block")[0].GetComponent<Entity>().dead);
		Assert.False(level.player2.dead);
		// The beam is scaled short of the 19.2 length that a miss draws.
		Assert.Equal(5 + 0.3f - 1.91f - 0.5f, GameObject.Find("Beam(Clone)").transform.localScale.y, 3);
		Engine.Step(0.4f);
		Assert.Null(GameObject.Find("Beam(Clone)"));

		// The extra 0.3 seconds lets the freeze end, and the second shot reaches player 2 and ends
		// the round.
		Engine.Step(0.3f);
		Engine.Key("1");
		Engine.Step();
		Assert.True(level.player2.dead);
		Assert.True(level.over);
		// Three seconds on, the end sound plays and the winner is shown at twice its size at the
		// world origin.
		Engine.Step(3);
		Assert.Contains("sound game_end", Play.Output);
		Assert.True(level.player1.transform.localScale == Vector3.one * 2);
		Assert.True(level.player1.transform.position == Vector3.zero);
	}

	[Fact]
	public void AMissDrawsAFullLengthBeam() {
		Play.Round("blocks", "off");
		// Player 2 fires down column 0, which holds nothing, so the beam is drawn at full length.
		Engine.Key("2");
		Engine.Step();
		Assert.Equal(19.2f, GameObject.Find("Beam(Clone)").transform.localScale.y, 3);
	}

	[Fact]
	public void AProjectileBreaksABlockThenKillsTheOpponent() {
		Level level = Play.Round("blocks", "off", "weapon", "projectile");
		level.player2.MoveToGridPosition(new Vector2(3, 3));
		level.SpawnBlock(new Vector2(3, 2));
		Engine.Key("1");
		Engine.Step();
		Assert.NotNull(GameObject.Find("Projectile(Clone)"));
		// Within half a second the projectile reaches the block at (3,2), breaks it and is
		// removed.
		Engine.Step(0.5f);
		Assert.True(GameObject.FindGameObjectsWithTag("Block")[0].GetComponent<Entity>().dead);
		Assert.Contains("sound hit_block", Play.Output);
		Assert.Null(GameObject.Find("Projectile(Clone)"));

		Engine.Step(0.1f);
		Engine.Key("1");
		Engine.Step(0.6f);
		Assert.True(level.player2.dead);
		Assert.True(level.over);
		Assert.Contains("sound hit_player", Play.Output);
	}

	[Fact]
	public void AProjectilePassesItsOwnerAndIsDestroyedOutOfView() {
		Level level = Play.Round("blocks", "off", "weapon", "projectile");
		// Player 2 shoots down a column that player 1's shot will fly back through.
		level.player1.MoveToGridPosition(new Vector2(0, 0));
		level.player2.MoveToGridPosition(new Vector2(0, 3));
		level.player1.SetDirection(new Vector2(0, -1));
		Engine.Key("1");
		// Player 1 fires from row 0 toward -y, straight off the board; a second later the
		// projectile is gone, its Trail object is left and player 1 is alive.
		Engine.Step(1);
		Assert.False(level.player1.dead);
		Assert.Null(GameObject.Find("Projectile(Clone)"));
		Assert.NotNull(GameObject.Find("Trail"));
	}

	[Fact]
	public void OnlyTheFirstEndOfARoundCountsAndATouchRestarts() {
		Level level = Play.Round("blocks", "off");
		level.player2.MoveToGridPosition(new Vector2(3, 3));
		Engine.Key("1");
		Engine.Step();
		// A second End call, for the other side, changes nothing: player 1 stays the enlarged
		// winner and the end sound plays once.
		level.End(2);
		Engine.Step(3);
		Assert.True(level.player1.transform.localScale == Vector3.one * 2);
		Assert.True(level.GetTile(new Vector2(1, 1)).transform.localScale == Vector3.zero);
		Assert.Equal(1, Play.Count("sound game_end"));

		// A tap on the end screen starts the next game, and after 1.5 seconds the level is reset.
		Play.Tap(0, 540, 400);
		Assert.Contains("sound next_game", Play.Output);
		Engine.Step(1.5f);
		Assert.False(level.over);
		Assert.False(level.player2.dead);
		Assert.Equal(new Vector2(3, 0), level.player1.GetGridPosition());
	}

	[Fact]
	public void ATurnTakesTheShortWayRound() {
		Level level = Play.Round("blocks", "off");
		Player p1 = level.player1;
		Play.Swipe(0, 800, 400, 100, 0);
		Engine.Step(0.3f);
		Assert.Equal(270, p1.transform.eulerAngles.z, 3);
		// The turn from 270 degrees back to up passes between 290 and 340 toward 360, the short
		// 90-degree way, instead of going back through 180.
		Play.Swipe(0, 800, 400, 0, 100);
		Engine.Step(-Engine.FrameTime * 2 + 0.075f);
		Assert.InRange(p1.transform.eulerAngles.z, 290, 340);
		Engine.Step(0.2f);
		Assert.Equal(0, p1.transform.up.x, 3);
	}

	[Fact]
	public void APieceBreaksFadesAndRespawns() {
		Level level = Play.Round("blocks", "off");
		level.SpawnBlock(new Vector2(1, 1));
		Entity block = GameObject.FindGameObjectsWithTag("Block")[0].GetComponent<Entity>();
		SpriteRenderer sprite = block.GetComponent<SpriteRenderer>();
		// Hide fades alpha over the given seconds, to about half at 0.25 and to zero once 0.5 has
		// passed; Show sets it back to 1 at once.
		block.Hide(0.5f);
		Engine.Step(0.25f);
		Assert.InRange(sprite.color.a, 0.3f, 0.7f);
		Engine.Step(0.3f);
		Assert.Equal(0, sprite.color.a);
		block.Show();
		Assert.Equal(1, sprite.color.a);

		// Break turns off the collider at once but the sprite only after a short delay, when a
		// BlockBreak effect appears; Respawn undoes all three.
		block.Break();
		Assert.False(block.collider2D.enabled);
		Engine.Step(0.2f);
		Assert.False(sprite.enabled);
		Assert.NotNull(GameObject.Find("BlockBreak(Clone)"));
		block.Respawn();
		Assert.True(sprite.enabled && block.collider2D.enabled && !block.dead);

		// A shown shadow rests at alpha 0.5, and hiding the player fades its shadow as well.
		Renderer shadow = level.player1.shadow.renderer;
		level.player1.HideShadow(0.2f);
		Engine.Step(0.3f);
		Assert.Equal(0, shadow.material.color.a);
		level.player1.ShowShadow();
		Assert.Equal(0.5f, shadow.material.color.a);
		Assert.True(shadow.enabled);
		level.player1.Hide(0.5f);
		Engine.Step(0.6f);
		Assert.Equal(0, shadow.material.color.a);
	}

	[Fact]
	public void TheEndScreenShowsTheWinnersAndLosersTexts() {
		Level level = Play.Round("blocks", "off");
		// Player 1 wins from below, so the bottom win text and the top lose text show at y -8 and
		// 8.
		level.player2.MoveToGridPosition(new Vector2(3, 3));
		Engine.Key("1");
		Engine.Step(3);
		Assert.True(level.botWinText.gameObject.activeSelf && level.topLoseText.gameObject.activeSelf);
		Assert.Equal(-8, level.botWinText.transform.position.y, 3);
		Assert.Equal(8, level.topLoseText.transform.position.y, 3);
		Assert.False(level.botDrawText.gameObject.activeSelf);

		Play.Tap(0, 540, 400);
		Engine.Step(1.5f);
		Assert.False(level.botWinText.gameObject.activeSelf);
		// Next round, player 1 stands in column 0 under player 2, whose shot wins for the top; the
		// bottom win text is then placed at y -16.
		level.player1.MoveToGridPosition(new Vector2(0, 0));
		Engine.Key("2");
		Engine.Step(3);
		Assert.True(level.botLoseText.gameObject.activeSelf && level.topWinText.gameObject.activeSelf);
		Assert.Equal(-16, level.botWinText.transform.position.y, 3);
	}
}
