/*
 * Builds gun orders for store clients and prices them against whichever gun is currently on the
 * counter. Static factories produce three kinds: fixed stat templates per tier, best orders that
 * only want a caliber and pay market price plus half, and service orders. For a service order,
 * CreateServiceGun spawns the client's own gun and rolls its requirements from that instance's
 * stats. ResolveOrderGun picks the gun each check applies to, IsAccepted tests it against every
 * mandatory requirement, and GetTotalReward adds the base fee, met bonuses and, for service
 * orders, the fitted parts. Base and bonus amounts are scaled by weapon market events and retail
 * markup.
 */
using System.Collections.Generic;
using UnityEngine;

public class GunOrderData
{
    /// <summary>
    /// The tier constants double as indexes into the per-tier tables below, whose slot 0 is unused.
    /// </summary>
    public const int TIER_BASIC = 1, TIER_MID = 2, TIER_HIGH = 3;

    /// <summary>
    /// Market event item types whose price modifiers are summed into the reward percentage and
    /// listed in the breakdown hint.
    /// </summary>
    private static readonly string[] PRICE_EVENT_TYPES = { "WEAPON", "FIREARM" };

    // Service-enhancement orders: the client brings their own gun; the player fits parts.
    private static readonly (string gunId, int weight)[][] SERVICE_GUNS = {
        null, // tier 0 unused
        new[] { ("handmade_pistol", 70), ("printed_gun", 30) },
        new[] { ("heavy_handmade_pistol", 60), ("glock_receiver", 40) },
        new[] { ("smg", 60), ("shotgun", 40) },
    };
    /// <summary>
    /// Per-tier tables indexed by the order's tier, with slot 0 unused: the base service fee, how
    /// many stats become mandatory, how many become side bonuses, the step each demand adds to the
    /// gun's own value, and the rewards for a second step on a mandatory stat and for one step on a
    /// side stat.
    /// </summary>
    private static readonly int[] SERVICE_FEE = { 0, 30, 60, 100 };
    private static readonly int[] SERVICE_MANDATORY_STATS = { 0, 1, 2, 2 };
    private static readonly int[] SERVICE_SIDE_STATS = { 0, 2, 2, 3 };
    private static readonly int[] SERVICE_STAT_STEP = { 0, 8, 10, 12 };
    private static readonly int[] SERVICE_SECOND_STEP_REWARD = { 0, 15, 25, 40 };
    private static readonly int[] SERVICE_SIDE_STEP_REWARD = { 0, 12, 20, 32 };
    /// <summary>
    /// The pool service stats are drawn from without repetition; at tier 3 the two mandatory and
    /// three side draws take five of these six.
    /// </summary>
    private static readonly string[] SERVICE_STATS =
    {
        "GUN_CURRENT_FIREPOWER_TAG", "GUN_CURRENT_STYLE_TAG", "GUN_CURRENT_RELIABILITY_TAG",
        "GUN_CURRENT_RECOIL_TAG", "GUN_CURRENT_ERGONOMICS_TAG", "GUN_CURRENT_ACCURACY_TAG",
    };
    // Canonical gun ids per tier; used to favor service orders when the
    // player has no gun of that tier.
    private static readonly string[][] TIER_GUN_IDS =
    {
        System.Array.Empty<string>(), // tier 0 unused
        new[] { "printed_gun", "handmade_pistol" }, // tier 1
        new[] { "heavy_handmade_pistol", "glock_receiver", "revolver" }, // tier 2
        new[] { "smg", "shotgun" }, // tier 3
    };
    /// <summary>
    /// Selects the slot in the service tables; CreateServiceOrder clamps it to 1..3 before it is
    /// used as an index.
    /// </summary>
    public int tier = TIER_BASIC;
    /// <summary>
    /// Unmodified amount; read it through GetBaseReward so the market and markup modifiers apply.
    /// </summary>
    public int baseReward = 0;
    /// <summary>
    /// Every entry must be met for IsAccepted to pass; an empty list accepts any resolved gun.
    /// </summary>
    public List<GunOrderRequirement> mandatoryRequirements = new List<GunOrderRequirement>();
    /// <summary>
    /// Each met entry adds its own modified reward, so stacked thresholds on one stat all pay once
    /// the stat clears them.
    /// </summary>
    public List<GunOrderRequirement> bonusRequirements = new List<GunOrderRequirement>();
    public string dialogText = "";
    /// <summary>
    /// When set, GetTotalReward pays market price plus premium and ignores the base reward and all
    /// bonuses.
    /// </summary>
    public bool isBestOrder = false;

    // The procurement premium: half the gun's actual market price, rounded.
    public const int BEST_PREMIUM_PERCENT = 50;

    public bool isServiceOrder = false;
    /// <summary>
    /// Chosen by CreateServiceOrder; CreateServiceGun spawns the gun from this id with the rolled
    /// condition.
    /// </summary>
    private string serviceGunId;
    private ItemFeatureList.EquipmentCondition serviceGunCondition;
    /// <summary>
    /// The spawned instance; while it is non-null, CreateServiceGun refuses to spawn another until
    /// ReleaseServiceGun clears it.
    /// </summary>
    private GameItem serviceGun;

    /// <summary>
    /// Percent chance passed to RNG.Roll when the player owns no canonical gun of the tier.
    /// </summary>
    public const int SERVICE_ORDER_CHANCE_WITHOUT_GUN = 50;

    // The gun the order currently applies to: a placed service gun, then the
    // negotiated one, then any gun already on the workbench.
    public static GameItem ResolveOrderGun()
    {
        // A service order binds to its own gun only: if that gun is not placed, the result is
        // null, with no fallback to the negotiated item or the bench.
        StoreClient client = PlayerStore.Instance.currentClientInstance?.GetClientBlueprint();
        if (client?.gunOrderData != null && client.gunOrderData.isServiceOrder)
            return client.gunOrderData.GetPlacedServiceGun();
        
        GameItem negotiated = PlayerStore.Instance.currentNegociatedItem;
        if (IsOrderGun(negotiated))
            return negotiated;
        List<GameItem> bench = EmporiumEntry.Instance.backInvinvElement.childItems;
        // Scans from the end of the bench list, so the highest-indexed qualifying gun wins when
        // several are present.
        for (int i = bench.Count - 1; i >= 0; i--)
        {
            if (IsOrderGun(bench[i]))
                return bench[i];
        }
        return null;
    }

    /// <summary>
    /// Qualifies only advanced guns in the back inventory; the front inventory counts only for
    /// service guns, through GetPlacedServiceGun.
    /// </summary>
    private static bool IsOrderGun(GameItem item)
        => item != null && item.IsTag(GunHelper.ADV_GUN_TAG)
            && item.parentInventory == EmporiumEntry.Instance.backInvinvElement;

    public bool IsAccepted()
    {
        GameItem gun = ResolveOrderGun();
        if (gun == null) return false;
        foreach (var item in mandatoryRequirements)
        {
            if (!item.IsMet(gun))
                return false;
        }

        return true;
    }

    // -- Reward modifiers --
    // Boons (weapon/firearm market events, retail markup) and curses drift the
    // gun market; price-affecting rewards ride that wave one-to-one.

    public static int ApplyRewardModifiers(int amount)
    {
        // Example: with weapon and firearm events summing to +10 and a markup of 5, percent is
        // 115, so 80 becomes 92. A negative sum lowers the amount the same way.
        int percent = 100 + GetMarketModifierPercent() + PlayerStore.Instance.retailMarkup;
        return Mathf.RoundToInt(amount * percent / 100f);
    }

    public static int GetMarketModifierPercent()
    {
        int sum = 0;
        // Adds the commissary's total price modifier for each of the two listed types.
        foreach (string type in PRICE_EVENT_TYPES)
            sum += CommissaryData.GetTotalTypeMarketPriceModifier(type);
        return sum;
    }

    // The active negotiation lines behind the modifier, for the breakdown hint.
    public static List<NegociationData> GetPriceEventLines()
    {
        var lines = new List<NegociationData>();
        foreach (StoreEvent evt in StoreStation.Instance.storeEventManager.GetActiveEvents())
        {
            foreach (NegociationData data in evt.negociationDatas)
            {
                // Keeps only nonzero lines for the listed weapon types, so the hint shows just the
                // lines that move those types.
                if (data.value != 0 && System.Array.IndexOf(PRICE_EVENT_TYPES, data.itemType) >= 0)
                    lines.Add(data);
            }
        }
        return lines;
    }

    public int GetBaseReward()
    {
        return ApplyRewardModifiers(baseReward);
    }

    // -- Procurement premium rewards --
    // Best orders pay what the gun is worth, plus half of that again (50%).

    public static int GetMarketPrice(GameItem gun)
    {
        // A missing gun prices at zero, so a best order with no gun pays nothing.
        if (gun == null) return 0;
        // The value is truncated to whole credits.
        return (int)gun.GetCurrentValue(false, true, true, true);
    }

    public static int GetBestPremium(GameItem gun)
    {
        // Example: a market price of 250 gives a premium of 125, for a best-order total of 375.
        return Mathf.RoundToInt(GetMarketPrice(gun) * BEST_PREMIUM_PERCENT / 100f);
    }

    public int CountBonusMet(GameItem gun)
    {
        if (gun == null) return 0;
        int metCount = 0;
        foreach (var item in bonusRequirements)
        {
            if (item.IsMet(gun))
                metCount++;
        }

        return metCount;
    }

    public int GetTotalReward(GameItem gun)
    {
        // Best orders return here, so neither the base reward nor any bonus applies to them.
        if (isBestOrder)
            return GetMarketPrice(gun) + GetBestPremium(gun);

        // The base reward is scaled by market and markup; the service parts value added next is
        // not.
        int total = GetBaseReward();

        // Service orders pay for the parts fitted, valued at retail.
        if (isServiceOrder)
            total += GetPartsValue(gun);

        // Example: a basic firepower order with the gun at 18 firepower meets the 14 and 17
        // thresholds, adding 34 and 40 before modifiers; each bonus is rounded separately.
        foreach (var item in bonusRequirements)
        {
            if (gun != null && item.IsMet(gun))
                total += item.GetReward();
        }

        return total;
    }

    public string GetTotalRewardDisplay()
    {
        GameItem gun = ResolveOrderGun();
        if (gun == null) return "";
        // Shows nothing until a gun is present and meets every mandatory requirement, so partial
        // progress never displays a price.
        if (IsAccepted())
            return GetTotalReward(gun) + GeneralHelper.CreditIcon();

        return "";
    }

    public void OnOrderAccepted()
    {
        // Pays whatever the current gun earns without rechecking acceptance; for an order that is
        // neither best nor service, a null gun still yields the base reward.
        PlayerStore.Instance.ModCash(GetTotalReward(ResolveOrderGun()));
    }

    private static string RequestText(string key, string english)
        => LocHelper.GetLocalizedOrDefault("Dialogue", key, english);

    /// <summary>
    /// Requirements built here keep the default greater-than comparison, so value is the highest
    /// stat that still fails.
    /// </summary>
    private static GunOrderRequirement Req(string id, int value, int reward = 0)
        => new GunOrderRequirement { id = id, value = value, reward = reward };

    // The procurement premium only asks for a caliber; the reward comes from
    // the gun's market price.
    public static GunOrderData CreateBestOrder(int tier, int caliber)
    {
        // The base reward stays 0 because best orders are paid from the gun's market price; the
        // tier is stored as given, without clamping.
        GunOrderData data = new GunOrderData();
        data.tier = tier;
        data.isBestOrder = true;
        data.baseReward = 0;
        data.dialogText = LocHelper.GetLocalizedOrDefault("Dialogue",
            "dialog_gun_order_req_best", "Give me your best {0}. I pay what it is worth, and half again on top.",
            GunHelper.GetCaliberName(caliber));
        // A caliber requirement matches by equality on the caliber index, not by threshold.
        data.mandatoryRequirements.Add(new GunOrderRequirement
        {
            id = GunHelper.GUN_CALIBER_TAG, value = caliber, isCaliber = true
        });
        return data;
    }

    // Whether the player owns a gun whose id is one of the tier's canonical ids.
    public static bool PlayerHasGunOfTier(int tier)
    {
        // Out-of-range tiers are clamped, so tier 0 checks the tier 1 ids and tier 5 checks the
        // tier 3 ids. The revolver counts for tier 2 here, although service orders never spawn
        // one.
        string[] ids = TIER_GUN_IDS[Mathf.Clamp(tier, TIER_BASIC, TIER_HIGH)];
        foreach (GameItem item in EmporiumEntry.Instance.GetAllOwnedItems())
        {
            if (item.IsTag(GunHelper.ADV_GUN_TAG) && System.Array.IndexOf(ids, item.identifier) >= 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Short-circuits: owning a matching gun returns false without consuming a roll.
    /// </summary>
    public static bool ShouldFavorServiceOrder(int tier)
        => !PlayerHasGunOfTier(tier) && RNG.Roll(SERVICE_ORDER_CHANCE_WITHOUT_GUN);

    public static GunOrderData CreateServiceOrder(int tier)
    {
        // Clamping matters because the tier indexes every service table, and CreateServiceGun
        // reads it again later.
        tier = Mathf.Clamp(tier, TIER_BASIC, TIER_HIGH);
        GunOrderData data = new GunOrderData();
        data.tier = tier;
        data.isServiceOrder = true;
        // Example: tier 2 gives a fee of 60 plus the random addition from RNG.GetRandomInt(0, 10).
        data.baseReward = SERVICE_FEE[tier] + RNG.GetRandomInt(0, 10);

        var gunEntries = SERVICE_GUNS[tier];
        var weights = new List<int>();
        foreach (var gunEntry in gunEntries)
            weights.Add(gunEntry.weight);

        // RNG.GetOdd picks an index from the weights list, which runs parallel to gunEntries; at
        // tier 1 the handmade pistol carries weight 70 against 30.
        data.serviceGunId = gunEntries[RNG.GetOdd(weights)].gunId;

        // Rolls below 40 give Good, 40 to 79 give Fair, and any higher roll gives Poor.
        int roll = RNG.GetRandomInt(0, 99);
        data.serviceGunCondition = roll < 40
            ? ItemFeatureList.EquipmentCondition.Good
            : (roll < 80 ? ItemFeatureList.EquipmentCondition.Fair
                : ItemFeatureList.EquipmentCondition.Poor);

        data.dialogText = LocHelper.GetLocalizedOrDefault("Dialogue",
            "dialog_gun_order_req_service",
            "Can you work on my {0}? I want it to do better. I pay for the parts you put on it.",
            GeneralHelper.GetDisplayNameFromID(data.serviceGunId));
        return data;
    }

    // One instance per order.
    public GameItem CreateServiceGun()
    {
        // Returns null for non-service orders and whenever an instance already exists, so callers
        // cannot spawn a duplicate.
        if (!isServiceOrder || serviceGun != null)
            return null;

        // An unknown id yields null and leaves the requirement lists untouched.
        GameItem gun = DirectoryMaster.Item(serviceGunId);
        if (gun == null)
            return null;

        GunHelper.SetEquipmentCondition(gun, serviceGunCondition);
        gun.EnableTag(GunHelper.SERVICE_GUN_TAG);
        serviceGun = gun;

        // The target builds on the instance's own class-drawn stats.
        var pool = new List<string>(SERVICE_STATS);
        // The shotgun drops firepower from the pool, leaving five stats; at tier 3 the five draws
        // then empty it, which the pool.Count guards tolerate.
        if (serviceGunId == "shotgun") // handmade shotgun: no firepower to worry about
            pool.Remove("GUN_CURRENT_FIREPOWER_TAG");

        // Because requirements are strictly greater-than, baseline + improve - 1 is met exactly
        // when the stat reaches baseline + improve.
        int improve = SERVICE_STAT_STEP[tier];

        // Mandatory stats need one step above the gun's own value, with a bonus
        // for a second step; side stats pay a bonus for one step.
        mandatoryRequirements.Clear();
        bonusRequirements.Clear();
        // Example at tier 2 with a step of 10: a drawn stat of 30 needs 40 to accept and earns the
        // 25 second-step bonus at 50. Both loops replace whatever requirements the order held
        // before.
        for (int i = 0; i < SERVICE_MANDATORY_STATS[tier] && pool.Count > 0; i++)
        {
            string tag = TakeRandom(pool);
            int baseline = gun.GetTagReadonly(tag).GetInt();
            mandatoryRequirements.Add(Req(tag,
                baseline + improve - 1, 0));
            bonusRequirements.Add(Req(tag,
                baseline + 2 * improve - 1, SERVICE_SECOND_STEP_REWARD[tier]));
        }
        // Side stats come from what the mandatory draws left, so no stat is both mandatory and
        // side.
        for (int i = 0; i < SERVICE_SIDE_STATS[tier] && pool.Count > 0; i++)
        {
            string tag = TakeRandom(pool);
            int baseline = gun.GetTagReadonly(tag).GetInt();
            bonusRequirements.Add(Req(tag, baseline + improve - 1, SERVICE_SIDE_STEP_REWARD[tier]));
        }
        return gun;
    }

    private static string TakeRandom(List<string> list)
    {
        // The exclusive upper bound keeps the index inside the list, and removing the pick keeps
        // later draws distinct.
        int index = RNG.GetRandomIntExculsive(0, list.Count);
        string chosen = list[index];
        list.RemoveAt(index);
        return chosen;
    }

    //-----------------------------------------------------|
    // Service gun lifecycle                              |
    //-----------------------------------------------------|

    // The gun must sit in the back or front emporium inventory.
    public GameItem GetPlacedServiceGun()
    {
        if (serviceGun == null) return null;
        // A reference to a destroyed element counts as not placed.
        if (serviceGun is GameItemElement elt && elt.IsDestroyed())
            return null;
        GraphNodeStorage parent = serviceGun.parentInventory;
        // Accepts the front inventory too, unlike IsOrderGun, which only looks at the back.
        if (parent == EmporiumEntry.Instance.backInvinvElement
            || parent == EmporiumEntry.Instance.frontInvinvElement)
            return serviceGun;
        return null;
    }

    // anywhere skips the placed-gun check.
    public void ReleaseServiceGun(bool anywhere = false)
    {
        // With anywhere set, the gun is released wherever it sits, not only when it is placed in
        // an emporium inventory.
        GameItem gun = anywhere ? serviceGun : GetPlacedServiceGun();
        // Every path clears the reference, so CreateServiceGun may spawn a fresh instance
        // afterwards.
        if (gun == null || (gun is GameItemElement elt && elt.IsDestroyed()))
        {
            serviceGun = null;
            return;
        }
        // Parts are returned first, while the gun still exists to take them from.
        GunHelper.ReturnPlayerParts(gun);
        gun.Destroy();
        serviceGun = null;
    }

    // The repair value plus what the fitted player parts cost at retail.
    public static int GetPartsValue(GameItem gun)
    {
        int total = GunHelper.GetServiceRepairValue(gun);
        List<GameItem> parts = GunHelper.GetPlayerParts(gun);
        foreach (GameItem part in parts)
            total += (int)part.GetCurrentValue(false, false, true, true);
        return total;
    }

    // -- Order templates. Demands sit mid-range of what the class-drawn guns can
    // reach: the starting gun answers part of a request on its own, parts are
    // custom-tuned into the good stalls, and condition pushes the rest. --

    public static GunOrderData CreateBasicOrder()
    {
        // Template values use strict greater-than, so firepower 17 needs 18 or more. The accuracy
        // thresholds 20, 24 and 30 stack, so a gun above 30 collects all three 46 bonuses.
        return new GunOrderData
        {
            tier = TIER_BASIC,
            baseReward = 86 + RNG.GetRandomInt(0, 10),
            mandatoryRequirements = { Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 17) },
            dialogText = RequestText("dialog_gun_order_req_accurate", "Need something accurate."),
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_ACCURACY_TAG, 20, 46),
                Req(GunHelper.GUN_CURRENT_ACCURACY_TAG, 24, 46),
                Req(GunHelper.GUN_CURRENT_ACCURACY_TAG, 30, 46),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 24, 46),
            }
        };
    }

    public static GunOrderData CreateBasicOrderFirepower()
    {
        // The firepower bonuses stack: a gun above 22 collects 34 + 40 + 40 + 40 = 154 before
        // modifiers.
        return new GunOrderData
        {
            tier = TIER_BASIC,
            baseReward = 63 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_firepower", "Need something with serious firepower."),
            mandatoryRequirements = { Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 11) },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 14, 34),
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 17, 40),
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 20, 40),
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 22, 40),
            }
        };
    }

    public static GunOrderData CreateBasicOrderBig()
    {
        // Above size 14, the three size bonuses add 12 + 17 + 23 = 52 on top of the base reward.
        return new GunOrderData
        {
            tier = TIER_BASIC,
            baseReward = 98 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_big", "Need something big and intimidating."),
            mandatoryRequirements = { Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 11) },
            bonusRequirements = {
                Req(GunHelper.GUN_SIZE_TAG, 10, 12),
                Req(GunHelper.GUN_SIZE_TAG, 12, 17),
                Req(GunHelper.GUN_SIZE_TAG, 14, 23),
            }
        };
    }

    public static GunOrderData CreateBasicOrderSuppressed()
    {
        // The suppressor entries at 0 and 1 stack: a tag above 1 meets both, for 22 plus 53, while
        // a tag of exactly 1 meets only the first.
        return new GunOrderData
        {
            tier = TIER_BASIC,
            baseReward = 86 + RNG.GetRandomInt(0, 10),
            mandatoryRequirements = { Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 17) },
            dialogText = RequestText("dialog_gun_order_req_suppressed", "Got something accurate? Maybe a suppressed one?"),
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_ACCURACY_TAG, 20, 46),
                Req(GunHelper.GUN_CURRENT_ACCURACY_TAG, 24, 46),
                Req(GunHelper.GUN_CURRENT_ACCURACY_TAG, 30, 46),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 24, 46),
                Req(GunHelper.GUN_SUPPRESSED_TAG, 0, 22),
                Req(GunHelper.GUN_SUPPRESSED_TAG, 1, 53),
            }
        };
    }

    public static GunOrderData CreateBasicOrderStylish()
    {
        return new GunOrderData
        {
            tier = TIER_BASIC,
            baseReward = 69 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_stylish", "I need something stylish."),
            mandatoryRequirements = { Req(GunHelper.GUN_CURRENT_STYLE_TAG, 4) },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 7, 34),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 14, 63),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 17, 57),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 20, 52),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 23, 46),
            }
        };
    }

    public static GunOrderData CreateBasicOrderGeneral()
    {
        // All three mandatory stats must pass, and the bonuses span every stat, so the reward
        // grows with each stat that is exceeded.
        return new GunOrderData
        {
            tier = TIER_BASIC,
            baseReward = 92 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_general_basic", "Nothing fancy. A gun that shoots straight and does not jam."),
            mandatoryRequirements = {
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 15),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 23),
                Req(GunHelper.GUN_CURRENT_ACCURACY_TAG, 23),
            },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 21, 29),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 17, 29),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 32, 34),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 69, 29),
                Req(GunHelper.GUN_CURRENT_ERGONOMICS_TAG, 54, 29),
                Req(GunHelper.GUN_CURRENT_ACCURACY_TAG, 32, 34),
                Req(GunHelper.GUN_SIZE_TAG, 11, 23),
                Req(GunHelper.GUN_SUPPRESSED_TAG, 0, 17),
                Req(GunHelper.GUN_SUPPRESSED_TAG, 1, 40),
            }
        };
    }

    // A sidearm the wearer can manage: sensible recoil for the size, comfortable
    // grip.
    public static GunOrderData CreateBasicOrderHandling()
    {
        return new GunOrderData
        {
            tier = TIER_BASIC,
            baseReward = 100 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_handling", "I want something that handles well, steady and easy in the hand."),
            mandatoryRequirements = {
                Req(GunHelper.GUN_CURRENT_ERGONOMICS_TAG, 44),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 54),
            },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_ERGONOMICS_TAG, 59, 35),
                Req(GunHelper.GUN_CURRENT_ERGONOMICS_TAG, 69, 40),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 74, 35),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 84, 40),
                Req(GunHelper.GUN_CURRENT_ACCURACY_TAG, 29, 25),
            }
        };
    }

    // -- MID ORDERS: bench sidearms (revolver, printed gun, heavy hpistol, glock) --

    public static GunOrderData CreateMidOrderSuppressed()
    {
        return new GunOrderData
        {
            tier = TIER_MID,
            baseReward = 190 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_reliable_suppressed", "I need something reliable, bonus if it's suppressed."),
            mandatoryRequirements = { Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 32) },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 39, 37),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 41, 45),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 45, 50),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 47, 50),
                Req(GunHelper.GUN_SUPPRESSED_TAG, 0, 27),
                Req(GunHelper.GUN_SUPPRESSED_TAG, 1, 63),
            }
        };
    }

    public static GunOrderData CreateMidOrderStylish()
    {
        // Style bonuses stack as thresholds rise, so a gun above 51 earns all five, 25 through 55.
        return new GunOrderData
        {
            tier = TIER_MID,
            baseReward = 190 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_stylish", "I need something stylish."),
            mandatoryRequirements = { Req(GunHelper.GUN_CURRENT_STYLE_TAG, 25) },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 31, 25),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 34, 30),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 41, 35),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 47, 45),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 51, 55),
            }
        };
    }

    public static GunOrderData CreateMidOrderBig()
    {
        return new GunOrderData
        {
            tier = TIER_MID,
            baseReward = 190 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_bigger", "I need something intimidating, the bigger the better."),
            mandatoryRequirements = { Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 25) },
            bonusRequirements = {
                Req(GunHelper.GUN_SIZE_TAG, 10, 40),
                Req(GunHelper.GUN_SIZE_TAG, 11, 45),
                Req(GunHelper.GUN_SIZE_TAG, 12, 50),
                Req(GunHelper.GUN_SIZE_TAG, 13, 55),
            }
        };
    }

    public static GunOrderData CreateMidOrderFirepower()
    {
        return new GunOrderData
        {
            tier = TIER_MID,
            baseReward = 190 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_firepower", "Need something with serious firepower."),
            mandatoryRequirements = { Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 26) },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 28, 40),
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 32, 45),
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 35, 50),
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 38, 55),
            }
        };
    }

    public static GunOrderData CreateMidOrderGeneral()
    {
        return new GunOrderData
        {
            tier = TIER_MID,
            baseReward = 200 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_general_mid", "I want a proper sidearm, well rounded."),
            mandatoryRequirements = {
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 25),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 29),
                Req(GunHelper.GUN_CURRENT_ACCURACY_TAG, 33),
            },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 35, 40),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 37, 35),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 41, 40),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 39, 35),
                Req(GunHelper.GUN_CURRENT_ERGONOMICS_TAG, 49, 35),
                Req(GunHelper.GUN_CURRENT_ACCURACY_TAG, 47, 40),
                Req(GunHelper.GUN_SIZE_TAG, 11, 30),
                Req(GunHelper.GUN_SUPPRESSED_TAG, 0, 22),
                Req(GunHelper.GUN_SUPPRESSED_TAG, 1, 53),
            }
        };
    }

    public static GunOrderData CreateMidOrderHandling()
    {
        // The caliber entry demands an exact caliber index, so a gun of any other caliber fails
        // however well it handles.
        return new GunOrderData
        {
            tier = TIER_MID,
            baseReward = 200 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_handling", "I want something that handles well, steady and easy in the hand."),
            mandatoryRequirements = {
                new GunOrderRequirement { id = GunHelper.GUN_CALIBER_TAG, value = 10, isCaliber = true },
                Req(GunHelper.GUN_CURRENT_ERGONOMICS_TAG, 39),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 29),
            },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_ERGONOMICS_TAG, 49, 35),
                Req(GunHelper.GUN_CURRENT_ERGONOMICS_TAG, 59, 40),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 34, 35),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 44, 40),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 52, 45),
            }
        };
    }

    // -- HIGH ORDERS: SMGs and shotguns --

    public static GunOrderData CreateHighOrderFirepower()
    {
        return new GunOrderData
        {
            tier = TIER_HIGH,
            baseReward = 350 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_firepower", "Need something with serious firepower."),
            mandatoryRequirements = { Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 59) },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 64, 65),
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 69, 70),
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 74, 75),
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 79, 80),
            }
        };
    }

    public static GunOrderData CreateHighOrderStyle()
    {
        return new GunOrderData
        {
            tier = TIER_HIGH,
            baseReward = 350 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_stylish", "I need something stylish."),
            mandatoryRequirements = { Req(GunHelper.GUN_CURRENT_STYLE_TAG, 52) },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 55, 65),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 58, 70),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 63, 75),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 68, 80),
            }
        };
    }

    public static GunOrderData CreateHighOrderBig()
    {
        // Only size is demanded here; above 25, the four bonuses add 80 + 85 + 90 + 95 = 350
        // before modifiers.
        return new GunOrderData
        {
            tier = TIER_HIGH,
            baseReward = 350 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_big", "Need something big and intimidating."),
            mandatoryRequirements = { Req(GunHelper.GUN_SIZE_TAG, 16) },
            bonusRequirements = {
                Req(GunHelper.GUN_SIZE_TAG, 17, 80),
                Req(GunHelper.GUN_SIZE_TAG, 19, 85),
                Req(GunHelper.GUN_SIZE_TAG, 22, 90),
                Req(GunHelper.GUN_SIZE_TAG, 25, 95),
            }
        };
    }

    public static GunOrderData CreateHighOrderReliability()
    {
        // Reliability above 74 together with a suppressor tag above 1 collects every bonus listed
        // here.
        return new GunOrderData
        {
            tier = TIER_HIGH,
            baseReward = 350 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_reliable_suppressed", "I need something reliable, bonus if it's suppressed."),
            mandatoryRequirements = { Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 59) },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 64, 75),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 67, 80),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 70, 95),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 74, 100),
                Req(GunHelper.GUN_SUPPRESSED_TAG, 0, 33),
                Req(GunHelper.GUN_SUPPRESSED_TAG, 1, 77),
            }
        };
    }

    public static GunOrderData CreateHighOrderHandling()
    {
        return new GunOrderData
        {
            tier = TIER_HIGH,
            baseReward = 360 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_handling", "I want something that handles well, steady and easy in the hand."),
            mandatoryRequirements = {
                new GunOrderRequirement { id = GunHelper.GUN_CALIBER_TAG, value = 10, isCaliber = true },
                Req(GunHelper.GUN_CURRENT_ERGONOMICS_TAG, 54),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 24),
            },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_ERGONOMICS_TAG, 69, 60),
                Req(GunHelper.GUN_CURRENT_ERGONOMICS_TAG, 79, 65),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 39, 60),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 54, 65),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 69, 70),
            }
        };
    }

    public static GunOrderData CreateHighOrderGeneral()
    {
        // Base reward plus every bonus met; all nine bonus entries can pay at once.
        return new GunOrderData
        {
            tier = TIER_HIGH,
            baseReward = 360 + RNG.GetRandomInt(0, 10),
            dialogText = RequestText("dialog_gun_order_req_general_high", "A serious piece, no weak spots. Every detail you get right adds to the price."),
            mandatoryRequirements = {
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 57),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 57),
                Req(GunHelper.GUN_CURRENT_ACCURACY_TAG, 44),
            },
            bonusRequirements = {
                Req(GunHelper.GUN_CURRENT_FIREPOWER_TAG, 74, 65),
                Req(GunHelper.GUN_CURRENT_STYLE_TAG, 64, 65),
                Req(GunHelper.GUN_CURRENT_RELIABILITY_TAG, 71, 70),
                Req(GunHelper.GUN_CURRENT_RECOIL_TAG, 39, 60),
                Req(GunHelper.GUN_CURRENT_ERGONOMICS_TAG, 69, 60),
                Req(GunHelper.GUN_CURRENT_ACCURACY_TAG, 61, 65),
                Req(GunHelper.GUN_SIZE_TAG, 19, 60),
                Req(GunHelper.GUN_SUPPRESSED_TAG, 0, 30),
                Req(GunHelper.GUN_SUPPRESSED_TAG, 1, 70),
            }
        };
    }
}
