/*
 * Scene-wide singleton that holds font assets assigned in the inspector and resolves a FontRole
 * plus the current locale to one of them. Latin and Cyrillic locales get a distinct asset per
 * role. Japanese, Korean and Chinese collapse the roles into a base, a handwritten and a display
 * or sci-fi face. Unknown locales fall back to Noto Sans. Other components reach it through
 * Instance, which exists only after this component's Awake has run.
 */
using TMPro;
using UnityEngine;

public class FontLoader : MonoBehaviour
{
    public enum FontRole
    {
        Noto_Sans,
        Noto_Serif,
        Rubik,
        Caveat,
        Lubrifont,
        Tektur,
        Tektur_Bold,
        Noto_Sans_Normal,
        Noto_Serif_Medium,
        Noto_Sans_Bold,
        Noto_Serif_Bold
    }
    public TMP_FontAsset westernFont;

    public TMP_FontAsset japaneseFont;
    public TMP_FontAsset koreanFont;
    public TMP_FontAsset simplifiedChineseFont;
    public TMP_FontAsset simplifiedChineseHandwrittenFont;
    public TMP_FontAsset koreanHandwrittenFont;
    public TMP_FontAsset koreanScifiFont;
    public TMP_FontAsset japaneseHandwrittenFont;
    public TMP_FontAsset japaneseScifiFont;
    public TMP_FontAsset notoSans;
    public TMP_FontAsset notoSans_Normal;
    public TMP_FontAsset notoSerif;
    public TMP_FontAsset notoSerif_Medium;
    public TMP_FontAsset rubik;
    public TMP_FontAsset caveat;
    public TMP_FontAsset lubrifont;
    public TMP_FontAsset tektur;
    public TMP_FontAsset tektur_Bold;
    public TMP_FontAsset notoSans_Bold;
    public TMP_FontAsset notoSerif_Bold;
    public TMP_FontAsset polishDisplayFont;
    /// <summary>
    /// Stays null until Awake runs, and callers check for null before using it.
    /// </summary>
    public static FontLoader Instance { get; private set; }
    private void Awake()
    {
        Debug.Log("FontLoader Awake");
        
        // The first instance to wake keeps the slot. Any later copy destroys its whole GameObject,
        // so nothing else should live on that object.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject); // duplicate
            return;
        }

        Instance = this;
    }

    void Start()
    {
      
    }

    void Update()
    {

    }

    /// <summary>
    /// locale must not be null, because its identifier code is read straight away.
    /// </summary>
    public TMP_FontAsset GetFontByRole(FontRole role, UnityEngine.Localization.Locale locale)
    {
        string localeCode = locale.Identifier.Code;

        // Polish override: the Lubrifont (display) role uses a dedicated
        // Polish-capable display font when one is assigned.
        if (localeCode == "pl" && role == FontRole.Lubrifont && polishDisplayFont != null)
        {
            return polishDisplayFont;
        }

        // Codes are compared exactly. A locale coded "en-US" matches none of these and lands in
        // the final else, getting notoSans for every role.
        if (localeCode == "en" || localeCode == "fr" || localeCode == "de" || localeCode == "ptBR" || localeCode == "it" || localeCode == "es" || localeCode == "ru" || localeCode == "pl")
        {
            switch (role)
            {
                case FontRole.Noto_Sans: return notoSans;
                case FontRole.Noto_Serif: return notoSerif;
                case FontRole.Rubik: return rubik;
                case FontRole.Caveat: return caveat;
                case FontRole.Lubrifont: return lubrifont;
                case FontRole.Tektur: return tektur;
                case FontRole.Tektur_Bold: return tektur_Bold;
                case FontRole.Noto_Sans_Normal: return notoSans_Normal;
                case FontRole.Noto_Serif_Medium: return notoSerif_Medium;
                case FontRole.Noto_Sans_Bold: return notoSans_Bold;
                case FontRole.Noto_Serif_Bold: return notoSerif_Bold;
                // Reached only for values outside the declared roles, such as a cast integer.
                default: return notoSans;
            }
        }
        else if (localeCode == "ja")
        {
            // In Japanese, Caveat maps to the handwritten face, the three display roles map to the
            // sci-fi face, and every serif, sans and bold role shares japaneseFont.
            switch (role)
            {
                case FontRole.Caveat: return japaneseHandwrittenFont;
                case FontRole.Tektur: return japaneseScifiFont;
                case FontRole.Tektur_Bold: return japaneseScifiFont;
                case FontRole.Lubrifont: return japaneseScifiFont;
                default: return japaneseFont;
            }
        }
        else if (localeCode == "ko")
        {
            switch (role)
            {
                case FontRole.Caveat: return koreanHandwrittenFont;
                case FontRole.Tektur: return koreanScifiFont;
                case FontRole.Tektur_Bold: return koreanScifiFont;
                case FontRole.Lubrifont: return koreanScifiFont;
                default: return koreanFont;
            }
        }
        else if (localeCode == "zh-Hans" || localeCode == "zh")
        {
            // Chinese has no dedicated sci-fi asset, so the display roles reuse lubrifont. Both
            // "zh" and "zh-Hans" select this branch.
            switch (role)
            {
                case FontRole.Caveat: return simplifiedChineseHandwrittenFont;
                case FontRole.Tektur: return lubrifont;
                case FontRole.Tektur_Bold: return lubrifont;
                case FontRole.Lubrifont: return lubrifont;
                default: return simplifiedChineseFont;
            }
        }
        else
        {
            // Unrecognised locales ignore the role entirely.
            return notoSans;
        }
    }
}
