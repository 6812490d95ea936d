// The start: the prefab templates a scene's components point at. Each template is a GameObject kept under an inactive
// holder, so it never wakes or draws; the game Instantiates copies of it.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Prefabs
{
    /// <summary>An inactive holder for templates (under parent, so it lives as long as the owner).</summary>
    public static Transform Holder(Transform parent, string name = "Prefabs")
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(false);
        return go.transform;
    }

    static RectTransform Root(SceneContext ctx, string name, float w, float h)
    {
        var rt = Ui.Rect(ctx.prefabHolder, name, 0f, 0f, w, h);
        return rt;
    }

    /// <summary>
    /// A template for a *Prefab field: a rect with a background and a label, carrying the game component the consuming
    /// code GetComponent&lt;&gt;s (Elements), its own fields filled; a window (Windows); a bare text line (Lines).
    /// </summary>
    static readonly Dictionary<(Type owner, string field), Type> Elements = new Dictionary<(Type, string), Type>
    {
        { (typeof(PerkUIController), "perkElementPrefab"), typeof(StartingPerkElement) },
        { (typeof(AdvCalendarUIManager), "perkElementPrefab"), typeof(StartingPerkElement) },
        { (typeof(AdvCalendarUIManager), "dayElementPrefab"), typeof(CalendarDayElement) },
        { (typeof(CalendarDayElement), "eventElementPrefab"), typeof(CalendarEventElement) },
        { (typeof(LabelerUIManager), "elementPrefab"), typeof(LabelerElement) },
        { (typeof(LabelerBlueUIManager), "elementPrefab"), typeof(LabelerElement) },
        { (typeof(ReputationUIManager), "reputationPrefab"), typeof(ReputationElement) },
        { (typeof(PCUIManager), "prefab"), typeof(StoreRequestElement) },
        { (typeof(ChemFinisherUIManager), "ChemFinishElementPrefab"), typeof(ChemFinishElement) },
        { (typeof(ModUIManager), "modElementPrefab"), typeof(ModElement) },
        { (typeof(PhoneBookUIManager), "contactElementPrefab"), typeof(ContactElement) },
        { (typeof(SaveUIManager), "SaveSlotPrefab"), typeof(SaveSlotElement) },
    };

    static readonly Dictionary<(Type owner, string field), Type> Windows = new Dictionary<(Type, string), Type>
    {
        { (typeof(BargainUIManager), "panelPrefab"), typeof(BargainPanelFrame) },
        { (typeof(EndOfDayUIManager), "tabletPrefab"), typeof(EndOfDayTabletFrame) },
        { (typeof(NegociationUIManager), "tabletPrefab"), typeof(NegotiationTabletFrame) },
        { (typeof(MapUIManager), "transitPrefab"), typeof(TransitFrame) },
    };

    static readonly HashSet<(Type owner, string field)> Lines = new HashSet<(Type, string)>
    {
        (typeof(LogUIManager), "recorderElementPrefab"), (typeof(RecorderUIManager), "recorderElementPrefab"), (typeof(StartOfDayUIManager), "startOfDayTMPPrefab"),
    };

    public static GameObject ForField(Type owner, string field, SceneContext ctx)
    {
        if (ctx.prefabHolder == null) return null;
        if (Windows.TryGetValue((owner, field), out Type frame)) return Window(ctx, field, frame, 1600f, 900f);
        if (Lines.Contains((owner, field)))
        {
            var line = Root(ctx, field, 600f, 30f).gameObject.AddComponent<TextMeshProUGUI>();
            line.raycastTarget = false;
            return line.gameObject;
        }
        Elements.TryGetValue((owner, field), out Type t);
        var rt = Root(ctx, field, 300f, 40f);
        var bg = rt.gameObject.AddComponent<Image>();
        bg.raycastTarget = true;
        Ui.FillText(rt, "Label", "");
        if (t != null)
        {
            Component c = rt.gameObject.AddComponent(t);
            Wiring.Fill(c, ctx, true);
            // A row the player clicks (ModElement.OnClick) is a button on the template.
            if (c is ModElement && rt.GetComponent<Selectable>() == null) ClickCall.Add(rt.gameObject, c);
            // A request card is filled by its accept button (StoreRequestElement.OnClick), which Init disables when it can't be.
            if (c is StoreRequestElement request) ClickCall.Add(request.acceptButton.gameObject, c);
            // A row's dropdown (LabelerElement.dropdown) calls the row when its value changes.
            if (c is LabelerElement row && row.dropdown != null) ClickCall.Add(row.dropdown.gameObject, c);
        }
        return rt.gameObject;
    }

    // ---- RenderHandler's nodes ----

    public static GameObject RenderNode(SceneContext ctx)
    {
        var rt = Root(ctx, "renderNodePrefab", 0f, 0f);
        // The image starts off and takes no clicks: the game turns on what it shows (PixelWindow.Show) and what it
        // listens to (TreeNodeRender.InitEventHandler).
        var img = rt.gameObject.AddComponent<Image>();
        img.enabled = false;
        img.raycastTarget = false;
        var mask = rt.gameObject.AddComponent<RectMask2D>();
        mask.enabled = false;
        rt.gameObject.AddComponent<TreeNodeRender>();
        return rt.gameObject;
    }

    public static GameObject RenderTextNode(SceneContext ctx)
    {
        var rt = Root(ctx, "renderNodeTextPrefab", 0f, 0f);
        var t = rt.gameObject.AddComponent<TextMeshProUGUI>();
        t.raycastTarget = false;
        // Set for the pixel font's measure (UISettings.fontWidth 6, fontHeight 10): size 12 gives 6 px glyphs,
        // and a line spacing of -500/12 (hundredths of an em) brings its 15 px lines to 10.
        t.fontSize = 12f;
        t.lineSpacing = -500f / 12f;
        rt.gameObject.AddComponent<TreeNodeRender>();
        return rt.gameObject;
    }

    // ---- CustomUIManager's element and window templates ----

    /// <summary>Sets every prefab field of the CustomUIManager (game set, meta set and the generated window prefabs).</summary>
    public static void WireCustomUIManager(CustomUIManager manager, SceneContext ctx)
    {
        // The game set and the meta set of elements, each in this order.
        (GameObject, GameObject, GameObject, GameObject, GameObject, GameObject, GameObject, GameObject) Set(string set)
            => (Button(ctx, set + "button", "", true), Button(ctx, set + "closeButton", "X"), Toggle(ctx, set + "toggle"),
                Field(ctx, set + "slider", rt => Ui.MakeSlider(rt)), Field(ctx, set + "dropdown", rt => Ui.MakeDropdown(rt)),
                Field(ctx, set + "input", rt => Ui.MakeInput(rt)), ScrollView(ctx, set + "scrollView"), Label(ctx, set + "label", 20f, true));
        (manager.buttonPrefab, manager.closeButtonPrefab, manager.togglePrefab, manager.sliderPrefab, manager.dropdownPrefab,
            manager.inputFieldPrefab, manager.scrollViewPrefab, manager.labelPrefab) = Set("");
        (manager.metaButtonPrefab, manager.metaCloseButtonPrefab, manager.metaTogglePrefab, manager.metaSliderPrefab, manager.metaDropdownPrefab,
            manager.metaTextfieldPrefab, manager.metaScrollViewPrefab, manager.metaTMPElementPrefab) = Set("meta");
        manager.metaTMPHeaderPrefab = Label(ctx, "metaHeader", 28f);
        manager.metaTMPWarningPrefab = Label(ctx, "metaWarning", 20f);
        manager.metaSeparatorPrefab = Element(ctx, "metaSeparator", rt => { rt.sizeDelta = new Vector2(300f, 2f); rt.gameObject.AddComponent<Image>().raycastTarget = false; });
        manager.metaPanelPrefab = Element(ctx, "metaPanel", rt =>
        {
            rt.gameObject.AddComponent<Image>().raycastTarget = true;
            rt.gameObject.AddComponent<VerticalLayoutGroup>();
        });
        manager.imagePrefab = Element(ctx, "image", rt => rt.gameObject.AddComponent<Image>().raycastTarget = false);
        manager.progressBarPrefab = Element(ctx, "progressBar", rt =>
        {
            rt.gameObject.AddComponent<Image>().raycastTarget = false;
            var bar = rt.gameObject.AddComponent<CustomUIProgressBar>();
            var fill = Ui.Fill(rt, "fillImage").gameObject.AddComponent<Image>();
            fill.raycastTarget = false;
            bar.fillImage = fill;
            bar.label = Ui.FillText(rt, "label", "");
        });
        manager.windowPrefab = Window(ctx, "windowPrefab", null, 800f, 600f);
        manager.optionUIPrefab = Window(ctx, "optionUIPrefab", null, 1000f, 700f);
        manager.networkUIPrefab = Window(ctx, "networkUIPrefab", typeof(WildNetworkFrame), WildNetworkStyle.WINDOW_W, WildNetworkStyle.WINDOW_H);
        manager.newGameSpecializationPrefab = Window(ctx, "newGameSpecializationPrefab", typeof(NewGameSpecializationFrame), 1600f, 900f);
        manager.newGamePerksPrefab = Window(ctx, "newGamePerksPrefab", typeof(NewGamePerksFrame), 1600f, 900f);
        manager.newGameDifficultyPrefab = Window(ctx, "newGameDifficultyPrefab", typeof(NewGameDifficultyFrame), 1600f, 900f);
        manager.creditsPrefab = Window(ctx, "creditsPrefab", typeof(CreditsFrame), 1600f, 900f);
        manager.loadGamePrefab = Window(ctx, "loadGamePrefab", typeof(LoadGameFrame), 1600f, 900f);
        // The sprite fields (check marks, magnifier, ...) are left to the generic fill.
    }

    static GameObject Element(SceneContext ctx, string name, Action<RectTransform> build)
    {
        var rt = Root(ctx, name, 300f, 36f);
        build(rt);
        rt.gameObject.AddComponent<LayoutElement>();
        return rt.gameObject;
    }

    static GameObject Button(SceneContext ctx, string name, string label, bool fitLabel = false)
    {
        GameObject button = Element(ctx, name, rt => Ui.MakeButton(rt, label));
        // A laid-out button keeps its template height; a text button is as wide as its label plus padding, so one
        // placed without a fixed width (the mod manager's "activate", "review") still has a size to click.
        button.GetComponent<LayoutElement>().minHeight = 36f;
        if (fitLabel)
        {
            var fit = button.AddComponent<HorizontalLayoutGroup>();
            fit.padding = new RectOffset(12, 12, 0, 0);
            fit.childControlWidth = fit.childControlHeight = true;
            fit.childForceExpandHeight = true; // the label fills the button's height
            fit.childForceExpandWidth = false; // and takes no spare width;
            var le = button.GetComponent<LayoutElement>();
            le.preferredHeight = 36f; // the button keeps the template's height however its label wraps,
            le.flexibleHeight = 0f; // and takes no spare height in a column
        }
        return button;
    }

    /// <summary>A slider, dropdown or input field keeps its template's height in a laid-out column and a width of its own in a row.</summary>
    static GameObject Field(SceneContext ctx, string name, Action<RectTransform> build)
    {
        GameObject field = Element(ctx, name, build);
        var le = field.GetComponent<LayoutElement>();
        le.minHeight = 36f;
        le.preferredWidth = 200f;
        return field;
    }

    /// <summary>A toggle keeps at least its checkbox's size in a row (its label is a child, which a layout group doesn't measure).</summary>
    static GameObject Toggle(SceneContext ctx, string name)
    {
        GameObject toggle = Element(ctx, name, rt => Ui.MakeToggle(rt, ""));
        var le = toggle.GetComponent<LayoutElement>();
        le.minWidth = 24f;
        le.minHeight = 24f;
        return toggle;
    }

    /// <summary>A text element. A label's text may end in an info mark (the options' and the mod config's hover texts,
    /// TMPIconHover.CustomLinks): its template carries the TMPIconHover and takes raycasts, which reach the hover.</summary>
    static GameObject Label(SceneContext ctx, string name, float size, bool infoLinks = false)
    {
        return Element(ctx, name, rt =>
        {
            var t = rt.gameObject.AddComponent<TextMeshProUGUI>();
            t.fontSize = size;
            t.raycastTarget = infoLinks;
            if (infoLinks) rt.gameObject.AddComponent<TMPIconHover>();
        });
    }

    static GameObject ScrollView(SceneContext ctx, string name)
    {
        return Element(ctx, name, rt =>
        {
            rt.sizeDelta = new Vector2(600f, 400f);
            var scroll = Ui.MakeScroll(rt);
            Column(scroll.content, true);
            // The bar runs down the view's right edge at whatever size the window's layout gives the view, beside the rows.
            RectTransform track = Ui.Rect(rt, "Scrollbar", -10f, 0f, 10f, 0f);
            track.anchorMin = new Vector2(1f, 0f);
            track.anchorMax = Vector2.one;
            scroll.viewport.offsetMax = new Vector2(-14f, 0f);
            Scrollbar bar = Ui.MakeScrollbar(track);
            bar.direction = Scrollbar.Direction.BottomToTop;
            scroll.verticalScrollbar = bar;
        });
    }

    /// <summary>A scrolled list's content: its rows one under another at their own heights (and the list's width when
    /// asked), the content as tall as its rows.</summary>
    static void Column(RectTransform content, bool controlWidth)
    {
        var layout = content.gameObject.AddComponent<VerticalLayoutGroup>();
        layout.childControlWidth = controlWidth;
        layout.childControlHeight = true;
        layout.childForceExpandHeight = false;
        content.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
    }

    /// <summary>
    /// A window template: a centred rect with a background, CustomUIWindowFrame (title, close button, a content
    /// column) and, for the generated screens, their frame component with its parts filled. On those screens the back
    /// button is the frame's close button, so CustomUIManager closes the window with it.
    /// </summary>
    static GameObject Window(SceneContext ctx, string name, Type frameType, float w, float h)
    {
        var rt = Root(ctx, name, w, h);
        rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = Vector2.zero;
        var bg = rt.gameObject.AddComponent<Image>();
        bg.color = new Color(0.1f, 0.1f, 0.12f, 0.95f);
        bg.raycastTarget = true;
        var frame = rt.gameObject.AddComponent<CustomUIWindowFrame>();
        if (frameType == null)
        {
            var title = Ui.Text(rt, "Title", 12f, 8f, w - 80f, 40f, "", 28f);
            var close = Ui.Button(rt, "closeButton", w - 56f, 8f, 48f, 40f, "X");
            var content = Ui.Rect(rt, "Content", 12f, 56f, w - 24f, h - 68f);
            // They follow the window's edges, so a window the code sizes (SetSize) keeps them inside it.
            title.rectTransform.anchorMax = Vector2.one;
            title.rectTransform.sizeDelta = new Vector2(-80f, 40f);
            var closeRect = (RectTransform)close.transform;
            closeRect.anchorMin = closeRect.anchorMax = Vector2.one;
            closeRect.anchoredPosition = new Vector2(-56f, -8f);
            content.anchorMin = Vector2.zero;
            content.anchorMax = Vector2.one;
            content.offsetMin = new Vector2(12f, 12f);
            content.offsetMax = new Vector2(-12f, -56f);
            var layout = content.gameObject.AddComponent<VerticalLayoutGroup>();
            layout.childControlWidth = true;
            layout.childControlHeight = true;
            layout.childForceExpandHeight = false;
            layout.spacing = 4f;
            frame.titleText = title;
            frame.closeButton = close;
            frame.contentRoot = content;
            return rt.gameObject;
        }
        Component specific = rt.gameObject.AddComponent(frameType);
        var tablet = specific as TabletFrame;
        if (tablet != null) TabletLayout(rt, tablet, frameType == typeof(EndOfDayTabletFrame));
        if (specific is BargainPanelFrame bargain) BargainLayout(rt, bargain);
        if (specific is WildNetworkFrame network) NetworkLayout(rt, network);
        Wiring.Fill(specific, ctx, true);
        if (specific is NewGameDifficultyFrame difficulty) DifficultyOptions(difficulty);
        if (specific is LoadGameFrame loadGame && loadGame.dialogRoot != null) LoadDialog(loadGame);
        // A frame's scrolled list (content) is the content of its scroll view.
        var (scroll, listContent, bar) = specific switch
        {
            CreditsFrame credits => (credits.scroll, credits.content, credits.scrollbar),
            LoadGameFrame load => (load.scroll, load.content, load.scrollbar),
            TabletFrame list => (list.scroll, list.content, list.scrollbar),
            _ => (null, null, null),
        };
        if (scroll != null && listContent != null && scroll.content != listContent)
        {
            if (scroll.content != null) UnityEngine.Object.DestroyImmediate(scroll.content.gameObject);
            listContent.SetParent(scroll.viewport, false);
            listContent.anchorMin = new Vector2(0f, 1f);
            listContent.anchorMax = new Vector2(1f, 1f);
            listContent.pivot = new Vector2(0.5f, 1f);
            listContent.anchoredPosition = Vector2.zero;
            listContent.sizeDelta = new Vector2(0f, 0f);
            // The rows keep the widths the code gives them (a tablet row is 502 wide).
            Column(listContent, false);
            scroll.content = listContent;
            if (tablet == null) ((RectTransform)scroll.transform).sizeDelta = new Vector2(1000f, 797f);
            if (bar != null) scroll.verticalScrollbar = bar;
        }
        var newGame = specific as NewGamePanelFrame;
        frame.closeButton = newGame?.backButton;
        frame.titleText = newGame?.headerTitle;
        RectTransform panel = specific switch { NewGamePanelFrame n => n.panel, TabletFrame t => t.panel, BargainPanelFrame b => b.panel, _ => null };
        frame.contentRoot = panel ?? listContent;
        return rt.gameObject;
    }

    /// <summary>
    /// A tablet's hosts where TabletStyle puts them (the code lays its rows, footer lines and buttons out inside them):
    /// the 644x818 panel (the negotiation tablet's right edge at TABLET_OPEN_EDGE, 598 px right of centre, so the bargain
    /// panel that BargainUIManager docks 476 px further right tucks 46 px behind that edge and ends on screen),
    /// the 530 wide section at 48,138 (end of day at
    /// 48,70) whose info row, separator and body LayoutSection places, the bottom separator 16 px under the body's end
    /// (432, end of day 500) and the footer 18 px under that (466, end of day 534), the buttons' host from the screen
    /// window's left edge (32: a single button at 153 lands at 185) at BUTTON_Y 706, the header controls right to left
    /// from 558 at y 8, and the budget confirmation over the whole panel.
    /// </summary>
    static void TabletLayout(RectTransform rt, TabletFrame frame, bool endOfDay)
    {
        rt.sizeDelta = new Vector2(644f, 818f);
        if (!endOfDay) rt.anchoredPosition = new Vector2(TabletStyle.TABLET_OPEN_EDGE - TabletStyle.PANEL_W / 2f, 0f);
        RectTransform panel = Ui.Fill(rt, "panel");
        RectTransform section = Ui.Rect(panel, "section", 48f, endOfDay ? 70f : 138f, 530f, endOfDay ? 620f : 552f);
        float bodyBottom = endOfDay ? 500f : 432f;
        RectTransform body = Ui.Rect(section, "body", 0f, 72f, 530f, bodyBottom - 72f);
        frame.panel = panel;
        frame.section = section;
        frame.sectionHeaderPlate = Ui.Image(section, "sectionHeaderPlate", 0f, 0f, 530f, 38f, Color.clear);
        frame.sectionHeader = Ui.Text(section, "sectionHeader", 0f, 0f, 530f, 38f, "", 24f);
        frame.infoHost = Ui.Rect(section, "infoHost", 0f, 54f, 530f, 23f);
        frame.body = body;
        frame.scroll = Ui.MakeScroll(Ui.Fill(body, "scroll"));
        frame.scrollbar = Ui.MakeScrollbar(Ui.Rect(body, "scrollbar", 520f, 0f, 6f, bodyBottom - 72f));
        frame.separatorBottom = Ui.Image(section, "separatorBottom", 0f, bodyBottom + 16f, 530f, 2f, Color.gray);
        frame.footer = Ui.Rect(section, "footer", 0f, bodyBottom + 34f, 530f, 70f);
        frame.buttonHost = Ui.Rect(panel, "buttonHost", 32f, 706f, 562f, 42f);
        float x = 558f;
        Button Control(string control, string label)
        {
            Button b = Ui.Button(panel, control, x, 8f, 32f, 32f, label);
            x -= 36f;
            return b;
        }
        frame.closeButton = Control("closeButton", "X");
        if (!(frame is NegotiationTabletFrame negotiation)) return;
        negotiation.bargainButton = Control("bargainButton", "");
        negotiation.resizeButton = Control("resizeButton", "");
        negotiation.bargainImage = negotiation.bargainButton.image;
        Image confirm = Ui.Image(panel, "confirmRoot", 32f, 54f, 562f, 710f, new Color(0f, 0f, 0f, 0.85f), true);
        confirm.gameObject.SetActive(false);
        negotiation.confirmRoot = confirm.gameObject;
        negotiation.confirmText = Ui.Text(confirm.transform, "confirmText", 16f, 200f, 530f, 200f, "", 22f);
        negotiation.confirmButtonHost = Ui.Rect(confirm.transform, "confirmButtonHost", 0f, 440f, 562f, 42f);
    }

    /// <summary>
    /// The difficulty screen's options (skip intro, endless) as NewGameStyle draws them: the 1110 wide host
    /// NewGameDifficultyUI centres them in, centred under the plates (which end 651 down); each row's checkbox border,
    /// mark and label (20 pt) inside its root, which NewGameDifficultyUI places, and its button over the whole row, so
    /// a click on the label ticks it.
    /// </summary>
    static void DifficultyOptions(NewGameDifficultyFrame frame)
    {
        WildNetworkUI.SetRect(frame.optionsHost, 245f, 700f, 1110f, 32f);
        foreach (NewGameCheckbox row in new[] { frame.skipIntro, frame.endless })
        {
            row.root.SetParent(frame.optionsHost, false);
            foreach (Component part in new Component[] { row.button, row.border, row.label }) part.transform.SetParent(row.root, false);
            var button = (RectTransform)row.button.transform;
            button.anchorMin = Vector2.zero;
            button.anchorMax = Vector2.one;
            button.offsetMin = button.offsetMax = Vector2.zero;
            float box = NewGameStyle.DIFF_CHECKBOX_SIZE, mark = NewGameStyle.DIFF_CHECKBOX_MARK;
            WildNetworkUI.SetRect(row.border.rectTransform, 0f, 0f, box, box);
            row.mark.transform.SetParent(row.border.transform, false);
            WildNetworkUI.SetRect(row.mark.rectTransform, (box - mark) / 2f, (box - mark) / 2f, mark, mark);
            row.label.fontSize = NewGameStyle.DIFF_OPTION_LABEL_SIZE;
        }
    }

    /// <summary>
    /// The bargain panel's parts where TabletStyle puts them (BargainUIManager docks the panel beside the tablet): the
    /// 400x622 panel with its header on the 350 wide plate at the top, and the 314x542 inner area at 18,40 holding the
    /// first separator (48), the groups' scrolled list from 60 (399 high, its scrollbar at 306), the second separator
    /// (469) and the 57 high footer from 481: the reputation header centred across it, the 296 wide line 32 down.
    /// </summary>
    static void BargainLayout(RectTransform rt, BargainPanelFrame frame)
    {
        rt.sizeDelta = new Vector2(TabletStyle.BARGAIN_W, TabletStyle.BARGAIN_H);
        frame.panel = Ui.Fill(rt, "panel");
        frame.header = Ui.Text(frame.panel, "header", 0f, 0f, TabletStyle.BARGAIN_PLATE_W, TabletStyle.BARGAIN_INNER_Y, "", 24f);
        float w = TabletStyle.BARGAIN_INNER_W;
        frame.inner = Ui.Rect(frame.panel, "inner", TabletStyle.BARGAIN_INNER_X, TabletStyle.BARGAIN_INNER_Y, w, TabletStyle.BARGAIN_INNER_H);
        Ui.Image(frame.inner, "separator1", 0f, TabletStyle.BARGAIN_SEPARATOR_1_Y, w, 2f, Color.gray);
        frame.groupsScroll = Ui.MakeScroll(Ui.Rect(frame.inner, "groupsScroll", 0f, TabletStyle.BARGAIN_GROUPS_Y, w, TabletStyle.BARGAIN_GROUPS_H));
        frame.groupsHost = frame.groupsScroll.content;
        frame.groupsScrollbar = Ui.MakeScrollbar(Ui.Rect(frame.inner, "groupsScrollbar", TabletStyle.BARGAIN_SCROLLBAR_X,
            TabletStyle.BARGAIN_GROUPS_Y, 6f, TabletStyle.BARGAIN_GROUPS_H));
        frame.groupsScroll.verticalScrollbar = frame.groupsScrollbar;
        Ui.Image(frame.inner, "separator2", 0f, TabletStyle.BARGAIN_SEPARATOR_2_Y, w, 2f, Color.gray);
        frame.footer = Ui.Rect(frame.inner, "footer", 0f, TabletStyle.BARGAIN_FOOTER_Y, w, TabletStyle.BARGAIN_FOOTER_H);
        frame.repHeader = Ui.Text(frame.footer, "repHeader", 0f, 0f, w, TabletStyle.BARGAIN_REP_LINE_Y, "", 20f);
        frame.repHeader.alignment = TextAlignmentOptions.Center;
        frame.repLineHost = Ui.Rect(frame.footer, "repLineHost", (w - 296f) / 2f, TabletStyle.BARGAIN_REP_LINE_Y, 296f, TabletStyle.BARGAIN_REP_LINE_H);
    }

    /// <summary>
    /// The network window's grid where WildNetworkStyle puts it: a scroll view (GRID_X, GRID_Y, GRID_W x GRID_H) whose
    /// content is the grid host WildNetworkUI lays its cards into from the top and sizes to their height, so the bands
    /// below the first are reached by its scrollbar (SCROLLBAR_X) or a drag of the grid.
    /// </summary>
    static void NetworkLayout(RectTransform rt, WildNetworkFrame frame)
    {
        frame.scroll = Ui.MakeScroll(Ui.Rect(rt, "scroll", WildNetworkStyle.GRID_X, WildNetworkStyle.GRID_Y, WildNetworkStyle.GRID_W, WildNetworkStyle.GRID_H));
        frame.gridContent = frame.scroll.content;
        Scrollbar bar = Ui.MakeScrollbar(Ui.Rect(rt, "scrollbar", WildNetworkStyle.SCROLLBAR_X, WildNetworkStyle.GRID_Y, WildNetworkStyle.SCROLLBAR_W, WildNetworkStyle.GRID_H));
        bar.direction = Scrollbar.Direction.BottomToTop;
        frame.scroll.verticalScrollbar = bar;
    }

    /// <summary>
    /// The load screen's dialog (the delete confirmation and notices) as NewGameStyle draws it: the 768x214 box centred
    /// on the window above its other parts, hidden with its parts until the code shows it; the title (32 pt) and text
    /// (24 pt) at their places, and confirm and cancel side by side, centred, at LOAD_DIALOG_BUTTON_Y, each a 256x42
    /// button holding its background, borders and label as NewGameCommonButton.Build makes it, named after its field.
    /// </summary>
    static void LoadDialog(LoadGameFrame frame)
    {
        var root = (RectTransform)frame.dialogRoot.transform;
        root.anchorMin = root.anchorMax = root.pivot = new Vector2(0.5f, 0.5f);
        root.anchoredPosition = Vector2.zero;
        root.sizeDelta = new Vector2(NewGameStyle.LOAD_DIALOG_W, NewGameStyle.LOAD_DIALOG_H);
        root.SetAsLastSibling();
        var bg = frame.dialogRoot.AddComponent<Image>();
        bg.color = NewGameStyle.LOAD_DIALOG_BG;
        bg.raycastTarget = true;
        foreach (var (text, x, y, w, h, size) in new[] {
                     (frame.dialogTitle, NewGameStyle.LOAD_DIALOG_TITLE_X, NewGameStyle.LOAD_DIALOG_TITLE_Y, NewGameStyle.LOAD_DIALOG_TITLE_W, NewGameStyle.LOAD_DIALOG_TITLE_H, NewGameStyle.LOAD_DIALOG_TITLE_SIZE),
                     (frame.dialogText, NewGameStyle.LOAD_DIALOG_TEXT_X, NewGameStyle.LOAD_DIALOG_TEXT_Y, NewGameStyle.LOAD_DIALOG_TEXT_W, NewGameStyle.LOAD_DIALOG_TEXT_H, NewGameStyle.LOAD_DIALOG_TEXT_SIZE) })
        {
            text.transform.SetParent(root, false);
            WildNetworkUI.SetRect(text.rectTransform, x, y, w, h);
            text.fontSize = size;
        }
        float bw = NewGameStyle.LOAD_DIALOG_BUTTON_W, gap = NewGameStyle.LOAD_DIALOG_BUTTON_GAP, bx = (NewGameStyle.LOAD_DIALOG_W - 2f * bw - gap) / 2f;
        foreach (var (c, name) in new[] { (frame.dialogConfirm, nameof(frame.dialogConfirm)), (frame.dialogCancel, nameof(frame.dialogCancel)) })
        {
            Transform holder = c.button.transform.parent;
            var button = (RectTransform)c.button.transform;
            button.SetParent(root, false);
            button.name = name;
            WildNetworkUI.SetRect(button, bx, NewGameStyle.LOAD_DIALOG_BUTTON_Y, bw, NewGameStyle.BUTTON_H);
            foreach (var (part, inset) in new (Graphic, float)[] { (c.background, 0f), (c.outer, 0f), (c.inner, 4f), (c.label, 4f) })
            {
                RectTransform prt = part.rectTransform;
                prt.SetParent(button, false);
                prt.anchorMin = Vector2.zero;
                prt.anchorMax = Vector2.one;
                prt.offsetMin = new Vector2(inset, inset);
                prt.offsetMax = new Vector2(-inset, -inset);
            }
            UnityEngine.Object.DestroyImmediate(holder.gameObject);
            bx += bw + gap;
        }
    }
}

/// <summary>
/// A click (or a dropdown's change) wired in a prefab, as Unity keeps a control's persistent call on its target object: copies made
/// by Instantiate point at their own component, so each copy's button calls its own row's handler.
/// </summary>
public class ClickCall : MonoBehaviour
{
    public Component target;

    public static void Add(GameObject go, Component target)
    {
        if (go.GetComponent<Button>() == null && go.GetComponent<TMP_Dropdown>() == null) Ui.MakeButtonOn(go);
        go.AddComponent<ClickCall>().target = target;
    }

    void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null && target != null) button.onClick.AddListener(Call);
        TMP_Dropdown dropdown = GetComponent<TMP_Dropdown>();
        if (dropdown != null && target != null) dropdown.onValueChanged.AddListener(_ => Call());
    }

    /// <summary>The handler the prefab wired: ModElement.OnClick, StoreRequestElement.OnClick, LabelerElement.OnDropdownValueChanged,
    /// ContactElement.OnQuickDial.</summary>
    void Call()
    {
        if (target is ModElement mod) mod.OnClick();
        else if (target is StoreRequestElement request) request.OnClick();
        else if (target is LabelerElement row) row.OnDropdownValueChanged();
        else if (target is ContactElement contact) contact.OnQuickDial();
    }
}
