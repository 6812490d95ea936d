// The start: the store scene's loot tables, the LootTable and TableGroup assets that TableMaster and TableGroupMaster
// list in the inspector. Every entry has the same weight. A table holds the existing items its name describes: those
// of its type, from its own directory where one exists.
using System.Collections.Generic;
using System.Linq;
using RNGNeeds;
using UnityEngine;

public static class LootTables
{
    static readonly (string id, string[] entries)[] Tables =
    {
        // type JUNK
        (TableMaster.junkTable, new[] { "scrap_metal", "junk", "empty_beer_bottle", "glass_shard", "pipe_weapon", "glass_shard_shiv" }),
        // type ACCESS_CARD
        (TableMaster.accessCardTable, new[] { "cmd_keycard", "sec_keycard", "sci_keycard", "med_keycard", "eng_keycard", "sup_keycard", "ser_keycard", "blank_keycard" }),
        // ModuleDirectory, type MODULE
        (TableMaster.allModuleTable, new[] { "blank_module", "system_module_performance", "system_module_efficiancy", "system_module_quality",
            "system_module_overclock", "system_module_eco", "system_module_fineness", "system_module_streamlining", "system_module_ruined",
            "system_module_corrupt", "system_uncapped_neural_core", "system_capped_neural_core", "farm_module_nutrifruit", "farm_module_dream_cap",
            "farm_module_kotton_loom", "farm_module_nightmare_cap", "farm_module_fillerweed_production", "farm_module_hydroreed_filter",
            "farm_module_smuggler", "evaporator_module_solvent_recovery", "dna_manipulator_module_stabilizer", "dna_manipulator_module_positive_filter",
            "dna_manipulator_module_negative_filter", "dna_manipulator_module_precision", "printer_module_metal", "printer_module_cnc",
            "printer_module_melee_batch", "alarm_module_transmitter", "furnace_module_blast", "furnace_module_junk", "chem_module" }),
        // types WEAPON and MAKESHIFT
        (TableMaster.makeshiftWeaponTable, new[] { "pipe_weapon", "glass_shard_shiv", "printed_gun" }),
        // MaterialDirectory, type MATERIAL (its JUNK ones are junkTable's)
        (TableMaster.materialTable, new[] { "metal_ingot", "common_ore", "rare_ore", "common_electronic", "rare_electronic", "hypertech_electronic",
            "wire", "printer_plastic", "flux_agent", "advanced_flux_agent", "gun_part" }),
        // AmenitiesItemDirectory, type HOUSEHOLD_GOOD
        (TableMaster.householdTable, new[] { "box_tampon", "pack_condom", "shampoo", "toothpaste", "paper_towel", "toilet_paper", "water_test_container",
            "water_test_strip", "aquascan", "water_tablet_container", "water_tablet", "water_filter", "water_filter_adv", "portable_water_purifier",
            "water_pitcher", "water_tank", "hydroreed_filter" }),
        // type PROCESSED_FOOD
        (TableMaster.packedFoodTable, new[] { "processed_milk", "processed_juice", "processed_meat", "processed_cheese", "galaxy_blend" }),
        // ModuleDirectory's system modules that PreBuiltItemHelper shapes as basic (t1) and as advanced (t2)
        (TableMaster.t1moduleTable, new[] { "system_module_performance", "system_module_efficiancy", "system_module_quality" }),
        (TableMaster.t2moduleTable, new[] { "system_module_overclock", "system_module_eco", "system_module_fineness" }),
        // ToolDirectory, type TOOL
        (TableMaster.toolTable, new[] { "screwdriver", "welder", "wire_cutter", "turbo_booster", "turbo_booster_adv", "turbo_booster_hypertech",
            "mind_reprogrammer", "xray_scanner" }),
        // MedsItemDirectory, type MEDICAL
        (TableMaster.medicalTable, new[] { "black_injector", "pink_injector", "pink_alt_injector", "large_purple_injector", "pure_white_injector",
            "birth_control_pill", "fanta_pill", "phagimycin_pill", "unlicensed_phagimycin_pill", "smelling_salt", "bandage_item",
            "hemostatic_bandage_item", "topical_bandage_item", "blood_bag", "blue_blood_bag", "dream_dust", "caffeine_pill", "salve",
            "rubbing_alcohol", "surgery_tool" }),
        // the POI ids ExpeditionPoiList builds (ExpeditionLocationList.DumpingGrounds' POITable)
        ("POI_dumpingGround", new[] { "junk_pile", "scrap_pile", "fresh_scrap_pile" }),
    };

    /// <summary>The dumping ground's scrap (its possible loot: scrap metal, old electronics, rare components); the fresh pile without the junk.</summary>
    static readonly (string id, string[] tables)[] Groups =
    {
        (TableGroupMaster.dumpingGroundTG, new[] { TableMaster.junkTable, TableMaster.materialTable }),
        (TableGroupMaster.dumpingGroundFreshTG, new[] { TableMaster.materialTable, TableMaster.t1moduleTable }),
    };

    /// <summary>TableMaster and TableGroupMaster with the tables and groups above, as the store scene holds them.</summary>
    public static void Add(Transform parent)
    {
        var go = new GameObject("LootTables");
        go.transform.SetParent(parent, false);
        // tableEntries and tableGroupEntries are private [SerializeField] lists: filled as the inspector does.
        List<TableEntry> tableEntries = Wiring.Get<List<TableEntry>>(go.AddComponent<TableMaster>(), "tableEntries");
        List<TableGroupEntry> groupEntries = Wiring.Get<List<TableGroupEntry>>(go.AddComponent<TableGroupMaster>(), "tableGroupEntries");
        var assets = new Dictionary<string, LootTable>();
        foreach (var (id, entries) in Tables)
        {
            assets[id] = ScriptableObject.CreateInstance<LootTable>();
            assets[id].name = id;
            assets[id].table = EqualWeights(entries);
            tableEntries.Add(new TableEntry { tableId = id, lootTable = assets[id] });
        }
        foreach (var (id, tables) in Groups)
        {
            TableGroup group = ScriptableObject.CreateInstance<TableGroup>();
            group.name = id;
            group.tableGroup = EqualWeights(tables.Select(t => assets[t]));
            groupEntries.Add(new TableGroupEntry { tableGroupId = id, tableGroup = group });
        }
    }

    static ProbabilityList<T> EqualWeights<T>(IEnumerable<T> values)
    {
        var list = new ProbabilityList<T>();
        foreach (T value in values) list.items.Add(new ProbabilityItem<T> { Value = value, BaseProbability = 1f });
        return list;
    }
}
