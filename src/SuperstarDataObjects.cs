/*
 * Generates a day's mission from a seed. GetMissionTypeWithSeed creates one System.Random,
 * rebuilds the theme, collector and type dictionaries, and fills the themes. It then builds one
 * SuperstarMissionType per mission type, drawing a player one, player two and arena theme for
 * each, and finally draws which type to return. All draws come from that one generator in a fixed
 * order, so the same seed and theme data give the same mission. Initialize prepares the fixed
 * headless and collector themes that those missions reference. Missions tied to a day offset are
 * kept in a separate dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Serializer;
using System.Linq;

public class SuperstarDataObjects
{
    /// <summary>
    /// GetRandomMissionType draws a value from 0 to LENGTH - 1, so each value below LENGTH needs an
    /// entry in dailyMissionTypes.
    /// </summary>
    public enum MissionTypes
    {
        KOTH_DEFAULT = 0,
        KOTH_KILL_ENEMIES_IN_TIME = 1,
        KOTH_HEADLESS = 2,
        KOTH_SURVIVE = 3,

        CLASSIC_DEFAULT = 4,
        CLASSIC_FLAWLESS = 5,

        COLLECT = 6,

        LENGTH//Should ALWAYS be the last one
    }

    /// <summary>
    /// Theme draws use LENGTH as an exclusive bound, covering values 0 to 27; a drawn value with no
    /// entry in dailyMissionThemes gives no theme.
    /// </summary>
    public enum MissionThemes
    {
        DAVID = 0,
        GOLIATH = 1,
        LAVA = 2,
        DINOSAUR = 3,
        HORROR = 4,
        BONES = 5,
        CONSTRUCTION = 6,
        POLICE = 7,
        MOTORDROME = 8,
        SHOOTING_ARMY = 9,
        BOATS = 10,
        ALIEN = 11,
        SPACE = 12,
        COWS = 13,
        ALIEN_BOSS = 14,
        KRAMPUS = 15,
        DEVELOPERS = 16,
        HORSES = 17,
        MONSTERS = 18,
        BIKES = 19,
        WINTER = 20,
        ROCKETS = 21,
        MIDDLECLASS = 22,
        BANANAS = 23,
        FAST = 24,
        ROBBERS = 25,
        SHOOTING_LASER = 26,
        SHOOTING_WINTER = 27,
        LENGTH//Should ALWAYS be the last one
    }

    /// <summary>
    /// Missions are keyed by their dayOffset; the dictionary is created on first add, so it stays
    /// null until a mission is added.
    /// </summary>
    public Dictionary<int, Mission> dateSpecificDailyMissions;

    public Dictionary<MissionThemes, SuperstarMissionTheme> dailyMissionThemes;
    public Dictionary<MissionTypes, SuperstarMissionType> dailyMissionTypes;

    /// <summary>
    /// Collector arena themes are keyed 0 to Count - 1, because the collect mission picks a key in
    /// that range.
    /// </summary>
    private Dictionary<int, SuperstarMissionTheme> collectorThemes;
    /// <summary>
    /// Fixed arena theme for the headless mission: it has no car or helmet pool and an empty level
    /// pool.
    /// </summary>
    private SuperstarMissionTheme headlessLevelTheme;

    /// <summary>
    /// Fixed player one theme for the collect mission; it has no helmet or level pool.
    /// </summary>
    private SuperstarMissionTheme collectorCarTheme;

    private ArrayList countryHelmets = new ArrayList();

    /// <summary>
    /// Shared by every random step in mission building; adding, removing or reordering any draw
    /// changes what a given seed produces.
    /// </summary>
    public System.Random rnd;

    public SuperstarDataObjects()
    {
    }

    /// <summary>
    /// Sets up the date-specific missions and the two fixed themes; the headless and collect
    /// missions place these themes into their theme lists.
    /// </summary>
    public void Initialize()
    {
        InitializeDateSpecificMissions();

        headlessLevelTheme = new SuperstarMissionTheme();
        headlessLevelTheme.name = "headless";
        headlessLevelTheme.carPool = null;
        headlessLevelTheme.helmetPool = null;
        headlessLevelTheme.levelPool = new ArrayList();

        collectorCarTheme = new SuperstarMissionTheme();
        collectorCarTheme.name = "collectors";
        collectorCarTheme.helmetPool = null;
        collectorCarTheme.levelPool = null;
    }

    private void InitializeDateSpecificMissions()
    {
    }

    void AddSpecificDailyMission(Mission m)
    {
        if (dateSpecificDailyMissions == null)
        {
            dateSpecificDailyMissions = new Dictionary<int, Mission>();
        }
        // Add throws if another mission already uses this dayOffset, so each offset holds at most
        // one mission.
        dateSpecificDailyMissions.Add(m.dayOffset, m);
    }

    /// <summary>
    /// Returns default(Mission) both when the dictionary was never created and when TryGetValue
    /// finds no entry for offset.
    /// </summary>
    public Mission GetDateSpecificMission(int offset)
    {
        Mission date;
        if (dateSpecificDailyMissions == null)
        {
            return default(Mission);
        }
        dateSpecificDailyMissions.TryGetValue(offset, out date);
        return date;
    }

    public SuperstarMissionType GetMissionTypeWithSeed(int seedNumber)
    {
        // A new generator and new dictionaries on each call make the result depend on the seed
        // alone, not on earlier calls; reusing the old dictionaries would make the Add calls throw
        // on duplicate keys.
        rnd = new System.Random(seedNumber);
        dailyMissionThemes = new Dictionary<MissionThemes, SuperstarMissionTheme>();
        collectorThemes = new Dictionary<int, SuperstarMissionTheme>();

        dailyMissionTypes = new Dictionary<MissionTypes, SuperstarMissionType>();

        // Themes come first because building each mission type draws from dailyMissionThemes and
        // collectorThemes.
        InitMissionThemes();

        InitMissionTypes();

        return GetRandomMissionType();
    }

    SuperstarMissionType GetRandomMissionType()
    {
        int enumLength = (int)MissionTypes.LENGTH;
        // The upper bound of Next is exclusive, so with seven types this yields 0 to 6; it is the
        // last draw, made after all theme draws.
        int missionRandomIndex = rnd.Next(0, enumLength);

        SuperstarMissionType mission;
        MissionTypes type = (MissionTypes)missionRandomIndex;
        dailyMissionTypes.TryGetValue(type, out mission);
        return mission;
    }

    private void InitMissionThemes()
    {
    }

    private SuperstarMissionTheme GetRandomThemeForPlayer()
    {
        int enumLength = (int)MissionThemes.LENGTH;

        SuperstarMissionTheme mission;
        int missionRandomIndex;
        // Redraws until the theme has a car or helmet pool, so a theme with neither is never given
        // to a player; at least one such theme must exist for the loop to end.
        do
        {
            missionRandomIndex = rnd.Next(0, enumLength);
            MissionThemes type = (MissionThemes)missionRandomIndex;
            dailyMissionThemes.TryGetValue(type, out mission);
        } while (mission.carPool == null && mission.helmetPool == null);
        return mission;
    }

    /// <summary>
    /// Makes one draw with no filter, so the arena theme can be any theme, whether or not it has
    /// pools.
    /// </summary>
    private SuperstarMissionTheme GetRandomCommonTheme()
    {
        int enumLength = (int)MissionThemes.LENGTH;

        int missionRandomIndex = rnd.Next(0, enumLength);

        SuperstarMissionTheme mission;
        MissionThemes type = (MissionThemes)missionRandomIndex;
        dailyMissionThemes.TryGetValue(type, out mission);
        return mission;
    }

    private void InitMissionTypes()
    {
        // Each mission draws in the same order: the player one theme, the player two theme, the
        // arena theme, then any counts.
        SuperstarMissionType mission0 = new SuperstarMissionType();
        mission0.gameMode = Utils.GameMode.Koth;
        mission0.missionType = MissionTypes.KOTH_DEFAULT;
        mission0.missionDescription = "kill_x_enemies";
        SuperstarMissionTheme p0Mission = GetRandomThemeForPlayer();
        SuperstarMissionTheme p1Mission = GetRandomThemeForPlayer();
        SuperstarMissionTheme themem0 = GetRandomCommonTheme();
        mission0.p1Themes = new ArrayList { p0Mission };
        mission0.p2Themes = new ArrayList { p1Mission };
        mission0.commonThemes = new ArrayList { themem0 };

        // Enemy count depends on player two's car size, with larger cars giving fewer enemies:
        // GIANT gives 2; HUGE always gives 3, since Next(3, 4) can only return 3; BIG gives 3 to
        // 4, NORMAL 3 to 5, SMALL 4 to 6 and TINY 5 to 8.
        if (p1Mission.carSize == SuperstarMissionTheme.CarSize.GIANT)
        {
            mission0.enemies = 2;
        }
        else if (p1Mission.carSize == SuperstarMissionTheme.CarSize.HUGE)
        {
            mission0.enemies = rnd.Next(3, 4);
        }
        else if (p1Mission.carSize == SuperstarMissionTheme.CarSize.BIG)
        {
            mission0.enemies = rnd.Next(3, 5);
        }
        else if (p1Mission.carSize == SuperstarMissionTheme.CarSize.NORMAL)
        {
            mission0.enemies = rnd.Next(3, 6);
        }
        else if (p1Mission.carSize == SuperstarMissionTheme.CarSize.SMALL)
        {
            mission0.enemies = rnd.Next(4, 7);
        }
        else if (p1Mission.carSize == SuperstarMissionTheme.CarSize.TINY)
        {
            mission0.enemies = rnd.Next(5, 9);
        }
        else if (themem0.carSize == SuperstarMissionTheme.CarSize.GIANT)
        {
            mission0.enemies = 2;
        }
        else
        {
            mission0.enemies = 3;
        }
        dailyMissionTypes.Add(mission0.missionType, mission0);

        //This mission have a timer parameter and a killAmount parameter, to try to elimitate all enemies in that time
        SuperstarMissionType mission1 = new SuperstarMissionType();
        mission1.gameMode = Utils.GameMode.Koth;
        mission1.missionType = MissionTypes.KOTH_KILL_ENEMIES_IN_TIME;
        mission1.missionDescription = "kill_x_in_y_seconds";
        SuperstarMissionTheme p2Mission = GetRandomThemeForPlayer();
        SuperstarMissionTheme p3Mission = GetRandomThemeForPlayer();
        SuperstarMissionTheme themem1 = GetRandomCommonTheme();
        mission1.p1Themes = new ArrayList { p2Mission };
        mission1.p2Themes = new ArrayList { p3Mission };
        mission1.commonThemes = new ArrayList { themem1 };

        // Uses the same size table as the default mission.
        if (p3Mission.carSize == SuperstarMissionTheme.CarSize.GIANT)
        {
            mission1.enemies = 2;
        }
        else if (p3Mission.carSize == SuperstarMissionTheme.CarSize.HUGE)
        {
            mission1.enemies = rnd.Next(3, 4);
        }
        else if (p3Mission.carSize == SuperstarMissionTheme.CarSize.BIG)
        {
            mission1.enemies = rnd.Next(3, 5);
        }
        else if (p3Mission.carSize == SuperstarMissionTheme.CarSize.NORMAL)
        {
            mission1.enemies = rnd.Next(3, 6);
        }
        else if (p3Mission.carSize == SuperstarMissionTheme.CarSize.SMALL)
        {
            mission1.enemies = rnd.Next(4, 7);
        }
        else if (p3Mission.carSize == SuperstarMissionTheme.CarSize.TINY)
        {
            mission1.enemies = rnd.Next(5, 9);
        }
        else if (themem1.carSize == SuperstarMissionTheme.CarSize.GIANT)
        {
            mission1.enemies = 2;
        }
        else
        {
            mission1.enemies = 3;
        }
        // The time limit grows with the target: 4 enemies give 4 * 5 + 10 = 30 seconds.
        mission1.seconds = (mission1.enemies * 5) + 10;
        dailyMissionTypes.Add(mission1.missionType, mission1);

        SuperstarMissionType mission2 = new SuperstarMissionType();
        mission2.gameMode = Utils.GameMode.Koth;
        mission2.missionType = MissionTypes.KOTH_HEADLESS;
        mission2.missionDescription = "kill_x_enemies";
        // Player two wears an invisible helmet, and the mission type itself is flagged epic.
        mission2.useInvisibleHelmetForP2 = true;
        mission2.epic = true;
        SuperstarMissionTheme p4Mission = GetRandomThemeForPlayer();
        // Each reroll is a fresh filtered draw that also advances the generator, which shifts
        // every later value for this seed; player two also excludes boats and army.
        while (p4Mission.name.Equals("no_gravity") || p4Mission.name.Equals("krampus"))//No krampus because of the scarf
        {
            p4Mission = GetRandomThemeForPlayer();
        }
        SuperstarMissionTheme p5Mission = GetRandomThemeForPlayer();
        while (p5Mission.name.Equals("no_gravity") || p5Mission.name.Equals("krampus") || p5Mission.name.Equals("boats") || p5Mission.name.Equals("army"))//No krampus because of the scarf
        {
            p5Mission = GetRandomThemeForPlayer();
        }

        mission2.p1Themes = new ArrayList { p4Mission };
        mission2.p2Themes = new ArrayList { p5Mission };
        // The arena is always the fixed headless theme, so this mission makes no common-theme
        // draw.
        mission2.commonThemes = new ArrayList { headlessLevelTheme };

        // GIANT gives 1, TINY gives 3 to 4, and every other size gives 2, since Next(2, 3) only
        // returns 2 but still consumes a draw.
        if (p5Mission.carSize == SuperstarMissionTheme.CarSize.GIANT)
        {
            mission2.enemies = 1;
        }
        else if (p5Mission.carSize == SuperstarMissionTheme.CarSize.TINY)
        {
            mission2.enemies = rnd.Next(3, 5);
        }
        else
        {
            mission2.enemies = rnd.Next(2, 3);
        }
        dailyMissionTypes.Add(mission2.missionType, mission2);


        //This mission lasts for x seconds and you have to stay alive while you kill a lot of enemies
        SuperstarMissionType mission3 = new SuperstarMissionType();
        mission3.gameMode = Utils.GameMode.Koth;
        mission3.missionType = MissionTypes.KOTH_SURVIVE;
        mission3.missionDescription = "survive";
        SuperstarMissionTheme p6Mission = GetRandomThemeForPlayer();
        SuperstarMissionTheme p7Mission = GetRandomThemeForPlayer();
        SuperstarMissionTheme themem3 = GetRandomCommonTheme();
        mission3.p1Themes = new ArrayList { p6Mission };
        mission3.p2Themes = new ArrayList { p7Mission };
        mission3.commonThemes = new ArrayList { themem3 };

        // Survival time follows player two's car size: 15 s for GIANT or HUGE, 20 for BIG, 25 for
        // NORMAL, and 30 for SMALL or TINY.
        if (p7Mission.carSize == SuperstarMissionTheme.CarSize.GIANT)
        {
            mission3.timeToSurvive = 15;
        }
        else if (p7Mission.carSize == SuperstarMissionTheme.CarSize.HUGE)
        {
            mission3.timeToSurvive = 15;
        }
        else if (p7Mission.carSize == SuperstarMissionTheme.CarSize.BIG)
        {
            mission3.timeToSurvive = 20;
        }
        else if (p7Mission.carSize == SuperstarMissionTheme.CarSize.NORMAL)
        {
            mission3.timeToSurvive = 25;
        }
        else if (p7Mission.carSize == SuperstarMissionTheme.CarSize.SMALL)
        {
            mission3.timeToSurvive = 30;
        }
        else if (p7Mission.carSize == SuperstarMissionTheme.CarSize.TINY)
        {
            mission3.timeToSurvive = 30;
        }
        else
        {
            mission3.enemies = 20;
        }
        dailyMissionTypes.Add(mission3.missionType, mission3);

        //And now the classic match.
        //You need to win, the original.
        SuperstarMissionType mission4 = new SuperstarMissionType();
        mission4.gameMode = Utils.GameMode.Classic;
        mission4.missionType = MissionTypes.CLASSIC_DEFAULT;
        mission4.missionDescription = "win_a_match";
        SuperstarMissionTheme p8Mission = GetRandomThemeForPlayer();
        SuperstarMissionTheme p9Mission = GetRandomThemeForPlayer();
        SuperstarMissionTheme themem4 = GetRandomCommonTheme();
        mission4.p1Themes = new ArrayList { p8Mission };
        mission4.p2Themes = new ArrayList { p9Mission };
        mission4.commonThemes = new ArrayList { themem4 };
        // Classic missions set no enemy, time or collectable values.
        dailyMissionTypes.Add(mission4.missionType, mission4);

        SuperstarMissionType mission5 = new SuperstarMissionType();
        mission5.gameMode = Utils.GameMode.Classic;
        mission5.missionType = MissionTypes.CLASSIC_FLAWLESS;
        mission5.missionDescription = "win_without_dying";
        SuperstarMissionTheme p10Mission = GetRandomThemeForPlayer();
        SuperstarMissionTheme p11Mission = GetRandomThemeForPlayer();
        SuperstarMissionTheme themem5 = GetRandomCommonTheme();
        mission5.p1Themes = new ArrayList { p10Mission };
        mission5.p2Themes = new ArrayList { p11Mission };
        mission5.commonThemes = new ArrayList { themem5 };
        dailyMissionTypes.Add(mission5.missionType, mission5);

        SuperstarMissionType mission6 = new SuperstarMissionType();
        mission6.gameMode = Utils.GameMode.Koth;
        mission6.missionType = MissionTypes.COLLECT;
        mission6.missionDescription = "collect_x_gifts";
        SuperstarMissionTheme pie;
        // COLLECTOR SPAWN POINTS
        int value =rnd.Next(0, collectorThemes.Count);
        collectorThemes.TryGetValue(value, out pie);

        // Player one always uses the fixed collector car theme rather than a random one.
        SuperstarMissionTheme p12Mission = collectorCarTheme;
        SuperstarMissionTheme p13Mission = GetRandomThemeForPlayer();
        //COLLECTABLE ENEMIES
        while (p13Mission.name.Equals("no_gravity") || p13Mission.name.Equals("krampus"))
        {
            p13Mission = GetRandomThemeForPlayer();
        }
        SuperstarMissionTheme themem6 = pie;
        // The number of items and their layout come from the chosen collector arena theme.
        mission6.itemsToCollect = themem6.maxAmountOfCollectables;
        mission6.collectableLayout = themem6.collectableLayout;
        mission6.collectableObject = "PresentPickUp";
        mission6.p1Themes = new ArrayList { p12Mission };
        mission6.p2Themes = new ArrayList { p13Mission };
        mission6.commonThemes = new ArrayList { themem6 };
        // Enemies by player two's car size: GIANT gives 2, HUGE 3, BIG 8, and NORMAL, SMALL and
        // TINY 15.
        if (p13Mission.carSize == SuperstarMissionTheme.CarSize.GIANT)
        {
            mission6.enemies = 2;
        }
        else if (p13Mission.carSize == SuperstarMissionTheme.CarSize.HUGE)
        {
            mission6.enemies = rnd.Next(3, 4);
        }
        else if (p13Mission.carSize == SuperstarMissionTheme.CarSize.BIG)
        {
            mission6.enemies = 8;
        }
        else if (p13Mission.carSize == SuperstarMissionTheme.CarSize.NORMAL)
        {
            mission6.enemies = 15;
        }
        else if (p13Mission.carSize == SuperstarMissionTheme.CarSize.SMALL)
        {
            mission6.enemies = 15;
        }
        else if (p13Mission.carSize == SuperstarMissionTheme.CarSize.TINY)
        {
            mission6.enemies = 15;
        }
        else
        {
            mission6.enemies = 8;
        }
        dailyMissionTypes.Add(mission6.missionType, mission6);
    }
}
