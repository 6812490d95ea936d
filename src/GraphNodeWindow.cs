/*
 * Storage node shown as a window, exposing its parent items, a single child node and x and y
 * padding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public interface GraphNodeWindow : GraphNodeStorage
{
    List<GameItem> parentItems { get; }
    GraphNodeStorage child { get; }
    int xPadding { get; }
    int yPadding { get; }
}
