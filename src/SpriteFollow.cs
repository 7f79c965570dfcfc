using UnityEngine;

public class SpriteFollow : MonoBehaviour {
	public Transform target;
	private Vector3 offset;

	// Use this for initialization
	void Start () {
		// The offset is fixed at Start; any later change to this object's own position is
		// overwritten every frame.
		offset = transform.position - target.position;
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = target.position + offset;
	}
}
