/*
 * Shows a 10px-high notched plate with either a single line of text or a centered sprite, never
 * both, because setting one clears the other. The width comes from the measured text or the icon
 * plus padding, passed through MachineryStyle.Even, unless SetWidth fixed it. The label holds no
 * children and ignores resize, attach and detach requests. Its size changes only through SetText,
 * SetIcon and SetWidth, each of which reruns Validate.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Small notched plate showing either a text or an icon.
/// </summary>
public class MachineryLabel : PixelElement
{
    private readonly TreeNodeRender plate;
    private readonly TreeNodeRender textNode;
    private readonly TreeNodeRender iconNode;

    /// <summary>
    /// text and icon are mutually exclusive; Validate chooses the icon layout whenever icon is
    /// non-null.
    /// </summary>
    private string text;
    private Sprite icon;

    public bool canResize => false;

    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }

    public TreeNodeRender handler { get; }
    public UnityEngine.RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner => handler;

    /// <summary>
    /// -1 means automatic width; any value of 0 or more is used as given.
    /// </summary>
    private int fixedWidth = -1;

    public MachineryLabel(string text = null) {
        handler = TreeNodeRender.Instantiate(this, "MachineryLabel");
        plate = TreeNodeRender.Instantiate().SetParent(handler);
        textNode = TreeNodeRender.InstantiateText().SetParent(handler);
        iconNode = TreeNodeRender.Instantiate().SetParent(handler);

        MachineryStyle.SetSliced(plate, MachineryStyle.PlateNotched, MachineryStyle.LABEL_PLATE);
        plate.image.raycastTarget = false;
        MachineryStyle.InitText(textNode, 6, MachineryStyle.LABEL_TEXT, HorizontalAlignmentOptions.Center, true);
        iconNode.image.enabled = false;
        iconNode.image.raycastTarget = false;

        if (text != null) SetText(text);
        Validate();
    }

    // -- Content --------------------------------------------------------------

    public static MachineryLabel Icon(Sprite sprite) => new MachineryLabel(null).SetIcon(sprite);
    public static MachineryLabel Power() => Icon(MachineryStyle.IconPower);
    public static MachineryLabel Note() => Icon(MachineryStyle.IconNote);

    public string GetText() => text;

    /// <summary>
    /// Unlike SetIcon and SetWidth, this setter also calls NotifySizeChanged after re-measuring.
    /// </summary>
    public MachineryLabel SetText(string text) {
        this.text = text;
        icon = null;
        // The text component gets an empty string for null, and null or empty text also hides it.
        textNode.text.text = text ?? "";
        textNode.text.enabled = !string.IsNullOrEmpty(text);
        iconNode.image.enabled = false;
        Validate();
        MachineryContainerUtils.NotifySizeChanged(this);
        return this;
    }

    public MachineryLabel SetIcon(Sprite sprite) {
        icon = sprite;
        text = null;
        textNode.text.enabled = false;
        MachineryStyle.SetSimple(iconNode, sprite, Color.white);
        // A null sprite hides the icon; Validate then takes the text branch with no text and uses
        // the 32px minimum.
        iconNode.image.enabled = sprite != null;
        Validate();
        return this;
    }

    public MachineryLabel SetIcon(string atlasPath, string spriteName) =>
        SetIcon(RenderHandler.LoadFromAtlas(atlasPath, spriteName));

    public MachineryLabel SetPlateColor(Color color) {
        plate.image.color = color;
        return this;
    }

    public MachineryLabel SetTextColor(Color color) {
        textNode.text.color = color;
        return this;
    }

    public MachineryLabel SetWidth(int width) {
        fixedWidth = width;
        Validate();
        return this;
    }

    // -- Layout ---------------------------------------------------------------

    public void Validate() {
        // Height is always 10; only the width is measured.
        heightPixels = 10;

        int contentWidth;
        // Icon width is the sprite width plus 6, at least 21: a 16px sprite gives 22 and an 8px
        // sprite gives 21.
        if (icon != null) contentWidth = Math.Max(21, (int) icon.rect.width + 6);
        else {
            // Text width is the measured width plus 12, at least 32: text 30px wide gives 42, text
            // 10px wide gives 32, and empty text gives 32.
            contentWidth = string.IsNullOrEmpty(text) ? 0 : MachineryStyle.TextWidth(textNode) + 12;
            contentWidth = Math.Max(contentWidth, 32);
        }

        // A fixed width replaces the measured one entirely, even when it is narrower than the
        // content.
        widthPixels = fixedWidth >= 0 ? fixedWidth : MachineryStyle.Even(contentWidth);

        MachineryStyle.Place(plate, 0, 0, widthPixels, heightPixels);
        // The text node covers the whole plate, so its center alignment centers the text.
        MachineryStyle.Place(textNode, 0, 0, widthPixels, heightPixels);

        if (icon != null) {
            int w = (int) icon.rect.width, h = (int) icon.rect.height;
            // The icon keeps its native pixel size and is centered; with a fixed width narrower
            // than the sprite, its x offset becomes negative.
            MachineryStyle.Place(iconNode, (widthPixels - w) / 2, (heightPixels - h) / 2, w, h);
        }
    }

    /// <summary>
    /// Size comes only from content and SetWidth, so container resize requests are ignored.
    /// </summary>
    public void ResizePixels(int width, int height) { }
    public bool Attach(PixelElement element) => false;
    public bool Detach(PixelElement element) => false;

    public int WidthPixelsClamp(int width) => widthPixels;
    public int HeightPixelsClamp(int height) => heightPixels;
    public int XClamp(int x) => 0;
    public int YClamp(int y) => 0;
}
