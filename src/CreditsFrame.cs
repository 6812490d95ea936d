/*
 * Exposes inspector references to a scroll view, its content rectangle and its scrollbar.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsFrame : NewGamePanelFrame
{
    [Header("Scrolling column (sections built here at runtime)")]
    public ScrollRect scroll;
    public RectTransform content;
    public Scrollbar scrollbar;
}
