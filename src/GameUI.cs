/*
 * Runs the in-match HUD: on-screen movement and jump buttons, pause and game-over panels, tutorial
 * and special-offer splashes, and the goal countdown. Awake sets four static axis names, and
 * OnEnable then builds CrossPlatformInputManager virtual axes from them; the button handlers below
 * write into those axes. Start picks the 1P or 2P control panel from whether player 2 is AI.
 * Update waits until the scene's map script exists, runs one mode-specific late initialisation,
 * and after that runs a per-frame update for the mode. Pause, retry and splash methods branch on
 * matchSettings.gameMode and share _activeControlPanel, _currentPanel and GameManager's
 * matchLength and normalMatchCounter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.SceneManagement;
using UnityEngine.Apple.ReplayKit;
using System.Collections.Generic;

public class GameUI : MonoBehaviour {

	/// <summary>
	/// Static, so every GameUI instance shares these names. Awake assigns them and OnEnable reads
	/// them to construct the axes.
	/// </summary>
	public static string P1HorizontalVirtualAxisName;
	public static string P2HorizontalVirtualAxisName;
	public static string P1VerticalVirtualAxisName;
	public static string P2VerticalVirtualAxisName;
    //Panels
    public	GameObject panel1PControls;
	public	GameObject panel2PControls;
    public GameObject panelTvOS;
    public GameObject panelMissionModeUI;
    public GameObject panelFootballModeUI;
    public GameObject panelDailyChallengeUI;

    public GameObject panelPauseMenu;
	public GameObject panelGameOverMenu;
    public GameObject panelSliders;
    public GameObject tutorialSplash;
    public GameObject specialOfferSplash;
    public GameObject resumeButton;
    public GameObject dailySportsChallengePopUp;
    public GameObject retryButton;
    public GameObject backButton;
    public GameObject backButtonMissionComplete;
    public GameObject watchReplyButton;
    public GameObject coinTarget;
    public GameObject CoinCounter;
    /// <summary>
    /// Shown by LateInitializeFootball only when player 2 is AI, and always shown by
    /// LateInitializeFootballMission. Hidden when the special offer is shown.
    /// </summary>
    public GameObject[] onBoardingTutorialObjects;

    public GameObject P1SingleJump;
    public GameObject P1Jump;
    public GameObject P2Jump;
    public GameObject GoalMenu;
    public GameObject skipMissionButton;
    public GameObject MissionPopUp;
    public GameObject FPSCounter;

	/// <summary>
	/// Set in Start by looking up the scene manager object by name. Update does nothing until its
	/// mapScript is non-null.
	/// </summary>
	private BaseScene _sceneScript;
	/// <summary>
	/// The gameplay control panel chosen in Start: the 1P panel when player 2 is AI, otherwise the
	/// 2P panel.
	/// </summary>
	private GameObject _activeControlPanel;
    /// <summary>
    /// The panel that GameStateChangedFootball shows on RoundStarted and hides on RoundEnded or
    /// GameEnded. It is the control panel during play and the pause menu while paused, so a round
    /// starting while paused re-shows the pause menu, not the controls.
    /// </summary>
    private GameObject _currentPanel;
    private CrossPlatformInputManager.VirtualAxis _p1HorizontalVirtualAxis;
    private CrossPlatformInputManager.VirtualAxis _p2HorizontalVirtualAxis;
    private CrossPlatformInputManager.VirtualAxis _p1VerticalVirtualAxis;
    private CrossPlatformInputManager.VirtualAxis _p2VerticalVirtualAxis;
	/// <summary>
	/// Held-button flags for the horizontal axes. When one direction is released while the opposite
	/// is still held, the axis falls back to the held direction instead of going to 0.
	/// </summary>
	private bool _btnP1LeftDown;
	private bool _btnP1RightDown;
	private bool _btnP2LeftDown;
	private bool _btnP2RightDown;
    /// <summary>
    /// Read by OnAndroidBackButtonClick, so the back key pauses only when the pause menu is not
    /// already up.
    /// </summary>
    private bool _pauseMenuVisible;

    /// <summary>
    /// When true, the Android back key is ignored once any open game-over popup has been dealt
    /// with.
    /// </summary>
    public bool blockBackButton = false;

    public SportsHudScript _hudUiScript;

    public GameObject AlternativeP1Left;
    public GameObject AlternativeP1Right;
    public GameObject AlternativeP1Jump;
    public GameObject KothStars;

    private DroneCowBall droneScript = null;
    private DroneSpecialOffer specialDroneScript = null;
    /// <summary>
    /// Set on the first Update after the map is ready, so the mode's LateInitialize method runs
    /// exactly once.
    /// </summary>
    private bool init = false;
    /// <summary>
    /// Becomes true once _sceneScript.mapScript exists. Until then Update returns early, because
    /// SetHelpText reads mapScript.theme.
    /// </summary>
    private bool started = false;
    private bool tutorialShown = false;
    /// <summary>
    /// Last jump states seen from GameManager. Button interactability is touched only when
    /// GameManager's flag differs from these.
    /// </summary>
    private bool _Player1Jumped = false;
    private bool _Player2Jumped = false;
    /// <summary>
    /// Goal-menu countdown value. It is reset to 4.15 every frame the goal menu is hidden.
    /// </summary>
    private float counterValue;
    private GameManager _gman;
    /// <summary>
    /// Each axis registered here is removed in OnDisable, and each event subscription is undone
    /// there, so re-enabling the object does not register duplicates.
    /// </summary>
    private void OnEnable()
    {
        _p1HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(P1HorizontalVirtualAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(_p1HorizontalVirtualAxis);
        _p2HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(P2HorizontalVirtualAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(_p2HorizontalVirtualAxis);
        _p1VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(P1VerticalVirtualAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(_p1VerticalVirtualAxis);
        _p2VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(P2VerticalVirtualAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(_p2VerticalVirtualAxis);
        BaseScene.GameStateChanged += GameStateChanged;
        InputManager.KeyDown += OnKeyDown;
		
        // Cleared on every enable, so an ad watched before this HUD came up does not carry over.
        SingletonBase<GameManager>.Instance.adWatched = false;

        // The FPS counter appears only in debug builds and only when GameManager's flag is on;
        // otherwise it is forced off.
        if (Debug.isDebugBuild && SingletonBase<GameManager>.Instance.FPSCounterOn)
        {
            FPSCounter.SetActive(true);
        }
        else
        {
            FPSCounter.SetActive(false);
        }
	}

    /// <summary>
    /// The activeCoinMeter reference set in Start is cleared here, but only while the GameManager
    /// instance is non-null.
    /// </summary>
    private void OnDisable() {
        if(SingletonBase<GameManager>.Instance != null) {
            SingletonBase<GameManager>.Instance.activeCoinMeter = null;
        }
        BaseScene.GameStateChanged -= GameStateChanged;
        InputManager.KeyDown -= OnKeyDown;
		_p1HorizontalVirtualAxis.Remove();
		_p2HorizontalVirtualAxis.Remove();
		_p1VerticalVirtualAxis.Remove();
		_p2VerticalVirtualAxis.Remove();
	}
	
	/// <summary>
	/// Unity calls Awake before OnEnable on the same component, so the axis names below are set
	/// before OnEnable builds axes from them. All panels start hidden until Start and the late
	/// initialisation choose which to show.
	/// </summary>
	void Awake () {
        HideAllPanels();
        // Stays true until OnTutorialButtonClick starts the game and clears it.
        SingletonBase<GameManager>.Instance.EveryplayManager.TutorialOn = true;
        P1HorizontalVirtualAxisName = "HorizontalP1";
        P2HorizontalVirtualAxisName = "HorizontalP2";
        P1VerticalVirtualAxisName = "VerticalP1";
        P2VerticalVirtualAxisName = "VerticalP2";
	}

    /// <summary>
    /// Football, FootballMission and FootballKoth all enable the same football mode panel. Classic
    /// leaves it hidden.
    /// </summary>
    private void StartFootball() {
        panelFootballModeUI.SetActive (true);
    }

    private void StartFootballMission() {
        panelFootballModeUI.SetActive (true);
    }

    private void StartFootballKoth() {
        panelFootballModeUI.SetActive (true);
    }
	// Use this for initialization
	void Start () {
        if(_gman == null) {
            _gman = SingletonBase<GameManager>.Instance;
        }
        
        // Moves the 1P panel's children named Left, P1Jump and Right onto the alternative anchors.
        // Those child names must exist, because Transform.Find returns null otherwise.
        if(_gman.PlayerData.useAlternativeControlsFor1P == true) {
            panel1PControls.transform.Find("Left").position = AlternativeP1Left.transform.position;
            panel1PControls.transform.Find("P1Jump").position = AlternativeP1Jump.transform.position;
            panel1PControls.transform.Find("Right").position = AlternativeP1Right.transform.position;    
        }
        
        _gman.SetCorrectCanvasSize(GetComponent<CanvasScaler>());

        // The scene must contain an object named Loader.SCENE_MANAGER_NAME that carries a
        // BaseScene.
        _sceneScript = GameObject.Find (Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
        // Registers this HUD's coin counter with GameManager. OnDisable clears the reference
        // again.
        SingletonBase<GameManager>.Instance.activeCoinMeter = CoinCounter;
        skipMissionButton.SetActive(false);

        switch (_gman.matchSettings.gameMode) {
            case Utils.GameMode.Classic:
                break;
            case Utils.GameMode.Football:
                StartFootball();
                break;
            case Utils.GameMode.FootballMission:
                StartFootballMission();
                break;
            case Utils.GameMode.FootballKoth:
                StartFootballKoth();
                break;
            default:
                break;
        }

        
        // This only selects the panel. LateInitializeFootball or LateInitializeFootballMission
        // activates it later.
        if (_gman.matchSettings.p2AIOn) {
            _activeControlPanel = panel1PControls;
            _currentPanel = panel1PControls;
        }
        else {
            _activeControlPanel = panel2PControls;
            _currentPanel = panel2PControls;
        }

        Resources.UnloadUnusedAssets ();
	}

    /// <summary>
    /// Uses an `as` cast, so the scene script must be a FootballScene or the call gets a null
    /// reference. The doubles created here are destroyed again by HideSpecialRound when the offer
    /// is declined.
    /// </summary>
    private void StartSpecialRound() {
        (_sceneScript as FootballScene).CreateCarDoubles();
    }

    private void HideSpecialRound() {
        (_sceneScript as FootballScene).DestroyCarDoubles();
    }

	private void LateInitializeClassic() {}

    /// <summary>
    /// Activates the controls, then chooses between the tutorial splash and the special-offer
    /// splash. The tutorial is shown on a first match, before gamePhase 1, when no ad is ready, or
    /// while normalMatchCounter is below 2; otherwise the special offer is shown. Example: a first
    /// match sets the counter to -3 and the increment leaves -2. Four more tutorial starts, from
    /// launches or from retries, raise it to 2, and the following start shows the offer if an ad is
    /// ready.
    /// </summary>
    private void LateInitializeFootball()
    {
        _activeControlPanel.SetActive(true);
        _currentPanel = _activeControlPanel;
        
        if (SingletonBase<GameManager>.Instance.matchSettings.p2AIOn == true)
        {
            // Onboarding hints appear only in a match against AI.
            for(int i = 0; i < onBoardingTutorialObjects.Length; i++) {
                onBoardingTutorialObjects[i].SetActive(true);
            }
        }
        else
        {
            for(int i = 0; i < onBoardingTutorialObjects.Length; i++) {
                onBoardingTutorialObjects[i].SetActive(false);
            }
        }
        
        if (SingletonBase<GameManager>.Instance.PlayerData.FirstMatch ||
            SingletonBase<GameManager>.Instance.PlayerData.gamePhase <= 0 ||
            !SingletonBase<AdsHelper>.Instance.IsAdReady() ||
            SingletonBase<GameManager>.Instance.normalMatchCounter < 2)
        {
            if (SingletonBase<GameManager>.Instance.PlayerData.FirstMatch) {
                SingletonBase<GameManager>.Instance.normalMatchCounter = -3;
            }
            SingletonBase<GameManager>.Instance.PlayerData.FirstMatch = false;
            // Every match that takes the tutorial path clears the 2v2 counter.
            SingletonBase<GameManager>.Instance.PlayerData.twovstwocounter = 0;  // Reset 2v2 counter on new match start

            tutorialShown = true;
            ShowTutorialSplash();
            SingletonBase<GameManager>.Instance.normalMatchCounter++;
        }
        else if (SingletonBase<GameManager>.Instance.normalMatchCounter >= 2)
        {
            tutorialShown = true;
            
            StartSpecialRound();
            // The offer splash hides the controls and the tutorial splash. The match starts only
            // after the player accepts or declines through StartTwoVsTwo.
            ShowSpecialOfferSplash();
            for(int i = 0; i < onBoardingTutorialObjects.Length; i++) {
                onBoardingTutorialObjects[i].SetActive(false);
            }
        }
        else
        {
            StartSpecialRound();
            OnClickPause();
            
            for(int i = 0; i < onBoardingTutorialObjects.Length; i++) {
                onBoardingTutorialObjects[i].SetActive(false);
            }
        }
        
    }

    /// <summary>
    /// Used for both FootballMission and FootballKoth. It always shows the onboarding objects and
    /// the tutorial splash, and there is no special-offer path here.
    /// </summary>
    private void LateInitializeFootballMission() {
        _activeControlPanel.SetActive (true);
        _currentPanel = _activeControlPanel;
        for(int i = 0; i < onBoardingTutorialObjects.Length; i++) {
            onBoardingTutorialObjects[i].SetActive(true);
        }
        tutorialShown = true;
        ShowTutorialSplash();
    }

    private void ClassicUpdate() {}

    /// <summary>
    /// The Pause button toggles pause only while neither the game-over panel nor the tutorial
    /// splash is showing. The jump buttons are disabled while GameManager reports that player as
    /// jumped and re-enabled when the flag clears. Player 1's button is P1SingleJump on the 1P
    /// panel when player 2 is AI, and P1Jump on the 2P panel otherwise.
    /// </summary>
    private void FootballUpdate() {
        if (Input.GetButtonDown("Pause") &&
            panelGameOverMenu.activeInHierarchy == false &&
            tutorialSplash.activeInHierarchy == false)
        {
            if(panelPauseMenu.activeInHierarchy) {
                OnClickUnpause();
            } else {
                OnClickPause();
            }
        }

        if(SingletonBase<GameManager>.Instance.Player1Jumped != _Player1Jumped) {
            _Player1Jumped = SingletonBase<GameManager>.Instance.Player1Jumped;

            if(SingletonBase<GameManager>.Instance.Player1Jumped) {
                if(SingletonBase<GameManager>.Instance.matchSettings.p2AIOn == true) {
                    P1SingleJump.GetComponent<Button>().interactable = false;
                } else {
                    P1Jump.GetComponent<Button>().interactable = false;
                }
            } else {
                if(SingletonBase<GameManager>.Instance.matchSettings.p2AIOn == true) {
                    P1SingleJump.GetComponent<Button>().interactable = true;
                } else {
                    P1Jump.GetComponent<Button>().interactable = true;
                }
            }
        }
        
        if(SingletonBase<GameManager>.Instance.Player2Jumped != _Player2Jumped) {
            _Player2Jumped = SingletonBase<GameManager>.Instance.Player2Jumped;

            if(SingletonBase<GameManager>.Instance.Player2Jumped) {
                P2Jump.GetComponent<Button>().interactable = false;
            } else {
                P2Jump.GetComponent<Button>().interactable = true;
            }
        }
    }

    /// <summary>
    /// Same as FootballUpdate, but it also shows the daily-challenge reward popup. The GameManager
    /// flag is cleared first, so the popup is triggered once per request.
    /// </summary>
    private void FootballMissionUpdate() {
        if(SingletonBase<GameManager>.Instance.ShowDailyChallengeRewardPopUp) {
            SingletonBase<GameManager>.Instance.ShowDailyChallengeRewardPopUp = false;
            dailySportsChallengePopUp.GetComponent<DailyChallengePopUpScript>().beginAndHidePopUp();
            dailySportsChallengePopUp.GetComponent<DailyChallengePopUpScript>().ShowCompleted();
        }

        if (Input.GetButtonDown("Pause") &&
            panelGameOverMenu.activeInHierarchy == false &&
            tutorialSplash.activeInHierarchy == false)
        {
            if(panelPauseMenu.activeInHierarchy) {
                OnClickUnpause();
            } else {
                OnClickPause();
            }
        }

        if(SingletonBase<GameManager>.Instance.Player1Jumped != _Player1Jumped) {
            _Player1Jumped = SingletonBase<GameManager>.Instance.Player1Jumped;

            if(SingletonBase<GameManager>.Instance.Player1Jumped) {
                if(SingletonBase<GameManager>.Instance.matchSettings.p2AIOn == true) {
                    P1SingleJump.GetComponent<Button>().interactable = false;
                } else {
                    P1Jump.GetComponent<Button>().interactable = false;
                }
            } else {
                if(SingletonBase<GameManager>.Instance.matchSettings.p2AIOn == true) {
                    P1SingleJump.GetComponent<Button>().interactable = true;
                } else {
                    P1Jump.GetComponent<Button>().interactable = true;
                }
            }
        }
        
        if(SingletonBase<GameManager>.Instance.Player2Jumped != _Player2Jumped) {
            _Player2Jumped = SingletonBase<GameManager>.Instance.Player2Jumped;

            if(SingletonBase<GameManager>.Instance.Player2Jumped) {
                P2Jump.GetComponent<Button>().interactable = false;
            } else {
                P2Jump.GetComponent<Button>().interactable = true;
            }
        }
    }

	// Update is called once per frame
	void Update () {
        // Nothing below runs until the map script exists. This guarantees that SetHelpText and
        // every LateInitialize call see a loaded map.
        if(started == false) {
            if(_sceneScript.mapScript != null) {
                started = true;
                SetHelpText();
            } else {
                return;
            }
        }

        // Classic shares the Football path. FootballKoth below uses the mission
        // late-initialisation but the football per-frame update.
        if(_gman.matchSettings.gameMode == Utils.GameMode.Football || _gman.matchSettings.gameMode == Utils.GameMode.Classic) {
            if(init == false) {
                init = true;
                LateInitializeFootball();
            } else {
                FootballUpdate();
            }
        }

        if(_gman.matchSettings.gameMode == Utils.GameMode.FootballMission) {
            if(init == false) {
                init = true;
                LateInitializeFootballMission();
            } else {
                FootballMissionUpdate();
            }
        }

        if(_gman.matchSettings.gameMode == Utils.GameMode.FootballKoth) {
            if(init == false) {
                init = true;
                LateInitializeFootballMission();
            } else {
                FootballUpdate();
            }
        }

        // The text is written before the decrement, so it shows the previous frame's value.
        // Example: the counter starts at 4.15 and falls by 1.8 per second. It shows 4 for about
        // 0.08 s, then each later digit for about 0.56 s, and reaches 0 after about 2.3 s.
        if(GoalMenu.activeInHierarchy) {
            Text cntText = GoalMenu.transform.Find("Counter").GetComponent<Text>();
            cntText.text = "" + Mathf.Floor(counterValue);
            counterValue -= Time.deltaTime * 1.8f;
        } else {
            counterValue = 4.15f;
        }
        
	}

    /// <summary>
    /// _currentPanel is pointed at the pause menu, so a RoundStarted event arriving while paused
    /// keeps the pause menu visible instead of restoring the controls.
    /// </summary>
    private void OnClickPauseFootball() {
        _activeControlPanel.SetActive(false);
        panelPauseMenu.SetActive(true);
        _currentPanel = panelPauseMenu;
        _sceneScript.Pause();
        _pauseMenuVisible = true;
        _hudUiScript.ShowPauseText();
    }

    /// <summary>
    /// Identical to the football pause, but it also starts the daily-challenge popup.
    /// OnClickUnpauseFootballMission hides that popup again.
    /// </summary>
    private void OnClickPauseFootballMission() {
        dailySportsChallengePopUp.GetComponent<DailyChallengePopUpScript>().beginPopUp();
        _activeControlPanel.SetActive(false);
        panelPauseMenu.SetActive(true);
        _currentPanel = panelPauseMenu;
        _sceneScript.Pause();
        _pauseMenuVisible = true;
        _hudUiScript.ShowPauseText();
    }

    /// <summary>
    /// Game modes other than these four, such as Multiplayer, fall through and do nothing.
    /// </summary>
    public void OnClickPause() {
        if (_gman.matchSettings.gameMode == Utils.GameMode.Football || _gman.matchSettings.gameMode == Utils.GameMode.Classic || _gman.matchSettings.gameMode == Utils.GameMode.FootballKoth) {
            OnClickPauseFootball();
        } else if (_gman.matchSettings.gameMode == Utils.GameMode.FootballMission) {
            OnClickPauseFootballMission();
        }
    }

    /// <summary>
    /// Resets the mission and stops slow motion before leaving. initialMenuOrder is rebuilt as Main
    /// then MissionMenu, so the Menu scene opens on the mission menu.
    /// </summary>
    public void OnClickBackAfterSuccessfulMission() {
        _gman.CurrentSportsMission.Reset();
        var bScene = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
        bScene.StopSlowMotion();
        SingletonBase<GameManager>.Instance.initialMenuOrder.Clear();
        SingletonBase<GameManager>.Instance.initialMenuOrder.Add(Utils.Menus.Main);
        SingletonBase<GameManager>.Instance.initialMenuOrder.Add(Utils.Menus.MissionMenu);
        SceneManager.LoadScene("Menu");
        SingletonBase<AnalyticsManager>.Instance.LogEventMenuExited("Game:" + Utils.Menus.MissionMenu.ToString());
        SingletonBase<AnalyticsManager>.Instance.LogEventMenuEntered(Utils.Menus.MissionMenu.ToString() + ":Game");
        SingletonBase<GameManager>.Instance.activeScene = Utils.Scenes.Menu;
    }

    /// <summary>
    /// Sound effects are unmuted only when the stored SoundFXEnabled preference is 1.
    /// PlayerPrefs.GetInt returns 0 for a missing key, so they stay muted in that case.
    /// </summary>
    public void OnClickBack() {

        if(PlayerPrefs.GetInt("SoundFXEnabled") == 1) {
            SingletonBase<AudioManager>.Instance.UnMuteFX();
        }
        
    	// A mission goes back to the Menu scene with the stack Main then MissionSelection. Every
    	// other mode defers to the scene's own Back.
    	if (_gman.matchSettings.gameMode == Utils.GameMode.FootballMission) {
            _gman.CurrentSportsMission.Reset();
            var bScene = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
            bScene.StopSlowMotion();
            SingletonBase<GameManager>.Instance.initialMenuOrder.Clear();
            SingletonBase<GameManager>.Instance.initialMenuOrder.Add(Utils.Menus.Main);
            SingletonBase<GameManager>.Instance.initialMenuOrder.Add(Utils.Menus.MissionSelection);
            SceneManager.LoadScene("Menu");
            SingletonBase<AnalyticsManager>.Instance.LogEventMenuExited("Game:" + Utils.Menus.MissionMenu.ToString());
            SingletonBase<AnalyticsManager>.Instance.LogEventMenuEntered(Utils.Menus.MissionMenu.ToString() + ":Game");
            SingletonBase<GameManager>.Instance.activeScene = Utils.Scenes.Menu;
    	} else {
            _sceneScript.Back();
        }
    }

    /// <summary>
    /// Reverses OnClickPauseFootball step for step, including pointing _currentPanel back at the
    /// controls so later round events show them.
    /// </summary>
    private void OnClickUnpauseFootball() {
        panelPauseMenu.SetActive(false);
        _activeControlPanel.SetActive(true);
        _currentPanel = _activeControlPanel;
        _sceneScript.Unpause();
        _pauseMenuVisible = false;
        _hudUiScript.HidePauseText();
    }

    private void OnClickUnpauseFootballMission() {
        panelPauseMenu.SetActive(false);
        _activeControlPanel.SetActive(true);
        _currentPanel = _activeControlPanel;
        _sceneScript.Unpause();
        _pauseMenuVisible = false;
        _hudUiScript.HidePauseText();
        dailySportsChallengePopUp.GetComponent<DailyChallengePopUpScript>().hidePopUp();
    }

    /// <summary>
    /// Uses the same mode grouping as OnClickPause.
    /// </summary>
    public void OnClickUnpause() {
        if (_gman.matchSettings.gameMode == Utils.GameMode.Football || _gman.matchSettings.gameMode == Utils.GameMode.Classic || _gman.matchSettings.gameMode == Utils.GameMode.FootballKoth) {
            OnClickUnpauseFootball();
        } else if (_gman.matchSettings.gameMode == Utils.GameMode.FootballMission) {
            OnClickUnpauseFootballMission();
        }
    }

    /// <summary>
    /// The scene is retried and then paused, so nothing plays until a splash is dismissed. The
    /// special offer is used under the same conditions as LateInitializeFootball, except that
    /// FirstMatch is not checked. Choosing the offer resets normalMatchCounter to 0, while choosing
    /// the tutorial increments it.
    /// </summary>
    private void OnClickRetryFootball() {

        _activeControlPanel.SetActive(true);
        _sceneScript.Retry();
        
        DroneMenuHandler bHan = Object.FindObjectOfType<DroneMenuHandler>();
        bHan.HideAllMenuItems();
        _sceneScript.Pause();
        
        // Check if restart should be done with the tutorial, or the special offer

        if (SingletonBase<AdsHelper>.Instance.IsAdReady() &&
            SingletonBase<GameManager>.Instance.PlayerData.gamePhase > 0 &&
            SingletonBase<GameManager>.Instance.normalMatchCounter >= 2) {
            // The offer splash replaces the controls, so the panel enabled at the top of this
            // method is hidden again.
            _activeControlPanel.SetActive(false);
            panelPauseMenu.SetActive(false);
            
            StartSpecialRound();
            ShowSpecialOfferSplash();
            _hudUiScript.HidePauseText();
            SingletonBase<GameManager>.Instance.normalMatchCounter = 0;
        }
        else {
            ShowTutorialSplash();
            SingletonBase<GameManager>.Instance.normalMatchCounter++;
        }   

        _pauseMenuVisible = false;
        panelPauseMenu.SetActive(false);
        _hudUiScript.HidePauseText();
    }

    /// <summary>
    /// Also closes the game-over panel and the daily-challenge popup. Missions always restart
    /// through the tutorial splash.
    /// </summary>
    private void OnClickRetryFootballMission() {
        panelGameOverMenu.SetActive(false);
        _activeControlPanel.SetActive(true);

        dailySportsChallengePopUp.GetComponent<DailyChallengePopUpScript>().hidePopUp();
        _sceneScript.Retry();
        
        DroneMenuHandler bHan = Object.FindObjectOfType<DroneMenuHandler>();
        bHan.HideAllMenuItems();
        _sceneScript.Pause();
        ShowTutorialSplash();
        _pauseMenuVisible = false;
        panelPauseMenu.SetActive(false);
        _hudUiScript.HidePauseText();
    }
    /// <summary>
    /// Same sequence as the mission retry, minus the daily-challenge popup.
    /// </summary>
    private void OnClickRetryFootballKoth() {
        panelGameOverMenu.SetActive(false);
        _activeControlPanel.SetActive(true);
        
        _sceneScript.Retry();
        
        DroneMenuHandler bHan = Object.FindObjectOfType<DroneMenuHandler>();
        bHan.HideAllMenuItems();
        _sceneScript.Pause();
        ShowTutorialSplash();
        _pauseMenuVisible = false;
        panelPauseMenu.SetActive(false);
        _hudUiScript.HidePauseText();
    }

    /// <summary>
    /// Only logs analytics, and only for missions. The restart itself goes through OnClickRetry.
    /// </summary>
    public void ClickRetryBeforeEnd() {
        if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission) {
            SingletonBase<AnalyticsManager>.Instance.LogEventCustom(
                AnalyticsManager.SportsCustomEventType.MissionResult,
                new Dictionary<string, string>(){{"Type", "MissionRestart"}}
            );
        }
    }

    /// <summary>
    /// Unlike pause and unpause, FootballKoth has its own retry path here.
    /// </summary>
    public void OnClickRetry() {
    	if (_gman.matchSettings.gameMode == Utils.GameMode.Football || _gman.matchSettings.gameMode == Utils.GameMode.Classic) {
            OnClickRetryFootball();
        } else if (_gman.matchSettings.gameMode == Utils.GameMode.FootballMission) {
            OnClickRetryFootballMission();
        } else if (_gman.matchSettings.gameMode == Utils.GameMode.FootballKoth) {
            OnClickRetryFootballKoth();
        }
    }

	/// <summary>
	/// The vertical axes have no held-button tracking: they are 1 while pressed and 0 on release.
	/// </summary>
	public void OnBtnDownP1Up() {
		_p1VerticalVirtualAxis.Update(1);
	}
	
	public void OnBtnDownP2Up() {
		_p2VerticalVirtualAxis.Update(1);
	}
	
	public void OnBtnUpP1Up() {
		_p1VerticalVirtualAxis.Update(0);
	}
	
	public void OnBtnUpP2Up() {
		_p2VerticalVirtualAxis.Update(0);
	}
	
	/// <summary>
	/// Pressing a direction sets the axis at once, even if the opposite button is held. Example:
	/// hold Left (-1), press Right (1), release Right and the axis returns to -1 because Left is
	/// still held; release Left and it becomes 0.
	/// </summary>
	public void OnBtnDownP1Left() {
		_btnP1LeftDown = true;
		_p1HorizontalVirtualAxis.Update(-1);
	}
	
	public void OnBtnUpP1Left() {
		_btnP1LeftDown = false;
		if (_btnP1RightDown) {
			_p1HorizontalVirtualAxis.Update(1);
		} else {
			_p1HorizontalVirtualAxis.Update(0);
		}
	}
	
	public void OnBtnDownP1Right() {
		_btnP1RightDown = true;
		_p1HorizontalVirtualAxis.Update(1);
	}
	
	public void OnBtnUpP1Right() {
		_btnP1RightDown = false;
		if (_btnP1LeftDown) {
			_p1HorizontalVirtualAxis.Update(-1);
		} else {
			_p1HorizontalVirtualAxis.Update(0);
		}
	}
	
	public void OnBtnDownP2Left() {
		_btnP2LeftDown = true;
		_p2HorizontalVirtualAxis.Update(-1);
	}
	
	public void OnBtnUpP2Left() {
		_btnP2LeftDown = false;
		if (_btnP2RightDown) {
			_p2HorizontalVirtualAxis.Update(1);
		} else {
			_p2HorizontalVirtualAxis.Update(0);
		}
	}
	
	public void OnBtnDownP2Right() {
		_btnP2RightDown = true;
		_p2HorizontalVirtualAxis.Update(1);
	}
	
	public void OnBtnUpP2Right() {
		_btnP2RightDown = false;
		if (_btnP2LeftDown) {
			_p2HorizontalVirtualAxis.Update(-1);
		} else {
			_p2HorizontalVirtualAxis.Update(0);
		}
	}

    /// <summary>
    /// The common path that leaves any splash: it restores the controls as _currentPanel, hides
    /// both splashes and starts the game.
    /// </summary>
    public void OnTutorialButtonClick() {
        _activeControlPanel.SetActive(true);
        _currentPanel = _activeControlPanel;
        _gman.EveryplayManager.TutorialOn = false;
        tutorialSplash.SetActive(false);
        specialOfferSplash.SetActive(false);
        _sceneScript.StartGame();
    }

    /// <summary>
    /// For Football and missions the text starts as score_x_goals with matchLength, and is swapped
    /// for score_x_points on themes other than Football and Icehockey. The splash methods set
    /// matchLength before calling this so the number shown is current.
    /// </summary>
    private void SetHelpText() {
        if(_gman.matchSettings.gameMode == Utils.GameMode.Football) {
            LocalizedLabel txt = tutorialSplash.transform.Find("HelpText").gameObject.GetComponent<LocalizedLabel>();
            string[] replaceWords = new string[] { SingletonBase<GameManager>.Instance.matchLength.ToString() };
            txt.SetKey("score_x_goals", replaceWords);
            if(_sceneScript.mapScript.theme != Utils.LevelTheme.Football && _sceneScript.mapScript.theme != Utils.LevelTheme.Icehockey) {
                txt.SetKey("score_x_points", replaceWords);
            }
        } else if (_gman.matchSettings.gameMode == Utils.GameMode.FootballMission) {
            LocalizedLabel txt = tutorialSplash.transform.Find("HelpText").gameObject.GetComponent<LocalizedLabel>();
            string[] replaceWords = new string[] { SingletonBase<GameManager>.Instance.matchLength.ToString() };
            txt.SetKey("score_x_goals", replaceWords);
            if(_sceneScript.mapScript.theme != Utils.LevelTheme.Football && _sceneScript.mapScript.theme != Utils.LevelTheme.Icehockey) {
                txt.SetKey("score_x_points", replaceWords);
            }
            
            // A ProtectGoal condition sets defend_your_goal when any setting is Timed, then ends
            // the scan of conditions. For CollectItems, a GoalsAreCollectItems setting wins
            // wherever it sits, because it breaks the loop after its key. Example: settings Timed
            // then GoalsAreCollectItems first set collect_x_trophies, then overwrite it with
            // score_x_goals_before. With no settings the goal or point text stays.
            foreach(Serializer.Mission.EndCondition condition in SingletonBase<GameManager>.Instance.CurrentSportsMission.endConditions) {
                if(condition.type == Serializer.Mission.EndConditionType.ProtectGoal) {
                    foreach(Serializer.Mission.MissionSetting setting in SingletonBase<GameManager>.Instance.CurrentSportsMission.missionSettings) {
                        if(setting.type == Serializer.Mission.MissionSettingType.Timed) {
                            txt.SetKey("defend_your_goal");
                        }
                    }
                    break;
                } else if(condition.type == Serializer.Mission.EndConditionType.CollectItems) {
                    foreach(Serializer.Mission.MissionSetting setting in SingletonBase<GameManager>.Instance.CurrentSportsMission.missionSettings) {
                        if(setting.type == Serializer.Mission.MissionSettingType.GoalsAreCollectItems) {
                            txt.SetKey("score_x_goals_before", new string[]{condition.amountRequired.ToString()});
                            break;
                        } else {
                            txt.SetKey("collect_x_trophies", new string[]{condition.amountRequired.ToString()});
                        }
                    }
                }
            }
        } else if (_gman.matchSettings.gameMode == Utils.GameMode.FootballKoth) {
            // King-of-the-hill text comes wholly from the current challenge's description key and
            // replacement strings.
            LocalizedLabel txt = tutorialSplash.transform.Find("HelpText").gameObject.GetComponent<LocalizedLabel>();
            txt.SetKey(SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().descriptionKey,
                       SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().descriptionReplaceStrings);
        }
    }

    /// <summary>
    /// An overrideMatchLength above 0 takes priority. Otherwise Football is fixed at 3, and Classic
    /// keeps whatever matchLength already holds.
    /// </summary>
    private void ShowTutorialSplashFootball() {
        tutorialSplash.SetActive(true);
        if (SingletonBase<GameManager>.Instance.overrideMatchLength > 0) {
            SingletonBase<GameManager>.Instance.matchLength = SingletonBase<GameManager>.Instance.overrideMatchLength;
        }
        else if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.Football) {
            SingletonBase<GameManager>.Instance.matchLength = 3;
        }
        SetHelpText();

        panelFootballModeUI.GetComponent<FootballModeUI>().SetCorrectStarAmount();
        SingletonBase<GameManager>.Instance.currentGameType = GameManager.GameType.OneVSOne;
    }

    private void ShowTutorialSplashFootballMission() {
        tutorialSplash.SetActive(true);
        
        // A mission's length is its requirement value, and SetHelpText then shows that number.
        SingletonBase<GameManager>.Instance.matchLength = SingletonBase<GameManager>.Instance.CurrentSportsMission.requirement;
        
        SetHelpText();
        
        panelFootballModeUI.GetComponent<FootballModeUI>().SetCorrectStarAmount();
        SingletonBase<GameManager>.Instance.currentGameType = GameManager.GameType.Mission;
    }

    /// <summary>
    /// King-of-the-hill runs with matchLength 1. Unlike the other splashes, it does not refresh the
    /// star amount.
    /// </summary>
    private void ShowTutorialSplashFootballKoth() {
        tutorialSplash.SetActive(true);
        SingletonBase<GameManager>.Instance.matchLength = 1;
        SetHelpText();
        SingletonBase<GameManager>.Instance.currentGameType = GameManager.GameType.Mission;
    }

    private void ShowTutorialSplash() {
        if(_gman.matchSettings.gameMode == Utils.GameMode.Football || _gman.matchSettings.gameMode == Utils.GameMode.Classic) {
            ShowTutorialSplashFootball();
        } else if(_gman.matchSettings.gameMode == Utils.GameMode.FootballMission) {
            ShowTutorialSplashFootballMission();
        } else if(_gman.matchSettings.gameMode == Utils.GameMode.FootballKoth) {
            ShowTutorialSplashFootballKoth();
        }
    }

    /// <summary>
    /// The 2v2 round uses 5 unless an override above 0 is set. The length is set before the splash
    /// so the star display matches it.
    /// </summary>
    private void ShowSpecialOfferSplash() {

        if (SingletonBase<GameManager>.Instance.overrideMatchLength > 0) {
            SingletonBase<GameManager>.Instance.matchLength = SingletonBase<GameManager>.Instance.overrideMatchLength;
        }
        else {
            SingletonBase<GameManager>.Instance.matchLength = 5;
        }

        
        specialOfferSplash.SetActive(true);
        tutorialSplash.SetActive(false);
        _activeControlPanel.SetActive(false);

        panelFootballModeUI.GetComponent<FootballModeUI>().SetCorrectStarAmount();
        
    }

    /// <summary>
    /// Only requests the rewarded ad. This method does not start the 2v2 round itself.
    /// </summary>
    public void OnClickSpecialOffer() {
        SingletonBase<AdsHelper>.Instance.ShowRewardedAd(Utils.AdRewardType.TwoVsTwo, "TwoVsTwo", 0, null);
    }

    public void OnClickSpecialOfferClose() {
        SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.TwoVsTwoDismissed, null);
        StartTwoVsTwo(false);
        
    }

    /// <summary>
    /// Accepting shows the tutorial splash, so the player still taps to begin. Declining restores
    /// the normal length and starts at once through OnTutorialButtonClick, then destroys the car
    /// doubles. Both paths reset the 2v2 and match counters to 0. Example: in Classic with no
    /// override, a decline leaves matchLength at the 5 set by ShowSpecialOfferSplash, because only
    /// Football is set back to 3.
    /// </summary>
    public void StartTwoVsTwo(bool start) {
        if(start == true) {
            if (SingletonBase<GameManager>.Instance.overrideMatchLength > 0) {
                SingletonBase<GameManager>.Instance.matchLength = SingletonBase<GameManager>.Instance.overrideMatchLength;
            }
            else {
                SingletonBase<GameManager>.Instance.matchLength = 5;
            }
            SetHelpText();
            SingletonBase<GameManager>.Instance.PlayerData.twovstwocounter = 0; // Reset counter after they have played 2x2
            tutorialSplash.SetActive(true);
            specialOfferSplash.SetActive(false);
            _activeControlPanel.SetActive(true);
            SingletonBase<GameManager>.Instance.normalMatchCounter = 0;
        } else {
            if (SingletonBase<GameManager>.Instance.overrideMatchLength > 0) {
                SingletonBase<GameManager>.Instance.matchLength = SingletonBase<GameManager>.Instance.overrideMatchLength;
            }
            else if(SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.Football) {
                SingletonBase<GameManager>.Instance.matchLength = 3;
            }
            OnTutorialButtonClick();
            SingletonBase<GameManager>.Instance.PlayerData.twovstwocounter = 0; // Reset counter if user does not want to play 2x2
            SingletonBase<GameManager>.Instance.normalMatchCounter = 0;
            HideSpecialRound();
        }

        panelFootballModeUI.GetComponent<FootballModeUI>().SetCorrectStarAmount();
    }

    /// <summary>
    /// Replay and skip appear only once gamePhase is above 5. Retry and back are always shown, with
    /// the two-button layout.
    /// </summary>
    public void ShowMissionFailed() {
        if(SingletonBase<GameManager>.Instance.PlayerData.gamePhase <= 5) {
            watchReplyButton.SetActive(false);
            skipMissionButton.SetActive(false);
        } else {
            watchReplyButton.SetActive(true);
            skipMissionButton.SetActive(true);
        }
        retryButton.SetActive(true);
        backButton.SetActive(true);
        backButtonMissionComplete.SetActive(false);
		panelGameOverMenu.SetActive(true);
        panelGameOverMenu.GetComponent<GameOverPanel>().UseButtonLayout(2);
        panelFootballModeUI.GetComponent<FootballModeUI>().HideStars();
        
    }

    /// <summary>
    /// Reuses the game-over panel in its two-button layout and passes both star counts to the
    /// ending display.
    /// </summary>
    public void ShowKothStars(int stars, int newStars) {
        retryButton.SetActive(true);
        backButton.SetActive(true);
        backButtonMissionComplete.SetActive(false);
        watchReplyButton.SetActive(true);
		panelGameOverMenu.SetActive(true);
        panelGameOverMenu.GetComponent<GameOverPanel>().UseButtonLayout(2);
        panelFootballModeUI.GetComponent<FootballModeUI>().HideStars();
        KothStars.GetComponent<KothStarsEnding>().ShowStars(stars, newStars);
        KothStars.SetActive(true);
    }

    /// <summary>
    /// Starts from a one-button layout with only replay shown. In a mission at gamePhase 0 or
    /// below, every navigation button is hidden until the casino start button is pressed. A
    /// CasinoMenu and a ShopMenuHandler must exist in the scene, since the results of
    /// FindObjectOfType are used without checks.
    /// </summary>
    public void hideRewardDronesAndShowEndGameMenu() {
		panelGameOverMenu.SetActive(true);
        panelGameOverMenu.GetComponent<GameOverPanel>().UseButtonLayout(1);
        watchReplyButton.SetActive(true);
        retryButton.SetActive(false);
        backButton.SetActive(false);
        backButtonMissionComplete.SetActive(false);
        skipMissionButton.SetActive(false);
        panelFootballModeUI.GetComponent<FootballModeUI>().hideRewardDronesAndShowEndGameMenu();
        if(SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission) {
            if(SingletonBase<GameManager>.Instance.PlayerData.gamePhase <= 0) {
                CasinoMenu cMenu = FindObjectOfType<CasinoMenu>();
                cMenu.tutorialPopUp.SetActive(true);
                retryButton.SetActive(false);
                backButton.SetActive(false);
                watchReplyButton.SetActive(false);
                backButtonMissionComplete.SetActive(false);
                skipMissionButton.SetActive(false);
                // AddListener adds another listener on each call. Pressing the button restores the
                // back button through CasinoWasPressed.
                cMenu.transform.Find("MoveBase/SlotMachine/CasinoStartButton").GetComponent<SoundButton>().onClick.AddListener(CasinoWasPressed);
            } else {
                CasinoMenu cMenu = FindObjectOfType<CasinoMenu>();
                cMenu.tutorialPopUp.SetActive(false);
                retryButton.SetActive(false);
                backButton.SetActive(false);
                skipMissionButton.SetActive(false);
                backButtonMissionComplete.SetActive(true);
            }
            // The 5-to-6 check runs before the 4-to-5 check, so one call advances at most one
            // phase: phase 4 becomes 5, not 6.
            if(SingletonBase<GameManager>.Instance.PlayerData.gamePhase == 5) {
                SingletonBase<GameManager>.Instance.PlayerData.gamePhase = 6;
            }

            if(SingletonBase<GameManager>.Instance.PlayerData.gamePhase == 4) {
                SingletonBase<GameManager>.Instance.PlayerData.gamePhase = 5;
            }
        } else {
            // Outside missions, retry and back return and the casino tutorial stays hidden.
            CasinoMenu cMenu = FindObjectOfType<CasinoMenu>();
            cMenu.tutorialPopUp.SetActive(false);
            retryButton.SetActive(true);
            backButton.SetActive(true);
            backButtonMissionComplete.SetActive(false);
        }
        ShopMenuHandler sMenu = FindObjectOfType<ShopMenuHandler>();
        sMenu.HideShopAndShowJustPrizeMachine();
        
    }

    private void ShowAdSkipPopUp() {
    }

    private void HidePopUp() {
    }

    private void SkipWithAd() {
    }

    /// <summary>
    /// Ends the first-casino tutorial by hiding its popup and giving back a way to leave.
    /// </summary>
    public void CasinoWasPressed() {
        CasinoMenu cMenu = FindObjectOfType<CasinoMenu>();
        cMenu.tutorialPopUp.SetActive(false);
        backButton.SetActive(true);
        panelGameOverMenu.SetActive(true);
    }

    /// <summary>
    /// Clears held flags and zeroes all four axes, so a button held across a round or game boundary
    /// does not keep steering.
    /// </summary>
    private void ResetControls() {
        _btnP1LeftDown = false;
        _btnP1RightDown = false;
        _btnP2LeftDown = false;
        _btnP2RightDown = false;
        _p1HorizontalVirtualAxis.Update(0);
        _p2HorizontalVirtualAxis.Update(0);
        _p1VerticalVirtualAxis.Update(0);
        _p2VerticalVirtualAxis.Update(0);
    }

    /// <summary>
    /// RoundStarted re-shows _currentPanel, which is the pause menu if paused. GameStarted hides
    /// the game-over panel and counts a started game. GameEnded turns multitouch off and shows the
    /// coin counter with its button disabled.
    /// </summary>
    private void GameStateChangedFootball(GameStateEvent gameStateEvent) {
        switch (gameStateEvent)
        {
            case GameStateEvent.RoundStarted:
                CoinCounter.SetActive(false);
                ResetControls();
                _currentPanel.SetActive(true);
                break;
            case GameStateEvent.RoundEnded:
                _currentPanel.SetActive(false);
                ResetControls();
                break;
            case GameStateEvent.GameStarted:
                ResetControls();
                panelGameOverMenu.SetActive(false);
                Input.multiTouchEnabled = true;
                SingletonBase<GameManager>.Instance.PlayerData.statistics.footballGamesStarted++;

                break;
            case GameStateEvent.GameEnded:
                _currentPanel.SetActive(false);
                CoinCounter.SetActive(true);
                Input.multiTouchEnabled = false;
                CoinCounter.GetComponent<CoinCounter>().SetButtonEnabled(false);
                break;
            default:
                break;
        }
    }

    private void GameStateChangedFootballMission(GameStateEvent gameStateEvent) {
        GameStateChangedFootball(gameStateEvent);
    }

    /// <summary>
    /// This is the handler subscribed in OnEnable, and every mode is routed to the football
    /// handling.
    /// </summary>
    private void GameStateChanged(GameStateEvent gameStateEvent) {
        GameStateChangedFootball(gameStateEvent);
    }
	
	/// <summary>
	/// Only the Android back key is handled. Other keys are ignored.
	/// </summary>
	private void OnKeyDown(InputManager.Keys key)
	{
		switch (key)
		{
		case InputManager.Keys.AndroidBackButton: OnAndroidBackButtonClick();
			break;
		default:
			break;
		}
	}
	

	
	/// <summary>
	/// Hides both control panels, the pause and game-over menus and the football mode panel. The
	/// tutorial and offer splashes are not touched here.
	/// </summary>
	private void HideAllPanels() {
        panel1PControls.SetActive(false);
        panel2PControls.SetActive(false);
        panelPauseMenu.SetActive(false);
		panelGameOverMenu.SetActive(false);
        panelFootballModeUI.SetActive(false);
	}

    private void SetupCoins()
    {
        Vector3 targetPosition = coinTarget.transform.position;
        targetPosition.x = 0f;
        targetPosition.y = 0f;
        CoinCounter.transform.Find("FlyingCoins").position = targetPosition;
        CoinCounter.transform.Find("FlyingCoins").GetComponent<ParticleAttraction>().RestoreDefaultPosition();
        SingletonBase<GameManager>.Instance.activeCoinMeter = CoinCounter;

        SingletonBase<GameManager>.Instance.delayCoins = 0.8f;
    }

	/// <summary>
	/// An open game-over popup is closed first and consumes the press. After that, the press is
	/// ignored in Multiplayer, under the tutorial or offer splash, between rounds with no game-over
	/// panel, or when blocked. Otherwise a finished round goes back and a running one pauses. A
	/// press while already paused does nothing, so it never unpauses.
	/// </summary>
	private void OnAndroidBackButtonClick()
	{
        if (panelGameOverMenu.GetComponent<GameOverPanel>().activePopup != null &&
			panelGameOverMenu.GetComponent<GameOverPanel>().activePopup.gameObject.activeSelf) {
			panelGameOverMenu.GetComponent<GameOverPanel>().activePopup.Hide();
			return;
		}

        if(_gman.matchSettings.gameMode == Utils.GameMode.Multiplayer) {
            return;
        }

        if(tutorialSplash.activeInHierarchy) {
            return;
        }

        if(panelGameOverMenu.activeInHierarchy == false && _sceneScript.roundOver) {
            return;
        }
        if(specialOfferSplash.activeSelf) {
            return;
        }
        if(blockBackButton) {
            return;
        }
        if(_sceneScript.roundOver) {
            OnClickBack();
        }
        else if(!_pauseMenuVisible) {
            OnClickPause();
        }
	}
}
