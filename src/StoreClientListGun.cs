/*
 * Builds the gun-themed store clients. Three buyer kinds and a story variant place custom gun
 * orders, and three seller kinds put a gun, parts and ammo on the table. A buyer's greeting shows
 * a random order line and then the order's own text. OnOrderGreetingEnd then hands over any
 * service gun and opens the negotiation UI. Given a delivered gun, CreateDeliveryFollowUp may turn
 * the client into an ordinary buyer of ammo, melee weapons or munitions, with a budget set by
 * tier. TryStayForMeleeWeapon, hooked on tryInterceptDismiss, turns the client into a melee-only
 * buyer, and both paths go through ConvertToBuyer, which clears that hook.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class StoreClientListGun
{
    /// <summary>
    /// Pool of localized opening lines for buyers. GetRandomCustomGunOrderMessage draws one, and it
    /// is always the first page of a buyer's greeting.
    /// </summary>
    [ES3NonSerializable]
    private static readonly LocalizedLines CustomGunOrderMessages = LocalizedLines.Dialogue(
        "dialog_gun_order_1", "dialog_gun_order_2", "dialog_gun_order_3",
        "dialog_gun_order_4", "dialog_gun_order_5");

    /// <summary>
    /// Pool of opening lines for sellers, drawn by GetRandomSellGunDialogMessage. Seller greetings
    /// have only this one page.
    /// </summary>
    private static readonly LocalizedLines SellGunDialogMessages = LocalizedLines.Dialogue(
        "dialog_gun_sell_1", "dialog_gun_sell_2", "dialog_gun_sell_3",
        "dialog_gun_sell_4", "dialog_gun_sell_5", "dialog_gun_sell_6");

    /// <summary>
    /// Base values passed to RNG.Roll for each follow-up wish. CreateDeliveryFollowUp adds the same
    /// bonus to all three. The seller factories reuse these three constants as plain roll values of
    /// 50, 40 and 30 when stocking the table.
    /// </summary>
    public const int FOLLOW_UP_AMMO_BASE_CHANCE = 50;
    public const int FOLLOW_UP_MELEE_BASE_CHANCE = 40;
    public const int FOLLOW_UP_MUNITION_BASE_CHANCE = 30;
    /// <summary>
    /// Added to every follow-up roll once for each order bonus the delivered gun meets, so meeting
    /// 3 bonuses adds 15 to each.
    /// </summary>
    public const int FOLLOW_UP_CHANCE_PER_BONUS = 5;
    /// <summary>
    /// Share of the delivered gun's current value offered as the ammo budget. GetAmmoBudget divides
    /// it by 100f.
    /// </summary>
    public const int AMMO_BUDGET_PERCENT_OF_GUN_VALUE = 33;

    /// <summary>
    /// Munition budget indexed by tier. The getter clamps the index to 1..3, so slot 0 is never
    /// read. Tier 1 gets 0, which matches CreateDeliveryFollowUp only wanting munitions from tier 2
    /// up.
    /// </summary>
    private static readonly int[] MUNITION_BUDGET = { 0, 0, 150, 350 };
    /// <summary>
    /// Melee budget indexed by tier, clamped the same way: tier 1 gets 60, tier 2 gets 120, and
    /// tier 3 or higher gets 250.
    /// </summary>
    private static readonly int[] MELEE_BUDGET = { 0, 60, 120, 250 };

    public static string GetRandomCustomGunOrderMessage()
    {
        // The index runs from 0 up to the pool length, which is passed as the upper bound of the
        // roll.
        return CustomGunOrderMessages[RNG.GetRandomIntExculsive(0, CustomGunOrderMessages.Length)];
    }

    public static string GetRandomSellGunDialogMessage()
    {
        return SellGunDialogMessages[RNG.GetRandomIntExculsive(0, SellGunDialogMessages.Length)];
    }

    /// <summary>
    /// Default lower-level buyer with a tier-1 order from GetRandomBasicOrder. The overload below
    /// accepts a given order instead.
    /// </summary>
    public static StoreClient CreateLLGunBuyer()
    {
        return CreateLLGunBuyer(GetRandomBasicOrder());
    }

    /// <summary>
    /// Builds a lower-level buyer around the given order. The three buyer factories share the same
    /// steps and differ only in identifier, name key, faction setup and sprite pool.
    /// </summary>
    public static StoreClient CreateLLGunBuyer(GunOrderData order)
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "ll_gun_buyer";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_lower_level_citizen");
        StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
        storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
        // GUNSMITH intent marks the client as waiting for a built gun. TryStayForMeleeWeapon
        // checks for this intent before it acts.
        storeClient.clientIntent = StoreClient.ClientIntent.GUNSMITH;
        storeClient.gunOrderData = order;
        // Bargaining is off for gun orders. ConvertToBuyer does not turn it back on.
        storeClient.isBargainAvailable = false;
        // Two-page greeting: a random opener, then the order's dialogText. Ending it runs
        // OnOrderGreetingEnd, which opens the negotiation UI.
        storeClient.mainDialogue
            .SetText(storeClient.displayName, GetRandomCustomGunOrderMessage())
            .NextDialogue()
            .SetText(storeClient.displayName, storeClient.gunOrderData.dialogText)
            .SetEndAction(() => OnOrderGreetingEnd(storeClient));
        // Hooks the dismiss interception so that this client offers to stay for a melee weapon.
        // ConvertToBuyer sets the hook back to null.
        storeClient.tryInterceptDismiss = () => TryStayForMeleeWeapon(storeClient);
        storeClient.AddBasicDialog();
        // Called after all fields, the greeting and the dismiss hook are set.
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    public static StoreClient CreateMercGunBuyer()
    {
        return CreateMercGunBuyer(GetRandomMidOrder());
    }

    /// <summary>
    /// Mercenary buyer with the same steps as the lower-level buyer. Its default order comes from
    /// the tier-2 picker.
    /// </summary>
    public static StoreClient CreateMercGunBuyer(GunOrderData order)
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "merc_gun_buyer";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_mercenary");
        // Uses the same lower-level faction setup as the lower-level buyer. Only the name key and
        // the sprite pool differ.
        StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
        storeClient.spriteName = SpriteDict.GetRandomMercSpriteName();
        storeClient.clientIntent = StoreClient.ClientIntent.GUNSMITH;
        storeClient.gunOrderData = order;
        storeClient.isBargainAvailable = false;
        storeClient.mainDialogue
            .SetText(storeClient.displayName, GetRandomCustomGunOrderMessage())
            .NextDialogue()
            .SetText(storeClient.displayName, storeClient.gunOrderData.dialogText)
            .SetEndAction(() => OnOrderGreetingEnd(storeClient));
        storeClient.tryInterceptDismiss = () => TryStayForMeleeWeapon(storeClient);
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    public static StoreClient CreateULBuyer()
    {
        return CreateULBuyer(GetRandomHighOrder());
    }

    /// <summary>
    /// Upper-level buyer. It uses the upper-level faction setup and, by default, a tier-3 order.
    /// </summary>
    public static StoreClient CreateULBuyer(GunOrderData order)
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "ul_gun_buyer";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_upper_level_citizen");
        StoreClientFactionSetup.InitUpperLevelCitizen(storeClient);
        storeClient.spriteName = SpriteDict.GetRandomUpperSpriteName();
        storeClient.clientIntent = StoreClient.ClientIntent.GUNSMITH;
        storeClient.gunOrderData = order;
        storeClient.isBargainAvailable = false;
        storeClient.mainDialogue
            .SetText(storeClient.displayName, GetRandomCustomGunOrderMessage())
            .NextDialogue()
            .SetText(storeClient.displayName, storeClient.gunOrderData.dialogText)
            .SetEndAction(() => OnOrderGreetingEnd(storeClient));
        storeClient.tryInterceptDismiss = () => TryStayForMeleeWeapon(storeClient);
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Story variant built as a full upper-level buyer, so it keeps a tier-3 order and the greeting
    /// chain.
    /// </summary>
    public static StoreClient CreateStoryGunBuyer()
    {
        StoreClient storeClient = CreateULBuyer();
        // These fields are overwritten after CompleteClientCreation has already run inside
        // CreateULBuyer. Only the name, faction and sprite change.
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_revolutionary_fighter");
        StoreClientFactionSetup.InitRev(storeClient);
        storeClient.spriteName = "trailer_rev1";
        return storeClient;
    }

    /// <summary>
    /// End action of every buyer greeting. If the order supplies a service gun, the gun is placed
    /// for the player and is released when the client is dismissed.
    /// </summary>
    private static void OnOrderGreetingEnd(StoreClient storeClient)
    {
        // Null when the client has no order or the order yields no service gun. In either case the
        // block is skipped and only the UI opens.
        GameItem serviceGun = storeClient.gunOrderData?.CreateServiceGun();
        if (serviceGun != null)
        {
            // The handler reads gunOrderData when dismissal happens, so it releases whatever order
            // the client holds then. TryStayForMeleeWeapon also releases, but with false.
            storeClient.OnDismiss += () => storeClient.gunOrderData?.ReleaseServiceGun(true);
            // Marks the handed-over gun as not owned before it is placed.
            GeneralHelper.SetItemOwned(serviceGun, false);
            // Tries to drop the gun into the front inventory element first. A result of zero or
            // less counts as not accepted, and the gun goes to the weighted table instead.
            if (GraphUtils.TryAcceptAllMid(EmporiumEntry.Instance.frontInvinvElement, serviceGun) <= 0)
            {
                PlayerStore.Instance.AddDirectToWeightedTable(serviceGun);
            }
        }
        // Runs whether or not a service gun was made.
        NegociationUIManager.Instance.OpenUI();
    }

    public static GunOrderData GetRandomBasicOrder()
    {
        // A favored service order skips the random roll entirely.
        if (GunOrderData.ShouldFavorServiceOrder(1))
        {
            return GunOrderData.CreateServiceOrder(1);
        }
        // Cases 0 to 6 pick one themed basic order and case 8 a service order. Any other roll,
        // including 7, falls to default.
        int roll = RNG.GetRandomIntExculsive(0, 9);
        switch (roll)
        {
            case 8:
                return GunOrderData.CreateServiceOrder(1);
            case 0:
                return GunOrderData.CreateBasicOrder();
            case 1:
                return GunOrderData.CreateBasicOrderSuppressed();
            case 2:
                return GunOrderData.CreateBasicOrderBig();
            case 3:
                return GunOrderData.CreateBasicOrderFirepower();
            case 4:
                return GunOrderData.CreateBasicOrderStylish();
            case 5:
                return GunOrderData.CreateBasicOrderGeneral();
            case 6:
                return GunOrderData.CreateBasicOrderHandling();
            default:
                // Best order for tier 1. The meaning of the second argument is set inside
                // GunOrderData.
                return GunOrderData.CreateBestOrder(1, 22);
        }
    }

    public static GunOrderData GetRandomMidOrder()
    {
        if (GunOrderData.ShouldFavorServiceOrder(2))
        {
            return GunOrderData.CreateServiceOrder(2);
        }
        // Cases 0 to 5 pick a themed mid order and case 7 a service order. A roll of 6, or any
        // other value, falls to default.
        int roll = RNG.GetRandomIntExculsive(0, 8);
        switch (roll)
        {
            case 7:
                return GunOrderData.CreateServiceOrder(2);
            case 0:
                return GunOrderData.CreateMidOrderBig();
            case 1:
                return GunOrderData.CreateMidOrderSuppressed();
            case 2:
                return GunOrderData.CreateMidOrderStylish();
            case 3:
                return GunOrderData.CreateMidOrderFirepower();
            case 4:
                return GunOrderData.CreateMidOrderGeneral();
            case 5:
                return GunOrderData.CreateMidOrderHandling();
            default:
                // Best order for tier 2, with 10 as its second argument.
                return GunOrderData.CreateBestOrder(2, 10);
        }
    }

    public static GunOrderData GetRandomHighOrder()
    {
        if (GunOrderData.ShouldFavorServiceOrder(3))
        {
            return GunOrderData.CreateServiceOrder(3);
        }
        // Same layout as the mid picker but with the tier-3 themes. Roll 6 falls to the best
        // order.
        int roll = RNG.GetRandomIntExculsive(0, 8);
        switch (roll)
        {
            case 7:
                return GunOrderData.CreateServiceOrder(3);
            case 0:
                return GunOrderData.CreateHighOrderBig();
            case 1:
                return GunOrderData.CreateHighOrderFirepower();
            case 2:
                return GunOrderData.CreateHighOrderReliability();
            case 3:
                return GunOrderData.CreateHighOrderStyle();
            case 4:
                return GunOrderData.CreateHighOrderGeneral();
            case 5:
                return GunOrderData.CreateHighOrderHandling();
            default:
                return GunOrderData.CreateBestOrder(3, 10);
        }
    }

    public static int GetMunitionBudget(int tier)
    {
        // Clamping keeps any tier in range, so tier 0 reads slot 1 (0) and tier 7 reads slot 3
        // (350).
        return MUNITION_BUDGET[Mathf.Clamp(tier, 1, MUNITION_BUDGET.Length - 1)];
    }

    public static int GetAmmoBudget(GameItem deliveredGun)
    {
        if (deliveredGun == null)
        {
            return 0;
        }
        // No gun means no ammo budget. Example: a current value of 300 gives 300 × 33 / 100 = 99.
        return Mathf.RoundToInt(deliveredGun.GetCurrentValue(false, true) * AMMO_BUDGET_PERCENT_OF_GUN_VALUE / 100f);
    }

    public static int GetMeleeBudget(int tier)
    {
        return MELEE_BUDGET[Mathf.Clamp(tier, 1, MELEE_BUDGET.Length - 1)];
    }

    /// <summary>
    /// Called with a delivered gun; returns null when the client wants nothing more. Otherwise it
    /// switches the client to BUY through ConvertToBuyer and returns a two-page dialogue that
    /// states the wishes and the new budget.
    /// </summary>
    public static Dialogue CreateDeliveryFollowUp(StoreClient storeClient, GameItem gun)
    {
        if (storeClient == null || gun == null)
        {
            return null;
        }
        // Tier falls back to 1 when the client has no order.
        int tier = storeClient.gunOrderData != null ? storeClient.gunOrderData.tier : 1;
        // Each bonus of the order that the gun meets adds 5. Example: 2 bonuses met gives rolls of
        // 60 for ammo, 50 for melee and 30 + 10 = 40 for munitions.
        int chanceBonus = (storeClient.gunOrderData != null ? storeClient.gunOrderData.CountBonusMet(gun) : 0) * FOLLOW_UP_CHANCE_PER_BONUS;
        bool wantsAmmo = RNG.Roll(FOLLOW_UP_AMMO_BASE_CHANCE + chanceBonus);
        bool wantsMelee = RNG.Roll(FOLLOW_UP_MELEE_BASE_CHANCE + chanceBonus);
        // Munitions are never wanted at tier 1, because the tier test runs before any roll.
        bool wantsMunition = tier >= 2 && RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE + chanceBonus);
        // The caliber comes from the gun's caliber tag and is 0 when the tag is missing. A caliber
        // of 0 cancels the ammo wish below, even if its roll passed.
        int ammoCaliber = gun.IsTag("GUN_CALIBER_TAG") ? gun.GetTagReadonly("GUN_CALIBER_TAG").GetInt() : 0;
        if (ammoCaliber == 0)
        {
            wantsAmmo = false;
        }
        // With no wish left, the client is left as it is and no dialogue is returned.
        if (!wantsAmmo && !wantsMelee && !wantsMunition)
        {
            return null;
        }
        // Sums only the budgets of the wishes that passed. Example: a tier-2 gun worth 300 with
        // all three wishes gives 99 + 120 + 150 = 369.
        int budget = (wantsAmmo ? GetAmmoBudget(gun) : 0)
            + (wantsMelee ? GetMeleeBudget(tier) : 0)
            + (wantsMunition ? GetMunitionBudget(tier) : 0);
        // Must run before the text is built, because the budget sentence reads
        // storeClient.GetBudget(), which is only set here. Passing caliber 0 when ammo isn't
        // wanted keeps willAcceptItem cleared.
        ConvertToBuyer(storeClient, tier, budget, wantsAmmo ? ammoCaliber : 0, wantsMelee, wantsMunition);
        List<string> parts = new List<string>();
        // The text starts with a fixed line, adds one sentence for each wish, ends with the budget
        // sentence, and is joined with single spaces.
        parts.Add(LocHelper.GetLocalizedDialogue("dialog_water_scavenger_right_item"));
        if (wantsAmmo)
        {
            parts.Add(LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_gun_order_followup_want_ammo", "Got {0} ammo for it?", GunHelper.GetCaliberName(ammoCaliber)));
        }
        if (wantsMelee)
        {
            parts.Add(LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_gun_order_followup_want_melee", "I also want a backup for close quarters."));
        }
        if (wantsMunition)
        {
            parts.Add(LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_gun_order_followup_want_munition", "Got any {0} or explosive?", TypeHelper.GetTypeDisplayName("MUNITION")));
        }
        parts.Add(LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_gun_order_followup_budget", "I can spend {0} more.", storeClient.GetBudget()));
        string followUpText = string.Join(" ", parts);
        // The first page is a random accepted line. The follow-up text goes on a second page, and
        // the dialogue gets priority 4.
        Dialogue dialogue = new Dialogue().SetText(storeClient.displayName, StoreClientDialogList.GetRandomDialogAcceptedString());
        dialogue.priority = 4;
        dialogue.NextDialogue().SetText(storeClient.displayName, followUpText);
        return dialogue;
    }

    /// <summary>
    /// Dismiss interceptor for buyers still waiting on their gun. It returns false and does nothing
    /// when the client is null, no longer a gunsmith client, or already done with business.
    /// Otherwise it turns the client into a melee-only buyer, starts a new dialogue and returns
    /// true.
    /// </summary>
    public static bool TryStayForMeleeWeapon(StoreClient storeClient)
    {
        // After ConvertToBuyer the intent is BUY and the hook is null, so this cannot fire twice
        // for one client.
        if (storeClient == null || storeClient.clientIntent != StoreClient.ClientIntent.GUNSMITH || storeClient.isBusinessComplete)
        {
            return false;
        }
        int tier = storeClient.gunOrderData != null ? storeClient.gunOrderData.tier : 1;
        // Releases any service gun with false before the conversion. The OnDismiss handler added
        // in OnOrderGreetingEnd still releases again with true later.
        storeClient.gunOrderData?.ReleaseServiceGun(false);
        // Only the melee budget for the tier is used: no ammo caliber and no munitions. Example:
        // tier 2 offers 120.
        ConvertToBuyer(storeClient, tier, GetMeleeBudget(tier), 0, true, false);
        Dialogue dialogue = new Dialogue().SetText(storeClient.displayName,
            LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_gun_order_stay_melee", "Hold on. Got a melee weapon? I can spend {0}.", storeClient.GetBudget()));
        dialogue.priority = 4;
        // The new dialogue is started at once with priority 4, and its text quotes the budget that
        // was just set.
        DialogUIManager.Instance.StartDialogue(dialogue, true);
        return true;
    }

    /// <summary>
    /// Turns a gun client into an ordinary buyer. It sets the intent, budget and tags, and sets or
    /// clears the item filter, then refreshes the negotiation UI so the changes show.
    /// </summary>
    private static void ConvertToBuyer(StoreClient storeClient, int tier, int budget, int ammoCaliber, bool wantsMelee, bool wantsMunition)
    {
        // Cleared first so that neither conversion path can start the melee offer again.
        storeClient.tryInterceptDismiss = null;
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        storeClient.SetBudget(budget);
        storeClient.noAcceptingContraband = false;
        // Buying tags are rebuilt from scratch each time, while black-list tags are only ever
        // added. The Contains checks below keep repeated calls from adding duplicates.
        storeClient.clientBuyingTagList.Clear();
        if (wantsMunition)
        {
            storeClient.clientBuyingTagList.Add("MUNITION");
        }
        if (wantsMelee)
        {
            storeClient.clientBuyingTagList.Add("MELEE_WEAPON");
            // Melee wishes exclude more low-value tags as tier rises: JUNK from tier 2, and TOOL
            // and HOUSEHOLD_GOOD from tier 3. Munition-only conversions add none.
            if (tier >= 2 && !storeClient.clientBlackTagList.Contains("JUNK"))
            {
                storeClient.clientBlackTagList.Add("JUNK");
            }
            if (tier >= 3)
            {
                if (!storeClient.clientBlackTagList.Contains("TOOL"))
                {
                    storeClient.clientBlackTagList.Add("TOOL");
                }
                if (!storeClient.clientBlackTagList.Contains("HOUSEHOLD_GOOD"))
                {
                    storeClient.clientBlackTagList.Add("HOUSEHOLD_GOOD");
                }
            }
        }
        // With a caliber, only ammunition of that caliber passes the filter. Otherwise the filter
        // is cleared. The lambda captures the caliber value.
        if (ammoCaliber != 0)
        {
            storeClient.willAcceptItem = item => GunHelper.IsAmmunitionOfCaliber(item, ammoCaliber);
        }
        else
        {
            storeClient.willAcceptItem = null;
        }
        // Run last, after every client field has changed.
        NegociationUIManager.Instance.RefreshUI();
    }

    /// <summary>
    /// Lower-level seller. Its greeting's end action rolls a handmade gun and a spread of .22 parts
    /// and ammo onto the selling table.
    /// </summary>
    public static StoreClient CreateLLGunSeller()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "ll_gun_seller";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_lower_level_citizen");
        StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
        storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        // Sellers also get a tier-1 order from GetRandomBasicOrder.
        storeClient.gunOrderData = GetRandomBasicOrder();
        // Adds the discountedBuy20 feature to the client's item features.
        storeClient.clientItemFeatureBuying.Add("discountedBuy20");
        storeClient.mainDialogue
            .SetText(storeClient.displayName, GetRandomSellGunDialogMessage())
            .SetEndAction(() =>
            {
                // Exactly one gun is always added, Poor on a passed roll of 50 and Fair otherwise.
                if (RNG.Roll(FOLLOW_UP_AMMO_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHandmadeGun(ItemFeatureList.EquipmentCondition.Poor));
                }
                else
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHandmadeGun(ItemFeatureList.EquipmentCondition.Fair));
                }
                // Every roll after this is independent, so any mix of parts can appear, from none
                // to all.
                if (RNG.Roll(FOLLOW_UP_MELEE_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("mag_22");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("mag_22_high");
                }
                if (RNG.Roll(20))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("mag_22_ext");
                }
                if (RNG.Roll(20))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("laser");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("laser_toy");
                }
                if (RNG.Roll(20))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("rds");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("rds_makeshift");
                }
                if (RNG.Roll(20))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("silencer");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("silencer_makeshift");
                }
                if (RNG.Roll(12))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("pistol_switch");
                }
                if (RNG.Roll(12))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("internal_springs");
                }
                if (RNG.Roll(25))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("internal_springs_improved");
                }
                if (RNG.Roll(12))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("trigger_group");
                }
                // Four separate rolls for the same ammo id, so 0 to 4 units of it can be added.
                // The same pattern repeats for each ammo type below.
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo_nl");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo_nl");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo_nl");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo_nl");
                }
                if (RNG.Roll(12))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo");
                }
                if (RNG.Roll(12))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo");
                }
                if (RNG.Roll(12))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo");
                }
                if (RNG.Roll(12))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo");
                }
                if (RNG.Roll(10))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo_p");
                }
                if (RNG.Roll(10))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo_p");
                }
                if (RNG.Roll(10))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo_p");
                }
                if (RNG.Roll(10))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo_p");
                }
            });
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Mercenary seller with 10mm stock. Its single gun is a revolver or a heavy handmade gun.
    /// </summary>
    public static StoreClient CreateMercGunSeller()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "merc_gun_seller";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_mercenary");
        StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
        storeClient.spriteName = SpriteDict.GetRandomMercSpriteName();
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.gunOrderData = GetRandomBasicOrder();
        storeClient.clientItemFeatureBuying.Add("discountedBuy20");
        storeClient.mainDialogue
            .SetText(storeClient.displayName, GetRandomSellGunDialogMessage())
            .SetEndAction(() =>
            {
                // One condition roll is shared by whichever gun is picked next.
                ItemFeatureList.EquipmentCondition condition = RNG.Roll(FOLLOW_UP_AMMO_BASE_CHANCE)
                    ? ItemFeatureList.EquipmentCondition.Poor
                    : ItemFeatureList.EquipmentCondition.Fair;
                // A revolver when the roll of 25 passes, otherwise a heavy handmade gun.
                if (RNG.Roll(25))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRevolver(condition));
                }
                else
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHeavyHandmadeGun(condition));
                }
                if (RNG.Roll(FOLLOW_UP_MELEE_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_high");
                }
                if (RNG.Roll(20))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_ext");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("laser");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("rds");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("silencer");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("internal_springs");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("internal_springs_improved");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("trigger_group");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("match_barrel");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("pistol_switch");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("ammo_display");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("grip_gel");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_nl");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_nl");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_nl");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_nl");
                }
                if (RNG.Roll(12))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo");
                }
                if (RNG.Roll(12))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo");
                }
                if (RNG.Roll(12))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo");
                }
                if (RNG.Roll(12))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo");
                }
                if (RNG.Roll(10))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_p");
                }
                if (RNG.Roll(10))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_p");
                }
                if (RNG.Roll(10))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_p");
                }
                if (RNG.Roll(10))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_p");
                }
            });
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Upper-level seller with police guns and 10mm stock. It draws its sprite from the mercenary
    /// pool.
    /// </summary>
    public static StoreClient CreateULGunSeller()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "ul_gun_seller";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_upper_level_citizen");
        StoreClientFactionSetup.InitUpperLevelCitizen(storeClient);
        storeClient.spriteName = SpriteDict.GetRandomMercSpriteName();
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.gunOrderData = GetRandomBasicOrder();
        storeClient.clientItemFeatureBuying.Add("discountedBuy20");
        storeClient.mainDialogue
            .SetText(storeClient.displayName, GetRandomSellGunDialogMessage())
            .SetEndAction(() =>
            {
                // A roll of 75 picks a police handgun, otherwise a police SMG. Each branch rolls
                // its own condition.
                if (RNG.Roll(75))
                {
                    ItemFeatureList.EquipmentCondition condition = RNG.Roll(FOLLOW_UP_AMMO_BASE_CHANCE)
                        ? ItemFeatureList.EquipmentCondition.Poor
                        : ItemFeatureList.EquipmentCondition.Fair;
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePoliceHandgun(condition));
                }
                else
                {
                    ItemFeatureList.EquipmentCondition condition = RNG.Roll(FOLLOW_UP_AMMO_BASE_CHANCE)
                        ? ItemFeatureList.EquipmentCondition.Poor
                        : ItemFeatureList.EquipmentCondition.Fair;
                    // Mods are fitted onto the SMG before it is placed, so a bipod and a box
                    // magazine arrive already attached.
                    GameItem smg = PreBuiltItemHelper.CreatePoliceSMG(condition);
                    if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                    {
                        PreBuiltItemHelper.FitGunMod(smg, "bipod");
                    }
                    if (RNG.Roll(20))
                    {
                        PreBuiltItemHelper.FitGunMod(smg, "mag_10mm_smg_box");
                    }
                    PlayerStore.Instance.AddDirectSellingItemToTable(smg);
                }
                if (RNG.Roll(FOLLOW_UP_MELEE_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_high");
                }
                if (RNG.Roll(18))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_ext");
                }
                if (RNG.Roll(FOLLOW_UP_MELEE_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_smg");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_smg_high");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("laser");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("laser2");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("rds");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("silencer");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("silencer2");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("compensator");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("internal_springs");
                }
                if (RNG.Roll(FOLLOW_UP_MUNITION_BASE_CHANCE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("internal_springs_improved");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("trigger_group");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("match_barrel");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("pistol_switch");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("ammo_display");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("grip_gel");
                }
                // This seller rolls only regular and _p heavy ammo, four times each, and the _p
                // rolls use 13 instead of 10.
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo");
                }
                if (RNG.Roll(15))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo");
                }
                if (RNG.Roll(13))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_p");
                }
                if (RNG.Roll(13))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_p");
                }
                if (RNG.Roll(13))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_p");
                }
                if (RNG.Roll(13))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_p");
                }
            });
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }
}
