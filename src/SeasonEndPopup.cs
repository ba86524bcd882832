/*
 * Popup announcing the end of the previous season, shown as CurrentSeason minus one. It names the
 * league reached unless that was bronze, and plays a cheer. ShowNextPopup reads six reward values
 * from LeagueManager and opens the season-began popup when all are zero, otherwise the chest
 * popup.
 */
using UnityEngine.UI;
using UnityEngine;

public class SeasonEndPopup : PopupBase
{
	private int GoldReward;
	private int TicketReward;
	private int UpgradeReward;
	private int UpgradeChar;
	private int LevelReward;
	private int CharReward;

	public Text title;

	public Text description;
	
	// Use this for initialization
	void Start()
	{
		// Example: CurrentSeason 4 formats "season_x_is_over" with "3".
		title.text = SingletonBase <LocalizationManager>.Instance.GetFormattedString("season_x_is_over", 
				new []{(SingletonBase <LeagueManager>.Instance.CurrentSeason-1).ToString()});

		if (SingletonBase <LeagueManager>.Instance.GetLastSeasonRankNameKey() != "bronze")
		{
			description.text = SingletonBase <LocalizationManager>.Instance.GetFormattedString("you_made_it_to_x_league", 
				new []{SingletonBase <LeagueManager>.Instance.GetLastSeasonRankNameKey()});
		}
		else
		{
			// A bronze finish gets an empty description.
			description.text = string.Empty;
		}

		SingletonBase <AudioManager>.Instance.FXPlayOneShot("SeasonOverCheer", 1,1,0f, true);
	}
	
	public void ShowNextPopup()
	{
        // The out parameters overwrite all six reward fields on each call.
        SingletonBase <LeagueManager>.Instance.GetRewards(out GoldReward, out TicketReward, out UpgradeReward, out UpgradeChar, out LevelReward, out CharReward);


        //If there are no chests to give, go straight to the season began popup
		if(GoldReward == 0 && TicketReward == 0 && UpgradeReward == 0 && UpgradeChar == 0 && LevelReward == 0 && CharReward == 0)
		{
			Destroy(gameObject);
			MenuHandlerScript.ShowSeasonBeganPopup();
		}
		else
		{
			Destroy(gameObject);
			MenuHandlerScript.ShowSeasonChestPopup();
		}
	}
}
