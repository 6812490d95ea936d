// Stand-in for TextMeshPro's TMP_Text and TextMeshProUGUI (TMPro): keeps text, colour, font, size, style,
// alignment, wrapping, overflow and margins, and lays the text out with a fixed glyph size (half an em per
// character, a full em for CJK wide characters, lines 1.25 em apart plus lineSpacing in hundredths of an em)
// to give preferred sizes, auto-sizing and overflow. Rich-text tags take no room when richText is on.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        const float GlyphWidth = 0.5f, WideGlyphWidth = 1f, LineHeight = 1.25f;
        const float Unbounded = 32767f;

        protected string m_text = string.Empty;
        TMP_FontAsset m_fontAsset;
        protected float m_fontSize = 36f;
        float m_fontSizeBase = 36f;
        float m_fontSizeMin = 18f, m_fontSizeMax = 72f;
        bool m_enableAutoSizing;
        FontStyles m_fontStyle = FontStyles.Normal;
        HorizontalAlignmentOptions m_horizontalAlignment = HorizontalAlignmentOptions.Left;
        VerticalAlignmentOptions m_verticalAlignment = VerticalAlignmentOptions.Top;
        TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        bool m_enableWordWrapping = true;
        bool m_isRichText = true;
        Vector4 m_margin;
        float m_lineSpacing;
        bool m_isTextOverflowing;

        public virtual string text
        {
            get => m_text;
            set { if (m_text == value) return; m_text = value; SetLayoutDirty(); }
        }

        public TMP_FontAsset font
        {
            get => m_fontAsset ?? (m_fontAsset = TMP_FontAsset.Default);
            set => m_fontAsset = value;
        }

        // With auto-sizing on, this is the size the last layout chose.
        public float fontSize
        {
            get { if (m_enableAutoSizing) GenerateLayout(); return m_fontSize; }
            set { m_fontSize = value; m_fontSizeBase = value; SetLayoutDirty(); }
        }

        public float fontSizeMin { get => m_fontSizeMin; set { m_fontSizeMin = value; SetLayoutDirty(); } }
        public float fontSizeMax { get => m_fontSizeMax; set { m_fontSizeMax = value; SetLayoutDirty(); } }
        public bool enableAutoSizing { get => m_enableAutoSizing; set { m_enableAutoSizing = value; SetLayoutDirty(); } }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }

        public TextAlignmentOptions alignment
        {
            get => (TextAlignmentOptions)((int)m_horizontalAlignment | (int)m_verticalAlignment);
            set
            {
                m_horizontalAlignment = (HorizontalAlignmentOptions)((int)value & 0xFF);
                m_verticalAlignment = (VerticalAlignmentOptions)((int)value & 0xFF00);
            }
        }

        public HorizontalAlignmentOptions horizontalAlignment { get => m_horizontalAlignment; set => m_horizontalAlignment = value; }
        public VerticalAlignmentOptions verticalAlignment { get => m_verticalAlignment; set => m_verticalAlignment = value; }
        public TextOverflowModes overflowMode { get => m_overflowMode; set => m_overflowMode = value; }
        public bool enableWordWrapping { get => m_enableWordWrapping; set { m_enableWordWrapping = value; SetLayoutDirty(); } }
        public bool richText { get => m_isRichText; set { m_isRichText = value; SetLayoutDirty(); } }
        public Vector4 margin { get => m_margin; set { m_margin = value; SetLayoutDirty(); } }
        // Added to each line's height, in hundredths of an em (0: the font's own 1.25 em).
        public float lineSpacing { get => m_lineSpacing; set { m_lineSpacing = value; SetLayoutDirty(); } }

        public float alpha
        {
            get => color.a;
            set { Color c = color; c.a = value; color = c; }
        }

        public bool isTextOverflowing { get { GenerateLayout(); return m_isTextOverflowing; } }

        // Preferred width is the unwrapped width; preferred height wraps at the current width. Both include
        // positive margins and use fontSizeMax when auto-sizing, as TMP does.
        public float preferredWidth => Measure(m_text, Unbounded, false).x;
        public float preferredHeight => Measure(m_text, BoxWidth(), m_enableWordWrapping).y;

        // Layout-group inputs (ILayoutElement): only the preferred sizes count.
        public virtual float minWidth => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }

        public Vector2 GetPreferredValues(string text) =>
            new Vector2(Measure(text, Unbounded, false).x, Measure(text, Unbounded, m_enableWordWrapping).y);
        public Vector2 GetPreferredValues(string text, float width, float height) =>
            new Vector2(Measure(text, Unbounded, false).x, Measure(text, width - MarginWidth(), m_enableWordWrapping).y);

        // Lays the text out now: the auto-size choice and the overflow flag follow the current text and rect.
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) => GenerateLayout();

        float MarginWidth() => Mathf.Max(0f, m_margin.x) + Mathf.Max(0f, m_margin.z);
        float MarginHeight() => Mathf.Max(0f, m_margin.y) + Mathf.Max(0f, m_margin.w);
        float BoxWidth() => rectTransform.rect.width - m_margin.x - m_margin.z;
        float BoxHeight() => rectTransform.rect.height - m_margin.y - m_margin.w;

        Vector2 Measure(string source, float wrapWidth, bool wrap)
        {
            float size = m_enableAutoSizing ? m_fontSizeMax : m_fontSizeBase;
            TextLayout layout = Layout(source, size, wrapWidth, wrap, null);
            return new Vector2(layout.width + MarginWidth(), layout.height + MarginHeight());
        }

        // Lays out the current text in the current box: picks the auto size, sets the overflow flag, fills textInfo.
        TextLayout GenerateLayout()
        {
            float width = BoxWidth(), height = BoxHeight();
            float size = m_fontSizeBase;
            if (m_enableAutoSizing)
            {
                // The largest whole size between min and max at which the text fits the box.
                size = m_fontSizeMax;
                while (size > m_fontSizeMin && !Layout(m_text, size, width, m_enableWordWrapping, null).Fits(width, height))
                    size = Mathf.Max(m_fontSizeMin, size - 1f);
            }
            m_fontSize = size;
            var links = new List<TMP_LinkInfo>();
            TextLayout layout = Layout(m_text, size, width, m_enableWordWrapping, links);
            m_isTextOverflowing = !layout.Fits(width, height);
            m_textInfo.linkInfo = links.ToArray();
            return layout;
        }

        public TMP_TextInfo textInfo { get { GenerateLayout(); return m_textInfo; } }
        readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();

        // The index in textInfo.linkInfo of the link whose characters contain the screen point, or -1.
        internal int FindLink(Vector2 screenPoint)
        {
            TextLayout layout = GenerateLayout();
            var corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            Rect r = rectTransform.rect;
            float sx = r.width != 0f ? (corners[2].x - corners[0].x) / r.width : 1f;
            float sy = r.height != 0f ? (corners[2].y - corners[0].y) / r.height : 1f;
            float left = m_margin.x, top = r.height - m_margin.y, boxWidth = BoxWidth(), boxHeight = BoxHeight();
            float blockTop = m_verticalAlignment == VerticalAlignmentOptions.Bottom ? m_margin.w + layout.height
                : m_verticalAlignment == VerticalAlignmentOptions.Top ? top : top - (boxHeight - layout.height) / 2f;
            foreach (Glyph g in layout.glyphs)
            {
                if (g.link < 0 || g.width <= 0f) continue;
                float lineWidth = layout.lineWidths[g.line];
                float lineLeft = m_horizontalAlignment == HorizontalAlignmentOptions.Center ? left + (boxWidth - lineWidth) / 2f
                    : m_horizontalAlignment == HorizontalAlignmentOptions.Right ? left + boxWidth - lineWidth : left;
                float x0 = corners[0].x + (lineLeft + g.x) * sx, y1 = corners[0].y + (blockTop - g.line * layout.lineHeight) * sy;
                if (screenPoint.x >= x0 && screenPoint.x <= x0 + g.width * sx && screenPoint.y <= y1 && screenPoint.y >= y1 - layout.lineHeight * sy)
                    return g.link;
            }
            return -1;
        }

        sealed class Glyph { public char c; public int link = -1; public int line; public float x, width; }

        sealed class TextLayout
        {
            public List<Glyph> glyphs;
            public readonly List<float> lineWidths = new List<float>();
            public float width, height, lineHeight;
            public bool Fits(float boxWidth, float boxHeight) => width <= boxWidth + 0.001f && height <= boxHeight + 0.001f;
        }

        // Places the glyphs on lines at the given size, wrapping whole words at wrapWidth (a word longer than a
        // line breaks between characters); gives the widest line and the height of all lines.
        TextLayout Layout(string source, float size, float wrapWidth, bool wrap, List<TMP_LinkInfo> links)
        {
            var layout = new TextLayout { glyphs = Parse(source, links), lineHeight = size * (LineHeight + m_lineSpacing / 100f) };
            List<Glyph> glyphs = layout.glyphs;
            int n = glyphs.Count, line = 0;
            float x = 0f;
            void NewLine() { layout.lineWidths.Add(x); line++; x = 0f; }
            void Place(Glyph g) { g.line = line; g.x = x; g.width = Advance(g.c, size); x += g.width; }
            int i = 0;
            while (i < n)
            {
                if (glyphs[i].c == '\n') { Place(glyphs[i]); glyphs[i].width = 0f; NewLine(); i++; continue; }
                int end = i;
                while (end < n && glyphs[end].c == ' ') end++;
                bool hasText = end < n && glyphs[end].c != '\n';
                while (end < n && glyphs[end].c != ' ' && glyphs[end].c != '\n') end++;
                float w = 0f;
                for (int k = i; k < end; k++) w += Advance(glyphs[k].c, size);
                if (wrap && hasText && x > 0f && x + w > wrapWidth)
                {
                    NewLine();
                    // The spaces that ended the previous line take no room at the start of the next.
                    for (; glyphs[i].c == ' '; i++) { Place(glyphs[i]); glyphs[i].width = 0f; w -= Advance(' ', size); }
                }
                for (; i < end; i++)
                {
                    if (wrap && w > wrapWidth && x > 0f && x + Advance(glyphs[i].c, size) > wrapWidth) NewLine();
                    Place(glyphs[i]);
                }
            }
            if (n > 0) layout.lineWidths.Add(x);
            foreach (float lineWidth in layout.lineWidths) layout.width = Mathf.Max(layout.width, lineWidth);
            layout.height = layout.lineWidths.Count * layout.lineHeight;
            return layout;
        }

        // The characters shown: with rich text on, tags take no room (<br> breaks the line, <sprite> is one
        // wide glyph) and <link="id">...</link> marks the characters of a link.
        List<Glyph> Parse(string source, List<TMP_LinkInfo> links)
        {
            var glyphs = new List<Glyph>();
            source = source ?? "";
            int link = -1;
            for (int i = 0; i < source.Length; i++)
            {
                char c = source[i];
                if (m_isRichText && c == '<')
                {
                    int end = source.IndexOf('>', i + 1);
                    if (end > i)
                    {
                        string tag = source.Substring(i + 1, end - i - 1).Trim();
                        string lower = tag.ToLowerInvariant();
                        if (lower == "br") glyphs.Add(new Glyph { c = '\n' });
                        else if (lower.StartsWith("sprite")) glyphs.Add(new Glyph { c = '\u3000', link = link });
                        else if (lower.StartsWith("link=") && links != null)
                        {
                            link = links.Count;
                            links.Add(new TMP_LinkInfo(tag.Substring(5).Trim('"', '\''), glyphs.Count));
                        }
                        else if (lower == "/link" && link >= 0)
                        {
                            links[link] = links[link].WithLength(glyphs.Count - links[link].linkTextfirstCharacterIndex);
                            link = -1;
                        }
                        i = end;
                        continue;
                    }
                }
                if (c != '\r') glyphs.Add(new Glyph { c = c, link = c == '\n' ? -1 : link });
            }
            if (link >= 0) links[link] = links[link].WithLength(glyphs.Count - links[link].linkTextfirstCharacterIndex);
            return glyphs;
        }

        static float Advance(char c, float size) => c == '\n' ? 0f : size * (IsWide(c) ? WideGlyphWidth : GlyphWidth);

        static bool IsWide(char c) =>
            (c >= '\u1100' && c <= '\u115F') || (c >= '\u2E80' && c <= '\uA4CF') || (c >= '\uAC00' && c <= '\uD7A3')
            || (c >= '\uF900' && c <= '\uFAFF') || (c >= '\uFE30' && c <= '\uFE4F') || (c >= '\uFF00' && c <= '\uFF60')
            || (c >= '\uFFE0' && c <= '\uFFE6');
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
