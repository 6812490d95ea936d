/*
 * Lays out a fixed gridWidth × gridHeight array of child elements in row-major cells, each hosted
 * under its own inner render node. Attach and Detach place or remove a child, register this grid
 * as the child's single parent or as the owner of a nested container, and then call Validate.
 * Validate measures columns and rows from the visible children, positions every cell node, and
 * then asks the enclosing storage element to lay out again. The children property flattens direct
 * storages and the storages inside containers, and the inventory-slot queries walk that flattened
 * list.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GridPixelElement : PixelElement, MachineryStorageOwner, GraphNodeStorage {
    public readonly int gridWidth;
    public readonly int gridHeight;
    public bool isCentered;
    /// <summary>
    /// Set for the whole of a Validate pass, so any nested call to Validate during the pass returns
    /// at once instead of recursing.
    /// </summary>
    private bool validateLock;

    private readonly TreeNodeRender[] childInners;
    private readonly PixelElement[] childElements;
    /// <summary>
    /// Per-cell minimum (width, height) given at Attach time; a visible cell is measured as the
    /// larger of this and the child's own size.
    /// </summary>
    private readonly (int, int)[] childMinimumSize;
    /// <summary>
    /// Storages found inside container children at the last RelinkStorage call, kept so the next
    /// call can tell which links to drop and which to add.
    /// </summary>
    private List<GraphNodeStorage> linkedContainerStorage = new List<GraphNodeStorage>();

    /// <summary>
    /// Holds at most one entry, because AddParent refuses a second parent.
    /// </summary>
    public List<GraphNodeStorage> parents {
        get {
            var result = new List<GraphNodeStorage>();
            if(parent != null) {
                result.Add(parent);
            }
            return result;
        }
    }
    /// <summary>
    /// Rebuilt on every read: a child that is itself a storage is added directly, and a container
    /// child contributes the storages it collects.
    /// </summary>
    public List<GraphNodeStorage> children {
        get {
            List<GraphNodeStorage> nodes = new List<GraphNodeStorage>();
            Array.ForEach(childElements, c => {
                if(c is GraphNodeStorage c1)
                    nodes.Add(c1);
                else if(c is MachineryContainer container)
                    container.CollectStorage(nodes);
            });
            return nodes;
        }
    }

    /// <summary>
    /// Only container children are gathered here; direct storage children are linked through
    /// AddParent in Attach instead. Relink removes this grid from storages that left and adds it to
    /// new ones, then the new list becomes the baseline.
    /// </summary>
    public void RelinkStorage() {
        List<GraphNodeStorage> current = new List<GraphNodeStorage>();
        Array.ForEach(childElements, c => {
            if(c is MachineryContainer container)
                container.CollectStorage(current);
        });
        MachineryContainerUtils.Relink(this, linkedContainerStorage, current);
        linkedContainerStorage = current;
    }

    /// <summary>
    /// The grid's size always comes from its content, so outside resize requests are ignored.
    /// </summary>
    public bool canResize => false;
    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }

    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;

    public TreeNodeRender inner { get; private set; }

    public GraphNodeStorage parent { get; set; }

    /// <summary>
    /// the x padding between columns.
    /// INTEGER VALUE ONLY
    /// </summary>
    private int _xSpacing = -1;
    /// <summary>
    /// the y padding between rows.
    /// INTEGER VALUE ONLY
    /// </summary>
    private int _ySpacing = -1;
    
    /// <summary>
    /// Negative values make Validate use the enclosing window's padding, or 0 when there is no
    /// window.
    /// </summary>
    public GridPixelElement SetSpacing(int x, int y) {
        _xSpacing = x;
        _ySpacing = y;
        Validate();
        return this;
    }

    /// <summary>
    /// Whether or not to search slots using their priority.
    /// If true, then the search will use the slot with the highest priority.
    /// If false, it just searches for the first valid one.
    /// </summary>
    public bool searchUsingPriority = true;
    /// <summary>
    /// If true, automatically adjusts the widths of the columns so that they
    /// are all the same width (minimum size). Good for inventory slots and what not.
    /// </summary>
    public bool justifyWidth = true;

    /// <summary>
    /// Builds the root handler and one inner node, then one empty cell node per slot under that
    /// inner node, so cell positions are relative to the inner node.
    /// </summary>
    public GridPixelElement(int sizeX, int sizeY, bool isHorCentered = false) {
        // create the root
        handler = TreeNodeRender.Instantiate(this, "Element");
        inner = TreeNodeRender.Instantiate().SetParent(handler);
        this.gridWidth = sizeX;
        this.gridHeight = sizeY;
        this.isCentered = isHorCentered;
        // All three arrays share the row-major index y * gridWidth + x.
        childInners = new TreeNodeRender[gridWidth * gridHeight];
        childElements = new PixelElement[gridWidth * gridHeight];
        childMinimumSize = new (int, int)[gridWidth * gridHeight];

        // create children inner nodes
        for(int i = 0; i < childInners.Length; i++) {
            childInners[i] = TreeNodeRender.Instantiate().SetParent(inner);
        }

        Validate();
    }

    /// <summary>
    /// Order matters: children are refreshed first so their sizes are current, then column widths,
    /// row heights and padding flags are computed, and only then are the cells placed.
    /// </summary>
    public void Validate() {
        if(validateLock) {
            return;
        }
        validateLock = true;
        int dp = UISettings.current.gridSize;

        foreach(PixelElement element in childElements) {
            MachineryContainerUtils.Refresh(element);
        }

        int[] columWidths = new int[gridWidth];
        int[] rowHeights = new int[gridHeight];
        {
            // calculate columns
            for(int i = 0; i < gridWidth; i++) {
                columWidths[i] = GetColumWidth(i);
            }
            // calculate rows
            for(int i = 0; i < gridHeight; i++) {
                rowHeights[i] = GetRowHeight(i);
            }
        }
        // calculate pads
        bool[] columnPads = new bool[gridWidth];
        // A column or row gets trailing spacing only if it is not the last one and holds at least
        // one visible child, so empty columns and rows add no gap.
        bool[] rowPads = new bool[gridHeight];
        {
            // calculate columns
            for(int i = 0; i < gridWidth; i++) {
                columnPads[i] = GetColumPad(i);
            }
            // calculate rows
            for(int i = 0; i < gridHeight; i++) {
                rowPads[i] = GetRowPad(i);
            }
        }

        // optionally, attempt to get the spacing from the parent if it has one
        int xSpacing = _xSpacing < 0 ?
            handler.FindParentWindow()?.xPadding ?? 0
            : _xSpacing;
        // As with the x spacing, a negative stored value falls back to the parent window's
        // padding.
        int ySpacing = _ySpacing < 0 ?
            handler.FindParentWindow()?.yPadding ?? 0 
            : _ySpacing;

        int y = 0;
        int cx = 0;
        for(int i = 0; i < gridHeight; i++) {
            int x = 0;
            for(int j = 0; j < gridWidth; j++) {
                // Row-major index; in a 3-wide grid, row 1, column 2 is cell 5.
                int c = i * gridWidth + j;
                // get sizes either from columWidths or directly from the column itself
                bool childHidden = IsChildHidden(c);
                // With justifyWidth every cell in a column uses the widest width in that column;
                // otherwise each cell uses its own width, so rows can end at different x
                // positions.
                int iWidth = justifyWidth ? columWidths[j]
                    : childHidden ? 0 : Math.Max(childElements[c]?.widthPixels ?? 0, childMinimumSize[c].Item1);

                // offset children by their width/height diff if the grid is centered.
                if(isCentered) {
                    int width = childElements[c]?.widthPixels ?? 0;
                    int height = childElements[c]?.heightPixels ?? 0;
                    // The child is centered in its slot by half the slack; a 20-pixel column
                    // holding a 14-pixel child gives wOff = 3.
                    int wOff = (iWidth - width) / 2;
                    int hOff = (rowHeights[i] - height) / 2;

                    childInners[c].rectTransform.anchoredPosition =
                        new Vector2(x + wOff, -(y + hOff));

                    childInners[c].rectTransform.sizeDelta =
                        new Vector2(width, height);
                } else {
                    childInners[c].rectTransform.anchoredPosition =
                        new Vector2(x, -y);

                    childInners[c].rectTransform.sizeDelta =
                        new Vector2(iWidth, rowHeights[i]);
                }

                // The x and y advances add the cell size plus spacing only when that column's or
                // row's pad flag is set.
                x += iWidth + (columnPads[j] ? xSpacing : 0);
            }
            y += rowHeights[i] + (rowPads[i] ? ySpacing : 0);
            // The grid width is the widest row, and the height is the sum of all rows and their
            // pads.
            cx = Math.Max(x, cx);
        }
        widthPixels = cx;
        heightPixels = y;
        // Passes the size change on to the nearest enclosing storage element so that container can
        // lay out again.
        handler.parent?.FindParentElement<GraphNodeStorage>()?.Validate();
        validateLock = false;
    }

    /// <summary>
    /// A cell counts as hidden when it is empty, holds a hidden ButtonElement, or its game object
    /// is inactive; hidden cells add no size and no padding.
    /// </summary>
    private bool IsChildHidden(int i) {
        if(childElements[i] == null) {
            return true;
        }
        if(childElements[i] is ButtonElement b && b.isHidden) {
            return true;
        }
        if(childElements[i].handler != null && !childElements[i].handler.gameObject.activeSelf) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The result is the widest visible cell in the column, with each cell raised to its minimum
    /// width; an out-of-range column or an all-hidden column gives 0.
    /// </summary>
    private int GetColumWidth(int x) {
        if(x >= gridWidth || x < 0) {
            return 0;
        }
        int width = 0;
        for(int i = 0; i < gridHeight; i++) {
            int c = i * gridWidth + x;
            if(!IsChildHidden(c)) {
                int childWidth = Math.Max(childMinimumSize[c].Item1, childElements[c].widthPixels);
                width = Math.Max(width, childWidth);
            }
        }
        return width;
    }

    /// <summary>
    /// The result is the tallest visible cell in the row, using the same rule as the column width.
    /// </summary>
    private int GetRowHeight(int y) {
        if(y >= gridHeight || y < 0) {
            return 0;
        }
        int height = 0;
        for(int i = 0; i < gridWidth; i++) {
            int c = y * gridWidth + i;
            if(!IsChildHidden(c)) {
                int childHeight = Math.Max(childMinimumSize[c].Item2, childElements[c].heightPixels);
                height = Math.Max(height, childHeight);
            }
        }
        return height;
    }

    /// <summary>
    /// The last column never pads because nothing follows it.
    /// </summary>
    private bool GetColumPad(int x) {
        if(x >= gridWidth - 1 || x < 0) {
            return false;
        }
        bool pad = false;
        for(int i = 0; i < gridHeight; i++) {
            int c = i * gridWidth + x;
            if(!IsChildHidden(c)) {
                pad = true;
                break;
            }
        }
        return pad;
    }
    private bool GetRowPad(int y) {
        if(y >= gridHeight - 1 || y < 0) {
            return false;
        }
        bool pad = false;
        for(int i = 0; i < gridWidth; i++) {
            int c = y * gridWidth + i;
            if(!IsChildHidden(c)) {
                pad = true;
                break;
            }
        }
        return pad;
    }

    /// <summary>
    /// The grid's size is fixed by its content, so clamping returns the current size and positions
    /// clamp to 0.
    /// </summary>
    public int WidthPixelsClamp(int width) => widthPixels;
    public int HeightPixelsClamp(int height) => heightPixels;
    public void ResizePixels(int width, int height) { }
    public int XClamp(int x) {
        return 0;
    }
    public int YClamp(int y) {
        return 0;
    }
    public bool Attach(PixelElement element) => Attach(element, 0, 0);
    /// <summary>
    /// Scans row by row, left to right, and takes the first empty slot that accepts the element.
    /// </summary>
    public bool Attach(PixelElement element, int minimumWidth = 0, int minimumHeight = 0) {
        // attempt to find any valid slot
        for(int i = 0; i < gridHeight; i++) {
            for(int j = 0; j < gridWidth; j++) {
                if(Attach(element, j, i, minimumWidth, minimumHeight)) {
                    return true;
                }
            }
        }
        return false;
    }

    public bool AttachPos(PixelElement element, int x, int y) => Attach(element, x, y, 0, 0);
    /// <summary>
    /// Fails when the index is outside the array, the slot is already taken, or the element is a
    /// storage that refuses this grid as its parent.
    /// </summary>
    public bool Attach(PixelElement element, int x, int y, int minimumWidth = 0, int minimumHeight = 0) {
        int i = y * gridWidth + x;
        if(i < 0 || i >= childElements.Length) {
            return false;
        }
        if(childElements[i] != null) {
            return false;
        }
        // Parent registration happens before the slot is filled, so a refused element leaves the
        // grid unchanged.
        if(element is GraphNodeStorage element1 && !element1.AddParent(this)) {
            return false;
        }
        childElements[i] = element;
        childMinimumSize[i] = (minimumWidth, minimumHeight);
        // The element is reparented under the cell node and moved to its origin, so Validate only
        // has to move the cell node.
        element?.handler.SetParent(childInners[i]);
        if(element?.handler != null) element.handler.rectTransform.anchoredPosition = Vector2.zero;

        // The owner is set before the relink so the container's storages are gathered with this
        // grid already in place.
        if(element is MachineryContainer container) {
            container.owner = this;
            RelinkStorage();
        }

        Validate();
        return true;
    }

    /// <summary>
    /// Removes the element from the first slot holding it. A storage that refuses to drop this grid
    /// as parent keeps its slot, and the method returns false.
    /// </summary>
    public bool Detach(PixelElement element) {
        int i = Array.FindIndex(childElements, c => c == element);
        if(i < 0 || i >= childElements.Length) {
            return false;
        }
        if(element is GraphNodeStorage element1 && !element1.RemoveParent(this)) {
            return false;
        }
        childElements[i] = null;
        element?.handler.ResetParent();
        // The relink runs after the slot is cleared, so the container's storages are missing from
        // the new list and get unlinked.
        if(element is MachineryContainer container) {
            RelinkStorage();
            container.owner = null;
        }
        Validate();
        return true;
    }

    /// <summary>
    /// Every slot is passed to Detach in turn, including empty ones.
    /// </summary>
    public void DetachAll() {
        foreach(PixelElement element in childElements) {
            Detach(element);
        }
    }

    public PixelElement GetElement(int x, int y) {
        int i = y * gridWidth + x;
        return childElements[i];
    }

    /// <summary>
    /// Accepts only a first parent; RemoveParent clears the parent only for the same node that was
    /// set.
    /// </summary>
    public bool AddParent(GraphNodeStorage node) {
        if(parent != null) {
            return false;
        }
        parent = node;
        return true;
    }
    public bool RemoveParent(GraphNodeStorage node) {
        if(parent != node) {
            return false;
        }
        parent = null;
        return true;
    }
    /// <summary>
    /// True as soon as any flattened child storage reports that it may accept the item.
    /// </summary>
    public bool MayHaveValidInventorySlot(GameItem item) {
        foreach(GraphNodeStorage child in children) {
            if(child?.MayHaveValidInventorySlot(item) ?? false) {
                return true;
            }
        }
        return false;
    }
    public SlotMarker TryFindOneValidInventorySlot(GameItem item) {
        // Without priority, children are tried from last to first, and the first marker with items
        // to transfer is returned.
        if(!searchUsingPriority) {
            for(int i = 0; i < children.Count; i++) {
                int v = (children.Count - 1) - i;
                SlotMarker marker = children[v]?.TryFindOneValidInventorySlot(item);
                if(marker != null && marker.numTransfer > 0) {
                    return marker;
                }
            }
            return null;
        }
        SlotMarker bestSlot = null;
        foreach(GraphNodeStorage child in children) {
            SlotMarker marker = child?.TryFindOneValidInventorySlot(item);
            if(marker != null && marker.numTransfer > 0) {
                // Because the comparison is >=, ties go to the later child; priorities 2, 5, 5
                // select the third child.
                if(marker.priority >= (bestSlot?.priority ?? int.MinValue)) {
                    bestSlot = marker;
                }
            }
        }
        return bestSlot;
    }
}
