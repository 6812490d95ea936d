/*
 * Builds and maintains a grid inventory. The private constructor assembles the render nodes, and
 * the public constructors or SetShape install a GridShape and call Validate, which sizes
 * everything in pixels and refreshes backgrounds, cell backdrops and child items. Placement goes
 * through MayHaveValidInventorySlot for cheap rejections, then TryInventorySlot, which snaps a
 * shape to cells and checks bounds, overlap, item state and parent modifiers before filling the
 * slot's transfer count and priority. The search methods try passthrough children, then stacking,
 * then positions, rotations and flips. UncheckedAccept and Expel keep the item list and parent
 * links in step and fire slot callbacks around each change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

public partial class GameGridInventory : GameInventory, PixelElement
{
    /// <summary>
    /// Both child lists are fresh copies of items built on every access. Editing them never changes
    /// the inventory, and callers such as IsAdjacent allocate a new list per call.
    /// </summary>
    public override List<GraphNodeStorage> children => new List<GraphNodeStorage>(items);
    public override List<GameItem> childItems => new List<GameItem>(items);
    /// <summary>
    /// Pool of dynamic background nodes, one per cell of the grid padded by a one-cell ring,
    /// indexed y * (width + 2) + x. The four dynamicR lists below grow in step with it, so each
    /// index addresses five nodes for the same cell.
    /// </summary>
    private readonly List<TreeNodeRender> dynamicBackgrounds = new List<TreeNodeRender>();
    private readonly List<TreeNodeRender> dynamicR0 = new List<TreeNodeRender>();
    private readonly List<TreeNodeRender> dynamicR1 = new List<TreeNodeRender>();
    private readonly List<TreeNodeRender> dynamicR2 = new List<TreeNodeRender>();
    private readonly List<TreeNodeRender> dynamicR3 = new List<TreeNodeRender>();
    /// <summary>
    /// Parent of every dynamic node. Its active state switches the whole dynamic layer on or off at
    /// once.
    /// </summary>
    private readonly TreeNodeRender dynamicBackgroundBase;
    private readonly TreeNodeRender background;
    private readonly TreeNodeRender insideBorder;
    /// <summary>
    /// Placed child items. Their modifiedShape is in this grid's cell coordinates and is what the
    /// overlap checks test against.
    /// </summary>
    private readonly List<GameItem> items = new List<GameItem>();
    /// <summary>
    /// Highlight pool indexed y * width + x by SetHighlightSquare, grown lazily and never shrunk.
    /// </summary>
    private readonly List<TreeNodeRender> highlightSquares = new List<TreeNodeRender>();
    /// <summary>
    /// Per-cell backdrop sprites keyed by cell. ValidateCellBackdrops hands out pooled
    /// cellBackdrops nodes in dictionary enumeration order.
    /// </summary>
    private readonly Dictionary<(int x, int y), Sprite> cellBackdropCells = new Dictionary<(int, int), Sprite>();
    private readonly List<TreeNodeRender> cellBackdrops = new List<TreeNodeRender>();

    /// <summary>
    /// Cache of what the dynamic background was last built from. A size of -1 can never match a
    /// real shape, so the first dynamic Validate always renders.
    /// </summary>
    private int _lastShapeWidth = -1;
    private int _lastShapeHeight = -1;
    /// <summary>
    /// Set true by the string-shape constructor and the string SetShape. The rectangular SetShape
    /// leaves it as it was.
    /// </summary>
    public bool renderDynamicBackground = false;
    private int _lastShapeHash = 0;
    private bool _lastRenderDynamicBackground = false;
    /// <summary>
    /// Remembered so Validate can switch the border image back off after ValidateBackground's
    /// static path reactivates the border object.
    /// </summary>
    private bool hideBorder = false;

    /// <summary>
    /// Builds the node tree shared by both public constructors. Sibling order follows the SetParent
    /// calls, so in Unity UI the dynamic layer draws first and the inside border draws over the
    /// background and inner content.
    /// </summary>
    private GameGridInventory ()
    {
        // handler is the root node. rectTransform comes from it, and every other node hangs
        // beneath it.
        this.handler = TreeNodeRender.Instantiate(this, "Element");
        this.dynamicBackgroundBase = TreeNodeRender.Instantiate().SetParent(this.handler);
        this.background = TreeNodeRender.Instantiate().SetParent(this.handler);
        this.inner = TreeNodeRender.Instantiate().SetParent(this.handler);
        this.inner.mask.enabled = true;
        var gridSize = UISettings.current.gridSize;
        this.inner.mask.padding = new Vector4(-gridSize, -gridSize, -gridSize, -gridSize);
        this.insideBorder = TreeNodeRender.Instantiate().SetParent(this.handler);

        RenderHandler.current.SetHighlightColor(this.background.image, RenderHandler.BackgroundColor.Tan, RenderHandler.BackgroundType.Grid);

        this.background.image.SetNativeSize();
        this.background.InitEventHandler();
        // Clicking empty grid background raises the enclosing window, if there is one, and reports
        // the event as handled.
        this.background.eventHandler.mouseDownFunc.Add((r) => {
            background.FindParentWindow()?.ToFront(false);
            return true;
        });

        this.insideBorder.image.sprite = RenderHandler.current.inside;
        this.insideBorder.image.SetNativeSize();
        // The border neither catches clicks, which leaves them to the background beneath, nor
        // fills its centre, so only its frame covers the grid.
        this.insideBorder.image.raycastTarget = false;
        this.insideBorder.image.fillCenter = false;

        this.background.image.enabled = true;
        this.insideBorder.image.enabled = true;
    }

    /// <summary>
    /// Rectangular grid: every inner cell is 0 (usable) and outside reads 1. It keeps the static
    /// background.
    /// </summary>
    public GameGridInventory (int width, int height) : this()
    {
        this.inventoryShape = new GridShapeBuilder(width, height)
            .SetDataFill(0)
            .SetDataOutside(1)
            .Build();

        this.Validate();
    }

    /// <summary>
    /// The shape comes from a string laid out width cells per row. These shapes switch to the
    /// dynamic background, which is built per cell from the shape.
    /// </summary>
    public GameGridInventory (string shape, int width) : this()
    {
        this.inventoryShape = new GridShapeBuilder()
            .SetData(shape, width)
            .SetDataOutside(1)
            .Build();

        this.renderDynamicBackground = true;

        this.Validate();
    }

    /// <summary>
    /// Replaces the grid with a rectangle of the given size. renderDynamicBackground is not reset,
    /// so a grid that had a string shape keeps dynamic rendering.
    /// </summary>
    public GameGridInventory SetShape (int width, int height)
    {
        this.inventoryShape = new GridShapeBuilder(width, height)
            .SetDataFill(0)
            .SetDataOutside(1)
            .Build();

        this.Validate();
        return this;
    }

    public GameGridInventory SetShape (string shape, int width)
    {
        this.inventoryShape = new GridShapeBuilder()
            .SetData(shape, width)
            .SetDataOutside(1)
            .Build();

        this.renderDynamicBackground = true;

        // The rebuild is forced because the shape cache compares only size and bounds, and a new
        // layout with the same bounds would otherwise be skipped. Validate's own
        // ValidateBackground call then hits the refreshed cache and returns early.
        this.ForceRecomputeDynamicBackground();

        this.Validate();
        return this;
    }

    // Transforms a position in world space to local coordinates of the grid
    private Vector2 GetLocalPosition (Vector2 position)
    {
        return this.rectTransform.InverseTransformPoint(position);
    }

    // Transforms a position in world space to its corresponding grid space
    private GridShape GetGridPosition (Vector2 position, GridShape shape)
    {
        // The world point is taken as the shape's centre. Local y is negated because UI y points
        // up while grid rows go down, half the shape's pixel size is subtracted to reach its
        // top-left corner, and the result is rounded to cells. Example: gridSize 16, a 2x3 shape
        // and local point (40, -30) give (24, 6) after the shift, and then cell (2, 0), since
        // Math.Round rounds 1.5 to the even 2.
        float gridSize = UISettings.current.gridSize;
        var width = (shape.maxX - shape.minX + 1) * gridSize;
        var height = (shape.maxY - shape.minY + 1) * gridSize;

        position = this.GetLocalPosition(position);
        position.y = -position.y;
        position.x -= width / 2;
        position.y -= height / 2;

        return new GridShapeBuilder(shape)
            .SetPosition((int)Math.Round(position.x / gridSize), (int)Math.Round(position.y / gridSize))
            .Build();
    }

    /// <summary>
    /// These PixelElement members ignore their arguments. Size is pinned to the grid's pixel size,
    /// positions clamp to 0 and resizing does nothing, matching canResize being false.
    /// </summary>
    public int WidthPixelsClamp (int width)
    {
        return this.widthPixels;
    }

    public int HeightPixelsClamp (int height)
    {
        return this.heightPixels;
    }

    public void ResizePixels (int width, int height)
    {
        return;
    }

    public int XClamp (int x)
    {
        return 0;
    }

    public int YClamp (int y)
    {
        return 0;
    }

    /// <summary>
    /// Attach and Detach always refuse, so no other pixel element can be attached here.
    /// </summary>
    public bool Attach (PixelElement element)
    {
        return false;
    }

    public bool Detach (PixelElement element)
    {
        return false;
    }

    /// <summary>
    /// Pixel size must be set first, because ValidateBackground sizes nodes from it. Child items
    /// are validated after the grid, and then both background images take alpha 1 - transparency.
    /// </summary>
    public override void Validate ()
    {
        var gridSize = UISettings.current.gridSize;
        this.widthPixels = this.inventoryShape.width * gridSize;
        this.heightPixels = this.inventoryShape.height * gridSize;
        this.ValidateBackground();
        this.ValidateCellBackdrops();
        this.items.ForEach(i => i.Validate());
        // Transparency is not clamped: 0 gives opaque images and 1 invisible ones.
        this.insideBorder.image.color = new Color(1, 1, 1, 1- this.transparency);
        this.background.image.color = new Color(1, 1, 1, 1- this.transparency);
        // This runs after ValidateBackground, whose static path reactivates the border object, so
        // a hidden border stays hidden.
        if (hideBorder)
            this.insideBorder.image.enabled = false;
    }

    public float transparency { get; private set; }

    public GameGridInventory SetTransparency (float transparency)
    {
        this.transparency = transparency;
        this.Validate();
        return this;
    }

    /// <summary>
    /// A sprite that fails to load leaves everything unchanged. The dynamic background paints with
    /// this sprite, so it is rebuilt explicitly, because the shape cache does not see sprite
    /// changes.
    /// </summary>
    public GameGridInventory SetBackgroundSprite (string atlasPath, string spritePath)
    {
        var sprite = RenderHandler.LoadFromAtlas(atlasPath, spritePath);
        if (sprite == null) return this;
        this.background.image.sprite = sprite;

        if (this.renderDynamicBackground)
        {
            this.ForceRecomputeDynamicBackground();
        }

        this.Validate();
        return this;
    }

    private bool machineryStyle = false;
    public bool isMachineryStyle => this.machineryStyle;
    /// <summary>
    /// Calling this again does nothing. The flag is set before SetBackgroundSprite, so the rebuild
    /// that call triggers already passes false as the last SetGridFillBackground argument.
    /// </summary>
    public GameGridInventory SetMachineryStyle ()
    {
        if (this.machineryStyle) return this;
        this.machineryStyle = true;

        this.HideBorder();
        this.SetBackgroundSprite("Window/machinery", "cell");

        return this;
    }

    private Sprite solidSprite;
    /// <summary>
    /// This sprite is used only for cells inside the grid bounds in the dynamic background. A
    /// failed load stores null, and those cells then get no solid sprite.
    /// </summary>
    public GameGridInventory SetSolidSprite (string atlasPath, string spritePath)
    {
        this.solidSprite = RenderHandler.LoadFromAtlas(atlasPath, spritePath);
        if (this.renderDynamicBackground)
        {
            this.ForceRecomputeDynamicBackground();
        }
        this.Validate();
        return this;
    }
    void ValidateBackground ()
    {
        // The inner container matches the grid's pixel size in both modes.
        this.inner.rectTransform.sizeDelta = new Vector2(this.widthPixels, this.heightPixels);

        if (!this.renderDynamicBackground)
        {
            // disable the pixels dynamic background
            if (this.dynamicBackgroundBase.gameObject.activeSelf)
            {
                // Pooled images are switched off only when the dynamic base is still active, so
                // repeated static Validates skip walking the five pools.
                this.dynamicBackgrounds.ForEach((n) => n.image.enabled = false);
                this.dynamicR0.ForEach((n) => n.image.enabled = false);
                this.dynamicR1.ForEach((n) => n.image.enabled = false);
                this.dynamicR2.ForEach((n) => n.image.enabled = false);
                this.dynamicR3.ForEach((n) => n.image.enabled = false);
            }
            this.dynamicBackgroundBase.gameObject.SetActive(false);

            // show the normal static background
            this.insideBorder.gameObject.SetActive(true);
            this.background.image.enabled = true;

            this.background.rectTransform.sizeDelta = new Vector2(this.widthPixels, this.heightPixels);
            // The border is two pixels larger than the grid in each dimension and offset one pixel
            // left and one pixel up.
            this.insideBorder.rectTransform.sizeDelta = new Vector2(this.widthPixels + 2, this.heightPixels + 2);
            this.insideBorder.rectTransform.anchoredPosition = new Vector2(-1, 1);
        }
        else
        {
            // Skip re-rendering if nothing affecting the dynamic background has changed
            int shapeHash = ComputeShapeHash(this.inventoryShape);
            // The hash covers only width, height and bounds, not cell values. A different layout
            // with the same bounds, or a new sprite, therefore passes this check, and callers that
            // change those use ForceRecomputeDynamicBackground.
            if (_lastRenderDynamicBackground == this.renderDynamicBackground && _lastShapeWidth == this.inventoryShape.width && _lastShapeHeight == this.inventoryShape.height && _lastShapeHash == shapeHash)
                return;
            _lastRenderDynamicBackground = this.renderDynamicBackground;
            _lastShapeWidth = this.inventoryShape.width;
            _lastShapeHeight = this.inventoryShape.height;
            _lastShapeHash = shapeHash;

            // Dynamic mode hides the static background image and the border object, and the pooled
            // nodes take over.
            this.dynamicBackgroundBase.gameObject.SetActive(true);
            this.insideBorder.gameObject.SetActive(false);
            this.background.image.enabled = false;

            // Walks the grid plus a one-cell ring around it, so positions just outside the grid
            // also get nodes. Example: a 3x2 shape walks 5x4 = 20 positions, and x = 0, y = 1
            // gives id 5 and grid cell (-1, 0).
            for (int y = 0; y < this.inventoryShape.height + 2; y++)
            {
                for (int x = 0; x < this.inventoryShape.width + 2; x++)
                {
                    var id = y * (this.inventoryShape.width + 2) + x;
                    var ix = x - 1;
                    var iy = y - 1;

                    // element
                    while (id >= this.dynamicBackgrounds.Count)
                    {
                        // All five pools grow together, one node each per pass, so any id below
                        // dynamicBackgrounds.Count is valid in every list.
                        var elm = TreeNodeRender.Instantiate().SetParent(this.dynamicBackgroundBase);
                        elm.image.raycastTarget = true;
                        this.dynamicBackgrounds.Add(elm);

                        elm = TreeNodeRender.Instantiate().SetParent(this.dynamicBackgroundBase);
                        elm.image.fillCenter = false;
                        this.dynamicR0.Add(elm);
                        elm = TreeNodeRender.Instantiate().SetParent(this.dynamicBackgroundBase);
                        elm.image.fillCenter = false;
                        this.dynamicR1.Add(elm);
                        elm = TreeNodeRender.Instantiate().SetParent(this.dynamicBackgroundBase);
                        elm.image.fillCenter = false;
                        this.dynamicR2.Add(elm);
                        elm = TreeNodeRender.Instantiate().SetParent(this.dynamicBackgroundBase);
                        elm.image.fillCenter = false;
                        this.dynamicR3.Add(elm);
                    }

                    // Only real cells get the solid sprite. The padding ring receives null.
                    var solid = ix >= 0 && iy >= 0 && ix < this.inventoryShape.width && iy < this.inventoryShape.height;
                    RenderHandler.current.SetGridFillBackground(this.inventoryShape, ix, iy,
                        this.dynamicBackgrounds[id], this.dynamicR0[id], this.dynamicR1[id], this.dynamicR2[id], this.dynamicR3[id],
                        this.background.image.sprite, solid ? solidSprite : null, !this.machineryStyle);
                }
            }

            // Pooled nodes beyond the current cell count are hidden rather than destroyed.
            var usedCount = (this.inventoryShape.height + 2) * (this.inventoryShape.width + 2);
            // Example: shrinking from 3x2 (20 nodes) to 1x1 (9 nodes) hides indices 9 to 19 in all
            // five pools.
            for (int k = usedCount; k < this.dynamicBackgrounds.Count; k++)
            {
                this.dynamicBackgrounds[k].image.enabled = false;
                this.dynamicR0[k].image.enabled = false;
                this.dynamicR1[k].image.enabled = false;
                this.dynamicR2[k].image.enabled = false;
                this.dynamicR3[k].image.enabled = false;
            }
        }
    }

    /// <summary>
    /// Invalidates every cached field, and flipping _lastRenderDynamicBackground alone already
    /// guarantees a mismatch. With renderDynamicBackground false, this just reapplies the static
    /// layout.
    /// </summary>
    public void ForceRecomputeDynamicBackground ()
    {
        this._lastShapeWidth = -1;
        this._lastShapeHeight = -1;
        this._lastShapeHash = 0;
        this._lastRenderDynamicBackground = !this.renderDynamicBackground;
        this.ValidateBackground();
    }

    /// <summary>
    /// Only one parent is allowed. A second AddParent is refused, even for the same node, until
    /// RemoveParent clears the first.
    /// </summary>
    public override bool AddParent (GraphNodeStorage node)
    {
        if (this.parent != null)
            return false;

        this.parent = node;
        return true;
    }

    /// <summary>
    /// Removal succeeds only for the current parent.
    /// </summary>
    public override bool RemoveParent (GraphNodeStorage node)
    {
        if (this.parent != node)
            return false;

        this.parent = null;

        return true;
    }

    /// <summary>
    /// Both slots' items must be children here. A copy of the first item's shape has its minX, then
    /// its minY, moved by +1 and -1 in turn, and each copy is tested against the second item's
    /// shape. Diagonal neighbours are never tried.
    /// </summary>
    public override bool IsAdjacent (SlotMarker slot, SlotMarker slot2)
    {
        var item = slot.item;
        var item2 = slot2.item;
        if (!this.childItems.Contains(item))
            return false;
        if (!this.childItems.Contains(item2))
            return false;
        var builder = new GridShapeBuilder(item.modifiedShape);
        builder.minX += 1;
        if (item2.modifiedShape.Intersects(builder))
            return true;
        // Two steps back from +1 reach -1, and the following +1 step restores the original before
        // the next axis.
        builder.minX -= 1;
        builder.minX -= 1;
        if (item2.modifiedShape.Intersects(builder))
            return true;
        builder.minX += 1;
        builder.minY += 1;
        if (item2.modifiedShape.Intersects(builder))
            return true;
        builder.minY -= 1;
        builder.minY -= 1;
        if (item2.modifiedShape.Intersects(builder))
            return true;
        builder.minY += 1;
        return false;
    }

    /// <summary>
    /// Reassigns pooled nodes from the start on every call, in dictionary order, and hides any left
    /// over. Example: 3 pooled nodes and 2 entries fill nodes 0 and 1 and hide node 2.
    /// </summary>
    private void ValidateCellBackdrops ()
    {
        var gridSize = UISettings.current.gridSize;
        int i = 0;
        foreach (var kvp in this.cellBackdropCells)
        {
            while (i >= this.cellBackdrops.Count)
                this.InitCellBackdrop();
            var node = this.cellBackdrops[i++];
            node.image.sprite = kvp.Value;
            node.image.SetNativeSize();
            // The position is the cell's top-left in pixels relative to background, with y negated
            // because rows run downward. Cell (2, 3) with gridSize 16 sits at (32, -48).
            node.rectTransform.anchoredPosition = new Vector2(kvp.Key.x * gridSize, -kvp.Key.y * gridSize);
            node.image.enabled = true;
        }
        for (int j = i; j < this.cellBackdrops.Count; j++)
            this.cellBackdrops[j].image.enabled = false;
    }

    private void InitCellBackdrop ()
    {
        var node = TreeNodeRender.Instantiate().SetParent(this.background);
        // The first sibling draws first, which places backdrops beneath the background's other
        // children, such as highlight squares.
        node.rectTransform.SetAsFirstSibling();
        node.image.raycastTarget = false;
        node.image.enabled = false;
        this.cellBackdrops.Add(node);
    }

    private void InitHighlightSquare ()
    {
        var node = TreeNodeRender.Instantiate().SetParent(this.background);
        node.image.raycastTarget = false;
        RenderHandler.current.SetHighlightColor(node.image, RenderHandler.BackgroundColor.Tan, RenderHandler.BackgroundType.Grid); //border hl
        node.image.enabled = false;
        node.image.SetNativeSize();
        this.highlightSquares.Add(node);
    }
     
    /// <summary>
    /// Returns the node only when it was hidden or doReplace is set, so callers collect only newly
    /// coloured squares. Example: width 5 and cell (2, 3) give id 17 and grow the pool to 18 nodes.
    /// </summary>
    private TreeNodeRender SetHighlightSquare (int x, int y, RenderHandler.BackgroundColor color, bool doReplace)
    {
        // as long as inventoryshape.width does not change these calculations will always be the same
        var gridSize = UISettings.current.gridSize;
        var id = y * this.inventoryShape.width + x;

        while (id >= this.highlightSquares.Count)
        {
            this.InitHighlightSquare();
        }

        this.highlightSquares[id].rectTransform.anchoredPosition = new Vector2(x * gridSize, -y * gridSize);
        if (!this.highlightSquares[id].image.enabled || doReplace)
        {
            RenderHandler.current.SetHighlightColor(this.highlightSquares[id].image, color, RenderHandler.BackgroundType.Grid);
            return this.highlightSquares[id];
        }
        return null;
    }

    public override List<TreeNodeRender> HighlightSlot (SlotMarker slot, RenderHandler.BackgroundColor color, bool doReplace = false)
    {
        // Find all the positions that the item would take up,
        // Display any squares that are not yet occupied
        var shape = slot.itemGridShape;
        var ret = new List<TreeNodeRender>();

        for (var y = 0; y < shape.height; y++)
        {
            for (var x = 0; x < shape.width; x++)
            {
                var useColor = color;
                // Local cell (x, y) of the slot shape is mapped through its transform to grid
                // coordinates. Only filled local cells where inventoryShape.Intersects is false
                // get a square.
                var (gx, gy) = shape.ForwardTransform(x, y);
                if (shape.GetLocal(x, y) != 0 && !this.inventoryShape.Intersects(gx, gy))
                {
                    var hlSquare = SetHighlightSquare(gx, gy, useColor, doReplace);

                    if (hlSquare != null)
                        ret.Add(hlSquare);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Hides every pooled square and keeps the nodes for reuse.
    /// </summary>
    public override void ClearHighlight ()
    {
        foreach (var hl in this.highlightSquares)
            hl.image.enabled = false;
    }

    public override List<TreeNodeRender> HighlightWholeInventory (RenderHandler.BackgroundColor color)
    {
        // Used to demonstrate where the Inventory is and is not big enough for the item
        // Create slot highlight size of the whole inventory, then call HighlightSlot

        var slot = new SlotMarker();

        slot.inventory = this;
        // A fully filled shape the size of the grid. doReplace true recolours squares even if they
        // are already shown.
        slot.itemGridShape = new GridShapeBuilder(this.inventoryShape.width, this.inventoryShape.height).SetDataFill(1).Build();

        return this.HighlightSlot(slot, color, true);
    }

    public override bool SupportsGroupPlacement => true;

    /// <summary>
    /// Placement test for a proposed shape using the item's current state. It checks bounds,
    /// overlap (ignoring the item itself and ignoredItems) and item state, but not the counts,
    /// parent modifiers or MayHaveValidInventorySlot that CheckInventorySlotStillValid applies.
    /// </summary>
    public override bool CheckShapePlacement (GameItem item, GridShape shape, List<GameItem> ignoredItems)
    {
        if (item == null || shape == null)
            return false;

        // The predicate requires every cell the shape marks 1 to land on an inventory cell holding
        // 0. Unmarked cells pass whatever lies under them.
        if (!shape.FullyIntersects(this.inventoryShape, (b, bo) => b == 1 ? bo == 0 : true))
            return false;

        if (!this.items.All((o) =>
            item == o || ignoredItems.Contains(o) || !shape.Intersects(o.modifiedShape)))
            return false;

        var slot = new SlotMarker();

        slot.item = item;
        slot.inventory = this;
        slot.itemGridShape = shape;

        if (!item.CheckIsStateValid(this, slot, shape, item.modifiedState))
            return false;

        return true;
    }

    public override bool CheckInventorySlotStillValid (
        GameItem item,
        GridShape tempShape = null,
        TagSystem tempState = null
    )
    {
        // Validates the item's current placement, or a trial shape or state. Null arguments
        // default to the item's modifiedShape and modifiedState.
        var slot = new SlotMarker();
        slot.item = item;
        slot.inventory = this;
        slot.itemGridShape = tempShape;

        if (item == null)
            return false;

        if (tempShape == null)
            tempShape = item.modifiedShape;

        if (tempState == null)
            tempState = item.modifiedState;
        // Reassigned because the slot was first given the possibly null tempShape.
        slot.itemGridShape = tempShape;

        if (!MayHaveValidInventorySlot(item))
            return false;

        if (!tempShape.FullyIntersects(this.inventoryShape, (b, bo) => b == 1 ? bo == 0 : true))
            return false;

        // The item never blocks itself here, unlike in TryInventorySlot, where that depends on the
        // requested count.
        if (!this.items.All((o) =>
            item == o || !tempShape.Intersects(o.modifiedShape)))
            return false;

        if (!item.CheckIsStateValid(this, slot, tempShape, tempState))
            return false;

        // Uses CheckChangeParentShapeStateModifier, where TryInventorySlot uses
        // CheckAcceptParentShapeStateModifier.
        if (!CheckChangeParentShapeStateModifier(item, slot, tempShape, tempState))
            return false;

        // At least one unit must still fit in the slot.
        if (item.MaxNumAdd(slot) < 1)
            return false;

        return true;
    }

    /// <summary>
    /// Assumes that item may have a slot in inventory, check MayHaveValidInventorySlot first.
    /// </summary>
    public override SlotMarker TryInventorySlot (
        GameItem item,
        int requestedNum,
        Vector2 itemGraphicsCenterPosition,
        GridShape tempShape = null,
        TagSystem tempState = null
    )
    {
        // Failure returns this slot early without setting numTransfer, so callers test numTransfer
        // > 0, as the search methods do.
        var slot = new SlotMarker();
        slot.item = item;
        slot.inventory = this;
        slot.itemGridShape = tempShape;

        var gridSize = UISettings.current.gridSize;

        if (item == null)
            return slot;

        if (tempShape == null)
            tempShape = item.modifiedShape;

        if (tempState == null)
            tempState = item.modifiedState;

        if (!this.MayHaveValidInventorySlot(item))
            return slot;

        // A non-finite x means no pointer position. The shape then keeps its own placement instead
        // of being snapped under the item's graphics centre.
        if (Single.IsFinite(itemGraphicsCenterPosition.x))
        {
            tempShape = this.GetGridPosition(itemGraphicsCenterPosition, tempShape);
        }

        slot.itemGridShape = tempShape;

        if (!tempShape.FullyIntersects(this.inventoryShape, (b, bo) => b == 1 ? bo == 0 : true))
            return slot;

        // The item's current cells stop blocking only when the whole stack moves. Example: a stack
        // of 5 with requestedNum 3 would leave 2 behind, so the new shape may not overlap the old
        // one.
        if (!this.items.All((o) =>
            (item == o && requestedNum >= item.unitCount) || !tempShape.Intersects(o.modifiedShape)))
            return slot;

        if (!item.CheckIsStateValid(this, slot, tempShape, tempState))
            return slot;
        if (!this.CheckAcceptParentShapeStateModifier(item, slot, tempShape, tempState))
            return slot;

        var numRemove = item.MaxNumRemove();
        var numAdd = item.MaxNumAdd(slot);

        // Example: 5 removable, 3 addable and 4 requested give numTransfer 3.
        slot.numTransfer = Math.Min(Math.Min(numRemove, numAdd), requestedNum);

        // does not allow for partial slot, so if less than one item returns
        if (slot.numTransfer < 1)
            return slot;

        // Priority is the larger of the inventory's and the item's priority functions, and an
        // absent function counts as 0.
        slot.priority = Math.Max(this.slotPriorityFunc?.Invoke(item, this, slot) ?? 0, item.slotPriorityFunc?.Invoke(item, this, slot) ?? 0);
        return slot;
    }

    /// <summary>
    /// Builds a slot without any checks, for use in callbacks. index is the item's position in the
    /// list, or -1 when it is not listed.
    /// </summary>
    public override SlotMarker GetIncompleteItemInventorySlot(GameItem item)
    {
        var ret = new SlotMarker();
        ret.item = item;
        ret.inventory = this;
        ret.itemGridShape = item.modifiedShape;
        ret.index = this.childItems.IndexOf(item);
        return ret;
    }

    public override SlotMarker GetItemInventorySlot (GameItem item)
    {
        var ret = this.TryInventorySlot(item, item.modifiedShape);
        ret.index = this.childItems.IndexOf(item);
        return ret;
    }

    /// <summary>
    /// Adds an item without placement checks. It refuses null, an item already in any inventory,
    /// and duplicates. The inventory's onSlotAddItemFunc runs before the item is listed, so its
    /// slot index is -1, while the later callbacks see the real index.
    /// </summary>
    public override bool UncheckedAccept (GameItem item)
    {
        if (item == null)
            return false;
        if (item.parentInventory != null)
            return false;
        if (this.items.Contains(item))
            return false;
        this.onSlotAddItemFunc?.Invoke(item, this, this.GetIncompleteItemInventorySlot(item));
        this.items.Add(item);
        // Parent links are set after listing, so the item-side callbacks that follow find the item
        // inside this inventory.
        item.AddParent(this);
        (item as PixelElement)?.SetRenderingParent(this);

        item.onSlotAddItemFunc?.Invoke(item, this, this.GetIncompleteItemInventorySlot(item));
        this.onSlotAddItemEndFunc?.Invoke(item, this, this.GetIncompleteItemInventorySlot(item));
        this.onSlotAddItemLateFunc?.Invoke(item, this, this.GetIncompleteItemInventorySlot(item));
        if (item.IsRootedInBackInv())
            PlayerStore.Instance.OnWeightedAreaChanged();
        item.ValidateShapeState();
        return true;
    }

    /// <summary>
    /// The first removal callbacks fire while the item is still listed and parented, so their slots
    /// carry its index. The end and late callbacks see -1. Afterwards the nearest GameItem above
    /// this inventory is revalidated and the inventory UI is refreshed.
    /// </summary>
    public override bool Expel(GameItem item)
    {
        if (item == null)
            return false;
        if (item.parentInventory != this)
            return false;
        if (!this.items.Contains(item))
            return false;

        item.onSlotRemoveItemFunc?.Invoke(item, this, this.GetIncompleteItemInventorySlot(item));
        this.onSlotRemoveItemFunc?.Invoke(item, this, this.GetIncompleteItemInventorySlot(item));
        var ret = this.items.Remove(item);

        if (!ret)
            return false;
        item.RemoveParent(this);
        (item as PixelElement)?.RemoveRenderingParent(this);
        this.onSlotRemoveItemEndFunc?.Invoke(item, this, this.GetIncompleteItemInventorySlot(item));
        this.onSlotRemoveItemLateFunc?.Invoke(item, this, this.GetIncompleteItemInventorySlot(item));
        var parent = GraphUtils.FindParentType<GameItem>(this);
        parent?.ValidateShapeState();
        parent?.Validate();
        OverlayHandler.current.UpdateInventoryStateUI();
        return ret;
    }

    /// <summary>
    /// Cheap rejections that run before any positional search. The size test rejects only items
    /// that fail both orientations: a 4x1 item in a 2x5 grid passes, because rotated it fits.
    /// Returning true does not promise a free position.
    /// </summary>
    public override bool MayHaveValidInventorySlot (GameItem item)
    {
        if (item == null)
            return false;

        if (IsInsertLocked())
            return false;

        if (GraphUtils.FindParentEquals(this, item))
            return false;

        if (!GeneralHelper.MayOwnershipAcceptItem(item, this))
            return false;

        // reject quick if item too big even when rotated
        if (item.modifiedShape.width > this.inventoryShape.width || item.modifiedShape.height > this.inventoryShape.height)
            if (item.modifiedShape.width > this.inventoryShape.height || item.modifiedShape.height > this.inventoryShape.width)
                return false;

        // A false reducer result from the item's functions vetoes placement, while a null function
        // list passes. HopperHelper's bypass is checked next, so it can override the inventory's
        // own veto below but not the item's.
        if (item.mayInventoryAddItemFunc?.InvokeAllReduce(item, this, InvokeFuncExtensions.BoolReduceOR) == false)
            return false;

        if (HopperHelper.MayBypassGridRules(item, this))
            return true;

        if (this.mayInventoryAddItemFunc?.InvokeAllReduce(item, this, InvokeFuncExtensions.BoolReduceOR) == false)
            return false;

        return true;
    }

    public override SlotMarker TryFindOneValidInventorySlot(GameItem item)
    {
        return TryFindOneValidInventorySlot(item, false);
    }

    /// <summary>
    /// Search order is child items that opt into passthrough, then stacking onto an existing item,
    /// then positions, rotations and flips in this grid. The first success wins.
    /// </summary>
    public SlotMarker TryFindOneValidInventorySlot(GameItem item, bool keepOrientation = false)
    {
        var numRemove = item.MaxNumRemove();
        if (numRemove < 1)
            return null;

        // Sorts the items list itself into reading order, by minY then minX. This also changes the
        // order of childItems and the indices that callbacks see.
        items.Sort((x, y)
            => (x.modifiedShape.minX != y.modifiedShape.minX || x.modifiedShape.minY != y.modifiedShape.minY)
            ? ((x.modifiedShape.minX > y.modifiedShape.minX && x.modifiedShape.minY == y.modifiedShape.minY)
            || x.modifiedShape.minY > y.modifiedShape.minY ? 1 : -1)
            : 0);

        var slot = new SlotMarker();
        slot.item = item;
        slot.inventory = this;
        slot.itemGridShape = item.modifiedShape;

        foreach (var targetItem in items)
        {
            // Only items whose own passthrough function, or this inventory's, returns true are
            // searched.
            if (item == targetItem ||
                !(targetItem.slotSearchPassthroughForItemFunc?.Invoke(item, this, slot, targetItem) ?? false) &&
                !(this.slotSearchPassthroughForItemFunc?.Invoke(item, this, slot, targetItem) ?? false))
                continue;

            var targetSlot = targetItem.TryFindOneValidInventorySlot(item);
            if (targetSlot != null)
                return targetSlot;
        }

        // Own-grid rules apply only after the passthrough children fail, so a child may accept
        // items this grid would refuse.
        if (!this.MayHaveValidInventorySlot(item))
            return null;

        // try stacking
        foreach (var targetItem in items)
        {
            if (item != targetItem && item.MayStack(targetItem))
            {
                slot.targetItem = targetItem;

                var numAdd = targetItem.MaxNumAdd();

                // numTransfer is min(removable, addable). Stacking does not check grid position.
                slot.numTransfer = Math.Min(numRemove, numAdd);
                // does not allow for partial slot, so if less than one item try the next
                if (slot.numTransfer < 1)
                    continue;

                slot.priority = Math.Max(this.slotPriorityFunc?.Invoke(item, this, slot) ?? 0, item.slotPriorityFunc?.Invoke(item, this, slot) ?? 0);
                return slot;
            }
        }

        var builder = new GridShapeBuilder(item.modifiedShape);
        // keepOrientation limits the search to a single rotation value without flipping. Otherwise
        // 2 flips × 4 rotation values (4, 3, 2, 1) × every cell are tried, for example 96
        // candidates in a 4x3 grid.
        var maxJ = keepOrientation ? 1 : 4;
        var maxK = keepOrientation ? 1 : 2;
        for (int i = 0; i < maxK; i++)
        {
            for (int j = 0; j < maxJ; j++)
            {
                for (int y = 0; y < this.inventoryShape.height; y++)
                {
                    for (int x = 0; x < this.inventoryShape.width; x++)
                    {
                        var rot = 4 - j;
                        var flip = i != 0;
                        builder.SetTransform(x, y, flip, rot);

                        // Requests the whole removable count, and the first candidate with
                        // numTransfer above 0 is returned.
                        slot = this.TryInventorySlot(item, numRemove, builder);
                        if (slot.numTransfer > 0)
                        {
                            return slot;
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Runs the same passthrough and stacking steps, but items are sorted by minX then minY, and
    /// the grid search starts near the centre.
    /// </summary>
    public SlotMarker TryFindOneValidInventorySlot_TopMiddle(GameItem item, bool keepOrientation = false)
    {
        var numRemove = item.MaxNumRemove();
        if (numRemove < 1)
            return null;

        items.Sort((x, y)
            => (x.modifiedShape.minY != y.modifiedShape.minY || x.modifiedShape.minX != y.modifiedShape.minX)
            ? ((x.modifiedShape.minY > y.modifiedShape.minY && x.modifiedShape.minX == y.modifiedShape.minX)
            || x.modifiedShape.minX > y.modifiedShape.minX ? 1 : -1)
            : 0);

        var slot = new SlotMarker();
        slot.item = item;
        slot.inventory = this;
        slot.itemGridShape = item.modifiedShape;

        foreach (var targetItem in items)
        {
            if (item == targetItem ||
                !(targetItem.slotSearchPassthroughForItemFunc?.Invoke(item, this, slot, targetItem) ?? false) &&
                !(this.slotSearchPassthroughForItemFunc?.Invoke(item, this, slot, targetItem) ?? false))
                continue;

            var targetSlot = targetItem.TryFindOneValidInventorySlot(item);
            if (targetSlot != null)
                return targetSlot;
        }

        if (!this.MayHaveValidInventorySlot(item))
            return null;

        // try stacking
        foreach (var targetItem in items)
        {
            if (item != targetItem && item.MayStack(targetItem))
            {
                slot.targetItem = targetItem;

                var numAdd = targetItem.MaxNumAdd();

                slot.numTransfer = Math.Min(numRemove, numAdd);
                // does not allow for partial slot, so if less than one item try the next
                if (slot.numTransfer < 1)
                    continue;

                slot.priority = Math.Max(this.slotPriorityFunc?.Invoke(item, this, slot) ?? 0, item.slotPriorityFunc?.Invoke(item, this, slot) ?? 0);
                return slot;
            }
        }

        var builder = new GridShapeBuilder(item.modifiedShape);
        var maxJ = keepOrientation ? 1 : 4;
        var maxK = keepOrientation ? 1 : 2;
        // maxX and maxY are centred top-left offsets taken from item.shape's size. Example: grid
        // width 9 and item width 3 give maxX 3, so x = 0 tries column 3, x = 1 tries 2 and 4, and
        // so on up to 0 and 6.
        var maxX = (this.inventoryShape.width - item.shape.width) / 2;
        var maxY = (this.inventoryShape.height - item.shape.height) / 2;
        for (int i = 0; i < maxK; i++)
        {
            for (int j = 0; j < maxJ; j++)
            {
                for (int y = 0; y <= maxY; y++)
                {
                    for (int x = 0; x <= maxX; x++)
                    {
                        // x1 and y1 step up-left while x2 and y2 step down-right together. For
                        // offsets (x, y), only (maxX - x, maxY - y) and (maxX + x, maxY + y) are
                        // tried, not the mixed corners.
                        int x1 = maxX - x, x2 = maxX + x, y1 = maxY - y, y2 = maxY + y;

                        if (x1 >= 0 && y1 >= 0)
                        {
                            builder.SetTransform(x1, y1, i != 0, 4 - j);
                            slot = this.TryInventorySlot(item, numRemove, builder);
                            if (slot.numTransfer > 0)
                            {
                                return slot;
                            }
                        }

                        if (x2 < this.inventoryShape.width && y2 < this.inventoryShape.height)
                        {
                            // At x = y = 0 both candidates coincide, so the repeat is skipped.
                            if (x2 != x1 || y2 != y1)
                            {
                                builder.SetTransform(x2, y2, i != 0, 4 - j);
                                slot = this.TryInventorySlot(item, numRemove, builder);

                                if (slot.numTransfer > 0)
                                {
                                    return slot;
                                }
                            }
                        }
                    }
                }
            }
        }

        return null;
    }


    /// <summary>
    /// Folds size and bounds with 17/31 multipliers, and overflow wraps silently under C#'s default
    /// unchecked arithmetic. Cell values do not enter the hash.
    /// </summary>
    private int ComputeShapeHash(GridShape shape)
    {
        int hash = 17;

        hash = ((hash * 31 + shape.width) * 31 + shape.height) * 31 + shape.minX;
        hash = (hash * 31 + shape.minY) * 31 + shape.maxX;
        hash = hash * 31 + shape.maxY;

        return hash;
    }

    /// <summary>
    /// Deactivates the border now and sets the flag so Validate keeps its image off later.
    /// ShowBorder reverses both.
    /// </summary>
    public void HideBorder()
    {
        this.insideBorder.gameObject.SetActive(false);
        this.hideBorder = true;
    }
    public void ShowBorder()
    {
        this.insideBorder.gameObject.SetActive(true);
        this.hideBorder = false;
    }
}
