/*
 * Shows the reward chest earned for the current rank: a chest sprite per rank and a title built
 * from the rank's enum name. The texts group starts hidden and grows after one second.
 * ShowRewardChests clears the drone menu, starts the chest drones, shrinks the texts and destroys
 * this object two seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DroneLeagueChest : MonoBehaviour
{
    public Image chest;

    public Transform texts;
    public Text title;
    public Text desc;
    private bool hide;

    // Use this for initialization
    void Start()
    {
        LeagueManager.Ranks curRank = (LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank();
        Sprite retrievedSprite = null;

        // A rank with no branch here leaves the chest sprite null; SetNativeSize then matches the
        // image to the sprite's pixel size.
        if (curRank == LeagueManager.Ranks.Default)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/chest_bronze");
        else if (curRank == LeagueManager.Ranks.Silver)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/chest_silver");
        else if (curRank == LeagueManager.Ranks.Gold)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/chest_gold");
        else if (curRank == LeagueManager.Ranks.Platinum)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/chest_platinum");
        else if (curRank == LeagueManager.Ranks.Diamond)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/chest_diamond");
        else if (curRank == LeagueManager.Ranks.Star)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/chest_star");
        else if (curRank == LeagueManager.Ranks.Superstar)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/chest_superstar");

        chest.sprite = retrievedSprite;
        chest.SetNativeSize();

        texts.localScale = Vector3.zero;
        StartCoroutine(ShowText(1f));


        // The rank is passed by enum name, so Gold becomes the text Gold rather than a localized
        // rank name.
        title.text = SingletonBase<LocalizationManager>.Instance.GetFormattedString("you_have_earned_x_chest", curRank.ToString());
        desc.text = SingletonBase<LocalizationManager>.Instance.GetString("reward_chest_opens");

    }

    public void ShowRewardChests()
    {
        DroneMenuHandler Dmh = FindObjectOfType<DroneMenuHandler>();

        Dmh.HideAllMenuItems();
        StartCoroutine(FindObjectOfType<FootballModeUI>().ShowChestDronesWithDelay(0.5f));
        StartCoroutine(HideText(0f));

        Invoke("Destroy", 2f);
    }

    IEnumerator ShowText(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        // SetParent keeps the world position, so x is zeroed afterwards to center the texts under
        // the new parent.
        texts.transform.SetParent(gameObject.transform.parent);
        //Reset position for when it's set as the parent (Safe area will mess it up)
        Vector3 pos = texts.transform.localPosition;
        pos.x = 0;
        texts.transform.localPosition = pos;

        Vector3 scale = Vector3.zero;

        // Grows at 3 per second, about a third of a second to full size, and stops early once
        // HideText sets hide.
        while (scale.x < 1f)
        {
            if (hide)
            {
                yield break;
            }

            scale += Vector3.one * Time.deltaTime * 3f;
            texts.localScale = scale;
            yield return null;
        }

        scale = Vector3.one;
        texts.localScale = scale;
    }

    IEnumerator HideText(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        // Here hide is set after the delay, so with a positive delay ShowText keeps growing until
        // that point; ShowRewardChests passes 0.
        hide = true;
        Vector3 scale = Vector3.one;

        while (scale.x > 0)
        {
            scale -= Vector3.one * Time.deltaTime * 4f;
            texts.localScale = scale;
            yield return null;
        }

        scale = Vector3.zero;
        texts.localScale = scale;
    }

    void OnDestroy()
    {
        // Once ShowText has moved the texts under the parent, they are no longer destroyed with
        // this object, so they are removed here.
        Destroy(texts.gameObject);
    }

    void OnDisabled()
    {
        texts.gameObject.SetActive(false);
    }

    void Destroy()
    {
        Destroy(gameObject);
    }
}
