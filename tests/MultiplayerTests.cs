/*
 * Drives the game's multiplayer code through the engine's networking API. Start shelves inactive
 * car and arena assets, gives the network manager its prefabs and scenes, runs one frame and then
 * opens only ids 5 and 6. Host starts a host and waits two frames for its player. Each test builds
 * its own run inside using, so the run is disposed at the end. Static state such as
 * MyNetworkManager.disconnectionInfo, HostPlayer and the static events outlives a run, so tests
 * reset or unsubscribe it before asserting. The last test needs no run: it round-trips the
 * generated serializers through one writer and reader.
 */
using System.Collections.Generic;
using Unity;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    public class MultiplayerTests
    {
        /// <summary>
        /// Makes an empty object named name as a child of shelf. Because shelf is inactive, the
        /// child is inactive in the hierarchy, so components added to it do not wake until
        /// something instantiates or activates it.
        /// </summary>
        static GameObject Asset(GameObject shelf, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(shelf.transform);
            return go;
        }

        // The game's art (its cars and arenas, placed before the game wakes and reads them) and the
        // lobby the start-up scene's network manager is given: its players' prefabs and its scenes.
        static GameRun Start()
        {
            // The shelf is deactivated before anything is added, so no CarBehavior, Arena or
            // player component wakes while its fields are still unset. DontDestroyOnLoad keeps the
            // shelf and its children across the scene loads that hosting causes.
            var shelf = new GameObject("Assets");
            shelf.SetActive(false);
            Object.DontDestroyOnLoad(shelf);
            // Ids 5 and 6 give two cars and two arenas. Both cars carry helmet 9, and only arena 6
            // allows multiplayer, which is why the host test expects cars [5, 6], helmets [9] and
            // levels [6].
            foreach (int id in new[] { 5, 6 })
            {
                CarBehavior car = Asset(shelf, "Car" + id).AddComponent<CarBehavior>();
                car.id = id;
                car.defaultHelmet = 9;
                Resources.PlaceForTest("Cars/Car" + id, car.gameObject);
                Arena arena = Asset(shelf, "Level" + id).AddComponent<Arena>();
                arena.id = id;
                arena.allowedInMultiplayer = id == 6;
                Resources.PlaceForTest("Levels/Level" + id, arena.gameObject);
            }
            var run = new GameRun();
            var manager = (MyNetworkManager)NetworkManager.singleton;
            manager.lobbyPlayerPrefab = Asset(shelf, "LobbyPlayer").AddComponent<LobbyPlayer>();
            manager.gamePlayerPrefab = Asset(shelf, "GamePlayer");
            manager.gamePlayerPrefab.AddComponent<Multiplayer>();
            manager.lobbyScene = "Menu";
            manager.playScene = "Game";
            // One frame lets the game wake and load its player data. Only then can the open car
            // and level lists be replaced.
            run.Frames(1);
            // Both lists are cleared first, so whatever ids the loaded data opened do not leak
            // into the expected [5, 6].
            run.Game.PlayerData.openCarIds.Clear();
            run.Game.PlayerData.openLevelIds.Clear();
            foreach (int id in new[] { 5, 6 })
            {
                run.Game.PlayerData.openCarIds.Add(id);
                run.Game.PlayerData.openLevelIds.Add(id);
            }
            return run;
        }

        // The host's side, as NetworkConnector starts it when it is to host: the lobby player and,
        // once it is ready, the game player.
        static Multiplayer Host(GameRun run)
        {
            // The connection id of the host's local client is stored as hostID; the host test
            // expects 0.
            run.Game.multiplayerSettings.hostID = NetworkManager.singleton.StartHost().connection.connectionId;
            run.Frames(2);
            // The player is read back from multiplayerSettings rather than found in the scene, so
            // a null here means the game player never registered itself.
            return run.Game.multiplayerSettings.player;
        }

        [Fact]
        public void AWifiSearchThatHearsNoOneListensUntilItIsStopped()
        {
            using (var run = Start())
            {
                // The screen object stays inactive while its component and searchingPanel are set
                // up. This lets the component see its panel when it first wakes on
                // SetActive(true).
                var info = new GameObject("MultiplayerInfoScreen");
                info.SetActive(false);
                var screen = info.AddComponent<MultiplayerInfoScreen>();
                screen.searchingPanel = new GameObject("Searching");
                screen.searchingPanel.transform.SetParent(info.transform);
                info.SetActive(true);
                var connector = run.Game.GetComponent<NetworkConnector>();

                // Thirty frames of discovery with no host broadcasting. The search must keep
                // listening without starting a server or client, and it must keep the searching
                // panel shown.
                connector.FindGame(info);
                run.Frames(30);
                Assert.True(NetworkTransport.IsBroadcastDiscoveryRunning());
                Assert.False(NetworkServer.active);
                Assert.False(NetworkClient.active);
                Assert.True(screen.searchingPanel.activeSelf);

                // Stopping matchmaking ends broadcast discovery within two frames and leaves no
                // server running.
                connector.StopMatchmaking(true);
                run.Frames(2);
                Assert.False(NetworkTransport.IsBroadcastDiscoveryRunning());
                Assert.False(NetworkServer.active);
            }
        }

        [Fact]
        public void TheHostsLobbyPlayerGetsReadyAndItsGamePlayerOffersItsCarsInTheMatch()
        {
            using (var run = Start())
            {
                Multiplayer player = Host(run);

                Assert.True(NetworkServer.active);
                Assert.Equal(0, run.Game.multiplayerSettings.hostID);
                Assert.True(run.Game.multiplayerSettings.isHost);
                Assert.Equal(Utils.GameMode.Multiplayer, run.Game.matchSettings.gameMode);
                Assert.Equal("Game", NetworkManager.networkSceneName);
                Assert.Equal(Utils.Scenes.Main, run.Game.activeScene);
                Assert.Same(player, Assert.Single(MyNetworkManager.Players));
                Assert.Empty(MyNetworkManager.ClientPlayers);
                Assert.True(player.isLocalPlayer);
                Assert.True(player.isInitialized);
                Assert.Equal(new[] { 5, 6 }, player.availableCars);
                Assert.Equal(new[] { 9 }, player.availableHelmets);
                Assert.Equal(new[] { 6 }, player.availableLevels);

                // StopHost is checked with no frame in between: the server, the player list and
                // isHost are all cleared at once.
                NetworkManager.singleton.StopHost();
                Assert.False(NetworkServer.active);
                Assert.Empty(MyNetworkManager.Players);
                Assert.False(run.Game.multiplayerSettings.isHost);
            }
        }

        // A client that reaches no server is disconnected: the error is recorded (an opponent's leaving
        // is kept) and, unless the player left, the menu reopens on the two-player screen.
        [Theory]
        [InlineData(MultiplayerErrors.None, false, MultiplayerErrors.NetworkProblem, true)]
        [InlineData(MultiplayerErrors.OpponentLeftMidGame, false, MultiplayerErrors.OpponentLeftMidGame, true)]
        [InlineData(MultiplayerErrors.None, true, MultiplayerErrors.NetworkProblem, false)]
        public void AClientThatReachesNoServerIsDisconnected(MultiplayerErrors before, bool leftMyself, MultiplayerErrors after, bool toTwoPlayers)
        {
            using (var run = Start())
            {
                // disconnectionInfo is static. It is seeded here with the row's earlier error and
                // whether the player left. In row two, for example, OpponentLeftMidGame must
                // survive the failed connection.
                MyNetworkManager.disconnectionInfo = new DisconnectionInfo { error = before, disconnectedMyself = leftMyself };
                NetworkManager.singleton.StartClient();
                Assert.True(NetworkClient.active);
                Assert.Equal(Utils.GameMode.Multiplayer, run.Game.matchSettings.gameMode);

                // After one frame the client has found no server at the address and been
                // disconnected.
                run.Frames(1);
                DisconnectionInfo info = MyNetworkManager.disconnectionInfo;
                // The static is copied out and reset before any assertion, so a failing check
                // cannot leave it set for later tests.
                MyNetworkManager.disconnectionInfo = new DisconnectionInfo();
                Assert.False(NetworkClient.active);
                Assert.Equal(after, info.error);
                Assert.False(info.wasHost);
                // Row three (leftMyself true) still records NetworkProblem, but the menu order
                // holds only Main, without ModeSelection2P.
                Utils.Menus[] menus = toTwoPlayers ? new[] { Utils.Menus.Main, Utils.Menus.ModeSelection2P } : new[] { Utils.Menus.Main };
                Assert.Equal(menus, run.Game.initialMenuOrder.ToArray());
            }
        }

        // The client's leaving reaches the host through the command; the host's own opponent-left RPC
        // is for a client only.
        [Theory]
        [InlineData(true, MultiplayerErrors.OpponentLeft)]
        [InlineData(false, MultiplayerErrors.OpponentLeftMidGame)]
        public void TheOpponentsLeavingIsRecordedOnTheHostByItsCommand(bool gameOver, MultiplayerErrors error)
        {
            using (var run = Start())
            {
                Multiplayer player = Host(run);
                // CmdOpponentLeft(true) should record OpponentLeft and CmdOpponentLeft(false)
                // OpponentLeftMidGame. The RPC with the opposite flag follows, to show that on the
                // host it does not overwrite that error.
                player.CallCmdOpponentLeft(gameOver);
                player.CallRpcOpponentLeft(!gameOver);
                // The error is read, the static reset and the host stopped before the assertion,
                // so a failing check leaves neither a running host nor a stale error.
                MultiplayerErrors recorded = MyNetworkManager.disconnectionInfo.error;
                MyNetworkManager.disconnectionInfo = new DisconnectionInfo();
                NetworkManager.singleton.StopHost();
                Assert.Equal(error, recorded);
            }
        }

        // The server's pause and countdown RPCs act on a client (where the host's player is not the
        // server's own), not on the host, which has already paused.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheServersPauseAndCountdownReachOnlyAClient(bool onHost)
        {
            using (var run = Start())
            {
                Multiplayer player;
                if (onHost)
                {
                    player = Host(run);
                }
                else
                {
                    // A bare Multiplayer on a new object. After one frame it registers itself as
                    // MyNetworkManager.HostPlayer, which the Assert.Same checks.
                    player = new GameObject("HostPlayer").AddComponent<Multiplayer>();
                    run.Frames(1);
                    Assert.Same(player, MyNetworkManager.HostPlayer);
                    // HostPlayer is static, so it is cleared here and does not carry into later
                    // tests.
                    MyNetworkManager.HostPlayer = null;
                }
                var heard = new List<string>();
                // Each handler logs what it heard as text, e.g. "pause True" and "tick 3", so a
                // single list comparison checks both events and their order.
                Multiplayer.TogglePauseHandler paused = p => heard.Add("pause " + p);
                Multiplayer.CountdownTickHandler ticked = t => heard.Add("tick " + t);
                Multiplayer.ServerToggledPause += paused;
                Multiplayer.CountdownTickFromServer += ticked;
                player.CallRpcTogglePause(true);
                player.CallRpcServerCountdownTick(3);
                // The static events are unsubscribed before asserting, so no later test can append
                // to this list.
                Multiplayer.ServerToggledPause -= paused;
                Multiplayer.CountdownTickFromServer -= ticked;
                // StopHost runs in both branches; in the client branch no host was started.
                NetworkManager.singleton.StopHost();
                Assert.Equal(onHost ? new string[0] : new[] { "pause True", "tick 3" }, heard);
            }
        }

        // What the sync components send: the transform list and the RPCs' arrays, written by the
        // generated code and read back by it.
        [Fact]
        public void TheGeneratedCodeReadsBackTheListsAndArraysItWrites()
        {
            // Both lists, two float values, four int values and a null int array go into one
            // writer. They must be read back in exactly that order.
            var sent = new SyncTransform.MySyncList();
            sent.Add(new SyncTransform.TransformInfo { position = new Vector2(1.5f, -2f), velocity = new Vector3(3f, 4f, 0f), rotation = 90f, angularVelocity = -7f });
            sent.Add(new SyncTransform.TransformInfo { position = new Vector2(-640f, 300f), rotation = 359.5f });
            var writer = new NetworkWriter();
            GeneratedNetworkCode._WriteStructMySyncList_SyncTransform(writer, sent);
            GeneratedNetworkCode._WriteArraySingle_None(writer, new[] { 0.5f, -1f });
            GeneratedNetworkCode._WriteArrayInt32_None(writer, new[] { 5, 300, 70000, -1 });
            GeneratedNetworkCode._WriteArrayInt32_None(writer, null);

            var reader = new NetworkReader(writer.ToArray());
            var received = new SyncTransform.MySyncList();
            // received starts with one unrelated item. A count of 2 afterwards shows the read
            // replaces the list's contents instead of appending to them.
            received.Add(new SyncTransform.TransformInfo { rotation = 1f });
            GeneratedNetworkCode._ReadStructMySyncList_SyncTransform(reader, received);
            Assert.Equal(2, received.Count);
            Assert.Equal(sent.GetItem(0), received.GetItem(0));
            Assert.Equal(sent.GetItem(1), received.GetItem(1));
            Assert.Equal(new[] { 0.5f, -1f }, GeneratedNetworkCode._ReadArraySingle_None(reader));
            Assert.Equal(new[] { 5, 300, 70000, -1 }, GeneratedNetworkCode._ReadArrayInt32_None(reader));
            // The null array written last comes back as an empty array, not as null.
            Assert.Empty(GeneratedNetworkCode._ReadArrayInt32_None(reader));
        }
    }
}
