/*
 * Lets the player pick an item as a source and then click another item to use it on, or click the
 * selected item again to activate it. A plain selection ends after one use, while equip mode keeps
 * a translucent copy of the item's sprite under the mouse and stays engaged across uses until it
 * is cancelled or the item stops qualifying. Selecting sets currentItem, colours the source's own
 * slot green and every possible target's slot blue, and plays a sound. Each update raycasts under
 * the mouse, recolours the hovered target and builds a tooltip describing what a click would do.
 * Every exit runs through OnEventReset, which clears the selection, highlights, tooltip and
 * cursor.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemSelectHandler : EmptyActionHandler, Cancelable
{
    /// <summary>
    /// Static instance assigned in Awake; QuickChooseHandler registers it as one of its
    /// Cancelables.
    /// </summary>
    public static ItemSelectHandler current;
    [SerializeField] public KeyCode key;
    /// <summary>
    /// When true, a primary click on a selectable item while nothing is selected selects it
    /// directly; when false, only TrySelectItem and TryEquipItem start a selection.
    /// </summary>
    public bool auto = true;

    /// <summary>
    /// The source item; null means the handler is idle, and OnEventUpdate reports itself active
    /// only while this is set.
    /// </summary>
    private GameItem currentItem = null;
    /// <summary>
    /// True only between TryEquipItem and the next OnEventReset; it decides whether a use continues
    /// the selection or ends it.
    /// </summary>
    private bool isEquipped = false;
    /// <summary>
    /// Created once on first equip and then only hidden or shown again, never destroyed here.
    /// </summary>
    private TreeNodeRender equipCursor = null;
    /// <summary>
    /// Item under the mouse on the previous update, kept so its slot can be set back from green to
    /// blue when the mouse moves off it.
    /// </summary>
    private GameItem lastItem = null;

    /// <summary>
    /// Holds the green highlight on the source item's own slot.
    /// </summary>
    private HighlightManager highlightManager = new();
    /// <summary>
    /// Render nodes that RefreshHighlights coloured blue, tracked so ClearMayHighlights can switch
    /// them off again.
    /// </summary>
    private List<TreeNodeRender> highlightedMayNodes = new();

    [SerializeField] public Vector2 tooltipTranslation = new Vector3(32, 0);
    /// <summary>
    /// Offset added in UpdateEquipCursorPosition after the cursor's own width is subtracted.
    /// </summary>
    [SerializeField] public Vector2 equipCursorTranslation = new Vector2(-12, -12);
    /// <summary>
    /// Pool of overlay nodes under the equip cursor; it grows on demand, and entries beyond the
    /// current item's overlays are deactivated rather than removed.
    /// </summary>
    private readonly List<TreeNodeRender> equipCursorOverlays = new();

    /// <summary>
    /// Reused on every update that builds a hover tooltip, and cleared before each build.
    /// </summary>
    private RichTextBuilder builder = new(60);

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake()
    {
        // Only one instance is reachable through current; a later Awake replaces an earlier one.
        current = this;
    }

    /// <summary>
    /// A new list is built on each access, so a changed key binding is picked up without
    /// re-registering.
    /// </summary>
    public override List<KeyCode> keyListeners => new List<KeyCode> { key, secondaryKey };

    /// <summary>
    /// Looked up from the key bindings on every access rather than cached.
    /// </summary>
    public KeyCode secondaryKey => KeyBindHelper.Get("secondary_click");

    /// <summary>True while an item is in equip mode (cursor follows mouse).</summary>
    public bool IsEquipped => isEquipped;

    /// <summary>Returns the item currently being equipped, or null.</summary>
    public GameItem GetEquippedItem() => isEquipped ? currentItem : null;

    /// <summary>
    /// Select an item for preview (tooltip + drop-target highlights) but
    /// do NOT enter equip mode.
    /// </summary>
    public void TrySelectItem(GameItem newItem)
    {
        var item = newItem;
        // A preview starts only when nothing is selected, so an existing selection or equip is
        // left untouched; unlike TryEquipItem, ownership is not checked.
        if (newItem != null && currentItem == null && item.MaySelectSlotItem() && item.CanSelectSlotItem())
            SelectItem(newItem);
    }

    /// <summary>
    /// Enter equip mode on an item.  The cursor will follow the mouse
    /// until the user clicks on a valid target (or the item is used).
    /// </summary>
    public void TryEquipItem(GameItem newItem)
    {
        var item = newItem;
        if (newItem == null)
            return;

        // Equip mode requires the item to be effectively owned, and ShouldExitEquip rechecks the
        // same rule on every update.
        if (!GeneralHelper.IsItemEffectivelyOwned(newItem))
            return;

        if (!item.MaySelectSlotItem() || !item.CanSelectSlotItem())
            return;

        // Auto-enable so Escape cancellation and dispatch work
        if (!enabled && StoreUIManager.Instance != null && StoreUIManager.Instance.hoveringStoreUI)
            Enable();

        // Resetting first tears down any earlier selection or equip, including the previous item's
        // drag-end sound, before the new item is selected.
        OnEventReset();
        SelectItem(newItem);
        // The flag is set after SelectItem, and the cursor is positioned at once so it appears at
        // the mouse on this frame instead of the next update.
        isEquipped = true;
        ShowEquipCursor(newItem);
        UpdateEquipCursorPosition();
    }

    private void SelectItem(GameItem newItem)
    {
        InputActionManager.current.ResetAfter(this);
        currentItem = newItem;
        RefreshHighlights(newItem);
        // Passes the item's select, drag-start and drag-end sounds to AudioManager.TryPlayOne.
        AudioManager.Instance.TryPlayOne(currentItem.soundSelect, currentItem.soundDragStart, currentItem.soundDragEnd);
    }

    /// <summary>
    /// Rebuilds drop-target highlights based on the current sourceItem.
    /// </summary>
    private void RefreshHighlights(GameItem sourceItem)
    {
        GameItem sourceItemNode = sourceItem;
        // Both highlight sets are cleared before rebuilding, so targets of an earlier source do
        // not stay blue.
        highlightManager.Clear();
        ClearMayHighlights();

        SlotMarker slot = sourceItemNode.GetIncompleteSlotInInventory();
        highlightManager.Try(slot, RenderHandler.BackgroundColor.Green);

        List<GameItem> mayItems = new List<GameItem>();
        // Collects, from every visible window, each item that the source MayTarget.
        foreach (GraphNodeWindow window in WindowsHandler.current.visibleWindows)
            mayItems.AddRange(GraphUtils.FindChildrenType<GameItem>(window, delegate (GameItem curNode) {
                return sourceItemNode.MayTarget(curNode);
            }, null));

        foreach (GameItem item in mayItems)
        {
            // Items without a parentInventory are skipped; any nodes returned are recorded so they
            // can be switched off later.
            List<TreeNodeRender> nodes = item.parentInventory?.HighlightSlot(
                item.GetIncompleteSlotInInventory(),
                RenderHandler.BackgroundColor.Blue,
                doReplace: true
            );
            if (nodes != null)
                highlightedMayNodes.AddRange(nodes);
        }
    }

    private void ClearMayHighlights()
    {
        // Null checks let nodes that were destroyed since highlighting be skipped.
        foreach (var node in highlightedMayNodes)
            if (node != null && node.image != null) node.image.enabled = false;
        highlightedMayNodes.Clear();
    }

    private void ShowEquipCursor(GameItem item)
    {
        if (equipCursor == null)
        {
            // The overlay pool is emptied together with creating a fresh cursor, since pooled
            // overlays are parented to the cursor.
            equipCursor = TreeNodeRender.Instantiate().SetParentOverlayRoot();
            equipCursor.gameObject.name = "EquipCursorNode";
            equipCursorOverlays.Clear();
        }

        var element = item as GameItemElement;
        Sprite sprite = element?.background.image.sprite;
        // Only a GameItemElement with a background sprite gets a visible cursor; otherwise this
        // returns before anything is enabled.
        if (sprite == null) return;
        equipCursor.image.sprite = sprite;
        equipCursor.image.SetNativeSize();
        // White tint with the drag opacity as alpha; raycastTarget is turned off so the cursor
        // does not take UI raycasts meant for what lies beneath it.
        equipCursor.image.color = new Color(1, 1, 1, UISettings.current.dragOpacity);
        equipCursor.image.raycastTarget = false;
        equipCursor.image.enabled = true;
        // Moved to last sibling so it draws above the other nodes under the same parent.
        equipCursor.rectTransform.SetAsLastSibling();

        CopyEquipCursorOverlays(element);
    }

    private void CopyEquipCursorOverlays(GameItemElement element)
    {
        // Counts pool entries filled in this call; the remainder are hidden after the loop.
        int usedOverlays = 0;

        foreach (TreeNodeRender sourceOverlay in element.GetActiveInnateSpriteMods())
        {
            // The pool grows by one node whenever the item has more active overlays than the pool
            // holds.
            if (usedOverlays >= equipCursorOverlays.Count)
            {
                TreeNodeRender overlay = TreeNodeRender.Instantiate().SetParent(equipCursor);
                overlay.gameObject.name = "EquipCursorOverlay";
                overlay.image.raycastTarget = false;
                equipCursorOverlays.Add(overlay);
            }

            var overlayRender = equipCursorOverlays[usedOverlays];
            usedOverlays++;

            overlayRender.image.sprite = sourceOverlay.image.sprite;
            overlayRender.image.SetNativeSize();

            Color overlayColor = sourceOverlay.image.color;
            // Alpha is scaled rather than replaced, so an overlay at alpha 0.8 with a drag opacity
            // of 0.5 ends at 0.4.
            overlayColor.a *= UISettings.current.dragOpacity;
            overlayRender.image.color = overlayColor;

            RectTransform source = sourceOverlay.rectTransform;
            RectTransform target = overlayRender.rectTransform;
            target.anchorMin = source.anchorMin;
            target.anchorMax = source.anchorMax;
            target.pivot = source.pivot;
            target.localScale = source.localScale;
            target.localEulerAngles = source.localEulerAngles;
            // Overlays sit under the cursor, which stands in for the background, so positions are
            // made relative to it: an overlay at (10, 5) over a background at (4, 1) is placed at
            // (6, 4).
            target.anchoredPosition = source.anchoredPosition - element.background.rectTransform.anchoredPosition;
            overlayRender.image.enabled = true;
            overlayRender.gameObject.SetActive(true);
        }

        // Deactivates pool nodes left over from an earlier item that had more overlays.
        for (int i = usedOverlays; i < equipCursorOverlays.Count; i++)
            equipCursorOverlays[i].gameObject.SetActive(false);
    }

    private void HideEquipCursor()
    {
        // Hidden rather than destroyed, so ShowEquipCursor can reuse the same cursor and overlay
        // nodes.
        if (equipCursor != null && equipCursor.image != null)
            equipCursor.image.enabled = false;

        foreach (var overlay in equipCursorOverlays)
        {
            if (overlay != null)
                overlay.gameObject.SetActive(false);
        }
    }

    private void UpdateEquipCursorPosition()
    {
        if (equipCursor == null) return;
        // Subtracting the cursor's width puts the sprite to the left of the mouse; with the
        // default offset (-12, -12) and a sprite 32 wide, the offset becomes (-44, -12).
        Vector2 posTrans = equipCursorTranslation - new Vector2(equipCursor.rectTransform.sizeDelta.x, 0);
        equipCursor.rectTransform.anchoredPosition = (Vector2)equipCursor.rectTransform.parent.InverseTransformPoint(Input.mousePosition)
            + posTrans;
        // The world position is rounded to whole units, for example x 101.6 becomes 102, while z
        // is kept.
        equipCursor.rectTransform.position = new Vector3(
            Mathf.RoundToInt(equipCursor.rectTransform.position.x),
            Mathf.RoundToInt(equipCursor.rectTransform.position.y),
            equipCursor.rectTransform.position.z
        );
    }

    /// <summary>
    /// Validates that the item is still in a state where equip mode makes sense.
    /// Called each frame while equipped.
    /// </summary>
    private bool ShouldExitEquip()
    {
        if (currentItem == null) return true;

        // Destroyed (e.g. consumed as a recipe ingredient)
        var element = currentItem as GameItemElement;
        if (element != null && element.IsDestroyed()) return true;

        // No longer owned
        if (!GeneralHelper.IsItemEffectivelyOwned(currentItem)) return true;

        // No longer may be selected
        var item = currentItem;
        return !item.MaySelectSlotItem() || !item.CanSelectSlotItem();
    }

    /// <summary>
    /// Called after a successful use or an empty click.
    /// If the item is still valid for use, re-engage equip mode (cursor follows
    /// mouse again, highlights are refreshed for the next use).
    /// If the item was consumed or the precondition lost, exit equip mode.
    /// </summary>
    private void ContinueEquipAfterUse()
    {
        // If the item is gone, no longer owned or no longer selectable, equip mode ends through
        // the normal reset.
        if (ShouldExitEquip())
        {
            OnEventReset();
            return;
        }

        // Clearing lastItem makes the next update treat the hovered item as new and recolour it;
        // highlights are rebuilt because the use may have changed which items are valid targets.
        lastItem = null;
        RefreshHighlights(currentItem);
        ShowEquipCursor(currentItem);
        UpdateEquipCursorPosition();
    }

    public bool Cancel()
    {
        // Returns true only when it ended equip mode, so QuickChooseHandler stops at this handler
        // and a plain preview selection does not take the cancel.
        if (isEquipped)
        {
            OnEventReset();
            return true;
        }
        return false;
    }

    protected override void OnEventPress(ISet<KeyCode> keysPressed)
    {
        // The secondary key is checked first, so a press containing both keys never performs the
        // primary action.
        if (keysPressed.Contains(secondaryKey))
        {
            // Secondary-click cancels equip mode
            if (isEquipped)
                OnEventReset();
            return;
        }

        if (!keysPressed.Contains(key))
            return;

        // Don't interact with the world when hovering over store UI
        if (StoreUIManager.Instance != null && StoreUIManager.Instance.hoveringStoreUI)
            return;

        // The selection is captured before the branches, because SelectItem and OnEventReset
        // change currentItem.
        GameItem previousItem = currentItem;
        GameItem item = RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
        var hitItem = item;

        // First branch: nothing is selected and auto is on, so the clicked item becomes the
        // selection.
        if (auto && item != null && currentItem == null && hitItem.MaySelectSlotItem() && hitItem.CanSelectSlotItem())
        {
            SelectItem(item);
            ConsumeClickPress();
        }
        else if (item != null && currentItem != null && currentItem != item)
        {
            // Second branch: another item was clicked. The behaviour manager is told in every
            // case, but Target runs only when MayTarget and CanTarget both hold; the click is
            // consumed either way.
            ItemBehaviourManager.current.Target(previousItem, item);
            if (previousItem.MayTarget(item) && previousItem.CanTarget(item))
            {
                previousItem.Target(item);
            }

            ConsumeClickPress();
            if (isEquipped)
                ContinueEquipAfterUse();
            else
                OnEventReset();
        }
        else if (previousItem != null && currentItem == item && previousItem.MayActivateSlotItem())
        {
            if (previousItem.MayActivateSlotItem() && previousItem.CanActivateSlotItem())
            {
                previousItem.ActivateSlotItem();
            }

            ConsumeClickPress();
            if (isEquipped)
                ContinueEquipAfterUse();
            else
                OnEventReset();
        }
        else if (currentItem != item && !isEquipped)
        {
            OnEventReset();
        }
    }

    private static void ConsumeClickPress()
    {
        // Passes the press to the double-click handler's ConsumePress when that handler exists.
        if (ItemMouseDoubleClickHandler.current != null)
        {
            ItemMouseDoubleClickHandler.current.ConsumePress();
        }
    }

    protected override bool OnEventUpdate()
    {
        if (isEquipped)
        {
            // Cancel equip if item no longer valid for cursor mode
            if (ShouldExitEquip())
            {
                OnEventReset();
                return false;
            }

            UpdateEquipCursorPosition();

            // Hide tooltip while hovering store UI (but keep equip state active)
            if (StoreUIManager.Instance != null && StoreUIManager.Instance.hoveringStoreUI)
            {
                OverlayHandler.current.HideTooltip();
                // Returns early while still active, skipping target highlighting and the item
                // tooltip.
                return true;
            }
        }

        if (currentItem != null)
        {
            GameItem previousItem = currentItem;
            GameItem item = RenderHandler.RaycastElement<GameItem>(Input.mousePosition);

            // Slots are recoloured only when the hovered item changes: the previous target goes
            // back to blue, and the new one turns green if CanTarget holds or stays blue
            // otherwise.
            if (item != lastItem)
            {
                if (lastItem != null && previousItem.MayTarget(lastItem))
                {
                    lastItem.parentInventory?.HighlightSlot(lastItem.GetIncompleteSlotInInventory(), RenderHandler.BackgroundColor.Blue, doReplace: true);
                }
                if (item != null && previousItem.MayTarget(item))
                {
                    item.parentInventory?.HighlightSlot(item.GetIncompleteSlotInInventory(),
                        previousItem.CanTarget(item) ? RenderHandler.BackgroundColor.Green : RenderHandler.BackgroundColor.Blue,
                        doReplace: true);
                }
            }
            lastItem = item;

            if (item != null)
            {
                string previousItemId = previousItem.GetDisplayName(true);
                string itemId = item.GetDisplayName(true);
                builder.Clear();

                // Any text from the behaviour manager comes first and is followed by the line
                // chosen below.
                RichTextBuilder addMech = ItemBehaviourManager.current.TargetTooltip(previousItem, item);
                if (addMech != null) builder.Add(addMech);

                // The tooltip cases follow the click cases: activate self, use on a valid target,
                // red text for an invalid target, and red text for a self-click that may activate
                // but currently cannot.
                if (previousItem == item && previousItem.MayActivateSlotItem() && previousItem.CanActivateSlotItem())
                {
                    builder.Add("Use and activate ").Add(previousItemId, RenderHandler.ColorPalette.None, "", true, false, true);
                }
                else if (previousItem.MayTarget(item) && previousItem.CanTarget(item))
                {
                    if (TooltipUseHelper.HasUseTooltip(previousItem, item))
                    {
                        TooltipUseHelper.HandleUseTooltip(previousItem, item, builder);
                    }
                    else
                    {
                        builder.Add(LocHelper.GetLocalizedMechanic("mech_drag_use_on", "<b>" + previousItemId + "</b>", "<b><u>" + itemId + "</u></b>"));
                    }

                    AbilityItemHelper.CreateHoverTargetTooltip(builder, currentItem, item);
                }
                else if (previousItem != item)
                {
                    builder.Add(LocHelper.GetLocalizedMechanic("mech_drag_cant_use_on", previousItemId, itemId), RenderHandler.ColorPalette.Red);
                }
                else if (previousItem == item && previousItem.MayActivateSlotItem() && !previousItem.CanActivateSlotItem())
                {
                    builder.Add("Cannot activate " + previousItemId + "!", RenderHandler.ColorPalette.Red);
                }

                // A self-hover on an item that cannot activate at all, with no behaviour text,
                // leaves the builder empty and hides the tooltip.
                if (!builder.IsEmpty())
                {
                    OverlayHandler.current.ShowTooltip(Input.mousePosition, tooltipTranslation, builder.Build(-1), 60);
                }
                else
                {
                    OverlayHandler.current.HideTooltip();
                }
            }
            else
            {
                OverlayHandler.current.HideTooltip();
            }
        }

        // The handler stays active for as long as an item is selected.
        return currentItem != null;
    }

    protected override void OnEventReset()
    {
        // Only an equip ending plays the drag-end sound; a plain selection ends silently.
        if (isEquipped && currentItem != null)
        {
            AudioManager.Instance.TryPlayOne(currentItem.soundDragEnd, currentItem.soundDragStart);
        }

        highlightManager.Clear();
        // The tooltip is hidden only when something was selected, so a reset while idle leaves
        // tooltips from other handlers alone.
        if (currentItem != null)
        {
            OverlayHandler.current.HideTooltip();
        }
        currentItem = null;
        ClearMayHighlights();
        isEquipped = false;
        HideEquipCursor();
    }

    public void EndSelect(bool nonOwnedOnly = false)
    {
        // With nonOwnedOnly, the selection ends only when the current item is no longer
        // effectively owned; otherwise it always ends.
        if (nonOwnedOnly)
        {
            if (currentItem != null && !GeneralHelper.IsItemEffectivelyOwned(currentItem))
            {
                OnEventReset();
                return;
            }
        }
        else
            OnEventReset();
    }
}
