/*
 * Turns pointer events on an outlined scene object into selection, click, double-click and
 * press-and-hold actions. Controllable objects are added to RTSController.selectedObjects and
 * outlined in the selection colour. Other objects send the click to an IClickable on the same
 * object, or first require a timed hold when an IHoldClickable asks for one. The hold is started
 * on pointer down, its ring is updated every frame in Update, and it is settled on pointer up.
 * Static hover fields tell RTSController whether a left click should clear the current selection.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EPOOutline.Outlinable))]
public class Interactable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    private EPOOutline.Outlinable outlinable;
    public bool doNotOutline = false;
    public bool isControlable=true;
    public bool isAvailable=true;
    private bool isCurrentlySelected;
    public static bool isPaused = false;

    /// <summary>
    /// State for the click-counting double-click detector: the click count, the time of the first
    /// click, and the window in seconds.
    /// </summary>
    private float clicked = 0;
    private float clicktime = 0;
    private float clickdelay = 0.5f;
    /// <summary>
    /// This default is overwritten each time a hold starts, so it only matters before the first
    /// hold.
    /// </summary>
    private float holdDuration = 1.25f;

    bool holdActive;
    float holdStartTime;
    bool isPointerOver;

    private static Color HOVER_COLOR = new Color32(225, 209, 156, 255);
    private static Color SELECT_COLOR = Color.green;
    private static Color UNAVAILABLE_COLOR = Color.red;
    private static Color OUT_OF_RANGE_COLOR = Color.gray;

    public static bool isHoveringInteractable=false;
    public static Interactable currentHoveringInteractable;
    public void Awake()
    {
        outlinable = GetComponent<EPOOutline.Outlinable>();
        outlinable.OutlineParameters.BlurShift = 0f;
        outlinable.OutlineParameters.DilateShift = 1f;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        DetectDoubleClick();
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        HandleClick();
    }
    /// <summary>
    /// Controllable objects are only ever selected and never reach OnClick. Unavailable ones ignore
    /// the press. Passing false to OnSelected keeps the rest of the selection, so clearing it is
    /// left to RTSController.
    /// </summary>
    public void HandleClick()
    {
        if (isPaused)
        {
            return;
        }
        if (isControlable)
        {
            if (isAvailable)
            {
                OnSelected(false);
            }
            return;
        }
        if (!isAvailable)
        {
            return;
        }
        if (TryBeginHold())
        {
            return;
        }
        OnClick();
    }

    private bool TryBeginHold()
    {
        if (!gameObject.TryGetComponent<IHoldClickable>(out var holdClickable))
        {
            return false;
        }
        if (!holdClickable.ShouldRequireHold())
        {
            return false;
        }
        holdActive = true;
        holdStartTime = Time.unscaledTime;
        // A hold length of zero or less on the component falls back to 1.25 seconds.
        holdDuration = holdClickable.HoldDuration > 0f ? holdClickable.HoldDuration : 1.25f;
        // The press itself happened over this object, so the pointer is counted as inside until
        // OnPointerExit says otherwise.
        isPointerOver = true;
        CustomUIManager.Instance?.ShowHoldRing(0f);
        return true;
    }

    private void CancelHold()
    {
        if (!holdActive)
        {
            return;
        }
        holdActive = false;
        CustomUIManager.Instance?.HideHoldRing();
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!holdActive)
        {
            return;
        }
        // Elapsed time uses unscaled time, so holds still complete while the time scale is zero.
        // Example: with a 1.25 s hold, releasing at 1.0 s hides the ring and does not click.
        bool success = Time.unscaledTime - holdStartTime >= holdDuration;
        CancelHold();
        if (success && isPointerOver && isAvailable && !isPaused)
        {
            OnClick();
        }
    }
    /// <summary>
    /// A controllable object is deselected even when it is unavailable. Only the IDoubleClickable
    /// dispatch is gated by availability.
    /// </summary>
    public void OnDoubleClick()
    {
        if (isControlable)
        {
            OnDeselected();
        }
        if (!isAvailable)
        {
            return;
        }
        if (gameObject.TryGetComponent<IDoubleClickable>(out IDoubleClickable component))
        {
            component.OnDoubleClick();
        }
    }
    public void OnClick()
    {
        if (gameObject.TryGetComponent<IClickable>(out IClickable component))
        {
            component.OnClick();
        }
    }

    public void DetectDoubleClick(PointerEventData eventData)
    {
        // Depends on the event system's own click count, not on the timer fields used by the
        // parameterless overload.
        if (eventData.clickCount == 2)
        {
            OnDoubleClick();
        }
    }

    /// <summary>
    /// The first click starts the window. A second click within 0.5 s fires and resets. Example:
    /// clicks at 0 s and 0.7 s leave the count at 2, and a third at 0.9 s pushes it past 2, which
    /// resets it. A second click at 1.2 s also resets, because more than 1 s has passed, so that
    /// click does not start a new pair.
    /// </summary>
    public void DetectDoubleClick()
    {
        clicked++;
        if (clicked == 1) clicktime = Time.time;

        if (clicked > 1 && Time.time - clicktime < clickdelay)
        {
            clicked = 0;
            clicktime = 0;

            OnDoubleClick();
        }
        else if (clicked > 2 || Time.time - clicktime > 1) clicked = 0;
    }

    public static void DeselectCurrents()
    {
        RTSController.previousSelectedObjects.Clear();
        // The loop runs over a copy because OnDeselected removes entries from selectedObjects, and
        // changing a List while a foreach runs over it throws. Every deselected object is recorded
        // in previousSelectedObjects, which is cleared first.
        foreach (GameObject currentObject in RTSController.selectedObjects.ToList())
        {
            if (currentObject.TryGetComponent<Interactable>(out Interactable interactable))
            {
                RTSController.previousSelectedObjects.Add(interactable.gameObject);
                interactable.OnDeselected();
            }
            else if(currentObject.TryGetComponent<InteractableUI>(out InteractableUI interactableUI))
            {
                RTSController.previousSelectedObjects.Add(interactableUI.gameObject);
                interactableUI.OnDeselected();
            }
        }
    }

    public void OnSelected(bool emptyBefore = false)
    {
        if (emptyBefore) DeselectCurrents();
        RTSController.selectedObjects.Add(gameObject);
        isCurrentlySelected = true;
        // No outline is drawn for doNotOutline objects or in cinematic mode, but the object is
        // still added to the selection.
        if (!doNotOutline && !PlayerStore.Instance.cinematicMode)
        {
            outlinable.enabled = true;
            outlinable.OutlineParameters.Color = SELECT_COLOR;
        }
        EmporiumRTSController.Instance.OnSelected();
    }

    /// <summary>
    /// Unlike the instance overload, this one ignores doNotOutline and cinematic mode and does not
    /// notify EmporiumRTSController.
    /// </summary>
    public static void OnSelected(GameObject targetGameObject)
    {
        if (targetGameObject.TryGetComponent<Interactable>(out Interactable interactable))
        {
            RTSController.selectedObjects.Add(targetGameObject);
            interactable.isCurrentlySelected = true;
            interactable.outlinable.enabled = true;
            interactable.outlinable.OutlineParameters.Color = SELECT_COLOR;
        }
    }

    public void OnDeselected()
    {
        if(!doNotOutline && !PlayerStore.Instance.cinematicMode) outlinable.enabled = false;
        isCurrentlySelected = false;
        RTSController.selectedObjects.Remove(this.gameObject);
        EmporiumRTSController.Instance.OnDeselected();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isPaused)
        {
            return;
        }
        // Selected objects keep their selection outline on hover. Otherwise the outline shows red
        // for unavailable objects and the hover colour for available ones. While paused, nothing
        // is recorded, including the static hover flags.
        if (!isCurrentlySelected && !doNotOutline && PlayerStore.IsInstanceExist() && !PlayerStore.Instance.cinematicMode)
        {
            outlinable.enabled = true;
            if (!isAvailable)
            {
                outlinable.OutlineParameters.Color = UNAVAILABLE_COLOR;
            }
            else
            {
                outlinable.OutlineParameters.Color = HOVER_COLOR;
            }
        }
            
        isHoveringInteractable = true;
        currentHoveringInteractable = this;
        isPointerOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Unlike OnPointerEnter, this is not skipped while paused, so leaving always clears the
        // hover flags and the pointer-over state.
        if (!isCurrentlySelected && !doNotOutline && PlayerStore.IsInstanceExist() && !PlayerStore.Instance.cinematicMode) outlinable.enabled = false;
        isHoveringInteractable = false;
        currentHoveringInteractable = null;
        isPointerOver = false;
    }

    void Start()
    {
        // Awake has already cached the component, so the outline starts hidden until the pointer
        // enters or the object is selected.
        if (outlinable != null) outlinable.enabled = false;
    }

    void Update()
    {
        UpdateHold();
    }

    private void UpdateHold()
    {
        if (!holdActive)
        {
            return;
        }
        // Leaving the object, pausing, or the object becoming unavailable aborts the hold, so a
        // later pointer up cannot click.
        if (!isPointerOver || isPaused || !isAvailable)
        {
            CancelHold();
            return;
        }
        // Example: 0.5 s into a 1.25 s hold gives a ring progress of 0.4.
        float progress = Mathf.Clamp01((Time.unscaledTime - holdStartTime) / holdDuration);
        CustomUIManager.Instance?.ShowHoldRing(progress);
    }

    private void OnDisable()
    {
        // Hides the hold ring if the object is disabled in the middle of a hold.
        CancelHold();
    }
    public static void TryDeselectObject(GameObject currentObject)
    {
        if (currentObject.TryGetComponent<Interactable>(out Interactable interactable))
        {
            interactable.OnDeselected();
        }
    }
}
