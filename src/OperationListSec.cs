/*
 * Builds the security faction's operations, each call returning a new StoreEvent tagged with the
 * security faction key through InitOperation. Most factories set identifier and texts in an object
 * initializer, which runs before InitNormalEvent, so the derived add-client key sees the final
 * identifier. The modifiers change civil unrest and the power of the revolution, black market and
 * security factions. MartialLaw is the one operation here that sets isLockDown.
 */
using UnityEngine;

public class OperationListSec
{
   
    /// <summary>
    /// There are no price entries, so IsSurplus and IsShortage both return false and
    /// GetEventPriceEffect returns an empty string.
    /// </summary>
    public static StoreEvent IncreasePatrols() 
    {
        StoreEvent mode = new StoreEvent()
        {
            identifier = "sec_increase_patrols",
            newsName = LocHelper.GetLocalizedMechanic("event_op_patrols_news"),
            displayName = LocHelper.GetLocalizedMechanic("event_op_patrols_display"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_op_patrols_desc"),
            duration = 4,
            cooldown = 6,
            importance = 6
        };
        mode.InitNormalEvent();
        mode.InitOperation("FACTION_SECURITY");
        mode.revPowerMod = -15;
        mode.bmPowerMod = -15;
        mode.secPowerMod = -20;
        mode.civilUnrestMod = -40;
        return mode;
      
    }
     /// <summary>
     /// displayName is not set, so it keeps its empty default and GetDisplayName falls back to
     /// newsName. The identifier "crackdown" makes InitNormalEvent build
     /// "crackdownaddClientAction", a key in StoreEventActionDict that adds an inspection client.
     /// </summary>
     public static StoreEvent Crackdown() 
    {
        StoreEvent mode = new StoreEvent()
        {
            identifier = "crackdown",
            newsName = LocHelper.GetLocalizedMechanic("event_op_crackdown_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_op_crackdown_desc"),
            duration = 2,
            cooldown = 3,
            importance = 6
        };
        mode.InitNormalEvent();
        mode.InitOperation("FACTION_SECURITY");
        mode.bmPowerMod = -40;
        mode.secPowerMod = -20;
        mode.civilUnrestMod = -20;
        return mode;
      
    }
     /// <summary>
     /// Entries of +50, +40 and +40 sum to 130, so IsSurplus returns true even though the operation
     /// weakens the black market.
     /// </summary>
     public static StoreEvent RaidBlackMarket() 
    {
        StoreEvent mode = new StoreEvent();
        mode.identifier = "sec_raid_black_market";
        mode.newsName = LocHelper.GetLocalizedMechanic("event_op_raid_bm_news");
        mode.displayName = LocHelper.GetLocalizedMechanic("event_op_raid_bm_display");
        mode.newsDescription = LocHelper.GetLocalizedMechanic("event_op_raid_bm_desc");
        mode.duration = 2;
        mode.cooldown = 5;
        mode.importance = 5;
        mode.InitNormalEvent();
        mode.InitOperation("FACTION_SECURITY");
        mode.secPowerMod = -15;
        mode.bmPowerMod = -40;
        mode.civilUnrestMod = -10;
        mode.negociationDatas.Add(new NegociationData("NARCOTIC", 50, mode.newsName,mode.displayName));
        mode.negociationDatas.Add(new NegociationData("WEAPON", 40, mode.newsName,mode.displayName));
        mode.negociationDatas.Add(new NegociationData("AMMUNITION", 40, mode.newsName,mode.displayName));
        
        return mode;
      
    }
     public static StoreEvent RaidRevolution() 
    {
        StoreEvent mode = new StoreEvent()
        {
            identifier = "sec_raid_revolution",
            newsName = LocHelper.GetLocalizedMechanic("event_op_raid_rev_news"),
            displayName = LocHelper.GetLocalizedMechanic("event_op_raid_rev_display"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_op_raid_rev_desc"),
            duration = 1,
            cooldown = 8,
            importance = 7,
        };
        mode.InitNormalEvent();
        mode.InitOperation("FACTION_SECURITY");
        mode.secPowerMod = -20;
        mode.revPowerMod = -40;
        // Explicitly zero, the same as the field's default value.
        mode.civilUnrestMod = 0;
        return mode;
      
    }
     public static StoreEvent MartialLaw() 
    {
        StoreEvent mode = new StoreEvent()
        {
            identifier = "sec_martial_law",
            newsName = LocHelper.GetLocalizedMechanic("event_op_martial_law_news"),
            displayName = LocHelper.GetLocalizedMechanic("event_op_martial_law_display"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_op_martial_law_desc"),
            duration = 3,
            cooldown = 10,
            importance = 9,
        };
        mode.InitNormalEvent();
        mode.InitOperation("FACTION_SECURITY");
        mode.secPowerMod = -50;
        mode.revPowerMod = -50;
        mode.bmPowerMod = -50;
        mode.civilUnrestMod = -50;
        // When this event activates, OnEventActive deactivates every active event that has
        // isBlockByLockDown, such as the revolution's Mobilization and raid operations.
        mode.isLockDown = true;
        return mode;
      
    }
         /// <summary>
         /// This is the only positive power modifier among the security operations, and it has no
         /// price entries.
         /// </summary>
         public static StoreEvent BudgetIncrease() 
    {
        StoreEvent mode = new StoreEvent()
        {
            identifier = "sec_budget_increase",
            newsName = LocHelper.GetLocalizedMechanic("event_op_budget_increase_news"),
            displayName = LocHelper.GetLocalizedMechanic("event_op_budget_increase_news"),
            newsDescription = LocHelper.GetLocalizedMechanic("event_op_budget_increase_desc"),
            duration = 1,
            cooldown = 10,
            importance = 4,
        };
        mode.InitNormalEvent();
        mode.InitOperation("FACTION_SECURITY");
        mode.secPowerMod = 50;
        return mode;
      
    }

}
