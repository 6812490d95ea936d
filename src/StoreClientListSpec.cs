/*
 * Builds the special visitors the store can receive as StoreClient objects: retired sellers, the
 * junker intro, blackmailers, the scalper, chemical feedback and returning buyers, and hirelings
 * leaving or coming back. Most builders follow one sequence: create the client, set identity,
 * sprite, faction and intent, chain Dialogue lines with SetText and NextDialogue, attach start or
 * end actions and callbacks as closures, then call AddBasicDialog and CompleteClientCreation.
 * Seller stock isn't made up front; it is placed on the counter through
 * PlayerStore.Instance.AddDirectSellingItemToTable when a dialogue end action fires, and many
 * entries depend on RNG.Roll, the day counter, permits or network upgrades. Shared state lives in
 * singletons: StoreStation's dayCounter drives costs, refunds, budgets and markups,
 * storeClientData holds the scalper's first visit day, and isBrokenMachineIntroduced links the
 * junker intro to the later junker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds only static members; each builder returns a new StoreClient, while the dialogue key lists
/// and LocalizedLines pools below are shared by every chemical client that is built.
/// </summary>
public class StoreClientListSpec
{
    /// <summary>
    /// Equals the per-step increase (15) that the gunsmith's module rolls add to their base chance
    /// for each gun permit held.
    /// </summary>
    public const int MODULE_CHANCE_PER_PERMIT = 15;
    /// <summary>
    /// Equals the per-step increase (10) that the gunsmith's rolls for combat blades, pistol frames
    /// and gun parts add to their base chance for each gun permit held.
    /// </summary>
    public const int METAL_CHIP_CHANCE_PER_PERMIT = 10;
    /// <summary>
    /// Chance passed to RNG.Roll for each optional piece of aquafarmer equipment once Aquaculture
    /// II is unlocked; before that unlock every piece is offered without any roll.
    /// </summary>
    private const int AQUAFARMER_EQUIPMENT_CHANCE_AQUACULTURE_II = 25;

    /// <summary>
    /// Builds the retired gunsmith, whose table is rolled only when the greeting line ends: fixed
    /// printer gear first, then chips whose chances depend on the day counter, then modules and
    /// chips that scale with gun permits, then fixed-chance parts.
    /// </summary>
    public static StoreClient CreateRetiredGunsmith()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "retired_gunsmith";
        // Marks this seller as one that can't be shot; the junker intro, both blackmailers, the
        // scalper and the chemical clients leave this flag unset.
        storeClient.nonShootable = true;
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_retired_gunsmith");
        storeClient.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        // Lower-level citizen setup is shared by every retired seller here except the junker and
        // junker intro, which use the scav setup instead.
        StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        // premiumBuy15 is added to the buying features of every retired seller except the junker.
        storeClient.clientItemFeatureBuying.Add("premiumBuy15");
        // Every item below is created inside the end action, so nothing is placed until the
        // generic retired greeting finishes.
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_generic_1")).SetEndAction(delegate ()
        {
            // Fixed stock offered on every visit: one pre-built printer, a screwdriver, four
            // plastic units and seven starter chips.
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePrinter(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("screwdriver", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_makeshift_rds", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_makeshift_toy_laser", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_small_bottle", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_pistol", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_internal_springs_improved", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_box_cutter", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_kitchen_knife", false, false, false, 0);
            // Day 20 is the cutoff: from day 20 on, each of the five upgraded chips rolls at 40
            // and the double-pistol chip becomes possible at 25; before day 20 the same five roll
            // at 15 and the double-pistol chip never appears.
            if (StoreStation.Instance.dayCounter >= 20)
            {
                if (RNG.Roll(40))
                    PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_rds", false, false, false, 0);
                if (RNG.Roll(40))
                    PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_laser_sight", false, false, false, 0);
                if (RNG.Roll(40))
                    PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_silencer", false, false, false, 0);
                if (RNG.Roll(40))
                    PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_hatchet", false, false, false, 0);
                if (RNG.Roll(40))
                    PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_kitchen_cleaver", false, false, false, 0);
                if (RNG.Roll(25))
                    PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_pistol_double", false, false, false, 0);
            }
            else
            {
                if (RNG.Roll(15))
                    PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_rds", false, false, false, 0);
                if (RNG.Roll(15))
                    PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_laser_sight", false, false, false, 0);
                if (RNG.Roll(15))
                    PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_silencer", false, false, false, 0);
                if (RNG.Roll(15))
                    PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_hatchet", false, false, false, 0);
                if (RNG.Roll(15))
                    PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_kitchen_cleaver", false, false, false, 0);
            }
            // Counts gun permits held, II and III one each, so permitSteps ranges from 0 to 2.
            int permitSteps = (PermitHelper.IsGunPermitII() ? 1 : 0) + (PermitHelper.IsGunPermitIII() ? 1 : 0);
            // Module chances rise by 15 per step: the metal module rolls at 33, 48 or 63 for 0, 1
            // or 2 steps, and the melee-batch and CNC modules at 25, 40 or 55.
            if (RNG.Roll(33 + permitSteps * 15))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_module_metal", false, false, false, 0);
            if (RNG.Roll(25 + permitSteps * 15))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_module_melee_batch", false, false, false, 0);
            if (RNG.Roll(25 + permitSteps * 15))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_module_cnc", false, false, false, 0);
            // Blade, frame and gun-part chips rise by 10 per step; for example the combat knife
            // rolls at 20, 30 or 40.
            if (RNG.Roll(20 + permitSteps * 10))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_combat_knife", false, false, false, 0);
            if (RNG.Roll(15 + permitSteps * 10))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_combat_machete", false, false, false, 0);
            if (RNG.Roll(20 + permitSteps * 10))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_handmade_pistol_frame", false, false, false, 0);
            if (RNG.Roll(15 + permitSteps * 10))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_heavy_handmade_pistol_frame", false, false, false, 0);
            if (RNG.Roll(25 + permitSteps * 10))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_gun_part", false, false, false, 0);
            // From here on every chance is fixed and ignores permits and the day counter; each
            // magazine chip family drops as capacity grows, 33, 25, 20 for the 22 chips and 25,
            // 20, 15 for the 10 chips.
            if (RNG.Roll(33))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_22_mag", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_22_mag_ext", false, false, false, 0);
            if (RNG.Roll(20))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_22_mag_high", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_10_mag", false, false, false, 0);
            if (RNG.Roll(20))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_10_mag_ext", false, false, false, 0);
            if (RNG.Roll(15))
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_chip_10_mag_high", false, false, false, 0);
            // Finished parts roll at 25, except mag_10mm_high at 22, mag_10mm_ext at 18 and
            // internal_springs_improved at 50.
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("silencer2", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("laser2", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("compensator", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("mag_22_high", false, false, false, 0);
            if (RNG.Roll(22))
                PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_high", false, false, false, 0);
            if (RNG.Roll(18))
                PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_ext", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("internal_springs", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("internal_springs_improved", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("trigger_group", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("match_barrel", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("pistol_switch", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("ammo_display", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("grip_gel", false, false, false, 0);
        });
        // AddBasicDialog runs after the main dialogue is scripted and CompleteClientCreation comes
        // last, the order every builder here keeps when it calls them; all of them pass false.
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// Builds the retired farmer: a hydroponic unit with seeds, nutrients and water supplies on
    /// every visit, bloomberry seeds only after a network upgrade, and seven farm modules each
    /// behind its own roll.
    /// </summary>
    public static StoreClient CreateRetiredFarmer()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "retired_farmer";
        storeClient.nonShootable = true;
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_retired_farmer");
        storeClient.spriteName = SpriteDict.GetRetiredFarmerSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
        storeClient.clientItemFeatureBuying.Add("premiumBuy15");
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_generic_1")).SetEndAction(delegate ()
        {
            // Always-present stock: three dream cap, three kotton, two coffee, three nutrient
            // tablets, two fillerweed and two hydroreed, plus the guide.
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHydroponic(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("hydroponic_guide", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap_seed", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap_seed", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap_seed", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("kotton_seed", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("kotton_seed", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("kotton_seed", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("coffee_bean", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("coffee_bean", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("nutrient_tablet", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("nutrient_tablet", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("nutrient_tablet", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("fillerweed_seed", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("fillerweed_seed", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("hydroreed_seed", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("hydroreed_seed", false, false, false, 0);
            // Two bloomberry seeds are offered only once NetworkUpgrade reports the retired farmer
            // unlocked; the check runs when the end action fires, not when the client is built.
            if (NetworkUpgrade.IsRetiredFarmerUnlocked())
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("bloomberry_seed", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("bloomberry_seed", false, false, false, 0);
            }
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullNutrientTabletBox(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("plant_analyser", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("aquascan", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullNutrifruitSeedPacket(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterTestStripBox(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterPurificationTabletBox(), false, false, false, 0);
            // Each PreBuiltItemHelper.WaterFilter() call builds its own filter item, so two
            // separate filters are placed.
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.WaterFilter(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.WaterFilter(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("water_pitcher", false, false, false, 0);
            // The nutrifruit module rolls at 66 and each of the other six at 50, all
            // independently, so anywhere from none to all seven modules can appear.
            if (RNG.Roll(66))
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_nutrifruit", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_dream_cap", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_kotton_loom", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_nightmare_cap", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_fillerweed_production", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_hydroreed_filter", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_smuggler", false, false, false, 0);
        });
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }
    
    
    /// <summary>
    /// Makes one large fish for the aquafarmer table: pick 0 gives an eel, 1 an electric eel, and
    /// any other value a sturgeon. When SpawnFish returns null the price is skipped and null is
    /// returned, so callers must check the result.
    /// </summary>
    private static GameItem SpawnBigFishForSale(int pick, int slot)
    {
        // Male/Female alternation: even slot = MALE, odd slot = FEMALE.
        string sex = (slot % 2 == 0) ? "MALE" : "FEMALE";
        GameItem fish;
        
        switch (pick)
        {
            case 0: // Eel
                // Both eel kinds pass 0 as the last SpawnFish argument, unlike the sturgeon, which
                // passes a stage start day.
                fish = AquacultureItems.SpawnFish(FishSpecies.Eel, sex, 0);
                // Both eel kinds are priced at 100 per unit; the sturgeon is priced at 500.
                if (fish != null) fish.unitValue = 100;
                return fish;

            case 1: // Electric Eel
                fish = AquacultureItems.SpawnFish(FishSpecies.ElectricEel, sex, 0);
                if (fish != null) fish.unitValue = 100;
                return fish;

            default: // Sturgeon
                // The sturgeon is always female whatever the slot, and uses stageStartDays[3], the
                // fourth entry of its stage table, which must hold at least four entries.
                fish = AquacultureItems.SpawnFish(FishSpecies.Sturgeon, "FEMALE", FishSpecies.Sturgeon.stageStartDays[3]);
                if (fish != null) fish.unitValue = 500;
                return fish;
        }
    }
    
    

    /// <summary>
    /// Builds the retired aquafarmer, whose table depends on Aquaculture II: before the unlock it
    /// offers every piece of equipment and no large fish; after it, three large fish plus equipment
    /// that rolls piece by piece.
    /// </summary>
    public static StoreClient CreateRetiredAquafarmer()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "retired_aquafarmer";
        storeClient.nonShootable = true;
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_retired_aquafarmer");
        storeClient.spriteName = SpriteDict.GetRetiredAquafarmerSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.clientItemFeatureBuying.Add("premiumBuy15");
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_generic_1")).SetEndAction(delegate ()
        {
            // Read once per end action, so the fish branch and the local function below agree on
            // the unlock state for the whole table.
            bool aquacultureII = NetworkUpgrade.IsAquacultureIIUnlocked();
            // Short-circuits: while Aquaculture II is locked this returns true without touching
            // RNG; once unlocked, each call is a fresh roll at
            // AQUAFARMER_EQUIPMENT_CHANCE_AQUACULTURE_II.
            bool RollEquipment() => !aquacultureII || RNG.Roll(AQUAFARMER_EQUIPMENT_CHANCE_AQUACULTURE_II);
            if (aquacultureII)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Each slot draws its own species pick, and the loop index is the slot, so
                    // eels come out male, female, male; a null fish is skipped, leaving fewer than
                    // three on the table.
                    GameItem fish = SpawnBigFishForSale(RNG.GetRandomInt(0, 2), i);
                    if (fish != null) PlayerStore.Instance.AddDirectSellingItemToTable(fish, false, false, false, 0);
                }
            }
            if (RollEquipment())
                PlayerStore.Instance.AddDirectSellingItemToTable(MachineRAS.SpawnRASWithEmptyTank(), false, false, false, 0);
            // The water filter, two gutterflow pellets and two industrial fish feeds are offered
            // without any roll.
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("water_filter"), false, false, false, 0);
            if (RollEquipment())
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("livestock_feed_dispenser"), false, false, false, 0);
            if (RollEquipment())
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("auto_butcher"), false, false, false, 0);
            if (RollEquipment())
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("marking_pen"), false, false, false, 0);
            if (RollEquipment())
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("kitchen_cleaver"), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("gutterflow_pellet"), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("gutterflow_pellet"), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("industrial_fish_feed"), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("industrial_fish_feed"), false, false, false, 0);
            // Tilapia is listed twice, so two tilapia roe are offered alongside one each of the
            // other two species; any roe that fails to spawn is left out.
            FishSpecies[] broodstock = { FishSpecies.Tilapia, FishSpecies.Tilapia, FishSpecies.GutterTilapia, FishSpecies.GraftTilapia };
            foreach (FishSpecies s in broodstock)
            {
                GameItem roe = AquacultureItems.SpawnFertilizedRoe(s);
                if (roe != null) PlayerStore.Instance.AddDirectSellingItemToTable(roe, false, false, false, 0);
            }
        });
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// Builds the retired rancher: fixed husbandry tools, a plain breeding pair of rats, up to four
    /// rats with a boosted growth or litter trait, and four small nutrifruits.
    /// </summary>
    public static StoreClient CreateRetiredRancher()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "retired_rancher";
        storeClient.nonShootable = true;
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_retired_rancher");
        storeClient.spriteName = SpriteDict.GetRandomFarmerSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.clientItemFeatureBuying.Add("premiumBuy15");
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_generic_1")).SetEndAction(delegate ()
        {
            // Most tools are spawned as GameItems through ItemSpawner; the vacuum robot goes
            // through the string overload instead.
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("animal_cage"), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("livestock_feed_dispenser"), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("auto_butcher"), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("marking_pen"), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("kitchen_cleaver"), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("labeler_blue"), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("vacuum_robot", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("serum_red"), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("serum_green"), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("gene_scanner"), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("wire_cutter"), false, false, false, 0);
            // A guaranteed male and female pair, both repriced to 120 after creation.
            GameItem gameItem = PreBuiltItemHelper.CreateRat("MALE", 5, false);
            GameItem gameItem2 = PreBuiltItemHelper.CreateRat("FEMALE", 5, false);
            gameItem.unitValue = 120;
            gameItem2.unitValue = 120;
            PlayerStore.Instance.AddDirectSellingItemToTable(gameItem, false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(gameItem2, false, false, false, 0);
            // Four independent rolls at 25, one per sex and trait: growth rate for the first male
            // and female, litter size for the second pair, each hit priced at 500.
            if (RNG.Roll(25))
            {
                GameItem gameItem3 = PreBuiltItemHelper.CreateRat("MALE", 5, false);
                gameItem3.unitValue = 500;
                // The trait value is drawn between 1.25 and 1.5 for each rat separately, so two
                // hits can carry different values; it is written under the species looked up from
                // that rat.
                float value = (float)RNG.GetRandomDouble(1.25f, 1.5f);
                GeneticHelper.SetTrait(gameItem3, HusbandryHelper.GetSpecies(gameItem3), "ANIMAL_GROWTH_RATE_TAG", value);
                PlayerStore.Instance.AddDirectSellingItemToTable(gameItem3, false, false, false, 0);
            }
            if (RNG.Roll(25))
            {
                GameItem gameItem4 = PreBuiltItemHelper.CreateRat("FEMALE", 5, false);
                gameItem4.unitValue = 500;
                float value2 = (float)RNG.GetRandomDouble(1.25f, 1.5f);
                GeneticHelper.SetTrait(gameItem4, HusbandryHelper.GetSpecies(gameItem4), "ANIMAL_GROWTH_RATE_TAG", value2);
                PlayerStore.Instance.AddDirectSellingItemToTable(gameItem4, false, false, false, 0);
            }
            if (RNG.Roll(25))
            {
                GameItem gameItem5 = PreBuiltItemHelper.CreateRat("MALE", 5, false);
                gameItem5.unitValue = 500;
                float value3 = (float)RNG.GetRandomDouble(1.25f, 1.5f);
                GeneticHelper.SetTrait(gameItem5, HusbandryHelper.GetSpecies(gameItem5), "ANIMAL_LITTER_SIZE_TAG", value3);
                PlayerStore.Instance.AddDirectSellingItemToTable(gameItem5, false, false, false, 0);
            }
            if (RNG.Roll(25))
            {
                GameItem gameItem6 = PreBuiltItemHelper.CreateRat("FEMALE", 5, false);
                gameItem6.unitValue = 500;
                float value4 = (float)RNG.GetRandomDouble(1.25f, 1.5f);
                GeneticHelper.SetTrait(gameItem6, HusbandryHelper.GetSpecies(gameItem6), "ANIMAL_LITTER_SIZE_TAG", value4);
                PlayerStore.Instance.AddDirectSellingItemToTable(gameItem6, false, false, false, 0);
            }
            // Four small nutrifruits close every rancher table.
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateNutrifruitSmall(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateNutrifruitSmall(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateNutrifruitSmall(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateNutrifruitSmall(), false, false, false, 0);
        });
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// Builds the retired water merchant: purifier, moisture farm, evaporator, pitcher and tank on
    /// every visit, with extra test strips, tablets and filters behind rolls.
    /// </summary>
    public static StoreClient CreateRetiredWaterMerchant()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "retired_water_merchant";
        storeClient.nonShootable = true;
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_retired_water_merchant");
        storeClient.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.clientItemFeatureBuying.Add("premiumBuy15");
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_generic_1")).SetEndAction(delegate ()
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateWaterPurifier(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateMoistureFarm(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterTestStripBox(), false, false, false, 0);
            // Each consumable box has one guaranteed copy plus a second at 75, so one or two of
            // each appear.
            if (RNG.Roll(75))
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterTestStripBox(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterPurificationTabletBox(), false, false, false, 0);
            if (RNG.Roll(75))
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterPurificationTabletBox(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.WaterFilter(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.WaterFilter(), false, false, false, 0);
            // Two filters always, and a third at 50.
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.WaterFilter(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("water_pitcher", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("water_tank", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateEvaporator(0), false, false, false, 0);
            // The advanced filter is the rarest item on this table, at 15.
            if (RNG.Roll(15))
                PlayerStore.Instance.AddDirectSellingItemToTable("water_filter_adv", false, false, false, 0);
        });
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// Builds the retired winemaker, who always offers four bottles, four yeast items, two water
    /// rations and eight wine berries, with a small chance of one extra rare yeast.
    /// </summary>
    public static StoreClient CreateRetiredWinemaker()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "retired_winemaker";
        storeClient.nonShootable = true;
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_retired_winemaker");
        storeClient.spriteName = SpriteDict.GetRandomFarmerSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
        storeClient.clientItemFeatureBuying.Add("premiumBuy15");
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_generic_1")).SetEndAction(delegate ()
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("wine_bottle", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("wine_bottle", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("wine_bottle", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("wine_bottle", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast", false, false, false, 0);
            // Each of the two rolls picks superyeast at 25 or plain yeast otherwise, so the yeast
            // count stays at four; for example a hit then a miss gives three plain and one super.
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("wine_superyeast", false, false, false, 0);
            else
                PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("wine_superyeast", false, false, false, 0);
            else
                PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast", false, false, false, 0);
            // The infinite yeast at 5 is a fifth yeast item on top of the four, not a replacement.
            if (RNG.Roll(5))
                PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast_infinite", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("water_ration", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("water_ration", false, false, false, 0);
            for (int i = 0; i < 8; i++)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("wine_berry", false, false, false, 0);
            }
        });
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// Builds the later junker, the scav seller whose stock grows once the junker intro has set the
    /// broken-machine flag.
    /// </summary>
    public static StoreClient CreateRetiredJunker()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "retired_junker";
        storeClient.nonShootable = true;
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_retired_junker");
        storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        // Scav setup instead of the lower-level citizen setup, and no premiumBuy15 feature,
        // although the faction string stays lower-level.
        StoreClientFactionSetup.InitScav(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        // Two scripted lines; the stock end action sits on the second, so the generic first line
        // passes with nothing placed.
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_generic_1")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_junker_2")).SetEndAction(delegate ()
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateFurnace(), false, false, false, 0);
            // The repair tools appear only after isBrokenMachineIntroduced, which the junker
            // intro's end action sets; before that only the furnace and flux agents are offered.
            if (PlayerStore.Instance.isBrokenMachineIntroduced)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("module_extractor", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("wire_cutter", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("screwdriver", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("welder", false, false, false, 0);
            }
            // One flux agent always, then three independent rolls at 75, 50 and 25, giving one to
            // four.
            PlayerStore.Instance.AddDirectSellingItemToTable("flux_agent", false, false, false, 0);
            if (RNG.Roll(75))
                PlayerStore.Instance.AddDirectSellingItemToTable("flux_agent", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("flux_agent", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("flux_agent", false, false, false, 0);
        });
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// Builds the one-off junker intro: an eleven-line talk that can't be dismissed, hands over a
    /// module extractor and a welder part-way through, and then sends the client away.
    /// </summary>
    public static StoreClient CreateRetiredJunkerIntro()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "retired_junker_intro";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_retired_junker");
        storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(storeClient);
        // Not dismissable, and unlike the later junker, nonShootable is never set here.
        storeClient.dismissable = false;
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        // The first end action is attached to the second line, so the flag and the two items land
        // after intro_2 while the talk continues; the chain then carries on with NextDialogue from
        // that same line.
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_junker_intro_1")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_junker_intro_2")).SetEndAction(delegate ()
        {
            // Set before the items are placed; later CreateRetiredJunker tables read this flag to
            // add the repair tools.
            PlayerStore.Instance.isBrokenMachineIntroduced = true;
            // These two calls pass true as the first flag, unlike every other
            // AddDirectSellingItemToTable call in this class, which passes false.
            PlayerStore.Instance.AddDirectSellingItemToTable("module_extractor", true, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("welder", true, false, false, 0);
        }).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_junker_intro_3")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_junker_intro_4")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_junker_intro_5")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_junker_intro_6")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_junker_intro_7")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_junker_intro_8")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_junker_intro_9")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_junker_intro_10")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_junker_intro_11")).SetEndAction(delegate ()
        {
            // Makes the client leave with a 1f argument after the eleventh line; the blackmailer
            // intro passes 0f instead.
            DialogUIManager.Instance.CurrentClientLeave(1f);
        });
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// Builds the retired chemist: four fixed lab machines, a common chemical, at least one chem
    /// module, purification tablets and a guide, with the rest of the lab kit behind separate
    /// rolls.
    /// </summary>
    public static StoreClient CreateRetiredChemist()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "retired_chemist";
        storeClient.nonShootable = true;
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_retired_chemist");
        storeClient.spriteName = SpriteDict.GetRetiredChemistSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.clientItemFeatureBuying.Add("premiumBuy15");
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_retired_generic_1")).SetEndAction(delegate ()
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("blender", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("heating_plate", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("evaporator", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("chem_finisher", false, false, false, 0);
            // Each optional item rolls on its own, so a visit can show any mix of them.
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("storage_bay_chem", false, false, false, 0);
            if (RNG.Roll(75))
                PlayerStore.Instance.AddDirectSellingItemToTable("evaporator_module_solvent_recovery", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("common_chemical", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("restricted_chemical", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("chem_scanner", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("1ml_dropper", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("5ml_dropper", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("25ml_cylinder", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("50ml_cylinder", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("100ml_cylinder", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("module_extractor", false, false, false, 0);
            // Water filters come from three separate rolls at 50, 50 and 75, so zero to three
            // appear.
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("water_filter", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("water_filter", false, false, false, 0);
            if (RNG.Roll(75))
                PlayerStore.Instance.AddDirectSellingItemToTable("kotton_fabric", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("water_pitcher", false, false, false, 0);
            if (RNG.Roll(75))
                PlayerStore.Instance.AddDirectSellingItemToTable("water_filter", false, false, false, 0);
            // One chem module always, then rolls at 50, 50 and 25 for up to three more.
            PlayerStore.Instance.AddDirectSellingItemToTable("chem_module", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("chem_module", false, false, false, 0);
            if (RNG.Roll(50))
                PlayerStore.Instance.AddDirectSellingItemToTable("chem_module", false, false, false, 0);
            if (RNG.Roll(25))
                PlayerStore.Instance.AddDirectSellingItemToTable("chem_module", false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterPurificationTabletBox(), false, false, false, 0);
            PlayerStore.Instance.AddDirectSellingItemToTable("chemistry_guide", false, false, false, 0);
        });
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// Builds the first blackmailer visit: a five-line speech after which the client leaves at
    /// once. The client is non-dismissable, flagged wanted, and capturing them applies
    /// TriggerBlackmailerCapture.
    /// </summary>
    public static StoreClient CreateBlackmailerIntro()
    {
        StoreClient blackmailerClient = new StoreClient();
        blackmailerClient.identifier = "blackmailer_intro";
        blackmailerClient.displayName = LocHelper.GetLocalizedClientName("name_blackmailer");
        blackmailerClient.spriteName = SpriteDict.GetBlackmailerSpriteName();
        blackmailerClient.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitLowerLevelCitizen(blackmailerClient);
        blackmailerClient.dismissable = false;
        blackmailerClient.nonDismissableArrestable = true;
        // SetWanted receives 150, an empty string and true, the same call the later blackmailer
        // makes.
        blackmailerClient.SetWanted(150, "", true);
        // DIALOGUE intent, shared with the later blackmailer, the chemical feedback client and the
        // returning hireling.
        blackmailerClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        blackmailerClient.mainDialogue.SetText(blackmailerClient.displayName, LocHelper.GetLocalizedDialogue("dialog_blackmailer_intro_1")).NextDialogue().SetText(blackmailerClient.displayName, LocHelper.GetLocalizedDialogue("dialog_blackmailer_intro_2")).NextDialogue().SetText(blackmailerClient.displayName, LocHelper.GetLocalizedDialogue("dialog_blackmailer_intro_3")).NextDialogue().SetText(blackmailerClient.displayName, LocHelper.GetLocalizedDialogue("dialog_blackmailer_intro_4")).NextDialogue().SetText(blackmailerClient.displayName, LocHelper.GetLocalizedDialogue("dialog_blackmailer_intro_5")).SetEndAction(delegate ()
        {
            DialogUIManager.Instance.CurrentClientLeave(0f);
        });
        // Capture costs 30 reputation with each of five factions and removes the blackmail
        // starting perk, the same penalty the later blackmailer applies on refusal.
        blackmailerClient.onCaptureAction = delegate ()
        {
            TriggerBlackmailerCapture();
        };
        // The arrest exchange uses the literal speaker labels CLIENT and SEC rather than display
        // names.
        string clientName = "CLIENT";
        string secName = "SEC";
        blackmailerClient.customOnArrestDialogue = new Dialogue();
        blackmailerClient.customOnArrestDialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_blackmailer_arrest_client")).NextDialogue().SetText(secName, LocHelper.GetLocalizedDialogue("dialog_blackmailer_arrest_sec")).SetEndAction(delegate()
        {
            // Tells the store UI once the two-line arrest exchange has played through.
            StoreUIManager.Instance.OnArrestDialoguePlayed();
        });
        blackmailerClient.AddBasicDialog();
        blackmailerClient.CompleteClientCreation(false);
        return blackmailerClient;
    }
    
    /// <summary>
    /// Public constant used as the scalper's identifier.
    /// </summary>
    public const string SCALPER_ID = "scalper";

    /// <summary>
    /// Builds the scalper, a black-market seller who places an injector at the end of the talk and
    /// adds a markup feature to items added to the weighted area during the visit. The first visit
    /// gets its own lines and records the day that GetScalperMarkup counts from.
    /// </summary>
    public static StoreClient CreateScalper()
    {
        StoreClient scalperClient = new StoreClient();
        scalperClient.identifier = SCALPER_ID;
        scalperClient.displayName = LocHelper.GetLocalizedClientName("name_scalper");
        scalperClient.spriteName = SpriteDict.GetShadyMerchantSpriteName();
        scalperClient.clientFaction = "FACTION_BLACK_MARKET";
        scalperClient.clientIntent = StoreClient.ClientIntent.SELL;
        // Branch chosen when the client is built: a negative scalperFirstVisitDay means no visit
        // has been recorded yet.
        if (PlayerStore.Instance.storeClientData.scalperFirstVisitDay < 0)
        {
            scalperClient.mainDialogue.SetText(scalperClient.displayName, LocHelper.GetLocalizedDialogue("dialog_scalper_first_1")).SetStartAction(delegate ()
            {
                // Checked again when the line starts, so the day is written only once even if this
                // dialogue is shown more than once, and a recorded day is never overwritten.
                if (PlayerStore.Instance.storeClientData.scalperFirstVisitDay < 0)
                {
                    PlayerStore.Instance.storeClientData.scalperFirstVisitDay = StoreStation.Instance.dayCounter;
                }
            }).NextDialogue()
            .SetText(scalperClient.displayName, LocHelper.GetLocalizedDialogue("dialog_scalper_first_2")).SetEndAction(delegate ()
            {
                // Both branches end by placing one injector; only the dialogue text differs.
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRealGenuineInjector(), false, false, false, 0);
            });
        }
        else
        {
            scalperClient.mainDialogue.SetText(scalperClient.displayName, LocHelper.GetLocalizedDialogue("dialog_scalper_1")).NextDialogue()
            .SetText(scalperClient.displayName, LocHelper.GetLocalizedDialogue("dialog_scalper_2")).SetEndAction(delegate ()
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRealGenuineInjector(), false, false, false, 0);
            });
        }
        // Runs for each item added to the weighted area; items for which IsItemOwned is true
        // return early and get no markup.
        scalperClient.onItemAddedToWeighted = delegate (GameItem item)
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                return;
            }
            // The markup is computed at the moment the item is added, so it uses the current day;
            // a null feature from ScalperMarkup is skipped.
            ItemFeature itemFeature = ItemFeatureList.ScalperMarkup(GetScalperMarkup());
            if (itemFeature != null)
            {
                item.AddItemFeature(itemFeature);
            }
        };
        scalperClient.AddBasicDialog();
        // A custom all-done line, assigned after AddBasicDialog and before CompleteClientCreation,
        // whose end action dismisses the current client.
        scalperClient.allDoneDialogue = new Dialogue().SetText(scalperClient.displayName, LocHelper.GetLocalizedDialogue("dialog_scalper_alldone")).SetEndAction(delegate()
        {
            PlayerStore.Instance.DismissCurrentClient(false, true, true);
        });
        scalperClient.CompleteClientCreation(false);
        return scalperClient;
    }

    /// <summary>
    /// Markup is the difficulty base plus the floor of the per-day rate times days since the first
    /// visit. Before any visit the day count is 0, and Max keeps a counter below the recorded day
    /// from giving a negative count. Example with a base of 20 and 1.5 per day, seven days after
    /// the first visit: 20 + floor(10.5) = 30.
    /// </summary>
    public static int GetScalperMarkup()
    {
        int firstVisitDay = PlayerStore.Instance.storeClientData.scalperFirstVisitDay;
        int daysSinceFirst = (firstVisitDay < 0) ? 0 : Mathf.Max(0, StoreStation.Instance.dayCounter - firstVisitDay);
        return Difficulty.Rules.scalperMarkupBase + Mathf.FloorToInt(Difficulty.Rules.scalperMarkupPerDay * daysSinceFirst);
    }

        /// <summary>
        /// Builds a repeat blackmailer visit: two lines, then a demand naming the current cost with
        /// pay and refuse choices. Paying deducts the cost and refusing applies
        /// TriggerBlackmailerCapture; the client leaves either way.
        /// </summary>
        public static StoreClient CreateBlackmailer()
    {
        StoreClient blackmailerClient = new StoreClient();
        blackmailerClient.identifier = "blackmailer";
        blackmailerClient.displayName = LocHelper.GetLocalizedClientName("name_blackmailer");
        blackmailerClient.spriteName = SpriteDict.GetBlackmailerSpriteName();
        blackmailerClient.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitLowerLevelCitizen(blackmailerClient);
        blackmailerClient.dismissable = false;
        blackmailerClient.nonDismissableArrestable = true;
        blackmailerClient.SetWanted(150, "", true);
        blackmailerClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        // The three branch dialogues are created first so the text, links and choices below can
        // reference them.
        Dialogue dialoguePayment = new Dialogue();
        Dialogue dialogueNoPayment = new Dialogue();
        Dialogue dialogueRequest = new Dialogue();
        // The cost in this line is fixed when the client is built, from the day counter at that
        // time.
        dialogueRequest.SetText(blackmailerClient.displayName, LocHelper.GetLocalizedDialogue("dialog_blackmailer_cost_line", GetBlackmailCost().ToString()));
        dialoguePayment.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_blackmailer_choice_pay")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_blackmailer_pay_accept")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_blackmailer_pay_accept_2")).SetEndAction(delegate ()
        {
            // The cost is recomputed when the payment ends, 40 plus the current day counter, so on
            // the same day it matches the amount shown.
            PlayerStore.Instance.ModCash(-GetBlackmailCost(), true);
            DialogUIManager.Instance.CurrentClientLeave(0f);
        });

        dialogueNoPayment.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_blackmailer_choice_refuse")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_blackmailer_pay_refuse_client")).SetEndAction(delegate ()
        {
            // Refusing costs the same reputation as a capture, then the client leaves with 1f
            // rather than the 0f used after paying.
            TriggerBlackmailerCapture();
            DialogUIManager.Instance.CurrentClientLeave(1f);
        });
        // The second SetText returns the second line, whose nextDialogue is pointed at the
        // request, so the demand follows the two opening lines.
        blackmailerClient.mainDialogue.SetText(blackmailerClient.displayName, LocHelper.GetLocalizedDialogue("dialog_blackmailer_1")).NextDialogue().SetText(blackmailerClient.displayName, LocHelper.GetLocalizedDialogue("dialog_blackmailer_2")).nextDialogue = dialogueRequest;
        // Both choices show the same $ item. The pay choice depends on cash covering
        // GetBlackmailCost(), checked by the condition lambda; the refuse choice passes null as
        // its condition.
        dialogueRequest.AddChoice(DirectoryMaster.Item("$", true), "", "", dialoguePayment, delegate ()
        {
        }, () => PlayerStore.Instance.GetCash() >= GetBlackmailCost())
            .AddChoice(DirectoryMaster.Item("$", true), "", "", dialogueNoPayment, delegate ()
            {
            }, null);
        blackmailerClient.onCaptureAction = delegate ()
        {
            TriggerBlackmailerCapture();
        };
        string clientName = "CLIENT";
        string secName = "SEC";
        blackmailerClient.customOnArrestDialogue = new Dialogue();
        blackmailerClient.customOnArrestDialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_blackmailer_arrest_client")).NextDialogue().SetText(secName, LocHelper.GetLocalizedDialogue("dialog_blackmailer_arrest_sec")).SetEndAction(delegate()
        {
            StoreUIManager.Instance.OnArrestDialoguePlayed();
        });
        blackmailerClient.AddBasicDialog();
        blackmailerClient.CompleteClientCreation(false);
        return blackmailerClient;
    }

    /// <summary>
    /// Applies -30 through each of ModLLReputation, ModRevReputation, ModSecReputation,
    /// ModULReputation and ModNCReputation, then removes the blackmail starting perk; used by both
    /// capture callbacks and by the refuse branch.
    /// </summary>
    public static void TriggerBlackmailerCapture()
    {
        StoreReputation.ModLLReputation(-30);
        StoreReputation.ModRevReputation(-30);
        StoreReputation.ModSecReputation(-30);
        StoreReputation.ModULReputation(-30);
        StoreReputation.ModNCReputation(-30);
        StartingPerk.RemovePerk("blackmail");
    }

    /// <summary>
    /// Grows by one per day from 40: day 0 costs 40 and day 25 costs 65, with no upper bound.
    /// </summary>
    public static int GetBlackmailCost()
    {
        return 40 + StoreStation.Instance.dayCounter;
    }

    /// <summary>
    /// Opening lines for a returning chemical buyer; one key is drawn at random and formatted with
    /// the item's name.
    /// </summary>
    private static List<string> chemicalReturnKeys = new List<string>() {
        "dialog_chem_return_general_1",
        "dialog_chem_return_general_2",
        "dialog_chem_return_general_3",
        "dialog_chem_return_general_4",
        "dialog_chem_return_general_5",
        "dialog_chem_return_general_6",
        "dialog_chem_return_general_7"};

    /// <summary>
    /// Substance variants of the opening line, used in place of chemicalReturnKeys when the
    /// returned item is of SUBSTANCE type.
    /// </summary>
    private static List<string> chemicalReturnSubstanceKeys = new List<string>() {
        "dialog_chem_return_substance_1",
        "dialog_chem_return_substance_2",
        "dialog_chem_return_substance_3",
        "dialog_chem_return_substance_4",
        "dialog_chem_return_substance_5",
        "dialog_chem_return_substance_6",
        "dialog_chem_return_substance_7",
        "dialog_chem_return_substance_8",
        "dialog_chem_return_substance_9",
        "dialog_chem_return_substance_10",
        "dialog_chem_return_substance_11",
        "dialog_chem_return_substance_12"};

    /// <summary>
    /// Pool for the third line of the returning buyer's talk, drawn at random.
    /// </summary>
    private static readonly LocalizedLines chemicalReturnFollowups = LocalizedLines.Dialogue(
        "dialog_chem_return_followup_1",
        "dialog_chem_return_followup_2",
        "dialog_chem_return_followup_3",
        "dialog_chem_return_followup_4",
        "dialog_chem_return_followup_5",
        "dialog_chem_return_followup_6",
        "dialog_chem_return_followup_7");

    // Chem Return reaction tiers by EuphoriaLevel (2 = Mild, 3 = Strong, 4 = Extreme).
    private static readonly LocalizedLines reactionMild = LocalizedLines.Dialogue(
        "dialog_reaction_mild_1",
        "dialog_reaction_mild_2",
        "dialog_reaction_mild_3",
        "dialog_reaction_mild_4",
        "dialog_reaction_mild_5");
    private static readonly LocalizedLines reactionStrong = LocalizedLines.Dialogue(
        "dialog_reaction_strong_1",
        "dialog_reaction_strong_2",
        "dialog_reaction_strong_3");
    private static readonly LocalizedLines reactionExtreme = LocalizedLines.Dialogue(
        "dialog_reaction_extreme_1",
        "dialog_reaction_extreme_2",
        "dialog_reaction_extreme_3");

    /// <summary>
    /// Maps a related sale's feedback level to the share of its price and of the base reputation
    /// loss added to a feedback claim: 5 or more gives 1, 4 gives 0.75, 3 gives 0.5, 2 gives 0.25,
    /// 1 gives 0.10, and zero or below gives 0.
    /// </summary>
    public static float GetRelatedItemMultipler(int feedBackLevel)
    {
        if (feedBackLevel >= 5)
        {
            return 1f;
        }
        else if (feedBackLevel >= 4)
        {
            return 0.75f;
        }
        else if (feedBackLevel >= 3)
        {
            return 0.5f;
        }
        else if (feedBackLevel >= 2)
        {
            return 0.25f;
        }
        else if (feedBackLevel >= 1)
        {
            return 0.10f;
        }

        return 0f;
    }

        /// <summary>
        /// Builds a client who comes back over a chemical sale, lists their complaints, then asks
        /// for a refund or compensation that also covers related sales; refusing costs reputation
        /// with the sale's faction instead.
        /// </summary>
        public static StoreClient CreateChemicalFeedbackClient(SoldItem soldItem, List<SoldItem> relatedItems, List<string> lines, bool isAskingCompensation, int reputationLoss)
    {
        StoreClient feedbackClient = new StoreClient();
        feedbackClient.identifier = "chemical_feedback_client";
        feedbackClient.displayName = soldItem.clientName;
        feedbackClient.spriteName = soldItem.clientSprite;
        feedbackClient.clientFaction = soldItem.factionId;
        // Cooldown 0 and not dismissable; name, sprite and faction come from the recorded sale.
        feedbackClient.cooldown = 0;
        feedbackClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        Dialogue dialoguePayment = new Dialogue();
        Dialogue dialogueNoPayment = new Dialogue();
        Dialogue lastDialogue = new Dialogue();
        feedbackClient.dismissable = false;
        int refundAmount;
        int repLost = reputationLoss;

        float extraPrice = 0;
        float extraLoss = 0;
        // Reference comparison: the sold item itself is skipped even when it is in relatedItems,
        // so it counts only through the base refund.
        foreach (SoldItem relatedItem in relatedItems)
        {
            if ((object)relatedItem != (object)soldItem)
            {
                // Each other sale adds its price and the base reputation loss, both scaled by its
                // own feedback level. Example: related sales at 40 and 20 with levels 4 and 2 add
                // 40×0.75 + 20×0.25 = 35 to the refund.
                extraPrice += relatedItem.soldPrice * StoreClientListSpec.GetRelatedItemMultipler(relatedItem.feedbackLevel);
                extraLoss += reputationLoss * StoreClientListSpec.GetRelatedItemMultipler(relatedItem.feedbackLevel);
            }
        }
        
        if (isAskingCompensation)
        {
            lastDialogue.SetText(feedbackClient.displayName, LocHelper.GetLocalizedDialogue("dialog_chem_feedback_refund_compensation"));
            // Compensation doubles the price with a floor of 50 plus the day counter, the day part
            // capped at 55. Example: a 30 sale on day 12 gives max(60, 62) = 62; from day 55 on
            // the floor stays at 105.
            refundAmount = soldItem.soldPrice * 2;
            refundAmount = Math.Max(refundAmount, 50 + Math.Min(StoreStation.Instance.dayCounter, 55));
        }
        else
        {
            lastDialogue.SetText(feedbackClient.displayName, LocHelper.GetLocalizedDialogue("dialog_chem_feedback_refund_only"));
            // Refund only returns the price with a floor of 25 plus the capped day counter; a 30
            // sale on day 12 gives max(30, 37) = 37.
            refundAmount = soldItem.soldPrice;
            refundAmount = Math.Max(refundAmount, 25 + Math.Min(StoreStation.Instance.dayCounter, 55));
        }
        // The related share is truncated by the int cast and added after the floor, so the floor
        // covers only the base sale.
        refundAmount += (int)extraPrice;
        repLost += (int)extraLoss;
        // Keeps repLost from going below -20. Example: a base of -10 with two related sales at
        // level 5 adds -20 for -30, which becomes -20; a total above -20 is left unchanged.
        repLost = Math.Max(repLost, -20);

        // The accept line shows the final refundAmount, and its end action deducts that same
        // amount before the client leaves.
        dialoguePayment.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_chem_feedback_choice_accept", refundAmount))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_chem_feedback_good"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_chem_feedback_goodbye")).SetEndAction(delegate ()
            {
                PlayerStore.Instance.ModCash(-refundAmount, true);
                DialogUIManager.Instance.CurrentClientLeave(1f);
            });
        // Refusing applies repLost to the sale's own faction, then the client leaves.
        dialogueNoPayment.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_chem_feedback_choice_refuse", repLost)).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_chem_feedback_refuse_client")).SetEndAction(delegate ()
            {
                StoreReputation.ModReputation(soldItem.factionId, repLost, true);
                DialogUIManager.Instance.CurrentClientLeave(1f);
            });
        // The opening line is followed by one line per entry in lines, in order; dialogueCounter
        // walks to the tail of the chain as each is added.
        feedbackClient.mainDialogue.SetText(feedbackClient.displayName, LocHelper.GetLocalizedDialogue("dialog_chem_feedback_returning"));
        Dialogue dialogueCounter = feedbackClient.mainDialogue;
        // With an empty lines list the loop is skipped and the end action below attaches to the
        // opening line itself.
        foreach (string line in lines)
        {
            dialogueCounter.NextDialogue().SetText(feedbackClient.displayName, line);
            dialogueCounter = dialogueCounter.nextDialogue;
        }

        bool isRefundChoiceAdded = false;
        // The pay choice reaches lastDialogue only when the last complaint line ends, and is gated
        // on playerCash covering refundAmount; the refuse choice is added at build time, so it
        // exists before the pay choice does.
        dialogueCounter.SetEndAction(delegate ()
        {
            // Guards against the end action firing more than once.
            if (!isRefundChoiceAdded)
            {
                isRefundChoiceAdded = true;
                lastDialogue.AddChoice(DirectoryMaster.Item("$", true), "", "", dialoguePayment, delegate () { }, () => PlayerStore.Instance.playerCash >= refundAmount);
            }
        }).nextDialogue = lastDialogue;
        // The refuse choice has no condition and is added immediately, so lastDialogue always has
        // at least this option.
        lastDialogue.AddChoice(DirectoryMaster.Item("$", true), "", "", dialogueNoPayment, delegate () { }, null);
        return feedbackClient;
    }

    /// <summary>
    /// Builds a buyer returning for more of a chemical sold earlier: an opening line, a reaction
    /// set by the item's euphoria level, a follow-up, and a wish to buy the same item id again.
    /// </summary>
    public static StoreClient CreateChemicalReturningClient(SoldItem soldItem)
    {
        // The stored sale is turned back into a GameItem so its name, tags, type and euphoria
        // level can be read.
        GameItem retrievedItem = soldItem.GetGameItem();  
        string itemName = retrievedItem.name;        
        // Generic opening line, replaced below when the item is of SUBSTANCE type.
        string dialogueLine = LocHelper.GetLocalizedDialogue(RNG.GetRandomElement<string>(chemicalReturnKeys), itemName);
        StoreClient returnClient = new StoreClient();
        // Can't come back as a buyer again, buys rather than talks, is dismissable and has no
        // cooldown.
        returnClient.CanReturnAsBuyer = false;
        returnClient.identifier = "chemical_returning_client";
        returnClient.displayName = soldItem.clientName;
        returnClient.spriteName = soldItem.clientSprite;
        returnClient.clientFaction = soldItem.factionId;
        returnClient.cooldown = 0;
        returnClient.clientIntent = StoreClient.ClientIntent.BUY;
        returnClient.dismissable = true;

        // Budget is the larger of 50 plus a fifth of the day counter (integer division) and three
        // times the sale price. Example: day 23 and a 20 sale give max(54, 60) = 60.
        int clientBudget = Math.Max(50 + StoreStation.Instance.dayCounter / 5, soldItem.soldPrice * 3);
        returnClient.SetBudget(clientBudget);
        // The buyer wants the same item id; liquid containers also add the WATER tag to the buying
        // list.
        returnClient.clientBuyingIdList.Add(soldItem.itemId);
        if (retrievedItem.IsTag("LIQUID_CONTAINER_TAG"))
        {
            returnClient.clientBuyingTagList.Add("WATER");
        }
        if (retrievedItem.IsGameItemType("SUBSTANCE"))
        {
            dialogueLine = LocHelper.GetLocalizedDialogue(RNG.GetRandomElement<string>(chemicalReturnSubstanceKeys), itemName);
        }
        // Three lines in order: opening, euphoria reaction, random follow-up; the end action does
        // nothing.
        returnClient.mainDialogue.SetText(returnClient.displayName, dialogueLine).NextDialogue().SetText(returnClient.displayName, GetLineFromEuphoriaLevel(retrievedItem)).NextDialogue().SetText(returnClient.displayName, RNG.GetRandomElement<string>(chemicalReturnFollowups)).SetEndAction(delegate ()
        {
        });
        returnClient.AddBasicDialog();
        returnClient.CompleteClientCreation(false);

        return returnClient;
    }

    /// <summary>
    /// Picks a reaction line from ChemicalFeedbackHelper's euphoria level: 2, 3 and 4 draw from the
    /// mild, strong and extreme pools; 0 or 1 logs a message and returns the good reaction; any
    /// other value returns the fallback line.
    /// </summary>
    public static string GetLineFromEuphoriaLevel(GameItem item)
    {
        int level = ChemicalFeedbackHelper.GetEuphoriaLevel(item);
        if (level == 0 || level == 1)
        {
            Debug.Log("This should not be happening, LEVEL 0 OR 1 don't return as a returning client");
            return LocHelper.GetLocalizedDialogue("dialog_reaction_good");
        }
        else if (level == 2)
        {
            return RNG.GetRandomElement<string>(reactionMild);
        }
        else if (level == 3)
        {
            return RNG.GetRandomElement<string>(reactionStrong);
        }
        else if (level == 4)
        {
            return RNG.GetRandomElement<string>(reactionExtreme);
        }

        return LocHelper.GetLocalizedDialogue("dialog_reaction_fallback");
    }

        /// <summary>
        /// Builds a hireling who is setting out. The equipment goes on the counter when the second
        /// line ends. A dismissal always takes it back off the store, even if the dialogue never
        /// reached that point.
        /// The dismissal also sends the hireling out to the first known location.
        /// </summary>
        public static StoreClient CreateHirelingClient(Hireling hireling)
    {
        StoreClient hirelingClient = new StoreClient();
        hirelingClient.identifier = "hireling";
        hirelingClient.nonShootable = true;
        hirelingClient.displayName = hireling.displayName;
        hirelingClient.spriteName = hireling.spriteId;
        hirelingClient.hirelingData = hireling;
        // EXPEDITION intent, with the Hireling object kept on hirelingData.
        hirelingClient.clientIntent = StoreClient.ClientIntent.EXPEDITION;
        hirelingClient.mainDialogue.SetText(hirelingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_hireling_ready_1")).NextDialogue().SetText(hirelingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_hireling_ready_2")).SetEndAction(delegate ()
        {
            ExpeditionHelper.SetHirelingEquipmentOnCounter(hireling.id);
        });
        hirelingClient.OnDismiss = delegate()
        {
            // The equipment is cleared from the store before CreateExpedition runs.
            ExpeditionHelper.RemoveHirelingEquipmentFromStore(hireling.id);
            // expeditionLocations must hold at least one entry for index 0 to succeed.
            PlayerStore.Instance.expeditionData.CreateExpedition(hireling, PlayerStore.Instance.expeditionData.expeditionLocations[0]);
        };
        hirelingClient.AddBasicDialog();
        hirelingClient.CompleteClientCreation(false);
        return hirelingClient;
    }

    /// <summary>
    /// Builds a hireling back from an expedition: two lines reporting health, equipment returned to
    /// the counter and the expedition marked reported when the second line ends, and equipment
    /// cleared from the store on dismissal.
    /// </summary>
    public static StoreClient CreateHirelingClientReturn(Hireling hireling)
    {
        StoreClient hirelingClient = new StoreClient();
        hirelingClient.identifier = "hireling_return";
        hirelingClient.nonShootable = true;
        hirelingClient.displayName = hireling.displayName;
        hirelingClient.spriteName = hireling.spriteId;
        hirelingClient.hirelingData = hireling;
        hirelingClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        // Healthy line by default, swapped for the injured line when IsInjured is true.
        string statusLine = LocHelper.GetLocalizedDialogue("dialog_hireling_return_healthy");
        if (hireling.IsInjured())
        {
            statusLine = LocHelper.GetLocalizedDialogue("dialog_hireling_return_injured");
        }
        hirelingClient.mainDialogue.SetText(hirelingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_hireling_return_1"))
            .NextDialogue().SetText(hirelingClient.displayName, statusLine).SetEndAction(delegate ()
            {
                ExpeditionHelper.SetHirelingEquipmentOnCounter(hireling.id);
                // Reporting follows putting the equipment on the counter, both inside the same end
                // action.
                hireling.OnExpeditionReported();
            });
        hirelingClient.OnDismiss = delegate()
        {
            // Unlike the departing hireling, dismissal here only clears equipment and starts no
            // new expedition.
            ExpeditionHelper.RemoveHirelingEquipmentFromStore(hireling.id);
        };
        hirelingClient.AddBasicDialog();
        hirelingClient.CompleteClientCreation(false);
        return hirelingClient;
    }
}
