/*
 * Declares the enums, an empty identity class, a message interface and a table of string constants
 * for the game, its zlib compression code, the PlayFab client models and a binary serializer. None
 * of these types holds logic or shared state. Each enum member without an explicit value takes the
 * previous member's number plus one, starting at 0, so inserting or reordering members changes
 * what a saved number means. Currency and Region each appear in two namespaces as separate types,
 * so code that imports both namespaces must qualify the name.
 */
namespace Ionic.Zlib
{
    /// <summary>
    /// Compress is 0, so an unset field of this type reads as Compress.
    /// </summary>
    public enum CompressionMode
    {
        Compress, 
        Decompress
    }

    public enum CompressionStrategy
    {
        Default,
        Filtered,
        HuffmanOnly
    }

    internal enum DeflateFlavor
    {
        Store, 
        Fast, 
        Slow
    }

    /// <summary>
    /// Members run from None at 0 to Finish at 4 in the order listed, so comparing two flush types
    /// by number puts Finish highest.
    /// </summary>
    public enum FlushType
    {
        None, 
        Partial, 
        Sync, 
        Full, 
        Finish
    }

    internal enum ZlibStreamFlavor
    {
        /// <summary>
        /// ZLIB is set to 1950 and the next two follow by one, so DEFLATE is 1951 and GZIP is 1952.
        /// No member is 0, so a default-valued field of this type matches no name.
        /// </summary>
        ZLIB = 1950, 
        DEFLATE, 
        GZIP
    }
}

namespace PlayFab
{
    /// <summary>
    /// The Flags attribute marks the values as bits that combine. Debug, Info, Warning and Error
    /// are 1, 2, 4 and 8, and All is 15, the OR of the four. For example, Warning | Error is 12; 12
    /// &amp; Info is 0, so Info is not set, while 12 &amp; Warning is 4, so Warning is set.
    /// </summary>
    [System.FlagsAttribute()]
    public enum PlayFabLogLevel
    {
        None, 
        Debug = 1, 
        Info = 2, 
        Warning = 4, 
        Error = 8, 
        All = 15
    }
}

namespace PlayFab.ClientModels
{
    public enum CloudScriptRevisionOption
    {
        Live,
        Latest,
        Specific
    }

    /// <summary>
    /// Each code takes its position as its number, starting with AED at 0. The list is
    /// alphabetical, so adding a code in the middle shifts every later number. Utils.Currency is a
    /// separate type with the same name.
    /// </summary>
    public enum Currency
    {
        AED, 
        AFN, 
        ALL, 
        AMD, 
        ANG, 
        AOA, 
        ARS, 
        AUD, 
        AWG, 
        AZN, 
        BAM, 
        BBD, 
        BDT, 
        BGN, 
        BHD, 
        BIF, 
        BMD, 
        BND, 
        BOB, 
        BRL, 
        BSD, 
        BTN, 
        BWP, 
        BYR, 
        BZD, 
        CAD, 
        CDF, 
        CHF, 
        CLP, 
        CNY, 
        COP, 
        CRC, 
        CUC, 
        CUP, 
        CVE, 
        CZK, 
        DJF, 
        DKK, 
        DOP, 
        DZD, 
        EGP, 
        ERN, 
        ETB, 
        EUR, 
        FJD, 
        FKP, 
        GBP, 
        GEL, 
        GGP, 
        GHS, 
        GIP, 
        GMD, 
        GNF, 
        GTQ, 
        GYD, 
        HKD, 
        HNL, 
        HRK, 
        HTG, 
        HUF, 
        IDR, 
        ILS, 
        IMP, 
        INR, 
        IQD, 
        IRR, 
        ISK, 
        JEP, 
        JMD, 
        JOD, 
        JPY, 
        KES, 
        KGS, 
        KHR, 
        KMF, 
        KPW, 
        KRW, 
        KWD, 
        KYD, 
        KZT, 
        LAK, 
        LBP, 
        LKR, 
        LRD, 
        LSL, 
        LYD, 
        MAD, 
        MDL, 
        MGA, 
        MKD, 
        MMK, 
        MNT, 
        MOP, 
        MRO, 
        MUR, 
        MVR, 
        MWK, 
        MXN, 
        MYR, 
        MZN, 
        NAD, 
        NGN, 
        NIO, 
        NOK, 
        NPR, 
        NZD, 
        OMR, 
        PAB, 
        PEN, 
        PGK, 
        PHP, 
        PKR, 
        PLN, 
        PYG, 
        QAR, 
        RON, 
        RSD, 
        RUB, 
        RWF, 
        SAR, 
        SBD, 
        SCR, 
        SDG, 
        SEK, 
        SGD, 
        SHP, 
        SLL, 
        SOS, 
        SPL, 
        SRD, 
        STD, 
        SVC, 
        SYP, 
        SZL, 
        THB, 
        TJS, 
        TMT, 
        TND, 
        TOP, 
        TRY, 
        TTD, 
        TVD, 
        TWD, 
        TZS, 
        UAH, 
        UGX, 
        USD, 
        UYU, 
        UZS, 
        VEF, 
        VND, 
        VUV, 
        WST, 
        XAF, 
        XCD, 
        XDR, 
        XOF, 
        XPF, 
        YER, 
        ZAR, 
        ZMW, 
        ZWD
    }

    public enum MatchmakeStatus
    {
        Complete,
        Waiting,
        GameNotFound
    }

    /// <summary>
    /// Has the same members in the same order as PlayFab.UUnit.Region, so USCentral is 0 and
    /// Australia is 6 in both. They are still distinct types, and converting one to the other needs
    /// an explicit cast through the number.
    /// </summary>
    public enum Region
    {
        USCentral, 
        USEast, 
        EUWest, 
        Singapore, 
        Japan, 
        Brazil, 
        Australia
    }

    public enum TitleActivationStatus
    {
        None, 
        ActivatedTitleKey, 
        PendingSteam, 
        ActivatedSteam, 
        RevokedSteam
    }

    /// <summary>
    /// Invalid is 0, so a status that was never assigned reads as Invalid rather than as any open
    /// state.
    /// </summary>
    public enum TradeStatus
    {
        Invalid, 
        Opening, 
        Open, 
        Accepting, 
        Accepted, 
        Filled, 
        Cancelled
    }

    public enum UserDataPermission
    {
        Private, 
        Public
    }

    public enum UserOrigination
    {
        Organic, 
        Steam, 
        Google, 
        Amazon, 
        Facebook, 
        Kongregate, 
        GamersFirst, 
        Unknown, 
        IOS, 
        LoadTest, 
        Android, 
        PSN, 
        GameCenter, 
        CustomId, 
        XboxLive, 
        Parse
    }
}

namespace PlayFab.UUnit
{
    public enum Region
    {
        USCentral,
        USEast,
        EUWest,
        Singapore,
        Japan,
        Brazil,
        Australia
    }
}

namespace Serializer
{
    /// <summary>
    /// Car ids as the ladder passes them to GameManager.GetCar. RD85R is the formula car (CarID.formula),
    /// the one drawn with the formula_blue_built sprite; P16 follows it.
    /// </summary>
    public enum eCarId
    {
        /// <summary>
        /// Takes its number from CarID.formula, so P16 is always one more than that value, and
        /// changing CarID.formula moves both members.
        /// </summary>
        CAR_ID_RD85R = CarID.formula,
        CAR_ID_P16
    }

    /// <summary>
    /// Phase numbers stored in PlayerData.gamePhase. The ladder onboarding runs in phase 1 and
    /// ends by moving to PHASE_PICKER, the phase MainMenu sets once the ladder intro was shown.
    /// </summary>
    public enum eGamePhase
    {
        /// <summary>
        /// PHASE_PICKER is 2, the same number as Utils.OnboardingPhases.UpgradeIntro, so a stored
        /// phase of 2 matches both names.
        /// </summary>
        PHASE_PICKER = 2
    }

    /// <summary>
    /// Who a ladder car stands for (LadderCar.carType): the local player, a friend, or a red rival.
    /// </summary>
    public enum eGender
    {
        ME,
        YOU,
        CPU
    }

    public enum MissionPoolType
    {
        Classic,
        Aliens,
        Motordrome,
        Halloween,
        Christmas,
        Dinosaurs
    }

    [System.Serializable]
    public enum RequirementType
    {
        Character,
        Arena,
        Skill
    }

    /// <summary>
    /// AnySport sits at 2, between IceHockey and AmericanFootball. From AmericanFootball on, these
    /// numbers are one higher than the same sport in Utils.SportsType: AmericanFootball is 3 here
    /// and 2 there, and Basketball is 5 here and 4 there.
    /// </summary>
    [System.Serializable]
    public enum SportsMissionTags
    {
        Football,
        IceHockey,
        AnySport,
        AmericanFootball,
        Golf,
        Basketball
    }
}

namespace Utils
{
    /// <summary>
    /// Members are numbered 0 to 6 in order, GamesPlayed1PScore first and Free last.
    /// </summary>
    public enum AchievementConditionType
    {
        GamesPlayed1PScore, 
        GamesPlayed2PScore, 
        FlawlessVictories,
        Nemesis,
        MissionsCompleted,
        Mission,
        Free
    }

    public enum AdRewardType
    {
        None,
        Coins,
        SkipMissionWaitTime,
        SkipMission,
        DoubleMissionRewardCoins,
        UseCowBall,
        TwoVsTwo
    }

    /// <summary>
    /// Coins is 0 and Keys is 1. PlayFab.ClientModels.Currency is a different type with the same
    /// name.
    /// </summary>
    public enum Currency
    {
        Coins, 
        Keys
    }

    public enum GameMode
    {
        Classic, 
        Koth, 
        Multiplayer, 
        Football, 
        FootballMission, 
        FootballKoth,
        FootballCareer
    }

    /// <summary>
    /// Phase number stored in PlayerData.gamePhase. The referral reward promotion shows in this
    /// phase, and its button (SportsBobbleHeadManager.OnClickAddTickets) moves on to phase 10.
    /// </summary>
    public enum GamePhase
    {
        /// <summary>
        /// 9 is the only named value. Any other phase number cast to this type is still a legal
        /// value, but it has no name.
        /// </summary>
        RefferalFriendFounded = 9
    }

    public enum GroundType
    {
        Stone, 
        Sand, 
        Snow
    }

    public enum ItemType
    {
        Car, 
        Level, 
        Helmet
    }

    /// <summary>
    /// Current is -1, the value of PlayerData.currentLanguage that makes LocalizationManager take
    /// the device language.
    /// </summary>
    public enum Language
    {
        Current = -1
    }

    public enum LevelCameraPosition
    {
        Top, 
        Motordrome
    }

    public enum LevelMirroringType
    {
        None,
        Rotate,
        Manual
    }

    /// <summary>
    /// The sport themes start at 3, after Default, Random and Locked, so each one equals its
    /// Utils.SportsType counterpart plus 3. Football is 3 here and 0 there; MotorSports is 9 here
    /// and 6 there.
    /// </summary>
    public enum LevelTheme
    {
        Default, 
        Random,
        Locked, 
        Football,
        Icehockey,
        AmericanFootball,
        Golf,
        Basketball,
        StreetBasketball,
        MotorSports
    }

    public enum LevelType
    {
        Cave, 
        Outside, 
        Circuit, 
        Tower
    }

    /// <summary>
    /// Slide directions stored in MenuScreenBase.EnterDir and ExitDir as ints; Left is 0.
    /// </summary>
    public enum MenuEnterExitDirection
    {
        Left
    }

    /// <summary>
    /// Null is 0, so an unset Menus field reads as Null. The others follow in order, from Main at 1
    /// to CharacterUpgrade at 13.
    /// </summary>
    public enum Menus
    {
        Null, 
        Main, 
        ModeSelection, 
        CarSelection, 
        Casino, 
        Statistics, 
        IAPShop, 
        MissionMenu, 
        MissionSelection, 
        Settings, 
        ModeSelection2P, 
        SuperstarStadium,
        VoteForNewSport,
        CharacterUpgrade
    }

    /// <summary>
    /// Phase numbers stored in PlayerData.gamePhase: SidebarScript starts the upgrade tutorial in
    /// phase 2 and finishes it in phase 3.
    /// </summary>
    public enum OnboardingPhases
    {
        UpgradeIntro = 2,
        /// <summary>
        /// Takes 3, one past UpgradeIntro, the phase the tutorial finishes in.
        /// </summary>
        UpgradeUpgrade
    }

    public enum Orientation
    {
        Vertical, 
        Horizontal
    }

    /// <summary>
    /// Info is 0, so an unset popup field reads as Info. The others take their list positions,
    /// ending with KingOfTheHill.
    /// </summary>
    public enum Popups
    {
        Info, 
        SaleIap, 
        CoinReward, 
        NoCoins, 
        ZeroWinChance, 
        WinPopup, 
        NotifyPopup,
        TextWithCoinShowerPopup,
        ImageWithDescriptionPopup,
        ItemUnlockedPopup,
        SkipMissionPopup,
        Iap,
        DailyChallengeReward,
        Gift,
        UpdateAvailable,
        LeagueOnboarding,
        NoTickets,
        StarLeagueOnboarding,
        SuperstarLeagueOnboarding,
        DirectBuy,
        OutOfCoins,
        FacebookGift,
        PushNotification,
        KingOfTheHill
    }

    /// <summary>
    /// Low is 0, the level QualitySettingsManager.GetQualityLevel reports for low-powered devices.
    /// </summary>
    public enum QualityLevel
    {
        Low
    }

    public enum Scenes
    {
        Main, 
        Menu
    }

    /// <summary>
    /// Football is 0 and MotorSports is 6. The same sports carry different numbers in LevelTheme
    /// and SportsMissionTags, so converting between these types needs more than a plain cast.
    /// </summary>
    public enum SportsType
    {
        Football,
        Icehockey,
        AmericanFootball,
        Golf,
        Basketball,
        StreetBasketball,
        MotorSports
    }

    /// <summary>
    /// Inactive is 0, the value of an unset field of this type.
    /// </summary>
    public enum SuddenDeathState
    {
        Inactive,
        Ascending,
        Stationary,
        Descending,
        FastRetracting
    }

    public enum SuddenDeathType
    {
        Water, 
        Asteroids,
        Spikes,
        StaticWater,
        Volcano,
        Cows
    }

    /// <summary>
    /// None is 0, so an item with no unlock source set reads as None.
    /// </summary>
    public enum UnlockedBy
    {
        None, 
        Achievement, 
        SlotMachine,
        IAP
    }

}

namespace Utils.Binary
{

    /// <summary>
    /// Backed by a byte, so each of its values 0, 1 and 2 fits in a single byte.
    /// </summary>
    internal enum ArrayStructure : byte
    {
        SingleDimensional, 
        Jagged, 
        MultiDimensional
    }

    /// <summary>
    /// The identity an IInternalMessage is addressed to.
    /// </summary>
    internal class Identity
    {
    }

    /// <summary>
    /// Both properties can be read and written, so an implementer must allow the target identity
    /// and the Uri to be set as well as read.
    /// </summary>
    internal interface IInternalMessage
    {
        Identity TargetIdentity { get; set; }

        string Uri { get; set; }
    }

    /// <summary>
    /// Backed by a byte, with the four statuses numbered 0 to 3 in the order listed. Unregistered
    /// is 0, so it is the value of an unset field.
    /// </summary>
    internal enum ObjectRecordStatus : byte
    {
        Unregistered,
        ReferenceUnsolved,
        ReferenceSolvingDelayed,
        ReferenceSolved
    }

    /// <summary>
    /// Each named value is a distinct power of two (2, 8, 16 and 32), so no two overlap bitwise. 0
    /// has no name, so default(ReturnTypeTag) matches none of them.
    /// </summary>
    internal enum ReturnTypeTag : byte
    {
        Null = 2,
        PrimitiveType = 8,
        ObjectType = 16, 
        Exception = 32
    }

}

namespace driveahead
{

    /// <summary>
    /// Each constant holds ACHIEVEMENT_ID_ followed by the rest of the field name, after
    /// achievement_, in upper case; for example, achievement_first_win holds
    /// ACHIEVEMENT_ID_FIRST_WIN. Because these are const, the compiler copies the strings into
    /// every assembly that uses them, so a changed value reaches those callers only when they are
    /// rebuilt.
    /// </summary>
    public static class constants {
        public const string achievement_sharing_is_caring = "ACHIEVEMENT_ID_SHARING_IS_CARING"; 
        public const string achievement_penguin_projectile = "ACHIEVEMENT_ID_PENGUIN_PROJECTILE"; 
        public const string achievement_boom_headshot = "ACHIEVEMENT_ID_BOOM_HEADSHOT"; 
        public const string achievement_catch_a_ride = "ACHIEVEMENT_ID_CATCH_A_RIDE"; 
        public const string achievement_survivor = "ACHIEVEMENT_ID_SURVIVOR"; 
        public const string achievement_expert_crasher = "ACHIEVEMENT_ID_EXPERT_CRASHER"; 
        public const string achievement_galactic_conqueror = "ACHIEVEMENT_ID_GALACTIC_CONQUEROR"; 
        public const string achievement_expert_completionist = "ACHIEVEMENT_ID_EXPERT_COMPLETIONIST"; 
        public const string achievement_show_them_your_moves = "ACHIEVEMENT_ID_SHOW_THEM_YOUR_MOVES"; 
        public const string achievement_friendship_is_magic = "ACHIEVEMENT_ID_FRIENDSHIP_IS_MAGIC"; 
        public const string achievement_beginner_completionist = "ACHIEVEMENT_ID_BEGINNER_COMPLETIONIST"; 
        public const string achievement_just_a_flesh_wound = "ACHIEVEMENT_ID_JUST_A_FLESH_WOUND"; 
        public const string achievement_flawless_victory = "ACHIEVEMENT_ID_FLAWLESS_VICTORY"; 
        public const string achievement_skilled_crasher = "ACHIEVEMENT_ID_SKILLED_CRASHER"; 
        public const string achievement_master_survivor = "ACHIEVEMENT_ID_MASTER_SURVIVOR"; 
        public const string achievement_abduction = "ACHIEVEMENT_ID_ABDUCTION"; 
        public const string achievement_master_crasher = "ACHIEVEMENT_ID_MASTER_CRASHER"; 
        public const string achievement_you_spin_me_round = "ACHIEVEMENT_ID_YOU_SPIN_ME_ROUND"; 
        public const string achievement_first_win = "ACHIEVEMENT_ID_FIRST_WIN"; 
        public const string achievement_first_contact = "ACHIEVEMENT_ID_FIRST_CONTACT"; 
        public const string achievement_beginner_crasher = "ACHIEVEMENT_ID_BEGINNER_CRASHER"; 
        public const string achievement_dream_crusher = "ACHIEVEMENT_ID_DREAM_CRUSHER"; 
        public const string achievement_headhunter = "ACHIEVEMENT_ID_HEADHUNTER"; 
        public const string achievement_skilled_completionist = "ACHIEVEMENT_ID_SKILLED_COMPLETIONIST"; 
        public const string achievement_divine_retribution = "ACHIEVEMENT_ID_DIVINE_RETRIBUTION"; 
        public const string achievement_collector = "ACHIEVEMENT_ID_COLLECTOR"; 
        public const string achievement_sniper = "ACHIEVEMENT_ID_SNIPER"; 
        public const string achievement_bad_moon_rising = "ACHIEVEMENT_ID_BAD_MOON_RISING"; 
        public const string achievement_master_completionist = "ACHIEVEMENT_ID_MASTER_COMPLETIONIST"; 
        public const string achievement_expert_survivor = "ACHIEVEMENT_ID_EXPERT_SURVIVOR"; 
        public const string achievement_world_tour = "ACHIEVEMENT_ID_WORLD_TOUR"; 
        public const string achievement_christmas_savior = "ACHIEVEMENT_ID_CHRISTMAS_SAVIOR"; 
        public const string achievement_hot_potato = "ACHIEVEMENT_ID_HOT_POTATO"; 
        public const string achievement_winter_wonderland = "ACHIEVEMENT_ID_WINTER_WONDERLAND"; 
        public const string achievement_explorer = "ACHIEVEMENT_ID_EXPLORER"; 
        public const string achievement_pumpkin_king = "ACHIEVEMENT_ID_PUMPKIN_KING";
        public const string achievement_epic_fail = "ACHIEVEMENT_ID_EPIC_FAIL";
        public const string achievement_cow_tipper = "ACHIEVEMENT_ID_COW_TIPPER";
    }

}
