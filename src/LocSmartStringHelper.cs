using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

/// <summary>
/// This helper marks StringTableEntries as Smart (Plural/Choose syntax) at runtime,
/// based on whether their translated text contains Smart String markers, so the
/// smart syntax resolves without flagging each entry in the table assets.
/// </summary>
public class LocSmartStringHelper
{
    /// <summary>
    /// String tables scanned for smart entries.
    /// </summary>
    static readonly string[] tables = new string[] { "UI", "Mechanic", "Dialogue", "PhoneDialogue", "ClientName", "Item",
                                                     "Interactable", "NetworkUpgrade", "MainMenu", "NewGame", "PerkTable", "RepPerkTable",
                                                     "Hint", "Tutorial" };

    /// <summary>
    /// Plain substring checks, so any text literally containing one of these is marked smart.
    /// </summary>
    static readonly string[] smartMarkers = new string[] { ":plural:", ":choose(" };

    // Apply the flags once localization has finished initializing.
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    static void Init()
    {
        var initOperation = LocalizationSettings.InitializationOperation;
        // Flags are set per loaded table, so they must be reapplied once initialisation completes
        // and on every locale change.
        initOperation.Completed += (op) => ApplySmartFlags();

        // Translated text (and therefore which entries are smart) is per-locale.
        LocalizationSettings.SelectedLocaleChanged += (locale) => ApplySmartFlags();
    }

    public static void ApplySmartFlags()
    {
        foreach (var tableName in tables)
        {
            var tableHandle = LocalizationSettings.StringDatabase.GetTableAsync(tableName);
            // Each table is handled when its own load completes, so flags appear table by table
            // rather than all at once.
            tableHandle.Completed += (op) => ApplyToTable(op.Result);
        }
    }

    static void ApplyToTable(StringTable table)
    {
        // A table name with no table is skipped.
        if (table == null)
            return;

        foreach (var entry in table.Values)
        {
            // IsSmart is only ever set here, never cleared. Empty entries are left alone.
            if (entry.IsSmart || string.IsNullOrEmpty(entry.Value))
                continue;

            foreach (var marker in smartMarkers)
            {
                if (entry.Value.Contains(marker))
                {
                    // One marker is enough to mark the entry, so the check stops at the first
                    // match.
                    entry.IsSmart = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Entries currently resolved as smart in the loaded tables, formatted for the console.
    /// </summary>
    public static List<string> GetSmartEntryReport()
    {
        List<string> report = new List<string>();

        foreach (var tableName in tables)
        {
            // Tables that cannot be found are left out of the report rather than failing it.
            var table = LocalizationSettings.StringDatabase.GetTable(tableName);
            if (table == null)
                continue;

            foreach (var entry in table.Values)
            {
                if (entry.IsSmart)
                {
                    report.Add($"{tableName} / {entry.Key}");
                }
            }
        }

        return report;
    }
}
