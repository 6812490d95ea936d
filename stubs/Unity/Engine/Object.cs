// Stand-in for UnityEngine.Object, Component, Behaviour, MonoBehaviour and ScriptableObject: destroyed objects compare
// equal to null, Destroy is deferred to the end of the frame, Instantiate clones, lifecycle messages are sent by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;
        [NonSerialized] internal string objName;
        [NonSerialized] readonly int instanceId = --nextId;

        public virtual string name { get => objName ?? ""; set => objName = value; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => instanceId;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Runtime.QueueDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored here, and the object is destroyed either way; Unity
        /// refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) Runtime.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // Moves the whole tree from its root, so calling this on a child also keeps the
            // child's root and siblings; Unity only accepts root objects or components on them and
            // warns otherwise.
            go.transform.root.gameObject.MoveToScene(SceneManagement.Scene.DontDestroyScene);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays);

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)Runtime.FindObjects(typeof(T), includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Runtime.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) => Runtime.FindObjects(type, includeInactive).ToArray();

        /// <summary>Called when the object is really destroyed (end of frame or DestroyImmediate).</summary>
        internal virtual void OnEngineDestroy() { destroyed = true; }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public bool CompareTag(string t) => go.CompareTag(t);

        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T c) => go.TryGetComponent(out c);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>() => go.GetComponentsInParent<T>();

        /// <summary>Brings the component's enabled/awake state in line with its GameObject (engine side).</summary>
        internal virtual void RefreshState() { }
        internal virtual void OnRemoved() { }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; RefreshState(); }
        }
        public bool isActiveAndEnabled => enabledFlag && go != null && !destroyed && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, live, started;

        internal override void RefreshState()
        {
            if (destroyed || go == null || Runtime.Building) return;
            bool goActive = go.activeInHierarchy;
            if (goActive && !awoken)
            {
                awoken = true;
                Messages.Send(this, "Awake");
                if (destroyed || go == null) return;
                goActive = go.activeInHierarchy;
            }
            bool want = goActive && enabledFlag;
            if (want != live)
            {
                live = want;
                if (want) { Runtime.Track(this); Messages.Send(this, "OnEnable"); }
                else Messages.Send(this, "OnDisable");
            }
            if (!goActive) Runtime.StopCoroutines(this);
        }

        internal override void OnRemoved()
        {
            if (live) { live = false; Messages.Send(this, "OnDisable"); }
            Runtime.StopCoroutines(this);
            if (awoken) Messages.Send(this, "OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!isActiveAndEnabledForCoroutines)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Runtime.StartCoroutine(this, routine);
        }
        bool isActiveAndEnabledForCoroutines => go != null && !destroyed && go.activeInHierarchy;
        public void StopCoroutine(Coroutine routine) { if (routine != null) Runtime.StopCoroutine(routine); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }
    }

    /// <summary>Finds and calls Unity's messages (Awake, Start, Update...) by name, as the engine does.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name, argCount), out var m)) return m;
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
                    if (m != null) break;
                }
                cache[(type, name, argCount)] = m;
                return m;
            }
        }

        /// <summary>Sends a message to the MonoBehaviours of one GameObject.</summary>
        internal static void SendToBehaviours(GameObject go, string name)
        {
            if (go == null || Runtime.Building) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed && b.awoken && Find(b.GetType(), name, 0) != null) Send(b, name);
        }

        /// <summary>Calls target.name(args); an exception is logged, as Unity does, and does not stop the caller.</summary>
        internal static object Send(Object target, string name, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), name, args?.Length ?? 0);
            if (m == null) return null;
            try { return m.Invoke(target, args == null || args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); return null; }
        }
    }
}
