/*
 * Builds the store's customers: each static factory fills a new StoreClient with an identifier,
 * localized name, sprite, faction, budget, intent (buy, sell or both), a chained main dialogue and
 * the tags or ids it will buy, then finishes with CompleteClientCreation. Budgets mostly come from
 * a random roll plus a bonus that grows with StoreStation's day counter, and the dialogue text is
 * built after the budget so lines can quote it. Selling clients put their goods on the table
 * through PlayerStore.Instance inside the end action of their last dialogue line, so the stock
 * appears only when that conversation ends. The inventor gets a separate stock routine, a price
 * hook for items added to its offer, and a map-location price modifier. A few helpers pick a
 * client pool by faction and a storage-kit chance from network upgrades.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class StoreClientList
{
    /// <summary>
    /// Identifier given to the luxury visitor variant built by CreateDiscerningShopper; public so
    /// other code can recognise that client by id.
    /// </summary>
    public const string DISCERNING_SHOPPER_ID = "ulDiscerningShopper";
    /// <summary>
    /// Key read from the current map location's modifiers to shift the inventor's shop prices; see
    /// GetInventorShopPriceChange.
    /// </summary>
    public const string MODIFIER_INVENTOR_SELL_PRICE = "inventor_sell_price";
    /// <summary>
    /// Percent chances returned by GetStorageKitChance, one per upgrade level; the base value is
    /// also the roll used for the junker's extra electronic part.
    /// </summary>
    public const int STORAGE_KIT_CHANCE_BASE = 15;
    public const int STORAGE_KIT_CHANCE_JACKSON1 = 45;
    public const int STORAGE_KIT_CHANCE_JACKSON2 = 75;
    public const int STORAGE_COORDINATOR_AFTER_DAY = 14;
    /// <summary>
    /// Stock day threshold compared with "&gt;=", so hoppers first appear on day 21 itself.
    /// </summary>
    public const int HOPPER_AFTER_DAY = 21;
    public const int STORAGE_COORDINATOR_CHANCE = 40;

    /// <summary>
    /// Linear search that returns the first faction pool whose factionId equals the argument,
    /// falling back to generalPool when none matches; a null argument never matches, because
    /// string.Equals(null) is false, so it also gets the general pool.
    /// </summary>
    public static RandomClientPool GetRandomClientPool(string factionId)
    {
        foreach (var pool in factionPools)
        {
            if (pool.factionId.Equals(factionId))
            {
                return pool;
            }
        }

        return StoreClientList.generalPool;
    }

    /// <summary>
    /// Basic buy-only client that wants FOOD; the budget is drawn from a range and grows by two per
    /// in-game day, e.g. a roll of 40 on day 10 gives 40 + 20 = 60.
    /// </summary>
    public static StoreClient CreateSpacerClientFood()
    {
        var result = new StoreClient();
        result.identifier = "spacerFood";
        result.displayName = LocHelper.GetLocalizedClientName("name_spacer");
        result.spriteName = SpriteDict.GetRandomScavSpriteName();

        result.clientFaction = "FACTION_LOWER_LEVEL";

        result.useClientBudget = true;
        // Budget must be set before the dialogue is built, because the second line formats the
        // value returned by GetBudget into its text.
        int randomNumber = RNG.GetRandomInt(35, 50) + StoreStation.GetDayCounter() * 2;
        result.SetBudget(randomNumber);
        result.clientIntent = StoreClient.ClientIntent.BUY;
        // Hands the client the basic rule for whether it can expose a feature; this factory is one
        // of the few shown that sets it.
        result.canClientExposeFeature = ClientCanExposeFunc.BasicClientExposeCapacity;

        result.mainDialogue
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_food_1"))
            .NextDialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_food_2", result.GetBudget()))
            .SetEndAction(delegate () { });

        result.clientBuyingTagList.Add("FOOD");
        result.AddBasicDialog();
        result.CompleteClientCreation(false);
        return result;
    }

    /// <summary>
    /// Same food spacer with one fixed sprite in place of the random scavenger sprite; everything
    /// else, including budget and dialogue, comes from CreateSpacerClientFood.
    /// </summary>
    public static StoreClient CreateTrailerSpacerFoodClient()
    {
        StoreClient result = CreateSpacerClientFood();
        result.spriteName = "trailer_scav5";
        return result;
    }

    /// <summary>
    /// Upper-level buyer for SUBSTANCE items with a high budget: a roll from 250 to 300 plus two
    /// per day, e.g. 260 on day 5 becomes 270.
    /// </summary>
    public static StoreClient CreateUpperLowerVisitor()
    {
        var result = new StoreClient();
        result.identifier = "upperLowerVisitor";
        result.displayName = LocHelper.GetLocalizedClientName("name_upper_level_visitor");
        result.spriteName = SpriteDict.GetRandomUpperSpriteName();

        result.clientFaction = "FACTION_UPPER_LEVEL";

        result.SetBudget(RNG.GetRandomInt(250, 300) + StoreStation.GetDayCounter() * 2);
        result.clientIntent = StoreClient.ClientIntent.BUY;


        result.mainDialogue
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_lower_visitor_1"))
            .NextDialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_lower_visitor_2"))
            .NextDialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_lower_visitor_3"))
            .SetEndAction(delegate () { });
        result.clientBuyingTagList.Add("SUBSTANCE");
        result.AddBasicDialog();
        result.CompleteClientCreation(false);

        return result;
    }

    /// <summary>
    /// Luxury-item version of the upper-level visitor; same budget formula and faction, only the
    /// dialogue keys and the LUXURY_ITEM tag differ.
    /// </summary>
    public static StoreClient CreateUpperLowerVisitorLuxury()
    {
        var result = new StoreClient();
        result.identifier = "upperLowerVisitorLuxury";
        result.displayName = LocHelper.GetLocalizedClientName("name_upper_level_visitor");

        result.clientFaction = "FACTION_UPPER_LEVEL";

        result.spriteName = SpriteDict.GetRandomUpperSpriteName();
        result.SetBudget(RNG.GetRandomInt(250, 300) + StoreStation.GetDayCounter() * 2);
        result.clientIntent = StoreClient.ClientIntent.BUY;

        result.mainDialogue
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_lower_visitor_luxury_1"))
            .NextDialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_upper_lower_visitor_luxury_2"))
            .SetEndAction(delegate () { });
        result.clientBuyingTagList.Add("LUXURY_ITEM");

        result.AddBasicDialog();
        result.CompleteClientCreation(false);

        return result;
    }

    /// <summary>
    /// Starts from a complete luxury visitor and overrides fields on it, replacing the budget with
    /// 750 plus a 0 to 250 roll plus one per day (day 20 with a roll of 100 gives 870).
    /// </summary>
    public static StoreClient CreateDiscerningShopper()
    {
        var result = CreateUpperLowerVisitorLuxury();
        result.identifier = DISCERNING_SHOPPER_ID;
        result.SetBudget(750 + RNG.GetRandomInt(0, 250) + StoreStation.GetDayCounter());
        // Cooldown of 5 counted from arrival; attractedType points the client at LUXURY_ITEM
        // stock.
        result.cooldown = 5;
        result.cooldownStartsOnArrival = true;
        result.attractedType = "LUXURY_ITEM";
        return result;
    }

    /// <summary>
    /// Black-market buyer whose budget is a plain 150 to 250 roll with no day bonus; it accepts
    /// items tagged either POISON or CHEMICAL_SUPPLIES.
    /// </summary>
    public static StoreClient CreatePoisonBuyer()
    {
        var result = new StoreClient();
        result.identifier = "poisonBuyer";
        result.displayName = LocHelper.GetLocalizedClientName("name_shady_buyer");
        result.spriteName = SpriteDict.GetRandomShadySpriteName();

        result.clientFaction = "FACTION_BLACK_MARKET";

        result.SetBudget(RNG.GetRandomInt(150, 250));
        result.clientIntent = StoreClient.ClientIntent.BUY;
        result.mainDialogue
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_poison_buyer_1"))
            .NextDialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_poison_buyer_2"))
            .SetEndAction(delegate () { });
        result.clientBuyingTagList.Add("POISON");
        result.clientBuyingTagList.Add("CHEMICAL_SUPPLIES");

        result.AddBasicDialog();
        result.CompleteClientCreation(false);

        return result;
    }

    /// <summary>
    /// FOOD buyer flagged for variety through SetVariety, with a larger base roll (100 to 120) than
    /// the plain food spacer, plus two per day.
    /// </summary>
    public static StoreClient CreateSpacerClientFoodVariety()
    {
        var result = new StoreClient();
        result.identifier = "spacerFoodVariety";
        result.displayName = LocHelper.GetLocalizedClientName("name_spacer");
        result.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();

        result.clientFaction = "FACTION_LOWER_LEVEL";

        // Set before the dialogue so the second line can quote GetBudget.
        result.SetBudget(RNG.GetRandomInt(100, 120) + StoreStation.GetDayCounter() * 2);
        result.clientIntent = StoreClient.ClientIntent.BUY;
        result.mainDialogue
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_food_variety_1"))
            .NextDialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_food_variety_2", result.GetBudget()))
            .NextDialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_food_variety_3"))
            .SetEndAction(delegate () { });
        result.clientBuyingTagList.Add("FOOD");
        result.SetVariety();
        result.AddBasicDialog();
        result.CompleteClientCreation(false);

        return result;
    }

    /// <summary>
    /// Household-goods buyer with variety enabled; budget is a 50 to 85 roll plus two per day, set
    /// before the dialogue that quotes it.
    /// </summary>
    public static StoreClient CreateSpacerClientAmenityVariety()
    {
        var result = new StoreClient();
        result.identifier = "spacerAmenityVariety";
        result.displayName = LocHelper.GetLocalizedClientName("name_spacer");
        result.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();

        result.clientFaction = "FACTION_LOWER_LEVEL";

        result.SetBudget(RNG.GetRandomInt(50, 85) + StoreStation.GetDayCounter() * 2);
        result.clientIntent = StoreClient.ClientIntent.BUY;
        result.SetVariety();
        result.mainDialogue
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_amenity_1"))
            .NextDialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_amenity_2", result.GetBudget()))
            .NextDialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_amenity_3"))
            .SetEndAction(delegate () { });
        result.clientBuyingTagList.Add("HOUSEHOLD_GOOD");

        result.AddBasicDialog();
        result.CompleteClientCreation(false);

        return result;
    }

    /// <summary>
    /// Scavenger who both sells and buys: it takes SUBSTANCE items and, when its main dialogue
    /// ends, lays out a batch of salvage parts at a wholesale discount of -15.
    /// </summary>
    public static StoreClient CreateJunker()
    {
        var result = new StoreClient();
        result.identifier = "junker";
        result.displayName = LocHelper.GetLocalizedClientName("name_junker");
        result.spriteName = SpriteDict.GetRandomScavSpriteName();
        // InitScav runs before intent, tags and budget are assigned here, so any of those it sets
        // are overwritten by the lines below.
        StoreClientFactionSetup.InitScav(result);
        result.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        result.clientBuyingTagList.Add("SUBSTANCE");
        result.isOfferWholesale = true;
        result.wholesaleDiscount = -15;
        // Budget base is 50 plus one per day, e.g. 62 on day 12; the second argument is passed
        // through to SetClientBudget as given.
        result.SetClientBudget(50 + StoreStation.GetDayCounter(), 25);

        result.mainDialogue
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_junker_1"))
            .NextDialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_junker_2"))
            .NextDialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_junker_3"))
            .SetEndAction(delegate ()
            {
                // Stock is rolled each time the end action runs: 3 scrap plus a 50% fourth, 1
                // electronic plus a 15% second, 2 nuts, 2 or 3 wire and 2 or 3 plastic, so 10 to
                // 14 items before any wine.
                for (int i = 0; i < 3; i++)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
                }

                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
                }

                PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic");
                // Uses the base storage-kit percentage as the roll for the extra electronic part,
                // not GetStorageKitChance, so upgrades do not change it.
                if (RNG.Roll(STORAGE_KIT_CHANCE_BASE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic");
                }

                PlayerStore.Instance.AddDirectSellingItemToTable("nuts_metal");
                PlayerStore.Instance.AddDirectSellingItemToTable("nuts_metal");
                PlayerStore.Instance.AddDirectSellingItemToTable("wire");
                PlayerStore.Instance.AddDirectSellingItemToTable("wire");
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("wire");
                }

                PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic");
                PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic");
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic");
                }

                // Once the winemaker upgrade is unlocked, three independent 50% rolls add between
                // zero and three wine bottles.
                if (NetworkUpgrade.IsWinemakerUnlocked())
                {
                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("wine_bottle");
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("wine_bottle");
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("wine_bottle");
                    }
                }
            });

        // Separate one-line dialogues for a wrong or right item placed while it sells, for repeat
        // visits, and for an accepted deal.
        result.placedWrongItemWhenSellingToDialogue = new Dialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_junker_wrong_item"));

        result.placeRightItemWhenSellingToDialogue = new Dialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_junker_right_item"));

        result.repeatDialogue = new Dialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_junker_repeat"));

        result.acceptDealDialogue = new Dialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_junker_accept"));

        result.AddBasicDialog();
        result.CompleteClientCreation(false);

        return result;
    }

    /// <summary>
    /// Sell-only junker variant: it places a fixed set of six parts when its three-line dialogue
    /// ends and nothing is rolled.
    /// </summary>
    public static StoreClient CreateJunkerSellOnly()
    {
        StoreClient result = new StoreClient();
        result.identifier = "junker2";
        result.displayName = LocHelper.GetLocalizedClientName("name_junker");
        result.spriteName = SpriteDict.GetRandomScavSpriteName();
        result.clientFaction = "FACTION_LOWER_LEVEL";
        result.clientIntent = StoreClient.ClientIntent.SELL;
        result.clientBuyingTagList.Add("SUBSTANCE");
        // Wholesale mode and the -33 discount are only switched on inside the end action, so they
        // take effect once the introduction has finished, just before the items are placed.
        result.mainDialogue.SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_junker_sell_1"))
            .NextDialogue().SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_junker_sell_2"))
            .NextDialogue().SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_junker_sell_3"))
            .SetEndAction(delegate ()
            {
                result.isOfferWholesale = true;
                result.wholesaleDiscount = -33;
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
                PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic");
                PlayerStore.Instance.AddDirectSellingItemToTable("wire");
                PlayerStore.Instance.AddDirectSellingItemToTable("wire");
                // Marks the client introduced after the stock is on the table.
                result.OnIntroduced();
            });
        result.AddBasicDialog();
        // The accept dialogue's start action notifies the tutorial manager that a wholesale
        // customer bought, so accepting this client's deal drives that tutorial step.
        result.acceptDealDialogue = new Dialogue().SetText(result.displayName,
                LocHelper.GetLocalizedDialogue("dialog_junker_sell_accept"))
            .SetStartAction(delegate () { TutorialUIManager.Instance.OnWholesaleCustomerBought(); })
            .SetEndAction(delegate () { });

        result.CompleteClientCreation(false);
        return result;
    }

    /// <summary>
    /// Farmer who sells produce at a wholesale discount of -15 and buys SEED items with a budget of
    /// 80 to 150 that does not grow with the day.
    /// </summary>
    public static StoreClient CreateFarmerClientStandard()
    {
        var result = new StoreClient();
        result.identifier = "farmer_standard";
        result.displayName = LocHelper.GetLocalizedClientName("name_hydroponic_farmer");
        result.spriteName = SpriteDict.GetRandomFarmerSpriteName();

        result.clientFaction = "FACTION_LOWER_LEVEL";

        result.SetWholesale(-15);
        result.SetBudget(RNG.GetRandomInt(80, 150));
        result.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        List<string> greetings = new List<string>
        {
            LocHelper.GetLocalizedDialogue("dialog_farmer_greet_1"),
            LocHelper.GetLocalizedDialogue("dialog_farmer_greet_2"),
            LocHelper.GetLocalizedDialogue("dialog_farmer_greet_3"),
            LocHelper.GetLocalizedDialogue("dialog_farmer_greet_4"),
            LocHelper.GetLocalizedDialogue("dialog_farmer_greet_5")
        };
        List<string> harvests = new List<string>
        {
            LocHelper.GetLocalizedDialogue("dialog_farmer_harvest_1"),
            LocHelper.GetLocalizedDialogue("dialog_farmer_harvest_2"),
            LocHelper.GetLocalizedDialogue("dialog_farmer_harvest_3"),
            LocHelper.GetLocalizedDialogue("dialog_farmer_harvest_4"),
            LocHelper.GetLocalizedDialogue("dialog_farmer_harvest_5")
        };
        // Greeting and harvest lines are each picked at random from five; the exclusive upper
        // bound of Count keeps the index inside the list.
        result.mainDialogue
            .SetText(result.displayName, greetings[RNG.GetRandomIntExculsive(0, greetings.Count)])
            .NextDialogue()
            .SetText(result.displayName, harvests[RNG.GetRandomIntExculsive(0, harvests.Count)])
            .NextDialogue()
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_farmer_seed"))
            .SetEndAction(delegate ()
            {
                // With the winemaker upgrade the farmer brings 5 or 6 wine berries and 4 or 5
                // nutrifruit, then returns early so the plain 5 to 9 nutrifruit batch below is
                // skipped.
                if (NetworkUpgrade.IsWinemakerUnlocked())
                {
                    int randomWineCrates = RNG.GetRandomInt(5, 6);
                    for (int i = 0; i < randomWineCrates; i++)
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("wine_berry");
                    }

                    int randomNutriCrates = RNG.GetRandomInt(4, 5);
                    for (int i = 0; i < randomNutriCrates; i++)
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
                    }

                    return;
                }

                int randomCrates = RNG.GetRandomInt(5, 9);
                for (int i = 0; i < randomCrates; i++)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
                }
            });
        // The accept line is drawn from a shared pool of generic acceptance strings, not a
        // farmer-specific key.
        result.acceptDealDialogue = new Dialogue()
            .SetText(result.displayName, StoreClientDialogList.GetRandomDialogAcceptedString());

        result.clientBuyingTagList.Add("SEED");

        result.AddBasicDialog();
        result.CompleteClientCreation(false);
        return result;
    }

    /// <summary>
    /// Scavenger selling stamps: one stamp always, a second on a 50% roll, and extra 50% rolls
    /// unlocked on day 20 and day 50, so from day 50 there can be up to four.
    /// </summary>
    public static StoreClient CreateStampSeller()
    {
        var result = new StoreClient();
        result.identifier = "scavStamp";
        result.displayName = LocHelper.GetLocalizedClientName("name_scav");
        result.spriteName = SpriteDict.GetRandomScavSpriteName();

        result.clientFaction = "FACTION_LOWER_LEVEL";

        // InitScav is called after the faction is assigned, so whatever it sets replaces the
        // values above.
        StoreClientFactionSetup.InitScav(result);
        result.clientIntent = StoreClient.ClientIntent.SELL;
        result.mainDialogue
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_stamp_seller_1"))
            .SetEndAction(delegate ()
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRandomStamp());
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRandomStamp());
                }

                if (StoreStation.GetDayCounter() >= 20)
                {
                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRandomStamp());
                    }
                }

                if (StoreStation.GetDayCounter() >= 50)
                {
                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRandomStamp());
                    }
                }
            });
        result.AddBasicDialog();
        result.CompleteClientCreation(false);
        return result;
    }

    /// <summary>
    /// Builds the inventor, who both sells and buys, cannot be bargained with or shot, and buys
    /// MATERIAL items plus two specific corrupt or ruined system modules.
    /// </summary>
    public static StoreClient CreateInventor()
    {
        var result = new StoreClient();
        result.identifier = "inventor";
        result.displayName = LocHelper.GetLocalizedClientName("name_dr._jackson");
        result.spriteName = SpriteDict.GetInventorSpriteName();

        result.clientFaction = "FACTION_LOWER_LEVEL";

        result.isBargainAvailable = false;
        result.nonShootable = true;
        // Budget is 50 plus two per day plus ten per investment bonus point, e.g. day 10 with a
        // bonus of 3 gives 50 + 20 + 30 = 100; budgetConversionRate is then set to 100.
        result.SetBudget(50 + ((StoreStation.Instance.dayCounter)*2) + StoreClientData.GetDrJacksonInvestmentBonus()*10);
        result.budgetConversionRate = 100;
        result.clientIntent = StoreClient.ClientIntent.SELLNBUY;

        List<string> greetings = new List<string>
        {
            LocHelper.GetLocalizedDialogue("dialog_inventor_greet_1"),
            LocHelper.GetLocalizedDialogue("dialog_inventor_greet_2"),
            LocHelper.GetLocalizedDialogue("dialog_inventor_greet_3"),
            LocHelper.GetLocalizedDialogue("dialog_inventor_greet_4"),
            LocHelper.GetLocalizedDialogue("dialog_inventor_greet_5")
        };
        List<string> offers = new List<string>
        {
            LocHelper.GetLocalizedDialogue("dialog_inventor_offer_1"),
            LocHelper.GetLocalizedDialogue("dialog_inventor_offer_2"),
            LocHelper.GetLocalizedDialogue("dialog_inventor_offer_3"),
            LocHelper.GetLocalizedDialogue("dialog_inventor_offer_4"),
            LocHelper.GetLocalizedDialogue("dialog_inventor_offer_5")
        };
        // The inventor's stock is placed from the start action of the first line, so it is on the
        // table as the conversation opens rather than when it ends.
        result.mainDialogue
            .SetText(result.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_back")).SetStartAction(
                delegate ()
                {
                    PlaceInventorInventory(true);
                })
            .NextDialogue()
            .SetText(result.displayName, greetings[RNG.GetRandomInt(0, greetings.Count - 1)])
            .NextDialogue()
            .SetText(result.displayName, offers[RNG.GetRandomInt(0, offers.Count - 1)]);
        result.clientBuyingTagList.Add("MATERIAL");
        result.clientBuyingIdList.Add("system_module_corrupt");
        result.clientBuyingIdList.Add("system_module_ruined");

        // Runs for each item added to the inventor's weighted offer; items the player already owns
        // are left unchanged, the rest get pricing features stacked in turn.
        result.onItemAddedToWeighted = delegate (GameItem item)
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                // The markup feature is added only when the list returns one; the null check
                // guards against the call returning null.
                var itemFeature = ItemFeatureList.InventorMarkup();
                if (itemFeature != null)
                {
                    item.AddItemFeature(itemFeature);
                }

                // An extra 15% buy discount applies while the LLPILLAR reputation perk is
                // unlocked.
                if (StoreReputation.IsPerkUnlocked("LLPILLAR"))
                {
                    item.AddItemFeature(ItemFeatureList.DiscountBuy15());
                }

                // Location price shift is rounded to a whole number and becomes a feature only if
                // the list returns one for that value.
                var itemFeature2 = ItemFeatureList.InventorEventPrice(Mathf.RoundToInt(GetInventorShopPriceChange()));
                if (itemFeature2 != null)
                {
                    item.AddItemFeature(itemFeature2);
                }
            }
        };
        result.CompleteClientCreation(false);
        return result;
    }

    /// <summary>
    /// Places the inventor's fixed stock, then spawned random modules, between an early and a late
    /// mod hook that both receive the same owned-items list fetched at the start.
    /// </summary>
    public static void PlaceInventorSpecialStock()
    {
        var items = EmporiumEntry.Instance.GetAllOwnedItems(false, true);

        // Mod hooks and the reactor offer all work on the owned-items list fetched above, which is
        // read once before any stock is placed.
        ModHook.FireOnPlaceInventorInventoryItemEarly(items);

        ReactorHelper.TryOfferStockReactor(items);

        PlayerStore.Instance.AddDirectSellingItemToTable("machine_bay_ext");
        PlayerStore.Instance.AddDirectSellingItemToTable("storage_bay_large");
        PlayerStore.Instance.AddDirectSellingItemToTable("energy_credit_breeder");
        PlayerStore.Instance.AddDirectSellingItemToTable("energy_credit_breeder");
        PlayerStore.Instance.AddDirectSellingItemToTable("energy_credit_dis");
        PlayerStore.Instance.AddDirectSellingItemToTable("energy_credit_dis");
        // Number of current converters depends on CurrentConverterHelper and is re-read on each
        // loop check.
        for (int i = 0; i < CurrentConverterHelper.GetJacksonStockCount(); i++)
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("current_converter");
        }

        // From day 21 on, two intake and two outlet hoppers are spawned and added.
        if (StoreStation.GetDayCounter() >= HOPPER_AFTER_DAY)
        {
            for (int i = 0; i < 2; i++)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("intake_hopper"));
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("outlet_hopper"));
            }
        }

        PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_cmd");
        PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_eng");
        PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_med");
        PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_sec");
        PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_ser");
        PlayerStore.Instance.AddDirectSellingItemToTable("module_bay_expansion_kit");
        PlayerStore.Instance.AddDirectSellingItemToTable("module_bay_expansion_kit");
        PlayerStore.Instance.AddDirectSellingItemToTable("module_extractor_advanced");
        PlayerStore.Instance.AddDirectSellingItemToTable("advanced_flux_agent");
        PlayerStore.Instance.AddDirectSellingItemToTable("turbo_booster_adv");
        PlayerStore.Instance.AddDirectSellingItemToTable("turbo_booster_adv");

        // Each of the seven random module or node kinds below is spawned five times, adding 35
        // freshly spawned items per call.
        int number = 5;
        for (var i = 0; i < number; i++)
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_node"));
        }

        for (var i = 0; i < number; i++)
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(
                ItemSpawner.Spawn("random_performance_module"));
        }

        for (var i = 0; i < number; i++)
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(
                ItemSpawner.Spawn("random_efficiency_module"));
        }

        for (var i = 0; i < number; i++)
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(
                ItemSpawner.Spawn("random_quality_module"));
        }

        for (var i = 0; i < number; i++)
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(
                ItemSpawner.Spawn("random_overclock_module"));
        }

        for (var i = 0; i < number; i++)
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_eco_module"));
        }

        for (var i = 0; i < number; i++)
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(
                ItemSpawner.Spawn("random_fineness_module"));
        }

        // Late hook runs after all stock is on the table, so mods can react to the full placement.
        ModHook.FireOnPlaceInventorInventoryItemLate(items);
    }

    /// <summary>
    /// Returns the modifier from the current map location only when the map UI and its current
    /// entry exist and that entry's Id is "dr_jackson"; any missing piece or other location gives
    /// 0.
    /// </summary>
    private static float GetInventorShopPriceChange()
    {
        if (MapUIManager.Instance == null || MapUIManager.Instance.Current == null ||
            MapUIManager.Instance.Current.Id != "dr_jackson")
        {
            return 0f;
        }

        var modifier = MapUIManager.Instance.Current.GetModifier(MODIFIER_INVENTOR_SELL_PRICE);

        return modifier;
    }

    /// <summary>
    /// Higher upgrade is checked first, so with both unlocked the result is 75, with only the first
    /// 45, and otherwise 15.
    /// </summary>
    public static int GetStorageKitChance()
    {
        if (NetworkUpgrade.IsJackson2Unlocked())
        {
            return STORAGE_KIT_CHANCE_JACKSON2;
        }

        if (NetworkUpgrade.IsJackson1Unlocked())
        {
            return STORAGE_KIT_CHANCE_JACKSON1;
        }

        return STORAGE_KIT_CHANCE_BASE;
    }
}
