/*
 * Keeps a UI element in step with the selected locale. Text arrives from a LocalizeStringEvent
 * with postfix appended, and fonts come from FontLoader by fontRole. With IsTooltipContainer set,
 * the text goes into a TooltipContainer and fonts are never touched. With ChangeFontOnly set, only
 * the font of the TextMeshProUGUI is swapped. Otherwise both text and font are updated. Awake
 * wires the string listener, and OnEnable subscribes to locale changes and syncs the font at once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;


[RequireComponent(typeof(LocalizeStringEvent))]
public class TMPLocalizer : MonoBehaviour
{
    TextMeshProUGUI textMeshPro;
    LocalizeStringEvent localizeStringEvent;
    TMP_FontAsset originalFont;
    TooltipContainer tooltipContainer;
    public bool ChangeFontOnly = false;
    public bool IsTooltipContainer = false;

    [TextArea]
    [Tooltip("Appended verbatim after the localized string. Use for non-translatable suffixes like <link>/<sprite> tags so translators don't need to author them.")]
    public string postfix = "";

    public FontLoader.FontRole fontRole = FontLoader.FontRole.Noto_Sans;
    void Awake()
    {
        // Tooltip mode returns before textMeshPro is looked up. OnEnable and OnDisable also skip
        // the locale subscription in this mode.
        if (IsTooltipContainer)
        {
            localizeStringEvent = GetComponent<LocalizeStringEvent>();
            tooltipContainer = GetComponent<TooltipContainer>();
            // The listener replaces the tooltip content on every string update rather than adding
            // to it.
            localizeStringEvent.OnUpdateString.AddListener((localizedText) =>
            {
                tooltipContainer.content = localizedText + postfix;
            });
            return;
        }

        textMeshPro = GetComponent<TextMeshProUGUI>();
        if (textMeshPro == null)
        {
            Debug.LogError("TMPLocalizer requires a TextMeshProUGUI component on the same GameObject.");
            return;
        }
        originalFont = textMeshPro.font;
        // In ChangeFontOnly mode no listener is added and localizeStringEvent stays null, so Start
        // does not refresh the text.
        if (!ChangeFontOnly)
        {
            localizeStringEvent = GetComponent<LocalizeStringEvent>();
            localizeStringEvent.OnUpdateString.AddListener((localizedText) =>
            {
                textMeshPro.text = localizedText + postfix;
            });
        }

    }



    void Start()
    {
        // force refresh to apply postfix even if the locale hasn't
        // changed since enable — without this, a static localized string paired
        // with a postfix won't show the suffix until the next locale-change event.
        if (localizeStringEvent != null)
            localizeStringEvent.RefreshString();
    }

    void Update()
    {

    }

    protected virtual void OnLocaleChanged(UnityEngine.Localization.Locale newLocale)
    {
        // Null whenever Awake returned early, which covers tooltip mode and a missing
        // TextMeshProUGUI, so no font is changed then.
        if (textMeshPro == null) return;
        if (FontLoader.Instance == null)
        {
            Debug.LogError("TMPLocalizer: FontLoader.Instance is missing in the scene.");
            return;
        }
        // The font is assigned as returned, and an unassigned FontLoader field leaves the text
        // with a null font.
        textMeshPro.font = FontLoader.Instance.GetFontByRole(fontRole, newLocale);
    }

    protected virtual void OnEnable()
    {
        if (IsTooltipContainer)
        {
            return;
        }

        // Awake has already run by this point, so textMeshPro is set before the initial sync below
        // uses it.
        LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
        // Initial sync in case locale already set before this component enables.
        OnLocaleChanged(LocalizationSettings.SelectedLocale);
    }

    protected virtual void OnDisable()
    {
        if (IsTooltipContainer)
        {
            return;
        }

        LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
    }
}
