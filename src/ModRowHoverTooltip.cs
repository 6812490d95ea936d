using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows the shared <see cref="TooltipManager"/> popup while the pointer hovers over a row.
/// <see cref="text"/> is read at hover time, so it can be changed after the component was added.
/// </summary>
public class ModRowHoverTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string text;

    public void OnPointerEnter(PointerEventData eventData)
    {
        // An empty text shows no popup at all rather than an empty one.
        if (string.IsNullOrEmpty(text) || TooltipManager._instance == null) return;
        TooltipManager._instance.SetAndShowTooltip(text, this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (TooltipManager._instance != null)
            TooltipManager._instance.HideTooltip(this);
    }

    /// <summary>
    /// Hiding on disable covers a row deactivated or destroyed while hovered, when no pointer-exit
    /// event arrives.
    /// </summary>
    private void OnDisable()
    {
        if (TooltipManager._instance != null)
            TooltipManager._instance.HideTooltip(this);
    }
}
