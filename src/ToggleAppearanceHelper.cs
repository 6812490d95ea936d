/*
 * Lets an item cycle through a fixed list of sprite variants each time it is toggled, and adds a
 * hint line to its tooltip while it carries the toggle tag.
 */
using RNGNeeds;
using System;
using UnityEngine;

public class ToggleAppearanceHelper
{
    public const string TOGGLE_APPEARANCE_TAG = "TOGGLE_APPEARANCE_TAG";

    public static void MakeSpriteCyclable(GameItem item, string atlasPath, params string[] spriteVariants)
    {
        item.EnableTag(TOGGLE_APPEARANCE_TAG);
        item.mayToggleSlotItemFunc = (toggled, _, _) => true; 
        item.canToggleSlotItemFunc = (toggled, _, _) => true; 
        item.onToggleSlotItemFunc = (toggled, _, _) =>
        {
            // A sprite not in the list gives index -1, so the cycle starts at the first variant;
            // with three variants, index 2 wraps around to 0.
            int currentSpriteIndex = Array.IndexOf(spriteVariants, toggled.spritePath);
            int nextSpriteIndex = (currentSpriteIndex + 1) % spriteVariants.Length;
            toggled.SetSpriteQuick(atlasPath, spriteVariants[nextSpriteIndex]);
        };
    }

    public static void CreateToggleAppearanceTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(TOGGLE_APPEARANCE_TAG))
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_toggle_appearance_hint"),
                ignoreEmpty: true,
                italic: true,
                color: RenderHandler.ColorPalette.LightGray);
        }
    }
}
