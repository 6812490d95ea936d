/*
 * Shows one mod in a list, telling clicks from double clicks and letting the user drag it to a new
 * slot among its siblings. During a drag the element floats on the root canvas while a same-height
 * placeholder marks the slot under the pointer. When the drag ends, the element takes the
 * placeholder's slot and ModUIManager is told the order changed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class ModElement : MonoBehaviour, 
    IBeginDragHandler, 
    IDragHandler, 
    IEndDragHandler 
{
    public string ModID { get; private set; }
    public string ModName { get; private set; }
    public TextMeshProUGUI modNameTMP;

    private RectTransform rectTransform;
    private CanvasGroup canvasGroup;
    private Canvas rootCanvas;
    private Transform activeParent;
    private GameObject placeholder;
    /// <summary>
    /// Only set when OnBeginDrag passes its checks, so OnDrag and OnEndDrag ignore drags begun
    /// while filtering or outside the active layout.
    /// </summary>
    private bool isDragging;

    private float lastClickTime;
    private const float DoubleClickThreshold = 0.3f;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Init(string id, string name)
    {
        ModID = id;
        ModName = name;
        ScriptFontSwap.Apply(modNameTMP, name);
    }

    public void OnClick()
    {
        // The time is stored on every click: clicks at 10.0s and 10.2s are 0.2s apart, within the
        // 0.3s threshold, so the second counts as a double click.
        float timeSinceLastClick = Time.time - lastClickTime;
        lastClickTime = Time.time;

        if (timeSinceLastClick <= DoubleClickThreshold)
        {
            ModUIManager.Instance.OnModElementDoubleClicked(ModID, this);
        }
        else
        {
            ModUIManager.Instance.OnModElementClicked(ModID, this);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // No reordering while a filter is active, and only within the active layout object.
        if (ModUIManager.Instance == null || ModUIManager.Instance.IsFiltering) return;

        activeParent = ModUIManager.Instance.activeModLayoutObject.transform;
        if (transform.parent != activeParent) return;

        isDragging = true;
        rootCanvas = GetComponentInParent<Canvas>();

        placeholder = new GameObject("DragPlaceholder");
        placeholder.transform.SetParent(activeParent, false);
        // The placeholder keeps the element's height, so the layout holds an equal gap.
        placeholder.AddComponent<RectTransform>().sizeDelta = new Vector2(0, rectTransform.rect.height);
        LayoutElement layout = placeholder.AddComponent<LayoutElement>();
        layout.preferredHeight = rectTransform.rect.height;
        layout.flexibleWidth = 1;
        placeholder.transform.SetSiblingIndex(transform.GetSiblingIndex());

        // Reparenting with world position kept takes the element out of the layout group, and
        // turning off raycast blocking lets pointer events reach what lies beneath it.
        transform.SetParent(rootCanvas.transform, true);
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0.7f;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragging) return;

        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rootCanvas.transform as RectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out localPos
        );

        rectTransform.localPosition = localPos;
        placeholder.transform.SetSiblingIndex(GetInsertIndex(eventData.position));
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isDragging) return;
        isDragging = false;

        canvasGroup.alpha = 1f;
        canvasGroup.blocksRaycasts = true;

        transform.SetParent(activeParent, false);
        transform.SetSiblingIndex(placeholder.transform.GetSiblingIndex());
        Destroy(placeholder);
        placeholder = null;
        activeParent = null;

        ModUIManager.Instance.OnModOrderChanged();
    }

    private int GetInsertIndex(Vector2 screenPos)
    {
        for (int i = 0; i < activeParent.childCount; i++)
        {
            Transform child = activeParent.GetChild(i);
            if (child.gameObject == placeholder) continue;

            if (screenPos.y > (child as RectTransform).position.y)
            {
                // Subtracting one offsets the placeholder's own earlier index: with A,
                // placeholder, B, C and the pointer above B, i is 2 and the result 1, so the
                // placeholder stays put.
                return placeholder.transform.GetSiblingIndex() < i ? i - 1 : i;
            }
        }
        // When the pointer is below every child, the placeholder takes the last slot.
        return activeParent.childCount - 1;
    }
}
