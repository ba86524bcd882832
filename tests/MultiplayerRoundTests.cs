using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The networked match's rounds, run on the host with both players in this process: the host's
    /// own player, and the player of another device's client that joins the lobby as the engine
    /// adds it on the host. What the client's device sends (its commands) is delivered to the
    /// host's copy of its player as the engine delivers it.
    /// </summary>
    public class MultiplayerRoundTests
    {
        // The art's prefabs the match loads from Resources: built here, kept inactive as assets are.
        static GameObject shelf;

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            return SportsMatchTests.Child(parent, name, components);
        }

        static GameObject Prefab(string path, GameObject prefab)
        {
            prefab.transform.SetParent(shelf.transform);
            Resources.PlaceForTest(path, prefab);
            return prefab;
        }

        static Sprite Sprite(string name)
        {
            var sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        static void Car(int id)
        {
            var car = new GameObject("Car" + id);
            car.SetActive(false);
            var behaviour = car.AddComponent<CarBehavior>();
            behaviour.id = id;
            behaviour.size = 1;
            behaviour.defaultHelmet = id;
            behaviour.unlockedBy = Utils.UnlockedBy.SlotMachine;
            var body = Child(car, "Body", typeof(Rigidbody2D));
            body.tag = "Body";
            body.AddComponent<SpriteRenderer>().sprite = Sprite("car" + id + "_blue");
            var helmet = Child(car, "Helmet", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(HelmetBehavior));
            helmet.tag = "Helmet";
            var tyre = Child(car, "Tyre", typeof(Rigidbody2D));
            tyre.tag = "Tyre";
            tyre.AddComponent<CircleCollider2D>().sharedMaterial = new PhysicsMaterial2D();
            tyre.AddComponent<TyreBehaviour>();
            car.SetActive(true);
            Prefab("Cars/Car" + id, car);
            var effects = new GameObject("Car" + id, typeof(CarEffectObjects));
            effects.GetComponent<CarEffectObjects>().HeadLights = Child(effects, "HeadLights");
            Prefab("CarsActual/Car" + id, effects);
        }

        // An arena with its spawns, spikes for sudden death and a level object the network keeps in step.
        static void Level(int id, Utils.LevelTheme theme, NetworkTag.eTag tagged)
        {
            var level = new GameObject("Level" + id);
            var arena = level.AddComponent<Arena>();
            arena.id = id;
            arena.theme = theme;
            arena.allowedInMultiplayer = true;
            arena.unlockedBy = Utils.UnlockedBy.SlotMachine;
            arena.suddenDeathTypes = new[] { Utils.SuddenDeathType.Spikes };
            arena.overrideSuddenDeathTime = true;
            arena.suddenDeathTime = 30f;
            Child(level, "Spawn1").transform.position = new Vector3(-100, 0, 0);
            Child(level, "Spawn2").transform.position = new Vector3(100, 0, 0);
            Child(level, "Networked" + tagged, typeof(Rigidbody2D), typeof(NetworkTag)).GetComponent<NetworkTag>().SetTag(tagged);
            Prefab("Levels/Level" + id, level);
            Prefab("LevelsActual/Level" + id, Pitch(id));
        }

        // The pitch the arena's actual part holds: its score counter with both goals and the ball launcher.
        static GameObject Pitch(int id)
        {
            var level = new GameObject("Level" + id);
            var pitch = Child(level, "Pitch");
            pitch.SetActive(false);
            var counter = pitch.AddComponent<ScoreCounter>();
            counter.redGoal = Child(pitch, "NewGoalRed", typeof(Animator));
            Child(Child(counter.redGoal, "Goal"), "Goal1", typeof(BoxCollider2D), typeof(FootballGoal));
            counter.blueGoal = Child(pitch, "NewGoalBlue", typeof(Animator));
            Child(Child(counter.blueGoal, "Goal"), "Goal2", typeof(BoxCollider2D), typeof(FootballGoal));
            counter.ballLauncher = Child(pitch, "BallLauncher", typeof(Animator));
            var launcher = counter.ballLauncher.AddComponent<BallLauncher>();
            launcher.LaunchPositionObject = Child(counter.ballLauncher, "LaunchPosition");
            var screen = Child(Child(counter.ballLauncher, "base"), "Screen", typeof(SpriteRenderer));
            for (int i = 0; i < 6; i++) Child(screen, "Image" + i, typeof(SpriteRenderer));
            for (int i = 0; i < 4; i++) Child(screen.transform.parent.gameObject, "Led", typeof(SpriteRenderer));
            launcher.point = Child(counter.ballLauncher, "Point");
            var barrel = Child(launcher.point, "Barrel");
            Child(barrel, "Cannon", typeof(SpriteRenderer));
            Child(barrel, "Glow", typeof(SpriteRenderer));
            foreach (SpriteRenderer renderer in level.GetComponentsInChildren<SpriteRenderer>(true)) renderer.sprite = Sprite(renderer.name);
            counter.ballSpawn = Child(pitch, "BallSpawn");
            counter.gui = Child(pitch, "Score");
            counter.text1 = Child(counter.gui, "Text1", typeof(GUIText)).GetComponent<GUIText>();
            counter.text2 = Child(counter.gui, "Text2", typeof(GUIText)).GetComponent<GUIText>();
            counter.suddenDeathBalls = new GameObject[0];
            pitch.SetActive(true);
            return level;
        }

        static GameObject Background(string name)
        {
            var background = new GameObject(name, typeof(ArenaBackground));
            background.GetComponent<ArenaBackground>().screenPlaceHolder = Child(background, "Screen");
            background.GetComponent<ArenaBackground>().crowdOpacity = Child(background, "Crowd").AddComponent<ChildOpacity>();
            return Prefab("Scene/" + name, background);
        }

        // The art, the start-up scene's lobby (two players to a match) and the host's own cars and
        // arenas: car 1 and arena 6.
        static GameRun Start(GameManager.MultiplayerMode mode)
        {
            shelf = new GameObject("Assets");
            shelf.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(shelf);
            Car(1);
            Car(2);
            Level(6, Utils.LevelTheme.Default, NetworkTag.eTag.Windmill);
            Level(7, Utils.LevelTheme.Default, NetworkTag.eTag.Windmill);
            Level(94, Utils.LevelTheme.Football, NetworkTag.eTag.Football);
            var bg = new GameObject("BgScreen");
            Child(bg, "BgScreenCamera", typeof(Camera), typeof(BgScreen));
            Prefab("Scene/BgScreen", bg);
            Background("ArenaBackground");
            Background("ArenaBackgroundFootball");
            var ball = new GameObject("Ball", typeof(Rigidbody2D), typeof(CircleCollider2D));
            ball.tag = "Football";
            ball.AddComponent<Football>()._BallType = Football.BallType.Classic;
            Prefab("Balls/Ball", ball);
            Prefab("Effects/TyreDust", new GameObject("TyreDust", typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
            Prefab("Effects/HelmetHit", new GameObject("HelmetHit", typeof(ParticleSystem)));
            Prefab("SceneObjects/ThisIsYou", new GameObject("ThisIsYou", typeof(MeshRenderer), typeof(TextMesh)));
            // The sudden deaths' art: the liquid (on the Water layer), spikes, lava, the volcano and what falls.
            var water = new GameObject("Water", typeof(BoxCollider2D));
            water.layer = LayerMask.NameToLayer("Water");
            foreach (string part in new[] { "frontLeft", "backLeft", "frontRight", "backRight", "frontBottom" }) Child(water, part, typeof(SpriteRenderer));
            Prefab("Sudden Death Prefabs/Water", water);
            Prefab("Sudden Death Prefabs/Lava", new GameObject("Lava", typeof(BoxCollider2D)));
            Prefab("Sudden Death Prefabs/Spikes", new GameObject("Spikes", typeof(BoxCollider2D)));
            Prefab("Sudden Death Prefabs/Volcano", new GameObject("Volcano"));
            foreach (string name in new[] { "VolcanoRock", "Cow", "Asteroid" })
                Prefab("Sudden Death Prefabs/" + name, new GameObject(name, typeof(Rigidbody2D), typeof(CircleCollider2D)));
            var run = new GameRun();
            SingletonBase<MatchSettingsManager>.Instance.Balls = new[] { ball.GetComponent<Football>() };
            // The start-up scene's asset manager with its sprites: the helmets and the cars' red sprites.
            UnityEngine.Object.DestroyImmediate(SingletonBase<AssetManager>.Instance.gameObject);
            var assets = new GameObject("AssetManager");
            assets.SetActive(false);
            var helmets = new[] { 1, 2 }.Concat(Enumerable.Range(940, 26));
            assets.AddComponent<AssetManager>().spriteReferences = helmets.SelectMany(i => new[] { Sprite("helmet" + i + "Blue"), Sprite("helmet" + i + "Red") })
                .Concat(new[] { "car1_red", "car2_red", "water_front_bottom", "water1_front_top", "water2_front_top", "water3_front_top", "water_back1", "water_back2", "water_back3" }.Select(Sprite)).ToArray();
            assets.SetActive(true);
            var manager = (MyNetworkManager)NetworkManager.singleton;
            manager.lobbyPlayerPrefab = Child(shelf, "LobbyPlayer").AddComponent<LobbyPlayer>();
            manager.gamePlayerPrefab = Child(shelf, "GamePlayer", typeof(Multiplayer));
            manager.lobbyScene = "Menu";
            manager.playScene = "Game";
            manager.minPlayers = 2;
            run.Frames(1);
            run.Game.PlayerData.openCarIds.Clear();
            run.Game.PlayerData.openCarIds.Add(1);
            run.Game.PlayerData.openLevelIds.Clear();
            run.Game.PlayerData.openLevelIds.Add(6);
            run.Game.multiplayerSettings.multiplayerMode = mode;
            return run;
        }

        // The play scene's objects: its camera, its game screen (as the sports matches build it), and
        // the loader, which makes the scene manager of the match's mode and hands it the loader's values.
        static BaseScene PlayScene()
        {
            new GameObject("Main Camera", typeof(Camera), typeof(CameraResizer)).tag = "MainCamera";
            SportsMatchTests.Match.GameScreen();
            var go = new GameObject("Loader");
            go.SetActive(false);
            var loader = go.AddComponent<Loader>();
            loader.helmetHitEffect = ((GameObject)Resources.Load("Effects/HelmetHit")).GetComponent<ParticleSystem>();
            loader.slowmotionSpeed = 0.25f;
            loader.newRoundDelay = 0.5f;
            go.SetActive(true);
            return GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
        }

        /// <summary>The match on the host: the players joined and in the play scene, and the scene's objects.</summary>
        sealed class Match : IDisposable
        {
            public readonly GameRun Run;
            public readonly Multiplayer Host, Client;
            public readonly BaseScene Scene;

            public Match(GameManager.MultiplayerMode mode = GameManager.MultiplayerMode.Normal)
            {
                Run = Start(mode);
                // This device hosts, as NetworkConnector starts it; its lobby player gets ready.
                Run.Game.multiplayerSettings.hostID = NetworkManager.singleton.StartHost().connection.connectionId;
                Run.Frames(1);
                // The other device's client joins, and its lobby player's ready message arrives.
                NetworkManager.singleton.ConnectClientForTest();
                Run.Frames(1);
                UnityEngine.Object.FindObjectsOfType<LobbyPlayer>().Single(p => !p.isLocalPlayer).SendReadyToBeginMessage();
                Host = MyNetworkManager.Players[0];
                Client = MyNetworkManager.ClientPlayers.Single();
                Scene = PlayScene();
                MultiplayerScene.CountdownTick += Ticked;
                BaseScene.PlayerScored += Scored;
                Run.Frames(1);
            }

            // A command the client's device sent, run on the host's copy of its player as the engine runs it.
            public void FromClient(string command, params object[] args)
            {
                typeof(Multiplayer).GetMethod(command, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Client, args);
            }

            // The client's player starts on its device and sends what it offers: car 2, its helmet and arena 7.
            public void ClientStarts()
            {
                FromClient("CmdInitialize", new[] { 2 }, new[] { 2 }, new[] { 7 });
                Run.Frames(1);
            }

            public void Frames(int n) { Run.Frames(n); }

            public bool Spawned(Component c) { return c.GetComponent<NetworkIdentity>() != null && c.GetComponent<AdvancedSyncTransform>().netId.Value != 0; }

            public void Dispose()
            {
                MultiplayerScene.CountdownTick -= Ticked;
                BaseScene.PlayerScored -= Scored;
                NetworkManager.singleton.StopHost();
                MyNetworkManager.disconnectionInfo = new DisconnectionInfo();
                Run.Dispose();
            }

            public readonly List<int> Ticks = new List<int>();
            public readonly List<string> Scores = new List<string>();
            void Ticked(int secondsLeft) { Ticks.Add(secondsLeft); }
            void Scored(int player, int score, bool won) { Scores.Add(player + ":" + score + (won ? " won" : "")); }

            // The indicator over this device's car, shown while the countdown runs.
            public GameObject You;

            // The round as far as its countdown's tick: both players started, the client ready for the
            // cars; play starts at 0, and -1 ends the countdown.
            public void PlayFirstRound(int tick = -1)
            {
                ClientStarts();
                FromClient("CmdReadyForCars");
                Frames(1);
                You = GameObject.Find("ThisIsYou(Clone)");
                for (int i = 0; i < 300 && !Ticks.Contains(tick); i++) Frames(1);
            }

            // A liquid (on the engine, the physics reports it) reaches a player's helmet.
            public void Drown(int player)
            {
                var water = new GameObject("Water", typeof(BoxCollider2D));
                water.layer = LayerMask.NameToLayer("Water");
                var helmet = Scene.cars.Single(c => c.GetPlayer() == player).Helmet.GetComponent<HelmetBehavior>();
                typeof(HelmetBehavior).GetMethod("OnTriggerEnter2D", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(helmet, new object[] { water.GetComponent<Collider2D>() });
            }
        }

        [Fact]
        public void TheHostPreparesTheRoundOnceTheClientHasStartedAndCountsItDownOnceTheClientIsReady()
        {
            using (var match = new Match())
            {
                match.Frames(3);
                Assert.Null(match.Scene.mapScript);

                // The client offers only car 2, which here no unlock gives.
                match.Run.Game.GetCar(2).unlockedBy = Utils.UnlockedBy.None;
                match.ClientStarts();
                var scene = (MultiplayerScene)match.Scene;
                Assert.Contains(scene.mapScript.id, new[] { 6, 7 });
                Assert.True(scene.mapScript.GetComponentInChildren<SyncTransform>().GetComponent<NetworkIdentity>() != null);
                Assert.Equal(new[] { 1, 2 }, scene.cars.Select(c => c.id));
                Assert.Equal(new[] { 1, 2 }, scene.cars.Select(c => c.GetPlayer()));
                Assert.Equal(new[] { 1, 2 }, scene.cars.Select(c => c.GetHelmetId()));
                Assert.Equal(new[] { match.Host, match.Client }, scene.cars.Select(c => c.Multiplayer));
                Assert.Equal(0f, Time.timeScale);
                match.Frames(2);
                Assert.DoesNotContain(scene.cars, match.Spawned);

                match.FromClient("CmdReadyForCars");
                match.Frames(1);
                Assert.True(scene.cars.All(match.Spawned));
                Assert.False(match.Client.readyForCars);
                var you = GameObject.Find("ThisIsYou(Clone)");
                Assert.True(you.activeSelf);
                Assert.Equal(scene.cars[0].Helmet.transform.position.x, you.transform.position.x);
                Assert.Equal(0f, Time.timeScale);

                for (int i = 0; i < 300 && !match.Ticks.Contains(-1); i++) match.Frames(1);
                Assert.Equal(new[] { 3, 2, 1, 0, -1 }, match.Ticks.Distinct());
                Assert.Equal(1f, Time.timeScale);
                Assert.False(you.activeSelf);
            }
        }

        // A broken helmet scores for the other player (both at once: a draw); the round ends in slow
        // motion and, unless the match is won, the next round is prepared for the client again.
        [Theory]
        [InlineData(new[] { 2 }, 5, "1:1", false)]
        [InlineData(new[] { 1 }, 5, "2:1", false)]
        [InlineData(new[] { 1, 2 }, 5, "0:0", false)]
        [InlineData(new[] { 2 }, 1, "1:1 won", true)]
        public void ABrokenHelmetScoresForTheOtherPlayerAndEndsTheRound(int[] broken, int winLimit, string scored, bool matchOver)
        {
            using (var match = new Match())
            {
                var scene = (MultiplayerScene)match.Scene;
                scene.winLimit = winLimit;
                match.PlayFirstRound();
                var firstCars = scene.cars.ToArray();

                foreach (int player in broken) match.Drown(player);
                match.Frames(1);
                Assert.Equal(new[] { scored }, match.Scores);
                Assert.True(scene.roundOver);
                Assert.Equal(0.25f, Time.timeScale);

                match.Frames(40);
                Assert.Equal(!matchOver, firstCars.All(c => c == null));
                Assert.Equal(!matchOver, !scene.roundOver);
                if (matchOver) return;
                Assert.DoesNotContain(scene.cars, match.Spawned);
                match.FromClient("CmdReadyForCars");
                match.Frames(1);
                Assert.True(scene.cars.All(match.Spawned));
                Assert.Equal(1f, Time.timeScale);
            }
        }

        // The client's pause and resume reach the host by its command; once the round is over they are ignored.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheClientsPauseCommandPausesTheHostsRoundUntilItResumes(bool roundOver)
        {
            using (var match = new Match())
            {
                match.PlayFirstRound();
                if (roundOver)
                {
                    match.Drown(1);
                    match.Frames(1);
                }
                float before = Time.timeScale;
                var you = match.You;

                match.Client.CallCmdOpponentToggledPause(true);
                Assert.Equal(roundOver ? before : 0f, Time.timeScale);
                Assert.Equal(!roundOver, you.activeSelf);

                match.Client.CallCmdOpponentToggledPause(false);
                Assert.Equal(before, Time.timeScale);
                Assert.False(you.activeSelf);
            }
        }

        // The host watches the client's connection: when nothing arrives from it for over half a
        // second the game pauses (on the engine the packets of a live client keep it going).
        [Fact]
        public void SilenceOnTheClientsConnectionPausesTheHostsGame()
        {
            using (var match = new Match())
            {
                match.Frames(28);
                Assert.Equal(1f, Time.timeScale);
                match.Frames(12);
                Assert.Equal(0f, Time.timeScale);
            }
        }

        // The host's arenas' sudden death, as their prefabs set it: the types, and their own time before they start.
        static IEnumerable<Arena> SuddenDeath(float time, params Utils.SuddenDeathType[] types)
        {
            Arena[] arenas = { Arena(6), Arena(7) };
            foreach (Arena arena in arenas)
            {
                arena.suddenDeathTypes = types;
                arena.suddenDeathTime = time;
            }
            return arenas;
        }

        static Arena Arena(int id) { return ((GameObject)Resources.Load("Levels/Level" + id)).GetComponent<Arena>(); }

        static Transform Hazard(BaseScene scene, string name) { return scene.mapScript.transform.Cast<Transform>().First(t => t.name.StartsWith(name)); }

        static int Thrown(BaseScene scene, string name) { return scene.mapScript.transform.Cast<Transform>().Count(t => t.name.StartsWith(name)); }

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

        // Only another car, the ground or a liquid breaks a helmet: not the balls, not its own car, not a dry trigger.
        [Theory]
        [InlineData("other car", false, true)]
        [InlineData("ball", false, false)]
        [InlineData("own car", false, false)]
        [InlineData("dry trigger", true, false)]
        public void OnlyWhatMayBreakAHelmetEndsTheRound(string what, bool trigger, bool breaks)
        {
            using (var match = new Match())
            {
                match.PlayFirstRound();
                BaseScene scene = match.Scene;
                // The cars' bodies carry their colliders, as the car prefabs do.
                foreach (CarBehavior car in scene.cars) car.Body.gameObject.AddComponent<BoxCollider2D>();
                var ball = new GameObject("Ball", typeof(CircleCollider2D));
                ball.tag = "Football";
                GameObject other = what == "other car" ? scene.cars[1].Body.gameObject
                    : what == "ball" ? ball
                    : what == "own car" ? scene.cars[0].Body.gameObject
                    : new GameObject("Sensor", typeof(BoxCollider2D));

                Touch(scene.cars[0].Helmet.gameObject, other.GetComponent<Collider2D>(), trigger);
                match.Frames(1);

                Assert.Equal(breaks, scene.roundOver);
            }
        }

        // When the round's sudden-death time runs out the host raises the arena's water, until the round ends.
        [Fact]
        public void WhenTheRoundsTimeRunsOutTheHostsArenaWaterRisesUntilTheRoundEnds()
        {
            using (var match = new Match())
            {
                SuddenDeath(1f, Utils.SuddenDeathType.Water);
                match.PlayFirstRound(0);
                float low = Hazard(match.Scene, "Water").position.y;

                match.Frames(50);
                Assert.Equal(low, Hazard(match.Scene, "Water").position.y);
                match.Frames(30);
                Assert.True(Hazard(match.Scene, "Water").position.y > low);

                match.Drown(1);
                match.Frames(1);
                Assert.True(match.Scene.roundOver);
                float stopped = Hazard(match.Scene, "Water").position.y;
                match.Frames(20);
                Assert.Equal(stopped, Hazard(match.Scene, "Water").position.y);
            }
        }

        // Spikes and lava rise out of the floor like water; static water stays where it is.
        [Theory]
        [InlineData(Utils.SuddenDeathType.Spikes, SuddenDeathWater.WaterType.Water, "Spikes", true)]
        [InlineData(Utils.SuddenDeathType.Water, SuddenDeathWater.WaterType.Lava, "Lava", true)]
        [InlineData(Utils.SuddenDeathType.StaticWater, SuddenDeathWater.WaterType.Water, "Water", false)]
        public void SpikesAndLavaRiseAndStaticWaterStays(Utils.SuddenDeathType type, SuddenDeathWater.WaterType liquid, string hazard, bool rises)
        {
            using (var match = new Match())
            {
                foreach (Arena arena in SuddenDeath(0.2f, type)) arena.suddenDeathWaterType = liquid;
                match.PlayFirstRound(0);
                float low = Hazard(match.Scene, hazard).position.y;

                match.Frames(60);

                Assert.Equal(rises, Hazard(match.Scene, hazard).position.y > low);
            }
        }

        // The volcano, the cows and the asteroids throw one at the start and one each interval, until the round ends.
        [Theory]
        [InlineData(Utils.SuddenDeathType.Volcano, "VolcanoRock")]
        [InlineData(Utils.SuddenDeathType.Cows, "Cow")]
        [InlineData(Utils.SuddenDeathType.Asteroids, "Asteroid")]
        public void TheVolcanoCowsAndAsteroidsThrowUntilTheRoundEnds(Utils.SuddenDeathType type, string thrown)
        {
            using (var match = new Match())
            {
                SuddenDeath(0.5f, type);
                match.PlayFirstRound(0);

                match.Frames(20);
                Assert.Equal(0, Thrown(match.Scene, thrown));
                match.Frames(75);
                Assert.Equal(2, Thrown(match.Scene, thrown));

                match.Drown(1);
                match.Frames(25);
                Assert.Equal(2, Thrown(match.Scene, thrown));
            }
        }

        // The arena's own time replaces the game's; a type's delay adds to it.
        [Theory]
        [InlineData(true, 0f, 1f)]
        [InlineData(false, 0f, 2f)]
        [InlineData(true, 1f, 2f)]
        public void TheArenasTimeAndDelayDecideWhenSuddenDeathStarts(bool arenaTime, float delay, float start)
        {
            using (var match = new Match())
            {
                foreach (Arena arena in SuddenDeath(1f, Utils.SuddenDeathType.Cows))
                {
                    arena.overrideSuddenDeathTime = arenaTime;
                    arena.suddenDeathDelays = new[] { new Arena.SuddenDeathDelay { suddenDeathType = Utils.SuddenDeathType.Cows, delay = delay } };
                }
                match.Run.Game.suddenDeathTime = 2f;
                match.PlayFirstRound(0);

                match.Frames((int)(start * 60) - 10);
                Assert.Equal(0, Thrown(match.Scene, "Cow"));
                match.Frames(15);
                Assert.Equal(1, Thrown(match.Scene, "Cow"));
            }
        }

        // On the client's device (no server runs there) the host player's RPC sets up the round as
        // the host chose it, with the level's networked objects left to the host's copies, and the
        // client answers that it is ready for the cars.
        [Fact]
        public void TheClientSetsUpTheRoundTheHostsRpcDescribesAndAnswersReady()
        {
            using (var run = Start(GameManager.MultiplayerMode.Normal))
            {
                run.Game.matchSettings.gameMode = Utils.GameMode.Multiplayer;
                var scene = (MultiplayerScene)PlayScene();
                run.Frames(1);
                // The client's copy of the host's player (the server spawned it; not this process).
                var hostPlayer = new GameObject("HostPlayer").AddComponent<Multiplayer>();
                run.Frames(1);
                MyNetworkManager.HostPlayer = null;

                hostPlayer.CallRpcPrepareClientForRound(7, true, 2, 1, 2, 1, false);
                Assert.Equal(new[] { 7, 2, 1, 2, 1 }, new[] { run.Game.matchSettings.level, run.Game.matchSettings.p1Car, run.Game.matchSettings.p2Car, run.Game.matchSettings.p1Helmet, run.Game.matchSettings.p2Helmet });
                Assert.Equal(7, scene.mapScript.id);
                Assert.True(scene.LevelMirrored);
                Assert.Empty(scene.cars);
                Assert.True(hostPlayer.readyForCars);
                run.Frames(1);
                Assert.Null(scene.mapScript.GetComponentInChildren<NetworkTag>());
            }
        }

        // The wifi football match on the host: each round is set with the ball the network keeps in
        // step and starts once the client is ready; a ball in a goal scores (and is sent to the client,
        // whose device is not here), the next round follows, and the goal that reaches the match's
        // length ends the match.
        [Fact]
        public void AWifiFootballGoalScoresOnTheHostAndTheGoalThatReachesTheLengthEndsTheMatch()
        {
            using (var match = new Match(GameManager.MultiplayerMode.Football))
            {
                match.Run.Game.matchSettings.level = 94;
                match.Run.Game.matchLength = 2;
                match.ClientStarts();
                Assert.Equal(94, match.Scene.mapScript.id);
                Assert.True(match.Scene.mapScript.GetComponentInChildren<NetworkTag>().GetComponent<AdvancedSyncTransform>() != null);
                Assert.All(match.Scene.cars, c => Assert.InRange(c.GetHelmetId(), 940, 965));
                Assert.Equal(0f, Time.timeScale);
                for (int goal = 1; goal <= 2; goal++)
                {
                    match.FromClient("CmdReadyForCars");
                    match.Frames(1);
                    Assert.True(match.Scene.cars.All(match.Spawned));
                    var counter = match.Scene.mapScript.GetComponentInChildren<ScoreCounter>();
                    Assert.True(counter.ballSpawned);
                    var red = counter.redGoal.GetComponentInChildren<FootballGoal>();
                    typeof(FootballGoal).GetMethod("OnTriggerEnter2D", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(red, new object[] { counter.ball.GetComponent<Collider2D>() });
                    match.Frames(150);
                }
                Assert.Equal(new[] { "1:1", "1:2 won" }, match.Scores);
                Assert.Equal(2, match.Run.Game.footballScore1);
                Assert.True(match.Run.Game.gameEnded);
            }
        }

        // The networked match's quit button on the match scene's game screen, its click wired as the
        // scene wires it.
        static MultiplayerQuitButton QuitButton(out Button button)
        {
            GameUI ui = UnityEngine.Object.FindObjectOfType<GameUI>();
            var go = Child(ui.gameObject, "QuitButton", typeof(Image));
            button = go.AddComponent<Button>();
            var quit = go.AddComponent<MultiplayerQuitButton>();
            quit.targetImage = go.GetComponent<Image>();
            quit.quitText = Child(go, "Text", typeof(Text)).GetComponent<Text>();
            quit.quitInactiveUp = Sprite("quitInactiveUp");
            quit.quitActiveUp = Sprite("quitActiveUp");
            button.onClick.AddListener(quit.OnClick);
            return quit;
        }

        // The quit button leaves on a second tap within its active time: the player's leaving is
        // recorded, the match scene gives way to the menu, and the host stops half a second later.
        [Fact]
        public void TheQuitButtonsSecondTapLeavesTheMatchAndStopsTheHostHalfASecondLater()
        {
            using (var match = new Match())
            {
                Button button;
                MultiplayerQuitButton quit = QuitButton(out button);
                match.ClientStarts();
                Assert.Equal(0f, Time.timeScale);

                button.onClick.Invoke();
                match.Frames(1);
                Assert.Equal(SingletonBase<LocalizationManager>.Instance.GetString("quit"), quit.quitText.text);
                Assert.Same(quit.quitActiveUp, quit.targetImage.sprite);
                Assert.False(MyNetworkManager.disconnectionInfo.disconnectedMyself);

                button.onClick.Invoke();
                Assert.True(MyNetworkManager.disconnectionInfo.disconnectedMyself);
                Assert.Equal(MultiplayerErrors.None, MyNetworkManager.disconnectionInfo.error);
                match.Frames(1);
                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
                Assert.Equal(Utils.Scenes.Menu, match.Run.Game.activeScene);
                Assert.True(match.Scene == null);
                Assert.Equal(1f, Time.timeScale);
                Assert.True(NetworkServer.active);

                match.Frames(30);
                Assert.False(NetworkServer.active);
                Assert.False(NetworkClient.active);
                Assert.Empty(MyNetworkManager.Players);
                Assert.False(match.Run.Game.multiplayerSettings.isHost);
            }
        }

        // A first tap only arms the quit button; once its active time has run out (even while the game
        // is paused) it is disarmed and the next tap arms it again.
        [Fact]
        public void AnArmedQuitButtonDisarmsAfterItsActiveTime()
        {
            using (var match = new Match())
            {
                Button button;
                MultiplayerQuitButton quit = QuitButton(out button);
                quit.activeDuration = 0.2f;
                match.ClientStarts();
                match.Frames(1);

                button.onClick.Invoke();
                match.Frames(20);
                Assert.Equal("", quit.quitText.text);
                Assert.Same(quit.quitInactiveUp, quit.targetImage.sprite);

                button.onClick.Invoke();
                match.Frames(1);
                Assert.False(MyNetworkManager.disconnectionInfo.disconnectedMyself);
                Assert.True(match.Scene != null);
                Assert.Same(quit.quitActiveUp, quit.targetImage.sprite);
            }
        }

        // At the match's end the game-over panel's back button leaves: the player's leaving is recorded,
        // the menu loads and the host stops half a second later.
        [Fact]
        public void TheGameOverPanelsBackButtonLeavesTheMatchAndStopsTheHost()
        {
            using (var match = new Match())
            {
                GameUI ui = UnityEngine.Object.FindObjectOfType<GameUI>();
                var menu = ui.panelGameOverMenu;
                menu.SetActive(false);
                var panel = menu.AddComponent<GameOverPanel>();
                panel.coinCountObj = Child(menu, "Coins", typeof(Text));
                panel.shineObj = Child(menu, "Shine");
                panel.buttonPanelObj = Child(menu, "Buttons", typeof(RectTransform));
                panel.buttonSetupObj = Child(panel.buttonPanelObj, "Setup");
                panel.buttonBackObj = Child(panel.buttonPanelObj, "Back", typeof(Animator), typeof(Image), typeof(Button));
                panel.infoText = Child(menu, "Info", typeof(Text)).GetComponent<Text>();
                var back = panel.buttonBackObj.GetComponent<Button>();
                back.onClick.AddListener(panel.OnClickBack);
                var scene = (MultiplayerScene)match.Scene;
                scene.winLimit = 1;
                match.PlayFirstRound();
                match.Drown(2);
                match.Frames(40);
                menu.SetActive(true);
                match.Frames(1);
                Assert.False(panel.buttonSetupObj.activeSelf);

                back.onClick.Invoke();
                Assert.True(MyNetworkManager.disconnectionInfo.disconnectedMyself);
                match.Frames(1);
                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
                Assert.Equal(Utils.Scenes.Menu, match.Run.Game.activeScene);
                Assert.Equal(1f, Time.timeScale);
                Assert.True(NetworkServer.active);

                match.Frames(30);
                Assert.False(NetworkServer.active);
                Assert.Empty(MyNetworkManager.Players);
            }
        }
    }
}
