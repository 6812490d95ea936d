using UnityEngine;

/// <summary>
/// This event list contains all the different operation type event the Lower Level can conduct on the station. 
/// </summary>
public class OperationListLL
{
    /// <summary>
    /// The lower levels decided to move on with a full on riot against public security. Following events are being triggered:
    /// * increase rev power
    /// </summary>
    public static StoreEvent Riot() {
        StoreEvent newEvent = new StoreEvent();
        newEvent.identifier = "ll_riot";
        newEvent.newsName = LocHelper.GetLocalizedMechanic("event_op_riot_news");
        newEvent.displayName = LocHelper.GetLocalizedMechanic("event_op_riot_display");

        newEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_op_riot_desc");

        newEvent.duration = 1;
        // Cooldown 8 is set against a duration of 1.
        newEvent.cooldown = 8;

        newEvent.importance = 7;

        newEvent.InitNormalEvent();
        newEvent.revPowerMod = 10;
        // The value is negative, so a riot lowers civil unrest by 40, while WorkerStrike raises it
        // by 20. The summary above lists only the rev power change.
        newEvent.civilUnrestMod = -40;

        // The riot raises WEAPON and AMMUNITION (+50) more than FOOD (+30).
        newEvent.negociationDatas.Add(new NegociationData("FOOD", 30, newEvent.newsName, newEvent.displayName));
        newEvent.negociationDatas.Add(new NegociationData("WEAPON", 50, newEvent.newsName, newEvent.displayName));
        newEvent.negociationDatas.Add(new NegociationData("AMMUNITION", 50, newEvent.newsName, newEvent.displayName));
        newEvent.isBlockByLockDown = true;
        return newEvent;
    }

    /// <summary>
    /// The lower level workers go on strike. Following events are being triggered:
    /// * increase rev
    /// * increase unrest
    /// </summary>
    public static StoreEvent WorkerStrike() {
        StoreEvent newEvent = new StoreEvent();
        newEvent.identifier = "ll_worker_strike";
        newEvent.newsName = LocHelper.GetLocalizedMechanic("event_op_worker_strike_news");
        newEvent.displayName = LocHelper.GetLocalizedMechanic("event_op_worker_strike_display");

        newEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_op_worker_strike_desc");

        newEvent.duration = 3;
        newEvent.cooldown = 5;

        newEvent.importance = 6;

        newEvent.InitNormalEvent();
        // The rev gain here is 5, half of the riot's 10.
        newEvent.revPowerMod = 5;
        newEvent.civilUnrestMod = 20;
        // The strike applies the same +40 to WATER, WATER_RATION and FOOD.
        newEvent.negociationDatas.Add(new NegociationData("WATER", 40, newEvent.newsName, newEvent.displayName));
        newEvent.negociationDatas.Add(new NegociationData("WATER_RATION", 40, newEvent.newsName, newEvent.displayName));
        newEvent.negociationDatas.Add(new NegociationData("FOOD", 40, newEvent.newsName, newEvent.displayName));
        newEvent.isBlockByLockDown = true;
        return newEvent;
    }

}
