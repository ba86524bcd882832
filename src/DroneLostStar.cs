/*
 * Shows the outcome of a lost match for the league: the star count and trophy for the current
 * rank, with either a lost-star or a rank-protected message. Start only hides the texts group and
 * schedules its growth after half a second. The content comes from Init, which a caller runs with
 * whether a star was lost. ShowRewardChests starts the lost-mission flow, shrinks the texts and
 * destroys this object two seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DroneLostStar : MonoBehaviour
{
    public Text leagueStarAmount;
    public Image trophy;
    private bool nextRankReached = false;

    public Transform texts;
    public Text title;
    public Text secondaryTitle;
    private bool hide;

    // Use this for initialization
    void Start()
    {
        texts.localScale = Vector3.zero;
        // Waits half a second here, shorter than the one second used by the other league screens.
        StartCoroutine(ShowText(0.5f));
    }

    /// <summary>
    /// Reads rank and stars from LeagueManager at call time and sets the texts, sound and trophy.
    /// It leaves the texts scale alone, since Start and ShowText handle that.
    /// </summary>
    public void Init(bool lostStar)
    {
        LeagueManager.Ranks curRank = (LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank();
        // Shows stars held over stars required, e.g. 4/10; for Superstar this is replaced below by
        // the bare count.
        leagueStarAmount.text = SingletonBase<LeagueManager>.Instance.GetCurrentRankStars() + "/" + SingletonBase<LeagueManager>.Instance.GetRequiredStars((LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank());
        if (curRank == LeagueManager.Ranks.Superstar)
        {
            leagueStarAmount.text = SingletonBase<LeagueManager>.Instance.GetCurrentRankStars().ToString();
        }

        // Only a lost star plays the LoseAStar sound; the other branch only swaps texts.
        if (lostStar)
        {
            title.text = SingletonBase<LocalizationManager>.Instance.GetString("minus_one_star");
            secondaryTitle.text = SingletonBase<LocalizationManager>.Instance.GetString("you_lost_star");
            SingletonBase<AudioManager>.Instance.FXPlayOneShot("LoseAStar");
        }
        else
        {
            title.text = SingletonBase<LocalizationManager>.Instance.GetString("didnt_lose_star");
            secondaryTitle.text = SingletonBase<LocalizationManager>.Instance.GetString("cant_lose_rank");
        }


        Sprite retrievedSprite = null;

        // Ranks without a branch leave the trophy sprite null.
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
    }

    public void ShowRewardChests()
    {
        DroneMenuHandler Dmh = FindObjectOfType<DroneMenuHandler>();

        Dmh.HideAllMenuItems();
        // The coroutine is started on this component, so it runs only as long as this object
        // exists, and the object is destroyed two seconds later.
        StartCoroutine(FindObjectOfType<FootballModeUI>().LostMissionWithDelay(0.5f));

        StartCoroutine(HideText(0f));

        Invoke("Destroy", 2f);
    }

    IEnumerator ShowText(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        // SetParent keeps the world position, so x is zeroed to center the texts. After this they
        // must be destroyed separately, as OnDestroy does.
        texts.transform.SetParent(gameObject.transform.parent);
        //Reset position for when it's set as the parent (Safe area will mess it up)
        Vector3 pos = texts.transform.localPosition;
        pos.x = 0;
        texts.transform.localPosition = pos;

        Vector3 scale = Vector3.zero;

        // Takes about a third of a second to reach full size at 3 per second of scaled time, and
        // is cut short once hide is set.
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
