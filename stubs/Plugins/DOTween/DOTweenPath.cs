// Stands in for DOTween Pro's DOTweenPath component: a walk along waypoints over `duration` seconds, played forwards or
// backwards by its Tween, raising onComplete at the end and onRewind back at the start.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public class DOTweenPath : MonoBehaviour
    {
        public float duration = 1f;
        public bool autoPlay = true;
        /// <summary>Points after the object's own position (its position when the path is first moved).</summary>
        public List<Vector3> wps = new List<Vector3>();
        public Tween tween;

        public UnityEvent onComplete = new UnityEvent();
        public UnityEvent onRewind = new UnityEvent();
        public UnityEvent onStepComplete = new UnityEvent();

        private void Awake() { tween = new Tween(this); }

        private void Start()
        {
            if (autoPlay && !tween.started) tween.Play();
        }

        public void DOPlay() { tween?.Play(); }
        public void DOPlayBackwards() { tween?.PlayBackwards(); }
        public void DORestart() { tween?.Restart(); }
        public void DORewind() { tween?.Rewind(); }
        public void DOComplete() { tween?.Complete(); }
    }
}
