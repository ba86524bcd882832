/*
 * Fires the Show and Hide animator triggers. The shown flag turns repeated Show calls into no-ops,
 * and each call clears the opposite trigger so a queued one cannot fire afterwards.
 */
using UnityEngine;

public class ShowHideUpgrade : MonoBehaviour {

    private bool shown;

    public void Show() {
        if (!shown) {
            GetComponent<Animator>().SetTrigger("Show");
            GetComponent<Animator>().ResetTrigger("Hide");
            shown = true;
        }
    }

    public void Hide() {
        shown = false;
        GetComponent<Animator>().SetTrigger("Hide");
        GetComponent<Animator>().ResetTrigger("Show");
    }
}
