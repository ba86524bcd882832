using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row for a friend who can be invited; the caller reaches the button through GetButton to wire up
/// the click.
/// </summary>
public class FacebookInviteFriend : MonoBehaviour
{
    public Text name;
    public Image picture;
    public Button btn;
    string id;

    /// <summary>
    /// Initialize Invite button based on available data from user, by group invite.
    /// </summary>
    public void Initialize(string name,string id, Sprite img)
    {
        // The parameter name shadows the field, so this is needed for the Text field.
        picture.sprite = img;
        this.name.text = name;
        this.id = id;
    }

    public Button GetButton()
    {
        return btn;
    }
}
