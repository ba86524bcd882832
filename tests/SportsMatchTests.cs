/*
 * Builds a sports match scene by hand and drives it frame by frame to check scoring, kick-off,
 * sudden death, the match timer and the computer drivers. The Match constructor sets the game
 * manager's match settings and registers one ball prefab per ball type with MatchSettingsManager.
 * It then builds the GameUI canvas, a camera and a Loader whose scene manager carries the
 * FootballScene, and lays out an arena with pitch, score counter, goals and ball launcher, wiring
 * the counter into the scene by reflection. Each test builds a Match first, then advances the run
 * with Frames and fakes engine callbacks through Goal or Send before asserting. Time scale,
 * PlayerPrefs and the singletons outlive a test, which is why the camera carries a component that
 * restores normal time on quit.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The sports matches: the ball of the arena's sport, the goals scoring for their player, the
    /// kick-off, sudden death, the end of the match and the computer drivers.
    /// </summary>
    public class SportsMatchTests
    {
        // ---- the scene's objects, made as the match scene and the arena prefab would hold them ----

        internal static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            // The constructor adds every listed component at creation; parenting ties the child to
            // its parent's active state, so children of an inactive holder don't wake until the
            // holder is activated.
            var go = new GameObject(name, components);
            go.transform.SetParent(parent.transform);
            return go;
        }

        // Calls a message the engine would send (a trigger or collision callback).
        static void Send(Component target, string message, object argument)
        {
            // Searches public and non-public instance methods so private engine callbacks such as
            // OnTriggerEnter2D can be called directly; the single argument is wrapped in a
            // one-element object array, so it only suits one-parameter messages, and a missing
            // name leaves GetMethod null and the call throws.
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Invoke(target, new[] { argument });
        }

        /// <summary>Leaves the engine's time at normal speed when the game quits, for the tests after this one.</summary>
        public sealed class NormalTimeOnQuit : MonoBehaviour
        {
            /// <summary>
            /// Unity sends this message to active components when the run quits; it sits on the
            /// scene camera so it is present in every Match.
            /// </summary>
            void OnApplicationQuit()
            {
                // A goal with continuous matches off leaves the game at 0.5 time scale, as the
                // goal test asserts, so without this reset later tests would start in slow motion.
                Time.timeScale = 1f;
                // The physics step is restored together with the time scale so the next test's
                // physics steps at the global constant again.
                Time.fixedDeltaTime = Utils.GlobalConstants.FixedDeltaTime;
            }
        }

        /// <summary>The match scene with its game screen, the arena with its pitch, and the balls of every sport.</summary>
        internal sealed class Match
        {
            /// <summary>
            /// The run's game manager, kept so tests can read scores, settings and player data.
            /// </summary>
            public GameManager Game;
            public FootballScene Scene;
            public GameUI UI;
            public FootballModeUI ModeUI;
            public Arena Arena;
            public ScoreCounter Counter;
            /// <summary>
            /// The trigger components inside each goal, not the goal roots that Counter holds;
            /// tests pass these to Goal.
            /// </summary>
            public FootballGoal RedGoal, BlueGoal;
            public BallLauncher Launcher;

            /// <summary>
            /// Order matters: settings and ball prefabs exist before anything wakes, the scene is
            /// found right after the Loader is made, and the level is wired while inactive and only
            /// then activated.
            /// </summary>
            public Match(GameRun run, Utils.GameMode mode, Utils.SportsType sport, Utils.LevelTheme theme)
            {
                Game = run.Game;
                // The match settings the scene holds on the game manager, as the menus set them
                // for a match against the computer.
                Game.matchSettings = new GameManager.MatchSettings();
                Game.matchSettings.gameMode = mode;
                // Player two is the computer, as for a match started against the CPU.
                Game.matchSettings.p2AIOn = true;
                Game.matchSettings.ballScale = 1f;
                Game.matchSettings.p1Scale = 1f;
                Game.matchSettings.p2Scale = 1f;
                Game.matchSettings.timer = 0f;
                // Three goals to end the match, so the single goal in the goal tests leaves
                // gameEnded false.
                Game.matchLength = 3;

                // The prefabs must be registered before the first frames, when the counter spawns
                // its first ball from them.
                MakeBallPrefabs();

                UI = GameScreen();
                ModeUI = UI.panelFootballModeUI.GetComponent<FootballModeUI>();

                // The scene's camera.
                var camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraResizer), typeof(NormalTimeOnQuit));
                camera.tag = "MainCamera";

                // The scene's loader makes the scene manager with the football scene.
                new GameObject("Loader", typeof(Loader));
                // Found in the same call that created the Loader, so the scene manager must
                // already exist by then; otherwise Find returns null and GetComponent throws.
                Scene = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<FootballScene>();

                // The arena (a level prefab, loaded by the round's LoadLevel on the engine).
                var level = new GameObject("Level");
                // Kept inactive so Arena and ScoreCounter don't run their start-up with unassigned
                // fields; it is activated once everything is wired.
                level.SetActive(false);
                Arena = level.AddComponent<Arena>();
                Arena.theme = theme;
                var pitch = Child(level, "Pitch");
                Counter = pitch.AddComponent<ScoreCounter>();
                Counter.sportsType = sport;
                // An empty array rather than null; the sudden-death balls the test checks are the
                // ones the counter spawns of its sport's type.
                Counter.suddenDeathBalls = new GameObject[0];
                Counter.gui = Child(pitch, "Score");
                Counter.text1 = Child(pitch, "Score1", typeof(GUIText)).GetComponent<GUIText>();
                Counter.text2 = Child(pitch, "Score2", typeof(GUIText)).GetComponent<GUIText>();
                Counter.ballSpawn = Child(pitch, "BallSpawn");
                // Layout used by the driver tests: ball spawn above the centre, red goal at x 400,
                // blue goal at x -400, launcher at (0, 300), and the test cars at x 200.
                Counter.ballSpawn.transform.position = new Vector3(0f, 200f, 0f);
                Counter.redGoal = Child(pitch, "NewGoalRed", typeof(Animator));
                Counter.redGoal.transform.position = new Vector3(400f, 0f, 0f);
                // The FootballGoal sits two levels under the goal root (root, Goal, Goal1) with a
                // box collider and a rigidbody; a ball in the red one scores for player one.
                RedGoal = Child(Child(Counter.redGoal, "Goal"), "Goal1", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(FootballGoal)).GetComponent<FootballGoal>();
                Counter.blueGoal = Child(pitch, "NewGoalBlue", typeof(Animator));
                Counter.blueGoal.transform.position = new Vector3(-400f, 0f, 0f);
                BlueGoal = Child(Child(Counter.blueGoal, "Goal"), "Goal2", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(FootballGoal)).GetComponent<FootballGoal>();
                var launcher = Child(pitch, "BallLauncher", typeof(Animator), typeof(Rigidbody2D));
                launcher.transform.position = new Vector3(0f, 300f, 0f);
                Launcher = launcher.AddComponent<BallLauncher>();
                Launcher.LaunchPositionObject = Child(launcher, "LaunchPosition");
                // The launcher's base holds a screen of six images with four leds beside it, and
                // its point holds a barrel with cannon and glow sprites.
                var screen = Child(Child(launcher, "base"), "Screen", typeof(SpriteRenderer));
                for (int i = 0; i < 6; i++) Child(screen, "Image" + i, typeof(SpriteRenderer));
                for (int i = 0; i < 4; i++) Child(screen.transform.parent.gameObject, "Led", typeof(SpriteRenderer));
                Launcher.point = Child(launcher, "Point");
                var barrel = Child(Launcher.point, "Barrel");
                Child(barrel, "Cannon", typeof(SpriteRenderer));
                Child(barrel, "Glow", typeof(SpriteRenderer));
                // The counter keeps the launcher's object; the ball waits parented to
                // LaunchPositionObject until the kick-off, as the ball test asserts.
                Counter.ballLauncher = launcher;
                level.SetActive(true);
                // The scene's arena is set directly, as a loaded level would be.
                Scene.mapScript = Arena;
                // As the round's start does: normal speed (an earlier match may have ended in slow motion).
                Scene.StopSlowMotion();
                // Private field of BaseScene, set by reflection so the scene scores through this
                // counter; a renamed field makes GetField return null and this line throw.
                typeof(BaseScene).GetField("_scoreCounter", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Scene, Counter);
            }

            /// <summary>The match scene's game screen: GameUI with the sports HUD, the goal menu and the football score display.</summary>
            internal static GameUI GameScreen()
            {
                // The game screen.
                var canvas = new GameObject("GameCanvas");
                // Inactive while its fields are assigned, activated at the end so GameUI starts
                // with everything in place.
                canvas.SetActive(false);
                var UI = canvas.AddComponent<GameUI>();
                canvas.AddComponent<CanvasScaler>();
                UI.panel1PControls = Child(canvas, "Panel1P");
                UI.panel2PControls = Child(canvas, "Panel2P");
                UI.panelPauseMenu = Child(canvas, "Pause");
                UI.panelGameOverMenu = Child(canvas, "GameOver");
                UI.FPSCounter = Child(canvas, "FPS");
                UI.CoinCounter = Child(canvas, "Coins");
                // The coin counter gets two buttons, each with a clickable child, plus a glow and
                // a bubble.
                var coins = UI.CoinCounter.AddComponent<CoinCounter>();
                coins.Button = Child(UI.CoinCounter, "Button", typeof(Image));
                Child(coins.Button, "Click", typeof(Button));
                coins.Button2 = Child(UI.CoinCounter, "Button2", typeof(Image));
                Child(coins.Button2, "Click", typeof(Button));
                coins.glow = Child(UI.CoinCounter, "Glow");
                coins.exclamationMarkBubble = Child(UI.CoinCounter, "Bubble");
                UI.skipMissionButton = Child(canvas, "Skip");
                UI.GoalMenu = Child(canvas, "GoalMenu");
                // Hidden at first; a goal with continuous matches off brings it up, and the
                // kick-off after a continuous goal leaves it hidden.
                UI.GoalMenu.SetActive(false);
                Child(UI.GoalMenu, "GoalText", typeof(Text), typeof(LocalizedLabel));
                Child(UI.GoalMenu, "WatchReplayText", typeof(Text));
                Child(UI.GoalMenu, "Counter", typeof(Text));
                Child(Child(UI.GoalMenu, "Buttons"), "WatchReplay");
                var hud = Child(canvas, "Hud");
                // The sports HUD; the challenge test reads its timeText, e.g. "0.5 s" half way
                // through a one-second timer.
                UI._hudUiScript = hud.AddComponent<SportsHudScript>();
                UI._hudUiScript.timeContainer = Child(hud, "TimeContainer", typeof(Image)).GetComponent<Image>();
                UI._hudUiScript.collectContainer = Child(hud, "CollectContainer", typeof(Image)).GetComponent<Image>();
                UI._hudUiScript.timeText = Child(hud, "Time", typeof(Text), typeof(Shadow)).GetComponent<Text>();
                UI._hudUiScript.CollectCounter = Child(hud, "Collected", typeof(Text)).GetComponent<Text>();
                UI._hudUiScript.timeDescriptionText = Child(hud, "TimeDescription", typeof(Text)).GetComponent<Text>();
                UI._hudUiScript.pauseText = Child(hud, "PauseText", typeof(Text));
                UI.panelFootballModeUI = Child(canvas, "FootballModeUI", typeof(Animator));
                var ModeUI = UI.panelFootballModeUI.AddComponent<FootballModeUI>();
                ModeUI.scoreText = Child(UI.panelFootballModeUI, "ScoreText", typeof(Text));
                ModeUI.winText = Child(UI.panelFootballModeUI, "WinText", typeof(Text));
                ModeUI.fadeScreen = Child(UI.panelFootballModeUI, "Fade");
                ModeUI.redSpinner = Child(UI.panelFootballModeUI, "RedSpinner", typeof(SpriteRenderer));
                ModeUI.blueSpinner = Child(UI.panelFootballModeUI, "BlueSpinner", typeof(SpriteRenderer));
                // Each player has a gray row and a lit row of three stars; only the lit rows carry
                // an Animator.
                ModeUI.p1BlancStars = Stars(UI.panelFootballModeUI, "P1GrayStars", false);
                ModeUI.p1ScoreStars = Stars(UI.panelFootballModeUI, "P1Stars", true);
                ModeUI.p2BlancStars = Stars(UI.panelFootballModeUI, "P2GrayStars", false);
                ModeUI.p2ScoreStars = Stars(UI.panelFootballModeUI, "P2Stars", true);
                canvas.SetActive(true);
                return UI;
            }

            /// <summary>
            /// Returns three stars named Star0 to Star2 under a new row; the goal test finds player
            /// one's first goal at index 0 and player two's at the last index, 2.
            /// </summary>
            static GameObject[] Stars(GameObject parent, string name, bool animated)
            {
                var row = Child(parent, name, typeof(RectTransform));
                var stars = new GameObject[3];
                for (int i = 0; i < stars.Length; i++)
                    stars[i] = animated ? Child(row, "Star" + i, typeof(Animator)) : Child(row, "Star" + i);
                return stars;
            }

            // The balls of every sport, as the match settings manager's list holds them.
            internal static void MakeBallPrefabs()
            {
                // The holder stays inactive so the prefab balls never run their own scripts.
                var prefabs = new GameObject("BallPrefabs");
                prefabs.SetActive(false);
                var balls = new List<Football>();
                // One ball per BallType, in enum order; a name ending in "SuddenDeath" (both
                // SuddenDeath and PuckSuddenDeath, for example) gets SuddenDeathBall instead of
                // Football.
                foreach (Football.BallType type in Enum.GetValues(typeof(Football.BallType)))
                {
                    bool suddenDeath = type.ToString().EndsWith("SuddenDeath", StringComparison.Ordinal);
                    var ball = Child(prefabs, "Ball" + type, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(BallExplosion));
                    // The "Football" tag is what lets a ball score; the golf and street basketball
                    // test sets it again before its goal.
                    ball.tag = "Football";
                    Child(ball, "Inner", typeof(SpriteRenderer));
                    Child(ball, "Trail", typeof(TrailRenderer));
                    Football football = suddenDeath ? ball.AddComponent<SuddenDeathBall>() : ball.AddComponent<Football>();
                    football._BallType = type;
                    // Golf and street basketball balls also get their sport's behaviour, which
                    // keeps the player who touched the ball last.
                    if (type == Football.BallType.GolfBall) ball.AddComponent<GolfBall>();
                    if (type == Football.BallType.StreetBasketball) ball.AddComponent<StreetBasketballBehaviour>();
                    balls.Add(football);
                }
                // Replaces the singleton's list, so every Match re-registers fresh prefabs.
                SingletonBase<MatchSettingsManager>.Instance.Balls = balls.ToArray();
            }

            // The engine's physics reports the ball in the goal's trigger.
            public void Goal(FootballGoal goal, GameObject ball)
            {
                // Detached first so the world position set next is not relative to the launch
                // position it waits under.
                ball.transform.SetParent(null);
                ball.transform.position = goal.transform.position;
                // Fakes the physics report of the ball entering the goal's trigger; the goal runs
                // its scoring the same frame, so tests can assert without extra frames.
                Send(goal, "OnTriggerEnter2D", ball.GetComponent<Collider2D>());
            }

            /// <summary>
            /// Read straight from the game manager, where the scene keeps the match score.
            /// </summary>
            public int Score1 { get { return Game.footballScore1; } }
            public int Score2 { get { return Game.footballScore2; } }
        }

        // The car a computer driver steers: its body and helmet, as Init finds them in the car prefab.
        static CarBehavior Car(Vector3 position, float rotation = 0f)
        {
            // Stays inactive: Init is called directly to find the tagged body and helmet, and no
            // engine callbacks of the car run.
            var go = new GameObject("Car");
            go.SetActive(false);
            var car = go.AddComponent<CarBehavior>();
            var body = Child(go, "Body", typeof(Rigidbody2D));
            body.tag = "Body";
            body.transform.position = position;
            // Rotation is about z, in degrees; the motor sports driver test passes 0, 240 and 315
            // to tilt the car.
            body.transform.rotation = Quaternion.Euler(0f, 0f, rotation);
            var helmet = Child(go, "Helmet", typeof(Rigidbody2D));
            helmet.tag = "Helmet";
            // The helmet sits 20 units above the body.
            helmet.transform.position = position + new Vector3(0f, 20f, 0f);
            car.Init();
            return car;
        }

        // ---- the ball of the sport ----

        [Theory]
        [InlineData(Utils.SportsType.Football, Football.BallType.Classic, Football.BallType.SuddenDeath)]
        [InlineData(Utils.SportsType.Icehockey, Football.BallType.Puck, Football.BallType.PuckSuddenDeath)]
        [InlineData(Utils.SportsType.AmericanFootball, Football.BallType.AmericanFootball, Football.BallType.AmericanFootballSuddenDeath)]
        [InlineData(Utils.SportsType.Golf, Football.BallType.GolfBall, Football.BallType.GolfBall)]
        [InlineData(Utils.SportsType.Basketball, Football.BallType.Basketball, Football.BallType.BasketballSuddenDeath)]
        [InlineData(Utils.SportsType.StreetBasketball, Football.BallType.StreetBasketball, Football.BallType.StreetBasketball)]
        public void TheArenaPlaysTheBallOfItsSport(Utils.SportsType sport, Football.BallType ball, Football.BallType suddenDeathBall)
        {
            using (var run = new GameRun())
            {
                var match = new Match(run, Utils.GameMode.Football, sport, Utils.LevelTheme.Football);
                // Special balls are set off before the first frames, when the counter picks its
                // ball.
                PlayerPrefs.SetInt("SpecialBallsEnabled", -1);
                run.Frames(2);

                Assert.Equal(ball, match.Counter.ball.GetComponent<Football>()._BallType);
                Assert.Equal(match.Launcher.LaunchPositionObject.transform, match.Counter.ball.transform.parent);
                // Golf and street basketball have no sudden-death ball, so asking for SuddenDeath
                // yields the sport's normal ball type.
                Assert.Equal(suddenDeathBall, match.Counter.SpawnBall(Football.BallType.SuddenDeath).GetComponent<Football>()._BallType);
            }
        }

        // ---- the goals ----

        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 2)]
        public void ABallInAGoalScoresForThePlayerOfThatGoal(bool redGoal, int scorer)
        {
            using (var run = new GameRun())
            {
                var match = new Match(run, Utils.GameMode.Football, Utils.SportsType.Football, Utils.LevelTheme.Football);
                // Starting at 12, a player-one goal raises it to 13 and a computer goal lowers it
                // to 11.
                match.Game.PlayerData.AIDifficulty = 12;
                run.Frames(2);

                match.Goal(redGoal ? match.RedGoal : match.BlueGoal, match.Counter.ball);
                run.Frames(40);

                Assert.Equal(scorer == 1 ? 1 : 0, match.Score1);
                Assert.Equal(scorer == 2 ? 1 : 0, match.Score2);
                // The computer plays harder after the player's goal, easier after its own.
                Assert.Equal(scorer == 1 ? 13 : 11, match.Game.PlayerData.AIDifficulty);
                GameObject[] stars = scorer == 1 ? match.ModeUI.p1ScoreStars : match.ModeUI.p2ScoreStars;
                // Player one's row lights from index 0, player two's from the last index.
                Assert.True(stars[scorer == 1 ? 0 : stars.Length - 1].activeSelf);
                // Continuous matches are off at first: the goal menu comes up in slow motion.
                Assert.Equal(0.5f, Time.timeScale);
                Assert.True(match.UI.GoalMenu.activeSelf);
                Assert.False(match.UI.panel1PControls.activeSelf);
                Assert.True(match.UI.blockBackButton);
                Assert.False(match.Game.gameEnded);
            }
        }

        [Fact]
        public void InContinuousMatchesTheBallIsKickedOffAgainAfterAGoal()
        {
            using (var run = new GameRun())
            {
                var match = new Match(run, Utils.GameMode.Football, Utils.SportsType.Football, Utils.LevelTheme.Football);
                // The key is spelt as the game reads it; with it on, a goal kicks off again
                // instead of ending the round.
                PlayerPrefs.SetInt("ContinousMatchesEnabled", 1);
                // A short respawn so the kick-off falls well within the 150 frames that follow.
                match.Counter.ballRespawnTime = 0.5f;
                run.Frames(2);
                GameObject ball = match.Counter.ball;

                match.Goal(match.RedGoal, ball);
                // A second trigger by the same ball before the kick-off scores nothing.
                match.Goal(match.BlueGoal, ball);
                // Enough frames for the respawn and kick-off; the ball ends back under the launch
                // position, active and at normal time.
                run.Frames(150);

                Assert.Equal(1, match.Score1);
                Assert.Equal(0, match.Score2);
                Assert.Equal(match.Launcher.LaunchPositionObject.transform, ball.transform.parent);
                Assert.True(ball.activeSelf);
                Assert.True(match.Counter.ballSpawned);
                Assert.Equal(1f, Time.timeScale);
                Assert.False(match.UI.GoalMenu.activeSelf);
            }
        }

        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 2)]
        public void AGolfOrStreetBasketballGoalScoresForThePlayerWhoTouchedTheBallLast(bool golf, int lastTouched)
        {
            using (var run = new GameRun())
            {
                var match = golf
                    ? new Match(run, Utils.GameMode.Football, Utils.SportsType.Golf, Utils.LevelTheme.Golf)
                    : new Match(run, Utils.GameMode.Football, Utils.SportsType.StreetBasketball, Utils.LevelTheme.StreetBasketball);
                run.Frames(2);
                GameObject ball = match.Counter.ball;
                // What a car's touch leaves on the ball: its player, and the tag that lets it score.
                if (golf) ball.GetComponent<GolfBall>().lastTouchedPlayer = lastTouched;
                else ball.GetComponent<StreetBasketballBehaviour>().lastTouchedPlayer = lastTouched;
                // A car's touch leaves the tag; without it the goal ignores the ball.
                ball.tag = "Football";

                // The hole or hoop on the other player's side.
                match.Goal(lastTouched == 1 ? match.BlueGoal : match.RedGoal, ball);

                Assert.Equal(lastTouched == 1 ? 1 : 0, match.Score1);
                Assert.Equal(lastTouched == 2 ? 1 : 0, match.Score2);
            }
        }

        [Theory]
        [InlineData(true, -50f, 1)]
        [InlineData(true, 50f, 0)]
        [InlineData(false, -50f, 0)]
        public void AHoopScoresOnlyABallThatFallsThroughIt(bool registered, float ballSpeedY, int goals)
        {
            using (var run = new GameRun())
            {
                var match = new Match(run, Utils.GameMode.Football, Utils.SportsType.Basketball, Utils.LevelTheme.Basketball);
                // The hoop collider hangs under the red goal and becomes that goal's ColliderN.
                var hoop = Child(match.Counter.redGoal, "HoopCollider", typeof(BoxCollider2D)).AddComponent<BasketballHoopCollider>();
                match.RedGoal.ColliderN = hoop;
                run.Frames(2);
                GameObject ball = match.Counter.ball;
                ball.transform.SetParent(null);
                ball.GetComponent<Collider2D>().enabled = true;
                ball.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, ballSpeedY);

                // Cases: registered and falling (y -50) scores one; registered but rising (y 50)
                // scores nothing; falling but never registered scores nothing.
                if (registered) Send(hoop, "OnTriggerStay2D", ball.GetComponent<Collider2D>());
                Send(match.RedGoal, "OnTriggerEnter2D", ball.GetComponent<Collider2D>());

                Assert.Equal(goals, match.Score1);
            }
        }

        // ---- the match timer and sudden death ----

        [Fact]
        public void SuddenDeathSendsTheSportsSuddenDeathBallsAfterTwelveSecondsWithoutAGoal()
        {
            using (var run = new GameRun())
            {
                var match = new Match(run, Utils.GameMode.Football, Utils.SportsType.Icehockey, Utils.LevelTheme.Icehockey);
                run.Frames(2);

                // No sudden-death balls after 960 frames without a goal, some after 120 more.
                run.Frames(60 * 16);
                Assert.Empty(match.Counter.spawnedSuddenDeathBalls);
                run.Frames(60 * 2);

                Assert.NotEmpty(match.Counter.spawnedSuddenDeathBalls);
                foreach (GameObject ball in match.Counter.spawnedSuddenDeathBalls)
                {
                    // Each spawned ball is the ice hockey sudden-death puck, waiting under the
                    // launch position like a normal ball.
                    Assert.Equal(Football.BallType.PuckSuddenDeath, ball.GetComponent<Football>()._BallType);
                    Assert.Equal(match.Launcher.LaunchPositionObject.transform, ball.transform.parent);
                }
            }
        }

        [Fact]
        public void ASuddenDeathBallExplodesWhenItsFuseRunsOut()
        {
            using (var run = new GameRun())
            {
                var match = new Match(run, Utils.GameMode.Football, Utils.SportsType.Football, Utils.LevelTheme.Football);
                run.Frames(2);
                GameObject ball = match.Counter.SpawnBall(Football.BallType.SuddenDeath);
                run.Frames(1);

                // A one-second fuse: after 30 frames the ball still exists with its inner sprite's
                // green channel lowered, and after 60 more it is gone.
                ball.GetComponent<SuddenDeathBall>().DeathAfterTime(1f);
                run.Frames(30);
                Assert.True(ball != null);
                Assert.True(ball.transform.GetChild(0).GetComponent<SpriteRenderer>().color.g < 187f / 255f);
                run.Frames(60);

                // Unity's equality reports a destroyed object as null, so this checks the ball was
                // destroyed.
                Assert.True(ball == null);
            }
        }

        [Fact]
        public void WhenAChallengesTimeRunsOutTheChallengeEnds()
        {
            using (var run = new GameRun())
            {
                var match = new Match(run, Utils.GameMode.FootballKoth, Utils.SportsType.Football, Utils.LevelTheme.Football);
                // A Thursday's challenge, as the time manager's last poll left the network time:
                // collect what you can in the time; SetupKoth gives it its settings.
                match.Game.PlayerData.networkDateTimeReference = new DateTime(2025, 3, 6, 12, 0, 0);
                // The mask clears the sign bit, so the tick reference stays non-negative once
                // TickCount wraps.
                match.Game.PlayerData.processorTimeReference = Environment.TickCount & int.MaxValue;
                // The challenge chosen for this time reference has id 3.
                Assert.Equal(3, match.Game.kothChallengeManager.GetKothChallenge().id);
                match.Game.matchSettings.timer = 1f;
                // Sudden death is off so only the one-second timer can end the challenge.
                match.Counter.useSuddenDeath = false;
                run.Frames(30);
                Assert.Equal("0.5 s", match.UI._hudUiScript.timeText.text);
                Assert.Equal(0, match.Scene.itemsCollected);
                Assert.False(match.Game.gameEnded);

                run.Frames(60);

                Assert.True(match.Game.gameEnded);
                Assert.Equal(0, match.Scene.itemsCollected);
                Assert.Equal(0, match.Game.PlayerData.currentKothScore);
                // Index 3 matches the challenge id asserted above; nothing was collected, so both
                // score and high score stay 0.
                Assert.Equal(0, match.Game.PlayerData.kothHighScores[3]);
                Assert.True(match.ModeUI.winText.activeSelf);
                Assert.True(match.ModeUI.fadeScreen.activeSelf);
            }
        }

        // ---- the computer drivers ----

        [Theory]
        [InlineData(0f, 1f)]
        [InlineData(300f, -1f)]
        [InlineData(600f, -1f)]
        public void TheFootballDriverGoesForTheBallFromBehindIt(float ballX, float control)
        {
            using (var run = new GameRun())
            {
                var match = new Match(run, Utils.GameMode.Football, Utils.SportsType.Football, Utils.LevelTheme.Football);
                run.Frames(2);
                // Marked launched so the driver treats the ball as in play.
                match.Launcher.ballLaunched = true;
                match.Counter.ball.transform.SetParent(null);
                match.Counter.ball.transform.position = new Vector3(ballX, 0f, 0f);
                // The car's body is at x 200; a ball at x 0 gives control 1, at x 300 or 600
                // control -1.
                CarBehavior car = Car(new Vector3(200f, 0f, 0f));

                // The driver is built on the car with the scene's cars and destroyed at the end of
                // the test.
                var driver = new AIFootballController(car.gameObject, match.Scene.cars, Utils.LevelTheme.Football);

                Assert.Equal(control, driver.GetControl());
                driver.Destroy();
            }
        }

        [Theory]
        [InlineData(false, 0f, 0f)]
        [InlineData(true, 0f, 1f)]
        [InlineData(true, 300f, -1f)]
        public void TheAmericanFootballDriverWaitsForTheKickOffThenGoesForTheBallFromBehindIt(bool launched, float ballX, float control)
        {
            using (var run = new GameRun())
            {
                var match = new Match(run, Utils.GameMode.Football, Utils.SportsType.AmericanFootball, Utils.LevelTheme.AmericanFootball);
                run.Frames(2);
                // Before the launch the driver gives 0; after it, a ball at x 0 gives 1 and at x
                // 300 gives -1.
                match.Launcher.ballLaunched = launched;
                match.Counter.ball.transform.SetParent(null);
                match.Counter.ball.transform.position = new Vector3(ballX, 0f, 0f);
                CarBehavior car = Car(new Vector3(200f, 0f, 0f));

                var driver = new AIAmericanFootballController(car.gameObject, match.Scene.cars, Utils.LevelTheme.AmericanFootball);

                Assert.Equal(control, driver.GetControl());
                driver.Destroy();
            }
        }

        [Theory]
        [InlineData(0f, 0f, 1f, 0f)]
        [InlineData(400f, 0f, -1f, 0f)]
        [InlineData(210f, 60f, 1f, 1f)]
        public void TheBasketballDriverGoesForTheNearestBallAndJumpsForOneJustAbove(float ballX, float ballY, float control, float jump)
        {
            using (var run = new GameRun())
            {
                var match = new Match(run, Utils.GameMode.Football, Utils.SportsType.Basketball, Utils.LevelTheme.Basketball);
                run.Frames(2);
                match.Launcher.ballLaunched = true;
                match.Counter.ball.transform.SetParent(null);
                match.Counter.ball.transform.position = new Vector3(ballX, ballY, 0f);
                CarBehavior car = Car(new Vector3(200f, 0f, 0f));
                var driver = new AIBasketballController(car.gameObject, match.Scene.cars, Utils.LevelTheme.Basketball);
                // It holds still (or backs off, at random) for the first seconds after the kick-off.
                for (int i = 0; i < 210; i++) driver.GetControl();
                // One GetJump call before the asserts so the measured call is not the first.
                driver.GetJump(match.UI);

                // A ball at x 0 gives 1 and at x 400 gives -1; a ball at (210, 60), just above the
                // car at x 200, gives control 1 and jump 1.
                Assert.Equal(control, driver.GetControl());
                Assert.Equal(jump, driver.GetJump(match.UI));
                driver.Destroy();
            }
        }

        [Theory]
        [InlineData(0f, 0f, -1f, 0f)]
        [InlineData(240f, 0f, -1f, 0f)]
        [InlineData(315f, 200f, -1f, 1f)]
        public void TheMotorSportsDriverRightsTheCarAndJumpsOverBumps(float rotation, float speed, float control, float jump)
        {
            using (var run = new GameRun())
            {
                var match = new Match(run, Utils.GameMode.Football, Utils.SportsType.MotorSports, Utils.LevelTheme.MotorSports);
                run.Frames(2);
                // Rotation 0 or 240 with no speed gives control -1 and no jump; rotation 315
                // moving at 200 gives control -1 and jump 1.
                CarBehavior car = Car(new Vector3(200f, 0f, 0f), rotation);
                car.Body.velocity = new Vector2(speed, 0f);
                var driver = new AIMotorSportsController(car.gameObject, match.Scene.cars, Utils.LevelTheme.MotorSports);

                Assert.Equal(control, driver.GetControl());
                Assert.Equal(jump, driver.GetJump(match.UI));
                driver.Destroy();
            }
        }
    }
}
