/*
 * Draws a fixed 10×10 indicator made of a frame sprite and an inner sprite inset by two pixels,
 * with the inner sprite chosen by a color and a light or dark state. SetColor, Light, Dark and
 * ToggleLight change that state, reload the inner sprite only when the value changes, and return
 * the element so calls can be chained. ColorText maps the same color and state to a text palette
 * entry. Attach and Detach always refuse, and the resize methods leave the fixed size unchanged.
 */
using System.Linq;
using UnityEngine;

public class IndicatorElement : PixelElement {
    public enum IndicatorColor {
        None = 0,
        Red,
        Orange,
        Yellow,
        Green,
        Cyan,
        Purple
    }
    /// <summary>
    /// Validate copies these into the reported size; the constructor fixes them at 10 and nothing
    /// else changes them.
    /// </summary>
    private int forceWidth;
    private int forceHeight;

    public readonly bool canMove;

    private readonly TreeNodeRender frameNode;
    private readonly TreeNodeRender node;

    public bool canResize => false;
    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner => handler;
    public string text { get; private set; }
    public bool hasText => text != null && text.Count() > 0;

    // active color
    private IndicatorColor currentColor = IndicatorColor.None;
    private IndicatorColor currentTextColor = IndicatorColor.None;
    private bool isLight = false;

    /// <summary>
    /// Builds the atlas sprite name from a "light" or "dark" prefix plus a color suffix; Cyan in
    /// the light state gives "light_cyan", and None gives just the prefix.
    /// </summary>
    public static string ColorString(IndicatorColor currentColor, bool isLight) {
        string name = isLight ? "light" : "dark";
        switch(currentColor) {
            case IndicatorColor.Red: {
                name += "_red";
                break;
            }
            case IndicatorColor.Orange: {
                name += "_orange";
                break;
            }
            case IndicatorColor.Yellow: {
                name += "_yellow";
                break;
            }
            case IndicatorColor.Green: {
                name += "_green";
                break;
            }
            case IndicatorColor.Cyan: {
                name += "_cyan";
                break;
            }
            case IndicatorColor.Purple: {
                name += "_purple";
                break;
            }
        }
        return name;
    }
    /// <summary>
    /// In the light state most colors map to a very dark shade, and Red, Orange and Purple all
    /// share VeryDarkRed; None falls to the default gray pair.
    /// </summary>
    public static RenderHandler.ColorPalette ColorText(IndicatorColor currentTextColor, bool isLight) {
        switch(currentTextColor) {
            case IndicatorColor.Red: {
                return isLight ?
                    RenderHandler.ColorPalette.VeryDarkRed : RenderHandler.ColorPalette.Red;
            }
            case IndicatorColor.Orange: {
                return isLight ?
                    RenderHandler.ColorPalette.VeryDarkRed : RenderHandler.ColorPalette.Orange;
            }
            case IndicatorColor.Yellow: {
                return isLight ?
                    RenderHandler.ColorPalette.VeryDarkGreen : RenderHandler.ColorPalette.Yellow;
            }
            case IndicatorColor.Green: {
                return isLight ?
                    RenderHandler.ColorPalette.VeryDarkGreen : RenderHandler.ColorPalette.Green;
            }
            case IndicatorColor.Cyan: {
                return isLight ?
                    RenderHandler.ColorPalette.VeryDarkCyan : RenderHandler.ColorPalette.Cyan;
            }
            case IndicatorColor.Purple: {
                return isLight ?
                    RenderHandler.ColorPalette.VeryDarkRed : RenderHandler.ColorPalette.Purple;
            }
            default: {
                return isLight ? RenderHandler.ColorPalette.VeryDarkGray : RenderHandler.ColorPalette.LightGray;
            }
        }
    }

    /// <summary>
    /// The inner node is created before the frame node, so the frame is drawn over the inner
    /// sprite.
    /// </summary>
    public IndicatorElement() {
        handler = TreeNodeRender.Instantiate(this, "PushButton");
        node = TreeNodeRender.Instantiate().SetParent(handler);
        frameNode = TreeNodeRender.Instantiate().SetParent(handler);

        forceWidth = 10;
        forceHeight = 10;

        node.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_inner", ColorString(currentColor, isLight));
        frameNode.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "indicator_frame");
        node.image.enabled = true;
        frameNode.image.enabled = true;

        SetColor(IndicatorColor.None);

        Validate();
    }

    public IndicatorColor GetColor() => currentColor;
    public IndicatorColor GetTextColor() => currentTextColor;
    /// <summary>
    /// Reloading only on a real change avoids an atlas lookup when the same color is set again.
    /// </summary>
    public IndicatorElement SetColor(IndicatorColor color) {
        if(color != currentColor) {
            currentColor = color;
            ValidateSprite();
        }
        return this;
    }
    public bool IsLight() => isLight;
    public bool IsDark() => !isLight;
    public IndicatorElement Light() {
        if(!isLight) {
            isLight = true;
            ValidateSprite();
        }
        return this;
    }
    public IndicatorElement Dark() {
        if(isLight) {
            isLight = false;
            ValidateSprite();
        }
        return this;
    }
    /// <summary>
    /// Routes through Light or Dark so the sprite reloads exactly once.
    /// </summary>
    public IndicatorElement ToggleLight() {
        if(isLight) {
            Dark();
        } else {
            Light();
        }
        return this;
    }

    private void ValidateSprite() {
        node.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_inner", ColorString(currentColor, isLight));
    }

    /// <summary>
    /// With the fixed 10×10 size, the inner sprite becomes 6×6 at (2, -2), leaving a 2-pixel border
    /// for the frame on every side.
    /// </summary>
    public void Validate() {
        ValidateSprite();

        widthPixels = forceWidth;
        heightPixels = forceHeight;

        node.rectTransform.sizeDelta = new Vector2(widthPixels - 4, heightPixels - 4);
        frameNode.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        node.rectTransform.anchoredPosition = new Vector2(2, -2);
    }
    public void ResizePixels(int width, int height) { }
    public bool Attach(PixelElement element) => false;
    public bool Detach(PixelElement element) => false;
    public int XClamp(int x) {
        return 0;
    }
    public int YClamp(int y) {
        return 0;
    }
    /// <summary>
    /// The size cannot be changed from outside, so clamping returns the current size.
    /// </summary>
    public int WidthPixelsClamp(int width) => widthPixels;
    public int HeightPixelsClamp(int height) => heightPixels;
}
