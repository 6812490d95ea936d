using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>Pointer enter/exit feeder for the static window script, which cannot receive pointer events.</summary>
public class TransitHoverRelay : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Action<bool> onHover;

    public void OnPointerEnter(PointerEventData eventData) { onHover?.Invoke(true); }
    public void OnPointerExit(PointerEventData eventData) { onHover?.Invoke(false); }

    /// <summary>
    /// Reports an exit when disabled, so the hover border cannot stay lit after the window hides.
    /// </summary>
    private void OnDisable() { onHover?.Invoke(false); }
}
