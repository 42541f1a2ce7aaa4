/*
 * Sets the animator's Water flag from the type of the planet point the enemy occupies.
 */
using UnityEngine;

public class EnemyUfo : Enemy {
	void Start(){
		if(planetPoint != null && planetPoint.GetComponent<PlanetPoint>().pointType == EnemyType.water){
			animator.SetBool("Water", true);
		}
		else{
			animator.SetBool("Water", false);
		}
	}
}
