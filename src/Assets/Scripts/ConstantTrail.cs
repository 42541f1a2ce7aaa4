/*
 * Draws the sprite as a bendable strip: the sprite is hidden, and a child mesh textured with the
 * sprite's region follows a chain of points hanging from the sprite's top edge. Awake builds the
 * child and a straight initial mesh. Each Update re-pins the first point, drags the rest along,
 * and rebuilds vertex positions and UVs in BuildMeshByLR, while the triangles stay as first built.
 * segments must be at least 2, since the spacing divides by segments - 1 and the end vertices read
 * the second point.
 */
using UnityEngine;

public class ConstantTrail : MonoBehaviour {

	public Material mat;
	public int segments = 2;

	Mesh mesh;
	Vector3[] verts;
	Vector3[] vertsCurPos;
	Vector2[] uvs;
	int[] triangles;
	SpriteRenderer spr;
	Vector3[] newPositions;

	GameObject trail;

	Vector3 refSpeed;

	// Use this for initialization
	void Awake () {
		spr = GetComponent<SpriteRenderer>();
		// Alpha zero hides the sprite but keeps it in place, so its bounds, texture rectangle and
		// sorting layer stay available to the trail.
		spr.color = new Color(0,0,0,0);

		newPositions = new Vector3[segments];
		mesh = new Mesh();
		SetUpMesh();

		// The child sits at an identity local transform, so vertices computed in this object's
		// local space render in place.
		trail = new GameObject("trail", new System.Type[]{typeof(MeshFilter), typeof(MeshRenderer)});
		trail.transform.parent = transform;
		trail.transform.localPosition = Vector3.zero;
		trail.transform.localRotation = Quaternion.identity;
		trail.transform.localScale = Vector3.one;
		trail.GetComponent<MeshFilter>().mesh = mesh;
		trail.GetComponent<MeshRenderer>().material = mat;
		trail.GetComponent<MeshRenderer>().sortingLayerID = spr.sortingLayerID;
	}

	void SetUpMesh(){

		for(int i = 0; i < segments; ++i){
			// Initial points run straight down the sprite's vertical centre line; height 2 and
			// segments 3 put them at max.y, max.y - 1 and max.y - 2.
			newPositions[i] = transform.TransformPoint(new Vector3(spr.sprite.bounds.center.x, spr.sprite.bounds.max.y - spr.sprite.bounds.size.y/(segments - 1) * i));
		}

		verts = new Vector3[segments * 2];
		uvs = new Vector2[segments * 2];
		triangles = new int[(segments - 1) * 3 * 2];// * 3 (одна сторона) * 2 (обе стороны) * numOfSegments - 1 (шаги)

		BuildMeshByLR();

		// Each pair of consecutive points forms a quad of two triangles; with segments 3 the array
		// becomes 0,1,3, 0,3,2, 2,3,5, 2,5,4.
		for(int i = 0; i < (segments - 1) * 2; i += 2){
			triangles[i * 3] = i;
			triangles[i * 3 + 1] = i + 1;
			triangles[i * 3 + 2] = i + 3;
			triangles[i * 3 + 3] = i;
			triangles[i * 3 + 3 + 1] = i + 3;
			triangles[i * 3 + 3 + 2] = i + 2;
		}

		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.triangles = triangles;
	}

	/// <summary>
	/// Offsets each point to both sides by half the sprite width times localScale.x and converts
	/// back to local space; even vertex indices take one side, odd indices the other.
	/// </summary>
	void BuildMeshByLR() {
		verts[0] = transform.InverseTransformPoint(newPositions[0] + (Quaternion.AngleAxis(-90, Vector3.forward) * (newPositions[1] - newPositions[0])).normalized * spr.sprite.bounds.extents.x * transform.localScale.x);
		verts[1] = transform.InverseTransformPoint(newPositions[0] + (Quaternion.AngleAxis(90, Vector3.forward) * (newPositions[1] - newPositions[0])).normalized * spr.sprite.bounds.extents.x * transform.localScale.x);
		for(int i = 1; i < segments - 1; ++i){
			// Interior points bisect the bend: rotating the incoming direction by -angle/2 and
			// (360 - angle)/2 gives the two sides, and a straight run (angle 180) gives -90 and
			// 90, the same as the ends.
			float angle = Vector3.Angle(newPositions[i - 1] - newPositions[i], newPositions[i + 1] - newPositions[i]);
			verts[i * 2] = transform.InverseTransformPoint(newPositions[i] + (Quaternion.AngleAxis(-angle/2, Vector3.forward) * (newPositions[i] - newPositions[i - 1])).normalized * spr.sprite.bounds.extents.x * transform.localScale.x);
			verts[i * 2 + 1] = transform.InverseTransformPoint(newPositions[i] + (Quaternion.AngleAxis((360 - angle)/2, Vector3.forward) * (newPositions[i] - newPositions[i - 1])).normalized * spr.sprite.bounds.extents.x * transform.localScale.x);
			
			// V runs linearly from the top of the sprite's texture rectangle to its bottom; with
			// segments 3, point 1 lands halfway.
			uvs[i * 2] = new Vector2(spr.sprite.rect.xMin/spr.sprite.texture.width, spr.sprite.rect.yMax/spr.sprite.texture.height - (spr.sprite.rect.yMax - spr.sprite.rect.yMin)/spr.sprite.texture.height/(segments - 1) * i);
			uvs[i * 2 + 1] = new Vector2(spr.sprite.rect.xMax/spr.sprite.texture.width, spr.sprite.rect.yMax/spr.sprite.texture.height - (spr.sprite.rect.yMax - spr.sprite.rect.yMin)/spr.sprite.texture.height/(segments - 1) * i);

			uvs[segments * 2 - 2] = new Vector2(spr.sprite.rect.xMin/spr.sprite.texture.width, spr.sprite.rect.yMin/spr.sprite.texture.height);
			uvs[segments * 2 - 1] = new Vector2(spr.sprite.rect.xMax/spr.sprite.texture.width, spr.sprite.rect.yMin/spr.sprite.texture.height);
		}

		verts[segments * 2 - 2] = transform.InverseTransformPoint(newPositions[segments - 1] + (Quaternion.AngleAxis(90, Vector3.forward) * (newPositions[segments - 2] - newPositions[segments - 1])).normalized * spr.sprite.bounds.extents.x * transform.localScale.x);
		verts[segments * 2 - 1] = transform.InverseTransformPoint(newPositions[segments - 1] + (Quaternion.AngleAxis(-90, Vector3.forward) * (newPositions[segments - 2] - newPositions[segments - 1])).normalized * spr.sprite.bounds.extents.x * transform.localScale.x);

		uvs[0] = new Vector2(spr.sprite.rect.xMin/spr.sprite.texture.width, spr.sprite.rect.yMax/spr.sprite.texture.height);
		uvs[1] = new Vector2(spr.sprite.rect.xMax/spr.sprite.texture.width, spr.sprite.rect.yMax/spr.sprite.texture.height);

		uvs[segments * 2 - 2] = new Vector2(spr.sprite.rect.xMin/spr.sprite.texture.width, spr.sprite.rect.yMin/spr.sprite.texture.height);
		uvs[segments * 2 - 1] = new Vector2(spr.sprite.rect.xMax/spr.sprite.texture.width, spr.sprite.rect.yMin/spr.sprite.texture.height);
	}

	void Update () {
		if(spr.sprite != null){
			newPositions[0] = transform.TransformPoint(new Vector3(spr.sprite.bounds.center.x, spr.sprite.bounds.max.y, 0));
			for(int i = 1; i < segments; ++i){
				// Each later point keeps last frame's direction from its predecessor but is placed
				// exactly one spacing away (sprite height times localScale.y over segments - 1),
				// so the chain lags behind movement like a rope.
				newPositions[i] = newPositions[i - 1] - (newPositions[i - 1] - newPositions[i]).normalized * (spr.sprite.bounds.size.y * transform.localScale.y / (segments - 1));
			}

			BuildMeshByLR();

			mesh.vertices = verts;
			mesh.uv = uvs;
		}
	}
}
