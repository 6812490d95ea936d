/*
 * Builds the bottle printer: a battery slot, an output grid for liquid containers and three print
 * buttons for small, normal and large bottled water, each drawing power from the battery. An
 * upgrade count tag on the item unlocks the normal size at 3 upgrades and the large size at 9.
 * Each unlock widens the output grid by one column. UpgradePrinter raises the count, and
 * RefreshOutputGrid applies it to the grid shape and button state whenever the machine is targeted
 * or loaded. The tooltip reports print costs and progress toward the next unlock.
 */
using System;

public class MachineBottlePrinter
{
    public const string PRINTER_UPGRADE_COUNT_TAG = "BOTTLE_PRINTER_UPGRADE_COUNT_TAG";
    /// <summary>
    /// Unlock costs add up: normal needs 3 upgrades and large needs 3 + 6 = 9 in total, which is
    /// also the upgrade cap in CanUpgradePrinter.
    /// </summary>
    public const int NORMAL_UNLOCK_COST = 3;
    public const int LARGE_UNLOCK_COST = 6;
    public const int OUTPUT_BASE_WIDTH = 4;
    public const int OUTPUT_HEIGHT = 4;
    /// <summary>
    /// Print costs are the power drawn from the battery for each bottle.
    /// </summary>
    public const int SMALL_PRINT_COST = 4;
    public const int NORMAL_PRINT_COST = 6;
    public const int LARGE_PRINT_COST = 11;

    public static GameItem BottlePrinter() {
        var (window, itemInventory, outputGrid, buttonControl, buttonNormal, buttonLarge) = CreateMachineInventoryWindow();
        
        outputGrid.mayInventoryAddItemFunc = (item, _) => GeneralHelper.IsItemOwned(item) && item.IsTag("LIQUID_CONTAINER_TAG");
        
        var machine = ItemDirectory.CreateEmptyItem().SetContentWindow(window).SetSpriteAndShape("Items/items_tool", "bottle_printer");
        machine.name = LocHelper.GetLocalizedItem("item_bottle_printer_name");
        machine.flavorText = LocHelper.GetLocalizedItem("item_bottle_printer_flavor");
        MachineHelper.SetupBatterySlot(itemInventory, machine);
        machine.EnableTag("IMPORTANT_TAG", false);
        machine.EnableTag("CONTAINER_TAG", false);
        machine.unitValue = 100;
        
        // Checks run before anything is placed or charged: a battery must be present and able to
        // supply the cost, and the new bottle must fit the grid.
        void PrintBottle(string bottleId, int cost) {
            // Only try printing if there's a battery installed
            if (itemInventory.childItems.Count == 0) {
                return;
            }

            if (!PowerHelper.CanDrawPowerSource(itemInventory.childItem, cost)) {
                return;
            }
            
            // Check if the outputGrid has space for another bottle
            var bottledWater = DirectoryMaster.Item(bottleId);
            
            var acceptable = GraphUtils.CanAccept(outputGrid, bottledWater);
            if (!acceptable) {
                return;
            }

            GraphUtils.TryAcceptAll(outputGrid, bottledWater);

            // Draw power after printing so that if the output grid is full, the player doesn't lose power for nothing.
            PowerHelper.DrawPowerSource(itemInventory.childItem, cost);
        }

        void RefreshOutputGrid() {
            // Width example: at 5 upgrades only normal is unlocked, so the width is 4 + 1 = 5; at
            // 9 both are unlocked, giving 6.
            var width = OUTPUT_BASE_WIDTH;
            if (IsNormalUnlocked(machine)) {
                width++;
            }
            if (IsLargeUnlocked(machine)) {
                width++;
            }

            outputGrid.SetShape(width, OUTPUT_HEIGHT);
            outputGrid.Validate();
            machine.contentWindow.Validate();
            machine.Validate();

            // Buttons mirror the unlock state, so locked sizes show as disabled.
            if (IsNormalUnlocked(machine)) {
                buttonNormal.Enable();
            } else {
                buttonNormal.Disable();
            }

            if (IsLargeUnlocked(machine)) {
                buttonLarge.Enable();
            } else {
                buttonLarge.Disable();
            }
        }

        buttonControl.SetCallback(() => {
            PrintBottle("small_bottled_water", SMALL_PRINT_COST);
        });
        
        buttonNormal.SetCallback(() => {
            // The unlock is checked again at press time, not only through the disabled button
            // state.
            if (IsNormalUnlocked(machine)) {
                PrintBottle("bottled_water", NORMAL_PRINT_COST);
            }
        });
        
        buttonLarge.SetCallback(() => {
            if (IsLargeUnlocked(machine)) {
                PrintBottle("large_bottled_water", LARGE_PRINT_COST);
            }
        });

        // UpgradePrinter changes only the tag, so the shape and buttons are refreshed each time
        // the machine is targeted and again after loading.
        machine.onItemTargetThisFunc += (_, _) => RefreshOutputGrid();
        machine.onLoaded = loaded => {
            // The container tag is enabled again on load as well as at creation.
            loaded.EnableTag("CONTAINER_TAG", false);
            RefreshOutputGrid();
        };
        
        //Set the initial output size
        RefreshOutputGrid();

        AudioHelper.InitSmallMachine(machine);

        return machine;
    }

    public static int GetUpgradeCount(GameItem printer) {
        return printer.GetTagReadonly(PRINTER_UPGRADE_COUNT_TAG).GetInt();
    }

    public static bool IsNormalUnlocked(GameItem printer) {
        return GetUpgradeCount(printer) >= NORMAL_UNLOCK_COST;
    }

    public static bool IsLargeUnlocked(GameItem printer) {
        return GetUpgradeCount(printer) >= (NORMAL_UNLOCK_COST + LARGE_UNLOCK_COST);
    }

    public static bool CanUpgradePrinter(GameItem printer) {
        // Only items with the bottle_printer identifier can be upgraded; null counts as not
        // upgradable.
        if (printer == null || !printer.identifier.Equals("bottle_printer")) {
            return false;
        }

        var max = NORMAL_UNLOCK_COST + LARGE_UNLOCK_COST;
        // Upgrades are allowed while the count is below 9, so the count stops at 9.
        return GetUpgradeCount(printer) < max;
    }

    public static void UpgradePrinter(GameItem printer, GameItem upgradeItem) {
        if (!CanUpgradePrinter(printer)) {
            return;
        }

        var newUpgradeCount = GetUpgradeCount(printer) + 1;
        printer.ModifyTag(PRINTER_UPGRADE_COUNT_TAG, state => state.Enable().SetInt(newUpgradeCount), false);
        // The printer's value grows by the value of each consumed upgrade item.
        printer.unitValue += upgradeItem.unitValue;
        StartingPerkContent.ConsumeUpgradeMaterial(upgradeItem);
        EmporiumAudioPlayer.Instance.ratchet.Play();
    }

    public static void CreateTooltip(RichTextBuilder builder, GameItem item) {
        if (!item.identifier.Equals("bottle_printer")) {
            return;
        }

        var upgrades = GetUpgradeCount(item);

        builder.AddLine(" ");
        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_bottle_printer_tooltip_print_small", SMALL_PRINT_COST), true, RenderHandler.ColorPalette.LightCyan);
        
        if (IsNormalUnlocked(item)) {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_bottle_printer_tooltip_print_normal", NORMAL_PRINT_COST), true, RenderHandler.ColorPalette.LightCyan);
        } else {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_bottle_printer_tooltip_upgrade", upgrades, NORMAL_UNLOCK_COST), true, RenderHandler.ColorPalette.LightOrange);
        }

        if (IsLargeUnlocked(item)) {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_bottle_printer_tooltip_print_large", LARGE_PRINT_COST), true, RenderHandler.ColorPalette.LightCyan);
        } else {
            if (IsNormalUnlocked(item)) {
                // Shows progress toward the large unlock counted from the normal unlock; for
                // example, 5 upgrades reads as 2 of 6. Before normal is unlocked, only the normal
                // progress line appears.
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_bottle_printer_tooltip_upgrade", upgrades - NORMAL_UNLOCK_COST, LARGE_UNLOCK_COST), true, RenderHandler.ColorPalette.LightOrange);
            }
        }
    }

    public static (PixelWindow, GameSlotInventory, GameGridInventory, MachineryButton, MachineryButton, MachineryButton)
        CreateMachineInventoryWindow(bool isDraggable = true, bool isCentered = true, int minWidth = 150) {

        var itemInventory = new GameSlotInventory();
        // The grid starts at base width; RefreshOutputGrid widens it from the upgrade count.
        var outputGrid = new GameGridInventory(OUTPUT_BASE_WIDTH, OUTPUT_HEIGHT);

        var buttonControl = new MachineryButton(LocHelper.GetLocalizedMechanicOrDefault("mech_bottle_printer_btn_print_small", "Print Small Bottle"));
        var buttonNormal = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_bottle_printer_btn_print_normal"));
        var buttonLarge = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_bottle_printer_btn_print_large"));

        var panels = new[]
        {
            MachineHelper.PowerPanel(itemInventory),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_bottle_printer_label_output"), outputGrid, "output", true),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_bottle_printer_label_control"),
                MachineryStack.Vertical(buttonControl, buttonNormal, buttonLarge),
                "control", true)
        };

        var window = MachineHelper.CreateMachineryWindow(isDraggable, panels);
        return (window, itemInventory, outputGrid, buttonControl, buttonNormal, buttonLarge);
    }
}
