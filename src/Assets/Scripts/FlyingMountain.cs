/*
 * Moves the object back and forth along a sine between two marker children, each instance at a
 * slightly random speed.
 */
using UnityEngine;

public class FlyingMountain : MonoBehaviour {
	private Transform minPosT;
	private Transform maxPosT;

	[Tooltip("Скорость движения горы. Чем больше тем быстрее")]
	public float speed = 0.5f;
	[Tooltip("Случайное число от - до + прибавляется к скорости")]
	public float speedRandomDelta = 0.2f;
	private float offset;
	[Tooltip("Плавность движения. Насколько резко горы замедляются и ускоряются. Фактически длительность зависания в пиковых точках, чем больше тем плавнее")]
	private float path;

	
	void Start () {
		minPosT = transform.GetChild(0);
		maxPosT = transform.GetChild(1);
		// Moving the markers under the parent keeps them fixed while the mountain moves.
		maxPosT.parent = transform.parent;
		minPosT.parent = transform.parent;
		speed += Random.Range(-speedRandomDelta, speedRandomDelta);
		// The phase comes from the current position's fraction of the marker distance: fraction
		// 0.5 gives asin(0) = 0, and fraction 1 gives pi/2. Values outside -1..1 make asin NaN,
		// which is replaced with 0.
		offset = Mathf.Asin(Vector3.Distance(minPosT.position, transform.position) / Vector3.Distance(minPosT.position, maxPosT.position) * 2 - 1);
		if(float.IsNaN(offset)){
			offset = 0;
		}
	}
	
	void Update () {
		path = (Mathf.Sin(offset + Time.time * speed) + 1)/2;
		transform.position = Vector3.Lerp(minPosT.position, maxPosT.position, path);
	}
}
