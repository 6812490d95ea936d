using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stock Machinery visual kit — 2x sprite art over the Noto Sans font
/// roles, identical to how FCR's machinery UIs look. One style for the whole
/// game: every window and element a mod declares is dressed in the same
/// hot-rod chrome no matter the mod, because modded UI must look native.
///
/// All composition lives here; all behaviour lives on the generic components.
/// </summary>
public static class CustomUIMachineryStyle
{
    /// <summary>2x art and metrics.</summary>
    public const float SCALE = 2f;

    /// <summary>
    /// Pixels-per-unit multiplier applied to the sliced panel art.
    /// </summary>
    private const float PPU_MULTIPLIER = 0.5f;
    /// <summary>
    /// Sprite names below are looked up in this atlas through RenderHandler.
    /// </summary>
    private const string CHROME_ATLAS = "Window/elements_outer";
    // Declared design sizes (8px label families); at 2x these are 16/14/20.
    private const float LABEL_DESIGN_SIZE = 8f;

    // Noto Sans line metrics: a size-N line box is about 1.6N tall. Minimum
    // heights derive from the size — a hardcoded 32 was fine at FCR's 14px
    // body but clipped the 16px labels Machinery inherits.
    private const float LINE_HEIGHT_FACTOR = 1.6f;

    /// <summary>
    /// Expression-bodied, so every read calls LoadFromAtlas again; nothing is cached in this class.
    /// </summary>
    private static Sprite CloseNormal => RenderHandler.LoadFromAtlas(CHROME_ATLAS, "border_top_button_x");
    private static Sprite CloseHover => RenderHandler.LoadFromAtlas(CHROME_ATLAS, "border_top_button_x_select");

    /// <summary>
    /// Final on-screen sizes, already at 2x. BodySize 16 equals LABEL_DESIGN_SIZE * SCALE but is
    /// not computed from it, so changing SCALE leaves these values as they are.
    /// </summary>
    private static float BodySize => 16f;
    private static float ButtonTextSize => 14f;
    private static float TitleSize => 20f;
    private static float ButtonHeight => 32f;
    private static float CloseSize => 32f;
    private static float ContentPad => 16f;

    public static TMP_FontAsset Font()
    {
        // Before the font loader exists or a locale is selected this returns null, and callers
        // then keep the text's current font.
        if (FontLoader.Instance == null || UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale == null)
        {
            return null;
        }
        // The font follows the locale selected at call time; text already built keeps its font
        // until Reskin runs or it is recreated.
        return FontLoader.Instance.GetFontByRole(FontLoader.FontRole.Noto_Sans, UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale);
    }

    // --- Composites -------------------------------------------------------

    /// <summary>
    /// A window chassis: bevel frame, a 40px header band holding the title
    /// and close button, the 2px rule documents are separated by, and a
    /// content area — the framework fills the last one.
    ///
    /// Header height 40, rule 2px tall spanning the window inset by 8 either
    /// side, content area 16 below the rule.
    /// </summary>
    public static GameObject CreateFrame(Transform parent)
    {
        // The root is the window itself and is what gets returned, dragged and given the frame
        // component.
        GameObject root = NewRect("machinery_window", parent);
        Image bg = root.AddComponent<Image>();
        Sliced(bg, MachineryStyle.BevelFrame, Color.white);
        bg.raycastTarget = true;                        // absorbs clicks on the panel

        const float headerHeight = 40f;
        const float ruleHeight = 2f;
        const float inset = 8f;

        // Header band — a slice of the frame art itself.
        GameObject header = NewRect("header", root.transform);
        RectTransform headerRect = (RectTransform)header.transform;
        headerRect.anchorMin = new Vector2(0f, 1f);
        headerRect.anchorMax = new Vector2(1f, 1f);
        headerRect.pivot = new Vector2(0.5f, 1f);
        headerRect.anchoredPosition = Vector2.zero;
        // Stretched anchors with zero width delta give full window width; the height is pinned at
        // 40 from the top.
        headerRect.sizeDelta = new Vector2(0f, headerHeight);
        Image headerImage = header.AddComponent<Image>();
        Sliced(headerImage, MachineryStyle.BevelFrame, Color.white);

        GameObject titleGo = NewRect("title", header.transform);
        // Both sides are inset by CloseSize + 8 = 40, so the centered title stays centered and
        // never runs under the close button.
        Stretch((RectTransform)titleGo.transform, CloseSize + 8f, CloseSize + 8f, 0f, 0f);
        TextMeshProUGUI title = titleGo.AddComponent<TextMeshProUGUI>();
        InitText(title, TitleSize, MachineryStyle.TITLE_TEXT, HorizontalAlignmentOptions.Center, true, false);
        // This has to come after InitText, which would otherwise set the overflow mode back to
        // Overflow.
        title.overflowMode = TextOverflowModes.Ellipsis;

        GameObject closeGo = NewRect("close", header.transform);
        RectTransform closeRect = (RectTransform)closeGo.transform;
        closeRect.anchorMin = new Vector2(1f, 1f);
        closeRect.anchorMax = new Vector2(1f, 1f);
        closeRect.pivot = new Vector2(1f, 1f);
        // A 32px button 4px in from the top gives 4 + 32 + 4 = 40, the header height, so it sits
        // vertically centered.
        closeRect.anchoredPosition = new Vector2(-4f, -4f);
        closeRect.sizeDelta = new Vector2(CloseSize, CloseSize);
        Image closeImage = closeGo.AddComponent<Image>();
        closeImage.sprite = CloseNormal;
        closeImage.type = Image.Type.Simple;
        Button close = closeGo.AddComponent<Button>();
        // Hover and pressed share one sprite.
        SpriteSwap(close, closeImage, CloseHover, CloseHover);

        // The rule FCR documents are separated by — without it the header
        // ran straight into the content area.
        GameObject ruleGo = NewRect("rule", root.transform);
        RectTransform ruleRect = (RectTransform)ruleGo.transform;
        ruleRect.anchorMin = new Vector2(0f, 1f);
        ruleRect.anchorMax = new Vector2(1f, 1f);
        ruleRect.pivot = new Vector2(0.5f, 1f);
        // The rule's top edge starts at y = -40, directly under the header band.
        ruleRect.anchoredPosition = new Vector2(0f, -headerHeight);
        // A width delta of -16 on stretched anchors insets the rule by 8 on each side.
        ruleRect.sizeDelta = new Vector2(-inset * 2f, ruleHeight);
        Image ruleImage = ruleGo.AddComponent<Image>();
        Flat(ruleImage, MachineryStyle.RULE);
        ruleImage.raycastTarget = false;

        // Content area below the rule. Children lay out top-down in authoring
        // order; the framework drives every dynamic change.
        GameObject contentGo = NewRect("content", root.transform);
        RectTransform contentRect = (RectTransform)contentGo.transform;
        // Top offset 40 + 2 + 16 = 58 puts the content 16 below the rule.
        Stretch(contentRect, ContentPad, ContentPad, headerHeight + ruleHeight + ContentPad, ContentPad);
        VerticalLayoutGroup layout = contentGo.AddComponent<VerticalLayoutGroup>();
        layout.spacing = 8f;
        layout.childAlignment = TextAnchor.UpperLeft;
        // Children take their own min and preferred sizes; because force-expand is off, leftover
        // space is not spread among them.
        layout.childControlWidth = true;
        layout.childControlHeight = true;
        layout.childForceExpandWidth = false;
        layout.childForceExpandHeight = false;

        // Added to the root, so a drag anywhere on the window chrome is handled here.
        UIDragHandler drag = root.AddComponent<UIDragHandler>();

        // The frame component only holds references. Content, title text, close action and drag
        // all reach the framework through it.
        CustomUIWindowFrame frame = root.AddComponent<CustomUIWindowFrame>();
        frame.contentRoot = contentRect;
        frame.titleText = title;
        frame.closeButton = close;
        frame.dragHandle = drag;

        return root;
    }

    /// <summary>
    /// A declarative element, Machinery-skinned. null for kinds this style
    /// does not draw.
    /// </summary>
    public static GameObject Create(CustomUIManager.ElementKind kind, Transform parent)
    {
        // Any kind not listed here falls through to null, and callers must handle that.
        switch (kind)
        {
            case CustomUIManager.ElementKind.Label:
                return CreateText(parent, "label", BodySize, MachineryStyle.BODY_TEXT, false);
            case CustomUIManager.ElementKind.Header:
                return CreateText(parent, "header", TitleSize, MachineryStyle.TITLE_TEXT, true);
            case CustomUIManager.ElementKind.Warning:
                // Warning text reuses the progress bar's danger fill color.
                return CreateText(parent, "warning", BodySize, MachineryStyle.PROGRESS_FILL_DANGER, false);
            case CustomUIManager.ElementKind.Button:
                return CreateButton(parent);
            case CustomUIManager.ElementKind.CloseButton:
                return CreateCloseButton(parent);
            case CustomUIManager.ElementKind.Image:
                return CreateImage(parent);
            case CustomUIManager.ElementKind.Toggle:
                return CreateToggle(parent);
            case CustomUIManager.ElementKind.Slider:
                return CreateSlider(parent);
            case CustomUIManager.ElementKind.Separator:
                return CreateSeparator(parent);
            case CustomUIManager.ElementKind.Panel:
                return CreatePanel(parent);
            case CustomUIManager.ElementKind.ProgressBar:
                return CreateProgressBar(parent);
        }
        return null;
    }

    /// <summary>
    /// Reskins an element a mod edited in place through its accessor
    /// properties: image plates become notched-plate slices, text takes the
    /// right font, color, and size, and scrollbar handles get the same
    /// treatment as the slider fill.
    /// </summary>
    public static void Reskin(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        // Passing true includes inactive children. Every image is replaced, including ones that
        // carried their own sprite.
        Image[] images = go.GetComponentsInChildren<Image>(true);
        for (int i = 0; i < images.Length; i++)
        {
            // Sliced, not Flat — Simple would stretch the bevel art and
            // squash its corners at any aspect but a perfect square.
            Sliced(images[i], MachineryStyle.PlateNotched, MachineryStyle.SLIDER_TRACK);
        }

        // A null font leaves the existing font in place. Every text, headers included, is forced
        // to body size and color.
        TextMeshProUGUI[] texts = go.GetComponentsInChildren<TextMeshProUGUI>(true);
        for (int i = 0; i < texts.Length; i++)
        {
            TMP_FontAsset font = Font();
            if (font != null)
            {
                texts[i].font = font;
            }
            texts[i].color = MachineryStyle.BODY_TEXT;
            texts[i].fontSize = BodySize;
        }

        // Scrollbar handles live on the scrollbar object, the visible thumb
        // on its handle.
        Scrollbar[] scrollbars = go.GetComponentsInChildren<Scrollbar>(true);
        // This pass must run after the image pass above, which has already turned each handle into
        // a track-colored plate.
        for (int i = 0; i < scrollbars.Length; i++)
        {
            Image handle = scrollbars[i].handleRect != null ? scrollbars[i].handleRect.GetComponent<Image>() : null;
            if (handle != null)
            {
                Sliced(handle, MachineryStyle.PlateNotched, MachineryStyle.SLIDER_FILL);
            }
        }
    }

    // --- Element constructors ---------------------------------------------

    private static GameObject CreateText(Transform parent, string name, float size, Color color, bool uppercase)
    {
        GameObject go = NewRect(name, parent);
        TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
        InitText(text, size, color, HorizontalAlignmentOptions.Left, uppercase, true);

        LayoutElement layout = go.AddComponent<LayoutElement>();
        // Line box of about 1.6 × size, rounded up: 16 → 25.6 → 26, and 20 → 32.
        layout.minHeight = Mathf.Ceil(size * LINE_HEIGHT_FACTOR);
        return go;
    }

    private static GameObject CreateButton(Transform parent)
    {
        GameObject go = NewRect("button", parent);

        Image image = go.AddComponent<Image>();
        Sliced(image, MachineryStyle.ButtonNormal, Color.white);
        image.raycastTarget = true;

        Button button = go.AddComponent<Button>();
        SpriteSwap(button, image, MachineryStyle.ButtonHover, MachineryStyle.ButtonPressed);

        HorizontalLayoutGroup layout = go.AddComponent<HorizontalLayoutGroup>();
        // 6 × 2 = 12px of padding on the left and right of the label.
        int hpad = Mathf.RoundToInt(6f * SCALE);
        layout.padding = new RectOffset(hpad, hpad, 0, 0);
        layout.childAlignment = TextAnchor.MiddleCenter;
        layout.childControlWidth = true;
        layout.childControlHeight = true;
        layout.childForceExpandWidth = false;
        layout.childForceExpandHeight = false;

        LayoutElement element = go.AddComponent<LayoutElement>();
        element.minHeight = ButtonHeight;
        element.preferredHeight = ButtonHeight;
        // Minimum width 32. The height is fixed at 32 because min and preferred are equal.
        element.minWidth = 16f * SCALE;

        GameObject textGo = NewRect("label", go.transform);
        TextMeshProUGUI text = textGo.AddComponent<TextMeshProUGUI>();
        // The label has no LayoutElement, so the layout group sizes it from the text's preferred
        // size, and the button grows with the label.
        InitText(text, ButtonTextSize, MachineryStyle.BUTTON_TEXT, HorizontalAlignmentOptions.Center, false, false);

        return go;
    }

    private static GameObject CreateCloseButton(Transform parent)
    {
        GameObject go = NewRect("close_button", parent);

        Image image = go.AddComponent<Image>();
        image.sprite = CloseNormal;
        // Simple, not Sliced: the close glyph is drawn whole at the rect size.
        image.type = Image.Type.Simple;
        image.raycastTarget = true;

        Button button = go.AddComponent<Button>();
        SpriteSwap(button, image, CloseHover, CloseHover);

        LayoutElement element = go.AddComponent<LayoutElement>();
        element.minWidth = CloseSize;
        element.minHeight = CloseSize;
        element.preferredWidth = CloseSize;
        element.preferredHeight = CloseSize;
        return go;
    }

    private static GameObject CreateImage(Transform parent)
    {
        GameObject go = NewRect("image", parent);
        Image image = go.AddComponent<Image>();            // the scaffold assigns the sprite
        image.raycastTarget = false;
        image.preserveAspect = true;
        go.AddComponent<LayoutElement>();                  // consumers set preferred size
        return go;
    }

    private static GameObject CreateToggle(Transform parent)
    {
        // 16 × 2 = 32px square radio.
        const float size = 16f * SCALE;

        GameObject container = NewRect("toggle", parent);
        HorizontalLayoutGroup group = container.AddComponent<HorizontalLayoutGroup>();
        // A 12px gap between the radio and its label.
        group.spacing = 6f * SCALE;
        group.childAlignment = TextAnchor.MiddleLeft;
        group.childControlWidth = true;
        group.childControlHeight = true;
        group.childForceExpandWidth = false;
        group.childForceExpandHeight = false;

        LayoutElement element = container.AddComponent<LayoutElement>();
        element.minHeight = size;
        element.preferredHeight = size;

        // The radio renders at native size rather than as stretched 9-slice art.
        GameObject background = NewRect("Background", container.transform);
        Image backgroundImage = background.AddComponent<Image>();
        backgroundImage.sprite = MachineryStyle.RadioOff;
        backgroundImage.type = Image.Type.Simple;
        backgroundImage.raycastTarget = true;

        LayoutElement bgElement = background.AddComponent<LayoutElement>();
        bgElement.minWidth = size;
        bgElement.minHeight = size;
        bgElement.preferredWidth = size;
        bgElement.preferredHeight = size;

        // A dot, not FCR's "x" — the radio reads as a circle in the base game.
        GameObject checkmark = NewRect("Checkmark", background.transform);
        // Fills the background exactly. The Toggle shows or hides this graphic to match isOn.
        Stretch((RectTransform)checkmark.transform, 0f, 0f, 0f, 0f);
        Image checkmarkImage = checkmark.AddComponent<Image>();
        checkmarkImage.sprite = MachineryStyle.RadioOn;
        checkmarkImage.type = Image.Type.Simple;
        checkmarkImage.raycastTarget = false;

        GameObject labelGo = NewRect("Label", container.transform);
        TextMeshProUGUI label = labelGo.AddComponent<TextMeshProUGUI>();
        InitText(label, BodySize, MachineryStyle.BODY_TEXT, HorizontalAlignmentOptions.Left, true, false);
        // The one text left clickable. Pointer events from the label reach the Toggle on the
        // container, so clicking the label toggles.
        label.raycastTarget = true;

        Toggle toggle = container.AddComponent<Toggle>();
        // Sprite swaps apply to the background only; the checkmark is left to the on/off state.
        toggle.targetGraphic = backgroundImage;
        toggle.graphic = checkmarkImage;
        toggle.transition = Selectable.Transition.SpriteSwap;
        SpriteState toggleState = toggle.spriteState;
        toggleState.highlightedSprite = MachineryStyle.RadioOffHover;
        toggleState.pressedSprite = MachineryStyle.RadioPressed;
        toggleState.selectedSprite = null;
        toggle.spriteState = toggleState;

        return container;
    }

    private static GameObject CreateSlider(Transform parent)
    {
        // Thumb 32 × 16 over an 8px slot.
        const float handleSize = 16f * SCALE;
        const float handleHeight = 8f * SCALE;
        const float slotHeight = 4f * SCALE;

        GameObject go = NewRect("slider", parent);
        LayoutElement element = go.AddComponent<LayoutElement>();
        // 24 × 8 = 192px minimum width; flexibleWidth lets it fill the row.
        element.minWidth = 24f * 8f;                       // 24 design pixels at the 8px label scale
        // Max(16, 16) = 16. The minimum is set equal to it, so the height is fixed.
        element.preferredHeight = Mathf.Max(handleHeight, 8f * SCALE);
        element.minHeight = element.preferredHeight;
        element.flexibleWidth = 1f;

        // FCR's arrangement (MachinerySlider): the Background track is a
        // 2px-bordered slot whose empty-track child spans the inner area,
        // and the fill area sits ON TOP of the track at its own vertical
        // center — the handle slide area centers on the full background,
        // so a background-height fill pulled the thumb down out of the track.
        float track = 2f;
        GameObject background = NewRect("Background", go.transform);
        RectTransform backgroundRect = (RectTransform)background.transform;
        backgroundRect.anchorMin = new Vector2(0f, 0.5f);
        backgroundRect.anchorMax = new Vector2(1f, 0.5f);
        backgroundRect.pivot = new Vector2(0.5f, 0.5f);
        backgroundRect.anchoredPosition = Vector2.zero;
        backgroundRect.sizeDelta = new Vector2(0f, slotHeight);
        Image backgroundImage = background.AddComponent<Image>();
        Sliced(backgroundImage, MachineryStyle.PlateNotched, MachineryStyle.SLIDER_TRACK);
        backgroundImage.raycastTarget = true;

        GameObject empty = NewRect("Empty", background.transform);
        // Inset by 2 on each side, so an 8px slot leaves a 4px inner strip.
        Stretch((RectTransform)empty.transform, track, track, track, track);
        Image emptyImage = empty.AddComponent<Image>();
        Flat(emptyImage, MachineryStyle.SLIDER_EMPTY);
        emptyImage.raycastTarget = false;

        GameObject fillArea = NewRect("Fill Area", go.transform);
        RectTransform fillAreaRect = (RectTransform)fillArea.transform;
        fillAreaRect.anchorMin = new Vector2(0f, 0.5f);
        fillAreaRect.anchorMax = new Vector2(1f, 0.5f);
        fillAreaRect.pivot = new Vector2(0.5f, 0.5f);
        fillAreaRect.anchoredPosition = Vector2.zero;
        // Width shrinks by 4 and height is 8 - 4 = 4, matching the Empty strip's inner rect so the
        // fill exactly covers it.
        fillAreaRect.sizeDelta = new Vector2(-2f * track, slotHeight - 2f * track);

        GameObject fill = NewRect("Fill", fillArea.transform);
        RectTransform fillRect = (RectTransform)fill.transform;
        // The Slider moves this rect's anchors to follow the value.
        Stretch(fillRect, 0f, 0f, 0f, 0f);
        Image fillImage = fill.AddComponent<Image>();
        Flat(fillImage, MachineryStyle.SLIDER_FILL);
        fillImage.raycastTarget = false;

        // The handle slide area is inset by half the handle size each side —
        // the thumb stays off the track ends instead of hanging half outside them.
        GameObject slideArea = NewRect("Handle Slide Area", go.transform);
        // Inset 16 = half the thumb width at each end.
        Stretch((RectTransform)slideArea.transform, handleSize * 0.5f, handleSize * 0.5f, 0f, 0f);
        GameObject handle = NewRect("Handle", slideArea.transform);
        RectTransform handleRect = (RectTransform)handle.transform;
        // The Slider repositions these anchors along the slide area as the value changes.
        handleRect.anchorMin = new Vector2(0f, 0.5f);
        handleRect.anchorMax = new Vector2(0f, 0.5f);
        handleRect.pivot = new Vector2(0.5f, 0.5f);
        handleRect.sizeDelta = new Vector2(handleSize, handleHeight);
        Image handleImage = handle.AddComponent<Image>();
        handleImage.sprite = MachineryStyle.SliderThumbNormal;
        handleImage.type = Image.Type.Simple;
        handleImage.preserveAspect = true;
        handleImage.raycastTarget = true;

        // Added after its children so fillRect and handleRect can be assigned right away; the
        // range is left at the default 0..1.
        Slider slider = go.AddComponent<Slider>();
        slider.fillRect = fillRect;
        slider.handleRect = handleRect;
        slider.targetGraphic = handleImage;
        slider.direction = Slider.Direction.LeftToRight;
        slider.transition = Selectable.Transition.SpriteSwap;
        SpriteState sliderState = slider.spriteState;
        sliderState.highlightedSprite = MachineryStyle.SliderThumbHover;
        // Pressed reuses the hover sprite.
        sliderState.pressedSprite = MachineryStyle.SliderThumbHover;
        sliderState.selectedSprite = null;
        slider.spriteState = sliderState;

        return go;
    }

    private static GameObject CreateSeparator(Transform parent)
    {
        GameObject go = NewRect("separator", parent);
        Image image = go.AddComponent<Image>();
        Flat(image, MachineryStyle.RULE);
        image.raycastTarget = false;

        LayoutElement element = go.AddComponent<LayoutElement>();
        // 2px tall. flexibleWidth is needed because the content layout does not force-expand
        // width.
        element.minHeight = 2f;
        element.preferredHeight = 2f;
        element.flexibleWidth = 1f;
        return go;
    }

    private static GameObject CreatePanel(Transform parent)
    {
        GameObject go = NewRect("panel", parent);
        Image image = go.AddComponent<Image>();
        Sliced(image, MachineryStyle.BevelFrame, Color.white);
        // Unlike the window root, a panel does not absorb clicks.
        image.raycastTarget = false;
        return go;
    }

    private static GameObject CreateProgressBar(Transform parent)
    {
        // A 16px bar with a 4px inset, leaving an 8px fill height.
        const float barHeight = 8f * SCALE;
        const float inset = 2f * SCALE;

        GameObject go = NewRect("progress", parent);
        Image frame = go.AddComponent<Image>();
        Sliced(frame, MachineryStyle.ProgressFrame, Color.white);
        frame.raycastTarget = false;

        LayoutElement element = go.AddComponent<LayoutElement>();
        element.minHeight = barHeight;
        element.preferredHeight = barHeight;
        // 140px minimum width.
        element.minWidth = 70f * 2f;
        element.flexibleWidth = 1f;

        GameObject fillGo = NewRect("fill", go.transform);
        Stretch((RectTransform)fillGo.transform, inset, inset, inset, inset);
        Image fill = fillGo.AddComponent<Image>();
        Flat(fill, MachineryStyle.PROGRESS_FILL);
        // Must follow Flat, which sets Simple. Filled routes CustomUIProgressBar through
        // fillAmount, and fillAmount starts at 1, so the bar shows full until SetProgress is
        // called.
        fill.type = Image.Type.Filled;
        fill.fillMethod = Image.FillMethod.Horizontal;
        fill.fillOrigin = 0;
        fill.raycastTarget = false;

        CustomUIProgressBar bar = go.AddComponent<CustomUIProgressBar>();
        bar.fillImage = fill;
        return go;
    }

    // --- Construction helpers ---------------------------------------------

    private static GameObject NewRect(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // false keeps the local values, so anchors and offsets set afterwards are not adjusted for
        // the parent's transform.
        go.transform.SetParent(parent, false);
        return go;
    }

    private static void Stretch(RectTransform rect, float left, float right, float top, float bottom)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.pivot = new Vector2(0.5f, 0.5f);
        // Right and top are negated, so all four arguments are inward insets: Stretch(r, 8, 8, 0,
        // 0) leaves 8px on each side.
        rect.offsetMin = new Vector2(left, bottom);
        rect.offsetMax = new Vector2(-right, -top);
    }

    private static void Sliced(Image image, Sprite sprite, Color color)
    {
        image.sprite = sprite;
        image.type = Image.Type.Sliced;
        // 0.5 halves pixels per unit, drawing the slice borders twice as large to match the 2x
        // art.
        image.pixelsPerUnitMultiplier = PPU_MULTIPLIER;
        image.color = color;
    }

    private static void Flat(Image image, Color color)
    {
        // A plain white sprite tinted by color gives a solid block.
        image.sprite = MachineryStyle.White;
        image.type = Image.Type.Simple;
        image.color = color;
    }

    private static void SpriteSwap(Selectable selectable, Image target, Sprite hover, Sprite pressed)
    {
        selectable.targetGraphic = target;
        selectable.transition = Selectable.Transition.SpriteSwap;
        SpriteState state = selectable.spriteState;
        state.highlightedSprite = hover;
        state.pressedSprite = pressed;
        // A null selected sprite keeps the control from staying in its hover art after a click
        // leaves it selected.
        state.selectedSprite = null;
        selectable.spriteState = state;
    }

    private static void InitText(TextMeshProUGUI text, float size, Color color,
        HorizontalAlignmentOptions horizontal, bool uppercase, bool wrap)
    {
        TMP_FontAsset font = Font();
        if (font != null)
        {
            text.font = font;
        }
        text.fontSize = size;
        text.color = color;
        // UpperCase changes only how the text is drawn; the stored text keeps its case.
        text.fontStyle = uppercase ? FontStyles.UpperCase : FontStyles.Normal;
        text.horizontalAlignment = horizontal;
        text.verticalAlignment = VerticalAlignmentOptions.Middle;
        text.enableWordWrapping = wrap;
        text.overflowMode = wrap ? TextOverflowModes.Overflow : TextOverflowModes.Overflow;
        text.enableAutoSizing = false;
        text.richText = true;
        // Text never blocks clicks by default. The toggle label turns this back on.
        text.raycastTarget = false;
    }
}
