// Stand-in for Unity Localization's LocalizedString (UnityEngine.Localization): a table/entry reference
// resolved through LocalizationSettings.StringDatabase.
using System;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        public LocalizedString() { }
        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            TableReference = tableReference;
            TableEntryReference = entryReference;
        }

        public TableReference TableReference { get; set; }
        public TableEntryReference TableEntryReference { get; set; }
        public bool IsEmpty => TableReference.IsEmpty || TableEntryReference.IsEmpty;

        /// <summary>
        /// This always returns the missing-translation message, or throws on an empty reference,
        /// because the stub database has no tables; Unity looks the entry up in the selected
        /// locale's table.
        /// </summary>
        public string GetLocalizedString(params object[] arguments) =>
            LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, TableEntryReference, arguments);
    }
}
