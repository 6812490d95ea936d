/*
 * Static helpers that keep a gun's stats, condition, suppression and repair state as integer tags
 * on a GameItem and derive the displayed values from them. InitGun writes the base stats and then
 * calls UpdateCurrentGunStats. That method combines the base tags, the equipment condition feature
 * and any weapon mod children into the current tags. MultiplyBaseStat, SetEquipmentCondition and
 * TryRepairGun each rerun that recompute after changing their inputs, and the tooltips compare
 * current against base. Repairs roll against a chance that grows with each failure. Service guns
 * also count the parts spent on them, so ReturnPlayerParts can give back owned parts plus one new
 * part per use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GunHelper
{
    /// <summary>
    /// Identifier matched exactly by IsSelfDefenceGun, so a stun gun counts as a self-defence gun
    /// even without the FIREARM item type.
    /// </summary>
    public const string STUN_GUN_ID = "stun_gun";

    /// <summary>
    /// Returns false for a null container, otherwise true when GraphUtils.FindChildrenType finds at
    /// least one child that passes IsSelfDefenceGun.
    /// </summary>
    public static bool HasGunInside(GameItem container)
    {
        if (container == null)
        {
            return false;
        }

        List<GameItem> allGuns = GraphUtils.FindChildrenType<GameItem>(container, (x) => IsSelfDefenceGun(x));

        return allGuns.Count > 0;
    }

    /// <summary>
    /// True for any non-null item of game item type FIREARM or carrying the stun gun identifier;
    /// null gives false.
    /// </summary>
    public static bool IsSelfDefenceGun(GameItem item)
    {
        return item != null && (item.IsGameItemType("FIREARM") || item.identifier == STUN_GUN_ID);
    }

    // Service gun

    public const string SERVICE_GUN_TAG = "SERVICE_GUN_TAG";

    /// <summary>
    /// Count of parts spent on this service gun. RepairServiceGun adds one per attempt, whether it
    /// succeeds or fails, and ReturnPlayerParts refunds that many new parts and resets the count to
    /// zero.
    /// </summary>
    public const string SERVICE_GUN_PARTS_USED_INT = "SERVICE_GUN_PARTS_USED_INT";

    /// <summary>
    /// Sum of the values of parts whose repair attempt changed the gun's condition; read through
    /// GetServiceRepairValue and cleared by ReturnPlayerParts.
    /// </summary>
    public const string SERVICE_GUN_REPAIR_VALUE_INT = "SERVICE_GUN_REPAIR_VALUE_INT";

    public static bool IsServiceGun(GameItem item)
    {
        return item != null && item.IsTag(SERVICE_GUN_TAG);
    }

    /// <summary>
    /// Collects the gun's child items that GeneralHelper.IsItemOwned accepts. A null or non-service
    /// gun yields an empty list rather than null, so callers can iterate without checks.
    /// </summary>
    public static List<GameItem> GetPlayerParts(GameItem serviceGun)
    {
        List<GameItem> result = new List<GameItem>();
        if (!IsServiceGun(serviceGun))
        {
            return result;
        }
        List<GameItem> parts = serviceGun.FindAllChildItems();
        foreach (GameItem part in parts)
        {
            if (GeneralHelper.IsItemOwned(part))
            {
                result.Add(part);
            }
        }
        return result;
    }

    public static void ReturnPlayerParts(GameItem serviceGun)
    {
        // Owned parts go back first. For a non-service gun this list is empty, so the early return
        // below leaves that item untouched.
        List<GameItem> parts = GetPlayerParts(serviceGun);
        foreach (GameItem part in parts)
        {
            GraphUtils.EmporiumTryAdd(part);
        }

        if (!IsServiceGun(serviceGun))
        {
            return;
        }

        // add missing parts
        int partsUsed = serviceGun.GetTagReadonly(SERVICE_GUN_PARTS_USED_INT).GetInt();
        // One new gun part per recorded use, e.g. a count of 3 adds three parts. Both counters are
        // then zeroed, so a second call adds nothing more.
        for (int i = 0; i < partsUsed; ++i)
        {
            GraphUtils.EmporiumTryAdd(DirectoryMaster.Item("gun_part"));
        }
        serviceGun.ModifyTag(SERVICE_GUN_PARTS_USED_INT, (state) => { state.Enable().SetInt(0); });
        serviceGun.ModifyTag(SERVICE_GUN_REPAIR_VALUE_INT, (state) => { state.Enable().SetInt(0); });
    }

    public static void RepairServiceGun(GameItem serviceGun, GameItem part)
    {
        // The value is read before TryRepairGun because that call destroys the part.
        int partValue = (int)part.GetCurrentValue(false, false, true, true);
        // The condition before the attempt is kept so the later comparison can tell whether the
        // roll improved it.
        ItemFeatureList.EquipmentCondition currentCondition = GunFrameHelper.GetCondition(serviceGun);
        TryRepairGun(serviceGun, part);

        // The count is read after the attempt and written back plus one, so every attempt counts,
        // whatever the roll.
        int used = serviceGun.GetTagReadonly(SERVICE_GUN_PARTS_USED_INT).GetInt();

        serviceGun.ModifyTag(SERVICE_GUN_PARTS_USED_INT, (state) => { state.Enable().SetInt(used + 1); });

        // Only an improved condition adds the part's value, e.g. a part worth 40 on a gun at 0
        // raises the repair value to 40; a failed roll leaves it unchanged.
        if (GunFrameHelper.GetCondition(serviceGun) != currentCondition)
        {
            int repairValue = serviceGun.GetTagReadonly(SERVICE_GUN_REPAIR_VALUE_INT).GetInt();
            serviceGun.ModifyTag(SERVICE_GUN_REPAIR_VALUE_INT, (state) => { state.Enable().SetInt(repairValue + partValue); });
        }
    }

    /// <summary>
    /// Zero for null or non-service guns, otherwise the stored sum.
    /// </summary>
    public static int GetServiceRepairValue(GameItem gun)
    {
        if (!IsServiceGun(gun))
        {
            return 0;
        }
        return gun.GetTagReadonly(SERVICE_GUN_REPAIR_VALUE_INT).GetInt();
    }

    // Gun tags

    public const string GUN_FIREPOWER_TAG = "GUN_FIREPOWER_TAG";

    public const string GUN_STYLE_TAG = "GUN_STYLE_TAG";

    public const string GUN_RELIABILITY_TAG = "GUN_RELIABILITY_TAG";

    public const string GUN_RECOIL_TAG = "GUN_RECOIL_TAG";

    public const string GUN_ERGONOMICS_TAG = "GUN_ERGONOMICS_TAG";

    public const string GUN_ACCURACY_TAG = "GUN_ACCURACY_TAG";

    /// <summary>
    /// Current tags hold computed stats and only UpdateCurrentGunStats writes them; the base tags
    /// above are written by InitGun and MultiplyBaseStat.
    /// </summary>
    public const string GUN_CURRENT_FIREPOWER_TAG = "GUN_CURRENT_FIREPOWER_TAG";

    public const string GUN_CURRENT_STYLE_TAG = "GUN_CURRENT_STYLE_TAG";

    public const string GUN_CURRENT_RELIABILITY_TAG = "GUN_CURRENT_RELIABILITY_TAG";

    public const string GUN_CURRENT_RECOIL_TAG = "GUN_CURRENT_RECOIL_TAG";

    public const string GUN_CURRENT_ERGONOMICS_TAG = "GUN_CURRENT_ERGONOMICS_TAG";

    public const string GUN_CURRENT_ACCURACY_TAG = "GUN_CURRENT_ACCURACY_TAG";

    public const string GUN_CALIBER_TAG = "GUN_CALIBER_TAG";

    public const string GUN_SIZE_TAG = "GUN_SIZE_TAG";

    public const string GUN_SUPPRESSED_TAG = "GUN_SUPPRESSED_TAG";

    /// <summary>
    /// Suppression levels are ordered so UpdateCurrentGunStats can keep the highest one found among
    /// the mods by plain comparison.
    /// </summary>
    public const int SUPPRESSED_NONE = 0;

    public const int SUPPRESSED_MAKESHIFT = 1;

    public const int SUPPRESSED_PROPER = 2;

    // calibers

    public const int CALIBER_22SR = 22;
    /// <summary>
    /// Each caliber value is both the integer stored in GUN_CALIBER_TAG and the key GetCaliberName
    /// switches on, so the values must stay distinct.
    /// </summary>
    public const int CALIBER_10MM = 10;
    public const int CALIBER_45AFP = 45;
    public const int CALIBER_12GAUGE = 12;

    /// <summary>
    /// Known calibers map to a localized name with a fixed fallback; any other value is printed as
    /// its number, e.g. 9 gives "9".
    /// </summary>
    public static string GetCaliberName(int caliber)
    {
        switch (caliber)
        {
            case CALIBER_22SR:
                return LocHelper.GetLocalizedMechanicOrDefault("mech_caliber_22sr", ".22 SR");
            case CALIBER_10MM:
                return LocHelper.GetLocalizedMechanicOrDefault("mech_caliber_10mm", "10mm");
            case CALIBER_45AFP:
                return LocHelper.GetLocalizedMechanicOrDefault("mech_caliber_45afp", ".45 AFP");
            case CALIBER_12GAUGE:
                return LocHelper.GetLocalizedMechanicOrDefault("mech_caliber_12gauge", "12 gauge");
            default:
                return "" + caliber;
        }
    }

    /// <summary>
    /// Null and non-ammunition items give false. An item matches by its own caliber tag or, failing
    /// that, by its AMMO_BOX_CONTENT_CALIBER_TAG value.
    /// </summary>
    public static bool IsAmmunitionOfCaliber(GameItem item, int caliber)
    {
        if (item == null || !item.IsTag("AMMUNITION"))
        {
            return false;
        }

        if (item.IsTag(GUN_CALIBER_TAG) && item.GetTagReadonly(GUN_CALIBER_TAG).GetInt() == caliber)
        {
            return true;
        }

        if (item.IsTag("AMMO_BOX_CONTENT_CALIBER_TAG") && item.GetTagReadonly("AMMO_BOX_CONTENT_CALIBER_TAG").GetInt() == caliber)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The base and current tag of each stat share one label. Size, suppression and caliber have
    /// their own labels, and any other id is returned unchanged.
    /// </summary>
    public static string IDToString(string id)
    {
        if (id == GUN_FIREPOWER_TAG || id == GUN_CURRENT_FIREPOWER_TAG)
        {
            return LocHelper.GetLocalizedMechanic("mech_gun_firepower");
        }
        if (id == GUN_STYLE_TAG || id == GUN_CURRENT_STYLE_TAG)
        {
            return LocHelper.GetLocalizedMechanic("mech_gun_style");
        }
        if (id == GUN_RELIABILITY_TAG || id == GUN_CURRENT_RELIABILITY_TAG)
        {
            return LocHelper.GetLocalizedMechanic("mech_gun_reliability");
        }
        if (id == GUN_RECOIL_TAG || id == GUN_CURRENT_RECOIL_TAG)
        {
            return LocHelper.GetLocalizedMechanic("mech_gun_recoil");
        }
        if (id == GUN_ERGONOMICS_TAG || id == GUN_CURRENT_ERGONOMICS_TAG)
        {
            return LocHelper.GetLocalizedMechanic("mech_gun_ergonomics");
        }
        if (id == GUN_ACCURACY_TAG || id == GUN_CURRENT_ACCURACY_TAG)
        {
            return LocHelper.GetLocalizedMechanic("mech_gun_accuracy");
        }
        if (id == GUN_SIZE_TAG)
        {
            return LocHelper.GetLocalizedMechanic("mech_gun_size");
        }
        if (id == GUN_SUPPRESSED_TAG)
        {
            return LocHelper.GetLocalizedMechanic("mech_gun_suppressed");
        }
        if (id == GUN_CALIBER_TAG)
        {
            return LocHelper.GetLocalizedMechanicOrDefault("mech_gun_caliber", "Caliber");
        }
        return id;
    }

    /// <summary>
    /// Marks items that carry the full stat set written by InitGun. MultiplyBaseStat,
    /// CreateTooltip, DisassembleWeapon, CanRepair and GetRefurbishChance all check it first.
    /// </summary>
    public const string ADV_GUN_TAG = "ADV_GUN_TAG";

    /// <summary>
    /// Base repair chance, set by InitGun with a default of 5. GetRefurbishChance adds
    /// GUN_CURRENT_REPAIRBILITY_TAG to it.
    /// </summary>
    public const string GUN_REPAIRBILITY_TAG = "GUN_REPAIRBILITY_TAG";

    public const string GUN_CURRENT_REPAIRBILITY_TAG = "GUN_CURRENT_REPAIRBILITY_TAG";

    /// <summary>
    /// Every stat tag is enabled and set, and the current repairability starts at zero.
    /// UpdateCurrentGunStats then runs so the current tags exist before a tooltip reads them.
    /// </summary>
    public static void InitGun(GameItem item, int firepower = 0, int style = 0, int reliability = 0, int recoil = 0, int ergonomics = 0, int accuracy = 0, int caliber = CALIBER_22SR, int repairbility = 5, bool moddable = true)
    {
        item.ModifyTag(GUN_FIREPOWER_TAG, (state) => { state.Enable().SetInt(firepower); });
        item.ModifyTag(GUN_STYLE_TAG, (state) => { state.Enable().SetInt(style); });
        item.ModifyTag(GUN_RELIABILITY_TAG, (state) => { state.Enable().SetInt(reliability); });
        item.ModifyTag(GUN_RECOIL_TAG, (state) => { state.Enable().SetInt(recoil); });
        item.ModifyTag(GUN_ERGONOMICS_TAG, (state) => { state.Enable().SetInt(ergonomics); });
        item.ModifyTag(GUN_ACCURACY_TAG, (state) => { state.Enable().SetInt(accuracy); });
        item.ModifyTag(GUN_CALIBER_TAG, (state) => { state.Enable().SetInt(caliber); });
        item.ModifyTag(GUN_REPAIRBILITY_TAG, (state) => { state.Enable().SetInt(repairbility); });
        item.ModifyTag(GUN_CURRENT_REPAIRBILITY_TAG, (state) => { state.Enable().SetInt(0); });

        item.EnableTag(ADV_GUN_TAG);
        if (moddable)
        {
            item.SetGameItemType("MODDABLE");
        }

        UpdateCurrentGunStats(item);
    }

    /// <summary>
    /// multiplier is a percentage change. It is shifted by 100 and applied with integer division,
    /// so 20 turns firepower 50 into 50*120/100 = 60, and -50 halves each stat, rounding toward
    /// zero.
    /// </summary>
    public static void MultiplyBaseStat(GameItem item, int multiplier)
    {
        if (item == null)
        {
            Debug.LogError($"GunHelper.MultiplyBaseStat: item is null");
            return;
        }

        if (!item.IsTag(ADV_GUN_TAG))
        {
            Debug.LogError($"GunHelper.MultiplyBaseStat: item does not have {ADV_GUN_TAG}");
            return;
        }

        // Only base tags change here; the current values come from the recompute at the end.
        multiplier += 100;
        item.ModifyTag(GUN_FIREPOWER_TAG, (state) => { state.SetInt(item.GetTagReadonly(GUN_FIREPOWER_TAG).GetInt() * multiplier / 100); });
        item.ModifyTag(GUN_STYLE_TAG, (state) => { state.SetInt(item.GetTagReadonly(GUN_STYLE_TAG).GetInt() * multiplier / 100); });
        item.ModifyTag(GUN_RELIABILITY_TAG, (state) => { state.SetInt(item.GetTagReadonly(GUN_RELIABILITY_TAG).GetInt() * multiplier / 100); });
        item.ModifyTag(GUN_RECOIL_TAG, (state) => { state.SetInt(item.GetTagReadonly(GUN_RECOIL_TAG).GetInt() * multiplier / 100); });
        item.ModifyTag(GUN_ERGONOMICS_TAG, (state) => { state.SetInt(item.GetTagReadonly(GUN_ERGONOMICS_TAG).GetInt() * multiplier / 100); });
        item.ModifyTag(GUN_ACCURACY_TAG, (state) => { state.SetInt(item.GetTagReadonly(GUN_ACCURACY_TAG).GetInt() * multiplier / 100); });
        UpdateCurrentGunStats(item);
    }

    /// <summary>
    /// Each stat is computed as base * percent / 100 + flat. The percent starts at 100 and is
    /// shifted by the condition and by every mod's stat tag, while flat sums every mod's MOD_BASE
    /// tag.
    /// </summary>
    public static void UpdateCurrentGunStats(GameItem item)
    {
        int firepowerBonus = 100;
        int styleBonus = 100;
        int reliabilityBonus = 100;
        int recoilBonus = 100;
        int ergonomicsBonus = 100;
        int accuracyBonus = 100;

        int firepowerAddition = 0;
        int styleAddition = 0;
        int reliabilityAddition = 0;
        int recoilAddition = 0;
        int ergonomicsAddition = 0;
        int accuracyAddition = 0;

        int conditionBonus = 0;
        // No condition feature, or an identifier not listed below, leaves the shift at 0, the same
        // as good.
        string conditionID = item.FindItemFeatureByCategory("CATEGORY_EQUIPMENT_CONDITION")?.realCondition.identifier;
        if (conditionID != null)
        {
            if (conditionID.Equals("equipment_condition_new"))
            {
                conditionBonus = 30;
            }
            else if (conditionID.Equals("equipment_condition_excellent"))
            {
                conditionBonus = 15;
            }
            else if (conditionID.Equals("equipment_condition_good"))
            {
                conditionBonus = 0;
            }
            else if (conditionID.Equals("equipment_condition_fair"))
            {
                conditionBonus = -15;
            }
            else if (conditionID.Equals("equipment_condition_poor"))
            {
                conditionBonus = -30;
            }
        }
        // The condition shift applies to all six stats alike, e.g. poor gives 70 percent before
        // mods.
        firepowerBonus += conditionBonus;
        styleBonus += conditionBonus;
        reliabilityBonus += conditionBonus;
        recoilBonus += conditionBonus;
        ergonomicsBonus += conditionBonus;
        accuracyBonus += conditionBonus;

        // Suppression is reset before the scan, so removing a suppressor mod clears it; the loop
        // then raises it to the best level found.
        item.ModifyTag(GUN_SUPPRESSED_TAG, (state) => { state.Enable().SetInt(SUPPRESSED_NONE); });
        
        // Only children tagged WEAPON_MOD_TAG count. Their stat tags are read as percentage
        // points, while their MOD_BASE tags are flat amounts.
        foreach (GameItem child in GraphUtils.FindAllChildrenType<GameItem>(item))
        {
            if (child.IsTag("WEAPON_MOD_TAG"))
            {
                firepowerBonus += child.GetTagReadonly(GUN_FIREPOWER_TAG).GetInt();
                styleBonus += child.GetTagReadonly(GUN_STYLE_TAG).GetInt();
                reliabilityBonus += child.GetTagReadonly(GUN_RELIABILITY_TAG).GetInt();
                recoilBonus += child.GetTagReadonly(GUN_RECOIL_TAG).GetInt();
                ergonomicsBonus += child.GetTagReadonly(GUN_ERGONOMICS_TAG).GetInt();
                accuracyBonus += child.GetTagReadonly(GUN_ACCURACY_TAG).GetInt();

                firepowerAddition += child.GetTagReadonly("MOD_BASE_FIREPOWER_TAG").GetInt();
                styleAddition += child.GetTagReadonly("MOD_BASE_STYLE_TAG").GetInt();
                reliabilityAddition += child.GetTagReadonly("MOD_BASE_RELIABILITY_TAG").GetInt();
                recoilAddition += child.GetTagReadonly("MOD_BASE_RECOIL_TAG").GetInt();
                ergonomicsAddition += child.GetTagReadonly("MOD_BASE_ERGONOMICS_TAG").GetInt();
                accuracyAddition += child.GetTagReadonly("MOD_BASE_ACCURACY_TAG").GetInt();

                if (child.IsTag("MOD_SUPPRESSOR_TAG"))
                {
                    // A MAKESHIFT suppressor gives level 1 and any other suppressor gives 2; a
                    // lower level never overwrites a higher one.
                    int level = child.IsGameItemType("MAKESHIFT") ? SUPPRESSED_MAKESHIFT : SUPPRESSED_PROPER;
                    int currentLevel = item.GetTagReadonly(GUN_SUPPRESSED_TAG).GetInt();
                    if (level > currentLevel)
                    {
                        item.ModifyTag(GUN_SUPPRESSED_TAG, (state) => { state.Enable().SetInt(level); });
                    }
                }
            }
        }

        // Example: base firepower 40, excellent condition (+15) and one mod with firepower 10 and
        // base firepower 3 give 40*125/100 + 3 = 53.
        int firepower = item.GetTagReadonly(GUN_FIREPOWER_TAG).GetInt() * firepowerBonus / 100 + firepowerAddition;
        int style = item.GetTagReadonly(GUN_STYLE_TAG).GetInt() * styleBonus / 100 + styleAddition;
        int reliability = item.GetTagReadonly(GUN_RELIABILITY_TAG).GetInt() * reliabilityBonus / 100 + reliabilityAddition;
        int recoil = item.GetTagReadonly(GUN_RECOIL_TAG).GetInt() * recoilBonus / 100 + recoilAddition;
        int ergonomics = item.GetTagReadonly(GUN_ERGONOMICS_TAG).GetInt() * ergonomicsBonus / 100 + ergonomicsAddition;
        int accuracy = item.GetTagReadonly(GUN_ACCURACY_TAG).GetInt() * accuracyBonus / 100 + accuracyAddition;

        item.ModifyTag(GUN_CURRENT_FIREPOWER_TAG, (state) => { state.Enable().SetInt(firepower); });
        item.ModifyTag(GUN_CURRENT_STYLE_TAG, (state) => { state.Enable().SetInt(style); });
        item.ModifyTag(GUN_CURRENT_RELIABILITY_TAG, (state) => { state.Enable().SetInt(reliability); });
        item.ModifyTag(GUN_CURRENT_RECOIL_TAG, (state) => { state.Enable().SetInt(recoil); });
        item.ModifyTag(GUN_CURRENT_ERGONOMICS_TAG, (state) => { state.Enable().SetInt(ergonomics); });
        item.ModifyTag(GUN_CURRENT_ACCURACY_TAG, (state) => { state.Enable().SetInt(accuracy); });
        // Size is refreshed from GetModifiedItemSize on each recompute, so it follows the attached
        // mods like the stats do.
        item.ModifyTag(GUN_SIZE_TAG, (state) => { state.Enable().SetInt(item.GetModifiedItemSize()); });
    }

    /// <summary>
    /// Nothing is written when the base tag is absent. The current value is coloured against the
    /// base, and the base is appended in parentheses only when the two differ, e.g. "53 (40)".
    /// </summary>
    public static void CreateTooltipLine(RichTextBuilder builder, GameItem item, string tag, string currentTag, string label)
    {
        if (item.IsTag(tag))
        {
            int normal = item.GetTagReadonly(tag).GetInt();
            int current = item.GetTagReadonly(currentTag).GetInt();

            builder.Add(label + ": ", RenderHandler.ColorPalette.LightBlue);
            builder.Add("" + current, GetColor(current, normal));

            if (current != normal)
            {
                builder.AddLine("(" + normal + ")", true, RenderHandler.ColorPalette.LightBlue);
            }
            else
            {
                builder.AddLine();
            }
        }
    }

    /// <summary>
    /// Writes the six stat lines in a fixed order for items with ADV_GUN_TAG; other items add
    /// nothing.
    /// </summary>
    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!item.IsTag(GunHelper.ADV_GUN_TAG))
        {
            return;
        }

        GunHelper.CreateTooltipLine(builder, item, GUN_FIREPOWER_TAG, GUN_CURRENT_FIREPOWER_TAG, GunHelper.IDToString(GUN_FIREPOWER_TAG));
        GunHelper.CreateTooltipLine(builder, item, GUN_STYLE_TAG, GUN_CURRENT_STYLE_TAG, GunHelper.IDToString(GUN_STYLE_TAG));
        GunHelper.CreateTooltipLine(builder, item, GUN_RELIABILITY_TAG, GUN_CURRENT_RELIABILITY_TAG, GunHelper.IDToString(GUN_RELIABILITY_TAG));
        GunHelper.CreateTooltipLine(builder, item, GUN_RECOIL_TAG, GUN_CURRENT_RECOIL_TAG, GunHelper.IDToString(GUN_RECOIL_TAG));
        GunHelper.CreateTooltipLine(builder, item, GUN_ERGONOMICS_TAG, GUN_CURRENT_ERGONOMICS_TAG, GunHelper.IDToString(GUN_ERGONOMICS_TAG));
        GunHelper.CreateTooltipLine(builder, item, GUN_ACCURACY_TAG, GUN_CURRENT_ACCURACY_TAG, GunHelper.IDToString(GUN_ACCURACY_TAG));
    }

    /// <summary>
    /// The previous condition feature is removed before the new one is added. Stats are recomputed
    /// because the condition shift feeds every current value.
    /// </summary>
    public static void SetEquipmentCondition(GameItem item, ItemFeatureList.EquipmentCondition condition)
    {
        if (item == null)
        {
            Debug.LogError($"GunHelper.SetEquipmentCondition: item is null");
            return;
        }

        item.RemoveFeatureByCategory("CATEGORY_EQUIPMENT_CONDITION");
        ItemFeature feature = ItemFeatureList.EquipementConditionFeature(condition);
        item.AddItemFeature(feature);

        UpdateCurrentGunStats(item);
    }


    /// <summary>
    /// Steps condition up one level: poor to fair, fair to good, good to excellent. Excellent, new
    /// and unrecognised identifiers are left as they are, so this never produces new.
    /// </summary>
    public static void ImproveEquipmentCondition(GameItem item)
    {
        if (item == null)
        {
            Debug.LogError($"GunHelper.ImproveEquipmentCondition: item is null");
            return;
        }

        ItemFeature feature = item.FindItemFeatureByCategory("CATEGORY_EQUIPMENT_CONDITION");
        if (feature == null)
        {
            Debug.LogError($"GunHelper.ImproveEquipmentCondition: item does not have equipment condition feature");
            return;
        }

        ItemCondition condition = feature.realCondition;
        if (condition.identifier.Equals("equipment_condition_poor"))
        {
            SetEquipmentCondition(item, ItemFeatureList.EquipmentCondition.Fair);
        }
        else if (condition.identifier.Equals("equipment_condition_fair"))
        {
            SetEquipmentCondition(item, ItemFeatureList.EquipmentCondition.Good);
        }
        else if (condition.identifier.Equals("equipment_condition_good"))
        {
            SetEquipmentCondition(item, ItemFeatureList.EquipmentCondition.Excellent);
        }
    }

    /// <summary>
    /// Above base is green, equal is blue and below is orange.
    /// </summary>
    public static RenderHandler.ColorPalette GetColor(int valueCurrent, int valueNormal)
    {
        RenderHandler.ColorPalette format = RenderHandler.ColorPalette.LightOrange;
        if (valueCurrent > valueNormal)
        {
            format = RenderHandler.ColorPalette.LightGreen;
        }
        else if (valueCurrent == valueNormal)
        {
            format = RenderHandler.ColorPalette.LightBlue;
        }
        return format;
    }

    /// <summary>
    /// Does nothing for items without ADV_GUN_TAG or without a parent inventory. The inventory is
    /// held in a local so the yield is added to it after the gun is destroyed.
    /// </summary>
    public static void DisassembleWeapon(GameItem targetItem)
    {
        if (!targetItem.IsTag(ADV_GUN_TAG))
        {
            return;
        }

        GameInventory inv = targetItem.parentInventory;
        if (inv == null)
        {
            return;
        }

        targetItem.TryUnloadAll();
        targetItem.Destroy();

        // Yields by identifier: printed gun gives 2 plastic; handmade pistol gives 2 parts, 1
        // plastic and 2 scrap; heavy handmade pistol gives 2 parts, 1 plastic and 4 scrap, plus
        // one part for the _s variant. Any identifier not listed is destroyed with nothing added.
        if (targetItem.IsID("printed_gun"))
        {
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("printer_plastic"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("printer_plastic"));
        }
        else if (targetItem.IsID("handmade_pistol"))
        {
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("printer_plastic"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("scrap_metal"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("scrap_metal"));
        }
        else if (targetItem.IsID("heavy_handmade_pistol") || targetItem.IsID("heavy_handmade_pistol_s"))
        {
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("printer_plastic"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("scrap_metal"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("scrap_metal"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("scrap_metal"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("scrap_metal"));

            if (targetItem.IsID("heavy_handmade_pistol_s"))
            {
                GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            }
        }
        else if (targetItem.IsID("glock_receiver") || targetItem.IsID("revolver_short_tac"))
        {
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));

            if (targetItem.IsID("revolver_short_tac"))
            {
                GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            }
        }
        else if (targetItem.IsID("revolver"))
        {
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
        }
        else if (targetItem.IsID("smg"))
        {
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
        }
        else if (targetItem.IsID("shotgun"))
        {
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
            GraphUtils.EmporiumTryAdd(inv, DirectoryMaster.Item("gun_part"));
        }

        // The sound plays for every gun that passed the guards, including those that yield
        // nothing.
        EmporiumAudioPlayer.Instance.ratchet.Play();
    }

    /// <summary>
    /// The chance grows with each failure, because a failed roll stores the whole chance as the new
    /// current bonus. With base 5 the chances run 5, 10, 15, 20 on successive failures, and a
    /// success resets the bonus to 0.
    /// </summary>
    public static void TryRepairGun(GameItem targetItem, GameItem sourceItem)
    {
        int newRepairbility = GetRefurbishChance(targetItem);

        if (RNG.Roll(newRepairbility))
        {
            newRepairbility = 0;
            AudioManager.Instance.Play2("modding1");

            ImproveEquipmentCondition(targetItem);
        }
        else
        {
            AudioManager.Instance.Play2("modding2");
        }

        // The source item is consumed whatever the outcome. Stats are recomputed afterwards
        // because a success changes the condition.
        sourceItem.Destroy();
        targetItem.ModifyTag(GUN_CURRENT_REPAIRBILITY_TAG, (state) => { state.Enable().SetInt(newRepairbility); });
        UpdateCurrentGunStats(targetItem);
    }

    /// <summary>
    /// False for null items, items without ADV_GUN_TAG and guns without a condition feature. New
    /// and excellent also give false, since ImproveEquipmentCondition raises neither.
    /// </summary>
    public static bool CanRepair(GameItem targetItem)
    {
        if (targetItem == null || !targetItem.IsTag(ADV_GUN_TAG))
        {
            return false;
        }

        ItemFeature feature = targetItem.FindItemFeatureByCategory("CATEGORY_EQUIPMENT_CONDITION");
        if (feature == null)
        {
            return false;
        }

        ItemCondition condition = feature.realCondition;
        return !(condition.identifier.Equals("equipment_condition_new") || condition.identifier.Equals("equipment_condition_excellent"));

    }

    /// <summary>
    /// Returns the base plus the accumulated bonus, e.g. base 5 and bonus 10 give 15. Null items
    /// and items without ADV_GUN_TAG give 0.
    /// </summary>
    public static int GetRefurbishChance(GameItem item)
    {
        if (item == null || !item.IsTag(ADV_GUN_TAG))
        {
            return 0;
        }

        int repairbilityCurrent = item.GetTagReadonly(GUN_CURRENT_REPAIRBILITY_TAG).GetInt();
        int repairbilityBase = item.GetTagReadonly(GUN_REPAIRBILITY_TAG).GetInt();
        return repairbilityCurrent + repairbilityBase;
    }
}
