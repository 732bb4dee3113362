// Stand-in for the Unity engine's player services: Application (an Android phone; the host sets
// the persistent data folder), Time, Screen, SystemInfo (fixed plain values), Input (keys the host
// presses for one frame), PlayerPrefs (a JSON file in the persistent data folder) and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class Application
    {
        static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "britero-data");

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static string version { get { return "1.0.0"; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.ChineseSimplified; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>The folder the host sets (a temp folder in tests).</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(s_persistentDataPath); return s_persistentDataPath; }
            set { s_persistentDataPath = value; PlayerPrefs.Reload(); }
        }

        public static void Quit() { FrameLoop.QuitRequested = true; }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float time { get; private set; }
        public static float unscaledTime { get { return time; } }
        public static float realtimeSinceStartup { get { return time; } }
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            frameCount++;
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 320f; } }
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "standin-device-0001"; } }
        public static string deviceModel { get { return "StandIn Phone"; } }
        public static string deviceName { get { return "standin"; } }
        public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
        public static int systemMemorySize { get { return 4096; } }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319, Home = 278 }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static bool multiTouchEnabled { get; set; }

        /// <summary>Stand-in only: the host presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key) { s_pressed.Add(key); }

        public static bool GetKeyDown(KeyCode key) { return s_pressed.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_pressed.Contains(key); }
        public static bool GetKey(KeyCode key) { return s_pressed.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetMouseButton(int button) { return false; }

        internal static void EndFrame() { s_pressed.Clear(); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Reload() { s_values = null; }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return s_values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { FrameLoop.Report(e); }
    }
}
