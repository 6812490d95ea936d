using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timed afterhour events.  An event belongs to one location, lasts a number of days, and may be scheduled on
/// certain weekdays or rolled at random each day.  While one runs, its effects are dials the location exposes
/// (<see cref="AfterhourLocation.GetModifier"/>).
///
/// Scheduled events resolve before any random roll: when a scheduled event starts at a location, that location
/// gets no random roll that day.  Random events get <see cref="AfterhourEventDefinition.dailyChancePercent"/> each day.
/// A location may cap how many events run there at once (<see cref="AfterhourLocation.MaxConcurrentEvents"/>).
///
/// <b>State in the save:</b> what is running at each location and until which day, kept in
/// <see cref="AfterhourLocationState"/>.  Which events exist is code; a saved event whose definition is gone is
/// read as just an id and a day.
///
/// <b>Extension:</b> <see cref="Register"/> from anywhere.  Effects may name dials other code already reads
/// (<see cref="AfterhourEventDefinition.AddEffect"/>) or just run callbacks.
/// </summary>
public static class AfterhourEvents
{
    /// <summary>
    /// Registration order is the order OnNewDay tries events in, so at one location an earlier
    /// scheduled event can fill a concurrency cap before a later one is tried.
    /// </summary>
    private static readonly List<AfterhourEventDefinition> definitions = new List<AfterhourEventDefinition>();

    /// <summary>
    /// The shipped events go in when the class is first touched, before any mod's Register runs, so
    /// a mod event with a shipped id replaces the shipped one.
    /// </summary>
    static AfterhourEvents() { VanillaAfterhourEvents.RegisterAll(); }

    /// <summary>
    /// This is the live list, not a copy: changing it changes the registry.
    /// </summary>
    public static List<AfterhourEventDefinition> GetAll() => definitions;

    public static AfterhourEventDefinition GetDefinition(string id)
    {
        foreach (AfterhourEventDefinition definition in definitions)
        {
            if (definition.id == id) return definition;
        }
        return null;
    }

    /// <summary>Add (or replace, by id) an event definition.</summary>
    public static void Register(AfterhourEventDefinition definition)
    {
        if (definition == null || string.IsNullOrEmpty(definition.id) || string.IsNullOrEmpty(definition.locationId))
        {
            Debug.LogError("[AfterhourEvents] Register needs an event with an id and a location id");
            return;
        }
        // Replacing keeps the old slot, so the event keeps its place in the daily order.
        for (int i = 0; i < definitions.Count; i++)
        {
            if (definitions[i].id != definition.id) continue;
            definitions[i] = definition;
            return;
        }
        definitions.Add(definition);
    }

    /// <summary>Remove every event one mod added.  Returns how many were removed.</summary>
    public static int RemoveSource(string source) => definitions.RemoveAll(definition => definition.source == source);

    /// <summary>
    /// Reads as day 0 until the station exists.
    /// </summary>
    private static int Today => StoreStation.Instance == null ? 0 : StoreStation.Instance.dayCounter;
    private static PlayerStore Store => PlayerStore.HasInstance ? PlayerStore.Instance : null;

    /// <summary>The definitions currently running at a location (live only — an expired event reads as not running).</summary>
    public static List<AfterhourEventDefinition> GetActive(string locationId)
    {
        List<AfterhourEventDefinition> active = new List<AfterhourEventDefinition>();
        if (Store == null) return active;
        AfterhourLocationState state = Store.GetAfterhourState(locationId);
        if (state == null || state.activeEvents == null) return active;
        foreach (AfterhourActiveEvent running in state.activeEvents)
        {
            // An entry stays in the save until OnNewDay or EndOn removes it; past its last day it
            // only reads as not running.
            if (Today > running.endsOnDay) continue;
            AfterhourEventDefinition definition = GetDefinition(running.eventId);
            // Entries whose definition is no longer registered stay in the save but are not
            // returned.
            if (definition != null) active.Add(definition);
        }
        return active;
    }

    public static bool IsActive(string eventId)
    {
        AfterhourEventDefinition definition = GetDefinition(eventId);
        if (definition == null || Store == null) return false;
        AfterhourActiveEvent running = Store.GetAfterhourState(definition.locationId).FindActive(eventId);
        return running != null && Today <= running.endsOnDay;
    }

    /// <summary>Days left including today, or 0 when it is not running.</summary>
    public static int GetDaysLeft(string eventId)
    {
        int endsOnDay = GetEndsOnDay(eventId);
        // Example: on day 10, an event ending on day 12 has 3 days left (10, 11 and 12), and one
        // ending today has 1.
        return endsOnDay < 0 ? 0 : endsOnDay - Today + 1;
    }

    /// <summary>The last day this event runs, or -1 when it is not running.</summary>
    public static int GetEndsOnDay(string eventId)
    {
        AfterhourEventDefinition definition = GetDefinition(eventId);
        if (definition == null || Store == null) return -1;
        AfterhourActiveEvent running = Store.GetAfterhourState(definition.locationId).FindActive(eventId);
        return running == null || Today > running.endsOnDay ? -1 : running.endsOnDay;
    }

    /// <summary>
    /// Start an event from today for <paramref name="durationDays"/> days (0 = its own duration).  Starting one that is
    /// already running extends its days if the request reaches further.  Starting an event at a location that already
    /// runs its maximum number of events is refused (<c>false</c>) rather than replacing a running one.
    /// </summary>
    public static bool Start(string eventId, int durationDays = 0)
    {
        AfterhourEventDefinition definition = GetDefinition(eventId);
        if (definition == null || Store == null)
        {
            Debug.LogWarning("[AfterhourEvents] Cannot start unknown event '" + eventId + "'");
            return false;
        }

        AfterhourLocationState state = Store.GetAfterhourState(definition.locationId);
        // Never less than one day. A duration of 0 or less asks for the definition's duration, and
        // a definition duration of 0 still runs one day.
        int requestedDays = Mathf.Max(1, durationDays > 0 ? durationDays : definition.durationDays);
        // The last day is inclusive: starting on day 10 for 3 days ends on day 12.
        int endsOnDay = Today + requestedDays - 1;

        AfterhourActiveEvent running = state.FindActive(eventId);
        if (running != null && Today <= running.endsOnDay)
        {
            // This only ever lengthens a run; onStart and the started hook do not run again.
            running.endsOnDay = Mathf.Max(running.endsOnDay, endsOnDay);
            return true;
        }
        // The stale entry's onEnd does not run here.
        if (running != null) state.activeEvents.Remove(running);        // already expired — run it fresh

        AfterhourLocation location = AfterhourLocation.Get(definition.locationId);
        int maxConcurrent = location == null ? 0 : location.MaxConcurrentEvents;
        // Only live events count toward the cap. A cap of 0 or below, or an unregistered location,
        // means no cap.
        if (maxConcurrent > 0 && GetActive(definition.locationId).Count >= maxConcurrent) return false;

        // The entry is added before onStart runs, so onStart already sees the event as running.
        state.activeEvents.Add(new AfterhourActiveEvent { eventId = definition.id, endsOnDay = endsOnDay });
        // A throwing onStart is logged, and the event still counts as started.
        Run(definition.onStart, definition.id, "onStart");
        ModHook.FireOnAfterhourEventStarted(definition.locationId, definition.id);
        return true;
    }

    /// <summary>End an event early — its <c>onEnd</c> runs exactly as it would on its own.  False when it was not running.</summary>
    public static bool End(string eventId)
    {
        AfterhourEventDefinition definition = GetDefinition(eventId);
        if (definition == null || Store == null) return false;
        return EndOn(definition.locationId, eventId);
    }

    /// <summary>End every event at a location early.</summary>
    public static void EndAll(string locationId)
    {
        if (Store == null) return;
        AfterhourLocationState running = Store.GetAfterhourState(locationId);
        if (running.activeEvents == null) return;
        List<string> eventIds = new List<string>();
        foreach (AfterhourActiveEvent active in running.activeEvents) eventIds.Add(active.eventId);
        // The ids are copied first because EndOn removes entries from the list being walked.
        foreach (string eventId in eventIds) EndOn(locationId, eventId);
    }

    private static bool EndOn(string locationId, string eventId)
    {
        AfterhourLocationState state = Store.GetAfterhourState(locationId);
        AfterhourActiveEvent running = state.FindActive(eventId);
        if (running == null) return false;
        // The entry is removed before onEnd, so onEnd sees the event as no longer running. Expiry
        // is not checked here: a lapsed entry still ends and returns true.
        state.activeEvents.Remove(running);
        AfterhourEventDefinition definition = GetDefinition(eventId);
        if (definition != null) Run(definition.onEnd, definition.id, "onEnd");
        ModHook.FireOnAfterhourEventEnded(locationId, eventId);
        return true;
    }

    /// <summary>The daily cycle: retire events whose days are behind them, then start today's.</summary>
    public static void OnNewDay()
    {
        if (Store == null) return;
        foreach (AfterhourLocation location in AfterhourLocation.GetAll())
        {
            AfterhourLocationState state = Store.GetAfterhourState(location.Id);
            // A state without a list gets one here, so the starts below can add to it.
            if (state.activeEvents == null) state.activeEvents = new List<AfterhourActiveEvent>();

            List<string> finished = new List<string>();
            foreach (AfterhourActiveEvent running in state.activeEvents)
            {
                if (Today > running.endsOnDay) finished.Add(running.eventId);
            }
            // Retiring runs even at undiscovered locations; only starting needs discovery.
            foreach (string eventId in finished) EndOn(location.Id, eventId);

            if (!location.IsDiscovered()) continue;

            // Scheduled events first
            bool scheduledStarted = false;
            foreach (AfterhourEventDefinition definition in definitions)
            {
                if (definition.locationId != location.Id || !definition.IsScheduledOn(Today)) continue;
                // Any entry still present is live, because expired ones were removed just above.
                if (state.FindActive(definition.id) != null) continue;
                if (definition.canStart != null && !AfterhourLocation.Safe(definition.canStart, location)) continue;
                // Only an accepted start suppresses the random roll; a start the cap refused
                // leaves the roll open.
                if (Start(definition.id)) scheduledStarted = true;
            }
            if (scheduledStarted) continue;                             // no random roll on a scheduled day

            foreach (AfterhourEventDefinition definition in definitions)
            {
                // A scheduled event with a chance above 0 can also roll on its other days.
                if (definition.locationId != location.Id || definition.dailyChancePercent <= 0f) continue;
                if (state.FindActive(definition.id) != null) continue;
                if (definition.canStart != null && !AfterhourLocation.Safe(definition.canStart, location)) continue;
                if (!RNG.Roll(definition.dailyChancePercent)) continue;
                Start(definition.id);
            }
        }
    }

    /// <summary>
    /// Callbacks are isolated so that one failing event cannot stop Start or the daily loop.
    /// </summary>
    private static void Run(global::System.Action action, string eventId, string name)
    {
        if (action == null) return;
        try
        {
            action();
        }
        catch (global::System.Exception exception)
        {
            Debug.LogError("[AfterhourEvents] event '" + eventId + "' " + name + " threw: " + exception);
        }
    }
}
