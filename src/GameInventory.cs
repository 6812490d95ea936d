using System;
using System.Collections.Generic;
using System.Linq;

public abstract class GameInventory : GameInventoryFunc, GraphNodeStorage
{
    public string identifier; //for save data
    
    //used to lock inventory without leaving lots of indicators for safety purposes
    public bool overrideLockInsert;
    public bool overrideLockRemove;

    /// <summary>
    /// Returns the first match from the parent search, or null when no GameItem sits above this
    /// inventory.
    /// </summary>
    public GameItem GetParentItem()
    {
        var pItems = GraphUtils.FindParentsType<GameItem>(this);
        if (pItems.Count < 1)
        {
            return null;
        }
        else
        {
            return pItems[0];
        }
    }

    //NOTE: both following parent to child pairs are used for 2 reasons:
    //        1. to check for shapes and states of newItem and pItem when transferring items between inventories that are slotted on the same parent, this catches mixups where a green gem can go into a inventory only because a red master is also in the system (doesn't do aggregate check)
    //        2. to check pItem and newItem when transferring newItem to different inventories than the one checked here (doesn't check with respect to states and shapes of other items) - when shape or state modifiers exist. If there are no modifiers the checking is identical to the check done in item itsef e.g. checking if gem is compatible with parent slot shape.
    public bool CheckAcceptParentShapeStateModifier(GameItem newItem, SlotMarker newSlot, GridShape newGridShape, TagSystem newState)
    {
        // Checks whether adding newItem in newSlot with the given shape and state still lets every
        // parent item fit where it currently sits. Only direct fit per parent is tested, not the
        // combined effect of all items.
        var pItems = GraphUtils.FindParentsType<GameItem>(this);
        // With no parent items there is nothing above to constrain, so any addition passes.
        if (pItems.Count < 1)
        {
            //NOTE: this only checks if the added item can satisfy shape and state constraints with respect to the items above it, it does not check, for every item below it, if the changed itemstate and itemshape can still work for the subitems below it. This is because we assume the items were valid beforehand. Note there might be cases where this assumption is wrong!!
            return true;
        }

        List<(GridShape, GridShape)> parentItemMods = new List<(GridShape, GridShape)>();
        List<(List<ItemStateModifier>, List<ItemStateModifier>)> parentItemStateMods = new List<(List<ItemStateModifier>, List<ItemStateModifier>)>();
        // Each parent gets a (new, old) pair of shape modifiers, and the state modifiers below
        // follow the same layout. Both lists are built in pItems order, so the Zip below lines
        // them up by index.
        pItems.ForEach(pi => parentItemMods.Add(newItem.GetParentShapeModifier(pi, newSlot, newGridShape, newState)));
        pItems.ForEach(pi => parentItemStateMods.Add(newItem.GetParentStateModifier(pi, newSlot, newGridShape, newState)));

        // Two Zips merge the parent, its shape pair and its state pair into one tuple. Changing
        // the build order of the lists above would mismatch parents and modifiers.
        foreach ((var targetItem, var newShape, var oldShape, var newStateMods, var oldStateMods) in pItems.Zip(parentItemMods, (a, b) => (a, b.Item1, b.Item2)).Zip(parentItemStateMods, (a, b) => (a.a, a.Item2, a.Item3, b.Item1, b.Item2)))
        {
            // A parent is re-checked only when a shape modifier exists on the new or old side.
            // State modifiers alone do not trigger the check.
            if (newShape != null || oldShape != null)
            {
                //NOTE: this is just using the idea of shape and state modifiers from below, but in reverse. If the added item applies shape/state modifiers to the parent item then these shapes and states have to fit in the inventories upwards. So just get them from the current item and check.
                //NOTE: we need to do this via the GameItem, as it has special logic for cases of unsupported parents, wild slot stacks inventories..., we have target item available so this does not lead to object index issues.
                var (tempShape, _, _, tempState) = targetItem.ComputeModifiedShapeState(newShape, oldShape, newStateMods, oldStateMods, newItem);

                //NOTE: we do not compute correct item charge stacks and will not take into account if the item can't be inserted because of other item charge constraints, but we dont have to, as the actual item can still be inserted and it will then be saved as a new level. Also there is no check in the children for the shapes and states of modified parents... so no way to check this properly anyways.
                if (targetItem?.parentInventory != null && !(targetItem.parentInventory.TryInventorySlot(targetItem, tempShape, tempState)?.numTransfer > 0))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Same pass as CheckAcceptParentShapeStateModifier, but for an item that is already placed and
    /// only changes slot, shape or state.
    /// </summary>
    public bool CheckChangeParentShapeStateModifier(GameItem newItem, SlotMarker newSlot, GridShape newGridShape, TagSystem newState)
    {
        var pItems = GraphUtils.FindParentsType<GameItem>(this);
        if (pItems.Count < 1)
        {
            //NOTE: this only checks if the added item can satisfy shape and state constraints with respect to the items above it, it does not check, for every item below it, if the changed itemstate and itemshape can still work for the subitems below it. This is because we assume the items were valid beforehand. Note there might be cases where this assumption is wrong!!
            return true;
        }

        List<(GridShape, GridShape)> parentItemMods = new List<(GridShape, GridShape)>();
        List<(List<ItemStateModifier>, List<ItemStateModifier>)> parentItemStateMods = new List<(List<ItemStateModifier>, List<ItemStateModifier>)>();
        pItems.ForEach(pi => parentItemMods.Add(newItem.GetParentShapeModifier(pi, newSlot, newGridShape, newState)));
        pItems.ForEach(pi => parentItemStateMods.Add(newItem.GetParentStateModifier(pi, newSlot, newGridShape, newState)));

        foreach ((var targetItem, var newShape, var oldShape, var newStateMods, var oldStateMods) in pItems.Zip(parentItemMods, (a, b) => (a, b.Item1, b.Item2)).Zip(parentItemStateMods, (a, b) => (a.a, a.Item2, a.Item3, b.Item1, b.Item2)))
        {
            if (newShape != null || oldShape != null)
            {
                //NOTE: this is just using the idea of shape and state modifiers from below, but in reverse. If the added item applies shape/state modifiers to the parent item then these shapes and states have to fit in the inventories upwards. So just get them from the current item and check.
                //NOTE: we need to do this via the GameItem, as it has special logic for cases of unsupported parents, wild slot stacks inventories..., we have target item available so this does not lead to object index issues.
                var (tempShape, _, _, tempState) = targetItem.ComputeModifiedShapeState(newShape, oldShape, newStateMods, oldStateMods, newItem);

                //NOTE: we can use check slot as this does not compute correct item charge stacks, so the only check left is the shape and state check. Since our actual items would still fit and not the representations, we would then spuriously not insert.
                if (targetItem?.parentInventory != null && !targetItem.parentInventory.CheckInventorySlotStillValid(targetItem, tempShape, tempState))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Checks whether removing item still lets every parent fit once the item's modifiers are gone.
    /// </summary>
    public bool CheckRemoveParentShapeModifier(GameItem item)
    {
        // An item that does not live in this inventory is not removed from here, so it cannot
        // change these parents.
        if (item.parentInventory != this)
        {
            return true;
        }

        var pItems = GraphUtils.FindParentsType<GameItem>(this);
        if (pItems.Count < 1)
        {
            return true;
        }

        // An item that may not modify its parents' shape leaves them unchanged when removed, so
        // the search is skipped.
        if (!item.MayParentShapeModifier())
        {
            return true;
        }

        // Starts true so that parents without a parentInventory do not affect the result.
        bool check = true;
        foreach (var targetItem in pItems)
        {
            //NOTE: this is just using the idea of shape and state modifiers from below, but in reverse. If the removed item applies shape/state modifiers to the parent item then these shapes and states have to still fit in the inventories upwards. So just get them from the current item and check.
            //NOTE: we need to do this via the GameItem, as it has special logic for cases of unsupported parents, wild slot stacks inventories..., we have target item available so this does not lead to object index issues.
            var (tempShape, _, _, tempState) = targetItem.ComputeModifiedShapeState(null, null, null, null, item);

            //NOTE: we do not compute correct item charge stacks and may be not able remove items if they lead to removal constraints by negative item charges, also items might end up not existing any more changing count. Though this is an issue for sure, its an issue of the whole inventory structure wrt to parenting modifiers and also only for negative item count modifiers.
            if (targetItem?.parentInventory != null)
            {
                // The &= keeps looping after a failure, so every parent is still tried. A null
                // slot counts as a failure.
                check &= targetItem.parentInventory.TryInventorySlot(targetItem, tempShape, tempState)?.numTransfer > 0;
            }
        }

        return check;
    }

    /// <summary>
    /// Overload that requests the item's whole unitCount. A null itemState falls back to the item's
    /// modifiedState.
    /// </summary>
    public SlotMarker TryInventorySlot(GameItem item, GridShape tempShape, TagSystem itemState = null)
    {
        if (itemState == null)
        {
            itemState = item.modifiedState;
        }
        return TryInventorySlot(item, item.unitCount, UnityEngine.Vector2.negativeInfinity, tempShape, itemState);
    }

    /// <summary>
    /// Same as above, but the caller picks how many units to request.
    /// </summary>
    public SlotMarker TryInventorySlot(GameItem item, int requestedNum, GridShape tempShape, TagSystem itemState = null)
    {
        if (itemState == null)
        {
            itemState = item.modifiedState;
        }
        return TryInventorySlot(item, requestedNum, UnityEngine.Vector2.negativeInfinity, tempShape, itemState);
    }

    public abstract bool CheckInventorySlotStillValid(GameItem item, GridShape tempShape, TagSystem tempState);
    public abstract SlotMarker TryInventorySlot(GameItem item, int requestedNum, UnityEngine.Vector2 itemGraphicsCenterPosition, GridShape tempShape, TagSystem itemState);
    public abstract SlotMarker GetItemInventorySlot(GameItem item); //get one slot for item
    public abstract SlotMarker GetIncompleteItemInventorySlot(GameItem item); //get one (any) slot for item where it still fits
    public abstract List<TreeNodeRender> HighlightSlot(SlotMarker slot, RenderHandler.BackgroundColor color, bool doReplace = false);

    public virtual List<TreeNodeRender> HighlightWholeInventory(RenderHandler.BackgroundColor color)
    {
        return new List<TreeNodeRender>();
    }

    public abstract void ClearHighlight();

    public virtual bool SupportsGroupPlacement
    {
        get { return false; }
    }

    public virtual bool CheckShapePlacement(GameItem item, GridShape shape, List<GameItem> ignoredItems)
    {
        return false;
    }

    public abstract bool UncheckedAccept(GameItem item); //tries to place inventory wherever it fits first. dont call on items that are already placed as child (breaks links and gets validated)
    public GameInventory TryAcceptAll(GameItem item) //puts item into all parent child item inventories repeatedy (it will test all adjacent slots and rotations like UI interaction, but only go from item -> inventory, can be used to stack ponds or to combine hand held items that are inventories together.
    {
        GraphUtils.TryAcceptAll(this, item, -1);
        return this;
    }

    public abstract bool Expel(GameItem item); //tries to remove inventory item from this by replacing it at previous slot in case of wild stack inventories
    public GameInventory ExpelAll()
    {
        // Does nothing when childItems is null. The result of each Expel is ignored.
        childItems?.ForEach(i => Expel(i));
        return this;
    }

    public abstract List<GameItem> childItems { get; }
    public abstract List<GraphNodeStorage> children { get; }

    public GraphNodeStorage parent
    {
        get; protected set;
    }
    /// <summary>
    /// Builds a new list on every access. It is empty without a parent and never holds more than
    /// one entry.
    /// </summary>
    public List<GraphNodeStorage> parents
    {
        get
        {
            List<GraphNodeStorage> res = new List<GraphNodeStorage>();
            if (parent != null)
            {
                res.Add(parent);
            }
            return res;
        }
    }
    public abstract bool IsAdjacent(SlotMarker slot, SlotMarker slot2);

    public abstract void Validate();
    public abstract bool MayHaveValidInventorySlot(GameItem item);
    public abstract SlotMarker TryFindOneValidInventorySlot(GameItem item);
    public abstract bool AddParent(GraphNodeStorage node);
    public abstract bool RemoveParent(GraphNodeStorage node);

    public long GetTotalValue(List<GameCharacterItem> party = null, GameCharacterItem vendor = null)
    {
        // An inventory with no items totals 0. LINQ's long Sum throws OverflowException if the
        // total exceeds the long range.
        return GraphUtils.FindAllChildrenType<GameItem>(this).Select(item => item.GetValue(party, vendor, false)).DefaultIfEmpty(0L).Sum();
    }

    public GameInventory UncheckedAcceptAll(List<GameItem> items)
    {
        // Results of UncheckedAccept are discarded, so items that did not fit give no signal here.
        // A null list throws.
        items.ForEach(item => UncheckedAccept(item));
        return this;
    }

    #region lock
    /// <summary>
    /// Only the override flag decides this. An inventory is insert-locked exactly when
    /// overrideLockInsert is set.
    /// </summary>
    public bool IsInsertLocked()
    {
        //NOTE: currently ignores item restrictions specified in slot per slot manner
        if (overrideLockInsert)
        {
            return true;
        }
        return false;
    }
    public bool IsRemoveLocked()
    {
        //NOTE: currently ignores item restrictions specified in slot per slot manner
        if (overrideLockRemove)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Always sets both flags together. To lock only one direction, set the field directly.
    /// </summary>
    public void LockInv()
    {
        overrideLockInsert = true;
        overrideLockRemove = true;
    }
    public void UnlockInv()
    {
        overrideLockInsert = false;
        overrideLockRemove = false;
    }
    #endregion
}
