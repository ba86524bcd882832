// Stand-in of the engine's object model (UnityEngine.Object): not the engine. Objects live in a
// registry until destroyed; Destroy takes effect at the end of the frame; a destroyed object
// compares equal to null; Instantiate copies the object's tree with its components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static readonly List<Object> live = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly HashSet<Object> keptOnLoad = new HashSet<Object>();
        internal bool destroyed;
        string objectName = "";

        public Object() { live.Add(this); }

        public string name
        {
            get { return this is Component && ((Component)this).gameObject != null ? ((Component)this).gameObject.name : objectName; }
            set { if (this is Component && ((Component)this).gameObject != null) ((Component)this).gameObject.name = value; else objectName = value; }
        }

        /// <summary>
        /// The engine's instance ids are unique for each live object. These come from
        /// RuntimeHelpers.GetHashCode instead, so two objects may share one.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && destroyed; }

        public override int GetHashCode() { return GetInstanceID(); }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        // ---- Destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) obj.DestroyNow();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (!target) return;
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go != null) keptOnLoad.Add(go.transform.root.gameObject);
            else keptOnLoad.Add(target);
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
            live.Remove(this);
            keptOnLoad.Remove(this);
        }

        // Runs at the end of each frame: destroys what is due.
        internal static void ProcessDestroyQueue()
        {
            float now = Time.time;
            var due = pendingDestroy.Where(p => p.Value <= now).ToList();
            pendingDestroy.RemoveAll(p => p.Value <= now);
            foreach (var p in due)
                if (p.Key) p.Key.DestroyNow();
        }

        // The scene's objects: every live root game object that DontDestroyOnLoad did not keep.
        internal static List<GameObject> SceneRoots()
        {
            return live.OfType<GameObject>().Where(g => g.transform.parent == null && !keptOnLoad.Contains(g)).ToList();
        }

        internal static IEnumerable<T> Live<T>() { return live.OfType<T>().ToList(); }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        // The most recently made object first, as the engine finds them.
        public static Object[] FindObjectsOfType(Type type)
        {
            return live.Where(o => !o.destroyed && type.IsInstanceOfType(o) && IsActive(o)).Reverse().ToArray();
        }

        static bool IsActive(Object o)
        {
            if (o is GameObject) return ((GameObject)o).activeInHierarchy;
            if (o is Component) return ((Component)o).gameObject.activeInHierarchy;
            return true;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Instantiate(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            Transform source = SourceTransform(original);
            return Clone(original, parent, t =>
            {
                if (source == null) return;
                if (instantiateInWorldSpace || parent == null)
                {
                    t.position = source.position;
                    t.rotation = source.rotation;
                }
                else
                {
                    t.localPosition = source.localPosition;
                    t.localRotation = source.localRotation;
                }
            });
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, position, rotation, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Clone(original, parent, t => { t.position = position; t.rotation = rotation; });
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        static Transform SourceTransform(Object original)
        {
            if (original is GameObject) return ((GameObject)original).transform;
            if (original is Component) return ((Component)original).transform;
            return null;
        }

        static Object Clone(Object original, Transform parent, Action<Transform> place)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceObject = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (sourceObject == null)
            {
                var map0 = new Dictionary<Object, Object>();
                Object copy = (Object)CreateLike(original);
                map0[original] = copy;
                CopyFields(original, copy, map0);
                copy.objectName = original.objectName + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(sourceObject, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            clone.name = sourceObject.name + "(Clone)";
            clone.transform.SetParent(parent, false);
            place(clone.transform);
            clone.transform.localScale = sourceObject.transform.localScale;
            clone.Wake();
            return original is Component ? map[original] : clone;
        }

        // Builds the copy's game objects, transforms and components, inactive until Wake.
        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform);
            map[source] = copy;
            copy.activeSelfValue = source.activeSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            source.transform.CopyTo(copy.transform);
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component cc = (Component)CreateLike(c);
                map[c] = cc;
                copy.Attach(cc);
            }
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static object CreateLike(object source)
        {
            return Activator.CreateInstance(source.GetType(), true);
        }

        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Copies the fields the engine would serialize, pointing references inside the tree at the copies.
        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
                }
            }
        }

        // As the engine's serializer leaves a new component: a serialized field of a string, an
        // array, a list or a serializable class is never null.
        internal static void FillSerializedFields(object target, int depth)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.GetValue(target) != null) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    object value = SerializedDefault(f.FieldType, depth);
                    if (value != null) f.SetValue(target, value);
                }
        }

        static object SerializedDefault(Type type, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (depth >= 7 || !type.IsClass || type.IsAbstract || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type)
                || !type.IsDefined(typeof(SerializableAttribute), false) || type.GetConstructor(Type.EmptyTypes) == null) return null;
            object value = Activator.CreateInstance(type);
            FillSerializedFields(value, depth + 1);
            return value;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || depth > 8) return value;
            if (value is Array)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(InstanceFields))
                        if (!f.IsNotSerialized && !f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            // A value of a type the engine does not serialize, such as a Dictionary or a class
            // without Serializable, is shared by reference between source and copy here. In the
            // engine, the copy's field keeps what its own constructor and initializers gave it.
            return value;
        }
    }
}
