/*
 * Subclass of LeagueRewardUIScript whose Setup only forwards both parameters to the base.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelRewardScript : LeagueRewardUIScript
{
	public override void Setup (int param1, int param2 = -1)
	{
		base.Setup (param1, param2);
	}
}
