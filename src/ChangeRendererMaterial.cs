/*
 * Sets the renderer's sorting layer and order at start and, when the object is flipped on X, loads
 * the Red counterpart of its Blue material.
 */
using UnityEngine;

public class ChangeRendererMaterial : MonoBehaviour
{

    public string sortingLayerName = "ArenaObjects";
    public int sortingOrder = 3;

	// Use this for initialization
	void Start ()
    {
        Renderer rend = GetComponent<Renderer>();
        rend.sortingLayerName = sortingLayerName;
        rend.sortingOrder = sortingOrder;
        if (transform.localScale.x < 0)
        {
            string newName = rend.material.name;
            newName = newName.Replace("Blue", "Red");
            // The per-renderer material copy is named with " (Instance)"; removing that suffix
            // gives the asset name.
            newName = newName.Replace(" (Instance)", string.Empty);

            // A  new material is loaded.
            Material mat = Resources.Load<Material>("Materials/" + newName);
            rend.material = mat;
        }
	}
}
