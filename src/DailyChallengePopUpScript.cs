/*
 * Drives the daily challenge pop-up, filling in the challenge title, goal text and coin reward.
 * While the player waits for the next challenge, it shows a countdown instead. A coroutine updates
 * the countdown once per unscaled second and refills the details when waiting ends; timerOn stops
 * a second copy from starting. The Animator's Show flag opens and closes the panel, and
 * ShowCompleted and resetState switch between the completed view and the normal one.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DailyChallengePopUpScript : MonoBehaviour 
{
	public Animator animator;

	public LocalizedLabel text;
	public LocalizedLabel completedText;

	public GameObject challengeDetailsTimeText;
	public GameObject details;
	public GameObject challengeDetailsTitle;
	public GameObject challengeDetailsTime;
	public GameObject challengeDetailsReward;
	public GameObject challengeDetailsStatus;

	public GameObject challengeDetailsUpgradeText;


	public Image CoinIcon;
	public Image UpgradeIcon;

	string core = string.Empty;
	private bool timerOn;

	private int _showParam;


	// Use this for initialization
	void Start () 
	{
		// The coroutine runs to its first yield immediately. When waiting, it sets timerOn before
		// UpdateChallengeDetails checks it; when not waiting, it ends at once and refreshes the
		// details itself.
		StartCoroutine(UpdateTimeField());
		UpdateChallengeDetails();
	}
	void OnEnable()
	{

	}

	public void beginPopUp()
	{
		UpdateChallengeDetails();

		animator.SetBool("Show", true);
	}

	public void hidePopUp()
	{
		animator.SetBool("Show", false);
	}

	public void beginAndHidePopUp()
	{
		animator.SetBool("Show", true);

		StartCoroutine(DelayedHide(2.0f));
	}

	IEnumerator DelayedHide(float time)
	{
		float timer = time;

		// Counts down in 0.2 s unscaled steps, so 2 seconds takes ten waits and still passes while
		// the game is paused.
		while (timer > 0)
		{
			timer -= 0.2f;
			yield return CoroutineUtils.WaitForUnscaledSeconds(0.2f);
		}

		// Hides only if the base layer is in the Wait state; otherwise the pop-up is left as it
		// is.
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Wait"))
		{
			hidePopUp();
		}
	}
	/// <summary>
	/// Resets the state so that it is ccorrect for the start of a game
	/// </summary>
	public void resetState()
	{
		completedText.gameObject.SetActive(false);
		challengeDetailsTitle.SetActive(true);
		challengeDetailsStatus.SetActive(true);
		text.gameObject.SetActive(false);
		details.SetActive(true);
	}

	public void ShowCompleted()
	{
		challengeDetailsStatus.SetActive(false);
		challengeDetailsTitle.SetActive(false);

		text.SetKey(SingletonBase<GameManager>.Instance.CompletedSportsChallenge.titleKey, SingletonBase<GameManager>.Instance.CompletedSportsChallenge.titleReplaceStrings);
		text.gameObject.SetActive(true);

		completedText.gameObject.SetActive(true);
	}

	private IEnumerator UpdateTimeField()
    {
		while (SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel)
		{
			timerOn = true;

			SetTimerLabel();
			
			yield return CoroutineUtils.WaitForUnscaledSeconds(1f);
		}

		timerOn = false;

		UpdateChallengeDetails();
	}

	private bool SetTimerLabel()
	{
		DateTime currtime = SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
		// Once the next challenge time has passed, GameManager is asked to roll the challenge, and
		// the label is not touched on this tick.
		if(DateTime.Compare(SingletonBase<GameManager>.Instance.PlayerData.newSportsChallengeTime, currtime) < 0)
		{
			SingletonBase<GameManager>.Instance.UpdateDailySportsChallenge(false, -1);
			return true; //update rotation of challenges
		}

		if (SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel)
		{
			// The remaining span is formatted through a DateTime, and the check above keeps it
			// from being negative. 1 h 5 min 3 s shows as 01:05:03, and HH shows hours within a
			// single day.
			string timerString = new DateTime((SingletonBase<GameManager>.Instance.PlayerData.newSportsChallengeTime - currtime).Ticks).ToString("HH:mm:ss");
			challengeDetailsTimeText.GetComponent<LocalizedLabel>().SetKey("new_challenge_opens_in", new string[] { string.Empty });
			challengeDetailsTime.GetComponent<Text>().text = timerString;
		}

		return false;
	}

	public void UpdateChallengeDetails()
	{
		if (SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel == false)
		{
			challengeDetailsTimeText.transform.parent.gameObject.SetActive(false);
			challengeDetailsReward.transform.parent.gameObject.SetActive(true);

			// Make sure it is set to this challenge, and not the added challenge.
			challengeDetailsTitle.GetComponent<LocalizedLabel>().SetKey(SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.titleKey, SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.titleReplaceStrings);

			string[] strings = new string[] { SingletonBase<GameManager>.Instance.matchLength.ToString() };
			// Default goal text, which the end-condition loop below may replace.
			challengeDetailsStatus.GetComponent<LocalizedLabel>().SetKey("score_x_points", strings);
			
			foreach (Serializer.Mission.EndCondition endCondition in SingletonBase<GameManager>.Instance.CurrentSportsMission.endConditions)
			{
				// A goal-protection challenge shows the defend text only when it has a Timed
				// setting, and the scan stops at the first such condition.
				if (endCondition.type == Serializer.Mission.EndConditionType.ProtectGoal)
				{
					foreach (Serializer.Mission.MissionSetting setting in SingletonBase<GameManager>.Instance.CurrentSportsMission.missionSettings)
					{
						if (setting.type == Serializer.Mission.MissionSettingType.Timed) 
						{ 
							challengeDetailsStatus.GetComponent<LocalizedLabel>().SetKey("defend_your_goal");
						}
					}
					break;
				}
				else if(endCondition.type == Serializer.Mission.EndConditionType.CollectItems)
				{
					foreach (Serializer.Mission.MissionSetting setting in SingletonBase<GameManager>.Instance.CurrentSportsMission.missionSettings)
					{
						if (setting.type == Serializer.Mission.MissionSettingType.GoalsAreCollectItems)
						{
							// GoalsAreCollectItems takes precedence and ends the settings scan.
							// Each other setting before it sets the trophy text, so without one
							// the trophy text stands.
							challengeDetailsStatus.GetComponent<LocalizedLabel>().SetKey("score_x_goals_before", new string[] { endCondition.amountRequired.ToString() });
							break;
						}
						else
							challengeDetailsStatus.GetComponent<LocalizedLabel>().SetKey("collect_x_trophies", new string[] { endCondition.amountRequired.ToString() });
					}
				}
			}

			CoinIcon.enabled = true;

			challengeDetailsReward.GetComponent<Text>().text = SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.CoinRewardAward().ToString() + " X";
			CoinIcon.enabled = true;

			challengeDetailsStatus.SetActive(true);
		}
		else
		{
			// Starts the countdown only when one is not already running.
			if (timerOn == false)
			{
				StartCoroutine(UpdateTimeField());
			}
			challengeDetailsReward.transform.parent.gameObject.SetActive(false);
			challengeDetailsTimeText.transform.parent.gameObject.SetActive(true);

			text.gameObject.SetActive(false);
		}
	}
}
