using System;
using UnityEngine;

/// <summary>
/// Marks a reference to an inventory, shape transform, and number to accept. Does not guarantee a valid state.
/// </summary>
public class SlotMarker
{
    // Specify an item to stack on top to.
    public GameItem item;

    // The destination inventory container for this reference
    public GameInventory inventory;

    // A GridShape that represents all slots being considered for referencing.
    public GridShape itemGridShape;

    // An optional item that could be stacked.
    public GameItem targetItem;

    // The number of this slot locally available.
    public int numTransfer;

    // Priority is used to tell whether it's ok to rearrange an item to a new location later.
    public int priority;

    // The compressed index of this marker after compression.
    public int index = -1;

    /// <summary>
    /// Must be valid before anything will happen.
    /// </summary>
    public bool IsValid()
    {
        // Only numTransfer is checked; item, inventory or shape may still be null on a marker that
        // reports valid.
        return numTransfer > 0;
    }

    /// <summary>
    /// Determines if the slot inventory belongs to an equipped item
    /// </summary>
    public bool IsEquipmentSlot()
    {
        if (inventory == null)
        {
            return false;
        }

        GameItem inventoryItem = GraphUtils.FindParentType<GameItem>(inventory);
        // The is test is false for a null parent, so an inventory with no GameItem ancestor is not
        // an equipment slot.
        return inventoryItem is GameCharacterItem;
    }

    /// <summary>
    /// Stacks two items without verification.
    /// </summary>
    public static void StackItemUnchecked(GameItem item, GameItem targetItem, int amount = -1)
    {
        if (amount == -1)
        {
            // -1 means the whole stack of the source item.
            amount = item.unitCount;
        }

        // No bounds are applied: the caller must keep amount between 1 and item.unitCount.
        targetItem.unitCount += amount;
        item.unitCount -= amount;

        // Signal
        targetItem.Validate();
        item.Validate();
        item.onChangeAmountItemFunc?.Invoke(item);
        if (item.parentInventory != null)
        {
            SlotMarker slotMarker = item.parentInventory.GetIncompleteItemInventorySlot(item);
            item.onSlotChangeAmountItemFunc?.Invoke(item, item.parentInventory, slotMarker);
            item.parentInventory.onSlotChangeAmountItemFunc?.Invoke(item, item.parentInventory, slotMarker);
        }

        targetItem.onChangeAmountItemFunc?.Invoke(targetItem);
        if (targetItem.parentInventory != null)
        {
            SlotMarker slotMarker = targetItem.parentInventory.GetIncompleteItemInventorySlot(targetItem);
            targetItem.onSlotChangeAmountItemFunc?.Invoke(targetItem, targetItem.parentInventory, slotMarker);
            targetItem.parentInventory.onSlotChangeAmountItemFunc?.Invoke(targetItem, targetItem.parentInventory, slotMarker);
        }

        // The source is expelled only after both change events fire, so handlers still see it in
        // its parentInventory.
        if (item.unitCount < 1)
        {
            item.parentInventory?.Expel(item);
        }

        OverlayHandler.current.UpdateInventoryStateUI();
    }

    /// <summary>
    /// Forcefully obtains this slot marker if it believes this is valid. Amount should be on 0-unit count of the target. (Even if stacking the target, this unit count represents the source amount.)
    /// </summary>
    public int TryAcceptOnce(int amount = -1)
    {
        if (item == null)
        {
            return 0;
        }

        // Amount can never be higher than what is available.
        // -1 as input is delegated to the max per slot acceptable.
        if (amount < 0)
        {
            amount = numTransfer;
        }
        // This pins it to the max possible
        amount = Math.Min(amount, numTransfer);
        // Clamped to the smallest limit. For example, with amount -1, numTransfer 5 and
        // MaxNumRemove 3, the result is 3.
        amount = Math.Min(amount, item.MaxNumRemove());

        // Can't take a non-positive number of items
        if (amount <= 0)
        {
            return 0;
        }

        // Stack on Top
        if (targetItem != null)
        {
            StackItemUnchecked(item, targetItem, amount);
            return amount;
        }

        // Add shape to parent
        if (inventory != null && itemGridShape != null)
        {
            GameItem sourceItem = item;
            GameInventory sourceInventory = item.parentInventory;
            var sourceShape = item.modifiedShape;

            // Use only part of the stack locally if possible to avoid removing and adding the stack back
            if (amount < item.unitCount)
            {
                // This splits the stack. It also removes items from the number of transfers.
                item = item.GetSplitItem(amount);
            }
            else // Otherwise just expel the whole item.
            {
                // The whole stack moves, so the item is detached from its current inventory before
                // joining the new one.
                item.parentInventory?.Expel(item);
            }
            
            // Whether split or whole, the item takes this marker's placement transform before the
            // target inventory receives it.
            item.modifiedShape = new GridShapeBuilder(item.modifiedShape).SetTransform(itemGridShape);
            if (!inventory.UncheckedAccept(item))
            {
                if (item != sourceItem)
                {
                    StackItemUnchecked(item, sourceItem, amount);
                }
                else
                {
                    item.modifiedShape = sourceShape;
                    sourceInventory?.UncheckedAccept(item);
                }
                item = sourceItem;
                return 0;
            }

            return amount;
        }

        return 0;
    }
    public int AcceptUnchecked()
    {
        if (item == null)
        {
            return 0;
        }

        // Add shape to parent
        if (inventory != null && itemGridShape != null)
        {
            item.modifiedShape = new GridShapeBuilder(item.modifiedShape).SetTransform(itemGridShape);
            if (!inventory.UncheckedAccept(item))
            {
                return 0;
            }

            // No amount is clamped or expelled here; the whole unitCount is reported as accepted.
            return item.unitCount;
        }

        return 0;
    }
}
