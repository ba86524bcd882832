/*
 * Shows the rewards earned in a king-of-the-hill challenge and pays them out when the player
 * confirms. On enable it reads the coin, ticket and upgrade-point award flags from the challenge
 * manager, moves the item slots into the layout matching how many rewards there are, and fills the
 * slots in random order. If the league is active, it also shows a trophy and a league or star
 * message. SetItem both fills a slot and adds to the private totals. OnClickOK later grants those
 * totals, clears the award flags and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class KothRewardPopupScript : MonoBehaviour {

	public GameObject Layout1Item;
	public GameObject Layout2Items;
	public GameObject Layout3Items;

	public Sprite Gold;
	public Sprite Tickets;
	public Sprite SmallGold;
	public Sprite SmallTickets;
	public Sprite SmallUpgrade;

	public GameObject Item1;
	public GameObject Item2;
	public GameObject Item3;

	public Text kothText;
	public Image Trophy;

	/// <summary>
	/// Running totals built by SetItem during OnEnable and paid out by OnClickOK; they are reset on
	/// each enable so that reopening the popup does not pay twice.
	/// </summary>
	private int coinsGiven = 0;
	private int upgradePointsGiven = 0;
	private int upgradeChar = 0;
	private int ticketsGiven = 0;

	// Use this for initialization
	void OnEnable () 
	{
		coinsGiven = 0;
		upgradePointsGiven = 0;
		upgradeChar = 0;
		ticketsGiven = 0;

		int n = 0;
		// Reward codes: 1 is coins, 2 is tickets, 3 is upgrade points. n always equals
		// rewards.Count.
		List<int> rewards = new List<int>();
		if (SingletonBase<GameManager>.Instance.kothChallengeManager.AwardCoins)
		{
			n++;
			rewards.Add(1);
		}
		if (SingletonBase<GameManager>.Instance.kothChallengeManager.AwardTickets)
		{
			n++;
			rewards.Add(2);
		}
		if (SingletonBase<GameManager>.Instance.kothChallengeManager.AwardUpgradePoints)
		{
			n++;
			rewards.Add(3);
		}

		if (n == 1)
		{
			// Each item is reparented into its layout's slot and zeroed so that it sits at the
			// slot's origin. Slots not needed for this count are hidden.
			Item1.transform.parent = Layout1Item.transform.GetChild(0);
			Item1.transform.localPosition = Vector3.zero;
			Item1.SetActive(true);
			Item2.SetActive(false);
			Item3.SetActive(false);
		}
		else if (n == 2)
		{
			Item1.transform.parent = Layout2Items.transform.GetChild(0);
			Item2.transform.parent = Layout2Items.transform.GetChild(1);
			Item1.transform.localPosition = Vector3.zero;
			Item2.transform.localPosition = Vector3.zero;
			Item1.SetActive(true);
			Item2.SetActive(true);
			Item3.SetActive(false);
		}
		else 
		{
			Item1.transform.parent = Layout3Items.transform.GetChild(0);
			Item2.transform.parent = Layout3Items.transform.GetChild(1);
			Item3.transform.parent = Layout3Items.transform.GetChild(2);
			Item1.transform.localPosition = Vector3.zero;
			Item2.transform.localPosition = Vector3.zero;
			Item3.transform.localPosition = Vector3.zero;
			Item1.SetActive(true);
			Item2.SetActive(true);
			Item3.SetActive(true);
		}

		if (SingletonBase<LeagueManager>.Instance.Active)
		{
			kothText.transform.parent.localScale = Vector3.zero;
			kothText.transform.parent.gameObject.SetActive(true);
			Trophy.sprite = Resources.Load<Sprite>("Bobblehead/Trophy" + SingletonBase<LeagueManager>.Instance.GetRankNameKey(-1, false));
			// If the current rank's stars are fewer than the stars just added, the player is told
			// they reached the rank; for example, 1 star with 2 added gives the league message.
			// Otherwise the number of stars gained is shown.
			if (SingletonBase<LeagueManager>.Instance.GetCurrentRankStars(-1) < SingletonBase<GameManager>.Instance.starsAddedLastTime)
				kothText.text = SingletonBase<LocalizationManager>.Instance.GetFormattedString("you_hit_x_league", new string[] {SingletonBase<LeagueManager>.Instance.GetRankNameKey(-1, false)});
			else
				kothText.text = SingletonBase<LocalizationManager>.Instance.GetFormattedString("plus_x_stars_gained", new string[] {SingletonBase<GameManager>.Instance.starsAddedLastTime.ToString()});
		}

		// Fills slots 1, 2, 3 in order, each with a reward drawn at random from those left.
		// Random.Range with int arguments excludes the upper bound, so rint is always a valid
		// index.
		int i = 1;
		while (rewards.Count > 0)
		{
			int rint = Random.Range(0, rewards.Count);
			SetItem(i, rewards[rint]);
			rewards.RemoveAt(rint);
			i++;
		}
	}

	/// <summary>
	/// n is the slot number from 1 to 3. The item's children are used by index: 1 is the amount
	/// text, 2 is the small icon and 3 is the large icon.
	/// </summary>
	void SetItem(int n, int data)
	{
		GameObject Item = null;
		if (n == 1) Item = Item1;
		if (n == 2) Item = Item2;
		if (n == 3) Item = Item3;

		Sprite BigSprite = null;
		Sprite SmallSprite = null;
		string amount = string.Empty;

		// coins
		if (data == 1)
		{
			BigSprite = Gold;
			SmallSprite = SmallGold;
			// Coins are fixed at 5 * 15, which is 75 per award.
			amount = 5 * 15 + "";
			coinsGiven += 5 * 15;
		}
		// tickets
		else if (data == 2)
		{
			BigSprite = Tickets;
			SmallSprite = SmallTickets;
			amount = 2 + "";
			ticketsGiven += 2;
		}
		// upgrade points
		else
		{
			int i = 0;
			// Set to 3 before the lookup. When no character is returned, the slot falls back to 2
			// tickets, but this stays 3. OnClickOK then sets kothUpgradePoints without crediting
			// any character, because upgradeChar is -1.
			upgradePointsGiven = 3;
			// Returns a character id, or -1 for none, and passes back through i the number of
			// points to grant.
			int forFun = SingletonBase<GameManager>.Instance.GetCharIdForUpgrades(3, out i);
			upgradeChar = forFun;
			if (forFun != -1)
			{
				BigSprite = Resources.Load<Sprite>("Character Portraits/character_portrait_" + forFun + "_blue");
				amount = i + "";
				SmallSprite = SmallUpgrade;
				upgradePointsGiven = i;
			}
			else
			{
				BigSprite = Tickets;
				amount = 2 + "";
				SmallSprite = SmallTickets;
				ticketsGiven += 2;
			}
		}

		Item.transform.GetChild(2).GetComponent<Image>().sprite = SmallSprite;
		Item.transform.GetChild(2).GetComponent<Image>().SetNativeSize();
		Item.transform.GetChild(1).GetComponent<Text>().text = "x " + amount;
		Item.transform.GetChild(3).GetComponent<Image>().sprite = BigSprite;
		Item.transform.GetChild(3).GetComponent<Image>().SetNativeSize();
	}

	public void OnClickOK()
	{
		// The popup is hidden before the rewards are applied, and OnEnable recalculates everything
		// the next time it opens.
		gameObject.SetActive(false);
	// give the goodies

		// tickets
		if (ticketsGiven > 0)
		{
			SingletonBase<GameManager>.Instance.PlayerData.tickets += ticketsGiven;
			SingletonBase<GameManager>.Instance.PlayerData.kothTickets = true;
		}
		// coins
		if (coinsGiven > 0)
		{
			SingletonBase<GameManager>.Instance.PlayerData.coins += coinsGiven;
			SingletonBase<GameManager>.Instance.AddCoins(coinsGiven);
			SingletonBase<GameManager>.Instance.PlayerData.kothCoins = true;
		}
		// upgrade points
		if (upgradePointsGiven > 0)
		{
			if (upgradeChar != -1)
			{
				// Upgrade points are stored under the character id minus one; for example,
				// character 4 is credited at key 3. A missing key is created with this award as
				// its first value.
				if (SingletonBase<GameManager>.Instance.PlayerData.characterUpgradePoints.ContainsKey(upgradeChar - 1))
				{
					SingletonBase<GameManager>.Instance.PlayerData.characterUpgradePoints[upgradeChar - 1] += upgradePointsGiven;
				}
				else
				{
					SingletonBase<GameManager>.Instance.PlayerData.characterUpgradePoints.Add(upgradeChar - 1, upgradePointsGiven);
				}
			}
			SingletonBase<GameManager>.Instance.PlayerData.kothUpgradePoints = true;
		}
		// Clearing the flags means KothStarsEnding.ShowAwards will not reopen the popup for the
		// same rewards.
		SingletonBase<GameManager>.Instance.kothChallengeManager.AwardCoins = false;
		SingletonBase<GameManager>.Instance.kothChallengeManager.AwardTickets = false;
		SingletonBase<GameManager>.Instance.kothChallengeManager.AwardUpgradePoints = false;
		SingletonBase<GameManager>.Instance.SaveGame();
	}

	public void Flash()
	{
		// Flashes the large icon (child 3) of each slot that is visible, so hidden slots from
		// smaller layouts are skipped.
		if (Item1.activeInHierarchy)
		{
			Item1.transform.GetChild(3).GetComponentInChildren<FlashWhite>().Flash();
		}
		if (Item2.activeInHierarchy)
		{
			Item2.transform.GetChild(3).GetComponentInChildren<FlashWhite>().Flash();
		}
		if (Item3.activeInHierarchy)
		{
			Item3.transform.GetChild(3).GetComponentInChildren<FlashWhite>().Flash();
		}
	}

	public void FlashTrophy()
	{
		if (Trophy.gameObject.activeInHierarchy)
		{
			Trophy.GetComponentInChildren<FlashWhite>().Flash();
		}
	}
}
