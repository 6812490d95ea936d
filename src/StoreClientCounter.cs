/*
 * Shows how many customers are waiting in the store's client stack, as a number on the counter
 * label while the store is OPEN and as a localized tooltip.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

public class StoreClientCounter : TooltipInterface
{
    public TextMeshProUGUI clientCounterTMP;

    public override string GetTooltip()
    {
        var clientCount = PlayerStore.Instance.storeClientManager.clientStack.Count;

        // Reads entry inte_client_counter from the UI string table and fills its named count
        // argument with the stack size.
        var clientCounterLocalized = new LocalizedString((TableReference)"UI", (TableEntryReference)"inte_client_counter");
        return clientCounterLocalized.GetLocalizedString(new Dictionary<string, object>()
        {
            { "count", clientCount}
        });
    }

    public override bool IsTooltipEnabled()
    {
        // The tooltip appears only in OPEN, the same state in which Update shows the number.
        return PlayerStore.Instance.storeState == PlayerStore.StoreState.OPEN;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // CLOSED and MORNING blank the label; any other state leaves the last text in place.
        if (PlayerStore.Instance.storeState == PlayerStore.StoreState.CLOSED || PlayerStore.Instance.storeState == PlayerStore.StoreState.MORNING)
        {
            if (clientCounterTMP != null)
            {
                clientCounterTMP.text = "";
            }
        }
        else if (PlayerStore.Instance.storeState == PlayerStore.StoreState.OPEN)
        {
            if (clientCounterTMP != null)
            {
                clientCounterTMP.text = PlayerStore.Instance.storeClientManager.clientStack.Count.ToString();
            }
        }
    }
}
