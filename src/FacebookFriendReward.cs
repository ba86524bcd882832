/*
 * Fills one reward row from the given values; the parameters share the fields' names, so this.
 * picks the field.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookFriendReward : MonoBehaviour
{
    public Text Name;
    public Image RankIcon;
    public Image Avatar;
    public Text GoldAmount;

    public void Initialize(string name,Sprite RankIcon,Sprite Avatar, int GoldAmount)
    {
        Name.text = name;
        this.RankIcon.sprite = RankIcon;
        this.Avatar.sprite = Avatar;
        this.GoldAmount.text = GoldAmount.ToString(); 
    }
}
