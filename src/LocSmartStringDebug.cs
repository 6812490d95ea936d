/*
 * Builds console text for checking Smart String entries: PluralTest resolves one table entry for
 * each number in a fixed test set under the selected locale, and SmartList lists the entries that
 * LocSmartStringHelper reports as flagged smart.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Localization.Settings;

/// <summary>
/// Debug helpers for verifying Smart Strings without guessing
/// which Unity plural case belongs to a number in each language.
/// </summary>
public static class LocSmartStringDebug
{
    private static readonly int[] testNumbers = { 0, 1, 2, 3, 4, 5, 11, 12, 21, 22, 25, 100, 101 };

    public static string PluralTest(string table, string key)
    {
        StringBuilder line = new StringBuilder();

        line.AppendLine($"Locale: {LocHelper.GetCurrentLocaleCode()}");
        foreach (int number in testNumbers)
        {
            string resolved;
            try
            {
                // The number is passed as four arguments so the entry can use it as {0} through
                // {3}; a formatting exception becomes that row's text instead of ending the whole
                // test.
                resolved = LocalizationSettings.StringDatabase.GetLocalizedString(
                    table, key, new object[] { number, number, number, number });
            }
            catch (Exception ex)
            {
                resolved = "ERROR: " + ex.Message;
            }

            // Numbers are left-padded to three characters, so rows from 0 to 101 line up.
            line.AppendLine($"{number.ToString().PadLeft(3)} -> {resolved}");
        }

        return line.ToString();
    }

    public static string SmartList()
    {
        List<string> entries = LocSmartStringHelper.GetSmartEntryReport();
        if (entries.Count == 0)
        {
            return "No smart entries found in the loaded tables.";
        }

        return string.Join("\n", entries);
    }
}
