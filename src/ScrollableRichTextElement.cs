/*
 * Shows a scrollable block of rich text inside a masked viewport, with a scroll bar column to its
 * right. The text is built as four stacked layers: background colour, foreground, underline and
 * strikethrough. A RichTextBuilder supplies the text, wrapped to the character width that fits the
 * viewport, and all layers are set or appended together so their lines stay aligned. Validate is
 * the single layout pass: it sizes the content to the text, clamps the content's vertical offset
 * and places the scroll button from that offset. Wheel, content-drag and scroll-bar input move the
 * content or the button, then lay out again.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollableRichTextElement : PixelElement
{
    /// <summary>
    /// Each text layer receives its matching string from the built rich text. All four share the
    /// same size and offset, apart from the strikethrough shift.
    /// </summary>
    protected readonly TreeNodeRender textNode;
    protected readonly TreeNodeRender textBackgroundNode;
    protected readonly TreeNodeRender textUnderlineNode;
    protected readonly TreeNodeRender textStrikethroughNode;
    /// <summary>
    /// insideBorder is a child of handler, not inner, so the mask does not clip it. It extends one
    /// pixel beyond the viewport on every side.
    /// </summary>
    protected readonly TreeNodeRender insideBorder, background;
    public bool canResize { get; set; }
    public int widthPixels { get; protected set; }
    public int heightPixels { get; protected set; }
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner { get; private set; }

    /// <summary>
    /// When true, the content width is fixed to the viewport width instead of growing to fit the
    /// longest line.
    /// </summary>
    private bool constWidth { get; set; }
    int leftPadding = 2, rightPadding = 3, topPadding = 3;
    public int scrollPadding = 3;
    readonly TreeNodeRender scrollBar;
    readonly TreeNodeRender scrollButton;
    /// <summary>
    /// The bar is two pixels wider than the button. minButtonHeight is the smallest height the
    /// button may shrink to.
    /// </summary>
    int minButtonHeight = 6, minButtonWidth = 6;

    /// <summary>
    /// Offsets saved on mouse down so that a later drag keeps the grabbed point under the cursor:
    /// one for the button, one for the content.
    /// </summary>
    float savedBarRelativePosition;
    float savedBackgroundRelativePosition;
    public ScrollableRichTextElement(bool constWidth = false, bool canResize = true)
    {
        this.constWidth = constWidth;
        this.canResize = canResize;

        handler = TreeNodeRender.Instantiate(this);
        inner = TreeNodeRender.Instantiate().SetParent(handler);

        // background is the scrolled content. Its anchored y is the scroll offset, running from 0
        // at the top up to the overflow height.
        background = TreeNodeRender.Instantiate().SetParent(inner);
        insideBorder = TreeNodeRender.Instantiate().SetParent(handler);

        // Unity UI draws later siblings on top. Creating the layers in this order keeps the colour
        // layer under the glyphs and the decorations above them.
        textBackgroundNode = TreeNodeRender.InstantiateText().SetParent(background);
        textNode = TreeNodeRender.InstantiateText().SetParent(background);
        textUnderlineNode = TreeNodeRender.InstantiateText().SetParent(background);
        textStrikethroughNode = TreeNodeRender.InstantiateText().SetParent(background);

        RenderHandler.current.SetHighlightColor(background.image, RenderHandler.BackgroundColor.Tan, RenderHandler.BackgroundType.Smooth);
        background.image.SetNativeSize();
        background.InitEventHandler();
        background.eventHandler.mouseScrollFunc.Add((r) =>
        {
            // Each wheel step moves the content 0.7 text lines, adding both axes and truncating to
            // whole pixels. For example, with a 12-pixel font a step of -1 raises y from 0 to 8.
            // Validate then clamps the offset.
            background.rectTransform.anchoredPosition = new Vector2(background.rectTransform.anchoredPosition.x,
                (int)(background.rectTransform.anchoredPosition.y - (r.scrollDelta.x + r.scrollDelta.y) * UISettings.current.fontHeight * 0.7f));

            Validate();
            return false;
        });
        background.eventHandler.mouseDownFunc.Add((r) =>
        {
            savedBackgroundRelativePosition = handler.rectTransform.InverseTransformPoint(r.position).y - background.rectTransform.anchoredPosition.y;
            return false;
        });
        background.eventHandler.mouseDragFunc.Add((r) =>
        {
            background.rectTransform.anchoredPosition = new Vector2(background.rectTransform.anchoredPosition.x,
                (int)(handler.rectTransform.InverseTransformPoint(r.position).y - savedBackgroundRelativePosition));

            Validate();
            return false;
        });
        insideBorder.image.sprite = RenderHandler.current.inside;
        insideBorder.image.SetNativeSize();
        insideBorder.image.raycastTarget = false;
        insideBorder.image.fillCenter = false;

        background.image.enabled = true;
        insideBorder.image.enabled = true;
        inner.mask.enabled = true;

        InitTextNode(textBackgroundNode);
        InitTextNode(textNode);
        InitTextNode(textUnderlineNode);
        InitTextNode(textStrikethroughNode);

        scrollBar = TreeNodeRender.Instantiate().SetParent(handler);
        scrollButton = TreeNodeRender.Instantiate().SetParent(handler);

        scrollBar.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "border_right_scrollbar");
        scrollBar.image.SetNativeSize();

        scrollButton.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "border_right_scrollbar_button");
        scrollButton.image.SetNativeSize();

        scrollBar.image.enabled = true;
        scrollButton.image.enabled = true;

        scrollBar.InitEventHandler();
        scrollButton.InitEventHandler();

        scrollButton.eventHandler.mouseDownFunc.Add((r) =>
        {
            savedBarRelativePosition = handler.rectTransform.InverseTransformPoint(r.position).y - scrollButton.rectTransform.anchoredPosition.y;
            return false;
        });
        scrollButton.eventHandler.mouseDragFunc.Add((r) =>
        {
            // Keeps the grab offset while dragging, then turns the button position back into a
            // scroll fraction.
            PlaceButtonAtMousePositionRelative(r.position, savedBarRelativePosition);
            SetScroll(GetButtonScroll());
            return false;
        });
        // A click or drag on the bare bar centres the button on the cursor and jumps the content
        // to match.
        scrollBar.eventHandler.mouseDownFunc.Add((r) =>
        {
            PlaceButtonAtMousePositionCenter(r.position);
            SetScroll(GetButtonScroll());
            return false;
        });
        scrollBar.eventHandler.mouseDragFunc.Add((r) =>
        {
            PlaceButtonAtMousePositionCenter(r.position);
            SetScroll(GetButtonScroll());
            return false;
        });

        Validate();
    }

    /// <summary>
    /// Field initialisers run before the constructor body, so these minimums are already set when
    /// the constructor calls Validate.
    /// </summary>
    public int absoluteMinWidth = UISettings.current.fontWidth * 4;
    public int absoluteMinHeight = UISettings.current.fontHeight;
    /// <summary>
    /// With wrapping off and overflow allowed, preferredWidth measures each full line. Line
    /// breaking is left to the builder through maxCharWidth.
    /// </summary>
    private void InitTextNode(TreeNodeRender textNode)
    {
        textNode.text.text = "";
        textNode.text.color = RenderHandler.current.textColorWhite;
        textNode.text.fontStyle = TMPro.FontStyles.Normal;
        textNode.text.rectTransform.sizeDelta = new Vector2(UISettings.current.fontWidth, UISettings.current.fontHeight);

        textNode.text.enabled = true;
        textNode.text.overflowMode = TMPro.TextOverflowModes.Overflow;
        textNode.text.enableWordWrapping = false;
    }
    public int WidthPixelsClamp(int width)
    {
        if (width < absoluteMinWidth)
        {
            width = absoluteMinWidth;
        }
        return width;
    }

    public int HeightPixelsClamp(int height)
    {
        if (height < absoluteMinHeight)
        {
            height = absoluteMinHeight;
        }
        return height;
    }

    public void ResizePixels(int width, int height)
    {
        widthPixels = WidthPixelsClamp(width);
        heightPixels = HeightPixelsClamp(height);

        Validate();
    }

    /// <summary>
    /// Viewport width is the element width minus the scroll column (scrollPadding, button width and
    /// 2 pixels), so a 100-pixel element gives 89.
    /// </summary>
    private int GetInnerWidth()
    {
        return widthPixels - scrollPadding - minButtonWidth - 2;
    }

    /// <summary>
    /// Integer division rounds down: with a 6-pixel font the 89-pixel viewport fits (89 - 2 - 3) /
    /// 6 = 14 characters.
    /// </summary>
    public int GetMaxCharWidth()
    {
        return (GetInnerWidth() - leftPadding - rightPadding) / UISettings.current.fontWidth;
    }

    /// <summary>
    /// The character width is read when the text is built, so a later resize does not rewrap text
    /// already set.
    /// </summary>
    public void SetRichText(RichTextBuilder richTextBuilder, int truncateLength = -1)
    {
        if (richTextBuilder == null)
        {
            return;
        }
        richTextBuilder.maxCharWidth = GetMaxCharWidth();
        var richText = richTextBuilder.Build(truncateLength);

        textBackgroundNode.text.enabled = true;
        textUnderlineNode.text.enabled = true;
        textStrikethroughNode.text.enabled = true;
        textNode.text.enabled = true;

        textNode.text.text = richText.richTextForeground;
        textBackgroundNode.text.text = richText.richTextBackground;
        textUnderlineNode.text.text = richText.richTextUnderline;
        textStrikethroughNode.text.text = richText.richTextStrikethrough;
        Validate();
    }

    public void ClearRichText()
    {
        textNode.text.text = "";
        textBackgroundNode.text.text = "";
        textUnderlineNode.text.text = "";
        textStrikethroughNode.text.text = "";
        Validate();
    }

    public void AppendRichText(RichTextBuilder richTextBuilder, int truncateLength = -1)
    {
        if (richTextBuilder == null)
        {
            return;
        }
        // When nothing is shown yet, appending is the same as setting, which avoids a leading
        // blank line.
        if (textNode.text.text.Length <= 0)
        {
            SetRichText(richTextBuilder, truncateLength);
            return;
        }
        richTextBuilder.maxCharWidth = GetMaxCharWidth();
        var richText = richTextBuilder.Build(truncateLength);

        // The same newline is added to every layer so all four keep matching line counts.
        textNode.text.text = textNode.text.text + "\n" + richText.richTextForeground;
        textBackgroundNode.text.text = textBackgroundNode.text.text + "\n" + richText.richTextBackground;
        textUnderlineNode.text.text = textUnderlineNode.text.text + "\n" + richText.richTextUnderline;
        textStrikethroughNode.text.text = textStrikethroughNode.text.text + "\n" + richText.richTextStrikethrough;
        Validate();
    }

    public void Validate()
    {
        int innerWidth = GetInnerWidth();
        int preferredWidth = (int)textNode.text.preferredWidth;
        int preferredHeight = (int)textNode.text.preferredHeight;

        int currentWidth = constWidth ? innerWidth : Math.Max(preferredWidth + leftPadding + rightPadding, innerWidth);
        // The content is never shorter than the viewport. The offset is clamped to that overflow:
        // height 50 and text 120 high give content 123 and at most 73 pixels of scroll.
        int currentHeight = Math.Max(preferredHeight + topPadding, heightPixels);

        background.rectTransform.sizeDelta = new Vector2(currentWidth, currentHeight);
        background.rectTransform.anchoredPosition = new Vector2(background.rectTransform.anchoredPosition.x,
            Math.Clamp(background.rectTransform.anchoredPosition.y, 0, currentHeight - heightPixels));

        textNode.rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
        textBackgroundNode.rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
        textUnderlineNode.rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
        textStrikethroughNode.rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
        textNode.rectTransform.anchoredPosition = new Vector2(leftPadding, -topPadding);
        textBackgroundNode.rectTransform.anchoredPosition = new Vector2(leftPadding, -topPadding);
        textUnderlineNode.rectTransform.anchoredPosition = new Vector2(leftPadding, -topPadding);
        // The strikethrough layer sits 2 pixels higher than the others.
        textStrikethroughNode.rectTransform.anchoredPosition = new Vector2(leftPadding, -topPadding + 2);

        inner.rectTransform.sizeDelta = new Vector2(innerWidth, heightPixels);
        inner.rectTransform.anchoredPosition = new Vector2(0, 0);
        insideBorder.rectTransform.sizeDelta = new Vector2(innerWidth + 2, heightPixels + 2);
        insideBorder.rectTransform.anchoredPosition = new Vector2(-1, 1);

        int barInnerHeight = heightPixels - 2;
        // The button height is the visible share of the content applied to the bar's inner height:
        // 50 / 123 * 48 rounds to 20.
        int buttonHeight = (int)Math.Round(heightPixels / (float)currentHeight * barInnerHeight);
        if (buttonHeight < minButtonHeight)
        {
            buttonHeight = minButtonHeight;
        }

        ValidateScrollBar(buttonHeight, barInnerHeight);
    }

    /// <summary>
    /// Turns the scroll fraction into a downward button offset, one pixel inside the bar. At 0.5,
    /// with a 48-pixel bar and a 20-pixel button, it moves 14 pixels, giving y = -15.
    /// </summary>
    private void ValidateScrollBar(int buttonHeight, int barInnerHeight)
    {
        int innerWidth = GetInnerWidth();

        scrollBar.rectTransform.sizeDelta = new Vector2(minButtonWidth + 2, heightPixels);
        scrollBar.rectTransform.anchoredPosition = new Vector2(innerWidth + scrollPadding, 0);

        int buttonPosition = (int)Math.Round(GetScroll() * (barInnerHeight - buttonHeight));

        scrollButton.rectTransform.sizeDelta = new Vector2(minButtonWidth, buttonHeight);
        scrollButton.rectTransform.anchoredPosition = new Vector2(innerWidth + scrollPadding + 1, -1 - buttonPosition);
    }

    /// <summary>
    /// Adds half the button height to the cursor's local y to find the top edge. It is clamped from
    /// -1 down to -heightPixels + 1 + buttonHeight, which is -29 for the example above.
    /// </summary>
    private void PlaceButtonAtMousePositionCenter(Vector2 mousePosition)
    {
        var buttonHeight = (int)scrollButton.rectTransform.sizeDelta.y;
        var scrollY = Math.Clamp((int)(handler.rectTransform.InverseTransformPoint(mousePosition).y + scrollButton.rectTransform.sizeDelta.y / 2), -heightPixels + 1 + buttonHeight, -1);
        scrollButton.rectTransform.anchoredPosition = new Vector2(scrollButton.rectTransform.anchoredPosition.x, scrollY);
    }

    private void PlaceButtonAtMousePositionRelative(Vector2 mousePosition, float relativePosition)
    {
        var buttonHeight = (int)scrollButton.rectTransform.sizeDelta.y;
        var scrollY = Math.Clamp((int)(handler.rectTransform.InverseTransformPoint(mousePosition).y - relativePosition), -heightPixels + 1 + buttonHeight, -1);
        scrollButton.rectTransform.anchoredPosition = new Vector2(scrollButton.rectTransform.anchoredPosition.x, scrollY);
    }

    /// <summary>
    /// Reverses the ValidateScrollBar mapping: y = -1 gives 0, and -29 gives 28 / 28 = 1.
    /// </summary>
    private float GetButtonScroll()
    {
        int barInnerHeight = heightPixels - 2;
        float buttonHeight = scrollButton.rectTransform.sizeDelta.y;
        return (-1 - scrollButton.rectTransform.anchoredPosition.y) / (barInnerHeight - buttonHeight);
    }

    public float GetScroll()
    {
        int preferredHeight = (int)textNode.text.preferredHeight;
        int currentHeight = Math.Max(preferredHeight + topPadding, heightPixels);
        if (currentHeight <= heightPixels)
        {
            return 0;
        }
        return Math.Clamp(background.rectTransform.anchoredPosition.y / (currentHeight - heightPixels), 0, 1);
    }

    /// <summary>
    /// Does nothing while the text fits. Otherwise Validate places the button again from the new
    /// offset, snapping it to a rounded pixel.
    /// </summary>
    public void SetScroll(float percentage)
    {
        int preferredHeight = (int)textNode.text.preferredHeight;
        int currentHeight = Math.Max(preferredHeight + topPadding, heightPixels);
        if (currentHeight <= heightPixels)
        {
            return;
        }

        percentage = Math.Clamp(percentage, 0, 1);
        background.rectTransform.anchoredPosition = new Vector2(background.rectTransform.anchoredPosition.x,
            percentage * (currentHeight - heightPixels));
        Validate();
    }

    /// <summary>
    /// Hides only the fill and border images. The text layers and the mask stay active.
    /// </summary>
    public void HideBackground()
    {
        background.image.enabled = false;
        insideBorder.image.enabled = false;
    }

    public void ShowBackground()
    {
        background.image.enabled = true;
        insideBorder.image.enabled = true;
    }

    /// <summary>
    /// This element holds no children: position clamps return 0, and attaching or detaching always
    /// fails.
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
}
