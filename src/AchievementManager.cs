/*
 * Reports progress toward platform achievements through Unity's Social API. A fixed table links
 * each achievement key to a category and a required amount, and one category can have several keys
 * with different thresholds. Initialize must be called first and must succeed: authentication
 * finishes asynchronously, and only a successful callback sets the flag that both reporting
 * methods check. Until then, reports are dropped silently. SetAchievementValue reports a
 * percentage to every achievement in a category, while CompleteAchievementType reports 100 only
 * for entries whose threshold equals the given value.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementManager
{
    public enum AchievementType
    {
        WinSoccerGames,
        PlayMultiplayerMatches,
        ShareClips,
        UnlockCharacters,
        CompleteMissions,
        UseUpgradePoints,
        LeagueReached
    }
	
    private class Achievement
    {
        internal string achievementKey;
        internal AchievementType type;
        internal int requiredAmount;

        internal Achievement(string achievementKey, AchievementType type, int requiredAmount)
        {
            this.achievementKey = achievementKey;
            this.type = type;
            this.requiredAmount = requiredAmount;
        }
    }
	

    /// <summary>
    /// Set only inside the successful authentication callback; both reporting methods return
    /// without effect while it is false.
    /// </summary>
    private bool _initialized = false;
    /// <summary>
    /// requiredAmount is the divisor when percentages are computed, so every entry here is
    /// positive; a category may appear more than once.
    /// </summary>
    private Achievement[] _achievements = new Achievement[]
        {
			new Achievement("ACHIEVEMENT_ID_01",AchievementType.WinSoccerGames, 10),
			new Achievement("ACHIEVEMENT_ID_02",AchievementType.WinSoccerGames, 200),
			new Achievement("ACHIEVEMENT_ID_03",AchievementType.PlayMultiplayerMatches, 10),
			new Achievement("ACHIEVEMENT_ID_04",AchievementType.ShareClips, 1),
			new Achievement("ACHIEVEMENT_ID_05",AchievementType.UnlockCharacters, 4),
			new Achievement("ACHIEVEMENT_ID_06",AchievementType.CompleteMissions, 5),
			new Achievement("ACHIEVEMENT_ID_07",AchievementType.CompleteMissions, 25),
			new Achievement("ACHIEVEMENT_ID_08",AchievementType.UseUpgradePoints, 20),
			new Achievement("ACHIEVEMENT_ID_09",AchievementType.UseUpgradePoints, 200),
			new Achievement("ACHIEVEMENT_ID_10",AchievementType.LeagueReached, 4),
			new Achievement("ACHIEVEMENT_ID_11",AchievementType.LeagueReached, 5),
			new Achievement("ACHIEVEMENT_ID_12", AchievementType.LeagueReached, 6)
        };

    public void Initialize()
    {
        UnityEngine.Debug.Log("Init Achievement manager");

        // Only a completed, successful authentication short-circuits here; a call made while an
        // earlier authentication is still pending starts another one.
        if (_initialized == true)
        {
            return;
        }
        // The callback may run later than this call returns, so _initialized stays false until it
        // does.
        Social.localUser.Authenticate(delegate(bool success)
        {
            if (success == true)
            {
                Debug.Log("Social auth succesful");
                _initialized = true;
            }
            else
            {
                Debug.Log("Social auth failed");
            }
        });
    }

    public void SetAchievementValue(AchievementType type, int progress)
    {
        if (_initialized == false)
        {
            return;
        }

        foreach (Achievement achievement in _achievements)
        {
            if (achievement.type == type)
            {
                // Casting to double first avoids integer division, which would give 0 for most
                // inputs. For example, WinSoccerGames with progress 5 reports 5/10*100 = 50 to the
                // first key and 5/200*100 = 2.5 to the second. Progress above the threshold yields
                // more than 100 and is passed on unclamped.
                Social.ReportProgress(achievement.achievementKey, ((double)progress) / achievement.requiredAmount * 100, delegate(bool success)
				{
				});
            }
        }
    }

    public void CompleteAchievementType(AchievementType type, int value)
    {
        if (_initialized == false)
        {
            return;
        }

        foreach (Achievement achievement in _achievements)
        {
            // Matching needs exact equality. LeagueReached with value 5 completes only the entry
            // whose threshold is 5; value 7 matches nothing and reports nothing.
            if (achievement.type == type && achievement.requiredAmount == value)
            {
                Social.ReportProgress(achievement.achievementKey, 100, delegate(bool success)
				{
				});
                // Logged once per matching entry, before and regardless of the report's outcome.
                Debug.Log("Report achievement " + type + " progress: done");
            }
        }
    }
}
