/*
 * Runs a seven-slot daily challenge rotation and keeps its state in the shared player data: the
 * current index, best score, claim flags and the time the slot was last chosen. Initialize checks
 * whether the saved slot is stale, builds the fixed challenge table and caches the entry whose id
 * matches the saved index. A roll-over in GetNextKoth clears that cache, so the next
 * GetKothChallenge call looks the entry up again. SetupKothParameters prepares match settings for
 * the current slot, and CurrentKothScoreToText formats the stored score, reading time-based scores
 * as hundredths of a second.
 */
#region

using System;
using System.Collections.Generic;

#endregion

public class KothChallengeManager
{

    /// <summary>
    /// The three Award flags are public and set from outside; no method here reads them.
    /// </summary>
    public bool AwardCoins;
    public bool AwardTickets;
    public bool AwardUpgradePoints;

    /// <summary>
    /// Cached result of GetKothChallenge. GetNextKoth sets it to null so a later call resolves the
    /// new index.
    /// </summary>
    private DailyKothChallenge kothChallenge;
    private bool isInit;
    private List<DailyKothChallenge> kothChallenges;
    /// <summary>
    /// Set only by a forced update and never cleared, so a forced slot is not replaced by the
    /// weekday slot later on this instance.
    /// </summary>
    private bool forced;

    /// <summary>
    /// The isInit guard makes this run once per instance. UpdateDaily comes first because a
    /// roll-over nulls the cache, and GetKothChallenge comes last so the cache holds the final
    /// index.
    /// </summary>
    public void Initialize()
    {
        if (!isInit)
        {
            isInit = true;
            UpdateDaily();
            CreateKothChallenges();
            kothChallenge = GetKothChallenge();
        }
    }

    /// <summary>
    /// With force set, it moves to the next challenge and sets a flag that blocks every later
    /// day-based update on this instance. Without force, it rolls over only when the saved time is
    /// more than one day behind server time, or falls on a different weekday.
    /// </summary>
    public void UpdateDaily(bool force = false)
    {
        if (force)
        {
            GetNextKoth(force);
            forced = true;
        }
        else
        {
            if (!forced)
            {
                // Either test alone triggers a roll-over. For example, a slot saved Monday 23:00
                // and checked Tuesday 01:00 is only two hours old, but the weekday differs, so a
                // new slot is picked.
                if (SingletonBase<GameManager>.Instance.GetServerOrDeviceTime() -
                    SingletonBase<GameManager>.Instance.PlayerData.currentKothTime > TimeSpan.FromDays(1) ||
                    SingletonBase<GameManager>.Instance.PlayerData.currentKothTime.DayOfWeek !=
                    SingletonBase<GameManager>.Instance.GetServerOrDeviceTime().DayOfWeek)
                {
                    GetNextKoth();
                }

            }
        }



    }

    /// <summary>
    /// Picks the new slot index, resets the per-slot progress in the player data, saves the game
    /// and reloads the leaderboard.
    /// </summary>
    private void GetNextKoth(bool forceNext = false)
    {
        var ayy = -1;

        // A forced pick ignores the weekday and advances from the saved index.
        if (forceNext)
        {
            ayy = SingletonBase<GameManager>.Instance.PlayerData.currentKoth;
            ayy++;

            // Wraps past the last slot and also repairs a negative saved index. For example, 6
            // becomes 7 and then 0, and -1 becomes 0.
            if (ayy < 0 || ayy > 6)
            {
                ayy = 0;
            }

        }
        else
        {


            // Maps Monday to 0 through Sunday to 6, so the index order differs from the DayOfWeek
            // enum, where Sunday is 0.
            switch (SingletonBase<GameManager>.Instance.GetServerOrDeviceTime().DayOfWeek)
            {
                case DayOfWeek.Monday:
                    ayy = 0;
                    break;
                case DayOfWeek.Tuesday:
                    ayy = 1;
                    break;
                case DayOfWeek.Wednesday:
                    ayy = 2;
                    break;
                case DayOfWeek.Thursday:
                    ayy = 3;
                    break;
                case DayOfWeek.Friday:
                    ayy = 4;
                    break;
                case DayOfWeek.Saturday:
                    ayy = 5;
                    break;
                case DayOfWeek.Sunday:
                    ayy = 6;
                    break;
                default:
                    // Reached only for a value outside the seven named days.
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Clears the three claim flags so the new slot's rewards can be earned again.
        SingletonBase<GameManager>.Instance.PlayerData.kothTickets = false;
        SingletonBase<GameManager>.Instance.PlayerData.kothCoins = false;
        SingletonBase<GameManager>.Instance.PlayerData.kothUpgradePoints = false;

        SingletonBase<GameManager>.Instance.PlayerData.currentKoth = ayy;

        // -1 marks no score yet. Index 4 and 6 comparers treat it as always beaten, and any score
        // of 0 or more beats it under the default comparer.
        SingletonBase<GameManager>.Instance.PlayerData.currentKothScore = -1;
        SingletonBase<GameManager>.Instance.PlayerData.currentKothTime = SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
        // Clears the cache so GetKothChallenge searches again for the new index.
        kothChallenge = null;
        SingletonBase<GameManager>.Instance.SaveGame();
        SingletonBase<GameManager>.Instance.GetLeaderBoard.Load();
    }

    /// <summary>
    /// Lazily builds the table and, if no slot was ever chosen (-1), picks one from the weekday. It
    /// then searches the table by id. If the saved index matches no id, it returns null and
    /// searches again on the next call.
    /// </summary>
    public DailyKothChallenge GetKothChallenge()
    {
        if (kothChallenge == null)
        {
            if (kothChallenges == null)
            {
                CreateKothChallenges();
            }

            if (SingletonBase<GameManager>.Instance.PlayerData.currentKoth == -1)
            {
                GetNextKoth();
            }

            foreach (DailyKothChallenge challenge in kothChallenges)
            {
                if (challenge.id == SingletonBase<GameManager>.Instance.PlayerData.currentKoth)
                {
                    kothChallenge = challenge;
                    break;
                }
            }
        }
        return kothChallenge;
    }

    /// <summary>
    /// Builds seven entries with shared defaults, then overrides each slot. The list index equals
    /// the id passed to the constructor, and GetKothChallenge relies on that.
    /// </summary>
    private void CreateKothChallenges()
    {
        kothChallenges = new List<DailyKothChallenge>();

        for (int i = 0; i < 7; i++)
        {
            kothChallenges.Add(new DailyKothChallenge(i));

            // Default thresholds. Each slot below replaces them together with a matching getStars.
            kothChallenges[i].star1 = 1;
            kothChallenges[i].star2 = 2;
            kothChallenges[i].star3 = 3;
            // The star lambdas repeat their thresholds as literals, so changing star1 to star3
            // alone does not change how many stars a score earns.
            kothChallenges[i].getStars = (arg) =>
            {
                if (arg < 0)
                {
                    return 0;
                }

                if (arg < 1)
                {
                    return 0;
                }

                if (arg < 2)
                {
                    return 1;
                }

                if (arg < 3)
                {
                    return 2;
                }

                return 3;
            };
            // Default: a strictly higher score wins, and a tie does not replace the stored score.
            kothChallenges[i].isBetterThan = (arg1, arg2) =>
            {
                if (arg1 > arg2)
                {
                    return true;
                }

                return false;
            };
            kothChallenges[i].leaderboardIdiOS = "com.pribevik.driveaheadsports.leaderboards.testboard";
            kothChallenges[i].leaderboardIdAndroid = "CgkIsqTMzdwXEAIQDQ";

            // Defaults to time-based. Slots 1, 2 and 3 switch it off, and slots 0, 5 and 6 keep
            // it.
            kothChallenges[i].scoreIsTime = true;
            // Default is one empty replacement value for the description.
            kothChallenges[i].descriptionReplaceStrings = new string[] { string.Empty };
        }

        kothChallenges[0].descriptionKey = "defend_your_goal_as_long_as_you_can";
        kothChallenges[0].level = new int[] { 301 };
        kothChallenges[0].leaderboardIdiOS = "com.pribevik.driveaheadsports.leaderboards.monday1";
        kothChallenges[0].leaderboardIdAndroid = "CgkIsqTMzdwXEAIQDg";
        kothChallenges[0].star1 = 1000;
        kothChallenges[0].star2 = 2500;
        kothChallenges[0].star3 = 4500;
        // Higher is better. For example, 3000 gives 2 stars: it is at least 2500 but below 4500.
        kothChallenges[0].getStars = (arg) =>
        {
            if (arg < 0)
            {
                return 0;
            }

            if (arg < 1000)
            {
                return 0;
            }

            if (arg < 2500)
            {
                return 1;
            }

            if (arg < 4500)
            {
                return 2;
            }

            return 3;
        };

        kothChallenges[1].descriptionKey = "score_as_many_points_as_you_can_before_time";
        kothChallenges[1].level = new int[] { 307 };
        kothChallenges[1].leaderboardIdiOS = "com.pribevik.driveaheadsports.leaderboards.tuesday1";
        kothChallenges[1].leaderboardIdAndroid = "CgkIsqTMzdwXEAIQDw";
        kothChallenges[1].star1 = 1;
        kothChallenges[1].star2 = 3;
        kothChallenges[1].star3 = 9;
        kothChallenges[1].scoreIsTime = false;
        kothChallenges[1].getStars = (arg) =>
        {
            if (arg < 0)
            {
                return 0;
            }

            if (arg < 1)
            {
                return 0;
            }

            if (arg < 3)
            {
                return 1;
            }

            if (arg < 9)
            {
                return 2;
            }

            return 3;
        };

        kothChallenges[2].descriptionKey = "srore_as_many_points_as_you_can_before_opponent";
        kothChallenges[2].level = new int[] { 116 };
        kothChallenges[2].leaderboardIdiOS = "com.pribevik.driveaheadsports.leaderboards.wednesday1";
        kothChallenges[2].leaderboardIdAndroid = "CgkIsqTMzdwXEAIQEA";
        kothChallenges[2].star1 = 1;
        kothChallenges[2].star2 = 5;
        kothChallenges[2].star3 = 10;
        kothChallenges[2].scoreIsTime = false;
        kothChallenges[2].getStars = (arg) =>
        {
            if (arg < 0)
            {
                return 0;
            }

            if (arg < 1)
            {
                return 0;
            }

            if (arg < 5)
            {
                return 1;
            }

            if (arg < 10)
            {
                return 2;
            }

            return 3;
        };

        kothChallenges[3].descriptionKey = "collect_as_many_trophies_as_you_can_before_time";
        kothChallenges[3].level = new int[] { 306 };
        kothChallenges[3].leaderboardIdiOS = "com.pribevik.driveaheadsports.leaderboards.thursday1";
        kothChallenges[3].leaderboardIdAndroid = "CgkIsqTMzdwXEAIQEQ";
        kothChallenges[3].star1 = 5;
        kothChallenges[3].star2 = 10;
        kothChallenges[3].star3 = 15;
        kothChallenges[3].scoreIsTime = false;
        kothChallenges[3].getStars = (arg) =>
        {
            if (arg < 0)
            {
                return 0;
            }

            if (arg < 5)
            {
                return 0;
            }

            if (arg < 10)
            {
                return 1;
            }

            if (arg < 15)
            {
                return 2;
            }

            return 3;
        };

        kothChallenges[4].descriptionKey = "score_x_points_as_fast_as_you_can";
        kothChallenges[4].level = new int[] { 121 };
        kothChallenges[4].leaderboardIdiOS = "com.pribevik.driveaheadsports.leaderboards.friday1";
        kothChallenges[4].leaderboardIdAndroid = "CgkIsqTMzdwXEAIQEg";
        kothChallenges[4].star1 = 12000;
        kothChallenges[4].star2 = 6000;
        kothChallenges[4].star3 = 4000;
        // Replaces the default empty value with the single value "3" for this slot's description.
        kothChallenges[4].descriptionReplaceStrings = new string[] { 3.ToString() };
        // Lower is better, so the thresholds run downward. For example, 5000 is not above 6000 but
        // is above 4000, which gives 2 stars; 4000 or less gives 3. A negative value, such as the
        // -1 no-score marker, gives 0.
        kothChallenges[4].getStars = (arg) =>
        {
            if (arg < 0)
            {
                return 0;
            }

            if (arg > 12000)
            {
                return 0;
            }

            if (arg > 6000)
            {
                return 1;
            }

            if (arg > 4000)
            {
                return 2;
            }

            return 3;
        };
        // Lower wins here, which is the reverse of the default comparison; -1 is no score yet.
        kothChallenges[4].isBetterThan = (arg1, arg2) =>
        {
            if (arg1 < arg2 || arg2 == -1)
            {
                return true;
            }

            return false;
        };

        kothChallenges[5].descriptionKey = "stay_on_the_arena_as_long_as_you_can";
        kothChallenges[5].level = new int[] { 304 };
        kothChallenges[5].leaderboardIdiOS = "com.pribevik.driveaheadsports.leaderboards.saturday1";
        kothChallenges[5].leaderboardIdAndroid = "CgkIsqTMzdwXEAIQEw";
        kothChallenges[5].star1 = 1000;
        kothChallenges[5].star2 = 3500;
        kothChallenges[5].star3 = 5000;
        kothChallenges[5].getStars = (arg) =>
        {
            if (arg < 0)
            {
                return 0;
            }

            if (arg < 1000)
            {
                return 0;
            }

            if (arg < 3500)
            {
                return 1;
            }

            if (arg < 5000)
            {
                return 2;
            }

            return 3;
        };

        kothChallenges[6].descriptionKey = "collect_all_trophies_as_fast_as_you_can";
        kothChallenges[6].level = new int[] { 308 };
        kothChallenges[6].leaderboardIdiOS = "com.pribevik.driveaheadsports.leaderboards.sunday1";
        kothChallenges[6].leaderboardIdAndroid = "CgkIsqTMzdwXEAIQFA";
        kothChallenges[6].star1 = 12000;
        kothChallenges[6].star2 = 3000;
        kothChallenges[6].star3 = 2000;
        // Same downward scheme as index 4. For example, 2500 gives 2 stars, and 2000 or less gives
        // 3.
        kothChallenges[6].getStars = (arg) =>
        {
            if (arg < 0)
            {
                return 0;
            }

            if (arg > 12000)
            {
                return 0;
            }

            if (arg > 3000)
            {
                return 1;
            }

            if (arg > 2000)
            {
                return 2;
            }

            return 3;
        };
        // Same lower-wins rule as index 4, with -1 always beaten.
        kothChallenges[6].isBetterThan = (arg1, arg2) =>
        {
            if (arg1 < arg2 || arg2 == -1)
            {
                return true;
            }

            return false;
        };
    }

    /// <summary>
    /// Resets match settings to a one-human, one-AI match with default cars, helmets and scales
    /// before the slot switch. Helmets end at 0 because the later writes override the -1 ones. This
    /// calls GetKothChallenge, so with no cached slot it can trigger a roll-over, a save and a
    /// leaderboard reload.
    /// </summary>
    public void SetupKothParameters()
    {
        GameManager instance = SingletonBase<GameManager>.Instance;

        instance.matchSettings.p1AIOn = false;
        instance.matchSettings.p2AIOn = true;

        instance.footballScore1 = 0;
        instance.footballScore2 = 0;


        instance.matchSettings.p1Helmet = -1;
        instance.matchSettings.p2Helmet = -1;

        instance.matchSettings.p2Car = 0;
        instance.matchSettings.p2Helmet = 0;

        instance.matchSettings.p1Car = 0;
        instance.matchSettings.p1Helmet = 0;

        instance.matchSettings.ballScale = 1f;
        instance.matchSettings.timer = 0;
        instance.matchSettings.p1Scale = 1;
        instance.matchSettings.p2Scale = 1;

        DailyKothChallenge kothChallenge = GetKothChallenge();

        switch (kothChallenge.id)
        {
            case 0://Monday – Drive and survey (301)           
                //nothing to set up currently
                break;

            case 1://Tuesday - (Akka) vs. threebies (307) 
                //nothing to set up currently
                break;

            case 2://Wednesday - Akka vs. fubinator (116)
                //nothing to set up currently
                break;

            case 3://Thursday – Score as many points as you can within time (306)
                //nothing to set up currently
                break;

            case 4://Friday – score x points as fast as you can (121)
                //nothing to set up currently
                break;

            case 5://	Saturday- stay on the arena as long as you can (no football, 304)
                // The only slot that changes the defaults: it doubles player 2's scale.
                instance.matchSettings.p2Scale = 2;
                break;

            case 6: //Sunday – collect all tropies as fast as you can (308)
                //nothing to set up currently
                break;
        }
    }

    public string CurrentKothScoreToText()
    {
        // Ids 0, 4, 5 and 6 are the time-based slots.
        if (GetKothChallenge().id == 6 || GetKothChallenge().id == 5 || GetKothChallenge().id == 4 || GetKothChallenge().id == 0)
        {
            // The score is taken as hundredths of a second. For example, 4500 shows as "45.00 s",
            // and the -1 no-score marker shows as "-0.01 s".
            return (SingletonBase<GameManager>.Instance.PlayerData.currentKothScore / 100f).ToString("n2") + " s";
        }
        else
        {
            return SingletonBase<GameManager>.Instance.PlayerData.currentKothScore.ToString();
        }
    }
}
