/*
 * Accumulates career statistics for the current run as plain public counters on one object stored
 * in PlayerStore.runStats, created lazily the first time Current is read while a PlayerStore
 * exists. Game code reports events through the static On... methods. Each one fetches Current and
 * does nothing when there is no running game; otherwise it adds to a total or replaces a record
 * when the new value beats the stored one. Day-stamped records take their day from StoreStation's
 * dayCounter. The net-worth and credit series are two parallel lists filled by RecordDay, which
 * OnDayEnded and OnRunEnded call before checking the day's sales for the best-day record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Career totals for a run, kept on PlayerStore.runStats.
/// </summary>
public class RunStats
{
    /// <summary>The live run's stats, or null if there's no running game.</summary>
    public static RunStats Current
    {
        get
        {
            // Returning null here is what turns every On... method into a no-op when no game is
            // running.
            if (!PlayerStore.HasInstance)
            {
                return null;
            }
            PlayerStore ps = PlayerStore.Instance;
            // First access on a store without stats builds a fresh object with every counter at
            // its default. It is stored back on the store, so later reads return the same object.
            if (ps.runStats == null)
            {
                ps.runStats = new RunStats();
            }
            return ps.runStats;
        }
    }

    /// <summary>
    /// Which day the run is on right now.
    /// </summary>
    private static int Today
    {
        // With no StoreStation instance this reads 0, so any record stamped at such a moment reads
        // as day 0.
        get { return StoreStation.Instance == null ? 0 : StoreStation.Instance.dayCounter; }
    }

    // --- Net worth series ---

    public int seriesStartDay = -1;
    /// <summary>
    /// netWorthByDay and creditsByDay are written together at the same index in RecordDay, so their
    /// counts stay equal. Slot i holds day seriesStartDay + i.
    /// </summary>
    public List<int> netWorthByDay = new List<int>();
    public List<int> creditsByDay = new List<int>();

    // --- Sales ---

    public int totalSales = 0;
    public int itemsSold = 0;
    public int stockSpent = 0;
    public int salesToday = 0;
    /// <summary>
    /// Day fields that start at -1 stay -1 until their event first happens. A run with no sales
    /// keeps bestDay at -1, because bestDaySales only moves on a strictly greater day.
    /// </summary>
    public int bestDay = -1;
    public int bestDaySales = 0;
    public string bestFlipItem = "";
    /// <summary>
    /// The best flip's profit is not stored; it is derived as bestFlipSold - bestFlipBought. With
    /// both at 0, the first sale with a positive profit takes the record.
    /// </summary>
    public int bestFlipBought = 0;
    public int bestFlipSold = 0;
    public int bestFlipDay = -1;
    public string biggestSaleItem = "";
    public string biggestSaleClient = "";
    public int biggestSaleValue = 0;
    public int biggestSaleDay = -1;
    public int vendingIncome = 0;
    public int fountainIncome = 0;
    public int rentPaid = 0;
    public int rentWeeksPaid = 0;
    public int rentWeeksMissed = 0;
    public int powerSpent = 0;
    public int janitorialSpent = 0;
    public int insuranceSpent = 0;
    public int wildNetworkSpent = 0;
    public int wildUpgradesBought = 0;

    // --- Store & mortgage ---

    public int closestCallCredits = -1;
    public int closestCallDay = -1;
    public bool closestCallMortgage = false;
    public int storePrice = 0;
    public int storeBoughtDay = -1;
    public bool storeBoughtWithMortgage = false;
    public int mortgageDownPayment = 0;
    public int mortgageWeeklyPayment = 0;
    public int mortgageWeeks = 0;
    public int mortgageWeeksPaid = 0;
    public int mortgagePaid = 0;
    public int mortgageTakenDay = -1;
    public int permitPrice = 0;
    public int permitBribes = 0;
    public int permitBoughtDay = -1;

    // --- Customers ---

    public int customersServed = 0;
    public int georgioVisits = 0;
    public int georgioBoughtFrom = 0;
    public int georgioLent = 0;
    public int georgioPaidBack = 0;
    public int georgioLentDay = -1;
    public int georgioPaidBackDay = -1;

    // --- Scavenging ---

    public int scavengeAttempts = 0;
    public int scavengedValue = 0;
    public int injuriesMinor = 0;
    public int injuriesMajor = 0;
    public int bestFindValue = 0;
    public string bestFindItem = "";
    public int bestFindDay = -1;

    // --- Dr. Jackson ---

    public int drJacksonSpent = 0;
    public int drJacksonMachinesBought = 0;

    // --- Inspections ---

    public int inspections = 0;
    public int inspectionsPassed = 0;
    public int goodsSeized = 0;
    public int inspectorBribes = 0;

    // --- Burglary ---

    public int burglaries = 0;
    public int burglaryLosses = 0;
    public int worstBurglaryValue = 0;
    public int worstBurglaryDay = -1;

    // --- Augs ---

    public int wrongfulReports = 0;
    public int augsShot = 0;

    /// <summary>
    /// Put today's net worth into its day slot. A skipped day repeats the last point; a day that is
    /// recorded again overwrites its point.
    /// </summary>
    public static void RecordDay(int day, int netWorth, int credits)
    {
        RunStats s = Current;
        if (s == null)
        {
            return;
        }

        // On the first recording, or whenever the series is empty, it is anchored to this day.
        // Both lists are cleared together so they stay aligned.
        if (s.seriesStartDay < 0 || s.netWorthByDay.Count == 0)
        {
            s.seriesStartDay = day;
            s.netWorthByDay.Clear();
            s.creditsByDay.Clear();
        }

        int index = day - s.seriesStartDay;
        // Days before the anchor have no slot, so they are dropped.
        if (index < 0)
        {
            return;
        }

        // Days can jump — hold the last point across the gap.
        while (s.netWorthByDay.Count < index)
        {
            // The list cannot be empty here, because an empty list was re-anchored above and gives
            // index 0. Example: anchor day 3 with days 3 and 4 recorded (count 2). When day 7
            // arrives, index is 4, so day 4's point is copied into slots 2 and 3, and day 7 is
            // then appended at slot 4.
            s.netWorthByDay.Add(s.netWorthByDay[s.netWorthByDay.Count - 1]);
            s.creditsByDay.Add(s.creditsByDay[s.creditsByDay.Count - 1]);
        }

        // An index below the count is a day already recorded, so it is overwritten. An index equal
        // to the count appends the new day.
        if (index < s.netWorthByDay.Count)
        {
            s.netWorthByDay[index] = netWorth;
            s.creditsByDay[index] = credits;
        }
        else
        {
            s.netWorthByDay.Add(netWorth);
            s.creditsByDay.Add(credits);
        }
    }

    /// <summary>
    /// End of a day: records its net worth, checks it for the best day and resets the day's sales.
    /// </summary>
    public static void OnDayEnded(int day, int netWorth, int credits)
    {
        RunStats s = Current;
        if (s == null)
        {
            return;
        }

        RecordDay(day, netWorth, credits);

        // Read the day's sales before the reset — after it, salesToday is already back at zero.
        // Strictly greater means the first day to set the record keeps it.
        if (s.salesToday > s.bestDaySales)
        {
            s.bestDaySales = s.salesToday;
            s.bestDay = day;
        }
        s.salesToday = 0;
    }

    /// <summary>
    /// End of the run: records the last day and checks it for the best day.
    /// </summary>
    public static void OnRunEnded(int day, int netWorth, int credits)
    {
        RunStats s = Current;
        if (s == null)
        {
            return;
        }
        RecordDay(day, netWorth, credits);
        // salesToday is not reset here. If OnDayEnded already ran for this day, it is 0 and the
        // check changes nothing, while RecordDay simply overwrites that day's point.
        if (s.salesToday > s.bestDaySales)
        {
            s.bestDaySales = s.salesToday;
            s.bestDay = day;
        }
    }

    public static void OnItemSold(GameItem item, int cost, int boughtFor, StoreClient client)
    {
        RunStats s = Current;
        // Null items, a zero or negative price, or no running game leave every total untouched.
        if (s == null || item == null || cost <= 0)
        {
            return;
        }
        // The permit official pays the same way as a customer but isn't one, so his payment
        // doesn't count as a sale.
        if (client != null && client.identifier == "businessPermitOfficial")
        {
            return;
        }

        // salesToday feeds the best-day check in OnDayEnded and OnRunEnded.
        s.totalSales += cost;
        s.itemsSold += 1;
        s.salesToday += cost;
        string name = item.GetDisplayName(false);

        // A flip is only considered when the purchase price is known (above 0), and its profit
        // must strictly beat the stored one. Example: bought for 40 and sold for 100 gives 60,
        // which replaces a record of 50 bought and 90 sold (profit 40). A tie keeps the earlier
        // record.
        if (boughtFor > 0 && (cost - boughtFor) > (s.bestFlipSold - s.bestFlipBought))
        {
            s.bestFlipItem = name;
            s.bestFlipBought = boughtFor;
            s.bestFlipSold = cost;
            s.bestFlipDay = Today;
        }
        // The biggest-sale record needs a client because it stores the client's display name. A
        // sale with no client still counts in the totals above but never here.
        if (client != null && cost > s.biggestSaleValue)
        {
            s.biggestSaleItem = name;
            s.biggestSaleClient = client.displayName;
            s.biggestSaleValue = cost;
            s.biggestSaleDay = Today;
        }
    }

    public static void OnItemBought(GameItem item, int cost, StoreClient client)
    {
        RunStats s = Current;
        if (s == null || item == null || cost <= 0)
        {
            return;
        }

        // The map's current location decides how spending is filed. Purchases made while it is
        // "dr_jackson" go to drJacksonSpent, and everything else goes to stockSpent.
        if (MapUIManager.Instance != null && MapUIManager.Instance.Current != null
            && MapUIManager.Instance.Current.Id == "dr_jackson")
        {
            s.drJacksonSpent += cost;
            // Each call counts at most one machine, whatever the cost, and only for items of these
            // three types.
            if (item.IsGameItemType("MACHINE") || item.IsGameItemType("MODULE")
                || item.IsGameItemType("NODE"))
            {
                s.drJacksonMachinesBought += 1;
            }
        }
        else
        {
            s.stockSpent += cost;
        }

        // Georgio purchases are tallied on top of the stock or Dr. Jackson spending above, not
        // instead of it.
        if (client != null && IsGeorgio(client.identifier))
        {
            s.georgioBoughtFrom += cost;
        }
    }

    public static bool IsGeorgio(string clientId)
    {
        // Uses an ordinal, case-sensitive prefix match, so any identifier beginning with "georgio"
        // qualifies. Null or empty identifiers never do.
        return !string.IsNullOrEmpty(clientId) && clientId.StartsWith("georgio", StringComparison.Ordinal);
    }

    public static void OnCustomerArrived(StoreClient client)
    {
        RunStats s = Current;
        if (s == null || client == null)
        {
            return;
        }
        // customersServed counts arrivals, whether or not the customer buys anything.
        s.customersServed += 1;
        if (IsGeorgio(client.identifier))
        {
            s.georgioVisits += 1;
        }
    }

    public static void OnVendingSale(int value)
    {
        RunStats s = Current;
        if (s != null && value > 0)
        {
            s.vendingIncome += value;
        }
    }
    public static void OnFountainSale(int value)
    {
        RunStats s = Current;
        if (s != null && value > 0)
        {
            s.fountainIncome += value;
        }
    }

    // --- Rent & services ---

    public static void OnRentPaid(int amount, int creditsLeft)
    {
        RunStats s = Current;
        if (s == null)
        {
            return;
        }
        s.rentPaid += amount;
        // Each call counts as one week paid, whatever the amount.
        s.rentWeeksPaid += 1;
        OnPaymentMade(s, creditsLeft, false);
    }

    public static void OnRentMissed()
    {
        RunStats s = Current;
        if (s != null)
        {
            s.rentWeeksMissed += 1;
        }
    }

    /// <summary>Keeps the lowest balance left after a payment as the closest call.</summary>
    private static void OnPaymentMade(RunStats s, int creditsLeft, bool mortgage)
    {
        // A negative remaining balance is not recorded as a close call.
        if (creditsLeft < 0)
        {
            return;
        }
        // The -1 sentinel lets the first valid balance in. After that, only a strictly lower one
        // replaces it. Example: 120 left, then 80, sets 80; a later 80 keeps the earlier day.
        if (s.closestCallCredits < 0 || creditsLeft < s.closestCallCredits)
        {
            s.closestCallCredits = creditsLeft;
            s.closestCallDay = Today;
            s.closestCallMortgage = mortgage;
        }
    }

    public static void OnServicePaid(string serviceId, int cost)
    {
        RunStats s = Current;
        if (s == null || cost <= 0)
        {
            return;
        }
        // Ids are matched exactly. Any other service id is ignored.
        if (serviceId == "POWER_SERVICE")
        {
            s.powerSpent += cost;
        }
        else if (serviceId == "JANITORIAL_SERVICE")
        {
            s.janitorialSpent += cost;
        }
        else if (serviceId == "INSURANCE_SERVICE")
        {
            s.insuranceSpent += cost;
        }
    }

    public static void OnWildUpgradeBought(int cashSpent)
    {
        RunStats s = Current;
        if (s == null)
        {
            return;
        }
        // The upgrade is counted even when no cash was spent on it.
        s.wildUpgradesBought += 1;
        if (cashSpent > 0)
        {
            s.wildNetworkSpent += cashSpent;
        }
    }

    // --- Store & mortgage ---

    public static void OnPermitBought(int price)
    {
        RunStats s = Current;
        if (s == null)
        {
            return;
        }
        // Each call overwrites the day and price of the permit.
        s.permitBoughtDay = Today;
        s.permitPrice = price;
    }

    public static void OnPermitBribe(int value)
    {
        RunStats s = Current;
        if (s != null && value > 0)
        {
            s.permitBribes += value;
        }
    }

    public static void OnStoreBoughtWithCash(int price)
    {
        RunStats s = Current;
        if (s == null)
        {
            return;
        }
        // A cash purchase stamps the bought day right away. A mortgaged store gets its day only in
        // OnMortgagePaidOff.
        s.storeBoughtDay = Today;
        s.storePrice = price;
        s.storeBoughtWithMortgage = false;
    }

    /// <summary>The down payment counts as the first amount paid.</summary>
    public static void OnMortgageTaken(int price, int downPayment, int weeklyPayment, int weeks)
    {
        RunStats s = Current;
        if (s == null)
        {
            return;
        }
        s.mortgageTakenDay = Today;
        s.storePrice = price;
        s.mortgageDownPayment = downPayment;
        s.mortgageWeeklyPayment = weeklyPayment;
        s.mortgageWeeks = weeks;
        // Taking a mortgage restarts the week count. Example: a down payment of 500 followed by
        // two payments of 200 gives mortgagePaid 900 and mortgageWeeksPaid 2.
        s.mortgageWeeksPaid = 0;
        s.mortgagePaid = downPayment;
    }

    public static void OnMortgagePayment(int amount, int creditsLeft)
    {
        RunStats s = Current;
        if (s == null)
        {
            return;
        }
        s.mortgageWeeksPaid += 1;
        s.mortgagePaid += amount;
        // The true flag marks the closest call as coming from a mortgage payment rather than rent.
        OnPaymentMade(s, creditsLeft, true);
    }

    /// <summary>Paying off the mortgage is when a mortgaged store counts as bought.</summary>
    public static void OnMortgagePaidOff()
    {
        RunStats s = Current;
        if (s == null)
        {
            return;
        }
        // storePrice keeps the value set by OnMortgageTaken; only the day and the mortgage flag
        // change.
        s.storeBoughtDay = Today;
        s.storeBoughtWithMortgage = true;
    }

    // --- Georgio ---

    public static void OnGeorgioLoan(int amount)
    {
        RunStats s = Current;
        if (s == null || amount <= 0)
        {
            return;
        }
        // Loans accumulate, and the day field holds the most recent loan.
        s.georgioLent += amount;
        s.georgioLentDay = Today;
    }

    public static void OnGeorgioPayback(int amount)
    {
        RunStats s = Current;
        if (s == null || amount <= 0)
        {
            return;
        }
        s.georgioPaidBack += amount;
        s.georgioPaidBackDay = Today;
    }

    // --- Scavenging ---

    public static void OnScavengeAttempt()
    {
        RunStats s = Current;
        if (s != null)
        {
            s.scavengeAttempts += 1;
        }
    }

    public static void OnScavengeInjury(bool major)
    {
        RunStats s = Current;
        if (s == null)
        {
            return;
        }
        if (major)
        {
            s.injuriesMajor += 1;
        }
        else
        {
            s.injuriesMinor += 1;
        }
    }

    /// <summary>Adds the current value of the scavenged items and keeps the best find.</summary>
    public static void OnScavengedItems(List<GameItem> items)
    {
        RunStats s = Current;
        if (s == null || items == null)
        {
            return;
        }
        foreach (GameItem item in items)
        {
            if (item == null)
            {
                continue;
            }
            // The value is truncated to int and negatives are clamped to 0. Because of the strict
            // comparison below, zero-value items never set the best find.
            int value = Mathf.Max(0, (int)item.GetCurrentValue(false, true, true, false, 0L));
            s.scavengedValue += value;
            if (value > s.bestFindValue)
            {
                s.bestFindValue = value;
                s.bestFindItem = item.GetDisplayName(false);
                s.bestFindDay = Today;
            }
        }
    }

    // --- Inspections ---

    public static void OnInspection(bool passed, int seizedValue)
    {
        RunStats s = Current;
        if (s == null)
        {
            return;
        }
        s.inspections += 1;
        // Passing and seizure are counted independently, so a passed inspection can still add
        // seized value.
        if (passed)
        {
            s.inspectionsPassed += 1;
        }
        if (seizedValue > 0)
        {
            s.goodsSeized += seizedValue;
        }
    }

    public static void OnInspectorBribe(int amount)
    {
        RunStats s = Current;
        if (s != null && amount > 0)
        {
            s.inspectorBribes += amount;
        }
    }

    // --- Burglary ---

    /// <summary>Value of what the burglary took.</summary>
    public static void OnBurglary(int value)
    {
        RunStats s = Current;
        if (s == null)
        {
            return;
        }
        s.burglaries += 1;
        // Negative values add nothing to the losses. Because worstBurglaryValue starts at 0, only
        // a positive value can set the worst day.
        s.burglaryLosses += Mathf.Max(0, value);
        if (value > s.worstBurglaryValue)
        {
            s.worstBurglaryValue = value;
            s.worstBurglaryDay = Today;
        }
    }

    public static void OnWrongfulReport()
    {
        RunStats s = Current;
        if (s != null)
        {
            s.wrongfulReports += 1;
        }
    }

    // --- Augs ---

    public static void OnAugShot()
    {
        RunStats s = Current;
        if (s != null)
        {
            s.augsShot += 1;
        }
    }
}
