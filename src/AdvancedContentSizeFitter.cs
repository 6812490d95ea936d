/*
 * Resizes its RectTransform every frame to the layout system's preferred width and height. The
 * size is capped at maxWidth and maxHeight, and only on each axis set to
 * PreferredSizeWithMaxConstraint. The RectTransform is cached in OnEnable, so AdjustSize does
 * nothing until the component has been enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class AdvancedContentSizeFitter : ContentSizeFitter
{
    [Header("Advanced Fit Mode Settings")]
    public FitModeWithMax horizontalFitWithMax;
    public FitModeWithMax verticalFitWithMax;

    /// <summary>
    /// Infinity leaves the preferred size uncapped, because Mathf.Min then returns it unchanged; a
    /// preferred 300 with a max of 250 gives 250.
    /// </summary>
    [SerializeField] public  float maxWidth = float.PositiveInfinity;  // Max width in pixels
    [SerializeField] public float maxHeight = float.PositiveInfinity;

    private RectTransform rectTransform;

    protected override void OnEnable()
    {
        base.OnEnable();
        rectTransform = GetComponent<RectTransform>();
        AdjustSize();
    }

    private void Update()
    {
        AdjustSize();
    }

    private void AdjustSize()
    {
        if (rectTransform == null)
        {
            return;
        }

        if (horizontalFitWithMax == FitModeWithMax.PreferredSizeWithMaxConstraint)
        {
            float preferredWidth = Mathf.Min(LayoutUtility.GetPreferredWidth(rectTransform), maxWidth);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, preferredWidth);
        }

        if (verticalFitWithMax == FitModeWithMax.PreferredSizeWithMaxConstraint)
        {
            float preferredHeight = Mathf.Min(LayoutUtility.GetPreferredHeight(rectTransform), maxHeight);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, preferredHeight);
        }
    }

    public enum FitModeWithMax
    {
        Unconstrained,
        PreferredSizeWithMaxConstraint
    }
}
