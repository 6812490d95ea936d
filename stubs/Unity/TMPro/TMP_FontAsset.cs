// Stand-in for TextMeshPro's TMP_FontAsset: a named font asset (no glyph data; text is measured with a fixed
// glyph size, see TMP_Text).
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        static TMP_FontAsset defaultFont;

        // TMP gives a new text object the font set in TMP Settings; the package's default is this one.
        internal static TMP_FontAsset Default
        {
            get
            {
                if (defaultFont == null) defaultFont = new TMP_FontAsset { name = "LiberationSans SDF" };
                return defaultFont;
            }
        }
    }
}
