/*
 * Plays the intro comic: it scales the child camera to the screen's aspect ratio, then starts
 * audio and animation after 0.5 s. A click or key press loads the Menu scene.
 */
using UnityEngine;

public class Comics : MonoBehaviour {
	void Start () {
		float heightToWidth = Screen.height/(Screen.width*1f);
		GetComponentInChildren<Camera>().orthographicSize = GetComponentInChildren<Camera>().orthographicSize * heightToWidth / 0.6f;
		GetComponent<AudioSource>().Play ();
		GetComponent<AudioSource>().Pause ();
		GetComponent<AudioSource>().timeSamples = 0;
		Invoke ("StartComics", 0.5f);
	}
	
	void Update () {
		if (Input.GetMouseButtonUp(0) || Input.anyKeyDown)
			EndComics ();
	}
	
	public void EndComics(){
		GameOnLevel.curLevel = null;
		// Silences audio during loading; AudioMgr.Awake sets it back to 1.
		AudioListener.volume = 0;
		VulcanoMenu.ShowLoadingScreen();
		Application.LoadLevel ("Menu");
	}
	
	public void StartComics(){
		GetComponent<AudioSource>().Play ();
		GetComponent<Animator>().SetBool("StartComics", true);
	}
}
