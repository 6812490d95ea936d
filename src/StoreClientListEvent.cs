/*
 * Builds the store's scripted customers. Each public static factory creates a new StoreClient and
 * fills in its identity, localized name, sprite, trade intent and faction, plus a budget or
 * wholesale terms where it needs them. Each factory then chains the client's opening dialogue and
 * returns it. Dialogue text comes from static LocalizedLines pools or from per-call lists, with
 * one entry drawn at random for each step that varies. Any work that puts goods on the table is
 * wrapped in the lambda given to SetEndAction, so it runs only when that action fires and then
 * goes through PlayerStore.Instance.AddDirectSellingItemToTable. Buyers say what they want through
 * clientBuyingTagList or through willAcceptItem and onItemAddedToWeighted delegates, and every
 * factory calls CompleteClientCreation as its last step.
 */
using System.Collections.Generic;

/// <summary>
/// Holds only static members, so the factories share no instance state; the only shared data are
/// the readonly line pools, and each call returns an independent client.
/// </summary>
public class StoreClientListEvent
{
    /// <summary>
    /// Greeting pool for the ice miner. It is static readonly, so it is built once and shared by
    /// every client this factory makes, and it is read only through its indexer and Count.
    /// </summary>
    private static readonly LocalizedLines iceMinerGreetingLines = LocalizedLines.Dialogue(
        "dialog_ice_miner_greeting_1",
        "dialog_ice_miner_greeting_2",
        "dialog_ice_miner_greeting_3",
        "dialog_ice_miner_greeting_4",
        "dialog_ice_miner_greeting_5"
    );

    /// <summary>
    /// Offer pool for the second step of the ice miner's dialogue, also shared across all ice miner
    /// clients.
    /// </summary>
    private static readonly LocalizedLines iceMinerOfferLines = LocalizedLines.Dialogue(
        "dialog_ice_miner_offer_1",
        "dialog_ice_miner_offer_2",
        "dialog_ice_miner_offer_3",
        "dialog_ice_miner_offer_4",
        "dialog_ice_miner_offer_5"
    );

    /// <summary>
    /// Makes a seller of water. Budget, discount and dialogue lines are drawn once, when the client
    /// is created. The number of extra bottles is drawn later, inside the end action, and depends
    /// on the day counter at that moment.
    /// </summary>
    public static StoreClient CreateIceMiner()
    {
        // A fresh StoreClient is made per call, so nothing carries between clients except the
        // static pools above.
        StoreClient client = new StoreClient();
        client.identifier = "iceMiner";
        client.displayName = LocHelper.GetLocalizedClientName("name_ice_miner");
        client.spriteName = SpriteDict.getRandomPilotSpriteName();

        client.clientIntent = StoreClient.ClientIntent.SELL;
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        // SetWholesale receives a negative number: a draw from GetRandomInt(15, 25) with its sign
        // flipped. The scavenger factory writes the same kind of negative value straight into
        // wholesaleDiscount instead.
        client.SetWholesale(-RNG.GetRandomInt(15, 25));

        // The budget is 50 plus a separate draw over the same 15..25 arguments, so it is not tied
        // to the discount drawn above.
        client.SetBudget(50 + RNG.GetRandomInt(15, 25));

        client.clientBuyingTagList.Add("SUBSTANCE");

        // Two-step conversation: a random greeting, then NextDialogue adds a random offer. Passing
        // Count - 1 as the upper argument keeps each index at or below the last entry of its pool.
        client.mainDialogue
            .SetText(client.displayName, iceMinerGreetingLines[RNG.GetRandomInt(0, iceMinerGreetingLines.Count - 1)])
            .NextDialogue().SetText(client.displayName, iceMinerOfferLines[RNG.GetRandomInt(0, iceMinerOfferLines.Count - 1)])
            .SetEndAction(() =>
            {
                // One large bottle is always placed first. Like every bottle in this action, it is
                // built by WaterPremadeHelper rather than passed as an item ID string.
                PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateHighQualityWater("large_bottled_water"));

                // The extra bottle count starts from GetRandomInt(0, 1) and gains one at day 15
                // and another at day 45. The day checks are separate ifs, so they stack. On day 50
                // with a base of 1, rollInt is 3 and three bottled waters follow the large one; on
                // day 10 with a base of 0, none do.
                int rollInt = RNG.GetRandomInt(0, 1);

                // dayCounter is read when the end action runs, not when the client is built.
                if (StoreStation.Instance.dayCounter >= 15)
                {
                    rollInt += 1;
                }

                if (StoreStation.Instance.dayCounter >= 45)
                {
                    rollInt += 1;
                }

                // A rollInt of zero skips the loop, leaving only the large bottle on the table.
                for (int i = 0; i < rollInt; i++)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateHighQualityWater("bottled_water"));
                }
            });

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Greeting pool for the foreman, built once and shared by every foreman client.
    /// </summary>
    private static readonly LocalizedLines foremanGreetingLines = LocalizedLines.Dialogue(
        "dialog_foreman_greeting_1",
        "dialog_foreman_greeting_2",
        "dialog_foreman_greeting_3",
        "dialog_foreman_greeting_4",
        "dialog_foreman_greeting_5"
    );

    /// <summary>
    /// The foreman's deal pool holds four keys, one fewer than the greeting pool, so its index
    /// range is one shorter.
    /// </summary>
    private static readonly LocalizedLines foremanDealLines = LocalizedLines.Dialogue(
        "dialog_foreman_deal_1",
        "dialog_foreman_deal_2",
        "dialog_foreman_deal_3",
        "dialog_foreman_deal_4"
    );

    /// <summary>
    /// Makes a buyer of MATERIAL-tagged goods with a flat budget of 400 and no random part. Its end
    /// action is empty, so nothing is placed on the table when the dialogue finishes. It is the
    /// only factory here that does not call AddBasicDialog before CompleteClientCreation.
    /// </summary>
    public static StoreClient CreateForeman()
    {
        StoreClient client = new StoreClient();
        client.identifier = "foreman";
        client.displayName = LocHelper.GetLocalizedClientName("name_foreman");
        client.spriteName = SpriteDict.GetRandomEngSpriteName();
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.SetBudget(400);

        client.mainDialogue
            .SetText(client.displayName, foremanGreetingLines[RNG.GetRandomInt(0, foremanGreetingLines.Count - 1)])
            .NextDialogue().SetText(client.displayName, foremanDealLines[RNG.GetRandomInt(0, foremanDealLines.Count - 1)])
            .SetEndAction(() =>
            {

            });

        // The tag is added after the dialogue is built but still before CompleteClientCreation,
        // which every factory in this class calls last.
        client.clientBuyingTagList.Add("MATERIAL");
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Greeting pool for the scavenger household seller, built once and shared by every scavenger
    /// client.
    /// </summary>
    private static readonly LocalizedLines scavengerGreetingLines = LocalizedLines.Dialogue(
        "dialog_scav_household_greeting_1",
        "dialog_scav_household_greeting_2",
        "dialog_scav_household_greeting_3",
        "dialog_scav_household_greeting_4",
        "dialog_scav_household_greeting_5"
    );

    /// <summary>
    /// Offer pool for the scavenger's second dialogue step.
    /// </summary>
    private static readonly LocalizedLines scavengerOfferLines = LocalizedLines.Dialogue(
        "dialog_scav_household_offer_1",
        "dialog_scav_household_offer_2",
        "dialog_scav_household_offer_3",
        "dialog_scav_household_offer_4",
        "dialog_scav_household_offer_5"
    );

    /// <summary>
    /// Makes a seller with no budget set. Its wholesale terms are written straight into fields, and
    /// a randomized batch of household goods is placed when its dialogue ends.
    /// </summary>
    public static StoreClient CreateScavengerHouseholdClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "scavengerHousehold";
        client.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();

        client.clientIntent = StoreClient.ClientIntent.SELL;
        StoreClientFactionSetup.InitScav(client);

        // Sets isOfferWholesale and a negative wholesaleDiscount from GetRandomInt(15, 20)
        // directly, where CreateIceMiner goes through SetWholesale instead.
        client.isOfferWholesale = true;
        client.wholesaleDiscount = -RNG.GetRandomInt(15, 20);

        client.mainDialogue
            .SetText(client.displayName, scavengerGreetingLines[RNG.GetRandomInt(0, scavengerGreetingLines.Count - 1)])
            .NextDialogue().SetText(client.displayName, scavengerOfferLines[RNG.GetRandomInt(0, scavengerOfferLines.Count - 1)])
            .SetEndAction(() =>
            {
                // Eight independent RNG.Roll(50) checks follow: three for toothpaste, three for
                // shampoo and two for toilet paper, each adding at most one item. With the
                // unconditional toilet paper at the end, the table gets between 1 and 9 items. If
                // toothpaste passes twice, shampoo once and toilet paper never, four items appear.
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("toothpaste");
                }

                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("toothpaste");
                }

                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("toothpaste");
                }

                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("shampoo");
                }

                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("shampoo");
                }

                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("shampoo");
                }

                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper");
                }

                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper");
                }

                // This line sits outside any roll, so every scavenger offer contains at least this
                // one toilet paper.
                PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper");
            });

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Greeting pool for the panic buyer, built once and shared by every panic buyer client.
    /// </summary>
    private static readonly LocalizedLines panicBuyerGreetingLines = LocalizedLines.Dialogue(
        "dialog_panic_buyer_greeting_1",
        "dialog_panic_buyer_greeting_2",
        "dialog_panic_buyer_greeting_3",
        "dialog_panic_buyer_greeting_4",
        "dialog_panic_buyer_greeting_5"
    );

    /// <summary>
    /// Offer pool for the panic buyer's second dialogue step.
    /// </summary>
    private static readonly LocalizedLines panicBuyerOfferLines = LocalizedLines.Dialogue(
        "dialog_panic_buyer_offer_1",
        "dialog_panic_buyer_offer_2",
        "dialog_panic_buyer_offer_3",
        "dialog_panic_buyer_offer_4",
        "dialog_panic_buyer_offer_5"
    );

    /// <summary>
    /// Makes a client that both sells and buys. The end action sets out a small and a regular
    /// bottled water, and what the client takes is decided by willAcceptItem rather than by buying
    /// tags.
    /// </summary>
    public static StoreClient CreatePanicBuyerClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "panicBuyer";
        client.displayName = LocHelper.GetLocalizedClientName("name_spacer");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        // The budget is 100 plus a draw from GetRandomInt(0, 20).
        client.SetBudget(100 + RNG.GetRandomInt(0, 20));

        client.mainDialogue
            .SetText(client.displayName, panicBuyerGreetingLines[RNG.GetRandomInt(0, panicBuyerGreetingLines.Count - 1)])
            .NextDialogue().SetText(client.displayName, panicBuyerOfferLines[RNG.GetRandomInt(0, panicBuyerOfferLines.Count - 1)])
            .SetEndAction(() =>
            {
                // Both bottles are placed by item ID, one of each, with no roll.
                PlayerStore.Instance.AddDirectSellingItemToTable("small_bottled_water");
                PlayerStore.Instance.AddDirectSellingItemToTable("bottled_water");
            });

        // Acceptance rule: any item of game item type WATER_RATION passes outright. Everything
        // else goes to WaterHelper.WillAcceptWater with four water display categories. This list
        // includes ghostwater, making it the widest of the three water buyers in this class.
        client.willAcceptItem = delegate (GameItem targetItem)
        {
            if (targetItem.IsGameItemType("WATER_RATION"))
            {
                return true;
            }

            return WaterHelper.WillAcceptWater(targetItem, new List<string> {
                WaterFeatureHelper.PURE_WATER_DISPLAY,
                WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY,
                WaterFeatureHelper.BASE_WATER_DISPLAY,
                WaterFeatureHelper.GHOSTWATER_DISPLAY
            });
        };
        // Runs when an item is added to the weighted area. A rejected item gets a reaction string
        // and is handed to OnWrongItemPlaceWaterClient. An accepted item triggers the right-item
        // line only when GeneralHelper.IsItemOwned is true, so an accepted but unowned item gets
        // no reaction at all.
        client.onItemAddedToWeighted = delegate (GameItem targetItem)
        {
            // This call goes through client.willAcceptItem, so whatever delegate sits in that
            // field at call time decides, not necessarily the lambda assigned above.
            if (!client.willAcceptItem(targetItem))
            {
                string reaction = "";
                // waterDisplay is computed for every rejected item but is used only in the water
                // branch below.
                string waterDisplay = WaterFeatureHelper.GetCurrentWaterDisplay(targetItem);

                // A non-water item gets the generic wrong-item line. Water of a grade this buyer
                // refuses gets a reaction chosen from its display category.
                if (!targetItem.IsTag("WATER"))
                {
                    reaction = LocHelper.GetLocalizedDialogue("dialog_panic_buyer_wrong_item");
                }
                else
                {
                    reaction = WaterHelper.GetReactionString(waterDisplay);
                }

                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem, reaction);
            }
            else if (GeneralHelper.IsItemOwned(targetItem))
            {
                // A new Dialogue is built for each accepted, owned placement, and it carries the
                // same priority 1 as the other water buyers' right-item lines.
                Dialogue dialogue = new Dialogue();
                dialogue.priority = 1;
                dialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_panic_buyer_right_item"));
                DialogUIManager.Instance.StartDialogue(dialogue);
            }
        };
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// The corporate buyer's offer pool has only two keys; its first line is fixed rather than
    /// drawn.
    /// </summary>
    private static readonly LocalizedLines corporateBuyerOfferLines = LocalizedLines.Dialogue(
        "dialog_corporate_buyer_offer_1",
        "dialog_corporate_buyer_offer_2"
    );

    /// <summary>
    /// Corporate variant with a higher budget of 450 plus GetRandomInt(0, 50) and a fixed opening
    /// line. Its water list is narrower and leaves out ghostwater, but it also takes the item with
    /// ID bottled_water_premium.
    /// </summary>
    public static StoreClient CreateCorporateBuyerClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "corporateBuyer";
        client.displayName = LocHelper.GetLocalizedClientName("name_corporate_representative");
        client.spriteName = SpriteDict.GetRandomUpperSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        client.SetBudget(450 + RNG.GetRandomInt(0, 50));

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_corporate_buyer_1"))
            .NextDialogue().SetText(client.displayName, corporateBuyerOfferLines[RNG.GetRandomInt(0, corporateBuyerOfferLines.Count - 1)])
            .SetEndAction(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("bottled_water");
                PlayerStore.Instance.AddDirectSellingItemToTable("large_bottled_water");
            });

        // Same shape as the panic buyer's rule: WATER_RATION first, then an ID check, then the
        // display-category test, with the first match returning true.
        client.willAcceptItem = delegate (GameItem targetItem)
        {
            if (targetItem.IsGameItemType("WATER_RATION"))
            {
                return true;
            }

            // This is an exact ID match, checked before WillAcceptWater, so the premium bottle
            // passes whatever its water display is.
            if (targetItem.IsID("bottled_water_premium"))
            {
                return true;
            }

            return WaterHelper.WillAcceptWater(targetItem, new List<string> {
                WaterFeatureHelper.PURE_WATER_DISPLAY,
                WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY,
                WaterFeatureHelper.BASE_WATER_DISPLAY
            });
        };
        // Handles placements like the panic buyer, except for how a rejection is reported.
        client.onItemAddedToWeighted = delegate (GameItem targetItem)
        {
            if (!client.willAcceptItem(targetItem))
            {
                // Passes an empty reaction string, unlike the panic buyer, which builds one from
                // the item.
                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem, "");
            }
            else if (GeneralHelper.IsItemOwned(targetItem))
            {
                Dialogue dialogue = new Dialogue();
                dialogue.priority = 1;
                dialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_corporate_buyer_right_item"));
                DialogUIManager.Instance.StartDialogue(dialogue);
            }
        };
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Narrowest water buyer: it takes only high-quality and base water, plus any WATER_RATION.
    /// Both dialogue lines are fixed, so between instances only the sprite and budget vary.
    /// </summary>
    public static StoreClient CreateGenericWaterBuyer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "generic_water_buyer";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_level_citizen");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        // The budget is 150 plus a draw from GetRandomInt(0, 50).
        client.SetBudget(150 + RNG.GetRandomInt(0, 50));

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_generic_water_buyer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_generic_water_buyer_2"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("bottled_water");
                PlayerStore.Instance.AddDirectSellingItemToTable("large_bottled_water");
            });

        // Only two display categories are passed, so pure water and ghostwater are refused unless
        // the item is a WATER_RATION.
        client.willAcceptItem = delegate (GameItem targetItem)
        {
            if (targetItem.IsGameItemType("WATER_RATION"))
            {
                return true;
            }

            return WaterHelper.WillAcceptWater(targetItem, new List<string> {
                WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY,
                WaterFeatureHelper.BASE_WATER_DISPLAY
            });
        };
        // Rejections pass an empty reaction, as the corporate buyer does. Accepted, owned items
        // get this buyer's own right-item line.
        client.onItemAddedToWeighted = delegate (GameItem targetItem)
        {
            if (!client.willAcceptItem(targetItem))
            {
                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem, "");
            }
            else if (GeneralHelper.IsItemOwned(targetItem))
            {
                Dialogue dialogue = new Dialogue();
                dialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_generic_water_buyer_right_item"));
                dialogue.priority = 1;
                DialogUIManager.Instance.StartDialogue(dialogue);
            }
        };
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Greeting pool for the food buyer, built once and shared by every food buyer client.
    /// </summary>
    private static readonly LocalizedLines foodBuyerGreetingLines = LocalizedLines.Dialogue(
        "dialog_food_buyer_greeting_1",
        "dialog_food_buyer_greeting_2",
        "dialog_food_buyer_greeting_3",
        "dialog_food_buyer_greeting_4",
        "dialog_food_buyer_greeting_5"
    );

    /// <summary>
    /// Offer pool for the food buyer's second dialogue step.
    /// </summary>
    private static readonly LocalizedLines foodBuyerOfferLines = LocalizedLines.Dialogue(
        "dialog_food_buyer_offer_1",
        "dialog_food_buyer_offer_2",
        "dialog_food_buyer_offer_3",
        "dialog_food_buyer_offer_4",
        "dialog_food_buyer_offer_5"
    );

    /// <summary>
    /// Makes a scav-faction buyer of FOOD-tagged goods. Its end action is empty, so it only buys.
    /// </summary>
    public static StoreClient CreateFoodBuyerClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "foodBuyer";
        client.displayName = LocHelper.GetLocalizedClientName("name_food_buyer");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        StoreClientFactionSetup.InitScav(client);

        client.clientIntent = StoreClient.ClientIntent.BUY;

        // The budget is 75 plus a draw from GetRandomInt(0, 25).
        client.SetBudget(75 + RNG.GetRandomInt(0, 25));

        client.mainDialogue
            .SetText(client.displayName, foodBuyerGreetingLines[RNG.GetRandomInt(0, foodBuyerGreetingLines.Count - 1)])
            .NextDialogue().SetText(client.displayName, foodBuyerOfferLines[RNG.GetRandomInt(0, foodBuyerOfferLines.Count - 1)])
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("FOOD");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Greeting pool for the pharmacist, the only pool this factory draws from.
    /// </summary>
    private static readonly LocalizedLines pharmacistGreetingLines = LocalizedLines.Dialogue(
        "dialog_pharmacist_greeting_1",
        "dialog_pharmacist_greeting_2",
        "dialog_pharmacist_greeting_3",
        "dialog_pharmacist_greeting_4",
        "dialog_pharmacist_greeting_5"
    );

    /// <summary>
    /// Makes a MEDICAL buyer whose conversation has one node. With no NextDialogue call,
    /// SetEndAction follows the greeting directly.
    /// </summary>
    public static StoreClient CreatePharmacistClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "pharmacist";
        client.displayName = LocHelper.GetLocalizedClientName("name_pharmacist");
        client.spriteName = SpriteDict.GetRandomScientistSpriteName();

        client.clientIntent = StoreClient.ClientIntent.BUY;
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        // The budget is 150 plus a draw from GetRandomInt(0, 50).
        client.SetBudget(150 + RNG.GetRandomInt(0, 50));

        client.mainDialogue
            .SetText(client.displayName, pharmacistGreetingLines[RNG.GetRandomInt(0, pharmacistGreetingLines.Count - 1)])
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("MEDICAL");
        // IsPersonalConsumption is cleared only for this client in this class; every other factory
        // leaves it at the value StoreClient starts with.
        client.IsPersonalConsumption = false;
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// The farmer's pool of four lines is the only text in its conversation.
    /// </summary>
    private static readonly LocalizedLines farmerOfferLines = LocalizedLines.Dialogue(
        "dialog_farmer_seed_1",
        "dialog_farmer_seed_2",
        "dialog_farmer_seed_3",
        "dialog_farmer_seed_4"
    );

    /// <summary>
    /// Makes a client that sells nutrifruit when the dialogue ends and buys SEED-tagged goods.
    /// </summary>
    public static StoreClient CreateFarmerSeedClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "farmerSeedBuyer";
        client.displayName = LocHelper.GetLocalizedClientName("name_farmer");
        client.spriteName = SpriteDict.GetRandomFarmerSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        // The budget is 100 plus a draw from GetRandomInt(0, 50).
        client.SetBudget(100 + RNG.GetRandomInt(0, 50));
        // budgetConversionRate is set only in this factory. The wholesale discount is a fixed -20
        // with no random part, unlike the ice miner and scavenger.
        client.budgetConversionRate = 100;
        client.isOfferWholesale = true;
        client.wholesaleDiscount = -20;

        client.mainDialogue
            .SetText(client.displayName, farmerOfferLines[RNG.GetRandomInt(0, farmerOfferLines.Count - 1)])
            .SetEndAction(() =>
            {
                // Five nutrifruit are always placed. The two RNG.Roll(50) checks below can each
                // add one more, so a visit yields 5 to 7.
                PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
                PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
                PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
                PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
                PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");

                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
                }

                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
                }
            });

        client.clientBuyingTagList.Add("SEED");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Makes a WEAPON and ARMOR buyer. Its dialogue lists are built on each call with
    /// LocHelper.GetLocalizedDialogue, so the text is resolved when the client is created rather
    /// than held in a static pool.
    /// </summary>
    public static StoreClient CreateLynchingCitizen()
    {
        StoreClient client = new StoreClient();
        client.identifier = "lynching_citizen";
        client.displayName = LocHelper.GetLocalizedClientName("name_angry_citizen");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        // The whole budget comes from GetRandomInt(75, 150), with no fixed base added.
        client.SetBudget(RNG.GetRandomInt(75, 150));

        List<string> greetingLines = new List<string>{
                LocHelper.GetLocalizedDialogue("dialog_lynching_greeting_1"),
                LocHelper.GetLocalizedDialogue("dialog_lynching_greeting_2"),
                LocHelper.GetLocalizedDialogue("dialog_lynching_greeting_3"),
            };

        List<string> dealLines = new List<string>{
                LocHelper.GetLocalizedDialogue("dialog_lynching_deal_1"),
                LocHelper.GetLocalizedDialogue("dialog_lynching_deal_2"),
                LocHelper.GetLocalizedDialogue("dialog_lynching_deal_3"),
            };

        client.mainDialogue
            .SetText(client.displayName, greetingLines[RNG.GetRandomInt(0, greetingLines.Count - 1)])
            .NextDialogue().SetText(client.displayName, dealLines[RNG.GetRandomInt(0, dealLines.Count - 1)])
            .SetEndAction(() =>
            {

            });

        // Two tags are added, so goods carrying either tag fall under this client's buying list.
        client.clientBuyingTagList.Add("WEAPON");
        client.clientBuyingTagList.Add("ARMOR");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Makes a lower-level ENERGY_CELL buyer. It matches the maintenance factory below in display
    /// name, sprite pool, faction and budget range, and differs only in identifier and dialogue
    /// keys.
    /// </summary>
    public static StoreClient CreatePowerEventLLBuyer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "lowerLevelCitizenPowerBuying";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_level_citizen");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        // The budget comes entirely from GetRandomInt(150, 200).
        client.SetBudget(RNG.GetRandomInt(150, 200));

        List<string> greetingLines = new List<string>{
                LocHelper.GetLocalizedDialogue("dialog_power_ll_greeting_1"),
                LocHelper.GetLocalizedDialogue("dialog_power_ll_greeting_2"),
                LocHelper.GetLocalizedDialogue("dialog_power_ll_greeting_3"),
                LocHelper.GetLocalizedDialogue("dialog_power_ll_greeting_4"),
                LocHelper.GetLocalizedDialogue("dialog_power_ll_greeting_5"),
            };

        List<string> dealLines = new List<string>{
                LocHelper.GetLocalizedDialogue("dialog_power_ll_deal_1"),
                LocHelper.GetLocalizedDialogue("dialog_power_ll_deal_2"),
                LocHelper.GetLocalizedDialogue("dialog_power_ll_deal_3"),
            };

        client.mainDialogue
            .SetText(client.displayName, greetingLines[RNG.GetRandomInt(0, greetingLines.Count - 1)])
            .NextDialogue().SetText(client.displayName, dealLines[RNG.GetRandomInt(0, dealLines.Count - 1)])
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("ENERGY_CELL");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Maintenance-event variant of the lower-level energy cell buyer. Its greeting list has only
    /// two entries, so the draw picks between those two.
    /// </summary>
    public static StoreClient CreatePowerMaintenanceEventLLBuyer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "lowerLevelCitizenMaintenanceBuying";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_level_citizen");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        client.SetBudget(RNG.GetRandomInt(150, 200));

        List<string> greetingLines = new List<string>{
                LocHelper.GetLocalizedDialogue("dialog_power_maint_greeting_1"),
                LocHelper.GetLocalizedDialogue("dialog_power_maint_greeting_2"),
            };

        List<string> dealLines = new List<string>{
                LocHelper.GetLocalizedDialogue("dialog_power_maint_deal_1"),
                LocHelper.GetLocalizedDialogue("dialog_power_maint_deal_2"),
                LocHelper.GetLocalizedDialogue("dialog_power_maint_deal_3"),
            };

        client.mainDialogue
            .SetText(client.displayName, greetingLines[RNG.GetRandomInt(0, greetingLines.Count - 1)])
            .NextDialogue().SetText(client.displayName, dealLines[RNG.GetRandomInt(0, dealLines.Count - 1)])
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("ENERGY_CELL");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Makes an upper-level ENERGY_CELL buyer. It is the only factory here that uses
    /// InitUpperLevelCitizen, and its budget from GetRandomInt(325, 400) is the highest range among
    /// the energy cell buyers.
    /// </summary>
    public static StoreClient CreatePowerEventULBuyer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "upperLevelCitizenPowerBuying";
        client.displayName = LocHelper.GetLocalizedClientName("name_upper_level_resident");
        client.spriteName = SpriteDict.GetRandomUpperSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        StoreClientFactionSetup.InitUpperLevelCitizen(client);

        client.SetBudget(RNG.GetRandomInt(325, 400));

        List<string> greetingLines = new List<string>{
                LocHelper.GetLocalizedDialogue("dialog_power_ul_greeting_1"),
                LocHelper.GetLocalizedDialogue("dialog_power_ul_greeting_2"),
                LocHelper.GetLocalizedDialogue("dialog_power_ul_greeting_3"),
            };

        List<string> dealLines = new List<string>{
                LocHelper.GetLocalizedDialogue("dialog_power_ul_deal_1"),
                LocHelper.GetLocalizedDialogue("dialog_power_ul_deal_2"),
            };

        client.mainDialogue
            .SetText(client.displayName, greetingLines[RNG.GetRandomInt(0, greetingLines.Count - 1)])
            .NextDialogue().SetText(client.displayName, dealLines[RNG.GetRandomInt(0, dealLines.Count - 1)])
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("ENERGY_CELL");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Three-node conversation for a WEAPON and ARMOR buyer: a fixed intro, then a random greeting
    /// and a random deal line, each drawn from its own per-call list.
    /// </summary>
    public static StoreClient CreatePanickedShopkeeperBuyer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "panickedShopkeeperWeaponBuyer";
        client.displayName = LocHelper.GetLocalizedClientName("name_panicked_shopkeeper");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        // The budget comes from GetRandomInt(150, 300), the widest spread of any budget range in
        // this class.
        client.SetBudget(RNG.GetRandomInt(150, 300));

        List<string> greetingLines = new List<string>{
                LocHelper.GetLocalizedDialogue("dialog_panicked_shop_greeting_1"),
                LocHelper.GetLocalizedDialogue("dialog_panicked_shop_greeting_2"),
                LocHelper.GetLocalizedDialogue("dialog_panicked_shop_greeting_3"),
            };

        List<string> dealLines = new List<string>{
                LocHelper.GetLocalizedDialogue("dialog_panicked_shop_deal_1"),
                LocHelper.GetLocalizedDialogue("dialog_panicked_shop_deal_2"),
                LocHelper.GetLocalizedDialogue("dialog_panicked_shop_deal_3"),
            };

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_panicked_shop_intro"))
            .NextDialogue().SetText(client.displayName, greetingLines[RNG.GetRandomInt(0, greetingLines.Count - 1)])
            .NextDialogue().SetText(client.displayName, dealLines[RNG.GetRandomInt(0, dealLines.Count - 1)])
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("WEAPON");
        client.clientBuyingTagList.Add("ARMOR");
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Makes a client that hands out injectors. No budget is set and isBargainAvailable is false.
    /// The number of injectors grows with lower-level reputation, which is read when the end action
    /// runs.
    /// </summary>
    public static StoreClient CreateClinicVolunteerClient()
    {
        StoreClient client = new StoreClient();
        client.identifier = "clinicVolunteer";
        client.isBargainAvailable = false;
        client.displayName = LocHelper.GetLocalizedClientName("name_clinic_volunteer");
        client.spriteName = SpriteDict.GetRandomMedSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELL;
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_clinic_volunteer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_clinic_volunteer_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_clinic_volunteer_3"))
            .SetEndAction(() =>
            {
                // The count starts at 2 and gains one for each threshold met: 33, 66, 99 and 149.
                // The checks are separate ifs, so they stack. A reputation of 100 gives 2 + 3 = 5,
                // and 149 or more gives the maximum of 6. Any value below 33, negatives included,
                // leaves it at 2.
                int amount = 2;

                if (StoreReputation.GetLLReputation() >= 33)
                {
                    amount += 1;
                }

                if (StoreReputation.GetLLReputation() >= 66)
                {
                    amount += 1;
                }

                if (StoreReputation.GetLLReputation() >= 99)
                {
                    amount += 1;
                }

                if (StoreReputation.GetLLReputation() >= 149)
                {
                    amount += 1;
                }

                for (int i = 0; i < amount; i++)
                {
                    // Each pass fetches a new item from DirectoryMaster and adds FreeFeature to it
                    // before placing it, so every injector on the table carries that feature.
                    GameItem item = DirectoryMaster.Item("pure_white_injector", true);
                    item.AddItemFeature(ItemFeatureList.FreeFeature());
                    PlayerStore.Instance.AddDirectSellingItemToTable(item);
                }
            });

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }
}
