using UnityEngine;
using System.Collections.Generic;
using Serializer;


/// <summary>
/// Holds per-league copies of every static daily challenge and picks the next one to offer.
/// </summary>
public class SportsMissionPool
{
	private List<DailySportsChallenge> missionPool;

	/// <summary>
	/// Only the last eight ids in the history block a challenge; older ones can come back.
	/// </summary>
	private int IgnoreThisManyPreviouslyDoneMissions = 8;

	/// <summary>
	/// Initialize pool with given challenges
	/// </summary>
	public SportsMissionPool()
	{
		missionPool = PopulatePool();
	}

	public void RandomizeMissionPool()
	{
		missionPool = RandomizePool(missionPool);
	}

	/// <summary>
	/// Shuffles the pool for a new order every time
	/// Helps with acquiring new challenges
	/// </summary>
	/// <param name="poolToRandomize">List of challenges</param>
	/// <returns>Shuffled list of challenges</returns>
	private List<DailySportsChallenge> RandomizePool(List<DailySportsChallenge> poolToRandomize)
	{
		// Moves random items into a new list until the source is empty; the list passed in is left
		// empty afterwards.
		List<DailySportsChallenge> newpool = new List<DailySportsChallenge>();

		while (poolToRandomize.Count > 0)
		{
			int randomIndex = Random.Range(0, poolToRandomize.Count);
			DailySportsChallenge tempChallenge = poolToRandomize[randomIndex];
			poolToRandomize.RemoveAt(randomIndex);
			newpool.Add(tempChallenge);
		}
		return newpool;
	}

	private List<DailySportsChallenge> PopulatePool()
	{
		// Get league
		int currentLeagueRank = SingletonBase<LeagueManager>.Instance.GetRank(-1);

		// Set default goal count
		int goals = 3;

		// If in KOTH1 (calculated from available leagues, Orion, Gemini A)
		if (currentLeagueRank >= 3)
		{
			goals = 4; // Count will be 4
		}

		// If in KOTH2 (Gemini B)
		if (currentLeagueRank >= 6)
		{
			goals = 5; // Count will be 5
		}


		int originalGoalCount = goals;

		List<DailySportsChallenge> pool = new List<DailySportsChallenge>();

		// Create a mission from all missions
		foreach (DailySportsChallenge origChallenge in StaticDataObjects.DailySportsChallenges)
		{
			// Each challenge is a copy, so scaling params here does not touch the static data.
			DailySportsChallenge challenge = origChallenge.instantiatedChallenge();

			// KOTH stats affecting missions parameters
			foreach (Serializer.Mission.MissionSetting setting in challenge.missionSettings)
			{
				if (setting.type == Serializer.Mission.MissionSettingType.Timed)
				{
					// Original time in seconds
					float currentTimeLimit = float.Parse(setting.param);

					// KOTH1 time
					if (goals == 4)
					{
						currentTimeLimit += 5; // 5 seconds extra
					}

					// KOTH2 time
					if (goals == 5)
					{
						currentTimeLimit += 10; // 10 seconds extra
					}

					// Apply new time
					setting.param = currentTimeLimit.ToString();
				}
			}

			foreach (Serializer.Mission.EndCondition end in challenge.endConditions)
			{
				if (end.type == Serializer.Mission.EndConditionType.FootballGoals)
				{
					// Applying correct (average) goal count
					end.amountRequired = goals;

					challenge.descriptionReplaceStrings = new string[]{goals.ToString()};
				}
				else if (end.type == Serializer.Mission.EndConditionType.CollectItems)
				{
					// Default league
					if (goals == 3)
					{
						// Use amount in end condition
						goals = end.amountRequired;
					}
					else if (goals == 4)
					{
						// Collect 6 items becomes 6, 8 or 11 for goal counts 3, 4 and 5.
						goals = end.amountRequired + 2; // 2 extra
					}
					else if (goals == 5)
					{
						goals = end.amountRequired + 5; // 5 extra
					}
					end.amountRequired = goals;

					challenge.descriptionReplaceStrings = new string[]{goals.ToString()};

					// After this, the challenge's requirement is 1; only the end condition holds
					// the item count.
					goals = 1;
				}
				else if (end.type == Serializer.Mission.EndConditionType.ProtectGoal)
				{
					// Protect goal also forces a requirement of 1, which also changes how any
					// conditions after it in the same challenge are scaled.
					goals = 1;
				}
			}

			challenge.requirement = goals;

			pool.Add(challenge);

			// goals is restored for every challenge, since the condition branches above overwrite
			// it.
			goals = originalGoalCount;
		}

		return pool;
	}

	public DailySportsChallenge GetNewMission(int id = -1, bool redrival = false)
	{
		// Initialize prev challenge history first time this is called
		if (SingletonBase<GameManager>.Instance.PlayerData.previousDailyChallengesWithId == null)
		{
			SingletonBase<GameManager>.Instance.PlayerData.previousDailyChallengesWithId = new List<int>();
		}

		// Offerings for Tutorial daily challenges
		if (SingletonBase<GameManager>.Instance.PlayerData.gamePhase == 0)
		{
			// The game phase overrides any id the caller asks for: phase 0 asks for 1, later
			// phases ask for 46, or 32 for a red rival.
			id = 1;
		}
		else if (SingletonBase<GameManager>.Instance.PlayerData.gamePhase > 0 && !redrival) // Main challenge offering
		{
			id = 46;
		}
		else if (SingletonBase<GameManager>.Instance.PlayerData.gamePhase > 0 && redrival) // Red rival challenge offering
		{
			id = 32;
		}

		//Test to see if that challenge is available from the pool
		if (id >= 1)
		{
			// A requested id that is not in the pool falls through to the normal search.
			foreach (DailySportsChallenge tempChallenge in missionPool)
			{
				if (tempChallenge.id == id)
				{
					return tempChallenge;
				}
			}
		}

		// Figure out a new mission
		bool expression = false;
		int i = 0;
		DailySportsChallenge newchallenge = null;

		// Go through all challenges once to pick a good one
		while (!expression && i < missionPool.Count)
		{
			newchallenge = ApproveMission(missionPool[i], false);
			if (newchallenge != null)
			{
				expression = true;
			}
			i++;
		}

		// Second pass ignores recent history but still applies the season, skill and car checks.
		if (newchallenge == null) // if no available challenges found
		{
			// Go through all challenges again and dont complain this time
			i = 0;

			// If no challenge passes even with history ignored, this loop ends at the end of the
			// list and no challenge is returned.
			while (!expression && i < missionPool.Count)
			{
				newchallenge = ApproveMission(missionPool[i], true);
				if (newchallenge != null)
				{
					expression = true;
				}
				i++;
			}
		}

		return newchallenge;
	}

	public DailySportsChallenge GetNewRedRivalsMission(int carId, string titleKey, string descriptionKey)
	{
		// Passing redrival true makes GetNewMission ask for the red rival challenge id before it
		// searches the pool.
		DailySportsChallenge challenge = GetNewMission(-1, true);

		bool hasEnemySetting = false;

		// Set enemy selection if mission has such setting
		// otherwise add the enemy setting as the last setting
		for (int i = 0; i < challenge.missionSettings.Length; i++)
		{
			if (challenge.missionSettings[i].type == Mission.MissionSettingType.CertainCarForEnemy)
			{
				// Only the first enemy car setting is replaced, so the rival's car is the one that
				// gets used.
				challenge.missionSettings[i].param = carId.ToString();
				hasEnemySetting = true;
				break;
			}
		}

		if (!hasEnemySetting)
		{
			// Arrays can't grow, so the settings are copied into an array one slot longer, and the
			// rival car goes last, where the settings loop applies it last.
			Mission.MissionSetting[] newSettingsArray = new Mission.MissionSetting[challenge.missionSettings.Length + 1];

			for (int j = 0; j < challenge.missionSettings.Length; j++)
			{
				newSettingsArray[j] = challenge.missionSettings[j];
			}

			//Add red rival specific setting on the end
			newSettingsArray[newSettingsArray.Length-1] = new Mission.MissionSetting(Mission.MissionSettingType.CertainCarForEnemy, carId.ToString());
			challenge.missionSettings = newSettingsArray;
		}

		// These changes are made to the pooled instance itself, so they stay on it for later
		// picks.
		challenge.titleKey = titleKey;
		challenge.descriptionKey = descriptionKey;
		challenge.isRedRivalChallenge = true;

		return challenge;
	}

	/// <summary>
	/// Test if randomly generated challenge is available
	/// </summary>
	/// <param name="challenge">Generated challenge</param>
	/// <returns>Challenge if it is available, otherwise null</returns>
	private DailySportsChallenge ApproveMission(DailySportsChallenge challenge, bool ignorePrevious = false)
	{
		// Gets list of previous ids
		List<int> previousIDs = SingletonBase<GameManager>.Instance.PlayerData.previousDailyChallengesWithId;

		bool canPlayDesiredSport = false;

		//Only generates missions from permitted sports in the first/second match of the season
		if (SingletonBase<GameManager>.Instance.PlayerData.challengesPlayedThisSeason <= 1)
		{
			foreach (SportsMissionTags specialSportTag in challenge.tags)
			{
				if (specialSportTag == SportsMissionTags.Basketball || specialSportTag == SportsMissionTags.AnySport)
				{
					canPlayDesiredSport = true;
					break;
				}
			}

			if (canPlayDesiredSport)
			{
				// The pooled challenge's tags are replaced here, so this limit stays on it for the
				// rest of the session.
				challenge.tags = new SportsMissionTags[] {SportsMissionTags.Basketball}; //Always forces Bb
			}
			else
			{
				return null;
			}
		}

		//Only generates low skill missions while the challenge history is short
		if (previousIDs.Count < 6)
		{
			foreach (SportsMissionRequirement requirement in challenge.requirements)
			{
				if (requirement.type == RequirementType.Skill)
				{
					try
					{
						if (int.Parse(requirement.param) > 2)
						{
							return null;
						}
					}
					catch (UnityException)
					{
						break;
					}

				}
			}
		}

		// With 10 ids in the history this checks entries 2 to 9; with 5 it becomes negative and is
		// clamped to 0.
		int prevDone = previousIDs.Count - IgnoreThisManyPreviouslyDoneMissions;

		if (!ignorePrevious)
		{
			if (prevDone < 0)
			{
				prevDone = 0; // Fewer missions done than the ignore count, check them all
			}

			for (int i = prevDone; i < previousIDs.Count; i++)
			{
				if (challenge.id == previousIDs[i])
				{
					return null;
				}
			}
		}

		// Available
		challenge = ApproveMissionRequirements(challenge);

		return challenge;
	}

	/// <summary>
	/// Tests if the requirements are met
	/// </summary>
	/// <param name="challenge">Challenge in question</param>
	/// <returns>Challenge if requirements are met, otherwise null</returns>
	private DailySportsChallenge ApproveMissionRequirements(DailySportsChallenge challenge)
	{
		// Loop through all requirements
		foreach (SportsMissionRequirement request in challenge.requirements)
		{
			// Test if requirement is met
			switch (request.type)
			{
			case RequirementType.Character:
				if (!HasCharacter(int.Parse(request.param)))
				{
					return null;
				}

				break;
			}
		}

		return challenge;
	}

	/// <summary>
	/// Checks if player has the right character
	/// </summary>
	/// <param name="id">Character ID</param>
	/// <returns>True if player has the character with correct id, otherwise false</returns>
	private bool HasCharacter(int id)
	{
		// Car requirements are checked against the ids the player has unlocked.
		return SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Contains(id);
	}
}
