/*
 * Drives the football match overlay. It listens to the scene's static PlayerScored and
 * GameStateChanged events, lights one score star per goal with a fading spinner, and shows a
 * localized score or win label. At game end it picks the follow-up screen by game mode: league
 * status or lost-star drones for missions, reward drones for ordinary matches, and a star summary
 * for KOTH. Star rows fill from opposite ends for the two players, and a pure network client swaps
 * the direction. A bobble-head character is created for the end screens and held in _BobbleHead
 * until a new game or the end-game menu destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class FootballModeUI : MonoBehaviour {
  public GameObject sliderPanel = null;
  /// <summary>
  /// Blanc and Score arrays are parallel: index i of a Blanc array is the empty slot behind index i
  /// of the matching Score array. Several loops index both arrays with one counter taken from the
  /// Score array's length.
  /// </summary>
  public GameObject[] p1BlancStars = null;
  public GameObject[] p1ScoreStars = null;
  public GameObject[] p2BlancStars = null;
  public GameObject[] p2ScoreStars = null;
  public GameObject scoreText = null;
  public GameObject winText = null;
  public GameObject redSpinner = null;
  public GameObject blueSpinner = null;
  public GameObject fadeScreen = null;
  public GameObject coinMeter = null;

  /// <summary>
  /// Its MoveStars bool is set true when the game ends and false when a game starts.
  /// </summary>
  private Animator _myAnimator;

  private LocalizationManager _lman;
  private BaseScene _sceneScript;
  private GameManager _gman;
  /// <summary>
  /// Anchored positions of the two star rows, captured in Awake and written back on GameStarted so
  /// each new game starts with the rows where they began.
  /// </summary>
  private Vector2 blueStarOrigAnchors;
  private Vector2 redStarOrigAnchors;
  /// <summary>
  /// Set by ShowSpinnerAtPosition and read by Update every frame until the fade ends.
  /// </summary>
  private GameObject _activeSpinner;
  private bool _fadeOutSpinner;

  /// <summary>
  /// Localization keys read by PlayerScored; Awake picks one set per game mode.
  /// </summary>
  private string blueWinsText;
  private string blueScoresText;
  private string redWinsText;
  private string redScoresText;

  Color p1Color;

  Color p2Color;

  /// <summary>
  /// Only one reference is held; it is destroyed on GameStarted and by
  /// hideRewardDronesAndShowEndGameMenu.
  /// </summary>
  private GameObject _BobbleHead;

  /// <summary>
  /// The matching removal in OnDisable stops the static events from calling this instance once it
  /// is disabled or destroyed.
  /// </summary>
  private void OnEnable() {
    BaseScene.PlayerScored += PlayerScored;
    BaseScene.GameStateChanged += GameStateChanged;
  }

  private void OnDisable() {
    BaseScene.PlayerScored -= PlayerScored;
    BaseScene.GameStateChanged -= GameStateChanged;
  }

  private void Awake() {
    // Missions report a blue win as a completed challenge and a red win as a failed one. KOTH only
    // has a finish message, so its other keys are empty strings.
    if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission) {
      blueWinsText = "challenge_completed";
      blueScoresText = "blue_scores";
      redWinsText = "challenge_failed";
      redScoresText = "red_scores";
    }
    else if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.FootballKoth) {
      blueWinsText = "finished";
      blueScoresText = string.Empty;
      redWinsText = string.Empty;
      redScoresText = string.Empty;
    }
    else {
      blueWinsText = "blue_wins";
      blueScoresText = "blue_scores";
      redWinsText = "red_wins";
      redScoresText = "red_scores";
    }

    // Blue is player 1 and red is player 2; both are used for the score and win labels.
    p1Color = new Color32(67, 167, 248, 255);
    p2Color = new Color32(255, 44, 51, 255);

    _myAnimator = GetComponent<Animator>();
    scoreText.SetActive(false);
    winText.SetActive(false);

    // Only the filled stars are cleared; blank stars keep their scene state until
    // SetCorrectStarAmount or HideStars changes them.
    ResetScores();

    // Objects named P1GrayStars and P2GrayStars must exist in the scene, or Find returns null and
    // the GetComponent call throws.
    blueStarOrigAnchors = GameObject.Find("P1GrayStars").GetComponent<RectTransform>().anchoredPosition;
    redStarOrigAnchors = GameObject.Find("P2GrayStars").GetComponent<RectTransform>().anchoredPosition;
  }

  /// <summary>
  /// Hides the star slots beyond the match length. In a flawless-victory mission, player 2 is cut
  /// down to one slot.
  /// </summary>
  public void SetCorrectStarAmount() {
    bool hasFlawlessVictoryCondition = false;

    // Fetched here as well so this public method does not depend on Start having run before it
    // reads CurrentSportsMission.
    if (_gman == null) {
      _gman = SingletonBase<GameManager>.Instance;
    }

    // Player 1 keeps the first matchLength slots. With 5 stars and matchLength 3, indices 3 and 4
    // are hidden and 0 to 2 show blanks. If the array is not longer than matchLength, player 1's
    // stars are left untouched.
    if (p1ScoreStars.Length > SingletonBase<GameManager>.Instance.matchLength) {
      for (int i = 0; i < p1ScoreStars.Length; i++) {
        if (i > SingletonBase<GameManager>.Instance.matchLength - 1) {
          p1ScoreStars[i].SetActive(false);
          p1BlancStars[i].SetActive(false);
        }
        else {
          p1BlancStars[i].SetActive(true);
        }
      }
    }

    // A mission counts as flawless if any end condition is FootballFlawlessVictory or any mission
    // setting is LoseIfOpponentScores.
    if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission) {
      for (int i = 0; i < _gman.CurrentSportsMission.endConditions.Length; i++) {
        if (_gman.CurrentSportsMission.endConditions[i].type == Serializer.Mission.EndConditionType.FootballFlawlessVictory) {
          hasFlawlessVictoryCondition = true;
          break;
        }
      }

      foreach (var item in _gman.CurrentSportsMission.missionSettings) {
        if (item.type == Serializer.Mission.MissionSettingType.LoseIfOpponentScores) {
          hasFlawlessVictoryCondition = true;
          break;
        }
      }


      // Every player 2 slot but the last is hidden, and the last shows only its blank. This leaves
      // a single slot for the one opponent goal.
      if (hasFlawlessVictoryCondition) {
        for (int i = 0; i < p2ScoreStars.Length - 1; i++) {
          p2ScoreStars[i].SetActive(false);
          p2BlancStars[i].SetActive(false);
        }

        p2ScoreStars[p2ScoreStars.Length - 1].SetActive(false);
        p2BlancStars[p2ScoreStars.Length - 1].SetActive(true);
      }
    }

    // Player 2 keeps the last slots instead, mirroring player 1. With 5 stars and matchLength 3, 5
    // - 3 = 2, so indices 0 and 1 are hidden and 2 to 4 show blanks.
    if (!hasFlawlessVictoryCondition) {
      for (int i = 0; i < p2ScoreStars.Length; i++) {
        if (i < p1ScoreStars.Length - SingletonBase<GameManager>.Instance.matchLength) {
          p2ScoreStars[i].SetActive(false);
          p2BlancStars[i].SetActive(false);
        }
        else {
          p2BlancStars[i].SetActive(true);
        }
      }
    }
  }

  private void Start() {
    _lman = SingletonBase<LocalizationManager>.Instance;

    _gman = SingletonBase<GameManager>.Instance;

    // Gives access to the scene script used for PlayReplay, the FootballScene win flag and the map
    // theme.
    _sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
  }

  /// <summary>
  /// Clears the drones, switches to layout 0 and brings in the casino drone at slot 0, set to leave
  /// to the right. It then destroys the bobble head.
  /// </summary>
  public void hideRewardDronesAndShowEndGameMenu() {
    DroneMenuHandler dh = FindObjectOfType<DroneMenuHandler>();
    dh.HideAllMenuItems();
    dh.SetLayoutIndex(0);
    dh.GetDroneObject(DroneMenuHandler.DroneType.Casino).GetComponent<DroneMenuItem>().hideDirection = DroneMenuItem.Direction.Right;
    dh.EnterMenuItem(DroneMenuHandler.DroneType.Casino, 0);
    Destroy(_BobbleHead);
  }

  /// <summary>
  /// Same casino drone entry, but at slot 1, without changing the layout and without removing the
  /// bobble head.
  /// </summary>
  public void OnIAP() {
    DroneMenuHandler dh = FindObjectOfType<DroneMenuHandler>();
    dh.HideAllMenuItems();
    dh.GetDroneObject(DroneMenuHandler.DroneType.Casino).GetComponent<DroneMenuItem>().hideDirection = DroneMenuItem.Direction.Right;
    dh.EnterMenuItem(DroneMenuHandler.DroneType.Casino, 1);
  }

  private void GameStateChanged(GameStateEvent gameStateEvent) {
    switch (gameStateEvent) {
      // Each round clears the fade screen and both spinners.
      case GameStateEvent.RoundStarted:
        fadeScreen.SetActive(false);
        redSpinner.SetActive(false);
        blueSpinner.SetActive(false);

        break;
      case GameStateEvent.RoundEnded:
        break;
      // Removes any leftover bobble head, clears the filled stars, resets MoveStars and restores
      // both star rows to their Awake positions.
      case GameStateEvent.GameStarted:
        if (_BobbleHead != null) {
          Destroy(_BobbleHead);
        }
        ResetScores();
        fadeScreen.SetActive(false);
        _myAnimator.SetBool("MoveStars", false);
        p1BlancStars[ 0].transform.parent.GetComponent<RectTransform>().anchoredPosition = blueStarOrigAnchors;
        p2BlancStars[ 0].transform.parent.GetComponent<RectTransform>().anchoredPosition = redStarOrigAnchors;

        break;
      // Darkens the screen and starts the star move, then schedules the mode's end screen one
      // second later.
      case GameStateEvent.GameEnded:
        fadeScreen.SetActive(true);
        _myAnimator.SetBool("MoveStars", true);

        if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission) {
          // Every mission end counts as played; waitingForNewLevel decides whether it also counts
          // as won.
          SingletonBase<GameManager>.Instance.PlayerData.challengesPlayedThisSeason++;
          if (SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel) {
            SingletonBase<GameManager>.Instance.PlayerData.challengesWonThisSeason++;
            StartCoroutine(ShowLeagueStausWithDelay(1f));
            AnalyticsController.Event("Challenge ended", new string[] { "Challenge name: " + SingletonBase<GameManager>.Instance.CurrentSportsMission.titleKey }, new Dictionary<string, string>() { { "Challenge id", SingletonBase<GameManager>.Instance.CurrentSportsMission.id.ToString()}, {"Passed", "true"}});

            SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.MissionResult,new Dictionary<string, string>() { { SingletonBase<GameManager>.Instance.CurrentSportsMission.titleKey, SingletonBase<GameManager>.Instance.CurrentSportsMission.id.ToString() }, { "Result", "Won" }});
          }
          else {
            // A lost mission first tries to remove one league star. If one was removed, the
            // lost-star drone shows it; if not, rank 5 or higher still shows that drone with
            // false, and lower ranks show the mission-failed screen.
            Time.timeScale = 1f;
            bool lostStar = SingletonBase<LeagueManager>.Instance.RemoveStar(1);
            if (lostStar) {
              StartCoroutine(ShowLoseStarsWithDelay(1f, true));
            }
            else {
              if(SingletonBase<LeagueManager>.Instance.GetRank(-1) >= 5){
                StartCoroutine(ShowLoseStarsWithDelay(1f, false));
              }else{
                StartCoroutine(LostMissionWithDelay(1f));
              }
            }

            AnalyticsController.Event("Challenge ended", new string[] { "Challenge name: " + SingletonBase<GameManager>.Instance.CurrentSportsMission.titleKey }, new Dictionary<string, string>() { { "Challenge id", SingletonBase<GameManager>.Instance.CurrentSportsMission.id.ToString()}, {"Passed", "false"}});
            SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.MissionResult,new Dictionary<string, string>() { { SingletonBase<GameManager>.Instance.CurrentSportsMission.titleKey, SingletonBase<GameManager>.Instance.CurrentSportsMission.id.ToString() }, { "Result", "Lost" }});
          }
        }	else if(SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.Football){
          // An ordinary match goes to the reward drones.
          StartCoroutine(ShowChestDronesWithDelay(1f));
        }else if(SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.FootballKoth){
          // Invoke calls the method by name after one second, so the string must match
          // ShowKothEnding exactly.
          Invoke( "ShowKothEnding", 1f);
        }
        Slider.BtnDelegate playAgainBtn = new Slider.BtnDelegate(_sceneScript.PlayReplay);

        break;
    }
  }

  /// <summary>
  /// After the delay, enters the LeagueStarLost drone at slot 0 and tells it whether a star was
  /// actually removed.
  /// </summary>
  public IEnumerator ShowLoseStarsWithDelay(float delay , bool lostStar) {
    yield return new WaitForSeconds(delay);
    DroneMenuHandler dh = FindObjectOfType<DroneMenuHandler>();
    GameObject drone = dh.EnterMenuItem(DroneMenuHandler.DroneType.LeagueStarLost, 0);
    drone.GetComponent<DroneLostStar>().Init(lostStar);
  }

  /// <summary>
  /// Shows the mission-failed screen and a bobble head with the failure texts.
  /// </summary>
  public IEnumerator LostMissionWithDelay(float delay){
    yield return new WaitForSeconds(delay);
    FindObjectOfType<GameUI>().ShowMissionFailed();
    CreateBobbleHead(false);
  }

  /// <summary>
  /// Restores normal time speed, shows the league status drone and hides all stars.
  /// </summary>
  private IEnumerator ShowLeagueStausWithDelay(float delay) {
    yield return new WaitForSeconds(delay);
    Time.timeScale = 1f;
    DroneMenuHandler dh = FindObjectOfType<DroneMenuHandler>();
    dh.EnterMenuItem(DroneMenuHandler.DroneType.LeagueStatus, 0);
    HideStars();
  }

  /// <summary>
  /// Offers the big reward only when an ad is ready. Layout 2 then holds both reward drones;
  /// otherwise layout 3 holds only the normal one.
  /// </summary>
  public IEnumerator ShowChestDronesWithDelay(float delay) {
    yield return new WaitForSeconds(delay);
    Time.timeScale = 1f;
    DroneMenuHandler dh = FindObjectOfType<DroneMenuHandler>();

    if (SingletonBase<AdsHelper>.Instance.IsAdReady()) {
      dh.SetLayoutIndex(2);
    }
    else {
      dh.SetLayoutIndex(3);
    }
    dh.EnterMenuItem(DroneMenuHandler.DroneType.RewardNormal, 0);
    if (SingletonBase<AdsHelper>.Instance.IsAdReady()) {
      dh.EnterMenuItem(DroneMenuHandler.DroneType.RewardBig, 1);
    }

    HideStars();
    // The bobble head shows failure only when player 2 is AI and player 1 lost; any two-player
    // result gets the success texts.
    if (SingletonBase<GameManager>.Instance.matchSettings.p2AIOn && !((FootballScene)_sceneScript).player1Won) {
      CreateBobbleHead(false);
    }else{
      CreateBobbleHead(true);
    }
  }

  public void ShowKothEnding() {
    Time.timeScale = 1f;

    bool worldRecord = false;
    int stars = 0;
    int oldStars = 0;
    SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().isBetterThan(SingletonBase<GameManager>.Instance.PlayerData.currentKothScore,SingletonBase<GameManager>.Instance.oldKothScore);
    // A higher star count for the new score than for oldKothScore takes the success path. oldStars
    // then gets old minus new, which is negative, and stays 0 otherwise.
    if (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().getStars(SingletonBase<GameManager>.Instance.oldKothScore) < SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().getStars(SingletonBase<GameManager>.Instance.PlayerData.currentKothScore)){
      oldStars = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().getStars(SingletonBase<GameManager>.Instance.oldKothScore) - SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().getStars(SingletonBase<GameManager>.Instance.PlayerData.currentKothScore);
      CreateBobbleHead(true,true,worldRecord);
    }else{
      CreateBobbleHead(false,true,worldRecord);
    }
    // The star count for the current score is passed to the game UI together with oldStars.
    stars = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().getStars(SingletonBase<GameManager>.Instance.PlayerData.currentKothScore);
    FindObjectOfType<GameUI>().ShowKothStars(stars,oldStars);
  }

  /// <summary>
  /// Hides player 1's whole star row by deactivating the parents of its first blank and first score
  /// star.
  /// </summary>
  public void HideOwnStars() {
    p1BlancStars[0].transform.parent.gameObject.SetActive(false);
    p1ScoreStars[0].transform.parent.gameObject.SetActive(false);
  }
  /// <summary>
  /// Same as HideOwnStars, but for both players' rows.
  /// </summary>
  public void HideStarCompletely() {
    p1BlancStars[0].transform.parent.gameObject.SetActive(false);
    p1ScoreStars[0].transform.parent.gameObject.SetActive(false);
    p2BlancStars[0].transform.parent.gameObject.SetActive(false);
    p2ScoreStars[0].transform.parent.gameObject.SetActive(false);
  }

  /// <summary>
  /// Deactivates each star instead of the rows. Blanc arrays are indexed with the Score arrays'
  /// lengths, so they must be at least as long.
  /// </summary>
  public void HideStars() {
    for (int i = 0; i < p1ScoreStars.Length; i++) {
      p1ScoreStars[i].SetActive(false);
      p1BlancStars[i].SetActive(false);
    }
    for (int i = 0; i < p2ScoreStars.Length; i++) {
      p2ScoreStars[i].SetActive(false);
      p2BlancStars[i].SetActive(false);
    }
  }

  /// <summary>
  /// Builds the end-screen character under this object and fills its speech texts by mode and
  /// outcome. The bubble is hidden at the end.
  /// </summary>
  private void CreateBobbleHead(bool success, bool koth = false, bool worldRecord = false) {
    _BobbleHead = SingletonBase<GameManager>.Instance.CreateBobbleHead();
    _BobbleHead.SetActive(true);
    _BobbleHead.transform.parent = transform;
    _BobbleHead.transform.localScale = Vector3.one;
    // As the first child it is placed before its siblings in the hierarchy.
    _BobbleHead.transform.SetSiblingIndex(0);
    _BobbleHead.GetComponent<SportsBobbleHeadManager>().SetClothes(_sceneScript.mapScript.theme);

    // Tablet resolutions get their own speech-bubble variant.
    if(!SingletonBase<GameManager>.Instance.IsTabletResolution()){
      _BobbleHead.GetComponent<SportsBobbleHeadManager>().SetBubble(SportsBobbleHeadBubble.SpeechBubble.Reward);
    }else{
      _BobbleHead.GetComponent<SportsBobbleHeadManager>().SetBubble(SportsBobbleHeadBubble.SpeechBubble.RewardIpad);
    }

    // For KOTH, the title starts as almost, and only the world-record and success branches replace
    // it.
    if (koth) {
      string title = "almost";
      if(worldRecord){
        title = "amazing";
        float score = SingletonBase<GameManager>.Instance.PlayerData.currentKothScore;
        // Time scores are divided by 100 for display, so a stored 1234 shows as 12.34.
        if (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().scoreIsTime) {
          score = score / 100;
        }
        _BobbleHead.GetComponent<SportsBobbleHeadManager>().SetMissionTexts(title, null, "new_world_record", null, ": "+score);

      }else if (success) {
        title = "great_job";
        // More than 2 stars leaves no next goal to show. Otherwise the next threshold is star1,
        // star2 or star3 for 0, 1 or 2 stars, divided by 100 with an s suffix for time scores.
        if (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().getStars(SingletonBase<GameManager>.Instance.PlayerData.currentKothScore) > 2){
          _BobbleHead.GetComponent<SportsBobbleHeadManager>().SetMissionTexts(title, null, string.Empty, null, null);
        }else{
          int stars = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().getStars(SingletonBase<GameManager>.Instance.PlayerData.currentKothScore);
          string nextGoal = string.Empty;

          if(stars == 0){
            if (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().scoreIsTime) {
              nextGoal = (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().star1 / 100f).ToString()+" s";
            } else {
              nextGoal = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().star1.ToString();
            }
          }
          if(stars == 1){
            if (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().scoreIsTime) {
              nextGoal = (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().star2 / 100f).ToString()+" s";
            } else {
              nextGoal = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().star2.ToString();
            }
          }
          if(stars == 2){
            if (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().scoreIsTime) {
              nextGoal = (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().star3 / 100f).ToString()+" s";
            } else {
              nextGoal = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().star3.ToString();
            }
          }

          _BobbleHead.GetComponent<SportsBobbleHeadManager>().SetMissionTexts(title, null, "next_star", null, ": "+nextGoal);
        }
      }else{
        // The non-success path builds the same next-star text but keeps the almost title.
        if (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().getStars(SingletonBase<GameManager>.Instance.PlayerData.currentKothScore) > 2){
          _BobbleHead.GetComponent<SportsBobbleHeadManager>().SetMissionTexts(title, null, string.Empty, null, null);
        }else{
          int stars = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().getStars(SingletonBase<GameManager>.Instance.PlayerData.currentKothScore);
          string nextGoal = string.Empty;

          if(stars == 0){
            if (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().scoreIsTime) {
              nextGoal = (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().star1 / 100f).ToString()+" s";
            } else {
              nextGoal = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().star1.ToString();
            }
          }else if(stars == 1){
            if (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().scoreIsTime) {
              nextGoal = (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().star2 / 100f).ToString()+" s";
            } else {
              nextGoal = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().star2.ToString();
            }
          }else if(stars == 2){
            if (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().scoreIsTime) {
              nextGoal = (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().star3 / 100f).ToString()+" s";
            } else {
              nextGoal = SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().star3.ToString();
            }
          }

          _BobbleHead.GetComponent<SportsBobbleHeadManager>().SetMissionTexts(title, null, "next_star", null, ": "+nextGoal);
        }
      }
    }
    else if (success) {
      // Range with int bounds excludes the maximum, so 0, 1 and 2 give well_played, awesome and
      // good_job with equal odds.
      int titleInt = UnityEngine.Random.Range(0, 3);
      string title = string.Empty;
      if (titleInt > 1) {
        title = "good_job";
      }
      else if (titleInt > 0) {
        title = "awesome";
      }
      else {
        title = "well_played";
      }

      _BobbleHead.GetComponent<SportsBobbleHeadManager>().SetMissionTexts(title, null, "choose_your_reward", null, string.Empty);
    }
    else {
      // 0 or 1 picks almost or dont_give_up.
      int titleInt = UnityEngine.Random.Range(0, 2);
      string title = string.Empty;
      if (titleInt > 0) {
        title = "dont_give_up";
      }
      else {
        title = "almost";
      }

      _BobbleHead.GetComponent<SportsBobbleHeadManager>().SetMissionTexts(title, null, "try_again", null, string.Empty);
    }
    _BobbleHead.transform.localPosition = Vector3.zero;

    // State 1 starts the character's animation while its bubble stays hidden.
    _BobbleHead.GetComponent<Animator>().SetInteger("State", 1);
    _BobbleHead.GetComponent<SportsBobbleHeadManager>().HideBubble();
  }

  /// <summary>
  /// Does nothing when no bobble head exists.
  /// </summary>
  public void HideBobbleHead(bool hide) {
    if (_BobbleHead != null) {
      _BobbleHead.SetActive(!hide);
    }
  }

  /// <summary>
  /// Score is the player's new goal count, so star index = score - 1. Player 1 fills from index 0
  /// and player 2 from the end, reversed on a pure network client. With 5 stars and score 2, a host
  /// lights player 1's index 1 and player 2's index 5 - 1 - 1 = 3.
  /// </summary>
  private void PlayerScored(int player, int score, bool playerWon) {
    int index = score - 1;

    Text text = scoreText.GetComponent<Text>();
    Text winLabel = winText.GetComponent<Text>();

    if (player == 1) {
      if (playerWon) {
        winLabel.text = _lman.GetString(blueWinsText);
        winLabel.color = p1Color;
        winText.SetActive(true);
      }
      else {
        text.text = _lman.GetString(blueScoresText);
        text.color = p1Color;
        scoreText.SetActive(true);
      }
      // The bounds check skips scores of 0 or above the star count.
      if (index >= 0 && index < p1ScoreStars.Length) {
        int refIndex = !NetworkServer.active && NetworkClient.active ? p1BlancStars.Length - 1 - index : index;
        p1ScoreStars[refIndex].SetActive(true);
        p1ScoreStars[refIndex].GetComponent<Animator>().SetTrigger("Run");
      }
    }
    else if (player == 2) {
      GameManager _gman = SingletonBase<GameManager>.Instance;
      if (playerWon) {
        winLabel.text = _lman.GetString(redWinsText);
        winLabel.color = p2Color;
        winText.SetActive(true);
      }
      else {
        text.text = _lman.GetString(redScoresText);
        text.color = p2Color;
        scoreText.SetActive(true);
      }
      if (index >= 0 && index < p2ScoreStars.Length) {
        int refIndex = !NetworkServer.active && NetworkClient.active ? index : p2BlancStars.Length - 1 - index;
        p2ScoreStars[refIndex].SetActive(true);
        p2ScoreStars[refIndex].GetComponent<Animator>().SetTrigger("Run");
      }
    }

    // Only the score label is hidden after 2.25 seconds; a shown win label stays up.
    Invoke("HideScoreText", 2.25f);

    // The spinner marks the new star on non-winning goals, and only at quality levels above Low.
    if (!playerWon) {
      if (player == 1) {
        int refIndex = !NetworkServer.active && NetworkClient.active ? p1BlancStars.Length - 1 - index : index;

        if (SingletonBase<QualitySettingsManager>.Instance.GetQualityLevel() != (int)Utils.QualityLevel.Low) {
          GameObject test = p1ScoreStars[refIndex];
          ShowSpinnerAtPosition(blueSpinner, p1ScoreStars[refIndex].transform.position);
        }
      }
      else if (player == 2) {
        int refIndex = !NetworkServer.active && NetworkClient.active ? index : p2BlancStars.Length - 1 - index;

        if (SingletonBase<QualitySettingsManager>.Instance.GetQualityLevel() != (int)Utils.QualityLevel.Low) {
          ShowSpinnerAtPosition(redSpinner, p2ScoreStars[refIndex].transform.position);
        }
      }
    }

    if (playerWon) {
      string gameMode = string.Empty;
      // The host reports Wifi Soccer and local play reports 1p or 2p. A pure network client leaves
      // the mode empty and sends no event.
      if (NetworkServer.active) {
        gameMode = "Wifi Soccer";
      }
      else if (!NetworkClient.active) {
        gameMode = _gman.matchSettings.p2AIOn ? "1p Soccer" : "2p Soccer";
      }
      if (!gameMode.Equals(string.Empty)) {
        string winner = player == 1 ? "p1" : "p2";
        AnalyticsController.Event(gameMode + " Completed",
          new string[] {
            "Game",
          },
          new Dictionary<string, string>() { { "winner", winner } }
        );
      }

      // Only a player 1 win adds to footballMatchesWon, and the win achievement gets the new
      // total.
      if (player == 1) {
        SingletonBase<GameManager>.Instance.PlayerData.statistics.footballMatchesWon++;
        SingletonBase<GameManager>.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.WinSoccerGames, SingletonBase<GameManager>.Instance.PlayerData.statistics.footballMatchesWon);
      }

      // Any win in a match without AI counts toward the two-player statistic and achievement.
      if (!_gman.matchSettings.p2AIOn) {
        SingletonBase<GameManager>.Instance.PlayerData.statistics.football2PMatchesPlayed++;
        SingletonBase<GameManager>.Instance.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.PlayMultiplayerMatches, SingletonBase<GameManager>.Instance.PlayerData.statistics.football2PMatchesPlayed);
      }

    }
  }

  /// <summary>
  /// Moves the spinner onto the star, resets its sprite to full opacity and starts the fade that
  /// Update runs.
  /// </summary>
  private void ShowSpinnerAtPosition(GameObject spinner, Vector3 position) {
    spinner.transform.position = position;
    spinner.SetActive(true);

    _activeSpinner = spinner;

    // set spinner alpha to 1
    SpriteRenderer ren = _activeSpinner.GetComponent<SpriteRenderer>();
    ren.color = new Color(1, 1, 1, 1);

    _fadeOutSpinner = true;
  }

  private void HideScoreText() {
    scoreText.SetActive(false);
  }

  /// <summary>
  /// Lowers the spinner Image alpha by 0.005 per frame, so a fade from 1 takes about 200 frames. At
  /// alpha 0 it hides the spinner and stops. If there is no Image, nothing changes and the flag
  /// stays set.
  /// </summary>
  private void Update() {
    if (_fadeOutSpinner) {
      Image ren = _activeSpinner.GetComponent<Image>();
      if (ren != null) {
        ren.color = new Color(1, 1, 1, ren.color.a - 0.005f);
        if (ren.color.a <= 0) {
          _activeSpinner.SetActive(false);
          _fadeOutSpinner = false;
        }
      }
    }
  }

  /// <summary>
  /// Hides the filled stars only.
  /// </summary>
  private void ResetScores() {
    foreach (var item in p1ScoreStars) {
      item.SetActive(false);
    }
    foreach (var item in p2ScoreStars) {
      item.SetActive(false);
    }
  }

  /// <summary>
  /// Rebuilds the filled stars from the stored scores. Player 1 lights its first footballScore1
  /// stars.
  /// </summary>
  public void SetStarsBasedOnScore() {
    int count = 0;
    foreach (var scoreStar in p1ScoreStars) {
      if (SingletonBase<GameManager>.Instance.footballScore1 > count) {
        scoreStar.SetActive(true);
      }
      count++;
    }
    // Player 2 counts down from the array length, so the last footballScore2 stars light. With 5
    // stars and a score of 2, counts 2 and 1 fall on indices 3 and 4.
    count = p2ScoreStars.Length;
    foreach (var scoreStar in p2ScoreStars) {
      if (count <= SingletonBase<GameManager>.Instance.footballScore2) {
        scoreStar.SetActive(true);
      }
      count--;
    }
  }
}
