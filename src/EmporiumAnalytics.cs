/*
 * Sends gameplay telemetry through Unity Analytics. InitAnalytics starts the service once, given
 * player consent, and sets the shared isAnalyticsInitialized flag. Every Track method checks that
 * flag first, so nothing is recorded before a successful start or after StopAnalytics. Each Track
 * method fills one typed event from the PlayerStore, StoreStation and NewGameData singletons plus
 * its arguments, and records it inside a try block that logs rather than throws on failure. The
 * leave-to-menu, exit and game-over methods also flush, and TrackNewGame chains into
 * TrackStartingPerks.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using Unity.Services.Analytics;

/// <summary>
/// It has only static members, so the flag and every method are shared across the whole game.
/// </summary>
public class EmporiumAnalytics
{
    /// <summary>
    /// While this is true, InitAnalytics returns at its first check. The flag below then stays
    /// false, and every Track and Stop method returns without touching the service.
    /// </summary>
    public static readonly bool OVERWRITE_DISABLE_ANALYTICS = true;
    /// <summary>
    /// Set only once StartDataCollection has returned and cleared only after StopDataCollection
    /// succeeds. It is the single gate for all other methods.
    /// </summary>
    public static bool isAnalyticsInitialized = false;

    private const string ENV_INTERNAL_PLAYTEST = "internal_playtest";
    private const string ENV_PUBLIC_PLAYTEST = "public-playtest"; // NOTE: attention this is using "-"

    /// <summary>
    /// The checks run in order: the disable switch, an earlier successful start, then an
    /// EmporiumOption instance with analytics consent. If any of them fails, the method returns
    /// with nothing started.
    /// </summary>
    public static async Task InitAnalytics()
    {
        if (OVERWRITE_DISABLE_ANALYTICS)
        {
            return;
        }
        // A second call after a successful start does nothing.
        if (isAnalyticsInitialized) { return; }
        if (EmporiumOption.Instance == null || !EmporiumOption.Instance.consentAnalytics)
        {
            return;
        }

        Debug.Log("Initializing Analytics...");
        try
        {
            // InitializeAsync must finish before data collection starts. The flag is set last, so
            // if either call throws it stays false and a later call tries again.
            await UnityServices.InitializeAsync(SetEnvironment());
            AnalyticsService.Instance.StartDataCollection();
            isAnalyticsInitialized = true;
        }
        catch (Exception e)
        {
            // The failure is only logged with its message, so callers awaiting this task see it
            // complete normally.
            Debug.LogError($"Analytics initialization failed: {e.Message}");
        }
    }

    public static void StopAnalytics()
    {
        // Without a started service there is nothing to stop, so the method returns.
        if (!isAnalyticsInitialized) { return; }
        try
        {
            AnalyticsService.Instance.StopDataCollection();
            // Cleared only after StopDataCollection returns, so a failed stop leaves the flag set
            // and the Track methods keep recording.
            isAnalyticsInitialized = false;
            Debug.Log("Analytics stopped.");
        }
        catch (Exception e)
        {
            Debug.LogError($"Analytics stop failed: {e.Message}");
        }
    }

    public static InitializationOptions SetEnvironment()
    {
        InitializationOptions options = new InitializationOptions();
        // Every initialization uses the internal playtest environment name.
        options.SetEnvironmentName(ENV_INTERNAL_PLAYTEST);
        return options;
    }

    /// <summary>
    /// This reads NewGameData.Instance and PlayerStore.Instance, so both must exist when it is
    /// called for the event to be recorded.
    /// </summary>
    public static void TrackNewGame()
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            // The start type and mode flags come from NewGameData.Instance here, while the other
            // Track methods read the start type from PlayerStore.Instance.
            var ev = new NewGameStartedEvent
            {
                Spec = NewGameData.GetStartDisplayName(NewGameData.Instance.startType),
                RunNumber = PlayerStore.Instance.runNumber,
                RunId = PlayerStore.Instance.runID,
                SkipIntro = NewGameData.Instance.skipIntro,
                HardMode = NewGameData.Instance.hardMode,
                EndlessMode = NewGameData.Instance.endlessMode,
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackNewGame failed: {e.Message}"); }

        // This call sits outside the try block, so starting perks are still recorded when the
        // new-game event fails. TrackStartingPerks repeats the flag check.
        TrackStartingPerks();
    }

    /// <summary>
    /// upgradeId is recorded as given, alongside the current day, credit and both play-time totals.
    /// </summary>
    public static void TrackWildUpgradePurchased(string upgradeId)
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            // Like the other events, this reads several singletons. If one is null, the
            // NullReferenceException lands in the catch below and only a log line results.
            var ev = new WildUpgradePurchasedEvent
            {
                RunId = PlayerStore.Instance.runID,
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                Day = StoreStation.Instance.dayCounter,
                RunNumber = PlayerStore.Instance.runNumber,
                CurrentCredit = PlayerStore.Instance.playerCash,
                UpgradeId = upgradeId,
                TotalPlayTimeSeconds = PlayerStore.Instance.GetCurrentTotalPlayTime(),
                RunPlayTimeSeconds = PlayerStore.Instance.GetCurrentRunPlayTime(),
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackWildUpgradePurchased failed: {e.Message}"); }
    }

    /// <summary>
    /// Carries the same run context as the upgrade event, without an upgrade id.
    /// </summary>
    public static void TrackWildUIOpened()
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            var ev = new WildUIOpenedEvent
            {
                RunId = PlayerStore.Instance.runID,
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                Day = StoreStation.Instance.dayCounter,
                RunNumber = PlayerStore.Instance.runNumber,
                CurrentCredit = PlayerStore.Instance.playerCash,
                TotalPlayTimeSeconds = PlayerStore.Instance.GetCurrentTotalPlayTime(),
                RunPlayTimeSeconds = PlayerStore.Instance.GetCurrentRunPlayTime(),
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackWildUIOpened failed: {e.Message}"); }
    }

    public static void TrackLeaveToMainMenu()
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            // The day, the last inspection-loss day and the last theft day are read once, so both
            // day differences use the same values.
            int day = StoreStation.Instance.dayCounter;
            int lastInspectionDay = PlayerStore.Instance.lastInspectionLossDay;
            int lastTheftDay = PlayerStore.Instance.lastTheftDay;
            // A negative stored day is reported as 0 days since. Otherwise the gap is the
            // difference, e.g. day 12 with a last theft on day 9 gives DaysSinceTheft 3.
            var ev = new LeaveToMainMenuEvent
            {
                RunId = PlayerStore.Instance.runID,
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                Day = day,
                RunNumber = PlayerStore.Instance.runNumber,
                CurrentCredit = PlayerStore.Instance.playerCash,
                DaysSinceInspectionLoss = lastInspectionDay < 0 ? 0 : day - lastInspectionDay,
                LastInspectionLossValue = PlayerStore.Instance.lastInspectionLossValue,
                DaysSinceTheft = lastTheftDay < 0 ? 0 : day - lastTheftDay,
                LastTheftValue = PlayerStore.Instance.lastTheftValue,
                TotalPlayTimeSeconds = PlayerStore.Instance.GetCurrentTotalPlayTime(),
                RunPlayTimeSeconds = PlayerStore.Instance.GetCurrentRunPlayTime(),
            };
            // The event is recorded before the Flush below, so it is part of the upload that Flush
            // forces.
            AnalyticsService.Instance.RecordEvent(ev);
            // Flushed right after recording, so the event is sent at once rather than waiting for
            // a later upload.
            AnalyticsService.Instance.Flush();
        }
        catch (Exception e) { Debug.LogError($"TrackLeaveToMainMenu failed: {e.Message}"); }
    }

    public static void TrackGameExit()
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            // Uses the same day arithmetic as TrackLeaveToMainMenu.
            int day = StoreStation.Instance.dayCounter;
            int lastInspectionDay = PlayerStore.Instance.lastInspectionLossDay;
            int lastTheftDay = PlayerStore.Instance.lastTheftDay;
            var ev = new GameExitEvent
            {
                RunId = PlayerStore.Instance.runID,
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                Day = day,
                RunNumber = PlayerStore.Instance.runNumber,
                CurrentCredit = PlayerStore.Instance.playerCash,
                DaysSinceInspectionLoss = lastInspectionDay < 0 ? 0 : day - lastInspectionDay,
                LastInspectionLossValue = PlayerStore.Instance.lastInspectionLossValue,
                DaysSinceTheft = lastTheftDay < 0 ? 0 : day - lastTheftDay,
                LastTheftValue = PlayerStore.Instance.lastTheftValue,
                TotalPlayTimeSeconds = PlayerStore.Instance.GetCurrentTotalPlayTime(),
                RunPlayTimeSeconds = PlayerStore.Instance.GetCurrentRunPlayTime(),
            };
            AnalyticsService.Instance.RecordEvent(ev);
            // Flushed at once, as in TrackLeaveToMainMenu.
            AnalyticsService.Instance.Flush();
        }
        catch (Exception e) { Debug.LogError($"TrackGameExit failed: {e.Message}"); }
    }

    public static void TrackLoadGame()
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            int day = StoreStation.Instance.dayCounter;
            int lastInspectionDay = PlayerStore.Instance.lastInspectionLossDay;
            int lastTheftDay = PlayerStore.Instance.lastTheftDay;
            // Carries the same inspection and theft figures as the exit events, but no play-time
            // fields and no Flush.
            var ev = new LoadGameEvent
            {
                RunId = PlayerStore.Instance.runID,
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                Day = day,
                RunNumber = PlayerStore.Instance.runNumber,
                CurrentCredit = PlayerStore.Instance.playerCash,
                DaysSinceInspectionLoss = lastInspectionDay < 0 ? 0 : day - lastInspectionDay,
                LastInspectionLossValue = PlayerStore.Instance.lastInspectionLossValue,
                DaysSinceTheft = lastTheftDay < 0 ? 0 : day - lastTheftDay,
                LastTheftValue = PlayerStore.Instance.lastTheftValue,
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackLoadGame failed: {e.Message}"); }
    }

    /// <summary>
    /// Reports only run context and credit; the event does not describe the permit itself.
    /// </summary>
    public static void TrackBusinessPermitBought()
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            var ev = new BusinessPermitBoughtEvent
            {
                RunId = PlayerStore.Instance.runID,
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                Day = StoreStation.Instance.dayCounter,
                RunNumber = PlayerStore.Instance.runNumber,
                CurrentCredit = PlayerStore.Instance.playerCash,
                TotalPlayTimeSeconds = PlayerStore.Instance.GetCurrentTotalPlayTime(),
                RunPlayTimeSeconds = PlayerStore.Instance.GetCurrentRunPlayTime(),
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackBusinessPermitBought failed: {e.Message}"); }
    }

    public static void TrackInspectorArrived(int personality, bool fromShowcase)
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            // Only 1 and 2 have names. Any other personality value, such as 0 or 3, is reported as
            // normal.
            string inspectorType = personality switch
            {
                1 => "shady",
                2 => "lazy",
                _ => "normal",
            };
            var ev = new InspectorArrivedEvent
            {
                InspectorType = inspectorType,
                RunId = PlayerStore.Instance.runID,
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                Day = StoreStation.Instance.dayCounter,
                RunNumber = PlayerStore.Instance.runNumber,
                IsFromShowcase = fromShowcase,
                HasSecurityGrace = NetworkUpgrade.IsSecGraceUnlocked(),
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackInspectorArrived failed: {e.Message}"); }
    }

    /// <summary>
    /// bribeAmount is recorded as given, together with whether security grace is unlocked at that
    /// moment.
    /// </summary>
    public static void TrackInspectionBribe(int bribeAmount)
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            var ev = new InspectionBribeEvent
            {
                RunId = PlayerStore.Instance.runID,
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                Day = StoreStation.Instance.dayCounter,
                RunNumber = PlayerStore.Instance.runNumber,
                HasSecurityGrace = NetworkUpgrade.IsSecGraceUnlocked(),
                BribeAmount = bribeAmount,
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackInspectionBribe failed: {e.Message}"); }
    }

    /// <summary>
    /// lostCount and lostValue are passed through as the totals. usedGrace is recorded alongside
    /// whether grace is unlocked at all.
    /// </summary>
    public static void TrackOnInspected(string outcomeType, int lostCount, int lostValue, bool usedGrace)
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            bool hasSmugglersBay = false;
            // Scans the inventory element's child items for either smuggler-bay identifier and
            // stops at the first match. An inventory without one reports false.
            foreach (GameItem item in EmporiumEntry.Instance.invElement.childItems)
            {
                if (item.identifier == "smuggler_bay" || item.identifier == "smuggler_bay_mini")
                {
                    hasSmugglersBay = true;
                    break;
                }
            }
            var ev = new OnInspectedEvent
            {
                OutcomeType = outcomeType,
                HasSmugglerBay = hasSmugglersBay,
                TotalLostItemValue = lostValue,
                TotalLostItemCount = lostCount,
                RunId = PlayerStore.Instance.runID,
                HasSecurityGrace = NetworkUpgrade.IsSecGraceUnlocked(),
                UsedSecurityGrace = usedGrace,
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackOnInspected failed: {e.Message}"); }
    }

    /// <summary>
    /// action is a free string recorded as passed.
    /// </summary>
    public static void TrackAppraisalGuildInteraction(string action)
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            var ev = new AppraisalGuildInteractionEvent
            {
                Action = action,
                Day = StoreStation.Instance.dayCounter,
                RunNumber = PlayerStore.Instance.runNumber,
                RunId = PlayerStore.Instance.runID,
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                TotalPlayTimeSeconds = PlayerStore.Instance.GetCurrentTotalPlayTime(),
                RunPlayTimeSeconds = PlayerStore.Instance.GetCurrentRunPlayTime(),
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackAppraisalGuildInteraction failed: {e.Message}"); }
    }

    /// <summary>
    /// Only the identifier is taken from gameItem; sentValue and actualValue are recorded
    /// unchanged.
    /// </summary>
    public static void TrackAppraisalSent(GameItem gameItem, int sentValue, int actualValue)
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            var ev = new AppraisalSentEvent
            {
                ItemId = gameItem.identifier,
                ActualValue = actualValue,
                SentValue = sentValue,
                Day = StoreStation.Instance.dayCounter,
                RunNumber = PlayerStore.Instance.runNumber,
                RunId = PlayerStore.Instance.runID,
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                TotalPlayTimeSeconds = PlayerStore.Instance.GetCurrentTotalPlayTime(),
                RunPlayTimeSeconds = PlayerStore.Instance.GetCurrentRunPlayTime(),
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackAppraisalSent failed: {e.Message}"); }
    }

    /// <summary>
    /// All three strings are recorded as passed, with no checking of their values.
    /// </summary>
    public static void TrackConfront(string itemId, string confrontType, string outcome)
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            var ev = new ConfrontEvent
            {
                ItemId = itemId,
                Outcome = outcome,
                ConfrontType = confrontType,
                Day = StoreStation.Instance.dayCounter,
                RunNumber = PlayerStore.Instance.runNumber,
                RunId = PlayerStore.Instance.runID,
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                TotalPlayTimeSeconds = PlayerStore.Instance.GetCurrentTotalPlayTime(),
                RunPlayTimeSeconds = PlayerStore.Instance.GetCurrentRunPlayTime(),
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackConfront failed: {e.Message}"); }
    }

    /// <summary>
    /// MachineId is the item's identifier. MachineryBoughtCount is read as PlayerStore holds it at
    /// the moment of the call.
    /// </summary>
    public static void TrackItemOfInterestAcquisition(GameItem gameItem)
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            var ev = new ItemOfInterestAcquisitionEvent
            {
                RunId = PlayerStore.Instance.runID,
                MachineId = gameItem.identifier,
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                Day = StoreStation.Instance.dayCounter,
                RunNumber = PlayerStore.Instance.runNumber,
                MachineryBoughtCount = PlayerStore.Instance.machineryBoughtCount,
                RunPlayTimeSeconds = PlayerStore.Instance.GetCurrentRunPlayTime(),
                CurrentCredit = PlayerStore.Instance.playerCash,
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackItemOfInterestAcquisition failed: {e.Message}"); }
    }

    /// <summary>
    /// The customer id comes from PlayerStore.wantedPersonVisitedId, not from an argument.
    /// </summary>
    public static void TrackWantedNotReported()
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            var ev = new WantedNotReportedEvent
            {
                CustomerId = PlayerStore.Instance.wantedPersonVisitedId,
                Day = StoreStation.Instance.dayCounter,
                RunNumber = PlayerStore.Instance.runNumber,
                RunId = PlayerStore.Instance.runID,
                CurrentCredit = PlayerStore.Instance.playerCash,
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackWantedNotReported failed: {e.Message}"); }
    }

    /// <summary>
    /// The report type is derived from the client's own state at call time.
    /// </summary>
    public static void TrackCustomerReported(StoreClient storeClient)
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            string reportType;
            // The first matching test wins, in the order wanted, contraband, stolen. A wanted
            // client who also sells contraband is reported as wanted, and one matching none as
            // legal.
            if (storeClient.isWanted)
                reportType = "wanted";
            else if (storeClient.IsSellingContraband())
                reportType = "contraband";
            else if (storeClient.IsSellingStolen())
                reportType = "stolen";
            else
                reportType = "legal";

            var ev = new CustomerReportedEvent
            {
                CustomerId = storeClient.identifier,
                ReportType = reportType,
                Day = StoreStation.Instance.dayCounter,
                RunNumber = PlayerStore.Instance.runNumber,
                RunId = PlayerStore.Instance.runID,
                CurrentCredit = PlayerStore.Instance.playerCash,
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackCustomerReported failed: {e.Message}"); }
    }

    /// <summary>
    /// Turns the location last visited tonight into an activity name for the sleep event.
    /// </summary>
    private static string AfterhourActivityName()
    {
        // A missing map manager counts as an empty id, which maps to STORE.
        string lastVisited = MapUIManager.Instance != null ? MapUIManager.Instance.LastVisitedTonightId : "";
        // The three vanilla location ids get fixed activity names. Any other id, such as a
        // registered mod location, is sent as it stands.
        return lastVisited switch
        {
            "" => "STORE",
            "dumping_ground" => "SCAVENGING",
            "commissary" => "COMMISSARY",
            "dr_jackson" => "UPGRADE_MERCHANT",
            _ => lastVisited,
        };
    }

    /// <summary>
    /// Builds the fullest snapshot of any event here: credit, estimated wealth, the night's
    /// activity, eight faction reputations, play time, insurance and alarm.
    /// </summary>
    public static void TrackOnSleep()
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            // Each faction reputation falls back to 0 when GetStoreReputation returns null.
            // Insurance reads false when there is no insurance service, so a missing faction or
            // service does not abort the event.
            var ev = new OnSleepEvent
            {
                Day = StoreStation.Instance.dayCounter,
                RunNumber = PlayerStore.Instance.runNumber,
                CurrentCredit = PlayerStore.Instance.playerCash,
                EstimatedTotalWealth = PlayerStore.Instance.GetTotalEstimatedValue(),
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                RunId = PlayerStore.Instance.runID,
                AfterHourActivity = AfterhourActivityName(),
                RepLowerLevel = StoreReputation.GetStoreReputation("FACTION_LOWER_LEVEL")?.GetReputation() ?? 0,
                RepUpperLevel = StoreReputation.GetStoreReputation("FACTION_UPPER_LEVEL")?.GetReputation() ?? 0,
                RepSecurity = StoreReputation.GetStoreReputation("FACTION_SECURITY")?.GetReputation() ?? 0,
                RepBlackMarket = StoreReputation.GetStoreReputation("FACTION_BLACK_MARKET")?.GetReputation() ?? 0,
                RepRevolution = StoreReputation.GetStoreReputation("FACTION_REVOLUTION")?.GetReputation() ?? 0,
                RepTourist = StoreReputation.GetStoreReputation("FACTION_TOURIST")?.GetReputation() ?? 0,
                RepChurch = StoreReputation.GetStoreReputation("FACTION_CHURCH")?.GetReputation() ?? 0,
                RepCartel = StoreReputation.GetStoreReputation("FACTION_CARTEL")?.GetReputation() ?? 0,
                RunPlayTimeSeconds = PlayerStore.Instance.GetCurrentRunPlayTime(),
                TotalPlayTimeSeconds = PlayerStore.Instance.GetCurrentTotalPlayTime(),
                IsInsuranceActive = StoreService.GetInsuranceService()?.IsActive() ?? false,
                IsAlarmActive = PlayerStore.Instance.isSecurityAlarmActive,
            };
            AnalyticsService.Instance.RecordEvent(ev);
        }
        catch (Exception e) { Debug.LogError($"TrackOnSleep failed: {e.Message}"); }
    }

    /// <summary>
    /// reason is recorded as passed, with run context and both play-time totals.
    /// </summary>
    public static void TrackGameOver(string reason)
    {
        if (!isAnalyticsInitialized) { return; }
        try
        {
            var ev = new GameOverEvent
            {
                Reason = reason,
                Spec = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
                Day = StoreStation.Instance.dayCounter,
                RunNumber = PlayerStore.Instance.runNumber,
                RunId = PlayerStore.Instance.runID,
                RunPlayTimeSeconds = PlayerStore.Instance.GetCurrentRunPlayTime(),
                TotalPlayTimeSeconds = PlayerStore.Instance.GetCurrentTotalPlayTime(),
            };
            AnalyticsService.Instance.RecordEvent(ev);
            // Flushed immediately, as on leaving to the menu and on exit.
            AnalyticsService.Instance.Flush();
        }
        catch (Exception e) { Debug.LogError($"TrackGameOver failed: {e.Message}"); }
    }

    /// <summary>
    /// Records one event per starting perk, all sharing the run's spec, ids and mode flags.
    /// </summary>
    public static void TrackStartingPerks()
    {
        if (!isAnalyticsInitialized) { return; }

        try
        {
        // Shared values are read once before the loop. A failure here, or in reading the perk
        // list, is caught by the outer handler, and then no perk events are sent.
        string spec = NewGameData.GetStartDisplayName(NewGameData.Instance.startType);
        int runNumber = PlayerStore.Instance.runNumber;
        string runId = PlayerStore.Instance.runID;
        bool skipIntro = NewGameData.Instance.skipIntro;
        bool hardMode = NewGameData.Instance.hardMode;
        bool endlessMode = NewGameData.Instance.endlessMode;

        foreach (StartingPerk perk in PlayerStore.Instance.startingPerks)
        {
            // Each perk has its own try, so a perk whose event fails is logged by its id and the
            // rest are still recorded.
            try
            {
                var ev = new StartingPerkSelectedEvent
                {
                    PerkId = perk.id,
                    Spec = spec,
                    RunNumber = runNumber,
                    RunId = runId,
                    SkipIntro = skipIntro,
                    HardMode = hardMode,
                    EndlessMode = endlessMode,
                };
                AnalyticsService.Instance.RecordEvent(ev);
            }
            catch (Exception e) { Debug.LogError($"TrackStartingPerks failed for perk {perk.id}: {e.Message}"); }
        }
        }
        catch (Exception e) { Debug.LogError($"TrackStartingPerks failed: {e.Message}"); }
    }
}
