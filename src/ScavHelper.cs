/*
 * Runs one dumping-ground search. ScavengeDumpingGrounds checks the attempt budget, rolls injuries
 * against chances adjusted by perks, owned items and events, and on success puts loot from
 * GetRandomScavengedItem into the afterhour inventory. EventModifier reads modifiers from the
 * "dumping_ground" location, and these shift loot weights, injury chances, double-loot chance and
 * the attempt budget. PlayerStore holds the shared state: the attempt count (which both limits
 * searches and raises wound chances), the immunity counters and the backpack-found flags. The
 * metal scanner keeps its double-loot chance in a tag, and each upgrade raises it by 5, up to 100.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScavHelper
{
    public const float MINOR_WOUND_CHANCE = 5;
    public const float MAJOR_WOUND_CHANCE = 1;
    public const int SCAV_TIME = 5;
    public const int INTRO_MAJOR_WOUND_IMMUNITY_SEARCHES = 20;
    public const int INTRO_MINOR_WOUND_IMMUNITY_SEARCHES = 10;

    // Junk chance spawn chances
    public const float rareChance = 0.5f;
    public const float midChance = 1f;
    public const float junkChance = 2f;
    public const float scrapChance = 5f;

    // AfterhourLocation modifier keys for the Dumping Ground "daily" events.
    public const string MODIFIER_INJURY_CHANCE = "injury_chance";
    public const string MODIFIER_INJURY_IMMUNITY = "injury_immunity";
    public const string MODIFIER_JUNK_CHANCE = "junk_chance";
    public const string MODIFIER_LOOT_DOUBLE_CHANCE = "loot_double_chance";
    public const string MODIFIER_SCAV_ATTEMPTS = "scav_attempts";

    /// <summary>
    /// Yields 0 when the location lookup returns null, so every modifier then has no effect.
    /// </summary>
    private static float EventModifier(string key)
    {
        AfterhourLocation location = AfterhourLocation.Get("dumping_ground");
        return location != null ? location.GetModifier(key) : 0f;
    }

    public static GameItem SpawnDumpingGroundLoot()
    {
        float junkBoost = EventModifier(MODIFIER_JUNK_CHANCE);
        if (junkBoost == 0f)
        {
            return ItemSpawner.SpawnFromTableGroup("dumpingGroundTG");
        }
        // Only "junkTable" is reweighted. A boost of 50 gives a factor of 1.5, and any boost at or
        // below -100 clamps the factor to 0.
        float scale = UnityEngine.Mathf.Max(0f, 1f + (junkBoost / 100f));
        return ItemSpawner.Spawn(LootRegistry.RollGroup("dumpingGroundTG",
            (tableId) => tableId == "junkTable" ? scale : 1f));
    }

    public const string SCAV_TOKEN_TAG = "SCAV_TOKEN_TAG";

    public static void LoadScavTokenTag(GameItem item)
    {
        if (item.identifier == "scav_token")
        {
            item.EnableTag(SCAV_TOKEN_TAG);
        }
    }

    public static void ScavengeDumpingGrounds()
    {
        if (!CanScavenge()) return;

        // Immunity is read before the rolls and the counters are lowered afterwards, so a search
        // spends a charge whatever its outcome.
        bool minorWoundImmune = PlayerStore.Instance.dumpingGroundMinorWoundImmunitySearchesLeft > 0;
        bool majorWoundImmune = PlayerStore.Instance.dumpingGroundMajorWoundImmunitySearchesLeft > 0;

        // The outcomes are exclusive and checked in this order: minor wound, major wound (only
        // when no minor wound rolled), bad-luck empty search, then success. A luck save ends the
        // search with no loot.
        if (!minorWoundImmune && RollMinorWound())
        {
            if (HealthData.RollLuck())
            {
                NotifyLuckSavedFromInjury();
            }
            else
            {
                HealthData.ReceiveMinorWound();
                RunStats.OnScavengeInjury(false);
                AudioManager.Instance.Play2("debris_impact2");
            }
        }
        else if (!majorWoundImmune && RollMajorWound())
        {
            if (HealthData.RollLuck())
            {
                NotifyLuckSavedFromInjury();
            }
            else
            {
                HealthData.ReceiveMajorWound();
                RunStats.OnScavengeInjury(true);
                AudioManager.Instance.Play2("debris_impact");
            }
        }
        else if (HealthData.RollBadLuck())
        {
            NotifyBadLuckEmptySearch();
            AudioManager.Instance.Play2("debris");
        }
        else
        {
            StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("mech_scav_success"));

            GameItem backpackFind;
            List<GameItem> items = GetRandomScavengedItem(out backpackFind);
            RunStats.OnScavengedItems(items);
            for (int i = 0; i < items.Count; i++)
            {
                GraphUtils.TryAcceptAll(EmporiumEntry.Instance.afterhourInventory, items[i]);
            }
            // This runs after TryAcceptAll, so the found flag is set only when the backpack
            // actually landed in an inventory.
            MarkBackpackFound(backpackFind);
            AudioManager.Instance.Play2("debris");
        }

        if (minorWoundImmune)
        {
            PlayerStore.Instance.dumpingGroundMinorWoundImmunitySearchesLeft--;
        }
        if (majorWoundImmune)
        {
            PlayerStore.Instance.dumpingGroundMajorWoundImmunitySearchesLeft--;
        }

        // The count rises on every search that passed CanScavenge, including injuries and empty
        // searches. This shortens GetScavTimeLeft and raises both wound chances for later
        // searches.
        PlayerStore.Instance.scavengingAttempts++;
        RunStats.OnScavengeAttempt();
    }

    private static void NotifyLuckSavedFromInjury()
    {
        StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("mech_scav_luck_saved"));
    }

    private static void NotifyBadLuckEmptySearch()
    {
        StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("mech_scav_bad_luck_empty"), "sec");
    }


    public static bool RollMinorWound()
    {
        return RNG.Roll(GetMinorWoundChance());
    }

    public static bool RollMajorWound()
    {
        return RNG.Roll(GetMajorWoundChance());
    }

    public const string BACKPACK_FIND_SATCHEL = "satchel";
    public const string BACKPACK_FIND_KIDS = "kids_backpack";
    public const int BACKPACK_FIND_CHANCE = 3;

    public static string GetEligibleBackpackFind()
    {
        PlayerStore store = PlayerStore.Instance;
        bool satchelOwned = store.IsPlayerOwnThisItem(BACKPACK_FIND_SATCHEL);
        // The satchel is offered first. The kids' backpack is offered only once the satchel was
        // found here or is owned, and null comes back once both are found or owned.
        if (!store.dumpingGroundSatchelFound && !satchelOwned)
        {
            return BACKPACK_FIND_SATCHEL;
        }
        bool kidsOwned = store.IsPlayerOwnThisItem(BACKPACK_FIND_KIDS);
        if ((store.dumpingGroundSatchelFound || satchelOwned)
            && !store.dumpingGroundKidsBackpackFound
            && !kidsOwned)
        {
            return BACKPACK_FIND_KIDS;
        }
        return null;
    }

    private static void MarkBackpackFound(GameItem backpack)
    {
        // backpack is null when none was found, or the item fell on the floor.
        if (backpack == null || backpack.parentInventory == null)
        {
            return;
        }

        if (backpack.identifier == BACKPACK_FIND_SATCHEL)
        {
            PlayerStore.Instance.dumpingGroundSatchelFound = true;
        }
        else if (backpack.identifier == BACKPACK_FIND_KIDS)
        {
            PlayerStore.Instance.dumpingGroundKidsBackpackFound = true;
        }
    }



    public static List<GameItem> GetRandomScavengedItem()
    {
        GameItem ignored;
        return GetRandomScavengedItem(out ignored);
    }

    /// <summary>
    /// The first loot item is always present. Each extra rolls on its own: backpack 3%, cassette
    /// 1%, mouse trap 1%.
    /// </summary>
    public static List<GameItem> GetRandomScavengedItem(out GameItem backpackFind)
    {
        List<GameItem> result = new List<GameItem>();

        result.Add(SpawnDumpingGroundLoot());

        backpackFind = null;
        string eligibleBackpack = GetEligibleBackpackFind();
        if (eligibleBackpack != null && RNG.Roll(BACKPACK_FIND_CHANCE))
        {
            backpackFind = DirectoryMaster.Item(eligibleBackpack);
            result.Add(backpackFind);
        }

        if (RNG.Roll(1))
        {
            GameItem cassette = StartingPerkContent.CreateUnownedDegradedCassette();
            // null when the player owns all the discoverable albums already
            if (cassette != null) result.Add(cassette);
        }

        // trap
        if (RNG.Roll(1))
        {
            result.Add(ItemSpawner.Spawn("mouse_trap"));
        }

        // item
        if (EmporiumEntry.Instance.IsAfterhourHaveOwnedItems("screwdriver") && RNG.Roll(INTRO_MINOR_WOUND_IMMUNITY_SEARCHES))
        {
            // Each owned tool gives a 10% roll for its material, since the constant passed is 10
            // and Roll(int) draws from 0 to 99.
            result.Add(ItemSpawner.Spawn("nuts_metal"));
        }
        if (EmporiumEntry.Instance.IsAfterhourHaveOwnedItems("wire_cutter") && RNG.Roll(INTRO_MINOR_WOUND_IMMUNITY_SEARCHES))
        {
            result.Add(ItemSpawner.Spawn("wire"));
        }
        if (EmporiumEntry.Instance.IsAfterhourHaveOwnedItems("welder") && RNG.Roll(INTRO_MINOR_WOUND_IMMUNITY_SEARCHES))
        {
            result.Add(ItemSpawner.Spawn("scrap_metal"));
        }

        // Double loot: the bought Metal Scanner's charm plus any event boost.
        // 0% chance when neither is active.
        float doubleLootChance = EventModifier(MODIFIER_LOOT_DOUBLE_CHANCE);

        // The event boost and the scanner tag add together. For example, a scanner at 15 plus an
        // event boost of 10 gives 25, which is tested as a float percent.
        if (EmporiumEntry.Instance.IsAfterhourHaveOwnedItems("metal_scanner"))
        {
            doubleLootChance += EmporiumEntry.Instance.GetAfterhourItemById("metal_scanner")
                .GetTagReadonly(SCAV_SCANNER_DOUBLE_CHANCE).GetInt();
        }

        if (doubleLootChance > 0 && RNG.Roll(doubleLootChance))
        {
            AudioManager.Instance.Play3("click_vintage");
            result.Add(SpawnDumpingGroundLoot());
        }

        return result;
    }

    public static void ResetScavenging()
    {
        PlayerStore.Instance.scavengingAttempts = 0;
    }

    public static bool CanScavenge()
    {
        // Dev mode skips both the fresh-wound check and the attempt budget.
        if (PlayerStore.Instance.devMode) return true;
        if (PlayerStore.Instance.healthData.isWoundedFresh) return false;
        if (GetScavTimeLeft() <= 0) return false;
        return true;
    }

    public static int GetMaxScavAttempts()
    {
        // Maimed returns 0 before the event modifier is added, so no event can restore searches.
        if (StartingPerk.IsMaimed())
        {
            return 0;
        }

        int result = SCAV_TIME;

        if (StartingPerk.IsProficientScavenger())
        {
            result += 2;
        }

        if (StartingPerk.IsCarefulScavenger())
        {
            result -= 2;
        }

        if (StartingPerk.IsDegenerativeOsteoarthritis())
        {
            // Each whole week since day 1 removes one attempt. On day 15 two weeks have passed and
            // 5 becomes 3, which is still allowed. On day 22 it would be 2, under 3, so the budget
            // drops to 0 before any event modifier applies.
            int daysPassed = (StoreStation.Instance.dayCounter - 1) / 7;
            result -= daysPassed;
            if (result < 3)
            {
                return 0;
            }
        }

        // Event modifier, applied last; the budget can't drop below zero.
        result += Mathf.RoundToInt(EventModifier(MODIFIER_SCAV_ATTEMPTS));

        return Mathf.Max(0, result);
    }

    public static int GetScavTimeLeft()
    {
        // This can go negative when attempts exceed a maximum that has since shrunk, for example
        // through weekly loss. CanScavenge treats any value at or below 0 as no time left.
        return GetMaxScavAttempts() - PlayerStore.Instance.scavengingAttempts;
    }

    public static float GetMinorWoundChance()
    {
        // The careful perk, which also costs two attempts, removes both wound chances entirely.
        if (StartingPerk.IsCarefulScavenger())
        {
            return 0f;
        }

        // Per-search injuries paused entirely.
        if (EventModifier(MODIFIER_INJURY_IMMUNITY) > 0f)
        {
            return 0f;
        }

        // The flashlight halves the chance.
        float baseChance = MINOR_WOUND_CHANCE + (PlayerStore.Instance.scavengingAttempts * 1f);
        // For example, after 4 attempts the base is 9. The flashlight makes it 4.5, and an
        // injury_chance modifier of 50 then makes it 6.75.
        if (EmporiumEntry.Instance.IsAfterhourHaveOwnedItems("flashlight"))
        {
            baseChance = baseChance / 2f;
        }

        return baseChance * (1f + EventModifier(MODIFIER_INJURY_CHANCE) / 100f);
    }

    public static float GetMajorWoundChance()
    {
        if (StartingPerk.IsCarefulScavenger())
        {
            return 0f;
        }

        if (EventModifier(MODIFIER_INJURY_IMMUNITY) > 0f)
        {
            return 0f;
        }

        // After 4 attempts this is 2, which the flashlight halves to 1. The result is then scaled
        // by the same injury_chance factor as minor wounds.
        float baseChance = MAJOR_WOUND_CHANCE + (PlayerStore.Instance.scavengingAttempts * 0.25f);
        if (EmporiumEntry.Instance.IsAfterhourHaveOwnedItems("flashlight"))
        {
            baseChance = baseChance / 2f;
        }

        return baseChance * (1f + EventModifier(MODIFIER_INJURY_CHANCE) / 100f);
    }

    // Metal Scanner
    // Double scavenging loot chance, up to 100%, stacks with upgrades
    public const string SCAV_SCANNER_DOUBLE_CHANCE = "SCAV_SCANNER_DOUBLE_CHANCE";
    public const int SCAV_SCANNER_MAX_DOUBLE_CHANCE = 100;

    public static void InitScavScanner(GameItem gameItem)
    {
        // Enables the tag with a starting chance of 15; GetRandomScavengedItem reads it whenever
        // the scanner is owned.
        gameItem.ModifyTag(SCAV_SCANNER_DOUBLE_CHANCE, state =>
        {
            state.Enable().SetInt(15);
        });
    }

    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        // Only the metal scanner gets these lines, and the upgrade hint shows only while its
        // chance is under 100.
        if (item.identifier.Equals("metal_scanner"))
        {
            if (CanUpgradeScavScanner(item))
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_scav_scanner_upgrade"), true, RenderHandler.ColorPalette.LightGreen);
            }
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_scav_scanner_chance", item.GetTagReadonly(SCAV_SCANNER_DOUBLE_CHANCE).GetInt()), true, RenderHandler.ColorPalette.LightTurquoise);
        }
    }

    public static void UpgradeScavScanner(GameItem scavScanner, GameItem upgradeItem)
    {
        if (!scavScanner.identifier.Equals("metal_scanner"))
        {
            return;
        }
        if (!CanUpgradeScavScanner(scavScanner))
        {
            return;
        }
        // Each upgrade adds 5, capped at 100, so reaching the cap from 15 takes 17 upgrades. At
        // the cap CanUpgradeScavScanner fails first, so no material is consumed.
        int doubleLootChance = scavScanner.GetTagReadonly(SCAV_SCANNER_DOUBLE_CHANCE).GetInt();

        doubleLootChance += 5;

        if (doubleLootChance > SCAV_SCANNER_MAX_DOUBLE_CHANCE)
        {
            doubleLootChance = SCAV_SCANNER_MAX_DOUBLE_CHANCE;
        }

        scavScanner.ModifyTag(SCAV_SCANNER_DOUBLE_CHANCE, state =>
        {
            state.Enable().SetInt(doubleLootChance);
        });

        // The item's unitValue rises by 15 with each successful upgrade.
        scavScanner.unitValue += 15;

        // remove the item
        StartingPerkContent.ConsumeUpgradeMaterial(upgradeItem);

        EmporiumAudioPlayer.Instance.ratchet.Play();
    }

    public static bool CanUpgradeScavScanner(GameItem item)
    {
        if (item.GetTagReadonly(SCAV_SCANNER_DOUBLE_CHANCE).GetInt() < SCAV_SCANNER_MAX_DOUBLE_CHANCE)
        {
            return true;
        }
        return false;
    }


}
