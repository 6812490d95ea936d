/*
 * Holds the saved state of one purchasable store service, plus static helpers that find, repair
 * and price the services kept in PlayerStore.Instance.storeService. InitService builds a starting
 * list from StoreServiceSheet, HealIntroducedAfterLoad patches a loaded list and sets introduced
 * flags, and ApplyDifficultyStart adds difficulty bonuses to three costs. UpdateCost then
 * recomputes cost, unlocked, isUsing and sometimes displayName by service id from the day counter,
 * perks, upgrades and events. Every lookup goes through FindServiceByID, which returns null when
 * the id is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreService
{
    /// <summary>
    /// Fields marked ES3Serializable are written to and read back from Easy Save data, so these
    /// values persist across save and load.
    /// </summary>
    [ES3Serializable]
    public string id;
    [ES3Serializable]
    public string displayName;
    [ES3Serializable]
    public string description;
    [ES3Serializable]
    public int cost;
    [ES3Serializable]
    public bool unlocked;
    [ES3Serializable]
    public bool introduced;
    [ES3Serializable]
    public bool isUsing;
    [ES3Serializable]
    public int totalCooldown;
    [ES3Serializable]
    public int currentCooldown;
    [ES3Serializable]
    public bool isMandatory;
    [ES3Serializable]
    public string tooltip;

    /// <summary>
    /// FindServiceByID compares ids with case-sensitive string.Equals, so the ids StoreServiceSheet
    /// assigns must equal these constants exactly.
    /// </summary>
    public const string POWER_SERVICE = "POWER_SERVICE";
    public const string INSURANCE_SERVICE = "INSURANCE_SERVICE";
    public const string JANITORIAL_SERVICE = "JANITORIAL_SERVICE";
    public const string SEC_INFORMANT = "SEC_INFORMANT";
    public const string WILD_FIXER = "WILD_FIXER";
    public const string BUY_REFERAL = "BUY_REFERAL";
    public const string SELL_REFERAL = "SELL_REFERAL";
    public const string CRIMINEL_NETWORK = "CRIMINEL_NETWORK";
    public const string CARTEL_PROTECTION = "CARTEL_PROTECTION";
    public const string CURRENT_CONVERTER_SERVICE = "CURRENT_CONVERTER_SERVICE";
    public const string DEBRIS_REMOVAL_SERVICE = "DEBRIS_REMOVAL_SERVICE";
    public const string BUTCHER_HUNTING_SERVICE = "BUTCHER_HUNTING_SERVICE";
    public const string HYPERTECH_SMUGGLER_SERVICE = "HYPERTECH_SMUGGLER_SERVICE";

    /// <summary>
    /// Added to dayCounter / 10 to form the normal janitorial cost in UpdateCost.
    /// </summary>
    public const int JANITORIAL_BASE_COST = 3;

    /// <summary>
    /// Returns a new list of thirteen services on each call, in this order; nothing here stores it
    /// into PlayerStore.
    /// </summary>
    public static List<StoreService> InitService()
    {
        List<StoreService> initServices =
            new List<StoreService>
            {
                StoreServiceSheet.CreatePowerService(),
                StoreServiceSheet.CreateInsuranceService(),
                StoreServiceSheet.CreateJanitorialService(),
                StoreServiceSheet.CreateInspectionInformationService(),
                StoreServiceSheet.CreateBuyReferalService(),
                StoreServiceSheet.CreateSellReferalService(),
                StoreServiceSheet.CreateCriminelNetwork(),
                StoreServiceSheet.CreateWildFixerService(),
                StoreServiceSheet.CreateCartelProtection(),
                StoreServiceSheet.CreateDebrisRemovalService(),
                StoreServiceSheet.CreateButcherHuntingService(),
                StoreServiceSheet.CreateCurrentConverterService(),
                StoreServiceSheet.CreateHypertechSmugglerService()
            };
        return initServices;
    }

    /// <summary>
    /// Unlocked alone is not enough; the service must also be in use.
    /// </summary>
    public bool IsActive()
    {
        if (this.unlocked && this.isUsing)
        {
            return true;
        }
        return false;
    }

    public static StoreService GetPowerService()
    {
        return StoreService.FindServiceByID(POWER_SERVICE);
    }

    public static StoreService GetJanitorialService()
    {
        return StoreService.FindServiceByID(JANITORIAL_SERVICE);
    }

    public static StoreService GetInsuranceService()
    {
        return StoreService.FindServiceByID(INSURANCE_SERVICE);
    }

    public static StoreService GetInspectionEarlyWarningService()
    {
        return StoreService.FindServiceByID(SEC_INFORMANT);
    }

    public static StoreService GetBuyReferalService()
    {
        return StoreService.FindServiceByID(BUY_REFERAL);
    }

    public static StoreService GetWildFixerService()
    {
        return StoreService.FindServiceByID(WILD_FIXER);
    }

    public static StoreService GetSellReferalService()
    {
        return StoreService.FindServiceByID(SELL_REFERAL);
    }

    public static StoreService GetCriminelNetworkService()
    {
        return StoreService.FindServiceByID(CRIMINEL_NETWORK);
    }

    public static StoreService GetCartelProtectionService()
    {
        return StoreService.FindServiceByID(CARTEL_PROTECTION);
    }

    public static StoreService GetCurrentConverterService()
    {
        return StoreService.FindServiceByID(CURRENT_CONVERTER_SERVICE);
    }

    public static StoreService GetHypertechSmugglerService()
    {
        return StoreService.FindServiceByID(HYPERTECH_SMUGGLER_SERVICE);
    }

    public static StoreService GetDebrisRemovalService()
    {
        return StoreService.FindServiceByID(DEBRIS_REMOVAL_SERVICE);
    }

    public static StoreService GetButcherHuntingService()
    {
        return StoreService.FindServiceByID(BUTCHER_HUNTING_SERVICE);
    }

    /// <summary>
    /// Linear scan returning the first service whose id matches, or null; with duplicate ids only
    /// the earliest entry is ever found.
    /// </summary>
    public static StoreService FindServiceByID(string id)
    {
        foreach (StoreService service in PlayerStore.Instance.storeService)
        {
            if (service.id.Equals(id))
            {
                return service;
            }
        }
        return null;
    }

    /// <summary>
    /// Treats cartel protection as active once unlocked, whether or not isUsing is set.
    /// </summary>
    private static bool IsCartelProtectionActive()
    {
        StoreService cp = GetCartelProtectionService();
        return cp != null && cp.unlocked;
    }

    public static void HealIntroducedAfterLoad()
    {
        // Some service that were added later need to be added in the already made games
        if (GetCurrentConverterService() == null)
        {
            PlayerStore.Instance.storeService.Add(StoreServiceSheet.CreateCurrentConverterService());
        }
        if (GetHypertechSmugglerService() == null)
        {
            PlayerStore.Instance.storeService.Add(StoreServiceSheet.CreateHypertechSmugglerService());
        }
        if (GetDebrisRemovalService() == null)
        {
            PlayerStore.Instance.storeService.Add(StoreServiceSheet.CreateDebrisRemovalService());
        }
        if (GetButcherHuntingService() == null)
        {
            PlayerStore.Instance.storeService.Add(StoreServiceSheet.CreateButcherHuntingService());
        }

        // Runs after the additions above, so services appended by this method also get their
        // introduced flag evaluated.
        foreach (StoreService service in PlayerStore.Instance.storeService)
        {
            if (!service.introduced)
            {
                if (service.unlocked)
                {
                    // Some MUST be unlock at the game start but not discovered (cartel protection for Jack Jeferson or TIER3 perk LANDLORD and BM_GRACE grace period)
                    service.introduced = true;
                }
                else if (service.id.Equals(INSURANCE_SERVICE))
                {
                    // Insurance is marked introduced under the same two conditions that make
                    // UpdateCost keep it locked.
                    if (IsCartelProtectionActive() || StoreReputation.IsPerkUnlocked("BM_UNINSURABLE"))
                    {
                        service.introduced = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the start bonuses onto the current costs, so a second call adds them again; the three
    /// service lookups and the LANDLORD_GRACE upgrade are dereferenced directly and must exist.
    /// </summary>
    public static void ApplyDifficultyStart()
    {
        DifficultyRules rules = Difficulty.Rules;
        GetPowerService().cost += rules.startPowerCostBonus;
        GetJanitorialService().cost += rules.startJanitorialCostBonus;
        GetInsuranceService().cost += rules.startInsuranceCostBonus;
        PlayerStore.Instance.retailMarkup = rules.retailMarkup;
        NetworkUpgrade landlordGrace = NetworkUpgrade.GetUpgradeById("LANDLORD_GRACE");
        // State 2 when the rules grant the grace at start, 1 otherwise.
        landlordGrace.state = rules.landlordGraceOwnedAtStart ? 2 : 1;
    }

    /// <summary>
    /// Branches by id and overwrites cost outright for the wild fixer, janitorial, power, debris,
    /// butcher and insurance services, so an earlier cost value does not carry over for them.
    /// </summary>
    public void UpdateCost()
    {
        if (this.id.Equals(WILD_FIXER))
        {
            // The tier indexes WILD_FIXER_FEE from zero, so tier 1 reads the first fee; tiers 3
            // and 2 get upgrade titles, any other tier the base name.
            int tier = NetworkUpgrade.GetWildFixerTier();
            this.cost = NetworkUpgradeList.WILD_FIXER_FEE[tier - 1];
            if (tier == 3)
            {
                this.displayName = LocHelper.GetLocalizedNetworkUpgrade("network_WILD_FIXER3_title");
            }
            else if (tier == 2)
            {
                this.displayName = LocHelper.GetLocalizedNetworkUpgrade("network_WILD_FIXER2_title");
            }
            else
            {
                this.displayName = LocHelper.GetLocalizedMechanic("service_wild_fixer");
            }
        }

        if (this.id.Equals(INSURANCE_SERVICE))
        {
            // introduced must already be true, and cartel protection or BM_UNINSURABLE keeps
            // insurance locked; the insurance cost itself is set further down.
            this.unlocked = this.introduced && !IsCartelProtectionActive() && !StoreReputation.IsPerkUnlocked("BM_UNINSURABLE");
        }

        if (this.id.Equals(JANITORIAL_SERVICE))
        {
            // Sawyer crew unlocks janitorial before it is introduced. Example with integer
            // division: day 25 gives 25 / 10 + 3 = 5, or 2 + 75 = 77 while vandalized.
            this.unlocked = introduced || StartingPerk.IsSawyerCrew();
            this.cost = StoreStation.Instance.dayCounter / 10 + JANITORIAL_BASE_COST;
            if (PlayerStore.Instance.isVandalized)
            {
                this.cost = StoreStation.Instance.dayCounter / 10 + 75;
            }
        }

        // Both Exceptions, BeastNet can clean up for free from the begining, Sawyer use BeastNet.
        if (StartingPerk.IsSawyerCrew() && this.id.Equals(JANITORIAL_SERVICE))
        {
            // Example for Sawyer crew while vandalized: day 25 gives 25 / 5 + 30 = 35; otherwise
            // the cost is 0.
            this.cost = 0;
            if (PlayerStore.Instance.isVandalized)
            {
                // For Rival Store, Sawyer is off limit so you need to pay for your self ¯\_(ツ)_/¯
                this.cost = StoreStation.Instance.dayCounter / 5 + 30;
            }
        }

        // Runs after both janitorial branches, so BM_DISTRUSTED doubles whatever they left: 5
        // becomes 10, 0 stays 0.
        if (this.id.Equals(JANITORIAL_SERVICE) && StoreReputation.IsPerkUnlocked("BM_DISTRUSTED"))
        {
            this.cost *= 2;
        }

        if (this.id.Equals(POWER_SERVICE))
        {
            // Example: day 25 with a power multiplier of 2 gives (25 / 10 + 5) * 2 = 14.
            this.cost = (StoreStation.Instance.dayCounter / 10 + 5) * Difficulty.Rules.powerCostMultiplier;
            if (NetworkUpgrade.IsPowerHijackUnlocked() == true)
            {
                this.cost = 0;
                this.isUsing = true;
            }
            if (StoreStation.Instance.storeEventManager.IsBlackoutEventActive() == true)
            {
                this.cost = 0;
            }
            // Checked last, so a makeshift reactor overrides the isUsing = true set by power
            // hijack and leaves the service locked and unused.
            if (StartingPerk.IsMakeshiftReactor() == true)
            {
                this.cost = 0;
                this.isUsing = false;
                this.unlocked = false;
                return;
            }
        }
        else if (this.id.Equals(CURRENT_CONVERTER_SERVICE))
        {
            // This service's cost and state are left entirely to CurrentConverterHelper.
            CurrentConverterHelper.UpdateServiceCost(this);
            return;
        }
        else if (this.id.Equals(DEBRIS_REMOVAL_SERVICE))
        {
            // Unlocked only while DebrisHelper reports a service pile; when it is locked, isUsing
            // is cleared too so it is not left in use.
            this.unlocked = DebrisHelper.HasServicePile();
            this.cost = 50;
            if (this.unlocked == false)
            {
                this.isUsing = false;
                return;
            }
        }
        else if (this.id.Equals(BUTCHER_HUNTING_SERVICE))
        {
            // Needs both butcher hunting and the finished Sawyer butcher offer; if either is
            // missing, isUsing is cleared along with the lock.
            this.unlocked = StoreClientData.IsButcherHunting() == true && PlayerStore.Instance.storeClientData.isSawyerButcherOfferDone == true;
            this.cost = 500;
            this.displayName = LocHelper.GetLocalizedMechanic("service_butcher_hunting");
            if (this.unlocked == false)
            {
                this.isUsing = false;
                return;
            }
        }
        else if (this.id.Equals(INSURANCE_SERVICE))
        {
            // Integer division on the estimated value: 2000 gives 2000 / 400 + 3 = 8, and LLTARGET
            // makes it 16. The difficulty multiplier comes next, then the wild halving and the 1.5
            // factor, each applied in turn if both perks are held.
            this.cost = PlayerStore.Instance.GetTotalEstimatedValue() / 400 + 3;
            if (StoreReputation.IsPerkUnlocked("LLTARGET"))
            {
                this.cost *= 2;
            }
            this.cost *= Difficulty.Rules.insuranceCostMultiplier;
            if (StartingPerk.IsWildFavorite() == true)
            {
                this.cost = RNG.MultiplyAndRound(this.cost, .5);
            }
            if (StartingPerk.IsWildBadSide() == true)
            {
                this.cost = RNG.MultiplyAndRound(this.cost, 1.5);
            }
        }
    }

    /// <summary>
    /// Any nonzero currentCooldown, negatives included, counts as on cooldown.
    /// </summary>
    public bool IsOnCooldown()
    {
        if (this.currentCooldown == 0)
        {
            return false;
        }
        return true;
    }
}
