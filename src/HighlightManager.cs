/*
 * Keeps at most one slot highlighted: Try hides the nodes it lit last time, then asks the slot's
 * inventory to highlight the slot and stores the returned nodes so that Clear can hide their
 * images.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class HighlightManager {
    private List<TreeNodeRender> highlightedThisNodes = new();
    public void Try(SlotMarker slot, RenderHandler.BackgroundColor color) {
        Clear();
        // A null slot, inventory or grid shape leaves nothing highlighted, because Clear has
        // already run.
        if (slot?.inventory == null) return;
        if (slot?.itemGridShape == null) return;
        var list = slot.inventory.HighlightSlot(slot, color);
        if (list != null) highlightedThisNodes.AddRange(list);
    }

    public void Clear() {
        foreach (var node in highlightedThisNodes) {
            if (node != null && node.image != null) node.image.enabled = false;
        }
        highlightedThisNodes.Clear();
    }
}
