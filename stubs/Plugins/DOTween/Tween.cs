// Stands in for DOTween's Tween (with its TweenExtensions members) as driven by a DOTweenPath: a playhead in seconds that
// DOTween's update loop moves each frame by Time.deltaTime * timeScale, forwards or backwards.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        private readonly DOTweenPath path;
        public float timeScale = 1f;
        public float position { get; private set; }
        internal bool started;
        private bool playing, backwards, complete, hasOrigin;
        private Vector3 origin;

        internal Tween(DOTweenPath path) { this.path = path; }

        public float Duration(bool includeLoops = true) { return Mathf.Max(0f, path.duration); }
        /// <summary>A tween lives as long as its path component.</summary>
        public bool IsActive() { return path != null; }
        public bool IsPlaying() { return playing; }
        public bool IsBackwards() { return backwards; }
        public float ElapsedPercentage(bool includeLoops = true)
        {
            float d = Duration();
            return d > 0f ? position / d : (complete ? 1f : 0f);
        }

        public void Play()
        {
            started = true;
            if (playing || (backwards ? position <= 0f : complete)) return;
            playing = true;
            DOTweenUpdater.Add(this);
        }

        public void PlayBackwards() { backwards = true; complete = false; Play(); }
        public void Pause() { playing = false; }

        public void Restart()
        {
            backwards = false;
            Rewind();
            Play();
        }

        public void Rewind()
        {
            bool moved = position > 0f || complete;
            playing = false;
            complete = false;
            MoveTo(0f);
            if (moved) path.onRewind.Invoke();
        }

        /// <summary>Jumps to a time (seconds) without raising the path's events; plays from there when asked.</summary>
        public void Goto(float to, bool andPlay = false)
        {
            float d = Duration();
            MoveTo(Mathf.Clamp(to, 0f, d));
            complete = !backwards && position >= d;
            playing = false;
            if (andPlay) Play();
        }

        /// <summary>Jumps to the end and raises onComplete, unless already complete.</summary>
        public void Complete()
        {
            if (complete) return;
            started = true;
            playing = false;
            MoveTo(Duration());
            complete = true;
            path.onStepComplete.Invoke();
            path.onComplete.Invoke();
        }

        /// <summary>One frame of DOTween's update loop; false once the tween stopped playing.</summary>
        internal bool Tick(float deltaTime)
        {
            if (!playing || path == null) return false;
            float d = Duration();
            float next = position + (backwards ? -deltaTime : deltaTime) * timeScale;
            if (!backwards && next >= d)
            {
                MoveTo(d);
                playing = false;
                complete = true;
                path.onStepComplete.Invoke();
                path.onComplete.Invoke();
            }
            else if (backwards && next <= 0f)
            {
                MoveTo(0f);
                playing = false;
                path.onStepComplete.Invoke();
                path.onRewind.Invoke();
            }
            else MoveTo(next);
            return playing;
        }

        /// <summary>Sets the playhead and puts the object at that point of the waypoint polyline (by length).</summary>
        private void MoveTo(float seconds)
        {
            position = seconds;
            if (path == null || path.wps == null || path.wps.Count == 0) return;
            if (!hasOrigin) { origin = path.transform.position; hasOrigin = true; }
            List<Vector3> pts = new List<Vector3> { origin };
            pts.AddRange(path.wps);
            float total = 0f;
            for (int i = 1; i < pts.Count; i++) total += Vector3.Distance(pts[i - 1], pts[i]);
            float d = Duration();
            float along = (d > 0f ? seconds / d : 1f) * total;
            Vector3 at = pts[pts.Count - 1];
            for (int i = 1; i < pts.Count; i++)
            {
                float seg = Vector3.Distance(pts[i - 1], pts[i]);
                if (along <= seg && seg > 0f) { at = Vector3.Lerp(pts[i - 1], pts[i], along / seg); break; }
                along -= seg;
            }
            path.transform.position = at;
        }
    }

    /// <summary>DOTween's own update loop: a hidden, scene-surviving object that advances every playing tween each frame,
    /// whether or not the tween's object is active (as DOTween does).</summary>
    internal class DOTweenUpdater : MonoBehaviour
    {
        private static DOTweenUpdater instance;
        private static readonly List<Tween> playing = new List<Tween>();

        internal static void Add(Tween t)
        {
            // A host that clears the whole world (tests) leaves no updater behind; tweens of that world go with it.
            if (instance == null || FindObjectOfType<DOTweenUpdater>(true) != instance)
            {
                playing.Clear();
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenUpdater>();
            }
            if (!playing.Contains(t)) playing.Add(t);
        }

        private void Update()
        {
            foreach (Tween t in playing.ToArray())
            {
                if (!t.Tick(Time.deltaTime)) playing.Remove(t);
            }
        }
    }
}
