// Stand-in for the UnityEngine.TextCore namespace (the font-metrics module TextMeshPro builds on): src imports
// it (EmporiumRTSController) and uses no type from it; this one type of it lets the import resolve.
namespace UnityEngine.TextCore
{
    public struct GlyphRect
    {
        public int x, y, width, height;
    }
}
