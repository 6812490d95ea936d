/*
 * Lets a marking pen tag animals and fish with one of five colours, and builds the pen item
 * itself. A mark is a colour id string in the ANIMAL_MARK_STRING tag. COLOR_IDS,
 * COLOR_CAPTION_KEYS and COLOR_PALETTE are read with the same index, so they must keep the same
 * order and length. The pen stores its selected mode in PEN_MODE_INT, where 0 to 4 are colours and
 * ERASER_MODE erases; the radio list, the load handler, the targeting handler and the tooltip all
 * read or write that tag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AnimalMarkHelper {
	public const string IDENTIFIER			= "marking_pen";
	public const string MARKING_PEN_TAG		= "MARKING_PEN_TAG";
	public const string PEN_MODE_INT		= "MARKING_PEN_MODE_INT";
	public const string ANIMAL_MARK_STRING	= "ANIMAL_MARK_STRING";

	public const int PEN_VALUE				= 50;
	private const string ATLAS 				= "Items/items_husbandry";
	private const string SPRITE 			= "marking_pen";

	// Five hues; the mode after the last hue is the eraser.
	public static readonly string[] COLOR_IDS = new string[] {"red", "purple", "green", "blue", "orange"};
	private static readonly string[] COLOR_CAPTION_KEYS = new string[] {
		"mech_marking_pen_color_red", "mech_marking_pen_color_purple", "mech_marking_pen_color_green",
		"mech_marking_pen_color_blue", "mech_marking_pen_color_orange"
	};
	private static readonly RenderHandler.ColorPalette[] COLOR_PALETTE = new RenderHandler.ColorPalette[] {
		RenderHandler.ColorPalette.Red, RenderHandler.ColorPalette.Purple, RenderHandler.ColorPalette.Green,
		RenderHandler.ColorPalette.Blue, RenderHandler.ColorPalette.Orange
	};

	// blend the palette color toward the window text
	private const float CAPTION_TEXT_BLEND = 0.35f;

	public const int MARK_SIZE_PX = 5;
	public const int MARK_INSET_PX = 2;

	/// <summary>
	/// Moves the palette colour 35% of the way toward BODY_TEXT; colorIndex must be 0 to 4.
	/// </summary>
	public static Color GetCaptionColor(int colorIndex) {
		return Color.Lerp((UnityEngine.Color)RenderHandler.GetColorFromPalette(COLOR_PALETTE[colorIndex]), MachineryStyle.BODY_TEXT, CAPTION_TEXT_BLEND);
	}

	private static string ColorCaption(int index) {
		return LocHelper.GetLocalizedMechanic(COLOR_CAPTION_KEYS[index]);
	}

	private static string EraserCaption {
		get { return LocHelper.GetLocalizedMechanic("mech_marking_pen_eraser"); }
	}

	/// <summary>
	/// Equals the number of colours, 5, so the eraser is the radio entry right after the last
	/// colour.
	/// </summary>
	public static int ERASER_MODE {
		get { return COLOR_IDS.Length; }
	}

	public static bool IsMarked(GameItem item) {
		return item != null && item.IsTag(ANIMAL_MARK_STRING) && GetColorIndex(item) >= 0;
	}

	// -1 for an unmarked item, else an index into COLOR_IDS.
	public static int GetColorIndex(GameItem item) {
		if (item == null || !item.IsTag(ANIMAL_MARK_STRING)) {
			return -1;
		}
		string id = item.GetTagReadonly(ANIMAL_MARK_STRING).GetString();
		return !string.IsNullOrEmpty(id) ? Array.IndexOf(COLOR_IDS, id) : -1;
	}

	// null when unmarked
	public static Color? GetMarkColor(GameItem item) {
		int index = GetColorIndex(item);
		return index >= 0 ? new Color?(RenderHandler.GetColorFromPalette(COLOR_PALETTE[index])) : null;
	}

	public static bool IsMarkable(GameItem item) {
		return item != null && (item.IsTag("ANIMAL_ITEM_TAG") || AquacultureHelper.IsFish(item));
	}

	// out-of-range indices are ignored
	public static void SetMark(GameItem item, int colorIndex) {
		if (colorIndex < 0 || colorIndex >= COLOR_IDS.Length) {
			return;
		}
		string id = COLOR_IDS[colorIndex];
		item.ModifyTag(ANIMAL_MARK_STRING, state => state.Enable().SetString(id));
	}

	// blank-valued + disabled
	public static void ClearMark(GameItem item) {
		// An item without an enabled mark tag is left unchanged.
		if (!item.IsTag(ANIMAL_MARK_STRING)) {
			return;
		}
		item.ModifyTag(ANIMAL_MARK_STRING, state => state.SetString(""));
		item.DisableTag(ANIMAL_MARK_STRING);
	}

	public static GameItem CreateMarkingPen() {
		List<string> captions = new List<string>();
		for (int i = 0; i < COLOR_IDS.Length; i++) {
			captions.Add(ColorCaption(i));
		}
		captions.Add(EraserCaption);

		// Six captions, the five colours followed by the eraser, with red selected first; only the
		// colour entries get tinted text.
		MachineryRadioList modes = new MachineryRadioList(captions, 0);
		for (int i = 0; i < COLOR_IDS.Length; i++) {
			modes.Get(i).SetTextColor(GetCaptionColor(i));
		}
		PixelWindow window = MachineHelper.CreateMachineryWindow(true, new MachineryPanel[] {
			MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_marking_pen_label_ink"), modes, "mode", true)
		});

		GameItem pen = ItemDirectory.CreateEmptyItem()
			.SetContentWindow(window)
			.SetSpriteAndShape(ATLAS, SPRITE);
		pen.name = LocHelper.GetLocalizedItem("item_marking_pen_name");
		pen.shortDescription = LocHelper.GetLocalizedItem("item_marking_pen_desc");
		pen.unitValue = PEN_VALUE;
		pen.EnableTag(MARKING_PEN_TAG);
		pen.EnableTag("TOOLBOX_ITEM_TAG");
		pen.ModifyTag(PEN_MODE_INT, state => state.Enable().SetInt(0));
		pen.soundDragStart = "injector_move2";
		pen.soundDragEnd = "injector_move";
		// Each radio change writes the index into PEN_MODE_INT, which the targeting handler and
		// the tooltip read.
		modes.group.onChanged = index => pen.ModifyTag(PEN_MODE_INT, state => state.Enable().SetInt(index));
		// restore the tag and the selected mode after load
		pen.onLoaded += (GameItem loaded) => {
			loaded.EnableTag("TOOLBOX_ITEM_TAG");
			// Clamps the saved mode to 0 to 5 before reselecting, so a saved -1 shows red and a
			// saved 9 shows the eraser.
			int index = Mathf.Clamp(loaded.GetTagReadonly(PEN_MODE_INT).GetInt(), 0, captions.Count - 1);
			if (modes.selected != index) {
				modes.Select(index, false);
			}
		};

		pen.maySelectSlotItemFunc = (source, inventory, marker) => true;
		pen.canSelectSlotItemFunc = (source, inventory, marker) => true;
		pen.mayThisTargetItemFunc += (source, target) => GeneralHelper.IsItemOwned(source, target) && IsMarkable(target);
		pen.canThisTargetItemFunc += (source, target) => GeneralHelper.IsItemOwned(source, target) && IsMarkable(target);
		// Marking toggles: the eraser mode, or applying the colour the target already has, clears
		// the mark, and any other colour replaces it. For example, mode 2 clears a green animal
		// and turns a blue one green.
		pen.onThisTargetItemFunc += (source, target) => {
			if (!IsMarkable(target)) {
				return;
			}
			int mode = source.GetTagReadonly(PEN_MODE_INT).GetInt();
			if (mode >= ERASER_MODE || GetColorIndex(target) == mode) {
				ClearMark(target);
			} else {
				SetMark(target, mode);
			}
			AudioManager.Instance.Play3("click_vintage");
		};

		AudioHelper.InitPlasticContainer(pen);
		return pen;
	}

	public static void CreateTooltip(RichTextBuilder builder, GameItem item) {
		if (!item.IsTag(MARKING_PEN_TAG)) {
			return;
		}

		// the LightGray dot marks the eraser
		int mode = item.GetTagReadonly(PEN_MODE_INT).GetInt();
		// Any mode outside 0 to 4 is shown as the eraser, so ColorCaption and COLOR_PALETTE are
		// only indexed in range.
		bool erasing = mode >= ERASER_MODE || mode < 0;
		string caption = erasing ? EraserCaption : ColorCaption(mode);
		RenderHandler.ColorPalette dot = erasing ? RenderHandler.ColorPalette.LightGray : COLOR_PALETTE[mode];
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_marking_pen_tooltip_ink", caption), true, dot, false, false, false, false);
	}
}
