/*
 * Holds one procurement order's rewards, texts and client details, and turns them into a slip
 * item. InstanciateOffer runs the onInstance callback, or logs when none is set. GetDescription
 * picks the offer or collect text from the client's intent, and CreateSlip writes the header,
 * client name, offer body, final reward and day into the slip's tags.
 */
using System;
using UnityEngine;

public class ProcurementData
{
    public int initialReward;
    public int finalReward; // If booked, it is transfer to condo
    public const string PROCUREMENT_HEADER = "PROCUREMENT_HEADER";
    public const string PROCUREMENT_CLIENT_NAME = "PROCUREMENT_CLIENT_NAME";
    public const string PROCUREMENT_ORDER_BODY = "PROCUREMENT_ORDER_BODY";
    public const string PROCUREMENT_FINAL_REWARD = "PROCUREMENT_FINAL_REWARD";
    public const string PROCUREMENT_DAY = "PROCUREMENT_DAY";

    public Action onInstance;
    public Func<BarterResult> getBarterResult;

    public string descriptionOffer;
    public string descriptionCollect;

    public string clientName;
    public int day;
    
    public void InstanciateOffer()
    {
        if (onInstance != null)
        {
            onInstance.Invoke();
            return;
        }
        Debug.Log("Warning, ProcurementData.onInstance was Null");
    }

    public string GetDescription(StoreClient storeClient)
    {
        if (storeClient.clientIntent == StoreClient.ClientIntent.PROCUREMENT_OFFER)
        {
            return descriptionOffer;
        }
        if (storeClient.clientIntent == StoreClient.ClientIntent.PROCUREMENT_COLLECT)
        {
            return descriptionCollect;
        }

        // Any other intent gets this fixed error string rather than null.
        return "ERROR ProcurementData";
    }

    public GameItem CreateSlip()
    {
        GameItem item = DirectoryMaster.Item("procurement_slip");
        // Each tag is enabled before its value is set; the header text is fixed and not localized.
        item.ModifyTag(PROCUREMENT_HEADER, delegate(TagState state)
        {
           state.Enable().SetString("Procurement Order");
        }, false);
        item.ModifyTag(PROCUREMENT_CLIENT_NAME, delegate(TagState state)
        {
            state.Enable().SetString(clientName);
        }, false);
        item.ModifyTag(PROCUREMENT_ORDER_BODY, delegate(TagState state)
        {
            state.Enable().SetString(descriptionOffer);
        }, false);
        item.ModifyTag(PROCUREMENT_FINAL_REWARD, delegate(TagState state)
        {
            // The slip carries finalReward, not initialReward.
            state.Enable().SetInt(finalReward);
        }, false);
        item.ModifyTag(PROCUREMENT_DAY, delegate(TagState state)
        {
            state.Enable().SetInt(day);
        }, false);
        return item;
    }
}
