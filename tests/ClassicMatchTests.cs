/*
 * These tests build minimal prefabs for two cars, one football arena, the backgrounds, a ball and
 * tyre dust, place them in Resources, and play a classic football match from car selection into
 * the match scene. Start must run before the GameRun exists. HandOn then sets the picks and
 * presses Play, MatchScene adds the camera and the Loader, and Play returns the scene manager
 * found by Loader.SCENE_MANAGER_NAME. The tests check the cars, controllers and pause state of a
 * new round, the CPU's speed against difficulty, and the start, pause, retry and back controls.
 * All prefabs hang under one inactive shelf that is kept across scene loads.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ClassicMatchTests
    {
        // The art's prefabs the match loads from Resources: built here, kept inactive as assets are.
        static GameObject shelf;

        internal static GameObject Prefab(string path, GameObject prefab)
        {
            // Parenting under the inactive shelf keeps each prefab from running as a scene object.
            // The shelf is created in Start, so Prefab must not be called before Start.
            prefab.transform.SetParent(shelf.transform);
            Resources.PlaceForTest(path, prefab);
            return prefab;
        }

        internal static GameObject Child(GameObject parent, string name, string tag = "Untagged")
        {
            var go = new GameObject(name);
            go.tag = tag;
            go.transform.SetParent(parent.transform);
            return go;
        }

        internal static Sprite Sprite(string name)
        {
            // Every call makes a new 1×1 texture, and the sprite carries the given name.
            var sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        static void Car(int id, int size)
        {
            var car = new GameObject("Car" + id);
            // The car is built inactive so its components do not wake on a half-built car. It is
            // set active before placing, while the inactive shelf still keeps it dormant.
            car.SetActive(false);
            var behaviour = car.AddComponent<CarBehavior>();
            behaviour.id = id;
            behaviour.size = size;
            behaviour.unlockedBy = Utils.UnlockedBy.SlotMachine;
            var body = Child(car, "Body", "Body");
            body.AddComponent<Rigidbody2D>();
            // The body sprite is car<id>_blue. The red sprites and helmets come from the
            // AssetManager list set in Start.
            body.AddComponent<SpriteRenderer>().sprite = Sprite("car" + id + "_blue");
            var helmet = Child(car, "Helmet", "Helmet");
            helmet.AddComponent<SpriteRenderer>();
            helmet.AddComponent<Rigidbody2D>();
            helmet.AddComponent<HelmetBehavior>();
            var tyre = Child(car, "Tyre", "Tyre");
            tyre.AddComponent<Rigidbody2D>();
            // The tyre collider gets its own PhysicsMaterial2D.
            tyre.AddComponent<CircleCollider2D>().sharedMaterial = new PhysicsMaterial2D();
            tyre.AddComponent<TyreBehaviour>();
            car.SetActive(true);
            Prefab("Cars/Car" + id, car);
            // A second prefab with the same name, placed under CarsActual, holds the car's effect
            // objects, here only the headlights.
            var effects = new GameObject("Car" + id, typeof(CarEffectObjects));
            effects.GetComponent<CarEffectObjects>().HeadLights = Child(effects, "HeadLights");
            Prefab("CarsActual/Car" + id, effects);
        }

        static void Level(int id, Utils.LevelTheme theme)
        {
            var level = new GameObject("Level" + id);
            var arena = level.AddComponent<Arena>();
            arena.id = id;
            arena.theme = theme;
            arena.unlockedBy = Utils.UnlockedBy.SlotMachine;
            // Both sudden-death tables are empty.
            arena.suddenDeathDelays = new Arena.SuddenDeathDelay[0];
            arena.suddenDeathTypes = new Utils.SuddenDeathType[0];
            // The two spawn points are 200 units apart, at x = -100 and x = 100.
            Child(level, "Spawn1").transform.position = new Vector3(-100, 0, 0);
            Child(level, "Spawn2").transform.position = new Vector3(100, 0, 0);
            Child(level, "ForegroundClouds");
            Prefab("Levels/Level" + id, level);
            // As with the cars, each arena has a Levels prefab that carries Arena and a
            // LevelsActual prefab that holds the pitch.
            Prefab("LevelsActual/Level" + id, Pitch(id));
        }

        // The pitch the arena's actual part holds: its score counter with both goals and the ball launcher.
        static GameObject Pitch(int id)
        {
            var level = new GameObject("Level" + id);
            var pitch = Child(level, "Pitch");
            // The pitch stays inactive while every ScoreCounter field is set, and is activated
            // afterwards.
            pitch.SetActive(false);
            var counter = pitch.AddComponent<ScoreCounter>();
            counter.redGoal = Child(pitch, "NewGoalRed");
            counter.redGoal.AddComponent<Animator>();
            // Each goal holds Goal/Goal1 or Goal/Goal2, which carries the FootballGoal.
            Child(Child(counter.redGoal, "Goal"), "Goal1").AddComponent<FootballGoal>();
            counter.blueGoal = Child(pitch, "NewGoalBlue");
            counter.blueGoal.AddComponent<Animator>();
            Child(Child(counter.blueGoal, "Goal"), "Goal2").AddComponent<FootballGoal>();
            counter.ballLauncher = Child(pitch, "BallLauncher");
            var launcher = counter.ballLauncher.AddComponent<BallLauncher>();
            counter.ballLauncher.AddComponent<Animator>();
            launcher.LaunchPositionObject = Child(counter.ballLauncher, "LaunchPosition");
            Child(Child(counter.ballLauncher, "base"), "Screen").AddComponent<SpriteRenderer>();
            counter.ballSpawn = Child(pitch, "BallSpawn");
            counter.gui = Child(pitch, "Score");
            counter.text1 = Child(counter.gui, "Text1").AddComponent<GUIText>();
            counter.text2 = Child(counter.gui, "Text2").AddComponent<GUIText>();
            counter.suddenDeathBalls = new GameObject[0];
            pitch.SetActive(true);
            return level;
        }

        // Places the prefabs before the game starts, since GameManager reads its cars and levels as it wakes;
        // the asset manager holds the named sprites too.
        internal static GameRun Start(params string[] sprites)
        {
            // The shelf is inactive and kept across scene loads, so the prefabs survive the switch
            // to the match scene.
            shelf = new GameObject("Assets");
            shelf.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(shelf);
            Car(1, 1);
            Car(2, 2);
            Level(5, Utils.LevelTheme.Football);
            var bg = new GameObject("BgScreen");
            Child(bg, "BgScreenCamera").AddComponent<Camera>().gameObject.AddComponent<BgScreen>();
            Prefab("Scene/BgScreen", bg);
            var background = new GameObject("ArenaBackground", typeof(ArenaBackground));
            background.GetComponent<ArenaBackground>().screenPlaceHolder = Child(background, "Screen");
            background.GetComponent<ArenaBackground>().crowdOpacity = Child(background, "Crowd").AddComponent<ChildOpacity>();
            Prefab("Scene/ArenaBackgroundFootball", background);
            var ball = new GameObject("Ball");
            ball.tag = "Football";
            ball.AddComponent<Rigidbody2D>();
            ball.AddComponent<CircleCollider2D>();
            ball.AddComponent<Football>()._BallType = Football.BallType.Classic;
            Prefab("Balls/Ball", ball);
            var dust = new GameObject("TyreDust", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            Prefab("Effects/TyreDust", dust);
            var run = new GameRun();
            // The ball prefab is the only ball the match settings manager offers.
            SingletonBase<MatchSettingsManager>.Instance.Balls = new[] { ball.GetComponent<Football>() };
            // The start-up scene's asset manager with its sprite list: the helmets and the cars' red sprites.
            UnityEngine.Object.DestroyImmediate(SingletonBase<AssetManager>.Instance.gameObject);
            // The replacement AssetManager is built inactive so its sprite list is filled before
            // it wakes.
            var assets = new GameObject("AssetManager");
            assets.SetActive(false);
            // For cars 1 and 2 this gives six sprites: helmet1Blue, helmet1Red, car1_red,
            // helmet2Blue, helmet2Red and car2_red. Any names passed to Start are added after
            // them.
            assets.AddComponent<AssetManager>().spriteReferences = new[] { 1, 2 }.SelectMany(i => new[] { Sprite("helmet" + i + "Blue"), Sprite("helmet" + i + "Red"), Sprite("car" + i + "_red") }).Concat(sprites.Select(Sprite)).ToArray();
            assets.SetActive(true);
            // The match settings the start-up scene serializes on the game manager.
            if (run.Game.matchSettings == null) run.Game.matchSettings = new GameManager.MatchSettings();
            // Cars 1 and 2 and arena 5 are added to the owned lists.
            run.Game.PlayerData.openCarIds.Add(1);
            run.Game.PlayerData.openCarIds.Add(2);
            run.Game.PlayerData.openLevelIds.Add(5);
            return run;
        }

        // The match scene's own objects: the camera, the loader and the game screen.
        static void MatchScene()
        {
            var camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            // The MainCamera tag makes this camera the one Camera.main returns.
            camera.AddComponent<CameraResizer>();
            // Play later looks up the scene manager under Loader.SCENE_MANAGER_NAME.
            new GameObject("Loader", typeof(Loader));
        }

        // The car selection screen with its two car lists: the players' picks (cars 1 and 2 on arena 5, the
        // second car the CPU's or not), then its Play button, which starts a football match and loads the
        // match scene.
        internal static void HandOn(GameRun run, bool cpu)
        {
            var settings = run.Game.matchSettings;
            // Both AI flags are cleared while the screen is activated. The CPU flag, cars and
            // level are set only afterwards, so Play sends these values.
            settings.p1AIOn = settings.p2AIOn = false;
            var screen = new GameObject("CarSelection", typeof(RectTransform));
            screen.SetActive(false);
            var menu = screen.AddComponent<CarSelectionMenu>();
            menu.scrollViewCarsBlue = Child(screen, "CarsBlue");
            menu.scrollViewCarsRed = Child(screen, "CarsRed");
            screen.SetActive(true);
            settings.p2AIOn = cpu;
            settings.p1Car = 1;
            settings.p2Car = 2;
            settings.level = 5;
            menu.OnClickPlay();
            // The screen is destroyed before the frame, so it is gone before the next scene runs.
            UnityEngine.Object.DestroyImmediate(screen);
            run.Frames(1);
        }

        // The match as car selection hands it on: its settings, then Play loads the match scene.
        static BaseScene Play(GameRun run, bool cpu)
        {
            HandOn(run, cpu);
            MatchScene();
            // Two frames let the match scene load and the Loader build the round.
            run.Frames(2);
            return GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
        }

        static Type ControllerOf(CarBehavior car)
        {
            // The private _controller field is read by reflection to tell which controller drives
            // the car.
            return typeof(CarBehavior).GetField("_controller", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(car).GetType();
        }

        [Theory]
        [InlineData(true, typeof(AIFootballController))]
        [InlineData(false, typeof(HumanController))]
        public void PlayBuildsTheRoundFromTheChosenArenaAndCarsAndWaitsPaused(bool cpu, Type secondController)
        {
            using (var run = Start())
            {
                var scene = Play(run, cpu);

                Assert.IsType<FootballScene>(scene);
                Assert.Equal(5, scene.mapScript.id);
                // The cars come in player order: car 1 is player 1 and car 2 is player 2.
                Assert.Equal(new[] { 1, 2 }, scene.cars.Select(c => c.id));
                Assert.Equal(new[] { 1, 2 }, scene.cars.Select(c => c.GetPlayer()));
                Assert.Equal(typeof(HumanController), ControllerOf(scene.cars[0]));
                Assert.Equal(secondController, ControllerOf(scene.cars[1]));
                Assert.Equal(cpu, scene.cars[1].AIControlled);
                // The round waits paused, with timeScale at 0, until StartGame.
                Assert.Equal(0f, Time.timeScale);
            }
        }

        // The CPU car's strength follows the player's AI difficulty, but never below the arena's minimum.
        [Theory]
        [InlineData(0, 15, 1.0f)]
        [InlineData(30, 1, 1.5f)]
        public void TheCpuCarIsScaledByTheAiDifficulty(int difficulty, int arenaMinimum, float multiplier)
        {
            using (var run = Start())
            {
                ((GameObject)Resources.Load("Levels/Level5")).GetComponent<Arena>().aiMinDifficulty = arenaMinimum;
                run.Game.PlayerData.AIDifficulty = difficulty;
                var scene = Play(run, true);

                // Cases: difficulty 0 with minimum 15 gives a rotationSpeed ratio of 1.0, and
                // difficulty 30 with minimum 1 gives 1.5. The ratio is compared to three decimal
                // places.
                Assert.Equal(multiplier, scene.cars[1].rotationSpeed / scene.cars[0].rotationSpeed, 3);
            }
        }

        [Fact]
        public void StartPauseRetryAndBackRunTheMatchAndLeaveIt()
        {
            using (var run = Start())
            {
                var scene = Play(run, true);
                scene.StartGame();
                Assert.Equal(1f, Time.timeScale);
                scene.Pause();
                Assert.Equal(0f, Time.timeScale);
                scene.Unpause();
                Assert.Equal(1f, Time.timeScale);

                var firstCar = scene.cars[0];
                // The score is set to 2 so that Retry can be seen resetting it.
                run.Game.footballScore1 = 2;
                scene.Retry();
                run.Frames(1);
                Assert.Equal(0, run.Game.footballScore1);
                // Unity's == reports a destroyed object as null, so this shows that Retry
                // destroyed the old car and built two new ones.
                Assert.True(firstCar == null);
                Assert.Equal(2, scene.cars.Count);

                // Back returns to the menu scene, and the match scene manager is destroyed along
                // with its scene.
                scene.Back();
                run.Frames(1);
                Assert.Equal(Utils.Scenes.Menu, run.Game.activeScene);
                Assert.True(scene == null);
            }
        }
    }
}
