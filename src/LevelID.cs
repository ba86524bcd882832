/// <summary>
/// Numbers each level with explicit values that are not in declaration order, so casts must use the
/// numbers. The three menu entries use 1 to 3, most levels lie between 51 and 131 with gaps, and
/// testlevel is 999. Unnumbered members continue from the one before them: goalkeeperchallenge is
/// 301, fastgoalschallenge 302 and fastgoalschallenge2 303.
/// </summary>
public enum LevelID
{
    football_mainmenu = 1,

    bumperfields = 101,

    goggles = 103,

    tunnel = 104,

    infinity = 105,

    platform = 106,

    open_rink = 107,

    frosty_rink = 108,

    speed_rails = 110,

    goalkeepers = 112,

    faceoff = 113,

    kickoff = 114,

    football_field = 115,

    bowl = 116,

    bumper_cave = 117,

    two_islands = 118,

    jump_field = 119,

    planet_valley = 121,

    eagle_point_hils = 123,

    double_planets = 124,

    speed_course = 125,

    slam_dunk_center = 126,

    hoop_garden = 127,

    layup_arena = 128,

    rimshot_audit = 129,

    rebound_stadium = 130,

    viking_ship = 131,

    hockey_mainmenu = 2,

    golf_menu_bg = 3,

    collect_challenge = 300,

    goalkeeperchallenge,

    fastgoalschallenge,

    fastgoalschallenge2,

    soccerfield = 51,

    gap = 52,

    playfield = 95,

    pinball = 98,

    testlevel = 999
}
