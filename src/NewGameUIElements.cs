/*
 * Static helpers that build the new-game panel's uGUI pieces in code: bare rects, images,
 * pixel-art fitting, TextMeshPro labels, single-line input fields, sprite-swap icon buttons and
 * tooltips. Every created rect is placed through WildNetworkUI.SetRect, and the text and input
 * builders take their fonts from the NewGamePanelFrame the caller passes in. Text and input
 * objects are built while inactive and switched on only at the end, so all their components are
 * added and configured before activation. Small state helpers colour the continue button and arrow
 * buttons and forward clicks to MainMenuUIController.OnAnyButtonClick.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class NewGameUIElements
{
  public static void ClearChildren (RectTransform container)
  {
    // A null container is a no-op.
    if (container == null) return;
    // Runs from the last index down. Destroy only takes effect at the end of the frame, so the old
    // children still count in childCount until then.
    for (int i = container.childCount - 1; i >= 0; i--)
      UnityEngine.Object.Destroy (container.GetChild (i).gameObject);
  }

  public static RectTransform NewRect (Transform parent, string name,
                                       float x, float y, float width, float height)
  {
    GameObject go = new GameObject (name, typeof (RectTransform));
    // worldPositionStays false makes the new rect take the parent's local space rather than keep a
    // world transform.
    go.transform.SetParent (parent, false);
    RectTransform rect = go.transform as RectTransform;
    WildNetworkUI.SetRect (rect, x, y, width, height);
    return rect;
  }

  public static Image NewImage (Transform parent, string name,
                                float x, float y, float width, float height,
                                Sprite sprite, Color color, bool raycast = false)
  {
    RectTransform rect = NewRect (parent, name, x, y, width, height);
    Image image = rect.gameObject.AddComponent<Image> ();
    WildNetworkUI.ApplySprite (image, sprite, color);
    // Raycasting is off by default, so decorative images do not catch pointer events meant for
    // controls underneath.
    image.raycastTarget = raycast;
    return image;
  }

  // The pixel art gets blown up by a whole number, so the size the art carries
  // is the size it keeps. Floored so it stays centred in its slot on the same
  // pixel grid.
  public static void FitPixelArt (Image image, float slotX, float slotY,
                                  float slotSize, float targetSize)
  {
    // Does nothing when there is no image or no sprite.
    if (image == null || image.sprite == null) return;
    float sourceWidth = image.sprite.rect.width;
    float sourceHeight = image.sprite.rect.height;
    float sourceMax = Mathf.Max (sourceWidth, sourceHeight);
    // Example: a 16x12 sprite with targetSize 50 gives 50/16 = 3.125, so factor 3 and a 48x36
    // rect. The minimum of 1 means art larger than the target is never shrunk.
    int factor = Mathf.Max (1, Mathf.RoundToInt (targetSize / sourceMax));
    float width = sourceWidth * factor;
    float height = sourceHeight * factor;
    // Example: a 64 slot and a 45 wide image leave (64-45)/2 = 9.5, floored to 9. In the 48x36
    // case the offsets are 8 and 14.
    float x = slotX + Mathf.Floor ((slotSize - width) * 0.5f);
    float y = slotY + Mathf.Floor ((slotSize - height) * 0.5f);
    WildNetworkUI.SetRect (image.rectTransform, x, y, width, height);
    // The rect already has the sprite's exact aspect, so aspect preservation is not needed.
    image.preserveAspect = false;
    image.type = Image.Type.Simple;
  }

  public static TextMeshProUGUI NewText (NewGamePanelFrame frame, Transform parent, string name,
                                         float x, float y, float width, float height,
                                         FontLoader.FontRole role, float size, Color color,
                                         TextAlignmentOptions alignment, bool wrap = false)
  {
    GameObject go = new GameObject (name, typeof (RectTransform));
    // The object stays inactive while its components are added. Activation callbacks then run only
    // once ChangeFontOnly and fontRole are set.
    go.SetActive (false);
    go.transform.SetParent (parent, false);
    WildNetworkUI.SetRect (go.transform as RectTransform, x, y, width, height);

    TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI> ();
    // Lubrifont uses fontLubrifont. Noto_Sans_Normal uses fontNotoRegular when it is loaded. Every
    // other case, including Normal without a regular font, falls back to fontNotoMedium.
    text.font = role == FontLoader.FontRole.Lubrifont
                  ? frame.fontLubrifont
                  : (role == FontLoader.FontRole.Noto_Sans_Normal && frame.fontNotoRegular != null)
                      ? frame.fontNotoRegular
                      : frame.fontNotoMedium;
    text.fontSize = size;
    text.color = color;
    text.alignment = alignment;
    text.enableWordWrapping = wrap;
    text.enableAutoSizing = false;
    // With auto-sizing off and Overflow mode, long text is drawn past the rect instead of being
    // shrunk or cut.
    text.overflowMode = TextOverflowModes.Overflow;
    text.raycastTarget = false;

    // TMPLocalizer's font swap only runs on a key change, which never happens
    // on a label filled in once, so the role is stated up front instead
    go.AddComponent<UnityEngine.Localization.Components.LocalizeStringEvent> ();
    TMPLocalizer localizer = go.AddComponent<TMPLocalizer> ();
    localizer.ChangeFontOnly = true;
    localizer.fontRole = role;

    go.SetActive (true);
    return text;
  }

  public static TMP_InputField NewInputField (NewGamePanelFrame frame, Transform parent, string name,
                                              float x, float y, float width, float height,
                                              FontLoader.FontRole role, float size, Color color,
                                              int characterLimit)
  {
    GameObject go = new GameObject (name, typeof (RectTransform));
    go.SetActive (false);
    go.transform.SetParent (parent, false);
    WildNetworkUI.SetRect (go.transform as RectTransform, x, y, width, height);

    // The background is invisible but still a raycast target, so the whole field rect takes
    // clicks; it also serves as the field's targetGraphic.
    Image background = go.AddComponent<Image> ();
    background.color = Color.clear;
    background.raycastTarget = true;

    // A full-size child with RectMask2D clips text scrolled past the field's edges.
    RectTransform textArea = NewRect (go.transform, "TextArea", 0f, 0f, width, height);
    textArea.gameObject.AddComponent<RectMask2D> ();

    TextMeshProUGUI text = NewText (frame, textArea, "Text", 0f, 0f, width, height,
                                    role, size, color, TextAlignmentOptions.Left, false);

    TMP_InputField field = go.AddComponent<TMP_InputField> ();
    field.targetGraphic = background;
    field.textViewport = textArea;
    field.textComponent = text;
    // The field's font and size are copied from the label, so typed text matches it.
    field.fontAsset = text.font;
    field.pointSize = size;
    field.lineType = TMP_InputField.LineType.SingleLine;
    field.characterLimit = characterLimit;
    field.customCaretColor = true;
    field.caretColor = color;
    // The selection highlight is the text colour at 35% alpha.
    field.selectionColor = NewGameStyle.WithAlpha (color, 0.35f);
    field.transition = Selectable.Transition.None;

    go.AddComponent<TMPInputFieldLocalizer> ().fontRole = role;
    go.SetActive (true);
    return field;
  }

  public static Button NewIconButton (Transform parent, string name,
                                      float x, float y, float size,
                                      Sprite normal, Sprite hover,
                                      string tooltip, UnityAction onClick)
  {
    // The image is a raycast target so the button can receive clicks.
    Image image = NewImage (parent, name, x, y, size, size, normal, Color.white, raycast: true);

    Button button = image.gameObject.AddComponent<Button> ();
    button.targetGraphic = image;
    // Hover and press show the hover sprite, while selected and disabled show the normal one. A
    // clicked button that keeps selection therefore does not stay highlighted.
    button.transition = Selectable.Transition.SpriteSwap;
    SpriteState states = button.spriteState;
    states.highlightedSprite = hover;
    states.pressedSprite = hover;
    states.selectedSprite = normal;
    states.disabledSprite = normal;
    button.spriteState = states;

    // A null onClick gives a button with no listener.
    if (onClick != null)
      button.onClick.AddListener (onClick);

    SetTooltip (image.gameObject, tooltip);
    return button;
  }

  // Empty text just turns the tooltip off.
  public static void SetTooltip (GameObject target, string tooltip)
  {
    if (target == null) return;
    CustomUITooltipTrigger trigger = target.GetComponent<CustomUITooltipTrigger> ();
    if (string.IsNullOrEmpty (tooltip))
    {
      // The existing trigger component is kept, only its text is cleared.
      if (trigger != null) trigger.tooltipText = null;
      return;
    }
    // The trigger is added once and reused on later calls.
    if (trigger == null) trigger = target.AddComponent<CustomUITooltipTrigger> ();
    trigger.tooltipText = tooltip;
  }

  public static void RefreshContinueLook (NewGamePanelFrame frame, bool hovered)
  {
    if (frame == null || frame.continueButton == null) return;
    // Greyed out through the frame's own alpha when there is nothing to continue,
    // so the slice reads unavailable without being blocked.
    Color color = !frame.continueButton.interactable
                    ? NewGameStyle.WithAlpha (NewGameStyle.BUTTON_BORDER_COLOR, 0.3f)
                    : (hovered ? NewGameStyle.BUTTON_HOVER : NewGameStyle.BUTTON_BORDER_COLOR);
    // Outer frame, inner frame and label all get the same colour.
    frame.continueOuter.color = color;
    frame.continueInner.color = color;
    frame.continueLabel.color = color;
  }

  public static void SetArrow (Button button, Image image, bool enabled)
  {
    if (button != null) button.interactable = enabled;
    // A disabled arrow is tinted white at 30% alpha. A null button or image is skipped on its own.
    if (image != null) image.color = new Color (1f, 1f, 1f, enabled ? 1f : 0.3f);
  }

  public static void PlayClick ()
  {
    // Without a MainMenuUIController instance this does nothing.
    if (MainMenuUIController.Instance != null)
      MainMenuUIController.Instance.OnAnyButtonClick ();
  }
}
