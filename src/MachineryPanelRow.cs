/*
 * Arranges MachineryPanels in one row or a fixed-column grid, with a 1px rule between neighbours
 * in a row and a horizontal rule between grid rows. The row also acts as a single storage node
 * over all the panels' storage. Attaching or detaching a panel makes the row its owner, or clears
 * that, then relinks storage by passing the previous and current node lists to
 * MachineryContainerUtils.Relink, and revalidates. Validate measures visible panels at their
 * natural size, derives row heights and column widths, then resizes and positions each cell and
 * pools the separators. Finally it revalidates a GraphNodeStorage found from handler.parent. Item
 * placement searches the children's storage either by priority, preferring the selected tab, or
 * selected tab first and then the rest in reverse.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Lays out machine panels side by side (columns = 0) or in an even grid (columns > 0), with
/// vertical separators between panels and rules between rows.
/// The row itself behaves as one storage node for the inventory.
/// </summary>
public class MachineryPanelRow : PixelElement, MachineryStorageOwner, GraphNodeStorage
{
    private readonly TreeNodeRender separatorHost;
    /// <summary>
    /// separators and separatorBackings are parallel lists: the backing at an index lies under the
    /// rule at the same index.
    /// </summary>
    private readonly List<TreeNodeRender> separators = new List<TreeNodeRender>();
    private readonly List<TreeNodeRender> separatorBackings = new List<TreeNodeRender>();
    private bool validateLock;

    /// <summary>
    /// Zero or less means a single row holding every visible panel.
    /// </summary>
    public int columns;

    /// <summary>
    /// Holds at most one parent, and a new list is built on every access.
    /// </summary>
    public List<GraphNodeStorage> parents => parent != null ? new List<GraphNodeStorage> { parent } : new List<GraphNodeStorage>();
    /// <summary>
    /// Recollected on every access from all panels, hidden ones included, in slot order.
    /// </summary>
    public List<GraphNodeStorage> children => CollectStorage();
    public GraphNodeStorage parent { get; set; }

    public bool canResize => false;

    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }

    public TreeNodeRender handler { get; }
    public UnityEngine.RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner { get; }

    /// <summary>Display order of panels (slot order unchanged).</summary>
    private int[] displayOrder;

    /// <summary>
    /// Read-only view in slot order, which is attachment order, not display order.
    /// </summary>
    public IReadOnlyList<MachineryPanel> Panels => panels;

    /// <summary>Storage nodes linked by the last RelinkStorage.</summary>
    private List<GraphNodeStorage> linked = new List<GraphNodeStorage>();

    /// <summary>False: search the selected tab first, then the other children in reverse order, ignoring priority.</summary>
    public bool searchUsingPriority = true;

    /// <summary>
    /// Slot order: storage collection, GetPanel(int) and GetStorage use this order; only layout
    /// uses displayOrder.
    /// </summary>
    private readonly List<MachineryPanel> panels = new List<MachineryPanel>();

    public MachineryPanelRow() {
        handler = TreeNodeRender.Instantiate(this, "MachineryPanelRow");
        separatorHost = TreeNodeRender.Instantiate().SetParent(handler);
        inner = TreeNodeRender.Instantiate().SetParent(handler);
        separatorHost.image.enabled = false;
        inner.image.enabled = false;
        Validate();
    }

    public MachineryPanelRow(params MachineryPanel[] panels) : this() {
        foreach (MachineryPanel panel in panels) Add(panel);
    }

    /// <summary>Panel indices in display order; panels not listed follow in their own order.</summary>
    public MachineryPanelRow SetDisplayOrder(params int[] order) {
        // Null or empty clears the order, so panels display in slot order again.
        displayOrder = order != null && order.Length > 0 ? order : null;
        Validate();
        return this;
    }

    private List<MachineryPanel> DisplayPanels() {
        // Example: panels A,B,C with order {2,0,7,2} give C, A (7 is out of range and the repeated
        // 2 is skipped), then B.
        if (displayOrder == null) return panels;
        List<MachineryPanel> ordered = new List<MachineryPanel>(panels.Count);
        foreach (int i in displayOrder) if (i >= 0 && i < panels.Count && !ordered.Contains(panels[i])) ordered.Add(panels[i]);
        foreach (MachineryPanel panel in panels) if (!ordered.Contains(panel)) ordered.Add(panel);
        return ordered;
    }

    public MachineryPanelRow SetColumns(int columns) {
        this.columns = columns;
        Validate();
        return this;
    }

    public MachineryPanelRow Add(MachineryPanel panel) {
        // A duplicate panel is silently ignored because Attach's result is discarded.
        Attach(panel);
        return this;
    }

    public bool Attach(PixelElement element) {
        if (element == null) return false;
        // A non-panel element is wrapped in a new unlabeled panel, so the row only ever holds
        // panels.
        MachineryPanel panel = element as MachineryPanel ?? new MachineryPanel((string) null, element);
        if (panels.Contains(panel)) return false;

        panels.Add(panel);
        ((PixelElement)panel).SetRenderingParent(this);
        panel.handler.rectTransform.anchoredPosition = UnityEngine.Vector2.zero;
        // Assigning the owner also passes it to the panel's content before the relink below.
        panel.owner = this;

        RelinkStorage();
        Validate();
        return true;
    }

    public bool Detach(PixelElement element) {
        // Accepts either the panel or its content, which matches the wrapper Attach may have
        // created.
        MachineryPanel panel = element as MachineryPanel ?? panels.Find(p => p.content == element);
        if (panel == null || !panels.Remove(panel)) return false;

        ((PixelElement)panel).RemoveRenderingParent(this);
        panel.owner = null;

        RelinkStorage();
        Validate();
        return true;
    }

    public MachineryPanel GetPanel(int index) => index >= 0 && index < panels.Count ? panels[index] : null;
    public MachineryPanel GetPanel(string role) => panels.Find(p => p.role == role);

    public GraphNodeStorage GetStorage(int index) {
        // The index counts storage nodes across all panels in slot order, not panels.
        List<GraphNodeStorage> nodes = CollectStorage();
        return index >= 0 && index < nodes.Count ? nodes[index] : null;
    }

    // -- Storage --------------------------------------------------------------

    private List<GraphNodeStorage> CollectStorage() {
        List<GraphNodeStorage> list = new List<GraphNodeStorage>();
        foreach (MachineryPanel panel in panels) panel.CollectStorage(list);
        return list;
    }

    public void RelinkStorage() {
        // linked is replaced only after Relink, which is given the previous list and the current
        // one.
        List<GraphNodeStorage> current = CollectStorage();
        MachineryContainerUtils.Relink(this, linked, current);
        linked = current;
    }

    // -- Layout ---------------------------------------------------------------

    public void Validate() {
        // Set while Validate runs so that calls back from panels or the parent storage return
        // immediately.
        if (validateLock) return;
        validateLock = true;

        int pad = 4;
        // Hidden panels get no cell and no separator; display order decides where each visible one
        // goes.
        List<MachineryPanel> visible = DisplayPanels().FindAll(p => !p.isHidden);
        // Each panel is measured without the cell size it was given in the last pass, so it can
        // shrink.
        foreach (MachineryPanel panel in visible) panel.ResizePixels(0, 0);

        // Example: 5 visible panels with columns = 2 give 3 rows; columns = 0 gives 5 columns in 1
        // row; no visible panels give 0 rows and a 0x0 size.
        int columns = this.columns > 0 ? this.columns : Math.Max(1, visible.Count);
        int rows = visible.Count == 0 ? 0 : (visible.Count + columns - 1) / columns;

        int[] rowHeights = new int[rows];
        int[] columnWidths = new int[columns];
        for (int i = 0; i < visible.Count; i++) {
            int row = i / columns, column = i % columns;
            rowHeights[row] = Math.Max(rowHeights[row], visible[i].heightPixels);
            columnWidths[column] = Math.Max(columnWidths[column], visible[i].widthPixels);
        }

        int separator = 0, totalWidth = 0, totalHeight = 0;

        for (int row = 0; row < rows; row++) {
            int x = 0;
            // The last row may be partial: in the 5-panel example it holds 5 - 2*2 = 1 panel.
            int itemsInRow = Math.Min(columns, visible.Count - row * columns);
            for (int column = 0; column < itemsInRow; column++) {
                MachineryPanel panel = visible[row * columns + column];
                // A single row keeps natural widths even when columns is set, so columns = 3 with
                // 2 panels does not equalise them.
                int cellWidth = rows > 1 ? columnWidths[column] : panel.widthPixels; // equal widths only for grids

                // The panel grows to at least the cell size here, so every panel in a row ends up
                // as tall as the tallest.
                panel.ResizePixels(cellWidth, rowHeights[row]);
                panel.handler.rectTransform.anchoredPosition = new UnityEngine.Vector2(x, -totalHeight);

                x += cellWidth;
                if (column < itemsInRow - 1) {
                    // A vertical rule 1px wide and 4px shorter than the row; its backing is also
                    // 1px wide at the same x but spans the full row height.
                    PlaceSeparator(separator++, x, totalHeight, 1, rowHeights[row] - 4,
                        backingX: -1, backingWidth: -1, backingHeight: rowHeights[row]);
                    // The separator takes one pixel of width before the next cell.
                    x++;
                }
            }
            totalWidth = Math.Max(totalWidth, x);
            totalHeight += rowHeights[row];

            if (row < rows - 1) {
                // A horizontal rule inset by the pad on both ends, over a 1px backing that spans
                // the width reached so far from x = 0.
                PlaceSeparator(separator++, pad, totalHeight, Math.Max(0, totalWidth - 2 * pad), 1, 0, totalWidth);
                totalHeight += 1;
            }
        }

        // Hides rules and backings pooled by an earlier pass that needed more.
        for (int i = separator; i < separators.Count; i++) {
            separators[i].image.enabled = false;
            separatorBackings[i].image.enabled = false;
        }

        widthPixels = totalWidth;
        heightPixels = totalHeight;
        MachineryStyle.Place(inner, 0, 0, widthPixels, heightPixels);
        // Lets the enclosing storage element re-layout around this row's new size.
        handler.parent?.FindParentElement<GraphNodeStorage>()?.Validate();
        validateLock = false;
    }

    private void PlaceSeparator(int index, int x, int y, int width, int height,
        int backingX = -1, int backingWidth = -1, int backingHeight = -1) {
        while (index >= separators.Count) {
            TreeNodeRender backing = TreeNodeRender.Instantiate().SetParent(separatorHost);
            MachineryStyle.SetFlat(backing, MachineryStyle.PANEL);
            backing.image.raycastTarget = false;
            separatorBackings.Add(backing);

            TreeNodeRender node = TreeNodeRender.Instantiate().SetParent(separatorHost);
            MachineryStyle.SetFlat(node, MachineryStyle.RULE);
            node.image.raycastTarget = false;
            separators.Add(node);
        }
        separatorBackings[index].image.enabled = true;
        MachineryStyle.Place(separatorBackings[index], backingX >= 0 ? backingX : x, y, backingWidth >= 0 ? backingWidth : width, backingHeight >= 0 ? backingHeight : height);
        separators[index].image.enabled = true;
        MachineryStyle.Place(separators[index], x, y, width, height);
    }

    /// <summary>
    /// The row's size comes only from its panels, so outside resize requests are ignored.
    /// </summary>
    public void ResizePixels(int width, int height) { }

    public int WidthPixelsClamp(int width) => widthPixels;
    public int HeightPixelsClamp(int height) => heightPixels;
    public int XClamp(int x) => 0;
    public int YClamp(int y) => 0;

    // -- MachineryStorageOwner: storage seam ----------------------------------

    public bool AddParent(GraphNodeStorage node) {
        // Holds a single parent: a second AddParent fails until RemoveParent clears the first.
        if (parent != null) return false;
        parent = node;
        return true;
    }

    public bool RemoveParent(GraphNodeStorage node) {
        // Only the current parent can be removed.
        if (parent != node) return false;
        parent = null;
        return true;
    }

    public bool MayHaveValidInventorySlot(GameItem item) {
        foreach (GraphNodeStorage child in children)
            if (child?.MayHaveValidInventorySlot(item) == true) return true;
        return false;
    }

    public SlotMarker TryFindOneValidInventorySlot(GameItem item) {
        List<GraphNodeStorage> list = children;
        List<GraphNodeStorage> inSelectedTab = new List<GraphNodeStorage>();
        // Each panel adds whatever storage of its selected tab it has, so this list is a subset of
        // the children.
        foreach (MachineryPanel panel in panels) MachineryContainerUtils.CollectSelectedTabStorage(panel, inSelectedTab);

        // Priority is ignored here: the first usable slot wins, where a slot counts only if it can
        // move at least one item.
        if (!searchUsingPriority) {
            foreach (GraphNodeStorage node in inSelectedTab) {
                SlotMarker found = node?.TryFindOneValidInventorySlot(item);
                if (found != null && found.numTransfer > 0) return found;
            }
            for (int i = list.Count - 1; i >= 0; i--) {
                // Walks the remaining children from last to first, skipping those already tried in
                // the selected tab.
                if (inSelectedTab.Contains(list[i])) continue;
                SlotMarker found = list[i]?.TryFindOneValidInventorySlot(item);
                if (found != null && found.numTransfer > 0) return found;
            }
            return null;
        }

        // Highest priority wins; on a tie, a selected-tab candidate beats one outside, and
        // otherwise the later one wins. Example: A(1), B(1, tab), C(1) gives A, then B, and C does
        // not replace B.
        SlotMarker best = null;
        bool bestInSelectedTab = false;
        foreach (GraphNodeStorage node in list) {
            SlotMarker found = node != null ? node.TryFindOneValidInventorySlot(item) : null;
            if (found == null || found.numTransfer <= 0) continue;
            bool candidateInSelectedTab = inSelectedTab.Contains(node);
            int bestPriority = best != null ? best.priority : int.MinValue;
            if (found.priority > bestPriority || (found.priority == bestPriority && (candidateInSelectedTab || !bestInSelectedTab))) {
                best = found;
                bestInSelectedTab = candidateInSelectedTab;
            }
        }
        return best;
    }
}
