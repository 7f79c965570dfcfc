using UnityEngine;

public class Spin : MonoBehaviour {
	public float speed;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Rotates in place around Z; speed is in degrees per second.
		transform.RotateAround(transform.position, Vector3.forward, speed * Time.deltaTime);
	}
}
