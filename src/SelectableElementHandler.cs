/*
 * Tracks the selectable element under the mouse and the one that was pressed, showing hover, press
 * and defocus visuals and toggling selection when a press is released over the same element.
 * Disabled or hidden elements, and anything under the hovered store UI, count as no element. For
 * elements that require a hold, a press starts a timer in unscaled time, each update draws a
 * progress ring, and the release toggles only after holdDuration has passed; leaving the element,
 * or its becoming disabled or hidden, cancels the hold.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SelectableElementHandler : EmptyActionHandler
{
    public static SelectableElementHandler current;
    [SerializeField] public KeyCode key;
    /// <summary>
    /// Refreshed on each update; a press counts only when it lands on the element that the last
    /// update saw under the mouse.
    /// </summary>
    private SelectableElement currentMouseElement = null;
    private SelectableElement currentPressElement = null;

    // — hold timer state —
    private bool holdActive = false;
    /// <summary>
    /// Uses unscaled time, so time scaling does not change how long a hold takes.
    /// </summary>
    private float holdStartTime = 0f;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake()
    {
        current = this;
    }

    public override List<KeyCode> keyListeners => new List<KeyCode> { key };

    protected override void OnEventPress(ISet<KeyCode> keysPressed)
    {
        SelectableElement element = RenderHandler.RaycastElement<SelectableElement>(Input.mousePosition);
        if (element != null)
        {
            if (element.isDisabled || element.isHidden)
                element = null;
        }
        if (StoreUIManager.Instance.hoveringStoreUI)
            element = null;

        // Pressing something not yet seen hovered gives no press visual or hold, but it is still
        // recorded as the pressed element.
        if (element != null && element == currentMouseElement)
        {
            element.Press();
            BeginHoldIfNeeded(element);
        }
        currentPressElement = element;
    }

    protected override void OnEventRelease(ISet<KeyCode> keysPressed)
    {
        if (currentPressElement != null && currentPressElement == currentMouseElement)
        {
            // A hold-required element toggles only if its hold is still active and complete.
            // Example: with holdDuration 1.5, a release at 1.2s does not toggle.
            bool holdWasActive = holdActive && currentPressElement.requiresHold;
            if (!currentPressElement.requiresHold || (holdWasActive && IsHoldComplete(currentPressElement)))
            {
                // toggle selection only when the hold was satisfied (or no hold required)
                if (currentPressElement.isSelected)
                    currentPressElement.Deselect();
                else
                    currentPressElement.Select();
            }
            // selection state is now in place — now reset visuals
            currentMouseElement?.Defocus();
            // Clearing it makes the next update treat the element as newly hovered and apply Hover
            // again.
            currentMouseElement = null;
        }

        // Every release ends any hold in progress, whether or not a toggle happened.
        CancelHold();
        currentPressElement?.Defocus();
        currentPressElement = null;
    }

    private void BeginHoldIfNeeded(SelectableElement element)
    {
        if (element != null && element.requiresHold)
        {
            holdActive = true;
            holdStartTime = Time.unscaledTime;
            CustomUIManager.Instance?.ShowHoldRing(0f);
        }
        else
        {
            holdActive = false;
        }
    }

    private bool IsHoldComplete(SelectableElement element)
    {
        // Example: a hold started at 10.0 with duration 1.5 is complete at 11.6, because 1.6 ≥
        // 1.5.
        return Time.unscaledTime - holdStartTime >= element.holdDuration;
    }

    private void UpdateHold()
    {
        if (!holdActive) return;

        // The hold is dropped as soon as the mouse leaves the pressed element or that element
        // becomes disabled or hidden.
        if (currentPressElement == null || currentPressElement != currentMouseElement
            || currentPressElement.isDisabled || currentPressElement.isHidden)
        {
            CancelHold();
            return;
        }

        // Elapsed time over duration, clamped to 0–1: with duration 2 and 0.5 s held, the ring
        // shows 0.25, and anything past 2 s shows 1.
        float progress = Mathf.Clamp01((Time.unscaledTime - holdStartTime) / currentPressElement.holdDuration);
        CustomUIManager.Instance?.ShowHoldRing(progress);
    }

    private void CancelHold()
    {
        if (!holdActive) return;
        holdActive = false;
        CustomUIManager.Instance?.HideHoldRing();
    }

    protected override bool OnEventUpdate()
    {
        SelectableElement element = RenderHandler.RaycastElement<SelectableElement>(Input.mousePosition);
        if (element != null)
        {
            if (element.isDisabled || element.isHidden)
                element = null;
        }
        if (StoreUIManager.Instance.hoveringStoreUI)
            element = null;

        // Visuals change only when the hovered element changes; coming back onto the pressed
        // element shows Press again, and any other element shows Hover.
        if (element != currentMouseElement)
        {
            if (currentMouseElement != null)
            {
                currentMouseElement.Defocus();
            }
            if (element != null)
            {
                if (currentPressElement == element)
                {
                    element.Press();
                }
                else
                {
                    element.Hover();
                }
            }
        }

        currentMouseElement = element;

        UpdateHold();

        return base.OnEventUpdate();
    }

    protected override void OnEventReset()
    {
        // Defocuses both tracked elements, forgets them and cancels any hold, so no visual state
        // is left behind.
        currentMouseElement?.Defocus();
        currentPressElement?.Defocus();
        currentMouseElement = null;
        currentPressElement = null;
        CancelHold();
    }
}
