// Stand-in for UnityEngine.UI.GraphicRaycaster and CanvasScaler. The raycaster hit-tests the active raycast-target
// Graphics of its Canvas against the pointer's screen position, front-most (last drawn) first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public bool ignoreReversedGraphics { get; set; } = true;

        private Canvas canvas => GetComponent<Canvas>();
        public override Camera eventCamera
        {
            get
            {
                Canvas c = canvas;
                // For a world-space canvas with no camera this returns null, where Unity's
                // raycaster falls back to Camera.main.
                return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null) ? null : c.worldCamera;
            }
        }
        public override int sortOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? SortingOrderOf(canvas) : base.sortOrderPriority;

        /// <summary>A nested canvas draws with its parent's order unless it overrides sorting.</summary>
        internal static int SortingOrderOf(Canvas c)
        {
            for (Canvas k = c; k != null; )
            {
                if (k.overrideSorting || k.transform.parent == null) return k.sortingOrder;
                Canvas up = null;
                foreach (Canvas p in k.transform.parent.GetComponentsInParent<Canvas>()) if (p.isActiveAndEnabled) { up = p; break; }
                if (up == null) return k.sortingOrder;
                k = up;
            }
            return 0;
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            if (c == null || !c.isActiveAndEnabled) return;
            var hits = new List<(Graphic g, int depth)>();
            int depth = 0;
            Canvas root = c.rootCanvas != null ? c.rootCanvas : c;
            Collect(root.transform, c, eventData.position, hits, ref depth);
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            int order = SortingOrderOf(c);
            foreach (var h in hits)
            {
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = h.g.gameObject, module = this, distance = 0f, screenPosition = eventData.position,
                    index = resultAppendList.Count, depth = h.depth, sortingLayer = 0, sortingOrder = order,
                    worldPosition = new Vector3(eventData.position.x, eventData.position.y, 0f), worldNormal = Vector3.back,
                });
            }
        }

        // Draw order is hierarchy order from the root canvas: parents before children, earlier siblings before later ones.
        private void Collect(Transform t, Canvas c, Vector2 sp, List<(Graphic, int)> hits, ref int depth)
        {
            if (!t.gameObject.activeInHierarchy) return;
            // Walks the hierarchy from the root canvas instead of Unity's graphic registry, and
            // depth is a running count of active graphics in this walk rather than the
            // CanvasRenderer's absolute depth; non-target graphics still use up a number, so
            // depths can have gaps.
            foreach (Graphic g in t.GetComponents<Graphic>())
            {
                if (!g.isActiveAndEnabled) continue;
                int d = depth++;
                if (!g.raycastTarget || g.canvas != c) continue;
                if (!ScreenRect.Contains(g.rectTransform, sp, g.raycastPadding)) continue;
                // A graphic turned away from the screen is reversed; a mirrored one (negative scale) still faces it.
                if (ignoreReversedGraphics && Vector3.Dot(Vector3.forward, g.transform.forward) <= 0f) continue;
                if (g.Raycast(sp, eventCamera)) hits.Add((g, d));
            }
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), c, sp, hits, ref depth);
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; } = ScreenMatchMode.MatchWidthOrHeight;
        public float matchWidthOrHeight { get; set; }

        protected override void OnEnable() { base.OnEnable(); Handle(); }
        protected virtual void Update() => Handle();

        /// <summary>Sets the root canvas's scale factor from the screen size, as Unity's scaler does each frame.</summary>
        protected virtual void Handle()
        {
            Canvas c = GetComponent<Canvas>();
            if (c == null || !c.isRootCanvas) return;
            // ConstantPhysicalSize also keeps scaleFactor here; Unity computes that mode's factor
            // from the screen DPI.
            float factor = scaleFactor;
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize && referenceResolution.x > 0f && referenceResolution.y > 0f)
            {
                float w = Screen.width / referenceResolution.x, h = Screen.height / referenceResolution.y;
                switch (screenMatchMode)
                {
                    case ScreenMatchMode.Expand: factor = Mathf.Min(w, h); break;
                    case ScreenMatchMode.Shrink: factor = Mathf.Max(w, h); break;
                    default:
                        float lw = Mathf.Log(w, 2f), lh = Mathf.Log(h, 2f);
                        factor = Mathf.Pow(2f, Mathf.Lerp(lw, lh, matchWidthOrHeight));
                        break;
                }
            }
            if (c.scaleFactor != factor) c.scaleFactor = factor;
        }
    }
}
