/*
 * Debug panel for the league and date systems. Start wires each button to a lambda that passes a
 * fixed integer code to OnClick, where a switch changes GameManager or LeagueManager state. Update
 * mirrors that state into the Text fields each frame and rebuilds GameManager.currentTime from the
 * year, month and day fields, so the date buttons take effect through Update. Codes 5, 11 and 15
 * get no listener in Start and run only if OnClick is called some other way.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionTestingMenu : MonoBehaviour
{
	public Button AddStars;
	public Button ResetStars;
	public Button EndSeason;
	public Button ResetSeasons;
	public Button ResetLeagueSystemOnboarding;
	public Button ResetRankSeen;
	public Button Year;
	public Button Month;
	public Button Day;
	public Button ClaimRewards;
	public Button ChallengeAI;
	public Button StarOnboardingButton;
	public Button SuperstarOnboardingButton;
	public GameObject AllContainer;

	public Text YearText;
	public Text MonthText;
	public Text DayText;
	public Button ResetTime;
	public Text ShowOnBoarding;
	public Text Stars;
	public Text Rank;
	public Text CurrentSeasonNumber;
	public Text CurrentSeasonEnd;
	public Text UnclaimedRewardText;
	public Text AIDiff;
	public Text StarOnboarding;
	public Text SuperstarOnboarding;
	public Button UseNotifications;

	public void Start()
	{
		// Each lambda hard-codes its case number, so renumbering a case in OnClick means changing
		// the matching lambda here.
		AddStars.onClick.AddListener(() =>
		{
			OnClick(0);
		});

		ResetStars.onClick.AddListener(() =>
		{
			OnClick(1);
		});

		EndSeason.onClick.AddListener(() =>
		{
			OnClick(2);
		});

		ResetSeasons.onClick.AddListener(() =>
		{
			OnClick(3);
		});

		ResetLeagueSystemOnboarding.onClick.AddListener(() =>
		{
			OnClick(4);
		});

		Year.onClick.AddListener(() =>
		{
			OnClick(6);
		});

		Month.onClick.AddListener(() =>
		{
			OnClick(7);
		});

		Day.onClick.AddListener(() =>
		{
			OnClick(8);
		});

		ResetTime.onClick.AddListener(() =>
		{
			OnClick(9);
		});

		ClaimRewards.onClick.AddListener(() =>
		{
			OnClick(10);
		});

		ChallengeAI.onClick.AddListener(() =>
		{
			OnClick(12);
		});

		StarOnboardingButton.onClick.AddListener(() =>
		{
			OnClick(13);
		});

		SuperstarOnboardingButton.onClick.AddListener(() =>
		{
			OnClick(14);
		});

		UseNotifications.onClick.AddListener(() =>
		{
			OnClick(16);
		});

		// Seeds the editable date from server or device time, so the first Update builds
		// currentTime from today.
		System.DateTime date = SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
		SingletonBase<GameManager>.Instance.currentYear = date.Year;
		SingletonBase<GameManager>.Instance.currentMonth = date.Month;
		SingletonBase<GameManager>.Instance.currentDay = date.Day;
	}

	public void OnClick(int btn)
	{
		switch (btn)
		{
			case 0:
				SingletonBase<LeagueManager>.Instance.AddStar();
				break;
			
			case 1:
				SingletonBase<GameManager>.Instance.PlayerData.currentLeagueStars = 0;
				break;
			
			case 2:
				SingletonBase<LeagueManager>.Instance.ForceUpdate();
				break;
			
			// Full season reset: zero stars, set lastSeenStars to -1, restart the season at
			// LeagueSystemStartDate, and set the date back to now. currentTime is also set
			// directly, so ForceUpdate runs with the reset date instead of waiting for the next
			// Update.
			case 3:
				SingletonBase<GameManager>.Instance.PlayerData.currentLeagueStars = 0;
				SingletonBase<GameManager>.Instance.PlayerData.lastSeenStars = -1;
				SingletonBase<GameManager>.Instance.PlayerData.seasonStartDate = SingletonBase<GameManager>.Instance.LeagueSystemStartDate;
				System.DateTime date = SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
				SingletonBase<GameManager>.Instance.currentYear = date.Year;
				SingletonBase<GameManager>.Instance.currentMonth = date.Month;
				SingletonBase<GameManager>.Instance.currentDay = date.Day;
				SingletonBase<GameManager>.Instance.currentTime = new System.DateTime(SingletonBase<GameManager>.Instance.currentYear, SingletonBase<GameManager>.Instance.currentMonth, SingletonBase<GameManager>.Instance.currentDay);

				SingletonBase<LeagueManager>.Instance.ForceUpdate();
				break;
			
			case 4:
				SingletonBase<GameManager>.Instance.PlayerData.showLeagueOnBoarding = true;
				break;
			
			case 5:
				SingletonBase<GameManager>.Instance.PlayerData.lastSeenStars = -1;
				break;
			
			// The year has no upper bound.
			case 6:
				SingletonBase<GameManager>.Instance.currentYear++;
				break;
			
			// Wraps from 12 back to 1 without advancing the year, so December plus one gives
			// January of the same year.
			case 7:
				SingletonBase<GameManager>.Instance.currentMonth++;
				if (SingletonBase<GameManager>.Instance.currentMonth > 12)
					SingletonBase<GameManager>.Instance.currentMonth = 1;
				
				break;
			
			case 8:
				// Example: February 28 in a non-leap year becomes 29, which is greater than 28, so
				// the day returns to 1; the month does not advance.
				SingletonBase<GameManager>.Instance.currentDay++;
				// Day wraps after the last day of the current month.
				if (SingletonBase<GameManager>.Instance.currentDay > System.DateTime.DaysInMonth(SingletonBase<GameManager>.Instance.currentYear, SingletonBase<GameManager>.Instance.currentMonth))
					SingletonBase<GameManager>.Instance.currentDay = 1;

				break;
			
			// Sets only the three date fields; currentTime follows on the next Update.
			case 9:
				System.DateTime now = SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
				SingletonBase<GameManager>.Instance.currentYear = now.Year;
				SingletonBase<GameManager>.Instance.currentMonth = now.Month;
				SingletonBase<GameManager>.Instance.currentDay = now.Day;
				break;
			
			case 10:
				SingletonBase<LeagueManager>.Instance.ClaimRewards();
				break;
			
			case 11:
				gameObject.SetActive(false);
				break;
			
			case 12:
				// Cycles through 0 to 30: 30 plus one becomes 0.
				SingletonBase<GameManager>.Instance.PlayerData.AIDifficultyChallenges++;
				if (SingletonBase<GameManager>.Instance.PlayerData.AIDifficultyChallenges > 30)
					SingletonBase<GameManager>.Instance.PlayerData.AIDifficultyChallenges = 0;

				break;

			case 13:
				SingletonBase<GameManager>.Instance.PlayerData.showStarOnboarding = !SingletonBase<GameManager>.Instance.PlayerData.showStarOnboarding;
				break;

			case 14:
				SingletonBase<GameManager>.Instance.PlayerData.showSuperstarOnboarding = !SingletonBase<GameManager>.Instance.PlayerData.showSuperstarOnboarding;
				break;

            case 15:
                AllContainer.SetActive(!AllContainer.activeInHierarchy);
                break;

			case 16:
				SingletonBase<GameManager>.Instance.PlayerData.pushNotificationPermissionAsked = !SingletonBase<GameManager>.Instance.PlayerData.pushNotificationPermissionAsked;
				break;
		}
	}

	void Update()
	{
		ShowOnBoarding.text = SingletonBase<GameManager>.Instance.PlayerData.showLeagueOnBoarding.ToString();
		Stars.text = SingletonBase<LeagueManager>.Instance.GetCurrentRankStars().ToString();
		Rank.text = ((LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank()).ToString();
		CurrentSeasonNumber.text = SingletonBase<LeagueManager>.Instance.CurrentSeason.ToString();
		CurrentSeasonEnd.text = SingletonBase<GameManager>.Instance.PlayerData.seasonStartDate.AddDays(SingletonBase<GameManager>.Instance.SeasonLength).ToString();
		// Clamps the day after a month or year change. For example, day 31 with the month moved to
		// April becomes 30. Without this, the DateTime constructor below would throw on an invalid
		// day.
		SingletonBase<GameManager>.Instance.currentDay = Mathf.Min(SingletonBase<GameManager>.Instance.currentDay, System.DateTime.DaysInMonth(SingletonBase<GameManager>.Instance.currentYear, SingletonBase<GameManager>.Instance.currentMonth));
		YearText.text = SingletonBase<GameManager>.Instance.currentYear.ToString();
		MonthText.text = SingletonBase<GameManager>.Instance.currentMonth.ToString();
		DayText.text = SingletonBase<GameManager>.Instance.currentDay.ToString();

		// A negative unclaimedReward means there is nothing to claim.
		if (SingletonBase<GameManager>.Instance.PlayerData.unclaimedReward < 0)
			UnclaimedRewardText.text = "No rewards";
		else
			UnclaimedRewardText.text = SingletonBase<GameManager>.Instance.PlayerData.unclaimedReward.ToString();

		// Rebuilt each frame from the three fields at midnight, so date edits reach GameManager
		// while this component updates.
		SingletonBase<GameManager>.Instance.currentTime = new System.DateTime(SingletonBase<GameManager>.Instance.currentYear, SingletonBase<GameManager>.Instance.currentMonth, SingletonBase<GameManager>.Instance.currentDay);

		AIDiff.text = SingletonBase<GameManager>.Instance.PlayerData.AIDifficultyChallenges.ToString();

		SuperstarOnboarding.text = SingletonBase<GameManager>.Instance.PlayerData.showSuperstarOnboarding.ToString();
		StarOnboarding.text = SingletonBase<GameManager>.Instance.PlayerData.showStarOnboarding.ToString();

		// Looks up the first Text under the button every frame to show the current flag.
		UseNotifications.GetComponentInChildren<Text>().text = "Push Notifications Asked (iOS): " + SingletonBase<GameManager>.Instance.PlayerData.pushNotificationPermissionAsked.ToString();
	}

}
