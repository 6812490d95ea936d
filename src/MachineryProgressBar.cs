/*
 * Draws an 8px-high framed bar whose fill covers value, a fraction clamped to 0..1, of the width
 * inside a 2px inset, rounded to whole pixels. The width is the forced width when that is
 * positive; otherwise it is at least 70px and, with fillWidth on, as wide as the last ResizePixels
 * request. Value, width and resize changes rerun Validate. Colour and fillWidth changes do not, so
 * a new fillWidth first shows at the next Validate.
 */
using System;
using UnityEngine;

/// <summary>
/// Pixel progress bar; the fill width is rounded to whole pixels.
/// </summary>
public class MachineryProgressBar : PixelElement, MachineryWidget
{
    private readonly TreeNodeRender frame;
    private readonly TreeNodeRender fill;
    private int requestedWidth;
    /// <summary>
    /// Zero or less means automatic width, so unlike the label's fixed width a 0 here is not used.
    /// </summary>
    private int forceWidth = -1;

    public bool canResize => false;
    public bool fillWidth { get; set; } = true;

    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }

    public TreeNodeRender handler { get; }
    public UnityEngine.RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner => handler;

    public float value { get; private set; }

    public MachineryProgressBar(float value = 0f, int width = -1) {
        this.value = Mathf.Clamp01(value);
        this.forceWidth = width;

        handler = TreeNodeRender.Instantiate(this, "MachineryProgressBar");
        frame = TreeNodeRender.Instantiate().SetParent(handler);
        fill = TreeNodeRender.Instantiate().SetParent(handler);

        MachineryStyle.SetSliced(frame, MachineryStyle.ProgressFrame);
        frame.image.raycastTarget = false;
        MachineryStyle.SetFlat(fill, MachineryStyle.PROGRESS_FILL);
        fill.image.raycastTarget = false;
        Validate();
    }

    /// <summary>Sets the filled fraction, clamped to 0..1.</summary>
    public MachineryProgressBar SetValue(float value) {
        this.value = Mathf.Clamp01(value);
        Validate();
        return this;
    }

    public MachineryProgressBar SetColor(Color color) {
        fill.image.color = color;
        return this;
    }

    public MachineryProgressBar SetWidth(int width) {
        forceWidth = width;
        Validate();
        return this;
    }

    /// <summary>
    /// Does not relayout; the new setting applies at the next Validate.
    /// </summary>
    public MachineryProgressBar SetFillWidth(bool fill) {
        fillWidth = fill;
        return this;
    }

    public void Validate() {
        // Example: with no forced width, a request of 120 gives 120 and a request of 40 gives 70;
        // with fillWidth off it is always 70.
        widthPixels = forceWidth > 0 ? forceWidth : Math.Max(70, fillWidth ? requestedWidth : 0);
        heightPixels = 8;

        MachineryStyle.Place(frame, 0, 0, widthPixels, heightPixels);

        int inset = 2;
        // Example: width 70 leaves 66 inside; value 0.5 fills 33, 0.01 rounds 0.66 up to 1, and
        // 0.005 rounds 0.33 down to 0, which hides the fill.
        int fillWidthPixels = Mathf.RoundToInt((widthPixels - 2 * inset) * value);
        fill.image.enabled = fillWidthPixels > 0;
        // The fill is 4px high, inset 2px from every edge.
        MachineryStyle.Place(fill, inset, inset, fillWidthPixels, heightPixels - 2 * inset);
    }

    public void ResizePixels(int width, int height) {
        // Only the width request is kept; the height is always 8.
        requestedWidth = width;
        Validate();
    }

    public bool Attach(PixelElement element) => false;
    public bool Detach(PixelElement element) => false;

    public int WidthPixelsClamp(int width) => widthPixels;
    public int HeightPixelsClamp(int height) => heightPixels;
    public int XClamp(int x) => 0;
    public int YClamp(int y) => 0;
}
