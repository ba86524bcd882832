/*
 * Every frame, applies indx as the sorting order and layer as the sorting layer of this object's
 * Renderer.
 */
using UnityEngine;

public class testingScript : MonoBehaviour {

    public int indx;
    public string layer = "default";


    void Update()
    {
        GetComponent<Renderer>().sortingOrder = indx;
        GetComponent<Renderer>().sortingLayerName = layer;
    }

	
}
