/*
 * Builds text reports for inspecting loot data. List prints every table and group, or the entries
 * of one id, and Roll samples an id many times and tallies the results. Both read only through
 * LootRegistry's public methods, which rebuild the registry first, so the output shows vanilla
 * data with all recorded mod edits applied. Summary and AppendEntries get their totals from
 * TotalWeight, which skips non-positive weights just as the registry's picker does, so the printed
 * percentages match the odds of a roll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public static class LootDebug
{
    /// <summary>
    /// With no id, this prints one sorted summary line per table and per group. With an id, it
    /// prints the detail of the table and the group of that name, and both when the name is used by
    /// each.
    /// </summary>
    public static string List(string id = null)
    {
        var result = new StringBuilder();

        if (string.IsNullOrEmpty(id))
        {
            result.AppendLine("Loot tables:");
            foreach (var tableId in LootRegistry.TableIds.OrderBy(x => x))
            {
                result.AppendLine($"  {Summary(tableId, LootRegistry.GetTableEntries(tableId))}");
            }

            result.AppendLine("Table groups:");
            foreach (var groupId in LootRegistry.GroupIds.OrderBy(x => x))
            {
                result.AppendLine($"  {Summary(groupId, LootRegistry.GetGroupEntries(groupId))}");
            }
            return result.ToString();
        }

        var isTable = LootRegistry.HasTable(id);
        var isGroup = LootRegistry.HasGroup(id);
        if (!isTable && !isGroup)
        {
            return $"No loot table or table group named '{id}'.";
        }

        if (isTable)
        {
            AppendEntries(result, "Loot table", id, LootRegistry.GetTableEntries(id), false);
        }
        if (isGroup)
        {
            AppendEntries(result, "Table group", id, LootRegistry.GetGroupEntries(id), true);
        }
        return result.ToString();
    }

    public static string Roll(string id, int count = 1)
    {
        var isTable = LootRegistry.HasTable(id);
        var isGroup = LootRegistry.HasGroup(id);
        if (!isTable && !isGroup)
        {
            return $"No loot table or table group named '{id}'.";
        }
        if (isTable && isGroup)
        {
            return $"'{id}' is both a loot table and a table group; rename one of them.";
        }

        // Clamps the sample size to 1..100000, so a count of 0 or a negative count still rolls
        // once.
        count = count < 1 ? 1 : count > 100000 ? 100000 : count;
        var counts = new Dictionary<string, int>();
        for (var i = 0; i < count; i++)
        {
            // Each roll goes through the full registry path, including the loot-rolled hook, so
            // the tally counts what the hook returned; a failed roll returns null and is counted
            // under "(null)".
            var rolled = isTable ? LootRegistry.Roll(id) : LootRegistry.RollGroup(id);
            var key = rolled ?? "(null)";
            counts[key] = counts.TryGetValue(key, out var n) ? n + 1 : 1;
        }

        var result = new StringBuilder();
        result.AppendLine($"{(isTable ? "Loot table" : "Table group")} '{id}', {count} roll(s):");
        foreach (var pair in counts.OrderByDescending(p => p.Value).ThenBy(p => p.Key))
        {
            // The percentage is the share of all rolls: for example, 250 hits in 1000 rolls prints
            // 25.00%.
            result.AppendLine($"  {pair.Key,-32} {pair.Value,7}  {100.0 * pair.Value / count,6:0.00}%");
        }
        return result.ToString();
    }

    private static string Summary(string id, List<LootEntry> entries)
    {
        // An entry counts as touched when a mod added it or changed its weight.
        var modded = entries.Count(e => e.sourceModId != null || e.modifiedByModId != null);
        var moddedPart = modded > 0 ? $", {modded} touched by mods" : "";
        return $"{id,-32} {entries.Count,3} entries, total weight {TotalWeight(entries):0.##}{moddedPart}";
    }

    private static void AppendEntries(StringBuilder result, string kind, string id, List<LootEntry> entries, bool isGroup)
    {
        var total = TotalWeight(entries);
        result.AppendLine($"{kind} '{id}': {entries.Count} entries, total weight {total:0.##} (vanilla tables sum to {LootRegistry.VANILLA_TOTAL_WEIGHT:0})");
        foreach (var entry in entries.OrderByDescending(e => e.weight).ThenBy(e => e.id))
        {
            // Entries at weight 0 or below show 0% because TotalWeight leaves them out; for
            // example, weight 250 in a total of 1250 prints 20.000%.
            var percent = total > 0 && entry.weight > 0 ? 100.0 * entry.weight / total : 0;
            result.AppendLine($"  {entry.id,-32} weight {entry.weight,9:0.###}  {percent,7:0.000}%  {Note(entry, isGroup)}");
        }
    }

    private static string Note(LootEntry entry, bool isGroup)
    {
        var notes = new List<string>();
        if (entry.sourceModId != null)
        {
            notes.Add("added by " + entry.sourceModId);
        }
        if (entry.modifiedByModId != null)
        {
            notes.Add("weight set by " + entry.modifiedByModId);
        }
        // Group entries name tables, so they are checked against the registry's tables; table
        // entries name items, so they are checked against the item directory and the prebuilt item
        // map.
        if (isGroup)
        {
            if (!LootRegistry.HasTable(entry.id))
            {
                notes.Add("no loot table with this id");
            }
        }
        else if (!DirectoryMaster.Has<GameItem>(entry.id) && !PreBuiltItemHelper.preBuiltItems.ContainsKey(entry.id))
        {
            notes.Add("not an item id");
        }
        return notes.Count > 0 ? "(" + string.Join(", ", notes) + ")" : "";
    }

    private static double TotalWeight(List<LootEntry> entries)
    {
        double total = 0;
        foreach (var entry in entries)
        {
            if (entry.weight > 0)
            {
                total += entry.weight;
            }
        }
        return total;
    }
}
