/*
 * Shows a panel of promotional barter offers. `Start` collects every direct child of
 * `promotionalSection` that has an `ExchangeElement`. Each `OpenPanel` shows only the elements
 * whose identifiers are in the exchange manager's active promotional barter list. Opening and
 * closing play the paper UI's pickup and drop sounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExchangeUIManager : MonoBehaviour
{
    public GameObject panel;
    public GameObject promotionalSection;
    /// <summary>
    /// Built once in `Start`, so children added to the section later are not included.
    /// </summary>
    private List<ExchangeElement> exchangeElements;


    // Instance accessor
    public static ExchangeUIManager Instance { get; private set; }

    private void Awake()
    {
        // Ensure only one instance exists
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    void Start()
    {
        exchangeElements = new List<ExchangeElement>();
        foreach (Transform promotionalElement in promotionalSection.transform)
        {
            ExchangeElement exchangeElement = promotionalElement.GetComponent<ExchangeElement>();
            if (exchangeElement != null)
            {
                exchangeElements.Add(exchangeElement);
            }
        }
    }

    void Update()
    {
        
    }


    /// <summary>
    /// Each element is hidden first and then re-shown only if its identifier is still active, so
    /// offers that have expired since the last open disappear.
    /// </summary>
    public void OpenPanel(GameItem gameItem)
    {
        PaperUIManager.Instance.audioSourcePickup.Play();
        panel.SetActive(true);
        foreach (ExchangeElement exchangeElement in exchangeElements)
        {
            exchangeElement.gameObject.SetActive(false);
            if (PlayerStore.Instance.exchangeManager.activePromotionalBarterIds.Contains(exchangeElement.identifier))
            {
                exchangeElement.gameObject.SetActive(true);
            }
        }
    }

    public void ClosePanel()
    {
        PaperUIManager.Instance.audioSourceDrop.Play();
        panel.SetActive(false);
    }


}
