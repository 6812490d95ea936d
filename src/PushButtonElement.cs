/*
 * Builds a clickable push button from four render nodes under one handler: an inner face, a second
 * copy of the face, a text label and a frame. Pointer events on the face call Press and Release,
 * which skip repeats through a held flag and then drive Down and Up. Down and Up rotate the faces,
 * raise onDown or onUp and play a click. In momentary mode a press goes down and a release comes
 * up; in toggle mode each press flips the state and releases change nothing. Validate derives the
 * pixel size from a forced size or the text length and lays out the nodes, and ValidateSprite
 * picks the face sprite and text color.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PushButtonElement : PixelElement
{
    public readonly bool canMove;
    private readonly TreeNodeRender textNode;
    private readonly TreeNodeRender buttonFrameNode;
    private readonly TreeNodeRender buttonNode;
    private readonly TreeNodeRender buttonNode2;
    private int forceWidth;
    private int forceHeight;
    private bool isToggle;
    /// <summary>
    /// The shown state, changed only by Down and Up, so each real transition fires its callback
    /// once.
    /// </summary>
    private bool isDown;
    /// <summary>
    /// Checked by Press and Release only when checkLock is true, so pointer input is blocked while
    /// Activate and Reset still work.
    /// </summary>
    private bool isLocked;

    public Action onDown;
    public Action onUp;

    /// <summary>
    /// Used only for the first label setup; ValidateSprite replaces it when Validate runs at the
    /// end of the constructor.
    /// </summary>
    private Color32 buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightGray);
    private IndicatorElement.IndicatorColor currentColor;
    private IndicatorElement.IndicatorColor currentTextColor;
    private bool isLight;
    /// <summary>
    /// True between a Press and the next Release; a second press before a release, or a release
    /// without a press, returns early.
    /// </summary>
    private bool isButtonPressed;

    public bool canResize => false;
    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner => handler;
    public string text { get; private set; }
    public bool hasText => text != null && text.Count() > 0;

    public PushButtonElement()
    {
        handler = TreeNodeRender.Instantiate(this, "PushButton");

        // Until SetSize or the sizing SetText overload is called, the button stays 32 by 32 pixels
        // whatever its text.
        forceWidth = 32;
        forceHeight = 32;

        buttonNode = TreeNodeRender.Instantiate().SetParent(handler);
        buttonNode2 = TreeNodeRender.Instantiate().SetParent(handler);
        textNode = TreeNodeRender.InstantiateText().SetParent(handler);
        buttonFrameNode = TreeNodeRender.Instantiate().SetParent(handler);

        // Keeps the second face from catching pointer events, which are handled through
        // buttonNode's event handler.
        buttonNode2.image.raycastTarget = false;

        buttonNode.InitEventHandler();

        // text is still null here, so the label starts empty and disabled.
        textNode.text.text = text ?? "";
        textNode.text.color = buttonTextColor;
        textNode.text.fontStyle = TMPro.FontStyles.Bold;
        textNode.text.SetNativeSize();
        textNode.text.enabled = hasText;

        buttonFrameNode.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "push_button_frame");
        buttonFrameNode.image.enabled = true;

        // Validate at the end reloads the sprite unconditionally, so the face gets a sprite even
        // if this call sees no color change.
        SetColor(IndicatorElement.IndicatorColor.None);

        buttonNode.image.SetNativeSize();
        buttonNode2.image.SetNativeSize();

        buttonNode.image.enabled = true;
        buttonNode2.image.enabled = true;

        // Pressing calls Press; entering, leaving or lifting all call Release, so dragging off a
        // momentary button lifts it, and extra Release calls return early on the held flag.
        buttonNode.eventHandler.mouseDownFunc.Add((PointerEventData r) =>
        {
            Press();
            return true;
        });
        buttonNode.eventHandler.mouseEnterFunc.Add((PointerEventData r) =>
        {
            Release();
            return true;
        });
        buttonNode.eventHandler.mouseExitFunc.Add((PointerEventData r) =>
        {
            Release();
            return true;
        });

        buttonNode.eventHandler.mouseUpFunc.Add((PointerEventData r) =>
        {
            Release();
            return true;
        });

        Validate();
    }

    public IndicatorElement.IndicatorColor GetColor()
    {
        return currentColor;
    }

    public IndicatorElement.IndicatorColor GetTextColor()
    {
        return currentTextColor;
    }

    public PushButtonElement SetColor(IndicatorElement.IndicatorColor color)
    {
        // Reloads the face sprite and the text color only when the value actually changes;
        // SetTextColor below works the same way.
        if (color != currentColor)
        {
            currentColor = color;
            ValidateSprite();
        }
        return this;
    }

    public PushButtonElement SetTextColor(IndicatorElement.IndicatorColor color)
    {
        if (color != currentTextColor)
        {
            currentTextColor = color;
            ValidateSprite();
        }
        return this;
    }

    public bool IsLight()
    {
        return isLight;
    }

    public bool IsDark()
    {
        return !isLight;
    }

    public PushButtonElement Light()
    {
        if (isLight == false)
        {
            isLight = true;
            ValidateSprite();
        }
        return this;
    }

    public PushButtonElement Dark()
    {
        if (isLight == true)
        {
            isLight = false;
            ValidateSprite();
        }
        return this;
    }

    public PushButtonElement ToggleLight()
    {
        if (isLight == true)
        {
            Dark();
        }
        else
        {
            Light();
        }
        return this;
    }

    public bool IsDown()
    {
        return isDown;
    }

    /// <summary>
    /// Runs a full press and release with the lock ignored: a momentary button fires onDown then
    /// onUp with two clicks, and a toggle button flips its state. If a pointer press is already in
    /// progress, Press returns early and only the release step runs.
    /// </summary>
    public PushButtonElement Activate()
    {
        Press(false);
        Release(false);
        return this;
    }

    public PushButtonElement Reset()
    {
        // A toggle button that is down is flipped up by the press step, and the release step then
        // only clears the held flag. Any other button gets just the release, which lifts a
        // momentary button if a press is in progress and otherwise does nothing.
        if (isDown && isToggle)
        {
            Press(false);
            Release(false);
        }
        else
        {
            Release(false);
        }
        return this;
    }

    private void Down()
    {
        if (isDown == false)
        {
            isDown = true;
            // Moving the pivot to the bottom-right and scaling by -1 on both axes rotates the face
            // by 180 degrees while it covers the same rectangle. Up restores pivot (0, 1) and
            // scale 1.
            buttonNode.rectTransform.pivot = new Vector2(1, 0);
            buttonNode.rectTransform.localScale = new Vector2(-1, -1);
            buttonNode2.rectTransform.pivot = buttonNode.rectTransform.pivot;
            buttonNode2.rectTransform.localScale = buttonNode.rectTransform.localScale;
            onDown?.Invoke();

            AudioHelper.UIAudioClicked();
        }
    }

    private void Up()
    {
        if (isDown == true)
        {
            isDown = false;
            buttonNode.rectTransform.pivot = new Vector2(0, 1);
            buttonNode.rectTransform.localScale = new Vector2(1, 1);
            buttonNode2.rectTransform.pivot = buttonNode.rectTransform.pivot;
            buttonNode2.rectTransform.localScale = buttonNode.rectTransform.localScale;
            onUp?.Invoke();

            AudioHelper.UIAudioClicked();
        }
    }

    private void ValidateSprite()
    {
        buttonNode.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_inner", IndicatorElement.ColorString(currentColor, isLight));
        // The second face shares the first face's sprite; both depend on currentColor and isLight,
        // and the text color on currentTextColor and isLight.
        buttonNode2.image.sprite = buttonNode.image.sprite;
        textNode.text.color = RenderHandler.GetColorFromPalette(IndicatorElement.ColorText(currentTextColor, isLight));
    }

    public bool IsToggle()
    {
        return isToggle;
    }

    public PushButtonElement SetToggle(bool isToggle)
    {
        this.isToggle = isToggle;
        // Turning toggle mode off while down lifts the button and fires onUp; turning it on keeps
        // the current state.
        if (!isToggle && isDown)
        {
            Up();
        }
        return this;
    }

    public bool IsLocked()
    {
        return isLocked;
    }

    public PushButtonElement Lock()
    {
        isLocked = true;
        return this;
    }

    public PushButtonElement Unlock()
    {
        isLocked = false;
        return this;
    }

    /// <summary>
    /// Keeps the forced size; C# picks this overload for a one-argument call, so the sizing
    /// overload below runs only when a size is passed.
    /// </summary>
    public PushButtonElement SetText(string text)
    {
        this.text = text;
        Validate();
        return this;
    }

    /// <summary>
    /// A width or height of zero or less makes Validate size that axis from the text.
    /// </summary>
    public PushButtonElement SetText(string text, int width = -1, int height = -1)
    {
        this.text = text;
        forceWidth = width;
        forceHeight = height;
        Validate();
        return this;
    }

    public PushButtonElement SetSize(int width = -1, int height = -1)
    {
        forceWidth = width;
        forceHeight = height;
        Validate();
        return this;
    }

    /// <summary>
    /// The held flag is set before the lock check, so a locked button still needs a Release before
    /// it accepts the next press.
    /// </summary>
    private void Press(bool checkLock = true)
    {
        if (isButtonPressed == false)
        {
            isButtonPressed = true;
        }
        else
        {
            // Already pressed
            return;
        }

        if (isLocked && checkLock)
        {
            return;
        }

        // Momentary buttons go down on every press; toggle buttons alternate, going up if down and
        // down otherwise.
        if (!isToggle)
        {
            Down();
            return;
        }

        if (isDown)
        {
            Up();
            return;
        }

        Down();
    }

    private void Release(bool checkLock = true)
    {
        if (isButtonPressed == true)
        {
            isButtonPressed = false;
        }
        else
        {
            // Already released
            return;
        }

        if (isLocked && checkLock)
        {
            return;
        }

        // Only momentary buttons come up on release; a toggle button keeps the state its press
        // gave it.
        if (!isToggle)
        {
            Up();
        }
    }

    public void Validate()
    {
        ValidateSprite();

        textNode.text.text = text ?? "";
        textNode.text.enabled = hasText;

        // Text width is estimated as characters times the font cell width, not measured from the
        // rendered text.
        int textPixelWidth = (text?.Length ?? 0) * UISettings.current.fontWidth;
        int textPixelHeight = UISettings.current.fontHeight;
        int xOffset = 0;
        int yOffset = 0;

        if (forceWidth > 0)
        {
            widthPixels = forceWidth;
            // Centers the label, less 4 pixels for the face inset. For example, 2 characters at a
            // 6-pixel font width give 12, and a forced width of 32 gives (32 - 12) / 2 - 4 = 6.
            xOffset = (widthPixels - textPixelWidth) / 2 - 4;
        }
        else
        {
            // Without a forced width the label sits at offset 0 and 11 pixels are added; 2
            // characters at 6 pixels give a 23-pixel button.
            widthPixels = (text?.Length ?? 0) * UISettings.current.fontWidth + 7 + 4;
        }

        if (forceHeight > 0)
        {
            heightPixels = forceHeight;
            // A forced height centers the label vertically; an unforced height is one line plus 3
            // pixels with offset 0.
            yOffset = (heightPixels - textPixelHeight) / 2;
        }
        else
        {
            heightPixels = UISettings.current.fontHeight + 3;
        }

        // Keeps the label box from exceeding the button when a forced size is smaller than the
        // text.
        textPixelWidth = Mathf.Min(textPixelWidth, widthPixels);
        textPixelHeight = Mathf.Min(textPixelHeight, heightPixels);

        textNode.rectTransform.sizeDelta = new Vector2(textPixelWidth, textPixelHeight);
        // The face is inset 4 pixels on each side and the second face 5, while the frame covers
        // the full size; the label is shifted 1 pixel right and down from its computed offset.
        buttonNode.rectTransform.sizeDelta = new Vector2(widthPixels - 8, heightPixels - 8);
        buttonNode2.rectTransform.sizeDelta = new Vector2(widthPixels - 10, heightPixels - 10);
        buttonFrameNode.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);

        buttonNode.rectTransform.anchoredPosition = new Vector2(4, -4);
        buttonNode2.rectTransform.anchoredPosition = new Vector2(5, -5);
        textNode.rectTransform.anchoredPosition = new Vector2(xOffset + 1, -yOffset - 1);

        textNode.text.verticalAlignment = TMPro.VerticalAlignmentOptions.Middle;
        textNode.text.horizontalAlignment = TMPro.HorizontalAlignmentOptions.Center;
    }

    /// <summary>
    /// Does nothing; the size changes only through SetSize or SetText, in line with canResize being
    /// false.
    /// </summary>
    public void ResizePixels(int width, int height)
    {
    }

    /// <summary>
    /// The size is fixed by Validate, so the clamps keep the current size.
    /// </summary>
    public int WidthPixelsClamp(int width)
    {
        return widthPixels;
    }

    public int HeightPixelsClamp(int height)
    {
        return heightPixels;
    }

    /// <summary>
    /// The button reports no positional offsets, and Attach and Detach below refuse every child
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
}
