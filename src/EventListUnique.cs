// Unique Player-Only Events Live Here
using UnityEngine;

public class EventListUnique
{
    /// <summary>
    /// Builds a COSMETIC event directly in an object initializer and never sets displayName, so
    /// that field keeps StoreEvent's initial value. It carries no negotiation entries and no action
    /// ids.
    /// </summary>
    public static StoreEvent Wanted3CapturedEvent()
    {
        return new StoreEvent()
        {
            identifier = "Wanted3CapturedEvent",
            newsName = LocHelper.GetLocalizedMechanic("event_wanted3_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_wanted3_desc"),
            duration = 1,
            importance = 4,
            eventArea = StoreEvent.EventArea.ALL,
            eventType = StoreEvent.EventType.COSMETIC
        };
    }

    public static StoreEvent CreateLouAdmiralAssassinated()
    {
        StoreEvent assassinationEvent = new StoreEvent()
        {
            identifier = "louAdmiralAssassinated",
            newsName = LocHelper.GetLocalizedMechanic("event_lou_admiral_news")
        };
        // Copying newsName reuses the single lookup made in the initializer, so the headline and
        // display name are the same string. This step comes after the initializer because the
        // initializer cannot read assassinationEvent itself.
        assassinationEvent.displayName = assassinationEvent.newsName;
        assassinationEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_lou_admiral_desc");
        assassinationEvent.duration = 1;
        assassinationEvent.importance = 8;
        assassinationEvent.eventArea = StoreEvent.EventArea.ALL;
        assassinationEvent.eventType = StoreEvent.EventType.COSMETIC;
        return assassinationEvent;
    }

    public static StoreEvent CreateLouWarehouseShootout()
    {
        StoreEvent shootoutEvent = new StoreEvent()
        {
            identifier = "louWarehouseShootout",
            newsName = LocHelper.GetLocalizedMechanicOrDefault(
                "event_lou_warehouse_news",
                "Shootout in the Lower Levels")
        };
        shootoutEvent.displayName = shootoutEvent.newsName;
        shootoutEvent.newsDescription = LocHelper.GetLocalizedMechanicOrDefault(
            "event_lou_warehouse_desc",
            "Residents of the Lower Levels reported sustained gunfire from an abandoned warehouse in the old freight district last night. Security found the building rigged with tripwires and, inside, the bodies of several heavily armed individuals in plain clothes, none carrying station identification. Nobody has come forward to claim them.");
        shootoutEvent.duration = 1;
        shootoutEvent.importance = 8;
        shootoutEvent.eventArea = StoreEvent.EventArea.ALL;
        shootoutEvent.eventType = StoreEvent.EventType.COSMETIC;
        return shootoutEvent;
    }

    /// <summary>
    /// Same shape as the admiral event, with importance 9, the highest among this class's events.
    /// </summary>
    public static StoreEvent CreateEleanorLeakNews()
    {
        StoreEvent leakEvent = new StoreEvent()
        {
            identifier = "eleanorLeak",
            newsName = LocHelper.GetLocalizedMechanic("event_eleanor_leak_news")
        };
        leakEvent.displayName = leakEvent.newsName;
        leakEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_eleanor_leak_desc");
        leakEvent.duration = 1;
        leakEvent.importance = 9;
        leakEvent.eventArea = StoreEvent.EventArea.ALL;
        leakEvent.eventType = StoreEvent.EventType.COSMETIC;
        return leakEvent;
    }

    /// <summary>
    /// The only event here with type NORMALE and area LOWER, and the only one with action ids. The
    /// add-client id is derived, giving "evidenceLockerBreakInaddClientAction", while the on-active
    /// id is a literal, so renaming the identifier changes only the first. Both are set after the
    /// initializer because the derivation reads breakInEvent.identifier.
    /// </summary>
    public static StoreEvent CreateEvidenceLockerBreakIn()
    {
        StoreEvent breakInEvent = new StoreEvent()
        {
            identifier = "evidenceLockerBreakIn",
            newsName = LocHelper.GetLocalizedMechanic("event_evidence_locker_news"),
            displayName = LocHelper.GetLocalizedMechanic("event_evidence_locker_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_evidence_locker_desc"),
            duration = 1,
            importance = 6,
            eventType = StoreEvent.EventType.NORMALE,
            eventArea = StoreEvent.EventArea.LOWER
        };
        breakInEvent.addClientFromEventActionId = breakInEvent.identifier + "addClientAction";
        breakInEvent.onActiveActionId = "evidenceLockerBreakInOnActive";
        return breakInEvent;
    }
}
