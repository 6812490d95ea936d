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
    /// A template for a *Prefab field: a rect with a background and a label, carrying the game component the field's
    /// name points at (perkElementPrefab -> PerkElement, SaveSlotPrefab -> SaveSlotElement), its own fields filled.
    /// </summary>
    /// <summary>Templates whose component the field's name doesn't tell (the consuming code GetComponent&lt;&gt;s it);
    /// "TMP" is a bare text line.</summary>
    static readonly Dictionary<string, string> Known = new Dictionary<string, string>
    {
        { "PerkUIController.perkElementPrefab", "StartingPerkElement" },
        { "AdvCalendarUIManager.perkElementPrefab", "StartingPerkElement" },
        { "AdvCalendarUIManager.dayElementPrefab", "CalendarDayElement" },
        { "CalendarDayElement.eventElementPrefab", "CalendarEventElement" },
        { "LabelerUIManager.elementPrefab", "LabelerElement" },
        { "LabelerBlueUIManager.elementPrefab", "LabelerElement" },
        { "ReputationUIManager.reputationPrefab", "ReputationElement" },
        { "PCUIManager.prefab", "StoreRequestElement" },
        { "BargainUIManager.panelPrefab", "Window:BargainPanelFrame" },
        { "EndOfDayUIManager.tabletPrefab", "Window:EndOfDayTabletFrame" },
        { "NegociationUIManager.tabletPrefab", "Window:NegotiationTabletFrame" },
        { "MapUIManager.transitPrefab", "Window:TransitFrame" },
        { "LogUIManager.recorderElementPrefab", "TMP" },
        { "RecorderUIManager.recorderElementPrefab", "TMP" },
        { "StartOfDayUIManager.startOfDayTMPPrefab", "TMP" },
    };

    public static GameObject ForField(Type owner, string field, SceneContext ctx)
    {
        if (ctx.prefabHolder == null) return null;
        Type t = null;
        if (Known.TryGetValue(owner.Name + "." + field, out string known))
        {
            if (known.StartsWith("Window:")) return Window(ctx, field, known.Substring(7), 1600f, 900f);
            if (known == "TMP")
            {
                var line = Root(ctx, field, 600f, 30f).gameObject.AddComponent<TextMeshProUGUI>();
                line.raycastTarget = false;
                return line.gameObject;
            }
            t = Wiring.GameType(known);
        }
        else
        {
            string stem = field.Substring(0, field.Length - "Prefab".Length);
            if (stem.Length == 0) return null;
            stem = char.ToUpperInvariant(stem[0]) + stem.Substring(1);
            foreach (string candidate in new[] { stem, stem + "Element", stem + "UI", owner.Name.Replace("UIManager", "") + stem })
            {
                t = Wiring.GameType(candidate);
                if (t != null && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract) break;
                t = null;
            }
        }
        var rt = Root(ctx, field, 300f, 40f);
        var bg = rt.gameObject.AddComponent<Image>();
        bg.raycastTarget = true;
        Ui.FillText(rt, "Label", "");
        if (t != null)
        {
            Component c = rt.gameObject.AddComponent(t);
            Wiring.Fill(c, ctx, true);
            // A row the player clicks (ModElement.OnClick) is a button on the template.
            if (t.GetMethod("OnClick", Type.EmptyTypes) != null && rt.GetComponent<Selectable>() == null) ClickCall.Add(rt.gameObject, c, "OnClick");
            // A row's dropdown (LabelerElement.dropdown) calls the row when its value changes.
            if (t.GetMethod("OnDropdownValueChanged", Type.EmptyTypes) != null && t.GetField("dropdown")?.GetValue(c) is TMP_Dropdown dropdown)
                ClickCall.Add(dropdown.gameObject, c, "OnDropdownValueChanged");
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
        rt.gameObject.AddComponent(Wiring.GameType("TreeNodeRender"));
        return rt.gameObject;
    }

    public static GameObject RenderTextNode(SceneContext ctx)
    {
        var rt = Root(ctx, "renderNodeTextPrefab", 0f, 0f);
        var t = rt.gameObject.AddComponent<TextMeshProUGUI>();
        t.raycastTarget = false;
        rt.gameObject.AddComponent(Wiring.GameType("TreeNodeRender"));
        return rt.gameObject;
    }

    // ---- CustomUIManager's element and window templates ----

    /// <summary>Sets every prefab field of the CustomUIManager (game set, meta set and the generated window prefabs).</summary>
    public static void WireCustomUIManager(Component manager, SceneContext ctx)
    {
        void Put(string field, GameObject go) => Wiring.Set(manager, field, go);
        foreach (string set in new[] { "", "meta" })
        {
            bool meta = set == "meta";
            Put(meta ? "metaButtonPrefab" : "buttonPrefab", Button(ctx, set + "button", "", true));
            Put(meta ? "metaCloseButtonPrefab" : "closeButtonPrefab", Button(ctx, set + "closeButton", "X"));
            Put(meta ? "metaTogglePrefab" : "togglePrefab", Toggle(ctx, set + "toggle"));
            Put(meta ? "metaSliderPrefab" : "sliderPrefab", Element(ctx, set + "slider", rt => Ui.MakeSlider(rt)));
            Put(meta ? "metaDropdownPrefab" : "dropdownPrefab", Element(ctx, set + "dropdown", rt => Ui.MakeDropdown(rt)));
            Put(meta ? "metaTextfieldPrefab" : "inputFieldPrefab", Element(ctx, set + "input", rt => Ui.MakeInput(rt)));
            Put(meta ? "metaScrollViewPrefab" : "scrollViewPrefab", ScrollView(ctx, set + "scrollView"));
            Put(meta ? "metaTMPElementPrefab" : "labelPrefab", Label(ctx, set + "label", 20f));
        }
        Put("metaTMPHeaderPrefab", Label(ctx, "metaHeader", 28f));
        Put("metaTMPWarningPrefab", Label(ctx, "metaWarning", 20f));
        Put("metaSeparatorPrefab", Element(ctx, "metaSeparator", rt => { rt.sizeDelta = new Vector2(300f, 2f); rt.gameObject.AddComponent<Image>().raycastTarget = false; }));
        Put("metaPanelPrefab", Element(ctx, "metaPanel", rt =>
        {
            rt.gameObject.AddComponent<Image>().raycastTarget = true;
            rt.gameObject.AddComponent<VerticalLayoutGroup>();
        }));
        Put("imagePrefab", Element(ctx, "image", rt => rt.gameObject.AddComponent<Image>().raycastTarget = false));
        Put("progressBarPrefab", Element(ctx, "progressBar", rt =>
        {
            rt.gameObject.AddComponent<Image>().raycastTarget = false;
            Type bar = Wiring.GameType("CustomUIProgressBar");
            if (bar == null) return;
            Component c = rt.gameObject.AddComponent(bar);
            var fill = Ui.Fill(rt, "fillImage").gameObject.AddComponent<Image>();
            fill.raycastTarget = false;
            Wiring.Set(c, "fillImage", fill);
            Wiring.Set(c, "label", Ui.FillText(rt, "label", ""));
        }));
        Put("windowPrefab", Window(ctx, "windowPrefab", null, 800f, 600f));
        Put("optionUIPrefab", Window(ctx, "optionUIPrefab", null, 1000f, 700f));
        Put("networkUIPrefab", Window(ctx, "networkUIPrefab", "WildNetworkFrame", 1600f, 900f));
        Put("newGameSpecializationPrefab", Window(ctx, "newGameSpecializationPrefab", "NewGameSpecializationFrame", 1600f, 900f));
        Put("newGamePerksPrefab", Window(ctx, "newGamePerksPrefab", "NewGamePerksFrame", 1600f, 900f));
        Put("newGameDifficultyPrefab", Window(ctx, "newGameDifficultyPrefab", "NewGameDifficultyFrame", 1600f, 900f));
        Put("creditsPrefab", Window(ctx, "creditsPrefab", "CreditsFrame", 1600f, 900f));
        Put("loadGamePrefab", Window(ctx, "loadGamePrefab", "LoadGameFrame", 1600f, 900f));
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
            fit.childControlWidth = true;
            fit.childControlHeight = false; // the label keeps filling the button's height
            fit.childForceExpandWidth = fit.childForceExpandHeight = false; // and the button takes no spare room
        }
        return button;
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

    static GameObject Label(SceneContext ctx, string name, float size)
    {
        return Element(ctx, name, rt =>
        {
            var t = rt.gameObject.AddComponent<TextMeshProUGUI>();
            t.fontSize = size;
            t.raycastTarget = false;
        });
    }

    static GameObject ScrollView(SceneContext ctx, string name)
    {
        return Element(ctx, name, rt =>
        {
            rt.sizeDelta = new Vector2(600f, 400f);
            var scroll = Ui.MakeScroll(rt);
            var layout = scroll.content.gameObject.AddComponent<VerticalLayoutGroup>();
            layout.childControlWidth = true;
            layout.childControlHeight = true;
            layout.childForceExpandHeight = false;
            scroll.content.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            scroll.verticalScrollbar = Ui.MakeScrollbar(Ui.Rect(rt, "Scrollbar", 590f, 0f, 10f, 400f));
        });
    }

    /// <summary>
    /// A window template: a centred rect with a background, CustomUIWindowFrame (title, close button, a content
    /// column) and, for the generated screens, their frame component with its parts filled. On those screens the back
    /// button is the frame's close button, so CustomUIManager closes the window with it.
    /// </summary>
    static GameObject Window(SceneContext ctx, string name, string frameType, float w, float h)
    {
        var rt = Root(ctx, name, w, h);
        rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = Vector2.zero;
        var bg = rt.gameObject.AddComponent<Image>();
        bg.color = new Color(0.1f, 0.1f, 0.12f, 0.95f);
        bg.raycastTarget = true;
        Type frameT = Wiring.GameType("CustomUIWindowFrame");
        Component frame = frameT == null ? null : rt.gameObject.AddComponent(frameT);
        if (frameType == null)
        {
            var title = Ui.Text(rt, "Title", 12f, 8f, w - 80f, 40f, "", 28f);
            var close = Ui.Button(rt, "closeButton", w - 56f, 8f, 48f, 40f, "X");
            var content = Ui.Rect(rt, "Content", 12f, 56f, w - 24f, h - 68f);
            var layout = content.gameObject.AddComponent<VerticalLayoutGroup>();
            layout.childControlWidth = true;
            layout.childControlHeight = true;
            layout.childForceExpandHeight = false;
            layout.spacing = 4f;
            Wiring.Set(frame, "titleText", title);
            Wiring.Set(frame, "closeButton", close);
            Wiring.Set(frame, "contentRoot", content);
            return rt.gameObject;
        }
        Type ft = Wiring.GameType(frameType);
        if (ft == null)
        {
            Debug.LogWarning("[player] no " + frameType + " in the game: " + name + " stays a plain window");
            Wiring.Set(frame, "contentRoot", Ui.Rect(rt, "Content", 12f, 56f, w - 24f, h - 68f));
            return rt.gameObject;
        }
        Component specific = rt.gameObject.AddComponent(ft);
        bool tablet = Wiring.GameType("TabletFrame")?.IsAssignableFrom(ft) == true;
        if (tablet) TabletLayout(rt, specific, ft.Name == "EndOfDayTabletFrame");
        Wiring.Fill(specific, ctx, true);
        // The dialog parts of the load screen sit inside its dialog root, hidden with it.
        var dialogRoot = Wiring.Get<GameObject>(specific, "dialogRoot");
        if (dialogRoot != null)
        {
            foreach (Transform child in ChildrenOf(rt))
                if (child.name.StartsWith("dialog") && child.gameObject != dialogRoot) child.SetParent(dialogRoot.transform, false);
            var dbg = dialogRoot.AddComponent<Image>();
            dbg.raycastTarget = true;
        }
        // A frame's scrolled list (content) is the content of its scroll view.
        var scroll = Wiring.Get<ScrollRect>(specific, "scroll");
        var listContent = Wiring.Get<RectTransform>(specific, "content");
        if (scroll != null && listContent != null && scroll.content != listContent)
        {
            if (scroll.content != null) UnityEngine.Object.DestroyImmediate(scroll.content.gameObject);
            listContent.SetParent(scroll.viewport, false);
            listContent.anchorMin = new Vector2(0f, 1f);
            listContent.anchorMax = new Vector2(1f, 1f);
            listContent.pivot = new Vector2(0.5f, 1f);
            listContent.anchoredPosition = Vector2.zero;
            listContent.sizeDelta = new Vector2(0f, 0f);
            scroll.content = listContent;
            if (!tablet) ((RectTransform)scroll.transform).sizeDelta = new Vector2(1000f, 797f);
            var bar = Wiring.Get<Scrollbar>(specific, "scrollbar");
            if (bar != null) scroll.verticalScrollbar = bar;
        }
        Wiring.Set(frame, "closeButton", Wiring.Get<Button>(specific, "backButton"));
        Wiring.Set(frame, "titleText", Wiring.Get<TextMeshProUGUI>(specific, "headerTitle"));
        Wiring.Set(frame, "contentRoot", Wiring.Get<RectTransform>(specific, "panel") ?? Wiring.Get<RectTransform>(specific, "content"));
        return rt.gameObject;
    }

    /// <summary>
    /// A tablet's hosts where TabletStyle puts them (the code lays its rows, footer lines and buttons out inside them):
    /// the 644x818 panel (the negotiation tablet placed 550 px right), the 530 wide section at 48,138 (end of day at
    /// 48,70) whose info row, separator and body LayoutSection places, the bottom separator 16 px under the body's end
    /// (432, end of day 500) and the footer 18 px under that (466, end of day 534), the buttons' host from the screen
    /// window's left edge (32: a single button at 153 lands at 185) at BUTTON_Y 706, the header controls right to left
    /// from 558 at y 8, and the budget confirmation over the whole panel.
    /// </summary>
    static void TabletLayout(RectTransform rt, Component frame, bool endOfDay)
    {
        rt.sizeDelta = new Vector2(644f, 818f);
        if (!endOfDay) rt.anchoredPosition = new Vector2(550f, 0f);
        RectTransform panel = Ui.Fill(rt, "panel");
        RectTransform section = Ui.Rect(panel, "section", 48f, endOfDay ? 70f : 138f, 530f, endOfDay ? 620f : 552f);
        float bodyBottom = endOfDay ? 500f : 432f;
        RectTransform body = Ui.Rect(section, "body", 0f, 72f, 530f, bodyBottom - 72f);
        Wiring.Set(frame, "panel", panel);
        Wiring.Set(frame, "section", section);
        Wiring.Set(frame, "sectionHeaderPlate", Ui.Image(section, "sectionHeaderPlate", 0f, 0f, 530f, 38f, Color.clear));
        Wiring.Set(frame, "sectionHeader", Ui.Text(section, "sectionHeader", 0f, 0f, 530f, 38f, "", 24f));
        Wiring.Set(frame, "infoHost", Ui.Rect(section, "infoHost", 0f, 54f, 530f, 23f));
        Wiring.Set(frame, "body", body);
        Wiring.Set(frame, "scroll", Ui.MakeScroll(Ui.Fill(body, "scroll")));
        Wiring.Set(frame, "scrollbar", Ui.MakeScrollbar(Ui.Rect(body, "scrollbar", 520f, 0f, 6f, bodyBottom - 72f)));
        Wiring.Set(frame, "separatorBottom", Ui.Image(section, "separatorBottom", 0f, bodyBottom + 16f, 530f, 2f, Color.gray));
        Wiring.Set(frame, "footer", Ui.Rect(section, "footer", 0f, bodyBottom + 34f, 530f, 70f));
        Wiring.Set(frame, "buttonHost", Ui.Rect(panel, "buttonHost", 32f, 706f, 562f, 42f));
        float x = 558f;
        foreach (string control in new[] { "closeButton", "bargainButton", "resizeButton" })
        {
            if (frame.GetType().GetField(control) == null) continue;
            Wiring.Set(frame, control, Ui.Button(panel, control, x, 8f, 32f, 32f, control == "closeButton" ? "X" : ""));
            x -= 36f;
        }
        if (frame.GetType().GetField("bargainImage") != null) Wiring.Set(frame, "bargainImage", Wiring.Get<Button>(frame, "bargainButton").image);
        if (frame.GetType().GetField("confirmRoot") == null) return;
        Image confirm = Ui.Image(panel, "confirmRoot", 32f, 54f, 562f, 710f, new Color(0f, 0f, 0f, 0.85f), true);
        confirm.gameObject.SetActive(false);
        Wiring.Set(frame, "confirmRoot", confirm.gameObject);
        Wiring.Set(frame, "confirmText", Ui.Text(confirm.transform, "confirmText", 16f, 200f, 530f, 200f, "", 22f));
        Wiring.Set(frame, "confirmButtonHost", Ui.Rect(confirm.transform, "confirmButtonHost", 0f, 440f, 562f, 42f));
    }

    static List<Transform> ChildrenOf(Transform t)
    {
        var list = new List<Transform>();
        for (int i = 0; i < t.childCount; i++) list.Add(t.GetChild(i));
        return list;
    }
}

/// <summary>
/// A click (or a dropdown's change) wired in a prefab, as Unity keeps a control's persistent call (target object and method name): copies made
/// by Instantiate point at their own component, so each copy's button calls its own method.
/// </summary>
public class ClickCall : MonoBehaviour
{
    public Component target;
    public string method;

    public static void Add(GameObject go, Component target, string method)
    {
        if (go.GetComponent<Button>() == null && go.GetComponent<TMP_Dropdown>() == null) Ui.MakeButtonOn(go);
        var call = go.AddComponent<ClickCall>();
        call.target = target;
        call.method = method;
    }

    void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null && target != null) button.onClick.AddListener(() => Wiring.Call(target, method)());
        TMP_Dropdown dropdown = GetComponent<TMP_Dropdown>();
        if (dropdown != null && target != null) dropdown.onValueChanged.AddListener(_ => Wiring.Call(target, method)());
    }
}
