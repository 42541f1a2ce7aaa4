/*
 * Covers the image in opaque black and eases its alpha to zero, then removes itself.
 */
using UnityEngine;

public class FadeStartPlane : MonoBehaviour {
	UnityEngine.UI.Image image;
	float speed;
	public float fadeSpeed = 1.0f;
	Color curColor = Color.black;

	void Awake () {
		image = GetComponent<UnityEngine.UI.Image>();
		image.color = curColor;
	}
	
	void Update () {
		// Unscaled time lets the fade run even when Time.timeScale is 0.
		curColor.a = Mathf.SmoothDamp(curColor.a, 0, ref speed, fadeSpeed, Mathf.Infinity, Time.unscaledDeltaTime);
		image.color = curColor;
		if(curColor.a <= 0.01f){
			Destroy(gameObject);
		}
	}
}
