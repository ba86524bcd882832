using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The classic rules: helmet hits scored by ClassicScene, rounds and the match ended, and the arena's sudden death.
    // ClassicScene is set up here as Loader would, since Loader makes FootballScene only.
    public class ClassicRoundTests
    {
        static readonly string[] WaterSprites = { "water_front_bottom", "water1_front_top", "water2_front_top", "water3_front_top", "water_back1", "water_back2", "water_back3" };

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = ClassicMatchTests.Child(parent, name);
            foreach (Type component in components) go.AddComponent(component);
            return go;
        }

        // The match's prefabs, with the art the sudden deaths load: the liquid (on the Water layer), spikes, volcano and what falls.
        static GameRun Start()
        {
            var run = ClassicMatchTests.Start(WaterSprites);
            var water = new GameObject("Water");
            water.layer = LayerMask.NameToLayer("Water");
            water.AddComponent<BoxCollider2D>();
            foreach (string part in new[] { "frontLeft", "backLeft", "frontRight", "backRight", "frontBottom" }) Child(water, part, typeof(SpriteRenderer));
            ClassicMatchTests.Prefab("Sudden Death Prefabs/Water", water);
            ClassicMatchTests.Prefab("Sudden Death Prefabs/Lava", new GameObject("Lava", typeof(BoxCollider2D)));
            ClassicMatchTests.Prefab("Sudden Death Prefabs/Spikes", new GameObject("Spikes", typeof(BoxCollider2D)));
            ClassicMatchTests.Prefab("Sudden Death Prefabs/Volcano", new GameObject("Volcano"));
            foreach (string name in new[] { "VolcanoRock", "Cow", "Asteroid" })
                ClassicMatchTests.Prefab("Sudden Death Prefabs/" + name, new GameObject(name, typeof(Rigidbody2D), typeof(CircleCollider2D)));
            return run;
        }

        static Arena Level()
        {
            return ((GameObject)Resources.Load("Levels/Level5")).GetComponent<Arena>();
        }

        // The match scene's game screen: GameUI with what it reads, and the classic score display.
        static GameUI Screen()
        {
            var root = new GameObject("GameUI", typeof(RectTransform), typeof(CanvasScaler));
            root.SetActive(false);
            var ui = root.AddComponent<GameUI>();
            ui.panel1PControls = Child(root, "1PControls");
            ui.panel2PControls = Child(root, "2PControls");
            ui.panelPauseMenu = Child(root, "PauseMenu");
            ui.panelGameOverMenu = Child(root, "GameOverMenu");
            ui.panelFootballModeUI = Child(root, "FootballModeUI");
            ui.panelFootballModeUI.SetActive(false);
            ui.panelFootballModeUI.AddComponent<FootballModeUI>();
            ui.tutorialSplash = Child(root, "TutorialSplash");
            ui.specialOfferSplash = Child(root, "SpecialOffer");
            ui.FPSCounter = Child(root, "FPSCounter");
            ui.skipMissionButton = Child(root, "SkipMission");
            ui.GoalMenu = Child(root, "GoalMenu");
            ui.GoalMenu.SetActive(false);
            ui.CoinCounter = Child(root, "CoinCounter");
            var coins = ui.CoinCounter.AddComponent<CoinCounter>();
            coins.Button = Child(ui.CoinCounter, "Button", typeof(Image));
            Child(coins.Button, "Click", typeof(Button));
            coins.Button2 = Child(ui.CoinCounter, "Button2", typeof(Image));
            Child(coins.Button2, "Click", typeof(Button));
            coins.glow = Child(ui.CoinCounter, "Glow");
            coins.exclamationMarkBubble = Child(ui.CoinCounter, "Bubble");

            var classic = Child(root, "ClassicModeUI", typeof(Animator));
            classic.SetActive(false);
            var score = classic.AddComponent<ClassicModeUI>();
            score.scoreText = Child(classic, "ScoreText", typeof(Text));
            score.winText = Child(classic, "WinText", typeof(Text));
            score.blueSpinner = Child(classic, "BlueSpinner");
            score.redSpinner = Child(classic, "RedSpinner");
            Func<string, GameObject[]> stars = row =>
            {
                var parent = new GameObject(row, typeof(RectTransform));
                parent.transform.SetParent(classic.transform);
                return Enumerable.Range(0, 5).Select(i => Child(parent, "Star" + i, typeof(Animator))).ToArray();
            };
            score.p1BlancStars = stars("P1GrayStars");
            score.p1ScoreStars = stars("P1Stars");
            score.p2BlancStars = stars("P2GrayStars");
            score.p2ScoreStars = stars("P2Stars");
            classic.SetActive(true);
            root.SetActive(true);
            return ui;
        }

        // The match scene as Loader sets it up, in the classic mode: the camera, the game screen, then the scene
        // manager with ClassicScene and the values Loader hands it.
        static ClassicScene Play(GameRun run, bool cpu, out GameUI ui)
        {
            ClassicMatchTests.HandOn(run, Utils.GameMode.Classic, cpu);
            var camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraResizer));
            camera.tag = "MainCamera";
            ui = Screen();
            var effect = new GameObject("HelmetHitEffect", typeof(ParticleSystem));
            effect.SetActive(false);
            var scene = new GameObject(Loader.SCENE_MANAGER_NAME).AddComponent<ClassicScene>();
            scene.helmetHitEffect = effect.GetComponent<ParticleSystem>();
            scene.slowmotionSpeed = 0.5f;
            scene.newRoundDelay = 0.5f;
            run.Frames(2);
            return scene;
        }

        static ClassicScene Play(GameRun run, bool cpu)
        {
            GameUI ui;
            return Play(run, cpu, out ui);
        }

        // What the engine calls on a helmet that touches a trigger, or collides with a body.
        static void Touch(GameObject helmet, Collider2D other, bool trigger)
        {
            object message = other;
            if (!trigger)
            {
                message = new Collision2D();
                typeof(Collision2D).GetField("colliderValue", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(message, other);
            }
            typeof(HelmetBehavior).GetMethod(trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(helmet.GetComponent<HelmetBehavior>(), new[] { message });
        }

        // A car's helmet falls into a liquid: the arena's water when it has one, else a pool on the Water layer.
        static void Drown(BaseScene scene, int player)
        {
            var water = scene.mapScript.GetComponentsInChildren<BoxCollider2D>().FirstOrDefault(c => c.gameObject.layer == LayerMask.NameToLayer("Water"));
            if (water == null)
            {
                water = new GameObject("Pool").AddComponent<BoxCollider2D>();
                water.gameObject.layer = LayerMask.NameToLayer("Water");
            }
            Touch(scene.cars.First(c => c.GetPlayer() == player).Helmet.gameObject, water, true);
        }

        static string Localized(string key)
        {
            return SingletonBase<LocalizationManager>.Instance.GetString(key);
        }

        static Transform Hazard(BaseScene scene, string name)
        {
            return scene.mapScript.transform.Cast<Transform>().First(t => t.name.StartsWith(name));
        }

        static int Thrown(BaseScene scene, string name)
        {
            return scene.mapScript.transform.Cast<Transform>().Count(t => t.name.StartsWith(name));
        }

        // The arena's sudden death as its prefab sets it: the types, and its own time before they start.
        static void SuddenDeath(float time, params Utils.SuddenDeathType[] types)
        {
            Level().suddenDeathTypes = types;
            Level().overrideSuddenDeathTime = true;
            Level().suddenDeathTime = time;
        }

        [Fact]
        public void ABrokenHelmetScoresForTheOtherSideAndTheNextRoundFollows()
        {
            using (var run = Start())
            {
                GameUI ui;
                var scene = Play(run, true, out ui);
                ui.OnTutorialButtonClick();
                int difficulty = run.Game.PlayerData.gameDifficulty;
                var cpuCar = scene.cars[1];

                Drown(scene, 2);
                run.Frames(1);

                var metadata = run.Game.EveryplayManager.metadata;
                Assert.Equal(new[] { 1, 0, 1 }, new[] { metadata.blueStars, metadata.redStars, metadata.winner });
                Assert.Equal(Localized("blue_scores"), ui.GetComponentInChildren<ClassicModeUI>().scoreText.GetComponent<Text>().text);
                Assert.Equal(1, run.Game.PlayerData.statistics.HelmetSmashed);
                Assert.Equal(difficulty + 1, run.Game.PlayerData.gameDifficulty);
                Assert.True(scene.roundOver);
                Assert.Equal(0.5f, Time.timeScale);
                Assert.False(ui.panel1PControls.activeSelf);

                run.Frames(31);
                Assert.False(scene.roundOver);
                Assert.Equal(1f, Time.timeScale);
                Assert.True(cpuCar == null);
                Assert.Equal(new[] { 1, 2 }, scene.cars.Select(c => c.GetPlayer()));
                Assert.True(ui.panel1PControls.activeSelf);
            }
        }

        // One frame's hits: both helmets at once are a tie; a side whose helmet breaks gives the other the point. Against
        // the CPU the game gets easier when the player loses a round and the CPU's car counts a kill.
        [Theory]
        [InlineData(true, true, true, "tie", 0, 0, 0, 0, -1)]
        [InlineData(true, true, false, "red_scores", 2, 1, 0, -1, 2)]
        [InlineData(false, false, true, "blue_scores", 1, 0, 1, 0, -1)]
        public void OneFramesHitsScoreAsTheRulesSay(bool cpu, bool p1Hit, bool p2Hit, string shown, int winner, int redStars, int blueStars, int difficultyChange, int nemesis)
        {
            using (var run = Start())
            {
                GameUI ui;
                var scene = Play(run, cpu, out ui);
                ui.OnTutorialButtonClick();
                run.Game.PlayerData.gameDifficulty = 5;

                if (p1Hit) Drown(scene, 1);
                if (p2Hit) Drown(scene, 2);
                run.Frames(1);

                var metadata = run.Game.EveryplayManager.metadata;
                Assert.Equal(Localized(shown), ui.GetComponentInChildren<ClassicModeUI>().scoreText.GetComponent<Text>().text);
                Assert.Equal(new[] { winner, redStars, blueStars }, new[] { metadata.winner, metadata.redStars, metadata.blueStars });
                Assert.Equal(5 + difficultyChange, run.Game.PlayerData.gameDifficulty);
                Assert.Equal(p1Hit && p2Hit ? 2 : 1, run.Game.PlayerData.statistics.HelmetSmashed);
                Assert.Equal(nemesis, run.Game.PlayerData.statistics.WhoIsYourNemesis());
                Assert.True(scene.roundOver);
            }
        }

        // Only another car, the ground or a liquid breaks a helmet: not the balls, not its own car, not a dry trigger.
        [Theory]
        [InlineData("other car", false, true)]
        [InlineData("ball", false, false)]
        [InlineData("own car", false, false)]
        [InlineData("dry trigger", true, false)]
        public void OnlyWhatMayBreakAHelmetEndsTheRound(string what, bool trigger, bool breaks)
        {
            using (var run = Start())
            {
                var scene = Play(run, true);
                scene.StartGame();
                // The cars' bodies carry their colliders, as the car prefabs do.
                foreach (CarBehavior car in scene.cars) car.Body.gameObject.AddComponent<BoxCollider2D>();
                GameObject other = what == "other car" ? scene.cars[1].Body.gameObject
                    : what == "ball" ? ScoreCounter.getBall()
                    : what == "own car" ? scene.cars[0].Body.gameObject
                    : new GameObject("Sensor", typeof(BoxCollider2D));

                Touch(scene.cars[0].Helmet.gameObject, other.GetComponent<Collider2D>(), trigger);
                run.Frames(1);

                Assert.Equal(breaks, scene.roundOver);
            }
        }

        [Fact]
        public void TheFifthPointWinsTheMatchAndEndsIt()
        {
            using (var run = Start())
            {
                GameUI ui;
                var scene = Play(run, true, out ui);
                ui.OnTutorialButtonClick();
                for (int round = 1; round <= 5; round++)
                {
                    run.Frames(35);
                    Drown(scene, 2);
                }
                run.Frames(1);

                var display = ui.GetComponentInChildren<ClassicModeUI>();
                Assert.True(display.winText.activeSelf);
                Assert.Equal(Localized("blue_wins"), display.winText.GetComponent<Text>().text);
                Assert.Equal(5, run.Game.EveryplayManager.metadata.blueStars);
                Assert.True(ui.CoinCounter.activeSelf);
                Assert.False(ui.panel1PControls.activeSelf);
                var statistics = run.Game.PlayerData.statistics;
                Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { statistics.GamesPlayed1PScore, statistics.GamesWon1PScore, statistics.FlawlessVictories, statistics.GamesPlayed2PScore });
                run.Frames(40);
                Assert.True(scene.roundOver);

                run.Restart();
                Assert.Equal(1, run.Game.PlayerData.statistics.GamesWon1PScore);
            }
        }

        // The match's statistics by who plays and how it ends; the helmets broken, round by round, are given by player.
        [Theory]
        [InlineData(true, "122", 1, 1, 0, 0)]
        [InlineData(true, "11", 1, 0, 0, 0)]
        [InlineData(false, "22", 0, 0, 0, 1)]
        public void TheMatchsEndCountsItInTheStatistics(bool cpu, string helmets, int played1P, int won1P, int flawless, int played2P)
        {
            using (var run = Start())
            {
                var scene = Play(run, cpu);
                scene.winLimit = 2;
                scene.StartGame();
                foreach (char player in helmets)
                {
                    run.Frames(35);
                    Drown(scene, player - '0');
                }
                run.Frames(1);

                var statistics = run.Game.PlayerData.statistics;
                Assert.Equal(new[] { played1P, won1P, flawless, played2P }, new[] { statistics.GamesPlayed1PScore, statistics.GamesWon1PScore, statistics.FlawlessVictories, statistics.GamesPlayed2PScore });
            }
        }

        // Scores carry from round to round, and a retry starts them again.
        [Fact]
        public void RetryStartsTheScoresAgain()
        {
            using (var run = Start())
            {
                var scene = Play(run, true);
                scene.StartGame();
                Drown(scene, 2);
                run.Frames(1);
                scene.Retry();
                run.Frames(1);
                Drown(scene, 2);
                run.Frames(1);

                Assert.Equal(1, run.Game.EveryplayManager.metadata.blueStars);
            }
        }

        [Fact]
        public void WhenTheRoundsTimeRunsOutTheArenasWaterRisesUntilTheRoundEnds()
        {
            using (var run = Start())
            {
                SuddenDeath(1f, Utils.SuddenDeathType.Water);
                var scene = Play(run, true);
                scene.StartGame();
                float low = Hazard(scene, "Water").position.y;

                run.Frames(55);
                Assert.Equal(low, Hazard(scene, "Water").position.y);
                run.Frames(30);
                float risen = Hazard(scene, "Water").position.y;
                Assert.True(risen > low);

                Drown(scene, 1);
                run.Frames(1);
                Assert.True(scene.roundOver);
                float stopped = Hazard(scene, "Water").position.y;
                run.Frames(20);
                Assert.Equal(stopped, Hazard(scene, "Water").position.y);
                Assert.Equal(2, run.Game.EveryplayManager.metadata.winner);
            }
        }

        // Spikes and lava rise out of the floor like water; static water stays where it is.
        [Theory]
        [InlineData(Utils.SuddenDeathType.Spikes, SuddenDeathWater.WaterType.Water, "Spikes", true)]
        [InlineData(Utils.SuddenDeathType.Water, SuddenDeathWater.WaterType.Lava, "Lava", true)]
        [InlineData(Utils.SuddenDeathType.StaticWater, SuddenDeathWater.WaterType.Water, "Water", false)]
        public void SpikesAndLavaRiseAndStaticWaterStays(Utils.SuddenDeathType type, SuddenDeathWater.WaterType liquid, string hazard, bool rises)
        {
            using (var run = Start())
            {
                SuddenDeath(0.5f, type);
                Level().suddenDeathWaterType = liquid;
                var scene = Play(run, true);
                scene.StartGame();
                float low = Hazard(scene, hazard).position.y;

                run.Frames(60);

                Assert.Equal(rises, Hazard(scene, hazard).position.y > low);
            }
        }

        // The volcano, the cows and the asteroids throw one at the start and one each interval, until the round ends.
        [Theory]
        [InlineData(Utils.SuddenDeathType.Volcano, "VolcanoRock")]
        [InlineData(Utils.SuddenDeathType.Cows, "Cow")]
        [InlineData(Utils.SuddenDeathType.Asteroids, "Asteroid")]
        public void TheVolcanoCowsAndAsteroidsThrowUntilTheRoundEnds(Utils.SuddenDeathType type, string thrown)
        {
            using (var run = Start())
            {
                SuddenDeath(0.5f, type);
                var scene = Play(run, true);
                scene.StartGame();

                run.Frames(25);
                Assert.Equal(0, Thrown(scene, thrown));
                run.Frames(75);
                Assert.Equal(2, Thrown(scene, thrown));

                Drown(scene, 1);
                run.Frames(25);
                Assert.Equal(2, Thrown(scene, thrown));
            }
        }

        // The arena's own time replaces the game's; a type's delay adds to it.
        [Theory]
        [InlineData(true, 0f, 1f)]
        [InlineData(false, 0f, 2f)]
        [InlineData(true, 1f, 2f)]
        public void TheArenasTimeAndDelayDecideWhenSuddenDeathStarts(bool arenaTime, float delay, float start)
        {
            using (var run = Start())
            {
                SuddenDeath(1f, Utils.SuddenDeathType.Cows);
                Level().overrideSuddenDeathTime = arenaTime;
                Level().suddenDeathDelays = new[] { new Arena.SuddenDeathDelay { suddenDeathType = Utils.SuddenDeathType.Cows, delay = delay } };
                run.Game.suddenDeathTime = 2f;
                var scene = Play(run, true);
                scene.StartGame();

                run.Frames((int)(start * 60) - 5);
                Assert.Equal(0, Thrown(scene, "Cow"));
                run.Frames(10);
                Assert.Equal(1, Thrown(scene, "Cow"));
            }
        }
    }
}
