/*
 * Keeps the selectable difficulty profiles, each pairing an id and menu order with localized text
 * providers and a DifficultyRules table. The four built-in profiles are built on first need and
 * cached, while mod profiles live in a separate static list that Register replaces by id and
 * RemoveMod clears by source. Lookups by id check mod profiles before built-ins, and Current takes
 * its id from the running session's PlayerStore, else NewGameData, else uses Normal, with
 * ResolveId mapping unknown or empty ids to Normal or Hard. GetEffectLines turns a profile's rules
 * into player-facing sentences by testing each cached DifficultyEffect against Normal's rules and
 * then appending the profile's own notes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of settings profiles: the vanilla modes plus anything registered through
/// ModHelper.RegisterDifficulty. Read a profile's tuning through Difficulty.Rules.
/// </summary>
public class Difficulty
{
    /// <summary>
    /// Ids of the built-in profiles; Vanilla gives them orders 100, 200, 300 and 400 in this
    /// sequence, which IsAtLeast and GetAll compare.
    /// </summary>
    public const string COZY = "cozy";
    public const string NORMAL = "normal";
    public const string HARD = "hard";
    public const string CHALLENGE = "challenge";

    /// <summary>Stable id; what saves and sessions store. Never changes once shipped.</summary>
    public string id;

    /// <summary>Where this profile sits in the intro menu, low to high.</summary>
    public int order;

    /// <summary>Mod id when registered by a mod, null for the built in profiles.</summary>
    public string source;

    /// <summary>Resolved on each use, so the text follows the current language.</summary>
    public Func<string> titleProvider;
    /// <summary>
    /// Same contract as titleProvider; a null provider makes GetSubtitle fall back to the id.
    /// </summary>
    public Func<string> subtitleProvider;

    /// <summary>Sprite key for the profile's icon.</summary>
    public string iconKey;

    /// <summary>
    /// Every built-in profile gets a table in Vanilla, and Register fills a missing one from
    /// Normal, so Rules can read it without a null check for any registered profile.
    /// </summary>
    public DifficultyRules rules;

    /// <summary>
    /// Profiles added through Register, kept apart from the built-ins so RemoveMod can drop them
    /// without touching the cached built-in list.
    /// </summary>
    private static readonly List<Difficulty> modded = new List<Difficulty>();

    // Built once on demand.
    private static List<Difficulty> vanilla;

    /// <summary>Title in the current language.</summary>
    public string GetTitle()
    {
        // Goes through Resolve, so a missing or throwing provider gives the id rather than null or
        // an exception.
        return Resolve(titleProvider);
    }
    
    /// <summary>Subtitle in the current language.</summary>
    public string GetSubtitle()
    {
        return Resolve(subtitleProvider);
    }

    /// <summary>True when this profile's order is at or above the one named, e.g. IsAtLeast(HARD).</summary>
    public bool IsAtLeast(string difficultyId)
    {
        // An unknown id gives false whatever this profile's order, e.g. IsAtLeast("missing") is
        // false even for Challenge; Hard checking IsAtLeast(NORMAL) compares 300 >= 200 and gives
        // true.
        Difficulty d = Get(difficultyId);
        return d != null && order >= d.order;
    }

    private string Resolve(Func<string> provider)
    {
        // With no provider the id stands in for the text, and an empty string only if the id is
        // null too.
        if (provider == null)
        {
            return id ?? "";
        }

        // A provider that returns null gives "", and one that throws is logged and replaced by the
        // id, so menu code always gets a non-null string.
        try
        {
            return provider() ?? "";
        }
        catch (Exception e)
        {
            Debug.LogError($"[Difficulty] Text provider of '{id}' threw: {e}");
            return id ?? "";
        }
    }

    /// <summary>All profiles in menu order. Ties are broken by id.</summary>
    public static List<Difficulty> GetAll()
    {
        // Builds a fresh list on each call, so callers may sort or edit it without touching the
        // cached built-ins or the mod list.
        List<Difficulty> all = new List<Difficulty>(Vanilla());
        all.AddRange(modded);
        // Orders by menu order, then by ordinal id for equal orders, e.g. a mod profile with order
        // 250 lands between Normal (200) and Hard (300), and two mods both at 250 sort by id.
        all.Sort((a, b) =>
        {
            int byOrder = a.order.CompareTo(b.order);
            return byOrder != 0 ? byOrder : string.CompareOrdinal(a.id, b.id);
        });
        return all;
    }

    /// <summary>
    /// Returns null for a null, empty or unregistered id, so callers other than Current must check
    /// the result.
    /// </summary>
    public static Difficulty Get(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }

        // Mod profiles are searched first; Register refuses built-in ids, so in practice an id
        // matches in only one of the two lists.
        foreach (Difficulty d in modded)
        {
            if (d.id == id)
            {
                return d;
            }
        }

        // Calling Vanilla here builds the built-in list on first use, so Get works before anything
        // else has touched the registry.
        foreach (Difficulty d in Vanilla())
        {
            if (d.id == id)
            {
                return d;
            }
        }

        return null;
    }

    public static Difficulty Normal => Get(NORMAL);
    public static Difficulty Hard => Get(HARD);

    // Saves from before the id existed only kept the flag; an unknown id means a mod's profile is no longer installed.
    private static readonly HashSet<string> warnedUnknown = new HashSet<string>();

    /// <summary>
    /// Turns a stored id plus the older hard-mode flag into an id Get is sure to find, e.g.
    /// ("cozy", false) gives "cozy", and ("", true) gives "hard".
    /// </summary>
    public static string ResolveId(string difficultyId, bool legacyHardMode)
    {
        if (!string.IsNullOrEmpty(difficultyId))
        {
            // A known id wins over the flag, so a Cozy save whose flag is set still plays as Cozy.
            if (Get(difficultyId) != null)
            {
                return difficultyId;
            }

            // The set is static, so each unknown id is warned about at most once while the game
            // runs, however often Current is read.
            if (!warnedUnknown.Contains(difficultyId))
            {
                warnedUnknown.Add(difficultyId);
                Debug.LogWarning($"[Difficulty] Unknown difficulty '{difficultyId}' (a mod's?); playing it as " +
                                 (legacyHardMode ? HARD : NORMAL));
            }
        }

        // Both fallbacks are built-in ids, so Get on the result never returns null, e.g. an
        // unregistered "mod_x" with the flag set resolves to "hard".
        return legacyHardMode ? HARD : NORMAL;
    }

    /// <summary>The profile in force: the one a running session carries, else the saved one, else Normal in the intro menu.</summary>
    public static Difficulty Current
    {
        get
        {
            // A running session takes priority over the pending new-game settings, so once a game
            // has started its stored id decides the rules.
            if (PlayerStore.Instance != null)
            {
                return Get(ResolveId(PlayerStore.Instance.difficultyId, PlayerStore.Instance.isHardMode));
            }

            // Covers the time between choosing settings and the session store existing.
            if (NewGameData.Instance != null)
            {
                return Get(ResolveId(NewGameData.Instance.difficultyId, NewGameData.Instance.hardMode));
            }

            // With neither store present (for instance in the intro menu) the Normal profile is in
            // force.
            return Normal;
        }
    }

    /// <summary>The rules of the profile in force.</summary>
    public static DifficultyRules Rules => Current.rules;

    /// <summary>The old question, kept for call sites that haven't been moved onto named rules.</summary>
    public static bool IsHardOrAbove()
    {
        // Compares menu orders, so any mod profile with an order of 300 or more also counts as
        // hard.
        return Current.IsAtLeast(HARD);
    }

    /// <summary>
    /// Add a profile. A vanilla id is refused; ModHelper.ModifyDifficulty is how a mod changes one of those.
    /// A missing rule table is filled from Normal.
    /// </summary>
    public static void Register(Difficulty difficulty)
    {
        // A profile without an id could never be found by Get or kept in a save, so it is refused
        // before anything is stored.
        if (difficulty == null || string.IsNullOrEmpty(difficulty.id))
        {
            Debug.LogError("[Difficulty] A difficulty needs an id");
            return;
        }

        // Only built-in ids are refused here; an id already used by a mod is allowed and replaces
        // that profile below.
        foreach (Difficulty d in Vanilla())
        {
            if (d.id == difficulty.id)
            {
                Debug.LogError($"[Difficulty] '{difficulty.id}' is a vanilla difficulty id; use "
                               + "ModHelper.ModifyDifficulty to change it, or pick another id");
                return;
            }
        }

        // A profile registered without rules gets a table from Normal.rules.Clone(), so Rules
        // never returns null for it.
        if (difficulty.rules == null)
        {
            difficulty.rules = Normal.rules.Clone();
        }

        // Removing any entry with the same id first keeps ids unique in the mod list, so the last
        // registration wins and moves to the end.
        modded.RemoveAll(d => d.id == difficulty.id);
        modded.Add(difficulty);
    }

    /// <summary>Drop every profile a mod registered.</summary>
    public static int RemoveMod(string modId)
    {
        // A null or empty mod id removes nothing, so built-in profiles (whose source is null) can
        // never be matched here.
        if (string.IsNullOrEmpty(modId))
        {
            return 0;
        }

        // Returns how many profiles were removed; zero when the mod registered none.
        return modded.RemoveAll(d => d.source == modId);
    }

    private static List<Difficulty> Vanilla()
    {
        // The list and its Difficulty objects are built once and then shared, so any later change
        // to a built-in profile's rules stays in force for the rest of the run.
        if (vanilla != null)
        {
            return vanilla;
        }

        // Each table below is built locally and handed to one CreateVanilla call at the end; the
        // local variable names do not decide which profile gets the table, the argument order
        // there does.
        DifficultyRules normal = new DifficultyRules
        {
            retailMarkup = 20,
            rentIncreaseMultiplier = 1.025f,
            landlordGraceOwnedAtStart = true,
            powerCostMultiplier = 1,
            insuranceCostMultiplier = 1,
            startPowerCostBonus = 0,
            startJanitorialCostBonus = 0,
            startInsuranceCostBonus = 0,
            appraisalJoinCostMultiplier = 1,
            vendorPermitFee = 500,
            newCustomerDiscount = 75,
            upgradePriceMultiplier = 1.0f,
            supplierMarkupMultiplier = 1.0f,
            inventorMarkup = 0,
            retiredSupplierMarkup = 0,
            merchantDiscount = 10,
            scalperMarkupBase = 0,
            scalperMarkupPerDay = 0.5f,
            propertyBasePrice = 12000,
            propertyPriceIncreasePerDay = 25,
            propertyPriceIncreaseCap = 3000,
            mortgageInterestRate = 25,
            mortgageWeeks = 8,
            mortgageDownPaymentShare = 0.2f,
            reputationGainMultiplier = 1.5f,
            reputationLossMultiplier = 0.5f,
            appraisalProgressGainMultiplier = 1.25f,
            appraisalProgressLossMultiplier = 0.5f,
            tradeFavorRate = 0.10f,
            wildServiceFavorRefund = 0.75f,
            networkIntroFavor = 300,
            augKillPresenceDrop = 25,
            augLeftAlivePresenceRise = 10,
            augWarning = true,
            augGameOverAtFullPresence = false,
            louDemandValue = 500,
            wildBailout = true,
            wildReminders = true,
            displayCaseTip = true,
            eventEndCountdown = true,
            impostorTell = true
        };

        DifficultyRules hard = new DifficultyRules
        {
            retailMarkup = 15,
            rentIncreaseMultiplier = 1.050f,
            landlordGraceOwnedAtStart = true,
            powerCostMultiplier = 1,
            insuranceCostMultiplier = 1,
            startPowerCostBonus = 0,
            startJanitorialCostBonus = 0,
            startInsuranceCostBonus = 0,
            appraisalJoinCostMultiplier = 1,
            vendorPermitFee = 1500,
            newCustomerDiscount = 75,
            upgradePriceMultiplier = 1.0f,
            supplierMarkupMultiplier = 1.0f,
            inventorMarkup = 15,
            retiredSupplierMarkup = 15,
            merchantDiscount = 15,
            scalperMarkupBase = 15,
            scalperMarkupPerDay = 1f,
            propertyBasePrice = 12000,
            propertyPriceIncreasePerDay = 50,
            propertyPriceIncreaseCap = 5000,
            mortgageInterestRate = 50,
            mortgageWeeks = 12,
            mortgageDownPaymentShare = 0.15f,
            reputationGainMultiplier = 1.0f,
            reputationLossMultiplier = 1.0f,
            appraisalProgressGainMultiplier = 1f,
            appraisalProgressLossMultiplier = 1f,
            tradeFavorRate = 0.05f,
            wildServiceFavorRefund = 0.5f,
            networkIntroFavor = 200,
            augKillPresenceDrop = 25,
            augLeftAlivePresenceRise = 10,
            augWarning = true,
            augGameOverAtFullPresence = false,
            louDemandValue = 750,
            wildBailout = true,
            wildReminders = true,
            displayCaseTip = true,
            eventEndCountdown = true,
            impostorTell = true
        };

        DifficultyRules obscure = new DifficultyRules
        {
            retailMarkup = 0,
            rentIncreaseMultiplier = 1.1f,
            landlordGraceOwnedAtStart = false,
            powerCostMultiplier = 2,
            insuranceCostMultiplier = 2,
            startPowerCostBonus = 3,
            startJanitorialCostBonus = 3,
            startInsuranceCostBonus = 4,
            appraisalJoinCostMultiplier = 2,
            vendorPermitFee = 2000,
            newCustomerDiscount = 35,
            upgradePriceMultiplier = 1.5f,
            supplierMarkupMultiplier = 2.0f,
            inventorMarkup = 50,
            retiredSupplierMarkup = 30,
            merchantDiscount = 20,
            scalperMarkupBase = 25,
            scalperMarkupPerDay = 2f,
            propertyBasePrice = 24000,
            propertyPriceIncreasePerDay = 50,
            propertyPriceIncreaseCap = 10000,
            mortgageInterestRate = 75,
            mortgageWeeks = 16,
            mortgageDownPaymentShare = 0.125f,
            reputationGainMultiplier = 0.75f,
            reputationLossMultiplier = 1.25f,
            appraisalProgressGainMultiplier = 1f,
            appraisalProgressLossMultiplier = 1.5f,
            tradeFavorRate = 0.0f,
            wildServiceFavorRefund = 0.25f,
            networkIntroFavor = 100,
            augKillPresenceDrop = 10,
            augLeftAlivePresenceRise = 15,
            augWarning = false,
            augGameOverAtFullPresence = true,
            louDemandValue = 1000,
            wildBailout = false,
            wildReminders = false,
            displayCaseTip = false,
            eventEndCountdown = false,
            impostorTell = false
        };

        DifficultyRules tough = new DifficultyRules
        {
            retailMarkup = 0,
            rentIncreaseMultiplier = 1.1f,
            landlordGraceOwnedAtStart = false,
            powerCostMultiplier = 2,
            insuranceCostMultiplier = 3,
            startPowerCostBonus = 3,
            startJanitorialCostBonus = 3,
            startInsuranceCostBonus = 5,
            appraisalJoinCostMultiplier = 3,
            vendorPermitFee = 3000,
            newCustomerDiscount = 10,
            upgradePriceMultiplier = 2.0f,
            supplierMarkupMultiplier = 3.0f,
            inventorMarkup = 100,
            retiredSupplierMarkup = 45,
            merchantDiscount = 25,
            scalperMarkupBase = 25,
            scalperMarkupPerDay = 3f,
            propertyBasePrice = 36000,
            propertyPriceIncreasePerDay = 100,
            propertyPriceIncreaseCap = 20000,
            mortgageInterestRate = 100,
            mortgageWeeks = 16,
            mortgageDownPaymentShare = 0.2f,
            reputationGainMultiplier = 0.5f,
            reputationLossMultiplier = 2.0f,
            appraisalProgressGainMultiplier = 0.75f,
            appraisalProgressLossMultiplier = 2f,
            tradeFavorRate = 0.0f,
            wildServiceFavorRefund = 0.15f,
            networkIntroFavor = 0,
            augKillPresenceDrop = 8,
            augLeftAlivePresenceRise = 16,
            augWarning = false,
            augGameOverAtFullPresence = true,
            louDemandValue = 1500,
            wildBailout = false,
            wildReminders = false,
            displayCaseTip = false,
            eventEndCountdown = false,
            impostorTell = false
        };

        // Pairs each built-in id with its menu order, text keys and the rules table passed in the
        // last argument.
        vanilla = new List<Difficulty>
        {
            CreateVanilla(COZY, 100, "difficulty_cozy_title", "Price Gouge",
                "difficulty_cozy_subtitle", "Cozy Mode", normal),
            CreateVanilla(NORMAL, 200, "difficulty_normal_title", "Mark Up",
                "difficulty_normal_subtitle", "Normal Mode", hard),
            CreateVanilla(HARD, 300, "difficulty_hard_title", "Thin Margins",
                "difficulty_hard_subtitle", "Hard Mode", obscure),
            CreateVanilla(CHALLENGE, 400, "difficulty_challenge_title", "Red Ink",
                "difficulty_challenge_subtitle", "Challenge Mode", tough)
        };

        return vanilla;
    }

    private static Difficulty CreateVanilla(string id, int order, string titleKey, string titleEnglish,
        string subtitleKey, string subtitleEnglish, DifficultyRules rules)
    {
        // The providers capture the key and look it up on every call, so titles change with the
        // current language; source stays null, which marks the profile as built in.
        return new Difficulty
        {
            id = id,
            order = order,
            titleProvider = () => LocHelper.GetLocalizedMainMenu(titleKey),
            subtitleProvider = () => LocHelper.GetLocalizedMainMenu(subtitleKey),
            rules = rules
        };
    }

    /// <summary>
    /// One line per concept. GetEffectLines keeps the concepts a profile changes relative to Normal
    /// (and all of them for Normal), so later profiles need no new entries here.
    /// </summary>
    public class DifficultyEffect
    {
        /// <summary>
        /// Names the effect in the error log when differs or describe throws.
        /// </summary>
        public string key;

        /// <summary>True when the profile differs from Normal in any rule this line describes.</summary>
        public Func<DifficultyRules, DifficultyRules, bool> differs;

        /// <summary>Phrases one rule as a player effect.</summary>
        public Func<DifficultyRules, string> describe;
    }

    /// <summary>
    /// Filled on first read of Effects and reused after that.
    /// </summary>
    private static List<DifficultyEffect> effects;

    public static List<DifficultyEffect> Effects
    {
        // Builds the effect list on first read and caches it.
        get { return effects ?? (effects = CreateEffects()); }
    }

    /// <summary>
    /// Extra per-profile lines that GetEffectLines adds after the rule-based ones, resolved on each
    /// call so they follow the current language.
    /// </summary>
    public readonly List<Func<string>> notes = new List<Func<string>>();

    /// <summary>The effect list for one profile, reworded as the player experiences it.</summary>
    public static List<string> GetEffectLines(Difficulty difficulty)
    {
        List<string> lines = new List<string>();
        // A null profile gives an empty list rather than an exception.
        if (difficulty == null)
        {
            return lines;
        }

        // Every comparison is made against the Normal profile's table.
        DifficultyRules normal = Normal.rules;
        // For Normal itself every effect is described, since comparing it with itself would
        // otherwise produce no lines at all.
        bool describeAll = difficulty.id == NORMAL;

        foreach (DifficultyEffect effect in Effects)
        {
            // A throwing effect is logged and skipped, so one bad rule description does not blank
            // the whole list.
            try
            {
                if (describeAll || effect.differs(difficulty.rules, normal))
                {
                    string sentence = effect.describe(difficulty.rules);
                    if (!string.IsNullOrEmpty(sentence))
                    {
                        lines.Add(sentence);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"[Difficulty] Effect '{effect.key}' threw: {e}");
            }
        }

        // Notes pass through Resolve, so a null or throwing note adds the profile's id as a line,
        // while one that returns null or "" adds nothing.
        foreach (Func<string> note in difficulty.notes)
        {
            string sentence = difficulty.Resolve(note);
            if (!string.IsNullOrEmpty(sentence))
            {
                lines.Add(sentence);
            }
        }

        return lines;
    }

    /// <summary>
    /// Looks the key up through LocHelper's main menu text, with args filled into its placeholders.
    /// </summary>
    private static string Text(string key, string english, params object[] args)
    {
        return LocHelper.GetLocalizedMainMenu(key, args);
    }

    /// <summary>
    /// Turns a fraction into a whole percentage, e.g. 1.1f - 1f gives 0.100000024, which rounds to
    /// 10.
    /// </summary>
    private static int Percent(float rate)
    {
        return Mathf.RoundToInt(rate * 100f);
    }

    /// <summary>
    /// Goes through decimal so the printed multiplier has at most two decimals, e.g. 1.25f shows as
    /// 1.25.
    /// </summary>
    private static decimal Multiplier(float value)
    {
        return Math.Round((decimal)value, 2);
    }

    private static List<DifficultyEffect> CreateEffects()
    {
        return new List<DifficultyEffect>
        {
            new DifficultyEffect
            {
                // A markup of zero or below reads as "no markup"; a table with 15 gives the line
                // with 15 as its percentage.
                key = "retail_markup",
                differs = (r, n) => r.retailMarkup != n.retailMarkup,
                describe = r => r.retailMarkup <= 0
                    ? Text("difficulty_effect_no_markup", "No retail markup when selling")
                    : Text("difficulty_effect_markup", "Retail markup of {0}% when selling", r.retailMarkup)
            },
            new DifficultyEffect
            {
                key = "rent_increase",
                differs = (r, n) => !Mathf.Approximately(r.rentIncreaseMultiplier, n.rentIncreaseMultiplier),
                describe = r => Text("difficulty_effect_rent_increase", "Rent increases by {0}% each time",
                    Percent(r.rentIncreaseMultiplier - 1f))
            },
            new DifficultyEffect
            {
                key = "service_fees",
                differs = (r, n) => r.powerCostMultiplier != n.powerCostMultiplier
                                    || r.insuranceCostMultiplier != n.insuranceCostMultiplier
                                    || r.startPowerCostBonus != n.startPowerCostBonus
                                    || r.startJanitorialCostBonus != n.startJanitorialCostBonus
                                    || r.startInsuranceCostBonus != n.startInsuranceCostBonus,
                describe = r =>
                {
                    DifficultyRules baseline = Normal.rules;
                    // Folds all five fee settings into one sum, e.g. 2+2+3+3+4 = 14 against a
                    // baseline of 1+1+0+0+0 = 2 gives the "higher" line.
                    int total = r.powerCostMultiplier + r.insuranceCostMultiplier
                                                      + r.startPowerCostBonus + r.startJanitorialCostBonus
                                                      + r.startInsuranceCostBonus;
                    int reference = baseline.powerCostMultiplier + baseline.insuranceCostMultiplier
                                                                 + baseline.startPowerCostBonus + baseline.startJanitorialCostBonus
                                                                 + baseline.startInsuranceCostBonus;
                    // If fees move in opposite directions and the sums match, the line reads
                    // "standard" even though differs found a change.
                    if (total != reference)
                    {
                        return total > reference
                            ? Text("difficulty_effect_higher_service_fees", "Higher nightly service fees")
                            : Text("difficulty_effect_lower_service_fees", "Lower nightly service fees");
                    }

                    return Text("difficulty_effect_standard_service_fees", "Standard nightly service fees");
                }
            },
            new DifficultyEffect
            {
                key = "vendor_permit",
                differs = (r, n) => r.vendorPermitFee != n.vendorPermitFee,
                describe = r => Text("difficulty_effect_vendor_permit", "Vendor permit costs {0}", r.vendorPermitFee)
            },
            new DifficultyEffect
            {
                key = "upgrade_prices",
                differs = (r, n) => !Mathf.Approximately(r.upgradePriceMultiplier, n.upgradePriceMultiplier),
                describe = r =>
                {
                    // A multiplier of 1 reads as standard; above it, 1.5 gives "cost 50% more";
                    // below it, 0.8 gives "cost 20% less".
                    if (Mathf.Approximately(r.upgradePriceMultiplier, 1f))
                    {
                        return Text("difficulty_effect_standard_upgrade_prices", "Standard upgrade prices");
                    }

                    return r.upgradePriceMultiplier > 1f
                        ? Text("difficulty_effect_upgrades_pricier", "Upgrades cost {0}% more",
                            Percent(r.upgradePriceMultiplier - 1f))
                        : Text("difficulty_effect_upgrades_cheaper", "Upgrades cost {0}% less",
                            Percent(1f - r.upgradePriceMultiplier));
                }
            },
            new DifficultyEffect
            {
                key = "supplier_markup",
                differs = (r, n) => !Mathf.Approximately(r.supplierMarkupMultiplier, n.supplierMarkupMultiplier)
                                    || r.retiredSupplierMarkup != n.retiredSupplierMarkup,
                describe = r =>
                {
                    DifficultyRules baseline = Normal.rules;
                    // Adds the signs of the two comparisons, so a higher multiplier (+1) with a
                    // lower retired-supplier markup (-1) sums to 0 and reads as standard.
                    int delta = r.supplierMarkupMultiplier.CompareTo(baseline.supplierMarkupMultiplier)
                                + r.retiredSupplierMarkup.CompareTo(baseline.retiredSupplierMarkup);
                    if (delta != 0)
                    {
                        return delta > 0
                            ? Text("difficulty_effect_supplier_pricier", "Suppliers charge a higher markup")
                            : Text("difficulty_effect_supplier_cheaper", "Suppliers charge a lower markup");
                    }

                    return Text("difficulty_effect_standard_supplier_markup", "Standard supplier markup");
                }
            },
            new DifficultyEffect
            {
                key = "property",
                differs = (r, n) => r.propertyBasePrice != n.propertyBasePrice
                                    || r.propertyPriceIncreasePerDay != n.propertyPriceIncreasePerDay
                                    || r.propertyPriceIncreaseCap != n.propertyPriceIncreaseCap
                                    || r.mortgageInterestRate != n.mortgageInterestRate
                                    || r.mortgageWeeks != n.mortgageWeeks
                                    || !Mathf.Approximately(r.mortgageDownPaymentShare, n.mortgageDownPaymentShare),
                describe = r =>
                {
                    DifficultyRules baseline = Normal.rules;
                    // The first factor that differs decides: base price, then interest rate, then
                    // per-day rise times cap; e.g. a per-day rise of 100 with a cap of 2500
                    // against 50 and 5000 gives 250000 each side and reads as standard.
                    int delta = r.propertyBasePrice != baseline.propertyBasePrice
                        ? r.propertyBasePrice.CompareTo(baseline.propertyBasePrice)
                        : r.mortgageInterestRate != baseline.mortgageInterestRate
                            ? r.mortgageInterestRate.CompareTo(baseline.mortgageInterestRate)
                            : (r.propertyPriceIncreasePerDay * r.propertyPriceIncreaseCap)
                                .CompareTo(baseline.propertyPriceIncreasePerDay * baseline.propertyPriceIncreaseCap);
                    if (delta != 0)
                    {
                        return delta > 0
                            ? Text("difficulty_effect_higher_property_price", "Higher property price")
                            : Text("difficulty_effect_lower_property_price", "Lower property price");
                    }

                    return Text("difficulty_effect_standard_property_price", "Standard property price");
                }
            },
            new DifficultyEffect
            {
                key = "reputation_gain",
                differs = (r, n) => !Mathf.Approximately(r.reputationGainMultiplier, n.reputationGainMultiplier),
                describe = r => Text("difficulty_effect_reputation_gain", "Reputation gains x{0}",
                    Multiplier(r.reputationGainMultiplier))
            },
            new DifficultyEffect
            {
                key = "reputation_loss",
                differs = (r, n) => !Mathf.Approximately(r.reputationLossMultiplier, n.reputationLossMultiplier),
                describe = r => Text("difficulty_effect_reputation_loss", "Reputation losses x{0}",
                    Multiplier(r.reputationLossMultiplier))
            },
            new DifficultyEffect
            {
                key = "wild_favor",
                differs = (r, n) => !Mathf.Approximately(r.tradeFavorRate, n.tradeFavorRate)
                                    || !Mathf.Approximately(r.wildServiceFavorRefund, n.wildServiceFavorRefund),
                describe = r =>
                {
                    DifficultyRules baseline = Normal.rules;
                    // Sums trade rate and service refund, e.g. 0.0 + 0.25 = 0.25 against a
                    // baseline of 0.05 + 0.5 = 0.55 gives the "reduced" line.
                    float favor = r.tradeFavorRate + r.wildServiceFavorRefund;
                    float reference = baseline.tradeFavorRate + baseline.wildServiceFavorRefund;
                    if (!Mathf.Approximately(favor, reference))
                    {
                        return favor > reference
                            ? Text("difficulty_effect_more_wild_favor", "Increased Wild's favor gains")
                            : Text("difficulty_effect_less_wild_favor", "Reduced Wild's favor gains");
                    }

                    return Text("difficulty_effect_standard_wild_favor", "Standard Wild's favor gains");
                }
            }
        };
    }
}
