/*
 * Holds the difficulty screen's references on top of the shared panel frame: the host and page
 * arrows for the difficulty plates, and the two option checkboxes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewGameDifficultyFrame : NewGamePanelFrame
{
    [Header("Plates (built here at runtime)")]

    [SerializeField] public RectTransform platesHost;

    [SerializeField] public Button prevButton;

    public Image prevImage;
    [SerializeField] public Button nextButton;
    public Image nextImage;

    [Header("Options row")]

    [SerializeField] public RectTransform optionsHost;

    public NewGameCheckbox skipIntro;
    public NewGameCheckbox endless;
}
