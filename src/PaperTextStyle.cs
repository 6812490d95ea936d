/*
 * Defines the fixed set of named text styles for paper pages, each pairing a font role, size,
 * colour and optional font style. Get looks a style up by id and falls back to body, warning once
 * per unknown id; Exists checks without warning. Font resolves a style's role to a TextMeshPro
 * font for the current locale through FontLoader. GuessFromFont goes the other way, picking a
 * style id from a font's name and size. The remaining helpers map alignment names to TextMeshPro
 * options and convert colours to and from hex.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class PaperTextStyle
{
	/// <summary>
	/// These constants equal the literal ids used in the style list below.
	/// </summary>
	public const string HEADER = "header";

	public const string TITLE = "title";

	public const string SECTION = "section";

	public const string BODY = "body";

	public const string CAPTION = "caption";

	public const string LABEL = "label";

	public const string SERIF_TITLE = "serif_title";

	public const string HANDWRITTEN = "handwritten";

	public const string PAGE_NUMBER = "page_number";

	public const string STAMP = "stamp";

	public const string BUTTON = "button";

	public const string META_HEADER = "meta_header";

	public const string META_BODY = "meta_body";

	public const string META_WARNING = "meta_warning";

	private static readonly Color INK = new Color(0.13f, 0.11f, 0.1f, 1f);

	private static readonly Color RED = new Color(0.62f, 0.12f, 0.1f, 1f);

	private static readonly Color BUTTON_TEXT = Color.white;

	private static readonly Color META_HEADER_TEXT = new Color(0.8196f, 0.7843f, 0.6471f, 1f);

	private static readonly Color META_BODY_TEXT = new Color(0.6588f, 0.6824f, 0.6471f, 1f);

	private static readonly Color META_WARNING_TEXT = new Color(0.8f, 0.2824f, 0.2863f, 1f);

	/// <summary>
	/// Order matters: Get returns index 3 as its fallback, which is the body style only while the
	/// list keeps this order.
	/// </summary>
	private static readonly List<PaperTextStyle> all = new List<PaperTextStyle>
	{
		new PaperTextStyle("header", FontLoader.FontRole.Tektur, 12.2f, INK, "Commission stamp header (Tektur)"),
		new PaperTextStyle("title", FontLoader.FontRole.Noto_Sans, 11.5f, INK, "Page title (Noto Sans Medium)"),
		new PaperTextStyle("section", FontLoader.FontRole.Noto_Serif, 9f, INK, "Section heading (Noto Serif)"),
		new PaperTextStyle("body", FontLoader.FontRole.Noto_Serif, 7.5f, INK, "Paragraph (Noto Serif)"),
		new PaperTextStyle("caption", FontLoader.FontRole.Noto_Sans_Bold, 6f, INK, "Illustration caption (Noto Sans Bold)"),
		new PaperTextStyle("label", FontLoader.FontRole.Noto_Sans_Bold, 7.5f, INK, "Short field label (Noto Sans Bold)"),
		new PaperTextStyle("serif_title", FontLoader.FontRole.Noto_Serif_Bold, 17.5f, INK, "Sheet title (Noto Serif Bold)"),
		new PaperTextStyle("handwritten", FontLoader.FontRole.Caveat, 12f, INK, "Handwriting (Caveat)"),
		new PaperTextStyle("page_number", FontLoader.FontRole.Caveat, 17.5f, INK, "Page indicator (Caveat)"),
		new PaperTextStyle("stamp", FontLoader.FontRole.Lubrifont, 16f, RED, "Red stamp (Lubrifont)"),
		new PaperTextStyle("button", FontLoader.FontRole.Noto_Sans, 11.5f, BUTTON_TEXT, "Text button label (Noto Sans Medium)"),
		new PaperTextStyle("meta_header", FontLoader.FontRole.Noto_Sans, 30f, META_HEADER_TEXT, "Meta panel header (Noto Sans Medium bold, the options look)", FontStyles.Bold),
		new PaperTextStyle("meta_body", FontLoader.FontRole.Noto_Sans, 20f, META_BODY_TEXT, "Meta panel body text (Noto Sans Medium)"),
		new PaperTextStyle("meta_warning", FontLoader.FontRole.Noto_Sans, 18f, META_WARNING_TEXT, "Meta panel warning text (red)")
	};

	/// <summary>
	/// Unknown ids already logged; the set is never cleared, so each bad id warns only once.
	/// </summary>
	private static readonly HashSet<string> warned = new HashSet<string>();

	public string id;

	public FontLoader.FontRole role;

	public float size;

	public Color color;

	public string description;

	public FontStyles fontStyle;

	public static IReadOnlyList<PaperTextStyle> All => all;

	/// <summary>
	/// Private, so the entries in the list below are the only styles.
	/// </summary>
	private PaperTextStyle(string id, FontLoader.FontRole role, float size, Color color, string description, FontStyles fontStyle = FontStyles.Normal)
	{
		this.id = id;
		this.role = role;
		this.size = size;
		this.color = color;
		this.description = description;
		this.fontStyle = fontStyle;
	}

	public static List<string> Ids()
	{
		List<string> list = new List<string>(all.Count);
		foreach (PaperTextStyle item in all)
		{
			list.Add(item.id);
		}
		return list;
	}

	public static PaperTextStyle Get(string id)
	{
		// A null or empty id goes straight to body without a warning.
		if (!string.IsNullOrEmpty(id))
		{
			foreach (PaperTextStyle item in all)
			{
				if (item.id == id)
				{
					return item;
				}
			}
			if (warned.Add(id))
			{
				Debug.LogWarning("[PaperUI] Unknown text style '" + id + "', using body");
			}
		}
		return all[3];
	}

	/// <summary>
	/// Same linear match as Get, but it never logs and returns false for null.
	/// </summary>
	public static bool Exists(string id)
	{
		foreach (PaperTextStyle item in all)
		{
			if (item.id == id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns null when FontLoader has no instance or no locale is selected, so callers must
	/// handle a null font.
	/// </summary>
	public TMP_FontAsset Font()
	{
		if (FontLoader.Instance == null)
		{
			return null;
		}
		Locale selectedLocale = LocalizationSettings.SelectedLocale;
		if (selectedLocale == null)
		{
			return null;
		}
		return FontLoader.Instance.GetFontByRole(role, selectedLocale);
	}

	public static string GuessFromFont(TMP_FontAsset font, float fontSize)
	{
		if (font == null)
		{
			return "body";
		}
		// Matches substrings of the lowercased asset name. The order of checks settles overlaps: a
		// name containing both "caveat" and "serif" is treated as Caveat.
		string text = font.name.ToLowerInvariant();
		if (text.Contains("tektur"))
		{
			return "header";
		}
		if (text.Contains("caveat"))
		{
			// Caveat at size 25 or more maps to page_number; smaller sizes map to handwritten.
			return (!(fontSize >= 25f)) ? "handwritten" : "page_number";
		}
		if (text.Contains("lcd") || text.Contains("lubrifont"))
		{
			return "stamp";
		}
		// Any name containing "serif" lands here. Bold serif is serif_title at every size;
		// otherwise 17 or more is section and smaller is body.
		if (text.Contains("notoserif") || text.Contains("noto serif") || text.Contains("serif"))
		{
			if (text.Contains("bold"))
			{
				return "serif_title";
			}
			return (!(fontSize >= 17f)) ? "body" : "section";
		}
		// Remaining bold fonts above 13 are label, 13 or less caption, so "NotoSans-Bold" at 12
		// gives caption. Any other font is title.
		if (text.Contains("bold"))
		{
			return (!(fontSize <= 13f)) ? "label" : "caption";
		}
		return "title";
	}

	/// <summary>
	/// Unrecognised or null align falls back to left and valign to top, so (null, null) gives
	/// TopLeft and ("right", "bottom") gives BottomRight. For middle, the plain Left, Center and
	/// Right options are used, which TextMeshPro centres vertically.
	/// </summary>
	public static TextAlignmentOptions Alignment(string align, string valign)
	{
		bool center = align == "center";
		bool right = align == "right";
		bool middle = valign == "middle";
		bool bottom = valign == "bottom";
		if (middle)
		{
			if (!center)
			{
				if (!right)
				{
					return TextAlignmentOptions.Left;
				}
				return TextAlignmentOptions.Right;
			}
			return TextAlignmentOptions.Center;
		}
		if (bottom)
		{
			if (!center)
			{
				if (!right)
				{
					return TextAlignmentOptions.BottomLeft;
				}
				return TextAlignmentOptions.BottomRight;
			}
			return TextAlignmentOptions.Bottom;
		}
		if (!center)
		{
			if (!right)
			{
				return TextAlignmentOptions.TopLeft;
			}
			return TextAlignmentOptions.TopRight;
		}
		return TextAlignmentOptions.Top;
	}

	public static Color ParseColor(string hex, Color fallback)
	{
		if (string.IsNullOrEmpty(hex))
		{
			return fallback;
		}
		// A missing leading "#" is added, so "ff8000" and "#ff8000" parse alike; unparseable text
		// returns the fallback.
		if (!ColorUtility.TryParseHtmlString(hex.StartsWith("#") ? hex : "#" + hex, out Color parsed))
		{
			return fallback;
		}
		return parsed;
	}

	public static string ToHex(Color color)
	{
		// Alpha is written only when below 0.999, giving #RRGGBBAA for translucent colours and
		// #RRGGBB otherwise; ParseColor reads both forms back.
		return "#" + ((color.a < 0.999f) ? ColorUtility.ToHtmlStringRGBA(color) : ColorUtility.ToHtmlStringRGB(color));
	}
}
