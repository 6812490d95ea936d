/*
 * Static initializers that mark a StoreClient as belonging to a group. Each Init method writes a
 * faction string into clientFaction and then adds one tag. Security and tourist clients also get
 * extra state. Scav, worker and lower-level citizen all share FACTION_LOWER_LEVEL, so only their
 * tag tells them apart.
 */
using UnityEngine;

public class StoreClientFactionSetup
{
    /// <summary>
    /// Tag values added by the matching Init methods; church and cartel have no constant here and
    /// use their faction string as the tag.
    /// </summary>
    public const string SCAV = "SCAV";
    public const string WORKER = "WORKER";
    public const string LOWER_LEVEL_CITIZEN = "LOWER_LEVEL_CITIZEN";
    public const string SECURITY = "SECURITY";
    public const string UPPER_LEVEL_CITIZEN = "UPPER_LEVEL_CITIZEN";
    public const string TOURIST = "TOURIST";
    public const string REV = "REV";
    public const string BLACK_MARKET = "BLACK_MARKET";

    public static void InitScav(StoreClient storeClient)
    {
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.AddTag(SCAV);       
    }
    public static void InitWorker(StoreClient storeClient)
    {
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.AddTag(WORKER);
    }
    public static void InitLowerLevelCitizen(StoreClient storeClient)
    {
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.AddTag(LOWER_LEVEL_CITIZEN);
    }
    public static void InitSecurity(StoreClient storeClient)
    {
        storeClient.clientFaction = "FACTION_SECURITY";
        storeClient.AddTag(SECURITY);
        // InitSecurity is the only initializer that sets isSecurity; the other Init methods never
        // touch it.
        storeClient.isSecurity = true;
    }
    public static void InitUpperLevelCitizen(StoreClient storeClient)
    {
        storeClient.clientFaction = "FACTION_UPPER_LEVEL";
        storeClient.AddTag(UPPER_LEVEL_CITIZEN);
    }
    public static void InitTourist(StoreClient storeClient)
    {
        storeClient.clientFaction = "FACTION_TOURIST";
        storeClient.AddTag(TOURIST);
        // Only tourists also get SetTourist, called after faction and tag are set.
        storeClient.SetTourist();
    }

    public static void InitRev(StoreClient storeClient)
    {
        storeClient.clientFaction = "FACTION_REVOLUTION";
        storeClient.AddTag(REV);
    }

    public static void InitBlackMarket(StoreClient storeClient)
    {
        storeClient.clientFaction = "FACTION_BLACK_MARKET";
        storeClient.AddTag(BLACK_MARKET);
    }

    public static void InitChurch(StoreClient storeClient)
    {
        storeClient.clientFaction = "FACTION_CHURCH";
        // The tag is the same string as the faction, unlike the constant-based tags above.
        storeClient.AddTag("FACTION_CHURCH");
    }

    public static void InitCartel(StoreClient storeClient)
    {
        storeClient.clientFaction = "FACTION_CARTEL";
        storeClient.AddTag("FACTION_CARTEL");
    }
}
