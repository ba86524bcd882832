/*
 * Appends a live value to a Text label's original wording. For id 0 this is the GameManager's
 * match length override, shown as Disabled when it is 0; for id 1 it is the player's AI
 * difficulty; any other id leaves the text as it is.
 */
using UnityEngine;

public class VariableToText : MonoBehaviour {

    public int id = 0;

    public string text = string.Empty;
    /// <summary>
    /// oml holds the last value shown. Starting at -5 forces the first refresh unless the value is
    /// itself -5, and after that the text is rebuilt only when the value changes.
    /// </summary>
    public int oml = -5;


    void Start()
    {
        // Caching the initial text as the base keeps the suffixes from piling up on each refresh.
        text = GetComponent<UnityEngine.UI.Text>().text;
    }

    void Update()
    {
        if (id == 0)
        {
            if (SingletonBase<GameManager>.Instance.overrideMatchLength != oml)
            {
                oml = SingletonBase<GameManager>.Instance.overrideMatchLength;
                if (oml == 0)
                {
                    GetComponent<UnityEngine.UI.Text>().text = text + " Disabled";
                }
                else
                {
                    GetComponent<UnityEngine.UI.Text>().text = text + " " + oml;
                }
            }
        }
        else if (id == 1)
        {
            if (SingletonBase<GameManager>.Instance.PlayerData.AIDifficulty != oml)
            {
                oml = SingletonBase<GameManager>.Instance.PlayerData.AIDifficulty;
                GetComponent<UnityEngine.UI.Text>().text = text + " " + oml;
            }
        }
    }
}
