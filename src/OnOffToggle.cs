/*
 * Flips isEnabled on each toggle click and enables or disables the Button component to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnOffToggle : MonoBehaviour {
    public bool isEnabled = true;

    public void OnClickToggle() {
        isEnabled = !isEnabled;
        gameObject.GetComponent<Button>().enabled = isEnabled;
    }
}
