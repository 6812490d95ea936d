/*
 * Builds the hydroponic machine item, whose window has battery, module, water, seed, output and
 * note panels, along with the per-cycle logic that grows the seed in the seed slot. The panel
 * order fixes the body storage indices 2, 3 and 4 that GetWaterSlot, GetInputSlot and
 * GetOutputSlot read; these equal the COL_ constants. At each cycle end the handler checks for a
 * seed, power and water. It then either starts growing from STATE_READY or continues in
 * STATE_WORKING, drawing cycle power each time, and hands the growth itself to HydroponicHelper.
 * The sprite and plant overlay follow the machine state, and the seed slot refuses removal while
 * the machine is working.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MachineHydroponic
{
    public const int BASE_PROCESSING_SPEED = 8;

    public const int BASE_POWER_USAGE = 8;

    /// <summary>
    /// Marks an item as this machine; the seed slot's removal check and the tooltip both test for
    /// this tag.
    /// </summary>
    public const string HYDROPONIC_MACHINE_TAG = "HYDROPONIC_MACHINE_TAG";

    public const string ATLAS = "Items/items_hydroponic_plant";

    /// <summary>
    /// Column indices of the window panels, in the order they are passed to CreateMachineryWindow.
    /// </summary>
    private const int COL_BATTERY = 0;

    private const int COL_MODULE = 1;

    private const int COL_WATER = 2;

    private const int COL_SEED = 3;

    private const int COL_OUTPUT = 4;

    private const int COL_NOTE = 5;

    public static GameItem Hydroponic()
    {
        var (itemWindow, batterySlot, moduleGrid, waterSlot, inputSlot, outputGrid, manualSlot) = CreateMachineInventoryWindow();
        SetupInputSlot(inputSlot);
        SetupWaterSlot(waterSlot);
        SetupOutputGrid(outputGrid);
        MachineHelper.SetupManualSlot(manualSlot);
        GameItem hydroponic = ItemDirectory.CreateEmptyItem().SetContentWindow(itemWindow).SetSpriteAndShape("Items/items_hydroponic_plant", "hydroponic");
        hydroponic.name = LocHelper.GetLocalizedItem("item_hydroponic_name");
        hydroponic.shortDescription = LocHelper.GetLocalizedItem("item_hydroponic_desc");
        hydroponic.flavorText = "";
        hydroponic.unitValue = 300L;
        hydroponic.EnableTag("CONTAINER_TAG", enableNetworking: false);
        hydroponic.EnableTag("manufacture", enableNetworking: false);
        hydroponic.EnableTag("HYDROPONIC_MACHINE_TAG", enableNetworking: false);
        hydroponic.EnableTag("STANDARD_MACHINE_TAG", enableNetworking: false);
        MachineHelper.SetupBatterySlot(batterySlot, hydroponic);
        MachineryHelper.InitMachinery(hydroponic, 8, isTogglable: false);
        // Registers the item as a progress-type machine; its states and progress drive the cycle
        // handler and the tooltip.
        MachineProgressHelper.InitProgressTypeMachine(hydroponic, 8, useDefaultTooltip: false);
        hydroponic.ModifyTag("MACHINE_PERFORMANCE_RATIO_INT", delegate(TagState state)
        {
            state.Enable().SetInt(2);
        });
        hydroponic.ModifyTag("MACHINE_QUALITY_RATIO_INT", delegate(TagState state)
        {
            state.Enable().SetInt(2);
        });
        // The module bay accepts universal and hydroponic module types.
        MachineHelper.SetupModuleBay(moduleGrid, hydroponic, null, "MODULE_TYPE_UNIVERSAL", "MODULE_TYPE_HYDROPONIC");
        // The order of checks matters: a missing seed is handled first, then power and water, and
        // only then the state. As a result, power is drawn only when a seed, power and enough
        // water are all present.
        hydroponic.onCycleEndSlotItemFunc = delegate(GameItem item, GameInventory parentInventory, SlotMarker slot)
        {
            GameItem childItem = inputSlot.childItem;
            string machineState = MachineProgressHelper.GetMachineState(item);
            if (childItem == null)
            {
                // A seed that is gone while the machine is working ends the run and unlocks the
                // module grid.
                if (machineState.Equals("STATE_WORKING"))
                {
                    MachineProgressHelper.FinishProgressTypeMachine(item);
                    MachineHelper.UnlockModuleInv(item);
                }
                UpdateSprite(item);
            }
            else if (!MachineHelper.CanPower(item, batterySlot) || !CanWater(item))
            {
                UpdateSprite(item);
            }
            else if (machineState.Equals("STATE_READY"))
            {
                // Starting draws power, hands the seed to the helper, prefixes its name and grows
                // one cycle at once, so the starting cycle already counts toward progress.
                MachineHelper.TryDrawCyclePower(item, batterySlot);
                HydroponicHelper.StartGrowing(childItem, item);
                childItem.name = LocHelper.GetLocalizedMechanic("mech_hydroponic_growing_prefix", childItem.name);
                GrowOneCycle(item, childItem, moduleGrid);
                UpdateSprite(item);
            }
            else if (machineState.Equals("STATE_WORKING"))
            {
                // Continuing repeats the same draw-and-grow step on every cycle.
                MachineHelper.TryDrawCyclePower(item, batterySlot);
                GrowOneCycle(item, childItem, moduleGrid);
                UpdateSprite(item);
            }
            else
            {
                // Any other state only refreshes the sprite.
                UpdateSprite(item);
            }
        };
        // Overlay on the machine sprite: while the machine is working with a seed, it shows the
        // plant sprite named after the harvest item plus _p. That sprite is swapped for _p2 when a
        // perennial is ripening and the _p2 sprite loads. In any other case the list stays empty.
        hydroponic.getItemSpriteModifierForItemFunc = delegate(GameItem self)
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            if (MachineProgressHelper.GetMachineState(self).Equals("STATE_WORKING"))
            {
                GameItem childItem2 = GetInputSlot(self).childItem;
                if (childItem2 != null)
                {
                    string harvestItemId = HydroponicHelper.GetHarvestItemId(childItem2);
                    Sprite sprite = RenderHandler.LoadFromAtlas("Items/items_hydroponic_plant", harvestItemId + "_p");
                    if (HydroponicHelper.IsPerennial(childItem2) && HydroponicHelper.IsRipening(childItem2))
                    {
                        Sprite sprite2 = RenderHandler.TryLoadFromAtlas("Items/items_hydroponic_plant", harvestItemId + "_p2");
                        if (sprite2 != null)
                        {
                            sprite = sprite2;
                        }
                    }
                    list.Add(new ItemSpriteModifier(sprite, new Vector2(0f, 0f), 0, isFlipped: false, 0, haveMask: false, Color.white));
                }
            }
            return list;
        };
        // Sets the initial sprite before the item is returned.
        UpdateSprite(hydroponic);
        return hydroponic;
    }

    /// <summary>
    /// One growth step: advances progress, grows the seed by the machine's
    /// CURRENT_PROCESSING_SPEED_TAG value, then lets the module logic react through
    /// OnMachineActioned.
    /// </summary>
    private static void GrowOneCycle(GameItem machine, GameItem seed, GameGridInventory moduleGrid)
    {
        MachineProgressHelper.ContinueProgressTypeMachine(machine);
        int @int = machine.GetTagReadonly("CURRENT_PROCESSING_SPEED_TAG").GetInt();
        HydroponicHelper.ContinueGrowing(seed, @int, machine);
        MachineHelper.OnMachineActioned(machine, moduleGrid);
    }

    /// <summary>
    /// Body storage index 2 is the water panel.
    /// </summary>
    public static GameSlotInventory GetWaterSlot(GameItem hydroponic)
    {
        return (GameSlotInventory)MachineHelper.GetBodyStorage(hydroponic, 2);
    }

    public static GameItem GetWaterSlotItem(GameItem hydroponic)
    {
        return GetWaterSlot(hydroponic).childItem;
    }

    /// <summary>
    /// Body storage index 3 is the seed panel.
    /// </summary>
    public static GameSlotInventory GetInputSlot(GameItem hydroponic)
    {
        return (GameSlotInventory)MachineHelper.GetBodyStorage(hydroponic, 3);
    }

    /// <summary>
    /// Body storage index 4 is the output grid.
    /// </summary>
    public static GameGridInventory GetOutputSlot(GameItem hydroponic)
    {
        return (GameGridInventory)MachineHelper.GetBodyStorage(hydroponic, 4);
    }

    private static bool IsSeedInSlot(GameItem hydroponic)
    {
        return GetInputSlot(hydroponic).childItem != null;
    }

    /// <summary>
    /// Shows the lit sprite only when the machine is working, powered and watered, and shows
    /// hydroponic_off otherwise; Validate follows the shape change.
    /// </summary>
    private static void UpdateSprite(GameItem hydroponic)
    {
        bool num = MachineProgressHelper.GetMachineState(hydroponic).Equals("STATE_WORKING") && MachineHelper.CanPower(hydroponic) && CanWater(hydroponic);
        hydroponic.SetSpriteAndShape("Items/items_hydroponic_plant", num ? "hydroponic" : "hydroponic_off");
        hydroponic.Validate();
    }

    /// <summary>
    /// True only with both a seed and a container whose current capacity in ml reaches the seed's
    /// per-cycle use; for example, a use of 50 with 40 ml left gives false.
    /// </summary>
    private static bool CanWater(GameItem hydroponic)
    {
        GameItem waterSlotItem = GetWaterSlotItem(hydroponic);
        GameItem childItem = GetInputSlot(hydroponic).childItem;
        if (childItem == null || waterSlotItem == null)
        {
            return false;
        }
        return WaterHelper.GetCurrentCapacityML(waterSlotItem) >= HydroponicHelper.GetWaterUsePerCycle(childItem);
    }

    /// <summary>
    /// Removes one cycle's water from the container when both a seed and a container are present;
    /// it does not check how much is left.
    /// </summary>
    public static void HandleWaterConsumption(GameItem hydroponic)
    {
        GameItem waterSlotItem = GetWaterSlotItem(hydroponic);
        GameItem childItem = GetInputSlot(hydroponic).childItem;
        if (childItem != null && waterSlotItem != null)
        {
            WaterHelper.RemoveMl(waterSlotItem, HydroponicHelper.GetWaterUsePerCycle(childItem));
        }
    }

    /// <summary>
    /// Status text in priority order: both power and water missing, no power, no water, then for
    /// STATE_READY either awaiting seed or starting, and otherwise growing.
    /// </summary>
    public static string GetGrowStatus(GameItem hydroponic)
    {
        bool flag = MachineHelper.CanPower(hydroponic);
        bool num = CanWater(hydroponic);
        if (!flag && !num)
        {
            return LocHelper.GetLocalizedMechanic("mech_hydroponic_status_no_water_power");
        }
        if (!flag)
        {
            return LocHelper.GetLocalizedMechanic("mech_hydroponic_status_no_power");
        }
        if (!num)
        {
            return LocHelper.GetLocalizedMechanic("mech_hydroponic_status_no_water");
        }
        if (MachineProgressHelper.GetMachineState(hydroponic).Equals("STATE_READY"))
        {
            if (!IsSeedInSlot(hydroponic))
            {
                return LocHelper.GetLocalizedMechanic("mech_hydroponic_status_awaiting_seed");
            }
            return LocHelper.GetLocalizedMechanic("mech_hydroponic_status_starting");
        }
        return LocHelper.GetLocalizedMechanic("mech_hydroponic_status_growing");
    }

    private static void SetupInputSlot(GameSlotInventory inputSlot)
    {
        // Only owned seeds that are not themselves containers are accepted.
        inputSlot.mayInventoryAddItemFunc = (GameItem item, GameInventory _) => GeneralHelper.IsItemOwned(item) && item.IsTag("SEED") && !item.IsTag("CONTAINER_TAG");
        inputSlot.SetBackgroundFadeSprite("Items/items_hydroponic_plant", "nutrifruit_seed");
        // Removal is blocked only while the owning hydroponic machine is working; in any other
        // inventory or state the seed may be taken out.
        inputSlot.mayInventoryRemoveItemFunc = delegate(GameItem item, GameInventory gameInv)
        {
            GameItem parentItem = gameInv.GetParentItem();
            return !(parentItem == null || !parentItem.IsTag("HYDROPONIC_MACHINE_TAG")) ? (!MachineProgressHelper.GetMachineState(parentItem).Equals("STATE_WORKING")) : true;
        };
    }

    private static void SetupWaterSlot(GameSlotInventory waterSlot)
    {
        waterSlot.mayInventoryAddItemFunc = (GameItem item, GameInventory _) => GeneralHelper.IsItemOwned(item) && item.IsTag("LIQUID_CONTAINER_TAG");
        waterSlot.SetBackgroundFadeSprite("Items/water_container4", "xl");
    }

    private static void SetupOutputGrid(GameGridInventory outputGrid)
    {
        // The output grid refuses every item through this check.
        outputGrid.mayInventoryAddItemFunc = (GameItem _, GameInventory _) => false;
    }

    /// <summary>
    /// Creates the six inventories and the window; the returned names map to the battery, module
    /// grid, water, seed, output and note slots.
    /// </summary>
    public static (PixelWindow window, GameSlotInventory batt, GameGridInventory moduleInv, GameSlotInventory fluidCont, GameSlotInventory inputSlot, GameGridInventory grid, GameSlotInventory manual) CreateMachineInventoryWindow(bool isDraggable = true, bool isCentered = true)
    {
        GameSlotInventory gameSlotInventory = new GameSlotInventory();
        GameGridInventory gameGridInventory = new GameGridInventory("10000010001000001110000010001000001", 7);
        GameSlotInventory gameSlotInventory2 = new GameSlotInventory();
        GameSlotInventory gameSlotInventory3 = new GameSlotInventory();
        GameGridInventory gameGridInventory2 = new GameGridInventory(9, 6);
        GameSlotInventory gameSlotInventory4 = new GameSlotInventory();
        // The seed, water and battery slots all get priority 2.
        gameSlotInventory3.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 2;
        gameSlotInventory2.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 2;
        gameSlotInventory.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 2;
        // The panel order here must match the indices that the slot getters pass to
        // GetBodyStorage.
        return (window: MachineHelper.CreateMachineryWindow(isDraggable, MachineHelper.PowerPanel(gameSlotInventory), MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_hydroponic_label_module"), gameGridInventory, "module", styleInventories: true), MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_hydroponic_label_water"), gameSlotInventory2, "water", styleInventories: true), MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_hydroponic_label_seed"), gameSlotInventory3, "seed", styleInventories: true), MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_hydroponic_label_output"), gameGridInventory2, "output", styleInventories: true), MachineHelper.NotePanel(gameSlotInventory4)), batt: gameSlotInventory, moduleInv: gameGridInventory, fluidCont: gameSlotInventory2, inputSlot: gameSlotInventory3, grid: gameGridInventory2, manual: gameSlotInventory4);
    }

    /// <summary>
    /// Builds the instruction manual item and adds a localized short description to what
    /// CreateManual sets.
    /// </summary>
    public static GameItem CreateNote()
    {
        GameItem gameItem = MachineHelper.CreateManual("item_hydroponic_instruction_name", "item_hydroponic_instruction_flavor");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_hydroponic_instruction_short");
        return gameItem;
    }

    /// <summary>
    /// Writes a tooltip only for items with the machine tag. A working machine shows its status, a
    /// progress bar and a count; any other state shows the ready line.
    /// </summary>
    public static void CreateMachineTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!item.IsTag("HYDROPONIC_MACHINE_TAG"))
        {
            return;
        }
        if (MachineProgressHelper.GetMachineState(item).Equals("STATE_WORKING"))
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_hydroponic_tooltip_status", GetGrowStatus(item)), ignoreEmpty: true, RenderHandler.ColorPalette.LightGreen);
            var (num, num2) = MachineProgressHelper.GetProgress(item);
            // Max(1, total) avoids division by zero when the total is 0; progress 4 of 10 draws
            // 0.4.
            builder.AddProgressBar(num / (float)Mathf.Max(1, num2), 10, RenderHandler.ColorPalette.LightGreen, RenderHandler.ColorPalette.VeryDarkGreen);
            builder.AddLine(num + "/" + num2, ignoreEmpty: true, RenderHandler.ColorPalette.LightGreen);
        }
        else
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_hydroponic_tooltip_ready"), ignoreEmpty: true, RenderHandler.ColorPalette.LightCyan);
        }
    }
}
