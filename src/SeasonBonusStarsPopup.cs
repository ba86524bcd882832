/*
 * Popup whose ShowNextPopup destroys it and opens the season-began popup.
 */
using UnityEngine;

public class SeasonBonusStarsPopup : PopupBase
{
	public void ShowNextPopup()
	{
		Destroy(gameObject);
		MenuHandlerScript.ShowSeasonBeganPopup();
	}
}
