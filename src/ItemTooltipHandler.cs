/*
 * Shows a tooltip for the tooltip-providing element under the mouse on each update and hides it
 * when nothing qualifies or while any UI is being dragged. Holding key switches to the element's
 * advanced tooltip text, and the tooltip width depends on the kind of item. In cinematic mode the
 * update returns false straight away, without showing or hiding anything.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemTooltipHandler : EmptyActionHandler
{
    public static ItemTooltipHandler current;
    [SerializeField] public KeyCode key;
    [SerializeField] public Vector2 tooltipTranslation = new Vector3(32, 0);

    public const int BASE_TOOLTIP_CHAR_WIDTH = 60;
    public const float MACHINE_TOOLTIP_WIDTH_MULT = 1.2f;

    /// <summary>
    /// True between a press and a release of key, and selects GetTooltipAdvanced over GetTooltip.
    /// </summary>
    private bool advanced;
    private TooltipListener currentTooltipListener = null;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake()
    {
        current = this;
    }

    public override List<KeyCode> keyListeners => new List<KeyCode> { key };

    protected override void OnEventPress(ISet<KeyCode> keysPressed)
    {
        base.OnEventPress(keysPressed);
        advanced = true;
    }

    protected override void OnEventRelease(ISet<KeyCode> keysReleased)
    {
        base.OnEventRelease(keysReleased);
        advanced = false;
    }

    protected override bool OnEventUpdate()
    {
        if (PlayerStore.Instance.cinematicMode) return false;

        TooltipListener item = RenderHandler.RaycastElement<TooltipListener>(Input.mousePosition);
        // An element that reports no tooltip is treated as nothing hovered, so the tooltip is
        // hidden.
        if (item != null && !item.HasTooltip())
            item = null;

        if (item != null && !UIDragHandler.isDraggingAnyUI)
        {
            int charWidth = BASE_TOOLTIP_CHAR_WIDTH;

            // The first match wins and tags are checked before the type, so a machine tagged as a
            // feed dispenser gets 90.
            if (item is GameItem gi && gi.IsTag("FEED_DISPENSER_TAG"))
            {
                charWidth = 90;
            }
            else if (item is GameItem m && m.IsGameItemType("MACHINE"))
            {
                // 60 × 1.2 gives a width of 72.
                charWidth = (int)(BASE_TOOLTIP_CHAR_WIDTH * MACHINE_TOOLTIP_WIDTH_MULT);
            }
            else if (item is GameItem ge && ge.IsTag("MACHINE_MANUAL_TAG"))
            {
                // 1.6 / 0.8 = 2, so the width is 2 × 60 = 120.
                charWidth = (int)(1.6f / 0.8f * BASE_TOOLTIP_CHAR_WIDTH);
            }

            if (advanced)
                OverlayHandler.current.ShowTooltip(Input.mousePosition, tooltipTranslation, item.GetTooltipAdvanced(), charWidth);
            else
                OverlayHandler.current.ShowTooltip(Input.mousePosition, tooltipTranslation, item.GetTooltip(), charWidth);
        }
        else
        {
            OverlayHandler.current.HideTooltip();
        }

        // Remembered so that OnEventReset hides the tooltip only when one may be showing.
        currentTooltipListener = item;
        return base.OnEventUpdate();
    }

    protected override void OnEventReset()
    {
        if (currentTooltipListener != null)
        {
            OverlayHandler.current.HideTooltip();
        }
        currentTooltipListener = null;
    }
}
