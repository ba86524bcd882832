/*
 * Runs a networked football match on top of FootballScene, split between the server, which spawns
 * cars and footballs, and clients, which mirror the map and update their own score display. On the
 * server, Start waits for players to initialize, restarts the round and pauses. RestartRound then
 * runs SpawnCars, which builds one car per player, tells client players over RPC what to prepare,
 * waits until all report readyForCars, spawns the cars and unpauses. Cars leaving the bounds are
 * destroyed over the network and respawned by TryToSpawn. WaitForPlayers makes Retry wait until
 * every player is readyToPlay.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class MultiplayerFootballScene : FootballScene
{
    public bool WaitForPlayers { get; set; }

    protected override void Start()
    {
        // Calls Initialize rather than base.Start, so no round is restarted here; on the server
        // the restart waits for the players first.
        base.Initialize();

        if (NetworkServer.active)
        {
            StartCoroutine(WaitForClientsAndRestartRound());
        }
    }

    IEnumerator WaitForClientsAndRestartRound()
    {
        yield return MyNetworkManager.WaitForPlayersToInitialize();

        RestartRound();

        Pause();
    }

    public override void Retry()
    {
        // Stops any pending ball-explosion and ball-hiding routines from the last goal before the
        // retry.
        if (_explodeWithDelayRoutine != null)
        {
            StopCoroutine(_explodeWithDelayRoutine);
        }

        if (_hideBallWithDelayRoutine != null)
        {
            StopCoroutine(_hideBallWithDelayRoutine);
        }

        StartCoroutine(WaitForPlayersAndRetry());
    }

    IEnumerator WaitForPlayersAndRetry()
    {
        if (WaitForPlayers)
        {
            bool clientsReadyToPlay = false;

            while (!clientsReadyToPlay)
            {
                yield return null;

                // Polled once per frame. It is true once no entry in MyNetworkManager.Players has
                // readyToPlay false, which also holds for an empty list.
                clientsReadyToPlay = !MyNetworkManager.Players.Where(x => !x.readyToPlay).Any();
            }

            // Cleared so that the next Retry goes straight to base.Retry unless it is set again.
            WaitForPlayers = false;
        }

        base.Retry();
    }

    public void ClientLoadNewLevel()
    {
        RestartRound();
    }

    IEnumerator SpawnCars()
    {
        bool clientsReadyForCars = false;

        var players = MyNetworkManager.Players;
        var cars = new System.Collections.Generic.List<CarBehavior>();
        var helmets = new System.Collections.Generic.List<int>();

        for (int i = 0; i < players.Count; i++)
        {
            int playerNumber = i + 1;

            int carId = 0;
            // Random.Range with ints excludes the upper bound, so helmets run from 940 to 965; the
            // car id is fixed at 0.
            int helmetId = Random.Range(940, 966);
            Vector3 spawnPosition;
            // Player 1 uses the first spawn point; every other player uses the second.
            if (playerNumber == 1)
            {
                spawnPosition = mapScript.SpawnPositionP1;
            }
            else
            {
                spawnPosition = mapScript.SpawnPositionP2;
            }

            var car = initializeCar(carId, helmetId, playerNumber, spawnPosition);

            cars.Add(car);
            helmets.Add(helmetId);
        }

        // The RPC passes cars[0], cars[1], helmets[0] and helmets[1], so this needs at least two
        // players.
        MyNetworkManager.ClientPlayers.ForEach(x =>
        {
            //Initialize the clients
            x.CallRpcPrepareClientForRound(mapScript.id, false, cars[0].id, cars[1].id, helmets[0], helmets[1], false);
        });
        

        while (!clientsReadyForCars)
        {
            yield return null;

            clientsReadyForCars = !MyNetworkManager.ClientPlayers.Where(x => !x.readyForCars).Any();
        }

        // Resets readyForCars on all Players, not only client players, so the next round waits
        // afresh.
        MyNetworkManager.Players.ForEach(x => x.readyForCars = false);

        // Cars are spawned on the network only after every client player is ready.
        cars.ForEach(x => NetworkServer.Spawn(x.gameObject));

        Unpause();
    }

    CarBehavior initializeCar(int carID, int helmetID, int playerNumber, Vector3 spawnPosition)
    {
        var car = LoadCar(carID, helmetID, playerNumber, false, spawnPosition, MyNetworkManager.Players[playerNumber - 1]);
        var carObject = car.gameObject;

        // The car gets a NetworkIdentity with localPlayerAuthority and an AdvancedSyncTransform
        // carrying its player number. It is then registered as a spawnable prefab under an id
        // built from "Car" and the player number.
        NetworkIdentity identity = carObject.AddComponent<NetworkIdentity>();
        identity.localPlayerAuthority = true;

        AdvancedSyncTransform trans = carObject.AddComponent<AdvancedSyncTransform>();

        ClientScene.RegisterPrefab(carObject, NetworkHash128.Parse("Car" + playerNumber));
        trans.playerNumber = playerNumber;

        return car;
    }

    public override void CarOutOfBounds(Transform car)
    {
        if (NetworkServer.active)
        {
            // StartCoroutine runs TryToSpawn up to its first yield at once, so the player number
            // is read before RemoveCar destroys the car. If the spawn point is already clear, the
            // new car is spawned before the old one is destroyed.
            StartCoroutine(TryToSpawn(car));
            RemoveCar(car.gameObject);
        }
    }

    protected override void RemoveCar(GameObject car, float delay = 0)
    {
        // The delay is ignored: the car is taken out of cars, OnCarRemoved is called, and the car
        // is destroyed at once through NetworkServer.Destroy.
        CarBehavior carScript = car.GetComponent<CarBehavior>();
        cars.Remove(carScript);
        OnCarRemoved(carScript);
        NetworkServer.Destroy(car);
    }

    protected override int LoadLevel(int levelId)
    {
        base.LoadLevel(levelId);

        //Make footballs update pos on network server
        var footballs = mapScript.GetComponentsInChildren<Transform>();

        // Every transform under the map is visited, not only footballs.
        foreach (Transform football in footballs)
        {
            var networkTag = football.GetComponent<NetworkTag>();
            if (networkTag != null && networkTag.Tag == "Football")
            {
                // On the server, a football tagged this way gets sync and identity components, its
                // starting z rotation is recorded, and it is registered and spawned so clients
                // receive it. Clients destroy their local copy instead.
                if (NetworkServer.active)
                {
                    var trans = football.gameObject.AddComponent<AdvancedSyncTransform>();
                    trans.NetworkoriginalRotation = football.transform.rotation.eulerAngles.z;

                    football.gameObject.AddComponent<NetworkIdentity>();
                    string tag = networkTag.Tag;
                    ClientScene.RegisterPrefab(football.gameObject, NetworkHash128.Parse(tag));
                    NetworkServer.Spawn(football.gameObject);
                }
                else
                {
                    Destroy(football.gameObject);
                }
            }

            // On clients, a sprite whose name contains "blue" is swapped for the same name with
            // "red", or the reverse, and flipped horizontally. "blue" is checked first. Sprites
            // with no such counterpart keep their sprite and flip state.
            if (!NetworkServer.active)
            {
                var renderer = football.GetComponent<SpriteRenderer>();

                if (renderer != null)
                {
                    string oppositeSpriteToPickUp = string.Empty;
                    Sprite newSprite = null;
                    if (renderer.sprite.name.Contains("blue"))
                    {
                        oppositeSpriteToPickUp = renderer.sprite.name.Replace("blue", "red");
                        newSprite = AssetManager.Instance.GetSprite(oppositeSpriteToPickUp, false);
                    }
                    else if (renderer.sprite.name.Contains("red"))
                    {
                        oppositeSpriteToPickUp = renderer.sprite.name.Replace("red", "blue");
                        newSprite = AssetManager.Instance.GetSprite(oppositeSpriteToPickUp, false);
                    }

                    if (newSprite != null) //could be team flag
                    {
                        renderer.sprite = newSprite;
                        renderer.flipX = !renderer.flipX;
                    }
                }
            }
        }

        // Returns the given levelId, not the value base.LoadLevel returned.
        return levelId;
    }

    protected override void RestartRound()
    {
        base.RestartRoundWithoutSpawning();
        HandleFootballSoundReset();

        if (NetworkServer.active)
        {
            StartCoroutine(SpawnCars());
        }
    }

    protected override void HandleHits()
    {
        // Only one goal is handled per call; if both flags are set, player 2's goal waits for the
        // next call. A goal ends the match once that player's score reaches matchLength, and
        // EndGame runs before OnPlayerScored reports it.
        if (_p1Goal)
        {
            bool matchEnded = false;
            if (GameManager.Instance.footballScore1 >= GameManager.Instance.matchLength)
            {
                matchEnded = true;
                EndGame();
            }

            OnPlayerScored(1, GameManager.Instance.footballScore1, matchEnded);
            _p1Goal = false;
        }
        else if (_p2Goal)
        {
            bool matchEnded = false;
            if (GameManager.Instance.footballScore2 >= GameManager.Instance.matchLength)
            {
                matchEnded = true;
                EndGame();
            }

            OnPlayerScored(2, GameManager.Instance.footballScore2, matchEnded);
            _p2Goal = false;
        }
    }

    IEnumerator TryToSpawn(Transform car)
    {
        int checkLayer = 1 << LayerMask.NameToLayer("Cars") |
            1 << LayerMask.NameToLayer("Helmets") |
            1 << LayerMask.NameToLayer("FloatingVehicle") |
            1 << LayerMask.NameToLayer("Football");

        // The respawned car uses the car and helmet from match settings, not the random helmet
        // chosen in SpawnCars.
        int car1 = _gman.matchSettings.p1Car;
        int car2 = _gman.matchSettings.p2Car;
        int helmet1 = _gman.matchSettings.p1Helmet;
        int helmet2 = _gman.matchSettings.p2Helmet;

        int player = car.GetComponent<CarBehavior>().GetPlayer();

        Vector3 spawnPoint;
        if (player == 1)
        {
            spawnPoint = mapScript.SpawnPositionP1;
        }
        else
        {
            spawnPoint = mapScript.SpawnPositionP2;
        }

        while (true)
        {
            // Retries every 0.3 seconds through WaitForUnscaledSeconds until a 30-unit circle
            // around the spawn point is free of cars, helmets, floating vehicles and footballs,
            // with no limit on attempts.
            if (Physics2D.OverlapCircleAll(spawnPoint, 30f, checkLayer).Length == 0)
            {
                CarBehavior newCar;
                if (player == 1)
                {
                    newCar = initializeCar(car1, helmet1, 1, spawnPoint);
                }
                else
                {
                    newCar = initializeCar(car2, helmet2, 2, spawnPoint);
                }

                NetworkServer.Spawn(newCar.gameObject);

                yield break;
            }

            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(0.3f));
        }
    }

    protected override ArenaBackground LoadLevelBackground(Arena arena)
    {
        ArenaBackground script =  base.LoadLevelBackground(arena);

        // Clients get a flipped background to match the sprites swapped in LoadLevel.
        if (!NetworkServer.active)
        {
            script = MultiplayerUtilities.FlipBackground(script);
        }

        return script;
    }


    public override void GoalScored(int player)
    {
        //only clients can simulate client-sided score
        if (!NetworkServer.active && NetworkClient.active)
        {
            // A pure client, one that is not also the server, updates the score, goal flag,
            // counter, ball explosion and goal sound locally.
            if (player == 1)
                GameManager.Instance.footballScore1++;
            else if (player == 2)
                GameManager.Instance.footballScore2++;

            if (player == 1)
                _p1Goal = true;
            else if (player == 2)
                _p2Goal = true;

            _scoreCounter.ScoreForPlayer(player);

            _explodeWithDelayRoutine = StartCoroutine(ExplodeBallWithDelay(0.3f));

            PlayGoalSoundEffects();
        }
        else  //will be send to all listening clients from the server
        {
            // The server's own player object sends the RPC, and then the base class handles the
            // goal.
            GameManager.Instance.multiplayerSettings.player.CallRpcFootballGoalScored(player);
            base.GoalScored(player);
        }
    }

    /// <summary>
    /// Left empty, so calls to this override do nothing in this scene.
    /// </summary>
    protected override void ShowInterstitial()
    {
    }
}
