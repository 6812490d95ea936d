using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controller for the Evaporator item.
/// </summary>
public class MachineEvaporator {

    /// <summary>
    /// Prepares and returns a new evaporator item.
    /// </summary>
    /// <returns>A new evaporator item.</returns>
    public static GameItem Evaporator() {

        // Prepare window UI.
        var (machineWindow, itemInventoryBattery, itemInventoryModule, itemInventoryContainer, distillateSlot, itemInventoryNote) = CreateMachineInventoryWindow(8, 8, true, true, 5);
        // Create item.
        GameItem machine = ItemDirectory.CreateEmptyItem().SetContentWindow(machineWindow).SetSpriteAndShape("Items/items_tool2", "evaporator");
        machine.name = LocHelper.GetLocalizedItem("item_evaporator_name");
        machine.shortDescription = LocHelper.GetLocalizedItem("item_evaporator_desc");
        machine.unitValue = 300;
        machine.SetGameItemType("MACHINE");

        // We do not want players to put containers in here.
        machine.EnableTag("CONTAINER_TAG", false);
        machine.EnableTag("TURBO_BOOST_ELIGIBLE_TAG");

        // Defines how the machine sound is played.
        AudioHelper.InitMetalMachine(machine);

        // Container and distillate slots only accept owned liquid containers.
        SetupWaterSlot(itemInventoryContainer);
        SetupWaterSlot(distillateSlot);
        // Slot priority of the distillate slot.
        distillateSlot.slotPriorityFunc = (GameItem item, GameInventory _, SlotMarker _) => {
            // Both slots use the same filter, so this value and the container slot's value of 3
            // are all that set them apart.
            return 2;
        };
        // Slot priority of the container slot.
        itemInventoryContainer.slotPriorityFunc = (GameItem item, GameInventory _, SlotMarker _) => {
            return 3;
        };

        // Give a visual feedback when the container is added or removed.
        itemInventoryContainer.onSlotAddItemEndFunc = (GameItem item, GameInventory parentInventory, SlotMarker slot) => {
            machine.SetSpriteAndShape("Items/items_tool2", "evaporator_b");
        };
        itemInventoryContainer.onSlotRemoveItemEndFunc = (GameItem item, GameInventory parentInventory, SlotMarker slot) => {
            machine.SetSpriteAndShape("Items/items_tool2", "evaporator");
        };

        // Battery slot
        MachineHelper.SetupBatterySlot(itemInventoryBattery, machine);

        string[] moduleTag = { "MODULE_TYPE_UNIVERSAL", "MODULE_TYPE_EVAPORATOR" };
        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, moduleTag);
        itemInventoryModule.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            // The grid is updated before the tagged module's own effect is computed. Power usage
            // is recalculated last, so it reflects the new effects.
            ModuleEffectHelper.OnAddedModuleToGrid(addedItem, machine, itemInventoryModule.childItems);
            if (addedItem.IsTag("MODULE_TAG")) {
                ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, machine);
                ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, machine);
            }
            // Update power consumption.
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);
        };
        itemInventoryModule.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            // Mirrors the add handler, so removing a module undoes its effect and power usage is
            // recalculated.
            ModuleEffectHelper.OnRemovedModuleFromGrid(addedItem, machine, itemInventoryModule.childItems);
            if (addedItem.IsTag("MODULE_TAG")) {
                ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, machine);
                ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, machine);
            }
            // Update power consumption.
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);
        };

        // Only allows receive/output paper into here.
        itemInventoryNote.mayInventoryAddItemFunc = (GameItem item, GameInventory _) => {
            return item.identifier.Equals("postit");
        };
        itemInventoryNote.SetBackgroundFadeSprite("Items/items_tool", "postit", 0.5f, 0.5f);

        MachineryHelper.InitMachinery(machine, 6, false);
        machine.onCycleEndSlotItemFunc = (GameItem item, GameInventory parentInventory, SlotMarker slot) => {

            // Power draw if possible.
            int powerRequired = MachineryHelper.GetMachinePowerUsage(item);
            // Without a battery there is nothing to draw from, so the cycle does nothing.
            if (itemInventoryBattery.childItems.Count == 0) return;
            if (!CanEvaporateContainer(itemInventoryContainer.childItem)) return;
            // Power is drawn only after the battery and container checks pass, so a cycle with
            // nothing to evaporate costs nothing.
            if (!PowerHelper.DrawPowerSource(itemInventoryBattery.childItem, powerRequired)) return;

            // Determine how much to evaporate.
            int evaporateAmount = 300000;
            
            // Performance bonus increases the amount evaporated.
            int perfBonusPercentage = MachineryHelper.GetCurrentPerformanceBonus(machine);
            int qualityBonusPercentage = MachineryHelper.GetCurrentQualityBonus(machine);
            // Keeps the distillate between zero and the amount evaporated. A quality bonus of 25
            // turns 200000 evaporated into 50000 distilled.
            qualityBonusPercentage = Math.Clamp(qualityBonusPercentage, 0, 100);
            float modifier = 1f + perfBonusPercentage / 100f;
            // A performance bonus at or below -100 would make the modifier negative. Clamping it
            // to zero evaporates nothing instead. A bonus of 50 turns 300000 into 450000.
            if (modifier < 0) modifier = 0;
            evaporateAmount = (int)Math.Round(evaporateAmount * modifier);

            // Determine the amount of liquid that is evaporatable in the container.
            int totalEvaporableContainerContent = 0;
            foreach (Liquid l in Liquid.Liquids) {
                if (!l.isEvaporative) continue;
                // Only evaporative liquids count. Other liquids stay in the container and never
                // affect the split.
                totalEvaporableContainerContent += itemInventoryContainer.childItem.GetTagReadonly(Liquid.GetCurrentPartFromId(l.identifier)).GetInt();
            }
            // This should not happen as we perform the check before.
            if (totalEvaporableContainerContent <= 0) {
                // Reaching here means the container changed between the check and this point. The
                // cycle stops without changing anything.
                Debug.Log("DSERROR: CanEvaporateContainer() should not let this log happen.");
                return;
            }
            // Cap the evaporate amount.
            if (totalEvaporableContainerContent < evaporateAmount) {
                // Never remove more than the container holds. After this, the shares below add up
                // to exactly the evaporative content.
                evaporateAmount = totalEvaporableContainerContent;
            }

            // Evaporate the container contents proportionally.
            List<GameItem> machineModules = MachineHelper.GetModules(machine);
            // Any one recovery module in the machine is enough to switch it on.
            bool hasAlcoholRecoveryModule = false;
            foreach (GameItem module in machineModules) {
                if (module.identifier.Equals("evaporator_module_solvent_recovery")) {
                    hasAlcoholRecoveryModule = true;
                }
            }
            
            int evaporatedAmount = 0;
            int payAttentionLeft = 0;
            foreach (Liquid l in Liquid.Liquids) {
                if (!l.isEvaporative) continue;
                if (itemInventoryContainer.childItem.GetTagReadonly(Liquid.GetCurrentPartFromId(l.identifier)).GetInt() <= 0) continue;
                // Counts only the evaporative liquids actually present, so the loop below can tell
                // which one is last and hand it the remainder.
                payAttentionLeft++;
            }
            foreach (Liquid l in Liquid.Liquids) {
                if (!l.isEvaporative) continue;
                int curAmount = itemInventoryContainer.childItem.GetTagReadonly(Liquid.GetCurrentPartFromId(l.identifier)).GetInt();
                if (curAmount <= 0) continue;
                // Decrement so we can monitor how much is left.
                payAttentionLeft--;

                // If this is the last one to care about, then go for the rest.
                int expectedEvaporated = payAttentionLeft == 0 ? (evaporateAmount - evaporatedAmount) : (int)((evaporateAmount * (long)curAmount) / totalEvaporableContainerContent);
                // Every liquid but the last gets its floored share, and the last takes whatever
                // remains so the total removed equals evaporateAmount. For example, 300000 to
                // remove from 400000 and 200000 gives 200000 and 100000. Rounding can give the
                // last liquid a few units more than it holds, which the clamp trims off.
                expectedEvaporated = Math.Clamp(expectedEvaporated, 0, curAmount);
                evaporatedAmount += expectedEvaporated;
                int newAmount = curAmount - expectedEvaporated;
                itemInventoryContainer.childItem.ModifyTag(Liquid.GetCurrentPartFromId(l.identifier), (TagState state) => {
                    state.Enable().SetInt(newAmount);
                });

                // Distillate generation time.
                int distilled = (int)Math.Round(expectedEvaporated * (qualityBonusPercentage / 100d));
                // With the recovery module, only alcohol produces distillate. Other liquids still
                // evaporate from the container but are not recovered.
                if (hasAlcoholRecoveryModule && !l.IsLiquid("alcohol")) distilled = 0;
                // Without a container in the distillate slot, the recovered liquid is discarded
                // while the source container is still drained.
                if (distilled > 0 && distillateSlot.childItem != null) {
                    int alreadyHas = distillateSlot.childItem.GetTagReadonly(Liquid.GetCurrentPartFromId(l.identifier)).GetInt();
                    WaterHelper.AddLiquid(distillateSlot.childItem, l.identifier, distilled);
                    WaterFeatureHelper.OnLiquidChanged(distillateSlot.childItem, true);
                }
            }
            // The evaporated container is refreshed once, after all liquids have been reduced.
            WaterFeatureHelper.OnLiquidContainerPourOutOf(itemInventoryContainer.childItem);
            SpriteHelper.UpdateWaterContainerSprite(itemInventoryContainer.childItem);

            // Machine success flash and update power consumption.
            MachineHelper.OnMachineActioned(machine, itemInventoryModule);
        };
        return machine;
    }

    private static void SetupWaterSlot(GameSlotInventory waterSlot) {
        waterSlot.mayInventoryAddItemFunc = (GameItem item, GameInventory _) => {
            // Only owned liquid containers are accepted, which keeps the cycle's container reads
            // to items that carry liquid tags.
            return GeneralHelper.IsItemOwned(item) && item.IsTag("LIQUID_CONTAINER_TAG");
        };
        waterSlot.SetBackgroundFadeSprite("Items/water_container4", "xl", 0.5f, 0.5f);
    }

    /// <summary>
    /// Prepares and returns an important note that would help the player to use the evaporator.
    /// </summary>
    /// <returns>A new note about evaporator instructions.</returns>
    public static GameItem CreateNote() {
        GameItem newItem = DirectoryMaster.Item("postit");
        newItem.name = LocHelper.GetLocalizedItem("item_evaporator_instruction_name");
        newItem.flavorText = LocHelper.GetLocalizedItem("item_evaporator_instruction_flavor");
        newItem.SetGameItemType("DOCUMENT");
        newItem.EnableTag("IMPORTANT_TAG");
        // The note is given no sale value.
        newItem.unitValue = 0;
        return newItem;
    }

    /// <summary>
    /// Returns if the container is usable for evaporation, returns false if it is empty or not acceptable.
    /// </summary>
    public static bool CanEvaporateContainer(GameItem container) {
        // A missing or empty container is rejected before its liquids are read.
        if (container == null) return false;
        if (WaterHelper.IsEmpty(container)) return false;
        int totalEvaporableContainerContent = 0;
        foreach (Liquid l in Liquid.Liquids) {
            if (!l.isEvaporative) continue;
            totalEvaporableContainerContent += container.GetTagReadonly(Liquid.GetCurrentPartFromId(l.identifier)).GetInt();
        }
        // A container holding only non-evaporative liquids is rejected, so the cycle never spends
        // power on it.
        return totalEvaporableContainerContent > 0;
    }

    /// <summary>
    /// Returns a new inventory and its slots.
    /// </summary>
    public static (PixelWindow, GameSlotInventory, GameGridInventory, GameSlotInventory, GameSlotInventory, GameSlotInventory)
        CreateMachineInventoryWindow(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth = 5)
    {
        // Prepare essential slots.
        GameSlotInventory powerSource = new GameSlotInventory();
        // The module grid is 4 by 4.
        GameGridInventory moduleSlot = new GameGridInventory(4, 4);
        GameSlotInventory itemInventoryContainer = new GameSlotInventory();
        GameSlotInventory distillateSlot = new GameSlotInventory();
        GameSlotInventory itemInventoryNote = new GameSlotInventory();

        // Assign to window.
        return (
            MachineHelper.CreateMachineryWindow(isDraggable, new MachineryPanel[] {
                MachineHelper.PowerPanel(powerSource),
                MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_evaporator_label_module"), moduleSlot, "module", true),
                MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_evaporator_label_container"), itemInventoryContainer, "container", true),
                MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_evaporator_label_distillate"), distillateSlot, "distillate", true),
                MachineHelper.NotePanel(itemInventoryNote),
            }),
            powerSource,
            moduleSlot,
            itemInventoryContainer,
            distillateSlot,
            itemInventoryNote
        );
    }
}
