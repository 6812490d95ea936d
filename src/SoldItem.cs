using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Snapshot of one sale, copied from the item and client when the sale happens. The item itself is
/// found again later through itemUniqueId in the sold bag.
/// </summary>
public class SoldItem
{
    public string itemId;
    public string itemName;
    public int itemUniqueId;

    public string clientId;
    public string clientName;
    public string clientSprite;
    public string factionId;
    
    public bool isPersonalUse;
    public bool isClientAddict;
    public int soldPrice;

    /// <summary>
    /// Defaults only; TrackItem overwrites both flags from the client.
    /// </summary>
    public bool CanReturn = true;

    public bool CanReturnAsBuyer = true;

    //Flag to remember if the client asked for feedback
    public bool alwaysFeedback;

    public int feedbackLevel; //customized per item based on the feedback trait tags

    /// <summary>
    /// Null arguments log and skip the sale entirely: no stolen check, no move and no record. The
    /// record is added last, after the item is in the sold bag, because GetGameItem looks it up
    /// there.
    /// </summary>
    public static void TrackItem(GameItem gameItem, StoreClient storeClient, int soldPrice)
    {
        if (gameItem == null || storeClient == null)
        {
            Debug.LogError("DSError: TrackItem received null parameter");
            return;
        }
        Debug.Log("tracked price: " + ((int)gameItem.GetNegociatedValue()).ToString());

        SoldItem soldItem = new()
        {
            itemId = gameItem.identifier,
            itemName = gameItem.name,
            itemUniqueId = gameItem.uniqueId,

            clientId = storeClient.identifier,
            clientName = storeClient.displayName,
            clientSprite = storeClient.spriteName,
            factionId = storeClient.clientFaction,

            isPersonalUse = storeClient.IsPersonalConsumption,
            isClientAddict = storeClient.IsClientAddict,
            soldPrice = soldPrice,
            CanReturn = storeClient.CanReturn,
            CanReturnAsBuyer = storeClient.CanReturnAsBuyer,
            alwaysFeedback = storeClient.alwaysFeedback,
        };

        // Prevent returning new client 
        if (storeClient.isAug)
        {
            // Clearing CanReturn also keeps this sale out of chemical feedback, since
            // SelectEligibleChemicalItem filters on CanReturn.
            soldItem.CanReturn = false;
            soldItem.CanReturnAsBuyer = false;
        }

        MarkStolenOrContrabandSale(gameItem);
        MoveToSoldBag(gameItem);

        PlayerStore.Instance.soldItemsTracker.Add(soldItem);
    }

    /// <summary>
    /// Move the item to the SoldBag inventory element
    /// </summary>
    /// <param name="gameItem"></param>
    private static void MoveToSoldBag(GameItem gameItem)
    {
        GameGridInventory soldBag = EmporiumEntry.Instance.soldElement;
        // An item already in the sold bag is left in place rather than expelled and accepted
        // again.
        if (gameItem.parentInventory == soldBag) return;  // Prevent 2356

        // Remove the item from its current inventory
        gameItem.parentInventory?.Expel(gameItem);
        if (!soldBag.UncheckedAccept(gameItem))
        {
            Debug.LogError("DSError: sold item could not be moved to the sold bag: " + gameItem.name);  // should never happen because of the expel call above
        }
    }

    // Sold stolen item trigger
    public static void MarkStolenOrContrabandSale(GameItem gameItem)
    {
        // Sets a run-wide flag and never clears it here. One stolen or contraband item, the parent
        // or an unlocked child, is enough.
        if (gameItem == null) return;

        // Collect all relevant items
        List<GameItem> itemsToCheck = new() { gameItem };
        foreach (var child in gameItem.FindAllChildItems())
        {
            if (child.IsTag("ITEM_BEHIND_LOCK_TAG")) continue; // they will not be selled
            itemsToCheck.Add(child);
        }

        // Check all relevant items
        foreach (var item in itemsToCheck)
        {
            // Both tags are marked as "show stopper", so we return early
            if (item.IsTag("STOLEN_TAG") || item.IsTag("CONTRABAND_ITEM_TAG"))
            {
                PlayerStore.Instance.soldStolenOrContrabandThisRun = true;
                return;
            }
        }
    }

    /// <summary>
    /// The order matters. Tracked sales are checked and rolled first, then the tracker is cleared,
    /// and the sold bag is emptied last. Every lookup goes through the sold bag, so destroying
    /// earlier would make GetGameItem return null.
    /// </summary>
    public static void HandleSoldItem()
    {
        foreach (SoldItem soldItem in PlayerStore.Instance.soldItemsTracker)
        {
            GameItem gameItem = soldItem.GetGameItem();
            if (gameItem == null) //should never be null
            {
                Debug.LogWarning("HandleSoldItem found null item");
                continue;
            }
            if (ChemicalFeedbackHelper.CanReport(gameItem, soldItem))
            {
                PlayerStore.Instance.secData.CheckSoldChem(gameItem, soldItem);
            }
        }

        // For chemical feedback analysis add pre-selection for each client who was sold an item
        var (eligibleChemicalItems, relatedItems) = SelectEligibleChemicalItem();

        // Both lists are filled together, one entry per client. A mismatch is only logged, and the
        // loop still indexes relatedItems by i.
        if (eligibleChemicalItems.Count != relatedItems.Count)
        {
            // Should never happen, if so check SelectEligibleChemmicalItem code
            Debug.LogError("DSError Chem Feedback Error: eligibleChemicalItems count does not match relatedItems count");
        }

        for (int i = 0; i < eligibleChemicalItems.Count; i++)
        {
            // Client and Items related to the same SoldItem.TypeId are now in parallel lists
            var eligibleItem = eligibleChemicalItems[i];
            var related = relatedItems[i];

            int totalChance = 0;
            // Only the best item's flag counts; the flags on the other related items are not read.
            bool guaranteeFeedback = eligibleItem.alwaysFeedback; // read the flag

            foreach (var item in related)
            {
                // A level of 3 gives 24. Every related item is rolled, even after a success. With
                // levels 2 and 5 there are two rolls of 16 and 40, and any hit forces feedback.
                // The logged total of 56 is informational only.
                int chancePercent = item.feedbackLevel * 8;
                totalChance += chancePercent;

                if (RNG.Roll(chancePercent))
                {
                    Debug.Log($"ROLLED SUCCESS: Client {item.clientName} item {item.itemName} (% Chance: {chancePercent})");
                    guaranteeFeedback = true; // force feedback if any item succeeds
                }
            }
            if (guaranteeFeedback)
            {
                Debug.Log($"Client {eligibleItem.clientName} chemical feedback: {eligibleItem.itemName}");
                ChemicalFeedbackHelper.GenerateReaction(eligibleItem.GetGameItem(), eligibleItem, relatedItems[i]);
            }
            else
            {
                Debug.Log($"Client {eligibleItem.clientName} no reaction generated. Total Roll Chance: {totalChance}%");
            }
        }

        PlayerStore.Instance.soldItemsTracker.Clear();

        // Destroy all remaining items sold
        for (int i = EmporiumEntry.Instance.soldElement.childItems.Count - 1; i >= 0; i--)
        {
            GameItem item = EmporiumEntry.Instance.soldElement.childItems[i];
            if (item != null)
                item.Destroy();
        }
    }

    // For chemical feedback analysis
    // Select for each client (not faction) the highest level chemical done for themselves
    public static (List<SoldItem>, List<List<SoldItem>>) SelectEligibleChemicalItem()
    {
        // Filter out chemical-intent items and groups sold by client
        var ByClientId = PlayerStore.Instance.soldItemsTracker
            .Where(s =>
                   s.GetGameItem()?.IsTag("CHEMICAL_INTENT_TAG") == true
                && s.isPersonalUse
                && !s.factionId.Equals("FACTION_TOURIST")
                && s.CanReturn
            )
            .ToList()
            .GroupBy(s => s.clientId);

        // Keeps only chemical-intent sales that are for personal use, not tourist, and returnable,
        // grouped by clientId. Each kept group adds its best item and its related items at the
        // same index in both lists.
        var selectedItems = new List<SoldItem>();
        var relatedItems = new List<List<SoldItem>>();

        foreach (var clientGroup in ByClientId)
        {
            SoldItem best = null;
            // Starting at 0 means only a positive level can become best. A client whose items all
            // score 0 or less adds nothing.
            int maxLevel = 0;
            var related = new List<SoldItem>();

            foreach (var item in clientGroup)
            {
                int level = ChemicalFeedbackHelper.GetItemFeedbackLevel(item.GetGameItem());
                // Set on every item in the group, including those later left out of related.
                item.feedbackLevel = level; // store level for later roll-based chance generation

                // Strict comparison: on a tie, the earlier sale stays best.
                if (level > maxLevel)
                {
                    maxLevel = level;
                    best = item;
                }

                if (level > 0)
                {
                    related.Add(item); // keep all items that have a feedback level
                }
            }

            if (best != null && maxLevel > 0)
            {
                selectedItems.Add(best);
                relatedItems.Add(related);  // keep parallel list with all matching items
            }
        }
        return (selectedItems, relatedItems);
    }

    /// <summary>
    /// Returns null once the item has left the sold bag, for example after HandleSoldItem destroys
    /// its contents.
    /// </summary>
    public GameItem GetGameItem()
    {
        GameItem gameItem = EmporiumEntry.Instance.GetItemFromSoldElement(itemUniqueId);
        if (gameItem == null)
        {
            Debug.LogWarning("GetGameItem found null item for sold item: " + itemName);
        }
        return gameItem;
    }
}
