// Stand-in of the engine's low-level transport (NetworkTransport, HostTopology, ConnectionConfig)
// and its LAN broadcast discovery: not the engine. Nothing leaves this machine and nothing arrives:
// Init/AddHost/RemoveHost/Shutdown, connections and broadcast start/stop keep their state and
// report it; Receive reports no event.
using System.Collections.Generic;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }

    public enum NodeID : ushort { Invalid = 0 }
}

namespace UnityEngine.Networking
{
    public enum QosType { Unreliable = 0, Reliable = 3 }

    public enum NetworkEventType { DataEvent = 0, ConnectEvent = 1, DisconnectEvent = 2, Nothing = 3, BroadcastEvent = 4 }

    public enum NetworkError { Ok = 0, WrongHost = 1, WrongConnection = 2, WrongOperation = 8 }

    public class ConnectionConfig
    {
        readonly List<QosType> channels = new List<QosType>();

        /// <summary>Adds a channel; returns its id.</summary>
        public byte AddChannel(QosType value)
        {
            channels.Add(value);
            return (byte)(channels.Count - 1);
        }
    }

    public class HostTopology
    {
        readonly ConnectionConfig defaultConfig;
        readonly int maxDefaultConnections;

        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
        {
            this.defaultConfig = defaultConfig;
            this.maxDefaultConnections = maxDefaultConnections;
        }
    }

    public static class NetworkTransport
    {
        class Host
        {
            public int port;
            public readonly Dictionary<int, KeyValuePair<string, int>> connections = new Dictionary<int, KeyValuePair<string, int>>();
        }

        static readonly Dictionary<int, Host> hosts = new Dictionary<int, Host>();
        static int nextHostId;
        static bool broadcasting;

        public static bool IsStarted { get; private set; }

        public static void Init() { IsStarted = true; }

        public static void Shutdown()
        {
            hosts.Clear();
            nextHostId = 0;
            broadcasting = false;
            IsStarted = false;
        }

        /// <summary>Opens a host on the port (0: any); -1 if the transport is not started or the port is taken.</summary>
        public static int AddHost(HostTopology topology, int port)
        {
            if (!IsStarted)
            {
                Debug.LogError("NetworkTransport: AddHost before Init.");
                return -1;
            }
            foreach (Host h in hosts.Values)
                if (port != 0 && h.port == port) return -1;
            // A host opened on port 0 keeps port 0 here, while the engine binds it to a free port
            // that the system picks.
            int hostId = nextHostId++;
            hosts[hostId] = new Host { port = port };
            return hostId;
        }

        public static bool RemoveHost(int hostId) { return hosts.Remove(hostId); }

        /// <summary>Opens a connection from a host; nothing is sent, so no one ever answers it.</summary>
        public static int Connect(int hostId, string address, int port, int exeptionConnectionId, out byte error)
        {
            Host host;
            if (!hosts.TryGetValue(hostId, out host))
            {
                error = (byte)NetworkError.WrongHost;
                return 0;
            }
            int connectionId = host.connections.Count + 1;
            host.connections[connectionId] = new KeyValuePair<string, int>(address, port);
            error = (byte)NetworkError.Ok;
            return connectionId;
        }

        public static void GetConnectionInfo(int hostId, int connectionId, out string address, out int port, out NetworkID network, out NodeID dstNode, out byte error)
        {
            Host host;
            KeyValuePair<string, int> peer = new KeyValuePair<string, int>("", 0);
            if (!hosts.TryGetValue(hostId, out host)) error = (byte)NetworkError.WrongHost;
            else if (!host.connections.TryGetValue(connectionId, out peer)) error = (byte)NetworkError.WrongConnection;
            else error = (byte)NetworkError.Ok;
            address = peer.Key;
            port = peer.Value;
            network = NetworkID.Invalid;
            dstNode = NodeID.Invalid;
        }

        /// <summary>Packets per second received on the connection: none arrive here.</summary>
        public static int GetPacketReceivedRate(int hostId, int connectionId, out byte error)
        {
            Host host;
            if (!hosts.TryGetValue(hostId, out host)) error = (byte)NetworkError.WrongHost;
            else if (!host.connections.ContainsKey(connectionId)) error = (byte)NetworkError.WrongConnection;
            else error = (byte)NetworkError.Ok;
            return 0;
        }

        public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            hostId = -1;
            connectionId = 0;
            channelId = 0;
            receivedSize = 0;
            error = (byte)NetworkError.Ok;
            return NetworkEventType.Nothing;
        }

        /// <summary>
        /// The port, key, version, subversion, buffer, size and timeout arguments are ignored, and
        /// nothing is sent. The engine would broadcast the buffer on broadcastPort every timeout
        /// milliseconds.
        /// </summary>
        public static bool StartBroadcastDiscovery(int hostId, int broadcastPort, int key, int version, int subversion, byte[] buffer, int size, int timeout, out byte error)
        {
            if (!hosts.ContainsKey(hostId)) error = (byte)NetworkError.WrongHost;
            else if (broadcasting) error = (byte)NetworkError.WrongOperation;
            else
            {
                broadcasting = true;
                error = (byte)NetworkError.Ok;
            }
            return error == (byte)NetworkError.Ok;
        }

        public static bool IsBroadcastDiscoveryRunning() { return broadcasting; }

        public static void StopBroadcastDiscovery() { broadcasting = false; }

        public static void SetBroadcastCredentials(int hostId, int key, int version, int subversion, out byte error)
        {
            // Nothing is stored here. In the engine, these credentials decide which broadcasts the
            // host accepts.
            error = hosts.ContainsKey(hostId) ? (byte)NetworkError.Ok : (byte)NetworkError.WrongHost;
        }

        // No broadcast ever arrives here, so there is no sender and no message to report.
        public static void GetBroadcastConnectionInfo(int hostId, out string address, out int port, out byte error)
        {
            address = "";
            port = 0;
            error = hosts.ContainsKey(hostId) ? (byte)NetworkError.WrongOperation : (byte)NetworkError.WrongHost;
        }

        public static void GetBroadcastConnectionMessage(int hostId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            receivedSize = 0;
            error = hosts.ContainsKey(hostId) ? (byte)NetworkError.WrongOperation : (byte)NetworkError.WrongHost;
        }
    }
}
