/*
 * Wraps a UI node made from RenderHandler's prefabs, caches its RectTransform, Image, RectMask2D
 * and TextMeshProUGUI, and keeps a logical parent link next to the Unity transform hierarchy.
 * Factory methods create the object under tempRoot, reparent it to a given node and may tag it
 * with the PixelElement or PixelWindow it renders. The Find methods walk the logical parent links
 * up to the nearest tag. Unity's pointer, drag, select and scroll callbacks go to the handler
 * lists in eventHandler, which stays null until InitEventHandler is called, so events are ignored
 * before that.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TreeNodeRender : MonoBehaviour,
    IDragHandler, IBeginDragHandler, IEndDragHandler, IDropHandler, IInitializePotentialDragHandler,
    IPointerClickHandler, IPointerUpHandler, IPointerDownHandler, IPointerDoubleClickHandler, IPointerMoveHandler, IPointerEnterHandler, IPointerExitHandler,
    ISelectHandler, IDeselectHandler, IUpdateSelectedHandler,
    IScrollHandler {

    /// <summary>
    /// Null until InitEventHandler, and every callback below reaches it through ?. first.
    /// </summary>
    public MultiEventHandler eventHandler;
    public PixelWindow window { get; private set; }
    public PixelElement element { get; private set; }
    /// <summary>
    /// Set by SetParent and cleared by RemoveParent, so it can differ from the transform parent;
    /// the Find methods follow only this link.
    /// </summary>
    public TreeNodeRender parent { get; private set; }

    public RectTransform rectTransform { get; private set; }
    public Image image { get; private set; }
    public RectMask2D mask { get; private set; }
    public TextMeshProUGUI text { get; private set; }

    public static TreeNodeRender InstantiateAsRoot(Transform transform) => InstantiateAsRoot(transform, false);
    public static TreeNodeRender InstantiateAsRoot(Transform transform, bool isText) {
        // Both prefabs are expected to carry a TreeNodeRender; if one does not, the new object is
        // destroyed and null is returned.
        GameObject newObject = Instantiate(isText ? RenderHandler.current.renderNodeTextPrefab : RenderHandler.current.renderNodePrefab, transform);
        newObject.name = isText ? "Node (Text)" : "Node";

        var newNode = newObject.GetComponent<TreeNodeRender>();
        if (newNode == null) {
            Destroy(newObject);
            return null;
        }

        // Components are cached once here, and any the prefab lacks stay null, which is why later
        // code null-checks image and text.
        newNode.rectTransform = newObject.GetComponent<RectTransform>();
        newNode.image = newObject.GetComponent<Image>();
        newNode.mask = newObject.GetComponent<RectMask2D>();
        newNode.text = newObject.GetComponent<TextMeshProUGUI>();

        return newNode;
    }

    public static TreeNodeRender Instantiate() => Instantiate(RenderHandler.current.tempRoot, false);

    public static TreeNodeRender InstantiateText() {
        var node = Instantiate(RenderHandler.current.tempRoot, true);
        ApplyLocaleFont(node);
        return node;
    }

    /// <summary>
    /// Sets the text font to the Noto_Sans role font for the selected locale. If the node has no
    /// text, FontLoader is missing, no locale is selected or no font is found, the prefab's font
    /// stays.
    /// </summary>
    static void ApplyLocaleFont(TreeNodeRender handler) {
        if (handler == null || handler.text == null) return;
        if (FontLoader.Instance == null) return;
        var locale = UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale;
        if (locale == null) return;

        var font = FontLoader.Instance.GetFontByRole(FontLoader.FontRole.Noto_Sans, locale);
        if (font != null) handler.text.font = font;
    }
    /// <summary>
    /// The node is created under tempRoot first, then attached to parentNode without keeping its
    /// world position.
    /// </summary>
    static TreeNodeRender Instantiate(TreeNodeRender parentNode, bool isText) => InstantiateAsRoot(RenderHandler.current.tempRoot.transform, isText).SetParent(parentNode);

    public static TreeNodeRender Instantiate(PixelElement element, string editorObjectName = "Element") {
        TreeNodeRender node = Instantiate(RenderHandler.current.tempRoot, false);
        // With the default name the object is called "Element Node".
        node.gameObject.name = editorObjectName + " Node";
        node.element = element;

        return node;
    }

    public static TreeNodeRender Instantiate(PixelWindow window, string editorObjectName = "Window") {
        // Window nodes hang from windowRoot, not tempRoot.
        TreeNodeRender node = Instantiate(RenderHandler.current.windowRoot, false);
        node.gameObject.name = editorObjectName + " Node";
        node.window = window;

        return node;
    }


    public TreeNodeRender InitEventHandler() {
        // Turning raycastTarget on lets the EventSystem hit this node, so the callbacks below can
        // fire.
        if (image != null) image.raycastTarget = true;
        if (text != null) text.raycastTarget = true;
        eventHandler = new MultiEventHandler();
        return this;
    }

    public TreeNodeRender SetParentOverlayRoot() => SetParent(RenderHandler.current.overlayRoot);

    public TreeNodeRender SetParentTempRoot() => SetParent(RenderHandler.current.tempRoot);

    public TreeNodeRender SetParentWindowRoot() => SetParent(RenderHandler.current.windowRoot);

    public TreeNodeRender SetParent(TreeNodeRender parent) => this.SetParent(parent, false);

    public TreeNodeRender SetParent(TreeNodeRender parent, bool worldPositionStays) {
        // A null parent changes nothing, neither the transform nor the logical parent.
        if (parent is null) return this;

        rectTransform.SetParent(parent.rectTransform, worldPositionStays);
        // Keeping the world position can leave a non-zero local z under the new parent, so z is
        // reset to 0 to keep the node in the canvas plane.
        if (worldPositionStays) {
            var pos = rectTransform.localPosition;
            if (pos.z != 0f) { pos.z = 0f; rectTransform.localPosition = pos; }
        }

        this.parent = parent;

        return this;
    }

    public TreeNodeRender ResetParent() {
        // Moves under tempRoot and keeps the world position, so tempRoot becomes the logical
        // parent.
        SetParent(RenderHandler.current.tempRoot, true);
        return this;
    }

    public TreeNodeRender RemoveParent() {
        // Transform.SetParent with one argument keeps the world position, and the logical parent
        // is cleared, so the Find methods stop at this node afterwards.
        rectTransform.SetParent(RenderHandler.current.tempRoot.rectTransform);
        parent = null;

        return this;
    }

    public PixelWindow FindParentWindow() {
        // The recursion ends at the first node tagged with a window, or at a node with no logical
        // parent, where it returns null.
        if (window != null) return window;

        if (parent is null) return null;
        return parent.FindParentWindow();
    }

    public PixelElement FindParentElement() {
        if (element != null) return element;

        if (parent is null) return null;
        return parent.FindParentElement();
    }

    /// <summary>
    /// Walks the logical parent chain and returns the nearest element or window that is a T.
    /// </summary>
    public T FindParentElement<T>() {
        // At each level the element is tested before the window; with no match up the chain,
        // default is null for reference types.
        if (element is T found) return found;
        if (window is T foundWindow) return foundWindow;

        if (parent is null) return default;
        return parent.FindParentElement<T>();
    }

    /// <summary>
    /// Any calls the handlers in list order and stops at the first that returns true, so that
    /// handler consumes the event and later ones are skipped.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) => eventHandler?.mouseClickFunc?.Any(f => f(eventData));

    public void OnPointerMove(PointerEventData eventData) => eventHandler?.mouseMoveFunc?.Any(f => f(eventData));

    public void OnPointerUp(PointerEventData eventData) => eventHandler?.mouseUpFunc?.Any(f => f(eventData));
    public void OnPointerDown(PointerEventData eventData) => eventHandler?.mouseDownFunc?.Any(f => f(eventData));

    public void OnInitializePotentialDrag(PointerEventData eventData) {
        // Drag callbacks are ignored while this node is the EventSystem's selected object.
        if (EventSystem.current.currentSelectedGameObject == this.gameObject) return;
        eventHandler?.mousePotentialDragFunc?.Any(f => f(eventData));
    }

    public void OnDrag(PointerEventData eventData) {
        if (EventSystem.current.currentSelectedGameObject == this.gameObject) return;
        eventHandler?.mouseDragFunc?.Any(f => f(eventData));
        // Drag, drop, enter, exit, scroll, double click, select and deselect clear the
        // double-click target after dispatch. Click, move, up, down, potential drag and
        // update-selected leave it as it is.
        CustomEventHandler.ClearDoubleClickTarget();
    }

    public void OnBeginDrag(PointerEventData eventData) {
        if (EventSystem.current.currentSelectedGameObject == this.gameObject) return;
        eventHandler?.mouseBeginDragFunc?.Any(f => f(eventData));
        CustomEventHandler.ClearDoubleClickTarget();
    }
    public void OnEndDrag(PointerEventData eventData) {
        if (EventSystem.current.currentSelectedGameObject == this.gameObject) return;
        eventHandler?.mouseEndDragFunc?.Any(f => f(eventData));
        CustomEventHandler.ClearDoubleClickTarget();
    }

    public void OnDrop(PointerEventData eventData) {
        if (EventSystem.current.currentSelectedGameObject == this.gameObject) return;
        eventHandler?.mouseDropFunc?.Any(f => f(eventData));
        CustomEventHandler.ClearDoubleClickTarget();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        eventHandler?.mouseEnterFunc?.Any(f => f(eventData));
        CustomEventHandler.ClearDoubleClickTarget();
    }

    public void OnPointerExit(PointerEventData eventData) {
        eventHandler?.mouseExitFunc?.Any(f => f(eventData));
        CustomEventHandler.ClearDoubleClickTarget();
    }

    public void OnScroll(PointerEventData eventData) {
        eventHandler?.mouseScrollFunc?.Any(f => f(eventData));
        CustomEventHandler.ClearDoubleClickTarget();
    }

    public void OnPointerDoubleClick(PointerEventData eventData) {
        eventHandler?.mouseDoubleClickFunc?.Any(f => f(eventData));
        CustomEventHandler.ClearDoubleClickTarget();
    }

    public void OnSelect(BaseEventData eventData) {
        eventHandler?.selectFunc?.Any(f => f(eventData));
        CustomEventHandler.ClearDoubleClickTarget();
    }

    public void OnDeselect(BaseEventData eventData) {
        eventHandler?.deselectFunc?.Any(f => f(eventData));
        CustomEventHandler.ClearDoubleClickTarget();
    }

    public void OnUpdateSelected(BaseEventData eventData) {
        eventHandler?.updateSelectedFunc?.Any(f => f(eventData));
    }
}
