/*
 * Fills a TMP dropdown with the localized text of each key in optionKeys, looked up in
 * localizationTable, and rebuilds the list whenever the selected locale changes. The handler is
 * attached in OnEnable and removed in OnDisable, so only an enabled component reacts.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class DropdownLocalizer : MonoBehaviour
{
    public TMP_Dropdown dropdown;
    public string[] optionKeys;
    public string localizationTable; // Name of your language table

    void Start()
    {
        UpdateOptions();
    }

    public void UpdateOptions()
    {
        // Clearing first makes a rebuild replace the options instead of appending to them; option
        // order and indices follow optionKeys.
        dropdown.ClearOptions();
        List<TMP_Dropdown.OptionData> localizedOptions = new List<TMP_Dropdown.OptionData>();

        foreach (string key in optionKeys)
        {
            string localized = LocalizationSettings.StringDatabase.GetLocalizedString(localizationTable, key);
            localizedOptions.Add(new TMP_Dropdown.OptionData(localized));
        }

        dropdown.AddOptions(localizedOptions);
    }

    void OnEnable()
    {
        LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
    }

    void OnDisable()
    {
        LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
    }

    void OnLocaleChanged(Locale locale)
    {
        UpdateOptions();
    }
}
