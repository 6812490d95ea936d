/*
 * Holds one item condition as a set of serialized fields and turns it into a signed label or an
 * effect on a GameItem. GetModValueFormated picks which number to show. Transformative conditions
 * show only modValueDisplay; all others show modValueDisplay when it is nonzero and modValue
 * otherwise. ExecuteOnActivateAction checks HasOnActivateAction, looks onActivateActionId up in
 * ItemConditionActionList.ItemConditionActionDict and runs the matching static action on the item.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Every field carries the ES3 serialization attribute, so the on-activate behaviour is stored as a
/// string key rather than as a delegate.
/// </summary>
public class ItemCondition
{
    [ES3Serializable]
    public string display;
    [ES3Serializable]
    public string identifier;
    [ES3Serializable]
    public int modValue;
    /// <summary>
    /// When nonzero this takes precedence over modValue in the label; a transformative condition
    /// shows only this value, even when it is 0.
    /// </summary>
    [ES3Serializable]
    public int modValueDisplay = 0;
    [ES3Serializable]
    public bool isTransformative = false;
    [ES3Serializable]
    public string category;
    [ES3Serializable]
    public bool hiddenAsPublic = false;
    [ES3Serializable]
    public int customValue;
    [ES3Serializable]
    public string onActivateActionId = null;
    [ES3Serializable]
    public int compareValue = 0;

    /// <returns>the displayed mod value plus a '+' sign if positive</returns> 
    public string GetModValueFormated()
    {
        // Example: a transformative condition with modValueDisplay -50 yields "-50", and one with
        // 0 yields "0"; only values above zero get the plus sign.
        if (isTransformative)
        {
            if (modValueDisplay > 0)
            {
                return "+" + modValueDisplay;
            }
            return $"{modValueDisplay}";
        }
        else
        {
            if (modValueDisplay != 0)
            {
                if (modValueDisplay > 0)
                {
                    return "+" + modValueDisplay;
                }
                return $"{modValueDisplay}";
            }
            // Reached only when modValueDisplay is 0. For example, modValue 10 gives "+10", -40
            // gives "-40" and 0 gives "0".
            if (modValue > 0)
            {
                return "+" + modValue;
            }
            return $"{modValue}";
        }
    }

    public bool HasOnActivateAction()
    {
        // Null is tested first, so Equals is never called on a null string; an empty id also
        // counts as having no action.
        return onActivateActionId != null && !onActivateActionId.Equals("");
    }

    public void ExecuteOnActivateAction(GameItem item)
    {
        if (HasOnActivateAction())
        {

            // An id that passes the check but is not a key of the dictionary makes the indexer
            // throw KeyNotFoundException.
            ItemConditionActionList.ItemConditionActionDict[onActivateActionId].Invoke(item);
        }
    }
}

public class ItemConditionActionList
{
    /// <summary>
    /// Maps each onActivateActionId string to the method that rewrites a GameItem. The map is
    /// excluded from serialization, and keys must match the id strings exactly.
    /// </summary>
    [ES3NonSerializable]
    public static Dictionary<string, Action<GameItem>> ItemConditionActionDict = new Dictionary<string, Action<GameItem>>()
    {
        { "counterfeitCigarette", CounterfeitCigaretteAction},
        { "genuineCigarette", GenuineCigaretteAction},
        { "counterfeitStamp", CounterfeitStampAction},
        { "genuineInjector", GenuineInjectorAction},
        { "unusableInjector", UnusableInjectorAction},
        { "expiredInjector", ExpiredInjectorAction},
        { "counterfeitInjector", CounterfeitInjectorAction}
    };

    public static void CounterfeitCigaretteAction(GameItem item)
    {
        item.name = LocHelper.GetLocalizedItem("item_packet_red_cigarette_name") + " " + LocHelper.GetLocalizedMechanic("mech_suffix_counterfeit");
        item.unitValue = 50;
        item.RemoveGameItemType("LUXURY_ITEM");
    }

    public static void GenuineCigaretteAction(GameItem item)
    {
        item.name = LocHelper.GetLocalizedItem("item_packet_red_cigarette_name");
        item.unitValue = 100;
        item.SetGameItemType("LUXURY_ITEM");
    }

    public static void CounterfeitStampAction(GameItem item)
    {
        item.name = LocHelper.GetLocalizedItem("item_food_stamp_name") + " " + LocHelper.GetLocalizedMechanic("mech_suffix_counterfeit");
        item.unitValue = 8;
        // Both callbacks ignore their arguments and return false for every call.
        item.canActivateSlotItemFunc = (curItem, _, _) => false;
        item.mayActivateSlotItemFunc = (curItem, _, _) => false;
    }

    public static void GenuineInjectorAction(GameItem item)
    {
        item.name = LocHelper.GetLocalizedItem("item_large_purple_injector_name");
        item.unitValue = 160;
    }

    public static void UnusableInjectorAction(GameItem item)
    {
        item.name = LocHelper.GetLocalizedItem("item_large_purple_injector_name") + " " + LocHelper.GetLocalizedMechanic("mech_suffix_unusable");
        item.unitValue = 8;
    }

    public static void ExpiredInjectorAction(GameItem item)
    {
        item.name = LocHelper.GetLocalizedItem("item_large_purple_injector_name") + " " + LocHelper.GetLocalizedMechanic("mech_suffix_expired");
        item.unitValue = 80;
    }

    public static void CounterfeitInjectorAction(GameItem item)
    {
        item.name = LocHelper.GetLocalizedItem("item_large_purple_injector_name") + " " + LocHelper.GetLocalizedMechanic("mech_suffix_counterfeit");
        item.unitValue = 40;
    }
}
