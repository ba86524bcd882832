/*
 * Each frame, rewrites a countdown label for a time-limited shop offer. The end time is the
 * player's saved start date plus 48 hours for the starter pack, or plus 96 hours for the
 * basketball pack. The time left is reduced to one localized unit and put into the "offer_ends_in"
 * format string. If both flags are set, the starter pack wins.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class IAPButtonHandler : MonoBehaviour
{
	[HideInInspector]
	public string flavorText;

	public Text offerEndsInText;

	public bool isStarterPack;

	public bool isBasketballPack;

    // Update is called once per frame
    void Update()
    {
	    if (offerEndsInText != null && isStarterPack)
	    {
		    DateTime starterpackendTime = SingletonBase<GameManager>.Instance.PlayerData.starterPackStartDate.AddHours(48);

		    DateTime now = DateTime.Now;

		    // Once the end time has passed, this span is negative.
		    TimeSpan timeLeft = starterpackendTime.Subtract(now);

		    offerEndsInText.text = SingletonBase<LocalizationManager>.Instance.GetFormattedString("offer_ends_in", TimeLeftInStringFormat(timeLeft));
	    }
	    else if (offerEndsInText != null && isBasketballPack)
	    {
		    DateTime starterpackendTime = SingletonBase<GameManager>.Instance.PlayerData.basketballPackStartDate.AddHours(96);

		    DateTime now = DateTime.Now;

		    TimeSpan timeLeft = starterpackendTime.Subtract(now);

		    offerEndsInText.text = SingletonBase<LocalizationManager>.Instance.GetFormattedString("offer_ends_in", TimeLeftInStringFormat(timeLeft));
	    }
    }

    /// <summary>
    /// Reports only the largest nonzero unit and drops the rest, so 1 day 5 hours gives "1 day" and
    /// 3 hours 59 minutes gives "3 hours". A zero or negative span gives an empty string, because
    /// every component is then zero or below.
    /// </summary>
    private string TimeLeftInStringFormat(TimeSpan ts)
    {
	    if (ts.Days > 0)
	    {
		    if (ts.Days == 1)
		    {
			    return "1 " + SingletonBase<LocalizationManager>.Instance.GetString("day");
		    }

		    return ts.Days + " " + SingletonBase<LocalizationManager>.Instance.GetString("days");
	    }

	    if (ts.Hours > 0)
	    {
		    if (ts.Hours == 1)
		    {
			    return "1 " + SingletonBase<LocalizationManager>.Instance.GetString("hour");
		    }

		    return ts.Hours + " " + SingletonBase<LocalizationManager>.Instance.GetString("hours");
	    }

	    if (ts.Minutes > 0)
	    {
		    if (ts.Minutes == 1)
		    {
			    return "1 " + SingletonBase<LocalizationManager>.Instance.GetString("minute");
		    }

		    return ts.Minutes + " " + SingletonBase<LocalizationManager>.Instance.GetString("minutes");
	    }

	    if (ts.Seconds > 0)
	    {
		    if (ts.Seconds == 1)
		    {
			    return "1 " + SingletonBase<LocalizationManager>.Instance.GetString("second");
		    }

		    return ts.Seconds + " " + SingletonBase<LocalizationManager>.Instance.GetString("seconds");
	    }

	    return string.Empty;

    }
}
