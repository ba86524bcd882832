// Stand-in of the PlayFab SDK's JSON helper (PlayFab.Json): not the SDK. Serializes and deserializes
// for real through Newtonsoft.Json. As in the SDK, a JSON object read as object comes back as a
// JsonObject, an array as a List<object>, whole numbers as long, other numbers as double; dates stay
// strings. The strategy argument is accepted and not consulted.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlayFab.Json
{
    public interface IJsonSerializerStrategy { }

    public class JsonObject : Dictionary<string, object> { }

    public static class SimpleJson
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        public static T DeserializeObject<T>(string json)
        {
            return DeserializeObject<T>(json, null);
        }

        public static T DeserializeObject<T>(string json, IJsonSerializerStrategy jsonSerializerStrategy)
        {
            JToken token = JsonConvert.DeserializeObject<JToken>(json, settings);
            object plain = Plain(token);
            if (plain == null) return default(T);
            if (plain is T) return (T)plain;
            return token.ToObject<T>(JsonSerializer.Create(settings));
        }

        public static string SerializeObject(object json, IJsonSerializerStrategy jsonSerializerStrategy = null)
        {
            return JsonConvert.SerializeObject(json, settings);
        }

        static object Plain(JToken token)
        {
            if (token == null) return null;
            var obj = token as JObject;
            if (obj != null)
            {
                var result = new JsonObject();
                foreach (JProperty p in obj.Properties()) result[p.Name] = Plain(p.Value);
                return result;
            }
            var array = token as JArray;
            if (array != null)
            {
                var result = new List<object>();
                foreach (JToken item in array) result.Add(Plain(item));
                return result;
            }
            return ((JValue)token).Value;
        }
    }
}
