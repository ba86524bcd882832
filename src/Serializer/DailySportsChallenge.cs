/*
 * Defines daily sports challenges together with the requirements and tags attached to them. A
 * template built by ChallengeWithAction is deep-copied by instantiatedChallenge, and its setup
 * action is applied once to the copy. Progress arrives through IncreaseConditionTypeBy. When the
 * last victory condition reaches its goal, Complete updates statistics and achievements, schedules
 * when the next challenge may start, flags the reward popup, adds league stars and saves.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

namespace Serializer
{
    /// <summary>
    /// Pairs a requirement type with a string parameter whose meaning depends on that type.
    /// </summary>
    [Serializable]
    public class SportsMissionRequirement
    {
        public string param;
        public RequirementType type;

        public SportsMissionRequirement(RequirementType reqType, string para)
        {
            param = para;
            type = reqType;
        }
    }

    [Serializable]
    public class DailySportsChallenge
    {
        public int id;
        public int requirement;
        public string titleKey;
        public string[] titleReplaceStrings;
        public int status;
        public Mission.Reward[] rewards;
        public Mission.EndCondition[] endConditions;
        /// <summary>
        /// OptionalField fields may be absent from older saved data and then keep default values
        /// after loading.
        /// </summary>
        [OptionalField]
        public Mission.MissionSetting[] missionSettings;
        public string descriptionKey;
        public string[] descriptionReplaceStrings;
        [OptionalField]
        public SportsMissionRequirement[] requirements;
        [OptionalField]
        public SportsMissionTags[] tags;
        public Action<DailySportsChallenge> instantiationAction;
        [OptionalField]
        public bool isRedRivalChallenge;

        public Func<bool> allowed;

        public DailySportsChallenge()
        {

        }

        public static DailySportsChallenge ChallengeWithAction(Action<DailySportsChallenge> action)
        {
            var c = new DailySportsChallenge();

            action(c);

            return c;
        }

        /// <summary>
        /// Round-tripping through BinaryFormatter gives an independent copy, so its condition
        /// progress never changes the template; the action is cleared on the copy afterwards.
        /// </summary>
        public DailySportsChallenge instantiatedChallenge()
        {
            DailySportsChallenge dc = null;

            //Serialize + Deserialize a deep copy
            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (var ms = new System.IO.MemoryStream())
            {
                bf.Serialize(ms, this);
                ms.Position = 0;

                dc = (DailySportsChallenge)bf.Deserialize(ms);
            }

            if (dc == null)
            {
                return null;
            }

            if (dc.instantiationAction != null)
            {
                dc.instantiationAction(dc);
            }
            dc.instantiationAction = null;

            return dc;
        }

        /// <summary>
        /// The key is descriptionKey alone; Complete appends '%' and the completion time when
        /// recording it.
        /// </summary>
        public string IdKey()
        {
            return descriptionKey;
        }

        public int UpgradeRewardAward()
        {
            int amount = 0;
            foreach (Mission.Reward r in rewards)
            {
                if (r.type == Mission.RewardType.UpgradePoints)
                {
                    amount += r.value;
                }
            }
            return amount;
        }

        /// <summary>
        /// Sums all Coins rewards; with none, the result is 0.
        /// </summary>
        public int CoinRewardAward()
        {
            var ures = 0;
            foreach (Mission.Reward r in rewards)
            {
                if (r.type == Mission.RewardType.Coins)
                {
                    ures += r.value;
                }
            }

            return ures;
        }

        /// <summary>
        /// Only the exact type matches here; the group types have no effect. Complete is
        /// called once, when all victory conditions have reached their goals.
        /// </summary>
        public void IncreaseConditionTypeBy(Mission.EndConditionType type, int amount)
        {
            GameManager gm = GameManager.Instance;
            // Captured before any change so Complete fires only on the step that moves the
            // challenge from unmet to met. Example: two victory conditions need 3 and 1 and stand
            // at 3 and 0; adding 1 to the second completes the challenge once.
            bool wasComplete = AllVictoryConditionsMet();

            foreach (Mission.EndCondition e in endConditions)
            {
                if (e.type == type)
                {
                    e.amountComplete += amount;
                    if (!wasComplete && e.victoryCondition == true && AllVictoryConditionsMet())
                    {
                        wasComplete = true;
                        Complete();
                    }
                    if (e.victoryCondition)
                    {
                        status = e.amountComplete;
                    }
                }
            }
        }

        /// <summary>
        /// Loss conditions are ignored, and with no victory conditions this returns true.
        /// </summary>
        private bool AllVictoryConditionsMet()
        {
            foreach (Mission.EndCondition e in endConditions)
            {
                if (e.victoryCondition && e.amountComplete < e.amountRequired)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Clears status and every condition's count; nothing in this class calls it.
        /// </summary>
        public void Reset()
        {
            status = 0;
            foreach (Mission.EndCondition e in endConditions)
            {
                e.amountComplete = 0;
            }
        }

        void Complete()
        {
            GameManager gm = GameManager.Instance;
            gm.PlayerData.statistics.dailySportsChallengesCompleted++;
            var achievements = GameManager.Instance.AchievementManager;
            achievements.SetAchievementValue(AchievementManager.AchievementType.CompleteMissions, gm.PlayerData.statistics.dailySportsChallengesCompleted);
            // The entry joins the key and the current time with '%', so each completion adds its
            // own entry.
            gm.PlayerData.completedDailyChallenges.Add(IdKey() + '%' + GameManager.Instance.GetServerOrDeviceTime().ToString());
            gm.showDailyMissionCompletedAnimation = true;
            gm.PlayerData.waitingForNewLevel = true;
            DateTime currTime = GameManager.Instance.GetServerOrDeviceTime();
            DateTime newTime = currTime;
            // The next sports challenge becomes available once the league's waiting time, in
            // minutes, has passed from now.
            newTime = newTime.AddMinutes(LeagueManager.Instance.MinutesToWaitBetweenMissions());
            gm.PlayerData.newSportsChallengeTime = newTime;

            gm.CompletedSportsChallenge = this;
            gm.ShowDailyChallengeRewardPopUp = true;

            // These branches read the game manager's current sports mission, not this instance. A
            // red rival win moves game phase 3 to 4 and adds three stars; other challenges add
            // one.
            if (gm.CurrentSportsMission.isRedRivalChallenge)
            {
                if (gm.PlayerData.gamePhase == 3)
                    gm.PlayerData.gamePhase = 4;
                LeagueManager.Instance.AddStar(false, 3);

                // The enemy car ID comes from the last CertainCarForEnemy setting, and Int32.Parse
                // throws if its param isn't an integer. With no such setting the ID stays -1, and
                // only a rival with carId -1 would match.
                int redRivalId = -1;
                for (int i = 0; i < gm.CurrentSportsMission.missionSettings.Length; i++)
                {
                    if (gm.CurrentSportsMission.missionSettings[i].type == Mission.MissionSettingType.CertainCarForEnemy)
                    {
                        redRivalId = Int32.Parse(gm.CurrentSportsMission.missionSettings[i].param);
                    }
                }

                foreach (var redRival in gm.PlayerData.redRivals)
                {
                    if (redRival.carId == redRivalId)
                    {
                        redRival.defeated = true;
                    }
                }
            }
            else
            {
                LeagueManager.Instance.AddStar(false, 1);
            }

            gm.SaveGame();

            Debug.Log("Daily challenge " + descriptionKey + " completed");
        }
    }
}
