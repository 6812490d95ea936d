/*
 * Static pass-throughs that give callers a public entry to ModHook's internal tooltip Fire
 * methods. Each forwards its builder and item unchanged to the matching Early or Late, normal or
 * dev hook.
 */
using UnityEngine;

public class ModInternal
{
    public static void CreateTooltipEarly(RichTextBuilder builder, GameItem item) => ModHook.FireOnCreateTooltipEarly(builder, item);

    public static void CreateDevTooltipEarly(RichTextBuilder builder, GameItem item) => ModHook.FireOnCreateDevTooltipEarly(builder, item);

    public static void CreateTooltipLate(RichTextBuilder builder, GameItem item) => ModHook.FireOnCreateTooltipLate(builder, item);

    public static void CreateDevTooltipLate(RichTextBuilder builder, GameItem item) => ModHook.FireOnCreateDevTooltipLate(builder, item);
}
