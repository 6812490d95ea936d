/*
 * Counter scale used as a negotiation tool. UpdateScaleDisplay sums the weights of the items in
 * EmporiumEntry's back inventory and prints the total in kilograms, and clicking with exactly one
 * item there reveals the weight feature of the item being negotiated.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class StoreScale : NegociationElement, IClickable
{
    public TextMeshProUGUI weightTMP;

    public static StoreScale Instance { get; private set; }

    void Awake()
    {
        //If there is an instance, and it's not me, delete myself
        if (Instance != null && Instance != this)
        {
            // Removes only this component, leaving the GameObject.
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UpdateScaleDisplay()
    {
        var innerItemsCount = EmporiumEntry.Instance.backInvinvElement.childItems.Count;

        if (innerItemsCount == 0)
        {
            weightTMP.text = "0.00 kg";
            return;
        }
        int sum = 0;

        foreach (GameItem item in EmporiumEntry.Instance.backInvinvElement.childItems)
        {
            // The conversion below treats these weights as grams.
            sum = sum + GeneralHelper.GetWeight(item);
        }

        weightTMP.text = ConvertGramToKilo(sum);
    }

    public static string ConvertGramToKilo(int value)
    {
        double kilograms = value / 1000.0;
        // Example: 1250 g gives 1.25 and prints "1.25 kg"; the format follows the current culture,
        // so the decimal separator may be a comma.
        return string.Format("{0:F2} kg", kilograms);
    }

    public override string GetNegociationToolID()
    {
        return "NEGO_TOOL_SCALE";
    }

    public override bool IsNegociationTool()
    {
        return true;
    }

    public override List<NegociationData> GetNegociationData()
    {
        return null;
    }

    public void OnClick()
    {
        Debug.Log("Scale Clicked");

        var innerItemsCount = EmporiumEntry.Instance.backInvinvElement.childItems.Count;

        // With zero or several items, a click only logs.
        if (innerItemsCount == 1)
        {
            // The lookup is repeated to call DiscoverFeature; a missing weight feature leaves the
            // item untouched.
            if (PlayerStore.Instance.currentNegociatedItem.FindItemFeatureByCategory("weight") != null)
            {
                PlayerStore.Instance.currentNegociatedItem.FindItemFeatureByCategory("weight").DiscoverFeature();
            }
        }
    }
}
