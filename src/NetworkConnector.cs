/*
 * Finds one other device on the local network through NetworkTransport broadcast discovery, then
 * hands the pair to NetworkManager as host and client. FindGame initialises the transport and
 * picks a random id. It opens a broadcasting host and a listening host that share the
 * multiplayer-mode key, then starts PollNetwork. PollNetwork reads one transport event per frame:
 * of two peers with equal versions, the larger id connects first, the peer receiving that
 * connection connects back and becomes client, and the first peer becomes host when the reply
 * arrives. It then removes the discovery hosts, restarts the transport and calls StartGame;
 * StopMatchmaking tears the hosts down and can cancel the search.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;
using UnityEngine.UI;

public class NetworkConnector : MonoBehaviour
{
    #region NetworkMessage

    /// <summary>
    /// Payload of each discovery broadcast; JsonUtility writes its two public fields, and
    /// PollNetwork parses peers' broadcasts back into this shape to compare senderID and version.
    /// </summary>
    [Serializable]
    private class NetworkMessage
    {
        public uint senderID;  //Unique to this device
        public string version;

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }
    }

    #endregion
    #region Matchmaking
    /// <summary>
    /// Role state for one search; PollNetwork creates a fresh instance on every start, so a new
    /// FindGame never inherits a half-finished handshake.
    /// </summary>
    private class Matchmaking
    {
        public enum Status
        {
            Matchmaking,
            JoinRequestSent,
            HostRequestSent,
            ConnectedAsHost,
            ConnectedAsClient
        }
        /// <summary>
        /// HostRequestSent means this side connected first and is waiting for the answer; either
        /// connected state ends the search loop.
        /// </summary>
        public Status status;
        /// <summary>
        /// Address of the peer in the handshake; incoming connections are matched against it, and a
        /// client later uses it as NetworkManager's address.
        /// </summary>
        public string connectionAddress;
        /// <summary>
        /// Absolute deadline in Time.time seconds; 0 means no deadline is armed yet.
        /// </summary>
        public float connectionTimer;
        public float giveUpTime = 5.0f;
        public Matchmaking()
        {
            status = Status.Matchmaking;
            connectionAddress = String.Empty;
        }
    }
    #endregion
    /// <summary>
    /// Set true after each NetworkTransport.Init and false after each Shutdown in this class.
    /// </summary>
    public bool networkTransportStarted;
    /// <summary>
    /// -1 means no host; StopMatchmaking only removes ids other than -1 and then resets both to -1.
    /// </summary>
    private int serverHostId = -1;
    private int clientHostId = -1;
    /// <summary>
    /// Receive buffer length in bytes; at two bytes per char it holds up to 512 characters of JSON.
    /// </summary>
    private const int networkMsgSize = 1024;
    private byte[] msgOutBuffer;
    private byte[] msgInBuffer;
    /// <summary>
    /// The listening host binds this port, and every Connect call targets it on the peer.
    /// </summary>
    [SerializeField] public int broadcastPort = 47777;
    /// <summary>
    /// Overwritten in FindGame with the multiplayer mode, so broadcasts only reach listeners
    /// searching in the same mode with the same version and subversion.
    /// </summary>
    [SerializeField] public int broadcastKey;
    [SerializeField] public int broadcastVersion = 1;
    [SerializeField] public int broadcastSubVersion = 1;
    private NetworkMessage broadcastData;
    IEnumerator pollCoroutine;
    public static bool gameFound = false;
    /// <summary>
    /// Random id sent in each broadcast; comparing it with a peer's id decides which side connects
    /// first.
    /// </summary>
    public static uint myNumber = 0;
    GameObject searchScreen;

    private void Awake()
    {
        // Keeps this object across scene loads, so the search coroutine and the transport hosts
        // survive a scene change.
        DontDestroyOnLoad(gameObject);
    }

    #region Search Flow
    /// <summary>
    /// Order matters here: pollCoroutine is stored first so StopMatchmaking(true) can stop it, and
    /// the key and broadcastData are set before StartAsServer uses them. msgInBuffer also exists
    /// before the coroutine reads into it.
    /// </summary>
    public void FindGame(GameObject searchScreen)
    {
        this.searchScreen = searchScreen;
        pollCoroutine = PollNetwork();

        // A transport that is already running is reused rather than initialised twice.
        if (!NetworkTransport.IsStarted)
        {
            NetworkTransport.Init();
            networkTransportStarted = true;
            Debug.Log("inited");
        }

        broadcastKey = (int)GameManager.Instance.multiplayerSettings.multiplayerMode;
        // Equal ids on two peers mean neither side connects, because the comparison below is
        // strict.
        myNumber = (uint)UnityEngine.Random.Range(0.0f, (float)UInt32.MaxValue);
        broadcastData = new NetworkMessage()
        {
            senderID = myNumber,
            version = CurrentBundleVersion.version
        };

        StartAsServer(); //Let other clients know you are searching
        msgInBuffer = new byte[networkMsgSize];
        StartAsClient(); //Listen for broadcasts

        StartCoroutine(pollCoroutine);
    }

    /// <summary>
    /// Serialises broadcastData, adds a one-connection host on port 0 and broadcasts the payload to
    /// broadcastPort every second. Returns false only when AddHost fails; serverHostId is also the
    /// local end of every later Connect call.
    /// </summary>
    public bool StartAsServer()
    {
        msgOutBuffer = GetBytes(broadcastData.ToJson());

        var cc = new ConnectionConfig();
        cc.AddChannel(QosType.Reliable);
        var topology = new HostTopology(cc, 1); //Number of players is 1. The other client will be added when he responses to broadcast

        serverHostId = NetworkTransport.AddHost(topology, 0);
        if (serverHostId == -1)
        {
            Debug.LogError("NetworkDiscovery StartAsServer - addHost failed");
            return false;
        }

        byte err;

        if (!NetworkTransport.StartBroadcastDiscovery(
            serverHostId,
            broadcastPort,
            broadcastKey,
            broadcastVersion,
            broadcastSubVersion,
            msgOutBuffer,
            msgOutBuffer.Length,
            1000, //Broadcast interval in ms
            out err))
        {
            Debug.LogError("NetworkDiscovery StartBroadcast failed err: " + err);
        }

        Debug.Log("StartAsServer Discovery broadcasting");

        return true;
    }
    /// <summary>
    /// Copies the raw UTF-16 code units, two bytes per char, so "ab" becomes 4 bytes; GetString
    /// reverses it.
    /// </summary>
    private static byte[] GetBytes(string str)
    {
        byte[] bytes = new byte[str.Length * sizeof(char)];
        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    /// <summary>
    /// Binds a host on broadcastPort so both broadcasts and peers' Connect calls land here.
    /// SetBroadcastCredentials lets only broadcasts with the same key, version and subversion
    /// surface as BroadcastEvent.
    /// </summary>
    public bool StartAsClient()
    {
        var cc = new ConnectionConfig();
        cc.AddChannel(QosType.Reliable);
        var topology = new HostTopology(cc, 1); //Num of players is 1. If that won't work, other clients will need to join

        clientHostId = NetworkTransport.AddHost(topology, broadcastPort);
        if (clientHostId == -1)
        {
            Debug.LogError("NetworkDiscovery StartAsClient - addHost failed");
            return false;
        }

        byte err;
        NetworkTransport.SetBroadcastCredentials(
            clientHostId,
            broadcastKey,
            broadcastVersion,
            broadcastSubVersion,
            out err
        );

        Debug.Log("StartAsClient Discovery listening");

        return true;
    }
    /// <summary>
    /// Receives data, analyzes it and sends a response. Answers the other player so he gets the host role
    /// </summary>
    /// <returns></returns>
    IEnumerator PollNetwork()
    {
        // Fresh state per run; gameFound is cleared, and the loop is actually left by break once a
        // connected state is reached.
        var matchmaking = new Matchmaking();
        gameFound = false;
        //Loop until success, then exit
        while (!gameFound)
        {
            // Yields before each Receive, so at most one transport event is handled per frame and
            // the rest wait in the queue.
            yield return null;
            //Receive from network - broadcast answers are also here
            int recHostId;
            int connectionId;
            int channelId;
            int receivedSize;
            byte error;
            NetworkEventType networkEvent = NetworkTransport.Receive(
                out recHostId,
                out connectionId,
                out channelId,
                msgInBuffer,
                networkMsgSize,
                out receivedSize,
                out error);

            if (networkEvent == NetworkEventType.BroadcastEvent)
            {
                // Broadcasts are only read while idle; during a pending handshake they are
                // skipped.
                if (matchmaking.status == Matchmaking.Status.Matchmaking)
                {
                    NetworkTransport.GetBroadcastConnectionMessage(clientHostId, msgInBuffer, networkMsgSize, out receivedSize, out error);

                    String senderAddress;
                    int senderPort;
                    NetworkTransport.GetBroadcastConnectionInfo(clientHostId, out senderAddress, out senderPort, out error);

                    // receivedSize bytes become receivedSize / 2 chars.
                    string msg = GetString(msgInBuffer, receivedSize);
                    NetworkMessage msgObj;

                    try
                    {
                        msgObj = JsonUtility.FromJson<NetworkMessage>(msg);
                        if (msgObj.senderID == myNumber)
                        {
                            Debug.Log("listener got broadcast: it was my own. Data: " + msg);
                        }
                        else
                        {
                            Debug.Log("listener got broadcast: it was someone elses. Data: " + msg);

                            // A negative result from GameManager.CompareVersion aborts the whole
                            // search, zero allows the handshake, and a positive result just
                            // ignores this broadcast.
                            int myVersion = GameManager.Instance.CompareVersion(CurrentBundleVersion.version, msgObj.version);

                            //We have different versions
                            if (myVersion < 0)
                            {
                                if (searchScreen != null)
                                {
                                    searchScreen.GetComponent<MultiplayerInfoScreen>().ShowVersionMismatchScreen();
                                }
                                StopMatchmaking(false);
                                NetworkTransport.Shutdown();
                                networkTransportStarted = false;
                                yield break;
                            }

                            //If the ID is bigger, we send a private response that we noticed
                            //the ID is lower, we do nothing, just wait for a response from the other player
                            if (myVersion == 0 && myNumber > msgObj.senderID)
                            {
                                connectionId = NetworkTransport.Connect(serverHostId, senderAddress, broadcastPort, 0, out error);

                                if (error == (byte)NetworkError.Ok)
                                {
                                    matchmaking.status = Matchmaking.Status.HostRequestSent;

                                    Debug.Log("Connected. ConnectionId: " + connectionId + " --- Address " + senderAddress);
                                    matchmaking.connectionAddress = senderAddress;
                                }
                                else
                                {
                                    Debug.Log("Error connecting. ConnectionId: " + connectionId + " Error: " + error);
                                    // Staying idle lets the next broadcast from the same peer
                                    // retry.
                                    matchmaking.status = Matchmaking.Status.Matchmaking;
                                }
                            }
                        }
                    }
                    catch
                    {
                        Debug.Log("Got weird data: " + msg);
                    }
                }
            }
            else if (networkEvent == NetworkEventType.ConnectEvent)
            {
                Debug.Log("Someone connected to me");
                //Get info about incoming connection
                int port;
                string address;
                NodeID node;
                NetworkID n;
                // The remote address is what both branches below compare or connect back to.
                NetworkTransport.GetConnectionInfo(recHostId, connectionId, out address, out port, out n, out node, out error);

                if (matchmaking.status == Matchmaking.Status.HostRequestSent)
                {
                    // Only a connection from the contacted address counts as the reply; other
                    // addresses are logged and ignored while the deadline runs.
                    if (address.Equals(matchmaking.connectionAddress))
                    {
                        Debug.Log("Client answered. hes ip is " + address);
                        matchmaking.status = Matchmaking.Status.ConnectedAsHost;
                        break;
                    }
                    else
                    {
                        Debug.Log("Someone else tried to connect from " + address + " -- Waiting connection from " + matchmaking.connectionAddress);
                    }
                }
                else if (matchmaking.status == Matchmaking.Status.Matchmaking)
                {
                    //Someone suggests a game. respond, become a client
                    Debug.Log("Host is suggesting a game. respond.");
                    // Connects back to the sender's listening port; this side becomes client as
                    // soon as Connect reports Ok, without waiting for an event. The resulting
                    // ConnectEvent on the other device is what its HostRequestSent branch matches.
                    connectionId = NetworkTransport.Connect(serverHostId, address, broadcastPort, 0, out error);
                    if (error == (byte)NetworkError.Ok)
                    {
                        Debug.Log("Connected. ConnectionId: " + connectionId + " --- Address " + address);
                        matchmaking.connectionAddress = address;
                        matchmaking.status = Matchmaking.Status.ConnectedAsClient;
                        break;
                    }
                    else
                    {
                        Debug.Log("Error connecting. ConnectionId: " + connectionId + " Error: " + error);
                    }
                }
            }
            // Only HostRequestSent reaches here, because both connected states leave the loop. The
            // first pass arms the deadline, so Time.time 12.0 gives 17.0. Past it, the peer is
            // forgotten and a later broadcast can start a new handshake.
            if (matchmaking.status != Matchmaking.Status.Matchmaking)
            {
                if (matchmaking.connectionTimer == 0)
                {
                    matchmaking.connectionTimer = Time.time + matchmaking.giveUpTime;
                }
                if (Time.time > matchmaking.connectionTimer)
                {
                    Debug.Log("Too long. Did not listen");
                    matchmaking.connectionAddress = String.Empty;
                    matchmaking.connectionTimer = 0;
                    matchmaking.status = Matchmaking.Status.Matchmaking;
                }
            }
        }
        // Removes the discovery hosts, shuts the transport down and reinitialises it with a frame
        // yielded at each step, so NetworkManager starts on a transport with none of the discovery
        // hosts.
        StopMatchmaking(false);
        NetworkTransport.Shutdown();
        networkTransportStarted = false;
        yield return null;

        NetworkTransport.Init();
        networkTransportStarted = true;
        yield return null;

        StartGame(matchmaking);
    }

    /// <summary>
    /// Disables the matchmaking process and tries to start the actual multiplayer game based on the player's connection role (client/host)
    /// </summary>
    /// <param name="matchmaking"></param>
    private void StartGame(Matchmaking matchmaking)
    {
        if (matchmaking.status == Matchmaking.Status.ConnectedAsClient)
        {
            NetworkManager.singleton.networkAddress = matchmaking.connectionAddress;
            var netClient = NetworkManager.singleton.StartClient();
            if (netClient.connection != null)
            {
                GameManager.Instance.multiplayerSettings.hostID = netClient.connection.connectionId;
            }
            else
            {
                GameManager.Instance.multiplayerSettings.hostID = 0;
                Debug.Log("client.connection was NULL, setting connection ID to 0");
            }
            Debug.Log("Started client");
        }
        else if (matchmaking.status == Matchmaking.Status.ConnectedAsHost)
        {
            // Stores the connection id of the client object that StartHost returns.
            GameManager.Instance.multiplayerSettings.hostID = NetworkManager.singleton.StartHost().connection.connectionId;
            Debug.Log("Started host");
        }
        else
        {
            throw new Exception("Matchmaking status error");
        }
    }
    #endregion

    /// <summary>
    /// Pass true to cancel from outside; PollNetwork passes false because it is the running caller
    /// and continues after this call. Resetting the ids to -1 makes a second call skip RemoveHost,
    /// and the transport itself stays initialised.
    /// </summary>
    public void StopMatchmaking(bool force)
    {
        if (force && pollCoroutine != null)
            StopCoroutine(pollCoroutine);

        if (clientHostId != -1)
        {
            NetworkTransport.RemoveHost(clientHostId);
        }

        if (serverHostId != -1)
        {
            NetworkTransport.RemoveHost(serverHostId);
        }

        if (NetworkTransport.IsBroadcastDiscoveryRunning())
        {
            NetworkTransport.StopBroadcastDiscovery();
        }

        clientHostId = -1;
        serverHostId = -1;
        gameFound = false;
        Debug.Log("Stopped Wifi matchmaking");
    }

    /// <summary>
    /// Inverse of GetBytes: 6 bytes become 3 chars.
    /// </summary>
    private static string GetString(byte[] bytes, int size)
    {
        char[] chars = new char[size / sizeof(char)];
        System.Buffer.BlockCopy(bytes, 0, chars, 0, size);
        return new string(chars);
    }
}
