using UnityEngine;

/// <summary>
/// This event list contains all the different operation type event the Black Market can conduct on the station. 
/// </summary>
public class OperationListBM
{
    /// <summary>
    /// A full gang war between the assassins and retribution brutus. The following effects are triggered when the war starts:
    /// * Decrease black market power
    /// * increase unrest
    /// * change friendliness of upper level
    /// </summary>
    public static StoreEvent GangWar() {
        StoreEvent newEvent = new StoreEvent();
        newEvent.identifier = "bm_gang_war";
        newEvent.newsName = LocHelper.GetLocalizedMechanic("event_op_gang_war_news");
        newEvent.displayName = LocHelper.GetLocalizedMechanic("event_op_gang_war_display");

        newEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_op_gang_war_desc");

        newEvent.duration = 3;
        // Cooldown 10 is set against a duration of 3.
        newEvent.cooldown = 10;

        newEvent.importance = 7;

        newEvent.InitNormalEvent();
        newEvent.negociationDatas.Add(new NegociationData("MEDICAL", 50, newEvent.newsName, newEvent.displayName));
        // Summed, one war (-50) and two weapon shipments (+20 each) leave -10.
        newEvent.bmPowerMod = -50;
        newEvent.civilUnrestMod = 20;
        newEvent.upperLevelFriendlinessMod = 15;
        // This flag is set on GangWar, Riot and WorkerStrike, but not on IllegalWeaponShipment.
        newEvent.isBlockByLockDown = true;
        
        return newEvent;
    }

    /// <summary>
    /// A shipment of illegal weapons arrived on the station. It lowers weapon and ammunition demand and increases BM power.
    /// </summary>
    public static StoreEvent IllegalWeaponShipment() {
        StoreEvent newEvent = new StoreEvent();
        newEvent.identifier = "bm_illegal_weapon_shipment";
        newEvent.newsName = LocHelper.GetLocalizedMechanic("event_op_weapon_shipment_news");
        newEvent.displayName = LocHelper.GetLocalizedMechanic("event_op_weapon_shipment_display");

        newEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_op_weapon_shipment_desc");

        newEvent.duration = 2;
        newEvent.cooldown = 8;

        newEvent.importance = 7;

        newEvent.InitNormalEvent();
        // Raises both BM power and unrest. The summary above mentions only the power gain and the
        // weapon and ammunition drop.
        newEvent.bmPowerMod = 20;
        newEvent.civilUnrestMod = 10;
        newEvent.negociationDatas.Add(new NegociationData("WEAPON", -35, newEvent.newsName, newEvent.displayName));
        newEvent.negociationDatas.Add(new NegociationData("AMMUNITION", -35, newEvent.newsName, newEvent.displayName)); 
        
        return newEvent;
    }
}
