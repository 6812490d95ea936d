/*
 * Shows text over a tan background with an inside border, drawn as four overlapping text layers
 * (foreground, background, underline, strikethrough) parented to the background node. SetText
 * fills only the foreground layer, while SetRichText fills all four from a RichText object and
 * caps the width by its recommended width. The setters, SetPadding and SetFixedSize all end in
 * ResizePixels, which measures the text through the width and height clamps and then calls
 * Validate to size and place the nodes. A fixed size of zero or more bypasses measurement;
 * otherwise the width follows the text up to maxCharWidth characters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RichTextElement : PixelElement
{
    protected readonly TreeNodeRender textNode;
    protected readonly TreeNodeRender textBackgroundNode;
    protected readonly TreeNodeRender textUnderlineNode;
    protected readonly TreeNodeRender textStrikethroughNode;
    protected readonly TreeNodeRender insideBorder;
    protected readonly TreeNodeRender background;
    /// <summary>
    /// Space between the element's edge and the text layers, used by both size clamps and by
    /// Validate.
    /// </summary>
    private int leftPadding = 2;
    private int rightPadding = 3;
    private int topPadding = 3;
    private int bottomPadding = 0;


    /// <summary>
    /// Set only in the constructor and read only by the height clamp, which then treats the
    /// requested height as a minimum.
    /// </summary>
    public virtual bool canResize { get; }
    public int widthPixels { get; protected set; }
    public int heightPixels { get; protected set; }
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner => handler;
    /// <summary>
    /// Caps the measured width in characters; 10000 effectively sets no cap.
    /// </summary>
    public int maxCharWidth { get; private set; }
    public int fixedWidth { get; private set; }
    public int fixedHeight { get; private set; }

    public RichTextElement(bool canResize = false, int fixedWidth = -1, int fixedHeight = -1, bool hasRaycast = true)
    {
        maxCharWidth = 10000;
        this.fixedWidth = fixedWidth;
        this.fixedHeight = fixedHeight;
        this.canResize = canResize;

        handler = TreeNodeRender.Instantiate(this, "Element");
        // The text layers are children of background, whose mask is enabled below, rather than of
        // handler.
        background = TreeNodeRender.Instantiate().SetParent(handler);
        insideBorder = TreeNodeRender.Instantiate().SetParent(handler);
        textBackgroundNode = TreeNodeRender.InstantiateText().SetParent(background);
        textNode = TreeNodeRender.InstantiateText().SetParent(background);
        textUnderlineNode = TreeNodeRender.InstantiateText().SetParent(background);
        textStrikethroughNode = TreeNodeRender.InstantiateText().SetParent(background);

        RenderHandler.current.SetHighlightColor(background.image, RenderHandler.BackgroundColor.Tan, RenderHandler.BackgroundType.Smooth);
        background.image.SetNativeSize();

        if (hasRaycast)
        {
            background.InitEventHandler();
        }

        insideBorder.image.sprite = RenderHandler.current.inside;
        insideBorder.image.SetNativeSize();
        insideBorder.image.raycastTarget = false;
        // With fillCenter off the center of the inside sprite is left undrawn, so only its border
        // shows.
        insideBorder.image.fillCenter = false;

        background.image.enabled = true;
        insideBorder.image.enabled = true;
        background.mask.enabled = true;

        InitTextNode(textBackgroundNode);
        InitTextNode(textNode);
        InitTextNode(textUnderlineNode);
        InitTextNode(textStrikethroughNode);

        // widthPixels is still 0, so if the empty text measures 1 or less the width starts at
        // padding alone, 5 pixels; a fixed width is used as is.
        widthPixels = WidthPixelsClamp(0);
        // The height is seeded with one line plus padding before clamping, because the clamp falls
        // back to the current height when the empty text measures 1 or less.
        heightPixels = UISettings.current.fontHeight + topPadding + bottomPadding;
        heightPixels = HeightPixelsClamp(0);

        Validate();
    }

    private void InitTextNode(TreeNodeRender textNode)
    {
        textNode.text.text = "";
        textNode.text.color = RenderHandler.current.textColorWhite;
        textNode.text.fontStyle = TMPro.FontStyles.Normal;
        textNode.text.rectTransform.sizeDelta = new Vector2(UISettings.current.fontWidth, UISettings.current.fontHeight);
        textNode.text.enabled = true;

        // Overflow with wrapping off keeps the text on one line, so preferredWidth reports its
        // full length.
        textNode.text.overflowMode = TMPro.TextOverflowModes.Overflow;
        textNode.text.enableWordWrapping = false;
    }

    public virtual int WidthPixelsClamp(int width)
    {
        // The width argument is ignored; without a fixed width the result comes from the text
        // alone.
        if (fixedWidth >= 0)
        {
            return fixedWidth;
        }

        // Measures with the layer set to the current width and a height of 1, which overwrites the
        // foreground size until Validate sets it again.
        textNode.text.rectTransform.sizeDelta = new Vector2(widthPixels, 1);
        float textWidth = textNode.text.preferredWidth;

        // Empty or near-empty text keeps the current content width instead of collapsing.
        if (textWidth <= 1)
        {
            textWidth = Math.Max(0, widthPixels - leftPadding - rightPadding);
        }

        // For example, an effective font width of 6 and a maxCharWidth of 20 give a cap of 120, so
        // text measuring 150 gives 120 + 2 + 3 = 125.
        return Math.Min(UISettings.current.effectiveFontWidth * maxCharWidth, (int)textWidth) + leftPadding + rightPadding;
    }

    public virtual int HeightPixelsClamp(int height)
    {
        if (fixedHeight >= 0)
        {
            return fixedHeight;
        }

        // Measured at widthPixels, which ResizePixels updates just before this call, so wrapped
        // text is measured at the new width.
        textNode.text.rectTransform.sizeDelta = new Vector2(widthPixels, 1);
        float textHeight = textNode.text.preferredHeight;

        if (textHeight <= 1) // Don't shrink below too small
        {
            textHeight = heightPixels - topPadding - bottomPadding;
        }

        // When resizable, the requested height, padding included, acts as a minimum. For example,
        // text 10 and request 40 give 40 with default padding.
        if (canResize)
        {
            return Math.Max(height - topPadding - bottomPadding, (int)textHeight) + topPadding + bottomPadding;
        }
        else
        {
            return (int)textHeight + topPadding + bottomPadding;
        }
    }

    public void SetPadding(int left, int right, int top, int bottom = 0)
    {
        leftPadding = left;
        rightPadding = right;
        topPadding = top;
        bottomPadding = bottom;
        // Re-measures at the current size so the new padding is added to the text's measured size.
        ResizePixels(widthPixels, heightPixels);
    }

    /// <summary>
    /// Passing -1 for either size goes back to measuring the text; the height is measured unless given.
    /// </summary>
    public void SetFixedSize(int fixedWidth, int fixedHeight = -1)
    {
        this.fixedWidth = fixedWidth;
        this.fixedHeight = fixedHeight;

        // With canResize, a fixedHeight of -1 gives Math.Max(-4, textHeight) with the default
        // padding, so it sets no minimum.
        ResizePixels(fixedWidth, fixedHeight);
    }

    public virtual void ResizePixels(int width, int height)
    {
        // The width must be set first because the height clamp measures at widthPixels.
        widthPixels = WidthPixelsClamp(width);
        heightPixels = HeightPixelsClamp(height);
        Validate();
    }

    public RichTextElement SetRichText(RichText richText, int maxWidth = 10000)
    {
        if (richText == null)
        {
            return this;
        }
        if (fixedWidth >= 0)
        {
            // Turns the fixed pixel width into a character limit; 100 pixels at an effective font
            // width of 6 give 16 characters.
            maxWidth = Math.Min(maxWidth, fixedWidth / UISettings.current.effectiveFontWidth);
        }
        textBackgroundNode.text.enabled = true;
        textUnderlineNode.text.enabled = true;
        textStrikethroughNode.text.enabled = true;
        textNode.text.enabled = true;

        textNode.text.overflowMode = TMPro.TextOverflowModes.Overflow;
        textNode.text.enableWordWrapping = false;
        // Each layer gets its own string from the RichText, and Validate lays them over each
        // other; the foreground keeps the color last set by SetText.
        textNode.text.text = richText.richTextForeground;
        textBackgroundNode.text.text = richText.richTextBackground;
        textUnderlineNode.text.text = richText.richTextUnderline;
        textStrikethroughNode.text.text = richText.richTextStrikethrough;
        // The recommended width is used unless it exceeds maxWidth; a recommended 40 with a
        // maxWidth of 16 gives 16.
        maxCharWidth = richText.recommendedWidth;
        if (maxCharWidth > maxWidth)
        {
            maxCharWidth = maxWidth;
        }

        ResizePixels(widthPixels, heightPixels);
        return this;
    }

    public RichTextElement ClearText()
    {
        // Only the foreground stays enabled, emptied and with wrapping on, and maxCharWidth is
        // left as it was. If the empty text measures 1 or less, the resize keeps the current size.
        textBackgroundNode.text.enabled = false;
        textUnderlineNode.text.enabled = false;
        textStrikethroughNode.text.enabled = false;
        textNode.text.enabled = true;

        textNode.text.text = "";
        textNode.text.overflowMode = TMPro.TextOverflowModes.Overflow;
        textNode.text.enableWordWrapping = true;

        ResizePixels(widthPixels, heightPixels);
        return this;
    }

    public RichTextElement SetText(string text, int maxWidth = 10000, RenderHandler.ColorPalette color = RenderHandler.ColorPalette.LightGray)
    {
        if (text == null)
        {
            return this;
        }
        // Plain text uses only the foreground layer; the others are hidden rather than emptied,
        // and a later SetRichText overwrites them.
        textBackgroundNode.text.enabled = false;
        textUnderlineNode.text.enabled = false;
        textStrikethroughNode.text.enabled = false;
        textNode.text.enabled = true;

        textNode.text.text = text;
        textNode.text.overflowMode = TMPro.TextOverflowModes.Overflow;
        textNode.text.enableWordWrapping = false;
        textNode.text.color = RenderHandler.GetColorFromPalette(color);
        // Unlike SetRichText, maxWidth is used directly, but a fixed width still overrides
        // measurement in WidthPixelsClamp.
        maxCharWidth = maxWidth;

        ResizePixels(widthPixels, heightPixels);
        return this;
    }

    public TreeNodeRender GetText()
    {
        // Changes made directly through the returned layer are not re-measured until the next
        // resize.
        return textNode;
    }

    public void Validate()
    {
        // Every text layer covers the full element size and is offset right and down by the left
        // and top padding.
        textNode.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        textNode.rectTransform.anchoredPosition = new Vector2(leftPadding, -topPadding);

        textBackgroundNode.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        textBackgroundNode.rectTransform.anchoredPosition = new Vector2(leftPadding, -topPadding);

        textUnderlineNode.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        textUnderlineNode.rectTransform.anchoredPosition = new Vector2(leftPadding, -topPadding);

        textStrikethroughNode.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        // The strikethrough layer sits 2 pixels higher than the other layers.
        textStrikethroughNode.rectTransform.anchoredPosition = new Vector2(leftPadding, -topPadding + 2);

        background.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        // The border is two pixels larger than the background and shifted by (-1, 1), so that it
        // frames the background.
        insideBorder.rectTransform.sizeDelta = new Vector2(widthPixels + 2, heightPixels + 2);
        insideBorder.rectTransform.anchoredPosition = new Vector2(-1, 1);

    }

    /// <summary>
    /// Hide the background of this element.
    /// </summary>
    public void HideBackground()
    {
        // Only the two images are disabled; the text layers stay enabled.
        background.image.enabled = false;
        insideBorder.image.enabled = false;
    }

    /// <summary>
    /// Show the background of this element.
    /// </summary>
    public void ShowBackground()
    {
        background.image.enabled = true;
        insideBorder.image.enabled = true;
    }

    #region Unimplemented
    /// <summary>
    /// The element reports no positional offsets, and Attach and Detach below refuse every child
    /// element.
    /// </summary>
    public int XClamp(int x)
    {
        return 0;
    }

    public int YClamp(int y)
    {
        return 0;
    }

    public bool Attach(PixelElement element)
    {
        return false;
    }

    public bool Detach(PixelElement element)
    {
        return false;
    }
    #endregion
}
