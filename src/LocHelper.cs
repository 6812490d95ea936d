using UnityEngine;
using UnityEngine.Localization.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using System.Text.RegularExpressions;


/// <summary>
/// Localization Helper Class
/// </summary>
public class LocHelper
{
    /// <summary>
    /// Cached pattern built from NoTranslationFoundMessage, paired with the format text it was
    /// built from so a changed format triggers a rebuild.
    /// </summary>
    private static Regex missingTranslationRegex;
    private static string missingTranslationRegexSource;

    public const string LOCALE_SAVE_KEY = "locale";

    /// <summary>
    /// Never returns null. It returns the formatted string, or the raw entry text if formatting
    /// threw, or the key itself if there is no entry or table.
    /// </summary>
    private static string Get(string table, string key, object[] arguments)
    {
        string localized;
        try
        {
            // An empty argument array takes the plain lookup, the same as null.
            localized = arguments != null && arguments.Length > 0
                ? LocalizationSettings.StringDatabase.GetLocalizedString(table, key, arguments)
                : LocalizationSettings.StringDatabase.GetLocalizedString(table, key);
        }
        catch (Exception ex)
        {
            Debug.LogError($"[LocHelper] {table} / {key} threw while formatting: {ex.Message}");
            localized = null;
        }

        if (localized != null)
        {
            return localized;
        }

        // The raw entry still holds its unresolved placeholders and plural/choose syntax. It is
        // null when the table or the entry is missing, and then the key is shown.
        var raw = LocalizationSettings.StringDatabase.GetTable(table)?.GetEntry(key)?.Value;
        Debug.LogError($"<color=orange>[LocHelper] LOCALIZATION FORMAT FAILED: {table} / {key} " +
            $"(locale {GetCurrentLocaleCode()}, {arguments?.Length ?? 0} argument(s)).</color> " +
            "Showing the raw entry text instead. Check the entry's plural/choose syntax against docs/localization-plurals.md.");
        return raw ?? key;
    }

    public static string GetLocalized(string table, string key)
    {
        return Get(table, key, null);
    }

    public static string GetLocalizedNewGame(string key)
    {
        return Get("NewGame", key, null);
    }

    public static string GetLocalizedMainMenu(string key, params object[] arguments)
    {
        return Get("MainMenu", key, arguments);
    }

    public static string GetLocalizedUI(string key, params object[] arguments)
    {
        return Get("UI", key, arguments);
    }

    /// <summary>
    /// Checks whether the UI table has an entry for the key.
    /// </summary>
    public static bool HasLocalizedUI(string key)
    {
        return HasEntry("UI", key);
    }

    /// <summary>
    /// Checks whether the NetworkUpgrade table has an entry for the key.
    /// </summary>
    public static bool HasLocalizedNetworkUpgrade(string key)
    {
        return HasEntry("NetworkUpgrade", key);
    }

    /// <summary>
    /// A null or empty key is reported as absent without querying the database. An entry with empty
    /// text still counts as present.
    /// </summary>
    private static bool HasEntry(string table, string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return false;
        }

        return LocalizationSettings.StringDatabase.GetTable(table)?.GetEntry(key) != null;
    }

    // A paragraph beginning with a dash bullet (translated text often arrives that way): the leading
    // glyph is stripped so a single bullet point never stacks up beside the localized one from
    // BulletLine(). Deliberately excludes a "-" immediately followed by a digit.
    private static readonly Regex leadingBullet = new Regex(@"^\s*[-–—•](?!\d)\s*");

    // Keys already reported as missing, so each one is logged once.
    private static readonly HashSet<string> missingKeyLogged = new HashSet<string>();

    /// <summary>
    /// Returns the localized entry if the table has one; otherwise logs the missing key once and
    /// returns the English fallback, formatted with the arguments when there are any.
    /// </summary>
    public static string GetLocalizedOrDefault(string table, string key, string englishFallback, params object[] arguments)
    {
        // The entry is used even if its text is empty. The fallback is only used when the entry
        // itself is missing.
        if (HasEntry(table, key))
        {
            return Get(table, key, arguments);
        }

        // HashSet.Add returns false for a repeat, so each table/key pair is logged once per
        // session. The set is never cleared.
        if (missingKeyLogged.Add(table + "/" + key))
        {
            Debug.Log($"[LocHelper] {table} table has no entry '{key}' yet, showing the English fallback (see docs/pending-localization.md).");
        }

        // With no arguments the fallback is returned verbatim, so braces in it are never read as
        // placeholders.
        if (arguments == null || arguments.Length == 0)
        {
            return englishFallback;
        }

        // For example, "{0} of {1}" with arguments (3, 5) gives "3 of 5". Unbalanced braces or an
        // index past the last argument throw FormatException, and the fallback is then shown
        // unformatted.
        try
        {
            return string.Format(englishFallback, arguments);
        }
        catch (FormatException)
        {
            return englishFallback;
        }
    }

    /// <summary>
    /// Like GetLocalizedUI, but falls back to the English text if the key has not been translated
    /// into the selected language yet, rather than alerting the player with a raw key.
    /// Use this while new text is being added before its localization has landed (see
    /// docs/pending-localization.md).
    /// </summary>
    public static string GetLocalizedUIOrDefault(string key, string englishFallback, params object[] arguments)
    {
        return GetLocalizedOrDefault("UI", key, englishFallback, arguments);
    }

    /// <summary>
    /// Like GetLocalizedUIOrDefault, but for entries in the Mechanic table.
    /// </summary>
    public static string GetLocalizedMechanicOrDefault(string key, string englishFallback, params object[] arguments)
    {
        return GetLocalizedOrDefault("Mechanic", key, englishFallback, arguments);
    }

    /// <summary>
    /// Turns a mechanic description paragraph into a bullet by wrapping it in Mechanic/mech_list_item
    /// (e.g. "- {0}"), which is where each language sets the bullet glyph and the gap above the next bullet.
    /// </summary>
    public static string BulletLine(string text)
    {
        // The paragraph is passed as argument 0 of the entry's format.
        return GetLocalizedMechanic("mech_list_item", text);
    }

    /// <summary>
    /// Splits a mechanic description at its line breaks and turns each non-empty paragraph into its
    /// own bullet line, stripping any bullet glyph the paragraph already starts with.
    /// </summary>
    public static string BulletLines(string text)
    {
        // Null and empty input are returned unchanged, so null stays null.
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        var lines = new List<string>();
        // Normalising CRLF first means each paragraph splits on '\n' alone.
        foreach (string raw in text.Replace("\r\n", "\n").Split('\n'))
        {
            // For example, "  - Sells faster\r" becomes "Sells faster", while "-5% price" keeps
            // its dash because the pattern skips a dash directly before a digit.
            string paragraph = leadingBullet.Replace(raw, "").TrimEnd();
            // Blank lines, and lines holding only a bullet glyph, produce no bullet.
            if (paragraph.Length > 0)
            {
                lines.Add(BulletLine(paragraph));
            }
        }

        // Output always uses "\n", whatever line endings came in.
        return string.Join("\n", lines);
    }

    public static string GetLocalizedInteractable(string key, params object[] arguments)
    {
        return Get("Interactable", key, arguments);
    }

    public static string GetLocalizedNetworkUpgrade(string key, params object[] arguments)
    {
        return Get("NetworkUpgrade", key, arguments);
    }

    public static string GetLocalizedName(string key)
    {
        return Get("ClientName", key, null);
    }

    public static string GetLocalizedDialoguePhone(string key, params object[] arguments)
    {
        return Get("PhoneDialogue", key, arguments);
    }

    public static string GetLocalizedClientName(string key)
    {
        return Get("ClientName", key, null);
    }

    public static string GetLocalizedDialogue(string key, params object[] arguments)
    {
        return Get("Dialogue", key, arguments);
    }

    public static string GetLocalizedItem(string key, params object[] arguments)
    {
        return Get("Item", key, arguments);
    }

    public static string GetLocalizedMechanic(string key, params object[] arguments)
    {
        return Get("Mechanic", key, arguments);
    }

    public static string GetLocalizedPerkTable(string key, params object[] arguments)
    {
        return Get("PerkTable", key, arguments);
    }

    public static string GetLocalizedRepPerkTable(string key, params object[] arguments)
    {
        return Get("RepPerkTable", key, arguments);
    }

    /// <summary>
    /// Reverses LocalizationSettings.StringDatabase.NoTranslationFoundMessage, the string a lookup
    /// resolves to when the key has no entry in the selected table. Returns true for such strings
    /// so callers can repair saved data and strings captured while a different locale was selected.
    /// </summary>
    /// <remarks>
    /// The reverse mapping is built lazily and rebuilt whenever NoTranslationFoundMessage changes, so
    /// the method adapts if that property is set to a different format at runtime.
    /// </remarks>
    public static bool TryParseMissingTranslation(string text, out string table, out string key)
    {
        // Both outs are null on every false return before a match.
        table = null;
        key = null;

        if (string.IsNullOrEmpty(text))
        {
            return false;
        }

        // Without a database or a format there is nothing to reverse, so this reports false.
        string format = LocalizationSettings.StringDatabase?.NoTranslationFoundMessage;
        if (string.IsNullOrEmpty(format))
        {
            return false;
        }

        // Turn the format into a regex: escape it, let {key} and {table.TableCollectionName} match
        // anything (lazily, so the rest of the format can still follow them), and accept any other
        // {...} placeholder. RegexOptions.Singleline lets the matched parts span a newline.
        if (missingTranslationRegex == null || missingTranslationRegexSource != format)
        {
            string pattern = Regex.Escape(format);
            pattern = pattern.Replace(Regex.Escape("{key}"), "(?<key>.+?)");
            pattern = pattern.Replace(Regex.Escape("{table.TableCollectionName}"), "(?<table>.+?)");
            pattern = Regex.Replace(pattern, @"\\\{[^}]*\}", ".*?");
            // Anchored at both ends, so the marker must be the whole text. A marker embedded in a
            // longer string does not match. For example, with the format "Missing '{key}' in
            // {table.TableCollectionName}", the text "Missing 'ui_ok' in UI" yields key "ui_ok"
            // and table "UI".
            missingTranslationRegex = new Regex("^" + pattern + "$", RegexOptions.Singleline);
            missingTranslationRegexSource = format;
        }

        Match match = missingTranslationRegex.Match(text);
        if (!match.Success)
        {
            return false;
        }

        key = match.Groups["key"].Value;
        table = match.Groups["table"].Value;
        // A format lacking either placeholder leaves that group empty, so even a matching text
        // returns false.
        return !string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(table);
    }

    /// <summary>
    /// If text is a "no translation found" marker, resolves its localized string again;
    /// otherwise returns text unchanged.
    /// Use when applying localized strings saved before their translation existed, or captured
    /// while a different locale was selected.
    /// </summary>
    public static string RelocalizeIfMissing(string text)
    {
        if (!TryParseMissingTranslation(text, out string table, out string key))
        {
            return text;
        }

        // If the entry is still missing, the lookup can produce a marker again. It is only logged
        // as repaired when the text actually changed.
        string localized = Get(table, key, null);
        if (localized != text)
        {
            Debug.Log($"[LocHelper] Repaired saved missing translation {table} / {key} (locale {GetCurrentLocaleCode()}).");
        }

        return localized;
    }

    public static string GetCurrentLocaleCode()
    {
        var locale = LocalizationSettings.SelectedLocale;
        // Empty before any locale is selected, which makes WrapInLocalizedQuotes use straight
        // quotes.
        return locale != null ? locale.Identifier.Code : "";
    }

    public static string WrapInLocalizedQuotes(string text)
    {
        // Codes are matched exactly and case-sensitively. "ptBR" and any unlisted code get
        // straight quotes.
        switch (GetCurrentLocaleCode())
        {
            case "es":
            case "it":
            case "ru":
            case "pl":
                return "«" + text + "»"; // Guillemets « »
            case "fr":
                // The non-breaking spaces keep the guillemets from wrapping onto a line apart from
                // the text.
                return "«\u00A0" + text + "\u00A0»"; // French guillemets with non-breaking spaces
            case "de":
                return "»" + text + "«"; // German reversed guillemets
            case "ja":
                return "「" + text + "」"; // Corner Brackets
            case "ko":
            case "zh":
            case "zh-Hans":
                return "“" + text + "”"; // Curly Double Quotes
            case "en":
            default:
                return "\"" + text + "\""; // Standard Straight Double Quotes
        }
    }

    // Languages that auto-detection may pick; any other detected language falls back to English.
    private static readonly string[] AUTO_DETECT_LOCALES = { "en", "ja", "de", "ru", "zh", "fr", "es", "pl" };

    /// <summary>
    /// Resolves the locale to load at startup.
    /// A saved locale always wins (that is how an explicit language choice persists).
    /// With no saved locale: an existing save file is a returning player, so they stay on English
    /// (proceed without asking); otherwise this is genuinely the first launch on this machine,
    /// so the language is detected from Steam (falling back to the OS language) and saved at once.
    /// </summary>
    public static string ResolveStartupLocale()
    {
        try
        {
            // A saved locale is returned as-is, even one outside AUTO_DETECT_LOCALES.
            if (ES3.KeyExists(LOCALE_SAVE_KEY))
            {
                return ES3.LoadString(LOCALE_SAVE_KEY, "en");
            }

            // This key's presence marks an existing save, so the player is kept on English and
            // nothing is saved.
            if (ES3.KeyExists("welcomeVersion"))
            {
                return "en";
            }

            string detected = DetectPlayerLocale();
            ES3.Save(LOCALE_SAVE_KEY, detected);
            return detected;
        }
        catch (Exception ex)
        {
            Debug.LogError($"[LocHelper] Could not read the saved locale, using English: {ex.Message}");
            return "en";
        }
    }

    private static string DetectPlayerLocale()
    {
        string detected = null;
        string source = "default";

        try
        {
            // Steam is asked only when SteamManager reports it is initialised. An exception is
            // logged and then treated like no answer.
            if (SteamManager.Initialized)
            {
                string steamLanguage = SteamApps.GetCurrentGameLanguage();
                detected = SteamLanguageToLocale(steamLanguage);
                source = $"Steam '{steamLanguage}'";
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning($"[LocHelper] Steam language unavailable: {ex.Message}");
        }

        // The OS language is consulted only when Steam gave no mapping. A Steam mapping outside
        // AUTO_DETECT_LOCALES goes straight to English without trying the OS.
        if (detected == null)
        {
            detected = SystemLanguageToLocale(Application.systemLanguage);
            source = $"OS {Application.systemLanguage}";
        }

        // Mapped but non-listed codes end up as English too. For example, Steam "brazilian" maps
        // to "ptBR", and "ptBR" becomes "en".
        if (detected == null || Array.IndexOf(AUTO_DETECT_LOCALES, detected) < 0)
        {
            detected = "en";
        }

        Debug.Log($"[LocHelper] First launch: language from {source} -> {detected}");
        return detected;
    }

    // Steam language api names: https://partner.steamgames.com/doc/store/localization/languages
    private static string SteamLanguageToLocale(string steamLanguage)
    {
        // Null means the Steam language has no mapping, which hands over to the OS language.
        switch (steamLanguage)
        {
            case "english":  return "en";
            case "japanese": return "ja";
            case "german":   return "de";
            case "russian":  return "ru";
            case "schinese": // Simplified Chinese
            case "tchinese": // Traditional Chinese (no zh-Hant locale exists; Simplified is the closest)
                return "zh";
            case "spanish":  // Spain
            case "latam":    // Latin American Spanish
                return "es";
            case "polish":   return "pl";
            case "french":   return "fr";
            case "brazilian": return "ptBR";
            case "koreana":  return "ko";
            case "italian":  return "it";
            default:         return null; // unsupported language, falls through to the OS language
        }
    }

    private static string SystemLanguageToLocale(SystemLanguage language)
    {
        switch (language)
        {
            case SystemLanguage.English:              return "en";
            case SystemLanguage.Japanese:             return "ja";
            case SystemLanguage.German:               return "de";
            case SystemLanguage.Russian:              return "ru";
            case SystemLanguage.Chinese:              // generic, treated as Simplified
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:   return "zh";
            case SystemLanguage.Spanish:              return "es";
            case SystemLanguage.Polish:               return "pl";
            case SystemLanguage.French:               return "fr";
            case SystemLanguage.Portuguese:           return "ptBR";
            case SystemLanguage.Korean:               return "ko";
            case SystemLanguage.Italian:              return "it";
            default:                                  return null; // unsupported OS language, defaults to English
        }
    }

    public static IEnumerator SetLocale(string localeCode)
    {
        // AvailableLocales is only complete after initialisation, so the search waits for it.
        yield return LocalizationSettings.InitializationOperation;

        // Codes must match exactly. An unknown code leaves the current selection in place.
        var locale = LocalizationSettings.AvailableLocales.Locales.Find(l => l.Identifier.Code == localeCode);
        if (locale != null)
        {
            LocalizationSettings.SelectedLocale = locale;
        }
        else
        {
            Debug.LogWarning("Locale not found: " + localeCode);
        }
    }
}
