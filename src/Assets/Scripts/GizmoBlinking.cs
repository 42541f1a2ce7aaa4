using UnityEngine;

public class GizmoBlinking : MonoBehaviour {
	private Material sharedGizmoMat;
	private Color color;
	
	// Use this for initialization
	void Start () {
		sharedGizmoMat = transform.GetChild(0).GetComponent<Renderer>().sharedMaterial;
		color = sharedGizmoMat.color;
	}
	
	// Update is called once per frame
	void Update () {
		color.a = (Mathf.Cos(Time.time*10)+3)/4;
		sharedGizmoMat.color = color;
	}
}
