/*
 * Builds the lower-level and black-market store clients as static factories on the partial
 * StoreClientList. Each factory makes a StoreClient and sets its identity, faction, intent and
 * budget or wholesale terms. It then chains the client's dialogue and finishes with
 * CompleteClientCreation(false). Selling clients do not carry stock when they are created: their
 * dialogue end action pushes items onto PlayerStore.Instance's selling table when that dialogue
 * finishes. Quantities depend on RNG rolls and on the station's day counter, so later days give
 * larger batches. The scavenger factories share the greeting and offer line builders, and the
 * general scavenger draws its goods from a separate stock routine.
 */
using System;
using System.Collections.Generic;

public partial class StoreClientList
{
    /// <summary>
    /// Creates a buying client for the black-market faction that only takes items tagged CONTRABAND
    /// or ACCESS_CARD, and marks each weighed item with a discount feature matching its contraband
    /// level.
    /// </summary>
    public static StoreClient CreateShadyMerchant() {
        StoreClient newClient = new StoreClient();
        newClient.identifier = "shadyMerchant";
        newClient.displayName = LocHelper.GetLocalizedClientName("name_shady_merchant");
        newClient.spriteName = SpriteDict.GetShadyMerchantSpriteName();
        newClient.clientFaction = "FACTION_BLACK_MARKET";
        // With IsPersonalConsumption false, this client is set up as a reseller rather than a
        // consumer, as far as this flag is concerned here.
        newClient.IsPersonalConsumption = false;
        // Budget scales with day progression
        int baseBudget = 250;
        // Each day adds 3 to the budget. For example, on day 10 with a random bonus of 20 the
        // budget is 250 + 20 + 30 = 300.
        int dayBonus = StoreStation.Instance.dayCounter * 3;
        int randomBonus = RNG.GetRandomInt(0, 50);
        // The budget must be set before the dialogue is built, because the fifth line formats
        // GetBudget() into its text at build time and would otherwise show the wrong amount.
        newClient.SetBudget(baseBudget + randomBonus + dayBonus);

        newClient.clientIntent = StoreClient.ClientIntent.BUY;
        // The grade is set to 0 together with CanExposeChem true and no retail markup, which fixes
        // how this buyer treats chemical products and pricing for the rest of its visit.
        newClient.acceptedChemicalProductGrade = 0;
        newClient.CanExposeChem = true;
        newClient.acceptRetailMarkup = false;
        newClient.mainDialogue
            .SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_shady_merchant_1"))
            .NextDialogue()
            .SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_shady_merchant_2"))
            .NextDialogue()
            .SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_shady_merchant_3"))
            .NextDialogue()
            .SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_shady_merchant_4"))
            .NextDialogue()
            .SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_shady_merchant_5", newClient.GetBudget()))
            .SetEndAction(() =>
            {

            });

        // Add item feature for discount based on contraband level
        newClient.onItemAddedToWeighted = (GameItem addedItem) =>
        {
            // Runs once for each item placed on the weighing area. The four equality checks are
            // mutually exclusive, so at most one discount feature is added per call; level 0 or
            // any level outside 1 to 4 gets none.
            int contrabandLevel = ContrabandHelper.GetContrabandLevel(addedItem);
            if (contrabandLevel == 1) {
                addedItem.AddItemFeature(ItemFeatureList.DiscountedLowContraband());
            }
            if (contrabandLevel == 2) {
                addedItem.AddItemFeature(ItemFeatureList.DiscountedMidContraband());
            }
            if (contrabandLevel == 3) {
                addedItem.AddItemFeature(ItemFeatureList.DiscountedHighContraband());
            }
            if (contrabandLevel == 4) {
                addedItem.AddItemFeature(ItemFeatureList.DiscountedCriticalContraband());
            }
        };

        // Only items carrying one of these buying tags are wanted by this client.
        newClient.clientBuyingTagList.Add("CONTRABAND");
        newClient.clientBuyingTagList.Add("ACCESS_CARD");

        // AddBasicDialog runs before CompleteClientCreation, the same order used by the other
        // factories that call it.
        newClient.AddBasicDialog();
        newClient.CompleteClientCreation(false);

        return newClient;
    }


    /// <summary>
    /// Creates an upper-level selling client whose stock of bandages and injectors is decided when
    /// its main dialogue ends, not when it is created.
    /// </summary>
    public static StoreClient CreateShadyPharmacist() {
        
        StoreClient newClient = new StoreClient();
        newClient.identifier = "shadyPharma";
        newClient.displayName = LocHelper.GetLocalizedClientName("name_upper_levels_pharmacist");
        newClient.spriteName = SpriteDict.GetRandomScientistSpriteName();
        newClient.clientFaction = "FACTION_UPPER_LEVEL";

        newClient.clientIntent = StoreClient.ClientIntent.SELL;
        // The wholesale value here is the shared class constant STORAGE_KIT_CHANCE_BASE, not a
        // per-client random discount like the other sellers use.
        newClient.SetWholesale(STORAGE_KIT_CHANCE_BASE);
        newClient.mainDialogue
            .SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_shady_pharma_1"))
            .NextDialogue()
            .SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_shady_pharma_2"))
            .SetEndAction(() =>
            {
                // This branch is reachable only after injectors are introduced in the player
                // store. It then gives one random injector, a second one from day 20, and always
                // two bandages. The else branch covers both an unintroduced injector and a failed
                // roll.
                if (PlayerStore.Instance.isInjectorIntroduced && RNG.Roll(50)) {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRandomInjector(), false, true, false, 0);
                    if (StoreStation.GetDayCounter() >= 20) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRandomInjector(), false, true, false, 0);
                    }
                    // Bandages are added in both branches, so every visit yields at least two
                    // topical bandages.
                    PlayerStore.Instance.AddDirectSellingItemToTable("topical_bandage_item", false, true, false, 0);
                    PlayerStore.Instance.AddDirectSellingItemToTable("topical_bandage_item", false, true, false, 0);
                }
                else {
                    PlayerStore.Instance.AddDirectSellingItemToTable("topical_bandage_item", false, true, false, 0);
                    PlayerStore.Instance.AddDirectSellingItemToTable("topical_bandage_item", false, true, false, 0);
                    PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false, true, false, 0);
                    PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false, true, false, 0);
                    // These day checks add up independently. On a day meeting both the 20
                    // threshold and STORAGE_COORDINATOR_CHANCE, the fallback gives four pink
                    // injectors, plus a fifth if the final roll passes.
                    if (StoreStation.GetDayCounter() >= 20) {
                        PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false, true, false, 0);
                    }
                    if (StoreStation.GetDayCounter() >= STORAGE_COORDINATOR_CHANCE) {
                        PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false, true, false, 0);
                    }
                    if (RNG.Roll(25)) {
                        PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false, true, false, 0);
                    }
                }
            });
        // Instead of calling AddBasicDialog, this client gets its own all-done dialogue, whose end
        // action makes the current client leave.
        newClient.allDoneDialogue = new Dialogue()
            .SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_shady_pharma_alldone"))
            .SetEndAction(() =>
            {
                // The 1f argument is passed straight to CurrentClientLeave, which starts the
                // client's exit once the closing line is finished.
                DialogUIManager.Instance.CurrentClientLeave(1f);
            });
        newClient.CompleteClientCreation(false);

        return newClient;
    }

    /// <summary>
    /// Creates a scavenger selling broken machines, with a cooldown of 3 and the shared scavenger
    /// faction setup.
    /// </summary>
    public static StoreClient CreateScrapper() {

        StoreClient newClient = new StoreClient();
        newClient.identifier = "machine_scrapper";
        newClient.displayName = LocHelper.GetLocalizedClientName("name_scrapper");
        newClient.spriteName = SpriteDict.GetRandomScavSpriteName();
        newClient.clientFaction = "FACTION_LOWER_LEVEL";
        newClient.cooldown = 3;
        // InitScav is applied after the basic identity fields and before intent and dialogue,
        // matching the other scavenger factories.
        StoreClientFactionSetup.InitScav(newClient);

        newClient.clientIntent = StoreClient.ClientIntent.SELL;

        newClient.mainDialogue
            .SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_scrap_seller_1"))
            .SetEndAction(() =>
            {
                // One broken alarm is always offered. The furnace and moisture farm rolls are
                // independent, so either, both or neither may follow.
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateBrokenAlarm());
                if (RNG.Roll(66)) {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateBrokenFurnace());
                }
                if (RNG.Roll(33)) {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateBrokenBrokenMoistureFarm());
                }
            });

        newClient.AddBasicDialog();
        newClient.CompleteClientCreation(false);

        return newClient;
    }

    /// <summary>
    /// A call with no arguments binds to this overload rather than to the optional-parameter one,
    /// so it forwards true explicitly and the default behaviour stays the same.
    /// </summary>
    public static StoreClient CreateLowerLevelChemist() {
        return CreateLowerLevelChemist(true);
    }

    /// <summary>
    /// Creates a client that both sells and buys. It buys CHEMICAL_SUPPLIES within a randomized
    /// budget and sells either dream dust or salve, plus caffeine pills.
    /// </summary>
    public static StoreClient CreateLowerLevelChemist(bool carryContraband = true) {

        StoreClient newClient = new StoreClient();
        newClient.identifier = "lowerLevelChemist";
        newClient.displayName = LocHelper.GetLocalizedClientName("name_lower_level_chemist");
        newClient.spriteName = SpriteDict.GetRandomScientistSpriteName();
        newClient.clientFaction = "FACTION_LOWER_LEVEL";

        newClient.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        // The two-argument SetBudget form is used here, so the budget is set from 75 and 125
        // rather than from a single precomputed sum.
        newClient.SetBudget(75, 125);
        // The wholesale value is negated, so it becomes a negative number drawn from the 15 to 25
        // roll.
        newClient.SetWholesale(-RNG.GetRandomInt(15, 25));
        newClient.mainDialogue
            .SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_ll_chemist_1_b"))
            .NextDialogue()
            .SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_ll_chemist_2"))
            .NextDialogue()
            .SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_ll_chemist_3"))
            .SetEndAction(() =>
            {
                // The lambda captures carryContraband. Passing false always takes the salve
                // branch, which removes the dream dust chance entirely.
                if (carryContraband && RNG.Roll(50)) {
                    PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
                    PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
                    if (StoreStation.GetDayCounter() >= 20) {
                        PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
                    }
                    if (StoreStation.GetDayCounter() >= STORAGE_COORDINATOR_CHANCE) {
                        PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
                    }
                }
                else {
                    PlayerStore.Instance.AddDirectSellingItemToTable("salve");
                    if (StoreStation.GetDayCounter() >= STORAGE_COORDINATOR_CHANCE) {
                        PlayerStore.Instance.AddDirectSellingItemToTable("salve");
                    }
                }
                // Caffeine pills are added after either branch, so every visit includes at least
                // two.
                PlayerStore.Instance.AddDirectSellingItemToTable("caffeine_pill");
                PlayerStore.Instance.AddDirectSellingItemToTable("caffeine_pill");
                if (StoreStation.GetDayCounter() >= 20) {
                    PlayerStore.Instance.AddDirectSellingItemToTable("caffeine_pill");
                }
                if (StoreStation.GetDayCounter() >= STORAGE_COORDINATOR_CHANCE) {
                    PlayerStore.Instance.AddDirectSellingItemToTable("caffeine_pill");
                }
            });

        newClient.AddBasicDialog();

        newClient.clientBuyingTagList.Add("CHEMICAL_SUPPLIES");
        newClient.CompleteClientCreation(false);

        return newClient;
    }

    /// <summary>
    /// Creates a miner who buys SUBSTANCE items and sells common ore in a batch that grows with the
    /// day counter.
    /// </summary>
    public static StoreClient CreateMiner() {

        StoreClient newClient = new StoreClient();
        newClient.identifier = "miner";
        newClient.displayName = LocHelper.GetLocalizedClientName("name_miner");
        newClient.spriteName = SpriteDict.GetRandomMinerSpriteName();
        newClient.clientFaction = "FACTION_LOWER_LEVEL";

        newClient.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        // The wholesale flag and discount are set as fields directly, not through SetWholesale,
        // and the discount is negated in the same way as the other sellers.
        newClient.isOfferWholesale = true;
        newClient.wholesaleDiscount = -RNG.GetRandomInt(15, 25);
        // The budget is 50 plus a random bonus, passed as a single value; for example, a roll of
        // 20 gives 70.
        newClient.SetBudget(50 + RNG.GetRandomInt(15, 25));
        newClient.clientBuyingTagList.Add("SUBSTANCE");
        // The conversion rate is set to 50 on this client, unlike the other factories here.
        newClient.budgetConversionRate = 50;

        List<string> greetingLines = new List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_miner_greet_1"),
            LocHelper.GetLocalizedDialogue("dialog_miner_greet_2"),
            LocHelper.GetLocalizedDialogue("dialog_miner_greet_3"),
            LocHelper.GetLocalizedDialogue("dialog_miner_greet_4"),
            LocHelper.GetLocalizedDialogue("dialog_miner_greet_5"),
        };
        List<string> offerLines = new List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_miner_offer_1"),
            LocHelper.GetLocalizedDialogue("dialog_miner_offer_2"),
            LocHelper.GetLocalizedDialogue("dialog_miner_offer_3"),
            LocHelper.GetLocalizedDialogue("dialog_miner_offer_4"),
            LocHelper.GetLocalizedDialogue("dialog_miner_offer_5"),
        };

        // The greeting and offer are each picked at random from five localized lines using the
        // index range 0 to Count - 1. The third line is fixed.
        newClient.mainDialogue
            .SetText(newClient.displayName, greetingLines[RNG.GetRandomInt(0, greetingLines.Count - 1)])
            .NextDialogue()
            .SetText(newClient.displayName, offerLines[RNG.GetRandomInt(0, offerLines.Count - 1)])
            .NextDialogue()
            .SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_miner_substance"))
            .SetEndAction(() =>
            {
                // Each day threshold rolls separately, so late-game bonuses stack. For example, on
                // day 35 with base 3 and both applicable rolls passing, the batch is 3 + 1 + 2 = 6
                // ore. From day 60 the bonuses can add up to 5.
                int oreSize = RNG.GetRandomInt(3, 4);
                if (StoreStation.GetDayCounter() >= 15 && RNG.Roll(50)) {
                    oreSize++;
                }
                if (StoreStation.GetDayCounter() >= 30 && RNG.Roll(50)) {
                    oreSize += 2;
                }
                if (StoreStation.GetDayCounter() >= 45 && RNG.Roll(50)) {
                    oreSize++;
                }
                if (StoreStation.GetDayCounter() >= 60 && RNG.Roll(50)) {
                    oreSize++;
                }
                // Each ore is added as its own table entry, one call per unit.
                for (int i = 0; i < oreSize; ++i) {
                    PlayerStore.Instance.AddDirectSellingItemToTable("common_ore");
                }
            });
        
        newClient.CompleteClientCreation(false);

        return newClient;
    }

    /// <summary>
    /// Builds a fresh list of localized lines on every call, so callers can pick from it freely and
    /// the text follows the current localization.
    /// </summary>
    public static List<string> GetScavGreetingLines() {
        return new List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_scav_greet_1"),
            LocHelper.GetLocalizedDialogue("dialog_scav_greet_2"),
            LocHelper.GetLocalizedDialogue("dialog_scav_greet_3"),
            LocHelper.GetLocalizedDialogue("dialog_scav_greet_4"),
            LocHelper.GetLocalizedDialogue("dialog_scav_greet_5"),
            LocHelper.GetLocalizedDialogue("dialog_scav_greet_6"),
            LocHelper.GetLocalizedDialogue("dialog_scav_greet_7"),
            LocHelper.GetLocalizedDialogue("dialog_scav_greet_8"),
            LocHelper.GetLocalizedDialogue("dialog_scav_greet_9"),
            LocHelper.GetLocalizedDialogue("dialog_scav_greet_10"),
        };
    }

    /// <summary>
    /// Works like the greeting builder and returns ten localized offer lines in a new list.
    /// </summary>
    public static List<string> GetScavOfferLines() {
        return new List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_scav_offer_1"),
            LocHelper.GetLocalizedDialogue("dialog_scav_offer_2"),
            LocHelper.GetLocalizedDialogue("dialog_scav_offer_3"),
            LocHelper.GetLocalizedDialogue("dialog_scav_offer_4"),
            LocHelper.GetLocalizedDialogue("dialog_scav_offer_5"),
            LocHelper.GetLocalizedDialogue("dialog_scav_offer_6"),
            LocHelper.GetLocalizedDialogue("dialog_scav_offer_7"),
            LocHelper.GetLocalizedDialogue("dialog_scav_offer_8"),
            LocHelper.GetLocalizedDialogue("dialog_scav_offer_9"),
            LocHelper.GetLocalizedDialogue("dialog_scav_offer_10"),
        };
    }

    // LOWER LEVEL CLIENTS

    public static StoreClient CreateScavGeneral() {

        // Creates a general scavenger whose wares all come from AddScavGeneralStock once the offer
        // line finishes.
        StoreClient newClient = new StoreClient();
        newClient.identifier = "scavGeneral";
        newClient.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        newClient.spriteName = SpriteDict.GetRandomScavSpriteName();
        newClient.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(newClient);

        newClient.clientIntent = StoreClient.ClientIntent.SELL;

        newClient.isOfferWholesale = true;
        // The wholesale discount is negated from a 15 to 25 roll, the same as the miner and crate
        // scavenger.
        newClient.wholesaleDiscount = -RNG.GetRandomInt(15, 25);

        List<string> GREETING_LINES = GetScavGreetingLines();
        List<string> OFFER_LINES = GetScavOfferLines();

        // The chained dialogue is a random greeting followed by a random offer, both taken from
        // the shared scavenger line lists.
        newClient.mainDialogue.SetText(newClient.displayName, GREETING_LINES[RNG.GetRandomInt(0, GREETING_LINES.Count - 1)])
            .NextDialogue()
            .SetText(newClient.displayName, OFFER_LINES[RNG.GetRandomInt(0, OFFER_LINES.Count - 1)])
            .SetEndAction(() => {
                // The stock is added first and OnIntroduced is called second, on the client
                // captured by this closure, once the stock is on the table.
                AddScavGeneralStock();
                newClient.OnIntroduced();
            });

        newClient.AddBasicDialog();

        newClient.CompleteClientCreation(false);

        return newClient;
    }

    /// <summary>
    /// Adds the scavenger general stock to the selling table.
    /// </summary>
    public static void AddScavGeneralStock() {
        // Every roll below is independent. Repeated blocks such as the packed food, printer
        // plastic, wire and birth control entries each give a variable count, from none to the
        // number of blocks, so a visit can yield anything from almost nothing to a large mix.
        if (RNG.Roll(15)) {
            // Each spawn picks its item from the named table, so repeated food rolls can give
            // different foods.
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable"));
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable"));
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable"));
        }
        if (RNG.Roll(25)) {
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable"));
        }
        if (RNG.Roll(8)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("processed_cheese");
        }
        // Weapons appear only from day 7 onward; before that this whole block is skipped and none
        // of its RNG rolls are made.
        if (StoreStation.Instance.dayCounter >= 7) {
            if (RNG.Roll(8)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("kitchen_knife");
            }
            if (RNG.Roll(5)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("combat_knife");
            }
            if (RNG.Roll(8)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("box_cutter");
            }
            if (RNG.Roll(5)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("kitchen_cleaver");
            }
            if (RNG.Roll(12)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("pipe_weapon");
            }
            if (RNG.Roll(8)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("hatchet");
            }
        }
        if (RNG.Roll(20)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("screwdriver");
        }
        if (RNG.Roll(10)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("welder");
        }
        if (RNG.Roll(10)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("crowbar");
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("wire_cutter");
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic");
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic");
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic");
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("water_ration_small");
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("water_ration_small");
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("kotton_fabric");
        }
        if (RNG.Roll(20)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector");
        }
        if (RNG.Roll(10)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("flux_agent");
        }
        if (RNG.Roll(80)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic");
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("wire");
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("wire");
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper");
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("toothpaste");
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("shampoo");
        }
        if (RNG.Roll(5)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill");
        }
        if (RNG.Roll(5)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill");
        }
        if (RNG.Roll(5)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill");
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.RandomCigarette());
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.RandomCigarette());
        }
        // Random injectors need the store's injector introduction flag as well as a passed roll,
        // the same gate used by the shady pharmacist.
        if (PlayerStore.Instance.isInjectorIntroduced && RNG.Roll(20)) {
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRandomInjector());
        }
        if (RNG.Roll(5)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("box_tampon");
        }
        if (RNG.Roll(20)) {
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterTestStripBox());
        }
        if (RNG.Roll(20)) {
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterPurificationTabletBox());
        }
        if (RNG.Roll(8)) {
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("portable_water_purifier_used"));
        }
        // Roll is the left operand, so it runs even when the farmer upgrade is locked. The RNG
        // therefore advances either way, and the seeds appear only if both conditions hold. On
        // success there are always two seeds, a possible third, and a possible fruit seed packet.
        if (RNG.Roll(15) && NetworkUpgrade.IsRetiredFarmerUnlocked()) {
            PlayerStore.Instance.AddDirectSellingItemToTable("kotton_seed");
            PlayerStore.Instance.AddDirectSellingItemToTable("kotton_seed");
            if (RNG.Roll(50)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("kotton_seed");
            }
            if (RNG.Roll(15)) {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullNutrifruitSeedPacket());
            }
        }
        // Bloomberry seeds need both the retired farmer and winemaker upgrades, as well as their
        // own roll.
        if (RNG.Roll(15) && NetworkUpgrade.IsRetiredFarmerUnlocked() && NetworkUpgrade.IsWinemakerUnlocked()) {
            PlayerStore.Instance.AddDirectSellingItemToTable("bloomberry_seed");
            PlayerStore.Instance.AddDirectSellingItemToTable("bloomberry_seed");
        }
        if (RNG.Roll(25)) {
            // The two numbers are passed to EnergyCredit as its arguments; the other water filter
            // call uses the no-argument form.
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.EnergyCredit(20, 80));
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.WaterFilter(50, 100));
        }
        if (RNG.Roll(15)) {
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.WaterFilter());
        }
        if (RNG.Roll(10)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("water_pitcher");
        }
        if (RNG.Roll(5)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("nudka");
        }
        if (RNG.Roll(25)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("common_medical");
        }
        if (RNG.Roll(25)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("common_chemical");
        }
        if (RNG.Roll(25)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("common_chemical");
        }
        if (RNG.Roll(20)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("scratcher");
        }
        // System modules and the extractor become available only from day 10. The corrupt module
        // has two separate rolls in this block, so up to two can appear.
        if (StoreStation.Instance.dayCounter >= 10) {
            if (RNG.Roll(15)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("system_module_corrupt");
            }
            if (RNG.Roll(5)) {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_performance_module"));
            }
            if (RNG.Roll(5)) {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_efficiency_module"));
            }
            if (RNG.Roll(5)) {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_quality_module"));
            }
            if (RNG.Roll(15)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("system_module_ruined");
            }
            if (RNG.Roll(15)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("system_module_corrupt");
            }
            if (RNG.Roll(10)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("module_extractor");
            }
        }
        if (RNG.Roll(10)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("pure_white_injector");
        }
        if (RNG.Roll(10)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("rubbing_alcohol");
        }
        if (RNG.Roll(10)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("smelling_salt");
        }
        // The class constant STORAGE_COORDINATOR_CHANCE is used here as the roll argument, while
        // elsewhere in this file it is compared with the day counter.
        if (RNG.Roll(STORAGE_COORDINATOR_CHANCE)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("hemostatic_bandage_item");
        }
        if (RNG.Roll(5)) {
            PlayerStore.Instance.AddDirectSellingItemToTable("surgery_tool");
        }
        // Wine goods need the winemaker upgrade. The bottles and yeast each get two rolls at 50.
        if (NetworkUpgrade.IsWinemakerUnlocked()) {
            if (RNG.Roll(50)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("wine_bottle");
            }
            if (RNG.Roll(50)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("wine_bottle");
            }
            if (RNG.Roll(50)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast");
            }
            if (RNG.Roll(50)) {
                PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast");
            }
        }
        // This is the only item not decided by a roll: nutrifruit is always added when
        // IsFrontCounterEmptyNonOwned returns true.
        if (EmporiumEntry.Instance.IsFrontCounterEmptyNonOwned()) {
            PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
        }
    }
    /// <summary>
    /// Creates a scavenger that sells a single crate-style batch drawn from one rolled table, sized
    /// by day and topped up when the front counter item is cheap.
    /// </summary>
    public static StoreClient CreateScavCrate() {

        StoreClient newClient = new StoreClient();
        newClient.identifier = "scavCrate";
        newClient.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        newClient.spriteName = SpriteDict.GetRandomScavSpriteName();
        newClient.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(newClient);

        newClient.clientIntent = StoreClient.ClientIntent.SELL;

        newClient.isOfferWholesale = true;
        newClient.wholesaleDiscount = -RNG.GetRandomInt(15, 25);

        List<string> GREETING_LINES = GetScavGreetingLines();
        List<string> OFFER_LINES = GetScavOfferLines();

        newClient.mainDialogue.SetText(newClient.displayName, GREETING_LINES[RNG.GetRandomInt(0, GREETING_LINES.Count - 1)])
            .NextDialogue()
            .SetText(newClient.displayName, OFFER_LINES[RNG.GetRandomInt(0, OFFER_LINES.Count - 1)])
            .SetEndAction(() => {
                // The table is rolled once, before the loop, so every spawned item in this visit
                // comes from the same table.
                string itemTable = TableMaster.Roll("packedFoodTable");
                int itemMin = 5;
                int itemMax = 6;
                // The checks run from the highest day threshold down, so the first match wins. Day
                // 60 or later gives bounds of 8 and 9, then the STORAGE_COORDINATOR_CHANCE
                // threshold gives 7 and 8, then day 20 gives 6 and 7, and earlier days keep 5 and
                // 6.
                if (StoreStation.Instance.dayCounter >= 60) {
                    itemMin = 8;
                    itemMax = 9;
                }
                else if (StoreStation.Instance.dayCounter >= STORAGE_COORDINATOR_CHANCE) {
                    itemMin = 7;
                    itemMax = 8;
                }
                else if (StoreStation.Instance.dayCounter >= 20) {
                    itemMin = 6;
                    itemMax = 7;
                }
                // The loop condition calls GetRandomInt between itemMin and itemMax each time it
                // is checked, and the batch size follows from those calls.
                for (int i = 0; i < RNG.GetRandomInt(itemMin, itemMax); ++i) {
                    PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn(itemTable));
                }
                // The count check guards the index-0 access, so an empty front counter adds no
                // bonus items.
                if (EmporiumEntry.Instance.frontInvinvElement.childItems.Count != 0) {
                    // The bonus is based on the base value of the first item on the front counter.
                    long priceTemp = EmporiumEntry.Instance.frontInvinvElement.childItems[0].GetBaseValue();
                    // The two checks are not exclusive. A value of 8 passes both and adds two
                    // extra items, 14 adds one, and 20 adds none.
                    if (priceTemp <= 10) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn(itemTable));
                    }
                    if (priceTemp <= 16) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn(itemTable));
                    }
                }
                // OnIntroduced is called after all spawning, on the client captured by this
                // closure, the same order as in the general scavenger.
                newClient.OnIntroduced();
            });

        newClient.AddBasicDialog();

        newClient.CompleteClientCreation(false);

        return newClient;
    }
}
