/*
 * Builds the store's minor clients: the game-side state is a list of ids not yet shown and a
 * dictionary from each id to a factory, both stored on the PlayerStore singleton.
 * InitMinorClientList fills both, and CreateClientFromId later looks an id up and invokes its
 * factory; before that first call, or if an id is missing, it logs a warning and returns null.
 * Each factory builds a new StoreClient and sets its name, faction, sprite, trade intent and
 * budget or wholesale, then a chained main dialogue. That dialogue's end action may put goods on
 * the table. Each factory then sets what the client buys or accepts and calls
 * CompleteClientCreation near the end. Three clients share one water-acceptance pattern, and the
 * waste manager's dialogue choices pay the player through TakeNuclearWaste.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds only static members and one constant. Every piece of mutable state it reads or writes
/// lives on PlayerStore.Instance, so that singleton must exist before any method here is called.
/// </summary>
public class StoreClientListMinor
{
    /// <summary>
    /// Cash paid per barrel actually placed in TakeNuclearWaste. The same constant is also the
    /// budget of the wounded man and the sick lower-levels citizen, so changing the fee changes
    /// those two budgets as well.
    /// </summary>
    private const int NUCLEAR_WASTE_FEE_PER_BARREL = 100;
    
    /// <summary>
    /// Replaces both the unseen id list and the factory dictionary with new instances. A second
    /// call discards any ids already removed from the old list and makes all 21 listed ids unseen
    /// again.
    /// </summary>
    public static void InitMinorClientList()
    {
        // Every id here is also a key in unseenMinorDict; without that key CreateClientFromId
        // would return null for it. The dictionary additionally maps upperLevelServantHoboParty,
        // which this list leaves out, so that client is only built when something asks for it by
        // id.
        PlayerStore.Instance.unseenMinorClient = new List<string>
        {
            "stationEngineerMinor",
            "minerMinor",
            "nurseMinor",
            "scavWaterMinor",
            "scavHaul",
            "patrolOfficer",
            "woundedMan",
            "upperLevelVisitorMinor",
            "minorMerc",
            "annoyedEngineer",
            "salvagePilot",
            "sickLowers",
            "lowerLevelElder",
            "oldScav1",
            "nurseMinor2",
            "lover",
            "farmerMinor",
            "lotteryWinnerMinor",
            "peatMinorClient",
            "conspiracyMinor",
            "radioactiveWasteCustomer"
        };
        
        // Rebuilding the dictionary here keeps the list and the dictionary created together, so a
        // listed id never lacks its factory after this method runs.
        InitUnseenMinorDict();
    }
    
    /// <summary>
    /// Stores method groups rather than built clients. A client is only constructed when its
    /// delegate is invoked, so each lookup produces a fresh instance with its own random sprite and
    /// budget.
    /// </summary>
    public static void InitUnseenMinorDict()
    {
        // A collection initializer calls Add for each entry, so a repeated key here would throw
        // ArgumentException the moment this dictionary is built.
        PlayerStore.Instance.unseenMinorDict = new Dictionary<string, Func<StoreClient>>()
        {
            {
                "stationEngineerMinor", CreateStationEngineer
            },
            {
                "minerMinor", CreateMinerMinor
            },
            {
                "nurseMinor", CreateNurse1
            },
            {
                "scavWaterMinor", CreateScavWater
            },
            {
                "scavHaul", CreateScavHaul
            },
            {
                "patrolOfficer", CreatePatrolOfficer
            },
            {
                "woundedMan", CreateWounded
            },
            {
                "upperLevelVisitorMinor", CreateUpperLevelVisitor
            },
            {
                "minorMerc", CreateMinorMerc
            },
            {
                "annoyedEngineer", CreateAnnoyedEngineer
            },
            {
                "salvagePilot", CreateSalvagePilot
            },
            {
                "sickLowers", CreateSickLowers
            },
            {
                "lowerLevelElder", CreateLowerLevelElder
            },
            {
                "oldScav1", CreateOldScav
            },
            {
                "nurseMinor2", CreateNurse2
            },
            {
                "lover", CreateLover
            },
            {
                "farmerMinor", CreateFarmerMinor
            },
            {
                "lotteryWinnerMinor", CreateLotteryWinner
            },
            {
                "peatMinorClient", CreatePeatClient
            },
            {
                "conspiracyMinor", CreateConspiracyClient
            },
            {
                "upperLevelServantHoboParty", CreateUpperLevelServant
            },
            {
                "radioactiveWasteCustomer", CreateRadioactiveWasteCustomer
            }
        };
    }
    
    /// <summary>
    /// Returns a newly built client for a known id, for example "lover" runs CreateLover. It logs a
    /// warning and returns null when the dictionary is unset, the id is absent, or the stored
    /// factory is null, so callers must check for null. A null id makes ContainsKey throw
    /// ArgumentNullException before the warning is reached.
    /// </summary>
    public static StoreClient CreateClientFromId(string id)
    {
        // The three checks short-circuit left to right, so the key is known to exist before the
        // indexer reads it and no KeyNotFoundException can occur.
        if (PlayerStore.Instance.unseenMinorDict != null && 
            PlayerStore.Instance.unseenMinorDict.ContainsKey(id) && 
            PlayerStore.Instance.unseenMinorDict[id] != null)
        {
            // Invoking the delegate runs the factory again, so two calls with the same id give two
            // separate clients.
            return PlayerStore.Instance.unseenMinorDict[id]();
        }
        
        Debug.Log("Warning: Possible Error in Minor Client Generation");
        return null;
    }
    
    /// <summary>
    /// Lower-level buyer of materials, modules, nodes and tools. It has a seven-line introduction
    /// whose end action does nothing.
    /// </summary>
    public static StoreClient CreateStationEngineer()
    {
        var client = new StoreClient();
        client.identifier = "stationEngineerMinor";
        client.displayName = LocHelper.GetLocalizedClientName("name_station_engineer");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomEngSpriteName();
        // The budget is 250 plus RNG.GetRandomInt(0, 250), rolled once per creation. Whether the
        // top value of 500 can occur depends on RNG's upper bound.
        client.SetBudget(250 + RNG.GetRandomInt(0, 250));
        client.clientIntent = StoreClient.ClientIntent.BUY;
        
        // The chain is read line by line: each NextDialogue moves on to the following line,
        // SetText fills it with the speaker and localized text, and SetEndAction attaches to the
        // line the chain is on at that point.
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_engineer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_engineer_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_engineer_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_engineer_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_engineer_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_engineer_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_engineer_7"))
            .SetEndAction(() => { });
        
        // These four tags together decide which item categories this client will buy; it lists no
        // exact item ids.
        client.clientBuyingTagList.Add("MATERIAL");
        client.clientBuyingTagList.Add("MODULE");
        client.clientBuyingTagList.Add("NODE");
        client.clientBuyingTagList.Add("TOOL");
        
        // AddBasicDialog comes first, then CompleteClientCreation runs after every field and list
        // is set. The other factories use the same finishing order.
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A low-budget buyer of narcotics: 100 plus RNG.GetRandomInt(0, 25), so roughly 100 to 125
    /// depending on RNG's bound.
    /// </summary>
    public static StoreClient CreateMinerMinor()
    {
        var client = new StoreClient();
        client.identifier = "minerMinor";
        client.displayName = LocHelper.GetLocalizedClientName("name_miner");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomMinerSpriteName();
        client.SetBudget(100 + RNG.GetRandomInt(0, 25));
        client.clientIntent = StoreClient.ClientIntent.BUY;
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_miner_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_miner_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_miner_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_miner_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_miner_5"))
            .SetEndAction(() => { });
        
        client.clientBuyingTagList.Add("NARCOTIC");
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A seller with no budget and a wholesale discount of -33, set through the isOfferWholesale
    /// and wholesaleDiscount fields rather than SetWholesale. Its goods only reach the table when
    /// the main dialogue's end action runs.
    /// </summary>
    public static StoreClient CreateNurse1()
    {
        var client = new StoreClient();
        client.identifier = "nurseMinor";
        client.displayName = LocHelper.GetLocalizedClientName("name_mid_level_nurse");
        client.spriteName = SpriteDict.GetRandomScientistSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELL;
        client.isOfferWholesale = true;
        client.wholesaleDiscount = -33;
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_nurse1_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_nurse1_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_nurse1_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_nurse1_4"))
            .SetEndAction(() =>
            {
                // The flag is read inside the end action, so it reflects isStolenItemIntroduced at
                // the moment the dialogue finishes, not when the client was built.
                bool isStolen = false;
                if (PlayerStore.Instance.isStolenItemIntroduced) isStolen = true;
                
                // Seven items, each added by its own call: two pink_injector, four
                // birth_control_pill and one common_medical, all with the same stolen flag.
                PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false, isStolen);
                PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false, isStolen);
                PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill", false, isStolen);
                PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill", false, isStolen);
                PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill", false, isStolen);
                PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill", false, isStolen);
                PlayerStore.Instance.AddDirectSellingItemToTable("common_medical", false, isStolen);
            });
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A lower-level buyer with a fixed budget of 125 who buys only MEDICAL-tagged items. The
    /// seven-line dialogue adds nothing to the table.
    /// </summary>
    public static StoreClient CreateNurse2()
    {
        var client = new StoreClient();
        client.identifier = "nurseMinor2";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_level_nurse");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomScientistSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.SetBudget(125);
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_nurse2_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_nurse2_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_nurse2_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_nurse2_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_nurse2_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_nurse2_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_nurse2_7"))
            .SetEndAction(() => { });
        
        client.clientBuyingTagList.Add("MEDICAL");
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A water-selling scavenger that also buys. It hands over one bottled water when its dialogue
    /// ends and reacts to each item placed on the weighted spot.
    /// </summary>
    public static StoreClient CreateScavWater()
    {
        var client = new StoreClient();
        client.identifier = "scavWaterMinor";
        client.displayName = LocHelper.GetLocalizedClientName("name_sick_scav");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        // InitScav runs after the faction is assigned, so anything it sets overrides that earlier
        // field. The sprite, intent and budget assigned afterwards override anything InitScav set
        // for them.
        StoreClientFactionSetup.InitScav(client);
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        // SELLNBUY with a budget of 175 lets it both pay for goods and put its own bottled water
        // on the table.
        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        client.SetBudget(175);
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_water_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_water_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_water_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_water_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_water_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_water_6"))
            .SetEndAction(() =>
            {
                // The only item this client supplies, added once when the end action runs.
                PlayerStore.Instance.AddDirectSellingItemToTable("bottled_water", false);
            });
        
        // Acceptance is left entirely to WaterHelper, with high-quality water as the only allowed
        // grade. A new one-element list is built on every check.
        client.willAcceptItem = targetItem => WaterHelper.WillAcceptWater(targetItem, 
            new List<string> { WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY });
        
        // The handler captures client and calls client.willAcceptItem when the event fires.
        // Replacing willAcceptItem later therefore changes what this handler accepts.
        client.onItemAddedToWeighted = targetItem =>
        {
            if (!client.willAcceptItem(targetItem)) 
            {
                // Rejected items go to the shared WaterFeatureHelper handler, and the early return
                // skips the approval line below.
                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem);
                return;
            }
            
            // An accepted item starts a separate one-line dialogue with priority 1 through
            // DialogUIManager, spoken under this client's display name.
            var dialog = new Dialogue();
            dialog.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_water_right"));
            dialog.priority = 1;
            DialogUIManager.Instance.StartDialogue(dialog);
        };
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A wholesale seller with a discount of -25, set through fields. It has nine lines of
    /// dialogue, and its goods appear at the end.
    /// </summary>
    public static StoreClient CreateScavHaul()
    {
        var client = new StoreClient();
        client.identifier = "scavHaul";
        client.displayName = LocHelper.GetLocalizedClientName("name_scav");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(client);
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELL;
        client.isOfferWholesale = true;
        client.wholesaleDiscount = -25;
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_haul_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_haul_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_haul_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_haul_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_haul_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_haul_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_haul_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_haul_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_scav_haul_9"))
            .SetEndAction(() =>
            {
                // Seven items: one common_electronic, two wire and four scrap_metal. No stolen
                // flag is passed here, unlike the first nurse.
                PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("wire", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("wire", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal", false);
            });
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A security buyer with a budget of 75, marked as security by both faction and flag.
    /// </summary>
    public static StoreClient CreatePatrolOfficer()
    {
        var client = new StoreClient();
        client.identifier = "patrolOfficer";
        client.displayName = LocHelper.GetLocalizedClientName("name_security_officer");
        client.clientFaction = "FACTION_SECURITY";
        // The isSecurity flag is set alongside FACTION_SECURITY. CompleteSecClient below is the
        // extra completion step that goes with it.
        client.isSecurity = true;
        client.spriteName = SpriteDict.GetRandomSecSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.SetBudget(75);
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_patrol_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_patrol_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_patrol_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_patrol_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_patrol_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_patrol_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_patrol_7"))
            .SetEndAction(() => { });
        
        // Buys by the TREAT and CIGARETTE_TAG tags and also by one exact item id, caffeine_pill,
        // through the separate id list.
        client.clientBuyingTagList.Add("TREAT");
        client.clientBuyingTagList.Add("CIGARETTE_TAG");
        client.clientBuyingIdList.Add("caffeine_pill");
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        // This is the only factory that calls CompleteSecClient, and it does so after the general
        // CompleteClientCreation.
        client.CompleteSecClient();
        
        return client;
    }
    
    /// <summary>
    /// A black-market buyer of medical items with a six-line dialogue and no end action.
    /// </summary>
    public static StoreClient CreateWounded()
    {
        var client = new StoreClient();
        client.identifier = "woundedMan";
        client.displayName = LocHelper.GetLocalizedClientName("name_wounded_man");
        client.clientFaction = "FACTION_BLACK_MARKET";
        client.spriteName = SpriteDict.GetRandomBMMaleSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        // The budget comes from the fee constant, so it is 100 today and follows any change to the
        // per-barrel fee.
        client.SetBudget(NUCLEAR_WASTE_FEE_PER_BARREL);
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_wounded_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_wounded_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_wounded_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_wounded_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_wounded_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_wounded_6"))
            .SetEndAction(() => { });
        
        client.clientBuyingTagList.Add("MEDICAL");
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A well-funded upper-level buyer with a budget of 500 and the longest plain introduction in
    /// this file, at eleven lines.
    /// </summary>
    public static StoreClient CreateUpperLevelVisitor()
    {
        var client = new StoreClient();
        client.identifier = "upperLevelVisitorMinor";
        client.displayName = LocHelper.GetLocalizedClientName("name_upper_level_citizen");
        client.clientFaction = "FACTION_UPPER_LEVEL";
        client.spriteName = SpriteDict.GetRandomUpperSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.SetBudget(500);
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_visitor_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_visitor_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_visitor_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_visitor_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_visitor_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_visitor_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_visitor_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_visitor_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_visitor_9"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_visitor_10"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_visitor_11"))
            .SetEndAction(() => { });
        
        client.clientBuyingTagList.Add("MAKESHIFT");
        client.clientBuyingTagList.Add("LOWTECH");
        client.clientBuyingTagList.Add("PROCESSED_FOOD");
        client.clientBuyingTagList.Add("NARCOTIC");
        client.clientBuyingTagList.Add("SUBSTANCE");
        // LUXURY_ITEM goes on the black tag list, kept separate from the five buying tags above.
        client.clientBlackTagList.Add("LUXURY_ITEM");
        
        // SetVariety runs before AddBasicDialog and completion. Only this visitor and the lover
        // call it.
        client.SetVariety();
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A lower-level mercenary with a budget of 300 who buys weapons, armor and ammunition, with
    /// LUXURY_ITEM on its black tag list.
    /// </summary>
    public static StoreClient CreateMinorMerc()
    {
        var client = new StoreClient();
        client.identifier = "minorMerc";
        client.displayName = LocHelper.GetLocalizedClientName("name_mercenary");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomMercSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.SetBudget(300);
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_merc_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_merc_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_merc_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_merc_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_merc_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_merc_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_merc_7"))
            .SetEndAction(() => { });
        
        client.clientBuyingTagList.Add("WEAPON");
        client.clientBuyingTagList.Add("ARMOR");
        client.clientBuyingTagList.Add("AMMUNITION");
        client.clientBlackTagList.Add("LUXURY_ITEM");
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }

    /// <summary>
    /// A low-budget engineer (80) who takes food or water. What it takes is decided by its own
    /// willAcceptItem rather than by buying tags.
    /// </summary>
    public static StoreClient CreateAnnoyedEngineer()
    {
        var client = new StoreClient();
        client.identifier = "annoyedEngineer";
        client.displayName = LocHelper.GetLocalizedClientName("name_annoyed_engineer");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomEngSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.SetBudget(80);
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_annoyed_eng_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_annoyed_eng_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_annoyed_eng_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_annoyed_eng_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_annoyed_eng_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_annoyed_eng_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_annoyed_eng_7"))
            .SetEndAction(() => { });
        
        // Checked in order, and the first match returns true: any FOOD-tagged item, then any
        // WATER_RATION item type, then water at pure, high-quality or base grade. A water ration,
        // for example, returns at the second check without reaching WaterHelper.
        client.willAcceptItem = targetItem =>
        {
            if (targetItem.IsTag("FOOD")) return true;
            if (targetItem.IsGameItemType("WATER_RATION")) return true;
            return WaterHelper.WillAcceptWater(targetItem, 
                new List<string> { WaterFeatureHelper.PURE_WATER_DISPLAY, 
                                 WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY,
                                 WaterFeatureHelper.BASE_WATER_DISPLAY });
        };
        
        // Follows the same flow as the water scavenger: rejected items go to the shared helper,
        // and accepted ones start this engineer's own priority-1 line.
        client.onItemAddedToWeighted = targetItem =>
        {
            if (!client.willAcceptItem(targetItem)) 
            {
                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem);
                return;
            }
            
            var dialog = new Dialogue();
            dialog.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_annoyed_eng_right"));
            dialog.priority = 1;
            DialogUIManager.Instance.StartDialogue(dialog);
        };
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A salvage seller whose discount of -33 is set through SetWholesale. Its seven items are
    /// placed when the six-line dialogue ends.
    /// </summary>
    public static StoreClient CreateSalvagePilot()
    {
        var client = new StoreClient();
        client.identifier = "salvagePilot";
        client.displayName = LocHelper.GetLocalizedClientName("name_salvage_ship_pilot");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.getRandomPilotSpriteName();
        client.SetWholesale(-33);
        client.clientIntent = StoreClient.ClientIntent.SELL;
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_salvage_pilot_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_salvage_pilot_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_salvage_pilot_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_salvage_pilot_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_salvage_pilot_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_salvage_pilot_6"))
            .SetEndAction(() =>
            {
                // Seven items: three common_electronic, two wire and two scrap_metal.
                PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("wire", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("wire", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal", false);
            });
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A lower-levels buyer of medical items with an eight-line dialogue and no end action.
    /// </summary>
    public static StoreClient CreateSickLowers()
    {
        var client = new StoreClient();
        client.identifier = "sickLowers";
        client.displayName = LocHelper.GetLocalizedClientName("name_sick_lower_levels_citizen");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        // Like the wounded man, this budget is the fee constant (100) and moves with it.
        client.SetBudget(NUCLEAR_WASTE_FEE_PER_BARREL);
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_sick_lowers_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_sick_lowers_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_sick_lowers_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_sick_lowers_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_sick_lowers_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_sick_lowers_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_sick_lowers_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_sick_lowers_8"))
            .SetEndAction(() => { });
        
        client.clientBuyingTagList.Add("MEDICAL");
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// An elder with a budget of 125 who buys only FOOD-tagged items, after seven lines of
    /// dialogue.
    /// </summary>
    public static StoreClient CreateLowerLevelElder()
    {
        var client = new StoreClient();
        client.identifier = "lowerLevelElder";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_elder");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomElderSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.SetBudget(125);
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_elder_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_elder_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_elder_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_elder_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_elder_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_elder_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_elder_7"))
            .SetEndAction(() => { });
        
        client.clientBuyingTagList.Add("FOOD");
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A scavenger elder who trades a handmade gun and ammunition for food, drink, household goods
    /// or water.
    /// </summary>
    public static StoreClient CreateOldScav()
    {
        var client = new StoreClient();
        client.identifier = "OldScav1";
        client.displayName = LocHelper.GetLocalizedClientName("name_old_scav");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(client);
        client.spriteName = SpriteDict.GetRandomElderSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        // The budget is 0 and bargaining is turned off. What it takes is then governed by
        // willAcceptItem below.
        client.SetBudget(0);
        client.isBargainAvailable = false;
        
        // One line partway through is spoken by PLAYER rather than by the client. The end action
        // sits on the final, twelfth client line.
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_6"))
            .NextDialogue().SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_player"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_9"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_10"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_11"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_12"))
            .SetEndAction(() =>
            {
                // The gun is built through PreBuiltItemHelper in Fair condition and passed as an
                // item object, not an id. Two heavy_pistol_ammo and one heavy_pistol_ammo_p follow
                // as ids.
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHeavyHandmadeGun(ItemFeatureList.EquipmentCondition.Fair), false);
                PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_p", false);
            });
        
        // The widest acceptance in this file, tested in order: FOOD, BREVAGE or HOUSEHOLD_GOOD
        // tags, then the WATER_RATION type, then water at any of the three grades.
        client.willAcceptItem = targetItem =>
        {
            if (targetItem.IsTag("FOOD")) return true;
            if (targetItem.IsTag("BREVAGE")) return true;
            if (targetItem.IsTag("HOUSEHOLD_GOOD")) return true;
            if (targetItem.IsGameItemType("WATER_RATION")) return true;
            return WaterHelper.WillAcceptWater(targetItem, 
                new List<string> { WaterFeatureHelper.PURE_WATER_DISPLAY, 
                                 WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY,
                                 WaterFeatureHelper.BASE_WATER_DISPLAY });
        };
        
        // Uses the same reject-or-approve handler as the other water clients, with this
        // scavenger's own approval line.
        client.onItemAddedToWeighted = targetItem =>
        {
            if (!client.willAcceptItem(targetItem)) 
            {
                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem);
                return;
            }
            
            var dialog = new Dialogue();
            dialog.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_old_scav_right"));
            dialog.priority = 1;
            DialogUIManager.Instance.StartDialogue(dialog);
        };
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A buyer with a budget of 150 who buys tools, weapons and medical items. SetVariety is
    /// applied before completion.
    /// </summary>
    public static StoreClient CreateLover()
    {
        var client = new StoreClient();
        client.identifier = "lover";
        client.displayName = LocHelper.GetLocalizedClientName("name_desperate_lover");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        // InitScav runs after FACTION_LOWER_LEVEL is assigned, so any faction it sets takes
        // precedence.
        StoreClientFactionSetup.InitScav(client);
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        client.SetBudget(150);
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lover_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lover_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lover_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lover_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lover_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lover_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lover_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lover_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lover_9"))
            .SetEndAction(() => { });
        
        client.clientBuyingTagList.Add("TOOL");
        client.clientBuyingTagList.Add("WEAPON");
        client.clientBuyingTagList.Add("MEDICAL");
        
        client.SetVariety();
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A farmer who sells eight nutrifruit at a wholesale discount of -25, set through
    /// SetWholesale.
    /// </summary>
    public static StoreClient CreateFarmerMinor()
    {
        var client = new StoreClient();
        client.identifier = "farmerMinor";
        client.displayName = LocHelper.GetLocalizedClientName("name_hydroponic_farmer");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.spriteName = SpriteDict.GetRandomFarmerSpriteName();
        client.SetWholesale(-25);
        client.clientIntent = StoreClient.ClientIntent.SELL;
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_farmer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_farmer_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_farmer_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_farmer_4"))
            .SetEndAction(() =>
            {
                // The loop makes eight separate add calls, one per nutrifruit.
                for (int i = 0; i < 8; i++) PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit", false);
            });
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// Shows the upper-level citizen name and sprite. InitUpperLevelCitizen runs after
    /// FACTION_LOWER_LEVEL is assigned, so whatever it sets overrides that field. It buys food with
    /// a budget of 300.
    /// </summary>
    public static StoreClient CreateLotteryWinner()
    {
        var client = new StoreClient();
        client.identifier = "lotteryWinnerMinor";
        client.displayName = LocHelper.GetLocalizedClientName("name_upper_level_citizen");
        client.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitUpperLevelCitizen(client);
        client.spriteName = SpriteDict.GetRandomUpperSpriteName();
        client.SetBudget(300);
        client.clientIntent = StoreClient.ClientIntent.BUY;
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lottery_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lottery_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lottery_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lottery_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lottery_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_lottery_6"))
            .SetEndAction(() => { });
        
        client.clientBuyingTagList.Add("FOOD");
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// No clientFaction is assigned here, so the faction is whatever InitScav leaves. SetWholesale
    /// gets +25, the opposite sign from the other sellers' -25 and -33.
    /// </summary>
    public static StoreClient CreatePeatClient()
    {
        var client = new StoreClient();
        client.identifier = "peatMinorClient";
        client.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        StoreClientFactionSetup.InitScav(client);
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELL;
        client.SetWholesale(25);
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_peat_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_peat_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_peat_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_peat_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_peat_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_peat_6"))
            .SetEndAction(() =>
            {
                // Six processed_meat, one add call each.
                for (int i = 0; i < 6; i++)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false);
                }
            });
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A seller and buyer with wholesale +33, a budget of 88 and contraband acceptance enabled. It
    /// buys SUBSTANCE-tagged items.
    /// </summary>
    public static StoreClient CreateConspiracyClient()
    {
        var client = new StoreClient();
        client.identifier = "conspiracyMinor";
        client.displayName = LocHelper.GetLocalizedClientName("name_conspiracy_theorist");
        StoreClientFactionSetup.InitScav(client);
        client.spriteName = SpriteDict.GetRandomScavMaleSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        client.SetWholesale(33);
        client.SetBudget(88);
        // This is the only client in the file that sets AcceptingContrabandOverride.
        client.AcceptingContrabandOverride = true;
        
        // The first SetEndAction attaches at the ninth line. The chain then continues with three
        // more lines and a final empty action, so the weapons are tied to the ninth line's node
        // rather than the last.
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_conspiracy_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_conspiracy_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_conspiracy_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_conspiracy_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_conspiracy_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_conspiracy_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_conspiracy_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_conspiracy_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_conspiracy_9"))
            .SetEndAction(() =>
            {
                // Three glass_shard_shiv and two pipe_weapon.
                PlayerStore.Instance.AddDirectSellingItemToTable("glass_shard_shiv", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("glass_shard_shiv", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("glass_shard_shiv", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("pipe_weapon", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("pipe_weapon", false);
            })
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_conspiracy_10"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_conspiracy_11"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_conspiracy_12"))
            .SetEndAction(() => { });
        
        client.clientBuyingTagList.Add("SUBSTANCE");
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// This client can only be built by id through the dictionary, because the unseen list omits
    /// its id. Its faction comes solely from InitUpperLevelCitizen.
    /// </summary>
    public static StoreClient CreateUpperLevelServant()
    {
        var client = new StoreClient();
        client.identifier = "upperLevelServantHoboParty";
        client.displayName = LocHelper.GetLocalizedClientName("name_upper_level_servant");
        StoreClientFactionSetup.InitUpperLevelCitizen(client);
        client.spriteName = SpriteDict.GetRandomUpperSpriteName();
        client.clientIntent = StoreClient.ClientIntent.BUY;
        // A budget of 350 for food, treats and drinks, with LUXURY_ITEM on its black tag list.
        client.SetBudget(350);
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_servant_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_servant_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_servant_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_servant_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_servant_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_servant_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_servant_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_ul_servant_8"))
            .SetEndAction(() => { });
        
        client.clientBuyingTagList.Add("FOOD");
        client.clientBuyingTagList.Add("TREAT");
        client.clientBuyingTagList.Add("BREVAGE");
        client.clientBlackTagList.Add("LUXURY_ITEM");
        
        client.AddBasicDialog();
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// A dialogue-only client with no budget or buying tags. Two lines place five barrels, then an
    /// offer node lets the player take 1, 3 or 5 of them for pay. It is the only factory here that
    /// skips AddBasicDialog.
    /// </summary>
    public static StoreClient CreateRadioactiveWasteCustomer()
    {
        var client = new StoreClient();
        client.identifier = "radioactiveWasteCustomer";
        client.displayName = LocHelper.GetLocalizedClientName("name_corporate_waste_manager");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitLowerLevelCitizen(client);
        client.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        
        // choice1, choice2 and choice3 pair in that order with 1, 3 and 5 barrels in the AddChoice
        // calls below.
        var choice1 = new Dialogue().SetText("PLAYER", 
            LocHelper.GetLocalizedDialogue("dialog_minor_nuclear_choice_1"));
        var choice2 = new Dialogue().SetText("PLAYER", 
            LocHelper.GetLocalizedDialogue("dialog_minor_nuclear_choice_3"));
        var choice3 = new Dialogue().SetText("PLAYER", 
            LocHelper.GetLocalizedDialogue("dialog_minor_nuclear_choice_5"));
        
        var d9 = new Dialogue().SetText(client.displayName, 
            LocHelper.GetLocalizedDialogue("dialog_minor_nuclear_offer"));
        
        // The end action is attached to the second line, and SetNextDialogue then links the offer
        // node d9 after it.
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_nuclear_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_minor_nuclear_2"))
            .SetEndAction(() =>
            {
                // Five nuclear_waste barrels, placed with false as the second argument, unlike the
                // true used in TakeNuclearWaste.
                for (int i = 0; i < 5; i++)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("nuclear_waste", false);
                }
            })
            .SetNextDialogue(d9);
        
        // Each choice passes the nuclear_waste item from DirectoryMaster, two empty strings and
        // the player line. AddChoice returns d9 so the calls chain, and each callback runs
        // TakeNuclearWaste with its own count.
        d9.AddChoice(DirectoryMaster.Item("nuclear_waste", true), "", "", choice1, 
            () => TakeNuclearWaste(1))
            .AddChoice(DirectoryMaster.Item("nuclear_waste", true), "", "", choice2, 
                () => TakeNuclearWaste(3))
            .AddChoice(DirectoryMaster.Item("nuclear_waste", true), "", "", choice3, 
                () => TakeNuclearWaste(5));
        
        // Only CompleteClientCreation runs here, because this client trades purely through its
        // dialogue choices.
        client.CompleteClientCreation();
        
        return client;
    }
    
    /// <summary>
    /// Pays only for barrels that were actually placed, then makes the current client leave whether
    /// or not any were placed.
    /// </summary>
    private static void TakeNuclearWaste(int barrels)
    {
        // Clearing not-owned items first means the loop below starts from the table as
        // RemoveNotOwnedItemFromTable leaves it.
        PlayerStore.Instance.RemoveNotOwnedItemFromTable();
        var num = 0;
        for (int i = 0; i < barrels; i++)
        {
            // Only successful adds are counted. A failed add is skipped and the loop goes on to
            // the next barrel.
            if (PlayerStore.Instance.TryAddDirectSellingItemToTable("nuclear_waste", true))
            {
                num++;
            }
        }
        
        // For example, choosing 3 when only 2 adds succeed gives num 2 and ModCash(200, true).
        // When num is 0, no cash call is made.
        if (num > 0)
        {
            PlayerStore.Instance.ModCash(NUCLEAR_WASTE_FEE_PER_BARREL * num, true);
        }
        
        // Runs in every case, including when no barrel was added, so a choice always ends this
        // client's visit.
        DialogUIManager.Instance.CurrentClientLeave();
    }
}
