// Stand-in of the engine's attributes and small types (ScriptableObject, JsonUtility, WWW,
// UnityException): not the engine.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;
        /// <summary>
        /// Only one type can be given in this stub; Unity also has constructors for two and three
        /// types, which fill m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    /// <summary>
    /// Empty in this stub, so it has no CreateInstance, unlike Unity's ScriptableObject.
    /// </summary>
    public class ScriptableObject : Object { }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    // Public fields to JSON and back, through Newtonsoft.Json.
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }

        class FieldsResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override System.Collections.Generic.List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new System.Collections.Generic.List<System.Reflection.MemberInfo>();
                foreach (var f in objectType.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized) fields.Add(f);
                return fields;
            }

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                Newtonsoft.Json.Serialization.JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }

    // There is no network here: a request ends at once with an error and no data.
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url) { this.url = url; }

        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public string error { get { return "Cannot resolve destination host"; } }
        public string text { get { return ""; } }
        public Texture2D texture { get { return null; } }
        public override bool keepWaiting { get { return false; } }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }
}
