/*
 * Implements a tab widget that shows one page at a time and lays its tab strip and pages out in
 * fixed pixel units. AddTab and Attach build a plate and label per tab and wire pointer handlers
 * that select, rename or highlight it. Select and RefreshTabs keep the selected index, hover
 * index, colours and page visibility in step. Validate measures captions and pages, sizes the
 * widget, then places every node. The static drag-hover helpers raycast the screen for a tab so a
 * drag can highlight it and look up its page's inventory.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A tab widget: a row of labelled tabs over a stacked page area. One page is shown at a time.
/// The owner needs a reference to this widget and to the tabs themselves to call SetCaption
/// or GetPage. For collection purposes the inventories of all pages are considered storage.
/// </summary>
public class MachineryTabs : PixelElement, MachineryContainer
{
    /// <summary>
    /// Reports a fixed size to containers, yet ResizePixels still records a requested size that
    /// Validate treats as a lower bound.
    /// </summary>
    public bool canResize => false;

    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }

    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner { get; private set; }

    MachineryStorageOwner _owner;
    public MachineryStorageOwner owner
    {
        get => _owner;
        // Passing the owner down to every page lets storage inside pages be tied to the same
        // owner; pages added later get it in AddTab.
        set
        {
            _owner = value;
            foreach (Tab t in tabs) MachineryContainerUtils.SetOwner(t.page, value);
        }
    }

    public System.Action<int> onChanged;
    public int count => tabs.Count;
    /// <summary>
    /// Starts at -1 with no tabs; AddTab moves it to 0 on the first tab and Detach can return it to
    /// -1.
    /// </summary>
    public int selected { get; private set; } = -1;
    /// <summary>
    /// Index of the tab drawn with the hover text colour, or -1; set both by pointer enter/exit and
    /// by the static drag-hover helpers.
    /// </summary>
    int hovered = -1;
    public System.Action<int> onRenameRequest;

    class Tab
    {
        public string caption;
        public PixelElement page;
        public TreeNodeRender plate;
        public TreeNodeRender text;
        public int width;
    }

    readonly List<Tab> tabs = new List<Tab>();
    readonly TreeNodeRender strip;
    readonly TreeNodeRender underline;

    int requestedWidth, requestedHeight;
    /// <summary>
    /// Only one widget at a time carries a drag highlight, so UpdateDragHover can clear the
    /// previous widget when the cursor moves to another.
    /// </summary>
    static MachineryTabs dragHoverTabs;

    public MachineryTabs()
    {
        handler = TreeNodeRender.Instantiate(this, "MachineryTabs");
        strip = TreeNodeRender.Instantiate().SetParent(handler);
        underline = TreeNodeRender.Instantiate().SetParent(handler);
        inner = TreeNodeRender.Instantiate().SetParent(handler);
        // The strip and inner nodes serve only as layout parents, so their images are turned off.
        strip.image.enabled = false;
        inner.image.enabled = false;
        MachineryStyle.SetFlat(underline, MachineryStyle.TAB_UNDERLINE);
        underline.image.raycastTarget = false;
        // Gives an empty widget a size at once: with no tabs the caption width is 4 + 4 = 8 and
        // the height is 14 + 0 = 14.
        Validate();
    }

    /// <summary>Appends a tab and returns its index.</summary>
    public int AddTab(string caption, PixelElement page)
    {
        Tab t = new Tab();
        t.caption = caption;
        t.page = page;
        t.plate = TreeNodeRender.Instantiate().SetParent(strip);
        t.text = TreeNodeRender.InstantiateText().SetParent(strip);
        MachineryStyle.SetSliced(t.plate, MachineryStyle.TabPlate, MachineryStyle.TAB_PLATE);
        MachineryStyle.InitText(t.text, 6, MachineryStyle.TAB_TEXT,
            HorizontalAlignmentOptions.Center, true);
        t.text.text.text = caption ?? "";
        // The handlers below look up the tab's current position in the list each time they run.
        int index = tabs.Count;
        t.plate.InitEventHandler();
        t.plate.eventHandler.mouseClickFunc.Add(delegate (PointerEventData r)
        {
            // If the tab has since been removed, IndexOf gives -1 and Select ignores it.
            Select(tabs.IndexOf(t), true);
            return true;
        });
        t.plate.eventHandler.mouseDownFunc.Add(delegate (PointerEventData r)
        {
            PixelWindow win = handler.FindParentWindow();
            if (win != null) win.ToFront(false);
            return true;
        });
        t.plate.eventHandler.mouseDoubleClickFunc.Add(delegate (PointerEventData r)
        {
            int current = tabs.IndexOf(t);
            // A rename is requested only by double-clicking the tab that is already selected.
            if (onRenameRequest != null && current >= 0 && current == selected)
                onRenameRequest(current);
            return true;
        });
        t.plate.eventHandler.mouseEnterFunc.Add(delegate (PointerEventData r)
        {
            hovered = tabs.IndexOf(t);
            RefreshTabs();
            return true;
        });
        t.plate.eventHandler.mouseExitFunc.Add(delegate (PointerEventData r)
        {
            if (hovered == tabs.IndexOf(t)) hovered = -1;
            RefreshTabs();
            return true;
        });
        tabs.Add(t);
        // A tab may have no page; only a real page is reparented, placed at the origin and given
        // the owner.
        if (page != null)
        {
            page.SetRenderingParent(this);
            page.handler.rectTransform.anchoredPosition = Vector2.zero;
            MachineryContainerUtils.SetOwner(page, owner);
        }
        // Relinking after the list changes lets the owner pick up the new page's storage.
        if (owner != null) owner.RelinkStorage();
        // The first tab is selected without notifying, so onChanged does not fire while tabs are
        // being built.
        if (selected < 0) Select(0);
        else RefreshTabs();
        Validate();
        return index;
    }

    public PixelElement GetPage(int index)
    {
        return index >= 0 && index < tabs.Count ? tabs[index].page : null;
    }

    public string GetCaption(int index)
    {
        return index >= 0 && index < tabs.Count ? tabs[index].caption : null;
    }

    /// <summary>
    /// Raycasts the machinery UI for a tab strip tile (or its label) at a screen position
    /// and returns the inventory of that tab's page. ignoreNode, and any node whose parent
    /// element is ignoreElement, are skipped.
    /// </summary>
    public static GameInventory FindDropInventoryAt(Vector2 screenPosition,
        TreeNodeRender ignoreNode = null, PixelElement ignoreElement = null)
    {
        if (!FindTabAt(screenPosition, ignoreNode, ignoreElement, out MachineryTabs tabs, out int index))
            return null;
        return tabs.GetTabInventory(index);
    }

    /// <summary>
    /// Finds the tab strip tile (or its label) under a screen position.
    /// </summary>
    static bool FindTabAt(Vector2 screenPosition, TreeNodeRender ignoreNode,
        PixelElement ignoreElement, out MachineryTabs tabs, out int index)
    {
        tabs = null;
        index = -1;
        PointerEventData ped = new PointerEventData(EventSystem.current) { position = screenPosition };
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(ped, results);
        foreach (RaycastResult r in results)
        {
            TreeNodeRender node = r.gameObject.GetComponent<TreeNodeRender>();
            if (node == null || node == ignoreNode) continue;
            if (ignoreElement != null && node.FindParentElement() == ignoreElement) continue;
            tabs = node.FindParentElement<MachineryTabs>();
            // The index is found only when the hit is a tab's plate or label, so a hit elsewhere
            // inside a tab widget leaves tabs set and index at -1.
            if (tabs != null) index = tabs.tabs.FindIndex(delegate (Tab t) { return t.plate == node || t.text == node; });
            // The first hit carrying a TreeNodeRender that is not ignored decides the result; hits
            // without one are skipped.
            return index >= 0;
        }
        return false;
    }

    /// <summary>
    /// Called continuously during a drag to track which tab is under the cursor, highlighting it.
    /// </summary>
    public static void UpdateDragHover(Vector2 screenPosition,
        TreeNodeRender ignoreNode = null, PixelElement ignoreElement = null)
    {
        FindTabAt(screenPosition, ignoreNode, ignoreElement, out MachineryTabs tabs, out int index);
        // Moving off one widget onto another, or onto nothing, clears the highlight left on the
        // old one.
        if (dragHoverTabs != null && dragHoverTabs != tabs)
            ClearDragHover();
        if (tabs == null) return;
        dragHoverTabs = tabs;
        // When the cursor is over the widget but not on a tab, index is -1, which clears that
        // widget's hover highlight.
        if (tabs.hovered == index) return;
        tabs.hovered = index;
        tabs.RefreshTabs();
    }

    /// <summary>Clears the drag hover highlight.</summary>
    public static void ClearDragHover()
    {
        MachineryTabs tabs = dragHoverTabs;
        dragHoverTabs = null;
        if (tabs == null || tabs.handler == null) return;
        tabs.hovered = -1;
        tabs.RefreshTabs();
    }

    public GameInventory GetTabInventory(TreeNodeRender node)
    {
        return GetTabInventory(tabs.FindIndex(delegate (Tab t)
        {
            return t.plate == node || t.text == node;
        }));
    }

    public GameInventory GetTabInventory(int index)
    {
        if (index < 0 || index >= tabs.Count) return null;
        Tab t = tabs[index];
        MachineryIntake intake = t.page as MachineryIntake;
        // An intake page yields its content; any other page counts only if it is itself a
        // GameInventory, otherwise null comes back.
        return (intake != null ? intake.content : t.page) as GameInventory;
    }

    public MachineryTabs SetCaption(int index, string caption)
    {
        if (index < 0 || index >= tabs.Count) return this;
        tabs[index].caption = caption;
        tabs[index].text.text.text = caption ?? "";
        Validate();
        return this;
    }

    public MachineryTabs Select(int index, bool notify = false)
    {
        if (index < 0 || index >= tabs.Count) return this;
        bool changed = index != selected;
        selected = index;
        RefreshTabs();
        // Sound and onChanged happen only when both the index changed and notify is set; clicks
        // pass notify, AddTab does not.
        if (changed & notify)
        {
            if (!string.IsNullOrEmpty("interface_click")) AudioManager.Instance.Play("interface_click");
            if (onChanged != null) onChanged(index);
        }
        return this;
    }

    void RefreshTabs()
    {
        for (int i = 0; i < tabs.Count; i++)
        {
            bool act = i == selected;
            Color col = MachineryStyle.TAB_PLATE;
            // The selected plate is drawn at alpha 0.3 and the others at 0.15.
            col.a = act ? 0.3f : 0.15f;
            tabs[i].plate.image.color = col;
            bool canRename = act && onRenameRequest != null;
            bool dragging = (ItemMultiSelectHandler.current != null && ItemMultiSelectHandler.current.IsGroupDragging)
                || (ItemMouseDragHandler.current != null && ItemMouseDragHandler.current.IsDraggingItem);
            // The hover colour appears only where hovering means something: renaming the active
            // tab, or dropping on a tab during an item drag.
            bool hover = i == hovered && (canRename || dragging);
            tabs[i].text.text.color = hover ? MachineryStyle.TAB_TEXT_HOVER : (act ? MachineryStyle.TAB_TEXT_ACTIVE : MachineryStyle.TAB_TEXT);
            // Only the selected page stays active; every other page is hidden.
            if (tabs[i].page != null) tabs[i].page.handler.gameObject.SetActive(act);
        }
    }

    public bool Attach(PixelElement element)
    {
        AddTab(null, element);
        return true;
    }

    public bool Detach(PixelElement element)
    {
        int index = tabs.FindIndex(delegate (Tab t) { return t.page == element; });
        if (index < 0) return false;
        Tab t = tabs[index];
        if (t.page != null) t.page.RemoveRenderingParent(this);
        t.plate.RemoveParent();
        t.text.RemoveParent();
        tabs.RemoveAt(index);
        // selected keeps its index unless it fell off the end, so the tab that slides into that
        // slot becomes the one shown; removing the last tab leaves -1.
        if (selected >= tabs.Count) selected = tabs.Count - 1;
        if (owner != null) owner.RelinkStorage();
        RefreshTabs();
        Validate();
        return true;
    }

    public void CollectStorage(List<GraphNodeStorage> list)
    {
        foreach (Tab t in tabs)
            MachineryContainerUtils.Collect(t.page, list);
    }

    bool validateLock;

    public void Validate()
    {
        // Guards against re-entrant calls made while pages are refreshed or resized during layout;
        // such calls return immediately.
        if (validateLock) return;
        validateLock = true;
        const int STRIP = 14;
        const int TAB_HEIGHT = 10;
        const int SIDE = 4;
        const int GAP = 2;
        int caption;
        int pageWidth;
        int pageHeight;
        int tabY;
        int x;
        int contentTop;
        const int LABEL = 4;
        caption = SIDE;
        foreach (Tab t in tabs)
        {
            int textWide = string.IsNullOrEmpty(t.caption) ? 0
                : MachineryStyle.TextWidth(t.text);
            // Each tab is at least 32 pixels wide or its text width plus 4 on each side, passed
            // through MachineryStyle.Even; an empty caption gets the 32-pixel minimum.
            t.width = MachineryStyle.Even(Mathf.Max(32, textWide + LABEL * 2));
            caption += t.width + GAP;
        }
        // The loop added a gap after every tab, so the trailing one is removed: two tabs of 32 and
        // 40 give 4 + 34 + 42 - 2 + 4 = 82.
        if (tabs.Count > 0) caption -= GAP;
        caption += SIDE;
        pageWidth = 0;
        pageHeight = 0;
        foreach (Tab t in tabs)
        {
            if (t.page == null) continue;
            MachineryContainerUtils.Refresh(t.page);
            pageWidth = Mathf.Max(pageWidth, t.page.widthPixels);
            pageHeight = Mathf.Max(pageHeight, t.page.heightPixels);
        }
        // The widget is as wide as the widest of the tab row, the largest page and the requested
        // width.
        widthPixels = Mathf.Max(new int[] { caption, pageWidth, requestedWidth });
        heightPixels = Mathf.Max(STRIP + pageHeight, requestedHeight);
        // tabY is the height of the page area below the 14-pixel strip.
        tabY = heightPixels - STRIP;
        x = SIDE;
        foreach (Tab t in tabs)
        {
            MachineryStyle.Place(t.plate, x, 0, t.width, TAB_HEIGHT);
            MachineryStyle.Place(t.text, x, 0, t.width, TAB_HEIGHT);
            x += t.width + GAP;
            if (t.page != null)
            {
                // Each page is offered the full page area first and then centred in whatever size
                // it took: for width 100, page width 80, tabY 50 and page height 40 the position
                // is (10, -5).
                MachineryContainerUtils.TryResize(t.page, widthPixels, tabY);
                int w = t.page.widthPixels;
                int h = t.page.heightPixels;
                contentTop = (tabY - h) / 2;
                t.page.handler.rectTransform.anchoredPosition =
                    new Vector2((widthPixels - w) / 2, -contentTop);
            }
        }
        MachineryStyle.Place(strip, 0, 0, widthPixels, TAB_HEIGHT);
        MachineryStyle.Place(underline, 1, TAB_HEIGHT,
            Mathf.Max(0, widthPixels - 2),
            1);
        MachineryStyle.Place(inner, 0, STRIP, widthPixels, tabY);
        validateLock = false;
    }

    public void ResizePixels(int width, int height)
    {
        requestedWidth = width;
        requestedHeight = height;
        Validate();
    }

    public int WidthPixelsClamp(int width) => widthPixels;
    public int HeightPixelsClamp(int height) => heightPixels;
    public int XClamp(int x) => 0;
    public int YClamp(int y) => 0;
}
