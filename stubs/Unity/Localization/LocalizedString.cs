// Stand-in for Unity Localization's LocalizedString (UnityEngine.Localization): a table/entry reference that
// resolves through LocalizationSettings.StringDatabase and raises StringChanged on subscribe and on each
// locale change.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        public delegate void ChangeHandler(string value);

        ChangeHandler changeHandler;

        public LocalizedString() { }
        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            TableReference = tableReference;
            TableEntryReference = entryReference;
        }

        public TableReference TableReference { get; set; }
        public TableEntryReference TableEntryReference { get; set; }
        public IList<object> Arguments { get; set; }
        public bool IsEmpty => TableReference.IsEmpty || TableEntryReference.IsEmpty;

        public string GetLocalizedString() =>
            GetLocalizedString(Arguments == null ? null : new List<object>(Arguments).ToArray());

        public string GetLocalizedString(params object[] arguments) =>
            LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, TableEntryReference, arguments);

        // The first listener starts tracking locale changes and, as every later one, gets the current string.
        public event ChangeHandler StringChanged
        {
            add
            {
                bool first = changeHandler == null;
                changeHandler += value;
                if (first) LocalizationSettings.SelectedLocaleChanged += HandleLocaleChange;
                if (!IsEmpty) value(GetLocalizedString());
            }
            remove
            {
                changeHandler -= value;
                if (changeHandler == null) LocalizationSettings.SelectedLocaleChanged -= HandleLocaleChange;
            }
        }

        // An empty reference has nothing to show, so it raises nothing (the text stays as it is).
        public bool RefreshString()
        {
            if (changeHandler == null || IsEmpty) return false;
            changeHandler(GetLocalizedString());
            return true;
        }

        void HandleLocaleChange(Locale locale) => RefreshString();
    }
}
