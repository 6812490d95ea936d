/*
 * Keeps this object's world position steady while the magnifying glass UI is being dragged, by
 * undoing its parent's movement each frame.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using System.Collections.Generic;

public class CounterMoveChild : MonoBehaviour
{
    private Vector3 lastParentPosition;
    [SerializeField] private float movementMultiplier = 1f;

    void Start()
    {
        if (transform.parent != null)
            lastParentPosition = transform.parent.position;
    }

    /// <summary>
    /// LateUpdate runs after the frame's Update calls, so the parent's movement for this frame has
    /// already happened.
    /// </summary>
    void LateUpdate()
    {
        if (transform.parent != null)
        {
            if (UIDragHandler.isDraggingAnyUI && UIDragHandler.draggingID == "magnifyingGlass")
            {
                Vector3 parentMovementThisFrame = transform.parent.position - lastParentPosition;
                // With movementMultiplier at 1 the child cancels the parent's shift fully; at 0.5
                // it still moves half as far as the parent.
                transform.position -= parentMovementThisFrame * movementMultiplier;
            }
            // Updated every frame, dragged or not, so movement made outside a drag is never undone
            // later.
            lastParentPosition = transform.parent.position;
        }
    }
    /// <summary>
    /// Raycasts all UI under the mouse and returns true if any hit carries a MagnifyingGlassMono
    /// component.
    /// </summary>
    bool IsAnyGraphicRaycastTargetMagnifyingGlass() {
        PointerEventData pointerData = new PointerEventData(EventSystem.current) {
            position = Input.mousePosition
        };

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);

        foreach (RaycastResult result in results) {
            if (result.gameObject.GetComponent<MagnifyingGlassMono>() != null)
                return true;
        }

        return false;
    }
}
