/*
 * Runs one match scene: it loads a level, its background and the cars, updates each frame
 * according to the game mode, and steers two cameras. The level camera frames the cars and balls,
 * and a background screen follows helmets or the ball. Start calls Initialize, then RestartRound,
 * then Pause, so the scene waits frozen until StartGame unpauses it. EndRound then schedules
 * RestartRound or Retry through Invoke, or calls EndGame. Round state such as the game timer, the
 * sudden-death timer, the round settings and slow motion sits in fields these methods share, and
 * subclasses hook in through virtual methods such as HandleHits, LoadCar and
 * UpdatePlayerStatistics.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Serializer;
using Utils;

/// <summary>
/// Base scene for a match; the static events below tell other scripts about scores, state changes,
/// cars and timers, and subclasses fill in the empty virtual hooks.
/// </summary>
public class BaseScene : MonoBehaviour {
    /// <summary>
    /// In this class playerWon is true when the score ends the round, and score is either the item
    /// count (ItemCollected) or 0 (a win by time).
    /// </summary>
    public delegate void PlayerScoredEventHandler(int player, int score, bool playerWon);
    /// <summary>
    /// The events are static, so they belong to the type rather than to one scene instance, and a
    /// handler stays attached until it unsubscribes.
    /// </summary>
    public static event PlayerScoredEventHandler PlayerScored;

    public delegate void GameStateChangedEventHandler(GameStateEvent gameStateEvent);
    /// <summary>
    /// This class raises GameStarted, RoundStarted, RoundEnded and GameEnded through it.
    /// </summary>
    public static event GameStateChangedEventHandler GameStateChanged;

    public delegate void CarAddedEventHandler(CarBehavior car);
    /// <summary>
    /// Raised by LoadCar after the new car is already in cars.
    /// </summary>
    public static event CarAddedEventHandler CarAdded;

    public delegate void CarRemovedEventHandler(CarBehavior car);
    /// <summary>
    /// Raised by RemoveCar after the car has left cars; CleanUpCars does not raise it.
    /// </summary>
    public static event CarRemovedEventHandler CarRemoved;

    public delegate void SuddenDeathTimerEventHandler(int secondsLeft);
    /// <summary>
    /// Carries whole seconds, the floor of the remaining sudden-death time, raised when that floor
    /// changes and once on each RestartRound.
    /// </summary>
    public static event SuddenDeathTimerEventHandler SuddenDeathTimerTick;

    public delegate void MissionTimerEventHandler(int secondsLeft);
    /// <summary>
    /// Carries the floor of the seconds left until the mission end time, raised from UpdateClassic
    /// when that value changes.
    /// </summary>
    public static event MissionTimerEventHandler MissionTimerTick;

    /// <summary>
    /// Copied from the player's saved difficulty on every RestartRound and read by
    /// RandomCarIdByDifficulty.
    /// </summary>
    protected int _currentGameDifficulty;

    /// <summary>
    /// Cars in the current round: LoadCar adds, RemoveCar and CleanUpCars remove, and both camera
    /// methods and UpdateBgScreen read it every frame.
    /// </summary>
    public List<CarBehavior> cars { get; private set; }
    [HideInInspector] public ParticleSystem helmetHitEffect;
    /// <summary>
    /// Set by EndRound and cleared by RestartRound; while set, the sudden-death countdown and the
    /// win by time are skipped.
    /// </summary>
    [HideInInspector] public bool roundOver;
    [HideInInspector] public Arena mapScript;

    /// <summary>
    /// Time.timeScale used during slow motion; Initialize turns 0 into 1, and EndRound multiplies
    /// its Invoke delays by it.
    /// </summary>
    public float slowmotionSpeed;
    /// <summary>
    /// Invoke runs on scaled time, so the delay is scaled by slowmotionSpeed to keep the real wait
    /// near newRoundDelay: with speed 0.25 and delay 2, Invoke waits 0.5 scaled seconds, which take
    /// 2 real seconds.
    /// </summary>
    public float newRoundDelay;
    /// <summary>
    /// Hit flags for the current frame: HelmetHit sets them and UpdateClassic clears them right
    /// after HandleHits has read them.
    /// </summary>
    protected bool _helmet1Hit, _helmet2Hit;
    protected List<GameObject> _aiHelmetsHit;
    protected bool _paused;
    /// <summary>
    /// Seconds of game time left before sudden death, counted down in HandleSuddenDeath and reset
    /// in RestartRound.
    /// </summary>
    protected float _suddenDeathTimer;
    /// <summary>
    /// Scaled seconds since the round started; reset in RestartRound and not advanced while time is
    /// stopped.
    /// </summary>
    protected float _gameTimer;
    /// <summary>
    /// Y position for the level camera in Top levels, computed once in Initialize.
    /// </summary>
    protected float _cameraHeight;
    protected ScoreCounter _scoreCounter;
    /// <summary>
    /// Seconds until UpdateBgScreen moves to the next background camera target.
    /// </summary>
    private float _timeUntilCameraTargetChange;
    /// <summary>
    /// Index of the current background target, cycled by UpdateBgScreen.
    /// </summary>
    private int _cameraTarget;

    protected GameManager _gman;
    protected ArenaBackground _arenaBackgroundScript;
    protected GameObject _arenaForeGroundObj;
    protected GameObject _bgScreenObj;
    protected BgScreen _bgScreenScript;
    protected float _originalFixedDeltaTime;
    /// <summary>
    /// Remembered so that Unpause can bring back slow motion when the scene was paused during it.
    /// </summary>
    private bool _slowMotionActive;
    protected RoundSettings _roundSettings;
    /// <summary>
    /// Filled from the round settings in RestartRound; when enabled, reaching _missionEndTime
    /// decides the round.
    /// </summary>
    protected bool _missionTimerEnabled;
    protected float _missionEndTime;
    /// <summary>
    /// Counts items collected through ItemCollected and is compared against the round's
    /// itemsToCollect.
    /// </summary>
    protected int _itemsCollected;
    protected Camera _levelCamera;

    private GameObject _cameraTarget1;
    private GameObject _cameraTarget2;
    private bool _hasPriorityTarget;
    private bool _viewRecording;
    /// <summary>
    /// When true, RestartRound mirrors the x position of additional level objects.
    /// </summary>
    public bool LevelMirrored { get; set; }

    /// <summary>
    /// The lists are created in Awake so that they exist before any Start runs, including Start on
    /// other scripts that may call LoadCar or HelmetHit.
    /// </summary>
    protected virtual void Awake() {
        // 2 is only the starting capacity; more cars can be added.
        cars = new List<CarBehavior>(2);
        _aiHelmetsHit = new List<GameObject>();
    }

    /// <summary>
    /// Initialize must come first because RestartRound uses the camera and the background screen it
    /// sets up; Pause then holds the round until StartGame.
    /// </summary>
    protected virtual void Start() {
        Initialize();
        RestartRound();
        Pause();
    }

    protected virtual void OnEnable() {
    }

    protected virtual void OnDisable() {
    }

    /// <summary>
    /// Caches the game manager and level camera, computes the camera height and creates the first
    /// background screen.
    /// </summary>
    protected virtual void Initialize() {
        _gman = SingletonBase<GameManager>.Instance;
        _originalFixedDeltaTime = GlobalConstants.FixedDeltaTime;

        // Needs a GameObject tagged MainCamera that has both a Camera and a CameraResizer.
        _levelCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        // Half the level height minus the camera's target orthographic half-height, so in Top
        // levels the camera's upper edge lines up with the level's upper edge; for example a level
        // 720 high with a target height of 300 gives 60.
        _cameraHeight = GlobalConstants.LevelHeightInPixels / 2f - _levelCamera.GetComponent<CameraResizer>().TargetOrthoHeight();

        // A speed of 0 would stop time entirely in slow motion and make the EndRound delays zero.
        if (slowmotionSpeed == 0)
            slowmotionSpeed = 1;

        // RestartRound destroys and rebuilds this screen every round.
        _bgScreenObj = (GameObject)Instantiate(Resources.Load("Scene/BgScreen"), Vector3.zero, Quaternion.identity);
        _bgScreenScript = _bgScreenObj.transform.Find("BgScreenCamera").GetComponent<BgScreen>();
    }

    /// <summary>
    /// Frames the action: builds a box around all cars, the ball and the sudden-death balls, clamps
    /// it between the goals and below the ball launcher, then moves the camera a fraction of the
    /// way to the box centre and eases the orthographic size toward the box's larger side.
    /// </summary>
    private void UpdateLevelCameraPositionAndZoom() {
        // Sentinel extremes, replaced by the first position checked; when there are no cars and no
        // ball they stay as they are.
        float minx = 1000000.0f;
        float maxx = -1000000.0f;
        float maxy = -1000000.0f;
        float miny = 1000000.0f;

        foreach (CarBehavior cb in cars) {
            if (cb.Body.position.x < minx)
                minx = cb.Body.position.x;
            if (cb.Body.position.x > maxx)
                maxx = cb.Body.position.x;
            if (cb.Body.position.y > maxy)
                maxy = cb.Body.position.y;
            if (cb.Body.position.y < miny)
                miny = cb.Body.position.y;
        }

        if (_scoreCounter != null && _scoreCounter.ball != null) {
            if (_scoreCounter.ball.transform.position.x < minx)
                minx = _scoreCounter.ball.transform.position.x;
            if (_scoreCounter.ball.transform.position.x > maxx)
                maxx = _scoreCounter.ball.transform.position.x;
            if (_scoreCounter.ball.transform.position.y > maxy)
                maxy = _scoreCounter.ball.transform.position.y;
            if (_scoreCounter.ball.transform.position.y < miny)
                miny = _scoreCounter.ball.transform.position.y;

            // Sudden-death balls are added to the box only while fewer than 20 are listed.
            if (_scoreCounter != null && _scoreCounter.spawnedSuddenDeathBalls != null && _scoreCounter.spawnedSuddenDeathBalls.Count < 20) {
                for (int i = 0; i < _scoreCounter.spawnedSuddenDeathBalls.Count; i++) {
                    // Unity's == reports destroyed objects as null, so balls already removed are
                    // skipped.
                    if (_scoreCounter.spawnedSuddenDeathBalls[i] == null)
                        continue;

                    if (_scoreCounter.spawnedSuddenDeathBalls[i].transform.position.x < minx)
                        minx = _scoreCounter.spawnedSuddenDeathBalls[i].transform.position.x;
                    if (_scoreCounter.spawnedSuddenDeathBalls[i].transform.position.x > maxx)
                        maxx = _scoreCounter.spawnedSuddenDeathBalls[i].transform.position.x;
                    if (_scoreCounter.spawnedSuddenDeathBalls[i].transform.position.y > maxy)
                        maxy = _scoreCounter.spawnedSuddenDeathBalls[i].transform.position.y;
                    if (_scoreCounter.spawnedSuddenDeathBalls[i].transform.position.y < miny)
                        miny = _scoreCounter.spawnedSuddenDeathBalls[i].transform.position.y;
                }
            }
        }


        float blueGoalThreshold = 0.0f;
        if (_scoreCounter.blueGoal != null) {
            blueGoalThreshold = _scoreCounter.blueGoal.transform.position.x;
        }

        float redGoalThreshold = 0.0f;
        if (_scoreCounter.redGoal != null) {
            redGoalThreshold = _scoreCounter.redGoal.transform.position.x;
        }

        // The camera limits move outward to the camera marker positions when these lie beyond the
        // goals.
        if (_scoreCounter.cameraLeftPosition != null) {
            if (_scoreCounter.cameraLeftPosition.position.x < blueGoalThreshold) {
                blueGoalThreshold = _scoreCounter.cameraLeftPosition.position.x;
            }
        }

        if (_scoreCounter.cameraRightPosition != null) {
            if (_scoreCounter.cameraRightPosition.position.x > redGoalThreshold) {
                redGoalThreshold = _scoreCounter.cameraRightPosition.position.x;
            }
        }

        float goalLength = Mathf.Abs(redGoalThreshold - blueGoalThreshold);
        float aspect = (float)Screen.width / (float)Screen.height;

        // A wide screen, for example 16:9 with an aspect of about 1.78, keeps 200 units from each
        // limit; narrower screens keep 100.
        float extraSpaceX = 100.0f;
        if (aspect > 1.5f) {
            extraSpaceX = 200.0f;
        }

        // Clamps the box inside the limits: with the blue limit at -800 and a margin of 200, minx
        // is never below -600.
        if (minx < blueGoalThreshold + extraSpaceX) {
            minx = blueGoalThreshold + extraSpaceX;
        }

        if (maxx > redGoalThreshold - extraSpaceX) {
            maxx = redGoalThreshold - extraSpaceX;
        }

        // Add few things here to make camera positioning better

        // Move field lower
        float launcherBlockHeight = 0f;
        if (_scoreCounter.ballLauncher != null) {
            launcherBlockHeight = _scoreCounter.ballLauncher.transform.position.y;
        }

        float moveFieldLowerAmount = 30f;

        // Keeps the top of the box at least 30 units below the ball launcher, which pushes the
        // framed field lower on screen.
        if (maxy > launcherBlockHeight - moveFieldLowerAmount) {
            maxy = launcherBlockHeight - moveFieldLowerAmount;
        }

        float targetX = (maxx + minx) / 2.0f;
        float targetY = (maxy + miny) / 2.0f;

        float currentX = targetX - _levelCamera.transform.position.x;
        float currentY = targetY - _levelCamera.transform.position.y;

        float smoothPosX = 0.03f;
        float smoothPosY = 0.5f;

        // Each frame x moves 3 percent of the gap to the target, and y moves 3 percent of its gap
        // plus a constant 0.5.
        _levelCamera.transform.position = new Vector3(_levelCamera.transform.position.x + smoothPosX * currentX,
                                                      _levelCamera.transform.position.y + smoothPosX * currentY + smoothPosY,
                                                      _levelCamera.transform.position.z);

        float distance;

        float smooth = 0.03f;
        // The margin shrinks as the camera zooms out and reaches zero at an orthographic size of
        // 360.
        float marginX = 360 - _levelCamera.orthographicSize;

        // The larger of the two box sides sets the target size: a 600 by 200 box at size 300 gives
        // a margin of 60 and a target of (600 + 60) / 2 = 330.
        if (Mathf.Abs(minx - maxx) > Mathf.Abs(maxy - miny)) {
            distance = (Mathf.Abs(minx - maxx) + marginX) / 2.0f;
        }
        else {
            distance = (Mathf.Abs(maxy - miny) + marginX) / 2.0f;
        }

        float sizeIncrease = distance - _levelCamera.orthographicSize;
        // Moves 3 percent of the way each frame: in the example above, from 300 to 300.9.
        _levelCamera.orthographicSize = _levelCamera.orthographicSize + smooth * sizeIncrease;
    }

    /// <summary>
    /// Motor sports framing: the box follows the leading car and stretches back to include cars
    /// behind it, and a car left too far behind gives a point to the other player.
    /// </summary>
    private void UpdateLevelCameraPositionAndZoomMotorSports() {
        float minx = 1000000.0f;
        float maxx = -1000000.0f;
        float maxy = -1000000.0f;
        float miny = 1000000.0f;
        // How far a car may fall behind the leader's edge before the other player scores.
        float deltaX = 1000f;

        int winningPlayer = 0;
        CarBehavior winningCar = null;

        foreach (CarBehavior cb in cars) {
            // A car takes over the lead only when it passes the current maxx, which already
            // includes the previous leader's 150 unit lead.
            if (cb.Body.position.x > maxx)
                maxx = cb.Body.position.x + 150;
            // The window starts 300 units behind the leader's edge, that is 150 behind the leader.
            minx = maxx - (300);
            if (cb.Body.position.y > maxy)
                maxy = cb.Body.position.y;
            if (cb.Body.position.y < miny)
                miny = cb.Body.position.y;
        }

        foreach (CarBehavior cb in cars) {
            // A trailing car widens the window back to its own x if it is within 700 of maxx;
            // otherwise the window stops at 700 behind: with maxx 1150, a car at 600 sets minx to
            // 600 and a car at 300 sets it to 450.
            if (cb.Body.position.x < minx) {
                if (cb.Body.position.x + (deltaX - 300) > maxx) {
                    minx = cb.Body.position.x;
                }
                else if (cb.Body.position.x + (deltaX - 300) < maxx) {
                    minx = maxx - (deltaX - 300);
                }
            }

            // With maxx 1500, a car at 400 fails this check (400 + 1000 < 1500), and the other
            // player is scored through ScoreForPlayer.
            if (cb.Body.position.x + deltaX < maxx) {
                // A lagging player 1 scores for player 2; any other player scores for player 1.
                if (cb.GetPlayer() == 1) {
                    _scoreCounter.ScoreForPlayer(2);
                } else {
                    _scoreCounter.ScoreForPlayer(1);
                }
                winningPlayer = cb.GetPlayer();
                winningCar = cb;
            }
        }
        if (winningPlayer != 0) {

        }

        float blueGoalThreshold = 0.0f;
        if (_scoreCounter.blueGoal != null) {
            blueGoalThreshold = _scoreCounter.blueGoal.transform.position.x;
        }

        float redGoalThreshold = 0.0f;
        if (_scoreCounter.redGoal != null) {
            redGoalThreshold = _scoreCounter.redGoal.transform.position.x;
        }

        if (_scoreCounter.cameraLeftPosition != null) {
            if (_scoreCounter.cameraLeftPosition.position.x < blueGoalThreshold) {
                blueGoalThreshold = _scoreCounter.cameraLeftPosition.position.x;
            }
        }

        if (_scoreCounter.cameraRightPosition != null) {
            if (_scoreCounter.cameraRightPosition.position.x > redGoalThreshold) {
                redGoalThreshold = _scoreCounter.cameraRightPosition.position.x;
            }
        }

        float goalLength = Mathf.Abs(redGoalThreshold - blueGoalThreshold);
        float aspect = (float)Screen.width / (float)Screen.height;

        float extraSpaceX = 100.0f;
        if (aspect > 1.5f) {
            extraSpaceX = 200.0f;
        }

        // Add few things here to make camera positioning better

        // Move field lower
        float launcherBlockHeight = 0f;
        if (_scoreCounter.ballLauncher != null) {
            launcherBlockHeight = _scoreCounter.ballLauncher.transform.position.y;
        }

        float moveFieldLowerAmount = 30f;
        
        float targetX = (maxx + minx) / 2.0f;
        float targetY = (maxy + miny) / 2.0f;

        // Assume the average close to the middle of height
        // Precision not necessary.
        float assumedMax = 100f;
        // The vertical target is capped at 100 so the camera never climbs above that height.
        if (targetY > assumedMax)
        {
            targetY = assumedMax;
        }

        float currentX = targetX - _levelCamera.transform.position.x;
        float currentY = targetY - _levelCamera.transform.position.y;

        // Horizontal following is faster here than in the default framing (7 against 3 percent per
        // frame), to keep up with the race.
        float smoothPosX = 0.07f;
        float smoothPosY = 0.5f;

        _levelCamera.transform.position = new Vector3(_levelCamera.transform.position.x + smoothPosX * currentX,
                                                      _levelCamera.transform.position.y + smoothPosX * currentY + smoothPosY,
                                                      _levelCamera.transform.position.z);

        float distance;

        float smooth = 0.03f;
        float marginX = 360 - _levelCamera.orthographicSize;

        if (Mathf.Abs(minx - maxx) > Mathf.Abs(maxy - miny)) {
            distance = (Mathf.Abs(minx - maxx) + marginX) / 2.0f;
        }
        else {
            distance = (Mathf.Abs(maxy - miny) + marginX) / 2.0f;
        }

        float sizeIncrease = distance - _levelCamera.orthographicSize;
        _levelCamera.orthographicSize = _levelCamera.orthographicSize + smooth * sizeIncrease;
    }

    /// <summary>
    /// Classic rules: hit handling, the background screen, the optional mission timer that can
    /// decide the round, and sudden death.
    /// </summary>
    private void UpdateClassic() {
        // HandleHits reads this frame's hit flags before they are cleared, so a hit reported
        // during the next frame starts from clean flags.
        HandleHits();
        _helmet1Hit = false;
        _helmet2Hit = false;
        _aiHelmetsHit.Clear();

        // At time scale 0 (paused) the timers stand still, and the division by Time.timeScale
        // below is not reached.
        if (Time.timeScale != 0) {
            // scale effect be the inverse of slow motion speed
            UpdateBgScreen(Time.deltaTime / Time.timeScale);

            // compute seconds in whole numbers. When values changes, trigger timer tick
            int seconds = 0;
            // The whole seconds are read before and after adding this frame's time: with an end
            // time of 60, a timer of 49.98 gives 10 and after 0.03 more 50.01 gives 9, so a tick
            // of 9 is raised.
            if (_missionTimerEnabled)
                seconds = (int)Mathf.Floor(_missionEndTime - _gameTimer);

            _gameTimer += Time.deltaTime;

            if (_missionTimerEnabled) {
                int newSeconds = (int)Mathf.Floor(_missionEndTime - _gameTimer);

                if (newSeconds != seconds) {
                    OnMissionTimerTick(newSeconds);

                    // When time runs out, the round settings name the winner: 1 counts a won round
                    // for the mission, 2 a lost one, and any other value leaves the round running.
                    if (newSeconds <= 0 && !roundOver) {
                        if (_roundSettings.playerToWinByTime == 1) {
                            IncreaseMissionEndCondition(Mission.EndConditionType.WinRounds, 1);
                            PlayerScored(1, 0, true);
                            EndRound(true);
                        }
                        else if (_roundSettings.playerToWinByTime == 2) {
                            IncreaseMissionEndCondition(Mission.EndConditionType.LoseRounds, 1);
                            PlayerScored(2, 0, true);
                            EndRound(true);
                        }
                    }
                }
            }
        }

        // Runs even while paused; Time.deltaTime is then 0, so the countdown stays still.
        HandleSuddenDeath();
    }

    /// <summary>
    /// Football rules: no hit-flag clearing, no mission timer and no sudden death here.
    /// </summary>
    private void UpdateFootball() {
        HandleHits();
        if (Time.timeScale != 0) {
            // scale effect be the inverse of slow motion speed
            UpdateBgScreen(Time.deltaTime / Time.timeScale);
            _gameTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Same steps as UpdateFootball; Update uses it for both FootballMission and FootballKoth.
    /// </summary>
    private void UpdateFootballMission() {
        HandleHits();
        if (Time.timeScale != 0) {
            // scale effect be the inverse of slow motion speed
            UpdateBgScreen(Time.deltaTime / Time.timeScale);
            _gameTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Chooses the per-frame rules by game mode, then updates the level camera whatever the mode
    /// is.
    /// </summary>
    protected virtual void Update() {
        // A networked classic match (MultiplayerScene) plays its rounds by the classic rules, a
        // networked football match (MultiplayerFootballScene) by the football rules.
        if (_gman.matchSettings.gameMode == GameMode.Classic || _gman.matchSettings.gameMode == GameMode.Multiplayer && _gman.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Normal) {
            UpdateClassic();
        } else if (_gman.matchSettings.gameMode == GameMode.Football || _gman.matchSettings.gameMode == GameMode.Multiplayer && _gman.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football) {
            UpdateFootball();
        } else if (_gman.matchSettings.gameMode == GameMode.FootballMission) {
            UpdateFootballMission();
        } else if (_gman.matchSettings.gameMode == GameMode.FootballKoth) {
            UpdateFootballMission();
        }

        // Camera framing runs every frame, including while paused, so the camera keeps easing
        // toward its target then.
        if (_scoreCounter.sportsType == SportsType.MotorSports) {
            UpdateLevelCameraPositionAndZoomMotorSports();
        } else {
            UpdateLevelCameraPositionAndZoom();
        }
    }

    /// <summary>
    /// Counts sudden death down and lets the arena spawn what is due; returns the spawned types, or
    /// null when sudden death is off, switched off for debug, or the round is over.
    /// </summary>
    protected virtual List<SuddenDeathType> HandleSuddenDeath() {
        List<SuddenDeathType> spawnedTypes = null;
        if (_roundSettings != null && _roundSettings.suddenDeathEnabled) {
            // The debug switch is honoured only in debug builds; release builds always continue
            // past this check.
            if (!_gman.suddenDeathDisabledInDebug || !Debug.isDebugBuild) {
                if (!roundOver) {
                    // Comparing the floor before and after the decrement detects the crossing of a
                    // whole second.
                    int seconds = (int)Mathf.Floor(_suddenDeathTimer);

                    _suddenDeathTimer -= Time.deltaTime;

                    // seconds changed, trigger other listeners
                    int newSeconds = (int)Mathf.Floor(_suddenDeathTimer);
                    if (newSeconds != seconds && SuddenDeathTimerTick != null) {
                        SuddenDeathTimerTick(newSeconds);
                    }

                    // The arena decides from the remaining time what to activate.
                    spawnedTypes = mapScript.TryActivateSuddenDeath(_suddenDeathTimer);
                }
            }
        }

        return spawnedTypes;
    }

    /// <summary>
    /// Spawns the hit effect at the helmet and records the hit for this frame, for HandleHits in a
    /// subclass to read.
    /// </summary>
    public virtual void HelmetHit(int player, bool ai, GameObject helmet) {
        Instantiate(helmetHitEffect, helmet.transform.position, Quaternion.identity);

        // Only players 1 and 2 set the flags; other values only spawn the effect and may still add
        // an AI helmet.
        if (player == 1) {
            _helmet1Hit = true;
        } else if (player == 2) {
            _helmet2Hit = true;
        }

        if (ai) {
            _aiHelmetsHit.Add(helmet);
        }
    }


    /// <summary>
    /// When the round is won by collecting items, each item reports progress for player 1, and
    /// reaching the target wins: with itemsToCollect 5, the fourth item sends PlayerScored(1, 4,
    /// false) and the fifth wins the round.
    /// </summary>
    public void ItemCollected(GameObject item) {
        _itemsCollected++;

        if (_roundSettings.winByCollectingItems && _roundSettings.itemsToCollect <= _itemsCollected) {
            IncreaseMissionEndCondition(Mission.EndConditionType.WinRounds, 1);
            PlayerScored(1, _itemsCollected, true);
            EndRound(true);
        } else if (_roundSettings.winByCollectingItems) {
            PlayerScored(1, _itemsCollected, false);
        }
    }

    /// <summary>
    /// Logs the choice and plays the last recording through the game manager.
    /// </summary>
    public void PlayReplay() {
        AnalyticsController.Event("Replay Selected", new string[] { "Game" });
        SingletonBase<GameManager>.Instance.EveryplayManager.PlayLastRecording();
    }

    /// <summary>
    /// Moves the paused scene into play: analytics on the first phase, the GameStarted event, the
    /// per-car play count, recording, then Unpause.
    /// </summary>
    public virtual void StartGame() {
        Debug.Log("Game started");

        if (SingletonBase<GameManager>.Instance.PlayerData.gamePhase == 0)
        {
            SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.FirstMission,
                new Dictionary<string, string>() { { "Level", mapScript.theme.ToString() }, { "Type", "NewStart" } });
        }

        OnGameStateChanged(GameStateEvent.GameStarted);
        // when game starts, it's counted as a play time against per car statistics
        if (_gman.matchSettings.p1Car != 0) {
            Statistics stats = _gman.PlayerData.statistics;
            if (stats != null) {
                stats.IncreasePlayTimesToCar(_gman.matchSettings.p1Car);
                _gman.SaveGame();
            }
        }

        // Demo matches are not recorded.
        if (!_gman.matchSettings.demoMode) {
            SingletonBase<GameManager>.Instance.EveryplayManager.StartRecording();
        }
        Unpause();
    }

    /// <summary>
    /// Time scale 0 stops physics, Invoke timers and the scaled game timers.
    /// </summary>
    public void Pause() {
        _paused = true;
        Time.timeScale = 0;

        if (!_gman.matchSettings.demoMode) {
            SingletonBase<GameManager>.Instance.EveryplayManager.PauseRecording(true);
        }

        // FX are muted only when the SoundFXEnabled setting is 1; Unpause checks the same setting
        // before unmuting.
        if (PlayerPrefs.GetInt("SoundFXEnabled") == 1) {
            SingletonBase<AudioManager>.Instance.MuteFX();
        }
    }

    /// <summary>
    /// Brings back the time scale that was active before the pause, normal or slow motion.
    /// </summary>
    public void Unpause() {
        _paused = false;
        if (_slowMotionActive) {
            StartSlowMotion();
        } else {
            StopSlowMotion();
        }

        if (!_gman.matchSettings.demoMode) {
            SingletonBase<GameManager>.Instance.EveryplayManager.PauseRecording(false);
        }

        if (PlayerPrefs.GetInt("SoundFXEnabled") == 1) {
            SingletonBase<AudioManager>.Instance.UnMuteFX();
        }
    }

    /// <summary>
    /// Retrys/restarts the game. Call StartGame afterwards to return the game to ready state.
    /// </summary>
    public virtual void Retry() {

        // when game starts, it's counted as a play time against per car statistics
        if (_gman.matchSettings.p1Car != 0) {
            // The restart counts as a new play of player 1's chosen car.
            Statistics stats = _gman.PlayerData.statistics;
            if (stats != null) {
                stats.IncreasePlayTimesToCar(_gman.matchSettings.p1Car);
                _gman.SaveGame();
            }
        }

        // Ends the current recording; RestartRound starts a new one unless in demo mode.
        SingletonBase<GameManager>.Instance.EveryplayManager.StopRecording();
        OnGameStateChanged(GameStateEvent.GameStarted);

        RestartRound();

        // RestartRound has already reset the time scale to 1; Unpause also clears the paused flag,
        // restores audio and resumes recording.
        if (_paused) {
            Unpause();
        }

        // Football scores on the game manager are cleared only after the new round has been set
        // up.
        _gman.footballScore1 = 0;
        _gman.footballScore2 = 0;
    }

    /// <summary>
    /// Leaves for the menu; slow motion is stopped first because Time.timeScale and
    /// Time.fixedDeltaTime are global and would carry over into the menu scene.
    /// </summary>
    public virtual void Back() {
        SingletonBase<GameManager>.Instance.EveryplayManager.StopRecording();
        StopSlowMotion();
        // LoadScene swaps scenes at the next frame, so the analytics and scene bookkeeping below
        // still run here.
        SceneManager.LoadScene("Menu");

        SingletonBase<AnalyticsManager>.Instance.LogEventMenuExited("Game:" + Menus.Main.ToString());
        SingletonBase<AnalyticsManager>.Instance.LogEventMenuEntered(Menus.Main.ToString() + ":Game");

        SingletonBase<GameManager>.Instance.activeScene = Scenes.Menu;
    }

    /// <summary>
    /// Opens the menu on the Casino screen by queueing Main and then Casino as the menu order
    /// before loading the menu.
    /// </summary>
    public void OnClickWinPrizesSlider() {
        GameManager manager = SingletonBase<GameManager>.Instance;
        manager.initialMenuOrder.Clear();
        manager.initialMenuOrder.Add(Menus.Main);
        manager.initialMenuOrder.Add(Menus.Casino);
        StopSlowMotion();
        SceneManager.LoadScene("Menu");

        SingletonBase<GameManager>.Instance.activeScene = Scenes.Menu;
    }

    /// <summary>
    /// Each On helper checks for null because raising an event that has no subscribers throws a
    /// NullReferenceException.
    /// </summary>
    protected void OnPlayerScored(int player, int score, bool playerWon) {
        if (PlayerScored != null) PlayerScored(player, score, playerWon);
    }

    protected void OnGameStateChanged(GameStateEvent gameStateEvent) {
        if (GameStateChanged != null) GameStateChanged(gameStateEvent);
    }

    protected void OnCarAdded(CarBehavior car) {
        if (CarAdded != null) CarAdded(car);
    }

    protected void OnCarRemoved(CarBehavior car) {
        if (CarRemoved != null) CarRemoved(car);
    }

    protected void OnSuddenDeathTimerTick(int secondsLeft) {
        if (SuddenDeathTimerTick != null) SuddenDeathTimerTick(secondsLeft);
    }

    protected void OnMissionTimerTick(int secondsLeft) {
        if (MissionTimerTick != null) MissionTimerTick(secondsLeft);
    }

    /// <summary>
    /// Builds the level from two prefabs, "LevelsActual/LevelN" and "Levels/LevelN", by moving
    /// every child of the first under the second, then sets up mapScript and _scoreCounter and
    /// returns the arena id.
    /// </summary>
    protected virtual int LoadLevel(int levelId) {
        Arena arena = GetLevelByID(levelId);
        string levelName = "Level" + arena.id;

        GameObject levelActualPrefab = (GameObject)Instantiate(Resources.Load("LevelsActual/" + levelName), new Vector3(0, 0, 0), Quaternion.identity);
        GameObject levelInstance = (GameObject)Instantiate(Resources.Load("Levels/" + levelName), new Vector3(0, 0, 0), Quaternion.identity);

        int i = 0;
        // SetParent removes the child from the first prefab, so index 0 is the next child each
        // time; the loop stops after at most 201 moves.
        while (levelActualPrefab.transform.childCount > 0) {
            levelActualPrefab.transform.GetChild(0).SetParent(levelInstance.transform);
            i++;
            if (i > 200)
                break;
        }

        mapScript = levelInstance.GetComponent<Arena>();
        // At quality level 0 the arena switches to its lighter setup.
        if (SingletonBase<QualitySettingsManager>.Instance.GetQualityLevel() == 0) {
            mapScript.LightWeight();
        }
        // Searches the whole scene for a ScoreCounter; the camera and update code rely on this
        // reference.
        _scoreCounter = FindObjectOfType<ScoreCounter>();

        // Delete level actual prefab after everything is fetched from it
        Destroy(levelActualPrefab);

        // init map plugins
        mapScript.Init();
        // This is the resolved id, which differs from the argument when the level was picked at
        // random.
        return arena.id;
    }

    /// <summary>
    /// Negative ids pick a random open level with a given tag, 0 picks a random available level,
    /// and a positive id is looked up directly; the result can be null if no level has that id.
    /// </summary>
    protected Arena GetLevelByID(int levelId) {
        Arena arena = null;

        // Find a level with tags
        if (levelId < 0) {
            // An empty or null tag pool falls through to the random level choice below.
            int[] certainLevelIds = GetCertainLevels(levelId);
            if (certainLevelIds != null && certainLevelIds.Length > 0) {
                // levelId is reused here as an index into the pool.
                levelId = UnityEngine.Random.Range(0, certainLevelIds.Length);
                arena = _gman.GetLevel(certainLevelIds[levelId]);
                return arena;
            } else {
                levelId = 0;
            }
        }

        if (levelId == 0) {
            int[] availableLevelIds = GetAvailableLevels();
            // Random.Range with ints excludes the upper bound, so the index always falls inside
            // the array.
            levelId = UnityEngine.Random.Range(0, availableLevelIds.Length);
            arena = _gman.GetLevel(availableLevelIds[levelId]);
            // Logs the index into the available list, not the level id.
            Debug.Log("Random level: " + levelId);
            _gman.SetActiveLevel(availableLevelIds[levelId]);
        } else {
            // Scans every level, so the last one with a matching id is kept.
            for (int i = 0; i < StaticDataObjects.Levels.Length; ++i) {
                if (StaticDataObjects.Levels[i].id == levelId) {
                    arena = StaticDataObjects.Levels[i];
                }
            }

            _gman.SetActiveLevel(levelId);
        }

        return arena;
    }

    /// <summary>
    /// Turns a negative theme id into the open, unlockable level ids with the matching tag;
    /// positive ids return null so that the caller picks at random.
    /// </summary>
    protected virtual int[] GetCertainLevels(int themeId) {
        int levelTag = 0;

        if (themeId > 0) {
            // Default level, generate at random
            return null;
        }

        /*
         *WHAT THE FOLLOWING LOGICK MEANS:
         * BY DEFAULT, MISSIONS RANDOM LEVEL SELECTOR PROVIDES NEGATIVE VALUE
         * ZERO IS CLASSIC MODE
         * POSITIVE VALUES ARE LEVELS THEMSELVES
         * -1 MEANS RANDOM SPORTS
         * THE FOLLOWING LOGIC SPECIFIES WHICH SPORT TO CHOOSE
         */

        if (themeId == -1) {
            // Range(2, 6) gives 2 to 5, so -2 to -5 each come out one time in eight after the coin
            // flip below, and -6 (basket) comes out half the time.
            themeId = UnityEngine.Random.Range(2, 6);
            themeId = themeId * -1;

            if (UnityEngine.Random.Range(0, 2) == 0) {
                themeId = -6;
            }
        }

        // Each sport maps to a level tag, compared below against the arena theme cast to int.
        if (themeId == -2) {
            // Football, omat + yhteiset
            levelTag = 3;
        } else if (themeId == -3) {
            // Icehockey, omat + yhteiset
            levelTag = 4;
        } else if (themeId == -4) {
            // American football, omat + yhteiset
            levelTag = 5;
        } else if (themeId == -5) {
            // Golf, omat + yhteiset
            levelTag = 6;
        } else if (themeId == -6 || themeId == -7) {
            // Basket
            if (UnityEngine.Random.Range(0, 2) == 1) {
                // basketball
                levelTag = 7;
            } else {
                // street
                levelTag = 8;
            }
        }

        // Collects levels that can be unlocked, carry the chosen tag and are open in the player's
        // data; an empty result makes GetLevelByID fall back to a random level.
        List<int> availableIds = new List<int>();
        foreach (Arena level in StaticDataObjects.Levels) {
            if (level.unlockedBy == UnlockedBy.None) {
                // don't include non-unlockable levels
                continue;
            }
            if ((int)level.theme == levelTag && _gman.PlayerData.openLevelIds.Contains(level.id)) {
                availableIds.Add(level.id);
            }
        }

        int[] ids = new int[availableIds.Count];
        availableIds.CopyTo(ids);
        return ids;
    }

    /// <summary>
    /// Lists the player's open levels that can be unlocked, dropping those not allowed in Koth mode
    /// when that mode is on; order follows openLevelIds.
    /// </summary>
    protected virtual int[] GetAvailableLevels() {
        List<int> availableIds = new List<int>();

        bool kothEnabled = _gman.matchSettings.gameMode == GameMode.Koth;

        foreach (int levelid in _gman.PlayerData.openLevelIds) {
            if (kothEnabled && !_gman.GetLevel(levelid).allowedInKothMode) {
                continue;
            }

            if (_gman.GetLevel(levelid).unlockedBy == UnlockedBy.None) {
                // don't include non-unlockable levels
                continue;
            }
            availableIds.Add(levelid);
        }

        int[] ids = new int[availableIds.Count];
        availableIds.CopyTo(ids);
        return ids;
    }


    /// <summary>
    /// Instantiates the background prefab for the arena theme and returns its ArenaBackground
    /// component; both basketball themes and MotorSports share the basketball background, and
    /// Default and any other theme use the generic one.
    /// </summary>
    protected virtual ArenaBackground LoadLevelBackground(Arena arena) {
        GameObject backGroundInstance = null;

        switch (arena.theme) {
            case Utils.LevelTheme.Default:
                backGroundInstance = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackground"), Vector3.zero, Quaternion.identity);
                break;
            case Utils.LevelTheme.Football:
                backGroundInstance = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackgroundFootball"), Vector3.zero, Quaternion.identity);
                break;
            case Utils.LevelTheme.Icehockey:
                backGroundInstance = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackgroundIcehockey"), Vector3.zero, Quaternion.identity);
                break;
            case Utils.LevelTheme.AmericanFootball:
                backGroundInstance = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackgroundAmericanFootball"), Vector3.zero, Quaternion.identity);
                break;
            case Utils.LevelTheme.Golf:
                backGroundInstance = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackgroundGolf"), Vector3.zero, Quaternion.identity);
                break;
            case Utils.LevelTheme.Basketball:
                backGroundInstance = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackgroundBasketball"), Vector3.zero, Quaternion.identity);
                break;
            case Utils.LevelTheme.StreetBasketball:
                backGroundInstance = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackgroundBasketball"), Vector3.zero, Quaternion.identity);
                break;
            case Utils.LevelTheme.MotorSports:
                backGroundInstance = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackgroundBasketball"), Vector3.zero, Quaternion.identity);
                break;
            default:
                backGroundInstance = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackground"), Vector3.zero, Quaternion.identity);
                break;
        }

        return backGroundInstance.GetComponent<ArenaBackground>();
    }

    private void LoadLevelForeground(Arena arena) {
    }

    /// <summary>
    /// Returns null, with no car loaded, for player 2 in a solo football mission outside demo mode
    /// and in the Koth challenges with id 3 or 6; callers must handle a null car.
    /// </summary>
    protected virtual CarBehavior LoadCar(int carID, int helmetID, int player, bool ai, Vector3 spawnPosition) {

        // do not load player 2 car in a solo football mission
        if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == GameMode.FootballMission && (!SingletonBase<GameManager>.Instance.matchSettings.demoMode) &&  player == 2) {
            foreach (Mission.MissionSetting ms in SingletonBase<GameManager>.Instance.CurrentSportsMission.missionSettings) {
                if (ms.type == Mission.MissionSettingType.Solo) {
                    return null;
                }
            }
        }

        // do not load player 2 in these king of the hill challenges
        if (player == 2 && SingletonBase<GameManager>.Instance.matchSettings.gameMode == GameMode.FootballKoth) {
            if (SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().id == 3 || SingletonBase<GameManager>.Instance.kothChallengeManager.GetKothChallenge().id == 6) {
                return null;
            }
        }

        // Single-player loading passes no Multiplayer object.
        return LoadCar(carID, helmetID, player, ai, spawnPosition, null);
    }

    /// <summary>
    /// Loads, assembles and registers a car; a carID of 0 picks one at random, and the final id is
    /// stored as the active car for player 1 or 2.
    /// </summary>
    protected virtual CarBehavior LoadCar(int carID, int helmetID, int player, bool ai, Vector3 spawnPosition, Multiplayer multiplayer) {

        if (carID == 0) {
            // An AI player 2 or any demo match gets a car weighted by difficulty; otherwise a
            // random car comes from the player's open cars.
            if ((player == 2 && _gman.matchSettings != null && _gman.matchSettings.p2AIOn) ||
                (_gman.matchSettings != null && _gman.matchSettings.demoMode)) {
                carID = RandomCarIdByDifficulty();
            } else {
                var pool = SingletonBase<GameManager>.Instance.PlayerData.openCarIds;
                int[] poolArray = new int[pool.Count];
                pool.CopyTo(poolArray);
                carID = GetRandomCarFromPool(poolArray);
            }
            
        }

        string carName = "Car" + carID;

        // Same assembly as LoadLevel: the children of the "CarsActual" prefab are moved under the
        // "Cars" instance, at most 201 of them.
        GameObject carActualPrefab = (GameObject)Instantiate(Resources.Load("CarsActual/" + carName), spawnPosition, Quaternion.identity);
        GameObject carInstance = (GameObject)Instantiate(Resources.Load("Cars/" + carName), spawnPosition, Quaternion.identity);

        int i = 0;
        while (carActualPrefab.transform.childCount > 0) {
            carActualPrefab.transform.GetChild(0).SetParent(carInstance.transform);
            i++;
            if (i > 200) break;
        }

        // The effect references are read from the first prefab before it is destroyed, and they
        // are handed to the car's behaviour.
        CarEffectObjects carObjects = carActualPrefab.GetComponent<CarEffectObjects>();
        CarBehavior carBehaviour = carInstance.GetComponent<CarBehavior>();
        carBehaviour.HeadLights = carObjects.HeadLights;
        carBehaviour.starEffect = carObjects.starEffect;
        carBehaviour.superStarEffect = carObjects.superStarEffect;
        carBehaviour.starTrail = carObjects.starTrail;
        carBehaviour.superStarTrail = carObjects.superStarTrail;
        carBehaviour.tyreEffects = carObjects.tyreEffects;

        Destroy(carActualPrefab);
        // From here on the variable refers to the car instance itself.
        carActualPrefab = carInstance;

        // Cars are scaled only in football missions, and only when a player scale differs from 1.
        if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == GameMode.FootballMission && (SingletonBase<GameManager>.Instance.matchSettings.p1Scale != 1f || SingletonBase<GameManager>.Instance.matchSettings.p2Scale != 1f)) {
            var bodyParts = carActualPrefab.GetComponentsInChildren<Rigidbody2D>();

            // With useAutoMass on, a Rigidbody2D takes its mass from collider area and density, so
            // the masses are saved and auto mass is turned off before scaling, then restored, to
            // keep the car's weight unchanged.
            float[] masses = new float[bodyParts.Length];
            for (int pi = 0; pi < bodyParts.Length; pi++) {
                masses[pi] = bodyParts[pi].mass;
                bodyParts[pi].useAutoMass = false;
            }

            if (player == 1) {
                carActualPrefab.transform.localScale = Vector3.one * SingletonBase<GameManager>.Instance.matchSettings.p1Scale;
            } else {
                carActualPrefab.transform.localScale = Vector3.one * SingletonBase<GameManager>.Instance.matchSettings.p2Scale;
            }

            for (int pi = 0; pi < bodyParts.Length; pi++) {
                bodyParts[pi].mass = masses[pi];
            }
        }

        // Init runs before InitCar, which receives the player, helmet, AI flag and multiplayer
        // object.
        carBehaviour.Init();

        // A helmetID of 0 is passed on unchanged; -1 means the car's default helmet.
        if (helmetID == 0) {
        } else if (helmetID == -1) {
            helmetID = carBehaviour.defaultHelmet;
        }

        carBehaviour.InitCar(player, helmetID, ai, multiplayer);


        // The car is in the list before CarAdded fires, so listeners already find it there.
        cars.Add(carBehaviour);
        OnCarAdded(carBehaviour);

        if (player == 1) {
            _gman.SetActiveP1Car(carID);
        } else if (player == 2) {
            _gman.SetActiveP2Car(carID);
        }
        return carBehaviour;
    }

    /// <summary>
    /// Picks a uniformly random car from the pool, drawing again while the pick cannot be unlocked
    /// and the pool holds one that can; if none can, the first pick is returned.
    /// </summary>
    protected int GetRandomCarFromPool(int[] pool) {
        int randomId = UnityEngine.Random.Range(0, pool.Length);
        CarBehavior car = _gman.GetCar(pool[randomId]);

        // pick another car if this one isn't unlocked, while the pool holds one that is
        while (car.unlockedBy == UnlockedBy.None && Array.Exists(pool, id => _gman.GetCar(id).unlockedBy != UnlockedBy.None)) {
            randomId = UnityEngine.Random.Range(0, pool.Length);
            car = _gman.GetCar(pool[randomId]);
        }

        return car.id;
    }

    /// <summary>
    /// Picks a random unlockable car with weights that depend on difficulty: the lower settings
    /// favour small cars, 8 is uniform, and 9 and 10 favour large ones.
    /// </summary>
    protected int RandomCarIdByDifficulty() {
        // get unlocked cars
        List<CarBehavior> cars = new List<CarBehavior>();

        foreach (CarBehavior car in StaticDataObjects.Cars) {
            if (car.unlockedBy == UnlockedBy.None) {
                continue;
            }

            cars.Add(car);
        }

        // sorted from smallest to largest
        cars.Sort((a, b) => { return a.size.CompareTo(b.size); });

        // weight cars depending on selected game difficulty
        Func<int, float> HeftyCarWeight;
        
        int difficulty = _currentGameDifficulty;
        
        // fixed difficulty in demo mode
        if (_gman.matchSettings.demoMode) {
            // Demo matches always use the weights of difficulty 6.
            difficulty = 6;
        }

        // For sizes 1 and 3: difficulty 1 gives weights of about 8.33 and 3.13 (small car chosen
        // about 73 percent of the time), difficulty 7 gives 1.67 and 1.25 (about 57 percent), and
        // difficulty 10 gives 4 and 6 (large car 60 percent).
        switch (difficulty) {
            case 1:
                HeftyCarWeight = (size) => 10f / (size + 0.2f);
                break;
            case 2:
                HeftyCarWeight = (size) => 10f / (size + 0.4f);
                break;
            case 3:
                HeftyCarWeight = (size) => 10f / (size + 0.5f);
                break;
            case 4:
                HeftyCarWeight = (size) => 10f / (size + 1.0f);
                break;
            case 5:
                HeftyCarWeight = (size) => 10f / (size + 2.0f);
                break;
            case 6:
                HeftyCarWeight = (size) => 10f / (size + 3.0f);
                break;
            case 7:
                HeftyCarWeight = (size) => 10f / (size + 5.0f);
                break;
            case 8:
                HeftyCarWeight = (size) => { return 1f; };
                break;
            case 9:
                HeftyCarWeight = (size) => 6f + size;
                break;
            case 10:
                HeftyCarWeight = (size) => 3f + size;
                break;
            default:
                HeftyCarWeight = (size) => 10f / (size + 0.2f);
                break;
        }
        
        float total = 0f;
        foreach (CarBehavior car in cars) {
            total += HeftyCarWeight(car.size);
        }

        // Roulette choice: a uniform draw in [0, total] falls into one car's slice of the running
        // sum of weights.
        float randnbr = UnityEngine.Random.Range(0f, total);
        float runtot = 0f;

        int carID = 0;

        foreach (CarBehavior car in cars) {
            runtot += HeftyCarWeight(car.size);

            // With <=, a draw exactly equal to the total still picks the last car.
            if (randnbr <= runtot) {
                carID = car.id;
                break;
            }
        }

        // 0 here means no car was picked, as happens when no car can be unlocked.
        if (carID == 0) {
            Debug.LogError("Error in choosing random car by game difficulty");
        }
        return carID;
    }

    /// <summary>
    /// Fades the car out, takes it out of cars at once and raises CarRemoved, then destroys its
    /// GameObject after 0.7 seconds.
    /// </summary>
    protected virtual void RemoveCar(GameObject car, float delay) {
        CarBehavior carbh = car.GetComponent<CarBehavior>();
        carbh.FadeOut(0.4f, 0.3f);
        cars.Remove(carbh);
        OnCarRemoved(carbh);
        Destroy(car, 0.7f);
    }

    /// <summary>
    /// Ends the round: sets the background screen on player 1's helmet or the whole scene, starts
    /// slow motion and then either schedules a retry for a failed active mission, ends the game, or
    /// schedules the next round.
    /// </summary>
    protected void EndRound(bool gameOver) {
        roundOver = true;

        CarBehavior toView = GetCarByTeam(1);
        if (toView != null) {
            _bgScreenScript.FollowTransform(toView.Helmet.transform);
        } else {
            _bgScreenScript.ViewWholeScene();
        }

        OnGameStateChanged(GameStateEvent.RoundEnded);

        // Slow motion starts before the Invoke calls, and their delays are scaled to match it.
        StartSlowMotion();
        if (gameOver) {
            if (_gman.currentMission != null && _gman.currentMission.active && _gman.currentMission.Failed()) {
                Invoke("Retry", newRoundDelay * slowmotionSpeed);
            } else {
                // EndGame runs at once, while slow motion keeps going.
                EndGame();
            }
        } else {


            if (_gman.currentMission != null && _gman.currentMission.active && _gman.currentMission.Failed()) {
                Invoke("Retry", newRoundDelay * slowmotionSpeed);
            } else {
                Invoke("RestartRound", newRoundDelay * slowmotionSpeed);
            }
        }

        // One of three crowd cheers plays at the end of every round.
        SingletonBase<AudioManager>.Instance.PlayRandomFXOneShot("crowd_cheer", "crowd_cheer2", "crowd_cheer3");
    }

    /// <summary>
    /// Resets the current mission only when it exists and is active.
    /// </summary>
    protected void ResetMission () {
        if (_gman.currentMission == null || !_gman.currentMission.active) {
            return;
        }

        _gman.currentMission.Reset();
    }

    /// <summary>
    /// Rebuilds the whole round: tears down the old level and cars, reloads settings, background
    /// screen, level and background, sets the sudden-death time and places the level camera.
    /// </summary>
    protected virtual void RestartRound() {
        CleanUpScene();

        roundOver = false;
        // Makes the next UpdateBgScreen try to play back the recording once.
        _viewRecording = true;

        _gameTimer = 0;

        OnGameStateChanged(GameStateEvent.RoundStarted);
        // Sets the time scale back to 1 even when the scene is paused, so Start pauses again after
        // this call and Retry unpauses.
        StopSlowMotion();

        _currentGameDifficulty = _gman.PlayerData.gameDifficulty;

        if (!_gman.matchSettings.demoMode) {
            SingletonBase<GameManager>.Instance.EveryplayManager.StartRecording();
        }

        // Round settings are read here, before the mission timer and the sudden-death time depend
        // on them.
        _roundSettings = SingletonBase<GameManager>.Instance.GetCurrentRoundSettings();
        _missionTimerEnabled = _roundSettings.winByTime;
        _missionEndTime = _roundSettings.winTime;

        GameObject[] additionalObjects = null;

        // destroy previous background screen

        UnityEngine.Object.Destroy(_bgScreenObj);
        // The new background screen is built after the old one has been destroyed.
        UnityEngine.Object.Destroy(_bgScreenScript);

        _bgScreenObj = (GameObject)Instantiate(Resources.Load("Scene/BgScreen"), Vector3.zero, Quaternion.identity);
        _bgScreenScript = _bgScreenObj.transform.Find("BgScreenCamera").GetComponent<BgScreen>();

        // LoadLevel sets mapScript and _scoreCounter, which the background, the sudden-death time
        // and the camera setup below all use.
        LoadLevel(SingletonBase<GameManager>.Instance.matchSettings.level);

        _arenaBackgroundScript = LoadLevelBackground(mapScript);

        // The background screen is placed at the position the arena background gives.
        _bgScreenObj.transform.position = _arenaBackgroundScript.GetScreenPosition();

        LoadLevelForeground(mapScript);

        SingletonBase<AudioManager>.Instance.SetEffectFloat("ambientVol", 0f);
        // Sudden-death time priority: the debug override (in debug builds only), then the round
        // settings, then the map, then the game manager's default.
        if (SingletonBase<GameManager>.Instance.overrideSuddenDeathTimeInDebug && Debug.isDebugBuild) {
            _suddenDeathTimer = SingletonBase<GameManager>.Instance.suddenDeathTime;
        } else if (_roundSettings.overrideSuddenDeathTime) {
            _suddenDeathTimer = _roundSettings.suddenDeathTime;
        } else if (mapScript.overrideSuddenDeathTime) {
            _suddenDeathTimer = mapScript.suddenDeathTime;
        } else {
            _suddenDeathTimer = SingletonBase<GameManager>.Instance.suddenDeathTime;
        }

        if (SuddenDeathTimerTick != null) {
            SuddenDeathTimerTick((int)_roundSettings.suddenDeathTime);
        }

        if (additionalObjects != null) {
            foreach (GameObject obj in additionalObjects) {
                if (obj == null) {
                    continue;
                }

                obj.transform.parent = mapScript.gameObject.transform;
                if (LevelMirrored == true) {
                    Transform trans = obj.transform;
                    trans.position = new Vector3(-trans.position.x, trans.position.y, trans.position.z);
                }
            }
        }

        // The camera is detached first so that the positions below are world coordinates.
        _levelCamera.transform.parent = null;
        // Levels with another camera position keep the camera wherever it last was.
        if (mapScript.cameraPosition == LevelCameraPosition.Top) {

            _levelCamera.transform.position = new Vector3(0, _cameraHeight, -10);

        } else if (mapScript.cameraPosition == LevelCameraPosition.Motordrome) {

            _levelCamera.transform.position = new Vector3(0, -_cameraHeight * 0.33f, -10);

        }

        _levelCamera.transform.rotation = Quaternion.identity;

        // The camera becomes a child of the level's "DromeParts" object, searched among its direct
        // children only, so it turns with that part; if there is none, the parent stays null and
        // the camera sits at world (0, 0, -10).
        if (_roundSettings.anchorCameraToRotatingLevel) {
            Transform rotatingPart = null;
            foreach (Transform t in mapScript.transform) {
                if (t.name == "DromeParts") {
                    rotatingPart = t;
                    break;
                }
            }
            _levelCamera.transform.parent = rotatingPart;
            _levelCamera.transform.localPosition = new Vector3(0, 0, -10);
        }
    }

    /// <summary>
    /// Raises GameEnded, lets subclasses update statistics, and logs analytics on the first phase.
    /// </summary>
    protected virtual void EndGame() {
        OnGameStateChanged(GameStateEvent.GameEnded);
        UpdatePlayerStatistics();

        if (SingletonBase<GameManager>.Instance.PlayerData.gamePhase == 0)
        {
            SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.FirstMission,
                new Dictionary<string, string>() { { "Level", mapScript.theme.ToString() }, { "Type", "NewEnd" } });
        }
    }

    /// <summary>
    /// Removes the cars, the level and its background before a new round is built.
    /// </summary>
    private void CleanUpScene() {

        CleanUpCars();

        if (mapScript != null) {
            Destroy(mapScript.gameObject);
            mapScript = null;
        }

        if (_arenaBackgroundScript != null) {
            Destroy(_arenaBackgroundScript.gameObject);
            _arenaBackgroundScript = null;
        }

        if (_arenaForeGroundObj != null) {
            Destroy(_arenaForeGroundObj);
            _arenaBackgroundScript = null;
        }
    }

    /// <summary>
    /// Destroys every car object, then empties the list; destruction is deferred to the end of the
    /// frame by Unity.
    /// </summary>
    protected virtual void CleanUpCars() {
        foreach(CarBehavior car in cars) {
            Destroy(car.gameObject);
        }
        cars.Clear();
    }

    /// <summary>
    /// Drives the background screen camera: one playback of the recording per round, a jump to any
    /// helmet above the level, and otherwise a change of target every 3 seconds; dt is the frame
    /// time with the slow-motion scale removed.
    /// </summary>
    private void UpdateBgScreen(float dt) {

        // When a recording can be shown, the target timer is set to its length, so the cycling
        // starts after playback.
        if (_viewRecording) {
            if (_bgScreenScript.CanShowRecording()) {
                _bgScreenScript.StartPlayback();
                _timeUntilCameraTargetChange = _bgScreenScript.GetRecordingDuration();
            }
            _viewRecording = false;
        }

        // don't update bgscreen unless level is loaded
        if (cars.Count == 0) {
            return;
        }

        // if a player's helmet is above the screen, look at him for a while
        // at the moment only look at the highest helmet
        CarBehavior highestHelmetCar = null;
        // Starting at zero means only helmets above y = 0 can be picked.
        Vector3 highestHelmetPosition = Vector3.zero;

        foreach (CarBehavior car in cars) {
            if (car.Helmet != null) {
                if (car.Helmet.position.y > highestHelmetPosition.y) {
                    highestHelmetPosition = car.Helmet.position;
                    highestHelmetCar = car;
                }
            }
        }

        // A helmet above half the level height is followed, and the timer is held at 1 second each
        // frame, so target cycling resumes 1 second after the helmet drops.
        if (highestHelmetPosition.y > GlobalConstants.LevelHeightInPixels / 2f) {
            _hasPriorityTarget = true;
            _timeUntilCameraTargetChange = 1.0f;
            _bgScreenScript.FollowTransform(highestHelmetCar.Helmet.transform);
        }


        // change target after time runs out
        _timeUntilCameraTargetChange -= dt;
        // Each change adds 3 seconds and moves to the next target.
        if (_timeUntilCameraTargetChange <= 0) {
            _timeUntilCameraTargetChange = 3.0f;
            _cameraTarget += 1;

            // Football cycles between the whole scene and the ball; other modes cycle among the
            // whole scene, player 1's helmet and player 2's helmet.
            if (_gman.matchSettings.gameMode == GameMode.Football) {
                // The score counter is looked up again if it was not found earlier.
                if (_scoreCounter == null) {
                    _scoreCounter = FindObjectOfType<ScoreCounter>();
                }

                if (_cameraTarget > 1) {
                    _cameraTarget = 0;
                }

                if (_cameraTarget == 0) {
                    // wide angle, to see balls and all players
                    _bgScreenScript.ViewWholeScene();
                } else if (_cameraTarget == 1) {
                    // view killerball
                    if (_scoreCounter != null) {
                        GameObject killerBall = _scoreCounter.ball;
                        if (killerBall != null) {
                            _bgScreenScript.FollowTransform(killerBall.transform);
                        }
                    }
                }
            } else {
                if (_cameraTarget > 2) {
                    _cameraTarget = 0;
                }

                if (_cameraTarget == 0) {
                    _bgScreenScript.ViewWholeScene();
                } else if (_cameraTarget == 1) {
                    CarBehavior member = GetCarByTeam(1);
                    if (member != null) {
                        _bgScreenScript.FollowTransform(member.Helmet.transform);
                    }
                } else if (_cameraTarget == 2) {
                    CarBehavior member = GetCarByTeam(2);
                    if (member != null) {
                        _bgScreenScript.FollowTransform(member.Helmet.transform);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first car whose player number equals team, or null when there is none.
    /// </summary>
    private CarBehavior GetCarByTeam(int team) {
        foreach (CarBehavior member in cars) {
            if (member.GetPlayer() == team) {
                return member;
            }
        }

        return null;
    }

    /// <summary>
    /// Dividing by 1/speed is the same as multiplying by speed, so physics keeps the same number of
    /// steps per real second: a base of 0.02 with speed 0.25 gives 0.005.
    /// </summary>
    private void StartSlowMotion() {
        _slowMotionActive = true;
        Time.timeScale = slowmotionSpeed;
        // fixed delta time also affected
        Time.fixedDeltaTime = GlobalConstants.FixedDeltaTime / (1f / slowmotionSpeed);
    }

    /// <summary>
    /// Public so callers outside can bring back normal time, as Back and the prize button do before
    /// leaving the scene.
    /// </summary>
    public void StopSlowMotion() {
        _slowMotionActive = false;
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = GlobalConstants.FixedDeltaTime;
    }


    /// <summary>
    /// Hooks for subclasses: HandleHits runs in each update before the hit flags are cleared, and
    /// UpdatePlayerStatistics runs from EndGame.
    /// </summary>
    protected virtual void HandleHits() { }
    protected virtual void UpdatePlayerStatistics() { }

    /// <summary>
    /// Adds the amount to the daily sports challenge, unless the player is waiting for a new level,
    /// and to the current mission when it is active.
    /// </summary>
    public void IncreaseMissionEndCondition(Mission.EndConditionType type, int amount) {
        GameManager gman = SingletonBase<GameManager>.Instance;
        if (gman.PlayerData.dailySportsChallenge != null && !gman.PlayerData.waitingForNewLevel) {
            gman.PlayerData.dailySportsChallenge.IncreaseConditionTypeBy(type, amount);
        }
        if (gman.currentMission != null && gman.currentMission.active) {
            gman.currentMission.IncreaseConditionTypeBy(type, amount);
        }
    }
    /// <summary>
    /// Passes the value to the active mission and to the current daily challenge; unlike the
    /// increase above, there is no check of waitingForNewLevel here.
    /// </summary>
    public void SetMissionEndConditionUpTo(Mission.EndConditionType type, int amount) {
        GameManager gman = SingletonBase<GameManager>.Instance;
        if (gman.currentMission != null && gman.currentMission.active) {
            gman.currentMission.SetConditionTypeUpTo(type, amount);
        }
        if (gman.CurrentDailyChallenge != null) {
            gman.CurrentDailyChallenge.SetConditionTypeUpTo(type, amount);
        }
    }

}
