/*
 * Shows each player's score as rows of block objects. Each frame it rebuilds a player's blocks
 * only when their count differs from the score, or the origin or spacing changed since the last
 * layout. Blocks are created or destroyed at the end of the list, then laid out in rows of
 * blocksPerRow centered on that player's origin.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreIndicator : MonoBehaviour {
	public GameObject scoreBlock1;
	public GameObject scoreBlock2;
	public float blockSpacing;
	private float blockSpacingSet = 0F;
	public int blocksPerRow;

	public Vector3 p1Origin = new Vector3(0F, 0F, 0F);
	private Vector3 p1OriginSet;
	public Vector3 p2Origin = new Vector3(0F, 0F, 0F);
	private Vector3 p2OriginSet;

	public int player1Score = 0;
	public int player2Score = 0;

	private List<GameObject> p1ScoreBlocks = new List<GameObject>();
	private List<GameObject> p2ScoreBlocks = new List<GameObject>();

	private Sprite p1ScoreSprite;
	private Sprite p2ScoreSprite;

	void Update () {
		for (int player = 0; player < 2; player++) {
			List<GameObject> scoreBlocks;
			int score;
			Vector3 origin;
			Vector3 originSet;
			Sprite blockSprite;

			if (player == 0) {
				scoreBlocks = p1ScoreBlocks;
				score = player1Score;
				origin = p1Origin;
				originSet = p1OriginSet;
				blockSprite = p1ScoreSprite;
			}
			else {
				scoreBlocks = p2ScoreBlocks;
				score = player2Score;
				origin = p2Origin;
				originSet = p2OriginSet;
				blockSprite = p2ScoreSprite;
			}

			// Is the score changed?
			if (scoreBlocks.Count != score || origin != originSet || blockSpacing != blockSpacingSet) {

				// Add new blocks
				while (scoreBlocks.Count < score) {
					scoreBlocks.Add(Instantiate(player == 0 ? scoreBlock1 : scoreBlock2) as GameObject);
					// Only newly created blocks get the sprite, so SetSprites affects blocks made
					// after it is called.
					scoreBlocks[scoreBlocks.Count-1].GetComponent<SpriteRenderer>().sprite = blockSprite;
				}

				// Remove old blocks
				while (scoreBlocks.Count > score) {
					Destroy(scoreBlocks[scoreBlocks.Count-1]);
					scoreBlocks.RemoveAt(scoreBlocks.Count-1);
				}

				// Reposition blocks
				Vector3 rows = origin - Vector3.right * blockSpacing * (Mathf.Min(scoreBlocks.Count, blocksPerRow) - 1) * 0.5F;
				for (int i = 0; i < scoreBlocks.Count; i++) {
					scoreBlocks[i].transform.position = rows;

					if ((i+1) % blocksPerRow == 0) {
						int r = (i+1) / blocksPerRow;
						rows = origin - Vector3.right * blockSpacing * (Mathf.Min(scoreBlocks.Count-(i+1), blocksPerRow) - 1) * 0.5F;
						rows += origin.normalized * blockSpacing * r;
					}
					else 
						rows += Vector3.right * blockSpacing;
				}

			}
			if (player == 0) {
				p1OriginSet = p1Origin;
			}
			if (player == 1) {
				p2OriginSet = p2Origin;
			}
		}
		blockSpacingSet = blockSpacing;

	}

	public void SetSprites(Sprite p1Sprite, Sprite p2Sprite) {
		p1ScoreSprite = p1Sprite;
		p2ScoreSprite = p2Sprite;
	}
}
