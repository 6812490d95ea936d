/*
 * Static helpers for augmented clients ("augs") in the store. The code classifies a shot at a
 * client, applies the payout, reputation and presence changes for a good kill or a manslaughter,
 * and rolls an aug tier whose odds shift with the days since augs were introduced. It also dresses
 * a client with a faction, a sprite and an idle tell, and builds randomized buy and unholster
 * dialogue. All state lives elsewhere: the day counter on StoreStation, the introduced day and aug
 * presence on PlayerStore, and the shot or current client instance on the UI and store singletons.
 * RollAugTier's tier feeds SetRandomAugFaction, MakeDisguisedAug and the CreateRandom*AugDialogue
 * builders, which go through CreateRandomAugBuyDialogue into BuildTieredAugDialogue.
 */
using System.Collections.Generic;
using UnityEngine;

public class AugHelper
{
    /// <summary>
    /// Result codes from GetShootResult.
    /// </summary>
    public const int SHOT_AUG = 0;
    public const int SHOT_INNOCENT = 1;
    public const int SHOT_WANTED_CAPTURE = 2;
    /// <summary>
    /// Days after aug introduction during which RollAugTier keeps its starting weights and
    /// IsInTierHoldWindow returns true; the difference counts as inside the window up to and
    /// including this value.
    /// </summary>
    private const int AUG_TIER_RAMP_HOLD_DAYS = 7;

    /// <summary>
    /// Line pools for the two-line unholster reaction. The plain pair is used for every tier except
    /// 4, and the Obvious pair only for tier 4.
    /// </summary>
    private static readonly LocalizedLines unholsterReactions =
        LocalizedLines.Dialogue("aug_dialog_unholster_0", "aug_dialog_unholster_1", "aug_dialog_unholster_2",
            "aug_dialog_unholster_3", "aug_dialog_unholster_4");
    private static readonly LocalizedLines unholsterReactions2 =
        LocalizedLines.Dialogue("aug_dialog_unholster2_0", "aug_dialog_unholster2_1", "aug_dialog_unholster2_2");
    private static readonly LocalizedLines unholsterReactionsObvious =
        LocalizedLines.Dialogue("aug_dialog_unholster_ob_0", "aug_dialog_unholster_ob_1", "aug_dialog_unholster_ob_2");
    private static readonly LocalizedLines unholsterReactionsObvious2 =
        LocalizedLines.Dialogue("aug_dialog_unholster_ob2_0", "aug_dialog_unholster_ob2_1", "aug_dialog_unholster_ob2_2");

    public static StoreClientInstance GetShotClient()
    {
        // The UI manager's shot client takes priority, with the store's current client as the
        // fallback; the result is null when both are unset, and callers check for that.
        return StoreUIManager.Instance.shotClientInstance ?? PlayerStore.Instance.currentClientInstance;
    }

    /// <summary>
    /// The order of the checks sets priority: an aug that is also wanted and capturable still
    /// returns SHOT_AUG. Capture needs both shotCountsAsCapture and isWanted; anything else is
    /// SHOT_INNOCENT.
    /// </summary>
    public static int GetShootResult()
    {
        StoreClientInstance shotInstance = GetShotClient();
        // With no client to inspect, the error is logged and the shot is treated as an aug kill,
        // not an innocent one.
        if (shotInstance == null)
        {
            Debug.LogError("[AugHelper] GetShootResult: no shot client available, defaulting to good kill.");
            return SHOT_AUG;
        }
        StoreClient shotClient = shotInstance.GetClientBlueprint();

        if (shotClient.isAug)
        {
            return SHOT_AUG;
        }

        if (shotClient.shotCountsAsCapture && shotClient.isWanted)
        {
            return SHOT_WANTED_CAPTURE;
        }

        return SHOT_INNOCENT;
    }

    public static void OnShootoutLeave()
    {
        // The first callback hides the store body and the second triggers the arrest-dialogue step
        // on the UI manager; the two float arguments are passed through to
        // StartBlackscreenSequence unchanged.
        StoreUIManager.Instance.StartBlackscreenSequence(true, delegate { StoreUIManager.Instance.body.SetActive(false); }, delegate { StoreUIManager.Instance.OnArrestDialoguePlayed(); }, 0.25f, 0.10f);
    }

    /// <summary>
    /// Rewards an aug kill. Cash, four reputations and aug presence are changed, and a report slip
    /// showing the final payout is put on the table.
    /// </summary>
    public static void OnGoodKill()
    {
        int dayCounter = StoreStation.Instance.dayCounter;
        int introducedDay = PlayerStore.GetAugIntroducedDay();
        // Days since augs were introduced, which can be negative if the introduced day is later
        // than the counter; the clamp below covers that.
        int days = dayCounter - introducedDay;
        // Base payout is 100 plus one per day, held between 100 and 250. For example, day 40 with
        // introduction on day 10 gives 130, while 190 days gives 290, which clamps to 250.
        int payout = Mathf.Clamp(100 + days, 100, 250);
        // Perk handlers apply in a fixed order, Convict then ModelCitizen, and the menace
        // multiplier of 1.25 comes last, so it scales the perk-adjusted amount.
        payout = StartingPerkContent.HandleReportRewardConvict(payout);
        payout = StartingPerkContent.HandleReportRewardModelCitizen(payout);
        if (StartingPerk.IsAugMenace())
        {
            payout = RNG.MultiplyAndRound(payout, 1.25, false);
        }
        // The same final payout is credited here and formatted into the slip body below, so the
        // slip always matches the cash gained.
        PlayerStore.Instance.ModCash(payout, true);
        RunStats.OnAugShot();

        // The base gain of 2 goes through the same two perk handlers in the same order; that one
        // value is reused for the three non-security reputations, while security starts from 8.
        int revRep = StartingPerkContent.HandleReportRewardModelCitizen(StartingPerkContent.HandleReportRewardConvict(2));
        StoreReputation.ModRevReputation(revRep);
        StoreReputation.ModBMReputation(revRep);
        StoreReputation.ModLLReputation(revRep);
        StoreReputation.ModSecReputation(StartingPerkContent.HandleReportRewardModelCitizen(StartingPerkContent.HandleReportRewardConvict(8)));
        // Presence falls by the difficulty's kill drop and is floored at zero, so repeated kills
        // can't push it negative.
        PlayerStore.Instance.augPresence -= Difficulty.Rules.augKillPresenceDrop;
        if (PlayerStore.Instance.augPresence < 0)
        {
            PlayerStore.Instance.augPresence = 0;
        }

        // The slip's title and body tags are enabled and filled before the item is added to the
        // table.
        GameItem slip = DirectoryMaster.Item("sec_slip", true);
        NegociationUIManager.Instance.audioSourceCashRegister.Play();

        string slipTitle = LocHelper.GetLocalizedMechanic("mech_report_title");
        string slipBody = LocHelper.GetLocalizedMechanic("mech_aug_kill_slip", payout);
        slip.ModifyTag("title", state => state.Enable().SetString(slipTitle), false);
        slip.ModifyTag("body", state => state.Enable().SetString(slipBody), false);

        PlayerStore.Instance.AddDirectSellingItemToTable(slip, true, false, false, 0);
    }

    /// <summary>
    /// Handles killing a client who was not an aug. It closes that client's wanted poster, starts
    /// the leave sequence, commits a manslaughter crime, cuts four reputations and finally runs the
    /// client's onShotDead callback. A missing shot client skips only the poster and the callback.
    /// </summary>
    public static void CleanupKill()
    {
        StoreClientInstance shotInstance = GetShotClient();
        if (shotInstance != null)
        {
            PlayerStore.Instance.CloseWantedPoster(shotInstance.GetClientBlueprint());
        }

        OnShootoutLeave();

        int dayCounter = StoreStation.Instance.dayCounter;
        // The crime budget steps up with the day counter: below day 25 it is 250, from 25 to 49 it
        // is 500, and from 50 on it is 750. The checks run in sequence so the later one overrides
        // the earlier; day 30, for example, gives 500.
        int budget = 250;
        if (dayCounter >= 25)
        {
            budget = 500;
        }

        if (dayCounter >= 50)
        {
            budget = 750;
        }

        PlayerStore.Instance.secData.CommitCrime("MANSLAUGHTER", budget);

        // Fixed penalties of 10 apply to the revolutionary and black-market reputations and 15 to
        // the lower-level and security ones, with no perk adjustment.
        StoreReputation.ModRevReputation(-10);
        StoreReputation.ModBMReputation(-10);
        StoreReputation.ModLLReputation(-15);
        StoreReputation.ModSecReputation(-15);

        // The null-conditional is needed because shotInstance may be null here; the per-client
        // death callback runs last, after every generic consequence.
        StoreClient shotClient = shotInstance?.GetClientBlueprint();
        if (shotClient != null && shotClient.onShotDead != null)
        {
            shotClient.onShotDead();
        }
    }

    /// <summary>
    /// Raises aug presence by the difficulty's rise with no upper cap in this method, and records
    /// the event in the night log.
    /// </summary>
    public static void OnAugLeftAlive()
    {
        Debug.Log("Aug left alive, increasing presence");
        NightLog.AugLeftAlive();
        PlayerStore.Instance.augPresence += Difficulty.Rules.augLeftAlivePresenceRise;
    }

    /// <summary>
    /// Picks one of three budget lines with the budget formatted in. BuildTieredAugDialogue pairs
    /// this with hinted lines, and the suspicious variant below with clean lines.
    /// </summary>
    private static string RandCleanBudget(int budget)
    {
        var r = new List<string>
        {
            LocHelper.GetLocalizedDialogue("aug_dialog_budget_clean_0", budget),
            LocHelper.GetLocalizedDialogue("aug_dialog_budget_clean_1", budget),
            LocHelper.GetLocalizedDialogue("aug_dialog_budget_clean_2", budget)
        };
        return r[RNG.GetRandomInt(0, r.Count - 1)];
    }

    private static string RandSuspiciousBudget(int budget)
    {
        var r = new List<string>
        {
            LocHelper.GetLocalizedDialogue("aug_dialog_budget_sus_0", budget),
            LocHelper.GetLocalizedDialogue("aug_dialog_budget_sus_1", budget),
            LocHelper.GetLocalizedDialogue("aug_dialog_budget_sus_2", budget)
        };
        return r[RNG.GetRandomInt(0, r.Count - 1)];
    }

    /// <summary>
    /// Assembles a CLIENT-only dialogue chain from pre-localized line arrays. Tier 1 or lower,
    /// including 0, takes two lines from tier1; tier 4 or higher takes three lines from tier4 and
    /// never appends a budget line. Each list passed must be non-empty, with at least two strings
    /// per array, or three for tier4.
    /// </summary>
    private static Dialogue BuildTieredAugDialogue(
        int tier,
        bool showBudget,
        int budget,
        List<string[]> tier1,
        List<string[]> tier2WithHint,
        List<string[]> tier2Clean,
        List<string[]> tier3TwoHints,
        List<string[]> tier3OneHint,
        List<string[]> tier4)
    {
        string n = "CLIENT";
        Dialogue d = new Dialogue();

        if (tier <= 1)
        {
            var lines = tier1[RNG.GetRandomInt(0, tier1.Count - 1)];
            var ref1 = d.SetText(n, lines[0]).NextDialogue().SetText(n, lines[1]);

            if (showBudget)
            {
                ref1.NextDialogue().SetText(n, RandCleanBudget(budget));
            }
        }
        else if (tier == 2)
        {
            // At tiers 2 and 3 a coin flip, taken only when a budget is shown, decides which
            // pattern is used. It is either a clean or one-hint pair followed by a suspicious
            // budget, or a hinted pair followed by a clean budget. Without a budget the hinted
            // list is always used.
            if (showBudget && RNG.Roll(50))
            {
                var lines = tier2Clean[RNG.GetRandomInt(0, tier2Clean.Count - 1)];
                d.SetText(n, lines[0]).NextDialogue().SetText(n, lines[1]).NextDialogue().SetText(n, RandSuspiciousBudget(budget));
            }
            else
            {
                var lines = tier2WithHint[RNG.GetRandomInt(0, tier2WithHint.Count - 1)];
                var ref2 = d.SetText(n, lines[0]).NextDialogue().SetText(n, lines[1]);
                if (showBudget)
                {
                    ref2.NextDialogue().SetText(n, RandCleanBudget(budget));
                }
            }
        }
        else if (tier == 3)
        {
            if (showBudget && RNG.Roll(50))
            {
                var lines = tier3OneHint[RNG.GetRandomInt(0, tier3OneHint.Count - 1)];
                d.SetText(n, lines[0]).NextDialogue().SetText(n, lines[1]).NextDialogue().SetText(n, RandSuspiciousBudget(budget));
            }
            else
            {
                var lines = tier3TwoHints[RNG.GetRandomInt(0, tier3TwoHints.Count - 1)];
                var ref3 = d.SetText(n, lines[0]).NextDialogue().SetText(n, lines[1]);
                if (showBudget)
                {
                    ref3.NextDialogue().SetText(n, RandCleanBudget(budget));
                }
            }
        }
        else
        {
            var lines = tier4[RNG.GetRandomInt(0, tier4.Count - 1)];
            d.SetText(n, lines[0]).NextDialogue().SetText(n, lines[1]).NextDialogue().SetText(n, lines[2]);
        }

        return d;
    }

    /// <summary>
    /// Shared tier1 and tier2Clean pairs are built from the item name, and generic hints are
    /// appended to the caller's type-specific tier-2 and tier-3 one-hint lists. tier3TwoHints and
    /// tier4 pass through untouched. itemKey is the localization key, not the localized text.
    /// </summary>
    private static Dialogue CreateRandomAugBuyDialogue(
        string itemKey,
        int budget,
        int tier,
        List<string[]> tier2TypeHints,
        List<string[]> tier3TwoHints,
        List<string[]> tier3TypeOneHint,
        List<string[]> tier4)
    {
        string item = LocHelper.GetLocalizedDialogue(itemKey);

        var tier1 = new List<string[]>
        {
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier1_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_tier1_0_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier1_1_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_tier1_1_b") }
        };
        var tier2Clean = new List<string[]>
        {
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_0_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_1_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_tier1_1_b") }
        };

        // The copy constructor followed by the collection initializer adds the two generic hints
        // to a new list, leaving the caller's tier2TypeHints unchanged.
        var tier2Hints = new List<string[]>(tier2TypeHints)
        {
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_hint_req_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_tier2_hint_req_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_hint_unit_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_tier2_hint_unit_b") }
        };
        var tier3OneHint = new List<string[]>(tier3TypeOneHint)
        {
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier3_req_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_0_b") }
        };
        // Whether a budget line is shown is a fresh 50% roll on every call.
        return BuildTieredAugDialogue(tier, RNG.Roll(50), budget, tier1, tier2Hints, tier2Clean, tier3TwoHints, tier3OneHint, tier4);
    }

    /// <summary>
    /// Supplies the medical item's type-specific lines and hands its key to
    /// CreateRandomAugBuyDialogue. Several entries reuse generic tier-2 openers with
    /// medical-specific second lines.
    /// </summary>
    public static Dialogue CreateRandomMedAugDialogue(int budget, int tier)
    {
        string medKey = "aug_dialog_item_medical";
        string item = LocHelper.GetLocalizedDialogue(medKey);

        var tier2TypeHints = new List<string[]>
        {
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_hint_unit_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_med_t2_0_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_med_t2_1_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_med_t2_2_b") }
        };
        var tier3TwoHints = new List<string[]>
        {
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_med_t3_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_med_t3_0_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_med_t3_1_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_med_t3_1_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_med_t3_2_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_med_t3_2_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_med_t3_3_b") }
        };
        var tier3OneHint = new List<string[]>
        {
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_hint_unit_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_med_t3o_0_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_med_t2_1_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_med_t3o_2_b") }
        };
        // Tier-4 entries carry the budget in their third line, because BuildTieredAugDialogue adds
        // no budget line at tier 4.
        var tier4 = new List<string[]>
        {
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_med_t4_0_a"), LocHelper.GetLocalizedDialogue("aug_dialog_med_t4_0_b"), LocHelper.GetLocalizedDialogue("aug_dialog_med_t4_0_c", budget) },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_med_t4_1_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_med_t4_1_b"), LocHelper.GetLocalizedDialogue("aug_dialog_med_t4_1_c", budget) }
        };
        return CreateRandomAugBuyDialogue(medKey, budget, tier, tier2TypeHints, tier3TwoHints, tier3OneHint, tier4);
    }

    /// <summary>
    /// Same structure as the medical builder, with material-specific lines and the materials item
    /// key.
    /// </summary>
    public static Dialogue CreateRandomMaterialAugDialogue(int budget, int tier)
    {
        string matKey = "aug_dialog_item_materials";
        string item = LocHelper.GetLocalizedDialogue(matKey);

        var tier2TypeHints = new List<string[]>
        {
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_hint_unit_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t2_0_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t2_1_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t2_2_b") }
        };
        var tier3TwoHints = new List<string[]>
        {
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t3_0_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_mat_t3_1_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t3_1_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_mat_t3_2_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t3_2_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_mat_t3_3_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t3_3_b") }
        };
        var tier3OneHint = new List<string[]>
        {
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_hint_unit_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t3o_0_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t2_1_b") },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_tier2_clean_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t3o_2_b") }
        };
        var tier4 = new List<string[]>
        {
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_mat_t4_0_a", item), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t4_0_b"), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t4_0_c", budget) },
            new[] { LocHelper.GetLocalizedDialogue("aug_dialog_mat_t4_1_a"), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t4_1_b", item), LocHelper.GetLocalizedDialogue("aug_dialog_mat_t4_1_c", budget) }
        };
        return CreateRandomAugBuyDialogue(matKey, budget, tier, tier2TypeHints, tier3TwoHints, tier3OneHint, tier4);
    }

    /// <summary>
    /// Rolls 0 to 99 against cumulative weights that move linearly over the 100 days after the hold
    /// window. Tier 4 takes whatever weight is left. At t = 0 the bands are below 5 for tier 1,
    /// below 20 for tier 2, below 60 for tier 3, and tier 4 otherwise. At t = 0.5, 57 days after
    /// introduction, they are 40, 20, 20 and 20. At t = 1 the weights sum to 100, so only tiers 1
    /// and 2 come out.
    /// </summary>
    public static int RollAugTier()
    {
        // A missing StoreStation counts as day 0, so with a positive introduced day the ramp stays
        // at zero.
        int dayCounter = StoreStation.Instance != null ? StoreStation.Instance.dayCounter : 0;
        int introducedDay = PlayerStore.GetAugIntroducedDay();

        // Float division; any difference of 7 days or less clamps to 0, and 107 days or more
        // clamps to 1.
        float tierRampT = Mathf.Clamp01((dayCounter - introducedDay - AUG_TIER_RAMP_HOLD_DAYS) / 100f);
        float tier1Weight = Mathf.Lerp(5f, 75f, tierRampT);
        float tier2Weight = Mathf.Lerp(15f, 25f, tierRampT);
        float tier3Weight = Mathf.Lerp(40f, 0f, tierRampT);
        int roll = RNG.GetRandomInt(0, 99);

        if (roll < tier1Weight)
        {
            return 1;
        }

        if (roll < tier1Weight + tier2Weight)
        {
            return 2;
        }

        if (roll < tier1Weight + tier2Weight + tier3Weight)
        {
            return 3;
        }

        return 4;
    }

    /// <summary>
    /// True when the days since introduction are 7 or fewer, which includes a counter before the
    /// introduced day; this is the same span in which RollAugTier's ramp is zero.
    /// </summary>
    private static bool IsInTierHoldWindow()
    {
        int dayCounter = StoreStation.Instance != null ? StoreStation.Instance.dayCounter : 0;
        int introducedDay = PlayerStore.GetAugIntroducedDay();
        return dayCounter - introducedDay <= AUG_TIER_RAMP_HOLD_DAYS;
    }

    /// <summary>
    /// Picks one of three factions uniformly and sets the display name from it, then chooses the
    /// sprite. It is an aug sprite if the client is fake, a mismatched non-faction sprite if it is
    /// forceMenace only, and otherwise an ordinary sprite of the faction.
    /// </summary>
    public static void SetRandomAugFaction(StoreClient storeClient, int augTier)
    {
        List<string> factions = new List<string> { "FACTION_UPPER_LEVEL", "FACTION_BLACK_MARKET", "FACTION_LOWER_LEVEL" };
        string faction = factions[RNG.GetRandomIntExculsive(0, factions.Count)];

        storeClient.displayName = LocHelper.GetLocalizedClientName(FactionNameKey(faction));

        bool forceMenace = augTier >= 2 && RNG.Roll(20);
        // The fake chance is 45 minus 5 per tier, kept between 25 and 40: 40 at tier 1, 35 at tier
        // 2, 30 at tier 3 and 25 at tier 4. Tier 0 would give 45 and clamps to 40.
        bool fake = RNG.Roll(Mathf.Clamp(45 - (augTier * 5), 25, 40));
        // During the hold window, tiers 1 and 2 that rolled neither flag are forced to fake.
        if (augTier <= 2 && !forceMenace && !fake && IsInTierHoldWindow())
        {
            fake = true;
        }

        if (fake)
        {
            // When both flags hold, the aug sprite is drawn from a different core faction than the
            // one used for the name.
            string displayFaction = forceMenace ? RandomOtherCoreFaction(faction) : faction;
            storeClient.spriteName = GetRandomAugSprite(displayFaction);
            return;
        }

        if (forceMenace)
        {
            storeClient.spriteName = RandomMismatchSprite(faction);
            return;
        }

        storeClient.spriteName = GetRandomFactionSprite(faction);
    }

    /// <summary>
    /// Marks the client as an aug of the given tier and rolls 0 to 99 for an idle tell and a visual
    /// mode. Mode 0 keeps the existing sprite, mode 1 swaps in a mismatched one and mode 2 an aug
    /// sprite of clientFaction. The bands are: below 35 Freeze/1, 35–54 Normal/2, 55–74 Seizure/0,
    /// 75–84 Freeze/2, 85–94 Seizure/1, and 95 and up Seizure/2.
    /// </summary>
    public static void MakeDisguisedAug(StoreClient storeClient, int augTier)
    {
        storeClient.isAug = true;
        storeClient.augTier = augTier;

        int visual = RNG.GetRandomInt(0, 99);
        StoreClient.AugIdleTell tell;
        int visualMode;
        if (visual < 35)
        {
            tell = StoreClient.AugIdleTell.Freeze;
            visualMode = 1;
        }
        else if (visual < 55)
        {
            tell = StoreClient.AugIdleTell.Normal;
            visualMode = 2;
        }
        else if (visual < 75)
        {
            tell = StoreClient.AugIdleTell.Seizure;
            visualMode = 0;
        }
        else if (visual < 85)
        {
            tell = StoreClient.AugIdleTell.Freeze;
            visualMode = 2;
        }
        else if (visual < 95)
        {
            tell = StoreClient.AugIdleTell.Seizure;
            visualMode = 1;
        }
        else
        {
            tell = StoreClient.AugIdleTell.Seizure;
            visualMode = 2;
        }

        storeClient.augIdleTell = tell;

        if (visualMode == 1)
        {
            storeClient.spriteName = RandomMismatchSprite(storeClient.clientFaction);
        }
        else if (visualMode == 2)
        {
            storeClient.spriteName = GetRandomAugSprite(storeClient.clientFaction);
        }
    }

    /// <summary>
    /// Any faction other than upper or lower level, including the black market, falls back to the
    /// thief name key. The faction must be non-null.
    /// </summary>
    private static string FactionNameKey(string faction)
    {
        if (faction.Equals("FACTION_UPPER_LEVEL"))
        {
            return "name_upper_level_citizen";
        }

        if (faction.Equals("FACTION_LOWER_LEVEL"))
        {
            return "name_lower_levels_citizen";
        }

        return "name_thief";
    }

    /// <summary>
    /// The black market and any unrecognized faction use the shady pool; the faction must be
    /// non-null.
    /// </summary>
    private static string GetRandomFactionSprite(string faction)
    {
        if (faction.Equals("FACTION_UPPER_LEVEL"))
        {
            return SpriteDict.GetRandomUpperSpriteName();
        }

        if (faction.Equals("FACTION_LOWER_LEVEL"))
        {
            return SpriteDict.GetRandomLowerLevelSpriteName();
        }

        return SpriteDict.GetRandomShadySpriteName();
    }

    /// <summary>
    /// Unlike GetRandomFactionSprite, here the black market is matched explicitly and the
    /// lower-level aug pool is the fallback.
    /// </summary>
    private static string GetRandomAugSprite(string faction)
    {
        if (faction.Equals("FACTION_UPPER_LEVEL"))
        {
            return SpriteDict.GetRandomAugUpperSpriteName();
        }

        if (faction.Equals("FACTION_BLACK_MARKET"))
        {
            return SpriteDict.GetRandomAugBMSpriteName();
        }

        return SpriteDict.GetRandomAugLowerSpriteName();
    }

    /// <summary>
    /// If the faction isn't one of the three, nothing is removed and any of them can be returned.
    /// </summary>
    private static string RandomOtherCoreFaction(string faction)
    {
        List<string> factions = new List<string> { "FACTION_UPPER_LEVEL", "FACTION_BLACK_MARKET", "FACTION_LOWER_LEVEL" };
        factions.Remove(faction);
        return factions[RNG.GetRandomIntExculsive(0, factions.Count)];
    }

    /// <summary>
    /// Draws from eleven regular sprite pools, first dropping the pool matching the client's own
    /// core faction, so ten remain. A null or non-core faction keeps all eleven.
    /// </summary>
    private static string RandomMismatchSprite(string ownFaction)
    {
        List<System.Func<string>> pool = new List<System.Func<string>>
        {
            SpriteDict.GetRandomUpperSpriteName,
            SpriteDict.GetRandomLowerLevelSpriteName,
            SpriteDict.GetRandomShadySpriteName,
            SpriteDict.GetRandomScavSpriteName,
            SpriteDict.GetRandomFarmerSpriteName,
            SpriteDict.GetRandomChefSpriteName,
            SpriteDict.GetRandomMedSpriteName,
            SpriteDict.GetRandomEngSpriteName,
            SpriteDict.GetRandomMinerSpriteName,
            SpriteDict.GetRandomMercSpriteName,
            SpriteDict.GetRandomSciSpriteName
        };

        if (ownFaction != null)
        {
            if (ownFaction.Equals("FACTION_UPPER_LEVEL"))
            {
                // Remove works on method-group delegates because delegate equality compares the
                // target method, so the matching static getter is found.
                pool.Remove(SpriteDict.GetRandomUpperSpriteName);
            }
            else if (ownFaction.Equals("FACTION_LOWER_LEVEL"))
            {
                pool.Remove(SpriteDict.GetRandomLowerLevelSpriteName);
            }
            else if (ownFaction.Equals("FACTION_BLACK_MARKET"))
            {
                pool.Remove(SpriteDict.GetRandomShadySpriteName);
            }
        }

        return pool[RNG.GetRandomIntExculsive(0, pool.Count)]();
    }

    /// <summary>
    /// A client's own unholster callback wins when it exists and returns a dialogue; otherwise, or
    /// with no current client, the random reaction is used.
    /// </summary>
    public static Dialogue GetClientReactionUnholster()
    {
        StoreClient storeClient = PlayerStore.Instance.currentClientInstance?.GetClientBlueprint();
        if (storeClient != null && storeClient.unholsterDialogue != null)
        {
            Dialogue customReaction = storeClient.unholsterDialogue();
            if (customReaction != null)
            {
                return customReaction;
            }
        }

        return GetRandomClientReactionUnholster();
    }

    public static Dialogue GetRandomClientReactionUnholster()
    {
        var d = new Dialogue();
        var n = "CLIENT";
        var storeClient = PlayerStore.Instance.currentClientInstance?.GetClientBlueprint();
        // With no current client the tier reads as 0, which takes the non-obvious reaction path.
        int tier = storeClient?.augTier ?? 0;

        if (tier == 4)
        {
            d.SetText(n, unholsterReactionsObvious[RNG.GetRandomInt(0, unholsterReactionsObvious.Count - 1)])
             .NextDialogue()
             .SetText(n, unholsterReactionsObvious2[RNG.GetRandomInt(0, unholsterReactionsObvious2.Count - 1)]);
            return d;
        }

        d.SetText(n, unholsterReactions[RNG.GetRandomInt(0, unholsterReactions.Count - 1)])
                .NextDialogue()
                .SetText(n, unholsterReactions2[RNG.GetRandomInt(0, unholsterReactions2.Count - 1)]);
        return d;
    }
}
