// Stand-in of the engine's networking server, client, connection and client scene: not the engine.
// The server runs in this process only (it listens on nothing); Spawn and Destroy act on the local
// objects; a client is active from its start to its stop; registered prefabs are kept by asset id.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        public int connectionId;

        internal GameObject player;

        internal NetworkConnection(int connectionId) { this.connectionId = connectionId; }
    }

    public class NetworkClient
    {
        static readonly List<NetworkClient> clients = new List<NetworkClient>();

        public static List<NetworkClient> allClients { get { return clients; } }

        public static bool active { get { return clients.Count > 0; } }

        public NetworkConnection connection { get; private set; }

        internal NetworkClient(NetworkConnection connection)
        {
            this.connection = connection;
            clients.Add(this);
        }

        internal void Shutdown() { clients.Remove(this); }
    }

    public static class NetworkServer
    {
        static readonly List<NetworkConnection> conns = new List<NetworkConnection>();
        static readonly List<NetworkIdentity> spawned = new List<NetworkIdentity>();
        static uint lastNetId;

        public static bool active { get; private set; }

        /// <summary>Indexed by connection id; the host's own local connection is 0.</summary>
        public static ReadOnlyCollection<NetworkConnection> connections { get { return conns.AsReadOnly(); } }

        internal static NetworkConnection Listen()
        {
            active = true;
            var local = new NetworkConnection(0);
            conns.Add(local);
            return local;
        }

        /// <summary>A client's connection accepted: it takes the next connection id.</summary>
        internal static NetworkConnection Accept()
        {
            var conn = new NetworkConnection(conns.Count);
            conns.Add(conn);
            return conn;
        }

        /// <summary>Ends the server: every object it spawned that still lives is destroyed.</summary>
        internal static void Shutdown()
        {
            foreach (NetworkIdentity id in spawned)
                if (id) Object.Destroy(id.gameObject);
            spawned.Clear();
            conns.Clear();
            active = false;
        }

        public static void Spawn(GameObject obj)
        {
            if (!active)
            {
                Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            NetworkIdentity id = Identity(obj);
            if (id == null || id.spawned) return;
            id.netId = new NetworkInstanceId(++lastNetId);
            spawned.Add(id);
        }

        public static void Destroy(GameObject obj)
        {
            NetworkIdentity id = Identity(obj);
            if (id == null) return;
            spawned.Remove(id);
            id.netId = new NetworkInstanceId();
            Object.Destroy(obj);
        }

        /// <summary>Spawns obj as the player object of conn (replacing its previous one).</summary>
        internal static void SetPlayer(NetworkConnection conn, GameObject obj)
        {
            NetworkIdentity id = Identity(obj);
            if (id == null) return;
            NetworkIdentity old = conn.player == null ? null : conn.player.GetComponent<NetworkIdentity>();
            if (old != null)
            {
                old.isLocalPlayer = false;
                old.connectionToClient = null;
            }
            conn.player = obj;
            id.connectionToClient = conn;
            id.isLocalPlayer = conn.connectionId == 0;
            Spawn(obj);
        }

        static NetworkIdentity Identity(GameObject obj)
        {
            if (obj == null)
            {
                Debug.LogError("NetworkServer: the object is null.");
                return null;
            }
            NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
            if (id == null) Debug.LogError("GameObject " + obj.name + " doesn't have NetworkIdentity.");
            return id;
        }
    }

    public static class ClientScene
    {
        internal static readonly Dictionary<NetworkHash128, GameObject> prefabs = new Dictionary<NetworkHash128, GameObject>();

        public static void RegisterPrefab(GameObject prefab, NetworkHash128 newAssetId)
        {
            NetworkIdentity id = prefab.GetComponent<NetworkIdentity>();
            if (id == null)
            {
                Debug.LogError("Could not register '" + prefab.name + "' since it contains no NetworkIdentity component");
                return;
            }
            id.assetId = newAssetId;
            prefabs[newAssetId] = prefab;
        }
    }

    /// <summary>A 128-bit asset id, parsed from up to 32 hex digits (a character that is not a hex digit counts as 0).</summary>
    public struct NetworkHash128
    {
        ulong high;
        ulong low;

        public static NetworkHash128 Parse(string text)
        {
            if (text.Length < 32) text = new string('0', 32 - text.Length) + text;
            var hash = new NetworkHash128();
            for (int i = 0; i < 32; i++)
            {
                ulong digit = (ulong)HexToNumber(text[i]);
                if (i < 16) hash.high = (hash.high << 4) | digit;
                else hash.low = (hash.low << 4) | digit;
            }
            return hash;
        }

        static int HexToNumber(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            return 0;
        }

        public override string ToString() { return high.ToString("x16") + low.ToString("x16"); }
    }
}
