using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lays children out in a single row with justify options and no wrapping.
/// </summary>
public class AdvancedHorizontalLayoutGroup : LayoutGroup
{
    public float spacing = 10f;
    public bool childForceExpandWidth = false;
    public bool childForceExpandHeight = false;
    public bool childControlWidth = true;
    public bool childControlHeight = true;
    public TextAnchor childAlignment = TextAnchor.UpperLeft;

    public JustifyOptions justifyContent = JustifyOptions.Left;
    public enum JustifyOptions
    {
        Left,
        Right,
        Center,
        EvenlyDistributed
    }

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        SetLayoutAlongAxis(0);
    }

    public override void CalculateLayoutInputVertical()
    {
        SetLayoutAlongAxis(1);
    }

    public override void SetLayoutHorizontal()
    {
        SetLayoutAlongAxis(0);
    }

    public override void SetLayoutVertical()
    {
        SetLayoutAlongAxis(1);
    }

    /// <summary>
    /// axis is ignored. Every pass lays out both axes and reports the group's size on both.
    /// </summary>
    private void SetLayoutAlongAxis(int axis)
    {
        float parentWidth = rectTransform.rect.width;
        float parentHeight = rectTransform.rect.height;
        float xOffset = padding.left;
        float height = parentHeight - padding.vertical;
        float totalWidth = 0;
        float tallest = 0;

        for (int i = 0; i < rectChildren.Count; i++)
        {
            RectTransform child = rectChildren[i];
            float childWidth = LayoutUtility.GetPreferredSize(child, 0);
            float childHeight = LayoutUtility.GetPreferredSize(child, 1);

            // When control is on, a child is never smaller than its minimum size.
            if (childControlWidth)
            {
                childWidth = Mathf.Max(childWidth, LayoutUtility.GetMinSize(child, 0));
            }

            if (childControlHeight)
            {
                childHeight = Mathf.Max(childHeight, LayoutUtility.GetMinSize(child, 1));
            }

            // Spacing is counted only between children. Widths of 50, 50 and 50 with spacing 10
            // give 170.
            totalWidth += childWidth + (i < rectChildren.Count - 1 ? spacing : 0);
            tallest = Mathf.Max(tallest, childHeight);
        }

        // The group needs its children and their spacing across, and its tallest child down,
        // inside the padding.
        SetLayoutInputForAxis(padding.horizontal + totalWidth, padding.horizontal + totalWidth, -1f, 0);
        SetLayoutInputForAxis(padding.vertical + tallest, padding.vertical + tallest, -1f, 1);

        // Expanded children fill the padded width, so the row is that wide whatever their
        // preferred widths.
        if (childForceExpandWidth)
        {
            totalWidth = parentWidth - padding.horizontal;
        }

        float gap = spacing;
        switch (justifyContent)
        {
            case JustifyOptions.Left:
                // Do nothing, left is default
                break;

            case JustifyOptions.Right:
                xOffset = parentWidth - totalWidth - padding.right;
                break;

            case JustifyOptions.Center:
                // Center ignores padding. A parent 400 wide with a total of 170 starts at 115.
                xOffset = (parentWidth - totalWidth) / 2;
                break;

            case JustifyOptions.EvenlyDistributed:
                // Puts equal gaps before, between and after the children, inside the padding. With
                // 400, no padding and 170 (three children 50 wide), the gap is (400 - 150) / 4 = 62.5.
                // The gap is local, so the spacing field keeps its value for later passes.
                gap = (parentWidth - padding.horizontal - totalWidth + (rectChildren.Count - 1) * spacing) / (rectChildren.Count + 1);
                xOffset = padding.left + gap;
                break;
        }

        for (int i = 0; i < rectChildren.Count; i++)
        {
            RectTransform child = rectChildren[i];
            
            float childWidth = LayoutUtility.GetPreferredSize(child, 0);
            float childHeight = LayoutUtility.GetPreferredSize(child, 1);

            if (childControlWidth)
            {
                childWidth = Mathf.Max(childWidth, LayoutUtility.GetMinSize(child, 0));
            }

            if (childControlHeight)
            {
                childHeight = Mathf.Max(childHeight, LayoutUtility.GetMinSize(child, 1));
            }

            if (childForceExpandWidth)
            {
                // Each child gets an equal share of the padded width after the spacing between
                // them is removed.
                childWidth = (parentWidth - padding.horizontal - (rectChildren.Count - 1) * spacing) / rectChildren.Count;
            }

            if (childForceExpandHeight)
            {
                childHeight = height;
            }

            float yPos = 0;
            switch (childAlignment)
            {
                case TextAnchor.UpperLeft:
                case TextAnchor.UpperCenter:
                case TextAnchor.UpperRight:
                    yPos = padding.top;
                    break;
                case TextAnchor.MiddleLeft:
                case TextAnchor.MiddleCenter:
                case TextAnchor.MiddleRight:
                    // Centers on the full parent height, not the padded area.
                    yPos = (parentHeight - childHeight) / 2;
                    break;
                case TextAnchor.LowerLeft:
                case TextAnchor.LowerCenter:
                case TextAnchor.LowerRight:
                    yPos = parentHeight - padding.bottom - childHeight;
                    break;
            }

            SetChildAlongAxis(child, 0, xOffset, childWidth);
            SetChildAlongAxis(child, 1, yPos, childHeight);

            xOffset += childWidth + gap;
        }
    }
}
