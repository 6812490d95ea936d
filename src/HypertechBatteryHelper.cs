/*
 * Gives an item the Hypertech battery role: it becomes a power source whose output rating lives in
 * an integer tag. That rating rises in fixed steps as upgrade items are consumed, and is compared
 * against the drawn-power tag of the machine that holds the battery. InitHypertechBattery sets up
 * the tags the getters read, so it has to run before them. GetHostMachine, FindHypertechBattery
 * and CanHostDraw link a battery and its machine through the inventory parent chain. CreateTooltip
 * reports the rating, the upgrade count and whether the host's usage fits within the rating.
 */
using UnityEngine;

public class HypertechBatteryHelper
{
    public const string HYPERTECH_BATTERY_TAG = "HYPERTECH_BATTERY_TAG";
    public const string HYPERTECH_BATTERY_OUTPUT_INT = "HYPERTECH_BATTERY_OUTPUT_INT";
    public const int DEFAULT_OUTPUT = 12;

    public const string HYPERTECH_BATTERY_UPGRADE_COUNT_INT = "HYPERTECH_BATTERY_UPGRADE_COUNT_INT";
    public const int OUTPUT_UPGRADE_STEP = 10;

    public static void InitHypertechBattery(GameItem item, int output = DEFAULT_OUTPUT)
    {
        PowerHelper.InitPowerSourceItem(item);
        item.EnableTag(HYPERTECH_BATTERY_TAG);
        item.ModifyTag(HYPERTECH_BATTERY_OUTPUT_INT, state => state.Enable().SetInt(output));
        // Placement rule: the battery may go into an inventory that has no parent item, but is
        // refused inside a recharger or inside any item tagged as equipment or complex equipment.
        item.mayInventoryAddItemFunc = (self, inv) =>
        {
            GameItem parent = inv?.GetParentItem();
            if (parent == null)
            {
                return true;
            }
            if (parent.IsID("recharger"))
            {
                return false;
            }
            if (parent.IsTag(EquipmentHelper.EQUIPMENT_TAG))
            {
                return false;
            }
            if (parent.IsTag("COMPLEXE_EQUIPMENT_TAG"))
            {
                return false;
            }
            return true;
        };
    }

    public static bool IsHypertechBattery(GameItem item)
    {
        return item != null && item.IsTag(HYPERTECH_BATTERY_TAG);
    }

    public static int GetOutput(GameItem battery)
    {
        return battery.GetTagReadonly(HYPERTECH_BATTERY_OUTPUT_INT).GetInt();
    }

    public static void SetOutput(GameItem battery, int output)
    {
        battery.ModifyTag(HYPERTECH_BATTERY_OUTPUT_INT, state => state.Enable().SetInt(output));
    }

    public static int GetUpgradeCount(GameItem battery)
    {
        return battery.GetTagReadonly(HYPERTECH_BATTERY_UPGRADE_COUNT_INT).GetInt();
    }

    public static bool CanUpgradeOutput(GameItem target)
    {
        return IsHypertechBattery(target);
    }

    public static void UpgradeOutput(GameItem battery, GameItem upgradeItem)
    {
        if (!CanUpgradeOutput(battery))
        {
            return;
        }
        // Each upgrade adds OUTPUT_UPGRADE_STEP, so a default battery goes from 12 to 22 to 32
        // over two upgrades; the count tag is read inside the lambda and written back plus one.
        SetOutput(battery, GetOutput(battery) + OUTPUT_UPGRADE_STEP);
        battery.ModifyTag(HYPERTECH_BATTERY_UPGRADE_COUNT_INT, state => state.Enable().SetInt(GetUpgradeCount(battery) + 1));
        // The upgrade item's value is added before ConsumeUpgradeMaterial runs, so the battery
        // keeps that worth after the material is used up.
        battery.unitValue += upgradeItem.unitValue;
        StartingPerkContent.ConsumeUpgradeMaterial(upgradeItem);
        EmporiumAudioPlayer.Instance.ratchet.Play();
    }

    /// <summary>True when the requested output fits within the battery's cell.</summary>
    public static bool CanSupply(GameItem battery, int amount)
    {
        // The comparison is inclusive: a battery rated 22 can supply a usage of 22 but not 23.
        return amount <= GetOutput(battery);
    }

    /// <summary>Machine hosting the battery, or null when the battery is free.</summary>
    public static GameItem GetHostMachine(GameItem battery)
    {
        // Only a parent tagged machinery_drawn_power counts as a host; a battery in any other
        // container, or in none, yields null.
        GameItem parent = battery?.parentInventory?.GetParentItem();
        if (parent == null || !parent.IsTag("machinery_drawn_power"))
        {
            return null;
        }
        return parent;
    }

    /// <summary>First Hypertech Battery among the machine's child items, if any.</summary>
    public static GameItem FindHypertechBattery(GameItem machine)
    {
        if (machine == null)
        {
            return null;
        }
        foreach (GameItem child in machine.FindAllChildItems())
        {
            if (IsHypertechBattery(child))
            {
                return child;
            }
        }
        return null;
    }

    /// <summary>Whether a machine can draw its usage through its battery.</summary>
    public static bool CanHostDraw(GameItem machine)
    {
        GameItem battery = FindHypertechBattery(machine);
        // A machine holding no Hypertech battery is not limited by this check and may always draw.
        if (battery == null)
        {
            return true;
        }
        return CanSupply(battery, machine.GetTagReadonly("machinery_drawn_power").GetInt());
    }

    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!IsHypertechBattery(item))
        {
            return;
        }
        int output = GetOutput(item);
        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_hypertech_cell_output", output),
            true, RenderHandler.ColorPalette.LightCyan);
        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_hypertech_cell_upgrade", OUTPUT_UPGRADE_STEP, GetUpgradeCount(item)),
            true, RenderHandler.ColorPalette.LightCyan);
        GameItem machine = GetHostMachine(item);
        if (machine != null)
        {
            int usage = machine.GetTagReadonly("machinery_drawn_power").GetInt();
            // Same inclusive test as CanSupply, applied to the output already read for this
            // battery, so 20 usage on a 22 rating shows green and 23 shows red.
            bool canDraw = usage <= output;
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_hypertech_cell_connected", machine.name, usage),
                true, RenderHandler.ColorPalette.LightCyan);
            builder.AddLine(canDraw
                ? LocHelper.GetLocalizedMechanic("mech_hypertech_cell_draw_ok")
                : LocHelper.GetLocalizedMechanic("mech_hypertech_cell_draw_over"),
                true, canDraw ? RenderHandler.ColorPalette.Green : RenderHandler.ColorPalette.Red);
        }
    }
}
