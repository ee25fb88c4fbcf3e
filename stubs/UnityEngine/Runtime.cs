// Stand-in for the Unity engine's static services: Time, Input, Application, Screen, Debug,
// SceneManager, Resources and PlayerPrefs (kept in a file under Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor, IPhonePlayer, Android }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0, Mouse1, Mouse2
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        internal static void Reset() { time = 0f; deltaTime = 0f; fixedDeltaTime = 0.02f; timeScale = 1f; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        internal static readonly bool[] s_mouse = new bool[3];
        static HashSet<KeyCode> s_keysBefore = new HashSet<KeyCode>(), s_keysNow = new HashSet<KeyCode>();
        static bool[] s_mouseNow = new bool[3];

        public static Vector3 mousePosition { get; internal set; }

        internal static void NextFrame()
        {
            s_keysBefore = s_keysNow;
            s_keysNow = new HashSet<KeyCode>(s_keys);
            s_mouseNow = (bool[])s_mouse.Clone();
        }
        internal static void Reset()
        {
            s_keys.Clear(); s_keysBefore.Clear(); s_keysNow.Clear();
            Array.Clear(s_mouse, 0, 3); s_mouseNow = new bool[3];
            mousePosition = Vector3.zero;
        }

        public static bool GetKey(KeyCode key) => s_keysNow.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_keysNow.Contains(key) && !s_keysBefore.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_keysNow.Contains(key) && s_keysBefore.Contains(key);
        public static bool GetMouseButton(int button) => s_mouseNow[button];
    }

    /// <summary>
    /// Unlike Unity, where platform is read-only and persistentDataPath comes from the company and
    /// product names, this stub lets the host set the platform and takes the path from
    /// PERSISTENT_DATA_PATH or a folder in the user's home; OpenURL and Quit only print a log line,
    /// and Quit sets a flag instead of closing anything.
    /// </summary>
    public static class Application
    {
        /// <summary>Set by the host (Android by default).</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get; private set; }

        internal static void Reset()
        {
            platform = RuntimePlatform.Android;
            targetFrameRate = -1;
            persistentDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(persistentDataPath))
                persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rocket-game");
            Directory.CreateDirectory(persistentDataPath);
        }

        public static void OpenURL(string url) => EngineHost.Print("url", url);
        public static void Quit()
        {
            EngineHost.Print("quit", "the application quits");
            EngineHost.QuitRequested = true;
        }
    }

    /// <summary>
    /// Fixed at 1080 by 1920 in this stub, unlike Unity, which reports the real screen or window
    /// size.
    /// </summary>
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Print(null, message?.ToString() ?? "Null");
        public static void LogWarning(object message) => EngineHost.Print("warning", message?.ToString());
        public static void LogError(object message) => EngineHost.Print("error", message?.ToString());
        public static void LogException(Exception exception) =>
            EngineHost.Print("error", exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
    }

    public static class Resources
    {
        public static Object Load(string path) => EngineHost.LoadResource(path);
    }

    /// <summary>Saved values, written to a file under persistentDataPath on every change.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        internal static void Load()
        {
            s_values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) s_values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
            }
        }
        static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in s_values) lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
            File.WriteAllLines(FilePath, lines);
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            s_values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetInt(string key, int value) { s_values[key] = value.ToString(); Save(); }
        public static string GetString(string key, string defaultValue = "") => s_values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { s_values[key] = value; Save(); }
        public static bool HasKey(string key) => s_values.ContainsKey(key);
        public static void DeleteAll() { s_values.Clear(); Save(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame; a name that is not registered is an error.</summary>
        public static void LoadScene(string sceneName) => EngineHost.RequestScene(sceneName);
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestScene(sceneBuildIndex);
        public static Scene GetActiveScene() => new Scene { name = EngineHost.SceneName(EngineHost.s_activeScene), };
    }
}
