/*
 * Covers the title screens: the separate splash scene, the splash phase inside the main level with
 * its credits link, and a scripted round run through Program.Main.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SplashTests {

	/// <summary>
	/// Starts from a fresh state, loads the splash scene and runs one frame so that its intro
	/// animation has begun.
	/// </summary>
	static void Splash() {
		Play.Fresh();
		Engine.LoadScene("splash");
		Engine.Step();
	}

	[Fact]
	public void AClickInTheBottomThirdLoadsMainASecondLater() {
		Splash();
		Assert.Contains("animator Title DropDown", Play.Output);
		// A click at y 960 lies outside the bottom third and starts nothing.
		Engine.Click(540, 960);
		Engine.Step(1.2f);
		Assert.Null(GameObject.Find("Level"));

		Engine.Click(540, 100);
		// The title's exit animation plays first, and the level takes the splash's place only
		// after about a second, with the background kept.
		Engine.Step(0.9f);
		Assert.Contains("animator Title Exit", Play.Output);
		Assert.Null(GameObject.Find("Level"));
		Engine.Step(0.2f);
		Assert.NotNull(GameObject.Find("Level"));
		Assert.Null(GameObject.Find("Splash"));
		Assert.NotNull(GameObject.Find("Background"));
	}

	[Fact]
	public void AClickWithTheAboutPaneOpenClosesIt() {
		Splash();
		GameObject.Find("Splash").SendMessage("OpenAboutPane");
		Assert.Contains("animator About Open True", Play.Output);
		// While the about pane is open, a click closes it instead of starting the game.
		Engine.Click(540, 1800);
		Engine.Step(1.2f);
		Assert.Contains("animator About Open False", Play.Output);
		Assert.Null(GameObject.Find("Level"));

		GameObject.Find("About").SendMessage("Open");
		Assert.Equal(2, Play.Count("animator About Open True"));
	}

	[Fact]
	public void AReleasedTouchLeavesTheLevelsSplashAndStartsTheRound() {
		Level level = Play.Main();
		Assert.True(level.inSplash);
		// Releasing the tap starts the exit animation, and the round starts half a second later.
		Play.Tap(0, 540, 1500);
		Assert.Contains("animator TitleTop Exit", Play.Output);
		Assert.False(level.started);
		Engine.Step(0.5f);
		Assert.True(level.started);
		Assert.False(level.inSplash);
	}

	[Fact]
	public void APressOnTheCreditsLinkOpensItAndKeepsTheSplash() {
		Level level = Play.Main();
		Play.Tap(0, 540, 160);
		Assert.Contains("open https://example.org/credits", Play.Output);
		Engine.Step(1);
		Assert.True(level.inSplash);
		Assert.False(level.started);

		// A press that leaves the link before its release opens nothing and leaves the splash.
		Play.Swipe(0, 540, 160, 0, 400);
		Assert.Equal(1, Play.Count("open https://example.org/credits"));
		Engine.Step(0.5f);
		Assert.True(level.started);
	}

	[Fact]
	public void TheExampleScriptPlaysARoundToAWinner() {
		Play.Fresh();
		// round.txt is read from the test output folder, and the trimmed output must end by naming
		// player 1 as the winner.
		Program.Main(new[] { Path.Combine(System.AppContext.BaseDirectory, "round.txt") });
		Assert.Contains("sound player_bump", Play.Output);
		Assert.EndsWith("over: player 1 wins", Play.Output.TrimEnd());
	}
}
