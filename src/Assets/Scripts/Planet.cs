/*
 * Prepares a planet at load and shifts its pollution look afterwards. Awake caches the water,
 * Materics and asset materials and turns child colliders into solid kinematic bodies. It then
 * bakes the Materics mesh into a square sprite by rendering it once through a temporary
 * orthographic camera. SetPolution quantises a 0–100 value to tenths, bends it through a tangent
 * curve and writes it to the _Mix float of all three materials.
 */
using UnityEngine;

public class Planet : MonoBehaviour {
	public float polution = 0.0f;

	private float steppedPolution,smoothedPolution;
	private Material waterMat,matericsMat,assetMat;
	private Transform clouds;
	private Texture2D matericsTexture;
	private Camera cam;
	public float radius;
	private void Awake () {
		waterMat = transform.FindChild("Water").GetChild(0).GetComponent<SpriteRenderer>().sharedMaterial;
		matericsMat = transform.FindChild("Materics").GetComponent<Renderer>().sharedMaterial;
		assetMat = transform.FindChild("Assets").GetChild(0).GetComponent<SpriteRenderer>().sharedMaterial;
		
		radius = 8.5f*transform.localScale.x/2;

		// Each child collider becomes a non-trigger with a kinematic Rigidbody2D, added if
		// missing.
		foreach(Collider2D col in GetComponentsInChildren<Collider2D>()){
			col.isTrigger = false;
			Rigidbody2D rb;
			if((rb = col.gameObject.GetComponent<Rigidbody2D>())==null){
				rb = col.gameObject.AddComponent<Rigidbody2D>();
			}
			rb.isKinematic = true;
		}


		int textureSize;
		if(Screen.height>=1024||Screen.width>=1024)textureSize=1024;
		else textureSize = 512;

		//writing texture
		//in fact we need spritemask, but there is no one, so we waste time
		Transform matericsTr = transform.FindChild("Materics");
		Transform tmpParent = matericsTr.parent;
		// The mesh is detached, reset and moved to x=30, where only the temporary camera looks;
		// its parent, scale and rotation are restored at the end.
		matericsTr.parent = null;
		Vector3 tmpScale = matericsTr.localScale;
		Quaternion tmpRot = matericsTr.rotation;

		matericsTr.position = new Vector3(30,0,0);
		matericsTr.localScale = Vector3.one;
		matericsTr.rotation = Quaternion.identity;
		matericsTr.GetComponent<Renderer>().sharedMaterial.SetFloat("_Mix",0);

		Camera virtuCam = new GameObject("VirtuCamera").AddComponent<Camera>();
		virtuCam.backgroundColor = new Color(matericsMat.color.r,matericsMat.color.g,matericsMat.color.b,-5);
		virtuCam.aspect = 1.0f;
		virtuCam.orthographic = true;
		virtuCam.orthographicSize = 0.785f;
		virtuCam.transform.position = new Vector3(30,0,-10);

		RenderTexture temp_rt = RenderTexture.GetTemporary(textureSize, textureSize, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, 8);

		virtuCam.targetTexture = temp_rt;
		virtuCam.Render();

		RenderTexture.active = temp_rt;
		
		Texture2D renderedTexture = new Texture2D(textureSize,textureSize,TextureFormat.ARGB32,false);

		renderedTexture.ReadPixels(new Rect(0,0,textureSize,textureSize),0,0,false);
		renderedTexture.Apply();	

		RenderTexture.active = null;
		virtuCam.targetTexture = null;
		RenderTexture.ReleaseTemporary(temp_rt);
		Destroy(virtuCam.gameObject);

		// A GameObject holds only one Renderer and Destroy is deferred, so the mesh parts must go
		// immediately, before AddComponent.
		DestroyImmediate(matericsTr.GetComponent<MeshRenderer>());
		DestroyImmediate(matericsTr.GetComponent<MeshFilter>());

		SpriteRenderer sr= matericsTr.gameObject.AddComponent<SpriteRenderer>();


		sr.sortingLayerName = "Materics";
		// Pixels per unit of textureSize/1.57 make the sprite span the 1.57 units the camera
		// framed, e.g. 1024/1.57 ≈ 652.
		sr.sprite = Sprite.Create(renderedTexture,new Rect(0.0f,0,textureSize,textureSize),new Vector2(0.5f,0.5f), textureSize/(2*virtuCam.GetComponent<Camera>().orthographicSize));
		sr.material = matericsMat;
		// Reading sr.material creates a per-renderer instance, so later _Mix changes affect only
		// this planet.
		matericsMat = sr.material;
		sr.material.color = Color.white;

		matericsTr.rotation = tmpRot;
		matericsTr.localScale = tmpScale;
		matericsTr.parent = tmpParent;
		matericsTr.localPosition = Vector3.zero;
	}

	public static float GetPolutionSmoothedValue(float value){
		// Maps 0, 0.5 and 1 to themselves and flattens the middle: 0.7 gives (tan 18° + 1)/2 ≈
		// 0.66.
		return (Mathf.Tan(-45f*Mathf.Deg2Rad + value*90*Mathf.Deg2Rad)+1)/2;
	}
	public void SetPolution(float _polution){
		// An input of 57 gives 0.5 and 100 gives 1; the materials update only when this step
		// changes.
		steppedPolution = Mathf.Floor(_polution/10)/10;
		if(polution==steppedPolution)return;
		polution = steppedPolution;

		smoothedPolution = GetPolutionSmoothedValue(polution);
		waterMat.SetFloat("_Mix",Mathf.Min(smoothedPolution,1));
		matericsMat.SetFloat("_Mix",Mathf.Min(smoothedPolution,1));
		assetMat.SetFloat("_Mix",Mathf.Min(smoothedPolution,1));
	}


}
