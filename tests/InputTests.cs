/*
 * Feeds touches, keys and console commands to a running round. It checks how a gesture becomes a
 * move or a shot, which finger steers which player, and that escape requests quit.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class InputTests {

	[Fact]
	public void ASwipeMovesATapShootsAndEscapeQuits() {
		Level level = Play.Round("blocks", "off");
		// A 100-pixel upward swipe at y 400 moves player 1 to (3, 1) once 0.3 s have passed.
		Play.Swipe(0, 800, 400, 0, 100);
		Engine.Step(0.3f);
		Assert.Equal(new Vector2(3, 1), level.player1.GetGridPosition());
		Play.Tap(0, 800, 400);
		Assert.Equal(1, Play.Count("sound player_shoot"));

		Program.Play(new StringReader("key escape\nshow\n"));
		Assert.True(Engine.QuitRequested);
		Assert.Contains("quit", Play.Output);
		Assert.DoesNotContain("playing", Play.Output);
	}

	[Fact]
	public void ATouchHeldPastTapTimeIsAMoveTowardItsDelta() {
		Level level = Play.Round("blocks", "off");
		Engine.Touch(0, TouchPhase.Began, 800, 400);
		// The finger is held for 0.6 s, past the tap time, so the release counts as a move and not
		// as a shot.
		Engine.Step(0.6f);
		Engine.Touch(0, TouchPhase.Ended, 800, 400);
		Engine.Step();
		Assert.Equal(0, Play.Count("sound player_shoot"));
		// A zero delta points right.
		Assert.Equal(new Vector2(1, 0), level.player1.direction);
	}

	[Fact]
	public void EachPlayerHoldsOneFingerAndTheMiddleLineBelongsToNoOne() {
		Level level = Play.Round("blocks", "off");
		Engine.Touch(0, TouchPhase.Began, 800, 400);
		Engine.Touch(1, TouchPhase.Began, 800, 300);
		Engine.Touch(2, TouchPhase.Began, 800, 960);
		Engine.Step();
		// Finger 1 began in player 1's half after finger 0 did, and finger 2 began on the middle
		// line at y 960. The asserted directions show that neither of their moves turned a player.
		Engine.Touch(1, TouchPhase.Moved, 900, 300);
		Engine.Touch(2, TouchPhase.Moved, 800, 1100);
		Engine.Step(0.3f);
		Assert.Equal(new Vector2(0, 1), level.player1.direction);
		Assert.Equal(new Vector2(0, -1), level.player2.direction);
	}

	[Fact]
	public void AQuickFlickMovesWhileATouchWithinThreeMillimetresShoots() {
		Level level = Play.Round("blocks", "off");
		Engine.Touch(0, TouchPhase.Began, 800, 400);
		Engine.Step();
		// At the default dpi these 30 pixels exceed three millimetres, so the quick release is a
		// move. The later 5-pixel tap stays within that distance and shoots.
		Engine.Touch(0, TouchPhase.Ended, 800, 430);
		Engine.Step(0.3f);
		Assert.Equal(new Vector2(3, 1), level.player1.GetGridPosition());
		Play.Tap(0, 805, 405);
		Assert.Equal(1, Play.Count("sound player_shoot"));

		// At 400 dpi three millimetres are 47 pixels, so the same flick is a tap.
		Screen.dpi = 400;
		Engine.Step(0.6f);
		Engine.Touch(0, TouchPhase.Began, 800, 400);
		Engine.Step();
		Engine.Touch(0, TouchPhase.Ended, 800, 430);
		Engine.Step();
		Assert.Equal(2, Play.Count("sound player_shoot"));
	}
}
