/*
 * Builds the store requests the game can offer, one static factory per request, each returning a
 * fresh StoreRequest with a faction, required item and count, duration, reputation reward and
 * credit reward. Titles, descriptions and requester names are looked up through LocHelper
 * localization keys each time a factory runs. Most factories pass a base amount and a multiplier
 * to SetCreditReward after the initializer, while the two lower and upper medical shortage
 * requests set creditReward directly. The three item-drawn variants pick an id from one of the
 * static arrays, copy the name, identifier and unit value from the GameItem it resolves to, then
 * destroy that item. Every factory whose id starts with unique_ also sets isUnique to true.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreRequestList
{
    private static readonly LocalizedLines revCellNames =
        LocalizedLines.Mechanic(
            "request_rev_cell_shadow",
            "request_rev_cell_gold",
            "request_rev_cell_eagle",
            "request_rev_cell_hq",
            "request_rev_cell_alpha",
            "request_rev_cell_theta"
        );

    /// <summary>
    /// Pool drawn by GetRandomCellName, so each revolution request below gets one of these six
    /// localized names as its requester.
    /// </summary>
    private static readonly LocalizedLines revFakeNames =
        LocalizedLines.Mechanic(
            "request_rev_name_alexandra",
            "request_rev_name_jordan",
            "request_rev_name_taylor",
            "request_rev_name_louis",
            "request_rev_name_harun",
            "request_rev_name_kim"
        );

    /// <summary>
    /// Item ids for ULRareItemRequest; each must resolve through DirectoryMaster.Item, because the
    /// factory reads the returned item's name, identifier and unitValue.
    /// </summary>
    public static readonly string[] UL_REQUEST = {
        "black_injector",
        "blue_blood_bag",
        "stun_gun",
        "box_tampon",
        "bottled_water_premium",
        "skincare_cream",
    };

    /// <summary>
    /// Item ids for ULRareItemCharityRequest, drawn one per call the same way.
    /// </summary>
    public static readonly string[] UL_REQUEST_CHARITY = {
        "processed_meat",
        "toothpaste",
        "toilet_paper",
    };

    /// <summary>
    /// Item ids for LowerWorkerStayAwakeRequest, drawn one per call.
    /// </summary>
    public static readonly string[] LOWER_STAY_AWAKE_ITEMS = {
        "caffeine_pill",
        "energy_drink",
        "zerochew"
    };

    /// <summary>
    /// Returns a placeholder request whose title, id and description are empty strings and whose
    /// requesterName is never assigned; it carries the lower-level faction, the eng_box item and a
    /// 200 base with a 1.5 multiplier.
    /// </summary>
    public static StoreRequest Blank()
    {
        StoreRequest request = new StoreRequest
        {
            title = "",
            id = "",
            factionId = "FACTION_LOWER_LEVEL",
            description = "",
            duration = 1,
            reputationReward = 1,
            requiredItem = "eng_box"
        };

        request.SetCreditReward(200, 1.5f);
        return request;
    }

    /// <summary>
    /// Same eng_box request as MeteorUL but for the lower level: twice the reputation (10 against
    /// 5) and a smaller multiplier (1.75 against 2.5) on the same 200 base.
    /// </summary>
    public static StoreRequest MeteorLL()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_meteor_ll_title"),
            id = "meteor_ll",
            factionId = "FACTION_LOWER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_meteor_ll_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_meteor_ll_requester"),
            duration = 3,
            reputationReward = 10,
            requiredItem = "eng_box"
        };

        request.SetCreditReward(200, 1.75f);
        return request;
    }

    public static StoreRequest MeteorUL()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_meteor_ul_title"),
            id = "meteor_ul",
            factionId = "FACTION_UPPER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_meteor_ul_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_meteor_ul_requester"),
            duration = 3,
            reputationReward = 5,
            requiredItem = "eng_box"
        };

        request.SetCreditReward(200, 2.5f);
        return request;
    }

    /// <summary>
    /// Sets creditReward to a flat 60 rather than calling SetCreditReward, so no multiplier is
    /// involved; MedShortageUL does the same with 100.
    /// </summary>
    public static StoreRequest MedShortageLL()
    {
        return new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_medshortage_ll_title"),
            id = "medshortage_ll",
            factionId = "FACTION_LOWER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_medshortage_ll_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_medshortage_ll_requester"),
            requiredItemCount = 3,
            duration = 3,
            reputationReward = 8,
            requiredItem = "common_medical",
            creditReward = 60,
        };
    }

    public static StoreRequest MedShortageUL()
    {
        return new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_medshortage_ul_title"),
            id = "medshortage_ul",
            factionId = "FACTION_UPPER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_medshortage_ul_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_medshortage_ul_requester"),
            requiredItemCount = 3,
            duration = 3,
            reputationReward = 3,
            requiredItem = "common_medical",
            creditReward = 100,
        };
    }

    /// <summary>
    /// Black-market version of the medical shortage; unlike the other two it goes through
    /// SetCreditReward, with a 40 base and a 3.0 multiplier.
    /// </summary>
    public static StoreRequest MedShortageBM()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_medshortage_bm_title"),
            id = "medshortage_bm",
            factionId = "FACTION_BLACK_MARKET",
            description = LocHelper.GetLocalizedMechanic("request_medshortage_bm_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_medshortage_bm_requester"),
            requiredItemCount = 3,
            duration = 3,
            reputationReward = 3,
            requiredItem = "common_medical"
        };

        request.SetCreditReward(40, 3.0f);
        return request;
    }

    /// <summary>
    /// LLConstruction and BMConstruction both ask for five scrap_metal on a 10 base; the lower
    /// level gives 6 reputation at a 1.5 multiplier, the black market 3 at 2.0.
    /// </summary>
    public static StoreRequest LLConstruction()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_ll_construction_title"),
            id = "ll_construction",
            factionId = "FACTION_LOWER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_ll_construction_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_ll_construction_requester"),
            requiredItemCount = 5,
            duration = 3,
            reputationReward = 6,
            requiredItem = "scrap_metal"
        };

        request.SetCreditReward(10, 1.5f);
        return request;
    }

    public static StoreRequest BMConstruction()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_bm_construction_title"),
            id = "bm_construction",
            factionId = "FACTION_BLACK_MARKET",
            description = LocHelper.GetLocalizedMechanic("request_bm_construction_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_bm_construction_requester"),
            requiredItemCount = 5,
            duration = 3,
            reputationReward = 3,
            requiredItem = "scrap_metal"
        };

        request.SetCreditReward(10, 2.0f);
        return request;
    }

    /// <summary>
    /// Asks for five processed_meat over 4 days; the same item is one of the UL_REQUEST_CHARITY
    /// picks and the RevPeat requirement.
    /// </summary>
    public static StoreRequest LLSoupKitchen()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_ll_soup_kitchen_title"),
            id = "ll_soup_kitchen",
            factionId = "FACTION_LOWER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_ll_soup_kitchen_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_ll_soup_kitchen_requester"),
            requiredItemCount = 5,
            duration = 4,
            reputationReward = 8,
            requiredItem = "processed_meat"
        };

        request.SetCreditReward(25, 1.5f);
        return request;
    }

    /// <summary>
    /// Security and black market both bid for the single evidence_box on a 200 base; security gives
    /// more reputation (10 against 5), the black market a higher multiplier (3.5 against 2.0).
    /// </summary>
    public static StoreRequest SecEvidence()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_sec_evidence_title"),
            id = "sec_evidence",
            factionId = "FACTION_SECURITY",
            description = LocHelper.GetLocalizedMechanic("request_sec_evidence_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_sec_evidence_requester"),
            duration = 3,
            reputationReward = 10,
            requiredItem = "evidence_box"
        };

        request.SetCreditReward(200, 2.0f);
        return request;
    }

    public static StoreRequest BMEvidence()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_bm_evidence_title"),
            id = "bm_evidence",
            factionId = "FACTION_BLACK_MARKET",
            description = LocHelper.GetLocalizedMechanic("request_bm_evidence_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_bm_evidence_requester"),
            duration = 3,
            reputationReward = 5,
            requiredItem = "evidence_box"
        };

        request.SetCreditReward(200, 3.5f);
        return request;
    }

    /// <summary>
    /// Returns one localized entry of revFakeNames picked through RNG.GetRandomElement; every
    /// revolution factory below calls it, so two requests built in a row may carry different
    /// requester names.
    /// </summary>
    public static string GetRandomCellName()
    {
        return RNG.GetRandomElement(revFakeNames);
    }

    /// <summary>
    /// Pairs useCustomItemName = true with a localized requestedItem string, while requiredItem
    /// stays the pink_injector id.
    /// </summary>
    public static StoreRequest RevOxymore()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_rev_oxymore_title"),
            id = "rev_oxymore",
            factionId = "FACTION_REVOLUTION",
            description = LocHelper.GetLocalizedMechanic("request_rev_oxymore_desc"),
            requesterName = GetRandomCellName(),
            requestedItem = LocHelper.GetLocalizedMechanic("request_rev_oxymore_item"),
            useCustomItemName = true,
            requiredItemCount = 3,
            duration = 5,
            reputationReward = 5,
            requiredItem = "pink_injector"
        };
        request.SetCreditReward(50, 1.75f);
        return request;
    }

    /// <summary>
    /// Revolution counterpart of the construction requests: same five scrap_metal on a 10 base,
    /// with a 2.0 multiplier and a random requester.
    /// </summary>
    public static StoreRequest RevScrapMetal()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_rev_scrap_title"),
            id = "rev_scrap",
            factionId = "FACTION_REVOLUTION",
            description = LocHelper.GetLocalizedMechanic("request_rev_scrap_desc"),
            requesterName = GetRandomCellName(),
            requiredItemCount = 5,
            duration = 5,
            reputationReward = 5,
            requiredItem = "scrap_metal"
        };

        request.SetCreditReward(10, 2.0f);
        return request;
    }

    /// <summary>
    /// Single sec_keycard with a custom item name; it has the largest base and multiplier of the
    /// revolution requests (100 and 3.5).
    /// </summary>
    public static StoreRequest RevSecCard()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_rev_seccard_title"),
            id = "rev_seccard",
            factionId = "FACTION_REVOLUTION",
            description = LocHelper.GetLocalizedMechanic("request_rev_seccard_desc"),
            requesterName = GetRandomCellName(),
            requestedItem = LocHelper.GetLocalizedMechanic("request_rev_seccard_item"),
            useCustomItemName = true,
            requiredItemCount = 1,
            duration = 5,
            reputationReward = 6,
            requiredItem = "sec_keycard"
        };

        request.SetCreditReward(100, 3.5f);
        return request;
    }

    /// <summary>
    /// Asks four processed_meat on a 25 base at 2.0, one fewer than the soup kitchen request.
    /// </summary>
    public static StoreRequest RevPeat()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_rev_peat_title"),
            id = "rev_peat",
            factionId = "FACTION_REVOLUTION",
            description = LocHelper.GetLocalizedMechanic("request_rev_peat_desc"),
            requesterName = GetRandomCellName(),
            requiredItemCount = 4,
            duration = 5,
            reputationReward = 4,
            requiredItem = "processed_meat"
        };

        request.SetCreditReward(25, 2.0f);
        return request;
    }

    /// <summary>
    /// Picks one id from UL_REQUEST and builds the request around that item: its display name
    /// becomes the title and its identifier the required item.
    /// </summary>
    public static StoreRequest ULRareItemRequest()
    {
        GameItem gameItem = DirectoryMaster.Item(RNG.GetRandomElement(UL_REQUEST), true);
        StoreRequest request = new StoreRequest
        {
            title = gameItem.name,
            id = "ul_rare_item",
            factionId = "FACTION_UPPER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_ul_rare_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_ul_rare_requester"),
            requiredItemCount = 1,
            duration = 7,
            reputationReward = 2,
            requiredItem = gameItem.identifier
        };
        // The base is unitValue truncated by the int cast, so 12.9 becomes 12, and the multiplier
        // is drawn at random from the 1.5 to 2 range.
        request.SetCreditReward((int)gameItem.unitValue, RNG.GetRandomFloat(1.5f, 2f));
        // Destroy runs only after name, identifier and unitValue have been copied into the
        // request; the item itself is not returned to the caller.
        gameItem.Destroy();
        return request;
    }

    /// <summary>
    /// Same flow as ULRareItemRequest over UL_REQUEST_CHARITY, but asks three of the item with a
    /// narrower 1.2 to 1.3 multiplier.
    /// </summary>
    public static StoreRequest ULRareItemCharityRequest()
    {
        GameItem gameItem = DirectoryMaster.Item(RNG.GetRandomElement(UL_REQUEST_CHARITY), true);
        StoreRequest request = new StoreRequest
        {
            title = gameItem.name,
            id = "ul_charity",
            factionId = "FACTION_UPPER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_ul_charity_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_ul_charity_requester"),
            requiredItemCount = 3,
            duration = 6,
            reputationReward = 5,
            requiredItem = gameItem.identifier
        };
        request.SetCreditReward((int)gameItem.unitValue, RNG.GetRandomFloat(1.2f, 1.3f));
        gameItem.Destroy();
        return request;
    }

    /// <summary>
    /// Draws its item from LOWER_STAY_AWAKE_ITEMS but keeps a fixed localized title, where the
    /// upper-level variants use the item name as title.
    /// </summary>
    public static StoreRequest LowerWorkerStayAwakeRequest()
    {
        GameItem gameItem = DirectoryMaster.Item(RNG.GetRandomElement(LOWER_STAY_AWAKE_ITEMS), true);
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_lower_worker_title"),
            id = "lower_worker_stayawake",
            factionId = "FACTION_LOWER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_lower_worker_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_lower_worker_requester"),
            requiredItemCount = 3,
            duration = 9,
            reputationReward = 1,
            requiredItem = gameItem.identifier
        };
        request.SetCreditReward((int)gameItem.unitValue, 1.5f);
        // The only factory here that sets isUnique to false explicitly; every other one that sets
        // it uses true.
        request.isUnique = false;
        gameItem.Destroy();
        return request;
    }

    /// <summary>
    /// Four toilet_paper on a 25 base at 2.0, marked unique after the reward is set.
    /// </summary>
    public static StoreRequest GeorgioToiletPaper()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_georgio_tp_title"),
            id = "unique_georgio_tp",
            factionId = "FACTION_LOWER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_georgio_tp_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_georgio_tp_requester"),
            requiredItemCount = 4,
            duration = 7,
            reputationReward = 1,
            requiredItem = "toilet_paper"
        };
        request.SetCreditReward(25, 2.0f);
        request.isUnique = true;
        return request;
    }

    /// <summary>
    /// Reputation reward is 0, so this request rewards credits alone (65 base, 2.5 multiplier).
    /// </summary>
    public static StoreRequest ButcherCleaver()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_butcher_cleaver_title"),
            id = "unique_butcher_cleaver",
            factionId = "FACTION_LOWER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_butcher_cleaver_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_butcher_cleaver_requester"),
            requiredItemCount = 1,
            duration = 7,
            reputationReward = 0,
            requiredItem = "kitchen_cleaver"
        };
        request.SetCreditReward(65, 2.5f);
        request.isUnique = true;
        return request;
    }

    /// <summary>
    /// Asks six red_beer, the largest count in this list, on an 18 base at 1.5.
    /// </summary>
    public static StoreRequest SawyerBeer()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_sawyer_beer_title"),
            id = "unique_sawyer_beer",
            factionId = "FACTION_BLACK_MARKET",
            description = LocHelper.GetLocalizedMechanic("request_sawyer_beer_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_sawyer_beer_requester"),
            requiredItemCount = 6,
            duration = 5,
            reputationReward = 2,
            requiredItem = "red_beer"
        };
        request.SetCreditReward(18, 1.5f);
        request.isUnique = true;
        return request;
    }

    /// <summary>
    /// Duration 14, the longest here, shared with the crowbar, energy drink, retirement, pet meat
    /// and galaxy blend requests.
    /// </summary>
    public static StoreRequest LunSnackBar()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_lun_snackbar_title"),
            id = "unique_lun_snackbar",
            factionId = "FACTION_LOWER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_lun_snackbar_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_lun_snackbar_requester"),
            requiredItemCount = 4,
            duration = 14,
            reputationReward = 1,
            requiredItem = "li_eat_snackbar"
        };
        request.SetCreditReward(17, 2f);
        request.isUnique = true;
        return request;
    }

    /// <summary>
    /// Reuses the request_sawyer_beer_requester key, so it shows the same requester name as
    /// SawyerBeer.
    /// </summary>
    public static StoreRequest CrowbarSawyer()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_sawyer_crowbar_title"),
            id = "unique_sawyer_crowbar",
            factionId = "FACTION_BLACK_MARKET",
            description = LocHelper.GetLocalizedMechanic("request_sawyer_crowbar_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_sawyer_beer_requester"),
            requiredItemCount = 1,
            duration = 14,
            reputationReward = 1,
            requiredItem = "crowbar"
        };
        request.SetCreditReward(75, 2f);
        request.isUnique = true;
        return request;
    }

    /// <summary>
    /// Four energy_drink on an 18 base at 2.0; the same item is one of the stay-awake picks.
    /// </summary>
    public static StoreRequest EnergyDrinkJackson()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_jackson_energy_title"),
            id = "unique_jackson_energy",
            factionId = "FACTION_LOWER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_jackson_energy_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_jackson_energy_requester"),
            requiredItemCount = 4,
            duration = 14,
            reputationReward = 1,
            requiredItem = "energy_drink"
        };
        request.SetCreditReward(18, 2f);
        request.isUnique = true;
        return request;
    }

    /// <summary>
    /// The three landlord requests share request_landlord_requester and a zero reputation reward,
    /// differing in item, count, duration and credit reward.
    /// </summary>
    public static StoreRequest LandlordSpecial()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_landlord_special1_title"),
            id = "unique_landlord_special",
            factionId = "FACTION_UPPER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_landlord_special1_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_landlord_requester"),
            requiredItemCount = 5,
            duration = 7,
            reputationReward = 0,
            requiredItem = "scrap_metal"
        };
        request.SetCreditReward(10, 1.4f);
        request.isUnique = true;

        return request;
    }

    /// <summary>
    /// Three common_electronic over 12 days on a 33 base at 1.5.
    /// </summary>
    public static StoreRequest LandlordSpecial2()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_landlord_special2_title"),
            id = "unique_landlord_special2",
            factionId = "FACTION_UPPER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_landlord_special2_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_landlord_requester"),
            requiredItemCount = 3,
            duration = 12,
            reputationReward = 0,
            requiredItem = "common_electronic"
        };
        request.SetCreditReward(33, 1.5f);
        request.isUnique = true;

        return request;
    }

    /// <summary>
    /// Two kotton_fabric over 12 days on a 65 base at 1.5.
    /// </summary>
    public static StoreRequest LandlordSpecial3()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_landlord_special3_title"),
            id = "unique_landlord_special3",
            factionId = "FACTION_UPPER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_landlord_special3_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_landlord_requester"),
            requiredItemCount = 2,
            duration = 12,
            reputationReward = 0,
            requiredItem = "kotton_fabric"
        };
        request.SetCreditReward(65, 1.5f);
        request.isUnique = true;

        return request;
    }

    /// <summary>
    /// Filed under the security faction yet reuses the Lun snack bar requester key; one raw_meat on
    /// a 159 base at 1.75.
    /// </summary>
    public static StoreRequest LunRetirementParty()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_lun_retirement_title"),
            id = "unique_lun_retirement",
            factionId = "FACTION_SECURITY",
            description = LocHelper.GetLocalizedMechanic("request_lun_retirement_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_lun_snackbar_requester"),
            requiredItemCount = 1,
            duration = 14,
            reputationReward = 2,
            requiredItem = "raw_meat"
        };
        request.SetCreditReward(159, 1.75f);
        request.isUnique = true;

        return request;
    }

    /// <summary>
    /// Same raw_meat and 159 base as LunRetirementParty, asking two instead of one with a 2.0
    /// multiplier and the upper-level faction.
    /// </summary>
    public static StoreRequest UpperCitizenPetMeat()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_upper_petmeat_title"),
            id = "unique_upper_petmeat",
            factionId = "FACTION_UPPER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_upper_petmeat_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_upper_petmeat_requester"),
            requiredItemCount = 2,
            duration = 14,
            reputationReward = 2,
            requiredItem = "raw_meat"
        };
        request.SetCreditReward(159, 2.0f);
        request.isUnique = true;

        return request;
    }

    /// <summary>
    /// Three galaxy_blend on a 25 base at 1.5 over 14 days.
    /// </summary>
    public static StoreRequest MotherGalaxyBlend()
    {
        StoreRequest request = new StoreRequest
        {
            title = LocHelper.GetLocalizedMechanic("request_mother_galaxy_title"),
            id = "unique_mother_galaxy_blend",
            factionId = "FACTION_LOWER_LEVEL",
            description = LocHelper.GetLocalizedMechanic("request_mother_galaxy_desc"),
            requesterName = LocHelper.GetLocalizedMechanic("request_mother_galaxy_requester"),
            requiredItemCount = 3,
            duration = 14,
            reputationReward = 2,
            requiredItem = "galaxy_blend"
        };
        request.SetCreditReward(25, 1.5f);
        request.isUnique = true;

        return request;
    }
}
