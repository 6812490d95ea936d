using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A scroll rect that forwards drags to its parent hierarchy, so dragging over the list drags the
/// tablet panel.
/// </summary>
public class TabletScrollRect : ScrollRect {
  /// <summary>
  /// None of these overrides calls the base ScrollRect, so dragging never scrolls the list. Wheel
  /// scrolling is not overridden and stays with the base class.
  /// </summary>
  public override void OnInitializePotentialDrag(PointerEventData eventData) =>
    Forward(eventData, ExecuteEvents.initializePotentialDrag);

  public override void OnBeginDrag(PointerEventData eventData) => Forward(eventData, ExecuteEvents.beginDragHandler);

  public override void OnDrag(PointerEventData eventData) => Forward(eventData, ExecuteEvents.dragHandler);

  public override void OnEndDrag(PointerEventData eventData) => Forward(eventData, ExecuteEvents.endDragHandler);

  private void Forward<T>(PointerEventData eventData, ExecuteEvents.EventFunction<T> handler)
    where T : IEventSystemHandler {
    // Dispatch starts at the parent so this object's own handlers are not reached again. With no
    // parent the drag is dropped.
    if (transform.parent != null) {
      ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, handler);
    }
  }
}
