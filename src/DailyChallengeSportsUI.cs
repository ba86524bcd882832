/*
 * Fills the daily sports challenge panel from GameManager.PlayerData, showing either mission
 * details or a wait countdown depending on waitingForNewLevel. UpdateChallengeDetails runs on
 * every enable; it switches the visible group and then either writes the title, long description
 * and coin reward or starts the UpdateTimeField coroutine. That coroutine calls SetTimerLabel once
 * per second while waiting. SetTimerLabel asks GameManager for a new challenge once the deadline
 * has passed. Both call back into UpdateChallengeDetails, so the panel returns to the mission view
 * when waiting ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class DailyChallengeSportsUI : MonoBehaviour
{
    public GameObject missionDetails;
    public GameObject waitDetails;
    public GameObject missionDescription;
    public GameObject missionWaitingTime;
    public GameObject coinRewardAmount;
    public GameObject upgradeRewardAmount;
    public GameObject missionProgress;
    public GameObject missionWaitingText;
    public GameObject missionDescriptionLong;
    public Button startButton;
    public Image CoinIcon;
    public Image UpgradeIcon;

    private bool isEnabled = false;
    private Vector2 origPos;
    private string core = string.Empty;
    private bool runningTimer;
    private bool waiting = false;

    /// <summary>
    /// Starts at -1 and is reset to -1 on every enable, so the first refresh after enabling
    /// triggers Flash unless the mission id is itself -1.
    /// </summary>
    private int lastMissionId = -1;

    void Start()
    {
    }

    //Stop the clock if it's still running and we're disabled
    void OnDisable()
    {
        runningTimer = false;
    }

    void OnDestroy()
    {
        runningTimer = false;
    }

    void OnEnable()
    {
        lastMissionId = -1;
        UpdateChallengeDetails();
    }

    /// <summary>
    /// set acive states for detail objects
    /// </summary>
    /// <param name="flag"> TRUE = Show Wait Details and hide othherwise</param>
    private void showDetailObjects(bool flag)
    {
        if (flag == true)
        {
            waitDetails.SetActive(true);
            missionDetails.SetActive(false);
        }
        else
        {
            waitDetails.SetActive(false);
            missionDetails.SetActive(true);
        }
    }

    public void UpdateChallengeDetails()
    {
        // The waiting flag chooses which group is visible before either branch fills it.
        showDetailObjects(SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel);

        if (!SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel)
        {   /// if not in wait state - show mission details
            missionDescription.GetComponent<LocalizedLabel>().SetKey(SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.titleKey,
                SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.titleReplaceStrings);

            missionDescriptionLong.GetComponent<LocalizedLabel>().SetKey(SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.descriptionKey,
                SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.descriptionReplaceStrings);

            // The reward is shown as the amount followed by " X", so a reward of 50 becomes "50
            // X".
            coinRewardAmount.GetComponent<Text>().text = SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.CoinRewardAward().ToString() + " X";
            CoinIcon.enabled = true;

            // Flash plays only when a different mission id is shown than the one last displayed.
            if (SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.id != lastMissionId)
                this.GetComponent<Animator>().SetTrigger("Flash");

            lastMissionId = SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.id;
        }
        else
        {   //if in wait state - show wait time
            StopCoroutine(UpdateTimeField());
            StartCoroutine(UpdateTimeField());
        }
        waiting = SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel;
    }

    IEnumerator UpdateTimeField()
    {

        missionWaitingText.GetComponent<Text>().text = core;

        runningTimer = true;

        // Updates once per second while the player waits; when the flag clears, the loop exits and
        // UpdateChallengeDetails switches back to the mission view.
        while (SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel == true)
        {
            SetTimerLabel();
            yield return new WaitForSeconds(1.0f);
        }

        runningTimer = false;
        UpdateChallengeDetails();
    }

    private bool SetTimerLabel()
    {
        DateTime serverTime = SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
        DateTime newMissionDeadline = SingletonBase<GameManager>.Instance.PlayerData.newSportsChallengeTime;

        // A deadline earlier than the server or device time means the wait is over: GameManager is
        // asked for a new challenge, the panel refreshes and the method returns true.
        if (DateTime.Compare(newMissionDeadline, serverTime) < 0)
        {
            GameManager theManager = SingletonBase<GameManager>.Instance;
            theManager.UpdateDailySportsChallenge();
            UpdateChallengeDetails();
            return true;
        }
        else if (SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel == true)
        {
            TimeSpan span = newMissionDeadline - serverTime;
            // The remaining span becomes a DateTime with the same ticks so it can be formatted as
            // a clock; for example, 1 h 2 min 3 s shows as 01:02:03.
            string timeString = new DateTime(span.Ticks).ToString("HH:mm:ss");

            missionWaitingText.GetComponent<LocalizedLabel>().SetKey("new_challenge_opens_in", String.Empty);

            GameObject go = missionWaitingTime;
            go.GetComponent<Text>().text = timeString;
        }

        return false;
    }
}
