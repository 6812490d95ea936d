/*
 * Tints a TextMeshPro label to follow pointer state: highlight while hovered, pressed while held,
 * normal otherwise. isHovered carries hover across a press so release picks the right color, and
 * Awake and OnDisable both reset to normal.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonTextColor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    private readonly Color normal = new Color32(138, 191, 187, 255);
    private readonly Color highlight = new Color32(224, 208, 155, 255);
    private readonly Color pressed = new Color32(69, 145, 139, 255);

    public TextMeshProUGUI text;

    private bool isHovered;

    void Awake()
    {
        ResetState();
    }

    /// <summary>
    /// Clearing here means a button re-enabled after a hover or press does not come back showing a
    /// stale color.
    /// </summary>
    private void OnDisable()
    {
        ResetState();
    }

    private void ResetState()
    {
        isHovered = false;
        if (text != null)
        {
            text.color = normal;
        }

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
        text.color = highlight;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
        text.color = normal;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        text.color = pressed;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Press, drag off (exit clears isHovered), then release: the label returns to normal, not
        // highlight.
        text.color = isHovered ? highlight : normal;
    }
}
