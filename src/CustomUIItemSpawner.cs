/*
 * A debug window lists every GameItem identifier that is not on the hidden list, in a grid of
 * icons. The grid can be narrowed by a text filter and by a group: All, Recent, Favorites, or one
 * registered item directory. Clicking a cell spawns that item into the store inventory. Open
 * builds the window and captures a scroll container. RebuildList clears that container, recomputes
 * the shown identifiers and starts a coroutine that fills icons a batch per frame from a cache
 * kept for the whole run. Typing is debounced before ApplyFilter rebuilds. Spawns are recorded as
 * recents and right-clicks toggle favorites, and both lists are saved to ES3 after a short delay.
 * All coroutines run on CustomUIManager.Instance, so most entry points return early when it is
 * null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Every member is static, so the filter text, chosen group and stack toggle are kept across
/// closing and reopening the window.
/// </summary>
public static class CustomUIItemSpawner
{
    /// <summary>
    /// Every method that touches the window looks it up again by this id through GetWindow instead
    /// of holding a reference.
    /// </summary>
    public const string WINDOW_ID = "debug_item_spawner";
    private const string COUNT_LABEL_ID = "count";

    private const string ALL_GROUPS = "All";
    private const string RECENT_GROUP = "Recent";
    private const string FAVORITES_GROUP = "Favorites";

    /// <summary>
    /// Shorter filters count as empty: "a" still shows everything, while "ab" starts narrowing, as
    /// EffectiveFilter decides.
    /// </summary>
    private const int MIN_FILTER_LENGTH = 2;

    private const int GRID_COLUMNS = 6;
    private const float ICON_SIZE = 56f;
    private const float CELL_WIDTH = 100f;
    private const float LABEL_HEIGHT = 16f;
    private const float CELL_HEIGHT = 78f;
    private const float WINDOW_WIDTH = 680f;
    private const float WINDOW_HEIGHT = 620f;
    private const float SCROLL_HEIGHT = 520f;
    private const int STACK_AMOUNT = 10;
    /// <summary>
    /// Only icons that still have to be resolved count against this budget; cells whose sprite is
    /// already cached cost nothing.
    /// </summary>
    private const int ICONS_PER_FRAME = 20;

    private static string filter = "";
    /// <summary>
    /// Null until the first Open, which replaces it with All.
    /// </summary>
    private static string group = null;
    private static bool stackTen = false;

    // ES3 key/file names and how much recent history we keep.
    private const string SAVE_FILE = "debug_spawner.es3";
    private const string RECENT_KEY = "recent";
    private const string FAVORITES_KEY = "favorites";
    private const int RECENT_MAX = 20;

    /// <summary>
    /// Both stay null until EnsureLoaded; recent is kept newest-first and capped at RECENT_MAX
    /// entries.
    /// </summary>
    private static List<string> recent;
    private static HashSet<string> favorites;

    /// <summary>
    /// Scroll container the grid is rebuilt into; while it is null, RebuildList does nothing.
    /// </summary>
    private static RectTransform listHost;
    /// <summary>
    /// Last count written to the count label; ToggleFavorite decrements it without a rebuild.
    /// </summary>
    private static int shownCount;
    /// <summary>
    /// Cleared on every rebuild, so it only refers to cells of the grid currently shown.
    /// </summary>
    private static readonly Dictionary<string, Cell> cellsByIdentifier = new Dictionary<string, Cell>();
    /// <summary>
    /// A null sprite is cached too, so an item with no background image is not probed again.
    /// </summary>
    private static readonly Dictionary<string, Sprite> iconCache = new Dictionary<string, Sprite>();

    // Favorited items get a gold name tint, everything else the scene's default colour.
    private static readonly Color FAVORITE_LABEL_COLOR = new Color(1f, 0.85f, 0.3f);
    /// <summary>
    /// Taken from the first label built, before any tint is applied.
    /// </summary>
    private static Color? defaultLabelColor;

    // ES3.Save rewrites the whole favorites file, so rapid right-clicks are coalesced here.
    private static bool dirty;
    /// <summary>
    /// Non-null while a delayed save is pending, so MarkDirty never starts a second one.
    /// </summary>
    private static Coroutine saveRoutine;
    /// <summary>
    /// Keeps FlushSave subscribed to Application.quitting only once per run.
    /// </summary>
    private static bool quitHookInstalled;
    private const float SAVE_DELAY_SECONDS = 1.5f;

    private const string FILTER_ID = "filter";

    // Rebuilding the grid on every keystroke would be wasteful, so the search
    // waits until typing has paused for a moment. Enter applies at once.
    private const float SEARCH_DELAY_SECONDS = 0.3f;

    /// <summary>
    /// Latest typed value, applied once the debounce delay ends.
    /// </summary>
    private static string pendingFilter;
    private static Coroutine searchRoutine;
    private static Coroutine focusRoutine;
    private static Coroutine iconRoutine;

    /// <summary>
    /// A live window only has its visibility flipped, which keeps its filter and grid; otherwise
    /// Open builds a new one.
    /// </summary>
    public static void Toggle()
    {
        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[CustomUI] No CustomUIManager, cannot open the item spawner");
            return;
        }

        CustomUIWindow existing = CustomUIManager.Instance.GetWindow(WINDOW_ID);
        if (existing != null && existing.IsAlive)
        {
            existing.Toggle();

            // Opening it back up leaves the caret where it was, un-focused. Type-to-search
            // is the whole point, so focus the filter each time.
            if (existing.IsVisible)
                FocusFilter();

            return;
        }

        Open();
    }

    /// <summary>
    /// Builds the whole window from scratch each time, replacing any existing one with the same id.
    /// </summary>
    public static void Open()
    {
        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[CustomUI] No CustomUIManager, cannot open the item spawner");
            return;
        }

        // Pending icon and search routines are stopped and listHost cleared first, so neither can
        // write into the old container.
        StopIconRoutine();
        StopSearchRoutine();
        listHost = null;

        EnsureLoaded();

        CustomUIWindow window = CustomUIManager.Instance.GetWindow(WINDOW_ID);
        // Remembering where the old window was dragged keeps a rebuild from jumping back to the
        // centre.
        Vector2? previousPosition = (window != null && window.IsAlive) ? window.Rect.anchoredPosition : null;

        CustomUIBuilder builder = CustomUIManager.Instance.CreateWindow(WINDOW_ID, "Item Spawner", "rear")
            .SetSize(WINDOW_WIDTH, WINDOW_HEIGHT)
            .SetDraggable(true)
            .SetCloseOnEscape(true)
            .OnClose(FlushSave);

        List<string> groups = BuildGroups();
        // BuildGroups always adds three fixed entries, so three or fewer means no item directory
        // is registered.
        if (groups.Count <= 3)
        {
            builder.AddLabel("No item directories are registered in this scene.");
            builder.Center().Show();
            return;
        }

        // Groups can disappear between openings.
        if (group == null || !groups.Contains(group))
            group = ALL_GROUPS;

        // The Max guards against IndexOf returning -1.
        int groupIndex = Mathf.Max(0, groups.IndexOf(group));

        // onChange fires on every keystroke and funnels through OnFilterTyping, which
        // debounces, so the filter takes effect once typing pauses (Enter applies now).
        builder.BeginRow(4f);
        builder.AddInput("filter by identifier...", filter, OnFilterSubmitted, FILTER_ID, OnFilterTyping);
        builder.Last?.SetPreferredSize(220f, 0f);

        // The callback captures this groups list, so the index maps to the entries as they were
        // when the window was built.
        builder.AddDropdown(groups, groupIndex, delegate (int i)
        {
            if (i >= 0 && i < groups.Count)
                group = groups[i];
            RebuildList();
        });
        builder.Last?.SetPreferredSize(170f, 0f);

        // The toggle only stores its value; Spawn reads it at click time.
        builder.AddToggle("Stack x" + STACK_AMOUNT, stackTen, delegate (bool v) { stackTen = v; })
            .WithTooltip("Spawn " + STACK_AMOUNT + " units per click. Holding Shift while clicking does the same.");

        builder.AddFlexibleSpace();
        // Left empty here; SetShownCount fills it through COUNT_LABEL_ID.
        builder.AddLabel("", COUNT_LABEL_ID);
        builder.End();

        builder.AddLabel("Click: spawn into the store. Shift+click: x" + STACK_AMOUNT
            + ". Right-click: toggle favorite. Filter updates as you type ("
            + MIN_FILTER_LENGTH + "+ characters).");

        builder.BeginScroll(SCROLL_HEIGHT);
        // The scroll's inner container is captured before End, so later rebuilds can fill it
        // directly.
        listHost = builder.CurrentContainer;
        builder.End();

        if (previousPosition.HasValue)
            builder.SetPosition(previousPosition.Value);
        else
            builder.Center();

        // RebuildList looks the window up by id and returns unless it is alive, so it runs after
        // Show.
        builder.Show();
        RebuildList();

        FocusFilter();
    }

    /// <summary>
    /// Each keystroke restarts the timer. Typing "abc" quickly gives a single apply about 0.3 s
    /// after the "c".
    /// </summary>
    private static void OnFilterTyping(string value)
    {
        pendingFilter = value ?? "";

        StopSearchRoutine();

        if (CustomUIManager.Instance != null)
            searchRoutine = CustomUIManager.Instance.StartCoroutine(SearchAfterPause());
    }

    /// <summary>
    /// Enter cancels any pending timer and applies the value at once.
    /// </summary>
    private static void OnFilterSubmitted(string value)
    {
        StopSearchRoutine();
        ApplyFilter(value);
    }

    private static IEnumerator SearchAfterPause()
    {
        // A realtime wait keeps the search working even when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(SEARCH_DELAY_SECONDS);
        searchRoutine = null;
        ApplyFilter(pendingFilter);
    }

    // Rebuilds only when the effective filter actually changes.
    private static void ApplyFilter(string value)
    {
        // Only the effective filters are compared, so "a" to "b" triggers no rebuild because both
        // count as empty, while "ab" to "abc" does.
        string before = EffectiveFilter();
        filter = value ?? "";

        if (EffectiveFilter() != before)
            RebuildList();
    }

    private static void StopSearchRoutine()
    {
        if (searchRoutine != null && CustomUIManager.Instance != null)
            CustomUIManager.Instance.StopCoroutine(searchRoutine);
        searchRoutine = null;
    }

    /// <summary>
    /// Any earlier focus attempt is stopped, so only the latest one runs.
    /// </summary>
    private static void FocusFilter()
    {
        if (CustomUIManager.Instance == null) return;

        if (focusRoutine != null)
            CustomUIManager.Instance.StopCoroutine(focusRoutine);
        focusRoutine = CustomUIManager.Instance.StartCoroutine(FocusFilterNextFrame());
    }

    private static IEnumerator FocusFilterNextFrame()
    {
        // The window is built this frame; selecting waits until the next one.
        yield return null;
        focusRoutine = null;

        CustomUIWindow window = CustomUIManager.Instance != null
            ? CustomUIManager.Instance.GetWindow(WINDOW_ID) : null;
        if (window == null || !window.IsAlive || !window.IsVisible) yield break;

        CustomUIElement element = window.Get(FILTER_ID);
        if (element?.input == null) yield break;

        // Selecting and activating the field lets keystrokes go straight into the filter.
        if (EventSystem.current != null)
            EventSystem.current.SetSelectedGameObject(element.input.gameObject);
        element.input.ActivateInputField();
    }

    // --- list building -----------------------------------------------------

    private static void RebuildList()
    {
        // Throws away the current cells and builds a fresh grid for the current group and filter,
        // then hands the new cells to FillIcons.
        CustomUIWindow window = CustomUIManager.Instance != null
            ? CustomUIManager.Instance.GetWindow(WINDOW_ID) : null;
        if (window == null || !window.IsAlive || listHost == null) return;

        StopIconRoutine();

        // The lookup is cleared together with the container, so it never points at destroyed
        // cells.
        CustomUIBuilder.ClearContainer(listHost);
        cellsByIdentifier.Clear();

        List<string> shown = BuildShownIdentifiers();
        SetShownCount(shown.Count);

        CustomUIBuilder builder = new CustomUIBuilder(CustomUIManager.Instance, window, listHost);

        if (shown.Count == 0)
        {
            builder.AddLabel(EmptyListHint());
            return;
        }

        List<Cell> cells = new List<Cell>(shown.Count);

        builder.BeginGrid(GRID_COLUMNS, CELL_WIDTH, CELL_HEIGHT, 4f);
        foreach (string identifier in shown)
        {
            // Sprites already resolved are reused at creation time so a rebuild paints
            // icons immediately; the rest are filled in afterwards.
            iconCache.TryGetValue(identifier, out Sprite existing);

            builder.BeginColumn(2f, TextAnchor.UpperCenter);

            // The column container becomes the cell root that is hidden or reordered later.
            Cell cell = new Cell { identifier = identifier, root = builder.CurrentContainer.gameObject };

            builder.AddImage(existing, ICON_SIZE, ICON_SIZE);
            MakeCellInteractive(builder.Last, identifier);
            cell.image = builder.Last;

            builder.AddLabel(identifier);
            CenterCellLabel(builder.Last);
            cell.label = builder.Last;

            // This is read before ApplyFavoriteTint runs, so the stored colour is the untinted
            // one.
            if (defaultLabelColor == null && cell.label?.text != null)
                defaultLabelColor = cell.label.text.color;

            ApplyFavoriteTint(cell);

            builder.End();

            cells.Add(cell);
            cellsByIdentifier[identifier] = cell;
        }
        builder.End();

        // FillIcons walks the cells in display order, so the top of the grid gets its icons first.
        iconRoutine = CustomUIManager.Instance.StartCoroutine(FillIcons(cells));
    }

    private static void SetShownCount(int count)
    {
        shownCount = count;

        CustomUIWindow window = CustomUIManager.Instance != null
            ? CustomUIManager.Instance.GetWindow(WINDOW_ID) : null;
        if (window == null || !window.IsAlive) return;

        // The total counts all visible identifiers, ignoring group and filter. With 12 shown out
        // of 340, the label reads "12 / 340".
        window.Get(COUNT_LABEL_ID)?.SetText(count + " / " + VisibleIdentifiers().Count);
    }

    /// <summary>
    /// Non-favorites are only reset when a default colour was captured.
    /// </summary>
    private static void ApplyFavoriteTint(Cell cell)
    {
        if (cell?.label == null || cell.label.text == null) return;

        if (favorites.Contains(cell.identifier))
            cell.label.SetTextColor(FAVORITE_LABEL_COLOR);
        else if (defaultLabelColor.HasValue)
            cell.label.SetTextColor(defaultLabelColor.Value);
    }

    private static string EmptyListHint()
    {
        // A filter message takes priority over the group-specific hints.
        if (EffectiveFilter().Length > 0)
            return "No identifier matches '" + filter + "'.";

        if (group == RECENT_GROUP)
            return "Nothing spawned yet. Spawned items show up here, newest first.";

        if (group == FAVORITES_GROUP)
            return "No favorites yet. Right-click an item to add it.";

        return "This group is empty.";
    }

    // --- groups ------------------------------------------------------------

    // Groups are whatever item directories this scene registered, named without
    // their "Directory" suffix.
    private static List<string> BuildGroups()
    {
        // Distinct merges directories that share a display name, and sorting ignores case. The
        // three fixed entries are inserted at index 0 in reverse, so the final order is All,
        // Recent, Favorites, then the directories.
        List<string> groups = DirectoryMaster.GetDictionaryClassNameList<GameItem>()
            .Select(DirectoryDisplayName)
            .Distinct()
            .OrderBy(g => g, StringComparer.OrdinalIgnoreCase)
            .ToList();

        groups.Insert(0, FAVORITES_GROUP);
        groups.Insert(0, RECENT_GROUP);
        groups.Insert(0, ALL_GROUPS);
        return groups;
    }

    private static string DirectoryDisplayName(string className)
    {
        // "WeaponItemDirectory" and "ToolDirectory" become "Weapon" and "Tool". A name like
        // "ItemDirectory" would become empty, so the class name is kept instead.
        string name = className;

        if (name.EndsWith("ItemDirectory"))
            name = name.Substring(0, name.Length - "ItemDirectory".Length);
        else if (name.EndsWith("Directory"))
            name = name.Substring(0, name.Length - "Directory".Length);

        return string.IsNullOrEmpty(name) ? className : name;
    }

    private static string EffectiveFilter()
    {
        return filter.Length >= MIN_FILTER_LENGTH ? filter : "";
    }

    private static List<string> VisibleIdentifiers()
    {
        // The hidden list is applied here, so counts and every group exclude hidden items.
        return DirectoryMaster.GetIdentifierList<GameItem>()
            .Where(id => !ItemSpawnerHiddenList.IsHidden(id))
            .ToList();
    }

    private static List<string> BuildShownIdentifiers()
    {
        // Recent keeps its newest-first order. Favorites and directory groups are de-duplicated
        // and sorted case-insensitively.
        EnsureLoaded();

        List<string> visible = VisibleIdentifiers();

        if (group == RECENT_GROUP)
        {
            // Most recent first; keeps the grid stable by not re-sorting these.
            HashSet<string> valid = new HashSet<string>(visible);
            // Stored recents that are no longer visible are skipped but stay in the saved list.
            return recent.Where(valid.Contains).Where(Matches).ToList();
        }

        IEnumerable<string> inGroup;
        if (group == ALL_GROUPS)
            inGroup = visible;
        else if (group == FAVORITES_GROUP)
        {
            HashSet<string> valid = new HashSet<string>(visible);
            // Stale favorites are filtered out for display only and remain stored.
            inGroup = favorites.Where(valid.Contains);
        }
        else
            inGroup = DirectoryMaster.GetDictionaryClassNameList<GameItem>()
                .Where(c => DirectoryDisplayName(c) == group)
                .SelectMany(c => DirectoryMaster.GetIdentifierList<GameItem>(c))
                .Where(id => !ItemSpawnerHiddenList.IsHidden(id));

        // Identifiers can repeat across directories.
        return inGroup.Where(Matches).Distinct().OrderBy(id => id, StringComparer.OrdinalIgnoreCase).ToList();
    }

    private static bool Matches(string identifier)
    {
        string f = EffectiveFilter();
        // A case-insensitive substring test: "wood" matches "OakWoodPlank".
        return f.Length == 0 || identifier.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0;
    }

    // --- persistence (ES3) ---

    private static void EnsureLoaded()
    {
        // Loads only once per run. The fields are set to empty collections before loading, so a
        // load that throws leaves whatever was filled before the exception.
        if (recent != null && favorites != null) return;

        recent = new List<string>();
        favorites = new HashSet<string>();

        if (!quitHookInstalled)
        {
            quitHookInstalled = true;
            Application.quitting += FlushSave;
        }

        try
        {
            if (ES3.KeyExists(RECENT_KEY, SAVE_FILE))
                recent = ES3.Load<List<string>>(RECENT_KEY, SAVE_FILE) ?? new List<string>();
            if (ES3.KeyExists(FAVORITES_KEY, SAVE_FILE))
            {
                List<string> fav = ES3.Load<List<string>>(FAVORITES_KEY, SAVE_FILE);
                if (fav != null) favorites = new HashSet<string>(fav);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("[CustomUI] Could not load item spawner recent/favorites: " + e.Message);
        }
    }

    // Changes inside the delay coalesce into one save. Closing the window and
    // quitting the game flush any pending change as well.
    private static void MarkDirty()
    {
        // The first change starts the delay; later changes before it fires only set dirty.
        dirty = true;

        if (saveRoutine == null && CustomUIManager.Instance != null)
            saveRoutine = CustomUIManager.Instance.StartCoroutine(SaveAfterDelay());
    }

    private static IEnumerator SaveAfterDelay()
    {
        yield return new WaitForSecondsRealtime(SAVE_DELAY_SECONDS);
        // saveRoutine is cleared before flushing, so the next change schedules a new save.
        saveRoutine = null;
        FlushSave();
    }

    private static void FlushSave()
    {
        if (!dirty || recent == null || favorites == null) return;

        // dirty is cleared before the writes, and both lists are written together on every flush.
        dirty = false;

        try
        {
            ES3.Save(RECENT_KEY, recent, SAVE_FILE);
            ES3.Save(FAVORITES_KEY, favorites.ToList(), SAVE_FILE);
        }
        catch (Exception e)
        {
            Debug.LogWarning("[CustomUI] Could not save item spawner recent/favorites: " + e.Message);
        }
    }

    /// <summary>
    /// The identifier moves to the front without duplicates. With 20 entries, a new one goes to
    /// index 0 and the entry pushed to index 20 is trimmed.
    /// </summary>
    private static void AddRecent(string identifier)
    {
        EnsureLoaded();

        recent.Remove(identifier);
        recent.Insert(0, identifier);

        if (recent.Count > RECENT_MAX)
            recent.RemoveRange(RECENT_MAX, recent.Count - RECENT_MAX);

        MarkDirty();
    }

    private static void ToggleFavorite(string identifier)
    {
        EnsureLoaded();

        // Remove returns true only when the item was a favorite, so added is true exactly when it
        // was not.
        bool added = !favorites.Remove(identifier);
        if (added)
            favorites.Add(identifier);

        MarkDirty();

        Debug.Log("[CustomUI] '" + identifier + "' " + (added ? "added to" : "removed from") + " favorites");

        // Items not in the current grid only have their stored state changed.
        if (!cellsByIdentifier.TryGetValue(identifier, out Cell cell) || cell.root == null)
            return;

        ApplyFavoriteTint(cell);

        // Removing one from the currently shown Favorites grid drops it on the spot.
        if (!added && group == FAVORITES_GROUP)
        {
            // The cell is hidden, not destroyed; the next rebuild clears it with the rest.
            cell.root.SetActive(false);
            cellsByIdentifier.Remove(identifier);
            SetShownCount(shownCount - 1);
        }
    }

    // --- cell interaction ----------------------------------------------------

    private class Cell
    {
        /// <summary>
        /// The references a single grid cell needs for retinting, hiding or reordering.
        /// </summary>
        public string identifier;
        public GameObject root;
        public CustomUIElement image;
        public CustomUIElement label;
    }

    // A small handler on each icon tells left from right clicks and tracks the
    // hovered cell so its identifier can be copied with a key press.
    private class CellClickHandler : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Pressing this key while a cell is hovered copies its identifier.
        /// </summary>
        public const KeyCode COPY_KEY = KeyCode.F2;

        public Action onLeftClick;
        public Action onRightClick;
        public string identifier;

        // Only one cell at a time can be hovered.
        private static CellClickHandler hovered;

        /// <summary>
        /// Any other mouse button is ignored.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                onLeftClick?.Invoke();
            else if (eventData.button == PointerEventData.InputButton.Right)
                onRightClick?.Invoke();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Entering a new cell replaces the hovered one even if its exit event has not arrived.
            hovered = this;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (hovered == this)
                hovered = null;
        }

        /// <summary>
        /// Clears hovered when a cell is hidden, for example after removing a favorite, so it
        /// cannot stay the copy target.
        /// </summary>
        private void OnDisable()
        {
            if (hovered == this)
                hovered = null;
        }

        private void Update()
        {
            // Every handler runs this each frame, but only the hovered one reacts to the key.
            if (hovered != this || !Input.GetKeyDown(COPY_KEY)) return;

            GUIUtility.systemCopyBuffer = identifier;
            Debug.Log("[CustomUI] Item spawner: copied '" + identifier + "' to the clipboard");
        }
    }

    // The icon image carries the click handler, so it has to receive raycasts.
    private static void MakeCellInteractive(CustomUIElement element, string identifier)
    {
        // Sets up the icon as the cell's click target, with a tooltip and a click handler.
        if (element == null || element.image == null) return;

        element.image.raycastTarget = true;
        element.image.preserveAspect = true;
        element.SetTooltip(identifier + "\nClick: spawn 1, Shift+click: spawn " + STACK_AMOUNT
            + "\nRight-click: toggle favorite\n" + CellClickHandler.COPY_KEY + ": copy id");

        // The handler is added to the element's root, and its delegates capture the identifier, so
        // each cell acts on its own item.
        CellClickHandler handler = element.root.AddComponent<CellClickHandler>();
        handler.identifier = identifier;
        handler.onLeftClick = delegate () { Spawn(identifier); };
        handler.onRightClick = delegate () { ToggleFavorite(identifier); };
    }

    // Centres the name under its icon and shrinks long names to fit the cell.
    private static void CenterCellLabel(CustomUIElement element)
    {
        // Auto sizing starts at the label's current font size and can shrink it down to 1.
        if (element == null || element.text == null) return;

        element.text.alignment = TMPro.TextAlignmentOptions.Center;
        element.text.enableWordWrapping = false;
        element.text.fontSizeMax = element.text.fontSize;
        element.text.fontSizeMin = 1f;
        element.text.enableAutoSizing = true;
        element.SetPreferredSize(CELL_WIDTH, LABEL_HEIGHT);
    }

    // --- spawning ------------------------------------------------------------

    // Spawned items go straight into the store inventory.
    private static void Spawn(string identifier)
    {
        // Creates the item, optionally sets it to a stack of ten, adds it to the store and records
        // it as recent.
        if (EmporiumEntry.Instance == null || EmporiumEntry.Instance.invElement == null)
        {
            Debug.LogWarning("[CustomUI] No store inventory in this scene, cannot spawn '" + identifier + "'");
            return;
        }

        GameItem item = DirectoryMaster.Item(identifier, true);
        if (item == null) return;

        // The toggle or either Shift key gives a stack; SetAmount runs before the item is added.
        bool ten = stackTen || Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        if (ten)
            item.SetAmount(STACK_AMOUNT);

        GraphUtils.EmporiumTryAdd(item);
        Debug.Log("[CustomUI] Spawned '" + identifier + "' x" + (ten ? STACK_AMOUNT : 1));

        AddRecent(identifier);

        // In the Recent grid the spawned cell moves to the front.
        if (group == RECENT_GROUP && cellsByIdentifier.TryGetValue(identifier, out Cell cell)
            && cell.root != null)
            cell.root.transform.SetAsFirstSibling();
    }

    // --- icons ---------------------------------------------------------------

    private static void StopIconRoutine()
    {
        if (iconRoutine != null && CustomUIManager.Instance != null)
            CustomUIManager.Instance.StopCoroutine(iconRoutine);
        iconRoutine = null;
    }

    // Spawning a real item per identifier to read its background sprite is expensive
    // and would stutter the menu if done in one go. Icons are resolved a few per frame
    // and cached for the rest of the run, so later openings paint at once.
    private static IEnumerator FillIcons(List<Cell> cells)
    {
        // With 50 uncached cells, 20 are resolved, the routine yields a frame, then 20 more, then
        // the last 10.
        int budget = ICONS_PER_FRAME;

        foreach (Cell cell in cells)
        {
            if (!iconCache.TryGetValue(cell.identifier, out Sprite sprite))
            {
                sprite = ResolveIcon(cell.identifier);
                iconCache[cell.identifier] = sprite;
                budget--;
            }

            // The sprite is only assigned while the image element is still alive, and only if it
            // differs from the current one.
            if (sprite != null && cell.image != null && cell.image.IsAlive
                && cell.image.image != null && cell.image.image.sprite != sprite)
                cell.image.image.sprite = sprite;

            if (budget <= 0)
            {
                budget = ICONS_PER_FRAME;
                yield return null;
            }
        }

        // Clearing the handle on completion lets StopIconRoutine skip stopping a finished routine.
        iconRoutine = null;
    }

    // A throwaway item is created to read its background sprite, then destroyed
    // together with its children.
    private static Sprite ResolveIcon(string identifier)
    {
        // Only a GameItemElement with a background image yields a sprite; any other result or an
        // exception gives null.
        GameItem probe = null;
        try
        {
            probe = DirectoryMaster.Create<GameItem>(identifier);

            if (probe is GameItemElement element && element.background != null
                && element.background.image != null)
                return element.background.image.sprite;

            return null;
        }
        catch (Exception e)
        {
            Debug.LogWarning("[CustomUI] Factory for '" + identifier + "' threw while resolving its icon: " + e.Message);
            return null;
        }
        finally
        {
            // The finally block runs on every path. It destroys the probe's GameItem children
            // first and then the probe itself.
            if (probe != null)
            {
                foreach (GameItem child in GraphUtils.FindAllChildrenType<GameItem>(probe))
                    child.Destroy();
                probe.Destroy();
            }
        }
    }
}
