/*
 * Produces the hint text shown while dragging one item onto another. It gives either a green
 * success sentence with the target name underlined or a red refusal. Each call clears a builder,
 * fills it with a localized mechanic string and returns the built RichText. When the caller passes
 * no builder, one static builder is shared by all calls, so each call wipes the previous contents.
 */
using UnityEngine.Localization.Settings;

public class RichTextGenerator
{
    static RichTextBuilder _builder;
    /// <summary>
    /// Created on first access and reused for the life of the program.
    /// </summary>
    static RichTextBuilder builder
    {
        get
        {
            if (_builder == null)
            {
                _builder = new RichTextBuilder(60);
            }
            return _builder;
        }
    }

    private static string Underline(string text)
    {
        return "<u>" + text + "</u>";
    }

    public static RichText InsertItemInOtherItem(GameItem sourceItem, GameItem targetItem, bool canInsert, RichTextBuilder customBuilder = null) { 

        // A caller-supplied builder is cleared as well, so anything it held beforehand is lost.
        if (customBuilder == null)
            customBuilder = builder;
        customBuilder.Clear();
        string sourceName = sourceItem.GetDisplayName(true);
        string targetName = targetItem.GetDisplayName(true);
        if (canInsert)
        {
            // Only the success message underlines the target name. The refusal passes it plain.
            customBuilder.Add(LocHelper.GetLocalizedMechanic("mech_drag_insert_into", sourceName, Underline(targetName)), RenderHandler.ColorPalette.LightGreen);
            }
            else
            {
            customBuilder.Add(LocHelper.GetLocalizedMechanic("mech_drag_cant_insert", sourceName, targetName), RenderHandler.ColorPalette.Red);
            }
        return customBuilder.Build();
    }


    public static RichText UseItemOnOtherItem(GameItem sourceItem, GameItem targetItem, SlotMarker targetSlot, bool canInsert, RichTextBuilder customBuilder = null) { 

        if (customBuilder == null)
            customBuilder = builder;
        customBuilder.Clear();
        string sourceName = sourceItem.GetDisplayName(true);
        string targetName = targetItem.GetDisplayName(true);
        if (canInsert)
        {
            // TooltipUseHelper can supply its own text for particular source and target pairs.
            // Otherwise the generic "use on" sentence is shown.
            if (TooltipUseHelper.HasUseTooltip(sourceItem, targetItem))
            {
                TooltipUseHelper.HandleUseTooltip(sourceItem, targetItem, customBuilder);
            }
            else
            {
                customBuilder.Add(LocHelper.GetLocalizedMechanic("mech_drag_use_on", sourceName, Underline(targetName)), RenderHandler.ColorPalette.LightGreen);
            }
        }
        else
        {
            customBuilder.Add(LocHelper.GetLocalizedMechanic("mech_drag_cant_use_on", sourceName, targetName), RenderHandler.ColorPalette.Red);
        }
        return customBuilder.Build();
    }

}
