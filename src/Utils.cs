/*
 * Helpers for 2D vectors: a signed angle in degrees that is negative when the turn is clockwise,
 * and a counterclockwise rotation by a given number of degrees.
 */
using UnityEngine;

public static class Utils {
	public static float SignAngle(Vector2 from, Vector2 to) {
		float a = Vector2.Angle(from, to);

		if (Vector3.Cross(from, to).z < 0) {
			a *= -1;
		}

		return a;
	}

	public static Vector2 RotateVector2(Vector2 vector, float angle) {
		Vector2 outputVector = new Vector2();

		angle *= Mathf.Deg2Rad;

		float cos = Mathf.Cos(angle);
		float sin = Mathf.Sin (angle);
		outputVector.x = vector.x * cos - vector.y * sin;
		outputVector.y = vector.x * sin + vector.y * cos;

		return outputVector;
	}
}
