/*
 * Logs the player's choice between two sports as an analytics event, marks the vote guide as seen
 * and returns to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (RectTransform))]
public class VoteForNewSportMenu : MenuScreenBase 
{
	public void OnClickOption1()
	{
		// Both options log under the same key and differ only in value.
		AnalyticsController.Event("Voted", null, new Dictionary<string, string>(){{"New Sport 1","Boxing"}});
		_gman.PlayerData.seenGuideItems.Add("BoxingBasketballVote");
		MenuHandlerScript.TransitionToNextScreen(Utils.Menus.Main);
	}

	public void OnClickOption2()
	{
		AnalyticsController.Event("Voted", null, new Dictionary<string, string>(){{"New Sport 1","Basketball"}});
		_gman.PlayerData.seenGuideItems.Add("BoxingBasketballVote");
		MenuHandlerScript.TransitionToNextScreen(Utils.Menus.Main);
	}
}
