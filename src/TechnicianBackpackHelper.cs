/*
 * Gives items a powered-equipment behaviour built from three tagged roles: equipment that holds a
 * charge, modules inside it that set its charge rate and capacity, and systems inside it that
 * spend charge when used on a target. InitComplexeEquipment wires up the equipment's turn-end
 * charging, power toggle and inventory hooks. Each add or remove in its inner inventory reruns
 * CheckInventoryStatus, which rebuilds charge rate, capacity, and each system's power use and
 * effect values from scratch. At each turn end, powered equipment that is not full draws from the
 * first power source item found in the slot inventory. Systems check and spend that charge when
 * cast, and the tooltip builders read the same tags.
 */
using System;
using System.Collections.Generic;
using QFSW.QC;
using QFSW.QC.Actions;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using TMPro;
using Febucci.UI;
using Febucci.UI.Core;
using DG.Tweening;

public class TechnicianBackpackHelper
{
    /// <summary>
    /// Tag keys stored on the equipment item; the INT or BOOL suffix matches the getter used to
    /// read each one.
    /// </summary>
    public const string COMPLEXE_EQUIPMENT_TAG = "COMPLEXE_EQUIPMENT_TAG";
    public const string CHARGE_RATE_INT = "CHARGE_RATE_INT";
    public const string CURRENT_CHARGE_INT = "CURRENT_CHARGE_INT";
    public const string MAX_CHARGE_INT = "MAX_CHARGE_INT";
    public const string POWER_SWITCH_BOOL = "POWER_SWITCH_BOOL";

    /// <summary>
    /// Tag keys stored on module items, written by InitComplexeModule and summed by
    /// CheckBasicModule and CheckAdjacentModule.
    /// </summary>
    public const string COMPLEXE_MODULE_TAG = "COMPLEXE_MODULE_TAG";
    public const string COMPLEXE_MODULE_ADJACENCY_TAG = "COMPLEXE_MODULE_ADJACENCY_TAG";
    public const string CHARGE_RATE_MODIFIER_INT = "CHARGE_RATE_MODIFIER_INT";
    public const string MAX_CHARGE_MODIFIER_INT = "MAX_CHARGE_MODIFIER_INT";
    public const string COMPLEXE_MODULE_POWER_ECO_AMOUNT_INT = "COMPLEXE_MODULE_POWER_ECO_AMOUNT_INT";
    public const string COMPLEXE_MODULE_EFFECTIVENESS_AMOUNT_INT = "COMPLEXE_MODULE_EFFECTIVENESS_AMOUNT_INT";

    /// <summary>
    /// Tag keys stored on system items; POWER_USE_INT is the live cost, recomputed from
    /// POWER_USE_BASE_INT by ApplyPowerEcoAmount.
    /// </summary>
    public const string COMPLEXE_SYSTEM_TAG = "COMPLEXE_SYSTEM_TAG";
    public const string POWER_USE_INT = "POWER_USE_INT";
    public const string POWER_USE_BASE_INT = "POWER_USE_BASE_INT";

    /// <summary>
    /// Marks the item as equipment with zero charge, capacity and rate; the real rate and capacity
    /// only arrive once modules are added and CheckInventoryStatus runs. slotInventory is searched
    /// for the power source each turn, while itenInventory is the equipment's own inventory holding
    /// modules and systems.
    /// </summary>
    public static void InitComplexeEquipment(GameItem item, GameInventory slotInventory, GameInventory itenInventory)
    {
        item.ModifyTag(COMPLEXE_EQUIPMENT_TAG, state => state.Enable().SetBool(true));
        item.ModifyTag(CHARGE_RATE_INT, state => state.Enable().SetInt(0));
        item.ModifyTag(CURRENT_CHARGE_INT, state => state.Enable().SetInt(0));
        item.ModifyTag(MAX_CHARGE_INT, state => state.Enable().SetInt(0));

        item.mayToggleSlotItemFunc = (toggled, _, _) => true;
        item.canToggleSlotItemFunc = (toggled, _, _) => true;


        // Turn-end charging is skipped when the equipment is switched off or when current charge
        // has reached the maximum, which also covers equipment with zero capacity.
        item.onTurnEndSlotItemFunc += (d, parentInventory, slot) =>
        {
            bool isPowerOn = d.GetTagReadonly(POWER_SWITCH_BOOL).GetBool();
            if (!isPowerOn || IsEquipmentCharged(d)) { return; }

            // Only the first power source item found is drawn from, even when several are present.
            List<GameItem> backpackResult = GraphUtils.FindAllChildrenType<GameItem>(slotInventory, b => b.IsTag("power_source_item"), null);
            if (backpackResult.Count > 0)
            {
                int currentPowerInBackpack = backpackResult[0].GetTagReadonly("power_source_item_energy").GetInt();
                int adaptorBandwith = backpackResult[0].GetTagReadonly("power_source_item_bandwidth").GetInt();

                // Power available this turn is the smaller of the source's stored energy and its
                // bandwidth.
                int availablePower = 0;
                if (currentPowerInBackpack < adaptorBandwith)
                {
                    availablePower = currentPowerInBackpack;
                }
                else { availablePower = adaptorBandwith; }

                int currentPowerDraw = d.GetTagReadonly(CURRENT_CHARGE_INT).GetInt();
                int maxCapacitor = d.GetTagReadonly(MAX_CHARGE_INT).GetInt();
                int capactiorChargeRate = d.GetTagReadonly(CHARGE_RATE_INT).GetInt();

                int remainingCapacitor = maxCapacitor - currentPowerDraw;

                int newAvailablePower = 0;
                int amountCharged = 0;
                // Charge moved is capped first by the charge rate, then by the room left in the
                // capacitor, and the source loses exactly what was charged. Example: energy 50,
                // bandwidth 10, rate 15 and charge 95 of 100 give available 10, which is then
                // capped to the 5 remaining, so charge becomes 100 and energy 45.
                if (availablePower >= capactiorChargeRate)
                {
                    newAvailablePower = currentPowerInBackpack - capactiorChargeRate;
                    amountCharged = capactiorChargeRate;
                }
                else
                {
                    newAvailablePower = currentPowerInBackpack - availablePower;
                    amountCharged = availablePower;
                }
                if (amountCharged >= remainingCapacitor) 
                {
                    newAvailablePower = currentPowerInBackpack - remainingCapacitor;
                    amountCharged = remainingCapacitor;
                }

                d.ModifyTag(CURRENT_CHARGE_INT, state => state.SetInt(currentPowerDraw + amountCharged));
                backpackResult[0].ModifyTag("power_source_item_energy", state => state.SetInt(newAvailablePower));
            }
        };

        // Both the add and remove hooks recompute every total; plain assignment replaces any
        // earlier handler on this inventory.
        itenInventory.onSlotAddItemEndFunc = (addedItem, parentInventory, slot) =>
        {
            CheckInventoryStatus(item, itenInventory);
        };

        itenInventory.onSlotRemoveItemEndFunc = (addedItem, parentInventory, slot) =>
        {
            CheckInventoryStatus(item, itenInventory);
        };

        // Flips the power switch; Enable makes sure the tag is active even on the first toggle.
        item.onToggleSlotItemFunc = (i, inventory, _) =>
        {
            bool currentState = !(i.GetTagReadonly(POWER_SWITCH_BOOL).GetBool());
            i.ModifyTag(POWER_SWITCH_BOOL, state => state.Enable().SetBool(currentState));
        };
    }

    /// <summary>
    /// Rebuilds rate and capacity as plain sums over every module, so removing a module lowers both
    /// at once. Example: modules giving capacity 20 and 30 with a stored charge of 70 leave
    /// capacity 50 and clamp the charge down to 50. With no modules, both totals are zero.
    /// </summary>
    public static void CheckBasicModule(List<GameItem> modules, GameItem item)
    {
        int totalChargeRate = 0;
        int totalCapacity = 0;
        int currentCharge = item.GetTagReadonly(CURRENT_CHARGE_INT).GetInt();

        foreach (GameItem module in modules)
        {
            int moduleChargeMod = module.GetTagReadonly(CHARGE_RATE_MODIFIER_INT).GetInt();
            int moduleMaxCapacity = module.GetTagReadonly(MAX_CHARGE_MODIFIER_INT).GetInt();

            totalChargeRate += moduleChargeMod;
            totalCapacity += moduleMaxCapacity;
        }

        if (currentCharge >= totalCapacity) { currentCharge = totalCapacity; }

        item.ModifyTag(CURRENT_CHARGE_INT, state => state.Enable().SetInt(currentCharge));
        item.ModifyTag(CHARGE_RATE_INT, state => state.Enable().SetInt(totalChargeRate));
        item.ModifyTag(MAX_CHARGE_INT, state => state.Enable().SetInt(totalCapacity));
    }

    /// <summary>
    /// For each system, sums the bonuses of only those adjacent items carrying the adjacency tag,
    /// then applies them. The sums start at zero per system, so a system with no such neighbours is
    /// reset to its base values.
    /// </summary>
    public static void CheckAdjacentModule(List<GameItem> systems, GameItem item)
    {
        foreach (GameItem system in systems)
        {
            List<GameItem> adjacentModules = system.FindAdjacentType<GameItem>();
            int moduleBonusPowerReduction = 0;
            int moduleBonusEffectiveness = 0;
            foreach(GameItem module in adjacentModules)
            {
                if(module.IsTag(COMPLEXE_MODULE_ADJACENCY_TAG))
                {
                    int bonusPower = module.GetTagReadonly(COMPLEXE_MODULE_POWER_ECO_AMOUNT_INT).GetInt();
                    moduleBonusPowerReduction += bonusPower;
                    int bonusEffectiveness = module.GetTagReadonly(COMPLEXE_MODULE_EFFECTIVENESS_AMOUNT_INT).GetInt();
                    moduleBonusEffectiveness += bonusEffectiveness;
                }
            }

            ApplyPowerEcoAmount(system, moduleBonusPowerReduction);
            ApplyEffectivenessAmount(system, moduleBonusEffectiveness);
        }
    }

    /// <summary>
    /// Power use is the base plus the summed amount, floored at zero, so a negative amount lowers
    /// it. Example: base 3 with amount -5 gives 0, not -2.
    /// </summary>
    public static void ApplyPowerEcoAmount(GameItem system, int powerReduction)
    {
        int basePowerUsage = system.GetTagReadonly(POWER_USE_BASE_INT).GetInt();
        int newPowerUsage = 0;
        if (basePowerUsage + powerReduction < 0) { newPowerUsage = 0; }
        else { newPowerUsage = basePowerUsage + powerReduction; }

        system.ModifyTag(POWER_USE_INT, state => state.Enable().SetInt(newPowerUsage));
    }

    /// <summary>
    /// Values are rebuilt from their base fields rather than added to the current ones, so repeated
    /// recalculation does not stack bonuses. Effects of any other value type are left unchanged.
    /// </summary>
    public static void ApplyEffectivenessAmount(GameItem system, int totalEffectivenessAmount)
    {
        foreach (CombatAbilityEffect effect in system.effects)
        {
            if (effect.valueType == CombatAbilityEffect.ValueType.standard)
            {
                effect.value = effect.valueBase + totalEffectivenessAmount;
            }
            else if (effect.valueType == CombatAbilityEffect.ValueType.uniform)
            {
                effect.valueLow = effect.valueLowBase + totalEffectivenessAmount;
                effect.valueHigh = effect.valueHighBase + totalEffectivenessAmount;
         }
        }

    }

    /// <summary>
    /// Finds modules and systems anywhere under the inventory, recomputes the equipment totals,
    /// then recomputes the per-system adjacency bonuses.
    /// </summary>
    public static void CheckInventoryStatus(GameItem item, GameInventory inventory)
    {
        List<GameItem> modules = GraphUtils.FindAllChildrenType<GameItem>(inventory, b => b.IsTag(COMPLEXE_MODULE_TAG), null);
        List<GameItem> systems = GraphUtils.FindAllChildrenType<GameItem>(inventory, c => c.IsTag(COMPLEXE_SYSTEM_TAG), null);

        CheckBasicModule(modules, item);
        CheckAdjacentModule(systems, item);
    }

    public static bool IsEquipmentCharged(GameItem item)
    {
        int currentCharge = item.GetTagReadonly(CURRENT_CHARGE_INT).GetInt();
        int maxCapacitor = item.GetTagReadonly(MAX_CHARGE_INT).GetInt();
        // Reaching or exceeding the maximum counts as charged, so equipment with zero capacity
        // never charges.
        if (currentCharge >= maxCapacitor) { return true; }
        return false;
    }

    /// <summary>
    /// Adjacency tags are written only when adjacent is true; CheckAdjacentModule ignores
    /// neighbours without that tag.
    /// </summary>
    public static void InitComplexeModule(GameItem item, int chargeRateMod = 0, int maxChargeMod = 0, bool adjacent = false, int powerEcoAmount = 0, int effectivenessAmount = 0)
    {
        item.ModifyTag(COMPLEXE_MODULE_TAG, state => state.Enable().SetBool(true));
        item.ModifyTag(CHARGE_RATE_MODIFIER_INT, state => state.Enable().SetInt(chargeRateMod));
        item.ModifyTag(MAX_CHARGE_MODIFIER_INT, state => state.Enable().SetInt(maxChargeMod));

        if (adjacent)
        {
            item.ModifyTag(COMPLEXE_MODULE_ADJACENCY_TAG, state => state.Enable().SetBool(true));
            item.ModifyTag(COMPLEXE_MODULE_POWER_ECO_AMOUNT_INT, state => state.Enable().SetInt(powerEcoAmount));
            item.ModifyTag(COMPLEXE_MODULE_EFFECTIVENESS_AMOUNT_INT, state => state.Enable().SetInt(effectivenessAmount));
        }
    }

    /// <summary>
    /// energyPerUse becomes both the base and the live cost; adjacency bonuses later change only
    /// the live value.
    /// </summary>
    public static void InitComplexeSystem(GameItem item, int energyPerUse = 1)
    {
        item.ModifyTag(COMPLEXE_SYSTEM_TAG, state => state.Enable().SetBool(true));
        item.ModifyTag(POWER_USE_INT, state => state.Enable().SetInt(energyPerUse));
        item.ModifyTag(POWER_USE_BASE_INT, state => state.Enable().SetInt(energyPerUse));

        // Assigning an empty delegate first drops any handlers already on the item, so the handler
        // added below is the only one at this point.
        item.onItemTargetItemFunc = (s, t) => { };

        item.onItemTargetItemFunc += (s, t) =>
        {
            // The system acts only when its parent is tagged equipment holding enough charge.
            // Power is spent only if CastAbility reports success, so a failed cast costs nothing.
            GameItem slot = GraphUtils.FindParentType<GameItem>(item, null, null);
            if (slot != null)
            {
                if (slot.IsTag(COMPLEXE_EQUIPMENT_TAG))
                {
                    if (HasPowerToUseComplexeSystem(item, slot))
                    {
                        if (GameMaster.current.raidManager.CastAbility(s, t))
                        {
                            UsePowerForComplexeSystem(item, slot);
                        }
                    }
                }
            }
        };
    }

    public static bool HasPowerToUseComplexeSystem(GameItem system, GameItem equipment)
    {
        // Compares against the live cost, so adjacency bonuses change whether the system is ready.
        int engeryRequired = system.GetTagReadonly(POWER_USE_INT).GetInt();
        int currentPower = equipment.GetTagReadonly(CURRENT_CHARGE_INT).GetInt();
        if (engeryRequired <= currentPower) { return true; }
        return false;
    }

    public static void UsePowerForComplexeSystem(GameItem system, GameItem equipment)
    {
        int engeryRequired = system.GetTagReadonly(POWER_USE_INT).GetInt();
        int currentPower = equipment.GetTagReadonly(CURRENT_CHARGE_INT).GetInt();
        // Subtracts the live cost; the cast handler checks HasPowerToUseComplexeSystem first, so
        // charge does not drop below zero there.
        equipment.ModifyTag(CURRENT_CHARGE_INT, state => state.Enable().SetInt(currentPower - engeryRequired));
    }

    /// <summary>
    /// Writes the switch state, the charge rate, a ten-segment bar of current over maximum charge
    /// and the raw numbers; only items with the equipment tag get any lines.
    /// </summary>
    public static void CreateComplexeEquipmentTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(COMPLEXE_EQUIPMENT_TAG))
        {
            bool powerSwitch = item.GetTagReadonly(POWER_SWITCH_BOOL).GetBool();
            int currentPowerDraw = item.GetTagReadonly(CURRENT_CHARGE_INT).GetInt();
            int maxCapacitor = item.GetTagReadonly(MAX_CHARGE_INT).GetInt();
            int chargeRate = item.GetTagReadonly(CHARGE_RATE_INT).GetInt();

            if (powerSwitch) { builder.AddLine("Switched On", ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan); } 
            else { builder.AddLine("Switched Off", ignoreEmpty: true, color: RenderHandler.ColorPalette.LightRed); }
            builder.AddLine("Charge Speed: " + chargeRate.ToString() + "/Turn", ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan);
            builder.AddLine(" ", ignoreEmpty: true, color: RenderHandler.ColorPalette.None);
            builder.AddLine("Internal Accumulateur:", ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan);
            builder.AddProgressBar(currentPowerDraw / (float)maxCapacitor, 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan, null, " ");
            builder.AddLine("(" + currentPowerDraw.ToString() + "/" + ((float)maxCapacitor).ToString() + ")", ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan);

            if (!powerSwitch) { builder.AddLine("Charging Paused", ignoreEmpty: true, color: RenderHandler.ColorPalette.LightOrange); }
        }
    }


    public static void CreateComplexeModuleTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(COMPLEXE_MODULE_TAG))
        {
            int chargeRateMod = item.GetTagReadonly(CHARGE_RATE_MODIFIER_INT).GetInt();
            int maxCapacityMod = item.GetTagReadonly(MAX_CHARGE_MODIFIER_INT).GetInt();

            // Zero modifiers are left out of the tooltip, and the adjacency lines appear only for
            // modules carrying the adjacency tag.
            if (chargeRateMod != 0) { builder.AddLine("Charge Rate: " + MetaHelper.FormatTooltipInt(chargeRateMod) + "/Turn", ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan); }
            if (maxCapacityMod != 0) { builder.AddLine("Capacitor Size: " + MetaHelper.FormatTooltipInt(maxCapacityMod), ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan); }

            if (item.IsTag(COMPLEXE_MODULE_ADJACENCY_TAG))
            {
                int ecoMod = item.GetTagReadonly(COMPLEXE_MODULE_POWER_ECO_AMOUNT_INT).GetInt();
                int effectivenessMod = item.GetTagReadonly(COMPLEXE_MODULE_EFFECTIVENESS_AMOUNT_INT).GetInt();

                builder.AddLine("Adjacency Bonus:", ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan);
                if (ecoMod != 0) { builder.AddLine("Power Use Modifier: " + MetaHelper.FormatTooltipInt(ecoMod) + "/Turn", ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan); }
                if (effectivenessMod != 0) { builder.AddLine("Effectiveness Modifier: " + MetaHelper.FormatTooltipInt(effectivenessMod) + "/Turn", ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan); }
            }
        }
    }

    public static void CreateComplexeSystemTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(COMPLEXE_SYSTEM_TAG))
        {
            int powerUse = item.GetTagReadonly(POWER_USE_INT).GetInt();
            int maxCapacityMod = item.GetTagReadonly(MAX_CHARGE_MODIFIER_INT).GetInt();

            if (powerUse != 0) { builder.AddLine("Power Use: " + powerUse.ToString(), ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan); }

            // The readiness line appears only when the system sits inside tagged equipment, and it
            // uses the same check as casting.
            GameItem equipment = GraphUtils.FindParentType<GameItem>(item, null, null);
            if (equipment != null)
            {
                if (equipment.IsTag(COMPLEXE_EQUIPMENT_TAG))
                {
                    if(HasPowerToUseComplexeSystem(item, equipment))
                    {
                        builder.AddLine("Ready.", ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan);
                    }
                    else
                    {
                        builder.AddLine("Not Enough Power.", ignoreEmpty: true, color: RenderHandler.ColorPalette.LightOrange);
                    }
                }
            }
        }
    }
}
