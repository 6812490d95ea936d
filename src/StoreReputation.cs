/*
 * Holds one faction's reputation score and its perks, and gives static helpers that act on the
 * faction list stored in PlayerStore.Instance.storeReputations. Changes reach a faction through
 * the instance ModReputation (faction, perk and difficulty multipliers), ModReputationRaw (no
 * multipliers) or SetReputation. Each of these clamps the score to -200..200 and then calls
 * UpdateReputation, which recomputes the unlock flag of every perk in every faction from its
 * threshold. InitReputation builds the list for a new game, and AddMissingPerksAfterLoad merges
 * perks that a loaded save lacks. OnItemTraded turns a trade value into a fractional reputation
 * change by dividing by REP_TRADE_DIVISOR.
 */
using Unity.Mathematics;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

/// <summary>
/// Instances are the per-faction records; the static members find a faction by comparing factionId
/// against each entry in order and use the first match.
/// </summary>
public class StoreReputation
{
    /// <summary>
    /// Raw score, fractional so that small trade gains add up; each method that changes it after
    /// creation clamps it to -200..200.
    /// </summary>
    [ES3Serializable]
    private double amount;

    [ES3Serializable]
    public string factionDisplay;
    [ES3Serializable]
    public string factionId;

    [ES3Serializable]
    public bool canVandalized = true;
    /// <summary>
    /// Change applied by ReportedClient; it starts at -8 and becomes 2 more negative per report,
    /// stopping at -20.
    /// </summary>
    [ES3Serializable]
    public int currentReportPenalty = -8;

    [ES3Serializable]
    public string factionColor1;
    [ES3Serializable]
    public string factionColor2;
    [ES3Serializable]
    public string factionColor3;

    [ES3Serializable]
    public List<StoreReputationPerk> perks;

    [ES3Serializable]
    public int strength;
    [ES3Serializable]
    public int influence;
    [ES3Serializable]
    public int maxInfluence;

    [ES3Serializable]
    public int actionCooldown;

    [ES3Serializable]
    public float repLossMultiplier = 1.0f;
    /// <summary>
    /// Trade and progress amounts are divided by this to become reputation, so a scaled trade value
    /// of 400 gives 1 point.
    /// </summary>
    public const int REP_TRADE_DIVISOR = 400;

    public const string FACTION_LOWER_LEVEL = "FACTION_LOWER_LEVEL";
    public const string FACTION_UPPER_LEVEL = "FACTION_UPPER_LEVEL";
    public const string FACTION_SECURITY = "FACTION_SECURITY";
    public const string FACTION_BLACK_MARKET = "FACTION_BLACK_MARKET";
    public const string FACTION_REVOLUTION = "FACTION_REVOLUTION";
    public const string FACTION_TOURIST = "FACTION_TOURIST";
    public const string FACTION_CHURCH = "FACTION_CHURCH";
    public const string FACTION_CARTEL = "FACTION_CARTEL";

    /// <summary>
    /// Starts with an empty perk list so a bare instance can be iterated; InitReputation replaces
    /// it with CreatePerks output.
    /// </summary>
    public StoreReputation()
    {
        perks = new List<StoreReputationPerk>();
    }

    #region GETTERS / SETTERS
    /// <summary>
    /// Casting truncates toward zero, so 12.9 reads as 12 and -3.7 reads as -3.
    /// </summary>
    public int GetReputation()
    {
        return (int)amount;
    }
    public double GetReputationExact()
    {
        return amount;
    }

    /// <summary>
    /// Sets the score exactly with no multipliers, but still clamps and refreshes perk unlocks.
    /// </summary>
    public void SetReputation(double value)
    {
        amount = value;
        CheckReputation();
    }
    /// <summary>
    /// Multipliers are applied in order: starting-perk and faction rules first, then the difficulty
    /// gain or loss multiplier chosen by sign. For example, -4 on the black market faction becomes
    /// -8, then is scaled by reputationLossMultiplier; +4 on the black market with Blabbermouth
    /// becomes +2 before the gain multiplier.
    /// </summary>
    public void ModReputation(double modValue)
    {
        if (StartingPerk.IsBlabbermouth() && modValue > 0)
        {
            if (factionId.Equals(StoreReputation.FACTION_BLACK_MARKET) || factionId.Equals(StoreReputation.FACTION_REVOLUTION))
                modValue *= 0.5;
        }
        if (StartingPerk.IsSycophant() && modValue > 0 && factionId.Equals(FACTION_UPPER_LEVEL))
        {
            modValue *= 1.25f;
        }
        if(factionId.Equals(FACTION_BLACK_MARKET) && modValue < 0)
        {
            modValue *= 2.0f;
        }
        // The UL_PETITION check looks across all factions' perks, so the Security penalty doubles
        // whenever that perk is unlocked or always active in any faction.
        if (StoreReputation.IsPerkUnlocked("UL_PETITION") && factionId.Equals(FACTION_SECURITY) && modValue < 0)
        {
            modValue *= 2.0f;
        }
        // A zero change skips both difficulty multipliers but still goes through the clamp and
        // perk refresh.
        if (modValue > 0)
        {
            modValue *= Difficulty.Rules.reputationGainMultiplier;
        }
        else if (modValue < 0)
        {
            modValue *= Difficulty.Rules.reputationLossMultiplier;
        }
        amount += modValue;
        CheckReputation();
    }

    /// <summary>
    /// Shared by every mutator so the range limit and perk flags never lag behind the score.
    /// </summary>
    private void CheckReputation()
    {
        // A score of 199.5 plus 3 becomes 200; -250 becomes -200.
        amount = math.clamp(amount, -200, 200);
        // This is static and walks every faction, so changing one faction refreshes perk flags
        // across the whole list.
        UpdateReputation();
    }

    /// <summary>
    /// Returns the state of the first perk whose id matches across all factions; an always-active
    /// perk counts as unlocked whatever its threshold.
    /// </summary>
    public static bool IsPerkUnlocked(string perkId)
    {
        foreach (var faction in PlayerStore.Instance.storeReputations)
        {
            foreach (var perk in faction.perks)
            {
                if (perk.perkId.Equals(perkId))
                {
                    return perk.isUnlocked || perk.isAlwaysActive;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Sets isUnlocked for every perk of every faction from that faction's current score; it must
    /// run after any direct change to amount.
    /// </summary>
    public static void UpdateReputation()
    {
        foreach (var storeReputation in PlayerStore.Instance.storeReputations)
        {
            foreach (var perk in storeReputation.perks)
            {
                // A negative threshold unlocks at or below it (threshold -30 unlocks at -30 or
                // -45); zero or a positive threshold unlocks at or above it (threshold 0 unlocks
                // at any score from 0 up).
                if (perk.perkThreshold < 0)
                {
                    if (storeReputation.amount <= perk.perkThreshold)
                    {
                        perk.isUnlocked = true;
                    }
                    else
                    {
                        perk.isUnlocked = false;
                    }
                }
                else
                {
                    if (storeReputation.amount >= perk.perkThreshold)
                    {
                        perk.isUnlocked = true;
                    }
                    else
                    {
                        perk.isUnlocked = false;

                    }
                }
            }
        }
    }
    #endregion
    #region STATICS
    /// <summary>
    /// Returns the display name of the first faction with this id, or "NONE" when the list has no
    /// match.
    /// </summary>
    public static string GetFactionNameByID(string id)
    {
        foreach(var storeReputation in PlayerStore.Instance.storeReputations)
        {
            if (storeReputation.factionId.Equals(id))
            {
                return storeReputation.factionDisplay;
            }
        }
        return "NONE";
    }
    public static bool IsFactionValid(string id)
    {
        foreach (var storeReputation in PlayerStore.Instance.storeReputations)
        {
            if (storeReputation.factionId.Equals(id))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Uses the third color string of the matching faction; with no match it returns the same
    /// string that InitReputation gives the lower level as its first color.
    /// </summary>
    public static string GetFactionColorByID(string id)
    {
        foreach (var storeReputation in PlayerStore.Instance.storeReputations)
        {
            if (storeReputation.factionId.Equals(id))
            {
                return storeReputation.factionColor3;
            }
        }
        return "8397bb";
    }
    /// <summary>
    /// Returns null when no faction matches, so callers must check before use.
    /// </summary>
    public static StoreReputation GetStoreReputation(string id)
    {
        foreach (var storeReputation in PlayerStore.Instance.storeReputations)
        {
            if (storeReputation.factionId.Equals(id))
            {
                return storeReputation;
            }
        }
        return null;
    }

    /// <summary>
    /// Converts a trade into reputation for the given faction: value is made positive, optionally
    /// feeds wildFavor, is rebased through BargainUIManager, then scaled by the client and item
    /// multipliers before being divided by REP_TRADE_DIVISOR. For example, 400 with a client
    /// multiplier of 1 for an upper-level faction becomes about 480, giving about 1.2 reputation
    /// before ModReputation's own multipliers.
    /// </summary>
    public static void OnItemTraded(string factionId, int value, int originalValue, StoreClient storeClient, bool isPlayerSold, GameItem gameItem)
    {
        // Sign is dropped here, so buys and sells both raise reputation; only the difficulty
        // multiplier inside ModReputation sees the sign.
        value = math.abs(value);
        if (Difficulty.Rules.tradeFavorRate > 0f)
        {
            // Favor is based on the unmodified originalValue and is added even when the faction is
            // not found further down.
            PlayerStore.Instance.wildFavor += RNG.MultiplyAndRound(math.abs(originalValue), Difficulty.Rules.tradeFavorRate);
        }
        // Rep multiplier
        float repMultiplier = (float)storeClient.GetTradeRepMultiplier(isPlayerSold);
        // When the player sold at a price different from originalValue, the client multiplier
        // gains 1, so 1.0 becomes 2.0.
        if (isPlayerSold && value != originalValue)
        {
            repMultiplier += 1;
        }

        // The value after this call is what every later multiplier acts on.
        value = BargainUIManager.GetPreBargainValue(gameItem, value);

        value = RNG.MultiplyAndRound(value, repMultiplier);

        // Rep Factions Increments on Selling/Buying
        StoreReputation factionReputation = StoreReputation.GetStoreReputation(factionId);
        // An unknown faction id leaves reputation unchanged, though wildFavor may already have
        // been raised.
        if (factionReputation != null)
        {
            // The stolen and contraband bonuses apply only when the player bought the item, not
            // when the player sold it.
            if (!isPlayerSold && StolenHelper.IsStolenItem(gameItem))
            {
                value = RNG.MultiplyAndRound(value, StolenHelper.GetStolenItemTradingRepBonus(gameItem));
            }

            if (!isPlayerSold && ContrabandHelper.IsSeriousContraband(gameItem))
            {
                // The contraband level is halved as a float and 1 is added, so level 2 multiplies
                // by 2.0 and level 3 by 2.5.
                value = RNG.MultiplyAndRound(value, (ContrabandHelper.GetContrabandLevelInInt(gameItem) / 2f + 1));
            }

            if (factionId.Equals(StoreReputation.FACTION_LOWER_LEVEL))
            {
                value = RNG.MultiplyAndRound(value, 0.66);
            }
            if (factionId.Equals(StoreReputation.FACTION_UPPER_LEVEL))
            {
                value = RNG.MultiplyAndRound(value, 1.2f);
            }
            if (StartingPerk.IsDiplomatic() && value > 0)
            {
                value = RNG.MultiplyAndRound(value, 1.33f);
            }
            // Dividing by a double keeps the fraction, so a scaled value of 100 adds 0.25 before
            // ModReputation's multipliers.
            factionReputation.ModReputation(value / (double)REP_TRADE_DIVISOR);
        }
    }

    /// <summary>
    /// Replaces any existing faction list, so all prior scores and perk states are discarded. The
    /// five core factions are added in a fixed order, which sets the order of every later lookup
    /// and iteration.
    /// </summary>
    public static void InitReputation()
    {
        PlayerStore.Instance.storeReputations = new List<StoreReputation>();

        // Lower Level
        StoreReputation storeRepLowerLevel = new StoreReputation();
        storeRepLowerLevel.factionDisplay = LocHelper.GetLocalizedClientName("faction_name_lower_level"); ;
        storeRepLowerLevel.factionId = FACTION_LOWER_LEVEL;
        storeRepLowerLevel.amount = 0;
        storeRepLowerLevel.factionColor1 = "8397bb";
        storeRepLowerLevel.factionColor2 = "645355";
        storeRepLowerLevel.factionColor3 = "98907c";
        storeRepLowerLevel.perks = StoreReputation.CreatePerks(FACTION_LOWER_LEVEL);
        PlayerStore.Instance.storeReputations.Add(storeRepLowerLevel);

        // Upper Level
        StoreReputation storeRepUpperLevel = new StoreReputation();
        storeRepUpperLevel.factionDisplay = LocHelper.GetLocalizedClientName("faction_name_upper_level"); ;
        storeRepUpperLevel.factionId = FACTION_UPPER_LEVEL;
        storeRepUpperLevel.amount = 0;
        storeRepUpperLevel.factionColor1 = "42a2aa";
        storeRepUpperLevel.factionColor2 = "743d70";
        storeRepUpperLevel.factionColor3 = "ac7b9a";
        storeRepUpperLevel.perks = StoreReputation.CreatePerks(FACTION_UPPER_LEVEL);
        PlayerStore.Instance.storeReputations.Add(storeRepUpperLevel);

        // Security
        StoreReputation storeRepSecurity = new StoreReputation();
        storeRepSecurity.factionDisplay = LocHelper.GetLocalizedClientName("faction_name_security"); ;
        storeRepSecurity.factionId = FACTION_SECURITY;
        storeRepSecurity.amount = 0;
        storeRepSecurity.factionColor1 = "c07d7d";
        storeRepSecurity.factionColor2 = "853737";
        storeRepSecurity.factionColor3 = "b16556";
        storeRepSecurity.perks = StoreReputation.CreatePerks(FACTION_SECURITY);
        PlayerStore.Instance.storeReputations.Add(storeRepSecurity);

        // Black Market
        StoreReputation storeRepBlackMarket = new StoreReputation();
        storeRepBlackMarket.factionDisplay = LocHelper.GetLocalizedClientName("faction_name_black_market"); ;
        storeRepBlackMarket.factionId = FACTION_BLACK_MARKET;
        storeRepBlackMarket.amount = 0;
        storeRepBlackMarket.factionColor1 = "515b66";
        storeRepBlackMarket.factionColor2 = "44464c";
        storeRepBlackMarket.factionColor3 = "737064";
        storeRepBlackMarket.perks = StoreReputation.CreatePerks(FACTION_BLACK_MARKET);
        // Only this faction gets a repLossMultiplier other than the default 1.0.
        storeRepBlackMarket.repLossMultiplier = 1.5f;
        PlayerStore.Instance.storeReputations.Add(storeRepBlackMarket);

        // Revolution
        StoreReputation storeRepRevolution = new StoreReputation();
        storeRepRevolution.factionDisplay = LocHelper.GetLocalizedClientName("faction_name_revolution"); ;
        storeRepRevolution.factionId = FACTION_REVOLUTION;
        storeRepRevolution.amount = 0;
        storeRepRevolution.factionColor1 = "548100";
        storeRepRevolution.factionColor2 = "413f2d";
        storeRepRevolution.factionColor3 = "848c60";
        storeRepRevolution.perks = StoreReputation.CreatePerks(FACTION_REVOLUTION);
        PlayerStore.Instance.storeReputations.Add(storeRepRevolution);        

        // The cartel faction is created only for the DRUG_DEALER start type; for other starts
        // cartel lookups return null or 0.
        if (PlayerStore.Instance.startType == NewGameData.StartType.DRUG_DEALER)
        {
            // Cartel
            StoreReputation storeRepCartel = new StoreReputation();
            storeRepCartel.factionDisplay = LocHelper.GetLocalizedClientName("faction_name_cartel"); ;
            storeRepCartel.factionId = FACTION_CARTEL;
            storeRepCartel.amount = 0;
            // The cartel reuses the same three color strings as the black market.
            storeRepCartel.factionColor1 = "515b66";
            storeRepCartel.factionColor2 = "44464c";
            storeRepCartel.factionColor3 = "737064";
            storeRepCartel.perks = StoreReputation.CreatePerks(FACTION_CARTEL);
            PlayerStore.Instance.storeReputations.Add(storeRepCartel);
        }
    }

    /// <summary>
    /// Each call builds new perk objects, so callers get their own copies. Any id not handled here,
    /// including FACTION_TOURIST and FACTION_CHURCH, gets an empty list.
    /// </summary>
    public static List<StoreReputationPerk> CreatePerks(string factionId)
    {
        switch (factionId)
        {
            case StoreReputation.FACTION_LOWER_LEVEL:
                return new List<StoreReputationPerk>
                {
                    StoreReputationPerk.LLReferral(),
                    StoreReputationPerk.LLTips(),
                    StoreReputationPerk.LLRareGood(),
                    StoreReputationPerk.LLTightLips(),
                    StoreReputationPerk.LLPillar(),
                    StoreReputationPerk.LLPoorReviews(),
                    StoreReputationPerk.LLDistrusted(),
                    StoreReputationPerk.LLLynch(),
                    StoreReputationPerk.LLTarget(),
                    StoreReputationPerk.LLAvoided(),
                };
            case StoreReputation.FACTION_UPPER_LEVEL:
                return new List<StoreReputationPerk>
                {
                    StoreReputationPerk.ULTouristTrap(),
                    StoreReputationPerk.ULPetition(),
                    StoreReputationPerk.ULDiscerningTaste(),
                    StoreReputationPerk.ULTips(),
                    StoreReputationPerk.ULCharity(),
                    StoreReputationPerk.ULGossip(),
                    StoreReputationPerk.ULHouseholdName(),
                    StoreReputationPerk.ULTopReview(),
                };
            case StoreReputation.FACTION_SECURITY:
                return new List<StoreReputationPerk>
                {
                    StoreReputationPerk.SecRequisition(),
                    StoreReputationPerk.SecAlarmIgnored(),
                    StoreReputationPerk.SecImmediateArrest(),
                    StoreReputationPerk.SecThoroughInspection(),
                    StoreReputationPerk.SecWatchlist(),
                    StoreReputationPerk.SecPriority(),
                    StoreReputationPerk.SecProtection(),
                    StoreReputationPerk.SecSurplus(),
                    StoreReputationPerk.SecVIP(),
                    StoreReputationPerk.SecTrusted(),
                    StoreReputationPerk.SecReliableVendor(),
                };
            case StoreReputation.FACTION_BLACK_MARKET:
                return new List<StoreReputationPerk>
                {
                    StoreReputationPerk.BMDistrusted(),
                    StoreReputationPerk.BMUninsurable(),
                    StoreReputationPerk.BMBroker(),
                    StoreReputationPerk.BMHonor(),
                    StoreReputationPerk.BMReliable(),
                    StoreReputationPerk.BMNetwork(),
                };
            case StoreReputation.FACTION_REVOLUTION:
                return new List<StoreReputationPerk>
                {
                    StoreReputationPerk.RevBlacklisted(),
                    StoreReputationPerk.RevRaidLoot(),
                    StoreReputationPerk.RevFriend(),
                    StoreReputationPerk.RevHit(),
                    StoreReputationPerk.RevQuartermaster(),
                    StoreReputationPerk.RevRequest(),
                };
            case StoreReputation.FACTION_CARTEL:
                return new List<StoreReputationPerk>
                {
                    StoreReputationPerk.CartelRetired(),
                    StoreReputationPerk.CartelIncreasedStipend(),
                    StoreReputationPerk.CartelReliableChemist(),
                    StoreReputationPerk.CartelAuthorizedExit(),
                };
            default:
                return new List<StoreReputationPerk>();
        }
    }


    /// <summary>
    /// Brings saved faction lists up to date with CreatePerks by adding any perk whose id is
    /// absent, without touching the saved state of perks that are already there.
    /// </summary>
    public static void AddMissingPerksAfterLoad()
    {
        // No faction list means there is nothing to merge, and perk unlocks are not recomputed.
        if (PlayerStore.Instance.storeReputations == null)
        {
            return;
        }

        foreach (var faction in PlayerStore.Instance.storeReputations)
        {
            // A saved faction with a null perk list gets an empty one, so the merge below adds
            // every perk.
            if (faction.perks == null)
            {
                faction.perks = new List<StoreReputationPerk>();
            }

            List<StoreReputationPerk> factionPerks = CreatePerks(faction.factionId);
            for (int i = 0; i < factionPerks.Count; i++)
            {
                StoreReputationPerk perk = factionPerks[i];
                if (!faction.perks.Exists(saved => saved.perkId == perk.perkId))
                {
                    // Inserting at min(i, count) keeps the defined order where possible: saved [A,
                    // C] with defined [A, B, C] inserts B at index 1, giving [A, B, C]; when the
                    // saved list is shorter the perk goes at the end.
                    faction.perks.Insert(Mathf.Min(i, faction.perks.Count), perk);
                }
            }
        }

        // New perks come with their default unlock flag, so all flags are recomputed from the
        // loaded scores.
        UpdateReputation();
    }


    /// <summary>
    /// Applies an integer change to every faction with this id through the instance ModReputation,
    /// then runs the achievement check once. A zero value returns at once, skipping both the UI
    /// notice and the achievement check.
    /// </summary>
    public static void ModReputation(string factionId, int value, bool notify = true)
    {
        if (value == 0)
        {
            return;
        }
        PlayerStore.Instance.storeReputations.ForEach(rep =>
        {
            if (rep.factionId.Equals(factionId))
            {
                // Gains to the lower level also add 40 wildFavor per point, so +3 adds 120; losses
                // add nothing.
                if(rep.factionId.Equals(FACTION_LOWER_LEVEL) && value > 0)
                {
                    PlayerStore.Instance.wildFavor += (value * 40);
                }

                rep.ModReputation(value);
                if (notify)
                {
                    // The notice shows the integer requested, not the amount after multipliers and
                    // clamping.
                    ReputationUIManager.Instance.NotifyReputation(factionId, value);
                }
            }
        });
        // Runs even when no faction matched the id.
        AchievementTracker.Instance.CheckPerfectMediator();
    }

    /// <summary>
    /// Same flow as ModReputation but without multipliers and without the lower-level wildFavor
    /// bonus; zero still returns early.
    /// </summary>
    public static void ModReputationRaw(string factionId, int value, bool notify = true)
    {
        if (value == 0)
        {
            return;
        }

        PlayerStore.Instance.storeReputations.ForEach(rep =>
        {
            if (rep.factionId.Equals(factionId))
            {
                rep.ModReputationRaw(value);
                if (notify)
                {
                    ReputationUIManager.Instance.NotifyReputation(factionId, value);
                }
            }
        });
        AchievementTracker.Instance.CheckPerfectMediator();
    }

    /// <summary>
    /// Adds the change unchanged, then clamps and refreshes perks like every other mutator.
    /// </summary>
    public void ModReputationRaw(double modValue)
    {
        amount += modValue;
        CheckReputation();
    }

    /// <summary>
    /// Applies the faction's current report penalty through ModReputation, so difficulty and
    /// faction multipliers apply to it, and the notice shows the penalty before them. The penalty
    /// then grows by 2 in magnitude, so successive reports give -8, -10, -12 and so on, reaching
    /// -20 on the seventh report and staying there.
    /// </summary>
    public static void ReportedClient(string factionId)
    {
        PlayerStore.Instance.storeReputations.ForEach(rep =>
        {
            if (rep.factionId.Equals(factionId))
            {
                rep.ModReputation(rep.currentReportPenalty);
                ReputationUIManager.Instance.NotifyReputation(factionId, rep.currentReportPenalty);

                rep.currentReportPenalty -= 2;
                if (rep.currentReportPenalty <= -20)
                {
                    rep.currentReportPenalty = -20;
                }
            }
        });
    }


    /// <summary>
    /// Returns the truncated Security score, or 0 when that faction is missing, which reads the
    /// same as a neutral score.
    /// </summary>
    public static int GetSecReputation()
    {
        foreach (var secStoreReputation in PlayerStore.Instance.storeReputations)
        {
            if (secStoreReputation.factionId.Equals(FACTION_SECURITY))
            {
                return (int)secStoreReputation.amount;
            }
        }
        return 0;
    }

    public static int GetRevReputation()
    {
        foreach (var revStoreReputation in PlayerStore.Instance.storeReputations)
        {
            if (revStoreReputation.factionId.Equals(FACTION_REVOLUTION))
            {
                return (int)revStoreReputation.amount;
            }
        }
        return 0;
    }
    public static int GetBMReputation()
    {
        foreach (var bmStoreReputation in PlayerStore.Instance.storeReputations)
        {
            if (bmStoreReputation.factionId.Equals(FACTION_BLACK_MARKET))
            {
                return (int)bmStoreReputation.amount;
            }
        }
        return 0;
    }

    public static int GetCartelReputation()
    {
        foreach (var cartelStoreReputation in PlayerStore.Instance.storeReputations)
        {
            if (cartelStoreReputation.factionId.Equals(FACTION_CARTEL))
            {
                return (int)cartelStoreReputation.amount;
            }
        }
        return 0;
    }

    /// <summary>
    /// These wrappers go through the static ModReputation, so each notifies the UI and runs the
    /// achievement check.
    /// </summary>
    public static void ModSecReputation(int amount)
    {
        ModReputation(FACTION_SECURITY, amount);
    }

    public static void ModRevReputation(int amount)
    {
        ModReputation(FACTION_REVOLUTION, amount);
    }

    /// <summary>
    /// Only changes a faction whose id equals FACTION_CHURCH; InitReputation adds none, so unless
    /// the list holds one, only the achievement check runs.
    /// </summary>
    public static void ModNCReputation(int amount)
    {
        ModReputation(FACTION_CHURCH, amount);
    }

    public static void ModCartelReputation(int amount)
    {
        ModReputation(FACTION_CARTEL, amount);
    }

    /// <summary>
    /// Removes every cartel entry; later cartel lookups then return null or 0 and cartel changes
    /// only run the achievement check.
    /// </summary>
    public static void RemoveCartelFaction()
    {
        PlayerStore.Instance.storeReputations.RemoveAll(rep => rep.factionId.Equals(FACTION_CARTEL));
    }

    /// <summary>
    /// Progress is scaled like trade value and still goes through all multipliers: 200 gives 0.5
    /// before them.
    /// </summary>
    public void ModProgressReputation(int progressAmount)
    {
        ModReputation(progressAmount / (double)REP_TRADE_DIVISOR);
    }



    // ----------
    public static StoreReputation GetSecFaction()
    {
        // Returns the first Security faction or null; the getters below follow the same
        // first-match, null-when-absent pattern.
        foreach (var secStoreReputation in PlayerStore.Instance.storeReputations)
        {
            if (secStoreReputation.factionId.Equals(FACTION_SECURITY))
            {
                return secStoreReputation;
            }
        }
        return null;
    }

    public static StoreReputation GetRevFaction()
    {
        foreach (var revStoreReputation in PlayerStore.Instance.storeReputations)
        {
            if (revStoreReputation.factionId.Equals(FACTION_REVOLUTION))
            {
                return revStoreReputation;
            }
        }
        return null;
    }
    public static StoreReputation GetBMFaction()
    {
        foreach (var bmStoreReputation in PlayerStore.Instance.storeReputations)
        {
            if (bmStoreReputation.factionId.Equals(FACTION_BLACK_MARKET))
            {
                return bmStoreReputation;
            }
        }
        return null;
    }

    public static StoreReputation GetULFaction()
    {
        foreach (var bmStoreReputation in PlayerStore.Instance.storeReputations)
        {
            if (bmStoreReputation.factionId.Equals(FACTION_UPPER_LEVEL))
            {
                return bmStoreReputation;
            }
        }
        return null;
    }
    /// <summary>
    /// Like the other score getters, this truncates toward zero and returns 0 when the faction is
    /// missing.
    /// </summary>
    public static int GetLLReputation()
    {
        foreach (var llStoreReputation in PlayerStore.Instance.storeReputations)
        {
            if (llStoreReputation.factionId.Equals(FACTION_LOWER_LEVEL))
            {
                return (int)llStoreReputation.amount;
            }
        }
        return 0;
    }
    public static int GetULReputation()
    {
        foreach (var bmStoreReputation in PlayerStore.Instance.storeReputations)
        {
            if (bmStoreReputation.factionId.Equals(FACTION_UPPER_LEVEL))
            {
                return (int)bmStoreReputation.amount;
            }
        }
        return 0;
    }

    public static void ModLLReputation(int amount)
    {
        ModReputation(FACTION_LOWER_LEVEL, amount);
    }
    public static void ModBMReputation(int amount)
    {
        ModReputation(FACTION_BLACK_MARKET, amount);
    }
    public static void ModULReputation(int amount)
    {
        ModReputation(FACTION_UPPER_LEVEL, amount);
    }
    /// <summary>
    /// Uses the faction named in the current client's blueprint; with no current client nothing
    /// changes and no notice is shown.
    /// </summary>
    public static void ModCurrentClientReputation(int amount, bool notify = true)
    {
        if (PlayerStore.Instance.currentClientInstance != null)
        {
            ModReputation(PlayerStore.Instance.currentClientInstance.GetClientBlueprint().clientFaction, amount, notify);
        }
    }

    /// <summary>
    /// Maps a score to a localized label in bands of 10. The upper bound of each band belongs to
    /// the next band: 9 is rep_neutral and 10 is rep_known. Zero goes to the negative branch and
    /// gives rep_neutral, as does anything from -9 to 9.
    /// </summary>
    public static string GetReputationStatus(int amount)
    {
        if (amount > 0)
        {
            if (amount < 10)
            {
                return LocHelper.GetLocalizedMechanic("rep_neutral");
            }
            else if (amount < 20)
            {
                return LocHelper.GetLocalizedMechanic("rep_known");
            }
            else if (amount < 30)
            {
                return LocHelper.GetLocalizedMechanic("rep_established");
            }
            else if (amount < 40)
            {
                return LocHelper.GetLocalizedMechanic("rep_recognized");
            }
            else if (amount < 50)
            {
                return LocHelper.GetLocalizedMechanic("rep_dependable");
            }
            else if (amount < 60)
            {
                return LocHelper.GetLocalizedMechanic("rep_recommended");
            }
            else if (amount < 70)
            {
                return LocHelper.GetLocalizedMechanic("rep_trusted");
            }
            else if (amount < 80)
            {
                return LocHelper.GetLocalizedMechanic("rep_highly_rated");
            }
            else if (amount < 90)
            {
                return LocHelper.GetLocalizedMechanic("rep_renowned");
            }
            else if (amount < 100)
            {
                return LocHelper.GetLocalizedMechanic("rep_esteemed");
            }
            else if (amount <= 200)
            {
                return LocHelper.GetLocalizedMechanic("rep_prestigious");
            }
            
        }
        else
        {
            // Below -100 the bands widen: -100 to -149 is rep_boycotted and -150 to -200 is
            // rep_blacklisted.
            if (amount > -10)
            {
                return LocHelper.GetLocalizedMechanic("rep_neutral");
            }
            else if (amount > -20)
            {
                return LocHelper.GetLocalizedMechanic("rep_inconsistent");
            }
            else if (amount > -30)
            {
                return LocHelper.GetLocalizedMechanic("rep_disfavored");
            }
            else if (amount > -40)
            {
                return LocHelper.GetLocalizedMechanic("rep_unreliable");
            }
            else if (amount > -50)
            {
                return LocHelper.GetLocalizedMechanic("rep_shady");
            }
            else if (amount > -60)
            {
                return LocHelper.GetLocalizedMechanic("rep_dubious");
            }
            else if (amount > -70)
            {
                return LocHelper.GetLocalizedMechanic("rep_questionable");
            }
            else if (amount > -80)
            {
                return LocHelper.GetLocalizedMechanic("rep_notorious");
            }
            else if (amount > -90)
            {
                return LocHelper.GetLocalizedMechanic("rep_disreputable");
            }
            else if (amount > -100)
            {
                return LocHelper.GetLocalizedMechanic("rep_avoided");
            }
            else if (amount > -150)
            {
                return LocHelper.GetLocalizedMechanic("rep_boycotted");
            }
            else if (amount >= -200)
            {
                return LocHelper.GetLocalizedMechanic("rep_blacklisted");
            }
        }

        // Reached only for scores above 200 or below -200, which clamped scores never are.
        return "";
    }

    /// <summary>
    /// Applies to the pure_white_injector item only: the freeNormal condition costs 4 lower-level
    /// points, and freeFree gives 1, which also adds 40 wildFavor through ModReputation.
    /// </summary>
    public static void CheckSoldNaloxgone(GameItem gameItem)
    {
        if (gameItem.identifier.Equals("pure_white_injector") && gameItem.IsConditionActive("freeNormal"))
        {
            ModLLReputation(-4);
        }
        else if (gameItem.identifier.Equals("pure_white_injector") && gameItem.IsConditionActive("freeFree"))
        {
            ModLLReputation(1);
        }
    }

    #endregion
    #region PERK SYSTEM
    /// <summary>
    /// Searches every faction's perks in list order and returns the first perk with this id, or
    /// null when none matches.
    /// </summary>
    public static StoreReputationPerk GetPerkByID(string perkId)
    {
        foreach(var storeReputation in PlayerStore.Instance.storeReputations)
        {
            foreach(var perk in storeReputation.perks)
            {
                if (perk.perkId.Equals(perkId))
                {
                    return perk;
                }
            }
        }
        return null;
    }
    #endregion
}
