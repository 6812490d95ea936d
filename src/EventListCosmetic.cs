/*
 * Builds StoreEvent objects for news items, a new object on every call, so callers can change a
 * returned event without affecting later ones. Fourteen methods build localized cosmetic events
 * with eventArea ALL, duration 1 and cooldown 0. Their text is looked up through LocHelper on each
 * call, so it follows the language active when the event is built. Example and the five
 * Departement methods write literal text and set only duration and importance, leaving eventType,
 * eventArea and cooldown at StoreEvent's defaults.
 */
using UnityEngine;

/// <summary>
/// Holds no state; every member is a static factory.
/// </summary>
public class EventListCosmetic
{
    /// <summary>
    /// A template that sets only the core fields. Its duration 1 and importance 1 match most of the
    /// localized events below.
    /// </summary>
    public static StoreEvent Example()
    {
        return new StoreEvent
        {
            identifier = "", // must have eventID
            newsName = "",
            newsDescription = "",
            duration = 1,
            importance = 1
        };
    }

    /// <summary>
    /// The identifier is "allQuiet", starting lowercase. It is the only localized event whose
    /// identifier differs from its method name.
    /// </summary>
    public static StoreEvent AllQuiet()
    {
        return new StoreEvent
        {
            identifier = "allQuiet", // must have eventID
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_all_quiet_news"), // news name
            newsDescription =  LocHelper.GetLocalizedMechanic("event_cosmetic_all_quiet_desc"), // news description
            duration = 1, // if event lasts multiple days
            eventType = StoreEvent.EventType.COSMETIC, // event occurence type
            eventArea = StoreEvent.EventArea.ALL,
            importance = 1,
            cooldown = 0
        };
    }

    /// <summary>
    /// Importance 2 makes this the only localized cosmetic event with importance above 1. The
    /// identifier keeps the method's spelling exactly.
    /// </summary>
    public static StoreEvent ScheduledEletricalMaintenance()
    {
        return new StoreEvent
        {
            identifier = "ScheduledEletricalMaintenance", // must have eventID
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_electrical_news"), // news name
            newsDescription =  LocHelper.GetLocalizedMechanic("event_cosmetic_electrical_desc"), // news description
            duration = 1, // if event lasts multiple days
            eventType = StoreEvent.EventType.COSMETIC, // event occurence type
            eventArea = StoreEvent.EventArea.ALL,
            importance = 2,
            cooldown = 0
        };
    }

    /// <summary>
    /// Text resolves from the event_cosmetic_nutrifruit keys, and the identifier matches the method
    /// name.
    /// </summary>
    public static StoreEvent NutrifruitGrow()
    {
        return new StoreEvent
        {
            identifier = "NutrifruitGrow", // must have eventID
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_nutrifruit_news"), // news name
            newsDescription = LocHelper.GetLocalizedMechanic("event_cosmetic_nutrifruit_desc"), // news description
            duration = 1, // if event lasts multiple days
            eventType = StoreEvent.EventType.COSMETIC, // event occurence type
            eventArea = StoreEvent.EventArea.ALL,
            importance = 1,
            cooldown = 0
        };
    }

    /// <summary>
    /// Text resolves from the event_cosmetic_peat keys, and the identifier matches the method name.
    /// </summary>
    public static StoreEvent PeatContent()
    {
        return new StoreEvent
        {
            identifier = "PeatContent", // must have eventID
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_peat_news"), // news name
            newsDescription = LocHelper.GetLocalizedMechanic("event_cosmetic_peat_desc"), // news description
            duration = 1, // if event lasts multiple days
            eventType = StoreEvent.EventType.COSMETIC, // event occurence type
            eventArea = StoreEvent.EventArea.ALL,
            importance = 1,
            cooldown = 0
        };
    }

    /// <summary>
    /// The initializer lists the same fields in a different order, which has no effect. Settings
    /// match the one-day, importance-1 pattern.
    /// </summary>
    public static StoreEvent RecyclingAwarenessCampaign()
    {
        return new StoreEvent
        {
            identifier = "RecyclingAwarenessCampaign",
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_recycling_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_cosmetic_recycling_desc"),
            duration = 1,
            importance = 1,
            eventArea = StoreEvent.EventArea.ALL,
            eventType = StoreEvent.EventType.COSMETIC,
            cooldown = 0
        };
    }

    /// <summary>
    /// Text resolves from the event_cosmetic_artist_showcase keys, and the identifier matches the
    /// method name.
    /// </summary>
    public static StoreEvent ArtistShowcase()
    {
        return new StoreEvent
        {
            identifier = "ArtistShowcase",
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_artist_showcase_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_cosmetic_artist_showcase_desc"),
            duration = 1,
            importance = 1,
            eventArea = StoreEvent.EventArea.ALL,
            eventType = StoreEvent.EventType.COSMETIC,
            cooldown = 0
        };
    }

    /// <summary>
    /// Text resolves from the event_cosmetic_maintenance_strike keys, and the identifier matches
    /// the method name.
    /// </summary>
    public static StoreEvent MaintenanceCrewStrike()
    {
        return new StoreEvent
        {
            identifier = "MaintenanceCrewStrike",
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_maintenance_strike_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_cosmetic_maintenance_strike_desc"),
            duration = 1,
            importance = 1,
            eventArea = StoreEvent.EventArea.ALL,
            eventType = StoreEvent.EventType.COSMETIC,
            cooldown = 0
        };
    }

    /// <summary>
    /// Text resolves from the event_cosmetic_tech_demo keys, and the identifier matches the method
    /// name.
    /// </summary>
    public static StoreEvent TechDemoDay()
    {
        return new StoreEvent
        {
            identifier = "TechDemoDay",
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_tech_demo_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_cosmetic_tech_demo_desc"),
            duration = 1,
            importance = 1,
            eventArea = StoreEvent.EventArea.ALL,
            eventType = StoreEvent.EventType.COSMETIC,
            cooldown = 0
        };
    }

    /// <summary>
    /// Text resolves from the event_cosmetic_transit keys, and the identifier matches the method
    /// name.
    /// </summary>
    public static StoreEvent NewTransitLine()
    {
        return new StoreEvent
        {
            identifier = "NewTransitLine",
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_transit_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_cosmetic_transit_desc"),
            duration = 1,
            importance = 1,
            eventArea = StoreEvent.EventArea.ALL,
            eventType = StoreEvent.EventType.COSMETIC,
            cooldown = 0
        };
    }

    /// <summary>
    /// Text resolves from the event_cosmetic_fountain keys, and the identifier matches the method
    /// name.
    /// </summary>
    public static StoreEvent WaterFountainUnveiled()
    {
        return new StoreEvent
        {
            identifier = "WaterFountainUnveiled",
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_fountain_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_cosmetic_fountain_desc"),
            duration = 1,
            importance = 1,
            eventArea = StoreEvent.EventArea.ALL,
            eventType = StoreEvent.EventType.COSMETIC,
            cooldown = 0
        };
    }

    /// <summary>
    /// Text resolves from the event_cosmetic_garden keys, and the identifier matches the method
    /// name.
    /// </summary>
    public static StoreEvent CommunityGardenExpansion()
    {
        return new StoreEvent
        {
            identifier = "CommunityGardenExpansion",
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_garden_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_cosmetic_garden_desc"),
            duration = 1,
            importance = 1,
            eventArea = StoreEvent.EventArea.ALL,
            eventType = StoreEvent.EventType.COSMETIC,
            cooldown = 0
        };
    }

    /// <summary>
    /// Text resolves from the event_cosmetic_art_contest keys, and the identifier matches the
    /// method name.
    /// </summary>
    public static StoreEvent ArtContestHeld()
    {
        return new StoreEvent
        {
            identifier = "ArtContestHeld",
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_art_contest_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_cosmetic_art_contest_desc"),
            duration = 1,
            importance = 1,
            eventArea = StoreEvent.EventArea.ALL,
            eventType = StoreEvent.EventType.COSMETIC,
            cooldown = 0
        };
    }

    /// <summary>
    /// Text resolves from the event_cosmetic_cultural keys, and the identifier matches the method
    /// name.
    /// </summary>
    public static StoreEvent CulturalCelebration()
    {
        return new StoreEvent
        {
            identifier = "CulturalCelebration",
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_cultural_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_cosmetic_cultural_desc"),
            duration = 1,
            importance = 1,
            eventArea = StoreEvent.EventArea.ALL,
            eventType = StoreEvent.EventType.COSMETIC,
            cooldown = 0
        };
    }

    /// <summary>
    /// Text resolves from the event_cosmetic_spacewalk keys, and the identifier matches the method
    /// name.
    /// </summary>
    public static StoreEvent RoutineSpacewalkTraining()
    {
        return new StoreEvent
        {
            identifier = "RoutineSpacewalkTraining",
            newsName = LocHelper.GetLocalizedMechanic("event_cosmetic_spacewalk_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_cosmetic_spacewalk_desc"),
            duration = 1,
            importance = 1,
            eventArea = StoreEvent.EventArea.ALL,
            eventType = StoreEvent.EventType.COSMETIC,
            cooldown = 0
        };
    }

    /// <summary>
    /// Lasts three days with importance 8, the highest importance in this class. Identifier and
    /// text are literals, not localized, and type, area and cooldown are not set here.
    /// </summary>
    public static StoreEvent NewDepartementHead()
    {
        return new StoreEvent
        {
            identifier = "", // must have eventID
            newsName = "",
            newsDescription = "",
            duration = 3,
            importance = 8
        };
    }

    /// <summary>
    /// Same shape as NewDepartementHead: three days, importance 8, literal text, with type and area
    /// not set.
    /// </summary>
    public static StoreEvent DepartementHeadMissing()
    {
        return new StoreEvent
        {
            identifier = "", // must have eventID
            newsName = "",
            newsDescription = "",
            duration = 3,
            importance = 8
        };
    }

    /// <summary>
    /// Same shape as NewDepartementHead: three days, importance 8, literal text, with type and area
    /// not set.
    /// </summary>
    public static StoreEvent DepartementHeadFoundDead()
    {
        return new StoreEvent
        {
            identifier = "", // must have eventID
            newsName = "",
            newsDescription = "",
            duration = 3,
            importance = 8
        };
    }

    /// <summary>
    /// Same shape as NewDepartementHead: three days, importance 8, literal text, with type and area
    /// not set.
    /// </summary>
    public static StoreEvent DepartementHeadAssasinated()
    {
        return new StoreEvent
        {
            identifier = "", // must have eventID
            newsName = "",
            newsDescription = "",
            duration = 3,
            importance = 8
        };
    }

    /// <summary>
    /// Same shape as NewDepartementHead: three days, importance 8, literal text, with type and area
    /// not set.
    /// </summary>
    public static StoreEvent DepartementHeadFired()
    {
        return new StoreEvent
        {
            identifier = "", // must have eventID
            newsName = "",
            newsDescription = "",
            duration = 3,
            importance = 8
        };
    }

}
