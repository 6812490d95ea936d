using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

/// <summary>
/// Localizer for TextMeshPro InputFields.
///
/// TMPLocalizer only handles TextMeshProUGUI components, which leaves player
/// name / last name input fields without the correct script font when the
/// locale switches (e.g. Latin glyphs showing boxes under a Japanese-locale
/// font, or vice versa).
///
/// This component swaps only the InputField's `fontAsset` — it does not
/// sync the field's placeholder or text (an InputField value is also
/// user-editable, so we never want to override it).
///
/// Attach to the same GameObject as a TMP_InputField.
/// </summary>
[RequireComponent(typeof(TMP_InputField))]
public class TMPInputFieldLocalizer : MonoBehaviour
{
    private TMP_InputField inputField;
    public FontLoader.FontRole fontRole = FontLoader.FontRole.Noto_Sans;

    /// <summary>
    /// Awake runs before OnEnable on the same component, so inputField is set before the first
    /// sync.
    /// </summary>
    void Awake()
    {
        inputField = GetComponent<TMP_InputField>();
    }

    protected virtual void OnLocaleChanged(UnityEngine.Localization.Locale newLocale)
    {
        // A null locale leaves the font unchanged until the next change event.
        if (inputField == null || newLocale == null) return;

        if (FontLoader.Instance == null)
        {
            Debug.LogError("TMPInputFieldLocalizer: FontLoader.Instance is missing in the scene.");
            return;
        }

        TMP_FontAsset font = FontLoader.Instance.GetFontByRole(fontRole, newLocale);
        // An unassigned role font leaves the previous font in place rather than blanking the
        // field.
        if (font == null) return;
        inputField.fontAsset = font;
    }

    protected virtual void OnEnable()
    {
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
        // Syncs right away, since the locale may have been selected before this component was
        // enabled.
        OnLocaleChanged(UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale);
    }

    protected virtual void OnDisable()
    {
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
    }
}
