/*
 * Runs the season ladder screen through the menu lifecycle hooks. On entering, it hands its
 * templates and onboarding objects to the ladder view, populates it, and starts a countdown that
 * refreshes the season-end text every real-time second. Once entered, it scrolls to the player's
 * entry and then shows any pending gifts. On exit, the countdown flag is cleared and the
 * onboarding bubbles move back under AnimatedToRight; after the exit completes, the view is
 * cleared and disabled. The league popup sits under the menu's parent while open and returns under
 * the menu when closed.
 */
using Analytics;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class LadderMenu : MenuScreenBase
{
	public GameObject LeaguePopUp;

	public GameObject[] Leagues;

	public GameObject CarObjectTemplate;

	public GameObject SelfTemplate;

	public GameObject RedRivalTemplate;

	public GameObject FriendTemplate;

	public LadderScrollView LadderView;

	public GameObject[] Flags;

	public GameObject[] Titles;

	public Text SeasonEndsIn;

	public Text Title;

	public GameObject OnBoardingBubble1;

	public GameObject OnBoardingBubble2;

	public GameObject OnBoardingBubble3;

	public GameObject Contents;

	public Button OnBoardingOKButton;

	public Image LadderRewardButtonImage;

	public GameObject FacebookLoadingIcon;

	public GameObject AnimatedToRight;

	public GameObject P1Button;

	/// <summary>
	/// Loop condition for UpdateTime; clearing it in WillExitMenu ends the coroutine at its next
	/// one-second check.
	/// </summary>
	private bool updateTime = true;

	public override void WillEnterMenu()
	{
		base.WillEnterMenu();
		InitializeView();
		LadderView.enabled = true;
		updateTime = true;
		StartCoroutine(UpdateTime());
		UpdateTitle();
		// Players in game phase 2 or lower do not get this button.
		if (SingletonBase<GameManager>.Instance.PlayerData.gamePhase <= 2)
		{
			P1Button.SetActive(false);
		}
	}

	public override void WillExitMenu()
	{
		base.WillExitMenu();
		updateTime = false;
		OnBoardingBubble1.transform.SetParent(AnimatedToRight.transform);
		OnBoardingBubble2.transform.SetParent(AnimatedToRight.transform);
		OnBoardingBubble3.transform.SetParent(AnimatedToRight.transform);
	}

	public override void DidExitMenu()
	{
		base.DidExitMenu();
		LadderView.Clear();
		LadderView.enabled = false;
		OnBoardingBubble3.SetActive(false);
	}

	public override void DidEnterMenu()
	{
		base.DidEnterMenu();
		if (SingletonBase<GameManager>.Instance.shownGiftTicketPopup)
		{
			// Random.Range with integers excludes 10, so on about 1 visit in 10 an already-set
			// flag is cleared.
			SingletonBase<GameManager>.Instance.shownGiftTicketPopup = ((UnityEngine.Random.Range(0, 10) != 1) ? true : false);
		}
		// The gift popup is considered only after the scroll toward the player's entry finishes.
		LadderView.MoveTowardsSelf(DidMoveTowardSelf);
		if (!MenuHandlerScript.Sidebar.activeInHierarchy)
		{
			MenuHandlerScript.Sidebar.SetActive(true);
		}
	}

	private void DidMoveTowardSelf()
	{
		if (SingletonBase<FacebookManager>.Instance.giftsenders != null && SingletonBase<FacebookManager>.Instance.giftsenders.Count > 0)
		{
			Popup giftPopup = MenuHandlerScript.GetPopup(Popups.FacebookGift);
			giftPopup.Init(SingletonBase<LocalizationManager>.Instance.GetString("your_friends_have_sent_you_these_gifts"), string.Empty, string.Empty, string.Empty, string.Empty, null, default(Vector2), delegate
			{
				giftPopup.Hide();
			});
			MenuHandlerScript.ShowPopup(giftPopup, false);
		}
	}

	private void InitializeView()
	{
		// All references must be set before PopulateView, which builds the ladder from them.
		LadderView.CarTemplate = CarObjectTemplate;
		LadderView.Leagues = Leagues;
		LadderView.Flags = Flags;
		LadderView.SelfTemplate = SelfTemplate;
		LadderView.RedRivalTemplate = RedRivalTemplate;
		LadderView.FriendTemplate = FriendTemplate;
		LadderView.Titles = Titles;
		LadderView.OnBoardingBubble1 = OnBoardingBubble1;
		LadderView.OnBoardingBubble2 = OnBoardingBubble2;
		LadderView.OnBoardingBubble3 = OnBoardingBubble3;
		LadderView.OnBoardingOKButton = OnBoardingOKButton;
		LadderView.Contents = Contents;
		LadderView.FacebookLoadingIcon = FacebookLoadingIcon;
		LadderView.PopulateView();
	}

	public void OnClickSeasonRewards()
	{
		LeaguePopUp.transform.SetParent(base.transform.parent);
		LeaguePopUp.SetActive(true);
	}

	public void OnClickClosePopUp()
	{
		LeaguePopUp.SetActive(false);
		LeaguePopUp.transform.SetParent(base.transform);
	}

	public void OnClickTrophy()
	{
		LeaguePopUp.SetActive(false);
		LeaguePopUp.transform.SetParent(base.transform);
		MenuHandlerScript.TransitionToNextScreen(Menus.MissionSelection);
	}

	private IEnumerator UpdateTime()
	{
		while (updateTime)
		{
			TimeSpan ts = SingletonBase<LeagueManager>.Instance.CurrentSeasonEndDate - SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
			SeasonEndsIn.text = TimeLeftInStringFormat(ts);
			// A real-time wait keeps the countdown ticking when the time scale is changed.
			yield return new WaitForSecondsRealtime(1f);
		}
	}

	private void UpdateTitle()
	{
		Title.text = SingletonBase<LocalizationManager>.Instance.GetFormattedString("season_placings", new string[]
		{
			SingletonBase<LeagueManager>.Instance.CurrentSeason.ToString()
		});
	}

	/// <summary>
	/// Reports only the largest nonzero unit, using the singular form for exactly 1. With 2 days 5
	/// hours it returns the ends_in text, "2" and the days string; with 0 days 1 hour 30 minutes it
	/// returns the hour form. A zero or past span has no positive component and yields an empty
	/// string.
	/// </summary>
	private string TimeLeftInStringFormat(TimeSpan ts)
	{
		if (ts.Days > 0)
		{
			if (ts.Days == 1)
			{
				return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " 1 " + SingletonBase<LocalizationManager>.Instance.GetString("day");
			}
			return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " " + ts.Days + " " + SingletonBase<LocalizationManager>.Instance.GetString("days");
		}
		if (ts.Hours > 0)
		{
			if (ts.Hours == 1)
			{
				return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " 1 " + SingletonBase<LocalizationManager>.Instance.GetString("hour");
			}
			return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " " + ts.Hours + " " + SingletonBase<LocalizationManager>.Instance.GetString("hours");
		}
		if (ts.Minutes > 0)
		{
			if (ts.Minutes == 1)
			{
				return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " 1 " + SingletonBase<LocalizationManager>.Instance.GetString("minute");
			}
			return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " " + ts.Minutes + " " + SingletonBase<LocalizationManager>.Instance.GetString("minutes");
		}
		if (ts.Seconds > 0)
		{
			if (ts.Seconds == 1)
			{
				return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " 1 " + SingletonBase<LocalizationManager>.Instance.GetString("second");
			}
			return SingletonBase<LocalizationManager>.Instance.GetString("ends_in") + " " + ts.Seconds + " " + SingletonBase<LocalizationManager>.Instance.GetString("seconds");
		}
		return string.Empty;
	}
}
