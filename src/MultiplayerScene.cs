/*
 * Runs a two-player networked match on top of BaseScene, in which the host (NetworkServer.active)
 * decides everything and the client mirrors it. On start, the host waits for every player to
 * initialise and pools their level lists. It then restarts the round, which loads the level,
 * spawns network copies of tagged map objects, and spawns both cars once the clients report ready.
 * A countdown coroutine then unpauses both sides through RPCs. Hits, scores and sudden death are
 * computed only on the host and forwarded to clients. Both sides poll the transport's packet rate
 * and pause if traffic stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class MultiplayerScene : BaseScene
{

    /// <summary>
    /// Score that ends the match; HandleHits compares with equality, so with 5 the fifth point ends
    /// it.
    /// </summary>
    public int winLimit = 5;
    private int p1Score;
    private int p2Score;
    private bool isHost;
    /// <summary>
    /// When set, Retry polls every frame until all players report readyToPlay before retrying, then
    /// clears the flag.
    /// </summary>
    public bool WaitForPlayers { get; set; }
    private bool isRetry;
    private int _loadedLevel;
    /// <summary>
    /// Distinct union of every player's level IDs, filled on the host by
    /// WaitForClientsAndRestartRound and returned by GetAvailableLevels.
    /// </summary>
    private int[] availableLevels;
    /// <summary>
    /// True for the first round and after each Retry; CountdownToUnpause clears it, so later rounds
    /// start without a countdown.
    /// </summary>
    private bool _showCountdown = true;
    private GameObject _thisIsYouIndicator;
    private int currentTestLevel;
    public delegate void CountdownEventHandler(int secondsLeft);
    /// <summary>
    /// Raised with each countdown second, and finally with -1 to signal the countdown is over.
    /// </summary>
    public static event CountdownEventHandler CountdownTick;

    // Use this for initialization
    protected override void Start()
    {
        SingletonBase<GameManager>.Instance.matchSettings.demoMode = false;
        isHost = NetworkServer.active;
        _thisIsYouIndicator = Instantiate(Resources.Load<GameObject>("SceneObjects/ThisIsYou"), Vector3.zero, Quaternion.identity);
        // The client's indicator is mirrored on X, matching the background flip in
        // LoadLevelBackground.
        if (!isHost)
        {
            _thisIsYouIndicator.transform.localScale = new Vector3(-1, 1, 1);
        }
        _thisIsYouIndicator.SetActive(false);
        if (isHost) {
            SingletonBase<GameManager>.Instance.matchSettings.level = 0;
        }
        Initialize();

        if (isHost)
        {
            // Only the host drives round setup; the client waits for RPCs such as the
            // round-preparation call.
            StartCoroutine(WaitForClientsAndRestartRound());
        }

        StartCoroutine(TrackPacketRate());
    }

    public override void Retry()
    {
        StartCoroutine(WaitForPlayersAndRetry());
    }

    private IEnumerator WaitForPlayersAndRetry()
    {
        if (WaitForPlayers)
        {
            // Makes the host wait for the client to init their stuff before starting the round
            // Wait without blocking race condition where the client checks for things, and the host is still
            // updating the flag
            bool clientsReadyToPlay = false;
            // The check runs after a yield rather than before, so every pass lets at least one
            // frame go by while flags update.
            while (!clientsReadyToPlay)
            {
                yield return null;
                clientsReadyToPlay = !MyNetworkManager.Players.Where(x => x.readyToPlay == false).Any();
            }
            WaitForPlayers = false;
        }
        // Scores reset to 0–0 before base.Retry, and isRetry is passed to clients with the next
        // car spawn.
        Pause();
        isRetry = true;
        _showCountdown = true;
        p1Score = 0;
        p2Score = 0;
        base.Retry();
    }

    public void ClientLoadNewLevel()
    {
        RestartRound();
    }

    /// <summary>
    /// Host is player 1 and client is player 2, so each side looks for its own car and places the
    /// label 25 units above that car's helmet.
    /// </summary>
    private void ShowPlayerIndicator()
    {
        CarBehavior player = null;
        for (int i = 0; i < cars.Count; i++)
        {
            if (NetworkServer.active && cars[i].GetPlayer() == 1)
            {
                player = cars[i];
                break;
            } else if (!NetworkServer.active && cars[i].GetPlayer() == 2)
            {
                player = cars[i];
                break;
            }
        }
        if (player != null)
        {
            _thisIsYouIndicator.SetActive(true);
            _thisIsYouIndicator.transform.position = player.Helmet.transform.position + new Vector3(0, 25f, 0);
            _thisIsYouIndicator.GetComponent<MeshRenderer>().sortingLayerName = "ForeGround";
            _thisIsYouIndicator.GetComponent<TextMesh>().text = SingletonBase<LocalizationManager>.Instance.GetString("you") + "\n▼";
        }
    }

    IEnumerator WaitForClientsAndRestartRound()
    {
        yield return MyNetworkManager.WaitForPlayersToInitialize();
        // E.g. players offering {1,2} and {2,3} give {1,2,3}.
        availableLevels = MyNetworkManager.Players.SelectMany(x => x.availableLevels).Distinct().ToArray();
        RestartRound();
        Pause();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Only clients subscribe to server ticks; the host raises CountdownTick itself from
        // CountdownToUnpause.
        if (!NetworkServer.active)
        {
            Multiplayer.CountdownTickFromServer += CountdownTickFromServer;
        }
        Multiplayer.ServerToggledPause += ServerToggledPause;
    }


    protected override void OnDisable()
    {
        base.OnDisable();
        if (!NetworkServer.active)
        {
            Multiplayer.CountdownTickFromServer -= CountdownTickFromServer;
        }
        Multiplayer.ServerToggledPause -= ServerToggledPause;
    }

    void OnApplicationPause(bool paused)
    {
        // Only a client reports its own app suspension to the host, through a command on the local
        // player.
        if (paused && !NetworkServer.active)
        {
            _gman.multiplayerSettings.player.CallCmdOpponentToggledPause(true);
            Debug.Log("OnApplicationPause");
        }
    }

    protected override void Update()
    {
        // Skips the base frame update until round settings exist, which is before the first round
        // has been set up.
        if (_roundSettings == null)
        {
            return;
        }
        base.Update();
    }

    private IEnumerator TrackPacketRate()
    {
        int hostID = _gman.multiplayerSettings.hostID;
        int connectionID;
        if (NetworkServer.active)
        {
            // The host reads the rate of connection index 1 rather than index 0.
            connectionID = NetworkServer.connections[1].connectionId;
        }
        else
        {
            connectionID = NetworkClient.allClients[0].connection.connectionId;
        }

        float pollRate = 0.1f;
        float pauseAfterIfNoPackets = 0.5f;
        float timeSinceLastReceived = 0;
        bool gameWasAlreadyPaused = false;
        bool pausedDueToPacketLoss = false;

        while (true)
        {
            // An empty poll adds 0.1 s. A pause is triggered once the total exceeds 0.5 s, unless
            // the round is over. When packets arrive again, the game is unpaused only if this loop
            // paused it, so a pause made by the user is kept.
            if (NetworkClient.active)
            {
                byte error;
                int packetsReceived = NetworkTransport.GetPacketReceivedRate(hostID, connectionID, out error);
                if (packetsReceived == 0)
                {
                    timeSinceLastReceived += pollRate;
                }
                else
                {
                    if (pausedDueToPacketLoss && !gameWasAlreadyPaused)
                    {
                        Unpause();
                    }
                    pausedDueToPacketLoss = false;
                    timeSinceLastReceived = 0;
                }

                if (!pausedDueToPacketLoss && timeSinceLastReceived > pauseAfterIfNoPackets && !roundOver)
                {
                    gameWasAlreadyPaused = _paused;
                    pausedDueToPacketLoss = true;

                    if (!gameWasAlreadyPaused)
                    {
                        Pause();
                    }

                }
            }

            // Waits in unscaled time, so the polling keeps running while the game is paused.
            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(pollRate));
        }

    }

    protected override List<Utils.SuddenDeathType> HandleSuddenDeath()
    {
        IEnumerable<Utils.SuddenDeathType> suddenDeaths = null;
        // Only the host computes sudden death; clients get the Spikes and Water entries as int
        // codes by RPC.
        if (isHost)
        {
            suddenDeaths = base.HandleSuddenDeath();
        }
        if (suddenDeaths != null && suddenDeaths.Count() > 0)
        {
            int[] attackTypes = 
                suddenDeaths
                .Where(x => x == Utils.SuddenDeathType.Spikes || x == Utils.SuddenDeathType.Water)
                .Cast<int>()
                .ToArray();
            foreach (Multiplayer m in MyNetworkManager.ClientPlayers)
            {
                if (m != null)
                {
                    m.CallRpcActivateSuddenDeah(attackTypes);
                }
            }
        }
        // Always returns null, so BaseScene's caller gets no list on either side.
        return null;
    }

    protected override void RestartRound()
    {
        base.RestartRound();
        if (isHost)
        {
            StartCoroutine(SpawnCars());
        }

    }

    CarBehavior initializeCar(int carID, int helmetID, int playerNumber, Vector3 spawnPosition)
    {
        // Players is indexed from zero, so playerNumber 1 maps to Players[0].
        CarBehavior car = LoadCar(carID, helmetID, playerNumber, false, spawnPosition, MyNetworkManager.Players[playerNumber-1]);
        GameObject carGO = car.gameObject;
        NetworkIdentity identity = carGO.AddComponent<NetworkIdentity>();
        identity.localPlayerAuthority = true;
        AdvancedSyncTransform ast = carGO.AddComponent<AdvancedSyncTransform>();
        // The asset hash comes from the player number, such as "Car2" for player 2, giving each
        // car slot a fixed identity for network spawning.
        ClientScene.RegisterPrefab(carGO, NetworkHash128.Parse("Car" + playerNumber));
        ast.playerNumber = playerNumber;
        return car;
    }

    protected override int[] GetAvailableLevels()
    {
        return availableLevels;
    }

    /// <summary>
    /// Builds each car with a random car and helmet from the player's own pools and sends both IDs
    /// to clients. It waits until every client player reports readyForCars, then spawns the cars.
    /// Indexing cars[0] and cars[1] requires at least two players.
    /// </summary>
    IEnumerator SpawnCars()
    {
        // Wait to make sure the clients are ready
        bool clientsReadyForCars = false;

        List<Multiplayer> players = MyNetworkManager.Players;

        List<CarBehavior> cars = new List<CarBehavior>();
        List<int> helmets = new List<int>();
        for (int i = 0; i < players.Count; i++ )
        {
            Multiplayer p = players[i];
            int playerNumber = i + 1;
            int carID = GetRandomCarFromPool(p.availableCars);
            int helmetID = p.availableHelmets[UnityEngine.Random.Range(0, p.availableHelmets.Count())];

            Vector3 spawnPosition;
            if (playerNumber == 1)
            {
                spawnPosition = mapScript.SpawnPositionP1;
            } else
            {
                spawnPosition = mapScript.SpawnPositionP2;
            }

            CarBehavior car = initializeCar(carID, helmetID, playerNumber, spawnPosition);
            cars.Add(car);
            helmets.Add(helmetID);
        }

        //send all details to client
        MyNetworkManager.ClientPlayers.ForEach(x =>
        {
            x.CallRpcPrepareClientForRound(mapScript.id, false, cars[0].id, cars[1].id, helmets[0], helmets[1], isRetry);
        });
        // Cleared once sent, so only the first spawn after a Retry tells clients it is a retry.
        isRetry = false;
        while (!clientsReadyForCars)
        {
            yield return null;
            clientsReadyForCars = !MyNetworkManager.ClientPlayers.Where(x => x.readyForCars == false).Any();
        }

        // Flags are reset on all players so the next round's wait starts fresh.
        MyNetworkManager.Players.ForEach(x =>
        {
            x.readyForCars = false;
        });

        cars.ForEach(x =>
        {
            NetworkServer.Spawn(x.gameObject);
        });

        if (_showCountdown)
        {
            Pause();
            ShowPlayerIndicator();
            _gman.multiplayerSettings.player.CallRpcTogglePause(true);
            // Starting at 3.99, the floor gives ticks of 3, 2, 1 and 0. The game unpauses at 0,
            // and the 0 phase lasts about one more second before -1 is sent.
            StartCoroutine(CountdownToUnpause(3.99f));
        }
        else
        {
            _gman.multiplayerSettings.player.CallRpcTogglePause(false);
            Unpause();
        }
    }

    private IEnumerator CountdownToUnpause(float n)
    {

        int previousTimeLeft = -1;
        while (n > 0)
        {
            int timeLeft = (int)Mathf.Floor(n);
            // The RPC and the unpause at 0 happen once per whole-second change, while the local
            // event fires every frame.
            if (previousTimeLeft != timeLeft && NetworkServer.active)
            {
                _gman.multiplayerSettings.player.CallRpcServerCountdownTick(timeLeft);
                previousTimeLeft = timeLeft;
                if (timeLeft == 0)
                {
                    Unpause();
                    _thisIsYouIndicator.SetActive(false);
                    _gman.multiplayerSettings.player.CallRpcTogglePause(false);
                }
            }
            OnCountdownTick(timeLeft);
            yield return null;
            // Frames of one second or longer are not counted, so a single long gap cannot consume
            // the countdown.
            if (Time.unscaledDeltaTime < 1) // Probably means we were unpaused
            {
                n -= Time.unscaledDeltaTime;
            }
        }
        _gman.multiplayerSettings.player.CallRpcServerCountdownTick(-1);
        OnCountdownTick(-1);
        _showCountdown = false;

    }

    protected void OnCountdownTick(int secondsLeft)
    {
        if (CountdownTick != null)
        {
            CountdownTick(secondsLeft);
        }
    }

    void CountdownTickFromServer(int timeLeft)
    {
        OnCountdownTick(timeLeft);
    }

    void ServerToggledPause(bool toggle)
    {
        // Pause toggles from the server are ignored after the round ends, so the results state
        // stays unchanged.
        if (roundOver)
        {
            return;
        }
        if (toggle)
        {
            ShowPlayerIndicator();
            Pause();
        }
        else
        {
            _thisIsYouIndicator.SetActive(false);
            Unpause();
        }
    }

    protected override int LoadLevel(int levelId)
    {
        base.LoadLevel(levelId);
        // The host adds sync components to each NetworkTag child, records its starting Z rotation,
        // registers it under its tag's hash and spawns it. The client destroys its local copies,
        // so only the host's networked instances remain.
        Transform[] trans = mapScript.GetComponentsInChildren<Transform>();
        foreach (Transform t in trans)
        {
            NetworkTag spawnData = t.GetComponent<NetworkTag>();
            if (spawnData != null)
            {
                if (isHost)
                {
                    SyncTransform netTransform = t.gameObject.AddComponent<SyncTransform>();
                    netTransform.NetworkoriginalRotation = t.transform.rotation.eulerAngles.z;
                    t.gameObject.AddComponent<NetworkIdentity>();
                    string ID = spawnData.Tag;
                    ClientScene.RegisterPrefab(t.gameObject, NetworkHash128.Parse(ID));
                    NetworkServer.Spawn(t.gameObject);
                }
                else
                {
                    Destroy(t.gameObject);
                }
            }
        }

        return levelId;
    }

    public override void HelmetHit(int player, bool ai, GameObject helmet)
    {
        // Clients ignore local helmet hits; only the host scores them and then broadcasts the hit
        // position to all players.
        if (!isHost)
        {
            return;
        }
        base.HelmetHit(player, ai, helmet);
        MyNetworkManager.Players.ForEach(x =>
        {
            x.CallRpcHelmetHit(player, helmet.transform.position);
        });
    }

    /// <summary>
    /// Applies a hit received from the host through the base logic without broadcasting it again.
    /// </summary>
    public void ClientHelmetHit(int player, bool ai, GameObject helmet)
    {
        base.HelmetHit(player, ai, helmet);
    }

    protected override void CleanUpCars()
    {
        // Only the host removes cars from the network, but both sides clear their local list.
        if (isHost)
        {
            foreach (CarBehavior car in cars)
            {
                NetworkServer.Destroy(car.gameObject);
            }
        }
        cars.Clear();
    }

    protected override void HandleHits()
    {
        if (!_helmet1Hit && !_helmet2Hit)
            return;
        bool gameEnded = false;
        // Both helmets hit counts as a draw: player 0 is reported, no score changes and the match
        // cannot end.
        if (_helmet1Hit && _helmet2Hit)
        {
            OnPlayerScored(0, p2Score, gameEnded); // no one scored **this is only valid if the helmets are destroyed at the same instant
        }
        else if (_helmet1Hit) //player 2 scored
        {
            p2Score++;
            gameEnded = p2Score == winLimit;
            OnPlayerScored(2, p2Score, gameEnded);
        }
        else if (_helmet2Hit) //player b1 scored
        {
            p1Score++;
            gameEnded = p1Score == winLimit;
            OnPlayerScored(1, p1Score, gameEnded);
        }
        // The round ends after any hit, and sudden death is stopped before the next round.
        EndRound(gameEnded);
        mapScript.StopSuddenDeath();
    }

    protected override ArenaBackground LoadLevelBackground(Arena arena)
    {
        ArenaBackground bg = base.LoadLevelBackground(arena);
        // The client's background is mirrored, matching the flipped indicator set in Start.
        if (!NetworkServer.active)
        {
            bg = MultiplayerUtilities.FlipBackground(bg);
        }
        return bg;
    }
}
