/*
 * Implements a single text label whose size follows its measured text. Every setter that can
 * change the measured size calls Validate, which measures the text and places the node. SetText
 * also tells the enclosing container that the size changed. WithInfoLink and SetStatus build rich
 * text on top of SetText.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// A text label widget.
/// </summary>
public class MachineryText : PixelElement, MachineryWidget
{
    public bool canResize => false;

    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }

    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner => handler;

    readonly TreeNodeRender textNode;

    /// <summary>
    /// When true, the label widens to any width a container requests; when false, it keeps its
    /// measured width.
    /// </summary>
    public bool fillWidth { get; set; } = true;
    int minHeight = 10;
    int requestedWidth;
    int naturalWidth;

    public MachineryText(string text = null, int size = 6,
        HorizontalAlignmentOptions alignment = HorizontalAlignmentOptions.Center, bool uppercase = true)
    {
        handler = TreeNodeRender.Instantiate(this, "MachineryText");
        textNode = TreeNodeRender.InstantiateText().SetParent(handler);
        MachineryStyle.InitText(textNode, size, MachineryStyle.BODY_TEXT, alignment, uppercase);
        if (text != null) SetText(text);
        Validate();
    }

    /// <summary>
    /// Appends a hoverable information mark: an info glyph linking to linkId, whose hover text
    /// the owner resolves lazily, so it may report values that change while the panel is shown.
    /// </summary>
    public MachineryText WithInfoLink(string linkId, System.Func<string> tooltip)
    {
        // The tooltip is kept in a shared table keyed by linkId, so reusing an id replaces the
        // earlier tooltip; the delegate is called on hover, not here.
        TMPIconHover.CustomLinks[linkId] = tooltip;
        string current = GetText();
        string link = "<link=\"" + linkId + "\"><sprite name=\"info\" tint=1></link>";
        SetText(string.IsNullOrEmpty(current) ? link : current + " " + link);
        // The label must receive raycasts for hover over the link to be detected, and the hover
        // component is added only once per label.
        textNode.text.raycastTarget = true;
        if (textNode.text.GetComponent<TMPIconHover>() == null)
            textNode.text.gameObject.AddComponent<TMPIconHover>();
        return this;
    }

    /// <summary>
    /// Sets the text as a label-and-value status line, the value in the value colour.
    /// </summary>
    public static MachineryText Status(string label, string value)
    {
        MachineryText t = new MachineryText();
        t.SetStatus(label, value);
        return t;
    }

    /// <summary>
    /// Replaces the text as a label-and-value status line, reusing this node.
    /// </summary>
    public MachineryText SetStatus(string label, string value)
    {
        // ToHtmlStringRGB gives six hex digits without alpha, which the colour tag below needs
        // after the '#'.
        string valueColor = ColorUtility.ToHtmlStringRGB(MachineryStyle.VALUE_TEXT);
        return SetText(label + ": <color=#" + valueColor + ">" + value + "</color>");
    }

    public string GetText()
    {
        return textNode.text.text;
    }

    public MachineryText SetText(string text)
    {
        textNode.text.text = text ?? "";
        Validate();
        // Notifying after Validate lets the containing layout read the new size.
        MachineryContainerUtils.NotifySizeChanged(this);
        return this;
    }

    public MachineryText SetColor(Color color)
    {
        textNode.text.color = color;
        return this;
    }

    public MachineryText SetSize(int size)
    {
        textNode.text.fontSize = size;
        Validate();
        return this;
    }

    public MachineryText SetAlignment(HorizontalAlignmentOptions alignment)
    {
        textNode.text.horizontalAlignment = alignment;
        return this;
    }

    public MachineryText SetUppercase(bool uppercase)
    {
        textNode.text.fontStyle = uppercase ? FontStyles.UpperCase : FontStyles.Normal;
        Validate();
        return this;
    }

    public MachineryText SetFillWidth(bool fill)
    {
        fillWidth = fill;
        Validate();
        return this;
    }

    public MachineryText SetMinHeight(int height)
    {
        minHeight = height;
        Validate();
        return this;
    }

    public void Validate()
    {
        naturalWidth = MachineryStyle.TextWidth(textNode);
        // Width example: text measuring 40 with a requested width of 100 gives 100 when filling,
        // 40 otherwise; height never goes below minHeight, 10 by default.
        widthPixels = fillWidth ? Mathf.Max(naturalWidth, requestedWidth) : naturalWidth;
        heightPixels = Mathf.Max(minHeight, MachineryStyle.TextHeight(textNode));
        MachineryStyle.Place(textNode, 0, 0, widthPixels, heightPixels);
    }

    public void ResizePixels(int width, int height)
    {
        // Only the width request is kept; the height always follows the text.
        requestedWidth = width;
        Validate();
    }

    /// <summary>
    /// A label holds no child elements, so attaching and detaching always fail.
    /// </summary>
    public bool Attach(PixelElement element) => false;
    public bool Detach(PixelElement element) => false;
    public int WidthPixelsClamp(int width) => widthPixels;
    public int HeightPixelsClamp(int height) => heightPixels;
    public int XClamp(int x) => 0;
    public int YClamp(int y) => 0;
}
