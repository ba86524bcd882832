/*
 * Loads car prefabs, arena prefabs and blue/red car thumbnails from Unity Resources folders into
 * static arrays, and holds a fixed table of daily sports challenge definitions. The three Load
 * methods do not depend on one another, and each one replaces only its own arrays. LoadCarData
 * also adds to ShootingCarIds, which is created once and is not emptied anywhere in this class.
 * The arrays start out null until their Load method runs. Each challenge entry is built by a
 * delegate handed to ChallengeWithAction. That delegate sets the entry's id and text keys and
 * stores a second delegate, which writes the goal counts, rewards, requirements, mission settings
 * and tags onto whatever challenge it is given.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Every member is static, so the loaded arrays and the challenge table are shared by all callers
/// and an instance of this class carries no state.
/// </summary>
public class StaticDataObjects {

	/// <summary>
	/// Filled by LoadCarData and then sorted by ascending CarBehavior.id, so array position follows
	/// id order. Position equals id only when the loaded ids start at zero with no gaps: ids 0,1,2
	/// sit at indexes 0,1,2, but ids 1,2,3 also sit at indexes 0,1,2.
	/// </summary>
	public static CarBehavior[] Cars;
	/// <summary>
	/// Filled by LoadLevelData in the order Resources.LoadAll returns the prefabs. Unlike Cars it
	/// is not sorted, so an arena's index is not derived from its id.
	/// </summary>
	public static Arena[] Levels;
	/// <summary>
	/// Thumbnails whose asset name contains the lowercase text "blue", filled by LoadCarThumbnails
	/// in the same pass as CarThumbsRed.
	/// </summary>
	public static GameObject[] CarThumbsBlue;
	/// <summary>
	/// Receives every loaded thumbnail whose name lacks the exact text "blue", including names that
	/// spell it with other casing such as "Blue".
	/// </summary>
	public static GameObject[] CarThumbsRed;
    /// <summary>
    /// Ids of cars whose prefab has a TurretBehaviour on the root or a child. The set is created at
    /// type initialization and only ever added to here, so calling LoadCarData again keeps earlier
    /// ids, and adding an id that is already present changes nothing.
    /// </summary>
    public static HashSet<int> ShootingCarIds = new HashSet<int>();

	public delegate string GetLocalizedDescriptionDelegate();

	/// <summary>
	/// Splits all thumbnail prefabs into the blue and red arrays in one pass, with a separate fill
	/// index for each array.
	/// </summary>
	public static void LoadCarThumbnails()
	{
		// The path is relative to a Resources folder. When nothing is found, LoadAll returns an
		// empty array, and both thumbnail arrays then get length zero.
		GameObject[] thumbnails = Resources.LoadAll<GameObject>("CarThumbnailsGenerated");
		// Both arrays get half the total by integer division, so the folder must hold equal
		// numbers of blue and red names for every thumbnail to get a slot. For example, 12
		// thumbnails give 6 slots each, and 7 thumbnails give 3 slots each.
		CarThumbsBlue = new GameObject[thumbnails.Length / 2];
		CarThumbsRed = new GameObject[thumbnails.Length / 2];
		int blueIndex = 0;
		int redIndex = 0;
		foreach (GameObject thumbnail in thumbnails)
		{
			// String.Contains does an ordinal, case-sensitive match, so a name like "car_blue_3"
			// goes to blue while "Car_Blue_3" falls through to red.
			if (thumbnail.name.Contains("blue"))
			{
				CarThumbsBlue[blueIndex] = thumbnail;
				blueIndex++;
			}
			else
			{
				CarThumbsRed[redIndex] = thumbnail;
				redIndex++;
			}
		}
	}

	/// <summary>
	/// Puts the CarBehavior of each car prefab into Cars and records which cars carry a turret,
	/// then sorts Cars by id. It replaces Cars on every call, but it only adds to ShootingCarIds.
	/// </summary>
	public static void LoadCarData()
	{
		// A limit of zero or less turns id filtering off. A positive limit would size Cars to that
		// limit and keep only cars whose id is at most the limit; with 4, for example, only ids up
		// to 4 are stored.
		int carLimit = 0;
		GameObject[] carObjects = Resources.LoadAll<GameObject>("Cars");
		// With carLimit at 0 the array is exactly as long as the prefab list, so the loop below
		// fills every slot.
		Cars = new CarBehavior[carLimit > 0 ? carLimit : carObjects.Length];
		int index = 0;
		foreach (GameObject carObject in carObjects)
		{
			// Every prefab in the Cars folder needs a CarBehavior, because its id is read on the
			// next lines straight from this result.
			CarBehavior car = carObject.GetComponent<CarBehavior>();
			// This test always passes while carLimit is 0, so each car is stored.
			if (carLimit <= 0 || car.id <= carLimit)
			{
				// Fetches the same component again and writes it at the next free slot. index
				// advances only for stored cars, so the stored cars stay packed at the front of
				// the array.
				Cars[index++] = carObject.GetComponent<CarBehavior>();
			}
			// This check runs for every prefab, including ones skipped by the limit filter, so
			// with a positive limit ShootingCarIds can hold ids that are absent from Cars.
			// GetComponentInChildren also looks at the prefab's root object.
			if (carObject.GetComponentInChildren<TurretBehaviour>() != null)
			{
				ShootingCarIds.Add(car.id);
			}
		}
		// Sorts by ascending id, so loaded ids 7, 2, 5 end up in the order 2, 5, 7. Array.Sort is
		// not stable, so two cars that share an id have no fixed relative order.
		Array.Sort<CarBehavior>(Cars, delegate(CarBehavior x, CarBehavior y)
		{
			if (x.id > y.id)
				return 1;
			if (x.id < y.id)
				return -1;
			return 0;
		});
	}

	/// <summary>
	/// Puts the Arena component of each level prefab into Levels in load order. It uses the same
	/// optional id limit as LoadCarData, but it does no sorting and no turret bookkeeping.
	/// </summary>
	public static void LoadLevelData()
	{
		// Zero disables the limit, so Levels is exactly as long as the list of level prefabs.
		int levelLimit = 0;
		GameObject[] levelObjects = Resources.LoadAll<GameObject>("Levels");
		Levels = new Arena[levelLimit > 0 ? levelLimit : levelObjects.Length];
		int index = 0;
		foreach (GameObject levelObject in levelObjects)
		{
			// Every prefab in the Levels folder needs an Arena component, because its id is read
			// right after this line.
			Arena arena = levelObject.GetComponent<Arena>();
			// This test always passes while levelLimit is 0, so each arena is stored at the next
			// index.
			if (levelLimit <= 0 || arena.id <= levelLimit)
			{
				Levels[index++] = levelObject.GetComponent<Arena>();
			}
		}
	}

	//Daily Challenges

	public static Serializer.DailySportsChallenge[] DailySportsChallenges = new Serializer.DailySportsChallenge[]
	{

		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			// These identity fields are set when the entry is built. The id is not the array
			// index: this entry sits at index 0, while id 10 sits at index 7. Ids rise through the
			// table with gaps (1 to 7, 10, 12, 26, 27, 32, 33, 35 to 42, 44 to 47), giving 25
			// entries.
			dailyChallenge.id = 1;
			dailyChallenge.titleKey = "blue_vs_red";
			dailyChallenge.descriptionKey = "yo_defeat_me";
			// The action is stored here, not run. Whatever invokes it passes in the challenge to
			// fill, and it writes the same seven fields each time: requirement,
			// descriptionReplaceStrings, endConditions, rewards, requirements, missionSettings and
			// tags.
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				// value feeds both the description's replacement text and the end condition's
				// target, which keeps the two in step. Here both are 5, and the single replacement
				// string is "5".
				int value = 5;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				// The first EndCondition argument is true in every entry of this table. Only the
				// condition type and its target count vary.
				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				// Coins are the only reward type used in this table. The amount is always 20, 35
				// or 60, and the third argument is always 0.
				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 20, 0)};

				// This is the only entry with two requirements: a Character requirement "5"
				// alongside Skill "1". Every other entry has a single Skill requirement.
				c.requirements = new Serializer.SportsMissionRequirement[2]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Character, "5"),
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "1"),};	
				
				// Level takes a comma-separated list "128,116,51" here, while other entries give
				// it a single value such as "301".
				c.missionSettings = new Serializer.Mission.MissionSetting[3]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Level, "128,116,51"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.CertainCarForYou, "0"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.CertainCarForEnemy, "5")
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),

		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			// Entries 2 and 3 differ only in their keys and in three numbers: XVsX "2" or "3",
			// Skill "2" or "3", and a reward of 35 or 60 coins.
			dailyChallenge.id = 2;
			dailyChallenge.titleKey = "doubles";
			dailyChallenge.descriptionKey = "two_vs_two_bring_it_on";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 5;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 35, 0)};



				// This entry assigns missionSettings before requirements. The order makes no
				// difference, because each assignment writes its own field.
				c.missionSettings = new Serializer.Mission.MissionSetting[1]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.XVsX, "2")};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
						new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "2"),};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),


		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 3;
			dailyChallenge.titleKey = "triples";
			dailyChallenge.descriptionKey = "three_vs_three_full_chaos";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				// This entry keeps the same five-goal target as the doubles entry; only the team
				// size, the skill level and the reward grow.
				int value = 5;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 60, 0)};

				c.missionSettings = new Serializer.Mission.MissionSetting[1]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.XVsX, "3")};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "3"),};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),

		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 4;
			dailyChallenge.titleKey = "unibros";
			dailyChallenge.descriptionKey = "can_you_defeat_unicorn_brothers";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				// With value 5, the goal target and the description text stay together at 5.
				int value = 5;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 60, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "2"),};

				// Settings are stored as a type plus a text value, so the numbers here, a fixed
				// enemy car "2" and OneVsX "2", are kept as strings.
				c.missionSettings = new Serializer.Mission.MissionSetting[2]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.CertainCarForEnemy, "2"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.OneVsX, "2")
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),


		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 5;
			dailyChallenge.titleKey = "goal_keeping";
			dailyChallenge.descriptionKey = "defend_your_goal";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				// value is 1 here, and it is used only for the description text.
				int value = 1;
				// requirement is written as the literal 1, not from value. The two match in this
				// entry but differ in several later ones.
				c.requirement = 1;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				// The ProtectGoal target is also a literal 1 rather than value, so changing value
				// alone changes only the description text.
				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.ProtectGoal, 1)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 35, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "1"),};

				// Timed gets the text "25" through int.ToString. WinAfterTime and
				// LoseIfOpponentScores are given string.Empty as their text. Level "301" is shared
				// with entry 45.
				c.missionSettings = new Serializer.Mission.MissionSetting[4]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Level, "301"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Timed, 25.ToString()),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.WinAfterTime, string.Empty),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.LoseIfOpponentScores, string.Empty)
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),

		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 6;
			dailyChallenge.titleKey = "bouncy_challenge";
			dailyChallenge.descriptionKey = "bumpers_so_many";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				// value 10 drives both the CollectItems target and the description text.
				int value = 10;
				// requirement is set to 1, independently of the item count of 10, so the two are
				// separate numbers.
				c.requirement = 1;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.CollectItems, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 60, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "3"),};

				// Entry 46 uses the same four setting types in the same order, differing only in
				// the Timed and Level values.
				c.missionSettings = new Serializer.Mission.MissionSetting[4]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Timed, 20.ToString()),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.LoseAfterTime, string.Empty),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Level, "300"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Solo, string.Empty)
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),


		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 7;
			dailyChallenge.titleKey = "ball_chaos";
			dailyChallenge.descriptionKey = "uh_oh_ball_drone_malfunctioned";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 5;
				// This five-goal target is changed only by the single setting below.
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};	

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 35, 0)};


				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "2"),};

				// The trailing comma inside the initializer is allowed by C#, and the array still
				// holds exactly one setting, with the value text "1".
				c.missionSettings = new Serializer.Mission.MissionSetting[1]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.SuddenDeathImmediately, 1.ToString()),	
				};

				// This is the only entry with three tags. All other entries list one or two.
				c.tags = new Serializer.SportsMissionTags[3] { Serializer.SportsMissionTags.Football, Serializer.SportsMissionTags.AmericanFootball, Serializer.SportsMissionTags.Basketball };
			};
		} ),



		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			// Ids jump from 7 to 10 here, so the table's ids cannot be treated as consecutive
			// numbers.
			dailyChallenge.id = 10;
			dailyChallenge.titleKey = "mega_balls";
			dailyChallenge.descriptionKey = "are_you_ready_for_big_challenge";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 5;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 20, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "1"),};

				// ScaleBalls gets the text "2" through int.ToString. Scale values elsewhere in the
				// table are written directly as decimal strings.
				c.missionSettings = new Serializer.Mission.MissionSetting[1]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.ScaleBalls, 2.ToString()),	
				};
					

				c.tags = new Serializer.SportsMissionTags[2] { Serializer.SportsMissionTags.Football, Serializer.SportsMissionTags.AmericanFootball };
			};
		} ),


		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 12;
			dailyChallenge.titleKey = "david_vs_goliath";
			dailyChallenge.descriptionKey = "size_doesnt_matter";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				// value 3 sets a three-goal target and the matching description text.
				int value = 3;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 60, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill, "3"),};	

				// Scale values are written as decimal strings with a dot, "1.0" for you and "1.60"
				// for the enemy. A fixed enemy car "9" is added as well.
				c.missionSettings = new Serializer.Mission.MissionSetting[3]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.ScaleCarForYou, "1.0"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.ScaleCarForEnemy, "1.60"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.CertainCarForEnemy, "9")
				};


				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),


		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 26;
			dailyChallenge.titleKey = "hat_trick";
			dailyChallenge.descriptionKey = "play_perfect_match";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				// value 1 is used for the flawless-victory target and the description text.
				int value = 1;
				// requirement is 3 here, while the target and the description use 1, so
				// requirement does not follow value in this entry.
				c.requirement = 3;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballFlawlessVictory, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 60, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "2"),};

				// An empty array rather than null, so this challenge has zero mission settings and
				// missionSettings.Length is 0.
				c.missionSettings = new Serializer.Mission.MissionSetting[0]{};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),

		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 27;
			dailyChallenge.titleKey = "beachball";
			dailyChallenge.descriptionKey = "beachballs_only";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 5;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 35, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "1"),};

				// SpecialBall gets "3" here. Entry 37 uses the same setting type with "7".
				c.missionSettings = new Serializer.Mission.MissionSetting[1]{ 
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.SpecialBall, "3")};

				c.tags = new Serializer.SportsMissionTags[2] { Serializer.SportsMissionTags.Football, Serializer.SportsMissionTags.AmericanFootball };
			};
		} ),


		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 32;
			dailyChallenge.titleKey = "flawless_goliath";
			dailyChallenge.descriptionKey = "you_are_bigger_but_need";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 1;
				// requirement is 5, while the flawless-victory target and the description text use
				// value 1.
				c.requirement = 5;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballFlawlessVictory, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 35, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "1"),};

				// The scales here are "1.60" for you and "0.60" for the enemy. In entry 12 it is
				// the enemy that gets "1.60", with "1.0" for you.
				c.missionSettings = new Serializer.Mission.MissionSetting[2]{ 
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.ScaleCarForYou, "1.60"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.ScaleCarForEnemy, "0.60")
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),


		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 33;
			dailyChallenge.titleKey = "micro_mayhem";
			dailyChallenge.descriptionKey = "mini_car_team_battle";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 5;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 60, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "3"),};

				// ScaleCars "0.60" together with XVsX "3" is the same pair entry 39 uses, listed
				// in the opposite order.
				c.missionSettings = new Serializer.Mission.MissionSetting[2]{ 
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.ScaleCars, "0.60"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.XVsX, 3.ToString())
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),

		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 35;
			dailyChallenge.titleKey = "hockey_time";
			dailyChallenge.descriptionKey = "bring_it_on_lets_see";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 5;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 20, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "1"),};

				// Entries 35 and 36 share the same goals, reward, requirement and this setting.
				// They differ only in their keys and tags.
				c.missionSettings = new Serializer.Mission.MissionSetting[1]
				{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.CertainCarForEnemy, "5")
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.IceHockey };
			};
		} ),


		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 36;
			dailyChallenge.titleKey = "soccer_duel";
			// This descriptionKey is the same one used by entry 1, so two challenges share one
			// description key.
			dailyChallenge.descriptionKey = "yo_defeat_me";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 5;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 20, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "1"),};

				c.missionSettings = new Serializer.Mission.MissionSetting[1] 
				{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.CertainCarForEnemy, "5")
				};

				// One slot is allocated but never assigned, so the only tag is the enum's default
				// value rather than a named tag.
				c.tags = new Serializer.SportsMissionTags[1];
			};
		} ),



		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 37;
			dailyChallenge.titleKey = "frosty_soccer";
			dailyChallenge.descriptionKey = "soccer_and_hockey_mixed";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 5;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 35, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "2"),};

				// SpecialBall gets "7" here, compared with "3" in entry 27, and this entry is
				// tagged IceHockey.
				c.missionSettings = new Serializer.Mission.MissionSetting[1]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.SpecialBall, "7"),	
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.IceHockey };
			};
		} ),


		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 38;
			dailyChallenge.titleKey = "hockey_teams";
			dailyChallenge.descriptionKey = "two_vs_two_lets_play_hockey";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 5;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 35, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "2"), };

			

				// The setting matches entry 2's XVsX "2", while this entry is tagged IceHockey and
				// rewards 35 coins with Skill "2".
				c.missionSettings = new Serializer.Mission.MissionSetting[1]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.XVsX, "2")
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.IceHockey };
			};
		} ),


		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 39;
			dailyChallenge.titleKey = "micro_hockey";
			dailyChallenge.descriptionKey = "hockey_with_micro_car_teams";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 5;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 60, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "3"), };

				// These are the same two settings as entry 33, listed in the opposite order.
				c.missionSettings = new Serializer.Mission.MissionSetting[2]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.XVsX, 3.ToString()),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.ScaleCars, "0.60")
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.IceHockey };
			};
		} ),


		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 40;
			dailyChallenge.titleKey = "team_nordic";
			dailyChallenge.descriptionKey = "their_gameplay_brute_force";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 3;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 60, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "2"),};	

				// A fixed enemy car "3" is combined with XVsX "2". The goal target here is value 3
				// rather than 5.
				c.missionSettings = new Serializer.Mission.MissionSetting[2]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.CertainCarForEnemy, "3"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.XVsX, "2")		
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),

		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 41;
			dailyChallenge.titleKey = "football_shootout";
			dailyChallenge.descriptionKey = "ready_aim_goal";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 3;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 35, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "1"),};

				// SuddenDeathImmediately with "1" also appears in entry 7. Here it comes after a
				// fixed enemy car "4" and XVsX "2".
				c.missionSettings = new Serializer.Mission.MissionSetting[3]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.CertainCarForEnemy, "4"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.XVsX, "2"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.SuddenDeathImmediately, 1.ToString())
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AmericanFootball };
			};
		} ),

		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 42;
			dailyChallenge.titleKey = "team_ninja";
			dailyChallenge.descriptionKey = "their_gameplan_outnumber_opponents";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 3;
				c.requirement = value;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.FootballGoals, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 60, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "3"),};

				c.missionSettings = new Serializer.Mission.MissionSetting[2]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.CertainCarForEnemy, "1"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.XVsY, "2-3"),
				};


				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),

		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 44;
			dailyChallenge.titleKey = "free_throws";
			dailyChallenge.descriptionKey = "score_enough_points";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				// value 3 sets the CollectItems target and the description text.
				int value = 3;
				// requirement is the literal 1, separate from the three items counted by the end
				// condition.
				c.requirement = 1;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.CollectItems, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 35, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "1"),};
	
				// This entry combines a CollectItems end condition with a GoalsAreCollectItems
				// setting, as entry 47 does. Level "302" is shared with entry 47.
				c.missionSettings = new Serializer.Mission.MissionSetting[4]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Level, "302"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Timed, 30.ToString()),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.GoalsAreCollectItems, string.Empty),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.LoseAfterTime, string.Empty)
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),

		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 45;
			dailyChallenge.titleKey = "football_goalie";
			dailyChallenge.descriptionKey = "survive_shootout";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				int value = 1;
				c.requirement = 1;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.ProtectGoal, 1)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 60, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "3"),};

				// The first four settings match entry 5's types and Level "301", but Timed is "30"
				// instead of "25". A fixed enemy car "10" is added at the end.
				c.missionSettings = new Serializer.Mission.MissionSetting[5]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Level, "301"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Timed, 30.ToString()),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.WinAfterTime, string.Empty),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.LoseIfOpponentScores, string.Empty),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.CertainCarForEnemy, "10")
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),

		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 46;
			dailyChallenge.titleKey = "go_fast";
			dailyChallenge.descriptionKey = "collect_all_trophies";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				// value 10 sets the CollectItems target and the description text, while
				// requirement below is 1.
				int value = 10;
				c.requirement = 1;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.CollectItems, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 35, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "1"),};

				// The layout matches entry 6 (Timed, LoseAfterTime, Level, Solo), but with "25"
				// and "303" in place of "20" and "300".
				c.missionSettings = new Serializer.Mission.MissionSetting[4]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Timed, 25.ToString()),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.LoseAfterTime, string.Empty),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Level, "303"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Solo, string.Empty)
				};


				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} ),

		Serializer.DailySportsChallenge.ChallengeWithAction( delegate(Serializer.DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.id = 47;
			dailyChallenge.titleKey = "big_defenders";
			dailyChallenge.descriptionKey = "scoring_points";
			dailyChallenge.instantiationAction = delegate(Serializer.DailySportsChallenge c) 
			{
				// value 3 drives the CollectItems target and the description text. requirement
				// stays at 1.
				int value = 3;
				c.requirement = 1;
				c.descriptionReplaceStrings = new string[1] {value.ToString()};

				c.endConditions = new Serializer.Mission.EndCondition[1]
					{	new Serializer.Mission.EndCondition(true, Serializer.Mission.EndConditionType.CollectItems, value)};

				c.rewards = new Serializer.Mission.Reward[1]{new Serializer.Mission.Reward(Serializer.Mission.RewardType.Coins, 60, 0)};

				c.requirements = new Serializer.SportsMissionRequirement[1]{
					new Serializer.SportsMissionRequirement(Serializer.RequirementType.Skill,  "3"),};

				// With six settings this is the largest list in the table: entry 44's four
				// settings plus CertainCarForEnemy "3,6,9" and OneVsX "2". The trailing comma is
				// valid C#.
				c.missionSettings = new Serializer.Mission.MissionSetting[6]{
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Level, "302"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.Timed, 30.ToString()),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.GoalsAreCollectItems, string.Empty),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.LoseAfterTime, string.Empty),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.CertainCarForEnemy, "3,6,9"),
					new Serializer.Mission.MissionSetting(Serializer.Mission.MissionSettingType.OneVsX, 2.ToString()),
				};

				c.tags = new Serializer.SportsMissionTags[1] { Serializer.SportsMissionTags.AnySport };
			};
		} )
	};

}
