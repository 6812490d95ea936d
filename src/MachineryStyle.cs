/*
 * Holds the shared pixel metrics and colors for the machinery UI, plus named sprites read from one
 * atlas. Colors are built at class initialization from six-digit hex strings. Sprite properties
 * call RenderHandler.LoadFromAtlas on every access. The helpers set up a TreeNodeRender's image,
 * placement and text in a common way, and measure text as whole pixels. ApplyInventoryStyle walks
 * an element tree through panels, intakes, stacks, tabs and grids, and applies the inventory style
 * to each inventory it reaches.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class MachineryStyle {
    /// <summary>
    /// This atlas path is passed to every sprite lookup made through Sprite(name).
    /// </summary>
    public const string ATLAS = "Window/machinery";

    public const int HEADER_H = 20;

    public const int TITLE_SIZE = 10;

    public const int TITLE_MARGIN = 4;

    public const int RULE_H = 1;

    public const int RULE_INSET = 4;

    public const int CLOSE_SIZE = 16;

    public const int CLOSE_MARGIN = 2;

    public const int HEADER_BUTTON_GAP = 2;

    /// <summary>
    /// Equals HEADER_H plus RULE_H (20 + 1).
    /// </summary>
    public const int TOP_PADDING = 21;

    public const int PANEL_PAD = 4;

    public const int LABEL_Y = 4;

    public const int LABEL_H = 10;

    public const int CONTENT_Y = 18;

    public const int LABEL_TEXT_SIZE = 6;

    public const int LABEL_TEXT_PAD = 6;

    public const int LABEL_MIN_W = 32;

    public const int LABEL_ICON_W = 21;

    public const int LABEL_ICON_PAD = 3;

    public const int SEPARATOR_W = 1;

    public const int SEPARATOR_BOTTOM_PAD = 4;

    public const int INTAKE_PAD = 4;

    public const int VENT_H = 3;

    public const int VENT_GAP = 1;

    /// <summary>
    /// Equals VENT_H plus VENT_GAP (3 + 1).
    /// </summary>
    public const int VENT_STEP = 4;

    public const int VENT_EDGE_PAD = 7;

    public const int VENT_CONTENT_GAP = 5;

    public const int VENT_MIN_SPACE = 16;

    public const int BUTTON_H = 16;

    public const int BUTTON_MIN_W = 16;

    public const int BUTTON_TEXT_SIZE = 7;

    public const int BUTTON_TEXT_PAD = 6;

    public const int BUTTON_ICON_GAP = 3;

    public const int RADIO_SIZE = 16;

    public const int RADIO_LABEL_GAP = 6;

    public const int RADIO_LIST_GAP = 6;

    public const int PROGRESS_H = 8;

    public const int PROGRESS_W = 70;

    public const int PROGRESS_INSET = 2;

    public const int SLIDER_W = 96;

    public const int SLIDER_H = 8;

    public const int SLIDER_TRACK_H = 4;

    public const int SLIDER_TRACK_Y = 2;

    public const int SLIDER_THUMB_W = 16;

    public const int SLIDER_THUMB_H = 8;

    public const int TAB_H = 10;

    public const int TAB_MIN_W = 32;

    public const int TAB_TEXT_PAD = 4;

    public const int TAB_GAP = 2;

    public const int TAB_INSET = 4;

    public const int TAB_UNDERLINE_H = 1;

    public const int TAB_PAGE_GAP = 3;

    public const int TEXT_SIZE = 6;

    public const int STACK_GAP = 4;

    /// <summary>
    /// Alpha values for the tab plate, the active one being twice the normal one.
    /// </summary>
    public const float TAB_PLATE_ALPHA = 0.15f;

    public const float TAB_PLATE_ALPHA_ACTIVE = 0.3f;

    /// <summary>
    /// These are static readonly rather than const because Hex is a method call evaluated at class
    /// initialization. An invalid string here would make the whole class fail to initialize.
    /// </summary>
    public static readonly Color PANEL = Hex("424242", 1f);

    public static readonly Color TITLE_TEXT = Hex("c4c4b0", 1f);

    public static readonly Color CELL_COLOR = Hex("201e24", 0.8f);

    public static readonly Color RULE = Hex("181a19", 1f);

    public static readonly Color LABEL_PLATE = Hex("a8aea5", 1f);

    public static readonly Color LABEL_TEXT = Hex("201e24", 1f);

    public static readonly Color BODY_TEXT = Hex("c4c4b0", 1f);

    public static readonly Color VALUE_TEXT = Hex("d9d9d9", 1f);

    public static readonly Color BUTTON_TEXT = Hex("292334", 1f);

    public static readonly Color BUTTON_TEXT_DISABLED = Hex("79746e", 1f);

    /// <summary>
    /// Built directly from channel values rather than through Hex.
    /// </summary>
    public static readonly Color BUTTON_DISABLED_TINT = new Color(0.6f, 0.6f, 0.6f, 1f);

    public static readonly Color PROGRESS_FILL = Hex("9cdb73", 1f);

    public static readonly Color PROGRESS_FILL_WARNING = Hex("dba873", 1f);

    public static readonly Color PROGRESS_FILL_DANGER = Hex("cc4849", 1f);

    public static readonly Color SLIDER_TRACK = Hex("292234", 1f);

    public static readonly Color SLIDER_FILL = Hex("79746e", 1f);

    public static readonly Color SLIDER_EMPTY = Hex("201e24", 1f);

    public static readonly Color TAB_PLATE = Hex("d5d2b8", 1f);

    public static readonly Color TAB_TEXT = Hex("c4c4b0", 1f);

    public static readonly Color TAB_TEXT_ACTIVE = Hex("d9d9d9", 1f);

    public static readonly Color TAB_TEXT_HOVER = Hex("fff09b", 1f);

    public static readonly Color TAB_UNDERLINE = Hex("d5d2b8", 0.2f);

    /// <summary>
    /// Each sprite property looks its sprite up by name every time it is read, so hold the result
    /// if it is needed repeatedly.
    /// </summary>
    public static Sprite BevelFrame {
        get {
            return Sprite("bevel_frame");
        }
    }

    public static Sprite Intake {
        get {
            return Sprite("intake");
        }
    }

    public static Sprite PlateNotched {
        get {
            return Sprite("plate_notched");
        }
    }

    public static Sprite TabPlate {
        get {
            return Sprite("tab_plate");
        }
    }

    public static Sprite ButtonNormal {
        get {
            return Sprite("button_normal");
        }
    }

    public static Sprite ButtonHover {
        get {
            return Sprite("button_hover");
        }
    }

    public static Sprite ButtonPressed {
        get {
            return Sprite("button_pressed");
        }
    }

    public static Sprite RadioOn {
        get {
            return Sprite("radio_on");
        }
    }

    public static Sprite RadioOnHover {
        get {
            return Sprite("radio_on_hover");
        }
    }

    public static Sprite RadioOff {
        get {
            return Sprite("radio_off");
        }
    }

    public static Sprite RadioOffHover {
        get {
            return Sprite("radio_off_hover");
        }
    }

    public static Sprite RadioPressed {
        get {
            return Sprite("radio_pressed");
        }
    }

    public static Sprite ProgressFrame {
        get {
            return Sprite("progress_frame");
        }
    }

    public static Sprite SliderThumbNormal {
        get {
            return Sprite("slider_thumb_normal");
        }
    }

    public static Sprite SliderThumbHover {
        get {
            return Sprite("slider_thumb_hover");
        }
    }

    public static Sprite Cell {
        get {
            return Sprite("cell");
        }
    }

    public static Sprite Vent {
        get {
            return Sprite("vent");
        }
    }

    public static Sprite IconPower {
        get {
            return Sprite("icon_power");
        }
    }

    public static Sprite IconNote {
        get {
            return Sprite("icon_note");
        }
    }

    public static Sprite White {
        get {
            return Sprite("flat");
        }
    }

    public static Sprite Sprite(string name) {
        return RenderHandler.LoadFromAtlas(ATLAS, name);
    }

    /// <summary>
    /// Expects exactly six hex digits with no leading '#'. A shorter string makes Substring throw,
    /// and a non-hex digit makes Convert throw. Each pair is divided by 255, so "9cdb73" gives red
    /// 156/255, about 0.612.
    /// </summary>
    public static Color Hex(string rgb, float alpha = 1f) {
        int r = Convert.ToInt32(rgb.Substring(0, 2), 16);
        int g = Convert.ToInt32(rgb.Substring(2, 2), 16);
        int b = Convert.ToInt32(rgb.Substring(4, 2), 16);
        return new Color(r / 255f, g / 255f, b / 255f, alpha);
    }

    /// <summary>
    /// Sliced mode stretches the sprite by its borders. The image is enabled here, so nodes created
    /// with a disabled image become visible.
    /// </summary>
    public static void SetSliced(TreeNodeRender node, Sprite sprite, Color color) {
        node.image.sprite = sprite;
        node.image.type = Image.Type.Sliced;
        node.image.color = color;
        node.image.enabled = true;
    }

    /// <summary>
    /// White means the sprite is drawn without tint.
    /// </summary>
    public static void SetSliced(TreeNodeRender node, Sprite sprite) {
        SetSliced(node, sprite, Color.white);
    }

    /// <summary>
    /// Uses the "flat" sprite in Simple mode, so the color alone decides what is shown as a solid
    /// rectangle.
    /// </summary>
    public static void SetFlat(TreeNodeRender node, Color color) {
        node.image.sprite = White;
        node.image.type = Image.Type.Simple;
        node.image.color = color;
        node.image.enabled = true;
    }

    /// <summary>
    /// Resizes the node to the sprite's own pixel size. With a null sprite the image is still
    /// enabled, but the node keeps its current size.
    /// </summary>
    public static void SetSimple(TreeNodeRender node, Sprite sprite, Color color) {
        node.image.sprite = sprite;
        node.image.type = Image.Type.Simple;
        node.image.color = color;
        node.image.enabled = true;
        if (sprite != null) {
            node.rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    /// <summary>
    /// Callers give y growing downward, and it is stored negated, the same convention
    /// MachineryStack uses for its children.
    /// </summary>
    public static void Place(TreeNodeRender node, int x, int y, int width, int height) {
        node.rectTransform.anchoredPosition = new Vector2(x, -y);
        node.rectTransform.sizeDelta = new Vector2(width, height);
    }

    /// <summary>
    /// Clears any earlier text. Wrapping and auto-sizing are off and overflow is allowed, so the
    /// preferred width is the full single-line width. Raycasts are off so the text does not catch
    /// pointer events.
    /// </summary>
    public static void InitText(TreeNodeRender node, int size, Color color, HorizontalAlignmentOptions horizontal = HorizontalAlignmentOptions.Center, bool uppercase = false) {
        TextMeshProUGUI text = node.text;
        text.text = "";
        text.fontSize = size;
        text.color = color;
        text.fontStyle = (uppercase ? FontStyles.UpperCase : FontStyles.Normal);
        text.horizontalAlignment = horizontal;
        text.verticalAlignment = VerticalAlignmentOptions.Middle;
        text.enableWordWrapping = false;
        text.overflowMode = TextOverflowModes.Overflow;
        text.enableAutoSizing = false;
        text.richText = true;
        text.raycastTarget = false;
        text.enabled = true;
    }

    /// <summary>
    /// Forcing a mesh update makes preferredWidth reflect text set in the same frame. The width is
    /// rounded up, so 23.2 becomes 24, and a value of zero or less returns 0.
    /// </summary>
    public static int TextWidth(TreeNodeRender node) {
        node.text.ForceMeshUpdate();
        float width = node.text.preferredWidth;
        if (width <= 0) {
            return 0;
        }
        return (int)Mathf.Ceil(width);
    }

    /// <summary>
    /// Same as TextWidth, but for the preferred height.
    /// </summary>
    public static int TextHeight(TreeNodeRender node) {
        node.text.ForceMeshUpdate();
        float height = node.text.preferredHeight;
        if (height <= 0) {
            return 0;
        }
        return (int)Mathf.Ceil(height);
    }

    /// <summary>
    /// Cases are tested in order, so an element matching more than one pattern is handled by the
    /// first. Container cases recurse into their content, children, pages or grid cells. Null
    /// returns at once, and any other element type is left untouched.
    /// </summary>
    public static void ApplyInventoryStyle(PixelElement element) {
        if (element == null) {
            return;
        }
        switch (element) {
        case GameGridInventory gridInventory:
            gridInventory.SetMachineryStyle();
            return;
        case GameSlotInventory slotInventory:
            slotInventory.SetMachineryStyle();
            return;
        case GridPixelElement gridElement: {
            for (int y = 0; y < gridElement.gridHeight; y++) {
                for (int x = 0; x < gridElement.gridWidth; x++) {
                    ApplyInventoryStyle(gridElement.GetElement(x, y));
                }
            }
            return;
        }
        case MachineryIntake intake:
            ApplyInventoryStyle(intake.content);
            return;
        case MachineryPanel panel:
            ApplyInventoryStyle(panel.content);
            return;
        case MachineryStack stack: {
            foreach (PixelElement child in stack.elements) {
                ApplyInventoryStyle(child);
            }
            return;
        }
        case MachineryTabs tabs: {
            for (int i = 0; i < tabs.count; i++) {
                ApplyInventoryStyle(tabs.GetPage(i));
            }
            return;
        }
        }
    }

    /// <summary>
    /// Rounds an odd value up to the next even one, so 7 gives 8 and 8 stays 8. Negative odd values
    /// also move up, so -3 gives -2.
    /// </summary>
    public static int Even(int value) {
        if ((value & 1) == 1) {
            return value + 1;
        }
        return value;
    }
}
