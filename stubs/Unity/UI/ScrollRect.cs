// Stand-in for UnityEngine.UI.ScrollRect: the content moves under the viewport by drag, wheel, normalized position or
// scrollbar; it is kept inside the viewport (Clamped/Elastic, Elastic settling at once) and reports onValueChanged.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content, m_Viewport;
        [SerializeField] private Scrollbar m_HorizontalScrollbar, m_VerticalScrollbar;
        public bool horizontal = true, vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public float scrollSensitivity = 1f;
        public ScrollbarVisibility horizontalScrollbarVisibility, verticalScrollbarVisibility;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        /// <summary>
        /// Nothing here sets this from drag speed, so a released drag does not glide; Unity's
        /// ScrollRect keeps moving the content with inertia and decelerationRate.
        /// </summary>
        public Vector2 velocity { get; set; }

        private bool m_Dragging;
        private Vector2 m_PointerStart, m_ContentStart;
        private Rect m_ViewBounds, m_ContentBounds;
        private Vector2 m_PrevPosition;
        private bool m_HasPrev;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;
        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set { Listen(m_VerticalScrollbar, SetVerticalNormalizedPosition, false); m_VerticalScrollbar = value; Listen(value, SetVerticalNormalizedPosition, isActiveAndEnabled); }
        }
        private static void Listen(Scrollbar bar, UnityAction<float> call, bool on)
        {
            if (bar == null) return;
            bar.onValueChanged.RemoveListener(call);
            if (on) bar.onValueChanged.AddListener(call);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Listen(m_HorizontalScrollbar, SetHorizontalNormalizedPosition, true);
            Listen(m_VerticalScrollbar, SetVerticalNormalizedPosition, true);
        }
        protected override void OnDisable()
        {
            Listen(m_HorizontalScrollbar, SetHorizontalNormalizedPosition, false);
            Listen(m_VerticalScrollbar, SetVerticalNormalizedPosition, false);
            m_Dragging = false;
            velocity = Vector2.zero;
            base.OnDisable();
        }

        public virtual void StopMovement() => velocity = Vector2.zero;

        // Screen pixels per content unit (the canvas scale), so screen deltas become anchoredPosition deltas.
        private Vector2 Scale()
        {
            Rect r = ScreenRect.Of(m_Content);
            Rect l = m_Content.rect;
            return new Vector2(l.width > 0f ? r.width / l.width : 1f, l.height > 0f ? r.height / l.height : 1f);
        }

        /// <summary>View and content bounds in screen pixels; content smaller than the view is widened about its pivot.</summary>
        protected void UpdateBounds()
        {
            if (m_Content == null) return;
            m_ViewBounds = ScreenRect.Of(viewRect);
            Rect c = ScreenRect.Of(m_Content);
            Vector2 min = c.min, max = c.max, pivot = m_Content.pivot;
            for (int a = 0; a < 2; a++)
            {
                float excess = m_ViewBounds.size[a] - c.size[a];
                if (excess > 0f) { min[a] -= excess * pivot[a]; max[a] += excess * (1f - pivot[a]); }
            }
            m_ContentBounds = Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }

        // Offset (screen pixels) that brings the content, moved by delta, back inside the view.
        private Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (movementType == MovementType.Unrestricted) return offset;
            Vector2 min = m_ContentBounds.min + delta, max = m_ContentBounds.max + delta;
            if (horizontal)
            {
                if (min.x > m_ViewBounds.xMin) offset.x = m_ViewBounds.xMin - min.x;
                else if (max.x < m_ViewBounds.xMax) offset.x = m_ViewBounds.xMax - max.x;
            }
            if (vertical)
            {
                if (max.y < m_ViewBounds.yMax) offset.y = m_ViewBounds.yMax - max.y;
                else if (min.y > m_ViewBounds.yMin) offset.y = m_ViewBounds.yMin - min.y;
            }
            return offset;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!horizontal) position.x = m_Content.anchoredPosition.x;
            if (!vertical) position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition) { m_Content.anchoredPosition = position; UpdateBounds(); }
        }

        // Moves the content by a screen-pixel delta, clamped unless unrestricted.
        private void MoveContent(Vector2 from, Vector2 screenDelta)
        {
            Vector2 s = Scale(), cur = m_Content.anchoredPosition;
            Vector2 move = (from - cur) * s + screenDelta;
            // Elastic content is held inside the view during a drag or wheel step too, while Unity
            // lets Elastic content overshoot and then eases it back.
            move += CalculateOffset(move);
            SetContentAnchoredPosition(cur + new Vector2(move.x / s.x, move.y / s.y));
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            LayoutRebuilder.RebuildRootOf(m_Content);
            UpdateBounds();
            Vector2 delta = data.scrollDelta;
            delta.y *= -1f;
            if (vertical && !horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0f; }
            if (horizontal && !vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0f; }
            Vector2 s = Scale();
            Vector2 start = m_Content.anchoredPosition;
            MoveContent(start, new Vector2(delta.x * s.x, delta.y * s.y) * scrollSensitivity);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            velocity = Vector2.zero;
        }
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            LayoutRebuilder.RebuildRootOf(m_Content);
            UpdateBounds();
            m_PointerStart = eventData.position;
            m_ContentStart = m_Content.anchoredPosition;
            m_Dragging = true;
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            UpdateBounds();
            MoveContent(m_ContentStart, eventData.position - m_PointerStart);
        }
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            LayoutRebuilder.RebuildRootOf(m_Content);
            UpdateBounds();
            if (!m_Dragging)
            {
                Vector2 offset = CalculateOffset(Vector2.zero);
                if (offset != Vector2.zero)
                {
                    Vector2 s = Scale();
                    SetContentAnchoredPosition(m_Content.anchoredPosition + new Vector2(offset.x / s.x, offset.y / s.y));
                }
            }
            UpdateScrollbars();
            Vector2 pos = m_Content.anchoredPosition;
            // This fires only when the anchored position changes; Unity also fires onValueChanged
            // when the view or content bounds change.
            if (!m_HasPrev || pos != m_PrevPosition)
            {
                if (m_HasPrev) onValueChanged.Invoke(normalizedPosition);
                m_PrevPosition = pos;
                m_HasPrev = true;
            }
        }

        private void UpdateScrollbars()
        {
            for (int a = 0; a < 2; a++)
            {
                Scrollbar bar = a == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar;
                ScrollbarVisibility vis = a == 0 ? horizontalScrollbarVisibility : verticalScrollbarVisibility;
                bool needed = m_ContentBounds.size[a] > m_ViewBounds.size[a] + 0.01f;
                if (bar == null) continue;
                // AutoHideAndExpandViewport only hides the bar here; Unity also widens the
                // viewport into the space the bar leaves.
                if (vis != ScrollbarVisibility.Permanent && bar.gameObject.activeSelf != needed) bar.gameObject.SetActive(needed);
                if (m_ContentBounds.size[a] > 0f)
                    bar.size = Mathf.Clamp01((m_ViewBounds.size[a] - Mathf.Abs(CalculateOffset(Vector2.zero)[a])) / m_ContentBounds.size[a]);
                else bar.size = 1f;
                bar.SetValueWithoutNotify(GetNormalizedPosition(a));
            }
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }
        private void SetHorizontalNormalizedPosition(float value) => SetNormalizedPosition(value, 0);
        private void SetVerticalNormalizedPosition(float value) => SetNormalizedPosition(value, 1);

        private float GetNormalizedPosition(int axis)
        {
            if (m_Content == null) return 0f;
            UpdateBounds();
            float content = m_ContentBounds.size[axis], view = m_ViewBounds.size[axis];
            float cMin = m_ContentBounds.min[axis], vMin = m_ViewBounds.min[axis];
            if (content <= view || Mathf.Approximately(content, view)) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / (content - view);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            UpdateBounds();
            float hidden = m_ContentBounds.size[axis] - m_ViewBounds.size[axis];
            float wantMin = m_ViewBounds.min[axis] - value * hidden;
            float shift = wantMin - m_ContentBounds.min[axis];
            float s = Scale()[axis];
            Vector2 pos = m_Content.anchoredPosition;
            float next = pos[axis] + shift / s;
            if (movementType == MovementType.Unrestricted || Mathf.Abs(pos[axis] - next) > 0.01f)
            {
                pos[axis] = next;
                m_Content.anchoredPosition = pos;
                velocity = Vector2.zero;
                UpdateBounds();
            }
        }
    }
}
