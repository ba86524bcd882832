/*
 * Extends the lobby network manager to track the game players it spawns on the server in static
 * lists, which survive scene loads. Those lists, and the game manager's multiplayer settings, are
 * rebuilt whenever hosting or client mode stops. On a disconnect it records details in the static
 * disconnectionInfo, sets the menus to open on return, stops matchmaking, and only then stops the
 * client or host. A separate flag marks network problems for a set display time, and each new
 * report while it is raised restarts that time.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;

public class MyNetworkManager : NetworkLobbyManager
{
    /// <summary>
    /// Static and shared, so whatever sets its fields before a disconnect, such as
    /// disconnectedMyself, shapes how DisconnectionHappened handles it.
    /// </summary>
    public static DisconnectionInfo disconnectionInfo;
    
    [SerializeField]
    private float networkProblemFlagDisplayTime = 3f;

    public static List<Multiplayer> Players
    { 
        get { return MyNetworkManager.players; } 
    }
    /// <summary>
    /// Holds only players whose connection id is above zero, so the host's own player is left out.
    /// </summary>
    public static List<Multiplayer> ClientPlayers
    {
        get { return MyNetworkManager.clientPlayers; }
    }
    /// <summary>
    /// Set from outside. Init does not reset it, so it keeps its value until assigned again.
    /// </summary>
    public static Multiplayer HostPlayer 
    { 
        get { return MyNetworkManager.hostPlayer; }
        set { MyNetworkManager.hostPlayer = value; }
    }

    #region OVERRIDE_METHODS

    public override void OnLobbyStartHost()
    {
        base.OnLobbyStartHost();
        // Runs after the base call and marks this side as host in the shared settings. Init clears
        // this when hosting stops.
        SingletonBase<GameManager>.Instance.multiplayerSettings.isHost = true;
    }

    public override void OnLobbyStartClient(NetworkClient client)
    {
        base.OnLobbyStartClient(client);
        SingletonBase<GameManager>.Instance.matchSettings.gameMode = Utils.GameMode.Multiplayer;
    }

    public override void OnLobbyClientSceneChanged(NetworkConnection conn)
    {
        base.OnLobbyClientSceneChanged(conn);
        GameManager gameManager = SingletonBase<GameManager>.Instance;

        // Compares against the scene names "Game" and "Menu" exactly.
        if (NetworkManager.networkSceneName.Equals("Game"))
        {
            gameManager.activeScene = Utils.Scenes.Main;
        }
        else if (NetworkManager.networkSceneName.Equals("Menu") && NetworkServer.active)
        {
            if (disconnectionInfo.disconnectedMyself || disconnectionInfo.error == MultiplayerErrors.OpponentLeftMidGame)
            {
                string screenToOpenWhenReturning = "WIFI"; // GameManager.MultiplayerMode.Normal
                if (SingletonBase<GameManager>.Instance.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football)
                {
                    screenToOpenWhenReturning = "WIFI_SOCCER";
                }
            }
        }
    }

    public static bool AllPlayersLoaded()
    {
        // Needs at least two players, all initialized. For example, with two players and one
        // initialized, 1 < 2 gives false. An empty list also gives false.
        if (MyNetworkManager.players.Count < 2 || MyNetworkManager.players.Where(x => x.isInitialized).Count() < MyNetworkManager.players.Count)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Coroutine that checks once per frame. It never finishes if fewer than two players ever join.
    /// </summary>
    public static IEnumerator WaitForPlayersToInitialize()
    {
        while (!AllPlayersLoaded())
        {
            yield return null;
        }
    }

    public override GameObject OnLobbyServerCreateGamePlayer(NetworkConnection conn, short playerControllerId)
    {
        // Spawns at the origin. Every game player joins Players, and only connection ids above
        // zero also join ClientPlayers.
        GameObject newObject = (GameObject)GameObject.Instantiate(gamePlayerPrefab, Vector3.zero, Quaternion.identity);

        Multiplayer player = newObject.GetComponent<Multiplayer>();
       
        MyNetworkManager.players.Add(player);
        if (conn.connectionId > 0)
        {
            MyNetworkManager.clientPlayers.Add(player);
        }

        return newObject;
    }
    
    public override GameObject OnLobbyServerCreateLobbyPlayer(NetworkConnection conn, short playerControllerId)
    {
        GameObject lobbyPlayer = (GameObject)GameObject.Instantiate(lobbyPlayerPrefab.gameObject);
        
        return lobbyPlayer;
    }

    /// <summary>
    /// This is called on the client when it connects to the server.
    /// </summary>
    /// <param name="conn">The connection that has started.</param>
    public override void OnLobbyClientConnect(NetworkConnection conn)
    {
        base.OnLobbyClientConnect(conn);
    }
    
    /// <summary>
    /// Silently stops matchmaking.
    /// </summary>
    private void StopSearching()
    {
        SingletonBase<GameManager>.Instance.GetComponent<NetworkConnector>().StopMatchmaking(true);
    }

    /// <summary>
    /// This is called on the client when disconnected from a server.
    /// </summary>
    /// <param name="conn">Connection that is disconnected.</param>
    public override void OnLobbyClientDisconnect(NetworkConnection conn)
    {
        // Records the disconnection details before stopping, because stopping tears down the
        // session.
        DisconnectionHappened();
        NetworkManager.singleton.StopClient();
    }

    /// <summary>
    /// This is called on the server when a client is disconnected.
    /// </summary>
    /// <param name="conn">Connection that is disconnected.</param>
    public override void OnLobbyServerDisconnect(NetworkConnection conn)
    {
        DisconnectionHappened();
        NetworkManager.singleton.StopHost();
    }
    /// <summary>
    /// Overriden to reset player and client player lists.
    /// Reset the static references.
    /// </summary>
    public override void OnLobbyStopHost()
    {
        Init();
    }
    /// <summary>
    /// Overriden to reset player and client player lists.
    /// </summary>
    public override void OnLobbyStopClient()
    {
        Init();
    }
    /// <summary>
    /// Replaces the lists with new ones rather than clearing them, so references taken earlier keep
    /// the old players. Resetting the settings also sets isHost back to its default.
    /// </summary>
    private void Init()
    {
        MyNetworkManager.players = new List<Multiplayer>();
        MyNetworkManager.clientPlayers = new List<Multiplayer>();
        SingletonBase<GameManager>.Instance.multiplayerSettings = new GameManager.MultiplayerSettings();
    }

    /// <summary>
    /// Handles a disconnection situation.
    /// </summary>
    private void DisconnectionHappened()
    {
        // When the other side dropped the link, the menu order is rebuilt so the return goes to
        // the main menu and then the two-player mode selection.
        if (!disconnectionInfo.disconnectedMyself)
        {   
            GameManager gameManager = SingletonBase<GameManager>.Instance;
            gameManager.initialMenuOrder.Clear();
            gameManager.initialMenuOrder.Add(Utils.Menus.Main);
            gameManager.initialMenuOrder.Add(Utils.Menus.ModeSelection2P);
        }
       
        StopSearching();

        // Any error other than the two opponent-left cases becomes NetworkProblem.
        if (disconnectionInfo.error != MultiplayerErrors.OpponentLeft && disconnectionInfo.error != MultiplayerErrors.OpponentLeftMidGame)
        {
            disconnectionInfo.error = MultiplayerErrors.NetworkProblem;
        }

        // Records whether this side was still hosting at the moment of the disconnection.
        disconnectionInfo.wasHost = NetworkServer.active;
    }

    #endregion
    #region PUBLIC_FIELDS

    public bool NetworkProblemsDetected
    {
        get { return this.networkProblemsDetected; }
        // Setting false does nothing, because only the timer lowers the flag. Setting true while
        // it is already raised restarts the full display time. For example, with 3 s, a report at
        // 0 s and another at 2 s keep it raised until about 5 s.
        set{
            if(value)
            {
                if(networkProblemsDetected)
                {
                    networkProblemTimer = this.networkProblemFlagDisplayTime;
                }
                else
                {
                    StartCoroutine(RaiseNetworkProblemFlag());
                }
            }
        }
    }

    #endregion
    #region PRIVATE_METHODS

    private IEnumerator RaiseNetworkProblemFlag()
    {
        networkProblemTimer = this.networkProblemFlagDisplayTime;
        networkProblemsDetected = true;
        while (networkProblemTimer > 0)
        {
            yield return null;
            // Counts down after each yielded frame, so the flag drops on the first frame the timer
            // reaches zero or below.
            networkProblemTimer -= Time.deltaTime;
        }
        networkProblemsDetected = false;
    }

    #endregion
    #region PRIVATE_FIELDS

    private bool networkProblemsDetected;
    private static List<Multiplayer> players = new List<Multiplayer>();
    private static List<Multiplayer> clientPlayers = new List<Multiplayer>();
    private float networkProblemTimer;
    private static Multiplayer hostPlayer;
    #endregion
}
