/*
 * Fills one newspaper entry from a StoreEvent and keeps that event so negotiation code can read
 * its data. Its tool ID is the fixed string NEWS.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NewsUIElement : NegociationElement
{
    public TextMeshProUGUI title;

    public TextMeshProUGUI textContent;

    public StoreEvent savedStoreEvent;
    private string negociationToolID = "";

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PopulateUI(StoreEvent storeEvent)
    {
        title.text = storeEvent.newsName;
        textContent.text = "     " + storeEvent.newsDescription;

        // Permanent and cosmetic events never get an end notice. One day left shows the "ends
        // today" text. Longer events show a day countdown only when the difficulty rule
        // eventEndCountdown is on.
        if (storeEvent.duration == 1 && !storeEvent.isPermanent && storeEvent.eventType != StoreEvent.EventType.COSMETIC)
        {
            textContent.text += $"\n<color=#BE514C>[{LocHelper.GetLocalizedUI("ui_newspaper_end_today")}]</color>";
        }
        else if (!storeEvent.isPermanent && storeEvent.eventType != StoreEvent.EventType.COSMETIC && Difficulty.Rules.eventEndCountdown)
        {
            textContent.text += $"\n<color=#BE514C>[{LocHelper.GetLocalizedUI("ui_newspaper_end_in_days", storeEvent.duration)}]</color>";
        }

        // GetNegociationData reads this stored event, so PopulateUI must run first, and
        // ClearElement sets it back to null.
        savedStoreEvent = storeEvent;
        UpdateNegociationToolID();
    }

    public void ClearElement()
    {
        savedStoreEvent = null;
    }

    public void OnClick()
    {

    }

    public void UpdateNegociationToolID()
    {
        negociationToolID = "EXAMPLE";
    }


    public override string GetNegociationToolID()
    {
        return "NEWS";
    }

    public override bool IsNegociationTool()
    {
        return true;
    }

    /// <summary>
    /// Returns the event's negociationDatas list as it is held on the stored event.
    /// </summary>
    public override List<NegociationData> GetNegociationData()
    {
        return savedStoreEvent.negociationDatas;
    }
}
