/*
 * Central singleton of the game, split into partial files. On awake it loads static car and level
 * data, then loads the binary save file, or builds fresh player data when the save is missing or
 * unreadable, and runs ordered migration steps on older saves. It then starts its sub-managers and
 * launches background jobs for geolocation and the store-version check. SaveGame only raises a
 * flag; a coroutine that runs for the object's lifetime writes the save at most every half second,
 * so many callers can request saves cheaply. The rest covers version comparison, deterministic
 * daily mission generation, lock and unlock queries, car thumbnails, rewards, purchases and
 * mission skipping.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.IO;
using Serializer;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine.Purchasing;

public partial class GameManager : SingletonBase<GameManager>
{
    public bool debugVersion;

	public bool suddenDeathDisabledInDebug;
	public bool randomItemsDisabledInDebug;
	public bool playfabDisabledInDebug;
	public bool overrideSuddenDeathTimeInDebug;
	public float suddenDeathTime;
	public const bool SALE_IAP_POPUP_ENABLED = false;

	public MatchSettings matchSettings;
	public MultiplayerSettings multiplayerSettings;

	public Utils.GameMode selectedGameMode;
	public GameObject BobbleHeadPrefab;

	public Dictionary<int, GameObject> CarThumbnailsBlue;
	public Dictionary<int, GameObject> CarThumbnailsRed;

	public Serializer.Mission currentMission;
	public bool useNormalMaps;
	public bool showFlyingCoins;

	public bool adWatched;

	/// <summary>
	/// Created in OnAwake; the time getters below need it, and TimeManagerAvailable lets callers
	/// check for it first.
	/// </summary>
	private TimeManager _timeManager;
	/// <summary>
	/// Time.time mark of the last play-time update; SaveGameNow adds only the seconds since this
	/// mark, so play time is never counted twice.
	/// </summary>
	private float lastPlaySessionTimeUpdate;

	public DateTime currentTime = new DateTime(2016, 12, 29);
	public DateTime dailyMissionTestDate;
	public bool dailyMissionTestModeOn;
	public bool gameEnded;
	public int starsAddedLastTime = 0;

	[HideInInspector]
	public Utils.Scenes activeScene;

    /// <summary>
    /// File name under Application.persistentDataPath; LoadGame also keeps a one-time copy named
    /// backup1 beside it.
    /// </summary>
    private readonly string saveFileName = "gamedatau";
	/// <summary>
	/// Keyed by CarBehavior.id and filled in LoadData; the dictionary must be created first, which
	/// OnAwake does before calling LoadData.
	/// </summary>
	private Dictionary<int, CarBehavior> _carDictionary;
	private Dictionary<int, Arena> _levelDictionary;
	private bool _loadedOldSaveFile;
	public bool missionCompletedForFirstTime;



    /// <summary>
    /// Set when the save file exists, even if it then fails to deserialize.
    /// </summary>
    private bool newSaveFileAvailable = false;

	public int currentDay = 19;
	public int currentMonth = 12;
	public int currentYear = 2016;

	[HideInInspector]
	public List<Utils.Menus> initialMenuOrder = new List<Utils.Menus>(){Utils.Menus.Main};

	/// <summary>
	/// Maps a campaign name to the country codes it targets; the code "ALL" matches every player,
	/// as checked in ShouldShowCampaign.
	/// </summary>
	public Dictionary<string, HashSet<string>> activeCampaigns = new Dictionary<string, HashSet<string>>();

	/// <summary>
	/// Assigned only by LoadGame or CreateEmptyPlayerData; after OnAwake it is non-null, which most
	/// members here assume.
	/// </summary>
	public PlayerDataObject PlayerData 	{ get; private set;	}
	public MissionPool CurrentMissionPool {	get; set; }

	private int _activeLevel;
	public int ActiveLevel { get { return _activeLevel;	} }

	private int _activeP1Car;
	public int ActiveP1Car { get { return _activeP1Car;	} }

	private int _activeP2Car;
	public int ActiveP2Car { get { return _activeP2Car;	} }

	public int footballScore1;
	public int footballScore2;
	public int overrideMatchLength;
	public int secondsSurvided;
	public GameType currentGameType;
	public int analyticsSpending;
	public int analyticsIncome;

	private AchievementManager _achievementManager = new AchievementManager();
	public AchievementManager AchievementManager { get { return _achievementManager; } }

	private Utils.PromotionManager _promotionManager = new Utils.PromotionManager();
	public Utils.PromotionManager PromotionManager { get { return _promotionManager; } }

	private EveryplayManager _everyplayManager = new EveryplayManager();
	public EveryplayManager EveryplayManager { get { return _everyplayManager; } }

	private PlayfabManager _playfabManager = new PlayfabManager();
	public PlayfabManager PlayfabManager { get { return _playfabManager; } }

	private IAPManager _iapManager = new IAPManager();
	public IAPManager IAPManager { get { return _iapManager; } }

	/// <summary>
	/// Calls GetComponent on every access, so it yields null when no LeaderboardManager sits on
	/// this object.
	/// </summary>
	public LeaderboardManager GetLeaderBoard { get { return GetComponent<LeaderboardManager>(); } }

	public Serializer.DailyChallenge CurrentDailyChallenge { get { return PlayerData.dailyChallenge; } }
	public Serializer.DailySportsChallenge CurrentSportsMission { get { return PlayerData.dailySportsChallenge; } }

	public readonly int starterCarCount = 5;
	public readonly int starterHelmetCount = 5;
	public readonly int starterLevelCount = 5;

	public DateTime LeagueSystemStartDate { get { return _LeagueSystemStartDate; } }

	public int matchLength = 3;
	public int numberOfCharacters = 4;
	public int activeCharacter = 1;
	public bool firstTimeInMainMenu = true;
	public int oldKothScore = -1;
	public readonly int hardcoreMissionIdAddition = 10000;
	/// <summary>
	/// Length of a league season in days, exposed read-only through SeasonLength.
	/// </summary>
	private int SeasonLengthInDays = 7;
	public int SeasonLength { get { return SeasonLengthInDays; } }

	public string CrosspromoTitle = "test";

	// datas
	SuperstarDataObjects _superstarDataObjects = new SuperstarDataObjects();

	// dates
	DateTime _LeagueSystemStartDate = new DateTime(2016, 12, 26);

	/// <summary>
	/// Runs Initialize on every access before returning the manager; the backing field is assigned
	/// only at the end of OnAwake.
	/// </summary>
	public KothChallengeManager kothChallengeManager 
	{ 
		get 
		{ 
			_kothChallengeManager.Initialize(); 
			return _kothChallengeManager; 
		} 
	}

	public bool FirstRun { get; private set; }

	// UI 
	public bool FPSCounterOn;
	public bool showPrizeInsteadOfShop;
	public int coinsAwardedFromMission = 0;
	[HideInInspector]
	public GameObject activeCoinMeter;
	/// <summary>
	/// Delay in seconds for the next coin animation; AddCoins consumes it once and resets it to
	/// zero.
	/// </summary>
	public float delayCoins = 0f;

	public bool GiveNewSportMission;

    public int normalMatchCounter = 0;
	public bool shownGiftTicketPopup = false;

	public bool useTestLevel = false;

	public struct DAStoreInfo 
	{
		public string currentStoreVersion;
		public bool updateAvailable;
	}
	/// <summary>
	/// Filled by the GetStoreVersion job with the store's version string and whether the running
	/// build is older.
	/// </summary>
	public DAStoreInfo daStoreInfo;

	public bool Player1Jumped;
	public bool Player2Jumped;
	public enum GameType { OneVSOne, TwoVSTwo, Mission }
	public enum MultiplayerMode { Normal, Football }

	public bool achievementsInit = false;
	public float resolutionRatio = 1;
	public bool showDailyMissionCompletedAnimation = false;

	private SportsMissionManager _sportsMissionManager;
	private KothChallengeManager _kothChallengeManager;

	public bool ShowDailyChallengeRewardPopUp = false;
	public Serializer.DailySportsChallenge CompletedSportsChallenge;

    #region Singleton and awake helper functions

    /// <summary>
    /// Plays the coin-count animation on the registered coin meter; nothing happens when no meter
    /// is registered or it is inactive.
    /// </summary>
    public void AddCoins(int coins) 
	{
		if(activeCoinMeter != null) 
		{
			// A pending delay is handed to the coroutine and cleared, so only the first AddCoins
			// call after delayCoins is set waits.
			if(delayCoins > 0f) 
			{
				StartCoroutine(AddCoinsDelayed(coins, delayCoins));
				delayCoins = 0f;
			} 
			else if(activeCoinMeter != null) 
			{
				if(activeCoinMeter.activeSelf) 
				{
					activeCoinMeter.transform.Find("CoinsContainer").Find("CoinCount").GetComponent<CoinCounterAnimation>().PlayCoins(coins, true);
				}
			}
		}
	}
	/// <summary>
	/// Counts down in 0.2 second steps, so a delay of 0.5 waits three steps (0.5, 0.3, 0.1, then
	/// -0.1 ends the loop), about 0.6 seconds.
	/// </summary>
	IEnumerator AddCoinsDelayed(int coins, float time) 
	{
		float timer = time;
		while(timer > 0f) 
		{
			timer -= 0.2f;
			yield return new WaitForSeconds(0.2f);
		}

		// The meter is checked again because it may have been destroyed or hidden during the wait.
		if(activeCoinMeter != null) 
		{
			if(activeCoinMeter.activeSelf) 
			{
				activeCoinMeter.transform.Find("CoinsContainer").Find("CoinCount").GetComponent<CoinCounterAnimation>().PlayCoins(coins, true);
			}
		}
	}

	public void SetActiveLevel(int id) 
	{
		_activeLevel = id;
	}

	public void SetActiveP1Car(int id) 
	{
		_activeP1Car = id;
	}

	public void SetActiveP2Car(int id) 
	{
		_activeP2Car = id;
	}

	/// <summary>
	/// The order matters: dictionaries exist before LoadData fills them, PlayerData exists before
	/// anything reads it, and the geolocation and store jobs start only after player data is ready.
	/// </summary>
	protected override void OnAwake() {
		base.OnAwake();

		// Width over height, e.g. 1920x1080 gives about 1.78.
		resolutionRatio = (float)Screen.width/(float)Screen.height;

		activeScene = Utils.Scenes.Menu;

		_promotionManager.Initialize();
		_playfabManager.Initialize();

		Application.targetFrameRate = 60;
		multiplayerSettings = new MultiplayerSettings();
		_carDictionary = new Dictionary<int, CarBehavior>();
		_levelDictionary = new Dictionary<int, Arena>();

		_sessionStartTime = DateTime.Now;

		// LoadGame leaves PlayerData null when there is no readable save, which the branch below
		// treats as a first run.
		LoadData();
		LoadGame();

		if(PlayerData == null) 
		{
			CreateEmptyPlayerData();
			FirstRun = true;
		}
		else 
		{
			FirstRun = false;
			ApplySaveDataVersionFixes();
		}

		achievementsInit = false;
		// Achievement services start only when askLogin is set; fresh player data sets it to true.
		if(PlayerData.askLogin)
		{
			achievementsInit = true;
			_achievementManager.Initialize();
		}

		_everyplayManager.Initialize();
		_iapManager.Initialize();

		_timeManager = new TimeManager(this);

        lastPlaySessionTimeUpdate = Time.time;
	    InitSettings();
        StartCoroutine(CheckGeoLocation());
		// The store check only runs on a local-area (Wi-Fi or cable) connection, so it is skipped
		// on carrier data.
		if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) 
		{
			StartCoroutine(CheckStoreForUpdates());
		}

		// Lobby and network HUD overlays are hidden in release builds and stay visible in debug
		// builds.
		if(!Debug.isDebugBuild)
        	DisableMultiplayerLobbyHUD();

        // Starts the loop that turns SaveGame requests into actual writes.
        StartCoroutine(SaveGameCoroutine());
		_kothChallengeManager = new KothChallengeManager();
	}

	internal void Start() {
	}

	/// <summary>
	/// Saves right away instead of waiting for the save coroutine, since the app may close before
	/// its next tick.
	/// </summary>
	void OnApplicationQuit()
	{
		float sessionTime = Time.realtimeSinceStartup;
		Debug.Log("Application quitting");
		Debug.Log("session time: " + sessionTime + " seconds");
		SaveGameNow();
        _timeManager.Destroy();
	}

	/// <summary>
	/// On pause, session spending and income are sent to analytics and the counters restart from
	/// zero; on resume only the session start time is reset.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) 
	{
		if(pauseStatus) 
		{
			AnalyticsController.Event("Session Spending", new string[]{"Session"}, 
				new Dictionary<string, string>() { {"value", analyticsSpending.ToString()} });
			AnalyticsController.Event("Session Income", new string[]{"Session"}, 
				new Dictionary<string, string>() { {"value", analyticsIncome.ToString()} });
			analyticsIncome = 0;
			analyticsSpending = 0;
		} 
		else 
		{
			_sessionStartTime = DateTime.Now; // otherwise unpause after a couple of days will logg insane amount of time
		}
	}
	#endregion

	/// <summary>
	/// Writes each default only when the key is missing, so the player's own choices survive
	/// restarts; 1 means on and -1 means off.
	/// </summary>
	private void InitSettings () {
		if(!PlayerPrefs.HasKey("MusicEnabled")) PlayerPrefs.SetInt("MusicEnabled", 1);
		if(!PlayerPrefs.HasKey("SoundFXEnabled")) PlayerPrefs.SetInt("SoundFXEnabled", 1);
		if(!PlayerPrefs.HasKey("RandomObjectsEnabled")) PlayerPrefs.SetInt("RandomObjectsEnabled", 1);
		if(!PlayerPrefs.HasKey("ContinousMatchesEnabled")) PlayerPrefs.SetInt("ContinousMatchesEnabled", -1);
		if(!PlayerPrefs.HasKey("SpecialBallsEnabled")) PlayerPrefs.SetInt("SpecialBallsEnabled", 1);

		// On first launch, devices whose year class is below the cutoff start with Everyplay set
		// to -1.
		if(!PlayerPrefs.HasKey("EveryplayEnabled")) 
		{
			int deviceClass = AndroidYearClass.GetAndroidYearClass();
			if(deviceClass < 2013)
			{
				PlayerPrefs.SetInt("EveryplayEnabled", -1);
			}
			else PlayerPrefs.SetInt("EveryplayEnabled", 1);
		}
	}

	/// <summary>
	/// Skipped once a country code is stored; otherwise it runs the GetGeoLocation job, waits for
	/// it, and requests a save so the code set in its OnFinished is kept.
	/// </summary>
	IEnumerator CheckGeoLocation() {
		if (PlayerData.countryCode != null) {
			yield break;
		}

		Debug.Log("Checking Geolocation");
		GetGeoLocation getGeoLocationJob = new GetGeoLocation();
		getGeoLocationJob.Start ();
		yield return StartCoroutine(getGeoLocationJob.WaitFor());
		SaveGame ();
	}

	/// <summary>
	/// Treats any width-to-height ratio up to 1.4 as a tablet, e.g. 2048x1536 (1.33) is a tablet
	/// and 1920x1080 (1.78) is not.
	/// </summary>
	public bool IsTabletResolution()
	{
		if((float)Screen.width/((float)Screen.height*1f)>1.4f)
			return false;
		return true;
	}

	/// <summary>
	/// Picks a wide reference resolution for phone-shaped screens and a squarer one for tablets,
	/// matching the ratio test above.
	/// </summary>
	public void SetCorrectCanvasSize(CanvasScaler scaler)
	{
		if(!IsTabletResolution()) {scaler.referenceResolution = new Vector2(454,255);}
		else if(IsTabletResolution()) {scaler.referenceResolution = new Vector2(408,306);}
	}

	/// <summary>
	/// A campaign is shown only when it is listed in activeCampaigns and either targets "ALL" or
	/// contains the player's country code; an unknown country code means only "ALL" campaigns show.
	/// </summary>
	public bool ShouldShowCampaign(string campaignName)
	{
		if (!SingletonBase<GameManager>.Instance.activeCampaigns.ContainsKey(campaignName))
		{
			UnityEngine.Debug.Log("Playfab campaign not active");
			return false;
		}
		UnityEngine.Debug.Log("Playfab campaign active");

		var countrySet = SingletonBase<GameManager>.Instance.activeCampaigns[campaignName];
		if (countrySet.Contains("ALL")) return true;
		if (SingletonBase<GameManager>.Instance.PlayerData.countryCode == null) return false;
		if (countrySet.Contains(SingletonBase<GameManager>.Instance.PlayerData.countryCode))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when some video not yet in shownYoutubeVideos has the fixed game title string as its
	/// value; keys are video ids.
	/// </summary>
	public bool ShouldShowWhatsNewVideo()
	{
		if(PlayfabManager.youtubeContent == null) return false;

		string videoID = string.Empty;

		foreach(var title in PlayfabManager.youtubeContent.Keys)
		{
			videoID = title;
			if(!SingletonBase<GameManager>.Instance.PlayerData.shownYoutubeVideos.Contains(videoID))
			{
				if(PlayfabManager.youtubeContent[title].Equals("Drive Ahead! Sports"))
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True as soon as any listed video id is missing from shownYoutubeVideos; false when no
	/// content has been received.
	/// </summary>
	public bool ShouldShowYoutubeVideo()
	{
		if(PlayfabManager.youtubeContent == null) return false;

		string videoID = string.Empty;

		foreach(var title in PlayfabManager.youtubeContent.Keys)
		{
			videoID = title;
			if(!SingletonBase<GameManager>.Instance.PlayerData.shownYoutubeVideos.Contains(videoID))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Same test as ShouldShowYoutubeVideo, against the Everyplay content and shownEveryplayVideos.
	/// </summary>
	public bool ShouldShowEveryplayVideo() 
	{
		if(PlayfabManager.everyplayContent == null) return false;

		string videoID = string.Empty;

		foreach(string title in PlayfabManager.everyplayContent.Keys)
		{
			videoID = title;
			if(!SingletonBase<GameManager>.Instance.PlayerData.shownEveryplayVideos.Contains(videoID))
				return true;
		}
		return false;
	}
		
	/// <summary>
	/// Expects NetworkManager.singleton to be a NetworkLobbyManager; the HUD component on this
	/// object is optional.
	/// </summary>
	private void DisableMultiplayerLobbyHUD() {
		((NetworkLobbyManager)NetworkManager.singleton).showLobbyGUI = false;
		var nmHUD = GetComponent<NetworkManagerHUD>();
		if(nmHUD != null)
			nmHUD.showGUI = false;
	}
		
	/// <summary>
	/// Builds first-run player data: one starter car, a starter level set and defaults for every
	/// field that the migration steps in ApplySaveDataVersionFixes also reset, so new and migrated
	/// saves start alike.
	/// </summary>
	void CreateEmptyPlayerData()
	{
		Debug.Log("Create new empty player data object");
		PlayerData = new PlayerDataObject();
		// Debug builds get extra coins on top of the default value; release builds start with
		// exactly 200.
		if(Debug.isDebugBuild) 
		{
			PlayerData.coins += 10000;
		}
		else 
		{
			PlayerData.coins = 200;
		}

		// Car ids here are 1-based, while the upgrade dictionaries below are keyed by 0-based car
		// index.
		PlayerData.openCarIds.UnionWith(new int[] { 
			5 // Nearly Speedy
		});

		PlayerData.openLevelIds.UnionWith(new int[] { 
			51,  // Basic
			95,  // Hockey
			113, // Bowling
			116, // Bowl Party
			121, // Beach Volley
			128, // Beach Volley Party
			129, // Roller Rink Party
		});

		// Points are keyed by car index 0..Cars.Length-1; GetCharIdForUpgrades reads every such
		// key, so each must exist.
		if (Debug.isDebugBuild) 
		{
			for (int i = 0; i < StaticDataObjects.Cars.Length; i++) 
			{
				PlayerData.characterUpgradePoints[i] = 100;
			}
		} 
		else 
		{
			for (int i = 0; i < StaticDataObjects.Cars.Length; i++) 
			{
				PlayerData.characterUpgradePoints[i] = 0;
			}
		}

		// Stamping the current version means no migration step runs on the next load.
		PlayerData.saveVersion =  CurrentBundleVersion.version;
		PlayerData.gamePhase = 0;
		PlayerData.FirstMatch = true;
		PlayerData.statistics.footballGamesStarted = 0;
		PlayerData.fbLikeRewardReclaimed = false;
		PlayerData.askLogin = true;
		PlayerData.AIDifficulty = 0;
		PlayerData.AIDifficultyChallenges = 0;
		PlayerData.shownNewMissionAnimation = false;
		PlayerData.waitingForNewLevel = true;
		PlayerData.skipWithAd = 3;
		PlayerData.previousDailyChallengesWithId = new List<int>();
		PlayerData.firstTimeHockey = true;
		PlayerData.currentLeagueStars = 0;
		PlayerData.seasonStartDate = DateTime.MinValue;
		PlayerData.finishedSeasonStars = new Utils.SerializableDictionary<int, int>();
		PlayerData.lastSeenStars = 0;
		PlayerData.showLeagueOnBoarding = true;
		PlayerData.unclaimedReward = -1;
		PlayerData.tickets = 0;
		PlayerData.shownYoutubeVideos = new List<string>();
		PlayerData.showStarOnboarding = false;
		PlayerData.showSuperstarOnboarding = false;
		PlayerData.challengesPlayedThisSeason = 0;
		PlayerData.challengesWonThisSeason = 0;
		PlayerData.shownPopupMessages = new List<string>();
		// Pre-seeds the "bowl" popup as already shown so new players don't get it.
		PlayerData.shownPopupMessages.Add("bowl");
		GiveNewSportMission = true;
		PlayerData.LadderOnboardingShown = false;
		PlayerData.statistics.highestStarAmount = 0;
		PlayerData.shownEveryplayVideos = new List<string>();
		PlayerData.currentLanguage = (int)Utils.Language.Current;
		PlayerData.starterPackStartDate = new DateTime(2017,1,1);
		PlayerData.newTicketsSent = new Utils.SerializableDictionary<string, string>();
		PlayerData.giftsGotten = new Utils.SerializableDictionary<string, int>();
		PlayerData.newLastTicketGot = new Utils.SerializableDictionary<string, string>();
		PlayerData.hasLoggedInToFacebook = false;
		PlayerData.hasLoggedOutOfFacebook = false;
		PlayerData.hasWatchedReplay = false;
		PlayerData.useSmallStarterPack = -1;
		PlayerData.starterPackBought = false;
		PlayerData.currentLanguage = -1;
		PlayerData.ClickedOnUpgradePreview = false;
		PlayerData.showThemeTutorial = true;
		PlayerData.useAlternativeControlsFor1P = false;
		PlayerData.purchaseReceipts = new List<string>();
		PlayerData.pushNotificationPermissionAsked = false;
		PlayerData.basketballPackBought = false;
		PlayerData.basketballPackStartDate = new DateTime(2017,1,1);
		PlayerData.pushNotificationTurnedDown = new DateTime(2017,1,1);
		PlayerData.TicketsSent = 0;

		PlayerData.currentLeagueStars = 0;
		PlayerData.currentKothTime = DateTime.MinValue;
		PlayerData.currentKoth = -1;
		PlayerData.currentKothScore = -1;
		PlayerData.kothHighScores = new Utils.SerializableDictionary<int, int>();
		PlayerData.kothTickets = false;
		PlayerData.kothCoins = false;
		PlayerData.kothUpgradePoints = false;
		PlayerData.tickets = 5;

		// Only flags the save; the save coroutine writes it within about half a second.
		SaveGame();
	}

	/// <summary>
	/// Brings an older save up to date: each block runs when the stored saveVersion is older than
	/// its version, in ascending order, so a very old save passes through every later block too.
	/// </summary>
	void ApplySaveDataVersionFixes() 
	{
		// Adds a zero entry for any car index missing from characterUpgradePoints, which indexer
		// reads elsewhere depend on.
		for (int i = 0; i < StaticDataObjects.Cars.Length; i++) 
		{
			if (!PlayerData.characterUpgradePoints.ContainsKey(i))
			{
				PlayerData.characterUpgradePoints[i] = 0;
			}
		}

		if (PlayerData.statistics.footballGamesStarted <= 0)
			PlayerData.statistics.footballGamesStarted = 0;

		// A null saveVersion counts as older than every step, so such a save runs all blocks.
		if(SaveFileVersionIsOlderThan("1.1.1"))
		{
			UnityEngine.Debug.Log("Found save file older than: 1.1.1");
			// Random.Range with ints excludes the upper bound, giving 1 to 99: 96 to 99 (4 values)
			// pick network 2, 91 to 95 (5 values) pick 3, and the other 90 values pick 1.
			int adSelect=UnityEngine.Random.Range(1,100);
			if(adSelect > 95) {
				SingletonBase<GameManager>.Instance.PlayerData.adNetworkId = 2;
			} else if(adSelect > 90) {
				SingletonBase<GameManager>.Instance.PlayerData.adNetworkId = 3;
			} else {
				SingletonBase<GameManager>.Instance.PlayerData.adNetworkId = 1;
			}
			// Raising saveVersion here does not stop later blocks, since each later step compares
			// against a higher version.
			PlayerData.saveVersion = "1.1.1";
		}

		if(SaveFileVersionIsOlderThan("1.3.0")) {
			UnityEngine.Debug.Log("Found save file older than: 1.3.0");
			PlayerData.dailySportsChallenge = null;
			PlayerData.skipWithAd = 3;
			PlayerData.previousDailyChallengesWithId = new List<int>();
			PlayerData.saveVersion = "1.3.0";
		}

		if (SaveFileVersionIsOlderThan("1.4.0")) {
			PlayerData.dailySportsChallenge = null;
			PlayerData.gamePhase = (int)GamePhase.Hockey;
		}

		if(SaveFileVersionIsOlderThan("1.5.0"))
		{
			PlayerData.currentLeagueStars = 0;
			PlayerData.seasonStartDate = DateTime.MinValue;
			PlayerData.finishedSeasonStars = new Utils.SerializableDictionary<int, int>();
			PlayerData.lastSeenStars = 0;
			PlayerData.showLeagueOnBoarding = true;
			PlayerData.unclaimedReward = -1;
			PlayerData.shownYoutubeVideos = new List<string>();
			PlayerData.tickets = 5;
			PlayerData.waitingForNewLevel = true;
			PlayerData.dailySportsChallenge = null;
			PlayerData.AIDifficultyChallenges = 0;
			PlayerData.firstTimeHockey = true;
			PlayerData.redRivals = new RedRival[0];
			PlayerData.openLevelIds.UnionWith(new int[] {
				113});
		}

		if(SaveFileVersionIsOlderThan("1.6.0"))
		{
			PlayerData.showStarOnboarding = false;
			PlayerData.showSuperstarOnboarding = false;
			PlayerData.openLevelIds.UnionWith(new int[] {
				116});
			PlayerData.challengesPlayedThisSeason = 0;
			PlayerData.challengesWonThisSeason = 0;
			GiveNewSportMission = true;
			PlayerData.shownPopupMessages = new List<string>();
		}

		if(SaveFileVersionIsOlderThan("1.6.3"))
		{
			PlayerData.shownPopupMessages = new List<string>();
		}

		if(SaveFileVersionIsOlderThan("1.7.0"))
		{
			PlayerData.LadderOnboardingShown = false;

			// The highest stars over all finished seasons, e.g. values 3, 7 and 5 give 7; with no
			// finished seasons it stays 0.
			var maxAmount = 0;
			if (PlayerData.finishedSeasonStars != null && PlayerData.finishedSeasonStars.Count > 0)
			{
				foreach(int value in PlayerData.finishedSeasonStars.Values)
				{
					if (value > maxAmount)
						maxAmount = value;
				}
			}

			SingletonBase<GameManager>.instance.PlayerData.statistics.highestStarAmount = maxAmount;
		}

		if(SaveFileVersionIsOlderThan("1.8.2"))
		{
			PlayerData.shownEveryplayVideos = new List<string>();
			PlayerData.currentLanguage = (int)Utils.Language.Current;
			PlayerData.starterPackStartDate = new DateTime(2017,1,1);
		}

		if(SaveFileVersionIsOlderThan("1.9.0"))
		{
			PlayerData.newTicketsSent = new Utils.SerializableDictionary<string, string>();
			PlayerData.giftsGotten = new Utils.SerializableDictionary<string, int>();
			PlayerData.newLastTicketGot = new Utils.SerializableDictionary<string, string>();
			PlayerData.hasLoggedInToFacebook = false;
			PlayerData.hasLoggedOutOfFacebook = false;
			PlayerData.hasWatchedReplay = false;
			PlayerData.useSmallStarterPack = -1;
			PlayerData.starterPackBought = false;
			PlayerData.starterPackStartDate = new DateTime(2017,1,1);

			PlayerData.openLevelIds.UnionWith(new int[] {
				121});

			PlayerData.currentLanguage = -1;
		}

		if(SaveFileVersionIsOlderThan("1.10.0"))
		{
			PlayerData.ClickedOnUpgradePreview = false;
		}

		if(SaveFileVersionIsOlderThan("1.11.0")) 
		{
			PlayerData.showThemeTutorial = true;
			PlayerData.useAlternativeControlsFor1P = false;
			PlayerData.openLevelIds.UnionWith(new int[] {
				128
			});
		}

		if(SaveFileVersionIsOlderThan("1.11.1")) 
		{
			PlayerData.purchaseReceipts = new List<string>();
		}

		if(SaveFileVersionIsOlderThan("1.12.0"))
		{
			PlayerData.pushNotificationPermissionAsked = false;
			PlayerData.basketballPackBought = false;
			PlayerData.basketballPackStartDate = new DateTime(2017,1,1);
			PlayerData.pushNotificationTurnedDown = new DateTime(2017,1,1);
		}

		if(SaveFileVersionIsOlderThan("1.12.1"))
		{
			PlayerData.TicketsSent = 0;
			PlayerData.openLevelIds.UnionWith(new int[] {
				129});
		}

		if(SaveFileVersionIsOlderThan("1.13.0"))
		{
			PlayerData.currentKothTime = DateTime.MinValue;
			PlayerData.currentKoth = -1;
			PlayerData.currentKothScore = -1;
			PlayerData.kothHighScores = new Utils.SerializableDictionary<int, int>();
			PlayerData.kothTickets = false;
			PlayerData.kothCoins = false;
			PlayerData.kothUpgradePoints = false;
			PlayerData.gamePhase = (int)GamePhase.League;
		}

		// Stamped with the running version last, so these steps run only once per upgrade; the
		// save is then requested.
		PlayerData.saveVersion = CurrentBundleVersion.version;
		SingletonBase<GameManager>.Instance.SaveGame();
	}

	/// <summary>
	/// Compares numeric major.minor.patch parts, not strings: "1.9.0" vs "1.10.0" compares minor 9
	/// with 10 and returns true. A null test version counts as older and a null target as not
	/// newer.
	/// </summary>
	public static bool VersionIsOlderThan(string testVersion, string olderThanVersion)
	{
		// handling null string
		if (testVersion == null)
		{
			return true;
		}
		if (olderThanVersion == null)
		{
			return false;
		}

		// Missing parts count as 0, so "1.2" equals "1.2.0"; int.Parse throws on a part that is
		// not a number.
		string[] numbersInTestVersion = testVersion.Split('.');
		int testVersionMajor = numbersInTestVersion.Length > 0 ? int.Parse(numbersInTestVersion[0]) : 0;
		int testVersionMinor = numbersInTestVersion.Length > 1 ? int.Parse(numbersInTestVersion[1]) : 0;
		int testVersionPatch = numbersInTestVersion.Length > 2 ? int.Parse(numbersInTestVersion[2]) : 0;;

		string[] numbersInVersion = olderThanVersion.Split('.');
		int versionMajor = numbersInVersion.Length > 0 ? int.Parse(numbersInVersion[0]) : 0;
		int versionMinor = numbersInVersion.Length > 1 ? int.Parse(numbersInVersion[1]) : 0;
		int versionPatch = numbersInVersion.Length > 2 ? int.Parse(numbersInVersion[2]) : 0;;
	

		// Checked from major down, so a lower major wins at once, e.g. "1.20.0" is older than
		// "2.0.0".
		if (testVersionMajor < versionMajor)
		{
			return true;
		}
		if (testVersionMajor == versionMajor &&
		    testVersionMinor < versionMinor)
		{
			return true;
		}
		if (testVersionMajor == versionMajor &&
		    testVersionMinor == versionMinor &&
		    testVersionPatch < versionPatch)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Used by the migration steps; a null saveVersion is always older, and otherwise
	/// CompareVersion must return -1.
	/// </summary>
	private bool SaveFileVersionIsOlderThan(string testVersion)
	{
		if(PlayerData.saveVersion == null) return true;
		int compareResult = CompareVersion(PlayerData.saveVersion, testVersion);
		return compareResult < 0;
	}

	/// <summary>
	/// Returns -1 when myVersion is older, 0 when equal and 1 when newer, parsing parts like
	/// VersionIsOlderThan, e.g. ("1.12.1", "1.12.0") compares patch 1 with 0 and returns 1.
	/// </summary>
	public int CompareVersion(string myVersion, string versionToCompare)
	{
		const int MyVersionIsOlder = -1;
		const int MyVersionIsNewer = 1;

		string[] myNumbersInTestVersion = myVersion.Split('.');
		int myVersionMajor = myNumbersInTestVersion.Length > 0 ? int.Parse(myNumbersInTestVersion[0]) : 0;
		int myVersionMinor = myNumbersInTestVersion.Length > 1 ? int.Parse(myNumbersInTestVersion[1]) : 0;
		int myVersionPatch = myNumbersInTestVersion.Length > 2 ? int.Parse(myNumbersInTestVersion[2]) : 0;;

		string[] numbersInVersion = versionToCompare.Split('.');
		int versionMajor = numbersInVersion.Length > 0 ? int.Parse(numbersInVersion[0]) : 0;
		int versionMinor = numbersInVersion.Length > 1 ? int.Parse(numbersInVersion[1]) : 0;
		int versionPatch = numbersInVersion.Length > 2 ? int.Parse(numbersInVersion[2]) : 0;;
		
		if (myVersionMajor < versionMajor)
		{
			return MyVersionIsOlder;
		}
		if (myVersionMajor == versionMajor && myVersionMinor < versionMinor)
		{
			return MyVersionIsOlder;
		}
		if (myVersionMajor == versionMajor && myVersionMinor == versionMinor && myVersionPatch < versionPatch)
		{
			return MyVersionIsOlder;
		}
		if (myVersionMajor == versionMajor && myVersionMinor == versionMinor && myVersionPatch == versionPatch)
		{
			return 0;
		}
		return MyVersionIsNewer;
	}

	/// <summary>
	/// Accepts one to three dot-separated parts that each parse as int; "1.13.0-beta" fails on
	/// "0-beta", and an empty string fails because int.Parse("") throws.
	/// </summary>
	private static bool IsVersionStringValid(string version)
	{

		string[] numbers = version.Split('.');
		if (numbers.Length < 1 || numbers.Length > 3)
		{
			return false;
		}
		for (int i = 0; i < numbers.Length; i++) 
		{
			try 
			{
				int.Parse(numbers[i]);
			} 
			catch (Exception )
			{
				Debug.LogError("Invalid version string");
				return false;
			}
		} 
		return true;
	}

	//  ----------------------------------------
	//  CONVERT UTIL METHODS
	//  ----------------------------------------
	public int[] HashSetToIntArray(HashSet<int> hashSet)
	{
		// Element order is the set's own enumeration order.
		int[] intArray = new int[hashSet.Count];
		hashSet.CopyTo(intArray);
		return intArray;
	}
	//  ----------------------------------------
	//  SAVE LOAD METHODS
	//  ----------------------------------------


	public void SaveGame()
	{
		// Only marks the save as pending; SaveGameCoroutine performs the write, so repeated calls
		// within one interval cost a single write.
		saveGameCalled = true;
	}

	/// <summary>
	/// Set by SaveGame and cleared by SaveGameNow after each attempt, including one that only
	/// logged an error.
	/// </summary>
	private bool saveGameCalled = false;
	private bool myInit;

	/// <summary>
	/// Writes the save now: play time is added first so it is part of the written data, then
	/// PlayerData is serialized to the save path. Access and I/O errors are logged, not thrown.
	/// </summary>
	public void SaveGameNow()
	{
		// Seconds since the last mark are converted to hours, e.g. 90 seconds adds 0.025.
		float currentPlayTime = Time.time - lastPlaySessionTimeUpdate;
		PlayerData.statistics.TotalPlayTimeHours += currentPlayTime / 3600f;
		lastPlaySessionTimeUpdate = Time.time;

		try 
		{
	        BinaryFormatter bf = new BinaryFormatter();
	        // Opened with OpenOrCreate so the first save creates the file.
	        FileStream file = new FileStream(Application.persistentDataPath + "/" + saveFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 4096, true);
			bf.Serialize(file, this.PlayerData);
			file.Close();
			if(Debug.isDebugBuild) {
				Debug.Log("Data saved at: " + Application.persistentDataPath + "/" + saveFileName);
			}
		} catch(UnauthorizedAccessException e) {
			Debug.LogError("Save error: " + e.Message);
		} catch(IOException ie) {
			Debug.LogError("Save I/O error: " + ie.Message);
		}

		saveGameCalled = false;
	}

	/// <summary>
	/// Loads PlayerData from the save file when it exists, first copying the file to backup1 if no
	/// backup is there yet, so the backup keeps the earliest save seen.
	/// </summary>
	protected void LoadGame()
	{ 
		if (File.Exists(Application.persistentDataPath + "/" + saveFileName))
		{    
			newSaveFileAvailable = true;
			// Copy existing save file to backup1 if it doesn't exist
			if (!File.Exists(Application.persistentDataPath + "/backup1"))
			{
				try
				{
					File.Copy(Application.persistentDataPath + "/" + saveFileName, Application.persistentDataPath + "/backup1");
				}
				catch (Exception)
				{
					Debug.LogError("Save file backup failed");
				}
			}
			// Reads with the project's own formatter type, while SaveGameNow writes with
			// BinaryFormatter.
			Utils.Binary.AheadBinaryFormatter bf = new Utils.Binary.AheadBinaryFormatter();
			FileStream file = File.Open(Application.persistentDataPath + "/" + saveFileName, FileMode.Open);
			try
			{
				this.PlayerData = (PlayerDataObject)bf.Deserialize(file);
			}
			catch (Exception)
			{
				// An unreadable save leaves PlayerData null, so OnAwake builds fresh data, which a
				// later save writes over the file; the backup copy is kept.
				Debug.LogError("Save file could not be read");
				this.PlayerData = null;
			}
			finally
			{
				file.Close();
			}
		}
		
		if (!newSaveFileAvailable)
		{	   
			Debug.Log("No save file found at: " + Application.persistentDataPath + "/");
		}
	}
	#region non-save game data methods

	/// <summary>
	/// Loads static car and level data, then indexes thumbnails and cars and levels by id for fast
	/// lookup; Dictionary.Add throws on a duplicate id.
	/// </summary>
	public void LoadData()
	{
		StaticDataObjects.LoadCarData();
		StaticDataObjects.LoadLevelData();
		
		StaticDataObjects.LoadCarThumbnails();
		CarThumbnailsBlue = new Dictionary<int, GameObject>();
		// Thumbnail names must reduce to an int once "Car" and "_blue" are removed, e.g.
		// "Car12_blue" gives key 12; other names make int.Parse throw.
		for (int i = 0; i < StaticDataObjects.CarThumbsBlue.Length; i++)
		{
			string goName = StaticDataObjects.CarThumbsBlue[i].name;
			goName = goName.Replace("Car", string.Empty);
			goName = goName.Replace("_blue", string.Empty);
			int carId = int.Parse(goName);
			CarThumbnailsBlue.Add(carId, StaticDataObjects.CarThumbsBlue[i]);
		}
		CarThumbnailsRed = new Dictionary<int, GameObject>();
		for (int i = 0; i < StaticDataObjects.CarThumbsRed.Length; i++)
		{
			string goName = StaticDataObjects.CarThumbsRed[i].name;
			goName = goName.Replace("Car", string.Empty);
			goName = goName.Replace("_red", string.Empty);
			int carId = int.Parse(goName);
			CarThumbnailsRed.Add(carId, StaticDataObjects.CarThumbsRed[i]);
		}
		
		foreach(CarBehavior cb in StaticDataObjects.Cars) 
		{
			_carDictionary.Add(cb.id, cb);
		}
		foreach(Arena arena in StaticDataObjects.Levels) 
		{
			_levelDictionary.Add(arena.id, arena);
		}
		// Frees assets no longer referenced once the data above is indexed.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Instantiates a car thumbnail and swaps in upgraded sprites. With ai set, upgrades are
	/// random; otherwise the player's own levels decide. Requested upgrades can be highlighted, and
	/// the whole image can be darkened.
	/// </summary>
	public GameObject GetThumbnail(int id, bool blue, int ai = -1, List<string> giveTheseUpgrades = null, bool darken = false) {
		GameObject car = null;
		if(blue)
			car = GameObject.Instantiate(CarThumbnailsBlue[id]);
		else 
			car = GameObject.Instantiate(CarThumbnailsRed[id]);

		int massLevel = 0;
		int handlingLevel = 0;
		int accelerationLevel = 0;

		bool addedMass = false;
		bool addedHandling = false;
		bool addedSpeed = false;
		// Upgrade levels are keyed by car index, which is the 1-based id minus one; a missing
		// entry leaves the level at 0.
		PlayerData.handlingLevels.TryGetValue (id-1,out handlingLevel);
		PlayerData.massLevels.TryGetValue (id-1,out massLevel);
		PlayerData.accelerationLevels.TryGetValue (id-1,out accelerationLevel);
		CarBehavior car2 = GetCar (id);

		List<string> giveTheseUpgradesActual = new List<string>();
		// The ai value sets how many distinct random upgrades show: above 12 one, above 18 two,
		// above 22 three, e.g. 20 gives two.
		if(ai != -1)
		{
			int numberOfUpgrades = ai;
			int randomUpgrades = 0;
			if(numberOfUpgrades > 12) 
			{
				randomUpgrades++;
				if(numberOfUpgrades > 18) 
				{
					randomUpgrades++;
					if(numberOfUpgrades > 22) 
					{
						randomUpgrades++;
					}
				}
			}

			// Drawing removes each pick from the pool, so no upgrade repeats.
			List<string> upgradePool = new List<string> { "mass_", "speed_", "handling_" };

			while(randomUpgrades > 0)
			{
				int rand = UnityEngine.Random.Range (0, upgradePool.Count);
				giveTheseUpgradesActual.Add (upgradePool[rand]);
				upgradePool.RemoveAt (rand);

				randomUpgrades--;
			}
		}
		else
		{
			// An upgrade shows once its level reaches half its maximum, e.g. level 3 of a maximum
			// of 6 shows, level 2 does not.
			if (massLevel >= (car2.maxDensityLevel * 0.5f))
			{
				giveTheseUpgradesActual.Add("mass_");
			}
			if (handlingLevel >= (car2.maxHandlingLevel * 0.5f))
			{
				giveTheseUpgradesActual.Add("handling_");

			}
			if (accelerationLevel >= (car2.maxVelocityLevel * 0.5f))
			{
				giveTheseUpgradesActual.Add("speed_");
				
			}
		}
		
		// Requested upgrades are merged in without duplicates.
		if(giveTheseUpgrades != null)
		{
			foreach(var ug in giveTheseUpgrades)
			{
				if(!giveTheseUpgradesActual.Contains(ug))
					giveTheseUpgradesActual.Add(ug);
			}
		}
		

		if(giveTheseUpgradesActual.Count > 0)
		{
			var images = car.transform.GetComponentsInChildren<Image>();
			foreach(var image in images)
			{
				bool repaint = false;
				for(int i = 0; i < giveTheseUpgradesActual.Count; i++)
				{
					// The lookup prefixes the image's current sprite name, so after one swap the
					// next prefix is applied to the name of the sprite it just received.
					var imageName = giveTheseUpgradesActual[i] + image.sprite.name;
					var sprite = SingletonBase<AssetManager>.Instance.GetSprite(imageName, true);
					if(sprite != null)
					{
						image.sprite = sprite;
						if(giveTheseUpgrades != null && giveTheseUpgrades.Count > 0)
						{
							if(giveTheseUpgrades.Contains(giveTheseUpgradesActual[i])) repaint = true;
						}
					}
				}

				// When upgrades were requested, images that took one of them get a pulsing white
				// overlay inside a mask; every other image is dimmed to grey.
				if(giveTheseUpgrades != null && giveTheseUpgrades.Count > 0)
				{
					if(repaint)
					{
						image.color = Color.white;
						image.gameObject.AddComponent<Mask>();
						var go = new GameObject();
						go.SetActive(true);
						go.transform.SetParent(image.transform);
						go.transform.localPosition = Vector3.zero;

						go.AddComponent<Image>();
						go.AddComponent<PulseWhite>();
						go.GetComponent<PulseWhite>().flash = go.GetComponent<Image>();
					}
					else
					{
						image.color = new Color(100f/255f,100f/255f,100f/255f);
					}
				}


			}
		}

		// Runs after the highlighting, so darkening overrides every colour set above.
		if(darken)
		{
			var images = car.GetComponentsInChildren<Image>();
			foreach(Image image in images)
			{
				Image img = image;
				Color fColor = new Color(50f/255f,50f/255f,50f/255f);
				img.color = fColor;
				
				img.color = fColor;
			}
		}
		return car;
	}

	/// <summary>
	/// Assigns a new daily sports challenge and refreshes any open challenge UI. Unless forced, an
	/// existing challenge is kept until its next-challenge time has passed and the player is
	/// waiting for a new level.
	/// </summary>
	public void UpdateDailySportsChallenge(bool forceRefresh = false, int id = -1) 
	{
		if(!forceRefresh && PlayerData.dailySportsChallenge != null) 
		{
			//DB Challenge was not picked even if it existed
			if(PlayerData.newSportsChallengeTime.CompareTo(GetServerOrDeviceTime()) > 0 || !PlayerData.waitingForNewLevel) 
			{
				return;
			}
		}

		Serializer.DailySportsChallenge challenge = null;
		// Keeps the red-rival path when the current challenge is a red-rival one still in
		// progress; otherwise a new challenge is requested with the optional id.
		if (!SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel && SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge != null && SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.isRedRivalChallenge)
			challenge = SingletonBase<SportsMissionManager>.instance.GetNewChallenge(false);
		else
			challenge = SingletonBase<SportsMissionManager>.instance.GetNewChallenge(true, id);

		// Both the key and the id are appended to the history before the challenge becomes
		// current.
		PlayerData.previousDailyChallenges.Add(challenge.IdKey());
		PlayerData.previousDailyChallengesWithId.Add(challenge.id);
		PlayerData.dailySportsChallenge = challenge;
		PlayerData.AIDifficultyChallenges = SingletonBase<LeagueManager>.instance.GetChallengeDifficulty();
		PlayerData.waitingForNewLevel = false;

		// The UI objects are optional and refreshed only when present in the scene.
		DailyChallengeSportsUI dailyChallengeSportsUI = FindObjectOfType<DailyChallengeSportsUI>();
		if (dailyChallengeSportsUI != null)
		{
			dailyChallengeSportsUI.UpdateChallengeDetails();
		}

		DailyChallengePopUpScript dailyChallengesPopUp = GameObject.FindObjectOfType<DailyChallengePopUpScript>();

		if (dailyChallengesPopUp != null)
		{	
			dailyChallengesPopUp.UpdateChallengeDetails();
		}
		SaveGame();
	}

	// returns true if challenge has been completed within the last N completed challenges
	// N = sampleSize.
	public bool ChallengeCompletedRecently(Serializer.DailyChallenge challenge, int sampleSize)
	{
		string key = challenge.IdKey();

		// Starts at Count minus sampleSize, clamped to 0, e.g. 10 completions with sampleSize 3
		// scan indices 7 to 9.
		for (int i = Mathf.Max(0, PlayerData.completedDailyChallenges.Count - sampleSize); i < PlayerData.completedDailyChallenges.Count; i++)
		{
			string completedKey = PlayerData.completedDailyChallenges[i];
			if (key.Equals(completedKey))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts completed challenge keys whose text before the first '%' equals the given key, e.g.
	/// "goal%5" counts for "goal"; a null list gives 0.
	/// </summary>
	public int ChallengeTypeCompletionCount(string challengeDescriptionKey)
	{
		if (PlayerData.completedDailyChallenges == null)
		{
			return 0;
		}

		int result = 0;

		foreach (string key in PlayerData.completedDailyChallenges)
		{
			string[] keyChunks = key.Split(new char[]{'%'});
			string descKey = keyChunks[0];
			if (descKey.Equals(challengeDescriptionKey))
			{
				result++;
			}
		}

		return result;
	}

	
	#endregion

	DateTime _sessionStartTime;

	#region local DateTime.Now karma and corresponding unmasked methods
    /// <summary>
    /// Delegates to the TimeManager created in OnAwake.
    /// </summary>
    public DateTime GetServerTime()
    {
        return _timeManager.GetServerTime();
    }

    /// <summary>
    /// Lets callers check that the TimeManager exists before using the time getters.
    /// </summary>
    public bool TimeManagerAvailable()
    {
        return ! (_timeManager == null);
    }

    /// <summary>
    /// Used for challenge timing and ad-skip resets in this class.
    /// </summary>
    public DateTime GetServerOrDeviceTime()
    {
        return _timeManager.GetServerOrDeviceTime();
    }
    #endregion

    public int GetKothHighScoreForLevel(int levelID)
	{
		return 0;
	}

	public void SetKothHighScoreForLevel(int levelID, int newHighScore)
	{
	}

	/// <summary>
	/// Only cars and levels are stored; any other item type returns without saving. Adding an id
	/// already owned leaves the set as it is.
	/// </summary>
	public void AddItemToPlayersCollection(Utils.ItemType itemType, int itemID, bool syncToPlayfab = false) 
	{
		string playfabItemKey = null;
		switch(itemType) 
		{
			case Utils.ItemType.Car:
				PlayerData.openCarIds.Add(itemID);
				playfabItemKey = "Cars";
				break;
			case Utils.ItemType.Level:
				PlayerData.openLevelIds.Add(itemID);
				playfabItemKey = "Levels";
				break;
			default:
				return;
		}
		SaveGame();
	}

	public SaleIAP GetSaleIapObject() 
	{
		return null;
	}

	public DailyReward GetDailyRewardObject()
	{
		return null;
	}

	/// <summary>
	/// Returns 1, so rewards scaled by it stay unchanged.
	/// </summary>
	public int GetRewardMultiplier() 
	{
		int multiplier = 1;
		return multiplier;
	}

	/// <summary>
	/// An active mission's own round settings win; otherwise settings are built from the match's
	/// game mode.
	/// </summary>
	public RoundSettings GetCurrentRoundSettings()
	{
		RoundSettings roundSettings;
		if(currentMission != null && currentMission.active && currentMission.roundSettingsOverride != null) 
		{
			roundSettings = currentMission.roundSettingsOverride;
		} 
		else 
		{
			roundSettings = new RoundSettings(matchSettings.gameMode);
		}
		return roundSettings;
		
	}

	private void SetMatchSettings()
	{

	}

	#region items get/set access

	/// <summary>
	/// Collects the ids of all cars or levels whose unlockedBy matches; any other item type gives
	/// an empty set.
	/// </summary>
	public HashSet<int> GetAllUnlockableItems(Utils.ItemType itemType, Utils.UnlockedBy unlockedBy)
	{
		HashSet<int> unlockables = new HashSet<int>();
		int numItems = 0;
		switch (itemType)
		{
			case Utils.ItemType.Car:
				numItems = StaticDataObjects.Cars.Length;
				for (int i = 0; i < numItems; i++)
				{
					if (StaticDataObjects.Cars[i].unlockedBy == unlockedBy)
					{
						unlockables.Add(StaticDataObjects.Cars[i].id);
					}
				}
				break;
			case Utils.ItemType.Level:
				numItems = StaticDataObjects.Levels.Length;
				for (int i = 0; i < numItems; i++)
				{
					if (StaticDataObjects.Levels[i].unlockedBy == unlockedBy)
					{
						unlockables.Add(StaticDataObjects.Levels[i].id);
					}
				}
				break;
		}

		return unlockables;
	}

	/// <summary>
	/// The unlockable ids from the same source, kept only where the player owns them.
	/// </summary>
	public HashSet<int> GetUnlockedItems(Utils.ItemType itemType, Utils.UnlockedBy unlockedBy)
	{
		HashSet<int> itemsWithSource = GetAllUnlockableItems(itemType, unlockedBy);
		int numItems = 0;
		switch (itemType)
		{
			case Utils.ItemType.Car:
				itemsWithSource.IntersectWith(PlayerData.openCarIds);
				break;
			case Utils.ItemType.Level:
				itemsWithSource.IntersectWith(PlayerData.openLevelIds);
				break;
			default:
				break;
		}
		return itemsWithSource;
	}

	/// <summary>
	/// The complement of GetUnlockedItems: unlockable ids from the source that the player doesn't
	/// own, so both sets together give all unlockables.
	/// </summary>
	public HashSet<int> GetLockedItems(Utils.ItemType itemType, Utils.UnlockedBy unlockedBy)
	{
		HashSet<int> itemsWithSource = new HashSet<int>();
		int numItems = 0;
		switch (itemType)
		{
			case Utils.ItemType.Car:
				numItems = StaticDataObjects.Cars.Length;
				for (int i = 0; i < numItems; i++)
				{
					if (StaticDataObjects.Cars[i].unlockedBy == unlockedBy)
					{
						itemsWithSource.Add(StaticDataObjects.Cars[i].id);
					}
				}
				itemsWithSource.ExceptWith(PlayerData.openCarIds);
				return itemsWithSource;
			case Utils.ItemType.Level:
				numItems = StaticDataObjects.Levels.Length;
				for (int i = 0; i < numItems; i++)
				{
					if (StaticDataObjects.Levels[i].unlockedBy == unlockedBy)
					{
						itemsWithSource.Add(StaticDataObjects.Levels[i].id);
					}
				}
				itemsWithSource.ExceptWith(PlayerData.openLevelIds);
				return itemsWithSource;
			default:
				return itemsWithSource;
		}
	}

	#endregion

	
	/// <summary>
	/// Returns the CarBehavior object with the given carId
	/// </summary>
	/// <param name="carId">The id of the CarBehavior object to return.</param>
	public CarBehavior GetCar(int carId)
	{
		// Throws KeyNotFoundException for an id not loaded in LoadData.
		return _carDictionary[carId];
	}
	
	/// <summary>
	/// Returns the Arena object with the given levelId
	/// </summary>
	/// <param name="levelId">The id of the Arena object to return.</param>
	public Arena GetLevel(int levelId)
	{
		// Throws KeyNotFoundException for an id not loaded in LoadData.
		return _levelDictionary[levelId];
	}

	#region mission methods
	/// <summary>
	/// Whole days from a fixed start day to the date's day, ignoring the time of day; dates before
	/// the start give negative offsets.
	/// </summary>
	public int MissionOffsetForDate(DateTime date)
	{
		DateTime internalStart = new DateTime(2016, 4, 26);
		DateTime currDate = date.Date;
		TimeSpan dayOffsetSpan = currDate - internalStart;
		int dayOffset = dayOffsetSpan.Days;
		return dayOffset;
	}

	/// <summary>
	/// Builds the same mission for the same date from its day offset, so every player gets the same
	/// daily mission. A date-specific mission wins when one exists; otherwise pools, title,
	/// description, round settings and end conditions all derive from the seeded mission type.
	/// </summary>
	public Mission GetDailyMission(DateTime date)
	{
		int missionSeed = MissionOffsetForDate(date);

		Mission dateMission = _superstarDataObjects.GetDateSpecificMission(missionSeed);
		if (dateMission != null)
		{
			return dateMission;
		}

		Mission result = new Mission();
		result.dayOffset = missionSeed;
		// The id comes from the offset, e.g. offset 10 gives 20110.
		result.id = 20100+missionSeed;

		SuperstarMissionType selectedMissionType = _superstarDataObjects.GetMissionTypeWithSeed(missionSeed);
		result.gameMode = selectedMissionType.gameMode;
		result.useInvisibleHelmetForP2 = selectedMissionType.useInvisibleHelmetForP2;
		result.epic = selectedMissionType.epic;
		int enemies = selectedMissionType.enemies;
		int seconds = selectedMissionType.seconds;
		int timeToSurvive = selectedMissionType.timeToSurvive;
		int itemsToCollect = selectedMissionType.itemsToCollect;

		// These mission types require level to be forced
		bool forcedLevelPool = false;

		string nameKeyForTitlePart1 = string.Empty;
		string nameKeyForTitlePart2 = string.Empty;
		string nameKeyForSpecialThemes = string.Empty;

		// Takes the first P1 theme with a car pool. Every theme visited on the way can set epic or
		// force the level pool, and the title name is that of the last visited theme.
		foreach (SuperstarMissionTheme theme in selectedMissionType.p1Themes)
		{
			result.carPoolP1 = theme.carPool;
			if (theme.epic)
			{
				result.epic = true;
			}
			if (theme.forcedLevelPool)
			{
				forcedLevelPool = true;
				result.levelPool = theme.levelPool;
			}
			nameKeyForTitlePart1 = theme.name;
			if (result.carPoolP1 != null)
			{
				break;
			}
		}
		// Falls back to the first common theme with a car pool, and then to a pool holding only 0.
		if (result.carPoolP1 == null)
		{
			foreach (SuperstarMissionTheme commonTheme in selectedMissionType.commonThemes)
			{
				result.carPoolP1 = commonTheme.carPool;
				if (result.carPoolP1 != null)
				{
					break;
				}
			}
			if (result.carPoolP1 == null)
			{
				result.carPoolP1 = new ArrayList(new int[] { 0 });
			}
		}

		// Helmet pools use the same fallback chain as car pools but change nothing else.
		foreach (SuperstarMissionTheme theme in selectedMissionType.p1Themes)
		{
			result.helmetPoolP1 = theme.helmetPool;
			if (result.helmetPoolP1 != null)
			{
				break;
			}
		}
		if (result.helmetPoolP1 == null)
		{
			foreach (SuperstarMissionTheme commonTheme in selectedMissionType.commonThemes)
			{
				result.helmetPoolP1 = commonTheme.helmetPool;
				if (result.helmetPoolP1 != null)
				{
					break;
				}
			}
			if (result.helmetPoolP1 == null)
			{
				result.helmetPoolP1 = new ArrayList(new int[] { 0 });
			}
		}

		// Mirrors the P1 car pool search for P2, including its effect on epic, the forced level
		// pool and the second title name.
		foreach (SuperstarMissionTheme theme in selectedMissionType.p2Themes)
		{
			result.carPoolP2 = theme.carPool;
			if (theme.epic)
			{
				result.epic = true;
			}
			if (theme.forcedLevelPool)
			{
				forcedLevelPool = true;
				result.levelPool = theme.levelPool;
			}
			nameKeyForTitlePart2 = theme.name;
			if (result.carPoolP2 != null)
			{
				break;
			}
		}
		if (result.carPoolP2 == null)
		{
			foreach (SuperstarMissionTheme commonTheme in selectedMissionType.commonThemes)
			{
				result.carPoolP2 = commonTheme.carPool;
				if (result.carPoolP2 != null)
				{
					break;
				}
			}
			if (result.carPoolP2 == null)
			{
				result.carPoolP2 = new ArrayList(new int[] { 0 });
			}
		}

		foreach (SuperstarMissionTheme theme in selectedMissionType.p2Themes)
		{
			result.helmetPoolP2 = theme.helmetPool;
			if (result.helmetPoolP2 != null)
			{
				break;
			}
		}
		if (result.helmetPoolP2 == null)
		{
			foreach (SuperstarMissionTheme commonTheme in selectedMissionType.commonThemes)
			{
				result.helmetPoolP2 = commonTheme.helmetPool;
				if (result.helmetPoolP2 != null)
				{
					break;
				}
			}
			if (result.helmetPoolP2 == null)
			{
				result.helmetPoolP2 = new ArrayList(new int[] { 0 });
			}
		}
		
		// Without a forced pool the level pool comes from the first common theme, then P1 themes,
		// then P2 themes, then a pool of only 0; common themes visited here can also set epic.
		if (! forcedLevelPool)
		{
			foreach (SuperstarMissionTheme commonTheme in selectedMissionType.commonThemes)
			{
				result.levelPool = commonTheme.levelPool;
				if (commonTheme.epic)
				{
					result.epic = true;
				}
				if (result.levelPool != null)
				{
					break;
				}
			}
			if (result.levelPool == null)
			{
				foreach (SuperstarMissionTheme theme in selectedMissionType.p1Themes)
				{
					result.levelPool = theme.levelPool;
					if (result.levelPool != null)
					{
						break;
					}
				}
				if (result.levelPool == null)
				{
					foreach (SuperstarMissionTheme theme in selectedMissionType.p2Themes)
					{
						result.levelPool = theme.levelPool;
						if (result.levelPool != null)
						{
							break;
						}
					}
					if (result.levelPool == null)
					{
						result.levelPool = new ArrayList(new int[] { 0 });
					}
				}
			}
		}

		foreach (SuperstarMissionTheme commonTheme in selectedMissionType.commonThemes)
		{
			nameKeyForSpecialThemes = commonTheme.name;
		}

		LocalizationManager lm = LocalizationManager.Instance;

		// Title part 1
		if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.CLASSIC_FLAWLESS)
		{
			// Flawless missions wrap the "A vs B" text in the flawless format.
			string vsString = lm.GetFormattedString("a_vs_b", new string[]{lm.GetString(nameKeyForTitlePart1), lm.GetString(nameKeyForTitlePart2)});
			result.missionName = lm.GetFormattedString("flawless", new string[]{vsString});
		}
		else if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.KOTH_HEADLESS)
		{
			string headlessedString = lm.GetString("headless") + " " + lm.GetString(nameKeyForTitlePart2);
			result.missionName = lm.GetFormattedString("a_vs_b", new string[]{lm.GetString(nameKeyForTitlePart1), headlessedString});
		}
		else if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.COLLECT)
		{
			int levelId = 0;
			// The loop leaves levelId at the last entry of the pool.
			foreach (int l in result.levelPool)
			{
				levelId = l;
			}

			string levelName = lm.GetString(SingletonBase<GameManager>.Instance.GetLevel(levelId).nameKey);
			result.missionName = levelName + " " + lm.GetString("collector");
		}
		else
		{
			result.missionName = lm.GetFormattedString("a_vs_b", new string[]{lm.GetString(nameKeyForTitlePart1), lm.GetString(nameKeyForTitlePart2)});
		}
		
		// Mission description for active missions
		if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.KOTH_DEFAULT || selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.KOTH_HEADLESS)
		{
			// KOTH descriptions get replacement values: enemy count, enemy count and seconds, or
			// survival time.
			result.missionDescription = selectedMissionType.missionDescription;
			result.missionDescriptionReplaceStrings = new string[]{enemies.ToString()};
		}
		else if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.KOTH_KILL_ENEMIES_IN_TIME)
		{
			result.missionDescription = selectedMissionType.missionDescription;
			result.missionDescriptionReplaceStrings = new string[]{enemies.ToString(), seconds.ToString()};
		}
		else if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.KOTH_SURVIVE)
		{
			result.missionDescription = selectedMissionType.missionDescription;
			result.missionDescriptionReplaceStrings = new string[]{timeToSurvive.ToString()};
		}
		else if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.CLASSIC_DEFAULT || selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.CLASSIC_FLAWLESS)
		{
			result.missionDescription = selectedMissionType.missionDescription;
		}
		else if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.COLLECT)
		{
			result.missionDescription = selectedMissionType.missionDescription;
		}

		// Round settings override
		if (selectedMissionType.missionType != SuperstarDataObjects.MissionTypes.CLASSIC_DEFAULT && selectedMissionType.missionType != SuperstarDataObjects.MissionTypes.CLASSIC_FLAWLESS)
		{
			// The delegate captures enemies, seconds, timeToSurvive and itemsToCollect from above;
			// classic missions get no override and so use the default round settings.
			result.roundSettingsOverride = RoundSettings.SettingsWithAction(delegate(RoundSettings s) {

				if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.KOTH_DEFAULT)
				{
					s.DefaultKothModeSettings();
					s.spawnInterval = 8f;
					s.scoreToEndGame = enemies;
				}
				else if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.KOTH_HEADLESS)
				{
					s.scoreToEndGame = enemies;
					s.spawnEnemies = enemies;
					s.spawnInterval = 8f;
					s.suddenDeathTypes = new Utils.SerializableSet<string>();
					s.suddenDeathTypes.UnionWith(new string[]{"asteroids", "staticwater"});
				}
				else if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.KOTH_KILL_ENEMIES_IN_TIME)
				{
					s.p2HitEndsGame = false;
					s.suddenDeathEnabled = true;
					s.suddenDeathRetracts = true;
					s.spawnEnemies = -1;
					s.spawnInterval = 5f;
					s.scoreToEndGame = enemies;
					s.suddenDeathResets = true;
					s.suddenDeathResetTime = 6f;
					s.fastRetractEnabled = true;
					s.winByTime = true;
					s.playerToWinByTime = 2;
					s.winTime = seconds;
				}
				else if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.KOTH_SURVIVE)
				{
					s.suddenDeathEnabled = true;
					s.overrideSuddenDeathTime = true;
					s.suddenDeathTime = 0f;
					s.suddenDeathResets = true;
					s.suddenDeathResetTime = 6f;
					s.fastRetractEnabled = true;
					s.winByTime = true;
					s.playerToWinByTime = 1;
					s.winTime = timeToSurvive;
					s.spawnEnemies = -1;
					s.spawnInterval = 8f;
				}
				else if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.COLLECT)
				{
					s.suddenDeathEnabled = false;
					s.spawnEnemies = selectedMissionType.enemies;
					s.spawnInterval = 12f;
					s.winByCollectingItems = true;
					s.itemsToCollect = itemsToCollect;
				}
			});
		}

		// End condition
		if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.KOTH_SURVIVE)
		{
			// Survive and collect are tested before the general Koth game mode, so they get their
			// own end conditions even when their mode is Koth.
			result.endConditions = new Mission.EndCondition[]{
				new Mission.EndCondition(true, Mission.EndConditionType.WinRounds, 1)
			};
		}
		else if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.COLLECT)
		{
			result.collectableLayouts = new string[]{selectedMissionType.collectableLayout};
			result.collectableObject = selectedMissionType.collectableObject;
			result.collectablesSpawnInOrder = true;
			
			result.endConditions = new Mission.EndCondition[]{
				new Mission.EndCondition(true, Mission.EndConditionType.CollectItems, itemsToCollect)
			};
		}
		else if (selectedMissionType.gameMode == Utils.GameMode.Koth)
		{
			// Other Koth-mode missions end when the score reaches the enemy count.
			result.endConditions = new Mission.EndCondition[]{
				new Mission.EndCondition(true, Mission.EndConditionType.KothScore, enemies)
			};
		}
		else if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.CLASSIC_DEFAULT)
		{
			result.endConditions = new Mission.EndCondition[]{
				new Mission.EndCondition(true, Mission.EndConditionType.WinGames, 1)
			};
		}
		else if (selectedMissionType.missionType == SuperstarDataObjects.MissionTypes.CLASSIC_FLAWLESS)
		{
			result.endConditions = new Mission.EndCondition[]{
				new Mission.EndCondition(true, Mission.EndConditionType.WinGames, 1),
				new Mission.EndCondition(false, Mission.EndConditionType.LoseRounds, 1)
			};
		}

		// Mission rewards
		result.rewards = new Mission.Reward[]{
			new Mission.Reward(Mission.RewardType.Coins, 100)
		};

		// Every generated mission rewards 100 coins.
		return result;
	}

	/// <summary>
	/// Both public overloads reduce to the day offset stored in completedDailyMissions.
	/// </summary>
	public bool IsDailyMissionCompleted(DateTime date)
	{
		return IsDailyMissionCompleted(MissionOffsetForDate(date));
	}

	public bool IsDailyMissionCompleted(Mission mission)
	{
		return IsDailyMissionCompleted(mission.dayOffset);
	}

	private bool IsDailyMissionCompleted(int dayOffset)
	{
		return PlayerData.completedDailyMissions.Contains(dayOffset);
	}
	#endregion


	//  ----------------------------------------
	//  CONDITION CHECK METHODS
	//  ----------------------------------------

	public bool CheckAchievementCondition(Utils.AchievementConditionType achievementConditionType, int itemToTestAgainst, int valueToAchieve)
	{
		// Each condition passes when the matching statistic has reached the target; unknown types
		// fail.
		switch(achievementConditionType)
		{
			case Utils.AchievementConditionType.FlawlessVictories:
				return PlayerData.statistics.FlawlessVictories >= valueToAchieve;
			case Utils.AchievementConditionType.GamesPlayed1PScore:
				return PlayerData.statistics.GamesPlayed1PScore >= valueToAchieve;
			case Utils.AchievementConditionType.GamesPlayed2PScore:
				return PlayerData.statistics.GamesPlayed2PScore >= valueToAchieve;
			case Utils.AchievementConditionType.MissionsCompleted:
				return PlayerData.statistics.MissionCompleted >= valueToAchieve;
			default:
				return false;
		}
	}
	#region mission condition
	
	public bool IsMissionLocked(Mission mission)
	{
		if (mission == null)
		{
			return true;
		}

		MissionPool missionPool = null;
		if (missionPool == null)
		{
			Debug.LogError("Mission pool not found for mission " + mission.missionName);
			return true;
		}

		int i = 0;
		foreach (Mission m in missionPool.missions)
		{
			// Normal mission
			if (m.id == mission.id)
			{
				if (i >= missionPool.missionsUnlocked)
				{
					return true;
				}
				return false;
			}
			// Hardcore mission
			if (m.hardcoreVersion != null && m.hardcoreVersion.id == mission.id)
			{
				if (i >= missionPool.hardcoreMissionsUnlocked)
				{
					return true;
				}
				return false;
			}

			i++;
		}

		Debug.LogError("Mission " + mission.missionName + " not found in pool " + missionPool.nameKey);
		return true;
	}
	#endregion

	/// <summary>
	/// Waits two real seconds, then checks for a pending save every half second; real-time waits
	/// keep saving going while timeScale is zero.
	/// </summary>
	IEnumerator SaveGameCoroutine()
	{
		yield return new WaitForSecondsRealtime(2);
		while (true) {
			if (saveGameCalled) {
				SaveGameNow ();
			}
			yield return new WaitForSecondsRealtime(0.5f);
		}
	}

	/// <summary>
	/// The mission description is passed on as the analytics income source.
	/// </summary>
	internal void GiveRewards(Serializer.Mission mission, bool giveCoins) 
	{
		Serializer.Mission.Reward[] rewards = mission.rewards;

		GiveRewards(rewards, giveCoins, mission.missionDescription);
	}

	/// <summary>
	/// Applies each reward in turn: coins (only when giveCoins), unowned cars and levels, and
	/// upgrade points; boss achievement rewards are skipped.
	/// </summary>
	internal void GiveRewards(Serializer.Mission.Reward[] rewards, bool giveCoins, string descriptionKey = "") 
	{
		foreach(Serializer.Mission.Reward reward in rewards) 
		{
			// Coins
			if(reward.type == Serializer.Mission.RewardType.Coins) 
			{
				if(giveCoins) 
				{
					// Each coin reward overwrites coinsAwardedFromMission, so with several coin
					// rewards the last one is kept.
					coinsAwardedFromMission = reward.value*GetRewardMultiplier();
					PlayerData.coins += reward.value*GetRewardMultiplier();
					GotIncomeFromSource(reward.value*GetRewardMultiplier(), descriptionKey);
					AddCoins(coinsAwardedFromMission);
				}
			}
			// Car
			else if(reward.type == Serializer.Mission.RewardType.Car) 
			{
				// Items already owned are skipped, so repeat rewards neither add nor save.
				if(!PlayerData.openCarIds.Contains(reward.value)) 
				{
					AddItemToPlayersCollection(Utils.ItemType.Car, reward.value, true);
				}
			}
			// Level
			else if(reward.type == Serializer.Mission.RewardType.Level) 
			{
				if(!PlayerData.openLevelIds.Contains(reward.value)) 
				{
					AddItemToPlayersCollection(Utils.ItemType.Level, reward.value, true);
				}
			}
			// Boss achievement
			else if(reward.type == Serializer.Mission.RewardType.BossAchievement) 
			{
				continue;
			}
			else if(reward.type == Serializer.Mission.RewardType.UpgradePoints) 
			{
				// Upgrade Point Rewards
				if(!PlayerData.characterUpgradePoints.ContainsKey(reward.characterId-1)) 
				{
					// Upgrade points are keyed by characterId minus one, e.g. characterId 3 with
					// value 2 adds 2 to key 2.
					PlayerData.characterUpgradePoints.Add(reward.characterId-1, 0);
				}
				PlayerData.characterUpgradePoints[reward.characterId-1] += reward.value;
			}
		}
	}

	/// <summary>
	/// Picks a random owned car that still has room for upgrades and caps the grant to that room.
	/// It returns -1 with upgradesCanGive 0 when no car qualifies or zero upgrades were asked for.
	/// </summary>
	public int GetCharIdForUpgrades(int upgradesToGive, out int upgradesCanGive)
	{
		int upgradesCanGiveNow = upgradesToGive;
		upgradesCanGive = upgradesToGive;

		List<int> carIds = new List<int>();
		List<int> carsUpgradesLeft = new List<int>();
		for (int carID = 0; carID < StaticDataObjects.Cars.Length; carID++) 
		{
			// A car's capacity is the sum of its three maximum levels.
			int total = StaticDataObjects.Cars[carID].maxDensityLevel + StaticDataObjects.Cars[carID].maxHandlingLevel + StaticDataObjects.Cars[carID].maxVelocityLevel;

			int GameManagerAccelerationLevel	= 0;
			int GameManagerMassLevel 			= 0;
			int GameManagerHandlingLevel 		= 0;
			SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels.TryGetValue(carID, out GameManagerAccelerationLevel);		
			SingletonBase<GameManager>.Instance.PlayerData.massLevels.TryGetValue(carID, out GameManagerMassLevel);		
			SingletonBase<GameManager>.Instance.PlayerData.handlingLevels.TryGetValue(carID, out GameManagerHandlingLevel);		
			// Unspent points plus the three bought levels count as used; the indexer needs every
			// car index present, which CreateEmptyPlayerData and ApplySaveDataVersionFixes ensure.
			int carUpDensity = SingletonBase<GameManager>.Instance.PlayerData.characterUpgradePoints[carID]
				+ GameManagerAccelerationLevel + GameManagerMassLevel + GameManagerHandlingLevel;
			// Eligibility checks ownership by 1-based id, e.g. maximums 4+4+4=12, 3 points and
			// levels 2+2+1 use 8, leaving 4.
			if(carUpDensity < total && SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Contains(carID+1))
			{
				carIds.Add(carID+1);
				carsUpgradesLeft.Add(total - carUpDensity);	
			}
		}

		int randomCarID = -1;
		if(carIds.Count > 0)
		{
			// In the example above, asking for 6 upgrades sets upgradesCanGive to 4.
			int rand = UnityEngine.Random.Range(0, carIds.Count);
			randomCarID = carIds[rand];
			int maxUpgForCar = carsUpgradesLeft[rand];
			if (upgradesCanGiveNow > carsUpgradesLeft[rand])
			{
				upgradesCanGive = carsUpgradesLeft[rand];
			}
		}
		else
		{
			upgradesCanGive = 0;
		}

		if (upgradesCanGive == 0)
		{
			return -1;
		}
		else
		{
			return randomCarID;
		}
	}

	/// <summary>
	/// Sends one analytics event per source, named from the source text.
	/// </summary>
	public void GotIncomeFromSource(int income, string source) 
	{
		AnalyticsController.Event("Income from " + source, new string[]{"Income"}, 
			new Dictionary<string, string>() { {"value", income.ToString()} });
	}
		
	public bool DeviceCanHandleFullScreenBlur() 
	{
		return false;
	}

	public bool DeviceCanHandleNormalMaps() 
	{
		return false;
	}

	public void StopEveryplayRecordingAfterDelay(float delay) 
	{
		// Invoke resolves the method by name, so renaming StopEveryplayRecording silently stops
		// this call from working.
		Invoke("StopEveryplayRecording", delay);
	}

	void StopEveryplayRecording() 
	{
		_everyplayManager.StopRecording();
	}

	/// <summary>
	/// The job's results are written to daStoreInfo by its own OnFinished, so nothing is read here
	/// after the wait.
	/// </summary>
	IEnumerator CheckStoreForUpdates() {

		GetStoreVersion getStoreVersionJob = new GetStoreVersion();
		getStoreVersionJob.Start ();
		yield return StartCoroutine(getStoreVersionJob.WaitFor());
	}

	private void OnDestroy() {
		Debug.LogWarning("Game manager is destroyed!");
	}

	/// <summary>
	/// Spends coins only when the balance covers the price indexed by car id; then the car is
	/// unlocked, the unlock counter and achievement are updated, a save is flagged and the spend is
	/// logged. Returns false with no change otherwise.
	/// </summary>
	public bool BuyCharacter(int id) {
		if (PlayerData.coins >= DriveAheadStoreAssets.CHARACTERPRIZES[id]) {
			PlayerData.coins -= DriveAheadStoreAssets.CHARACTERPRIZES[id];
			SingletonBase<GameManager>.Instance.PlayerData.openCarIds.UnionWith(new[] { id});
			PlayerData.statistics.charactersUnlocked ++;
			this.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.UnlockCharacters, SingletonBase<GameManager>.Instance.PlayerData.statistics.charactersUnlocked);
			SaveGame();
			SingletonBase<AnalyticsManager>.Instance.LogEventCoinsSpent("BoughtCharacter", GetCar(id).localizationKey, DriveAheadStoreAssets.CHARACTERPRIZES[id]);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Same flow as BuyCharacter for levels, without the achievement update.
	/// </summary>
	public bool BuyLevel(int id) {
		if (PlayerData.coins >= DriveAheadStoreAssets.LEVELPRICES[id]) {
			PlayerData.coins -= DriveAheadStoreAssets.LEVELPRICES[id];
			SingletonBase<GameManager>.Instance.PlayerData.openLevelIds.UnionWith(new [] { id});
			SaveGame();
			SingletonBase<AnalyticsManager>.Instance.LogEventCoinsSpent("BoughtLevel", GetLevel(id).nameKey, DriveAheadStoreAssets.LEVELPRICES[id]);
			return true;
		}
		return false;
	}

	public GameObject 	CreateBobbleHead()
	{
		return GameObject.Instantiate(BobbleHeadPrefab);
	}

	/// <summary>
	/// Logs whether the skip restarts a waited mission or replaces the current one, then uses one
	/// ad skip. When the count drops to 2, the first use from the starting 3, a reset time twelve
	/// hours ahead is stored.
	/// </summary>
	public void RemoveAdSkip()
	{
		if(SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel) {
			SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.MissionSkipped, new Dictionary<string, string>() { {"Type", "MissionRestart"} });
		}
		else {
			SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.MissionSkipped, new Dictionary<string, string>() { {"Type", "Ad"} });
		}
		PlayerData.skipWithAd--;
		if(PlayerData.skipWithAd == 2)
		{
			PlayerData.resetAdSkip = SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
			PlayerData.resetAdSkip = PlayerData.resetAdSkip.AddHours(12); 
		}
		SkipMission();
	}
	
	/// <summary>
	/// Logs the ticket spend and skip type, uses one ticket and skips like RemoveAdSkip.
	/// </summary>
	public void SkipMissionWithTicket()
	{
		SingletonBase<AnalyticsManager>.Instance.LogEventTicketsSpent("Skip", string.Empty, 1);
		if(SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel) {
			SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.MissionSkipped, new Dictionary<string, string>() { {"Type", "WaitingTicket"} });
		}
		else {
			SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.MissionSkipped, new Dictionary<string, string>() { {"Type", "Ticket"} });
		}
		SingletonBase<GameManager>.Instance.PlayerData.tickets--;
		SkipMission();
	}
	
	public void SkipMission()
	{

		// Forcing the refresh bypasses the timer and waiting checks in UpdateDailySportsChallenge.
		UpdateDailySportsChallenge(true);
		
		SaveGame();		
		AnalyticsController.Event("Mission skipped", new string[]{string.Empty}, 
			new Dictionary<string, string>() { {string.Empty, string.Empty} });		
	}
	
	#region Geo location

	/// <summary>
	/// Fetches the player's country code from a geolocation JSON endpoint. ThreadFunction records
	/// failures in _error, and OnFinished stores the code in PlayerData only when no error was
	/// recorded.
	/// </summary>
	public class GetGeoLocation : ThreadedJob
	{
		private string _countryCode = CurrentBundleVersion.version;
		private string _error = string.Empty;
		
		public GetGeoLocation()
		{

		}
		
		/// <summary>
		/// Each failure stage, download, parse or field lookup, stores its own message and stops.
		/// </summary>
		protected override void ThreadFunction()
		{
			System.Net.WebClient wc = new System.Net.WebClient();
			string url = "http://freegeoip.net/json/";
			string response;
			try
			{
				response = wc.DownloadString(url);

			}
			catch (System.Net.WebException)
			{
				_error = "Error downloading the resource: " + url;
				return;
			}
			catch (System.NotSupportedException)
			{
				_error = "WebClient.DownloadString doesn't support calling simultaneously from multiple threads";
				return;
			}
			
			SimpleJSON.JSONNode parsedResponse = null;
			try
			{
				parsedResponse = SimpleJSON.JSON.Parse(response);


			}
			catch ( System.Exception)
			{
				_error = "SimpleJSON.JSON.Parse Exception";
				return;
			}
			try
			{
				// SimpleJSON's implicit string conversion turns the node into a string.
				_countryCode = parsedResponse["country_code"];

			}
			catch ( System.Exception)
			{
				_error = "Value not found in JSON";
				return;
			}
			
			
		}
		
		/// <summary>
		/// CheckGeoLocation requests a save after this finishes, so the stored code is kept.
		/// </summary>
		protected override void OnFinished()
		{
			if (!_error.Equals(string.Empty))
			{
				Debug.LogError(_error);
				return;
			}
			SingletonBase<GameManager>.Instance.PlayerData.countryCode = _countryCode;
			Debug.Log("Country code: " + _countryCode);
			
		}
	}
	#endregion

	#region PushNotifications

	public void CheckReceipts()
	{
		// Invoke uses the method name, so CheckReceiptsNow must keep this exact name; the manual
		// check runs one second later.
		Invoke("CheckReceiptsNow", 1.0f);
	}

	void CheckReceiptsNow()
	{
		this.IAPManager.ManualCheck();
	}
	#endregion

}
