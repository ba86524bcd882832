/*
 * Defines the player's persisted state and per-round game configuration, all marked [Serializable]
 * for .NET binary serialization. PlayerDataObject is the root; it holds currency, unlocks, upgrade
 * levels and many progress flags, and nests Statistics, Settings and PlayerProfile. Fields marked
 * OptionalField with a version number let streams written before they existed still deserialize.
 * Binary deserialization runs neither constructors nor field initializers, so such fields then
 * hold their type's default (null, 0, false). The coins setter and several Statistics setters call
 * into the GameManager singleton to update analytics totals and the active daily challenge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

using Utils;

namespace Serializer {

	[Serializable]
	public class PlayerDataObject {
		/// <summary>
		/// Binary serialization writes this field directly, so loading a save restores the balance
		/// without passing through the coins setter or touching analytics.
		/// </summary>
		[SerializeField]
		private int _moneyValue;

		public int coins {
			get
			{
				return this._moneyValue;
			}
			// Each assignment is logged as analytics. A lower value adds the difference to
			// analyticsSpending, and anything else adds it to analyticsIncome. Going 100 to 70
			// adds 30 spending, 70 to 100 adds 30 income, and assigning the same value adds 0
			// income.
			set
			{
				GameManager gm = SingletonBase<GameManager>.Instance;
				if (value < this._moneyValue) {
					gm.analyticsSpending += this._moneyValue-value;
				}
				else {
					gm.analyticsIncome += value-this._moneyValue;
				}
				this._moneyValue = value;
			} 
		}

		public SerializableSet<int> openCarIds = new SerializableSet<int>();
		public SerializableSet<int> openLevelIds = new SerializableSet<int>();
		public Statistics statistics;
		public bool fbLikeRewardReclaimed = false;
		public string playerIdString;
		public DateTime lastVungleShowDate;

		public DateTime networkDateTimeReference;
		public long processorTimeReference;

		public int gameDifficulty;
		public PlayerProfile playerProfile;

		public SerializableDictionary<int, int> massLevels = new SerializableDictionary<int, int>();
		public SerializableDictionary<int, int> accelerationLevels = new SerializableDictionary<int, int>();
		public SerializableDictionary<int, int> handlingLevels = new SerializableDictionary<int, int>();
		public SerializableDictionary<int, int> characterUpgradePoints = new SerializableDictionary<int, int>();
		public Settings settings;
		public int gamePhase;
		public string saveVersion;
		public bool askLogin = false;

		public List<string> previousDailyChallenges = new List<string>();
		/// <summary>
		/// On a stream from before version 4 this field comes back null, not the empty list the
		/// initializer gives, so readers must allow null. The same holds for every OptionalField
		/// below that has an initializer, such as redRivals and shownYoutubeVideos.
		/// </summary>
		[OptionalField(VersionAdded = 4)]
		public List<int> previousDailyChallengesWithId = new List<int>();
		public List<string> completedDailyChallenges = new List<string>();
		public DailyChallenge dailyChallenge;
		public DailySportsChallenge dailySportsChallenge;
		public DateTime newSportsChallengeTime = new DateTime();
		public bool waitingForNewLevel = false;
		public int twovstwocounter = 0;
		public bool shownNewMissionAnimation = false;

		public int seenPromotionItemsCount = 0;
		public SerializableDictionary<int, PromotionSeenData> seenPromotionItems = new SerializableDictionary<int, PromotionSeenData> ();
		public SerializableSet<string> seenGuideItems = new SerializableSet<string> ();

		public bool firstUpgradePointWon = false;
		public bool firstCarWon = false;

		[OptionalField(VersionAdded= 36)]
		public bool firstLevelWon = false;

		public SerializableSet<int> completedDailyMissions = new SerializableSet<int>();

		public string countryCode;

		public string playfabID;

		[OptionalField(VersionAdded= 40)]
		public int skipWithAd = 0;

		[OptionalField(VersionAdded= 40)]
		public DateTime resetAdSkip;

		public bool FirstMatch = false;
		[OptionalField(VersionAdded= 51)]
		public int adNetworkId = 0 ;
		[OptionalField(VersionAdded= 49)]
		public int AIDifficulty;

		[OptionalField(VersionAdded= 49)]
		public bool firstTimeHockey = false;

		[OptionalField(VersionAdded= 51)]
		public List<string> shownYoutubeVideos = new List<string>();

		[OptionalField(VersionAdded= 50)]
		public int currentLeagueStars = 0;
		[OptionalField(VersionAdded= 50)]
		public DateTime seasonStartDate;
		[OptionalField(VersionAdded= 50)]
		public SerializableDictionary<int, int> finishedSeasonStars = new SerializableDictionary<int, int>();
		[OptionalField(VersionAdded= 50)]
		public int lastSeenStars = 0;
		[OptionalField(VersionAdded= 50)]
		public bool showLeagueOnBoarding;
		[OptionalField(VersionAdded= 50)]
		public int unclaimedReward;
		[OptionalField(VersionAdded= 50)]
		public int tickets;
		[OptionalField(VersionAdded= 51)]
		public int AIDifficultyChallenges;

		[OptionalField(VersionAdded= 50)]
		public bool showStarOnboarding;
		[OptionalField(VersionAdded= 50)]
		public bool showSuperstarOnboarding;
		[OptionalField(VersionAdded= 50)]
		public int challengesPlayedThisSeason;
		[OptionalField(VersionAdded= 50)]
		public int challengesWonThisSeason;

		[OptionalField(VersionAdded= 50)]
		public List<string> shownPopupMessages;

		[OptionalField(VersionAdded= 51)]
		public RedRival[] redRivals = new RedRival[0];

		[OptionalField(VersionAdded= 52)]
		public bool LadderOnboardingShown;

		[OptionalField(VersionAdded= 55)]
		public int currentLanguage;

		[OptionalField(VersionAdded= 56)]
		public DateTime starterPackStartDate;


		/// <summary>
		/// These dictionaries have no initializer, so they are null both on a newly constructed
		/// object and after loading an older save, until some code assigns them. The same applies
		/// to kothHighScores.
		/// </summary>
		[OptionalField(VersionAdded= 57)]
		public SerializableDictionary<string,string> newTicketsSent;

		[OptionalField(VersionAdded= 57)]
		public SerializableDictionary<string,int> giftsGotten;

		[OptionalField(VersionAdded= 57)]
		public SerializableDictionary<string,string> newLastTicketGot;

		[OptionalField(VersionAdded= 57)]
		public bool hasLoggedInToFacebook;

		[OptionalField(VersionAdded= 57)]
		public bool hasLoggedOutOfFacebook;

		[OptionalField(VersionAdded= 57)]
		public bool hasWatchedReplay = false;

		[OptionalField(VersionAdded= 58)]
		public int useSmallStarterPack;

		[OptionalField(VersionAdded= 58)]
		public bool starterPackBought;

		[OptionalField(VersionAdded= 58)]
		public bool ClickedOnUpgradePreview;

		[OptionalField(VersionAdded= 59)]
		public bool showThemeTutorial;




		[OptionalField(VersionAdded= 62)]
		public bool useAlternativeControlsFor1P;


		[OptionalField(VersionAdded= 62)]
		public List<string> purchaseReceipts;




		[OptionalField(VersionAdded= 64)]
		public bool pushNotificationPermissionAsked;


		[OptionalField(VersionAdded= 65)]
		public bool basketballPackBought = false;
		[OptionalField(VersionAdded= 65)]
		public DateTime basketballPackStartDate;



		[OptionalField(VersionAdded= 66)]
		public DateTime pushNotificationTurnedDown;

		[OptionalField(VersionAdded= 69)]
		public int TicketsSent;


		[OptionalField(VersionAdded= 76)]
		public int currentKoth;

		[OptionalField(VersionAdded= 76)]
		public int currentKothScore;

		[OptionalField(VersionAdded= 76)]
		public SerializableDictionary<int,int> kothHighScores;

		[OptionalField(VersionAdded= 76)]
		public DateTime currentKothTime;

		[OptionalField(VersionAdded= 76)]
		public bool kothTickets;

		[OptionalField(VersionAdded= 76)]
		public bool kothCoins;

		[OptionalField(VersionAdded= 76)]
		public bool kothUpgradePoints;

		[OptionalField(VersionAdded= 94)]
		public List<string> shownEveryplayVideos = new List<string>();

		/// <summary>
		/// This only runs for newly created objects. When loading, statistics and settings come
		/// from the stream instead.
		/// </summary>
		public PlayerDataObject() {
			this.statistics = new Statistics();
			this.settings = new Settings();
		}

	}

	[Serializable]
	public class PlayerProfile {
		public int sessionCount;
		public int missionWaitTimeSkipCount;
		public int missionSkipCount;
		public int iapPurchaseCount;
		public int saleIapPurchaseCount;
		public int everyplayWatchCount;
		public int adsWatched;
		public int classicGamesPlayed;
		public int missionGamesPlayed;
		public int kothGamesPlayed;
		public int twoPlayerGamesPlayed;
		public int gamesPlayedInRandomMode;
		public int gamesPlayedInSelectMode;
		public int casinoPlayed;
		public int moneySpentInCasino;
		public float iapMoneySpent;
		public float averageSessionLength;
		public float averagePlayingTimeLength;
	}

	/// <summary>
	/// The field initializers alone make up the setup for Classic and Multiplayer rounds.
	/// suddenDeathTypes has no initializer and starts null.
	/// </summary>
	[Serializable]
	public class RoundSettings {
		public bool p1HitEndsGame= true;
		public bool p2HitEndsGame = true;
		/* endCondition flags */ 
		public bool winByTime=false;
		public float winTime;
		public int playerToWinByTime = 2;
		public bool winByCollectingItems = false;
		public int itemsToCollect;

		public bool winByEvent;
		public int eventFlags=1;
		public int playerToWinByEvent = 1; 


		/* suddenDeath setup */
		public bool suddenDeathEnabled=true;
		public float suddenDeathTime = 10f;
		public bool overrideSuddenDeathTime=false;
		public bool suddenDeathRetracts = false;

		/* NonGameplayers*/
		public int spawnEnemies=0;

		public float spawnInterval;
		public bool deadNPCDisappears=true;


		public SerializableSet<string> suddenDeathTypes;

		public int scoreToEndGame=-1;

		public int createInitialPlayers=2;
		
		//sudden death configuration
		public bool suddenDeathResets=false;
		public float suddenDeathResetTime = 6.0f;
		/* fastRetract configuration*/
		public bool fastRetractEnabled=false;

		/* Configure Gravity */
		public float gravity = -150f;

		public bool anchorCameraToRotatingLevel =false;

		public bool headLightsOn = false;

		public bool overrideSnowFall;
		public bool snowFall;

		public RoundSettings () {}
		/// <summary>
		/// Only Koth changes anything. Any other GameMode, listed in the switch or not, keeps the
		/// initializer values.
		/// </summary>
		public RoundSettings (GameMode mode) {
			switch (mode) {
			case GameMode.Classic: // basically default is with the classic mode, so no need to set anything. 
				break;
			case GameMode.Multiplayer:
				break;
			case GameMode.Koth:
				this.DefaultKothModeSettings();
				break;
			}
		}

		/// <summary>
		/// Builds a default instance, not one tuned to a mode, and lets the caller's action adjust
		/// it before returning it. This allows setup in one expression.
		/// </summary>
		public static RoundSettings SettingsWithAction(Action<RoundSettings> action) {
			var instance = new RoundSettings();
			action(instance);
			return instance;
		}

		/// <summary>
		/// Changes only the listed fields, so calling it on an already customised instance keeps
		/// every other setting.
		/// </summary>
		public void DefaultKothModeSettings () {
			suddenDeathEnabled= true;
			suddenDeathRetracts= true;
			suddenDeathResets=true;
			suddenDeathResetTime= 6.0f;
			fastRetractEnabled=true;
			spawnEnemies=-1;
			spawnInterval= 8.0f;
		}

		public void DefaultAiDemoModeSettings () {
			suddenDeathEnabled= false;
			spawnEnemies=-1;
			spawnInterval= 5.0f;
		}

		/// <summary>
		/// Serializes this instance into a memory stream and reads it back. Position is reset to 0
		/// so Deserialize starts at the beginning. Nested objects such as suddenDeathTypes are
		/// rebuilt rather than shared, and every field type must be serializable or Serialize
		/// throws.
		/// </summary>
		public RoundSettings DeepCopy()
		{
			RoundSettings copy = null;
			BinaryFormatter formatter = new BinaryFormatter();
			using(MemoryStream stream = new MemoryStream()) {
				formatter.Serialize(stream, this);
				stream.Position = 0;
				copy = (RoundSettings)formatter.Deserialize(stream);
			}

			if (copy == null) {
				return null;
			}
			return copy;
		}
	}

	[Serializable]
	public class SaleIAP{
		public int popUpPosition;
		public int dayOfTheWeek;
		public bool bought;
		public int timesShown;

		public SaleIAP(){
			// Random.Range with int arguments excludes the maximum, so the position is 0 or 1 and
			// the day pick below is 0, 1 or 2.
			popUpPosition = UnityEngine.Random.Range(0,2);

			int dayOfTheWeek = UnityEngine.Random.Range(0,3);

			// The day is stored as DayOfWeek plus one, giving 1 for Sunday through 7 for Saturday,
			// so Friday becomes 6, Saturday 7 and Sunday 1. The local variable shadows the field,
			// hence the explicit this on assignment.
			if (dayOfTheWeek == 0) {
				this.dayOfTheWeek = (int)DayOfWeek.Friday + 1;
			} else if (dayOfTheWeek == 1) {
				this.dayOfTheWeek = (int)DayOfWeek.Saturday + 1;
			} else {
				this.dayOfTheWeek = (int)DayOfWeek.Sunday + 1;
			}

			// Debug builds override the random choice so the sale falls on today, at position 0.
			if( Debug.isDebugBuild ) {
				this.popUpPosition = 0;
				this.dayOfTheWeek = (int)DateTime.Now.DayOfWeek + 1;
			}

			this.bought = false;
			this.timesShown = 0;			
		}
		
		public bool CanBeShownAtPosition (int pos) {
			return false;
		}

		/// <summary>
		/// Configures the passed popup and returns that same object. The second button's delegate
		/// hides the popup, and the first button's delegate does nothing.
		/// </summary>
		public Popup GetSaleIapPopupGameObj(Popup popup){
			Popup.BtnDelegate btn2Del = delegate() 
			{
				popup.Hide();
			};
			Popup.BtnDelegate btn1Del = delegate() 
			{
			};
			Sprite s = SingletonBase<AssetManager>.Instance.GetSprite("sale_iap_chest");
			string price = string.Empty;
			Debug.Log("saleiap price " + price);
			popup.Init(SingletonBase<LocalizationManager>.Instance.GetString("only_today"), 
			                  string.Empty, 
			                  "-50%", 
			                  price, 
			                  string.Empty, 
			                  s, 
			                  Vector2.zero, 
			                  btn2Del, 
			                  btn1Del);
			return popup;
		}
	}

	[Serializable]
	public class Settings {
		public bool soundEffectsOn = true;
		public bool musicOn = true;
		[OptionalField(VersionAdded= 29)]
		public bool everyplayOn = true;
	}

	/// <summary>
	/// Lifetime counters. Most properties only wrap their fields, but some setters also report to
	/// the active daily challenge.
	/// </summary>
	[Serializable]
	public class Statistics {
		public int GamesPlayed1PScore {
			get { return this.gamesPlayed1PScore; }
			set {
				this.gamesPlayed1PScore = value;
			}
		}

		public int GamesPlayed2PScore {
			get { return this.gamesPlayed2PScore; }
			set { this.gamesPlayed2PScore = value; }
		}

		public int GamesPlayed1PKot {
			get { return this.gamesPlayed1PKot; }
			set { this.gamesPlayed1PKot = value;
			}
		}

		public float KotAverageScore {
			get { return this.kotAverageScore; }
			set { this.kotAverageScore = value; }
		}

		public int GamesWon1PScore {
			get { return this.gamesWon1PScore; }
			set {
				this.gamesWon1PScore = value;
				GameManager gameManager = SingletonBase<GameManager>.Instance;
			}
		}

			
		/// <summary>
		/// Each assignment advances the SmashHelmets condition by exactly 1 whatever the new value,
		/// so setting 5 to 8 still counts once. Callers should assign once per event, for example
		/// HelmetSmashed++. Nothing is reported while CurrentDailyChallenge is null.
		/// </summary>
		public int HelmetSmashed {
			get { return this.helmetSmashed; }
			set {
				this.helmetSmashed = value;
				GameManager gameManager = SingletonBase<GameManager>.Instance;
				if (gameManager.CurrentDailyChallenge != null) {
					gameManager.CurrentDailyChallenge.IncreaseConditionTypeBy (Mission.EndConditionType.SmashHelmets, 1);
				}
			}
		}

		/// <summary>
		/// Uses the same one-per-assignment reporting as HelmetSmashed, here to the
		/// CompleteMissions condition.
		/// </summary>
		public int MissionCompleted {
			get { return this.missionCompleted; }
			set {
				this.missionCompleted = value;
				GameManager gameManager = SingletonBase<GameManager>.Instance;
				if (gameManager.CurrentDailyChallenge != null) {
					gameManager.CurrentDailyChallenge.IncreaseConditionTypeBy (Mission.EndConditionType.CompleteMissions, 1);
				}
			}
		}

		public int KilledByMeteor {
			get { return this.killedByMeteor; }
			set {
				this.killedByMeteor = value;
			}
		}

		public int KilledByWater {
			get { return this.killedByWater; }
			set {
				this.killedByWater = value;
			}
		}

		/// <summary>
		/// Uses the same one-per-assignment reporting, here to the FlawlessVictories condition.
		/// </summary>
		public int FlawlessVictories {
			get { return this.flawlessVictories; }
			set {
				this.flawlessVictories = value;
				GameManager gameManager = SingletonBase<GameManager>.Instance;
				if (gameManager.CurrentDailyChallenge != null) {
					gameManager.CurrentDailyChallenge.IncreaseConditionTypeBy (Mission.EndConditionType.FlawlessVictories, 1);
				}
			}
		}

		public int UnicornsKilled {
			get { return this.unicornsKilled; }
			set {
				this.unicornsKilled = value;
			}
		}
		/// <summary>
		/// Uses the same one-per-assignment reporting, here to the HeadShots condition.
		/// </summary>
		public int Headshots {
			get { return this.headshots; }
			set {
				this.headshots = value;
				GameManager gameManager = SingletonBase<GameManager>.Instance;
				if (gameManager.CurrentDailyChallenge != null) {
					gameManager.CurrentDailyChallenge.IncreaseConditionTypeBy (Mission.EndConditionType.HeadShots, 1);
				}
			}
		}
		public int DailyChallengesCompleted {
			get { return this.dailyChallengesCompleted; }
			set {
				this.dailyChallengesCompleted = value;
			}
		}
		public float OpenCarsPercentage {
			get { return this.openCarsPercentage; }
			set { this.openCarsPercentage = value; }
		}
		public float OpenArenasPercentage {
			get { return this.openArenasPercentage; }
			set { this.openArenasPercentage = value; }
		}
		public float OpenHelmetsPercentage {
			get { return this.openHelmetsPercentage; }
			set { this.openHelmetsPercentage = value; }
		}
		public float TotalPlayTimeHours {
			get { return this.totalPlayTimeHours; }
			set { this.totalPlayTimeHours = value; }
		}

		/// <summary>
		/// This does not run on deserialization. The null checks in IncreasePlayTimesToCar,
		/// AddKillToNemesis and WhoIsYourNemesis create the dictionaries when a save lacks them.
		/// </summary>
		public Statistics () {
			this.deadliestNemesisDict = new SerializableDictionary<int, int> ();
			this.favoriteCarDict = new SerializableDictionary<int, int> ();
		}

		public int gamesPlayed1PScore;
		public int gamesPlayed2PScore;
		public int gamesPlayed1PKot;
		public float kotAverageScore;
		public int gamesWon1PScore;
		public int helmetSmashed;
		public int missionCompleted; 
		public int killedByMeteor;
		public int killedByWater;
		public int flawlessVictories;
		public int unicornsKilled = 0;
		[OptionalField(VersionAdded= 4)]
		public int headshots = 0;
		[OptionalField(VersionAdded=5)]
		public int dailyChallengesCompleted = 0;
		public float openCarsPercentage;
		public float openArenasPercentage;
		public float openHelmetsPercentage;
		public float totalPlayTimeHours;
		public string favoriteCar;
		public string deadliestNemesis;

		[OptionalField(VersionAdded=50)]
		public int footballGamesStarted = 0;
		[OptionalField(VersionAdded=50)]
		public int footballMatchesWon = 0;
		[OptionalField(VersionAdded=50)]
		public int football2PMatchesPlayed = 0;
		[OptionalField(VersionAdded=50)]
		public int charactersUnlocked = 0;
		[OptionalField(VersionAdded=50)]
		public int dailySportsChallengesCompleted = 0;
		[OptionalField(VersionAdded=50)]
		public int upgradePointsUsed = 0;
		[OptionalField(VersionAdded=50)]
		public int highestStarAmount = 0;

		/// <summary>
		/// These map a car id to its play count and to its kill count. favoriteCar and
		/// deadliestNemesis cache the localization key of the current leader.
		/// </summary>
		public SerializableDictionary<int, int> favoriteCarDict;
		public SerializableDictionary<int, int> deadliestNemesisDict;
		/// <summary>
		/// Increments or inserts the count for carID, then refreshes the cached favoriteCar. With
		/// counts {3:2, 7:1} and carID 7 the counts become {3:2, 7:2}. Because only a strictly
		/// higher count replaces the leader, the first entry met in enumeration keeps ties.
		/// </summary>
		public void IncreasePlayTimesToCar (int carID) {
			if (this.favoriteCarDict == null) {
				this.favoriteCarDict = new SerializableDictionary<int, int> ();
			}
			if (this.favoriteCarDict.ContainsKey (carID)) {
				this.favoriteCarDict [carID]++;
			} else {
				this.favoriteCarDict.Add(carID, 1);
			}
			this.favoriteCar = this.FavoriteCar();
		}

		/// <summary>
		/// Returns the id with the highest count, or -1 when the dictionary is empty.
		/// </summary>
		public int WhichCarIsFavorite () {
			int val = -1;
			int key = -1;
			foreach (KeyValuePair<int, int> elem in this.favoriteCarDict) {
				if (this.favoriteCarDict [elem.Key] > val) {
					val = this.favoriteCarDict [elem.Key];
					key = elem.Key;
				}
			}
			return key;
		} 

		/// <summary>
		/// Runs the same scan as WhichCarIsFavorite, then maps the winner to its car's localization
		/// key. A null or empty dictionary, or a winning id of 0 or below, yields an empty string.
		/// </summary>
		public string FavoriteCar () {
			if (this.favoriteCarDict != null) {
				int val = -1;
				int key = -1;
				foreach (KeyValuePair<int, int> elem in this.favoriteCarDict) {
					if (this.favoriteCarDict [elem.Key] > val) {
						val = this.favoriteCarDict [elem.Key];
						key = elem.Key;
					}
				}
				if (key > 0) {
					return SingletonBase<GameManager>.Instance.GetCar (key).localizationKey;
				} else {
					return string.Empty;
				}
			} else {
				return string.Empty;
			}
		}
		/// <summary>
		/// Removes any entry for id 0 from the stored dictionary before scanning, so 0 is never
		/// reported here. Otherwise this behaves like FavoriteCar.
		/// </summary>
		public string NemesisCar () {
			if (this.deadliestNemesisDict != null) {
				if (this.deadliestNemesisDict.ContainsKey (0)) {
					this.deadliestNemesisDict.Remove(0);
				}
				int val = -1;
				int key = -1;
				foreach (KeyValuePair<int, int> elem in this.deadliestNemesisDict) {
					if (this.deadliestNemesisDict [elem.Key] > val) {
						val = this.deadliestNemesisDict [elem.Key];
						key = elem.Key;
					}
				}
				if (key > 0) {
					return SingletonBase<GameManager>.Instance.GetCar (key).localizationKey;
				} else {
					return string.Empty;
				}
			} else {
				Debug.Log("nemesis dictionary null");
				return string.Empty;
			}
		}

		/// <summary>
		/// Counts one kill for carID, then refreshes the cached deadliestNemesis through
		/// NemesisCar, which also purges id 0.
		/// </summary>
		public void AddKillToNemesis (int carID) {
			if (this.deadliestNemesisDict == null) {
				this.deadliestNemesisDict = new SerializableDictionary<int, int> ();
			}
			if (this.deadliestNemesisDict.ContainsKey (carID)) {
				this.deadliestNemesisDict [carID]++;
			} else {
				this.deadliestNemesisDict.Add(carID, 1);
			}
			this.deadliestNemesis = this.NemesisCar();
		}

		/// <summary>
		/// Returns the raw id with the most kills, or -1 when there are none. Unlike NemesisCar it
		/// keeps id 0, so 0 can win here if NemesisCar has not run since a kill for id 0 was added.
		/// </summary>
		public int WhoIsYourNemesis () {
			if (this.deadliestNemesisDict == null) {
				this.deadliestNemesisDict = new SerializableDictionary<int, int> ();
			}
			int val = -1;
			int key = -1;
			foreach (KeyValuePair<int, int> elem in this.deadliestNemesisDict) {
				if (this.deadliestNemesisDict [elem.Key] > val) {
					val = this.deadliestNemesisDict [elem.Key];
					key = elem.Key;
				}
			}
			return key;
		}
	}
}
