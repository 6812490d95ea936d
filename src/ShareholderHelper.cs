using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shareholder rewards: a wholesale discount for every supplier, and weekly dividends some
/// suppliers pay in goods — delivered onto your table, with no payment on top.
/// </summary>
public static class ShareholderHelper
{
    /// <summary>Extra wholesale margin for every supplier once you're a shareholder.</summary>
    public const int WHOLESALE_BONUS = -15;

    /// <summary>
    /// Weekdays are dayCounter % 7. Example: day 11 gives 4, which is the brewer.
    /// </summary>
    public const int BREWER_DIVIDEND_WEEKDAY = 4;
    public const int MINER_DIVIDEND_WEEKDAY = 5;
    public const int CHEMIST_DIVIDEND_WEEKDAY = 6;
    public const int PHARMA_DIVIDEND_WEEKDAY = 0;

    public const int DIVIDEND_BEER_CASES = 1;
    public const int DIVIDEND_ORE = 6;
    public const int DIVIDEND_DREAM_DUST = 8;
    public const int DIVIDEND_OXYMORE = 5;

    private class Dividend
    {
        /// <summary>The shareholder upgrade that has to be owned for the dividend to fire.</summary>
        public string upgradeId;
        /// <summary>The supplier's upgrade — its display name goes in the dividend's night log.</summary>
        public string supplierUpgradeId;
        public int weekday;
        /// <summary>Built fresh on each delivery, so repeat cases are repeat items.</summary>
        public Func<List<GameItem>> goods;
    }

    /// <summary>
    /// Each supplier delivers on a different weekday, so at most one of these fires on a given day.
    /// </summary>
    private static readonly List<Dividend> dividends = new List<Dividend>
    {
        new Dividend
        {
            upgradeId = "BREWER_SHAREHOLDER",
            supplierUpgradeId = "BREWER",
            weekday = BREWER_DIVIDEND_WEEKDAY,
            goods = () => Repeat(DIVIDEND_BEER_CASES, () => PreBuiltItemHelper.FullBeer()),
        },
        new Dividend
        {
            upgradeId = "MINER_SHAREHOLDER",
            supplierUpgradeId = "MINER",
            weekday = MINER_DIVIDEND_WEEKDAY,
            goods = () => Repeat(DIVIDEND_ORE, () => DirectoryMaster.Item("common_ore", true)),
        },
        new Dividend
        {
            upgradeId = "CHEMIST_SHAREHOLDER",
            supplierUpgradeId = "CHEMIST",
            weekday = CHEMIST_DIVIDEND_WEEKDAY,
            goods = () => Repeat(DIVIDEND_DREAM_DUST, () => DirectoryMaster.Item("dream_dust", true)),
        },
        new Dividend
        {
            upgradeId = "PHARMA_SHAREHOLDER",
            supplierUpgradeId = "PHARMA",
            weekday = PHARMA_DIVIDEND_WEEKDAY,
            goods = () => Repeat(DIVIDEND_OXYMORE, () => DirectoryMaster.Item("pink_injector", true)),
        },
    };

    /// <summary>Wholesale supplies are cheaper for a shareholder.</summary>
    public static int WholesaleDiscount(string shareholderUpgradeId, int baseDiscount)
    {
        if (!NetworkUpgrade.IsUnlocked(shareholderUpgradeId))
        {
            return baseDiscount;
        }
        // Example: a base of 30 returns 15 for a shareholder.
        return baseDiscount + WHOLESALE_BONUS;
    }

    /// <summary>Dividends for shareholders whose supplier pays today.</summary>
    public static void HandleDividends()
    {
        if (StoreStation.Instance == null || PlayerStore.Instance == null)
        {
            return;
        }
        int weekday = StoreStation.Instance.dayCounter % 7;

        foreach (Dividend dividend in dividends)
        {
            if (dividend.weekday != weekday || !NetworkUpgrade.IsUnlocked(dividend.upgradeId))
            {
                continue;
            }
            List<GameItem> goods;
            // A failing goods factory skips only its own dividend: nothing goes on the table, no
            // night log is written, and the other dividends still run.
            try
            {
                goods = dividend.goods();
            }
            catch (Exception e)
            {
                Debug.LogError($"[ShareholderHelper] dividend of '{dividend.upgradeId}' failed: {e}");
                continue;
            }
            foreach (GameItem item in goods)
            {
                // Null items are skipped, but the night log is still written for that dividend.
                if (item != null)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(item, true, false, false, 0);
                }
            }
            // If the supplier upgrade is not found, the raw id is shown in the night log.
            string name = PlayerStore.Instance.networkUpgrade.TryGetValue(dividend.supplierUpgradeId, out NetworkUpgrade upgrade)
                ? upgrade.GetLocalizedTitle() : dividend.supplierUpgradeId;
            PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_dividend", name));
        }
    }

    private static List<GameItem> Repeat(int count, Func<GameItem> factory)
    {
        // A count of 0 returns an empty list. A negative count throws from the List constructor,
        // which HandleDividends catches.
        List<GameItem> items = new List<GameItem>(count);
        for (int i = 0; i < count; i++)
        {
            items.Add(factory());
        }
        return items;
    }
}
