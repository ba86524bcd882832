/*
 * Runs the mission screen. On entry it decides whether today's sports challenge should be a
 * red-rival one, spawns a bobble-head character whose bubble buttons start the mission or open a
 * skip popup, and shows any pending star or superstar onboarding popups. Update watches the shared
 * PlayerData.waitingForNewLevel flag and, once the wait is over, adds the play-mission button. A
 * coroutine started on entry and stopped on exit tops the ad-skip allowance back up to 3 after its
 * reset time. Popups come from MenuHandlerScript, and activePopup records the last one shown so
 * ShowOutOfTickets can close it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MissionMenu : MenuScreenBase
{
    /// <summary>
    /// Collapsed to zero scale in WillEnterMenu; IncreaseButtonScale is what animates it back up.
    /// </summary>
    public GameObject P1Button;

    /// <summary>
    /// Created fresh by CreateBobbleHead on every entry and destroyed in DidExitMenu; Update and
    /// WillExitMenu dereference it without a null check.
    /// </summary>
    private GameObject _BobbleHead;
    private Popup skipPopup;
    /// <summary>
    /// Latch so Update adds the play button once per entry; DidExitMenu clears it so the next
    /// bobble head gets its own button.
    /// </summary>
    private bool missionBtnShown = false;
    /// <summary>
    /// Stays false until the bobble head is moved under the AnimatedFromRight child; WillExitMenu
    /// forces that move if it is still false.
    /// </summary>
    private bool parentSet = false;

    public Text redRivalDebug;
    public GameObject shine;

    public Text challengesTitle;
    public GameObject featuredReplayButton;

    public MissionVideoQuery missionVideoQuery;

    /// <summary>
    /// Last popup shown by this menu, overwritten by each new popup; ShowOutOfTickets hides it if
    /// it is still active.
    /// </summary>
    private Popup activePopup = null;

    /// <summary>
    /// Current uniform scale used by IncreaseButtonScale while it animates P1Button.
    /// </summary>
    private Vector3 scle = Vector3.zero;

    /// <summary>
    /// Handle to the running CheckAdSkipTimer loop, kept so it can be stopped before a new one
    /// starts.
    /// </summary>
    private Coroutine adSkipTimerRoutine;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        if (Debug.isDebugBuild)
        {
        }

        // The prompt appears only when all four hold: the stored decline time differs from its
        // fixed default (the player has declined before), more than one day has passed since that
        // decline, the player is waiting for a new level, and the prompt was never accepted. OK
        // marks it asked and saves; Cancel stores the current time, which restarts the one-day
        // wait.
        if (_gman.PlayerData.pushNotificationTurnedDown != new System.DateTime(2017, 1, 1) && _gman.GetServerOrDeviceTime() > _gman.PlayerData.pushNotificationTurnedDown.AddDays(1)
            && _gman.PlayerData.waitingForNewLevel
            && !_gman.PlayerData.pushNotificationPermissionAsked)
        {
            Popup pop = MenuHandlerScript.GetPopup(Utils.Popups.PushNotification);
            pop.Init(string.Empty, LocalizationManager.Instance.GetString("notified"), string.Empty,
                string.Empty, string.Empty, null, Vector2.zero, delegate
                {
                    // OK
                    _gman.PlayerData.pushNotificationPermissionAsked = true;
                    _gman.SaveGame();
                    pop.Hide();
                    
                }, delegate
                {
                    // CANCEL
                    _gman.PlayerData.pushNotificationTurnedDown = _gman.GetServerOrDeviceTime();
                    pop.Hide();
                });
            MenuHandlerScript.ShowPopup(pop, true);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    #region Menu Screen Delegate

    public override void WillEnterMenu()
    {
        base.WillEnterMenu();

        CreateBobbleHead();

        P1Button.transform.localScale = Vector3.zero;

        // Compares the player's league stars with each red-rival threshold. Example: thresholds 10
        // and 25 with 25 current stars set rival to true and stop the scan.
        bool rival = false;
        for (int i = 0; i < _gman.PlayerData.redRivals.Length; i++)
        {
            if (_gman.PlayerData.currentLeagueStars == _gman.PlayerData.redRivals[i].starAmount)
            {
                // Red rival league star. 
                rival = true;
                break;
            }
        }
        // True is passed only when a rival is due and the current challenge is not already a rival
        // one; every other case, including a rival that is already active, passes false.
        if (rival && !_gman.PlayerData.dailySportsChallenge.isRedRivalChallenge)
        {
            _gman.UpdateDailySportsChallenge(true);
        }
        else
        {
            _gman.UpdateDailySportsChallenge(false);
        }

        if (_gman.PlayerData.shownNewMissionAnimation)
        {
            _gman.PlayerData.shownNewMissionAnimation = false;
        }

        // Stopping the earlier loop first means re-entering the menu never leaves two timer loops
        // running.
        if (adSkipTimerRoutine != null)
        {
            StopCoroutine(adSkipTimerRoutine);
        }
        adSkipTimerRoutine = StartCoroutine(CheckAdSkipTimer());

        // Only tablet resolutions move the replay button, shine and title; other resolutions keep
        // their scene positions.
        if (_gman.IsTabletResolution())
        {
            // Adjust positions so that missions invitation is not covered with
            // 700x700 resolution social buttons
            featuredReplayButton.GetComponent<RectTransform>().localPosition = new Vector3(-55f, -100, 0);
            shine.GetComponent<RectTransform>().localPosition = new Vector3(-55f, -100, 0);
            ((Component)challengesTitle).GetComponent<RectTransform>().localPosition = new Vector3(0, 65.5f, 0);
        }
    }


    public override void WillExitMenu()
    {
        // If the bobble head was never moved under AnimatedFromRight, it is moved now and its
        // bubble is shown before the screen leaves.
        if (!parentSet)
        {
            StopCoroutine(SetBobbleHeadParent());
            SetBobbleHeadParentNow();
            _BobbleHead.GetComponent<SportsBobbleHeadManager>().ShowBubble(0);
        }
        if (adSkipTimerRoutine != null)
        {
            StopCoroutine(adSkipTimerRoutine);
            // Clearing the handle tells WillEnterMenu there is no loop left to stop.
            adSkipTimerRoutine = null;
        }
    }

    public override void DidExitMenu()
    {
        // Reset so that on the next entry Update adds the play button to the newly created bobble
        // head.
        missionBtnShown = false;
        Destroy(_BobbleHead);
    }

    public override void DidEnterMenu()
    {
        base.DidEnterMenu();
        _gman.PlayerData.firstTimeHockey = false;
        // Old league onboarding
        if (_gman.PlayerData.showLeagueOnBoarding)
        {
            _gman.PlayerData.showLeagueOnBoarding = false;
        }

        // The star and superstar flags each start a two-step popup chain and are cleared as soon
        // as the first popup shows, so each chain is offered once. If both flags are set, both
        // popups are shown and activePopup ends up pointing at the superstar one.
        if (_gman.PlayerData.showStarOnboarding)
        {
            Popup popup = MenuHandlerScript.GetPopup(Utils.Popups.StarLeagueOnboarding);
            Popup.BtnDelegate onClicked = () =>
            {
                OnClickStarPopUp(1);
                popup.Hide();
            };
            popup.Init(LocalizationManager.Instance.GetString("congratulations_you_are_star"), string.Empty, string.Empty,
                string.Empty, string.Empty, null, Vector2.zero, onClicked, null);
            MenuHandlerScript.ShowPopup(popup, false);
            _gman.PlayerData.showStarOnboarding = false;
            activePopup = popup;
        }

        if (_gman.PlayerData.showSuperstarOnboarding)
        {
            Popup popup = MenuHandlerScript.GetPopup(Utils.Popups.SuperstarLeagueOnboarding);
            Popup.BtnDelegate onClicked = () =>
            {
                OnClickSuperstarPopUp(1);
                popup.Hide();
            };
            popup.Init(LocalizationManager.Instance.GetString("congratulations_you_are_superstar"), string.Empty, string.Empty,
                string.Empty, string.Empty, null, Vector2.zero, onClicked, null);
            MenuHandlerScript.ShowPopup(popup, false);
            _gman.PlayerData.showSuperstarOnboarding = false;
            activePopup = popup;
        }
    }

    public void ReloadReplay()
    {
        missionVideoQuery.RequestQuery();
    }

    /// <summary>
    /// Walks the star onboarding chain. Step 1 shows the vehicle-shine text, and its button opens
    /// step 2. Step 2 shows how many stars the Star rank still needs for superstar, using
    /// LeagueManager's required-star count, and only closes. Any other n does nothing.
    /// </summary>
    public void OnClickStarPopUp(int n)
    {
        if (n == 1)
        {
            // First
            Popup popup = MenuHandlerScript.GetPopup(Utils.Popups.StarLeagueOnboarding);
            Popup.BtnDelegate onClicked = () =>
            {
                OnClickStarPopUp(2);
                popup.Hide();
            };
            popup.Init(string.Empty, string.Empty, LocalizationManager.Instance.GetString("star_player_vehicles_shine"),
                string.Empty, string.Empty, null, Vector2.zero, onClicked, null);
            MenuHandlerScript.ShowPopup(popup, false);
            activePopup = popup;
        }
        else if (n == 2)
        {
            Popup popup = MenuHandlerScript.GetPopup(Utils.Popups.StarLeagueOnboarding);
            Popup.BtnDelegate onClicked = () =>
            {
                // Second
                popup.Hide();
            };
            popup.Init(string.Empty, LocalizationManager.Instance.GetFormattedString("gain_x_stars_more_to_become_superstar",
                LeagueManager.Instance.GetRequiredStars(LeagueManager.Ranks.Star).ToString(),
                LocalizationManager.Instance.GetString("star")), string.Empty,
                LocalizationManager.Instance.GetString("good_luck_star_player"), string.Empty, null, Vector2.zero, onClicked, null);
            MenuHandlerScript.ShowPopup(popup, false);
            activePopup = popup;
        }
    }

    /// <summary>
    /// Same two-step chain as OnClickStarPopUp. Both steps reuse the StarLeagueOnboarding popup
    /// type.
    /// </summary>
    public void OnClickSuperstarPopUp(int n)
    {
        if (n == 1)
        {
            // First
            Popup popup = MenuHandlerScript.GetPopup(Utils.Popups.StarLeagueOnboarding);
            Popup.BtnDelegate onClicked = () =>
            {
                OnClickSuperstarPopUp(2);
                popup.Hide();
            };
            popup.Init(string.Empty, LocalizationManager.Instance.GetString("best_superstar_players_get_featured"),
                string.Empty, string.Empty, string.Empty, null, Vector2.zero, onClicked, null);
            MenuHandlerScript.ShowPopup(popup, false);
            activePopup = popup;
        }
        else if (n == 2)
        {
            Popup popup = MenuHandlerScript.GetPopup(Utils.Popups.StarLeagueOnboarding);
            Popup.BtnDelegate onClicked = () =>
            {
                // Second
                popup.Hide();
            };
            popup.Init(string.Empty, string.Empty, LocalizationManager.Instance.GetString("good_luck_champion"), string.Empty,
                string.Empty, null, Vector2.zero, onClicked, null);
            MenuHandlerScript.ShowPopup(popup, false);
            activePopup = popup;
        }
    }

    public void OnClickTrophy()
    {
        // Goes through the sidebar's own click handler, so navigation behaves exactly as if its
        // trophy-room button had been pressed.
        FindObjectOfType<MenuHandler>().Sidebar.GetComponent<SidebarScript>().OnClick((int)SidebarScript.Buttons.TrophyRoom);
    }

    #endregion

    #region Sports Bobble
    /// <summary>
    /// Builds this entry's bobble head and makes it the menu's first child, which Unity UI draws
    /// behind later siblings. It then points the bubble at the mission text and wires the
    /// skip-with-ad button.
    /// </summary>
    private void CreateBobbleHead()
    {
        _BobbleHead = _gman.CreateBobbleHead();
        _BobbleHead.SetActive(true);
        _BobbleHead.transform.parent = transform;
        _BobbleHead.transform.SetSiblingIndex(0);


        _BobbleHead.GetComponent<SportsBobbleHeadManager>().SetBubble(SportsBobbleHeadBubble.SpeechBubble.MissionBubble);
        Button button = _BobbleHead.GetComponent<SportsBobbleHeadManager>().ActivateButton(SportsBobbleHeadBubble.BubbleButton.SkipWithAd);
        button.onClick.AddListener(OnClickMissionAdSkip);
        // The skip button is hidden when gamePhase is 2 or lower, and in phase 5 once the wait is
        // over. Example: phase 5 while waiting keeps it visible; phase 5 not waiting hides it.
        if(_gman.PlayerData.gamePhase <= 2 || (_gman.PlayerData.gamePhase == 5 && _gman.PlayerData.waitingForNewLevel == false))
        {
            button.gameObject.SetActive(false);
        }
        // The extra listener clears the highlight on the first click, then replaces all listeners
        // with OnClickMissionAdSkip alone, so later clicks only open the skip popup.
        if ((_gman.PlayerData.gamePhase == 4 || _gman.PlayerData.gamePhase == 5) && _gman.PlayerData.waitingForNewLevel)
        {
            // Control phase. Shut off the pulsator and skip button.
            OnboardingBlackLayerV2.Instance.AddToHighlight(button.gameObject);
            button.onClick.AddListener(() =>
            {
                OnboardingBlackLayerV2.Instance.ResetHighlight();
                button.onClick.RemoveAllListeners();
                // Don't forget to add back after removal ^^^
                button.onClick.AddListener(OnClickMissionAdSkip);
            });
        }

        _BobbleHead.transform.localPosition = Vector3.zero;
        // SetBobbleHeadParent keeps waiting for as long as State stays 1.
        _BobbleHead.GetComponent<Animator>().SetInteger("State", 1);
        _BobbleHead.GetComponent<SportsBobbleHeadManager>().HideBubble();
        // False here means WillExitMenu will perform the reparent if nothing else has.
        parentSet = false;

        // Force the layout rebuild.
        _BobbleHead.GetComponent<SportsBobbleHeadManager>().SetupLayoutChallengesView();
    }
    #endregion

    private void Update()
    {
        // Runs once per entry, on the first frame when the player is no longer waiting. Above
        // phase 5 it also shows the featured replay and requests a fresh video list; otherwise it
        // only shifts the play button 45 units left.
        if (!_gman.PlayerData.waitingForNewLevel && !missionBtnShown)
        {
            missionBtnShown = true;
            Button button = _BobbleHead.GetComponent<SportsBobbleHeadManager>().ActivateButton(SportsBobbleHeadBubble.BubbleButton.PlayMission);
            button.onClick.AddListener(OnClickMissionPlay);

            if (_gman.PlayerData.gamePhase > 5)
            {
                featuredReplayButton.SetActive(true);
                ReloadReplay();
            }
            else
            {
                // Move play button. That is a bad hack and should be corrected in a better manner. 
                Vector3 temp = button.transform.localPosition;
                temp.x -= 45f;
                button.transform.localPosition = temp; 
            }
        }

        // Runs on every frame in phases 4 and 5 once the wait is over, clearing the onboarding
        // highlight and keeping the skip button hidden.
        if ((_gman.PlayerData.gamePhase == 4 || _gman.PlayerData.gamePhase == 5) && !_gman.PlayerData.waitingForNewLevel)
        {
            OnboardingBlackLayerV2.Instance.ResetHighlight();
            Button button = _BobbleHead.GetComponent<SportsBobbleHeadManager>().ActivateButton(SportsBobbleHeadBubble.BubbleButton.SkipWithAd);
            button.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Polls once per frame until the animator leaves State 1, then reparents the bobble head.
    /// </summary>
    IEnumerator SetBobbleHeadParent()
    {
        while (_BobbleHead.GetComponent<Animator>().GetInteger("State") == 1)
        {
            yield return null;
        }

       SetBobbleHeadParentNow();
    }

    private void SetBobbleHeadParentNow()
    {
        Transform parent = null;
        // If no child has this name, Find returns null and the bobble head is moved to the scene
        // root.
        parent = transform.Find("AnimatedFromRight");
        _BobbleHead.transform.parent = parent;
        parentSet = true;
    }

    /// <summary>
    /// After a one-second delay it grows P1Button at 3 units per second until x passes 0.65, then
    /// shrinks it until x is 0.6 or less, giving a small overshoot. At 60 fps each frame adds 0.05,
    /// so the growth takes about 13 frames.
    /// </summary>
    IEnumerator IncreaseButtonScale()
    {
        scle = Vector3.zero;
        yield return new WaitForSeconds(1f);
        while (scle.x < 0.65f)
        {
            scle += (Vector3.one) * Time.deltaTime * 3f;
            P1Button.transform.localScale = scle;
            yield return null;
        }
        while (scle.x > 0.6f)
        {
            scle -= (Vector3.one) * Time.deltaTime * 3f;
            P1Button.transform.localScale = scle;
            yield return null;
        }
    }

    #region Button Click Events

    private void OnClickMissionPlay()
    {
        Debug.Log("Pressed mission button");

        // Ignored while the player is still waiting for a new level.
        if (_gman.PlayerData.waitingForNewLevel)
        {
            return;
        }

        // The mode and menu direction are written before LoadScene. A single-mode load completes
        // on a later frame, so the calls after it still run in this menu.
        EnterDir = ExitDir = (int)Utils.MenuEnterExitDirection.Left;
        _gman.selectedGameMode = Utils.GameMode.FootballMission;
        SingletonBase<AudioManager>.Instance.ChangeMusic(SingletonBase<AudioManager>.Instance.basicMusicFile);
        _gman.matchSettings.gameMode = Utils.GameMode.FootballMission;
        SingletonBase<AnalyticsManager>.Instance.LogEventMenuExited(Utils.Menus.MissionSelection.ToString() + ":Game");
        SingletonBase<AnalyticsManager>.Instance.LogEventMenuEntered("Game:" + Utils.Menus.MissionSelection.ToString());
        SceneManager.LoadScene("Game");

        SingletonBase<GameManager>.Instance.activeScene = Utils.Scenes.Main;

        SingletonBase<SportsMissionManager>.Instance.SetupMissionParameters();

        SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.StartMission);
    }

    /// <summary>
    /// Opens the skip popup with three choices: cancel (first callback), watch a rewarded ad
    /// (second callback) and spend a ticket (the ButtonTickets child, wired separately because Init
    /// takes only two callbacks). A red-rival warning may be stacked on top, and phase 4 pulses the
    /// ticket button.
    /// </summary>
    private void OnClickMissionAdSkip()
    {
        Debug.Log("SHOW POPUP");

        skipPopup = MenuHandlerScript.GetPopup(Utils.Popups.SkipMissionPopup);
        Popup.BtnDelegate onClick_CancelCallback = () =>
        {
            skipPopup.Hide();
        };

        Popup.BtnDelegate onClick_WatchVideoCallback = delegate ()
        {
            // The ad path reloads the replay in every phase, unlike the ticket path.
            SingletonBase<AdsHelper>.Instance.ShowRewardedAd(Utils.AdRewardType.SkipMission, "MissionMenu");
            skipPopup.Hide();
            AnalyticsController.Event(
                "Mission wait time skipped",
                new string[] { "Skip type: Ad" },
                new Dictionary<string, string>() { { string.Empty, string.Empty } }
                );
            ReloadReplay();
        };

        Popup.BtnDelegate onClick_SpendTicketCallback = delegate
        {
            // With at least one ticket, it skips through GameManager and reloads the replay only
            // above phase 5. With zero tickets, it swaps to the out-of-tickets popup.
            if (_gman.PlayerData.tickets > 0)
            {
                _gman.SkipMissionWithTicket();
                skipPopup.Hide();
                AnalyticsController.Event(
                    "Mission wait time skipped",
                    new string[] { "Skip type: Ticket" },
                    new Dictionary<string, string>() { { string.Empty, string.Empty } }
                    );
                if (_gman.PlayerData.gamePhase > 5)
                    ReloadReplay();
            }
            else
            {
                ShowOutOfTickets();
                skipPopup.Hide();
            }
        };

        Button SpendTicketBtn = skipPopup.transform.Find("ButtonTickets").GetComponent<Button>();
        SpendTicketBtn.interactable = true;
        SpendTicketBtn.onClick.AddListener(() => onClick_SpendTicketCallback());

        string popupTitle = LocalizationManager.Instance.GetString("open_next_challenge");
        string popupMessage = LocalizationManager.Instance.GetString("watch_video_of_use_ticket");
        // While the player is still waiting, the title and message switch to the skip-waiting
        // wording.
        if (_gman.PlayerData.waitingForNewLevel)
        {
            popupTitle = LocalizationManager.Instance.GetString("skip_waiting_no_question");
            popupMessage = LocalizationManager.Instance.GetString("watch_video_or_use_ticket_to_skip_waiting");
        }

        skipPopup.Init(popupTitle, popupMessage, string.Empty, string.Empty, string.Empty, null, Vector2.zero, onClick_CancelCallback, onClick_WatchVideoCallback);
        // The watch-video button is disabled when no ad skips remain or no ad is ready, and
        // explicitly re-enabled otherwise.
        if (_gman.PlayerData.skipWithAd <= 0 || !AdsHelper.Instance.IsAdReady())
        {
            skipPopup.button2Obj.GetComponent<Button>().interactable = false;
        }
        else
        {
            skipPopup.button2Obj.GetComponent<Button>().interactable = true;
        }
        MenuHandlerScript.ShowPopup(skipPopup, true);
        activePopup = skipPopup;


        // When the mission is already playable and today's challenge is a red-rival one, a warning
        // is stacked above the skip popup, and activePopup then refers to the warning.
        if (!_gman.PlayerData.waitingForNewLevel && _gman.PlayerData.dailySportsChallenge.isRedRivalChallenge)
        {
            Popup WarningPopupPrefab = MenuHandlerScript.GetPopup(Utils.Popups.Info);
            Popup.BtnDelegate WarningOnClickCallback = () =>
            {
                WarningPopupPrefab.Hide();
            };
            popupTitle = LocalizationManager.Instance.GetString("warning");
            popupMessage = LocalizationManager.Instance.GetString("if_you_skip");
            WarningPopupPrefab.Init(popupTitle, popupMessage, string.Empty, string.Empty, string.Empty, null, Vector2.zero, WarningOnClickCallback, null);
            MenuHandlerScript.ShowPopup(WarningPopupPrefab, true);
            activePopup = WarningPopupPrefab;
        }

        if (_gman.PlayerData.gamePhase == 4)
        {
            SpendTicketBtn.GetComponent<PulseButton>().Pulse();
        }
    }

    private void ShowOutOfTickets()
    {
        // Hides the last popup shown, but only if it is still active, before the no-tickets popup
        // replaces it.
        if (activePopup != null && activePopup.gameObject.activeSelf)
        {
            activePopup.Hide();
        }

        Popup noTickets = MenuHandlerScript.GetPopup(Utils.Popups.NoTickets);
        Popup.BtnDelegate b1OnClick = delegate
        {
            noTickets.Hide();
        };
        // The second button opens the store through the sidebar's click handler, then closes this
        // popup.
        Popup.BtnDelegate b2OnClick = delegate
        {
            FindObjectOfType<MenuHandler>().Sidebar.GetComponent<SidebarScript>().OnClick((int)SidebarScript.Buttons.Store);
            noTickets.Hide();
        };

        string popupTitle = LocalizationManager.Instance.GetString("out_of_tickets");
        string popupMessage = LocalizationManager.Instance.GetString("buy_more_tickets");

        noTickets.Init(popupTitle, popupMessage, string.Empty, string.Empty, string.Empty, null, Vector2.zero, b1OnClick, b2OnClick);
        MenuHandlerScript.ShowPopup(noTickets, true);
        activePopup = noTickets;
    }

    #endregion

    /// <summary>
    /// Checks every 10 seconds. Once the stored reset time is in the past and fewer than 3 ad skips
    /// remain, it sets the count to 3 and saves. The loop never ends on its own; WillExitMenu stops
    /// it.
    /// </summary>
    IEnumerator CheckAdSkipTimer()
    {
        while (true)
        {
            if (SingletonBase<GameManager>.Instance.PlayerData.resetAdSkip < SingletonBase<GameManager>.Instance.GetServerOrDeviceTime() && SingletonBase<GameManager>.Instance.PlayerData.skipWithAd < 3)
            {
                SingletonBase<GameManager>.Instance.PlayerData.skipWithAd = 3;
                SingletonBase<GameManager>.Instance.SaveGame();
            }
            yield return new WaitForSeconds(10f);
        }
    }

}
