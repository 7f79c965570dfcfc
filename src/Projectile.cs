/*
 * Moves a projectile in a straight line each frame and removes it once it goes off-screen, hits a
 * living Block, or hits a living Player other than its owner. Before removal it stops and
 * unparents its child particle system, so the trail can finish instead of vanishing.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
	
	public float speed;
	public Vector3 direction;
	/// <summary>
	/// This is the shooter's playerNum: that player's collider is ignored, and a kill ends the
	/// level in their name.
	/// </summary>
	public int owner;
	
	ParticleSystem particles;
	
	void Start() {
		particles = this.GetComponentInChildren<ParticleSystem>();
	}
	
	void Update() {	
		// Normalising makes speed alone set units per second.
		transform.position += direction.normalized * speed * Time.deltaTime;
		if (renderer && !renderer.isVisible) {
			if (particles) {
				particles.Stop();
				particles.transform.parent = null;
			}
			Destroy(this.gameObject);
		}
	}
	
	void OnTriggerEnter2D(Collider2D other) {
		Entity entity = null;
		if (other.transform) {
			entity = other.transform.GetComponent<Entity>();
		}
		if (entity != null && !entity.dead) {	
			if (other.tag == "Block" || other.tag == "Player") {
				if (other.tag == "Block") {
					entity.Hit();
					if (particles) {
						particles.Stop();
						particles.transform.parent = null;
					}
					Destroy(this.gameObject);
					AudioController.Instance.Play("hit_block");
				}
				// Touching the owner does nothing, so the projectile passes through its own
				// shooter.
				if (other.tag == "Player" && other.GetComponent<Player>().playerNum != owner) {
					entity.Hit();
					if (entity.dead) {
						Level.Instance.End(owner);
					}
					if (particles) {
						particles.Stop();
						particles.transform.parent = null;
					}
					Destroy(this.gameObject);
					AudioController.Instance.Play("hit_player");
				}
			}
		}
	}
}
