/*
 * Applies the effects of the player's chosen starting perks and answers perk-dependent questions
 * during play. At new-game setup, HandleNewGamePerkBeforeItems places the hoarder debris and
 * HandleNewGamePerk changes cash, rent, reputation and luck and adds items to the emporium
 * inventory for each active perk. The other methods are hooks called on events: the secret-admirer
 * gift roll when the shutter opens, weekly welfare stamps, tinkerer material saving, agoraphobia
 * rest tracking, report-reward scaling and forced gambling purchases. The gambling hook keeps
 * static per-client counters that reset whenever the current client instance changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.ResourceManagement.AsyncOperations;

#nullable enable

public class StartingPerkContent
{
    /// <summary>
    /// Only the hoarder perk acts at this stage, by placing its debris piles.
    /// </summary>
    public static void HandleNewGamePerkBeforeItems()
    {
        if (StartingPerk.IsHoarder())
        {
            DebrisHelper.PlaceHoarderPiles();
        }
    }

    /// <summary>
    /// Each perk check is independent, so several selected perks stack. For example, Saving plus
    /// Bad Lease gives +150 cash and +40 rent. Perks that touch the same value add up: Convict and
    /// Model Citizen net to 0 security reputation, and Lucky and Unlucky net to 0 luck.
    /// </summary>
    public static void HandleNewGamePerk()
    {
        if (StartingPerk.IsSaving())
        {
            PlayerStore.Instance.playerCash += 150;
        }

        if (StartingPerk.IsBadLease())
        {
            PlayerStore.Instance.rentValue += 40;
        }

        if (StartingPerk.IsConvict())
        {
            StoreReputation.ModReputationRaw("FACTION_SECURITY", -30, true);
        }

        if (StartingPerk.IsModelCitizen())
        {
            StoreReputation.ModReputationRaw("FACTION_SECURITY", 30, true);
        }

        if (StartingPerk.IsSycophant())
        {
            StoreReputation.ModReputationRaw("FACTION_UPPER_LEVEL", 15, true);
        }

        if (StartingPerk.IsRevolutionSympathizer())
        {
            StoreReputation.ModReputationRaw("FACTION_REVOLUTION", 25, true);
        }

        if (StartingPerk.IsKnownSnitch())
        {
            // Known Snitch lowers two factions by 10 each.
            StoreReputation.ModReputationRaw("FACTION_REVOLUTION", -10, true);
            StoreReputation.ModReputationRaw("FACTION_BLACK_MARKET", -10, true);
        }

        if (StartingPerk.IsWellConnected())
        {
            // This runs after the faction-specific changes above, so the +15 stacks on top of them
            // for every entry in the store's reputation list.
            foreach (StoreReputation reputation in PlayerStore.Instance.storeReputations)
            {
                reputation.ModReputationRaw(15);
            }
        }
        
        if (StartingPerk.IsPublicEnemy())
        {
            foreach (StoreReputation reputation in PlayerStore.Instance.storeReputations)
            {
                reputation.ModReputationRaw(-15);
            }
        }
        
        if (StartingPerk.IsTapehead())
        {
            AddTapeheadCassettes();
        }

        if (StartingPerk.IsHandy())
        {
            AddHandyToolbox();
        }

        if (StartingPerk.IsMakeshiftReactor())
        {
            GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("makeshift_reactor"));
        }

        if (StartingPerk.IsAugMenace())
        {
            UnlockAugMenace();
        }

        if (StartingPerk.IsLucky())
        {
            PlayerStore.Instance.healthData.luck += 15;
        }

        if (StartingPerk.IsUnlucky())
        {
            PlayerStore.Instance.healthData.luck += -15;
        }

        if (StartingPerk.IsGamblingAddiction())
        {
            LotteryHelper.GiveStartingGamblersCoin();
        }

        if (StartingPerk.IsExpeditionOrganizer())
        {
            PlayerStore.Instance.expeditionData.UnlockExpedition();
        }

        if (StartingPerk.IsVending())
        {
            VendingMachineHelper.UnlockVendingMachine(50);
            PlayerStore.Instance.isVendingMachineUnlocked = true;
        }

        if (StartingPerk.IsWorkingPipes())
        {
            NetworkUpgrade.GetUpgradeById("GUTTERFLOW_TAP").Unlock();
            NetworkUpgrade.GetUpgradeById("RUSTWATER_TAP").Unlock();
        }

        if (StartingPerk.IsPrimeRealEstate())
        {
            PlayerStore.Instance.rentValue += 75;
        }

        if (StartingPerk.IsDegenerativeOsteoarthritis())
        {
            // Two bandages are added, one call each.
            for (int i = 0; i < 2; i++)
            {
                GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("topical_bandage_item"));
            }
        }
    }

    /// <summary>
    /// Builds a shabby toolbox with 4 unlocked slots and passes it to the inventory. It then makes
    /// four shabby tools. If the toolbox did not end up in an inventory, every tool goes to the
    /// inventory directly. Otherwise a tool is also passed to EmporiumTryAdd only when TryAcceptAll
    /// into the toolbox returns a positive number.
    /// </summary>
    private static void AddHandyToolbox()
    {
        GameItem toolbox = ItemFeatureHelper.SetShabby(DirectoryMaster.Item("toolbox"));
        toolbox.ModifyTag("TOOLBOX_UNLOCKED_SLOTS_INT", s => s.Enable().SetInt(4));
        GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, toolbox);
        // This is read after the add, so it reflects whether that add actually gave the toolbox a
        // parent inventory.
        bool toolboxOwned = toolbox.parentInventory != null;
        string[] toolIdentifiers = new string[] { "screwdriver", "wire_cutter", "crowbar", "welder" };
        foreach (string toolIdentifier in toolIdentifiers)
        {
            GameItem tool = ItemFeatureHelper.SetShabby(DirectoryMaster.Item(toolIdentifier));
            if (!toolboxOwned || GraphUtils.TryAcceptAll(toolbox, tool) > 0)
            {
                GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, tool);
            }
        }
    }

    /// <summary>
    /// Unlocks the shotgun and adds the mentor note and the aug guide. It then schedules the next
    /// aug spawn a random 2–4 days after today. For example, day 1 with a roll of 3 sets day 4.
    /// </summary>
    private static void UnlockAugMenace()
    {
        Shotgun.Unlock();
        GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, IntelHelper.CreateMentorNoteShotgun());
        GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("aug_id_guide"));
        PlayerStore.Instance.nextAugSpawnDay = StoreStation.Instance.dayCounter + RNG.GetRandomInt(2,4);
    }

    /// <summary>
    /// Tops up the cassette player with any of cassette1–cassette7 it lacks. Identifiers already
    /// inside are collected first, so tapes already present are not duplicated. Ids the directory
    /// cannot resolve return null and are skipped.
    /// </summary>
    public static void AddTapeheadCassettes()
    {
        List<GameItem> cassettePlayerItems = EmporiumEntry.Instance.cassettePlayer.FindAllChildItems();
        // Duplicate identifiers inside the player collapse into one entry, and the lookups below
        // are constant time.
        HashSet<string> existingIds = new HashSet<string>();
        foreach (GameItem item in cassettePlayerItems)
        {
            existingIds.Add(item.identifier);
        }
        string[] cassetteIds = new string[]
        {
            "cassette1", "cassette2", "cassette3", "cassette4",
            "cassette5", "cassette6", "cassette7"
        };
        foreach (string cassetteId in cassetteIds)
        {
            if (!existingIds.Contains(cassetteId))
            {
                GameItem? cassette = DirectoryMaster.Item(cassetteId);
                if (cassette != null)
                {
                    ItemFeatureHelper.SetShabby(cassette);
                    GraphUtils.TryAcceptAllOrDestroy(EmporiumEntry.Instance.cassettePlayer, cassette, "cassette player full");
                }
            }
        }
    }

    /// <summary>
    /// Returns a random degraded cassette whose id is not yet in the cassette player. If all 14 are
    /// present, it picks any of the 14 instead, which can repeat one already owned. Unity's int
    /// Random.Range excludes the upper bound. For example, with 12 owned, missingIds holds 2 ids
    /// and Range(0, 2) gives index 0 or 1.
    /// </summary>
    public static GameItem? CreateUnownedDegradedCassette()
    {
        List<GameItem> cassettePlayerItems = EmporiumEntry.Instance.cassettePlayer.FindAllChildItems();
        HashSet<string> existingIds = new HashSet<string>();
        foreach (GameItem item in cassettePlayerItems)
        {
            existingIds.Add(item.identifier);
        }
        string[] degradedIds = new string[]
        {
            "cassette1d", "cassette2d", "cassette3d", "cassette4d",
            "cassette5d", "cassette6d", "cassette7d", "cassette8d",
            "cassette9d", "cassette10d", "cassette11d", "cassette12d",
            "cassette13d",  "cassette14d"
        };
        List<string> missingIds = new List<string>();
        foreach (string id in degradedIds)
        {
            if (!existingIds.Contains(id)) missingIds.Add(id);
        }
        // This fallback keeps the gift non-null whenever the directory resolves the id, even if
        // nothing new is left.
        if (missingIds.Count == 0) return DirectoryMaster.Item(degradedIds[UnityEngine.Random.Range(0, degradedIds.Length)]);
        GameItem? item2 = DirectoryMaster.Item(missingIds[UnityEngine.Random.Range(0, missingIds.Count)]);
        if (item2 == null) return null;
        return item2;
    }

    /// <summary>
    /// Turns the count of days without a gift into the chance passed to RNG.Roll. The streak is
    /// that count plus 1. Streaks up to 3 give 3, streaks 4–11 rise by 6 per day, and 12 or more
    /// give 100. For example, 5 days without a gift gives streak 6, which gives 3 + 3×6 = 21.
    /// Streak 11 gives 51, then streak 12 jumps to 100.
    /// </summary>
    public static int GetSecretAdmirerChance()
    {
        StoreClientManager storeClientManager = PlayerStore.Instance.storeClientManager;
        int currentStreak = storeClientManager.secretAdmirerDaysWithoutGift + 1;

        int chance;

        if (currentStreak >= 12)
        {
            chance = 100;
        }
        else if (currentStreak <= 3)
        {
            chance = 3;
        }
        else
        {
            chance = 3 + (currentStreak - 3) * 6;
        }

        return chance;
    }

    /// <summary>
    /// True if any owned item with the genuine-injector category feature has a real condition of
    /// genuineInjector or expiredInjector. Any other condition does not count as usable.
    /// </summary>
    private static bool IsOwningUsableImmunivax()
    {
        foreach (GameItem gameItem in EmporiumEntry.Instance.GetAllOwnedItems())
        {
            ItemFeature? itemFeature = gameItem.FindItemFeatureByID("CATEGORY_GENUINE_INJECTOR");
            if (itemFeature != null)
            {
                string conditionName = itemFeature.realCondition.identifier;
                if (conditionName == "genuineInjector" || conditionName == "expiredInjector") return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only acts with the Secret Admirer perk. Day 2 always brings galaxy_blend and resets the
    /// streak, with no roll. On other days a successful roll resets the streak and gives a 15%
    /// bonus degraded cassette. It then gives exactly one gift from the priority chain, plus a 50%
    /// chance of a note. A failed roll increments the streak, which raises the next chance.
    /// </summary>
    public static void HandleSecretAdmirerOnOpenShutter()
    {
        if (StartingPerk.IsSecretAdmirer())
        {
            StoreClientManager storeClientManager = PlayerStore.Instance.storeClientManager;
            if (StoreStation.Instance.dayCounter == 2)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("galaxy_blend", true);
                storeClientManager.secretAdmirerDaysWithoutGift = 0;
                return;
            }
            if (RNG.Roll(GetSecretAdmirerChance()))
            {
                storeClientManager.secretAdmirerDaysWithoutGift = 0;
                if (RNG.Roll(15))
                {
                    GameItem? cassette = CreateUnownedDegradedCassette();
                    if (cassette != null) PlayerStore.Instance.AddDirectSellingItemToTable(cassette, true);
                }
                // Branch order sets priority: the Sentinel injector comes before the addiction
                // injector, which comes before bandages for wounds. The two flags set here keep
                // these branches from firing again while the flags stay true.
                if (StartingPerk.IsSentinel() && !storeClientManager.secretAdmirerInjectorGiven && !IsOwningUsableImmunivax())
                {
                    storeClientManager.secretAdmirerInjectorGiven = true;
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRealGenuineInjector(), true);
                }
                else if (HealthData.HasAnyAddiction() && !storeClientManager.secretAdmirerBlackInjectorGiven)
                {
                    storeClientManager.secretAdmirerBlackInjectorGiven = true;
                    PlayerStore.Instance.AddDirectSellingItemToTable("black_injector", true);
                }
                else if (PlayerStore.Instance.healthData.woundState > 0)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("topical_bandage_item", true);
                    PlayerStore.Instance.AddDirectSellingItemToTable("topical_bandage_item", true);
                }
                else if (RNG.Roll(10)) PlayerStore.Instance.AddDirectSellingItemToTable("cat_bar", true);
                else if (RNG.Roll(10)) PlayerStore.Instance.AddDirectSellingItemToTable("li_eat_snackbar", true);
                else if (RNG.Roll(10)) PlayerStore.Instance.AddDirectSellingItemToTable("scratcher", true);
                else if (RNG.Roll(5)) PlayerStore.Instance.AddDirectSellingItemToTable("pipe_weapon", true);
                else if (RNG.Roll(5)) PlayerStore.Instance.AddDirectSellingItemToTable("shampoo", true);
                else if (RNG.Roll(5)) PlayerStore.Instance.AddDirectSellingItemToTable("pack_condom", true);
                else if (RNG.Roll(5)) PlayerStore.Instance.AddDirectSellingItemToTable("red_beer", true);
                else if (RNG.Roll(10)) PlayerStore.Instance.AddDirectSellingItemToTable("soda_red", true);
                else if (RNG.Roll(10)) PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper", true);
                else if (RNG.Roll(5)) PlayerStore.Instance.AddDirectSellingItemToTable("common_ore", true);
                else if (RNG.Roll(10)) PlayerStore.Instance.AddDirectSellingItemToTable("toothpaste", true);
                else if (RNG.Roll(10)) PlayerStore.Instance.AddDirectSellingItemToTable("small_raw_meat", true);
                else if (RNG.Roll(10))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("caffeine_pill", true);
                    PlayerStore.Instance.AddDirectSellingItemToTable("caffeine_pill", true);
                }
                else if (RNG.Roll(4)) PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag", true);
                else if (RNG.Roll(2)) PlayerStore.Instance.AddDirectSellingItemToTable("tazer", true);
                else if (RNG.Roll(1)) PlayerStore.Instance.AddDirectSellingItemToTable("blue_blood_bag", true);
                else if (RNG.Roll(1)) PlayerStore.Instance.AddDirectSellingItemToTable("black_injector", true);
                else if (RNG.Roll(3)) PlayerStore.Instance.AddDirectSellingItemToTable("salve", true);
                else if (RNG.Roll(1)) PlayerStore.Instance.AddDirectSellingItemToTable("system_capped_neural_core", true);
                else
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit", true);
                    PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit", true);
                }
                if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateSecretAdmirerNote(), true);
                return;
            }
            // This is reached only on a failed roll. Day 2 and successful days return before it.
            storeClientManager.secretAdmirerDaysWithoutGift++;
        }
    }

    /// <summary>
    /// Gives the stamp guide, the mentor note and a magnifier once. The isStampIntroduced flag is
    /// set first, so later calls skip the block while it stays true.
    /// </summary>
    public static void InitWelfareProgram()
    {
        if (StartingPerk.IsWelfareProgram() && !PlayerStore.Instance.isStampIntroduced)
        {
            PlayerStore.Instance.isStampIntroduced = true;
            GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("stamp_guide"));
            GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, IntelHelper.CreateMentorNoteStamp());
            GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("magnifier"));
        }
    }

    /// <summary>
    /// Fires on days where the day counter mod 7 is 1, that is days 1, 8, 15 and so on. Non-cash
    /// value counts at one third, with integer division, added to cash. For example, a total of
    /// 2100 with 300 cash gives 1800/3 + 300 = 900, which gives a 160 stamp. Each 600 band lowers
    /// the stamp by 40. Above 3000, no stamp is given.
    /// </summary>
    public static void HandleWelfareProgram()
    {
        if (StartingPerk.IsWelfareProgram() && (StoreStation.GetDayCounter() % 7 == 1 || StoreStation.GetDayCounter() == 1))
        {
            int moddedWealth = (PlayerStore.Instance.GetTotalEstimatedValue()-PlayerStore.Instance.playerCash)/3 + PlayerStore.Instance.playerCash;
            Debug.Log("Welfare Program triggered. Player modified computed wealth: " + moddedWealth);
            if (moddedWealth <= 600)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRealStamp(200), true);
            }
            else if (moddedWealth <= 1200)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRealStamp(160), true);
            }
            else if (moddedWealth <= 1800)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRealStamp(120), true);
            }
            else if (moddedWealth <= 2400)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRealStamp(80), true);
            }
            else if (moddedWealth <= 3000)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRealStamp(40), true);
            }
        }
    }

    /// <summary>
    /// With Tinkerer, there is a 20% chance the material survives. Otherwise it is destroyed.
    /// </summary>
    public static void ConsumeUpgradeMaterial(GameItem material)
    {
        if (StartingPerk.IsTinkerer() && RNG.Roll(20))
        {
            return;
        }
        material.Destroy();
    }

    /// <summary>
    /// The ready day is the last outing plus 3. A negative last outing means there has been none,
    /// and it returns 0, so the player is never resting. For example, an outing on day 5 gives
    /// ready day 8, so days 5–7 count as resting.
    /// </summary>
    public static int GetAgoraphobiaReadyDay()
    {
        int lastOuting = PlayerStore.Instance.lastAfterhourOutingDay;
        if (lastOuting < 0) return 0;
        return lastOuting + 2 + 1;
    }

    public static bool IsAgoraphobiaResting()
    {
        return StartingPerk.IsAgoraphobia() && StoreStation.Instance.dayCounter < GetAgoraphobiaReadyDay();
    }

    /// <summary>
    /// Clamped to 0..2. For example, on day 5 with ready day 8 the raw value is 3, which reports as
    /// 2. Day 7 gives 1.
    /// </summary>
    public static int GetAgoraphobiaRestNightsLeft()
    {
        return Mathf.Clamp(GetAgoraphobiaReadyDay() - StoreStation.Instance.dayCounter, 0, 2);
    }

    public static void HandleAgoraphobiaReady()
    {
        if (!StartingPerk.IsAgoraphobia() || PlayerStore.Instance.lastAfterhourOutingDay < 0) return;
        // Triggers the night log on the day before the ready day, for example on day 7 when ready
        // on day 8.
        if (StoreStation.Instance.dayCounter + 1 == GetAgoraphobiaReadyDay())
        {
            NightLog.AgoraphobiaReady();
        }
    }

    /// <summary>
    /// Convict pays 75% of report rewards, so 40 becomes 30. Model Citizen, below, pays 150%, so 40
    /// becomes 60. Holding both applies whichever of these each caller invokes.
    /// </summary>
    public static int HandleReportRewardConvict(int amount)
    {
        if (StartingPerk.IsConvict())
        {
            return RNG.MultiplyAndRound(amount, 0.75, false);
        }
        return amount;
    }

    public static int HandleReportRewardModelCitizen(int amount)
    {
        if (StartingPerk.IsModelCitizen())
        {
            return RNG.MultiplyAndRound(amount, 1.5, false);
        }
        return amount; 
    }

    /// <summary>
    /// Holds the client instance the counters belong to. The comparison below is by reference, and
    /// any different instance, including null, resets both counters.
    /// </summary>
    private static object gamblingClientTracker;
    private static int lotteryBoughtCount;
    private static int scratcherBoughtCount;

    /// <summary>
    /// With Gambling Addiction, an unowned lottery ticket, scratcher or scratcher stack that
    /// appears may be bought automatically. Clients with a barter offer are excluded. Lottery has
    /// its own counter, while scratchers and stacks share one. Each further buy from the same
    /// client needs more cash and a luckier roll.
    /// </summary>
    public static void HandleGamblingAddictionItemAdded(GameItem gameItem)
    {
        if (!StartingPerk.IsGamblingAddiction()) return;
        if (GeneralHelper.IsItemOwned(gameItem)) return;

        bool isLottery = gameItem.identifier.Equals("lottery_ticket");
        bool isScratcher = gameItem.identifier.Equals("scratcher");
        bool isScratcherStack = gameItem.identifier.Equals("scratcher_stack");
        if (!isLottery && !isScratcher && !isScratcherStack) return;

        if (PlayerStore.Instance.currentClientInstance != null
            && PlayerStore.Instance.currentClientInstance.GetClientBlueprint().barterOffer != null)
        {
            return;
        }

        if (PlayerStore.Instance.currentClientInstance != gamblingClientTracker)
        {
            gamblingClientTracker = PlayerStore.Instance.currentClientInstance;
            lotteryBoughtCount = 0;
            scratcherBoughtCount = 0;
        }

        if (isLottery)
        {
            if (!RollGamblingPurchase(lotteryBoughtCount, 25)) return;
            lotteryBoughtCount++;
            ForceBuyGamblingItem(gameItem, 25);
        }
        else
        {
            int price = isScratcherStack ? 100 : 20;
            if (!RollGamblingPurchase(scratcherBoughtCount, price)) return;
            scratcherBoughtCount++;
            ForceBuyGamblingItem(gameItem, price);
        }
    }

    /// <summary>
    /// The nth purchase needs cash of at least price × 1, 2, 5, 10 or 25, with roll chances of 100,
    /// 50, 40, 30 and 20. A sixth purchase or later is always refused. For example, the third
    /// scratcher at 20 needs 100 cash and a 40% roll.
    /// </summary>
    private static bool RollGamblingPurchase(int alreadyBought, int price)
    {
        switch (alreadyBought)
        {
            case 0: return PlayerStore.Instance.playerCash >= price;
            case 1: return PlayerStore.Instance.playerCash >= price * 2 && RNG.Roll(50);
            case 2: return PlayerStore.Instance.playerCash >= price * 5 && RNG.Roll(40);
            case 3: return PlayerStore.Instance.playerCash >= price * 10 && RNG.Roll(30);
            case 4: return PlayerStore.Instance.playerCash >= price * 25 && RNG.Roll(20);
            default: return false;
        }
    }

    /// <summary>
    /// The item is marked owned before it is moved. If the move triggers
    /// HandleGamblingAddictionItemAdded again, the owned check there returns early.
    /// </summary>
    private static void ForceBuyGamblingItem(GameItem gamblingItem, int price)
    {
        PlayerStore.Instance.ModCash(-price, true);
        GeneralHelper.SetItemOwned(gamblingItem, true);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, gamblingItem);
    }
}
