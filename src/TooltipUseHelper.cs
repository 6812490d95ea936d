/*
 * Adds drag-to-use hint lines for two item pairings: a screwdriver over an advanced gun shows a
 * disassemble hint, and a gun part over one shows a refurbish hint with its success chance.
 * HasUseTooltip tests the same two conditions, so the two methods must be changed together.
 */
using UnityEngine;

public class TooltipUseHelper
{
    public static void HandleUseTooltip(GameItem sourceItem, GameItem targetItem, RichTextBuilder customBuilder)
    {
        // The target name is wrapped in underline markup before it is inserted into the localized
        // text.
        string name = "<u>" + targetItem.GetDisplayName(true) + "</u>";
        if (sourceItem.IsID("screwdriver") && targetItem.IsTag("ADV_GUN_TAG"))
        {
            customBuilder.Add(LocHelper.GetLocalizedMechanic("mech_drag_disassemble", name), RenderHandler.ColorPalette.LightRed, "");
        }
        if (sourceItem.IsID("gun_part") && targetItem.IsTag("ADV_GUN_TAG"))
        {
            // The chance comes from GunHelper and is passed to the localized string as its second
            // argument.
            int chance = GunHelper.GetRefurbishChance(targetItem);
            customBuilder.Add(LocHelper.GetLocalizedMechanic("mech_drag_refurbish", name, chance), RenderHandler.ColorPalette.LightOrange, "");
        }
    }
    public static bool HasUseTooltip(GameItem sourceItem, GameItem targetItem)
    {
        if (sourceItem.IsID("screwdriver") && targetItem.IsTag("ADV_GUN_TAG"))
            return true;
        if (sourceItem.IsID("gun_part") && targetItem.IsTag("ADV_GUN_TAG"))
            return true;
        return false;
    }
}
