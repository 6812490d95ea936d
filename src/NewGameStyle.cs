/*
 * Holds the fixed layout numbers and palette for a set of menu panels: a new-game screen with a
 * scenario strip, a perk picker with tooltips, difficulty plates, credits, and a save list with a
 * confirmation dialog. Positions and sizes are floats in one panel-space of PANEL_W by PANEL_H,
 * and most groups are built so their parts add up: slot steps, page sizes and arrow positions fit
 * exactly into the widths beside them. Colors are built once, at type initialization, by Hex from
 * six-digit hex strings. PerkColor and TagColor map enum values onto those colors, and WithAlpha
 * returns an altered copy of a color.
 */
using System;
using UnityEngine;

/// <summary>
/// Page sizes, column and row counts, and FRAME2_BORDER are ints; every other layout value is a
/// float. Colors and PANEL_BORDER are static readonly rather than const because Color and Vector4
/// are structs, and C# allows const only for built-in types and strings.
/// </summary>
public static class NewGameStyle {
    /// <summary>
    /// Centered elements in this class are placed against this width and height. BUTTON_X 427 plus
    /// half of BUTTON_W 256 gives 555, half of 1110, and LOAD_DIALOG_X 171 plus 384 gives the same
    /// 555.
    /// </summary>
    public const float PANEL_W = 1110f;
    public const float PANEL_H = 958f;
    public const float PANEL_PPU_MULTIPLIER = 0.5f;

    public static readonly Vector4 PANEL_BORDER = new Vector4(30f, 169f, 135f, 46f);

    public const float HEADER_TITLE_X = 43f;
    public const float HEADER_TITLE_Y = 13f;
    public const float HEADER_TITLE_H = 66f;
    public const float HEADER_TITLE_SIZE = 56f;
    public const float HEADER_TITLE_SIZE_MIN = 28f;

    /// <summary>
    /// The back arrow spans 1062 to 1094 at ARROW_SIZE 32, which leaves 16 units to the panel's
    /// right edge at 1110.
    /// </summary>
    public const float BACK_X = 1062f;
    public const float BACK_Y = 19f;
    public const float ARROW_SIZE = 32f;

    /// <summary>
    /// The strip widths chain together. The slots start at STRIP_SLOTS_X 44 and run 748 wide to
    /// 792. STRIP_GAP 12 then brings the next arrow to STRIP_NEXT_X 804, and its 32 width ends at
    /// STRIP_W 836. STRIP_ARROW_Y 16 centers a 32 arrow in the 64 strip height.
    /// </summary>
    public const float STRIP_X = 137f;
    public const float STRIP_Y = 136f;
    public const float STRIP_W = 836f;
    public const float STRIP_H = 64f;
    public const float STRIP_ARROW_Y = 16f;
    public const float STRIP_GAP = 12f;
    /// <summary>
    /// Ten slots fill STRIP_SLOTS_W exactly: 9 steps of 76 plus one 64 slot is 684 plus 64, which
    /// equals 748. A larger page size would overflow into the next arrow at 804 unless the widths
    /// above change with it.
    /// </summary>
    public const int STRIP_PAGE_SIZE = 10;

    public const float SLOT_SIZE = 64f;
    /// <summary>
    /// The step is SLOT_SIZE plus STRIP_GAP, 64 plus 12.
    /// </summary>
    public const float SLOT_STEP = 76f;
    public const float STRIP_SLOTS_X = 44f;
    public const float STRIP_SLOTS_W = 748f;
    public const float STRIP_NEXT_X = 804f;
    public const float SLOT_ICON_SIZE = 38f;
    /// <summary>
    /// The inset centers the icon in its slot: (64 minus 38) divided by 2 is 13. Change it whenever
    /// SLOT_SIZE or SLOT_ICON_SIZE changes.
    /// </summary>
    public const float SLOT_ICON_INSET = 13f;
    public const float ARROW_DISABLED_ALPHA = 0.3f;

    public const float SEPARATOR_X = 80f;
    public const float SEPARATOR_1_Y = 232f;
    public const float SEPARATOR_2_Y = 468f;
    public const float SEPARATOR_12_W = 972f;
    public const float SEPARATOR_3_Y = 865f;
    public const float SEPARATOR_3_W = 900f;
    public const float SEPARATOR_H = 2f;

    /// <summary>
    /// The title box ends at 78 plus 560, which is 638. The tag box starts 14 later at TAG_X 652
    /// and runs 400 wide to 1052, the same right edge as the first two separators (80 plus 972).
    /// </summary>
    public const float TITLE_X = 78f;
    public const float TITLE_Y = 258f;
    public const float TITLE_W = 560f;
    public const float TITLE_H = 57f;
    public const float TITLE_SIZE = 48f;
    /// <summary>
    /// Each _MIN value pairs with the size of the same prefix as a lower bound. Here the title goes
    /// from 48 down to 24.
    /// </summary>
    public const float TITLE_SIZE_MIN = 24f;

    public const float TAG_X = 652f;
    public const float TAG_Y = 277f;
    public const float TAG_W = 400f;
    public const float TAG_H = 27f;
    public const float TAG_SIZE = 20f;

    public const float DESC_X = 80f;
    public const float DESC_Y = 327f;
    public const float DESC_W = 975f;
    public const float DESC_H = 113f;
    public const float DESC_SIZE = 24f;
    public const float DESC_SIZE_MIN = 16f;

    public const float START_WITH_X = 80f;
    public const float START_WITH_Y = 498f;
    public const float START_WITH_W = 950f;
    public const float START_WITH_H = 38f;
    public const float START_WITH_SIZE = 28f;

    public const float BULLETS_X = 80f;
    public const float BULLETS_Y = 548f;
    public const float BULLETS_W = 902f;
    public const float BULLET_ROW_H = 35f;
    public const float BULLET_ROW_GAP = 4f;
    public const float BULLET_SIZE = 4f;
    /// <summary>
    /// A 4-unit dot at y 15 has its center at 17, close to the middle of a 35-unit bullet row.
    /// </summary>
    public const float BULLET_DOT_Y = 15f;
    public const float BULLET_TEXT_X = 16f;
    public const float BULLET_TEXT_SIZE = 24f;
    public const float BULLET_TEXT_SIZE_MIN = 14f;

    public const float WARNING_X = 80f;
    public const float WARNING_Y = 822f;
    public const float WARNING_W = 950f;
    public const float WARNING_H = 27f;
    public const float WARNING_SIZE = 20f;

    public const float BUTTON_X = 427f;
    public const float BUTTON_Y = 891f;
    public const float BUTTON_W = 256f;
    public const float BUTTON_H = 42f;
    public const float BUTTON_BORDER = 2f;
    public const float BUTTON_INNER_INSET = 4f;
    public const float BUTTON_TEXT_SIZE = 22f;

    public const float TEXT_SIZE_MIN = 12f;
    public const int FRAME2_BORDER = 2;

    public const float BUTTON_DISABLED_ALPHA = 0.3f;

    public const float PERKS_INSTRUCTION_X = 80f;
    public const float PERKS_INSTRUCTION_Y = 136f;
    public const float PERKS_INSTRUCTION_W = 975f;
    public const float PERKS_INSTRUCTION_H = 65f;
    public const float PERKS_INSTRUCTION_SIZE = 24f;
    public const float PERKS_INSTRUCTION_SIZE_MIN = 16f;

    public const float PERKS_RULE_W = 972f;
    public const float PERKS_RULE_1_Y = 240f;
    public const float PERKS_RULE_2_Y = 588f;

    public const float PERKS_LABEL_X = 80f;
    public const float PERKS_LABEL_W = 950f;
    public const float PERKS_LABEL_H = 38f;
    public const float PERKS_LABEL_SIZE = 28f;
    public const float PERKS_AVAILABLE_LABEL_Y = 270f;
    public const float PERKS_SELECTED_LABEL_Y = 618f;

    /// <summary>
    /// The grid uses the strip's arithmetic in twelve columns. 11 steps of 76 plus a 64 slot gives
    /// 900, which is PERKS_SLOTS_W. Starting at 48, the slots end at 948, and a 16 gap brings the
    /// next arrow to PERKS_NEXT_X 964. That arrow's 32 width ends at PERKS_GRID_W 996.
    /// </summary>
    public const float PERKS_GRID_X = 59f;
    public const float PERKS_GRID_Y = 336f;
    public const float PERKS_GRID_W = 996f;
    public const int PERKS_COLUMNS = 12;
    public const int PERKS_ROWS = 3;
    /// <summary>
    /// PERKS_PAGE_SIZE is 12 times 3, which is 36. Because it is computed, it follows any change to
    /// the column or row count, but the widths and heights above do not.
    /// </summary>
    public const int PERKS_PAGE_SIZE = PERKS_COLUMNS * PERKS_ROWS;
    public const float PERK_SLOT_SIZE = 64f;
    public const float PERK_SLOT_SHADOW = 8f;
    /// <summary>
    /// The cell is 64 plus an 8 shadow, 72 tall. PERK_STEP_Y 80 leaves 8 between rows.
    /// </summary>
    public const float PERK_SLOT_H = PERK_SLOT_SIZE + PERK_SLOT_SHADOW;
    public const float PERK_STEP_X = 76f;
    public const float PERK_STEP_Y = 80f;
    public const float PERKS_SLOTS_X = 48f;
    public const float PERKS_SLOTS_W = 900f;
    /// <summary>
    /// The grid height counts the last row without its shadow: 2 steps of 80 plus 64 is 224.
    /// PERKS_ARROW_Y 96 is (224 minus 32) divided by 2, which centers the arrows.
    /// </summary>
    public const float PERKS_GRID_H = 224f;
    public const float PERKS_ARROW_Y = 96f;
    public const float PERKS_NEXT_X = 964f;

    /// <summary>
    /// The selected row repeats the strip geometry. Ten 64 slots at step 76 give a maximum of 748
    /// wide, PERKS_SELECTED_PREV_X equals STRIP_X 137, and 137 plus 804 gives PERKS_SELECTED_NEXT_X
    /// 941. The arrow y of 700 is the row y 684 plus 16.
    /// </summary>
    public const float PERKS_SELECTED_ROW_Y = 684f;
    public const int PERKS_SELECTED_PAGE_SIZE = 10;
    public const float PERKS_SELECTED_ROW_MAX_W = 748f;
    public const float PERKS_SELECTED_PREV_X = 137f;
    public const float PERKS_SELECTED_NEXT_X = 941f;
    public const float PERKS_SELECTED_ARROW_Y = 700f;

    public const float PERKS_COUNTERS_Y = 805f;
    public const float PERKS_COUNTER_W = 384f;
    public const float PERKS_COUNTER_H = 42f;
    public const float PERKS_COUNTER_GAP = 24f;
    public const float PERKS_COUNTER_TEXT_SIZE = 18f;
    /// <summary>
    /// Each color channel here is 15 divided by 255, the same 0 to 1 scale that Hex produces, at 20
    /// percent alpha.
    /// </summary>
    public static readonly Color PERKS_COUNTER_BG = new Color(0.058823529f, 0.058823529f, 0.058823529f, 0.2f);
    public static readonly Color PERKS_COUNTER_TEXT = Hex("c4c4b0");
    public static readonly Color PERKS_COUNTER_VALUE = Hex("fff09b");
    public static readonly Color PERKS_COUNTER_OVER = Hex("cc4849");

    public const float PERK_ICON_SIZE = 64f;
    public const float PERK_LOCK_W = 16f;
    public const float PERK_LOCK_H = 18f;
    /// <summary>
    /// The lock is centered in a 64 icon: (64 minus 16) divided by 2 is 24, and (64 minus 18)
    /// divided by 2 is 23.
    /// </summary>
    public const float PERK_LOCK_X = 24f;
    public const float PERK_LOCK_Y = 23f;
    public const float PERK_TAKEN_ALPHA = 0.3f;

    public const float PERK_TOOLTIP_W = 512f;
    public const float PERK_TOOLTIP_OUTER_BORDER = 2f;
    public const float PERK_TOOLTIP_BORDER = 2f;
    public const float PERK_TOOLTIP_PADDING = 12f;
    /// <summary>
    /// The content inset is the sum of the three layers around it: outer border 2, plus border 2,
    /// plus padding 12, which is 16. With a 480 content width this gives 16 plus 480 plus 16, which
    /// is PERK_TOOLTIP_W 512.
    /// </summary>
    public const float PERK_TOOLTIP_CONTENT_X = 16f;
    public const float PERK_TOOLTIP_CONTENT_W = 480f;
    public const float PERK_TOOLTIP_GAP = 8f;
    public const float PERK_TOOLTIP_HEADER_H = 28f;
    public const float PERK_TOOLTIP_NAME_SIZE = 24f;
    public const float PERK_TOOLTIP_NAME_SIZE_MIN = 14f;
    public const float PERK_TOOLTIP_COST_W = 204f;
    public const float PERK_TOOLTIP_COST_SIZE = 18f;
    public const float PERK_TOOLTIP_LINES_PADDING = 8f;
    public const float PERK_TOOLTIP_LINE_GAP = 16f;
    public const float PERK_TOOLTIP_BULLET_SIZE = 4f;
    public const float PERK_TOOLTIP_BULLET_TEXT_GAP = 8f;
    public const float PERK_TOOLTIP_LINE_SIZE = 18f;
    public const float PERK_TOOLTIP_LOCK_W = 16f;
    public const float PERK_TOOLTIP_LOCK_H = 18f;
    public const float PERK_TOOLTIP_LOCK_ROW_H = 22f;
    public const float PERK_TOOLTIP_LOCK_TEXT_GAP = 8f;
    public const float PERK_TOOLTIP_LOCK_TEXT_SIZE = 16f;
    public const float PERK_TOOLTIP_MOUSE_OFFSET = 25f;

    public static readonly Color PERK_TOOLTIP_OUTER = Hex("292234", 0.75f);
    public static readonly Color PERK_TOOLTIP_BG = Hex("292234");
    public static readonly Color PERK_TOOLTIP_BORDER_COLOR = Hex("8abfbb");
    public static readonly Color PERK_TOOLTIP_NAME = Hex("d5d2b8");
    public static readonly Color PERK_TOOLTIP_COST = Hex("fff09b");
    public static readonly Color PERK_TOOLTIP_RULE = Hex("414554");
    public static readonly Color PERK_TOOLTIP_BULLET = Hex("8abfbb");
    public static readonly Color PERK_TOOLTIP_LINE = Hex("c4c4b0");
    public static readonly Color PERK_TOOLTIP_LOCKED = Hex("cf6f6f");

    public static readonly Color PERK_POSITIVE = Hex("9cdb73");
    public static readonly Color PERK_NEGATIVE = Hex("cc4849");
    public static readonly Color PERK_NEUTRAL = Hex("dba873");
    public static readonly Color PERK_LOCKED = Hex("88948a");

    public const float DIFF_ROW_X = 80f;
    public const float DIFF_ROW_Y = 116f;
    public const float DIFF_ROW_W = 900f;
    /// <summary>
    /// Three plates fill the row exactly: 2 steps of 306 plus one 288 plate is 900, which is
    /// DIFF_ROW_W. Each step is the plate width plus an 18 gap.
    /// </summary>
    public const float DIFF_PLATE_W = 288f;
    public const float DIFF_PLATE_H = 643f;
    public const float DIFF_PLATE_STEP = 306f;
    public const int DIFF_PLATES_PER_PAGE = 3;
    public const float DIFF_PLATE_BORDER = 2f;
    public const float DIFF_PREV_X = 36f;
    /// <summary>
    /// The arrows sit 12 outside the row on each side. The previous arrow ends at 36 plus 32, which
    /// is 68, 12 before the row's x of 80. The next arrow starts at 80 plus 900 plus 12, which is
    /// 992.
    /// </summary>
    public const float DIFF_NEXT_X = 992f;
    public const float DIFF_ARROW_Y = 421f;
    public const float DIFF_IMAGE_X = 60f;
    public const float DIFF_IMAGE_Y = 10f;
    public const float DIFF_IMAGE_SIZE = 164f;
    /// <summary>
    /// The rule is centered in the plate: 16 plus 256 plus 16 is 288.
    /// </summary>
    public const float DIFF_RULE_X = 16f;
    public const float DIFF_RULE_Y = 175f;
    public const float DIFF_RULE_W = 256f;
    public const float DIFF_TITLE_Y = 201f;
    public const float DIFF_TITLE_H = 38f;
    public const float DIFF_TITLE_SIZE = 28f;
    public const float DIFF_SUBTITLE_Y = 237f;
    public const float DIFF_SUBTITLE_H = 22f;
    public const float DIFF_SUBTITLE_SIZE = 16f;
    public const float DIFF_BULLETS_X = 18f;
    public const float DIFF_BULLETS_Y = 271f;
    public const float DIFF_BULLETS_W = 248f;
    public const float DIFF_BULLETS_BOTTOM_PAD = 16f;
    public const float DIFF_BULLET_TEXT_SIZE = 16f;
    public const float DIFF_BULLET_ROW_PAD = 6f;
    public const float DIFF_BULLET_ROW_GAP = 2f;
    public const float DIFF_BULLETS_SCROLL_SENSITIVITY = 30f;
    /// <summary>
    /// The compact y values are an alternative, tighter vertical layout for the plate's title,
    /// subtitle, rule and bullet list.
    /// </summary>
    public const float DIFF_COMPACT_TITLE_Y = 16f;
    public const float DIFF_COMPACT_SUBTITLE_Y = 52f;
    public const float DIFF_COMPACT_RULE_Y = 90f;
    public const float DIFF_COMPACT_BULLETS_Y = 104f;
    public const float DIFF_OPTIONS_RULE_Y = 783f;
    public const float DIFF_OPTIONS_Y = 809f;
    public const float DIFF_OPTIONS_H = 32f;
    public const float DIFF_CHECKBOX_SIZE = 32f;
    /// <summary>
    /// A 12 mark inside a 32 box leaves a 10 margin on each side.
    /// </summary>
    public const float DIFF_CHECKBOX_MARK = 12f;
    public const float DIFF_CHECKBOX_LABEL_GAP = 12f;
    public const float DIFF_OPTIONS_GAP = 64f;
    public const float DIFF_OPTION_LABEL_SIZE = 20f;
    public const float DIFF_OPTION_LOCKED_ALPHA = 0.3f;

    public static readonly Color DIFF_PLATE_BORDER_COLOR = Hex("8abfbb");
    public static readonly Color DIFF_PLATE_BORDER_SELECTED = Hex("fff09b");
    public static readonly Color DIFF_TITLE = Hex("fefefe");
    public static readonly Color DIFF_SUBTITLE = Hex("c4c4b0");
    public static readonly Color DIFF_CHECKBOX_BG = Hex("292234");
    public static readonly Color DIFF_CHECKBOX_BORDER = Hex("8abfbb");
    public static readonly Color DIFF_CHECKBOX_BORDER_HOVER = Hex("e0d09b");
    public static readonly Color DIFF_CHECKBOX_MARK_COLOR = Hex("8abfbb");
    public static readonly Color DIFF_OPTION_LABEL = Hex("8abfbb");

    public const float CREDITS_X = 80f;
    public const float CREDITS_Y = 120f;
    public const float CREDITS_W = 900f;
    public const float CREDITS_H = 786f;
    public const float CREDITS_GAP = 16f;
    public const float CREDITS_SECTION_TITLE_SIZE = 28f;
    public const float CREDITS_SECTION_TITLE_H = 38f;
    public const float CREDITS_ROWS_GAP = 8f;
    public const float CREDITS_ROW_H = 33f;
    public const float CREDITS_ROW_SIZE = 24f;
    /// <summary>
    /// Each column is half of CREDITS_W 900.
    /// </summary>
    public const float CREDITS_COLUMN_W = 450f;
    public const float CREDITS_PARAGRAPH_SIZE = 22f;
    public const float CREDITS_NOTE_SIZE = 24f;
    public const float CREDITS_SCROLL_SENSITIVITY = 40f;
    /// <summary>
    /// The scrollbar starts 12 past the credits area's right edge (80 plus 900). The 8-unit track
    /// sits inside the 16-unit bar.
    /// </summary>
    public const float CREDITS_SCROLLBAR_X = 992f;
    public const float CREDITS_SCROLLBAR_W = 16f;
    public const float CREDITS_SCROLLBAR_TRACK_W = 8f;

    public static readonly Color CREDITS_SECTION_TITLE = Hex("d9d9d9");
    public static readonly Color CREDITS_TEXT = Hex("a8aea5");
    public static readonly Color CREDITS_SCROLL_TRACK = Hex("8abfbb");
    public static readonly Color CREDITS_SCROLL_HANDLE_BG = Hex("292234");
    public static readonly Color CREDITS_SCROLL_HANDLE_BORDER = Hex("8abfbb");

    public const float LOAD_LIST_X = 80f;
    public const float LOAD_LIST_Y = 136f;
    public const float LOAD_LIST_W = 900f;
    public const float LOAD_LIST_H = 797f;
    /// <summary>
    /// The plate height is the 92 icon plate plus its 2 offset above and 2 below.
    /// </summary>
    public const float LOAD_PLATE_H = 96f;
    public const float LOAD_PLATE_GAP = 8f;
    public const float LOAD_SCROLL_SENSITIVITY = 40f;

    public const float LOAD_ICON_PLATE_X = 2f;
    public const float LOAD_ICON_PLATE_Y = 2f;
    public const float LOAD_ICON_PLATE_W = 64f;
    /// <summary>
    /// The ring and the icon are nested: a 38 icon inside a 42 ring leaves a 2 margin on each side.
    /// </summary>
    public const float LOAD_ICON_PLATE_H = 92f;
    public const float LOAD_ICON_RING_X = 12f;
    public const float LOAD_ICON_RING_Y = 27f;
    public const float LOAD_ICON_RING_SIZE = 42f;
    public const float LOAD_ICON_SIZE = 38f;

    public const float LOAD_TITLE_X = 82f;
    public const float LOAD_TITLE_Y = 13f;
    public const float LOAD_TITLE_W = 308f;
    public const float LOAD_TITLE_H = 38f;
    public const float LOAD_TITLE_SIZE = 32f;
    public const float LOAD_TITLE_SIZE_MIN = 18f;

    public const float LOAD_INFO_Y = 56f;
    public const float LOAD_INFO_H = 27f;
    public const float LOAD_INFO_SIZE = 20f;
    public const float LOAD_DATE_X = 310f;
    public const float LOAD_DATE_W = 260f;
    public const float LOAD_DATE_Y = 21f;
    public const float LOAD_DATE_H = 25f;
    public const float LOAD_DATE_SIZE = 18f;
    public const float LOAD_VERSION_Y = 50f;

    public const float LOAD_PLATE_SEPARATOR_X = 586f;
    public const float LOAD_PLATE_SEPARATOR_Y = 16f;
    /// <summary>
    /// The separator is centered vertically: 16 plus 64 plus 16 is 96.
    /// </summary>
    public const float LOAD_PLATE_SEPARATOR_H = 64f;

    public const float LOAD_BUTTON_X = 604f;
    /// <summary>
    /// A BUTTON_H 42 button at y 27 is centered in the 96 plate: (96 minus 42) divided by 2 is 27.
    /// </summary>
    public const float LOAD_BUTTON_Y = 27f;
    public const float LOAD_BUTTON_W = 192f;
    public const float LOAD_ICON_BUTTON_Y = 34f;
    public const float LOAD_DUPLICATE_X = 812f;
    public const float LOAD_DELETE_X = 856f;
    public const float LOAD_ICON_SPRITE_INSET = -2f;

    public const float LOAD_EXPANDED_X = 12f;
    /// <summary>
    /// The expanded area is inset 12 on both sides of the 900 list: 12 plus 876 plus 12.
    /// </summary>
    public const float LOAD_EXPANDED_W = 876f;
    public const float LOAD_EXPANDED_OVERLAP = 2f;
    public const float LOAD_EXPANDED_BORDER_BOTTOM = 8f;
    /// <summary>
    /// Expanded rows line up with the plate above them. Adding LOAD_EXPANDED_X 12 to the 70 rows
    /// offset gives 82, which is LOAD_TITLE_X. Adding 82 to the row date 228, the row separator 504
    /// and the row button 522 gives 310, 586 and 604, which are the plate's date, separator and
    /// button x values.
    /// </summary>
    public const float LOAD_EXPANDED_ROWS_X = 70f;
    public const float LOAD_EXPANDED_ROWS_Y = 18f;
    public const float LOAD_EXPANDED_ROWS_W = 716f;
    public const float LOAD_EXPANDED_PAD_BOTTOM = 10f;
    public const float LOAD_ROW_H = 64f;
    public const float LOAD_ROW_GAP = 4f;
    public const float LOAD_ROW_STEP = 74f;
    public const float LOAD_ROW_INFO_Y = 25f;
    public const float LOAD_ROW_DATE_X = 228f;
    public const float LOAD_ROW_DATE_W = 260f;
    public const float LOAD_ROW_SEPARATOR_X = 504f;
    public const float LOAD_ROW_BUTTON_X = 522f;
    public const float LOAD_ROW_BUTTON_Y = 12f;
    public const float LOAD_MAGNIFY_X = 1026f;
    public const float LOAD_MAGNIFY_Y = 19f;

    public const float LOAD_DIALOG_X = 171f;
    /// <summary>
    /// The dialog is centered on the panel both ways. Its x of 171 plus half of 768 is 555. Its y
    /// of 372 plus half of 214 is 479, which is half of PANEL_H 958.
    /// </summary>
    public const float LOAD_DIALOG_Y = 372f;
    public const float LOAD_DIALOG_W = 768f;
    public const float LOAD_DIALOG_H = 214f;
    public const float LOAD_DIALOG_HEADER_H = 42f;
    public const float LOAD_DIALOG_CAP_W = 12f;
    /// <summary>
    /// The body starts at 40 while the header is 42 tall, so the two overlap by 2.
    /// </summary>
    public const float LOAD_DIALOG_BODY_Y = 40f;
    public const float LOAD_DIALOG_TITLE_X = 24f;
    public const float LOAD_DIALOG_TITLE_Y = 2f;
    public const float LOAD_DIALOG_TITLE_W = 700f;
    public const float LOAD_DIALOG_TITLE_H = 38f;
    public const float LOAD_DIALOG_TITLE_SIZE = 32f;
    public const float LOAD_DIALOG_TEXT_X = 24f;
    public const float LOAD_DIALOG_TEXT_Y = 60f;
    public const float LOAD_DIALOG_TEXT_W = 720f;
    public const float LOAD_DIALOG_TEXT_H = 56f;
    public const float LOAD_DIALOG_TEXT_SIZE = 24f;
    public const float LOAD_DIALOG_TEXT_SIZE_MIN = 16f;
    public const float LOAD_DIALOG_SEPARATOR_X = 64f;
    public const float LOAD_DIALOG_SEPARATOR_Y = 122f;
    /// <summary>
    /// The separator is centered in the dialog: 64 plus 640 plus 64 is 768.
    /// </summary>
    public const float LOAD_DIALOG_SEPARATOR_W = 640f;
    public const float LOAD_DIALOG_BUTTON_Y = 148f;
    public const float LOAD_DIALOG_BUTTON_W = 256f;
    public const float LOAD_DIALOG_BUTTON_GAP = 16f;

    public static readonly Color LOAD_PLATE_BORDER_COLOR = Hex("8abfbb");
    public static readonly Color LOAD_ICON_PLATE_COLOR = Hex("8abfbb");
    public static readonly Color LOAD_TITLE_COLOR = Hex("8abfbb");
    public static readonly Color LOAD_INFO_COLOR = Hex("d9d9d9");
    public static readonly Color LOAD_DATE_COLOR = Hex("a8aea5");
    public static readonly Color LOAD_VERSION_COLOR = Hex("88948a");
    public static readonly Color LOAD_EXPANDED_FILL = Hex("8abfbb", 0.15f);
    public static readonly Color LOAD_DIALOG_BG = Hex("292334");
    public static readonly Color LOAD_DIALOG_HEADER = Hex("8abfbb");
    public static readonly Color LOAD_DIALOG_TITLE = Hex("292234");
    public static readonly Color LOAD_DIALOG_TEXT = Hex("a8aea5");

    public static readonly Color SHADE = Hex("292334", 0.8f);
    public static readonly Color HEADER_TEXT = Hex("292234");
    public static readonly Color SEPARATOR = Hex("8abfbb", 0.1f);
    public static readonly Color TITLE = Color.white;
    public static readonly Color DESCRIPTION = Hex("a8aea5");
    public static readonly Color START_WITH = Hex("c4c4b0");
    public static readonly Color BULLET = Hex("8abfbb");
    public static readonly Color BULLET_TEXT = Hex("d9d9d9");
    public static readonly Color TAG_POSITIVE = Hex("9cdb73");
    public static readonly Color TAG_WARNING = Hex("dba873");
    public static readonly Color TAG_DANGER = Hex("cc4849");
    public static readonly Color WARNING = Hex("dba873");
    public static readonly Color WARNING_DANGER = Hex("cc4849");
    public static readonly Color BUTTON_BG = Hex("292234");
    public static readonly Color BUTTON_BORDER_COLOR = Hex("8abfbb");
    public static readonly Color BUTTON_HOVER = Hex("fff09b");

    /// <summary>
    /// POSITIVE and NEGATIVE get their own colors. Every other value, including an integer cast to
    /// the enum that has no name, falls through to PERK_NEUTRAL.
    /// </summary>
    public static Color PerkColor(StartingPerk.StartingPerkType type) {
        switch (type) {
            case StartingPerk.StartingPerkType.POSITIVE: return PERK_POSITIVE;
            case StartingPerk.StartingPerkType.NEGATIVE: return PERK_NEGATIVE;
            default: return PERK_NEUTRAL;
        }
    }

    /// <summary>
    /// Positive and Danger are mapped explicitly. Any other tone, including undefined values, gets
    /// TAG_WARNING, which is also the color used for WARNING.
    /// </summary>
    public static Color TagColor(StartingScenario.TagTone tone) {
        switch (tone) {
            case StartingScenario.TagTone.Positive: return TAG_POSITIVE;
            case StartingScenario.TagTone.Danger: return TAG_DANGER;
            default: return TAG_WARNING;
        }
    }

    /// <summary>
    /// Parses three two-digit hex pairs in red, green, blue order with no leading '#'. A string
    /// shorter than six characters makes Substring throw ArgumentOutOfRangeException, a non-hex
    /// character such as '#' makes Convert.ToInt32 throw FormatException, and characters after the
    /// sixth are ignored. A failure in one of the static readonly initializers above surfaces as a
    /// TypeInitializationException on first use of the class.
    /// </summary>
    public static Color Hex(string rgb, float alpha = 1f) {
        // With base 16, the pair "ff" parses to 255 and "00" parses to 0.
        int r = Convert.ToInt32(rgb.Substring(0, 2), 16);
        int g = Convert.ToInt32(rgb.Substring(2, 2), 16);
        int b = Convert.ToInt32(rgb.Substring(4, 2), 16);
        // Dividing by 255f maps 0 to 255 onto Unity's 0 to 1 channel range, so 255 becomes 1.0.
        // Alpha is passed through unchanged and defaults to fully opaque.
        return new Color(r / 255f, g / 255f, b / 255f, alpha);
    }

    /// <summary>
    /// Color is a struct passed by value, so only the local copy is changed. The caller's value,
    /// including any static readonly color passed in, keeps its alpha, and the returned copy
    /// carries the new one.
    /// </summary>
    public static Color WithAlpha(Color color, float alpha) {
        color.a = alpha;
        return color;
    }
}
