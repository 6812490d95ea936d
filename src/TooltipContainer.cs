using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary> Used for UI elements to create tooltips with </summary>
[RequireComponent(typeof(Interactable))]
public class TooltipContainer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    /// <summary> What to tooltip if tooltiping </summary>
    [TextArea]
    public string content;
    private Interactable interactable;
    
    /// <summary> Reference back to owner, if any implemented</summary>
    private TooltipInterface tooltipInterfaceInstance;
    
    /// <summary> Does the tooltip appear or not? </summary>
    private bool showTooltip;
    
    /// <summary>
    /// Static, so pausing blocks new hovers on every container, while a tooltip already showing
    /// stays up.
    /// </summary>
    public static bool isPaused = false;
    
    private void Awake() {
        interactable = GetComponent<Interactable>();
        tooltipInterfaceInstance = GetComponent<TooltipInterface>();
    }
    
    /// <summary> Make the tooltip appear on hover </summary>
    public void OnPointerEnter(PointerEventData eventData) {
        if (isPaused) return;
        // Cinematic mode only blocks when a PlayerStore instance exists.
        if (PlayerStore.IsInstanceExist() && PlayerStore.Instance.cinematicMode) return;
        showTooltip = true;
    }

    /// <summary> Make the tooltip dissapear when the pointer leaves </summary>
    public void OnPointerExit(PointerEventData eventData) {
        showTooltip = false;
        if (TooltipManager._instance != null) TooltipManager._instance.HideTooltip();
    }

    /// <summary> Will update the tooltip every frame. Not the best setup that could be better, check how tooltip manager should be cleaned up</summary>
    void Update()
    {
        // Refreshed every frame while hovered, so text and availability changes show at once.
        if (showTooltip) UpdateTooltip();
    }

    /// <summary> Set the tooltip to the appropriate text, and reposition accordingly </summary>
    public void UpdateTooltip()
    {
        // if no instance attached, we just use the contained text
        if (tooltipInterfaceInstance == null) {
            // if no content, then hide
            if (content == null || string.IsNullOrWhiteSpace(content) || content.Equals("")) {
                // Empty or whitespace-only content hides the tooltip.
                TooltipManager._instance.HideTooltip();
                return;
            }

            // if interactable isn't available, silver out the text and add text to say it's unavailable
            if (!interactable.isAvailable) {
                // Unavailable elements still tooltip, prefixed with a grey italic marker.
                TooltipManager._instance.SetAndShowTooltip("<color=grey><i>*Unavailable*</color> </i>" + content, this);
                return;
            }

            TooltipManager._instance.SetAndShowTooltip(content, this);
            return;
        }
        
        // if get instance, check first if it is enabled
        if (tooltipInterfaceInstance.IsTooltipEnabled()) {
            // With a TooltipInterface on the same object, the content field is ignored.
            TooltipManager._instance.SetAndShowTooltip(tooltipInterfaceInstance.GetTooltip(), this);
        } else { // nah, hide it
            TooltipManager._instance.HideTooltip();
        }
    }

    /// <summary> This will fix tooltip from sticking if the owner shuts off while tooltipping </summary>
    public void OnDisable() {
        showTooltip = false;
        if (TooltipManager._instance != null) TooltipManager._instance.HideTooltip();
    }
}
