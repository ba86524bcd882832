/*
 * Announces the rank just reached: it shows the trophy and star count for the current rank and a
 * title naming the rank, and flags onboarding for Star and Superstar. ShowRewardChests moves the
 * drone menu on to the LeagueChest item, shrinks the texts and destroys this object two seconds
 * later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DroneLeagueNextRank : MonoBehaviour
{
    public Text leagueStarAmount;
    public Image trophy;
    private bool nextRankReached = false;

    public Transform texts;
    public Text title;
    private bool hide;

    // Use this for initialization
    void Start()
    {
        LeagueManager.Ranks curRank = (LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank();

        // Reaching Star or Superstar sets the matching onboarding flag in player data; other ranks
        // change nothing here.
        if (curRank == LeagueManager.Ranks.Star)
            SingletonBase<GameManager>.Instance.PlayerData.showStarOnboarding = true;
        else if (curRank == LeagueManager.Ranks.Superstar)
            SingletonBase<GameManager>.Instance.PlayerData.showSuperstarOnboarding = true;

        // Superstar shows only the star count; other ranks show stars held over stars required,
        // e.g. 2/10.
        if (curRank == LeagueManager.Ranks.Superstar)
        {
            leagueStarAmount.text = SingletonBase<LeagueManager>.Instance.GetCurrentRankStars().ToString();
        }
        else
        {
            leagueStarAmount.text = SingletonBase<LeagueManager>.Instance.GetCurrentRankStars() + "/" + SingletonBase<LeagueManager>.Instance.GetRequiredStars((LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank());
        }

        Sprite retrievedSprite = null;

        // A rank not listed leaves the trophy sprite null.
        if (curRank == LeagueManager.Ranks.Default)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/TrophyBronze");
        else if (curRank == LeagueManager.Ranks.Silver)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/TrophySilver");
        else if (curRank == LeagueManager.Ranks.Gold)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/TrophyGold");
        else if (curRank == LeagueManager.Ranks.Platinum)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/TrophyPlatinum");
        else if (curRank == LeagueManager.Ranks.Diamond)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/TrophyDiamond");
        else if (curRank == LeagueManager.Ranks.Star)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/TrophyStar");
        else if (curRank == LeagueManager.Ranks.Superstar)
            retrievedSprite = Resources.Load<Sprite>("Bobblehead/TrophySuperStar");

        trophy.sprite = retrievedSprite;
        trophy.SetNativeSize();

        texts.localScale = Vector3.zero;

        StartCoroutine(ShowText(1f));

        // The rank goes into the title by its enum name through ToString.
        title.text = SingletonBase<LocalizationManager>.Instance.GetFormattedString("awesome_you_have_reached_x_league", curRank.ToString());
    }

    public void ShowRewardChests()
    {
        DroneMenuHandler Dmh = FindObjectOfType<DroneMenuHandler>();

        Dmh.HideAllMenuItems();
        // Clears the menu and opens the LeagueChest item; the chest drones themselves are not
        // started from here.
        Dmh.EnterMenuItem(DroneMenuHandler.DroneType.LeagueChest, 0);
        StartCoroutine(HideText(0f));

        Invoke("Destroy", 2f);
    }

    IEnumerator ShowText(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        // SetParent keeps the world position, so x is zeroed to center the texts under the new
        // parent. OnDestroy removes them because they are no longer this object's children.
        texts.transform.SetParent(gameObject.transform.parent);
        //Reset position for when it's set as the parent (Safe area will mess it up)
        Vector3 pos = texts.transform.localPosition;
        pos.x = 0;
        texts.transform.localPosition = pos;

        Vector3 scale = Vector3.zero;

        // At 3 per second the texts reach full size in about a third of a second, or stop early
        // once hide is set.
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
        hide = true;
        Vector3 scale = Vector3.one; ;

        // Shrinks at 4 per second, which takes about a quarter of a second, then snaps to exactly
        // zero.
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
