using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Places children left to right and wraps them into rows. Each row is as tall as its tallest child
/// plus spacingY.
/// </summary>
public class AdvancedHorizontalFlowLayoutGroup : LayoutGroup
{
    public float spacingX = 10f;
    public float spacingY = 10f;
    public bool childForceExpandWidth = false;
    public bool childForceExpandHeight = false;
    public bool uniformRowHeight = false;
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
    /// axis is ignored. Every horizontal and vertical pass lays out both axes in full and reports
    /// the group's size on both.
    /// </summary>
    private void SetLayoutAlongAxis(int axis)
    {
        float parentWidth = rectTransform.rect.width;
        float xOffset = padding.left;
        float yOffset = padding.top;

        List<List<RectTransform>> rows = new List<List<RectTransform>>();
        List<float> rowHeights = new List<float>();
        float currentRowHeight = 0f;
        float oneRowWidth = 0f;
        float widestChild = 0f;

        List<RectTransform> currentRow = new List<RectTransform>();

        for (int i = 0; i < rectChildren.Count; i++)
        {
            RectTransform child = rectChildren[i];
            // These sizes include the spacing, so the wrap test counts the gap after each child.
            float childWidth = LayoutUtility.GetPreferredSize(child, 0) + spacingX;
            float childHeight = LayoutUtility.GetPreferredSize(child, 1) + spacingY;

            // Example: width 300, padding 10 on each side, spacingX 10 and children 100 wide. Each
            // child counts as 110, so the offsets go 10, 120, 230, and the third child wraps
            // because 340 > 290.
            if (xOffset + childWidth > parentWidth - padding.right)
            {
                // New row
                rows.Add(currentRow);
                rowHeights.Add(currentRowHeight);

                currentRow = new List<RectTransform>();
                xOffset = padding.left;
                yOffset += currentRowHeight + spacingY;
                currentRowHeight = 0f;
            }

            currentRow.Add(child);
            xOffset += childWidth;
            currentRowHeight = Mathf.Max(currentRowHeight, childHeight);
            oneRowWidth += childWidth;
            widestChild = Mathf.Max(widestChild, childWidth);
        }

        if (currentRow.Count > 0)
        {
            rows.Add(currentRow);
            rowHeights.Add(currentRowHeight);
        }

        // Placement starts again from the top padding. The first loop only groups children into
        // rows.
        yOffset = padding.top;

        for (int row = 0; row < rows.Count; row++)
        {
            float rowHeight = rowHeights[row];
            List<RectTransform> rowElements = rows[row];

            xOffset = CalculateStartXForRow(rowElements, rowHeight, parentWidth, out float rowSpacingX);

            for (int i = 0; i < rowElements.Count; i++)
            {
                RectTransform child = rowElements[i];
                float childWidth = LayoutUtility.GetPreferredSize(child, 0);
                float childHeight = LayoutUtility.GetPreferredSize(child, 1);

                if (childForceExpandWidth)
                {
                    // Each child gets an equal share of the row. Example: width 300, padding 20 on
                    // each side, 3 children and spacing 10 give (300 - 40 - 20) / 3 = 80 each.
                    childWidth = (parentWidth - padding.horizontal - (rowElements.Count - 1) * rowSpacingX) / rowElements.Count;
                }

                if (childForceExpandHeight)
                {
                    // rowHeight already includes spacingY, so it is subtracted here.
                    childHeight = rowHeight - spacingY;
                }

                float yPos = 0f;
                switch (childAlignment)
                {
                    case TextAnchor.UpperLeft:
                    case TextAnchor.UpperCenter:
                    case TextAnchor.UpperRight:
                        yPos = yOffset;
                        break;
                    case TextAnchor.MiddleLeft:
                    case TextAnchor.MiddleCenter:
                    case TextAnchor.MiddleRight:
                        // Centers within the row height, which includes spacingY.
                        yPos = yOffset + (rowHeight - childHeight) / 2;
                        break;
                    case TextAnchor.LowerLeft:
                    case TextAnchor.LowerCenter:
                    case TextAnchor.LowerRight:
                        yPos = yOffset + rowHeight - childHeight;
                        break;
                }

                SetChildAlongAxis(child, 0, xOffset, childWidth);
                SetChildAlongAxis(child, 1, yPos, childHeight);

                xOffset += childWidth + rowSpacingX;
            }

            // rowHeight already includes spacingY.
            yOffset += rowHeight;
        }

        // Widths count the spacing as the wrap test does: the group needs its widest child across
        // and prefers all children in one row; down it needs its rows at the current width.
        SetLayoutInputForAxis(padding.horizontal + widestChild, padding.horizontal + oneRowWidth, -1f, 0);
        SetLayoutInputForAxis(yOffset + padding.bottom, yOffset + padding.bottom, -1f, 1);
    }

    /// <summary>
    /// totalRowWidth is the sum of the preferred widths plus the gaps between them, with no gap
    /// after the last child, or the padded width when expanded children fill it. rowSpacingX is the
    /// gap between this row's children.
    /// </summary>
    private float CalculateStartXForRow(List<RectTransform> row, float rowHeight, float parentWidth, out float rowSpacingX)
    {
        rowSpacingX = spacingX;
        float totalRowWidth = 0f;
        for (int i = 0; i < row.Count; i++)
        {
            float elementWidth = LayoutUtility.GetPreferredSize(row[i], 0) + spacingX;
            totalRowWidth += elementWidth;
        }

        totalRowWidth -= spacingX; // Remove the spacing after the last element

        // Expanded children fill the padded width, so a Right or Center row is that wide whatever
        // their preferred widths. EvenlyDistributed sizes them from its own gap.
        if (childForceExpandWidth && justifyContent != JustifyOptions.EvenlyDistributed)
        {
            totalRowWidth = parentWidth - padding.horizontal;
        }

        float startX = padding.left;

        switch (justifyContent)
        {
            case JustifyOptions.Left:
                startX = padding.left;
                break;
            case JustifyOptions.Right:
                startX = parentWidth - padding.right - totalRowWidth;
                break;
            case JustifyOptions.Center:
                // Center uses the full parent width and ignores padding.
                startX = (parentWidth - totalRowWidth) / 2;
                break;
            case JustifyOptions.EvenlyDistributed:
                if (row.Count > 1)
                {
                    // totalRowWidth already holds the spacingX gaps, so the spare width is shared out
                    // on top of them. The spacingX field stays as set for later rows and passes.
                    rowSpacingX = spacingX + (parentWidth - padding.left - padding.right - totalRowWidth) / (row.Count - 1); // Adjust spacing
                }
                startX = padding.left;
                break;
        }

        return startX;
    }
}
