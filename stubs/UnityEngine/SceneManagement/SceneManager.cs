// Stand-in of the engine's SceneManager: not the engine. Scenes are not written here (the engine's
// scenes are not part of the project), so a scene is its name: LoadScene takes effect at the end of
// the frame, destroying every object that DontDestroyOnLoad did not keep, then the loaded scene
// becomes the active one and sceneLoaded is raised.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string sceneName;

        internal Scene(string name) { sceneName = name; }

        public string name { get { return sceneName ?? ""; } }
    }

    public static class SceneManager
    {
        static Scene active = new Scene("");
        static string pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            EngineLoop.FrameEnded += LoadPending;
            EngineLoop.Quitted += () => { active = new Scene(""); pending = null; };
        }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { pending = sceneName; }

        static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            foreach (GameObject root in Object.SceneRoots()) if (root) root.DestroyNow();
            active = new Scene(name);
            if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single);
        }
    }
}
