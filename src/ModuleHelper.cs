/*
 * Sets up module items and turns their stats into effects on the systems and equipment they plug
 * into, with every value kept in tags on the items passed in. InitModuleItem writes a module's
 * base bonus tags. ComputeModuleEffect sums the TEMP_* tags of the modules and nodes in a slot
 * list into TOTAL_* tags on the system. The Apply* methods then read those totals to set speed,
 * power draw, fuel drain and other rates, so they must run after ComputeModuleEffect. The rest
 * builds module tooltips, marks modules as stuck, and handles electronic-part repairs and
 * upgrades.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds no state of its own; every method reads and writes tags on the items it is given.
/// </summary>
public class ModuleHelper
{
    /// <summary>
    /// Set only when InitModuleItem gets a non-empty description; CreateModuleTooltip shows it only
    /// when this tag is on.
    /// </summary>
    public const string ADDITIONAL_EFFECT_STRING = "ADDITIONAL_EFFECT_STRING";
    /// <summary>
    /// While enabled, the removal predicate set in InitModuleItem refuses to take the module out of
    /// an inventory.
    /// </summary>
    public const string MODULE_STUCK_TAG = "MODULE_STUCK_TAG";
    public const string MODULE_TAG = "MODULE_TAG";
    public const string SHIP_MODULE_TAG = "SHIP_MODULE_TAG";
    public const string MODULE_TYPE = "MODULE_TYPE";
    /// <summary>
    /// Every MODULE_TYPE_* constant below starts with this prefix, which IsModuleTypeTag checks
    /// for.
    /// </summary>
    public const string MODULE_TYPE_PREFIX = "MODULE_TYPE_";
    public const string MODULE_TYPE_UNIVERSAL = "MODULE_TYPE_UNIVERSAL";
    public const string MODULE_TYPE_HYDROPONIC = "MODULE_TYPE_HYDROPONIC";
    public const string MODULE_TYPE_ALARM = "MODULE_TYPE_ALARM";
    public const string MODULE_TYPE_FURNACE = "MODULE_TYPE_FURNACE";
    public const string MODULE_TYPE_NAVIGATION = "MODULE_TYPE_NAVIGATION";
    public const string MODULE_TYPE_HULL = "MODULE_TYPE_HULL";
    public const string MODULE_TYPE_PRINTER = "MODULE_TYPE_PRINTER";
    public const string MODULE_TYPE_CHEM = "MODULE_TYPE_CHEM";
    public const string MODULE_TYPE_EVAPORATOR = "MODULE_TYPE_EVAPORATOR";
    public const string MODULE_TYPE_SCAV_SCANNER = "MODULE_TYPE_SCAV_SCANNER";
    public const string MODULE_TYPE_DNA_MANIPULATOR = "MODULE_TYPE_DNA_MANIPULATOR";
    public const string EQUIPMENT_MODULE_TAG = "EQUIPMENT_MODULE_TAG";

    /// <summary>
    /// Base bonus percentages written by InitModuleItem and scaled by SetBaseStatMult.
    /// </summary>
    public const string BONUS_PERCENTAGE_PERFORMANCE_INT = "BONUS_PERCENTAGE_PERFORMANCE_INT";
    public const string BONUS_PERCENTAGE_EFFICIENCY_INT = "BONUS_PERCENTAGE_EFFICIENCY_INT";
    public const string BONUS_PERCENTAGE_QUALITY_INT = "BONUS_PERCENTAGE_QUALITY_INT";
    /// <summary>
    /// Current percentages that ComputeModuleEffect and SumQualityBonus add up; the tooltip
    /// compares them with the BONUS_* values.
    /// </summary>
    public const string TEMP_PERCENTAGE_PERFORMANCE_INT = "TEMP_PERCENTAGE_PERFORMANCE_INT";
    public const string TEMP_PERCENTAGE_EFFICIENCY_INT = "TEMP_PERCENTAGE_EFFICIENCY_INT";
    public const string TEMP_PERCENTAGE_QUALITY_INT = "TEMP_PERCENTAGE_QUALITY_INT";
    public const string IS_RECEIVING_BONUS_FROM_MODULE_BOOL = "IS_RECEIVING_BONUS_FROM_MODULE_BOOL";
    /// <summary>
    /// Totals stored on the system item, not on the module; the POWER total holds the summed
    /// efficiency bonus.
    /// </summary>
    public const string TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT = "TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT";
    public const string TOTAL_PERCENTAGE_POWER_BONUS_INT = "TOTAL_PERCENTAGE_POWER_BONUS_INT";
    public const string TOTAL_PERCENTAGE_QUALITY_BONUS_INT = "TOTAL_PERCENTAGE_QUALITY_BONUS_INT";

    /// <summary>
    /// Set together by InitNavigationDetectionModule.
    /// </summary>
    public const string DETECTION_ENCOUNTER_NAME = "DETECTION_ENCOUNTER_NAME";
    public const string DETECTION_ENCOUNTER_VALUE_INT = "DETECTION_ENCOUNTER_VALUE_INT";
    public const string MODULE_TIER_INT = "MODULE_TIER_INT";
    /// <summary>
    /// Besides its own use, GetRandomModuleId passes this value to RNG.Roll for the three named
    /// modules.
    /// </summary>
    public const int MODULE_EXTRACT_COST = 10;

    /// <summary>
    /// A null tag returns false. For example, "MODULE_TYPE_HULL" gives true, while "MODULE_TAG" and
    /// "MODULE_TYPE" give false because they lack the trailing underscore.
    /// </summary>
    public static bool IsModuleTypeTag(string tag) { return tag != null && tag.StartsWith(MODULE_TYPE_PREFIX); }

    /// <summary>
    /// initModuleItem
    /// </summary>
    /// <param name="isShipModule">if not, this is an equipment module</param>
    /// <param name="tier"></param> BETA 1.5.1.25 module tier
    /// <param name="description">additional effect shown on the module; empty adds none</param>
    public static void InitModuleItem(GameItem item, string moduleType, int bonusPercentagePerformance = 0, int bonusPercentageEfficiency = 0, int bonusPercentageQuality = 0, bool isShipModule = true, string description = "", int tier = 1)
    {
        // Everything below only adds tags and handlers, so the item should be a fresh instance for
        // the module settings to be the only ones on it.
        item.SetGameItemType("MODULE");
        item.EnableTag(MODULE_TAG, false); 
        item.EnableTag(moduleType, false);
        item.SetType(moduleType);
        // moduleType is stored three ways: as its own enabled tag, as the item type, and as the
        // string value of MODULE_TYPE.
        item.ModifyTag(MODULE_TYPE, (TagState state) => state.Enable().SetString(moduleType), false);
        // The three bonus tags are enabled even when their value is 0, so later GetTagReadonly
        // calls in SetBaseStatMult and the tooltip find them.
        item.ModifyTag(BONUS_PERCENTAGE_PERFORMANCE_INT, (TagState state) => state.Enable().SetInt(bonusPercentagePerformance), false);
        item.ModifyTag(BONUS_PERCENTAGE_EFFICIENCY_INT, (TagState state) => state.Enable().SetInt(bonusPercentageEfficiency), false);
        item.ModifyTag(BONUS_PERCENTAGE_QUALITY_INT, (TagState state) => state.Enable().SetInt(bonusPercentageQuality), false);
        item.ModifyTag(MODULE_TIER_INT, (TagState state) => state.Enable().SetInt(tier), false);

        // Exactly one of SHIP_MODULE_TAG or EQUIPMENT_MODULE_TAG is enabled per call.
        if (isShipModule)
        {
            item.EnableTag(SHIP_MODULE_TAG, false);
        }else
        {
            item.EnableTag(EQUIPMENT_MODULE_TAG, false);
        }
        AudioHelper.InitModule(item);
        // description must not be null, since Equals is called on it. An empty string
        // adds no ADDITIONAL_EFFECT_STRING tag.
        if (!description.Equals(""))
        {
            item.ModifyTag(ADDITIONAL_EFFECT_STRING, (TagState state) => state.Enable().SetString(description), false);
            
        }

        // The lambda checks the item at removal time, so a stuck tag added later by SetModuleStuck
        // blocks removal without running init again.
        item.mayInventoryRemoveItemFunc = (GameItem b, GameInventory _) => !b.IsTag(MODULE_STUCK_TAG);
        // Runs after all base tags are written; SetBaseStatMult makes the same call after it
        // changes them.
        ModuleEffectHelper.ResetAllTempStat(item);
    }

    public static void SetBaseStatMult(GameItem item, float mult, float valueMult = 1f)
    {
        // Reads the tags that InitModuleItem created, so this must run on an item that was already
        // initialized.
        int bonusPercentagePerformance = item.GetTagReadonly(BONUS_PERCENTAGE_PERFORMANCE_INT).GetInt();
        int bonusPercentageEfficiency = item.GetTagReadonly(BONUS_PERCENTAGE_EFFICIENCY_INT).GetInt();
        int bonusPercentageQuality = item.GetTagReadonly(BONUS_PERCENTAGE_QUALITY_INT).GetInt();

        // The cast truncates toward zero. For example, 15 × 1.5 = 22.5 gives 22, and -15 × 1.5
        // gives -22. Calling this twice compounds the multiplier.
        bonusPercentagePerformance = (int)(bonusPercentagePerformance * mult);
        bonusPercentageEfficiency = (int)(bonusPercentageEfficiency * mult);
        bonusPercentageQuality = (int)(bonusPercentageQuality * mult);
        // These calls set values without Enable, relying on the tags already being enabled at
        // init.
        item.ModifyTag(BONUS_PERCENTAGE_PERFORMANCE_INT, (TagState state) => state.SetInt(bonusPercentagePerformance), false);
        item.ModifyTag(BONUS_PERCENTAGE_EFFICIENCY_INT, (TagState state) => state.SetInt(bonusPercentageEfficiency), false);
        item.ModifyTag(BONUS_PERCENTAGE_QUALITY_INT, (TagState state) => state.SetInt(bonusPercentageQuality), false);

        // item value
        int baseValue = (int)(item.unitValue * valueMult);
        // With the default valueMult of 1, unitValue only goes through the int cast.
        item.unitValue = baseValue;
        // Recomputes the temp stats from the new base values, as at the end of InitModuleItem.
        ModuleEffectHelper.ResetAllTempStat(item);
    }

    /// <summary>
    /// The headline number is the temp value. The base value only appears as a second part when the
    /// two differ.
    /// </summary>
    static void AddModuleStatLine(RichTextBuilder builder, string statName, int baseValue, int tempValue)
    {
        // Hides a stat the module doesn't touch at all, such as quality on a module with only a
        // performance bonus.
        if (baseValue == 0 && tempValue == 0) return;

        int net = tempValue;
        // Only positive values get a "+". Negative numbers carry their own "-" from formatting,
        // and zero gets no sign.
        string netVal = net > 0 ? "+" : "";
        // Zero counts as green, and only a negative temp value turns the line red.
        RenderHandler.ColorPalette color = net >= 0 ? RenderHandler.ColorPalette.LightGreen : RenderHandler.ColorPalette.LightRed;

        // With base 10 and temp 10, this gives one line reading "<stat> +10%".
        if (baseValue == tempValue)
        {
            // No module modifier active — single line
            builder.AddLine(LocHelper.BulletLine($"{statName} {netVal}{net}%"), true, color);
        }
        else
        {
            // Module modifier active — main line + base breakdown line
            string baseVal = baseValue > 0 ? "+" : "";
            // Add is used instead of AddLine, so the base part below continues on the same line.
            // Base 10 with temp 25 gives "<stat> +25%" followed by " (<base label>: +10%)", both
            // in the temp value's color.
            builder.Add(LocHelper.BulletLine($"{statName} {netVal}{net}%"),
                color, "", false, false, false, false,
                RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);

            string baseLabel = LocHelper.GetLocalizedMechanic("mech_base_stat");
            builder.AddLine($" ({baseLabel}: {baseVal}{baseValue}%)", true, color);
        }
    }

    public static void CreateModuleTooltip(RichTextBuilder builder, GameItem item)
    {
        // Non-module items get nothing added, not even the header.
        if (!item.IsTag(MODULE_TAG))
        {
            return;
        }

        // Order of output: header, the three stat lines, the extra effect text, the stuck warning,
        // then ModuleEffectHelper's section.
        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_module_effect_header"), true, RenderHandler.ColorPalette.Cyan);

        AddModuleStatLine(builder, LocHelper.GetLocalizedMechanic("mech_module_stat_performance"),
            item.GetTagReadonly(BONUS_PERCENTAGE_PERFORMANCE_INT).GetInt(),
            item.GetTagReadonly(TEMP_PERCENTAGE_PERFORMANCE_INT).GetInt());

        AddModuleStatLine(builder, LocHelper.GetLocalizedMechanic("mech_module_stat_efficiency"),
            item.GetTagReadonly(BONUS_PERCENTAGE_EFFICIENCY_INT).GetInt(),
            item.GetTagReadonly(TEMP_PERCENTAGE_EFFICIENCY_INT).GetInt());

        AddModuleStatLine(builder, LocHelper.GetLocalizedMechanic("mech_module_stat_quality"),
            item.GetTagReadonly(BONUS_PERCENTAGE_QUALITY_INT).GetInt(),
            item.GetTagReadonly(TEMP_PERCENTAGE_QUALITY_INT).GetInt());

        if (item.IsTag(ADDITIONAL_EFFECT_STRING))
        {
            // Shown in LightCyan under the stat lines, with BulletLines applied to the stored
            // description.
            builder.AddLine(LocHelper.BulletLines(item.GetTagReadonly(ADDITIONAL_EFFECT_STRING).GetString()), true, RenderHandler.ColorPalette.LightCyan);
        }

        // Stuck state
        if (item.IsTag(MODULE_STUCK_TAG))
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_module_stuck"), true, RenderHandler.ColorPalette.LightRed);
        }

        // Added last, so any effect details come after the stuck warning.
        ModuleEffectHelper.CreateModuleEffectTooltip(builder, item);
    }

    public static void ComputeModuleEffect(GameInventory invModule, GameItem item, GameItem system)
    {
        // Uses the children of invModule as the active list; the item argument is not read in this
        // overload.
        ComputeModuleEffect(invModule.childItems, system);
    }

    /// <summary>
    /// Uses the same filter as ComputeModuleEffect, so it gives the same quality total without
    /// writing to a system. An empty list returns 0.
    /// </summary>
    public static int SumQualityBonus(List<GameItem> activeModules) {
        int num = 0;
        foreach (GameItem activeModule in activeModules) {
            if (activeModule.IsTag(MODULE_TAG) || activeModule.IsGameItemType("NODE")) {
                num += activeModule.GetTagReadonly(TEMP_PERCENTAGE_QUALITY_INT).GetInt();
            }
        }
        return num;
    }

    /// <summary>
    /// Each call overwrites the system's totals rather than adding to them. A list with no module
    /// or NODE item writes zeros and sets the flag to false.
    /// </summary>
    public static void ComputeModuleEffect(List<GameItem> activeModules, GameItem system)
    {
        int totalBonusPercentagePerformance = 0;
        int totalBonusPercentageEfficiency = 0;
        int totalBonusPercentageQuality = 0;
        bool isBenefitFromModule = false;
        foreach (GameItem gameItem in activeModules)
        {
            // NODE items count even without MODULE_TAG, and their TEMP_* tags are summed in the
            // same way.
            if (gameItem.IsTag(MODULE_TAG) || gameItem.IsGameItemType("NODE")) // ship node augment computation
            {
                totalBonusPercentagePerformance += gameItem.GetTagReadonly(TEMP_PERCENTAGE_PERFORMANCE_INT).GetInt();
                totalBonusPercentageEfficiency += gameItem.GetTagReadonly(TEMP_PERCENTAGE_EFFICIENCY_INT).GetInt();
                totalBonusPercentageQuality += gameItem.GetTagReadonly(TEMP_PERCENTAGE_QUALITY_INT).GetInt();
                // Set to true by any qualifying item, even when all its temp values are 0.
                isBenefitFromModule = true;
            }
        }

        // These tags are set without Enable, unlike the module tags in InitModuleItem.
        system.ModifyTag(IS_RECEIVING_BONUS_FROM_MODULE_BOOL, (TagState state) => state.SetBool(isBenefitFromModule), false);
        system.ModifyTag(TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT, (TagState state) => state.SetInt(totalBonusPercentagePerformance), false);
        system.ModifyTag(TOTAL_PERCENTAGE_POWER_BONUS_INT, (TagState state) => state.SetInt(totalBonusPercentageEfficiency), false);
        system.ModifyTag(TOTAL_PERCENTAGE_QUALITY_BONUS_INT, (TagState state) => state.SetInt(totalBonusPercentageQuality), false);
    }

    public static void ApplyBasicModuleEffect(GameInventory invModule, GameItem item, GameItem system)
    {
        // Reads the totals that ComputeModuleEffect stored, so that call must come first or the
        // previous totals are used.
        int totalBonusPercentagePerformance = system.GetTagReadonly(TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT).GetInt();
        int totalBonusPercentageEfficiency = system.GetTagReadonly(TOTAL_PERCENTAGE_POWER_BONUS_INT).GetInt();
        int totalBonusPercentageQuality = system.GetTagReadonly(TOTAL_PERCENTAGE_QUALITY_BONUS_INT).GetInt();

        // NOTE: for 1.5.0.10, default system may have 0 as tag for MACHINE_PERFORMANCE_RATIO_INT and MACHINE_EFFICIENCY_RATIO_INT
        int baseProcessingSpeed = system.GetTagReadonly("BASE_PROCESSING_SPEED_TAG").GetInt();
        int basePowerUse = system.GetTagReadonly("MACHINERY_DRAWN_POWER_BASE").GetInt();

        // Multiplication comes before the integer division. Base 100 with a 25% bonus gives 100 +
        // 2500/100 = 125. Base 7 with 10% gives 7 + 70/100 = 7.
        int newSpeed = baseProcessingSpeed + (baseProcessingSpeed * totalBonusPercentagePerformance / 100);
        if (system.IsTag("MACHINE_PERFORMANCE_RATIO_INT"))
        {
            int modifiedRatio = system.GetTagReadonly("MACHINE_PERFORMANCE_RATIO_INT").GetInt();
            // A ratio of 0 or less keeps the plain formula above. Otherwise the ratio divides the
            // bonus: base 100, 25% and ratio 2 give 100*25/2 = 1250 (integer), then /100f = 12.5,
            // so 112.5 truncates to 112.
            if (modifiedRatio > 0)
            {
                newSpeed = (int)(baseProcessingSpeed + (baseProcessingSpeed * totalBonusPercentagePerformance / modifiedRatio / 100.0f));
            }
        }
        // The efficiency bonus lowers power draw. Base 200 with 30% gives 200 - 60 = 140.
        int newPowerUse = basePowerUse - (basePowerUse * totalBonusPercentageEfficiency / 100);
        if (system.IsTag("MACHINE_EFFICIENCY_RATIO_INT"))
        {
            int equationValue = system.GetTagReadonly("MACHINE_EFFICIENCY_RATIO_INT").GetInt();
            if (equationValue > 0){
                // Same ratio scheme as speed. Base 200, 30% and ratio 3 give 6000/3 = 2000, then
                // /100f = 20, so 180.
                newPowerUse = (int)(basePowerUse - (basePowerUse * totalBonusPercentageEfficiency / equationValue / 100.0f));
            }
            
        }
        // When both tags are present, the performance bonus also subtracts from power. Base 200,
        // 25% and ratio 2 give 10000/2 = 5000, then /100f = 50 more taken off.
        if (system.IsTag("MACHINE_PERFORMANCE_REDUCES_POWER_TAG") && system.IsTag("MACHINE_PERFORMANCE_RATIO_INT"))
        {
            int modifiedRatio = system.GetTagReadonly("MACHINE_PERFORMANCE_RATIO_INT").GetInt();
            if (modifiedRatio > 0)
            {
                newPowerUse -= (int)(basePowerUse * totalBonusPercentagePerformance / modifiedRatio / 100.0f);
            }
        }
        // Keeps the draw at 1 or more, so bonuses of 100% or above never give zero or negative
        // power use.
        if (newPowerUse < 1) newPowerUse = 1;

        // Writes only the current values; the BASE_* tags stay as they were, so repeated calls
        // don't compound.
        system.ModifyTag("CURRENT_PROCESSING_SPEED_TAG", (TagState state) => state.SetInt(newSpeed), false);
        system.ModifyTag("machinery_drawn_power", (TagState state) => state.SetInt(newPowerUse), false);

    }

    public static int GetAjustedQuality(GameItem machine)
    {
        // A missing tag or a divisor of 0 or less returns 0 and avoids dividing by zero.
        int qualityDivisor = machine.GetTagReadonly("MACHINE_QUALITY_RATIO_INT").GetInt();
        if(qualityDivisor <= 0)
        {
            return 0;
        }
        // Integer division: a total of 45 with divisor 2 gives 22.
        return machine.GetTagReadonly(TOTAL_PERCENTAGE_QUALITY_BONUS_INT).GetInt() / qualityDivisor;
    }

    public static void ApplyModifiedPower(GameItem item)
    {
        // Applies only the plain efficiency formula to SYSTEM_TAG items; no ratio tags or lower
        // bound are applied here.
        if (item.IsTag("SYSTEM_TAG")){
            int basePowerUse = item.GetTagReadonly("MACHINERY_DRAWN_POWER_BASE").GetInt();
            int totalBonusPercentageEfficiency = item.GetTagReadonly(TOTAL_PERCENTAGE_POWER_BONUS_INT).GetInt();
            // Base 50 with a 20% efficiency total gives 50 - 1000/100 = 40.
            int newPowerUse = basePowerUse - (basePowerUse * totalBonusPercentageEfficiency / 100);
            item.ModifyTag("machinery_drawn_power", (TagState state) => state.SetInt(newPowerUse), false);
        }
    }

    public static void ApplyEquipmentModifiedPower(GameItem item)
    {
        if (item.IsTag(EquipmentHelper.EQUIPMENT_TAG)){
            // The base comes from the backup tag, not the live consumption tag, so calling this
            // again does not reduce the value twice.
            int basePowerUse = item.GetTagReadonly(EquipmentHelper.EQUIPMENT_DRAW_CONSUMPTION_BACKUP_INT).GetInt();
            int totalBonusPercentageEfficiency = item.GetTagReadonly(TOTAL_PERCENTAGE_POWER_BONUS_INT).GetInt();
            int newPowerUse = basePowerUse - (basePowerUse * totalBonusPercentageEfficiency / 100);
            item.ModifyTag(EquipmentHelper.EQUIPMENT_DRAW_CONSUMPTION_INT, (TagState state) => state.SetInt(newPowerUse), false);
        }
    }

    public static void ApplyPerformanceNavEffect(GameItem item)
    {
        if (item.IsTag("SYSTEM_TAG_NAVIGATION"))
        {
            int totalBonusPercentagePerformance = item.GetTagReadonly(TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT).GetInt();
            // Integer division steps the result every 50%: 0–49 gives 2, 50 gives 3, 150 or more
            // gives 5 once capped. Values from -49 to 49 give 2, and -50 gives 1.
            int navAlt = ((totalBonusPercentagePerformance / 50) + 2);
            if(navAlt >= 5)
            {
                navAlt = 5;
            }
            item.ModifyTag("NAVIGATION_ALTERNATIF_INT", (TagState state) => state.SetInt(navAlt), false);
        }
    }

    public static void ApplyPerformancePropulsionEffect(GameItem item)
    {
        if (item.IsTag("SYSTEM_TAG_PROPULSION"))
        {
            int totalBonusPercentagePerformance = item.GetTagReadonly(TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT).GetInt();
            int basePropulsionSpeed = item.GetTagReadonly("BASE_PROPULSION_SPEED_INT").GetInt();
            // Base 10 with a 30% performance total gives 10 + 300/100 = 13.
            int newSpeed = basePropulsionSpeed + (basePropulsionSpeed * totalBonusPercentagePerformance / 100);
            item.ModifyTag("PROPULSION_SPEED_INT", (TagState state) => state.SetInt(newSpeed), false);

        }
    }

    public static void ApplyEfficiencyPropulsionEffect(GameItem item)
    {
        if (item.IsTag("SYSTEM_TAG_PROPULSION"))
        {
            int totalBonusPercentageEfficiency = item.GetTagReadonly(TOTAL_PERCENTAGE_POWER_BONUS_INT).GetInt();
            int basePropulsionSpeed = item.GetTagReadonly("BASE_PROPULSION_FUEL_DRAIN_INT").GetInt();
            // The efficiency total lowers fuel drain. Base 20 with 25% gives 20 - 500/100 = 15.
            // There is no lower bound.
            int newFuelConsumption = basePropulsionSpeed - (basePropulsionSpeed * totalBonusPercentageEfficiency / 100);
            item.ModifyTag("PROPULSION_FUEL_DRAIN_INT", (TagState state) => state.SetInt(newFuelConsumption), false);

        }
    }

    public static void ApplyPerformanceWaterRecyclerEffect(GameItem item)
    {
        if (item.IsTag("SYSTEM_TAG_SERVICE"))
        {
            int totalBonusPercentagePerformance = item.GetTagReadonly(TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT).GetInt();
            // Fixed base; the bonus is added as percentage points, not scaled. 50 + 30 gives 80.
            int baseRecyclerPercentage = 50;
            int newPercentage = baseRecyclerPercentage + totalBonusPercentagePerformance;
            // Capped at 100; a negative total can push the result below 50 with no lower limit.
            if(newPercentage > 100)
            {
                newPercentage = 100;
            }
            item.ModifyTag("WATER_RECYCLER_CURRENT_EFFICIENCY_INT", (TagState state) => state.SetInt(newPercentage), false);

        }
    }

    public static void ApplyPerformanceAutonomousMedicalEffect(GameItem item)
    {
        if (item.IsTag("SYSTEM_TAG_SERVICE"))
        {
            int totalBonusPercentagePerformance = item.GetTagReadonly(TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT).GetInt();
            int baseHealRate = 5;
            // Base 5 with 40% gives 5 + 200/100 = 7. This writes the same tag as
            // ApplyPerformanceWaterRecyclerEffect, and both require SYSTEM_TAG_SERVICE, so on one
            // item the value from the later call stays.
            int newHealRate = baseHealRate + (baseHealRate * totalBonusPercentagePerformance / 100);
            item.ModifyTag("WATER_RECYCLER_CURRENT_EFFICIENCY_INT", (TagState state) => state.SetInt(newHealRate), false);

        }
    }

    public static void ApplyPerformanceHullRepairEffect(GameItem item)
    {
        if (item.IsTag("HULL_REPAIR_SYSTEM_TAG"))
        {
            int totalBonusPercentagePerformance = item.GetTagReadonly(TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT).GetInt();
            int baseRepairRate = 2;
            // Small base, so integer division hides small bonuses: 49% gives 2 + 98/100 = 2, while
            // 50% gives 3.
            int newRepairRate = baseRepairRate + (baseRepairRate * totalBonusPercentagePerformance / 100);
            item.ModifyTag("HULL_REPAIR_RATE_INT", (TagState state) => state.SetInt(newRepairRate), false);
        }
    }

    public static void ApplyPerformanceArmorConditionerEffect(GameItem item)
    {
        if (item.IsTag("SYSTEM_TAG_INDUSTRIAL"))
        {
            int totalBonusPercentagePerformance = item.GetTagReadonly(TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT).GetInt();
            int baseHealRate = 5;
            // Same formula as the medical rate: base 5 with 40% gives 7.
            int newHealRate = baseHealRate + (baseHealRate * totalBonusPercentagePerformance / 100);
            item.ModifyTag("ARMOR_CONDITIONER_REPAIR_RATE_INT", (TagState state) => state.SetInt(newHealRate), false);

        }
    }

    public static void ApplyPerformanceMiningDrillEffect(GameItem item)
    {
        if (item.IsTag("MINING_DRILL_SYSTEM"))
        {
            int totalBonusPercentagePerformance = item.GetTagReadonly(TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT).GetInt();
            // With a base of 100 the result is just 100 plus the bonus, so 35% gives 135.
            int baseHealRate = 100;
            int newHealRate = baseHealRate + (baseHealRate * totalBonusPercentagePerformance / 100);
            item.ModifyTag("CURRENT_MINING_POWER_INT", (TagState state) => state.SetInt(newHealRate), false);

        }
    }

    public static void ApplyPerformanceSalvageGantryEffect(GameItem item)
    {
        if (item.IsTag("SALVAGE_GANTRY_SYSTEM"))
        {
            int totalBonusPercentagePerformance = item.GetTagReadonly(TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT).GetInt();
            int baseHealRate = 100;
            // Same as the mining drill: 100 plus the performance total, so -20% gives 80.
            int newHealRate = baseHealRate + (baseHealRate * totalBonusPercentagePerformance / 100);
            item.ModifyTag("CURRENT_SALVAGE_POWER_INT", (TagState state) => state.SetInt(newHealRate), false);

        }
    }

    /// <summary>
    /// Does one thing per call, in priority order: remove heavy bleeding, otherwise light bleeding,
    /// otherwise heal by healRate if health is not at max.
    /// </summary>
    public static void AutonomousMedicalHeal(GameCharacterItem gci, int healRate)
    {
        if (gci.HaveEffect("bleed_heavy"))
        {
            gci.RemoveEffectByID("bleed_heavy");
            return;
        }
        else if (gci.HaveEffect("bleed_light"))
        {
            gci.RemoveEffectByID("bleed_light");
            return;
        }
        else if (gci.health != gci.maxHealth)
        {
            // Runs whenever health differs from maxHealth, after both bleed checks failed.
            gci.HealEntity(healRate);
            return;
        }
        return;
    }

    /// <summary>
    /// Runs the same three checks in the same order as AutonomousMedicalHeal, so it returns true
    /// exactly when a heal call would do something.
    /// </summary>
    public static bool CanAutoMedicalHeal(GameCharacterItem gci)
    {
        if (gci.HaveEffect("bleed_heavy"))
        {
            return true;
        }
        else if (gci.HaveEffect("bleed_light"))
        {
            return true;
        }
        else if (gci.health != gci.maxHealth)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// An empty list counts as done. One character that can still be treated makes the result
    /// false.
    /// </summary>
    public static bool IsAutoMedicalDone(List<GameCharacterItem> list)
    {
        foreach (GameCharacterItem gci in list)
        {
            if (CanAutoMedicalHeal(gci)) return false;
        }
        return true;
    }

    public static void InitNavigationDetectionModule(GameItem item, string eventId, int modifiedOdd)
    {
        // Only the name tag is explicitly enabled; the value tag is set without Enable.
        item.EnableTag(DETECTION_ENCOUNTER_NAME, false);
        item.ModifyTag(DETECTION_ENCOUNTER_NAME, (TagState state) => state.SetString(eventId), false);
        item.ModifyTag(DETECTION_ENCOUNTER_VALUE_INT, (TagState state) => state.SetInt(modifiedOdd), false);
    }

    public static void SetModuleStuck(GameItem gameItem)
    {
        // Items without MODULE_TAG are ignored. Otherwise both the tag and the stuck feature are
        // added; the tag is what the removal predicate from InitModuleItem checks.
        if (gameItem.IsTag(ModuleHelper.MODULE_TAG)){
            gameItem.EnableTag(ModuleHelper.MODULE_STUCK_TAG, false);
            gameItem.AddItemFeature(ItemFeatureList.ModuleStuckFeature());
        }
    }

    public static void SetModuleUnstuck(GameItem gameItem)
    {
        if (gameItem.IsTag(ModuleHelper.MODULE_TAG))
        {
            // Reverses SetModuleStuck by disabling the tag and removing the feature by its id,
            // "moduleStuck".
            gameItem.DisableTag(ModuleHelper.MODULE_STUCK_TAG, false);
            gameItem.RemoveItemFeatureByID("moduleStuck");
        }
    }

    public static void AddStuckRuinedModule(GameItem target)
    {
        GameItem module = DirectoryMaster.Item("system_module_ruined", true);
        // The result of TryAcceptAll is not checked; the module is marked stuck after the insert
        // attempt either way.
        GraphUtils.TryAcceptAll(target, module, -1);
        SetModuleStuck(module);
    }

    public static void AddStuckCorruptedModule(GameItem target)
    {
        GameItem module = DirectoryMaster.Item("system_module_corrupt", true);
        GraphUtils.TryAcceptAll(target, module, -1);
        SetModuleStuck(module);
    }

    public static void AddRandomStuckNormalModule(GameItem target)
    {
        // The id comes from GetRandomModuleId, and ItemSpawner is used here instead of
        // DirectoryMaster.
        GameItem module = ItemSpawner.Spawn(GetRandomModuleId());
        GraphUtils.TryAcceptAll(target, module, -1);
        SetModuleStuck(module);
    }

    public static string GetRandomModuleId()
    {
        // Chained rolls: each branch is reached only when every earlier roll failed. If all six
        // fail, the result is the same performance module as the first branch.
        if (RNG.Roll(23))
        {
            return "random_performance_module";
        }else if (RNG.Roll(23))
        {
            return "random_efficiency_module";
        }else if (RNG.Roll(23))
        {
            return "random_quality_module";
        }else if (RNG.Roll(MODULE_EXTRACT_COST))
        {
            return "system_module_overclock";
        }else if (RNG.Roll(MODULE_EXTRACT_COST))
        {
            return "system_module_eco";
        }else if (RNG.Roll(MODULE_EXTRACT_COST))
        {
            return "system_module_fineness";
        }
        
        return "random_performance_module";
    }

    public static void RestoreModule(GameItem gameItem, GameItem electronicPart)
    {
        // Non-module targets leave both items untouched, including the electronic part.
        if (gameItem.IsTag(MODULE_TAG))
        {
            // Remove electronic part
            electronicPart.Destroy();

            // Restore the module
            GameInventory parent = gameItem.parentInventory;
            gameItem.Destroy();

            // Two chained rolls pick one of three replacements. The quality module comes only when
            // both rolls fail.
            if (RNG.Roll(33))
            {
                // Normal low module
                GraphUtils.EmporiumTryAdd(parent, DirectoryMaster.Item("system_module_performance", true));
            }
            else if(RNG.Roll(33))
            {
                GraphUtils.EmporiumTryAdd(parent, DirectoryMaster.Item("system_module_efficiancy", true));
            }
            else
            {
                // Normal low module
                GraphUtils.EmporiumTryAdd(parent, DirectoryMaster.Item("system_module_quality", true));
            }
        }
    }

    public static void RepairExtractor(GameItem extractor, GameItem electronicPart)
    {
        // Only the item with identifier module_extractor is handled; for any other target the
        // electronic part is kept.
        if (extractor.identifier.Equals("module_extractor"))
        {
            // Add more use count
            UseCountHelper.ModMaxUseCount(extractor, -1);
            // Lowers the maximum use count by one and then replenishes 4 uses.
            UseCountHelper.ReplenishUseCount(extractor, 4);

            // Destroy the electronic part
            electronicPart.Destroy();
        }
    }

    public static bool CanElectronicPartTarget(GameItem electronicPart, GameItem target)
    {
        // Both items must be owned before any other check runs.
        if (!GeneralHelper.IsItemOwned(electronicPart) || !GeneralHelper.IsItemOwned(target))
        {
            return false;
        }

        // Branches are checked in order and the first match returns true. An extractor qualifies
        // only while its current use count differs from its max.
        if (target.identifier.Equals("module_extractor"))
        {
            int maxCount = target.GetTagReadonly("MAX_USE_COUNT_INT").GetInt();
            int currentCount = target.GetTagReadonly("CURRENT_USE_COUNT_INT").GetInt();
            if(maxCount == currentCount)
            {
                return false;
            }
            // A corrupt module qualifies only while it is not stuck.
            return true;
        }else if (!target.IsTag(ModuleHelper.MODULE_STUCK_TAG) && target.IsTag(ModuleHelper.MODULE_TAG) && target.identifier.Equals("system_module_corrupt"))
        {
            // The vending checks look at the parent item of the core, not the core itself.
            return true;
        }else if (target.identifier.Equals("vending_machine_core") && VendingMachineHelper.CanUpgradedAttractiveness(GeneralHelper.GetParentItem(target)))
        {
            return true;
        }else if (target.identifier.Equals("vending_fountain_core") && VendingMachineHelper.CanUpgradedAttractiveness(GeneralHelper.GetParentItem(target)))
        {
            return true;
        }else if (target.identifier.Equals("metal_scanner") && ScavHelper.CanUpgradeScavScanner(target))
        {
            return true;
        }else if (target.identifier.Equals("vacuum_robot") && HusbandryHelper.CanUpgradeVacuumRobot(target))
        {
            return true;
        }else if (target.IsTag("FRIDGE_TAG") && MachineFridge.CanUpgradePowerEfficiency(target))
        {
            // From here on there is no identifier test; each helper alone decides whether the
            // target can be upgraded.
            return true;
        }else if (MachineBottlePrinter.CanUpgradePrinter(target))
        {
            return true;
        }else if (CurrentConverterHelper.CanUpgradeEfficiency(target))
        {
            return true;
        }else if (target.IsTag("RAS_TAG") && MachineRAS.CanUpgradePowerEfficiency(target))
        {
            return true;
        }
        else if (ReactorHelper.CanUpgrade(target))
        {
            return true;
        }

        // Reached only when no branch above matched.
        return false;
    }
}
