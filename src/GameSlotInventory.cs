/*
 * Implements a one-item inventory slot drawn as a small UI element. It sizes itself from a grid
 * default, an optional background sprite or the held item's shape, and can borrow the held item's
 * window content to draw beside or below itself. Placement queries run cheap rejections first,
 * then the item's own state checks, and report through SlotMarker. UncheckedAccept and Expel
 * change the held item, fire the add and remove callbacks in a fixed order, and move borrowed UI
 * in or out. Most setters end in Validate, which recomputes sizes and passes validation on to the
 * item and the enclosing storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameSlotInventory : GameInventory, PixelElement, TooltipListener
{
    /// <summary>
    /// When set, accepting an item whose child is a PixelWindow moves that window's content element
    /// into this slot. isUIDown then places it below the slot instead of to its right.
    /// </summary>
    public bool stealUI;
    public bool isUIDown;
    /// <summary>
    /// Content element taken from the held item's window. It is assigned in UncheckedAccept and
    /// cleared in Expel when the item's child is a PixelWindow.
    /// </summary>
    private PixelElement stolenUI;
    public readonly int defaultOrientation;

    public RectTransform rectTransform
    {
        get
        {
            return handler.rectTransform;
        }
    }

    /// <summary>
    /// The constructor creates the children under handler in the order background, inner,
    /// insideBorder, stolenInner, so later siblings draw over earlier ones in Unity UI.
    /// </summary>
    private readonly TreeNodeRender background, insideBorder, stolenInner;
    /// <summary>
    /// Optional sprite node, created under highlight on first use. While it has a sprite, that
    /// sprite's native size sets the empty slot's size.
    /// </summary>
    private TreeNodeRender backgroundImage;
    private GameItem currentItem;
    private readonly TreeNodeRender highlight;
    public TreeNodeRender inner { get; private set; }

    /// <summary>
    /// Size in grid cells, used while the slot is empty and has no background sprite.
    /// </summary>
    private readonly int defaultGridWidth, defaultGridHeight;

    public GameItem childItem
    {
        get
        {
            return currentItem;
        }
    }
    private string tooltipName;
    /// <summary>
    /// Flat cell drawn behind the slot. Its presence is what isMachineryStyle reports.
    /// </summary>
    private TreeNodeRender cellNode;

    public GameSlotInventory() : this(1, 1) { }
    public GameSlotInventory(int defaultGridWidth, int defaultGridHeight, bool stealUI = false, bool isUIDown = false)
    {
        this.defaultGridWidth = defaultGridWidth;
        this.defaultGridHeight = defaultGridHeight;
        this.stealUI = stealUI;
        this.isUIDown = isUIDown;
        handler = TreeNodeRender.Instantiate(this, "Element");
        background = TreeNodeRender.Instantiate().SetParent(handler);
        inner = TreeNodeRender.Instantiate().SetParent(handler);
        insideBorder = TreeNodeRender.Instantiate().SetParent(handler);
        stolenInner = TreeNodeRender.Instantiate().SetParent(handler);
        // Highlight is a child of background, so it draws above it and shares the size Validate
        // gives both.
        highlight = TreeNodeRender.Instantiate().SetParent(background);

        RenderHandler.current.SetHighlightColor(background.image, RenderHandler.BackgroundColor.Tan, RenderHandler.BackgroundType.Smooth);
        background.image.SetNativeSize();
        background.InitEventHandler();
        // Clicking the slot raises the window that contains it, if there is one.
        background.eventHandler.mouseDownFunc.Add((r) =>
        {
            background.FindParentWindow()?.ToFront();
            return true;
        });
        insideBorder.image.sprite = RenderHandler.current.inside;
        insideBorder.image.SetNativeSize();
        insideBorder.image.raycastTarget = false;
        insideBorder.image.fillCenter = false;
        background.image.enabled = true;
        insideBorder.image.enabled = true;
        Validate();
    }

    /// <summary>
    /// Chains to the one-cell constructor, then hangs a sprite under highlight. The second Validate
    /// makes the slot take the sprite's native size instead of the grid size.
    /// </summary>
    public GameSlotInventory(string backgroundAtlas, string backgroundSprite, bool stealUI = false, bool isUIDown = false) : this(1, 1, stealUI, isUIDown)
    {
        backgroundImage = TreeNodeRender.Instantiate().SetParent(highlight);
        backgroundImage.image.sprite = RenderHandler.LoadFromAtlas(backgroundAtlas, backgroundSprite);
        backgroundImage.image.SetNativeSize();
        backgroundImage.image.enabled = true;
        Validate();
    }

    public float transparency { get; private set; }

    /// <summary>
    /// Validate maps transparency to alpha 1 - transparency on the background and border, so 0 is
    /// opaque and 1 is invisible; 0.25 gives alpha 0.75.
    /// </summary>
    public GameSlotInventory SetTransparency(float transparency)
    {
        this.transparency = transparency;
        Validate();
        return this;
    }

    /// <summary>
    /// True if this inventory slot has machinery rendering applied.
    /// </summary>
    public bool isMachineryStyle => cellNode != null;

    /// <summary>
    /// Set flat cell rendering behind the slot.
    /// </summary>
    public GameSlotInventory SetMachineryStyle()
    {
        // A second call returns here without creating another cell node.
        if (cellNode != null) return this;

        cellNode = TreeNodeRender.Instantiate().SetParent(background);
        // First sibling, so the cell draws beneath highlight and any background image.
        cellNode.rectTransform.SetAsFirstSibling();
        MachineryStyle.SetFlat(cellNode, MachineryStyle.CELL_COLOR);
        cellNode.image.raycastTarget = false;

        // Only the background's alpha is cleared and its image stays enabled, while insideBorder
        // is deactivated outright. Validate re-applies this alpha because it otherwise resets it
        // from transparency.
        background.image.color = new Color(1f, 1f, 1f, 0f);
        insideBorder.gameObject.SetActive(false);
        Validate();
        return this;
    }

    /// <summary>
    /// Tints the sprite grey and half transparent by default: lightness 0.5 and opacity 0.5 give
    /// Color(0.5, 0.5, 0.5, 0.5).
    /// </summary>
    public GameSlotInventory SetBackgroundFadeSprite(string backgroundAtlas, string backgroundSprite, float opacity = 0.5f, float lightness = 0.5f)
    {
        return SetBackgroundSprite(backgroundAtlas, backgroundSprite, new Color(lightness, lightness, lightness, opacity));
    }

    public GameSlotInventory SetBackgroundSprite(string backgroundAtlas, string backgroundSprite, float opacity = 1.0f, float lightness = 1.0f)
    {
        return SetBackgroundSprite(backgroundAtlas, backgroundSprite, new Color(lightness, lightness, lightness, opacity));
    }

    public GameSlotInventory SetBackgroundSprite(string backgroundAtlas, string backgroundSprite, Color color)
    {
        // Repeated calls reuse the same node and only swap its sprite and colour.
        backgroundImage ??= TreeNodeRender.Instantiate().SetParent(highlight);
        backgroundImage.image.sprite = RenderHandler.LoadFromAtlas(backgroundAtlas, backgroundSprite);
        backgroundImage.image.color = color;
        backgroundImage.image.SetNativeSize();
        backgroundImage.image.enabled = true;
        Validate();
        return this;
    }

    /// <summary>
    /// With the sprite set to null, Validate no longer takes the slot size from it and falls back
    /// to the grid size.
    /// </summary>
    public GameSlotInventory ClearBackgroundSprite()
    {
        if (backgroundImage is not null)
        {
            backgroundImage.image.enabled = false;
            backgroundImage.image.sprite = null;
        }
        Validate();
        return this;
    }

    /// <summary>
    /// Both clamps return the current size whatever value is passed, in line with canResize being
    /// false.
    /// </summary>
    public int WidthPixelsClamp(int width)
    {
        return widthPixels;
    }

    public int HeightPixelsClamp(int height)
    {
        return heightPixels;
    }

    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }
    public TreeNodeRender handler { get; private set; }
    public bool canResize => false;

    /// <summary>
    /// Size is set only by Validate, so resize requests do nothing.
    /// </summary>
    public void ResizePixels(int width, int height)
    {
        return;
    }

    /// <summary>
    /// Position clamps pin both coordinates to 0.
    /// </summary>
    public int XClamp(int x)
    {
        return 0;
    }

    public int YClamp(int y)
    {
        return 0;
    }

    public bool isHidden { get; private set; }

    /// <summary>
    /// A hidden slot reports a 0 by 0 size, and Validate deactivates its handler.
    /// </summary>
    public void Hide()
    {
        isHidden = true;
        Validate();
    }

    public void Show()
    {
        isHidden = false;
        Validate();
    }

    /// <summary>
    /// Graph children are the held item plus the borrowed UI when it is itself a GraphNodeStorage,
    /// so 0 to 2 entries. A new list is built on each read.
    /// </summary>
    public override List<GraphNodeStorage> children
    {
        get
        {
            List<GraphNodeStorage> children = new List<GraphNodeStorage>();
            if (currentItem != null)
            {
                children.Add(currentItem);
            }
            if (stolenUI is GraphNodeStorage stolenNode)
            {
                children.Add(stolenNode);
            }
            return children;
        }
    }

    /// <summary>
    /// Holds at most one entry, so IndexOf on it yields 0 for the held item and -1 for anything
    /// else.
    /// </summary>
    public override List<GameItem> childItems
    {
        get
        {
            List<GameItem> children = new List<GameItem>();
            if (currentItem != null)
            {
                children.Add(currentItem);
            }
            return children;
        }
    }

    /// <summary>
    /// Validate ends by validating the held item and the enclosing storage. If that leads back
    /// here, the nested call returns at once instead of recursing.
    /// </summary>
    private bool validateLock;
    public override void Validate()
    {
        if (validateLock)
        {
            return;
        }
        validateLock = true;
        insideBorder.image.color = new Color(1f, 1f, 1f, 1f - transparency);
        background.image.color = new Color(1f, 1f, 1f, 1f - transparency);
        if (cellNode != null)
        {
            background.image.color = new Color(1f, 1f, 1f, 0f);
        }

        if (currentItem?.modifiedShape is GridShapeBuilder s)
        {
            s.SetPosition(0, 0);
        }

        // Size precedence, later wins: grid default, then the background sprite's native size,
        // then the held item's shape. With gridSize 32, a 1x1 slot is 32x32 and a 40x40 sprite
        // makes it 40x40. A held item 2 cells wide and 1 high makes it 64x32 and hides the sprite.
        var gridSize = UISettings.current.gridSize;
        widthPixels = this.defaultGridWidth * gridSize;
        heightPixels = this.defaultGridHeight * gridSize;

        if (backgroundImage is not null && backgroundImage.image.sprite != null)
        {
            backgroundImage.image.enabled = true;
            widthPixels = (int)backgroundImage.rectTransform.sizeDelta.x;
            heightPixels = (int)backgroundImage.rectTransform.sizeDelta.y;
        }
        if (currentItem != null)
        {
            widthPixels = currentItem.modifiedShape.globalWidth * gridSize;
            heightPixels = currentItem.modifiedShape.globalHeight * gridSize;
            if (backgroundImage is not null)
            {
                backgroundImage.image.enabled = false;
            }
        }

        background.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        highlight.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        // The border is 2 pixels larger than the slot and offset by (-1, 1), framing it from one
        // pixel outside.
        insideBorder.rectTransform.sizeDelta = new Vector2(widthPixels + 2, heightPixels + 2);
        insideBorder.rectTransform.anchoredPosition = new Vector2(-1, 1);

        if (cellNode != null)
        {
            // The cell is inset one pixel on each side. Max keeps its size non-negative, so a
            // width of 1 gives 0 instead of -1.
            MachineryStyle.Place(cellNode, 1, 1,
                Mathf.Max(0, widthPixels - 2),
                Mathf.Max(0, heightPixels - 2));
        }

        // Borrowed UI extends the reported size. Side layout with a 32x32 slot, a 100x60 element
        // and xPadding 4 puts stolenInner at (36, 0) and reports 136x60. Down layout puts it at
        // (0, -32 - yPadding) and reports the larger width and the summed height.
        if (stolenUI != null)
        {
            // Padding comes from the enclosing window, and is 0 when there is none.
            var xPadding = handler.FindParentWindow()?.xPadding ?? 0;
            var yPadding = handler.FindParentWindow()?.yPadding ?? 0;
            stolenInner.rectTransform.anchoredPosition = isUIDown ? new Vector2(0, -heightPixels - yPadding) : new Vector2(widthPixels + xPadding, 0);
            widthPixels = isUIDown ? Math.Max(widthPixels, stolenUI.widthPixels) : widthPixels + stolenUI.widthPixels + xPadding;
            heightPixels = isUIDown ? heightPixels + stolenUI.heightPixels + yPadding : Math.Max(heightPixels, stolenUI.heightPixels);
        }

        // Hiding overrides every size computed above.
        if (isHidden)
        {
            widthPixels = 0;
            heightPixels = 0;
        }

        handler.gameObject.SetActive(!isHidden);
        currentItem?.Validate();
        // The nearest GraphNodeStorage above is revalidated only after this slot's sizes are
        // final.
        handler.parent?.FindParentElement<GraphNodeStorage>()?.Validate();
        validateLock = false;
    }

    /// <summary>
    /// Attach and Detach refuse every element.
    /// </summary>
    public bool Attach(PixelElement element)
    {
        return false;
    }

    public bool Detach(PixelElement element)
    {
        return false;
    }

    /// <summary>
    /// Only one parent is allowed: a second AddParent fails, even with the same node.
    /// </summary>
    public override bool AddParent(GraphNodeStorage node)
    {
        if (parent != null) return false;
        parent = node;
        return true;
    }

    /// <summary>
    /// Only the current parent can be removed. With no parent set, passing null succeeds.
    /// </summary>
    public override bool RemoveParent(GraphNodeStorage node)
    {
        if (parent != node) return false;
        parent = null;
        return true;
    }

    public override bool IsAdjacent(SlotMarker slot, SlotMarker slot2)
    {
        return false;
    }

    /// <summary>
    /// Only markers aimed at this inventory are painted. An enabled highlight is kept unless
    /// doReplace is set, and the returned list holds highlight only when it was painted.
    /// </summary>
    public override List<TreeNodeRender> HighlightSlot(SlotMarker slot, RenderHandler.BackgroundColor color, bool doReplace = false)
    {
        var renders = new List<TreeNodeRender>();
        if (slot == null)
        {
            return renders;
        }
        if (slot.inventory != this)
        {
            return renders;
        }
        if (!highlight.image.enabled || doReplace)
        {
            RenderHandler.current.SetHighlightColor(highlight.image, color, RenderHandler.BackgroundType.Border);
            renders.Add(highlight);
        }
        return renders;
    }

    public override void ClearHighlight()
    {
        RenderHandler.current.SetHighlightColor(highlight.image, RenderHandler.BackgroundColor.None, RenderHandler.BackgroundType.Border);
    }

    public override List<TreeNodeRender> HighlightWholeInventory(RenderHandler.BackgroundColor color)
    {
        // The marker points at this inventory and doReplace is true, so the whole-slot highlight
        // always overwrites an existing one.
        SlotMarker fakeSlot = new SlotMarker();
        fakeSlot.inventory = this;
        return HighlightSlot(fakeSlot, color, true);
    }

    /// <summary>
    /// These rejections do not depend on a position or shape. Callers run them before the shape and
    /// state checks.
    /// </summary>
    public override bool MayHaveValidInventorySlot(GameItem item)
    {
        if (item == null)
        {
            return false;
        }
        if (IsInsertLocked())
        {
            return false;
        }
        if (GraphUtils.FindParentEquals(this, item))
        {
            return false;
        }
        if (!GeneralHelper.MayOwnershipAcceptItem(item, this))
        {
            return false;
        }
        // The result is OR-reduced over every handler, so it is false only when the delegate is
        // set and each handler returns false. With no handlers, ?. yields null, which is not
        // false, so the check passes.
        if (item.mayInventoryAddItemFunc?.InvokeAllReduce(item, this, InvokeFuncExtensions.BoolReduceOR) == false)
        {
            return false;
        }

        // The same rule applies to handlers registered on this slot.
        if (this.mayInventoryAddItemFunc?.InvokeAllReduce(item, this, InvokeFuncExtensions.BoolReduceOR) == false)
        {
            return false;
        }
        return true;
    }

    private Vector2 GetLocalPosition(Vector2 position)
    {
        return rectTransform.InverseTransformPoint(position);
    }

    /// <summary>
    /// Re-checks a placement for an item that may already be here: another held item fails, the
    /// item itself does not. Missing shape or state default to the item's current ones. The shape
    /// is placed at (0, 0) with defaultOrientation before the state and parent-modifier checks, and
    /// the slot must take at least one unit.
    /// </summary>
    public override bool CheckInventorySlotStillValid(GameItem item, GridShape tempShape, TagSystem tempState)
    {
        var slot = new SlotMarker();
        slot.item = item;
        slot.inventory = this;
        if (item == null)
        {
            return false;
        }
        if (tempShape == null)
        {
            tempShape = item.modifiedShape;
        }
        if (tempState == null)
        {
            tempState = item.modifiedState;
        }
        slot.itemGridShape = tempShape;
        if (!MayHaveValidInventorySlot(item))
        {
            return false;
        }
        if (currentItem != null && currentItem != item)
        {
            return false;
        }
        
        slot.itemGridShape = new GridShapeBuilder(tempShape).SetTransform(0, 0, false, defaultOrientation);
        if (!item.CheckIsStateValid(this, slot, tempShape, tempState))
        {
            return false;
        }
        if (!CheckChangeParentShapeStateModifier(item, slot, tempShape, tempState))
        {
            return false;
        }
        if (item.MaxNumAdd(slot) < 1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Always returns a marker; success shows only in numTransfer, which is set once every check
    /// passes and must be at least 1. A non-finite x in itemGraphicsCenterPosition skips the hit
    /// test, so callers can ask without a drop position.
    /// </summary>
    public override SlotMarker TryInventorySlot(GameItem item, int requestedNum, Vector2 itemGraphicsCenterPosition, GridShape tempShape, TagSystem tempState)
    {
        SlotMarker found = new SlotMarker();
        found.item = item;
        found.inventory = this;
        // This is set before the null defaults below, so an early return carries the shape exactly
        // as passed.
        found.itemGridShape = tempShape;
        int gridSize = UISettings.current.gridSize;
        if (item == null)
        {
            return found;
        }
        if (tempShape == null)
        {
            tempShape = item.modifiedShape;
        }
        if (tempState == null)
        {
            tempState = item.modifiedState;
        }
        if (currentItem != null && currentItem != item)
        {
            return found;
        }
        if (!MayHaveValidInventorySlot(item))
        {
            return found;
        }
        if (float.IsFinite(itemGraphicsCenterPosition.x))
        {
            // The drop point, converted to slot-local space, must fall inside the background rect.
            if (!background.rectTransform.rect.Contains(GetLocalPosition(itemGraphicsCenterPosition)))
            {
                return found;
            }
        }
        
        found.itemGridShape = new GridShapeBuilder(tempShape).SetTransform(0, 0, false, defaultOrientation);
        if (!item.CheckIsStateValid(this, found, tempShape, tempState))
        {
            return found;
        }
        if (!CheckAcceptParentShapeStateModifier(item, found, tempShape, tempState))
        {
            return found;
        }
        // The amount is capped by what the item can give, what the slot can take and what was
        // asked: 10 removable, 5 addable and 8 requested give 5.
        int num = item.MaxNumRemove();
        int num2 = item.MaxNumAdd(found);
        found.numTransfer = Math.Min(Math.Min(num, num2), requestedNum);
        if (found.numTransfer < 1)
        {
            return found;
        }
        // Priority is the larger of the slot's and the item's priority functions, each counting as
        // 0 when unset.
        found.priority = Math.Max(slotPriorityFunc?.Invoke(item, this, found) ?? 0, item.slotPriorityFunc?.Invoke(item, this, found) ?? 0);
        return found;
    }

    /// <summary>
    /// Builds a marker with no validity checks, used to describe the slot to callbacks. Index is 0
    /// while the item is held and -1 otherwise.
    /// </summary>
    public override SlotMarker GetIncompleteItemInventorySlot(GameItem item)
    {
        return new SlotMarker
        {
            item = item,
            inventory = this,
            itemGridShape = item.modifiedShape,
            index = childItems.IndexOf(item),
        };
    }

    public override SlotMarker GetItemInventorySlot(GameItem item)
    {
        // Runs the full placement check for the item's whole unit count, then records its index
        // among childItems.
        var slot = this.TryInventorySlot(item, item.unitCount, item.modifiedShape, null);
        slot.index = childItems.IndexOf(item);
        return slot;
    }

    /// <summary>
    /// No placement checks are run. It refuses only null, an item that already has a parent
    /// inventory, or the item already held.
    /// </summary>
    public override bool UncheckedAccept(GameItem item)
    {
        if (item == null)
        {
            return false;
        }
        if (item.parentInventory != null)
        {
            return false;
        }
        if (currentItem == item)
        {
            return false;
        }
        // This callback runs before currentItem is set, so its marker has index -1. The callbacks
        // after the assignment see index 0.
        onSlotAddItemFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        currentItem = item;
        item.AddParent(this);
        if (item is PixelElement e)
        {
            e.SetRenderingParent(this);
        }
        item.onSlotAddItemFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        onSlotAddItemEndFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        onSlotAddItemLateFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        if (item.IsRootedInBackInv())
        {
            PlayerStore.Instance.OnWeightedAreaChanged();
        }
        // The window's content moves under stolenInner, and the window stays locked until Expel
        // returns it.
        if (stealUI)
        {
            if (item.child is PixelWindow w)
            {
                stolenUI = w.childElement;
                stolenUI?.SetRenderingParent(this);
                stolenUI?.handler?.rectTransform?.SetParent(stolenInner.rectTransform, false);
                w.Lock();
            }
        }
        item.ValidateShapeState();
        return true;
    }

    /// <summary>
    /// Reverses UncheckedAccept. The item and slot remove callbacks run while the item is still
    /// held. The borrowed UI then returns to its window, which is unlocked, the item is detached,
    /// and the end and late callbacks see index -1.
    /// </summary>
    public override bool Expel(GameItem item)
    {
        if (item == null)
        {
            return false;
        }
        if (item.parentInventory != this)
        {
            return false;
        }
        if (currentItem != item)
        {
            return false;
        }
        item.onSlotRemoveItemFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        onSlotRemoveItemFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        if (stolenUI != null)
        {
            if (item.child is PixelWindow w)
            {
                stolenUI.SetRenderingParent(w);
                stolenUI = null;
                w.Unlock();
            }
        }
        currentItem = null;
        item.RemoveParent(this);
        if (item is PixelElement e)
        {
            e.RemoveRenderingParent(this);
        }
        onSlotRemoveItemEndFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        onSlotRemoveItemLateFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        Validate();
        // After the slot shrinks back to its empty size, the nearest GameItem above revalidates
        // its shape state and then itself.
        GameItem itemParent = GraphUtils.FindParentType<GameItem>(this);
        itemParent?.ValidateShapeState();
        itemParent?.Validate();
        OverlayHandler.current.UpdateInventoryStateUI();
        return true;
    }

    /// <summary>
    /// Returns null on failure, unlike TryInventorySlot. It tries, in order: placing inside the
    /// held item when a passthrough function allows it, stacking onto the held item, then an
    /// ordinary placement.
    /// </summary>
    public override SlotMarker TryFindOneValidInventorySlot(GameItem item)
    {
        // An item with nothing removable, such as MaxNumRemove 0, cannot move anywhere.
        int num = item.MaxNumRemove();
        if (num < 1)
        {
            return null;
        }
        SlotMarker found = new SlotMarker();
        found.item = item;
        found.inventory = this;
        found.itemGridShape = item.modifiedShape;
        if (item != currentItem)
        {
            if (currentItem != null)
            {
                // Either the held item's or this slot's passthrough function can open a search
                // inside the held item.
                if (currentItem.slotSearchPassthroughForItemFunc?.Invoke(item, this, found, currentItem) == true || this.slotSearchPassthroughForItemFunc?.Invoke(item, this, found, currentItem) == true)
                {
                    SlotMarker found2 = currentItem.TryFindOneValidInventorySlot(item);
                    if (found2 != null)
                    {
                        return found2;
                    }
                }
            }
        }
        // Once passthrough has failed, a slot holding a different item offers nothing unless the
        // item stacks onto it.
        if (currentItem != null && item != currentItem && currentItem.MayStack(item) != true)
        {
            return null;
        }
        if (!MayHaveValidInventorySlot(item))
        {
            return null;
        }
        if (item != currentItem)
        {
            if (currentItem?.MayStack(item) == true)
            {
                found.targetItem = currentItem;
                // Stacking 7 removable units onto a held item that takes 3 more gives 3. A result
                // of 0 falls through to the ordinary placement, which then fails because the slot
                // is occupied.
                found.numTransfer = Math.Min(num, currentItem.MaxNumAdd());
                found.priority = Math.Max(slotPriorityFunc?.Invoke(item, this, found) ?? 0, item.slotPriorityFunc?.Invoke(item, this, found) ?? 0);
                if (found.numTransfer > 0)
                {
                    return found;
                }
            }
        }
        found = TryInventorySlot(item, num, item.modifiedShape.Clone(), null);
        if (found.numTransfer > 0)
        {
            return found;
        }
        return null;
    }

    public GameSlotInventory SetTooltipName(string name)
    {
        tooltipName = name;
        return this;
    }

    /// <summary>
    /// The tooltip shows only while the slot is empty and a name was set.
    /// </summary>
    public bool HasTooltip()
    {
        if (childItem != null)
        {
            return false;
        }
        return tooltipName != null;
    }

    /// <summary>
    /// Gives one line with the name, or an empty text when no name was set.
    /// </summary>
    public RichText GetTooltip()
    {
        RichTextBuilder sb = new RichTextBuilder(40);
        if (tooltipName != null)
        {
            sb.AddLine(tooltipName, true, RenderHandler.ColorPalette.None, true, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
        }
        return sb.Build();
    }

    /// <summary>
    /// The advanced tooltip is the same as the basic one.
    /// </summary>
    public RichText GetTooltipAdvanced()
    {
        return GetTooltip();
    }
}
