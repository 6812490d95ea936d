/*
 * Lets the player press a mouse key on an item and, once the pointer has moved far enough, drag a
 * translucent copy of it over inventories and other items, then drop it to move, insert, stack or
 * target. A press records the element under the pointer. Mouse moves start the drag and then call
 * Drag, which raycasts under the pointer, updates highlights and tooltips, and remembers the
 * hovered item or inventory in lastItem and lastInventory. Releasing the recorded key runs
 * EndDrag, which acts on those remembered targets. While dragging, keys and the wheel rotate or
 * flip the held shape, change how many of the stack are held, or scroll the inventory underneath.
 * OnEventReset clears the shared state, and is reached from release, focus loss, Cancel, and
 * AbortDrag when the held item has been destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Implements Cancelable so outside code can end a drag through Cancel or CustomCancel; both go
/// through OnEventReset, which does not drop the item anywhere.
/// </summary>
public class ItemMouseDragHandler : EmptyActionHandler, Cancelable
{
    /// <summary>
    /// Set by Awake; the last instance to wake is the one exposed.
    /// </summary>
    public static ItemMouseDragHandler current;
    /// <summary>
    /// Element that was under the pointer at press time; it stays set from press to release even if
    /// no drag starts, and may be null when nothing was hit.
    /// </summary>
    private GameItemElement currentItem;
    /// <summary>
    /// Reused for every tooltip text built in Drag.
    /// </summary>
    private RichTextBuilder builder = new(60);

    /// <summary>
    /// Screen-pixel distance from the press position the pointer must travel before a drag starts;
    /// with 5, a move of (3, 4) has length 5 and starts it.
    /// </summary>
    [SerializeField] public float dragThreshold;
    [SerializeField] public KeyCode key;

    private Vector3 lastMouseClickedPosition;
    /// <summary>
    /// KeyCode.None means no press is in progress; several handlers check this before doing
    /// anything.
    /// </summary>
    private KeyCode lastMouseClickedKey;
    private bool isDragging;
    [SerializeField] public KeyCode scrollMult10Key;
    [SerializeField] public KeyCode scrollMult100Key;
    [SerializeField] public KeyCode scrollIgnoreKey;
    /// <summary>
    /// These flags follow the modifier keys between press and release; OnEventReset also clears
    /// isMult10 and isMult100, but not isScrollIgnore.
    /// </summary>
    private bool isMult10;
    private bool isMult100;
    private bool isScrollIgnore;

    /// <summary>
    /// Number of the stack that may be taken, fixed in StartDrag.
    /// </summary>
    private int maxRemove;
    /// <summary>
    /// Number currently held, kept within 1..maxRemove by scrolling and lowered in EndDrag as parts
    /// are accepted.
    /// </summary>
    private int currentRemove;

    /// <summary>
    /// The Vector3 literal converts to a Vector2, dropping its z.
    /// </summary>
    [SerializeField] public Vector2 tooltipTranslation = new Vector3(32, 0);

    /// <summary>
    /// Rate per second; OnEventUpdate multiplies it by the frame time and clamps the result to
    /// 0..1.
    /// </summary>
    [SerializeField] public float dragSnapAnimationSpeed;

    /// <summary>
    /// Drop targets from the most recent Drag; at most one of lastItem and lastInventory is set,
    /// because the inventory is only searched when no item is under the pointer.
    /// </summary>
    private GameItem lastItem;
    private GameInventory lastInventory;
    private SlotMarker lastSlot;
    /// <summary>
    /// Blue "may accept" highlights made in StartDrag; ClearMayHighlights turns them off again.
    /// </summary>
    private List<TreeNodeRender> highlightedMayNodes = new List<TreeNodeRender>();

    /// <summary>
    /// Holds the highlight for the current hover target, separate from the blue ones.
    /// </summary>
    private HighlightManager highlightManager = new HighlightManager();

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake()
    {
        current = this;
    }

    /// <summary>
    /// Built fresh on every read, so keybinds read through KeyBindHelper reflect any rebinding.
    /// </summary>
    public override List<KeyCode> keyListeners => new KeyCode[]
    {
        key, rotateCWKey, rotateCCWKey, flipKey, resetKey,
        scrollMult10Key, scrollMult100Key, scrollIgnoreKey,
        flipAltKey, secondaryKey
    }.ToList();

    public KeyCode rotateCWKey => KeyBindHelper.Get("rotate_cw");
    public KeyCode rotateCCWKey => KeyBindHelper.Get("rotate_ccw");
    public KeyCode flipKey => KeyBindHelper.Get("flip_item");
    public KeyCode resetKey => KeyBindHelper.Get("reset_orientation");
    public KeyCode flipAltKey => KeyBindHelper.Get("flip_item_alt");
    public KeyCode secondaryKey => KeyBindHelper.Get("secondary_click");

    public bool IsDraggingItem => isDragging;

    /// <summary>
    /// Modifier flags update on every press. During a drag, the other keys transform the held
    /// shape; otherwise a press of the main key records a new click.
    /// </summary>
    protected override void OnEventPress(ISet<KeyCode> keysPressed)
    {
        if (keysPressed.Contains(scrollMult10Key))
        {
            isMult10 = true;
        }

        if (keysPressed.Contains(scrollMult100Key))
        {
            isMult100 = true;
        }

        if (keysPressed.Contains(scrollIgnoreKey))
        {
            isScrollIgnore = true;
        }

        if (isDragging)
        {
            if (IsDragTargetDestroyed())
            {
                AbortDrag();
                return;
            }

            // With the option on, the secondary key rotates clockwise instead of flipping; a
            // missing option instance counts as off.
            bool swapDragRotateFlip = EmporiumOption.Instance != null && EmporiumOption.Instance.swapDragRotateFlip;

            bool hasRot =
                keysPressed.Contains(rotateCWKey) ||
                (swapDragRotateFlip && keysPressed.Contains(secondaryKey));
            bool hasRotCCW = keysPressed.Contains(rotateCCWKey);
            bool hasFlip =
                keysPressed.Contains(flipKey) ||
                keysPressed.Contains(flipAltKey) ||
                (!swapDragRotateFlip && keysPressed.Contains(secondaryKey));
            bool hasReset = keysPressed.Contains(resetKey);

            // Several actions may apply in one press; they run in the order clockwise,
            // counter-clockwise, flip, reset.
            bool hasAny = hasRot || hasRotCCW || hasFlip || hasReset;

            if (hasRot)
            {
                currentItem.RotCW();
            }
            if (hasRotCCW)
            {
                currentItem.RotCCW();
            }
            if (hasFlip)
            {
                FlipHeldItem();
            }
            if (hasReset)
            {
                // Reset turns the shape clockwise until orientation comes back to 0, then undoes
                // any flip with FlipX.
                while (currentItem.tempShape.orientation != 0)
                    currentItem.RotCW();
                if (currentItem.tempShape.flipped)
                    currentItem.FlipX();
            }

            // The shape changed, so the slot fit under the pointer may differ and the highlight is
            // recomputed.
            if (hasAny)
            {
                RefreshDragHighlight();
            }

            // Returning here keeps a key pressed mid-drag from recording a new click.
            return;
        }

        if (keysPressed.Contains(key))
        {
            // While ItemPinHelper.BlocksClicks is set, nothing is recorded, so no drag can follow.
            if (ItemPinHelper.BlocksClicks)
                return;

            lastMouseClickedPosition = Input.mousePosition;
            // May be null when no item is hit; mouse moves then return early until the next press.
            GameItemElement item = RenderHandler.RaycastElement<GameItemElement>(lastMouseClickedPosition, null);
            currentItem = item;

            // Only this first key of the set counts as the click; release ignores any other key.
            lastMouseClickedKey = keysPressed.First();
        }
    }

    protected override void OnEventRelease(ISet<KeyCode> keysReleased)
    {
        if (keysReleased.Contains(scrollMult10Key))
        {
            isMult10 = false;
        }

        if (keysReleased.Contains(scrollMult100Key))
        {
            isMult100 = false;
        }

        if (keysReleased.Contains(scrollIgnoreKey))
        {
            isScrollIgnore = false;
        }

        // Releasing a key other than the recorded click key ends nothing.
        if (!keysReleased.Contains(lastMouseClickedKey)) return;

        if (isDragging && IsDragTargetDestroyed())
        {
            AbortDrag();
            return;
        }


        // EndDrag clears isDragging, so the OnEventReset below does not run EndDrag(true) a second
        // time.
        if (isDragging)
        {
            EndDrag();
        }

        // Runs on every release of the click key, including a click that never became a drag.
        OnEventReset();
    }

    protected override void OnEventMouseMove(Vector3 mousePosition, Vector3 mouseDelta)
    {
        if (lastMouseClickedKey == KeyCode.None || currentItem == null) return;

        if (isDragging && IsDragTargetDestroyed())
        {
            AbortDrag();
            return;
        }

        if (!isDragging)
        {
            // Distance is measured from the press position, not from the previous frame, so slow
            // movement still adds up.
            bool pastThreshold = (mousePosition - lastMouseClickedPosition).magnitude >= dragThreshold;
            // No drag starts while the pointer is over store UI or while another UI drag is
            // running.
            if (pastThreshold && !StoreUIManager.Instance.hoveringStoreUI && !UIDragHandler.isDraggingAnyUI)
            {
                StartDrag();
            }
        }
        // Drag does nothing until isDragging is set; on the move that starts the drag it already
        // applies this delta.
        Drag(mouseDelta);
    }

    /// <summary>
    /// Even orientations use FlipX and odd ones FlipY.
    /// </summary>
    private void FlipHeldItem()
    {
        if (currentItem.tempShape.orientation % 2 == 0)
            currentItem.FlipX();
        else
            currentItem.FlipY();
    }

    /// <summary>
    /// Only refreshes when hovering an empty inventory area; a hovered item keeps its highlight
    /// until the pointer moves to another target.
    /// </summary>
    private void RefreshDragHighlight()
    {
        if (lastInventory != null)
        {
            lastSlot = lastInventory.TryInventorySlot(currentItem, currentRemove,
                currentItem.GetFakeRotatorCenteredPosition(), currentItem.tempShape, currentItem.modifiedState);
            // SoftYellow when the slot reports a positive numTransfer, plain Yellow otherwise,
            // including a null slot.
            highlightManager.Try(lastSlot, lastSlot?.numTransfer > 0 ? 
                RenderHandler.BackgroundColor.SoftYellow :
                RenderHandler.BackgroundColor.Yellow);
        }
    }

    protected override void OnEventMouseScroll(Vector2 scrollDelta)
    {
        if (!isDragging) return;

        if (IsDragTargetDestroyed())
        {
            AbortDrag();
            return;
        }

        // The wheel rotates only a single held item (maxRemove at most 1) and only without the
        // ignore key.
        bool doRot = !isScrollIgnore && maxRemove <= 1;

        if (doRot)
        {
            // The cast truncates, so a combined delta of 0.5 becomes 0 and is ignored.
            int amountScrol = (int)(scrollDelta.x + scrollDelta.y);

            if (amountScrol == 0) return;

            // With the swap option, either wheel direction flips instead of rotating.
            if (EmporiumOption.Instance != null && EmporiumOption.Instance.swapDragRotateFlip)
            {
                FlipHeldItem();
            }
            else
            {
                // A positive amount rotates counter-clockwise.
                if (amountScrol > 0)
                    currentItem.RotCCW();
                else
                    currentItem.RotCW();
            }

            RefreshDragHighlight();
            return;
        }

        bool noChange = false;
        if (!isScrollIgnore)
        {
            int amountScrol = (int)(scrollDelta.x + scrollDelta.y);
            if (isMult10)
            {
                amountScrol *= 10;
            }

            if (isMult100)
            {
                amountScrol *= 100;
            }

            // Example: holding 1 with the x10 key and scrolling +1 gives 0 + 10 = 10 rather than
            // 11.
            if ((isMult10 || isMult100))
            {
                //Snap the section thingymabob position to full multiples.
                if (currentRemove == 1)
                {
                    currentRemove = 0;
                }
            }

            int lastRemove = currentRemove;
            currentRemove += amountScrol;
            // Clamp to 1..maxRemove; with maxRemove 25, holding 20 and scrolling +10 gives 30,
            // which is cut to 25.
            if (currentRemove < 1)
            {
                currentRemove = 1;
            }

            if (currentRemove > maxRemove)
            {
                currentRemove = maxRemove;
            }

            currentItem.UpdateFakeReal(currentRemove);

            // A scroll clamped back to the same count is passed on to scroll the inventory
            // instead.
            if (lastRemove == currentRemove)
            {
                noChange = true;
            }
        }

        // The raycast ignores the fake background so the held copy does not hide the inventory;
        // Drag with a zero delta then re-reads targets, since content moved under a still pointer.
        if (noChange || isScrollIgnore)
        {
            GameGridScrollableInventory gimMouse =
                RenderHandler.RaycastElement<GameInventory>((Vector2)Input.mousePosition,
                    currentItem.fakeBackground) as GameGridScrollableInventory;
            if (gimMouse != null)
            {
                gimMouse.Scroll(scrollDelta);
                Drag(Vector3.zero);
            }
            else
            {
                // Falls back to the inventory of the item under the pointer when the hit is an
                // item rather than the inventory itself.
                GameGridScrollableInventory gimInBg = RenderHandler
                    .RaycastElement<GameItem>((Vector2)Input.mousePosition, currentItem.fakeBackground)
                    ?.parentInventory as GameGridScrollableInventory;
                if (gimInBg != null)
                {
                    gimInBg.Scroll(scrollDelta);
                    Drag(Vector3.zero);
                }
            }
        }
    }

    /// <summary>
    /// On focus loss during a press, the key release may never arrive, so the press is reset and
    /// any drag is cancelled.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus) return;
        if (lastMouseClickedKey == KeyCode.None) return;

        if (isDragging && IsDragTargetDestroyed())
        {
            AbortDrag();
            return;
        }

        OnEventReset();
    }

    protected override bool OnEventUpdate()
    {
        if (isDragging && IsDragTargetDestroyed())
        {
            AbortDrag();
            return false;
        }

        // Covers a release that never reached OnEventRelease: the click key is no longer held, so
        // the press is reset.
        if (lastMouseClickedKey != KeyCode.None && !Input.GetKey(lastMouseClickedKey))
        {
            OnEventReset();
            return false;
        }

        if (isDragging)
        {
            // Snappily track the mouse (position scaled pixels, so dragSnapAnimationSpeed's value is the same regardless
            // of dpi...).
            Vector2 localMouse = currentItem.fakeMiddle.parent.rectTransform.InverseTransformPoint(Input.mousePosition);
            (float frX, float frY) = (localMouse.x, localMouse.y);
            (float toX, float toY) = currentItem.GetCenteredPosition();
            // Clamping to 1 keeps a long frame from overshooting past the pointer.
            float f = Mathf.Clamp(dragSnapAnimationSpeed * Time.deltaTime, 0f, 1f);
            (frX, frY) = (frX * f + toX * (1f - f), frY * f + toY * (1f - f));
            (float newX, float newY) = (frX, frY);
            (frX, frY) = (newX, newY);
            currentItem.SetCenteredPosition(frX, frY);
        }

        return isDragging;
    }

    /// <summary>
    /// The try/finally ensures press and drag state are cleared even if EndDrag or the highlight
    /// cleanup throws.
    /// </summary>
    protected override void OnEventReset()
    {
        // Clearing the targets before EndDrag(true) means it finds no drop target and only
        // restores the item and removes highlights.
        lastItem = null;
        lastInventory = null;

        bool isDrag = isDragging;
        isDragging = false;

        try
        {
            if (isDrag)
            {
                EndDrag(true);
            }

            highlightManager.Clear();
            MachineryTabs.ClearDragHover();
        }
        finally
        {
            currentItem = null;
            lastMouseClickedPosition = Vector3.zero;
            lastMouseClickedKey = KeyCode.None;
            isDragging = false;
            isMult10 = isMult100 = false;
        }
    }

    private bool IsDragTargetDestroyed()
    {
        return currentItem == null || currentItem.IsDestroyed();
    }

    /// <summary>
    /// isDragging is cleared first so OnEventReset does not run EndDrag on the destroyed item.
    /// </summary>
    private void AbortDrag()
    {
        isDragging = false;
        ClearMayHighlights();
        OverlayHandler.current.HideTooltip();
        OnEventReset();
    }

    private void ClearMayHighlights()
    {
        foreach (var v in highlightedMayNodes)
        {
            // Nodes are only hidden, not removed, and are null-checked because they may have been
            // destroyed since StartDrag.
            if (v != null && v.image != null) v.image.enabled = false;
        }

        highlightedMayNodes.Clear();
    }

    /// <summary>
    /// Any early return leaves isDragging false, so the next mouse move tries again; windows are
    /// hidden and brought forward even when MayRemove later refuses.
    /// </summary>
    private void StartDrag()
    {
        if (currentItem?.parentInventory == null) return;
        currentItem?.contentWindow?.Hide();
        currentItem?.examineWindow?.Hide();
        WindowsHandler.current.visibleWindows
            .FindAll(w => GraphUtils.FindChildEqualsIgnoreType<GameItem>(w, currentItem?.parentInventory)).ForEach(w =>
                w.ToFront(false));
        GameItemElement thisItem = currentItem;

        if (!thisItem.MayRemove()) return;

        maxRemove = thisItem.MaxNumRemove();
        if (maxRemove < 1) return;
        // Starts with the full stack, or 1 for debug-menu items; Left Shift is checked after Left
        // Alt, so it wins, and with maxRemove 5 it gives ceil(2.5) = 3.
        currentRemove = currentItem.isDebugMenu ? 1 : maxRemove;

        // Press L-Alt to drag only one
        if (Input.GetKey(KeyCode.LeftAlt)) currentRemove = 1;
        // Press L-Shift to half the stack
        if (Input.GetKey(KeyCode.LeftShift)) currentRemove = (int)Math.Ceiling(maxRemove / 2f);
        thisItem.UpdateFakeReal(currentRemove);

        // Shows the translucent copy at the configured drag opacity.
        thisItem.ToggleFakeBackground(true,
            UISettings.current.dragOpacity,
            1f); // Start drag - show fake, hide real

        // Rotations and flips during the drag change only tempShape, starting from the item's
        // current shape.
        thisItem.tempShape.Set(thisItem.modifiedShape);
        List<GameItem> children = new List<GameItem>();
        // Collects items in visible windows that could take, stack with or be targeted by the held
        // item.
        foreach (GraphNodeWindow w in WindowsHandler.current.visibleWindows)
        {
            children.AddRange(GraphUtils.FindChildrenType<GameItem>(w, r =>
                r.MayHaveValidInventorySlot(thisItem) || r.MayStack(thisItem) ||
                (currentItem.MayTarget(r) && currentItem.CanTarget(r))));
        }

        foreach (GameItem c in children)
        {
            if (c == thisItem) continue;

            // Returned nodes are kept so ClearMayHighlights can switch them off at the end.
            List<TreeNodeRender> r = c.parentInventory?.HighlightSlot(
                c.parentInventory?.GetIncompleteItemInventorySlot(c),
                RenderHandler.BackgroundColor.Blue, true);
            if (r != null) highlightedMayNodes.AddRange(r);
        }

        // Set only after all checks and highlights, so the early returns above never leave a
        // half-started drag.
        isDragging = true;
        InputActionManager.current.ResetAfter(this);

        AudioManager.Instance.TryPlayOne(currentItem.soundDragStart, currentItem.soundDragEnd);
    }

    private void Drag(Vector3 mouseDelta)
    {
        if (isDragging)
        {
            Vector3 mousePosition = Input.mousePosition;
            currentItem.MovePosition(mouseDelta.x, mouseDelta.y);
            GameInventory inventory = null;
            // Raycasts past the held copy; hitting the dragged item itself counts as no item, and
            // only then is the inventory under the pointer looked up.
            GameItem g = RenderHandler.RaycastElement<GameItem>(mousePosition, currentItem.fakeBackground);
            if (g == currentItem)
            {
                g = null;
            }

            if (g == null)
            {
                inventory = RenderHandler.RaycastFindParentElement<GameInventory>(mousePosition, currentItem.fakeBackground);
            }

            // Item highlights change only when the hovered item changes; the item just left gets
            // its blue "may" highlight back if it still qualifies.
            if (g != lastItem)
            {
                if (lastInventory != null)
                {
                    highlightManager.Clear();
                }

                if (lastItem != null)
                {
                    bool highlightBlue = false;
                    highlightManager.Clear();
                    if (GeneralHelper.MayPlayerInsertInto(lastItem) && lastItem.MayHaveValidInventorySlot(currentItem))
                    {
                        highlightBlue = true;
                    }
                    else if (lastItem.MayStack(currentItem) || (currentItem.MayTarget(lastItem) && currentItem.CanTarget(lastItem)))
                    {
                        highlightBlue = true;
                    }
                    
                    if (highlightBlue)
                        lastItem.parentInventory?.HighlightSlot(lastItem.GetIncompleteSlotInInventory(), RenderHandler.BackgroundColor.Blue, true);
                }

                // Priority for the new item: insert into it, stack with it, target it (green),
                // otherwise red.
                if (g != null && GeneralHelper.MayPlayerInsertInto(g) && g.MayHaveValidInventorySlot(currentItem))
                {
                    lastSlot = g.TryFindOneValidInventorySlot(currentItem);
                    g.parentInventory?.HighlightSlot(g.GetIncompleteSlotInInventory(), lastSlot?.numTransfer > 0 ? RenderHandler.BackgroundColor.SoftYellow : RenderHandler.BackgroundColor.Yellow, true);
                }
                else if (g != null && g.MayStack(currentItem))
                {
                    lastSlot = g.GetStackSlot(currentItem);
                    g.parentInventory?.HighlightSlot(g.GetIncompleteSlotInInventory(), lastSlot?.numTransfer > 0 ? RenderHandler.BackgroundColor.SoftYellow : RenderHandler.BackgroundColor.Yellow, true);
                }
                else if (g != null && currentItem.MayTarget(g) && currentItem.CanTarget(g))
                {
                    g.parentInventory?.HighlightSlot(g.GetIncompleteSlotInInventory(), RenderHandler.BackgroundColor.Green, true);
                }
                else if (g != null)
                {
                    lastSlot = g.GetIncompleteSlotInInventory();
                    highlightManager.Try(lastSlot, RenderHandler.BackgroundColor.Red);
                }
            }

            // Over no item, the inventory slot is recomputed every call from the current position,
            // so the highlight follows the pointer.
            if (g == null)
            {
                highlightManager.Clear();
                if (inventory != null && GeneralHelper.MayPlayerInsertInto(inventory) &&
                    inventory.MayHaveValidInventorySlot(currentItem))
                {
                    lastSlot = inventory.TryInventorySlot(currentItem, currentRemove,
                        currentItem.GetFakeRotatorCenteredPosition(), currentItem.tempShape,
                        currentItem.modifiedState);
                    if (lastSlot != null)
                    {
                        highlightManager.Try(lastSlot, lastSlot.numTransfer > 0 ? 
                            RenderHandler.BackgroundColor.SoftYellow :
                            RenderHandler.BackgroundColor.Yellow);
                    }
                }
            }

            // Shifts the tooltip right by half the shape width; with globalWidth 3 and gridSize
            // 32, that adds 48 to tooltipTranslation.x.
            Vector2 offset = tooltipTranslation +
                              new Vector2(currentItem.tempShape.globalWidth * UISettings.current.gridSize / 2, 0);

            GameItem lockedBayMachine = MachineHelper.GetLockedModuleBayMachine(currentItem, g, inventory);
            GameItem dnaIncompatibleTarget = MachineDnaManipulator.GetIncompatibleDragTarget(currentItem, g, inventory, out string dnaDragReason);
            // Tooltip priority over an item: insert, target, locked module bay, DNA
            // incompatibility, else hidden; off an item, only the last two apply.
            if (g != null)
            {
                if (GeneralHelper.MayPlayerInsertInto(g) && g.MayHaveValidInventorySlot(currentItem))
                {
                    SlotMarker insertableSlot = g.TryFindOneValidInventorySlot(currentItem);
                    OverlayHandler.current.ShowTooltip(mousePosition,
                        offset,
                        RichTextGenerator.InsertItemInOtherItem(
                            currentItem, g, insertableSlot != null && insertableSlot.numTransfer > 0, builder
                        ), 60);
                }
                else if (currentItem.MayTarget(g) && currentItem.CanTarget(g))
                {
                    SlotMarker insertableSlot = g.TryFindOneValidInventorySlot(currentItem);
                    OverlayHandler.current.ShowTooltip(mousePosition,
                        offset,
                        RichTextGenerator.UseItemOnOtherItem(currentItem, g, insertableSlot, true, builder), 60);
                }
                else if (lockedBayMachine != null)
                {
                    OverlayHandler.current.ShowTooltip(mousePosition,
                        offset,
                        MachineHelper.CreateLockedModuleBayDragTooltip(builder, currentItem, lockedBayMachine), 60);
                }
                else if (dnaIncompatibleTarget != null)
                {
                    OverlayHandler.current.ShowTooltip(mousePosition,
                        offset,
                        MachineDnaManipulator.CreateIncompatibleDragTooltip(builder, currentItem, dnaIncompatibleTarget, dnaDragReason), 60);
                }
                else
                {
                    OverlayHandler.current.HideTooltip();
                }
            } else if (lockedBayMachine != null)
            {
                OverlayHandler.current.ShowTooltip(mousePosition,
                    offset,
                    MachineHelper.CreateLockedModuleBayDragTooltip(builder, currentItem, lockedBayMachine), 60);
            }
            else if (dnaIncompatibleTarget != null)
            {
                OverlayHandler.current.ShowTooltip(mousePosition,
                    offset,
                    MachineDnaManipulator.CreateIncompatibleDragTooltip(builder, currentItem, dnaIncompatibleTarget, dnaDragReason), 60);
            }
            else
            {
                OverlayHandler.current.HideTooltip();
            }

            // Machinery tab hover is only checked over empty space.
            if (g == null && inventory == null)
            {
                MachineryTabs.UpdateDragHover(mousePosition, currentItem.fakeBackground, currentItem);
            }
            else
            {
                MachineryTabs.ClearDragHover();
            }

            // These are what EndDrag acts on when the key is released.
            lastItem = g;
            lastInventory = inventory;
        }
    }

    private void EndDrag(bool cancelled = false)
    {
        MachineryTabs.ClearDragHover();

        // Drop onto a machinery tab only when not cancelled and nothing else was under the
        // pointer, and never into the item's own inventory.
        if (!cancelled && lastInventory == null && lastItem == null)
        {
            GameInventory tabInventory = MachineryTabs.FindDropInventoryAt(Input.mousePosition, currentItem.fakeBackground, currentItem);
            if (tabInventory != null && GeneralHelper.MayPlayerInsertInto(tabInventory) &&
                currentItem.parentInventory != tabInventory)
            {
                GraphUtils.TryAcceptAll(tabInventory, currentItem, currentRemove);
                WindowsHandler.current.visibleWindows
                    .FindAll(w => GraphUtils.FindChildEqualsIgnoreType<GameItem>(w, tabInventory))
                    .ForEach(w => w.ToFront(false));
            }
        }

        if (lastInventory != null && GeneralHelper.MayPlayerInsertInto(lastInventory))
        {
            // An item dropped inside its own always-stacking scrollable grid is placed with
            // AcceptUnchecked, once the slot checks as valid.
            if (lastInventory is GameGridScrollableInventory gi 
                && gi.alwaysStack 
                && currentItem?.parentInventory == lastInventory)
            {
                // If it's parented within a GGSI, reorganize in it.
                lastSlot = lastInventory.TryInventorySlot(currentItem, currentRemove,
                    currentItem.GetFakeRotatorCenteredPosition(), currentItem.tempShape, currentItem.modifiedState);
                if (lastSlot?.IsValid() ?? false) lastSlot.AcceptUnchecked();
            }
            else
            {
                lastSlot = lastInventory.TryInventorySlot(currentItem, currentRemove,
                    currentItem.GetFakeRotatorCenteredPosition(), currentItem.tempShape, currentItem.modifiedState);
                lastSlot?.TryAcceptOnce();
            }
            
            WindowsHandler.current.visibleWindows
                .FindAll(w => GraphUtils.FindChildEqualsIgnoreType<GameItem>(w, lastInventory))
                .ForEach(w => w.ToFront(false));
        }

        // Fills successive slots until nothing is held or no slot takes any; holding 10 with slots
        // that take 4, 4 and 2 ends after three passes, with at most 40.
        if (lastItem != null && GeneralHelper.MayPlayerInsertInto(lastItem) && lastItem.MayHaveValidInventorySlot(currentItem))
        {
            // Attempt as many times a possible to accept items.
            for (int i = 0; i < 40; i++)
            {
                if (currentRemove < 1) break;
                lastSlot = lastItem.TryFindOneValidInventorySlot(currentItem);
                if (lastSlot == null || lastSlot.numTransfer < 1) break;
                currentRemove -= lastSlot.TryAcceptOnce(currentRemove);
            }
        }

        // The insert, stack and target branches for lastItem are checked independently, so more
        // than one may act on the same drop.
        if (lastItem != null && lastItem.MayStack(currentItem))
        {
            lastSlot = lastItem.GetStackSlot(currentItem);
            lastSlot?.TryAcceptOnce(currentRemove);
        }

        if (lastItem != null && currentItem.MayTarget(lastItem) && currentItem.CanTarget(lastItem))
        {
            ItemBehaviourManager.current.Target(currentItem, lastItem);
            // Re-checked because ItemBehaviourManager.Target may have changed whether targeting
            // still applies.
            if (currentItem.MayTarget(lastItem) && currentItem.CanTarget(lastItem))
            {
                currentItem.Target(lastItem);
            }
        }

        ClearMayHighlights();
        highlightManager.Clear();

        // Hides the translucent copy and restores the real item.
        currentItem.ToggleFakeBackground(false,
            1f,
            1f);
        currentItem.Validate();

        // Hard delete the item if it no longer belongs to an inventory.
        if (currentItem?.parentInventory == null)
        {
            currentItem.Destroy();
        }
        OverlayHandler.current.HideTooltip();

        isDragging = false;

        AudioManager.Instance.TryPlayOne(currentItem.soundDragEnd, currentItem.soundDragStart);
    }

    /// <summary>
    /// With nonOwnedOnly, the drag is cancelled only when the held item is not owned according to
    /// GeneralHelper.IsItemOwned.
    /// </summary>
    public bool CustomCancel(bool nonOwnedOnly = false)
    {
        if (!isDragging) return false;
        if (nonOwnedOnly)
        {
            if (currentItem != null && !GeneralHelper.IsItemOwned(currentItem))
            {
                OnEventReset();
                return true;
            }
            else
            {
                return false;
            }
        }

        OnEventReset();
        return true;
    }

    public bool Cancel()
    {
        if (isDragging)
        {
            OnEventReset();
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Returns the pressed element even when no drag has started.
    /// </summary>
    public GameItem GetCurrentItem()
    {
        return currentItem;
    }
}
