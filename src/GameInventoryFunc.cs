/*
 * Holds settable delegate hooks that let each inventory instance plug in its own rules and
 * callbacks, split into inventory functions (whether and how many items a slot takes, callbacks on
 * add, remove and amount change, slot priority, parent modifiers) and mouse interaction functions
 * (select, target, activate, toggle). The file declares no logic of its own, so what a hook does
 * depends wholly on the lambda assigned to it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Abstract and derived from TagSystem; it declares only auto-properties of delegate type, so every
/// hook is null until something assigns it.
/// </summary>
public abstract class GameInventoryFunc : TagSystem
{
    //===inventory FUNCTIONS===
    public Func<GameItem, GameInventory, bool> mayInventoryAddItemFunc { get; set; }

    public Func<GameItem, GameInventory, bool> mayInventoryRemoveItemFunc { get; set; }

    /// <summary>
    /// The four int-returning slot hooks share one (item, inventory, slot) signature, so a single
    /// lambda can serve for any of them.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, int> maxSlotAddItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, int> maxSlotRemoveItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, int> maxSlotAmountItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, int> minSlotAmountItemFunc { get; set; }

    /// <summary>
    /// Action hooks return nothing, so unlike the bool and int Func hooks they give no answer back
    /// to a caller.
    /// </summary>
    public Action<GameItem, GameInventory, SlotMarker> onSlotAddItemFunc { get; set; }

    public Action<GameItem, GameInventory, SlotMarker> onSlotAddItemEndFunc { get; set; }

    public Action<GameItem, GameInventory, SlotMarker> onSlotAddItemLateFunc { get; set; }

    public Action<GameItem, GameInventory, SlotMarker> onSlotRemoveItemFunc { get; set; }

    public Action<GameItem, GameInventory, SlotMarker> onSlotRemoveItemEndFunc { get; set; }

    public Action<GameItem, GameInventory, SlotMarker> onSlotRemoveItemLateFunc { get; set; }

    public Action<GameItem, GameInventory, SlotMarker> onSlotChangeAmountItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, int> slotPriorityFunc { get; set; }

    /// <summary>
    /// Unlike the other slot hooks, this predicate takes a second GameItem after the slot.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, GameItem, bool> slotSearchPassthroughForItemFunc { get; set; }

    /// <summary>
    /// These three share the same inputs (item, inventory, slot, shape, state, another item) and
    /// differ only in what they return: a GridShape, sprite modifiers or state modifiers.
    /// </summary>
    public Func<GameItem, GameInventory, SlotMarker, GridShape, TagSystem, GameItem, GridShape> parentItemShapeModifierForItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, GridShape, TagSystem, GameItem, List<ItemSpriteModifier>> parentItemSpriteModifierForItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, GridShape, TagSystem, GameItem, List<ItemStateModifier>> parentItemStateModifierForItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, GridShape, TagSystem, bool> isItemStateValidFunc { get; set; } //NOTE: this can only be used to reject items not counteract the shape and state modifier functionality

    //===game mouse INTERACTION FUNCTIONS===
    public Func<GameItem, GameInventory, SlotMarker, bool> maySelectSlotItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, bool> canSelectSlotItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, GameItem, bool> maySlotItemTargetItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, GameItem, bool> canSlotItemTargetItemFunc { get; set; }

    public Action<GameItem, GameInventory, SlotMarker, GameItem> onSlotItemTargetItemFunc { get; set; }

    /// <summary>
    /// Argument order differs from the hooks above: the two GameItems come first and the inventory
    /// and slot last, so a lambda written for one group does not fit the other.
    /// </summary>
    public Func<GameItem, GameItem, GameInventory, SlotMarker, bool> mayItemTargetSlotItemFunc { get; set; }

    public Func<GameItem, GameItem, GameInventory, SlotMarker, bool> canItemTargetSlotItemFunc { get; set; }

    public Action<GameItem, GameItem, GameInventory, SlotMarker> onItemTargetSlotItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, bool> mayActivateSlotItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, bool> canActivateSlotItemFunc { get; set; }

    public Action<GameItem, GameInventory, SlotMarker> onActivateSlotItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, bool> mayToggleSlotItemFunc { get; set; }

    public Func<GameItem, GameInventory, SlotMarker, bool> canToggleSlotItemFunc { get; set; }

    public Action<GameItem, GameInventory, SlotMarker> onToggleSlotItemFunc { get; set; }
}
