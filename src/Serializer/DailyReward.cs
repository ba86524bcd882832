/*
 * Tracks the daily login reward streak: TryGetDailyRewardPopup grants at most one reward per day,
 * counts consecutive days, initializes the given popup and saves the game.
 */
using System;
using UnityEngine;

namespace Serializer
{
    [Serializable]
    public class DailyReward
    {
        public int consecutiveDays;
        public DateTime previousRewardDate;
        public DateTime nextRewardTime;

        public DailyReward()
        {
            consecutiveDays = 0;
        }

        public DailyRewardPopup TryGetDailyRewardPopup(DailyRewardPopup dailyRewardPopupScript)
        {
            if (GameManager.Instance.FirstRun)
            {
                return null;
            }

            DateTime currTime = GameManager.Instance.GetServerOrDeviceTime();
            Debug.Log("CURR TIME " + currTime.ToString());
            Debug.Log("NEXT REWARD TIME " + nextRewardTime.ToString());
            // After a grant, the next one opens at midnight of the following day. The streak goes
            // on only if today is the day after the last reward; otherwise it drops to 0 and then
            // becomes 1. Example: rewards on day N and N+1 give 2, and a gap gives 1.
            if (currTime > nextRewardTime)
            {
                nextRewardTime = currTime.AddDays(1).Date;

                if (!currTime.Date.Equals(previousRewardDate.AddDays(1).Date))
                {
                    consecutiveDays = 0;
                }

                previousRewardDate = currTime.Date;
                consecutiveDays++;

                dailyRewardPopupScript.Init(consecutiveDays, nextRewardTime);
                GameManager.Instance.SaveGame();
                
                return dailyRewardPopupScript;
            }
            else
            {
                GameManager.Instance.SaveGame();
                return null;
            }
        }
    }
}
