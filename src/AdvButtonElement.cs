/*
 * Implements a clickable UI button made of two render nodes, an image node and a text node, both
 * parented to the element's handler. Validate sets the size, either from forced values or from the
 * text length and font metrics, and resizes and places both nodes. The base element's state
 * callbacks swap the image sprite and text color for each state. When a state has no sprite of its
 * own, the normal sprite is tinted with that state's fallback color instead. Selecting runs the
 * callback and deselects at once, and a non-empty description enables a one-color tooltip.
 */
using System;
using System.Linq;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AdvButtonElement : SelectableElement
{
    private readonly TreeNodeRender textNode;
    private readonly TreeNodeRender buttonNode;

    public string text { get; private set; }

    public bool hasText =>
        text != null &&
        text.Count() > 0;

    /// <summary>
    /// Forced size in pixels; any value of zero or below makes Validate derive that dimension
    /// instead.
    /// </summary>
    private int forceWidth;
    private int forceHeight;

    public Sprite spriteNormal { get; private set; }
    public Sprite spriteHighlight { get; private set; }
    public Sprite spriteClicked { get; private set; }
    public Sprite spriteDisabled { get; private set; }

    public string description { get; set; }

    private Action callback;
    public string onClickAudio;

    /// <summary>
    /// Passing a sprite leaves the highlight, clicked and disabled sprites null, so those states
    /// draw the given sprite with a fallback tint. Without one, all four default sprites are loaded
    /// from the atlas.
    /// </summary>
    public AdvButtonElement(Sprite normalSprite = null, string text = null, int width = -1, int height = -1,
        Action callback = null, string onClickAudio = "interface_click") : base(null)
    {
        this.text = text;
        forceWidth = width;
        forceHeight = height;
        this.callback = callback;
        this.onClickAudio = onClickAudio;

        spriteNormal = normalSprite != null ? normalSprite : RenderHandler.LoadFromAtlas("Window/elements_inner", "default");
        spriteHighlight = normalSprite != null ? null : RenderHandler.LoadFromAtlas("Window/elements_inner", "default_hl");
        spriteClicked = normalSprite != null ? null : RenderHandler.LoadFromAtlas("Window/elements_inner", "default_c");
        spriteDisabled = normalSprite != null ? null : RenderHandler.LoadFromAtlas("Window/elements_inner", "default_d");

        buttonNode = TreeNodeRender.Instantiate().SetParent(handler);
        textNode = TreeNodeRender.InstantiateText().SetParent(handler);

        buttonNode.InitEventHandler();
        buttonNode.name = "Node (AdvButton)";

        textNode.text.text = text ?? "";
        textNode.text.color = buttonTextColorNormal;
        textNode.text.fontStyle = FontStyles.Bold;
        textNode.text.SetNativeSize();

        textNode.text.enabled = hasText;

        buttonNode.image.sprite = spriteNormal;
        buttonNode.image.color = fallbackNormalColor;
        buttonNode.image.SetNativeSize();

        // Enable runs before the image is switched on and sized, so the node starts in its normal
        // colors.
        Enable();
        buttonNode.image.enabled = true;
        // Stores width and height as the forced size, so the default -1 means automatic sizing.
        ResizePixels(width, height);

        Validate();
    }

    /// <summary>
    /// Returns early when the text is unchanged, so width and height are then not applied either. A
    /// width or height of -1 keeps the current forced value rather than resetting it.
    /// </summary>
    public AdvButtonElement Set(string text = null, int width = -1, int height = -1)
    {
        if (text == this.text)
        {
            return this;
        }

        this.text = text;

        if (width != -1)
        {
            forceWidth = width;
        }

        if (height != -1)
        {
            forceHeight = height;
        }

        textNode.text.text = text ?? "";
        textNode.text.fontStyle = FontStyles.Bold;
        textNode.text.SetNativeSize();

        // A hidden button keeps its text off; OnShow turns it back on.
        textNode.text.enabled = hasText && !isHidden;

        Validate();

        return this;
    }

    public AdvButtonElement SetCallback(Action callback)
    {
        this.callback = callback;
        return this;
    }

    public override void Validate()
    {
        // A hidden button keeps its old size until Validate runs again after it is shown.
        if (isHidden)
        {
            return;
        }

        if (forceWidth > 0)
        {
            widthPixels = forceWidth;
        }
        else
        {
            // Auto width is the character count times the effective font width plus 11; for
            // example, "OK" at a font width of 6 gives 2 * 6 + 7 + 4 = 23 pixels.
            widthPixels = 
                ((text?.Length ?? 0) * UISettings.current.effectiveFontWidth) +
                7 +
                4;
        }
        
        if (forceHeight > 0)
        {
            heightPixels = forceHeight;
        }
        else
        {
            // Auto height is font height plus 3.
            heightPixels = 
                UISettings.current.fontHeight +
                3;
        }

        // The text box is 2 pixels smaller and offset by (1, -1), which leaves a 1-pixel inset on
        // every side of the button image.
        textNode.rectTransform.sizeDelta = new Vector2(widthPixels - 2, heightPixels - 2);
        buttonNode.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        
        buttonNode.rectTransform.anchoredPosition = new Vector2(0, 0);
        textNode.rectTransform.anchoredPosition = new Vector2(1, -1);
        
        textNode.text.verticalAlignment = VerticalAlignmentOptions.Middle;
        textNode.text.horizontalAlignment = HorizontalAlignmentOptions.Center;
    }

    /// <summary>
    /// Unlike Set, this overwrites both forced values, so passing -1 here switches that dimension
    /// back to automatic sizing.
    /// </summary>
    public override void ResizePixels(int width, int height)
    {
        forceHeight = height;
        forceWidth = width;
        
        Validate();
    }

    /// <summary>
    /// Only the normal sprite repaints at once; the other setters take effect at the next state
    /// change.
    /// </summary>
    public AdvButtonElement SetSpriteNormal(Sprite sprite)
    {
        spriteNormal = sprite;
        ApplyCurrentState();
        return this;
    }

    public AdvButtonElement SetSpriteHighlight(Sprite sprite)
    {
        spriteHighlight = sprite;
        return this;
    }

    public AdvButtonElement SetSpriteClicked(Sprite sprite)
    {
        spriteClicked = sprite;
        return this;
    }

    public AdvButtonElement SetSpriteDisabled(Sprite sprite)
    {
        spriteDisabled = sprite;
        return this;
    }
    
    public AdvButtonElement SetFallbackHighlightColor(Color32 color)
    {
        fallbackHighlightColor = color;
        return this;
    }

    public AdvButtonElement SetFallbackClickedColor(Color32 color)
    {
        fallbackClickedColor = color;
        return this;
    }

    public AdvButtonElement SetFallbackDisabledColor(Color32 color)
    {
        fallbackDisabledColor = color;
        return this;
    }

    /// <summary>
    /// White leaves a sprite untinted; the three greys darken the normal sprite for the highlight,
    /// clicked and disabled states when those have no sprite.
    /// </summary>
    private Color32 fallbackNormalColor = new Color32(255, 255, 255, 255);
    private Color32 fallbackHighlightColor = new Color32(200, 200, 200, 255);
    private Color32 fallbackClickedColor = new Color32(160, 160, 160, 255);
    private Color32 fallbackDisabledColor = new Color32(100, 100, 100, 255);

    /// <summary>
    /// Set by hover and cleared on press or defocus, so the click sound plays only for a press that
    /// follows a hover.
    /// </summary>
    private bool wasHover;

    /// <summary>
    /// Text colors per state; normal and clicked share the same value.
    /// </summary>
    private Color32 buttonTextColorNormal = new Color32(178, 107, 78, 255);
    private Color32 buttonTextColorHighlight = new Color32(214, 155, 102, 255);
    private Color32 buttonTextColorClicked = new Color32(178, 107, 78, 255);
    private Color32 buttonTextColorDisabled = new Color32(125, 125, 125, 255);

    /// <summary>
    /// A state sprite that exists is drawn with the white normal color, so it is never tinted.
    /// </summary>
    private void ApplyStateSprite(Sprite stateSprite, Color32 fallbackTint)
    {
        // A missing state sprite falls back to the normal sprite tinted with the state's color.
        var spriteToDraw = stateSprite;
        if (spriteToDraw == null)
        {
            buttonNode.image.sprite = spriteNormal;
            buttonNode.image.color = fallbackTint;
        }
        else
        {
            buttonNode.image.sprite = spriteToDraw;
            buttonNode.image.color = fallbackNormalColor;
        }
    }

    /// <summary>
    /// Priority is disabled, then pressed, then hovered, then normal, so a disabled button never
    /// shows the hover or press look.
    /// </summary>
    private void ApplyCurrentState()
    {
        if (isDisabled)
        {
            ApplyStateSprite(spriteDisabled, fallbackDisabledColor);
        }
        else if (currentPreStatus == PreStatus.Press)
        {
            ApplyStateSprite(spriteClicked, fallbackClickedColor);
        }
        else if (currentPreStatus == PreStatus.Hover)
        {
            ApplyStateSprite(spriteHighlight, fallbackHighlightColor);
        }
        else
        {
            buttonNode.image.sprite = spriteNormal;
            buttonNode.image.color = fallbackNormalColor;
        }
    }

    protected override void OnDefocus()
    {
        textNode.text.color = buttonTextColorNormal;
        // Each state puts the pivot back at the top-left corner and the scale back to 1.
        buttonNode.rectTransform.pivot = new Vector2(0, 1);
        buttonNode.rectTransform.localScale = new Vector2(1, 1);
        ApplyStateSprite(spriteNormal, fallbackNormalColor);
        wasHover = false;
    }

    protected override void OnHover()
    {
        textNode.text.color = buttonTextColorHighlight;
        buttonNode.rectTransform.pivot = new Vector2(0, 1);
        buttonNode.rectTransform.localScale = new Vector2(1, 1);
        ApplyStateSprite(spriteHighlight, fallbackHighlightColor);
        wasHover = true;
    }

    protected override void OnPress()
    {
        textNode.text.color = buttonTextColorClicked;
        buttonNode.rectTransform.pivot = new Vector2(0, 1);
        buttonNode.rectTransform.localScale = new Vector2(1, 1);
        ApplyStateSprite(spriteClicked, fallbackClickedColor);

        if (wasHover)
        {
            AudioManager.Instance.Play(onClickAudio);
        }

        wasHover = false;
    }

    /// <summary>
    /// Deselecting straight after the callback means the button never stays in a selected state
    /// between clicks.
    /// </summary>
    protected override void OnSelect()
    {
        callback?.Invoke();
        Deselect();
    }

    protected override void OnDeselect()
    {
    }

    protected override void OnReset()
    {
        Defocus();
    }

    protected override void OnDisable()
    {
        ApplyStateSprite(spriteDisabled, fallbackDisabledColor);
        textNode.text.color = buttonTextColorDisabled;
    }

    protected override void OnEnable()
    {
        buttonNode.image.sprite = spriteNormal;
        buttonNode.image.color = fallbackNormalColor;
        textNode.text.color = buttonTextColorNormal;
    }

    protected override void OnHide()
    {
        buttonNode.image.enabled = false;
        textNode.text.enabled = false;
    }

    protected override void OnShow()
    {
        buttonNode.image.enabled = true;
        textNode.text.enabled = true;
    }

    /// <summary>
    /// Expects four sprites named with the suffixes "_hl", "_c" and "_d" next to the base name,
    /// then repaints for the current state.
    /// </summary>
    public AdvButtonElement SetSprite(string atlasPath, string spriteName)
    {
        spriteNormal = RenderHandler.LoadFromAtlas(atlasPath, spriteName);
        spriteHighlight = RenderHandler.LoadFromAtlas(atlasPath, spriteName + "_hl");
        spriteClicked = RenderHandler.LoadFromAtlas(atlasPath, spriteName + "_c");
        spriteDisabled = RenderHandler.LoadFromAtlas(atlasPath, spriteName + "_d");
        ApplyCurrentState();
        return this;
    }


    public AdvButtonElement SetDescription(string description)
    {
        this.description = description;
        return this;
    }

    public override bool HasTooltip()
    {
        // A null or empty description means no tooltip.
        return (description?.Length ?? 0) > 0;
    }

    public override RichText GetTooltip()
    {
        // Builds the description as a single run with no palette color; 100 is the builder's
        // starting capacity.
        var builder = new RichTextBuilder(100);
        builder.Add(description, RenderHandler.ColorPalette.None);

        return builder.Build(-1);
    }
}
