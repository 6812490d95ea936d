using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Attached to elements that declared a tooltip.
/// </summary>
public class CustomUITooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string tooltipText;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (CustomUIManager.Instance != null && !string.IsNullOrEmpty(tooltipText))
        {
            // An empty or null tooltipText shows nothing here, but exit and disable still call
            // HideTooltip.
            CustomUIManager.Instance.ShowTooltip(tooltipText, this);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (CustomUIManager.Instance != null)
        {
            // This trigger is passed in so the manager can tell whose tooltip to hide.
            CustomUIManager.Instance.HideTooltip(this);
        }
    }

    private void OnDisable()
    {
        // Element recreation (SetElements) or a window closing under the cursor.
        if (CustomUIManager.Instance != null)
        {
            // This covers a trigger that goes away while hovered and never gets a pointer exit.
            CustomUIManager.Instance.HideTooltip(this);
        }
    }
}
