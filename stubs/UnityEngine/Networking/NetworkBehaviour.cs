// Stand-in of the engine's networked components (NetworkBehaviour, NetworkIdentity, SyncListStruct)
// and the networking attributes: not the engine. An identity is spawned by NetworkServer in this
// process; a behaviour's roles (server, client, local player, authority) follow from that state.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkSettingsAttribute : Attribute
    {
        public int channel = 0;
    }

    /// <summary>The id a spawned object gets from the server; 0 while not spawned.</summary>
    public struct NetworkInstanceId
    {
        public readonly uint Value;

        public NetworkInstanceId(uint value) { Value = value; }

        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.Value == b.Value; }

        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.Value != b.Value; }

        public override bool Equals(object obj) { return obj is NetworkInstanceId && ((NetworkInstanceId)obj).Value == Value; }

        public override int GetHashCode() { return (int)Value; }

        public override string ToString() { return Value.ToString(); }
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool localPlayerAuthority;

        // Set by NetworkServer and ClientScene (not copied by Instantiate: a copy is not spawned).
        internal NetworkInstanceId netId;
        internal NetworkHash128 assetId;
        internal bool isLocalPlayer;
        internal NetworkConnection connectionToClient;

        internal bool spawned { get { return netId.Value != 0; } }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity identity { get { return GetComponent<NetworkIdentity>(); } }

        bool spawned { get { NetworkIdentity id = identity; return id != null && id.spawned; } }

        // Every spawned object here is spawned by this process's server (the host).
        public bool isServer { get { return spawned && NetworkServer.active; } }

        public bool isClient { get { return spawned && NetworkClient.active; } }

        public bool isLocalPlayer { get { return spawned && identity.isLocalPlayer; } }

        public bool hasAuthority { get { return isServer && (!identity.localPlayerAuthority || identity.isLocalPlayer); } }

        public NetworkInstanceId netId { get { NetworkIdentity id = identity; return id == null ? new NetworkInstanceId() : id.netId; } }

        public NetworkConnection connectionToClient { get { NetworkIdentity id = identity; return id == null ? null : id.connectionToClient; } }

        /// <summary>The base has no synchronized state: it writes nothing and reports nothing changed.</summary>
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

        /// <summary>The channel named by the class's [NetworkSettings], else 0.</summary>
        public virtual int GetNetworkChannel()
        {
            object[] settings = GetType().GetCustomAttributes(typeof(NetworkSettingsAttribute), true);
            return settings.Length > 0 ? ((NetworkSettingsAttribute)settings[0]).channel : 0;
        }
    }

    /// <summary>A list of structs; a subclass writes and reads each item (SerializeItem/DeserializeItem).</summary>
    public class SyncListStruct<T> where T : struct
    {
        public enum Operation { OP_ADD, OP_CLEAR }

        public delegate void SyncListChanged(Operation op, int itemIndex);

        public SyncListChanged Callback;

        readonly List<T> items = new List<T>();

        public int Count { get { return items.Count; } }

        public T GetItem(int i) { return items[i]; }

        public void Add(T item)
        {
            items.Add(item);
            if (Callback != null) Callback(Operation.OP_ADD, items.Count - 1);
        }

        public void Clear()
        {
            items.Clear();
            if (Callback != null) Callback(Operation.OP_CLEAR, 0);
        }

        /// <summary>Adds without calling the callback (used when reading the list from the wire).</summary>
        public void AddInternal(T item) { items.Add(item); }

        // The engine's base writes and reads nothing for an item; subclasses override both.
        public virtual void SerializeItem(NetworkWriter writer, T item) { }

        public virtual T DeserializeItem(NetworkReader reader) { return new T(); }
    }
}
