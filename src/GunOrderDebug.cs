using System.Collections.Generic;

/// <summary>
/// In-game test hooks for gun orders. Each command returns a short status string to echo.
/// </summary>
public static class GunOrderDebug
{
    /// <summary>
    /// Queue a gun-order client of the given tier (1 Basic, 2 Mid, 3 High) as the next client, with a service
    /// order. Their gun and its requirements appear when they reach the counter.
    /// </summary>
    public static string ServiceTest(int tier = 1)
    {
        // Checked first so that no order is built for a bad tier.
        if (tier < 1 || tier > 3) return "Tier must be 1 (Basic), 2 (Mid) or 3 (High).";

        GunOrderData order = GunOrderData.CreateServiceOrder(tier);
        // Tier 3 gets the UL buyer, 2 the Merc buyer and 1 the LL buyer. The casts give the
        // conditional a single type.
        StoreClient client = tier == 3 ? (StoreClient)StoreClientListGun.CreateULBuyer(order)
            : tier == 2 ? (StoreClient)StoreClientListGun.CreateMercGunBuyer(order)
            : StoreClientListGun.CreateLLGunBuyer(order);

        PlayerStore.Instance.storeClientManager.AddNextClient(client);
        return "Queued '" + client.identifier + "' with a service order (fee " + order.GetBaseReward()
            + " credits). Their gun and its requirements appear when they reach the counter.";
    }

    /// <summary>
    /// Queue a gun-order client of the given tier (1 Basic, 2 Mid, 3 High) as the next client and start a gun
    /// market event if it isn't already running. surplus = true uses the illegal weapons shipment operation
    /// instead of the mob justice event.
    /// </summary>
    public static string Test(int tier = 1, bool surplus = false)
    {
        // Any tier outside 1 to 3 leaves client null, which the check below catches.
        StoreClient client = tier == 1 ? (StoreClient)StoreClientListGun.CreateLLGunBuyer()
            : tier == 2 ? (StoreClient)StoreClientListGun.CreateMercGunBuyer()
            : tier == 3 ? (StoreClient)StoreClientListGun.CreateULBuyer()
            : null;
        if (client == null) return "Tier must be 1 (Basic), 2 (Mid) or 3 (High).";

        StoreEvent gunEvent = surplus ? OperationListBM.IllegalWeaponShipment() : EventListNormal.CreateLowerLevelMobJustice();
        StoreEventManager events = StoreStation.Instance.storeEventManager;
        string eventStatus;
        // The event is activated only when it is not already active, and the message reports which
        // case happened.
        if (events.IsEventActive(gunEvent))
        {
            eventStatus = "'" + gunEvent.identifier + "' was already running";
        }
        else
        {
            events.ActivateEvent(gunEvent, false);
            eventStatus = "started '" + gunEvent.identifier + "' for " + gunEvent.duration + " day(s)";
        }
        PlayerStore.Instance.storeClientManager.AddNextClient(client);
        // gunOrderData may be null, which gives empty text. The format shows 12 as "+12", -5 as
        // "-5" and zero as "0".
        return "Queued '" + client.identifier + "' (" + client.gunOrderData?.tier + " tier order) as the next client; " + eventStatus + ". "
            + "Gun market modifier now " + GunOrderData.GetMarketModifierPercent().ToString("+0;-0;0") + "%, "
            + "order base reward " + client.gunOrderData?.GetBaseReward() + " credits.";
    }
}
