/*
 * Linear search of Balls by type, returning the first matching prefab or null.
 */
using UnityEngine;

public class MatchSettingsManager : SingletonBase<MatchSettingsManager>
{
	public Football[] Balls;

	public Football GetBallPrefabWithType(Football.BallType ballType)
	{
		foreach (Football ball in Balls)
		{
			if (ball._BallType == ballType)
			{
				return ball;
			}
		}

		return null;
	}
}
