/*
 * Runs a callback when a dialog bubble gets a left click. Attach installs the handler on a
 * GameObject, or reuses one already there, and the EventSystem then calls OnPointerClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class DialogBubbleClickAdvance : MonoBehaviour, IPointerClickHandler
{
    public Action onClick;

    public static DialogBubbleClickAdvance Attach(GameObject target, Action onClick)
    {
        if (target == null)
        {
            return null;
        }

        // Reusing an existing handler means repeated Attach calls replace onClick instead of
        // stacking components.
        var handler = target.GetComponent<DialogBubbleClickAdvance>();
        if (handler == null)
        {
            handler = target.AddComponent<DialogBubbleClickAdvance>();
        }

        handler.onClick = onClick;
        return handler;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        // Clicks are ignored while ItemSelectHandler.current reports IsEquipped.
        if (ItemSelectHandler.current != null && ItemSelectHandler.current.IsEquipped)
        {
            return;
        }

        onClick?.Invoke();
    }
}
