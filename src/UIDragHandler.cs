using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class UIDragHandler : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    RectTransform rectTransform;
    Canvas canvas;
    CanvasGroup canvasGroup;
    Image image;

    public bool ignoreClamp = false;
    public bool ignoreTransparent = false;

    // [ID] Listener 👂
    public string id;
    [SerializeField] private bool pixelPerfect = true;

    // [Move to front when drag] MoveFrontObjects
    [Tooltip("If not null, on drag, move objects to front")]
    public List<GameObject> moveFrontObjects;

    // Static so it's shared across instances
    public static bool isDraggingAnyUI = false;
    /// <summary>
    /// Empty while no drag is latched, and also during a drag of a panel without an id.
    /// </summary>
    public static string draggingID = "";

    // LB_PANEL_DOCK - Latch for the current drag owner. Set when a drag begins
    // and cleared on drag end / disable / focus loss so a stuck latch can't
    // keep isDraggingAnyUI pinned.
    private static UIDragHandler currentDragger = null;

    static void ReleaseDragLatch()
    {
        currentDragger = null;
        isDraggingAnyUI = false;
        draggingID = "";
    }

    // LB_PANEL_DOCK - Remember where this panel lived before docking so it can
    // be flown back there.
    Transform preDockParent;
    int preDockSiblingIndex;
    Vector3 preDockLocalScale;
    bool isDocked;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
        canvasGroup = gameObject.AddComponent<CanvasGroup>();
        image = GetComponent<Image>();

        // Optimization: Disable raycast on transparent pixels
        if (ignoreTransparent && image != null)
        {
            // Pixels with alpha below 0.05 no longer take raycasts; Unity needs the sprite texture
            // to be readable for this.
            image.alphaHitTestMinimumThreshold = 0.05f;
        }
    }

    public void MoveFront()
    {
        if (moveFrontObjects == null || moveFrontObjects.Count == 0) return;
        foreach (var moveFrontObj in moveFrontObjects)
            if (moveFrontObj != null && moveFrontObj.activeInHierarchy)
                moveFrontObj.transform.SetAsLastSibling();
    }

    // ── LB_PANEL_DOCK: above-letterbox panel hoist ────────────────────
    // A panel that sits directly under a canvas is moved to
    // LetterboxManager.DockRoot while it is shown and flown back to its
    // home parent when it is disabled.

    /// <summary>
    /// Scale factor between the docked panel's scale and its pre-dock scale
    /// (1 while not docked).
    /// </summary>
    public float DockScaleRatio { get; private set; } = 1f;

    /// <summary>
    /// The layout handler is added once for all instances and never removed, so it outlives any
    /// single panel.
    /// </summary>
    static bool dockLayoutHooked;
    // LB_PANEL_DOCK - Currently docked panels.
    static readonly List<UIDragHandler> dockedPanels = new List<UIDragHandler>();

    // LB_PANEL_DOCK - Replaces the remembered home scale of a docked panel so
    // that it returns at this size when it is restored.
    public void SetHomeScale(float homeScale)
    {
        // Only a docked panel has a remembered home scale; while undocked the call is ignored and
        // the caller's scale applies directly.
        if (!isDocked) return;
        preDockLocalScale = new Vector3(homeScale, homeScale, preDockLocalScale.z);
    }

    void EnsurePanelDock()
    {
        // LB_PANEL_DOCK - Hook the letterbox layout change once for all panels.
        if (!dockLayoutHooked)
        {
            dockLayoutHooked = true;
            LetterboxManager.LayoutChanged += OnLetterboxLayoutChanged;
        }
        var dock = LetterboxManager.DockRoot;
        if (dock == null) return;
        // Already docked: returning here keeps the preDock fields pointing at the real home rather
        // than the dock.
        if (rectTransform.parent == dock) return;
        // Only panels whose direct parent is a canvas are docked; all others
        // keep their home parent.
        if (rectTransform.parent == null || rectTransform.parent.GetComponent<Canvas>() == null) return;

        preDockParent = rectTransform.parent;
        preDockSiblingIndex = rectTransform.GetSiblingIndex();
        preDockLocalScale = rectTransform.localScale;
        // worldPositionStays keeps the panel on the same screen spot, so its localScale now
        // carries the home-to-dock scale difference.
        rectTransform.SetParent(dock, true);
        // Drag deltas and pixel snapping divide by this canvas's scaleFactor, so it must be the
        // dock canvas now.
        canvas = GetComponentInParent<Canvas>();
        // LB_PANEL_DOCK - Flatten depth so zoomed ancestors can't vanish it.
        FlattenLocalZ();
        isDocked = true;
        // Example: pre-dock scale 1 and a post-reparent scale of 0.5 give a ratio of 0.5; a zero
        // home scale falls back to 1.
        DockScaleRatio = preDockLocalScale.x != 0f ? rectTransform.localScale.x / preDockLocalScale.x : 1f;
        dockedPanels.Add(this);
    }

    void RestoreFromDock()
    {
        // LB_PANEL_DOCK - Fly back to the home this panel was docked from.
        if (this == null) return; // destroyed since the queue ran
        // Restores are queued for the next update, and a mass restore from a layout change can get
        // there first.
        if (!isDocked) return;    // flown back already by a mass-restore
        // Docked state is cleared before the early return below, so a panel whose home is gone
        // still leaves the docked set.
        isDocked = false;
        DockScaleRatio = 1f;
        dockedPanels.Remove(this);
        // Skip the re-parenting while the scene is unloading or the home is gone.
        if (rectTransform == null || preDockParent == null || !gameObject.scene.isLoaded) return;
        rectTransform.SetParent(preDockParent, true);
        rectTransform.SetSiblingIndex(preDockSiblingIndex);
        // The panel is normally inactive here because restores follow OnDisable, so the search
        // must include inactive objects.
        canvas = GetComponentInParent<Canvas>(true);
        // LB_PANEL_DOCK - Reset the depth flatten under the home parent.
        FlattenLocalZ();
        // The reparent with worldPositionStays rescaled the panel, so the home scale is put back
        // afterwards.
        rectTransform.localScale = preDockLocalScale;

        if (!ignoreClamp && canvas != null)
            ClampToWindow();
    }

    // LB_PANEL_DOCK - Force local Z to zero so the panel can't end up outside
    // the clip planes under zoomed ancestors.
    void FlattenLocalZ()
    {
        Vector3 pos = rectTransform.localPosition;
        pos.z = 0f;
        rectTransform.localPosition = pos;
    }

    // LB_PANEL_DOCK - Reconcile the docked set after a layout pass. Destroyed
    // entries are purged first; if the dock canvas is gone, every docked panel
    // is restored to its home.
    static void OnLetterboxLayoutChanged()
    {
        // Unity's overloaded == treats destroyed panels as null, so this drops them.
        dockedPanels.RemoveAll(p => p == null);
        if (LetterboxManager.DockCanvas != null) return;
        // Iterates backwards because RestoreFromDock removes its own entry from the list.
        for (int i = dockedPanels.Count - 1; i >= 0; i--)
            dockedPanels[i].RestoreFromDock();
        // Clears any entry whose restore returned early without removing itself.
        dockedPanels.Clear();
    }

    // LB_PANEL_DOCK - Re-bake every docked panel for the dock canvas's CURRENT
    // scaleFactor relative to its home canvas, then clamp it back on-screen.
    public static void ReclampDockedPanels()
    {
        dockedPanels.RemoveAll(p => p == null);
        var dock = LetterboxManager.DockCanvas;
        if (dock == null) return;
        foreach (var p in dockedPanels)
        {
            Canvas srcCanvas = p.preDockParent != null ? p.preDockParent.GetComponentInParent<Canvas>() : null;
            if (srcCanvas != null && dock.scaleFactor > 0f)
            {
                // Example: home root canvas scaleFactor 2 and dock scaleFactor 1 give ratio 2, so
                // the panel keeps its on-screen size.
                float ratio = srcCanvas.rootCanvas.scaleFactor / dock.scaleFactor;
                p.rectTransform.localScale = p.preDockLocalScale * ratio;
                p.DockScaleRatio = ratio;
            }
            if (!p.ignoreClamp) p.ClampToWindow();
        }
    }

    // LB_PANEL_DOCK - Active docked panels whose pre-dock home is the given
    // parent, in ascending sibling order.
    public static List<GameObject> GetActiveDockedPanels(Transform homeParent)
    {
        dockedPanels.RemoveAll(p => p == null);
        // Uses activeSelf, so a panel hidden only through an inactive ancestor still counts.
        var panels = dockedPanels.FindAll(p => p.preDockParent == homeParent && p.gameObject.activeSelf);
        // Ascending sibling order under the dock, so the last entry is the front-most panel.
        panels.Sort((a, b) => a.rectTransform.GetSiblingIndex().CompareTo(b.rectTransform.GetSiblingIndex()));
        return panels.ConvertAll(p => p.gameObject);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left) return;
        if (!CanDrag()) return;
        // Dock first, so the SetAsLastSibling below brings the panel to the front of the dock
        // rather than of its old parent.
        EnsurePanelDock(); // LB_PANEL_DOCK
        rectTransform.SetAsLastSibling();
        MoveFront();

        isDraggingAnyUI = true;
        currentDragger = this;

        // Pick up the ID here
        if (!string.IsNullOrEmpty(id)) draggingID = id;
        else draggingID = "";
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left) return;
        // Checked on every move, so a panel stops following once scratching starts mid-drag, while
        // the latch stays until the drag ends.
        if (!CanDrag()) return;
        // The delta is in screen pixels; example: 10 px at scaleFactor 2 moves the panel 5 canvas
        // units.
        rectTransform.anchoredPosition += eventData.delta / canvas.scaleFactor;

        // Simplified snap: Always keeps the panel locked to the grid while dragging
        if (pixelPerfect) SnapToPixelGrid();

        if (!ignoreClamp) ClampToWindow();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // No CanDrag check here, so the latch is released even if scratching began mid-drag.
        if (eventData.button != PointerEventData.InputButton.Left) return;

        // Simplified snap: Forces final placement to the nearest pixel
        if (pixelPerfect) SnapToPixelGrid();

        ReleaseDragLatch();
    }

    void OnEnable()
    {
        // Dock on the next update, clamp on-canvas if asked, then re-bake all
        // docked panels one update later.
        LetterboxManager.RunNextUpdate(() =>
        {
            if (this == null || !isActiveAndEnabled) return;
            EnsurePanelDock();
            if (!ignoreClamp && canvas != null)
                ClampToWindow();
            // Re-bakes every docked panel one more update later, after this panel has joined the
            // dock.
            LetterboxManager.RunNextUpdate(ReclampDockedPanels);
        });
    }

    void OnDisable()
    {
        // Only the latch owner releases it, so disabling some other panel never ends an active
        // drag.
        if (currentDragger == this) ReleaseDragLatch();

        // Re-parenting is deferred to the next update because Unity refuses hierarchy changes
        // while an object is being deactivated.
        if (isDocked)
            LetterboxManager.RunNextUpdate(RestoreFromDock);
    }

    // A focus loss mid-drag (alt-tab, OS window switch) never fires OnEndDrag,
    // so release the latch here.
    void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus && currentDragger == this)
            ReleaseDragLatch();
    }

    // Latch-owner watchdog: release the latch once the left mouse button is
    // no longer held.
    void Update()
    {
        if (currentDragger != this) return;
        if (Input.GetMouseButton(0)) return;
        ReleaseDragLatch();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // No button or CanDrag check: any click, even during scratching, brings the panel to the
        // front.
        rectTransform.SetAsLastSibling();
        MoveFront();
        // Bump the last-touched stamp so a click-to-front counts as recent usage.
        var stamp = GetComponent<PaperPanelFocusStamp>();
        if (stamp != null) stamp.Bump();
    }

    // Snap anchoredPosition to nearest physical pixel
    void SnapToPixelGrid()
    {
        float scale = canvas.scaleFactor;
        Vector2 pos = rectTransform.anchoredPosition;

        // Rounds in physical pixels; example: scale 1.5 and x 10.5 give 15.75 → 16, so x becomes
        // about 10.667.
        pos.x = Mathf.Round(pos.x * scale) / scale;
        pos.y = Mathf.Round(pos.y * scale) / scale;

        rectTransform.anchoredPosition = pos;
    }

    void ClampToWindow()
    {
        // The parent must be a RectTransform; while docked this is the dock root.
        RectTransform parentRect = rectTransform.parent as RectTransform;
        Vector3[] parentCorners = new Vector3[4];
        Vector3[] objCorners = new Vector3[4];

        parentRect.GetWorldCorners(parentCorners);
        rectTransform.GetWorldCorners(objCorners);

        Vector3 adjustment = Vector3.zero;

        // Calculate element size for "25% allowance" logic
        float objWidth = objCorners[2].x - objCorners[0].x;
        float objHeight = objCorners[1].y - objCorners[0].y;

        // 0.75 = 75% width/height allowed to stick out (25% must stay in)
        float allowanceX = objWidth * 0.75f;
        float allowanceY = objHeight * 0.75f;

        // Horizontal constraints
        if (objCorners[0].x < parentCorners[0].x - allowanceX)
            adjustment.x = (parentCorners[0].x - allowanceX) - objCorners[0].x;
        if (objCorners[2].x > parentCorners[2].x + allowanceX)
            adjustment.x = (parentCorners[2].x + allowanceX) - objCorners[2].x;

        // Vertical constraints
        if (objCorners[0].y < parentCorners[0].y - allowanceY)
            adjustment.y = (parentCorners[0].y - allowanceY) - objCorners[0].y;
        if (objCorners[1].y > parentCorners[1].y + allowanceY)
            adjustment.y = (parentCorners[1].y + allowanceY) - objCorners[1].y;

        // The adjustment is in world space, so it is applied to position rather than
        // anchoredPosition.
        rectTransform.position += adjustment;
        if (pixelPerfect) SnapToPixelGrid();
    }

    // Block drag while scratching
    public bool CanDrag()
    {
        if (ScratchInput.isScratching) return false;
        return true;
    }
}
