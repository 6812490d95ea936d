/*
 * Lets a user design one paper book in place. It opens the book's live UI in editor mode, lays a
 * selection overlay over it and edits the PaperBookData object directly. Every edit goes through
 * Commit, which normalizes the data, rebuilds or refreshes the view, pushes a snapshot to History
 * and starts the autosave countdown that Update runs down. Undo and redo deserialize a snapshot
 * and register it again with PaperBookRegistry, with applyingOwnData set so the registry's change
 * event is not read as an edit from disk. Selection survives rebuilds and reloads as path-like
 * keys (chrome/i, page/p/i, template/id/i, builtin/id/i), which are resolved again by index.
 * Update also polls the file for outside changes, drives mouse drags with snapping, and dispatches
 * keyboard shortcuts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

/// <summary>
/// The designer's brain, working on one book. Owns the opened instance, the selection, the history,
/// the editing context (page / template) and the mouse handling.
/// It mutates PaperBookData directly and then rebuilds, so the preview shows exactly what the
/// shipped book will do.
/// </summary>
public class PaperEditor : MonoBehaviour
{
    /// <summary>
    /// Single live instance: Ensure creates it under CustomUIManager, and Awake destroys any second
    /// copy.
    /// </summary>
    public static PaperEditor Instance { get; private set; }

    // The book being designed.
    public PaperBookRegistry.Entry Entry { get; private set; }
    /// <summary>
    /// Reads Entry.data on every access instead of caching it, because a registry reload or an undo
    /// puts a new data object into the same entry.
    /// </summary>
    public PaperBookData Data => Entry?.data;
    /// <summary>
    /// The open book UI. ApplyData can swap it for another instance when the registry reports a
    /// different open UI for the same book.
    /// </summary>
    public PaperUI Ui { get; private set; }
    public PaperEditorOverlay Overlay { get; private set; }
    /// <summary>
    /// Id of the template being edited, or null while page elements are edited. It is mirrored into
    /// Ui.PreviewTemplate wherever it changes.
    /// </summary>
    public string EditingTemplate { get; private set; }

    /// <summary>
    /// Editing only counts while the UI object is still alive. Once this turns false with an Entry
    /// still set, Update tears the editing state down.
    /// </summary>
    public bool IsEditing => Entry != null && Entry.data != null && Ui != null && Ui.IsAlive;
    public bool Dirty => dirty;

    /// <summary>
    /// Raised after selection, status, zoom, page, locale or data changes so listeners can redraw.
    /// </summary>
    public event Action Changed;

    /// <summary>
    /// Snapshots of the serialized data plus the selection keys. Edit resets it; Commit, disk
    /// reloads and plain clicks push to it.
    /// </summary>
    public PaperEditorHistory History { get; } = new PaperEditorHistory();
    /// <summary>
    /// Holds references to element objects inside Data. Anything that replaces those objects must
    /// rebuild the list from keys, as RestoreSelection does.
    /// </summary>
    public readonly List<PaperElementData> Selection = new List<PaperElementData>();
    public string Status { get; private set; } = "";

    public int ActiveTab;

    // Behavior switches.
    public bool snapToGrid = true;
    public bool snapToElements = true;
    public bool showRulers = true;
    public bool showIds = true;
    /// <summary>
    /// Grid pitch in design units for SnapValue; zero or less turns grid snapping off even when
    /// snapToGrid is set.
    /// </summary>
    public float gridSize = 2f;
    /// <summary>
    /// Scale put on the book's rect while editing, clamped to 0.25–4 by SetEditorZoom. Snap
    /// distances are divided by it so snapping feels the same on screen at any zoom.
    /// </summary>
    public float editorZoom = 1f;
    public bool inspectMode;

    /// <summary>
    /// Seconds without a new edit before Update autosaves; every Commit or ApplyData resets the
    /// countdown.
    /// </summary>
    private const float AUTOSAVE_DELAY = 0.6f;
    /// <summary>
    /// Seconds between polls for changes to the file on disk.
    /// </summary>
    private const float WATCH_INTERVAL = 1f;
    /// <summary>
    /// Snap radius in design units at zoom 1; at zoom 2 it shrinks to 1.5, at zoom 0.25 it grows to
    /// 12.
    /// </summary>
    private const float SNAP_THRESHOLD = 3f;
    /// <summary>
    /// Smallest width and height, in design units, that SetRect and handle resizing allow.
    /// </summary>
    private const float MIN_SIZE = 1f;

    // Autosave / external edits.
    private bool dirty;
    /// <summary>
    /// Countdown to autosave. Save sets it to 3 after a failed write, so retries wait longer than
    /// the normal delay.
    /// </summary>
    private float dirtyTimer;
    private float watchTimer;
    /// <summary>
    /// The data object last seen from the registry. A different object in Entry.data means
    /// something else replaced the book's data.
    /// </summary>
    private PaperBookData knownData;
    /// <summary>
    /// True only while this class registers its own data, so OnRegistryChanged ignores the event
    /// that registration raises.
    /// </summary>
    private bool applyingOwnData;

    // Locale preview: the locale to restore when editing stops.
    private Locale originalLocale;

    // Mouse drag state.
    private enum DragMode { None, Move, Resize, Marquee, Panel }
    /// <summary>
    /// Gesture of the left mouse button. HandleMouse sets it on press and resets it to None on
    /// release.
    /// </summary>
    private DragMode drag = DragMode.None;
    /// <summary>
    /// Press point in design space. Moves are computed from it as one total delta rather than per
    /// frame, so rounding does not build up over a drag.
    /// </summary>
    private Vector2 dragStart;
    private Vector3 dragStartScreen;              // panel-move deltas are measured on screen, not in content space
    /// <summary>
    /// Stays false until a move passes a half-unit dead zone. A press and release without movement
    /// is then recorded as a selection, not a move.
    /// </summary>
    private bool dragMoved;
    /// <summary>
    /// Union of the selection's rendered bounds at press time; snapping tests this box shifted by
    /// the current delta.
    /// </summary>
    private Rect dragOriginBounds;
    private PaperEditorOverlay.Handle dragHandle;
    /// <summary>
    /// Anchored position of the panel when an Alt drag began.
    /// </summary>
    private Vector2 panelStart;

    // The book closes itself when dragged/Escaped shut: reopen and keep editing.
    private bool reshowNextUpdate;
    /// <summary>
    /// Deferred stop: OnUiClosed only sets this flag, and Update does the teardown on the next
    /// frame rather than inside the UI's own callback.
    /// </summary>
    private bool stopNextUpdate;
    // Focus holding: a click on the editor window or the book keeps keys (undo!) with us.
    private bool focused;
    /// <summary>
    /// Write time of a file version that failed to reload. The same stamp is not tried again, so a
    /// broken file is reported once until it is written anew.
    /// </summary>
    private DateTime lastFailedReload;

    /// <summary>
    /// Reused for UI raycasts so PointerOverBook does not allocate a list each frame.
    /// </summary>
    private readonly List<RaycastResult> raycastResults = new List<RaycastResult>();

    /// <summary>
    /// Returns the existing instance or creates a host object under CustomUIManager. Logs and
    /// returns null when there is no manager to parent to.
    /// </summary>
    public static PaperEditor Ensure()
    {
        if (Instance != null) return Instance;
        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[PaperEditor] No CustomUIManager, cannot open the paper editor");
            return null;
        }
        var host = new GameObject("PaperEditor");
        host.transform.SetParent(CustomUIManager.Instance.transform, false);
        // AddComponent runs Awake at once, which also sets Instance and subscribes to registry
        // changes.
        Instance = host.AddComponent<PaperEditor>();
        return Instance;
    }

    /// <summary>Toggle the designer window.</summary>
    public static void ToggleWindow()
    {
        // Creates the editor on first use; does nothing when Ensure fails.
        var editor = Ensure();
        if (editor == null) return;
        if (PaperEditorWindow.IsOpen) PaperEditorWindow.Hide();
        else
        {
            PaperEditorWindow.Open(editor);
        }
    }

    public static void OpenWindow()
    {
        var editor = Ensure();
        if (editor != null) PaperEditorWindow.Open(editor);
    }

    /// <summary>
    /// Keeps one instance: a second component destroys its own object before subscribing, so only
    /// the surviving one hears registry changes.
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        PaperBookRegistry.Changed += OnRegistryChanged;
    }

    /// <summary>
    /// Unsubscribes first. Only the registered instance stops editing, which saves pending edits
    /// and restores the book's normal rendering.
    /// </summary>
    private void OnDestroy()
    {
        PaperBookRegistry.Changed -= OnRegistryChanged;
        if (Instance == this)
        {
            StopEditing();
            Instance = null;
        }
    }

    /// <summary>Status change without an edit (slot pick, import feedback).</summary>
    public void SetStatus(string text)
    {
        // Null becomes empty so readers of Status need no null check.
        Status = text ?? "";
        Changed?.Invoke();
    }

    public void RaiseChanged() => Changed?.Invoke();

    #region start / stop

    /// <summary>
    /// Opening needs the paper canvas layer. Asking again for the book already being edited does
    /// nothing, and any other book is stopped first (and saved if dirty).
    /// </summary>
    public void Edit(PaperBookRegistry.Entry entry)
    {
        if (entry == null || entry.data == null) return;
        if (!CustomUIManager.HasLayer("paper"))
        {
            SetStatus("Load a save first: paper books live on the store scene's paper canvas.");
            return;
        }
        if (entry == Entry && IsEditing) return;

        StopEditing();

        Entry = entry;
        knownData = entry.data;
        // knownData is already set from the entry. A later registry event therefore only counts as
        // an outside edit if it brings a different data object.
        Ui = PaperBookRegistry.Open(entry);
        if (Ui == null)
        {
            Entry = null;
            SetStatus("Could not open the book.");
            return;
        }
        // Both flags are set before the first Rebuild so that build already sees them.
        Ui.EditorMode = true;
        Ui.PreviewTemplate = null;
        EditingTemplate = null;
        // Subscribed before Rebuild. Overlay is still null at this point, and the null checks in
        // OnUiRebuilt skip it.
        Ui.Rebuilt += OnUiRebuilt;
        Ui.Closed += OnUiClosed;
        Ui.Rebuild();
        Ui.Show();

        // The overlay is created after the first rebuild and attached to the fresh UI. OnUiRebuilt
        // attaches it again after every later rebuild.
        Overlay = new PaperEditorOverlay(this);
        Overlay.Attach(Ui);

        Selection.Clear();
        // History starts over from the state just opened, labelled open, with an empty selection.
        History.Reset(Data, Keys(), "open");
        ApplyEditorZoom();
        PaperEditorWindow.ClearIssues();
        focused = true;

        // Editing must not change anything by itself; clean is clean.
        dirty = false;
        // Entries that are not file-backed can still be edited, but for them Save only clears the
        // dirty flag.
        SetStatus("Editing " + entry.fullId + (entry.IsFileBacked ? "" : " (not file-backed: changes are not saved)"));
    }

    /// <summary>Stop editing, restore the untouched live rendering and pick up external edits again.</summary>
    public void StopEditing()
    {
        // Handlers are removed first so the final Rebuild below does not re-enter OnUiRebuilt.
        // Pending edits are saved while Entry is still set. Editor mode is then turned off and the
        // zoom scale reset before rebuilding. With nothing open it only clears fields, restores
        // the locale and raises Changed.
        if (Ui != null)
        {
            Ui.Rebuilt -= OnUiRebuilt;
            Ui.Closed -= OnUiClosed;
            // Save reads Entry, so it has to run before Entry is cleared further down.
            if (dirty) Save();
            if (Ui.IsAlive)
            {
                Ui.EditorMode = false;
                Ui.PreviewTemplate = null;
                // Removes the editor zoom from the book's rect.
                if (Ui.Rect != null) Ui.Rect.localScale = Vector3.one;
                Ui.Rebuild();
            }
        }
        Overlay?.Destroy();
        Overlay = null;
        Ui = null;
        Entry = null;
        knownData = null;
        EditingTemplate = null;
        Selection.Clear();
        drag = DragMode.None;
        inspectMode = false;
        // A previewed locale is switched back to the one that was active before the first preview.
        RestoreLocale();
        Changed?.Invoke();
    }

    #endregion

    #region reloads

    /// <summary>
    /// Ignores rebuilds of any UI other than the one being edited.
    /// </summary>
    private void OnUiRebuilt(PaperUI ui)
    {
        if (ui != Ui) return;
        Overlay?.Attach(Ui);
        // Round-trips the selection through keys: elements no longer found anywhere in Data drop
        // out, and duplicates collapse.
        RestoreSelection(Keys());
        Overlay?.Refresh();
        // ApplyEditorZoom repeats the zoom on the rebuilt UI.
        ApplyEditorZoom();           // a fresh instance needs the zoom again
    }

    private void OnUiClosed(PaperUI ui)
    {
        if (ui != Ui) return;
        // A close with Escape held down is undone: the selection is cleared and Update shows the
        // book again on the next frame. Any other close stops editing on the next frame.
        if (Input.GetKey(KeyCode.Escape))
        {
            Selection.Clear();
            reshowNextUpdate = true;
            return;
        }
        stopNextUpdate = true;
    }

    /// <summary>The registry rebuilt Data as a new object: our own save (ignore) or an external edit.</summary>
    private void OnRegistryChanged()
    {
        // Skipped while this class registers its own data. Null data means the book vanished; the
        // same object means nothing outside changed.
        if (applyingOwnData || Entry == null) return;
        if (Entry.data == null) { StopEditing(); SetStatus("The book was removed."); return; }
        if (Entry.data == knownData) return;

        // A new object is an outside edit. Templates are checked, the selection is found again by
        // its keys in the new data, and a history step makes the reload undoable.
        knownData = Entry.data;
        ValidateView();
        RestoreSelection(Keys());
        History.Push(Data, Keys(), "reload from disk");
        // Nothing is pending after a reload, so the autosave is cancelled.
        dirty = false;                      // the file now is what we show
        PaperEditorWindow.ClearIssues();
        SetStatus("Reloaded from disk " + DateTime.Now.ToString("HH:mm:ss"));
    }

    /// <summary>Drop editing state that points at removed templates.</summary>
    private void ValidateView()
    {
        // Template editing that points at a template no longer in the data falls back to page
        // editing and rebuilds without the preview.
        if (EditingTemplate != null && Data != null)
        {
            bool found = Data.templates.Any(t => t.id == EditingTemplate);
            if (!found)
            {
                EditingTemplate = null;
                if (Ui != null) { Ui.PreviewTemplate = null; Ui.Rebuild(); }
            }
        }
    }

    #endregion

    #region create & save

    /// <summary>Create a new book (a starter) for a local mod and open it for editing.</summary>
    public PaperBookRegistry.Entry NewBook(string modId, string bookId, string title, string starterId, string background)
    {
        // Only local mods accept new books. The id is sanitized and must be new both as a file and
        // in the registry.
        var mod = ModLoader.Mods.Find(m => m.Manifest.ID == modId);
        if (mod == null || mod.Source != ModSource.Local)
        {
            SetStatus("Pick a local mod (Workshop folders are read-only).");
            return null;
        }
        bookId = PaperEditorFiles.SanitizeId(bookId);
        if (string.IsNullOrEmpty(bookId)) { SetStatus("The book needs an id (letters, digits, underscore)."); return null; }
        string folder = PaperBookRegistry.BooksFolder(mod);
        string path = Path.Combine(folder, bookId + ".json");
        if (File.Exists(path) || PaperBookRegistry.Find(modId, bookId) != null)
        {
            SetStatus("A book '" + bookId + "' already exists in " + ModLoader.GetModLabel(mod.Manifest) + ".");
            return null;
        }

        var data = PaperStarters.NewBook(starterId, bookId, title);
        // A background other than the starter's replaces the size, chrome and templates. The
        // starter's layout was drawn for its own background.
        if (!string.IsNullOrEmpty(background) && background != data.background)
        {
            // A chosen background: its sprite gives the native drawing size, so the card keeps its proportions.
            data.background = background;
            var sprite = PaperAssets.Resolve(background, modId, true);
            // Pixel size of the chosen sprite. If it does not resolve, the starter's design size
            // is used, or 314×402 when that is zero.
            Vector2 px = sprite != null ? sprite.rect.size : new Vector2(
                data.designWidth > 0f ? data.designWidth : 314f,
                data.designHeight > 0f ? data.designHeight : 402f);
            Vector2 display = PaperAssets.DisplaySizeOf(background);
            // With no known display size, the card is shown at twice its pixel size: a 314×402
            // sprite displays at 628×804.
            if (display == Vector2.zero) display = px * 2f;
            data.width = display.x;
            data.height = display.y;
            data.designWidth = 0f;
            data.designHeight = 0f;
            // Chrome is rebuilt for the pixel size, at the scale display/pixels. In the example
            // above that is 628/314 = 2.
            data.chrome = PaperStarters.DefaultChrome(px, display.x / px.x, true, true, true, true);
            // Templates and page slots laid out for the starter's background are dropped; pages
            // keep only their own elements.
            data.templates.Clear();
            foreach (var p in data.pages) { p.template = null; p.slots.Clear(); }
        }

        applyingOwnData = true;                 // ignore the registry's change event for our own data
        var entry = PaperBookRegistry.Register(modId, data, path);
        applyingOwnData = false;
        // Registration failed: nothing is saved and nothing opened.
        if (entry == null) return null;
        PaperBookRegistry.Save(entry);

        // Edit sets its own status, and the status after it replaces that with the created path.
        Edit(entry);
        SetStatus("Created " + path);
        return entry;
    }

    public void Save()
    {
        // Entries without a file just drop the dirty flag.
        if (Entry == null || !Entry.IsFileBacked) { dirty = false; return; }
        if (PaperBookRegistry.Save(Entry))
        {
            dirty = false;
            // On success Status is set and pushed to the window directly, without raising Changed.
            Status = "Saved " + DateTime.Now.ToString("HH:mm:ss") + "  " + Entry.path;
            PaperEditorWindow.UpdateStatus(Status);
        }
        else
        {
            // dirty stays set, so Update calls Save again once this 3-second timer runs out, and
            // keeps retrying until a write succeeds.
            dirtyTimer = 3f;
            SetStatus("Save failed (file locked?), retrying; see the console.");
        }
    }

    /// <summary>Reload the file and discard the in-memory state (confirm on the window side).</summary>
    public void ReloadFromDisk()
    {
        // Pending edits are written before the reload, so the file read back includes them. A new
        // data object from the registry is then taken up by OnRegistryChanged.
        if (Entry == null || !Entry.IsFileBacked) return;
        if (dirty) Save();
        if (!PaperBookRegistry.ReloadFromDisk(Entry, true))
            SetStatus("Reload failed; see the console.");
    }

    #endregion

    #region context: pages, templates

    /// <summary>
    /// Follows the page the UI is showing, so flipping the book changes the editing context.
    /// </summary>
    public PaperPageData CurrentPageData => Ui == null ? null : Data.GetPage(Ui.CurrentPage);

    public PaperTemplateData EditingTemplateData => EditingTemplate == null ? null : Data.GetTemplate(EditingTemplate);

    /// <summary>The context's own elements: current page, or the template being edited.</summary>
    public List<PaperElementData> EditableElements()
    {
        // Returns the live list so callers can add to it. When the context has nothing to hold
        // elements (no page, or the template is missing), it returns an empty list that Data does
        // not hold. AddElement and Paste therefore create a page first.
        if (EditingTemplate != null)
        {
            var t = Data.templates.FirstOrDefault(x => x.id == EditingTemplate);
            return t != null ? t.elements : new List<PaperElementData>();
        }
        var page = CurrentPageData;
        return page != null ? page.elements : new List<PaperElementData>();
    }

    public bool IsChrome(PaperElementData element) => Data != null && Data.chrome.Contains(element);

    /// <summary>Template elements of the current page: shown and selectable, edited through the template.</summary>
    public bool IsTemplateElementOnPage(PaperElementData element)
    {
        // Only in page context: elements of the current page's template are shown and
        // hit-testable, but changes to them go through EditTemplate.
        if (Data == null || EditingTemplate != null) return false;
        var page = CurrentPageData;
        var tpl = page != null ? Data.GetTemplate(page.template) : null;
        return tpl != null && tpl.elements.Contains(element);
    }

    /// <summary>
    /// Checks in order: locked loses first; chrome is editable in every context; template elements
    /// seen on a page are refused; otherwise the element must belong to the current context list.
    /// </summary>
    public bool IsEditable(PaperElementData element)
    {
        if (element == null || Data == null || element.locked) return false;
        if (IsChrome(element)) return true;
        if (IsTemplateElementOnPage(element)) return false;
        return EditableElements().Contains(element);
    }

    /// <summary>
    /// A template counts as built-in only while the book has no data template with that id. Once
    /// EditTemplate copies it into the data, it is an ordinary template.
    /// </summary>
    public bool IsBuiltInTemplate(string templateId) =>
        Data != null && Data.templates.All(t => t.id != templateId) && PaperStarters.GetBuiltInTemplate(templateId) != null;

    #endregion

    #region element keys

    /// <summary>
    /// Encodes where an element sits as a path. Chrome, pages, data templates and built-ins are
    /// searched in that order, and the first hit wins; the third element of the second page gives
    /// "page/1/2". Elements found nowhere give null.
    /// </summary>
    public string KeyOf(PaperElementData element)
    {
        if (Data == null || element == null) return null;
        int i = Data.chrome.IndexOf(element);
        if (i >= 0) return "chrome/" + i;
        for (int p = 0; p < Data.pages.Count; p++)
        {
            i = Data.pages[p].elements.IndexOf(element);
            if (i >= 0) return "page/" + p + "/" + i;
        }
        foreach (var t in Data.templates)
        {
            i = t.elements.IndexOf(element);
            if (i >= 0) return "template/" + t.id + "/" + i;
        }
        // Built-in templates are searched last, so elements shown from a template not yet copied
        // into data keep their selection across rebuilds.
        var builtIn = PaperStarters.BuiltInTemplateIds().Select(PaperStarters.GetBuiltInTemplate).FirstOrDefault(t => t.elements.Contains(element));
        if (builtIn != null) return "builtin/" + builtIn.id + "/" + builtIn.elements.IndexOf(element);
        return null;
    }

    /// <summary>
    /// Resolves by position, not identity. After an undo replaces Data, a key picks whatever
    /// element now sits at that index. A bad index, a missing template or an unparsable number ends
    /// in the catch and yields null.
    /// </summary>
    public PaperElementData FromKey(string key)
    {
        if (Data == null || string.IsNullOrEmpty(key)) return null;
        var parts = key.Split('/');
        try
        {
            switch (parts[0])
            {
                case "chrome":
                    return Data.chrome[int.Parse(parts[1])];
                case "page":
                    return Data.pages[int.Parse(parts[1])].elements[int.Parse(parts[2])];
                case "template":
                    return Data.templates.First(t => t.id == parts[1]).elements[int.Parse(parts[2])];
                case "builtin":
                    return PaperStarters.GetBuiltInTemplate(parts[1]).elements[int.Parse(parts[2])];
            }
        }
        catch (Exception) { }       // index moved: selection is gone
        return null;
    }

    public List<string> Keys()
    {
        // Keys for the selection, leaving out elements that are no longer in the book.
        return Selection.Select(KeyOf).Where(k => k != null).ToList();
    }

    /// <summary>
    /// Replaces the selection. Keys that fail to resolve, or resolve to an element already added,
    /// are skipped.
    /// </summary>
    private void RestoreSelection(List<string> keys)
    {
        Selection.Clear();
        foreach (var key in keys)
        {
            var element = FromKey(key);
            if (element != null && !Selection.Contains(element)) Selection.Add(element);
        }
    }

    #endregion

    #region selection

    public bool IsSelected(PaperElementData element) => Selection.Contains(element);

    /// <summary>
    /// Without add the selection is replaced, and a null element just clears it. The overlay and
    /// listeners are told in every case.
    /// </summary>
    public void Select(PaperElementData element, bool add = false)
    {
        if (!add) Selection.Clear();
        if (element != null && !Selection.Contains(element)) Selection.Add(element);
        Overlay?.UpdateLive();
        Changed?.Invoke();
    }

    public void SelectMany(IEnumerable<PaperElementData> elements, bool add = false)
    {
        if (!add) Selection.Clear();
        foreach (var e in elements)
            if (e != null && !Selection.Contains(e)) Selection.Add(e);
        Overlay?.UpdateLive();
        Changed?.Invoke();
    }

    public void ToggleSelect(PaperElementData element)
    {
        if (element == null) return;
        // Remove returns false when the element was absent, and it is then added, so one call
        // flips membership.
        if (!Selection.Remove(element)) Selection.Add(element);
        Overlay?.UpdateLive();
        Changed?.Invoke();
    }

    public void ClearSelection()
    {
        // Returns early so Changed is not raised when there is nothing to clear.
        if (Selection.Count == 0) return;
        Selection.Clear();
        Overlay?.UpdateLive();
        Changed?.Invoke();
    }

    /// <summary>
    /// Covers the current context only, so chrome and template elements seen on a page are left
    /// out.
    /// </summary>
    public void SelectAll() => SelectMany(EditableElements().Where(e => !e.locked));

    #endregion

    #region geometry in design space (origin top-left)

    /// <summary>
    /// Measures the rendered rect rather than the data, so elements placed by a flow or sized
    /// automatically report where they actually appear. With no binding it falls back to the
    /// element's own Bounds.
    /// </summary>
    public Rect BoundsOf(PaperElementData element)
    {
        var binding = Ui?.GetBinding(element);
        if (binding == null || binding.rect == null || Ui.Content == null) return element.Bounds;
        var corners = new Vector3[4];
        binding.rect.GetWorldCorners(corners);
        Vector2 min = Ui.Content.InverseTransformPoint(corners[0]);
        Vector2 max = Ui.Content.InverseTransformPoint(corners[2]);
        Vector2 design = Ui.DesignSize;
        // Content's local space has its origin at the center with y up, and design space has it at
        // the top left with y down. For a 300×400 design, local min (-150,100) and max (-50,200)
        // give Rect(0, 0, 100, 100).
        return new Rect(min.x + design.x * 0.5f, design.y * 0.5f - max.y, max.x - min.x, max.y - min.y);
    }

    /// <summary>
    /// Union of all selected bounds, or Rect.zero when nothing is selected.
    /// </summary>
    public Rect SelectionBounds()
    {
        bool any = false;
        Rect bounds = Rect.zero;
        foreach (var element in Selection)
        {
            var b = BoundsOf(element);
            if (!any) { bounds = b; any = true; }
            else bounds = Rect.MinMaxRect(Mathf.Min(bounds.xMin, b.xMin), Mathf.Min(bounds.yMin, b.yMin),
                                          Mathf.Max(bounds.xMax, b.xMax), Mathf.Max(bounds.yMax, b.yMax));
        }
        return bounds;
    }

    public List<PaperElementData> MovableSelection() =>
        Selection.Where(e => IsEditable(e) && string.IsNullOrEmpty(e.flow)).ToList();

    public bool CanMoveSelection() => MovableSelection().Count > 0;

    /// <summary>
    /// Resizing needs exactly one selected element that is movable and not a line; lines are shaped
    /// by their end points instead.
    /// </summary>
    public bool CanResizeSelection() => Selection.Count == 1 && MovableSelection().Count == 1 && !Selection[0].IsLine;

    /// <summary>Topmost visible element under a design point (locked ones only when selected).</summary>
    private PaperElementData HitElement(Vector2 point)
    {
        // Walks the visible bindings from the end, so later bindings are tested first. Locked
        // elements are skipped unless already selected, so a locked element can be clicked once it
        // is selected but not picked afresh.
        if (Ui == null) return null;
        var bindings = Ui.VisibleBindings();
        for (int i = bindings.Count - 1; i >= 0; i--)
        {
            var e = bindings[i].data;
            if (e.locked && !Selection.Contains(e)) continue;
            if (BoundsOf(e).Contains(point)) return e;
        }
        return null;
    }

    #endregion

    #region apply edits

    /// <summary>Apply the working copy: record history and rebuild (unless the caller moves things live).</summary>
    public void Commit(string label, bool rebuild = true)
    {
        // The single path for data edits. Normalize runs before the rebuild and the snapshot, so
        // history stores the normalized form. With rebuild false only the overlay is refreshed.
        // When not editing nothing is recorded.
        if (!IsEditing) return;
        PaperJson.Normalize(Data);
        if (rebuild) Ui.Rebuild();
        else Overlay?.Refresh();
        History.Push(Data, Keys(), label);
        dirty = true;
        // Each commit restarts the countdown, so a burst of edits is saved once, 0.6 s after the
        // last one.
        dirtyTimer = AUTOSAVE_DELAY;
        Changed?.Invoke();
    }

    /// <summary>Text editing: no rebuild on every keystroke, the text updates in place.</summary>
    public void PreviewText(PaperElementData element, string text)
    {
        // Writes the text without history or the dirty flag; a later Commit records it.
        element.text = text;
        var binding = Ui?.GetBinding(element);
        // The label is only replaced for plain text. Localized and slot-filled texts show a
        // resolved value, so their label is left alone.
        if (binding?.text != null && string.IsNullOrEmpty(element.loc) && string.IsNullOrEmpty(element.slot))
            binding.text.text = text;
        Overlay?.UpdateLive();
    }

    /// <summary>Pull new data (undo, redo) into the registry while keeping the selection.</summary>
    private void ApplyData(PaperBookData data, List<string> selectionKeys, string status)
    {
        // Registers the snapshot as the book's data, with applyingOwnData set so OnRegistryChanged
        // skips the event.
        if (Entry == null || data == null) return;
        PaperJson.Normalize(data);
        applyingOwnData = true;
        PaperBookRegistry.Register(Entry.modId, data, Entry.path);
        applyingOwnData = false;
        // knownData follows the registry's object, so this data is not taken for an outside edit
        // later.
        knownData = Entry.data;
        // Registering may leave a different open UI instance. If so, the handlers move to it, the
        // overlay attaches, and the zoom is applied again.
        var openUi = PaperBookRegistry.GetOpen(Entry.fullId) ?? Ui;
        if (openUi != Ui)
        {
            if (Ui != null) { Ui.Rebuilt -= OnUiRebuilt; Ui.Closed -= OnUiClosed; }
            Ui = openUi;
            Ui.Rebuilt += OnUiRebuilt;
            Ui.Closed += OnUiClosed;
            Overlay?.Attach(Ui);
            ApplyEditorZoom();
        }
        // A UI that came back without editor mode gets it again and is rebuilt.
        if (Ui != null && !Ui.EditorMode)
        {
            Ui.EditorMode = true;
            Ui.Rebuild();
        }
        ValidateView();
        RestoreSelection(selectionKeys);
        Overlay?.Refresh();
        // Marked dirty: the file no longer matches the data being shown.
        dirty = true;
        dirtyTimer = AUTOSAVE_DELAY;
        PaperEditorWindow.ClearIssues();
        SetStatus(status);
    }

    public void Undo()
    {
        // A null snapshot means there is nothing to undo. The stored JSON becomes a new object, so
        // later edits never change what the history holds.
        var snap = History.Undo();
        if (snap == null) return;
        ApplyData(PaperJson.Deserialize<PaperBookData>(snap.json), snap.selection, "Undo: " + snap.label);
    }

    public void Redo()
    {
        // Same as Undo, in the other direction.
        var snap = History.Redo();
        if (snap == null) return;
        ApplyData(PaperJson.Deserialize<PaperBookData>(snap.json), snap.selection, "Redo: " + snap.label);
    }

    /// <summary>Add an element to the current page or the editing template context.</summary>
    public PaperElementData AddElement(PaperElementData element, bool toChrome = false, bool centered = true, bool selectIt = true)
    {
        // The target is the chrome or the current context list. Centering puts the box in the
        // middle of the design, rounded to whole units. For a 300-wide design and a 101-wide
        // element that is x = round(99.5) = 100.
        if (!IsEditing || element == null) return null;
        var list = toChrome ? Data.chrome : EditableElements();
        // A book without pages gets its first page here. AddPage commits and flips on its own, so
        // adding the element becomes a second history step.
        if (!toChrome && EditingTemplate == null && CurrentPageData == null)
        {
            // A layout without pages: create Page 1 on the fly.
            AddPage();
            list = EditableElements();
        }
        if (centered)
        {
            if (element.IsLine)
            {
                // points carry the whole geometry: drop the line in the design's center, whatever its length
                var lb = element.LineBounds();
                element.Translate(Mathf.Round((Ui.DesignSize.x - lb.width) * 0.5f) - lb.x,
                                  Mathf.Round((Ui.DesignSize.y - lb.height) * 0.5f) - lb.y);
            }
            else
            {
                // Mathf.Round sends halves to the even number, so 99.5 gives 100 and 98.5 gives
                // 98.
                element.x = Mathf.Round((Ui.DesignSize.x - element.w) * 0.5f);
                element.y = Mathf.Round((Ui.DesignSize.y - element.h) * 0.5f);
            }
        }
        // The id is made unique across the whole book before the element joins any list.
        element.id = UniqueId(element.id);
        list.Add(element);
        if (selectIt)
        {
            Selection.Clear();
            Selection.Add(element);
        }
        Commit("add " + element.type);
        return element;
    }

    /// <summary>
    /// Ids are unique across all the book's elements. A taken id gets the lowest free numeric
    /// suffix starting at _2: with "title" and "title_2" taken, it returns "title_3". Empty ids
    /// pass through unchanged. except lets an element keep its own id when renamed.
    /// </summary>
    public string UniqueId(string wanted, PaperElementData except = null)
    {
        if (string.IsNullOrEmpty(wanted) || Data == null) return wanted;
        var used = new HashSet<string>(Data.AllElements().Where(e => e != except && !string.IsNullOrEmpty(e.id)).Select(e => e.id));
        if (!used.Contains(wanted)) return wanted;
        int n = 2;
        while (used.Contains(wanted + "_" + n)) n++;
        return wanted + "_" + n;
    }

    /// <summary>
    /// Clone elements into a target list (page/template), offset; flows and ids across the set
    /// are remapped together so a pasted text column can still flow into another pasted container.
    /// </summary>
    private List<PaperElementData> CloneSet(IEnumerable<PaperElementData> sources, List<PaperElementData> target, float offsetX, float offsetY)
    {
        // idMap only records ids that had to change, so a flow pointing at an element outside the
        // cloned set keeps its original target.
        var created = new List<PaperElementData>();
        var idMap = new Dictionary<string, string>();
        foreach (var source in sources)
        {
            var copy = source.Clone();
            copy.Translate(offsetX, offsetY);
            if (!string.IsNullOrEmpty(copy.id))
            {
                string fresh = UniqueId(copy.id);
                if (fresh != copy.id) idMap[copy.id] = fresh;
                copy.id = fresh;
            }
            created.Add(copy);
            target?.Add(copy);
        }
        // Flows are remapped after every copy exists, so the order of elements in the set does not
        // matter.
        foreach (var element in created)
            if (!string.IsNullOrEmpty(element.flow) && idMap.TryGetValue(element.flow, out string newFlow))
                element.flow = newFlow;
        return created;
    }

    public void DeleteSelection()
    {
        // Only editable or chrome elements are deleted. Each is removed from every container,
        // since it could sit in chrome, a page or a template.
        var targets = Selection.Where(e => IsEditable(e) || IsChrome(e)).ToList();
        if (targets.Count == 0) return;
        foreach (var element in targets)
        {
            Data.chrome.Remove(element);
            foreach (var p in Data.pages) p.elements.Remove(element);
            foreach (var t in Data.templates) t.elements.Remove(element);
            // The text that flowed into a deleted container falls back to the design.
            if (element.IsFlow && !string.IsNullOrEmpty(element.id))
                foreach (var reader in Data.AllElements().Where(e => e.flow == element.id).ToList())
                {
                    // Deleting a flow container frees its readers. Each is placed at the
                    // container's position, takes the container's width if it has none, and gets
                    // height 20 if it has none.
                    reader.flow = null;
                    reader.x = element.x;
                    reader.y = element.y;
                    if (reader.w <= 0f) reader.w = element.w;
                    if (reader.h <= 0f) reader.h = 20f;
                }
        }
        Selection.Clear();
        Commit("delete");
    }

    /// <summary>
    /// Static, so copied elements outlive a switch to another book and can be pasted there.
    /// </summary>
    private static readonly List<PaperElementData> clipboard = new List<PaperElementData>();

    public void Copy()
    {
        // Every selected element is copied, locked and non-editable ones included. Clones are
        // stored so later edits to the originals do not change what is pasted.
        var items = Selection.ToList();
        if (items.Count == 0) return;
        clipboard.Clear();
        foreach (var e in items) clipboard.Add(e.Clone());
        SetStatus($"Copied {clipboard.Count} element(s)");
    }

    public void Cut()
    {
        // Copy takes the whole selection but deletion only removes editable or chrome elements, so
        // some cut elements may stay in place.
        Copy();
        DeleteSelection();
    }

    public bool CanPaste => clipboard.Count > 0;

    public void Paste()
    {
        // Pastes into the current context only, never into chrome, offset by 6,6 with fresh ids,
        // and makes the new elements the selection. Each paste clones the clipboard again, so
        // repeated pastes give separate copies.
        if (!IsEditing || clipboard.Count == 0) return;
        var target = EditableElements();
        if (EditingTemplate == null && CurrentPageData == null) { AddPage(); target = EditableElements(); }
        Selection.Clear();
        var created = CloneSet(clipboard, target, 6f, 6f);
        foreach (var e in created)
        {
            // chrome-only actions (close/zoom) keep their action on book chrome only
            if (e.IsChromeAction && target != Data.chrome) e.action = null;
            Selection.Add(e);
        }
        Commit("paste");
    }

    /// <summary>Duplicate in place per container, offset by a fixed amount.</summary>
    public void Duplicate()
    {
        // Only editable or chrome elements are duplicated, grouped by container. Elements without
        // a data container, such as ones from a built-in template, are skipped.
        var items = Selection.Where(e => IsEditable(e) || IsChrome(e)).ToList();
        if (items.Count == 0) return;
        Selection.Clear();
        foreach (var group in items.GroupBy(ContainerOf).Where(g => g.Key != null))
        {
            var container = group.Key;
            var ordered = group.OrderBy(container.IndexOf).ToList();
            var created = CloneSet(ordered, null, 6f, 6f);
            // Copies go in order right after the group's last member. Selecting indexes 1 and 3
            // inserts the copies at 4 and 5.
            int at = container.IndexOf(ordered[ordered.Count - 1]) + 1;
            foreach (var e in created)
            {
                if (e.IsChromeAction && container != Data.chrome) e.action = null;
                container.Insert(at++, e);
                Selection.Add(e);
            }
        }
        Commit("duplicate");
    }

    /// <summary>
    /// Same search order as KeyOf, without built-ins; null when no container holds the element.
    /// </summary>
    public List<PaperElementData> ContainerOf(PaperElementData element)
    {
        if (Data.chrome.Contains(element)) return Data.chrome;
        foreach (var p in Data.pages) if (p.elements.Contains(element)) return p.elements;
        foreach (var t in Data.templates) if (t.elements.Contains(element)) return t.elements;
        return null;
    }

    public void Nudge(float dx, float dy)
    {
        // Each nudge is its own history step. Locked and flow-bound elements stay put.
        var items = MovableSelection();
        if (items.Count == 0) return;
        foreach (var e in items) e.Translate(dx, dy);
        Commit("nudge");
    }

    public void SetRect(PaperElementData element, float x, float y, float w, float h)
    {
        // Position is taken as given; width and height are floored at MIN_SIZE.
        element.x = x;
        element.y = y;
        element.w = Mathf.Max(MIN_SIZE, w);
        element.h = Mathf.Max(MIN_SIZE, h);
        Commit("edit rect");
    }

    #endregion

    #region arrange

    public enum AlignMode { Left, CenterX, Right, Top, CenterY, Bottom }

    public void Align(AlignMode mode)
    {
        var items = MovableSelection();
        if (items.Count == 0) return;
        // Several elements align to their union; a single element aligns to the whole design area.
        Rect target = items.Count > 1 ? SelectionBounds() : new Rect(0f, 0f, Ui.DesignSize.x, Ui.DesignSize.y);
        foreach (var e in items)
        {
            var b = BoundsOf(e);
            switch (mode)
            {
                case AlignMode.Left: SetBoxX(e, b, target.xMin); break;
                // Centers snap to half units. With a 300-wide target and a 101-wide box: 150 −
                // 50.5 = 99.5, doubled 199, rounded 199, halved 99.5.
                case AlignMode.CenterX: SetBoxX(e, b, Mathf.Round((target.center.x - b.width * 0.5f) * 2f) * 0.5f); break;
                case AlignMode.Right: SetBoxX(e, b, target.xMax - b.width); break;
                case AlignMode.Top: SetBoxY(e, b, target.yMin); break;
                case AlignMode.CenterY: SetBoxY(e, b, Mathf.Round((target.center.y - b.height * 0.5f) * 2f) * 0.5f); break;
                case AlignMode.Bottom: SetBoxY(e, b, target.yMax - b.height); break;
            }
        }
        Commit("align");
    }

    public void Distribute(bool horizontal)
    {
        var items = MovableSelection();
        // Needs at least three elements. They are sorted by leading edge; the first and last keep
        // their places and the others are spread with equal gaps.
        if (items.Count < 3) return;
        items.Sort((a, b) => horizontal ? BoundsOf(a).xMin.CompareTo(BoundsOf(b).xMin) : BoundsOf(a).yMin.CompareTo(BoundsOf(b).yMin));
        var first = BoundsOf(items[0]);
        var last = BoundsOf(items[items.Count - 1]);
        float span = horizontal ? last.xMax - first.xMin : last.yMax - first.yMin;
        float sizes = items.Sum(e => horizontal ? BoundsOf(e).width : BoundsOf(e).height);
        // Example: boxes at x 0, 15 and 90, each 10 wide, give span 100, sizes 30 and gap 35, so
        // the middle box moves to 45. Overlapping boxes can give a negative gap.
        float gap = (span - sizes) / (items.Count - 1);
        float cursor = horizontal ? first.xMin : first.yMin;
        foreach (var e in items)
        {
            var b = BoundsOf(e);
            if (horizontal) { SetBoxX(e, b, Mathf.Round(cursor * 2f) * 0.5f); cursor += b.width + gap; }
            else { SetBoxY(e, b, Mathf.Round(cursor * 2f) * 0.5f); cursor += b.height + gap; }
        }
        Commit("distribute");
    }

    private static void SetBoxX(PaperElementData element, Rect bounds, float x)
    {
        // Boxes set x directly; lines are shifted by the difference so both end points move
        // together.
        if (element.IsLine) element.Translate(x - bounds.xMin, 0f);     // lines move whole, shape kept
        else element.x = x;
    }

    private static void SetBoxY(PaperElementData element, Rect bounds, float y)
    {
        if (element.IsLine) element.Translate(0f, y - bounds.yMin);
        else element.y = y;
    }

    /// <summary>
    /// The reference is the first movable element in selection order. The data's w and h are
    /// copied, not the rendered bounds.
    /// </summary>
    public void MatchSize(bool width, bool height)
    {
        var items = MovableSelection();
        if (items.Count < 2) return;
        var reference = items[0];
        foreach (var e in items.Skip(1))
        {
            if (width) e.w = reference.w;
            if (height) e.h = reference.h;
        }
        Commit("match size");
    }

    /// <summary>direction -2 front, +2 back, -1 raise, +1 lower.</summary>
    public void ZOrder(int direction)
    {
        // Only editable or chrome elements are reordered, each within its own container.
        var items = Selection.Where(e => IsEditable(e) || IsChrome(e)).ToList();
        if (items.Count == 0) return;
        // Items are processed by their index in the container, ordered so that each move keeps
        // the selected elements' relative order.
        var byIndex = items.OrderBy(e => ContainerOf(e)?.IndexOf(e) ?? -1).ToList();
        // A one-step move toward index 0, or a move to the end, runs in ascending index order; the
        // other two run descending, so the selected elements keep their relative order. Example:
        // with [a,b,c,d,e], c and d sent to the end give [a,b,e,c,d].
        var ordered = direction == -1 || direction == 2 ? byIndex.AsEnumerable() : byIndex.AsEnumerable().Reverse();
        foreach (var e in ordered)
        {
            var container = ContainerOf(e);
            if (container == null) continue;
            int index = container.IndexOf(e);
            // -2 goes to index 0, 2 to the last index, and ±1 one step, clamped to the list.
            int target = direction == -2 ? 0 : direction == 2 ? container.Count - 1 : Mathf.Clamp(index + direction, 0, container.Count - 1);
            if (target == index) continue;
            container.RemoveAt(index);
            container.Insert(target, e);
        }
        Commit("z-order");
    }

    /// <summary>
    /// Like IsEditable but ignores the locked flag, so locked elements can still be unlocked or
    /// hidden.
    /// </summary>
    public bool IsOwned(PaperElementData element) =>
        element != null && Data != null && (IsChrome(element) || (!IsTemplateElementOnPage(element) && EditableElements().Contains(element)));

    public void SetLocked(bool locked)
    {
        var items = Selection.Where(IsOwned).ToList();
        if (items.Count == 0) return;
        foreach (var e in items) e.locked = locked;
        // Committed without a rebuild; the locked flag is read by this class's hit tests and
        // editable checks.
        Commit(locked ? "lock" : "unlock", rebuild: false);
    }

    public void SetVisible(bool visible)
    {
        var items = Selection.Where(IsOwned).ToList();
        if (items.Count == 0) return;
        foreach (var e in items) e.visible = visible;
        Commit(visible ? "show" : "hide");
    }

    public void RenameElement(PaperElementData element, string newId)
    {
        // An empty new id clears the id; anything else is sanitized and made unique, ignoring the
        // element itself. Nothing is committed when the result equals the old id.
        if (element == null) return;
        string oldId = element.id;
        string clean = string.IsNullOrEmpty(newId) ? null : PaperEditorFiles.SanitizeId(newId);
        string fresh = clean == null ? null : UniqueId(clean, except: element);
        if (fresh == oldId) return;
        element.id = fresh;
        // When a flow container is renamed, readers in the same container list that pointed at the
        // old id follow it to the new one.
        if (element.IsFlow && !string.IsNullOrEmpty(oldId))
        {
            var container = ContainerOf(element);
            if (container != null)
                foreach (var reader in container.Where(e => e.flow == oldId).ToList()) reader.flow = fresh;
        }
        Commit("id");
    }

    /// <summary>Make the selection text containers of one flow (or clear it).</summary>
    public void SetFlow(string flowId)
    {
        // Flow containers cannot join a flow themselves. Joining elements get autoHeight only if
        // they are text; clearing the flow leaves autoHeight as it was.
        foreach (var element in Selection.Where(IsEditable))
        {
            if (element.IsFlow) continue;
            element.flow = string.IsNullOrEmpty(flowId) ? null : flowId;
            if (!string.IsNullOrEmpty(flowId)) element.autoHeight = element.IsText;
        }
        Commit("flow");
    }

    #endregion

    #region pages & templates

    public void GoToPage(int index)
    {
        if (!IsEditing) return;
        // Template editing is left first, which commits its own history step.
        if (EditingTemplate != null) StopEditingTemplate(select: false);
        // Clamped to existing pages, so -1 stays on page 0. A book without pages still counts one
        // page.
        Ui.FlipTo(Mathf.Clamp(index, 0, PaperCount() - 1));
        Selection.Clear();
        Overlay?.Refresh();
        Changed?.Invoke();
    }

    private int PaperCount() => Mathf.Max(1, Data.pages.Count);

    /// <summary>
    /// The new page is named from the page count plus one and takes the current page's template
    /// unless one is given. It is committed before flipping so the rebuilt UI already has the page.
    /// </summary>
    public void AddPage(string template = null)
    {
        var current = CurrentPageData;
        var page = new PaperPageData { name = "Page " + (Data.pages.Count + 1), template = template ?? (current != null ? current.template : null) };
        Data.pages.Add(page);
        Selection.Clear();
        Commit("add page");
        GoToPage(Data.pages.Count - 1);
    }

    public void DuplicatePage()
    {
        var current = CurrentPageData;
        if (current == null) return;
        // Page fields are copied through JSON. Elements are then cloned again through CloneSet
        // with no offset, so ids get fresh suffixes and flows inside the page point at the copies.
        var copy = PaperJson.Clone(current);
        copy.name = current.name + " copy";
        copy.elements = new List<PaperElementData>();
        CloneSet(current.elements, copy.elements, 0f, 0f);
        // Inserted right after the current page, which GoToPage below then shows.
        Data.pages.Insert(Ui.CurrentPage + 1, copy);
        Selection.Clear();
        Commit("duplicate page");
        GoToPage(Ui.CurrentPage + 1);
    }

    public void DeletePage()
    {
        // The last remaining page is never removed.
        if (Data.pages.Count <= 1 || CurrentPageData == null) return;
        int at = Ui.CurrentPage;
        Data.pages.RemoveAt(at);
        Selection.Clear();
        Commit("delete page");
        // The same index now shows the following page, or the new last page when the deleted one
        // was last.
        GoToPage(Mathf.Clamp(at, 0, Data.pages.Count - 1));
    }

    public void MovePage(int direction)
    {
        int from = Ui.CurrentPage;
        int to = from + direction;
        // Moves that would leave the page range are ignored.
        if (to < 0 || to >= Data.pages.Count) return;
        var page = Data.pages[from];
        Data.pages.RemoveAt(from);
        Data.pages.Insert(to, page);
        Commit("move page");
        GoToPage(to);
    }

    public void RenamePage(string name)
    {
        var page = CurrentPageData;
        if (page == null) return;
        // A null name becomes empty.
        page.name = name ?? "";
        Commit("rename page", rebuild: false);
    }

    public void SetPageTemplate(string templateId)
    {
        var page = CurrentPageData;
        if (page == null) return;
        // Empty clears the template. The selection is cleared because the template elements shown
        // on the page change.
        page.template = string.IsNullOrEmpty(templateId) ? null : templateId;
        Selection.Clear();
        Commit("page template");
    }

    public void SetSlot(string slot, string value)
    {
        var page = CurrentPageData;
        if (page == null || string.IsNullOrEmpty(slot)) return;
        // An empty value removes the page's entry instead of storing an empty string.
        if (string.IsNullOrEmpty(value)) page.slots.Remove(slot);
        else page.slots[slot] = value;
        Commit("slot " + slot);
    }

    /// <summary>Slot names used by the current page's template.</summary>
    public List<string> CurrentSlots()
    {
        var page = CurrentPageData;
        var tpl = page != null ? Data.GetTemplate(page.template) : null;
        // Distinct slot names in the template's element order; empty when there is no page or
        // template.
        return tpl == null ? new List<string>() : tpl.elements.Where(e => !string.IsNullOrEmpty(e.slot)).Select(e => e.slot).Distinct().ToList();
    }

    public List<string> TemplateIds(bool includeBuiltIn)
    {
        // Data templates come first, then built-ins whose ids the data does not already use.
        var ids = Data.templates.Select(t => t.id).ToList();
        if (includeBuiltIn) foreach (var id in PaperStarters.BuiltInTemplateIds()) if (!ids.Contains(id)) ids.Add(id);
        return ids;
    }

    /// <summary>Edit a template: the page keeps seeing it, changes apply to every page using it.</summary>
    public void EditTemplate(string templateId)
    {
        if (string.IsNullOrEmpty(templateId) || !IsEditing) return;
        // A built-in template is copied into the book first, which makes IsBuiltInTemplate false
        // for it from then on.
        if (IsBuiltInTemplate(templateId))
        {
            // Copy the code-defined template into data so it can be edited, page-scoped or removed.
            var copy = PaperJson.Clone(PaperStarters.GetBuiltInTemplate(templateId));
            Data.templates.Add(copy);
        }
        // Pages keep showing the template while its elements become the editing context; the
        // selection is cleared because it held page elements.
        EditingTemplate = templateId;
        Ui.PreviewTemplate = templateId;
        Selection.Clear();
        Commit("edit template " + templateId);
    }

    public void StopEditingTemplate(bool select = true)
    {
        // Does nothing outside template editing.
        if (EditingTemplate == null) return;
        EditingTemplate = null;
        Ui.PreviewTemplate = null;
        Selection.Clear();
        Commit("back to pages");
    }

    /// <summary>Turn the selection into a new reusable template.</summary>
    public void CreateTemplateFromSelection(string templateId)
    {
        // The id is sanitized and must not name an existing template; a failure only sets a
        // status.
        templateId = PaperEditorFiles.SanitizeId(templateId);
        if (string.IsNullOrEmpty(templateId) || Data.templates.Any(t => t.id == templateId))
        {
            SetStatus("Template id missing or already used.");
            return;
        }
        var page = CurrentPageData;
        // Only selected elements of the current page are taken. With none, an empty template is
        // still created.
        var moved = Selection.Where(e => page != null && page.elements.Contains(e)).ToList();
        var tpl = new PaperTemplateData { id = templateId };
        // Clones keep their ids.
        foreach (var e in moved) tpl.elements.Add(e.Clone());
        Data.templates.Add(tpl);
        // move them out of the page only when there is a page context
        if (page != null && string.IsNullOrEmpty(page.template))
        {
            foreach (var e in moved) page.elements.Remove(e);
            page.template = templateId;
        }
        Selection.Clear();
        Commit("new template");
    }

    /// <summary>Remove a template from the data: built-in ones fall back to their code version.</summary>
    public void DeleteTemplate(string templateId)
    {
        // Pages that used the template keep its id only when a built-in with that id exists, and
        // then show the code version; otherwise their template is cleared.
        var tpl = Data.templates.FirstOrDefault(t => t.id == templateId);
        if (tpl == null) return;
        Data.templates.Remove(tpl);
        foreach (var p in Data.pages) if (p.template == templateId) p.template = PaperStarters.GetBuiltInTemplate(templateId) != null ? templateId : null;
        if (EditingTemplate == templateId) { EditingTemplate = null; Ui.PreviewTemplate = null; }
        Selection.Clear();
        Commit("delete template");
    }

    /// <summary>Detach the current page's template: its elements become page elements to tweak.</summary>
    public void DetachTemplate()
    {
        // Copies are cloned with fresh ids. Slot values are written into them: images get the
        // value as sprite, everything else as text.
        var page = CurrentPageData;
        var tpl = page != null ? Data.GetTemplate(page.template) : null;
        if (tpl == null) return;
        var copies = CloneSet(tpl.elements, null, 0f, 0f);
        // fill the slots with the page's values before the links go away
        foreach (var c in copies)
        {
            if (!string.IsNullOrEmpty(c.slot) && page.slots.TryGetValue(c.slot, out string value))
            {
                if (c.IsImage) c.sprite = value; else c.text = value;
            }
            c.slot = null;
        }
        // Inserted at index 0, ahead of the page's own elements. Slot values that no copy used are
        // lost when the slots are cleared.
        page.elements.InsertRange(0, copies);
        page.template = null;
        page.slots.Clear();
        Selection.Clear();
        Commit("detach template");
    }

    #endregion

    #region book settings

    public void SetTitle(string title)
    {
        Data.title = title ?? "";
        Commit("title", rebuild: false);
    }

    public void SetBackground(string key)
    {
        // An empty key is ignored. The display size takes the asset's known size; when none is
        // known the current size stays.
        if (string.IsNullOrEmpty(key)) return;
        Data.background = key;
        var size = PaperAssets.DisplaySizeOf(key);
        if (size != Vector2.zero) { Data.width = size.x; Data.height = size.y; }
        Commit("background");
    }

    public void SetDisplaySize(float width, float height)
    {
        // Negative sizes are clamped to 0.
        Data.width = Mathf.Max(0f, width);
        Data.height = Mathf.Max(0f, height);
        Commit("display size");
    }

    public void SetDesignSize(float width, float height)
    {
        Data.designWidth = Mathf.Max(0f, width);
        Data.designHeight = Mathf.Max(0f, height);
        Commit("design size");
    }

    public void SetBorder(float left, float bottom, float right, float top)
    {
        // Order is left, bottom, right, top. If every side is zero or less, null is stored instead
        // of an array.
        Data.border = (left <= 0f && bottom <= 0f && right <= 0f && top <= 0f) ? null : new[] { left, bottom, right, top };
        Commit("border");
    }

    public void SetFlags(bool sounds, bool draggable, bool zoomable)
    {
        Data.sounds = sounds;
        Data.draggable = draggable;
        Data.zoomable = zoomable;
        Commit("flags");
    }

    public void ResetChrome(bool close, bool zoom, bool flip, bool pageIndicator)
    {
        // Rebuilt from the current design size and display scale, replacing any custom chrome. The
        // selection is cleared because the old chrome objects are gone.
        Data.chrome = PaperStarters.DefaultChrome(Ui.DesignSize, Ui.DisplayScale, close, zoom, flip, pageIndicator);
        Selection.Clear();
        Commit("chrome");
    }

    public void SetItem(PaperItemData item)
    {
        Data.item = item;
        // The registry refreshes the item before the commit records the change.
        PaperBookRegistry.RefreshItem(Entry);
        Commit("item", rebuild: false);
    }

    /// <summary>Place the panel on its table: moves only the panel, without a rebuild.</summary>
    public void SetPanelPosition(float x, float y)
    {
        Data.posX = x;
        Data.posY = y;
        // The rect is moved at once, so no rebuild is needed to see the new position.
        if (Ui?.Rect != null) Ui.Rect.anchoredPosition = new Vector2(x, y);
        Commit("panel position", rebuild: false);
    }

    #endregion

    #region designer view & locales

    public void SetEditorZoom(float zoom)
    {
        // Clamped: 5 becomes 4 and 0.1 becomes 0.25.
        editorZoom = Mathf.Clamp(zoom, 0.25f, 4f);
        ApplyEditorZoom();
        Overlay?.Refresh();
        Changed?.Invoke();
    }

    private void ApplyEditorZoom()
    {
        // StopEditing sets this scale back to 1.
        if (Ui?.Rect != null) Ui.Rect.localScale = Vector3.one * editorZoom;
    }

    public List<Locale> Locales()
    {
        // Empty list when localization has no available locales.
        return LocalizationSettings.AvailableLocales != null
            ? LocalizationSettings.AvailableLocales.Locales
            : new List<Locale>();
    }

    public void SetPreviewLocale(Locale locale)
    {
        if (locale == null) return;
        // Only the locale active before the first preview is remembered, so several previews in a
        // row still restore the original.
        if (originalLocale == null) originalLocale = LocalizationSettings.SelectedLocale;
        StartCoroutine(PreviewLocaleRoutine(locale));
    }

    private IEnumerator PreviewLocaleRoutine(Locale locale)
    {
        // Switching the locale makes every binding resolve its translation again.
        yield return PaperUI.SwitchLocale(locale);
        if (IsEditing) Ui.Rebuild();           // unbound local texts still need a manual refresh
        Changed?.Invoke();
    }

    private void RestoreLocale()
    {
        if (originalLocale == null) return;
        // Coroutines need an active component. While disabled or being destroyed, the locale is
        // set directly.
        if (isActiveAndEnabled) StartCoroutine(PaperUI.SwitchLocale(originalLocale));
        else LocalizationSettings.SelectedLocale = originalLocale;
        originalLocale = null;
    }

    #endregion

    #region update: autosave, watcher, mouse, keys

    /// <summary>
    /// Order per frame: window tick, deferred stop, lost-UI check, deferred reshow, autosave, disk
    /// polling, then inspect mode or mouse and keys. The deferred stop returns early so nothing
    /// runs against a torn-down UI.
    /// </summary>
    private void Update()
    {
        PaperEditorWindow.Tick();

        if (stopNextUpdate)            // the book closed itself: keep editing the file, free the slot
        {
            stopNextUpdate = false;
            StopEditing();
            SetStatus("Book closed; pick it in the Book tab to continue.");
            return;
        }
        if (!IsEditing)
        {
            // The UI is gone while an entry is still set: editing is torn down.
            if (Entry != null) StopEditing();
            return;
        }
        if (reshowNextUpdate)
        {
            reshowNextUpdate = false;
            Ui.Show();
            Overlay?.Refresh();
            Changed?.Invoke();
        }

        if (dirty)
        {
            // Unscaled time keeps autosave and polling running while the game is paused or slowed.
            dirtyTimer -= Time.unscaledDeltaTime;
            if (dirtyTimer <= 0f) Save();
        }

        watchTimer -= Time.unscaledDeltaTime;
        if (watchTimer <= 0f)
        {
            watchTimer = WATCH_INTERVAL;
            // Polling is skipped while edits are pending, so a disk change cannot overwrite them;
            // it resumes after the autosave clears the flag.
            if (!dirty && PaperBookRegistry.HasChangedOnDisk(Entry))
            {
                var stamp = File.GetLastWriteTimeUtc(Entry.path);
                // A stamp equal to the last failed one is skipped. A successful reload leaves
                // lastFailedReload unchanged.
                if (stamp != lastFailedReload && !PaperBookRegistry.ReloadFromDisk(Entry, false))
                {
                    lastFailedReload = stamp;           // do not spam the console every second on a broken file
                    SetStatus("The file on disk has errors (see the console); fix it and it reloads.");
                }
            }
        }

        if (inspectMode)
        {
            // Inspect mode takes over the mouse, and keyboard shortcuts are skipped too.
            PaperEditorInspect.Update(this);
            return;
        }

        Vector2 point = MouseDesign();
        // During a drag the pointer counts as over the book even after it leaves, so the drag
        // keeps tracking.
        bool overBook = drag != DragMode.None || PointerOverBook();
        // Decided on each left press: a press on the book or the window keeps shortcuts active,
        // and a press elsewhere turns them off until the next press there.
        if (Input.GetMouseButtonDown(0)) focused = overBook || PaperEditorWindow.PointerOverWindow();

        UpdateReadout(point, overBook);
        HandleMouse(point, overBook);
        Overlay?.UpdateLive();

        // Shortcuts also wait while a text field has focus, so typing does not delete or nudge
        // elements.
        if (focused && PaperEditorWindow.IsOpen && !StoreUIManager.IsTextFieldFocused())
            HandleKeys();
    }

    public Vector2 MouseDesign()
    {
        if (Ui?.Content == null) return Vector2.zero;
        var canvas = Ui.Root.GetComponentInParent<Canvas>();
        RectTransform content = Ui.Content;
        // Screen-space overlay canvases need a null camera; other render modes use the canvas
        // camera.
        Camera cam = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(content, Input.mousePosition, cam, out Vector2 local);
        // From local, centered and y up, to design, top-left and y down: for a 300×400 design,
        // local (0,0) becomes (150,200).
        return new Vector2(local.x + Ui.DesignSize.x * 0.5f, Ui.DesignSize.y * 0.5f - local.y);
    }

    public bool PointerOverBook()
    {
        if (EventSystem.current == null || Ui?.Root == null) return false;
        var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        raycastResults.Clear();
        EventSystem.current.RaycastAll(data, raycastResults);
        // Only the topmost raycast hit counts, so a window or other UI drawn above the book blocks
        // it.
        return raycastResults.Count > 0 && raycastResults[0].gameObject.transform.IsChildOf(Ui.Root.transform);
    }

    private void UpdateReadout(Vector2 point, bool overBook)
    {
        if (Overlay == null) return;
        string text = "";
        // Pointer coordinates appear only over the book or during a drag; selection details follow
        // whenever something is selected.
        if (overBook || drag != DragMode.None) text = $"x {point.x:0.#}  y {point.y:0.#}";
        if (Selection.Count == 1)
        {
            var b = BoundsOf(Selection[0]);
            text += $"   [{Selection[0].DisplayName}] x {b.x:0.#} y {b.y:0.#} w {b.width:0.#} h {b.height:0.#}";
        }
        else if (Selection.Count == 2)
        {
            var a = BoundsOf(Selection[0]);
            var b = BoundsOf(Selection[1]);
            // Gap between facing edges on each axis, 0 when they overlap: a spanning x 0–10 and b
            // spanning 15–30 give gap x 5.
            float gapX = Mathf.Max(0f, Mathf.Max(a.xMin, b.xMin) - Mathf.Min(a.xMax, b.xMax));
            float gapY = Mathf.Max(0f, Mathf.Max(a.yMin, b.yMin) - Mathf.Min(a.yMax, b.yMax));
            text += $"   gap x {gapX:0.#}  y {gapY:0.#}   centers dx {b.center.x - a.center.x:0.#} dy {b.center.y - a.center.y:0.#}";
        }
        else if (Selection.Count > 2)
        {
            var b = SelectionBounds();
            text += $"   {Selection.Count} selected  w {b.width:0.#} h {b.height:0.#}";
        }
        Overlay.SetReadout(text);
    }

    private static bool Shift => Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    /// <summary>
    /// Command keys count as Ctrl, so shortcuts work on macOS too.
    /// </summary>
    private static bool Ctrl => Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) ||
                                Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand);
    private static bool Alt => Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);

    /// <summary>
    /// On press, the mode is chosen by priority: Alt drags the panel, a handle resizes, an element
    /// selects and maybe moves, empty space starts a marquee. While held each mode updates live;
    /// release commits. The press frame always returns early.
    /// </summary>
    private void HandleMouse(Vector2 point, bool overBook)
    {
        // start a drag
        if (Input.GetMouseButtonDown(0) && overBook && drag == DragMode.None)
        {
            dragStart = point;
            dragStartScreen = Input.mousePosition;
            dragMoved = false;

            if (Alt)
            {
                drag = DragMode.Panel;
                panelStart = Ui.Rect.anchoredPosition;
                return;
            }
            if (Overlay.HitHandle(point, out dragHandle))
            {
                drag = DragMode.Resize;
                CaptureOrigins();
                return;
            }
            var hit = HitElement(point);
            if (hit != null)
            {
                // Shift toggles. A plain click on an element already selected keeps the whole
                // selection, so a group can be dragged.
                if (Shift) ToggleSelect(hit);
                else if (!IsSelected(hit)) Select(hit);
                if (IsTemplateElementOnPage(hit) && Selection.Count == 1)
                    SetStatus("Template element: use Pages > Edit template to move it, or Detach template.");
                // When nothing selected is movable (locked, in a flow, or a template element on a
                // page), the click only selects.
                drag = CanMoveSelection() ? DragMode.Move : DragMode.None;
                if (drag == DragMode.Move) CaptureOrigins();
            }
            else
            {
                // Shift keeps the existing selection so the marquee adds to it.
                if (!Shift) ClearSelection();
                drag = DragMode.Marquee;
            }
            return;
        }

        if (drag == DragMode.None) return;

        if (Input.GetMouseButton(0))
        {
            var delta = point - dragStart;
            switch (drag)
            {
                case DragMode.Move:
                    // Dead zone: a squared length under 0.25 means less than half a unit of
                    // movement.
                    if (!dragMoved && delta.sqrMagnitude < 0.25f) break;
                    dragMoved = true;
                    // Holding Ctrl turns snapping off for this frame of the drag.
                    ApplyMove(delta, snap: !Ctrl);
                    break;
                case DragMode.Resize:
                    dragMoved = true;
                    ApplyResize(delta, snap: !Ctrl);
                    break;
                case DragMode.Marquee:
                    Overlay.ShowMarquee(RectFrom(dragStart, point));
                    break;
                case DragMode.Panel:
                    var canvas = Ui.Root.GetComponentInParent<Canvas>();
                    // Screen pixels are divided by the canvas scale factor to get anchored units:
                    // 100 px at factor 2 moves the panel 50.
                    float factor = canvas != null ? canvas.scaleFactor : 1f;
                    var screenDelta = Input.mousePosition - dragStartScreen;
                    Ui.Rect.anchoredPosition = panelStart + new Vector2(screenDelta.x, screenDelta.y) / factor;
                    break;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            switch (drag)
            {
                case DragMode.Move:
                    Overlay.HideGuides();
                    // A press and release without movement still pushes a history step carrying
                    // the new selection.
                    if (dragMoved) Commit("move");
                    else History.Push(Data, Keys(), "select");
                    break;
                case DragMode.Resize:
                    Overlay.HideGuides();
                    Commit("resize");
                    break;
                case DragMode.Marquee:
                    Overlay.HideMarquee();
                    var rect = RectFrom(dragStart, point);
                    // A marquee of half a unit or less on both axes counts as a click on empty
                    // space; the selection was already cleared at press unless Shift was held.
                    if (rect.width > 0.5f || rect.height > 0.5f)
                    {
                        // Picks every visible, unlocked element that overlaps, chrome and template
                        // elements included, whether or not it is editable.
                        var hits = Ui.VisibleBindings().Select(b => b.data).Where(e => !e.locked && BoundsOf(e).Overlaps(rect)).ToList();
                        SelectMany(hits, add: Shift);
                    }
                    break;
                case DragMode.Panel:
                    // The panel's final position goes into the data and is committed without a
                    // rebuild.
                    Data.posX = Ui.Rect.anchoredPosition.x;
                    Data.posY = Ui.Rect.anchoredPosition.y;
                    Commit("move panel", rebuild: false);
                    break;
            }
            drag = DragMode.None;
        }
    }

    private static Rect RectFrom(Vector2 a, Vector2 b)
    {
        return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
    }

    /// <summary>
    /// Data rect of each captured element at drag start; moves and resizes are computed from these,
    /// not from the current values.
    /// </summary>
    private readonly Dictionary<PaperElementData, Rect> dragOrigins = new Dictionary<PaperElementData, Rect>();
    /// <summary>
    /// Second end point of each captured line, so both ends move by the same delta.
    /// </summary>
    private readonly Dictionary<PaperElementData, Vector2> dragOriginEnds = new Dictionary<PaperElementData, Vector2>();

    /// <summary>
    /// Only movable elements are captured, so locked and flow-bound elements stay where they are
    /// during the drag.
    /// </summary>
    private void CaptureOrigins()
    {
        dragOrigins.Clear();
        dragOriginEnds.Clear();
        foreach (var e in MovableSelection())
        {
            dragOrigins[e] = new Rect(e.x, e.y, e.w, e.h);
            if (e.IsLine) dragOriginEnds[e] = new Vector2(e.x2, e.y2);
        }
        dragOriginBounds = SelectionBounds();
    }

    /// <summary>
    /// Recomputes every frame from the origins plus the total delta.
    /// </summary>
    private void ApplyMove(Vector2 delta, bool snap)
    {
        if (dragOrigins.Count == 0) return;
        var moved = new Rect(dragOriginBounds.position + delta, dragOriginBounds.size);
        float? guideX = null, guideY = null;
        // Snapping shifts the whole delta by the correction that lines up the selection box's
        // nearest edge or center.
        if (snap) delta += SnapOffset(moved, out guideX, out guideY);
        Overlay.ShowGuides(guideX, guideY);

        foreach (var kv in dragOrigins)
        {
            var element = kv.Key;
            // Positions are rounded to half units, so the data never holds finer steps from a
            // drag.
            element.x = Round(kv.Value.x + delta.x);
            element.y = Round(kv.Value.y + delta.y);
            if (dragOriginEnds.TryGetValue(element, out var end))
            {
                element.x2 = Round(end.x + delta.x);
                element.y2 = Round(end.y + delta.y);
            }
            LiveRect(element);
        }
        Overlay.UpdateLive();
    }

    private void ApplyResize(Vector2 delta, bool snap)
    {
        // Resizing works on exactly one captured element.
        if (dragOrigins.Count != 1) return;
        var element = dragOrigins.Keys.First();
        var o = dragOrigins[element];
        float left = o.xMin, right = o.xMax, top = o.yMin, bottom = o.yMax;
        // The handle decides which edges follow the mouse; a corner handle moves two of them.
        bool moveLeft = dragHandle == PaperEditorOverlay.Handle.TopLeft || dragHandle == PaperEditorOverlay.Handle.Left || dragHandle == PaperEditorOverlay.Handle.BottomLeft;
        bool moveRight = dragHandle == PaperEditorOverlay.Handle.TopRight || dragHandle == PaperEditorOverlay.Handle.Right || dragHandle == PaperEditorOverlay.Handle.BottomRight;
        bool moveTop = dragHandle == PaperEditorOverlay.Handle.TopLeft || dragHandle == PaperEditorOverlay.Handle.Top || dragHandle == PaperEditorOverlay.Handle.TopRight;
        bool moveBottom = dragHandle == PaperEditorOverlay.Handle.BottomLeft || dragHandle == PaperEditorOverlay.Handle.Bottom || dragHandle == PaperEditorOverlay.Handle.BottomRight;

        if (moveLeft) left += delta.x;
        if (moveRight) right += delta.x;
        if (moveTop) top += delta.y;
        if (moveBottom) bottom += delta.y;

        float? guideX = null, guideY = null;
        if (snap)
        {
            // Each moving edge snaps on its own; per axis, the guide shows the last edge that
            // snapped.
            if (moveLeft) { float v = SnapValue(left, true, out bool s); if (s) { left = v; guideX = v; } }
            if (moveRight) { float v = SnapValue(right, true, out bool s); if (s) { right = v; guideX = v; } }
            if (moveTop) { float v = SnapValue(top, false, out bool s); if (s) { top = v; guideY = v; } }
            if (moveBottom) { float v = SnapValue(bottom, false, out bool s); if (s) { bottom = v; guideY = v; } }
        }
        Overlay.ShowGuides(guideX, guideY);

        // No inverted rects: clamp to the minimum size from the free side.
        if (right - left < MIN_SIZE) { if (moveLeft) left = right - MIN_SIZE; else right = left + MIN_SIZE; }
        // The moving side gives way to keep MIN_SIZE. Dragging the left edge to 50 past a right
        // edge at 40 puts left at 39.
        if (bottom - top < MIN_SIZE) { if (moveTop) top = bottom - MIN_SIZE; else bottom = top + MIN_SIZE; }

        element.x = Round(left);
        element.y = Round(top);
        element.w = Round(right - left);
        element.h = Round(bottom - top);
        LiveRect(element);
        Overlay.UpdateLive();
    }

    /// <summary>
    /// Moves the rendered rect without a rebuild. Lines are redrawn through the UI. Flow elements
    /// are left alone because their placement comes from the flow.
    /// </summary>
    private void LiveRect(PaperElementData element)
    {
        if (element.IsLine) { Ui.RefreshLine(element); return; }
        var binding = Ui.GetBinding(element);
        if (binding?.rect != null && string.IsNullOrEmpty(element.flow)) PaperUI.SetRect(binding.rect, element.x, element.y, element.w, element.h);
    }

    /// <summary>
    /// Rounds to the nearest half unit: 3.26 gives 3.5, 3.2 gives 3.
    /// </summary>
    private static float Round(float value) => Mathf.Round(value * 2f) * 0.5f;

    /// <summary>
    /// The design's edges and center, plus, when enabled, the edges and center of every visible
    /// element not in the selection. It is rebuilt on every call.
    /// </summary>
    private List<float> SnapTargets(bool horizontal)
    {
        var list = new List<float>();
        float size = horizontal ? Ui.DesignSize.x : Ui.DesignSize.y;
        list.Add(0f);
        list.Add(size * 0.5f);
        list.Add(size);
        if (snapToElements)
            foreach (var b in Ui.VisibleBindings())
            {
                if (Selection.Contains(b.data)) continue;
                var bounds = BoundsOf(b.data);
                if (horizontal) { list.Add(bounds.xMin); list.Add(bounds.center.x); list.Add(bounds.xMax); }
                else { list.Add(bounds.yMin); list.Add(bounds.center.y); list.Add(bounds.yMax); }
            }
        return list;
    }

    private float SnapValue(float value, bool horizontal, out bool snapped)
    {
        float best = value;
        // Candidates must be strictly closer than the best so far, starting from the zoom-scaled
        // threshold.
        float bestDist = SNAP_THRESHOLD / Mathf.Max(0.25f, editorZoom);
        snapped = false;
        // The grid is tested first, and a target replaces the grid point only if strictly closer.
        // With grid 2 and value 7.4, grid 8 is 0.6 away and wins, unless an element edge sits at
        // 7.5.
        if (snapToGrid && gridSize > 0f)
        {
            float grid = Mathf.Round(value / gridSize) * gridSize;
            float dist = Mathf.Abs(grid - value);
            if (dist < bestDist) { best = grid; bestDist = dist; snapped = true; }
        }
        foreach (var target in SnapTargets(horizontal))
        {
            float dist = Mathf.Abs(target - value);
            if (dist < bestDist) { best = target; bestDist = dist; snapped = true; }
        }
        return best;
    }

    /// <summary>Strongest snap for a moving box: try each of its edges/center against the targets.</summary>
    private Vector2 SnapOffset(Rect moved, out float? guideX, out float? guideY)
    {
        // For each axis it tests the box's min, center and max and keeps the smallest correction.
        // A box with xMin 9.6 on grid 2 gets offset 0.4, unless its center or max snaps closer.
        guideX = null;
        guideY = null;
        var offset = Vector2.zero;
        var thresholds = SNAP_THRESHOLD / Mathf.Max(0.25f, editorZoom);

        float xThreshold = thresholds;
        var xValues = new[] { moved.xMin, moved.center.x, moved.xMax };
        foreach (float value in xValues)
        {
            float snapped = SnapValue(value, true, out bool ok);
            float dist = Mathf.Abs(snapped - value);
            if (ok && dist < xThreshold) { xThreshold = dist; offset.x = snapped - value; guideX = snapped; }
        }

        float yThreshold = thresholds;
        var yValues = new[] { moved.yMin, moved.center.y, moved.yMax };
        foreach (float value in yValues)
        {
            float snapped = SnapValue(value, false, out bool ok);
            float dist = Mathf.Abs(snapped - value);
            if (ok && dist < yThreshold) { yThreshold = dist; offset.y = snapped - value; guideY = snapped; }
        }
        return offset;
    }

    /// <summary>
    /// Shift makes arrow steps 10 units instead of 1. Up is negative because y grows downward in
    /// design space. Page keys go through GoToPage, which clamps.
    /// </summary>
    private void HandleKeys()
    {
        bool ctrl = Ctrl;
        bool shift = Shift;
        float step = shift ? 10f : 1f;
        if (Input.GetKeyDown(KeyCode.LeftArrow)) Nudge(-step, 0f);
        if (Input.GetKeyDown(KeyCode.RightArrow)) Nudge(step, 0f);
        if (Input.GetKeyDown(KeyCode.UpArrow)) Nudge(0f, -step);
        if (Input.GetKeyDown(KeyCode.DownArrow)) Nudge(0f, step);

        if (Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace)) DeleteSelection();

        if (Input.GetKeyDown(KeyCode.PageUp)) GoToPage(Ui.CurrentPage - 1);
        if (Input.GetKeyDown(KeyCode.PageDown)) GoToPage(Ui.CurrentPage + 1);

        // Z order with the bracket keys.
        if (Input.GetKeyDown(KeyCode.LeftBracket)) ZOrder(shift ? -2 : -1);
        if (Input.GetKeyDown(KeyCode.RightBracket)) ZOrder(shift ? 2 : 1);

        // Everything below needs Ctrl or Command held.
        if (!ctrl) return;
        if (Input.GetKeyDown(KeyCode.Z))
        {
            if (shift) Redo(); else Undo();
        }
        if (Input.GetKeyDown(KeyCode.Y)) Redo();
        if (Input.GetKeyDown(KeyCode.C)) Copy();
        if (Input.GetKeyDown(KeyCode.X)) Cut();
        if (Input.GetKeyDown(KeyCode.V)) Paste();
        if (Input.GetKeyDown(KeyCode.D)) Duplicate();
        if (Input.GetKeyDown(KeyCode.A)) SelectAll();
        if (Input.GetKeyDown(KeyCode.S)) Save();
        // Ctrl+L locks unless every selected element is already locked, in which case it unlocks;
        // Ctrl+H toggles visibility the same way.
        if (Input.GetKeyDown(KeyCode.L)) SetLocked(!Selection.All(e => e.locked));
        if (Input.GetKeyDown(KeyCode.H)) SetVisible(!Selection.All(e => e.visible));
        if (Input.GetKeyDown(KeyCode.G)) { snapToGrid = !snapToGrid; SetStatus(snapToGrid ? "Grid snapping on" : "Grid snapping off"); }
    }

    #endregion
}
