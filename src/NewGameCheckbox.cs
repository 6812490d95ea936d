/*
 * Serializable set of one checkbox row's parts, which NewGameDifficultyUI wires, places, ticks and
 * dims.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class NewGameCheckbox
{
    public RectTransform root;
    public Button button;
    public Image border;
    public Image mark;
    public TextMeshProUGUI label;
    public CanvasGroup group;
}
