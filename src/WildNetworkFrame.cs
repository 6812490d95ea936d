/*
 * Holds the upgrade window's scene references and skin sprites, with a lookup that finds an
 * upgrade icon whose sprite name equals the upgrade id. WildNetworkSlot is a small component that
 * forwards pointer hover and left-click events to callbacks, tagged with its id. Whatever builds
 * the window assigns each slot's id, onClick and onHover; the slot keeps no other state.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Holds the scene references and skin assets of the network upgrade window.
/// </summary>
public class WildNetworkFrame : MonoBehaviour
{
    [Header("Dynamic hosts")]
    public RectTransform tabBar;
    public ScrollRect scroll;
    public RectTransform gridContent;

    [Header("Info column")]
    public TextMeshProUGUI infoTitle;
    public TextMeshProUGUI infoSubtitle;
    public TextMeshProUGUI infoDescription;
    public TextMeshProUGUI infoCooldown;
    public TextMeshProUGUI infoMessage;
    public TextMeshProUGUI fundsLabel;
    public TextMeshProUGUI fundsValue;
    public TextMeshProUGUI favorLabel;
    public TextMeshProUGUI favorValue;

    [Header("Use / Unlock button")]
    public Button useButton;
    public Image useOuterBorder; // 2px border (frame2Square)
    public Image useInnerBorder; // 4px border (frame4)
    public TextMeshProUGUI useLabel;
    public TextMeshProUGUI usePrice;

    [Header("Skin: tabs (256x42 exports, sliced 4)")]
    public Sprite tabNormal;
    public Sprite tabHover;
    public Sprite tabActive;

    [Header("Skin: cards (exports, sliced 4)")]
    public Sprite cardPlate;
    public Sprite cardHeaderPlate;

    [Header("Skin: slots (84x84 exports)")]
    public Sprite slotFrame;
    public Sprite slotInset;
    public Sprite slotBorderNormal;
    public Sprite slotBorderPurchased;
    public Sprite slotBorderHover;
    public Sprite priceTagNormal;
    public Sprite priceTagUnavailable;
    public Sprite connector;
    [Tooltip("Padlock overlay for demo-locked upgrades.")]
    public Sprite padlock;

    [Header("Skin: window chrome")]
    public Sprite windowFrame;
    public Sprite headerBar;
    public Sprite crossNormal;
    public Sprite crossHover;
    public Sprite scrollTrack;
    public Sprite scrollThumb;
    [Tooltip("6x6 white frame, 2px border, square corners, sliced 2. Drawn by the generator; the Use button borders.")]
    public Sprite frame2Square;

    [Header("Skin: fonts (editor-time defaults, TMPLocalizer swaps per locale)")]
    public TMP_FontAsset fontLubrifont;
    public TMP_FontAsset fontNotoMedium;

    [Header("Skin: upgrade icons")]
    [Tooltip("Every sprite of networkIcons.png; looked up by sprite name, which matches the upgrade id.")]
    public Sprite[] icons;

    /// <summary>
    /// Scans linearly and returns the first sprite whose name equals id exactly, so the match is
    /// case-sensitive and the earlier of two duplicates wins. Returns null for a null array, a null
    /// or empty id, or no match; null entries are skipped.
    /// </summary>
    public Sprite FindIcon(string id)
    {
        if (icons == null || string.IsNullOrEmpty(id))
        {
            return null;
        }

        foreach (var icon in icons)
        {
            if (icon != null && icon.name == id)
            {
                return icon;
            }
        }

        return null;
    }
}

/// <summary>Hover/click relay shared by tabs and slots.</summary>
public class WildNetworkSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// Passed back unchanged in every callback, so one listener can tell tabs and slots apart by
    /// it.
    /// </summary>
    public string id;
    public Action<string> onClick;
    /// <summary>
    /// Receives true on pointer enter and false on pointer exit or when the component is disabled.
    /// </summary>
    public Action<string, bool> onHover;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (onHover != null)
        {
            onHover(id, true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (onHover != null)
        {
            onHover(id, false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Right and middle clicks return here before onClick is checked.
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        if (onClick != null)
        {
            onClick(id);
        }
    }

    void OnDisable()
    {
        // Sends hover-off when the slot is disabled, so a listener showing hover state for this id
        // is reset if the slot is hidden while under the pointer. This can follow an exit's false,
        // so listeners may receive false twice.
        if (onHover != null)
        {
            onHover(id, false);
        }
    }
}
