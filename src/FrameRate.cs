/*
 * Logs average frames per second every logFrameRate seconds: 120 frames over 2 s logs 60.
 */
using UnityEngine;

public class FrameRate : MonoBehaviour {

	public float logFrameRate;
	private float frameTimer = 0;
	private int frames = 0;

	void Update() {
		frameTimer += Time.deltaTime;
		frames++;
		if( frameTimer >= logFrameRate ) {
			Debug.Log( "FRAMERATE " + 1/(frameTimer/frames) );
			frameTimer = 0;
			frames = 0;
		}
	}

}
