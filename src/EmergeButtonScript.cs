/*
 * Shows and hides the object through Animator triggers, with state 1 for shown and 0 for hidden,
 * so repeated calls do nothing.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EmergeButtonScript : MonoBehaviour
{
    private int state = 0;

    public void Show()
    {
        if (state < 1)
        {
            state = 1;
            gameObject.SetActive(true);
            GetComponent<Animator>().SetTrigger("Show");
            // Resetting the opposite trigger keeps a pending Hide from firing after Show, and Hide
            // does the same for Show below.
            GetComponent<Animator>().ResetTrigger("Hide");
        }
    }

    public void Hide()
    {
        if (state > 0)
        {
            state = 0;
            GetComponent<Animator>().SetTrigger("Hide");
            GetComponent<Animator>().ResetTrigger("Show");
        }
    }

    void DelayedDisable()
    {
        state = 0;
        gameObject.SetActive(false);
    }
}
