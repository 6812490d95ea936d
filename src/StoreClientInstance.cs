using UnityEngine;

//Keep this separated from the static. This instance is temporary and destroyed upon dialogue end. It contains dynamic stuff into this session
public class StoreClientInstance
{
    GameGridInventory gridInv;

    StoreClient storeClient;

    public StoreClientInstance()
    {
        // Every session starts with its own 10 by 10 grid, separate from the blueprint.
        this.gridInv = new GameGridInventory(10, 10);
    }

    //Create a new instance from the static store client
    public static StoreClientInstance CreateClientInstance(StoreClient storeClient)
    {
        StoreClientInstance clientInstance = new StoreClientInstance();
        clientInstance.storeClient = storeClient;

        // Names are resolved on the blueprint each time an instance is created, before the
        // instance is returned.
        LocGenderHelper.ResolveClientNames(storeClient);

        return clientInstance;
    }

    public StoreClient GetClientBlueprint()
    {
        return this.storeClient;
    }


    //Their BUSINESS, not stuff for expedition
    public static bool IsClientBusinessDone(StoreClientInstance currentInstance)
    {
        // BUY is done only when the budget is in use and at or below zero. SELL is done once
        // nothing unowned remains. SELLNBUY never reports done here. The other listed intents
        // report done straight away, and any unlisted intent reports not done.
        if (currentInstance.storeClient.clientIntent == StoreClient.ClientIntent.BUY)
        {
            //Budget kicks in
            if (currentInstance.storeClient.useClientBudget)
            {
                if (currentInstance.storeClient.GetBudget() <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                //Without a budget the client never runs out
                return false;
            }
        }
        else if (currentInstance.storeClient.clientIntent == StoreClient.ClientIntent.SELL)
        {
            // This looks at PlayerStore's current client and the shop's front and back
            // inventories, not at currentInstance.
            if (IsCurrentClientStillHaveThingToSell())
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else if (currentInstance.storeClient.clientIntent == StoreClient.ClientIntent.SELLNBUY)
        {
            return false;
        }
        else if (currentInstance.storeClient.clientIntent == StoreClient.ClientIntent.BARTER)
        {
            return true;
        }
        else if (currentInstance.storeClient.clientIntent == StoreClient.ClientIntent.INFORMATION_DEALER)
        {
            return true;
        }
        else if (currentInstance.storeClient.clientIntent == StoreClient.ClientIntent.PROCUREMENT_OFFER)
        {
            return true;
        }
        else if (currentInstance.storeClient.clientIntent == StoreClient.ClientIntent.PROCUREMENT_COLLECT)
        {
            return true;
        }
        else if (currentInstance.storeClient.clientIntent == StoreClient.ClientIntent.GUNSMITH)
        {
            return true;
        }
        else if (currentInstance.storeClient.clientIntent == StoreClient.ClientIntent.EXPEDITION)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true at the first unowned item in the front or back inventory. Empty inventories or
    /// no current client give false.
    /// </summary>
    public static bool IsCurrentClientStillHaveThingToSell()
    {
        if (PlayerStore.Instance.currentClientInstance != null)
        {
            foreach (GameItem item in EmporiumEntry.Instance.frontInvinvElement.childItems)
            {
                //Once we found an item that has not been owned yet, return true
                if (!GeneralHelper.IsItemOwned(item))
                {
                    return true;
                }
            }

            foreach (GameItem item in EmporiumEntry.Instance.backInvinvElement.childItems)
            {
                //Once we found an item that has not been owned yet, return true
                if (!GeneralHelper.IsItemOwned(item))
                {
                    return true;
                }
            }

            //Yeah, we're finished. The guy sell the whole inventory
            return false;
        }

        return false;
    }
}
