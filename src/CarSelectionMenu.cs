/*
 * Drives the pre-match menu where players pick an arena and cars, switch the second slot between a
 * human player and the CPU, and start a match. Each frame, Update enables the start button only
 * when the arena and both car scroll views report an unlocked selection. When gamePhase is 10,
 * WillEnterMenu locks most controls and highlights a popup and the right level arrow. Either of
 * those two controls then moves gamePhase on and restores the controls. OnClickPlay writes the
 * football match settings, loads the "Game" scene and logs the choices to analytics.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

// This class contorls the CarSelectionMenu.
public class CarSelectionMenu : MenuScreenBase
{
    public GameObject SportsTypePopUp;
    public GameObject chooseHelmetButton;
    public Sprite helmetUpImage;
    public Sprite helmetDownImage;
    public Sprite carUpImage;
    public Sprite carDownImage;

    public Button LeftArrowForLevels;
    public Button RightArrowForLevels;

    private LocalizationManager lman;

    public GameObject P2CarName;
    public GameObject scrollViewRedArrowsContainer;
    public GameObject scrollViewCarsBlue;
    public GameObject scrollViewCarsRed;
    public GameObject ThemeButtonTutorial;
    public GameObject scrollViewArenas;
    public GameObject tapToJoinButton;
    /// <summary>
    /// Its sprite is switched between bgRed when a second human joins and bgGray when the CPU takes
    /// the slot.
    /// </summary>
    public Image scrollViewBgRed;
    public Sprite bgGray;
    public Sprite bgRed;
    public GameObject useCPUButton;
    public Text cpuOrP2Text;
    public GameObject caption;
    public GameObject coinMeter;

    public GameObject startGameButton;

    private bool _resourcesLoaded = false;
    
    private int _activeBlueCarID = 0;
    private int _activeRedCarID = 0;
    private int _activeBlueHelmetID = 0;
    private int _activeRedHelmetID = 0;
    private int _activeArena = 0;
	// workaround to make buttons keyboard-only
	private bool _scrollListButtonSelected;
	private bool _submitButtonDown;
	private bool _scrollListActive;

    public GameObject carSelectionScrollViewItemPrefab;
    /// <summary>
    /// Arena index captured in WillEnterMenu while gamePhase is 10; Update compares the live arena
    /// index against it to detect a change.
    /// </summary>
    private int selectedItem;
    /// <summary>
    /// True while the car scroll views are shown; SwapCarsToHelmets flips it.
    /// </summary>
    private bool showCars = true;


    public List<Image> listOfInstantiatedCarThumbnails = new List<Image>();
    bool setNativesToThumbnails = true;

    protected override void Update()
    {
        // enable the start game button only when unlocked items are selected for the arena and both cars
        base.Update();
        // All three views must agree on every frame, so scrolling any one of them onto a locked
        // item disables the start button again at once.
        if (scrollViewArenas.GetComponent<ArenaScrollView>().UnlockedItemSelected && scrollViewCarsBlue.GetComponent<CarScrollView>().UnlockedItemSelected && scrollViewCarsRed.GetComponent<CarScrollView>().UnlockedItemSelected)
        {
            startGameButton.GetComponent<SoundButton>().interactable = true;
        }
        else
        {
            startGameButton.GetComponent<SoundButton>().interactable = false;
        }

        // While gamePhase is 10, the arena moving away from the index stored on entry is handled
        // as a right-arrow press. The listener added in WillEnterMenu then sets gamePhase to 11,
        // so this branch stops firing after the first change.
        if (_gman.PlayerData.gamePhase == 10)
        {
            if (selectedItem != scrollViewArenas.GetComponent<ArenaScrollView>().CurrentItem)
            {
                RightArrowForLevels.onClick.Invoke();
            }
        }
    }

    public override void Show()
    {
        base.Show();
        scrollViewArenas.GetComponent<ArenaScrollView>().Refresh();
        scrollViewCarsBlue.GetComponent<CarScrollView>().Refresh();
        scrollViewCarsRed.GetComponent<CarScrollView>().Refresh();
    }

    /// <summary>
    /// Undoes what WillEnterMenu showed or hid: the popup goes away, the coin count reappears and
    /// the theme tutorial is hidden.
    /// </summary>
    public override void WillExitMenu()
    {
        base.WillExitMenu();

        if (SportsTypePopUp.activeSelf)
        {
            SportsTypePopUp.SetActive(false);
        }

        coinMeter.transform.GetChild(0).gameObject.SetActive(true); // display coin count

        if(ThemeButtonTutorial.activeSelf)
        {
            ThemeButtonTutorial.SetActive(false);
        }
    }

    public override void WillEnterMenu()
    {
        base.WillEnterMenu();

        // Only while gamePhase is 10 are the left level arrow and touch on both car lists turned
        // off. The popup and the right arrow's parent are highlighted, leaving those two as the
        // only way forward.
        if (_gman.PlayerData.gamePhase == 10)
        {
            SportsTypePopUp.SetActive(true);
            LeftArrowForLevels.interactable = false;
            scrollViewCarsBlue.GetComponent<CarScrollView>().touchEnabled = false;
            scrollViewCarsRed.GetComponent<CarScrollView>().touchEnabled = false;

            selectedItem = scrollViewArenas.GetComponent<ArenaScrollView>().CurrentItem;

            OnboardingBlackLayerV2.Instance.AddToHighlight(SportsTypePopUp);
            OnboardingBlackLayerV2.Instance.AddToHighlight(RightArrowForLevels.transform.parent.gameObject);

            // Runs on every right-arrow click but acts only while gamePhase is still 10, so later
            // arrow presses just scroll. It sets gamePhase to 11 and undoes each restriction
            // applied above.
            RightArrowForLevels.onClick.AddListener(() =>
            {
                if (_gman.PlayerData.gamePhase != 10) return;
                _gman.PlayerData.gamePhase = 11;

                if(!LeftArrowForLevels.IsInteractable())
                {
                    LeftArrowForLevels.interactable = true;
                }
                SportsTypePopUp.SetActive(false);
                scrollViewCarsBlue.GetComponent<CarScrollView>().touchEnabled = true;
                scrollViewCarsRed.GetComponent<CarScrollView>().touchEnabled = true;

                OnboardingBlackLayerV2.Instance.ResetHighlight();
            });

            // The popup's button sets gamePhase to 12 without checking the current phase, then
            // undoes the same restrictions as the right-arrow path.
            SportsTypePopUp.GetComponentInChildren<SoundButton>().onClick.AddListener(() =>
            {
                _gman.PlayerData.gamePhase = 12;

                if (!LeftArrowForLevels.IsInteractable())
                {
                    LeftArrowForLevels.interactable = true;
                }
                SportsTypePopUp.SetActive(false);
                scrollViewCarsBlue.GetComponent<CarScrollView>().touchEnabled = true;
                scrollViewCarsRed.GetComponent<CarScrollView>().touchEnabled = true;

                OnboardingBlackLayerV2.Instance.ResetHighlight();
            });

        }
        else
        {
            SportsTypePopUp.SetActive(false);
        }

        // Hidden while this menu is open; WillExitMenu shows it again.
        coinMeter.transform.GetChild(0).gameObject.SetActive(false); // hide coin count

        if (_gman.PlayerData.showThemeTutorial)
        {
            ThemeButtonTutorial.SetActive(true);
        }
    }

    /// <summary>
    /// Resets ball and player scales and the timer on every enable. A human P1 against an AI P2
    /// gets the CPU layout with P2's car and helmet set to 0, which OnClickPlay logs as "random".
    /// Two humans get both car lists. Any setup with an AI P1 leaves the views as they were.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        lman = LocalizationManager.Instance;
        GameManager g = GameManager.Instance;

        g.matchSettings.gameMode = g.selectedGameMode;

        _gman.matchSettings.ballScale = 1;
        _gman.matchSettings.timer = 0f;
        _gman.matchSettings.p1Scale = 1;
        _gman.matchSettings.p2Scale = 1;

        if (!g.matchSettings.p1AIOn && g.matchSettings.p2AIOn)
        {
            scrollViewCarsBlue.SetActive(true);
            scrollViewCarsRed.SetActive(false);
            OnClickUseCPU();
            showCars = true;
            _gman.matchSettings.p2Car = 0;
            _gman.matchSettings.p2Helmet = 0;
            positionEnableScrolllistButtons();
        }
        else if (!g.matchSettings.p1AIOn && !g.matchSettings.p2AIOn)
        {
            scrollViewCarsBlue.SetActive(true);
            scrollViewCarsRed.SetActive(true);
            showCars = true;
            positionEnableScrolllistButtons();
        }

    }

    /// <summary>
    /// While a scroll list holds input, the back button returns focus to firstSelectedButton and
    /// stops all lists; otherwise it leaves the menu.
    /// </summary>
    protected override void OnAppleTVBackButtonClick()
    {
        if (_scrollListActive)
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(firstSelectedButton);
            disableAllScrollLists();
        }
        else
        {
            TransitionToPreviousScreen();
        }
    }

    private void SetupFootballMode()
    {
        _gman.selectedGameMode = Utils.GameMode.Football;
        _gman.footballScore1 = 0;
        _gman.footballScore2 = 0;
        _gman.currentMission = null;
        _gman.matchSettings.p1Helmet = -1;
        _gman.matchSettings.p2Helmet = -1;
    }

	public void setArenaScrollActive(){
	}

	public void setBlueCarsScrollActive(){
	}

	public void setBlueHelmetsScrollActive(){
	}

	public void setRedCarsScrollActive(){
	}

	public void setRedHelmetsScrollActive(){
	}

	public void positionEnableScrolllistButtons(){
	}

	/// <summary>
	/// Puts the blue cars, red cars and arenas views in the same state. Touch and input control are
	/// turned off, touches from anywhere are allowed, and any touch in progress is cancelled.
	/// </summary>
	public void disableAllScrollLists(){
		ScrollViewBehavior carBlue = scrollViewCarsBlue.GetComponent<ScrollViewBehavior> ();
		carBlue.touchEnabled = false;
		carBlue.inputControlEnabled = false;
		carBlue.allowTouchFromAnywhere = true;
		carBlue.CancelAllTouches ();
		ScrollViewBehavior carRed = scrollViewCarsRed.GetComponent<ScrollViewBehavior> ();
		carRed.touchEnabled = false;
		carRed.inputControlEnabled = false;
		carRed.allowTouchFromAnywhere = true;
		carRed.CancelAllTouches ();
		ScrollViewBehavior arena = scrollViewArenas.GetComponent<ScrollViewBehavior> ();
		arena.touchEnabled = false;
		arena.inputControlEnabled = false;
		arena.allowTouchFromAnywhere = true;
		arena.CancelAllTouches ();
	}

    /// <summary>
    /// Makes the second slot a human player: the red car list, its arrows, name and the "use CPU"
    /// button appear, and the background turns red.
    /// </summary>
    public void OnClickTapToJoin()
    {
        tapToJoinButton.SetActive(false);
        _gman.matchSettings.p2AIOn = false;
        scrollViewCarsRed.SetActive(true);
        scrollViewRedArrowsContainer.SetActive(true);
        P2CarName.SetActive(true);
        useCPUButton.SetActive(true);
        scrollViewBgRed.sprite = bgRed;
        cpuOrP2Text.text = "P2";
    }

    /// <summary>
    /// Opposite of OnClickTapToJoin: the red list and its controls are hidden, the background goes
    /// gray, and the red list is reset to item 0.
    /// </summary>
    public void OnClickUseCPU()
    {
        tapToJoinButton.SetActive(true);
        _gman.matchSettings.p2AIOn = true;
        scrollViewCarsRed.SetActive(false);
        P2CarName.SetActive(false);
        useCPUButton.SetActive(false);
        scrollViewRedArrowsContainer.SetActive(false);
        scrollViewBgRed.sprite = bgGray;
        cpuOrP2Text.text = "CPU";
        scrollViewCarsRed.GetComponent<CarScrollView>().CurrentItem = 0;

    }

    /// <summary>
    /// With useTestLevel set, the level is forced to 999 and every analytics call below is skipped.
    /// </summary>
    public void OnClickPlay()
    {
        if (GameManager.Instance.useTestLevel)
        {
            _gman.matchSettings.level = 999;
        }

        SetupFootballMode();
        _gman.matchSettings.gameMode = Utils.GameMode.Football;
        // SceneManager.LoadScene takes effect on a later frame, so the logging below still runs
        // within this call.
        SceneManager.LoadScene("Game");
        GameManager.Instance.activeScene = Utils.Scenes.Main;

        #region Log
        if (GameManager.Instance.useTestLevel)
        {
            return;
        }

        AnalyticsManager.Instance.LogEventMenuExited(Utils.Menus.CarSelection + ":Game");
        AnalyticsManager.Instance.LogEventMenuEntered("Game:" + Utils.Menus.CarSelection);

        // Car
        var p1Car = _gman.matchSettings.p1Car == 0 ? "random" : _gman.GetCar(_gman.matchSettings.p1Car).nameKey;
        // Car id 0 is logged as "random"; for example, after OnEnable sets up a CPU P2, p2Car is 0
        // and would log "random".
        var p2Car = _gman.matchSettings.p2Car == 0 ? "random" : _gman.GetCar(_gman.matchSettings.p2Car).nameKey;

        // Level
        var level = _gman.matchSettings.level <= 0 ? "random" : _gman.GetLevel(_gman.matchSettings.level).nameKey;
        Dictionary<string, string> eventValue;
        eventValue = new Dictionary<string, string>();
        eventValue.Add("Car", p1Car);
        AnalyticsController.Event("Car Selection P1", new string[] { "Game", "Start" }, eventValue);

        eventValue = new Dictionary<string, string>();
        eventValue.Add("Level", level);
        AnalyticsController.Event("Level Selection", new string[] { "Game", "Start" }, eventValue);

        // A P2 car event is sent only for a human P2; both branches then log the custom match-type
        // event.
        if (!_gman.matchSettings.p2AIOn)
        {
            eventValue = new Dictionary<string, string>();
            eventValue.Add("Car", p2Car);
            AnalyticsController.Event("Car Selection P2", new string[] { "Game", "Start" }, eventValue);
            AnalyticsManager.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.StartNormalMatch2P);
            Debug.Log("Log car p1 " + p1Car + " car p2 " + p2Car + " level " + level);
        }
        else
        {
            AnalyticsManager.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.StartNormalMatchAI);
            Debug.Log("Log car p1 " + p1Car + " level " + level);
        }
        #endregion
    }

    /// <summary>
    /// Each call flips between showing the car lists and hiding them. SpriteState is a struct, so
    /// it is copied, changed and assigned back for the new pressed sprite to take effect. While
    /// cars are shown, the button shows the helmet images and the red list is visible only for a
    /// human P2.
    /// </summary>
    public void SwapCarsToHelmets()
    {
        showCars = !showCars;

        if (showCars)
        {
            SpriteState tempSprite = chooseHelmetButton.GetComponent<SoundButton>().spriteState;
            tempSprite.pressedSprite = helmetDownImage;
            chooseHelmetButton.GetComponent<SoundButton>().spriteState = tempSprite;
            chooseHelmetButton.GetComponent<Image>().sprite = helmetUpImage;
            scrollViewCarsBlue.SetActive(true);
            scrollViewCarsRed.SetActive(!_gman.matchSettings.p2AIOn);
        }
        else
        {
            SpriteState tempSprite = chooseHelmetButton.GetComponent<SoundButton>().spriteState;
            tempSprite.pressedSprite = carDownImage;
            chooseHelmetButton.GetComponent<SoundButton>().spriteState = tempSprite;
            chooseHelmetButton.GetComponent<Image>().sprite = carUpImage;
            scrollViewCarsBlue.SetActive(false);
            scrollViewCarsRed.SetActive(false);
        }
    }
    public void OnClickBack()
    {
        MenuHandlerScript.TransitionToNextScreen(Utils.Menus.Main);
    }

    /// <summary>
    /// Clears the flag and saves at once, so the theme tutorial stays off in later sessions.
    /// </summary>
    public void DisableThemeTutorial()
    {
        _gman.PlayerData.showThemeTutorial = false;
        ThemeButtonTutorial.SetActive(false);
        GameManager.Instance.SaveGame();
    }

}
