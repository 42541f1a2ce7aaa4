/*
 * Selects this toggle's weapon through GameOnLevel when the UI toggle is clicked.
 */
using UnityEngine;

public class Bonus_UIToggle : MonoBehaviour {
	public Weapon weapon;
	
	public void OnToggleClick(){
		GameOnLevel.instance.SetWeapon (weapon);
	}
}
