/*
 * Provides the starting books a new notebook can be created from. On first use, Load parses each
 * JSON text asset in the resource folder into a Starter and collects each book's templates into a
 * shared lookup. It adds a generated blank notebook when no asset supplies one, then sorts the
 * list. NewBook copies a chosen starter under a new id and title. DefaultChrome builds close,
 * zoom, page-flip and page-number elements for a given design size.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PaperStarters
{
	public class Starter
	{
		public string id;

		public string title;

		public PaperBookData data;
	}

	public const string RESOURCE_FOLDER = "PaperUI/Starters";

	public const string BLANK = "blank";

	/// <summary>
	/// Null until Load runs; once it is non-null, Load returns at once.
	/// </summary>
	private static List<Starter> starters;

	private static readonly Dictionary<string, PaperTemplateData> builtInTemplates = new Dictionary<string, PaperTemplateData>();

	public static IReadOnlyList<Starter> All
	{
		get
		{
			Load();
			return starters;
		}
	}

	public static Starter Get(string id)
	{
		Load();
		foreach (Starter starter in starters)
		{
			if (starter.id == id)
			{
				return starter;
			}
		}
		return null;
	}

	public static PaperTemplateData GetBuiltInTemplate(string id)
	{
		Load();
		if (string.IsNullOrEmpty(id))
		{
			return null;
		}
		if (!builtInTemplates.TryGetValue(id, out var value))
		{
			return null;
		}
		return value;
	}

	public static IEnumerable<string> BuiltInTemplateIds()
	{
		Load();
		return builtInTemplates.Keys;
	}

	private static void Load()
	{
		if (starters != null)
		{
			return;
		}
		starters = new List<Starter>();
		TextAsset[] assets = Resources.LoadAll<TextAsset>("PaperUI/Starters");
		for (int i = 0; i < assets.Length; i++)
		{
			TextAsset asset = assets[i];
			// Assets that fail to parse come back as null and are skipped.
			PaperBookData book = PaperJson.ParseBook(asset.text, asset.name + ".json");
			if (book == null)
			{
				continue;
			}
			if (string.IsNullOrEmpty(book.id))
			{
				book.id = asset.name;
			}
			// The starter id is the asset name even when the parsed book carries its own id; a
			// missing book id is filled from the asset name too.
			Starter item = new Starter
			{
				id = asset.name,
				title = (string.IsNullOrEmpty(book.title) ? asset.name : book.title),
				data = book
			};
			starters.Add(item);
			foreach (PaperTemplateData template in book.templates)
			{
				// Templates with an empty id are ignored, and a later asset can't replace an id
				// already registered, so which template wins depends on load order.
				if (!string.IsNullOrEmpty(template.id) && !builtInTemplates.ContainsKey(template.id))
				{
					builtInTemplates[template.id] = template;
				}
			}
		}
		// starters is already non-null here, so the Load call inside Get returns at once instead
		// of recursing.
		if (Get("blank") == null)
		{
			// The generated blank book has one empty page and default chrome for a 314 by 402
			// design at scale 2.
			PaperBookData blankBook = new PaperBookData
			{
				id = "blank",
				title = "Blank notebook",
				background = "notebook_manual",
				chrome = DefaultChrome(new Vector2(314f, 402f), 2f)
			};
			blankBook.pages.Add(new PaperPageData
			{
				name = "Page 1"
			});
			starters.Add(new Starter
			{
				id = "blank",
				title = blankBook.title,
				data = blankBook
			});
		}
		// Keeps the blank starter first and orders the rest by title, compared ordinally, so case
		// matters and "Zoo" sorts before "apple".
		starters.Sort((Starter a, Starter b) => (!(a.id == "blank")) ? ((b.id == "blank") ? 1 : string.CompareOrdinal(a.title, b.title)) : (-1));
	}

	public static PaperBookData NewBook(string starterId, string bookId, string title)
	{
		// An unknown or null id falls back to the blank starter, which Load ensures exists.
		Starter starter = Get(starterId) ?? Get("blank");
		PaperBookData book = starter.data.Clone();
		book.id = bookId;
		book.title = ((!string.IsNullOrEmpty(title)) ? title : bookId);
		book.item = null;
		// A starter with no pages still yields a one-page book; that page uses the first
		// template's id, or none when the book has no templates.
		if (book.pages.Count == 0)
		{
			book.pages.Add(new PaperPageData
			{
				name = "Page 1",
				template = ((book.templates.Count > 0) ? book.templates[0].id : null)
			});
		}
		return book;
	}

	public static List<PaperElementData> DefaultChrome(Vector2 design, float scale, bool close = true, bool zoom = true, bool flip = true, bool pageIndicator = true)
	{
		// A zero or negative scale is treated as 1, which also keeps the division below finite.
		if (scale <= 0f)
		{
			scale = 1f;
		}
		// Offsets and sizes are divided by scale. Close and zoom are placed from the right edge,
		// and the flip buttons and page indicator from the bottom. Example: design 314 by 402 at
		// scale 2 puts close at x = 314 - 17 = 297, y = 2.5, size 14 by 15.
		float inverse = 1f / scale;
		List<PaperElementData> list = new List<PaperElementData>();
		if (close)
		{
			list.Add(new PaperElementData
			{
				type = "button",
				action = "close",
				id = "close",
				x = Round(design.x - 34f * inverse),
				y = Round(5f * inverse),
				w = Round(28f * inverse),
				h = Round(30f * inverse)
			});
		}
		if (zoom)
		{
			list.Add(new PaperElementData
			{
				type = "button",
				action = "zoom",
				id = "zoom",
				x = Round(design.x - 81f * inverse),
				y = Round(7f * inverse),
				w = Round(28f * inverse),
				h = Round(30f * inverse)
			});
		}
		if (flip)
		{
			list.Add(new PaperElementData
			{
				type = "button",
				action = "flip_left",
				id = "flip_left",
				x = Round(design.x * 0.5f - 66f * inverse),
				y = Round(design.y - 44f * inverse),
				w = Round(32f * inverse),
				h = Round(32f * inverse)
			});
			list.Add(new PaperElementData
			{
				type = "button",
				action = "flip_right",
				id = "flip_right",
				x = Round(design.x * 0.5f + 38.5f * inverse),
				y = Round(design.y - 43f * inverse),
				w = Round(28f * inverse),
				h = Round(30f * inverse)
			});
		}
		if (pageIndicator)
		{
			list.Add(new PaperElementData
			{
				type = "text",
				action = "page_indicator",
				id = "page_indicator",
				style = "page_number",
				align = "center",
				valign = "middle",
				wrap = false,
				x = Round(design.x * 0.5f - 33f * inverse),
				y = Round(design.y - 55.5f * inverse),
				w = Round(66f * inverse),
				h = Round(50f * inverse)
			});
		}
		return list;
	}

	/// <summary>
	/// Snaps to the nearest half unit: 2.5 stays 2.5, and 14.2 becomes 14.
	/// </summary>
	private static float Round(float value)
	{
		return Mathf.Round(value * 2f) * 0.5f;
	}
}
