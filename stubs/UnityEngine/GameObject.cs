// Stand-in of the engine's GameObject: not the engine. Holds its components and the transform
// tree; activation runs the components' lifecycle (Awake, OnEnable, OnDisable).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        Transform transformValue;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { Wake(); }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
            Wake();
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            Attach(rectTransform ? new RectTransform() : new Transform());
        }

        /// <summary>
        /// Any string is kept as a tag in this stub, unlike Unity, which rejects a tag that the
        /// project's tag list does not define.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public Transform transform { get { return transformValue; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelfValue && (transformValue.parent == null || transformValue.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Tags are compared here as plain strings, while Unity reports an error when asked about a
        /// tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool parentActive = transformValue.parent == null || transformValue.parent.gameObject.activeInHierarchy;
            activeSelfValue = value;
            if (!parentActive) return;
            if (value) Wake();
            else Sleep();
        }

        // ---- components ----

        internal void Attach(Component c)
        {
            c.gameObjectValue = this;
            if (c is Transform)
            {
                Transform old = transformValue;
                if (old != null)
                {
                    ((Transform)c).TakeTreeFrom(old);
                    components.Remove(old);
                    old.destroyed = true;
                }
                transformValue = (Transform)c;
                components.Insert(0, c);
            }
            else components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transformValue;
            if (componentType == typeof(RectTransform) && transformValue is RectTransform) return transformValue;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            FillSerializedFields(c, 0);
            Attach(c);
            foreach (var required in componentType.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>())
                foreach (Type r in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
                    if (r != null && !r.IsAbstract && GetComponent(r) == null) AddComponent(r);
            if (activeInHierarchy) EngineLoop.Activate(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            var found = new List<T>();
            // Every ancestor counts here, inactive ones too, unlike Unity's
            // GetComponentsInParent<T>(), which skips inactive objects unless includeInactive is
            // passed as true.
            for (Transform t = transformValue; t != null; t = t.parent) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            foreach (GameObject root in Live<GameObject>().Where(g => !g.destroyed && g.transform.parent == null && g.activeSelf))
            {
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    int slash = path.IndexOf('/');
                    if (root.name == path.Substring(0, slash))
                    {
                        Transform t = root.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                    continue;
                }
                GameObject found = FindInTree(root, name);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject FindInTree(GameObject go, string name)
        {
            if (!go.activeInHierarchy) return null;
            if (go.name == name) return go;
            foreach (Transform child in go.transform)
            {
                GameObject found = FindInTree(child.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag simply matches nothing here, whereas Unity throws for a tag the
            // project does not define.
            return Live<GameObject>().Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
        }

        // ---- lifecycle ----

        // Runs Awake and OnEnable on this tree's components where it is active in the hierarchy.
        internal void Wake()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToList()) if (!c.destroyed) EngineLoop.Activate(c);
            foreach (Transform child in transformValue.Children()) child.gameObject.Wake();
        }

        internal void Sleep()
        {
            foreach (Component c in components.ToList()) EngineLoop.Deactivate(c);
            foreach (Transform child in transformValue.Children())
                if (child.gameObject.activeSelf) child.gameObject.Sleep();
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // As the engine does, the whole hierarchy is disabled before any of it is torn down.
            if (activeInHierarchy) Sleep();
            foreach (Transform child in transformValue.Children()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToList()) EngineLoop.Destroyed(c);
            transformValue.Detach();
            foreach (Component c in components.ToList()) c.DestroyComponent();
            base.DestroyNow();
        }
    }
}
