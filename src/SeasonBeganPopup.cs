/*
 * Popup shown when a season starts. Start puts the current season number in the title and the
 * localized name from GetRankNameKey(-1, false) in the description. If last season's rank key is
 * "bronze", the description is replaced with a message to win 5 challenges in the bronze league.
 * ClosePopup spawns the FacebookSeasonEnd prefab beside this popup and destroys the popup.
 */
using UnityEngine.UI;
using UnityEngine;

public class SeasonBeganPopup : PopupBase
{
	public Text title;

	public Text description;

	public GameObject FacebookSeasonEnd;

	// Use this for initialization
	void Start()
	{
		title.text = SingletonBase <LocalizationManager>.Instance.GetFormattedString("season_x_has_begun", 
			new []{SingletonBase <LeagueManager>.Instance.CurrentSeason.ToString()});
		description.text = SingletonBase <LocalizationManager>.Instance.GetFormattedString("bonus_star_headstart", 
			new []{SingletonBase <LocalizationManager>.Instance.GetString(SingletonBase<LeagueManager>.Instance.GetRankNameKey(-1, false))});

		// Replaces the description set above; the challenge count 5 is passed as the first format
		// argument.
		if (SingletonBase<LeagueManager>.Instance.GetLastSeasonRankNameKey() == "bronze")
		{
			description.text = SingletonBase <LocalizationManager>.Instance.GetFormattedString("win_x_challenges_in_y_league", 
			                                                                                  new []{5.ToString(),
				                                                                                  SingletonBase <LocalizationManager>.Instance.GetString("bronze")});
		}
	}
	
	public void ClosePopup()
	{
		// The clone is parented to this popup's parent before this object is destroyed, so it
		// stays in the same UI hierarchy.
		GameObject GObj = Instantiate(FacebookSeasonEnd);
		GObj.transform.SetParent(transform.parent);

		Destroy(gameObject);
	}
}
