/*
 * Tags its object with an EnemyType value for other code to read.
 */
using UnityEngine;

public class PlanetPoint : MonoBehaviour {
	public EnemyType pointType;
}
