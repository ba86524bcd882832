/*
 * Picks the next daily sports challenge and turns the current one into match settings on the
 * GameManager singleton. GetNewChallenge reshuffles the pool and returns either a red rival
 * mission or a regular one from SportsMissionPool. SetupMissionParameters later reads
 * gm.CurrentSportsMission, resets match settings to defaults, applies the sport tag and each
 * mission setting through the private setters, and sets the match length. Start builds the pool
 * through Initialize; GetNewChallenge builds it on demand if it runs before Start, and
 * ReloadMissionPool rebuilds it so the league-based adjustments are worked out again.
 */
using UnityEngine;
using Serializer;
using System;
using System.Globalization;


public class SportsMissionManager : SingletonBase<SportsMissionManager>
{

	/// <summary>
	/// Shuffled pool of challenges, replaced as a whole each time Initialize runs.
	/// </summary>
	SportsMissionPool smp;
	bool initialized;

	public void Initialize()
	{
		smp = new SportsMissionPool();
		initialized = true;
	}

	void Start()
	{
		Initialize ();
	}

	/// <summary>
	/// With useRedrival false, a pending red rival is skipped by lowering its starAmount by one so
	/// it no longer matches the current star count: 5 stars with starAmount 5 becomes 4, and a
	/// regular mission is returned instead. Because of the break, only the first undefeated rival
	/// whose starAmount equals the current stars is considered.
	/// </summary>
	public DailySportsChallenge GetNewChallenge(bool useRedrival = true, int id = -1)
	{
		if (!initialized)
		{
			Debug.Log("ChallengePool not initialized, initializing...");
			Initialize();
		}

		// Shuffling first means the pool, which takes the first challenge that passes its checks,
		// can return a different one on each call.
		smp.RandomizeMissionPool();

		// If Red Rival challenge
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.redRivals.Length; i++)
		{
			if (SingletonBase<GameManager>.Instance.PlayerData.redRivals[i].starAmount == SingletonBase<GameManager>.Instance.PlayerData.currentLeagueStars && !SingletonBase<GameManager>.instance.PlayerData.redRivals[i].defeated)
			{
				if (useRedrival)
				{
					return smp.GetNewRedRivalsMission(SingletonBase<GameManager>.Instance.PlayerData.redRivals[i].carId, SingletonBase<GameManager>.Instance.PlayerData.redRivals[i].titleKey, SingletonBase<GameManager>.Instance.PlayerData.redRivals[i].descriptionKey);
				}
				else
				{
					SingletonBase<GameManager>.instance.PlayerData.redRivals[i].starAmount--;
				}
				break;
			}
		}

		// The id is passed on, but GetNewMission replaces it whenever gamePhase is zero or more.
		return smp.GetNewMission(id, false);
	}

	/// <summary>
	/// Must run after CurrentSportsMission is set, since it changes that challenge object itself:
	/// Reset, its requirement and its end condition targets.
	/// </summary>
	public void SetupMissionParameters()
	{
		GameManager gm = SingletonBase<GameManager>.instance;

		// Default values, overridden on mission specific parameters
		gm.matchSettings.p1AIOn = false;
		gm.matchSettings.p2AIOn = true;
		gm.footballScore1 = 0;
		gm.footballScore2 = 0;
		gm.matchSettings.p2Car = 0;
		gm.matchSettings.p2Helmet = 5;
		gm.matchSettings.p1Car = 0;
		gm.matchSettings.p1Helmet = 5;
		gm.matchSettings.level = 0;
		gm.matchSettings.ballScale = 1f;
		gm.matchSettings.timer = 0f;
		gm.matchSettings.p1Scale = 1f;
		gm.matchSettings.p2Scale = 1f;

		DailySportsChallenge challenge = gm.CurrentSportsMission;
		// Tags must be non-empty, because the random index below is drawn from 0 to tags.Length.
		challenge.Reset(); // Reset param and missionState to false

		// Select random tag from list of possibilities
		var tag = challenge.tags[UnityEngine.Random.Range(0, challenge.tags.Length)];

		// Launch the game with specific tag (sports type)
		switch (tag)
		{
		// Sport tags map to negative level codes, from -1 for AnySport to -6 for Basketball; a tag
		// with no case leaves level at 0. A Level mission setting applied below overrides this
		// value.
		case SportsMissionTags.AnySport:
			gm.matchSettings.level = -1;
			break;
        case SportsMissionTags.Football:
			gm.matchSettings.level = -2;
            break;
        case SportsMissionTags.IceHockey:
			gm.matchSettings.level = -3;
            break;
		case SportsMissionTags.AmericanFootball:
			gm.matchSettings.level = -4;
			break;
		case SportsMissionTags.Golf:
			gm.matchSettings.level = -5;
			break;
		case SportsMissionTags.Basketball:
			gm.matchSettings.level = -6;
			break;
		}

		// Mission Specific Match Settings 
		foreach (Mission.MissionSetting setting in challenge.missionSettings)
		{
			// Settings apply in array order, so a later setting of the same kind wins. int.Parse
			// and float.Parse throw on a malformed param, and InvariantCulture makes "1.5" parse
			// with a dot on any device locale.
			switch (setting.type)
			{
			case Mission.MissionSettingType.CertainCarForEnemy:

				// A comma means a list of car ids, one of which is picked at random.
				if (setting.param.Contains(",")) // CSV
				{
					CertainCarForEnemy(setting.param);
				}
				else
				{
					CertainCarForEnemy(int.Parse(setting.param));
				}
				break;
			case Mission.MissionSettingType.CertainCarForYou:
				CertainCarForYou(int.Parse(setting.param));
				break;
			case Mission.MissionSettingType.ScaleCars:
				ScaleCars(float.Parse(setting.param, CultureInfo.InvariantCulture), 0); // 0 for all cars
				break;
			case Mission.MissionSettingType.ScaleCarForEnemy:
				ScaleCars(float.Parse(setting.param, CultureInfo.InvariantCulture), 2); // 2 for enemy car
				break;
			case Mission.MissionSettingType.ScaleCarForYou:
				ScaleCars(float.Parse(setting.param, CultureInfo.InvariantCulture), 1); // 1 for your car
				break;
			case Mission.MissionSettingType.ScaleBalls:
				ScaleBalls(float.Parse(setting.param, CultureInfo.InvariantCulture));
				break;
			case Mission.MissionSettingType.Timed:
				Timed(float.Parse(setting.param, CultureInfo.InvariantCulture));
				break;
			case Mission.MissionSettingType.Level:
				SetLevel(setting.param);
				break;
			}
		}

		// If a match length override is set, the mission's length is overwritten
		if (SingletonBase<GameManager>.instance.overrideMatchLength > 0)
		{
			// A positive override replaces both the requirement and every end condition's target
			// on the stored challenge.
			challenge.requirement = SingletonBase<GameManager>.instance.overrideMatchLength;
			foreach (Mission.EndCondition end in challenge.endConditions)
			{
				end.amountRequired = SingletonBase<GameManager>.instance.overrideMatchLength;
			}
		}

		gm.matchLength = challenge.requirement;

		foreach (Mission.EndCondition end in challenge.endConditions)
		{
			if (end.type == Mission.EndConditionType.CollectItems)
			{
				// CollectItems missions always get a match length of 1: a requirement of 7 still
				// gives matchLength 1.
				gm.matchLength = 1;
			}
		}
	}

	private void CertainCarForEnemy(int id)
	{
		SingletonBase<GameManager>.instance.matchSettings.p2Car = id;
	}

	/// <summary>
	/// With "3,7,9" each id has a one-in-three chance; Random.Range excludes its upper bound, so
	/// every index is valid.
	/// </summary>
	private void CertainCarForEnemy(string ids)
	{
		var carIds = ids.Split (',');
		int idToSet = int.Parse (carIds [UnityEngine.Random.Range (0, carIds.Length)]);

		SingletonBase<GameManager>.instance.matchSettings.p2Car = idToSet;
	}

	private void CertainCarForYou(int id)
	{
		SingletonBase<GameManager>.instance.matchSettings.p1Car = id;
	}

	/// <summary>
	/// whichCars 0 scales both cars, 1 scales only p1, and any other value scales only p2.
	/// </summary>
	private void ScaleCars(float scale, int whichCars)
	{
		// Pick the cars to scale
		if (whichCars == 0) // 0 = All cars
		{
			SingletonBase<GameManager>.instance.matchSettings.p1Scale = scale;
			SingletonBase<GameManager>.instance.matchSettings.p2Scale = scale;
		}
		else if (whichCars == 1) // 1 = p1
		{
			SingletonBase<GameManager>.instance.matchSettings.p1Scale = scale;
		}
		else // 2 = p2
		{
			SingletonBase<GameManager>.instance.matchSettings.p2Scale = scale;
		}
	}

	private void ScaleBalls(float scale)
	{
		SingletonBase<GameManager>.Instance.matchSettings.ballScale = scale;
	}

	private void Timed(float timeInSeconds)
	{
		SingletonBase<GameManager>.instance.matchSettings.timer = timeInSeconds;
	}

	/// <summary>
	/// Accepts one level id or a comma-separated list: "4" always sets 4, while "4,6" sets one of
	/// the two.
	/// </summary>
	private void SetLevel(string levels)
	{
		var levelSet = levels.Split (',');
		int randomIndex = UnityEngine.Random.Range(0, levelSet.Length);
		int idToSet = int.Parse(levelSet[randomIndex]);

		SingletonBase<GameManager>.instance.matchSettings.level = idToSet;
	}

	/// <summary>
	/// Builds a fresh pool, so edits made to the old pool's challenges are dropped.
	/// </summary>
	public void ReloadMissionPool()
	{
		Initialize();
	}

}
