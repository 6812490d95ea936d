/// <summary>
/// Static loadout builders that fill a given GameCharacterItem with items fetched from
/// DirectoryMaster by identifier, each added through GraphUtils.TryAcceptAll. Some items are always
/// given. Others are picked from a list with CombatAIHelper.GetOneFromList or depend on an RNG.Roll
/// check. Armor pieces get random values through ArmorHelper.ModifyArmor before they are handed
/// over. The pirate builders also set currentThirst, and each method touches only the character it
/// is given.
/// </summary>
public class Loadout
{
    #region deserter

    /// <summary>
    /// The overwatch and mark abilities and one of seven weapons are always given. The grenade,
    /// armor and backpack rolls are independent, so any mix of them can succeed.
    /// </summary>
    public static void CreateDeserterMarineLoadout(GameCharacterItem gci)
    {
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("overwatch"));
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("mark_item_ability"));
        string[] weapons = { "kitchen_knife", "combat_knife", "pipe_weapon", "kitchen_cleaver", "baseball_bat", "glock_receiver", "mp9_receiver" };
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(weapons)));
        if (RNG.Roll(75))
        {
            string[] grenade = { "smoke_grenade", "flashbang_grenade", "frag_grenade" };
            GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(grenade)));
        }
        if (RNG.Roll(50))
        {
            // GetOneFromList over a one-element array always yields armor_titan10. ModifyArmor
            // receives one random value from GetRandomInt(40, 100) and a second from
            // GetRandomInt(0, 40).
            GameItem armor = DirectoryMaster.Item(CombatAIHelper.GetOneFromList(new string[] { "armor_titan10" }));
            ArmorHelper.ModifyArmor(armor, RNG.GetRandomInt(40, 100), RNG.GetRandomInt(0, 40));
            GraphUtils.TryAcceptAll(gci, armor);
        }
        if (RNG.Roll(10))
        {
            string[] backpack = { "backpack_small", "satchel" };
            GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(backpack)));
        }
    }

    /// <summary>
    /// The medic always gets the medical assist ability, one weapon, and either a green or red
    /// injector. The turquoise injector and the hemostatic bandage come from two separate rolls.
    /// </summary>
    public static void CreateDeserterCombatMedicLoadout(GameCharacterItem gci)
    {
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("medical_assist_item_ability"));
        string[] weapons = { "kitchen_knife", "combat_knife", "pipe_weapon", "kitchen_cleaver", "baseball_bat", "glock_receiver", "mp9_receiver" };
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(weapons)));
        string[] medicalItems = { "green_injector", "red_injector" };
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(medicalItems)));
        if (RNG.Roll(50))
        {
            GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("turquoise_injector"));
        }
        if (RNG.Roll(90))
        {
            GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("hemostatic_bandage_item"));
        }
    }

    #endregion

    /// <summary>
    /// The xeno loadouts use no randomness. Each is a fixed set of ability items: five for the
    /// herald, three for the hunter, four for the brewer and two for the drone.
    /// </summary>
    public static void CreateXenoHeraldLoadout(GameCharacterItem gci)
    {
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("xeno_consume_item_ability"));
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("xeno_mark_item_ability"));
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("xeno_scratch_item_ability"));
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("xeno_warcry_item_ability"));
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("xeno_empower_item_ability"));
    }

    public static void CreateXenoHunterLoadout(GameCharacterItem gci)
    {
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("xeno_prey_item_ability"));
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("xeno_laceration_item_ability"));
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("xeno_knockdown_item_ability"));
    }

    public static void CreateXenoBrewerLoadout(GameCharacterItem gci)
    {
        // Alongside the xeno abilities, the brewer also gets the brace ability that other loadouts
        // do not use.
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("xeno_irritant_item_ability"));
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("xeno_toxin_item_ability"));
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("brace_item_ability"));
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("xeno_healing_spray_item_ability"));
    }

    public static void CreateXenoDroneLoadout(GameCharacterItem gci)
    {
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("xeno_scratch_item_ability"));
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("xeno_laceration_item_ability"));
    }

    #region pirate

    public static void CreatePirateRookieLoadout(GameCharacterItem gci)
    {
        // Thirst is drawn from GetRandomInt(200, 800) for a rookie. The veteran draws from (600,
        // 900) and the chief from (900, 1000).
        gci.currentThirst = RNG.GetRandomInt(200, 800);
        string[] weapons = { "kitchen_knife", "combat_knife", "pipe_weapon", "kitchen_cleaver", "baseball_bat", "glock_receiver", "mp9_receiver" };
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(weapons)));
        if (RNG.Roll(75))
        {
            // This list mixes a smoke grenade in with the bandage items.
            string[] medItems = { "smoke_grenade", "bandage_item", "hemostatic_bandage_item", "topical_bandage_item" };
            GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(medItems)));
        }
        // The injector roll is reached only when this armor roll fails. A rookie therefore ends up
        // with armor, an injector or neither, but never both.
        if (RNG.Roll(5))
        {
            GameItem armor = DirectoryMaster.Item(CombatAIHelper.GetOneFromList(new string[] { "armor_titan10" }));
            ArmorHelper.ModifyArmor(armor, RNG.GetRandomInt(40, 100), RNG.GetRandomInt(0, 40));
            GraphUtils.TryAcceptAll(gci, armor);
        }
        else if (RNG.Roll(50))
        {
            string[] medItems = { "green_injector", "red_injector", "blue_injector" };
            GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(medItems)));
        }
        // Exactly one food or water item is always added.
        string[] food = { "processed_meat", "galaxy_blend", "cat_bar", "small_bottled_water", "bear_paw_cookie", "bottled_water" };
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(food)));
    }

    public static void CreatePirateVeteranLoadout
        (GameCharacterItem gci)
    {
        gci.currentThirst = RNG.GetRandomInt(600, 900);
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("overwatch"));
        string[] weapons = { "kitchen_knife", "combat_knife", "pipe_weapon", "kitchen_cleaver", "baseball_bat", "glock_receiver", "mp9_receiver" };
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(weapons)));
        // Unlike the rookie, the veteran always gets one item from this list, with no roll.
        string[] medItems = { "smoke_grenade", "bandage_item", "hemostatic_bandage_item", "topical_bandage_item" };
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(medItems)));

        // The structure matches the rookie's: armor on this roll, otherwise a second roll for an
        // injector. Here the armor roll is 50.
        if (RNG.Roll(50))
        {
            GameItem armor = DirectoryMaster.Item(CombatAIHelper.GetOneFromList(new string[] { "armor_titan10" }));
            ArmorHelper.ModifyArmor(armor, RNG.GetRandomInt(40, 100), RNG.GetRandomInt(0, 40));
            GraphUtils.TryAcceptAll(gci, armor);
        }
        else if (RNG.Roll(50))
        {
            string[] medical = { "green_injector", "red_injector", "blue_injector" };
            GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(medical)));
        }

        string[] food = { "processed_meat", "galaxy_blend", "cat_bar", "small_bottled_water", "bear_paw_cookie", "bottled_water" };
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(food)));
    }

    public static void CreatePirateChiefLoadout(GameCharacterItem gci)
    {
        gci.currentThirst = RNG.GetRandomInt(900, 1000);
        string[] weapons = { "kitchen_knife", "combat_knife", "pipe_weapon", "kitchen_cleaver", "baseball_bat", "glock_receiver", "mp9_receiver" };
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(weapons)));
        string[] grenade = { "smoke_grenade", "flashbang_grenade" };
        GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(grenade)));
        // The chief always gets one armor piece. The roll below then adds either an injector or a
        // second, separately rolled armor piece.
        GameItem armor = DirectoryMaster.Item(CombatAIHelper.GetOneFromList(new string[] { "armor_titan10" }));
        ArmorHelper.ModifyArmor(armor, RNG.GetRandomInt(40, 100), RNG.GetRandomInt(0, 40));
        GraphUtils.TryAcceptAll(gci, armor);
        if (RNG.Roll(50))
        {
            string[] medical = { "green_injector", "red_injector", "blue_injector" };
            GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item(CombatAIHelper.GetOneFromList(medical)));
        }
        else
        {
            armor = DirectoryMaster.Item(CombatAIHelper.GetOneFromList(new string[] { "armor_titan10" }));
            ArmorHelper.ModifyArmor(armor, RNG.GetRandomInt(40, 100), RNG.GetRandomInt(0, 40));
            GraphUtils.TryAcceptAll(gci, armor);
        }

        // The satchel is filled first with two hemostatic bandages, a blue injector and a
        // turquoise injector. It is then handed to the character, so its contents go in with it.
        GameItem satchel = DirectoryMaster.Item("satchel");
        GraphUtils.TryAcceptAll(satchel, DirectoryMaster.Item("hemostatic_bandage_item"));
        GraphUtils.TryAcceptAll(satchel, DirectoryMaster.Item("hemostatic_bandage_item"));
        GraphUtils.TryAcceptAll(satchel, DirectoryMaster.Item("blue_injector"));
        GraphUtils.TryAcceptAll(satchel, DirectoryMaster.Item("turquoise_injector"));
        GraphUtils.TryAcceptAll(gci, satchel);
    }

    #endregion
}
