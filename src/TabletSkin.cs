using UnityEngine;

/// <summary>
/// The skin the tablet UI draws the skinning-doc's parts from. A prefab carries it, side by side with
/// its TabletFrame or BargainPanelFrame. Only the pieces the prefab references get imported, and the
/// pngs aren't memory readable: clone before reading, keep every clone alive, don't Resources.UnloadAssets.
/// </summary>
public class TabletSkin : MonoBehaviour {
  [Header("Skin: drawn pieces")]
  [Tooltip("6x6 white frame, 2px border, sliced 2 (button borders, entry hover frame, group frames, checkbox).")]
  public Sprite frame2;

  [Tooltip("10x2 white dot every 10 px, tiled: the footer leaders.")]
  public Sprite dottedLine;

  [Tooltip("8x8 white rounded rectangle, radius 2, sliced 3: the info tags.")]
  public Sprite tagRounded;

  [Tooltip("12x12 corner sample of the notched 2px frame, sliced 6.")]
  public Sprite frameNotched;

  public Sprite arrows;

  [Header("Skin: info icons (14 px)")]
  public Sprite infoDark;
  public Sprite infoLight;
  public Sprite infoTan;
  public Sprite infoCream;
  public Sprite infoRed;

  [Header("Skin: selector arrows (32 px, drawn at 28)")]
  public Sprite prevNormal;
  public Sprite prevHover;
  public Sprite nextNormal;
  public Sprite nextHover;

  [Header("Skin: fonts (editor-time defaults, TMPLocalizer swaps per locale)")]
  public TMPro.TMP_FontAsset fontLubrifont;
  public TMPro.TMP_FontAsset fontNotoMedium;
  public TMPro.TMP_FontAsset fontNotoRegular;
}

/// <summary>
/// The normal tablet shell (skinning doc). 644x818 panel; the 562x710 screen holds the section: a
/// section header (Lubrifont 24, on its own underlay plate) over the notched frame (info row, optional
/// scrolling body, optional footer), and the buttons under the frame. Disabled buttons are
/// semi-transparent.
/// </summary>
public class TabletFrame : TabletSkin {
  [Header("Shell")]
  public RectTransform panel;
  public UnityEngine.UI.Image art;
  public UnityEngine.UI.Image frame;
  public UnityEngine.UI.Button closeButton;

  [Header("Section")]
  public RectTransform section;

  /// <summary>The underlay plate behind the header.</summary>
  public UnityEngine.UI.Image sectionHeaderPlate;

  public TMPro.TextMeshProUGUI sectionHeader;

  /// <summary>The notched frame's info row host (client rows lay out into it).</summary>
  public RectTransform infoHost;

  public UnityEngine.UI.Image separatorTop;

  /// <summary>
  /// Host for the optional nested group (the selectable list: skill tree cells, perk list); the body
  /// lays the nested frame from the ScrollRect down to the bottom separator.
  /// </summary>
  public RectTransform body;
  public UnityEngine.UI.ScrollRect scroll;
  public RectTransform content;
  public UnityEngine.UI.Scrollbar scrollbar;
  public UnityEngine.UI.Image scrollHandle;
  public UnityEngine.UI.Image arrowsWatermark;

  public UnityEngine.UI.Image separatorBottom;

  /// <summary>Host for the optional footer (the score screen's breakdown, service offer's outcome).</summary>
  public RectTransform footer;

  [Header("Buttons")]
  /// <summary>Host for the optional buttons (Return / Leave+Create, Send); laid under the frame.</summary>
  public RectTransform buttonHost;
}

/// <summary>
/// The negotiation tablet (skinning doc): the normal-sized panel placed 550 px right, with the same
/// shell, header and notched frame, plus the header controls (resize, bargain, close), a client header
/// (name over an optional subtitle), the art swapped while the bargain panel is open, and the budget
/// confirmation overlay.
/// </summary>
public class NegotiationTabletFrame : TabletFrame {
  [Header("Client header")]
  public TMPro.TextMeshProUGUI clientName;

  /// <summary>The client state line under the name.</summary>
  public TMPro.TextMeshProUGUI clientSubtitle;

  [Header("Controls")]
  public UnityEngine.UI.Button resizeButton;
  public UnityEngine.UI.Button bargainButton;

  /// <summary>The bargain button's own image, swapped between the four state sprites.</summary>
  public UnityEngine.UI.Image bargainImage;

  public Sprite bargainNormal;
  public Sprite bargainHover;
  public Sprite bargainPressed;
  public Sprite bargainActive;

  [Header("Art while the bargain panel is open (434:2309: no right spine)")]
  public Sprite artNormal;

  public Sprite artBargainOpen;

  [Header("Budget confirmation overlay")]
  public GameObject confirmRoot;

  public TMPro.TextMeshProUGUI confirmText;

  /// <summary>Host for the two confirmation buttons.</summary>
  public RectTransform confirmButtonHost;
}

/// <summary>
/// End of day tablet frame (Result appointment: statistics breakdown; services teaser:
/// results). The normal frame shell with the info line under the section header and the notched
/// frame down to 500, over a body fill region and a 70 px footer, no buttons.
/// </summary>
public class EndOfDayTabletFrame : TabletFrame {
  [Header("End of day")]
  public TMPro.TextMeshProUGUI infoLine;
}

/// <summary>
/// Bargain panel frame (skinning doc Figma 412:1153): its own 400x622 panel with its own spine art,
/// scanlines at 3%, a header, the groups list host, the reputation line above the footer.
/// </summary>
public class BargainPanelFrame : TabletSkin {
  [Header("Shell")]
  public RectTransform panel;
  public RectTransform inner;
  public TMPro.TextMeshProUGUI header;
  public RectTransform groupsHost;
  public UnityEngine.UI.ScrollRect groupsScroll;
  public UnityEngine.UI.Scrollbar groupsScrollbar;
  public RectTransform footer;

  public TMPro.TextMeshProUGUI repHeader;
  public RectTransform repLineHost;
}

/// <summary>
/// The Tablet UI constants from the Figma build + skinning doc, isolated in one place.
/// </summary>
public static class TabletStyle {
  /// <summary>
  /// Expects exactly six hex digits with no leading '#'. Shorter strings throw in Substring,
  /// non-hex digits throw in Convert, and anything past six characters is ignored. "414554" gives r
  /// = 0x41 = 65, so 65/255 ≈ 0.255.
  /// </summary>
  public static Color Hex(string rgb, float alpha = 1f) {
    int r = System.Convert.ToInt32(rgb.Substring(0, 2), 16);
    int g = System.Convert.ToInt32(rgb.Substring(2, 2), 16);
    int b = System.Convert.ToInt32(rgb.Substring(4, 2), 16);
    return new Color(r / 255f, g / 255f, b / 255f, alpha);
  }

  /// <summary>
  /// Color is a struct, so the result is a new value and the caller's colour keeps its alpha.
  /// </summary>
  public static Color WithAlpha(Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);

  // Colors (Figma: the screen+ink palette, see skinning doc colors).
  public static readonly Color INK = Hex("414554");
  public static readonly Color SCREEN = Hex("d1c8a5");
  public static readonly Color INK_HOVER = Hex("6c7182");
  public static readonly Color GREY_FACE = Hex("6e6d6b");
  public static readonly Color GREEN = Hex("388156");
  public static readonly Color RED = Hex("cc4849");

  /// <summary>Bargain panel red (frame, fills, scanlines, dot leaders; skinning doc 412:1595).</summary>
  public static readonly Color BARGAIN_RED = Hex("9c3738");

  /// <summary>Sub-header text color (footer labels, skinning doc 412:1596: the screen tan).</summary>
  public static readonly Color SUB_HEADER_TEXT = Hex("d1c8a5");

  public static readonly Color TAG_VARIETY_BG = Hex("aa77c4");
  public static readonly Color TAG_VARIETY_TEXT = Hex("ddedf7");
  public static readonly Color TAG_RED_TEXT = Hex("dba873");

  /// <summary>The interest tag colors.</summary>
  public static readonly Color TAG_INTEREST_BG = Hex("404040");

  public static readonly Color TAG_INTEREST_TEXT = Hex("9cdb73");

  /// <summary>
  /// The same ink as INK, at 10, 15 and 20 percent alpha.
  /// </summary>
  public static readonly Color ROW_SEPARATOR = Hex("414554", 0.1f);
  public static readonly Color ROW_SELECTED_BG = Hex("414554", 0.15f);
  public static readonly Color SCROLL_TRACK = Hex("414554", 0.2f);

  /// <summary>Where the negotiation tablet sits: 550 px right.</summary>
  public static readonly Vector2 NEGOTIATION_POSITION = new Vector2(550f, 0f);

  /// <summary>
  /// Unlike the negotiation tablet, the end of day tablet stays at the origin.
  /// </summary>
  public static readonly Vector2 END_OF_DAY_POSITION = Vector2.zero;

  /// <summary>Refused strips and reason lines.</summary>
  public const float REFUSED_ALPHA = 0.3f;

  /// <summary>
  /// Small buttons fade less when disabled, to 0.5 instead of 0.3.
  /// </summary>
  public const float BUTTON_DISABLED_ALPHA = 0.3f;
  public const float SMALL_BUTTON_DISABLED_ALPHA = 0.5f;
  public const float ARROW_DISABLED_ALPHA = 0.3f;
  public const float SCANLINES_ALPHA = 0.03f;

  // Frame skin (the skinning doc, 2x sources imported at half scale).
  public const float PANEL_W = 644f;
  public const float PANEL_H = 818f;

  /// <summary>
  /// The tablet art sprite renders at half scale: the frame overlay scales proportionally, keeping
  /// the screen window in place.
  /// </summary>
  public const float ART_PPU_MULTIPLIER = 0.5f;

  // Screen window (562x710 at 32,54; the frame is pixel-aligned).
  public const float SCREEN_X = 32f;
  public const float SCREEN_Y = 54f;
  public const float SCREEN_W = 562f;
  /// <summary>
  /// The window ends at 594 across and 764 down (32+562, 54+710), inside the 644x818 panel.
  /// </summary>
  public const float SCREEN_H = 710f;
  public const float SCREEN_PAD = 16f;

  // Inner panel (530 wide at 48,70).
  public const float INNER_X = 48f;
  /// <summary>
  /// The inner panel is the screen window inset by SCREEN_PAD: 32+16 = 48, 54+16 = 70, and 562-2*16
  /// = 530 wide.
  /// </summary>
  public const float INNER_Y = 70f;
  public const float INNER_W = 530f;

  // Controls (skinning doc): 32 px squares below the title bar, right to left close / bargain / resize.
  public const float CONTROL_SIZE = 32f;
  public const float CONTROL_Y = 8f;
  public const float CONTROL_GAP = 4f;
  /// <summary>
  /// The controls are spaced 36 px apart, which is CONTROL_SIZE 32 plus CONTROL_GAP 4: 558, 522,
  /// 486.
  /// </summary>
  public const float CONTROL_CLOSE_X = 558f;
  public const float CONTROL_BARGAIN_X = 522f;
  public const float CONTROL_RESIZE_X = 486f;
  /// <summary>The bargain icon renders at half scale.</summary>
  public const float CONTROL_ICON_PPU_MULTIPLIER = 0.5f;

  // Client header (skinning doc: top 70, height 52): the name alone sits at 13; with a subtitle, the
  // 16 px subtitle line sits under the name at 30.
  public const float CLIENT_HEADER_Y = 70f;
  /// <summary>
  /// The header ends at 70+52 = 122, and the section starts 16 px lower at 138.
  /// </summary>
  public const float CLIENT_HEADER_H = 52f;
  public const float CLIENT_NAME_H = 26f;
  public const float CLIENT_NAME_SIZE = 22f;
  public const float CLIENT_NAME_SIZE_MIN = 14f;
  /// <summary>
  /// On its own, the 26 px name is centred in the 52 px header: (52-26)/2 = 13. The subtitle fills
  /// the rest: 30+22 = 52.
  /// </summary>
  public const float CLIENT_NAME_ALONE_Y = 13f;
  public const float CLIENT_SUBTITLE_Y = 30f;
  public const float CLIENT_SUBTITLE_H = 22f;
  public const float CLIENT_SUBTITLE_SIZE = 16f;

  // Section block (skinning doc: 48,138,530x552 for a normal tablet; the end of day block starts at 70,
  // 620 tall).
  public const float SECTION_X = 48f;
  public const float SECTION_Y = 138f;
  public const float SECTION_H = 552f;
  /// <summary>
  /// Both blocks end at 690 (138+552 and 70+620). The end of day block only starts higher, where
  /// the client header would be.
  /// </summary>
  public const float END_SECTION_Y = 70f;
  public const float END_SECTION_H = 620f;

  // Notched frame block (534x554 at 46,138; end of day from 68, 624 tall).
  public const float FRAME_X = 46f;
  /// <summary>
  /// The frame sticks out 2 px on each side of the section (46 = 48-2, 534 = 530+4). Both frames
  /// end at 692 (138+554 and 68+624), 2 px under the section.
  /// </summary>
  public const float FRAME_Y = 138f;
  public const float FRAME_W = 534f;
  public const float FRAME_H = 554f;
  public const float END_FRAME_Y = 68f;
  public const float END_FRAME_H = 624f;

  /// <summary>The notched 2px frame part (12x12 source, sliced clear of the notches).</summary>
  public const int FRAME_NOTCHED_BORDER = 6;

  // Nested group (within the block and the notched frame). Header 38 px, info row 23, footer 70.
  public const float SECTION_HEADER_H = 38f;

  /// <summary>Section header text, Lubrifont 24; shrinks on overflow down to 14.</summary>
  public const float SECTION_HEADER_SIZE = 24f;
  public const float SECTION_HEADER_SIZE_MIN = 14f;

  /// <summary>The gap between the section header and the notched frame.</summary>
  public const float BLOCK_GAP = 16f;

  /// <summary>
  /// The offsets below are relative to the frame top. The info row's 54 equals SECTION_HEADER_H 38
  /// plus BLOCK_GAP 16, so the row starts right under the header and its gap.
  /// </summary>
  public const float SEPARATOR_H = 2f;

  /// <summary>Nested frame top edge down to the body top edge.</summary>
  public const float SEPARATOR_TO_BODY = 18f;

  /// <summary>Info row top inset within the notched frame (the row occupies 54..77).</summary>
  public const float INFO_Y = 54f;

  /// <summary>
  /// The body ends at 432, the bottom separator sits 16 px lower at 448, and the footer starts 18
  /// px below that at 466.
  /// </summary>
  public const float BODY_BOTTOM = 432f;

  /// <summary>Bottom separator within the frame.</summary>
  public const float SEPARATOR_BOTTOM_Y = 448f;

  /// <summary>Footer top within the frame: frame bottom minus 88.</summary>
  public const float FOOTER_Y = 466f;
  /// <summary>
  /// 466+70 = 536, which leaves 18 px down to the 554 frame bottom.
  /// </summary>
  public const float FOOTER_H = 70f;

  // End of day blocks: a short info line sits under the section header, the body fills to 500, the
  // dot footer under it.
  public const float END_BODY_BOTTOM = 500f;
  public const float END_INFO_H = 22f;
  public const float END_INFO_SIZE = 16f;

  // Info rows (skinning doc 410:1059 + 413:1226: 23 px row, 8 px gap, label column, tags column).
  public const float INFO_PAD_X = 24f;
  public const float INFO_ROW_H = 23f;
  public const float INFO_ROW_GAP = 8f;
  public const float INFO_LABEL_W = 102f;
  /// <summary>
  /// The tag column ends at 138+368 = 506, which is INFO_PAD_X 24 short of INNER_W 530.
  /// </summary>
  public const float INFO_TAGS_X = 138f;
  public const float INFO_TAGS_W = 368f;
  public const float INFO_LABEL_SIZE = 16f;
  public const float INFO_PLAIN_SIZE = 18f;

  // Tags themselves (skinning doc: 23 px tall, 16 px text, 14 px icon with a 2 px gap, 4 px pad,
  // 8 px horizontal and 4 px vertical gaps).
  public const float TAG_H = 23f;
  public const float TAG_PAD_X = 4f;
  public const float TAG_GAP_X = 8f;
  public const float TAG_GAP_Y = 4f;
  public const float TAG_TEXT_SIZE = 16f;
  public const float TAG_ICON_SIZE = 14f;
  public const float TAG_ICON_GAP = 2f;

  /// <summary>The 8x8 rounded tag piece (radius 2, sliced 3).</summary>
  public const int TAG_ROUNDED_BORDER = 3;

  // Skill body (12 px pads, 502 row, 8 px gap, sensitivity 30).
  public const float BODY_PAD_X = 12f;
  /// <summary>
  /// 12+502 = 514, which leaves a 6 px gap before the scrollbar at 520..526.
  /// </summary>
  public const float BODY_ROW_W = 502f;
  public const float BODY_ROW_GAP = 8f;
  public const float SCROLLBAR_X = 520f;
  public const float SCROLLBAR_W = 6f;
  public const float SCROLL_TRACK_W = 2f;
  public const float SCROLL_SENSITIVITY = 30f;

  // Strip frame (skinning doc Entry frame): 30 px total with a 2 px separator, 28 px of content.
  public const float ROW_H = 28f;
  /// <summary>
  /// ROW_H 28 plus the 2 px separator (SEPARATOR_H).
  /// </summary>
  public const float ROW_TOTAL_H = 30f;
  public const float ROW_PAD_X = 4f;
  public const float ROW_NAME_SIZE = 18f;
  public const float ROW_PRICE_SIZE = 20f;
  public const float ROW_REASON_SIZE = 16f;
  public const float ROW_NAME_W = 360f;
  public const float ROW_PRICE_W = 130f;
  public const float ROW_HOVER_LEFT_BAR = 8f;
  public const float ROW_SELECTED_H = 32f;

  /// <summary>The 6x6 hover frame (2 px border, sliced 2 all round).</summary>
  public const int FRAME2_BORDER = 2;

  /// <summary>The end of day bordered boxes (score screen breakdown: 12 px pads, 8 px gap, sub-headers and features).</summary>
  public const float BREAKDOWN_PAD_X = 12f;
  public const float BREAKDOWN_PAD_Y = 8f;
  public const float BREAKDOWN_GAP = 8f;
  public const float BREAKDOWN_SUB_HEADER_H = 28f;
  public const float BREAKDOWN_SUB_HEADER_SIZE = 18f;
  public const float BREAKDOWN_FEATURE_H = 24f;
  public const float BREAKDOWN_FEATURE_SIZE = 18f;

  // Lists sub-headers (28 px tall at 16, 4 px icon gap; 38 px as a banner).
  public const float SUB_HEADER_H = 28f;
  public const float SUB_HEADER_BANNER_H = 38f;
  public const float SUB_HEADER_SIZE = 16f;
  public const float SUB_HEADER_ICON_GAP = 4f;

  // Footer agenda (skinning doc 410:2055: 35 px rows, dots every 10 px, 20 px labels and 24 px values
  // in 260/300 columns).
  public const float FOOTER_PAD_X = 12f;
  /// <summary>
  /// 506 is INNER_W 530 less FOOTER_PAD_X 12 on each side. The dots span 2..504 of the row.
  /// </summary>
  public const float FOOTER_ROW_W = 506f;
  public const float FOOTER_ROW_H = 35f;
  public const float FOOTER_TEXT_H = 33f;
  public const float FOOTER_LABEL_SIZE = 20f;
  public const float FOOTER_VALUE_SIZE = 24f;
  public const float FOOTER_LABEL_W = 260f;
  public const float FOOTER_VALUE_W = 300f;
  public const float FOOTER_DOTS_X = 2f;
  public const float FOOTER_DOTS_W = 502f;

  /// <summary>Back-only footer (services screen): the 506x35 row centers at 17.5, plain leaders.</summary>
  public const float FOOTER_SINGLE_ROW_Y = 17.5f;

  // Selector arrows (32 px sprites drawn at 28).
  public const float SELECTOR_Y = 21f;
  public const float SELECTOR_ARROW_SIZE = 28f;
  public const float SELECTOR_PREV_X = 16f;
  /// <summary>
  /// This mirrors the previous arrow within a 506 row: 506-16-28 = 462.
  /// </summary>
  public const float SELECTOR_NEXT_X = 462f;
  public const float SELECTOR_TEXT_SIZE = 18f;

  // Buttons (256x42 at y 706: Lubrifont 22, 4 px inner frame).
  public const float BUTTON_W = 256f;
  public const float BUTTON_H = 42f;
  /// <summary>
  /// 706+42 = 748, which stays inside the 764 screen bottom and sits 14 px under the 692 frame
  /// bottom.
  /// </summary>
  public const float BUTTON_Y = 706f;
  /// <summary>
  /// The single button and the pair share one centre line at 313: 185+128, and (51+319+256)/2. That
  /// is the screen window's centre, 32+281. The pair's two buttons are 268-256 = 12 px apart.
  /// </summary>
  public const float BUTTON_SINGLE_X = 185f;
  public const float BUTTON_LEFT_X = 51f;
  public const float BUTTON_RIGHT_X = 319f;
  public const float BUTTON_INNER_INSET = 4f;

  /// <summary>Lubrifont 22 clips the long buttons ("RE-SIGN FOR 500.000€"), so labels shrink, never below MIN.</summary>
  public const float BUTTON_TEXT_SIZE = 22f;

  public const float BUTTON_TEXT_SIZE_MIN = 12f;

  /// <summary>The ARROWS column watermark.</summary>
  public const float ARROWS_W = 194f;
  public const float ARROWS_H = 259f;
  /// <summary>
  /// The watermark spans 216..410.
  /// </summary>
  public const float ARROWS_X = 216f;

  public const float TEXT_SIZE_MIN = 10f;

  // Checkboxes (green fill 8 px inside a frame2 piece at 20, 4 px top gap).
  public const float CHECKBOX_SIZE = 20f;
  public const float CHECKBOX_FILL = 8f;
  public const float CHECKBOX_Y = 4f;

  /// <summary>End of day result rows indent of their name and info tags.</summary>
  public const float END_ROW_NAME_X = 32f;

  public const float END_ROW_W = 506f;

  // Negotiation tablet budget confirmation overlay.
  public const float CONFIRM_TEXT_SIZE = 18f;
  public const float CONFIRM_BUTTON_W = 200f;
  public const float CONFIRM_BUTTON_GAP = 16f;

  // Bargain panel: its own 400x622 frame with a 48 px spine, separate from the tablet.
  public const float BARGAIN_W = 400f;
  public const float BARGAIN_H = 622f;

  /// <summary>The header plate width.</summary>
  public const float BARGAIN_PLATE_W = 350f;

  /// <summary>The header plate's sliced border.</summary>
  public static readonly Vector4 BARGAIN_PLATE_BORDER = new Vector4(4f, 11f, 2f, 11f);

  /// <summary>The separator lines' width.</summary>
  public const float BARGAIN_LINE_W = 2f;

  /// <summary>The spine geometry.</summary>
  public const float BARGAIN_SPINE_X = 352f;
  /// <summary>
  /// 352+48 = 400, the full panel width, so the spine is the panel's right edge.
  /// </summary>
  public const float BARGAIN_SPINE_W = 48f;

  /// <summary>The tablet's right edge on screen.</summary>
  public const float TABLET_OPEN_EDGE = 598f;

  /// <summary>The bargain panel tucks 46 px behind the tablet's right edge.</summary>
  public const float BARGAIN_OVERLAP = 46f;

  /// <summary>
  /// With BARGAIN_OVERLAP the panel's left edge lands at 598-46 = 552. The frame is 4 px larger
  /// than the inner area in each dimension (318 vs 314, 546 vs 542) and starts 2 px above it (38 vs
  /// 40).
  /// </summary>
  public const float BARGAIN_INNER_X = 18f;
  public const float BARGAIN_INNER_Y = 40f;
  public const float BARGAIN_INNER_W = 314f;
  public const float BARGAIN_INNER_H = 542f;
  public const float BARGAIN_FRAME_X = 15.5f;
  public const float BARGAIN_FRAME_Y = 38f;
  public const float BARGAIN_FRAME_W = 318f;
  public const float BARGAIN_FRAME_H = 546f;
  public const float BARGAIN_SCAN_Y = 22f;
  public const float BARGAIN_SCAN_H = 578f;
  /// <summary>
  /// Vertical order: separator at 48, list from 60 to 60+399 = 459, second separator at 469, footer
  /// from 481.
  /// </summary>
  public const float BARGAIN_SEPARATOR_1_Y = 48f;
  public const float BARGAIN_GROUPS_Y = 60f;
  public const float BARGAIN_GROUPS_H = 399f;
  /// <summary>
  /// The groups span 12..302, so the scrollbar sits 4 px to their right.
  /// </summary>
  public const float BARGAIN_SCROLLBAR_X = 306f;
  public const float BARGAIN_SEPARATOR_2_Y = 469f;
  public const float BARGAIN_FOOTER_Y = 481f;
  public const float BARGAIN_FOOTER_H = 57f;
  /// <summary>
  /// The reputation line fills the footer's bottom: 32+25 = 57 = BARGAIN_FOOTER_H.
  /// </summary>
  public const float BARGAIN_REP_LINE_Y = 32f;
  public const float BARGAIN_REP_LINE_H = 25f;
  public const float BARGAIN_REP_LINE_SIZE = 18f;
  public const float BARGAIN_GROUP_X = 12f;
  public const float BARGAIN_GROUP_W = 290f;

  /// <summary>68 empty, 74 with a button.</summary>
  public const float BARGAIN_GROUP_H = 74f;

  /// <summary>The gap between groups inside the list (the vertical layout group spacing).</summary>
  public const float BARGAIN_GROUP_GAP = 8f;
  public const float BARGAIN_GROUP_HEADER_H = 28f;
  public const float BARGAIN_GROUP_HEADER_SIZE = 18f;

  public const float BARGAIN_GROUP_HEADER_ICON_GAP = 8f;

  /// <summary>The items below the group header.</summary>
  public const float BARGAIN_GROUP_ROW_Y = 34f;
  public const float BARGAIN_GROUP_ROW_H = 36f;

  /// <summary>The group's button.</summary>
  public const float BARGAIN_GROUP_BUTTON_Y = 2f;
  public const float BARGAIN_GROUP_BUTTON_H = 32f;
  public const float BARGAIN_GROUP_BUTTON_PAD = 6f;
  public const float BARGAIN_GROUP_BUTTON_GAP = 8f;

  /// <summary>Small buttons (16 px label, 4 px inner frame).</summary>
  public const float SMALL_BUTTON_TEXT_SIZE = 16f;
  public const float SMALL_BUTTON_INNER_INSET = 4f;
}
