/*
 * Fires an instant hit-scan beam from a point ahead of the weapon along the player's aim, damages
 * the first living Block or Player it strikes, and shows a fading sprite stretched to the hit
 * point. Shoot starts one coroutine per shot, so several beams can be on screen at once. Each
 * coroutine builds its beam and particle objects, fades the beam over beamTime, then destroys the
 * beam.
 */
using UnityEngine;
using System.Collections;

public class BeamWeapon : Weapon {

	public GameObject beamObject;
	public GameObject beamParticleObject;
	public float beamTime;
	public float beamOffset = 1.91f;
	
	public override void Shoot() {
		// The aim direction is copied at fire time, so turning afterwards does not move a beam
		// already fired.
		StartCoroutine(BeamCor(player.direction));
	}
	
	IEnumerator BeamCor(Vector3 beamDirection) {
		GameObject beam = Instantiate(beamObject) as GameObject;
		Vector3 origin = transform.position + beamDirection * beamOffset;
		RaycastHit2D hitInfo = Physics2D.Raycast(origin, beamDirection);
		Entity hitEntity = null;

		if (hitInfo.transform) {
			hitEntity = hitInfo.transform.GetComponent<Entity>();
		}
		// A missed ray, or a hit on anything else, takes the else branch and draws a full-length
		// beam.
		if (hitEntity != null && !hitEntity.dead && (hitInfo.transform.tag == "Block" || hitInfo.transform.tag == "Player")) {
			hitEntity.Hit();
			// Checking dead after Hit ends the level only on a killing shot and credits the
			// shooter.
			if (hitInfo.transform.tag == "Player" && hitEntity.dead) {
				Level.Instance.End(player.playerNum);
			}
			float distance = Vector2.Distance(origin, hitInfo.point);
			// The y scale works out to the hit distance, so a hit 4 units away gives scale (1, 4,
			// 1), centred 2 units from the origin.
			Vector3 scale = Vector3.one + Vector3.up * (distance - 1);
			beam.transform.rotation = Quaternion.FromToRotation(Vector3.up, beamDirection);
			beam.transform.localScale = scale;
			beam.transform.position = origin + (beamDirection * distance / 2);
		} else {
			// The length depends on screen pixels, so a 600-pixel-high screen gives a beam 6 units
			// long.
			float length = Screen.height*0.01f;
			beam.transform.localScale = new Vector3(1, length, 1);
			beam.transform.rotation = Quaternion.FromToRotation(Vector3.up, beamDirection);
			beam.transform.position = origin + (beamDirection * length / 2);
		}
		
		GameObject po = Instantiate(beamParticleObject, beam.transform.position, beam.transform.rotation) as GameObject;
		po.transform.localScale = beam.transform.localScale;
		foreach (ParticleSystem ps in po.GetComponentsInChildren<ParticleSystem>()) {
			// Emission grows with beam length, which keeps particle density along the beam about
			// the same.
			ps.emissionRate *= beam.transform.localScale.y;
		}
		
		float timer = 0f;
		while (timer < beamTime) {
			SpriteRenderer ren = beam.GetComponent<SpriteRenderer>();			
			Color newColor = ren.color;
			// Taking deltaTime/beamTime off each frame fades a fully opaque beam to zero at about
			// beamTime.
			newColor.a = Mathf.Clamp(ren.color.a - Time.deltaTime/beamTime, 0, 1);
			ren.color = newColor;
			yield return (null);
			timer += Time.deltaTime;
		}
		Destroy(beam);
	}
}
