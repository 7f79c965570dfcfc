/*
 * Draws a drop shadow for a 2D polygon collider as a mesh on this object. Start sets the shadow
 * offset from shadowLength and shadowAngle, adds the renderer and filter, and builds the mesh.
 * Update rebuilds it only when the collider's rotation changes. SetMesh pushes the rotated outline
 * along the offset and triangulates the result.
 */
using UnityEngine;
using System.Collections.Generic;

public class SquareShadow : MonoBehaviour {
	public PolygonCollider2D shapeCollider;
	public Material shadowMaterial;
	public float shadowAngle;
	public float shadowLength;

	private Mesh shadowMesh;
	private Vector2 shadowVector;
	private Quaternion lastRotation;

	// Use this for initialization
	void Start () {
		if (shapeCollider == null) {
			shapeCollider = GetComponent<PolygonCollider2D>();

			if (shapeCollider == null) {
				Debug.LogWarning("No PolygonCollider2D found.");
				enabled = false;
				return;
			}
		}

		// Points straight down, then rotates counterclockwise by shadowAngle degrees; length 2 and
		// angle 90 give (2, 0).
		shadowVector = shadowLength * -Vector2.up;
		shadowVector = Utils.RotateVector2(shadowVector, shadowAngle);

		shadowMesh = new Mesh();
		MeshRenderer shadowRenderer = gameObject.AddComponent (typeof(MeshRenderer)) as MeshRenderer;
		MeshFilter filter = gameObject.AddComponent (typeof(MeshFilter)) as MeshFilter;
		filter.mesh = shadowMesh;
		shadowRenderer.material = shadowMaterial;
		
		SetMesh();
		lastRotation = shapeCollider.transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {
		if (shapeCollider.transform.rotation != lastRotation) {
			SetMesh();
			lastRotation = shapeCollider.transform.rotation;
		}
	}

	void SetMesh() {
		List<Vector2> shadowPoints = new List<Vector2> ();
		Quaternion shapeRotation = shapeCollider.transform.rotation;

		for (int i = 0; i < shapeCollider.points.Length; i++) {
			Vector2 p = shapeRotation * shapeCollider.points [i];
			Vector2 n = shapeRotation * shapeCollider.points [(i + 1) % shapeCollider.points.Length];
			Vector2 l = shapeRotation * shapeCollider.points [(i + shapeCollider.points.Length - 1) % shapeCollider.points.Length];
		
			Vector2 lastDir = l - p;
			Vector2 nextDir = n - p;
		
			float lastDot = Vector2.Dot(shadowVector, lastDir);
			float nextDot = Vector2.Dot(shadowVector, nextDir);
		
			// A negative dot product means that neighbor lies against the shadow direction. If
			// both neighbors do, the corner moves out whole. If one does, the corner is on the
			// silhouette, so both its original and moved copies are kept in outline order. If
			// neither does, the corner stays put.
			if (lastDot < 0 && nextDot < 0) {
				shadowPoints.Add (p + shadowVector);
			}
			else if (nextDot < 0) {
				shadowPoints.Add (p + shadowVector);
				shadowPoints.Add (p);
			}
			else if (lastDot < 0) {
				shadowPoints.Add (p);
				shadowPoints.Add (p + shadowVector);
			}
			else {
				shadowPoints.Add (p);
			}
		}

		Vector2[] points = shadowPoints.ToArray ();
		Triangulator t = new Triangulator (points);
		int[] polys = t.Triangulate ();
		Vector3[] vectors = new Vector3[points.Length];
		Vector2[] uvs = new Vector2[points.Length];
		for (int i = 0; i < vectors.Length; i++) {
			vectors [i] = new Vector3 (points [i].x, points [i].y, 0);
			// UVs reuse the outline coordinates, so texture units match polygon units.
			uvs [i] = new Vector2 (points [i].x, points [i].y);
		}

		shadowMesh.vertices = vectors;
		shadowMesh.triangles = polys;
		shadowMesh.uv = uvs;
		shadowMesh.RecalculateNormals ();
		shadowMesh.RecalculateBounds ();
	}
}
