/*
 * Fills a resolution dropdown with fixed display labels. The first three labels get a localized
 * "recommended" suffix from the "UI" string table, and the list is rebuilt whenever the selected
 * locale changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;

public class ResolutionLocalizer : MonoBehaviour
{
    public TMP_Dropdown dropdown;
    private string[] optionKeys = { "1920x1080", "960 x 540", 
    "3840 x 2160", "1280 x 720", "1366 x 768", "1600 x 900", "2560 x 1440"};

    private string locKey = "option_graphic_recommended";
    void Start()
    {
        UpdateOptions();
    }

    public void UpdateOptions()
    {
        // Clearing first makes a rebuild after a locale change replace the options rather than
        // append to them.
        dropdown.ClearOptions();
        var list = new System.Collections.Generic.List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < optionKeys.Length; i++)
        {
            // Indices 0 to 2, which are 1920x1080, 960 x 540 and 3840 x 2160, get the suffix, as
            // in "1920x1080 (…)". Reordering optionKeys changes which entries are marked.
            if (i <= 2) // Dynamically add the recommended keyword
            {
                string localizedWord = LocalizationSettings.StringDatabase.GetLocalizedString("UI", locKey);
                list.Add(new TMP_Dropdown.OptionData(optionKeys[i] + " (" + localizedWord + ")"));
            }
            else
            {
                list.Add(new TMP_Dropdown.OptionData(optionKeys[i]));
            }
        }
        dropdown.AddOptions(list);
    }

    private void OnEnable()
    {
        // The subscription is held only while the component is enabled and is removed in
        // OnDisable.
        LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
    }

    private void OnDisable()
    {
        LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
    }


    // called when locale changes
    void OnLocaleChanged(UnityEngine.Localization.Locale locale)
    {
        // re-write resultion options with new locale
        UpdateOptions();
    }
}
