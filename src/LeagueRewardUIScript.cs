using UnityEngine;

/// <summary>
/// Base of the season reward entries (character, level, upgrade points). Setup hands an entry the
/// reward's values: param1 the reward, param2 an optional second value, -1 when there is none.
/// No code calls Setup and the entries show nothing beyond what the scene gives them, so the base
/// has nothing to fill.
/// </summary>
public class LeagueRewardUIScript : MonoBehaviour
{
	public virtual void Setup(int param1, int param2 = -1)
	{
	}
}
