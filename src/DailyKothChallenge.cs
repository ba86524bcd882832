/*
 * Holds one daily challenge: its level data, leaderboard IDs, star thresholds, description text,
 * and delegates that turn a score into stars and compare two scores.
 */
using System;


public class DailyKothChallenge 
{
	public int id;
	public int[] level;
	public string leaderboardIdAndroid;
	public string leaderboardIdiOS;
	public int star1;
	public int star2;
	public int star3;
	public string descriptionKey;
	public string[] descriptionReplaceStrings;

	public bool scoreIsTime;
	public Func<int, int> getStars;
	public Func<int, int, bool> isBetterThan;

	public DailyKothChallenge(int id) {
		this.id = id;
	}

	/// <summary>
	/// Returns the description key, not the numeric id.
	/// </summary>
	public string IdKey()
	{
		return descriptionKey;
	}
}
