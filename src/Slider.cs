/*
 * Shows a text bar whose content, description and button callback are stored by Init or
 * setButtonDelegate and applied only when the object is enabled. Disabling clears the callback and
 * removes every listener from the button. A callback must therefore be given again before the next
 * enable for the button to do anything.
 */
using UnityEngine;
using UnityEngine.UI;

public class Slider : MonoBehaviour
{
    public GameObject contentTextObj;
    public GameObject descriptionTextObj;
    public GameObject buttonObj;
    public delegate void BtnDelegate();
    private BtnDelegate btnDelegate;

    private string content;
    private string description;
    

    private void OnEnable()
    {
        if (contentTextObj != null)
        {
            contentTextObj.GetComponent<Text>().text = content;
        }

        if (descriptionTextObj != null)
        {
            descriptionTextObj.GetComponent<Text>().text = description;
        }

        if (buttonObj != null && btnDelegate != null)
        {
            Button button = buttonObj.GetComponent<Button>();
            // The field is read at click time, so a callback set later through setButtonDelegate
            // replaces the one that runs, and a callback cleared by OnDisable is no longer called.
            button.onClick.AddListener(delegate()
            {
                btnDelegate();
            });
        }
    }

    private void OnDisable()
    {
        btnDelegate = null;
        if (buttonObj != null)
        {
            buttonObj.GetComponent<Button>().onClick.RemoveAllListeners();
        }
    }

    public void Init(string content = "", string description = "", BtnDelegate btnDelegate = null)
    {
        this.content = content;
        this.description = description;
        this.btnDelegate = btnDelegate;
    }

    public void setButtonDelegate(BtnDelegate btnDelegate)
    {
        this.btnDelegate = btnDelegate;
    }
}
