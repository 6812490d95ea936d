// Stand-in for Unity Localization's LocalizationSettings, LocalesProvider, LocalizedStringDatabase and
// LocalizedAssetDatabase (UnityEngine.Localization.Settings). The locales are the project's settings, which the
// host hands over (SetProjectLocales); the string-table assets are not here, so every lookup answers as Unity does
// for a missing entry: the NoTranslationFoundMessage.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
        public Locale GetLocale(string code) => Locales.Find(l => l.Identifier.Code == code);
    }

    public class LocalizationSettings : ScriptableObject
    {
        // The project's locales (code, language name) and the one it starts in before the game picks one.
        static (string code, string name)[] projectLocales = new (string, string)[0];
        static string startupLocaleCode;

        static LocalesProvider availableLocales;
        static Locale selectedLocale;
        static AsyncOperationHandle<LocalizationSettings> initialization;
        static readonly LocalizedStringDatabase stringDatabase = new LocalizedStringDatabase();
        static readonly LocalizedAssetDatabase assetDatabase = new LocalizedAssetDatabase();
        static event Action<Locale> selectedLocaleChanged;

        // Loads the locales and selects the startup one; runs once, on first use, and completes at once.
        static void Initialize()
        {
            if (initialization.IsValid()) return;
            availableLocales = new LocalesProvider();
            foreach (var (code, name) in projectLocales)
                availableLocales.Locales.Add(Locale.CreateLocale(code, name));
            selectedLocale = availableLocales.GetLocale(startupLocaleCode);
            initialization = OperationState<LocalizationSettings>.Completed(null);
        }

        /// <summary>The host sets the project's locales and startup locale (its Localization Settings asset) before
        /// their first use.</summary>
        public static void SetProjectLocales((string code, string name)[] locales, string startupLocale)
        {
            projectLocales = locales;
            startupLocaleCode = startupLocale;
        }

        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation
        {
            get { Initialize(); return initialization; }
        }

        public static LocalesProvider AvailableLocales
        {
            get { Initialize(); return availableLocales; }
        }

        public static LocalizedStringDatabase StringDatabase => stringDatabase;
        public static LocalizedAssetDatabase AssetDatabase => assetDatabase;

        public static Locale SelectedLocale
        {
            get { Initialize(); return selectedLocale; }
            set
            {
                Initialize();
                if (ReferenceEquals(selectedLocale, value)) return;
                selectedLocale = value;
                Action<Locale> handlers = selectedLocaleChanged;
                if (handlers == null) return;
                // Each listener is called even when an earlier one throws, as Unity does.
                foreach (Action<Locale> handler in handlers.GetInvocationList())
                {
                    try { handler(value); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        public static event Action<Locale> SelectedLocaleChanged
        {
            add => selectedLocaleChanged += value;
            remove => selectedLocaleChanged -= value;
        }
    }

    public class LocalizedStringDatabase
    {
        public const string DefaultNoTranslationMessage = "No translation found for '{key}' in {table.TableCollectionName}";

        public string NoTranslationFoundMessage { get; set; } = DefaultNoTranslationMessage;

        public AsyncOperationHandle PreloadOperation =>
            LocalizationSettings.InitializationOperation;

        // No string-table asset is shipped, so no table is found for any locale.
        public StringTable GetTable(TableReference tableReference, Locale locale = null)
        {
            tableReference.Validate();
            return null;
        }

        public AsyncOperationHandle<StringTable> GetTableAsync(TableReference tableReference, Locale locale = null) =>
            OperationState<StringTable>.Completed(GetTable(tableReference, locale));

        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, params object[] arguments)
        {
            tableReference.Validate();
            tableEntryReference.Validate();
            // No table holds the entry (see GetTable), so the answer is Unity's missing-translation message.
            return NoTranslationFound(tableReference, tableEntryReference);
        }

        // Fills the message's {key} and {table.TableCollectionName} placeholders.
        internal string NoTranslationFound(TableReference table, TableEntryReference entry)
        {
            string message = NoTranslationFoundMessage ?? "";
            return message.Replace("{key}", entry.Key).Replace("{table.TableCollectionName}", table.TableCollectionName);
        }
    }

    public class LocalizedAssetDatabase
    {
        public AsyncOperationHandle PreloadOperation => LocalizationSettings.InitializationOperation;
    }
}
