using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains all the functions and events that should be invoked in response to various game events.
/// It is the main functional point of the item.
/// </summary>
public abstract class GameItemFunc
{
    // INVENTORY

    /// <summary>
    /// Function that determines if an item may be added to an inventory at all.
    /// </summary>
    public Func<GameItem, GameInventory, bool> mayInventoryAddItemFunc { get; set; }

    /// <summary>
    /// Function that determines if an item may be removed from an inventory at all.
    /// </summary>
    public Func<GameItem, GameInventory, bool> mayInventoryRemoveItemFunc { get; set; }

    // STACKING

    /// <summary>
    /// Function that determines if an item may be stacked into another.
    /// </summary>
    public Func<GameItem, GameItem, bool> mayStackItemFunc { get; set; }

    /// <summary>
    /// Function that determines the added number of this item that will fit in a slot.
    /// Higher numbers cost more priority indexing.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, int> maxSlotAddItemFunc { get; set; }

    /// <summary>
    /// Function that determines the subtracted number of this item that will fit in a slot.
    /// Higher numbers cost more priority indexing.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, int> maxSlotRemoveItemFunc { get; set; }

    /// <summary>
    /// Function that determines the number of this item in the slot.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, int> maxSlotAmountItemFunc { get; set; }

    /// <summary>
    /// Function that determines the minimum number of this item in a slot. Used for things like mandatory equipment.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, int> minSlotAmountItemFunc { get; set; }

    /// <summary>
    /// Called after an item is moved within an inventory.
    /// </summary>
    public Action<GameItem, GameInventory, SlotMarker> onSlotAddItemFunc { get; set; }

    /// <summary>
    /// Called after an item is completely removed from an inventory.
    /// </summary>
    public Action<GameItem, GameInventory, SlotMarker> onSlotRemoveItemFunc { get; set; }

    /// <summary>
    /// Called after the unitCount of an item is increased in an inventory.
    /// </summary>
    public Action<GameItem, GameInventory, SlotMarker> onSlotChangeAmountItemFunc { get; set; }

    /// <summary>
    /// Called after the unitCount of an item is changed. Ensures only canonical events happen.
    /// </summary>
    public Action<GameItem> onChangeAmountItemFunc { get; set; }

    /// <summary>
    /// Returns the alteration in priority of placing an item in a slot. Targets slots with lower priority first.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, int> slotPriorityFunc { get; set; }

    // GRAPH

    /// <summary>
    /// Determines if the slot search algorithm should pass through this item in its search.
    /// The initial item in the inventory will always be ignored. This includes one slot priority ahead.
    /// This also covers any slots that are not available after the last item unlocks them.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, GameItem, bool> slotSearchPassthroughForItemFunc { get; set; }

    /// <summary>
    /// Returns the shape used to modify a child.
    /// Get all modifiers from inventory first, then from item, then from children.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, GridShape, TagSystem,
        GameItem, GridShape> parentItemShapeModifierForItemFunc { get; set; }

    /// <summary>
    /// Returns a set of sprites to modify with masks for an item.
    /// Get all modifiers from inventory first, then from item, then from children.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, GridShape, TagSystem,
        GameItem, List<ItemSpriteModifier>> parentItemSpriteModifierForItemFunc { get; set; }

    /// <summary>
    /// Returns a set of sprites to modify for an item if it was in an inventory of nothing else changed for it.
    /// </summary>
    public Func<GameItem, List<ItemSpriteModifier>> getItemSpriteModifierForItemFunc { get; set; }

    /// <summary>
    /// Invoked after all modifiers are applied for shape and sprite with the effect from parents.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, GridShape, TagSystem,
        GameItem, List<ItemStateModifier>> parentItemStateModifierForItemFunc { get; set; }

    /// <summary>
    /// Does the extra logic to test if state is valid.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, GridShape, TagSystem, bool> isItemStateValidFunc { get; set; }

    // UI INFO

    /// <summary>
    /// Returns the rich text of the tooltip for an item.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, GridShape, TagSystem, RichTextBuilder> tooltipRichTextFunc { get; set; }

    // INTERACTIONS

    /// <summary>
    /// Invoked to know if an item may be selected, based on the owner.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, bool> maySelectSlotItemFunc { get; set; }

    /// <summary>
    /// Determines if an item can be selected.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, bool> canSelectSlotItemFunc { get; set; }

    // Interactions with another item.

    /// <summary>
    /// Determines if the base item may start a targeting attempt.
    /// </summary>
    public Func<GameItem, GameItem, bool> mayItemTargetItemFunc { get; set; }

    /// <summary>
    /// Determines if the base item may start a targeting attempt.
    /// </summary>
    public Func<GameItem, GameItem, bool> canItemTargetItemFunc { get; set; }

    /// <summary>
    /// Determines what happens after the item targets another item.
    /// </summary>
    public Action<GameItem, GameItem> onItemTargetItemFunc { get; set; }

    /// <summary>
    /// Determines if an item may start a targeting attempt.
    /// </summary>
    public Func<GameItem, GameItem, bool> mayThisTargetItemFunc { get; set; }

    /// <summary>
    /// Determines if an item may start a targeting attempt.
    /// </summary>
    public Func<GameItem, GameItem, bool> canThisTargetItemFunc { get; set; }

    /// <summary>
    /// Determines what happens after an item targets another item.
    /// </summary>
    public Action<GameItem, GameItem> onThisTargetItemFunc { get; set; }

    /// <summary>
    /// Determines if an item may be targeted by something.
    /// </summary>
    public Func<GameItem, GameItem, bool> mayItemTargetThisFunc { get; set; }

    /// <summary>
    /// Determines if an item may be targeted by something.
    /// </summary>
    public Func<GameItem, GameItem, bool> canItemTargetThisFunc { get; set; }

    /// <summary>
    /// Determines what happens after an item is targeted by something else.
    /// </summary>
    public Action<GameItem, GameItem> onItemTargetThisFunc { get; set; }

    // Interactions with another item in a slot.

    /// <summary>
    /// Determines if a slot with an item may target another item. Uses behaviours like forcing transactions.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, GameItem, bool> maySlotItemTargetItemFunc { get; set; }

    /// <summary>
    /// Determines if a slot with an item may target another item. Uses behaviours like forcing transactions.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, GameItem, bool> canSlotItemTargetItemFunc { get; set; }

    /// <summary>
    /// Determines what happens after a slot item targets another item. To do things like transactions.
    /// </summary>
    public Action<GameItem, GameInventory, SlotMarker, GameItem> onSlotItemTargetItemFunc { get; set; }

    /// <summary>
    /// Determines if an item may target from a slot source.
    /// </summary>
    public Func<GameItem, GameItem, GameInventory, SlotMarker, bool> mayItemTargetSlotItemFunc { get; set; }

    /// <summary>
    /// Determines if an item may target from a slot source.
    /// </summary>
    public Func<GameItem, GameItem, GameInventory, SlotMarker, bool> canItemTargetSlotItemFunc { get; set; }

    /// <summary>
    /// Determines what happens after an item targets from a slot source.
    /// </summary>
    public Action<GameItem, GameItem, GameInventory, SlotMarker> onItemTargetSlotItemFunc { get; set; }

    // Interactions with an item in a slot.

    /// <summary>
    /// Determines if the user may activate an item in a slot.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, bool> mayActivateSlotItemFunc { get; set; }

    /// <summary>
    /// Determines if the user may activate an item in a slot.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, bool> canActivateSlotItemFunc { get; set; }

    /// <summary>
    /// Determines what happens after an item was activated in a slot.
    /// </summary>
    public Action<GameItem, GameInventory, SlotMarker> onActivateSlotItemFunc { get; set; }

    /// <summary>
    /// Determines if the user may toggle an item in a slot.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, bool> mayToggleSlotItemFunc { get; set; }

    /// <summary>
    /// Determines if the user may toggle an item in a slot.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, bool> canToggleSlotItemFunc { get; set; }

    /// <summary>
    /// Determines what happens after an item was toggled in a slot.
    /// </summary>
    public Action<GameItem, GameInventory, SlotMarker> onToggleSlotItemFunc { get; set; }

    // Cycles

    /// <summary>
    /// Called after the unvealing of an item.
    /// </summary>
    public Action<GameItem, GameInventory, SlotMarker> onConfigureSlotItemFunc { get; set; }

    /// <summary>
    /// Called after onUnveil and before onCycleEndSlotItem. Receives this the unitCount of the cycle.
    /// </summary>
    public Action<GameItem, GameInventory, SlotMarker> onCycleEndEarlySlotItemFunc{ get; set; }

    /// <summary>
    /// Called after onUnveil and after onCycleEndEarlySlotItem. Receives this the unitCount of the cycle.
    /// </summary>
    public Action<GameItem, GameInventory, SlotMarker> onCycleEndSlotItemFunc{ get; set; }

    /// <summary>
    /// Called after the unitCount of the cycle is reduced. Receives this unitCount of the cycle.
    /// </summary>
    public Action<GameItem, GameInventory, SlotMarker> onCycleEndLateSlotItemFunc{ get; set; }

    /// <summary>
    /// Called at the end of the turn. Does not receive a cycle unitCount.
    /// </summary>
    public Action<GameItem, GameInventory, SlotMarker> onTurnEndSlotItemFunc { get; set; }

    /// <summary>
    /// Called every second.
    /// </summary>
    public Action<GameItem, GameInventory, SlotMarker> onOneSecondItemFunc { get; set; }

    // EVENTS

    /// <summary>
    /// Called when an item is initial population or when its uuid fails to reference an actual file.
    /// </summary>
    public Action<GameItem> onLoaded { get; set; }

    /// <summary>
    /// Called when an item is unlocked.
    /// </summary>
    public Action<GameItem> onUnlockedFunc { get; set; }

    /// <summary>
    /// Called when an item is removed from a parent. Passes the parent and child.
    /// </summary>
    public Action<GameItem, GameItem> onUnloadChildItemFunc { get; set; }


    // "MAY" FUNCTIONS

    /// <summary>
    /// Clears all of the may functions to not do anything.
    /// </summary>
    public void SetAllMayFalse()
    {
        // Each may function is replaced outright rather than wrapped, so any rule assigned earlier
        // is lost. Reassign a may function after this call to reopen it. The matching can and on
        // members, the slot amount functions and the priority function keep whatever they held.
        mayInventoryAddItemFunc = (GameItem _, GameInventory _) => false;
        // Removal is refused as well as adding. An item that is already placed therefore also
        // fails any removal path that consults this function.
        mayInventoryRemoveItemFunc = (GameItem _, GameInventory _) => false;

        // Both items are ignored, so stacking is refused whichever item is the source and
        // whichever is the target.
        mayStackItemFunc = (GameItem _, GameItem _) => false;

        // Only the owner-side check for selection is closed; canSelectSlotItemFunc is not touched
        // and still answers on its own.
        maySelectSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => false;

        // All three item-to-item targeting roles are closed together: this item as the base, as
        // the initiator, and as the one being targeted.
        mayItemTargetItemFunc = (GameItem _, GameItem _) => false;
        // The initiator role has its own may function, so closing the base role alone would still
        // let this item start a targeting attempt through this one.
        mayThisTargetItemFunc = (GameItem _, GameItem _) => false;
        // Closing the targeted role means other items are refused from targeting this one,
        // whatever their own may functions return.
        mayItemTargetThisFunc = (GameItem _, GameItem _) => false;

        // The slot-sourced targeting pair is cleared separately from the plain item pair because
        // it carries the inventory and marker as extra parameters.
        maySlotItemTargetItemFunc = (GameItem _, GameInventory _, SlotMarker _, GameItem _) => false;
        // Parameter order differs from the line above (item, item, inventory, marker), so the
        // discard list must match this delegate type exactly.
        mayItemTargetSlotItemFunc = (GameItem _, GameItem _, GameInventory _, SlotMarker _) => false;

        // Activation and toggling are closed only at the may level; canActivateSlotItemFunc,
        // canToggleSlotItemFunc and the on handlers remain as assigned.
        mayActivateSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => false;
        mayToggleSlotItemFunc = (GameItem _, GameInventory _, SlotMarker _) => false;
    }
}
