/*
 * Builds scenes through Play and the engine and checks visual pieces. These are the player's
 * shadow mesh, a hint that follows and fades, the block-break effect, the framerate log, the
 * splash hue and spin, the polygon tester's mesh and the score block layout.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PiecesTests {

	[Fact]
	public void TheShadowMeshFollowsTheColliderAndIsRebuiltWhenItTurns() {
		Level level = Play.Round("blocks", "off");
		Mesh mesh = level.player1.shadow.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;
		// The square's two corners facing the shadow are doubled, one of each pair moved along it.
		Assert.Equal(6, vertices.Length);
		Assert.Equal(12, mesh.triangles.Length);
		// Twelve indices make four triangles. The expected moved corner is (0.5, -0.5) plus the
		// 0.3 shadow offset turned by 45 degrees.
		Vector3 shifted = new Vector3(0.5f, -0.5f, 0) + (Vector3)Utils.RotateVector2(new Vector2(0, -0.3f), 45);
		Assert.Contains(vertices, v => (v - shifted).magnitude < 1e-4f);
		Engine.Step(0.2f);
		// The same array after a still frame shows the mesh is kept. The swipe that turns the
		// player replaces it.
		Assert.Same(vertices, mesh.vertices);

		Play.Swipe(0, 800, 400, 100, 0);
		Assert.NotSame(vertices, mesh.vertices);
	}

	[Fact]
	public void MainScenePiecesFollowFadeLogAndExpire() {
		Level level = Play.Round("blocks", "off");
		GameObject hint = level.player1.shootInstrutions;
		Vector3 offset = hint.transform.position - level.player1.transform.position;
		Play.Swipe(0, 800, 400, 0, 100);
		Engine.Step(0.3f);
		Assert.True(hint.transform.position - level.player1.transform.position == offset);

		hint.SendMessage("FadeOut", 0.5f);
		Engine.Step(0.25f);
		// Halfway through a 0.5 s fade the alpha is near 0.5. Once the fade ends, the hint is
		// deactivated.
		Assert.InRange(hint.GetComponent<SpriteRenderer>().color.a, 0.4f, 0.6f);
		Assert.True(hint.activeSelf);
		Engine.Step(0.3f);
		Assert.False(hint.activeSelf);

		level.SpawnBlock(new Vector2(1, 1));
		GameObject.FindGameObjectsWithTag("Block")[0].GetComponent<Entity>().Break();
		Engine.Step(0.2f);
		Assert.NotNull(GameObject.Find("BlockBreak(Clone)"));
		Engine.Step(1);
		Assert.Null(GameObject.Find("BlockBreak(Clone)"));

		Engine.Step(8);
		Assert.Matches("FRAMERATE (59\\.9|60)", Play.Output);
	}

	static float Distance(Color a, Color b) {
		return Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b);
	}

	[Fact]
	public void TheSplashBackgroundShiftsHueAndSpins() {
		Play.Fresh();
		Engine.LoadScene("splash");
		GameObject background = GameObject.Find("Background");
		SpriteHueShift hue = background.GetComponent<SpriteHueShift>();
		SpriteRenderer sprite = background.GetComponent<SpriteRenderer>();
		Engine.Step();
		// Picks the stop nearest the first frame's color. Two seconds later the color is halfway
		// to the next stop, and after four it has arrived, so one blend lasts four seconds.
		int first = Enumerable.Range(0, 3).OrderBy(i => Distance(hue.stops[i], sprite.color)).First();
		Color next = hue.stops[(first + 1) % 3];
		Engine.Step(2);
		Assert.True(Distance(Color.Lerp(hue.stops[first], next, 0.5f), sprite.color) < 0.02f);
		Engine.Step(2);
		Assert.True(Distance(next, sprite.color) < 0.02f);
		// Precision 0 rounds both values, so the spin must be within half a degree of 40.
		Assert.Equal(40, background.transform.eulerAngles.z, 0);
	}

	[Fact]
	public void PolygonTesterMeshesTheNotchedPolygon() {
		Play.Fresh();
		Engine.AddScene("tester", () => new GameObject("Tester").AddComponent<PolygonTester>());
		Engine.LoadScene("tester");
		Engine.Step();
		Mesh mesh = GameObject.Find("Tester").GetComponent<MeshFilter>().mesh;
		Assert.Equal(12, mesh.vertices.Length);
		// Twelve vertices and 30 indices: a 12-cornered polygon cut into 10 triangles.
		Assert.Equal(30, mesh.triangles.Length);
		Assert.NotNull(GameObject.Find("Tester").GetComponent<MeshRenderer>());
	}

	[Fact]
	public void ScoreBlocksStandInRowsAndAreLaidAgainOnAChange() {
		Play.Fresh();
		ScoreIndicator score = null;
		Engine.AddScene("score", () => {
			GameObject block = Engine.Prefab("ScoreBlock");
			block.tag = "Score";
			block.AddComponent<SpriteRenderer>();
			score = new GameObject("Score").AddComponent<ScoreIndicator>();
			score.scoreBlock1 = block;
			score.scoreBlock2 = block;
			score.blockSpacing = 1;
			score.blocksPerRow = 3;
			score.p1Origin = new Vector3(0, -5, 0);
			score.p2Origin = new Vector3(0, 5, 0);
		});
		Engine.LoadScene("score");
		score.player1Score = 4;
		Engine.Step();
		Vector3[] blocks = GameObject.FindGameObjectsWithTag("Score").Select(b => b.transform.position).ToArray();
		// With three per row, spacing 1 and player 1's origin, the first row sits at x -1, 0, 1 on
		// y -5 and the fourth block one row lower at (0, -6). The tagged prefab itself is not
		// found.
		Assert.Equal(new[] { new Vector3(-1, -5, 0), new Vector3(0, -5, 0), new Vector3(1, -5, 0), new Vector3(0, -6, 0) }, blocks);

		score.player1Score = 2;
		score.player2Score = 1;
		score.blockSpacing = 2;
		Engine.Step();
		blocks = GameObject.FindGameObjectsWithTag("Score").Select(b => b.transform.position).ToArray();
		// After the change the old blocks are gone. Two blocks at spacing 2 sit at x -1 and 1, and
		// player 2's single block sits at its origin.
		Assert.Equal(new[] { new Vector3(-1, -5, 0), new Vector3(1, -5, 0), new Vector3(0, 5, 0) }, blocks);
	}
}
