// Stand-in for Unity Localization's Locale asset and LocaleIdentifier (com.unity.localization).
namespace UnityEngine.Localization
{
    public struct LocaleIdentifier
    {
        readonly string code;
        public LocaleIdentifier(string code) { this.code = code; }
        public string Code => code;
        public override string ToString() => code;
    }

    public class Locale : ScriptableObject
    {
        LocaleIdentifier identifier;
        string localeName;

        public LocaleIdentifier Identifier { get => identifier; set => identifier = value; }

        // Unity's default name is the language name followed by the code, e.g. "English (en)".
        public string LocaleName { get => localeName; set => localeName = value; }

        internal static Locale CreateLocale(string code, string languageName)
        {
            var locale = new Locale();
            locale.identifier = new LocaleIdentifier(code);
            locale.localeName = languageName + " (" + code + ")";
            locale.name = locale.localeName;
            return locale;
        }

        public override string ToString() => localeName;
    }
}
