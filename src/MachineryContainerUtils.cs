using System;
using System.Collections.Generic;

/// <summary>
/// Helpers for building hierarchical machinery UI.
/// </summary>
public static class MachineryContainerUtils {
    /// <summary>collect every GraphNodeStorage inside an element (transitively through containers)</summary>
    public static void Collect(PixelElement element, List<GraphNodeStorage> list) {
        // An element that is itself a storage is added as a whole and not searched further.
        if(element == null) return;
        if(element is GraphNodeStorage node) {
            list.Add(node);
        } else if(element is MachineryContainer container) {
            container.CollectStorage(list);
        }
    }

    /// <summary>collect every GraphNodeStorage inside an element (transitively through containers)</summary>
    public static List<GraphNodeStorage> Collect(PixelElement element) {
        List<GraphNodeStorage> list = new List<GraphNodeStorage>();
        Collect(element, list);
        return list;
    }

    /// <summary>
    /// collect the storages that are active right now. tabs show a single page, so storages hidden
    /// inside non-selected pages are skipped until the user switches to that page
    /// </summary>
    public static void CollectSelectedTabStorage(PixelElement element, List<GraphNodeStorage> list) {
        if(element == null) return;
        // Panels, intakes and stacks are walked, and a tabs element contributes only its selected
        // page. Any other element adds nothing here.
        if(element is MachineryTabs tabs) {
            Collect(tabs.GetPage(tabs.selected), list);
        } else if(element is MachineryPanel panel) {
            CollectSelectedTabStorage(panel.content, list);
        } else if(element is MachineryIntake intake) {
            CollectSelectedTabStorage(intake.content, list);
        } else if(element is MachineryStack stack) {
            foreach(PixelElement child in stack.elements) CollectSelectedTabStorage(child, list);
        }
    }

    /// <summary>assign an owner to an element if it is a container</summary>
    public static void SetOwner(PixelElement element, MachineryStorageOwner owner) {
        if(element is MachineryContainer container) container.owner = owner;
    }

    /// <summary>
    /// relink an owner to its content: remove the owner from storages it no longer
    /// references and add it to newly referenced ones
    /// </summary>
    public static void Relink(MachineryStorageOwner owner, List<GraphNodeStorage> previous, List<GraphNodeStorage> current) {
        // Storages present in both lists are left alone, so a storage still referenced is never
        // removed and re-added. Removals run before additions, and the results of AddParent and
        // RemoveParent are not checked.
        foreach(GraphNodeStorage storage in previous)
            if(!current.Contains(storage)) storage.RemoveParent(owner);
        foreach(GraphNodeStorage storage in current)
            if(!previous.Contains(storage)) storage.AddParent(owner);
    }

    /// <summary>whether an element is hidden and should take up no space in layout</summary>
    public static bool IsHidden(PixelElement element) {
        // A null element counts as hidden.
        if(element == null) return true;
        // buttons expose a runtime isHidden flag that their container respects
        if(element is SelectableElement selectable && selectable.isHidden) return true;
        if(element is ButtonElement button && button.isHidden) return true;
        if(element.handler != null && !element.handler.gameObject.activeSelf) return true;
        return false;
    }

    /// <summary>re-lay out an element after its state changes (e.g. a button showing/hiding)</summary>
    public static void Refresh(PixelElement element) {
        // Only containers and widgets are re-validated; other elements keep their current layout.
        if(element is MachineryContainer || element is MachineryWidget) element.Validate();
    }

    /// <summary>propagate a size change from an element to any container that owns it</summary>
    public static void NotifySizeChanged(PixelElement element) {
        if(element == null) return;
        // The search starts at the handler's parent so the element is not picked as its own
        // container.
        element.handler?.parent?.FindParentElement<GraphNodeStorage>()?.Validate();
    }

    /// <summary>resize an element if it supports explicit sizing</summary>
    public static void TryResize(PixelElement element, int width, int height) {
        if(element is MachineryContainer || element is MachineryWidget) element.ResizePixels(width, height);
    }
}
