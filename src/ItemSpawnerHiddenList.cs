using System;
using System.Collections.Generic;

/// <summary>
/// Захардкоженный чёрный список идентификаторов, которые item spawner
/// НЕ ДОЛЖЕН показывать пользователю — служебные предметы системы
/// (save-сумка и её служебные копии).
///
/// Матчинг без учёта регистра (OrdinalIgnoreCase): точное совпадение,
/// либо совпадение по префиксу, если элемент списка оканчивается на '*'.
/// </summary>
public static class ItemSpawnerHiddenList
{
	private static readonly string[] HIDDEN = new[]
	{
		"save_bag",
		"back_inv_save_bag",
		"hidden_save_bag",
		"showcase_save_bag",
		"sold_save_bag",
	};

	private static HashSet<string> exact;
	private static List<string> prefixes;

	public static bool IsHidden(string identifier)
	{
		if (string.IsNullOrEmpty(identifier))
			return false;

		// Built lazily on the first non-empty lookup.
		if (exact == null)
			Build();

		// Case is ignored: "SOLD_SAVE_BAG" is hidden, "sold_save_bag_2" is not unless a '*' entry
		// covers it.
		if (exact.Contains(identifier))
			return true;

		foreach (string prefix in prefixes)
		{
			if (identifier.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				return true;
		}

		return false;
	}

	private static void Build()
	{
		exact = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		prefixes = new List<string>();

		foreach (string entry in HIDDEN)
		{
			if (string.IsNullOrWhiteSpace(entry))
				continue;
			string trimmed = entry.Trim();
			// A trailing '*' marks a prefix entry; "save*" would hide every identifier starting
			// with "save".
			if (trimmed.EndsWith("*"))
				prefixes.Add(trimmed.Substring(0, trimmed.Length - 1));
			else
				exact.Add(trimmed);
		}
	}
}
