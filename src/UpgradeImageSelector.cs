/*
 * Shows the first sprite in images whose name contains an underscore followed by id, and enables
 * the Image; if no sprite matches, nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeImageSelector : MonoBehaviour
{

    public Sprite[] images;

    public void SetImage(int id)
    {
        foreach (var i in images)
        {
            if (i.name.Contains("_" + id))
            {
                GetComponent<Image>().sprite = i;
                GetComponent<Image>().enabled = true;
                return;
            }
        }
    }
}
