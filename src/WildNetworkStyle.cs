/*
 * Fixes the upgrade window's layout as pixel constants within a 1664x1016 window, together with
 * named colors built from hex strings. The regions are sized to fit exactly: the grid and the
 * horizontal separator share x 506 and width 1118, and four 256-wide tabs with three 12-pixel gaps
 * fill the 1060-wide tab bar. CardHeight derives a card's height from its slot rows, and Hex and
 * WithAlpha build the colors.
 */
using UnityEngine;

/// <summary>
/// Layout and color constants of the network upgrade window.
/// </summary>
public static class WildNetworkStyle
{
    // window, 1664x1016
    public const float WINDOW_W = 1664f;
    public const float WINDOW_H = 1016f;
    public const float HEADER_H = 42f;
    public const float FRAME_Y = 40f;
    /// <summary>
    /// Static readonly colors call Hex during type initialization, so a malformed string here makes
    /// the first use of the class fail.
    /// </summary>
    public static readonly Color SHADE = Hex("292334", 0.8f);

    // header bar and tips
    public const float HEADER_TITLE_X = 24f;
    public const float HEADER_TITLE_SIZE = 32f;
    public const float CLOSE_SIZE = 28f;
    public const float CLOSE_RIGHT = 7f;
    public const float CLOSE_HOVER_SIZE = 32f;
    public const float HEADER_TIP_W = 16f;
    public static readonly Color HEADER_TEXT = Hex("292234", 1f);

    // separator lines, #8abfbb
    public static readonly Color SEPARATOR_H = Hex("8abfbb", 0.3f);
    public static readonly Color SEPARATOR_V = Hex("8abfbb", 0.1f);
    /// <summary>
    /// Matches GRID_X and GRID_W, so the horizontal line spans exactly the grid's width.
    /// </summary>
    public const float SEPARATOR_H_X = 506f;
    public const float SEPARATOR_H_Y = 106f;
    public const float SEPARATOR_H_W = 1118f;
    public const float SEPARATOR_V_X = 488f; // right of the info column
    public const float SEPARATOR_V_Y = 66f;
    public const float SEPARATOR_V_H = 926f;
    public const float SEPARATOR_THICKNESS = 2f;

    // info column, x 24 / y 128 / w 448 / h 864
    public const float INFO_X = 24f;
    public const float INFO_Y = 128f;
    public const float INFO_W = 448f;
    /// <summary>
    /// INFO_Y + INFO_H = 992, which is the same bottom edge as the grid (128 + 864) and the
    /// vertical separator (66 + 926).
    /// </summary>
    public const float INFO_H = 864f;
    public const float INFO_TITLE_H = 50f;
    public const float INFO_TITLE_SIZE = 42f;
    public const float INFO_TITLE_SIZE_MIN = 22f;
    public const float TEXT_SIZE_MIN = 12f;
    public static readonly Color INFO_TITLE = Color.white;
    public const float INFO_SUBTITLE_Y = 54f;
    public const float INFO_SUBTITLE_SIZE = 24f;
    public static readonly Color INFO_SUBTITLE = Hex("88948a", 1f);
    public const float INFO_DESC_Y = 111f;
    public const float INFO_DESC_SIZE = 20f;
    public static readonly Color INFO_DESC = Hex("a8aea5", 1f);
    public static readonly Color INFO_COOLDOWN = Hex("b1efd0", 1f);
    public static readonly Color INFO_WARNING = Hex("cc4849", 1f);

    // stat rows
    public const float INFO_STATS_Y = 710f;
    public const float INFO_STAT_ROW_H = 42f;
    public const float INFO_STAT_ROW_GAP = 4f;
    public const float INFO_STAT_PAD_X = 16f;
    public const float INFO_STAT_LABEL_SIZE = 20f;
    public const float INFO_STAT_VALUE_SIZE = 24f;
    /// <summary>
    /// Built from 0–255 channel values divided by 255 instead of through Hex; the result is a dark
    /// gray at 0.2 alpha.
    /// </summary>
    public static readonly Color INFO_STAT_BG = new Color(15f / 255f, 15f / 255f, 15f / 255f, 0.2f);
    public static readonly Color INFO_STAT_LABEL = Hex("c4c4b0", 1f);
    public static readonly Color INFO_STAT_VALUE = Color.white;

    // funds/favor buttons
    public const float INFO_BUTTON_Y = 822f;

    // tab bar, 256 wide, gap 12
    public const float TABS_X = 536f;
    public const float TABS_Y = 64f;
    public const float TABS_W = 1060f;
    public const float TAB_W = 256f;
    public const float TAB_H = 42f;
    public const float TAB_GAP = 12f;
    public const float TAB_TEXT_SIZE = 22f;
    public static readonly Color TAB_TEXT = Hex("b0bdc5", 1f);
    public static readonly Color TAB_TEXT_HOVER = Hex("d9d9d9", 1f);

    // grid viewport (ScrollRect)
    public const float GRID_X = 506f;
    public const float GRID_Y = 128f;
    public const float GRID_W = 1118f;
    public const float GRID_H = 864f;
    /// <summary>
    /// Sits 14 pixels right of the grid's right edge, 506 + 1118 = 1624.
    /// </summary>
    public const float SCROLLBAR_X = 1638f;
    public const float SCROLLBAR_W = 6f;
    public const float SCROLLBAR_TRACK_W = 2f;
    public const float SCROLL_SENSITIVITY = 40f;

    // slot cards, 3 columns
    public const int CARD_COLUMNS = 3;
    public const float CARD_W = 362f; // 3 * 362 + 2 * 16 = 1118
    /// <summary>
    /// Equal to the full grid width, so a card of this width takes the whole row.
    /// </summary>
    public const float RECOMMENDED_CARD_W = 1118f;
    public const float CARD_GAP_X = 16f;
    public const float CARD_GAP_Y = 16f;
    public const float CARD_HEADER_H = 42f;
    public const float CARD_TITLE_SIZE = 24f;
    public static readonly Color CARD_TITLE = Hex("d9d9d9", 1f);
    public static readonly Color RECOMMENDED_PLATE = Hex("fff09b", 1f);
    public static readonly Color RECOMMENDED_TITLE = Hex("fff09b", 1f);
    public const float CARD_SLOTS_X = 31f; // left padding; right edge ends at 331
    public const float CARD_SLOTS_Y = 74f;
    public const float CARD_BOTTOM_PAD = 34f;

    // slot anatomy: 72 icon in an 84 slot
    public const float SLOT_SIZE = 84f;
    /// <summary>
    /// The step of 108 is the 84 slot plus a 24-pixel gap equal to CONNECTOR_W. Three columns end
    /// at 31 + 2 * 108 + 84 = 331.
    /// </summary>
    public const float SLOT_STEP_X = 108f;
    /// <summary>
    /// The step of 116 is the 84 slot plus a 32-pixel vertical gap, which CardHeight subtracts
    /// once.
    /// </summary>
    public const float SLOT_STEP_Y = 116f;
    public const float SLOT_ICON_SIZE = 72f;
    public const float SLOT_ICON_INSET = 6f; // (84 - 72) / 2
    public const float SLOT_INSET_BORDER = 4f;
    public const float SLOT_PADLOCK_SIZE = 32f;
    public const float PRICE_TAG_W = 56f;
    public const float PRICE_TAG_H = 22f;
    public const float PRICE_TAG_Y = 72f;
    public const float PRICE_TAG_TEXT_SIZE = 20f;
    public const float PRICE_TAG_TEXT_PAD = 12f;
    public static readonly Color SLOT_ICON_BG = Hex("292234", 1f);
    public static readonly Color SLOT_EMPTY_ALPHA = new Color(1f, 1f, 1f, 0.2f);
    public static readonly Color PRICE_TAG_NORMAL_TEXT = Hex("292234", 1f);
    public static readonly Color PRICE_TAG_UNAVAILABLE_TEXT = Hex("d5d2b8", 1f);
    public const float SLOT_ICON_ALPHA_LOCKED = 0.5f;
    public const float SLOT_ICON_ALPHA_PURCHASED = 0.7f;
    public const float CONNECTOR_W = 24f;
    public const float CONNECTOR_H = 4f;
    public const int FRAME4_BORDER = 4; // 4px inner frame
    public const int FRAME2_BORDER = 2; // 2px outer borders and button states
    public const int PRICE_TAG_BORDER = 6;

    // Use / Unlock button, 320 x 42
    public const float BUTTON_W = 320f;
    public const float BUTTON_H = 42f;
    public const float BUTTON_BORDER = 2f;
    public const float BUTTON_TEXT_SIZE = 22f;
    public const float BUTTON_DIVIDER_H = 16f;
    public static readonly Color BUTTON_BG = Hex("292234", 1f);
    public static readonly Color BUTTON_BORDER_COLOR = Hex("afada4", 1f);
    public static readonly Color BUTTON_BORDER_HOVER = Hex("fff09b", 1f);
    public static readonly Color BUTTON_INNER = Hex("afada4", 0.5f);
    public static readonly Color BUTTON_INNER_UNAVAILABLE = Hex("cc4849", 0.5f);
    public static readonly Color BUTTON_TEXT = Hex("afada4", 1f);
    public static readonly Color BUTTON_TEXT_UNAVAILABLE = Hex("cc4849", 1f);
    public static readonly Color BUTTON_DIVIDER = Hex("afada4", 0.5f);

    /// <summary>Total height of a slot grid card of the given row count.</summary>
    public static float CardHeight(int rows)
    {
        // Each row adds one step, but the last row needs only the slot, so one gap (116 - 84 = 32)
        // is removed. Two rows give 74 + 232 - 32 + 34 = 308, and one row gives 192. Zero rows
        // returns 76 and does not throw.
        return CARD_SLOTS_Y + (rows * SLOT_STEP_Y) - (SLOT_STEP_Y - SLOT_SIZE) + CARD_BOTTOM_PAD;
    }

    /// <summary>#rrggbb from the art's hex strings.</summary>
    public static Color Hex(string rgb, float alpha = 1f)
    {
        // Expects at least six hex digits with no leading '#'; for example, "ff8000" yields
        // channels 255, 128, 0. A '#' prefix throws FormatException, fewer than six characters
        // throws ArgumentOutOfRangeException, and characters past the sixth are ignored.
        int r = System.Convert.ToInt32(rgb.Substring(0, 2), 16);
        int g = System.Convert.ToInt32(rgb.Substring(2, 2), 16);
        int b = System.Convert.ToInt32(rgb.Substring(4, 2), 16);
        return new Color(r / 255f, g / 255f, b / 255f, alpha);
    }

    /// <summary>Same color with a new alpha.</summary>
    public static Color WithAlpha(Color color, float alpha)
    {
        // Color is a struct passed by value, so only the returned copy changes and the caller's
        // variable keeps its alpha.
        color.a = alpha;
        return color;
    }
}
