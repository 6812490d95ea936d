/*
 * Double-click callback that receives Unity EventSystems PointerEventData, like the built-in
 * pointer handlers.
 */
using UnityEngine.EventSystems;

public interface IPointerDoubleClickHandler
{
    void OnPointerDoubleClick(PointerEventData eventData);
}
