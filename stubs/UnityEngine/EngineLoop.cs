// Stand-in of the engine's frame loop: not the engine. Each frame advances Time by a fixed step,
// calls Start, FixedUpdate, Update, LateUpdate by reflection (private methods too), resumes
// coroutines and Invoke calls, then destroys what is due. stubs/Player runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeatRate;
        }

        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static bool quitRequested;

        // Raised at the end of each frame, after what is due is destroyed (scene loads hook here).
        internal static event Action FrameEnded;

        // Raised when the player has quit: what a process keeps goes with it.
        internal static event Action Quitted;

        public static bool Quitting { get { return quitRequested; } }

        internal static void RequestQuit() { quitRequested = true; }

        /// <summary>Runs frames for the given seconds of game time, or until Application.Quit.</summary>
        public static void Run(float seconds)
        {
            RunFrames((int)Math.Ceiling(seconds / Time.frameStep));
        }

        /// <summary>Runs the given number of frames, or until Application.Quit; then quits as the engine does.</summary>
        public static void RunFrames(int frames)
        {
            quitRequested = false;
            for (int i = 0; i < frames && !quitRequested; i++) Step();
            Quit();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.BeginFrame();
            foreach (MonoBehaviour b in Object.Live<MonoBehaviour>())
            {
                if (b.started || !b.enableCalled || b.destroyed || !b.gameObject.activeInHierarchy) continue;
                b.started = true;
                IEnumerator routine = Message(b, "Start") as IEnumerator;
                if (routine != null) b.StartCoroutine(routine);
            }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.BeginFixedStep();
                Broadcast("FixedUpdate");
                Resume(Coroutine.Phase.FixedUpdate);
                Time.EndFixedStep();
            }
            Broadcast("Update");
            Resume(Coroutine.Phase.Update);
            RunInvocations();
            Broadcast("LateUpdate");
            Resume(Coroutine.Phase.EndOfFrame);
            Object.ProcessDestroyQueue();
            if (FrameEnded != null) FrameEnded();
        }

        // OnApplicationQuit on every behaviour, then every object is destroyed and PlayerPrefs written.
        static void Quit()
        {
            foreach (MonoBehaviour b in Object.Live<MonoBehaviour>()) if (!b.destroyed && b.gameObject != null) Message(b, "OnApplicationQuit");
            foreach (GameObject g in Object.Live<GameObject>()) if (!g.destroyed && g.transform.parent == null) g.DestroyNow();
            PlayerPrefs.Flush();
            // What a quitting process leaves goes with it.
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            if (Quitted != null) Quitted();
        }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the engine does when the app is paused or resumed.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour b in Object.Live<MonoBehaviour>())
                if (!b.destroyed && b.gameObject != null && b.gameObject.activeInHierarchy) Call(b, "OnApplicationPause", new object[] { paused }, false);
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Object.Live<MonoBehaviour>())
                if (b.started && b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy) Message(b, message);
        }

        static void Resume(Coroutine.Phase phase)
        {
            foreach (MonoBehaviour b in Object.Live<MonoBehaviour>())
                foreach (Coroutine c in b.coroutines.ToList())
                    if (c.Ready(phase)) c.Run();
        }

        // ---- lifecycle of one component ----

        internal static void Activate(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Message(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b == null || c.destroyed || !b.enabled || b.enableCalled || !c.gameObject.activeInHierarchy) return;
            b.enableCalled = true;
            Message(c, "OnEnable");
        }

        internal static void Deactivate(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && b.enableCalled)
            {
                b.enableCalled = false;
                Message(c, "OnDisable");
            }
            MonoBehaviour m = c as MonoBehaviour;
            if (m != null && !c.gameObject.activeInHierarchy) m.StopAllCoroutines();
        }

        internal static void Destroyed(Component c)
        {
            MonoBehaviour m = c as MonoBehaviour;
            if (m == null) return;
            m.StopAllCoroutines();
            invocations.RemoveAll(i => i.owner == m);
            if (m.awoken) Message(m, "OnDestroy");
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeatRate)
        {
            invocations.Add(new Invocation { owner = owner, method = method, time = Time.time + delay, repeatRate = repeatRate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invocations.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invocations.Any(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }

        static void RunInvocations()
        {
            foreach (Invocation i in invocations.Where(i => i.time <= Time.time).ToList())
            {
                if (!invocations.Contains(i)) continue;
                if (!i.owner) { invocations.Remove(i); continue; }
                if (i.repeatRate >= 0f) i.time += Math.Max(i.repeatRate, Time.deltaTime);
                else invocations.Remove(i);
                Call(i.owner, i.method, new object[0]);
            }
        }

        // ---- messages by reflection ----

        internal static object Message(Component target, string name)
        {
            return Call(target, name, new object[0], false);
        }

        internal static object Call(object target, string name, object[] args)
        {
            return Call(target, name, args, true);
        }

        static object Call(object target, string name, object[] args, bool required)
        {
            MethodInfo method = Find(target.GetType(), name, args.Length);
            if (method == null)
            {
                if (required) Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
                return null;
            }
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static MethodInfo Find(Type type, string name, int argCount)
        {
            string key = type.AssemblyQualifiedName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition);
            methods[key] = found;
            return found;
        }
    }
}
