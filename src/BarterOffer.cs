using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// BarterOffer handle all the available data on a talk with a client about the PlayerStore.barterMode
/// </summary>
public class BarterOffer
{
    /// <summary>
    /// Only runs for offers with no offer sets.
    /// </summary>
    public System.Action onInstance;

    public StoreClient ownerClient;
    public string barterTextBody;
    /// <summary>
    /// Only consulted when there are no conditions and the offer is not a free reward. It is
    /// invoked on every check, not cached.
    /// </summary>
    public System.Func<BarterResult> getBarterResult;

    public List<BarterCondition> conditions = new List<BarterCondition>();
    public string acceptedResponse = "";
    public string deniedResponse = "";

    public bool isFreeReward; // If true, the price of the offer will always be 0
    /// <summary>
    /// Each set stocks the table with one reward bundle, and currentSetIndex picks the set being
    /// shown.
    /// </summary>
    public List<System.Action> offerSets = new List<System.Action>();
    public int currentSetIndex = 0;

    /// <summary>
    /// Constructeur vide
    /// </summary>
    public BarterOffer()
    {
        barterTextBody = "";
    }

    public bool UseOfferSets()
    {
        return offerSets != null && offerSets.Count > 0;
    }

    public int OfferSetCount()
    {
        return offerSets != null ? offerSets.Count : 0;
    }

    public void AddOfferSet(System.Action set)
    {
        offerSets.Add(set);
    }

    public void ShowCurrentSet()
    {
        if (!UseOfferSets()) return;

        //Going to the next offer should clear non-owned items
        EmporiumEntry.Instance.ClearFrontInvNonOwned();
        // Non-owned items are cleared before the set is invoked, so switching sets replaces the
        // previous bundle instead of adding to it. A null set still clears the table.
        EmporiumEntry.Instance.ClearBackInvNonOwned();

        offerSets[currentSetIndex]?.Invoke();
    }

    public void ShowSetByOffset(int offset)
    {
        if (!UseOfferSets()) return;

        int count = offerSets.Count;
        // The C# % keeps the sign of the dividend, so count is added before the second %. With
        // count 3, index 0 and offset -1: (-1 % 3 + 3) % 3 = 2. With index 1 and offset 5, the
        // result is 0.
        currentSetIndex = ((currentSetIndex + offset) % count + count) % count;
        ShowCurrentSet();
    }

    /// <summary>
    /// Instanciate the offer by showing the associate show on store
    /// </summary>
    public void InstanciateOffer()
    {

        StoreClient currentClient = PlayerStore.Instance.currentClientInstance?.GetClientBlueprint();
        if (currentClient == null)
            return;

        // An offer bound to an owner only appears for that client. An offer with no owner appears
        // for any current client.
        if (ownerClient != null && currentClient != ownerClient)
            return;

        // Offer sets take priority, and onInstance is ignored when any set exists.
        if (UseOfferSets()) 
        {
            currentSetIndex = 0;       // We start on the first proposal
            ShowCurrentSet();
            PlayerStore.Instance.currentClientInstance.GetClientBlueprint().isIntroduced = true;

            // When a new client come and give us something , we need to automatically open the new offer box
            if(isFreeReward)
            {
                NegociationUIManager.Instance.OpenUI();
            }
            return; 
        }

        // Ckeck if onInstance is not null (previous null errors)
        if (onInstance != null)
        {
            onInstance.Invoke();
            PlayerStore.Instance.currentClientInstance.GetClientBlueprint().isIntroduced = true;
        }
        else
        {
            Debug.Log("Warning, BarterOffer.onInstance was Null"); // Should never happen
        }
    }

    /// <summary>
    /// Return true if the offer wait a item with a number of conditions
    /// </summary>
    public bool UseCondition()
    {
        // Decides between the two paths: item conditions, or the getBarterResult callback.
        if (conditions.Count == 0)
            return false;

        return true;
    }

    /// <summary>
    /// Get the response attach to an item put in the store by the player
    /// </summary>
    /// <returns></returns>
    public string GetItemPlacedResponse()
    {
        // A free reward has no response. An empty acceptedResponse or deniedResponse falls back to
        // the localized default line.
        if (isFreeReward)
        {
            return "";
        }
        if (UseCondition())
        {
            if (IsConditionAcceptabled())
            {
                if (acceptedResponse.Equals(""))
                {
                    return LocHelper.GetLocalizedDialogue("dialog_barter_accept");
                }
                return acceptedResponse;
            }
            else
            {
                if (deniedResponse.Equals(""))
                {
                    return LocHelper.GetLocalizedDialogue("dialog_barter_reject");
                }
                return deniedResponse;
            }
        }
        else
        {
            return getBarterResult().response;
        }
    }

    /// <summary>
    /// Return if the item placed on store are acceptable
    /// </summary>
    /// <returns></returns>
    public bool IsConditionAcceptabled()
    {
        // Greedy matching. Each condition takes the first unused valid item, in back-inventory
        // order, with no backtracking. One item never satisfies two conditions. An empty condition
        // list returns true.
        List<GameItem> items = EmporiumEntry.Instance.GetOwnedItemsBack();
        List<GameItem> usedItems = new List<GameItem>();

        foreach (var condition in conditions)
        {
            bool conditionSatisfied = false;

            for (int i = 0; i < items.Count; i++)
            {
                GameItem item = items[i];

                if (!usedItems.Contains(item) && condition.IsItemValid(item))
                {
                    usedItems.Add(item);
                    conditionSatisfied = true;
                    break; // go to the next condition
                }
            }

            if (!conditionSatisfied)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Return true if the player could press the approve button
    /// </summary>
    /// <returns></returns>
    public bool IsBarterAcceptable()
    {
        if (isFreeReward)
        {
            return true;
        }
        if (UseCondition())
        {
            return IsConditionAcceptabled();
        }
        else
        {
            var barterResult = getBarterResult();
            return barterResult.isAccepted;
        }
    }

    /// <summary>
    /// Called when an offer is sold
    /// </summary>
    public void OnBarterAccepted()
    {
        // Uses the same greedy matching as IsConditionAcceptabled, so only the items that met the
        // conditions are sold and other owned items stay. A free reward sells nothing.
        if (isFreeReward)
        {
            return;
        }
        if (UseCondition())
        {
            // Soll conditionned items that match conditions
            List<GameItem> items = EmporiumEntry.Instance.GetOwnedItemsBack();
            List<GameItem> soldItems = new List<GameItem>();

            foreach (var condition in conditions)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    GameItem item = items[i];
                    if (!soldItems.Contains(item) && condition.IsItemValid(item))
                    {
                        soldItems.Add(item);
                        break;
                    }
                }
            }
            PlayerStore.Instance.OnItemsSold(soldItems);
        }
        else
        {
            // Sell all the object in the barter (there should only be one)
            PlayerStore.Instance.OnItemsSold(EmporiumEntry.Instance.backInvinvElement.childItems);
        }
    }
}
