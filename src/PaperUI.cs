using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

/// <summary>
/// Runtime of a paper book.
///
/// A book is two pieces of state:
///  - a PaperBookData document, which holds the unresolved keys — text slots, locale keys, sprite names;
///  - this object, which turns that document into GameObjects inside a CustomUIManager layer.
///
/// Every element is a scratch GameObject with a RectTransform laid out in the design space of the
/// book's background. Text resolves from page slots, localization keys and the element's own
/// translations, and every string-bearing element carries a LocalizeStringEvent and a TMPLocalizer.
/// </summary>
public class PaperUI
{
    /// <summary>
    /// The CustomUIManager layer that Build parents a newly created root under.
    /// </summary>
    public const string LAYER = "paper";

    // Hidden elements are dimmed to this alpha in the editor.
    private const float HIDDEN_ALPHA = 0.35f;

    // Angle of an arrowhead wing against the line, in degrees.
    private const float ARROW_WING_ANGLE = 32f;

    /// <summary>
    /// The tint ApplySprite uses for a silhouette when ParseColor falls back, for example when the
    /// element has no colour.
    /// </summary>
    private static readonly Color DEFAULT_SILHOUETTE = new Color(0.16f, 0.17f, 0.2f, 1f);

    /// <summary>
    /// Built last in every Build, so it sits above the pages and the preview. SiblingOrder also
    /// spots chrome bindings by this object's name, "chrome".
    /// </summary>
    private GameObject chromeObject;
    /// <summary>
    /// Set only when PreviewTemplate named an existing template during the last Build. While it is
    /// set, ShowPage hides every page, and the binding lookups read previewBindings instead of the
    /// current page.
    /// </summary>
    private GameObject previewObject;
    /// <summary>
    /// Made once, together with Root, and kept across rebuilds. Build sets storeUI.zoomable and
    /// dragHandler.enabled again on every run.
    /// </summary>
    private StoreUI storeUI;
    private UIDragHandler dragHandler;
    /// <summary>
    /// Close clears panel.owner so the component no longer points back at this book.
    /// </summary>
    private PaperUIPanel panel;
    /// <summary>
    /// Set at the very end of a successful Build. Close and NotifyDestroyed clear it, which makes
    /// the next Show build from scratch.
    /// </summary>
    private bool built;
    /// <summary>
    /// Only set through MarkDirty, and only while built. Show rebuilds when it is set.
    /// </summary>
    private bool dirty;
    /// <summary>
    /// Makes the first Show play the pickup sound even if Root was already active.
    /// </summary>
    private bool shownOnce;

    /// <summary>
    /// Maps an action id to its callback for HandleAction's default branch. A rebuild does not
    /// touch it; only ResetBindings or OnAction(action, null) removes entries.
    /// </summary>
    private readonly Dictionary<string, Action> actions = new Dictionary<string, Action>();
    /// <summary>
    /// Maps an element id to the binding built most recently with that id, across all pages, the
    /// preview and the chrome. A later element with the same id overwrites an earlier one, which is
    /// why GetBinding(string) checks the current page first.
    /// </summary>
    private readonly Dictionary<string, Binding> byId = new Dictionary<string, Binding>();
    /// <summary>
    /// Holds one dictionary per page, in the same order as Data.pages and pageObjects. Keys are
    /// element references, so a template element shared by several pages gets its own binding on
    /// each page.
    /// </summary>
    private readonly List<Dictionary<PaperElementData, Binding>> pageBindings = new List<Dictionary<PaperElementData, Binding>>();
    private readonly Dictionary<PaperElementData, Binding> chromeBindings = new Dictionary<PaperElementData, Binding>();
    private readonly Dictionary<PaperElementData, Binding> previewBindings = new Dictionary<PaperElementData, Binding>();
    private readonly List<GameObject> pageObjects = new List<GameObject>();
    /// <summary>
    /// Sorted by action while BuildElements runs, so ShowPage can update indicators and flip
    /// buttons without searching all bindings.
    /// </summary>
    private readonly List<Binding> pageIndicators = new List<Binding>();
    private readonly List<Binding> flipLeftButtons = new List<Binding>();
    private readonly List<Binding> flipRightButtons = new List<Binding>();

    /// <summary>Every object made for one element.</summary>
    public class Binding
    {
        public PaperElementData data;
        public GameObject go;
        public RectTransform rect;
        /// <summary>
        /// For text elements this is their own TextMeshPro component, and for a labelled button it
        /// is the label. It stays null for images, lines, flows and chrome-style buttons.
        /// </summary>
        public TextMeshProUGUI text;
        /// <summary>
        /// For images and buttons this is their Image. For a line it is the main bar only, not the
        /// arrowhead wings.
        /// </summary>
        public Image image;
        public Button button;
        /// <summary>
        /// Bound to go under the element's id for every element type, and handed out by Get().
        /// </summary>
        public CustomUIElement handle;
    }

    // ────────────────────────────────────────────────────────────────────────
    // The book
    // ────────────────────────────────────────────────────────────────────────
    #region Book

    /// <summary>The instance key: "mod_id:book_id".</summary>
    public string Id { get; }

    /// <summary>The owning mod (its full package id), or null for a game-owned book.</summary>
    public string ModId { get; }

    /// <summary>The document being displayed. Swapped wholesale by ReplaceData.</summary>
    public PaperBookData Data { get; private set; }

    /// <summary>The scratch GameObject holding the whole book.</summary>
    public GameObject Root { get; private set; }

    /// <summary>The book's own rect — size, position and pivot are all owned by this class.</summary>
    public RectTransform Rect => Root != null ? Root.transform as RectTransform : null;

    /// <summary>The content space every element lays out in, sized to the design size.</summary>
    public RectTransform Content { get; private set; }

    /// <summary>The background's design size — what paper coordinates are measured in.</summary>
    public Vector2 DesignSize { get; private set; }

    /// <summary>The displayed size (background * Width/Height).</summary>
    public Vector2 DisplaySize { get; private set; }

    /// <summary>Display width over design width.</summary>
    public float DisplayScale { get; private set; } = 1f;

    /// <summary>The page being displayed (0-based).</summary>
    public int CurrentPage { get; private set; }

    /// <summary>
    /// Reads Data directly, so it changes at once after AddPage or ReplaceData, before any rebuild.
    /// </summary>
    public int PageCount => Data.pages.Count;

    /// <summary>Fires after a flip or a Show, once the target page is active.</summary>
    public event Action<PaperUI, int> PageShown;

    /// <summary>Fires when the book is closed or hidden — not on a plain page flip.</summary>
    public event Action<PaperUI> Closed;

    /// <summary>Fires for every action button, including the chrome ones (close, zoom, flip_left, flip_right).</summary>
    public event Action<PaperUI, string> ActionFired;

    /// <summary>True until the object is destroyed. Lets callers detect staleness.</summary>
    public bool IsAlive => Root != null;

    /// <summary>
    /// Checks only Root.activeSelf, not whether a parent object is active.
    /// </summary>
    public bool IsVisible => Root != null && Root.activeSelf;

    /// <summary>Editor mode: actions and sounds are off, hidden elements are shown dimmed and preview text is used.</summary>
    public bool EditorMode { get; set; } = false;

    /// <summary>An extra template stamped on top of every page, for the editor's template preview.</summary>
    public string PreviewTemplate { get; set; } = null;

    #endregion

    // ────────────────────────────────────────────────────────────────────────
    // Construction and the authoring API (code-defined books)
    // ────────────────────────────────────────────────────────────────────────
    #region Construction and authoring

    private PaperUI(string id, PaperBookData data, string modId)
    {
        Id = id;
        ModId = modId;
        Data = data;
        // Normalize also runs in ReplaceData and at the start of every Build. The document is
        // therefore normalised before authoring calls and again before each build.
        PaperJson.Normalize(data);
    }

    /// <summary>
    /// Create a code-defined book. Size is optional: left at 0 it resolves from the background sprite's
    /// own design size and 2x display factor.
    /// </summary>
    public static PaperUI Create(string id, string background, float width = 0f, float height = 0f, string modId = null)
    {
        // Removes the "modId:" prefix to get the document's local id. For example, id
        // "mymod:journal" with modId "mymod" gives "journal". An id without that prefix, or a null
        // modId, keeps the whole id.
        string local = !string.IsNullOrEmpty(modId) && id.StartsWith(modId + ":") ? id.Substring(modId.Length + 1) : id;
        PaperBookData data = new PaperBookData { id = local, title = local, background = background, width = width, height = height };
        PaperUI book = new PaperUI(id, data, modId);
        // ResolveSizes reads Data.background and the size overrides, so the book has to exist
        // before the chrome can be sized.
        book.ResolveSizes(out Vector2 design, out Vector2 display);
        // The second argument is the display-to-design scale. Mathf.Max(1, design.x) keeps the
        // division finite. Example: design 300 wide and display 600 wide gives 2.
        data.chrome = PaperStarters.DefaultChrome(design, display.x / Mathf.Max(1f, design.x), true, true, true, true);
        return book;
    }

    /// <summary>Wrap an already-resolved document (a loaded file or a built-in starter). Not registered anywhere yet.</summary>
    public static PaperUI FromData(string id, PaperBookData data, string modId) => new PaperUI(id, data, modId);

    /// <summary>
    /// The page that Add* and SetSlot write to. AddPage sets it, CurrentAuthoringPage fills it in
    /// lazily, and ReplaceData clears it.
    /// </summary>
    private PaperPageData lastPage;

    /// <summary>Append a page and make it the current authoring target.</summary>
    public PaperUI AddPage(string name = null, string template = null)
    {
        // Default names count from 1: a document that already has 2 pages gets "Page 3".
        lastPage = new PaperPageData
        {
            name = name ?? "Page " + (Data.pages.Count + 1),
            template = template
        };
        Data.pages.Add(lastPage);
        // Before the first build this does nothing, because Show builds anyway.
        MarkDirty();
        return this;
    }

    /// <summary>
    /// Returns the last page added through AddPage. Otherwise it returns the document's last page,
    /// creating "Page 1" when the document has none.
    /// </summary>
    private PaperPageData CurrentAuthoringPage()
    {
        if (lastPage == null)
        {
            if (Data.pages.Count == 0)
                AddPage();
            lastPage = Data.pages[Data.pages.Count - 1];
        }
        return lastPage;
    }

    /// <summary>The element the most recent Add* call appended — for follow-on calls that omit coordinates.</summary>
    public PaperElementData Last { get; private set; }

    /// <summary>
    /// Every Add* call ends here. It appends to the current authoring page and records Last for
    /// AddTextBelow.
    /// </summary>
    private PaperUI AddElement(PaperElementData element)
    {
        CurrentAuthoringPage().elements.Add(element);
        Last = element;
        MarkDirty();
        return this;
    }

    public PaperUI AddText(float x, float y, float w, float h, string text,
        string style = "body", string id = null, string align = "left", float fontSize = 0f)
        => AddElement(new PaperElementData { type = "text", x = x, y = y, w = w, h = h,
            text = text, style = style, id = id, align = align, fontSize = fontSize });

    public PaperUI AddLocalizedText(float x, float y, float w, float h, string locKey,
        string style = "body", string id = null, string align = "left", float fontSize = 0f)
        => AddElement(new PaperElementData { type = "text", x = x, y = y, w = w, h = h,
            loc = locKey, style = style, id = id, align = align, fontSize = fontSize });

    /// <summary>Stack a text area under the last element (or at the top-left), its height following its text.</summary>
    public PaperUI AddTextBelow(string text, float gap = 6f,
        string style = "body", string id = null, float minHeight = 12f)
    {
        // Example: a previous element at x 20, y 40 with h 30 and a gap of 6 places the new text
        // at x 20, y 76, with the same width.
        PaperElementData prev = Last;
        float x = prev != null ? prev.x : 20f;
        float y = prev != null ? prev.y + prev.h + gap : 20f;
        // With no previous element the text starts at (20, 20) and spans the design width minus
        // 40, but never less than 40 wide.
        float w = prev != null ? prev.w : Mathf.Max(40f, DesignSizeOrDefault().x - 40f);
        // minHeight becomes h, which BuildText uses as the LayoutElement minimum while autoHeight
        // grows the box to fit its text.
        return AddElement(new PaperElementData { type = "text", x = x, y = y, w = w, h = minHeight,
            text = text, style = style, id = id, autoHeight = true });
    }

    public PaperUI AddImage(float x, float y, float w, float h, string spriteKey,
        string fit = "stretch", string id = null)
        => AddElement(new PaperElementData { type = "image", x = x, y = y, w = w, h = h,
            sprite = spriteKey, fit = fit, id = id });

    /// <summary>
    /// A button. onClick is optional — handlers can be bound later with OnAction(action, ...).
    /// Passing onClick registers it under the action ID.
    /// </summary>
    public PaperUI AddButton(float x, float y, float w, float h, string label, Action onClick,
        string id = null, string action = null)
    {
        // The action id is taken from action, then id, and only then generated. The generated id
        // uses the document's total page count and the element count of the authoring page before
        // this button is added. Example: 2 pages with 3 elements on the authoring page gives
        // "button_2_3".
        string act = action ?? id ?? ("button_" + Data.pages.Count + "_" + CurrentAuthoringPage().elements.Count);
        if (onClick != null)
            actions[act] = onClick;
        return AddElement(new PaperElementData { type = "button", x = x, y = y, w = w, h = h,
            text = label, style = "button", id = id, action = act });
    }

    /// <summary>An icon button: the sprite is drawn as-is — the button's own blue body is not added.</summary>
    public PaperUI AddIconButton(float x, float y, float w, float h, string spriteKey, Action onClick,
        string id = null, string action = null, string hoverSpriteKey = null)
    {
        // Chooses the action id in the same way as AddButton.
        string act = action ?? id ?? ("button_" + Data.pages.Count + "_" + CurrentAuthoringPage().elements.Count);
        if (onClick != null)
            actions[act] = onClick;
        return AddElement(new PaperElementData { type = "button", x = x, y = y, w = w, h = h,
            sprite = spriteKey, hoverSprite = hoverSpriteKey, id = id, action = act });
    }

    public PaperUI AddFlow(float x, float y, float w, float h, string flowId,
        float spacing = 6f, string align = "left")
        => AddElement(new PaperElementData { type = "flow", x = x, y = y, w = w, h = h,
            id = flowId, spacing = spacing, align = align });

    /// <summary>
    /// Has no position of its own. Build parents it to the flow whose id is flowId. A width of 0
    /// makes ConfigureFlowChild stretch it to the flow's width.
    /// </summary>
    public PaperUI AddFlowText(string flowId, string text,
        string style = "body", string id = null, float width = 0f)
        => AddElement(new PaperElementData { type = "text", flow = flowId, w = width, h = 0f,
            text = text, style = style, id = id, autoHeight = true });

    public PaperUI AddLine(float x, float y, float x2, float y2, float thickness = 2f,
        string color = null, string arrow = "none", string id = null)
        => AddElement(new PaperElementData { type = "line", x = x, y = y, x2 = x2, y2 = y2,
            thickness = thickness, color = color, arrow = arrow ?? "none", id = id });

    /// <summary>An image drawn as a flat single-colour shape.</summary>
    public PaperUI AddSilhouette(float x, float y, float w, float h, string spriteKey,
        string color, float scale = 1f, string id = null)
        => AddElement(new PaperElementData { type = "image", x = x, y = y, w = w, h = h,
            sprite = spriteKey, fit = "native", scale = scale, silhouette = true, color = color, id = id });

    /// <summary>Bind a {slot} for the current page.</summary>
    public PaperUI SetSlot(string slot, string value)
    {
        // Slots belong to one page. A text or image element whose slot names this key shows this
        // value on this page only, ahead of the element's own text or sprite.
        CurrentAuthoringPage().slots[slot] = value;
        MarkDirty();
        return this;
    }

    public PaperUI SetChrome(bool close = true, bool zoom = true, bool flip = true, bool pageIndicator = true)
    {
        ResolveSizes(out Vector2 design, out Vector2 display);
        // Replaces the whole chrome list, dropping any chrome elements that were there before.
        Data.chrome = PaperStarters.DefaultChrome(design, display.x / Mathf.Max(1f, design.x), close, zoom, flip, pageIndicator);
        MarkDirty();
        return this;
    }

    public PaperUI SetSize(float width, float height)
    {
        Data.width = width;
        Data.height = height;
        MarkDirty();
        return this;
    }

    /// <summary>
    /// Moves a live root at once without a rebuild, and stores the position for the next Build.
    /// </summary>
    public PaperUI SetPosition(float x, float y)
    {
        Data.posX = x;
        Data.posY = y;
        if (Rect != null)
            Rect.anchoredPosition = new Vector2(x, y);
        return this;
    }

    public PaperUI SetSounds(bool enabled)
    {
        // Needs no MarkDirty: every sound call reads Data.sounds at the moment it plays.
        Data.sounds = enabled;
        return this;
    }

    /// <summary>Register or replace a handler during runtime. Removal is OnAction(action, null).</summary>
    public PaperUI OnAction(string action, Action callback)
    {
        // Empty or null action ids are ignored. A null callback removes the handler.
        if (string.IsNullOrEmpty(action)) return this;
        if (callback == null) actions.Remove(action);
        else actions[action] = callback;
        return this;
    }

    public PaperUI OnPageShown(Action<PaperUI, int> callback)
    {
        // Each call adds another subscriber. Only ResetBindings clears them.
        if (callback != null)
            PageShown += callback;
        return this;
    }

    #endregion

    // ────────────────────────────────────────────────────────────────────────
    // Layout
    // ────────────────────────────────────────────────────────────────────────
    #region Layout

    private void MarkDirty()
    {
        if (built)
            dirty = true;
    }

    /// <summary>
    /// DesignSize is set only by Build, so before the first build the size is worked out fresh from
    /// the background.
    /// </summary>
    private Vector2 DesignSizeOrDefault()
    {
        if (DesignSize.x > 0f) return DesignSize;
        ResolveSizes(out Vector2 d, out Vector2 _);
        return d;
    }

    #endregion

    // ────────────────────────────────────────────────────────────────────────
    // Show / hide / build lifecycle
    // ────────────────────────────────────────────────────────────────────────
    #region Show, hide and build

    /// <summary>Build if needed and show the current page. Cheap to call repeatedly.</summary>
    public PaperUI Show()
    {
        StallWatchdog.Crumb("paper " + Id);
        // A dirty book is rebuilt here. Its bindings and handles are replaced, but handlers in
        // actions are kept.
        if (!built || dirty)
            Build();
        // Build returns without making a root when there is no CustomUIManager, so Show then does
        // nothing.
        if (Root == null) return this;
        bool wasHidden = !Root.activeSelf;
        Root.SetActive(true);
        // Moving the root to the last sibling draws this book in front of any other object already
        // in the layer.
        Root.transform.SetAsLastSibling();
        PaperPanelFocusStamp.BumpPanel(Root);
        // The pickup sound plays only when the book becomes visible or on its very first Show.
        // Calling Show on a book already showing is silent.
        if (wasHidden || !shownOnce)
            PlayPickup();
        shownOnce = true;
        // Clamps for the case where pages were removed, for example by ReplaceData. With 0 pages
        // this gives page 0. No flip sound plays here.
        ShowPage(Mathf.Clamp(CurrentPage, 0, Mathf.Max(0, PageCount - 1)), playSound: false);
        return this;
    }

    /// <summary>Hide without destroying.</summary>
    public void Hide()
    {
        // Only deactivates the root. The drop sound and Closed come from NotifyHidden, not from
        // this method.
        if (Root != null && Root.activeSelf)
            Root.SetActive(false);
    }

    /// <summary>Tear the object down. The next Show rebuilds from Data.</summary>
    public void Close()
    {
        // Calling Close on a book that was never built, or is already closed, does nothing.
        if (Root == null) return;
        bool wasVisible = Root.activeSelf;
        GameObject go = Root;
        // Root is cleared before Destroy, so IsAlive and IsVisible report false straight away.
        // Unity's Destroy only takes effect later in the frame.
        Root = null;
        built = false;
        if (panel != null) panel.owner = null;
        UnityEngine.Object.Destroy(go);
        // The drop sound and Closed happen only if the book was on screen. Closing a hidden book
        // is silent.
        if (wasVisible)
        {
            PlayDrop();
            Closed?.Invoke(this);
        }
    }

    /// <summary>Toggle the book's visibility.</summary>
    public void Toggle()
    {
        if (IsVisible)
            Hide();
        else
            Show();
    }

    /// <summary>Rebuild now if the book was already built. Called after the document's elements are edited.</summary>
    public PaperUI Apply()
    {
        // An unbuilt book is left alone, because its first Show builds it. A built one rebuilds at
        // once, reusing Root and destroying its children.
        if (built)
            Build();
        return this;
    }

    /// <summary>Destroy and rebuild now, keeping position, page and visibility.</summary>
    public void Rebuild()
    {
        bool wasVisible = IsVisible;
        // Copies the live position back into Data first, so a book the user dragged stays where it
        // is after the rebuild.
        if (Root != null) Data.posX = Rect.anchoredPosition.x;
        if (Root != null) Data.posY = Rect.anchoredPosition.y;

        Build();
        if (Root != null)
        {
            // Restores the previous visibility. A newly created root starts inactive, while a
            // reused one would otherwise keep its current state.
            Root.SetActive(wasVisible);
            if (wasVisible)
                ShowPage(CurrentPage, playSound: false);
        }
        // Raised even when Build could not make a root for lack of a CustomUIManager.
        Rebuilt?.Invoke(this);
    }

    /// <summary>Re-point the game at a locale and wait until the tables behind it have settled.</summary>
    public static System.Collections.IEnumerator SwitchLocale(Locale locale)
    {
        if (locale == null) yield break;
        // Waits for localization to settle both before and after changing the locale. The caller's
        // coroutine resumes only after the new tables have preloaded, plus one more frame.
        yield return WaitForLocalization();
        if (LocalizationSettings.SelectedLocale != locale)
            LocalizationSettings.SelectedLocale = locale;
        yield return WaitForLocalization();
        yield return null;
    }

    private static IEnumerator WaitForLocalization()
    {
        var init = LocalizationSettings.InitializationOperation;
        // IsValid skips operation handles that were never started, so the loop does not wait on
        // them.
        while (init.IsValid() && !init.IsDone)
            yield return null;
        var strings = LocalizationSettings.StringDatabase.PreloadOperation;
        while (strings.IsValid() && !strings.IsDone)
            yield return null;
        var assets = LocalizationSettings.AssetDatabase.PreloadOperation;
        while (assets.IsValid() && !assets.IsDone)
            yield return null;
    }

    /// <summary>Fires after a Rebuild replaced the GameObjects (a Show does not count).</summary>
    public event Action<PaperUI> Rebuilt;

    /// <summary>Install a replacement document; the next Show rebuilds from it.</summary>
    public void ReplaceData(PaperBookData data)
    {
        // A null document is ignored, and the current one stays in place.
        if (data == null) return;
        Data = data;
        PaperJson.Normalize(data);
        // Drop the authoring cache, or the next AddButton lands on a page
        // that no longer exists in the document.
        lastPage = null;
        // Clearing Last also makes the next AddTextBelow start at the top-left again.
        Last = null;
        // CurrentPage is kept as it is. The next Show clamps it to the new page count.
        MarkDirty();
    }

    public void ResetBindings()
    {
        // Drops every PageShown and ActionFired subscriber, including those added with
        // OnPageShown. Closed and Rebuilt subscribers are kept.
        PageShown = null;
        ActionFired = null;
        actions.Clear();
    }

    /// <summary>Re-show the current page if the book is visible.</summary>
    public void RefreshPage()
    {
        if (Root != null && Root.activeSelf)
            ShowPage(CurrentPage, playSound: false);
    }

    /// <summary>Called when the book's root was hidden.</summary>
    internal void NotifyHidden()
    {
        if (Root == null) return;
        // The drop sound and Closed happen here rather than in Hide.
        PlayDrop();
        Closed?.Invoke(this);
    }

    /// <summary>Called when the book's objects were destroyed from outside.</summary>
    internal void NotifyDestroyed(bool wasOpen)
    {
        bool wasBuilt = built;
        // Content is cleared as well as Root, because the objects it pointed to no longer exist.
        Root = null;
        Content = null;
        built = false;
        // Closed is raised only if the book had been built and was open when its objects went
        // away.
        if (wasBuilt && wasOpen)
            Closed?.Invoke(this);
    }
    #endregion

    // ────────────────────────────────────────────────────────────────────────
    // Page flipping
    // ────────────────────────────────────────────────────────────────────────
    #region Page flipping

    public void FlipTo(int page)
    {
        // Ignores out-of-range pages and the page already showing. FlipLeft on the first page or
        // FlipRight on the last therefore does nothing and plays no sound.
        if (page < 0 || page >= PageCount || page == CurrentPage)
            return;
        ShowPage(page, playSound: true);
    }

    public void FlipLeft()
        => FlipTo(CurrentPage - 1);

    public void FlipRight()
        => FlipTo(CurrentPage + 1);

    private void ShowPage(int page, bool playSound)
    {
        if (Root == null) return;
        // Clamps again because Show and RefreshPage pass CurrentPage without checking it against
        // PageCount.
        CurrentPage = Mathf.Clamp(page, 0, Mathf.Max(0, PageCount - 1));

        // While a template preview exists, every page object is hidden and only the preview shows.
        bool preview = previewObject != null;
        for (int i = 0; i < pageObjects.Count; i++)
        {
            if (pageObjects[i] != null)
                pageObjects[i].SetActive(!preview && i == CurrentPage);
        }
        if (previewObject != null)
            previewObject.SetActive(true);

        if (pageIndicators.Count > 0)
        {
            // Page numbers start at 1 and come from the localized "ui_page_indicator" string,
            // defaulting to "{0}/{1}". Example: index 2 of 5 pages shows "3/5".
            string indicatorText = PageCount > 0
                ? LocHelper.GetLocalizedUIOrDefault("ui_page_indicator", "{0}/{1}", CurrentPage + 1, PageCount)
                : "";
            for (int i = 0; i < pageIndicators.Count; i++)
            {
                Binding indicator = pageIndicators[i];
                if (indicator.text != null)
                    indicator.text.text = indicatorText;
            }
        }

        // In editor mode both flip directions always stay shown. In play a flip button shows only
        // when its data is visible and the direction exists. Example: on page 0 of 3, left is
        // hidden and right is shown.
        bool canLeft = EditorMode || CurrentPage > 0;
        bool canRight = EditorMode || CurrentPage < PageCount - 1;
        for (int i = 0; i < flipLeftButtons.Count; i++)
        {
            Binding b = flipLeftButtons[i];
            if (b.go != null)
                b.go.SetActive(EditorMode || (canLeft && b.data.visible));
        }
        for (int i = 0; i < flipRightButtons.Count; i++)
        {
            Binding b = flipRightButtons[i];
            if (b.go != null)
                b.go.SetActive(EditorMode || (canRight && b.data.visible));
        }

        // The flip sound needs playSound, sounds enabled, play mode and an audio player with flip1
        // set.
        if (playSound && Data.sounds && !EditorMode
            && EmporiumAudioPlayer.Instance != null && EmporiumAudioPlayer.Instance.flip1 != null)
            EmporiumAudioPlayer.Instance.flip1.Play();

        // Raised on every ShowPage call, which includes Show, Rebuild and RefreshPage, not only
        // real flips.
        PageShown?.Invoke(this, CurrentPage);
    }

    #endregion

    // ────────────────────────────────────────────────────────────────────────
    // Runtime accessors
    // ────────────────────────────────────────────────────────────────────────
    #region Runtime accessors

    /// <summary>
    /// The live handle for an element, for the stock SetText/SetSprite/SetVisible calls. It stays valid
    /// until the book rebuilds. Null for an unknown id.
    /// </summary>
    public CustomUIElement Get(string elementId)
    {
        // Logs a warning and returns null when the id is unknown or the binding has no handle.
        Binding b = GetBinding(elementId);
        if (b != null && b.handle != null)
            return b.handle;
        Debug.LogWarning($"[PaperUI] Book '{Id}' has no element '{elementId}'");
        return null;
    }

    /// <summary>True if an element with that id was built.</summary>
    public bool Has(string elementId)
    {
        // Checks byId only, so it is true for an element on any page, in the preview or in the
        // chrome, not just the one showing.
        return !string.IsNullOrEmpty(elementId) && byId.ContainsKey(elementId);
    }

    public PaperUI SetText(string elementId, string text)
    {
        Binding b = GetBinding(elementId);
        // Writes straight to the component. The next Build resolves text from Data again and drops
        // this value.
        if (b != null && b.text != null)
            b.text.text = text;
        return this;
    }

    public PaperUI SetSprite(string elementId, string spriteKey)
    {
        Binding b = GetBinding(elementId);
        if (b != null && b.image != null)
        {
            // A key that does not resolve leaves the current sprite in place.
            Sprite sprite = PaperAssets.Resolve(spriteKey, ModId, false);
            if (sprite != null)
                ApplySprite(b.image, sprite, b.data);
        }
        return this;
    }

    public PaperUI SetVisible(string elementId, bool visible)
    {
        Binding b = GetBinding(elementId);
        // For flip buttons, the next ShowPage overrides this with its own visibility rule.
        if (b != null && b.go != null)
            b.go.SetActive(visible);
        return this;
    }

    #endregion
    private Binding GetBinding(string elementId)
    {
        if (string.IsNullOrEmpty(elementId)) return null;
        // Checks the current page first, so an id that appears on several pages finds the copy now
        // showing. After that it falls back to the last binding built with that id.
        if (CurrentPage < pageBindings.Count)
        {
            foreach (Binding b in pageBindings[CurrentPage].Values)
            {
                if (b.data.id == elementId) return b;
            }
        }
        return byId.TryGetValue(elementId, out Binding found) ? found : null;
    }

    /// <summary>The made objects of an element — on the chrome, a live template preview, or the current page.</summary>
    public Binding GetBinding(PaperElementData element)
    {
        if (element == null) return null;
        // Chrome comes first, then the preview (only while it exists), then the current page. A
        // template element shared by several pages resolves to the copy now showing.
        if (chromeBindings.TryGetValue(element, out Binding chrome)) return chrome;
        if (previewObject != null && previewBindings.TryGetValue(element, out Binding preview)) return preview;
        return CurrentPage < pageBindings.Count && pageBindings[CurrentPage].TryGetValue(element, out Binding b) ? b : null;
    }

    /// <summary>
    /// The visible objects in sibling order. The chrome always sorts on top, and flow children after
    /// the other page elements.
    /// </summary>
    public List<Binding> VisibleBindings()
    {
        List<Binding> all = new List<Binding>();
        // With a preview active, the preview's bindings replace the current page's bindings.
        if (previewObject != null)
            all.AddRange(previewBindings.Values);
        else if (CurrentPage < pageBindings.Count)
            all.AddRange(pageBindings[CurrentPage].Values);
        all.AddRange(chromeBindings.Values);
        all.Sort((a, b) => SiblingOrder(a).CompareTo(SiblingOrder(b)));
        return all;
    }

    private static int SiblingOrder(Binding binding)
    {
        if (binding.rect == null) return 0;
        bool chrome = binding.rect.parent != null && binding.rect.parent.name == "chrome";
        // Sibling indices count only within each parent, so fixed offsets keep the groups apart.
        // Examples: a chrome element at index 2 scores 100002, a flow child at index 1 scores
        // 50001, and a plain page element at index 4 scores 4.
        return (chrome ? 100000 : 0) + binding.rect.GetSiblingIndex() + (binding.data.flow != null ? 50000 : 0);
    }

    /// <summary>Whether a text element's text does not fit its box.</summary>
    public bool IsOverflowing(PaperElementData element)
    {
        Binding b = GetBinding(element);
        // autoHeight text grows to fit its content, so it is never reported as overflowing.
        if (b == null || b.text == null || element.autoHeight) return false;
        // Forces a mesh update so isTextOverflowing reflects text that was set after the last
        // layout.
        b.text.ForceMeshUpdate();
        return b.text.isTextOverflowing;
    }

    // ────────────────────────────────────────────────────────────────────────
    // Text resolution
    // ────────────────────────────────────────────────────────────────────────
    #region Text resolution

    /// <summary>
    /// Resolve an element's text for a page: the page's slot binding, then the localization key (the mod's
    /// own table, or the UI table for a game-owned book), then the element's translations for the current
    /// locale, then its text. In the editor an empty text shows the preview text, and an unbound slot shows
    /// its own key in brackets.
    /// </summary>
    public string ResolveText(PaperElementData element, PaperPageData page)
    {
        // A slot found on the page wins, even when its value is an empty string.
        if (!string.IsNullOrEmpty(element.slot) && page != null && page.slots != null
            && page.slots.TryGetValue(element.slot, out string slotted))
            return slotted;

        if (!string.IsNullOrEmpty(element.loc))
        {
            // With no ModId the UI table is used, with the key itself as the default. A mod book
            // asks ModHelper for the mod's own table. Either way the result is returned, and
            // translations and text are never reached.
            return string.IsNullOrEmpty(ModId)
                ? LocHelper.GetLocalizedUIOrDefault(element.loc, element.loc)
                : ModHelper.GetLocalized(ModId, element.loc);
        }

        if (element.translations != null && element.translations.Count > 0)
        {
            string locale = LocHelper.GetCurrentLocaleCode();
            // A translation counts only when one exists for the exact current locale code and is
            // not empty.
            if (!string.IsNullOrEmpty(locale) && element.translations.TryGetValue(locale, out string translated)
                && !string.IsNullOrEmpty(translated))
                return translated;
        }

        // The preview text is used only in editor mode, and only when the element has no text of
        // its own.
        if (string.IsNullOrEmpty(element.text) && EditorMode && !string.IsNullOrEmpty(element.preview))
            return element.preview;

        // page is null only for chrome and template-preview elements. An unbound slot there shows
        // as "[slot]" in the editor.
        if (string.IsNullOrEmpty(element.text) && EditorMode && !string.IsNullOrEmpty(element.slot) && page == null)
            return "[" + element.slot + "]";

        return element.text ?? "";
    }

    /// <summary>The sprite key for an image element: the page slot binding, else its own, else the chrome action default.</summary>
    public string ResolveSpriteKey(PaperElementData element, PaperPageData page)
    {
        if (!string.IsNullOrEmpty(element.slot) && page != null && page.slots != null
            && page.slots.TryGetValue(element.slot, out string slotted))
            return slotted;
        // A chrome action button with no sprite of its own gets the default for its action.
        if (string.IsNullOrEmpty(element.sprite) && element.IsButton && element.IsChromeAction)
            return DefaultChromeSprite(element.action);
        return element.sprite;
    }

    public static string DefaultChromeSprite(string action)
    {
        // Any other action returns null, so the button gets no sprite from here.
        switch (action)
        {
            case "close": return "paper_buttons_close1";
            case "zoom": return "paper_buttons_screen_0";
            case "flip_left": return "paper_buttons_l_1";
            case "flip_right": return "paper_buttons1";
            default: return null;
        }
    }

    private void ResolveSizes(out Vector2 design, out Vector2 display)
    {
        // Design size is the explicit designWidth/designHeight when set, otherwise the background
        // sprite's rect size, otherwise a fixed fallback size.
        Sprite sprite = PaperAssets.Resolve(Data.background, ModId, quiet: true);
        Vector2 nativeSize = sprite != null ? sprite.rect.size : new Vector2(314f, 402f);
        design = new Vector2(
            Data.designWidth > 0f ? Data.designWidth : nativeSize.x,
            Data.designHeight > 0f ? Data.designHeight : nativeSize.y);
        // Display size is worked out per axis: the explicit width or height, otherwise
        // PaperAssets.DisplaySizeOf, otherwise twice the design size. Example: a 300×400 sprite
        // with nothing else set gives a 600×800 display.
        Vector2 nativeDisplay = PaperAssets.DisplaySizeOf(Data.background);
        display = new Vector2(
            Data.width > 0f ? Data.width : (nativeDisplay.x > 0f ? nativeDisplay.x : design.x * 2f),
            Data.height > 0f ? Data.height : (nativeDisplay.y > 0f ? nativeDisplay.y : design.y * 2f));
    }

    #endregion

    // ────────────────────────────────────────────────────────────────────────
    // Build
    // ────────────────────────────────────────────────────────────────────────
    #region Build

    private void Build()
    {
        // dirty is cleared first, so an early return for a missing manager still clears the flag.
        dirty = false;
        PaperJson.Normalize(Data);
        if (Root == null)
        {
            if (CustomUIManager.Instance == null)
            {
                Debug.LogError("[PaperUI] No CustomUIManager in the scene, cannot build a paper book");
                return;
            }
            Transform layerRoot = CustomUIManager.Instance.GetLayerRoot(LAYER);
            Root = new GameObject("paper_" + Id, typeof(RectTransform));
            Root.transform.SetParent(layerRoot, false);
            // A new root starts inactive, so only Show or Rebuild decides when it appears. A
            // reused root keeps its active state.
            Root.SetActive(false);
            // This Image is both the book's background and its raycast target.
            Root.AddComponent<Image>().raycastTarget = true;
            storeUI = Root.AddComponent<StoreUI>();
            storeUI.isPaperUI = true;
            dragHandler = Root.AddComponent<UIDragHandler>();
            Root.AddComponent<PaperPanelFocusStamp>();
            panel = Root.AddComponent<PaperUIPanel>();
            panel.owner = this;
        }
        else
        {
            // Destroys children from the end, so child indices stay valid while the loop runs.
            for (int i = Root.transform.childCount - 1; i >= 0; i--)
                UnityEngine.Object.Destroy(Root.transform.GetChild(i).gameObject);
        }

        // Every lookup is emptied before rebuilding, so bindings from the previous Build are never
        // mixed with the new ones.
        byId.Clear();
        pageBindings.Clear();
        chromeBindings.Clear();
        previewBindings.Clear();
        pageObjects.Clear();
        pageIndicators.Clear();
        flipLeftButtons.Clear();
        flipRightButtons.Clear();
        chromeObject = null;
        previewObject = null;

        ResolveSizes(out Vector2 design, out Vector2 display);
        DesignSize = design;
        DisplaySize = display;
        // The scale comes from the width alone. Content's y scale below uses the height ratio on
        // its own.
        DisplayScale = design.x > 0f ? display.x / design.x : 1f;

        RectTransform rootRect = Rect;
        rootRect.anchorMin = new Vector2(0.5f, 0.5f);
        rootRect.anchorMax = new Vector2(0.5f, 0.5f);
        rootRect.pivot = new Vector2(0.5f, 0.5f);
        rootRect.sizeDelta = display;
        rootRect.anchoredPosition = new Vector2(Data.posX, Data.posY);

        Image bg = Root.GetComponent<Image>();
        Sprite backgroundSprite = PaperAssets.ResolveBackground(Data, ModId);
        bg.sprite = backgroundSprite;
        // Without a background sprite the root shows a flat fallback tint instead.
        bg.color = backgroundSprite != null ? Color.white : new Color(0.9f, 0.85f, 0.75f, 1f);
        // Sliced drawing is used only for a sprite with a border.
        bg.type = (backgroundSprite != null && backgroundSprite.border != Vector4.zero) ? Image.Type.Sliced : Image.Type.Simple;
        bg.preserveAspect = false;

        // Editor mode turns zoom and dragging off, whatever the document allows.
        storeUI.zoomable = Data.zoomable && !EditorMode;
        dragHandler.enabled = Data.draggable && !EditorMode;

        GameObject contentGo = new GameObject("content", typeof(RectTransform));
        contentGo.transform.SetParent(Root.transform, false);
        Content = contentGo.transform as RectTransform;
        Content.anchorMin = new Vector2(0.5f, 0.5f);
        Content.anchorMax = new Vector2(0.5f, 0.5f);
        Content.pivot = new Vector2(0.5f, 0.5f);
        Content.sizeDelta = design;
        Content.anchoredPosition = Vector2.zero;
        // Elements are laid out in design units and this scale stretches them to display size.
        // Example: design 300×400 and display 600×800 give scale (2, 2), so an element at design x
        // 10 appears 20 display units in from the content's left edge.
        Content.localScale = new Vector3(DisplayScale, design.y > 0f ? display.y / design.y : DisplayScale, 1f);

        if (EditorMode)
        {
            CanvasGroup contentGroup = contentGo.AddComponent<CanvasGroup>();
            contentGroup.interactable = false;
            // Buttons stop responding in the editor, but the content still catches pointer hits.
            contentGroup.blocksRaycasts = true;
        }

        for (int p = 0; p < Data.pages.Count; p++)
        {
            PaperPageData page = Data.pages[p];
            GameObject pageGo = new GameObject("page_" + p, typeof(RectTransform));
            StretchToParent(pageGo.transform as RectTransform, Content);
            var pageElements = new Dictionary<PaperElementData, Binding>();
            PaperTemplateData template = Data.GetTemplate(page.template);
            var fullElements = new List<PaperElementData>();
            if (template != null)
                fullElements.AddRange(template.elements);
            // The template's elements come first, so the page's own elements become later siblings
            // and draw above them.
            fullElements.AddRange(page.elements);
            BuildElements(fullElements, pageGo.transform as RectTransform, page, pageElements);
            pageBindings.Add(pageElements);
            pageObjects.Add(pageGo);
            // Pages start hidden. ShowPage later turns exactly one on, or none while a preview is
            // shown.
            pageGo.SetActive(false);
        }

        if (!string.IsNullOrEmpty(PreviewTemplate))
        {
            PaperTemplateData template = Data.GetTemplate(PreviewTemplate);
            if (template != null)
            {
                // Built after the pages, so it draws above them. It has no page, so slots show
                // their bracketed keys in the editor.
                previewObject = new GameObject("template_preview", typeof(RectTransform));
                StretchToParent(previewObject.transform as RectTransform, Content);
                BuildElements(template.elements, previewObject.transform as RectTransform, null, previewBindings);
            }
        }

        chromeObject = new GameObject("chrome", typeof(RectTransform));
        StretchToParent(chromeObject.transform as RectTransform, Content);
        // Built last, so chrome draws above the pages and the preview.
        BuildElements(Data.chrome, chromeObject.transform as RectTransform, null, chromeBindings);

        // Set only here, so a Build that returned early leaves the book unbuilt.
        built = true;
    }

    private static void StretchToParent(RectTransform rect, RectTransform parent)
    {
        // Anchors at both corners with zero offsets, so the child exactly fills its parent.
        rect.SetParent(parent, false);
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.pivot = new Vector2(0.5f, 0.5f);
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
    }

    private void BuildElements(List<PaperElementData> elements, RectTransform parent, PaperPageData page,
        Dictionary<PaperElementData, Binding> bindings)
    {
        // Containers first, so a child can find its parent's transform whatever order they are in.
        Dictionary<string, RectTransform> flows = new Dictionary<string, RectTransform>();
        // In play, ids of hidden flows are kept so their children are skipped as well.
        HashSet<string> hiddenFlows = new HashSet<string>();
        foreach (PaperElementData element in elements)
        {
            if (element == null || !element.IsFlow) continue;
            if (!element.visible && !EditorMode)
            {
                if (!string.IsNullOrEmpty(element.id)) hiddenFlows.Add(element.id);
                continue;
            }
            Binding binding = BuildFlow(element, parent);
            bindings[element] = binding;
            if (!string.IsNullOrEmpty(element.id))
            {
                // Only flows with an id can be targets, because children refer to a flow by id.
                flows[element.id] = binding.rect;
                byId[element.id] = binding;
            }
        }

        foreach (PaperElementData element in elements)
        {
            if (element == null || element.IsFlow) continue;
            if (!element.visible && !EditorMode) continue;
            // A child of a flow that is hidden in play is dropped along with its flow.
            if (!string.IsNullOrEmpty(element.flow) && hiddenFlows.Contains(element.flow)) continue;

            RectTransform itemParent = parent;
            bool inFlow = false;
            if (!string.IsNullOrEmpty(element.flow))
            {
                if (flows.TryGetValue(element.flow, out RectTransform flow))
                {
                    itemParent = flow;
                    inFlow = true;
                }
                else
                {
                    // An unknown flow id only warns. The element is then placed directly on the
                    // parent at its own coordinates.
                    Debug.LogWarning($"[PaperUI] Book '{Id}': element '{element.DisplayName}' refers to unknown flow '{element.flow}'");
                }
            }

            Binding binding;
            switch (element.type)
            {
                case "image":
                    binding = BuildImage(element, itemParent, page);
                    break;
                case "button":
                    binding = BuildButton(element, itemParent, page);
                    break;
                case "line":
                    binding = BuildLine(element, itemParent);
                    break;
                // Every other type, including "text" and unrecognised ones, is built as text.
                default:
                    binding = BuildText(element, itemParent, page);
                    break;
            }
            if (inFlow)
                ConfigureFlowChild(binding, element, itemParent);
            if (!element.visible && EditorMode)
                FadeHidden(binding.go);
            // Keyed by the element instance, so an element listed twice keeps the binding built
            // last.
            bindings[element] = binding;
            if (!string.IsNullOrEmpty(element.id))
                byId[element.id] = binding;
            // These lists are filled by action whatever the element type. A page_indicator button,
            // for example, still has its text updated.
            if (element.action == "page_indicator")
                pageIndicators.Add(binding);
            else if (element.action == "flip_left")
                flipLeftButtons.Add(binding);
            else if (element.action == "flip_right")
                flipRightButtons.Add(binding);
        }
    }

    // Hidden elements are still there to work on in the editor, dimmed so that
    // is obvious — and they never make it this far in play.
    private static void FadeHidden(GameObject go)
    {
        // Reuses an existing CanvasGroup so repeated fading does not pile up components.
        CanvasGroup group = go.GetComponent<CanvasGroup>();
        if (group == null)
            group = go.AddComponent<CanvasGroup>();
        group.alpha = HIDDEN_ALPHA;
    }

    /// <summary>
    /// Size and place an element. Paper coordinates are y-down from the page's top edge, while
    /// anchoredPosition is measured up — hence the negation.
    /// </summary>
    public static void SetRect(RectTransform rect, float x, float y, float width, float height)
    {
        rect.anchorMin = new Vector2(0f, 1f);
        rect.anchorMax = new Vector2(0f, 1f);
        rect.pivot = new Vector2(0f, 1f);
        // Example: x 10, y 30 gives anchoredPosition (10, -30), which is 10 right of and 30 below
        // the parent's top-left corner.
        rect.anchoredPosition = new Vector2(x, -y);
        rect.sizeDelta = new Vector2(width, height);
    }

    private static Binding NewBinding(PaperElementData element, RectTransform parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        RectTransform rect = go.transform as RectTransform;
        // Flow children get this rect too, but the flow's layout group then takes over their size
        // and position.
        SetRect(rect, element.x, element.y, element.w, element.h);
        return new Binding { data = element, go = go, rect = rect };
    }

    private Binding BuildFlow(PaperElementData element, RectTransform parent)
    {
        Binding binding = NewBinding(element, parent, "flow_" + element.DisplayName);
        // Stacks the children top to bottom. The group sets each child's width and height from its
        // layout values without stretching them to fill.
        VerticalLayoutGroup vlg = binding.go.AddComponent<VerticalLayoutGroup>();
        vlg.spacing = element.spacing;
        vlg.padding = new RectOffset(0, 0, 0, 0);
        vlg.childControlWidth = true;
        vlg.childControlHeight = true;
        vlg.childForceExpandWidth = false;
        vlg.childForceExpandHeight = false;
        // Any align other than "center" or "right" stacks to the upper left.
        vlg.childAlignment = element.align == "center" ? TextAnchor.UpperCenter
            : element.align == "right" ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
        binding.handle = CustomUIElement.Bind(binding.go, element.id);
        return binding;
    }

    private static void ConfigureFlowChild(Binding binding, PaperElementData element, RectTransform flow)
    {
        LayoutElement layout = binding.go.AddComponent<LayoutElement>();
        // A positive w fixes the width. Otherwise the child is flexible and prefers the flow's
        // full width.
        if (element.w > 0f)
        {
            layout.preferredWidth = element.w;
            layout.minWidth = element.w;
        }
        else
        {
            layout.flexibleWidth = 1f;
            layout.preferredWidth = flow.sizeDelta.x;
        }
        // Height is fixed only when it is not autoHeight and h is above zero. Otherwise the text's
        // preferred height decides it.
        if (!element.autoHeight && element.h > 0f)
        {
            layout.preferredHeight = element.h;
            layout.minHeight = element.h;
        }
        // The flow's layout group sizes its children; a fitter of their own would fight it.
        var fitter = binding.go.GetComponent<ContentSizeFitter>();
        if (fitter != null)
            UnityEngine.Object.Destroy(fitter);
    }

    private Binding BuildText(PaperElementData element, RectTransform parent, PaperPageData page)
    {
        Binding binding = NewBinding(element, parent, "text_" + element.DisplayName);
        GameObject go = binding.go;
        // Kept inactive while components are added and set up, and turned on only once everything
        // is configured.
        go.SetActive(false);
        PaperTextStyle fallback = PaperTextStyle.Get(element.style);
        TextMeshProUGUI tmp = go.AddComponent<TextMeshProUGUI>();
        TMP_FontAsset font = fallback.Font();
        if (font != null) tmp.font = font;
        // A fontSize of 0 or less means the style's size is used.
        tmp.fontSize = element.fontSize > 0f ? element.fontSize : fallback.size;
        tmp.fontStyle = fallback.fontStyle;
        tmp.color = PaperTextStyle.ParseColor(element.color, fallback.color);
        tmp.alignment = PaperTextStyle.Alignment(element.align, element.valign);
        tmp.enableWordWrapping = element.wrap;
        tmp.enableAutoSizing = false;
        tmp.overflowMode = TextOverflowModes.Overflow;
        tmp.raycastTarget = element.raycast;
        tmp.richText = true;
        // Text is resolved once, while building. A page flip does not resolve it again; only a
        // rebuild does.
        tmp.text = ResolveText(element, page);

        go.AddComponent<LocalizeStringEvent>();
        TMPLocalizer localizer = go.AddComponent<TMPLocalizer>();
        localizer.ChangeFontOnly = true;
        localizer.fontRole = fallback.role;

        // A free-standing autoHeight text grows to its preferred height but never below h. Flow
        // children skip this because the flow sizes them.
        if (element.autoHeight && string.IsNullOrEmpty(element.flow))
        {
            go.AddComponent<LayoutElement>().minHeight = element.h;
            var fitter = go.AddComponent<ContentSizeFitter>();
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        }

        go.SetActive(true);
        binding.text = tmp;
        binding.handle = CustomUIElement.Bind(go, element.id);
        return binding;
    }

    private Binding BuildImage(PaperElementData element, RectTransform parent, PaperPageData page)
    {
        Binding binding = NewBinding(element, parent, "image_" + element.DisplayName);
        Image image = binding.go.AddComponent<Image>();
        image.raycastTarget = element.raycast;
        // The sprite key comes from the page slot, then the element's own sprite, then the chrome
        // default, and is resolved for this book's mod.
        Sprite sprite = PaperAssets.Resolve(ResolveSpriteKey(element, page), ModId, false);
        ApplySprite(image, sprite, element);
        if (sprite == null)
            image.color = new Color(1f, 0f, 1f, EditorMode ? 0.4f : 0f);
        binding.image = image;
        binding.handle = CustomUIElement.Bind(binding.go, element.id);
        return binding;
    }

    private static void ApplySprite(Image image, Sprite sprite, PaperElementData element)
    {
        Sprite display = sprite;
        // A silhouette swaps in a flat shape tinted with element.color, or DEFAULT_SILHOUETTE when
        // no colour parses. If the effect returns null, the original sprite is kept.
        if (sprite != null && element.silhouette)
        {
            Sprite shape = PaperSpriteEffects.Silhouette(sprite, PaperTextStyle.ParseColor(element.color, DEFAULT_SILHOUETTE));
            if (shape != null)
                display = shape;
        }
        // The fill is applied after the silhouette, to whichever sprite is now being displayed.
        if (display != null && !string.IsNullOrEmpty(element.fill))
            display = PaperSpriteEffects.FillEnclosed(display, PaperTextStyle.ParseColor(element.fill, Color.white));
        image.sprite = display;
        // A silhouette already has its colour baked into the sprite, so the Image stays white. Any
        // other element is tinted by element.color when it has one.
        image.color = element.silhouette || string.IsNullOrEmpty(element.color)
            ? Color.white : PaperTextStyle.ParseColor(element.color, Color.white);
        image.preserveAspect = element.fit == "fit";
        // Sliced drawing is used only for a bordered sprite under "stretch". "fit" keeps the
        // aspect ratio instead.
        image.type = (display != null && display.border != Vector4.zero && element.fit == "stretch")
            ? Image.Type.Sliced : Image.Type.Simple;
        image.pixelsPerUnitMultiplier = 1f;
        RectTransform rectTransform = image.rectTransform;
        if (element.fit == "native" && display != null)
        {
            // Example: a 40×20 sprite at scale 2 becomes 80×40. In a box with x 0 and w 100 it
            // lands at x 10, centred. Scale is never taken below 0.01.
            Vector2 size = display.rect.size * Mathf.Max(0.01f, element.scale);
            SetRect(rectTransform, element.x + (element.w - size.x) * 0.5f, element.y + (element.h - size.y) * 0.5f,
                size.x, size.y);
        }
        else if (string.IsNullOrEmpty(element.flow))
        {
            SetRect(rectTransform, element.x, element.y, element.w, element.h);
        }
    }

    private Binding BuildLine(PaperElementData element, RectTransform parent)
    {
        Binding binding = NewBinding(element, parent, "line_" + element.DisplayName);
        // When no colour parses, the line uses the body text style's colour.
        Color color = PaperTextStyle.ParseColor(element.color, PaperTextStyle.Get("body").color);
        // Only the main bar can take raycasts; arrowhead wings never do.
        binding.image = NewBar(binding.go.transform, "bar", color, element.raycast);
        // "end" draws a head at (x2, y2), "start" draws one at (x, y), and "both" draws the two.
        bool endHead = element.arrow == "end" || element.arrow == "both";
        bool startHead = element.arrow == "start" || element.arrow == "both";
        if (endHead)
        {
            NewBar(binding.go.transform, "head_end_a", color, false);
            NewBar(binding.go.transform, "head_end_b", color, false);
        }
        if (startHead)
        {
            NewBar(binding.go.transform, "head_start_a", color, false);
            NewBar(binding.go.transform, "head_start_b", color, false);
        }
        LayoutLine(binding);
        binding.handle = CustomUIElement.Bind(binding.go, element.id);
        return binding;
    }

    private static Image NewBar(Transform parent, string name, Color color, bool raycast)
    {
        GameObject bar = new GameObject(name, typeof(RectTransform));
        bar.transform.SetParent(parent, false);
        Image image = bar.AddComponent<Image>();
        image.color = color;
        image.raycastTarget = raycast;
        return image;
    }

    private static void LayoutLine(Binding binding)
    {
        PaperElementData element = binding.data;
        // The element's rect is set to the line's bounds, and both endpoints are converted into
        // coordinates local to those bounds.
        Rect bounds = element.LineBounds();
        SetRect(binding.rect, bounds.x, bounds.y, bounds.width, bounds.height);
        Vector2 head = new Vector2(element.x - bounds.x, element.y - bounds.y);
        Vector2 tail = new Vector2(element.x2 - bounds.x, element.y2 - bounds.y);
        Vector2 direction = tail - head;
        float length = direction.magnitude;
        // A line shorter than 0.01 points right, so the direction is never divided by zero.
        direction = length < 0.01f ? Vector2.right : direction / length;
        float thickness = Mathf.Max(0.5f, element.thickness);
        // Wing length comes from arrowSize, never below 0. Wings that were never created are found
        // as null by Find, and PlaceWing skips them.
        float hx = Mathf.Max(0f, element.arrowSize);
        Transform rect = binding.rect;
        // The bar is centred on the midpoint and is at least as long as it is thick, so a
        // zero-length line still shows as a small square.
        PlaceBar(rect.Find("bar"), (head + tail) * 0.5f, direction, Mathf.Max(length, thickness), thickness);
        // End wings start at the tail and point back along the line. Start wings start at the head
        // and point forward. Each pair is mirrored at ±ARROW_WING_ANGLE.
        PlaceWing(rect.Find("head_end_a"), tail, -direction, hx, thickness, ARROW_WING_ANGLE);
        PlaceWing(rect.Find("head_end_b"), tail, -direction, hx, thickness, -ARROW_WING_ANGLE);
        PlaceWing(rect.Find("head_start_a"), head, direction, hx, thickness, ARROW_WING_ANGLE);
        PlaceWing(rect.Find("head_start_b"), head, direction, hx, thickness, -ARROW_WING_ANGLE);
    }

    private static void PlaceWing(Transform wing, Vector2 tip, Vector2 back, float length, float thickness, float angle)
    {
        if (wing == null) return;
        float radians = angle * Mathf.Deg2Rad;
        // Rotates the back vector by the angle with a standard 2D rotation, giving the direction
        // from the tip to the wing's far end.
        Vector2 wingDirection = new Vector2(
            back.x * Mathf.Cos(radians) - back.y * Mathf.Sin(radians),
            back.x * Mathf.Sin(radians) + back.y * Mathf.Cos(radians));
        // Example: wing length 10 and thickness 2 give a bar 11 long, centred 4.5 along the wing.
        // It spans from -1 to 10, so it overhangs the tip by half a thickness and covers the
        // joint.
        float wingLength = length + thickness * 0.5f;
        PlaceBar(wing, tip + wingDirection * ((length - thickness * 0.5f) * 0.5f), wingDirection, wingLength, thickness);
    }

    private static void PlaceBar(Transform bar, Vector2 center, Vector2 direction, float length, float thickness)
    {
        if (bar == null) return;
        RectTransform rect = bar as RectTransform;
        rect.anchorMin = new Vector2(0f, 1f);
        rect.anchorMax = new Vector2(0f, 1f);
        rect.pivot = new Vector2(0.5f, 0.5f);
        // Positions use a top-left anchor with y negated, the same convention as SetRect.
        rect.anchoredPosition = new Vector2(center.x, -center.y);
        rect.sizeDelta = new Vector2(length, thickness);
        // Direction is in y-down paper space, so y is negated before taking the angle. Example:
        // direction (0, 1), pointing down the page, gives -90°.
        rect.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(-direction.y, direction.x) * Mathf.Rad2Deg);
    }

    /// <summary>Relayout a line whose endpoints the editor moved.</summary>
    public void RefreshLine(PaperElementData element)
    {
        Binding binding = GetBinding(element);
        // Does nothing for an element that has no binding on the chrome, the active preview or the
        // current page, or that is not a line.
        if (binding != null && binding.rect != null && element.IsLine)
            LayoutLine(binding);
    }

    private Binding BuildButton(PaperElementData element, RectTransform parent, PaperPageData page)
    {
        Binding binding = NewBinding(element, parent, "button_" + element.DisplayName);
        GameObject go = binding.go;
        Image image = go.AddComponent<Image>();
        image.raycastTarget = true;
        // Chrome-style buttons show their resolved sprite with no label. Every other button gets
        // the "blue_button_2x" body and a text label.
        bool onChrome = element.IsIconButton || element.IsChromeAction;
        Sprite sprite = PaperAssets.Resolve(onChrome ? ResolveSpriteKey(element, page) : "blue_button_2x", ModId, false);
        image.sprite = sprite;
        image.type = (sprite != null && sprite.border != Vector4.zero) ? Image.Type.Sliced : Image.Type.Simple;
        // With no sprite, a flat colour stands in for the body.
        image.color = sprite != null ? Color.white : new Color(0.3f, 0.5f, 0.8f, 1f);

        Button button = go.AddComponent<Button>();
        button.targetGraphic = image;
        Sprite hover = string.IsNullOrEmpty(element.hoverSprite) ? null
            : PaperAssets.Resolve(element.hoverSprite, ModId, false);
        // A hover sprite swaps in on both highlight and press. Without one, the button darkens by
        // colour tint instead.
        if (hover != null)
        {
            var state = button.spriteState;
            state.highlightedSprite = hover;
            state.pressedSprite = hover;
            button.spriteState = state;
            button.transition = Selectable.Transition.SpriteSwap;
        }
        else
        {
            button.transition = Selectable.Transition.ColorTint;
            var colors = button.colors;
            colors.highlightedColor = new Color(0.85f, 0.85f, 0.85f, 1f);
            colors.pressedColor = new Color(0.65f, 0.65f, 0.65f, 1f);
            button.colors = colors;
        }
        // The action is copied into a local, so the listener fires the id the element had when it
        // was built.
        string action = element.action;
        button.onClick.AddListener(() => HandleAction(action));

        if (!onChrome)
        {
            GameObject labelGo = new GameObject("label", typeof(RectTransform));
            // Kept inactive until its text and localizer are set up, as BuildText does.
            labelGo.SetActive(false);
            labelGo.transform.SetParent(go.transform, false);
            RectTransform labelRect = labelGo.transform as RectTransform;
            labelRect.anchorMin = Vector2.zero;
            labelRect.anchorMax = Vector2.one;
            // Insets the label by 4 on each side and 2 on top and bottom, inside the button.
            labelRect.offsetMin = new Vector2(4f, 2f);
            labelRect.offsetMax = new Vector2(-4f, -2f);
            // An empty or "body" style uses the "button" style, so the default text style never
            // applies to buttons.
            PaperTextStyle style = PaperTextStyle.Get(string.IsNullOrEmpty(element.style) || element.style == "body"
                ? "button" : element.style);
            TextMeshProUGUI label = labelGo.AddComponent<TextMeshProUGUI>();
            TMP_FontAsset font = style.Font();
            if (font != null) label.font = font;
            label.fontSize = element.fontSize > 0f ? element.fontSize : style.size;
            label.fontStyle = style.fontStyle;
            label.color = PaperTextStyle.ParseColor(element.color, style.color);
            label.alignment = TextAlignmentOptions.Center;
            label.enableWordWrapping = false;
            label.enableAutoSizing = false;
            label.overflowMode = TextOverflowModes.Overflow;
            label.raycastTarget = false;
            label.text = ResolveText(element, page);
            labelGo.AddComponent<LocalizeStringEvent>();
            TMPLocalizer localizer = labelGo.AddComponent<TMPLocalizer>();
            localizer.ChangeFontOnly = true;
            localizer.fontRole = style.role;
            labelGo.SetActive(true);
            binding.text = label;
        }

        binding.image = image;
        binding.button = button;
        binding.handle = CustomUIElement.Bind(go, element.id);
        return binding;
    }

    private void HandleAction(string action)
    {
        // Editor mode ignores every action. Its content CanvasGroup is also non-interactive.
        if (EditorMode) return;
        // Raised before the built-in handling, for every action including close, zoom and the
        // flips, and whether or not a callback is registered.
        ActionFired?.Invoke(this, action);
        switch (action)
        {
            case "close":
                // "close" only hides the book. Its objects remain, so the next Show needs no
                // rebuild.
                Hide();
                break;
            case "zoom":
                // Zoom toggles only when the document allows it and the book is not in editor
                // mode, both checked through storeUI.zoomable.
                if (storeUI != null && storeUI.zoomable)
                    storeUI.ToggleZoom();
                break;
            case "flip_left":
                FlipLeft();
                break;
            case "flip_right":
                FlipRight();
                break;
            default:
                // Exceptions from a handler are caught and logged, so they do not spread into the
                // button's click event.
                if (!string.IsNullOrEmpty(action) && actions.TryGetValue(action, out Action callback))
                {
                    try { callback(); }
                    catch (Exception e) { Debug.LogError($"[PaperUI] Action '{action}' of book '{Id}' threw: {e}"); }
                }
                break;
        }
    }

    #endregion

    // ────────────────────────────────────────────────────────────────────────
    // Pickup and drop sounds
    // ────────────────────────────────────────────────────────────────────────
    #region Pickup and drop sounds

    private void PlayPickup()
    {
        // Both sound helpers stay silent when sounds are off or in editor mode, and when
        // PaperUIManager or its audio source is missing.
        if (!Data.sounds || EditorMode) return;
        if (PaperUIManager.Instance != null && PaperUIManager.Instance.audioSourcePickup != null)
            PaperUIManager.Instance.audioSourcePickup.Play();
    }

    private void PlayDrop()
    {
        if (!Data.sounds || EditorMode) return;
        if (PaperUIManager.Instance != null && PaperUIManager.Instance.audioSourceDrop != null)
            PaperUIManager.Instance.audioSourceDrop.Play();
    }

    #endregion
}
