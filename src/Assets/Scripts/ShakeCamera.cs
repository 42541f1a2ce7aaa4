/*
 * Shakes the object's local position with a damped spring along one axis. ShakeCameraNow starts a
 * shake by turning posSpeed into an axis and an initial speed. FixedUpdate integrates the motion
 * and snaps back to the start position once offset and speed both fall below 0.05. Power-based
 * shakes are ignored until one second after Start, unless shakeOnStart is set.
 */
using UnityEngine;

public class ShakeCamera : MonoBehaviour {
	private const float cminPos = 0.05f;

	public Vector2 posSpeed = new Vector2(0,100);
	public float frequency = 100;
	public float fadeOutFactor = 0.9f;

	private bool posover = true;
	
	private Vector3 initPos;
	
	private Vector3 axis;
	
	private float curPos;
	private float curPosSpeed;
	public bool shakeOnStart;
	private bool shakeEnabled;
	void Start () {
		initPos = transform.localPosition;
		
		if(shakeOnStart){
			shakeEnabled = true;
			ShakeCameraNow();
		}
		else{
			Invoke("EnableShaking",1);
		}
	}

	void EnableShaking(){
		shakeEnabled = true;
	}
	
	void FixedUpdate () {
		float dt = Time.fixedDeltaTime;
		if(!posover){
			if(Mathf.Abs(curPos)<cminPos&&Mathf.Abs(curPosSpeed)<cminPos){
				transform.localPosition = initPos;
				curPos = 0;
				curPosSpeed = 0;
				
				posover = true;
			}
			else{
				transform.localPosition = initPos+curPos*axis;
				// Spring pull, then damping: with the default (0,100) and a 0.02 step, speed
				// becomes 90 and offset 1.8 after the first step.
				curPosSpeed += -curPos*frequency*dt;
				curPosSpeed *= fadeOutFactor;
				curPos+=curPosSpeed*dt;
			}
		}
	}
	
	public void ShakeCameraNow(){
		axis = posSpeed.normalized;
		curPosSpeed = posSpeed.magnitude;
		curPos = 0;
		
		posover = false;
	}
	public void ShakeCameraNow(float power){
		if(!shakeEnabled)return;
		posSpeed=Random.insideUnitCircle*power;
		// Restarts only when the current signed speed is below the new magnitude, so a weaker
		// shake leaves a stronger one running.
		if(curPosSpeed<posSpeed.magnitude)ShakeCameraNow();
	}
}
