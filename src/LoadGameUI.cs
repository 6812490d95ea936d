using System;
using System.Collections.Generic;
using static FontLoader;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Load game screen, built from a prefab.
///
/// The list is one continuous surface: each entry is a small plate, and the entry
/// the player picked opens a headerless box beneath itself, the previous runs of
/// that save, each with its own load button. Plates are pooled and bound to the
/// content area as the list scrolls.
/// </summary>
public static class LoadGameUI
{
    /// <summary>
    /// Also the localization key of the header and the dialog titles.
    /// </summary>
    public const string WINDOW_ID = "load_game";

    /// <summary>The longest name the plate text field accepts.</summary>
    private const int NAME_LIMIT = 40;

    /// <summary>Date format of a save, the same as the lobby's save catalog.</summary>
    private const string DATE_FORMAT = "dd/MM/yyyy - HH:mm:ss";

    /// <summary>Vertical distance between two plate tops.</summary>
    private const float PLATE_PITCH = 104f;

    /// <summary>Height of a collapsed plate, also the overscan of the visible range.</summary>
    private const float BIND_MARGIN = 96f;

    /// <summary>The prefab instance shown on top of the menu scene, null while the screen is closed.</summary>
    private static CustomUIWindow window;
    /// <summary>The elements of the instance that is open right now.</summary>
    private static LoadGameFrame frame;
    /// <summary>Slot ids of the listed saves, in display order.</summary>
    private static readonly List<int> entries = new List<int>();
    /// <summary>Bound plates by list index.</summary>
    private static readonly Dictionary<int, Plate> bound = new Dictionary<int, Plate>();
    private static readonly Stack<Plate> free = new Stack<Plate>();
    /// <summary>List index (into entries) whose plate has its previous-runs box open, -1 for none.</summary>
    private static int expandedIndex = -1;
    /// <summary>Previous-runs list of the expanded plate, null unless one is open.</summary>
    private static List<SaveHistoryEntry> expandedHistory;
    /// <summary>Extra height the open box adds below its plate.</summary>
    private static float expandedExtra;
    /// <summary>Confirm callback currently bound to the dialog, null while it is hidden.</summary>
    private static Action dialogConfirmAction;
    /// <summary>Plate whose name is being edited right now, null while every name is a label.</summary>
    private static Plate renamingPlate;
    /// <summary>Lowest save version number that is not a demo save.</summary>
    private const int FULL_RELEASE_SAVE_VERSION = 100;

    public static bool IsOpen =>
        window != null && window.IsAlive && window.IsVisible;

    /// <summary>
    /// Opens the load game screen, or re-reads the latest save files and shows it
    /// when it is already open.
    /// </summary>
    public static void Open()
    {
        if (window != null && window.IsAlive)
        {
            SaveFiles.RepairDamagedRuns();
            window.Show();
            // The first rebuild re-reads the slot order so entries[0] is the current newest run.
            // ExpandMostRecent only writes state, so the second rebuild places and binds the
            // plates for it.
            RebuildList();
            ExpandMostRecent();
            RebuildList();
            ShowRepairNotice(null);
            return;
        }

        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[LoadGameUI] No CustomUIManager in the scene, cannot open the load game screen");
            return;
        }

        if (CustomUIManager.Instance.loadGamePrefab == null)
        {
            Debug.LogError("[LoadGameUI] CustomUIManager.loadGamePrefab is not assigned. " +
                           "Run Build > Generate Load Game UI Prefab in the menu scene.");
            return;
        }

        window = CustomUIManager.Instance
            .CreateWindow(WINDOW_ID, null, "menu", CustomUIManager.Instance.loadGamePrefab, CustomUIManager.Style.Auto)
            .SetCloseOnEscape(true)
            .OnClose(OnWindowClosed)
            .GetWindow();

        frame = window.root != null ? window.root.GetComponent<LoadGameFrame>() : null;
        if (frame == null)
        {
            // Closing runs OnWindowClosed, which drops the half-built window.
            Debug.LogError("[LoadGameUI] loadGamePrefab has no LoadGameFrame on its root; regenerate it");
            window.Close();
            return;
        }

        frame.headerTitle.text = LocHelper.GetLocalizedMainMenu(WINDOW_ID);
        frame.backButton.onClick.AddListener(NewGameUIElements.PlayClick);
        frame.discoverButton.onClick.RemoveAllListeners();
        frame.discoverButton.onClick.AddListener(OnDiscoverClicked);
        NewGameUIElements.SetTooltip(frame.discoverButton.gameObject, LocHelper.GetLocalizedUIOrDefault(
            "ui_tooltip_discover_saves", "Scan the save folder for save files added by hand"));

        frame.dialogConfirm.WireHover("confirm");
        frame.dialogCancel.WireHover("cancel");
        frame.dialogConfirm.button.onClick.RemoveAllListeners();
        frame.dialogConfirm.button.onClick.AddListener(OnDialogConfirm);
        frame.dialogCancel.button.onClick.RemoveAllListeners();
        frame.dialogCancel.button.onClick.AddListener(OnDialogCancel);
        frame.dialogConfirm.label.text = LocHelper.GetLocalizedMainMenu("confirm");
        frame.dialogCancel.label.text = LocHelper.GetLocalizedOrDefault("MainMenu", "load_cancel", "Cancel");

        HideDialog();

        // The plates are placed by hand, so the prefab's layout group and size
        // fitter are turned off.
        LayoutGroup layout = frame.content.GetComponent<LayoutGroup>();
        if (layout != null) layout.enabled = false;
        ContentSizeFitter fitter = frame.content.GetComponent<ContentSizeFitter>();
        if (fitter != null) fitter.enabled = false;

        // Plates are bound as the list scrolls.
        frame.scroll.onValueChanged.RemoveAllListeners();
        frame.scroll.onValueChanged.AddListener(_ => RefreshVisible());
        // Damaged runs are repaired before the plates read the saves.
        SaveFiles.RepairDamagedRuns();
        // Filled before ExpandMostRecent, which reads entries[0]. RebuildList maps the expanded
        // index back to its slot through these entries.
        entries.Clear();
        entries.AddRange(SaveUIManager.GetOrderedSlotIds());
        ExpandMostRecent();
        RebuildList();
        window.Show();
        ScrollToTop();
        ShowRepairNotice(null);
    }

    /// <summary>
    /// Text told to the player about files the last Discover or repair put aside, or
    /// about a run the repair could not recover. Consuming, so no notice is repeated.
    /// </summary>
    private static string BuildRepairNotice()
    {
        // Takes the results out of SaveFiles, so a second call finds none.
        List<SaveFiles.RepairResult> recent = SaveFiles.TakeRecentRepairs();
        if (recent.Count == 0) return null;
        System.Text.StringBuilder notice = new System.Text.StringBuilder();
        foreach (SaveFiles.RepairResult repair in recent)
        {
            if (notice.Length > 0) notice.Append("\n\n");
            // Unnamed runs show as "#" and the slot id, for example "#3".
            string run = string.IsNullOrEmpty(repair.runName) ? "#" + repair.slotId : repair.runName;
            // A promotedDay of 0 or more means an earlier day took the latest save's place; below
            // 0 means nothing was left.
            notice.Append(repair.promotedDay >= 0
                ? LocHelper.GetLocalizedOrDefault("MainMenu", "load_damaged_repaired",
                    "The latest save of {0} was damaged (the computer shut down while it was being written) and has been moved aside. The run continues from day {1}.",
                    run, repair.promotedDay)
                : LocHelper.GetLocalizedOrDefault("MainMenu", "load_damaged_lost",
                    "The save of {0} was damaged (the computer shut down while it was being written) and no earlier day is left. Its files have been moved aside in the save folder, not deleted.",
                    run));
        }
        return notice.ToString();
    }

    private static void ShowRepairNotice(string before)
    {
        string notice = BuildRepairNotice();
        if (notice == null && before == null) return;
        // The caller's text comes first, then the repair notice after a blank line. With neither,
        // no dialog opens.
        string body = before == null ? notice : notice == null ? before : before + "\n\n" + notice;
        ShowDialog(LocHelper.GetLocalizedMainMenu(WINDOW_ID), body, null, false);
    }

    /// <summary>
    /// Opens the topmost plate's previous runs. Missing or empty history keeps every
    /// plate shut.
    /// </summary>
    private static void ExpandMostRecent()
    {
        List<SaveHistoryEntry> history = entries.Count > 0 ? SaveFiles.LoadHistory(entries[0]) : null;
        if (history != null && history.Count > 0) SetExpandedState(0, history);
        else SetExpandedState(-1, null);
    }

    public static void Close()
    {
        // When the window is already gone, the state is still cleared.
        if (window != null && window.IsAlive) window.Close();
        else OnWindowClosed();
    }

    /// <summary>
    /// Forgets every reference to the closed prefab instance. The window's
    /// onClose callback and the Close fallback both end here.
    /// </summary>
    private static void OnWindowClosed()
    {
        window = null;
        frame = null;
        entries.Clear();
        bound.Clear();
        // The pooled plates lived inside the closed instance, so the pool must not outlive it.
        free.Clear();
        expandedIndex = -1;
        expandedHistory = null;
        dialogConfirmAction = null;
        renamingPlate = null;
    }

    /// <summary>
    /// Puts the list at its first plate, where a fresh open belongs.
    /// </summary>
    private static void ScrollToTop()
    {
        if (frame == null || frame.scroll == null) return;
        // In a ScrollRect, 1 is the top.
        frame.scroll.verticalNormalizedPosition = 1f;
        RefreshVisible();
    }

    /// <summary>
    /// Rebuilds the bound plates from the sorted slot ids of GetOrderedSlotIds,
    /// keeping the scroll position.
    /// </summary>
    private static void RebuildList()
    {
        if (frame == null) return;
        // Taken before entries are refilled, because expandedIndex points into the old order.
        int openSlot = expandedIndex >= 0 && expandedIndex < entries.Count ? entries[expandedIndex] : -1;
        // Cancelled while slotId still names the slot being edited, so a half-typed name is never
        // saved to another slot.
        EndRename(true);
        entries.Clear();
        entries.AddRange(SaveUIManager.GetOrderedSlotIds());
        // A resort can move the opened plate; it stays open on its slot, or shuts when the slot is gone.
        expandedIndex = openSlot >= 0 ? entries.IndexOf(openSlot) : -1;
        if (expandedIndex < 0) expandedHistory = null;
        // Every plate is unbound because after a resort an index can name a different slot.
        foreach (Plate plate in bound.Values) Unbind(plate);
        bound.Clear();
        UpdateContentHeight();
        RefreshVisible();
    }

    /// <summary>
    /// Y of a plate's top in content space, top at zero, pushed down by the
    /// height of the opened box of any plate above it.
    /// </summary>
    private static float PlateTop(int index)
    {
        // Pitch 104 over a 96-high plate leaves an 8 gap. Index 3 with plate 1 open and extra 246:
        // 312 + 246 = 558.
        float top = index * PLATE_PITCH;
        if (expandedIndex >= 0 && index > expandedIndex) top += expandedExtra;
        return top;
    }

    private static float PlateBottom(int index) => PlateTop(index) + BIND_MARGIN
        + (index == expandedIndex ? expandedExtra : 0f);

    /// <summary>
    /// Resizes the content area to the bottom of the last plate, never below one
    /// viewport height.
    /// </summary>
    private static void UpdateContentHeight()
    {
        int n = entries.Count;
        float bottom = n > 0 ? PlateBottom(n - 1) : 0f;
        // At least one viewport high, 797, so a short list still fills the scroll area.
        frame.content.sizeDelta = new Vector2(frame.content.sizeDelta.x, Mathf.Max(bottom, 797f));
    }

    /// <summary>
    /// Fills and frees plates so exactly the ones the viewport can show are bound.
    /// </summary>
    private static void RefreshVisible()
    {
        if (frame == null || frame.content == null) return;

        float scroll = frame.content.anchoredPosition.y;
        float viewport = frame.scroll.viewport != null ? frame.scroll.viewport.rect.height : 797f;
        // The viewport rect can report zero before layout has run; 797 is also the minimum content
        // height.
        if (viewport <= 0f) viewport = 797f;

        // Overscanned by BIND_MARGIN at both edges so plates are bound before they
        // enter the viewport.
        float visTop = scroll - BIND_MARGIN;
        float visBottom = scroll + viewport + BIND_MARGIN;

        int first = -1;
        int last = -1;
        for (int i = 0; i < entries.Count; i++)
        {
            // Tops only grow with the index, so the scan skips plates above the range and stops at
            // the first one below it.
            if (PlateBottom(i) <= visTop) continue;
            if (PlateTop(i) >= visBottom) break;
            if (first < 0) first = i;
            last = i;
        }

        List<int> done = null;
        foreach (int index in bound.Keys)
        {
            // first < 0 means no plate is in range, so every bound plate is released. The keys are
            // collected first because the dictionary cannot change while it is being enumerated.
            if (index < first || index > last || first < 0)
            {
                if (done == null) done = new List<int>();
                done.Add(index);
            }
        }
        if (done != null)
            foreach (int index in done)
            {
                Unbind(bound[index]);
                bound.Remove(index);
            }

        if (first < 0) return;
        for (int i = first; i <= last; i++)
        {
            if (bound.ContainsKey(i)) continue;
            // Pooled plates are reused before a new one is built.
            Plate plate = free.Count > 0 ? free.Pop() : BuildPlateView();
            Bind(plate, i);
            bound[i] = plate;
        }
    }

    /// <summary>
    /// Builds one reusable plate inside the content area; a bind writes its content.
    /// </summary>
    private static Plate BuildPlateView()
    {
        Plate p = new Plate();
        p.root = NewGameUIElements.NewRect(frame.content, "Plate", 0, 0, 900f, BIND_MARGIN);

        // The body fills the plate and carries the press that opens or shuts it.
        RectTransform bodyRect = NewGameUIElements.NewRect(p.root, "Body", 0, 0,
            900f, BIND_MARGIN);
        p.fill = bodyRect.gameObject.AddComponent<Image>();
        p.fill.color = Color.clear;
        p.fill.raycastTarget = true;
        WildNetworkSlot slot = bodyRect.gameObject.AddComponent<WildNetworkSlot>();
        slot.id = "plate";
        // The closures capture the plate, not an index, so a recycled plate acts on whatever slot
        // it is bound to when pressed. An unbound plate has index and slotId -1, which the
        // handlers reject.
        slot.onClick = _ => ToggleExpanded(p);

        NewGameUIElements.NewImage(bodyRect, "Border", 0f, 0f, 900f, BIND_MARGIN,
            frame.frame2Square, NewGameStyle.LOAD_PLATE_BORDER_COLOR);
        NewGameUIElements.NewImage(bodyRect, "IconPlate", 2f, 2f, 64f, 92f, null,
            NewGameStyle.LOAD_ICON_PLATE_COLOR);
        NewGameUIElements.NewImage(bodyRect, "Ring", 12f, 27f, 42f, 42f, frame.iconRing, Color.white);
        p.icon = NewGameUIElements.NewImage(bodyRect, "Icon", 12f, 27f, 38f, 38f, null, Color.white);

        // The Title label starts a rename when pressed; the input field later takes
        // the same place.
        p.title = NewGameUIElements.NewText(frame, bodyRect, "Title", 82f, 13f, 308f, 38f,
            FontRole.Lubrifont, 32f, NewGameStyle.LOAD_TITLE_COLOR, TextAlignmentOptions.CaplineLeft, false);
        WildNetworkUI.AutoSize(p.title, 18f);
        p.title.raycastTarget = true;
        WildNetworkSlot nameSlot = p.title.gameObject.AddComponent<WildNetworkSlot>();
        nameSlot.id = "rename";
        nameSlot.onClick = _ => BeginRename(p);
        nameSlot.onHover = (_, entering) =>
            p.title.color = entering ? NewGameStyle.BUTTON_HOVER : NewGameStyle.LOAD_TITLE_COLOR;
        p.info = NewGameUIElements.NewText(frame, bodyRect, "Info", 82f, 56f, 308f, 27f,
            FontRole.Noto_Sans_Normal, 20f, NewGameStyle.LOAD_INFO_COLOR,
            TextAlignmentOptions.CaplineLeft, false);
        WildNetworkUI.AutoSize(p.info, 12f);
        p.date = NewGameUIElements.NewText(frame, bodyRect, "Date", 310f, 21f, 260f, 25f,
            FontRole.Noto_Sans_Normal, 18f, NewGameStyle.LOAD_DATE_COLOR,
            TextAlignmentOptions.CaplineRight, false);
        p.version = NewGameUIElements.NewText(frame, bodyRect, "Version", 310f, 50f, 260f, 25f,
            FontRole.Noto_Sans_Normal, 18f, NewGameStyle.LOAD_VERSION_COLOR,
            TextAlignmentOptions.CaplineRight, false);
        WildNetworkUI.AutoSize(p.version, 12f);
        NewGameUIElements.NewImage(bodyRect, "Separator", 586f, 16f, 2f, 64f, null, NewGameStyle.SEPARATOR);
        NewGameCommonButton.Build(frame, bodyRect, "LoadLatest", 604f, 27f, 192f, 42f,
            LocHelper.GetLocalizedOrDefault("MainMenu", "load_latest", "Load Latest"), () => OnLoadClicked(p.slotId, null));
        float iconBtn = 32f;
        NewGameUIElements.NewIconButton(bodyRect, "Duplicate", 810f, 32f, iconBtn,
            frame.duplicateNormal, frame.duplicateHover, null, () => OnDuplicateClicked(p.slotId));
        NewGameUIElements.NewIconButton(bodyRect, "Delete", 854f, 32f, iconBtn,
            frame.deleteNormal, frame.deleteHover, null, () => OnDeleteClicked(p.slotId));

        return p;
    }

    /// <summary>
    /// Writes one plate's content: save data, sprite and place in the container.
    /// An expanded plate also gets its previous-runs box rebuilt.
    /// </summary>
    private static void Bind(Plate plate, int index)
    {
        plate.index = index;
        plate.slotId = entries[index];
        plate.data = SaveUIManager.GetPreview(plate.slotId);
        plate.root.gameObject.SetActive(true);
        WildNetworkUI.SetRect(plate.root, 0, PlateTop(index), 900f, BIND_MARGIN);
        plate.fill.color = index == expandedIndex
            ? NewGameStyle.LOAD_EXPANDED_FILL : Color.clear;

        SavePreviewData data = plate.data;
        if (data == null)
        {
            plate.title.text = "";
            plate.info.text = "";
            plate.date.text = "";
            plate.version.text = "";
            plate.icon.enabled = false;
            return;
        }

        // An error in one save's fields is logged instead of thrown, so it cannot break the
        // RefreshVisible loop and stop the other plates from binding.
        try
        {
            plate.title.text = data.GetDisplayName();
            plate.info.text = DayAndMoney(data.dayCount, data.credit);
            plate.date.text = data.lastSaveDateTime.ToString(DATE_FORMAT);
            plate.version.text = LocHelper.GetLocalizedOrDefault("MainMenu", "load_version", "Version: {0}", data.version);

            Sprite icon = ResolveIcon(data);
            plate.icon.sprite = icon;
            plate.icon.enabled = icon != null;
            if (icon != null)
                NewGameUIElements.FitPixelArt(plate.icon, 12f, 27f, 42f, 38f);
        }
        catch (Exception ex)
        {
            Debug.LogError($"[LoadGameUI] Slot {plate.slotId} plate could not be fully filled: {ex}");
        }

        if (index == expandedIndex && expandedHistory != null)
            BuildExpanded(plate, expandedHistory);
    }

    /// <summary>
    /// Returns a plate to the pool and destroys its expanded box.
    /// </summary>
    private static void Unbind(Plate plate)
    {
        // Cancelled first so an edit in progress is never written to the slot this plate shows
        // next.
        if (renamingPlate == plate) EndRename(true);
        // The box is built for one slot's history, so it cannot travel with the recycled plate.
        if (plate.expanded != null) UnityEngine.Object.Destroy(plate.expanded.gameObject);
        plate.expanded = null;
        plate.index = -1;
        plate.slotId = -1;
        plate.data = null;
        plate.root.gameObject.SetActive(false);
        free.Push(plate);
    }

    private static Plate BoundPlate(int slotId)
    {
        foreach (Plate plate in bound.Values)
            if (plate.slotId == slotId) return plate;
        return null;
    }

    /// <summary>The "<day> | <money>" line of a plate's and a previous run's info row.</summary>
    private static string DayAndMoney(int dayCount, int credit) =>
        LocHelper.GetLocalizedMechanic("mech_day_label", dayCount)
        + " | "
        + LocHelper.GetLocalizedUI("network_ui_cost", credit);

    private static Sprite ResolveIcon(SavePreviewData data)
    {
        Sprite icon = IconProvider.Instance != null ? IconProvider.Instance.GetIcon(data.startType, data.startScenarioId) : null;
        if (icon == null && data.startType == NewGameData.StartType.MODDED)
        {
            // A modded scenario's icon, looked up by its key.
            StartingScenario scenario = StartingScenario.Get(data.startScenarioId);
            if (scenario != null && !string.IsNullOrEmpty(scenario.iconKey)
                && CustomUIManager.Instance != null)
                icon = CustomUIManager.Instance.GetSprite(scenario.iconKey);
        }
        return icon;
    }

    /// <summary>
    /// Opens or shuts a plate's previous-runs box.
    /// </summary>
    private static void ToggleExpanded(Plate plate)
    {
        // Ignored while a name is being edited, and on a plate that is not bound.
        if (renamingPlate != null || plate.index < 0) return;
        NewGameUIElements.PlayClick();
        int index = plate.index;
        if (expandedIndex == index)
        {
            SetExpanded(-1, null);
            return;
        }
        List<SaveHistoryEntry> history = SaveFiles.LoadHistory(plate.slotId);
        // A slot without earlier runs shuts any open box rather than opening an empty one.
        if (history.Count == 0)
        {
            SetExpanded(-1, null);
            return;
        }
        SetExpanded(index, history);
    }

    /// <summary>
    /// Switches which plate's box is open: the bound plates are dropped and the
    /// visible ones rebound for the new layout. The scroll position is not touched.
    /// </summary>
    private static void SetExpanded(int index, List<SaveHistoryEntry> history)
    {
        SetExpandedState(index, history);
        foreach (Plate plate in bound.Values) Unbind(plate);
        bound.Clear();
        UpdateContentHeight();
        RefreshVisible();
    }

    /// <summary>
    /// Writes the expanded plate and its reserved height without rebinding anything,
    /// for callers that rebuild the list themselves right after.
    /// </summary>
    private static void SetExpandedState(int index, List<SaveHistoryEntry> history)
    {
        expandedIndex = index;
        expandedHistory = history;
        // The box starts 2 units above the plate's bottom, so it adds 2 less than its height.
        // Three rows: box 248, extra 246, plate bottom at top + 96 + 246.
        expandedExtra = history != null ? ExpandedBoxHeight(history.Count) - 2f : 0f;
    }

    /// <summary>
    /// Total height of the expanded box: top padding, the rows with their spacing,
    /// then the space and border under the last row.
    /// </summary>
    private static float ExpandedBoxHeight(int rowCount)
    {
        float rows = rowCount * 64f
            + (rowCount - 1) * 10f;
        // Top padding 18, rows, 10 below the last row, 8 of bottom border. Three rows: 3*64 + 2*10
        // + 36 = 248; one row: 100. Callers only pass a history with at least one run.
        return 18f + rows + 10f
            + 8f;
    }

    /// <summary>
    /// Builds the previous-runs box: one headerless row per run with its own load
    /// button.
    /// </summary>
    private static void BuildExpanded(Plate plate, List<SaveHistoryEntry> history)
    {
        int rows = history.Count;
        float boxHeight = ExpandedBoxHeight(rows);
        // The content area between the top padding and the bottom border.
        float areaHeight = boxHeight - 18f
            - 10f - 8f;
        // Placed at 94 on a 96-high plate, so its top 2 units overlap the plate.
        RectTransform box = NewGameUIElements.NewRect(plate.root, "Expanded",
            12f, 94f,
            876f, boxHeight);

        // The box backdrop catches presses on its empty margins.
        Image boxFill = box.gameObject.AddComponent<Image>();
        boxFill.color = Color.clear;
        boxFill.raycastTarget = true;
        NewGameUIElements.NewImage(box, "Border", 0f, 0f,
            876f, boxHeight,
            frame.frame2Square, NewGameStyle.LOAD_PLATE_BORDER_COLOR);
        NewGameUIElements.NewImage(box, "BorderBottom", 0f, boxHeight - 8f,
            876f, 8f,
            null, NewGameStyle.LOAD_PLATE_BORDER_COLOR);
        RectTransform rowsRect = NewGameUIElements.NewRect(box, "Rows",
            70f, 18f, 716f, areaHeight);

        for (int i = 0; i < rows; i++)
        {
            SaveHistoryEntry entry = history[i];
            // Row pitch 74 is a 64 row plus a 10 gap. The separator sits at 64 + 4 and is 2 high,
            // centred in that gap.
            float top = i * 74f;

            // One row: day and money, the date, a rule and the load button.
            RectTransform col = NewGameUIElements.NewRect(rowsRect, "Row", 0f, top, 716f, 64f);
            TextMeshProUGUI info = NewGameUIElements.NewText(frame, col, "Info", 0, 25,
                308, 27, FontRole.Noto_Sans_Normal, 20, NewGameStyle.LOAD_INFO_COLOR, TextAlignmentOptions.CaplineLeft);
            WildNetworkUI.AutoSize(info, 12f);
            info.text = DayAndMoney(entry.dayCount, entry.credit);
            NewGameUIElements.NewText(frame, col, "Date", 228, 25,
                260, 25, FontRole.Noto_Sans_Normal, 18, NewGameStyle.LOAD_DATE_COLOR,
                TextAlignmentOptions.CaplineRight).text
                = entry.saveDateTime.ToString(DATE_FORMAT);
            NewGameUIElements.NewImage(col, "Rule", 504f, 0f, 2f, 64f, null, NewGameStyle.SEPARATOR);
            // Copied into locals so each row's button keeps the file, slot and version it was
            // built with.
            string runFile = entry.file;
            int slotId = plate.slotId;
            string runVersion = entry.version;
            NewGameCommonButton.Build(frame, col, "Load", 522f, 12f, 192f, 42f,
                LocHelper.GetLocalizedMainMenu("load_button"), () => OnLoadClicked(slotId, runFile, runVersion));
            if (i < rows - 1)
                NewGameUIElements.NewImage(rowsRect, "RowSeparator", 0f,
                    top + 64f + 4f,
                    716f, 2f, null, NewGameStyle.SEPARATOR);
        }
        plate.expanded = box;
    }

    private static void OnLoadClicked(int slotId, string file, string version = null)
    {
        if (renamingPlate != null || slotId < 0) return;
        NewGameUIElements.PlayClick();
        SavePreviewData data = SaveUIManager.GetPreview(slotId);
        // Null file means the slot's latest save.
        string loadFile = file ?? SaveFiles.Slot(slotId);
        // A slot deleted or moved on disk would otherwise load a fresh run silently.
        if (!System.IO.File.Exists(SaveFiles.AbsolutePath(loadFile)))
        {
            // A missing latest save removes the whole slot. A missing earlier run only means the
            // open history is stale, so the box is shut and re-read on the next open.
            if (file == null) SaveFiles.DeleteSlot(slotId);
            else SetExpanded(-1, null);
            RebuildList();
            ShowDialog(LocHelper.GetLocalizedMainMenu(WINDOW_ID),
                LocHelper.GetLocalizedOrDefault("MainMenu", "load_save_missing", "Save file not found. The entry has been removed."), null, false);
            return;
        }
        // A save damaged by a shutdown fails its check; name it instead of
        // silently loading a fresh run.
        if (!SaveFiles.IsSaveFileIntact(SaveFiles.AbsolutePath(loadFile), out var readFailure))
        {
            Debug.LogError($"[LoadGameUI] {loadFile} is damaged ({readFailure}) and will not be loaded");
            // The latest save has its run repaired; an older run's file is moved aside.
            if (file == null) SaveFiles.RepairDamagedRun(slotId, null);
            else SaveFiles.QuarantineFile(file);
            SetExpanded(-1, null);
            RebuildList();
            ShowRepairNotice(file != null
                ? LocHelper.GetLocalizedOrDefault("MainMenu", "load_save_damaged",
                    "This save file is damaged (the computer shut down while it was being written) and cannot be loaded. It has been moved aside in the save folder.")
                : null);
            return;
        }
        Action loadAction = () => LoadSlot(slotId, file);

        string currentLocale = LocHelper.GetCurrentLocaleCode();
        if (data != null && !string.IsNullOrEmpty(data.startLocale) && data.startLocale != currentLocale)
        {
            Action loadAfterLocale = loadAction;
            // Wraps the load so the player first confirms the language warning. When the demo
            // warning also applies, it shows first and its confirm opens this one, so the order is
            // demo, then locale, then load.
            loadAction = () => ShowDialog(LocHelper.GetLocalizedMainMenu(WINDOW_ID),
                LocHelper.GetLocalizedMainMenu("load_locale_mismatch_warning", data.startLocale, currentLocale),
                loadAfterLocale, true);
        }

        // An earlier run is judged by its own version, the latest by the preview's.
        string saveVersion = version ?? data?.version;
        if (IsDemoSaveVersion(saveVersion))
        {
            ShowDialog(LocHelper.GetLocalizedMainMenu(WINDOW_ID), GetDemoSaveWarning(), loadAction, true);
            return;
        }

        loadAction();
    }

    /// <summary>
    /// A save is a demo save when the first number in its version string is below
    /// FULL_RELEASE_SAVE_VERSION.
    /// </summary>
    private static bool IsDemoSaveVersion(string version)
    {
        if (string.IsNullOrEmpty(version)) return false;
        // Only the first run of digits counts: "build 87" gives 87, a demo save; "112.4" gives
        // 112. No digits, or too many to fit an int, counts as not a demo.
        var match = System.Text.RegularExpressions.Regex.Match(version, @"\d+");
        return match.Success && int.TryParse(match.Value, out int build) && build < FULL_RELEASE_SAVE_VERSION;
    }

    private static string GetDemoSaveWarning() =>
        LocHelper.GetLocalizedOrDefault("MainMenu", "load_demo_save_warning",
            "You are about to load a save file from the demo. The save is compatible, but you will <color=#CC4849><b>miss the new characters' stories and other new content</b></color>, and the game <color=#CC4849><b>may be unstable</b></color>. We <color=#CC4849><b>strongly recommend starting a new game</b></color>. Load anyway?");

    /// <summary>
    /// Hands the chosen slot and file to NewGameData and enters the game.
    /// </summary>
    private static void LoadSlot(int slotId, string file)
    {
        // A null saveFile loads the slot's latest save.
        NewGameData.Instance.saveSlot = slotId;
        NewGameData.Instance.saveFile = file;
        // The window is closed before the game starts.
        Close();
        MainMenuUIController.Instance.StartNewGameClick();
    }

    /// <summary>
    /// Copies the selected slot into a fresh one via SaveFiles.DuplicateSlot and
    /// lists it.
    /// </summary>
    private static void OnDuplicateClicked(int slotId)
    {
        if (renamingPlate != null || slotId < 0) return;
        NewGameUIElements.PlayClick();
        SavePreviewData data = SaveUIManager.GetPreview(slotId);
        string copyName = LocHelper.GetLocalizedOrDefault("MainMenu", "load_copy_name", "{0} (copy)",
            data != null ? data.GetDisplayName() : "");
        // DuplicateSlot returns a negative slot on failure. Without a preview the copy name is
        // formatted with an empty name.
        if (SaveFiles.DuplicateSlot(slotId, copyName) < 0)
        {
            ShowDialog(LocHelper.GetLocalizedMainMenu(WINDOW_ID),
                LocHelper.GetLocalizedOrDefault("MainMenu", "load_duplicate_failed", "The save could not be copied."), null, false);
            return;
        }
        RebuildList();
    }

    /// <summary>
    /// Asks for confirmation, then deletes the slot via SaveFiles.DeleteSlot and
    /// relists.
    /// </summary>
    private static void OnDeleteClicked(int slotId)
    {
        if (renamingPlate != null || slotId < 0) return;
        NewGameUIElements.PlayClick();
        // The confirm captures slotId itself, so it deletes that slot even if the plate is rebound
        // while the dialog is open.
        ShowDialog(LocHelper.GetLocalizedOrDefault("MainMenu", "load_delete_title", "Delete Save"), LocHelper.GetLocalizedUI("ui_delete_save"), () =>
        {
            SaveFiles.DeleteSlot(slotId);
            // Shuts the box only when it belongs to the deleted slot.
            if (expandedIndex >= 0 && expandedIndex < entries.Count && entries[expandedIndex] == slotId)
                SetExpanded(-1, null);
            RebuildList();
        }, true);
    }

    /// <summary>
    /// Discover: registers every save file in the save folder that no slot refers to
    /// (via SaveFiles.ScanAndRegisterOrphans) and reports how many were added.
    /// </summary>
    private static void OnDiscoverClicked()
    {
        if (renamingPlate != null) return;
        NewGameUIElements.PlayClick();
        List<int> registered = SaveFiles.ScanAndRegisterOrphans();
        // Newly registered runs are repaired too.
        SaveFiles.RepairDamagedRuns();
        Debug.Log($"[LoadGameUI] Discover registered {registered.Count} save file(s)");
        RebuildList();
        ShowRepairNotice(registered.Count == 0
            ? LocHelper.GetLocalizedOrDefault("MainMenu", "load_discover_none", "No new save file was found in the save folder.")
            : LocHelper.GetLocalizedOrDefault("MainMenu", "load_discover_found", "{0} save file(s) added to the list.", registered.Count));
    }

    /// <summary>
    /// Swaps the plate's name label for an editable input field.
    /// </summary>
    private static void BeginRename(Plate plate)
    {
        if (renamingPlate != null || plate.data == null || plate.index < 0) return;
        NewGameUIElements.PlayClick();
        // The input field is built once per plate and kept through recycling.
        if (plate.rename == null)
        {
            plate.rename = NewGameUIElements.NewInputField(frame, plate.title.transform.parent, "Rename",
                82f, 13f, 308f, 38f, FontRole.Lubrifont, 32f, NewGameStyle.LOAD_TITLE_COLOR, NAME_LIMIT);
            plate.rename.onEndEdit.AddListener(_ =>
            {
                // Only the rename still in progress is ended; an end-edit after EndRename has
                // already run, for example from an unbind, is ignored. Escape cancels.
                if (renamingPlate == plate) EndRename(plate.rename.wasCanceled);
            });
        }
        renamingPlate = plate;
        plate.title.gameObject.SetActive(false);
        plate.rename.gameObject.SetActive(true);
        plate.rename.text = plate.data.GetDisplayName();
        plate.rename.ActivateInputField();
        plate.rename.Select();
    }

    /// <summary>
    /// Closes the name input field, keeps the trimmed name (a name equal to the
    /// start-type default is stored as none) and swaps the plate label back.
    ///
    /// Unbinding a plate while editing cancels, so the recycled plate is never
    /// renamed.
    /// </summary>
    private static void EndRename(bool cancel)
    {
        Plate plate = renamingPlate;
        if (plate == null) return;
        // Cleared before the field is hidden, so any end-edit that follows finds no rename in
        // progress.
        renamingPlate = null;
        if (!cancel && plate.data != null && plate.slotId >= 0)
        {
            string name = plate.rename.text.Trim();
            string defaultName = NewGameData.GetStartDisplayName(plate.data.startType, plate.data.startScenarioId);
            if (name != plate.data.GetDisplayName())
            {
                // Stored as null when the name equals the start-type default, so the plate keeps
                // showing the default name.
                SaveFiles.RenameSlot(plate.slotId, name == defaultName ? null : name);
                // Keeps the old preview if the re-read returns null.
                plate.data = SaveUIManager.GetPreview(plate.slotId) ?? plate.data;
                plate.title.text = plate.data.GetDisplayName();
            }
        }
        plate.rename.gameObject.SetActive(false);
        plate.title.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows a text dialog inside the load game window.
    /// </summary>
    private static void ShowDialog(string title, string body, Action onConfirm, bool showCancel)
    {
        if (frame == null || frame.dialogRoot == null) return;
        dialogConfirmAction = onConfirm;
        frame.dialogTitle.text = title;
        frame.dialogText.text = body;
        // Without cancel the dialog is a notice; a null onConfirm makes confirm only hide it.
        frame.dialogCancel.button.gameObject.SetActive(showCancel);
        frame.dialogRoot.SetActive(true);
    }

    /// <summary>
    /// Hides the dialog and forgets its confirm callback.
    /// </summary>
    private static void HideDialog()
    {
        dialogConfirmAction = null;
        if (frame != null && frame.dialogRoot != null) frame.dialogRoot.SetActive(false);
    }

    private static void OnDialogConfirm()
    {
        NewGameUIElements.PlayClick();
        // Copied and hidden before the call because the action may open the next dialog, such as
        // the locale warning after the demo warning; hiding afterwards would shut that dialog and
        // drop its callback.
        Action action = dialogConfirmAction;
        HideDialog();
        action?.Invoke();
    }

    private static void OnDialogCancel()
    {
        NewGameUIElements.PlayClick();
        HideDialog();
    }

    // ── Plate view ──────────────────────────────────────────────────────────

    /// <summary>
    /// The recyclable elements of one list plate, with the save data it shows.
    /// </summary>
    private class Plate
    {
        /// <summary>
        /// Both are -1 while the plate sits unbound in the pool.
        /// </summary>
        public int index = -1;
        public int slotId = -1;
        public SavePreviewData data;
        public RectTransform root;
        public Image fill;
        public Image icon;
        public TextMeshProUGUI title;
        public TextMeshProUGUI info;
        public TextMeshProUGUI date;
        public TextMeshProUGUI version;
        public TMP_InputField rename;
        public RectTransform expanded;
    }
}
