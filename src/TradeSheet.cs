/*
 * Builds the starting stock for each kind of shop, trader or salvage stop as a new List<GameItem>.
 * Every entry is looked up by a string id through DirectoryMaster.Item and then given a quantity
 * with SetAmount, chained so the result can go straight into the list. Some quantities are fixed,
 * others are drawn from RNG.GetRandomInt, and optional entries are added only when their RNG.Roll
 * check passes. The class has no fields and no method calls another, so each call is independent
 * and builds its list from scratch. The order of the Add calls or initializer entries is the order
 * of the returned list.
 */
using System.Collections.Generic;

/// <summary>
/// Holds only static stock builders; nothing here keeps state between calls, so a caller can ask
/// for the same shop twice and get two separately rolled lists.
/// </summary>
public class TradeSheet
{
    /// <summary>
    /// Ten entries are always added, and each of the 18 Roll checks below can add one more, so the
    /// list holds between 10 and 28 entries.
    /// </summary>
    public static List<GameItem> GetGenericMilitaryShop()
    {
        // Filled with Add calls rather than a collection initializer, because the optional entries
        // need if statements between the additions.
        var items = new List<GameItem>();
        // Each fixed entry is added whatever amount GetRandomInt returns, so these draws change
        // quantities but never the list's length or order.
        items.Add(DirectoryMaster.Item("flashbang_grenade").SetAmount(RNG.GetRandomInt(0, 2)));
        items.Add(DirectoryMaster.Item("smoke_grenade").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("frag_grenade").SetAmount(RNG.GetRandomInt(0, 1)));
        items.Add(DirectoryMaster.Item("energy_credit").SetAmount(RNG.GetRandomInt(5, 10)));
        items.Add(DirectoryMaster.Item("exotic_fuel").SetAmount(RNG.GetRandomInt(8, 20)));
        items.Add(DirectoryMaster.Item("bottled_water").SetAmount(RNG.GetRandomInt(2, 6)));
        items.Add(DirectoryMaster.Item("bandage_item").SetAmount(RNG.GetRandomInt(3, 6)));
        items.Add(DirectoryMaster.Item("hemostatic_bandage_item").SetAmount(RNG.GetRandomInt(2, 5)));
        items.Add(DirectoryMaster.Item("green_injector").SetAmount(RNG.GetRandomInt(1, 4)));
        items.Add(DirectoryMaster.Item("turquoise_injector").SetAmount(RNG.GetRandomInt(2, 5)));
        // Each Roll is checked on its own, so any mix of the optional entries can appear, from
        // none to all 18. Each one that passes adds a single unit, and each id appears at most
        // once.
        if (RNG.Roll(50))
        {
            items.Add(DirectoryMaster.Item("c4").SetAmount(1));
        }
        if (RNG.Roll(30))
        {
            items.Add(DirectoryMaster.Item("armor_titan10").SetAmount(1));
        }
        if (RNG.Roll(25))
        {
            items.Add(DirectoryMaster.Item("armor_titan10l").SetAmount(1));
        }
        if (RNG.Roll(5))
        {
            items.Add(DirectoryMaster.Item("armor_titan10h").SetAmount(1));
        }
        if (RNG.Roll(5))
        {
            items.Add(DirectoryMaster.Item("armor_titan10s").SetAmount(1));
        }
        if (RNG.Roll(5))
        {
            items.Add(DirectoryMaster.Item("armor_titan9").SetAmount(1));
        }
        if (RNG.Roll(15))
        {
            items.Add(DirectoryMaster.Item("stun_baton").SetAmount(1));
        }
        if (RNG.Roll(20))
        {
            items.Add(DirectoryMaster.Item("combat_knife").SetAmount(1));
        }
        if (RNG.Roll(10))
        {
            items.Add(DirectoryMaster.Item("combat_machete").SetAmount(1));
        }
        if (RNG.Roll(10))
        {
            items.Add(DirectoryMaster.Item("tac_entry_device").SetAmount(1));
        }
        if (RNG.Roll(10))
        {
            items.Add(DirectoryMaster.Item("mirage_generator").SetAmount(1));
        }
        if (RNG.Roll(10))
        {
            items.Add(DirectoryMaster.Item("pouch_hydration").SetAmount(1));
        }
        if (RNG.Roll(10))
        {
            items.Add(DirectoryMaster.Item("backpack_medium_military").SetAmount(1));
        }
        if (RNG.Roll(5))
        {
            items.Add(DirectoryMaster.Item("backpack_large_military").SetAmount(1));
        }
        // Each of the four equipment modules has its own Roll check, with the same argument for
        // all four, so a shop can offer several of them at once or none.
        if (RNG.Roll(2))
        {
            items.Add(DirectoryMaster.Item("equipement_module_performance").SetAmount(1));
        }
        if (RNG.Roll(2))
        {
            items.Add(DirectoryMaster.Item("equipement_module_efficiancy").SetAmount(1));
        }
        if (RNG.Roll(2))
        {
            items.Add(DirectoryMaster.Item("equipement_module_overclock").SetAmount(1));
        }
        if (RNG.Roll(2))
        {
            items.Add(DirectoryMaster.Item("equipement_module_eco").SetAmount(1));
        }
        // The fixed consumables always come first, followed by whichever optional gear passed its
        // roll, in the order the checks run.
        return items;
    }

    /// <summary>
    /// All 15 entries are unconditional, so the list length is always 15 and only the quantities
    /// vary between calls.
    /// </summary>
    public static List<GameItem> GetGenericMedicalShop()
    {
        // A collection initializer works here because no entry is conditional; each element is
        // built and added in the order written.
        var items = new List<GameItem>
        {
            DirectoryMaster.Item("bandage_item").SetAmount(RNG.GetRandomInt(10, 20)),
            DirectoryMaster.Item("hemostatic_bandage_item").SetAmount(RNG.GetRandomInt(7, 15)),
            DirectoryMaster.Item("green_injector").SetAmount(RNG.GetRandomInt(2, 5)),
            DirectoryMaster.Item("blue_injector").SetAmount(RNG.GetRandomInt(3, 6)),
            DirectoryMaster.Item("turquoise_injector").SetAmount(RNG.GetRandomInt(3, 6)),
            DirectoryMaster.Item("black_injector").SetAmount(RNG.GetRandomInt(3, 6)),
            DirectoryMaster.Item("blood_red_injector").SetAmount(RNG.GetRandomInt(3, 6)),
            DirectoryMaster.Item("red_injector").SetAmount(RNG.GetRandomInt(3, 6)),
            DirectoryMaster.Item("white_injector").SetAmount(RNG.GetRandomInt(3, 6)),
            DirectoryMaster.Item("ocutol_pill").SetAmount(RNG.GetRandomInt(5, 10)),
            DirectoryMaster.Item("fixalin_pill").SetAmount(RNG.GetRandomInt(5, 10)),
            DirectoryMaster.Item("bicarsole_pill").SetAmount(RNG.GetRandomInt(5, 10)),
            DirectoryMaster.Item("bottled_water").SetAmount(RNG.GetRandomInt(2, 8)),
            DirectoryMaster.Item("small_bottled_water").SetAmount(RNG.GetRandomInt(2, 8)),
            DirectoryMaster.Item("energy_credit").SetAmount(RNG.GetRandomInt(5, 10))
        };
        return items;
    }

    /// <summary>
    /// Twelve unconditional entries. Every food and drink item shares the same GetRandomInt(2, 8)
    /// draw bounds, and only energy_credit uses wider bounds, 5 to 10.
    /// </summary>
    public static List<GameItem> GetGenericFoodShop()
    {
        var items = new List<GameItem>
        {
            DirectoryMaster.Item("nutrifruit_packaged").SetAmount(RNG.GetRandomInt(2, 8)),
            DirectoryMaster.Item("galaxy_blend").SetAmount(RNG.GetRandomInt(2, 8)),
            DirectoryMaster.Item("nutrichips").SetAmount(RNG.GetRandomInt(2, 8)),
            DirectoryMaster.Item("bottled_water").SetAmount(RNG.GetRandomInt(2, 8)),
            DirectoryMaster.Item("small_bottled_water").SetAmount(RNG.GetRandomInt(2, 8)),
            DirectoryMaster.Item("bottled_water_premium").SetAmount(RNG.GetRandomInt(2, 8)),
            DirectoryMaster.Item("processed_meat").SetAmount(RNG.GetRandomInt(2, 8)),
            DirectoryMaster.Item("cup_noodle").SetAmount(RNG.GetRandomInt(2, 8)),
            DirectoryMaster.Item("energy_drink").SetAmount(RNG.GetRandomInt(2, 8)),
            DirectoryMaster.Item("soda_red").SetAmount(RNG.GetRandomInt(2, 8)),
            DirectoryMaster.Item("li_eat_snackbar").SetAmount(RNG.GetRandomInt(2, 8)),
            DirectoryMaster.Item("energy_credit").SetAmount(RNG.GetRandomInt(5, 10))
        };
        return items;
    }

    /// <summary>
    /// Fully deterministic: the same six items with the same fixed amounts every call, and no RNG
    /// calls at all.
    /// </summary>
    public static List<GameItem> GetGenericPastelShop()
    {
        var items = new List<GameItem>
        {
            DirectoryMaster.Item("nutrifruit_packaged").SetAmount(10),
            DirectoryMaster.Item("galaxy_blend").SetAmount(5),
            DirectoryMaster.Item("nutrichips").SetAmount(4),
            DirectoryMaster.Item("bottled_water").SetAmount(2),
            DirectoryMaster.Item("small_bottled_water").SetAmount(4),
            DirectoryMaster.Item("bottled_water_premium").SetAmount(1)
        };
        return items;
    }

    /// <summary>
    /// Ore quantities are fixed at 36 common and 6 rare. Only the energy_credit amount, drawn
    /// between 1 and 3, varies between calls, so the list always has three entries.
    /// </summary>
    public static List<GameItem> GetMinerOffload()
    {
        var items = new List<GameItem>
        {
            DirectoryMaster.Item("common_ore").SetAmount(36),
            DirectoryMaster.Item("rare_ore").SetAmount(6),
            DirectoryMaster.Item("energy_credit").SetAmount(RNG.GetRandomInt(1, 3))
        };
        return items;
    }

    /// <summary>
    /// Always six entries. scrap_metal has the largest bounds, 25 to 40, and the other materials
    /// have a lower bound of 0, so their amounts can be small while the entries still stay in the
    /// list.
    /// </summary>
    public static List<GameItem> GetSalvageOffload()
    {
        var items = new List<GameItem>
        {
            DirectoryMaster.Item("scrap_metal").SetAmount(RNG.GetRandomInt(25, 40)),
            DirectoryMaster.Item("wire").SetAmount(RNG.GetRandomInt(0, 10)),
            DirectoryMaster.Item("steel_sheet").SetAmount(RNG.GetRandomInt(0, 10)),
            DirectoryMaster.Item("common_electronic").SetAmount(RNG.GetRandomInt(0, 10)),
            DirectoryMaster.Item("rare_electronic").SetAmount(RNG.GetRandomInt(0, 3)),
            DirectoryMaster.Item("energy_credit").SetAmount(RNG.GetRandomInt(1, 3))
        };
        return items;
    }

    /// <summary>
    /// Six fixed salvage entries come first, followed by up to two optional backpacks, so the list
    /// holds 6 to 8 entries.
    /// </summary>
    public static List<GameItem> GetRefugeeShipShop()
    {
        var items = new List<GameItem>();
        items.Add(DirectoryMaster.Item("scrap_metal").SetAmount(RNG.GetRandomInt(0, 10)));
        items.Add(DirectoryMaster.Item("wire").SetAmount(RNG.GetRandomInt(0, 10)));
        items.Add(DirectoryMaster.Item("steel_sheet").SetAmount(RNG.GetRandomInt(0, 10)));
        items.Add(DirectoryMaster.Item("common_electronic").SetAmount(RNG.GetRandomInt(0, 10)));
        items.Add(DirectoryMaster.Item("rare_electronic").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("energy_credit").SetAmount(RNG.GetRandomInt(1, 2)));
        // The two backpack checks are independent, so both the medium and the large military
        // backpack can be offered together.
        if (RNG.Roll(10))
        {
            items.Add(DirectoryMaster.Item("backpack_medium_military").SetAmount(1));
        }
        if (RNG.Roll(5))
        {
            items.Add(DirectoryMaster.Item("backpack_large_military").SetAmount(1));
        }
        return items;
    }

    /// <summary>
    /// Ten optional ship systems each pass or fail a Roll with the same argument, and then
    /// exotic_fuel is added unconditionally. The list therefore holds between 1 and 11 entries and
    /// is never empty.
    /// </summary>
    public static List<GameItem> GetRepairShipShop()
    {
        // Named result rather than items, but it is used the same way: a fresh list filled in
        // order and returned.
        var result = new List<GameItem>();
        if (RNG.Roll(20))
        {
            result.Add(DirectoryMaster.Item("navigation_module_asteroid_detection").SetAmount(1));
        }
        if (RNG.Roll(20))
        {
            result.Add(DirectoryMaster.Item("navigation_module_shipwreck_detection").SetAmount(1));
        }
        if (RNG.Roll(20))
        {
            result.Add(DirectoryMaster.Item("hydroponic_system").SetAmount(1));
        }
        if (RNG.Roll(20))
        {
            result.Add(DirectoryMaster.Item("armor_conditioner_system").SetAmount(1));
        }
        if (RNG.Roll(20))
        {
            result.Add(DirectoryMaster.Item("bio_printer_system").SetAmount(1));
        }
        if (RNG.Roll(20))
        {
            result.Add(DirectoryMaster.Item("water_recycler_system").SetAmount(1));
        }
        if (RNG.Roll(20))
        {
            result.Add(DirectoryMaster.Item("autonomous_medical_system").SetAmount(1));
        }
        if (RNG.Roll(20))
        {
            result.Add(DirectoryMaster.Item("hull_repair_system").SetAmount(1));
        }
        if (RNG.Roll(20))
        {
            result.Add(DirectoryMaster.Item("mining_system").SetAmount(1));
        }
        if (RNG.Roll(20))
        {
            result.Add(DirectoryMaster.Item("salvage_system").SetAmount(1));
        }
        // Added after all the rolls, so fuel is always the last entry no matter how many systems
        // were rolled.
        result.Add(DirectoryMaster.Item("exotic_fuel").SetAmount(RNG.GetRandomInt(15, 40)));
        return result;
    }

    public static List<GameItem> GetDrugShipShop()
    {
        var result = new List<GameItem>();
        return result;
    }

    /// <summary>
    /// Seventeen fixed food and medical entries, nine optional weapons and backpacks, then
    /// energy_credit and exotic_fuel, then four optional modules. That gives 19 fixed entries and
    /// up to 13 optional ones, so the list holds 19 to 32 entries.
    /// </summary>
    public static List<GameItem> GetGenericTraderShop()
    {
        var result = new List<GameItem>();
        // Food and drink bounds start at 0, while the medical supplies below have higher minimums,
        // for example bandages between 3 and 10.
        result.Add(DirectoryMaster.Item("nutrifruit_packaged").SetAmount(RNG.GetRandomInt(0, 3)));
        result.Add(DirectoryMaster.Item("galaxy_blend").SetAmount(RNG.GetRandomInt(0, 3)));
        result.Add(DirectoryMaster.Item("nutrichips").SetAmount(RNG.GetRandomInt(0, 3)));
        result.Add(DirectoryMaster.Item("bottled_water").SetAmount(RNG.GetRandomInt(0, 3)));
        result.Add(DirectoryMaster.Item("small_bottled_water").SetAmount(RNG.GetRandomInt(0, 3)));
        result.Add(DirectoryMaster.Item("bottled_water_premium").SetAmount(RNG.GetRandomInt(0, 3)));
        result.Add(DirectoryMaster.Item("processed_meat").SetAmount(RNG.GetRandomInt(0, 3)));
        result.Add(DirectoryMaster.Item("cup_noodle").SetAmount(RNG.GetRandomInt(0, 3)));
        result.Add(DirectoryMaster.Item("energy_drink").SetAmount(RNG.GetRandomInt(0, 3)));
        result.Add(DirectoryMaster.Item("soda_red").SetAmount(RNG.GetRandomInt(0, 3)));
        result.Add(DirectoryMaster.Item("li_eat_snackbar").SetAmount(RNG.GetRandomInt(0, 3)));
        result.Add(DirectoryMaster.Item("bandage_item").SetAmount(RNG.GetRandomInt(3, 10)));
        result.Add(DirectoryMaster.Item("hemostatic_bandage_item").SetAmount(RNG.GetRandomInt(3, 10)));
        result.Add(DirectoryMaster.Item("green_injector").SetAmount(RNG.GetRandomInt(0, 4)));
        result.Add(DirectoryMaster.Item("blue_injector").SetAmount(RNG.GetRandomInt(1, 4)));
        result.Add(DirectoryMaster.Item("turquoise_injector").SetAmount(RNG.GetRandomInt(0, 4)));
        result.Add(DirectoryMaster.Item("bicarsole_pill").SetAmount(RNG.GetRandomInt(1, 4)));
        // The three weapon checks use different arguments, 10, 4 and 2, so each weapon has its own
        // odds. Each adds one unit when it passes.
        if (RNG.Roll(10))
        {
            result.Add(DirectoryMaster.Item("stun_baton").SetAmount(1));
        }
        if (RNG.Roll(4))
        {
            result.Add(DirectoryMaster.Item("combat_knife").SetAmount(1));
        }
        if (RNG.Roll(2))
        {
            result.Add(DirectoryMaster.Item("combat_machete").SetAmount(1));
        }
        // Six backpack checks follow: small, medium and large in a plain and a modular version,
        // each with its own Roll argument and independent of the others.
        if (RNG.Roll(12))
        {
            result.Add(DirectoryMaster.Item("backpack_small").SetAmount(1));
        }
        if (RNG.Roll(8))
        {
            result.Add(DirectoryMaster.Item("backpack_medium").SetAmount(1));
        }
        if (RNG.Roll(4))
        {
            result.Add(DirectoryMaster.Item("backpack_large").SetAmount(1));
        }
        if (RNG.Roll(8))
        {
            result.Add(DirectoryMaster.Item("backpack_small_modular").SetAmount(1));
        }
        if (RNG.Roll(4))
        {
            result.Add(DirectoryMaster.Item("backpack_medium_modular").SetAmount(1));
        }
        if (RNG.Roll(2))
        {
            result.Add(DirectoryMaster.Item("backpack_large_modular").SetAmount(1));
        }
        // Credits and fuel are added between the backpack and module rolls, so their position in
        // the list shifts with how many backpacks passed before them.
        result.Add(DirectoryMaster.Item("energy_credit").SetAmount(RNG.GetRandomInt(5, 10)));
        result.Add(DirectoryMaster.Item("exotic_fuel").SetAmount(RNG.GetRandomInt(8, 20)));
        // Unlike the military shop, which uses 2, all four modules here roll with an argument of
        // 4.
        if (RNG.Roll(4))
        {
            result.Add(DirectoryMaster.Item("equipement_module_performance").SetAmount(1));
        }
        if (RNG.Roll(4))
        {
            result.Add(DirectoryMaster.Item("equipement_module_efficiancy").SetAmount(1));
        }
        if (RNG.Roll(4))
        {
            result.Add(DirectoryMaster.Item("equipement_module_overclock").SetAmount(1));
        }
        if (RNG.Roll(4))
        {
            result.Add(DirectoryMaster.Item("equipement_module_eco").SetAmount(1));
        }
        return result;
    }

    /// <summary>
    /// Fixed stock in fixed amounts, from 50 units of nutrifruit_packaged down to 5 of
    /// bottled_water_premium, with no RNG calls, so every call returns the same six entries.
    /// </summary>
    public static List<GameItem> GetTraderJomaShop()
    {
        var items = new List<GameItem>
        {
            DirectoryMaster.Item("nutrifruit_packaged").SetAmount(50),
            DirectoryMaster.Item("galaxy_blend").SetAmount(50),
            DirectoryMaster.Item("nutrichips").SetAmount(40),
            DirectoryMaster.Item("bottled_water").SetAmount(10),
            DirectoryMaster.Item("small_bottled_water").SetAmount(20),
            DirectoryMaster.Item("bottled_water_premium").SetAmount(5)
        };
        return items;
    }

    /// <summary>
    /// Five medical entries with fixed amounts and no randomness, so every call returns an
    /// identical list.
    /// </summary>
    public static List<GameItem> GetJohnnyShop()
    {
        var items = new List<GameItem>
        {
            DirectoryMaster.Item("bicarsole_pill").SetAmount(7),
            DirectoryMaster.Item("green_injector").SetAmount(3),
            DirectoryMaster.Item("red_injector").SetAmount(5),
            DirectoryMaster.Item("blue_injector").SetAmount(3),
            DirectoryMaster.Item("bandage_item").SetAmount(10)
        };
        return items;
    }

    /// <summary>
    /// Two fixed entries, 3 raw_xeno_meat and 7 small_raw_xeno_meat, with no RNG calls.
    /// </summary>
    public static List<GameItem> GetXenoButcherShop()
    {
        var items = new List<GameItem>
        {
            DirectoryMaster.Item("raw_xeno_meat").SetAmount(3),
            DirectoryMaster.Item("small_raw_xeno_meat").SetAmount(7)
        };
        return items;
    }

    public static List<GameItem> GetDonationShop()
    {
        var result = new List<GameItem>();
        // none sold
        return result;
    }

    /// <summary>
    /// A single entry is returned. Its display name is changed after lookup, while its amount is
    /// fixed at 500.
    /// </summary>
    public static List<GameItem> GetStolenFuelStore()
    {
        var result = new List<GameItem>();
        // SetAmount returns the item, so it can be kept in a local variable and changed further
        // before it goes into the list.
        var item = DirectoryMaster.Item("exotic_fuel").SetAmount(500);
        // Overwrites the name field of the object returned by the chain above, so the entry added
        // on the next line carries this display name.
        item.name = "Dirt Cheap Exotic Fuel";
        result.Add(item);
        return result;
    }

    /// <summary>
    /// The same 17 fixed entries and six backpack checks, with the same bounds and arguments, as
    /// GetGenericTraderShop, but there are no weapon rolls, no energy_credit, no exotic_fuel and no
    /// modules. The list holds 17 to 23 entries.
    /// </summary>
    public static List<GameItem> GetDistressSignalCargoShop()
    {
        var items = new List<GameItem>();
        items.Add(DirectoryMaster.Item("nutrifruit_packaged").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("galaxy_blend").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("nutrichips").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("bottled_water").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("small_bottled_water").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("bottled_water_premium").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("processed_meat").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("cup_noodle").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("energy_drink").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("soda_red").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("li_eat_snackbar").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("bandage_item").SetAmount(RNG.GetRandomInt(3, 10)));
        items.Add(DirectoryMaster.Item("hemostatic_bandage_item").SetAmount(RNG.GetRandomInt(3, 10)));
        items.Add(DirectoryMaster.Item("green_injector").SetAmount(RNG.GetRandomInt(0, 4)));
        items.Add(DirectoryMaster.Item("blue_injector").SetAmount(RNG.GetRandomInt(1, 4)));
        items.Add(DirectoryMaster.Item("turquoise_injector").SetAmount(RNG.GetRandomInt(0, 4)));
        items.Add(DirectoryMaster.Item("bicarsole_pill").SetAmount(RNG.GetRandomInt(1, 4)));
        if (RNG.Roll(12))
        {
            items.Add(DirectoryMaster.Item("backpack_small").SetAmount(1));
        }
        if (RNG.Roll(8))
        {
            items.Add(DirectoryMaster.Item("backpack_medium").SetAmount(1));
        }
        if (RNG.Roll(4))
        {
            items.Add(DirectoryMaster.Item("backpack_large").SetAmount(1));
        }
        if (RNG.Roll(8))
        {
            items.Add(DirectoryMaster.Item("backpack_small_modular").SetAmount(1));
        }
        if (RNG.Roll(4))
        {
            items.Add(DirectoryMaster.Item("backpack_medium_modular").SetAmount(1));
        }
        if (RNG.Roll(2))
        {
            items.Add(DirectoryMaster.Item("backpack_large_modular").SetAmount(1));
        }
        return items;
    }

    /// <summary>
    /// Matches GetDistressSignalCargoShop's 17 fixed entries and six backpack rolls, then always
    /// appends energy_credit and exotic_fuel, so it holds 19 to 25 entries.
    /// </summary>
    public static List<GameItem> GetTravellingMerchantShop()
    {
        var items = new List<GameItem>();
        items.Add(DirectoryMaster.Item("nutrifruit_packaged").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("galaxy_blend").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("nutrichips").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("bottled_water").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("small_bottled_water").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("bottled_water_premium").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("processed_meat").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("cup_noodle").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("energy_drink").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("soda_red").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("li_eat_snackbar").SetAmount(RNG.GetRandomInt(0, 3)));
        items.Add(DirectoryMaster.Item("bandage_item").SetAmount(RNG.GetRandomInt(3, 10)));
        items.Add(DirectoryMaster.Item("hemostatic_bandage_item").SetAmount(RNG.GetRandomInt(3, 10)));
        items.Add(DirectoryMaster.Item("green_injector").SetAmount(RNG.GetRandomInt(0, 4)));
        items.Add(DirectoryMaster.Item("blue_injector").SetAmount(RNG.GetRandomInt(1, 4)));
        items.Add(DirectoryMaster.Item("turquoise_injector").SetAmount(RNG.GetRandomInt(0, 4)));
        items.Add(DirectoryMaster.Item("bicarsole_pill").SetAmount(RNG.GetRandomInt(1, 4)));
        if (RNG.Roll(12))
        {
            items.Add(DirectoryMaster.Item("backpack_small").SetAmount(1));
        }
        if (RNG.Roll(8))
        {
            items.Add(DirectoryMaster.Item("backpack_medium").SetAmount(1));
        }
        if (RNG.Roll(4))
        {
            items.Add(DirectoryMaster.Item("backpack_large").SetAmount(1));
        }
        if (RNG.Roll(8))
        {
            items.Add(DirectoryMaster.Item("backpack_small_modular").SetAmount(1));
        }
        if (RNG.Roll(4))
        {
            items.Add(DirectoryMaster.Item("backpack_medium_modular").SetAmount(1));
        }
        if (RNG.Roll(2))
        {
            items.Add(DirectoryMaster.Item("backpack_large_modular").SetAmount(1));
        }
        // Appended after every backpack roll, so these two entries are always the last two. The
        // fuel bounds here, 10 to 25, differ from GetGenericTraderShop's 8 to 20.
        items.Add(DirectoryMaster.Item("energy_credit").SetAmount(RNG.GetRandomInt(5, 10)));
        items.Add(DirectoryMaster.Item("exotic_fuel").SetAmount(RNG.GetRandomInt(10, 25)));
        return items;
    }

    /// <summary>
    /// Four entries with fixed amounts, led by 100 steel_sheet, and no RNG calls, so every call
    /// returns the same list.
    /// </summary>
    public static List<GameItem> GetFoundryShop()
    {
        var items = new List<GameItem>
        {
            DirectoryMaster.Item("metal_ingot").SetAmount(50),
            DirectoryMaster.Item("steel_sheet").SetAmount(100),
            DirectoryMaster.Item("nuts_metal").SetAmount(25),
            DirectoryMaster.Item("energy_credit").SetAmount(10)
        };
        return items;
    }

    /// <summary>
    /// Returns one entry, 100 energy_credit, fixed.
    /// </summary>
    public static List<GameItem> GetEnergyFarmShop()
    {
        var items = new List<GameItem>
        {
            DirectoryMaster.Item("energy_credit").SetAmount(100)
        };
        return items;
    }
    
    /// <summary>
    /// Four entries, each with its own GetRandomInt draw between 50 and 100. The amounts are drawn
    /// separately, so raw nutrifruit and its packaged forms can differ; for example, one call might
    /// stock 60 nutrifruit and 95 nutrichips.
    /// </summary>
    public static List<GameItem> GetNutrifruitFarmShop()
    {
        var items = new List<GameItem>
        {
            DirectoryMaster.Item("nutrifruit").SetAmount(RNG.GetRandomInt(50, 100)), 
            DirectoryMaster.Item("nutrifruit_packaged").SetAmount(RNG.GetRandomInt(50, 100)),
            DirectoryMaster.Item("galaxy_blend").SetAmount(RNG.GetRandomInt(50, 100)),
            DirectoryMaster.Item("nutrichips").SetAmount(RNG.GetRandomInt(50, 100))
        };
        return items;
    }

    /// <summary>
    /// Always a single energy_credit entry, with its amount drawn between 5 and 10.
    /// </summary>
    public static List<GameItem> GetFenceShop()
    {
        var items = new List<GameItem>
        {
            DirectoryMaster.Item("energy_credit").SetAmount(RNG.GetRandomInt(5, 10))
        };
        return items;
    }
}
