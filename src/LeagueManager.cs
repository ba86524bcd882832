using System;
using UnityEngine;

/// <summary>
/// The league: stars earned in challenges make the player's rank, seasons of
/// GameManager.SeasonLength days are counted from GameManager.LeagueSystemStartDate (season 1
/// starts there), and a season's end gives a chest for the rank reached. Everything is kept in
/// PlayerData: currentLeagueStars (stars of the season that began on seasonStartDate),
/// finishedSeasonStars (season number to stars), unclaimedReward (rank of the chest still to give,
/// -1 for none) and challengesWonThisSeason.
/// </summary>
public class LeagueManager : SingletonBase<LeagueManager>
{
	/// <summary>
	/// In ascending order, so GetRank's int casts to these and rank - 1 is the rank below. The
	/// lowest rank is tested by its callers under three names.
	/// </summary>
	public enum Ranks
	{
		None,
		Bronze = None,
		Default = None,
		Silver,
		Gold,
		Platinum,
		Diamond,
		Star,
		Superstar
	}

	/// <summary>
	/// Season stars needed for each rank, indexed by rank.
	/// </summary>
	public int[] RankMinStars = new int[] { 0, 10, 20, 30, 40, 50, 60 };

	// The chest of each rank, indexed by rank.
	public int[] ChestGold = new int[] { 50, 100, 150, 200, 300, 400, 500 };
	public int[] ChestTickets = new int[] { 1, 2, 3, 4, 5, 6, 8 };
	public int[] ChestUpgradePoints = new int[] { 0, 1, 2, 3, 4, 5, 6 };

	/// <summary>
	/// The Bronze chest is only given after this many won challenges in the season.
	/// </summary>
	public int BronzeChestWins = 5;

	/// <summary>
	/// Coins a friend's last-season rank gives at the season's start, indexed by rank.
	/// </summary>
	public int[] FriendRewards = new int[] { 10, 20, 30, 40, 50, 75, 100 };

	public double MissionWaitMinutes = 30;

	static readonly string[] RankNameKeys = new string[] { "bronze", "silver", "gold", "platinum", "diamond", "star", "superstar" };

	// The chest given by the last ClaimRewards, read back by GetRewards for the popups.
	int _gold;
	int _tickets;
	int _upgrades;
	int _upgradeChar;
	int _level;
	int _char;

	Serializer.PlayerDataObject PlayerData { get { return SingletonBase<GameManager>.Instance.PlayerData; } }

	/// <summary>
	/// The league runs on the server's time, so it is inactive (no stars won or lost) while that
	/// is unknown. A debug build runs it on the testing menu's date instead.
	/// </summary>
	public bool Active { get { return LeagueTime() != DateTime.MinValue; } }

	/// <summary>
	/// The season of the stars held, which stays the ended one until StartUp or ForceUpdate begins
	/// the next.
	/// </summary>
	public int CurrentSeason { get { return SeasonOf(PlayerData.seasonStartDate); } }

	public DateTime CurrentSeasonEndDate { get { return PlayerData.seasonStartDate.AddDays(SingletonBase<GameManager>.Instance.SeasonLength); } }

	/// <summary>
	/// Stars of the latest finished season, 0 if there is none.
	/// </summary>
	public int starsEarnedLastSeason
	{
		get
		{
			int season = LastFinishedSeason();
			return season < 0 ? 0 : PlayerData.finishedSeasonStars[season];
		}
	}

	public void StartUp()
	{
		UpdateSeason();
	}

	public void ForceUpdate()
	{
		UpdateSeason();
	}

	/// <summary>
	/// Rank of the given season stars; -1 means the current stars.
	/// </summary>
	public int GetRank(int stars = -1)
	{
		if (stars < 0)
			stars = PlayerData.currentLeagueStars;

		int rank = 0;
		while (rank + 1 < RankMinStars.Length && stars >= RankMinStars[rank + 1])
			rank++;
		return rank;
	}

	/// <summary>
	/// Stars above the minimum of their rank; -1 means the current stars.
	/// </summary>
	public int GetCurrentRankStars(int stars = -1)
	{
		if (stars < 0)
			stars = PlayerData.currentLeagueStars;
		return stars - RankMinStars[GetRank(stars)];
	}

	/// <summary>
	/// Stars to gain within the rank to reach the next; 0 for Superstar, which has no next.
	/// </summary>
	public int GetRequiredStars(Ranks rank)
	{
		int r = (int)rank;
		if (r + 1 >= RankMinStars.Length)
			return 0;
		return RankMinStars[r + 1] - RankMinStars[r];
	}

	/// <summary>
	/// Localization key of the rank of the stars ("bronze" ... "superstar"), or of the rank after
	/// it when nextRank is set; -1 means the current stars.
	/// </summary>
	public string GetRankNameKey(int stars = -1, bool nextRank = false)
	{
		int rank = GetRank(stars);
		if (nextRank && rank + 1 < RankNameKeys.Length)
			rank++;
		return RankNameKeys[rank];
	}

	public string GetNextRankNameKey()
	{
		return GetRankNameKey(-1, true);
	}

	public string GetLastSeasonRankNameKey()
	{
		return GetRankNameKey(starsEarnedLastSeason, false);
	}

	public int GetLastSeasonRankStars()
	{
		return GetCurrentRankStars(starsEarnedLastSeason);
	}

	/// <summary>
	/// AI difficulty (0 to 30) for a challenge at the rank of the stars; -1 means the current stars.
	/// </summary>
	public int GetChallengeDifficulty(int stars = -1)
	{
		return GetRank(stars) * 30 / (RankMinStars.Length - 1);
	}

	public int GetFriendRewardFromRank(int rank)
	{
		return FriendRewards[Mathf.Clamp(rank, 0, FriendRewards.Length - 1)];
	}

	public double MinutesToWaitBetweenMissions()
	{
		return MissionWaitMinutes;
	}

	/// <summary>
	/// Adds season stars while the league is active, and remembers the amount in
	/// GameManager.starsAddedLastTime for the popups that tell whether a rank was crossed.
	/// </summary>
	public void AddStar(bool save = true, int amount = 1)
	{
		if (!Active)
			return;

		GameManager gm = SingletonBase<GameManager>.Instance;
		gm.PlayerData.currentLeagueStars += amount;
		gm.starsAddedLastTime = amount;
		if (gm.PlayerData.currentLeagueStars > gm.PlayerData.statistics.highestStarAmount)
			gm.PlayerData.statistics.highestStarAmount = gm.PlayerData.currentLeagueStars;

		if (save)
			gm.SaveGame();
	}

	/// <summary>
	/// A lost challenge takes stars only from Star up, and never below the rank's minimum: a rank
	/// once reached is kept for the season. Returns whether stars were taken.
	/// </summary>
	public bool RemoveStar(int amount)
	{
		if (!Active || GetRank() < (int)Ranks.Star || GetCurrentRankStars() < amount)
			return false;

		PlayerData.currentLeagueStars -= amount;
		SingletonBase<GameManager>.Instance.SaveGame();
		return true;
	}

	/// <summary>
	/// Gives the chest of an ended season if one is waiting; true tells the menu to show the
	/// season's end.
	/// </summary>
	public bool GiveReward()
	{
		if (PlayerData.unclaimedReward < 0)
			return false;

		ClaimRewards();
		return true;
	}

	/// <summary>
	/// Adds the waiting chest to the player's coins, tickets and upgrade points, and starts the
	/// new season's challenge counts.
	/// </summary>
	public void ClaimRewards()
	{
		GameManager gm = SingletonBase<GameManager>.Instance;
		int rank = gm.PlayerData.unclaimedReward;
		if (rank < 0)
			return;

		_gold = 0;
		_tickets = 0;
		_upgrades = 0;
		_upgradeChar = 0;
		_level = 0;
		_char = 0;

		if (rank > (int)Ranks.Bronze || gm.PlayerData.challengesWonThisSeason >= BronzeChestWins)
		{
			_gold = ChestGold[rank];
			_tickets = ChestTickets[rank];

			int points;
			int charId = gm.GetCharIdForUpgrades(ChestUpgradePoints[rank], out points);
			if (charId != -1)
			{
				_upgradeChar = charId;
				_upgrades = points;
				// Upgrade points are keyed by character id minus one.
				gm.PlayerData.characterUpgradePoints[charId - 1] += points;
			}
		}

		gm.PlayerData.coins += _gold;
		gm.PlayerData.tickets += _tickets;

		SingletonBase<AnalyticsManager>.Instance.LogEventSeasonEnd(RankNameKeys[rank]);

		gm.PlayerData.unclaimedReward = -1;
		gm.PlayerData.challengesPlayedThisSeason = 0;
		gm.PlayerData.challengesWonThisSeason = 0;
		gm.SaveGame();
	}

	/// <summary>
	/// The chest given by the last claim; all zero when it held nothing.
	/// </summary>
	public void GetRewards(out int gold, out int tickets, out int upgrades, out int upgradeChar, out int level, out int character)
	{
		gold = _gold;
		tickets = _tickets;
		upgrades = _upgrades;
		upgradeChar = _upgradeChar;
		level = _level;
		character = _char;
	}

	public void GetSeasonEndData(out Ranks oldRank, out Ranks newRank, out int oldSeason, out int newSeason, out int oldStars, out int newStars)
	{
		oldStars = starsEarnedLastSeason;
		newStars = PlayerData.currentLeagueStars;
		oldRank = (Ranks)GetRank(oldStars);
		newRank = (Ranks)GetRank(newStars);
		oldSeason = LastFinishedSeason();
		newSeason = CurrentSeason;
	}

	/// <summary>
	/// Ends the season of the stars held once the league's clock has passed its end: its stars are
	/// kept in finishedSeasonStars, its rank's chest waits in unclaimedReward, and the new season
	/// starts with a headstart of the minimum stars of the rank below, one rank less for each
	/// season missed in between (Bronze and Silver start from 0).
	/// </summary>
	void UpdateSeason()
	{
		DateTime now = LeagueTime();
		if (now == DateTime.MinValue)
			return;

		GameManager gm = SingletonBase<GameManager>.Instance;
		int season = SeasonOf(now);
		DateTime seasonStart = gm.LeagueSystemStartDate.AddDays((season - 1) * gm.SeasonLength);

		// First time in the league: it starts in the running season.
		if (gm.PlayerData.seasonStartDate == DateTime.MinValue)
		{
			gm.PlayerData.seasonStartDate = seasonStart;
			gm.SaveGame();
			return;
		}

		int oldSeason = CurrentSeason;
		if (season <= oldSeason)
			return;

		int oldStars = gm.PlayerData.currentLeagueStars;
		int oldRank = GetRank(oldStars);
		if (gm.PlayerData.finishedSeasonStars == null)
			gm.PlayerData.finishedSeasonStars = new Utils.SerializableDictionary<int, int>();
		gm.PlayerData.finishedSeasonStars[oldSeason] = oldStars;
		gm.PlayerData.unclaimedReward = oldRank;

		int newRank = oldRank - (season - oldSeason - 1);
		gm.PlayerData.currentLeagueStars = newRank <= 0 ? 0 : RankMinStars[newRank - 1];
		gm.PlayerData.seasonStartDate = seasonStart;
		gm.SaveGame();
	}

	int SeasonOf(DateTime date)
	{
		GameManager gm = SingletonBase<GameManager>.Instance;
		if (date < gm.LeagueSystemStartDate)
			return 1;
		return (int)((date - gm.LeagueSystemStartDate).TotalDays / gm.SeasonLength) + 1;
	}

	int LastFinishedSeason()
	{
		int last = -1;
		if (PlayerData.finishedSeasonStars != null)
		{
			foreach (int season in PlayerData.finishedSeasonStars.Keys)
			{
				if (season < CurrentSeason && season > last)
					last = season;
			}
		}
		return last;
	}

	DateTime LeagueTime()
	{
		GameManager gm = SingletonBase<GameManager>.Instance;
		return Debug.isDebugBuild ? gm.currentTime : gm.GetServerTime();
	}
}
