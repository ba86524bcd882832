/*
 * Holds one daily challenge and tracks its progress against the current match. A template is built
 * by ChallengeWithAction, and instantiatedChallenge gives a deep copy with its setup action
 * applied. Match events feed SetConditionTypeUpTo or IncreaseConditionTypeBy. These only act when
 * RequirementsMatched accepts the current match settings and mission state. A reached loss
 * condition clears progress through Reset, while a reached victory condition calls Complete, which
 * pays rewards, records the challenge by IdKey and saves the game.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

namespace Serializer
{
    [Serializable]
    public class DailyChallenge
    {
        public DateTime deadline;
        public bool completed;
        public string descriptionKey;
        public string[] descriptionReplaceStrings;
        public int requirement;
        public int status;
        public int itemId1;
        public int itemId2;
        public bool p1AIOn;
        public bool p2AIOn = true;
        public int requiredArenaID;
        public int requiredP1CarID;
        public int requiredP2CarID;
        public bool allowMission;
        public Mission.Reward[] rewards;
        public Mission.EndCondition[] endConditions;
        /// <summary>
        /// Runs once on each copy made by instantiatedChallenge and is then cleared on that copy.
        /// </summary>
        public Action<DailyChallenge> instantiationAction;
        public Func<bool> allowed;

        /// <summary>
        /// OptionalField lets saved data written without these fields still deserialize; a missing
        /// field keeps its default value.
        /// </summary>
        [OptionalField]
        public int completedChallengesRequired;
        [OptionalField]
        public bool shootingCarRequired;

        public DailyChallenge()
        {

        }

        /// <summary>
        /// Calls the action on a fresh instance so a template can be set up inline and returned in
        /// one expression.
        /// </summary>
        public static DailyChallenge ChallengeWithAction(Action<DailyChallenge> action)
        {
            var c = new DailyChallenge();

            action(c);

            return c;
        }

        /// <summary>
        /// Round-tripping through BinaryFormatter copies the whole object graph, so progress
        /// written to the copy's endConditions leaves the template's untouched.
        /// </summary>
        public DailyChallenge instantiatedChallenge()
        {
            DailyChallenge dc = null;

            //Serialize + Deserialize a deep copy
            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (var ms = new System.IO.MemoryStream())
            {
                bf.Serialize(ms, this);
                ms.Position = 0;

                dc = (DailyChallenge)bf.Deserialize(ms);
            }

            if (dc == null)
            {
                return null;
            }

            if (dc.instantiationAction != null)
            {
                dc.instantiationAction(dc);
            }
            // Clearing the action stops it from running again if this copy is itself copied.
            dc.instantiationAction = null;

            return dc;
        }

        /// <summary>
        /// Example: key "k", P1 car 3, P2 car 0 and arena 2 give "k%3%0%2"; Complete adds this
        /// string to the player's completed list.
        /// </summary>
        public string IdKey()
        {
            return descriptionKey + "%" + requiredP1CarID + "%" + requiredP2CarID + "%" + requiredArenaID;
        }

        /// <summary>
        /// Sums every Coins reward; with no coin rewards the result is 0.
        /// </summary>
        public int CoinRewardAmount()
        {
            int amount = 0;
            foreach (Mission.Reward r in rewards)
            {
                if (r.type == Mission.RewardType.Coins)
                {
                    amount += r.value;
                }
            }
            return amount;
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
        /// Raises each matching condition to at least amount and never lowers it, so 2 with amount
        /// 5 becomes 5, while 2 with amount 1 stays 2. A group type matches every win, every loss
        /// or every condition.
        /// </summary>
        public void SetConditionTypeUpTo(Mission.EndConditionType type, int amount)
        {
            GameManager gm = GameManager.Instance;
            if (!RequirementsMatched())
            {
                return;
            }

            foreach (Mission.EndCondition e in endConditions)
            {
                if (e.type == type || (type == Mission.EndConditionType.AllWinConditions && e.victoryCondition) || (type == Mission.EndConditionType.AllLossConditions && !e.victoryCondition) || type == Mission.EndConditionType.AllConditions)
                {
                    e.amountComplete = Math.Max(e.amountComplete, amount);
                    if (e.amountComplete >= e.amountRequired)
                    {
                        // While status is under requirement, a reached loss condition wipes all
                        // progress, and a reached victory condition completes the challenge once,
                        // guarded by completed.
                        if (status < requirement && e.victoryCondition == false)
                        {
                            Reset();
                        }
                        else if (completed == false && status < requirement && e.victoryCondition == true)
                        {
                            Complete();
                        }
                    }

                    // status mirrors the last matching victory condition's count; it is written
                    // after the check above, so that check compares the previous status.
                    if (e.victoryCondition)
                    {
                        status = e.amountComplete;
                    }
                }
            }
        }

        /// <summary>
        /// Same matching and outcome rules as SetConditionTypeUpTo, but adds amount to each
        /// matching condition instead of taking the maximum.
        /// </summary>
        public void IncreaseConditionTypeBy(Mission.EndConditionType type, int amount)
        {
            Debug.Log("Current daily challenge status: " + status);
            GameManager gm = GameManager.Instance;

            if (!RequirementsMatched())
            {
                return;
            }

            foreach (Mission.EndCondition e in endConditions)
            {
                if (e.type == type || (type == Mission.EndConditionType.AllWinConditions && e.victoryCondition) || (type == Mission.EndConditionType.AllLossConditions && !e.victoryCondition) || type == Mission.EndConditionType.AllConditions)
                {
                    e.amountComplete += amount;
                    if (e.amountComplete >= e.amountRequired)
                    {
                        if (status < requirement && e.victoryCondition == false)
                        {
                            Reset();
                        }
                        else if (completed == false && status < requirement && e.victoryCondition == true)
                        {
                            Complete();
                        }
                    }

                    if (e.victoryCondition)
                    {
                        status = e.amountComplete;
                    }
                }
            }
        }

        /// <summary>
        /// A required ID of 0 accepts any arena or car. Both AI flags must equal the match's.
        /// allowMission true limits the challenge to an active mission, and false limits it to play
        /// outside one.
        /// </summary>
        bool RequirementsMatched()
        {
            var gm = GameManager.Instance;

            //Check arena
            if (requiredArenaID != 0 && requiredArenaID != gm.matchSettings.level)
            {
                return false;
            }

            //Check cars
            if (requiredP1CarID != 0 && requiredP1CarID != gm.matchSettings.p1Car)
            {
                return false;
            }
            if (requiredP2CarID != 0 && requiredP2CarID != gm.matchSettings.p2Car)
            {
                return false;
            }

            //Check AI flags
            if (gm.matchSettings.p1AIOn != p1AIOn || gm.matchSettings.p2AIOn != p2AIOn)
            {
                return false;
            }

            //Check whether it can be allowed in mission
            if (gm.currentMission != null && gm.currentMission.active)
            {
                if (allowMission == false)
                    return false;
            }
            else
            {
                if (allowMission == true)
                    return false;
            }

            return true;
        }

        void Reset()
        {
            status = 0;

            foreach (Mission.EndCondition e in endConditions)
            {
                e.amountComplete = 0;
            }
        }

        /// <summary>
        /// Rewards, statistics and the completed key are all updated before SaveGame so they are
        /// stored together; the UI is told only if a DailyChallengeUI exists in the scene.
        /// </summary>
        void Complete()
        {
            completed = true;
            GameManager.Instance.GiveRewards(rewards, true, "daily challenge");
            GameManager.Instance.PlayerData.statistics.DailyChallengesCompleted++;
            GameManager.Instance.PlayerData.completedDailyChallenges.Add(IdKey());
            GameManager.Instance.SaveGame();
            DailyChallengeUI duib = GameObject.FindObjectOfType<DailyChallengeUI>();
            if (duib != null)
            {
                duib.ShowCompleted();
            }

            Debug.Log("Daily challenge " + descriptionKey + " completed");
        }
    }
}
