/*
 * Fades the first child sprite, or every child sprite, to transparent, then destroys or
 * deactivates this object or its parent. FadeOut snapshots the starting colours and start time,
 * and Update lowers alpha once the delay passes. ResetFadeOut restores the snapshot; StopFadeOut
 * only halts the fade.
 */
using UnityEngine;

public enum ActionOnFaded{
	destroy, hide
}

public class FadeOutSprite : MonoBehaviour {
	public float fadeTime = 1;
	public bool fadeChildren;
	public ActionOnFaded actionOnFaded;
	public bool actionOnParent;

	float fadeDelay;
	public bool fadeSatrted;
	float fadeStartedTime;
	Color[] spriteColors;
	SpriteRenderer[] sprites;
	Color[] spriteInitColors;
	Color spriteInitColor;
	Color spriteColor;
	SpriteRenderer sprite;
	float maxAlfa;

	public void FadeOut(float delay = 0){
		// Calls made while a fade runs are ignored, so the first delay and snapshot stay in
		// effect.
		if(fadeSatrted){
			return;
		}

		if(fadeChildren){
			sprites = GetComponentsInChildren<SpriteRenderer>();
			if (sprites != null) {
				spriteColors = new Color[sprites.Length];
				spriteInitColors = new Color[sprites.Length];
				for (int i = 0; i < sprites.Length; i++) {
					spriteColors[i] = spriteInitColors[i] = sprites[i].color;
				}
			}
		}
		else{
			sprite = GetComponentInChildren<SpriteRenderer>();
			if (sprite != null) {
				spriteColor = spriteInitColor = sprite.color;
			}
		}
		fadeDelay = delay;
		fadeStartedTime = Time.time;
		fadeSatrted = true;
	}

	public void ResetFadeOut(){
		if(!fadeSatrted){
			return;
		}

		fadeSatrted = false;
		if(fadeChildren){
			if (sprites != null) {
				for (int i = 0; i < sprites.Length; i++) {
					sprites[i].color = spriteColors[i] = spriteInitColors[i];
				}
			}
		}
		else{
			if (sprite != null) {
				sprite.color = spriteColor = spriteInitColor;
			}
		}
	}

	public  void StopFadeOut(){
		// Leaves colours as they are; a later FadeOut takes these partly faded colours as its new
		// start.
		fadeSatrted = false;
	}

	void Update () {
		if (fadeSatrted && Time.time - fadeStartedTime > fadeDelay) {
			if (fadeChildren && sprites != null) {
				maxAlfa = 0;
				for (int i = 0; i < sprites.Length; i++) {
					// Alpha drops by deltaTime / fadeTime each frame, so with fadeTime 1 an opaque
					// sprite is clear one second after the delay.
					spriteColors[i].a -= 1.0f/fadeTime * Time.deltaTime;
					maxAlfa = Mathf.Max(maxAlfa, spriteColors[i].a);
					sprites[i].color = spriteColors[i];
				}

				// The action waits until even the most opaque sprite has faded out.
				if(maxAlfa <= 0){
					if(actionOnFaded == ActionOnFaded.destroy){
						if(actionOnParent && transform.parent != null){
							Destroy(transform.parent.gameObject);
						}
						else{
							Destroy (gameObject);
						}
					}
					else if(actionOnFaded == ActionOnFaded.hide){
						if(actionOnParent && transform.parent != null){
							// fadeSatrted stays true after hiding, so reusing the object needs
							// ResetFadeOut before FadeOut can start again.
							transform.parent.gameObject.SetActive(false);
						}
						else{
							gameObject.SetActive(false);
						}
					}
				}
			}
			else if (sprite != null) {
				spriteColor.a -= 1.0f/fadeTime * Time.deltaTime;
				sprite.color = spriteColor;
				
				if(spriteColor.a <= 0){
					if(actionOnFaded == ActionOnFaded.destroy){
						if(actionOnParent && transform.parent != null){
							Destroy(transform.parent.gameObject);
						}
						else{
							Destroy (gameObject);
						}
					}
					else if(actionOnFaded == ActionOnFaded.hide){
						if(actionOnParent && transform.parent != null){
							transform.parent.gameObject.SetActive(false);
						}
						else{
							gameObject.SetActive(false);
						}
					}
				}
			}
		}
	}
}
