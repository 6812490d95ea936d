/*
 * Shows a fixed-width grid inventory whose rows can extend far below the visible area, scrolled
 * with the mouse wheel or a draggable scrollbar on its right. The private constructor builds the
 * render tree. The public constructor and SetShape set the column count, total rows and visible
 * pixel height. Validate then recomputes sizes, clamps currentScroll and repositions the masked
 * content and the scrollbar. The scroll position is kept in currentScroll as whole rows; the bar
 * handlers and GetGridPosition both convert through it. The placement queries share the same
 * bounds and overlap tests before UncheckedAccept and Expel change the item list and fire the slot
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameGridScrollableInventory : GameInventory, PixelElement {
    /// <summary>
    /// Both getters return a new list copied from items on every call, so callers can't change the
    /// inventory through them, and every read allocates, including the reads in GetMinVisibleHeight
    /// and IsAdjacent.
    /// </summary>
    public override List<GraphNodeStorage> children { get => new(items); }
    public override List<GameItem> childItems { get => new(items); }

    public bool canResize { get => false; }

    /// <summary>
    /// Computed in Validate from the column count; heightPixels is the visible viewport height,
    /// kept at a whole number of grid rows.
    /// </summary>
    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }

    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform { get => handler.rectTransform; }

    /// <summary>
    /// Content node under the mask; Validate shifts it up by currentScroll rows, and the highlight
    /// layer hangs off it so highlights scroll with the grid.
    /// </summary>
    public TreeNodeRender inner { get; private set; }

    /// <summary>
    /// width is the number of columns; height is the total number of logical rows items may occupy,
    /// independent of how many rows are visible.
    /// </summary>
    public int width { get; private set; }
    public int height { get; private set; }
    /// <summary>
    /// Number of whole rows scrolled past the top; Validate keeps it between 0 and
    /// GetMinVisibleHeight() minus GetVisibleHeight().
    /// </summary>
    private int currentScroll { get; set; }

    private readonly List<GameItem> items = new();
    /// <summary>
    /// Pool of highlight images indexed by y*width+x, grown on demand and only hidden, never
    /// removed.
    /// </summary>
    private readonly List<TreeNodeRender> highlightSquares = new();
    private readonly TreeNodeRender background, insideBorder, highlightNode, innerMask, scrollBar, scrollButton;

    private int leftPadding = 2, rightPadding = 3, topPadding = 3;
    public int scrollPadding = 3;
    private int minButtonHeight = 6, minButtonWidth = 6;
    /// <summary>
    /// Fraction of the visible rows added as empty scroll room below the lowest item; 0.5 with 10
    /// visible rows adds 5 rows.
    /// </summary>
    private float scrollOverflow;
    /// <summary>
    /// savedBarRelativePosition holds the cursor's offset from the button top at mouse-down, so a
    /// drag keeps that grip point.
    /// </summary>
    private float savedBarRelativePosition, savedBackgroundRelativePosition;

    /// <summary>
    /// When true, UncheckedAccept first merges an incoming item into any stackable item already
    /// here, and group placement is reported as unsupported.
    /// </summary>
    public bool alwaysStack = false;

    private GameGridScrollableInventory() : base() {
        handler = TreeNodeRender.Instantiate(this);

        background = TreeNodeRender.Instantiate().SetParent(handler);
        innerMask = TreeNodeRender.Instantiate().SetParent(handler);
        // The mask clips inner to innerMask's size, which Validate sets to the visible area, so
        // rows scrolled away are hidden.
        innerMask.mask.enabled = true;

        inner = TreeNodeRender.Instantiate().SetParent(innerMask);
        highlightNode = TreeNodeRender.Instantiate().SetParent(inner);
        insideBorder = TreeNodeRender.Instantiate().SetParent(handler);

        RenderHandler.current.SetHighlightColor(background.image, RenderHandler.BackgroundColor.Black, RenderHandler.BackgroundType.Grid);
        background.image.SetNativeSize();
        background.InitEventHandler();
        background.eventHandler.mouseDownFunc.Add(r => {
            background.FindParentWindow()?.ToFront();
            return true;
        });
        // Each wheel event moves exactly one row, whatever the delta's magnitude.
        background.eventHandler.mouseScrollFunc.Add(r => {
            Scroll(r.scrollDelta);
            return false;
        });

        insideBorder.image.sprite = RenderHandler.current.inside;
        insideBorder.image.SetNativeSize();
        insideBorder.image.raycastTarget = false;
        insideBorder.image.fillCenter = false;

        background.image.enabled = true;
        insideBorder.image.enabled = true;

        scrollBar = TreeNodeRender.Instantiate().SetParent(handler);
        scrollButton = TreeNodeRender.Instantiate().SetParent(handler);

        scrollBar.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "border_right_scrollbar");
        scrollBar.image.SetNativeSize();

        scrollButton.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "border_right_scrollbar_button");
        scrollButton.image.SetNativeSize();

        scrollBar.image.enabled = true;
        scrollButton.image.enabled = true;

        scrollBar.InitEventHandler();
        scrollButton.InitEventHandler();
        scrollButton.eventHandler.mouseDownFunc.Add(r => {
            // Stores the cursor's offset from the button's top, in handler space, for the drag
            // handler below.
            savedBarRelativePosition = handler.rectTransform.InverseTransformPoint(r.position).y - scrollButton.rectTransform.anchoredPosition.y;
            return false;
        });
        scrollButton.eventHandler.mouseDragFunc.Add(r => {
            PlaceButtonAtMousePositionRelative(r.position, savedBarRelativePosition);
            SetScroll(GetButtonScroll());
            return false;
        });
        // Clicking the track jumps the button so its centre sits under the cursor, then derives
        // the scroll from the button's new position.
        scrollBar.eventHandler.mouseDownFunc.Add(r => {
            PlaceButtonAtMousePositionCenter(r.position);
            SetScroll(GetButtonScroll());
            return false;
        });
        scrollBar.eventHandler.mouseDragFunc.Add(r => {
            PlaceButtonAtMousePositionCenter(r.position);
            SetScroll(GetButtonScroll());
            return false;
        });
    }

    /// <summary>
    /// height is the total number of rows, raised to at least 1; displayHeight is the number of
    /// visible rows; Validate then sizes everything.
    /// </summary>
    public GameGridScrollableInventory(int width, int displayHeight, int height = 400, float scrollOverflow = 0.5f) : this() {
        this.width = width;

        if (height <= 0) {
            height = 1;
        }
        this.height = height;

        heightPixels = displayHeight * UISettings.current.gridSize;

        this.scrollOverflow = scrollOverflow;
        Validate();
    }

    /// <summary>
    /// Same shaping as the constructor, but it keeps scrollOverflow and also revalidates the
    /// parent, since this element's pixel size may change; returns this for chaining.
    /// </summary>
    public GameGridScrollableInventory SetShape(int width, int displayHeight, int height = 400) {
        this.width = width;

        if (height <= 0) {
            height = 1;
        }
        this.height = height;

        heightPixels = displayHeight * UISettings.current.gridSize;

        Validate();
        parent?.Validate();

        return this;
    }

    /// <summary>
    /// Wheel up (a positive delta) lowers currentScroll and shows earlier rows; Validate(false)
    /// clamps it and moves the content without revalidating items.
    /// </summary>
    public void Scroll(Vector2 scrollDelta) {
        currentScroll -= Math.Sign(scrollDelta.x + scrollDelta.y);
        Validate(false);
    }

    private Vector2 GetLocalPosition(Vector2 position){
        return rectTransform.InverseTransformPoint(position);
    }

    /// <summary>
    /// Maps a screen point at the centre of a shape's graphic to the grid position of its top-left
    /// cell. Y is negated because grid rows grow downward. Half the shape's pixel size is
    /// subtracted to move from centre to corner, and currentScroll is added for the hidden rows
    /// above. Example with gridSize 16, a 2x3 shape, scroll 3 and local point (44,-56):
    /// x=(44-16)/16=1.75, rounded to 2; y=(56-24)/16=2, plus 3 gives 5.
    /// </summary>
    private GridShape GetGridPosition(Vector2 position, GridShape shape){
        float px = UISettings.current.gridSize;
        float width = (shape.maxX-shape.minX+1)*px;
        float height = (shape.maxY-shape.minY+1)*px;
        position = GetLocalPosition(position);
        position.y = -position.y;
        position.x -= width/2;
        position.y -= height/2;

        return new GridShapeBuilder(shape).SetPosition((int)Math.Round(position.x / px), ((int)Math.Round(position.y / px))+currentScroll).Build();
    }

    /// <summary>
    /// Width follows from the column count, so any requested width is answered with the current
    /// widthPixels; height is accepted as given and rounded to whole rows later in Validate.
    /// </summary>
    public int WidthPixelsClamp(int width) {
        return widthPixels;
    }

    public int HeightPixelsClamp(int height) {
        return height;
    }

    /// <summary>
    /// Only the height is applied; Validate recomputes widthPixels from the columns.
    /// </summary>
    public void ResizePixels(int width, int height) {
        heightPixels = height;
        Validate();
    }

    /// <summary>
    /// Position clamps return 0, and Attach and Detach refuse every element, so this element takes
    /// no pixel children through this interface.
    /// </summary>
    public int XClamp(int x){
        return 0;
    }
    public int YClamp(int y){
        return 0;
    }
    public bool Attach(PixelElement element){
        return false;
    }
    public bool Detach(PixelElement element){
        return false;
    }

    public override void Validate() {
        Validate(true);
    }

    public void Validate(bool validateItems=true) {
        int gridSize = UISettings.current.gridSize;
        int innerWidthPixels = width * gridSize;

        // Total width is the grid plus the gap, plus the bar (button width and its two one-pixel
        // edges); 5 columns at gridSize 16 give 80+3+6+2=91.
        widthPixels = innerWidthPixels+scrollPadding+minButtonWidth+2;

        if (heightPixels <= 0) {
            heightPixels = 1;
        }
        // Rounds heightPixels up to a whole row, so 70 with gridSize 16 becomes 80 and
        // GetVisibleHeight divides exactly.
        int r = heightPixels % gridSize;
        if (r > 0){
            heightPixels += (gridSize-r);
        }
        // Scroll range in rows, computed after the rounding. Example: 10 visible rows, the lowest
        // item ending at row 14, scrollOverflow 0.5 and height 400 give
        // min(max(14,10)+5,400)-10=9.
        int heightDifference = GetMinVisibleHeight()-GetVisibleHeight();

        // Clamps currentScroll into 0..heightDifference, pulling back a scroll left past the end
        // after items are removed or the viewport grows.
        if (currentScroll < 0) {
            currentScroll = 0;
        }
        if (currentScroll > heightDifference) {
            currentScroll = heightDifference;
        }

        innerMask.rectTransform.sizeDelta = new(innerWidthPixels, heightPixels);
        // Shifting inner up by currentScroll rows brings the scrolled-to rows into the masked
        // area.
        inner.rectTransform.anchoredPosition = new(0, currentScroll*gridSize);

        insideBorder.gameObject.SetActive(true);
        background.image.enabled = true;

        background.rectTransform.sizeDelta = new(innerWidthPixels, heightPixels);
        // The border is one pixel larger on every side and offset by (-1,1), so it frames the grid
        // from outside.
        insideBorder.rectTransform.sizeDelta = new(innerWidthPixels + 2, heightPixels + 2);
        insideBorder.rectTransform.anchoredPosition = new(-1, 1);

        if (validateItems) {
            foreach (var item in items) {
                item.Validate();
            }
        }

        int barInnerHeight = heightPixels - 2;
        // Button length is the visible fraction of the scrollable rows: 10 of 19 rows on a
        // 160-pixel viewport gives 10/19*158, about 83 pixels, raised to minButtonHeight when
        // smaller.
        int buttonHeightPixels = (int)Math.Round(((float)GetVisibleHeight()/GetMinVisibleHeight())*barInnerHeight);
        if (buttonHeightPixels < minButtonHeight) {
            buttonHeightPixels = minButtonHeight;
        }

        ValidateScrollBar(buttonHeightPixels, barInnerHeight);
    }
    /// <summary>
    /// Places the bar to the right of the grid after scrollPadding, then moves the button down by
    /// the scroll fraction of its free travel. With barInnerHeight 158, an 83-pixel button and full
    /// scroll, the offset is 75, putting the button's top at y -76. Anchored y values here become
    /// more negative downward.
    /// </summary>
    private void ValidateScrollBar(int buttonHeight, int barInnerHeight){
        int gridSize = UISettings.current.gridSize;
        int innerWidthPixels = width * gridSize;

        scrollBar.rectTransform.sizeDelta = new(minButtonWidth + 2, heightPixels);
        scrollBar.rectTransform.anchoredPosition = new(innerWidthPixels + scrollPadding, 0);

        int offset = (int)Math.Round(GetScroll()*(barInnerHeight-buttonHeight));

        scrollButton.rectTransform.sizeDelta = new(minButtonWidth, buttonHeight);
        scrollButton.rectTransform.anchoredPosition = new(innerWidthPixels + scrollPadding + 1, -1 - offset);
    }
    /// <summary>
    /// Centres the button on the cursor by putting its top half a button height above it. The clamp
    /// then keeps its top between -1 and the lowest spot where the button still fits inside the
    /// bar's one-pixel edges.
    /// </summary>
    private void PlaceButtonAtMousePositionCenter(Vector2 mousePosition){
        int height = (int)scrollButton.rectTransform.sizeDelta.y;
        int preferredPosition = (int)(handler.rectTransform.InverseTransformPoint(mousePosition).y + scrollButton.rectTransform.sizeDelta.y/2);
        int y = Math.Clamp(preferredPosition, min: -heightPixels + 1 + height, max: -1);
        scrollButton.rectTransform.anchoredPosition = new(scrollButton.rectTransform.anchoredPosition.x, y);
    }
    /// <summary>
    /// Keeps the grip offset saved at mouse-down, so dragging from the button's middle doesn't make
    /// it jump to the cursor.
    /// </summary>
    private void PlaceButtonAtMousePositionRelative(Vector2 mousePosition, float relativePosition){
        int height = (int)scrollButton.rectTransform.sizeDelta.y;
        int preferredPosition = (int)(handler.rectTransform.InverseTransformPoint(mousePosition).y - relativePosition);
        int y = Math.Clamp(preferredPosition, min: -heightPixels + 1 + height, max: -1);
        scrollButton.rectTransform.anchoredPosition = new(scrollButton.rectTransform.anchoredPosition.x, y);
    }
    /// <summary>
    /// Inverse of the offset in ValidateScrollBar: (-1 minus the top y) over the free travel, so a
    /// top at -76 with 158-83=75 pixels of travel gives 1.
    /// </summary>
    private float GetButtonScroll(){
        int barInnerHeight = heightPixels - 2;
        float height = scrollButton.rectTransform.sizeDelta.y;

        return (-1-scrollButton.rectTransform.anchoredPosition.y)/(barInnerHeight-height);
    }
    /// <summary>
    /// Returns currentScroll as a fraction from 0 to 1 of the scroll range, or 0 when everything
    /// fits.
    /// </summary>
    public float GetScroll(){
        int heightDifference = GetMinVisibleHeight()-GetVisibleHeight();
        if (heightDifference <= 0){
            return 0;
        }
        return (float)currentScroll/heightDifference;
    }
    /// <summary>
    /// Converts a bar fraction into whole rows, so the button snaps to the nearest row when
    /// Validate repositions it; ignored when there is nothing to scroll.
    /// </summary>
    public void SetScroll(float percentage){
        int heightDifference = GetMinVisibleHeight()-GetVisibleHeight();
        if (heightDifference <= 0){
            return;
        }

        percentage = Math.Clamp(percentage, 0, 1);
        currentScroll = (int)Math.Round(percentage*heightDifference);

        Validate();
    }
    public int GetVisibleHeight(){
        return heightPixels/UISettings.current.gridSize;
    }
    /// <summary>
    /// Rows spanned by the scroll range: the larger of the deepest item row end and the visible
    /// rows, plus scrollOverflow times the visible rows, capped at height. With no items the item
    /// part counts as 0.
    /// </summary>
    public int GetMinVisibleHeight(){
        int visibleHeight = GetVisibleHeight();
        return Math.Min(
            Math.Max(
                childItems.Select(item => (item.modifiedShape.minY+item.modifiedShape.globalHeight)).DefaultIfEmpty(0).Max(),
                visibleHeight)+(int)(visibleHeight*scrollOverflow),
            height);
    }

    /// <summary>
    /// Holds at most one parent; a second AddParent fails until RemoveParent is called with that
    /// same node.
    /// </summary>
    public override bool AddParent(GraphNodeStorage node) {
        if (parent != null) {
            return false;
        }
        parent = node;
        return true;
    }

    public override bool RemoveParent(GraphNodeStorage node) {
        if (parent != node) {
            return false;
        }
        parent = null;
        return true;
    }

    /// <summary>
    /// Both items must be in this inventory. A copy of the first item's shape has minX moved by +1
    /// and -1, then minY by +1 and -1, restoring between tries. The items count as adjacent when
    /// the second shape intersects any of the four.
    /// </summary>
    public override bool IsAdjacent(SlotMarker slot, SlotMarker slot2) {
        GameItem item = slot.item;
        GameItem item2 = slot2.item;
        if (!childItems.Contains(item)) {
            return false;
        }
        if (!childItems.Contains(item2)) {
            return false;
        }

        GridShapeBuilder builder = new GridShapeBuilder(item.modifiedShape);
        builder.minX += 1;
        if (item2.modifiedShape.Intersects(builder)) {
            return true;
        }
        builder.minX -= 1;
        builder.minX -= 1;
        if (item2.modifiedShape.Intersects(builder)) {
            return true;
        }
        builder.minX += 1;
        builder.minY += 1;
        if (item2.modifiedShape.Intersects(builder)) {
            return true;
        }
        builder.minY -= 1;
        builder.minY -= 1;
        if (item2.modifiedShape.Intersects(builder)) {
            return true;
        }
        builder.minY += 1;
        return false;
    }

    private void InitHighlightSquare() {
        TreeNodeRender highlight = TreeNodeRender.Instantiate().SetParent(highlightNode);
        highlight.image.raycastTarget = false;
        RenderHandler.current.SetHighlightColor(highlight.image, RenderHandler.BackgroundColor.Black, RenderHandler.BackgroundType.Grid);
        highlight.image.enabled = false;
        highlight.image.SetNativeSize();
        highlightSquares.Add(highlight);
    }

    /// <summary>
    /// Squares up to idx are created on demand; with width 4, cell (2,3) uses index 14. The square
    /// is returned only when it was hidden or doReplace is set, so an existing highlight is
    /// otherwise kept and left out of the result.
    /// </summary>
    private TreeNodeRender SetHighlightSquare(int x, int y, RenderHandler.BackgroundColor color, bool doReplace) {
        int px = UISettings.current.gridSize;
        int idx = y * width + x;
        while (idx >= highlightSquares.Count) {
            InitHighlightSquare();
        }
        // Positioned inside highlightNode under inner, so the squares scroll with the grid.
        highlightSquares[idx].rectTransform.anchoredPosition = new Vector2(x * px, -y * px);

        if (!highlightSquares[idx].image.enabled | doReplace) {
            RenderHandler.current.SetHighlightColor(highlightSquares[idx].image, color, RenderHandler.BackgroundType.Grid);
            return highlightSquares[idx];
        }
        return null;
    }

    /// <summary>
    /// Walks every local cell of the slot's shape and maps it to inventory coordinates. Cells whose
    /// local value is 0 or that fall outside width x height are skipped. The result lists only the
    /// squares this call coloured.
    /// </summary>
    public override List<TreeNodeRender> HighlightSlot(SlotMarker slot, RenderHandler.BackgroundColor color, bool doReplace = false) {
        GridShape grid = slot.itemGridShape;

        List<TreeNodeRender> results = new();

        for (int r = 0; r < grid.height; r++) {
            for (int c = 0; c < grid.width; c++) {
                RenderHandler.BackgroundColor color2 = color;

                (int x, int y) = grid.ForwardTransform(c, r);

                if (grid.GetLocal(c, r) == 0) {
                    continue;
                }
                if (x < 0) {
                    continue;
                }
                if (x >= width) {
                    continue;
                }
                if (y < 0) {
                    continue;
                }
                if (y >= height) {
                    continue;
                }
                var result = SetHighlightSquare(x, y, color2, doReplace);
                if (result != null) {
                    results.Add(result);
                }
            }
        }

        return results;
    }
    /// <summary>
    /// Covers only the rows on screen: with currentScroll 4 and 10 visible rows it builds a filled
    /// width x 10 shape at row 4, recolouring rows 4 to 13 even if they are already highlighted.
    /// </summary>
    public override List<TreeNodeRender> HighlightWholeInventory(RenderHandler.BackgroundColor color) {
        int visibleHeight = Math.Max(1, heightPixels / UISettings.current.gridSize);

        SlotMarker slot = new SlotMarker() {
            inventory = this,
            itemGridShape = new GridShapeBuilder(width, visibleHeight).SetDataFill(1).SetPosition(0, currentScroll).Build(),
        };

        return HighlightSlot(slot, color, doReplace: true);
    }
    public override void ClearHighlight() {
        foreach (var highlight in highlightSquares) {
            highlight.image.enabled = false;
        }
    }

    public override bool SupportsGroupPlacement { get => !alwaysStack; }

    public override bool CheckShapePlacement(GameItem item, GridShape shape, List<GameItem> ignoredItems) {
        if (item == null) {
            return false;
        }
        if (shape == null) {
            return false;
        }

        // The same bounds test with the same predicate is used by every placement check in this
        // class, so they agree on what lies inside the grid.
        if (!shape.FullyIntersectsRect(width, height, (l, r) => l != 1 || r == 0)) {
            return false;
        }
        if (!items.All(o => item == o || ignoredItems.Contains(o) || !shape.Intersects(o.modifiedShape))) {
            return false;
        }

        SlotMarker slot = new() {
            item = item,
            inventory = this,
            itemGridShape = shape,
        };

        return item.CheckIsStateValid(this, slot, shape, item.modifiedState);
    }

    /// <summary>
    /// Re-checks a placement for an item that may already be here; a null shape or state falls back
    /// to the item's current one. Unlike CheckShapePlacement, it also applies
    /// MayHaveValidInventorySlot and CheckChangeParentShapeStateModifier, and requires MaxNumAdd of
    /// at least 1.
    /// </summary>
    public override bool CheckInventorySlotStillValid(GameItem item, GridShape tempShape, TagSystem tempState) {
        SlotMarker slot = new() {
            item = item,
            inventory = this,
            itemGridShape = tempShape,
        };

        if (item == null) {
            return false;
        }
        if (tempShape == null) {
            tempShape = item.modifiedShape;
        }
        if (tempState == null) {
            tempState = item.modifiedState;
        }

        // The slot was built before the null fallback, so its shape is set again here for the
        // checks below.
        slot.itemGridShape = tempShape;

        if (!MayHaveValidInventorySlot(item)) {
            return false;
        }

        if (!tempShape.FullyIntersectsRect(width, height, (l, r) => l != 1 || r == 0)) {
            return false;
        }
        if (!items.All(o => item == o || !tempShape.Intersects(o.modifiedShape))) {
            return false;
        }
        if (!item.CheckIsStateValid(this, slot, tempShape, tempState)) {
            return false;
        }
        if (!CheckChangeParentShapeStateModifier(item, slot, tempShape, tempState)) {
            return false;
        }
        if (item.MaxNumAdd(slot) < 1) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Every early return hands back the slot before numTransfer is assigned, so callers such as
    /// TryFindOneValidInventorySlot judge success by numTransfer.
    /// </summary>
    public override SlotMarker TryInventorySlot(GameItem item, int requestedNum, Vector2 itemGraphicsCenterPosition, GridShape tempShape, TagSystem tempState) {
        SlotMarker slot = new() {
            item = item,
            inventory = this,
            itemGridShape = tempShape,
        };

        int px = UISettings.current.gridSize;

        if (item == null) {
            return slot;
        }
        if (tempShape == null) {
            tempShape = item.modifiedShape;
        }
        if (tempState == null) {
            tempState = item.modifiedState;
        }

        if (!MayHaveValidInventorySlot(item)) {
            return slot;
        }

        // A non-finite x, such as NaN, keeps tempShape's own position instead of snapping the
        // shape to the cursor.
        if (float.IsFinite(itemGraphicsCenterPosition.x)) {
            tempShape = GetGridPosition(itemGraphicsCenterPosition, tempShape);
        }

        slot.itemGridShape = tempShape;

        if (!tempShape.FullyIntersectsRect(width, height, (l, r) => l != 1 || r == 0)) {
            return slot;
        }
        // The item may overlap its own current cells only when requestedNum covers its whole
        // unitCount, that is, when the entire stack moves.
        if (!items.All(o => item == o && requestedNum >= item.unitCount || !tempShape.Intersects(o.modifiedShape))) {
            return slot;
        }
        if (!item.CheckIsStateValid(this, slot, tempShape, tempState)) {
            return slot;
        }
        if (!CheckAcceptParentShapeStateModifier(item, slot, tempShape, tempState)) {
            return slot;
        }
        int removeMax = item.MaxNumRemove();
        int maxNum = item.MaxNumAdd(slot);

        // The transfer is the least of what the item can give, what the slot can take and what was
        // asked: 5, 3 and 10 give 3.
        slot.numTransfer = Math.Min(Math.Min(removeMax, maxNum), requestedNum);

        if (slot.numTransfer < 1) {
            return slot;
        }

        // The higher of the inventory's and the item's priority functions wins; a missing function
        // counts as 0.
        slot.priority = Math.Max(slotPriorityFunc?.Invoke(item, this, slot) ?? 0, item.slotPriorityFunc?.Invoke(item, this, slot) ?? 0);

        return slot;
    }

    /// <summary>
    /// Builds a slot from the item's current shape without any checks; index is -1 while the item
    /// is not in the list.
    /// </summary>
    public override SlotMarker GetIncompleteItemInventorySlot(GameItem item) {
        return new SlotMarker() {
            item = item,
            inventory = this,
            itemGridShape = item.modifiedShape,
            index = childItems.IndexOf(item),
        };
    }
    public override SlotMarker GetItemInventorySlot(GameItem item) {
        SlotMarker slot = TryInventorySlot(item, item.modifiedShape);
        slot.index = childItems.IndexOf(item);
        return slot;
    }

    /// <summary>
    /// Adds without placement checks; only nulls, items already in some inventory and duplicates
    /// are refused.
    /// </summary>
    public override bool UncheckedAccept(GameItem item) {
        if (item == null) {
            return false;
        }
        if (item.parentInventory != null) {
            return false;
        }
        if (items.Contains(item)) {
            return false;
        }

        // In alwaysStack mode a successful merge into an existing item ends here: the incoming
        // item itself is not added and no add callbacks fire.
        if (alwaysStack && FastStackUnchecked(item) != null){
            OverlayHandler.current.UpdateInventoryStateUI();
            return true;
        }

        // The inventory's add callback runs before items.Add, so its slot index is -1; the item's
        // callback and the end callback run afterwards and see the real index.
        onSlotAddItemFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        items.Add(item);
        item.AddParent(this);
        if (item is PixelElement renderable) {
            renderable.SetRenderingParent(this);
        }
        item.onSlotAddItemFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        onSlotAddItemEndFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));

        item.ValidateShapeState();
        return true;
    }

    public override bool Expel(GameItem item) {
        if (item == null) {
            return false;
        }
        if (item.parentInventory != this) {
            return false;
        }
        if (!items.Contains(item)) {
            return false;
        }

        // Removal callbacks run while the item is still in the list, so their slot index is valid;
        // the end callback runs after removal and gets -1.
        item.onSlotRemoveItemFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        onSlotRemoveItemFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));
        bool result = items.Remove(item);
        if (!result) {
            return false;
        }
        item.RemoveParent(this);
        if (item is PixelElement renderable) {
            renderable.RemoveRenderingParent(this);
        }
        onSlotRemoveItemEndFunc?.Invoke(item, this, GetIncompleteItemInventorySlot(item));

        // The nearest enclosing GameItem is revalidated, since its shape and state may depend on
        // its contents.
        GameItem parent = GraphUtils.FindParentType<GameItem>(this);
        parent?.ValidateShapeState();
        parent?.Validate();
        OverlayHandler.current.UpdateInventoryStateUI();
        return result;
    }

    public override bool MayHaveValidInventorySlot(GameItem item) {
        if (item == null) {
            return false;
        }
        if (IsInsertLocked()) {
            return false;
        }

        if (GraphUtils.FindParentEquals(this, item)) {
            return false;
        }
        if (!GeneralHelper.MayOwnershipAcceptItem(item, this)) {
            return false;
        }
        // An item is refused only if it fits neither as it is nor rotated; with 4 columns, a 6x2
        // item passes because 2 columns by 6 rows fits.
        if (item.modifiedShape.width > width || item.modifiedShape.height > height) {
            if (item.modifiedShape.width > height || item.modifiedShape.height > width) {
                return false;
            }
        }

        // Handler results are ORed, so a single true allows the item, and with no handlers the
        // null result passes. The item's veto is checked before the bypass, and the bypass skips
        // only the inventory's own veto.
        if (item.mayInventoryAddItemFunc?.InvokeAllReduce(item, this, (l, r) => l|r) == false) {
            return false;
        }
        if (HopperHelper.MayBypassGridRules(item, this)) {
            return true;
        }
        if (mayInventoryAddItemFunc?.InvokeAllReduce(item, this, (l, r) => l|r) == false) {
            return false;
        }

        return true;
    }

    public override SlotMarker TryFindOneValidInventorySlot(GameItem item) {
        return TryFindOneValidInventorySlot(item, false);
    }
    /// <summary>
    /// Searches in order: nested containers that allow pass-through, stacking onto an existing
    /// item, then free space. Returns null when the item has nothing to move or nothing fits.
    /// </summary>
    public SlotMarker TryFindOneValidInventorySlot(GameItem item, bool keepOrientation=false) {
        int unitCount = item.MaxNumRemove();
        if (unitCount < 1) {
            return null;
        }

        // Sorts items in place by row, then column, so the pass-through and stacking searches go
        // from the top left; this also reorders childItems and therefore slot indexes.
        items.Sort((t1, t2) =>
            (t1.modifiedShape.minX != t2.modifiedShape.minX || t1.modifiedShape.minY != t2.modifiedShape.minY) ? (t1.modifiedShape.minX > t2.modifiedShape.minX && t1.modifiedShape.minY == t2.modifiedShape.minY || t1.modifiedShape.minY > t2.modifiedShape.minY) ? 1 : -1 : 0);

        SlotMarker slot = new() {
            item = item,
            inventory = this,
            itemGridShape = item.modifiedShape,
        };

        //break up subcontainers
        foreach (GameItem item2 in items) {
            if (item == item2) {
                continue;
            }
            // A contained item is searched into when either its own or this inventory's
            // pass-through function returns true; the first nested slot found wins before this
            // grid's own checks.
            if (item2.slotSearchPassthroughForItemFunc?.Invoke(item, this, slot, item2) != true && slotSearchPassthroughForItemFunc?.Invoke(item, this, slot, item2) != true) {
                continue;
            }
            SlotMarker subSlot = item2.TryFindOneValidInventorySlot(item);
            if (subSlot != null) {
                return subSlot;
            }
        }
        if (!MayHaveValidInventorySlot(item)) {
            return null;
        }

        //stack
        foreach (GameItem item2 in items) {
            if (item == item2) {
                continue;
            }
            if (!item.MayStack(item2)) {
                continue;
            }
            slot.targetItem = item2;
            // Uses the first stackable item with room; 7 units to move against room for 4 gives a
            // transfer of 4.
            slot.numTransfer = Math.Min(unitCount, item2.MaxNumAdd());
            if (slot.numTransfer < 1){
                continue;
            }

            slot.priority = Math.Max(slotPriorityFunc?.Invoke(item, this, slot) ?? 0, item.slotPriorityFunc?.Invoke(item, this, slot) ?? 0);
            return slot;
        }

        //find space
        GridShapeBuilder tempShape = new(item.modifiedShape);
        // Without keepOrientation it tries 2 flips times 4 rotations, passing orientation 4-r (4,
        // 3, 2, 1), each over every cell row by row. With keepOrientation it makes a single pass
        // at orientation 4. Each try is a full TryInventorySlot, up to 8*width*height tries.
        int orientations = keepOrientation ? 1 : 4;
        int flips = keepOrientation ? 1 : 2;

        for (int j = 0; j < flips; j++) {
            for (int r = 0; r < orientations; r++) {
                for (int y = 0; y < height; y++) {
                    for (int x = 0; x < width; x++) {
                        int revOr = 4 - r;
                        bool flip = j != 0;
                        tempShape.SetTransform(x, y, flip, revOr);
                        slot = TryInventorySlot(item, unitCount, tempShape);
                        if (slot.numTransfer <= 0) {
                            continue;
                        }

                        return slot;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Merges item into the first item it may stack with through SlotMarker.StackItemUnchecked and
    /// returns that target, or null when nothing stacks.
    /// </summary>
    public GameItem FastStackUnchecked(GameItem item){
        foreach (GameItem otherItem in items) {
            if (item.MayStack(otherItem)) {
                SlotMarker.StackItemUnchecked(item, otherItem, -1);
                return otherItem;
            }
        }
        return null;
    }

    public void AddFastUnchecked(List<GameItem> allItems){
        List<GameItem> remainingItems = new();
        List<GameItem> stackedItems = new();
        foreach (GameItem item in allItems){
            if (FastStackUnchecked(item) != null){
                stackedItems.Add(item);
            }
            else{
                remainingItems.Add(item);
            }
        }
        // Items merged into existing stacks are destroyed; the rest go on to placement.
        stackedItems.ForEach(item => item.Destroy());
        allItems = remainingItems;
        // Too-wide items get their base shape's orientation plus one; if still too wide, they are
        // dropped with a warning and never added.
        allItems = allItems.FindAll(item => {
            if (item.modifiedShape.width > width){
                item.SetShape(new GridShapeBuilder(item.shape).SetOrientation(item.modifiedShape.orientation+1));
                if (item.modifiedShape.width > width){
                    Debug.LogWarning("Trying to fast add GameItem "+item.identifier+" in ScrollableInventory when the item is wider than the inventory, ignoring item...");
                    return false;
                }
            }
            return true;            
        });
        // Sorts ascending by height, then width, so smaller items are placed first.
        allItems.Sort((o1, o2) =>
            (o1.modifiedShape.width != o2.modifiedShape.width || o1.modifiedShape.height != o2.modifiedShape.height) ? (o1.modifiedShape.width > o2.modifiedShape.width && o1.modifiedShape.height == o2.modifiedShape.height || o1.modifiedShape.height > o2.modifiedShape.height) ? 1 : -1 : 0);

        // Greedy left-to-right packing with a cursor that only moves forward. A failed fit resets
        // x to 0 and moves down a row, and gaps left behind are not revisited. UncheckedAccept
        // adds each placed item to items, so later overlap checks see it. With width 4 and items
        // 1x1, 1x1, 2x2 in that order, they land at columns 0, 1 and 2 of row 0.
        int x = 0, y = 0;
        foreach (GameItem item in allItems){
            var tempShape = new GridShapeBuilder(item.modifiedShape);
            while (true) {
                // Running past the last row stops the whole batch; the items not yet placed stay
                // outside the inventory.
                if (y >= height){
                    Debug.LogWarning("AddFast in ScrollableInventory ran out of space, ignoring remaining items...");
                    return;
                }
                tempShape.SetTransform(x, y, false, 0);
                bool valid = true;
                if (!((GridShape)tempShape).FullyIntersectsRect(width, height, (l, r) => l != 1 || r == 0)) {
                    valid = false;
                }
                if (!items.All(o => !((GridShape)tempShape).Intersects(o.modifiedShape))) {
                    valid = false;
                }
                if (valid) {
                    item.modifiedShape = new GridShapeBuilder(item.modifiedShape).SetTransform(tempShape);
                    UncheckedAccept(item);
                    x += item.modifiedShape.width;
                    break;
                }
                else{
                    x = 0;
                    y++;
                }
            }
        }
    }
}
