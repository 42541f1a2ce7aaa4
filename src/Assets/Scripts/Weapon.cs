/*
 * Data for a weapon: how it is aimed and the prefab its action spawns.
 */
using UnityEngine;

public enum AimingType{
	trajectory, asteroids, earthQuake, medKit
}

public class Weapon : MonoBehaviour {
	public AimingType aimingType;
	public Transform actionPrefab;
}
