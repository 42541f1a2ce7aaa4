/*
 * A fireball that spawns a Bonus carrying its weapon where it explodes and attaches it to what it
 * hit.
 */
using UnityEngine;

public class BonusCarier : WPrefab_FireBall {
	public Weapon weapon;
	public Bonus bonusPrefab;
	Bonus generatedBonus;
	
	public override void OnCollisionEnter2D(Collision2D collision){
		// A second collision after destruction must not spawn another bonus.
		if (destroyCalled) return;
		
		base.OnCollisionEnter2D (collision);
		
		// The base handler sets destroyCalled when the hit ends the projectile; only then is a
		// bonus dropped.
		if (destroyCalled) {
			if (enemy != null)
				explPos = enemy.transform.position;
			
			// LookRotation with forward Z turns the bonus's up axis along the projectile's
			// position vector from the world origin.
			generatedBonus = (Bonus)Instantiate (bonusPrefab, explPos, Quaternion.LookRotation(Vector3.forward, transform.position));
			generatedBonus.weapon = weapon;
			// Sticks to moving colliders so the bonus rides along; anything else parents it to the
			// planet.
			if (collision.collider.tag == "FlyingObjectCollider" || collision.collider.tag == "SpringCollider") {
				generatedBonus.transform.SetParent (collision.collider.transform);
			} else
				generatedBonus.transform.SetParent (GameOnLevel.instance.planet.transform);
		}
	}
}
