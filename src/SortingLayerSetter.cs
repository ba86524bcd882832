/*
 * Applies the configured sorting layer name and order to this object's Renderer once, in Start.
 */
using UnityEngine;

public class SortingLayerSetter : MonoBehaviour
{
	public string sortingLayerName;
	public int orderInLayer;

	// Use this for initialization
	void Start ()
	{
		Renderer r = GetComponent<Renderer>();
		r.sortingLayerName = sortingLayerName;
		r.sortingOrder = orderInLayer;
	}
}
