/*
 * Holds the records kept for each mod (its manifest, the results of an enable check, its loaded
 * state and assets), a logger that prefixes messages with the mod's name, and a loader that reads
 * JSON loot definitions into LootRegistry. ModLootFile.Load scans the mod's LootTables folder,
 * parses each .json file into the serializable ModLoot*Json classes, and within each file
 * registers tables first, then groups, then applies patches. All of these go under the manifest
 * ID. Bad files and bad entries are logged and skipped, and the rest of the load carries on.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;
using AudioClip = UnityEngine.AudioClip;

public class ModManifest
{
    /// <summary>
    /// Strings and lists start empty rather than null, so a manifest that leaves a field unset
    /// still gives an empty value.
    /// </summary>
    public string ID = "";
    public string Name = "";
    public string Author = "";
    public string ModVersion = "";
    public string Description = "";
    public List<string> GameVersions = new List<string>();
    public List<string> Prerequisites = new List<string>();
    public List<string> Assemblies = new List<string>();
    public List<string> Capabilities = new List<string>();
}
public class ModEnableCheck
{
    public LoadedMod Mod;
    public ModFingerprint Fingerprint;
    public ModScanResult Scan;
    public ModListVerdict Verdict;
    public string Refusal;
    public bool NeedsPrompt;
    public List<string> Undeclared = new List<string>();
    public List<string> PromptCapabilities = new List<string>();
    public List<string> NeedsVerification = new List<string>();
}

public class LoadedMod
{
    public IMod Instance;
    public ModManifest Manifest;
    public Assembly Assembly;
    public Harmony HarmonyInstance;
    public string FolderPath;
    public string DllPath;
    public bool IsEnabled;
    public string LoadError;

    public ModSource Source;
    public ulong WorkshopId;
    public ulong ShadowedWorkshopId;
    public ModTrustState TrustState;
    public string TrustNote;
    public ModFingerprint Fingerprint;
    public ModTrustRecord TrustRecord;
    public ModListVerdict ListVerdict;
    public ModScanResult LastScan;
    public List<string> UnlistedDlls = new List<string>();

    public Dictionary<string, Texture2D> Textures = new Dictionary<string, Texture2D>();
    public Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();
    public Dictionary<string, Sprite> PaperSprites = new Dictionary<string, Sprite>();
    public Dictionary<string, AudioClip> Sounds = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Only the outer language keys ignore case; each inner dictionary compares keys with whatever
    /// comparer it was built with.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> Localization
        = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
}

public class ModLog
{
    private readonly string modName;

    public ModLog(ModManifest manifest)
    {
        // The name is copied once here, so a later change to the manifest's Name does not change
        // the prefix.
        modName = manifest.Name;
    }

    public void Log(object message)
    {
        Debug.Log($"[{modName}]: {message}");
    }

    public void Warning(object message)
    {
        Debug.LogWarning($"[{modName}]: {message}");
    }

    public void Error(object message)
    {
        Debug.LogError($"[{modName}]: {message}");
    }
}
/// <summary>
/// JsonUtility matches JSON keys to public field names exactly, so these lowercase field names are
/// the keys a loot file must use.
/// </summary>
[Serializable]
public class ModLootEntryJson
{
    public string id;
    public float weight;
}
[Serializable]
public class ModLootListJson
{
    public string id;
    public ModLootEntryJson[] entries;
}
[Serializable]
public class ModLootPatchJson
{
    public string table;
    public string group;
    /// <summary>
    /// ApplyPatch runs clear before add, remove and setWeight, so a patch with clear set and an add
    /// list replaces the existing contents.
    /// </summary>
    public bool clear;
    public ModLootEntryJson[] add;
    public string[] remove;
    public ModLootEntryJson[] setWeight;
}
[Serializable]
public class ModLootFileJson
{
    public ModLootListJson[] tables;
    public ModLootListJson[] groups;
    public ModLootPatchJson[] patches;
}
public static class ModLootFile
{
    public const string FOLDER = "LootTables";
    public static void Load(LoadedMod mod)
    {
        string dir = Path.Combine(mod.FolderPath, FOLDER);
        if (!Directory.Exists(dir))
            return;
        string[] files = Directory.GetFiles(dir, "*.json");
        // Directory.GetFiles returns files in no guaranteed order, so sorting fixes the order of
        // registration. Patches in later files therefore see what earlier files registered.
        Array.Sort(files, StringComparer.OrdinalIgnoreCase);
        string modId = mod.Manifest.ID;
        int tables = 0, groups = 0, patches = 0;
        foreach (string file in files)
        {
            string name = Path.GetFileName(file);
            ModLootFileJson data;
            // A malformed file is caught here so that only that file is skipped and the rest still
            // load.
            try { data = JsonUtility.FromJson<ModLootFileJson>(File.ReadAllText(file)); }
            catch (Exception e)
            {
                Debug.LogError($"[ModLoader] {name}: invalid JSON, file skipped ({mod.Manifest.Name}): {e.Message}");
                continue;
            }
            // A null parse result is skipped without any log message.
            if (data == null)
                continue;
            // Tables and groups are registered before the same file's patches, so a patch can
            // target a table or group defined earlier in that file.
            foreach (ModLootListJson table in data.tables ?? Array.Empty<ModLootListJson>())
            {
                if (!HasId(table, name, mod, "table"))
                    continue;
                LootRegistry.RegisterTable(modId, table.id, ToEntries(table.entries));
                tables++;
            }
            foreach (ModLootListJson group in data.groups ?? Array.Empty<ModLootListJson>())
            {
                if (!HasId(group, name, mod, "group"))
                    continue;
                LootRegistry.RegisterGroup(modId, group.id, ToEntries(group.entries));
                groups++;
            }
            foreach (ModLootPatchJson patch in data.patches ?? Array.Empty<ModLootPatchJson>())
                if (ApplyPatch(patch, modId, name, mod))
                    patches++;
        }
        // files.Length also counts skipped files, while the totals count only items that were
        // accepted. For example, two files where one is invalid and the other has 3 tables logs "2
        // loot file(s): 3 table(s), 0 group(s), 0 patch(es)".
        if (files.Length > 0)
            Debug.Log($"[ModLoader] {mod.Manifest.Name}: {files.Length} loot file(s): " +
                         $"{tables} table(s), {groups} group(s), {patches} patch(es) loaded");
    }
    private static bool HasId(ModLootListJson list, string fileName, LoadedMod mod, string kind)
    {
        // A null list item is reported the same way as one with a missing or empty id.
        if (list != null && !string.IsNullOrEmpty(list.id))
            return true;
        Debug.LogWarning($"[ModLoader] {fileName}: a {kind} has no \"id\", skipped ({mod.Manifest.Name})");
        return false;
    }
    private static bool ApplyPatch(ModLootPatchJson patch, string modId, string fileName, LoadedMod mod)
    {
        if (patch == null)
            return false;
        bool tablePatch = !string.IsNullOrEmpty(patch.table);
        bool groupPatch = !string.IsNullOrEmpty(patch.group);
        // Both flags being true, or both being false, means the patch is ambiguous. A patch with
        // table "a" and an empty group passes this check, while one that sets both or neither is
        // skipped.
        if (tablePatch == groupPatch)
        {
            Debug.LogWarning($"[ModLoader] {fileName}: a patch must name exactly one of " +
                                "\"table\" or \"group\", skipped " +
                                $"({mod.Manifest.Name})");
            return false;
        }
        if (tablePatch)
        {
            string table = patch.table;
            // The steps run in a fixed order: clear, add, remove, setWeight. An id listed in both
            // add and remove is added first and then removed.
            if (patch.clear)
                LootRegistry.ClearTable(modId, table);
            foreach (ModLootEntryJson entry in patch.add ?? Array.Empty<ModLootEntryJson>())
                if (entry != null)
                    LootRegistry.AddEntry(modId, table, entry.id, entry.weight);
            // Remove ids are passed on without a null or empty check, unlike the entry lists.
            foreach (string id in patch.remove ?? Array.Empty<string>())
                LootRegistry.RemoveEntry(modId, table, id);
            foreach (ModLootEntryJson entry in patch.setWeight ?? Array.Empty<ModLootEntryJson>())
                if (entry != null)
                    LootRegistry.SetWeight(modId, table, entry.id, entry.weight);
        }
        else
        {
            string group = patch.group;
            if (patch.clear)
                LootRegistry.ClearGroup(modId, group);
            foreach (ModLootEntryJson entry in patch.add ?? Array.Empty<ModLootEntryJson>())
                if (entry != null)
                    LootRegistry.AddGroupEntry(modId, group, entry.id, entry.weight);
            foreach (string id in patch.remove ?? Array.Empty<string>())
                LootRegistry.RemoveGroupEntry(modId, group, id);
            foreach (ModLootEntryJson entry in patch.setWeight ?? Array.Empty<ModLootEntryJson>())
                if (entry != null)
                    LootRegistry.SetGroupWeight(modId, group, entry.id, entry.weight);
        }
        // Any patch that names exactly one target counts as applied, even if all of its lists are
        // empty.
        return true;
    }
    private static List<LootEntry> ToEntries(ModLootEntryJson[] entries)
    {
        List<LootEntry> result = new List<LootEntry>();
        // Null array items are dropped. An entry's id is not checked and goes to LootEntry as it
        // is, and the third argument is always null.
        foreach (ModLootEntryJson entry in entries ?? Array.Empty<ModLootEntryJson>())
            if (entry != null)
                result.Add(new LootEntry(entry.id, entry.weight, null));
        return result;
    }
}
