// Stand-in for the engine's player loop: the registry of live objects, the frame (Start, Update, coroutines,
// LateUpdate, end-of-frame yields, deferred destroys), scene switching and the start-up hooks. Driven by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly HashSet<GameObject> objectSet = new HashSet<GameObject>();
        static readonly List<Transform> roots = new List<Transform>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> behaviourSet = new HashSet<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
        internal static int buildDepth;
        internal static bool InFrame;
        internal static bool Building => buildDepth > 0;
        internal static Scene SceneForNewObjects => SceneManager.activeScene;

        internal static void Reset()
        {
            foreach (GameObject g in Objects)
            {
                foreach (Component c in g.components) c.destroyed = true;
                g.destroyed = true;
            }
            Objects.Clear(); objectSet.Clear(); roots.Clear(); behaviours.Clear(); behaviourSet.Clear();
            coroutines.Clear(); destroyQueue.Clear(); buildDepth = 0; InFrame = false;
        }

        // ---- registry ----
        internal static void Register(GameObject go)
        {
            if (objectSet.Add(go)) Objects.Add(go);
            if (go.tr.parentTr == null) roots.Add(go.tr);
        }
        internal static void RootsChanged(Transform t, bool isRoot)
        {
            roots.Remove(t);
            if (isRoot && !t.destroyed) roots.Add(t);
        }
        internal static int RootIndex(Transform t) => roots.Where(r => r.go.sceneRef == t.go.sceneRef).ToList().IndexOf(t);
        internal static void SetRootIndex(Transform t, int index)
        {
            List<Transform> same = roots.Where(r => r.go.sceneRef == t.go.sceneRef && r != t).ToList();
            index = Math.Max(0, Math.Min(index, same.Count));
            roots.Remove(t);
            int at = index < same.Count ? roots.IndexOf(same[index]) : (same.Count > 0 ? roots.IndexOf(same[same.Count - 1]) + 1 : roots.Count);
            roots.Insert(at, t);
        }
        internal static IEnumerable<GameObject> RootObjects(Scene s) => roots.Where(r => r.go.sceneRef == s).Select(r => r.go);
        internal static IEnumerable<GameObject> AllRoots => roots.Select(r => r.go);

        internal static void Track(MonoBehaviour b) { if (behaviourSet.Add(b)) behaviours.Add(b); }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            void Walk(GameObject g)
            {
                if (g.destroyed || (!includeInactive && !g.activeInHierarchy)) return;
                if (type.IsInstanceOfType(g)) result.Add(g);
                foreach (Component c in g.components)
                    if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabledFlag)) result.Add(c);
                foreach (Transform ch in g.tr.children.ToArray()) Walk(ch.go);
            }
            foreach (Transform r in roots.ToArray()) Walk(r.go);
            return result;
        }

        /// <summary>Re-checks activation (Awake, OnEnable, OnDisable) for a GameObject and everything under it.</summary>
        internal static void RefreshTree(GameObject go)
        {
            if (Building || go.destroyed) return;
            foreach (Component c in go.components.ToArray()) if (!c.destroyed) c.RefreshState();
            foreach (Transform ch in go.tr.children.ToArray()) RefreshTree(ch.go);
        }

        /// <summary>Runs body with wake-ups held back, then wakes the given roots (scene build, Instantiate).</summary>
        internal static void BuildThenWake(Action body, Func<IEnumerable<GameObject>> toWake)
        {
            buildDepth++;
            try { body(); }
            finally { buildDepth--; }
            if (!Building) foreach (GameObject g in toWake().ToArray()) RefreshTree(g);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            obj.destroyQueued = true;
            destroyQueue.Add((obj, Time.timeAsDouble + Math.Max(0, t)));
            if (!InFrame && t <= 0) { } // processed at the end of the next frame, as in Unity
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    var all = new List<GameObject>();
                    void Collect(GameObject g) { all.Add(g); foreach (Transform ch in g.tr.children.ToArray()) Collect(ch.go); }
                    Collect(go);
                    foreach (GameObject g in all)
                        foreach (Component c in g.components.ToArray()) if (!c.destroyed) c.OnRemoved();
                    if (go.tr.parentTr != null) go.tr.parentTr.children.Remove(go.tr);
                    roots.Remove(go.tr);
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.components) { c.OnEngineDestroy(); if (c is MonoBehaviour b) { behaviourSet.Remove(b); } }
                        g.OnEngineDestroy();
                        if (objectSet.Remove(g)) Objects.Remove(g);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component comp:
                    comp.OnRemoved();
                    comp.go?.components.Remove(comp);
                    comp.OnEngineDestroy();
                    if (comp is MonoBehaviour mb) behaviourSet.Remove(mb);
                    break;
                case ScriptableObject so:
                    Messages.Send(so, "OnDisable");
                    Messages.Send(so, "OnDestroy");
                    so.OnEngineDestroy();
                    break;
                default:
                    obj.OnEngineDestroy();
                    break;
            }
        }

        static void ProcessDestroys()
        {
            double now = Time.timeAsDouble;
            var due = destroyQueue.Where(d => d.due <= now).ToList();
            destroyQueue.RemoveAll(d => d.due <= now);
            foreach (var d in due) DestroyNow(d.obj);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // Unity logs an error and starts nothing when the owner's GameObject is inactive. This
            // stub has no such check: it runs the routine at once up to its first yield, and
            // RunCoroutines stops it only on its next pass.
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c) { c.done = true; coroutines.Remove(c); }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner).ToList()) StopCoroutine(c);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.atEndOfFrame) return endOfFrame && Time.frameCount >= c.resumeFrame;
            if (endOfFrame) return false;
            switch (c.waitFor)
            {
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case WaitForSeconds _: return Time.timeAsDouble >= c.resumeTime;
                default: return Time.frameCount >= c.resumeFrame;
            }
        }

        /// <summary>Runs a coroutine until its next yield, following nested IEnumerators.</summary>
        static void Step(Coroutine c)
        {
            c.waitFor = null; c.atEndOfFrame = false;
            while (!c.done)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.owner); Finish(c); return; }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); continue; }
                object y = top.Current;
                switch (y)
                {
                    case null:
                        c.resumeFrame = Time.frameCount + 1; return;
                    case WaitForSeconds w:
                        c.waitFor = w; c.resumeTime = Time.timeAsDouble + w.seconds; return;
                    case WaitForEndOfFrame _:
                        c.atEndOfFrame = true; c.resumeFrame = phase == Phase.EndOfFrame || !InFrame ? Time.frameCount + 1 : Time.frameCount; return;
                    case Coroutine other:
                        if (other.done) continue;
                        c.waitFor = other; return;
                    case AsyncOperation op:
                        if (op.isDone) { c.resumeFrame = Time.frameCount + 1; return; }
                        c.waitFor = op; return;
                    case IEnumerator nested:
                        c.stack.Push(nested); continue;
                    // Every other yielded value resumes on the next frame here, WaitForFixedUpdate
                    // included. Unity instead resumes a WaitForFixedUpdate after the next
                    // FixedUpdate step.
                    default:
                        c.resumeFrame = Time.frameCount + 1; return;
                }
            }
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { StopCoroutine(c); continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
        }

        // ---- the frame ----
        enum Phase { Idle, Update, Coroutines, LateUpdate, EndOfFrame }
        static Phase phase;

        static MonoBehaviour[] Live() => behaviours.Where(b => b.live && !b.destroyed).ToArray();

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                MonoBehaviour[] pending = behaviours.Where(b => b.live && !b.destroyed && !b.started).ToArray();
                if (pending.Length == 0) return;
                foreach (MonoBehaviour b in pending)
                {
                    if (b.started || !b.live || b.destroyed) continue;
                    b.started = true;
                    object r = Messages.Send(b, "Start");
                    if (r is IEnumerator e && b.gameObject.activeInHierarchy) StartCoroutine(b, e);
                }
            }
        }

        static void SendAll(string message)
        {
            foreach (MonoBehaviour b in Live())
                if (b.live && !b.destroyed && b.started && Messages.Find(b.GetType(), message, 0) != null) Messages.Send(b, message);
        }

        internal static void Frame()
        {
            InFrame = true;
            try
            {
                Time.Advance();
                Input.BeginFrame();
                phase = Phase.Update;
                RunStarts();
                // FixedUpdate is sent exactly once per frame here, just before Update. Unity runs
                // it zero or more times per frame on a fixed timestep that does not follow the
                // frame rate.
                SendAll("FixedUpdate");
                SendAll("Update");
                phase = Phase.Coroutines;
                RunCoroutines(false);
                phase = Phase.LateUpdate;
                SendAll("LateUpdate");
                Canvas.ForceUpdateCanvases();
                phase = Phase.EndOfFrame;
                RunCoroutines(true);
                ProcessDestroys();
                SceneManager.ProcessPending();
                behaviours.RemoveAll(b => b.destroyed || !behaviourSet.Contains(b));
            }
            finally
            {
                phase = Phase.Idle;
                InFrame = false;
                Input.EndFrame();
            }
        }

        /// <summary>Sends an application message (OnApplicationQuit, OnApplicationFocus...) to every live behaviour.</summary>
        internal static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour b in behaviours.Where(b => !b.destroyed).ToArray())
                if (Messages.Find(b.GetType(), message, args.Length) != null) Messages.Send(b, message, args);
        }

        // ---- start-up hooks ----
        internal static void RunHooks(IEnumerable<Assembly> assemblies, params RuntimeInitializeLoadType[] types)
        {
            foreach (RuntimeInitializeLoadType type in types)
                foreach (Assembly asm in assemblies)
                {
                    Type[] ts;
                    try { ts = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
                    foreach (Type t in ts)
                    {
                        if (t.ContainsGenericParameters) continue;
                        foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                            if (a == null || a.loadType != type || m.GetParameters().Length != 0 || m.ContainsGenericParameters) continue;
                            try { m.Invoke(null, null); }
                            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                        }
                    }
                }
        }
    }

}
