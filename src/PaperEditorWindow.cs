/*
 * Runs a tabbed control window for a paper book editor, rebuilding the whole UI from the shared
 * PaperEditor on each change instead of patching individual widgets. Open stores the editor and
 * subscribes to its Changed event, which only raises a pending flag. Tick performs the rebuild
 * later, once no text field has focus. Build recreates the window under one fixed id, keeps its
 * position and hidden state, and fills the scroll area from the active tab's builder. Most field
 * helpers compare the typed value with the value captured at build time and call the editor's
 * setter only on a real change, after which the next rebuild shows fresh values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QFSW.QC;
using UnityEngine;

// The paper editor's control window. It holds the sections as tabs and is
// rebuilt whenever the editor reports a change.
public static class PaperEditorWindow
{
    /// <summary>
    /// Used to create the window, to look up the previous window during a rebuild, and to close it,
    /// so all three must agree on this one id.
    /// </summary>
    public const string WINDOW_ID = "paper_editor_window";

    /// <summary>
    /// The scroll area takes 860 of the 1000 height; the remaining 140 holds the status line, the
    /// summary line and the row of tab buttons above it.
    /// </summary>
    private const float WIDTH = 470f;
    private const float HEIGHT = 1000f;
    private const float SCROLL_HEIGHT = 860f;

    /// <summary>
    /// The editor every tab reads from and writes to. Open sets it, and Build does nothing while it
    /// is null, so Open has to be called before Tick or any tab button can build.
    /// </summary>
    private static PaperEditor editor;
    /// <summary>
    /// The editor that RequestRebuild is currently attached to. Keeping it apart from editor lets
    /// Open skip re-subscribing to the same editor and detach from a previous one.
    /// </summary>
    private static PaperEditor subscribedEditor;
    /// <summary>
    /// Set by the editor's Changed event and consumed by Tick. Build also clears it, so a direct
    /// rebuild satisfies any request already queued.
    /// </summary>
    private static bool pendingRebuild;
    /// <summary>
    /// True only across the CreateWindow call in Build; the close callback reads it to tell a
    /// replacement apart from a real close.
    /// </summary>
    private static bool rebuilding;
    /// <summary>
    /// The live window, or null after Close or after the user closes it; while null, Tick drops
    /// rebuild requests.
    /// </summary>
    private static CustomUIWindow window;
    /// <summary>
    /// Selections in the New book form. They are static so they survive rebuilds, and the Book tab
    /// clamps them on every build because the mod and starter lists can change in between.
    /// </summary>
    private static int newModIndex, newStarterIndex;
    /// <summary>
    /// Results of the last validation run. Null means checks have not run since the last
    /// ClearIssues, which is different from an empty list, meaning checks ran and found nothing.
    /// </summary>
    private static List<PaperEditorValidation.Issue> lastIssues;

    #region Windows

    /// <summary>
    /// A hidden window counts as not open, even though it is still alive and can be shown again.
    /// </summary>
    public static bool IsOpen => window != null && window.IsAlive && window.IsVisible;

    public static void Open(PaperEditor target)
    {
        // Example: Open(A) twice subscribes A only once; a later Open(B) removes the handler from
        // A, adds it to B and records B, so only one editor drives rebuilds at a time.
        editor = target;
        if (subscribedEditor != editor)
        {
            if (subscribedEditor != null) subscribedEditor.Changed -= RequestRebuild;
            editor.Changed += RequestRebuild;
            subscribedEditor = editor;
        }
        // Builds immediately instead of waiting for Tick, so the window appears in the same call.
        Build();
    }

    public static void Hide()
    {
        // Hiding keeps the window alive; Build keeps a hidden window hidden and SetVisible(true)
        // can show it again.
        if (window != null && window.IsAlive) window.Hide();
    }

    public static void Close()
    {
        // After the reference is cleared, Tick ignores rebuild requests until Open builds a new
        // window.
        CustomUIManager.Instance?.CloseWindow(WINDOW_ID);
        window = null;
    }

    public static void SetVisible(bool visible)
    {
        // Without a live window there is nothing to show or hide; the call is ignored instead of
        // building one.
        if (window == null || !window.IsAlive) return;
        if (visible) window.Show();
        else window.Hide();
    }

    public static bool Contains(GameObject go)
        => window != null && window.IsAlive && go != null && go.transform.IsChildOf(window.root.transform);

    // Dragging the paper in the middle of a control (sliders) must not also
    // start a drag of the paper, and scroll must not zoom it.
    public static bool PointerOverWindow()
    {
        // Only a visible, live window can be under the pointer; a hidden window never blocks paper
        // input.
        if (window == null || !window.IsAlive || !window.IsVisible) return false;
        var canvas = window.root.GetComponentInParent<Canvas>();
        // An overlay canvas needs a null camera for RectangleContainsScreenPoint; other render
        // modes use the canvas's world camera.
        var cam = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
        if (RectTransformUtility.RectangleContainsScreenPoint(window.Rect, Input.mousePosition, cam)) return true;
        // The sprite picker, found by its window id, also counts as part of the window and is
        // tested with the camera chosen from the control window's canvas.
        var picker = CustomUIManager.Instance?.GetWindow("paper_sprite_picker");
        return picker != null && picker.IsAlive && picker.IsVisible
            && RectTransformUtility.RectangleContainsScreenPoint(picker.Rect, Input.mousePosition, cam);
    }

    public static void UpdateStatus(string text)
    {
        // Updates only the existing status label, without a rebuild, so a focused text field keeps
        // its focus.
        if (window == null || !window.IsAlive) return;
        // Empty or null text becomes a single space, the same way Build fills this label.
        window.Get("status")?.SetText(string.IsNullOrEmpty(text) ? " " : text);
    }

    /// <summary>
    /// The next build of the Check tab goes back to its description text instead of showing the old
    /// findings.
    /// </summary>
    public static void ClearIssues() => lastIssues = null;

    /// <summary>
    /// Only flags the request, so several Changed events before the next Tick result in a single
    /// rebuild.
    /// </summary>
    private static void RequestRebuild() => pendingRebuild = true;

    // Editable fields rebuild on Changed; while a text field has focus the
    // rebuild waits so typing is not interrupted.
    public static void Tick()
    {
        // Nothing to do unless a change was reported since the last build.
        if (!pendingRebuild) return;
        // The focus check comes before clearing the flag, so the request stays pending and runs on
        // the first Tick after the text field loses focus.
        if (StoreUIManager.IsTextFieldFocused()) return;
        pendingRebuild = false;
        // If the window was closed meanwhile, the request is dropped instead of reopening the
        // window.
        if (window != null && window.IsAlive) Build();
    }

    #endregion

    #region Control window

    /// <summary>
    /// The order must match the switch in Build: ActiveTab is both the index of the disabled tab
    /// button and the case that builds the content, and any index not in 0–5 builds the Check tab.
    /// </summary>
    private static readonly string[] TABS =
        { "Book", "Pages", "Elements", "Inspector", "Palette", "Tools", "Check" };

    private static void Build()
    {
        // Build does nothing before a UI manager exists or before Open has supplied an editor.
        if (CustomUIManager.Instance == null || editor == null) return;
        pendingRebuild = false;

        // Position and visibility are read from the old window before CreateWindow replaces it
        // under the same id.
        var existing = CustomUIManager.Instance.GetWindow(WINDOW_ID);
        var position = existing != null && existing.IsAlive ? existing.Rect.anchoredPosition : (Vector2?)null;
        // True when there is no live previous window, so a first build is shown; only a live
        // window that was hidden stays hidden.
        var wasVisible = existing == null || !existing.IsAlive || existing.IsVisible;

        // the replaced window's close callback runs while rebuilding and must
        // not stop editing.
        rebuilding = true;
        // Passing the fixed id makes each rebuild replace the previous window rather than add
        // another.
        var b = CustomUIManager.Instance.CreateWindow(WINDOW_ID, "Paper Editor", "rear",
                style: CustomUIManager.Style.Auto)
            .SetSize(WIDTH, HEIGHT)
            .SetDraggable(true)
            .OnClose(() =>
            {
                // During a replacement the flag is set, so closing the old window neither clears
                // the reference nor stops editing.
                if (rebuilding) return;
                window = null;
                // A real close by the user ends the editing session as well as dropping the window
                // reference.
                if (editor != null && editor.IsEditing) editor.StopEditing();
            });
        // Reset straight after creation, so any later close of this window runs the full callback.
        rebuilding = false;

        // The id lets UpdateStatus find this label and change its text without a rebuild.
        b.AddLabel(string.IsNullOrEmpty(editor.Status) ? " " : editor.Status, id: "status");

        if (editor.IsEditing)
        {
            var location = editor.EditingTemplate != null ? $"template '{editor.EditingTemplate}'" :
                $"page {editor.Ui.CurrentPage + 1}/{Mathf.Max(1, editor.Data.pages.Count)}";
            b.AddLabel($"{editor.Entry.fullId}   {location}   {editor.Selection.Count} selected" +
                       (editor.Dirty ? "   (unsaved)" : ""));
        }

        b.BeginRow(2f);
        for (int i = 0; i < TABS.Length; i++)
        {
            // Copied per iteration so each button's closure keeps its own tab number instead of
            // the loop's final value.
            var index = i;
            // A tab click rebuilds at once rather than through the pending flag, because ActiveTab
            // changes no book data.
            b.AddButton(TABS[i], () => { editor.ActiveTab = index; Build(); });
            // The active tab's button is disabled and so marks the current tab.
            if (i == editor.ActiveTab) b.Last.SetInteractable(false);
        }
        b.End();

        b.BeginScroll(SCROLL_HEIGHT);
        switch (editor.ActiveTab)
        {
            case 0: BuildBookTab(b); break;
            case 1: BuildPagesTab(b); break;
            case 2: BuildElementsTab(b); break;
            case 3: BuildInspectorTab(b); break;
            case 4: BuildPaletteTab(b); break;
            case 5: BuildToolsTab(b); break;
            // The default case also covers any index past the Check tab.
            default: BuildCheckTab(b); break;
        }
        b.End();

        // First placement: x = 470 / 2 + 480 = 715 in anchored coordinates, y 0; later builds
        // reuse the old window's anchored position.
        if (position != null) b.SetPosition(position.Value);
        else b.SetPosition(new Vector2(WIDTH / 2f + 480f, 0f));

        // GetWindow builds the window without showing it, so a hidden window stays hidden across
        // rebuilds.
        window = wasVisible ? b.Show() : b.GetWindow();
    }

    #endregion

    #region Field widgets

    /// <summary>
    /// Invariant format with at most two decimals and no trailing zeros: 2 gives "2", 3.14159 gives
    /// "3.14".
    /// </summary>
    static string F(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    /// <summary>
    /// The invariant culture is tried first so a dot decimal always works; text such as "1,5",
    /// which that parse rejects, is then tried in the current culture.
    /// </summary>
    static bool TryParse(string text, out float value)
        => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
           || float.TryParse(text, out value);

    static void Header(CustomUIBuilder b, string text)
    {
        // The 6-unit gap separates each section from the widgets above it.
        b.AddSpace(6f);
        b.AddHeader(text);
    }

    // A numeric field: commits only valid numbers that differ from the current value.
    static void FloatField(CustomUIBuilder b, string label, float value, Action<float> set, float width = 70f)
    {
        // The closure compares against value as captured at build time; since a committed change
        // leads to a rebuild, the next field gets the new value.
        b.BeginRow(4f, TextAnchor.MiddleLeft);
        b.AddLabel(label).SetFixedWidth(90f);
        b.AddInput("", F(value), t =>
        {
            // Unparsable text is ignored, and a difference of 0.0001 or less is not committed; for
            // example, retyping "2" as "2.00001" changes nothing.
            if (TryParse(t, out var v) && Mathf.Abs(v - value) > 0.0001f) set(v);
        }, null, null).SetFixedWidth(width);
        b.End();
    }

    // two numbers on one row, each with its own label
    static void FloatPair(CustomUIBuilder b, string labelA, Func<float> getA, string labelB, Func<float> getB,
        Action<float, float> set)
    {
        // The getters are called again when an edit commits, so the untouched partner comes from
        // current data rather than the build-time snapshot; editing W to 300 while H is 200 calls
        // set(300, 200).
        b.BeginRow(4f, TextAnchor.MiddleLeft);
        b.AddLabel(labelA).SetFixedWidth(30f);
        b.AddInput("", F(getA()), t =>
        {
            if (TryParse(t, out var v) && Mathf.Abs(v - getA()) > 0.0001f) set(v, getB());
        }).SetFixedWidth(70f);
        b.AddLabel(labelB).SetFixedWidth(30f);
        b.AddInput("", F(getB()), t =>
        {
            if (TryParse(t, out var v) && Mathf.Abs(v - getB()) > 0.0001f) set(getA(), v);
        }).SetFixedWidth(70f);
        b.End();
    }

    /// <summary>
    /// Null is treated as empty on both sides, so clearing a field that was never set commits
    /// nothing. The optional typing callback receives text while it is being edited.
    /// </summary>
    static void TextField(CustomUIBuilder b, string label, string value, Action<string> set,
        Action<string> typing = null, string placeholder = "")
    {
        b.BeginRow(4f, TextAnchor.MiddleLeft);
        b.AddLabel(label).SetFixedWidth(90f);
        // Only text that differs from the value at build time reaches the setter.
        b.AddInput(placeholder, value ?? "", t => { if (t != (value ?? "")) set(t); }, null, typing)
            .SetFlexible(1f, -1f);
        b.End();
    }

    static void ToggleField(CustomUIBuilder b, string label, bool value, Action<bool> set)
    {
        // The setter runs only when the toggle differs from the build-time value.
        b.AddToggle(label, value, v => { if (v != value) set(v); });
    }

    static void DropdownField(CustomUIBuilder b, string label, List<string> options, int index, Action<int> set)
    {
        b.BeginRow(4f, TextAnchor.MiddleLeft);
        b.AddLabel(label).SetFixedWidth(90f);
        // The shown index is clamped into the options list: index 5 with three options shows the
        // third entry, and an empty list uses 0. The change check compares with the original,
        // unclamped index.
        b.AddDropdown(options, Mathf.Clamp(index, 0, Mathf.Max(0, options.Count - 1)),
            i => { if (i != index) set(i); }).SetFlexible(1f, -1f);
        b.End();
    }

    /// <summary>
    /// Unlike the typed text, a key chosen in the picker goes straight to set without comparing it
    /// to the current value. The picker opens with the edited book's mod id, and groups filters
    /// which sprite groups it offers.
    /// </summary>
    static void SpriteField(CustomUIBuilder b, string label, string value, Action<string> set,
        Func<string, bool> groups = null)
    {
        b.BeginRow(4f, TextAnchor.MiddleLeft);
        b.AddLabel(label).SetFixedWidth(90f);
        b.AddInput("sprite key", value ?? "", t => { if (t != (value ?? "")) set(t); })
            .SetFlexible(1f, -1f);
        b.AddButton("Pick", () => PaperEditorSpritePicker.Open(editor.Entry?.modId, "Pick " + label.ToLowerInvariant(),
            set, groups, false));
        b.End();
    }

    /// <summary>
    /// Accepts only the background catalog group and the "Mod paper" group, which limits the
    /// background pickers to page art.
    /// </summary>
    static Func<string, bool> BackgroundGroups
        => g => g == PaperAssetCatalog.Kind.Background.ToString() || g == "Mod paper";

    #endregion

    #region Book tab

    /// <summary>
    /// New book form values live here and not in the editor, so they survive rebuilds; they are
    /// cleared only after NewBook returns a result.
    /// </summary>
    private static string newId = "", newTitle = "", newBackground = "";

    private static void BuildBookTab(CustomUIBuilder b)
    {
        // Without a book being edited, only the book list and the New book form are built.
        if (editor.IsEditing)
        {
            var data = editor.Data;
            Header(b, "Current book");
            // For a book that is not file-backed, a note replaces the file path.
            b.AddLabel(editor.Entry.IsFileBacked
                ? editor.Entry.path
                : "Not file-backed (registered from code); changes are not written anywhere.");
            b.BeginRow(4f);
            b.AddButton("Save now", editor.Save);
            b.AddButton("Reload file", editor.ReloadFromDisk);
            b.AddButton("Open folder", () => PaperEditorFiles.OpenFolder(editor));
            b.AddButton("Open file", () => PaperEditorFiles.OpenFile(editor));
            b.End();
            b.BeginRow(4f);
            b.AddButton("Copy JSON", () => PaperEditorFiles.CopyJson(editor));
            b.AddButton("Copy C#", () => PaperEditorFiles.CopyCSharp(editor));
            b.AddButton("Screenshot page", () => PaperEditorFiles.Screenshot(editor));
            b.AddButton("Stop editing", editor.StopEditing);
            b.End();

            Header(b, "Settings");
            TextField(b, "Title", data.title, editor.SetTitle);
            SpriteField(b, "Background", data.background, editor.SetBackground, BackgroundGroups);
            b.AddLabel(
                $"Design space {F(editor.Ui.DesignSize.x)} x {F(editor.Ui.DesignSize.y)} (the coordinates), " +
                $"shown at {F(editor.Ui.DisplaySize.x)} x {F(editor.Ui.DisplaySize.y)}, scale {F(editor.Ui.DisplayScale)}");
            // W/H is the display size and dW/dH the design size; each pair commits both numbers
            // through a single setter call.
            FloatPair(b, "W", () => data.width, "H", () => data.height, editor.SetDisplaySize);
            b.AddLabel("Display size on the 1920x1080 canvas (0 = catalog or native size)")
                .WithTooltip("The vanilla paper art is drawn at half size and shown at 2x.");
            FloatPair(b, "dW", () => data.designWidth, "dH", () => data.designHeight, editor.SetDesignSize);
            b.AddLabel("Design size override (0 = the background's pixel size)");
            // Only a stored array of exactly four values is used; anything else reads as four
            // zeros.
            Func<float[]> liveBorder = () =>
                data.border != null && data.border.Length == 4 ? data.border : new float[4];
            b.BeginRow(4f, TextAnchor.MiddleLeft);
            b.AddLabel("Border L B R T").SetFixedWidth(90f);
            for (int i = 0; i < 4; i++)
            {
                int index = i;
                // Each border input edits one side; index is copied so each closure keeps its own
                // side.
                b.AddInput("", F(liveBorder()[i]), t =>
                {
                    if (!TryParse(t, out var v)) return;
                    // Cloning means data.border is not changed in place before SetBorder runs.
                    // Example: border {2, 3, 4, 5} with the third field set to 10 calls
                    // SetBorder(2, 3, 10, 5). Any valid number commits, even an unchanged one.
                    var current = (float[])liveBorder().Clone();
                    current[index] = v;
                    editor.SetBorder(current[0], current[1], current[2], current[3]);
                }).SetFixedWidth(48f);
            }
            b.End();
            FloatPair(b, "posX", () => data.posX, "posY", () => data.posY, editor.SetPanelPosition);
            b.AddLabel("Where the panel opens (center offset; alt-drag the book to move it)");
            b.BeginRow(4f);
            // Each flag toggle passes the other two flags as read from data at click time, so
            // SetFlags always gets all three.
            b.AddToggle("Sounds", data.sounds, v => editor.SetFlags(v, data.draggable, data.zoomable));
            b.AddToggle("Draggable", data.draggable, v => editor.SetFlags(data.sounds, v, data.zoomable));
            b.AddToggle("Zoomable", data.zoomable, v => editor.SetFlags(data.sounds, data.draggable, v));
            b.End();

            Header(b, "Chrome");
            // The chrome flags are derived from which actions exist; Flip is on if either
            // flip_left or flip_right is present.
            bool close = data.chrome.Any(e => e.action == "close");
            bool zoom = data.chrome.Any(e => e.action == "zoom");
            bool flip = data.chrome.Any(e => e.action == "flip_left" || e.action == "flip_right");
            bool indicator = data.chrome.Any(e => e.action == "page_indicator");
            b.BeginRow(4f);
            // Each toggle passes the full set of four flags with one changed, so ResetChrome
            // rebuilds the chrome from scratch.
            b.AddToggle("Close", close, v => editor.ResetChrome(v, zoom, flip, indicator));
            b.AddToggle("Zoom", zoom, v => editor.ResetChrome(close, v, flip, indicator));
            b.AddToggle("Flip", flip, v => editor.ResetChrome(close, zoom, v, indicator));
            b.AddToggle("Pages", indicator, v => editor.ResetChrome(close, zoom, flip, v));
            b.End();
            // Passes the current flags unchanged, which only resets the layout of the chrome that
            // already exists.
            b.AddButton("Reset chrome to the vanilla layout",
                () => editor.ResetChrome(close, zoom, flip, indicator));
            b.AddLabel("Chrome elements are drawn on every page; select them on the canvas to move them.");

            Header(b, "Item");
            if (data.item == null)
                b.AddButton("Add a document item that opens this book", () => editor.SetItem(new PaperItemData
                {
                    id = PaperEditorFiles.SanitizeId(data.id) + "_guide",
                    name = string.IsNullOrEmpty(data.title) ? data.id : data.title,
                    description = "",
                }));
            else
            {
                // Each field edits the shared item object in place and then passes it to SetItem;
                // empty loc keys are stored as null instead of "".
                var item = data.item;
                TextField(b, "Item id", item.id, v => { item.id = PaperEditorFiles.SanitizeId(v); editor.SetItem(item); });
                TextField(b, "Name", item.name, v => { item.name = v; editor.SetItem(item); });
                TextField(b, "Name loc", item.nameLoc, v => { item.nameLoc = string.IsNullOrEmpty(v) ? null : v; editor.SetItem(item); }, null, "mod loc key (optional)");
                TextField(b, "Description", item.description, v => { item.description = v; editor.SetItem(item); });
                TextField(b, "Desc loc", item.descriptionLoc, v => { item.descriptionLoc = string.IsNullOrEmpty(v) ? null : v; editor.SetItem(item); }, null, "mod loc key (optional)");
                TextField(b, "Sprite", item.sprite, v => { item.sprite = v; editor.SetItem(item); },
                    null, "items_misc/manual1 or a Textures/Items name");
                // The number is truncated to a whole value: 12.7 becomes 12.
                FloatField(b, "Value", item.value, v => { item.value = (long)v; editor.SetItem(item); });
                ToggleField(b, "Important (cannot be stolen)", item.important,
                    v => { item.important = v; editor.SetItem(item); });
                b.BeginRow(4f);
                b.AddButton("Spawn item", () =>
                {
                    // Saves before the registry is asked to spawn by full id. A null result is
                    // reported in the status line instead of being treated as an error.
                    editor.Save();
                    var spawned = PaperBookRegistry.SpawnItem(editor.Entry.fullId);
                    editor.SetStatus(spawned != null ? $"Spawned {spawned.name}" : "Could not spawn the item (is a save loaded?)");
                });
                b.AddButton("Remove item", () => editor.SetItem(null));
                b.End();
            }
        }
        else
            b.AddLabel("No book is being edited. Pick one below or create a new one.");

        Header(b, "Books");
        // Sorting by mod first is what makes the header logic below work: a header is emitted each
        // time the mod id differs from the previous entry's.
        var entries = PaperBookRegistry.Loaded
            .OrderBy(e => e.modId).ThenBy(e => e.bookId).ToList();
        if (entries.Count == 0) b.AddLabel("No books registered yet.");
        string group = null;
        foreach (var entry in entries)
        {
            if (entry.modId != group)
            {
                group = entry.modId;
                var mod = ModLoader.Mods.Find(m => m.Manifest.ID == entry.modId);
                b.AddLabel(mod == null
                    ? (entry.modId ?? "code")
                    : ModLoader.GetModLabel(mod.Manifest) + (mod.Source == ModSource.Workshop ? "  (Workshop, read-only)" : ""));
            }
            // Copied so each button's closure keeps its own entry.
            var captured = entry;
            b.BeginRow(4f);
            b.AddButton(entry.Title + "  (" + entry.bookId + ")", () => editor.Edit(captured)).SetFlexible(1f, -1f);
            // The book currently being edited cannot be picked again.
            if (editor.IsEditing && editor.Entry == entry) b.Last.SetInteractable(false);
            b.AddButton("Open", () => PaperBookRegistry.Open(captured));
            b.End();
        }

        Header(b, "New book");
        var mods = PaperEditorFiles.LocalMods();
        // Without a local mod there is nowhere to write a new book, so the form is not built.
        if (mods.Count == 0)
        {
            b.AddLabel("No local mod to write into. Create a mod folder under Mods/ with a manifest.xml and a DLL (see the modding guide), start the game, then come back.");
            return;
        }
        // Clamped because the mod list can shrink between builds.
        newModIndex = Mathf.Clamp(newModIndex, 0, mods.Count - 1);
        DropdownField(b, "Mod", mods.Select(m => ModLoader.GetModLabel(m.Manifest)).ToList(), newModIndex,
            i => newModIndex = i);
        TextField(b, "Book id", newId, v => newId = PaperEditorFiles.SanitizeId(v), null, "fuel_guide");
        TextField(b, "Title", newTitle, v => newTitle = v, null, "shown in the editor");
        var starters = PaperStarters.All.ToList();
        newStarterIndex = Mathf.Clamp(newStarterIndex, 0, starters.Count - 1);
        DropdownField(b, "Start from", starters.Select(s => s.title).ToList(), newStarterIndex,
            i => newStarterIndex = i);
        // newBackground belongs to this window rather than the editor, so its setter requests the
        // rebuild itself to show the chosen key.
        SpriteField(b, "Background", newBackground, v => { newBackground = v; RequestRebuild(); }, BackgroundGroups);
        b.AddLabel("Leave the background empty to keep the starter's. Your own art goes in Textures/Paper of the mod.");
        b.AddButton("Create and edit", () =>
        {
            // Inputs are kept when NewBook returns null, so a failed attempt can be corrected and
            // retried.
            if (editor.NewBook(mods[newModIndex].Manifest.ID, newId, newTitle, starters[newStarterIndex].id, newBackground) != null)
            {
                newId = "";
                newTitle = "";
                newBackground = "";
            }
        });
    }

    #endregion

    #region Pages tab

    private static void BuildPagesTab(CustomUIBuilder b)
    {
        // Every editing tab stops at this hint while no book is open.
        if (!editor.IsEditing) { b.AddLabel("Pick a book in the Book tab."); return; }
        var data = editor.Data;

        // While a template is being edited, a banner and a way back come before the page list.
        if (editor.EditingTemplate != null)
        {
            Header(b, $"Editing template '{editor.EditingTemplate}'");
            b.AddLabel("Elements with a slot name take their text or sprite from each page's slot values.");
            b.AddButton("Back to pages", () => editor.StopEditingTemplate(true));
        }

        Header(b, "Pages");
        for (int i = 0; i < data.pages.Count; i++)
        {
            int index = i;
            var page = data.pages[i];
            // Example label: third page named "Intro" using template "two_col" reads "3. Intro
            // [two_col]"; an unnamed page reads "(unnamed)".
            var label = $"{i + 1}. {(string.IsNullOrEmpty(page.name) ? "(unnamed)" : page.name)}" +
                        (string.IsNullOrEmpty(page.template) ? "" : $"  [{page.template}]");
            b.AddButton(label, () => editor.GoToPage(index));
            // The current page's button is disabled only in page mode; while a template is edited,
            // every page can be clicked.
            if (editor.EditingTemplate == null && index == editor.Ui.CurrentPage) b.Last.SetInteractable(false);
        }
        b.BeginRow(4f);
        // The page commands act on the current page; Add passes null as its argument.
        b.AddButton("Add", () => editor.AddPage(null));
        b.AddButton("Duplicate", editor.DuplicatePage);
        b.AddButton("Delete", editor.DeletePage);
        b.AddButton("Up", () => editor.MovePage(-1));
        b.AddButton("Down", () => editor.MovePage(1));
        b.End();

        var page0 = editor.CurrentPageData;
        // Page details are hidden while a template is edited.
        if (page0 != null && editor.EditingTemplate == null)
        {
            Header(b, $"Page {editor.Ui.CurrentPage + 1}");
            TextField(b, "Name", page0.name, editor.RenamePage);
            var templateOptions = new List<string> { "(none)" };
            templateOptions.AddRange(editor.TemplateIds(true));
            // Entry 0 is "(none)"; a template id that is not in the list also maps to 0 through
            // Mathf.Max.
            int index = string.IsNullOrEmpty(page0.template) ? 0 : Mathf.Max(0, templateOptions.IndexOf(page0.template));
            // Choosing "(none)" sets the template to null rather than to the label text.
            DropdownField(b, "Template", templateOptions, index, i => editor.SetPageTemplate(i == 0 ? null : templateOptions[i]));
            if (!string.IsNullOrEmpty(page0.template))
            {
                b.BeginRow(4f);
                b.AddButton("Edit template", () => editor.EditTemplate(page0.template));
                b.AddButton("Detach (copy elements into the page)", editor.DetachTemplate);
                b.End();
                var slots = editor.CurrentSlots();
                if (slots.Count > 0) b.AddLabel("Slots");
                foreach (var slot in slots)
                {
                    string slotName = slot;
                    // A slot with no value yet leaves current null, and the field shows empty.
                    page0.slots.TryGetValue(slot, out var current);
                    var tpl = data.GetTemplate(page0.template);
                    // A slot is edited with a sprite field if any template element using it is an
                    // image; otherwise it gets a text field.
                    bool isImage = tpl != null && tpl.elements.Any(e => e.slot == slot && e.IsImage);
                    if (isImage) SpriteField(b, slot, current, v => editor.SetSlot(slotName, v));
                    else TextField(b, slot, current, v => editor.SetSlot(slotName, v), null, "text for this slot (\\n for a new line)");
                }
            }
        }

        Header(b, "Templates");
        foreach (var tpl in data.templates)
        {
            var id = tpl.id;
            b.BeginRow(4f);
            b.AddLabel($"{id}  ({tpl.elements.Count} elements)").SetFlexible(1f, -1f);
            b.AddButton("Edit", () => editor.EditTemplate(id));
            b.AddButton("Delete", () => editor.DeleteTemplate(id));
            b.End();
        }
        // A built-in template is listed only while the book has no template with the same id.
        foreach (var builtIn in PaperStarters.BuiltInTemplateIds().Where(t => data.templates.All(x => x.id != t)))
        {
            var captured = builtIn;
            b.BeginRow(4f);
            b.AddLabel(builtIn + "  (built-in)").SetFlexible(1f, -1f);
            b.AddButton("Copy and edit", () => editor.EditTemplate(captured));
            b.End();
        }
        // Ids are sanitized as they are typed in, the same as book and item ids.
        TextField(b, "New template", newTemplateId, v => newTemplateId = PaperEditorFiles.SanitizeId(v), null, "id");
        b.AddButton("Create from the selected page elements", () =>
        {
            editor.CreateTemplateFromSelection(newTemplateId);
            // Cleared after the call whether or not a template was created.
            newTemplateId = "";
        });
        b.AddLabel("Mark elements of a template with a slot name (Inspector) so pages can fill them.");
    }

    /// <summary>
    /// Static like the other form fields, so the typed id survives rebuilds.
    /// </summary>
    private static string newTemplateId = "";

    #endregion

    #region Elements tab

    private static void BuildElementsTab(CustomUIBuilder b)
    {
        if (!editor.IsEditing) { b.AddLabel("Pick a book in the Book tab."); return; }
        // The header marks that rows are listed bottom first; ZOrder moves elements within that
        // order.
        Header(b, editor.EditingTemplate != null ? "Template elements (bottom first)" : "Page elements (bottom first)");
        var page = editor.CurrentPageData;
        // Template elements are listed only when editing a page, as read-only rows above the
        // page's own elements.
        var tpl = page != null && editor.EditingTemplate == null ? editor.Data.GetTemplate(page.template) : null;
        if (tpl != null)
        {
            b.AddLabel($"From template '{tpl.id}' (edit the template to change them):");
            foreach (var child in tpl.elements) ElementRow(b, child, true);
        }
        var own = editor.EditableElements();
        if (own.Count == 0) b.AddLabel("No own elements yet; add some from the Palette.");
        foreach (var entry in own) ElementRow(b, entry, false);

        Header(b, "Chrome (every page)");
        // Chrome elements are listed last and stay editable, because they belong to the book
        // rather than to the page.
        foreach (var entry in editor.Data.chrome) ElementRow(b, entry, false);
    }

    private static void ElementRow(CustomUIBuilder b, PaperElementData element, bool readOnly)
    {
        b.BeginRow(2f, TextAnchor.MiddleLeft);
        // The first matching type wins: button, then image, flow, line, and text for everything
        // else.
        var type = element.IsButton ? "btn" : element.IsImage ? "img" : element.IsFlow ? "flow"
            : element.IsLine ? "line" : "txt";
        b.AddButton($"{type}  {element.DisplayName}" +
                    (string.IsNullOrEmpty(element.flow) ? "" : $"  in {element.flow}"),
            () => editor.Select(element, Input.GetKey(KeyCode.LeftShift)))
            .SetFlexible(1f, -1f);
        // A selected element's button is disabled, which marks it in the list.
        if (editor.IsSelected(element)) b.Last.SetInteractable(false);
        if (!readOnly)
        {
            // The lock, visibility and order controls act on the selection, so each first selects
            // this element alone.
            b.AddToggle("", element.locked, v => { editor.Select(element, false); editor.SetLocked(v); })
                .WithTooltip("Locked");
            b.AddToggle("", element.visible, v => { editor.Select(element, false); editor.SetVisible(v); })
                .WithTooltip("Visible");
            b.AddButton("v", () => { editor.Select(element, false); editor.ZOrder(-1); })
                .WithTooltip("Send backward");
            b.AddButton("^", () => { editor.Select(element, false); editor.ZOrder(1); })
                .WithTooltip("Bring forward");
        }
        b.End();
    }

    #endregion

    #region Inspector tab

    private static void BuildInspectorTab(CustomUIBuilder b)
    {
        if (!editor.IsEditing) { b.AddLabel("Pick a book in the Book tab."); return; }
        if (editor.Selection.Count == 0)
        {
            b.AddLabel("Nothing selected. Click an element on the book, or pick one in the Elements tab.");
            return;
        }
        if (editor.Selection.Count > 1)
        {
            // With several elements selected, the tab shows only their shared bounds and names;
            // the editing fields need a single element.
            var bounds = editor.SelectionBounds();
            b.AddLabel($"{editor.Selection.Count} elements selected: {F(bounds.width)} x {F(bounds.height)} at {F(bounds.x)}, {F(bounds.y)}");
            b.AddLabel("Alignment, distribution and size matching are in the Tools tab.");
            foreach (var element in editor.Selection) b.AddLabel("  " + element.DisplayName);
            return;
        }

        PaperElementData e = editor.Selection[0];
        // Page, template and chrome elements are editable here; the check below switches template
        // elements on a page to read-only.
        bool owned = editor.IsEditable(e) || editor.IsChrome(e);
        if (editor.IsTemplateElementOnPage(e))
        {
            b.AddLabel($"Template element of '{editor.CurrentPageData?.template}'. Fields are read-only here.");
            b.AddButton("Edit the template", () => editor.EditTemplate(editor.CurrentPageData.template));
            owned = false;
        }
        else if (editor.IsChrome(e)) b.AddLabel("Chrome element: shown on every page.");
        if (e.locked) b.AddLabel("Locked: unlock to move it on the canvas (fields still apply).");

        Header(b, $"{e.type}  {e.DisplayName}");

        if (!owned)
        {
            // Without ownership the tab stops after the header, unless the element is locked and
            // IsOwned reports it as owned.
            if (!e.locked || !editor.IsOwned(e)) return;
        }

        // Fields change e directly and then commit with a label; the locked toggle calls Commit
        // with false instead.
        Action<string> commit = label => editor.Commit(label, true);

        TextField(b, "Id", e.id, v => editor.RenameElement(e, v), null, "for Get(id) and the C# API");
        var types = PaperElementType.All.ToList();
        // A type that is not in the list shows the first type.
        DropdownField(b, "Type", types, Mathf.Max(0, types.IndexOf(e.type)), i => { e.type = types[i]; commit("type"); });

        if (e.IsLine)
        {
            FloatPair(b, "X", () => e.x, "Y", () => e.y, (x, y) => { e.x = x; e.y = y; commit("position"); });
            // A line stores both endpoints, so the second pair edits the end point rather than a
            // size.
            FloatPair(b, "X2", () => e.x2, "Y2", () => e.y2, (x, y) => { e.x2 = x; e.y2 = y; commit("end point"); });
            b.AddLabel("Start and end points. Dragging moves both; type here to change the length or angle.");
        }
        else if (string.IsNullOrEmpty(e.flow))
        {
            FloatPair(b, "X", () => e.x, "Y", () => e.y, (x, y) => { e.x = x; e.y = y; commit("position"); });
            // A free element keeps at least 1 in each dimension: typing W = -5 stores 1.
            FloatPair(b, "W", () => e.w, "H", () => e.h, (w, h) => { e.w = Mathf.Max(1f, w); e.h = Mathf.Max(1f, h); commit("size"); });
        }
        else
        {
            b.AddLabel($"Stacked inside flow '{e.flow}' (x and y follow the stack).");
            // Inside a flow the minimum is 0, and a width of 0 means the element spans the flow.
            FloatPair(b, "W", () => e.w, "H", () => e.h, (w, h) => { e.w = Mathf.Max(0f, w); e.h = Mathf.Max(0f, h); commit("size"); });
            b.AddLabel("Width 0 spans the flow; height is automatic for texts.");
        }

        b.BeginRow(4f);
        b.AddToggle("Visible", e.visible, v => { e.visible = v; commit("visible"); });
        b.AddToggle("Locked", e.locked, v => { e.locked = v; editor.Commit("locked", false); });
        b.AddToggle("Catches pointer", e.raycast, v => { e.raycast = v; commit("raycast"); });
        b.End();

        // Flows, lines and chrome elements cannot be placed into a flow, so they get no Flow
        // field.
        if (!e.IsFlow && !e.IsLine && !editor.IsChrome(e))
        {
            var flows = new List<string> { "(not in a flow)" };
            var page = editor.CurrentPageData;
            IEnumerable<PaperElementData> all = editor.EditableElements();
            // In page mode, flows from the page's template are also offered as targets.
            if (editor.EditingTemplate == null && page != null)
            {
                var tpl = editor.Data.GetTemplate(page.template);
                if (tpl != null) all = all.Concat(tpl.elements);
            }
            // Only flows with an id can be picked, since the element refers to its flow by id.
            flows.AddRange(all.Where(f => f.IsFlow && !string.IsNullOrEmpty(f.id)).Select(f => f.id));
            int index = string.IsNullOrEmpty(e.flow) ? 0 : Mathf.Max(0, flows.IndexOf(e.flow));
            DropdownField(b, "Flow", flows, index, i =>
            {
                // SetFlow acts on the selection, so the element is selected alone first.
                editor.Select(e, false);
                editor.SetFlow(i == 0 ? null : flows[i]);
            });
        }
        // Chrome elements get a Slot field only while a template is edited.
        if (editor.EditingTemplate != null || !editor.IsChrome(e))
            TextField(b, "Slot", e.slot, v => { e.slot = string.IsNullOrEmpty(v) ? null : v; commit("slot"); }, null,
                "template slot name (optional)");

        // Icon buttons have no label, so the text section is limited to texts and buttons with a
        // label.
        if (e.IsText || (e.IsButton && !e.IsIconButton))
        {
            Header(b, e.IsButton ? "Label" : "Text");
            if (e.action == "page_indicator") b.AddLabel("Page indicator: the text is set by the book (\"1/3\").");
            string originalText = e.text ?? "";
            TextField(b, "Text", e.text,
                v => { e.text = v.Replace("\\n", "\n"); if (e.text != originalText) commit("text"); },
                v => editor.PreviewText(e, v.Replace("\\n", "\n")), "literal text (\\n for a new line)");
            TextField(b, "Loc key", e.loc, v => { e.loc = string.IsNullOrEmpty(v) ? null : v; commit("loc"); },
                null, "key in the mod's Localization csv (wins over Text)");
            if (e.translations != null && e.translations.Count > 0)
            {
                b.AddLabel("Translations (locale code: text, shown when that language is selected; add codes in the JSON)");
                // Keys are copied to a list and each key is copied again, so each field's closure
                // writes to its own locale entry.
                foreach (var code in e.translations.Keys.ToList())
                {
                    string captured = code;
                    TextField(b, captured, e.translations[captured],
                        v => { e.translations[captured] = v.Replace("\\n", "\n"); commit("translation " + captured); });
                }
            }
            if (e.IsText)
                TextField(b, "Preview", e.preview, v => { e.preview = string.IsNullOrEmpty(v) ? null : v; commit("preview"); },
                    null, "editor-only sample for texts set from code");
            var styles = PaperTextStyle.Ids();
            // An unknown style shows the first style, while the description below is looked up
            // from the stored value.
            DropdownField(b, "Style", styles, Mathf.Max(0, styles.IndexOf(e.style)), i => { e.style = styles[i]; commit("style"); });
            b.AddLabel($"{PaperTextStyle.Get(e.style).description}, default size {F(PaperTextStyle.Get(e.style).size)}");
            // Negative sizes are stored as 0, which keeps the style's default size.
            FloatField(b, "Font size", e.fontSize, v => { e.fontSize = Mathf.Max(0f, v); commit("font size"); });
            b.AddLabel("0 keeps the style's size (design units; shown at the display scale).");
            var aligns = new List<string> { "left", "center", "right" };
            var valigns = new List<string> { "top", "middle", "bottom" };
            // An alignment that is not in the list shows the first option.
            DropdownField(b, "Align", aligns, Mathf.Max(0, aligns.IndexOf(e.align)), i => { e.align = aligns[i]; commit("align"); });
            DropdownField(b, "Vertical", valigns, Mathf.Max(0, valigns.IndexOf(e.valign)), i => { e.valign = valigns[i]; commit("valign"); });
            TextField(b, "Colour", e.color, v => { e.color = string.IsNullOrEmpty(v) ? null : v; commit("colour"); }, null, "#rrggbb (empty = style colour)");
            b.BeginRow(4f);
            b.AddToggle("Wrap", e.wrap, v => { e.wrap = v; commit("wrap"); });
            if (e.IsText) b.AddToggle("Auto height", e.autoHeight, v => { e.autoHeight = v; commit("auto height"); });
            b.End();
            // The overflow check runs once per build, so the warning reflects the text as it was
            // at build time.
            if (e.IsText && editor.Ui.IsOverflowing(e)) b.AddWarning("The text overflows its box.");
        }

        if (e.IsImage || e.IsButton)
        {
            Header(b, e.IsButton ? "Button" : "Image");
            // An empty key is stored as null in all the sprite fields.
            SpriteField(b, "Sprite", e.sprite, v => { e.sprite = string.IsNullOrEmpty(v) ? null : v; commit("sprite"); });
            if (e.IsButton)
            {
                b.AddLabel(e.IsChromeAction ? "A chrome action: an empty sprite uses the vanilla button art." : "Empty sprite = text button (blue plate with the label).");
                SpriteField(b, "Hover sprite", e.hoverSprite,
                    v => { e.hoverSprite = string.IsNullOrEmpty(v) ? null : v; commit("hover sprite"); });
                TextField(b, "Action", e.action, v => { e.action = string.IsNullOrEmpty(v) ? null : v; commit("action"); },
                    null, "name bound with ui.OnAction(...)");
                b.AddLabel("Reserved actions: close, zoom, flip_left, flip_right (buttons), page_indicator (text).");
            }
            else
            {
                var fits = PaperImageFit.All.ToList();
                DropdownField(b, "Fit", fits, Mathf.Max(0, fits.IndexOf(e.fit)), i => { e.fit = fits[i]; commit("fit"); });
                // Scale is kept at least 0.01.
                FloatField(b, "Scale", e.scale, v => { e.scale = Mathf.Max(0.01f, v); commit("scale"); });
                b.AddLabel("Native fit only: the pixel size times the scale (whole numbers keep pixel art crisp).");
                TextField(b, "Colour", e.color, v => { e.color = string.IsNullOrEmpty(v) ? null : v; commit("colour"); }, null, "#rrggbb tint, or the silhouette fill");
                ToggleField(b, "Silhouette (flat shadow in the colour)", e.silhouette, v => { e.silhouette = v; commit("silhouette"); });
                TextField(b, "Fill", e.fill, v => { e.fill = string.IsNullOrEmpty(v) ? null : v; commit("fill"); }, null, "#rrggbb inside the outline (scenario icons)");
            }
        }

        if (e.IsLine)
        {
            Header(b, "Line");
            // Thickness is kept at least 0.5, and a missing arrow reads as "none" in the dropdown.
            FloatField(b, "Thickness", e.thickness, v => { e.thickness = Mathf.Max(0.5f, v); commit("thickness"); });
            var arrows = PaperLineArrow.All.ToList();
            DropdownField(b, "Arrow", arrows, Mathf.Max(0, arrows.IndexOf(e.arrow ?? "none")), i => { e.arrow = arrows[i]; commit("arrow"); });
            FloatField(b, "Head size", e.arrowSize, v => { e.arrowSize = Mathf.Max(0f, v); commit("head size"); });
            TextField(b, "Colour", e.color, v => { e.color = string.IsNullOrEmpty(v) ? null : v; commit("colour"); }, null, "#rrggbb (empty = ink)");
        }

        if (e.IsFlow)
        {
            Header(b, "Flow region");
            // Spacing is kept at least 0 so children never overlap through a negative gap.
            FloatField(b, "Spacing", e.spacing, v => { e.spacing = Mathf.Max(0f, v); commit("spacing"); });
            var aligns = new List<string> { "left", "center", "right" };
            DropdownField(b, "Align", aligns, Mathf.Max(0, aligns.IndexOf(e.align)), i => { e.align = aligns[i]; commit("align"); });
            b.AddLabel("Children: set their Flow field to this element's id (Inspector) or add them from the Palette while this flow is selected.");
        }

        Header(b, "Actions");
        b.BeginRow(4f);
        b.AddButton("Duplicate", editor.Duplicate);
        b.AddButton("Delete", editor.DeleteSelection);
        // ZOrder with 2 or -2 moves to the front or back, and 1 or -1 moves one step, as the Tools
        // tab labels show.
        b.AddButton("To front", () => editor.ZOrder(2));
        b.AddButton("To back", () => editor.ZOrder(-2));
        b.End();
    }

    #endregion

    #region Palette tab

    private static void BuildPaletteTab(CustomUIBuilder b)
    {
        if (!editor.IsEditing) { b.AddLabel("Pick a book in the Book tab."); return; }
        // A flow counts as the target only when it is the single selected element.
        PaperElementData selectedFlow = editor.Selection.Count == 1 && editor.Selection[0].IsFlow
            ? editor.Selection[0] : null;
        // New texts and images added while a flow is selected get its id and are not selected
        // themselves, so the flow stays selected for further additions.
        if (selectedFlow != null) b.AddLabel($"New texts and images go into flow '{selectedFlow.id}'.");

        Header(b, "Text");
        foreach (var style in PaperTextStyle.All)
        {
            PaperTextStyle captured = style;
            b.AddButton(style.id ?? "", () => AddText(captured, selectedFlow)).WithTooltip(style.description);
        }
        Header(b, "Image");
        b.AddButton("Image from a sprite...", () => PaperEditorSpritePicker.Open(editor.Entry.modId, "Pick an image", key =>
        {
            var resolved = PaperAssets.Resolve(key, editor.Entry.modId, true);
            // The new image takes the sprite's rect size; if the key does not resolve, it falls
            // back to 60 x 40.
            var native = resolved != null ? resolved.rect.size : new Vector2(60f, 40f);
            var element = new PaperElementData
            {
                type = "image",
                sprite = key,
                w = native.x,
                h = native.y,
                fit = "stretch",
            };
            if (selectedFlow != null) element.flow = selectedFlow.id;
            editor.AddElement(element, false, selectIt: selectedFlow == null);
        }, null));
        // The empty image box is never placed in a flow and has no sprite until one is set in the
        // Inspector.
        b.AddButton("Empty image box (fill the sprite later)", () => editor.AddElement(new PaperElementData
        {
            type = "image",
            w = 80f,
            h = 50f,
        }));
        b.AddButton("Item sprite from the game atlases...", () => PaperEditorSpritePicker.Open(editor.Entry.modId,
            "Pick an item sprite", key =>
            {
                var resolved = PaperAssets.Resolve(key, editor.Entry.modId, quiet: true);
                // Item sprites use native fit, with a 32 x 32 fallback size, and the picker lists
                // only groups whose names start with "Items ".
                var native = resolved != null ? resolved.rect.size : new Vector2(32f, 32f);
                var element = new PaperElementData
                {
                    type = "image",
                    sprite = key,
                    w = native.x,
                    h = native.y,
                    fit = "native",
                };
                if (selectedFlow != null) element.flow = selectedFlow.id;
                editor.AddElement(element, false, selectIt: selectedFlow == null);
            },
            g => g.StartsWith("Items "), true));
        b.AddLabel("Item sprites are keyed atlas/name (items_aquaculture/tilapia_large1); set Scale and Silhouette in the Inspector.");
        Header(b, "Line");
        b.BeginRow(4f);
        // Both variants are 120 units long and horizontal; the arrow variant only adds an arrow at
        // the end.
        b.AddButton("Line", () => editor.AddElement(new PaperElementData
        {
            type = "line", x = 0f, y = 0f, x2 = 120f, y2 = 0f, thickness = 2f,
        }));
        b.AddButton("Arrow", () => editor.AddElement(new PaperElementData
        {
            type = "line", x = 0f, y = 0f, x2 = 120f, y2 = 0f, thickness = 2f, arrow = "end",
        }));
        b.End();
        Header(b, "Button");
        b.AddButton("Text button", () => editor.AddElement(new PaperElementData
        {
            type = "button",
            text = "Button",
            style = "button",
            action = "my_action",
            w = 65f,
            h = 17f,
        }));
        b.AddButton("Icon button from a sprite...", () => PaperEditorSpritePicker.Open(editor.Entry.modId,
            "Pick a button sprite", key =>
            {
                var resolved = PaperAssets.Resolve(key, editor.Entry.modId, quiet: true);
                // The 14 x 15 fallback is the same size the chrome buttons below use.
                var native = resolved != null ? resolved.rect.size : new Vector2(14f, 15f);
                editor.AddElement(new PaperElementData
                {
                    type = "button",
                    sprite = key,
                    action = "my_action",
                    w = native.x,
                    h = native.y,
                });
            },
            g => g == PaperAssetCatalog.Kind.Button.ToString() || g == PaperAssetCatalog.Kind.Illustration.ToString()
                 || g.StartsWith("Mod")));
        Header(b, "Layout");
        // The flow receives a unique id, which its children need to refer to it.
        b.AddButton("Flow region (stacks its children)", () => editor.AddElement(new PaperElementData
        {
            type = "flow",
            id = editor.UniqueId("flow"),
            w = 200f,
            h = 150f,
            spacing = 4f,
        }));
        Header(b, "Chrome");
        b.AddLabel("Added to every page.");
        b.BeginRow(4f);
        foreach (var (action, label) in new (string, string)[]
                 { ("close", "Close"), ("zoom", "Zoom"), ("flip_left", "Flip left"), ("flip_right", "Flip right") })
        {
            var captured = action;
            // Each chrome button uses its action as its id and is added to the chrome, so it
            // appears on every page.
            b.AddButton(label, () => editor.AddElement(new PaperElementData
            {
                type = "button",
                action = captured,
                id = captured,
                w = 14f,
                h = 15f,
            }, toChrome: true));
        }
        b.End();
        // The page indicator is a text element with the reserved page_indicator action, centered
        // and not wrapped.
        b.AddButton("Page indicator", () => editor.AddElement(new PaperElementData
        {
            type = "text",
            action = "page_indicator",
            id = "page_indicator",
            style = "page_number",
            align = "center",
            valign = "middle",
            wrap = false,
            w = 33f,
            h = 25f,
        }, toChrome: true));
        b.AddButton("Decoration image on every page...", () => PaperEditorSpritePicker.Open(editor.Entry.modId,
            "Pick a decoration", key =>
            {
                // Decoration images go to the chrome and take the sprite's size, with a 60 x 40
                // fallback.
                var resolved = PaperAssets.Resolve(key, editor.Entry.modId, true);
                var native = resolved != null ? resolved.rect.size : new Vector2(60f, 40f);
                editor.AddElement(new PaperElementData
                {
                    type = "image",
                    sprite = key,
                    w = native.x,
                    h = native.y,
                }, toChrome: true);
            }, null));

        Header(b, "Inspect vanilla UI");
        b.AddToggle("Inspect mode (hover other panels, click to pin)", editor.inspectMode,
            v =>
            {
                // Turning inspect mode off also clears the inspect state and the status hint.
                editor.inspectMode = v;
                if (!v) PaperEditorInspect.Clear();
                editor.SetStatus(v ? "Inspect: hover a vanilla panel, click to pin it" : "");
            });
        // A pinned panel takes priority over the one under the pointer.
        var info = PaperEditorInspect.Pinned ?? PaperEditorInspect.Hovered;
        if (editor.inspectMode)
        {
            b.AddLabel(info != null ? info.Summary : "Open a vanilla guide, card or sheet and hover it.");
            if (info != null)
                b.AddButton("Add like this", () => PaperEditorInspect.AddLikeThis(editor));
            b.AddLabel("Open guides from your inventory (manuals, cards) or the F8 spawner while inspect mode is on.");
        }
    }

    static void AddText(PaperTextStyle style, PaperElementData flow)
    {
        // Example: a style of size 12 gives h = ceil(19.2) = 20. "body" gets placeholder text,
        // width 200 and auto height; any other style uses its id as the text and width 150; title,
        // header and page_number are centered.
        var element = new PaperElementData
        {
            type = "text",
            text = style.id == "body" ? "Body text. Edit it in the Inspector tab." : style.id,
            style = style.id,
            w = style.id == "body" ? 200f : 150f,
            h = Mathf.Ceil(style.size * 1.6f),
            align = style.id == "title" || style.id == "header" || style.id == "page_number" ? "center" : "left",
            autoHeight = style.id == "body",
        };
        if (flow != null)
        {
            // Inside a flow, width and height are 0 and auto height is on, so the flow sets the
            // element's width and the text sets its height.
            element.flow = flow.id;
            element.w = 0f;
            element.h = 0f;
            element.autoHeight = true;
        }
        // Only a text added outside a flow is selected, so a selected flow stays selected.
        editor.AddElement(element, false, selectIt: flow == null);
    }

    #endregion

    #region Tools tab

    private static void BuildToolsTab(CustomUIBuilder b)
    {
        // The Tools tab builds without a book, but Undo and Redo stay disabled unless editing is
        // active and history allows them.
        Header(b, "History");
        b.BeginRow(4f);
        b.AddButton("Undo" + (editor.History.CanUndo ? " (" + editor.History.UndoLabel + ")" : ""), editor.Undo);
        if (!editor.History.CanUndo || !editor.IsEditing) b.Last.SetInteractable(false);
        b.AddButton("Redo" + (editor.History.CanRedo ? " (" + editor.History.RedoLabel + ")" : ""), editor.Redo);
        if (!editor.History.CanRedo || !editor.IsEditing) b.Last.SetInteractable(false);
        b.End();

        Header(b, "Snapping and view");
        b.BeginRow(4f);
        // Snapping flags are set directly; only the ruler and id toggles refresh the overlay,
        // because those are drawn there.
        b.AddToggle("Grid", editor.snapToGrid, v => editor.snapToGrid = v);
        b.AddToggle("Elements", editor.snapToElements, v => editor.snapToElements = v);
        b.AddToggle("Rulers", editor.showRulers, v => { editor.showRulers = v; editor.Overlay?.Refresh(); });
        b.AddToggle("Ids", editor.showIds, v => { editor.showIds = v; editor.Overlay?.Refresh(); });
        b.End();
        // Grid size is kept at least 0.5.
        FloatField(b, "Grid size", editor.gridSize, v => editor.gridSize = Mathf.Max(0.5f, v));
        b.AddLabel("Hold Ctrl while dragging to skip snapping.");
        b.BeginRow(4f, TextAnchor.MiddleLeft);
        b.AddLabel("Zoom").SetFixedWidth(90f);
        // The zoom snaps to quarter steps: a slider value of 1.37 gives round(5.48) / 4 = 1.25.
        b.AddSlider(0.5f, 3f, editor.editorZoom, v => editor.SetEditorZoom(Mathf.Round(v * 4f) / 4f))
            .SetFlexible(1f, -1f);
        b.AddButton("1x", () => editor.SetEditorZoom(1f));
        b.End();

        Header(b, "Arrange the selection");
        b.BeginRow(4f);
        // Alignment and the operations below act on the current selection.
        b.AddButton("Left", () => editor.Align(PaperEditor.AlignMode.Left));
        b.AddButton("Center", () => editor.Align(PaperEditor.AlignMode.CenterX));
        b.AddButton("Right", () => editor.Align(PaperEditor.AlignMode.Right));
        b.End();
        b.BeginRow(4f);
        b.AddButton("Top", () => editor.Align(PaperEditor.AlignMode.Top));
        b.AddButton("Middle", () => editor.Align(PaperEditor.AlignMode.CenterY));
        b.AddButton("Bottom", () => editor.Align(PaperEditor.AlignMode.Bottom));
        b.End();
        b.AddLabel("One element aligns to the page, several to each other.");
        b.BeginRow(4f);
        b.AddButton("Distribute horizontally", () => editor.Distribute(true));
        b.AddButton("Distribute vertically", () => editor.Distribute(false));
        b.End();
        b.BeginRow(4f);
        b.AddButton("Match width", () => editor.MatchSize(true, false));
        b.AddButton("Match height", () => editor.MatchSize(false, true));
        b.AddButton("Match both", () => editor.MatchSize(true, true));
        b.End();
        b.BeginRow(4f);
        b.AddButton("To back", () => editor.ZOrder(-2));
        b.AddButton("Backward", () => editor.ZOrder(-1));
        b.AddButton("Forward", () => editor.ZOrder(1));
        b.AddButton("To front", () => editor.ZOrder(2));
        b.End();
        b.BeginRow(4f);
        b.AddButton("Lock", () => editor.SetLocked(true));
        b.AddButton("Unlock", () => editor.SetLocked(false));
        b.AddButton("Hide", () => editor.SetVisible(false));
        b.AddButton("Show", () => editor.SetVisible(true));
        b.AddButton("Unlock all", () =>
        {
            if (!editor.IsEditing) return;
            // Does nothing without a book; otherwise it selects every locked element in the book
            // and unlocks them with one SetLocked call.
            editor.SelectMany(editor.Data.AllElements().Where(e => e.locked), false);
            editor.SetLocked(false);
        });
        b.End();

        Header(b, "Locale preview");
        // The language list is shown only when the editor offers locales.
        var locales = editor.Locales();
        if (locales.Count > 0)
        {
            var current = UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale;
            // If the selected locale is not in the list, the first one is shown.
            int index = Mathf.Max(0, locales.IndexOf(current));
            DropdownField(b, "Language", locales.Select(l => l.LocaleName).ToList(), index,
                i => editor.SetPreviewLocale(locales[i]));
            b.AddLabel("Loc keys and fonts switch with the language; the original language comes back when editing stops.");
        }

        Header(b, "Shortcuts");
        // Fixed help text; it is not generated from the editor's key handling.
        b.AddLabel(
            "Click: select   Shift+click: add   Drag on empty paper: marquee   Alt+drag: move the panel\n" +
            "Arrows: nudge 1 (Shift: 10)   Delete: remove   [ ]: backward / forward (Shift: back / front)\n" +
            "Ctrl+Z / Ctrl+Y: undo / redo   Ctrl+C / X / V: copy / cut / paste   Ctrl+D: duplicate   Ctrl+A: select all\n" +
            "Ctrl+S: save now   Ctrl+L: lock   Ctrl+H: hide   Ctrl+G: grid snapping   PageUp / PageDown: pages   Esc: deselect");
    }

    #endregion

    #region Check tab

    private static void BuildCheckTab(CustomUIBuilder b)
    {
        if (!editor.IsEditing) { b.AddLabel("Pick a book in the Book tab."); return; }
        // Runs the checks, stores the results and rebuilds directly, so the findings appear
        // immediately.
        b.AddButton("Run checks", () =>
        {
            lastIssues = PaperEditorValidation.Run(editor);
            Build();
        });
        if (lastIssues == null)
        {
            b.AddLabel("Checks ids, sprites, styles, loc keys, templates, slots, flows, page bounds, overlaps and text overflow.");
            return;
        }
        // Errors are counted apart from the total, because findings can be warnings as well as
        // errors.
        int errors = lastIssues.Count(i => i.error);
        b.AddLabel($"{lastIssues.Count} finding(s), {errors} error(s).");
        if (lastIssues.Count == 0) b.AddLabel("All good.");
        foreach (var issue in lastIssues)
        {
            var captured = issue;
            b.BeginRow(4f, TextAnchor.MiddleLeft);
            // Errors are shown as warnings and other findings as plain labels; either one then
            // takes the row's free width.
            if (issue.error) b.AddWarning("[" + issue.Where + "] " + issue.message);
            else b.AddLabel("[" + issue.Where + "] " + issue.message);
            b.Last.SetFlexible(1f, -1f);
            if (issue.element != null)
                b.AddButton("Select", () =>
                {
                    // First opens the template or page that holds the element, then selects it
                    // alone; a page of -1 skips the page change.
                    if (captured.templateId != null) editor.EditTemplate(captured.templateId);
                    else if (captured.page >= 0) editor.GoToPage(captured.page);
                    editor.Select(captured.element, false);
                });
            b.End();
        }
    }

    #endregion
}
