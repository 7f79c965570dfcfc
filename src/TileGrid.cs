/*
 * Fills a grid of tile objects under this transform, sized and spaced by the Level singleton, and
 * runs in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TileGrid : MonoBehaviour {
	public GameObject tileObject;
	public Vector3 center;

	public float enterTime;
	public float enterDist;

	// Use this for initialization
	void Start () {
		UpdateTiles();
	}
	

	public void UpdateTiles() {
		var gridSize = Singleton<Level>.Instance.gridDimensions;
		var tileTotal = (int) gridSize.x * (int) gridSize.y;

		GameObject[] tileObjects = GameObject.FindGameObjectsWithTag("GridTile");

		// Rebuilds only when the number of GridTile-tagged objects in the scene differs from the
		// grid's total and a prefab is set.
		if (tileObjects.Length != tileTotal && tileObject != null) {
			foreach (GameObject o in tileObjects) {
				DestroyImmediate(o);
			}

			// Centers the grid: with 3 by 2 tiles and spacing 1, the first tile sits at center
			// offset by -1 in x and -0.5 in y. Tiles then fill along x and move up one row after
			// each gridSize.x tiles.
			Vector3 startPos = center - (Vector3)(gridSize - Vector2.one) * 0.5F * Singleton<Level>.Instance.gridSize;
			Vector3 pos = startPos;

			for (int i = 0; i < tileTotal; i++) {
				var tile = Instantiate(tileObject, pos, Quaternion.identity) as GameObject;
				tile.tag = "GridTile";
				tile.transform.parent = transform;
				tile.transform.localScale = Vector3.zero;

				pos.x = ((i+1) % gridSize.x == 0) ? startPos.x : pos.x + Singleton<Level>.Instance.gridSize;
				pos.y = ((i+1) % gridSize.x == 0) ? pos.y + Singleton<Level>.Instance.gridSize : pos.y;

			}

		}
	}
}
