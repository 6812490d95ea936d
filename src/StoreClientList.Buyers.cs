/*
 * Builds buyer-side store clients; each static method makes a new StoreClient, sets its identity,
 * sprite, faction, intent and budget or trade terms, chains its dialogue, and calls
 * CompleteClientCreation as its last step before returning it. Trade behaviour is handed to the
 * client as lambdas: end actions run when the main dialogue finishes and can put items on the
 * player's table through PlayerStore.Instance, while callbacks such as onItemAddedToCounters and
 * onItemSold react to items during the trade. RNG drives budgets, the line chosen for each
 * dialogue node and some rewards. Shared state read or written includes
 * StoreStation.Instance.dayCounter, the lottery meeting count in PlayerStore's client data and
 * CommissaryData market price modifiers.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Static list of client functions
/// </summary>
public partial class StoreClientList
{

    /// <summary>
    /// Builds a SELL client that offers goods rather than buying; what is offered is only decided
    /// when the dialogue ends, so two clients made back to back can offer different items.
    /// </summary>
    public static StoreClient CreateBrokeUpperLevel()
    {
        StoreClient client = new StoreClient();
        client.identifier = "brokeUpperLevel";
        client.displayName = LocHelper.GetLocalizedClientName("name_upper_level_citizen");
        client.spriteName = SpriteDict.GetRandomUpperMaleSpriteName();
        StoreClientFactionSetup.InitUpperLevelCitizen(client);

        // Cooldown and wholesale level are set together with the SELL intent; SetWholesale(35)
        // sets this seller's price terms instead of the budget that BUY clients get.
        client.clientIntent = StoreClient.ClientIntent.SELL;
        client.cooldown = 3;
        client.SetWholesale(35);

        // One greeting and one deal line are drawn per client; the index is drawn between 0 and
        // Count - 1, so adding lines to either list widens the choice without other changes.
        List<string> introDialogue = new List<string>
            {
                LocHelper.GetLocalizedDialogue("dialog_broke_upper_greet_1"),
                LocHelper.GetLocalizedDialogue("dialog_broke_upper_greet_2")
            };

        List<string> dealDialogue = new List<string>
            {
                LocHelper.GetLocalizedDialogue("dialog_broke_upper_deal_1"),
                LocHelper.GetLocalizedDialogue("dialog_broke_upper_deal_2")
            };

        client.mainDialogue
           .SetText(client.displayName, introDialogue[RNG.GetRandomInt(0, introDialogue.Count - 1)])
           .NextDialogue()
           .SetText(client.displayName, dealDialogue[RNG.GetRandomInt(0, dealDialogue.Count - 1)])
        .SetEndAction(() =>
        {
            // The rolls form an else-if chain, so at most one bundle is given and each branch is
            // tried only after every earlier roll has failed. If a roll succeeds with chance p,
            // the k-th branch is reached with chance (1 - p)^(k - 1) * p; with p = 0.1428 the
            // final else runs with chance about 0.8572^7, roughly 0.34.
            float percentage = 14.28f;

            if (RNG.Roll(percentage))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("tazer");
                PlayerStore.Instance.AddDirectSellingItemToTable("stun_gun");
            }
            else if (RNG.Roll(percentage))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("water_filter_adv");
                PlayerStore.Instance.AddDirectSellingItemToTable("portable_water_purifier");
            }
            else if (RNG.Roll(percentage))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("energy_credit_breeder");
            }
            else if (RNG.Roll(percentage))
            {
                // These branches spawn item instances from random module templates through
                // ItemSpawner, so each module placed on the table is a separate spawned item
                // rather than a fixed identifier.
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_performance_module"));
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_efficiency_module"));
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_quality_module"));
            }
            else if (RNG.Roll(percentage))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_efficiency_module"));
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_efficiency_module"));
            }
            else if (RNG.Roll(percentage))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_quality_module"));
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_quality_module"));
            }
            else if (RNG.Roll(percentage))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_performance_module"));
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_performance_module"));
            }
            else
            {
                // Reached only when all seven rolls fail, so this client always offers at least
                // one item.
                PlayerStore.Instance.AddDirectSellingItemToTable("blue_blood_bag");
            }
        });
        // AddBasicDialog comes before CompleteClientCreation here and in the other factories that
        // call it, so the basic options are in place when creation is finalised.
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Builds a BUY client that looks only for items tagged WEAPON, with a budget drawn between 200
    /// and 300.
    /// </summary>
    public static StoreClient CreateTouristWeaponSouvenirBuyer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "touristWeaponSouvenirBuyer";
        client.displayName = LocHelper.GetLocalizedClientName("name_station_tourist");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitTourist(client);

        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.SetBudget(RNG.GetRandomInt(200, 300));

        List<string> introDialogue = new List<string>
            {
                LocHelper.GetLocalizedDialogue("dialog_tourist_weapon_greet_1"),
                LocHelper.GetLocalizedDialogue("dialog_tourist_weapon_greet_2"),
                LocHelper.GetLocalizedDialogue("dialog_tourist_weapon_greet_3")
            };

        List<string> dealDialogue = new List<string>
            {
                LocHelper.GetLocalizedDialogue("dialog_tourist_weapon_deal_1"),
                LocHelper.GetLocalizedDialogue("dialog_tourist_weapon_deal_2"),
                LocHelper.GetLocalizedDialogue("dialog_tourist_weapon_deal_3"),
                LocHelper.GetLocalizedDialogue("dialog_tourist_weapon_deal_4"),
                LocHelper.GetLocalizedDialogue("dialog_tourist_weapon_deal_5")
            };

        // Three greetings and five deal lines give up to fifteen different two-line openings; the
        // end action does nothing, so the trade itself runs on the buying tags and budget alone.
        client.mainDialogue
           .SetText(client.displayName, introDialogue[RNG.GetRandomInt(0, introDialogue.Count - 1)])
           .NextDialogue()
           .SetText(client.displayName, dealDialogue[RNG.GetRandomInt(0, dealDialogue.Count - 1)])
        .SetEndAction(() =>
        {

        });

        // Tags are added after the dialogue is built but before CompleteClientCreation, so they
        // are set when creation is finalised.
        client.clientBuyingTagList.Add("WEAPON");
        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }


    /// <summary>
    /// Builds a tourist BUY client for cheap goods, budget drawn between 125 and 200, that asks for
    /// several different items rather than one.
    /// </summary>
    public static StoreClient CreateTouristJunkSouvenirBuyer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "touristJunkSouvenirBuyer";
        client.displayName = LocHelper.GetLocalizedClientName("name_station_tourist");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitTourist(client);

        // SetVariety marks the client as wanting a variety of items; the third dialogue line,
        // which is always the same, tells the player so.
        client.SetVariety();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.SetBudget(RNG.GetRandomInt(125, 200));


        List<string> introDialogue = new List<string>
            {
                LocHelper.GetLocalizedDialogue("dialog_tourist_junk_greet_1"),
                LocHelper.GetLocalizedDialogue("dialog_tourist_junk_greet_2"),
                LocHelper.GetLocalizedDialogue("dialog_tourist_junk_greet_3"),
                LocHelper.GetLocalizedDialogue("dialog_tourist_junk_greet_4")
            };

        List<string> dealDialogue = new List<string>
            {
                LocHelper.GetLocalizedDialogue("dialog_tourist_junk_deal_1"),
                LocHelper.GetLocalizedDialogue("dialog_tourist_junk_deal_2"),
                LocHelper.GetLocalizedDialogue("dialog_tourist_junk_deal_3"),
                LocHelper.GetLocalizedDialogue("dialog_tourist_junk_deal_4")
            };


        client.mainDialogue
           .SetText(client.displayName, introDialogue[RNG.GetRandomInt(0, introDialogue.Count - 1)])
           .NextDialogue()
           .SetText(client.displayName, dealDialogue[RNG.GetRandomInt(0, dealDialogue.Count - 1)])
           .NextDialogue()
           .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_tourist_junk_variety"))
        .SetEndAction(() =>
        {
        });
        // Three tags widen what this client accepts; an item carrying any of MATERIAL, MAKESHIFT
        // or JUNK can match, as far as the tag list is checked per tag.
        client.clientBuyingTagList.Add("MATERIAL");
        client.clientBuyingTagList.Add("MAKESHIFT");
        client.clientBuyingTagList.Add("JUNK");
        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }



    /// <summary>
    /// Builds a food-only BUY client whose budget grows with the station day count and which earns
    /// three times the normal trade reputation.
    /// </summary>
    public static StoreClient CreateFoodBankBuyer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "foodBankBuyer";
        client.displayName = LocHelper.GetLocalizedClientName("name_food_bank_supplier");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        // The reputation multiplier of 3 and the cooldown of 6 are set before faction setup runs,
        // so InitLowerLevelCitizen sees them already in place.
        client.tradeReputationMultiplier = 3f;
        client.cooldown = 6;
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        client.clientIntent = StoreClient.ClientIntent.BUY;
        // The budget rises by 2 per day: a draw of 175 on day 10 gives 175 + 20 = 195, and on day
        // 0 it stays within the base 150 to 200 draw.
        int budget = RNG.GetRandomInt(150, 200) + StoreStation.Instance.dayCounter * 2;
        client.SetBudget(budget);

        client.mainDialogue
           .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_food_bank_1"))
           .NextDialogue()
           .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_food_bank_2"))
           .NextDialogue()
           .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_food_bank_3"))
           .NextDialogue()
           .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_food_bank_4"))
        .SetEndAction(() =>
        {
        });

        // Runs each time an item is placed on the counters for this client; only items the player
        // owns get the DiscountSell50 feature, so other items keep their normal price.
        client.onItemAddedToCounters = (item) =>
        {
            // The ownership check keeps the discount off anything that is not the player's own
            // stock.
            if (GeneralHelper.IsItemOwned(item))
            {
                item.AddItemFeature(ItemFeatureList.DiscountSell50());
            }
        };

        // FOOD is the single buying tag, and this factory calls no AddBasicDialog, so the four
        // fixed lines are the whole scripted conversation.
        client.clientBuyingTagList.Add("FOOD");
        client.CompleteClientCreation();
        return client;
    }

  

    /// <summary>
    /// Builds a black-market BUY client with a large budget, drawn between 500 and 750, that looks
    /// for access cards, medical goods and melee weapons.
    /// </summary>
    public static StoreClient CreateCriminalBuyerThief()
    {
        StoreClient client = new StoreClient();
        client.identifier = "criminalBuyerThief";
        client.displayName = LocHelper.GetLocalizedClientName("name_shopping_thief");
        client.spriteName = SpriteDict.GetRandomShadySpriteName();
        StoreClientFactionSetup.InitBlackMarket(client);

        client.clientIntent = StoreClient.ClientIntent.BUY;

        client.SetBudget(RNG.GetRandomInt(500, 750));
        // The three lines are fixed rather than drawn at random, so every client of this kind
        // opens the same way.
        client.mainDialogue
           .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_criminal_thief_1"))
           .NextDialogue()
           .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_criminal_thief_2"))
           .NextDialogue()
           .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_criminal_thief_3"))
        .SetEndAction(() => {
        });

        client.onItemAddedToWeighted = (item) =>
        {
           
        };
        // Three buying tags define everything this client will take; it has no variety flag, so it
        // is not set up to ask for several kinds.
        client.clientBuyingTagList.Add("ACCESS_CARD");
        client.clientBuyingTagList.Add("MEDICAL");
        client.clientBuyingTagList.Add("MELEE_WEAPON");
        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }


    /// <summary>
    /// Builds a black-market mercenary BUY client with a narrow budget, drawn between 600 and 650,
    /// covering armour, medical goods, weapons and both munition tags.
    /// </summary>
    public static StoreClient CreateCriminelMerc()
    {
        StoreClient client = new StoreClient();
        client.identifier = "criminalBuyerMerc";
        client.displayName = LocHelper.GetLocalizedClientName("name_shopping_mercenary");
        client.spriteName = SpriteDict.GetRandomMercSpriteName();
        StoreClientFactionSetup.InitBlackMarket(client);
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.SetBudget(RNG.GetRandomInt(600, 650));

        // Fixed three-line opening, the same for every mercenary, with an end action that does
        // nothing.
        client.mainDialogue
           .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_criminal_merc_1"))
           .NextDialogue()
           .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_criminal_merc_2"))
           .NextDialogue()
           .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_criminal_merc_3"))
        .SetEndAction(() => {
        });

        client.onItemAddedToWeighted = (item) =>
        {
           
        };
        // Both MUNITION and AMMUNITION are listed, so items using either tag match.
        client.clientBuyingTagList.Add("ARMOR");
        client.clientBuyingTagList.Add("MEDICAL");
        client.clientBuyingTagList.Add("WEAPON");
        client.clientBuyingTagList.Add("MUNITION");
        client.clientBuyingTagList.Add("AMMUNITION");

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }


 

    /// <summary>
    /// Builds a DIALOGUE-only client that buys nothing; its end action hands out free goods
    /// depending on market prices, then sends the client away.
    /// </summary>
    public static StoreClient CreateUpperLevelCharity()
    {
        StoreClient client = new StoreClient();
        client.identifier = "upperLevelCharity";
        client.displayName = LocHelper.GetLocalizedClientName("name_upper_level_volunteer");
        client.spriteName = SpriteDict.GetRandomUpperSpriteName();
        StoreClientFactionSetup.InitUpperLevelCitizen(client);
        client.cooldown = 5;


        // With the DIALOGUE intent the whole visit is the two lines and the end action below; no
        // budget or buying tags are set.
        client.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_charity_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_charity_2"))
            .SetEndAction(() =>
            {
                // Each category check is a separate if, not else-if, so several bundles can be
                // given in one visit; a modifier of exactly 66 already counts, since the test is
                // >=.
                if (CommissaryData.GetTotalTypeMarketPriceModifier("FOOD") >= 66)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("galaxy_blend", true);
                    PlayerStore.Instance.AddDirectSellingItemToTable("galaxy_blend", true);
                }

                if (CommissaryData.GetTotalTypeMarketPriceModifier("ENERGY_CELL") >= 66)
                {
                    // Two energy credit items are built through PreBuiltItemHelper with the
                    // amounts 43 and 26 rather than looked up by identifier.
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.EnergyCredit(43), true);
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.EnergyCredit(26), true);
                }

                if (CommissaryData.GetTotalTypeMarketPriceModifier("WEAPON") >= 66)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("tazer", true);
                }

                if (CommissaryData.GetTotalTypeMarketPriceModifier("WATER") >= 66)
                {
                    // Each bottle of water is built separately through WaterPremadeHelper, so the
                    // two bottles are distinct items.
                    PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateHighQualityWater("bottled_water"), true);
                    PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateHighQualityWater("bottled_water"), true);
                }

                if (CommissaryData.GetTotalTypeMarketPriceModifier("MEDICAL") >= 66)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("phagimycin_pill", true);
                    PlayerStore.Instance.AddDirectSellingItemToTable("hemostatic_bandage_item", true);
                    PlayerStore.Instance.AddDirectSellingItemToTable("hemostatic_bandage_item", true);
                    PlayerStore.Instance.AddDirectSellingItemToTable("hemostatic_bandage_item", true);
                }

                // Runs regardless of the price checks above, so an empty front counter adds this
                // bundle on top of any category bundles.
                if (EmporiumEntry.Instance.IsFrontCounterEmpty())
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("galaxy_blend", true);
                    PlayerStore.Instance.AddDirectSellingItemToTable("phagimycin_pill", true);
                    PlayerStore.Instance.AddDirectSellingItemToTable("hemostatic_bandage_item", true);
                }
                // The client leaves with a 1 second argument once the goods are placed; since the
                // intent is DIALOGUE there is no trade step to wait for.
                DialogUIManager.Instance.CurrentClientLeave(1f);
            });
        client.CompleteClientCreation();
        return client;
    }


    


    /// <summary>
    /// Builds the lottery clerk, which both sells and buys, cannot be shot, and gives no
    /// reputation, retail markup or bargaining.
    /// </summary>
    public static StoreClient CreateLotteryRep()
    {
        StoreClient client = new StoreClient();
        client.identifier = "lotteryRep";
        client.nonShootable = true;
        client.displayName = LocHelper.GetLocalizedClientName("name_lottery_representative");
        client.spriteName = SpriteDict.GetClerkSpriteName();
        StoreClientFactionSetup.InitLowerLevelCitizen(client);

        // SELLNBUY lets the clerk sell tickets and also take items tagged LOTTERY_IS_WINNING_TAG,
        // which is the only buying tag it gets.
        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        client.acceptRetailMarkup = false;
        client.tradeReputationMultiplier = 0;
        client.isBargainAvailable = false;
        client.clientBuyingTagList.Add("LOTTERY_IS_WINNING_TAG");
        // Whenever an item with identifier lottery_ticket goes through onItemSold, another ticket
        // is put on the table, so the number on offer stays level.
        client.onItemSold = (item, cost) =>
        {
            if (item.identifier.Equals("lottery_ticket"))
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("lottery_ticket");
            }
        };

        // lotteryMetTime picks the script: 0 gives the eight-line introduction, any other value
        // the short return greeting.
        if (PlayerStore.GetStoreClientData().lotteryMetTime == 0)
        {
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lottery_intro_1")).NextDialogue()
                .SetStartAction(() => {
                    // The count is raised inside the dialogue, not when the client is built, so a
                    // clerk that is created but never spoken to leaves it at 0 and the next clerk
                    // replays the introduction.
                    PlayerStore.GetStoreClientData().lotteryMetTime++;
                })
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lottery_intro_2")).NextDialogue()
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lottery_intro_3")).NextDialogue()
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lottery_intro_4")).NextDialogue()
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lottery_intro_5")).NextDialogue()
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lottery_intro_6")).NextDialogue()
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lottery_intro_7")).NextDialogue()
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lottery_intro_8"))
                .SetEndAction(() =>
                {
                    // The first meeting also adds one lottery_info item, then the same 10 tickets
                    // and 5 scratchers that the return visit gives.
                    PlayerStore.Instance.AddDirectSellingItemToTable("lottery_info", true);
                    for (int i = 0; i < 10; i++)
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("lottery_ticket");
                    }

                    for (int i = 0; i < 5; i++)
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("scratcher");
                    }
                });

        }
        else
        {
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lottery_return_1")).NextDialogue()
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lottery_return_2"))
                .SetEndAction(() => {
                    // Return visits keep raising the count on each finished conversation; only the
                    // zero test reads it, so any value above 0 behaves the same.
                    PlayerStore.GetStoreClientData().lotteryMetTime++;

                    for (int i = 0; i < 10; i++)
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("lottery_ticket");
                    }

                    for (int i = 0; i < 5; i++)
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("scratcher");
                    }
                });
        }
        client.CompleteClientCreation();
        return client;
    }



    /// <summary>
    /// Builds a lower-level BUY client whose wanted item type is decided only when its dialogue
    /// ends, by looking at what the player holds most of by value.
    /// </summary>
    public static StoreClient CreateFlexiBuyer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "lower_level_flexi_buyer";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_level_citizen");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitLowerLevelCitizen(client);
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;

        // The budget rises by 1 per day: a draw of 5 on day 12 gives 90 + 5 + 12 = 107.
        client.SetBudget(90 + RNG.GetRandomInt(0, 20) + StoreStation.Instance.dayCounter);
        client.mainDialogue
           .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_flexi_buyer_1"))
        .SetEndAction(() => {

            // The owned-item list is built at dialogue end, not when the client is created, so it
            // reflects the stock at that moment.
            List<GameItem> list = EmporiumEntry.Instance.GetAllOwnedItems(false, true);
            // Containers and machines are dropped first, so they add to no type total and cannot
            // count towards the variety check below.
            list.RemoveAll(item => item.IsTag("CONTAINER_TAG") || item.IsGameItemType("MACHINE"));

            // Basically first some counting to find what are the player's major holdings

            Dictionary<string, int> typeCount = new Dictionary<string, int>();

            foreach (GameItem item in list)
            {
                // An item carrying several of the four counted types adds its value to each of
                // them, so the totals can add up to more than the stock's worth.
                foreach (string type in item.GetGameItemType())
                {
                    if (type == "MATERIAL" || type == "MEDICAL" || type == "FOOD" || type == "HOUSEHOLD_GOOD")
                    {
                        // The cast truncates each item's unit value before it is summed: values of
                        // 2.9 and 3.9 add up to 5, not 6.8.
                        int value = (int)item.unitValue;
                        if (typeCount.ContainsKey(type))
                        {
                            typeCount[type] = typeCount[type] + value;
                        }
                        else
                        {
                            typeCount[type] = value;
                        }
                    }
                }
            }
            // Convert the dictionary to a list of key-value pairs
            List<KeyValuePair<string, int>> sortedList = new List<KeyValuePair<string, int>>(typeCount);
            // Sorted by total value, highest first; List.Sort does not keep order for equal
            // values, so a tie between two types can be settled either way.
            sortedList.Sort((pair1, pair2) => pair2.Value.CompareTo(pair1.Value));

            string finalType;
            // With no owned item of the four counted types the list is empty and the client falls
            // back to FOOD with its own line instead of the type-naming one.
            if (sortedList.Count > 0)
            {
                finalType = sortedList[0].Key;
                // The buying tag is added after CompleteClientCreation has already run, so this
                // client's wanted type exists only from this point on.
                client.clientBuyingTagList.Add(finalType);
                Dialogue wantDialogue = new Dialogue();
                wantDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_flexi_buyer_type", TypeHelper.GetTypeDisplayName(finalType)));
                // A new Dialogue is started rather than adding to mainDialogue, since the main
                // dialogue has already ended when this code runs.
                DialogUIManager.Instance.StartDialogue(wantDialogue, true);
            }
            else
            {
                finalType = "FOOD";
                client.clientBuyingTagList.Add(finalType);
                Dialogue wantDialogue = new Dialogue();
                wantDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_flexi_buyer_food"));
                DialogUIManager.Instance.StartDialogue(wantDialogue, true);

            }

            // If the roll passes, the client is set to want variety, but only when the player
            // holds at least four distinct identifiers of the chosen type; otherwise it keeps
            // asking for the single type.
            if (RNG.Roll(66))
            {
                HashSet<string> idSet = new HashSet<string>();
                foreach (var item in list)
                {
                    if (item.IsGameItemType(finalType))
                    {
                        // A HashSet counts distinct identifiers, so ten copies of one item count
                        // as 1 towards the threshold of 4.
                        idSet.Add(item.identifier);
                    }

                }

                if (idSet.Count >= 4)
                {
                    client.SetVariety();
                }
            }
        });

        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }
}
