using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Static placement and graph-search helpers. Placement calls return the units left over, where 0
/// means everything was seated. The search helpers walk parent or child links breadth-first and
/// never report the start node itself.
/// </summary>
public static class GraphUtils
{
    /// <summary>
    /// Units destroyed since the last flush, summed per (identifier, context) so repeated losses
    /// collapse into one entry.
    /// </summary>
    private static readonly Dictionary<(string identifier, string context), int> unplacedCounts = new();
    /// <summary>
    /// Stays true while a flush is queued, so a burst of reports schedules only one.
    /// </summary>
    private static bool unplacedFlushScheduled;

    /// <summary>
    /// Fallback order is the node itself, then the hopper route when the node is a GameInventory,
    /// then the after-hours window when outside, then the back, main, showcase and front
    /// inventories. Each step runs only if the previous one failed. An item that no step takes is
    /// destroyed and reported.
    /// </summary>
    public static void EmporiumTryAdd(this GraphNodeStorage currentNode, GameItem item)
    {
        if (item == null) return;
        if (TryAddInto(currentNode, item)) return;

        if (currentNode is GameInventory depotInv && HopperHelper.TryRouteOverflow(depotInv, item)) return;  // field hopper (Load Bay)
        bool outside = MapUIManager.Instance != null && MapUIManager.Instance.isOutside;
        if (outside && item.parentInventory != EmporiumEntry.Instance.afterhourInventory
                    && TryAddInto(EmporiumEntry.Instance.afterhourWindow, item)) return;     // dropped outside → After Hours

        // Node full: re-home the overflow into the other store inventories,
        // the carriage belt last.

        if (TryAddInto(EmporiumEntry.Instance.backInvinvElement, item)) return;
        if (TryAddInto(EmporiumEntry.Instance.invElement, item)) return;
        if (TryAddInto(EmporiumEntry.Instance.showcaseElement, item)) return;
        if (TryAddInto(EmporiumEntry.Instance.frontInvinvElement, item)) return; // carriage belt — only when genuinely homeless

        // No inventory can take it: destroy and report it.
        DestroyIfUnplaced(item, "EmporiumTryAdd: every store inventory is full");
    }

    /// <summary>Try to seat the whole item in a node. False when the node
    /// can't accept it or part of the stack is left over.</summary>
    private static bool TryAddInto(GraphNodeStorage node, GameItem item)
    {
        if (node == null) return false;
        if (!CanAccept(node, item)) return false;
        // Any remainder counts as a failure, so the caller moves on to its next fallback.
        if (TryAcceptAll(node, item) > 0) return false;
        // The stack was fully accepted but the item object holds no parent, so it is cleaned up
        // here and the call still returns true.
        if (item.parentInventory == null) DestroyIfUnplaced(item);  // accepted-to-nothing remainder
        return true;
    }

    /// <summary>Delete <paramref name="item"/> if nothing ended up holding it.
    /// Call right after any placement attempt so a homeless item is destroyed
    /// immediately rather than orphaned in memory.</summary>
    public static bool DestroyIfUnplaced(GameItem item, string context = null)
    {
        // Returns true only when the item is still held. Returns false for a null item, an
        // already-destroyed item, or one destroyed just now.
        if (item == null) return false;
        if (item.parentInventory != null) return true;   // still properly placed

        // Already destroyed elsewhere; nothing to report.
        if ((item as GameItemElement)?.IsDestroyed() == true) return false;

        // A zero-unit item is destroyed without a report, so the warning counts only real units.
        if (item.unitCount > 0) ReportUnplaced(item.identifier, item.unitCount, context);
        item.Destroy();
        return false;
    }

    // Flushed on the next update so destroys within one frame are
    // aggregated into a single log line.
    public static void ReportUnplaced(string identifier, int count, string context = null)
    {
        // A null identifier becomes "?" and a null context becomes "", so these entries still
        // group and print without null checks.
        var key = (identifier ?? "?", context ?? "");
        unplacedCounts[key] = unplacedCounts.TryGetValue(key, out int prev) ? prev + count : count;
        // Example: 3 units and then 2 units with the same identifier and context in one frame
        // print once, as x5.
        if (unplacedFlushScheduled) return;
        unplacedFlushScheduled = true;
        LetterboxManager.RunNextUpdate(FlushUnplaced);
    }

    private static void FlushUnplaced()
    {
        // Cleared before the message is built, so any report after this flush schedules a new one.
        unplacedFlushScheduled = false;
        if (unplacedCounts.Count == 0) return;
        var sb = new StringBuilder("Destroyed unplaced items:");
        foreach (var kv in unplacedCounts)
        {
            sb.Append(" '").Append(kv.Key.identifier).Append("' x").Append(kv.Value);
            // An empty context prints no parentheses.
            if (kv.Key.context.Length > 0) sb.Append(" (").Append(kv.Key.context).Append(')');
            sb.Append(';');
        }
        unplacedCounts.Clear();
        Debug.LogWarning(sb.ToString());
    }

    /// <summary>
    /// Seats what fits in the node, then destroys the item if it ended up with no parent. Returns
    /// true only if the item still has a parent.
    /// </summary>
    public static bool TryAcceptAllOrDestroy(GraphNodeStorage currentNode, GameItem item, string context = null)
    {
        if (item == null) return false;
        TryAcceptAll(currentNode, item);
        return DestroyIfUnplaced(item, context);
    }
    /// <summary>
    /// Starts the fallback chain at the main inventory.
    /// </summary>
    public static void EmporiumTryAdd(GameItem item)
    {
        EmporiumTryAdd(EmporiumEntry.Instance.invElement, item);
    }

    /// <summary>
    /// currentNode must be non-null. Returns true when any slot in reach fits the item.
    /// </summary>
    public static bool CanAccept(GraphNodeStorage currentNode, GameItem item)
    {
        var slot = currentNode.TryFindOneValidInventorySlot(item);
        return slot != null;
    }

    /// <summary>
    /// try to add a single unit; -1 when no slot fits
    /// </summary>
    public static int TryAccept(GraphNodeStorage currentNode, GameItem item)
    {
        // Returns 0 for a null item and -1 when no slot fits. Otherwise returns the slot's result
        // for a one-unit transfer.
        if (item == null) return 0;
        var slot = currentNode.TryFindOneValidInventorySlot(item);
        return slot != null ? slot.TryAcceptOnce(1) : -1;
    }

    /// <summary>
    /// Makes one slot attempt only and returns the units not placed. The default amount is the
    /// whole stack. Example: with 10 units and a slot that takes 4, this returns 6.
    /// </summary>
    public static int TryAcceptOnce(GraphNodeStorage currentNode, GameItem item, int amount = -1)
    {
        if (item == null) return 0;
        if (amount < 0) amount = item.unitCount;
        if (amount <= 0) return 0;

        int transferred = 0;
        if (transferred >= amount) return amount - transferred;

        SlotMarker slot = currentNode.TryFindOneValidInventorySlot(item);
        if (slot == null) return amount - transferred;

        // Nothing fits in the offered slot; stop instead of requesting a
        // zero-size transfer.
        if (slot.numTransfer <= 0) return amount - transferred;

        // Bounded by this slot's capacity; a single attempt only.
        int res = slot.TryAcceptOnce(amount - transferred);
        if (res == 0) return amount - transferred;

        transferred += res;
        return amount - transferred;
    }

    /// <summary>Upper bound on placement cycles (see TryAcceptAll).</summary>
    private const int MaxAddCycles = 40;

    /// <summary>
    /// Returns the units left over. It also returns 0 for a null item, a null node or a
    /// non-positive amount.
    /// </summary>
    public static int TryAcceptAll(GraphNodeStorage currentNode, GameItem item, int amount = -1)
    {
        if (item == null) return 0;
        if (currentNode == null) return 0;
        if (amount < 0) amount = item.unitCount;
        if (amount <= 0) return 0;

        int transferred = 0;

        // Allows at most 40 slot offers per call. If every slot takes one unit, a 100-unit request
        // returns 60.
        for (int i = 0; i < MaxAddCycles; i++)
        {
            if (transferred >= amount) break;

            // Each cycle asks for a fresh slot, so a remainder that didn't fit
            // is offered to whichever node still has room.
            SlotMarker slot = currentNode.TryFindOneValidInventorySlot(item);
            if (slot == null || slot.numTransfer <= 0) break;

            // Bounded by this slot's capacity; the next cycle re-offers the
            // remainder.
            int res = slot.TryAcceptOnce(amount - transferred);
            if (res == 0) break; // nothing more can be seated in reach

            transferred += res;
        }

        return amount - transferred;
    }

    /// <summary>Same cycle as TryAcceptAll, but only offering slots found by
    /// the grid inventory's top/middle search.</summary>
    public static int TryAcceptAllMid(GameGridInventory currentNode, GameItem item, int amount = -1)
    {
        // Only item is null-checked; currentNode must be non-null.
        if (item == null) return 0;
        if (amount < 0) amount = item.unitCount;
        if (amount <= 0) return 0;
        int transferred = 0;
        for (int i = 0; i < MaxAddCycles; i++)
        {
            if (transferred >= amount) break;
            var slot = currentNode.TryFindOneValidInventorySlot_TopMiddle(item, false);
            if (slot == null || slot.numTransfer <= 0) break;
            int res = slot.TryAcceptOnce(amount - transferred);
            if (res == 0) break;
            transferred += res;
        }
        return amount - transferred;
    }

    /// <summary>
    /// An amount of 0 or less, including the default, destroys every item and returns 0. Otherwise
    /// units are taken in list order: whole items are destroyed and the last one is trimmed.
    /// Returns the units not found. Example: stacks of 3 and 5 with amount 4 destroy the first, set
    /// the second to 4 and return 0. Amount 10 destroys both and returns 2.
    /// </summary>
    public static int TryDestroyAll(List<GameItem> items, int amount = -1)
    {
        if (amount <= 0)
        {
            items.ForEach((item) => item.Destroy());
            return 0;
        }
        int dBlocks = amount;
        foreach (var item in items)
        {
            int count = Math.Min(dBlocks, item.unitCount);
            if (count == item.unitCount) item.Destroy();
            else item.SetAmount(item.unitCount - count);

            dBlocks-= count;
            if (dBlocks <= 0)
            {
                break;
            }
        }

        return dBlocks;
    }

    public static int CountAll(List<GameItem> items)
    {
        int count = 0;
        foreach (var item in items)
        {
            count += item.unitCount;
        }
        return count;
    }

    /// <summary>
    /// Breadth-first walk up parent links; returns true if node is a strict ancestor. No visited
    /// set is kept, so the walk ends only if parent links have no cycle. A node reachable by two
    /// paths is visited twice.
    /// </summary>
    public static bool FindParentEquals(GraphNodeStorage currentNode, GraphNodeStorage node)
    {
        if (currentNode == null || node == null) return false;
        Queue<GraphNodeStorage> queue = new ();
        queue.Enqueue(currentNode);
        while (queue.Count > 0)
        {
            GraphNodeStorage graphNodeStorage = queue.Dequeue();
            // The start node is expanded but never matched, so a node is not its own parent.
            if (currentNode != graphNodeStorage)
            {
                if (graphNodeStorage == node) return true;
            }
            foreach(var parent in graphNodeStorage.parents)
            {
                queue.Enqueue(parent);
            }
        }
        return false;
    }
    /// <summary>
    /// Same walk as FindParentEquals, over child links.
    /// </summary>
    public static bool FindChildEquals(GraphNodeStorage currentNode, GraphNodeStorage node)
    {
        if (currentNode == null || node == null) return false;
        Queue<GraphNodeStorage> queue = new ();
        queue.Enqueue(currentNode);
        while (queue.Count > 0)
        {
            GraphNodeStorage graphNodeStorage = queue.Dequeue();
            if (currentNode != graphNodeStorage)
            {
                if (graphNodeStorage == node) return true;
            }
            foreach(var child in graphNodeStorage.children)
            {
                queue.Enqueue(child);
            }
        }
        return false;
    }
    /// <summary>
    /// Nodes of type T are neither matched nor walked through, so they cut off everything beyond
    /// them. The start node is walked even if it is a T.
    /// </summary>
    public static bool FindParentEqualsIgnoreType<T>(GraphNodeStorage currentNode, GraphNodeStorage node)
    {
        if (currentNode == null || node == null) return false;
        Queue<GraphNodeStorage> queue = new ();
        queue.Enqueue(currentNode);
        while (queue.Count > 0)
        {
            GraphNodeStorage graphNodeStorage = queue.Dequeue();
            if (currentNode != graphNodeStorage)
            {
                if (graphNodeStorage is T) continue;
                if (graphNodeStorage == node) return true;
            }
            foreach(var parent in graphNodeStorage.parents)
            {
                queue.Enqueue(parent);
            }
        }
        return false;
    }
    public static bool FindChildEqualsIgnoreType<T>(GraphNodeStorage currentNode, GraphNodeStorage node)
    {
        if (currentNode == null || node == null) return false;
        Queue<GraphNodeStorage> queue = new ();
        queue.Enqueue(currentNode);
        while (queue.Count > 0)
        {
            GraphNodeStorage graphNodeStorage = queue.Dequeue();
            if (currentNode != graphNodeStorage)
            {
                if (graphNodeStorage is T) continue;
                if (graphNodeStorage == node) return true;
            }
            foreach(var child in graphNodeStorage.children)
            {
                queue.Enqueue(child);
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the nearest matching T in breadth-first order. A T that fails filter ends its branch
    /// unless passthrough lets the walk continue past it. A non-T node is always walked through.
    /// </summary>
    public static T FindParentType<T>(this GraphNodeStorage currentNode, Func<T, bool> filter = null, Func<T, bool> passthrough = null)
    {
        if (currentNode == null) return default(T);
        filter ??= (c) => true;
        passthrough ??= (c) => false;
        Queue<GraphNodeStorage> queue = new ();
        queue.Enqueue(currentNode);
        while (queue.Count > 0)
        {
            GraphNodeStorage graphNodeStorage = queue.Dequeue();
            if (currentNode != graphNodeStorage && graphNodeStorage is T t)
            {
                if (filter(t)) return t;
            }
            if (currentNode != graphNodeStorage && graphNodeStorage is T t2 && !passthrough(t2)) continue;
            foreach(var parent in graphNodeStorage.parents)
            {
                queue.Enqueue(parent);
            }
        }
        return default(T);
    }

    public static T FindChildType<T>(this GraphNodeStorage currentNode, Func<T, bool> filter = null, Func<T, bool> passthrough = null)
    {
        if (currentNode == null) return default(T);
        filter ??= (c) => true;
        passthrough ??= (c) => false;
        Queue<GraphNodeStorage> queue = new ();
        queue.Enqueue(currentNode);
        while (queue.Count > 0)
        {
            GraphNodeStorage graphNodeStorage = queue.Dequeue();
            if (currentNode != graphNodeStorage && graphNodeStorage is T t1)
            {
                if (filter(t1)) return t1;
            }
            if (currentNode != graphNodeStorage && graphNodeStorage is T t2 && !passthrough(t2)) continue;
            foreach(var child in graphNodeStorage.children)
            {
                queue.Enqueue(child);
            }
        }
        return default(T);
    }

    /// <summary>
    /// Collects every matching T. A T node stops the walk below it unless passthrough returns true.
    /// The HashSet drops nodes reached by more than one path, and the list follows the set's
    /// enumeration order.
    /// </summary>
    public static List<T> FindChildrenType<T>(this GraphNodeStorage currentNode, Func<T, bool> filter = null, Func<T, bool> passthrough = null	)
    {
        if (currentNode == null) return new List<T>();
        filter ??= (c) => true;
        passthrough ??= (c) => false;
        HashSet<T> grabbed = new HashSet<T>();
        Queue<GraphNodeStorage> queue = new ();
        queue.Enqueue(currentNode);
        while (queue.Count > 0)
        {
            GraphNodeStorage graphNodeStorage = queue.Dequeue();
            if (currentNode != graphNodeStorage && graphNodeStorage is T t1)
            {
                if (filter(t1)) grabbed.Add(t1);
            }
            if (currentNode != graphNodeStorage && graphNodeStorage is T t2 && !passthrough(t2)) continue;
            foreach(var child in graphNodeStorage.children)
            {
                queue.Enqueue(child);
            }
        }
        return grabbed.ToList();
    }

    public static List<T> FindParentsType<T>(GraphNodeStorage currentNode, Func<T, bool> filter = null, Func<T, bool> passthrough = null)
    {
        if (currentNode == null) return new List<T>();
        filter ??= (c) => true;
        passthrough ??= (c) => false;
        HashSet<T> grabbed = new HashSet<T>();
        Queue<GraphNodeStorage> queue = new ();
        queue.Enqueue(currentNode);
        while (queue.Count > 0)
        {
            GraphNodeStorage graphNodeStorage = queue.Dequeue();
            if (currentNode != graphNodeStorage && graphNodeStorage is T t1)
            {
                if (filter(t1)) grabbed.Add(t1);
            }
            if (currentNode != graphNodeStorage && graphNodeStorage is T t2 && !passthrough(t2)) continue;
            foreach(var parent in graphNodeStorage.parents)
            {
                queue.Enqueue(parent);
            }
        }
        return grabbed.ToList();
    }

    /// <summary>Swap two stored items <b>in place</b>, each taking the other's
    /// exact grid footprint. Both positions are carried by the items' own
    /// GridShape, so the swap preserves footprints.
    ///
    /// Returns false if an item is missing or one can't be re-seated in
    /// its exact shape; the moved items are put back where possible.</summary>
    public static bool SwapItemsInPlace(GameItem source, GameItem target)
    {
        if (source == null || target == null || source == target) return false;

        // The swap stages the source in this buffer slot; without the buffer no swap happens.
        GameSlotInventory temp = EmporiumEntry.Instance != null ? EmporiumEntry.Instance.swapBufferElement : null;
        if (temp == null) return false;

        GameInventory inv1 = source.parentInventory;
        GameInventory inv2 = target.parentInventory;
        if (inv1 == null || inv2 == null) return false;

        // Snapshot exact positions — shape + parent inventory.
        GridShape shape1 = source.modifiedShape;
        GridShape shape2 = target.modifiedShape;

        // Something may still sit in the swap buffer — flush it to the
        // inventory before reusing it.
        if (temp.childItem != null)
        {
            // Buffer leftovers go to the main inventory in one slot attempt. If anything remains,
            // the swap is abandoned before either item is touched.
            TryAcceptOnce(EmporiumEntry.Instance.invElement, temp.childItem);
            if (temp.childItem != null) return false;   // nowhere to put it
        }

        // Pull source into the temp slot.
        if (TryAcceptOnce(temp, source) > 0) return false;   // couldn't vacate source

        // Re-seat target into source's exact pixels.
        if (!PlaceAtShape(target, inv1, shape1))
        {
            // The target never moved, so the source only has to return from the buffer to its old
            // cells.
            PlaceAtShape(source, inv1, shape1);   // undo
            return false;
        }

        // Re-seat source into target's exact pixels.
        if (!PlaceAtShape(source, inv2, shape2))
        {
            // The target now fills shape1 and must leave it before the source can return there, so
            // the target is restored first.
            PlaceAtShape(target, inv2, shape2);   // undo source leg
            PlaceAtShape(source, inv1, shape1);   // undo target leg
            return false;
        }

        // Each item now sits in the other's previous footprint and inventory.
        return true;
    }

    /// <summary>Seat <paramref name="item"/> at <b>exactly</b> <paramref name="placedShape"/>
    /// through a SlotMarker built for that shape.
    /// Succeeds only if the ENTIRE stack landed at that exact placedShape.</summary>
    private static bool PlaceAtShape(GameItem item, GameInventory inventory, GridShape placedShape)
    {
        if (item == null || inventory == null || placedShape == null) return false;
        int need = item.unitCount;
        // numTransfer asks for the whole stack, so a partial landing reports failure.
        var marker = new SlotMarker { item = item, inventory = inventory, itemGridShape = placedShape, numTransfer = need };
        return marker.TryAcceptOnce(-1) >= need;
    }



    /// <summary>
    /// Unlike FindChildrenType, passthrough defaults to true, so by default the walk continues
    /// below every T.
    /// </summary>
    public static List<T> FindAllChildrenType<T>(this GraphNodeStorage currentNode, Func<T, bool> filter = null, Func<T, bool> passthrough = null)
    {
        if (currentNode == null) return new List<T>();
        filter ??= (c) => true;
        passthrough ??= (c) => true;
        HashSet<T> grabbed = new HashSet<T>();
        Queue<GraphNodeStorage> queue = new ();
        queue.Enqueue(currentNode);
        while (queue.Count > 0)
        {
            GraphNodeStorage graphNodeStorage = queue.Dequeue();
            if (currentNode != graphNodeStorage && graphNodeStorage is T t)
            {
                if (filter(t)) grabbed.Add(t);
            }
            // Expands the start node, any non-T node, and any T that passthrough allows.
            if (currentNode == graphNodeStorage || (graphNodeStorage is T t2 && passthrough(t2)) || graphNodeStorage is not T)
            {
                foreach(var child in graphNodeStorage.children)
                {
                    queue.Enqueue(child);
                }
            }
        }
        return grabbed.ToList();
    }

    /// <summary>
    /// The T items in currentNode's parent inventory that the inventory counts as adjacent to it,
    /// never currentNode itself. Empty when it has no parent inventory.
    /// </summary>
    public static List<T> FindAdjacentType<T>(this GameItem currentNode)
    {
        List<T> found = new List<T>();
        if (currentNode?.parentInventory == null) return found;
        foreach (GameItem other in currentNode.parentInventory.childItems)
        {
            if (other != currentNode && other is T t && currentNode.IsAdjacent(other)) found.Add(t);
        }
        return found;
    }

    /// <summary>
    /// Returns true only when compareWindow is parentWindow. The last visible window other than
    /// parentWindow with a valid slot is the only candidate checked for canMove and innate status.
    /// </summary>
    public static bool CanInsertToActiveContainer(PixelWindow parentWindow, GameItem newItem, PixelWindow compareWindow)
    {
        if (compareWindow == parentWindow)
        {
            var foundWindow = WindowsHandler.current.visibleWindows.FindLast(w => w != parentWindow && w.TryFindOneValidInventorySlot(newItem)?.IsValid() == true);
            if (foundWindow != null && foundWindow.canMove && !StoreUIManager.Instance.IsInnateWindow(foundWindow))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Windows that aren't GraphNodeStorage are ignored. Any remainder stays with the item, and
    /// nothing is destroyed here.
    /// </summary>
    public static void InsertToActiveContainer(PixelWindow targetWindow, GameItem newItem)
    {
        // Use the regular overflow path so a shape that doesn't fit here can
        // still be placed elsewhere in the graph.
        if (targetWindow is GraphNodeStorage g) TryAcceptAll(g, newItem);
    }
}
