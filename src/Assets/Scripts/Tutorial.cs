/*
 * A tutorial overlay whose first AudioSource ignores listener pause. Closing it plays the second
 * source's clip, destroys the overlay and unpauses the level.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<AudioSource>().ignoreListenerPause = true;
	}
	public void CloseTutorial(){
		AudioSource.PlayClipAtPoint(GetComponents<AudioSource>()[1].clip,Vector3.zero);
		gameObject.SetActive(false);
		Destroy(gameObject);
		if(GameOnLevel.instance!=null)GameOnLevel.instance.Pause(false);
	}
	
}
