/*
 * Popup announcing the chest earned last season; the title names the rank for
 * starsEarnedLastSeason. Clicking disables the button, flashes and fires the "Clicked" trigger,
 * then after 0.15 s opens the reward-claim popup.
 */
using UnityEngine.UI;
using UnityEngine;

public class SeasonChestPopup : PopupBase
{
	public Text title;

	public Button ChestButton;
	
	// Use this for initialization
	void Start()
	{
		title.text = SingletonBase <LocalizationManager>.Instance.GetFormattedString("you_have_earned_x_chest", new []{
				SingletonBase <LocalizationManager>.Instance.GetString(SingletonBase<LeagueManager>.Instance.GetRankNameKey(SingletonBase<LeagueManager>.Instance.starsEarnedLastSeason, false))
		});
	}

	public void ShowNextPopup()
	{
		GetComponent<AnimationControlScript>().FlashWhiteRedirect();

		ChestButton.interactable = false;
		GetComponent<Animator>().SetTrigger("Clicked");
		// Invoked by name after a delay so the Clicked animation starts first; renaming
		// ShowNextPopupNow would silently stop the transition.
		Invoke("ShowNextPopupNow",0.15f);

	}

	void ShowNextPopupNow()
	{
		Destroy(gameObject);
		MenuHandlerScript.ShowRewardClaimPopup();
	}
}
