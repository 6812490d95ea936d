/*
 * A text label on a sprite background that sizes itself to its text. Four text nodes sit under the
 * background: the foreground text plus background, underline and strikethrough layers that only
 * rich text fills. Each setter writes the text, then ResizePixels measures it through the width
 * and height clamps, and Validate lays out the nodes from the result. The tag has no position of
 * its own to change and never accepts child elements.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TagElement : PixelElement
{
    /// <summary>
    /// Padding in pixels: the width adds the left and right padding, and the height adds only the
    /// top padding.
    /// </summary>
    private int leftPadding = 2;
    private int rightPadding = 3;
    private int topPadding = 2;
    protected readonly TreeNodeRender textNode;
    protected readonly TreeNodeRender textBackgroundNode;
    protected readonly TreeNodeRender textUnderlineNode;
    protected readonly TreeNodeRender textStrikethroughNode;
    protected readonly TreeNodeRender background;
    /// <summary>
    /// Negative means the width follows the text; zero or more pins the width to this value.
    /// </summary>
    private int fixedWidth;
    /// <summary>
    /// Without an override this is false, so the height follows the measured text and ignores the
    /// requested height.
    /// </summary>
    public virtual bool canResize { get; }
    public int widthPixels { get; protected set; }
    public int heightPixels { get; protected set; }
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner => handler;
    /// <summary>
    /// Cap on text width in characters; WidthPixelsClamp multiplies it by the effective font width.
    /// </summary>
    public int maxCharWidth { get; private set; }

    /// <param name="contextName">names the element's node; null keeps the generic "Element"</param>
    public TagElement(int fixedWidth = -1, bool hasRaycast = true, string contextName = null)
    {
        maxCharWidth = 10000;
        this.fixedWidth = fixedWidth;
        handler = TreeNodeRender.Instantiate(this, contextName ?? "Element");
        background = TreeNodeRender.Instantiate().SetParent(handler);
        textBackgroundNode = TreeNodeRender.InstantiateText().SetParent(background);
        textNode = TreeNodeRender.InstantiateText().SetParent(background);
        textUnderlineNode = TreeNodeRender.InstantiateText().SetParent(background);
        textStrikethroughNode = TreeNodeRender.InstantiateText().SetParent(background);
        background.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "text_background_in");
        background.image.SetNativeSize();
        if (hasRaycast)
        {
            background.InitEventHandler();
        }
        background.image.enabled = true;
        background.mask.enabled = true;
        InitTextNode(textBackgroundNode);
        InitTextNode(textNode);
        InitTextNode(textUnderlineNode);
        InitTextNode(textStrikethroughNode);
        textNode.text.horizontalAlignment = HorizontalAlignmentOptions.Center;
        textNode.text.verticalAlignment = VerticalAlignmentOptions.Middle;
        widthPixels = WidthPixelsClamp(0);
        // Starting at the font height gives the height clamp a value to fall back on while the
        // text is still empty.
        heightPixels = UISettings.current.fontHeight + topPadding;
        heightPixels = HeightPixelsClamp(0);
        Validate();
    }

    private void InitTextNode(TreeNodeRender textNode)
    {
        textNode.text.text = "";
        textNode.text.color = RenderHandler.current.textColorWhite;
        textNode.text.fontStyle = FontStyles.Normal;
        textNode.text.rectTransform.sizeDelta = new Vector2(UISettings.current.fontWidth, UISettings.current.fontHeight);
        textNode.text.enabled = true;
        textNode.text.overflowMode = TextOverflowModes.Overflow;
        textNode.text.enableWordWrapping = false;
    }

    /// <summary>
    /// Returns the fixed width when one is set; otherwise the width passed in is not read and the
    /// result comes from the measured text.
    /// </summary>
    public virtual int WidthPixelsClamp(int width)
    {
        if (fixedWidth >= 0)
        {
            return fixedWidth;
        }
        // Measures the preferred width against the current width, with a height of 1.
        textNode.text.rectTransform.sizeDelta = new Vector2(widthPixels, 1f);
        float num = textNode.text.preferredWidth;
        // Text that measures 1 pixel or less keeps the current width minus the padding, never
        // below 0.
        if (num <= 1f)
        {
            num = Math.Max(0, widthPixels - leftPadding - rightPadding);
        }
        // Example: a preferred width of 37.6, an effective font width of 6 and a cap of 10
        // characters give min(60, 37) + 5 = 42.
        return Math.Min(UISettings.current.effectiveFontWidth * maxCharWidth, (int)num) + leftPadding + rightPadding;
    }

    public virtual int HeightPixelsClamp(int height)
    {
        textNode.text.rectTransform.sizeDelta = new Vector2(widthPixels, 1f);
        float num = textNode.text.preferredHeight;
        if (num <= 1f)
        {
            // Text that can't be measured keeps the current height minus its top padding, so the
            // height stays where it was.
            num = heightPixels - topPadding;
        }
        // A resizable tag grows to the larger of the request and the text: a request of 8 with
        // text of 10 gives 12. Other tags take the text height plus the padding.
        if (canResize)
        {
            return Math.Max(height, (int)num) + topPadding;
        }
        return (int)num + topPadding;
    }

    public virtual void ResizePixels(int width, int height)
    {
        // Both clamps read the current widthPixels, so the width is set before the height is
        // measured.
        widthPixels = WidthPixelsClamp(width);
        heightPixels = HeightPixelsClamp(height);
        Validate();
    }

    public TagElement SetRichText(RichText richText, int maxWidth = 10000)
    {
        if (richText == null)
        {
            return this;
        }
        if (fixedWidth >= 0)
        {
            // With a fixed width, the character cap is limited to the fixed width divided by the
            // grid size: 60 pixels at a grid size of 6 allow 10.
            maxWidth = Math.Min(maxWidth, fixedWidth / UISettings.current.gridSize);
        }
        textBackgroundNode.text.enabled = true;
        textUnderlineNode.text.enabled = true;
        textStrikethroughNode.text.enabled = true;
        textNode.text.enabled = true;
        textNode.text.overflowMode = TextOverflowModes.Overflow;
        textNode.text.enableWordWrapping = false;
        textNode.text.horizontalAlignment = HorizontalAlignmentOptions.Center;
        textNode.text.verticalAlignment = VerticalAlignmentOptions.Middle;
        textNode.text.text = richText.richTextForeground;
        textBackgroundNode.text.text = richText.richTextBackground;
        textUnderlineNode.text.text = richText.richTextUnderline;
        textStrikethroughNode.text.text = richText.richTextStrikethrough;
        // The rich text's recommended width becomes the character cap, limited to maxWidth.
        maxCharWidth = richText.recommendedWidth;
        if (maxCharWidth > maxWidth)
        {
            maxCharWidth = maxWidth;
        }
        // Passing the current size measures the tag again for the new text.
        ResizePixels(widthPixels, heightPixels);
        return this;
    }

    public TagElement SetText(string text, int maxWidth = 10000, RenderHandler.ColorPalette color = RenderHandler.ColorPalette.VeryLightRed)
    {
        // Plain text shows only the foreground node; the three rich-text layers are switched off.
        textBackgroundNode.text.enabled = false;
        textUnderlineNode.text.enabled = false;
        textStrikethroughNode.text.enabled = false;
        textNode.text.enabled = true;
        textNode.text.text = text;
        textNode.text.overflowMode = TextOverflowModes.Overflow;
        textNode.text.enableWordWrapping = false;
        textNode.text.color = RenderHandler.GetColorFromPalette(color);
        // Here maxWidth is the character cap that WidthPixelsClamp uses, not a width in pixels.
        maxCharWidth = maxWidth;
        ResizePixels(widthPixels, heightPixels);
        return this;
    }

    /// <summary>
    /// Sets the text as the given content type: a Response label is shown in upper-case bold.
    /// </summary>
    public TagElement SetText(string text, ContentType contentType, RenderHandler.ColorPalette colorPalette = RenderHandler.ColorPalette.VeryLightRed)
    {
        // This resets the character cap to 10000 and sets the colour from the palette before the
        // style is applied.
        SetText(text, 10000, colorPalette);
        textNode.text.fontStyle = contentType == ContentType.Response ? FontStyles.Bold | FontStyles.UpperCase : FontStyles.Normal;
        // The style changes the text's width, so the size is measured again.
        ResizePixels(widthPixels, heightPixels);
        return this;
    }

    /// <summary>
    /// Returns only the foreground string, without the rich-text layers.
    /// </summary>
    public string GetText()
    {
        return textNode.text.text;
    }

    public void Validate()
    {
        // The text node is narrowed by twice the left padding and shortened by twice the top
        // padding. Every text layer is offset right by the left padding and down by the top
        // padding.
        textNode.rectTransform.sizeDelta = new Vector2(widthPixels - 2f * leftPadding, heightPixels - 2f * topPadding);
        textNode.rectTransform.anchoredPosition = new Vector2(leftPadding, -topPadding);
        textBackgroundNode.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        textBackgroundNode.rectTransform.anchoredPosition = new Vector2(leftPadding, -topPadding);
        textUnderlineNode.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        textUnderlineNode.rectTransform.anchoredPosition = new Vector2(leftPadding, -topPadding);
        textStrikethroughNode.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        // The strikethrough layer sits 2 pixels higher than the other text layers.
        textStrikethroughNode.rectTransform.anchoredPosition = new Vector2(leftPadding, -topPadding + 2);
        background.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
    }

    /// <summary>
    /// The position always clamps to 0, so SetXClamp and SetYClamp pin the tag at anchored position
    /// 0.
    /// </summary>
    public int XClamp(int x)
    {
        return 0;
    }

    public int YClamp(int y)
    {
        return 0;
    }

    /// <summary>
    /// A tag never holds other elements, so attach and detach always report failure.
    /// </summary>
    public bool Attach(PixelElement element)
    {
        return false;
    }

    public bool Detach(PixelElement element)
    {
        return false;
    }
}
