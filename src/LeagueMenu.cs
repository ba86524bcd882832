/*
 * Keeps a league screen in sync with the current season. On enable it fills the season name, time
 * left, current and next rank, star progress, and trophy and chest art. It then starts a loop that
 * rewrites the countdown every real second. The loop re-runs the full refresh while the league is
 * active and the stored reward value is above -1. Disabling the component stops the loop.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class LeagueMenu : MonoBehaviour
{
  public Text SeasonName;
  public Text SeasonEndsIn;
  public Text CurrentNext;
  public Text Progress;
  public Image Trophy;
  public Image Chest;
  public Text BronzeChestText;

  /// <summary>
  /// Handle for the running countdown loop; it is set in OnEnable and cleared in OnDisable, so each
  /// enable owns one loop.
  /// </summary>
  Coroutine updateTimeRoutine;

  public void OnEnable()
  {
    // Everything is filled once before the loop starts, because the loop's first full refresh only
    // comes after a one-second wait.
    UpdateData();
    updateTimeRoutine = StartCoroutine(UpdateTime());
  }

  public void OnDisable()
  {
    if(updateTimeRoutine != null)
    {
      StopCoroutine(updateTimeRoutine);
      updateTimeRoutine = null;
    }
  }

  IEnumerator UpdateTime()
  {
    while(true)
    {
      // The countdown is recomputed each tick from the season end and the server-or-device clock
      // rather than decremented, so clock corrections show on the next tick.
      TimeSpan ts = SingletonBase<LeagueManager>.Instance.CurrentSeasonEndDate - SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
      SeasonEndsIn.text = TimeLeftInStringFormat(ts);
      // WaitForSecondsRealtime ignores Time.timeScale, so the countdown keeps ticking while the
      // game is paused.
      yield return new WaitForSecondsRealtime(1);
      // Rank, stars and sprites are refreshed only under this condition; otherwise only the
      // countdown text changes.
      if(SingletonBase<LeagueManager>.Instance.Active && SingletonBase<GameManager>.Instance.PlayerData.unclaimedReward > -1)
      {
        UpdateData();
        
      }
    }
  }

  /// <summary>
  /// Shows only the largest nonzero unit, read from the TimeSpan components rather than totals. For
  /// example, 1 day 5 hours gives the 'ends_in' text, then 1, then the 'day' text, and 3 hours 20
  /// minutes gives 3 with the 'hours' text. A value of exactly 1 picks the singular key. Zero or
  /// negative spans have no positive component and return an empty string, which blanks the label
  /// once the season has ended.
  /// </summary>
  string TimeLeftInStringFormat(TimeSpan ts)
  {
    if(ts.Days > 0)
    {
      if(ts.Days == 1)
      {
        return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " 1 " + SingletonBase<LocalizationManager>.Instance.GetString("day");
      }
      return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " " + ts.Days + " " + SingletonBase<LocalizationManager>.Instance.GetString("days");
    }
    else if(ts.Hours > 0)
    {
      if(ts.Hours == 1)
      {
        return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " 1 " + SingletonBase<LocalizationManager>.Instance.GetString("hour");
      }
      return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " " + ts.Hours + " " + SingletonBase<LocalizationManager>.Instance.GetString("hours");
    }
    else if(ts.Minutes > 0)
    {
      if(ts.Minutes == 1)
      {
        return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " 1  " + SingletonBase<LocalizationManager>.Instance.GetString("minute");
      }
      return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " " + ts.Minutes + " " + SingletonBase<LocalizationManager>.Instance.GetString("minutes");
    }
    else if(ts.Seconds > 0)
    {
      if(ts.Seconds == 1)
      {
        return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " 1 " + SingletonBase<LocalizationManager>.Instance.GetString("second");
      }
      return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " " + ts.Seconds + " " + SingletonBase<LocalizationManager>.Instance.GetString("seconds");
    }
    else
    {
      return string.Empty;
    }
  }

  void UpdateData()
  {
    LocalizationManager lm = SingletonBase<LocalizationManager>.Instance;
    LeagueManager lg = SingletonBase<LeagueManager>.Instance;

    LeagueManager.Ranks currentRank = (LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank();
    string currentRankString = lg.GetRankNameKey();
    string nextRankString = string.Empty;

    // Same calculation as the loop, so the label is right as soon as the screen opens.
    TimeSpan TimeLeft = lg.CurrentSeasonEndDate - SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();

    SeasonName.text = lm.GetFormattedString("season_x", new string[]{lg.CurrentSeason.ToString()});
    SeasonEndsIn.text = TimeLeftInStringFormat(TimeLeft);

    // Superstar is treated as having no next rank, so only the current rank and a bare star count
    // are shown.
    if(currentRank == LeagueManager.Ranks.Superstar)
    {
      CurrentNext.text = lm.GetString("current") + " " + lm.GetString(currentRankString);
      Progress.text = lg.GetCurrentRankStars().ToString();
    }
    else
    {
      nextRankString = lg.GetNextRankNameKey();
      CurrentNext.text = lm.GetString("current") + " " + lm.GetString(currentRankString) + " - " + lm.GetString("next") + " " +lm.GetString(nextRankString);
      // Progress reads as stars over the stars required for the current rank; for example, 3 of 5
      // gives "3/5".
      Progress.text = lg.GetCurrentRankStars().ToString() + "/" + lg.GetRequiredStars((LeagueManager.Ranks)lg.GetRank());
    }

    // A rank not matched below leaves the sprite null, which clears the trophy image.
    Sprite sprite = null;
    if(currentRank == LeagueManager.Ranks.Bronze)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/TrophyBronze");
    }
    else if(currentRank == LeagueManager.Ranks.Silver)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/TrophySilver");
    }
    else if(currentRank == LeagueManager.Ranks.Gold)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/TrophyGold");
    }
    else if(currentRank == LeagueManager.Ranks.Platinum)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/TrophyPlatinum");
    }
    else if(currentRank == LeagueManager.Ranks.Diamond)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/TrophyDiamond");
    }
    else if(currentRank == LeagueManager.Ranks.Star)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/TrophyStar");
    }
    else if(currentRank == LeagueManager.Ranks.Superstar)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/TrophySuperStar");
    }
    Trophy.sprite = sprite;
    // SetNativeSize resizes the image to the loaded sprite's pixel size, so trophy art of
    // different sizes keeps its proportions.
    Trophy.SetNativeSize();

    sprite = null;
    if(currentRank == LeagueManager.Ranks.Bronze)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/chest_bronze");
    }
    else if(currentRank == LeagueManager.Ranks.Silver)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/chest_silver");
    }
    else if(currentRank == LeagueManager.Ranks.Gold)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/chest_gold");
    }
    else if(currentRank == LeagueManager.Ranks.Platinum)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/chest_platinum");
    }
    else if(currentRank == LeagueManager.Ranks.Diamond)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/chest_diamond");
    }
    else if(currentRank == LeagueManager.Ranks.Star)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/chest_star");
    }
    else if(currentRank == LeagueManager.Ranks.Superstar)
    {
      sprite = Resources.Load<Sprite>("Bobblehead/chest_superstar");
    }
    Chest.sprite = sprite;
    Chest.SetNativeSize();

    // The bronze hint is visible only at Bronze, but its text is rebuilt on every refresh with 5
    // and the localized 'bronze' name as format arguments.
    if(currentRank == LeagueManager.Ranks.Bronze)
    {
      BronzeChestText.gameObject.SetActive(true);
    }
    else
    {
      BronzeChestText.gameObject.SetActive(false);
    }
    BronzeChestText.text = lm.GetFormattedString("win_x_challenges_in_y_league", new string[]{5.ToString(), lm.GetString("bronze")});
  }
}
