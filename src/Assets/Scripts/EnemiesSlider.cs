/*
 * Slides the first child between the second and third children's anchored positions by a 0 to 1
 * value.
 */
using UnityEngine;

public class EnemiesSlider : MonoBehaviour {
	RectTransform iconPos;
	RectTransform leftPos;
	RectTransform rightPos;

	public float value;

	/// <summary>
	/// Moves the icon only when the value changes; Vector2.Lerp clamps it to 0..1.
	/// </summary>
	public void SetSlider(float val){
		if(value != val){
			value = val;
			iconPos.anchoredPosition = Vector2.Lerp(leftPos.anchoredPosition, rightPos.anchoredPosition, value);
		}
	}

	// Use this for initialization
	void Start () {
		iconPos = transform.GetChild(0).GetComponent<RectTransform>();
		leftPos = transform.GetChild(1).GetComponent<RectTransform>();
		rightPos = transform.GetChild(2).GetComponent<RectTransform>();
	}
}
