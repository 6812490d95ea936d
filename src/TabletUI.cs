using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

// Primitive builders for the whole tablet. Every screen is assembled from the same
// pieces (frame, button, checkbox, footer row, tag, localized text), so they get
// built in one place.
public static class TabletUI
{
    // -- raw rects and images ------------------------------------------------------

    // Destroys every child of a container, so a panel can be cleared before it is rebuilt.
    public static void ClearChildren(RectTransform container)
    {
        if (container == null)
            return;

        // Destroy is deferred to the end of the frame, so childCount does not shrink inside this
        // loop and the children still exist for the rest of the frame; anything counting children
        // right after this call still sees them.
        for (int i = container.childCount - 1; i >= 0; i--)
            UnityEngine.Object.Destroy(container.GetChild(i).gameObject);
    }

    public static RectTransform NewRect(Transform parent, string name, float x, float y, float width, float height)
    {
        GameObject gameObject = new GameObject(name, new Type[] { typeof(RectTransform) });
        // worldPositionStays is false, so the rect keeps the local coordinates SetRect gives it
        // instead of being adjusted to its old world position.
        gameObject.transform.SetParent(parent, false);

        RectTransform rect = gameObject.transform as RectTransform;
        WildNetworkUI.SetRect(rect, x, y, width, height);
        return rect;
    }

    public static Image NewImage(Transform parent, string name, float x, float y, float width, float height, Sprite sprite, Color color, bool raycast = false)
    {
        Image image = NewRect(parent, name, x, y, width, height).gameObject.AddComponent<Image>();
        WildNetworkUI.ApplySprite(image, sprite, color);
        // Off by default so decorative images do not swallow pointer events meant for the widget
        // underneath.
        image.raycastTarget = raycast;
        return image;
    }

    // A solid rectangle with no sprite.
    public static Image NewFlat(Transform parent, string name, float x, float y, float width, float height, Color color, bool raycast = false)
    {
        return NewImage(parent, name, x, y, width, height, null, color, raycast);
    }

    public static Image NewStretched(Transform parent, string name, Sprite sprite, Color color)
    {
        // The zero size does not matter: Stretch replaces it with full-parent anchors.
        Image image = NewImage(parent, name, 0f, 0f, 0f, 0f, sprite, color);
        Stretch(image.rectTransform);
        return image;
    }

    public static void Stretch(RectTransform rect, float inset = 0f)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.pivot = new Vector2(0.5f, 0.5f);
        // With inset 4, the rect sits 4 px inside its parent on every side.
        rect.offsetMin = new Vector2(inset, inset);
        rect.offsetMax = new Vector2(-inset, -inset);
    }

    // -- text ----------------------------------------------------------------------

    public static TMP_FontAsset Font(TabletSkin skin, FontLoader.FontRole role)
    {
        if (role == FontLoader.FontRole.Lubrifont)
            return skin.fontLubrifont;

        // Noto_Sans_Normal falls back to the medium font when the skin has no regular one; every
        // role other than Lubrifont ends on the medium font.
        if (role == FontLoader.FontRole.Noto_Sans_Normal && skin.fontNotoRegular != null)
            return skin.fontNotoRegular;

        return skin.fontNotoMedium;
    }

    // A localization-aware label. It is built inactive and only switched on once the
    // localization components have been added and configured.
    public static TextMeshProUGUI NewText(TabletSkin skin, Transform parent, string name, float x, float y, float width, float height,
        FontLoader.FontRole role, float size, Color color, TextAlignmentOptions alignment = TextAlignmentOptions.Left, bool wrap = false)
    {
        GameObject gameObject = new GameObject(name, new Type[] { typeof(RectTransform) });
        // Components added to an inactive object do not run Awake or OnEnable until it is
        // activated, so the localizer only starts after ChangeFontOnly and fontRole are set below.
        gameObject.SetActive(false);
        gameObject.transform.SetParent(parent, false);
        WildNetworkUI.SetRect(gameObject.transform as RectTransform, x, y, width, height);

        TextMeshProUGUI text = gameObject.AddComponent<TextMeshProUGUI>();
        text.font = Font(skin, role);
        text.fontSize = size;
        text.color = color;
        text.alignment = alignment;
        text.enableWordWrapping = wrap;
        text.enableAutoSizing = false;
        text.overflowMode = TextOverflowModes.Overflow;
        // Labels never take raycasts, so hover and clicks pass through to the row, button or plate
        // beneath.
        text.raycastTarget = false;
        text.richText = true;

        gameObject.AddComponent<LocalizeStringEvent>();
        TMPLocalizer localizer = gameObject.AddComponent<TMPLocalizer>();
        localizer.ChangeFontOnly = true;
        localizer.fontRole = role;

        // This activates only the object itself; under an inactive parent it stays inactive in the
        // hierarchy, which MeasureWidth warns about.
        gameObject.SetActive(true);
        return text;
    }

    public static void AutoSize(TextMeshProUGUI text, float minSize = 10f)
    {
        WildNetworkUI.AutoSize(text, minSize);
    }

    // Forces a mesh update so the preferred width is valid right after the text is set,
    // and returns it rounded up to a whole pixel.
    public static float MeasureWidth(TextMeshProUGUI text, string content)
    {
        if (!text.gameObject.activeInHierarchy)
            Debug.LogWarning($"[TabletUI] Measuring '{content}' under an inactive parent ({text.transform.parent.name}): the width will be wrong. Activate the host before building into it.");

        // Assigning only when different avoids marking the text dirty for nothing.
        if (text.text != content)
            text.text = content;

        text.ForceMeshUpdate(true, true);
        // Example: a preferred width of 57.2 returns 58.
        return Mathf.Ceil(text.preferredWidth);
    }

    public static string Credits(long value)
    {
        return value.ToString() + GeneralHelper.CreditIcon(false);
    }

    // -- tooltips --------------------------------------------------------------------

    // Makes the target hoverable (adding an invisible graphic if it has none) and attaches
    // a tooltip trigger with the given text provider.
    public static TabletTooltipTrigger AddTooltip(GameObject target, Func<string> provider)
    {
        // A raycast needs a Graphic; a fully transparent Image still receives pointer events.
        if (target.GetComponent<Graphic>() == null)
        {
            Image hit = target.AddComponent<Image>();
            hit.color = Color.clear;
            hit.raycastTarget = true;
        }
        else
        {
            // This overrides the raycast-off default that NewImage and NewText set.
            target.GetComponent<Graphic>().raycastTarget = true;
        }

        // Each call adds a further trigger component to the target.
        TabletTooltipTrigger trigger = target.AddComponent<TabletTooltipTrigger>();
        trigger.provider = provider;
        return trigger;
    }

    // -- tags, info rows, section headers -------------------------------------------

    // A tag is a coloured plate with a label on it and, optionally, an icon after the label;
    // returns the width of the whole thing.
    public struct TagSpec
    {
        public string text;
        public Color background;
        public Color textColor;
        public Sprite icon;
        public Func<string> tooltip;

        public TagSpec(string text, Color background, Color textColor, Sprite icon = null, Func<string> tooltip = null)
        {
            this.text = text;
            this.background = background;
            this.textColor = textColor;
            this.icon = icon;
            this.tooltip = tooltip;
        }
    }

    // The orange 'i' next to a row's label.
    public static Image InfoIcon(Transform parent, float x, float y, Sprite sprite, Func<string> tooltip)
    {
        Image image = NewImage(parent, "Info", x, y, 14f, 14f, sprite, Color.white, true);
        // Without a tooltip the icon is still a raycast target and blocks pointer events beneath
        // it.
        if (tooltip != null)
            AddTooltip(image.gameObject, tooltip);
        return image;
    }

    public static float Tag(TabletSkin skin, Transform parent, float x, float y, TagSpec spec)
    {
        RectTransform rect = NewRect(parent, "Tag", x, y, 10f, 23f);
        Image plate = NewStretched(rect, "Plate", skin.tagRounded, spec.background);
        // Only a tag with something to say is hoverable.
        plate.raycastTarget = spec.tooltip != null;

        TextMeshProUGUI text = NewText(skin, rect, "Text", 4f, 0f, 10f, 23f,
            FontLoader.FontRole.Noto_Sans, 16f, spec.textColor, TextAlignmentOptions.Left);
        text.text = spec.text;

        float width = MeasureWidth(text, spec.text);
        // The label rect is sized to the measured text plus 2 px.
        text.rectTransform.sizeDelta = new Vector2(width + 2f, 23f);

        // Layout is 4 px padding, the text, 4 px padding. Example: text 50 wide gives 58; with an
        // icon, the icon sits at 56 and the tag ends at 74, the text width plus 24.
        float cursor = 4f + width + 4f;
        if (spec.icon != null)
        {
            float iconX = 4f + width + 2f;
            NewImage(rect, "Icon", iconX, 4.5f, 14f, 14f, spec.icon, Color.white);
            cursor = iconX + 14f + 4f;
        }

        rect.sizeDelta = new Vector2(cursor, 23f);

        if (spec.tooltip != null)
            AddTooltip(plate.gameObject, spec.tooltip);

        // The return value equals the width given to the tag rect.
        return cursor;
    }

    // An info row: the header label on the left, and its tags in the value column,
    // wrapping downwards. Returns the height the row used.
    //
    // Each tag is first built on a throwaway probe to measure its real width, so the wrap
    // decision uses the same widths the row will actually draw.
    public static float InfoRow(TabletSkin skin, Transform host, float y, string label, IList<TagSpec> tags)
    {
        TextMeshProUGUI header = NewText(skin, host, "InfoLabel", 24f, y, 102f, 23f,
            FontLoader.FontRole.Noto_Sans, 16f, TabletStyle.INK, TextAlignmentOptions.Left);
        header.text = label;
        AutoSize(header);

        float cursor = 0f;
        float lineHeight = 0f;
        for (int i = 0; i < tags.Count; i++)
        {
            // MeasureWidth needs an active hierarchy, so the probe is parented under host rather
            // than left detached.
            RectTransform probe = NewRect(host, "Probe", 0f, 0f, 0f, 0f);
            float width = Tag(skin, probe, 0f, 0f, tags[i]);
            // The probe is only destroyed at the end of the frame; until then it stays a zero-size
            // child of host.
            UnityEngine.Object.Destroy(probe.gameObject);

            // The value column is 368 px wide, 138 to 506. A tag only wraps when the line already
            // holds something, so a tag wider than the column gets a line of its own instead of an
            // empty line above it. Example: widths 200, 150 and 10 place the first two at 0 and
            // 208; the third would end at 376, so it wraps to y + 27.
            if (cursor > 0f && cursor + width > 368f)
            {
                cursor = 0f;
                // 27 is the 23 px tag height plus a 4 px gap.
                lineHeight += 27f;
            }

            Tag(skin, host, 138f + cursor, y + lineHeight, tags[i]);
            // 8 px gap between tags on a line.
            cursor += width + 8f;
        }

        // With no tags this still returns 23, the header's height.
        return lineHeight + 23f;
    }

    // A single value line. The label column is only drawn when a label is given; without
    // one the value starts at the left edge.
    public static float InfoLine(TabletSkin skin, Transform host, float y, string label, string value)
    {
        if (!string.IsNullOrEmpty(label))
        {
            TextMeshProUGUI header = NewText(skin, host, "InfoLabel", 24f, y, 102f, 23f,
                FontLoader.FontRole.Noto_Sans, 16f, TabletStyle.INK, TextAlignmentOptions.Left);
            header.text = label;
            AutoSize(header);
        }

        // 24 and 138 are the label and value column starts; the value runs to 506, so it is 482 px
        // wide without a label and 368 with one.
        float left = string.IsNullOrEmpty(label) ? 24f : 138f;
        float width = 506f - left;

        TextMeshProUGUI right = NewText(skin, host, "InfoValue", left, y, width, 23f,
            FontLoader.FontRole.Noto_Sans, 18f, TabletStyle.INK, TextAlignmentOptions.Left);
        right.text = value;
        AutoSize(right);

        // The height is fixed at 23 whatever the value's length.
        return 23f;
    }

    // -- list rows: hover highlight, click target, dotted separator ----------------

    // The wide cell a row is laid out in, with a fixed layout height.
    public static RectTransform RowRoot(Transform content, string name, float height)
    {
        RectTransform root = NewRect(content, name, 0f, 0f, 502f, height);
        LayoutElement layout = root.gameObject.AddComponent<LayoutElement>();
        // Preferred and min height both equal height, so a parent layout group gives the row
        // exactly that height; the 502 width is set directly.
        layout.preferredHeight = height;
        layout.minHeight = height;
        return root;
    }

    // The frame a hovered row is highlighted with, plus its bar.
    public static GameObject RowFrame(TabletSkin skin, RectTransform row, float boxHeight, float barHeight)
    {
        RectTransform frame = NewRect(row, "Frame", 0f, 0f, 502f, boxHeight);
        NewStretched(frame, "Border", skin.frame2, TabletStyle.INK);
        // An 8 px bar down the left edge.
        NewFlat(frame, "Bar", 0f, 0f, 8f, barHeight, TabletStyle.INK);
        return frame.gameObject;
    }

    // A whole-width list row: faded when refused, highlighted when hovered, clickable.
    public static TabletListRow ListRow(TabletSkin skin, Transform content, string name, string right,
        bool refused, Func<string> tooltip, Action onClick)
    {
        RectTransform root = RowRoot(content, "Row", 30f);
        // This clear image on root is what the row's pointer handlers and any tooltip are hit
        // through.
        Image hit = root.gameObject.AddComponent<Image>();
        hit.color = Color.clear;
        hit.raycastTarget = true;

        TabletListRow behaviour = root.gameObject.AddComponent<TabletListRow>();
        behaviour.onClick = onClick;
        // A row without an action shows no hover frame and ignores clicks.
        behaviour.selectable = onClick != null;

        RectTransform visuals = NewRect(root, "Visuals", 0f, 0f, 502f, 30f);

        // A refused row is still displayed, just muted.
        if (refused)
        {
            // The group sits on Visuals, not root, so the root hit image and the hover frame added
            // later are not muted and root keeps receiving pointer events.
            CanvasGroup refusedGroup = visuals.gameObject.AddComponent<CanvasGroup>();
            refusedGroup.alpha = 0.3f;
            refusedGroup.blocksRaycasts = false;
            refusedGroup.interactable = false;
        }

        TextMeshProUGUI nameText = NewText(skin, visuals, "Name", 12f, 0f, 360f, 28f,
            FontLoader.FontRole.Noto_Sans, 18f, TabletStyle.INK, TextAlignmentOptions.Left);
        nameText.text = name;
        AutoSize(nameText);

        TextMeshProUGUI rightText = NewText(skin, visuals, "Right", 368f, 0f, 130f, 28f,
            FontLoader.FontRole.Noto_Sans, refused ? 16f : 20f, TabletStyle.INK, TextAlignmentOptions.Right);
        rightText.text = right;
        AutoSize(rightText);

        // Rows are 30 high: 28 of content and a 2 px separator at the bottom.
        NewFlat(visuals, "Separator", 0f, 28f, 502f, 2f, TabletStyle.ROW_SEPARATOR);

        // The hover frame, hidden until the pointer enters the row.
        behaviour.hoverVisual = RowFrame(skin, root, 28f, 28f);
        // RowFrame is added after Visuals, so the frame draws on top of the row content.
        behaviour.hoverVisual.SetActive(false);

        if (tooltip != null)
            AddTooltip(root.gameObject, tooltip);

        return behaviour;
    }

    // A section heading above a list: an ink plate with centred text and an optional info icon.
    public static RectTransform SubHeader(TabletSkin skin, Transform content, string text, float height = 30f,
        Sprite icon = null, Func<string> tooltip = null, Color? textColor = null)
    {
        RectTransform root = RowRoot(content, "SubHeader", height);

        NewFlat(root, "Plate", 0f, 0f, 502f, height, TabletStyle.INK);

        TextMeshProUGUI label = NewText(skin, root, "Text", 0f, 0f, 502f, height,
            FontLoader.FontRole.Noto_Sans, height >= 38f ? 16f : 18f, textColor ?? TabletStyle.SUB_HEADER_TEXT, TextAlignmentOptions.Center);
        label.text = text;
        AutoSize(label);

        if (icon != null)
        {
            float width = MeasureWidth(label, text);
            // The centred text ends at (502 + width) / 2 and the icon starts 4 px after that.
            // Example: text 100 wide ends at 301, icon at 305.
            float ix = (502f + width) * 0.5f + 4f;
            InfoIcon(root, ix, (height - 14f) * 0.5f, icon, tooltip);

            // Shift the label and the icon left together so the pair stays centred.
            label.rectTransform.anchoredPosition = new Vector2(-9f, 0f);
            // The icon is taken as root's last child, so nothing may be added to root between
            // InfoIcon and this line.
            RectTransform iconRect = root.GetChild(root.childCount - 1) as RectTransform;
            // 9 is half of the 4 px gap plus the 14 px icon: with text 100 wide the pair spans 192
            // to 310, centred on 251.
            iconRect.anchoredPosition += new Vector2(-9f, 0f);
        }

        return root;
    }

    // A row holding a single line of text over a separator.
    public static RectTransform TextRow(TabletSkin skin, Transform content, string text, float size, Color color,
        TextAlignmentOptions alignment = TextAlignmentOptions.Left)
    {
        RectTransform root = RowRoot(content, "TextRow", 30f);
        TextMeshProUGUI label = NewText(skin, root, "Text", 4f, 0f, 494f, 28f,
            FontLoader.FontRole.Noto_Sans, size, color, alignment);
        label.text = text;
        AutoSize(label);
        NewFlat(root, "Separator", 0f, 28f, 502f, 2f, TabletStyle.ROW_SEPARATOR);
        return root;
    }

    // A label/value pair in the footer with a dotted line beneath it.
    public struct FooterRow
    {
        public TextMeshProUGUI label;
        public TextMeshProUGUI value;
        public Image dots;

        public void SetColor(Color color)
        {
            // The checks cover a default FooterRow whose fields are null; the dotted line keeps
            // its colour.
            if (label != null)
                label.color = color;
            if (value != null)
                value.color = color;
        }
    }

    // The value may be left empty and written later through the returned row.
    public static FooterRow FooterLine(TabletSkin skin, Transform footer, float y, string label, string value = "",
        Color? color = null)
    {
        Color colour = color ?? TabletStyle.INK;
        // 35 high is 33 of text and the 2 px dotted line.
        RectTransform root = NewRect(footer, "FooterRow", 12f, y, 506f, 35f);

        FooterRow row = new FooterRow();
        row.label = NewText(skin, root, "Label", 0f, 0f, 260f, 33f,
            FontLoader.FontRole.Noto_Sans, 20f, colour, TextAlignmentOptions.Left);
        row.label.text = label;
        AutoSize(row.label);

        // The value box starts at 206 while the label box ends at 260, so they overlap by 54 px;
        // the value is right-aligned to 506.
        row.value = NewText(skin, root, "Value", 206f, 0f, 300f, 33f,
            FontLoader.FontRole.Noto_Sans, 24f, colour, TextAlignmentOptions.Right);
        row.value.text = value;
        AutoSize(row.value);

        row.dots = NewImage(root, "Dots", 2f, 33f, 502f, 2f, skin.dottedLine, TabletStyle.INK);
        // Tiled repeats the dot pattern along the 502 px instead of stretching one copy.
        row.dots.type = Image.Type.Tiled;

        return row;
    }

    // -- buttons -------------------------------------------------------------------

    // Turns off Unity's keyboard navigation, so arrow keys and Submit do not move focus
    // between or re-activate these selectables.
    public static void NoKeyboardFocus(params Selectable[] selectables)
    {
        foreach (Selectable selectable in selectables)
        {
            // Null entries are skipped.
            if (selectable != null)
                selectable.navigation = new Navigation { mode = Navigation.Mode.None };
        }
    }

    private static TabletButton BuildButton(TabletSkin skin, Transform parent, string name,
        float x, float y, float width, float height, TabletButton.Kind kind, string label, Action onClick)
    {
        RectTransform root = NewRect(parent, name, x, y, width, height);
        TabletButton behaviour = root.gameObject.AddComponent<TabletButton>();
        behaviour.kind = kind;

        behaviour.background = root.gameObject.AddComponent<Image>();
        behaviour.background.raycastTarget = true;
        behaviour.group = root.gameObject.AddComponent<CanvasGroup>();

        behaviour.button = root.gameObject.AddComponent<Button>();
        // The background covers the whole root, so the full button area is clickable.
        behaviour.button.targetGraphic = behaviour.background;
        // No built-in transition: Refresh sets every colour, and a Button tint would fight it.
        behaviour.button.transition = Selectable.Transition.None;
        NoKeyboardFocus(behaviour.button);
        if (onClick != null)
            behaviour.button.onClick.AddListener(() => onClick());

        float ring = kind == TabletButton.Kind.Large ? 4f : 4f;
        behaviour.outer = NewStretched(root, "Outer", skin.frame2, TabletStyle.SCREEN);
        // Face is inset ring + 2 = 6 px and Inner ring = 4 px. Example at 256x42: Inner is 248x34
        // at 4, Face 244x30 at 6. Face is created before Inner, so Inner's frame sprite draws over
        // it.
        behaviour.face = NewImage(root, "Face", ring + 2f, ring + 2f, width - 2f * (ring + 2f), height - 2f * (ring + 2f), null, TabletStyle.INK);
        behaviour.inner = NewImage(root, "Inner", ring, ring, width - 2f * ring, height - 2f * ring, skin.frame2, TabletStyle.SCREEN);

        behaviour.label = NewText(skin, root, "Label", ring, ring, width - 2f * ring, height - 2f * ring,
            kind == TabletButton.Kind.Large ? FontLoader.FontRole.Lubrifont : FontLoader.FontRole.Noto_Sans,
            kind == TabletButton.Kind.Large ? 22f : 16f, TabletStyle.SCREEN, TextAlignmentOptions.Center);
        behaviour.label.text = label;
        AutoSize(behaviour.label, 12f);

        // Sets the initial colours and alpha through Refresh; without it the images keep their
        // default colours until the first hover.
        behaviour.SetInteractable(true);
        return behaviour;
    }

    // The large 42px-high button with a Lubrifont label; width defaults to 256.
    public static TabletButton BigButton(TabletSkin skin, Transform parent, float x, float y, string label,
        Action onClick, float width = 256f)
    {
        return BuildButton(skin, parent, "Button", x, y, width, 42f,
            TabletButton.Kind.Large, label, onClick);
    }

    // The small button with a Noto Sans label.
    public static TabletButton SmallButton(TabletSkin skin, Transform parent, float x, float y, float width, float height,
        string label, Action onClick)
    {
        return BuildButton(skin, parent, "SmallButton", x, y, width, height,
            TabletButton.Kind.Small, label, onClick);
    }

    // -- arrow buttons ---------------------------------------------------------------

    // A sprite-swap button: the hover sprite shows when highlighted or pressed.
    public static Button ArrowButton(Transform parent, string name, float x, float y, float size,
        Sprite normal, Sprite hover, Action onClick)
    {
        Component root = NewRect(parent, name, x, y, size, size);
        Image image = root.gameObject.AddComponent<Image>();
        image.sprite = normal;
        image.color = Color.white;
        image.raycastTarget = true;

        Button button = root.gameObject.AddComponent<Button>();
        button.targetGraphic = image;
        button.transition = Selectable.Transition.SpriteSwap;
        SpriteState state = button.spriteState;
        state.highlightedSprite = hover;
        state.pressedSprite = hover;
        // Selected and disabled reuse the normal sprite, so a button does not stay lit after a
        // click; SetArrowEnabled shows disabled by alpha instead.
        state.selectedSprite = normal;
        state.disabledSprite = normal;
        button.spriteState = state;

        NoKeyboardFocus(button);
        if (onClick != null)
            button.onClick.AddListener(() => onClick());

        return button;
    }

    // Disabled is the same sprite at 30% alpha.
    public static void SetArrowEnabled(Button button, bool enabled)
    {
        if (button == null)
            return;

        button.interactable = enabled;
        Image image = button.targetGraphic as Image;
        if (image != null)
            image.color = new Color(1f, 1f, 1f, enabled ? 1f : 0.3f);
    }

    // -- checkboxes -------------------------------------------------------------------

    // A 20px square: a frame with an 8x8 mark in the middle.
    public static TabletCheckbox Checkbox(TabletSkin skin, Transform parent, float x, float y, bool on, Action<bool> onChanged)
    {
        RectTransform root = NewRect(parent, "Checkbox", x, y, 20f, 20f);

        Image hit = root.gameObject.AddComponent<Image>();
        hit.color = Color.clear;
        hit.raycastTarget = true;

        TabletCheckbox behaviour = root.gameObject.AddComponent<TabletCheckbox>();
        behaviour.frame = NewStretched(root, "Frame", skin.frame2, TabletStyle.INK);

        float inset = 6f;
        // (20 - 8) / 2 = 6 centres the mark.
        behaviour.fill = NewFlat(root, "Fill", inset, inset, 8f, 8f, TabletStyle.INK);

        behaviour.button = root.gameObject.AddComponent<Button>();
        behaviour.button.targetGraphic = hit;
        behaviour.button.transition = Selectable.Transition.None;
        NoKeyboardFocus(behaviour.button);
        behaviour.button.onClick.AddListener(() => behaviour.Toggle());

        behaviour.onChanged = onChanged;
        behaviour.SetOn(on);
        return behaviour;
    }

    // -- frame sections ---------------------------------------------------------------

    // Lays out a frame body: an optional info row, an optional separator, then the body
    // filling the rest down to bodyBottom.
    public static void LayoutSection(TabletFrame frame, float infoHeight, bool withSeparator, float bodyBottom)
    {
        // The section starts 54 px down.
        float y = 54f;

        if (infoHeight > 0f)
        {
            WildNetworkUI.SetRect(frame.infoHost, 0f, y, 530f, infoHeight);
            frame.infoHost.gameObject.SetActive(true);
            // 16 px gap below the info row.
            y += infoHeight + 16f;
        }
        else
        {
            frame.infoHost.gameObject.SetActive(false);
        }

        if (withSeparator)
        {
            frame.separatorTop.gameObject.SetActive(true);
            WildNetworkUI.SetRect(frame.separatorTop.rectTransform, 0f, y, 530f, 2f);
            // The 2 px separator plus a 16 px gap.
            y += 18f;
        }
        else
        {
            frame.separatorTop.gameObject.SetActive(false);
        }

        // Clamped so a section whose upper content reaches past bodyBottom gets a zero-height
        // body. Example: info 50 high with a separator and bodyBottom 600 puts info at 54 to 104,
        // the separator at 120, and the body from 138, 462 high.
        float bodyHeight = Mathf.Max(0f, bodyBottom - y);
        WildNetworkUI.SetRect(frame.body, 0f, y, 530f, bodyHeight);

        // The arrows watermark is centred vertically in the body.
        if (frame.arrowsWatermark != null)
            WildNetworkUI.SetRect(frame.arrowsWatermark.rectTransform, 168f, y + (bodyHeight - 259f) * 0.5f, 194f, 259f);
    }

    public static void ScrollToTop(ScrollRect scroll)
    {
        if (scroll == null)
            return;

        // Newly instantiated rows need one layout pass before the scroll geometry is valid.
        Canvas.ForceUpdateCanvases();
        // 1 is the top in ScrollRect's normalized vertical position.
        scroll.verticalNormalizedPosition = 1f;
    }
}

// A button of one of two kinds, Large or Small, with hover, selected and disabled looks.
public class TabletButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public enum Kind { Large, Small }

    public Kind kind;
    public Image background;
    public Image outer;
    public Image inner;
    public Image face;
    public TextMeshProUGUI label;
    public Button button;
    public CanvasGroup group;

    private bool hovered;
    private bool selected;
    private bool interactable = true;

    public bool Interactable => interactable;

    public void SetInteractable(bool value)
    {
        interactable = value;
        if (button != null)
            button.interactable = value;
        if (!value)
            hovered = false;
        Refresh();
    }

    // A selected button stays fully opaque even when not interactable.
    public void SetSelected(bool value)
    {
        selected = value;
        Refresh();
    }

    public void SetLabel(string text)
    {
        if (label != null)
            label.text = text;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hovered = true;
        Refresh();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hovered = false;
        Refresh();
    }

    private void OnDisable()
    {
        // A button disabled while hovered comes back unlit.
        hovered = false;
        Refresh();
    }

    /// <summary>
    /// Every visual is recomputed from hovered, selected and interactable; all state changes route
    /// through here.
    /// </summary>
    private void Refresh()
    {
        // Pointer events still arrive while not interactable, so hover only lights an interactable
        // button.
        bool lit = hovered && interactable;

        if (group != null)
            group.alpha = interactable || selected ? 1f : (kind == Kind.Large ? 0.3f : 0.5f);

        if (kind == Kind.Large)
        {
            // Large buttons ignore selected for colour; only hover changes the face.
            if (background != null) background.color = TabletStyle.INK;
            if (face != null) face.color = lit ? TabletStyle.INK_HOVER : TabletStyle.INK;
        }
        else
        {
            // On Small buttons selected wins over hover.
            Color fill = selected ? TabletStyle.GREEN : (lit ? TabletStyle.INK_HOVER : TabletStyle.GREY_FACE);
            if (background != null) background.color = fill;
            if (face != null) face.color = fill;
        }
    }
}

// A whole-width list row as a click target: hovering shows the frame, and a click runs
// the assigned action.
public class TabletListRow : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public GameObject hoverVisual;
    public Action onClick;
    public bool selectable = true;
    public bool selected;

    public void OnPointerEnter(PointerEventData eventData)
    {
        // A selected row's frame is left to whoever sets selected; hover neither shows nor hides
        // it.
        if (selectable && !selected && hoverVisual != null)
            hoverVisual.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!selected && hoverVisual != null)
            hoverVisual.SetActive(false);
    }

    // Only the left button picks a row.
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        // An unselectable row ignores clicks even if onClick is set.
        if (!selectable)
            return;

        onClick?.Invoke();
    }

    private void OnDisable()
    {
        // Same rule on disable: a hover frame left on by a hidden row is cleared, a selected row's
        // is kept.
        if (!selected && hoverVisual != null)
            hoverVisual.SetActive(false);
    }
}

// Hover tooltips on any widget; the text comes from the provider each time it is shown.
public class TabletTooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Func<string> provider;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (TooltipManager._instance == null || provider == null)
            return;

        // The provider runs on every enter, so the text reflects the current state; null or empty
        // text shows nothing.
        string text = provider();
        if (string.IsNullOrEmpty(text))
            return;

        TooltipManager._instance.SetAndShowTooltip(text, this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (TooltipManager._instance != null)
            TooltipManager._instance.HideTooltip(this);
    }

    private void OnDisable()
    {
        // Also hides on disable, covering a widget hidden while hovered.
        if (TooltipManager._instance != null)
            TooltipManager._instance.HideTooltip(this);
    }
}
