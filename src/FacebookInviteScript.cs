/*
 * Shows Facebook app-request and app-invite results as text in txt, and removes this component
 * when disabled.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class FacebookInviteScript : MonoBehaviour
{
    public GameObject FriendList;
    public GameObject FriendTemplate;
    private List<FacebookManager.Friend> LoadedFriends;

    public GameObject LoadingButton;
    public GameObject OkButton;
    public Text txt;

    void OnEnable()
    {
    }

    void OnDisable()
    {
        // Destroy(this) removes only this component, not its GameObject.
        Destroy(this);
    }

    private void CallBack(IAppRequestResult result)
    {
        Debug.Log(result.RequestID);
        var text = string.Empty;
        text = "RequestID: " + result.RequestID;
        text += "\n";
        // Writes the request ID, one line per recipient, a separator and then the raw result.
        foreach (var item in result.To)
        {
            text += item + "\n";
        }
        text += "----------------------------\n";
        text += result.RawResult.ToString();
        txt.text = text;
    }

    private void CallBack(IAppInviteResult result)
    {
        Debug.Log(result.ToString());
        // Appends rather than replaces, keeping any earlier result text.
        txt.text += " " + result.ToString();
    }
}
