/*
 * Three static factories each return a StoreEvent built in one object initializer: literal strings
 * for the identifier and text, duration 3, and importance 10 for the blockade and raid and 8 for
 * the marines.
 */
using UnityEngine;


public class EventListThreat
{
    public static StoreEvent StationBlockaded() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 10 };
    }


    public static StoreEvent PirateRaid() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 10 };
    }

    public static StoreEvent RepublicMarineArrived() {
        return new StoreEvent() { identifier = "", newsName = "", newsDescription = "", duration = 3, importance = 8 };
    }
}
