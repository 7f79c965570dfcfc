/*
 * Cycles a sprite's color through the stops, fading to the next stop over speed seconds, starting
 * from a random stop.
 */
using UnityEngine;

public class SpriteHueShift : MonoBehaviour {
	public Color[] stops;

	public float speed;
	private float timer = 0;
	private int color;
	private SpriteRenderer ren;

	// Use this for initialization
	void Start () {
		ren = GetComponent<SpriteRenderer>();
		// Random.value can return 1, which floors to stops.Length; the modulo wraps that back to
		// 0.
		color = Mathf.FloorToInt(Random.value * stops.Length) % stops.Length;
		ren.color = stops[color];
		timer = 0F;
	}
	
	// Update is called once per frame
	void Update () {
		timer = Mathf.Min(timer + Time.deltaTime, speed);
		ren.color = Color.Lerp(stops[color], stops[(color+1) % stops.Length], timer / speed);

		if (timer >= speed) {
			color = (color + 1) % stops.Length;
			timer = 0F;
		}
	}
}
