/*
 * Shows the RankMinStars entry for the rank LeagueManager returns from GetRank(-1).
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusStars : MonoBehaviour {
	public Text bonusStarsAmount;
	// Use this for initialization
	void Start () {
		bonusStarsAmount.text = SingletonBase<LeagueManager>.Instance.RankMinStars [SingletonBase<LeagueManager>.Instance.GetRank (-1)].ToString ();
		
	}
}
