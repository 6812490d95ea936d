/*
 * Gives UI elements selection and hover tracking alongside scene Interactables. Clicking adds the
 * element to RTSController.selectedObjects. The static hover flags, kept apart from Interactable's
 * own, make RTSController.IsDeselectOnClick keep the selection while the pointer is over a UI
 * element.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

public class InteractableUI: MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    private bool isCurrentlySelected;
    public static bool isHoveringInteractable;
    public static InteractableUI currentHoveringInteractable;

    /// <summary>
    /// Explicit interface implementations, so these handlers are reachable only through the event
    /// system interfaces and not as public members.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        OnSelected();
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        InteractableUI.isHoveringInteractable = true;
        InteractableUI.currentHoveringInteractable = this;
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        InteractableUI.isHoveringInteractable = false;
        InteractableUI.currentHoveringInteractable = null;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// No outline is drawn and EmporiumRTSController is not notified on selection, although
    /// OnDeselected does notify it.
    /// </summary>
    public void OnSelected()
    {
        Debug.Log("Selected InteractableUI");
        RTSController.selectedObjects.Add(gameObject);
        isCurrentlySelected = true;
    }

    public void OnDeselected()
    {
        isCurrentlySelected = false;
        RTSController.selectedObjects.Remove(gameObject);
        EmporiumRTSController.Instance.OnDeselected();
    }

    public static void DeselectCurrents()
    {
        RTSController.previousSelectedObjects.Clear();
        // Runs over a copy because each OnDeselected removes the object from selectedObjects. The
        // logic matches Interactable.DeselectCurrents.
        foreach (GameObject currentObject in RTSController.selectedObjects.ToList())
        {
            if (currentObject.TryGetComponent<Interactable>(out Interactable interactable))
            {
                RTSController.previousSelectedObjects.Add(interactable.gameObject);
                interactable.OnDeselected();
            }
            else if (currentObject.TryGetComponent<InteractableUI>(out InteractableUI interactableUI))
            {
                RTSController.previousSelectedObjects.Add(interactableUI.gameObject);
                interactableUI.OnDeselected();
            }
        }
    }
    
}
