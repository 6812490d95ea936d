/*
 * Shows a reputation preview and a tooltip for one bargain option while the pointer is over its
 * button. Both are cleared when the pointer leaves or the object is disabled. Setup overwrites the
 * serialized type and percent that both hover calls pass on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class BargainButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private BargainType bargainType;
    [SerializeField] private int percent;
    private Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
    }

    public void Setup(BargainType type, int magnitude)
    {
        bargainType = type;
        percent = magnitude;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (BargainUIManager.Instance == null)
        {
            return;
        }

        // The preview is set before the interactable check, so a non-interactable button still
        // previews its reputation effect but shows no tooltip.
        BargainUIManager.Instance.SetRepPreview(bargainType, percent);

        if (button != null && !button.IsInteractable())
        {
            return;
        }

        if (TooltipManager._instance != null)
        {
            TooltipManager._instance.SetAndShowTooltip(
                BargainUIManager.Instance.GetBargainTooltip(bargainType, percent),
                this
            );
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (BargainUIManager.Instance != null)
        {
            BargainUIManager.Instance.ClearRepPreview();
        }

        if (TooltipManager._instance != null)
        {
            TooltipManager._instance.HideTooltip();
        }
    }

    /// <summary>
    /// Clears the same state as OnPointerExit, so a preview or tooltip is not left showing when the
    /// button is disabled mid-hover.
    /// </summary>
    private void OnDisable()
    {
        if (BargainUIManager.Instance != null)
        {
            BargainUIManager.Instance.ClearRepPreview();
        }

        if (TooltipManager._instance != null)
        {
            TooltipManager._instance.HideTooltip();
        }
    }
}
