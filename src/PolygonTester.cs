/*
 * Builds a mesh with Triangulator from a fixed 12-point concave outline: a 150 by 150 square with
 * a 50 by 50 notch cut into its left and right sides.
 */
using UnityEngine;

public class PolygonTester : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Vector2[] points = new Vector2[] {
			new Vector2(0,0),
			new Vector2(0,50),
			new Vector2(50,50),
			new Vector2(50,100),
			new Vector2(0,100),
			new Vector2(0,150),
			new Vector2(150,150),
			new Vector2(150,100),
			new Vector2(100,100),
			new Vector2(100,50),
			new Vector2(150,50),
			new Vector2(150, 0),
		};
		Triangulator t = new Triangulator(points);
		int[] polys = t.Triangulate();
		Vector3[] vectors = new Vector3[points.Length];
		for (int i = 0; i < vectors.Length; i++) {
			vectors[i] = new Vector3(points[i].x, points[i].y, 0);
		}
		
		Mesh mesh = new Mesh();
		// Triangle indices refer to the input point order, so the vertices are the same points in
		// the same order with z set to 0.
		mesh.vertices = vectors;
		mesh.triangles = polys;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		
		gameObject.AddComponent (typeof(MeshRenderer));
		MeshFilter filter = gameObject.AddComponent (typeof(MeshFilter)) as MeshFilter;
		filter.mesh = mesh;
	}
}
