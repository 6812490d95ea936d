// Stand-in for UnityEngine.SceneManagement: Scene, SceneManager, LoadSceneMode. A scene is built by the builder the host
// registered under its name and build index (EngineHost.RegisterScene); loading one destroys the old scene's objects
// (not DontDestroyOnLoad ones) and raises the scene events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal sealed class Info { public string name; public int buildIndex; public bool loaded; }
        internal static readonly Dictionary<int, Info> infos = new Dictionary<int, Info>();
        internal static int nextHandle = 1;
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        internal static Scene Create(string name, int buildIndex)
        {
            int h = nextHandle++;
            infos[h] = new Info { name = name, buildIndex = buildIndex, loaded = false };
            return new Scene(h);
        }
        internal static Scene DontDestroyScene
        {
            get
            {
                if (!infos.ContainsKey(-1)) infos[-1] = new Info { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
                return new Scene(-1);
            }
        }
        internal Info info => infos.TryGetValue(m_Handle, out Info i) ? i : null;

        public int handle => m_Handle;
        public string name { get => info?.name; set { if (info != null) info.name = value; } }
        public int buildIndex => info?.buildIndex ?? -1;
        public bool isLoaded => info?.loaded ?? false;
        public bool IsValid() => info != null;

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static Scene activeScene;
        static SceneManager() { Reset(); }
        static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<(string name, int index, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, int, LoadSceneMode, AsyncOperation)>();

        public static Scene GetActiveScene() => activeScene;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Request(sceneName, -1, mode, null);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Request(null, sceneBuildIndex, mode, null);

        /// <summary>Checks the scene exists, then loads it at once outside a frame, or at the end of the current frame
        /// (as Unity does, code after LoadScene still runs in the old scene).</summary>
        static bool Request(string name, int index, LoadSceneMode mode, AsyncOperation op)
        {
            if (!EngineHost.TryGetScene(name, index, out string n, out int i, out _))
            {
                Debug.LogError(name != null
                    ? "Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."
                    : "Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings");
                return false;
            }
            if (Runtime.InFrame) pending.Add((n, i, mode, op));
            else { Load(n, i, mode); op?.Complete(); }
            return true;
        }

        /// <summary>Loads the scenes requested during the frame (engine side, end of frame).</summary>
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0]; pending.RemoveAt(0);
                if (p.op != null && !p.op.allowSceneActivation) { pending.Add(p); return; }
                Load(p.name, p.index, p.mode);
                p.op?.Complete();
            }
        }

        static void Unload(Scene s)
        {
            foreach (GameObject go in Runtime.RootObjects(s).ToArray()) Runtime.DestroyNow(go);
            s.info.loaded = false;
            loaded.Remove(s);
            sceneUnloaded?.Invoke(s);
        }

        internal static void Load(string name, int index, LoadSceneMode mode)
        {
            EngineHost.TryGetScene(name, index, out string n, out int i, out Action build);
            Scene old = activeScene;
            if (mode == LoadSceneMode.Single)
                foreach (Scene s in loaded.ToArray()) if (s.handle != -1) Unload(s);
            Scene scene = Scene.Create(n, i);
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || !activeScene.IsValid()) activeScene = scene;
            // While the builder runs, GetActiveScene returns the new scene even for an additive
            // load, whereas in Unity an additively loaded scene does not become the active one.
            Scene prevForNew = activeScene;
            activeScene = scene; // objects built now belong to the new scene
            Runtime.BuildThenWake(() => build?.Invoke(), () => Runtime.AllRoots);
            if (mode == LoadSceneMode.Additive) activeScene = prevForNew;
            scene.info.loaded = true;
            if (mode == LoadSceneMode.Single && old != scene) activeSceneChanged?.Invoke(old, scene);
            // Unity logs a handler's exception and goes on with the others.
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try { handler(scene, mode); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Reset()
        {
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            loaded.Clear(); pending.Clear(); Scene.infos.Clear(); Scene.nextHandle = 1;
            activeScene = Scene.Create("Untitled", -1);
            activeScene.info.loaded = true;
            loaded.Add(activeScene);
        }
    }
}
