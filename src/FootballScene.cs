/*
 * Runs the ball-sport match scene on top of ClassicScene for the plain football, mission and Koth
 * modes. Goals arrive through GoalScored. It raises a per-player flag, slows time to half speed
 * and starts the ball explosion. HandleHits later reads that flag and either ends the game or
 * opens the goal menu, and ReloadGameAfterGoal clears the balls and restarts the round. Update
 * drives the sudden-death ball stream from gameTime, and the mission and Koth timers from the
 * inherited _gameTimer. RestartRound applies mission or Koth rules to the shared _scoreCounter,
 * and GetSpawnPointForCar finds a free spot whenever cars are loaded or respawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FootballScene : ClassicScene
{
    /// <summary>
    /// Crowd ambience source. HandleFootballSoundReset fetches it, or adds it to this GameObject,
    /// and restarts it on every round restart.
    /// </summary>
    protected AudioSource _crowdLoop;

    /// <summary>
    /// Pending-goal flags. A GoalScored* method sets the scorer's flag, and the HandleHits* method
    /// for the current mode consumes it and clears it again, so each goal is handled once.
    /// </summary>
    protected bool _p1Goal, _p2Goal;

    /// <summary>
    /// Goals set this to -10, so after a goal the 12-second sudden-death threshold is only reached
    /// 22 seconds later.
    /// </summary>
    private float gameTime; // track time of game, used for the sudden death trigger and the mission timer
    /// <summary>
    /// Switched on once gameTime passes 20 s outside immediate sudden death, and switched off again
    /// once crowdSingTime passes 18 s.
    /// </summary>
    private bool crowdSinging;
    private bool suddenDeathStarted;
    private bool suddenDeathAlarmStarted;
    private float crowdSingTime;

    /// <summary>
    /// Handles for the goal coroutines, kept so Retry and ReloadGameAfterGoal can stop them before
    /// a new round starts.
    /// </summary>
    protected Coroutine _explodeWithDelayRoutine;
    protected Coroutine _hideBallWithDelayRoutine;
    /// <summary>
    /// Trophies picked up this round. CollectItem raises it and Retry zeroes it. In Koth it becomes
    /// the score unless the challenge scores by time.
    /// </summary>
    public int itemsCollected;

    /// <summary>
    /// Wall-clock timestamps used only for analytics. EndGame measures round length from
    /// _roundStartTime. The time to each goal is measured from _ballSpawnTime, which is reset after
    /// every goal.
    /// </summary>
    private DateTime _roundStartTime;
    private DateTime _ballSpawnTime;

    private Vector3[] spawnOffsets;

    /// <summary>
    /// Seconds between sudden-death balls after the first. Update lowers it to 0.8 when sudden
    /// death is active from the start.
    /// </summary>
    private float SuddenDeathBallInterval = 1f;
    /// <summary>
    /// Cap on live sudden-death balls. Update counts the non-null list entries against it and halts
    /// spawning once it is reached.
    /// </summary>
    private int maxNumberOfSuddenDeathBalls = 10;

    protected static int adCounter = 1;

    /// <summary>
    /// One side's car choice, helmet, player index, AI flag and spawn position, filled in by
    /// SetCars.
    /// </summary>
    private class carsettings
    {
        public int car;
        public int helmet;
        public int player;
        public bool ai;
        public Vector3 spawn;

    }
    
    carsettings car1set;
    carsettings car2set;

    /// <summary>
    /// Extra cars made by DuplicateCar and removed by DestroyCarDoubles. Each call overwrites the
    /// field, so only the latest duplicate per side is held here.
    /// </summary>
    GameObject car1dup;
    GameObject car2dup;

    private bool initDuplicates = true;

    private GameUI _gameUI;

    private bool lateInit = true;

    /// <summary>
    /// Set when player one reaches matchLength in a normal or mission match. Cleared by Retry.
    /// </summary>
    [HideInInspector]
    public bool player1Won;

    /// <summary>
    /// Number of extra opponents spawned in fall-means-losing play. Update compares it with the
    /// elapsed time divided by five.
    /// </summary>
    private int spawnedEnemies;

    /// <summary>
    /// Demo mode is cleared before base.OnEnable runs, and both scores start at zero. The GameUI
    /// found here is cached for Update, EndGame and CollectItem.
    /// </summary>
    protected override void OnEnable()
    {
        GameManager.Instance.matchSettings.demoMode = false;
        base.OnEnable();
        GameManager.Instance.footballScore1 = 0;
        GameManager.Instance.footballScore2 = 0;
        _gameUI = FindObjectOfType<GameUI>();
        GameManager.Instance.gameEnded = false;

    }

    /// <summary>
    /// Each frame advances gameTime and runs the sudden-death schedule, then the mission,
    /// enemy-spawn and Koth timers. The timers are skipped while the game has ended or the goal
    /// menu is open.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        gameTime += Time.deltaTime;

        if ((_gman.matchSettings.gameMode == Utils.GameMode.Football
          || _gman.matchSettings.gameMode == Utils.GameMode.FootballMission
          || _gman.matchSettings.gameMode == Utils.GameMode.FootballKoth) && _scoreCounter.useSuddenDeath)
        {
            // Ended balls are destroyed, but their slots stay in the list as null, so only
            // non-null entries count as live balls.
            int maxspawned = 0;
            if (_scoreCounter.spawnedSuddenDeathBalls != null)
            {
                for (int i = 0; i < _scoreCounter.spawnedSuddenDeathBalls.Count; i++)
                {
                    if (_scoreCounter.spawnedSuddenDeathBalls[i] != null)
                    {
                        maxspawned++;
                    }
                }
            }

            // At the cap, clearing suddenDeathStarted is what ends the loop in
            // SpawnSuddenDeathBalls, which runs only while that flag is set. If the live count
            // later drops below the cap, the branches below can start spawning again.
            if (maxspawned >= maxNumberOfSuddenDeathBalls)
            {
                StopCoroutine(SpawnSuddenDeathBalls());
                suddenDeathStarted = false;
            }
            else if (!_scoreCounter.suddenDeathNow)
            {
                if (gameTime > 20f && !crowdSinging)
                {
                    crowdSinging = true;
                }
                if (gameTime > 12f && !suddenDeathStarted)
                {
                    suddenDeathStarted = true;
                    StartCoroutine(SpawnSuddenDeathBalls());
                }
                if (gameTime > 15f && !suddenDeathAlarmStarted)
                {
                    if (_scoreCounter.ballLauncher != null && this._scoreCounter.gameObject.activeInHierarchy)
                        AudioManager.Instance.FXPlayOneShot("Sudden_Death_Counter", 1f, 1f, 0f, false);

                    suddenDeathAlarmStarted = true;
                }
            }
            else
            {
                // Sudden death from the start, as set by SuddenDeathImmediately. The launcher is
                // sped up, the interval drops to 0.8 s and spawning begins at once. The alarm
                // waits until gameTime passes 3 s.
                if (!suddenDeathStarted && _scoreCounter.ballLauncher != null)
                {
                    _scoreCounter.ballLauncher.GetComponent<BallLauncher>().SpeedUpSuddenDeath();
                    SuddenDeathBallInterval = 0.8f;

                    StartCoroutine(SpawnSuddenDeathBalls());
                    suddenDeathStarted = true;
                }
                if (!suddenDeathAlarmStarted && suddenDeathStarted && gameTime > 3f)
                {
                    suddenDeathAlarmStarted = true;
                    if (_scoreCounter.ballLauncher != null && this._scoreCounter.gameObject.activeInHierarchy)
                        AudioManager.Instance.FXPlayOneShot("Sudden_Death_Counter", 1f, 1f, 0f, false);
                }
            }
            
        }

        // The singing phase ends once crowdSingTime passes 18 s. Both values then reset, so the
        // branch above can switch it on again.
        if (crowdSinging)
        {
            crowdSingTime += Time.deltaTime;
            if (crowdSingTime > 18f)
            {
                crowdSinging = false;
                crowdSingTime = 0;
            }
        }

        // Everything below is skipped while the game is over or the goal menu is showing, so the
        // timer checks do not run during those screens.
        if (GameManager.Instance.gameEnded || _gameUI.GoalMenu.activeSelf)
            return;

        // Mission countdown. The HUD shows the seconds left, and once _gameTimer passes the
        // mission timer the mission settings decide who scores. With a CollectItems condition,
        // LoseAfterTime scores for player two and WinAfterTime for player one. With ProtectGoal,
        // WinAfterTime also adds one to that condition's progress before player one scores.
        if (GameManager.Instance.matchSettings.timer > 0
                      && GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission)
        {
            _gameUI._hudUiScript.UpdateTime(GameManager.Instance.matchSettings.timer - _gameTimer, false);
            if (_gameTimer > GameManager.Instance.matchSettings.timer)
            {
                foreach (Serializer.Mission.EndCondition e in GameManager.Instance.CurrentSportsMission.endConditions)
                {
                    if (e.type == Serializer.Mission.EndConditionType.CollectItems)
                    {
                        foreach (Serializer.Mission.MissionSetting m in GameManager.Instance.CurrentSportsMission.missionSettings)
                        {
                            if (m.type == Serializer.Mission.MissionSettingType.LoseAfterTime)
                            {
                                _scoreCounter.ScoreForPlayer((int)ScoreCounter.Player.TWO);
                            }
                            else if (m.type == Serializer.Mission.MissionSettingType.WinAfterTime)
                            {
                                _scoreCounter.ScoreForPlayer((int)ScoreCounter.Player.ONE);
                            }
                        }
                    }
                    else if (e.type == Serializer.Mission.EndConditionType.ProtectGoal)
                    {
                        foreach (Serializer.Mission.MissionSetting m in GameManager.Instance.CurrentSportsMission.missionSettings)
                        {
                            if (m.type == Serializer.Mission.MissionSettingType.LoseAfterTime)
                            {
                                _scoreCounter.ScoreForPlayer((int)ScoreCounter.Player.TWO);
                            }
                            else if (m.type == Serializer.Mission.MissionSettingType.WinAfterTime)
                            {
                                GameManager.Instance.CurrentSportsMission.IncreaseConditionTypeBy(Serializer.Mission.EndConditionType.ProtectGoal, 1);
                                _scoreCounter.ScoreForPlayer((int)ScoreCounter.Player.ONE);
                            }
                        }
                    }
                }
            }
        }

        // In fall-means-losing play, one more opponent joins each time the whole number of
        // five-second periods changes. For example, at _gameTimer 10.2 that number is 2; with
        // spawnedEnemies at 1 it becomes 2, and one car is loaded at a free spot near player two's
        // spawn.
        if (_scoreCounter.fallMeansLosing && (int)(_gameTimer/5f) != spawnedEnemies)
        {
            spawnedEnemies++;
            {
                LoadCar(_gman.matchSettings.p2Car, -1, (int)ScoreCounter.Player.TWO, _gman.matchSettings.p2AIOn, GetSpawnPointForCar(mapScript.SpawnPositionP2, (int)ScoreCounter.Player.TWO));
            }
        }
        
        // Koth timing, also run for any score-by-time challenge. Time-scored runs show the elapsed
        // time counting up; the others show the countdown with the last argument true. When a
        // countdown challenge runs out, player one is scored for with the second argument set.
        if ((GameManager.Instance.matchSettings.timer > 0
                      && GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballKoth) || _scoreCounter.scoreIsTime)
        {
            if (_scoreCounter.scoreIsTime)
            {
                _gameUI._hudUiScript.UpdateTime(_gameTimer, false);
            }
            else
            {
                _gameUI._hudUiScript.UpdateTime(GameManager.Instance.matchSettings.timer - _gameTimer, true);
            }
            
            if (_gameTimer > GameManager.Instance.matchSettings.timer && !_scoreCounter.scoreIsTime)
            {
                _scoreCounter.ScoreForPlayer((int)ScoreCounter.Player.ONE, true);
            }
        }
    }

    /// <summary>
    /// Resets round-level state for another attempt. In the football modes every live sudden-death
    /// ball is destroyed before base.Retry, then the goal coroutines are stopped and the
    /// sudden-death flags cleared. gameTime is zeroed in every mode.
    /// </summary>
    public override void Retry()
    {
        GameManager.Instance.gameEnded = false;
        itemsCollected = 0;
        player1Won = false;
        if (_gman.matchSettings.gameMode == Utils.GameMode.FootballMission)
            _gman.CurrentSportsMission.Reset();

        if (_gman.matchSettings.gameMode == Utils.GameMode.Football
             || _gman.matchSettings.gameMode == Utils.GameMode.FootballMission
         || _gman.matchSettings.gameMode == Utils.GameMode.FootballKoth)
        {
            StopCoroutine(SpawnSuddenDeathBalls());
            for (int i = 0; i < _scoreCounter.spawnedSuddenDeathBalls.Count; i++)
            {
                if (_scoreCounter.spawnedSuddenDeathBalls[i] != null)
                {
                    Destroy(_scoreCounter.spawnedSuddenDeathBalls[i]);
                    _scoreCounter.spawnedSuddenDeathBalls[i] = null;
                }
            }
            base.Retry();
            if (_explodeWithDelayRoutine != null)
            {
                StopCoroutine(_explodeWithDelayRoutine);
            }
            if (_hideBallWithDelayRoutine != null)
            {
                StopCoroutine(_hideBallWithDelayRoutine);
            }
            suddenDeathStarted = false;
            suddenDeathAlarmStarted = false;
        }
        gameTime = 0;
    }

    /// <summary>
    /// Empties the launcher's queue and destroys all sudden-death balls. Their slots are set to
    /// null rather than removed, which Update relies on when it counts live balls.
    /// </summary>
    public void CleanOldBalls()
    {
        StopCoroutine(SpawnSuddenDeathBalls());
        if (_scoreCounter.ballLauncher != null)
            _scoreCounter.ballLauncher.GetComponent<BallLauncher>().ClearQueue();
        for (int i = 0; i < _scoreCounter.spawnedSuddenDeathBalls.Count; i++)
        {
            if (_scoreCounter.spawnedSuddenDeathBalls[i] != null)
            {
                Destroy(_scoreCounter.spawnedSuddenDeathBalls[i]);
                _scoreCounter.spawnedSuddenDeathBalls[i] = null;
            }
        }
    }

    /// <summary>
    /// Continues the match after a goal that did not end it. Balls are cleared before the round
    /// restarts, the goal coroutines are stopped and the sudden-death schedule restarts from
    /// gameTime 0. The goal menu is hidden after the stars are refreshed, and in two-versus-two
    /// games one extra car per side is created again.
    /// </summary>
    public void ReloadGameAfterGoal()
    {
        CleanOldBalls();
        OnGameStateChanged(GameStateEvent.GameStarted);

        RestartRound();
        if (_paused)
            Unpause();

        if (_explodeWithDelayRoutine != null)
        {
            StopCoroutine(_explodeWithDelayRoutine);
        }
        if (_hideBallWithDelayRoutine != null)
        {
            StopCoroutine(_hideBallWithDelayRoutine);
        }
        suddenDeathStarted = false;
        suddenDeathAlarmStarted = false;
        gameTime = 0;
        GameUI GameUI = FindObjectOfType<GameUI>();
        GameUI.blockBackButton = false;
        GameUI.panelFootballModeUI.GetComponent<FootballModeUI>().SetStarsBasedOnScore();
        GameUI.GoalMenu.SetActive(false);
        if (GameManager.Instance.currentGameType == GameManager.GameType.TwoVSTwo)
            CreateCarDoubles();
    }

    /// <summary>
    /// When fall-means-losing is on and player one's car falls, player two scores and the enemy
    /// counter restarts. Any fallen car is replaced. The player index is read and the respawn
    /// started before RemoveCar destroys the object.
    /// </summary>
    public virtual void CarOutOfBounds(Transform car)
    {
        if (_scoreCounter.fallMeansLosing && car.GetComponent<CarBehavior>().GetPlayer() == (int)ScoreCounter.Player.ONE)
        {
            _scoreCounter.ScoreForPlayer((int)ScoreCounter.Player.TWO);
            spawnedEnemies = 0;
        }

        StartCoroutine(TryToSpawn(car.GetComponent<CarBehavior>().GetPlayer()));
        RemoveCar(car.gameObject);
    }

    /// <summary>
    /// Drops the car from the cars list, raises OnCarRemoved and destroys the object at once.
    /// </summary>
    protected override void RemoveCar(GameObject car, float delay = 0)
    {
        CarBehavior cBehav = car.GetComponent<CarBehavior>();
        cars.Remove(cBehav);
        OnCarRemoved(cBehav);
        Destroy(car);
    }

    /// <summary>
    /// On top of the base restart, resets the enemy counter and applies mission or Koth rules for
    /// the current mode. It also restarts both analytics clocks and the music and crowd sound.
    /// </summary>
    protected override void RestartRound()
    {
        base.RestartRound();
        spawnedEnemies = 0;
        if (_gman.matchSettings.gameMode == Utils.GameMode.FootballMission)
            SetupMission();
        if (_gman.matchSettings.gameMode == Utils.GameMode.FootballKoth)
            SetupKoth();
        _roundStartTime = DateTime.Now;
        _ballSpawnTime = DateTime.Now;
        HandleFootballSoundReset();
    }

    /// <summary>
    /// Switches the music to the map theme and starts the looping crowd clip at 0.8 volume, adding
    /// an AudioSource first when the GameObject has none. Output goes to the first mixer group
    /// whose name matches CarEngine.
    /// </summary>
    protected void HandleFootballSoundReset()
    {
        string sfxPath = AudioManager.Instance.basicMusicFile;
        AudioManager.Instance.ChangeMusicTo(mapScript.theme);

        _crowdLoop = GetComponent<AudioSource>();
        if (_crowdLoop == null)
        {
            this.gameObject.AddComponent<AudioSource>();
            _crowdLoop = GetComponent<AudioSource>();
        }
        _crowdLoop.clip = AudioManager.Instance.GetAudioClip("Crowd_BasicLoop");
        _crowdLoop.volume = 0.8f;
        _crowdLoop.loop = true;
        _crowdLoop.playOnAwake = false;
        _crowdLoop.outputAudioMixerGroup = AudioManager.Instance.audioMixer.FindMatchingGroups("CarEngine")[0];
        _crowdLoop.Play();
    }

    /// <summary>
    /// Result handling for plain football. Reaching matchLength ends the game and logs an analytics
    /// event keyed by player one's car, with value 1 for a win and 0 for a loss; otherwise the goal
    /// menu is prepared. For example, with matchLength 3, player one's third goal ends the match.
    /// </summary>
    private void HandleHitsFootball()
    {
        if (_p1Goal)
        {
            bool maxGoalsReached = false;
            if (GameManager.Instance.footballScore1 >= GameManager.Instance.matchLength)
            {
                maxGoalsReached = true;
                player1Won = true;
                var carName = _gman.GetCar(_gman.ActiveP1Car).nameKey;
                AnalyticsController.Event("Car " + carName, new[] { "Game", "Ended" }, new Dictionary<string, string>() {
                            { "value", "1"},
                            });
                EndGame();
            }
            else
            {
                GameUI GameUI = FindObjectOfType<GameUI>();
                // The goal menu halts play only when continuous matches are switched off (stored
                // as -1) or in mission mode. It opens 0.25 s later through Invoke, which runs on
                // scaled time, so at the half speed set on a goal this takes about 0.5 real
                // seconds.
                if (PlayerPrefs.GetInt("ContinousMatchesEnabled") == -1 || GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission)
                {
                    var ui = GameUI.GetComponent<GameUI>();

                    ui.panel1PControls.SetActive(false);
                    ui.panel2PControls.SetActive(false);

                    Invoke("ActivateGoalMenu", 0.25f);

                    ui.blockBackButton = true;
                }

                Text text = GameUI.GoalMenu.transform.Find("GoalText").GetComponent<Text>();
                text.color = new Color(0.2627451f, 0.654902f, 0.9725491f);
                // Random banner text is used only against an AI opponent; otherwise the label
                // keeps its current key.
                if (GameManager.Instance.matchSettings.p2AIOn)
                {
                    SetRandomGoalText(1);
                }

				// The replay option is hidden unless EveryplayEnabled is stored as a positive
				// number. A missing key or 0 passes the first check, and a negative value passes
				// the second.
				if (PlayerPrefs.GetInt("EveryplayEnabled", 0) == 0 || PlayerPrefs.GetInt("EveryplayEnabled", -1) < 0)
				{
					Debug.Log("Disabling Replay UI");
					var labelText = GameUI.GoalMenu.transform.Find("WatchReplayText").GetComponent<Text>();
					if (labelText != null)
					{
						labelText.color = new Color(1, 1, 1, 0);
					}

					GameUI.GoalMenu.transform.Find("Buttons").transform.Find("WatchReplay").gameObject.SetActive(false);
				}
			}

            // player1Won is reassigned after OnPlayerScored, so it stays true only if this goal
            // finished the match.
            OnPlayerScored(1, GameManager.Instance.footballScore1, maxGoalsReached);

            player1Won = maxGoalsReached;

            _p1Goal = false;
        }
        else if (_p2Goal)
        {
            // Player two's branch mirrors player one's, but a final goal here leaves player1Won as
            // it is and logs value 0.
            bool maxGoalsReached = false;
            if (GameManager.Instance.footballScore2 >= GameManager.Instance.matchLength)
            {
                maxGoalsReached = true;
                var carName = _gman.GetCar(_gman.ActiveP1Car).nameKey;
                AnalyticsController.Event("Car " + carName, new[] { "Game", "Ended" }, new Dictionary<string, string>() {
                            { "value", "0"},
                            });
                EndGame();
            }
            else
            {
                GameUI GameUI = FindObjectOfType<GameUI>();
                if (PlayerPrefs.GetInt("ContinousMatchesEnabled") == -1 || GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission)
                {
                    var ui = GameUI.GetComponent<GameUI>();

                    ui.panel1PControls.SetActive(false);
                    ui.panel2PControls.SetActive(false);

                    Invoke("ActivateGoalMenu", 0.25f);

                    ui.blockBackButton = true;
                }

                Text text = GameUI.GoalMenu.transform.Find("GoalText").GetComponent<Text>();
                text.color = new Color(1, 44 / 255.0f, 51 / 255.0f);

                if (GameManager.Instance.matchSettings.p2AIOn)
                {
                    SetRandomGoalText(2);
                }

                Debug.Log("PlayerPrefs: " + PlayerPrefs.GetInt("EveryplayEnabled"));
				if (PlayerPrefs.GetInt("EveryplayEnabled", 0) == 0 || PlayerPrefs.GetInt("EveryplayEnabled", -1) < 0)
				{
					Debug.Log("Disabling Replay UI");
					var labelText = GameUI.GoalMenu.transform.Find("WatchReplayText").GetComponent<Text>();
					if (labelText != null)
					{
						labelText.color = new Color(1, 1, 1, 0);
					}

					GameUI.GoalMenu.transform.Find("Buttons").transform.Find("WatchReplay").gameObject.SetActive(false);
				}
			}

            OnPlayerScored(2, GameManager.Instance.footballScore2, maxGoalsReached);

            _p2Goal = false;
        }
    }

    /// <summary>
    /// Sets the goal banner to a random localisation key: one of five when player one scored, one
    /// of three for player two. Random.Range with ints excludes the upper bound, so every index
    /// drawn is valid.
    /// </summary>
    private void SetRandomGoalText(int player)
    {
        GameUI GameUI = FindObjectOfType<GameUI>();
        string goal_text = string.Empty;

        if (player == 1)
        {
            string[] options = new string[]{
            "nice_goal",
            "great_shot",
            "wow",
            "awesome",
            "goal"
        };

            int optionIndex = UnityEngine.Random.Range(0, options.Length);
            goal_text = options[optionIndex];

        }
        else
        {
            string[] options = new string[]{
            "goal",
            "red_scores",
            "whoops"
        };

            int optionIndex = UnityEngine.Random.Range(0, options.Length);
            goal_text = options[optionIndex];
        }

        GameUI.GoalMenu.transform.Find("GoalText").GetComponent<LocalizedLabel>().SetKey(goal_text);
    }

    /// <summary>
    /// Target of the delayed Invoke in HandleHitsFootball. It looks GameUI up again rather than
    /// using the cached field.
    /// </summary>
    private void ActivateGoalMenu()
    {
        GameUI GameUI = FindObjectOfType<GameUI>();
        GameUI.GoalMenu.SetActive(true);
    }

    /// <summary>
    /// Mission variant of result handling. The goal menu opens at once instead of after a delay,
    /// and the banner text is always randomised. Winning against the AI adds one to the
    /// FootballWinMatches condition, plus one to FootballFlawlessVictory when player two never
    /// scored.
    /// </summary>
    private void HandleHitsFootballMission()
    {


        if (_p1Goal)
        {
            bool maxGoalsReached = false;
            if (GameManager.Instance.footballScore1 >= GameManager.Instance.matchLength)
            {
                maxGoalsReached = true;
                player1Won = true;
                //Mission
                {
                    if (GameManager.Instance.matchSettings.p2AIOn)
                    {
                        IncreaseMissionEndCondition(Serializer.Mission.EndConditionType.FootballWinMatches, 1);
                        if (GameManager.Instance.footballScore2 == 0)
                        {
                            IncreaseMissionEndCondition(Serializer.Mission.EndConditionType.FootballFlawlessVictory, 1);
                        }
                    }
                }
                var carName = _gman.GetCar(_gman.ActiveP1Car).nameKey;
                AnalyticsController.Event("Car " + carName, new[] { "Game", "Ended" }, new Dictionary<string, string>() {
                            { "value", "1"},
                            });
                EndGame();
            }
            else
            {
                GameUI GameUI = FindObjectOfType<GameUI>();
                if (PlayerPrefs.GetInt("ContinousMatchesEnabled") == -1 || GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission)
                {
                    GameUI.GoalMenu.SetActive(true);
                    GameUI.panel1PControls.SetActive(false);
                    GameUI.panel2PControls.SetActive(false);
                    GameUI.blockBackButton = true;
                }

                Text text = GameUI.GoalMenu.transform.Find("GoalText").GetComponent<Text>();
                text.color = new Color(0.2627451f, 0.654902f, 0.9725491f);

                SetRandomGoalText(1);

                Debug.Log("PlayerPrefs: " + PlayerPrefs.GetInt("EveryplayEnabled"));
				if (PlayerPrefs.GetInt("EveryplayEnabled", 0) == 0 || PlayerPrefs.GetInt("EveryplayEnabled", -1) < 0)
				{
					Debug.Log("Disabling Replay UI");
					var labelText = GameUI.GoalMenu.transform.Find("WatchReplayText").GetComponent<Text>();
					if (labelText != null)
					{
						labelText.color = new Color(1, 1, 1, 0);
					}

					GameUI.GoalMenu.transform.Find("Buttons").transform.Find("WatchReplay").gameObject.SetActive(false);
				}


			}

            OnPlayerScored(1, GameManager.Instance.footballScore1, maxGoalsReached);

            _p1Goal = false;
        }
        else if (_p2Goal)
        {
            bool maxGoalsReached = false;
            if (GameManager.Instance.footballScore2 >= GameManager.Instance.matchLength)
            {
                maxGoalsReached = true;
                var carName = _gman.GetCar(_gman.ActiveP1Car).nameKey;
                AnalyticsController.Event("Car " + carName, new[] { "Game", "Ended" }, new Dictionary<string, string>() {
                            { "value", "0"},
                            });
                // A mission loss resets the mission's progress before the game ends.
                _gman.CurrentSportsMission.Reset();
                EndGame();
            }
            else
            {
                // Conceding even one goal loses the mission when it has a FootballFlawlessVictory
                // end condition or a LoseIfOpponentScores setting. For example, with matchLength 5
                // and such a rule, the opponent's first goal ends the game.
                bool loseWithMaxGoals = false;
                for (int x = 0; x < _gman.CurrentSportsMission.endConditions.Length; x++)
                {
                    if (_gman.CurrentSportsMission.endConditions[x].type == Serializer.Mission.EndConditionType.FootballFlawlessVictory)
                    {
                        loseWithMaxGoals = true;
                        break;
                    }
                }

                foreach (Serializer.Mission.MissionSetting m in _gman.CurrentSportsMission.missionSettings)
                {
                    if (m.type == Serializer.Mission.MissionSettingType.LoseIfOpponentScores)
                    {
                        loseWithMaxGoals = true;
                        break;
                    }
                }


                if (loseWithMaxGoals)
                {
                    maxGoalsReached = true;
                    _gman.CurrentSportsMission.Reset();
                    EndGame();
                }
                else
                {

                    GameUI GameUI = FindObjectOfType<GameUI>();
                    if (PlayerPrefs.GetInt("ContinousMatchesEnabled") == -1 || GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission)
                    {
                        GameUI.GoalMenu.SetActive(true);
                        GameUI.panel1PControls.SetActive(false);
                        GameUI.panel2PControls.SetActive(false);
                        GameUI.blockBackButton = true;
                    }

                    Text text = GameUI.GoalMenu.transform.Find("GoalText").GetComponent<Text>();
                    text.color = new Color(1, 44 / 255.0f, 51 / 255.0f);

                    SetRandomGoalText(2);

                    Debug.Log("PlayerPrefs: " + PlayerPrefs.GetInt("EveryplayEnabled"));
					if (PlayerPrefs.GetInt("EveryplayEnabled", 0) == 0 || PlayerPrefs.GetInt("EveryplayEnabled", -1) < 0)
					{
						Debug.Log("Disabling Replay UI");
						var labelText = GameUI.GoalMenu.transform.Find("WatchReplayText").GetComponent<Text>();
						if (labelText != null)
						{
							labelText.color = new Color(1, 1, 1, 0);
						}
						
						GameUI.GoalMenu.transform.Find("Buttons").transform.Find("WatchReplay").gameObject.SetActive(false);
					}
				}
			}

            OnPlayerScored(2, GameManager.Instance.footballScore2, maxGoalsReached);

            _p2Goal = false;
        }
    }

    /// <summary>
    /// Koth runs end on any goal from either side. The score is itemsCollected, or the elapsed time
    /// in hundredths when the challenge scores by time; for example 12.345 s becomes 1234. A better
    /// result can award star rewards, replace the current score and update the stored high score
    /// and the leaderboard.
    /// </summary>
    private void HandleHitsFootballKoth()
    {
        if (_p1Goal || _p2Goal)
        {
            var challenge = GameManager.Instance.kothChallengeManager.GetKothChallenge();
            GameManager.Instance.oldKothScore = GameManager.Instance.PlayerData.currentKothScore;
            int newScore = itemsCollected;
            if (challenge.scoreIsTime)
            {
                newScore = (int)(_gameTimer*100);
            }
            _gman.EveryplayManager.metadata.kothScore = newScore;

            // Star rewards apply when the new result is better and earns a different star count.
            // The gain is added to the league, and for each gained star one still-unawarded reward
            // type is drawn at random and removed from the pool. For example, going from one to
            // three stars with tickets, coins and upgrades all unawarded flags two of the three.
            if (challenge.isBetterThan(newScore, GameManager.Instance.PlayerData.currentKothScore))
            {
                if (challenge.getStars(GameManager.Instance.PlayerData.currentKothScore) != challenge.getStars(newScore))
                {
                    if (!_gman.PlayerData.kothCoins || !_gman.PlayerData.kothTickets || !_gman.PlayerData.kothUpgradePoints)
                    {
                        int numStars = challenge.getStars(newScore) - challenge.getStars(GameManager.Instance.PlayerData.currentKothScore);
                        SingletonBase<LeagueManager>.Instance.AddStar(true, numStars);
                        List<string> unawardedRewards = new List<string>();
                        if (!_gman.PlayerData.kothTickets)
                        {
                            unawardedRewards.Add("tickets");
                        }
                        if (!_gman.PlayerData.kothCoins)
                        {
                            unawardedRewards.Add("coins");
                        }
                        if (!_gman.PlayerData.kothUpgradePoints)
                        {
                            unawardedRewards.Add("upgrades");
                        }
                        while (numStars > 0)
                        {
                            int index = UnityEngine.Random.Range(0, unawardedRewards.Count);
                            if (unawardedRewards[index] == "tickets")
                            {
                                GameManager.Instance.kothChallengeManager.AwardTickets = true;
                            }
                            else if (unawardedRewards[index] == "coins")
                            {
                                GameManager.Instance.kothChallengeManager.AwardCoins = true;
                            }
                            else
                            {
                                GameManager.Instance.kothChallengeManager.AwardUpgradePoints = true;
                            }
                            unawardedRewards.RemoveAt(index);
                            numStars--;
                        }
                    }
                }
            }
            // A stored score of -1 or lower counts as no score yet, so the first result is kept.
            // The per-challenge high score and the leaderboard report change only when there is no
            // entry yet or the new score beats it.
            if (GameManager.Instance.PlayerData.currentKothScore <= -1 ||
                challenge.isBetterThan(newScore, GameManager.Instance.PlayerData.currentKothScore))
            {
                GameManager.Instance.PlayerData.currentKothScore = newScore;
                if (!GameManager.Instance.PlayerData.kothHighScores.ContainsKey(challenge.id))
                {
                    GameManager.Instance.PlayerData.kothHighScores.Add(challenge.id, newScore);
                    GameManager.Instance.GetLeaderBoard.ReportScore(newScore, challenge.leaderboardIdAndroid);
                }
                else
                {
                    if (challenge.isBetterThan(newScore, GameManager.Instance.PlayerData.kothHighScores[challenge.id]))
                    {
                        GameManager.Instance.PlayerData.kothHighScores[challenge.id] = newScore;
                        GameManager.Instance.GetLeaderBoard.ReportScore(newScore, challenge.leaderboardIdAndroid);
                    }
                }
            }
            EndGame();

            // Reported as a final score for player one whichever side scored, and both flags are
            // then cleared.
            OnPlayerScored(1, GameManager.Instance.footballScore1, true);
            _p2Goal = false;
            _p1Goal = false;
        }
    }

    /// <summary>
    /// Routes pending goals to the handler for the current mode; other modes leave the flags
    /// untouched.
    /// </summary>
    protected override void HandleHits()
    {
        if (_gman.matchSettings.gameMode == Utils.GameMode.Football)
        {
            HandleHitsFootball();
        }
        else if (_gman.matchSettings.gameMode == Utils.GameMode.FootballMission)
        {
            HandleHitsFootballMission();
        }
        else if (_gman.matchSettings.gameMode == Utils.GameMode.FootballKoth)
        {
            HandleHitsFootballKoth();
        }
    }

    /// <summary>
    /// Marks the game as ended before base.EndGame, which also stops Update's timers and
    /// CollectItem. Sudden death is switched off, recording stops with a 0.3 argument, and the
    /// round length in seconds goes to analytics.
    /// </summary>
    protected override void EndGame()
    {
        _scoreCounter.suddenDeathNow = false;
        GameManager.Instance.gameEnded = true;
        _gameUI.blockBackButton = true;
        base.EndGame();

        GameManager.Instance.EveryplayManager.StopRecording(0.3f);

        TimeSpan duration = DateTime.Now-_roundStartTime;
        AnalyticsController.Event("RoundTime", new[] { "Round" }, new Dictionary<string, string>() {
                            { "value", duration.TotalSeconds.ToString() }
                            });
    }

    protected virtual void ShowInterstitial()
    {
        
    }

    /// <summary>
    /// Returns initialPoint when no car, helmet, floating vehicle, ball or level collider lies
    /// within radius 30 of it. Otherwise it probes four heights per column, then moves 15 units
    /// right for player one or left for player two and grows the vertical step by 3. The probes run
    /// y 0, 15, 30, 45, then x ±15 with y 0, 18, 36, 54, and so on. After 200 passes, or for any
    /// other player index, it returns the origin.
    /// </summary>
    private Vector3 GetSpawnPointForCar(Vector3 initialPoint, int player)
    {
        Vector3 newPoint = initialPoint;
        int layerMask = (1 << LayerMask.NameToLayer("Cars"))
                      | (1 << LayerMask.NameToLayer("Helmets"))
                      | (1 << LayerMask.NameToLayer("FloatingVehicle"))
                      | (1 << LayerMask.NameToLayer("Football"))
                      | (1 << LayerMask.NameToLayer("Level"));

        var cols = Physics2D.OverlapCircleAll(newPoint, 30f, layerMask);
        if (cols.Length == 0)
        {
            return newPoint;
        }
        else
        {
            if (spawnOffsets == null)
            {
                spawnOffsets = new Vector3[]
                {
                    new Vector3(-70f, 0, 0),
                    new Vector3(70f, 0,0),
                    new Vector3(70f, 70f, 0),
                    new Vector3(-70f, 70f,0),
                    new Vector3(0,30,0),
                    new Vector3(-30,0,0),
                    new Vector3(30,0,0),
                    new Vector3(30, 30,0),
                    new Vector3(-30,30,0),
                    new Vector3(0,90,0),
                    new Vector3(-90f, 0, 0),
                    new Vector3(90f, 0,0),
                    new Vector3(90f, 90f, 0),
                    new Vector3(-90f, 90f,0),
                    new Vector3(0,90,0),
                };
            }
            // safetyCounter bounds the search, so an area that stays blocked cannot loop forever.
            int safetyCounter = 200;
            int xSpawnCounter = 0;
            int ySpawnOffset = 15;
            Vector3 offset = Vector3.zero;
            while (safetyCounter > 0)
            {
                if (player == (int)ScoreCounter.Player.ONE)
                {
                    if (Physics2D.OverlapCircleAll(newPoint + offset, 30f, layerMask).Length == 0)
                    {
                        return newPoint + offset;
                    }
                    else
                    {
                        if (xSpawnCounter < 3)
                        {
                            offset.y += ySpawnOffset;
                            xSpawnCounter++;
                        }
                        else if (xSpawnCounter >= 3)
                        {
                            offset.x += 15;
                            xSpawnCounter = 0;
                            offset.y = 0;
                            ySpawnOffset += 3;
                        }
                    }
                }
                if (player == (int)ScoreCounter.Player.TWO)
                {
                    if (Physics2D.OverlapCircleAll(newPoint + offset, 30f, layerMask).Length == 0)
                    {
                        return newPoint + offset;
                    }
                    else
                    {
                        if (xSpawnCounter < 3)
                        {
                            offset.y += ySpawnOffset;
                            xSpawnCounter++;
                        }
                        else if (xSpawnCounter >= 3)
                        {
                            offset.x -= 15;
                            xSpawnCounter = 0;
                            offset.y = 0;
                            ySpawnOffset += 3;
                        }
                    }
                }
                safetyCounter--;
            }

        }

        return new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Respawns a fallen player's car at a free spot near that player's spawn point, using the
    /// current match settings for car and AI, and clears that player's jumped flag. Waits between
    /// tries use unscaled time, so the half speed set after a goal does not lengthen them.
    /// </summary>
    IEnumerator TryToSpawn(int player)
    {
        var car1 = _gman.matchSettings.p1Car;
        var car2 = _gman.matchSettings.p2Car;
        var p1AI = _gman.matchSettings.p1AIOn;
        var p2AI = _gman.matchSettings.p2AIOn;

        Vector3 spawnPoint;
        if (player == (int)ScoreCounter.Player.ONE)
        {
            spawnPoint = mapScript.SpawnPositionP1;
        } else
        {
            spawnPoint = mapScript.SpawnPositionP2;
        }
        while (true)
        {
            var newSpawnPoint = GetSpawnPointForCar(spawnPoint, player);
            if (!float.IsNaN(newSpawnPoint.x))
            {
                if (player == (int)ScoreCounter.Player.ONE)
                {
                    LoadCar(car1, -1, (int)ScoreCounter.Player.ONE, p1AI, newSpawnPoint);
                    GameManager.Instance.Player1Jumped = false;
                }
                else
                {
                    LoadCar(car2, -1, (int)ScoreCounter.Player.TWO, p2AI, newSpawnPoint);
                    GameManager.Instance.Player2Jumped = false;
                }
                break;
            }
            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(0.3f));
        }

    }

    /// <summary>
    /// Records which side scored, logs the seconds since the last ball spawn or goal and restarts
    /// that clock. It sets gameTime to -10 to push sudden death back. The ball explodes after 0.3 s
    /// of scaled time, which is about 0.6 real seconds once timeScale drops to 0.5 just below.
    /// </summary>
    private void GoalScoredFootball(int player)
    {
        if (player == (int)ScoreCounter.Player.ONE)
            _p1Goal = true;
        else if (player == (int)ScoreCounter.Player.TWO)
            _p2Goal = true;

        var duration = DateTime.Now - _ballSpawnTime;
        AnalyticsController.Event("GoalTime", new[] { "Round" }, new Dictionary<string, string>() {
                            { "value", duration.TotalSeconds.ToString() }
                            });
        _ballSpawnTime = DateTime.Now;
        gameTime = -10f;
        suddenDeathStarted = false;
        suddenDeathAlarmStarted = false;
        _explodeWithDelayRoutine = StartCoroutine(ExplodeBallWithDelay(0.3f));
        _hideBallWithDelayRoutine = StartCoroutine(HideBallWithDelay(0.8f));

        PlayGoalSoundEffects();
        Time.timeScale = 0.5f;
    }
    /// <summary>
    /// Same as the football version, but the ball explodes after 0.8 s of scaled time, about 1.6
    /// real seconds at half speed.
    /// </summary>
    private void GoalScoredFootballMission(int player)
    {
        if (player == (int)ScoreCounter.Player.ONE)
            _p1Goal = true;
        else if (player == (int)ScoreCounter.Player.TWO)
            _p2Goal = true;

        var duration = DateTime.Now - _ballSpawnTime;
        AnalyticsController.Event("GoalTime", new[] { "Round" }, new Dictionary<string, string>() {
                            { "value", duration.TotalSeconds.ToString() }
                            });
        _ballSpawnTime = DateTime.Now;
        gameTime = -10f;
        suddenDeathStarted = false;
        suddenDeathAlarmStarted = false;
        _explodeWithDelayRoutine = StartCoroutine(ExplodeBallWithDelay(0.8f));
        _hideBallWithDelayRoutine = StartCoroutine(HideBallWithDelay(0.8f));

        PlayGoalSoundEffects();
        Time.timeScale = 0.5f;
    }
    /// <summary>
    /// Koth version: no GoalTime analytics event is sent, and the explosion waits 0.8 s of scaled
    /// time.
    /// </summary>
    private void GoalScoredFootballKoth(int player)
    {
        if (player == (int)ScoreCounter.Player.ONE)
            _p1Goal = true;
        else if (player == (int)ScoreCounter.Player.TWO)
            _p2Goal = true;

        var duration = DateTime.Now - _ballSpawnTime;
       
        _ballSpawnTime = DateTime.Now;
        gameTime = -10f;
        suddenDeathStarted = false;
        suddenDeathAlarmStarted = false;
        _explodeWithDelayRoutine = StartCoroutine(ExplodeBallWithDelay(0.8f));
        _hideBallWithDelayRoutine = StartCoroutine(HideBallWithDelay(0.8f));

        PlayGoalSoundEffects();
        Time.timeScale = 0.5f;
    }

    /// <summary>
    /// Only the three football modes and the networked football match react. In any other mode a
    /// goal is ignored here.
    /// </summary>
    public virtual void GoalScored(int player)
    {
        if (_gman.matchSettings.gameMode == Utils.GameMode.Football || _gman.matchSettings.gameMode == Utils.GameMode.Multiplayer)
        {
            GoalScoredFootball(player);
        }
        else if (_gman.matchSettings.gameMode == Utils.GameMode.FootballMission)
        {
            GoalScoredFootballMission(player);
        } else if (_gman.matchSettings.gameMode == Utils.GameMode.FootballKoth)
        {
            GoalScoredFootballKoth(player);
        }
    }

    /// <summary>
    /// Callback hooked to the item collection by SetupMission or SetupKoth, and ignored after the
    /// game ends or while the goal menu is open. In a mission with a CollectItems condition the
    /// count stops at trophiesToCollect, and reaching it records the items and scores for player
    /// one. For example, with 3 required, the third pickup finishes the mission and later pickups
    /// are ignored.
    /// </summary>
    public void CollectItem()
    {
        if (GameManager.Instance.gameEnded || _gameUI.GoalMenu.activeSelf)
            return;
        if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission)
        {
            for (int x = 0; x < _gman.CurrentSportsMission.endConditions.Length; x++)
            {
                if (_gman.CurrentSportsMission.endConditions[x].type == Serializer.Mission.EndConditionType.CollectItems)
                {
                    if (itemsCollected < _scoreCounter.trophiesToCollect)
                    {
                        itemsCollected++;
                        _gameUI._hudUiScript.SetCollectionAmount(itemsCollected, _scoreCounter.trophiesToCollect);
                    }
                    else
                    {
                        return;
                    }
                    if (_scoreCounter.trophiesToCollect == itemsCollected)
                    {
                        _gman.CurrentSportsMission.IncreaseConditionTypeBy(Serializer.Mission.EndConditionType.CollectItems, itemsCollected);
                        _scoreCounter.ScoreForPlayer((int)ScoreCounter.Player.ONE);
                    }
                    break;
                }
            }
        }
        else if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballKoth)
        {
            // In Koth every pickup counts without limit. Only a target above zero makes reaching
            // it score for player one; otherwise the HUD shows a bare count. SetupKoth sets the
            // target to -1 unless the challenge gives one.
            itemsCollected++;
            if (_scoreCounter.trophiesToCollect > 0)
            {
                _gameUI._hudUiScript.SetCollectionAmount(itemsCollected, _scoreCounter.trophiesToCollect);
                if (itemsCollected >= _scoreCounter.trophiesToCollect)
                {
                    _scoreCounter.ScoreForPlayer((int)ScoreCounter.Player.ONE);
                }
            }
            else
            {
                _gameUI._hudUiScript.SetCollectionAmount(itemsCollected);
            }
        }
        
    }

    /// <summary>
    /// Sudden-death ball stream. It tells the launcher to start its delayed sudden death and waits
    /// five seconds of scaled time. It then adds balls to the shared list while suddenDeathStarted
    /// stays set, pausing SuddenDeathBallInterval between them. Plain balls are used when special
    /// balls are switched off (stored as -1) outside missions; otherwise sudden-death balls.
    /// Clearing the flag on a goal, retry, reload or at the ball cap ends the loop at its next
    /// check.
    /// </summary>
    IEnumerator SpawnSuddenDeathBalls()
    {
        _scoreCounter.ballLauncher.GetComponent<BallLauncher>().StartDelayedSuddenDeath(5f);
        yield return new WaitForSeconds(5);
        if (suddenDeathStarted)
        {
            GameObject spawnedBall;
            if (PlayerPrefs.GetInt("SpecialBallsEnabled") == -1 && GameManager.Instance.matchSettings.gameMode != Utils.GameMode.FootballMission)
            {
                spawnedBall = _scoreCounter.SpawnBall(Football.BallType.Classic);
            }
            else
            {
                spawnedBall = _scoreCounter.SpawnBall(Football.BallType.SuddenDeath);
            }
            _scoreCounter.spawnedSuddenDeathBalls.Add(spawnedBall);
        }
        while (suddenDeathStarted)
        {
            GameObject spawnedBall;
            if (PlayerPrefs.GetInt("SpecialBallsEnabled") == -1 && GameManager.Instance.matchSettings.gameMode != Utils.GameMode.FootballMission)
            {
                spawnedBall = _scoreCounter.SpawnBall(Football.BallType.Classic);
            }
            else
            {
                spawnedBall = _scoreCounter.SpawnBall(Football.BallType.SuddenDeath);
            }
            _scoreCounter.spawnedSuddenDeathBalls.Add(spawnedBall);
            yield return new WaitForSeconds(SuddenDeathBallInterval);
        }
    }

    protected override void UpdatePlayerStatistics() 
    {
    }

    /// <summary>
    /// Chooses goal sounds by map theme. A normal goal gets the theme's horn or buzzer, where there
    /// is one, plus one of two random crowd cheers. A goal after which either score has reached
    /// matchLength gets the victory cheer instead.
    /// </summary>
    protected void PlayGoalSoundEffects()
    {
        if (mapScript.theme == Utils.LevelTheme.Football || mapScript.theme == Utils.LevelTheme.AmericanFootball)
        {
            if (GameManager.Instance.footballScore1 < GameManager.Instance.matchLength && GameManager.Instance.footballScore2 < GameManager.Instance.matchLength)
            {
                AudioManager.Instance.FXPlayOneShot("Goal_Horn_var2", 1f, 1f, 0f, false);
                AudioManager.Instance.PlayRandomFXOneShot(new[] { "Crowd_Goal_01", "Crowd_Goal_02" }, 1f, 1f, 0f);
            }
            else
            {
                AudioManager.Instance.FXPlayOneShot("Goal_Horn", 1f, 1f, 0f, false);
                AudioManager.Instance.FXPlayOneShot("Crowd_Victory", 1f, 1f, 0f, false);
            }
        }
        else if (mapScript.theme == Utils.LevelTheme.Icehockey)
        {
            if (GameManager.Instance.footballScore1 < GameManager.Instance.matchLength && GameManager.Instance.footballScore2 < GameManager.Instance.matchLength)
            {
                AudioManager.Instance.FXPlayOneShot("ice_hockey_goal_buzzer", 1f, 1f, 0f, false);
                AudioManager.Instance.PlayRandomFXOneShot(new[] { "Crowd_Goal_01", "Crowd_Goal_02" }, 1f, 1f, 0f);
            }
            else
            {
                AudioManager.Instance.FXPlayOneShot("ice_hockey_goal_buzzer", 1f, 1f, 0f, false);
                AudioManager.Instance.FXPlayOneShot("Crowd_Victory", 1f, 1f, 0f, false);
            }
        }
        else if (mapScript.theme == Utils.LevelTheme.Basketball || mapScript.theme == Utils.LevelTheme.StreetBasketball)
        {
            if (GameManager.Instance.footballScore1 < GameManager.Instance.matchLength && GameManager.Instance.footballScore2 < GameManager.Instance.matchLength)
            {
                AudioManager.Instance.FXPlayOneShot("GoalHornBasketBall", 1f, 1f, 0f, false);
                AudioManager.Instance.PlayRandomFXOneShot(new[] { "Crowd_Goal_01", "Crowd_Goal_02" }, 1f, 1f, 0f);
            }
            else
            {
                AudioManager.Instance.FXPlayOneShot("GoalHornBasketBall", 1f, 1f, 0f, false);
                AudioManager.Instance.FXPlayOneShot("Crowd_Victory", 1f, 1f, 0f, false);
            }
        }
        else
        {
            if (GameManager.Instance.footballScore1 < GameManager.Instance.matchLength && GameManager.Instance.footballScore2 < GameManager.Instance.matchLength)
            {
                AudioManager.Instance.PlayRandomFXOneShot(new[] { "Crowd_Goal_01", "Crowd_Goal_02" }, 1f, 1f, 0f);
            }
            else
            {
                AudioManager.Instance.FXPlayOneShot("Crowd_Victory", 1f, 1f, 0f, false);
            }
        }
        
    }

    /// <summary>
    /// Runs only when the main ball has a BallExplosion. After the delay it explodes the ball with
    /// force 4500, hides it and parks it at ballHiddenPosition. After 0.1 s it explodes and
    /// destroys the sudden-death balls one at a time. Each live ball adds 0.1 s of scaled time, so
    /// three balls add 0.3 s, about 0.6 real seconds at half speed.
    /// </summary>
    protected IEnumerator ExplodeBallWithDelay(float delay)
    {
        BallExplosion ballExplosion = _scoreCounter.ball.GetComponent<BallExplosion>();
        if (ballExplosion != null)
        {
            yield return new WaitForSeconds(delay);
            
            ballExplosion.Explode(4500f);

            _scoreCounter.ball.SetActive(false);
            if (_scoreCounter.ballHiddenPosition != null)
                _scoreCounter.ball.transform.position = _scoreCounter.ballHiddenPosition.transform.position;

            yield return new WaitForSeconds(0.1f);

            for (int i = 0; i < _scoreCounter.spawnedSuddenDeathBalls.Count; i++)
            {
                if (_scoreCounter.spawnedSuddenDeathBalls[i] != null)
                {
                    BallExplosion be = _scoreCounter.spawnedSuddenDeathBalls[i].GetComponent<BallExplosion>();
                    if (be != null)
                    {
                        be.Explode(500f);
                    }
                    Destroy(_scoreCounter.spawnedSuddenDeathBalls[i]);
                    _scoreCounter.spawnedSuddenDeathBalls[i] = null;
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }
    }

    protected IEnumerator HideBallWithDelay(float delay)
    {
        yield return null;
    }

    /// <summary>
    /// Puts the ball back in play through the score counter.
    /// </summary>
    public void BallOutOfBounds()
    {
        _scoreCounter.RespawnBall();
    }

    /// <summary>
    /// Stores both sides' car settings with helmet -1. Spawn positions come from the map's spawn
    /// points shifted up by 45 and outward by 45: left for player one, right for player two.
    /// </summary>
    public void SetCars(int car1, int car2, Vector3 spawn1, Vector3 spawn2, bool p1AI, bool p2AI)
    {
        car1set = new carsettings();
        car2set = new carsettings();

        car1set.car = car1;
        car2set.car = car2;

        car1set.ai = p1AI;
        car2set.ai = p2AI;

        car1set.helmet = -1;
        car2set.helmet = -1;

        car1set.player = (int)ScoreCounter.Player.ONE;
        car2set.player = (int)ScoreCounter.Player.TWO;

        car1set.spawn = mapScript.SpawnPositionP1;
        car1set.spawn += new Vector3(-45f, 45f, 0f);
        car2set.spawn = mapScript.SpawnPositionP2;
        car2set.spawn += new Vector3(45f, 45f, 0f);
    }

    /// <summary>
    /// Adds one extra car to each side, player one first.
    /// </summary>
    public void CreateCarDoubles()
    {
        DuplicateCar(true);
        DuplicateCar(false);
    }

    /// <summary>
    /// Loads another car for one side, using that side's match settings, at a free spot near its
    /// spawn point, and keeps it as that side's duplicate.
    /// </summary>
    public void DuplicateCar(bool p1)
    {
        if (p1)
        {
            car1dup = LoadCar(_gman.matchSettings.p1Car, -1, (int)ScoreCounter.Player.ONE, _gman.matchSettings.p1AIOn, GetSpawnPointForCar(mapScript.SpawnPositionP1, (int)ScoreCounter.Player.ONE)).gameObject;
        }
        else
        {
            car2dup = LoadCar(_gman.matchSettings.p2Car, -1, (int)ScoreCounter.Player.TWO, _gman.matchSettings.p2AIOn, GetSpawnPointForCar(mapScript.SpawnPositionP2, (int)ScoreCounter.Player.TWO)).gameObject;
        }
    }

    /// <summary>
    /// Both duplicates must exist, since each is dereferenced before being removed from the cars
    /// list and destroyed.
    /// </summary>
    public void DestroyCarDoubles()
    {
        cars.Remove(car1dup.GetComponent<CarBehavior>());
        Destroy(car1dup);
        cars.Remove(car2dup.GetComponent<CarBehavior>());
        Destroy(car2dup);
    }

    protected override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// Applies the current mission's settings. OneVsX, SpecialBall, XVsX and XVsY read integers
    /// from param, XVsY in the form x-y; for example "2-3" gives one extra car for player one and
    /// two for player two. A CollectItems end condition sets the trophy target, hides the stars,
    /// shows a 0 of N counter and hooks CollectItem. It also turns sudden death off unless
    /// GoalsAreCollectItems is set. WinAfterTime hides the player's own stars.
    /// </summary>
    void SetupMission()
    {
        bool itemCollectionCombo = false;
        Serializer.DailySportsChallenge dsc = _gman.CurrentSportsMission;
        foreach (Serializer.Mission.MissionSetting m in dsc.missionSettings)
        {
            switch (m.type)
            {
                case Serializer.Mission.MissionSettingType.OneVsX:
                    OneVsX(int.Parse(m.param));
                    break;
                case Serializer.Mission.MissionSettingType.SpecialBall:
                    SpecialBall(int.Parse(m.param));
                    break;
                case Serializer.Mission.MissionSettingType.SuddenDeathImmediately:
                    SuddenDeathImmediately();
                    break;
                case Serializer.Mission.MissionSettingType.XVsX:
                    XVsX(int.Parse(m.param));
                    break;
                case Serializer.Mission.MissionSettingType.XVsY:
                    string[] numbers = m.param.Split('-');
                    XVsY(int.Parse(numbers[0]), int.Parse(numbers[1]));
                    break;
                case Serializer.Mission.MissionSettingType.GoalsAreCollectItems:
                    itemCollectionCombo = true;
                    break;
                default:
                    break;
            }
        }

        foreach (Serializer.Mission.EndCondition e in GameManager.Instance.CurrentSportsMission.endConditions)
        {
            if (e.type == Serializer.Mission.EndConditionType.CollectItems)
            {
                _scoreCounter.trophiesToCollect = e.amountRequired;
                if (!itemCollectionCombo)
                {
                    _scoreCounter.useSuddenDeath = false;
                }
                _gameUI.panelFootballModeUI.GetComponent<FootballModeUI>().HideStarCompletely();
                _gameUI._hudUiScript.SetCollectionAmount(0, _scoreCounter.trophiesToCollect);
                if (_scoreCounter.itemCollection != null)
                {
                    _scoreCounter.itemCollection.AddDelegate(this.CollectItem);
                }
            }
        }

        foreach (Serializer.Mission.MissionSetting m in GameManager.Instance.CurrentSportsMission.missionSettings)
        {
            if (m.type == Serializer.Mission.MissionSettingType.WinAfterTime)
            {
                _gameUI.panelFootballModeUI.GetComponent<FootballModeUI>().HideOwnStars();
            }
        }
    }

    /// <summary>
    /// Resets the Koth rule flags, hooks CollectItem, then applies the challenge by id. Id 0 scores
    /// by time with sudden death. Ids 1 and 3 are 60 s and 30 s countdowns that count items. Id 2
    /// ends when the opponent scores. Id 4 is a 30 s time-scored run needing 3 trophies. Id 5 is
    /// time-scored with falls losing, and id 6 is time-scored needing 20 trophies. Other ids keep
    /// only the reset values.
    /// </summary>
    void SetupKoth()
    {
        _scoreCounter.useSuddenDeath = false;
        _scoreCounter.enemyScoreEnds = false;
        _scoreCounter.scoreIsTime = false;
        _scoreCounter.fallMeansLosing = false;
        _scoreCounter.trophiesToCollect = -1;
        _gameUI._hudUiScript.usePulse = true;
        _gameUI.panelFootballModeUI.GetComponent<FootballModeUI>().HideStarCompletely();
        if (_scoreCounter.itemCollection != null)
        {
            _scoreCounter.itemCollection.AddDelegate(this.CollectItem);
        }
        DailyKothChallenge c = GameManager.Instance.kothChallengeManager.GetKothChallenge();
        switch(c.id)
        {
            case 0:
                _scoreCounter.scoreIsTime = true;
                _scoreCounter.useSuddenDeath = true;
                break;
            case 1:
                _gman.matchSettings.timer = 60f;
                _gameUI._hudUiScript.SetCollectionAmount(0);
                break;
            case 2:
                _gameUI._hudUiScript.SetCollectionAmount(0);
                _scoreCounter.enemyScoreEnds = true;
                break;
            case 3:
                _gman.matchSettings.timer = 30f;
                _gameUI._hudUiScript.SetCollectionAmount(0);
                break;
            case 4:
                _scoreCounter.scoreIsTime = true;
                _gman.matchSettings.timer = 30f;
                _scoreCounter.trophiesToCollect = 3;
                break;
            case 5:
                _scoreCounter.scoreIsTime = true;
                _scoreCounter.fallMeansLosing = true;
                break;
            case 6:
                _scoreCounter.scoreIsTime = true;
                _scoreCounter.trophiesToCollect = 20;
                break;
        }
        // A target shows an x of N counter. Time-scored runs without a target hide the counter,
        // and all time-scored runs turn off the HUD pulse.
        if (_scoreCounter.trophiesToCollect > 0)
        {
            _gameUI._hudUiScript.SetCollectionAmount(0, _scoreCounter.trophiesToCollect);
        }
        if (_scoreCounter.scoreIsTime)
        {
            if (_scoreCounter.trophiesToCollect <= 0)
            {
                _gameUI._hudUiScript.HideCollection();
            }
            _gameUI._hudUiScript.usePulse = false;
        }
    }

    /// <summary>
    /// Adds x-1 cars to player two, so OneVsX(3) gives one against three; an x of 1 or less adds
    /// none.
    /// </summary>
    void OneVsX(int x)
    {
        for (int a = 0; a < x - 1; a++)
        {
            DuplicateCar(false);
        }
    }

    /// <summary>
    /// Makes the score counter use the given ball type, cast from the mission's integer.
    /// </summary>
    void SpecialBall(int ballType)
    {
        _scoreCounter.overrideBall = true;
        _scoreCounter.overrideBallWithThis = (Football.BallType)ballType;
    }

    /// <summary>
    /// Turns sudden death on from the start; Update takes its immediate branch on the next frame.
    /// </summary>
    void SuddenDeathImmediately()
    {
        _scoreCounter.useSuddenDeath = true;
        _scoreCounter.suddenDeathNow = true;
    }

    /// <summary>
    /// Calls CreateCarDoubles x-1 times, so XVsX(3) ends with three cars per side.
    /// </summary>
    void XVsX(int x)
    {
        for (int a = 0; a < x-1; a++)
        {
            CreateCarDoubles();
        }
    }

    /// <summary>
    /// Adds x-1 cars to player one and y-1 cars to player two.
    /// </summary>
    void XVsY(int x, int y)
    {
        for (int a = 0; a < x-1; a++)
        {
            DuplicateCar(true);
        }
        for (int a = 0; a < y-1; a++)
        {
            DuplicateCar(false);
        }
    }

    /// <summary>
    /// True only in missions with a positive timer, once gameTime reaches it. gameTime restarts at
    /// 0 each round and drops to -10 after a goal, unlike the _gameTimer that drives the HUD
    /// countdown in Update.
    /// </summary>
    public bool isOutOfTime()
    {
        if (_gman.matchSettings.timer > 0
            && _gman.matchSettings.gameMode == Utils.GameMode.FootballMission
            && gameTime >= _gman.matchSettings.timer)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Hides the HUD through the cached GameUI.
    /// </summary>
    public void HideTimer()
    {
        _gameUI._hudUiScript.Hide();
    }
}
