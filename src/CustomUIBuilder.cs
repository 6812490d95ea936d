using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fluent composition API for custom windows. Elements are spawned in call order, inside
/// nested layout containers:
///
///     builder.BeginRow()
///            .AddButton("Confirm", OnConfirm, "confirmBtn")
///            .AddButton("Cancel", OnCancel)
///            .End();
///
/// Tabs keep a fixed tab bar while only the active page renders content:
///
///     builder.BeginTabs()
///            .BeginTab("General").AddLabel("Options").End()
///            .BeginTab("Audio").AddLabel("Volume").End()
///            .EndTabs();
///
/// Every Add* call adds to CurrentContainer; Begin*/BeginTab pushes a nested container and
/// End pops it. Layout uses Unity's LayoutGroups, so spacing/padding/alignment come from the
/// container rather than per-element constraints.
/// </summary>
public class CustomUIBuilder
{
    private readonly CustomUIManager manager;
    private readonly CustomUIWindow window;

    /// <summary>Element most recently added, e.g. to attach an extra listener not covered above.</summary>
    public CustomUIElement Last { get; private set; }

    /// <summary>The window being built. Feed it back into the same callbacks to update the window in place.</summary>
    public CustomUIWindow Handle => window;

    /// <summary>
    /// Bottom entry is the window root or the container given to the constructor. End() never pops
    /// it, so CurrentParent always has a value.
    /// </summary>
    private readonly Stack<RectTransform> parents = new Stack<RectTransform>();
    /// <summary>
    /// Kept apart from parents so BeginTab can reach the tab bar and page host no matter which
    /// container is currently open.
    /// </summary>
    private readonly Stack<TabContext> tabContexts = new Stack<TabContext>();

    public CustomUIBuilder(CustomUIManager manager, CustomUIWindow window)
    {
        this.manager = manager;
        this.window = window;
        parents.Push(window.ContentRoot);
    }

    /// <summary>Build into an existing container (e.g. a panel body) instead of the window root.</summary>
    public CustomUIBuilder(CustomUIManager manager, CustomUIWindow window, RectTransform container)
    {
        this.manager = manager;
        this.window = window;
        // A null container falls back to the window root, so the builder always has a parent to
        // fill.
        parents.Push(container != null ? container : window.ContentRoot);
    }

    private RectTransform CurrentParent => parents.Peek();

    /// <summary>Container currently being filled, e.g. to build a scroll view's rows without owning the window.</summary>
    public RectTransform CurrentContainer => parents.Peek();

    /// <summary>Destroy every child of a container so it can be rebuilt in place.</summary>
    public static void ClearContainer(RectTransform container)
    {
        if (container == null)
        {
            return;
        }

        // Walks backwards because each child is detached inside the loop, and detaching shifts the
        // indices of the later children.
        for (int i = container.childCount - 1; i >= 0; i--)
        {
            Transform child = container.GetChild(i);
            // Destroy only takes effect at the end of the frame. Deactivating and unparenting
            // first means the old children drop out of layout and childCount right away, so a
            // rebuild in the same frame does not see them.
            child.gameObject.SetActive(false);
            child.SetParent(null, false);
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>Force a layout pass, e.g. after adding rows to an already visible scroll view.</summary>
    public static void RebuildLayout(RectTransform root)
    {
        if (root == null)
        {
            return;
        }

        // Runs the layout pass now instead of waiting for the next canvas update, so sizes can be
        // read straight after adding content.
        LayoutRebuilder.ForceRebuildLayoutImmediate(root);
    }

    public CustomUIBuilder SetSize(float width, float height)
    {
        window.SetSize(width, height);
        return this;
    }

    public CustomUIBuilder SetPosition(Vector2 anchoredPosition)
    {
        window.SetPosition(anchoredPosition);
        return this;
    }

    public CustomUIBuilder Center()
    {
        window.Center();
        return this;
    }

    public CustomUIBuilder OnClose(Action callback)
    {
        window.onClose = callback;
        return this;
    }

    public CustomUIBuilder SetCloseOnEscape(bool value = true)
    {
        window.closeOnEscape = value;
        return this;
    }

    /// <summary>Toggle title bar dragging. Works with or without a framed window prefab.</summary>
    public CustomUIBuilder SetDraggable(bool draggable = true)
    {
        // A frame's own drag handle is switched on or off. Without one, a UIDragHandler is only
        // ever added, and draggable=false leaves an existing one on root untouched.
        if (window.frame != null && window.frame.dragHandle != null)
        {
            window.frame.dragHandle.enabled = draggable;
        }
        else if (draggable && window.root != null)
        {
            if (window.root.GetComponent<UIDragHandler>() == null)
            {
                window.root.AddComponent<UIDragHandler>();
            }
        }

        return this;
    }

    /// <summary>Reveal the window. Call last, after the content is complete.</summary>
    public CustomUIWindow Show()
    {
        window.Show();
        return window;
    }

    /// <summary>
    /// Hide the window while building later passes, then return the still-inactive window
    /// to fill from a click handler and reveal with Show() once updated.
    /// </summary>
    public CustomUIWindow GetWindow()
    {
        // The window comes back hidden, so it stays out of sight until a later Show().
        window.Hide();
        return window;
    }

    /// <summary>Draw window chrome from the meta prefabs instead of the default frame prefab.</summary>
    public CustomUIBuilder UseMetaPrefabs(bool meta = true)
    {
        window.useMetaPrefabs = meta;
        return this;
    }

    /// <summary>Restyle buttons/toggles/inputs/sliders/dropdowns with the machinery UI style.</summary>
    public CustomUIBuilder UseMachineryStyle(bool machinery = true)
    {
        window.useMachineryStyle = machinery;
        return this;
    }

    private CustomUIElement Spawn(CustomUIManager.ElementKind kind, string id)
    {
        string key = kind.ToString().ToLowerInvariant();
        // The object name is the lowercased kind plus the id. For example, a Button with id
        // "confirmBtn" becomes "button_confirmBtn", and with no id it is just "button".
        GameObject spawned = manager.SpawnElement(kind, CurrentParent, window, string.IsNullOrEmpty(id) ? key : key + "_" + id);

        // This only logs. Bind still runs on the null object, so the chain is not interrupted.
        if (spawned == null)
        {
            Debug.LogError($"[CustomUI] No prefab assigned for '{key}' on CustomUIManager, element skipped");
        }

        CustomUIElement element = CustomUIElement.Bind(spawned, id);
        // Only elements with an id are registered on the window, so only those can be looked up
        // later.
        if (!string.IsNullOrEmpty(id))
        {
            window.RegisterElement(element);
        }

        Last = element;
        return element;
    }

    public CustomUIBuilder AddLabel(string text, string id = null)
    {
        Spawn(CustomUIManager.ElementKind.Label, id).SetText(text);
        return this;
    }

    public CustomUIBuilder AddHeader(string text, string id = null)
    {
        Spawn(CustomUIManager.ElementKind.Header, id).SetText(text);
        return this;
    }

    public CustomUIBuilder AddWarning(string text, string id = null)
    {
        Spawn(CustomUIManager.ElementKind.Warning, id).SetText(text);
        return this;
    }

    public CustomUIBuilder AddSeparator(string id = null, int verticalPadding = 0)
    {
        // With zero or negative padding the separator goes straight into the current container.
        if (verticalPadding <= 0)
        {
            Spawn(CustomUIManager.ElementKind.Separator, id);
            return this;
        }

        // Otherwise the separator is wrapped in a vertical group with equal top and bottom
        // padding. For example, 6 gives 6 px above and 6 px below.
        GameObject pad = NewChild("separator_pad");
        VerticalLayoutGroup group = pad.AddComponent<VerticalLayoutGroup>();
        ConfigureGroup(group, 0f, TextAnchor.UpperLeft);
        group.padding = new RectOffset(0, 0, verticalPadding, verticalPadding);
        // The push and pop make Spawn parent into the pad, then restore the previous container.
        parents.Push(pad.transform as RectTransform);
        Spawn(CustomUIManager.ElementKind.Separator, id);
        parents.Pop();
        return this;
    }

    /// <summary>Clickable text button. <paramref name="id"/> retrieves it later when updating the window in place.</summary>
    public CustomUIBuilder AddButton(string text, Action onClick, string id = null)
    {
        CustomUIElement element = Spawn(CustomUIManager.ElementKind.Button, id);
        element.SetText(text);
        element.OnClick(onClick);
        return this;
    }

    public CustomUIBuilder AddCloseButton(Action onClick, string id = null)
    {
        Spawn(CustomUIManager.ElementKind.CloseButton, id).OnClick(onClick);
        return this;
    }

    /// <summary>Clickable image button, e.g. a favorite star that swaps sprites.</summary>
    public CustomUIBuilder AddIconButton(Sprite sprite, float size, Action onClick, Sprite highlightSprite = null, string id = null)
    {
        // Reuses the CloseButton prefab as the base for an image button.
        CustomUIElement element = Spawn(CustomUIManager.ElementKind.CloseButton, id);
        if (sprite != null)
        {
            element.SetSprite(sprite);
        }

        element.SetPreferredSize(size, size);

        if (element.button != null)
        {
            if (highlightSprite != null)
            {
                SpriteState state = element.button.spriteState;
                state.highlightedSprite = highlightSprite;
                state.pressedSprite = highlightSprite;
                // With no selected sprite, a button that stays selected after a click shows its
                // normal sprite instead of the highlight.
                state.selectedSprite = null;
                element.button.spriteState = state;
                element.button.transition = Selectable.Transition.SpriteSwap;
            }
            else
            {
                // Without a highlight sprite, hover and press feedback is a color tint.
                element.button.transition = Selectable.Transition.ColorTint;
            }
        }

        element.OnClick(onClick);
        return this;
    }

    public CustomUIBuilder AddImage(Sprite sprite, float width = -1f, float height = -1f, string id = null)
    {
        CustomUIElement element = Spawn(CustomUIManager.ElementKind.Image, id);
        if (sprite != null)
        {
            element.SetSprite(sprite);
        }

        // The -1 defaults keep the prefab's size. Once either side is positive, both values are
        // passed on as given.
        if (width > 0f || height > 0f)
        {
            element.SetPreferredSize(width, height);
        }

        return this;
    }

    /// <summary>Sprite by short key from CustomUIManager.GetSprite.</summary>
    public CustomUIBuilder AddImage(string spriteKey, float width = -1f, float height = -1f, string id = null)
    {
        return AddImage(manager.GetSprite(spriteKey), width, height, id);
    }

    public CustomUIBuilder AddToggle(string label, bool initial, Action<bool> onChanged = null, string id = null)
    {
        CustomUIElement element = Spawn(CustomUIManager.ElementKind.Toggle, id);
        // An empty or null label hides the text object, leaving only the checkbox.
        if (string.IsNullOrEmpty(label))
        {
            if (element.text != null)
            {
                element.text.gameObject.SetActive(false);
            }
        }
        else
        {
            element.SetText(label);
        }

        // The initial value is set before the listener is attached, so onChanged does not receive
        // it through that listener.
        element.SetBool(initial, false);
        if (onChanged != null)
        {
            element.OnToggle(onChanged);
        }

        return this;
    }

    public CustomUIBuilder AddSlider(float min, float max, float initial, Action<float> onChanged = null, bool wholeNumbers = false, string id = null)
    {
        CustomUIElement element = Spawn(CustomUIManager.ElementKind.Slider, id);

        // The range must be set before the value because Unity's Slider clamps its value to
        // min/max. Setting the value first would clamp it against the prefab's range.
        if (element.slider != null)
        {
            element.slider.minValue = min;
            element.slider.maxValue = max;
            element.slider.wholeNumbers = wholeNumbers;
        }

        element.SetFloat(initial, false);
        if (onChanged != null)
        {
            element.OnSlider(onChanged);
        }

        return this;
    }

    public CustomUIBuilder AddInput(string placeholder, string initial = "", Action<string> onChanged = null, string id = null, Action<string> onTyping = null)
    {
        CustomUIElement element = Spawn(CustomUIManager.ElementKind.Input, id);
        if (element.input != null)
        {
            TMP_Text placeholderText = element.input.placeholder as TMP_Text;
            if (placeholderText != null)
            {
                placeholderText.text = placeholder;
            }
        }

        element.SetString(initial, false);
        if (onChanged != null)
        {
            element.OnInput(onChanged);
        }

        if (onTyping != null)
        {
            element.OnInputChanged(onTyping);
        }

        return this;
    }

    public CustomUIBuilder AddDropdown(IList<string> options, int initialIndex = 0, Action<int> onChanged = null, string id = null)
    {
        CustomUIElement element = Spawn(CustomUIManager.ElementKind.Dropdown, id);
        // Options are filled before the index is set, because the index refers into this list.
        element.SetOptions(options);
        element.SetIndex(initialIndex, false);
        if (onChanged != null)
        {
            element.OnDropdown(onChanged);
        }

        return this;
    }

    public CustomUIBuilder AddProgressBar(float initial = 0f, string id = null)
    {
        Spawn(CustomUIManager.ElementKind.ProgressBar, id).SetProgress(initial, null);
        return this;
    }

    /// <summary>Fixed gap inside the current container, e.g. between groups of buttons.</summary>
    public CustomUIBuilder AddSpace(float pixels)
    {
        GameObject go = NewChild("space");
        LayoutElement layout = go.AddComponent<LayoutElement>();

        // The gap runs along the container's axis. It is a width in a horizontal row and a height
        // everywhere else, including grids and scroll content.
        if (CurrentParent.GetComponent<HorizontalLayoutGroup>() != null)
        {
            layout.preferredWidth = pixels;
        }
        else
        {
            layout.preferredHeight = pixels;
        }

        return this;
    }

    public CustomUIBuilder AddFlexibleSpace()
    {
        GameObject go = NewChild("flexible_space");
        LayoutElement layout = go.AddComponent<LayoutElement>();

        if (CurrentParent.GetComponent<HorizontalLayoutGroup>() != null)
        {
            layout.flexibleWidth = 1f;
        }
        else
        {
            layout.flexibleHeight = 1f;
        }

        return this;
    }

    /// <summary>Attach a tooltip to the element added last.</summary>
    public CustomUIBuilder WithTooltip(string tooltipText)
    {
        // Does nothing if nothing has been added yet.
        Last?.SetTooltip(tooltipText);
        return this;
    }

    /// <summary>Pin the width of the element added last.</summary>
    public CustomUIBuilder SetFixedWidth(float width)
    {
        Last?.SetFixedWidth(width);
        return this;
    }

    /// <summary>Set the flexible size of the element added last.</summary>
    public CustomUIBuilder SetFlexible(float width, float height)
    {
        Last?.SetFlexible(width, height);
        return this;
    }

    private GameObject NewChild(string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // worldPositionStays=false keeps local values, so the layout group positions the child.
        go.transform.SetParent(CurrentParent, false);
        return go;
    }

    private static void ConfigureGroup(HorizontalOrVerticalLayoutGroup group, float spacing, TextAnchor alignment = TextAnchor.UpperLeft)
    {
        group.spacing = spacing;
        // Children are sized from their own layout elements without forced expansion, so only
        // flexible elements take spare space.
        group.childControlWidth = true;
        group.childControlHeight = true;
        group.childForceExpandWidth = false;
        group.childForceExpandHeight = false;
        group.childAlignment = alignment;
    }

    /// <summary>Children are laid out left to right. Close with End().</summary>
    public CustomUIBuilder BeginRow(float spacing = 4f, TextAnchor alignment = TextAnchor.UpperLeft)
    {
        GameObject go = NewChild("row");
        ConfigureGroup(go.AddComponent<HorizontalLayoutGroup>(), spacing, alignment);

        parents.Push(go.transform as RectTransform);
        return this;
    }

    /// <summary>Children are laid out top to bottom. Close with End().</summary>
    public CustomUIBuilder BeginColumn(float spacing = 4f, TextAnchor alignment = TextAnchor.UpperLeft)
    {
        GameObject go = NewChild("column");
        ConfigureGroup(go.AddComponent<VerticalLayoutGroup>(), spacing, alignment);

        parents.Push(go.transform as RectTransform);
        return this;
    }

    /// <summary>
    /// Nested framed panel: spawns the panel prefab (or a plain object when none is assigned)
    /// with a vertical layout and pushes it as the new container. Close with End().
    /// </summary>
    public CustomUIBuilder BeginPanel(float width = -1f, float height = -1f, TextAnchor alignment = TextAnchor.MiddleCenter,
        float padding = 8f, float spacing = 4f, string id = null)
    {
        GameObject go = manager.SpawnElement(CustomUIManager.ElementKind.Panel, CurrentParent, window,
            string.IsNullOrEmpty(id) ? "panel" : "panel_" + id);
        if (go == null)
        {
            // With no panel prefab, a bare RectTransform object stands in, and the layout setup
            // below still applies.
            go = NewChild("panel");
        }

        // The prefab's own vertical group is reused if it has one, and is then overwritten with
        // the builder's settings.
        VerticalLayoutGroup group = go.GetComponent<VerticalLayoutGroup>();
        if (group == null)
        {
            group = go.AddComponent<VerticalLayoutGroup>();
        }

        ConfigureGroup(group, spacing, alignment);
        // Padding is rounded to whole pixels and applied to all four sides. For example, 7.6
        // becomes 8.
        int pad = Mathf.RoundToInt(padding);
        group.padding = new RectOffset(pad, pad, pad, pad);

        LayoutElement layout = go.GetComponent<LayoutElement>();
        if (layout == null)
        {
            layout = go.AddComponent<LayoutElement>();
        }

        // A positive width pins min and preferred to that value and blocks stretching. Otherwise
        // the panel stretches to fill the row.
        if (width > 0f)
        {
            layout.minWidth = width;
            layout.preferredWidth = width;
            layout.flexibleWidth = 0f;
        }
        else
        {
            layout.flexibleWidth = 1f;
        }

        // Without a positive height, the prefab's vertical sizing is left as it is.
        if (height > 0f)
        {
            layout.minHeight = height;
            layout.preferredHeight = height;
            layout.flexibleHeight = 0f;
        }

        CustomUIElement element = CustomUIElement.Bind(go, id);
        if (!string.IsNullOrEmpty(id))
        {
            window.RegisterElement(element);
        }

        // Last is set before the push, so WithTooltip right after BeginPanel targets the panel
        // itself.
        Last = element;
        parents.Push(go.transform as RectTransform);
        return this;
    }

    /// <summary>Children wrap into rows of <paramref name="columns"/> cells. Close with End().</summary>
    public CustomUIBuilder BeginGrid(int columns, float cellWidth, float cellHeight, float spacing = 4f)
    {
        GameObject go = NewChild("grid");
        GridLayoutGroup grid = go.AddComponent<GridLayoutGroup>();
        grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        // Column count is clamped to at least 1.
        grid.constraintCount = Mathf.Max(1, columns);
        grid.cellSize = new Vector2(cellWidth, cellHeight);
        grid.spacing = new Vector2(spacing, spacing);

        parents.Push(go.transform as RectTransform);
        return this;
    }

    /// <summary>Scroll view with a fixed viewport height; content lays out as a vertical column.</summary>
    public CustomUIBuilder BeginScroll(float height)
    {
        return BeginScrollInternal(layout =>
        {
            layout.preferredHeight = height;
            layout.flexibleWidth = 1f;
        });
    }

    /// <summary>Scroll view that takes whatever vertical space the window grants. Close with End().</summary>
    public CustomUIBuilder BeginScrollFlexible(float minHeight = 0f)
    {
        return BeginScrollInternal(layout =>
        {
            layout.minHeight = minHeight;
            layout.flexibleHeight = 1f;
            layout.flexibleWidth = 1f;
        });
    }

    private CustomUIBuilder BeginScrollInternal(Action<LayoutElement> configure)
    {
        GameObject root = manager.SpawnElement(CustomUIManager.ElementKind.ScrollView, CurrentParent, window, "scroll");
        if (root == null)
        {
            Debug.LogError("[CustomUI] No scrollViewPrefab assigned, BeginScroll falls back to a plain column");
            // The fallback column is still pushed, so the caller's End() stays balanced.
            return BeginColumn();
        }

        LayoutElement layout = root.GetComponent<LayoutElement>();
        if (layout == null)
        {
            layout = root.AddComponent<LayoutElement>();
        }

        configure(layout);

        // includeInactive finds a ScrollRect on a child that is disabled in the prefab.
        ScrollRect scrollRect = root.GetComponentInChildren<ScrollRect>(true);
        if (scrollRect == null || scrollRect.content == null)
        {
            Debug.LogError("[CustomUI] scrollViewPrefab has no ScrollRect with a content, using prefab root as parent");
            // Something is always pushed here, keeping Begin/End pairs balanced.
            parents.Push(root.transform as RectTransform);
        }
        else
        {
            parents.Push(scrollRect.content);
        }

        return this;
    }

    /// <summary>Pop the last Begin* container.</summary>
    public CustomUIBuilder End()
    {
        // The bottom container is never popped. An unmatched End only logs a warning.
        if (parents.Count <= 1)
        {
            Debug.LogWarning("[CustomUI] End() called with no open container");
            return this;
        }

        parents.Pop();
        return this;
    }

    /// <summary>
    /// Tab group: fixed horizontal tab bar above a page area that only renders the active tab.
    /// Switching back and forth rebuilds nothing; inactive pages are simply hidden.
    /// </summary>
    public CustomUIBuilder BeginTabs(float spacing = 4f)
    {
        GameObject root = NewChild("tabs");
        ConfigureGroup(root.AddComponent<VerticalLayoutGroup>(), spacing);
        // The tabs root is pushed first so the bar and the page host are created inside it, with
        // the bar above. It stays open until EndTabs.
        parents.Push(root.transform as RectTransform);

        GameObject bar = NewChild("tab_bar");
        ConfigureGroup(bar.AddComponent<HorizontalLayoutGroup>(), spacing);

        GameObject pages = NewChild("tab_pages");
        ConfigureGroup(pages.AddComponent<VerticalLayoutGroup>(), spacing);

        tabContexts.Push(new TabContext
        {
            tabBar = bar.transform as RectTransform,
            pageHost = pages.transform as RectTransform
        });
        return this;
    }

    public CustomUIBuilder BeginTab(string tabName)
    {
        if (tabContexts.Count == 0)
        {
            Debug.LogError("[CustomUI] BeginTab called outside BeginTabs, opening a plain column instead");
            return BeginColumn();
        }

        TabContext ctx = tabContexts.Peek();

        Button header = null;
        // The header is spawned into the tab bar, not the current container. Duplicate tab names
        // produce objects with the same name.
        GameObject headerObj = manager.SpawnElement(CustomUIManager.ElementKind.Button, ctx.tabBar, window, "tab_" + tabName);
        if (headerObj != null)
        {
            TextMeshProUGUI label = headerObj.GetComponentInChildren<TextMeshProUGUI>(true);
            if (label != null)
            {
                label.text = tabName;
            }

            header = headerObj.GetComponentInChildren<Button>(true);
        }
        else
        {
            Debug.LogError("[CustomUI] No buttonPrefab assigned, tab has no clickable header");
        }

        GameObject page = new GameObject("page_" + tabName, typeof(RectTransform));
        // The page goes into the page host regardless of the current container.
        page.transform.SetParent(ctx.pageHost, false);
        ConfigureGroup(page.AddComponent<VerticalLayoutGroup>(), 4f);

        ctx.tabs.Add((header, page));
        // The index is copied into a local, so each header's listener keeps its own tab index
        // rather than the list size at click time.
        int index = ctx.tabs.Count - 1;
        if (header != null)
        {
            header.onClick.AddListener(() => SelectTab(ctx, index));
        }

        // Each BeginTab needs its own End before the next tab or EndTabs. Otherwise EndTabs' End()
        // pops a page instead of the tabs root.
        parents.Push(page.transform as RectTransform);
        return this;
    }

    /// <summary>Close the tab group, activating the first tab.</summary>
    public CustomUIBuilder EndTabs()
    {
        if (tabContexts.Count == 0)
        {
            Debug.LogWarning("[CustomUI] EndTabs called without BeginTabs");
            return this;
        }

        TabContext ctx = tabContexts.Pop();
        // This End() pops the tabs root pushed in BeginTabs, which assumes every tab page is
        // already closed.
        End();

        if (ctx.tabs.Count > 0)
        {
            // All pages stay active until this point. With no tabs, no selection is made.
            SelectTab(ctx, 0);
        }

        return this;
    }

    private static void SelectTab(TabContext ctx, int index)
    {
        for (int i = 0; i < ctx.tabs.Count; i++)
        {
            (Button header, GameObject page) = ctx.tabs[i];

            if (page != null)
            {
                // Only the active page is shown. Hidden pages keep their content, so switching
                // back rebuilds nothing.
                page.SetActive(i == index);
            }

            if (header != null)
            {
                // The active tab's header is disabled, so it cannot be clicked again and reads as
                // current.
                header.interactable = i != index;
            }
        }
    }

    private class TabContext
    {
        public RectTransform tabBar;
        public RectTransform pageHost;
        /// <summary>
        /// The list order is the tab order and matches the index captured by each header listener.
        /// </summary>
        public List<(Button header, GameObject page)> tabs = new List<(Button, GameObject)>();
    }
}
