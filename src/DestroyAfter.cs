/*
 * Destroys its own GameObject time seconds after the component starts.
 */
using UnityEngine;

public class DestroyAfter : MonoBehaviour {
	
	public float time;

	void Start() {
		Destroy(gameObject, time);
	}
}
