/*
 * Builds a powered machine that, over several machine cycles, turns an owned access card into the
 * item whose id is stored on a sequenced chip. Its state machine lives in tags on the machine
 * item: a ready cycle that finds a card, a chip, power and a free output switches the machine to
 * desequencing. Each later cycle draws power and advances progress until FinishDesequencer puts
 * the target item in the output slot, destroys the card and resets the machine to ready. Slot
 * rules restrict what each slot takes, module callbacks recompute effects and power use, and
 * battery callbacks swap the sprite.
 */
using Febucci.Attributes;
using System;
using UnityEngine;
using UnityEngine.UIElements;
using static MachineryHelper;

public class MachineDesequencer 
{
    /// <summary>
    /// Tag names and state values kept on the machine item; the state tag holds either STATE_READY
    /// or STATE_DESEQUENCING.
    /// </summary>
    public const string DESEQUENCER_STATE_TAG = "DESEQUENCER_STATE_TAG";
    public const string STATE_DESEQUENCING = "STATE_DESEQUENCING";
    public const string STATE_READY = "STATE_READY";
    public const string DESEQUENCER_PROGRESS_TAG = "DESEQUQUENCER_PROGRESS_TAG";
    public const string DESEQUENCER_TARGET_ID_TAG = "DESEQUENCER_TARGET_ID_TAG";

    public static GameItem Desequencer()
    {
        var (window, powerInv, itemInventoryModule, chipSlot, inputSlot, outputSlot) = CreateMachineInventoryWindow(true, true, 50);

        // Input slot only accepts ID access cards
        inputSlot.mayInventoryAddItemFunc = (GameItem item, GameInventory _) =>
        {
            // Ownership is checked before card type, so unowned items are refused whatever they
            // are.
            if (!GeneralHelper.IsItemOwned(item))
                return false;
            return item.IsGameItemType("ACCESS_CARD");
        };
        inputSlot.SetBackgroundFadeSprite("Items/items_misc", "blank_card");

        // Output slot only accepts non-blank ID access cards
        outputSlot.mayInventoryAddItemFunc = (GameItem item, GameInventory _) =>
        {
            if (!GeneralHelper.IsItemOwned(item))
                return false;
            // A blank keycard is refused here even though it is an access card.
            return !item.identifier.Equals("blank_keycard") && item.IsGameItemType("ACCESS_CARD");
        };
        outputSlot.SetBackgroundFadeSprite("Items/items_misc", "sec_keycard");

        // Rules for sequenced only chip item
        chipSlot.mayInventoryAddItemFunc = (GameItem item, GameInventory _) =>
        {
            if (!GeneralHelper.IsItemOwned(item))
                return false;
            // Machines are refused even if they carry the target tag.
            if (item.IsGameItemType("MACHINE"))
                return false;

            // If we've tagged our DESEQUENCER_TARGET_ID_TAG then presumably the item has been sequenced
            if (item.IsTag(DESEQUENCER_TARGET_ID_TAG))
                return true;
            return false;
        };
        chipSlot.SetBackgroundFadeSprite("Items/items_tool", "sec_module");
        // The sound handlers are added with +=, so any handlers already on the slot still run.
        chipSlot.onSlotAddItemFunc += (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) =>
        {
            AudioManager.Instance.Play3("module_insert");
        };
        chipSlot.onSlotRemoveItemFunc += (GameItem removedItem, GameInventory parentInventory, SlotMarker slot) =>
        {
            AudioManager.Instance.Play3("module_remove");
        };


        GameItem machine = ItemDirectory.CreateEmptyItem().SetContentWindow(window).SetSpriteAndShape("Items/items_tool", "desequencer");
        machine.name = LocHelper.GetLocalizedItem("item_desequencer_name");
        machine.flavorText = LocHelper.GetLocalizedItem("item_desequencer_flavor");
        machine.shortDescription = LocHelper.GetLocalizedItem("item_desequencer_desc");
        machine.unitValue = 350;

        MachineHelper.SetupBatterySlot(powerInv, machine);

        machine.SetGameItemType("MACHINE");
        machine.EnableTag("CONTAINER_TAG");
        machine.EnableTag("manufacture");
        machine.EnableTag("STANDARD_MACHINE_TAG");
        ContrabandHelper.InitContrabandItem(machine, 2);
        // A new machine starts ready with zero progress.
        machine.ModifyTag(DESEQUENCER_STATE_TAG, state => { state.Enable().SetString(STATE_READY); });
        machine.ModifyTag(DESEQUENCER_PROGRESS_TAG, state => { state.Enable().SetInt(0); });

        MachineryHelper.InitMachinery(machine, 10);
        MachineProgressHelper.InitProgressTypeMachine(machine, 33);

        // Runs once per machine cycle. It returns at once when there is no battery or the battery
        // cannot supply the current usage, so progress never advances without power.
        machine.onCycleEndSlotItemFunc = (GameItem item, GameInventory parentInventory, SlotMarker slot) =>
        {
            // Check if we can draw power
            int powerUse = MachineryHelper.GetMachinePowerUsage(item);
            if (powerInv.childItem == null || !(PowerHelper.CanDrawPowerSource(powerInv.childItem, powerUse)))
                return;

            // Check if we're ready or desequencing
            if (item.GetTagReadonly(DESEQUENCER_STATE_TAG).GetString().Equals(STATE_DESEQUENCING))
            {
                // Check if output is free
                if (powerInv.childItem != null && outputSlot.childItem == null)
                {
                    PowerHelper.DrawPowerSource(powerInv.childItem, powerUse);
                    MachineHelper.OnMachineActioned(machine, itemInventoryModule);

                    MachineProgressHelper.ContinueProgressTypeMachine(item);
                    if (MachineProgressHelper.IsProgressTypeMachineFinished(item))
                    {
                        FinishDesequencer(item, inputSlot, outputSlot);
                    }
                    else
                    {
                        // Update Access card description for progress report
                        var (current, target) = MachineProgressHelper.GetProgress(item);
                        item.ModifyTag(DESEQUENCER_PROGRESS_TAG, state => { state.Enable().SetInt(current); });
                        inputSlot.childItem.shortDescription = LocHelper.GetLocalizedMechanic("mech_desequencer_progress", current, target);
                    }
                }
            }
            else if (item.GetTagReadonly(DESEQUENCER_STATE_TAG).GetString().Equals(STATE_READY) &&
                     inputSlot.childItem != null &&
                     chipSlot.childItem != null &&
                     inputSlot.childItem.IsGameItemType("ACCESS_CARD") &&
                     powerInv.childItem != null &&
                     outputSlot.childItem == null)
            {
                PowerHelper.DrawPowerSource(powerInv.childItem, powerUse);
                MachineHelper.OnMachineActioned(machine, itemInventoryModule);
                item.ModifyTag(DESEQUENCER_STATE_TAG, state => { state.Enable().SetString(STATE_DESEQUENCING); });
                // The target id is copied from the chip onto the machine at start, and
                // FinishDesequencer reads it from the machine rather than from the chip slot.
                string targetItemId = chipSlot.childItem.GetTagReadonly(DESEQUENCER_TARGET_ID_TAG).GetString();
                item.ModifyTag(DESEQUENCER_TARGET_ID_TAG, state => { state.Enable().SetString(targetItemId); });                

                // Progress is seeded from the chip, then advanced once so the starting cycle
                // counts as work.
                MachineProgressHelper.StartProgressTypeMachine(item, chipSlot.childItem);
                MachineProgressHelper.ContinueProgressTypeMachine(item);

                // Update machine and access card
                var (current, target) = MachineProgressHelper.GetProgress(item);
                Debug.Log("Current progress: " + current.ToString() + " Target progress: " + target.ToString());
                item.ModifyTag(DESEQUENCER_PROGRESS_TAG, state => { state.Enable().SetInt(current); });
                // The card is re-skinned, renamed and locked so it cannot be taken out while the
                // run is in progress.
                inputSlot.childItem.SetSpriteAndShape("Items/items_misc", "blank_card_wip");
                GeneralHelper.LockItem(inputSlot.childItem);
                inputSlot.childItem.shortDescription = LocHelper.GetLocalizedMechanic("mech_desequencer_progress", current, target);
                inputSlot.childItem.flavorText = "";
                inputSlot.childItem.name = LocHelper.GetLocalizedItem("item_modified_access_card_name");

                // If one step already reaches the target, the run finishes on the same cycle it
                // started.
                if (MachineProgressHelper.IsProgressTypeMachineFinished(item))
                {
                    FinishDesequencer(item, inputSlot, outputSlot);
                }
            }

        };

        // Only accept module tag to activate
        string[] moduleTag = { "MODULE_TYPE_UNIVERSAL", "MODULE_TYPE_ALARM" };
        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, moduleTag);
        // The grid accepts universal or alarm modules. On each add or remove, both the computed
        // and basic module effects are reapplied before the power usage is recomputed from the
        // updated tags.
        itemInventoryModule.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) =>
        {
            ModuleEffectHelper.OnAddedModuleToGrid(addedItem, machine, itemInventoryModule.childItems);
            if (addedItem.IsTag("MODULE_TAG"))
            {
                ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, machine);
                ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, machine);
            }
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);
        };
        itemInventoryModule.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) =>
        {
            ModuleEffectHelper.OnRemovedModuleFromGrid(addedItem, machine, itemInventoryModule.childItems);
            if (addedItem.IsTag("MODULE_TAG"))
            {
                ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, machine);
                ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, machine);
            }
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);
        };

        powerInv.onSlotAddItemEndFunc = (GameItem item, GameInventory parentInventory, SlotMarker slot) =>
        {
            // Shows the ready sprite only when the battery can supply the fixed 10 given to
            // InitMachinery, not the module-adjusted usage.
            if (powerInv.childItem != null && PowerHelper.CanDrawPowerSource(powerInv.childItem, 10))
            {
                machine.SetSpriteAndShape("Items/items_tool", "desequencer_r");
            }
            else
            {
                machine.SetSpriteAndShape("Items/items_tool", "desequencer");
            }
        };
        powerInv.onSlotRemoveItemEndFunc = (GameItem item, GameInventory parentInventory, SlotMarker slot) =>
        {
            machine.SetSpriteAndShape("Items/items_tool", "desequencer");
        };

        return machine;
    }

    /// <summary>
    /// Resets the state and progress, then adds a fresh item built from the stored target id to the
    /// output slot. It replaces the card's removal rule with one that always allows removal before
    /// destroying it, which lets the locked card go. It expects a card to be in the input slot.
    /// </summary>
    public static void FinishDesequencer(GameItem item, GameSlotInventory inputSlot, GameSlotInventory outputSlot)
    {
        item.ModifyTag(DESEQUENCER_STATE_TAG, state => { state.Enable().SetString(STATE_READY); });
        item.ModifyTag(DESEQUENCER_PROGRESS_TAG, state => { state.Enable().SetInt(0); });

        string targetItemId = item.GetTagReadonly(DESEQUENCER_TARGET_ID_TAG).GetString();
        GraphUtils.EmporiumTryAdd(outputSlot, DirectoryMaster.Item(targetItemId));

        inputSlot.childItem.mayInventoryRemoveItemFunc = (GameItem _, GameInventory _) => true;
        inputSlot.childItem.Destroy();
    }

    /// <summary>
    /// Writes nothing for items without the state tag; in the desequencing state it adds the
    /// current and target progress.
    /// </summary>
    public static void CreateMachineDesequencerTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(DESEQUENCER_STATE_TAG))
        {
            string machineState = item.GetTagReadonly(DESEQUENCER_STATE_TAG).GetString();
            if (machineState.Equals(STATE_DESEQUENCING))
            {
                var (current, target) = MachineProgressHelper.GetProgress(item);

                builder.Add(LocHelper.GetLocalizedMechanic("mech_desequencer_status_working"), RenderHandler.ColorPalette.LightCyan);
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_desequencer_status_progress", current, target), true, RenderHandler.ColorPalette.LightCyan);
            }
            else if (machineState.Equals(STATE_READY))
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_desequencer_status_ready"), true, RenderHandler.ColorPalette.LightCyan);
            }
        }
    }


    /// <summary>
    /// Builds the power, module, chip, input and output panels and returns their inventories in the
    /// order Desequencer destructures them.
    /// </summary>
    public static (PixelWindow, GameSlotInventory, GameGridInventory, GameSlotInventory, GameSlotInventory, GameSlotInventory) CreateMachineInventoryWindow(bool isDraggable = true, bool isCentered = true, int minWidth = 50)
    {
        var powerInv = new GameSlotInventory();
        var moduleGrid = new GameGridInventory("10000010001000001110000010001000001", 7);
        var chipSlot = new GameSlotInventory();
        var inputSlot = new GameSlotInventory();
        var outputSlot = new GameSlotInventory();
        var window = MachineHelper.CreateMachineryWindow(isDraggable, new MachineryPanel[] {
            MachineHelper.PowerPanel(powerInv),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_desequencer_label_module"), moduleGrid, "module"),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_desequencer_label_chip"), chipSlot, "chip"),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_desequencer_label_input"), inputSlot, "input"),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_desequencer_label_output"), outputSlot, "output"),
        });

        // SlotPriorityFunc
        inputSlot.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => {
            return 2;
        };
        outputSlot.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => {
            return 1;
        };

        return (window, powerInv, moduleGrid, chipSlot, inputSlot, outputSlot);
    }

    public static GameItem CreateNote()
    {
        // Starts from the generic postit item and replaces its name and text with localized
        // instructions.
        GameItem note = DirectoryMaster.Item("postit");
        note.name = LocHelper.GetLocalizedItem("item_desequencer_instruction_name");
        note.flavorText = LocHelper.GetLocalizedItem("item_desequencer_instruction_flavor");
        note.SetGameItemType("DOCUMENT");
        note.EnableTag("IMPORTANT_TAG");
        note.unitValue = 0;
        return note;
    }
}
