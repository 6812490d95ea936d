/*
 * Builds the heating plate machine item. Its window holds a module grid, a liquid-container slot,
 * a readout of the container's temperature, an off/low/high mode list, and a target-temperature
 * row with minus and plus buttons. The mode and target are stored in the item's
 * HEATING_PLATE_STATE and CURRENT_TARGET_TEMP tags. The one-second callback reads those tags to
 * sync the controls and to drive HandleHeating. The upgrade count from
 * MachineBlender.GetUpgradeCount sets the rules: 0 pins the target to LOW_TEMP, 1 pins it to
 * HIGH_TEMP, 2 or more shows the buttons, and exactly 3 or 4 multiply the heating rate.
 */
using System;
using System.Linq;
using UnityEngine;

public class MachineHeatingPlate
{
    /// <summary>
    /// Tag key holding the selected mode index, where 0 is off, 1 is low and 2 is high, matching
    /// the order of the radio list built in CreateMachineInventoryWindow.
    /// </summary>
    public const string HEATING_PLATE_STATE = "HEATING_PLATE_STATE";

    /// <summary>
    /// Target cap when no upgrade is present; it is also the value the target readout shows before
    /// the first tick.
    /// </summary>
    public const int LOW_TEMP = 99;

    /// <summary>
    /// Target cap once any upgrade is present; with exactly one upgrade the tick pins the target to
    /// this value.
    /// </summary>
    public const int HIGH_TEMP = 160;

    /// <summary>
    /// Tag key for the temperature the liquid is heated toward; the buttons and the upgrade pinning
    /// write it, and the tick and HandleHeating read it.
    /// </summary>
    public const string CURRENT_TARGET_TEMP = "CURRENT_TARGET_TEMP";

    private const int TEMP_TEXT_SIZE = 9;

    /// <summary>
    /// Assembles the item and wires every callback; the lambdas capture this plate's own window
    /// controls, so each plate keeps its own set.
    /// </summary>
    public static GameItem HeatingPlate()
    {
        (MachineryPanelRow machineryPanelRow, PixelWindow itemWindow, GameGridInventory moduleSlot, GameSlotInventory containerSlot, MachineryText tempLabel, MachineryRadioList modes) = CreateMachineInventoryWindow(8, 8);
        MachineryButton buttonMinus = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_heating_plate_btn_minus"), null);
        MachineryText tempControl = new MachineryText(MetaHelper.FormatTemperature(LOW_TEMP), TEMP_TEXT_SIZE).SetFillWidth(fill: false);
        MachineryButton buttonPlus = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_heating_plate_btn_plus"), null);
        buttonMinus.SetFillWidth(fill: false);
        buttonPlus.SetFillWidth(fill: false);
        // The target row goes into the same panel row that CreateMachineInventoryWindow filled
        // with its four panels.
        machineryPanelRow.Add(MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_heating_plate_label_target_temp"), MachineryStack.Horizontal(buttonMinus, tempControl, buttonPlus), "target", styleInventories: true));
        SetupWaterSlot(containerSlot);
        // The two callbacks below swap the sprite to the heating_plate_b variant while a container
        // sits in the slot, and back to heating_plate when it is removed.
        GameItem machine = ItemDirectory.CreateEmptyItem().SetContentWindow(itemWindow).SetSpriteAndShape("Items/items_tool2", "heating_plate");
        containerSlot.onSlotAddItemEndFunc = delegate(GameItem item, GameInventory parentInventory, SlotMarker slot)
        {
            machine.SetSpriteAndShape("Items/items_tool2", "heating_plate_b");
        };
        containerSlot.onSlotRemoveItemEndFunc = delegate(GameItem item, GameInventory parentInventory, SlotMarker slot)
        {
            machine.SetSpriteAndShape("Items/items_tool2", "heating_plate");
        };
        // The module grid is prepared by the blender helper, and every upgrade check in this file
        // reads its count through MachineBlender.GetUpgradeCount.
        MachineBlender.SetupChemModuleGrid(moduleSlot, machine);
        machine.name = LocHelper.GetLocalizedItem("item_heating_plate_name");
        machine.shortDescription = LocHelper.GetLocalizedItem("item_heating_plate_desc");
        machine.flavorText = "";
        machine.unitValue = 250L;
        machine.EnableTag("CONTAINER_TAG", enableNetworking: false);
        machine.SetGameItemType("MACHINE");
        AudioHelper.InitMetalMachine(machine);
        // The starting target is LOW_TEMP, the cap with no upgrades, so a new plate
        // already sits at its limit.
        machine.ModifyTag("CURRENT_TARGET_TEMP", delegate(TagState state)
        {
            state.Enable().SetInt(LOW_TEMP);
        });
        // Choosing a mode writes its index straight into the tag; the tick reads the tag, not the
        // radio list, when deciding whether to heat.
        modes.group.onChanged = delegate(int index)
        {
            machine.ModifyTag("HEATING_PLATE_STATE", delegate(TagState state)
            {
                state.Enable().SetInt(index);
            });
        };
        int storedState = machine.GetTagReadonly("HEATING_PLATE_STATE").GetInt();
        // Restores a saved mode; any stored value other than 1 or 2 selects off.
        modes.Select((storedState == 1 || storedState == 2) ? storedState : 0);
        // Runs each second: syncs the mode list and buttons, enforces the upgrade pinning,
        // refreshes both readouts, then heats if the plate is switched on.
        machine.onOneSecondItemFunc = delegate(GameItem item, GameInventory inventory, SlotMarker slot)
        {
            int heatingState = machine.GetTagReadonly("HEATING_PLATE_STATE").GetInt();
            // Reselects only when the tag holds a valid index from 0 to 2 and the list shows
            // something else.
            if (heatingState >= 0 && heatingState <= 2 && modes.selected != heatingState)
            {
                modes.Select(heatingState);
            }
            // Manual adjustment needs at least two upgrades; below that the target is pinned, so
            // the buttons are hidden.
            if (MachineBlender.GetUpgradeCount(machine) < 2)
            {
                buttonMinus.Hide();
                buttonPlus.Hide();
            }
            else
            {
                buttonMinus.Show();
                buttonPlus.Show();
            }
            // For example, 0 upgrades yields 99, 1 yields 160, and 2 or more yields null, which
            // leaves whatever the buttons set.
            int? pinnedTarget = MachineBlender.GetUpgradeCount(machine) switch
            {
                0 => LOW_TEMP, 
                1 => HIGH_TEMP, 
                _ => null, 
            };
            int? fixedTarget = pinnedTarget;
            // Writes only when the stored target differs, so a pinned target is rewritten once
            // after the upgrade count changes rather than every second.
            if (fixedTarget.HasValue && fixedTarget >= 0 && machine.GetTagReadonly("CURRENT_TARGET_TEMP").GetInt() != fixedTarget)
            {
                machine.ModifyTag("CURRENT_TARGET_TEMP", delegate(TagState state)
                {
                    state.Enable().SetInt(fixedTarget.Value);
                }, true);
            }
            tempControl.SetText(MetaHelper.FormatTemperature(machine.GetTagReadonly("CURRENT_TARGET_TEMP").GetInt()));
            // The container's temperature is read only while the window is visible; otherwise, or
            // with no container, the readout shows the not-available text.
            if (containerSlot.childItem != null && itemWindow.IsVisible())
            {
                tempLabel.SetText(MetaHelper.FormatTemperature((int)containerSlot.childItem.GetTagReadonly("CONTAINER_TEMP_TAG").GetDouble()));
            }
            else
            {
                tempLabel.SetText(LocHelper.GetLocalizedMechanic("mech_heating_plate_temp_na"));
            }
            // Heating needs a mode other than off, a container, and liquid in that container.
            if (heatingState != 0 && containerSlot.childItem != null && !WaterHelper.IsEmpty(containerSlot.childItem))
            {
                HandleHeating(containerSlot, heatingState, machine);
            }
        };
        // Lowers the target by 5 with a floor of 26, so 29 becomes 26 and 26 stays 26.
        buttonMinus.SetCallback(delegate
        {
            int newTarget = machine.GetTagReadonly("CURRENT_TARGET_TEMP").GetInt() - 5;
            newTarget = Math.Max(newTarget, 26);
            machine.ModifyTag("CURRENT_TARGET_TEMP", delegate(TagState state)
            {
                state.Enable().SetInt(newTarget);
            });
            // Refreshes the readout at once instead of waiting for the next tick.
            tempControl.SetText(MetaHelper.FormatTemperature(machine.GetTagReadonly("CURRENT_TARGET_TEMP").GetInt()));
        });
        buttonPlus.SetCallback(delegate
        {
            int newTarget = machine.GetTagReadonly("CURRENT_TARGET_TEMP").GetInt() + 5;
            // Raises the target by 5, capped at HIGH_TEMP once any upgrade exists and at LOW_TEMP
            // otherwise; with upgrades, 158 becomes 160 and 160 stays 160.
            newTarget = ((MachineBlender.GetUpgradeCount(machine) != 0) ? Math.Min(newTarget, HIGH_TEMP) : Math.Min(newTarget, LOW_TEMP));
            machine.ModifyTag("CURRENT_TARGET_TEMP", delegate(TagState state)
            {
                state.Enable().SetInt(newTarget);
            });
            tempControl.SetText(MetaHelper.FormatTemperature(machine.GetTagReadonly("CURRENT_TARGET_TEMP").GetInt()));
        });
        return machine;
    }

    /// <summary>
    /// Adds the maximum-target line and a speed line to the tooltip. The speed tiers follow the
    /// upgrade count: under 3 is slow, exactly 3 is fast, and above 3 is very fast.
    /// </summary>
    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        // Compares the identifier, so any other item adds nothing to the builder.
        if (!item.identifier.Equals("heating_plate"))
        {
            return;
        }
        int upgradeCount = MachineBlender.GetUpgradeCount(item);
        int maxTemp = ((upgradeCount != 0) ? HIGH_TEMP : LOW_TEMP);
        builder.Add(LocHelper.GetLocalizedMechanic("mech_heating_plate_max_temp", maxTemp), RenderHandler.ColorPalette.LightRed);
        if (upgradeCount < 3)
        {
            builder.Add(LocHelper.GetLocalizedMechanic("mech_heating_plate_speed_slow"), RenderHandler.ColorPalette.LightRed);
        }
        else if (upgradeCount == 3)
        {
            builder.Add(LocHelper.GetLocalizedMechanic("mech_heating_plate_speed_fast"), RenderHandler.ColorPalette.LightRed);
        }
        else
        {
            builder.Add(LocHelper.GetLocalizedMechanic("mech_heating_plate_speed_very_fast"), RenderHandler.ColorPalette.LightRed);
        }
        builder.AddLine(null);
    }

    /// <summary>
    /// Moves the container one step toward the target and marks the machine as heating. Low mode
    /// uses a factor of 10 and high mode 30; exactly 3 upgrades multiply the factor by 4 and
    /// exactly 4 upgrades by 16, so high mode with 4 upgrades gives 480.
    /// </summary>
    public static void HandleHeating(GameSlotInventory containerSlot, int heatingState, GameItem machine)
    {
        double heatingFactor = 10.0;
        if (heatingState == 2)
        {
            heatingFactor = 30.0;
        }
        double containerTemp = containerSlot.childItem.GetTagReadonly("CONTAINER_TEMP_TAG").GetDouble();
        int totalVolume = WaterHelper.GetTotalVolume(containerSlot.childItem);
        int targetTemp = machine.GetTagReadonly("CURRENT_TARGET_TEMP").GetInt();
        if (MachineBlender.GetUpgradeCount(machine) == 3)
        {
            heatingFactor *= 4.0;
        }
        else if (MachineBlender.GetUpgradeCount(machine) == 4)
        {
            heatingFactor *= 16.0;
        }

        double newTemp = HeatLiquidOnStove(containerTemp, targetTemp, totalVolume, heatingFactor);
        // The new temperature is stored on the container item, not on the machine.
        containerSlot.childItem.ModifyTag("CONTAINER_TEMP_TAG", delegate(TagState state)
        {
            state.SetDouble(newTemp);
        }, true);
        machine.EnableTag("HEATING_TAG", enableNetworking: true);
    }

    /// <summary>
    /// One heating step adds a fraction of the remaining gap plus 1 degree, without passing the
    /// target. From 20 toward 99 with factor 10, the rise is 79 × 10/350 ≈ 2.26, plus 1, giving ≈
    /// 23.26. With factor 480 the rise is ≈ 109.3, so the result caps at 99. Volume only gates the
    /// step: a volume of zero or less returns the input unchanged, as does a container already at
    /// or above the target, which is never cooled.
    /// </summary>
    private static double HeatLiquidOnStove(double currentTemp, double stoveTemp, int volumeUL, double heatingFactor = 0.1)
    {
        if (volumeUL <= 0)
        {
            return currentTemp;
        }
        if (currentTemp >= stoveTemp)
        {
            return currentTemp;
        }
        double tempRise = (stoveTemp - currentTemp) * (heatingFactor / 350.0) + 1.0;
        return Math.Min(currentTemp + tempRise, stoveTemp);
    }

    /// <summary>
    /// Accepts only owned liquid containers; the faded sprite shows what belongs in the slot.
    /// </summary>
    private static void SetupWaterSlot(GameSlotInventory waterSlot)
    {
        waterSlot.mayInventoryAddItemFunc = (GameItem item, GameInventory _) => GeneralHelper.IsItemOwned(item) && item.IsTag("LIQUID_CONTAINER_TAG");
        waterSlot.SetBackgroundFadeSprite("Items/water_container4", "xl");
    }

    /// <summary>
    /// Builds the four-panel window (module, container, temperature, control) and returns its
    /// controls, along with the panel row the caller extends with more panels.
    /// </summary>
    public static (MachineryPanelRow panelRow, PixelWindow itemWindow, GameGridInventory moduleInv, GameSlotInventory fluidCont, MachineryText temp, MachineryRadioList control) CreateMachineInventoryWindow(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth = 150)
    {
        GameGridInventory moduleInventory = new GameGridInventory(4, 4);
        GameSlotInventory liquidInventory = new GameSlotInventory();
        liquidInventory.slotPriorityFunc= (GameItem _, GameInventory _, SlotMarker _) => 3;
        // Shows the none text until the first tick replaces it.
        MachineryText tempLabel = new MachineryText(LocHelper.GetLocalizedMechanic("mech_heating_plate_temp_none"), 9);
        // The index order here defines the mode values stored in HEATING_PLATE_STATE;
        // HandleHeating treats 2 as high and any other non-zero value as low.
        MachineryRadioList modes = new MachineryRadioList(new string[3] {LocHelper.GetLocalizedMechanic("mech_heating_plate_state_off"), LocHelper.GetLocalizedMechanic("mech_heating_plate_state_low"), LocHelper.GetLocalizedMechanic("mech_heating_plate_state_high")});
        PixelWindow itemWindow = MachineHelper.CreateMachineryWindow(isDraggable, MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_heating_plate_label_module"), moduleInventory, "module", styleInventories: true), MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_heating_plate_label_container"), liquidInventory, "container", styleInventories: true), MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_heating_plate_label_temp"), tempLabel, "temp", styleInventories: true), MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_heating_plate_label_control"), modes, "control", styleInventories: true));
        // The double cast turns the window's child element into the panel row that HeatingPlate
        // adds its target panel to.
        return ((MachineryPanelRow)(object)itemWindow.childElement, itemWindow, moduleInventory, liquidInventory, tempLabel, modes);
    }
}
