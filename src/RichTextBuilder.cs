using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static RenderHandler;

// wtf is a "slice" - basically a structure that has a defined formating.
// every addition to the RichTextBuilder should create a new slice. 
// there are a bunch of Add() functions that modify the previous slice to make things easy

public class RichTextBuilder
{
    // list of slices that make up the text
    private List<TextSlice> slices;

    // characters that should be added at the beginning of the next text
    private string nextBegin;

    // max length of text, unbounded if -1
    public int maxCharWidth;

    // all default styles
    public readonly char[] defaultStyle = { '\u2000', '▏', '▎', '▍', '▌', '▋', '▊', '▉', '█' };
    public readonly char[] defaultStyleVertical = "⠀▁▂▃▄▅▆▇█".ToCharArray();
    public readonly char[] defaultStyleOldSchool = ".\\|".ToCharArray();

    public RichTextBuilder(int maxCharWidth = 100)
    {
        nextBegin = "";
        this.maxCharWidth = maxCharWidth;
        slices = new List<TextSlice>();
    }

    public bool IsEmpty()
    {
        return slices.Count == 0;
    }

    // returns a copy of the text with all non special characters replaced by a character (like a placeholder)
    // (control characters left as is, others replaced with `replace`), useful for having the same length text.
    public static string GetFillString(string text, char replace)
    {
        // Control characters such as '\n' are kept, so the filled string breaks lines at the same
        // places as the text.
        return new string(text.ToCharArray().Select(c => (char.IsControl(c) ? c : replace)).ToArray());
    }

    public RichTextBuilder Add(RichTextBuilder builder)
    {
        // This builder's pending end string is emitted first. The other builder's slice objects
        // are shared, not copied, and its pending end string becomes this builder's.
        Add("");
        slices.AddRange(builder.slices);
        nextBegin = builder.nextBegin;
        return this;
    }
    public RichTextBuilder AddProgressBarOld(float ratio, int length, ColorPalette color = ColorPalette.None, ColorPalette backgroundColor = ColorPalette.None, char[] style = null, string end = "", bool addFullLength = true, bool bold = false)
    {
        // Math.Clamp passes NaN through unchanged, so non-finite ratios must be replaced before
        // clamping.
        if (!float.IsFinite(ratio)) ratio = 0;
        ratio = Math.Clamp(ratio, 0f, 1f);

        if (style == null) style = defaultStyle;

        int styleLength = style.Length;

        int fullLength = (int)(ratio * length);
        // For example, with ratio 0.55, length 10 and 9 style characters, 5.5 gives 5 full cells
        // and the fraction 0.5 * 8 = 4 selects style[4] for the partial cell.
        int remainingSpace = (int)(((ratio * length) - fullLength) * (styleLength - 1));
        remainingSpace = Math.Clamp(remainingSpace, 0, styleLength - 1);

        // style[last] is a full cell and style[0] an empty one. The style array must not be empty.
        string text = fullLength > 0 ? new string(style[styleLength - 1], fullLength) : "";
        if (text.Length < length) text += style[remainingSpace].ToString();
        if (text.Length < length && addFullLength) text += new string(style[0], length - text.Length);

        Add(text, color, end, bold, false, false, false, backgroundColor);
        return MarkLastSliceNoBreak();
    }
    public RichTextBuilder AddProgressTest(float ratio, int length, ColorPalette color = ColorPalette.None, ColorPalette backgroundColor = ColorPalette.None, char[] style = null, string end = "", bool addFullLength = true, bool bold = false)
    {
        if (!float.IsFinite(ratio)) ratio = 0;
        ratio = Math.Clamp(ratio, 0f, 1f);
        string[] clusterCharacters = {
            "<sprite=1 tint=1>",
            "<sprite=2 tint=1>",
            "<sprite=3 tint=1>",
            "<sprite=4 tint=1>",
            "<sprite name=\"bar16\" tint=1>"
        };
        int[] clusterValues = { 1, 2, 4, 8, 16 };

        int totalCapacity = (int)(ratio * length);
        int currentUnits = 0;

        string result = "";

        for (int i = clusterCharacters.Length - 1; i >= 0; i--)
        {
            // Greedy split of the filled units into the largest sprites first. For example, 20
            // units become 16 + 4.
            while (currentUnits + clusterValues[i] <= totalCapacity)
            {
                result += clusterCharacters[i];
                currentUnits += clusterValues[i];
            }
        }

        if (currentUnits < totalCapacity)
        {
            for (int i = 0; i < clusterValues.Length; i++)
            {
                if (clusterValues[i] <= (totalCapacity - currentUnits))
                {
                    result += clusterCharacters[i];
                    currentUnits += clusterValues[i];
                    break;
                }
            }
        }

        if (addFullLength && currentUnits < length)
        {
            int remainingPaddingNeeded = length - currentUnits;

            // Each padding sprite counts as one unit. For example, 20 filled out of 40 adds 20
            // padding sprites.
            while (remainingPaddingNeeded > 0)
            {
                int i = 0;
                result += clusterCharacters[i];
                remainingPaddingNeeded -= clusterValues[i];
            }
        }
        
        Add(result, color, end, bold, false, false, false, backgroundColor);
        return MarkLastSliceNoBreak();
    }

    public RichTextBuilder AddProgressBar(float ratio, int length = 10, ColorPalette color = ColorPalette.None, ColorPalette backgroundColor = ColorPalette.None, char[] style = null, string end = "", bool addFullLength = true, bool bold = false)
    {
        if (!float.IsFinite(ratio)) ratio = 0;
        ratio = Math.Clamp(ratio, 0f, 1f);
        
        int fullLength = (int)(ratio * length);
        // With addFullLength the bar always spans length + 2 characters with its brackets. For
        // example, ratio 0.37 and length 10 give "[===       ]".
        int remainingSpace = addFullLength ? length - fullLength : 0;

        var sb = new System.Text.StringBuilder(length + 2);
        sb.Append('[');
        if (fullLength > 0) sb.Append('=', fullLength);
        if (remainingSpace > 0) sb.Append(' ', remainingSpace);
        
        sb.Append(']');

        // The bar is always drawn without a background colour, whatever the caller passes.
        backgroundColor = ColorPalette.None;
        
        Add(sb.ToString(), color, end, bold, false, false, false, backgroundColor);
        return MarkLastSliceNoBreak();
    }
    
    
    /// <summary>
    /// The end argument of Add is only pending at this point, so the last non-newline slice is the
    /// one just added. If the bar text was empty, no slice was added and the previous slice is
    /// marked instead.
    /// </summary>
    private RichTextBuilder MarkLastSliceNoBreak()
    {
        for (int i = slices.Count - 1; i >= 0; i--)
        {
            if (!slices[i].isNewLine)
            {
                slices[i].noBreak = true;
                break;
            }
        }
        
        return this;
    }
    
    public RichTextBuilder AddLine(string text = null, bool ignoreEmpty = true, ColorPalette color = ColorPalette.None, bool bold = false, bool italic = false, bool underline = false, bool strikethrough = false, ColorPalette backgroundColor = ColorPalette.None, ColorPalette underlineColor = ColorPalette.None, ColorPalette strikethroughColor = ColorPalette.None)
    {
        if (text == null)
        {
            // A second consecutive AddLine() with no text emits a real blank line instead of only
            // reserving one.
            if (nextBegin == "\n") ignoreEmpty = false;
            text = "";
        }

        // Empty text adds no slice. It only makes the next text start on a new line, replacing any
        // pending end string.
        if (ignoreEmpty && text.Length <= 0)
        {
            nextBegin = "\n";
            return this;
        }

        return Add(text, color, "\n", bold, italic, underline, strikethrough, backgroundColor, underlineColor, strikethroughColor);
    }

    // Shorthand for a coloured line: AddLine(text, color) is AddLine(text, true, color).
    public RichTextBuilder AddLine(string text, ColorPalette color)
    {
        return AddLine(text, true, color);
    }

    // server next text begin on new line.
    public RichTextBuilder NextLine()
    {
        // Any pending end string is discarded, not emitted.
        nextBegin = "";
        slices.Add(new TextSlice(true));
        return this;
    }

    // add a specific height of empty line
    public RichTextBuilder AddEmptyLine(int heightPixels)
    {
        NextLine();
        // The single space inside the size tag gives the line its height and counts as one
        // character of width.
        Add($"<size={heightPixels}px> </size>");
        return this;
    }

    // add text with custom formatting options, see TextSlice for more info on formatting.
    // this function should be used do ALL text manipulations should use this function, allowing for context aware formatting.
    // this is partially a direct passthrough to TMP, to let me forget writing <tags>.
    public RichTextBuilder Add(string text, ColorPalette color = ColorPalette.None, string end = "", bool bold = false, bool italic = false, bool underline = false, bool strikethrough = false,
        ColorPalette backgroundColor = ColorPalette.None, ColorPalette underlineColor = ColorPalette.None, ColorPalette   strikethroughColor = ColorPalette.None)
    {
        if (text == null) text = "";

        // slices for handling new lines with the new formatting.
        TextSlice newLine = new TextSlice();
        newLine.isNewLine = true;

        TextSlice previousText = new TextSlice();
        // Pending end text gets default formatting, not the style of the text that set it.
        previousText.text = nextBegin;

        // handle nextBegin as it might be a new line.
        string[] nextBeginLines = nextBegin.Split('\n');
        // For example, "ab\ncd" becomes "ab", a newline slice and "cd". Empty pieces add no slice,
        // but each '\n' still does.
        for (int i = 0; i < nextBeginLines.Length; i++)
        {
            if (nextBeginLines[i].Length > 0)
                slices.Add(previousText.Copy(nextBeginLines[i]));

            if (i < nextBeginLines.Length - 1)
                slices.Add(newLine.Copy());
        }

        // bold has issues with non standard res.
        bold &= RenderHandler.current.windowUICanvas.scaleFactor > 1;

        TextSlice newText = new TextSlice();
        newText.text = text;
        newText.bold = bold;
        newText.italic = italic;
        newText.underline = underline;
        newText.strikethrough = strikethrough;
        newText.color = color;
        newText.backgroundColor = backgroundColor;
        newText.underlineColor = underlineColor;
        newText.strikethroughColor = strikethroughColor;

        // handle the actual text (with formatting)
        string[] textLines = text.Split('\n');
        for (int i = 0; i < textLines.Length; i++)
        {
            if (textLines[i].Length > 0)
                slices.Add(newText.Copy(textLines[i]));

            if (i < textLines.Length - 1)
                slices.Add(newLine.Copy());
        }

        // end only appears when another Add follows, so an end on the last addition never reaches
        // Build.
        nextBegin = end ?? "";
        return this;
    }

    public RichTextBuilder AddIcon(UnityEngine.Sprite icon, string end = "")
    {
        return this;
    }

    public RichTextBuilder Clear()
    {
        slices.Clear();
        // Resetting this also drops any pending end string.
        nextBegin = "";
        return this;
    }

    public RichTextBuilder AddRichTable(RichTableBuilder table)
    {
        return this;
    }
    
    // Finds the highest index, where, when the text is split into a paragraph with width `maxLength`, 
    // and the current length is `currentLength` 
    // the text in the slice is still within `maxLength`
    static (int index, int offset) FindBestSlice(List<TextSlice> slices, int beginIndex, int endIndex, int maxLength, int currentLength)
    {
        for (int i = endIndex; i >= beginIndex; i--)
        {
            if (i < 0 || i >= slices.Count) continue;

            // A noBreak slice is never split. Its width is stepped over so earlier slices are
            // measured from the right point.
            if (slices[i].noBreak)
            {
                currentLength -= slices[i].GetLength();
                continue;
            }

            foreach (int reverseIndex in slices[i].GetReversedIndices(' '))
            {
                // currentLength minus this slice's length is the line width before the slice, so
                // adding the space index gives the width up to that space. For example, 105 - 20 +
                // 12 = 97 fits in 100.
                if (currentLength - slices[i].GetLength() + reverseIndex <= maxLength)
                {
                    return (i, reverseIndex);
                }
            }

            currentLength -= slices[i].GetLength();
        }
        return (-1, -1);
    }
    
    // find the first char where the text first goes over a width. returns offset = -1 if before slice, up to text.Length characters inside the slice.
    // -1 if failed to find.
    // this skips control characters
    static (int index, int offset) FindCharBreak(List<TextSlice> slices, int beginIndex, int endIndex, int maxLength)
    {
        int currentLength = 0;
        
        for (int i = beginIndex; i <= endIndex; i++)
        {
            if (i < 0 || i >= slices.Count) continue;
            if (slices[i].isNewLine) continue;

            int sliceTextLength = slices[i].GetLength();
            
            if (slices[i].noBreak)
            {
                // A noBreak slice moves to a new line whole, but only if something precedes it. If
                // it is first on the line, it stays there even when too wide.
                if (currentLength + sliceTextLength > maxLength && currentLength > 0) 
                    return (i, 0);
                
                currentLength += sliceTextLength;
                continue;
            }
            
            if (currentLength + sliceTextLength > maxLength)
            {
                // At least one character always goes on the current line, so each split makes
                // progress. It is also capped at the raw text length.
                int charsRemainingToMax = Math.Max(1, maxLength - currentLength);
                charsRemainingToMax = Math.Min(charsRemainingToMax, slices[i].text.Length);

                return (i, charsRemainingToMax);
            }
            
            currentLength += sliceTextLength;
        }
        
        return (-1, -1);
    }
    
    
    static (int index, int offset) FindFirstSlice(List<TextSlice> slices, int beginIndex)
    {
        for (int i = beginIndex; i < slices.Count; i++)
        {
            if (i < 0 || i >= slices.Count) continue;
            if (slices[i].isNewLine) return (i, -1);
            if (slices[i].noBreak) continue;

            int charIndex = slices[i].GetFirstIndex(' ');
            if (charIndex >= 0) return (i, charIndex);
        }
        return (-1, -1);
    }
    
    
    // returns rich text object, which you can add to elements.
    // truncateLength is in the final rich text object, not in the elements.
    public RichText Build(int truncateLength = -1)
    {
        // below: adds line breaks and makes sure the text is within maxCharWidth
        // only works with control characters, as it will go over the maxCharWidth in length otherwise.

        List<TextSlice> processedSlices = new List<TextSlice>(slices);

        // Without UISettings the scale counts as 1 and the full maxCharWidth is used.
        float charWidthScale = UISettings.current != null ? UISettings.current.GetCharWidthScale() : 1;
        // For example, with a width scale above 1 and maxCharWidth 100, lines hold 87 characters
        // when any noBreak slice exists and 66 otherwise. Max(1, ...) keeps at least one.
        float charLengthMultiplier = processedSlices.Any(s => s.noBreak) ? .875f : .66f;
        int maxAllowedCharsPerLine = charWidthScale > 1 ? Math.Max(1,(int)(maxCharWidth * charLengthMultiplier)) : maxCharWidth;
        
        int currentLineStartIndex = 0;
        int currentLength = 0;
        TextSlice newLine = new TextSlice();
        newLine.isNewLine = true;
        for (int i = 0; i < processedSlices.Count; i++)
        {
            if (processedSlices[i].isNewLine)
            {
                currentLineStartIndex = i + 1;
                currentLength = 0;
                continue;
            }
            currentLength += processedSlices[i].GetLength();

            if (currentLength <= maxAllowedCharsPerLine)
                continue;
            
            var (index, offset) = FindBestSlice(processedSlices, currentLineStartIndex, i, maxAllowedCharsPerLine, currentLength);

            if (index < 0)
            {
                // cool, option 2, insert new character in the middle of a word! (use control characters to emphasize hypenzing the word)
                var charBreakInfo = FindCharBreak(processedSlices, currentLineStartIndex, i, maxAllowedCharsPerLine);
                index = charBreakInfo.index;
                offset = charBreakInfo.offset;
                
                if (index >= 0 && offset <= 0)
                {
                    // if offset = 0, this means that we can just add a new line before and no splitting is needed.
                    processedSlices.Insert(index, newLine.Copy());
                    // i lands on the inserted newline, so the loop continues with the slice that
                    // now starts the new line.
                    i = index;
                    currentLineStartIndex = index + 1;
                    currentLength = 0;
                }
                else if (index >= 0)
                {
                    // split text by inserting a new line inside the text (on char `offset`).
                    string headText = processedSlices[index].text.Substring(0, offset);
                    string tailText = processedSlices[index].text.Substring(offset);
                    
                    var tempSlice = processedSlices[index]; // <---- keep color formatting.
                    processedSlices.RemoveAt(index);
                    processedSlices.Insert(index, tempSlice.Copy(tailText));
                    processedSlices.Insert(index, newLine.Copy());
                    processedSlices.Insert(index, tempSlice.Copy(headText));
                    // The next iteration reaches the inserted newline slice, which restarts the
                    // line before tailText is measured.
                    i = index;
                    currentLineStartIndex = index + 2;
                    currentLength = 0;
                }
                else
                {
                    // if we can't split a word without adding a newline in the middle of a word (sanity move the slice to the next)
                    var moveTo = FindFirstSlice(processedSlices, i + 1);
                    index = moveTo.index;
                    offset = moveTo.offset;
                    // Breaking here only ends the wrapping pass. Every slice, including those
                    // still wider than the line, is still concatenated into the output below.
                    if (index < 0) break; // just don't add any more text (hides overflowing text without allowing word wrap)
                    if (offset < 0)
                    {
                        i = index;
                        currentLineStartIndex = i + 1;
                        currentLength = 0;
                        continue;
                    }

                    string headText = processedSlices[index].text.Substring(0, offset);
                    // The +1 drops the space the line breaks on. The next pass starts on headText,
                    // and the newline slice after it resets the line.
                    string tailText = processedSlices[index].text.Substring(offset+1);
                    
                    var tempSlice = processedSlices[index]; // <---- keep color formatting.
                    processedSlices.RemoveAt(index);
                    processedSlices.Insert(index, tempSlice.Copy(tailText));
                    processedSlices.Insert(index, newLine.Copy());
                    processedSlices.Insert(index, tempSlice.Copy(headText));
                    i = index;
                }
                
                continue;
            }

            {
                // old logic as before, on sanity.
                string headText = processedSlices[index].text.Substring(0, offset);
                string tailText = processedSlices[index].text.Substring(offset+1);

                var tempSlice = processedSlices[index]; // <---- keep color formatting.
                processedSlices.RemoveAt(index);
                processedSlices.Insert(index, tempSlice.Copy(tailText));
                processedSlices.Insert(index, newLine.Copy());
                processedSlices.Insert(index, tempSlice.Copy(headText));
                i = index;
            }
        }

        
        // concatenate all the spans together, and get final string lengths back.
        string finalText = "";
        string finalTextBullet = "";
        string finalTextStrikethrough = "";
        string finalTextUnderline = "";
        string finalTextBackground = "";
        int currentTextLength = 0;
        bool didTruncate = false;
        
        foreach (TextSlice slice in processedSlices)
        {
            currentTextLength += slice.text.Length;
            
            // truncating extra in last span, used for animations.
            int truncateAt = -1;
            // Counts raw text characters, tags included, and newline slices add zero. For example,
            // with slices "Hello" and "World" and truncateLength 7, the second slice reaches 10,
            // so truncateAt = 5 - 3 = 2 and it yields "Wo".
            if (truncateLength > -1 && currentTextLength > truncateLength)
            {
                truncateAt = slice.text.Length - (currentTextLength - truncateLength);
            }
            
            var newText = slice.GetString(truncateAt);
            finalText += newText.text;
            finalTextBullet += newText.bullet;
            finalTextStrikethrough += newText.strikethrough;
            finalTextUnderline += newText.underline;
            finalTextBackground += newText.background;
            if (truncateAt > -1)
            {
                didTruncate = true;
                break;
            }
        }
        
        // get the maximum line length, and the total number of lines.
        int maxLineLength = finalText.Split("\n").Max(s => s.Count(c => !char.IsControl(c)));
        int totalLines = processedSlices.Count(s => s.isNewLine) + 1;

        return new RichText(finalText, finalTextBullet, finalTextStrikethrough, finalTextUnderline, finalTextBackground, maxLineLength, totalLines, didTruncate);
    }

    private class TextSlice
    {
        public string text = "";
        public bool bold;
        public bool italic;
        public bool underline;
        public bool strikethrough;
        public char underlineChar = '_';
        public char strikethroughChar = '─';
        public ColorPalette color = ColorPalette.None;
        public ColorPalette backgroundColor = ColorPalette.None;
        public ColorPalette underlineColor = ColorPalette.None;
        public ColorPalette strikethroughColor = ColorPalette.None;
        public bool isNewLine = false;
        public bool noBreak = false;

        private int length = -1; // length doesn't include formatting characters (<color=#....>)

        public TextSlice(bool newLine = false)
        {
            isNewLine = newLine;
        }
        
        public int GetLengthOld()
        {
            if (length < 0)
                length = isNewLine ? 0 : text.Count(c => !char.IsControl(c));
            
            return length;
        }

        public int GetLength()
        {
            // The length is cached on first use, so text must not change afterwards. Copy resets
            // the cache for the new text.
            if (length < 0)
            {
                if (isNewLine)
                {
                    length = 0;
                }
                else if (text != null)
                {
                    bool insideTag = false;
                    length = 0;

                    // Everything between '<' and '>' is excluded, so "<sprite=1 tint=1>" counts 0
                    // and "<size=8px> </size>" counts 1.
                    foreach (char c in text)
                    {
                        if (c == '<')
                        {
                            insideTag = true;
                        }
                        else if (c == '>')
                        {
                            insideTag = false;
                        }
                        else if (!insideTag && !char.IsControl(c))
                        {
                            length++;
                        }
                    }
                }
                else
                {
                    length = 0;
                }
            }

            return length;
        }
        
        
        
        
        // copies the TextSlice
        public TextSlice Copy(string text = null)
        {
            text ??= this.text;
            return new TextSlice
            {
                text = text,
                bold = bold,
                italic = italic,
                underline = underline,
                strikethrough = strikethrough,
                underlineChar = underlineChar,
                strikethroughChar = strikethroughChar,
                color = color,
                backgroundColor = backgroundColor,
                underlineColor = underlineColor,
                strikethroughColor = strikethroughColor,
                isNewLine = isNewLine,
                noBreak = noBreak,
                length = -1
            };
        }

        // returns list of indices of char in reverse order, not including index 0.
        // cannot use reverse IEnumerable as that will affect char index.
        public List<int> GetReversedIndices(char c)
        {
            var result = new List<int>();
            for (int i = 0; i < text.Length; i++)
            {
                int index = text.Length -i - 1;
                if (text[index] == c) result.Add(index);
            }

            return result;
        }

        // returns -1 if char `c` not found.
        public int GetFirstIndex(char c)
        {
            return text.IndexOf(c);
        }
        
        // returns text + context aware text
        // None background = transparent
        public (string text, string bullet, string strikethrough, string underline, string background) GetString(int truncate = -1)
        {
            string resText = text;
            // All five layers get the same line break so they stay line-aligned when overlaid.
            if (isNewLine) return ("\n", "\n", "\n", "\n", "\n");
            // Slices with no visible characters, such as empty text or only tags, pass through
            // unstyled in every layer.
            if (GetLength() <= 0) return (resText, resText, resText, resText, resText);

            if (truncate > -1)
            {
                int sliceLength = Math.Min(resText.Length, truncate);
                resText = resText.Substring(0, sliceLength);
            }
            
            
            string resTextBullet = GetFillString(resText, ' ');
            string resTextBox = GetFillString(resText, '█');
            // These assignments stay on the slice itself. Build shares slice objects with the
            // builder, so later builds see the filled-in colours.
            if (underlineColor == ColorPalette.None) underlineColor = color;
            if (strikethroughColor == ColorPalette.None) strikethroughColor = color;
            
            if (underline)
                resText = $"<u>{resText}</u>";
            
            string resTextUnderline ="";

            if (strikethrough)
                resText = $"<s>{resText}</s>";

            string resTextStrikethrough= "";

            // With no background the layer holds spaces only, which keep the width. Otherwise each
            // visible character becomes a coloured block.
            string resTextBackground = backgroundColor == ColorPalette.None ? resTextBullet : Color(resTextBox, backgroundColor);
            
            resText = Style(resText, bold, italic);
            resText = Color(resText, color);
            
            return (resText, resTextStrikethrough, resTextUnderline, resText, resTextBackground);
        }
    }

    // applies rich text color tag to a text.
    public static string Color(string text, ColorPalette color)
    {
        return ApplyRichTextColorTag(text, color);
    }

    // applies bold/italic to text
    public static string Style(string text, bool bold, bool italic = false)
    {
        // Italic wraps outside bold, giving "<i><b>text</b></i>".
        if (bold) text = $"<b>{text}</b>";
        if (italic) text = $"<i>{text}</i>";
        return text;
    }
}
public class SpriteAnimationManager : MonoBehaviour
{
    // Ensure this class persists even when changing scenes
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    static void Bootstrap()
    {
        var hostObject = new GameObject("SpriteAnimationManager");

        // This works because the new object has no parent, and only root objects survive scene
        // loads this way.
        DontDestroyOnLoad(hostObject);

        hostObject.AddComponent<SpriteAnimationManager>();
    }
    
    void Update()
    {
        // Advances sprite animations once per frame for as long as this object lives.
        SpriteAnimationHelper.Tick();
    }
}
