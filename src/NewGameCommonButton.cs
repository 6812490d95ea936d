/*
 * Builds a bordered button at runtime and keeps its border and label colours in step with its
 * hover and interactable state. Build creates the rect, background, two border images and a label,
 * adds the Button, then calls WireHover. WireHover attaches a hover slot whose callback sets
 * hovered and calls Refresh. SetInteractable also ends in Refresh, so the colour is recomputed
 * from both flags after each change rather than stored.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     A bordered button with a centred label, coloured by its hover and interactable state.
/// </summary>
[Serializable]
public class NewGameCommonButton
{
    public Button button;
    public Image background;
    public Image outer;
    public Image inner;
    public TextMeshProUGUI label;
    
    /// <summary>
    /// Kept out of serialization; the hover callback wired in WireHover sets it, and Refresh reads
    /// it.
    /// </summary>
    [NonSerialized]
    public bool hovered;

    public static NewGameCommonButton Build(
        NewGamePanelFrame frame, Transform parent, string name,
        float x, float y, float width, float height,
        string labelText, UnityEngine.Events.UnityAction onClick)
    {
        var c = new NewGameCommonButton();
        var root = NewGameUIElements.NewRect(parent, name, x, y, width, height);
        c.background = root.gameObject.AddComponent<Image>();
        c.background.color = NewGameStyle.BUTTON_BG;
        c.background.raycastTarget = true;
        c.outer = NewGameUIElements.NewImage(
            root, "Outer", 0f, 0f, width, height, frame.frame2Square, NewGameStyle.BUTTON_BORDER_COLOR);
        // The inner border sits 4 units inside the outer one on every side, and the label uses the
        // same box. For a 200x60 button that box is 192x52 at (4,4).
        const float insets = 4f;
        c.inner = NewGameUIElements.NewImage(
            root, "Inner", insets, insets, width - 2f * insets, height - 2f * insets,
            frame.frame2Square, NewGameStyle.BUTTON_BORDER_COLOR);
        c.label = NewGameUIElements.NewText(
            frame, root, "Label", insets, insets, width - 2f * insets, height - 2f * insets,
            FontLoader.FontRole.Lubrifont, 22f, NewGameStyle.BUTTON_BORDER_COLOR,
            TextAlignmentOptions.Center);
        WildNetworkUI.AutoSize(c.label, 12f);
        c.label.text = labelText;
        c.button = root.gameObject.AddComponent<Button>();
        c.button.targetGraphic = c.background;
        // There is no built-in transition; Refresh supplies the colour change from the hover and
        // interactable state.
        c.button.transition = Selectable.Transition.None;
        // A null onClick leaves the button with no listener.
        if (onClick != null)
            c.button.onClick.AddListener(onClick);
        c.WireHover(name);
        return c;
    }

    public void WireHover(string id)
    {
        // Without a Button there is nothing to hover, so no slot is added.
        if (button == null) return;
        var slot = button.GetComponent<WildNetworkSlot>();
        // An existing slot is reused, so calling WireHover again replaces its id and callback
        // instead of stacking components.
        if (slot == null)
            slot = button.gameObject.AddComponent<WildNetworkSlot>();
        slot.id = id;
        slot.onHover = (_, entering) => { hovered = entering; Refresh(); };
        Refresh();
    }

    public void SetInteractable(bool interactable)
    {
        if (button == null) return;
        button.interactable = interactable;
        Refresh();
    }

    public void Refresh()
    {
        if (button == null) return;
        // Disabled wins over hover: a disabled button shows the border colour at 30% alpha even
        // while hovered.
        var color =
            !button.interactable ? NewGameStyle.WithAlpha(NewGameStyle.BUTTON_BORDER_COLOR, 0.3f) :
            hovered ? NewGameStyle.BUTTON_HOVER : NewGameStyle.BUTTON_BORDER_COLOR;
        if (outer != null) outer.color = color;
        if (inner != null) inner.color = color;
        if (label != null) label.color = color;
    }
}
