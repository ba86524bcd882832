/*
 * Acts as a tab switcher over the children of Tabs, leaving at most one child visible after each
 * click.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugTabSelector : MonoBehaviour
{
    public GameObject Tabs;

    /// <summary>
    /// Toggle tab selectables.
    /// </summary>
    public void OnClickSelectTab(string TabName)
    {
        if (Tabs == null)
        {
            Debug.Log("DebugMenu: Tabs not found");
            return;
        }

        foreach (Transform child in Tabs.transform)
        {
            if (child.name == TabName)
            {
                // Toggles instead of just showing, so clicking the name of the open tab again
                // closes it and leaves no tab open.
                child.gameObject.SetActive(!child.gameObject.activeInHierarchy);
            }
            else
            {
                child.gameObject.SetActive(false);
            }

        }
    }

}
