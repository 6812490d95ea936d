/*
 * Builds StoreClient customers for the shop. Each factory fills one new client with an identifier,
 * localized name, sprite, faction, budget, intent, a chain of dialogue lines and, for buyers, the
 * item tags it wants, then finishes with AddBasicDialog and CompleteClientCreation. Private static
 * pools of factory delegates group the tier-one clients by need. GetRandomT1Client picks a
 * category getter from clientCategories, and that getter picks and runs one factory from its pool.
 * Water clients both sell and buy, and their acceptance test and item-placement handler are
 * closures over the client they configure; the other clients only buy by tag.
 */
using System;

public class StoreClientListTier
{
    /// <summary>
    /// Tier-one food pool. Each entry is a factory method group, so every pick builds a brand-new
    /// StoreClient rather than reusing a shared one.
    /// </summary>
    private static Func<StoreClient>[] t1FoodClient = new Func<StoreClient>[]
    {
        CreateScavFood,
        CreateHungrySpacer,
        CreateSpacerChef,
    };

    /// <summary>
    /// Tier-one medical pool. GetRandomT1MedicalClient indexes into it.
    /// </summary>
    private static Func<StoreClient>[] t1MedicalClient = new Func<StoreClient>[]
    {
        CreateInjuredSpacer,
        CreateSickChildCaretaker,
        CreateLowLevelDoctor,
    };

    /// <summary>
    /// Tier-one material pool. Its three factories all add the MATERIAL, TOOL and ENERGY_CELL
    /// buying tags.
    /// </summary>
    private static Func<StoreClient>[] t1MaterialClient = new Func<StoreClient>[]
    {
        CreateLowerRepairman,
        CreateScrapper,
        CreateMaintenanceWorker,
    };

    /// <summary>
    /// Tier-one household pool. Its three factories all buy HOUSEHOLD_GOOD.
    /// </summary>
    private static Func<StoreClient>[] t1HouseholdClient = new Func<StoreClient>[]
    {
        CreateSpacerHousehold,
        CreateYoungSpacer,
        CreateFamilyMother,
    };

    /// <summary>
    /// Water pool with only two factories, unlike the three-entry pools above. Both build SELLNBUY
    /// clients with custom acceptance rules.
    /// </summary>
    private static Func<StoreClient>[] t1WaterClient = new Func<StoreClient>[]
    {
        CreateThirstySpacer,
        CreateHydrationSeeker
    };

    /// <summary>
    /// Holds the five pool getters, not client factories, so a pick from here is itself a random
    /// pick that then does a second random pick inside its pool. These entries name methods rather
    /// than the arrays, so static field order does not affect them.
    /// </summary>
    private static Func<StoreClient>[] clientCategories = new Func<StoreClient>[]
    {
        GetRandomT1FoodClient,
        GetRandomT1MedicalClient,
        GetRandomT1MaterialClient,
        GetRandomT1HouseholdClient,
        GetRandomT1WaterClient
    };

    /// <summary>
    /// Picks one factory from the water pool and returns the client it builds.
    /// </summary>
    public static StoreClient GetRandomT1WaterClient()
    {
        // The bounds passed are 0 and Length - 1. Adding or removing an entry in t1WaterClient
        // changes the range automatically, with no count kept in sync by hand.
        int index = RNG.GetRandomInt(0, t1WaterClient.Length - 1);
        // Invokes the chosen delegate immediately, so the caller gets a fully created client, not
        // a factory.
        return t1WaterClient[index]();
    }

    /// <summary>
    /// Same pick-and-invoke pattern over the food pool.
    /// </summary>
    public static StoreClient GetRandomT1FoodClient()
    {
        int index = RNG.GetRandomInt(0, t1FoodClient.Length - 1);
        return t1FoodClient[index]();
    }

    /// <summary>
    /// Same pick-and-invoke pattern over the medical pool.
    /// </summary>
    public static StoreClient GetRandomT1MedicalClient()
    {
        int index = RNG.GetRandomInt(0, t1MedicalClient.Length - 1);
        return t1MedicalClient[index]();
    }

    /// <summary>
    /// Same pick-and-invoke pattern over the material pool.
    /// </summary>
    public static StoreClient GetRandomT1MaterialClient()
    {
        int index = RNG.GetRandomInt(0, t1MaterialClient.Length - 1);
        return t1MaterialClient[index]();
    }

    /// <summary>
    /// Same pick-and-invoke pattern over the household pool.
    /// </summary>
    public static StoreClient GetRandomT1HouseholdClient()
    {
        int index = RNG.GetRandomInt(0, t1HouseholdClient.Length - 1);
        return t1HouseholdClient[index]();
    }

    /// <summary>
    /// Builds a scavenger who sells and buys water. It is not listed in any pool in this class, so
    /// it is only created by calling it directly.
    /// </summary>
    public static StoreClient CreateWaterScavenger()
    {
        StoreClient client = new StoreClient();
        client.identifier = "waterScavenger";
        client.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        // Faction setup comes from InitScav here instead of a clientFaction string assignment.
        StoreClientFactionSetup.InitScav(client);

        // Budget is 60 plus a random bonus; for example, a draw of 25 gives 85. SetBudget must run
        // before the dialogue chain, because the third line reads GetBudget while the text is
        // being built.
        client.SetBudget(60 + RNG.GetRandomInt(0, 40));
        client.AddBasicCheck();

        // SELLNBUY pairs with the willAcceptItem and onItemAddedToWeighted closures set below,
        // which decide what the client takes.
        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;

        // Four chained lines; only the third takes the budget as a format argument.
        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_scavenger_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_scavenger_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_scavenger_3", client.GetBudget()))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_scavenger_4"))
            .SetEndAction(() =>
            {
                // When the main dialogue ends, two small bottled waters are put on the table; the
                // call is repeated to add two separate items.
                PlayerStore.Instance.AddDirectSellingItemToTable("small_bottled_water");
                PlayerStore.Instance.AddDirectSellingItemToTable("small_bottled_water");
            });

        // Acceptance test, checked in order. A WATER_RATION passes at once, skipping the tag,
        // emptiness and water-quality checks that follow.
        client.willAcceptItem = (targetItem) =>
        {
            if (targetItem.IsGameItemType("WATER_RATION"))
            {
                return true;
            }

            // Any non-ration item must carry the WATER tag.
            if (!targetItem.IsTag("WATER"))
            {
                return false;
            }

            // An empty water container is refused before its water display is read.
            if (WaterHelper.IsEmpty(targetItem))
            {
                return false;
            }

            // The container's current water display string decides the final answer.
            string currentWateryDisplay = WaterFeatureHelper.GetCurrentWaterDisplay(targetItem);

            // This scavenger takes only base water or ghostwater; high-quality and pure displays
            // fall through to false.
            if (currentWateryDisplay.Equals(WaterFeatureHelper.BASE_WATER_DISPLAY) || currentWateryDisplay.Equals(WaterFeatureHelper.GHOSTWATER_DISPLAY))
            {
                return true;
            }

            return false;
        };

        // Runs when an item is placed on the weighted area. It calls client.willAcceptItem through
        // the captured client, so replacing that delegate later also changes this check.
        client.onItemAddedToWeighted = (targetItem) =>
        {
            // A refused item is handed to WaterFeatureHelper with this client's own wrong-item
            // line and stops here, so no accept dialogue is shown.
            if (!client.willAcceptItem(targetItem))
            {
                string wrongDialogue = LocHelper.GetLocalizedDialogue("dialog_water_scavenger_wrong_item");
                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem, wrongDialogue);
                return;
            }
            
            // An accepted item gets a one-line dialogue with priority 1, started through
            // DialogUIManager.
            Dialogue dialogue = new Dialogue();
            dialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_scavenger_right_item"));
            dialogue.priority = 1;

            DialogUIManager.Instance.StartDialogue(dialogue, false);
        };

        // The shared dialogue and final setup run only after every field and callback above is
        // set; CompleteClientCreation is the last step before returning.
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Thirsty lower-level spacer who sells and buys water; part of the water pool.
    /// </summary>
    public static StoreClient CreateThirstySpacer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "thirstySpacer";
        client.displayName = LocHelper.GetLocalizedClientName("name_thirsty_spacer");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        // Budget is 90 plus a random bonus; for example, a draw of 7 gives 97.
        client.SetBudget(90 + RNG.GetRandomInt(0, 20));
        client.AddBasicCheck();

        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_thirsty_spacer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_thirsty_spacer_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_thirsty_spacer_3", client.GetBudget()))
            .SetEndAction(() =>
            {
                // End action places one small and one regular bottled water.
                PlayerStore.Instance.AddDirectSellingItemToTable("small_bottled_water");
                PlayerStore.Instance.AddDirectSellingItemToTable("bottled_water");
            });

        client.willAcceptItem = (targetItem) =>
        {
            if (targetItem.IsGameItemType("WATER_RATION"))
            {
                return true;
            }

            if (!targetItem.IsTag("WATER"))
            {
                return false;
            }

            if (WaterHelper.IsEmpty(targetItem))
            {
                return false;
            }

            string currentWateryDisplay = WaterFeatureHelper.GetCurrentWaterDisplay(targetItem);

            // Accepts base, high-quality and ghostwater, but not pure water.
            if (currentWateryDisplay.Equals(WaterFeatureHelper.BASE_WATER_DISPLAY) || currentWateryDisplay.Equals(WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY) || currentWateryDisplay.Equals(WaterFeatureHelper.GHOSTWATER_DISPLAY))
            {
                return true;
            }

            return false;
        };

        client.onItemAddedToWeighted = (targetItem) =>
        {
            // Same reject-or-confirm flow as the scavenger, using this client's own dialogue keys.
            if (!client.willAcceptItem(targetItem))
            {
                string wrongDialogue = LocHelper.GetLocalizedDialogue("dialog_thirsty_spacer_wrong_item");
                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem, wrongDialogue);
                return;
            }
            
            Dialogue dialogue = new Dialogue();
            dialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_thirsty_spacer_right_item"));
            dialogue.priority = 1;

            DialogUIManager.Instance.StartDialogue(dialogue, false);
        }; 

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Scav-faction water buyer and seller, part of the water pool; InitScav supplies its faction.
    /// </summary>
    public static StoreClient CreateHydrationSeeker()
    {
        StoreClient client = new StoreClient();
        client.identifier = "scavWaterShopper";
        client.displayName = LocHelper.GetLocalizedClientName("name_scav");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitScav(client);

        // Budget is 120 plus a random bonus; for example, a draw of 30 gives 150. The second of
        // its two lines shows it.
        client.SetBudget(120 + RNG.GetRandomInt(0, 30));
        client.AddBasicCheck();

        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_hydration_seeker_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_hydration_seeker_2", client.GetBudget()))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("small_bottled_water");
                PlayerStore.Instance.AddDirectSellingItemToTable("bottled_water");
            });
        
        client.willAcceptItem = (targetItem) =>
        {
            if (targetItem.IsGameItemType("WATER_RATION"))
            {
                return true;
            }

            if (!targetItem.IsTag("WATER"))
            {
                return false;
            }

            if (WaterHelper.IsEmpty(targetItem))
            {
                return false;
            }

            string currentWateryDisplay = WaterFeatureHelper.GetCurrentWaterDisplay(targetItem);

            // Accepts base, high-quality and pure water; ghostwater is refused, unlike the two
            // clients above.
            if (currentWateryDisplay.Equals(WaterFeatureHelper.BASE_WATER_DISPLAY) || currentWateryDisplay.Equals(WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY) || currentWateryDisplay.Equals(WaterFeatureHelper.PURE_WATER_DISPLAY))
            {
                return true;
            }

            return false;
        };

        client.onItemAddedToWeighted = (targetItem) =>
        {
            if (!client.willAcceptItem(targetItem))
            {
                string wrongDialogue = LocHelper.GetLocalizedDialogue("dialog_hydration_seeker_wrong_item");
                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem, wrongDialogue);
                return;
            }
            
            Dialogue dialogue = new Dialogue();
            dialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_hydration_seeker_right_item"));
            dialogue.priority = 1;

            DialogUIManager.Instance.StartDialogue(dialogue, false);
        };

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Lower-level water shopper with a budget that grows with the day count; not in any pool here.
    /// </summary>
    public static StoreClient CreateWaterShopper()
    {
        StoreClient client = new StoreClient();
        client.identifier = "waterSpace2";
        client.displayName = LocHelper.GetLocalizedClientName("name_spacer");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";
        // Sets the faction string and also calls InitLowerLevelCitizen.
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        // Integer division on the day counter adds one coin per four days; for example, day 13 and
        // a draw of 20 give 145 + 20 + 3 = 168.
        client.SetBudget(145 + RNG.GetRandomInt(0, 50) + StoreStation.GetDayCounter()/4);
        client.AddBasicCheck();

        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_shopper_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_shopper_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_shopper_3", client.GetBudget()))
            .SetEndAction(() =>
            {
                // End action places all three bottled sizes: small, regular and large.
                PlayerStore.Instance.AddDirectSellingItemToTable("small_bottled_water");
                PlayerStore.Instance.AddDirectSellingItemToTable("bottled_water");
                PlayerStore.Instance.AddDirectSellingItemToTable("large_bottled_water");
            });

        client.willAcceptItem = (targetItem) =>
        {
            if (targetItem.IsGameItemType("WATER_RATION"))
            {
                return true;
            }

            if (!targetItem.IsTag("WATER"))
            {
                return false;
            }

            if (WaterHelper.IsEmpty(targetItem))
            {
                return false;
            }


            string currentWateryDisplay = WaterFeatureHelper.GetCurrentWaterDisplay(targetItem);

            // Accepts only base and high-quality water; pure water and ghostwater are refused.
            if (currentWateryDisplay.Equals(WaterFeatureHelper.BASE_WATER_DISPLAY) || currentWateryDisplay.Equals(WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY))
            {
                return true;
            }

            return false;
        };


        client.onItemAddedToWeighted = (targetItem) =>
        {
            if (!client.willAcceptItem(targetItem))
            {
                string wrongDialogue = LocHelper.GetLocalizedDialogue("dialog_water_shopper_wrong_item");
                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem, wrongDialogue);
                return;
            }
            
            Dialogue dialogue = new Dialogue();
            dialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_shopper_right_item"));
            dialogue.priority = 1;

            DialogUIManager.Instance.StartDialogue(dialogue, false);
        };
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Upper-level bulk water buyer and seller with the largest water budget in this class; not in
    /// any pool here.
    /// </summary>
    public static StoreClient CreateWaterStockPiler()
    {
        StoreClient client = new StoreClient();
        client.identifier = "waterStockpiler";
        client.displayName = LocHelper.GetLocalizedClientName("name_water_stockpiler");
        client.spriteName = SpriteDict.GetRandomUpperSpriteName();
        client.clientFaction = "FACTION_UPPER_LEVEL";

        StoreClientFactionSetup.InitUpperLevelCitizen(client);

        // AddBasicCheck runs before SetBudget here, the reverse of the other water clients.
        client.AddBasicCheck();

        // Adds the full day counter with no division; for example, a draw of 40 on day 12 gives
        // 552.
        client.SetBudget(500 + RNG.GetRandomInt(0, 100) + StoreStation.GetDayCounter());

        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;

        // Marked as not buying for personal consumption.
        client.IsPersonalConsumption = false;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_stockpiler_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_stockpiler_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_stockpiler_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_stockpiler_4", client.GetBudget()))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("water_jug");
                PlayerStore.Instance.AddDirectSellingItemToTable("large_bottled_water");
            });

        // Check order differs from the other water clients: there is no WATER_RATION shortcut, so
        // even a ration must carry the WATER tag.
        client.willAcceptItem = (targetItem) => 
        {
            if (!targetItem.IsTag("WATER"))
            {
                return false;
            }

            // An item with id bottled_water_premium passes before the emptiness check, so it is
            // accepted even when WaterHelper reports it empty.
            if(targetItem.IsID("bottled_water_premium"))
            {
                return true;
            }

            if (WaterHelper.IsEmpty(targetItem))
            {
                return false;
            }

            string currentWateryDisplay = WaterFeatureHelper.GetCurrentWaterDisplay(targetItem);

            // Otherwise only pure or high-quality water passes; base water and ghostwater are
            // refused.
            if (currentWateryDisplay.Equals(WaterFeatureHelper.PURE_WATER_DISPLAY) || currentWateryDisplay.Equals(WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY))
            {
                return true;
            }
            
            return false;
        };

        client.onItemAddedToWeighted = (targetItem) =>
        {
            if (!client.willAcceptItem(targetItem))
            {
                string wrongDialogue = LocHelper.GetLocalizedDialogue("dialog_water_stockpiler_wrong_item");
                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem, wrongDialogue);
                return;
            }
            
            Dialogue dialogue = new Dialogue();
            dialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_stockpiler_right_item"));
            dialogue.priority = 1;

            DialogUIManager.Instance.StartDialogue(dialogue, false);
        };
        // Assigns ClientCanExposeFunc.ALLExposeCapacity as the expose predicate; no other factory
        // here sets canClientExposeFeature.
        client.canClientExposeFeature = ClientCanExposeFunc.ALLExposeCapacity;
        client.AddBasicDialog();
        // The only factory here that passes true to CompleteClientCreation.
        client.CompleteClientCreation(true);

        return client;
    }

    /// <summary>
    /// Two-stage pick: first a category getter, then a factory inside that category. Category
    /// choice does not depend on pool size, so the two-entry water pool's category comes up on the
    /// same terms as the three-entry ones.
    /// </summary>
    public static StoreClient GetRandomT1Client()
    {
        // Same bounds pattern as the pool getters, driven by clientCategories.Length.
        int index = RNG.GetRandomInt(0, clientCategories.Length - 1);
        return clientCategories[index]();
    }

    /// <summary>
    /// Lower-level food buyer in the food pool.
    /// </summary>
    public static StoreClient CreateScavFood()
    {
        StoreClient client = new StoreClient();
        client.identifier = "spacerFoodI";
        client.displayName = LocHelper.GetLocalizedClientName("name_spacer");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        // Budget is 80 plus a random bonus; the second line shows it.
        client.SetBudget(80 + RNG.GetRandomInt(0, 25));
        client.AddBasicCheck();

        // BUY clients here set no acceptance closures; what they want is given by
        // clientBuyingTagList.
        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_scav_food_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_scav_food_2", client.GetBudget()))
            .SetEndAction(() =>
            {

            });
        // The tag is added after the dialogue chain but before AddBasicDialog and
        // CompleteClientCreation, so those later steps see it.
        client.clientBuyingTagList.Add("FOOD");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Hungry spacer in the food pool; budget is 80 plus a random bonus.
    /// </summary>
    public static StoreClient CreateHungrySpacer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "hungrySpacer";
        client.displayName = LocHelper.GetLocalizedClientName("name_hungry_spacer");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.SetBudget(80 + RNG.GetRandomInt(0, 20));
        client.AddBasicCheck();

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_hungry_spacer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_hungry_spacer_2", client.GetBudget()))
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("FOOD");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Cook in the food pool, with a chef sprite and a 100-plus budget.
    /// </summary>
    public static StoreClient CreateSpacerChef()
    {
        StoreClient client = new StoreClient();
        client.identifier = "spacerChef";
        client.displayName = LocHelper.GetLocalizedClientName("name_spacer_cook");
        client.spriteName = SpriteDict.GetRandomChefSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.SetBudget(100 + RNG.GetRandomInt(0, 20));
        client.AddBasicCheck();

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_chef_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_chef_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_chef_3", client.GetBudget()))
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("FOOD");
        // SetVariety is called by the third factory of the food, medical, material and household
        // pools alike, after the buying tag is set.
        client.SetVariety();
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Food buyer with a budget that scales with the day count; not in any pool here, and unlike
    /// the tier-one food clients it skips AddBasicCheck.
    /// </summary>
    public static StoreClient CreateExpeditionSupplier()
    {
        StoreClient client = new StoreClient();
        client.identifier = "expeditionSupplier";
        client.displayName = LocHelper.GetLocalizedClientName("name_expedition_supplier");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        // For example, a draw of 10 on day 8 gives 145 + 10 + 2 = 157.
        client.SetBudget(145 + RNG.GetRandomInt(0, 50) + StoreStation.GetDayCounter()/4);

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_expedition_supplier_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_expedition_supplier_2", client.GetBudget()))
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("FOOD");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Upper-level private chef; none of its three lines passes the budget.
    /// </summary>
    public static StoreClient CreateUpperPrivateChef()
    {
        StoreClient client = new StoreClient();
        client.identifier = "privateChef";
        client.displayName = LocHelper.GetLocalizedClientName("name_upper_private_chef");
        client.clientFaction = "FACTION_UPPER_LEVEL";
        client.spriteName = SpriteDict.GetRandomChefSpriteName();

        // Full day counter is added; for example, a draw of 50 on day 20 gives 470.
        client.SetBudget(400 + RNG.GetRandomInt(0, 100) + StoreStation.GetDayCounter());

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_chef_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_chef_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_chef_3"))
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("FOOD");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Injured spacer in the medical pool; neither dialogue line includes the budget.
    /// </summary>
    public static StoreClient CreateInjuredSpacer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "spacerMedical";
        client.displayName = LocHelper.GetLocalizedClientName("name_injured_spacer");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        // Budget is 80 plus a random bonus, set even though no line displays it.
        client.SetBudget(80 + RNG.GetRandomInt(0, 25));

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_injured_spacer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_injured_spacer_2"))
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("MEDICAL");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Caretaker in the medical pool with a scav sprite.
    /// </summary>
    public static StoreClient CreateSickChildCaretaker()
    {
        StoreClient client = new StoreClient();
        client.identifier = "sickChildCaretaker";
        client.displayName = LocHelper.GetLocalizedClientName("name_sick_child_caretaker");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";
        // InitScav runs after clientFaction is set to the lower-level string.
        StoreClientFactionSetup.InitScav(client);

        client.SetBudget(80 + RNG.GetRandomInt(0, 20));

        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sick_child_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sick_child_2", client.GetBudget()))
            .SetEndAction(() =>
                            {

            });

        client.clientBuyingTagList.Add("MEDICAL");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Lower-level doctor in the medical pool, buying for others rather than personal consumption.
    /// </summary>
    public static StoreClient CreateLowLevelDoctor()
    {
        StoreClient client = new StoreClient();
        client.identifier = "lowLevelDoctor";
        client.displayName = LocHelper.GetLocalizedClientName("name_low_level_doctor");
        client.spriteName = SpriteDict.GetRandomScientistSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.SetBudget(100 + RNG.GetRandomInt(0, 50));

        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.IsPersonalConsumption = false;
        // The fifth dialogue line defaults to the no-scanner text.
        string line4 = LocHelper.GetLocalizedDialogue("dialog_low_doctor_no_scanner");

        // A successful Roll(50) both enables CanExposeChem and swaps in the scanner line, so the
        // text always matches the flag.
        if (RNG.Roll(50))
        {
            client.CanExposeChem = true;
            line4 = LocHelper.GetLocalizedDialogue("dialog_low_doctor_scanner");
        }

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_low_doctor_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_low_doctor_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_low_doctor_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_low_doctor_4", client.GetBudget()))
            .NextDialogue().SetText(client.displayName, line4)
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("MEDICAL");

        // SetVariety comes after the MEDICAL tag is added.
        client.SetVariety();

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Mid-level nurse, not in any pool here, whose budget grows by one per four days.
    /// </summary>
    public static StoreClient CreateClinicNurse()
    {
        StoreClient client = new StoreClient();
        client.identifier = "clinicNurse";
        client.displayName = LocHelper.GetLocalizedClientName("name_mid_level_nurse");
        client.spriteName = SpriteDict.GetRandomScientistSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.SetBudget(145 + RNG.GetRandomInt(0, 50) + StoreStation.GetDayCounter()/4);

        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.IsPersonalConsumption = false;
        
        string line3 = LocHelper.GetLocalizedDialogue("dialog_clinic_nurse_no_scanner");
    
        // Uses Roll(75) where the doctor uses Roll(50). A success sets CanExposeChem and switches
        // the third line to the scanner text.
        if (RNG.Roll(75))
        {
            client.CanExposeChem = true;
            line3 = LocHelper.GetLocalizedDialogue("dialog_clinic_nurse_scanner");
        }

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_clinic_nurse_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_clinic_nurse_2"))
            .NextDialogue().SetText(client.displayName, line3)
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("MEDICAL");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Upper-level hospital buyer with the largest base budget in this class.
    /// </summary>
    public static StoreClient CreateHospitalAdmin()
    {
        StoreClient client = new StoreClient();
        client.identifier = "hospitalAdmin";
        client.displayName = LocHelper.GetLocalizedClientName("name_upper_hospital_supplier");
        client.spriteName = SpriteDict.GetRandomUpperSpriteName();
        client.clientFaction = "FACTION_UPPER_LEVEL";

        // Budget is 750 plus a random bonus plus the full day counter; for example, a draw of 100
        // on day 10 gives 860.
        client.SetBudget(750 + RNG.GetRandomInt(0, 250) + StoreStation.GetDayCounter());

        client.clientIntent = StoreClient.ClientIntent.BUY;
        // CanExposeChem is always on here, with no roll, unlike the doctor and nurse.
        client.CanExposeChem = true;
        client.IsPersonalConsumption = false;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_hospital_admin_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_hospital_admin_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_hospital_admin_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_hospital_admin_4"))
            .SetEndAction(() =>
            {
                
            });

        client.clientBuyingTagList.Add("MEDICAL");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Lower-level repairman in the material pool, with an engineer sprite.
    /// </summary>
    public static StoreClient CreateLowerRepairman()
    {
        StoreClient client = new StoreClient();
        client.identifier = "lowerRepairman";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_level_repairman");
        client.spriteName = SpriteDict.GetRandomEngSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.SetBudget(100 + RNG.GetRandomInt(0, 25));

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lower_repairman_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lower_repairman_2", client.GetBudget()))
            .SetEndAction(() =>
            {

            });

        // Three buying tags; the same set is used by the scrapper and the maintenance worker.
        client.clientBuyingTagList.Add("MATERIAL");
        client.clientBuyingTagList.Add("TOOL");
        client.clientBuyingTagList.Add("ENERGY_CELL");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Scrap buyer in the material pool, configured by InitScav after the faction string is set.
    /// </summary>
    public static StoreClient CreateScrapper()
    {
        StoreClient client = new StoreClient();
        client.identifier = "scrap_byer";
        client.displayName = LocHelper.GetLocalizedClientName("name_scrap_buyer");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(client);

        // Budget is 80 plus a random bonus; the fourth line shows it.
        client.SetBudget(80 + RNG.GetRandomInt(0, 40));

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_scrapper_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_scrapper_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_scrapper_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_scrapper_4", client.GetBudget()))
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("MATERIAL");
        client.clientBuyingTagList.Add("TOOL");
        client.clientBuyingTagList.Add("ENERGY_CELL");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Maintenance worker in the material pool; it also calls SetVariety after its three tags.
    /// </summary>
    public static StoreClient CreateMaintenanceWorker()
    {
        StoreClient client = new StoreClient();
        client.identifier ="maintenanceWorker";
        client.displayName = LocHelper.GetLocalizedClientName("name_maintenance_worker");
        client.spriteName = SpriteDict.GetRandomEngSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.SetBudget(100 + RNG.GetRandomInt(0, 25));

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_maintenance_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_maintenance_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_maintenance_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_maintenance_4", client.GetBudget()))
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("MATERIAL");
        client.clientBuyingTagList.Add("TOOL");
        client.clientBuyingTagList.Add("ENERGY_CELL");
        client.SetVariety();
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Lower-level inventor, not in any pool here, buying a wider tag set that adds MODULE and
    /// NODE.
    /// </summary>
    public static StoreClient CreateLowerInventor()
    {
        StoreClient client = new StoreClient();
        client.identifier = "lowerInventor";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_level_inventor");
        client.spriteName = SpriteDict.GetRandomSciFemaleSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        // Its random range of 0 to 150 is wider than the 0 to 50 of the other day-scaled
        // lower-level clients; for example, a draw of 120 on day 4 gives 266.
        client.SetBudget(145 + RNG.GetRandomInt(0, 150) + StoreStation.GetDayCounter()/4);

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lower_inventor_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lower_inventor_2"))
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("MATERIAL");
        client.clientBuyingTagList.Add("MODULE");
        client.clientBuyingTagList.Add("NODE");
        client.clientBuyingTagList.Add("TOOL");
        client.clientBuyingTagList.Add("ENERGY_CELL");
        // The only factory here that adds an entry to clientNegociationCheck.
        client.clientNegociationCheck.Add("CHECK_INGOT_FLASHLIGHT");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Station engineer with the same five buying tags as the inventor and an upper-scale budget of
    /// 750 plus a bonus plus the full day count.
    /// </summary>
    public static StoreClient CreateStationEngineer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "stationEngineer";
        client.displayName = LocHelper.GetLocalizedClientName("name_station_engineer");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomEngSpriteName();

        client.SetBudget(750 + RNG.GetRandomInt(0, 250) + StoreStation.GetDayCounter());

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_station_engineer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_station_engineer_2"))
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("MATERIAL");
        client.clientBuyingTagList.Add("MODULE");
        client.clientBuyingTagList.Add("NODE");
        client.clientBuyingTagList.Add("TOOL");
        client.clientBuyingTagList.Add("ENERGY_CELL");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Household spacer in the household pool; budget is 80 plus a random bonus.
    /// </summary>
    public static StoreClient CreateSpacerHousehold()
    {
        StoreClient client = new StoreClient();
        client.identifier = "spacerHouseholdItem";
        client.displayName = LocHelper.GetLocalizedClientName("name_spacer");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.SetBudget(80 + RNG.GetRandomInt(0, 25));

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_household_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_household_2", client.GetBudget()))
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("HOUSEHOLD_GOOD");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Young spacer in the household pool; the second line shows the budget.
    /// </summary>
    public static StoreClient CreateYoungSpacer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "youngSpacerHousehold";
        client.displayName = LocHelper.GetLocalizedClientName("name_young_spacer");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.SetBudget(80 + RNG.GetRandomInt(0, 20));

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_young_spacer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_young_spacer_2", client.GetBudget()))
            .SetEndAction(() =>
                            {

            });

        client.clientBuyingTagList.Add("HOUSEHOLD_GOOD");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Parent in the household pool with a scav sprite and the narrowest random range, 0 to 15.
    /// </summary>
    public static StoreClient CreateFamilyMother()
    {
        StoreClient client = new StoreClient();
        client.identifier = "familyMother";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_level_parent");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.SetBudget(100 + RNG.GetRandomInt(0, 15));

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_family_mother_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_family_mother_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_family_mother_3", client.GetBudget()))
            .SetEndAction(() =>
                            {

            });

        client.clientBuyingTagList.Add("HOUSEHOLD_GOOD");
        // SetVariety follows the HOUSEHOLD_GOOD tag, as in the other third pool entries.
        client.SetVariety();
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Day-scaled household buyer, not in any pool here, with a single dialogue line.
    /// </summary>
    public static StoreClient CreateCitizen()
    {
        StoreClient client = new StoreClient();
        client.identifier = "citizenHousehold";
        client.displayName = LocHelper.GetLocalizedClientName("name_citizen");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.SetBudget(145 + RNG.GetRandomInt(0, 50) + StoreStation.GetDayCounter()/4);

        client.clientIntent = StoreClient.ClientIntent.BUY;

        // The chain has only one SetText, and it does not include the budget.
        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_citizen_household_1"))
            .SetEndAction(() =>
            {

            });
        client.clientBuyingTagList.Add("HOUSEHOLD_GOOD");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Upper-level servant buying household goods, using a lower-level sprite with an upper-level
    /// faction.
    /// </summary>
    public static StoreClient CreateUpperMaid()
    {
        StoreClient client = new StoreClient();
        client.identifier = "upperMaid";
        client.displayName = LocHelper.GetLocalizedClientName("name_upper_level_servant");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientFaction = "FACTION_UPPER_LEVEL";

        // Budget is 500 plus a random bonus plus the full day counter; for example, a draw of 75
        // on day 30 gives 605.
        client.SetBudget(500 + RNG.GetRandomInt(0, 150) + StoreStation.GetDayCounter());

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_maid_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_maid_2"))
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("HOUSEHOLD_GOOD");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }
}
