/*
 * Moves this UI element up to its great-grandparent and places it at world origin.
 */
using UnityEngine;

public class CenterImageToScreen : MonoBehaviour {
	// Use this for initialization
	void Start () {
		transform.parent = transform.parent.parent.parent;
		RectTransform rect = GetComponent<RectTransform>();
		rect.position = new Vector3(0,0,0);
	}
}
