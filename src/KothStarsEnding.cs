/*
 * Shows the star result at the end of a king-of-the-hill challenge. ShowStars must run first: it
 * records which of three stars are earned and which are newly gained. ShowStar1 to ShowStar3 then
 * reveal each earned star and flash the new ones. ShowAwards opens the reward popup only if an
 * award flag is still set.
 */
using UnityEngine;

public class KothStarsEnding : MonoBehaviour {

	public GameObject Star1;
	public GameObject Star2;
	public GameObject Star3;

	public GameObject RewardPopup;

	bool star1active = false;
	bool star2active = false;
	bool star3active = false;

	bool star1new = false;
	bool star2new = false;
	bool star3new = false;

	public void ShowStars(int stars, int newStars)
	{
		star1active = false;
		star2active = false;
		star3active = false;

		star1new = false;
		star2new = false;
		star3new = false;

		if (stars < 1)
			star1active = false;
		else
			star1active = true;
		if (stars < 2)
			star2active = false;
		else
			star2active = true;
		if (stars < 3)
			star3active = false;
		else
			star3active = true;

		// New stars are always the highest earned ones; for example, stars 3 with newStars 2 flags
		// stars 2 and 3. Any value other than 2 or 3, including 0, flags only the highest active
		// star, or star 1 if none is active.
		if (newStars == 3)
		{
			star1new = true;
			star2new = true;
			star3new = true;
		}
		else if (newStars == 2)
		{
			if (star3active)
			{
				star2new = true;
				star3new = true;
			}
			else
			{
				star1new = true;
				star2new = true;
			}
		}
		else
		{
			if (star3active)
				star3new = true;
			else if (star2active)
				star2new = true;
			else
				star1new = true;
		}
	}

	public void ShowStar1()
	{
		if (star1active)
		{
			Star1.SetActive(true);
		}
		if (star1new)
		{
			Star1.GetComponentInChildren<FlashWhite>().Flash();
		}
	}

	public void ShowStar2()
	{
		if (star2active)
		{
			Star2.SetActive(true);
		}
		if (star2new)
		{
			Star2.GetComponentInChildren<FlashWhite>().Flash();
		}
	}

	public void ShowStar3()
	{
		if (star3active)
		{
			Star3.SetActive(true);
		}
		if (star3new)
		{
			Star3.GetComponentInChildren<FlashWhite>().Flash();
		}
	}

	public void ShowAwards()
	{
		if (SingletonBase<GameManager>.Instance.kothChallengeManager.AwardCoins || SingletonBase<GameManager>.Instance.kothChallengeManager.AwardTickets || SingletonBase<GameManager>.Instance.kothChallengeManager.AwardUpgradePoints)
		{
			// Activating the popup runs its OnEnable, which builds the reward slots.
			RewardPopup.SetActive(true);
		}
	}
}
