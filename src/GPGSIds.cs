/*
 * Holds string IDs for seven weekday trial leaderboards and twelve achievements as compile-time
 * constants. Because they are const, each value is copied into calling code when that code is
 * compiled, so callers must be rebuilt after a value changes.
 */
using UnityEngine;

public static class GPGSIds
{
    /// <summary>
    /// The leaderboard constants, one per weekday, are mixed in with the achievement constants, and
    /// declaration order carries no meaning.
    /// </summary>
    public const string leaderboard_wednesdays_trial = "LEADERBOARD_WEDNESDAYS_TRIAL_ID";

    /// <summary>
    /// Each achievement constant here has a constant with the same name and the same value in
    /// GameCenterAchievementIds.
    /// </summary>
    public const string achievement_soccer_hobbyist = "ACHIEVEMENT_SOCCER_HOBBYIST_ID";

    public const string achievement_strong_as_a_diamond = "ACHIEVEMENT_STRONG_AS_A_DIAMOND_ID";

    public const string achievement_soccer_professional = "ACHIEVEMENT_SOCCER_PROFESSIONAL_ID";

    public const string leaderboard_tuesdays_trial = "LEADERBOARD_TUESDAYS_TRIAL_ID";

    public const string achievement_master_upgrader = "ACHIEVEMENT_MASTER_UPGRADER_ID";

    public const string achievement_beginner_completionist = "ACHIEVEMENT_BEGINNER_COMPLETIONIST_ID";

    public const string leaderboard_mondays_trial = "LEADERBOARD_MONDAYS_TRIAL_ID";

    public const string achievement_become_a_star = "ACHIEVEMENT_BECOME_A_STAR_ID";

    public const string leaderboard_sundays_trial = "LEADERBOARD_SUNDAYS_TRIAL_ID";

    public const string achievement_become_a_super_star = "ACHIEVEMENT_BECOME_A_SUPER_STAR_ID";

    public const string achievement_show_them_your_moves = "ACHIEVEMENT_SHOW_THEM_YOUR_MOVES_ID";

    public const string achievement_friendship_is_magic = "ACHIEVEMENT_FRIENDSHIP_IS_MAGIC_ID";

    public const string achievement_beginner_upgrader = "ACHIEVEMENT_BEGINNER_UPGRADER_ID";

    public const string leaderboard_thursdays_trial = "LEADERBOARD_THURSDAYS_TRIAL_ID";

    public const string achievement_catch_them_all = "ACHIEVEMENT_CATCH_THEM_ALL_ID";

    public const string leaderboard_saturdays_trial = "LEADERBOARD_SATURDAYS_TRIAL_ID";

    public const string leaderboard_fridays_trial = "LEADERBOARD_FRIDAYS_TRIAL_ID";

    public const string achievement_master_completionist = "ACHIEVEMENT_MASTER_COMPLETIONIST_ID";
}
