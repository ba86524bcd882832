/*
 * Runs the main menu screen. On entry it arranges the mode buttons for the player's onboarding
 * phase, adds a bobble-head once the early phases are past, and refreshes achievements and daily
 * challenges. On exit it syncs the login preference with the platform's authentication state and
 * destroys the bobble-head. Button handlers write match settings on the shared GameManager, then
 * either move to another menu or load the Game scene directly. The base class calls the lifecycle
 * hooks in the order WillEnterMenu, DidEnterMenu, WillExitMenu, DidExitMenu. In debug builds a
 * testing menu is cloned in, and its buttons call the public methods near the end that edit saved
 * player data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Utils;
using UnityEngine.SceneManagement;

/// <summary>
/// Uses _gman, EnterDir, ExitDir and MenuHandlerScript without declaring them in this class. _gman
/// and SingletonBase&lt;GameManager&gt;.Instance are used side by side for the same game state.
/// </summary>
public class MainMenu : MenuScreenBase
{
	public GameObject missionsButton;
	public GameObject socialMediaDropDownButton;
	public GameObject singlePlayerButton;
	public GameObject kothButton;
	public GameObject coinButton;
	public GameObject buttonOptions;
	public GameObject slidingPanel;
	public GameObject logo;
	public RectTransform animatedFromBottom;
	/// <summary>
	/// Set in the inspector to a prefab. In debug builds Start swaps it for an instantiated clone,
	/// so later SetActive calls act on that clone. In other builds WillEnterMenu deactivates the
	/// assigned object itself.
	/// </summary>
	public GameObject testingMenu;
	public Button achievementButton;
	public Sprite achievementImageIOS;

	private LocalizationManager _lman;
	/// <summary>
	/// Countdown in seconds. DidEnterMenu sets it to 0.5 and Update drains it.
	/// </summary>
	private float delayedEvent;
	/// <summary>
	/// Bobble-head created by CreateBobbleHead during WillEnterMenu. WillExitMenu reparents it and
	/// DidExitMenu destroys it, so each menu entry gets a fresh one.
	/// </summary>
	private GameObject BH;
	/// <summary>
	/// Starts true and is cleared the first time the countdown in Update reaches zero.
	/// </summary>
	private bool delayedPop = true;

	protected override void Awake()
	{
		base.Awake();
	}
	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		_lman = LocalizationManager.Instance;

		if (Debug.isDebugBuild)
		{
			// Instantiate returns a new object. The field now points at that clone, which is
			// parented beside this screen rather than under it.
			testingMenu = (GameObject)Instantiate(testingMenu);
			testingMenu.transform.parent = this.transform.parent;
			testingMenu.SetActive(true);
		}
	}

	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
		// Only runs while the timer is positive. For example, 0.5 at 60 fps reaches zero after
		// about 30 frames. It is then clamped to exactly 0, so the inner branch runs once per
		// countdown.
		if (delayedEvent > 0f)
		{
			delayedEvent -= Time.deltaTime;
			if (delayedEvent <= 0f)
			{
				delayedEvent = 0f;

				if (delayedPop)
				{
					delayedPop = false;
				}
			}
		}
	}

	public override void WillExitMenu()
	{
		if (BH != null)
		{
			// Resets the speech bubble before the screen leaves.
			BH.GetComponent<SportsBobbleHeadManager>().ShowBubble(0);
			Transform parent = null;
			// Transform.Find returns null when no child has that name. BH would then be moved to
			// the scene root.
			parent = transform.Find("AnimatedFromRight");
			BH.transform.parent = parent;
		}
		base.WillExitMenu();
	}

	public override void WillEnterMenu()
	{
		base.WillEnterMenu();
		// If debug handle daily mission reset.
		if (Debug.isDebugBuild)
		{
			// Each time the menu opens in a debug build, the daily mission test date is reset to
			// the current server or device time.
			_gman.dailyMissionTestDate = _gman.GetServerOrDeviceTime();
			testingMenu.SetActive(true);
		}
		else
		{
			testingMenu.SetActive(false);
		}

		// Adapt layout depending on game phase.
		if (_gman.PlayerData.gamePhase == (int)GamePhase.Intro)
		{
			// The if/else chain checks the current phase in order. The first three branches all
			// hide play and coin buttons, show the logo and move the missions button to the
			// centre.
			missionsButton.transform.localPosition = new Vector3(0, -73, 0);
			coinButton.SetActive(false);
			logo.SetActive(true);
			singlePlayerButton.SetActive(false);
			kothButton.SetActive(false);
		}
		else if (_gman.PlayerData.gamePhase == (int)GamePhase.IntroItemLevelOne)
		{
			// Same layout as the Intro branch, but the missions button also pulses to draw
			// attention.
			missionsButton.transform.localPosition = new Vector3(0, -73, 0);
			coinButton.SetActive(false);
			logo.SetActive(true);
			singlePlayerButton.SetActive(false);
			missionsButton.GetComponent<PulseButton>().Pulse();
			kothButton.SetActive(false);
		}
		else if (_gman.PlayerData.gamePhase <= (int)GamePhase.MissionOneSkip)
		{
			// Covers every phase up to MissionOneSkip that the two branches above did not match.
			// These phases also get the pulsing missions button.
			missionsButton.transform.localPosition = new Vector3(0, -73, 0);
			coinButton.SetActive(false);
			logo.SetActive(true);
			singlePlayerButton.SetActive(false);
			kothButton.SetActive(false);
			missionsButton.GetComponent<PulseButton>().Pulse();
		}
		else
		{
			// Full layout, with every mode button and the coin button shown and the logo hidden.
			// The single-player button is moved left of centre.
			singlePlayerButton.transform.localPosition = new Vector3(-90f, -73, 0);
			singlePlayerButton.SetActive(true);
			missionsButton.SetActive(true);
			kothButton.SetActive(true);
			coinButton.SetActive(true);
			logo.SetActive(false);
		}

		// Uses the same threshold as the full-layout branch, so phases that still show the logo
		// never get a bobble-head. When one is created, CreateBobbleHead may hide the logo again.
		if (_gman.PlayerData.gamePhase > (int)GamePhase.MissionOneSkip)
			CreateBobbleHead();

		// Store that intro as been shown.
		if (_gman.PlayerData.gamePhase == (int)GamePhase.IntroItemLevelOne)
		{
			// Runs after the layout has been chosen from the old phase. The new phase only takes
			// effect on the next entry.
			_gman.PlayerData.gamePhase = (int)GamePhase.IntroItemLevelOneColorClosed;
		}
		// Make sure that ladder onboarding also is skipped when player already seen the ladder intro.
		if (_gman.PlayerData.gamePhase == 1)
		{
			// Phase 1 is moved straight to 2 when the ladder onboarding flag is already set. The
			// layout chosen above is unaffected.
			if (_gman.PlayerData.LadderOnboardingShown)
			{
				_gman.PlayerData.gamePhase = 2;
			}
		}

		// Only the y values change. The x positions set by the phase branches above are kept.
		if (_gman.IsTabletResolution())
		{
			// Adjust buttons 
			singlePlayerButton.transform.localPosition = new Vector3(singlePlayerButton.transform.localPosition.x, -90f, 0f);
			missionsButton.transform.localPosition = new Vector3(missionsButton.transform.localPosition.x, -90f, 0f);
			kothButton.transform.localPosition = new Vector3(kothButton.transform.localPosition.x, -86.6f, 0f);
		}

		// Update friend list
		SingletonBase<FacebookManager>.Instance.UpdateFriendList();

		// Check achievement
		SingletonBase<GameManager>.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.LeagueReached, SingletonBase<LeagueManager>.Instance.GetRank(SingletonBase<GameManager>.Instance.PlayerData.statistics.highestStarAmount));
		// True when the current league stars equal the starAmount of any red rival. The loop stops
		// at the first match. An empty redRivals array leaves it false.
		var foundRedColor = false;
		for (var i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.redRivals.Length; i++)
		{
			if (SingletonBase<GameManager>.Instance.PlayerData.currentLeagueStars == SingletonBase<GameManager>.Instance.PlayerData.redRivals[i].starAmount)
			{
				foundRedColor = true;
				break;
			}
		}
		// Net result: the challenge update gets true only when a red-rival star match exists and
		// the current challenge is not already a red-rival one. Every other case passes false.
		if (foundRedColor == true)
		{
			if (SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.isRedRivalChallenge == false)
			{
				SingletonBase<GameManager>.Instance.UpdateDailySportsChallenge(true);
			}
			else
			{
				SingletonBase<GameManager>.Instance.UpdateDailySportsChallenge(false);
			}
		}
		else
		{
			SingletonBase<GameManager>.Instance.UpdateDailySportsChallenge(false);
		}

		SingletonBase<GameManager>.Instance.kothChallengeManager.UpdateDaily(false);
	}

	public override void Hide()
	{
		base.Hide();
	}

	public override void DidExitMenu()
	{
		base.DidExitMenu();

		// The old value is kept so the save below runs only when authentication actually changed
		// the flag.
		bool askLogin = SingletonBase<GameManager>.Instance.PlayerData.askLogin;
		if (Social.localUser.authenticated == true)
		{
			SingletonBase<GameManager>.Instance.PlayerData.askLogin = true;
		}
		else
		{
			SingletonBase<GameManager>.Instance.PlayerData.askLogin = false;
		}

		if (askLogin != SingletonBase<GameManager>.Instance.PlayerData.askLogin)
		{
			SingletonBase<GameManager>.Instance.SaveGame();
		}


		// Destroying BH here means WillEnterMenu builds a new one on the next visit.
		Destroy(BH);
	}

	/// <summary>
	/// Called by name through Invoke in DidEnterMenu, so renaming this method breaks that string
	/// reference without a compile error.
	/// </summary>
	void DetermineDevicePower()
	{
		SingletonBase<QualitySettingsManager>.Instance.DetermineDevicePower();
	}

	public override void DidEnterMenu()
	{
		base.DidEnterMenu();

		// Determine device performance.
		Invoke("DetermineDevicePower", 2f);

		// The first button hides the popup. The second opens the store page and leaves the popup
		// up. The flag is cleared right after showing, so the popup appears once each time the
		// flag is set.
		if (_gman.daStoreInfo.updateAvailable == true)
		{
			Popup popup = MenuHandlerScript.GetPopup(Popups.UpdateAvailable);
			Popup.BtnDelegate updateLater = delegate()
			{
				popup.Hide();
			};
			Popup.BtnDelegate updateNow = delegate()
			{
				// Update now, nicely direct.
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.pribevik.driveaheadsports");
			};
			// Shows the current bundle version and the store version joined by an arrow.
			string vString = CurrentBundleVersion.version + " → " + _gman.daStoreInfo.currentStoreVersion;
			popup.Init(SingletonBase<LocalizationManager>.Instance.GetString("a_new_version_is_available_for_download"), vString, string.Empty, string.Empty, string.Empty, null, default(Vector2), updateLater, updateNow);
			MenuHandlerScript.ShowPopup(popup);
			_gman.daStoreInfo.updateAvailable = false;
		}

		AnalyticsController.Event("Enter Main Menu", new string[1] { "Menu" });

		// Starts the Update countdown.
		delayedEvent = .5f;


		// Check goals has been complete.
		_gman.UpdateDailySportsChallenge(false);
	}

	/// <summary>
	/// The back action on this screen asks whether to quit. It reuses the NoCoins popup layout with
	/// quit sprites on the second button, which calls Application.Quit; the first button only hides
	/// the popup.
	/// </summary>
	public override void TransitionToPreviousScreen()
	{
		Popup popup = MenuHandlerScript.GetPopup(Popups.NoCoins);
		Popup.BtnDelegate rateNo = delegate()
		{
			popup.Hide();
		};
		Popup.BtnDelegate rateNow = delegate()
		{
			Application.Quit();
		};
		popup.Init(_lman.GetString("prompt_exit"), _lman.GetString("exit_description"), string.Empty, string.Empty, string.Empty, null, default(Vector2), rateNo, rateNow);

		Sprite qr1 = SingletonBase<AssetManager>.Instance.GetSprite("button_quit_up");
		Sprite qr2 = SingletonBase<AssetManager>.Instance.GetSprite("button_quit_down");
		popup.SetButtonImage(popup.button2Obj, qr1, qr2);

		MenuHandlerScript.ShowPopup(popup);
	}

	/// <summary>
	/// Player one is human and player two is AI. The transition goes through MenuHandlerScript
	/// rather than this screen's own TransitionToNextScreen.
	/// </summary>
	public void OnClickSuperstarStadium()
	{
		_gman.matchSettings.p1AIOn = false;
		_gman.matchSettings.p2AIOn = true;
		MenuHandlerScript.TransitionToNextScreen(Menus.SuperstarStadium);
	}

	/// <summary>
	/// Both players human. The game mode is set here, before car selection.
	/// </summary>
	public void OnClickMultiplayer()
	{
		_gman.selectedGameMode = GameMode.Multiplayer;
		_gman.matchSettings.p1AIOn = false;
		_gman.matchSettings.p2AIOn = false;
		TransitionToNextScreen(Menus.CarSelection);
	}

	public void OnClickMissions()
	{
		TransitionToNextScreen(Menus.MissionSelection);
	}

	/// <summary>
	/// Shows the daily King of the Hill popup with the challenge description, the player's score
	/// and the target for the next star. The Start delegate fills in the match settings and loads
	/// the Game scene.
	/// </summary>
	public void OnClickKingOfTheHill()
	{
		DailyKothChallenge koth = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge();
		Popup popup = MenuHandlerScript.GetPopup(Popups.KingOfTheHill);

		Popup.BtnDelegate Skip = delegate ()
		{
			popup.Hide();
		};


		Popup.BtnDelegate Start = delegate ()
		{
			EnterDir = 2; ExitDir = 2;

			_gman.matchSettings.p1AIOn = false;
			_gman.matchSettings.p2AIOn = true;
			_gman.selectedGameMode = GameMode.FootballKoth;
			_gman.footballScore1 = 0;
			_gman.footballScore2 = 0;
			SingletonBase<GameManager>.Instance.currentMission = null;

			// These -1 helmet values are later replaced by 5, after the scene load request.
			_gman.matchSettings.p1Helmet = -1;
			_gman.matchSettings.p2Helmet = -1;

			_gman.matchSettings.timer = 30f;
			_gman.matchSettings.gameMode = GameMode.FootballKoth;
			_gman.matchLength = 1;

			SingletonBase<AnalyticsManager>.Instance.LogEventMenuExited(Menus.Main.ToString() + ":Game");
			SingletonBase<AnalyticsManager>.Instance.LogEventMenuEntered("Game" + ":" + Menus.Main.ToString());

			// LoadScene completes on a later frame, so the settings assigned after this call are
			// still in place when the Game scene starts.
			SceneManager.LoadScene("Game");
			SingletonBase<GameManager>.Instance.activeScene = Scenes.Main;

			_gman.matchSettings.p2Car = 0;
			_gman.matchSettings.p2Helmet = 5;
			_gman.matchSettings.p1Car = 0;
			_gman.matchSettings.p1Helmet = 5;
			var getLevels = koth.level;
			// Random.Range with int bounds excludes the upper bound, so any index from 0 to
			// Length-1 can be picked. An empty level array would make the indexing throw.
			_gman.matchSettings.level = getLevels[UnityEngine.Random.Range(0, getLevels.Length)];
			_gman.matchSettings.ballScale = 1.0f;
			_gman.matchSettings.p1Scale = 1.0f;
			_gman.matchSettings.p2Scale = 1.0f;

			// Setup KOTH difficulty parameters.
			_gman.kothChallengeManager.SetupKothParameters();
		};

		// Opens the leaderboard through the LeaderboardManager component on the GameManager
		// object.
		var leaderboardButton = popup.transform.Find("LeaderboardButton").GetComponent<Button>();
		leaderboardButton.onClick.AddListener(() =>
		{
			GameManager.Instance.GetComponent<LeaderboardManager>().ShowLeaderboard();
		});

		// getStars gives the number of stars already earned, and starValue becomes the threshold
		// for the next one. For example, 0 stars gives star1, 1 gives star2 and 2 gives star3.
		// Three or more leave -1, which is shown as "-".
		int customStarValue = koth.getStars(SingletonBase<GameManager>.Instance.PlayerData.currentKothScore);
		float starValue = -1f;
		if (customStarValue < 1)
			starValue = koth.star1;
		else if (customStarValue < 2)
			starValue = koth.star2;
		else if (customStarValue < 3)
			starValue = koth.star3;

		float playerScore = SingletonBase<GameManager>.Instance.PlayerData.currentKothScore;
		var currentKothScoreToText = starValue.ToString();
		float currentHighScore = SingletonBase<GameManager>.Instance.GetLeaderBoard.GetHighScore();
		var currentHighScoreText = currentHighScore.ToString();

		// TIMER
		if (koth.scoreIsTime == true)
		{
			playerScore = playerScore / 100;
			starValue = starValue / 100;
			currentKothScoreToText = starValue.ToString("n2") + " s";
			currentHighScore = currentHighScore / 100;
			currentHighScoreText = currentHighScore.ToString() + " s";
		}


		// The title is empty. A negative player score or star target is shown as "-", and the
		// third extra field is always "-".
		popup.Init(string.Empty,
		   SingletonBase<LocalizationManager>.Instance.GetFormattedString(koth.descriptionKey, koth.descriptionReplaceStrings),
			playerScore >= 0 ? SingletonBase<GameManager>.Instance.kothChallengeManager.CurrentKothScoreToText() : "-",
			starValue >= 0 ? currentKothScoreToText : "-",
			"-", null, default(Vector2), Skip, Start);
		MenuHandlerScript.ShowPopup(popup);
	}

	/// <summary>
	/// Waits, reloads leaderboard scores, then writes the high score into the popup's third extra
	/// text. While GetHighScore still returns -1 it shows "-" and schedules itself again in 2
	/// seconds, repeating for as long as the value stays -1.
	/// </summary>
	IEnumerator TryToGetHighScore(DailyKothChallenge koth, Popup popup, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		SingletonBase<GameManager>.Instance.GetLeaderBoard.LoadScoresFromLeaderboard();
		float currentHighScore = SingletonBase<GameManager>.Instance.GetLeaderBoard.GetHighScore();
		var currentHighScoreText = currentHighScore.ToString();
		if (koth.scoreIsTime == true)
		{
			currentHighScore = currentHighScore / 100;
			currentHighScoreText = currentHighScore.ToString() + " s";
		}

		popup.extraText3.GetComponent<Text>().text = (SingletonBase<GameManager>.Instance.GetLeaderBoard.GetHighScore() == -1) ? "-" : currentHighScoreText;
		if (SingletonBase<GameManager>.Instance.GetLeaderBoard.GetHighScore() == -1)
			StartCoroutine(TryToGetHighScore(koth, popup, 2f));

	}

	/// <summary>
	/// In phases up to Intro this skips car selection and loads a football match at once, with
	/// fixed cars and helmets and a level drawn from a fixed list. Later phases go to car selection
	/// with player two on AI.
	/// </summary>
	public void OnClick1P()
	{
		if (_gman.PlayerData.gamePhase <= (int)GamePhase.Intro)
		{
			// Keep the login preference in line with the authentication state.
			bool askLogin = SingletonBase<GameManager>.Instance.PlayerData.askLogin;
			if (Social.localUser.authenticated == true)
			{
				SingletonBase<GameManager>.Instance.PlayerData.askLogin = true;
			}
			else
			{
				SingletonBase<GameManager>.Instance.PlayerData.askLogin = false;
			}

			if (askLogin != SingletonBase<GameManager>.Instance.PlayerData.askLogin)
			{
				SingletonBase<GameManager>.Instance.SaveGame();
			}

			EnterDir = 2; ExitDir = 2;

			_gman.matchSettings.p1AIOn = false;
			_gman.matchSettings.p2AIOn = true;
			_gman.selectedGameMode = GameMode.Football;
			_gman.footballScore1 = 0;
			_gman.footballScore2 = 0;
			SingletonBase<GameManager>.Instance.currentMission = null;

			_gman.matchSettings.p1Helmet = -1;
			_gman.matchSettings.p2Helmet = -1;

			_gman.matchSettings.timer = 0;
			_gman.matchSettings.gameMode = GameMode.Football;

			SingletonBase<AnalyticsManager>.Instance.LogEventMenuExited(Menus.Main.ToString() + ":Game");
			SingletonBase<AnalyticsManager>.Instance.LogEventMenuEntered("Game" + ":" + Menus.Main.ToString());

			SceneManager.LoadScene("Game");
			SingletonBase<GameManager>.Instance.activeScene = Scenes.Main;

			_gman.matchSettings.p2Car = 5;
			_gman.matchSettings.p2Helmet = 5;
			_gman.matchSettings.p1Car = 5;
			_gman.matchSettings.p1Helmet = 5;
			// One of these five level ids is picked uniformly. Random.Range excludes the upper
			// bound.
			int[] levels = { 51, 116, 121, 128, 129 };
			_gman.matchSettings.level = levels[UnityEngine.Random.Range(0, levels.Length)];
			_gman.matchSettings.ballScale = 1.0f;
			_gman.matchSettings.p1Scale = 1.0f;
			_gman.matchSettings.p2Scale = 1.0f;

			// An id of 0 is logged as "random", and any other id uses the looked-up nameKey. With
			// the fixed value 5 above, both car lookups run.
			string p1Car = (_gman.matchSettings.p1Car == 0 ? "random" : _gman.GetCar(_gman.matchSettings.p1Car).nameKey);
			string p2Car = (_gman.matchSettings.p2Car == 0 ? "random" : _gman.GetCar(_gman.matchSettings.p2Car).nameKey);
			string level = (_gman.matchSettings.level == 0 ? "random" : _gman.GetLevel(_gman.matchSettings.level).nameKey);

			AnalyticsController.Event("Car Selection P1", new string[] { "Game", "Start" }, new Dictionary<string, string>() { { "Car", p1Car } });
			AnalyticsController.Event("Level Selection", new string[] { "Game", "Start" }, new Dictionary<string, string>() { { "Level", level } });


		}
		else
		{
			_gman.matchSettings.p1AIOn = false;
			_gman.matchSettings.p2AIOn = true;
			TransitionToNextScreen(Menus.CarSelection);
		}
	}

	/// <summary>
	/// Both players human. After the transition starts, the 2P guide is marked as seen.
	/// </summary>
	public void OnClick2P()
	{
		_gman.matchSettings.p1AIOn = false;
		_gman.matchSettings.p2AIOn = false;

		MenuHandlerScript.TransitionToNextScreen(Menus.ModeSelection2P);

		_gman.PlayerData.seenGuideItems.Add("Wifi2PGuide");
	}

	/// <summary>
	/// "__Internal" makes this resolve against native code linked into the player binary, not a
	/// separate library.
	/// </summary>
	[DllImport("__Internal")]
	public static extern bool CanOpenFbURL();

	public void OnClickOnline()
	{
	}
	public void OnClickEveryplay()
	{
		Debug.Log("Everyplay selected");
		Everyplay.Show();
	}
	public void OnClickFacebook()
	{
		Debug.Log("Facebook selected");
		// If the Android Facebook app is installed, the page opens through its deep link.
		// Otherwise the web page opens in the browser.
		if(Utils.AndroidSpecific.IsAndroidPackageInstalled("com.facebook.katana"))
		{
			Application.OpenURL("fb://facewebmodal/f?href=https://www.facebook.com/DriveAheadSports/");
		}
		else
			Application.OpenURL("https://www.facebook.com/page/100000000000000/");
	}
	public void OnClickMoreGames()
	{
		if (Debug.isDebugBuild)
			return;
		
		Debug.Log("More Games selected");
		Application.OpenURL("market://search?q=pub:" + WWW.EscapeURL("Pribevik Ltd."));
	}
	/// <summary>
	/// Initializes achievements on first use. An authenticated user sees the achievements UI at
	/// once; otherwise authentication runs first. On success askLogin is saved as true and the UI
	/// opens. On failure askLogin is set false without saving and an info popup appears.
	/// </summary>
	public void OnClickAchievements()
	{
		if (!SingletonBase<GameManager>.Instance.achievementsInit)
		{
			SingletonBase<GameManager>.Instance.AchievementManager.Initialize();
		}
		if (Social.localUser.authenticated == true)
		{
		
				Social.ShowAchievementsUI();
		}
		else
		{
			Social.localUser.Authenticate((bool success) =>
			{
				if (success == true)
				{
					SingletonBase<GameManager>.Instance.PlayerData.askLogin = true;
					SingletonBase<GameManager>.Instance.SaveGame();
					Social.ShowAchievementsUI();

				}
				else
				{
					SingletonBase<GameManager>.Instance.PlayerData.askLogin = false;
					Popup popup = MenuHandlerScript.GetPopup(Popups.Info);
					Popup.BtnDelegate dOk = delegate()
					{

						popup.Hide();
					};
					string caption = SingletonBase<LocalizationManager>.Instance.GetString("sorry");
					string message = SingletonBase<LocalizationManager>.Instance.GetString("cannot_log_in");

                    popup.Init(caption, message, string.Empty, string.Empty, string.Empty, null, default(Vector2), dOk);

					MenuHandlerScript.ShowPopup(popup);
				}
			});
		}
	}
	/// <summary>
	/// Debug-only. Adds every car and level whose unlockedBy is not None to the open id
	/// collections, sets the first-win flags and saves.
	/// </summary>
	public void OpenAllCarsLevelsHelmets()
	{
		if (!Debug.isDebugBuild)
			return;

		foreach (CarBehavior car in StaticDataObjects.Cars)
		{
			if (car.unlockedBy != UnlockedBy.None)
			{
				SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Add(car.id);
			}


		}
		foreach (Arena level in StaticDataObjects.Levels)
		{
			if (level.unlockedBy != UnlockedBy.None)
			{
				SingletonBase<GameManager>.Instance.PlayerData.openLevelIds.Add(level.id);
			}
		}
		
		_gman.PlayerData.firstUpgradePointWon = true;
		_gman.PlayerData.firstCarWon = true;
		_gman.PlayerData.firstLevelWon = true;
		_gman.SaveGame();

	}
	/// <summary>
	/// Sets 300 points for each index from 0 to the number of cars minus one, then saves. This one
	/// has no debug-build guard.
	/// </summary>
	public void AddMaxUpgradePoints()
	{

		for(int i = 0; i < StaticDataObjects.Cars.Length; i++)
		{
			_gman.PlayerData.characterUpgradePoints[i] = 300; 
		}
		
		_gman.SaveGame();
	}
	/// <summary>
	/// Debug-only reset to a starting profile: only the listed car and level ids stay open. Upgrade
	/// levels go to 0, points to 100 and the first-win flags are cleared. The profile is saved,
	/// then the Menu scene reloads so the screens rebuild from it.
	/// </summary>
	public void OpenBasicCarsLevelsHelmets()
	{
		if (!Debug.isDebugBuild)
			return;

		SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Clear();
		SingletonBase<GameManager>.Instance.PlayerData.openLevelIds.Clear();

		// UnionWith right after Clear leaves exactly the listed ids.
		SingletonBase<GameManager>.Instance.PlayerData.openCarIds.UnionWith(new int[]{5});
		SingletonBase<GameManager>.Instance.PlayerData.openLevelIds.UnionWith(new int[]{51, 95, 113, 116, 121});

		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.handlingLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.handlingLevels[i] = 0;
		}
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.massLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.massLevels[i] = 0;
		}
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels[i] = 0;
		}
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.characterUpgradePoints.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.characterUpgradePoints[i] = 100;
		}
		
		SingletonBase<GameManager>.Instance.PlayerData.firstUpgradePointWon = false;
		SingletonBase<GameManager>.Instance.PlayerData.firstCarWon = false;
		SingletonBase<GameManager>.Instance.PlayerData.firstLevelWon = false;
		SingletonBase<GameManager>.Instance.SaveGame();

		ReloadScene();
	}

	/// <summary>
	/// Zeroes every character's upgrade points and saves.
	/// </summary>
	public void RemoveAllNonUsedUpgradePoints()
	{
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.characterUpgradePoints.Count; i++)
		{
			_gman.PlayerData.characterUpgradePoints[i] = 0;
		}

		SingletonBase<GameManager>.Instance.SaveGame();
	}

	/// <summary>
	/// Debug-only. Adds 1001 coins, saves and plays the counter animation. The animation needs a
	/// CoinCounterAnimation in the scene, since FindObjectOfType returns null when none exists.
	/// </summary>
	public void AddCoins()
	{
		if (!Debug.isDebugBuild)
			return;

		SingletonBase<GameManager>.Instance.PlayerData.coins += 1001;
		SingletonBase<GameManager>.Instance.SaveGame();
		CoinCounterAnimation coinC = FindObjectOfType<CoinCounterAnimation>();
		coinC.PlayCoins(1001, true);
	}

	/// <summary>
	/// Debug-only. Sets the coin balance to zero and saves.
	/// </summary>
	public void DecreaseCoins()
	{
		if (!Debug.isDebugBuild)
			return;
		SingletonBase<GameManager>.Instance.PlayerData.coins = 0;
		SingletonBase<GameManager>.Instance.SaveGame();
	}

	/// <summary>
	/// Advances the phase by one. When the phase reaches 1 a Menu scene reload is requested, but
	/// the save below still runs first because LoadScene completes on a later frame.
	/// </summary>
	public void IncreaseOnBoarding()
	{
		SingletonBase<GameManager>.Instance.PlayerData.gamePhase++;
		Debug.Log("OnBoardingPhase: " + SingletonBase<GameManager>.Instance.PlayerData.gamePhase);

		if (SingletonBase<GameManager>.Instance.PlayerData.gamePhase == 1)
		{
			ReloadScene();
		}

		SingletonBase<GameManager>.Instance.SaveGame();
	}

	/// <summary>
	/// Sets the phase back to 0, clears the ladder onboarding flag and saves. No scene reload
	/// happens here.
	/// </summary>
	public void ResetOnBoarding()
	{
		SingletonBase<GameManager>.Instance.PlayerData.gamePhase = 0;
		Debug.Log("OnBoardingPhase: " + SingletonBase<GameManager>.Instance.PlayerData.gamePhase);
		SingletonBase<GameManager>.Instance.PlayerData.LadderOnboardingShown = false;
		SingletonBase<GameManager>.Instance.SaveGame();
	}

	/// <summary>
	/// Reloads the Menu scene. The log runs in the same frame, before the load completes.
	/// </summary>
	public void ReloadScene()
	{
		SceneManager.LoadScene("Menu");
		Debug.Log("OnBoardingPhase: " + SingletonBase<GameManager>.Instance.PlayerData.gamePhase);
	}

	public void HideDebugMenu()
	{
		if (!Debug.isDebugBuild)
			return;
		testingMenu.SetActive(false);
	}

	/// <summary>
	/// Debug-only. Switches to the language GetNextLanguage returns, then reloads the Menu scene.
	/// </summary>
	public void ChangeLanguage()
	{
		if (!Debug.isDebugBuild)
			return;

		LocalizationManager.Instance.LoadLanguage(LocalizationManager.Instance.GetNextLanguage().ToString());
		SceneManager.LoadScene("Menu");
	}



	public void CreateNextDailyMission()
	{
		if (!Debug.isDebugBuild)
			return;

	}

	/// <summary>
	/// Changes GameManager.overrideMatchLength without saving player data.
	/// </summary>
	public void IncreaseOverride()
	{
		SingletonBase<GameManager>.Instance.overrideMatchLength++;
	}

	/// <summary>
	/// Sets GameManager.overrideMatchLength back to 0 without saving player data.
	/// </summary>
	public void ResetOverride()
	{
		SingletonBase<GameManager>.Instance.overrideMatchLength = 0;
	}

	/// <summary>
	/// GameManager builds the object and its Setup reports whether it can be shown. On success it
	/// is parented here as the first sibling and reset to local zero position and unit scale. Its
	/// Animator State is set to 1 and the logo is hidden. On failure it stays inactive and the logo
	/// is shown.
	/// </summary>
	public void CreateBobbleHead()
	{
		BH = SingletonBase<GameManager>.Instance.CreateBobbleHead();

		if (BH.GetComponent<SportsBobbleHeadManager>().Setup())
		{
			BH.SetActive(true);
			// Assigning transform.parent keeps the world transform, which is why localPosition and
			// localScale are reset after reparenting.
			BH.transform.parent = transform;
			BH.transform.SetSiblingIndex(0);
			BH.GetComponent<SportsBobbleHeadManager>().ShowBubble(0);
			BH.transform.localPosition = Vector3.zero;
			BH.GetComponent<Animator>().SetInteger("State", 1);
			BH.transform.localScale = Vector3.one;
			logo.SetActive(false);

			BH.GetComponent<SportsBobbleHeadManager>().SetupLayout();
		}
		else
		{
			BH.SetActive(false);
			logo.SetActive(true);
		}
	}

	public void OnClickUpgrade()
	{
	}

		public void IAPOnClick()
		{

		}

		/// <summary>
		/// Opens the page the same way as OnClickFacebook, then grants the like reward. The
		/// reclaimed flag is set before coins are added, so every later click returns before the
		/// reward code.
		/// </summary>
		public void FacebookLikeClicked()
		{
			const string FBUrl = "fb://facewebmodal/f?href=https://www.facebook.com/DriveAheadSports/";

			if (Utils.AndroidSpecific.IsAndroidPackageInstalled("com.facebook.katana"))
			{
				Application.OpenURL(FBUrl);
			}
			else
				Application.OpenURL("https://www.facebook.com/100000000000000/");

			GameManager gman = SingletonBase<GameManager>.Instance;
			if (gman.PlayerData.fbLikeRewardReclaimed)
				return;
			gman.PlayerData.fbLikeRewardReclaimed = true;
			gman.PlayerData.coins += GlobalConstants.FBLikeRewardAmount;
			SingletonBase<GameManager>.Instance.GotIncomeFromSource(GlobalConstants.FBLikeRewardAmount, "FB like reward");
			gman.SaveGame();
			SingletonBase<GameManager>.Instance.AddCoins(GlobalConstants.FBLikeRewardAmount);

			AnalyticsController.Event("Like On Facebook Clicked", new string[1] { "Social" });

			Dictionary<string, string> logEvent = new Dictionary<string, string>();
			logEvent.Add("af_currency", "USD");
			logEvent.Add("af_revenue", "0.01");
			logEvent.Add("af_quantity", "1");
			logEvent.Add("af_content_type", "facebook_like");

			Debug.Log("Facebook like complete.");
		}

	/// <summary>
	/// Moves the FlyingCoins child to world x 0, y 5, keeping the z of the single-player button. It
	/// then registers the coin button as GameManager's active coin meter with no delay.
	/// </summary>
	private void SetupCoins()
	{
		Vector3 target = singlePlayerButton.transform.position;
		target.x = 0;
		target.y = 5f;

		Transform coins = coinButton.transform.Find("FlyingCoins");
		coins.position = target;

		Transform meter = coinButton.transform.Find("CoinMeter");
		coins.GetComponent<ParticleAttraction>().RestoreDefaultPosition();

		SingletonBase<GameManager>.Instance.activeCoinMeter = coinButton;

		SingletonBase<GameManager>.Instance.delayCoins = 0;
	}

	/// <summary>
	/// Raises AIDifficulty by one without saving.
	/// </summary>
	public void IncreaseAI()
	{
		SingletonBase<GameManager>.Instance.PlayerData.AIDifficulty++;
	}

	/// <summary>
	/// Sets AIDifficulty to 0 without saving.
	/// </summary>
	public void ResetAI()
	{
		SingletonBase<GameManager>.Instance.PlayerData.AIDifficulty = 0;
	}

	/// <summary>
	/// Zeroes the completed count and clears both challenge histories, then asks GameManager for a
	/// new daily challenge with true.
	/// </summary>
	public void ResetMissions()
	{
		SingletonBase<GameManager>.Instance.PlayerData.statistics.dailySportsChallengesCompleted = 0;
		SingletonBase<GameManager>.Instance.PlayerData.previousDailyChallengesWithId.Clear();
		SingletonBase<GameManager>.Instance.PlayerData.previousDailyChallenges.Clear();
		SingletonBase<GameManager>.Instance.UpdateDailySportsChallenge(true);
	}

	/// <summary>
	/// Counts one more completed challenge, then requests a new daily challenge with true.
	/// </summary>
	public void GetNextMission()
	{
		SingletonBase<GameManager>.Instance.PlayerData.statistics.dailySportsChallengesCompleted++;
		SingletonBase<GameManager>.Instance.UpdateDailySportsChallenge(true);
	}

	/// <summary>
	/// Same as the overload above, but passes the id to UpdateDailySportsChallenge.
	/// </summary>
	public void GetNextMission(int id)
	{
		SingletonBase<GameManager>.Instance.PlayerData.statistics.dailySportsChallengesCompleted++;
		SingletonBase<GameManager>.Instance.UpdateDailySportsChallenge(true, id);
	}

	/// <summary>
	/// Stores the current server or device time as the ad-skip reset time and logs it.
	/// </summary>
	public void ResetAdSkip()
	{
		SingletonBase<GameManager>.Instance.PlayerData.resetAdSkip = SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
		UnityEngine.Debug.Log(SingletonBase<GameManager>.Instance.PlayerData.resetAdSkip);
	}

	/// <summary>
	/// Sets each level to the car's own max plus 20. The same index i is used for the level lists
	/// and StaticDataObjects.Cars, so no list may be longer than Cars. Nothing is saved.
	/// </summary>
	public void UpgradeAllCharactersToMax()
	{
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.handlingLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.handlingLevels[i] = StaticDataObjects.Cars[i].maxHandlingLevel + 20;
		}
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.massLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.massLevels[i] = StaticDataObjects.Cars[i].maxDensityLevel + 20;
		}
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels[i] = StaticDataObjects.Cars[i].maxVelocityLevel + 20;
		}
	}

	/// <summary>
	/// Adds 10 to every handling, mass and acceleration level with no upper limit. Nothing is
	/// saved.
	/// </summary>
	public void AddTenUpgradePointsToAll()
	{
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.handlingLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.handlingLevels[i] += 10;
		}
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.massLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.massLevels[i] += 10;
		}
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels[i] += 10;
		}
	}

	/// <summary>
	/// Subtracts 10 with no lower limit, so levels can go below zero. Nothing is saved.
	/// </summary>
	public void DecreaseTenUpgradePointsToAll()
	{
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.handlingLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.handlingLevels[i] -= 10;
		}
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.massLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.massLevels[i] -= 10;
		}
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels[i] -= 10;
		}
	}

	/// <summary>
	/// Zeroes all three level lists without saving.
	/// </summary>
	public void ResetAllCharactersToMin()
	{
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.handlingLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.handlingLevels[i] = 0;
		}
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.massLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.massLevels[i] = 0;
		}
		for (int i = 0; i < SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels.Count; i++)
		{
			SingletonBase<GameManager>.Instance.PlayerData.accelerationLevels[i] = 0;
		}
	}

	/// <summary>
	/// Flips AllContainer based on activeInHierarchy. While testingMenu itself is inactive that
	/// value is false, so the call always activates the container.
	/// </summary>
	public void ToggleDebugMenu()
	{
		testingMenu.GetComponent<TestingMenuButtons>().AllContainer.SetActive(!testingMenu.GetComponent<TestingMenuButtons>().AllContainer.activeInHierarchy);
	}

	/// <summary>
	/// Resets Everyplay's failsafe state.
	/// </summary>
	public void ResetEveryplayFailSafeState()
	{
		Everyplay.ResetFailsafeState();
	}
}
