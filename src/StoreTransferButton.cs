/*
 * Moves items between the front counter and the back and player inventories when clicked. The
 * direction depends on whether the front window is visible and holds items.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreTransferButton : TooltipInterface, IClickable
{
    public AudioSource audioSource;
    public override string GetTooltip()
    {
        return LocHelper.GetLocalizedUI("inte_transfer");
    }
    public override bool IsTooltipEnabled() { return true; }

    public void OnClick()
    {
        audioSource.Play();
        EmporiumEntry entry = EmporiumEntry.Instance;
        bool fromFront = (entry.frontInvWindow != null && entry.frontInvWindow.IsVisible());

        if (fromFront && entry.frontInvinvElement.childItems.Count != 0)
        {
            // Move any remaining items back to backInvinvElement
            List<GameItem> itemsToMove = new List<GameItem>(entry.frontInvinvElement.childItems);
            // The loop goes over a copy, so it stays valid if accepting an item removes it from
            // childItems.
            foreach (GameItem item in itemsToMove)
            {
                GraphUtils.TryAcceptAll(entry.backInvinvElement, item);
            }
        }
        else
        {
            // Reached when the front window is hidden or empty; the front transfer runs only if it
            // is visible.
            entry.TransferOwnedItemBackToInv();
            if (fromFront) entry.TransferOwnedItemFrontToInv();
        }
        TutorialUIManager.Instance.OnTransferButtonClicked();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
