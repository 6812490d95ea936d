/*
 * Holds the transit window's scene references and skin assets, plus a static table of the pixel
 * positions, sizes and colors the view is laid out with. TransitFrame exposes the shell, travel
 * button, paging arrows and card sprites as inspector fields, and resolves destination pictures
 * from two lists paired by index. TransitStyle is imported with using static so its members can be
 * named unqualified here. Its colors are parsed from hex strings once, before the class is first
 * used.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using static TransitStyle;

/// <summary>
/// Transit view: window shell, travel button, paging arrows and the skin pieces (sprites, fonts and
/// destination pictures by location id) used to build the destination cards.
/// </summary>
public class TransitFrame : MonoBehaviour {
    [Header("Shell")]
    public RectTransform window;
    public TextMeshProUGUI title;
    public Button closeButton;
    public RectTransform cardsHost;
    public RectTransform trackHost;

    [Header("Travel button")]
    public Button travelButton;
    public Image travelOuter;
    public Image travelInner;
    public TextMeshProUGUI travelLabel;
    public CanvasGroup travelGroup;

    [Header("Paging (more than five destinations)")]
    public Button prevButton;
    public Image prevImage;
    public Button nextButton;
    public Image nextImage;

    [Header("Skin: cards")]
    public Sprite cardPlate;
    public Sprite cardHeaderPlate;
    public Sprite cardOutlineNormal;
    public Sprite cardOutlineSelected;
    public Sprite cardOutlineUnavailable;
    public Sprite station;
    public Sprite connector;
    public Sprite frame2;
    public Sprite scrollTrack;
    public Sprite scrollThumb;

    [Header("Skin: fonts (editor-time defaults, TMPLocalizer swaps per locale)")]
    public TMP_FontAsset fontLubrifont;
    public TMP_FontAsset fontNotoRegular;

    /// <summary>Destination pictures keyed by location id.</summary>
    [Header("Skin: destination pictures (by location id; mods use sprite keys instead)")]
    public List<string> imageIds = new List<string>();
    public List<Sprite> imageSprites = new List<Sprite>();

    /// <summary>
    /// Searches linearly for the first matching id and returns the sprite at the same index. The
    /// search stops at the shorter list, so with three ids and two sprites the third id never
    /// matches. A duplicate id resolves to its earliest entry. A null or empty id, or no match,
    /// returns null.
    /// </summary>
    public Sprite GetImage(string id) {
        if (string.IsNullOrEmpty(id)) return null;
        for (int i = 0; i < imageIds.Count && i < imageSprites.Count; i++) if (imageIds[i] == id) return imageSprites[i];
        return null;
    }
}

/// <summary>Pixel measurements and colors of the transit view.</summary>
public static class TransitStyle {
    /// <summary>
    /// Coordinates are pixels within the 1856×1016 window and are often symmetric: LINES_X 24 +
    /// LINES_W 1808 = 1832, leaving 24 on the right as well.
    /// </summary>
    public const float WINDOW_W = 1856, WINDOW_H = 1016;
    public const float HEADER_H = 42f;
    public const float FRAME_Y = 40f;
    public const float HEADER_TITLE_X = 24f;
    public const float HEADER_TITLE_SIZE = 32f;
    public const float HEADER_TITLE_SIZE_MIN = 16f;
    public const float HEADER_TIP_W = 16f;
    public const float CLOSE_SIZE = 28f;
    public const float CLOSE_RIGHT = 7f;
    public const float FRAME_BORDER = 2f;
    public const float LINES_X = 24f, LINES_Y = 65f, LINES_W = 1808f, LINES_H = 832f;

    public const int SLOTS = 5;
    public const float CARD_EXTRA = 64f;
    public const float CARDS_X = 64f;
    public const float CARDS_Y = 202f;
    public const float CARD_W = 320f;
    public const float CARD_H = 448f;
    /// <summary>
    /// CARD_STEP is CARD_W plus a 32 gap. Five slots starting at CARDS_X end at 64 + 4×352 + 320 =
    /// 1792, the same right edge as the track and separator (64 + 1728).
    /// </summary>
    public const float CARD_STEP = 352f;
    public const float CARD_SHADOW_X = -8f, CARD_SHADOW_Y = 8f, CARD_SHADOW_ALPHA = 0.25f;
    public const int CARD_PLATE_BORDER = 6;
    public const float CARD_HEADER_H = 42f;
    public const float CARD_HEADER_PLATE_ALPHA = 0.05f;
    public const float CARD_HEADER_TEXT_X = 2f;
    public const float CARD_HEADER_SIZE = 24f, CARD_HEADER_SIZE_MIN = 12f;
    public const float CARD_HEADER_UNAVAILABLE_ALPHA = 0.3f;
    /// <summary>
    /// The image is centered in the card (12 + 296 + 12 = 320 = CARD_W), and the description area
    /// likewise uses 16 + 288 + 16.
    /// </summary>
    public const float CARD_IMAGE_X = 12f, CARD_IMAGE_Y = 54f, CARD_IMAGE_W = 296f, CARD_IMAGE_H = 168f;
    public const float CARD_STATUS_Y = 240f, CARD_STATUS_H = 25f;
    public const float CARD_STATUS_SIZE = 18f;
    public const float CARD_DESC_X = 16f, CARD_DESC_W = 288f, CARD_DESC_SIZE = 18f, CARD_DESC_SIZE_MIN = 12f;
    /// <summary>
    /// Events fill the card below the status row: 240 + 192 + 16 bottom margin = 448 = CARD_H.
    /// </summary>
    public const float CARD_EVENTS_Y = 240f, CARD_EVENTS_BOTTOM = 16f, CARD_EVENTS_H = 192f;
    public const float EVENT_GAP = 10f;
    public const float EVENT_LINE_GAP = 2f;
    public const float EVENT_BULLET_INDENT = 14f;
    public const string EVENT_BULLET = "•";
    public const float SCROLLBAR_X = 306f, SCROLLBAR_W = 6f, SCROLLBAR_TRACK_W = 2f;
    public const float SCROLL_SENSITIVITY = 40f;
    public const float CARD_PLACEHOLDER_SIZE = 24f;

    /// <summary>
    /// BUTTON_X centers the travel button in the window: (1856 − 384) / 2 = 736.
    /// </summary>
    public const float TRACK_X = 64f, TRACK_Y = 815f, TRACK_W = 1728f, TRACK_H = 16f,
        TRACK_HOST_Y = 640f,
        STATION_SIZE = 42f, STATION_X = 108f, STATION_Y = 801f,
        CONNECTOR_X = 129f, CONNECTOR_Y = 650f, CONNECTOR_W = 133f, CONNECTOR_H = 174f,
        SEPARATOR_X = 64f, SEPARATOR_Y = 915f, SEPARATOR_W = 1728f, SEPARATOR_H = 2f,
        BUTTON_X = 736f, BUTTON_Y = 942f, BUTTON_W = 384f, BUTTON_H = 42f,
        BUTTON_OUTER_INSET = 2f, BUTTON_INNER_INSET = 6f, BUTTON_TEXT_SIZE = 22f, BUTTON_TEXT_SIZE_MIN = 12f,
        BUTTON_DISABLED_ALPHA = 0.3f;

    /// <summary>
    /// The next arrow mirrors the previous one: 1808 + 32 = 1840, which is 16 from the right edge,
    /// just as PREV_X is 16 from the left.
    /// </summary>
    public const float PAGE_ARROW_SIZE = 32f, PAGE_ARROW_Y = 410f,
        PAGE_ARROW_PREV_X = 16f, PAGE_ARROW_NEXT_X = 1808f,
        PAGE_ARROW_DISABLED_ALPHA = 0.3f;

    /// <summary>
    /// Reads the first six characters as three hex byte pairs and scales each by 1/255, so "ff8000"
    /// gives (1, about 0.502, 0). Strings shorter than six characters make Substring throw, and
    /// non-hex digits make Convert throw.
    /// </summary>
    public static Color Hex(string rgb, float alpha = 1f) => new Color(
        Convert.ToInt32(rgb.Substring(0, 2), 16) / 255f,
        Convert.ToInt32(rgb.Substring(2, 2), 16) / 255f,
        Convert.ToInt32(rgb.Substring(4, 2), 16) / 255f,
        alpha);

    public static readonly Color SHADE = Hex("292334", 0.8f);
    public static readonly Color FRAME_BG = Hex("292334", 1f);
    public static readonly Color FRAME_BORDER_COLOR = Hex("afada4", 1f);
    public static readonly Color HEADER_TEXT = Hex("292234", 1f);
    public static readonly Color CARD_PLATE = Hex("201e24", 1f);
    public static readonly Color CARD_HEADER_TEXT = Hex("d9d9d9", 1f);
    public static readonly Color CARD_IMAGE_PLATE = new Color(1f, 1f, 1f, 0.05f);
    public static readonly Color CARD_PLACEHOLDER_TEXT = new Color(1f, 1f, 1f, 0.1f);
    public static readonly Color CARD_DESC_TEXT = Hex("a8aea5", 1f);
    public static readonly Color STATUS_ATTENTION = Hex("dba873", 1f);
    public static readonly Color STATUS_UNAVAILABLE = Hex("cc4849", 1f);
    public static readonly Color EVENT_GOOD = Hex("9cdb73", 1f);
    /// <summary>
    /// Static field initializers run in textual order. These aliases therefore work only because
    /// they follow the fields they copy; placed earlier, they would read the default transparent
    /// black.
    /// </summary>
    public static readonly Color EVENT_BAD = STATUS_UNAVAILABLE;
    public static readonly Color EVENT_MIXED = STATUS_ATTENTION;
    public static readonly Color EVENT_DESCRIPTION_TEXT = CARD_DESC_TEXT;
    public static readonly Color EVENT_EFFECT_TEXT = Hex("d9d9d9", 1f);
    public static readonly Color EVENT_DURATION_TEXT = Hex("8abfbb", 1f);
    public static readonly Color TRACK = Hex("afada4", 0.8f);
    public static readonly Color SEPARATOR = Hex("8abfbb", 0.1f);
    public static readonly Color BUTTON_BG = Hex("292234", 1f);
    public static readonly Color BUTTON_BORDER = Hex("afada4", 1f);
    public static readonly Color BUTTON_BORDER_HOVER = Hex("fff09b", 1f);
    public static readonly Color BUTTON_INNER = Hex("afada4", 0.5f);
    public static readonly Color BUTTON_TEXT = Hex("afada4", 1f);
}
