/*
 * A weapon pickup that fades out after the level's bonusLifeTime unless activated. ActivateBonus
 * cancels that timeout, plays the pickup sound and registers the weapon with GameOnLevel, which
 * returns a UI Toggle. A coroutine then flies the pickup to that toggle while growing it. It shows
 * the weapon's tutorial if no PlayerPrefs key exists for it yet, then destroys the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Bonus : MonoBehaviour {
	public Weapon weapon;
	private Vector3 vel;
	private Vector3 vel2;
	private Vector3 tPos;
	public AudioClip bonusTake;
	FadeOutSprite fadeOutComp;
	
	void Start(){
		// Scheduled by name; ActivateBonus cancels the same name, so both strings must match.
		Invoke("DestroyBonus", GameOnLevel.instance.EGTemplate.bonusLifeTime);
		fadeOutComp = GetComponent<FadeOutSprite>();
	}
	
	void DestroyBonus(){
		fadeOutComp.FadeOut (0);
	}
	
	public void ActivateBonus(){
		CancelInvoke("DestroyBonus");
		fadeOutComp.StopFadeOut();
		AudioSource.PlayClipAtPoint(bonusTake, Vector3.zero, 0.3f);
		StartCoroutine(MovingToTheButton(GameOnLevel.instance.AddBonus(weapon)));
	}
	
	IEnumerator MovingToTheButton(Toggle target){
		// Detaches from whatever it was stuck to so the parent's motion doesn't pull it off
		// course.
		transform.parent = null;
		// Disabling the collider keeps the pickup from being activated a second time mid-flight.
		GetComponent<Collider2D>().enabled = false;
		transform.rotation = Quaternion.identity;
		transform.GetChild(0).gameObject.SetActive(true);
		transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = weapon.GetComponent<SpriteRenderer>().sprite;
		transform.GetChild(1).gameObject.SetActive(false);
		
		// Treats the toggle's RectTransform position as screen coordinates.
		tPos = Camera.main.ScreenToWorldPoint (target.GetComponent<RectTransform>().position);
		// Moves and scales toward (2,2,2) with 0.05 s smoothing until within 0.1 units of the
		// target.
		while ((transform.position - tPos).magnitude > 0.1f) {
			transform.position = Vector3.SmoothDamp(transform.position, tPos, ref vel, 0.05f);
			transform.localScale = Vector3.SmoothDamp(transform.localScale, new Vector3(2,2,2), ref vel2, 0.05f);
			yield return null;
		}
		
		if (!PlayerPrefs.HasKey(weapon.name)){
			GameOnLevel.instance.ShowTutorial(weapon.name);
		}
		
		Destroy(gameObject);
	}
}
