// Stand-in for TextMeshPro's TMP_TextInfo, TMP_LinkInfo and TMP_TextUtilities (TMPro): the <link> marks in the
// text, and which link lies under a screen point.
namespace TMPro
{
    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public struct TMP_LinkInfo
    {
        readonly string linkId;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        internal TMP_LinkInfo(string linkId, int first) { this.linkId = linkId; linkTextfirstCharacterIndex = first; linkTextLength = 0; }
        internal TMP_LinkInfo WithLength(int length) { TMP_LinkInfo copy = this; copy.linkTextLength = length; return copy; }

        public string GetLinkID() => linkId;
    }

    public static class TMP_TextUtilities
    {
        // The camera only matters for world-space canvases; rects here are already in screen pixels.
        public static int FindIntersectingLink(TMP_Text text, UnityEngine.Vector3 position, UnityEngine.Camera camera) =>
            text.FindLink(new UnityEngine.Vector2(position.x, position.y));
    }
}
