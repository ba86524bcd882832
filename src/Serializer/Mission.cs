/*
 * Describes missions and their pools: match setup such as car, helmet and level pools, plus end
 * conditions and rewards. A template built by MissionWithAction is deep-copied by
 * instantiatedMission or instantiatedHardcoreMission, and the setup action runs on the copy. Match
 * events call SetConditionTypeUpTo or IncreaseConditionTypeBy. A reached victory condition calls
 * Complete, which marks the mission done only when every victory goal is met and no loss goal is.
 * A reached loss condition resets progress if resetOnFail is set. MissionPool holds a pool's
 * progress, and its NonSerialized fields are not stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace Serializer
{
    [Serializable]
    public class Mission
    {
        //General mission data
        public bool active;
        public bool allowsHighScore;
        public int id;
        public int players;
        public Utils.GameMode gameMode;
        public string missionName;
        public string missionDescription;
        public string[] missionDescriptionReplaceStrings;

        //Mission settings
        public ArrayList carPoolP1;
        public ArrayList carPoolP2;
        public ArrayList alternativeCarPoolP2;
        public bool useAlternativeCarPool = false;
        public float customSpawnInterval;
        public bool useCustomSpawnInterval = false;
        public bool summonP2CarsAndHelmetsInOrder;
        public int p2PoolIndex;
        public ArrayList helmetPoolP1;
        public ArrayList helmetPoolP2;
        public bool useInvisibleHelmetForP1;
        public bool useInvisibleHelmetForP2;
        public int specificCarToKill;
        public int specificHelmetToKill;
        public ArrayList levelPool;

        //Conditions/rewards
        public enum EndConditionType
        {
            AllWinConditions,
            AllLossConditions,
            AllConditions,
            WinRounds,
            LoseRounds,
            WinGames,
            LoseGames,
            CollectItems,
            KothScore,
            KillBoss,
            KillSpecificEnemy,
            SmashHelmets,
            HeadShots,
            WaterKills,
            SawbladeKills,
            FlawlessVictories,
            CompleteMissions,
            LoseItems,
            FootballGoals,
            FootballOpponentGoals,
            FootballWinMatches,
            FootballLostMatches,
            FootballFlawlessVictory,
			ProtectGoal
        }

        [Serializable]
        public class EndCondition
        {
            public EndCondition() { }
            public EndCondition(bool victoryCondition, EndConditionType type, int requiredAmount)
            {
                this.victoryCondition = victoryCondition;
                this.type = type;
                amountRequired = requiredAmount;
            }
            //Condition data
            public bool victoryCondition = true;
            public int amountComplete;
            public int amountRequired;
            public EndConditionType type;
        }

        public enum RewardType
        {
            Coins,
            Car,
            Level,
            Helmet,
            Keys,
            BossAchievement,
            UpgradePoints
        }

        [Serializable]
        public class Reward
        {
            public Reward() { }
            public Reward(RewardType type, int value, int characterId = 0)
            {
                this.type = type;
                this.value = value;
                this.characterId = characterId;
            }
            public RewardType type;
            public int value;
            public int characterId;
        };

        [Serializable]
        public class MissionSetting
        {
            public MissionSetting() { }
            public MissionSetting(MissionSettingType type, string param)
            {
                this.type = type;
                this.param = param;
            }
            public MissionSettingType type;
            public string param;

        }

        public enum MissionSettingType
        {
            XVsX,
            SuddenDeathImmediately,
            OneVsX,
            ScaleBalls,
            ScaleCars,
            SpecialBall,
            CertainCarForYou,
            CertainCarForEnemy,
            ScaleCarForYou,
            ScaleCarForEnemy,
            XVsY,
            Timed,
            Level,
            GoalsAreCollectItems,
            WinAfterTime,
            LoseAfterTime,
            LoseIfOpponentScores,
            Solo
        }

        public EndCondition[] endConditions;

        public Reward[] rewards;
        public bool rewardCollected;
        public bool resetOnFail;
        public bool completed;

        public bool victoryScreenShown;
        public bool victoryPopUpShown;

        public bool useImmuneHelmetP1;
        public bool useImmuneHelmetP2;

        public string musicFile;
        public RoundSettings roundSettingsOverride;

        //Mission Pool Info
        public MissionPoolType poolId;

        public string[] collectableLayouts;
        public string collectableObject;
        /// <summary>
        /// OptionalField keeps older saved data without these fields loadable; any missing field
        /// gets its default value.
        /// </summary>
        [OptionalField]
        public bool collectablesSpawnInOrder = false;

        public Action<Mission> instantiationAction;
        /// <summary>
        /// NonSerialized, so it is not saved and is false on every copy made by
        /// instantiatedMission.
        /// </summary>
        [NonSerialized]
        public bool firstCompletion;
        [OptionalField]
        public bool epic;
        /// <summary>
        /// A separate Mission that instantiatedHardcoreMission copies in place of this one.
        /// </summary>
        [OptionalField]
        public Mission hardcoreVersion;
        [OptionalField]
        public int dayOffset;

        public Mission()
        {

        }

        /// <summary>
        /// Lets a template be configured inline by the action and returned.
        /// </summary>
        public static Mission MissionWithAction(Action<Mission> action)
        {
            var c = new Mission();

            action(c);

            return c;
        }

        /// <summary>
        /// The BinaryFormatter round trip copies the whole object graph, so progress on the copy's
        /// conditions leaves the template untouched. The action stays set on the copy, so copying
        /// the copy runs it again.
        /// </summary>
        public Mission instantiatedMission()
        {
            Mission m = null;

            //Serialize + Deserialize a deep copy
            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (var ms = new System.IO.MemoryStream())
            {
                bf.Serialize(ms, this);
                ms.Position = 0;

                m = (Mission)bf.Deserialize(ms);
            }

            if (m == null)
            {
                return null;
            }

            if (m.instantiationAction != null)
            {
                m.instantiationAction(m);
            }

            return m;
        }

        /// <summary>
        /// Same deep copy and setup as instantiatedMission, applied to hardcoreVersion instead of
        /// this mission.
        /// </summary>
        public Mission instantiatedHardcoreMission()
        {
            Mission m = null;

            //Serialize + Deserialize a deep copy
            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (var ms = new System.IO.MemoryStream())
            {
                bf.Serialize(ms, this.hardcoreVersion);
                ms.Position = 0;

                m = (Mission)bf.Deserialize(ms);
            }

            if (m == null)
            {
                return null;
            }

            if (m.instantiationAction != null)
            {
                m.instantiationAction(m);
            }

            return m;
        }

        /// <summary>
        /// Clears condition progress and turns off the alternative car pool and custom spawn
        /// interval, but leaves completed and rewardCollected as they are.
        /// </summary>
        public void Reset()
        {
            foreach (EndCondition e in endConditions)
            {
                e.amountComplete = 0;
            }

            useAlternativeCarPool = false;
            useCustomSpawnInterval = false;
        }

        /// <summary>
        /// Sums Coins rewards; CoinRewardAmountForCompletedMission builds on this total.
        /// </summary>
        public int CoinRewardAmount()
        {
            int amount = 0;
            foreach (Reward r in rewards)
            {
                if (r.type == RewardType.Coins)
                {
                    amount += r.value;
                }
            }
            return amount;
        }

        /// <summary>
        /// Gives about a quarter of the coin reward, rounded up to a multiple of 5. Example: 100
        /// coins gives 100/5 = 20, then 20/4 = 5, ceil 5, times 5 = 25. For 30 coins: 6, then 1.5,
        /// ceil 2, times 5 = 10.
        /// </summary>
        public int CoinRewardAmountForCompletedMission()
        {
            int amount = CoinRewardAmount();
            float overhundred = (float)amount / 5f;
            return (int)(Mathf.Ceil(overhundred/4f)*5f);
        }

        public int KeyRewardAmount()
        {
            int amount = 0;
            foreach (Reward r in rewards)
            {
                if (r.type == RewardType.Keys)
                {
                    amount += r.value;
                }
            }
            return amount;
        }

        /// <summary>
        /// Car, Helmet and Level rewards count as gifts; coins, keys, upgrade points and boss
        /// achievements don't.
        /// </summary>
        public bool HasGiftReward()
        {
            foreach (Reward r in rewards)
            {
                if (r.type == RewardType.Car || r.type == RewardType.Helmet || r.type == RewardType.Level)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Raises matching conditions to at least amount and never lowers them, so 4 with amount 2
        /// stays 4. When a condition reaches its goal before completion, a loss condition resets
        /// progress only when resetOnFail is set, and a victory condition tries Complete.
        /// </summary>
        public void SetConditionTypeUpTo(EndConditionType type, int amount)
        {
            foreach (EndCondition e in endConditions)
            {
                if (e.type == type || (type == EndConditionType.AllWinConditions && e.victoryCondition) || (type == EndConditionType.AllLossConditions && !e.victoryCondition) || type == EndConditionType.AllConditions)
                {
                    e.amountComplete = Math.Max(e.amountComplete, amount);
                    if (e.amountComplete >= e.amountRequired)
                    {
                        if (completed == false && e.victoryCondition == false)
                        {
                            if (resetOnFail)
                            {
                                Reset();
                            }
                        }
                        else if (completed == false && e.victoryCondition == true)
                        {
                            Complete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like SetConditionTypeUpTo, but adds amount to each matching condition, so repeated calls
        /// accumulate.
        /// </summary>
        public void IncreaseConditionTypeBy(EndConditionType type, int amount)
        {
            foreach (EndCondition e in endConditions)
            {
                if (e.type == type || (type == EndConditionType.AllWinConditions && e.victoryCondition) || (type == EndConditionType.AllLossConditions && !e.victoryCondition) || type == EndConditionType.AllConditions)
                {
                    e.amountComplete += amount;
                    if (e.amountComplete >= e.amountRequired)
                    {
                        // completed is checked here too, so a finished mission is neither reset
                        // nor completed again.
                        if (completed == false && e.victoryCondition == false)
                        {
                            if (resetOnFail)
                            {
                                Reset();
                            }
                        }
                        else if (completed == false && e.victoryCondition == true)
                        {
                            Complete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs every victory condition at or above its goal and every loss condition below its
        /// goal; otherwise it returns without change and a later call can retry. The guard on
        /// completed makes the analytics event fire at most once.
        /// </summary>
        protected void Complete()
        {
            if (completed)
                return;
                
            //Check if all conditions are satisfied
            foreach (EndCondition e in endConditions)
            {
                if (e.victoryCondition)
                {
                    if (e.amountComplete < e.amountRequired)
                    {
                        return;
                    }
                }
                else
                {
                    if (e.amountComplete >= e.amountRequired)
                    {
                        return;
                    }
                }
            }

            completed = true;
            AnalyticsController.Event ("Mission Completed", new []{ "Game" }, new Dictionary<string, string> { {"id", id.ToString()} });

			Debug.Log ("Mission completed: " + LocalizationManager.Instance.GetString (missionName));
        }

        /// <summary>
        /// True as soon as any loss condition has reached its goal. Victory progress is not
        /// considered, and with no conditions the result is false.
        /// </summary>
        public bool Failed()
        {
            foreach (EndCondition e in endConditions)
            {
                if (!e.victoryCondition)
                {
                    if (e.amountComplete >= e.amountRequired)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Pool progress for saving: the active mission, counters, and used and finished mission IDs.
    /// The NonSerialized fields, such as missions, names, prices and lock screens, are not stored
    /// and are empty or default after loading.
    /// </summary>
    [Serializable]
    public class MissionPool
    {
        public MissionPool() { }

        public static MissionPool PoolWithAction(Action<MissionPool> action)
        {
            var c = new MissionPool();

            action(c);

            return c;
        }

		public MissionPoolType id;

        /// <summary>
        /// missions is not saved but activeMission is, so the current mission survives loading
        /// while the list does not.
        /// </summary>
        [NonSerialized]
		public List<Mission> missions;
		public Mission activeMission;
		public int missionsCompleted = 0;
		public int missionsUntilBoss = 0;
		public List<int> usedMissionIds;

        [NonSerialized]
        public string nameKey;
        [NonSerialized]
        public int bossBattleFrequency;
        [NonSerialized]
        public int limitToOpen = 0;
        [NonSerialized]
        public string cardName;
        [NonSerialized]
        public bool locked;
        [NonSerialized]
        public string lockedScreenBg;
        [NonSerialized]
        public int usedMissionListLength;
		[NonSerialized]
		public string musicFile;
        [NonSerialized]
        public string scrollViewItemPrefabName;
        [NonSerialized]
        public int menuBackgroundLevelID;
        [NonSerialized]
        public int unlockPrice;

		/// <summary>
		/// Unlock counts start at 1 for a new pool.
		/// </summary>
		public int missionsUnlocked = 1;
        [OptionalField]
        public int hardcoreMissionsUnlocked = 1;
		public bool lockOpened = false;
		public int bossMissionsWon = 0;
        public Utils.SerializableSet<int> finishedMissionIds;
    }
}
