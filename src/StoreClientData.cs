/*
 * Holds one save's story state for the store's recurring visitors (day stamps, flags, counters and
 * amounts marked ES3Serializable) together with static rules that decide whether a storyline visit
 * may happen on a given day. Each static check reads the live instance through
 * PlayerStore.Instance.storeClientData and compares a stored anchor day plus a delay constant
 * against the day passed in. Many checks also look up a wanted key in
 * PlayerStore.Instance.wantedStatus and treat Captured as the end of that visitor's appearances.
 * Day fields start at -1 and checks test them with < 0, so a step stays closed until the step
 * before it stamps its day; Lou's box sequence and Eleanor's plan-to-conclusion sequence are
 * chained this way. Two static flags shrink the butcher's and Lou's delays to one day, and two
 * load-time helpers fill in anchors missing from saves that lack them.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class StoreClientData
{
    public const int GEORGIO_STORYLINE_STARTING_DAY = 6;
    public const int LUN_STORYLINE_STARTING_DAY = 11;
    public const int ELEANOR_STORYLINE_STARTING_DAY = 23;
    public const int NELLIS_STORYLINE_STARTING_DAY = 21;
    public const int SERPICO_STORYLINE_STARTING_DAY = 40;

    // STORYLINE ANCHOR DAYS: the day each storyline is anchored on
    [ES3Serializable]
    public Dictionary<string, int> storylineAnchors = new Dictionary<string, int>();
    // one-time seed of the anchors from the legacy fixed-day schedule
    // (saves made before the anchor system)
    [ES3Serializable]
    public bool storylineAnchorsSeeded = false;

    /// <summary>
    /// Like the other int day fields here, -1 means the event has not happened yet.
    /// </summary>
    [ES3Serializable]
    public int scalperFirstVisitDay = -1;
    [ES3Serializable]
    public int lunAddictionLevel = 0;
    [ES3Serializable]
    public bool officerLunArrested = false;
    [ES3Serializable]
    public bool isJuanMet = false;
    // LI STORYLINE VISITS
    public const int LI_SUPPLY_VISIT = 1;
    public const int LI_FINALE_VISIT = 2;
    public const int LI_FIRST_RETURN_DELAY = 3;
    public const int LI_SUPPLY_RETRY_DELAY = 7;
    public const int LI_FINALE_BASE_DAYS = 17;
    public const int LI_FINALE_MIN_DAYS = 2;
    public const int LI_DAYS_PER_COMMON = 4;
    public const int LI_DAYS_PER_RESTRICTED = 7;
    /// <summary>
    /// Stays 0 until ScheduleLiVisit sets it together with liNextVisitDay.
    /// </summary>
    [ES3Serializable]
    public int liNextVisit = 0;
    [ES3Serializable]
    public int liNextVisitDay = -1;
    [ES3Serializable]
    public bool isJuanReportPleaDone = false;
    [ES3Serializable]
    public bool isButcherReportWarningDone = false;
    [ES3Serializable]
    public bool isSawyerDead = false;
    [ES3Serializable]
    public bool isEleanorDead = false;
    // THE BUTCHER STORYLINE
    public const int BUTCHER_RETURN_INTERVAL = 7;
    public const int BUTCHER_VANDALISM_DELAY = 7;
    [ES3Serializable]
    public int butcherMetDay = -1;
    [ES3Serializable]
    public bool isButcherVandalismDone = false;
    [ES3Serializable]
    public int butcherArrestedDay = -1;
    [ES3Serializable]
    public int butcherVandalismMorningDay = -1;
    public const int BUTCHER_CLEAVER_DELAY = 3;
    [ES3Serializable]
    public bool isButcherCleaverLeft = false;
    [ES3Serializable]
    public int butcherCleaverDay = -1;
    public const int SAWYER_BUTCHER_OFFER_DELAY = 1;
    public const int BUTCHER_HUNTING_COST = 500;
    [ES3Serializable]
    public bool isSawyerButcherOfferDone = false;
    [ES3Serializable]
    public bool isButcherHuntOver = false;
    // dev flag: the butcher's delays shrink to a single day
    public static bool butcherTestMode = false;
    /// <summary>
    /// Stamps butcherArrestedDay with today when the butcher is already Captured but no arrest day
    /// was recorded. It returns early once a day exists, so repeated calls keep the first stamp.
    /// </summary>
    public static void HealButcherArrestAfterLoad()
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (s == null || s.butcherArrestedDay >= 0 || !IsButcherCaptured())
            return;
        s.butcherArrestedDay = StoreStation.Instance.dayCounter;
    }
    /// <summary>
    /// A missing "wanted2" key counts as not captured, since TryGetValue then returns false.
    /// </summary>
    static bool IsButcherCaptured()
    {
        return PlayerStore.Instance.wantedStatus.TryGetValue("wanted2", out int ws) && ws == (int)ArrestStatus.Captured;
    }
    /// <summary>
    /// Allows a return only on exact multiples of the interval after the meeting. Example: met on
    /// day 10 with interval 7, days 17 and 24 pass, while days 10 and 15 fail. An unmet butcher
    /// (-1) or a captured one never returns.
    /// </summary>
    public static bool CanButcherReturn(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        int metDay = s.butcherMetDay;
        if (metDay < 0 || day <= metDay)
            return false;
        if ((day - metDay) % ButcherDelay(BUTCHER_RETURN_INTERVAL) != 0)
            return false;
        return !IsButcherCaptured();
    }
    // LOU STORYLINE
    public const int LOU_TEMPTING_CASH = 75;
    public const int LOU_FIRST_VISIT_DEADLINE = 14;
    public const int LOU_ESCAPE_DELAY = 3;
    [ES3Serializable]
    public int louEligibleDay = -1;
    [ES3Serializable]
    public int louFirstVisitDay = -1;
    [ES3Serializable]
    public int louMetDay = -1;
    [ES3Serializable]
    public int louArrestedDay = -1;
    [ES3Serializable]
    public int louShotDay = -1;
    [ES3Serializable]
    public int louOperativeMetDay = -1;
    [ES3Serializable]
    public string louOperativeSprite = "";
    [ES3Serializable]
    public int louLockerDay = -1;
    [ES3Serializable]
    public int louLockerPaidDay = -1;
    [ES3Serializable]
    public int louCapturedDay = -1;
    [ES3Serializable]
    public int louRevealDay = -1;
    [ES3Serializable]
    public int louTrapDay = -1;
    [ES3Serializable]
    public int louMorningDay = -1;
    [ES3Serializable]
    public List<string> louBoughtItemIds = new List<string>();
    [ES3Serializable]
    public bool isLouTransmitterGiven = false;
    [ES3Serializable]
    public bool isLouAmmoLeft = false;
    [ES3Serializable]
    public bool isLouLockerShort = false;
    [ES3Serializable]
    public bool isLouOperativeRewardGiven = false;
    [ES3Serializable]
    public bool isLouOperativeSuspicionApplied = false;
    [ES3Serializable]
    public bool isLouOperativeQuestioned = false;
    [ES3Serializable]
    public bool isLouTrapWon = false;
    [ES3Serializable]
    public bool isLouThankYouGiven = false;
    [ES3Serializable]
    public bool isLouLockerReissued = false;
    // dev flag: Lou's delays shrink to a single day
    public static bool louTestMode = false;
    /// <summary>
    /// Two steps of Lou's box sequence: drop comes 4 days after the bomb visit, collect 1 day after
    /// the drop, both through LouDelay.
    /// </summary>
    public const int LOU_BOX_DROP_DELAY = 4;
    public const int LOU_BOX_COLLECT_DELAY = 1;
    [ES3Serializable]
    public bool isLouBoxNotPlaced = false;
    [ES3Serializable]
    public bool isLouBombPlaced = false;
    [ES3Serializable]
    public bool isLouBombVisitPending = false;
    [ES3Serializable]
    public int louBombVisitDay = -1;
    [ES3Serializable]
    public int louBoxDropDay = -1;
    [ES3Serializable]
    public int louBoxCollectDay = -1;
    [ES3Serializable]
    public int louDisguiseDay = -1;
    [ES3Serializable]
    public int louDemandDay = -1;
    public const int LOU_DISGUISE_DELAY = 4;
    public const int LOU_DEMAND_DELAY = 7;
    // DEPRECATED: the minimum is half her demand, which scales with difficulty;
    // kept only so older references to it still compile (use GetLouDemandMinimum())
    [System.Obsolete("The minimum is half her demand, which scales with difficulty: use GetLouDemandMinimum()")]
    public const int LOU_DEMAND_MINIMUM = 500;
    [ES3Serializable]
    public int louDemandGiven = 0;
    /// <summary>
    /// Returns 1 in test mode, whatever delay is passed, otherwise the delay unchanged.
    /// </summary>
    public static int ButcherDelay(int days)
    {
        return butcherTestMode ? 1 : days;
    }
    public static int LouDelay(int days)
    {
        return louTestMode ? 1 : days;
    }
    /// <summary>
    /// Opens the butcher's first visit only in test mode, before any meeting, and while he is not
    /// Captured.
    /// </summary>
    public static bool CanButcherFirstVisitForTest()
    {
        return butcherTestMode && PlayerStore.Instance.storeClientData.butcherMetDay < 0 && !IsButcherCaptured();
    }
    /// <summary>
    /// Sets louFirstVisitDay at most once outside test mode. With a permit, louEligibleDay is fixed
    /// on the first call: the next day when the call comes from the permit purchase, otherwise
    /// today. From then on the first visit lands on the first tempting morning, or on the deadline
    /// day at the latest. Example: permit bought on day 5 gives eligibility on day 6; if no morning
    /// is tempting, the visit is set when this runs on day 20 or later (6 + 14). The deadline is
    /// only applied on days this method is called.
    /// </summary>
    public static void ScheduleLouFirstVisit(bool isPermitPurchase = false)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        int day = StoreStation.Instance.dayCounter;
        if (!louTestMode && s.louFirstVisitDay >= 0)
            return;
        // Test mode ignores the permit and pulls the first visit to today, unless one is already
        // due today or earlier or Lou has been met. The permit purchase call itself does nothing
        // here.
        if (louTestMode)
        {
            if (!isPermitPurchase && s.louMetDay < 0)
            {
                if (s.louFirstVisitDay < 0 || s.louFirstVisitDay > day)
                    s.louFirstVisitDay = day;
            }
            return;
        }
        if (!PlayerStore.Instance.hasBusinessPermit)
            return;

        if (s.louEligibleDay < 0)
            s.louEligibleDay = isPermitPurchase ? day + 1 : day;

        // buying the permit doesn't bring him through your door the same minute
        if (isPermitPurchase || day < s.louEligibleDay)
            return;

        // tempting morning: credit short or rent overdue and unpayable;
        // otherwise the 2-week fallback delivers him
        if (IsLouTemptingMorning() || day >= s.louEligibleDay + LOU_FIRST_VISIT_DEADLINE)
            s.louFirstVisitDay = day;
    }
    /// <summary>
    /// Tempting when cash is under 75. Failing that, only when rent is overdue (rent counter at 0
    /// and the property unpaid) and cannot be covered: without a mortgage by CanPayRent, with one
    /// by cash under the weekly mortgage payment.
    /// </summary>
    static bool IsLouTemptingMorning()
    {
        PlayerStore p = PlayerStore.Instance;
        if (p.playerCash < LOU_TEMPTING_CASH)
            return true;
        bool rentOverdue = p.GetRentDayCounter() == 0 && !p.IsPropertyPaid;
        if (!rentOverdue)
            return false;
        if (!p.isPayingMortgage)
            return !p.CanPayRent();
        return p.playerCash < p.mortgageWeeklyPayment;
    }
    /// <summary>
    /// True from the scheduled day onward until Lou is met, unless the "wanted5" entry is Captured.
    /// </summary>
    public static bool CanLouFirstVisit(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        return s.louFirstVisitDay >= 0 && day >= s.louFirstVisitDay && s.louMetDay < 0
            && !(PlayerStore.Instance.wantedStatus.TryGetValue("wanted5", out int wanted) && wanted == (int)ArrestStatus.Captured);
    }
    /// <summary>
    /// Fires once after an arrest: arrested on day 12 gives the morning visit from day 15 (day 13
    /// in test mode). While IsLouGamesStopped is true, neither this step nor the later ones in the
    /// sequence open.
    /// </summary>
    public static bool CanLouMorningVisit(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (LouOperativeHelper.IsLouGamesStopped())
            return false;
        return s.louArrestedDay >= 0 && s.louMorningDay < 0 && day >= s.louArrestedDay + LouDelay(LOU_ESCAPE_DELAY);
    }
    /// <summary>
    /// The sequence runs bomb visit, box drop, box collect, disguise, demand, each opening only
    /// after the previous day stamp is set and its delay has passed. Example: bomb visit on day 30
    /// gives the drop from 34, and if each step happens on its first day, collect 35, disguise 39
    /// and demand 46.
    /// </summary>
    public static bool CanLouDropBox(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (LouOperativeHelper.IsLouGamesStopped())
            return false;
        return s.louBombVisitDay >= 0 && s.louBoxDropDay < 0 && day >= s.louBombVisitDay + LouDelay(LOU_BOX_DROP_DELAY);
    }
    public static bool CanLouCollectBox(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (LouOperativeHelper.IsLouGamesStopped())
            return false;
        return s.louBoxDropDay >= 0 && s.louBoxCollectDay < 0 && day >= s.louBoxDropDay + LouDelay(LOU_BOX_COLLECT_DELAY);
    }
    public static bool CanLouDisguise(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (LouOperativeHelper.IsLouGamesStopped())
            return false;
        return s.louBoxCollectDay >= 0 && s.louDisguiseDay < 0 && day >= s.louBoxCollectDay + LouDelay(LOU_DISGUISE_DELAY);
    }
    public static bool CanLouCollectDemand(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (LouOperativeHelper.IsLouGamesStopped())
            return false;
        return s.louDisguiseDay >= 0 && s.louDemandDay < 0 && day >= s.louDisguiseDay + LouDelay(LOU_DEMAND_DELAY);
    }
    // the demand rides on your difficulty
    public static int GetLouDemandValue()
    {
        return Difficulty.Rules.louDemandValue;
    }
    // you can always scrape together half her demand, however hard you're being run;
    // the rest builds up over the days you pay
    public static int GetLouDemandMinimum()
    {
        return GetLouDemandValue() / 2;
    }
    /// <summary>
    /// Clamped at zero, so overpaying never goes negative. Example: demand 1000 with 600 given
    /// leaves 400; with 1200 given it leaves 0.
    /// </summary>
    public static int GetLouDemandRemaining()
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        return Mathf.Max(0, GetLouDemandValue() - s.louDemandGiven);
    }
    // James Bailey comes back every two weeks
    public const int BAILEY_RETURN_INTERVAL = 14;
    [ES3Serializable]
    public int jamesBaileyMetDay = -1;
    /// <summary>
    /// Same modulo rule as the butcher without test mode: met on day 3 gives returns on days 17,
    /// 31, 45, stopped once "wanted1" is Captured.
    /// </summary>
    public static bool CanBaileyReturn(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        int metDay = s.jamesBaileyMetDay;
        if (metDay < 0 || day <= metDay)
            return false;
        if ((day - metDay) % BAILEY_RETURN_INTERVAL != 0)
            return false;
        return !(
            PlayerStore.Instance.wantedStatus.TryGetValue("wanted1", out int ws) && ws == (int)ArrestStatus.Captured);
    }
    // John Smith: he comes back every 7 days after your first meeting;
    // once you report him he stops showing up
    public const int JOHN_SMITH_WEEKLY_INTERVAL = 7;
    [ES3Serializable]
    public int johnSmithMetDay = -1;
    [ES3Serializable]
    public int johnSmithReportedDay = -1;
    /// <summary>
    /// Weekly returns after the meeting (met on day 2 gives 9, 16, ...). They stop when "wanted8"
    /// is Captured or once johnSmithReportedDay is stamped.
    /// </summary>
    public static bool CanJohnSmithWeekly(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (s.johnSmithMetDay < 0 || day <= s.johnSmithMetDay)
            return false;
        if ((day - s.johnSmithMetDay) % JOHN_SMITH_WEEKLY_INTERVAL != 0)
            return false;
        if (PlayerStore.Instance.wantedStatus.TryGetValue("wanted8", out int ws) && ws == (int)ArrestStatus.Captured)
            return false;
        return s.johnSmithReportedDay < 0;
    }
    [ES3Serializable]
    public int lotteryMetTime = 0;
    public const int JOHN_SMITH_RETURN_DELAY = 2;
    [ES3Serializable]
    public bool isJohnSmithReturnQueued = false;
    [ES3Serializable]
    public bool isJohnSmithVandalismDone = false;
    [ES3Serializable]
    public bool isJohnSmithVandalVisitPending = false;
    [ES3Serializable]
    public int johnSmithReturnReportedDay = -1;
    [ES3Serializable]
    public bool haveVendorPermit = false;
    [ES3Serializable]
    public bool vendorPermitIntroSeen = false;
    public const int ELEANOR_BAIL_OFFICER_DELAY = 2;
    public const int ELEANOR_FREED_DELAY = 1;
    public const int ELEANOR_BAIL_COST = 500;
    public const int ELEANOR_BAIL_SEC_REP_REQUIRED = 40;
    // how she was cleared, recorded on the day she gets out
    public const int ELEANOR_BAIL_NONE = 0;
    public const int ELEANOR_BAIL_PAID = 1;
    public const int ELEANOR_BAIL_VOUCHED = 2;
    public const int ELEANOR_BAIL_DECLINED = 3;
    [ES3Serializable]
    public int eleanorHelpedTimes = 0;
    [ES3Serializable]
    public int eleanorFund = 500;
    [ES3Serializable]
    public bool eleanorArrested = false;
    /// <summary>
    /// The visit she was arrested on; the shown checks read 4 and 5, and 0 means not recorded.
    /// </summary>
    [ES3Serializable]
    public int eleanorArrestVisit = 0;
    [ES3Serializable]
    public int eleanorArrestDay = -1;
    [ES3Serializable]
    public int eleanorBailChoice = 0;
    [ES3Serializable]
    public int eleanorBailDay = -1;
    [ES3Serializable]
    public int eleanorFreedVisitDay = -1;
    // Eleanor's day-anchored schedule
    public const int ELEANOR_WARNED_RETURN_DELAY = 3;
    [ES3Serializable]
    public bool eleanorUncleReported = false;
    [ES3Serializable]
    public int eleanorWarnedDay = -1;
    public const int ELEANOR_PLAN_DELAY = 4;
    public const int ELEANOR_SCAV_INTERVAL = 4;
    public const int ELEANOR_INVESTIGATOR_COST = 800;
    [ES3Serializable]
    public int eleanorSavings = 0;
    [ES3Serializable]
    public int eleanorPlanDay = -1;
    [ES3Serializable]
    public int eleanorScavLastDay = -1;
    [ES3Serializable]
    public int eleanorSavingsDoneDay = -1;
    public const int ELEANOR_DRIVE_DELAY = 4;
    public const int ELEANOR_THREAT_DELAY = 1;
    public const int ELEANOR_DRIVE_BOUNTY = 300;
    [ES3Serializable]
    public int eleanorDriveVisitDay = -1;
    [ES3Serializable]
    public int eleanorThreatVisitDay = -1;
    // the player's decision about the drive
    public const int ELEANOR_CHOICE_DELAY = 1;
    public const int ELEANOR_CONCLUSION_DELAY = 2;
    /// <summary>
    /// Values of eleanorDriveChoice; any value other than NONE opens the conclusion visit.
    /// </summary>
    public const int ELEANOR_CHOICE_NONE = 0;
    public const int ELEANOR_CHOICE_RETURNED = 1;
    public const int ELEANOR_CHOICE_LEAKED = 2;
    [ES3Serializable]
    public int eleanorDriveChoice = 0;
    [ES3Serializable]
    public int eleanorChoiceDay = -1;
    [ES3Serializable]
    public int eleanorConclusionDay = -1;
    [ES3Serializable]
    public bool nutrifruitSeedsFreed = false;
    [ES3Serializable]
    public int jacksonInvestment = 0;
    [ES3Serializable]
    public bool isModuleIntroduced = false;
    [ES3Serializable]
    public bool isJacksonIntroduced = false;
    public int businessPermitBribeAmount;
    [ES3Serializable]
    public int businessPermitOfficialState = 0;
    [ES3Serializable]
    public int caseEnjoyerReturnDay = -1;
    [ES3Serializable]
    public int nuclearWasteDumped = 0;
    [ES3Serializable]
    public bool georgioNuclearWasteVisited = false;
    [ES3Serializable]
    public int nuclearWasteLeftOnCounter = 0;
    [ES3Serializable]
    public bool caseEnjoyerVisited = false;
    [ES3Serializable]
    public bool caseEnjoyerReturned = false;
    [ES3Serializable]
    public bool serpicoReported = false;
    [ES3Serializable]
    public bool serpicoLetterDelivered = false;
    [ES3Serializable]
    public int serpicoFoodKcal = 0;
    [ES3Serializable]
    public int serpicoFoodExtraDays = 0;
    [ES3Serializable]
    public int serpicoFoodExtraDayLastDay = -1;
    [ES3Serializable]
    public int serpicoTestStartDay = -1;
    [ES3Serializable]
    public int serpicoDocumentChoice = 0;
    /// <summary>
    /// Shortens the finale wait by 4 days per common item and 7 per restricted item from a base of
    /// 17, never below 2. Examples: 1 common gives 13; 3 common give 5; 2 common and 1 restricted
    /// give 17 - 8 - 7 = 2; 3 restricted would give -4 and are raised to 2.
    /// </summary>
    public static int GetLiFinaleDelay(int common, int restricted)
    {
        return Mathf.Max(LI_FINALE_MIN_DAYS, LI_FINALE_BASE_DAYS - common * LI_DAYS_PER_COMMON - restricted * LI_DAYS_PER_RESTRICTED);
    }
    /// <summary>
    /// Overwrites any pending LI visit; called on day 10 with a delay of 3, the next visit falls on
    /// day 13.
    /// </summary>
    public static void ScheduleLiVisit(int visit, int delayDays)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        s.liNextVisit = visit;
        s.liNextVisitDay = StoreStation.Instance.dayCounter + delayDays;
    }
    /// <summary>
    /// The hunt runs from the cleaver being left until isButcherHuntOver is set.
    /// </summary>
    public static bool IsButcherHunting()
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        return s.isButcherCleaverLeft && !s.isButcherHuntOver;
    }
    /// <summary>
    /// Offered once, from the day after the cleaver (same rule in test mode, as the delay is
    /// already 1), and only while the hunt is on.
    /// </summary>
    public static bool CanSawyerOfferButcherHelp(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (!IsButcherHunting())
            return false;
        int cleaverDay = s.butcherCleaverDay;
        if (s.isSawyerButcherOfferDone || cleaverDay < 0)
            return false;
        return day >= cleaverDay + ButcherDelay(SAWYER_BUTCHER_OFFER_DELAY);
    }
    /// <summary>
    /// Opens from two days after the arrest day and stays open until any bail choice is recorded.
    /// </summary>
    public static bool CanEleanorBailOfficerVisit(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        return s.eleanorArrested && s.eleanorArrestDay >= 0 && s.eleanorBailChoice == ELEANOR_BAIL_NONE
            && day >= s.eleanorArrestDay + ELEANOR_BAIL_OFFICER_DELAY;
    }
    /// <summary>
    /// For a save flagged arrested but without an arrest day, anchors the arrest on the load day,
    /// so the officer comes two days later. An unknown arrest visit defaults to 5. Once stamped,
    /// later calls return early.
    /// </summary>
    public static void MigrateEleanorBail(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (!s.eleanorArrested || s.eleanorArrestDay >= 0)
            return;
        // saved before the bail update: her arrest anchors on the day we load
        s.eleanorArrestDay = day;
        if (s.eleanorArrestVisit == 0)
            s.eleanorArrestVisit = 5;
        Debug.Log("[Eleanor] Arrest from before the bail update anchored on day " + day + ": the bail officer comes in " + ELEANOR_BAIL_OFFICER_DELAY + " days");
    }
    /// <summary>
    /// Opens the day after bail was paid or vouched and closes once eleanorFreedVisitDay is
    /// stamped; a declined bail never reaches it.
    /// </summary>
    public static bool CanEleanorFreedVisit(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        bool cleared = s.eleanorBailChoice == ELEANOR_BAIL_PAID || s.eleanorBailChoice == ELEANOR_BAIL_VOUCHED;
        return cleared && s.eleanorFreedVisitDay < 0 && day >= s.eleanorBailDay + ELEANOR_FREED_DELAY;
    }
    public static int GetDrJacksonInvestmentBonus()
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        return s.jacksonInvestment;
    }
    // eleanor's visit 4 / visit 5: off the player's warned anchor once her uncle is
    // reported, off her freed visit after an arrest on visit 4
    public static int GetEleanorVisit4Day()
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (!s.eleanorUncleReported)
            return StorylineSchedule.StartDay("eleanor") + 6;
        return s.eleanorWarnedDay < 0 ? -1 : s.eleanorWarnedDay + ELEANOR_WARNED_RETURN_DELAY;
    }
    /// <summary>
    /// After an arrest on visit 4, two days after her freed visit; otherwise two days after visit
    /// 4. Either base being -1 makes the result -1.
    /// </summary>
    public static int GetEleanorVisit5Day()
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (s.eleanorArrestVisit == 4)
            return s.eleanorFreedVisitDay < 0 ? -1 : s.eleanorFreedVisitDay + 2;
        int visit4 = GetEleanorVisit4Day();
        return visit4 < 0 ? -1 : visit4 + 2;
    }
    // the plan grows out of visit 5, or out of her freed visit when she was arrested on visit 5
    public static int GetEleanorPlanBaseDay()
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        return s.eleanorArrestVisit == 5
            ? s.eleanorFreedVisitDay
            : GetEleanorVisit5Day();
    }
    /// <summary>
    /// Needs the uncle reported, no warned visit yet and no arrest. The floor matches visit 4's
    /// unreported day, start day plus 6.
    /// </summary>
    public static bool CanEleanorWarnedVisit(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (!s.eleanorUncleReported || s.eleanorWarnedDay >= 0 || s.eleanorArrested)
            return false;
        // the floor is visit 4's unreported day: before that she can never be here
        return day >= StorylineSchedule.StartDay("eleanor") + 6;
    }
    /// <summary>
    /// Clamped at zero: savings of 650 leave 150, savings of 900 leave 0.
    /// </summary>
    public static int GetEleanorSavingsRemaining()
    {
        return Mathf.Max(0, ELEANOR_INVESTIGATOR_COST - PlayerStore.Instance.storeClientData.eleanorSavings);
    }
    /// <summary>
    /// Needs a known base day, at least one earlier help and no arrest; base day 31 opens the plan
    /// visit from day 35.
    /// </summary>
    public static bool CanEleanorPlanVisit(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        int baseDay = GetEleanorPlanBaseDay();
        return s.eleanorPlanDay < 0 && s.eleanorHelpedTimes > 0 && !s.eleanorArrested
            && baseDay >= 0 && day >= baseDay + ELEANOR_PLAN_DELAY;
    }
    /// <summary>
    /// Opens one day after the drive visit and closes once the threat visit is stamped.
    /// </summary>
    public static bool CanEleanorThreatVisit(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        return s.eleanorDriveVisitDay >= 0 && s.eleanorThreatVisitDay < 0
            && day >= s.eleanorDriveVisitDay + ELEANOR_THREAT_DELAY;
    }
    /// <summary>
    /// Opens one day after the threat visit and stays open until a drive choice is recorded.
    /// </summary>
    public static bool CanEleanorChoiceVisit(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        return s.eleanorThreatVisitDay >= 0 && s.eleanorDriveChoice == ELEANOR_CHOICE_NONE
            && day >= s.eleanorThreatVisitDay + ELEANOR_CHOICE_DELAY;
    }
    /// <summary>
    /// Opens two days after the choice day; choice on day 56 gives the conclusion from day 58.
    /// </summary>
    public static bool CanEleanorConclusionVisit(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        return s.eleanorDriveChoice != ELEANOR_CHOICE_NONE && s.eleanorConclusionDay < 0
            && day >= s.eleanorChoiceDay + ELEANOR_CONCLUSION_DELAY;
    }
    /// <summary>
    /// Opens four days after savings were completed, unless she is arrested; savings done on day 50
    /// gives the drive from day 54.
    /// </summary>
    public static bool CanEleanorDriveVisit(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        return s.eleanorSavingsDoneDay >= 0 && s.eleanorDriveVisitDay < 0 && !s.eleanorArrested
            && day >= s.eleanorSavingsDoneDay + ELEANOR_DRIVE_DELAY;
    }
    /// <summary>
    /// Repeats every 4 days counted from the later of the plan day and the last scavenging day.
    /// Example: plan on day 40 with no scavenging yet (-1) opens day 44; last scavenging on 44
    /// opens 48. It stops once savings reach 800 or she is arrested.
    /// </summary>
    public static bool CanEleanorScavVisit(int day)
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (s.eleanorPlanDay < 0 || s.eleanorSavings >= ELEANOR_INVESTIGATOR_COST || s.eleanorArrested)
            return false;
        int baseDay = Mathf.Max(s.eleanorPlanDay, s.eleanorScavLastDay);
        return day >= baseDay + ELEANOR_SCAV_INTERVAL;
    }
    // THE JUAN APPEAR
    public static bool CanRecurrentJuanAppear()
    {
        StoreClientData s = PlayerStore.Instance.storeClientData;
        if (!s.isJuanMet)
            return false;
        return !(
            PlayerStore.Instance.wantedStatus.TryGetValue("wanted7", out int ws) && ws == (int)ArrestStatus.Captured);
    }
    /// <summary>
    /// Only sets the flag and logs, so repeat calls leave the state unchanged.
    /// </summary>
    public static void AcquiredVendorPermit()
    {
        PlayerStore.Instance.storeClientData.haveVendorPermit = true;
        Debug.Log("Player acquired vendor permit.");
    }
}
