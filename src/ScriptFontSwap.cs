using TMPro;
using UnityEngine;

/// <summary>
/// Swaps a text element's font based on the script of the current *string content*
/// rather than the locale's pinned font family.
///
/// Why: input fields (player name, last name, etc.) are UI surfaces that users type
/// arbitrary characters into — Korean, Japanese, Chinese and/or Latin — but
/// TMPInputFieldLocalizer pins the font to the locale's typeface family. Korean
/// users typing Latin names get boxes for the Latin chars (no Latin glyphs in the
/// KR font); Korean users with Japanese-font input fields get boxes for Korean.
///
/// This script inspects the actual Unicode codepoints in the text and applies a
/// script-appropriate font (Korean / Japanese / Chinese) when CJK / Hangul content
/// is present. When the text is plain Latin (or empty) it falls back to the font
/// for the TMPLocalizer role (or Noto Sans) in the current locale.
///
/// Usage:
///   ScriptFontSwap.Apply(tmpText, stringFromLocalizedUIContent);
/// </summary>
public class ScriptFontSwap : MonoBehaviour
{
    TextMeshProUGUI tmp;
    TMP_FontAsset scriptFont;

    /// <summary>Set the text and pick a script font based on the chars in it.</summary>
    public static void Apply(TextMeshProUGUI tmp, string text)
    {
        // A null target sets nothing, not even the text.
        if (tmp == null) return;
        tmp.text = text;

        // One ScriptFontSwap is kept per object and added on first use, so repeated Apply calls
        // don't stack components.
        var swap = tmp.GetComponent<ScriptFontSwap>();
        if (swap == null) swap = tmp.gameObject.AddComponent<ScriptFontSwap>();
        swap.tmp = tmp;
        swap.scriptFont = FontForText(text);
        swap.ApplyFont();
    }

    /// <summary>Pick the appropriate script font from FontLoader for the given string.</summary>
    public static TMP_FontAsset FontForText(string text)
    {
        // Null here means "no script font". Empty text, a missing FontLoader and Latin-only text
        // all fall through to the locale font in ApplyFont.
        if (string.IsNullOrEmpty(text) || FontLoader.Instance == null)
            return null;

        bool hasKanaKata = false;
        bool hasHangul   = false;
        bool hasCJK      = false;
        // Each char sets at most one flag. The loop never stops early, so mixed scripts set
        // several flags and the priority below decides. char.IsSurrogate matches any character
        // outside the Basic Multilingual Plane, not only CJK ones.
        foreach (char c in text)
        {
            // Hangul Syllables & Jamo
            if ((c >= '\uAC00' && c <= '\uD7AF') || (c >= '\u1100' && c <= '\u11FF') || (c >= '\u3130' && c <= '\u318F'))
                hasHangul = true;
            // Hiragana & Katakana
            else if ((c >= '\u3040' && c <= '\u30FF') || (c >= '\u31F0' && c <= '\u31FF'))
                hasKanaKata = true;
            // CJK Unified Ideographs + Extension A + Compatibility Ideographs + CJK punctuation
            // + Halfwidth/Fullwidth Forms + surrogate pairs
            else if ((c >= '\u4E00' && c <= '\u9FFF') || (c >= '\u3400' && c <= '\u4DBF') || 
                     (c >= '\uF900' && c <= '\uFAFF') || (c >= '\u3000' && c <= '\u303F') || 
                     (c >= '\uFF00' && c <= '\uFFEF') || char.IsSurrogate(c))
                hasCJK = true;
        }
        
        // Map script content to the correct language FontAsset
        // Hangul takes absolute priority as Korean is perfectly supported by the Korean font.
        if (hasHangul) return FontLoader.Instance.koreanFont;
        // Kana outranks ideographs, so kanji mixed with kana gets the Japanese font. Ideographs
        // with no kana get the simplified Chinese font.
        if (hasKanaKata) return FontLoader.Instance.japaneseFont;
        if (hasCJK) return FontLoader.Instance.simplifiedChineseFont;
        
        return null; // Leave Latin text on the locale-pinned font.
    }

    void ApplyFont()
    {
        if (tmp == null) return;
        if (scriptFont != null)
        {
            // If we have a specific script font, use it exclusively.
            // This bypasses locale-pinning which might strip glyphs.
            tmp.font = scriptFont;
        }
        else if (FontLoader.Instance != null && UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale != null)
        {
            // Fallback to locale font for Latin text.
            var localizer = GetComponent<TMPLocalizer>();
            // Without a TMPLocalizer on the same object, the fallback uses the Noto_Sans role.
            var role = localizer != null ? localizer.fontRole : FontLoader.FontRole.Noto_Sans;
            var f = FontLoader.Instance.GetFontByRole(role, UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale);
            // A null result keeps the current font instead of clearing it.
            if (f != null) tmp.font = f;
        }
    }

    void OnLocaleChanged(UnityEngine.Localization.Locale locale)
    {
        // Re-apply whenever the locale changes — the fallback font branch may need
        // to re-resolve when the player switches to a language whose typefaces are
        // the relevant ones.
        ApplyFont();
    }

    /// <summary>
    /// Latin text is not re-applied on enable; only a chosen script font is pushed again.
    /// </summary>
    void OnEnable()
    {
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
        // If a specific script font was chosen, re-apply it on enable just in case
        // something (like TMPLocalizer.Start) reverted it.
        if (scriptFont != null) ApplyFont();
    }

    void OnDisable()
    {
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
    }
}
