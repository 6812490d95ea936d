/*
 * Holds the grid's shape, render-node and pixel-size properties and answers per-cell questions:
 * which cells carry backdrop sprites, and whether the grid or its items can still take anything.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class GameGridInventory : GameInventory, PixelElement
{
    /// <summary>
    /// Cells reading 0 are usable. HasFreeCell skips any other value, which the constructors give
    /// to cells outside.
    /// </summary>
    public GridShape inventoryShape { get; private set; }

    public bool canResize => false;

    public RectTransform rectTransform => this.handler.rectTransform;

    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }

    public TreeNodeRender inner { get; private set; }
    public TreeNodeRender handler { get; private set; }

    public GameGridInventory SetCellBackdrop (int x, int y, Sprite sprite)
    {
        // A null sprite clears the cell's backdrop. Either way the pooled nodes are re-laid out
        // afterwards.
        if (sprite == null)
            this.cellBackdropCells.Remove((x, y));
        else
            this.cellBackdropCells[(x, y)] = sprite;

        this.ValidateCellBackdrops();
        return this;
    }

    public bool HasCellBackdrop (int x, int y)
    {
        return this.cellBackdropCells.ContainsKey((x, y));
    }

    public GameGridInventory ClearCellBackdrops ()
    {
        this.cellBackdropCells.Clear();
        this.ValidateCellBackdrops();
        return this;
    }

    /// <summary>
    /// A usable cell counts as free when no item's shape covers it, and a null shape has no cells.
    /// Cost grows with cells times items.
    /// </summary>
    public bool HasFreeCell ()
    {
        if (this.inventoryShape == null)
            return false;

        for (int y = 0; y < this.inventoryShape.height; y++)
        {
            for (int x = 0; x < this.inventoryShape.width; x++)
            {
                if (this.inventoryShape.Get(x, y) != 0)
                    continue;

                bool occupied = false;
                foreach (var item in this.items)
                {
                    if (item.modifiedShape.Intersects(x, y))
                    {
                        occupied = true;
                        break;
                    }
                }

                if (!occupied)
                    return true;
            }
        }
        return false;
    }

    public bool CanTakeAnything ()
    {
        if (this.HasFreeCell())
            return true;

        // Any passthrough function counts as capacity without being invoked, so true is optimistic
        // and the item may still be refused.
        if (this.slotSearchPassthroughForItemFunc != null)
            return true;

        foreach (var item in this.items)
        {
            if (item.MaxNumAdd() > 0)
                return true;
            if (item.slotSearchPassthroughForItemFunc != null)
                return true;
        }
        return false;
    }
}
