using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A "tidy the shelves" packer for grid inventories.
/// Movable items are packed around the anchored ones; every candidate position is checked
/// against occupancy layers and against GameGridInventory.CheckShapePlacement().
/// Only items directly held by the inventory are packed; anything pinned by the player stays
/// at its place even when that leaves a gap in the arrangement.
/// </summary>
public static class InventorySortHelper
{
    /// <summary>The snapshot taken before the last sort, one per inventory.</summary>
    static readonly Dictionary<GameGridInventory, List<(GameItem item, GridShape shape)>> undoSnapshots =
        new Dictionary<GameGridInventory, List<(GameItem item, GridShape shape)>>();

    /// <summary>
    /// An item is anchored when the player has pinned it or when it is a piece of debris.
    /// Anchors keep their exact place and orientation and only seed the occupancy layers -
    /// every mover is packed into what remains.
    /// </summary>
    static bool IsAnchored(GameItem item)
    {
        return ItemPinHelper.IsPinned(item) || DebrisHelper.IsDebris(item);
    }

    /// <summary>
    /// Whether a sort could even be attempted on this inventory: reorderable in principle,
    /// open to the player, and with anything packable to begin with.
    /// </summary>
    public static bool MaySort(GameGridInventory inventory)
    {
        if (inventory == null) return false;
        if (inventory.IsInsertLocked()) return false;
        if (!GeneralHelper.MayPlayerInsertInto(inventory)) return false;
        // Any is false on an empty inventory, so an empty or fully anchored inventory is never
        // sortable.
        return inventory.childItems.Any(item => !IsAnchored(item));
    }

    /// <summary>
    /// Whether this inventory is currently sortable: on top of MaySort, every item that would
    /// move must not be destroyed and must be fully removable.
    /// </summary>
    public static bool CanSort(GameGridInventory inventory)
    {
        if (!MaySort(inventory)) return false;
        foreach (GameItem item in inventory.childItems)
        {
            if (IsAnchored(item)) continue;
            // A single destroyed mover blocks the whole sort.
            if ((item as GameItemElement)?.IsDestroyed() == true) return false;
            // Commit expels and re-accepts whole items, so every unit of a stack must be
            // removable. Otherwise the whole sort is refused.
            if (!item.MayRemove() || item.MaxNumRemove() < item.unitCount) return false;
        }
        return true;
    }


    /// <summary>
    /// Rebuilds the inventory's shelves around the anchors, with the moving items sorted by
    /// height. bigFirst puts the tall items first, fromEnd packs from the far edge.
    /// Returns false when there is nothing sortable or the items cannot all be placed - the
    /// latter leaves the inventory completely untouched.
    /// </summary>
    public static bool Sort(GameGridInventory inventory, bool bigFirst, bool fromEnd)
    {
        if (!CanSort(inventory)) return false;

        // Read once, so every orientation decision in this sort agrees.
        bool autoRotate = EmporiumOption.SortAutoRotate;
        GridShape inventoryShape = inventory.inventoryShape;

        List<GameItem> movingItems = inventory.childItems.Where(item => !IsAnchored(item)).ToList();
        List<GameItem> pinnedItems = inventory.childItems.Where(item => IsAnchored(item)).ToList();

        //With auto-rotation on, each item prefers its wide orientation; with it off, every
        //item keeps its own orientation.
        var preferred = new Dictionary<GameItem, int>();
        // Computed before the sort because the comparer reads it for every comparison.
        foreach (GameItem item in movingItems)
            preferred[item] = autoRotate ? WideOrientation(item.modifiedShape) : item.modifiedShape.orientation;

        //Same input, same output: height first, then cell count, then the identifier, and
        //finally the current position.
        movingItems.Sort((a, b) =>
        {
            int heightA = OrientedHeight(a.modifiedShape, preferred[a]);
            int heightB = OrientedHeight(b.modifiedShape, preferred[b]);
            // bigFirst reverses only height and cell count. The identifier and position tie-breaks
            // stay ascending either way.
            if (heightA != heightB) return bigFirst ? heightB.CompareTo(heightA) : heightA.CompareTo(heightB);
            int cellsA = CellCount(a.modifiedShape);
            int cellsB = CellCount(b.modifiedShape);
            if (cellsA != cellsB) return bigFirst ? cellsB.CompareTo(cellsA) : cellsA.CompareTo(cellsB);
            int nameOrder = string.Compare(a.identifier, b.identifier, StringComparison.Ordinal);
            if (nameOrder != 0) return nameOrder;
            // Row-major cell index. For a width of 10, minX 3 and minY 2 give 23.
            int posA = a.modifiedShape.minY * inventoryShape.width + a.modifiedShape.minX;
            int posB = b.modifiedShape.minY * inventoryShape.width + b.modifiedShape.minX;
            return posA.CompareTo(posB);
        });

        var context = new Context
        {
            inventory = inventory,
            inventoryShape = inventoryShape,
            movingItems = movingItems,
            preferredOrientation = preferred,
            autoRotate = autoRotate,
            fromEnd = fromEnd,
        };

        //Two packers, in strict order. Shelf packing runs first because it produces tidy rows;
        //when it cannot place everything, a strict first fit search over the fresh occupancy
        //is tried instead.
        List<(GameItem item, GridShape shape)> placements =
            PackShelves(NewOccupancy(context, pinnedItems))
            ?? PackFirstFit(NewOccupancy(context, pinnedItems));
        // Both packers failed, so no snapshot is taken and nothing is moved.
        if (placements == null) return false;

        //Snapshot before committing, in the current rotation, so the undo can put things back
        //exactly as they were.
        undoSnapshots[inventory] = movingItems.Select(item => (item, item.modifiedShape.Clone())).ToList();
        Commit(inventory, placements);
        return true;
    }

    /// <summary>
    /// The last sort's snapshot still exists.
    /// </summary>
    public static bool MayUndo(GameGridInventory inventory)
    {
        return inventory != null && undoSnapshots.ContainsKey(inventory);
    }

    /// <summary>
    /// Whether an undo would do anything right now: full validation, with no side effects -
    /// the snapshot is only dropped by a successful Undo, not when this returns false.
    /// </summary>
    public static bool CanUndo(GameGridInventory inventory)
    {
        return ComputeUndo(inventory) != null;
    }

    /// <summary>
    /// Puts the last sort back - the same items, the same shapes, rotation included. Items
    /// taken out or pinned since the sort are left alone. Refuses - without consuming the
    /// snapshot - when the inventory is locked or closed to the player, nothing from the sort
    /// is left, an item can no longer be removed, or an old place is no longer valid.
    /// Everything is validated before anything is expelled.
    /// </summary>
    public static bool Undo(GameGridInventory inventory)
    {
        List<(GameItem item, GridShape shape)> placements = ComputeUndo(inventory);
        if (placements == null) return false;

        // Dropped before committing, so a successful undo cannot be repeated.
        undoSnapshots.Remove(inventory);
        Commit(inventory, placements);
        return true;
    }

    /// <summary>
    /// Everything Undo checks, computed without committing anything: the snapshot's placements
    /// back, or null when the undo is refused for any reason at all.
    /// </summary>
    static List<(GameItem item, GridShape shape)> ComputeUndo(GameGridInventory inventory)
    {
        if (inventory == null) return null;
        if (!undoSnapshots.TryGetValue(inventory, out List<(GameItem item, GridShape shape)> snapshot)) return null;
        if (inventory.IsInsertLocked()) return null;
        if (!GeneralHelper.MayPlayerInsertInto(inventory)) return null;

        //Keep only what came from this sort and is still there and not destroyed since.
        var kept = new List<(GameItem item, GridShape shape)>();
        foreach (var (item, shape) in snapshot)
        {
            // Items that were destroyed, taken out or pinned since the sort are dropped silently.
            // The rest are still restored.
            if ((item as GameItemElement)?.IsDestroyed() == true) continue;
            if (item.parentInventory != inventory) continue;
            if (IsAnchored(item)) continue;

            // One remaining item that can no longer be fully removed refuses the whole undo
            // instead of being skipped.
            if (!item.MayRemove() || item.MaxNumRemove() < item.unitCount) return null;
            kept.Add((item, shape));
        }
        // Refusing here leaves the snapshot in place.
        if (kept.Count == 0) return null;

        List<GameItem> movingItems = kept.Select(entry => entry.item).ToList();
        GridShape inventoryShape = inventory.inventoryShape;
        // Everything that is not being restored blocks cells, including anchors and items added
        // after the sort.
        byte[,] itemLayers = new byte[inventoryShape.width, inventoryShape.height];
        foreach (GameItem item in inventory.childItems)
        {
            if (!movingItems.Contains(item)) MarkOccupied(itemLayers, item.modifiedShape);
        }

        foreach (var (item, shape) in kept)
        {
            // Applies the snapshot's position and rotation to the item's current shape.
            GridShapeBuilder candidate = new GridShapeBuilder(item.modifiedShape).SetTransform(shape);
            // The old place must still lie inside the grid.
            if (candidate.minX < 0 || candidate.minY < 0) return null;
            if (candidate.maxX >= inventoryShape.width || candidate.maxY >= inventoryShape.height) return null;
            if (!FitsOccupancy(candidate, itemLayers)) return null;
            if (!inventory.CheckShapePlacement(item, candidate, movingItems)) return null;
            // Marked only after passing, so later restored items cannot overlap the ones checked
            // before them.
            MarkOccupied(itemLayers, candidate);
        }

        return kept;
    }

    static Context NewOccupancy(Context context, List<GameItem> pinnedItems)
    {
        // A fresh array on every call. The shelf pass fills this grid as it places items. The ??
        // in Sort only evaluates the second NewOccupancy when the shelf pass returns null, so
        // PackFirstFit starts from the anchors alone and not from a half-finished shelf layout.
        context.itemLayers = new byte[context.inventoryShape.width, context.inventoryShape.height];
        foreach (GameItem item in pinnedItems) MarkOccupied(context.itemLayers, item.modifiedShape);
        return context;
    }

    /// <summary>
    /// Expels every item first and only then re-accepts them in their new shapes, so that
    /// old and new places never overlap in between.
    /// </summary>
    static void Commit(GameGridInventory inventory, List<(GameItem item, GridShape shape)> placements)
    {
        foreach (var (item, _) in placements)
        {
            // Items without a parent inventory are not expelled but are still accepted below.
            if ((item as GameItemElement)?.IsDestroyed() != true) item.parentInventory?.Expel(item);
        }
        foreach (var (item, shape) in placements)
        {
            if ((item as GameItemElement)?.IsDestroyed() == true) continue;
            item.modifiedShape = new GridShapeBuilder(item.modifiedShape).SetTransform(shape);
            // Unchecked because every placement already passed the occupancy layers and
            // CheckShapePlacement, either in a packer or in ComputeUndo.
            inventory.UncheckedAccept(item);
        }
        // Runs once, after all items are back, instead of after each accept.
        inventory.Validate();
    }

    /// <summary>
    /// Shelf packing: an item is first offered every existing shelf it is not taller than,
    /// and only then given a fresh shelf at the current edge row.
    /// </summary>
    static List<(GameItem item, GridShape shape)> PackShelves(Context context)
    {
        var result = new List<(GameItem item, GridShape shape)>();
        var shelves = new List<Shelf>();
        int inventoryHeight = context.inventoryShape.height;
        // The first shelf starts at the top row, or at the bottom row when packing from the end.
        int edgeRow = context.fromEnd ? inventoryHeight - 1 : 0;

        foreach (GameItem item in context.movingItems)
        {
            GridShape best = null;

            foreach (Shelf shelf in shelves)
            {
                foreach (int orientation in Orientations(context, item))
                {
                    int height = OrientedHeight(item.modifiedShape, orientation);
                    if (height > shelf.height) continue;

                    // When packing from the end, a shelf grows upward from its bottom row. With
                    // edgeRow 9 and height 3, the item's top row is 7, so it covers rows 7 to 9.
                    int row = context.fromEnd ? shelf.edgeRow - height + 1 : shelf.edgeRow;
                    best = ScanRow(context, item, orientation, row);
                    if (best != null) break;
                }
                if (best != null) break;
            }

            if (best == null)
            {
                foreach (int orientation in Orientations(context, item))
                {
                    int height = OrientedHeight(item.modifiedShape, orientation);
                    int row = context.fromEnd ? edgeRow - height + 1 : edgeRow;
                    // Skips orientations whose new shelf would reach past the top or bottom of the
                    // grid.
                    if (row < 0 || row + height > inventoryHeight) continue;

                    best = ScanRow(context, item, orientation, row);
                    if (best != null)
                    {
                        // A shelf's height is the height of the first item that opened it. Later
                        // items join it only if they are no taller.
                        shelves.Add(new Shelf { edgeRow = edgeRow, height = height });
                        // The next shelf starts just past this one. From the top, edgeRow 0 with
                        // height 2 gives 2. From the end, edgeRow 9 with height 3 gives 6.
                        edgeRow = context.fromEnd ? edgeRow - height : edgeRow + height;
                        break;
                    }
                }
            }

            // A single unplaceable item abandons the whole shelf pass.
            if (best == null) return null;
            // Later items must see this one as occupied.
            MarkOccupied(context.itemLayers, best);
            result.Add((item, best));
        }
        return result;
    }

    /// <summary>
    /// Exhaustive first fit in strict raster order. Every orientation, every cell, and the
    /// first position that both fits the occupancy and passes the placement check wins.
    /// </summary>
    static List<(GameItem item, GridShape shape)> PackFirstFit(Context context)
    {
        var result = new List<(GameItem item, GridShape shape)>();
        foreach (GameItem item in context.movingItems)
        {
            GridShape best = null;
            foreach (int orientation in Orientations(context, item))
            {
                best = ScanAll(context, item, orientation);
                if (best != null) break;
            }
            if (best == null) return null;
            MarkOccupied(context.itemLayers, best);
            result.Add((item, best));
        }
        return result;
    }

    /// <summary>
    /// Exhaustive raster: every row, then every column, from the chosen edge, first hit wins.
    /// </summary>
    static GridShape ScanAll(Context context, GameItem item, int orientation)
    {
        GridShapeBuilder builder = new GridShapeBuilder(item.modifiedShape).SetOrientation(orientation);
        // Spare room is the range of valid left or top positions. For example, a width of 8 and an
        // item width of 3 give x from 0 to 5. A negative value means the item cannot fit in this
        // orientation at all.
        int spareWidth = context.inventoryShape.width - builder.globalWidth;
        int spareHeight = context.inventoryShape.height - builder.globalHeight;
        if (spareWidth < 0 || spareHeight < 0) return null;

        for (int rowIndex = 0; rowIndex <= spareHeight; rowIndex++)
        {
            // From the end, rows run bottom to top and columns right to left.
            int y = context.fromEnd ? spareHeight - rowIndex : rowIndex;
            for (int colIndex = 0; colIndex <= spareWidth; colIndex++)
            {
                int x = context.fromEnd ? spareWidth - colIndex : colIndex;
                builder.SetPosition(x, y);
                if (Fits(context, item, builder)) return builder.Build();
            }
        }
        return null;
    }

    /// <summary>
    /// Scan of a fixed row, traversed from the chosen edge; the first fit wins.
    /// </summary>
    static GridShape ScanRow(Context context, GameItem item, int orientation, int row)
    {
        GridShapeBuilder builder = new GridShapeBuilder(item.modifiedShape).SetOrientation(orientation);
        int spare = context.inventoryShape.width - builder.globalWidth;
        if (spare < 0) return null;

        for (int offset = 0; offset <= spare; offset++)
        {
            int x = context.fromEnd ? spare - offset : offset;
            builder.SetPosition(x, row);
            if (Fits(context, item, builder)) return builder.Build();
        }
        return null;
    }

    static bool Fits(Context context, GameItem item, GridShapeBuilder candidate)
    {
        if (!FitsOccupancy(candidate, context.itemLayers)) return false;
        //The occupancy layers decide overlaps; the game's own placement rules are checked on
        //top, with the moving items passed along since they are still in place until commit.
        return context.inventory.CheckShapePlacement(item, candidate, context.movingItems);
    }

    /// <summary>
    /// The orientation an item prefers, followed by its quarter turn when auto-rotation is on.
    /// </summary>
    static IEnumerable<int> Orientations(Context context, GameItem item)
    {
        int preferred = context.preferredOrientation[item];
        yield return preferred;
        // Only one quarter turn is ever tried, and only with auto-rotation on. The other two
        // orientations are never attempted.
        if (context.autoRotate) yield return (preferred + 1) % 4;
    }

    static int WideOrientation(GridShape shape)
    {
        // A shape that is currently taller than wide gets a quarter turn. Square shapes keep their
        // orientation.
        return shape.globalWidth >= shape.globalHeight ? shape.orientation : (shape.orientation + 1) % 4;
    }

    static int OrientedHeight(GridShape shape, int orientation)
    {
        // Even orientations keep the shape's own height and odd ones swap in its width. For
        // example, a shape 2 wide and 3 tall has height 3 at orientation 0 and height 2 at
        // orientation 1.
        return orientation % 2 == 0 ? shape.height : shape.width;
    }

    static bool FitsOccupancy(GridShape shape, byte[,] itemLayers)
    {
        for (int y = shape.minY; y <= shape.maxY; y++)
        for (int x = shape.minX; x <= shape.maxX; x++)
        {
            byte segment = shape.Get(x, y);
            // Each cell keeps one bit per segment value. Two shapes clash only when they use the
            // same segment value in the same cell, so pieces with different segment values may
            // share a cell. Zero cells of a shape are empty and are ignored.
            if (segment > 0 && (itemLayers[x, y] & (1 << segment)) != 0) return false;
        }
        return true;
    }

    static void MarkOccupied(byte[,] itemLayers, GridShape shape)
    {
        for (int y = shape.minY; y <= shape.maxY; y++)
        for (int x = shape.minX; x <= shape.maxX; x++)
        {
            byte segment = shape.Get(x, y);
            if (segment > 0) itemLayers[x, y] |= (byte)(1 << segment);
        }
    }

    /// <summary>
    /// Counts non-empty local cells, which is the same in every orientation.
    /// </summary>
    static int CellCount(GridShape shape)
    {
        int count = 0;
        for (int y = 0; y < shape.height; y++)
        for (int x = 0; x < shape.width; x++)
            if (shape.GetLocal(x, y) != 0) count++;
        return count;
    }

    sealed class Context
    {
        public GameGridInventory inventory;
        public GridShape inventoryShape;
        public List<GameItem> movingItems;
        public Dictionary<GameItem, int> preferredOrientation;
        public bool autoRotate;
        public bool fromEnd;
        public byte[,] itemLayers;
    }

    /// <summary>
    /// edgeRow is the shelf's top row, or its bottom row when packing from the end.
    /// </summary>
    sealed class Shelf
    {
        public int edgeRow;
        public int height;
    }
}
