/*
 * Lets the player sweep a rectangle over inventory items to select several of them, then drag them
 * as a group and drop them on an inventory or an item. The press, mouse-move, per-frame update and
 * release callbacks all drive one shared state field, and moving the cursor past a pixel threshold
 * turns a pending press into a band or a group drag. While dragging, each frame eases the items
 * toward fixed offsets from the cursor and re-highlights the drop target. On release, the group is
 * placed as one shifted formation inside a single grid, or the items are transferred one by one.
 * Reset and the cancel methods restore the item visuals and return to Idle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Handles multi-selecting items with a band drawn by the mouse, then dragging the selection at once
/// </summary>
public class ItemMultiSelectHandler : EmptyActionHandler, Cancelable
{
    /// <summary>
    /// Points to the instance whose Awake ran last.
    /// </summary>
    public static ItemMultiSelectHandler current;

    [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake()
    {
        current = this; 
    }

    //Threshold in pixel for dragging the selection
    [SerializeField]
    public float dragThreshold = 10f;

    //Key that draws the band and drags the selection
    [SerializeField]
    public KeyCode key = KeyCode.Mouse0;

    /// <summary>
    /// A new list is built on every read and holds only the configured key, so changing key at
    /// runtime changes what this handler reacts to.
    /// </summary>
    public override List<KeyCode> keyListeners => new List<KeyCode> { key };

    /// <summary>
    /// The pending states mean the key is down but the cursor has not yet moved dragThreshold
    /// pixels from pressPosition. Selected holds a finished band with the key already up. Banding
    /// and GroupDragging are the active states.
    /// </summary>
    private enum State
    {
        Idle,
        PendingBand,
        Banding,
        Selected,
        PendingGroupDrag,
        GroupDragging
    }

    /// <summary>
    /// Shared by every callback. Each branch that ends a gesture sets it back to Idle itself.
    /// </summary>
    private State state = State.Idle;

    /// <summary>
    /// Screen position at the press. It is the fixed corner of the band and the origin for the
    /// threshold distance.
    /// </summary>
    private Vector3 pressPosition;

    /// <summary>
    /// Selected items in band order. Index 0 is the anchor for precise placement and the source of
    /// the drag sounds.
    /// </summary>
    private readonly List<GameItemElement> selectedItems = new List<GameItemElement>();
    /// <summary>
    /// Offset, in overlay-local space, from the cursor to each item's centered position at drag
    /// start. MoveGhosts skips items that have no entry.
    /// </summary>
    private readonly Dictionary<GameItemElement, Vector2> dragOffsets = new Dictionary<GameItemElement, Vector2>();
    /// <summary>
    /// Inventory each item sat in when the band was finalized. PruneSelection drops items whose
    /// parent no longer matches.
    /// </summary>
    private readonly Dictionary<GameItemElement, GameInventory> selectedHomes = new Dictionary<GameItemElement, GameInventory>();


    /// <summary>
    /// Slot highlights of the selected items. They are disabled and rebuilt on every refresh.
    /// </summary>
    private readonly List<TreeNodeRender> selectionHighlights = new List<TreeNodeRender>();
    /// <summary>
    /// Four thin edge nodes under bandNode, in order: top, bottom, left and right.
    /// </summary>
    private readonly TreeNodeRender[] bandEdges = new TreeNodeRender[4];

    //Band state: the window (if any) whose state overrides the grid at press time. If null, the grid items are selectable. 
    private PixelWindow bandWindow;
    /// <summary>
    /// Inventory under the cursor at press time. It is used only when bandWindow is null.
    /// </summary>
    private GameInventory bandInventory;
    /// <summary>
    /// Created lazily by EnsureBandNode and then reused. Afterwards it is only hidden, never
    /// destroyed.
    /// </summary>
    private TreeNodeRender bandNode;

    //Speed of the selection snapping to the receiving grid (1 = instant, 0 = no movement). Values above 1 are possible
    [SerializeField]
    public float dragSnapAnimationSpeed = 20f;


    /// <summary>
    /// Returns true if the handler is currently busy with a selection
    /// </summary>
    public bool HasSelection => state != State.Idle;

    /// <summary>
    /// Returns true if the handler is currently moving the selected items with the cursor
    /// </summary>
    public bool IsGroupDragging => state == State.GroupDragging;


    /// <summary>
    /// Whole-inventory highlight for the inventory under the cursor while dragging.
    /// </summary>
    private readonly List<TreeNodeRender> hoverInventoryNodes = new List<TreeNodeRender>();
    /// <summary>
    /// Slot highlight of the item under the cursor while dragging.
    /// </summary>
    private readonly List<TreeNodeRender> hoverHighlightNodes = new List<TreeNodeRender>();
    /// <summary>
    /// Per-item preview of where the formation would land.
    /// </summary>
    private readonly List<TreeNodeRender> precisePreviewNodes = new List<TreeNodeRender>();

    /// <summary>
    /// Together with hoverInventory and precisePlacementActive, this caches the last drop target
    /// found by UpdateDropTarget, so highlights are rebuilt only when the target changes.
    /// </summary>
    private GameItem hoverItem;

    private GameInventory hoverInventory;

    /// <summary>
    /// While true, OnEventUpdate hides the selection highlights so they do not mix with the
    /// formation preview.
    /// </summary>
    private bool precisePlacementActive;

    /// <summary>
    /// Registers this handler in the cancelables list just ahead of the WindowsHandler entry. It
    /// returns false if either singleton is missing or WindowsHandler is not in the list. It
    /// returns true without inserting when already registered, so repeated calls add no duplicate.
    /// </summary>
    protected override bool OnEventInit()
    {
        if (QuickChooseHandler.current == null || WindowsHandler.current == null) return false;
        var cancelables = QuickChooseHandler.current.GetCancelables();
        if (cancelables.Contains(this)) return true;

        int globalIndex = cancelables.IndexOf(WindowsHandler.current);
        if (globalIndex < 0) return false;

        // Insert this handler right before the WindowsHandler
        cancelables.Insert(globalIndex, this);

        return true;
    }

    protected override void OnEventPress(ISet<KeyCode> keysPressed)
    {
        if (!keysPressed.Contains(key)) return;
        // Presses are ignored entirely while the pin helper blocks clicks.
        if (ItemPinHelper.BlocksClicks) return;

        // Pruned first, so destroyed or moved items cannot count as a hit on the selection.
        PruneSelection();
        Vector3 mousePosition = Input.mousePosition;

        if (state == State.Selected)
        {
            //A new press either keeps the selection for dragging from one selected item, or drops it and falls through to start a new band
            var hit = RenderHandler.RaycastElement<GameItemElement>(mousePosition);
            // Any Ctrl, Shift or Alt key makes even a press on a selected item discard the
            // selection.
            bool modifierHeld = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)
                || Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)
                || Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
            if (hit != null && selectedItems.Contains(hit) && !modifierHeld)
            {
                if (selectedItems.Count == 1)
                {
                    //A single selected item is handled like a simple click
                    ClearSelection();
                    state = State.Idle;
                    return;
                }

                pressPosition = mousePosition;
                state = State.PendingGroupDrag;
                InputActionManager.current.ResetAfter(this);
                return;
            }

            // A press off the selection, or with a modifier, drops the selection. Execution then
            // continues below with Idle, so the same press can start a new band.
            ClearSelection();
            state = State.Idle;
        }

        // Any other busy state, such as a second press while a band is pending, is ignored.
        if (state != State.Idle) return;
        // A band starts only on empty space: not over the store UI, not during another UI drag,
        // not on an item and not on a surface that handles its own drag.
        if (StoreUIManager.Instance.hoveringStoreUI || UIDragHandler.isDraggingAnyUI) return;
        if (RenderHandler.RaycastElement<GameItemElement>(mousePosition) != null) return;
        if (IsPointerOverDragSurface(mousePosition)) return;

        pressPosition = mousePosition;

        // Both context raycasts are taken at the press. ComputeBandItems checks bandWindow first.
        bandInventory = RenderHandler.RaycastFindParentElement<GameInventory>(mousePosition);
        bandWindow = RenderHandler.RaycastFindParentElement<PixelWindow>(mousePosition);
        //A window under the cursor takes precedence over an inventory; without either, the items of all visible windows are selectable
        state = State.PendingBand;
    }

    /// <summary>
    /// A release before the threshold was crossed drops a pending band without selecting anything.
    /// On PendingGroupDrag, the release counts as a click on the selection and clears it. Releases
    /// in Idle or Selected fall through unchanged.
    /// </summary>
    protected override void OnEventRelease(ISet<KeyCode> keysReleased)
    {
        if (!keysReleased.Contains(key)) return;

        PruneSelection();

        switch (state)
        {
            case State.PendingBand:
                bandWindow = null;
                bandInventory = null;
                state = State.Idle;
                break;
            case State.Banding:
                FinalizeBand();
                break;
            case State.PendingGroupDrag:
                ClearSelection();
                state = State.Idle;
                break;
            case State.GroupDragging:
                EndGroupDrag();
                break;
        }

    }


    /// <summary>
    /// Threshold example with dragThreshold 10 and a press at (100,100): a move to (106,108) is
    /// exactly 10 pixels away (the square root of 36 + 64), so the pending band becomes Banding.
    /// </summary>
    protected override void OnEventMouseMove(Vector3 mousePosition, Vector3 mouseDelta)
    {
        PruneSelection();

        if (state == State.PendingBand && (mousePosition - pressPosition).magnitude >= dragThreshold
            && !StoreUIManager.Instance.hoveringStoreUI && !UIDragHandler.isDraggingAnyUI)
        {
            state = State.Banding;
            //Hold the input until the band is released
            InputActionManager.current.ResetAfter(this);
        }

        // Runs on the same move that promoted the state, so the band appears immediately.
        if (state == State.Banding) UpdateBand(mousePosition);

        // Unlike the band, a group drag starts without the store UI or UI-drag checks.
        if (state == State.PendingGroupDrag && (mousePosition - pressPosition).magnitude >= dragThreshold)
        {
            StartGroupDrag();
        }
    }

    protected override bool OnEventUpdate()
    {
        PruneSelection();

        // The pattern binds before &&, so this reads as "one of the key-held states, and the key
        // is no longer down". It catches a release that was never delivered. Selected is excluded
        // because the key is up there by design.
        if (state is State.PendingBand or State.Banding or State.PendingGroupDrag or State.GroupDragging && !Input.GetKey(key))
        {
            OnEventReset();
            return false;
        }

        if (state == State.GroupDragging)
        {
            MoveGhosts();
            UpdateDropTarget();
        }

        // Refreshed every frame so highlights follow items that change slots. During Banding,
        // UpdateBand already refreshes them on each move.
        if (selectedItems.Count > 0 && state != State.Banding)
        {
            if (precisePlacementActive) ClearSelectionHighlightNodes();
            else RefreshSelectionHighlight();
        }

        // True only while a band or a group drag is in progress or about to start. Selected and
        // PendingBand return false.
        return state is State.Banding or State.PendingGroupDrag or State.GroupDragging;
    }

    /// <summary>
    /// RestoreGhosts must run before ClearSelection, because it walks selectedItems to undo the
    /// drag visuals.
    /// </summary>
    protected override void OnEventReset()
    {
        //Safety fallback for input resets or state leaks
        if (state == State.GroupDragging) RestoreGhosts();
        ClearSelection();
        HideBand();
        ClearDropTarget();
        bandWindow = null;
        bandInventory = null;
        pressPosition = Vector3.zero;
        state = State.Idle;
    }

    /// <summary>
    /// Returns whether there was anything to cancel. An idle handler is left untouched.
    /// </summary>
    public bool Cancel()
    {
        if (state == State.Idle) return false;
        OnEventReset();
        return true;
    }

    /// <summary>
    /// Returns true if the given item is part of the selected group while the group is being dragged
    /// </summary>
    public bool IsGroupDraggingItem(GameItem item)
    {
        // The pattern match yields false for any GameItem that is not a GameItemElement.
        return state == State.GroupDragging && item is GameItemElement element && selectedItems.Contains(element);
    }

    /// <summary>
    /// Removes selection entries whose items were destroyed (e.g. stacked into other items) or moved into another inventory
    /// </summary>
    private void PruneSelection()
    {
        if (selectedItems.Count == 0) return;

        // Walks backwards so RemoveAt leaves the indices still to visit unchanged.
        for (int i = selectedItems.Count - 1; i >= 0; i--)
        {
            GameItemElement element = selectedItems[i];
            bool removed = element == null || element.IsDestroyed();
            // Only items with a recorded home can count as moved. During Banding homes are not yet
            // recorded, so items under a live band are never pruned for moving.
            bool moved = !removed && selectedHomes.TryGetValue(element, out GameInventory home)
                && element.parentInventory != home;

            if (!removed && !moved) continue;

            selectedItems.RemoveAt(i);
            dragOffsets.Remove(element);
            selectedHomes.Remove(element);

            //Items that were moved into another inventory are shown on their own again
            if (!removed) RestoreLiveGhost(element);
        }


        // Highlight nodes destroyed elsewhere are dropped so later loops skip them.
        selectionHighlights.RemoveAll(node => node == null);

        // State is set to Idle before the reset, so OnEventReset skips RestoreGhosts. The
        // selection is empty at this point anyway.
        if (selectedItems.Count == 0 && (state is State.Selected or State.PendingGroupDrag or State.GroupDragging))
        {
            state = State.Idle;
            OnEventReset();
        }
    }

    /// <summary>
    /// Makes a pruned item visible again after its drag visuals were abandoned
    /// </summary>
    private void RestoreLiveGhost(GameItemElement element)
    {
        // Destroyed items are skipped, so callers may pass entries that are already gone.
        if (element == null || element.IsDestroyed()) return;
        element.fakeBackground.image.raycastTarget = true;
        // The fake background is switched off and the item revalidated only while its fakeMiddle
        // is still parented to the overlay root.
        if (element.fakeMiddle.parent == RenderHandler.current.overlayRoot)
        {
            element.ToggleFakeBackground(false, 1, 1);
            element.Validate();
        }
    }
    /// <summary>
    /// With nonOwnedOnly, only entries that are gone or fail GeneralHelper.IsItemOwned are removed,
    /// and the rest of the selection stays active. The return value then says whether anything was
    /// removed. Without the flag, everything is reset and the result is true whenever the handler
    /// was busy.
    /// </summary>
    public bool CustomCancel(bool nonOwnedOnly = false)
    {
        if (state == State.Idle) return false;
        if (nonOwnedOnly)
        {
            bool removedAny = false;
            for (int i = selectedItems.Count - 1; i >= 0; i--)
            {
                GameItemElement item = selectedItems[i];
                if (item == null || item.IsDestroyed() || !GeneralHelper.IsItemOwned(item))
                {
                    selectedItems.RemoveAt(i);
                    dragOffsets.Remove(item);
                    selectedHomes.Remove(item);
                    RestoreLiveGhost(item);
                    removedAny = true;
                }
            }
            // An emptied selection still needs a full reset to clear the band, the drop highlights
            // and the state.
            if (selectedItems.Count == 0)
            {
                state = State.Idle;
                OnEventReset();
            }
            return removedAny;
        }
        OnEventReset();
        return true;
    }

    /// <summary>
    /// Checks whether the pointer is over a UI drag handler or a node with drag callbacks
    /// </summary>
    private static bool IsPointerOverDragSurface(Vector2 screenPosition)
    {
        var pointerData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current)
        {
            position = screenPosition
        };
        var raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerData, raycastResults);

        if (raycastResults.Count == 0) return false;

        var raycastedObject = raycastResults[0].gameObject;
        if (raycastedObject.GetComponentInParent<UIDragHandler>() != null) return true;

        var raycastedNode = raycastedObject.GetComponent<TreeNodeRender>();
        if (raycastedNode == null || raycastedNode.eventHandler == null) return false;

        return raycastedNode.eventHandler.mouseDragFunc.Count > 0
               || raycastedNode.eventHandler.mouseBeginDragFunc.Count > 0;
    }

    //Band

    private void EnsureBandNode()
    {
        if (bandNode != null) return;

        // The band lives on the overlay root. Its own image stays disabled, so only the four edges
        // draw.
        bandNode = TreeNodeRender.Instantiate().SetParent(RenderHandler.current.overlayRoot);
        bandNode.image.enabled = false;
        // Raycasts are disabled on the band and its edges so they never block the raycasts used
        // for selection and drop.
        bandNode.image.raycastTarget = false;
        // A top-left pivot matches the anchoredPosition of (min.x, max.y) set in UpdateBand.
        bandNode.rectTransform.pivot = new Vector2(0, 1);

        for (int i = 0; i < bandEdges.Length; i++)
        {
            var edge = TreeNodeRender.Instantiate().SetParent(bandNode);
            edge.image.sprite = null;
            edge.image.color = new Color32(213, 210, 184, 255);
            edge.image.raycastTarget = false;
            edge.image.enabled = false;
            bandEdges[i] = edge;
        }
    }

    private void UpdateBand(Vector3 mousePosition)
    {
        EnsureBandNode();

        var overlay = RenderHandler.current.overlayRoot;
        // Both corners are converted to overlay-local space. Example: with local points (100,200)
        // and (40,260), min is (40,200), max is (100,260), size is (60,60), and the band is pinned
        // at (40,260).
        Vector2 localA = overlay.rectTransform.InverseTransformPoint(pressPosition);
        Vector2 localB = overlay.rectTransform.InverseTransformPoint(mousePosition);
        Vector2 min = Vector2.Min(localA, localB);
        Vector2 max = Vector2.Max(localA, localB);
        Vector2 size = max - min;

        //The band is pivoted at its top left corner. Kept topmost so it draws over the selected items
        bandNode.rectTransform.SetAsLastSibling();
        bandNode.rectTransform.anchoredPosition = new Vector2(min.x, max.y);
        bandNode.rectTransform.sizeDelta = size;

        // Edges are one unit thick. With size (60,60), the bottom edge sits at y -59 and the right
        // edge at x 59. Mathf.Max keeps a band smaller than one unit from pushing those edges
        // outward.
        float t = 1f;
        SetBandEdge(bandEdges[0], new Vector2(0, 0), new Vector2(size.x, t));
        SetBandEdge(bandEdges[1], new Vector2(0, -Mathf.Max(0, size.y - t)), new Vector2(size.x, t));
        SetBandEdge(bandEdges[2], new Vector2(0, 0), new Vector2(t, size.y));
        SetBandEdge(bandEdges[3], new Vector2(Mathf.Max(0, size.x - t), 0), new Vector2(t, size.y));

        //The selection is re-picked on every move of the band
        Vector2 minScreen = Vector2.Min(pressPosition, mousePosition);
        Vector2 maxScreen = Vector2.Max(pressPosition, mousePosition);
        // The list is replaced on each move, so shrinking the band deselects items it no longer
        // covers.
        selectedItems.Clear();
        selectedItems.AddRange(ComputeBandItems(Rect.MinMaxRect(minScreen.x, minScreen.y, maxScreen.x, maxScreen.y)));
        RefreshSelectionHighlight();
    }

    private static void SetBandEdge(TreeNodeRender edge, Vector2 anchoredPosition, Vector2 size)
    {
        edge.rectTransform.anchoredPosition = anchoredPosition;
        edge.rectTransform.sizeDelta = size;
        edge.image.enabled = true;
    }

    private void HideBand()
    {
        if (bandNode == null) return;
        bandNode.image.enabled = false;
        foreach (var edge in bandEdges)
        {
            if (edge != null) edge.image.enabled = false;
        }
    }

    /// <summary>
    /// The world space rect of a pixel element body
    /// </summary>
    private static Rect GetElementWorldRect(PixelElement element)
    {
        var rect = element.handler.rectTransform;
        var pos = rect.position;
        var scale = rect.lossyScale;
        float pw = element.widthPixels * scale.x;
        float ph = element.heightPixels * scale.y;
        return Rect.MinMaxRect(pos.x, pos.y - ph, pos.x + pw, pos.y);
    }

    /// <summary>
    /// Checks whether any cell of the shape overlaps the band. Also returns the center of the first overlap found.
    /// </summary>
    private static bool BandOverlapsItemShape(GameItemElement element, Rect bandRect, Rect clipRect, bool hasClip, out Vector2 sweptCenter)
    {
        sweptCenter = default;
        var shape = element.modifiedShape;
        if (shape == null) return false;

        Vector3 origin = element.middle.rectTransform.position;
        Vector3 scale = element.middle.rectTransform.lossyScale;
        float cell = UISettings.current.gridSize * scale.x;
        float cellY = UISettings.current.gridSize * scale.y;

        for (int y = 0; y < shape.height; y++)
        {
            for (int x = 0; x < shape.width; x++)
            {
                if (shape.GetLocal(x, y) == 0) continue;
                var (gx, gy) = shape.ForwardTransform(x, y);
                float cellLeft = origin.x + (gx - shape.minX) * cell;
                float cellTop = origin.y - (gy - shape.minY) * cellY;
                float cellRight = cellLeft + cell;
                float cellBottom = cellTop - cellY;

                // Cells are trimmed to the inventory body, and cells fully outside it are skipped,
                // so scrolled-out parts of an item cannot be swept.
                if (hasClip)
                {
                    cellLeft = Mathf.Max(cellLeft, clipRect.xMin);
                    cellBottom = Mathf.Max(cellBottom, clipRect.yMin);
                    cellRight = Mathf.Min(cellRight, clipRect.xMax);
                    cellTop = Mathf.Min(cellTop, clipRect.yMax);
                    if (cellRight <= cellLeft || cellTop <= cellBottom) continue;
                }

                // Strict comparisons mean a band that only touches a cell edge does not select it.
                if (bandRect.xMin >= cellRight || bandRect.xMax <= cellLeft || bandRect.yMin >= cellTop || bandRect.yMax <= cellBottom) continue;

                // The reported point is the middle of the band-and-cell intersection of the first
                // overlapping cell found.
                sweptCenter = new Vector2((Mathf.Max(bandRect.xMin, cellLeft) + Mathf.Min(bandRect.xMax, cellRight)) / 2f,
                                          (Mathf.Max(bandRect.yMin, cellBottom) + Mathf.Min(bandRect.yMax, cellTop)) / 2f);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Candidates come from the press context: a window, an inventory, or the items of every
    /// visible window. Each candidate must still be live, sit in an inventory, not be a debug menu
    /// item, allow removing at least one unit, not be pinned, and have an active handler.
    /// </summary>
    private List<GameItemElement> ComputeBandItems(Rect bandRect)
    {
        var result = new List<GameItemElement>();
        var candidates = new List<GameItem>();
        bool anyContext = false;
        if (bandWindow != null)
        {
            candidates.AddRange(GraphUtils.FindChildrenType<GameItem>(bandWindow));
        }
        else if (bandInventory != null)
        {
            candidates.AddRange(bandInventory.childItems);
        }
        else
        {
            anyContext = true;
            foreach (var window in WindowsHandler.current.visibleWindows)
            {
                if (window != null) candidates.AddRange(GraphUtils.FindChildrenType<GameItem>(window));
            }
        }

        foreach (var candidate in candidates)
        {
            if (candidate is not GameItemElement element || element.IsDestroyed()
                || element.parentInventory == null || element.isDebugMenu || !element.MayRemove() || element.MaxNumRemove() < 1
                || ItemPinHelper.IsPinned(element) || element.handler == null || !element.handler.gameObject.activeInHierarchy) continue;

            //The part of the item body that the band is allowed to select, if it is clipped by its inventory
            Rect elementRect = default;
            bool hasClip = false;
            // Clipping applies only when the parent inventory is a PixelElement with a non-empty
            // body.
            if (element.parentInventory is PixelElement parentElement)
            {
                elementRect = GetElementWorldRect(parentElement);
                hasClip = elementRect.width > 0 && elementRect.height > 0;
            }

            //Without a context, only items that are topmost at the overlap are selected
            if (!BandOverlapsItemShape(element, bandRect, elementRect, hasClip, out Vector2 sweptCenter)) continue;
            // Guards against the same element appearing twice among the candidates.
            if (result.Contains(element)) continue;
            // The topmost check uses a single point, the overlap center of the first overlapping
            // cell.
            if (!anyContext || RenderHandler.RaycastElement<GameItem>(sweptCenter) == candidate) result.Add(element);
        }

        return result;
    }

    /// <summary>
    /// The band is hidden and its context dropped whether or not anything was caught.
    /// </summary>
    private void FinalizeBand()
    {
        HideBand();
        bandWindow = null;
        bandInventory = null;

        if (selectedItems.Count == 0)
        {
            ClearSelection();
            state = State.Idle;
            return;
        }

        state = State.Selected;
        // Recording homes here is what lets PruneSelection later detect items moved by other
        // means.
        selectedHomes.Clear();
        foreach (var item in selectedItems) selectedHomes[item] = item.parentInventory;
        RefreshSelectionHighlight();

        // The tutorial is notified only when the band selected at least one item.
        if (TutorialUIManager.Instance != null) TutorialUIManager.Instance.OnMultiSelect();
    }


    //Selection

    private void ClearSelectionHighlightNodes()
    {
        foreach (var node in selectionHighlights)
        {
            if (node != null) node.image.enabled = false;
        }
        selectionHighlights.Clear();
    }

    /// <summary>
    /// Items for which GetIncompleteItemInventorySlot yields no slot get no highlight, but they
    /// stay selected.
    /// </summary>
    private void RefreshSelectionHighlight()
    {
        ClearSelectionHighlightNodes();
        foreach (var item in selectedItems)
        {
            SlotMarker slot = item.parentInventory?.GetIncompleteItemInventorySlot(item);
            if (slot == null) continue;

            var nodes = item.parentInventory.HighlightSlot(slot, RenderHandler.BackgroundColor.Blue);
            if (nodes != null) selectionHighlights.AddRange(nodes);
        }
    }

    /// <summary>
    /// Leaves state and item visuals untouched. Callers set the state themselves and undo drag
    /// visuals first where needed.
    /// </summary>
    private void ClearSelection()
    {
        ClearSelectionHighlightNodes();
        selectedItems.Clear();
        dragOffsets.Clear();
        selectedHomes.Clear();
    }

    //Group Drag

    private void StartGroupDrag()
    {
        // Removability is checked again because it may have changed since the band was drawn.
        selectedItems.RemoveAll(e => e.parentInventory == null || !e.MayRemove() || e.MaxNumRemove() < 1);
        if (selectedItems.Count == 0)
        {
            ClearSelection();
            state = State.Idle;
            return;
        }

        dragOffsets.Clear();
        Vector2 cursor = RenderHandler.current.overlayRoot.rectTransform.InverseTransformPoint(Input.mousePosition);
        foreach (var item in selectedItems)
        {
            // Each item's open windows are closed and a translucent fake copy is shown at
            // dragOpacity. Its shape is copied into tempShape, which TryGetPreciseDelta uses for
            // the landing query. Raycasts on the fake are disabled so drop raycasts see what lies
            // beneath.
            item.contentWindow?.Hide();
            item.examineWindow?.Hide();
            item.UpdateFakeReal(item.MaxNumRemove());
            item.ToggleFakeBackground(true, UISettings.current.dragOpacity, 1);
            item.tempShape.Set(item.modifiedShape);
            item.fakeBackground.image.raycastTarget = false;

            // Example: an item centered at (50,20) with the cursor at (30,10) gets offset (20,10).
            // With the cursor later at (100,100), its target is (120,110).
            var (x, y) = item.GetCenteredPosition();
            dragOffsets[item] = new Vector2(x, y) - cursor;
        }

        state = State.GroupDragging;
        InputActionManager.current.ResetAfter(this);
        // Sounds come from the first selected item only.
        AudioManager.Instance.TryPlayOne(selectedItems[0].soundDragStart, selectedItems[0].soundDragEnd);
    }

    private void MoveGhosts()
    {
        Vector2 cursor = RenderHandler.current.overlayRoot.rectTransform.InverseTransformPoint(Input.mousePosition);
        // Exponential easing: with speed 20 and a frame of 0.016 s, each item covers 32% of its
        // remaining distance that frame. Frames of 0.05 s or longer snap it straight to target,
        // and speed 0 leaves it still.
        float factor = Mathf.Clamp(dragSnapAnimationSpeed * Time.deltaTime, 0f, 1f);

        foreach (var item in selectedItems)
        {
            if (!dragOffsets.TryGetValue(item, out Vector2 offset)) continue;
            Vector2 target = cursor + offset;
            var (currentX, currentY) = item.GetCenteredPosition();
            item.SetCenteredPosition(target.x * factor + currentX * (1 - factor), target.y * factor + currentY * (1 - factor));
        }
    }

    private void UpdateDropTarget()
    {
        Vector3 mousePosition = Input.mousePosition;
        var itemUnderCursor = RenderHandler.RaycastElement<GameItem>(mousePosition);
        // Selected items under the cursor are ignored so the dragged copies never become their own
        // target. An inventory is looked up only when no other item is hit.
        if (itemUnderCursor is GameItemElement itemUnderCursorElement && selectedItems.Contains(itemUnderCursorElement))
        {
            itemUnderCursor = null;
        }
        GameInventory inventory = null;
        if (itemUnderCursor == null)
        {
            inventory = RenderHandler.RaycastFindParentElement<GameInventory>(mousePosition);
        }

        GameInventory commonHome = GetCommonHomeInventory();
        // Precise mode needs empty inventory space that supports group placement and a selection
        // that all comes from one inventory. The target must also be that same inventory, or Shift
        // must be held. So moving within the home grid always keeps the formation.
        bool preciseTarget = itemUnderCursor == null && inventory != null
            && inventory.SupportsGroupPlacement && commonHome != null
            && (inventory == commonHome || IsPreciseModifierHeld());

        //Nothing changed, only the precise preview follows the cursor
        if (itemUnderCursor == hoverItem && inventory == hoverInventory && preciseTarget == precisePlacementActive)
        {
            // Only the preview is redrawn here, because it depends on the cursor position even
            // when the target is unchanged.
            if (preciseTarget) RefreshPrecisePreview(inventory);
            return;
        }

        foreach (var node in hoverHighlightNodes)
        {
            if (node != null) node.image.enabled = false;
        }
        hoverHighlightNodes.Clear();
        foreach (var node in hoverInventoryNodes)
        {
            if (node != null) node.image.enabled = false;
        }
        hoverInventoryNodes.Clear();
        ClearPrecisePreviewNodes();

        if (preciseTarget)
        {
            RefreshPrecisePreview(inventory);
        }
        else if (inventory != null)
        {
            // Blue when the player may insert there and at least one selected item may have a
            // valid slot, otherwise red.
            bool valid = GeneralHelper.MayPlayerInsertInto(inventory)
                && selectedItems.Any(s => inventory.MayHaveValidInventorySlot(s));
            var nodes = inventory.HighlightWholeInventory(valid ? RenderHandler.BackgroundColor.Blue : RenderHandler.BackgroundColor.Red);
            if (nodes != null) hoverInventoryNodes.AddRange(nodes);
        }

        if (itemUnderCursor != null)
        {
            // && binds tighter than ||, so this reads as "insert allowed and some item fits", or
            // "some item stacks", or "some item can target it".
            bool valid = GeneralHelper.MayPlayerInsertInto(itemUnderCursor) && selectedItems.Any(s => itemUnderCursor.MayHaveValidInventorySlot(s))
                         || selectedItems.Any(s => itemUnderCursor.MayStack(s))
                         || selectedItems.Any(s => s.MayTarget(itemUnderCursor) && s.CanTarget(itemUnderCursor));

            SlotMarker slot = itemUnderCursor.GetIncompleteSlotInInventory();
            var nodes = slot?.inventory?.HighlightSlot(slot, valid ? RenderHandler.BackgroundColor.Blue : RenderHandler.BackgroundColor.Red);
            if (nodes != null) hoverHighlightNodes.AddRange(nodes);
        }

        hoverItem = itemUnderCursor;
        hoverInventory = inventory;
        precisePlacementActive = preciseTarget;
    }

    /// <summary>
    /// The single inventory that every selected item came from, or null if they are spread out (per item highlight then)
    /// </summary>
    private GameInventory GetCommonHomeInventory()
    {
        GameInventory common = null;
        foreach (var item in selectedItems)
        {
            if (item.parentInventory == null) return null;
            if (common == null) common = item.parentInventory;
            else if (common != item.parentInventory) return null;
        }
        return common;
    }

    /// <summary>
    /// The first selected item is the anchor. The inventory is asked where it would land from its
    /// ghost position, and the shift is measured in grid cells. Example: anchor minimum (2,3) and
    /// landing minimum (5,1) give a delta of (3,-2), which is applied to every item so the
    /// formation is kept.
    /// </summary>
    private bool TryGetPreciseDelta(GameInventory inventory, out int deltaX, out int deltaY)
    {
        deltaX = 0;
        deltaY = 0;
        if (selectedItems.Count == 0) return false;
        var anchor = selectedItems[0];
        if (anchor.IsDestroyed()) return false;
        var anchorSlot = inventory.TryInventorySlot(anchor, anchor.unitCount,
            anchor.GetFakeRotatorCenteredPosition(), anchor.tempShape, anchor.modifiedState);
        if (anchorSlot?.itemGridShape == null) return false;
        deltaX = anchorSlot.itemGridShape.minX - anchor.modifiedShape.minX;
        deltaY = anchorSlot.itemGridShape.minY - anchor.modifiedShape.minY;
        return true;
    }

    /// <summary>
    /// Returns a copy of the item's shape with its minimum corner moved by the delta.
    /// </summary>
    private static GridShape TranslatedShape(GameItemElement element, int deltaX, int deltaY)
    {
        var shape = element.modifiedShape;
        return new GridShapeBuilder(shape).SetPosition(shape.minX + deltaX, shape.minY + deltaY).Build();
    }

    private static bool IsPreciseModifierHeld()
    {
        return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    }

    /// <summary>
    /// All or nothing: a single failing item rejects the whole formation. Each item must allow
    /// removing its full unit count, since a formation move does not split stacks. A target other
    /// than the common home also needs insert permission and a valid slot for every item. Each
    /// shifted shape is checked together with the list of all selected items.
    /// </summary>
    private bool IsFormationValid(GameInventory inventory, int deltaX, int deltaY)
    {
        if (selectedItems.Count == 0) return false;
        if (inventory.IsInsertLocked()) return false;
        bool foreignTarget = inventory != GetCommonHomeInventory();
        if (foreignTarget && !GeneralHelper.MayPlayerInsertInto(inventory)) return false;
        var allItems = new List<GameItem>(selectedItems);
        foreach (var element in selectedItems)
        {
            if (element.IsDestroyed() || element.parentInventory == null) return false;
            if (!element.MayRemove() || element.MaxNumRemove() < element.unitCount) return false;
            if (foreignTarget && !inventory.MayHaveValidInventorySlot(element)) return false;
            if (!inventory.CheckShapePlacement(element, TranslatedShape(element, deltaX, deltaY), allItems)) return false;
        }
        return true;
    }

    private void RefreshPrecisePreview(GameInventory inventory)
    {
        ClearPrecisePreviewNodes();
        if (!TryGetPreciseDelta(inventory, out int deltaX, out int deltaY)) return;

        // One color for the whole formation, because it is placed entirely or not at all.
        var color = IsFormationValid(inventory, deltaX, deltaY)
            ? RenderHandler.BackgroundColor.Blue
            : RenderHandler.BackgroundColor.Red;
        foreach (var element in selectedItems)
        {
            var marker = new SlotMarker();
            marker.item = element;
            marker.inventory = inventory;
            marker.itemGridShape = TranslatedShape(element, deltaX, deltaY);
            var nodes = inventory.HighlightSlot(marker, color);
            if (nodes != null) precisePreviewNodes.AddRange(nodes);
        }
    }

    private void ClearPrecisePreviewNodes()
    {
        foreach (var node in precisePreviewNodes)
        {
            if (node != null) node.image.enabled = false;
        }
        precisePreviewNodes.Clear();
    }

    /// <summary>
    /// Everything is expelled first, so no selected item's old cells are still occupied when
    /// another selected item is accepted into them. The acceptance is unchecked because
    /// IsFormationValid has already passed.
    /// </summary>
    private void CommitPrecisePlacement(GameInventory inventory, int deltaX, int deltaY)
    {
        var elements = new List<GameItemElement>(selectedItems);
        foreach (var element in elements)
        {
            if (!element.IsDestroyed()) element.parentInventory?.Expel(element);
        }
        foreach (var element in elements)
        {
            if (element.IsDestroyed()) continue;
            element.modifiedShape = new GridShapeBuilder(element.modifiedShape)
                .SetTransform(TranslatedShape(element, deltaX, deltaY));
            inventory.UncheckedAccept(element);
        }
    }

    /// <summary>
    /// Emptying the cached target makes the next UpdateDropTarget rebuild every highlight.
    /// </summary>
    private void ClearDropTarget()
    {
        foreach (var node in hoverHighlightNodes)
        {
            if (node != null) node.image.enabled = false;
        }
        hoverHighlightNodes.Clear();
        foreach (var node in hoverInventoryNodes)
        {
            if (node != null) node.image.enabled = false;
        }
        hoverInventoryNodes.Clear();
        ClearPrecisePreviewNodes();
        precisePlacementActive = false;
        hoverItem = null;
        hoverInventory = null;
    }

    //Transfer

    private void EndGroupDrag()
    {
        // The target is resolved the same way as in UpdateDropTarget.
        Vector3 mousePosition = Input.mousePosition;
        var itemUnderCursor = RenderHandler.RaycastElement<GameItem>(mousePosition);
        if (itemUnderCursor is GameItemElement itemUnderCursorElement && selectedItems.Contains(itemUnderCursorElement))
        {
            itemUnderCursor = null;
        }
        GameInventory targetInventory = null;
        if (itemUnderCursor == null)
        {
            targetInventory = RenderHandler.RaycastFindParentElement<GameInventory>(mousePosition);
        }

        bool blockedDrop = false;
        if (itemUnderCursor == null && targetInventory == null)
        {
            // Used only when neither an item nor an inventory is hit. A drop found this way sets
            // blockedDrop, which rules out formation placement but still allows per-item transfer.
            targetInventory = MachineryTabs.FindDropInventoryAt(mousePosition);
            blockedDrop = targetInventory != null;
        }

        // OnEventRelease prunes before calling here and an emptied selection resets to Idle, so
        // index 0 exists. Sounds are read now because the items may be destroyed by the transfer.
        var items = new List<GameItemElement>(selectedItems);
        string soundA = items[0].soundDragStart;
        string soundB = items[0].soundDragEnd;

        bool handled = false;
        if (itemUnderCursor == null && targetInventory != null && targetInventory.SupportsGroupPlacement && !blockedDrop)
        {
            GameInventory home = GetCommonHomeInventory();
            if (home != null && (home == targetInventory || IsPreciseModifierHeld()))
            {
                //Move the selection as one formation, or not at all
                if (TryGetPreciseDelta(targetInventory, out int deltaX, out int deltaY)
                    && IsFormationValid(targetInventory, deltaX, deltaY))
                {
                    CommitPrecisePlacement(targetInventory, deltaX, deltaY);
                }
                // Set even when the formation is invalid, so the items simply stay where they were
                // and no per-item fallback runs.
                handled = true;
            }
        }

        if (!handled)
        {
            foreach (var item in items)
            {
                if (item.IsDestroyed() || item.parentInventory == null || !item.MayRemove() || item.MaxNumRemove() < 1) continue;

                // An earlier item's action, such as stacking, can consume the target, which stops
                // the remaining items from using it.
                if (itemUnderCursor is GameItemElement itemUnderCursorElement1 && itemUnderCursorElement1.IsDestroyed())
                {
                    itemUnderCursor = null;
                }

                if (itemUnderCursor != null && item != itemUnderCursor)
                {
                    // Tried in order for each item: insert into the item, then stack onto it, then
                    // run a target behaviour.
                    if (GeneralHelper.MayPlayerInsertInto(itemUnderCursor) && itemUnderCursor.MayHaveValidInventorySlot(item))
                    {
                        GraphUtils.TryAcceptAll(itemUnderCursor, item);
                    }
                    else if (itemUnderCursor.MayStack(item))
                    {
                        itemUnderCursor.GetStackSlot(item)?.TryAcceptOnce();
                    }
                    else if (item.MayTarget(itemUnderCursor) && item.CanTarget(itemUnderCursor))
                    {
                        ItemBehaviourManager.current.Target(item, itemUnderCursor);
                        //The target may have been used up by the behaviour
                        if (itemUnderCursor is GameItemElement itemUnderCursorElement2 && itemUnderCursorElement2.IsDestroyed()) continue;
                        if (!item.IsDestroyed() && item.MayTarget(itemUnderCursor) && item.CanTarget(itemUnderCursor))
                        {
                            item.Target(itemUnderCursor);
                        }
                    }
                }
                else if
                (
                    targetInventory != null
                    && GeneralHelper.MayPlayerInsertInto(targetInventory)
                    && item.parentInventory != targetInventory
                )
                {
                    // Items already in the target inventory are skipped.
                    GraphUtils.TryAcceptAll(targetInventory, item);
                }
            }
        }

        // Runs after the transfer so items that ended up without an inventory are destroyed there.
        RestoreGhosts();
        ClearDropTarget();

        if (targetInventory != null)
        {
            // Visible windows that contain the target inventory are brought to the front.
            WindowsHandler.current.visibleWindows
                .FindAll(w => GraphUtils.FindChildEqualsIgnoreType<GameItem>(w, targetInventory))
                .ForEach(w => w.ToFront(false));
        }

        ClearSelection();
        state = State.Idle;

        // The sound pair is passed in the reverse order from the one used at drag start.
        AudioManager.Instance.TryPlayOne(soundB, soundA);
    }

    /// <summary>
    /// Every item that is still alive gets its normal visuals back. Items left without a parent
    /// inventory are destroyed. This must run before ClearSelection, since it walks selectedItems.
    /// </summary>
    private void RestoreGhosts()
    {
        foreach (var item in selectedItems)
        {
            if (item == null || item.IsDestroyed()) continue;
            item.fakeBackground.image.raycastTarget = true;
            item.ToggleFakeBackground(false, 1, 1);
            item.Validate();
            if (item.parentInventory == null) item.Destroy();
        }
        dragOffsets.Clear();
    }
}
