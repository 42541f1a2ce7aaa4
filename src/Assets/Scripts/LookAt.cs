/*
 * Orients a child once on start so its up direction points away from its parent, or toward it when
 * inverted. In y mode that direction is first turned 90 degrees about z.
 */
using UnityEngine;

public enum LookAtAxis{
	z,y
}

[ExecuteInEditMode]
public class LookAt : MonoBehaviour {
	public LookAtAxis axis;
	public bool invert;
	private int mult;

	void Start () {
		if(invert){
			mult = -1;
		}
		else{
			mult = 1;
		}
		
			// Parentless objects and children of an object named "GameObject" are left unrotated.
			if(transform.parent!=null&&transform.parent.name!="GameObject"){
				transform.rotation = Quaternion.LookRotation(Vector3.forward, 
				(axis==LookAtAxis.z) ? ((transform.position-transform.parent.position)*mult) 
				: ( Quaternion.Euler(0,0,90*mult) * (transform.position-transform.parent.position) ) );
			}
	}
}
