// Stand-in of the engine's NetworkManager, NetworkLobbyManager, NetworkLobbyPlayer and
// NetworkManagerHUD: not the engine. StartHost runs the server and its own local client in this
// process and calls the lobby's callbacks in the order a host with one player meets them;
// StartClient reaches no one (nothing leaves this machine) and ends in the client's disconnect
// callback at the end of the frame; a test's ConnectClientForTest joins another device's client to
// the host. Scenes are not loaded here: a scene change records
// networkSceneName and calls the callbacks. At quit the networking ends without callbacks.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public static string networkSceneName = "";

        public string networkAddress = "localhost";

        internal NetworkClient client;

        // Keeps the first manager across scene loads; a later duplicate is destroyed.
        void Awake()
        {
            if (singleton == this) return;
            if (singleton != null)
            {
                Debug.Log("Multiple NetworkManagers detected in the scene. Only one NetworkManager can exist at a time. The duplicate NetworkManager will not be used.");
                Destroy(gameObject);
                return;
            }
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        // The process's networking ends with it: server, client and transport are gone (no callbacks).
        void OnApplicationQuit()
        {
            if (singleton != this) return;
            NetworkServer.Shutdown();
            if (client != null) client.Shutdown();
            client = null;
            networkSceneName = "";
            NetworkTransport.Shutdown();
        }

        public NetworkClient StartHost()
        {
            if (NetworkServer.active || client != null)
            {
                Debug.LogError("NetworkManager: a host or client is already running.");
                return null;
            }
            HostStarting();
            NetworkConnection toClient = NetworkServer.Listen();
            client = new NetworkClient(new NetworkConnection(0));
            ClientStarting(client);
            ClientConnected(client.connection);
            ServerAddPlayer(toClient);
            return client;
        }

        public NetworkClient StartClient()
        {
            if (NetworkServer.active || client != null)
            {
                Debug.LogError("NetworkManager: a host or client is already running.");
                return null;
            }
            // The first connection on the client's own transport host has id 1.
            NetworkClient started = new NetworkClient(new NetworkConnection(1));
            client = started;
            ClientStarting(client);
            Action failed = null;
            failed = () =>
            {
                EngineLoop.FrameEnded -= failed;
                if (client != started) return;
                Debug.Log("NetworkManager: no server answered at " + networkAddress + "; the client is disconnected.");
                ClientDisconnected(started.connection);
                StopClient();
            };
            EngineLoop.FrameEnded += failed;
            return client;
        }

        /// <summary>
        /// Test hook: a client on another device joins this host (a test plays both sides in one
        /// process). The server accepts its connection and adds its player, as the client's request
        /// does; returns the connection, or null when no server runs.
        /// </summary>
        public NetworkConnection ConnectClientForTest()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("NetworkManager: no server runs; a client cannot join.");
                return null;
            }
            NetworkConnection conn = NetworkServer.Accept();
            ServerAddPlayer(conn);
            return conn;
        }

        public void StopHost()
        {
            if (!NetworkServer.active && client == null) return;
            HostStopping();
            NetworkServer.Shutdown();
            StopClient();
            networkSceneName = "";
        }

        public void StopClient()
        {
            if (client == null) return;
            ClientStopping();
            client.Shutdown();
            client = null;
            if (!NetworkServer.active) networkSceneName = "";
        }

        /// <summary>Records the new scene (no scene is loaded here) and tells the local client.</summary>
        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrEmpty(newSceneName))
            {
                Debug.LogError("ServerChangeScene empty scene name");
                return;
            }
            networkSceneName = newSceneName;
            if (client != null) ClientSceneChanged(client.connection);
        }

        // The steps a manager meets; the lobby manager answers them with its callbacks.
        internal virtual void HostStarting() { }
        internal virtual void ClientStarting(NetworkClient client) { }
        internal virtual void ClientConnected(NetworkConnection conn) { }
        internal virtual void ServerAddPlayer(NetworkConnection conn) { }
        internal virtual void ClientSceneChanged(NetworkConnection conn) { }
        internal virtual void ClientDisconnected(NetworkConnection conn) { }
        internal virtual void HostStopping() { }
        internal virtual void ClientStopping() { }
    }

    public class NetworkLobbyManager : NetworkManager
    {
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public GameObject gamePlayerPrefab;
        public string lobbyScene = "";
        public string playScene = "";
        public int minPlayers = 1;
        public bool showLobbyGUI = true;

        readonly List<NetworkLobbyPlayer> lobbySlots = new List<NetworkLobbyPlayer>();

        public virtual void OnLobbyStartHost() { }
        public virtual void OnLobbyStartClient(NetworkClient lobbyClient) { }
        public virtual void OnLobbyClientConnect(NetworkConnection conn) { }
        public virtual GameObject OnLobbyServerCreateLobbyPlayer(NetworkConnection conn, short playerControllerId) { return null; }
        public virtual GameObject OnLobbyServerCreateGamePlayer(NetworkConnection conn, short playerControllerId) { return null; }
        public virtual void OnLobbyClientSceneChanged(NetworkConnection conn) { }
        public virtual void OnLobbyClientDisconnect(NetworkConnection conn) { }
        // Called on the server when a remote client disconnects; no remote client reaches this process.
        public virtual void OnLobbyServerDisconnect(NetworkConnection conn) { }
        public virtual void OnLobbyStopHost() { }
        public virtual void OnLobbyStopClient() { }

        internal override void HostStarting()
        {
            if (!string.IsNullOrEmpty(lobbyScene)) networkSceneName = lobbyScene;
            OnLobbyStartHost();
        }

        internal override void ClientStarting(NetworkClient client) { OnLobbyStartClient(client); }

        internal override void ClientConnected(NetworkConnection conn) { OnLobbyClientConnect(conn); }

        internal override void ServerAddPlayer(NetworkConnection conn)
        {
            GameObject player = OnLobbyServerCreateLobbyPlayer(conn, 0);
            if (player == null && lobbyPlayerPrefab != null)
                player = (GameObject)Instantiate(lobbyPlayerPrefab.gameObject, Vector3.zero, Quaternion.identity);
            if (player == null)
            {
                Debug.LogError("NetworkLobbyManager no LobbyPlayer prefab is registered. Please add a LobbyPlayer prefab.");
                return;
            }
            NetworkLobbyPlayer slot = player.GetComponent<NetworkLobbyPlayer>();
            if (slot != null) lobbySlots.Add(slot);
            NetworkServer.SetPlayer(conn, player);
        }

        // When every lobby player is ready (and at least minPlayers), the server moves to the play scene.
        internal void CheckReadyToBegin()
        {
            if (!NetworkServer.active || networkSceneName == playScene) return;
            lobbySlots.RemoveAll(s => s == null);
            int ready = lobbySlots.FindAll(s => s.readyToBegin).Count;
            if (ready < minPlayers || ready < lobbySlots.Count) return;
            foreach (NetworkLobbyPlayer s in lobbySlots) s.readyToBegin = false;
            ServerChangeScene(playScene);
        }

        /// <summary>Into the play scene each lobby player's connection gets its game player; then the client is told.</summary>
        public override void ServerChangeScene(string newSceneName)
        {
            if (!string.IsNullOrEmpty(newSceneName) && newSceneName == playScene)
            {
                foreach (NetworkLobbyPlayer s in lobbySlots.FindAll(s => s != null))
                {
                    NetworkConnection conn = s.GetComponent<NetworkIdentity>().connectionToClient;
                    if (conn == null) continue;
                    GameObject gamePlayer = OnLobbyServerCreateGamePlayer(conn, 0);
                    if (gamePlayer == null && gamePlayerPrefab != null)
                        gamePlayer = (GameObject)Instantiate(gamePlayerPrefab, Vector3.zero, Quaternion.identity);
                    if (gamePlayer == null) Debug.LogError("NetworkLobbyManager no game player prefab is registered.");
                    else NetworkServer.SetPlayer(conn, gamePlayer);
                }
            }
            base.ServerChangeScene(newSceneName);
        }

        internal override void ClientSceneChanged(NetworkConnection conn) { OnLobbyClientSceneChanged(conn); }

        internal override void ClientDisconnected(NetworkConnection conn) { OnLobbyClientDisconnect(conn); }

        internal override void HostStopping()
        {
            OnLobbyStopHost();
            lobbySlots.Clear();
        }

        internal override void ClientStopping() { OnLobbyStopClient(); }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public bool readyToBegin;

        /// <summary>Tells the lobby (on the host in this process) that this player is ready.</summary>
        public void SendReadyToBeginMessage()
        {
            NetworkLobbyManager lobby = NetworkManager.singleton as NetworkLobbyManager;
            if (lobby == null || !isClient)
            {
                Debug.LogError("NetworkLobbyPlayer: not connected to a lobby; the ready message is not sent.");
                return;
            }
            readyToBegin = true;
            lobby.CheckReadyToBegin();
        }
    }

    public class NetworkManagerHUD : MonoBehaviour
    {
        public bool showGUI = true;
    }
}
