using PlayFab.Json;

namespace PlayFab
{
    /// <summary>
    /// This class wraps SimpleJson.
    /// This was done so the code could be precompiled and avoid a Unity bug regarding IL2CPP.
    /// https://issuetracker.unity3d.com/issues/il2cpp-incorrect-results-for-isassignablefrom
    /// Any consuming code should just call PlayFab.SimpleJson
    /// </summary>
    public class SimpleJson
    {
        private static ISerializer _instance = new SimpleJsonInstance();   // This can be overridden if a custom serializer is needed

        /// <summary>
        /// In the future we may want to create per-request serializer instances if we accept custom setting.
        /// Right now I don't predict the need for that.
        /// </summary>
        public static ISerializer Instance
        {
            get { return _instance; }
            // Replaces the serializer behind every static call in this class.
            set { _instance = value; }
        }

        public static T DeserializeObject<T>(string json)
        {
            return _instance.DeserializeObject<T>(json);
        }

        public static T DeserializeObject<T>(string json, object jsonSerializerStrategy)
        {
            return _instance.DeserializeObject<T>(json, jsonSerializerStrategy);
        }

        public static string SerializeObject(object json)
        {
            return _instance.SerializeObject(json);
        }

        public static string SerializeObject(object json, object jsonSerializerStrategy)
        {
            return _instance.SerializeObject(json, jsonSerializerStrategy);
        }
    }

    public class SimpleJsonInstance : ISerializer
    {
        public T DeserializeObject<T>(string json)
        {
            return PlayFab.Json.SimpleJson.DeserializeObject<T>(json);
        }

        public T DeserializeObject<T>(string json, object jsonSerializerStrategy)
        {
            // The strategy must be an IJsonSerializerStrategy or null. Any other type throws
            // InvalidCastException.
            return PlayFab.Json.SimpleJson.DeserializeObject<T>(json, (IJsonSerializerStrategy)jsonSerializerStrategy);
        }

        public string SerializeObject(object json)
        {
            // Passes a null strategy, like the overload without one.
            return PlayFab.Json.SimpleJson.SerializeObject(json, null);
        }

        public string SerializeObject(object json, object jsonSerializerStrategy)
        {
            return PlayFab.Json.SimpleJson.SerializeObject(json, (IJsonSerializerStrategy)jsonSerializerStrategy);
        }
    }
}
