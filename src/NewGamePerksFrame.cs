/*
 * Extends the shared panel frame with the perks screen's references. These are its texts, the
 * available and selected slot hosts with their paging arrows, and the perk slot, lock and
 * tooltip-lock sprites.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewGamePerksFrame : NewGamePanelFrame
{
    [Header("Texts")]

    [SerializeField] public TextMeshProUGUI instruction;

    [SerializeField] public TextMeshProUGUI availableLabel;
    [SerializeField] public TextMeshProUGUI selectedLabel;
    public TextMeshProUGUI pointsCounter;
    public TextMeshProUGUI perksCounter;

    [Header("Hosts (slots are built here at runtime)")]

    [SerializeField] public RectTransform availableSlots;

    /// <summary>
    /// Slots are built at runtime under availableSlots and selectedSlots. Each host has its own
    /// prev and next arrow pair.
    /// </summary>
    public RectTransform selectedSlots;
    [SerializeField] public Button prevButton;
    /// <summary>
    /// Each arrow Button is paired with an Image, as the difficulty screen does when it passes a
    /// button and image together to SetArrow.
    /// </summary>
    public Image prevImage;
    [SerializeField] public Button nextButton;
    public Image nextImage;

    [Tooltip("Arrows of the selected row; shown only when more than ten perks are picked.")]
    [SerializeField] public Button selectedPrevButton;

    public Image selectedPrevImage;
    [SerializeField] public Button selectedNextButton;
    public Image selectedNextImage;

    [Header("Skin: perk slots (64x72, base shadow included)")]

    [SerializeField] public Sprite perkSlotNormal;

    [SerializeField] public Sprite perkSlotHover;

    [Tooltip("16x18 lock drawn over an incompatible perk's icon.")]
    [SerializeField] public Sprite perkSlotLock;

    [Tooltip("The same lock in red, on the tooltip's \"Locked by perk\" line (NewGamePerkTooltip).")]
    [SerializeField] public Sprite perkTooltipLock;
}
