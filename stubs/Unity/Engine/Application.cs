// Stand-in for UnityEngine.Application, Screen, Display, QualitySettings, SystemInfo and GUIUtility.
// Paths live under the folder the host sets (EngineHost.DataPath).
using System;
using System.Collections.Generic;
using System.IO;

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
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        internal static bool quitRequested;

        public static string persistentDataPath => EngineHost.DataPath;
        public static string dataPath => Path.Combine(EngineHost.DataPath, "Game_Data");
        public static bool isEditor => false;
        public static string version => EngineHost.Version;
        public static string productName => EngineHost.ProductName;
        /// <summary>
        /// This is fixed at English, and only Reset sets it back; Unity reports the operating
        /// system's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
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
        internal static void Reset()
        {
            logMessageReceived = null; logMessageReceivedThreaded = null; quitting = null; wantsToQuit = null;
            quitRequested = false; OpenedUrls.Clear(); targetFrameRate = -1; systemLanguage = SystemLanguage.English;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        internal static int w = 1920, h = 1080;
        public static int width => w;
        public static int height => h;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        /// <summary>
        /// This is always the same four sizes, built anew on each read; Unity lists the modes the
        /// monitor supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 }, new Resolution { width = 2560, height = 1440 },
        };
        public static void SetResolution(int width, int height, FullScreenMode mode) { w = width; h = height; fullScreenMode = mode; }
        internal static void Reset() { w = 1920; h = 1080; fullScreenMode = FullScreenMode.FullScreenWindow; }
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        /// <summary>
        /// These follow Screen and change with SetResolution; in Unity they give the display's
        /// native size, whatever the window's resolution.
        /// </summary>
        public int systemWidth => Screen.w;
        public int systemHeight => Screen.h;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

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
    }

    public static class GUIUtility
    {
        /// <summary>The clipboard, kept in memory.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}
