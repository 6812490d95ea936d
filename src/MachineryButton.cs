/*
 * Implements a clickable button that shows either a sliced style plate with an optional icon and
 * centered text, or a set of custom face sprites. Validate sizes the button from forced
 * dimensions, the face sprite size or the measured content, and places the child nodes. The
 * SelectableElement state hooks go through ApplyState to swap the plate sprite and tints, and
 * OnSelect runs the callback and then deselects. Hiding sets the size to zero and showing measures
 * it again, and both ask the enclosing container to lay out again.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MachineryButton : SelectableElement, MachineryWidget {
    // UI ELEMENTS
    private readonly TreeNodeRender plate;     // the button background, uses regular image
    private readonly TreeNodeRender iconNode;  // the button's icon
    private readonly TreeNodeRender textNode;  // the button's text

    // STATE
    private Action callback;
    private bool wasHover = false;

    /// support custom sprites

    private Sprite faceNormal, faceHover, facePressed, faceDisabled;
    /// <summary>
    /// A normal face marks custom-face mode; SetFaceSprites fills the other three faces whenever it
    /// sets the normal one.
    /// </summary>
    private bool hasFaceSet => faceNormal != null;

    // PROPERTIES
    public string text { get; private set; }
    public Sprite icon { get; private set; }
    public bool hasText => !string.IsNullOrEmpty(text);

    /// <summary>when true, the button always consumes the width of its parent (e.g. inside a panel)</summary>
    public bool fillWidth { get; set; } = false;
    public string description { get; set; }

    /// <summary>
    /// Values of 0 or below mean the size is measured automatically in Validate.
    /// </summary>
    private int forceWidth = -1, forceHeight = -1;

    public string onClickAudio = "interface_click";

    /// <summary>
    /// The text node is enabled only when the text is non-empty, so an icon-only button measures no
    /// text width.
    /// </summary>
    public MachineryButton(string text = null, Action callback = null, int width = -1, int height = -1): base("MachineryButton") {
        this.text = text;
        this.callback = callback;
        forceWidth = width; forceHeight = height;
        fillWidth = text != null; // a label-less icon-button shouldn't be stretched to panel width

        plate = TreeNodeRender.Instantiate().SetParent(handler);
        iconNode = TreeNodeRender.Instantiate().SetParent(handler);
        textNode = TreeNodeRender.InstantiateText().SetParent(handler);
        plate.InitEventHandler();
        plate.name = "Node (MachineryButton)";

        MachineryStyle.SetSliced(plate, MachineryStyle.ButtonNormal);
        iconNode.image.enabled = false;
        iconNode.image.raycastTarget = false;
        MachineryStyle.InitText(textNode, 7, MachineryStyle.BUTTON_TEXT, HorizontalAlignmentOptions.Center, false);
        textNode.text.text = text ?? "";
        textNode.text.enabled = hasText;

        Validate();
    }

    /// <summary>construct an icon-only button</summary>
    public MachineryButton(Sprite icon, Action callback = null, int size = 16): this(null, callback, size, size) {
        SetIcon(icon);
        fillWidth = false;
    }

    /// <summary>construct a button from explicit face sprites (normal, and optional hover/pressed/disabled)</summary>
    public MachineryButton(Sprite normal, Sprite hover, Sprite pressed, Sprite disabled, Action callback = null): this((string) null, callback) {
        fillWidth = false;
        SetFaceSprites(normal, hover, pressed, disabled);
    }

    /// <summary>construct a button whose faces come from an atlas: name, name_hl, name_c and name_d</summary>
    public static MachineryButton FromAtlas(string atlasPath, string name, Action callback = null) {
        return new MachineryButton(
            RenderHandler.LoadFromAtlas(atlasPath, name),
            RenderHandler.TryLoadFromAtlas(atlasPath, name + "_hl"),
            RenderHandler.TryLoadFromAtlas(atlasPath, name + "_c"),
            RenderHandler.TryLoadFromAtlas(atlasPath, name + "_d"),
            callback);
    }

    /// <summary>replace the button face sprites (hover/pressed/disabled fall back to normal)</summary>
    public MachineryButton SetFaceSprites(Sprite normal, Sprite hover = null, Sprite pressed = null, Sprite disabled = null) {
        faceNormal = normal;
        faceHover = hover != null ? hover : normal;
        facePressed = pressed != null ? pressed : normal;
        faceDisabled = disabled != null ? disabled : normal;
        plate.image.type = Image.Type.Simple;   // custom faces draw unsliced
        OnReset();
        return this;
    }

    /// <summary>
    /// After measuring again, the owning container is notified, because the text width changes the
    /// button width.
    /// </summary>
    public MachineryButton SetText(string text) {
        this.text = text;
        textNode.text.text = text ?? "";
        textNode.text.enabled = hasText && !isHidden;
        Validate();
        MachineryContainerUtils.NotifySizeChanged(this);
        return this;
    }

    public MachineryButton SetIcon(Sprite sprite) {
        icon = sprite;
        MachineryStyle.SetSimple(iconNode, sprite, Color.white);
        iconNode.image.enabled = sprite != null && !isHidden;
        Validate();
        return this;
    }
    public MachineryButton SetIcon(string atlasPath, string spriteName) => SetIcon(RenderHandler.LoadFromAtlas(atlasPath, spriteName));

    public MachineryButton SetCallback(Action callback) {
        this.callback = callback;
        return this;
    }

    public MachineryButton SetDescription(string description) {
        this.description = description;
        return this;
    }
    public MachineryButton SetFillWidth(bool fill) {
        fillWidth = fill;
        return this;
    }

    /// <summary>
    /// A height of -1 keeps the automatic height.
    /// </summary>
    public MachineryButton SetSize(int width, int height = -1) {
        forceWidth = width; forceHeight = height;
        Validate();
        return this;
    }

    /// <summary>
    /// Skipped while hidden so the zero size set by OnHide stays. Face mode uses the normal face's
    /// pixel size unless a size is forced, and it does not place the icon or text.
    /// </summary>
    public override void Validate() {
        if(isHidden)
            return;

        if(hasFaceSet) {
            widthPixels = forceWidth > 0 ? forceWidth : (int)faceNormal.rect.width;
            heightPixels = forceHeight > 0 ? forceHeight : (int)faceNormal.rect.height;
            MachineryStyle.Place(plate, 0, 0, widthPixels, heightPixels);
            return;
        }

        int textW = hasText ? MachineryStyle.TextWidth(textNode) : 0;
        int iconW = icon != null ? (int)icon.rect.width : 0;
        int iconH = icon != null ? (int)icon.rect.height : 0;
        // The content is the text plus the icon plus a 3-pixel gap when both are present; text 30
        // wide and an 8×8 icon give 41, so the auto width starts from max(16, 53) and the height
        // is max(16, 12) = 16.
        int contentW = textW + iconW + (hasText && icon != null ? 3 : 0);

        int autoWidth = Mathf.Max(16, contentW + 12);
        widthPixels = forceWidth > 0 ? forceWidth : MachineryStyle.Even(autoWidth);
        heightPixels = forceHeight > 0 ? forceHeight : Mathf.Max(16, iconH + 4);

        MachineryStyle.Place(plate, 0, 0, widthPixels, heightPixels);

        // A pressed, enabled button shifts its content down by one pixel; x starts at half of the
        // leftover width so the content is centered.
        int pressOffY = currentPreStatus == PreStatus.Press && !isDisabled ? 1 : 0;
        int x = (widthPixels - contentW) / 2;

        if(icon != null) {
            MachineryStyle.Place(iconNode, x, (heightPixels - iconH) / 2 + pressOffY, iconW, iconH);
            x += iconW + (hasText ? 3 : 0);
        }
        if(hasText) {
            MachineryStyle.Place(textNode, x, pressOffY, textW, heightPixels);
        }
    }

    /// <summary>
    /// The height stays forced or automatic; only the width is pinned.
    /// </summary>
    public override void ResizePixels(int width, int height) {
        // buttons keep their intrinsic height; only accept an explicit width
        forceWidth = width;
        Validate();
    }

    /// <summary>
    /// In face mode the incoming style sprite only signals the state and is swapped for the
    /// matching face; the disabled grey tint is used only when no separate disabled face exists.
    /// </summary>
    private void ApplyState(Sprite sprite, Color tint, Color textColor) {
        if(hasFaceSet) {
            bool isPressed = sprite == MachineryStyle.ButtonPressed;
            bool isHover = sprite == MachineryStyle.ButtonHover;
            sprite = isDisabled ? faceDisabled : isPressed ? facePressed : isHover ? faceHover : faceNormal;
            tint = isDisabled && faceDisabled == faceNormal ? MachineryStyle.BUTTON_DISABLED_TINT : Color.white;
        }
        plate.image.sprite = sprite;
        plate.image.color = tint;
        textNode.text.color = textColor;
        iconNode.image.color = isDisabled ? MachineryStyle.BUTTON_DISABLED_TINT : Color.white;
        Validate();
    }

    protected override void OnDefocus() {
        ApplyState(MachineryStyle.ButtonNormal, Color.white, MachineryStyle.BUTTON_TEXT);
        wasHover = false;
    }
    protected override void OnHover() {
        ApplyState(MachineryStyle.ButtonHover, Color.white, MachineryStyle.BUTTON_TEXT);
        wasHover = true;
    }
    protected override void OnPress() {
        ApplyState(MachineryStyle.ButtonPressed, Color.white, MachineryStyle.BUTTON_TEXT);
        if(wasHover && !string.IsNullOrEmpty(onClickAudio)) {
            AudioManager.Instance.Play(onClickAudio);
        }
        wasHover = false;
    }
    /// <summary>
    /// Deselect runs right after the callback so the selectable object can fire again on the next
    /// press.
    /// </summary>
    protected override void OnSelect() {
        callback?.Invoke();
        // one-shot button: deselect so the same selectable object can be pressed again
        Deselect();
    }
    protected override void OnDeselect() {
        // the hovering pointer still fires OnHover after a deselect, so nothing is reset here
    }
    /// <summary>
    /// Picks the disabled look or the normal look from the current enabled state.
    /// </summary>
    protected override void OnReset() {
        if(isDisabled) ApplyState(MachineryStyle.ButtonNormal, MachineryStyle.BUTTON_DISABLED_TINT, MachineryStyle.BUTTON_TEXT_DISABLED);
        else OnDefocus();
    }
    protected override void OnDisable() {
        // press/release are not raised on disabled graphics, so show the disabled look directly
        ApplyState(MachineryStyle.ButtonNormal, MachineryStyle.BUTTON_DISABLED_TINT, MachineryStyle.BUTTON_TEXT_DISABLED);
    }
    protected override void OnEnable() {
        OnDefocus();
    }

    /// <summary>
    /// The images are switched off and the size is set to zero before notifying, so the container
    /// lays out without this button.
    /// </summary>
    protected override void OnHide() {
        plate.image.enabled = false;
        iconNode.image.enabled = false;
        textNode.text.enabled = false;
        widthPixels = 0; heightPixels = 0;    // occupy no space in the container
        MachineryContainerUtils.NotifySizeChanged(this);
    }
    protected override void OnShow() {
        plate.image.enabled = true;
        iconNode.image.enabled = icon != null;
        textNode.text.enabled = hasText;
        Validate();
        MachineryContainerUtils.NotifySizeChanged(this);
    }

    /// <summary>
    /// A tooltip exists only when a description is set, and it shows that description as plain
    /// text.
    /// </summary>
    public override bool HasTooltip() => !string.IsNullOrEmpty(description);
    public override RichText GetTooltip() => new RichTextBuilder().Add(description).Build();
}
