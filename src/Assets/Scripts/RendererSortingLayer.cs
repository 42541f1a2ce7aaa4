/*
 * On Awake, copies the configured sorting layer name and order onto every Renderer on this object.
 */
using UnityEngine;

public class RendererSortingLayer : MonoBehaviour {
	public string sortingLayerName;
	public int sortingLayerID;
	public int orderInLayer;
	void Awake () {
		foreach (Renderer r in GetComponents<Renderer> ())
		{
			if (r)
			{
				r.sortingLayerName = sortingLayerName;
				r.sortingOrder = orderInLayer;
			}
		}
	}
}
