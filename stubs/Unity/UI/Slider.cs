// Stand-in for UnityEngine.UI.Slider and Scrollbar: values with or without notification, pointer/drag input along
// their axis, and the fill/handle rects re-anchored to show the value.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's Slider, there is no OnMove, so arrow keys and gamepad do not step the value.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private RectTransform m_FillRect, m_HandleRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();
        private Vector2 m_Offset;

        public RectTransform fillRect { get => m_FillRect; set { m_FillRect = value; UpdateVisuals(); } }
        public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }
        public Direction direction { get => m_Direction; set { m_Direction = value; UpdateVisuals(); } }
        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value, true); UpdateVisuals(); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value, true); UpdateVisuals(); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value, true); UpdateVisuals(); } }
        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private int axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;
        private bool reverseValue => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        protected override void OnEnable() { base.OnEnable(); Set(m_Value, false); UpdateVisuals(); }

        private float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = ClampValue(input);
            if (m_Value == v) return;
            m_Value = v;
            UpdateVisuals();
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        private void UpdateVisuals()
        {
            float nv = reverseValue ? 1f - normalizedValue : normalizedValue;
            if (m_FillRect != null)
            {
                Vector2 min = Vector2.zero, max = Vector2.one;
                if (m_FillRect.GetComponent<Image>() is Image img && img != null && img.type == Image.Type.Filled) img.fillAmount = normalizedValue;
                else if (reverseValue) min[axis] = 1f - normalizedValue;
                else max[axis] = normalizedValue;
                m_FillRect.anchorMin = min;
                m_FillRect.anchorMax = max;
            }
            if (m_HandleRect != null)
            {
                Vector2 min = Vector2.zero, max = Vector2.one;
                min[axis] = max[axis] = nv;
                m_HandleRect.anchorMin = min;
                m_HandleRect.anchorMax = max;
            }
        }

        private RectTransform clickRect =>
            m_HandleRect != null && m_HandleRect.parent is RectTransform h ? h : m_FillRect != null && m_FillRect.parent is RectTransform f ? f : null;

        private void UpdateDrag(PointerEventData eventData)
        {
            RectTransform area = clickRect;
            if (area == null) return;
            Rect r = ScreenRect.Of(area);
            float size = axis == 0 ? r.width : r.height;
            if (size <= 0f) return;
            Vector2 p = eventData.position - m_Offset;
            float val = Mathf.Clamp01(((axis == 0 ? p.x : p.y) - (axis == 0 ? r.xMin : r.yMin)) / size);
            normalizedValue = reverseValue ? 1f - val : val;
        }

        private bool MayDrag(PointerEventData e) => IsActive() && IsInteractable() && e.button == PointerEventData.InputButton.Left;

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            base.OnPointerDown(eventData);
            m_Offset = Vector2.zero;
            if (m_HandleRect != null && ScreenRect.Contains(m_HandleRect, eventData.position))
                m_Offset = eventData.position - ScreenRect.Of(m_HandleRect).center;
            else UpdateDrag(eventData);
        }
        public virtual void OnDrag(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData); }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
    }

    /// <summary>
    /// Unlike Unity's Scrollbar, there is no OnMove and no public numberOfSteps. The step count
    /// exists only as the serialized field.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_Value, m_Size = 0.2f;
        [SerializeField] private int m_NumberOfSteps;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();
        private Vector2 m_Offset;

        public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }
        public Direction direction { get => m_Direction; set { m_Direction = value; UpdateVisuals(); } }
        public float value
        {
            get => m_NumberOfSteps > 1 ? Mathf.Round(m_Value * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1) : m_Value;
            set => Set(value, true);
        }
        public float size { get => m_Size; set { m_Size = Mathf.Clamp01(value); UpdateVisuals(); } }
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private int axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;
        private bool reverseValue => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        protected override void OnEnable() { base.OnEnable(); Set(m_Value, false); UpdateVisuals(); }

        private void Set(float input, bool sendCallback)
        {
            float before = value;
            m_Value = input;
            if (before == value) return;
            UpdateVisuals();
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }

        private void UpdateVisuals()
        {
            if (m_HandleRect == null) return;
            Vector2 min = Vector2.zero, max = Vector2.one;
            float movement = Mathf.Clamp01(value) * (1f - size);
            if (reverseValue) { min[axis] = 1f - movement - size; max[axis] = 1f - movement; }
            else { min[axis] = movement; max[axis] = movement + size; }
            m_HandleRect.anchorMin = min;
            m_HandleRect.anchorMax = max;
        }

        private bool MayDrag(PointerEventData e) => IsActive() && IsInteractable() && e.button == PointerEventData.InputButton.Left;

        private void UpdateDrag(PointerEventData eventData)
        {
            if (m_HandleRect == null || !(m_HandleRect.parent is RectTransform container)) return;
            Rect r = ScreenRect.Of(container);
            float parentSize = axis == 0 ? r.width : r.height;
            float remaining = parentSize * (1f - size);
            if (remaining <= 0f) return;
            Vector2 p = eventData.position - m_Offset;
            float corner = (axis == 0 ? p.x - r.xMin : p.y - r.yMin) - parentSize * size * 0.5f;
            float v = Mathf.Clamp01(corner / remaining);
            Set(reverseValue ? 1f - v : v, true);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!MayDrag(eventData) || m_HandleRect == null) return;
            m_Offset = ScreenRect.Contains(m_HandleRect, eventData.position) ? eventData.position - ScreenRect.Of(m_HandleRect).center : Vector2.zero;
        }
        public virtual void OnDrag(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData); }

        /// <summary>A press beside the handle pages the value by one handle size towards the pointer.</summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            base.OnPointerDown(eventData);
            // Unity keeps paging each frame while the press is held beside the handle. This stub
            // pages once per press.
            if (m_HandleRect == null || ScreenRect.Contains(m_HandleRect, eventData.position)) return;
            Rect h = ScreenRect.Of(m_HandleRect);
            float p = axis == 0 ? eventData.position.x : eventData.position.y;
            float before = axis == 0 ? h.xMin : h.yMin;
            bool towardsStart = p < before;
            // A zero size pages by 0.1 here. Unity pages by the size itself, so a zero-size bar
            // would not move there.
            float step = size > 0f ? size : 0.1f;
            Set(Mathf.Clamp01(value + ((towardsStart != reverseValue) ? -step : step)), true);
        }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
    }
}
