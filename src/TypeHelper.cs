/*
 * Defines the string constants used as item type names, plus two lists of them. It also maps a
 * type constant to a localized display name and to one of eight category colors.
 * GetTypeDisplayName builds its key from the lowercased constant, so each constant needs a
 * matching "type_" entry in the localization data. GetTypeColor groups related subtypes under
 * their parent's color, and any constant not listed falls through to the default color.
 */
using System.Collections.Generic;
using UnityEngine;

public class TypeHelper
{
    public const string TYPE_TAG = "TYPE_TAG";
    public const int MAX_TYPE = 20;
    // Major types
    public const string FOOD = "FOOD";
    public const string MEDICAL = "MEDICAL";
    public const string MATERIAL = "MATERIAL";
    public const string HOUSEHOLD_GOOD = "HOUSEHOLD_GOOD";
    public const string SUBSTANCE = "SUBSTANCE";
    public const string WEAPON = "WEAPON";
    public const string NOT_FOR_RESALE = "NOT_FOR_RESALE";
    public const string SUPPLY_CRATE = "SUPPLY_CRATE";
    public const string TOOL = "TOOL";
    public const string MEDICAL_TOOL = "MEDICAL_TOOL";
    public const string ALL_TYPE = "ALL_TYPE";
    public const string ALL_TYPE_EXCEPT_CONTRABAND = "ALL_TYPE_EXCEPT_CONTRABAND";
    /// <summary>
    /// A subset used as top-level categories; it includes WATER, ARMOR, MODULE and AMMUNITION but
    /// not NOT_FOR_RESALE, SUPPLY_CRATE or MEDICAL_TOOL. Constants declared further down can be
    /// used here because they are compile-time constants.
    /// </summary>
    public static readonly List<string> MAJOR_TYPES_LIST = new List<string>
    {
        FOOD, MEDICAL, MATERIAL, HOUSEHOLD_GOOD, SUBSTANCE, WEAPON, WATER, ARMOR, TOOL, MODULE, AMMUNITION
    };
    /// <summary>
    /// Every concrete type constant except the ALL_TYPE and ALL_TYPE_EXCEPT_CONTRABAND selectors. A
    /// new type constant has to be added here by hand.
    /// </summary>
    public static readonly List<string> ALL_TYPES_LIST = new List<string>
    {
        FOOD, MEDICAL, MATERIAL, HOUSEHOLD_GOOD, SUBSTANCE, WEAPON, NOT_FOR_RESALE, SUPPLY_CRATE, TOOL, MEDICAL_TOOL, CONTRABAND, RESTRICTED_1, RESTRICTED_2, RESTRICTED_3, MAKESHIFT, LOWTECH, MIDLINE, HIGHEND, RARE, LUXURY_ITEM, ART,     WATER, WATER_RATION, FARMING_SUPPLIES, CHEMICAL_SUPPLIES, FRESH_FOOD, PROCESSED_FOOD, TREAT, BREVAGE, DOCUMENT, ACCESS_CARD, SEED, MODIFIED_SEED, BASIC_MATERIAL, REFINED_MATERIAL, ENERGY_CELL, NARCOTIC, POISON, STORAGE, WATER_PURIFICATION_SUPPLY, OXYGEN_SUPPLY, ALCOHOL, MELEE_WEAPON, FIREARM, MODDABLE, AMMUNITION, MUNITION, GUN_MOD, MODULE, NODE, HYDROPONIC_MODULE, ALARM_MODULE, PRINTER_MODULE, EVAPORATOR_MODULE, MACHINE, ORGAN, ARMOR, FILTER, LOTTERY, JUNK
    };
    public const string CONTRABAND = "CONTRABAND";
    public const string RESTRICTED_1 = "RESTRICTED_1";
    public const string RESTRICTED_2 = "RESTRICTED_2";
    public const string RESTRICTED_3 = "RESTRICTED_3";
    // Minor types
    public const string MAKESHIFT = "MAKESHIFT";
    public const string LOWTECH = "LOWTECH";
    public const string MIDLINE = "MIDLINE";
    public const string HIGHEND = "HIGHEND";
    // Lowtech items
    public const string JUNK = "JUNK";
    public const string RARE = "RARE";
    public const string LUXURY_ITEM = "LUXURY_ITEM";
    public const string ART = "ART";
    // Food minor types
    public const string WATER = "WATER";
    public const string WATER_RATION = "WATER_RATION";
    public const string FARMING_SUPPLIES = "FARMING_SUPPLIES";
    public const string CHEMICAL_SUPPLIES = "CHEMICAL_SUPPLIES";
    public const string FRESH_FOOD = "FRESH_FOOD";
    public const string PROCESSED_FOOD = "PROCESSED_FOOD";
    public const string TREAT = "TREAT";
    public const string BREVAGE = "BREVAGE";
    // Household goods
    public const string DOCUMENT = "DOCUMENT";
    public const string ACCESS_CARD = "ACCESS_CARD";
    public const string SEED = "SEED";
    public const string MODIFIED_SEED = "MODIFIED_SEED";
    // Materials
    public const string BASIC_MATERIAL = "BASIC_MATERIAL";
    public const string REFINED_MATERIAL = "REFINED_MATERIAL";
    public const string ENERGY_CELL = "ENERGY_CELL";
    // Substance
    public const string NARCOTIC = "NARCOTIC";
    public const string POISON = "POISON";
    public const string STORAGE = "STORAGE";
    public const string WATER_PURIFICATION_SUPPLY = "WATER_PURIFICATION_SUPPLY";
    public const string OXYGEN_SUPPLY = "OXYGEN_SUPPLY";
    public const string ALCOHOL = "ALCOHOL";
    // Weapons minor types
    public const string MELEE_WEAPON = "MELEE_WEAPON";
    public const string FIREARM = "FIREARM";
    public const string MODDABLE = "MODDABLE";
    public const string AMMUNITION = "AMMUNITION";
    public const string MUNITION = "MUNITION";
    public const string GUN_MOD = "GUN_MOD";
    // Tool minor types
    public const string MODULE = "MODULE";
    public const string NODE = "NODE";
    public const string HYDROPONIC_MODULE = "HYDROPONIC_MODULE";
    public const string ALARM_MODULE = "ALARM_MODULE";
    public const string PRINTER_MODULE = "PRINTER_MODULE";
    public const string EVAPORATOR_MODULE = "EVAPORATOR_MODULE";
    public const string MACHINE = "MACHINE";
    public const string ORGAN = "ORGAN";
    // Armor
    public const string ARMOR = "ARMOR";
    public const string FILTER = "FILTER";
    // Lottery
    public const string LOTTERY = "LOTTERY";
    public static string GetTypeDisplayName(string typeConst)
    {
        // Example: MELEE_WEAPON looks up "type_melee_weapon". The invariant lowercase keeps the
        // key the same under any culture, and a null argument throws here.
        return LocHelper.GetLocalizedMechanic("type_" + typeConst.ToLowerInvariant());
    }

    public static Color GetTypeColor(string typeConst)
    {
        // The match is ordinal and case-sensitive, so a lowercase or unknown string, or null, gets
        // DefaultTypeColor. MATERIAL and FILTER share the tool color, while ARMOR, CONTRABAND and
        // the restricted tiers share the weapon color.
        return typeConst switch
        {
            MEDICAL       or MEDICAL_TOOL    or ORGAN         =>MedicalTypeColor,
            LUXURY_ITEM   or ART             =>LuxuryTypeColor,
            TOOL          or MACHINE         or MATERIAL      or
            BASIC_MATERIAL or REFINED_MATERIAL or ENERGY_CELL or
            MODULE        or NODE            or HYDROPONIC_MODULE or
            ALARM_MODULE  or PRINTER_MODULE  or EVAPORATOR_MODULE or
            FILTER    =>ToolTypeColor,
            WEAPON        or MELEE_WEAPON    or FIREARM       or
            MODDABLE      or GUN_MOD         or AMMUNITION     or
            MUNITION      or ARMOR           or CONTRABAND     or
            RESTRICTED_1  or RESTRICTED_2    or RESTRICTED_3   =>WeaponTypeColor,
            WATER         or WATER_RATION    or WATER_PURIFICATION_SUPPLY
                                             =>WaterTypeColor,
            FOOD          or FRESH_FOOD      or PROCESSED_FOOD or
            TREAT         or BREVAGE         or FARMING_SUPPLIES or
            SEED          or MODIFIED_SEED                  =>FoodTypeColor,
            SUBSTANCE    or NARCOTIC        or ALCOHOL        or POISON
                                             =>SubstanceTypeColor,
            _                                =>DefaultTypeColor,
        };
    }

    private static readonly Color DefaultTypeColor = HexToColor("4f464b");
    private static readonly Color MedicalTypeColor = HexToColor("45918b");
    private static readonly Color LuxuryTypeColor = HexToColor("955699");
    private static readonly Color ToolTypeColor = HexToColor("9b4a3d");
    private static readonly Color WeaponTypeColor = HexToColor("9c3738");
    private static readonly Color WaterTypeColor = HexToColor("355271");
    private static readonly Color FoodTypeColor = HexToColor("3d823f");
    private static readonly Color SubstanceTypeColor = HexToColor("74313b");

    private static Color HexToColor(string hex)
    {
        // The "#" is prepended because the parser reads hex only in that form; the success flag is
        // not checked.
        ColorUtility.TryParseHtmlString("#" + hex, out Color color);
        return color;
    }
}
