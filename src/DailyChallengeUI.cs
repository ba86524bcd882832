/*
 * Controls the daily challenge popup, which is shown and hidden through an Animator bool named
 * show and is opened as soon as the component starts. ShowPopup and ShowDailyChallengePopUp
 * rebuild the content with RefreshContent. It shows either an in-progress view with the localized
 * description, coin prize and progress count, or a completed view whose description becomes a
 * countdown to the next challenge. That countdown runs in UpdateTimeField, which calls
 * SetTimerLabel each unscaled second until it returns true. ShowCompleted is a separate path: it
 * shows the finished challenge with its prize and hides the popup again after a fixed delay.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class DailyChallengeUI : MonoBehaviour
{
    public Animator popUpAnimator;
    private int _showParam;

    public Text progressText;

    public LocalizedLabel challengeTitleText;
    public LocalizedLabel challengeNameText;
    public LocalizedLabel challengeDescriptionText;

    public Text prizeText;
    public GameObject prizeImage;

    public float timeToShow = 2.0f;

    void Awake()
    {
        // Hashing once lets every SetBool call pass the int id instead of the string show.
        _showParam = Animator.StringToHash("show");
    }

    void Start()
    {
        popUpAnimator.SetBool(_showParam, true);
    }

    public void ShowDailyChallengePopUp()
    {
        var challenge = SingletonBase<GameManager>.Instance;
        // The challenge counts as complete once status reaches requirement, for example 3 of 3 or
        // 4 of 3; anything lower shows the progress view.
        RefreshContent(challenge.CurrentDailyChallenge.status >= challenge.CurrentDailyChallenge.requirement);
        popUpAnimator.SetBool(_showParam, true);
    }

    private void RefreshContent(bool challengeCompleted)
    {
        if (challengeCompleted)
        {
            challengeTitleText.SetKey("daily_challenge_complete");
            // The completed view hides prize and progress and starts the countdown, which writes
            // its text into the description label.
            prizeText.gameObject.SetActive(false);
            prizeImage.SetActive(false);
            progressText.gameObject.SetActive(false);
            SetTimerLabel();
            StartCoroutine(UpdateTimeField());
        }
        else
        {
            challengeTitleText.SetKey("daily_challenge");
            if (SingletonBase<GameManager>.Instance.CurrentDailyChallenge.descriptionReplaceStrings != null)
            {
                // Replace strings are treated as localization keys and translated one by one
                // before they are substituted into the description.
                string[] localStrings = new string[SingletonBase<GameManager>.Instance.CurrentDailyChallenge.descriptionReplaceStrings.Length];

                for (int i = 0; i < SingletonBase<GameManager>.Instance.CurrentDailyChallenge.descriptionReplaceStrings.Length; i++)
                {
                    string assetKey = SingletonBase<GameManager>.Instance.CurrentDailyChallenge.descriptionReplaceStrings[i];
                    localStrings[i] = LocalizationManager.Instance.GetString(assetKey);
                }

                challengeDescriptionText.SetKey(SingletonBase<GameManager>.Instance.CurrentDailyChallenge.descriptionKey, localStrings);
            }
            else
            {
                challengeDescriptionText.SetKey(SingletonBase<GameManager>.Instance.CurrentDailyChallenge.descriptionKey);
            }

            prizeText.text = SingletonBase<GameManager>.Instance.CurrentDailyChallenge.CoinRewardAmount().ToString();
            prizeText.gameObject.SetActive(true);
            prizeImage.SetActive(true);

            // Progress reads status/requirement, for example 2/5.
            progressText.text = SingletonBase<GameManager>.Instance.CurrentDailyChallenge.status + "/" + SingletonBase<GameManager>.Instance.CurrentDailyChallenge.requirement;

            progressText.gameObject.SetActive(true);
        }
    }

    public void ShowCompleted()
    {
        challengeTitleText.SetKey("daily_challenge_complete");

        if (SingletonBase<GameManager>.Instance.CurrentDailyChallenge.descriptionReplaceStrings != null)
        {
            // Replace strings go to SetKey as they are, without the per-key GetString lookup that
            // RefreshContent performs.
            challengeDescriptionText.SetKey(SingletonBase<GameManager>.Instance.CurrentDailyChallenge.descriptionKey, SingletonBase<GameManager>.Instance.CurrentDailyChallenge.descriptionReplaceStrings);
        }
        else
        {
            challengeDescriptionText.SetKey(SingletonBase<GameManager>.Instance.CurrentDailyChallenge.descriptionKey);
        }

        prizeText.text = SingletonBase<GameManager>.Instance.CurrentDailyChallenge.CoinRewardAmount().ToString();
        prizeText.gameObject.SetActive(true);
        prizeImage.SetActive(true);

        // Progress shows requirement over requirement, for example 5/5, whatever value status
        // holds.
        progressText.text = SingletonBase<GameManager>.Instance.CurrentDailyChallenge.requirement + "/" + SingletonBase<GameManager>.Instance.CurrentDailyChallenge.requirement;
        progressText.gameObject.SetActive(true);

        popUpAnimator.SetBool(_showParam, true);

        // The popup hides itself after 4.5 seconds of unscaled time.
        StartCoroutine(HideMissionPopUp(4.5f));

    }

    public void ShowPopup()
    {
        var challenge = SingletonBase<GameManager>.Instance;
        RefreshContent(challenge.CurrentDailyChallenge.status >= challenge.CurrentDailyChallenge.requirement);
        popUpAnimator.SetBool(_showParam, true);
    }

    public void HidePopup()
    {
        popUpAnimator.SetBool(_showParam, false);
    }

    IEnumerator HideMissionPopUp(float delay)
    {
        // Unscaled delta time keeps the delay counting while Time.timeScale is 0; the check runs
        // once per frame.
        float timeElapsed = 0;

        while (timeElapsed < delay)
        {
            timeElapsed += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        popUpAnimator.SetBool(_showParam, false);
    }

    IEnumerator UpdateTimeField()
    {
        // Ends as soon as SetTimerLabel returns true; otherwise the label is refreshed once per
        // unscaled second through CoroutineUtils.WaitForUnscaledSeconds.
        while (true)
        {
            if (SetTimerLabel())
                break;
            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(1f));
        }
    }

    private bool SetTimerLabel()
    {
        DateTime serverTime = SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
        TimeSpan span;
        bool expired = false;

        // On a passed deadline UpdateDailySportsChallenge is called. If CurrentDailyChallenge then
        // has a deadline at or after now, the content is rebuilt and true is returned without
        // touching the label. Otherwise span stays zero, the label reads 00:00:00 and expired
        // makes the method return true.
        if (DateTime.Compare(SingletonBase<GameManager>.Instance.CurrentDailyChallenge.deadline, serverTime) < 0)
        {
            span = new TimeSpan(0, 0, 0, 0);
            expired = true;
            GameManager theManager = SingletonBase<GameManager>.Instance;
            theManager.UpdateDailySportsChallenge();
            if (DateTime.Compare(theManager.CurrentDailyChallenge.deadline, serverTime) >= 0)
            {
                RefreshContent(theManager.CurrentDailyChallenge.status >= theManager.CurrentDailyChallenge.requirement);
                return true;
            }
        }
        else
        {
            span = SingletonBase<GameManager>.Instance.CurrentDailyChallenge.deadline - serverTime;
        }

        // The span is formatted as a clock, for example 1 h 2 min 3 s becomes 01:02:03, and
        // inserted into the new_daily_challenge_in format string.
        string timeString = new DateTime(span.Ticks).ToString("HH:mm:ss");

        string localized = SingletonBase<LocalizationManager>.Instance.GetFormattedString("new_daily_challenge_in", timeString);

        // The text is written straight to the Text component behind the description label,
        // replacing whatever its LocalizedLabel key produced.
        challengeDescriptionText.gameObject.GetComponent<Text>().text = localized;
        return expired;
    }
}
