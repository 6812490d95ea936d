/*
 * Builds a moisture farm machine item and computes what it produces. MoistureFarm puts the item
 * together around a window with battery, module-grid, liquid-container and note inventories. It
 * wires callbacks so module changes recompute effects and power use, slot changes swap the sprite,
 * and each machine cycle draws power and pours water into the container. Volume is the base output
 * scaled by the performance bonus, then divided down by shared air. Shared air is the number of
 * owned farms able to run, held in static caches that the cycle and the tooltip refresh on their
 * own timers. The quality bonus picks one of six water grades, and Fill turns that grade into
 * liquid through a temporary jug.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MachineMoistureFarm {
    /// <summary>
    /// Each running farm beyond the first adds this to the divisor of per-farm output.
    /// </summary>
    public const float SHARED_AIR_PENALTY = 0.25f;
    /// <summary>
    /// GetOutputVolume multiplies this by 1000 before applying the bonus, and the tooltip divides
    /// the result back by 1000 for display.
    /// </summary>
    public const int BASE_OUTPUT_ML = 850;

    private const string BUNDLE_ID = "Items/items_tool";
    /// <summary>
    /// Given to GameGridInventory together with MODULE_GRID_ROW_WIDTH to shape the module grid.
    /// </summary>
    private const string MODULE_GRID_MASK = "10000010001000001110000010001000001";
    private const int MODULE_GRID_ROW_WIDTH = 7;

    /// <summary>
    /// Grade names returned by GetOutputQuality and matched by Fill and GetOutputQualityDisplay;
    /// Fill throws on any other string.
    /// </summary>
    private const string QUALITY_GUTTERFLOW = "Gutterflow";
    private const string QUALITY_RUSTWATER = "Rustwater";
    private const string QUALITY_GHOSTWATER = "Ghostwater";
    private const string QUALITY_BASEWATER = "Basewater";
    private const string QUALITY_HIGH_QUALITY_WATER = "High Quality Water";
    private const string QUALITY_PURE_WATER = "Pure Water";

    /// <summary>
    /// Static cache for GetRunningFarmCountTonight, shared by every farm; a negative time forces
    /// the first call to count.
    /// </summary>
    private static int runningCountDay = -1;
    private static int runningCountTonight = 1;
    private static float runningCountTime = -1f;
    /// <summary>
    /// Separate, shorter-lived cache used only by the tooltip path through GetSharingFarmCount.
    /// </summary>
    private static float tooltipCountTime = -1f;
    private static int tooltipCount = 1;

    private const float TOOLTIP_COUNT_CACHE_SECONDS = 0.5f;
    private const float NIGHT_COUNT_WINDOW_SECONDS = 10f;

    public static GameItem MoistureFarm() {
        var (window, powerInv, itemInventoryModule, bottleInv, noteInv) = CreateMachineInventoryWindow();

        // The container slot takes only owned items tagged LIQUID_CONTAINER_TAG.
        bottleInv.mayInventoryAddItemFunc = delegate (GameItem item, GameInventory _) {
            return GeneralHelper.IsItemOwned(item) && item.IsTag("LIQUID_CONTAINER_TAG");
        };
        bottleInv.SetBackgroundFadeSprite("Items/water_container4", "xl", 0.5f, 0.5f);
        // The note slot takes only items whose identifier is postit.
        noteInv.mayInventoryAddItemFunc = delegate (GameItem item, GameInventory _) {
            return item.identifier.Equals("postit");
        };
        noteInv.SetBackgroundFadeSprite(BUNDLE_ID, "postit", 0.5f, 0.5f);

        var machine = ItemDirectory.CreateEmptyItem();
        machine.SetContentWindow(window);
        machine.SetSpriteAndShape(BUNDLE_ID, "moisture_farm");
        machine.name           = LocHelper.GetLocalizedItem("item_moisture_farm_name");
        machine.flavorText     = LocHelper.GetLocalizedItem("item_moisture_farm_flavor");
        machine.shortDescription =
            LocHelper.GetLocalizedItem("item_moisture_farm_desc")
            + "\n" + LocHelper.GetLocalizedItem("item_moisture_farm_desc_shared_air");
        machine.unitValue      = 350L;
        MachineHelper.SetupBatterySlot(powerInv, machine);
        machine.EnableTag("CONTAINER_TAG",          false);
        machine.EnableTag("manufacture",            false);
        machine.EnableTag("STANDARD_MACHINE_TAG",   false);
        machine.SetGameItemType("MACHINE");
        MachineryHelper.InitMachinery(machine, 6, false);

        string[] tags = { "MODULE_TYPE_UNIVERSAL" };
        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, tags);
        // After a module lands in the grid, the grid-level effect is updated first, then
        // MODULE_TAG items have their effect computed and applied, and power usage is recalculated
        // last so it reflects the new module set.
        itemInventoryModule.onSlotAddItemEndFunc = delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) {
            ModuleEffectHelper.OnAddedModuleToGrid(addedItem, machine, itemInventoryModule.childItems);
            if (addedItem.IsTag("MODULE_TAG")) {
                ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, machine);
                ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, machine);
            }

            MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);
        };
        // Mirrors the add callback; the parameter named addedItem holds the item that was removed.
        itemInventoryModule.onSlotRemoveItemEndFunc = delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) {
            ModuleEffectHelper.OnRemovedModuleFromGrid(addedItem, machine, itemInventoryModule.childItems);
            if (addedItem.IsTag("MODULE_TAG")) {
                ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, machine);
                ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, machine);
            }

            MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);
        };
        // Ends quietly when there is no container, the container is full, or the battery cannot
        // cover the usage, so no power is drawn for a cycle that could fill nothing.
        machine.onCycleEndSlotItemFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            if (bottleInv.childItem == null || WaterHelper.GetFreeCapacity(bottleInv.childItem) == 0) {
                return;
            }

            var machinePowerUsage = MachineryHelper.GetMachinePowerUsage(item);
            if (powerInv.childItem == null || !PowerHelper.CanDrawPowerSource(powerInv.childItem, machinePowerUsage)) {
                return;
            }

            // Counted before power is drawn, so a fresh count still sees this farm's battery as
            // able to pay.
            var runningFarms = GetRunningFarmCountTonight();

            PowerHelper.DrawPowerSource(powerInv.childItem, machinePowerUsage);
            // Example with two running farms and no bonus: 850000 / 1.25 = 680000.
            var sharedVolume = ApplySharedAir(GetOutputVolume(machine), runningFarms);
            Fill(GetOutputQuality(item), bottleInv.childItem, sharedVolume);
            MachineHelper.OnMachineActioned(machine, itemInventoryModule);
        };

        // Battery changes always reset to the plain sprite, whatever the container slot holds.
        powerInv.onSlotAddItemEndFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            machine.SetSpriteAndShape(BUNDLE_ID, "moisture_farm");
        };
        powerInv.onSlotRemoveItemEndFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            machine.SetSpriteAndShape(BUNDLE_ID, "moisture_farm");
        };
        // The _w sprite is shown only while a battery is present when the container slot changes.
        bottleInv.onSlotAddItemEndFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            if (powerInv.childItem != null) {
                machine.SetSpriteAndShape(BUNDLE_ID, "moisture_farm_w");
                return;
            }
            machine.SetSpriteAndShape(BUNDLE_ID, "moisture_farm");
        };
        bottleInv.onSlotRemoveItemEndFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            if (powerInv.childItem != null) {
                machine.SetSpriteAndShape(BUNDLE_ID, "moisture_farm_w");
                return;
            }
            machine.SetSpriteAndShape(BUNDLE_ID, "moisture_farm");
        };

        return machine;
    }

    // Each running farm cuts per-farm output.
    // 100% for 1 farm, 80% for 2, 67% for 3, 57% for 4, 50% for 5, etc.
    public static int GetSharedAirPercent(int runningFarms) {
        // Zero or negative counts are treated as one farm, giving 100.
        var farms = Math.Max(1, runningFarms);
        return Mathf.RoundToInt(100f / (1f + SHARED_AIR_PENALTY * (farms - 1)));
    }

    /// <summary>
    /// Divides the volume directly rather than applying the rounded percent, so results can differ:
    /// 850000 with three farms gives 566667, while 67% would give 569500.
    /// </summary>
    public static int ApplySharedAir(int volume, int runningFarms) {
        var farms = Math.Max(1, runningFarms);
        return Mathf.RoundToInt(volume / (1f + SHARED_AIR_PENALTY * (farms - 1)));
    }

    /// <summary>
    /// A farm counts as able to run only if it is an owned, unbroken moisture_farm with a content
    /// window, a battery that can pay its current power usage, and a container with free space.
    /// </summary>
    public static bool CanRunTonight(GameItem farm) {
        if (farm == null || !farm.identifier.Equals("moisture_farm")) {
            return false;
        }

        if (farm.IsTag("BROKEN_MACHINE_TAG")) {
            return false;
        }

        if (!GeneralHelper.IsItemOwned(farm) || farm.contentWindow == null) {
            return false;
        }

        var battery = MachineHelper.GetBatterySlot(farm)?.childItem;
        if (battery == null || !PowerHelper.CanDrawPowerSource(battery, MachineryHelper.GetMachinePowerUsage(farm))) {
            return false;
        }

        // Slot 2 is read as the liquid container; a missing slot or an empty slot both yield null.
        var container = (MachineHelper.GetSlot(farm, 2) as GameSlotInventory)?.childItem;

        return container != null && WaterHelper.GetFreeCapacity(container) > 0;
    }

    public static int CountRunningFarms() {
        // Skips items that GetAllOwnedItems returns more than once, so a farm listed twice is
        // counted once.
        var checkedItems = new HashSet<GameItem>();
        var count = 0;

        foreach (var item in EmporiumEntry.Instance.GetAllOwnedItems()) {
            if (!checkedItems.Add(item)) {
                continue;
            }

            if (CanRunTonight(item)) {
                count++;
            }
        }

        return count;
    }

    private static int GetRunningFarmCountTonight() {
        var dayCounter = StoreStation.Instance.dayCounter;

        // Recounts when the store day changes, on the first call, or once more than ten seconds
        // have passed; otherwise every farm cycling in that window reuses the same count.
        if (runningCountDay != dayCounter || runningCountTime < 0f || Time.unscaledTime - runningCountTime > NIGHT_COUNT_WINDOW_SECONDS) {
            runningCountDay = dayCounter;
            runningCountTime = Time.unscaledTime;
            // Held at least at one, so a night where no farm qualifies still divides by 1.
            runningCountTonight = Math.Max(1, CountRunningFarms());
        }

        return runningCountTonight;
    }

    public static int GetSharingFarmCount(GameItem farm) {
        // Refreshes at most every half second, independent of the day counter.
        if (Time.unscaledTime - tooltipCountTime > TOOLTIP_COUNT_CACHE_SECONDS || tooltipCountTime < 0f) {
            tooltipCount = CountRunningFarms();
            tooltipCountTime = Time.unscaledTime;
        }

        // A farm that can run is already inside the count; one that cannot is shown the count it
        // would join, so two running farms plus this idle one gives 3.
        return CanRunTonight(farm)
            ? Math.Max(1, tooltipCount)
            : tooltipCount + 1;
    }

    public static int GetOutputVolume(GameItem gameItem) {
        var performanceBonusPercent = MachineryHelper.GetCurrentPerformanceBonus(gameItem);
        // Example with a performance bonus of 20: 850 * 1000 * 120 / 100 = 1020000; a bonus below
        // -100 yields 0 through Math.Max.
        return Math.Max((BASE_OUTPUT_ML * 1000 * (100 + performanceBonusPercent)) / 100, 0);
    }

    public static string GetOutputQuality(GameItem gameItem) {
        // The bonus is shifted by 50 and sorted into bands of 50: bonus 0 gives 50 and Ghostwater,
        // bonus 100 gives 150 and High Quality Water, 150 or more reaches Pure Water.
        var qualityValue = MachineryHelper.GetCurrentQualityBonus(gameItem) + 50;
        if (qualityValue < 0) {
            return QUALITY_GUTTERFLOW;
        }

        if (qualityValue < 50) {
            return QUALITY_RUSTWATER;
        }

        if (qualityValue < 100) {
            return QUALITY_GHOSTWATER;
        }

        if (qualityValue < 150) {
            return QUALITY_BASEWATER;
        }

        if (qualityValue < 200) {
            return QUALITY_HIGH_QUALITY_WATER;
        }

        return QUALITY_PURE_WATER;
    }

    public static string GetOutputQualityDisplay(GameItem gameItem) {
        // The default arm serves Pure Water, the only grade without its own case.
        switch (GetOutputQuality(gameItem)) {
            case QUALITY_GUTTERFLOW:
                return LocHelper.GetLocalizedMechanic("mech_condition_gutterflow");
            case QUALITY_RUSTWATER:
                return LocHelper.GetLocalizedMechanic("mech_condition_rustwater");
            case QUALITY_GHOSTWATER:
                return LocHelper.GetLocalizedMechanic("mech_condition_ghostwater");
            case QUALITY_BASEWATER:
                return LocHelper.GetLocalizedMechanic("mech_condition_basewater");
            case QUALITY_HIGH_QUALITY_WATER:
                return LocHelper.GetLocalizedMechanic("mech_condition_high_quality_water");
            default:
                return LocHelper.GetLocalizedMechanic("mech_condition_pure_water");
        }
    }

    public static void Fill(
        string quality,
        GameItem container,
        int volume
    ) {
        // A temporary jug acts as the liquid source; its capacity is raised when the volume is
        // larger, so the whole volume can be added to it before transfer.
        var tagDataSource = ItemSpawner.Spawn("water_jug");
        if (volume > tagDataSource.GetTagReadonly("LIQUID_CONTAINER_CAPACITY").GetInt()) {
            tagDataSource.ModifyTag("LIQUID_CONTAINER_CAPACITY", delegate (TagState state) {
                state.Enable().SetInt(volume);
            });
        }

        if (quality.Equals(QUALITY_GUTTERFLOW)) {
            WaterHelper.AddGutterflow(tagDataSource, volume);
        } else if (quality.Equals(QUALITY_RUSTWATER)) {
            WaterHelper.AddRustWater(tagDataSource, volume);
        } else if (quality.Equals(QUALITY_GHOSTWATER)) {
            WaterHelper.AddGhostWater(tagDataSource, volume);
        } else if (quality.Equals(QUALITY_BASEWATER)) {
            WaterHelper.AddBaseWater(tagDataSource, volume);
        } else if (quality.Equals(QUALITY_HIGH_QUALITY_WATER)) {
            WaterHelper.AddHighQualityWater(tagDataSource, volume);
        } else if (quality.Equals(QUALITY_PURE_WATER)) {
            WaterHelper.AddPureWater(tagDataSource, volume);
        } else {
            // Reached for any string outside the six grade names; the spawned jug is not destroyed
            // on this path.
            throw new ArgumentException("Invalid water quality specified.");
        }

        WaterHelper.TransferLiquid(tagDataSource, container);
        // Removes the temporary jug after its liquid has been handed to the container.
        tagDataSource.Destroy();
    }

    public static void CreateTooltip(RichTextBuilder builder, GameItem item) {
        if (!item.identifier.Equals("moisture_farm") || item.IsTag("BROKEN_MACHINE_TAG")) {
            return;
        }

        // Uses the tooltip cache rather than the nightly cycle cache, so the shown share can
        // briefly differ from what a cycle applies.
        var runningFarms = GetSharingFarmCount(item);
        var outputVolume = ApplySharedAir(GetOutputVolume(item), runningFarms);

        // Integer division truncates, so 566667 is displayed as 566.
        builder.AddLine(LocHelper.GetLocalizedMechanic(
            "mech_moisture_farm_tooltip",
            outputVolume / 1000,
            GetOutputQualityDisplay(item)
        ), true, RenderHandler.ColorPalette.LightCyan);

        // The shared-air line appears only when more than one farm shares the air.
        if (runningFarms > 1) {
            builder.AddLine(LocHelper.GetLocalizedMechanic(
                "mech_moisture_farm_tooltip_running",
                runningFarms,
                GetSharedAirPercent(runningFarms)
            ), true, RenderHandler.ColorPalette.LightOrange);
        }
    }

    /// <summary>
    /// MoistureFarm deconstructs this tuple in the same order, so the element order must stay in
    /// step with it.
    /// </summary>
    public static (
        PixelWindow window,
        GameSlotInventory powerInv,
        GameInventory itemInventoryModule,
        GameSlotInventory bottleInv,
        GameSlotInventory noteInv
    ) CreateMachineInventoryWindow(bool isDraggable = true, bool isCentered = true, int minWidth = 0) {
        var powerInv = new GameSlotInventory();
        var itemInventoryModule = new GameGridInventory(MODULE_GRID_MASK, MODULE_GRID_ROW_WIDTH);
        var bottleInv = new GameSlotInventory();
        var noteInv = new GameSlotInventory();

        // The panels are passed in battery, module, container, note order.
        var window = MachineHelper.CreateMachineryWindow(
            canMove: isDraggable,
            panels: new[] {
                MachineHelper.PowerPanel(powerInv),
                MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_moisture_farm_label_module"), itemInventoryModule, "module", styleInventories: true),
                MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_moisture_farm_label_container"), bottleInv, "container", styleInventories: true),
                MachineHelper.NotePanel(noteInv)
            }
        );
        return (window, powerInv, itemInventoryModule, bottleInv, noteInv);
    }

    /// <summary>
    /// Builds the instruction note: a postit-based document marked IMPORTANT_TAG with zero unit
    /// value.
    /// </summary>
    public static GameItem CreateNote() {
        var item = DirectoryMaster.Item("postit", true);
        item.name = LocHelper.GetLocalizedItem("item_moisture_farm_instruction_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_moisture_farm_instruction_short");
        item.flavorText = LocHelper.GetLocalizedItem("item_moisture_farm_instruction_flavor");
        item.SetGameItemType("DOCUMENT");
        item.EnableTag("IMPORTANT_TAG", false);
        item.unitValue = 0L;
        return item;
    }
}
