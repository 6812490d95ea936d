using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

// Control panel for the mods screen: two columns of mods (Inactive / Active) with a search box below them, a detail pane
// for the selected mod, and the buttons and notes beneath, all built by `CustomUIBuilder` into the editor-placed content container.
//
// Programmer overview: every control is looked up by name through the `CustomUIWindow` handle and updated in place.
// Mod rows are instances of `modElementPrefab`; rows move between the two columns by re-parenting them.

public class ModUIManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake, and null again once that one is destroyed.
    /// </summary>
    public static ModUIManager Instance { get; private set; }

    public GameObject panel;

    // The editor-built part of the screen, a plain container sized and placed in the editor; its width decides the width
    // of the detail pane
    [Tooltip("Editor-built area the whole mod UI is built into. Sized and placed in the editor; a layout group is added at runtime.")]
    public GameObject content;

    public GameObject modElementPrefab;

    // The containers of the two mod columns, built at runtime by `BuildListColumn()`
    [HideInInspector] public GameObject activeModLayoutObject;
    [HideInInspector] public GameObject inactiveModLayoutObject;

    const float COLUMN_WIDTH = 388f;
    const float COLUMN_GAP = 14f;
    const float BLOCK_GAP = 32f;           // horizontal gap between the mod columns and the detail pane
    const float ROW_HEIGHT = 34f;
    const float ROW_ICON_SIZE = 20f;         // source and warning icons on each mod row
    const float SEARCH_ICON_SIZE = 48f;      // magnifier icon in the search bar
    const float LIST_PANEL_PADDING = 4f;     // frame around each mod list inside its column
    const float PREVIEW_PADDING = 8f;        // frame around the preview image
    const float FALLBACK_CONTENT_WIDTH = 1464f;

    /// <summary>
    /// Alpha 51 of 255 makes the header band 20 % opaque.
    /// </summary>
    static readonly Color DEPENDENCY_HEADER_COLOR = new Color32(15, 15, 15, 51);
    static readonly Color DEPENDENCY_HEADER_TEXT_COLOR = new Color32(196, 196, 176, 255);
    const float DEPENDENCY_HEADER_HEIGHT = 34f;
    const float GEAR_BUTTON_SIZE = 42f;
    const float BOTTOM_BUTTON_WIDTH = 260f; // every button in the row beneath the mod columns

    // Game version claims: one that matches the running game, and one that does not
    const string COLOR_OK = "#4CBF6A";
    const string COLOR_BAD = "#D9483F";

    // The label color and the brighter one for the values
    const string COLOR_LABEL = "#AFADA4";
    const string COLOR_VALUE = "#D9D9D9";

    const float SCROLLBAR_TRACK_WIDTH = 4f;
    const float SCROLLBAR_HANDLE_WIDTH = 10f;
    static readonly Color SCROLLBAR_COLOR = new Color32(138, 191, 187, 255);

    readonly List<Row> rows = new List<Row>();
    /// <summary>
    /// The preview chosen per mod ID, Workshop or local, including null for a mod with none.
    /// </summary>
    readonly Dictionary<string, Sprite> previewCache = new Dictionary<string, Sprite>();
    /// <summary>
    /// Previews from the mod's own files per mod ID, kept apart so the Workshop path can fall back
    /// to them.
    /// </summary>
    readonly Dictionary<string, Sprite> localPreviewCache = new Dictionary<string, Sprite>();
    /// <summary>
    /// IDs of mods whose Workshop preview download is running.
    /// </summary>
    readonly HashSet<string> previewDownloads = new HashSet<string>();

    /// <summary>
    /// Empty shows every row.
    /// </summary>
    string filter = "";

    CustomUIWindow handle;
    ScrollRect inactiveScroll;
    ScrollRect activeScroll;
    RectTransform dependenciesContainer;

    // Width and maximum height of the preview image, set when the detail pane is built
    float previewImageWidth;
    float previewMaxImageHeight;
    /// <summary>
    /// Null while no mod is selected.
    /// </summary>
    string selectedModID;

    /// <summary>
    /// One mod row: the mod, its list element, and the warning icon with its tooltip.
    /// </summary>
    class Row
    {
        public LoadedMod mod;
        public ModElement element;
        public GameObject warningIcon;
        public ModRowHoverTooltip warningTooltip;
    }

    void Awake()
    {
        // A second instance destroys itself before subscribing, so handlers are never added twice.
        // Its OnDestroy removing handlers it never added does nothing.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        ModWorkshop.OnItemInstalled += OnWorkshopItemInstalled;
        ModWorkshop.OnDetailsUpdated += OnWorkshopDetailsUpdated;
        ModWorkshop.OnDownloadsChanged += RefreshNotes;
        ModLoader.OnTrustRefreshed += OnTrustListChanged;
    }

    public void OpenPanel()
    {
        // Built first so the handle exists for the notes and the search box below.
        EnsureBuilt();

        RefreshNotes();
        filter = "";
        handle?.Get("search")?.SetString("", false);
        // Rebuilding also clears the selection, so each opening starts with an empty detail pane.
        PopulateLayoutList();

        panel.SetActive(true);

        // Details of the workshop mods; the preview refreshes when the answer arrives
        ModWorkshop.RequestDetails(ModLoader.Mods.Where(IsWorkshopMod).Select(m => m.WorkshopId));

        // The first launch warning, if it is needed
        ModWarningUI.ShowIfNeeded(DialogRoot());
    }

    public void ClosePanel()
    {
        // The dialogs sit on the root canvas outside the panel, so hiding the panel alone would
        // leave them on screen.
        ModWarningUI.Close();
        ModEnablePromptUI.Close();
        ModRefusalUI.Close();
        panel.SetActive(false);
    }

    void Update()
    {
        if (panel == null || !panel.activeInHierarchy)
        {
            return;
        }

        // Everything below reacts only to a back press while the panel is showing.
        if (!KeyBindHelper.GetBackDown())
        {
            return;
        }

        // A back press inside a text field, such as the search box, is left to the field.
        if (StoreUIManager.IsTextFieldFocused())
        {
            return;
        }

        // The first launch warning has to be answered, so back does nothing while it is open.
        if (ModWarningUI.IsOpen)
        {
            return;
        }

        // Back closes an open enable prompt or refusal and leaves the panel itself open.
        if (ModEnablePromptUI.IsOpen || ModRefusalUI.IsOpen)
        {
            ModEnablePromptUI.Close();
            ModRefusalUI.Close();
            return;
        }

        ConfirmPanelUIManager confirm = MainMenuUIController.Instance != null ? MainMenuUIController.Instance.confirmPanelUIManager : null;
        // An open confirm panel takes the back press itself.
        if (confirm != null && confirm.panel != null && confirm.panel.activeInHierarchy)
        {
            return;
        }

        // Later-opened, topmost custom UI (dialogs, confirm panel) gets the keypress via CustomUIManager instead
        if (CustomUIManager.Instance != null && CustomUIManager.Instance.HasEscapeTarget())
        {
            return;
        }

        if (MainMenuUIController.Instance != null)
        {
            MainMenuUIController.Instance.CloseModPanel();
        }
        else
        {
            ClosePanel();
        }
    }

    // Builds the whole screen into the editor-placed content container. Runs again only when the handle is gone; the
    // handle and scroll references are reused by `PopulateLayoutList()` on every reopen

    void EnsureBuilt()
    {
        if (handle != null && handle.IsAlive)
        {
            return;
        }

        CustomUIManager manager = CustomUIManager.Instance;
        if (content == null || manager == null)
        {
            UnityEngine.Debug.LogError("[ModUI] ModUIManager needs a content container and a CustomUIManager in the scene");
            return;
        }

        RectTransform contentRT = content.transform as RectTransform;
        CustomUIBuilder.ClearContainer(contentRT);
        CustomUIBuilder b = manager.BuildInto(contentRT, true, "mod_ui");

        // Width of the content container; the fallback only covers it reading 0 before it has a size
        float contentWidth = contentRT.rect.width > 0f ? contentRT.rect.width : FALLBACK_CONTENT_WIDTH;
        // With the fallback width the detail pane gets 1464 - (388 * 2 + 14) - 32 = 642. It never
        // drops under 200, however narrow the container is.
        float blockWidth = Mathf.Max(200f, contentWidth - (COLUMN_WIDTH * 2 + COLUMN_GAP) - BLOCK_GAP);

        b.BeginRow(BLOCK_GAP, TextAnchor.UpperLeft);
        {
            BuildListBlock(b, manager);
            BuildDetailBlock(b, manager, blockWidth);
        }
        b.End();

        b.AddSeparator(null, (int)LIST_PANEL_PADDING);
        b.BeginRow(12f, TextAnchor.MiddleCenter);
        {
            b.AddFlexibleSpace();
            b.AddButton(LocHelper.GetLocalizedUI("ui_mods_open_folder"), OpenModFolder, "open_folder");
            b.Last.SetFixedWidth(BOTTOM_BUTTON_WIDTH);
            b.AddButton(LocHelper.GetLocalizedUI("ui_mods_workshop"), ModWorkshop.OpenHub, "workshop");
            b.Last.SetFixedWidth(BOTTOM_BUTTON_WIDTH);
            b.AddButton(LocHelper.GetLocalizedUI("ui_mods_unsubscribe"), ConfirmUnsubscribe, "unsubscribe");
            // Stays disabled until a mod with a subscription is selected.
            b.Last.SetFixedWidth(BOTTOM_BUTTON_WIDTH).SetInteractable(false);
            b.AddButton(LocHelper.GetLocalizedUI("ui_mods_autosort"), ConfirmAutoSort, "autosort");
            b.Last.SetFixedWidth(BOTTOM_BUTTON_WIDTH);
            b.AddFlexibleSpace();
        }
        b.End();

        b.BeginRow(0f, TextAnchor.MiddleCenter);
        {
            b.AddFlexibleSpace();
            b.AddWarning(LocHelper.GetLocalizedUI("ui_mods_restart_note"), "restart_note");
            b.AddFlexibleSpace();
        }
        b.End();

        b.BeginRow(0f, TextAnchor.MiddleCenter);
        {
            b.AddFlexibleSpace();
            b.AddLabel("", "downloads_note");
            b.AddFlexibleSpace();
        }
        b.End();

        b.BeginRow(0f, TextAnchor.MiddleCenter);
        {
            b.AddFlexibleSpace();
            b.AddLabel("", "trust_note");
            b.AddFlexibleSpace();
        }
        b.End();

        handle = b.Handle;
        // Notes refreshed before this point returned early, since the handle was still null.
        RefreshNotes();

        // Starts with the detail pane cleared and the preview and dependency header hidden.
        ShowMod(null);
    }

    // Left block: a fixed width column holding the two mod columns side by side, with the search bar below them

    private void BuildListBlock(CustomUIBuilder b, CustomUIManager manager)
    {
        b.BeginColumn(8f, TextAnchor.UpperLeft);
        {
            SetFixedWidth(b.CurrentContainer, COLUMN_WIDTH * 2 + COLUMN_GAP, 1f);

            // Column headers above the lists
            b.BeginRow(COLUMN_GAP, TextAnchor.UpperLeft);
            {
                b.BeginColumn(4f, TextAnchor.UpperLeft);
                {
                    SetFixedWidth(b.CurrentContainer, COLUMN_WIDTH, -1);
                    b.AddLabel(LocHelper.GetLocalizedUI("ui_mods_inactive"), "header_inactive");
                }
                b.End();
                b.BeginColumn(4f, TextAnchor.UpperLeft);
                {
                    SetFixedWidth(b.CurrentContainer, COLUMN_WIDTH, -1);
                    b.AddLabel(LocHelper.GetLocalizedUI("ui_mods_active"), "header_active");
                }
                b.End();
            }
            b.End();

            b.BeginRow(COLUMN_GAP, TextAnchor.UpperLeft);
            {
                inactiveModLayoutObject = BuildListColumn(b, out inactiveScroll);
                activeModLayoutObject = BuildListColumn(b, out activeScroll);
            }
            b.End();

            // Search bar: a row with a magnifier icon at its left edge
            b.BeginRow(0f, TextAnchor.MiddleLeft);
            {
                b.AddImage(manager.spriteMagnifier, SEARCH_ICON_SIZE, SEARCH_ICON_SIZE, null);
                b.AddInput(LocHelper.GetLocalizedUI("ui_mods_search_placeholder"), "", null, "search", ApplyFilter);
                b.Last.SetPreferredSize(-1, SEARCH_ICON_SIZE);
            }
            b.End();
        }
        b.End();
    }

    static GameObject BuildListColumn(CustomUIBuilder b, out ScrollRect scroll)
    {
        RectTransform layoutParent;
        b.BeginColumn(4f, TextAnchor.UpperLeft);
        {
            SetFixedWidth(b.CurrentContainer, COLUMN_WIDTH, 1);
            b.BeginPanel(-1f, -1f, TextAnchor.UpperLeft, LIST_PANEL_PADDING, 0f, null);
            {
                SetFlexible(b.CurrentContainer, 1f, 1f);
                b.BeginScrollFlexible(0f);
                layoutParent = b.CurrentContainer;
                // The scroll view sits above the content container, so it is found by searching
                // upward. Rows are parented to the content container itself.
                scroll = layoutParent.GetComponentInParent<ScrollRect>();
                StyleScrollbar(scroll);
                b.End();
            }
            b.End();
        }
        b.End();
        return layoutParent.gameObject;
    }

    // Right block: preview at the top, then the name, the info lines with the selected mod's buttons at their right, and
    // a scroll view with the dependency list and the description
    private void BuildDetailBlock(CustomUIBuilder b, CustomUIManager manager, float blockWidth)
    {
        b.BeginColumn(8f, TextAnchor.UpperLeft);
        {
            SetFixedWidth(b.CurrentContainer, blockWidth, 1f);

            // Preview image at the top, at most 16:9 of the pane's width in height
            previewImageWidth = blockWidth - PREVIEW_PADDING * 2;
            // For a 642 wide pane, round(642 * 9 / 16) = 361. Minus the 8 px frame on both sides
            // that leaves 345 for the image, and 642 - 16 = 626 for its width.
            previewMaxImageHeight = Mathf.Round(blockWidth * 9f / 16f) - PREVIEW_PADDING * 2;
            b.BeginPanel(-1f, previewMaxImageHeight + PREVIEW_PADDING * 2, TextAnchor.MiddleCenter, PREVIEW_PADDING, 0f, "preview_panel");
            {
                b.AddImage((Sprite)null, -1, previewMaxImageHeight, "preview");
                b.Last.SetFlexible(1f, -1);
                if (b.Last.image != null)
                {
                    b.Last.image.preserveAspect = true;
                }
            }
            b.End();

            b.AddHeader("", "detail_name");

            // Author, mod version, supported game versions, the local override note, capabilities and trust state
            b.BeginRow(8f, TextAnchor.MiddleLeft);
            {
                b.BeginColumn(2f, TextAnchor.UpperLeft);
                {
                    b.AddLabel("", "detail_author");
                    b.AddLabel("", "detail_version");
                    b.AddLabel("", "detail_game_versions");
                    b.AddLabel("", "detail_override");
                    b.AddLabel("", "detail_capabilities");
                    b.AddLabel("", "detail_trust");
                    b.AddButton("", ToggleDeveloperMode, "devmode");
                    b.Last.SetFixedWidth(BOTTOM_BUTTON_WIDTH);
                }
                b.End();
                b.AddFlexibleSpace();
                b.AddButton(LocHelper.GetLocalizedUIOrDefault("ui_mods_review", "Review and enable"), ReviewSelectedMod, "review");
                b.AddButton(LocHelper.GetLocalizedUI("ui_mods_activate"), ToggleSelectedMod, "activate");
                b.AddIconButton(manager.spriteSetting, GEAR_BUTTON_SIZE, OpenSelectedModSettings, manager.spriteSettingHL, "settings");
                b.AddIconButton(manager.spriteSteam, GEAR_BUTTON_SIZE, OpenSelectedModPage, null, "workshop_page");
            }
            b.End();

            // Dependency states under the buttons, in a scroll view so every row stays reachable
            b.BeginScrollFlexible(0f);
            {
                StyleScrollbar(b.CurrentContainer.GetComponentInParent<ScrollRect>());
                b.BeginPanel(-1f, DEPENDENCY_HEADER_HEIGHT, TextAnchor.MiddleCenter, 4f, 0f, "dependencies_header");
                {
                    if (b.Last.image != null)
                    {
                        b.Last.image.sprite = null;
                        b.Last.image.type = Image.Type.Simple;
                        b.Last.image.color = DEPENDENCY_HEADER_COLOR;
                    }
                    b.AddLabel(LocHelper.GetLocalizedUI("ui_mods_dependencies"), null);
                    b.Last.SetTextColor(DEPENDENCY_HEADER_TEXT_COLOR);
                }
                b.End();
                b.BeginColumn(2f, TextAnchor.UpperLeft);
                {
                    dependenciesContainer = b.CurrentContainer;
                }
                b.End();

                // Description full width at the bottom of the pane
                b.AddSpace(8f);
                b.AddLabel("", "detail_description");
            }
            b.End();
        }
        b.End();
    }

    // The vertical list scrollbar: a thin filled track behind a plain handle, with a margin from the list's edge
    static void StyleScrollbar(ScrollRect scroll)
    {
        if (scroll == null || scroll.verticalScrollbar == null)
        {
            return;
        }

        Scrollbar scrollbar = scroll.verticalScrollbar;
        RectTransform scrollbarRect = scrollbar.transform as RectTransform;

        scrollbarRect.sizeDelta = new Vector2(SCROLLBAR_HANDLE_WIDTH, scrollbarRect.sizeDelta.y);
        scrollbarRect.anchoredPosition = new Vector2(-SCROLLBAR_TRACK_WIDTH - 1f, scrollbarRect.anchoredPosition.y); // 5 px margin from the right edge

        Image scrollbarImage = scrollbar.GetComponent<Image>();
        if (scrollbarImage != null)
        {
            // The bar's own background is hidden; the thin track replaces it.
            scrollbarImage.enabled = false;
        }

        // Each call adds another track object, so it runs once per scroll view, when the screen is
        // built.
        GameObject track = new GameObject("track", typeof(RectTransform));
        RectTransform trackRect = (RectTransform)track.transform;
        trackRect.SetParent(scrollbar.transform, false);
        trackRect.SetAsFirstSibling(); // behind the handle
        trackRect.anchorMin = new Vector2(0.5f, 0f);
        trackRect.anchorMax = new Vector2(0.5f, 1f);
        trackRect.sizeDelta = new Vector2(SCROLLBAR_TRACK_WIDTH, 0f);
        trackRect.anchoredPosition = Vector2.zero;

        Image trackImage = track.AddComponent<Image>();
        trackImage.sprite = null;
        trackImage.color = SCROLLBAR_COLOR;
        trackImage.raycastTarget = false;

        if (scrollbar.handleRect != null)
        {
            Image handleImage = scrollbar.handleRect.GetComponent<Image>();
            if (handleImage != null)
            {
                handleImage.sprite = null;
                handleImage.type = Image.Type.Simple;
                handleImage.color = SCROLLBAR_COLOR;
            }
        }
    }

    // LayoutElement helpers

    private static void SetFixedWidth(RectTransform rect, float width, float flexibleHeight = -1)
    {
        LayoutElement le = rect.GetComponent<LayoutElement>();
        if (le == null)
        {
            le = rect.gameObject.AddComponent<LayoutElement>();
        }

        le.minWidth = width;
        le.preferredWidth = width;
        // Zero flexible width keeps the layout from widening the element past its fixed width.
        le.flexibleWidth = 0f;

        // A negative value leaves flexibleHeight as it is; the header columns pass -1 for that.
        if (flexibleHeight >= 0f)
        {
            le.flexibleHeight = flexibleHeight;
        }
    }

    private static void SetFlexible(RectTransform rect, float width, float height)
    {
        LayoutElement le = rect.GetComponent<LayoutElement>();
        if (le == null)
        {
            le = rect.gameObject.AddComponent<LayoutElement>();
        }

        le.flexibleWidth = width;
        le.flexibleHeight = height;
    }

    // Rebuilds both column lists from `ModLoader.Mods`, keeping the player's active order, then reapplies the search filter

    public void PopulateLayoutList()
    {
        if (activeModLayoutObject == null || inactiveModLayoutObject == null)
        {
            return;
        }

        for (int i = activeModLayoutObject.transform.childCount - 1; i >= 0; i--)
        {
            // Destroy takes effect at the end of the frame, so the old rows stay children beside
            // the new ones until then.
            Destroy(activeModLayoutObject.transform.GetChild(i).gameObject);
        }

        for (int i = inactiveModLayoutObject.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(inactiveModLayoutObject.transform.GetChild(i).gameObject);
        }

        rows.Clear();

        // ModLoader.Mods is already in the player's active order, so relative order within a column is preserved
        foreach (LoadedMod mod in ModLoader.Mods)
        {
            GameObject target = IsActive(mod) ? activeModLayoutObject : inactiveModLayoutObject;
            rows.Add(CreateRow(mod, target.transform));
        }

        RefreshRowIssues();

        ApplyFilterToRows();
        // Any previous selection may point at a destroyed row, so it is cleared.
        SelectMod(null);
    }

    private Row CreateRow(LoadedMod mod, Transform parent)
    {
        CustomUIManager manager = CustomUIManager.Instance;

        GameObject go = Instantiate(modElementPrefab, parent);

        // Rows stretch to their column's width instead of keeping a fixed prefab width
        LayoutElement le = go.GetComponent<LayoutElement>();
        if (le == null)
        {
            le = go.AddComponent<LayoutElement>();
        }

        le.minHeight = ROW_HEIGHT;
        le.preferredHeight = ROW_HEIGHT;
        le.flexibleWidth = 1f;

        // Source icon, name and warning icon side by side, left anchored with a fixed padding
        HorizontalLayoutGroup hlg = go.GetComponent<HorizontalLayoutGroup>();
        if (hlg == null)
        {
            hlg = go.AddComponent<HorizontalLayoutGroup>();
        }
        hlg.padding = new RectOffset(8, 8, 0, 0);
        hlg.spacing = 8f;
        hlg.childAlignment = TextAnchor.MiddleLeft;
        hlg.childControlWidth = true;
        hlg.childControlHeight = true;
        hlg.childForceExpandWidth = false;
        hlg.childForceExpandHeight = false;

        // The prefab must carry a ModElement; Init is called on it without a null check.
        ModElement element = go.GetComponent<ModElement>();
        element.Init(mod.Manifest.ID, mod.Manifest.Name);

        // Source icon (Workshop or local folder) at the row's left edge
        Image sourceIcon = CreateIcon("source_icon", go.transform, IsWorkshopMod(mod) ? manager.spriteSteam : manager.spriteFile, false);
        // Index 0 puts the icon before the prefab's own children, at the row's left edge.
        sourceIcon.transform.SetSiblingIndex(0);

        if (element.modNameTMP != null)
        {
            LayoutElement nameLE = element.modNameTMP.GetComponent<LayoutElement>();
            if (nameLE == null)
            {
                nameLE = element.modNameTMP.gameObject.AddComponent<LayoutElement>();
            }
            // The name takes the space left between the two icons, and long names end in an
            // ellipsis instead of wrapping.
            nameLE.flexibleWidth = 1f;
            element.modNameTMP.enableWordWrapping = false;
            element.modNameTMP.overflowMode = TextOverflowModes.Ellipsis;
            // Pointer events pass through the name text instead of stopping on it.
            element.modNameTMP.raycastTarget = false;
        }

        // Issue icon at the row's right edge; its own tooltip explains why
        Image icon = CreateIcon("warning_icon", go.transform, manager.spriteWarning, true);
        ModRowHoverTooltip tooltip = icon.gameObject.AddComponent<ModRowHoverTooltip>();

        return new Row { mod = mod, element = element, warningIcon = icon.gameObject, warningTooltip = tooltip };
    }

    private static Image CreateIcon(string name, Transform parent, Sprite sprite, bool raycast)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);

        Image image = go.AddComponent<Image>();
        image.sprite = sprite;
        image.preserveAspect = true;
        image.raycastTarget = raycast;

        LayoutElement le = go.AddComponent<LayoutElement>();
        le.minWidth = ROW_ICON_SIZE;
        le.minHeight = ROW_ICON_SIZE;
        le.preferredWidth = ROW_ICON_SIZE;
        le.preferredHeight = ROW_ICON_SIZE;
        return image;
    }

    // Small shared helpers

    // Whether the mod was loaded from the Workshop
    static bool IsWorkshopMod(LoadedMod mod)
    {
        return mod != null && mod.Source == ModSource.Workshop;
    }

    // The item this mod is subscribed as: its own for a workshop copy, the shadowed one for a local copy standing on one, zero for neither
    static ulong SubscriptionId(LoadedMod mod)
    {
        return mod == null ? 0ul : (IsWorkshopMod(mod) ? mod.WorkshopId : mod.ShadowedWorkshopId);
    }

    static bool IsActive(LoadedMod mod)
    {
        // False for null, which the prerequisite checks rely on for a missing mod.
        return mod != null && ModLoader.IsModEnabled(mod.Manifest.ID);
    }

    // One issue line for a mod row whose folder could not be read as a mod

    static string LoadErrorLine(LoadedMod mod)
    {
        return LocHelper.GetLocalizedUI("ui_mods_issue_load_failed", ModLoader.GetModLabel(mod.Manifest), mod.LoadError);
    }

    // Warning icon and tooltip on every row that has an issue

    private void RefreshRowIssues()
    {
        foreach (Row row in rows)
        {
            if (row.element == null)
            {
                continue;
            }

            string issue = GetModIssue(row.mod);
            // A null issue hides the icon and clears the tooltip text.
            row.warningIcon.SetActive(issue != null);
            row.warningTooltip.text = issue;
        }
    }

    private Row FindRow(string modID)
    {
        return rows.Find(r => r.mod.Manifest.ID == modID);
    }

    // Search

    private void ApplyFilter(string text)
    {
        // A null text is treated as no filter.
        filter = text ?? "";
        ApplyFilterToRows();

        // Both columns jump to their top so the first match is visible
        ScrollToTop(inactiveScroll);
        ScrollToTop(activeScroll);
    }

    private void ApplyFilterToRows()
    {
        foreach (Row row in rows)
        {
            if (row.element != null)
            {
                row.element.gameObject.SetActive(Matches(row.element));
            }
        }
    }

    private bool Matches(ModElement element)
    {
        if (!IsFiltering)
        {
            return true;
        }

        // Matches the display name and the mod ID, case insensitively
        return Contains(element.ModName, filter) || Contains(element.ModID, filter);
    }

    private static bool Contains(string haystack, string needle)
    {
        // A null or empty haystack never matches; an empty filter never gets here, since Matches
        // returns first.
        return !string.IsNullOrEmpty(haystack) && haystack.IndexOf(needle, System.StringComparison.OrdinalIgnoreCase) >= 0;
    }

    private static void ScrollToTop(ScrollRect scroll)
    {
        if (scroll != null)
        {
            scroll.verticalNormalizedPosition = 1f;
        }
    }

    // Selection (single click) & activation (double click), called from ModElement

    public bool IsFiltering => !string.IsNullOrEmpty(filter);

    public void OnModElementClicked(string modID, ModElement element)
    {
        // Just selects; activation is double click only
        SelectMod(modID);
    }

    public void OnModElementDoubleClicked(string modID, ModElement element)
    {
        // Double clicking a mod selects it and toggles its activation
        SelectMod(modID);
        ToggleSelectedMod();
    }

    private void SelectMod(string modID)
    {
        selectedModID = modID;
        ShowMod(modID != null ? ModLoader.Mods.Find(m => m.Manifest.ID == modID) : null);
    }

    // Detail pane: preview image (hidden when there is none), name, info lines and buttons of the selected mod, and its
    // dependency list; with no mod selected everything is cleared

    private void ShowMod(LoadedMod mod)
    {
        if (handle == null)
        {
            return;
        }

        CustomUIManager manager = CustomUIManager.Instance;

        ApplyPreview(mod);

        if (mod == null)
        {
            // Every element the mod branch below sets is reset here, so nothing of the previous
            // mod stays visible.
            ScriptFontSwap.Apply(handle.Get("detail_name")?.text, "");
            handle.Get("detail_author")?.SetText("");
            handle.Get("detail_version")?.SetText("");
            handle.Get("detail_game_versions")?.SetText("");
            ScriptFontSwap.Apply(handle.Get("detail_description")?.text, "");
            handle.Get("activate")?.SetText(LocHelper.GetLocalizedUI("ui_mods_activate")).SetInteractable(false);
            handle.Get("settings")?.SetInteractable(false);
            handle.Get("detail_override")?.SetVisible(false);
            handle.Get("detail_capabilities")?.SetVisible(false);
            handle.Get("detail_trust")?.SetVisible(false);
            handle.Get("devmode")?.SetVisible(false);
            handle.Get("review")?.SetVisible(false);
            handle.Get("workshop_page")?.SetVisible(false);
            handle.Get("unsubscribe")?.SetInteractable(false);
            SetDependenciesVisible(false);
            CustomUIBuilder.ClearContainer(dependenciesContainer);
            return;
        }

        ModManifest manifest = mod.Manifest;

        CustomUIElement nameElement = handle.Get("detail_name");
        if (nameElement != null)
        {
            ScriptFontSwap.Apply(nameElement.text, manifest.Name);
            nameElement.SetTextColor(Color.white);
        }

        handle.Get("detail_author")?.SetText(InfoLine("ui_mods_author", manifest.Author));
        handle.Get("detail_version")?.SetText(InfoLine("ui_mods_mod_version", manifest.ModVersion));
        handle.Get("detail_game_versions")?.SetText(InfoLine("ui_mods_game_versions", FormatGameVersions(manifest)));
        ScriptFontSwap.Apply(handle.Get("detail_description")?.text, manifest.Description);

        handle.Get("activate")?.SetText(LocHelper.GetLocalizedUI(IsActive(mod) ? "ui_mods_deactivate" : "ui_mods_activate")).SetInteractable(true);
        handle.Get("settings")?.SetInteractable(ModHasSettings(manifest.ID));
        bool overridesWorkshop = !IsWorkshopMod(mod) && mod.ShadowedWorkshopId != 0;
        handle.Get("detail_override")?.SetText(overridesWorkshop ? "<color=" + COLOR_LABEL + ">" + LocHelper.GetLocalizedUI("ui_mods_local_override") + "</color>" : "");
        handle.Get("detail_override")?.SetVisible(overridesWorkshop);
        // Must come after the activate line above: ShowTrust may replace that button's label with
        // Blocked and disable it.
        ShowTrust(mod);
        handle.Get("workshop_page")?.SetVisible(SubscriptionId(mod) != 0);
        handle.Get("unsubscribe")?.SetInteractable(SubscriptionId(mod) != 0 && ModWorkshop.IsAvailable);

        // Dependencies, one row each with their source and whether they are active and loaded
        CustomUIBuilder.ClearContainer(dependenciesContainer);
        SetDependenciesVisible(manifest.Prerequisites.Count > 0);
        CustomUIBuilder builder = new CustomUIBuilder(manager, handle, dependenciesContainer);
        foreach (string prerequisiteID in manifest.Prerequisites)
        {
            LoadedMod prereq = ModLoader.Mods.Find(m => m.Manifest.ID == prerequisiteID);
            // IsActive is false for a missing prerequisite, so LoadError is only read when the
            // prerequisite exists.
            bool ok = IsActive(prereq) && prereq.LoadError == null;

            builder.BeginRow(8f, TextAnchor.MiddleLeft);
            {
                builder.AddImage(prereq != null && IsWorkshopMod(prereq) ? manager.spriteSteam : manager.spriteFile, ROW_ICON_SIZE, ROW_ICON_SIZE, null);
                builder.AddLabel("", null);
                ScriptFontSwap.Apply(builder.Last?.text, prereq != null ? prereq.Manifest.Name : prerequisiteID);
                builder.AddFlexibleSpace();
                builder.AddImage(ok ? manager.spriteGreenCheck : manager.spriteRedXMark, ROW_ICON_SIZE, ROW_ICON_SIZE, null);
            }
            builder.End();
        }
    }

    // One label of the detail pane's key and value table: the key in the label color, the value in the brighter one

    static string InfoLine(string key, string value)
    {
        // The localized text holds the placeholder. The value is inserted already wrapped in its
        // own color, so it shows brighter inside the label color.
        return "<color=" + COLOR_LABEL + ">" + LocHelper.GetLocalizedUI(key, "<color=" + COLOR_VALUE + ">" + value + "</color>") + "</color>";
    }

    static string InfoLineOrDefault(string key, string english, string value)
    {
        return "<color=" + COLOR_LABEL + ">" + LocHelper.GetLocalizedUIOrDefault(key, english, "<color=" + COLOR_VALUE + ">" + value + "</color>") + "</color>";
    }

    // Capabilities of the selected mod and the trust state of its folder, with the actions that apply: review and enable
    // for an active mod that has not been approved or has changed, developer mode for a local folder, and a disabled
    // button for an inactive mod that is blocked or stopped

    void ShowTrust(LoadedMod mod)
    {
        ModManifest manifest = mod.Manifest;

        string capabilities = manifest.Capabilities.Count > 0
            ? string.Join(", ", ModCapability.Order(manifest.Capabilities).Select(ModCapability.DisplayName))
            : LocHelper.GetLocalizedUIOrDefault("ui_mods_capabilities_none", "none");
        handle.Get("detail_capabilities")?.SetText(InfoLineOrDefault("ui_mods_capabilities", "Capabilities: {0}", capabilities)).SetVisible(true);

        string trustLine = TrustLine(mod);
        handle.Get("detail_trust")?.SetText(trustLine != null ? ("<color=" + COLOR_LABEL + ">" + trustLine + "</color>") : "").SetVisible(trustLine != null);

        // Review is offered only for an active mod whose approval is missing or outdated. An
        // inactive one goes through Activate, which runs the same enable check.
        bool review = IsActive(mod) && (mod.TrustState == ModTrustState.Unknown || mod.TrustState == ModTrustState.Changed);
        handle.Get("review")?.SetVisible(review);

        // A blocked or stopped mod cannot be switched on here. An active one keeps its Deactivate
        // button so it can still be switched off.
        if ((mod.TrustState == ModTrustState.Blocked || mod.TrustState == ModTrustState.Stopped) && !IsActive(mod))
        {
            handle.Get("activate")?.SetText(LocHelper.GetLocalizedUIOrDefault("ui_mods_blocked", "Blocked")).SetInteractable(false);
        }

        // Developer mode is offered only for a local mod whose trust record is local too
        ModTrustRecord record = ModTrust.Get(manifest.ID);
        // The record stores its source as text, so it is compared with the enum's name.
        bool local = mod.Source == ModSource.Local && record != null && record.source == ModSource.Local.ToString();
        handle.Get("devmode")?.SetVisible(local);
        if (local)
        {
            handle.Get("devmode")?.SetText(record.developerMode
                ? LocHelper.GetLocalizedUIOrDefault("ui_mods_devmode_on", "Developer mode: on")
                : LocHelper.GetLocalizedUIOrDefault("ui_mods_devmode_off", "Developer mode: off"));
        }
    }

    // What the player can check about this mod's trust state in plain words

    static string TrustLine(LoadedMod mod)
    {
        ModTrustRecord record = ModTrust.Get(mod.Manifest.ID);
        switch (mod.TrustState)
        {
            case ModTrustState.Unknown:
            case ModTrustState.Changed:
            case ModTrustState.Blocked:
            case ModTrustState.Paused:
            case ModTrustState.Stopped:
                return TrustIssue(mod);
            case ModTrustState.Updated:
                return LocHelper.GetLocalizedUIOrDefault("ui_mods_trust_updated", "Updated {0} with no new capabilities. Approved {1}.",
                    FormatDate(record?.UpdatedAtUtc), FormatDate(record?.ApprovedAtUtc));
            case ModTrustState.DeveloperMode:
                return LocHelper.GetLocalizedUIOrDefault("ui_mods_trust_devmode", "Developer mode: every change of this folder is trusted.");
            default:
                // A Verified verdict outranks a local approval. With neither, null hides the trust
                // line.
                if (mod.ListVerdict == ModListVerdict.Verified)
                {
                    return LocHelper.GetLocalizedUIOrDefault("ui_mods_trust_verified", "Verified by the developers.");
                }
                return record != null
                    ? LocHelper.GetLocalizedUIOrDefault("ui_mods_trust_approved", "Approved on this computer {0}.", FormatDate(record.ApprovedAtUtc))
                    : null;
        }
    }

    internal static string FormatDate(System.DateTime? utc)
    {
        // A missing date prints "-". "d" is the short date pattern of the current culture.
        return utc.HasValue ? utc.Value.ToLocalTime().ToString("d") : "-";
    }

    // Why the selected mod will not load, in plain words, so the player is not left to read the log

    static string TrustIssue(LoadedMod mod)
    {
        // Null for every state not listed, which GetModIssue takes as no trust issue.
        switch (mod.TrustState)
        {
            case ModTrustState.Blocked:
                return LocHelper.GetLocalizedUIOrDefault("ui_mods_trust_blocked", "Blocked by the developers: {0}", mod.TrustNote ?? "");
            case ModTrustState.Stopped:
                return LocHelper.GetLocalizedUIOrDefault("ui_mods_trust_stopped",
                    "Stopped and deactivated by the game: {0}. Delete or unsubscribe this mod, and change your Steam password if it ran on this computer.", mod.TrustNote ?? "");
            case ModTrustState.Paused:
                return LocHelper.GetLocalizedUIOrDefault("ui_mods_trust_paused", "Not loaded: mod loading is paused by the developers.");
            case ModTrustState.Unknown:
                return LocHelper.GetLocalizedUIOrDefault("ui_mods_trust_unknown", "Not loaded: not yet approved on this computer. Use Review and enable to load it.");
            case ModTrustState.Changed:
                return LocHelper.GetLocalizedUIOrDefault("ui_mods_trust_changed", "Not loaded: changed since you approved it ({0}). Use Review and enable to approve it again.", mod.TrustNote ?? "");
            default:
                return null;
        }
    }

    // Enabling a mod is decided by `ModLoader.CheckEnable`; the dialogs below are the only UI in that loop

    void BeginEnable(LoadedMod mod, System.Action onApproved)
    {
        ModEnableCheck check = ModLoader.CheckEnable(mod);
        ConfirmPanelUIManager confirm = MainMenuUIController.Instance != null ? MainMenuUIController.Instance.confirmPanelUIManager : null;
        string modLabel = ModLoader.GetModLabel(mod.Manifest);
        // onApproved runs only after ApproveAndEnable, so callers redraw a mod that is already
        // enabled.
        System.Action approveAndEnable = () => { ModLoader.ApproveAndEnable(mod, check); onApproved?.Invoke(); };

        // A refusal never enables the mod. The refusal dialog is tried first, then the confirm
        // panel with the bare message, and only without either is it logged.
        if (check.Refusal != null)
        {
            if (!ModRefusalUI.Show(DialogRoot(), modLabel, check.Refusal, ModRefusalUI.BuildLog(check)))
            {
                if (confirm != null)
                {
                    confirm.OpenPanel(check.Refusal, null, null, true);
                }
                else
                {
                    UnityEngine.Debug.LogWarning("[ModUI] " + check.Refusal);
                }
            }
            RefreshRowIssues();
            ShowMod(mod);
            return;
        }

        if (check.NeedsPrompt)
        {
            // Zero stands for no Workshop item, for a local mod.
            ulong workshopId = IsWorkshopMod(mod) ? mod.WorkshopId : 0;
            // Show returns false when it could not open, and the confirm panel asks instead. When
            // it does open, enabling waits for the player's answer.
            if (ModEnablePromptUI.Show(DialogRoot(), modLabel, check.PromptCapabilities, workshopId, approveAndEnable))
            {
                return;
            }

            if (confirm == null)
            {
                // Nowhere to ask, so the mod is not approved
                UnityEngine.Debug.LogWarning("[ModUI] Cannot enable '" + mod.Manifest.ID + "': it declares capabilities and there is no dialog to ask the player.");
            }
            else
            {
                confirm.OpenPanel(EnablePromptText(modLabel, check.PromptCapabilities), approveAndEnable, null, false);
            }
            return;
        }

        // No prompt needed
        approveAndEnable();
    }

    // Dialogs open on the root canvas above the panel

    Transform DialogRoot()
    {
        Canvas root = panel != null ? panel.GetComponentInParent<Canvas>() : null;
        // Null when the panel has no canvas above it; the dialogs are then given null.
        return root != null ? root.rootCanvas.transform : null;
    }

    public static string EnablePromptText(string modLabel, IEnumerable<string> capabilities)
    {
        return LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_prompt",
            "{0} asks for these capabilities:\n{1}\n\nA mod with these capabilities can do anything on this computer that you can. Only enable mods from authors you trust. Enable it?",
            modLabel, ModEnablePromptUI.FormatCapabilities(capabilities));
    }

    private void MoveRow(Row row, bool active)
    {
        if (row == null || row.element == null)
        {
            return;
        }

        GameObject target = active ? activeModLayoutObject : inactiveModLayoutObject;
        // Re-parenting appends the row as the last child, so a freshly enabled mod shows at the
        // bottom of the active column.
        row.element.transform.SetParent(target.transform, false);

        // The notes, the row issues and the detail pane all depend on which mods are active
        RefreshNotes();
        RefreshRowIssues();
        ShowMod(row.mod);
    }

    private void ReviewSelectedMod()
    {
        LoadedMod mod = selectedModID != null ? ModLoader.Mods.Find(m => m.Manifest.ID == selectedModID) : null;
        if (mod == null)
        {
            return;
        }

        BeginEnable(mod, () =>
        {
            RefreshNotes();
            RefreshRowIssues();
            ShowMod(mod);
        });
    }

    // Flips developer mode for the selected local mod

    private void ToggleDeveloperMode()
    {
        LoadedMod mod = selectedModID != null ? ModLoader.Mods.Find(m => m.Manifest.ID == selectedModID) : null;
        ModTrustRecord record = mod != null ? ModTrust.Get(mod.Manifest.ID) : null;
        if (record == null)
        {
            return;
        }

        ModLoader.SetDeveloperMode(mod, !record.developerMode);
        ShowMod(mod);
    }

    private void OnTrustListChanged()
    {
        RefreshNotes();
        RefreshRowIssues();
        if (selectedModID != null)
        {
            ShowMod(ModLoader.Mods.Find(m => m.Manifest.ID == selectedModID));
        }
    }

    // Shows or hides the framed "Dependencies" header and the dependency list, so a mod with no prerequisites
    // leaves neither behind

    private void SetDependenciesVisible(bool visible)
    {
        handle?.Get("dependencies_header")?.SetVisible(visible);

        if (dependenciesContainer != null)
        {
            dependenciesContainer.gameObject.SetActive(visible);
        }
    }

    // Every version the manifest claims; a claim the game version does not match is highlighted, since it is the usual reason nothing loads

    static string FormatGameVersions(ModManifest manifest)
    {
        if (manifest.GameVersions.Count == 0)
        {
            return "-";
        }

        return string.Join("  ", manifest.GameVersions.Select(v => "<color=" + (VersionMatchesGame(v) ? COLOR_OK : COLOR_BAD) + ">" + v + "</color>"));
    }

    // Whether a claimed game version covers the running one: after keeping only the leading digits and dots, they are equal
    // or one is a dot-wise prefix of the other, so a claim of 1.1 matches 1.1.4 and a claim of 1.1.4 matches 1.1

    static bool VersionMatchesGame(string version)
    {
        string claim = NormalizeVersion(version);
        string game = NormalizeVersion(Application.version);
        // An empty claim or game version never matches, so a claim without a leading digit is
        // always shown in the mismatch color.
        if (claim.Length == 0 || game.Length == 0)
        {
            return false;
        }

        // The prefix checks need the dot so that 1.1 never matches 1.10. A claim of "1.1" with
        // game "1.1.4" matches through "1.1.", while a claim of "1.1" with game "1.10" fails all
        // three checks.
        return claim == game || claim.StartsWith(game + ".") || game.StartsWith(claim + ".");
    }

    /// <summary>
    /// Keeps only the leading run of digits and dots and drops a trailing dot. "1.2.3-beta" gives
    /// "1.2.3", "1.2." gives "1.2", and anything starting with a letter, such as "v1.2", gives "".
    /// </summary>
    static string NormalizeVersion(string version) => new string((version ?? "").Trim().TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()).TrimEnd('.');

    // The gear button is enabled only for mods that registered a settings panel under their ID

    private static bool ModHasSettings(string modID)
    {
        return ModConfig.HasSettings(modID);
    }

    // Deprecated capabilities the mod declares, the last scan found, or its trust record detected

    private static List<string> DeprecatedCapabilities(LoadedMod mod)
    {
        // The set keeps a capability reported by several sources only once, and Order gives the
        // result a stable display order.
        HashSet<string> deprecated = new HashSet<string>(mod.Manifest.Capabilities.Where(ModCapability.IsDeprecated));
        if (mod.LastScan != null)
        {
            deprecated.UnionWith(mod.LastScan.DeprecatedCapabilities);
        }

        // Looks the record up when the mod carries none.
        ModTrustRecord record = mod.TrustRecord ?? ModTrust.Get(mod.Manifest.ID);
        if (record != null)
        {
            deprecated.UnionWith(record.detected.Where(ModCapability.IsDeprecated));
        }

        return ModCapability.Order(deprecated).ToList();
    }

    // Every issue of a mod, one per line: load error, trust state, unlisted DLLs, deprecated capabilities, missing
    // verification, broken prerequisites and a game version mismatch; null when there is none

    private static string GetModIssue(LoadedMod mod)
    {
        List<string> issues = new List<string>();
        if (mod.LoadError != null)
        {
            issues.Add(LoadErrorLine(mod));
        }

        string trustIssue = TrustIssue(mod);
        if (trustIssue != null)
        {
            issues.Add(trustIssue);
        }

        foreach (string dll in mod.UnlistedDlls)
        {
            issues.Add(LocHelper.GetLocalizedUIOrDefault("ui_mods_issue_unlisted_dll", "{0} is in the mod folder but not listed in its manifest and was not loaded", dll));
        }

        List<string> deprecated = DeprecatedCapabilities(mod);
        if (deprecated.Count > 0)
        {
            issues.Add(LocHelper.GetLocalizedUIOrDefault("ui_mods_issue_deprecated_capability", "Uses capabilities the next game update refuses ({0}). The mod author needs to update it.",
                string.Join(", ", deprecated.Select(ModCapability.DisplayName))));
        }

        if (!ModTrustList.WORKSHOP_VERIFIED_ONLY_CAPABILITIES && ModTrustList.NeedsVerificationFor(mod.Source, mod.Manifest.Capabilities, mod.ListVerdict).Count > 0)
        {
            issues.Add(LocHelper.GetLocalizedUIOrDefault("ui_mods_issue_needs_verification",
                "Uses files or the internet and is not verified by the developers. From the next game update such Workshop mods only load once verified; the mod author needs to request it."));
        }

        foreach (string prerequisiteID in mod.Manifest.Prerequisites)
        {
            LoadedMod prereq = ModLoader.Mods.Find(m => m.Manifest.ID == prerequisiteID);
            if (prereq == null)
            {
                issues.Add(LocHelper.GetLocalizedUI("ui_mods_issue_missing", prerequisiteID));
            }
            else if (!IsActive(prereq))
            {
                issues.Add(LocHelper.GetLocalizedUI("ui_mods_issue_inactive", prereq.Manifest.Name));
            }
            else if (prereq.LoadError != null)
            {
                issues.Add(LoadErrorLine(prereq));
            }
        }

        // A manifest with no version claims gets no warning; one appears only when claims exist
        // and none matches.
        if (mod.Manifest.GameVersions.Count > 0 && !mod.Manifest.GameVersions.Any(VersionMatchesGame))
        {
            issues.Add(LocHelper.GetLocalizedUI("ui_mods_issue_version", Application.version));
        }

        // Null hides the row's warning icon; several issues share one tooltip, one per line.
        return issues.Count > 0 ? string.Join("\n", issues) : null;
    }

    // The preview image of the selected mod at the top of the detail pane, hidden when the mod has none
    private void ApplyPreview(LoadedMod mod)
    {
        CustomUIElement previewElement = handle?.Get("preview_panel");
        if (previewElement == null)
        {
            return;
        }

        Sprite sprite = mod != null ? GetPreview(mod) : null;
        if (sprite == null)
        {
            previewElement.SetVisible(false);
            return;
        }

        // Panel height follows the image's aspect at the fixed width, capped at the maximum, plus the border
        float imageAspect = sprite.rect.width / Mathf.Max(1f, sprite.rect.height);
        // With the fallback width the image is 626 wide and at most 345 high. A 1280x720 image
        // asks for round(626 / 1.78) = 352, is capped at 345, and the panel becomes 345 + 16 =
        // 361.
        float previewHeight = Mathf.Min(Mathf.Round(previewImageWidth / imageAspect), previewMaxImageHeight);
        SetFixedHeight(previewElement.Rect, previewHeight + PREVIEW_PADDING * 2);

        handle.Get("preview")?.SetSprite(sprite).SetPreferredSize(-1, previewHeight);
        previewElement.SetVisible(true);
    }

    // Workshop mods get the item preview, others try the bundle's preview or preview.png, else none

    private Sprite GetPreview(LoadedMod mod)
    {
        string modID = mod.Manifest.ID;
        // A cached null counts as an answer too, so a mod found to have no preview is not looked
        // up again.
        if (previewCache.TryGetValue(modID, out Sprite cached))
        {
            return cached;
        }

        // The preview is part of the item's details; the image itself follows when the answer arrives
        if (IsWorkshopMod(mod) && ModWorkshop.IsAvailable)
        {
            if (ModWorkshop.TryGetPreviewUrl(mod.WorkshopId, out string url))
            {
                // Coroutines run only on an active component. The set stops a second request for
                // the same mod while one is running. Null is returned until the download fills the
                // cache.
                if (isActiveAndEnabled && previewDownloads.Add(modID))
                {
                    StartCoroutine(DownloadPreview(mod, url));
                }
                return null;
            }

            // Nothing is cached while the details are pending, so the next call after the answer
            // looks again.
            if (ModWorkshop.IsDetailsPending(mod.WorkshopId))
            {
                return null;
            }

            if (!ModWorkshop.HasDetails(mod.WorkshopId))
            {
                // Not cached: a later answer may still bring an image
                return GetLocalPreview(mod);
            }
        }

        // Reached for local mods, when the Workshop is unavailable, or when the details are known
        // but carry no preview URL. The local preview then becomes the final answer for this mod.
        Sprite preview = GetLocalPreview(mod);
        previewCache[modID] = preview;
        return preview;
    }

    // Downloads a workshop item's preview image, falling back to the bundle's one

    private IEnumerator DownloadPreview(LoadedMod mod, string url)
    {
        string id = mod.Manifest.ID;
        Sprite sprite = null;
        // The second argument asks for a non-readable texture, so its pixels are not kept for CPU
        // access.
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url, true))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(request);
                // Images of 8 pixels or less on both sides are treated like no preview
                if (texture != null && (texture.width > 8 || texture.height > 8))
                {
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("[ModUI] Could not download the Workshop preview of '" + id + "': " + request.error);
            }
        }

        // Removed before the cache is filled. A failed or too small download falls back to the
        // local preview, which may itself be null.
        previewDownloads.Remove(id);
        previewCache[id] = sprite != null ? sprite : GetLocalPreview(mod);

        // Show it right away when this mod is still the one selected
        if (selectedModID == id)
        {
            ApplyPreview(mod);
        }
    }

    // Workshop details arrived: a selected workshop mod may have a preview image now

    private void OnWorkshopDetailsUpdated()
    {
        // Skipped while the screen is inactive. Reopening clears the selection, and the preview is
        // taken again when a mod is selected.
        if (!isActiveAndEnabled || selectedModID == null)
        {
            return;
        }

        LoadedMod mod = ModLoader.Mods.Find(m => m.Manifest.ID == selectedModID);
        if (IsWorkshopMod(mod))
        {
            ApplyPreview(mod);
        }
    }

    // A canceled download must not leave the mod stuck with no preview instead of its bundle one

    private void OnDisable()
    {
        // Disabling stops running coroutines. Without this their mod IDs would stay in the set and
        // block any new download for those mods.
        previewDownloads.Clear();
    }

    // The preview from the mod itself, first the loaded sprite then `preview.png` in its folder

    private Sprite GetLocalPreview(LoadedMod mod)
    {
        string id = mod.Manifest.ID;
        if (localPreviewCache.TryGetValue(id, out Sprite cached))
        {
            return cached;
        }

        Sprite result = null;

        // Sprite named "preview" loaded with the mod
        if (mod.Sprites != null && mod.Sprites.TryGetValue("preview", out Sprite preloaded))
        {
            result = preloaded;
        }
        else if (!string.IsNullOrEmpty(mod.FolderPath))
        {
            // The folder's preview.png is read only when the mod brought no sprite named
            // "preview".
            string previewPath = Path.Combine(mod.FolderPath, "preview.png");
            if (File.Exists(previewPath))
            {
                try
                {
                    // The 2x2 size is a placeholder; LoadImage resizes the texture to the file's
                    // dimensions.
                    Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                    if (texture.LoadImage(File.ReadAllBytes(previewPath)))
                    {
                        result = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
                    }
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogWarning("[ModUI] Could not load preview for '" + id + "': " + e.Message);
                }
            }
        }

        // Failures are cached as null too, so an unreadable file is read and logged only once per
        // mod.
        localPreviewCache[id] = result;
        return result;
    }

    private static void SetFixedHeight(RectTransform rect, float height)
    {
        if (rect == null)
        {
            return;
        }

        LayoutElement le = rect.GetComponent<LayoutElement>();
        if (le == null)
        {
            le = rect.gameObject.AddComponent<LayoutElement>();
        }

        le.minHeight = height;
        le.preferredHeight = height;
    }

    // Activation / ordering

    private void ToggleSelectedMod()
    {
        if (selectedModID == null)
        {
            return;
        }

        LoadedMod mod = ModLoader.Mods.Find(m => m.Manifest.ID == selectedModID);
        Row row = FindRow(selectedModID);
        if (mod == null || row == null || row.element == null)
        {
            return;
        }

        if (IsActive(mod))
        {
            // Disabling needs no approval, so the row moves at once. Enabling moves the row only
            // when BeginEnable's approval callback runs; otherwise it stays inactive.
            ModLoader.SetModEnabled(selectedModID, false);
            MoveRow(row, false);
        }
        else
        {
            BeginEnable(mod, () => MoveRow(row, true));
        }
    }

    // Persists the order of the active column immediately
    public void OnModOrderChanged()
    {
        List<string> orderedActiveIDs = new List<string>();
        // Rows hidden by the search filter are still children, so they keep their place in the
        // saved order.
        foreach (Transform child in activeModLayoutObject.transform)
        {
            ModElement element = child.GetComponent<ModElement>();
            // Skips children that are not mod rows and mods no longer enabled. Expects the columns
            // to have been built.
            if (element != null && ModLoader.IsModEnabled(element.ModID))
            {
                orderedActiveIDs.Add(element.ModID);
            }
        }

        ModLoader.ReorderMods(orderedActiveIDs);
        RefreshNotes();
    }

    private void ConfirmAutoSort()
    {
        if (MainMenuUIController.Instance == null || MainMenuUIController.Instance.confirmPanelUIManager == null)
        {
            // No confirm panel to ask with, so just do it straightaway
            AutoSortActiveMods();
            return;
        }

        MainMenuUIController.Instance.confirmPanelUIManager.OpenPanel(LocHelper.GetLocalizedUI("ui_mods_autosort_confirm"), AutoSortActiveMods, null, false);
    }

    private void AutoSortActiveMods()
    {
        // Only the ENABLED mods are sorted; inactive ones keep whatever order they have until they are activated
        List<LoadedMod> active = ModLoader.Mods.Where(IsActive).ToList();
        List<LoadedMod> sorted = new List<LoadedMod>();
        HashSet<string> done = new HashSet<string>();
        HashSet<string> visiting = new HashSet<string>();

        // Depth-first: every active prerequisite is placed before the mod that needs it, and
        // unrelated mods keep their current relative order. For example, active order C, A, B,
        // where C needs B and B needs A, becomes A, B, C.
        void Visit(LoadedMod mod)
        {
            string id = mod.Manifest.ID;
            // In a cycle the mod reached a second time is skipped, which cuts the cycle there.
            // With A needing B and B needing A, starting at A places B first, then A.
            if (done.Contains(id) || visiting.Contains(id))
            {
                // Already placed, or a dependency cycle
                return;
            }

            visiting.Add(id);

            foreach (string prerequisiteID in mod.Manifest.Prerequisites)
            {
                LoadedMod prereq = active.Find(m => m.Manifest.ID == prerequisiteID);
                // Prerequisites that are inactive or not installed are left out of the sort; they
                // appear as row issues instead.
                if (prereq != null)
                {
                    Visit(prereq);
                }
            }

            visiting.Remove(id);
            done.Add(id);
            sorted.Add(mod);
        }

        foreach (LoadedMod mod in active)
        {
            Visit(mod);
        }

        // Reorder the active column elements to match, and persist it
        for (int i = 0; i < sorted.Count; i++)
        {
            Row row = FindRow(sorted[i].Manifest.ID);
            if (row != null && row.element != null)
            {
                // Assigning indices 0, 1, 2 and so on in turn puts the sorted rows at the top of
                // the active column in sorted order.
                row.element.transform.SetSiblingIndex(i);
            }
        }

        ModLoader.ReorderMods(sorted.Select(m => m.Manifest.ID).ToList());
        RefreshNotes();
    }

    // Opens the settings window the mod registered under its mod ID; mods that published no panel are offered no settings

    private void OpenSelectedModSettings()
    {
        if (selectedModID == null || !ModHasSettings(selectedModID))
        {
            return;
        }

        LoadedMod mod = ModLoader.Mods.Find(m => m.Manifest.ID == selectedModID);
        if (mod != null)
        {
            ModConfigWindow.Open(mod);
        }
    }

    private void OpenSelectedModPage()
    {
        // For a local override this opens the page of the shadowed Workshop item.
        ulong id = SubscriptionId(selectedModID != null ? ModLoader.Mods.Find(m => m.Manifest.ID == selectedModID) : null);
        if (id != 0)
        {
            ModWorkshop.OpenItemPage(id);
        }
    }

    // Asks before removing the selected mod's Workshop subscription
    private void ConfirmUnsubscribe()
    {
        LoadedMod mod = selectedModID != null ? ModLoader.Mods.Find(m => m.Manifest.ID == selectedModID) : null;
        if (SubscriptionId(mod) == 0 || !ModWorkshop.IsAvailable)
        {
            return;
        }

        // A local copy standing on a Workshop item gets its own message, since only the
        // subscription goes and the local copy stays loaded.
        string message = IsWorkshopMod(mod)
            ? LocHelper.GetLocalizedUI("ui_mods_unsubscribe_confirm", ModLoader.GetModLabel(mod.Manifest))
            : LocHelper.GetLocalizedUI("ui_mods_unsubscribe_shadowed_confirm", ModLoader.GetModLabel(mod.Manifest));

        if (MainMenuUIController.Instance != null && MainMenuUIController.Instance.confirmPanelUIManager != null)
        {
            MainMenuUIController.Instance.confirmPanelUIManager.OpenPanel(message, () => UnsubscribeMod(mod), null, false);
        }
        else
        {
            UnsubscribeMod(mod);
        }
    }

    // Removing the subscription removes the item from the game too: the mod row goes away once Steam confirms it.
    // Unsubscribing a local mod's shadowed Workshop copy removes that subscription instead, the local copy stays loaded

    private void UnsubscribeMod(LoadedMod mod)
    {
        string modID = mod.Manifest.ID;

        if (!IsWorkshopMod(mod))
        {
            ModWorkshop.Unsubscribe(mod.ShadowedWorkshopId, ok =>
            {
                // The reply can arrive after this component is destroyed. Unity's overloaded ==
                // reports a destroyed object as null, and nothing is touched then. A failed
                // unsubscribe changes nothing.
                if (!ok || this == null)
                {
                    return;
                }
                // With the shadowed ID at 0 the mod reports no subscription, so ShowMod hides the
                // Workshop page button and disables Unsubscribe.
                mod.ShadowedWorkshopId = 0;
                if (selectedModID == modID)
                {
                    ShowMod(mod);
                }
            });
            return;
        }

        ModWorkshop.Unsubscribe(mod.WorkshopId, ok =>
        {
            if (!ok || this == null)
            {
                return;
            }

            // Both the row's object and its Row entry go, so FindRow, the filter and the issue
            // refresh no longer see this mod.
            ModLoader.ForgetMod(modID);
            Row gone = FindRow(modID);
            if (gone != null)
            {
                if (gone.element != null)
                {
                    Destroy(gone.element.gameObject);
                }
                rows.Remove(gone);
            }

            if (selectedModID == modID)
            {
                SelectMod(null);
            }
            RefreshRowIssues();
            RefreshNotes();
        });
    }

    // An install or update has just finished on disk; only the note changes, the player decides when to restart
    private void OnWorkshopItemInstalled(ulong publishedFileId)
    {
        RefreshNotes();
    }

    void OnDestroy()
    {
        ModWorkshop.OnItemInstalled -= OnWorkshopItemInstalled;
        ModWorkshop.OnDetailsUpdated -= OnWorkshopDetailsUpdated;
        ModWorkshop.OnDownloadsChanged -= RefreshNotes;
        ModLoader.OnTrustRefreshed -= OnTrustListChanged;

        // Only the live instance clears the static, so a destroyed duplicate leaves it in place.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    // Restart note and download count under the columns, plus one trust list note: the kill switch, an unsigned test list, or a stale list
    private void RefreshNotes()
    {
        // Workshop events can call this before the screen is built; it does nothing until then.
        if (handle == null)
        {
            return;
        }

        handle.Get("restart_note")?.SetVisible(ModLoader.RestartRequired);

        int downloads = ModWorkshop.PendingDownloads;
        CustomUIElement downloadsElement = handle.Get("downloads_note");
        downloadsElement?.SetText(downloads > 0 ? LocHelper.GetLocalizedUI("ui_mods_downloading", downloads) : "");
        downloadsElement?.SetVisible(downloads > 0);

        // At most one of these, by priority: the kill switch, an unsigned test list, the stale list
        string trustNote = null;
        if (ModTrustList.KillSwitchActive)
        {
            trustNote = LocHelper.GetLocalizedUIOrDefault("ui_mods_killswitch", "Mod loading is paused by the developers. {0}", ModTrustList.KillSwitchMessage);
        }
        else if (ModTrustList.IsUnsignedDevList)
        {
            trustNote = "Unsigned test trust list loaded (devMode, this session only)";
        }
        else if (ModTrustList.IsStale)
        {
            trustNote = LocHelper.GetLocalizedUIOrDefault("ui_mods_trust_list_stale", "The mod safety list could not be refreshed recently; newly blocked mods may not be known yet.");
        }

        CustomUIElement trust = handle.Get("trust_note");
        trust?.SetText(trustNote != null ? trustNote : "");
        trust?.SetVisible(trustNote != null);
    }

    // Opens the mods folder in the system file explorer, creating it first if needed
    [ModRestricted("process-start", "opens a folder with the shell")]
    public void OpenModFolder()
    {
        // The full path resolves a relative ModsPath against the current working directory, so the
        // log shows the real location.
        string path = Path.GetFullPath(ModLoader.ModsPath);

        try
        {
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(path);
            Process.Start(path); // the platform file explorer opens the folder
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogWarning("[ModUI] Could not open the Mods folder '" + path + "': " + e.Message);
        }
    }
}
