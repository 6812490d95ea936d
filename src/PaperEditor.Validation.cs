/*
 * Validates the book open in the editor without the running game and collects findings as Issue
 * records, each marked as an error or a warning. Run applies book-wide rules: background, page
 * count, locales, item id, doubled ids, template slots and overlaps. It hands each element list
 * (the chrome, every page and every template) to CheckElements for the per-element rules. Nothing
 * is modified, and when the editor is not editing, Run returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Checks that do not need the running game: references that point at
/// nothing, ids used twice, texts whose key is in none of the mod's
/// localization files, elements sitting on top of each other. They only
/// produce warnings and errors – fixing is done by the person.
/// </summary>
public static class PaperEditorValidation
{
	/// <summary>
	/// One finding; page stays -1 and templateId null unless the finding belongs to a page or
	/// template.
	/// </summary>
	public class Issue
	{
		public bool error;
		public string message;
		public PaperElementData element;
		public int page = -1;
		public string templateId;

		/// <summary>
		/// Template wins over page, and pages are shown one-based, so page 0 reads "page 1"; an
		/// element with neither is chrome, and an issue with no element is about the whole book.
		/// </summary>
		public string Where =>
			templateId != null ? "template " + templateId
				: page >= 0 ? $"page {page + 1}"
				: element != null ? "chrome" : "book";
	}

	public static List<Issue> Run(PaperEditor editor)
	{
		var issues = new List<Issue>();
		if (!editor.IsEditing)
			return issues;
		var data = editor.Data;
		var mod = editor.Entry.modId;
		// The design size is the page area that CheckElements tests bounds against.
		var design = editor.Ui.DesignSize;

		// Background.
		if (string.IsNullOrEmpty(data.background) || !PaperAssets.TryResolve(data.background, mod, out _))
			issues.Add(new Issue { error = true, message = $"Background '{data.background}' not found" });

		// An empty book is an error, but the remaining checks still run.
		if (data.pages.Count == 0)
			issues.Add(new Issue { error = true, message = "The book has no page" });

		// Locales that do not exist in the game.
		var available = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales?.Locales;
		// When the game reports no locale list, every locale check is skipped, translation keys
		// included.
		if (available != null)
		{
			foreach (var code in data.locales)
				if (available.All(l => l.Identifier.Code != code))
					issues.Add(new Issue
					{
						error = false,
						message = $"Locale '{code}' in locales is not one of the game's ({string.Join(", ", available.Select(l => l.Identifier.Code))})",
					});
			// Each translation key is matched against the game's locale codes; unknown ones are
			// only warnings.
			foreach (var e in data.AllElements())
				if (e.translations != null)
					foreach (var code in e.translations.Keys)
						if (available.All(l => l.Identifier.Code != code))
							issues.Add(new Issue
							{
								error = false,
								message = $"'{e.DisplayName}': translation locale '{code}' is not one of the game's",
								element = e,
							});
		}

		// Item.
		if (data.item != null && string.IsNullOrEmpty(data.item.id))
			issues.Add(new Issue { error = true, message = "The item block needs an id" });
		// An empty id was already reported above, so only a non-empty id that differs from its
		// sanitized form gets this warning.
		if (data.item != null && !string.IsNullOrEmpty(data.item.id) &&
			PaperEditorFiles.SanitizeId(data.item.id) != data.item.id)
			issues.Add(new Issue
			{
				error = false,
				message = $"Item id '{data.item.id}' should use letters, digits and underscores",
			});

		// Doubled ids.
		var ids = new Dictionary<string, int>();
		// Template elements are not counted and empty ids are skipped; an id on the chrome and on
		// two pages counts 3 and gives one issue, "used 3 times", not one per occurrence.
		foreach (var e in data.chrome.Concat(data.pages.SelectMany(p => p.elements)))
			if (!string.IsNullOrEmpty(e.id))
				ids[e.id] = ids.TryGetValue(e.id, out var n) ? n + 1 : 1;
		foreach (var pair in ids.Where(p => p.Value > 1))
			issues.Add(new Issue { error = true, message = $"Id '{pair.Key}' is used {pair.Value} times" });

		// Chrome.
		CheckElements(issues, data.chrome, editor, mod, design, -1, null, null);

		// Pages.
		for (var i = 0; i < data.pages.Count; i++)
		{
			var page = data.pages[i];
			// A page whose named template cannot be found is an error, and it then gets no slot
			// checks.
			var template = data.GetTemplate(page.template);
			if (!string.IsNullOrEmpty(page.template) && template == null)
				issues.Add(new Issue { error = true, message = $"Template '{page.template}' does not exist", page = i });

			// Slots are compared both ways; Distinct keeps a slot shared by several template
			// elements to one warning.
			if (template != null)
			{
				// Slots the template expects but the page does not fill.
				foreach (var slot in template.elements
					.Where(e => !string.IsNullOrEmpty(e.slot)).Select(e => e.slot).Distinct())
					if (!page.slots.ContainsKey(slot))
						issues.Add(new Issue { error = false, message = $"Slot '{slot}' is not filled", page = i });
				// Slot values that fit no slot.
				foreach (var slot in page.slots.Keys)
					if (template.elements.All(e => e.slot != slot))
						issues.Add(new Issue { error = false, message = $"Slot value '{slot}' matches no slot of template '{template.id}'", page = i });
			}
			// Passing the template lets page elements refer to flows defined in the template.
			CheckElements(issues, page.elements, editor, mod, design, i, null, template);
		}

		// Templates of their own.
		foreach (var template in data.templates)
		{
			if (string.IsNullOrEmpty(template.id))
				issues.Add(new Issue { error = true, message = "A template has no id" });
			// Templates are checked with page -1 and their own id, so Where reports them as
			// templates and no outer template adds flows.
			CheckElements(issues, template.elements, editor, mod, design, -1, template.id, null);
		}

		// Overlaps on the same page – texts legitimately sit on top of
		// pictures, so only like with like counts.
		for (var i = 0; i < data.pages.Count; i++)
		{
			var page = data.pages[i];
			var template = data.GetTemplate(page.template);
			// Overlap candidates are the page's and its template's visible elements, leaving out
			// lines, flows and anything placed inside a flow.
			var all = page.elements
				.Concat(template?.elements ?? Enumerable.Empty<PaperElementData>())
				.Where(e => e.visible && string.IsNullOrEmpty(e.flow) && !e.IsFlow && !e.IsLine)
				.ToList();
			// Each unordered pair is tested once because b starts after a; only text against text
			// or non-text against non-text is reported, and the issue is attached to the first
			// element of the pair.
			for (var a = 0; a < all.Count; a++)
				for (var b = a + 1; b < all.Count; b++)
				{
					var ra = all[a].Bounds;
					var rb = all[b].Bounds;
					if (ra.Overlaps(rb) && all[a].IsText == all[b].IsText)
						issues.Add(new Issue
						{
							error = false,
							message = $"'{all[a].DisplayName}' overlaps '{all[b].DisplayName}'",
							element = all[a],
							page = i,
						});
				}
		}
		return issues;
	}

	/// <summary>One list of elements – a page, the chrome or a template: the
	/// individual rules.</summary>
	static void CheckElements(List<Issue> issues, List<PaperElementData> elements, PaperEditor editor,
		string modId, Vector2 design, int page, string templateId, PaperTemplateData pageTemplate)
	{
		// Flow references resolve only within this list plus the page template's flows, hence
		// "does not exist here".
		var flowIds = new HashSet<string>(elements.Where(e => e.IsFlow && !string.IsNullOrEmpty(e.id)).Select(e => e.id));
		if (pageTemplate != null)
			foreach (var flow in pageTemplate.elements.Where(e => e.IsFlow && !string.IsNullOrEmpty(e.id)))
				flowIds.Add(flow.id);

		foreach (var e in elements)
		{
			// Local helper so every issue from this loop carries the element, page and template it
			// was found in.
			Issue Issue(bool error, string message) => new Issue { error = error, message = message, element = e, page = page, templateId = templateId };

			if (Array.IndexOf(PaperElementType.All, e.type) < 0)
				issues.Add(Issue(true, $"'{e.DisplayName}': unknown type '{e.type}'"));

			// Texts.
			if (e.IsText || (e.IsButton && !e.IsIconButton))
			{
				// Style is checked for texts and for buttons that show a label.
				if (!PaperTextStyle.Exists(e.style))
					issues.Add(Issue(true, $"'{e.DisplayName}': unknown style '{e.style}'"));
				if (!string.IsNullOrEmpty(e.loc) && !string.IsNullOrEmpty(modId))
				{
					// The mod is looked up again for each keyed element, and the key is searched
					// in all its localization tables; a mod that cannot be found also yields the
					// warning. Nothing is checked when the mod id is empty.
					var mod = ModLoader.Mods.Find(m => m.Manifest.ID == modId);
					var found = mod != null
						&& mod.Localization.Values.Any(table => table.ContainsKey(e.loc));
					if (!found)
						issues.Add(Issue(false, $"'{e.DisplayName}': loc key '{e.loc}' is in none of the mod's Localization files"));
				}
				// Text without key and without text might be filled from
				// code – hence a warning and not an error.
				if (e.IsText && string.IsNullOrEmpty(e.text) && string.IsNullOrEmpty(e.loc)
					&& string.IsNullOrEmpty(e.slot) && e.action != "page_indicator")
					issues.Add(Issue(false, $"'{e.DisplayName}': empty text" + (string.IsNullOrEmpty(e.id) ? "" : " (fine if set from code)")));
			}

			// Pictures.
			string spriteName = null;
			if (e.IsImage || e.IsIconButton)
			{
				spriteName = e.sprite;
				if (string.IsNullOrEmpty(spriteName) && !string.IsNullOrEmpty(e.slot))
					spriteName = null; // Slot pictures are filled by the page.
				if (!string.IsNullOrEmpty(spriteName) && !PaperAssets.TryResolve(spriteName, modId, out _))
					issues.Add(Issue(true, $"'{e.DisplayName}': sprite '{spriteName}' not found"));
				// A picture with neither sprite nor slot is only a warning, and not even that for
				// chrome actions.
				if (string.IsNullOrEmpty(spriteName) && string.IsNullOrEmpty(e.slot) && !e.IsChromeAction)
					issues.Add(Issue(false, $"'{e.DisplayName}': no sprite"));
			}
			// Native fit draws at a scale, so zero or negative is an error.
			if (e.IsImage && e.fit == "native" && e.scale <= 0f)
				issues.Add(Issue(true, $"'{e.DisplayName}': scale must be above zero"));
			if (e.IsLine)
			{
				// Both axes must differ by under 0.01, so (10,10) to (10.005,10) is an error.
				if (Mathf.Abs(e.x - e.x2) < 0.01f && Mathf.Abs(e.y - e.y2) < 0.01f)
					issues.Add(Issue(true, $"'{e.DisplayName}': zero length"));
				// A missing arrow counts as "none".
				if (Array.IndexOf(PaperLineArrow.All, e.arrow ?? "none") < 0)
					issues.Add(Issue(false, $"'{e.DisplayName}': unknown arrow '{e.arrow}'"));
			}

			// Colours that are no colours.
			if (!string.IsNullOrEmpty(e.color))
				if (!ColorUtility.TryParseHtmlString(e.color.StartsWith("#") ? e.color : "#" + e.color, out _))
					issues.Add(Issue(false, $"'{e.DisplayName}': colour '{e.color}' is not #rrggbb"));
			// As with the colour above, a missing # is added before parsing, so "ff8800" and
			// "#ff8800" are treated alike.
			if (!string.IsNullOrEmpty(e.fill))
				if (!ColorUtility.TryParseHtmlString(e.fill.StartsWith("#") ? e.fill : "#" + e.fill, out _))
					issues.Add(Issue(false, $"'{e.DisplayName}': fill '{e.fill}' is not #rrggbb"));

			// Buttons.
			if (e.IsButton && string.IsNullOrEmpty(e.action))
				issues.Add(Issue(false, $"'{e.DisplayName}': button without an action name"));
			// Only text buttons with an action but no text, loc key or slot are flagged; icon
			// buttons and chrome actions are skipped.
			if (e.IsButton && !e.IsChromeAction && !string.IsNullOrEmpty(e.action)
				&& !e.IsIconButton
				&& string.IsNullOrEmpty(e.text) && string.IsNullOrEmpty(e.loc)
				&& string.IsNullOrEmpty(e.slot))
				issues.Add(Issue(false, $"'{e.DisplayName}': text button without a label"));

			// Flows.
			if (!string.IsNullOrEmpty(e.flow) && !flowIds.Contains(e.flow))
				issues.Add(Issue(true, $"'{e.DisplayName}': flow '{e.flow}' does not exist here"));

			// Hover picture.
			if (!string.IsNullOrEmpty(e.hoverSprite) && !PaperAssets.TryResolve(e.hoverSprite, modId, out _))
				issues.Add(Issue(true, $"'{e.DisplayName}': hover sprite '{e.hoverSprite}' not found"));

			// Fit is checked on every element, not only pictures.
			if (Array.IndexOf(PaperImageFit.All, e.fit) < 0)
				issues.Add(Issue(false, $"'{e.DisplayName}': unknown fit '{e.fit}'"));

			// Outside the page.
			if (string.IsNullOrEmpty(e.flow))
			{
				// With an 800 by 600 design, bounds from 780 to 820 wide cross the edge, while
				// bounds starting at 810 are outside.
				var b = e.Bounds;
				if (b.xMax < 0f || b.yMax < 0f || b.xMin > design.x || b.yMin > design.y)
					issues.Add(Issue(false, $"'{e.DisplayName}': outside the page"));
				else if (b.xMin < 0f || b.yMin < 0f || b.xMax > design.x || b.yMax > design.y)
					issues.Add(Issue(false, $"'{e.DisplayName}': crosses the page edge"));
				// Lines are exempt because they are defined by their end points, not by width and
				// height.
				if (!e.IsLine && (e.w <= 0f || e.h <= 0f))
					issues.Add(Issue(true, $"'{e.DisplayName}': zero size"));
			}

			// Will it fit at all?
			if (e.IsText && editor.Ui.IsOverflowing(e))
				issues.Add(Issue(false, $"'{e.DisplayName}': text overflows its box (visible page)"));
		}
	}
}
