/*
 * Static factories return StoreEvent objects, each built in a single object initializer with no
 * LocHelper calls. Most fill the identifier and text with empty strings and set duration 3. Some
 * also set importance, type or area, and any field a factory skips keeps StoreEvent's initial
 * value. MartialLaw, MartialLawLifted and SecurityBudgetCut instead carry literal English
 * headlines and descriptions. None of them adds negotiation entries or an add-client action id.
 */
using UnityEngine;

public class EventUnused
{

    /// <summary>
    /// Matches CreateExempleEvent and CreateNutrifruitBoom field for field: duration 3, importance
    /// 4, type NORMALE, area ALL.
    /// </summary>
    public static StoreEvent CreateFoodShipmentIncoming() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 4, eventType = StoreEvent.EventType.NORMALE, eventArea = StoreEvent.EventArea.ALL };
    }

    /// <summary>
    /// The next four food-shipment factories and FoodShortage set only the text fields and duration
    /// 3, leaving importance, type and area unassigned.
    /// </summary>
    public static StoreEvent CreateFoodShipmentArrived() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3 };
    }

    public static StoreEvent CreateFoodShipmentLate() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3 };
    }

    public static StoreEvent CreateFoodShipmentMissing() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3 };
    }


    public static StoreEvent CreateFoodShipmentArrivedLate() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3 };
    }

    public static StoreEvent FoodShortage() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3 };
    }

    /// <summary>
    /// Importance 8 is shared with MartialLaw, TerrorAttack and TerroristCellDismantled.
    /// </summary>
    public static StoreEvent Outbreak() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 8};
    }


    /// <summary>
    /// Importance 1 is the lowest value set anywhere in these event lists.
    /// </summary>
    public static StoreEvent IncreasedMurderRate() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 1};
    }

    public static StoreEvent SerialKiller() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 5};
    }

    public static StoreEvent KillingSpreeStopped() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 5};
    }

    public static StoreEvent SerialKillerStopped() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 4};
    }

    /// <summary>
    /// Martial law is the only event in this class with area LOWER. Its headline and description
    /// are literals and do not go through LocHelper.
    /// </summary>
    public static StoreEvent MartialLaw() {
        return new StoreEvent() { identifier = "martialLaw", newsName = "Martial Law", newsDescription = 
                "Martial law has been declared to reestablish order on the station. Businesses can expect less customer as resident must stay home except for essential activities. Security checkpoint will be established over every level.", 
            duration = 3, eventType = StoreEvent.EventType.NORMALE, eventArea = StoreEvent.EventArea.LOWER, importance = 8};

    }

    /// <summary>
    /// Sets only the identifier, the texts and duration 1, so importance, type and area keep
    /// StoreEvent's initial values.
    /// </summary>
    public static StoreEvent MartialLawLifted() {
        return new StoreEvent() { identifier = "martialLawLifted", newsName = "Martial Law Lifted", 
            newsDescription = "Martial law has been lifted and the station return back to normal", duration = 1};
    }

    public static StoreEvent SecurityIncrease() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 4};
    }

    /// <summary>
    /// The only factory here with a displayName and an on-active id. The description is two
    /// literals joined with +. No add-client id is set.
    /// </summary>
    public static StoreEvent SecurityBudgetCut() {
        return new StoreEvent() { identifier = "SecurityBudgetCut", newsName = "Security Department Budget Cut", displayName = "Security Budget Cut", newsDescription = 
                "Significant budget cuts has been implemented on the station's security. " +
                "These measures aims to improve the cost effectiveness. All schedules inspections has been pushed back. All actives investigation will be impacted by the budget cut.", 
            duration = 1, onActiveActionId = "SecurityBudgetCutOnActive", importance = 5};

    }

    /// <summary>
    /// CivilUnrest, Discontent and Protest each set only the text fields and duration 3.
    /// </summary>
    public static StoreEvent CivilUnrest() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3};
    }

    public static StoreEvent Discontent() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3};
    }

    public static StoreEvent Protest() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3};
    }

    /// <summary>
    /// Importance 10, the same as the threat list's blockade and pirate raid.
    /// </summary>
    public static StoreEvent CoupEtat() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 10};
    }

    public static StoreEvent TerrorAttack() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 8};
    }

    public static StoreEvent TerroristCellDismantled() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 8};
    }


    public static StoreEvent CreateExempleEvent() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 4, eventType = StoreEvent.EventType.NORMALE, eventArea = StoreEvent.EventArea.ALL };
    }

    public static StoreEvent CreateNutrifruitBoom() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 4, eventType = StoreEvent.EventType.NORMALE, eventArea = StoreEvent.EventArea.ALL };
    }
}
