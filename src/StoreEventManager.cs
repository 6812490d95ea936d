/*
 * Runs the store's daily event cycle. It keeps three pieces of state: the active events, a queue
 * of future events with day countdowns, and a per-identifier cooldown tracker. The fields marked
 * ES3Serializable are saved with the game. OnDayStart activates queued events that are due, ticks
 * cooldowns, lets each active event run its day start, rolls new random events from the weighted
 * blueprint lists, and then applies blackout visuals. OnDayEnd lets each event run its day end and
 * removes events whose duration has run out. ActivateEvent is the single entry point for adding an
 * event: it extends an active event with the same identifier, rejects incompatible ones, and
 * records a cooldown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StoreEventManager
{
    [ES3Serializable]
    private List<StoreEvent> activeEvents = new List<StoreEvent>();
    [ES3Serializable]
    public Dictionary<string, int> eventTracker = new Dictionary<string, int>();
    [ES3Serializable]
    public List<StoreEvent> futurEvents = new List<StoreEvent>();
    [ES3Serializable]
    public List<int> futurEventsDay = new List<int>();

    public enum EventDayType { FirstDay, MiddleDay, LastDay, NotPartOfEvent, StartAndFinish }

    // ──────────────────────────────────────────────
    [ES3NonSerializable]
    public static List<StoreEventBlueprint> normalEventBlueprints = new List<StoreEventBlueprint>
    {
        new StoreEventBlueprint(EventListNormal.CruiseShipDocked, 10, "cruiseShipDocked"),
        new StoreEventBlueprint(EventListNormal.CreateConstructionProject, 15, "construction_project"),
        new StoreEventBlueprint(EventListNormal.CreateMiningExpeditionReturn, 15, "miningExpeditionReturn"),
        new StoreEventBlueprint(EventListNormal.CreateStoreRoomExcavated, 15, "storeroom_excavated"),
        new StoreEventBlueprint(EventListNormal.CreateSeedHeist, 15, "seedShortage"),
        new StoreEventBlueprint(EventListNormal.CreateBadNutrifruitHarvest, 15, "badNutrifruitHarvest"),
        new StoreEventBlueprint(EventListNormal.CreateWaterTreatmentPlantBreakdown, 15, "water_treatment_breakdown"),
        new StoreEventBlueprint(EventListNormal.CreateScheduledTreatmentPlantMaintenance, 15, "scheduled_treatment_maintenance"),
        new StoreEventBlueprint(EventListNormal.CreateMinerReturnFromIceAsteroid, 15, "miner_return_ice_asteroid"),
        new StoreEventBlueprint(EventListNormal.CreateLowerLevelMobJustice, 8, "lower_level_mob_justice"),
        new StoreEventBlueprint(EventListNormal.CreateOxymoreWave, 6, "oxymoreWave"),
        new StoreEventBlueprint(EventListNormal.CreateCounterfeitMedicalSuppliesDiscovered, 15, "medicalSuppliesShortage"),
        new StoreEventBlueprint(EventListNormal.CreatePowerShortage, 7, "powerShortage"),
        new StoreEventBlueprint(EventListNormal.SchedulePowerPlantMaintenance, 10, "powerPlantMaintenance"),
        new StoreEventBlueprint(EventListNormal.StationWideBlackout, 4, "stationWideBlackout"),
    };

    // ──────────────────────────────────────────────
    [ES3NonSerializable]
    public static List<StoreEventBlueprint> threatEventBlueprints = new List<StoreEventBlueprint>
    {
    };

    /// <summary>
    /// Cosmetic blueprints all carry the same number, 10, so when picks are weighted by odd, each
    /// available cosmetic event is equally likely.
    /// </summary>
    [ES3NonSerializable]
    public static List<StoreEventBlueprint> cosmeticEventBlueprints = new List<StoreEventBlueprint>
    {
        new StoreEventBlueprint(EventListCosmetic.ScheduledEletricalMaintenance, 10, "ScheduledEletricalMaintenance"),
        new StoreEventBlueprint(EventListCosmetic.NutrifruitGrow, 10, "NutrifruitGrow"),
        new StoreEventBlueprint(EventListCosmetic.PeatContent, 10, "PeatContent"),
        new StoreEventBlueprint(EventListCosmetic.RecyclingAwarenessCampaign, 10, "RecyclingAwarenessCampaign"),
        new StoreEventBlueprint(EventListCosmetic.ArtistShowcase,10, "ArtistShowcase"),
        new StoreEventBlueprint(EventListCosmetic.MaintenanceCrewStrike, 10, "MaintenanceCrewStrike"),
        new StoreEventBlueprint(EventListCosmetic.TechDemoDay,10, "TechDemoDay"),
        new StoreEventBlueprint(EventListCosmetic.NewTransitLine, 10, "NewTransitLine"),
        new StoreEventBlueprint(EventListCosmetic.WaterFountainUnveiled, 10, "WaterFountainUnveiled"),
        new StoreEventBlueprint(EventListCosmetic.CommunityGardenExpansion,10, "CommunityGardenExpansion"),
        new StoreEventBlueprint(EventListCosmetic.ArtContestHeld, 10, "ArtContestHeld"),
        new StoreEventBlueprint(EventListCosmetic.CulturalCelebration,10, "CulturalCelebration"),
        new StoreEventBlueprint(EventListCosmetic.RoutineSpacewalkTraining,10, "RoutineSpacewalkTraining")
    };

    public const int DAY_UNTIL_NORMAL_EVENT_SPAWN = 5;

    // ——— Public API ———

    public List<StoreEvent> GetActiveEvents()
    {
        // The sort rewrites the stored list, and the result is copied, so callers can reorder or
        // edit the returned list without touching activeEvents. OrderByDescending is stable, so
        // events with equal importance keep their current order.
        SortEventByPriority();
        return new List<StoreEvent>(activeEvents);
    }

    public void SortEventByPriority()
    {
        activeEvents = activeEvents.OrderByDescending(item => item.importance).ToList();
    }

    public void OnDayStart()
    {
        // Queued events due today are activated before the random rolls, so the event cap in
        // HandleNewEventNormale already counts them. They are also in activeEvents when the
        // OnDayStart loop below runs.
        HandleFuturEvent();
        UpdateTracker();
        foreach (var item in activeEvents)
            item.OnDayStart();
        QueueEvent();
        // Runs last so a blackout that started from the queue or a random roll today darkens the
        // store right away.
        CheckBlackOutEvent();
    }

    /// <summary>
    /// Starter perk personnalisé reactor makeshift
    /// </summary>
    /// <param name="noLog"></param>
    public void CheckBlackOutEvent(bool noLog = false)
    {
        // With the makeshift reactor perk, this method does nothing at all: no darkness and no
        // log.
        if (StartingPerk.IsMakeshiftReactor())
        {
            return;
        }

        // An active blackout that the player escapes, through the power-hijack upgrade, only
        // writes the bypass log entry. noLog suppresses only the log lines; the darkness panel and
        // OnPowerOff still run.
        if (IsBlackoutEventActive() && !IsPlayerAffectedByBlackout())
        {
            if (!noLog)
            {
                NightLog.BlackoutBypassed();
            }
        }
        else if (IsBlackoutEventActive())
        {
            StoreUIManager.Instance.darknessPanel.SetActive(true);
            StoreUIManager.Instance.OnPowerOff();

            if (!noLog)
            {
                NightLog.BlackoutActive();
            }
        }
    }

    public bool IsBlackoutEventActive()
    {
        foreach (var item in activeEvents)
        {
            // Matches the identifier string given to the StationWideBlackout blueprint.
            if (item.identifier.Equals("stationWideBlackout"))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsPlayerAffectedByBlackout()
    {
        return !NetworkUpgrade.IsPowerHijackUnlocked() && !StartingPerk.IsMakeshiftReactor();
    }

    public void DeactivateEvent(StoreEvent storeEvent)
    {
        // Events that are not in the list are ignored. OnEventRemove runs while the event is still
        // listed. The cooldown tracker is left unchanged.
        if (activeEvents.Contains(storeEvent))
        {
            storeEvent.OnEventRemove();
            activeEvents.Remove(storeEvent);
        }
    }

    public void OnDayEnd()
    {
        // Loops backward because DeactivateEvent removes entries from the list. An event whose
        // duration is zero or below after its own OnDayEnd is dropped.
        for (int i = activeEvents.Count - 1; i >= 0; i--)
        {
            activeEvents[i].OnDayEnd();
            if (activeEvents[i].duration <= 0)
            {
                DeactivateEvent(activeEvents[i]);
            }
        }
    }

    public void LogEvent()
    {
        foreach (var item in activeEvents)
        {
            item.PrintEvent();
        }
    }

    public void ActivateEvent(StoreEvent storeEvent, bool debugLog = false, bool force = false)
    {
        if (storeEvent == null)
        {
            Debug.Log("<color=red>A null event was attempted to be activated.</color>");
            return;
        }
        // IsKnown is set before any check, so even an event that is rejected or merged ends up
        // marked as known.
        storeEvent.IsKnown = true;

        // force skips every check below: merging, compatibility, lockdown and conflict resolution.
        // A forced event can therefore sit beside another active event with the same identifier.
        if (!force)
        {
            // Check if the event is already active, if so, extend it
            if (IsEventActive(storeEvent))
            {
                ExtendActiveEvent(GetActiveEvent(storeEvent.identifier), storeEvent);
                return;
            }

            if (!IsEventCompatible(storeEvent))
            {
                return;
            }

            if (StoreStation.Instance.IsStationOnLockdown() && storeEvent.isBlockByLockDown)
            {
                return;
            }

            // Check if an active event would become incompatible with the new event; if so, and if both are NORMAL,
            // the one closer to ending gets removed
            if (!IsEventCompatiblePreCheck(storeEvent))
            {
                var incompatibleEvents = GetImcompatibleEventPreCheck(storeEvent);
                // With two or more conflicts, nothing is removed and the new event is still added.
                if (incompatibleEvents.Count == 1)
                {
                    // We can only decide it when it's 1; usually, you don't want multiple incompatible events
                    // pop up in one day anyway
                    var oldIsPriority = incompatibleEvents[0].IsPriority;
                    var newIsPriority = storeEvent.IsPriority;

                    if (oldIsPriority && newIsPriority)
                    {
                        // Both are priority, we choose the most recent one
                    }
                    else if (oldIsPriority && !newIsPriority)
                    {
                        // We cancel the new one
                        return;
                    }
                    else if (!oldIsPriority && newIsPriority)
                    {
                        // We delete the old one
                        Debug.Log($"Deactivating Incompatible Event: {incompatibleEvents[0].newsName}");
                        DeactivateEvent(incompatibleEvents[0]);
                    }
                    else if (!oldIsPriority && !newIsPriority)
                    {
                        // We delete the old instead of cancel the new
                        // Cause preCheck is general with values, but can have different parameters
                        // So most of the time when Precheck happen, it's two events that could be active
                        // And the new one should win
                        Debug.Log($"Deactivating Incompatible Event: {incompatibleEvents[0].newsName}");
                        DeactivateEvent(incompatibleEvents[0]);
                    }
                }
            }
        }

        Debug.Log($"Activating Event: {storeEvent.newsName}");
        storeEvent.OnEventActive();
        activeEvents.Add(storeEvent);

        // Cooldown covers the whole run plus the rest period. For example, duration 3 and cooldown
        // 10 record 13, unless the tracker already holds a larger value.
        ApplyCooldown(storeEvent, storeEvent.duration + storeEvent.cooldown);
    }

    private void ExtendActiveEvent(StoreEvent running, StoreEvent incoming)
    {
        running.IsKnown = true;
        // Adds only the days by which the incoming event outlasts what remains of the running one.
        // For example, 2 days left and an incoming duration of 5 add 3, leaving duration 5, and
        // totalDuration also grows by 3. A shorter incoming event adds nothing, and permanent
        // events are never lengthened.
        int extra = incoming.duration - running.duration;
        if (extra > 0 && !running.isPermanent)
        {
            running.duration += extra;
            running.totalDuration += extra;
            Debug.Log($"Extending Event: {running.newsName} by {extra} day(s)");
            foreach (var request in PlayerStore.Instance.storeRequests)
            {
                if (request.sourceEventId == running.identifier)
                {
                    // Store requests tied to this event are kept alive for at least one day past
                    // the event's new end, so with duration 5 a request lasts at least 6.
                    request.duration = Mathf.Max(request.duration, running.duration + 1);
                }
            }
        }
        // Runs even when nothing was added, but ApplyCooldown can only raise the tracker value,
        // never lower it.
        ApplyCooldown(running, running.duration + running.cooldown);
    }

    private void ApplyCooldown(StoreEvent storeEvent, int days)
    {
        if (storeEvent.eventType == StoreEvent.EventType.COSMETIC)
        {
            // If cosmetic, we skip any cooldown
            return;
        }

        // A missing key leaves currDays at 0. The tracker is raised only, so a tracker at 8 stays
        // 8 when days is 5.
        eventTracker.TryGetValue(storeEvent.identifier, out int currDays);
        if (days > currDays)
        {
            eventTracker[storeEvent.identifier] = days;
        }
    }

    /// <summary>
    /// Applies cooldown once an event ends, accounting for re-activation (replay) by
    /// taking the max of natural end + cooldown and every re-activation's end + cooldown.
    /// </summary>
    public void ApplyCooldownAfterEnd(StoreEvent storeEvent)
    {
        if (storeEvent.eventType == StoreEvent.EventType.COSMETIC) return;

        // Unlike ApplyCooldown, this overwrites the tracker and can lower it. Example: cooldown 10
        // and a queued copy 4 days out with duration 2 and cooldown 10 set 16.
        int cooldownEnd = storeEvent.cooldown;
        for (int i = 0; i < futurEvents.Count; i++)
        {
            if (futurEvents[i].identifier.Equals(storeEvent.identifier))
            {
                cooldownEnd = Mathf.Max(cooldownEnd, futurEventsDay[i] + futurEvents[i].duration + futurEvents[i].cooldown);
            }
        }
        eventTracker[storeEvent.identifier] = cooldownEnd;
    }

    public int GetEventCountByType(StoreEvent.EventType eventType)
    {
        int count = 0;
        foreach (var item in activeEvents)
        {
            if (item.eventType == eventType) count++;
        }
        return count;
    }

    public void HandleFuturEvent()
    {
        // Decrease the countdown for all future events
        for (int i = 0; i < futurEvents.Count; i++)
        {
            // Every countdown drops by one first, so an event queued with day 1 activates at the
            // next OnDayStart.
            futurEventsDay[i]--;
        }
        // When a countdown reaches zero, activate the event
        for (int i = futurEventsDay.Count - 1; i >= 0; i--)
        {
            if (futurEventsDay[i] <= 0)
            {
                Debug.Log("Activating Queue Event " + futurEvents[i].newsName);
                ActivateEvent(futurEvents[i], false, false);
                futurEventsDay.RemoveAt(i);
                futurEvents.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// day is a lead time relative to today; startDay stores it as an absolute day. The cooldown
    /// covers the lead time too: lead 3, duration 2, cooldown 10 sets 15.
    /// </summary>
    /// <param name="day">days from today; by default the event starts tomorrow</param>
    /// <param name="IsKnown">whether the calendar lists the event before it starts; by default it comes unannounced</param>
    public void QueueFuturEvent(StoreEvent storeEvent, int day = 1, bool IsKnown = false)
    {
        // totalDuration is reset to duration here; the calendar uses it to work out the days the
        // event spans.
        storeEvent.totalDuration = storeEvent.duration;
        storeEvent.startDay = StoreStation.Instance.dayCounter + day;
        storeEvent.IsKnown = IsKnown;
        futurEvents.Add(storeEvent);
        futurEventsDay.Add(day);
        ApplyCooldown(storeEvent, day + storeEvent.duration + storeEvent.cooldown);
    }

    public void RemoveAllEvent(string id)
    {
        // Removes both queued and active copies of the identifier, looping backward in each list.
        // Any cooldown recorded in eventTracker is left in place.
        for (int i = futurEvents.Count - 1; i >= 0; i--)
        {
            if (futurEvents[i].identifier.Equals(id))
            {
                futurEvents.RemoveAt(i);
                futurEventsDay.RemoveAt(i);
            }
        }
        for (int i = activeEvents.Count - 1; i >= 0; i--)
        {
            if (activeEvents[i].identifier.Equals(id))
            {
                DeactivateEvent(activeEvents[i]);
            }
        }
    }

    public void QueueEvent()
    {
        // THIS IS MEANT TO QUEUE EVENT EVERY DAY BY PROBABILITY
        HandleDebugEvent();
        // Order matters: lottery and normal events are added before the cosmetic fill, which stops
        // once two events of any type are active.
        HandleLotteryEvent();
        HandleNewEventNormale();
        HandleNewEventComestic();

        // Mandatory on day 7
        if (StoreStation.Instance.dayCounter == 7 && !PlayerStore.Instance.skipIntro)
        {
            // Sent through the normal checks, not forced, so on day 7 it can be merged into an
            // existing copy or rejected as incompatible.
            ActivateEvent(EventListUnique.CreateEvidenceLockerBreakIn(), false, false);
        }
    }

    public void HandleLotteryEvent()
    {
        if (!LotteryHelper.IsLotteryUnlocked())
        {
            return;
        }

        // Fires on days where dayCounter mod 7 is 6, for example days 6, 13 and 20.
        if (StoreStation.Instance.dayCounter % 7 == 6) // T6
        {
            ActivateEvent(EventListSpecial.LotteryDraw());
        }
    }

    public void HandleDebugEvent()
    {
        if (PlayerStore.Instance.devMode)
        {
        }
    }

    public void HandleNewEventNormale()
    {
        // No random normal events through day 5 unless the intro is skipped.
        if (StoreStation.Instance.dayCounter <= 5 && !PlayerStore.Instance.skipIntro)
        {
            return;
        }

        int max = 3;
        // GetEventCounter counts every non-cosmetic event, so threat and other types also fill the
        // cap of three. Odds fall as events accumulate: 50 with none active, 35 with one, 25 with
        // two.
        if (GetEventCounter() >= max)
        {
            return;
        }

        int chance = 25;
        if (GetEventCounter() == 0)
        {
            chance = 50;
        }
        if (GetEventCounter() == 1)
        {
            chance = 35;
        }
        int nb = RNG.GetRandomInt(1, 1);
        if (RNG.Roll(chance))
        {
            for (int i = 0; i < nb; i++)
            {
                StoreEvent storeEvent = PickRandomEventByType(StoreEvent.EventType.NORMALE);
                if (storeEvent != null && IsEventCompatiblePreCheck(storeEvent))
                {
                    ActivateEvent(storeEvent);
                }
            }
        }
    }

    public void HandleNewEventComestic()
    {
        int i = 0;
        // The cap of 50 stops the loop when picks keep failing. A pick fails when it returns null,
        // is rejected, or merges into an event that is already running, because none of those
        // raise the count. The loop counts all active events, so two normal events already block
        // any cosmetic one.
        while (activeEvents.Count < 2 && i < 50)
        {
            i++;
            StoreEvent storeEvent = PickRandomEventByType(StoreEvent.EventType.COSMETIC);
            if (storeEvent != null)
            {
                ActivateEvent(storeEvent);
            }
        }
    }

    private static bool IsEventRetired(string identifier)
    {
        // Once nutrifruit is freed, the seedShortage event is removed from the random pool for
        // good.
        return identifier == "seedShortage" && PlantList.IsNutrifruitFreed();
    }

    public StoreEvent PickRandomEventByType(StoreEvent.EventType eventType)
    {
        // Select the blueprint list based on type
        List<StoreEventBlueprint> blueprints;
        switch (eventType)
        {
            case StoreEvent.EventType.NORMALE:
                blueprints = normalEventBlueprints;
                break;
            case StoreEvent.EventType.THREAT:
                blueprints = threatEventBlueprints;
                break;
            // Any type other than NORMALE or THREAT, not only COSMETIC, draws from the cosmetic
            // list. threatEventBlueprints is empty, so a THREAT request always reaches the null
            // return below.
            default: // COSMETIC
                blueprints = cosmeticEventBlueprints;
                break;
        }

        // Filter out events on cooldown
        var available = blueprints
            .Where(e => !IsEventOnCooldown(e.identifier) && !IsEventRetired(e.identifier))
            .ToList();

        if (available.Count == 0)
        {
            Debug.LogWarning($"No available events for type {eventType} (all on cooldown).");
            return null;
        }

        // Pick by weighted probability from the filtered list
        int index = RNG.GetOdd(available.Select(e => e.odd).ToList());

        // Null Check
        if (available[index] == null || available[index].storeEventFunc == null)
        {
            Debug.Log("Warning: Probable Error in PickRandomEventByType");
            return null;
        }

        // Calls the blueprint's factory and returns the StoreEvent it produces.
        return available[index].storeEventFunc();
    }

    public bool IsEventActive(string identifier)
    {
        foreach (StoreEvent storeEvent in activeEvents)
        {
            if (storeEvent.identifier.Equals(identifier))
                return true;
        }
        return false;
    }

    public bool IsEventActive(StoreEvent storeEvent)
    {
        return IsEventActive(storeEvent.identifier);
    }

    /// <summary>
    /// Looks only at queued events, and inDay is compared with the remaining countdown, not an
    /// absolute day number.
    /// </summary>
    public bool IsEventActiveInDay(string identifier, int inDay)
    {
        for (int i = 0; i < futurEvents.Count; i++)
        {
            if (futurEvents[i].identifier.Equals(identifier) && futurEventsDay[i] == inDay)
                return true;
        }
        return false;
    }

    public StoreEvent GetActiveEvent(string id)
    {
        foreach (StoreEvent storeEvent in activeEvents)
        {
            if (storeEvent.identifier.Equals(id))
                return storeEvent;
        }
        return null;
    }

    public bool IsEventCompatible(StoreEvent storeEvent)
    {
        return IsEventCompatible(storeEvent.identifier);
    }

    /// <summary>
    /// The check runs one way only: it asks whether an active event lists this identifier as
    /// incompatible, and the new event's own list is never consulted.
    /// </summary>
    public bool IsEventCompatible(string identifier)
    {
        foreach (var item in activeEvents)
        {
            if (item.imcompatibleEvents.Contains(identifier))
            {
                return false;
            }
        }
        return true;
    }

    public bool IsEventCompatiblePreCheck(StoreEvent storeEvent)
    {
        return true;
    }



    /// <summary>
    /// An active event conflicts when it shares an itemType with the new event and the values have
    /// opposite signs. For example, +40 against -20 on the same itemType conflicts. A zero value
    /// never conflicts, and each active event is listed only once.
    /// </summary>
    public List<StoreEvent> GetImcompatibleEventPreCheck(StoreEvent storeEvent)
    {
        List<StoreEvent> incompatibleEvents = new List<StoreEvent> { };

        foreach (var item in activeEvents)
        {
            for (int i = 0; i < item.negociationDatas.Count; i++)
            {
                string ActiveEventItemType = item.negociationDatas[i].itemType;
                int ActiveEventValue = item.negociationDatas[i].value;
                for (int j = 0; j < storeEvent.negociationDatas.Count; j++)
                {
                    string StoreEventItemType = storeEvent.negociationDatas[j].itemType;
                    int StoreEventValue = storeEvent.negociationDatas[j].value;

                    if (ActiveEventItemType == StoreEventItemType)
                    {
                        if ((ActiveEventValue > 0 && StoreEventValue < 0) || (ActiveEventValue < 0 && StoreEventValue > 0)) // If signs are opposite
                        {
                            if (!incompatibleEvents.Contains(item))
                            {
                                incompatibleEvents.Add(item);
                            }
                        }
                    }
                }
            }
        }
        return incompatibleEvents;
    }

    public void UpdateTracker() // trackingEvent
    {
        // Iterates over a copy of the keys, because removing from a Dictionary while enumerating
        // it throws. A value of 1 ticks to 0 and is removed the same day. Entries already at zero
        // or below are not decremented, and IsEventOnCooldown treats them as not on cooldown.
        foreach (string identifier in new List<string>(eventTracker.Keys))
        {
            if (eventTracker[identifier] > 0)
            {
                eventTracker[identifier]--;
            }
            if (eventTracker[identifier] == 0)
            {
                eventTracker.Remove(identifier);
            }
        }
    }

    public bool IsEventOnCooldown(string identifier)
    {
        return eventTracker.ContainsKey(identifier) && eventTracker[identifier] > 0;
    }

    public int GetEventCounter()
    {
        int counter = 0;
        foreach (var storeEvent in activeEvents)
        {
            if (storeEvent.eventType != StoreEvent.EventType.COSMETIC)
            {
                ++counter;
            }
        }
        return counter;
    }

    public void PickRumorEvent()
    {
        var rumorEvent = PickRandomEventByType(StoreEvent.EventType.NORMALE);
        if (rumorEvent == null)
        {
            return;
        }
        // The rumor is queued as already known, for the lead time drawn here. The same leadDays
        // value goes into the slip and the queue countdown. Because QueueFuturEvent includes the
        // lead time in the cooldown, the rumored event will not be drawn again by random picks
        // before it ends.
        int leadDays = RNG.GetRandomInt(2, 3);
        RNG.GetRandomInt(2, 3);
        StoreStation.Instance.storeEventManager.QueueFuturEvent(rumorEvent.CreateAndAddSlip(leadDays), leadDays, true);
    }

    public List<StoreEvent> GetActiveEventOnDay(int day, bool excludeCosmetic = true, bool excludeUnknown = true)
    {
        List<StoreEvent> retour = new List<StoreEvent>();

        // day is an absolute day number. Active events use their stored startDay, while queued
        // ones rebuild their start from today plus the countdown. For example, today 10, countdown
        // 2 and totalDuration 3 cover days 12 to 14.
        int today = StoreStation.Instance.dayCounter;
        foreach (StoreEvent e in activeEvents)
        {
            if (excludeCosmetic && e.eventType == StoreEvent.EventType.COSMETIC) continue;
            if (excludeUnknown && !e.IsKnown) continue;
            // With the unsubscribed perk, only INNATE events are listed.
            if (StartingPerk.IsUnsubscribed() && e.eventType != StoreEvent.EventType.INNATE) continue;

            int start = e.startDay;
            int end = start + e.totalDuration - 1;
            if (day >= start && day <= end)
                retour.Add(e);
        }

        for (int i = 0; i < futurEvents.Count; i++)
        {
            if (excludeCosmetic && futurEvents[i].eventType == StoreEvent.EventType.COSMETIC) continue;
            if (excludeUnknown && !futurEvents[i].IsKnown) continue;
            if (StartingPerk.IsUnsubscribed() && futurEvents[i].eventType != StoreEvent.EventType.INNATE) continue;

            StoreEvent fe = futurEvents[i];
            int absoluteStartDay = today + futurEventsDay[i];

            int end = absoluteStartDay + fe.totalDuration - 1;
            if (day >= absoluteStartDay && day <= end)
                retour.Add(fe);
        }

        return retour;
    }

    public static EventDayType GetEventDayType(StoreEvent storeEvent, int day)
    {
        // Example: startDay 10 and totalDuration 3 give 10 FirstDay, 11 MiddleDay, 12 LastDay, and
        // 13 NotPartOfEvent. A one-day event gives StartAndFinish on its start day.
        int lastDay = storeEvent.startDay + storeEvent.totalDuration - 1;

        if (day < storeEvent.startDay || day > lastDay)
        {
            return EventDayType.NotPartOfEvent;
        }

        if (storeEvent.totalDuration == 1 && day == storeEvent.startDay)
        {
            return EventDayType.StartAndFinish;
        }
        if (day == storeEvent.startDay)
        {
            return EventDayType.FirstDay;
        }
        if (day == lastDay)
        {
            return EventDayType.LastDay;
        }
        return EventDayType.MiddleDay;
    }

    public static int GetShortageType(string type)
    {
        int shortage = 0;

        // Sums the values for this item type across all active events, cosmetic and unknown ones
        // included, read through the station's shared manager.
        foreach (StoreEvent storeEvent in StoreStation.Instance.storeEventManager.activeEvents)
        {
            foreach (NegociationData negociationData in storeEvent.negociationDatas)
            {
                if (negociationData.itemType.Equals(type))
                {
                    shortage += negociationData.value;
                }
            }
        }

        // Bands: above 75 gives 2, 31 to 75 gives 1, -30 to 30 gives 0, -31 to -75 gives -1, and
        // below -75 gives -2. For example, +40 and +50 sum to 90, which returns 2.
        if (shortage > 75)
        {
            return 2; // Very Bad
        }
        if (shortage > 30)
        {
            return 1; // Bad
        }
        if (shortage < -75)
        {
            return -2; // Very Good
        }
        if (shortage < -30)
        {
            return -1; // Good
        }
        return 0; // Perfect
    }
}
