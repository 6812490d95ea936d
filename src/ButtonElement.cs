/*
 * Builds pixel-sized UI pieces: two clickable buttons that derive from SelectableElement and two
 * PixelElement boxes that hold no children. Each button creates its image and text child nodes
 * under the inherited handler. The constructor then applies the colour through SetColor and
 * ValidateColor, enables the element and sizes it through ResizePixels and Validate. Validate
 * takes its sizes from UISettings.current font metrics unless a positive width or height was
 * forced. The overridden hover, press, select and defocus hooks swap text colours, flip the sprite
 * to show a press, and run the stored callback. ColoredPixelElement draws a bordered panel and
 * EmptyPixelElement draws nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using Object = System.Object;

/// <summary>
/// Button with a main label at the top and a second, distance label at its bottom edge. It can show
/// an optional custom sprite from the "POICards" atlas in place of the standard coloured sprite,
/// and while isScanning is set it can animate dots through OnScanning.
/// </summary>
public class BannerLocationElement : SelectableElement {
    /// <summary>
    /// All three nodes are children of the inherited handler, but only buttonNode gets an event
    /// handler, so it is the node that receives pointer input.
    /// </summary>
    private readonly TreeNodeRender textNode;
    private readonly TreeNodeRender distTextNode;
    private readonly TreeNodeRender buttonNode;
    public string text { get; private set; }
    public string distText { get; private set; }
    /// <summary>
    /// A value above zero fixes that dimension in Validate. A value of -1, or any value at or below
    /// zero, makes Validate compute the size from the text and the font metrics.
    /// </summary>
    private int forceWidth;
    private int forceHeight;
    /// <summary>
    /// May be null; OnSelect uses a null-conditional call.
    /// </summary>
    private Action callback;
    /// <summary>
    /// Null means the standard sprite chosen by color. Set assigns this field, and ValidateColor
    /// only shows it while the element is enabled.
    /// </summary>
    private Sprite customSprite;

    /// <summary>
    /// True only for a non-null, non-empty string; Count() is the LINQ character count.
    /// </summary>
    public bool hasText => text != null && text.Count() > 0;
    /// <summary>
    /// Set from outside to start the dot animation in OnScanning; OnEnable and OnDisable both reset
    /// it to false.
    /// </summary>
    public bool isScanning { get; set; }

    public enum Color {
        None,
        Red,
        Green,
    }
    private Color color { get; set; }
    /// <summary>
    /// Unlike ButtonElement.SetColor there is no early return, so every call reloads the sprite and
    /// text colours for the current enabled state and then re-lays out the element through
    /// ValidateColor.
    /// </summary>
    public BannerLocationElement SetColor(Color color) {
        this.color = color;
        ValidateColor(isDisabled);
        return this;
    }
    /// <summary>
    /// Starting values only: ValidateColor overwrites these three fields on every colour change and
    /// every enable or disable.
    /// </summary>
    private Sprite buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_up");
    private Color32 buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightGray);
    private Color32 buttonTextColorSelect = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.White);
    /// <summary>
    /// Image.color multiplies the sprite, so customDefault dims a custom sprite to 80% while it is
    /// idle, and customSelect (white) shows any sprite untinted.
    /// </summary>
    private UnityEngine.Color customDefault = new UnityEngine.Color(0.8f, 0.8f, 0.8f);
    private UnityEngine.Color customSelect = new UnityEngine.Color(1f, 1f, 1f);

    /// <summary>
    /// The nodes are created first because SetColor → ValidateColor writes to them. ResizePixels
    /// then stores the width and height again (including -1) and calls Validate. The final Validate
    /// repeats that layout.
    /// </summary>
    public BannerLocationElement(string text = null, string distText = null, int width = -1, int height = -1, Action callback = null, Color color = Color.None)
        : base(null)
    {
        this.text = text;
        this.distText = distText;
        this.forceWidth = width;
        this.forceHeight = height;
        this.callback = callback;
        buttonNode = TreeNodeRender.Instantiate().SetParent(handler);
        textNode = TreeNodeRender.InstantiateText().SetParent(handler);
        distTextNode = TreeNodeRender.InstantiateText().SetParent(handler);

        buttonNode.InitEventHandler();

        // A null string is shown as empty, and the label is disabled entirely when there is no
        // text.
        textNode.text.text = text ?? "";
        textNode.text.color = buttonTextColor;
        textNode.text.fontStyle = TMPro.FontStyles.Bold;
        textNode.text.SetNativeSize();
        textNode.text.enabled = hasText;
        // Overflow mode together with disabled word wrapping keeps a long label on one line that
        // runs past its rect instead of wrapping.
        textNode.text.overflowMode = TMPro.TextOverflowModes.Overflow;
        textNode.text.enableWordWrapping = false;

        distTextNode.text.text = distText ?? "";
        distTextNode.text.color = buttonTextColor;
        distTextNode.text.fontStyle = TMPro.FontStyles.Bold;
        distTextNode.text.SetNativeSize();
        // The distance label's visibility follows hasText, the test on the main text, not on
        // distText.
        distTextNode.text.enabled = hasText;

        buttonNode.image.sprite = buttonUpSprite;
        buttonNode.image.SetNativeSize();

        SetColor(color).Enable();

        buttonNode.image.enabled = true;

        ResizePixels(width, height);

        Validate();
    }

    /// <summary>
    /// Dot-animation phase, cycling 0 → 1 → 2 → 0 on each OnScanning call.
    /// </summary>
    private int si;
    /// <summary>
    /// Both strings are replaced unconditionally, so omitting one clears it. A width or height of
    /// -1 keeps the current forced size. The new custom sprite is only stored here: it reaches
    /// buttonNode.image on the next ValidateColor (SetColor, OnEnable, OnDisable), and this method
    /// only resets the tint to white.
    /// </summary>
    public BannerLocationElement Set(string text = null, string distText = null, string customSpritePath = null, int width = -1, int height = -1) {
        this.text = text;
        this.distText = distText;
        if (width != -1) { this.forceWidth = width; }
        if (height != -1) { this.forceHeight = height; }
        textNode.text.text = text ?? "";
        textNode.text.fontStyle = TMPro.FontStyles.Bold;
        textNode.text.SetNativeSize();
        // The hidden check keeps Set from re-showing labels on a hidden element.
        textNode.text.enabled = hasText && !isHidden;

        distTextNode.text.text = distText ?? "";
        distTextNode.text.fontStyle = TMPro.FontStyles.Bold;
        distTextNode.text.SetNativeSize();
        distTextNode.text.enabled = hasText && !isHidden;

        if (customSpritePath != null) {
            customSprite = RenderHandler.LoadFromAtlas("POICards", customSpritePath);
        } else {
            customSprite = null;
        }
        buttonNode.image.color = customSelect;

        // ValidateText runs after the strings are written, so a disabled element ends with an
        // empty main label and "?" as distance. Validate then sizes from those displayed strings.
        ValidateText();
        Validate();
        return this;
    }

    public BannerLocationElement SetCallback(Action callback) {
        this.callback = callback;
        return this;
    }

    /// <summary>
    /// Sizes come from the displayed node strings, not from the stored text. A disabled button,
    /// whose main label is "", therefore auto-sizes to 0 + 7 + 4 = 11 pixels wide. Hidden elements
    /// keep their old layout.
    /// </summary>
    public override void Validate() {
        if (isHidden) { return; }
        int lenTextY = UISettings.current.fontHeight;
        int lenDistTextX = (distTextNode.text.text?.Length ?? 0) * UISettings.current.fontWidth;

        if (forceWidth > 0) {
            widthPixels = forceWidth;
        } else {
            // Auto width is the character count × fontWidth plus 11 pixels of padding; for
            // example, "Camp" with fontWidth 6 gives 4×6+11 = 35.
            widthPixels = (textNode.text.text?.Length ?? 0) * UISettings.current.fontWidth + 7 + 4;
        }

        if (forceHeight > 0) {
            heightPixels = forceHeight;
        } else {
            heightPixels = UISettings.current.fontHeight + 3;
        }

        // Label height is the font height, capped by a forced height smaller than one line.
        int textLenY = Mathf.Min(lenTextY, heightPixels);

        // The main label is one character narrower than the button and sits 4 pixels right of and
        // 3 pixels below the button's corner.
        textNode.rectTransform.sizeDelta = new Vector2(widthPixels - UISettings.current.fontWidth, textLenY);
        buttonNode.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        buttonNode.rectTransform.anchoredPosition = new Vector2(0f, 0f);
        textNode.rectTransform.anchoredPosition = new Vector2(4f, -3f);

        distTextNode.rectTransform.sizeDelta = new Vector2(lenDistTextX, textLenY);
        // Puts the distance label against the bottom edge; for example, height 11 and fontHeight 8
        // give y = -11+8-3 = -6.
        distTextNode.rectTransform.anchoredPosition = new Vector2(4f, -heightPixels + textLenY - 3);
    }
    /// <summary>
    /// Unlike Set, this stores the values as given, so passing -1 returns that dimension to
    /// auto-sizing.
    /// </summary>
    public override void ResizePixels(int width, int height) {
        this.forceHeight = height;
        this.forceWidth = width;
        Validate();
    }

    /// <summary>
    /// Set by OnHover and cleared by OnDefocus and OnPress, so the click sound plays only when a
    /// press follows a hover.
    /// </summary>
    bool wasHover = false;
    /// <summary>
    /// Restores idle colours and the unflipped transform; a custom sprite goes back to the dimmed
    /// customDefault tint.
    /// </summary>
    protected override void OnDefocus() {
        textNode.text.color = buttonTextColor;
        distTextNode.text.color = buttonTextColor;
        buttonNode.rectTransform.pivot = new Vector2(0f, 1f);
        buttonNode.rectTransform.localScale = new Vector2(1f, 1f);
        if (customSprite != null) {
            buttonNode.image.color = customDefault;
        } else {
            buttonNode.image.color = customSelect;
        }
        wasHover = false;
    }
    protected override void OnHover() {
        textNode.text.color = buttonTextColorSelect;
        distTextNode.text.color = buttonTextColorSelect;
        buttonNode.rectTransform.pivot = new Vector2(0f, 1f);
        buttonNode.rectTransform.localScale = new Vector2(1f, 1f);
        buttonNode.image.color = customSelect;
        wasHover = true;
    }
    /// <summary>
    /// The pressed look comes from mirroring the sprite in both axes. With the pivot moved to the
    /// opposite corner (1,0) and the scale at (-1,-1), the flipped image covers the same rect as
    /// the idle pivot (0,1). A custom sprite has the flip undone at once, so its art is never shown
    /// mirrored.
    /// </summary>
    protected override void OnPress() {
        textNode.text.color = buttonTextColorSelect;
        distTextNode.text.color = buttonTextColorSelect;
        buttonNode.rectTransform.pivot = new Vector2(1f, 0f);
        buttonNode.rectTransform.localScale = new Vector2(-1f, -1f);
        if (wasHover) { AudioHelper.UIAudioVintageClicked(); }
        if (customSprite != null) {
            buttonNode.rectTransform.pivot = new Vector2(0f, 1f);
            buttonNode.rectTransform.localScale = new Vector2(1f, 1f);
        }
        wasHover = false;
    }
    /// <summary>
    /// Runs the callback, then calls Deselect at once, so selection acts as a single click rather
    /// than a lasting state.
    /// </summary>
    protected override void OnSelect() {
        callback?.Invoke();
        Deselect();
    }
    protected override void OnDeselect() {
    }
    protected override void OnReset() {
        Defocus();
    }
    /// <summary>
    /// Switches to the disabled sprite and colours and stops the scanning animation.
    /// </summary>
    protected override void OnDisable() {
        ValidateColor(true);
        isScanning = false;
    }
    protected override void OnEnable() {
        ValidateColor(false);
        isScanning = false;
    }
    /// <summary>
    /// Disabled shows an empty main label and "?" as distance; enabled restores the stored strings.
    /// Callers run Validate afterwards so the widths follow.
    /// </summary>
    private void ValidateText() {
        if (isDisabled) {
            textNode.text.text = "";
            distTextNode.text.text = "?";
        } else {
            textNode.text.text = text;
            distTextNode.text.text = distText;
        }
    }
    /// <summary>
    /// Inside this method isDisabled is the parameter, which hides the inherited property;
    /// ValidateText at the end reads the property. The disabled branches leave
    /// buttonTextColorSelect unchanged.
    /// </summary>
    private void ValidateColor(bool isDisabled) {
        if (isDisabled) {
            switch (color) {
                case Color.Red:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_disabled_red");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightRed);
                    break;
                case Color.Green:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_disabled_green");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightGreen);
                    break;
                default:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_disabled");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightGray);
                    break;
            }
        } else {
            switch (color) {
                case Color.Red:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_up_red");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.White);
                    buttonTextColorSelect = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.DarkRed);
                    break;
                case Color.Green:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_up_green");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.White);
                    buttonTextColorSelect = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.DarkGreen);
                    break;
                default:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_up");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.White);
                    buttonTextColorSelect = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.Gray);
                    break;
            }
        }
        // While enabled, a custom sprite overrides the enum colours with light-gray text and a
        // white hover colour.
        if (customSprite != null && !isDisabled) {
            buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightGray);
            buttonTextColorSelect = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.White);
        }
        buttonNode.image.sprite = buttonUpSprite;
        textNode.text.color = buttonTextColor;
        distTextNode.text.color = buttonTextColor;
        // Replaces the coloured sprite with the custom one, dimmed by customDefault until hover.
        if (customSprite != null && !isDisabled) {
            buttonNode.image.sprite = customSprite;
            buttonNode.image.color = customDefault;
        }
        ValidateText();
        Validate();
    }

    /// <summary>
    /// Hides and shows only the child nodes. OnShow enables both labels even when their text is
    /// empty.
    /// </summary>
    protected override void OnHide() {
        buttonNode.image.enabled = false;
        textNode.text.enabled = false;
        distTextNode.text.enabled = false;
    }
    protected override void OnShow() {
        buttonNode.image.enabled = true;
        textNode.text.enabled = true;
        distTextNode.text.enabled = true;
    }

    /// <summary>
    /// si advances on every call, even when not scanning. While scanning, the main label shows 1, 2
    /// or 3 dots according to si and the distance shows "?", and Validate re-sizes an auto-width
    /// button to the dot count.
    /// </summary>
    public void OnScanning() {
        if (isScanning) {
            distTextNode.text.text = "?";
            switch (si) {
                case 0:
                    textNode.text.text = ".";
                    break;
                case 1:
                    textNode.text.text = "..";
                    break;
                default:
                    textNode.text.text = "...";
                    break;
            }
            Validate();
        }
        si++;
        si %= 3;
    }
}

/// <summary>
/// Single-label button with centred text, six colour schemes, a click sound played by name, and an
/// optional tooltip built from description.
/// </summary>
public class ButtonElement : SelectableElement {
    private readonly TreeNodeRender textNode;
    private readonly TreeNodeRender buttonNode;
    public string text { get; private set; }
    private int forceWidth;
    private int forceHeight;
    private Action callback;
    /// <summary>
    /// Sound name passed to AudioManager.Instance.Play when a press follows a hover.
    /// </summary>
    public string onClickAudio;

    public bool hasText => text != null && text.Count() > 0;
    public string description { get; set; }

    public enum Color {
        None,
        Red,
        Green,
        Blue,
        Orange,
        Purple,
    }
    public Color color { get; private set; }
    /// <summary>
    /// The early return means the constructor's default Color.None, which equals the property's
    /// initial value, skips ValidateColor. The field initializers below already hold the values of
    /// the enabled None case.
    /// </summary>
    public ButtonElement SetColor(Color color) {
        if (color == this.color) { return this; }
        this.color = color;
        ValidateColor(isDisabled);
        return this;
    }
    private Sprite buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_up");
    private Color32 buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.White);
    private Color32 buttonTextColorSelect = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.Gray);

    public ButtonElement(string text = null, int width = -1, int height = -1, Action callback = null, Color color = Color.None, string onClickAudio = "interface_click") 
        : base(null) 
    {
        this.text = text;
        this.forceWidth = width;
        this.forceHeight = height;
        this.callback = callback;
        this.onClickAudio = onClickAudio;
        buttonNode = TreeNodeRender.Instantiate().SetParent(handler);
        textNode = TreeNodeRender.InstantiateText().SetParent(handler);

        buttonNode.InitEventHandler();
        // Names the node so it can be told apart in the scene hierarchy.
        buttonNode.name = "Node (Button)";

        textNode.text.text = text ?? "";
        textNode.text.color = buttonTextColor;
        textNode.text.fontStyle = TMPro.FontStyles.Bold;
        textNode.text.SetNativeSize();
        textNode.text.enabled = hasText;

        buttonNode.image.sprite = buttonUpSprite;
        buttonNode.image.SetNativeSize();

        SetColor(color).Enable();

        buttonNode.image.enabled = true;

        ResizePixels(width, height);

        Validate();
    }
    /// <summary>
    /// Returns at once when the text is unchanged, so a new width or height passed with the same
    /// text is ignored; use ResizePixels instead.
    /// </summary>
    public ButtonElement Set(string text = null, int width = -1, int height = -1) {
        if (text == this.text) { return this; }
        this.text = text;
        if (width != -1) { this.forceWidth = width; }
        if (height != -1) { this.forceHeight = height; }
        textNode.text.text = text ?? "";
        textNode.text.fontStyle = TMPro.FontStyles.Bold;
        textNode.text.SetNativeSize();
        textNode.text.enabled = hasText && !isHidden;

        Validate();
        return this;
    }
    public ButtonElement SetCallback(Action callback) {
        this.callback = callback;
        return this;
    }

    /// <summary>
    /// Sizes from the stored text, not from the node string. With a forced width the label is
    /// offset toward the middle; with auto width the offsets stay 0 and the rect, 2 pixels smaller
    /// than the button, sits at (1,-1).
    /// </summary>
    public override void Validate() {
        if (isHidden) { return; }
        int lenText = (text?.Length ?? 0) * UISettings.current.fontWidth;
        int lenTextX = UISettings.current.fontHeight;
        int offsetX = 0;
        int offsetY = 0;


        if (forceWidth > 0) {
            widthPixels = forceWidth;
            // For example, width 60 with a 5-character text at fontWidth 6 gives lenText 30 and
            // offsetX = 15-4 = 11, so the label is anchored at x = 12.
            offsetX = (widthPixels - lenText) / 2 - 4;
        } else {
            widthPixels = (text?.Length ?? 0) * UISettings.current.fontWidth + 7 + 4;
        }

        if (forceHeight > 0) {
            heightPixels = forceHeight;
            // For example, height 20 with fontHeight 8 gives offsetY 6, so the label is anchored
            // at y = -7.
            offsetY = (heightPixels - lenTextX) / 2;
        } else {
            heightPixels = UISettings.current.fontHeight + 3;
        }

        lenText = Mathf.Min(lenText, widthPixels);
        lenTextX = Mathf.Min(lenTextX, heightPixels);

        textNode.rectTransform.sizeDelta = new Vector2(widthPixels - 2, heightPixels - 2);
        buttonNode.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        buttonNode.rectTransform.anchoredPosition = new Vector2(0f, 0f);
        textNode.rectTransform.anchoredPosition = new Vector2(offsetX+1, -offsetY-1);
        // The centre alignment is reapplied on every layout pass, after the rect is placed.
        textNode.text.verticalAlignment = TMPro.VerticalAlignmentOptions.Middle;
        textNode.text.horizontalAlignment = TMPro.HorizontalAlignmentOptions.Center;
    }
    /// <summary>
    /// Stores the values as given, so -1 switches that dimension back to auto-size.
    /// </summary>
    public override void ResizePixels(int width, int height) {
        this.forceHeight = height;
        this.forceWidth = width;
        Validate();
    }

    bool wasHover = false;
    protected override void OnDefocus() {
        textNode.text.color = buttonTextColor;
        buttonNode.rectTransform.pivot = new Vector2(0f, 1f);
        buttonNode.rectTransform.localScale = new Vector2(1f, 1f);
        wasHover = false;
    }
    protected override void OnHover() {
        textNode.text.color = buttonTextColorSelect;
        buttonNode.rectTransform.pivot = new Vector2(0f, 1f);
        buttonNode.rectTransform.localScale = new Vector2(1f, 1f);
        wasHover = true;
    }
    /// <summary>
    /// The same two-axis flip as BannerLocationElement, with no custom-sprite exception here.
    /// </summary>
    protected override void OnPress() {
        textNode.text.color = buttonTextColorSelect;
        buttonNode.rectTransform.pivot = new Vector2(1f, 0f);
        buttonNode.rectTransform.localScale = new Vector2(-1f, -1f);
        if (wasHover) { AudioManager.Instance.Play(onClickAudio); }
        wasHover = false;
    }
    protected override void OnSelect() {
        callback?.Invoke();
        Deselect();
    }
    protected override void OnDeselect() {
    }
    protected override void OnReset() {
        Defocus();
    }
    /// <summary>
    /// OnDisable and OnEnable pass the target state explicitly instead of reading the inherited
    /// property.
    /// </summary>
    protected override void OnDisable() {
        ValidateColor(true);
    }
    protected override void OnEnable() {
        ValidateColor(false);
    }

    /// <summary>
    /// Enabled schemes use white text and a darker hover colour of the same hue; disabled schemes
    /// use a lighter text colour and keep the last hover colour. This method does not re-run
    /// Validate because colours do not change the size.
    /// </summary>
    private void ValidateColor(bool isDisabled) {
        if (isDisabled) {
            switch (color) {
                case Color.Red:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_disabled_red");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightRed);
                    break;
                case Color.Green:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_disabled_green");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightGreen);
                    break;
                case Color.Blue:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_disabled_blue");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightBlue);
                    break;
                case Color.Orange:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_disabled_orange");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightOrange);
                    break;
                case Color.Purple:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_disabled_purple");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightPurple);
                    break;
                default:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_disabled");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightGray);
                    break;
            }
        } else {
            switch (color) {
                case Color.Red:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_up_red");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.White);
                    buttonTextColorSelect = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.DarkRed);
                    break;
                case Color.Green:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_up_green");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.White);
                    buttonTextColorSelect = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.DarkGreen);
                    break;
                case Color.Blue:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_up_blue");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.White);
                    buttonTextColorSelect = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.DarkBlue);
                    break;
                case Color.Orange:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_up_orange");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.White);
                    buttonTextColorSelect = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.DarkOrange);
                    break;
                case Color.Purple:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_up_purple");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.White);
                    buttonTextColorSelect = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.DarkPurple);
                    break;
                default:
                    buttonUpSprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_up");
                    buttonTextColor = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.White);
                    buttonTextColorSelect = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.Gray);
                    break;
            }
        }
        buttonNode.image.sprite = buttonUpSprite;
        textNode.text.color = buttonTextColor;
    }

    protected override void OnHide() {
        buttonNode.image.enabled = false;
        textNode.text.enabled = false;
    }
    protected override void OnShow() {
        buttonNode.image.enabled = true;
        textNode.text.enabled = true;
    }

    public ButtonElement SetDescription(string description) {
        this.description = description;
        return this;
    }

    /// <summary>
    /// Null description gives null?.Length, which compares false against 0, so no tooltip.
    /// </summary>
    public override bool HasTooltip() {
        return description?.Length > 0;
    }

    /// <summary>
    /// Wraps the description as a single run, with every palette argument None and every boolean
    /// flag false.
    /// </summary>
    public override RichText GetTooltip() {
        return new RichTextBuilder(100)
            .Add(description, RenderHandler.ColorPalette.None, "", false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None)
            .Build(-1);
    }
}

/// <summary>
/// Fixed panel: a background sprite with a border image drawn one pixel larger on every side. A
/// mouse-down on the background raises its parent window, and the panel accepts no children.
/// </summary>
public class ColoredPixelElement : PixelElement {
    private readonly TreeNodeRender background;
    private readonly TreeNodeRender insideBorder;
    public bool canResize { get; }
    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner => handler;

    private int maxWidth;
    private int maxHeight;
    private int minWidth;
    private int minHeight;
    /// <summary>
    /// Starts at the minimum size; the maximums matter only when canResize is true.
    /// </summary>
    public ColoredPixelElement(int minWidth, int minHeight, int maxWidth, int maxHeight, bool canResize) {
        this.widthPixels = minWidth;
        this.heightPixels = minHeight;
        this.canResize = canResize;
        this.handler = TreeNodeRender.Instantiate(this, "Element");
        this.maxWidth = maxWidth;
        this.maxHeight = maxHeight;
        this.minWidth = minWidth;
        this.minHeight = minHeight;
        background = TreeNodeRender.Instantiate().SetParent(handler);
        insideBorder = TreeNodeRender.Instantiate().SetParent(handler);
        background.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_inner", "button_disabled_orange");
        background.image.SetNativeSize();
        background.InitEventHandler();
        // FindParentWindow may yield null, in which case the click raises nothing.
        background.eventHandler.mouseDownFunc.Add(r => {
            background.FindParentWindow()?.ToFront();
            return true;
        });
        insideBorder.image.sprite = RenderHandler.LoadFromAtlas("Window/border", "inside");
        insideBorder.image.SetNativeSize();
        background.image.enabled = true;
        insideBorder.image.enabled = true;
        Validate();
    }

    /// <summary>
    /// With canResize, requests are clamped to the range, for example min 10, max 50 and a request
    /// of 80 gives 50. Math.Clamp throws when min exceeds max. Without canResize the current size
    /// is returned, so ResizePixels leaves the size unchanged.
    /// </summary>
    public int WidthPixelsClamp(int width) {
        return canResize ? Math.Clamp(width, minWidth, maxWidth) : widthPixels;
    }

    public int HeightPixelsClamp(int height) {
        return canResize ? Math.Clamp(height, minHeight, maxHeight) : heightPixels;
    }

    public void ResizePixels(int width, int height) {
        widthPixels = WidthPixelsClamp(width);
        heightPixels = HeightPixelsClamp(height);
        Validate();
    }

    /// <summary>
    /// The border is 2 pixels larger and shifted left and up by one pixel, so it overhangs the
    /// background by one pixel on each side.
    /// </summary>
    public void Validate() {
        background.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        insideBorder.rectTransform.sizeDelta = new Vector2(widthPixels + 2, heightPixels + 2);
        insideBorder.rectTransform.anchoredPosition = new Vector2(-1f, 1f);
    }

    /// <summary>
    /// Both position clamps return 0 for any input.
    /// </summary>
    public int XClamp(int x) {
        return 0;
    }

    public int YClamp(int y) {
        return 0;
    }

    /// <summary>
    /// Attach and Detach refuse every element, so the panel never holds children.
    /// </summary>
    public bool Attach(PixelElement element) {
        return false;
    }

    public bool Detach(PixelElement element) {
        return false;
    }
}

/// <summary>
/// Invisible spacer with only a handler node and no images. The parameterless form is a resizable
/// 0×0 box.
/// </summary>
public class EmptyPixelElement : PixelElement {
    public bool canResize { get; }
    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner => handler;
    public EmptyPixelElement() : this(0, 0, true) { }

    public EmptyPixelElement(int width, int height, bool canResize = false) {
        this.widthPixels = width;
        this.heightPixels = height;
        this.canResize = canResize;
        this.handler = TreeNodeRender.Instantiate(this, "Element");
    }

    /// <summary>
    /// A resizable box clamps negative sizes to 0 with no upper bound; a fixed box keeps its size.
    /// </summary>
    public int WidthPixelsClamp(int width) {
        return canResize ? Math.Max(width, 0) : widthPixels;
    }

    public int HeightPixelsClamp(int height) {
        return canResize ? Math.Max(height, 0) : heightPixels;
    }

    public void ResizePixels(int width, int height) {
        widthPixels = WidthPixelsClamp(width);
        heightPixels = HeightPixelsClamp(height);
        Validate();
    }

    /// <summary>
    /// Nothing is drawn, so there is nothing to lay out.
    /// </summary>
    public void Validate() { }

    public int XClamp(int x) {
        return 0;
    }

    public int YClamp(int y) {
        return 0;
    }

    public bool Attach(PixelElement element) {
        return false;
    }

    public bool Detach(PixelElement element) {
        return false;
    }
}
