// Stand-in for UnityEngine.EventSystems.UIBehaviour, BaseRaycaster and EventSystem. EventSystem also does the
// standalone input module's work: each Update it reads Input (mouse position, buttons, scroll) and sends pointer
// enter/exit/move/down/up/click, drag (initialize/begin/drag/end/drop) and scroll events to what lies under the mouse.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnTransformParentChanged() { }
        protected virtual void OnCanvasGroupChanged() { }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> all = new List<BaseRaycaster>();
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority => int.MinValue;
        public virtual int renderOrderPriority => int.MinValue;
        /// <summary>The raycaster highest up this object's parents (itself when none above).</summary>
        public BaseRaycaster rootRaycaster
        {
            get
            {
                BaseRaycaster root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<BaseRaycaster>() is BaseRaycaster r && r != null) root = r;
                return root;
            }
        }
        protected override void OnEnable() { base.OnEnable(); if (!all.Contains(this)) all.Add(this); }
        protected override void OnDisable() { all.Remove(this); base.OnDisable(); }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
            // An EventSystem that is not in the list is ignored here without a message. Unity logs
            // an error when current is set to an unknown EventSystem.
            set { int i = systems.IndexOf(value); if (i > 0) { systems.RemoveAt(i); systems.Insert(0, value); } }
        }

        public int pixelDragThreshold = 10;
        public GameObject firstSelectedGameObject;
        private GameObject m_Selected;
        public GameObject currentSelectedGameObject => m_Selected;
        public bool alreadySelecting { get; private set; }

        private readonly PointerEventData[] buttons = new PointerEventData[3];
        private readonly List<RaycastResult> cache = new List<RaycastResult>();
        private bool hasLastPosition;
        private Vector2 lastPosition;

        protected override void OnEnable() { base.OnEnable(); if (!systems.Contains(this)) systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); base.OnDisable(); }
        protected override void Start()
        {
            base.Start();
            if (firstSelectedGameObject != null && m_Selected == null) SetSelectedGameObject(firstSelectedGameObject);
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
            alreadySelecting = true;
            try
            {
                if (selected == m_Selected) return;
                ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.deselectHandler);
                m_Selected = selected;
                ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.selectHandler);
            }
            finally { alreadySelecting = false; }
        }

        /// <summary>Unity's order: higher sort priority, render priority, sorting order, then depth, then nearer, then earlier.</summary>
        private static int RaycastComparer(RaycastResult a, RaycastResult b)
        {
            if (a.module != b.module && a.module != null && b.module != null)
            {
                if (a.module.sortOrderPriority != b.module.sortOrderPriority) return b.module.sortOrderPriority.CompareTo(a.module.sortOrderPriority);
                if (a.module.renderOrderPriority != b.module.renderOrderPriority) return b.module.renderOrderPriority.CompareTo(a.module.renderOrderPriority);
            }
            if (a.sortingLayer != b.sortingLayer) return b.sortingLayer.CompareTo(a.sortingLayer);
            if (a.sortingOrder != b.sortingOrder) return b.sortingOrder.CompareTo(a.sortingOrder);
            if (a.depth != b.depth && a.module != null && b.module != null && a.module.rootRaycaster == b.module.rootRaycaster)
                return b.depth.CompareTo(a.depth);
            if (a.distance != b.distance) return a.distance.CompareTo(b.distance);
            return a.index.CompareTo(b.index);
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            BaseRaycaster.all.RemoveAll(r => r == null);
            foreach (BaseRaycaster module in BaseRaycaster.all.ToArray())
                if (module != null && module.IsActive()) module.Raycast(eventData, raycastResults);
            raycastResults.Sort(RaycastComparer);
        }

        protected virtual void Update()
        {
            if (current != this) return;
            if (m_Selected != null) ExecuteEvents.Execute(m_Selected, new BaseEventData(this), ExecuteEvents.updateSelectedHandler);
            // Only the mouse is processed here. Unity's standalone input module also handles
            // touches and sends move, submit and cancel events from axis and button input to the
            // selected object.
            ProcessMouse();
        }

        private PointerEventData Data(int i)
        {
            if (buttons[i] == null) buttons[i] = new PointerEventData(this) { button = (PointerEventData.InputButton)i };
            return buttons[i];
        }

        private void ProcessMouse()
        {
            Vector2 pos = Input.mousePosition;
            PointerEventData left = Data(0);
            left.Reset();
            left.delta = hasLastPosition ? pos - lastPosition : Vector2.zero;
            hasLastPosition = true;
            lastPosition = pos;
            left.position = pos;
            left.scrollDelta = Input.mouseScrollDelta;
            left.button = PointerEventData.InputButton.Left;
            RaycastAll(left, cache);
            RaycastResult hit = default;
            foreach (RaycastResult r in cache) if (r.gameObject != null) { hit = r; break; }
            left.pointerCurrentRaycast = hit;
            cache.Clear();

            for (int i = 1; i < 3; i++)
            {
                PointerEventData d = Data(i);
                d.Reset();
                d.position = left.position; d.delta = left.delta; d.scrollDelta = left.scrollDelta;
                d.pointerCurrentRaycast = left.pointerCurrentRaycast; d.pointerEnter = left.pointerEnter;
            }

            ProcessPress(left, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
            HandlePointerExitAndEnter(left, left.pointerCurrentRaycast.gameObject);
            ProcessDrag(left);
            for (int i = 1; i < 3; i++)
            {
                ProcessPress(buttons[i], Input.GetMouseButtonDown(i), Input.GetMouseButtonUp(i));
                ProcessDrag(buttons[i]);
            }

            if (left.scrollDelta.sqrMagnitude > 0f)
            {
                GameObject handler = ExecuteEvents.GetEventHandler<IScrollHandler>(left.pointerCurrentRaycast.gameObject);
                ExecuteEvents.ExecuteHierarchy(handler, left, ExecuteEvents.scrollHandler);
            }
        }

        private void ProcessPress(PointerEventData data, bool pressed, bool released)
        {
            GameObject over = data.pointerCurrentRaycast.gameObject;
            if (pressed)
            {
                data.eligibleForClick = true;
                data.delta = Vector2.zero;
                data.dragging = false;
                data.useDragThreshold = true;
                data.pressPosition = data.position;
                data.pointerPressRaycast = data.pointerCurrentRaycast;
                if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != m_Selected) SetSelectedGameObject(null, data);

                GameObject newPressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
                GameObject newClick = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (newPressed == null) newPressed = newClick;
                float time = Time.unscaledTime;
                // The extra null check resets clickCount to 1 on repeated presses that hit no
                // handler. Unity's module counts any repeated press whose target equals lastPress.
                if (newPressed == data.lastPress && newPressed != null)
                {
                    data.clickCount = time - data.clickTime < 0.3f ? data.clickCount + 1 : 1;
                }
                else data.clickCount = 1;
                data.pointerPress = newPressed;
                data.pointerClick = newClick;
                data.clickTime = time;
                data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
                if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            }
            if (released)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (data.pointerClick != null && data.pointerClick == clickHandler && data.eligibleForClick)
                    ExecuteEvents.Execute(data.pointerClick, data, ExecuteEvents.pointerClickHandler);
                if (data.pointerDrag != null && data.dragging) ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.pointerClick = null;
                if (data.pointerDrag != null && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
                data.dragging = false;
                data.pointerDrag = null;
                if (data.button == PointerEventData.InputButton.Left && over != data.pointerEnter)
                {
                    HandlePointerExitAndEnter(data, null);
                    HandlePointerExitAndEnter(data, over);
                }
            }
        }

        private void ProcessDrag(PointerEventData data)
        {
            // Unity's module also skips dragging while Cursor.lockState is Locked. This stub has
            // no such check, so drags proceed with a locked cursor.
            if (!data.IsPointerMoving() || data.pointerDrag == null) return;
            if (!data.dragging)
            {
                float threshold = data.useDragThreshold ? pixelDragThreshold : 0f;
                if ((data.pressPosition - data.position).sqrMagnitude >= threshold * threshold)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                    data.dragging = true;
                }
            }
            if (data.dragging)
            {
                if (data.pointerPress != data.pointerDrag)
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                }
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            }
        }

        private static GameObject FindCommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null) return null;
            for (Transform ta = a.transform; ta != null; ta = ta.parent)
                for (Transform tb = b.transform; tb != null; tb = tb.parent)
                    if (ta == tb) return ta.gameObject;
            return null;
        }

        private static void HandlePointerExitAndEnter(PointerEventData data, GameObject newEnter)
        {
            if (newEnter == null || data.pointerEnter == null)
            {
                foreach (GameObject h in data.hovered.ToArray()) ExecuteEvents.Execute(h, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Clear();
                if (newEnter == null) { data.pointerEnter = null; return; }
            }
            if (data.pointerEnter == newEnter)
            {
                if (data.IsPointerMoving())
                    foreach (GameObject h in data.hovered.ToArray()) ExecuteEvents.Execute(h, data, ExecuteEvents.pointerMoveHandler);
                return;
            }
            GameObject commonRoot = FindCommonRoot(data.pointerEnter, newEnter);
            if (data.pointerEnter != null)
            {
                for (Transform t = data.pointerEnter.transform; t != null; t = t.parent)
                {
                    if (commonRoot != null && commonRoot.transform == t) break;
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                    data.hovered.Remove(t.gameObject);
                }
            }
            data.pointerEnter = newEnter;
            for (Transform t = newEnter.transform; t != null && t.gameObject != commonRoot; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }
        }
    }
}
