/*
 * Shows the player's league standing as a star-progress text, a trophy sprite and a chest sprite,
 * all picked by rank. It draws once at Start and then polls each frame, redrawing whenever the
 * player's current league star count differs from the cached count. With seasonEnded set, it shows
 * the rank reached from last season's stars instead of the current rank.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueStatus : MonoBehaviour
{
	public Text leagueStarAmount;
	public Image trophy;
	public Image chest;
	public bool seasonEnded;

	/// <summary>
	/// Last star count drawn; Update compares it against PlayerData each frame to decide whether to
	/// redraw.
	/// </summary>
	int stars = -2;

	// Use this for initialization
	void Start()
	{
		UpdateTrophyAndStars();
	}

	// Update is called once per frame
	void Update()
	{
		if (SingletonBase<GameManager>.Instance.PlayerData.currentLeagueStars != stars)
			UpdateTrophyAndStars();
	}

	void UpdateTrophyAndStars()
	{
		// The cache always tracks current stars, even in seasonEnded mode, so a last-season
		// display refreshes only when current stars change.
		stars = SingletonBase<GameManager>.Instance.PlayerData.currentLeagueStars;

		LeagueManager.Ranks rank;
		if (seasonEnded)
		{
			// Text reads "stars within rank/stars required for that rank", for example "3/5"; for
			// Superstar the next branch overwrites it with the bare count.
			if (leagueStarAmount != null)
				leagueStarAmount.text = SingletonBase<LeagueManager>.Instance.GetLastSeasonRankStars() + "/" + SingletonBase<LeagueManager>.Instance.GetRequiredStars((LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank(SingletonBase<LeagueManager>.Instance.starsEarnedLastSeason));


			rank = (LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank(SingletonBase<LeagueManager>.Instance.starsEarnedLastSeason);
			if (rank == LeagueManager.Ranks.Superstar)
			{
				if (leagueStarAmount != null)
					leagueStarAmount.text = SingletonBase<LeagueManager>.Instance.GetLastSeasonRankStars().ToString();
			}
		}
		else
		{
			if (leagueStarAmount != null)
				leagueStarAmount.text = SingletonBase<LeagueManager>.Instance.GetCurrentRankStars() + "/" + SingletonBase<LeagueManager>.Instance.GetRequiredStars((LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank());

			rank = (LeagueManager.Ranks)SingletonBase<LeagueManager>.Instance.GetRank();
			if (rank == LeagueManager.Ranks.Superstar)
			{
				if (leagueStarAmount != null)
					leagueStarAmount.text = SingletonBase<LeagueManager>.Instance.GetCurrentRankStars().ToString();
			}
		}


		// Ranks.None maps to the bronze art; a rank matching no branch leaves newSprite null,
		// which clears the image.
		if (trophy != null)
		{
			Sprite newSprite = null;
			if (rank == LeagueManager.Ranks.None)
				newSprite = Resources.Load<Sprite>("Bobblehead/TrophyBronze");
			else if (rank == LeagueManager.Ranks.Silver)
				newSprite = Resources.Load<Sprite>("Bobblehead/TrophySilver");
			else if (rank == LeagueManager.Ranks.Gold)
				newSprite = Resources.Load<Sprite>("Bobblehead/TrophyGold");
			else if (rank == LeagueManager.Ranks.Platinum)
				newSprite = Resources.Load<Sprite>("Bobblehead/TrophyPlatinum");
			else if (rank == LeagueManager.Ranks.Diamond)
				newSprite = Resources.Load<Sprite>("Bobblehead/TrophyDiamond");
			else if (rank == LeagueManager.Ranks.Star)
				newSprite = Resources.Load<Sprite>("Bobblehead/TrophyStar");
			else if (rank == LeagueManager.Ranks.Superstar)
				newSprite = Resources.Load<Sprite>("Bobblehead/TrophySuperStar");

			trophy.sprite = newSprite;
			// Resizes the Image to the new sprite's pixel size, so each rank's art shows at its
			// own dimensions.
			trophy.SetNativeSize();
		}

		if (chest != null)
		{
			Sprite newSprite = null;
			
			if (rank == LeagueManager.Ranks.None)
				newSprite = Resources.Load<Sprite>("Bobblehead/chest_bronze");
			else if (rank == LeagueManager.Ranks.Silver)
				newSprite = Resources.Load<Sprite>("Bobblehead/chest_silver");
			else if (rank == LeagueManager.Ranks.Gold)
				newSprite = Resources.Load<Sprite>("Bobblehead/chest_gold");
			else if (rank == LeagueManager.Ranks.Platinum)
				newSprite = Resources.Load<Sprite>("Bobblehead/chest_platinum");
			else if (rank == LeagueManager.Ranks.Diamond)
				newSprite = Resources.Load<Sprite>("Bobblehead/chest_diamond");
			else if (rank == LeagueManager.Ranks.Star)
				newSprite = Resources.Load<Sprite>("Bobblehead/chest_star");
			else if (rank == LeagueManager.Ranks.Superstar)
				newSprite = Resources.Load<Sprite>("Bobblehead/chest_superstar");


			// The chest uses the same rank-to-art mapping as the trophy, with the same null result
			// for an unmatched rank.
			chest.sprite = newSprite;
			chest.SetNativeSize();
		}
	}
}
