using UnityEngine;

/// <summary> Class with contains helper methods to help display the ui. Requires refactoring to increase functionality </summary>
public class UIHelper {
    
    /// Values added to initial mouse position to make tooltip slightly lower
    private const float xOffset = 0;
    /// <summary>
    /// Both offsets are zero, so only the fixed nudges below move the tooltip.
    /// </summary>
    private const float yOffset = 0;

    public static Vector3 GetTooltipPosition(float tooltipWidth, float tooltipHeight)
    {
        // Clamp the tooltip position so it stay inside of our game window

        // Setting up our area. This will most likely require changing if we are going to do ui management in the future
        float minWidth = LetterboxManager.GameAreaX;
        float minHeight = LetterboxManager.GameAreaY;

        float maxWidth = minWidth + LetterboxManager.GameAreaWidth;
        float maxHeight = minHeight + LetterboxManager.GameAreaHeight;

        // Initial position tooltip position: just sits above the mouse pointer
        float posWidth = Input.mousePosition.x + xOffset + LetterboxManager.GameAreaWidth * 0.007f;
        // Nudged right by 0.7% of the game area width plus 1 and up by 2, so a 1920-wide area puts
        // it about 14.4 px right of the cursor.
        float posHeight = Input.mousePosition.y + yOffset;

        posWidth += 1;
        posHeight += 2;

        // The clamps treat the point as the top-left corner: x keeps the right edge inside and y
        // keeps the bottom edge above the area's bottom.
        float newPosWidth = Mathf.Clamp(posWidth, minWidth, maxWidth - tooltipWidth);
        float newPosHeight = Mathf.Clamp(posHeight, minHeight + tooltipHeight, maxHeight);

        return new Vector3(newPosWidth, newPosHeight, 0);
    }
    
    public static Vector3 GetTooltipPositionScreenBounds(float tooltipWidth, float tooltipHeight)
    {
        // Initial position tooltip position: just sits above the mouse pointer
        float posWidth = Input.mousePosition.x + xOffset + LetterboxManager.GameAreaWidth * 0.007f + 1f;
        float posHeight = Input.mousePosition.y + yOffset + 2f;

        // Same clamps, against the full screen instead of the game area.
        float newPosWidth = Mathf.Clamp(posWidth, 0f, Screen.width - tooltipWidth);
        float newPosHeight = Mathf.Clamp(posHeight, tooltipHeight, Screen.height);

        return new Vector3(newPosWidth, newPosHeight, 0);
    }

    /// <summary> This overrides the final position of the tooltip </summary>
    public static Vector3 GetTooltipPosition(float tooltipWidth, float tooltipHeight, float xCustomOffset, float yCustomOffset)
    {
        // Initial position tooltip position: just sits above the mouse pointer
        float posWidth = Input.mousePosition.x + xCustomOffset + 1;
        float posHeight = Input.mousePosition.y + yCustomOffset + 2;

        // Only the bottom is clamped here, not the sides or top.
        if (posHeight < LetterboxManager.GameAreaY + tooltipHeight)
        {
            posHeight = LetterboxManager.GameAreaY + tooltipHeight;
        }

        return new Vector3(posWidth, posHeight, 0);
    }

    /// <summary> A more simple tooltip placement. Seems unused currently </summary>
    public static Vector3 GetTooltipPositionSimple()
    {
        // Initial position tooltip position: just sits above the mouse pointer
        float posWidth = Input.mousePosition.x + 25;
        float posHeight = Input.mousePosition.y + 25;
        return new Vector3(posWidth, posHeight, 0);
    }
}
