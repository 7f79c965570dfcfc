/*
 * Spawns a projectile shifted along the weapon's local up by projectileOffset and 0.5 along z,
 * then hands it the speed, the normalised aim and the shooter's number.
 */
using UnityEngine;

public class ProjectileWeapon : Weapon {

	public GameObject projectileObject;
	public float projectileSpeed;
	public float projectileOffset;
	
	public override void Shoot() {
		Vector3 origin = transform.position + Vector3.forward * 0.5f;
		origin += transform.up * projectileOffset;
		Quaternion rotation = transform.rotation;
		Projectile b = (Instantiate(projectileObject, origin, rotation ) as GameObject).GetComponent<Projectile>();
		if (b) {
			b.speed = projectileSpeed;
			b.direction = player.direction.normalized;
			b.owner = player.playerNum;
		}
	}
}
