/*
 * In Start, caches the first three children as the has-ended, new-rank and reward sections, and
 * reads the old and new rank, season number and stars from LeagueManager into private fields.
 */
using UnityEngine;
using LeagueRanks = LeagueManager.Ranks;

public class SeasonEndScript : MonoBehaviour
{
	GameObject _hasEnded;
	GameObject _newRank;
	GameObject _rewards;

	private int oldSeasonNumber;
	private int newSeasonNumber;

	private int oldStars;
	private int newStars;

	LeagueRanks oldRank;
	LeagueRanks newRank;

	// Use this for initialization
	void Start () 
	{
		// Needs at least three children in this order; GetChild throws for a missing index.
		_hasEnded = transform.GetChild(0).gameObject;
		_newRank = transform.GetChild(1).gameObject;
		_rewards = transform.GetChild(2).gameObject;

		SingletonBase<LeagueManager>.Instance.GetSeasonEndData (out oldRank, out newRank, out oldSeasonNumber, out newSeasonNumber, out oldStars, out newStars);
	}
}
