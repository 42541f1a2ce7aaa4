/*
 * A trigger zone that sets drag 2 on bodies entering it and resets them to the level drag on exit.
 */
using UnityEngine;

public class CloudSlower : MonoBehaviour {
	
	void Start () {
		GetComponent<Collider2D>().isTrigger = true;
	}
	
	void OnTriggerEnter2D(Collider2D other){
		if (other.attachedRigidbody){
			other.attachedRigidbody.drag = 2;
		}
	}
	
	void OnTriggerExit2D(Collider2D other){
		if (other.attachedRigidbody){
			other.attachedRigidbody.drag = GameOnLevel.instance.drag;
		}
	}
}
