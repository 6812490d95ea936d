/*
 * Arranges the group's children into wrapping rows. Children go left to right at their preferred
 * widths until the next one would pass the width inside the horizontal padding, and then a new row
 * starts below. The layout input passes only mark the row cache dirty and report padding as both
 * min and preferred size, so the group does not size itself to fit its rows. SetLayoutHorizontal
 * always runs LayoutChildren, which places children on both axes. SetLayoutVertical runs it again
 * only when something has set the dirty flag since then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RefineFlowLayoutGroup : LayoutGroup
{
    public enum JustifyOptions
    {
        Left,
        Right,
        Center,
        EvenlyDistributed
    }

    public float spacingX = 10f;
    public float spacingY = 10f;
    public bool childForceExpandWidth = false;
    public bool childForceExpandHeight = false;
    public bool uniformRowHeight = false;
    public TextAnchor verticalChildAlignment = TextAnchor.UpperLeft;
    public JustifyOptions justifyContent = JustifyOptions.Left;

    /// <summary>
    /// contentWidth is the sum of the children's preferred widths without any spacing, and height
    /// is the tallest preferred height in the row.
    /// </summary>
    private struct Row
    {
        public List<RectTransform> children;
        public float height;
        public float contentWidth;
    }
    
    /// <summary>
    /// Rows are cached per parent width; layoutDirty forces a rebuild even when the width is
    /// unchanged.
    /// </summary>
    private List<Row> cachedRows;
    private float cachedParentWidth = -1f;
    private bool layoutDirty = true;

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        layoutDirty = true;
        // Min and preferred are both just the padding, and flexible is -1, so rows never grow the
        // group's own size on this axis.
        SetLayoutInputForAxis(padding.horizontal, padding.horizontal, -1f, 0);
    }

    public override void CalculateLayoutInputVertical()
    {
        layoutDirty = true;
        SetLayoutInputForAxis(padding.vertical, padding.vertical, -1f, 1);
    }

    public override void SetLayoutHorizontal()
    {
        LayoutChildren();
    }

    public override void SetLayoutVertical()
    {
        if (layoutDirty)
            LayoutChildren();
    }
    
    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        layoutDirty = true;
    }

    private void LayoutChildren()
    {
        float parentWidth = rectTransform.rect.width;
        int childCount = rectChildren.Count;
        
        // These early exits leave children wherever they were last placed.
        if (parentWidth <= 0 || childCount == 0)
            return;
            
        float parentPadding = padding.horizontal;
        if (parentWidth <= parentPadding)
            return;

        // Preferred sizes are read once per rebuild for row building; placement below reads them
        // again for each child.
        if (layoutDirty || cachedParentWidth != parentWidth)
        {
            float[] widths = new float[childCount];
            float[] heights = new float[childCount];

            for (int i = 0; i < childCount; i++)
            {
                widths[i] = LayoutUtility.GetPreferredSize(rectChildren[i], 0);
                heights[i] = LayoutUtility.GetPreferredSize(rectChildren[i], 1);
            }

            cachedRows = BuildRows(parentWidth, widths, heights);
            cachedParentWidth = parentWidth;
            layoutDirty = false;
        }

        if (cachedRows == null || cachedRows.Count == 0)
            return;

        float uniformHeight = 0;
        // With uniform rows, every row takes the height of the tallest row in the group.
        if (uniformRowHeight)
        {
            foreach (var r in cachedRows)
                uniformHeight = Mathf.Max(uniformHeight, r.height);
        }

        float yPos = padding.top;

        foreach (var row in cachedRows)
        {
            if (row.children == null || row.children.Count == 0) continue;
            
            float currentRowHeight = uniformRowHeight ? uniformHeight : row.height;
            
            float dynamicSpacing = spacingX;
            // Example: parent 300, padding 20, content 200 across 3 children gives (300-20-200)/2
            // = 40 between children. Overflowing content clamps to 0, and single-child rows keep
            // spacingX.
            if (justifyContent == JustifyOptions.EvenlyDistributed && row.children.Count > 1)
            {
                float availableSpace = parentWidth - padding.horizontal - row.contentWidth;
                dynamicSpacing = availableSpace / (row.children.Count - 1);
                dynamicSpacing = Mathf.Max(0, dynamicSpacing);
            }

            float xPos = CalculateRowStartX(parentWidth, row.contentWidth, dynamicSpacing, row.children.Count);

            float stretchedWidth = 0;
            // Example: parent 300, padding 20, 3 children, spacing 10 gives (280-20)/3 ≈ 86.67
            // each, whatever the preferred widths used to wrap the row.
            if (childForceExpandWidth && row.children.Count > 0)
            {
                float effectiveParentWidth = parentWidth - padding.horizontal;
                if (row.children.Count > 1)
                    effectiveParentWidth -= (dynamicSpacing * (row.children.Count - 1));
                
                stretchedWidth = effectiveParentWidth / row.children.Count;
                stretchedWidth = Mathf.Max(0, stretchedWidth);
            }

            foreach (RectTransform child in row.children)
            {
                if (child == null) continue;

                float width = childForceExpandWidth ? stretchedWidth : LayoutUtility.GetPreferredSize(child, 0);
                float height = childForceExpandHeight ? currentRowHeight : LayoutUtility.GetPreferredSize(child, 1);

                // The child is aligned inside its row band, which matters when the child is
                // shorter than the row.
                float finalY = GetVerticalOffset(yPos, currentRowHeight, height);

                SetChildAlongAxis(child, 0, xPos, width);
                SetChildAlongAxis(child, 1, finalY, height);

                xPos += width + dynamicSpacing;
            }

            // y is measured down from the top edge, so each row starts below the previous one plus
            // spacingY.
            yPos += currentRowHeight + spacingY;
        }
    }

    /// <summary>
    /// Greedy wrap. Example: effective width 100, spacing 10, widths 40, 40, 40. The second child
    /// projects 40+40+10 = 90 and fits. The third projects 80+40+10 = 130 and starts a new row.
    /// </summary>
    private List<Row> BuildRows(float parentWidth, float[] widths, float[] heights)
    {
        List<Row> rows = new List<Row>();
        float effectiveWidth = parentWidth - padding.horizontal;
        
        Row currentRow = new Row 
        { 
            children = new List<RectTransform>(), 
            height = 0, 
            contentWidth = 0 
        };

        for (int i = 0; i < rectChildren.Count; i++)  
        {  
            // Skipping keeps i aligned with the widths and heights arrays, which are indexed the
            // same way.
            if (rectChildren[i] == null) continue;  
                
            float w = widths[i];  
            float h = heights[i];  

            float projectedWidth = currentRow.contentWidth + w;  
            if (currentRow.children.Count > 0) projectedWidth += spacingX;  

            // A child wider than the row is still added, alone, to an empty row, so no child is
            // ever dropped.
            if (projectedWidth > effectiveWidth && currentRow.children.Count > 0)  
            {  
                rows.Add(currentRow);  
                currentRow = new Row 
                { 
                    children = new List<RectTransform>(), 
                    height = 0, 
                    contentWidth = 0 
                };
            }  

            currentRow.children.Add(rectChildren[i]);  
            currentRow.contentWidth += w;  
            currentRow.height = Mathf.Max(currentRow.height, h);  
        }  

        if (currentRow.children.Count > 0) rows.Add(currentRow);  
        
        return rows;
    }

    /// <summary>
    /// totalWidth includes the gaps. Example for Center: parent 300, padding 10 each side, total
    /// 200 gives 10 + (280-200)/2 = 50.
    /// </summary>
    private float CalculateRowStartX(float parentWidth, float contentWidth, float spacing, int childCount)
    {
        if (childCount <= 0) return padding.left;
        
        float totalWidth = contentWidth;
        if (childCount > 1) totalWidth += spacing * (childCount - 1);

        switch (justifyContent)
        {
            case JustifyOptions.Right:
                return parentWidth - padding.right - totalWidth;
            case JustifyOptions.Center:
                return padding.left + (parentWidth - padding.horizontal - totalWidth) / 2f;
            case JustifyOptions.Left:
            case JustifyOptions.EvenlyDistributed:
            default:
                return padding.left;
        }
    }

    /// <summary>
    /// Only the vertical part of the anchor is used; Left, Center and Right within a band give the
    /// same result.
    /// </summary>
    private float GetVerticalOffset(float yPos, float rowHeight, float childHeight)
    {
        switch (verticalChildAlignment)
        {
            case TextAnchor.MiddleLeft:
            case TextAnchor.MiddleCenter:
            case TextAnchor.MiddleRight:
                return yPos + (rowHeight - childHeight) / 2f;
            case TextAnchor.LowerLeft:
            case TextAnchor.LowerCenter:
            case TextAnchor.LowerRight:
                return yPos + rowHeight - childHeight;
            case TextAnchor.UpperLeft:
            case TextAnchor.UpperCenter:
            case TextAnchor.UpperRight:
            default:
                return yPos;
        }
    }
}
