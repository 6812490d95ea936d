/*
 * Describes one barter requirement and checks whether an item meets it by identifier, tag and
 * blacklisted item conditions. An empty identifier or tag string means that constraint is not
 * applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BarterCondition
{
    public string requiredItemId;
    public string requiredItemTag;
    public string requiredDisplay;
    public string offeredDisplay;
    public List<string> blacklistedConditionId;

    public BarterCondition()
    {
        requiredItemId = "";
        requiredItemTag = "";
        blacklistedConditionId = new List<string>();
    }

    public bool IsItemValid(GameItem gameItem)
    {
        if (!requiredItemId.Equals("") && !gameItem.identifier.Equals(requiredItemId))
        {
            return false;
        }

        if (!requiredItemTag.Equals("") && !gameItem.IsTag(requiredItemTag))
        {
            return false;
        }

        // Only features with useCondition are checked; a single blacklisted current condition on
        // any of them rejects the item.
        foreach (ItemFeature feature in gameItem.itemFeatures)
        {
            if (feature.useCondition && blacklistedConditionId.Contains(feature.GetCurrentItemCondition().identifier))
            {
                return false;
            }
        }


        return true;
    }
}
