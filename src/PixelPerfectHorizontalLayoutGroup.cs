/*
 * Runs the stock horizontal layout, then rounds every RectTransform child's anchored position and
 * size delta to whole units after the horizontal input pass and after both set passes. The
 * rounding must follow each base call, because the base pass writes the fractional values being
 * corrected. Clearing snapToPixels turns the rounding off.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Enhanced Horizontal Layout Group with pixel-perfect positioning.
/// Prevents blurry text and UI elements by rounding positions to whole pixels.
/// </summary>
[AddComponentMenu("Layout/Pixel Perfect Horizontal Layout Group")]
public class PixelPerfectHorizontalLayoutGroup : HorizontalLayoutGroup
{
    [Header("Pixel Perfect Settings")]
    [SerializeField] private bool snapToPixels = true;

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        SnapChildrenToPixels();
    }

    public override void CalculateLayoutInputVertical()
    {
        base.CalculateLayoutInputVertical();
    }

    public override void SetLayoutHorizontal()
    {
        base.SetLayoutHorizontal();
        SnapChildrenToPixels();
    }

    public override void SetLayoutVertical()
    {
        base.SetLayoutVertical();
        SnapChildrenToPixels();
    }

    private void SnapChildrenToPixels()
    {
        if (!snapToPixels) return;

        // Only direct children are snapped, and grandchildren keep their fractional values.
        for (int i = 0; i < rectTransform.childCount; i++)
        {
            RectTransform child = rectTransform.GetChild(i) as RectTransform;
            if (child == null) continue;

            Vector2 pos = child.anchoredPosition;
            // Mathf.Round sends halves to the even neighbour, so 12.5 becomes 12 and 13.5 becomes
            // 14.
            pos.x = Mathf.Round(pos.x);
            pos.y = Mathf.Round(pos.y);
            child.anchoredPosition = pos;

            Vector2 size = child.sizeDelta;
            size.x = Mathf.Round(size.x);
            size.y = Mathf.Round(size.y);
            child.sizeDelta = size;
        }
    }
}
