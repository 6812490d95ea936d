// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Image, RawImage and RectMask2D: they keep their state; hit
// tests (Raycast) use the rect in screen pixels, parent CanvasGroups, RectMask2D clipping and Image's alpha threshold.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A graphic or mask that can refuse a screen point (Unity's ICanvasRaycastFilter for UI components).</summary>
    internal interface IRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

    internal static class ScreenRect
    {
        /// <summary>The rect's screen-pixel bounds (RectTransform world corners are screen pixels on an overlay canvas).</summary>
        internal static Rect Of(RectTransform rt)
        {
            var c = new Vector3[4];
            rt.GetWorldCorners(c);
            // Takes the axis-aligned box around the bottom-left and top-right corners, so a
            // rotated rect hits across its whole bounding box; Unity's hit test checks the point
            // in the rect's own local space.
            float xMin = Mathf.Min(c[0].x, c[2].x), xMax = Mathf.Max(c[0].x, c[2].x);
            float yMin = Mathf.Min(c[0].y, c[2].y), yMax = Mathf.Max(c[0].y, c[2].y);
            return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
        }
        internal static bool Contains(RectTransform rt, Vector2 sp) => rt != null && Of(rt).Contains(sp);

        /// <summary>Containment with padding (left, bottom, right, top) in the rect's units; negative values grow the area.</summary>
        internal static bool Contains(RectTransform rt, Vector2 sp, Vector4 padding)
        {
            if (rt == null) return false;
            Rect r = Of(rt);
            Vector3 s = rt.lossyScale;
            return Rect.MinMaxRect(r.xMin + padding.x * s.x, r.yMin + padding.y * s.y, r.xMax - padding.z * s.x, r.yMax - padding.w * s.y).Contains(sp);
        }
    }

    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public Vector4 raycastPadding { get; set; }
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set => m_Material = value; }
        /// <summary>
        /// Null in this stub, so material is null unless one is assigned; Unity's Graphic returns
        /// the default UI canvas material here.
        /// </summary>
        public virtual Material defaultMaterial => null;
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The nearest active, enabled Canvas above (or on) this object.</summary>
        public Canvas canvas
        {
            get
            {
                foreach (Canvas c in GetComponentsInParent<Canvas>())
                    if (c.isActiveAndEnabled) return c;
                return null;
            }
        }

        /// <summary>Selectable tints and Toggle fades go to the CanvasRenderer colour, leaving <see cref="color"/> as set.</summary>
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null) m_CanvasRenderer = GetComponent<CanvasRenderer>();
                if (m_CanvasRenderer == null) m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                return m_CanvasRenderer;
            }
        }
        private CanvasRenderer m_CanvasRenderer;
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        /// <summary>
        /// Applies the colour at once and ignores duration and ignoreTimeScale, where Unity tweens
        /// the CanvasRenderer colour over the duration; CrossFadeAlpha below likewise sets the
        /// alpha immediately.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            Color c = canvasRenderer.GetColor();
            if (useRGB) { c.r = targetColor.r; c.g = targetColor.g; c.b = targetColor.b; }
            if (useAlpha) c.a = targetColor.a;
            canvasRenderer.SetColor(c);
        }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);

        public virtual void SetNativeSize() { }
        public virtual void SetLayoutDirty() => LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        /// <summary>
        /// Only marks layout here; Unity's SetAllDirty also marks vertices and material for
        /// rebuild.
        /// </summary>
        public virtual void SetAllDirty() => SetLayoutDirty();

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
        protected override void OnDisable() { SetLayoutDirty(); base.OnDisable(); }

        /// <summary>Whether a point inside the rect hits: parent filters (masks, image alpha) and CanvasGroups may refuse it.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            bool ignoreParentGroups = false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (Component comp in t.GetComponents<Component>())
                {
                    if (comp is Canvas cv && cv.overrideSorting) stop = true;
                    if (comp is CanvasGroup g)
                    {
                        if (!g.enabled || ignoreParentGroups) continue;
                        if (g.ignoreParentGroups) ignoreParentGroups = true;
                        if (!g.blocksRaycasts) return false;
                    }
                    else if (comp is IRaycastFilter f && (!(comp is Behaviour b) || b.isActiveAndEnabled))
                    {
                        if (!f.IsRaycastLocationValid(sp, eventCamera)) return false;
                    }
                }
                if (stop) break;
            }
            return true;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic, ILayoutElement, IRaycastFilter
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum Origin360 { Bottom, Right, Top, Left }

        [SerializeField] private Sprite m_Sprite;
        private Sprite m_OverrideSprite;
        private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetLayoutDirty(); } }
        public Sprite overrideSprite { get => activeSprite; set { m_OverrideSprite = value; SetLayoutDirty(); } }
        private Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;
        public Type type { get; set; } = Type.Simple;
        public bool preserveAspect { get; set; }
        public bool fillCenter { get; set; } = true;
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public float pixelsPerUnitMultiplier { get; set; } = 1f;
        public float alphaHitTestMinimumThreshold { get; set; }

        /// <summary>Sprite pixels per UI unit (the canvas reference is 100 pixels per unit).</summary>
        public float pixelsPerUnit => (activeSprite != null ? activeSprite.pixelsPerUnit : 100f) / 100f * Mathf.Max(0.01f, pixelsPerUnitMultiplier);

        public override void SetNativeSize()
        {
            Sprite s = activeSprite;
            if (s == null) return;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width / pixelsPerUnit, s.rect.height / pixelsPerUnit);
            SetLayoutDirty();
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        public virtual float minHeight => 0f;
        public virtual float preferredWidth => PreferredAlong(0);
        public virtual float preferredHeight => PreferredAlong(1);
        public virtual float flexibleWidth => -1f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
        private float PreferredAlong(int axis)
        {
            Sprite s = activeSprite;
            if (s == null) return 0f;
            if (type == Type.Sliced || type == Type.Tiled)
            {
                Vector4 b = s.border;
                return (axis == 0 ? b.x + b.z : b.y + b.w) / pixelsPerUnit;
            }
            return (axis == 0 ? s.rect.width : s.rect.height) / pixelsPerUnit;
        }

        /// <summary>With a threshold set, the sprite's pixel alpha under the point must reach it (Simple mapping).</summary>
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            if (alphaHitTestMinimumThreshold <= 0f) return true;
            if (alphaHitTestMinimumThreshold > 1f) return false;
            Sprite s = activeSprite;
            if (s == null || s.texture == null) return true;
            Rect r = ScreenRect.Of(rectTransform);
            if (r.width <= 0f || r.height <= 0f) return false;
            float u = (sp.x - r.xMin) / r.width, v = (sp.y - r.yMin) / r.height;
            Rect tr = s.textureRect;
            try
            {
                // Point-samples one texel with GetPixel, while Unity samples bilinearly and maps
                // Sliced and Tiled images through their borders, so hits can differ near texel
                // edges and on those image types.
                Color c = s.texture.GetPixel(Mathf.FloorToInt(tr.x + u * tr.width), Mathf.FloorToInt(tr.y + v * tr.height));
                return c.a >= alphaHitTestMinimumThreshold;
            }
            catch (UnityException e) { Debug.LogError(e.Message); return true; }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetLayoutDirty(); } }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public override void SetNativeSize()
        {
            if (m_Texture == null) return;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            // The size stays fractional here; Unity rounds each side to whole pixels.
            rt.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
        }
    }

    /// <summary>Clips hits (and, for the host's screen dump, visibility) of its children to its rect.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour, IRaycastFilter
    {
        public Vector4 padding { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return true;
            Rect r = ScreenRect.Of(rectTransform);
            // Padding is subtracted in screen pixels without the rect's scale, unlike the padded
            // ScreenRect.Contains overload; Unity applies RectMask2D padding in the rect's local
            // units.
            r = Rect.MinMaxRect(r.xMin + padding.x, r.yMin + padding.y, r.xMax - padding.z, r.yMax - padding.w);
            return r.Contains(sp);
        }
    }
}
