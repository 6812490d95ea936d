/*
 * Component on a new-game panel's root that holds references shared by the difficulty and perks
 * screens. These are the panel, the header, the back and continue buttons, the arrow sprites, the
 * bordered frame sprite and the default fonts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewGamePanelFrame : MonoBehaviour
{
    [Header("Panel")]

    [SerializeField] public RectTransform panel;
    /// <summary>
    /// NewGameDifficultyUI writes localized text into headerTitle and continueLabel each time it
    /// builds a window.
    /// </summary>
    public TextMeshProUGUI headerTitle;
    public Button backButton;

    [Header("Continue button")]

    [SerializeField] public Button continueButton;

    public Image continueOuter;
    public Image continueInner;
    public TextMeshProUGUI continueLabel;

    [Header("Skin: arrows (32x32; the back button reuses the prev pair)")]

    [SerializeField] public Sprite arrowPrevNormal;

    [SerializeField] public Sprite arrowPrevHover;
    [SerializeField] public Sprite arrowNextNormal;
    [SerializeField] public Sprite arrowNextHover;

    /// <summary>
    /// NewGameCommonButton and the difficulty plates also draw their borders with this sprite.
    /// </summary>
    [Tooltip("6x6 white frame, 2px border, square corners, sliced 2. Drawn by the generator; the Continue button borders.")]
    [SerializeField] public Sprite frame2Square;

    [Header("Skin: fonts (editor-time defaults, TMPLocalizer swaps per locale)")]

    [SerializeField] public TMP_FontAsset fontLubrifont;

    public TMP_FontAsset fontNotoMedium;
    public TMP_FontAsset fontNotoRegular;
}
