using System;

// Helpers for adding type tooltips and unique type strings to game items.
public class CommonTooltipHelper
{
    public const string TECHNICAL_EQUIPMENT_TAG = "TECHNICAL_EQUIPMENT_TAG";
    public const string IMPROVISED_EQUIPMENT_TAG = "IMPROVISED_EQUIPMENT_TAG";
    public const string TACTICAL_EQUIPMENT_TAG = "TACTICAL_EQUIPMENT_TAG";
    public static string UNIQUE_TYPE_STRING = "UNIQUE_TYPE_STRING";

    // Adds a unique type tooltip to a game item.
    public static void AddUniqueTypeTooltip(GameItem gameItem, string tag)
    {
        // An item holds one unique type string; a second call overwrites the first.
        gameItem.ModifyTag(UNIQUE_TYPE_STRING, (state) =>
        {
            state.Enable().SetString(tag);
        });
    }
    
    // Builds a rich text type display for a GameItem's types.
    public static void CreateItemTypeTooltip(RichTextBuilder builder, GameItem item)
    {
        foreach (string tag in item.GetGameItemType())
        {
            string text = " [" + TypeHelper.GetTypeDisplayName(tag) + "]";
            // The raw type tag is compared, not its display name, so renaming the display text
            // keeps the red color.
            if (tag.Equals("CONTRABAND"))
            {
                builder.Add(text, RenderHandler.ColorPalette.LightRed);
            }
            else
            {
                builder.Add(text, RenderHandler.ColorPalette.LightCyan);
            }
        }
        // Ends the line even when the item has no types, so later text always starts on a new
        // line.
        builder.AddLine("");
    }
}
