/*
 * Shows the league result after a match: the rank's star count, a trophy for the rank, and a
 * localized star-gained title or an offline warning. Start fills the widgets and hides the texts
 * group, and ShowText grows it after one second. ShowRewardChests shrinks it, opens the next menu
 * step and destroys this object two seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DroneLeague : MonoBehaviour
{
    public Text leagueStarAmount;
    public Image trophy;
    /// <summary>
    /// Set in Start when a promotion is detected; it decides which step ShowRewardChests opens.
    /// </summary>
    private bool nextRankReached = false;

    public Transform texts;
    public Text title;
    public Text secondaryTitle;
    /// <summary>
    /// Set once hiding starts; ShowText checks it each frame and stops growing, so the two
    /// coroutines do not both write localScale.
    /// </summary>
    private bool hide;

    // Use this for initialization
    void Start()
    {
        LeagueManager.Ranks curRank;

        if (SingletonBase<LeagueManager>.Instance.Active)
        {
            //Did the new rank happen before or after the match finished?
            if (SingletonBase<LeagueManager>.Instance.GetCurrentRankStars() < SingletonBase<GameManager>.Instance.starsAddedLastTime)
            {
                nextRankReached = true;
                int leagueNum = (int)SingletonBase<LeagueManager>.Instance.GetRank();
                // Steps back one rank and shows it as full, e.g. a previous rank needing 10 stars
                // reads 10/10.
                leagueNum--;
                curRank = (LeagueManager.Ranks)leagueNum;
                leagueStarAmount.text = SingletonBase<LeagueManager>.Instance.GetRequiredStars(curRank) + "/" + SingletonBase<LeagueManager>.Instance.GetRequiredStars(curRank);
            }
            else
            {
                curRank = (LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank();
                leagueStarAmount.text = SingletonBase<LeagueManager>.Instance.GetCurrentRankStars() + "/" + SingletonBase<LeagueManager>.Instance.GetRequiredStars((LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank());
                if (curRank == LeagueManager.Ranks.Superstar)
                {
                    leagueStarAmount.text = SingletonBase<LeagueManager>.Instance.GetCurrentRankStars().ToString();
                }
            }

            // Red rival challenges use the three-star strings; other missions use the one-star
            // strings.
            if (SingletonBase<GameManager>.Instance.CurrentSportsMission.isRedRivalChallenge)
            {
                title.text = SingletonBase<LocalizationManager>.Instance.GetFormattedString("plus_x_stars", "3");
                secondaryTitle.text = SingletonBase<LocalizationManager>.Instance.GetFormattedString("plus_x_stars_gained", "3");
            }
            else
            {
                title.text = SingletonBase<LocalizationManager>.Instance.GetString("plus_one_star");
                secondaryTitle.text = SingletonBase<LocalizationManager>.Instance.GetString("plus_one_star_gained");
            }
            SingletonBase<AudioManager>.Instance.FXPlayOneShot("GetAStar");
        }
        else
        {
            curRank = (LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank();
            leagueStarAmount.text = SingletonBase<LeagueManager>.Instance.GetCurrentRankStars() + "/" + SingletonBase<LeagueManager>.Instance.GetRequiredStars((LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank());
            if (curRank == LeagueManager.Ranks.Superstar)
            {
                leagueStarAmount.text = SingletonBase<LeagueManager>.Instance.GetCurrentRankStars().ToString();
            }
            title.text = SingletonBase<LocalizationManager>.Instance.GetString("warning_you_cant_earn_stars_offline");
            secondaryTitle.text = SingletonBase<LocalizationManager>.Instance.GetString(string.Empty);
        }

        Sprite retrievedSprite = null;

        // Picks the trophy sprite for the shown rank from Resources, and a rank not listed leaves
        // the sprite null. SetNativeSize then resizes the image to the sprite's own pixel size.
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
    }

    public void ShowRewardChests()
    {
        DroneMenuHandler Dmh = FindObjectOfType<DroneMenuHandler>();

        // Clears the drone menu before choosing the next item: a promotion opens
        // LeagueNextRankReached, otherwise the chest drones start after 0.5 seconds.
        Dmh.HideAllMenuItems();
        if (nextRankReached)
        {
            Dmh.EnterMenuItem(DroneMenuHandler.DroneType.LeagueNextRankReached, 0);
        }
        else
        {
            StartCoroutine(FindObjectOfType<FootballModeUI>().ShowChestDronesWithDelay(0.5f));
        }

        StartCoroutine(HideText(0f));

        // Calls the parameterless Destroy method below by name after two seconds, which leaves
        // time for the shrink animation.
        Invoke("Destroy", 2f);
    }

    IEnumerator ShowText(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        // SetParent keeps the world position, so only x is zeroed afterwards to center the texts
        // horizontally under the new parent.
        texts.transform.SetParent(gameObject.transform.parent);
        //Reset position for when it's set as the parent (Safe area will mess it up)
        Vector3 pos = texts.transform.localPosition;
        pos.x = 0;
        texts.transform.localPosition = pos;

        Vector3 scale = Vector3.zero;

        // Grows by 3 per second of scaled time. At 60 frames per second each frame adds about
        // 0.05, so full size takes about 20 frames, and then the scale snaps to exactly 1.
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
        hide = true;
        yield return new WaitForSecondsRealtime(delay);

        Vector3 scale = Vector3.one;

        // Shrinks by 4 per second, about a quarter second from full size, then snaps to zero.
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
