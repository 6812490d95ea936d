using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Specialization screen root (NewGameSpecializationUI). The scenario strip is built under its host
/// at runtime and paged by the prev and next pair; the selected scenario's texts and its "start
/// with" bullet rows fill the lower part.
/// </summary>
public class NewGameSpecializationFrame : NewGamePanelFrame
{
    [Header("Texts")]

    [SerializeField] public TextMeshProUGUI startWithLabel;
    public TextMeshProUGUI title;
    public TextMeshProUGUI tag;
    public TextMeshProUGUI description;
    public TextMeshProUGUI warning;

    [Header("Hosts (slots and bullet rows are built here at runtime)")]

    [SerializeField] public RectTransform stripSlots;
    public RectTransform bulletsHost;
    [SerializeField] public Button prevButton;
    public Image prevImage;
    [SerializeField] public Button nextButton;
    public Image nextImage;

    [Header("Skin: scenario slots (64x64)")]

    [SerializeField] public Sprite slotNormal;
    public Sprite slotSelected;

    [Header("Skin: scenario icons")]
    [Tooltip("Every scenario icon sprite; looked up by sprite name (iconKey, or \"icons_\" + scenario id).")]
    public Sprite[] icons;

    /// <summary>
    /// The first sprite whose name equals id exactly; null for a null array, a null or empty id,
    /// or no match.
    /// </summary>
    public Sprite FindIcon(string id)
    {
        if (icons == null || string.IsNullOrEmpty(id))
        {
            return null;
        }
        foreach (Sprite icon in icons)
        {
            if (icon != null && icon.name == id)
            {
                return icon;
            }
        }
        return null;
    }
}
