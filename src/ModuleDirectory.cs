/*
 * Builds the game's module, printer-chip, crypto-module, tool and node items and registers each
 * one under a string id with the ItemDirectory base class. Every factory follows the same steps:
 * start from Empty(), set the sprite, a localized or literal name, a value and often a type, then
 * hand the item to helpers such as ModuleHelper.InitModuleItem or MachineProgressHelper. Printer
 * chips and printer modules are linked only by tag strings. A chip can list "Metal Printing
 * Module" or "CNC Module" as a required machine tag, and the matching printer module turns that
 * tag on or off on its parent machine when it enters or leaves a module bay. Crypto modules and
 * the module tools add targeting delegates, which decide whether one item may act on another and
 * what happens when it does.
 */
using UnityEngine;
using static ModuleHelper;
using static ContrabandHelper;
using static AudioHelper;
using static StartingPerkContent;

/// <summary>
/// Each entry maps an item id to a parameterless factory. Most factories are private methods below;
/// the melee chips call CreateMeleeChip inline with their own arguments.
/// </summary>
public class ModuleDirectory : ItemDirectory
{
    /// <summary>
    /// Formatted into the nutrifruit module's effect text as its yield bonus. Declared public,
    /// unlike most constants here.
    /// </summary>
    public const int NUTRIFRUIT_MODULE_BONUS_YIELD = 1;
    /// <summary>
    /// Each printer-chip count is used twice: as the {0} argument of the chip's name and as the
    /// output count given to InitProgressSourceItem. Keeping one constant per chip keeps the label
    /// and the printed amount in step.
    /// </summary>
    private const int PRINTER_CHIP_COUNT_MAKESHIFT_RDS = 4;
    private const int PRINTER_CHIP_COUNT_TOY_LASER = 4;
    private const int PRINTER_CHIP_COUNT_SMALL_BOTTLE = 6;
    private const int PRINTER_CHIP_COUNT_RDS = 2;
    private const int PRINTER_CHIP_COUNT_LASER_SIGHT = 2;
    private const int PRINTER_CHIP_COUNT_SILENCER = 2;
    private const int PRINTER_CHIP_COUNT_22_MAG = 2;
    private const int PRINTER_CHIP_COUNT_22_MAG_EXT = 2;
    private const int PRINTER_CHIP_COUNT_22_MAG_HIGH = 2;
    private const int PRINTER_CHIP_COUNT_10_MAG = 2;
    private const int PRINTER_CHIP_COUNT_10_MAG_EXT = 1;
    private const int PRINTER_CHIP_COUNT_10_MAG_HIGH = 1;
    private const int PRINTER_CHIP_COUNT_PISTOL_DOUBLE = 2;
    private const int PRINTER_CHIP_COUNT_BOX_CUTTER = 3;
    private const int PRINTER_CHIP_COUNT_KITCHEN_KNIFE = 4;
    private const int PRINTER_CHIP_COUNT_HATCHET = 4;
    private const int PRINTER_CHIP_COUNT_KITCHEN_CLEAVER = 4;
    private const int PRINTER_CHIP_COUNT_COMBAT_KNIFE = 5;
    private const int PRINTER_CHIP_COUNT_COMBAT_MACHETE = 3;
    /// <summary>
    /// Only FurnaceModuleBlast reads the two blast-furnace counts, and it formats them into the
    /// module's short description as input then output.
    /// </summary>
    private const int BLAST_FURNACE_INPUT_COUNT = 3;
    private const int BLAST_FURNACE_OUTPUT_COUNT = 2;
    /// <summary>
    /// Only the extractor's description reads this constant. ModuleExtractor passes its own literal
    /// 6 to InitUseCountItem, so the text and the real use count each need to be changed
    /// separately.
    /// </summary>
    private const int MODULE_EXTRACTOR_USE_COUNT = 6;
    /// <summary>
    /// Formatted into the alarm transmitter's effect text.
    /// </summary>
    private const int ALARM_TRANSMITTER_REPUTATION_GAIN = 1;
    /// <summary>
    /// Public yield bonus, formatted into the hydroreed filter's effect text.
    /// </summary>
    public const int HYDROREED_FILTER_YIELD_BONUS = 1;
    /// <summary>
    /// Input and output amounts formatted, in that order, into the junk furnace module's effect
    /// text.
    /// </summary>
    private const int JUNK_MODULE_INPUT = 6;
    private const int JUNK_MODULE_OUTPUT = 4;
    /// <summary>
    /// Public bonus formatted into the dream-cap neutralizer's effect text.
    /// </summary>
    public const int DREAM_CAP_NEUTRALIZER_YIELD_BONUS = 2;
    /// <summary>
    /// Used for both the internal-springs chip's name and its printed output count.
    /// </summary>
    private const int PRINTER_CHIP_COUNT_INTERNAL_SPRINGS_IMPROVED = 4;

    /// <summary>
    /// Registers every item id with its factory, and also gives the two printer tag strings their
    /// display names. The registrations pass lambdas, so no item is built while the directory is
    /// being set up; a factory runs only when its lambda is invoked.
    /// </summary>
    protected override void InitDirectory()
    {
        // The string ids are the lookup keys. Keep them exactly as written even where they differ
        // in spelling from the factory method names.
        Add("blank_module", () => BlankModule());
        Add("system_module_performance", () => SystemPerformanceModule());
        Add("system_module_efficiancy", () => SystemEfficiencyModule());
        Add("system_module_quality", () => SystemQualityModule());
        Add("system_module_overclock", () => SystemOverclockModule());
        Add("equipement_module_performance", () => EquipmentPerformanceModule());
        Add("equipement_module_efficiancy", () => EquipmentEfficiencyModule());
        Add("equipement_module_overclock", () => EquipmentOverclockModule());
        Add("equipement_module_eco", () => EquipmentEcoModule());
        Add("system_module_eco", () => SystemEcoModule());
        Add("system_module_fineness", () => SystemFinenessModule());
        Add("system_module_streamlining", () => SystemStreamliningModule());
        Add("system_module_ruined", () => SystemRuinedModule());
        Add("system_module_corrupt", () => SystemCorruptModule());

        // Hydroponic module group. The factories set type HYDROPONIC_MODULE and module type
        // MODULE_TYPE_HYDROPONIC.
        Add("farm_module_nutrifruit", () => FarmModuleNutrifruit());
        // The id and the method name do not match here: "farm_module_dream_cap" builds the
        // neutralizer, and "farm_module_nightmare_cap" builds FarmModuleDreamCapNightmare.
        Add("farm_module_dream_cap", () => FarmModuleDreamCapNeutralizer());
        Add("farm_module_kotton_loom", () => FarmModuleKottonLoom());
        Add("farm_module_nightmare_cap", () => FarmModuleDreamCapNightmare());
        Add("farm_module_fillerweed_production", () => FarmModuleFillerweedProduction());
        Add("farm_module_hydroreed_filter", () => FarmModuleHydroreedFilter());
        Add("farm_module_smuggler", () => FarmModuleSmuggler());

        Add("evaporator_module_solvent_recovery", () => EvaporatorSolventRecovery());

        // DNA manipulator modules. All four use MODULE_TYPE_DNA_MANIPULATOR, and only some of them
        // take their text from PlantGeneticsText.
        Add("dna_manipulator_module_stabilizer", () => DnaManipulatorStabilizer());
        Add("dna_manipulator_module_positive_filter", () => DnaManipulatorPositiveFilter());
        Add("dna_manipulator_module_negative_filter", () => DnaManipulatorNegativeFilter());
        Add("dna_manipulator_module_precision", () => DnaManipulatorPrecision());

        // Installing this module sets the "Metal Printing Module" tag, which several chips list as
        // a required machine tag.
        Add("printer_module_metal", () => PrinterModuleMetal());

        // Both neural cores are universal modules that are also marked as contraband (levels 4 and
        // 3).
        Add("system_uncapped_neural_core", () => SystemUncappedNeuralCoreModule());

        Add("alarm_module_transmitter", () => AlarmModuleTransmitter());

        Add("furnace_module_blast", () => FurnaceModuleBlast());
        Add("furnace_module_junk", () => FurnaceModuleJunk());

        Add("system_capped_neural_core", () => SystemcappedNeuralCoreModule());
        // Crypto modules. Each one is a progress source, carries a keycard id in
        // DESEQUENCER_TARGET_ID_TAG, and can swap places with another tagged item.
        Add("crypto_module_sec", () => CrypoModuleSec());
        Add("crypto_module_cmd", () => CrypoModuleCmd());
        Add("crypto_module_med", () => CrypoModuleMed());
        Add("crypto_module_eng", () => CrypoModuleEng());
        Add("crypto_module_sup", () => CrypoModuleSup());
        Add("crypto_module_ser", () => CrypoModuleSer());

        // Printer chips. Each chip tells MachineProgressHelper what it prints, how many, and which
        // materials or machine tags it needs.
        Add("printer_chip_pistol", () => PrinterChipPistol());
        Add("printer_chip_pistol_double", () => PrinterChipPistolDouble());
        Add("printer_chip_makeshift_rds", () => PrinterChipMakeshiftRDS());
        Add("printer_chip_makeshift_toy_laser", () => PrinterChipMakeshiftToyLaser());
        Add("printer_chip_small_bottle", () => PrinterChipSmallBottle());
        Add("printer_chip_internal_springs_improved", () => PrinterChipInternalSpringsImproved());
        Add("printer_chip_rds", () => PrinterChipRDS());
        Add("printer_chip_laser_sight", () => PrinterChipLaserSight());
        Add("printer_chip_silencer", () => PrinterChipSilencer());
        Add("printer_chip_22_mag", () => PrinterChip22Mag());
        Add("printer_chip_22_mag_ext", () => PrinterChip22MagExt());
        Add("printer_chip_22_mag_high", () => PrinterChip22MagHigh());
        Add("printer_chip_10_mag", () => PrinterChip10Mag());
        Add("printer_chip_10_mag_ext", () => PrinterChip10MagExt());
        Add("printer_chip_10_mag_high", () => PrinterChip10MagHigh());
        Add("printer_chip_handmade_pistol_frame", () => PrinterChipHandmadePistolFrame());
        Add("printer_chip_heavy_handmade_pistol_frame", () => PrinterChipHeavyHandmadePistolFrame());
        Add("printer_chip_gun_part", () => PrinterChipGunPart());
        // Registered right after the CNC frame and gun-part chips, which need the "CNC Module" tag
        // that this module sets on its machine.
        Add("printer_module_cnc", () => PrinterModuleCNC());

        // Maps the raw tag string that chips require to a localized label. The label is supplied
        // as a delegate, not as a string resolved now. These tag strings must match, character for
        // character, the ones that PrinterModuleMetal and PrinterModuleCNC enable and that the
        // chips pass as requirements.
        MachineProgressHelper.SetMachineTagDisplayName("Metal Printing Module", () => LocHelper.GetLocalizedItem("item_printer_module_metal_name"));
        MachineProgressHelper.SetMachineTagDisplayName("CNC Module", () => LocHelper.GetLocalizedOrDefault("Item", "item_printer_module_cnc_name", "Computer Numerical Control Module"));

        // Worked example: with no translation, the box cutter chip is named "3D Printer Chip (x3
        // Box Cutter)". It is worth 150, adds 34 progress, prints 3 box_cutter, and needs 2
        // scrap_metal plus 1 printer_plastic. It has no metal-printing requirement.
        Add("printer_chip_box_cutter", () => CreateMeleeChip("item_printer_chip_box_cutter_name", "3D Printer Chip (x{0} Box Cutter)", "box_cutter", PRINTER_CHIP_COUNT_BOX_CUTTER, 150, 34, ("scrap_metal", 2), ("printer_plastic", 1), requiresMetalPrinting: false));
        Add("printer_chip_kitchen_knife", () => CreateMeleeChip("item_printer_chip_kitchen_knife_name", "3D Printer Chip (x{0} Kitchen Knife)", "kitchen_knife", PRINTER_CHIP_COUNT_KITCHEN_KNIFE, 200, 64, ("scrap_metal", 3), ("printer_plastic", 1), requiresMetalPrinting: false));
        Add("printer_chip_hatchet", () => CreateMeleeChip("item_printer_chip_hatchet_name", "3D Printer Chip (x{0} Hatchet)", "hatchet", PRINTER_CHIP_COUNT_HATCHET, 250, 75, ("scrap_metal", 4), ("printer_plastic", 1), requiresMetalPrinting: false));
        Add("printer_chip_kitchen_cleaver", () => CreateMeleeChip("item_printer_chip_kitchen_cleaver_name", "3D Printer Chip (x{0} Meat Cleaver)", "kitchen_cleaver", PRINTER_CHIP_COUNT_KITCHEN_CLEAVER, 300, 82, ("scrap_metal", 5), ("printer_plastic", 2), requiresMetalPrinting: false));
        // The second material is null, so CreateMeleeChip sets a single requirement (2
        // metal_ingot). requiresMetalPrinting adds "Metal Printing Module" as a required tag for
        // the print.
        Add("printer_chip_combat_knife", () => CreateMeleeChip("item_printer_chip_combat_knife_name", "3D Printer Chip (x{0} Combat Knife)", "combat_knife", PRINTER_CHIP_COUNT_COMBAT_KNIFE, 380, 98, ("metal_ingot", 2), null, requiresMetalPrinting: true));
        Add("printer_chip_combat_machete", () => CreateMeleeChip("item_printer_chip_combat_machete_name", "3D Printer Chip (x{0} Combat Machete)", "combat_machete", PRINTER_CHIP_COUNT_COMBAT_MACHETE, 480, 120, ("metal_ingot", 3), null, requiresMetalPrinting: true));

        // Printer module tagged PRINTER_MELEE_BATCH_MODULE_TAG. Its effect text says one extra
        // weapon is printed per melee print.
        Add("printer_module_melee_batch", () => PrinterModuleMeleeBatch());

        // Two extractor tools share the same targeting rules. Only the basic one checks and
        // consumes a use count.
        Add("module_extractor", () => ModuleExtractor());
        Add("module_extractor_advanced", () => ModuleExtractorAdvanced());

        // Tool that adds module capacity to a standard machine when used on it.
        Add("module_bay_expansion_kit", () => ModuleBayExpansionKit());

        Add("chem_module", () => ChemModule());

        // Both node sizes are set up through ModuleEffectHelper.InitNode.
        Add("node_small", () => NodeSmall());
        Add("node_medium", () => NodeMedium());

    }
    /// <summary>
    /// Universal module with all three modifiers at zero and no effect text. It is the only system
    /// module here that is set up this way and also has a short description.
    /// </summary>
    private GameItem BlankModule()
    {
        GameItem blankModule = Empty().SetSpriteAndShape("Items/items_module", "module_white");
        blankModule.name = LocHelper.GetLocalizedItem("item_blank_module_name");
        blankModule.shortDescription = LocHelper.GetLocalizedItem("item_blank_module_desc");
        blankModule.SetGameItemType("MODULE");
        blankModule.unitValue = 60;

        ModuleHelper.InitModuleItem(blankModule, "MODULE_TYPE_UNIVERSAL", 0, 0, 0, description: "");
        return blankModule;
    }
    /// <summary>
    /// The three integers passed to InitModuleItem are signed modifiers. This module raises only
    /// the first one, by 16.
    /// </summary>
    private GameItem SystemPerformanceModule()
    {
        GameItem systemPerformance = Empty().SetSpriteAndShape("Items/items_module", "module_red");
        systemPerformance.name = LocHelper.GetLocalizedItem("item_system_module_performance_name");
        systemPerformance.SetGameItemType("MODULE");
        systemPerformance.unitValue = 70;

        ModuleHelper.InitModuleItem(systemPerformance, "MODULE_TYPE_UNIVERSAL", 16, 0, 0, description: "");
        return systemPerformance;
    }

    /// <summary>
    /// Mirror of the performance module: it raises only the second modifier, also by 16, at the
    /// same value of 70.
    /// </summary>
    private GameItem SystemEfficiencyModule()
    {
        GameItem systemEfficiency = Empty().SetSpriteAndShape("Items/items_module", "module_green");
        systemEfficiency.name = LocHelper.GetLocalizedItem("item_system_module_efficiancy_name");
        systemEfficiency.SetGameItemType("MODULE");
        systemEfficiency.unitValue = 70;
        ModuleHelper.InitModuleItem(systemEfficiency, "MODULE_TYPE_UNIVERSAL", 0, 16, 0, description: "");
        return systemEfficiency;
    }

    /// <summary>
    /// Raises only the third modifier, by 8, which is half the step of the other two single-stat
    /// modules.
    /// </summary>
    private GameItem SystemQualityModule()
    {
        GameItem systemQuality = Empty().SetSpriteAndShape("Items/items_module", "module_yellow");
        systemQuality.name = LocHelper.GetLocalizedItem("item_system_module_quality_name");
        systemQuality.SetGameItemType("MODULE");
        systemQuality.unitValue = 70;
        ModuleHelper.InitModuleItem(systemQuality, "MODULE_TYPE_UNIVERSAL", 0, 0, 8, description: "");
        return systemQuality;
    }

    /// <summary>
    /// Trade-off module: +36 on the first modifier against -44 on the second. It is worth 100,
    /// compared with 70 for the single-stat modules.
    /// </summary>
    private GameItem SystemOverclockModule()
    {
        GameItem systemQuality = Empty().SetSpriteAndShape("Items/items_module", "module_red_2");
        systemQuality.name = LocHelper.GetLocalizedItem("item_system_module_overclock_name");
        systemQuality.SetGameItemType("MODULE");
        systemQuality.unitValue = 100;
        ModuleHelper.InitModuleItem(systemQuality, "MODULE_TYPE_UNIVERSAL", 36, -44, 0, description: "");
        return systemQuality;
    }

    /// <summary>
    /// The reverse trade: -16 on the first modifier buys +32 on the second.
    /// </summary>
    private GameItem SystemEcoModule()
    {
        GameItem systemQuality = Empty().SetSpriteAndShape("Items/items_module", "module_green_2");
        systemQuality.name = LocHelper.GetLocalizedItem("item_system_module_eco_name");
        systemQuality.SetGameItemType("MODULE");
        systemQuality.unitValue = 100;
        ModuleHelper.InitModuleItem(systemQuality, "MODULE_TYPE_UNIVERSAL", -16, 32, 0, description: "");
        return systemQuality;
    }

    /// <summary>
    /// Changes all three modifiers (+8, +25, -16) and is the most valuable non-core system module,
    /// at 125.
    /// </summary>
    private GameItem SystemStreamliningModule()
    {
        GameItem systemQuality = Empty().SetSpriteAndShape("Items/items_module", "module_green_3");
        systemQuality.name = LocHelper.GetLocalizedItem("item_system_module_streamlining_name");
        systemQuality.SetGameItemType("MODULE");
        systemQuality.unitValue = 125;
        ModuleHelper.InitModuleItem(systemQuality, "MODULE_TYPE_UNIVERSAL", 8, 25, -16, description: "");
        return systemQuality;
    }

    /// <summary>
    /// Gives up the first two modifiers (-8, -15) for +25 on the third.
    /// </summary>
    private GameItem SystemFinenessModule()
    {
        GameItem modifier = Empty().SetSpriteAndShape("Items/items_module", "module_yellow_2");
        modifier.name = LocHelper.GetLocalizedItem("item_system_module_fineness_name");
        modifier.SetGameItemType("MODULE");
        modifier.unitValue = 100;
        ModuleHelper.InitModuleItem(modifier, "MODULE_TYPE_UNIVERSAL", -8, -15, 25, description: "");
        return modifier;
    }
    /// <summary>
    /// Ruined module: zero modifiers and a value of 30. Only its short description tells it apart
    /// from the blank module.
    /// </summary>
    private GameItem SystemRuinedModule()
    {
        GameItem systemRuined = Empty().SetSpriteAndShape("Items/items_module", "module_ruined");
        systemRuined.name = LocHelper.GetLocalizedItem("item_system_module_ruined_name");
        systemRuined.shortDescription = LocHelper.GetLocalizedItem("item_system_module_ruined_desc");
        systemRuined.SetGameItemType("MODULE");
        systemRuined.unitValue = 30;
        ModuleHelper.InitModuleItem(systemRuined, "MODULE_TYPE_UNIVERSAL", 0, 0, 0, description: "");
        return systemRuined;
    }
    /// <summary>
    /// Only penalties (-8, -5, 0). It is worth 45, a little more than the ruined module.
    /// </summary>
    private GameItem SystemCorruptModule()
    {
        GameItem systemCorrupt = Empty().SetSpriteAndShape("Items/items_module", "module_corrupt");
        systemCorrupt.name = LocHelper.GetLocalizedItem("item_system_module_corrupt_name");
        systemCorrupt.shortDescription = LocHelper.GetLocalizedItem("item_system_module_corrupt_desc");
        systemCorrupt.SetGameItemType("MODULE");
        systemCorrupt.unitValue = 45;
        ModuleHelper.InitModuleItem(systemCorrupt, "MODULE_TYPE_UNIVERSAL", -8, -5, 0, description: "");
        return systemCorrupt;
    }
    /// <summary>
    /// Strongest universal module (+200, -100, +100), with a value of 1500. It is registered as
    /// contraband at level 4 before its module data is set.
    /// </summary>
    private GameItem SystemUncappedNeuralCoreModule()
    {
        GameItem systemUncapped = Empty().SetSpriteAndShape("Items/items_module", "module_black_5");
        systemUncapped.name = LocHelper.GetLocalizedItem("item_system_uncapped_neural_core_name");
        systemUncapped.shortDescription = LocHelper.GetLocalizedItem("item_system_uncapped_neural_core_desc");
        systemUncapped.SetGameItemType("MODULE");
        systemUncapped.unitValue = 1500;
        InitContrabandItem(systemUncapped, 4);
        ModuleHelper.InitModuleItem(systemUncapped, "MODULE_TYPE_UNIVERSAL", 200, -100, 100, description: "");
        return systemUncapped;
    }
    /// <summary>
    /// Half the first and third bonuses of the uncapped core (+100, -100, +50), with contraband
    /// level 3 and a value of 250.
    /// </summary>
    private GameItem SystemcappedNeuralCoreModule()
    {
        GameItem systemcapped = Empty().SetSpriteAndShape("Items/items_module", "module_black_4");
        systemcapped.name = LocHelper.GetLocalizedItem("item_system_capped_neural_core_name");
        systemcapped.shortDescription = LocHelper.GetLocalizedItem("item_system_capped_neural_core_desc");
        systemcapped.SetGameItemType("MODULE");
        systemcapped.unitValue = 250;
        InitContrabandItem(systemcapped, 3);
        ModuleHelper.InitModuleItem(systemcapped, "MODULE_TYPE_UNIVERSAL", 100, -100, 50, description: "");
        return systemcapped;
    }
    /// <summary>
    /// Equipment modules set no game item type and use literal English names rather than
    /// localization keys.
    /// </summary>
    private GameItem EquipmentPerformanceModule()
    {
        GameItem equipPerformance = Empty().SetSpriteAndShape("Items/items_module", "module_yellow_2");
        equipPerformance.name = "Equipment Performance Module";
        equipPerformance.unitValue = 100;

        // Unlike the system modules, these are equipment modules and pass isShipModule as false.
        ModuleHelper.InitModuleItem(equipPerformance, "MODULE_TYPE_UNIVERSAL", 30, 0, 0, description: "", isShipModule: false);
        return equipPerformance;
    }
    /// <summary>
    /// Raises only the second modifier, by 20.
    /// </summary>
    private GameItem EquipmentEfficiencyModule()
    {
        GameItem equipEfficiency = Empty().SetSpriteAndShape("Items/items_module", "module_blue_2");
        equipEfficiency.name = "Equipment Efficiency Module";
        equipEfficiency.unitValue = 100;

        ModuleHelper.InitModuleItem(equipEfficiency, "MODULE_TYPE_UNIVERSAL", 0, 20, 0, description: "", isShipModule: false);
        return equipEfficiency;
    }
    /// <summary>
    /// +65 on the first modifier against -40 on the second.
    /// </summary>
    private GameItem EquipmentOverclockModule()
    {
        GameItem equipEfficiency = Empty().SetSpriteAndShape("Items/items_module", "module_red_2");
        equipEfficiency.name = "Equipment Overclock Module";
        equipEfficiency.unitValue = 100;

        ModuleHelper.InitModuleItem(equipEfficiency, "MODULE_TYPE_UNIVERSAL", 65, -40, 0, description: "", isShipModule: false);
        return equipEfficiency;
    }
    /// <summary>
    /// -30 on the first modifier for +40 on the second.
    /// </summary>
    private GameItem EquipmentEcoModule()
    {
        GameItem equipEfficiency = Empty().SetSpriteAndShape("Items/items_module", "module_green_2");
        equipEfficiency.name = "Equipment Eco Module";
        equipEfficiency.unitValue = 100;

        ModuleHelper.InitModuleItem(equipEfficiency, "MODULE_TYPE_UNIVERSAL", -30, 40, 0, description: "", isShipModule: false);
        return equipEfficiency;
    }
    /// <summary>
    /// Decides whether a crypto module may swap places with a target item. It returns true only
    /// when every check below passes, and InitChipSwap uses it as both the "may" and the "can"
    /// test. Example: two crypto modules in the same inventory fail the final check, so nothing
    /// happens.
    /// </summary>
    private static bool MayChipSwap(GameItem source, GameItem target)
    {
        // Null on either side, or an item targeting itself, ends the check at once.
        if (source == null || target == null || ReferenceEquals(source, target)) { return false; }
        // Only the presence of DESEQUENCER_TARGET_ID_TAG is tested, not its string value. A cmd
        // module can therefore target any other item that carries the tag, whatever keycard id it
        // holds.
        if (!source.IsTag("DESEQUENCER_TARGET_ID_TAG")) { return false; }
        if (!target.IsTag("DESEQUENCER_TARGET_ID_TAG")) { return false; }
        // Machines are excluded on both sides, so a tagged machine item can never be swapped in
        // place.
        if (source.IsGameItemType("MACHINE") || target.IsGameItemType("MACHINE")) { return false; }
        // A pair that the target reports as stackable is rejected, so a swap never applies to
        // items that MayStack accepts.
        if (target.MayStack(source)) { return false; }
        // Both items must sit in an inventory, and in two different ones. The swap exchanges items
        // across inventories, never within one.
        if (source.parentInventory == null || target.parentInventory == null) { return false; }
        if (ReferenceEquals(source.parentInventory, target.parentInventory)) { return false; }

        return true;
    }

    /// <summary>
    /// Wires the swap rule into an item. The delegates are added with +=, so any handlers already
    /// attached stay in place.
    /// </summary>
    private static void InitChipSwap(GameItem item)
    {
        item.canUseOutsideCombat = true;
        item.mayThisTargetItemFunc += MayChipSwap;
        item.canThisTargetItemFunc += MayChipSwap;
        // The rule is checked again when the action runs, so the swap happens only if the pair
        // still qualifies at that moment.
        item.onThisTargetItemFunc += (source, target) =>
        {
            if (MayChipSwap(source, target))
            {
                GraphUtils.SwapItemsInPlace(source, target);
            }
        };
    }
    /// <summary>
    /// Crypto modules share one recipe: a tool sprite, a localized name and description, a
    /// contraband level, a keycard id in the tag, a progress amount, the swap wiring, and
    /// small-module setup. They scale together: cmd is 350/4/150, sec 300/3/125, med and eng
    /// 250/2/100, and sup and ser 200/1/75 (value / contraband / progress).
    /// </summary>
    private GameItem CrypoModuleCmd()
    {
        GameItem cmdModule = Empty().SetSpriteAndShape("Items/items_tool", "cmd_module");
        cmdModule.name = LocHelper.GetLocalizedItem("item_crypto_module_cmd_name");
        cmdModule.shortDescription = LocHelper.GetLocalizedItem("item_crypto_module_cmd_desc");
        cmdModule.unitValue = 350;
        InitContrabandItem(cmdModule, 4);
        // The tag is switched on and given the keycard id as its string. MayChipSwap only checks
        // that the tag is present.
        cmdModule.ModifyTag("DESEQUENCER_TARGET_ID_TAG", state => state.Enable().SetString("cmd_keycard"), addOrRemove: false);
        // Uses the three-argument overload, which takes no target id. The printer chips use a
        // longer overload that names what they produce.
        MachineProgressHelper.InitProgressSourceItem(cmdModule, 150, true);
        InitChipSwap(cmdModule);
        InitSmallModule(cmdModule);

        return cmdModule;
    }
    /// <summary>
    /// Second-highest crypto tier: contraband 3, progress 125.
    /// </summary>
    private GameItem CrypoModuleSec()
    {
        GameItem secModule = Empty().SetSpriteAndShape("Items/items_tool", "sec_module");
        secModule.name = LocHelper.GetLocalizedItem("item_crypto_module_sec_name");
        secModule.shortDescription = LocHelper.GetLocalizedItem("item_crypto_module_sec_desc");
        secModule.unitValue = 300;
        InitContrabandItem(secModule, 3);
        secModule.ModifyTag("DESEQUENCER_TARGET_ID_TAG", state => state.Enable().SetString("sec_keycard"), addOrRemove: false);
        MachineProgressHelper.InitProgressSourceItem(secModule, 125, true);
        InitChipSwap(secModule);
        InitSmallModule(secModule);

        return secModule;
    }
    /// <summary>
    /// Same tier as the eng module: value 250, contraband 2, progress 100.
    /// </summary>
    private GameItem CrypoModuleMed()
    {
        GameItem medModule = Empty().SetSpriteAndShape("Items/items_tool", "med_module");
        medModule.name = LocHelper.GetLocalizedItem("item_crypto_module_med_name");
        medModule.shortDescription = LocHelper.GetLocalizedItem("item_crypto_module_med_desc");
        medModule.unitValue = 250;
        InitContrabandItem(medModule, 2);
        medModule.ModifyTag("DESEQUENCER_TARGET_ID_TAG", state => state.Enable().SetString("med_keycard"), addOrRemove: false);
        MachineProgressHelper.InitProgressSourceItem(medModule, 100, true);
        InitChipSwap(medModule);
        InitSmallModule(medModule);

        return medModule;
    }
    /// <summary>
    /// Same tier as the med module. Only the sprite, text keys and keycard id differ.
    /// </summary>
    private GameItem CrypoModuleEng()
    {
        GameItem engModule = Empty().SetSpriteAndShape("Items/items_tool", "eng_module");
        engModule.name = LocHelper.GetLocalizedItem("item_crypto_module_eng_name");
        engModule.shortDescription = LocHelper.GetLocalizedItem("item_crypto_module_eng_desc");
        engModule.unitValue = 250;
        InitContrabandItem(engModule, 2);
        engModule.ModifyTag("DESEQUENCER_TARGET_ID_TAG", state => state.Enable().SetString("eng_keycard"), addOrRemove: false);
        MachineProgressHelper.InitProgressSourceItem(engModule, 100, true);
        InitChipSwap(engModule);
        InitSmallModule(engModule);

        return engModule;
    }
    /// <summary>
    /// Lowest crypto tier: value 200, contraband 1, progress 75.
    /// </summary>
    private GameItem CrypoModuleSup()
    {
        GameItem supModule = Empty().SetSpriteAndShape("Items/items_tool", "sup_module");
        supModule.name = LocHelper.GetLocalizedItem("item_crypto_module_sup_name");
        supModule.shortDescription = LocHelper.GetLocalizedItem("item_crypto_module_sup_desc");
        supModule.unitValue = 200;
        InitContrabandItem(supModule, 1);
        supModule.ModifyTag("DESEQUENCER_TARGET_ID_TAG", state => state.Enable().SetString("sup_keycard"), addOrRemove: false);
        MachineProgressHelper.InitProgressSourceItem(supModule, 75, true);
        InitChipSwap(supModule);
        InitSmallModule(supModule);

        return supModule;
    }
    /// <summary>
    /// Same tier as the sup module, with its own keycard id.
    /// </summary>
    private GameItem CrypoModuleSer()
    {
        GameItem serModule = Empty().SetSpriteAndShape("Items/items_tool", "ser_module");
        serModule.name = LocHelper.GetLocalizedItem("item_crypto_module_ser_name");
        serModule.shortDescription = LocHelper.GetLocalizedItem("item_crypto_module_ser_desc");
        serModule.unitValue = 200;
        InitContrabandItem(serModule, 1);
        serModule.ModifyTag("DESEQUENCER_TARGET_ID_TAG", state => state.Enable().SetString("ser_keycard"), addOrRemove: false);
        MachineProgressHelper.InitProgressSourceItem(serModule, 75, true);
        InitChipSwap(serModule);
        InitSmallModule(serModule);

        return serModule;
    }
    /// <summary>
    /// Double pistol chip. The name falls back to English with the count filled in, giving "3D
    /// Printer Chip (x2 .22 Pistol)". It needs 3 printer_plastic instead of 2 and 60 progress
    /// instead of 50, and prints printed_gun with a count of 2.
    /// </summary>
    private GameItem PrinterChipPistolDouble()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip_pistol");
        printerChip.name = LocHelper.GetLocalizedOrDefault("Item", "item_printer_chip_pistol_double_name", "3D Printer Chip (x{0} .22 Pistol)", PRINTER_CHIP_COUNT_PISTOL_DOUBLE);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 400;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetSingleAdditionalRequiredItem(printerChip, "printer_plastic", 3);
        MachineProgressHelper.InitProgressSourceItem(printerChip, 60, "printed_gun", true, PRINTER_CHIP_COUNT_PISTOL_DOUBLE);
        InitSmallModule(printerChip);
        return printerChip;
    }
    /// <summary>
    /// The single pistol chip passes no count to InitProgressSourceItem, unlike every other chip.
    /// It shares the pistol sprite with the double chip and the CNC chips.
    /// </summary>
    private GameItem PrinterChipPistol()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip_pistol");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_pistol_name");
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 250;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetSingleAdditionalRequiredItem(printerChip, "printer_plastic", 2);
        MachineProgressHelper.InitProgressSourceItem(printerChip, 50, "printed_gun", true);
        InitSmallModule(printerChip);

        return printerChip;
    }
    /// <summary>
    /// Internal springs chip: 2 scrap_metal and 20 progress to print 4 internal_springs_improved.
    /// </summary>
    private GameItem PrinterChipInternalSpringsImproved()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip2");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_internal_springs_improved_name", PRINTER_CHIP_COUNT_INTERNAL_SPRINGS_IMPROVED);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 150;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetSingleAdditionalRequiredItem(printerChip, "scrap_metal", 2);
        MachineProgressHelper.InitProgressSourceItem(printerChip, 20, "internal_springs_improved", true, PRINTER_CHIP_COUNT_INTERNAL_SPRINGS_IMPROVED);
        InitSmallModule(printerChip);
        return printerChip;
    }
    /// <summary>
    /// Both makeshift chips need one printer_plastic and one common_electronic, and each prints 4
    /// items for 20 progress.
    /// </summary>
    private GameItem PrinterChipMakeshiftRDS()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip2");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_makeshift_rds_name", PRINTER_CHIP_COUNT_MAKESHIFT_RDS);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 200;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetDualAdditionalRequiredItem(printerChip, ("printer_plastic", 1), ("common_electronic", 1));
        MachineProgressHelper.InitProgressSourceItem(printerChip, 20, "rds_makeshift", true, PRINTER_CHIP_COUNT_MAKESHIFT_RDS);
        InitSmallModule(printerChip);

        return printerChip;
    }
    /// <summary>
    /// Same cost and yield as the makeshift RDS chip. It prints laser_toy.
    /// </summary>
    private GameItem PrinterChipMakeshiftToyLaser()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip2");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_makeshift_toy_laser_name", PRINTER_CHIP_COUNT_TOY_LASER);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 200;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetDualAdditionalRequiredItem(printerChip, ("printer_plastic", 1), ("common_electronic", 1));
        MachineProgressHelper.InitProgressSourceItem(printerChip, 20, "laser_toy", true, PRINTER_CHIP_COUNT_TOY_LASER);
        InitSmallModule(printerChip);

        return printerChip;
    }
    /// <summary>
    /// Cheapest chip: 1 printer_plastic and 10 progress print 6 small_bottled_water. Its value is
    /// 100.
    /// </summary>
    private GameItem PrinterChipSmallBottle()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip2");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_small_bottle_name", PRINTER_CHIP_COUNT_SMALL_BOTTLE);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 100;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetSingleAdditionalRequiredItem(printerChip, "printer_plastic", 1);
        MachineProgressHelper.InitProgressSourceItem(printerChip, 10, "small_bottled_water", true, PRINTER_CHIP_COUNT_SMALL_BOTTLE);
        InitSmallModule(printerChip);

        return printerChip;
    }
    /// <summary>
    /// The RDS and laser sight chips add scrap_metal to the electronic part. Each costs 24 progress
    /// and prints 2 items.
    /// </summary>
    private GameItem PrinterChipRDS()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip4");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_rds_name", PRINTER_CHIP_COUNT_RDS);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 300;

        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetDualAdditionalRequiredItem(printerChip, ("scrap_metal", 3), ("common_electronic", 1));
        MachineProgressHelper.InitProgressSourceItem(printerChip, 24, "rds", true, PRINTER_CHIP_COUNT_RDS);
        InitSmallModule(printerChip);

        return printerChip;
    }
    /// <summary>
    /// Needs one less scrap_metal than the RDS chip, at the same price and progress.
    /// </summary>
    private GameItem PrinterChipLaserSight()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip4");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_laser_sight_name", PRINTER_CHIP_COUNT_LASER_SIGHT);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 300;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetDualAdditionalRequiredItem(printerChip, ("scrap_metal", 2), ("common_electronic", 1));
        MachineProgressHelper.InitProgressSourceItem(printerChip, 24, "laser", true, PRINTER_CHIP_COUNT_LASER_SIGHT);
        InitSmallModule(printerChip);

        return printerChip;
    }
    /// <summary>
    /// Silencer chip: scrap metal only (5), 24 progress, 2 silencers.
    /// </summary>
    private GameItem PrinterChipSilencer()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip4");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_silencer_name", PRINTER_CHIP_COUNT_SILENCER);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 300;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetSingleAdditionalRequiredItem(printerChip, "scrap_metal", 5);
        MachineProgressHelper.InitProgressSourceItem(printerChip, 24, "silencer", true, PRINTER_CHIP_COUNT_SILENCER);
        InitSmallModule(printerChip);

        return printerChip;
    }
    /// <summary>
    /// The .22 magazine chips scale in steps. Base, high and ext need 1, 2 and 3 printer_plastic
    /// and 24, 36 and 48 progress, and each prints 2.
    /// </summary>
    private GameItem PrinterChip22Mag()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip3");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_22_mag_name", PRINTER_CHIP_COUNT_22_MAG);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 250;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetSingleAdditionalRequiredItem(printerChip, "printer_plastic", 1);
        MachineProgressHelper.InitProgressSourceItem(printerChip, 24, "mag_22", true, PRINTER_CHIP_COUNT_22_MAG);
        InitSmallModule(printerChip);

        return printerChip;
    }
    /// <summary>
    /// Middle step of the .22 magazine set: 2 plastic, 36 progress, value 300.
    /// </summary>
    private GameItem PrinterChip22MagHigh()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip3");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_22_mag_high_name", PRINTER_CHIP_COUNT_22_MAG_HIGH);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 300;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetSingleAdditionalRequiredItem(printerChip, "printer_plastic", 2);
        MachineProgressHelper.InitProgressSourceItem(printerChip, 36, "mag_22_high", true, PRINTER_CHIP_COUNT_22_MAG_HIGH);
        InitSmallModule(printerChip);

        return printerChip;
    }
    /// <summary>
    /// Top step of the .22 magazine set: 3 plastic, 48 progress, value 350.
    /// </summary>
    private GameItem PrinterChip22MagExt()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip3");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_22_mag_ext_name", PRINTER_CHIP_COUNT_22_MAG_EXT);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 350;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetSingleAdditionalRequiredItem(printerChip, "printer_plastic", 3);
        MachineProgressHelper.InitProgressSourceItem(printerChip, 48, "mag_22_ext", true, PRINTER_CHIP_COUNT_22_MAG_EXT);
        InitSmallModule(printerChip);

        return printerChip;
    }
    /// <summary>
    /// The 10mm magazine chips pass "Metal Printing Module" as an extra argument. That is the tag
    /// PrinterModuleMetal enables on its machine, so these prints depend on that module being
    /// installed.
    /// </summary>
    private GameItem PrinterChip10Mag()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip4");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_10_mag_name", PRINTER_CHIP_COUNT_10_MAG);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 300;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetSingleAdditionalRequiredItem(printerChip, "scrap_metal", 3);
        MachineProgressHelper.InitProgressSourceItem(printerChip, 36, "mag_10mm", true, PRINTER_CHIP_COUNT_10_MAG, "Metal Printing Module");
        InitSmallModule(printerChip);

        return printerChip;
    }
    /// <summary>
    /// Prints 1 mag_10mm_high for 2 scrap_metal and 48 progress, under the same metal-printing tag.
    /// </summary>
    private GameItem PrinterChip10MagHigh()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip4");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_10_mag_high_name", PRINTER_CHIP_COUNT_10_MAG_HIGH);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 350;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetSingleAdditionalRequiredItem(printerChip, "scrap_metal", 2);
        MachineProgressHelper.InitProgressSourceItem(printerChip, 48, "mag_10mm_high", true, PRINTER_CHIP_COUNT_10_MAG_HIGH, "Metal Printing Module");
        InitSmallModule(printerChip);

        return printerChip;
    }
    /// <summary>
    /// Costliest 10mm chip: 3 scrap_metal and 60 progress for a single mag_10mm_ext.
    /// </summary>
    private GameItem PrinterChip10MagExt()
    {
        GameItem printerChip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip4");
        printerChip.name = LocHelper.GetLocalizedItem("item_printer_chip_10_mag_ext_name", PRINTER_CHIP_COUNT_10_MAG_EXT);
        printerChip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        printerChip.unitValue = 400;
        printerChip.EnableTag("PRINTER_CHIP_TAG", false);
        MachineProgressHelper.SetSingleAdditionalRequiredItem(printerChip, "scrap_metal", 3);
        MachineProgressHelper.InitProgressSourceItem(printerChip, 60, "mag_10mm_ext", true, PRINTER_CHIP_COUNT_10_MAG_EXT, "Metal Printing Module");
        InitSmallModule(printerChip);

        return printerChip;
    }
    /// <summary>
    /// Hydroponic module with zero modifiers. Its only stated effect is the localized
    /// contraband-removal text.
    /// </summary>
    private GameItem FarmModuleSmuggler()
    {
        GameItem farm = Empty().SetSpriteAndShape("Items/items_module", "farm_module6");
        farm.name = LocHelper.GetLocalizedItem("item_farm_module_smuggler_name");
        farm.shortDescription = LocHelper.GetLocalizedItem("item_farm_module_smuggler_desc");
        farm.unitValue = 100;
        farm.SetGameItemType("HYDROPONIC_MODULE");

        ModuleHelper.InitModuleItem(farm, "MODULE_TYPE_HYDROPONIC", 0, 0, 0, description: LocHelper.GetLocalizedItem("module_effect_remove_contraband"));
        return farm;
    }
    /// <summary>
    /// Evaporator module: -25 on the second modifier and +50 on the third, with solvent-only effect
    /// text.
    /// </summary>
    private GameItem EvaporatorSolventRecovery()
    {
        GameItem evaporatorModule = Empty().SetSpriteAndShape("Items/items_module", "long_module1");
        evaporatorModule.name = LocHelper.GetLocalizedItem("item_evaporator_module_solvent_recovery_name");

        evaporatorModule.unitValue = 275;
        evaporatorModule.SetGameItemType("EVAPORATOR_MODULE");

        ModuleHelper.InitModuleItem(evaporatorModule, "MODULE_TYPE_EVAPORATOR", 0, -25, 50, description: LocHelper.GetLocalizedItem("module_effect_solvent_only"));
        return evaporatorModule;
    }
    /// <summary>
    /// Stabilizer: name, description and effect all come from PlantGeneticsText. It has penalties
    /// of -50 and -25 and a value of 500.
    /// </summary>
    private GameItem DnaManipulatorStabilizer()
    {
        GameItem module = Empty().SetSpriteAndShape("Items/items_module", "long_module1");
        module.name = PlantGeneticsText.StabilizerName();
        module.shortDescription = PlantGeneticsText.StabilizerDescription();
        module.unitValue = 500;
        ModuleHelper.InitModuleItem(module, "MODULE_TYPE_DNA_MANIPULATOR", -50, -25, 0, description: PlantGeneticsText.StabilizerEffect());
        return module;
    }
    /// <summary>
    /// The positive and negative filters have identical values and modifiers (0, -25, 0) and differ
    /// only in their PlantGeneticsText strings.
    /// </summary>
    private GameItem DnaManipulatorPositiveFilter()
    {
        GameItem module = Empty().SetSpriteAndShape("Items/items_module", "long_module1");
        module.name = PlantGeneticsText.PositiveFilterName();
        module.shortDescription = PlantGeneticsText.PositiveFilterDescription();
        module.unitValue = 500;
        ModuleHelper.InitModuleItem(module, "MODULE_TYPE_DNA_MANIPULATOR", 0, -25, 0, description: PlantGeneticsText.PositiveFilterEffect());
        return module;
    }
    private GameItem DnaManipulatorNegativeFilter()
    {
        GameItem module = Empty().SetSpriteAndShape("Items/items_module", "long_module1");
        module.name = PlantGeneticsText.NegativeFilterName();
        module.shortDescription = PlantGeneticsText.NegativeFilterDescription();
        module.unitValue = 500;
        ModuleHelper.InitModuleItem(module, "MODULE_TYPE_DNA_MANIPULATOR", 0, -25, 0, description: PlantGeneticsText.NegativeFilterEffect());
        return module;
    }
    /// <summary>
    /// This method assigns no name or short description. MachineDnaManipulator.SetupPrecisionModule
    /// runs last, after the module data is set. Its modifiers (-75, -75) are the largest penalties
    /// of the four DNA modules.
    /// </summary>
    private GameItem DnaManipulatorPrecision()
    {
        GameItem module = Empty().SetSpriteAndShape("Items/items_module", "long_module1");
        module.unitValue = 1000;
        ModuleHelper.InitModuleItem(module, "MODULE_TYPE_DNA_MANIPULATOR", -75, -75, 0, description: PlantGeneticsText.PrecisionEffect());
        MachineDnaManipulator.SetupPrecisionModule(module);
        return module;
    }
    /// <summary>
    /// Shared builder for melee chips. The count fills {0} in the fallback name and is also the
    /// printed output count. Worked example: the kitchen cleaver passes count 4, price 300,
    /// progress 82, (scrap_metal 5) and (printer_plastic 2), and gets a dual material requirement
    /// with no required machine tag.
    /// </summary>
    private GameItem CreateMeleeChip(
        string nameKey,
        string englishName,
        string targetId,
        int count,
        int price,
        int progress,
        (string id, int count) first,
        (string id, int count)? second,
        bool requiresMetalPrinting = false
    )
    {
        GameItem chip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip6");
        chip.name = LocHelper.GetLocalizedOrDefault("Item", nameKey, englishName, count);
        chip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        chip.unitValue = price;
        chip.EnableTag("PRINTER_CHIP_TAG", false);
        // Melee chips carry PRINTER_MELEE_CHIP_TAG as well as the general chip tag.
        chip.EnableTag("PRINTER_MELEE_CHIP_TAG", false);

        // A present second material selects the two-item requirement; otherwise only the first
        // pair is registered.
        if (second.HasValue)
        {
            MachineProgressHelper.SetDualAdditionalRequiredItem(chip, first, second.Value);
        }
        else
        {
            MachineProgressHelper.SetSingleAdditionalRequiredItem(chip, first.id, first.count);
        }

        // A null tag argument means no required machine tag. True means the metal-printing
        // module's tag is required.
        MachineProgressHelper.InitProgressSourceItem(chip, progress, targetId, true, count, requiresMetalPrinting ? "Metal Printing Module" : null);
        InitSmallModule(chip);
        return chip;
    }

    /// <summary>
    /// Printer module: -50 on each of the first two modifiers. The number 1 is formatted into its
    /// effect text, and the batch tag is set on the module item itself.
    /// </summary>
    private GameItem PrinterModuleMeleeBatch()
    {
        GameItem printerModule = Empty().SetSpriteAndShape("Items/items_module", "long_module2");
        printerModule.name = LocHelper.GetLocalizedOrDefault("Item", "item_printer_module_melee_batch_name", "Melee Batch Module");
        printerModule.shortDescription = LocHelper.GetLocalizedOrDefault("Item", "item_printer_module_melee_batch_desc", "A printer module that adds one more weapon to every melee weapon print.");
        printerModule.unitValue = 250;
        printerModule.SetGameItemType("PRINTER_MODULE");
        printerModule.EnableTag("PRINTER_MELEE_BATCH_MODULE_TAG", false);

        ModuleHelper.InitModuleItem(printerModule, "MODULE_TYPE_PRINTER", -50, -50, 0, description: LocHelper.GetLocalizedOrDefault("Item", "module_effect_melee_batch", "Printed Melee Weapon Output +{0}", 1));
        return printerModule;
    }

    /// <summary>
    /// Shared builder for CNC chips. Every chip it makes requires both "Metal Printing Module"
    /// (through the progress setup) and "CNC Module" (added afterwards). It sets no material cost,
    /// so each caller adds its own requirement after this returns.
    /// </summary>
    private GameItem CreateCncChip(
        string nameKey,
        string englishName,
        string targetId,
        int count,
        int price,
        int progress,
        bool framePrint,
        bool gunPartPrint
    )
    {
        GameItem chip = Empty().SetSpriteAndShape("Items/items_tool", "printer_chip_pistol");
        chip.name = LocHelper.GetLocalizedOrDefault("Item", nameKey, englishName, count);
        chip.shortDescription = LocHelper.GetLocalizedItem("item_printer_chip_desc");
        chip.unitValue = price;
        chip.EnableTag("PRINTER_CHIP_TAG", false);
        // Frame chips and gun-part chips get separate tags, set by the two flags. A chip could
        // carry both, or neither.
        if (framePrint) { chip.EnableTag("PRINTER_FRAME_CHIP_TAG", false); }
        if (gunPartPrint) { chip.EnableTag("PRINTER_GUN_PART_CHIP_TAG", false); }

        MachineProgressHelper.InitProgressSourceItem(chip, progress, targetId, true, count, "Metal Printing Module");
        MachineProgressHelper.AddRequiredMachineTag(chip, "CNC Module");
        InitSmallModule(chip);
        return chip;
    }
    /// <summary>
    /// One frame per print, needing 1 metal_ingot and 60 progress.
    /// </summary>
    private GameItem PrinterChipHandmadePistolFrame()
    {
        GameItem chip = CreateCncChip("item_printer_chip_handmade_pistol_frame_name", "Nestfire Compact Frame 3D Printer Chip", "handmade_pistol_frame", 1, 350, 60, framePrint: true, gunPartPrint: false);
        MachineProgressHelper.SetSingleAdditionalRequiredItem(chip, "metal_ingot", 1);
        return chip;
    }
    /// <summary>
    /// Heavier frame: 1 metal_ingot plus 1 scrap_metal and 70 progress, with a value of 450.
    /// </summary>
    private GameItem PrinterChipHeavyHandmadePistolFrame()
    {
        GameItem chip = CreateCncChip("item_printer_chip_heavy_handmade_pistol_frame_name", "Ironcraft 10 Frame 3D Printer Chip", "heavy_handmade_pistol_frame", 1, 450, 70, framePrint: true, gunPartPrint: false);
        MachineProgressHelper.SetDualAdditionalRequiredItem(chip, ("metal_ingot", 1), ("scrap_metal", 1));
        return chip;
    }
    /// <summary>
    /// Prints 3 gun_part per chip from 1 metal_ingot and 30 progress.
    /// </summary>
    private GameItem PrinterChipGunPart()
    {
        GameItem chip = CreateCncChip("item_printer_chip_gun_part_name", "Gun Part 3D Printer Chip", "gun_part", 3, 300, 30, framePrint: false, gunPartPrint: true);
        MachineProgressHelper.SetSingleAdditionalRequiredItem(chip, "metal_ingot", 1);
        return chip;
    }
    /// <summary>
    /// When this module is placed in a module bay, it switches the "CNC Module" tag on for the
    /// bay's parent machine, and it switches the tag off when removed. In any other inventory
    /// neither handler changes anything.
    /// </summary>
    private GameItem PrinterModuleCNC()
    {
        GameItem printerModule = Empty().SetSpriteAndShape("Items/items_module", "long_module3");
        printerModule.name = LocHelper.GetLocalizedOrDefault("Item", "item_printer_module_cnc_name", "Computer Numerical Control Module");
        printerModule.shortDescription = LocHelper.GetLocalizedOrDefault("Item", "item_printer_module_cnc_desc", "A module that allows the printer to use gun frame and gun part chips, together with the Metal Printing Module.");
        printerModule.unitValue = 400;
        printerModule.SetGameItemType("PRINTER_MODULE");

        // The handler is added with +=, so handlers attached by InitModuleItem or other setup are
        // kept alongside it.
        printerModule.onSlotAddItemFunc += (item, inventory, _) =>
        {
            if (MachineHelper.IsModuleBay(inventory))
            {
                inventory.GetParentItem().EnableTag("CNC Module", false);
            }
        };
        printerModule.onSlotRemoveItemFunc += (item, inventory, _) =>
        {
            if (MachineHelper.IsModuleBay(inventory))
            {
                inventory.GetParentItem().DisableTag("CNC Module", false);
            }
        };

        ModuleHelper.InitModuleItem(printerModule, "MODULE_TYPE_PRINTER", -25, -25, 0, description: LocHelper.GetLocalizedOrDefault("Item", "module_effect_cnc", "Computer Numerical Control"));
        return printerModule;
    }
    /// <summary>
    /// Same slot-handler pattern as the CNC module, but for the "Metal Printing Module" tag. Both
    /// the 10mm magazine chips and the CNC chips depend on it.
    /// </summary>
    private GameItem PrinterModuleMetal()
    {
        GameItem printerModule = Empty().SetSpriteAndShape("Items/items_module", "long_module1");
        printerModule.name = LocHelper.GetLocalizedItem("item_printer_module_metal_name");
        printerModule.shortDescription = LocHelper.GetLocalizedItem("item_printer_module_metal_desc");
        printerModule.unitValue = 300;
        printerModule.SetGameItemType("PRINTER_MODULE");

        printerModule.onSlotAddItemFunc += (item, inventory, _) =>
        {
            if (MachineHelper.IsModuleBay(inventory))
            {
                inventory.GetParentItem().EnableTag("Metal Printing Module", false);
            }
        };
        printerModule.onSlotRemoveItemFunc += (item, inventory, _) =>
        {
            if (MachineHelper.IsModuleBay(inventory))
            {
                inventory.GetParentItem().DisableTag("Metal Printing Module", false);
            }
        };

        ModuleHelper.InitModuleItem(printerModule, "MODULE_TYPE_PRINTER", 0, -50, 0, description: LocHelper.GetLocalizedItem("module_effect_metal_printing"));
        return printerModule;
    }

    /// <summary>
    /// Alarm module: its transmitter tag names FACTION_SECURITY, and the same faction's display
    /// name is formatted into the description.
    /// </summary>
    private GameItem AlarmModuleTransmitter()
    {
        GameItem alarm = Empty().SetSpriteAndShape("Items/items_module", "farm_module_l7");
        alarm.name = LocHelper.GetLocalizedItem("item_alarm_module_transmitter_name");
        alarm.shortDescription = LocHelper.GetLocalizedItem("item_alarm_module_transmitter_desc", StoreReputation.GetFactionNameByID("FACTION_SECURITY"));
        alarm.ModifyTag("TRANSMITTER_TARGET_TAG", state => state.SetString("FACTION_SECURITY"), addOrRemove: false);
        alarm.flavorText = LocHelper.GetLocalizedItem("item_alarm_module_transmitter_flavor");
        alarm.unitValue = 100;
        alarm.SetGameItemType("ALARM_MODULE");
        ModuleHelper.InitModuleItem(alarm, "MODULE_TYPE_ALARM", 0, -50, 0, description: LocHelper.GetLocalizedItem("module_effect_alarm_reputation", ALARM_TRANSMITTER_REPUTATION_GAIN));
        // Toggling is always allowed. Plain assignment replaces any toggle delegates already set,
        // so MachineAlarm.ToggleTransmitter is the only toggle action.
        alarm.mayToggleSlotItemFunc = (_, _, _) => true;
        alarm.canToggleSlotItemFunc = (_, _, _) => true;
        alarm.onToggleSlotItemFunc = (item, _, _) =>
        {
            MachineAlarm.ToggleTransmitter(item);
        };
        return alarm;
    }

    /// <summary>
    /// Furnace module: -100 on the second modifier. Its description shows the blast input and
    /// output counts, 3 then 2.
    /// </summary>
    private GameItem FurnaceModuleBlast()
    {
        GameItem module = Empty().SetSpriteAndShape("Items/items_module", "farm_module_l8");
        module.name = LocHelper.GetLocalizedItem("item_furnace_module_blast_name");
        module.shortDescription = LocHelper.GetLocalizedItem("item_furnace_module_blast_desc", BLAST_FURNACE_INPUT_COUNT, BLAST_FURNACE_OUTPUT_COUNT);
        module.unitValue = 150;
        module.SetGameItemType("MODULE");
        ModuleHelper.InitModuleItem(module, "MODULE_TYPE_FURNACE", 0, -100, 0, description: LocHelper.GetLocalizedItem("module_effect_blast_furnace"));
        return module;
    }

    /// <summary>
    /// Zero-modifier furnace module whose effect text shows the junk conversion, 6 in for 4 out.
    /// </summary>
    private GameItem FurnaceModuleJunk()
    {
        GameItem module = Empty().SetSpriteAndShape("Items/items_module", "long_module3");
        module.name = LocHelper.GetLocalizedItem("item_furnace_module_junk_name");
        module.shortDescription = LocHelper.GetLocalizedItem("item_furnace_module_junk_desc");
        module.unitValue = 120;
        module.SetGameItemType("MODULE");
        ModuleHelper.InitModuleItem(module, "MODULE_TYPE_FURNACE", 0, 0, 0, description: LocHelper.GetLocalizedItem("module_effect_junk_convert", JUNK_MODULE_INPUT, JUNK_MODULE_OUTPUT));
        return module;
    }

    /// <summary>
    /// Hydroponic module: -15 on the second modifier. Its effect text carries the public bonus
    /// constant.
    /// </summary>
    private GameItem FarmModuleHydroreedFilter()
    {
        GameItem module = Empty().SetSpriteAndShape("Items/items_module", "farm_module_l6");
        module.name = LocHelper.GetLocalizedItem("item_farm_module_hydroreed_filter_name");
        module.shortDescription = LocHelper.GetLocalizedItem("item_farm_module_hydroreed_filter_desc");
        module.unitValue = 105;
        module.SetGameItemType("HYDROPONIC_MODULE");
        ModuleHelper.InitModuleItem(module, "MODULE_TYPE_HYDROPONIC", 0, -15, 0, description: LocHelper.GetLocalizedItem("module_effect_hydroreed_yield", HYDROREED_FILTER_YIELD_BONUS));
        return module;
    }

    /// <summary>
    /// The yield number 4 is written as a literal in the effect text, not taken from a constant.
    /// </summary>
    private GameItem FarmModuleFillerweedProduction()
    {
        GameItem module = Empty().SetSpriteAndShape("Items/items_module", "farm_module_l5");
        module.name = LocHelper.GetLocalizedItem("item_farm_module_fillerweed_production_name");
        module.shortDescription = LocHelper.GetLocalizedItem("item_farm_module_fillerweed_production_desc");
        module.unitValue = 115;
        module.SetGameItemType("HYDROPONIC_MODULE");
        ModuleHelper.InitModuleItem(module, "MODULE_TYPE_HYDROPONIC", 0, -25, 0, description: LocHelper.GetLocalizedItem("module_effect_fillerweed_yield", 4));
        return module;
    }

    /// <summary>
    /// Nightmare-cap module: contraband level 3 and penalties of -33 and -50.
    /// </summary>
    private GameItem FarmModuleDreamCapNightmare()
    {
        GameItem module = Empty().SetSpriteAndShape("Items/items_module", "farm_module5");
        module.name = LocHelper.GetLocalizedItem("item_farm_module_nightmare_cap_name");
        module.shortDescription = LocHelper.GetLocalizedItem("item_farm_module_nightmare_cap_desc");
        module.unitValue = 150;
        module.SetGameItemType("HYDROPONIC_MODULE");
        ContrabandHelper.InitContrabandItem(module, 3);
        ModuleHelper.InitModuleItem(module, "MODULE_TYPE_HYDROPONIC", -33, -50, 0, description: LocHelper.GetLocalizedItem("module_effect_nightmare_cap"));
        return module;
    }

    /// <summary>
    /// One of the few hydroponic modules here with positive modifiers (+15, +15).
    /// </summary>
    private GameItem FarmModuleDreamCapNeutralizer()
    {
        GameItem farm = Empty().SetSpriteAndShape("Items/items_module", "farm_module_l4");
        farm.name = LocHelper.GetLocalizedItem("item_farm_module_dream_cap_name");
        farm.shortDescription = LocHelper.GetLocalizedItem("item_farm_module_dream_cap_desc");
        farm.unitValue = 150;
        farm.SetGameItemType("HYDROPONIC_MODULE");
        ModuleHelper.InitModuleItem(farm, "MODULE_TYPE_HYDROPONIC", 15, 15, 0, description: LocHelper.GetLocalizedItem("module_effect_dream_cap_neutralizer", DREAM_CAP_NEUTRALIZER_YIELD_BONUS));
        return farm;
    }
    /// <summary>
    /// Small penalties (-10, -10) for the nutrifruit yield bonus shown in its text.
    /// </summary>
    private GameItem FarmModuleNutrifruit()
    {
        GameItem farm = Empty().SetSpriteAndShape("Items/items_module", "farm_module_l2");
        farm.name = LocHelper.GetLocalizedItem("item_farm_module_nutrifruit_name");
        farm.shortDescription = LocHelper.GetLocalizedItem("item_farm_module_nutrifruit_desc");
        farm.unitValue = 150;
        farm.SetGameItemType("HYDROPONIC_MODULE");
        ModuleHelper.InitModuleItem(farm, "MODULE_TYPE_HYDROPONIC", -10, -10, 0, description: LocHelper.GetLocalizedItem("module_effect_nutrifruit_yield", NUTRIFRUIT_MODULE_BONUS_YIELD));
        return farm;
    }
    /// <summary>
    /// Heaviest hydroponic penalties here (-50, -100), with a value of 200.
    /// </summary>
    private GameItem FarmModuleKottonLoom()
    {
        GameItem farm = Empty().SetSpriteAndShape("Items/items_module", "farm_module_l1");
        farm.name = LocHelper.GetLocalizedItem("item_farm_module_kotton_loom_name");
        farm.shortDescription = LocHelper.GetLocalizedItem("item_farm_module_kotton_loom_desc");
        farm.unitValue = 200;
        farm.SetGameItemType("HYDROPONIC_MODULE");
        ModuleHelper.InitModuleItem(farm, "MODULE_TYPE_HYDROPONIC", -50, -100, 0, description: LocHelper.GetLocalizedItem("module_effect_kotton_fabric"));
        return farm;
    }
    /// <summary>
    /// Single-use-per-target tool. It may act only on an item tagged MODULE_STUCK_TAG, when both
    /// tool and target pass IsItemOwned and UseCountHelper reports at least one use left. Each
    /// successful use unsticks the module, plays a ratchet sound and spends one use.
    /// </summary>
    private GameItem ModuleExtractor()
    {
        GameItem eraser = Empty().SetSpriteAndShape("Items/items_module", "module_extractor");
        eraser.name = LocHelper.GetLocalizedItem("item_module_extractor_name");
        eraser.shortDescription = LocHelper.GetLocalizedItem("item_module_extractor_desc", MODULE_EXTRACTOR_USE_COUNT);
        eraser.unitValue = 100;
        eraser.SetGameItemType("TOOL");
        InitSmallMachine(eraser);

        // Selecting the tool in a slot is always permitted. The real checks are in the target
        // delegates.
        eraser.maySelectSlotItemFunc = (_, _, _) => true;
        eraser.canSelectSlotItemFunc = (item, _, _) => true;
        eraser.mayThisTargetItemFunc += (s, t) => UseCountHelper.CanUse(s, 1) && t.IsTag("MODULE_STUCK_TAG") && GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s);
        eraser.canThisTargetItemFunc += (s, t) => UseCountHelper.CanUse(s, 1) && t.IsTag("MODULE_STUCK_TAG") && GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s);
        eraser.onThisTargetItemFunc += (s, t) =>
        {
            // The use count is checked again at action time, so once no use remains the action
            // does nothing.
            if (!UseCountHelper.CanUse(s, 1))
                return;

            ModuleHelper.SetModuleUnstuck(t);
            EmporiumAudioPlayer.Instance.ratchet2.Play();
            // The use is spent only after the unstick has run. An early return costs nothing.
            UseCountHelper.Use(s, 1);
        };

        // Starts the tool with a literal count of 6. The remaining arguments are passed straight
        // to UseCountHelper.
        UseCountHelper.InitUseCountItem(eraser, 6, false, false, true, 40, 10);
        return eraser;
    }

    /// <summary>
    /// Same targeting rule as the basic extractor, minus the use-count check. Nothing in this
    /// method consumes uses.
    /// </summary>
    private GameItem ModuleExtractorAdvanced()
    {
        GameItem eraser = Empty().SetSpriteAndShape("Items/items_module", "module_extractor_adv");
        eraser.name = LocHelper.GetLocalizedItem("item_module_extractor_advanced_name");
        eraser.shortDescription = LocHelper.GetLocalizedItem("item_module_extractor_advanced_desc");
        eraser.unitValue = 350;
        eraser.SetGameItemType("TOOL");
        InitSmallMachine(eraser);

        eraser.maySelectSlotItemFunc = (_, _, _) => true;
        eraser.canSelectSlotItemFunc = (item, _, _) => true;
        eraser.mayThisTargetItemFunc += (s, t) => t.IsTag("MODULE_STUCK_TAG") && GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s);
        eraser.canThisTargetItemFunc += (s, t) => t.IsTag("MODULE_STUCK_TAG") && GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s);
        eraser.onThisTargetItemFunc += (s, t) =>
        {
            ModuleHelper.SetModuleUnstuck(t);
            EmporiumAudioPlayer.Instance.ratchet2.Play();
        };

        return eraser;
    }
    /// <summary>
    /// Expansion kit. It uses the ItemTargetItem delegates, not the ThisTargetItem ones. The target
    /// must be a machine tagged STANDARD_MACHINE_TAG that MachineHelper.CanExpand accepts, and both
    /// items must pass IsItemOwned.
    /// </summary>
    private GameItem ModuleBayExpansionKit()
    {
        GameItem kit = Empty().SetSpriteAndShape("Items/items_module", "hydro_upgrade_kit");
        kit.name = LocHelper.GetLocalizedItem("item_module_bay_expansion_kit_name");
        kit.shortDescription = LocHelper.GetLocalizedItem("item_module_bay_expansion_kit_desc");
        kit.unitValue = 150;
        kit.SetGameItemType("TOOL");
        InitModule(kit);

        kit.maySelectSlotItemFunc = (_, _, _) => true;
        kit.canSelectSlotItemFunc = (item, _, _) => true;
        kit.mayItemTargetItemFunc += (s, t) => t.IsTag("STANDARD_MACHINE_TAG") && MachineHelper.CanExpand(t) && GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s);
        kit.canItemTargetItemFunc += (s, t) => t.IsTag("STANDARD_MACHINE_TAG") && MachineHelper.CanExpand(t) && GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s);
        kit.onItemTargetItemFunc += (s, t) =>
        {
            // Expands the target's module inventory, raises the machine's value, and then consumes
            // the kit through ConsumeUpgradeMaterial, in that order.
            MachineHelper.ExpandModule(MachineHelper.GetModuleInv(t), t);
            // Each kit adds 100 to the machine's value. A machine worth 500 is worth 600 after one
            // kit and 700 after two.
            t.unitValue += 100;
            ConsumeUpgradeMaterial(s);
        };

        return kit;
    }
    /// <summary>
    /// Chem module: zero modifiers and no effect text, using its own MODULE_TYPE_CHEM slot type.
    /// </summary>
    private GameItem ChemModule()
    {
        GameItem chemModule = Empty().SetSpriteAndShape("Items/items_module", "chem_module");
        chemModule.name = LocHelper.GetLocalizedItem("item_chem_module_name");
        chemModule.shortDescription = LocHelper.GetLocalizedItem("item_chem_module_desc");
        chemModule.SetGameItemType("MODULE");
        chemModule.unitValue = 250;
        ModuleHelper.InitModuleItem(chemModule, "MODULE_TYPE_CHEM", 0, 0, 0, description: "");
        return chemModule;
    }
    /// <summary>
    /// Small node: sprite, localized name, shared node description and value 50, then node setup
    /// through ModuleEffectHelper.
    /// </summary>
    private GameItem NodeSmall()
    {
        GameItem node = Empty().SetSpriteAndShape("Items/items_module", "node_s");
        node.name = LocHelper.GetLocalizedItem("item_node_small_name");
        node.shortDescription = LocHelper.GetLocalizedItem("item_node_desc");
        node.unitValue = 50;
        ModuleEffectHelper.InitNode(node);

        return node;
    }
    /// <summary>
    /// Medium node. Its value is assigned after InitNode, so this 50 replaces any value that
    /// InitNode itself sets.
    /// </summary>
    private GameItem NodeMedium()
    {
        GameItem node = Empty().SetSpriteAndShape("Items/items_module", "node_m");
        node.name = LocHelper.GetLocalizedItem("item_node_medium_name");
        node.shortDescription = LocHelper.GetLocalizedItem("item_node_desc");
        ModuleEffectHelper.InitNode(node);
        node.unitValue = 50;

        node.onSlotAddItemFunc += (item, inventory, _) =>
        {
            GameItem parentItem = inventory.GetParentItem();

            if (parentItem != null)
            {
                parentItem.IsGameItemType("MACHINE");
            }
        };

        node.onSlotRemoveItemFunc += (item, inventory, _) =>
        {
            GameItem parentItem = inventory.GetParentItem();

            if (parentItem != null)
            {
                parentItem.IsGameItemType("MACHINE");
            }
        };

        return node;
    }
}
