/*
 * Builds selling clients for surplus trade events, one static factory per goods category. Each
 * factory fills in identity fields, looks up the category's shortage type from StoreEventManager,
 * and picks one of two branches: the branch for -2 passes -20 to SetWholesale, and the other
 * passes -15. Each branch then attaches an end action to the client's dialogue. That action pushes
 * randomly rolled items onto PlayerStore.Instance's direct-selling table, plus one item that is
 * always added. Every factory finishes with AddBasicDialog, then CompleteClientCreation, then
 * returns the client; nothing is shared between the factories.
 */
using UnityEngine;

/// <summary>
/// Holds no fields or instance members, so callers use the static factories directly; each call
/// builds a brand-new StoreClient.
/// </summary>
public class StoreClientListSurplus
{
    /// <summary>
    /// Builds the food surplus client, whose end action stocks items spawned from the
    /// "packedFoodTable" spawn table plus one fixed "processed_meat".
    /// </summary>
    public static StoreClient CreateFoodSurplusClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "food_surplus_client";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_trader");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        // The sprite is chosen at random on each call, so two clients from this factory can look
        // different even though their identifier is the same.
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELL;
        client.cooldown = 2;

        // The returned shortage type is read once, here, and fixes both the wholesale value and
        // the stock this client will offer.
        var shortage = StoreEventManager.GetShortageType("FOOD");
        // Only an exact -2 takes this branch; every other value, including any other negative
        // number, falls through to the -15 branch.
        if (shortage == -2)
        {
            client.SetWholesale(-20);
            // SetEndAction is chained onto the single dialogue node, so the stock is rolled inside
            // the lambda when that action is invoked, not while the client is being built.
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_surplus_food_oversupply"))
                .SetEndAction(() => {
                    // Makes five independent Roll(50) attempts, and each successful attempt spawns
                    // a fresh item from the table. The next loop makes five more attempts at
                    // Roll(25), so this branch can add at most ten table items.
                    for (int i = 0; i < 5; i++) { if (!RNG.Roll(50)) continue; PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable")); }
                    for (int i = 0; i < 5; i++) { if (!RNG.Roll(25)) continue; PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable")); }
                    // Added after the rolled items with no roll, so even when every roll fails the
                    // table still gets one item.
                    PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat");
                });
        }
        else
        {
            client.SetWholesale(-15);
            // Chains two dialogue nodes; because SetEndAction is called on whatever NextDialogue
            // returns, the stock is added at the end of the second node rather than the first.
            client.mainDialogue.SetText(client.displayName, "")
                .NextDialogue().SetText(client.displayName, "")
                .SetEndAction(() => {
                    // Keeps only the five Roll(50) attempts, so this branch adds at most five
                    // table items before the fixed "processed_meat".
                    for (int i = 0; i < 5; i++) { if (!RNG.Roll(50)) continue; PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable")); }
                    PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat");
                });
        }

        // AddBasicDialog and CompleteClientCreation run only after the branch has configured
        // mainDialogue, and every factory here keeps that same order.
        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }

    /// <summary>
    /// Builds the medical surplus client, which offers named medical items instead of spawn-table
    /// draws.
    /// </summary>
    public static StoreClient CreateMedicalSurplusClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "medical_surplus_client";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_vendor");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELL;
        client.cooldown = 2;

        var shortage = StoreEventManager.GetShortageType("MEDICAL");
        // Same exact -2 check as the food factory; here it selects the dialogue key
        // "dialog_surplus_medical_oversupply".
        if (shortage == -2)
        {
            client.SetWholesale(-20);
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_surplus_medical_oversupply"))
                .SetEndAction(() => {
                    // Six items each get a Roll(50) attempt, and below them the same six get a
                    // Roll(25) attempt. Each item can therefore appear up to twice from rolls, for
                    // at most twelve rolled items.
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("bandage_item");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("topical_bandage_item");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("caffeine_pill");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("salve");
                    if (RNG.Roll(25)) PlayerStore.Instance.AddDirectSellingItemToTable("bandage_item");
                    if (RNG.Roll(25)) PlayerStore.Instance.AddDirectSellingItemToTable("topical_bandage_item");
                    if (RNG.Roll(25)) PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector");
                    if (RNG.Roll(25)) PlayerStore.Instance.AddDirectSellingItemToTable("caffeine_pill");
                    if (RNG.Roll(25)) PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill");
                    if (RNG.Roll(25)) PlayerStore.Instance.AddDirectSellingItemToTable("salve");
                    // The fixed "bandage_item" is added on top of its two rolled chances, so one
                    // client can put up to three bandages on the table.
                    PlayerStore.Instance.AddDirectSellingItemToTable("bandage_item");
                });
        }
        else
        {
            client.SetWholesale(-15);
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_surplus_medical_normal"))
                .SetEndAction(() => {
                    // Only the six Roll(50) attempts remain, so at most six rolled items plus the
                    // guaranteed bandage, which makes at most two bandages.
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("bandage_item");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("topical_bandage_item");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("caffeine_pill");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("salve");
                    PlayerStore.Instance.AddDirectSellingItemToTable("bandage_item");
                });
        }

        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }

    /// <summary>
    /// Builds the substance surplus client; unlike the other factories it uses
    /// GetRandomShadySpriteName for its sprite.
    /// </summary>
    public static StoreClient CreateSubstanceSurplusClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "substance_surplus_client";
        client.displayName = LocHelper.GetLocalizedClientName("name_shifty_dealer");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomShadySpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELL;
        client.cooldown = 2;

        var shortage = StoreEventManager.GetShortageType("SUBSTANCE");
        if (shortage == -2)
        {
            client.SetWholesale(-20);
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_surplus_substance_oversupply"))
                .SetEndAction(() => {
                    // The same three items repeat in three rounds of Roll(50), so each can appear
                    // up to three times, for at most nine rolled items.
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("fanta_pill");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("fanta_pill");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("fanta_pill");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector");
                    // A guaranteed "dream_dust" follows the rolls, so up to four "dream_dust" can
                    // be added in this branch.
                    PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
                });
        }
        else
        {
            client.SetWholesale(-15);
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_surplus_substance_normal"))
                .SetEndAction(() => {
                    // Two rounds of the same three Roll(50) attempts, for at most six rolled items
                    // plus the guaranteed "dream_dust".
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("fanta_pill");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("fanta_pill");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector");
                    PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
                });
        }

        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }

    /// <summary>
    /// Builds the weapon and armor client from two shortage lookups; it uses cooldown 3, where the
    /// food, medical and substance clients use 2.
    /// </summary>
    public static StoreClient CreateWeaponArmorSurplusClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "weapon_armor_surplus_client";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_level_weapon_trader");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELL;
        client.cooldown = 3;

        var shortageWeapon = StoreEventManager.GetShortageType("WEAPON");
        var shortageArmor = StoreEventManager.GetShortageType("ARMOR");
        // Either category alone returning -2 is enough. For example, WEAPON returning -2 while
        // ARMOR returns 0 still takes this branch, and both of its stock lists mix weapons and
        // armor.
        if (shortageWeapon == -2 || shortageArmor == -2)
        {
            client.SetWholesale(-20);
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_surplus_weapon_oversupply"))
                .SetEndAction(() => {
                    // Three weapons each get two Roll(50) attempts, followed by three Roll(50)
                    // attempts for "armor_lining", for up to nine rolled items.
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("combat_knife"); }
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("box_cutter"); }
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("hatchet"); }
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("combat_knife"); }
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("box_cutter"); }
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("hatchet"); }
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("armor_lining"); }
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("armor_lining"); }
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("armor_lining"); }
                    // "kitchen_knife" is never rolled in either branch and is only ever added
                    // here, once, unconditionally.
                    PlayerStore.Instance.AddDirectSellingItemToTable("kitchen_knife");
                });
        }
        else
        {
            client.SetWholesale(-15);
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_surplus_weapon_normal"))
                .SetEndAction(() => {
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("combat_knife"); }
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("box_cutter"); }
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("hatchet"); }
                    // In this branch the second chance for each weapon uses Roll(25) instead of
                    // Roll(50), and "armor_lining" gets two attempts instead of three.
                    if (RNG.Roll(25)) { PlayerStore.Instance.AddDirectSellingItemToTable("combat_knife"); }
                    if (RNG.Roll(25)) { PlayerStore.Instance.AddDirectSellingItemToTable("box_cutter"); }
                    if (RNG.Roll(25)) { PlayerStore.Instance.AddDirectSellingItemToTable("hatchet"); }
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("armor_lining"); }
                    if (RNG.Roll(50)) { PlayerStore.Instance.AddDirectSellingItemToTable("armor_lining"); }
                    PlayerStore.Instance.AddDirectSellingItemToTable("kitchen_knife");
                });
        }

        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }

    /// <summary>
    /// Builds the material surplus client, which reuses the "name_lower_levels_trader" display-name
    /// key from the food client but has its own identifier and cooldown 3.
    /// </summary>
    public static StoreClient CreateMaterialSurplusClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "material_surplus_client";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_trader");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELL;
        client.cooldown = 3;

        var shortage = StoreEventManager.GetShortageType("MATERIAL");
        if (shortage == -2)
        {
            client.SetWholesale(-20);
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_surplus_material_oversupply"))
                .SetEndAction(() => {
                    // Gives three Roll(50) attempts each to ore, scrap and wire, and two to
                    // "common_electronic", for at most eleven rolled items.
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("common_ore");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("common_ore");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("common_ore");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("wire");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("wire");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("wire");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic");
                    // The guaranteed "scrap_metal" comes on top of its three rolled chances, so up
                    // to four "scrap_metal" can appear.
                    PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
                });
        }
        else
        {
            client.SetWholesale(-15);
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_surplus_material_normal"))
                .SetEndAction(() => {
                    // Every item loses one attempt compared with the -2 branch, for at most seven
                    // rolled items plus the guaranteed "scrap_metal".
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("common_ore");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("common_ore");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("wire");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("wire");
                    if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic");
                    PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
                });
        }

        // The same closing pair used by every factory; CompleteClientCreation is the last call on
        // the client before it is returned.
        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }
}
