/*
 * Runs the ball and the scoring for a match scene. Start links the goal triggers' FootballGoal
 * components to this instance, restores the score display, spawns a ball chosen from the settings
 * and queues it on the BallLauncher. Goal triggers call ScoreForPlayer. Depending on the
 * GameManager game mode, it either treats the goal as an item pickup or raises the scores, tunes
 * AI difficulty, notifies FootballScene and uses Invoke to schedule RespawnBall and the recording
 * stop, reload or slow-motion end. ballSpawned is cleared by a counted goal and set again by
 * RespawnBall, so later goal calls are ignored until the respawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ScoreCounter : MonoBehaviour
{
    /// <summary>
    /// The player numbers ScoreForPlayer and the scenes use: 1 is blue, 2 is red.
    /// </summary>
    public enum Player
    {
        ONE = 1,
        TWO = 2
    }

    /// <summary>
    /// Static counter shared by every ScoreCounter. Start increments it and copies it into myID, so
    /// instances get 1, 2, 3 and so on for the life of the process.
    /// </summary>
    public static int id = 0;
    [HideInInspector]
    public static GameObject currentBall;
    public int myID;
    public bool useSuddenDeath = true;
    public GameObject ball;
    public GameObject normalBall;
    public GameObject gui;
    public GameObject redGoal;
    public GameObject blueGoal;
    public GameObject[] suddenDeathBalls;
    public Transform cameraLeftPosition;
    public Transform cameraRightPosition;
    [HideInInspector]
    public IList<GameObject> spawnedSuddenDeathBalls;
    public GameObject ballSpawn;
    public GameObject ballHiddenPosition;
    public GameObject blueGoalLights;
    public GameObject redGoalLights;
    public GUIText text1;
    public GUIText text2;
    public float ballRespawnTime;
    /// <summary>
    /// True while a ball is in play. ScoreForPlayer stops before changing scores while it is false,
    /// and RespawnBall sets it again.
    /// </summary>
    public bool ballSpawned;
    public GameObject ballLauncher;
    public Football.BallType overrideBallWithThis;
    public bool overrideBall;
    private FootballScene sceneScript;

    public bool suddenDeathNow;

    public Utils.SportsType sportsType;
    public GameObject[] golfGoals;
    public ItemCollection itemCollection;
    public bool scoreIsTime = false;
    private int playerMadeGoal;
    public bool enemyScoreEnds;
    public bool fallMeansLosing;
    /// <summary>
    /// Only a value above zero turns on the trophy gate in the FootballKoth branch of
    /// ScoreForPlayer. The default -1 leaves it off.
    /// </summary>
    public int trophiesToCollect = -1;

    /// <summary>
    /// Depth-first search by name. A match among the direct children (or a path Find accepts) wins
    /// first. Otherwise each child subtree is searched in order and the first hit is returned, or
    /// null when nothing matches.
    /// </summary>
    private Transform GetChild(Transform tran, string name)
    {
        if (tran.Find(name) != null)
        {
            return tran.Find(name);
        }
        else
        {
            foreach (Transform child in tran)
            {
                Transform lol = GetChild(child, name);

                if (lol != null)
                {
                    return lol;
                }
            }
            return null;
        }
    }

    void Start()
    {
        if (ballLauncher == null)
        {
            // When the field is unassigned, this path must exist, because the Find result is
            // dereferenced without a null check.
            ballLauncher = transform.Find("BallLauncherContainer/BallLauncher").gameObject;
        }
        ballLauncher.tag = "Ground";

        if (redGoal == null)
        {
            redGoal = transform.Find("NewGoalRed").gameObject;
        }

        Transform goal1;

        // Tries Goal1 under the red goal's first child, then anywhere beneath it, then Goal2. The
        // red goal therefore needs at least one child, and one of these names must exist or the
        // next line throws.
        goal1 = redGoal.transform.GetChild(0).Find("Goal1");

        if (goal1 == null)
        {
            goal1 = GetChild(redGoal.transform, "Goal1");
        }

        if (goal1 == null)
        {
            goal1 = GetChild(redGoal.transform, "Goal2");
        }
        // Lets the trigger call back into ScoreForPlayer on this instance.
        goal1.GetComponent<FootballGoal>().game = this;

        if (blueGoal == null)
        {
            blueGoal = transform.Find("NewGoalBlue").gameObject;
        }

        Transform goal2;

        goal2 = blueGoal.transform.GetChild(0).Find("Goal2");

        if (goal2 == null)
        {
            goal2 = GetChild(blueGoal.transform, "Goal2");
        }

        if (goal2 == null)
        {
            goal2 = GetChild(blueGoal.transform, "Goal1");
        }
        goal2.GetComponent<FootballGoal>().game = this;
        // Only the blue goal's scoringPlayer is assigned here, set to 2. The red goal's component
        // keeps whatever value it already has.
        goal2.GetComponent<FootballGoal>().scoringPlayer = 2;

        id++;
        myID = id;

        // set score counter
        if ((GameManager.Instance.footballScore1 > 0 || GameManager.Instance.footballScore2 > 0) && !GameManager.Instance.matchSettings.demoMode && (GameManager.Instance.matchSettings.gameMode != Utils.GameMode.Multiplayer || GameManager.Instance.multiplayerSettings.multiplayerMode != GameManager.MultiplayerMode.Football) && GameManager.Instance.matchSettings.gameMode != Utils.GameMode.Football)
        {
            // Saved scores are shown only if one is above zero, outside demo mode, and in neither
            // Football mode nor multiplayer football. At 0–0 the GUI is left untouched.
            gui.SetActive(true);
            text1.text = GameManager.Instance.footballScore1.ToString();
            text2.text = GameManager.Instance.footballScore2.ToString();
        }

        // This scene object must exist and carry FootballScene. Every scoring and respawn path
        // uses sceneScript.
        sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<FootballScene>();

        // client spawn client side ball, must be replaced by server ball later
        if (NetworkClient.active && !NetworkServer.active)
        {
            // On a pure client the local ball spawned below is later swapped for the server's
            // networked ball by this coroutine.
            StartCoroutine(WaitForClientBall());
        }

        if (overrideBall)
        {
            ball = SpawnBall(overrideBallWithThis);
        }
        else
        {
            // Gives an int from 0 to 99, so below 85 is an 85% chance of the classic ball.
            int random = Random.Range(0, 100);

            // Any of the other conditions forces the classic ball. For example, a roll of 90
            // yields Beach only when special balls aren't disabled (-1), gamePhase isn't 0 and the
            // mode isn't FootballMission.
            if (random < 85 || PlayerPrefs.GetInt("SpecialBallsEnabled") == -1 || GameManager.Instance.PlayerData.gamePhase == 0 || GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission)
            {
                ball = SpawnBall(Football.BallType.Classic);
            }
            else
            {
                ball = SpawnBall(Football.BallType.Beach);
            }
        }

        currentBall = ball;
        ball.transform.parent = null;
        ball.SetActive(true);
        if (ballLauncher != null)
        {
            // SpawnBall already queued this ball, so clearing first leaves it in the queue exactly
            // once.
            ballLauncher.GetComponent<BallLauncher>().ClearQueue();
            ballLauncher.GetComponent<BallLauncher>().AddToLaunchQueue(ball);
        }
        ballSpawned = true;

        // suddendeath
        spawnedSuddenDeathBalls = new List<GameObject>(suddenDeathBalls.Length);
    }

    IEnumerator WaitForClientBall()
    {
        // Only pure clients poll. A host ends the coroutine immediately.
        if (NetworkServer.active)
        {
            yield break;
        }

        // Never exits on its own. Every 0.3 unscaled seconds it adopts whichever Football-tagged
        // object exists and parents it here, so slow motion does not delay the swap.
        while (true)
        {
            GameObject multiplayerBall = GameObject.FindGameObjectWithTag("Football");

            if (multiplayerBall != null)
            {
                ball = multiplayerBall;
                multiplayerBall.transform.parent = transform;
            }

            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(0.3f));
        }
    }

    /// <summary>
    /// player is the scoring side (1 or 2). forceGoal skips the item-collection rules. other is the
    /// ball's collider, which the item paths dereference.
    /// </summary>
    public void ScoreForPlayer(int player, bool forceGoal = false, Collider2D other = null) // player, jei korsilo goal id
    {
        // In a live mission, a non-forced goal with any GoalsAreCollectItems setting becomes a
        // pickup. The ball is exploded and the method returns without touching scores or
        // ballSpawned.
        if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission && !GameManager.Instance.matchSettings.demoMode)
        {
            if (!forceGoal)
            {
                foreach (var item in GameManager.Instance.CurrentSportsMission.missionSettings)
                {
                    if (item.type == Serializer.Mission.MissionSettingType.GoalsAreCollectItems)
                    {
                        sceneScript.CollectItem();

                        // A normal ball is reported out of bounds so the scene handles it. A
                        // sudden-death ball is instead destroyed half a second later.
                        var suddenDeath = other.GetComponent<SuddenDeathBall>();
                        if (suddenDeath == null)
                        {
                            other.GetComponent<BallExplosion>().Explode(4500);
                            sceneScript.BallOutOfBounds();
                        }
                        else
                        {
                            other.GetComponent<BallExplosion>().Explode(4500);
                            Destroy(other.gameObject, 0.5f);
                        }
                        return;
                    }
                }
            }
        }
        else if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballKoth)
        {
            // In KOTH challenge 4, opponent goals never score. The ball is only cleared and
            // respawned, once per spawn.
            if (player == 2 && GameManager.Instance.kothChallengeManager.GetKothChallenge().id == 4)
            {
                if (!ballSpawned) { return; }
                ballLauncher.GetComponent<BallLauncher>().ClearQueue();

                Invoke("RespawnBall", ballRespawnTime);
                ballSpawned = false;
                return;
            }

            // Opponent goals skip this block when enemyScoreEnds is true and fall through to a
            // normal goal.
            if (enemyScoreEnds == false || player != 2)
            {
                // Unless forced or scored on time, a goal is just a pickup plus an out-of-bounds
                // ball.
                if (!forceGoal && !scoreIsTime)
                {
                    sceneScript.CollectItem();
                    other.GetComponent<BallExplosion>().Explode(4500);
                    sceneScript.BallOutOfBounds();
                    return;
                }

                // Example: with trophiesToCollect 3 and itemsCollected 2, the item is collected
                // and the call returns. Once itemsCollected has reached 3, the call falls through
                // and counts as a goal.
                if (trophiesToCollect > 0)
                {
                    if (other != null)
                    {
                        other.GetComponent<BallExplosion>().Explode(4500);
                        sceneScript.BallOutOfBounds();
                    }
                    if (sceneScript.itemsCollected < trophiesToCollect)
                    {
                        sceneScript.CollectItem();
                        return;
                    }
                }
            }
        }

        // This runs before the ballSpawned guard, so even an ignored repeat goal empties the
        // launcher queue.
        ballLauncher.GetComponent<BallLauncher>().ClearQueue();

        GameManager gameManager = GameManager.Instance;

        // Stops a ball that touches the goal twice from scoring twice before RespawnBall.
        if (!ballSpawned) { return; }

        // Demo matches never change scores or difficulty. They only schedule a respawn.
        if (gameManager.matchSettings.demoMode)
        {
            Invoke("RespawnBall", ballRespawnTime);
            ballSpawned = false;
            return;
        }

        ballSpawned = false;
        playerMadeGoal = player;

        if (player == 1)
        {
            if (redGoal != null)
            {
                redGoal.GetComponent<Animator>().SetTrigger("Goal");
            }

            // goal
            gameManager.footballScore1++;
            text1.text = gameManager.footballScore1.ToString();
            // A human goal against the AI raises difficulty by one, capped at 30. Missions track a
            // separate counter and also advance the FootballGoals end condition.
            if (gameManager.matchSettings.p2AIOn)
            {
                if (gameManager.matchSettings.gameMode == Utils.GameMode.FootballMission)
                {
                    sceneScript.IncreaseMissionEndCondition(Serializer.Mission.EndConditionType.FootballGoals, 1);

                    gameManager.PlayerData.AIDifficultyChallenges++;
                    if (gameManager.PlayerData.AIDifficultyChallenges > 30) { gameManager.PlayerData.AIDifficultyChallenges = 30; }
                }
                else
                {
                    gameManager.PlayerData.AIDifficulty++;
                    if (gameManager.PlayerData.AIDifficulty > 30) { gameManager.PlayerData.AIDifficulty = 30; }
                }
            }
        }
        else if (player == 2)
        {
            if (blueGoal != null)
            {
                blueGoal.GetComponent<Animator>().SetTrigger("Goal");
            }

            // goal
            gameManager.footballScore2++;
            text2.text = gameManager.footballScore2.ToString();
            // Only when a human plays P1 against an AI P2 does an AI goal lower difficulty, with a
            // floor of 0.
            if (gameManager.matchSettings.p2AIOn && !gameManager.matchSettings.p1AIOn)
            {
                if (gameManager.matchSettings.gameMode == Utils.GameMode.FootballMission)
                {
                    sceneScript.IncreaseMissionEndCondition(Serializer.Mission.EndConditionType.FootballOpponentGoals, 1);

                    gameManager.PlayerData.AIDifficultyChallenges--;
                    if (gameManager.PlayerData.AIDifficultyChallenges < 0) { gameManager.PlayerData.AIDifficultyChallenges = 0; }
                    else if (gameManager.PlayerData.AIDifficultyChallenges == 9) { gameManager.PlayerData.AIDifficultyChallenges = 10; }
                }
                else
                {
                    // A value landing on 9 is pushed back to 10. For example, 10 drops to 9 and
                    // becomes 10 again, while 11 drops to 10, so this path never takes difficulty
                    // from 10 or above to below 10. The mission counter above follows the same
                    // rule.
                    gameManager.PlayerData.AIDifficulty--;
                    if (gameManager.PlayerData.AIDifficulty < 0) { gameManager.PlayerData.AIDifficulty = 0; }
                    else if (gameManager.PlayerData.AIDifficulty == 9) { gameManager.PlayerData.AIDifficulty = 10; }
                }
            }
        }

        // Only Football mode, a multiplayer server, missions and KOTH report the goal and schedule
        // a respawn. Missions and KOTH also hide the timer, and other cases skip all of these.
        if (gameManager.matchSettings.gameMode == Utils.GameMode.Football || (gameManager.matchSettings.gameMode == Utils.GameMode.Multiplayer && NetworkServer.active))
        {
            sceneScript.GoalScored(player);
            Invoke("RespawnBall", ballRespawnTime);
        }
        else if (gameManager.matchSettings.gameMode == Utils.GameMode.FootballMission)
        {
            sceneScript.GoalScored(player);
            Invoke("RespawnBall", ballRespawnTime);
            sceneScript.HideTimer();
        }
        else if (gameManager.matchSettings.gameMode == Utils.GameMode.FootballKoth)
        {
            sceneScript.GoalScored(player);
            Invoke("RespawnBall", ballRespawnTime);

            sceneScript.HideTimer();
        }

        // When continuous matches are disabled (-1), or in missions or KOTH, recording stops after
        // 1 s and the scene reloads after 2 s. Otherwise only slow motion ends after 1.1 s.
        if (PlayerPrefs.GetInt("ContinousMatchesEnabled") == -1 || GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballMission || GameManager.Instance.matchSettings.gameMode == Utils.GameMode.FootballKoth)
        {
            Invoke("StopRecording", 1f);
            Invoke("ReloadGameAfterGoal", 2f);
        }
        else
        {
            Invoke("StopSlowMotion", 1.1f);
        }

    }

    public void StopRecording()
    {
        GameManager.Instance.EveryplayManager.StopRecording();
    }

    void ShowGoalTexts()
    {

    }

    public void ReloadGameAfterGoal()
    {
        // The match is over once either score reaches matchLength or gameEnded is set. For
        // example, with matchLength 5 and score 5–2, old balls are cleaned up instead of
        // reloading.
        if (!GameManager.Instance.matchSettings.demoMode && (GameManager.Instance.footballScore1 >= GameManager.Instance.matchLength || GameManager.Instance.footballScore2 >= GameManager.Instance.matchLength || GameManager.Instance.gameEnded))
        {
            sceneScript.CleanOldBalls();
        }
        else
        {
            sceneScript.ReloadGameAfterGoal();
        }
    }

    public void StopSlowMotion()
    {
        sceneScript.StopSlowMotion();
    }

    public void RespawnBall()
    {
        // allow client clean up if we are client, but dont spawn any balls
        if (!NetworkServer.active && NetworkClient.active)
        {
            return;
        }

        // Uses the same end-of-match test as ReloadGameAfterGoal, so no ball returns after the
        // final goal.
        if (!GameManager.Instance.matchSettings.demoMode && (GameManager.Instance.footballScore1 >= GameManager.Instance.matchLength || GameManager.Instance.footballScore2 >= GameManager.Instance.matchLength || GameManager.Instance.gameEnded))
        {
            return;
        }

        // The ball is deactivated while it is moved and its Rigidbody2D motion and rotation are
        // zeroed, so it reappears at the spawn point at rest.
        ball.SetActive(false);
        ball.transform.position = ballSpawn.transform.position;
        ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        ball.GetComponent<Rigidbody2D>().angularVelocity = 0;
        ball.GetComponent<Rigidbody2D>().rotation = 0;
        // Re-enables scoring in ScoreForPlayer.
        ballSpawned = true;

        currentBall = ball;
        ball.SetActive(true);

        // Clearing the trail avoids a streak drawn from the goal to the spawn point.
        var trail = ball.GetComponentInChildren<TrailRenderer>();
        if (trail != null)
        {
            trail.Clear();
        }
        if (ballLauncher != null)
        {
            // The launcher timer restarts and the reused ball is queued again.
            ballLauncher.GetComponent<BallLauncher>().ResetTimer();
            ballLauncher.GetComponent<BallLauncher>().AddToLaunchQueue(ball);
        }
    }

    public GameObject SpawnBall(Football.BallType type = Football.BallType.Classic)
    {
        // Returns null after the game has ended outside demo mode. Callers then get no ball.
        if (GameManager.Instance.gameEnded && !GameManager.Instance.matchSettings.demoMode) { return null; }

        // Unless overrideBall is set, generic Classic, Beach and SuddenDeath requests become the
        // sport's own ball. Any other type passes through unchanged.
        if (!overrideBall)
        {
            if (sportsType == Utils.SportsType.Icehockey)
            {
                if (type == Football.BallType.Classic || type == Football.BallType.Beach)
                {
                    type = Football.BallType.Puck;
                }
                else if (type == Football.BallType.SuddenDeath)
                {
                    type = Football.BallType.PuckSuddenDeath;
                }
            }
            else if (sportsType == Utils.SportsType.AmericanFootball)
            {
                if (type == Football.BallType.Classic || type == Football.BallType.Beach)
                {
                    type = Football.BallType.AmericanFootball;
                }
                else if (type == Football.BallType.SuddenDeath)
                {
                    type = Football.BallType.AmericanFootballSuddenDeath;
                }
            }
            else if (sportsType == Utils.SportsType.Golf)
            {
                // Golf and street basketball have no sudden-death variant, so SuddenDeath maps to
                // the regular ball.
                if (type == Football.BallType.Classic || type == Football.BallType.Beach)
                {
                    type = Football.BallType.GolfBall;
                }
                else if (type == Football.BallType.SuddenDeath)
                {
                    type = Football.BallType.GolfBall;
                }
            }
            else if (sportsType == Utils.SportsType.Basketball)
            {
                if (type == Football.BallType.Classic || type == Football.BallType.Beach)
                {
                    type = Football.BallType.Basketball; ;
                }
                else if (type == Football.BallType.SuddenDeath)
                {
                    type = Football.BallType.BasketballSuddenDeath;
                }
            }
            else if (sportsType == Utils.SportsType.StreetBasketball)
            {
                if (type == Football.BallType.Classic || type == Football.BallType.Beach)
                {
                    type = Football.BallType.StreetBasketball; ;
                }
                else if (type == Football.BallType.SuddenDeath)
                {
                    type = Football.BallType.StreetBasketball;
                }
            }
        }

        GameObject newFootball = Instantiate(SingletonBase<MatchSettingsManager>.Instance.GetBallPrefabWithType(type).gameObject) as GameObject;
        // A Colored ball in ice hockey gets fixed main and sub colours plus a trail.
        if (sportsType == Utils.SportsType.Icehockey && type == Football.BallType.Colored)
        {
            newFootball.GetComponent<ColoredFootball>().ColorBallMain(new Color(42.0f / 255, 58.0f / 255, 66.0f / 255));
            newFootball.GetComponent<ColoredFootball>().ColorBallSub(new Color(119.0f / 255, 254.0f / 255, 1f));
            newFootball.GetComponent<ColoredFootball>().UseTrail(true);
        }

        // Scales from the prefab's own scale. For example, ballScale 1.5 turns 1 into 1.5 on every
        // axis.
        if (GameManager.Instance.matchSettings.ballScale != 1)
        {
            Vector3 scale = newFootball.transform.localScale;
            scale *= GameManager.Instance.matchSettings.ballScale;
            newFootball.transform.localScale = scale;
        }

        // Every ball created here is placed in the launcher queue.
        ballLauncher.GetComponent<BallLauncher>().AddToLaunchQueue(newFootball);

        return newFootball;
    }

    public void HideBlueGoalLights()
    {
        blueGoalLights.SetActive(false);
    }

    public void HideRedGoalLights()
    {
        redGoalLights.SetActive(false);
    }

    /// <summary>
    /// Replaces the current ball. The new one is already queued by SpawnBall and becomes
    /// currentBall.
    /// </summary>
    public void UseSpecialBall(Football.BallType type)
    {
        if (ball != null)
            Destroy(ball.gameObject);
        ball = SpawnBall(type);
        currentBall = ball;
    }

    public void OnDestroy()
    {
        // Start detached the ball from this object's hierarchy, so it must be destroyed
        // explicitly.
        if (ball != null)
        {
            Destroy(ball.gameObject);
            ball = null;
        }
    }

    /// <summary>
    /// Static access to the ball last set as current.
    /// </summary>
    public static GameObject getBall()
    {
        return currentBall;
    }

    public void CarOutOfBounds(Transform car)
    {
        sceneScript.CarOutOfBounds(car);
    }

}
