/*
 * A thrown fireball: each physics step pulls it toward the world origin, and on its first
 * collision it damages an enemy or triggers a bonus, spawns the matching explosion and destroys
 * itself.
 */
using UnityEngine;

public class WPrefab_FireBall : MonoBehaviour {
	public bool hasSpecialAction;
	protected bool destroyCalled;
	protected Enemy enemy;
	protected Vector3 explPos;
	Rigidbody2D rb;

	void Awake () {
		rb = GetComponent<Rigidbody2D>();
		rb.drag = GameOnLevel.instance.drag;
	}

	//the same gravity as GameOnLevel.PreviewTrajectory
	void FixedUpdate () {
		Vector3 pos = transform.position;
		// Inverse-square pull toward the origin: at distance 5 the force is gravity * 100 / 25 = 4
		// * gravity.
		rb.AddForce(-pos.normalized * GameOnLevel.instance.gravity * 100 / pos.sqrMagnitude);
	}

	public virtual void OnCollisionEnter2D(Collision2D collision){
		// Guards against a second collision arriving before Destroy takes effect.
		if (destroyCalled) return;

		GameOnLevel level = GameOnLevel.instance;
		// Air is the default explosion; an enemy's type or a kinematic body (the planet) changes
		// it to ground or water.
		Transform explosion = level.airExplosionPrefab;
		enemy = collision.collider.GetComponent<Enemy>();
		Bonus bonus = collision.collider.GetComponent<Bonus>();
		if (enemy != null){
			enemy.HitEnemy(1);
			if (enemy.type == EnemyType.ground) explosion = level.groundExplosionPrefab;
			else if (enemy.type == EnemyType.water) explosion = level.waterExplosionPrefab;
		}
		else if (bonus != null)
			bonus.ActivateBonus();
		else if (collision.collider.attachedRigidbody != null && collision.collider.attachedRigidbody.isKinematic)//the planet
			explosion = level.groundExplosionPrefab;
		Explode(explosion);
	}

	public void SpecialAction(){
		Explode(GameOnLevel.instance.selfExplosionPrefab);
	}

	void Explode(Transform explosion){
		explPos = transform.position;
		Instantiate(explosion, explPos, Quaternion.identity);
		destroyCalled = true;
		Destroy(gameObject);
	}
}
