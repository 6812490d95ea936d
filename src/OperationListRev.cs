/*
 * Builds the revolution faction's operations, one static factory per operation, each returning a
 * new StoreEvent so callers never share an instance. Every factory works in the same order:
 * identifier and texts, timing values, InitNormalEvent, InitOperation with the revolution faction
 * key, then price entries and faction modifiers. InitNormalEvent must come after identifier is
 * assigned, because it builds the add-client action key from identifier; called earlier, it would
 * build the key from an unset identifier.
 */
using UnityEngine;

public class OperationListRev
{
   
    /// <summary>
    /// Two price entries of +25 each sum to 50, so IsSurplus returns true, and GetEventPriceEffect
    /// lists two "+25%" lines.
    /// </summary>
    public static StoreEvent MobilizationSecret() 
    {
        StoreEvent mode = new StoreEvent();
        mode.identifier = "rev_mobilization_secret";
        mode.newsName = LocHelper.GetLocalizedMechanic("event_op_mob_secret_news");
        mode.displayName = LocHelper.GetLocalizedMechanic("event_op_mob_secret_news");
        mode.newsDescription = LocHelper.GetLocalizedMechanic("event_op_mob_secret_desc");
        mode.duration = 3;
        mode.cooldown = 2;
        mode.importance = 4;
        mode.InitNormalEvent();
        mode.InitOperation("FACTION_REVOLUTION");
        mode.negociationDatas.Add(new NegociationData("WEAPON", 25, mode.newsName,mode.displayName));
        mode.negociationDatas.Add(new NegociationData("AMMUNITION", 25, mode.newsName,mode.displayName));
        mode.revPowerMod = 15;
        return mode;
      
    }
     /// <summary>
     /// A broader version of MobilizationSecret with four +40 entries and a larger revolution power
     /// gain. With isBlockByLockDown set, an event that has isLockDown, such as the security
     /// MartialLaw, deactivates this one when it becomes active.
     /// </summary>
     public static StoreEvent Mobilization() 
    {
        StoreEvent mode = new StoreEvent();
        mode.identifier = "rev_mobilization";
        mode.newsName = LocHelper.GetLocalizedMechanic("event_op_mobilization_news");
        mode.displayName = LocHelper.GetLocalizedMechanic("event_op_mobilization_news");
        mode.newsDescription = LocHelper.GetLocalizedMechanic("event_op_mobilization_desc");
        mode.duration = 2;
        mode.cooldown = 12;
        mode.importance = 7;
        mode.InitNormalEvent();
        mode.InitOperation("FACTION_REVOLUTION");
        mode.negociationDatas.Add(new NegociationData("WEAPON", 40, mode.newsName,mode.displayName));
        mode.negociationDatas.Add(new NegociationData("AMMUNITION", 40, mode.newsName,mode.displayName));
        mode.negociationDatas.Add(new NegociationData("MEDICAL", 40, mode.newsName,mode.displayName));
        mode.negociationDatas.Add(new NegociationData("ARMOR", 40, mode.newsName,mode.displayName));
        mode.revPowerMod = 40;
        mode.isBlockByLockDown = true;
        return mode;
      
    }
     /// <summary>
     /// Its only entry is negative (-30), so IsShortage returns true. Upper-level friendliness
     /// drops by 50 while revolution power rises by 15.
     /// </summary>
     public static StoreEvent RaidUpperLevel() 
    {
        StoreEvent mode = new StoreEvent();
        mode.identifier = "rev_raid_upper_level";
        mode.newsName = LocHelper.GetLocalizedMechanic("event_op_raid_upper_news");
        mode.displayName = LocHelper.GetLocalizedMechanic("event_op_raid_upper_display");
        mode.newsDescription = LocHelper.GetLocalizedMechanic("event_op_raid_upper_desc");
        mode.duration = 1;
        mode.cooldown = 5;
        mode.importance = 7;
        mode.InitNormalEvent();
        mode.InitOperation("FACTION_REVOLUTION");
        mode.negociationDatas.Add(new NegociationData("HOUSEHOLD_GOOD", -30, mode.newsName,mode.displayName));
        mode.revPowerMod = 15;
        mode.upperLevelFriendlinessMod = -50;
        mode.isBlockByLockDown = true;
        return mode;
      
    }
     /// <summary>
     /// Combines a +75 medical entry with losses to both revolution and security power and a
     /// 15-point rise in civil unrest. Like the other raids here, a lockdown cancels it.
     /// </summary>
     public static StoreEvent RaidSecurity() 
    {
        StoreEvent mode = new StoreEvent();
        mode.identifier = "raid_security";
        mode.newsName = LocHelper.GetLocalizedMechanic("event_op_raid_sec_news");
        mode.displayName = LocHelper.GetLocalizedMechanic("event_op_raid_sec_display");
        mode.newsDescription = LocHelper.GetLocalizedMechanic("event_op_raid_sec_desc");
        mode.duration = 1;
        mode.cooldown = 5;
        mode.importance = 7;
        mode.InitNormalEvent();
        mode.InitOperation("FACTION_REVOLUTION");
        mode.negociationDatas.Add(new NegociationData("MEDICAL", 75, mode.newsName,mode.displayName));
        mode.revPowerMod = -25;
        mode.secPowerMod = -35;
        mode.civilUnrestMod = 15;
        mode.isBlockByLockDown = true;
        return mode;
      
    }

}
