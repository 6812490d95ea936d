/*
 * Holds one list of callbacks for each pointer and selection event, which widgets fill by adding
 * delegates, as MachineryTabs does on each tab plate. Each callback receives the Unity event data
 * and returns a bool.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// Stuff to implement when being used
/// </summary>
public class MultiEventHandler
{
    /// <summary>
    /// Pointer callbacks take PointerEventData; several handlers may be registered on the same
    /// event by adding to its list.
    /// </summary>
    public List<Func<PointerEventData, bool>> mousePotentialDragFunc = new List<Func<PointerEventData, bool>>();
    public List<Func<PointerEventData, bool>> mouseBeginDragFunc = new List<Func<PointerEventData, bool>>();
    public List<Func<PointerEventData, bool>> mouseDragFunc = new List<Func<PointerEventData, bool>>();
    public List<Func<PointerEventData, bool>> mouseDropFunc = new List<Func<PointerEventData, bool>>();
    public List<Func<PointerEventData, bool>> mouseEndDragFunc = new List<Func<PointerEventData, bool>>();
    public List<Func<PointerEventData, bool>> mouseClickFunc = new List<Func<PointerEventData, bool>>();
    public List<Func<PointerEventData, bool>> mouseUpFunc = new List<Func<PointerEventData, bool>>();
    public List<Func<PointerEventData, bool>> mouseDownFunc = new List<Func<PointerEventData, bool>>();
    public List<Func<PointerEventData, bool>> mouseMoveFunc = new List<Func<PointerEventData, bool>>();
    public List<Func<PointerEventData, bool>> mouseEnterFunc = new List<Func<PointerEventData, bool>>();
    public List<Func<PointerEventData, bool>> mouseExitFunc = new List<Func<PointerEventData, bool>>();
    public List<Func<PointerEventData, bool>> mouseScrollFunc = new List<Func<PointerEventData, bool>>();
    public List<Func<PointerEventData, bool>> mouseDoubleClickFunc = new List<Func<PointerEventData, bool>>();
    /// <summary>
    /// Selection callbacks take the more general BaseEventData, since selection events carry no
    /// pointer position.
    /// </summary>
    public List<Func<BaseEventData, bool>> selectFunc = new List<Func<BaseEventData, bool>>();
    public List<Func<BaseEventData, bool>> deselectFunc = new List<Func<BaseEventData, bool>>();
    public List<Func<BaseEventData, bool>> updateSelectedFunc = new List<Func<BaseEventData, bool>>();
}
