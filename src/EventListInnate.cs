using UnityEngine;

public class EventListInnate
{

    /// <summary>
    /// Innate reminders are built fresh on each call. The three factories differ only in identifier
    /// and localization key.
    /// </summary>
    public static StoreEvent CreateRentDayEvent()
    {
        StoreEvent innateEvent = new StoreEvent
        {
            identifier = "rent_day", // This must be unique
            newsName = LocHelper.GetLocalizedMechanic("event_rent_due"),      // This must be unique
            displayName = LocHelper.GetLocalizedMechanic("event_rent_due"),
            newsDescription = "", // This item is Hidden and displayed in the Alerts but not in the Newspaper
            duration = 1,                // Item remains active for 1 day
            cooldown = 0,              // No cooldown after terminated
            eventType = StoreEvent.EventType.INNATE // This is the type of event
        };

        // Derived from the identifier with no separator: "rent_day" gives
        // "rent_dayaddClientAction". Renaming the identifier changes this action ID too.
        innateEvent.addClientFromEventActionId = innateEvent.identifier + "addClientAction";
        innateEvent.isHiddenFromNewsPaper = true;     // This item is Hidden and displayed in the Alerts but not in the Newspaper
        innateEvent.IsKnown = true;                // This item is displayed as known in the event list


        return innateEvent;
    }


    public static StoreEvent CreateMortgagePaymentEvent()
    {
        StoreEvent innateEvent = new StoreEvent
        {
            identifier = "mortgage_payment", // This must be unique
            newsName = LocHelper.GetLocalizedMechanic("event_mortgage_payment"),      // This must be unique
            displayName = LocHelper.GetLocalizedMechanic("event_mortgage_payment"),
            newsDescription = "", // This item is Hidden and displayed in the Alerts but not in the Newspaper
            duration = 1,                // Item remains active for 1 day
            cooldown = 0,              // No cooldown after terminated
            eventType = StoreEvent.EventType.INNATE // This is the type of event
        };

        // "mortgage_payment" gives "mortgage_paymentaddClientAction".
        innateEvent.addClientFromEventActionId = innateEvent.identifier + "addClientAction";
        innateEvent.isHiddenFromNewsPaper = true;     // This item is Hidden and displayed in the Alerts but not in the Newspaper
        innateEvent.IsKnown = true;                // This item is displayed as known in the event list


        return innateEvent;
    }

    public static StoreEvent CreateCartelVisitEvent()
    {
        // Unlike the cosmetic events, no eventArea or importance is set, so both keep StoreEvent's
        // defaults.
        StoreEvent innateEvent = new StoreEvent
        {
            identifier = "cartel_visit", // This must be unique
            newsName = LocHelper.GetLocalizedMechanic("event_cartel_visit"),      // This must be unique
            displayName = LocHelper.GetLocalizedMechanic("event_cartel_visit"),
            newsDescription = "", // This item is Hidden and displayed in the Alerts but not in the Newspaper
            duration = 1,                // Item remains active for 1 day
            cooldown = 0,              // No cooldown after terminated
            eventType = StoreEvent.EventType.INNATE // This is the type of event
        };

        // "cartel_visit" gives "cartel_visitaddClientAction".
        innateEvent.addClientFromEventActionId = innateEvent.identifier + "addClientAction";
        innateEvent.isHiddenFromNewsPaper = true;     // This item is Hidden and displayed in the Alerts but not in the Newspaper
        innateEvent.IsKnown = true;                // This item is displayed as known in the event list


        return innateEvent;
    }

}
