using UnityEngine;

public class RichTableBuilder
{
}

public class RichText
{
    public string nakedText { get; private set; }
    public string richTextStrikethrough { get; private set; }
    public string richTextUnderline { get; private set; }
    public string richTextForeground { get; private set; }
    public string richTextBackground { get; private set; }
    public int recommendedWidth { get; private set; }
    public int recommendedHeight { get; private set; }
    public bool isTruncated { get; private set; }

    public RichText(
        string nakedText,            // naked text
        string richTextStrikethrough,
        string richTextUnderline,
        string richTextForeground,  // custom rich text styling
        string richTextBackground,  // custom rich text styling
        int recommendedWidth,        // the width of the bounding box of the naked text
        int recommendedHeight,      // the height of the bounding box of the naked text
        bool isTruncated             // whether this naked text was truncated due to an arbitrary length constraint
    )
    {
        this.nakedText = nakedText;
        this.richTextStrikethrough = richTextStrikethrough;
        this.richTextUnderline = richTextUnderline;
        this.richTextForeground = richTextForeground;
        this.richTextBackground = richTextBackground;
        this.recommendedWidth = recommendedWidth;
        this.recommendedHeight = recommendedHeight;
        this.isTruncated = isTruncated;
    }


    /// <summary>
    /// A plain sum of the parts, so swapping width and height or moving text between styles yields
    /// the same hash. Overflow wraps in an unchecked context.
    /// </summary>
    public override int GetHashCode()
    {
        return recommendedWidth + recommendedHeight + (isTruncated ? 1 : 0) +
            nakedText.GetHashCode() +
            richTextStrikethrough.GetHashCode() +
            richTextUnderline.GetHashCode() +
            richTextForeground.GetHashCode() +
            richTextBackground.GetHashCode();
    }

    /// <summary>
    /// Compares hashes only, so different values with equal hashes count as equal. A null argument
    /// gives false, because an int never equals a null int?.
    /// </summary>
    public bool QuickEquals(RichText otherRichText)
    {
        return GetHashCode() == otherRichText?.GetHashCode();
    }
}
