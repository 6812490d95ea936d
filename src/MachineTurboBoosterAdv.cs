/*
 * Static helpers for turbo booster items: they recognise boosters by identifier or variant tag,
 * decide which machines may be boosted, build the booster's power-slot window, and render its
 * tooltip and sprite. Charge is an integer tag on the item, and the ready tag is switched on once
 * that charge reaches the target. The tooltip, status text and sprite all read the ready tag. The
 * hypertech variant stores a charge-rate tag that upgrades raise in fixed steps, and that rate is
 * copied into the item's drawn-power tags. Boosting a machine runs its cycle-end callbacks
 * immediately.
 */
using System.Collections.Generic;
using UnityEngine;

public class MachineTurboBoosterAdv
{
    public const string TURBO_BOOST_ADV = "TURBO_BOOST_ADV";

    /// <summary>
    /// POWER_USE is what the battery must be able to supply for the charging sprite. POWER_TARGET
    /// is the charge that counts as full and is the divisor for every progress bar.
    /// </summary>
    public const int POWER_USE = 5;
    public const int POWER_TARGET = 15;

    public const string CURRENT_CHARGE_TAG = "CURRENT_CHARGE_TAG";
    public const string TURBO_READY_TAG = "TURBO_READY_TAG";

    public const string TURBO_BOOST_HYPERTECH = "TURBO_BOOST_HYPERTECH";
    public const string HYPERTECH_CHARGE_RATE_TAG = "HYPERTECH_CHARGE_RATE_TAG";
    /// <summary>
    /// The base rate applies whenever the stored rate tag is zero or negative, and each upgrade
    /// adds HYPERTECH_UPGRADE_RATE on top of the current rate.
    /// </summary>
    public const int HYPERTECH_BASE_RATE = 5;
    public const int HYPERTECH_UPGRADE_RATE = 5;

    public const string TURBO_BOOST_ELIGIBLE_TAG = "TURBO_BOOST_ELIGIBLE_TAG";

    /// <summary>
    /// Items with these identifiers receive the eligibility tag when loaded, so they qualify
    /// without the standard machine tag.
    /// </summary>
    private static readonly HashSet<string> turboEligibleLegacyIds = new HashSet<string> { "fridge", "evaporator" };

    public static bool IsTurboBooster(GameItem item)
    {
        // Null-safe; the legacy identifier or either variant tag makes an item a booster.
        return item != null && (item.IsID("turbo_booster") || item.IsTag(TURBO_BOOST_ADV) || item.IsTag(TURBO_BOOST_HYPERTECH));
    }

    public static (PixelWindow, GameSlotInventory) CreateTurboBoosterWindow(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth = 150)
    {
        var inventory = new GameSlotInventory();

        // The window holds only a power panel bound to a new slot inventory, and both are returned
        // so the caller can wire up the slot.
        return (MachineHelper.CreateMachineryWindow(isDraggable, new MachineryPanel[] { MachineHelper.PowerPanel(inventory) }), inventory);
    }

    public static bool IsTurboBoostEligible(GameItem gameItem)
    {
        // Expects a non-null item; either the standard machine tag or the explicit eligibility tag
        // is enough.
        return gameItem.IsTag("STANDARD_MACHINE_TAG") || gameItem.IsTag(TURBO_BOOST_ELIGIBLE_TAG);
    }

    public static bool CanBoostNow(GameItem machine)
    {
        // All three checks must pass, and short-circuiting skips both draw checks for machines
        // that are not eligible.
        return IsTurboBoostEligible(machine) && CurrentConverterHelper.CanHostDraw(machine) && HypertechBatteryHelper.CanHostDraw(machine);
    }

    public static void LoadTurboBoostEligibleTag(GameItem item)
    {
        // Items whose identifier is not in the legacy set are left untouched, and calling this
        // again only re-enables the same tag.
        if (turboEligibleLegacyIds.Contains(item.identifier))
        {
            item.EnableTag(TURBO_BOOST_ELIGIBLE_TAG, false);
        }
    }

    public static void CreateMachineTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(TURBO_BOOST_ADV))
        {
            RenderHandler.ColorPalette statusColor = IsTurboReady(item) ? RenderHandler.ColorPalette.LimeGreen : RenderHandler.ColorPalette.SoftGreen;
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_turbo_booster_status", GetStatus(item)), true, statusColor);

            int currentCharge = item.GetTagReadonly(CURRENT_CHARGE_TAG).GetInt();
            // The bar fraction is charge over target, so a charge of 9 gives 9/15 = 0.6 of the
            // bar.
            builder.AddProgressBar(currentCharge / (float)POWER_TARGET, 10, RenderHandler.ColorPalette.LightGreen, RenderHandler.ColorPalette.VeryDarkGreen, null, " ", true);
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_turbo_booster_progress", currentCharge, (float)POWER_TARGET), true, RenderHandler.ColorPalette.LightGreen);
        }
        else if (item.IsTag(TURBO_BOOST_HYPERTECH))
        {
            RenderHandler.ColorPalette statusColor = IsTurboReady(item) ? RenderHandler.ColorPalette.LimeGreen : RenderHandler.ColorPalette.SoftGreen;
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_turbo_booster_status", GetStatus(item)), true, statusColor);

            int rate = GetHypertechChargeRate(item);

            int fullyCharged = item.GetTagReadonly(CURRENT_CHARGE_TAG).GetInt();
            // Hypertech charge can pile up past the target: each whole multiple is one stored
            // boost and the remainder fills the bar. For example, 37 gives 2 stored and 7
            // remaining, so the bar shows 7/15.
            int cycleCharge = fullyCharged / POWER_TARGET;

            int remaining = fullyCharged - cycleCharge * POWER_TARGET;
            builder.AddProgressBar(remaining / (float)POWER_TARGET, 10, RenderHandler.ColorPalette.LightGreen, RenderHandler.ColorPalette.VeryDarkGreen, null, " ", true);
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_turbo_hypertech_charge", remaining, POWER_TARGET), true, RenderHandler.ColorPalette.LightGreen);
            // The stored line appears only when at least one full cycle has accumulated.
            if (cycleCharge > 0)
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_turbo_hypertech_stored", cycleCharge), true, RenderHandler.ColorPalette.LightGreen);
            }
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_turbo_hypertech_speed", rate, GetHypertechLevel(item)), true, RenderHandler.ColorPalette.LightGreen);
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_turbo_hypertech_upgrade_hint"), true, RenderHandler.ColorPalette.LightGray);
        }
    }

    public static int GetHypertechChargeRate(GameItem item)
    {
        int rate = item.GetTagReadonly(HYPERTECH_CHARGE_RATE_TAG).GetInt();
        // An unset or non-positive tag falls back to the base rate of 5.
        return rate > 0 ? rate : HYPERTECH_BASE_RATE;
    }

    public static int GetHypertechLevel(GameItem item)
    {
        // Integer division maps the rate to a level: 5 gives level 1, 10 gives 2 and 15 gives 3.
        return 1 + (GetHypertechChargeRate(item) - HYPERTECH_BASE_RATE) / HYPERTECH_UPGRADE_RATE;
    }

    public static bool CanUpgradeHypertech(GameItem item)
    {
        return item.IsTag(TURBO_BOOST_HYPERTECH);
    }

    public static void UpgradeHypertech(GameItem item)
    {
        // The new rate builds on the current one, so repeated upgrades stack: 5, then 10, then 15.
        // The power tags are rewritten afterwards so the drawn power follows the new rate.
        int newRate = GetHypertechChargeRate(item) + HYPERTECH_UPGRADE_RATE;
        item.ModifyTag(HYPERTECH_CHARGE_RATE_TAG, (tag) => tag.Enable().SetInt(newRate), false);
        SetHypertechPowerTags(item);
    }

    public static void SetHypertechPowerTags(GameItem item)
    {
        int rate = GetHypertechChargeRate(item);
        // The current drawn power and its base value are both set to the charge rate.
        item.ModifyTag("machinery_drawn_power", (tag) => tag.Enable().SetInt(rate), false);
        item.ModifyTag("MACHINERY_DRAWN_POWER_BASE", (tag) => tag.Enable().SetInt(rate), false);
    }

    public static void RefreshHypertechReady(GameItem item)
    {
        // The item counts as ready while charge is at or above the target, so hypertech items with
        // extra stored charge stay ready.
        if (item.GetTagReadonly(CURRENT_CHARGE_TAG).GetInt() >= POWER_TARGET)
        {
            item.EnableTag(TURBO_READY_TAG, false);
        }
        else
        {
            item.DisableTag(TURBO_READY_TAG, false);
        }
    }

    public static void BoostMachine(GameItem machine)
    {
        // The early callback runs before the normal one, both receive the machine's parent
        // inventory and incomplete slot, and a callback that is not set is skipped.
        machine.onCycleEndEarlySlotItemFunc?.Invoke(machine, machine.parentInventory, machine.GetIncompleteSlotInInventory());
        machine.onCycleEndSlotItemFunc?.Invoke(machine, machine.parentInventory, machine.GetIncompleteSlotInInventory());
    }

    public static string GetStatus(GameItem item)
    {
        // The status text depends only on the ready tag.
        if (item.IsTag(TURBO_READY_TAG))
        {
            return LocHelper.GetLocalizedMechanic("mech_turbo_booster_status_ready");
        }

        return LocHelper.GetLocalizedMechanic("mech_turbo_booster_status_recharging");
    }

    public static bool IsTurboReady(GameItem item)
    {
        return item.IsTag(TURBO_READY_TAG);
    }

    public static void UpdateSprite(GameItem item, GameSlotInventory batterySlot)
    {
        // The ready sprite wins. Otherwise the charging sprite shows only when the battery slot
        // holds an item that can supply POWER_USE. In every other case the idle sprite is used.
        // batterySlot itself must not be null.
        if (item.IsTag(TURBO_READY_TAG))
        {
            item.SetSpriteAndShape("Items/items_tool", "turbo_booster_adv_ready");
        }
        else
        {
            if (batterySlot.childItem != null && PowerHelper.CanDrawPowerSource(batterySlot.childItem, POWER_USE))
            {
                item.SetSpriteAndShape("Items/items_tool", "turbo_booster_adv_charging");
            }
            else
            {
                item.SetSpriteAndShape("Items/items_tool", "turbo_booster_adv");
            }
        }
    }
}
