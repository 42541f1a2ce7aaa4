/*
 * Spins its object at rotSpeed degrees per second about the back axis. With rotateAboutParent set,
 * it instead inserts a spinning dummy at the parent's position and reparents under it, so the
 * object orbits the parent.
 */
using UnityEngine;

public class Rotation : MonoBehaviour {
	public bool rotateAboutParent;
	public float rotSpeed=1f;
	void Start(){
		if(rotSpeed==0){
			this.enabled=false;
		}
		if(rotateAboutParent && transform.parent!=null){
			GameObject go = new GameObject(name+"_rotationDummy",new System.Type[]{typeof(Rotation)});
			go.transform.position = transform.parent.position;
			go.transform.parent = transform.parent;
			transform.SetParent(go.transform);
			go.GetComponent<Rotation>().rotSpeed = this.rotSpeed;
			this.enabled=false;
		}
	}
	// Update is called once per frame
	void Update () {
		transform.Rotate(Vector3.back,Time.deltaTime*rotSpeed);
	}
}
