/*
 * Checks helpers that need no running round: the Interpolation easing class, the Triangulator and
 * the angle functions in Utils, each against values worked out by hand.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests {

	[Fact]
	public void InterpolationShapesTimeAndClampsOutsideItsSpan() {
		// The arguments act as start, end, duration and delay: at time 1.5, (1.5 - 1) / 2 = 0.25
		// of the way gives 10 + 2.5 = 12.5, and times past 3 clamp to 20.
		Interpolation linear = new Interpolation(10, 20, 2, 1);
		Assert.Equal(10, linear.Value(0));
		Assert.Equal(0, linear.Position(0));
		Assert.Equal(12.5f, linear.Value(1.5f));
		Assert.Equal(20, linear.Value(5));
		Assert.Equal(1, linear.Position(5));

		// At half time the sine warps give sin 45° = 0.7071 for the slow end and 1 - cos 45° =
		// 0.2929 for the slow start.
		Assert.Equal(0.5f, new Interpolation(0, 1, 1, 0, Interpolation.SineSlowStartEnd).Value(0.5f), 4);
		Assert.Equal(0.7071f, new Interpolation(0, 1, 1, 0, Interpolation.SineSlowEnd).Value(0.5f), 4);
		Assert.Equal(0.2929f, new Interpolation(0, 1, 1, 0, Interpolation.SineSlowStart).Value(0.5f), 4);
		Assert.Equal(0, new Interpolation(0, 1, 1, 0, Interpolation.SinePulse).Value(1), 4);
		Assert.Equal(1, new Interpolation(0, 1, 1, 0, Interpolation.CosPulse).Value(0.5f), 4);
		Assert.Equal(1, Interpolation.BounceEnd(1), 4);
		// BounceEnd goes past 1 before it settles on exactly 1.
		Assert.True(Interpolation.BounceEnd(0.83f) > 1.04f);
		Assert.Equal(0, Interpolation.BounceStart(0), 4);
	}

	[Fact]
	public void ACurveOverridesTheTimeWarp() {
		AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1.2f), new Keyframe(1, 1));
		// The curve's value takes the place of the warped time, so 1.2 at time 0.5 turns the 0 to
		// 10 span into 12.
		Interpolation shaped = new Interpolation(0, 10, 1, 0, Interpolation.IdentityTimewarp, curve);
		Assert.Equal(12, shaped.Value(0.5f), 4);
		Assert.Equal(6, shaped.Value(0.25f), 4);
	}

	static readonly Vector2[] Notched = {
		new Vector2(0, 0), new Vector2(0, 50), new Vector2(50, 50), new Vector2(50, 100),
		new Vector2(0, 100), new Vector2(0, 150), new Vector2(150, 150), new Vector2(150, 100),
		new Vector2(100, 100), new Vector2(100, 50), new Vector2(150, 50), new Vector2(150, 0),
	};

	/// <summary>
	/// Adds up signed triangle areas from the cross product; a negative total means the triangles
	/// wind clockwise.
	/// </summary>
	static float Area(Vector2[] points, int[] triangles) {
		float area = 0;
		for (int i = 0; i < triangles.Length; i += 3) {
			Vector2 a = points[triangles[i]], b = points[triangles[i + 1]], c = points[triangles[i + 2]];
			area += ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2;
		}
		return area;
	}

	[Fact]
	public void TriangulatorCutsTheNotchedPolygonInEitherWinding() {
		// A 150 by 150 square less two 50 by 50 notches leaves 22500 - 5000 = 17500, and 12
		// corners give 10 triangles, so 30 indices.
		foreach (Vector2[] points in new[] { Notched, Notched.Reverse().ToArray() }) {
			int[] triangles = new Triangulator(points).Triangulate();
			Assert.Equal(3 * (points.Length - 2), triangles.Length);
			// Clockwise triangles that cover the polygon's 17500 square units, notches left out.
			Assert.Equal(-17500, Area(points, triangles));
		}
		Assert.Empty(new Triangulator(new[] { Vector2.zero, Vector2.one }).Triangulate());
	}

	[Fact]
	public void SignAngleIsNegativeClockwiseAndRotateVector2TurnsCounterClockwise() {
		// A positive result means a counter-clockwise turn from the first vector to the second.
		Assert.Equal(90, Utils.SignAngle(Vector2.up, -Vector2.right), 3);
		Assert.Equal(-90, Utils.SignAngle(Vector2.up, Vector2.right), 3);
		Assert.Equal(180, Mathf.Abs(Utils.SignAngle(Vector2.up, -Vector2.up)), 3);
		Vector2 turned = Utils.RotateVector2(new Vector2(1, 0), 90);
		Assert.Equal(0, turned.x, 4);
		Assert.Equal(1, turned.y, 4);
		Assert.True(Utils.RotateVector2(new Vector2(0, -2), 90) == new Vector2(2, 0));
	}
}
