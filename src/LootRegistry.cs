/*
 * Holds the loot tables and table groups used at runtime as weighted id lists, built from vanilla
 * assets plus a journal of mod edits. Vanilla lists are flattened into vanillaTables and
 * vanillaGroups when the scene's masters load them. Mod calls never touch the live lists: each
 * appends an Op to the journal and marks the registry dirty. Every read or roll first calls
 * RebuildIfDirty, which recopies the vanilla lists and replays the whole journal in recording
 * order, so mod edits survive vanilla reloads and later ops override earlier ones. A roll picks a
 * weighted entry, lets ModHook listeners see or replace the result, and returns it.
 */
using System;
using System.Collections.Generic;
using RNGNeeds;
using UnityEngine;

/// <summary>
/// Passed to loot-rolled listeners; the roll returns whatever itemId holds after they run, so a
/// listener can replace the item. groupId is null when a table is rolled directly.
/// </summary>
public class LootRollContext
{
    public string tableId;
    public string groupId;
    public string itemId;
}

public static class LootRegistry
{
    /// <summary>
    /// Flattened vanilla lists are scaled so their positive weights sum to this value, which gives
    /// mod weights a fixed scale: an item added at weight 100 to a vanilla table gets about 100 in
    /// 1100.
    /// </summary>
    public const float VANILLA_TOTAL_WEIGHT = 1000f;
    private const string LOG = "[LootRegistry] ";

    private enum ListKind { Table, Group }
    private enum OpType { Register, Clear, Add, Remove, SetWeight }

    /// <summary>
    /// One recorded mod call. Only the fields its type uses carry meaning: entries only for
    /// Register, and weight only for Add and SetWeight.
    /// </summary>
    private class Op
    {
        public ListKind kind;
        public OpType type;
        public string modId;
        public string listId;
        public string entryId;
        public float weight;
        public List<LootEntry> entries;
    }

    /// <summary>
    /// Vanilla lists as loaded from assets, kept unmodified so each rebuild can start from them.
    /// </summary>
    private static readonly Dictionary<string, List<LootEntry>> vanillaTables = new Dictionary<string, List<LootEntry>>();
    private static readonly Dictionary<string, List<LootEntry>> vanillaGroups = new Dictionary<string, List<LootEntry>>();
    /// <summary>
    /// The live lists that rolls and queries read, rebuilt as copies of the vanilla lists with the
    /// journal applied.
    /// </summary>
    private static readonly Dictionary<string, List<LootEntry>> tables = new Dictionary<string, List<LootEntry>>();
    private static readonly Dictionary<string, List<LootEntry>> groups = new Dictionary<string, List<LootEntry>>();
    /// <summary>
    /// Every accepted mod op, in call order. Nothing here clears it, so each rebuild replays all of
    /// it.
    /// </summary>
    private static readonly List<Op> journal = new List<Op>();
    /// <summary>
    /// Keys of warnings already logged; WarnOnce keeps each key to one log line for the life of the
    /// process.
    /// </summary>
    private static readonly HashSet<string> warned = new HashSet<string>();

    /// <summary>
    /// Starts true so the first query builds the live lists even before any load or record.
    /// </summary>
    private static bool dirty = true;
    /// <summary>
    /// Until vanilla data has loaded once, edits to lists or entries that do not exist yet are
    /// skipped silently, because those lists or entries may appear after loading.
    /// </summary>
    private static bool vanillaEverLoaded;
    /// <summary>
    /// Set by the two vanilla loaders and reset together once both have run, so the loaded event
    /// fires once per pair of loads.
    /// </summary>
    private static bool tablesLoadedThisScene;
    private static bool groupsLoadedThisScene;

    /// <summary>
    /// Replaces the vanilla list of each listed table id. Entries with no id or no asset are
    /// skipped, and ids not in the list keep their earlier vanilla data.
    /// </summary>
    internal static void LoadVanillaTables(List<TableEntry> entries)
    {
        foreach (var entry in entries)
        {
            if (string.IsNullOrEmpty(entry.tableId) || entry.lootTable == null)
            {
                continue;
            }
            vanillaTables[entry.tableId] = Flatten(entry.lootTable.table, entry.tableId, id => id);
        }
        tablesLoadedThisScene = true;
        OnVanillaLoaded();
    }

    internal static void LoadVanillaGroups(List<TableGroupEntry> entries)
    {
        foreach (var entry in entries)
        {
            if (string.IsNullOrEmpty(entry.tableGroupId) || entry.tableGroup == null)
            {
                continue;
            }
            // Group entries are table assets, so ResolveTableId maps each one to a table id.
            vanillaGroups[entry.tableGroupId] = Flatten(entry.tableGroup.tableGroup, entry.tableGroupId, ResolveTableId);
        }
        groupsLoadedThisScene = true;
        OnVanillaLoaded();
    }

    private static void OnVanillaLoaded()
    {
        vanillaEverLoaded = true;
        dirty = true;

        // Only when both tables and groups have loaded since the last event does this rebuild and
        // notify mods; the first of the two loads just marks the registry dirty.
        if (!tablesLoadedThisScene || !groupsLoadedThisScene)
        {
            return;
        }
        tablesLoadedThisScene = false;
        groupsLoadedThisScene = false;
        // Rebuilds before firing so listeners that query or edit the registry see the fresh
        // vanilla data.
        RebuildIfDirty();
        ModHook.FireOnLootTablesLoaded();
    }

    // A table group references table assets directly, so the id we need is the one TableMaster
    // knows the asset by.
    private static string ResolveTableId(LootTable asset)
    {
        if (asset == null)
        {
            return null;
        }
        // When there is no master, or the master knows no id for the asset, the asset name is used
        // instead.
        var fromMaster = TableMaster.Instance != null ? TableMaster.Instance.GetTableId(asset) : null;
        if (fromMaster != null)
        {
            return fromMaster;
        }
        fromMaster = asset.name;
        // Registers the unlisted asset as a vanilla table only once; later groups reuse that
        // entry.
        if (!vanillaTables.ContainsKey(fromMaster))
        {
            vanillaTables[fromMaster] = Flatten(asset.table, fromMaster, id => id);
            WarnOnce($"unlisted:{fromMaster}", $"Loot table asset '{asset.name}' is used by a table group but is not listed on TableMaster. Registered it as '{fromMaster}'; add it to the TableMaster list.");
        }
        return fromMaster;
    }

    /// <summary>
    /// Turns a probability list into entries whose positive weights sum to VANILLA_TOTAL_WEIGHT.
    /// Disabled items and items at probability 0 or below are left out, and items that map to a
    /// null or empty id are skipped with a warning.
    /// </summary>
    private static List<LootEntry> Flatten<T>(ProbabilityList<T> list, string listId, Func<T, string> toId)
    {
        var entries = new List<LootEntry>();
        if (list == null)
        {
            return entries;
        }

        double total = 0;
        for (var i = 0; i < list.ItemCount; i++)
        {
            var item = list.GetProbabilityItem(i);
            if (item.Enabled)
            {
                total += item.BaseProbability;
            }
        }
        // The total counts only enabled items, so a list whose enabled items all have zero
        // probability yields no entries.
        if (total <= 0)
        {
            WarnOnce($"empty:{listId}", $"'{listId}' has no enabled entry with a probability above zero; it will never roll anything.");
            return entries;
        }

        for (var i = 0; i < list.ItemCount; i++)
        {
            var item = list.GetProbabilityItem(i);
            if (!item.Enabled || item.BaseProbability <= 0)
            {
                continue;
            }
            var id = toId(item.Value);
            if (string.IsNullOrEmpty(id))
            {
                WarnOnce($"blank:{listId}:{i}", $"'{listId}' entry {i} has an empty value and was skipped.");
                continue;
            }
            // For example, enabled probabilities 0.2 and 0.6 give a total of 0.8 and weights 250
            // and 750. A skipped blank item still counts in the total, so the remaining weights
            // then sum to less than 1000.
            var weight = (float)(item.BaseProbability / total * VANILLA_TOTAL_WEIGHT);
            // Two items that resolve to the same id merge into one entry with the summed weight.
            var existing = entries.Find(e => e.id == id);
            if (existing != null)
            {
                existing.weight += weight;
            }
            else
            {
                entries.Add(new LootEntry(id, weight));
            }
        }
        return entries;
    }

    /// <summary>
    /// Logs which list features are set on an asset, since the registry rolls only from flattened
    /// weights and these settings do not apply there; a list without such settings logs nothing.
    /// </summary>
    public static void WarnUnsupportedSettings<T>(ProbabilityList<T> list, string assetName)
    {
        if (list == null)
        {
            return;
        }
        var unsupported = new List<string>();
        if (list.PreventRepeat != default(PreventRepeatMethod)) unsupported.Add("Prevent Repeat");
        if (list.IsDepletable) unsupported.Add("Depletable List");
        if (list.PickCountMin != 1 || list.PickCountMax != 1) unsupported.Add("Pick Count other than 1");
        if (list.IsListInfluenced) unsupported.Add("Influence Provider");
        if (unsupported.Count == 0)
        {
            return;
        }
        Debug.LogWarning($"{LOG}'{assetName}' uses {string.Join(", ", unsupported)}. Loot is rolled from the flattened weights only, so these settings have no effect in play.");
    }

    // ---------------- mod API ----------------

    public static void RegisterTable(string modId, string tableId, IEnumerable<LootEntry> entries)
    {
        // Entries are checked and copied now, so later changes to the caller's objects have no
        // effect; each copy is tagged with modId.
        Record(ListKind.Table, OpType.Register, modId, tableId, entries: CopyEntries(entries, modId, tableId));
    }

    /// <summary>
    /// The tuples are wrapped without checks; CopyEntries in the other overload drops the bad ones.
    /// </summary>
    public static void RegisterTable(string modId, string tableId, params (string itemId, float weight)[] entries)
    {
        RegisterTable(modId, tableId, ToEntries(entries));
    }

    /// <summary>
    /// Clear empties an existing table but keeps it, so later Add ops can refill it.
    /// </summary>
    public static void ClearTable(string modId, string tableId)
    {
        Record(ListKind.Table, OpType.Clear, modId, tableId);
    }

    /// <summary>
    /// Inserts the item, or overwrites its weight if it is already present; Record rejects weights
    /// that are not above zero.
    /// </summary>
    public static void AddEntry(string modId, string tableId, string itemId, float weight)
    {
        Record(ListKind.Table, OpType.Add, modId, tableId, itemId, weight);
    }

    /// <summary>
    /// Removes every entry with this id; removing an id that is not present only warns.
    /// </summary>
    public static void RemoveEntry(string modId, string tableId, string itemId)
    {
        Record(ListKind.Table, OpType.Remove, modId, tableId, itemId);
    }

    /// <summary>
    /// Changes only an entry that already exists. A weight of 0 keeps the entry but stops it from
    /// being picked, and negative weights are clamped to 0.
    /// </summary>
    public static void SetWeight(string modId, string tableId, string itemId, float weight)
    {
        Record(ListKind.Table, OpType.SetWeight, modId, tableId, itemId, weight);
    }

    /// <summary>
    /// Group counterparts of the table calls: entry ids here are table ids, and the same checks and
    /// replay rules apply.
    /// </summary>
    public static void RegisterGroup(string modId, string groupId, IEnumerable<LootEntry> entries)
    {
        Record(ListKind.Group, OpType.Register, modId, groupId, entries: CopyEntries(entries, modId, groupId));
    }

    public static void RegisterGroup(string modId, string groupId, params (string tableId, float weight)[] entries)
    {
        RegisterGroup(modId, groupId, ToEntries(entries));
    }

    public static void ClearGroup(string modId, string groupId)
    {
        Record(ListKind.Group, OpType.Clear, modId, groupId);
    }

    public static void AddGroupEntry(string modId, string groupId, string tableId, float weight)
    {
        Record(ListKind.Group, OpType.Add, modId, groupId, tableId, weight);
    }

    public static void RemoveGroupEntry(string modId, string groupId, string tableId)
    {
        Record(ListKind.Group, OpType.Remove, modId, groupId, tableId);
    }

    public static void SetGroupWeight(string modId, string groupId, string tableId, float weight)
    {
        Record(ListKind.Group, OpType.SetWeight, modId, groupId, tableId, weight);
    }

    /// <summary>
    /// Like every read below, this rebuilds first if any load or mod op arrived since the last
    /// rebuild; a null id returns false.
    /// </summary>
    public static bool HasTable(string tableId)
    {
        RebuildIfDirty();
        return tableId != null && tables.ContainsKey(tableId);
    }

    public static bool HasGroup(string groupId)
    {
        RebuildIfDirty();
        return groupId != null && groups.ContainsKey(groupId);
    }

    /// <summary>
    /// Returns the live key collection of the rebuilt dictionary, not a copy.
    /// </summary>
    public static IEnumerable<string> TableIds
    {
        get
        {
            RebuildIfDirty();
            return tables.Keys;
        }
    }

    public static IEnumerable<string> GroupIds
    {
        get
        {
            RebuildIfDirty();
            return groups.Keys;
        }
    }

    /// <summary>
    /// Returns clones, so callers can change the list or its entries without affecting the
    /// registry; an unknown or null id gives an empty list.
    /// </summary>
    public static List<LootEntry> GetTableEntries(string tableId)
    {
        RebuildIfDirty();
        return Snapshot(tables, tableId);
    }

    public static List<LootEntry> GetGroupEntries(string groupId)
    {
        RebuildIfDirty();
        return Snapshot(groups, groupId);
    }

    public static string Roll(string tableId)
    {
        return RollInternal(tableId, null);
    }

    public static string RollGroup(string groupId)
    {
        return RollGroup(groupId, null);
    }

    /// <summary>
    /// Rolls the group first. <paramref name="weightScale"/> lets a caller bend the group weights
    /// for this roll only, without recording anything. It receives a group entry id and returns
    /// a multiplier.
    /// </summary>
    public static string RollGroup(string groupId, Func<string, float> weightScale)
    {
        RebuildIfDirty();
        if (groupId == null || !groups.TryGetValue(groupId, out var entries))
        {
            Debug.LogWarning($"{LOG}Table group '{groupId}' not found.");
            return null;
        }

        // Scaling works on clones, so the stored group weights stay unchanged. A negative
        // multiplier counts as 0 and drops the entry from this roll, while weight 500 scaled by 2
        // counts as 1000 for this roll only.
        if (weightScale != null)
        {
            entries = entries.ConvertAll(e => e.Clone());
            foreach (var entry in entries)
            {
                entry.weight *= Mathf.Max(0f, weightScale(entry.id));
            }
        }

        // The picked group entry is a table id, which is then rolled like a direct table roll but
        // with the group id in the context.
        var picked = Pick(entries);
        if (picked == null)
        {
            WarnOnce($"emptyroll:group:{groupId}", $"Table group '{groupId}' has no entry with a positive weight.");
            return null;
        }
        return RollInternal(picked, groupId);
    }

    /// <summary>
    /// Returns null and logs when the table is unknown or has no positive weight; otherwise it
    /// returns the hook's final itemId.
    /// </summary>
    private static string RollInternal(string tableId, string groupId)
    {
        RebuildIfDirty();
        if (tableId == null || !tables.TryGetValue(tableId, out var entries))
        {
            Debug.LogWarning($"{LOG}Loot table '{tableId}' not found.");
            return null;
        }

        var picked = Pick(entries);
        if (picked == null)
        {
            WarnOnce($"emptyroll:table:{tableId}", $"Loot table '{tableId}' has no entry with a positive weight.");
            return null;
        }

        // Context for other mods.
        var context = new LootRollContext { tableId = tableId, groupId = groupId, itemId = picked };
        ModHook.FireOnLootRolled(context);
        // Listeners may replace itemId, so the value returned is the one in the context after the
        // hook, not the one picked.
        return context.itemId;
    }

    /// <summary>
    /// Makes a weighted pick over the entries with positive weight, in list order, and returns null
    /// when no entry has positive weight.
    /// </summary>
    private static string Pick(List<LootEntry> list)
    {
        double total = 0;
        foreach (var entry in list)
        {
            if (entry.weight > 0)
            {
                total += entry.weight;
            }
        }
        if (total <= 0)
        {
            return null;
        }

        // Random.value can be exactly 1, which makes roll equal to total; no entry then passes
        // roll < cumulative, and the last positive entry is returned. With weights 250 and 750, a
        // value of 0.3 gives a roll of 300, past 250 and below 1000, so the second entry wins.
        var roll = UnityEngine.Random.value * total;
        double cumulative = 0;
        string last = null;
        foreach (var entry in list)
        {
            if (entry.weight <= 0)
            {
                continue;
            }
            cumulative += entry.weight;
            last = entry.id;
            if (roll < cumulative)
            {
                return entry.id;
            }
        }
        return last;
    }

    // ---------------- internals ----------------

    private static void Record(ListKind kind, OpType type, string modId, string listId, string entryId = null, float weight = 0f, List<LootEntry> entries = null)
    {
        var what = kind == ListKind.Table ? "loot table" : "table group";
        if (string.IsNullOrEmpty(modId))
        {
            Debug.LogWarning($"{LOG}A mod edited {what} '{listId}' without passing its mod ID. Pass your manifest <ID> so the edit can be attributed.");
            // An edit without a mod id is still kept, attributed to a placeholder id.
            modId = "unknown_mod";
        }
        if (string.IsNullOrEmpty(listId))
        {
            Debug.LogWarning($"{LOG}Mod '{modId}' passed an empty {what} ID; ignored.");
            return;
        }
        // Register and Clear need no entry id; the other three op types do.
        if ((type == OpType.Add || type == OpType.Remove || type == OpType.SetWeight) && string.IsNullOrEmpty(entryId))
        {
            Debug.LogWarning($"{LOG}Mod '{modId}' passed an empty entry ID for {what} '{listId}'; ignored.");
            return;
        }
        if (type == OpType.Add || type == OpType.SetWeight)
        {
            if (float.IsNaN(weight) || float.IsInfinity(weight))
            {
                Debug.LogWarning($"{LOG}Mod '{modId}' passed an invalid weight for '{entryId}' in {what} '{listId}'; ignored.");
                return;
            }
            // Add needs a positive weight, while SetWeight allows 0 and clamps negatives to 0
            // below.
            if (type == OpType.Add && weight <= 0)
            {
                Debug.LogWarning($"{LOG}Mod '{modId}' added '{entryId}' to {what} '{listId}' with weight {weight}; weights must be above zero. Ignored.");
                return;
            }
            if (weight < 0)
            {
                Debug.LogWarning($"{LOG}Mod '{modId}' set a negative weight for '{entryId}' in {what} '{listId}'; clamped to 0.");
                weight = 0;
            }
        }
        // CopyEntries has already dropped invalid entries, so this also rejects registrations
        // whose entries were all invalid.
        if (type == OpType.Register && (entries == null || entries.Count == 0))
        {
            Debug.LogWarning($"{LOG}Mod '{modId}' registered {what} '{listId}' with no valid entries; ignored.");
            return;
        }

        // Only accepted ops reach the journal; the live lists change at the next rebuild, not
        // here.
        journal.Add(new Op { kind = kind, type = type, modId = modId, listId = listId, entryId = entryId, weight = weight, entries = entries });
        dirty = true;
    }

    private static void RebuildIfDirty()
    {
        if (!dirty)
        {
            return;
        }
        dirty = false;

        // Each rebuild discards the live lists and replays the journal from scratch, so its cost
        // grows with the journal.
        CopyInto(vanillaTables, tables);
        CopyInto(vanillaGroups, groups);
        // Replaying in recording order means one mod's Register must come before another mod's
        // edits of that list; otherwise those edits find no list and are skipped.
        foreach (var op in journal)
        {
            Apply(op);
        }
    }

    private static void Apply(Op op)
    {
        var dict = op.kind == ListKind.Table ? tables : groups;
        var what = op.kind == ListKind.Table ? "loot table" : "table group";

        if (op.type == OpType.Register)
        {
            // Register never replaces an existing list, whether vanilla or made by a mod, so the
            // first registration of an id wins.
            if (dict.ContainsKey(op.listId))
            {
                WarnOnce($"register:{op.kind}:{op.listId}:{op.modId}", $"Mod '{op.modId}' tried to register {what} '{op.listId}' but it already exists. To replace an existing one, clear it and add entries instead.");
                return;
            }
            // Cloned so that later replayed edits do not alter the stored op, which must replay
            // the same way on every rebuild.
            dict[op.listId] = op.entries.ConvertAll(e => e.Clone());
            return;
        }

        // Ops on a missing list are skipped, and they warn only after vanilla data has loaded
        // once.
        if (!dict.TryGetValue(op.listId, out var entries))
        {
            if (vanillaEverLoaded)
            {
                WarnOnce($"missing:{op.kind}:{op.listId}:{op.modId}", $"Mod '{op.modId}' edits {what} '{op.listId}', which does not exist. Register it first, or check the ID.");
            }
            return;
        }

        switch (op.type)
        {
            case OpType.Clear:
                entries.Clear();
                break;

            case OpType.Add:
            {
                var existing = entries.Find(e => e.id == op.entryId);
                if (existing != null)
                {
                    // An Add on an existing entry overwrites its weight instead of adding to it: a
                    // vanilla 250 followed by an Add at 100 gives 100.
                    existing.weight = op.weight;
                    // modifiedByModId is set only when a mod other than the one that added the
                    // entry changes it, and the last such mod wins.
                    if (existing.sourceModId != op.modId)
                    {
                        existing.modifiedByModId = op.modId;
                    }
                }
                else
                {
                    entries.Add(new LootEntry(op.entryId, op.weight, op.modId));
                }
                break;
            }

            case OpType.Remove:
            {
                var removed = entries.RemoveAll(e => e.id == op.entryId);
                if (removed == 0 && vanillaEverLoaded)
                {
                    WarnOnce($"remove:{op.kind}:{op.listId}:{op.entryId}:{op.modId}", $"Mod '{op.modId}' removes '{op.entryId}' from {what} '{op.listId}', but it is not in there.");
                }
                break;
            }

            case OpType.SetWeight:
            {
                var existing = entries.Find(e => e.id == op.entryId);
                if (existing == null)
                {
                    if (vanillaEverLoaded)
                    {
                        WarnOnce($"setweight:{op.kind}:{op.listId}:{op.entryId}:{op.modId}", $"Mod '{op.modId}' sets the weight of '{op.entryId}' in {what} '{op.listId}', but it is not in there. Use Add to insert it.");
                    }
                    break;
                }
                existing.weight = op.weight;
                if (existing.sourceModId != op.modId)
                {
                    existing.modifiedByModId = op.modId;
                }
                break;
            }
        }
    }

    private static List<LootEntry> ToEntries((string itemId, float weight)[] entries)
    {
        var list = new List<LootEntry>();
        if (entries == null)
        {
            return list;
        }
        foreach (var (itemId, weight) in entries)
        {
            list.Add(new LootEntry(itemId, weight));
        }
        return list;
    }

    /// <summary>
    /// A later duplicate overwrites the weight of the first, so ids stay unique; entries with no
    /// id, or with a weight not above zero, are dropped with a warning.
    /// </summary>
    private static List<LootEntry> CopyEntries(IEnumerable<LootEntry> entries, string modId, string listId)
    {
        var list = new List<LootEntry>();
        if (entries == null)
        {
            return list;
        }
        foreach (var entry in entries)
        {
            if (entry == null || string.IsNullOrEmpty(entry.id))
            {
                Debug.LogWarning($"{LOG}Mod '{modId}' registered '{listId}' with an entry that has no ID; entry skipped.");
                continue;
            }
            if (float.IsNaN(entry.weight) || float.IsInfinity(entry.weight) || entry.weight <= 0)
            {
                Debug.LogWarning($"{LOG}Mod '{modId}' registered '{listId}' with entry '{entry.id}' at weight {entry.weight}; weights must be above zero. Entry skipped.");
                continue;
            }
            var existing = list.Find(e => e.id == entry.id);
            if (existing != null)
            {
                existing.weight = entry.weight;
            }
            else
            {
                list.Add(new LootEntry(entry.id, entry.weight, modId));
            }
        }
        return list;
    }

    /// <summary>
    /// Clones each entry so replayed ops never modify the vanilla lists.
    /// </summary>
    private static void CopyInto(Dictionary<string, List<LootEntry>> source, Dictionary<string, List<LootEntry>> target)
    {
        target.Clear();
        foreach (var pair in source)
        {
            target[pair.Key] = pair.Value.ConvertAll(e => e.Clone());
        }
    }

    private static List<LootEntry> Snapshot(Dictionary<string, List<LootEntry>> dict, string id)
    {
        return id != null && dict.TryGetValue(id, out var entries)
            ? entries.ConvertAll(e => e.Clone())
            : new List<LootEntry>();
    }

    private static void WarnOnce(string key, string message)
    {
        if (warned.Add(key))
        {
            Debug.LogWarning(LOG + message);
        }
    }
}
