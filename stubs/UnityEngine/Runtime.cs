// Stand-in of the engine's runtime services (Time, Debug, PlayerPrefs, Application, Resources,
// Screen, Input, SystemInfo): not the engine. Time moves a fixed step a frame; Debug writes to the
// console; PlayerPrefs live in a file; Resources read TextAssets and the audio mixer from the
// Resources folder beside the game; Input has nothing pressed but the keys a test presses, each down for one frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// The loop drives Time: each frame adds a fixed step, scaled by timeScale for time and
    /// deltaTime, and a fixed step adds fixedDeltaTime to fixedTime and makes deltaTime give
    /// fixedDeltaTime until it ends. PlayerPrefs are read from their file on first use and written
    /// back by Flush. A test's key presses and placed assets reach the game through the same calls
    /// it makes to the engine.
    /// </summary>
    public static class Time
    {
        internal const float frameStep = 1f / 60f;
        static bool inFixedStep;
        static float scaledDelta = frameStep;

        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Inside a fixed step this still gives the frame's time, unlike the engine, whose time
        /// there gives fixedTime.
        /// </summary>
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Here this is frames times the fixed step, not the wall clock the engine reads.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }

        internal static void BeginFrame()
        {
            frameCount++;
            unscaledDeltaTime = frameStep;
            unscaledTime += frameStep;
            scaledDelta = frameStep * timeScale;
            time += scaledDelta;
        }

        internal static void BeginFixedStep()
        {
            inFixedStep = true;
            fixedTime += fixedDeltaTime;
        }

        internal static void EndFixedStep() { inFixedStep = false; }
    }

    public static class Debug
    {
        // As in a release build.
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }

        public static void Break() { }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        // One line a key: the key and its value, tab-separated, each escaped.
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length == 2) values[Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts[1]);
                    }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            string s;
            int i;
            return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }

        // Written when the player quits.
        internal static void Flush()
        {
            if (values == null) return;
            File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)).ToArray());
            values = null;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>The environment variable that names the folder of the game's saved data.</summary>
        public const string DataPathVariable = "PROGRAM_DATA_PATH";

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(DataPathVariable);
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local/share"), "Program");
                // As on the engine, the folder is there for the game to write in.
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>
        /// Always unreachable here, whereas the engine reports the device's connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }

        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage
        {
            get
            {
                string english = CultureInfo.CurrentCulture.Parent.EnglishName;
                if (CultureInfo.CurrentCulture.Name.StartsWith("zh")) return CultureInfo.CurrentCulture.Name.Contains("Hant") || CultureInfo.CurrentCulture.Name == "zh-TW" ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                SystemLanguage language;
                return Enum.TryParse(english, out language) ? language : english == "Invariant Language" ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// Only logs the address; the engine opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit() { EngineLoop.RequestQuit(); }
    }

    public static class Resources
    {
        // The folder src/Resources is copied to, beside the game's assembly.
        static string Root { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); } }

        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };

        // The art's prefabs are not here: a test places the ones it builds (kept inactive, as assets are).
        static readonly Dictionary<string, Object> placed = new Dictionary<string, Object>();

        public static void PlaceForTest(string path, Object asset) { placed[path] = asset; }

        // Text assets from the folder, and what a test placed.
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            Object asset;
            if (placed.TryGetValue(path, out asset) && asset && type.IsInstanceOfType(asset)) return asset;
            string mixer = Path.Combine(Root, path) + ".mixer";
            if (type.IsAssignableFrom(typeof(Audio.AudioMixer)) && File.Exists(mixer)) return Audio.AudioMixer.FromFile(mixer);
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string file = textExtensions.Select(e => Path.Combine(Root, path) + e).FirstOrDefault(File.Exists);
            return file == null ? null : TextAsset.FromFile(file);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            T[] assets = placed.Where(p => p.Key.StartsWith(path.TrimEnd('/') + "/") && p.Value && p.Value is T).OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => (T)p.Value).ToArray();
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir)) return assets;
            return Directory.GetFiles(dir).Where(f => textExtensions.Contains(Path.GetExtension(f))).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => (T)(Object)TextAsset.FromFile(f)).ToArray();
        }

        /// <summary>
        /// Always null here; the engine gives its built-in asset of that name.
        /// </summary>
        public static Object GetBuiltinResource(Type type, string path) { return null; }

        public static void UnloadUnusedAssets() { }
    }

    public class TextAsset : Object
    {
        byte[] data;

        public string text { get { return Encoding.UTF8.GetString(data); } }

        public byte[] bytes { get { return data; } }

        internal static TextAsset FromFile(string file)
        {
            return new TextAsset { data = File.ReadAllBytes(file), name = Path.GetFileNameWithoutExtension(file) };
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size here; the engine reports the window's.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public enum KeyCode { None = 0, Escape = 27, J = 106, K = 107 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Nothing is ever pressed: there is no device.
    public static class Input
    {
        public static bool multiTouchEnabled { get; set; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }
        public static float GetAxis(string axisName) { return 0f; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        // A test's key press: the key is down during the next frame.
        public static void PressKeyForTest(KeyCode key)
        {
            if (keysDown.Count == 0) EngineLoop.FrameEnded += ReleaseKeys;
            keysDown.Add(key);
        }

        static void ReleaseKeys()
        {
            keysDown.Clear();
            EngineLoop.FrameEnded -= ReleaseKeys;
        }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName)).Select(b => b.ToString("x2")));
            }
        }

        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }

        public static int processorCount { get { return Environment.ProcessorCount; } }

        // In MHz, from the system's own report where it has one.
        public static int processorFrequency { get { return ReadNumber("/proc/cpuinfo", "cpu MHz", 1); } }

        // In MB.
        public static int systemMemorySize { get { return ReadNumber("/proc/meminfo", "MemTotal", 1024); } }

        static int ReadNumber(string file, string key, int divisor)
        {
            try
            {
                string line = File.ReadLines(file).FirstOrDefault(l => l.StartsWith(key));
                if (line == null) return 0;
                string number = new string(line.Substring(line.IndexOf(':') + 1).Trim().TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
                return (int)(double.Parse(number, CultureInfo.InvariantCulture) / divisor);
            }
            catch (IOException) { return 0; }
            catch (UnauthorizedAccessException) { return 0; }
        }
    }
}
