// The host side of the engine stand-in (Unity has no public API for it): the program or test that runs the game sets
// the data folder, registers scene builders, boots, feeds input and steps frames through this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public struct LogEntry { public LogType Type; public string Message; public string StackTrace; public override string ToString() => Type + ": " + Message; }

        static string dataPath;
        static readonly List<(string name, int index, Action build)> scenes = new List<(string, int, Action)>();

        /// <summary>Application.persistentDataPath (default: a folder under the system temp folder).</summary>
        public static string DataPath
        {
            get { if (dataPath == null) { dataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data"); Directory.CreateDirectory(dataPath); } return dataPath; }
            set { dataPath = value; if (value != null) Directory.CreateDirectory(value); }
        }
        /// <summary>Optional folder of Resources files (png, txt/json); null means every asset is missing.</summary>
        public static string ResourcesPath { get; set; }
        public static string Version { get; set; } = "1.0";
        public static string ProductName { get; set; } = "Game";
        /// <summary>Everything logged through Debug (and exceptions the engine caught from game code).</summary>
        public static readonly List<LogEntry> Log = new List<LogEntry>();
        /// <summary>Whether log lines are printed to Console.Out (they are always recorded in Log).</summary>
        public static bool PrintLog { get; set; } = true;
        /// <summary>Set once Application.Quit has been called; the host decides to stop.</summary>
        public static bool QuitRequested => Application.quitRequested;
        public static event Action<int> Quit;

        // ---- scenes ----
        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            scenes.RemoveAll(s => s.name == name || s.index == buildIndex);
            scenes.Add((name, buildIndex, build));
        }
        internal static bool TryGetScene(string name, int index, out string n, out int i, out Action build)
        {
            foreach (var s in scenes)
                if (name != null ? s.name == name : s.index == index) { n = s.name; i = s.index; build = s.build; return true; }
            n = name; i = index; build = null; return false;
        }

        /// <summary>Runs the start-up hooks in Unity's order around loading the first scene.</summary>
        public static void Boot(string firstScene, params Assembly[] assemblies)
        {
            IEnumerable<Assembly> asms = assemblies == null || assemblies.Length == 0
                ? AppDomain.CurrentDomain.GetAssemblies().Where(a => a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine")).ToArray()
                : assemblies;
            Runtime.RunHooks(asms, RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad);
            if (firstScene != null) LoadScene(firstScene);
            Runtime.RunHooks(asms, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>Loads a scene now (outside a frame).</summary>
        public static void LoadScene(string name)
        {
            if (!TryGetScene(name, -1, out _, out _, out _)) throw new ArgumentException("No scene registered as '" + name + "'");
            SceneManager.Load(name, -1, LoadSceneMode.Single);
        }

        /// <summary>One frame: input edges, Start, Update, coroutines, LateUpdate, end-of-frame yields,
        /// deferred destroys, pending scene loads; then one-frame input is cleared.</summary>
        public static void Frame() => Runtime.Frame();
        public static void Frames(int count) { for (int i = 0; i < count; i++) Runtime.Frame(); }

        // ---- input ----
        public static void SetKey(KeyCode key, bool down) { if (down) Input.held.Add(key); else Input.held.Remove(key); }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static Vector2 MousePosition { get => Input.mouse; set => Input.mouse = value; }
        public static Vector2 Scroll { get => Input.scroll; set => Input.scroll = value; }
        public static void TypeText(string text) => Input.typed += text;

        /// <summary>Clears all engine state (objects, scenes and their builders, time, input, logs).</summary>
        public static void Reset()
        {
            Runtime.Reset();
            SceneManager.Reset();
            scenes.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            Resources.Reset();
            Canvas.ResetEvents();
            AudioListener.Reset();
            RenderTexture.active = null;
            Log.Clear();
            Quit = null;
        }

        internal static void Write(LogType type, string message, string stack)
        {
            lock (Log) Log.Add(new LogEntry { Type = type, Message = message, StackTrace = stack });
            if (PrintLog)
            {
                string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : type == LogType.Exception ? "[Exception] " : "[" + type + "] ";
                Console.Out.WriteLine(prefix + message);
                if (type == LogType.Exception && !string.IsNullOrEmpty(stack)) Console.Out.WriteLine(stack);
            }
            Application.RaiseLog(message, stack, type);
        }
        internal static void RaiseQuit(int code) => Quit?.Invoke(code);

    }
}
