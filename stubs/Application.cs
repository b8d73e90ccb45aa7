// Stand-in for Unity's Application, Time, Debug, PlayerPrefs, Input and Screen. Folders, platform, language and
// devices are settings the host sets; the defaults point at this machine. It is not Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer,
        OSXEditor,
        OSXPlayer,
        IPhonePlayer,
        Android
    }

    public enum SystemLanguage
    {
        English,
        French,
        German,
        Russian,
        Unknown
    }

    public enum KeyCode
    {
        C,
        S,
        T,
        W
    }

    public static class Application
    {
        /// <summary>
        /// Settable here, while Unity's isPlaying is read-only.
        /// </summary>
        public static bool isPlaying { get; set; } = true;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Belmera");
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        /// <summary>Counts frames; what the host does after a frame (or a Clear) belongs to the next one.</summary>
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; }

        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class PlayerPrefs
    {
        private static string _loadedFrom;
        private static Dictionary<string, string> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }

                return _values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static string GetString(string key) => Values.TryGetValue(key, out var value) ? value : "";

        /// <summary>
        /// Each SetString writes the whole JSON file at once. Unity keeps changes in memory until
        /// PlayerPrefs.Save or the application quits.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public static class Input
    {
        private static readonly HashSet<int> ButtonsDown = new HashSet<int>();
        private static readonly HashSet<int> ButtonsUp = new HashSet<int>();
        private static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button) => ButtonsDown.Contains(button);

        public static bool GetMouseButtonUp(int button) => ButtonsUp.Contains(button);

        public static bool GetKeyUp(KeyCode key) => KeysUp.Contains(key);

        /// <summary>Host: the button goes down (or up) in the next frame.</summary>
        public static void PressMouseButton(int button, bool down) => (down ? ButtonsDown : ButtonsUp).Add(button);

        /// <summary>Host: the key is released in the next frame.</summary>
        public static void ReleaseKey(KeyCode key) => KeysUp.Add(key);

        internal static void EndFrame()
        {
            ButtonsDown.Clear();
            ButtonsUp.Clear();
            KeysUp.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed defaults the host may change, unlike Unity, which reports the actual screen size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
