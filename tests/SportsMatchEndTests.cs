using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The sports matches played with the arena and cars the match loads (placed where the art would be): the goal
    /// that ends a match, its rewards and statistics, the golf driver beside its opponent and the motor sports track.
    /// </summary>
    public class SportsMatchEndTests
    {
        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            return SportsMatchTests.Child(parent, name, components);
        }

        static Text Label(GameObject parent, string name)
        {
            return Child(parent, name, typeof(Text)).GetComponent<Text>();
        }

        static string Localized(string key)
        {
            return SingletonBase<LocalizationManager>.Instance.GetString(key);
        }

        /// <summary>A match scene as car selection starts it, on arena 5 made of the given sport.</summary>
        internal sealed class Match
        {
            public GameRun Run;
            public FootballScene Scene;
            public GameUI UI;
            public FootballModeUI ModeUI;
            public DroneMenuHandler Drones;
            // The pitch's score counter: with continuous matches off each goal's new round brings a new one.
            public ScoreCounter Counter { get { return UnityEngine.Object.FindObjectOfType<ScoreCounter>(); } }

            public Match(GameRun run, Utils.LevelTheme theme, Utils.SportsType sport, bool cpu, Action<GameObject> level = null, Utils.GameMode mode = Utils.GameMode.Football)
            {
                Run = run;
                var arena = (GameObject)Resources.Load("Levels/Level5");
                arena.GetComponent<Arena>().theme = theme;
                if (level != null) level(arena);
                // The arena backgrounds of the other sports, as the football one is placed.
                UnityEngine.Object background = Resources.Load("Scene/ArenaBackgroundFootball");
                Resources.PlaceForTest("Scene/ArenaBackgroundGolf", background);
                Resources.PlaceForTest("Scene/ArenaBackground", background);
                var pitch = ((GameObject)Resources.Load("LevelsActual/Level5")).GetComponentInChildren<ScoreCounter>(true);
                pitch.sportsType = sport;
                Launcher(pitch.ballLauncher);
                ClassicMatchTests.HandOn(run, cpu);
                // A mode the main menu starts (king of the hill) sets its own mode on the way.
                run.Game.matchSettings.gameMode = mode;

                SportsMatchTests.Match.MakeBallPrefabs();
                var camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraResizer));
                camera.tag = "MainCamera";
                UI = SportsMatchTests.Match.GameScreen();
                ModeUI = UI.panelFootballModeUI.GetComponent<FootballModeUI>();
                UI.tutorialSplash = Child(UI.gameObject, "TutorialSplash");
                UI.tutorialSplash.SetActive(false);
                Child(UI.tutorialSplash, "HelpText", typeof(Text), typeof(LocalizedLabel));
                UI.specialOfferSplash = Child(UI.gameObject, "SpecialOfferSplash");
                UI.specialOfferSplash.SetActive(false);
                GameOverMenu(UI);
                Drones = DroneHandler();
                run.Game.BobbleHeadPrefab = BobbleHead();
                new GameObject("Loader", typeof(Loader));
                run.Frames(2);
                Scene = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<FootballScene>();
            }

            // The rest of the pitch's ball launcher: its leds, screen images, cannon and the plane that flies it.
            static void Launcher(GameObject launcher)
            {
                launcher.AddComponent<Rigidbody2D>();
                var plane = launcher.AddComponent<Plane>();
                plane.PlaneBody = launcher.GetComponent<Rigidbody2D>();
                plane.FlightPointContainer = Child(launcher, "FlightPoints");
                plane.StartImmidiately = false;
                GameObject screen = launcher.transform.Find("base/Screen").gameObject;
                for (int i = 0; i < 6; i++) Child(screen, "Image" + i, typeof(SpriteRenderer));
                for (int i = 0; i < 4; i++) Child(screen.transform.parent.gameObject, "Led", typeof(SpriteRenderer));
                var launcherScript = launcher.GetComponent<BallLauncher>();
                launcherScript.point = Child(launcher, "Point");
                GameObject barrel = Child(launcherScript.point, "Barrel");
                Child(barrel, "Cannon", typeof(SpriteRenderer));
                Child(barrel, "Glow", typeof(SpriteRenderer));
            }

            // The game-over menu with its buttons and their layouts, as GameUI shows it once a reward is taken.
            static void GameOverMenu(GameUI ui)
            {
                GameObject menu = ui.panelGameOverMenu;
                menu.SetActive(false);
                var panel = menu.AddComponent<GameOverPanel>();
                panel.coinCountObj = Child(menu, "CoinCount", typeof(Text));
                panel.shineObj = Child(menu, "Shine");
                panel.buttonPanelObj = Child(menu, "Buttons", typeof(RectTransform));
                panel.buttonSetupObj = Child(panel.buttonPanelObj, "Setup");
                panel.skipButton = ui.skipMissionButton;
                panel.retryButton = ui.retryButton = Child(panel.buttonPanelObj, "Retry");
                panel.buttonBackObj = ui.backButton = Child(panel.buttonPanelObj, "Back", typeof(Animator));
                panel.watchReplayButton = ui.watchReplyButton = Child(panel.buttonPanelObj, "Replay");
                panel.buttonBackMissionCompleteObj = ui.backButtonMissionComplete = Child(panel.buttonPanelObj, "BackMissionComplete");
                panel.infoText = Label(menu, "Info");
                foreach (string name in new[] { "ButtonLayout1", "ButtonLayout2", "ButtonLayout3" })
                {
                    GameObject layout = Child(menu, name);
                    for (int i = 0; i < 5; i++) Child(layout, "Place" + i).transform.position = new Vector3(100 * i, name.Last() * 10, 0);
                    typeof(GameOverPanel).GetField(name).SetValue(panel, layout);
                }
            }

            // The match scene's drone handler: four layouts of two places, the reward drones and the prize machine drone.
            static DroneMenuHandler DroneHandler()
            {
                var canvas = new GameObject("DroneCanvas", typeof(RectTransform));
                canvas.SetActive(false);
                var drones = canvas.AddComponent<DroneMenuHandler>();
                drones.layouts = Enumerable.Range(0, 4).Select(i =>
                {
                    GameObject layout = Child(canvas, "Layout" + i);
                    Child(layout, "Place0", typeof(RectTransform));
                    Child(layout, "Place1", typeof(RectTransform));
                    return layout;
                }).ToArray();
                GameObject prefabs = Child(canvas, "Prefabs");
                prefabs.SetActive(false);
                drones.prefabRewardNormalDrone = RewardDrone(prefabs, "RewardNormal");
                drones.prefabRewardBigDrone = RewardDrone(prefabs, "RewardBig");

                GameObject casino = Child(prefabs, "CasinoDrone", typeof(RectTransform), typeof(DroneMenuItem));
                var shop = casino.AddComponent<ShopMenuHandler>();
                shop.moveBase = Child(casino, "MoveBase", typeof(Image)).GetComponent<Image>();
                shop.showShopButton = Child(casino, "ShowShop", typeof(Button)).GetComponent<Button>();
                shop.showCasinoButton = Child(casino, "ShowCasino", typeof(Button)).GetComponent<Button>();
                shop.prizeMachineTitle = Label(casino, "Title");
                shop.shop = Child(casino, "Shop");
                shop.shop.SetActive(false);
                shop.casino = Child(casino, "Casino");
                var machine = shop.casino.AddComponent<CasinoMenu>();
                machine.tutorialPopUp = Child(shop.casino, "Tutorial");
                machine.coinsTotalText = Label(shop.casino, "CoinsTotal");
                machine.slot2Anim = Child(shop.casino, "Reel2", typeof(Animator)).GetComponent<Animator>();
                machine.winPopup = Child(shop.casino, "WinPopup");
                machine.winPopup.SetActive(false);
                var popup = machine.winPopup.AddComponent<WinPopUpScript>();
                popup.menu = machine;
                popup.btn = Child(machine.winPopup, "Close", typeof(Button)).GetComponent<Button>();
                drones.prefabCasinoDrone = casino;
                canvas.SetActive(true);
                return drones;
            }

            static GameObject RewardDrone(GameObject parent, string name)
            {
                GameObject drone = Child(parent, name, typeof(RectTransform), typeof(DroneMenuItem));
                var reward = drone.AddComponent<DroneReward>();
                reward.normalRewardAmountText = Label(drone, "Normal");
                reward.adRewardAmountText = Label(drone, "Ad");
                reward.claimBigRewardButton = Child(drone, "ClaimBig", typeof(Image), typeof(Button)).GetComponent<Button>();
                return drone;
            }

            // The game manager's bobble head prefab: its graphics and its speech bubbles of a title and a text.
            static GameObject BobbleHead()
            {
                var bobble = new GameObject("BobbleHead", typeof(RectTransform), typeof(Animator));
                bobble.SetActive(false);
                var head = bobble.AddComponent<SportsBobbleHeadManager>();
                head.Graphics = Child(bobble, "BobbleHeadGraphics");
                Child(Child(head.Graphics, "Head"), "Helmet", typeof(Image));
                foreach (string part in new[] { "Hands", "Middle", "Top", "Legs" }) Child(head.Graphics, part, typeof(Image));
                head.Bubbles = Child(bobble, "Bubbles");
                head.Buttons = Child(bobble, "Buttons");
                head.Bubble = Child(head.Bubbles, "Bubble").AddComponent<SportsBobbleHeadBubble>();
                GameObject b = head.Bubble.gameObject;
                head.Bubble.MissionBubble = Child(b, "Mission");
                head.Bubble.NormalBubble = Child(b, "Normal");
                head.Bubble.CrossPromoBubble = Child(b, "CrossPromo");
                head.Bubble.OnboardBubble = Child(b, "Onboard");
                head.Bubble.RewardBubble = Child(b, "Reward");
                head.Bubble.RewardBubbleIpad = Child(b, "RewardIpad");
                foreach (GameObject reward in new[] { head.Bubble.RewardBubble, head.Bubble.RewardBubbleIpad })
                {
                    Child(reward, "Title", typeof(Text), typeof(LocalizedLabel));
                    Child(reward, "Text", typeof(Text), typeof(LocalizedLabel));
                }
                return bobble;
            }

            public GameObject Ball { get { return Counter.ball; } }

            // The engine's physics reports the ball in a goal's trigger: the red goal is player one's to score in.
            public void Goal(int scorer)
            {
                GameObject goal = scorer == 1 ? Counter.redGoal : Counter.blueGoal;
                FootballGoal trigger = goal.GetComponentInChildren<FootballGoal>();
                Ball.transform.SetParent(null);
                Ball.transform.position = trigger.transform.position;
                typeof(FootballGoal).GetMethod("OnTriggerEnter2D", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(trigger, new object[] { Ball.GetComponent<Collider2D>() });
            }
        }

        static string Bubble(Match match, int line)
        {
            return match.ModeUI.GetComponentInChildren<SportsBobbleHeadManager>(true).Bubble.RewardBubble.transform.GetChild(line).GetComponent<LocalizedLabel>().localizationKey;
        }

        // Goal after goal for one side, each after the next round has begun (with continuous matches off a goal
        // ends the round and the next is loaded two seconds later, in slow motion).
        internal static void PlayToTheEnd(Match match, int scorer)
        {
            for (int goal = 0; goal < match.Run.Game.matchLength; goal++)
            {
                match.Run.Frames(300);
                match.Goal(scorer);
                match.Run.Frames(1);
            }
        }

        // ---- the end of a match ----

        // A match against the CPU from car selection's Play, with continuous matches off (the default): after each
        // goal the next round's CPU plays on; the goal that reaches the match's length ends the match with its
        // rewards, and the game-over panel's back button leaves it; nothing throws.
        [Fact]
        public void TheGoalThatReachesTheMatchLengthEndsTheMatchWithItsRewards()
        {
            using (var run = ClassicMatchTests.Start())
            {
                var match = new Match(run, Utils.LevelTheme.Football, Utils.SportsType.Football, true);
                run.Frames(1);
                Assert.Equal("score_x_goals", match.UI.tutorialSplash.transform.Find("HelpText").GetComponent<LocalizedLabel>().localizationKey);
                match.UI.OnTutorialButtonClick();
                int coins = run.Game.PlayerData.coins;

                string errors = GameRun.ErrorLog(() =>
                {
                    PlayToTheEnd(match, 1);
                    CarBehavior cpu = match.Scene.cars[1];
                    Assert.Equal(typeof(AIFootballController), ControllerOf(cpu).GetType());
                    ControllerOf(cpu).GetControl();
                });
                Assert.DoesNotContain("Exception", errors);
                Assert.Equal(3, run.Game.footballScore1);
                Assert.True(run.Game.gameEnded);
                Assert.True(match.Scene.player1Won);
                Assert.Equal(Localized("blue_wins"), match.ModeUI.winText.GetComponent<Text>().text);
                Assert.Equal(1, run.Game.PlayerData.statistics.footballMatchesWon);
                Assert.True(match.UI.CoinCounter.activeSelf);
                run.Frames(150);

                // A second later the reward drones come, and the bobble head asks the player to choose.
                var reward = match.Drones.GetDroneObject(DroneMenuHandler.DroneType.RewardNormal).GetComponent<DroneReward>();
                Assert.Equal("10", reward.normalRewardAmountText.text);
                Assert.Equal("choose_your_reward", Bubble(match, 1));
                reward.claimNormalReward();

                Assert.Equal(coins + 10, run.Game.PlayerData.coins);
                Assert.True(match.UI.panelGameOverMenu.activeSelf);
                Assert.True(match.UI.retryButton.activeSelf);
                errors = GameRun.ErrorLog(() =>
                {
                    match.UI.panelGameOverMenu.GetComponent<GameOverPanel>().OnClickBack();
                    run.Frames(2);
                });
                Assert.Equal(Utils.Scenes.Menu, run.Game.activeScene);
                Assert.DoesNotContain("Exception", errors);
                run.Restart();
                Assert.Equal(coins + 10, run.Game.PlayerData.coins);
            }
        }

        static ICarController ControllerOf(CarBehavior car)
        {
            return (ICarController)typeof(CarBehavior).GetField("_controller", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(car);
        }

        // Who wins, against the computer or another player: the statistics, the reward and what the bobble head says.
        [Theory]
        [InlineData(true, 2, 0, 0, "5", "try_again")]
        [InlineData(false, 2, 0, 1, "5", "choose_your_reward")]
        [InlineData(false, 1, 1, 1, "5", "choose_your_reward")]
        public void TheMatchsEndCountsTheWinnerAndRewardsThePlayer(bool cpu, int winner, int won, int played2P, string reward, string bubble)
        {
            using (var run = ClassicMatchTests.Start())
            {
                var match = new Match(run, Utils.LevelTheme.Football, Utils.SportsType.Football, cpu);
                run.Frames(1);
                match.UI.OnTutorialButtonClick();

                PlayToTheEnd(match, winner);
                run.Frames(150);

                Assert.True(run.Game.gameEnded);
                Assert.Equal(winner == 1, match.Scene.player1Won);
                Assert.Equal(Localized(winner == 1 ? "blue_wins" : "red_wins"), match.ModeUI.winText.GetComponent<Text>().text);
                Assert.Equal(won, run.Game.PlayerData.statistics.footballMatchesWon);
                Assert.Equal(played2P, run.Game.PlayerData.statistics.football2PMatchesPlayed);
                Assert.Equal(reward, match.Drones.GetDroneObject(DroneMenuHandler.DroneType.RewardNormal).GetComponent<DroneReward>().normalRewardAmountText.text);
                Assert.Equal(bubble, Bubble(match, 1));
            }
        }

        // ---- the golf driver ----

        // The computer's car in a golf match steers by who touched the ball last: after its own touch it goes back
        // for the player's car behind it, else for the ball ahead.
        [Theory]
        [InlineData(2, 1f)]
        [InlineData(1, -1f)]
        public void TheGolfDriverGoesForTheBallOrBlocksThePlayer(int lastTouched, float control)
        {
            using (var run = ClassicMatchTests.Start())
            {
                var match = new Match(run, Utils.LevelTheme.Golf, Utils.SportsType.Golf, true);
                run.Frames(1);
                match.UI.OnTutorialButtonClick();
                CarBehavior cpu = match.Scene.cars[1];
                Assert.IsType<AIGolfController>(typeof(CarBehavior).GetField("_controller", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cpu));
                Assert.True(match.Scene.cars[0].Helmet.position.x < cpu.Helmet.position.x);
                match.Ball.transform.SetParent(null);
                match.Ball.transform.position = new Vector3(cpu.Helmet.position.x + 200f, cpu.Helmet.position.y, 0f);
                match.Ball.GetComponent<GolfBall>().lastTouchedPlayer = lastTouched;
                // The engine's physics reports its tyre on the pitch; the computer starts driving after its delay.
                cpu.TyreTouchedGround(cpu.GetComponentInChildren<TyreBehaviour>().gameObject);
                run.Frames(45);

                Assert.Equal(control, cpu.Input);
            }
        }

        // ---- the motor sports track ----

        static GameObject Piece(string path, float width)
        {
            var piece = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            piece.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D((int)width, 10), new Rect(0, 0, width, 10), new Vector2(0.5f, 0.5f), 1f);
            piece.name = path.Split('/').Reverse().Skip(1).First() + piece.name;
            return ClassicMatchTests.Prefab(path, piece);
        }

        static Match MotorSportsMatch(GameRun run, int trackLength)
        {
            Piece("Motorsports/LevelPieces/StartPiece", 300f);
            Piece("Motorsports/LevelPieces/EndPiece", 300f);
            foreach (string kind in new[] { "Flat", "RoofStart", "RoofContinue", "RoofEnd" })
            {
                Piece("Motorsports/LevelPieces/" + kind + "/Piece0", 200f);
                Piece("Motorsports/LevelPieces/" + kind + "/Piece1", 100f);
            }
            return new Match(run, Utils.LevelTheme.MotorSports, Utils.SportsType.MotorSports, true,
                level => level.AddComponent<MotorSportsArena>().trackLength = trackLength);
        }

        static GameObject[] Track()
        {
            return UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Select(r => r.gameObject)
                .Where(g => g.name.Contains("Piece") && g.transform.parent == null).OrderBy(g => g.transform.position.x).ToArray();
        }

        [Fact]
        public void TheMotorSportsArenaLaysItsTrackFromStartToEndPiece()
        {
            using (var run = ClassicMatchTests.Start())
            {
                MotorSportsMatch(run, 10);
                run.Frames(1);

                GameObject[] track = Track();
                Assert.Equal(12, track.Length);
                Assert.StartsWith("LevelPiecesStartPiece", track[0].name);
                Assert.StartsWith("LevelPiecesEndPiece", track[11].name);
                // Each piece starts where the one before it ends.
                for (int i = 1; i < track.Length; i++)
                    Assert.Equal(track[i - 1].transform.position.x + track[i - 1].GetComponent<SpriteRenderer>().bounds.size.x, track[i].transform.position.x, 3);
            }
        }

        // A roof is started, continued and ended in turn, and a flat piece follows its end; the track starts under a roof.
        [Fact]
        public void TheTracksRoofsOpenAndCloseInTurn()
        {
            using (var run = ClassicMatchTests.Start())
            {
                MotorSportsMatch(run, 200);
                run.Frames(1);

                GameObject[] track = Track();
                // Each piece is drawn from all the pieces of its kind (a long track, so that chance leaves none out).
                Assert.Contains(track, g => g.name.StartsWith("FlatPiece1", StringComparison.Ordinal));
                Assert.Contains(track, g => g.name.StartsWith("RoofContinuePiece1", StringComparison.Ordinal));
                string[] kinds = track.Select(g => g.name.Substring(0, g.name.IndexOf("Piece", StringComparison.Ordinal))).ToArray();
                Assert.Equal(202, kinds.Length);
                Assert.Contains(kinds[1], new[] { "RoofContinue", "RoofEnd" });
                for (int i = 2; i < kinds.Length - 1; i++)
                {
                    string before = kinds[i - 1];
                    string[] allowed = before == "Flat" ? new[] { "Flat", "RoofStart" } : before == "RoofEnd" ? new[] { "Flat" } : new[] { "RoofContinue", "RoofEnd" };
                    Assert.Contains(kinds[i], allowed);
                }
            }
        }
    }
}
