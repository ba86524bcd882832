/*
 * Fills one gift-sender row with a name, avatar sprite and ticket count; this. separates each
 * field from the parameter of the same name.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookGiftSender : MonoBehaviour
{
    public Text Name;
    public Image Avatar;
    public Text ticketAmount;

    /// <summary>
    /// Initializes the required prefab data.
    /// </summary>
    public void Initialize(string name, Sprite Avatar, int ticketAmount)
    {
        Name.text = name;
        this.Avatar.sprite = Avatar;
        this.ticketAmount.text = ticketAmount.ToString();
    }
}
