/*
 * Eases child buttons into a vertical stack. The first moves toward anchored (0,-30) and each
 * later one toward the previous child's current position plus (0,-60), so settled buttons sit at
 * -30, -90, -150.
 */
using UnityEngine;

public class VerticalButtons : MonoBehaviour {

	/// <summary>
	/// Per-slot SmoothDamp velocities must persist between steps; the arrays fit five children.
	/// </summary>
	Vector2[] speeds = new Vector2[5];
	RectTransform[] tmpRect = new RectTransform[5];
	Vector2 firstButtonPosition = new Vector2(0,-30);
	Vector2 buttonSpacing = new Vector2(0,-60);
	public float moveSpeed = 0.1f;
	
	void FixedUpdate () {
		if(transform.childCount>0){
			tmpRect[0] = transform.GetChild(0).GetComponent<RectTransform>();
			if((tmpRect[0].anchoredPosition - firstButtonPosition).magnitude>0.001f){
				tmpRect[0].anchoredPosition = Vector2.SmoothDamp(tmpRect[0].anchoredPosition,firstButtonPosition,ref speeds[0],moveSpeed);
			}
		}
		for (int i=1;i<transform.childCount;i++) {
			tmpRect[i] = transform.GetChild(i).GetComponent<RectTransform>();
			if((tmpRect[i].anchoredPosition - (tmpRect[i-1].anchoredPosition+buttonSpacing)).magnitude>0.001f){
				tmpRect[i].anchoredPosition = Vector2.SmoothDamp(tmpRect[i].anchoredPosition,tmpRect[i-1].anchoredPosition + buttonSpacing,ref speeds[i],moveSpeed);
			}
		}
	}
}
