// Stand-in for UnityEngine.Application, Screen, Display, QualitySettings, SystemInfo, GUIUtility and PlayerPrefs.
// Paths live under the folder the host sets (EngineHost.DataPath); PlayerPrefs persist there as a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
        Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
        Hindi = 42, Unknown = 43
    }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }
    public enum ThreadPriority { Low, BelowNormal, Normal, High = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;
        internal static bool quitRequested;

        public static string persistentDataPath => EngineHost.DataPath;
        public static string dataPath => Path.Combine(EngineHost.DataPath, "Game_Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.Combine(EngineHost.DataPath, "Temp");
        public static string consoleLogPath => Path.Combine(EngineHost.DataPath, "Player.log");
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused { get; internal set; } = true;
        public static bool isBatchMode => true;
        public static bool runInBackground { get; set; }
        public static string version => EngineHost.Version;
        public static string productName => EngineHost.ProductName;
        public static string companyName => EngineHost.CompanyName;
        public static string identifier => EngineHost.CompanyName + "." + EngineHost.ProductName;
        public static string unityVersion => "2022.3.0f1";
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static ApplicationInstallMode installMode => ApplicationInstallMode.Unknown;
        public static string absoluteURL => "";
        /// <summary>URLs the game asked to open; nothing is opened.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            if (quitRequested) return;
            quitRequested = true;
            Runtime.Broadcast("OnApplicationQuit");
            quitting?.Invoke();
            EngineHost.RaiseQuit(exitCode);
        }
        internal static void RaiseLog(string msg, string stack, LogType t)
        {
            logMessageReceived?.Invoke(msg, stack, t);
            logMessageReceivedThreaded?.Invoke(msg, stack, t);
        }
        internal static void SetFocus(bool focus) { isFocused = focus; focusChanged?.Invoke(focus); Runtime.Broadcast("OnApplicationFocus", focus); }
        internal static void Reset()
        {
            logMessageReceived = null; logMessageReceivedThreaded = null; quitting = null; wantsToQuit = null; focusChanged = null;
            quitRequested = false; OpenedUrls.Clear(); targetFrameRate = -1; isFocused = true; systemLanguage = SystemLanguage.English;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        [Obsolete] public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height;
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        internal static int w = 1920, h = 1080;
        public static int width => w;
        public static int height => h;
        public static float dpi => 96f;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static bool fullScreen { get => fullScreenMode != FullScreenMode.Windowed; set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        public static Resolution currentResolution => new Resolution { width = w, height = h };
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 }, new Resolution { width = 2560, height = 1440 },
        };
        public static Rect safeArea => new Rect(0, 0, w, h);
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int width, int height, FullScreenMode mode) { w = width; h = height; fullScreenMode = mode; }
        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        public static void SetResolution(int width, int height, FullScreenMode mode, int preferredRefreshRate) => SetResolution(width, height, mode);
        internal static void Reset() { w = 1920; h = 1080; fullScreenMode = FullScreenMode.FullScreenWindow; }
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public static Display[] displays => new[] { main };
        public int systemWidth => Screen.w;
        public int systemHeight => Screen.h;
        public int renderingWidth => Screen.w;
        public int renderingHeight => Screen.h;
        public bool active => true;
        public void Activate() { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static string[] names => new[] { "Default" };
        public static int GetQualityLevel() => 0;
        public static void SetQualityLevel(int index) { }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }

    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class SystemInfo
    {
        /// <summary>A stable id for this machine, derived from the machine and user names.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                using var sha = System.Security.Cryptography.SHA1.Create();
                byte[] h = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
            }
        }
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "PC";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystemFamily.Linux;
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => 8192;
        public static int graphicsMemorySize => 0;
        public static string graphicsDeviceName => "Null Device";
        public static bool supportsComputeShaders => false;
    }

    public static class GUIUtility
    {
        /// <summary>The clipboard, kept in memory.</summary>
        public static string systemCopyBuffer { get; set; } = "";
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }
    }

    /// <summary>Key/value preferences kept in PlayerPrefs.json under the data folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string File => Path.Combine(EngineHost.DataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                try
                {
                    if (System.IO.File.Exists(File))
                    {
                        var raw = JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File));
                        if (raw != null) foreach (var kv in raw) data[kv.Key] = kv.Value is long l ? (object)(int)l : kv.Value is double d ? (object)(float)d : kv.Value?.ToString();
                    }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs could not be read: " + e.Message); }
                return data;
            }
        }

        public static void SetInt(string key, int value) { Data[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Data[key] = value; Save(); }
        public static void SetString(string key, string value) { Data[key] = value ?? ""; Save(); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Data.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save()
        {
            if (data == null) return;
            Directory.CreateDirectory(EngineHost.DataPath);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(data, Formatting.Indented));
        }
        internal static void Reset() { data = null; }
    }
}
