public partial class StoreClientList
{
    /// <summary>
    /// Fills the inventor's selling table for one visit, in a fixed order: early mod hook, stock
    /// reactor offer, staged and unlock-gated rolls, the locked-crate guarantee, then the late mod
    /// hook. A common pattern is that an item the player already owns is restocked only on a
    /// Roll(25), while an unowned one is offered either every time or on a Roll(66). Ownership is
    /// checked against a snapshot taken at the start, so nothing this call puts on the table counts
    /// as owned for later checks.
    /// </summary>
    public static void PlaceInventorInventory(bool isVisitingPlayerStore = false)
    {
        System.Collections.Generic.List<GameItem> ownedItems = EmporiumEntry.Instance.GetAllOwnedItems(false, true);
        // Snapshot of owned identifiers, built before the early hook runs. Changes the hook makes
        // to ownedItems are seen by GuaranteeLockedCrateKeycardItems, which walks the list, but
        // not by the ownership checks that use this set.
        System.Collections.Generic.HashSet<string> ownedIds = new System.Collections.Generic.HashSet<string>();
        foreach (GameItem item in ownedItems)
        {
            ownedIds.Add(item.identifier);
        }
        // Fires before any item is placed, so a handler receives the owned list while the table
        // holds nothing from this call.
        ModHook.FireOnPlaceInventorInventoryItemEarly(ownedItems);
        ReactorHelper.TryOfferStockReactor(ownedItems);
        // When visiting a player store, the satchel and backpack offers are skipped; everything
        // after this block still runs.
        if (!isVisitingPlayerStore)
        {
            if (!ownedIds.Contains("satchel"))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("satchel");
            }
            // The same bonus is added to all three backpack roll arguments, so a higher bonus
            // raises every tier together.
            int investmentBonus = StoreClientData.GetDrJacksonInvestmentBonus();
            // The else-if chain offers at most one backpack, trying large first. Owning large or
            // failing its roll falls through to medium, then to small. Example with bonus 0 on day
            // 20: large rolls with -10, medium with 8, small with 50.
            if (!ownedIds.Contains("backpack_large") && RNG.Roll(StoreStation.Instance.dayCounter - 30 + investmentBonus))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("backpack_large");
            }
            else if (!ownedIds.Contains("backpack_medium") && RNG.Roll(StoreStation.Instance.dayCounter - 12 + investmentBonus))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("backpack_medium");
            }
            else if (!ownedIds.Contains("backpack_small") && RNG.Roll(2 * StoreStation.Instance.dayCounter + 10 + investmentBonus))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("backpack_small");
            }
        }
        RNG.Roll(StoreStation.Instance.dayCounter - 25 + StoreClientData.GetDrJacksonInvestmentBonus());
        // Requires day 10 or later and the item to be absent from both the snapshot and
        // IsPlayerOwnThisItem. The roll argument is the day counter itself, so it grows by one
        // each day.
        if (!ownedIds.Contains("mirage_projector") && StoreStation.Instance.dayCounter >= 10 && !PlayerStore.Instance.IsPlayerOwnThisItem("mirage_projector") && RNG.Roll(StoreStation.Instance.dayCounter))
        {
            // Placed as a pre-built item from PreBuiltItemHelper, not by identifier string, unlike
            // most offers here.
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateProjector());
        }
        if (!ownedIds.Contains("security_alarm") && RNG.Roll(66))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateAlarm());
        }
        // Storage bay, machine bay, furnace and fridge follow the same rule: always offered when
        // unowned, and restocked on Roll(25) when owned.
        if (ownedIds.Contains("storage_bay"))
        {
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("storage_bay");
            }
        }
        else
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("storage_bay");
        }
        if (ownedIds.Contains("machine_bay"))
        {
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("machine_bay");
            }
        }
        else
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("machine_bay");
        }
        // Recharger and smuggler bay differ from the bays above: when unowned they need a Roll(66)
        // rather than being offered every time.
        if (ownedIds.Contains("recharger"))
        {
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("recharger");
            }
        }
        else if (RNG.Roll(66))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("recharger");
        }
        if (ownedIds.Contains("smuggler_bay"))
        {
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("smuggler_bay");
            }
        }
        else if (RNG.Roll(66))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("smuggler_bay");
        }
        if (ownedIds.Contains("furnace"))
        {
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateFurnace());
            }
        }
        else
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateFurnace());
        }
        if (ownedIds.Contains("fridge"))
        {
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("fridge");
            }
        }
        else
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("fridge");
        }
        // Owners of a desequencer get higher module roll arguments (10, 5, 15, 15, 20) and two
        // blank keycards on every call.
        if (ownedIds.Contains("desequencer"))
        {
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("desequencer");
            }
            if (RNG.Roll(10))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_sec");
            }
            if (RNG.Roll(5))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_cmd");
            }
            if (RNG.Roll(15))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_med");
            }
            if (RNG.Roll(15))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_eng");
            }
            if (RNG.Roll(20))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_ser");
            }
            PlayerStore.Instance.AddDirectSellingItemToTable("blank_keycard");
            PlayerStore.Instance.AddDirectSellingItemToTable("blank_keycard");
        }
        else if (RNG.Roll(66))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("desequencer");
            PlayerStore.Instance.AddDirectSellingItemToTable("blank_keycard");
            if (RNG.Roll(5))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_sec");
            }
            if (RNG.Roll(2))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_cmd");
            }
            if (RNG.Roll(7))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_med");
            }
            if (RNG.Roll(7))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_eng");
            }
            if (RNG.Roll(10))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_ser");
            }
        }
        if (RNG.Roll(75))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("powerblock");
        }
        // One converter per count returned by the helper; a count of zero or less adds none.
        for (int i = 0; i < CurrentConverterHelper.GetJacksonStockCount(); i++)
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("current_converter");
        }
        if (RNG.Roll(20))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("alarm_module_transmitter");
        }
        if (RNG.Roll(20))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("furnace_module_blast");
        }
        if (RNG.Roll(20))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("furnace_module_junk");
        }
        int moduleLoopCount = 1;
        // With moduleLoopCount at 1, the body runs once per call.
        for (int moduleLoop = 0; moduleLoop < moduleLoopCount; moduleLoop++)
        {
            if (RNG.Roll(33))
            {
                // Random module kinds are created through ItemSpawner, so each call yields a
                // freshly spawned item.
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_performance_module"));
            }
            if (RNG.Roll(33))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_efficiency_module"));
            }
            if (RNG.Roll(33))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_quality_module"));
            }
            if (RNG.Roll(16))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_overclock_module"));
            }
            if (RNG.Roll(16))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_eco_module"));
            }
            if (RNG.Roll(16))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_fineness_module"));
            }
            if (RNG.Roll(33))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_node"));
            }
            if (RNG.Roll(8))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("energy_credit_breeder");
            }
            // Energy credits are always added: one extended credit with argument 250, then credits
            // with 100 and 0. The roll below may add a second 100.
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.EnergyCreditExt(250));
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.EnergyCredit(100));
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.EnergyCredit(0));
            if (RNG.Roll(50))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.EnergyCredit(100));
            }
        }
        if (RNG.Roll(50))
        {
            AddIfNotOwn("metal_scanner", ownedIds);
        }

        if (RNG.Roll(50))
        {
            AddIfNotOwn("flashlight", ownedIds);
        }
        // Up to three kits come from this group, gated at day 20 and day 40. The Jackson1 and
        // Jackson2 blocks further down can add two more.
        if (RNG.Roll(20))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("module_bay_expansion_kit");
        }
        if (StoreStation.GetDayCounter() >= 20 && RNG.Roll(20))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("module_bay_expansion_kit");
        }
        if (StoreStation.GetDayCounter() >= 40 && RNG.Roll(20))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("module_bay_expansion_kit");
        }
        if (RNG.Roll(GetStorageKitChance()))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("storage_bay_expansion_kit");
        }

        AddIfNotOwn("magnifier", ownedIds);
        AddIfNotOwn("labeler", ownedIds);
        AddIfNotOwn("labeler_blue", ownedIds);
        AddIfNotOwn("ingot_book", ownedIds);
        // The toolbox is available from day 14 inclusive, or immediately when the intro is
        // skipped.
        if (StoreStation.GetDayCounter() >= 14 || PlayerStore.Instance.skipIntro)
        {
            AddIfNotOwn("toolbox", ownedIds);
        }
        // Uses a strict greater-than, so the storage coordinator first becomes possible on day 15,
        // one day after the toolbox.
        if (StoreStation.GetDayCounter() > 14 && RNG.Roll(40))
        {
            AddIfNotOwn("storage_coordinator", ownedIds);
        }
        // From day 21 both hoppers are spawned on every call, whether or not the player owns any.
        if (StoreStation.GetDayCounter() >= 21)
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("intake_hopper"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("outlet_hopper"));
        }
        if (RNG.Roll(4))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("module_extractor_advanced");
        }
        AddIfNotOwn("water_guide", ownedIds);
        // Water-trader stock. The uv_filter, water_purifier and moisture_farm checks use
        // IsPlayerOwnThisItem rather than the snapshot set.
        if (NetworkUpgrade.IsWaterTraderUnlocked())
        {
            AddIfNotOwn("aquascan", ownedIds);
            if (RNG.Roll(15))
            {
                AddIfNotOwn("water_filter_adv", ownedIds);
            }
            if (RNG.Roll(15))
            {
                AddIfNotOwn("portable_water_purifier_used", ownedIds);
            }
            // An owned UV filter restocks on Roll(10); an unowned one is offered on Roll(20).
            if (PlayerStore.Instance.IsPlayerOwnThisItem("uv_filter"))
            {
                if (RNG.Roll(10))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("uv_filter");
                }
            }
            else if (RNG.Roll(20))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("uv_filter");
            }
            AddIfNotOwn("bottle_printer", ownedIds);
            if (PlayerStore.Instance.IsPlayerOwnThisItem("water_purifier"))
            {
                if (RNG.Roll(25))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateWaterPurifier());
                }
            }
            else
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateWaterPurifier());
            }
            // Up to three water tanks: one base roll, plus one more roll each for Jackson1 and
            // Jackson2.
            if (RNG.Roll(50))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("water_tank");
            }
            if (NetworkUpgrade.IsJackson1Unlocked() && RNG.Roll(50))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("water_tank");
            }
            if (NetworkUpgrade.IsJackson2Unlocked() && RNG.Roll(50))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("water_tank");
            }
            if (PlayerStore.Instance.IsPlayerOwnThisItem("moisture_farm"))
            {
                if (RNG.Roll(25))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateMoistureFarm());
                }
            }
            else
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateMoistureFarm());
            }
        }
        // Farming stock. Each of the seven farm modules rolls independently, so anywhere from none
        // to all seven can appear.
        if (NetworkUpgrade.IsRetiredFarmerUnlocked())
        {
            AddIfNotOwn("hydroponic_guide", ownedIds);
            if (PlayerStore.Instance.IsPlayerOwnThisItem("hydroponic"))
            {
                if (RNG.Roll(25))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHydroponic());
                }
            }
            else if (RNG.Roll(66))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHydroponic());
            }
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_nutrifruit");
            }
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_dream_cap");
            }
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_kotton_loom");
            }
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_nightmare_cap");
            }
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_fillerweed_production");
            }
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_hydroreed_filter");
            }
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("farm_module_smuggler");
            }
            AddIfNotOwn("plant_analyser", ownedIds);
        }
        // Up to four chem modules: two unconditional rolls, plus one roll each gated by Jackson1
        // and Jackson2.
        if (NetworkUpgrade.IsRetiredChemistUnlocked())
        {
            if (NetworkUpgrade.IsJackson2Unlocked() && RNG.Roll(50))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("chem_module");
            }
            if (NetworkUpgrade.IsJackson1Unlocked() && RNG.Roll(50))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("chem_module");
            }
            if (RNG.Roll(50))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("chem_module");
            }
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("chem_module");
            }
        }
        if (NetworkUpgrade.IsPlantDnaUnlocked())
        {
            if (RNG.Roll(50))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateDnaManipulator());
            }
            // At least one DNA disk is always offered, plus two rolled disks and one per Jackson
            // tier, for up to five.
            PlayerStore.Instance.AddDirectSellingItemToTable("plant_dna_disk");
            if (RNG.Roll(50))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("plant_dna_disk");
            }
            if (RNG.Roll(50))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("plant_dna_disk");
            }
            if (NetworkUpgrade.IsJackson1Unlocked())
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("plant_dna_disk");
            }
            if (NetworkUpgrade.IsJackson2Unlocked())
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("plant_dna_disk");
            }
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("dna_manipulator_module_stabilizer");
            }
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("dna_manipulator_module_positive_filter");
            }
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("dna_manipulator_module_negative_filter");
            }
            if (RNG.Roll(25))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("dna_manipulator_module_precision");
            }
        }
        // The gene scanner is offered when either the rancher unlock or the plant DNA unlock is
        // present.
        bool geneticListUnlocked = NetworkUpgrade.IsRetiredRancherUnlocked();
        if (NetworkUpgrade.IsPlantDnaUnlocked())
        {
            geneticListUnlocked = true;
        }
        if (geneticListUnlocked)
        {
            AddIfNotOwn("gene_scanner", ownedIds);
        }
        if (NetworkUpgrade.IsWinemakerUnlocked())
        {
            if (RNG.Roll(33))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateAgeWell());
            }
            if (RNG.Roll(20))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast_infinite");
            }
        }
        if (NetworkUpgrade.IsAquacultureUnlocked())
        {
            // An owned RAS restocks on Roll(50) instead of Roll(25); the unowned case uses
            // Roll(66). The feed dispenser below follows the same split.
            if (ownedIds.Contains("ras"))
            {
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(MachineRAS.SpawnRASWithEmptyTank());
                }
            }
            else if (RNG.Roll(66))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(MachineRAS.SpawnRASWithEmptyTank());
            }
            if (ownedIds.Contains("livestock_feed_dispenser"))
            {
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("livestock_feed_dispenser"));
                }
            }
            else if (RNG.Roll(66))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("livestock_feed_dispenser"));
            }
        }
        if (NetworkUpgrade.IsRetiredRancherUnlocked() || NetworkUpgrade.IsAquacultureUnlocked())
        {
            // Spawned on every call while either unlock holds, with no ownership check.
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("auto_butcher"));
        }
        if (RNG.Roll(8))
        {
            GameItem degradedCassette = StartingPerkContent.CreateUnownedDegradedCassette();
            // The cassette factory can return null, and that result is skipped.
            if (degradedCassette != null)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(degradedCassette);
            }
        }
        // The aug scanner is only possible in the window after the aug content is introduced and
        // before it has ended.
        if (PlayerStore.Instance.isAugIntroduced && !PlayerStore.Instance.isAugEnded && RNG.Roll(50))
        {
            AddIfNotOwn("aug_scanner", ownedIds);
        }
        if (RNG.Roll(5))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("mouse_trap");
        }
        AddIfNotOwn("sign_water", ownedIds);
        AddIfNotOwn("sign_food", ownedIds);
        AddIfNotOwn("sign_medical", ownedIds);
        AddIfNotOwn("sign_household", ownedIds);
        AddIfNotOwn("sign_material", ownedIds);
        if (NetworkUpgrade.IsGunPermitIUnlocked())
        {
            AddIfNotOwn("sign_firearm", ownedIds);
        }
        if (NetworkUpgrade.IsGunPermitIIIUnlocked())
        {
            AddIfNotOwn("sign_firearm_heavy", ownedIds);
        }
        AddIfNotOwn("black_lamp", ownedIds);
        // Spawned regardless of ownership, so a second lamp can appear next to the one from
        // AddIfNotOwn. The reputation term uses integer division: reputation 31 gives 15 + 15 =
        // 30.
        if (RNG.Roll(15 + StoreReputation.GetBMReputation() / 2))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("black_lamp"));
        }
        AddIfNotOwn("cigarette_guide", ownedIds);
        AddIfNotOwn("cigarette_color", ownedIds);
        // The stamp guide and logo checker are withheld while the banned-commissary starting perk
        // is active.
        if (!StartingPerk.IsBannedCommissary())
        {
            AddIfNotOwn("stamp_guide", ownedIds);
            AddIfNotOwn("logo_checker", ownedIds);
        }
        if (PlayerStore.Instance.isInjectorIntroduced)
        {
            AddIfNotOwn("injector_guide", ownedIds);
        }
        // Each Jackson tier adds guaranteed random modules, three base types and a node. Jackson2
        // also adds the overclock, eco and fineness types, and both tiers can roll an extra
        // expansion kit.
        if (NetworkUpgrade.IsJackson1Unlocked())
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_node"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_performance_module"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_efficiency_module"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_quality_module"));
            if (RNG.Roll(20))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("module_bay_expansion_kit");
            }
        }
        if (NetworkUpgrade.IsJackson2Unlocked())
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_node"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_performance_module"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_efficiency_module"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_quality_module"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_overclock_module"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_eco_module"));
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_fineness_module"));
            if (RNG.Roll(20))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("module_bay_expansion_kit");
            }
        }
        // Runs after all random offers and checks only ownership, not what is already on the
        // table. A desequencer, module or blank keycard rolled above can therefore appear again
        // here.
        GuaranteeLockedCrateKeycardItems(ownedItems, ownedIds);
        // Fires last, after the table is fully stocked, with the same owned list the early hook
        // received.
        ModHook.FireOnPlaceInventorInventoryItemLate(ownedItems);
    }

    /// <summary>
    /// Makes sure the player can open every locked owned item that has a crypto-module mapping and
    /// no owned matching keycard. It offers a desequencer, each missing module once, and enough
    /// blank keycards to cover the locked items.
    /// </summary>
    private static void GuaranteeLockedCrateKeycardItems(System.Collections.Generic.List<GameItem> playerItems, System.Collections.Generic.HashSet<string> ownedIds)
    {
        System.Collections.Generic.HashSet<string> requiredModules = new System.Collections.Generic.HashSet<string>();
        int lockedCount = 0;
        foreach (GameItem item in playerItems)
        {
            // Only items currently locked matter; unlocked items are never counted.
            if (!LockHelper.IsCurrentlyLocked(item))
            {
                continue;
            }
            string lockId = LockHelper.GetLock(item);
            // A lock whose mapped keycard is already in the snapshot is treated as openable and
            // needs nothing.
            if (lockToKeycard.TryGetValue(lockId, out string keycardId) && ownedIds.Contains(keycardId))
            {
                continue;
            }
            // Locks with no crypto-module mapping are ignored entirely and add nothing to
            // lockedCount.
            if (lockToCryptoModule.TryGetValue(lockId, out string moduleId))
            {
                // lockedCount counts items while requiredModules is a set. Two items sharing a
                // lock need two blanks but get one module offer.
                lockedCount++;
                requiredModules.Add(moduleId);
            }
        }
        // When nothing needs opening, no desequencer, module or blank keycard is offered.
        if (lockedCount == 0)
        {
            return;
        }
        if (!ownedIds.Contains("desequencer"))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("desequencer");
        }
        foreach (string moduleId in requiredModules)
        {
            if (!ownedIds.Contains(moduleId))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(moduleId);
            }
        }
        // Counts blank keycards in the owned list only; blanks placed on the table earlier in this
        // call are not counted.
        int existingBlanks = 0;
        foreach (GameItem item in playerItems)
        {
            if (item.identifier == "blank_keycard")
            {
                existingBlanks++;
            }
        }
        // Offers only the shortfall. Example: 3 locked items and 1 owned blank gives 2 blanks;
        // owning 3 or more gives none.
        for (int i = existingBlanks; i < lockedCount; i++)
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("blank_keycard");
        }
    }

    /// <summary>
    /// Offers a freshly spawned item only when the identifier is absent from the snapshot set. The
    /// set is not updated, so two calls with the same id add two items.
    /// </summary>
    public static void AddIfNotOwn(string itemId, System.Collections.Generic.HashSet<string> ownedIds)
    {
        if (!ownedIds.Contains(itemId))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn(itemId));
        }
    }

    /// <summary>
    /// Builds the inventor storage seller: a client that only sells, cannot be bargained with or
    /// shot, and stocks larger bays in tiers by owned count and day.
    /// </summary>
    public static StoreClient CreateInventorStorage()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "inventorStorage";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_dr._jackson");
        storeClient.spriteName = SpriteDict.GetInventorSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.nonShootable = true;
        storeClient.cooldown = 10;
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.isBargainAvailable = false;
        // The start action is attached to the fourth chained dialogue. Its item counts are read
        // when that dialogue starts, not when the client is created.
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_storage_1")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_storage_2")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_storage_3")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_storage_4")).SetStartAction(delegate
        {
            int itemCountById3 = EmporiumEntry.Instance.GetItemCountById("storage_bay_large");
            int itemCountById4 = EmporiumEntry.Instance.GetItemCountById("machine_bay_ext");
            // The bay count selects at most one tier per run, because the counts in these checks
            // exclude each other. Day thresholds are 12, 40 and 70; owning three or more stops the
            // offer. Example: owning one on day 45 offers one more.
            if (itemCountById3 == 0 && StoreStation.Instance.dayCounter >= 12)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("storage_bay_large");
            }
            if (itemCountById3 == 1 && StoreStation.Instance.dayCounter >= 40)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("storage_bay_large");
            }
            if (itemCountById3 == 2 && StoreStation.Instance.dayCounter >= 70)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("storage_bay_large");
            }
            // Machine bay extensions follow the same tiering with day thresholds 30, 55 and 85.
            if (itemCountById4 == 0 && StoreStation.Instance.dayCounter >= 30)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("machine_bay_ext");
            }
            if (itemCountById4 == 1 && StoreStation.Instance.dayCounter >= 55)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("machine_bay_ext");
            }
            if (itemCountById4 == 2 && StoreStation.Instance.dayCounter >= 85)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("machine_bay_ext");
            }
        });
        // Each item added to this client's weighted stock gets a 15 discount feature, but only if
        // the player does not own it and the LLPILLAR perk is unlocked.
        storeClient.onItemAddedToWeighted = delegate (GameItem item)
        {
            if (!GeneralHelper.IsItemOwned(item) && StoreReputation.IsPerkUnlocked("LLPILLAR"))
            {
                item.AddItemFeature(ItemFeatureList.DiscountBuy15());
            }
        };
        // Called after every field, dialogue and callback above is set.
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// Builds a buying merchant with a budget that grows with the day, a fixed dialogue chain, and
    /// buying rules that exclude contraband.
    /// </summary>
    public static StoreClient CreateMerchant()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "merchant";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_merchant");
        storeClient.spriteName = SpriteDict.GetRandomMerchantSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.IsPersonalConsumption = false;
        storeClient.cooldown = 3;
        // Example: day 10 with a random value of 50 gives 200 + 50 + 30 = 280.
        storeClient.SetBudget(200 + RNG.GetRandomInt(0, 100) + StoreStation.Instance.dayCounter * 3);
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        storeClient.acceptedChemicalProductGrade = 0;
        storeClient.CanExposeChem = true;
        // The budget must be set before this chain, because the sixth dialogue reads GetBudget.
        // The fourth dialogue shows the difficulty's merchant discount.
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_merchant_1")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_merchant_2")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_merchant_3")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_merchant_4", Difficulty.Rules.merchantDiscount)).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_merchant_5")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_merchant_6", storeClient.GetBudget())).SetEndAction(delegate
        {
        });
        // Retail markup is refused and the merchantDiscountBuy feature is applied to purchases.
        storeClient.acceptRetailMarkup = false;
        storeClient.clientItemFeatureBuying.Add("merchantDiscountBuy");
        // The tag limits purchases to every type except contraband.
        storeClient.clientBuyingTagList.Add("ALL_TYPE_EXCEPT_CONTRABAND");
        // Basic dialog is added before CompleteClientCreation, which finalizes the client.
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }
}
