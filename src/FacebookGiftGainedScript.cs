/*
 * On each enable, rebuilds the list of gift senders, credits their total tickets to the player,
 * logs it, clears the pending gifts and saves. With no senders the panel deactivates itself.
 */
using UnityEngine;

public class FacebookGiftGainedScript : MonoBehaviour
{
    public GameObject FriendTemplate;
    public GameObject FriendList;

    void OnEnable()
    {
        if (FriendList.transform.childCount > 0)
        {
            foreach (Transform child in FriendList.transform)
            {
                // Destroy takes effect at the end of the frame, so old rows still count as
                // children while the new ones are added.
                Destroy(child.gameObject);
            }
        }

        if (SingletonBase<FacebookManager>.Instance.giftsenders != null && SingletonBase<FacebookManager>.Instance.giftsenders.Count > 0)
        {
            int amount = 0;
            foreach (var gifter in SingletonBase<FacebookManager>.Instance.giftsenders)
            {
                amount += gifter.amount;

                GameObject gsp = GameObject.Instantiate(FriendTemplate);
                gsp.GetComponent<FacebookGiftSender>().Initialize(gifter.senderName, gifter.SenderPicture, gifter.amount);
                gsp.transform.SetParent(FriendList.transform);
                gsp.SetActive(true);
            }

            // Adds the sum of every sender's amount, e.g. gifts of 5 and 3 give 8 tickets.
            SingletonBase<GameManager>.Instance.PlayerData.tickets += amount;

            //Track Stat
            SingletonBase<AnalyticsManager>.Instance.LogEventFacebook(AnalyticsManager.SportsFacebookEvents.TicketsGained, null, amount);
            //Reset
            SingletonBase<GameManager>.Instance.PlayerData.giftsGotten.Clear();
            // Both gift lists are cleared before saving, so enabling the panel again does not
            // grant the same tickets twice.
            SingletonBase<FacebookManager>.Instance.giftsenders.Clear();
            SingletonBase<GameManager>.Instance.SaveGame();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
