/// <summary>
/// Aging support for items. Items flagged with `AGE_VALUE_MOD_PER_DAY_INT` accumulate
/// an `AGE_INT` tag over each day, and their `unitValue` is bumped by the
/// per-day modifier each time.
///
/// The first time an item is acquired by the player, set it to start aging:
///   AgableHelper.InitAgable(item);                  // default modifier (3)
///   AgableHelper.InitAgable(item, valueModPerDay: 5);
///
/// To check whether an item is agable, use `AgableHelper.IsAgable(item)`.
/// To check whether an item has aged, use: `AgableHelper.HasAged(item)`.
///
/// To trigger the aging step, call `AgableHelper.OnAge(item)` once per day-tick.
/// </summary>
public class AgableHelper
{
    /// <summary>
    /// GameItem tags are looked up by these exact strings, so renaming them detaches existing tag
    /// data.
    /// </summary>
    public const string AGE_INT = "AGE_INT";
    public const string AGE_VALUE_MOD_PER_DAY_INT = "AGE_VALUE_MOD_PER_DAY_INT";
    public const int DEFAULT_AGE_VALUE_MOD_PER_DAY = 3;

    /// <summary>
    /// Enable aging on an item. Sets the per-day unit-value modifier (defaults to
    /// DEFAULT_AGE_VALUE_MOD_PER_DAY). Calling this on an item that already has
    /// the tag simply rewrites the modifier.
    /// </summary>
    public static void InitAgable(GameItem item, int valueModPerDay = DEFAULT_AGE_VALUE_MOD_PER_DAY)
    {
        item.ModifyTag(AGE_VALUE_MOD_PER_DAY_INT, (state) =>
        {
            state.Enable();
            state.SetInt(valueModPerDay);
        });
    }

    public static bool IsAgable(GameItem item)
    {
        return item.IsTag(AGE_VALUE_MOD_PER_DAY_INT);
    }

    public static bool HasAged(GameItem item)
    {
        return item.IsTag(AGE_INT);
    }

    public static int GetAge(GameItem item)
    {
        return item.GetTagReadonly(AGE_INT).GetInt();
    }

    public static void OnAge(GameItem item)
    {
        item.ModifyTag(AGE_INT, (state) =>
        {
            state.Enable();
            int age = state.GetInt();
            state.SetInt(age + 1);
        });

        // Items never passed to InitAgable still gain value, using the default modifier. For
        // example, with modifier 3 and unitValue 20, two OnAge calls raise the age by 2 and
        // unitValue to 26.
        int valueModPerDay = item.IsTag(AGE_VALUE_MOD_PER_DAY_INT) ? item.GetTagReadonly(AGE_VALUE_MOD_PER_DAY_INT).GetInt() : DEFAULT_AGE_VALUE_MOD_PER_DAY;
        item.unitValue += valueModPerDay;
    }

    /// <summary>
    /// Reset (clear) the accumulated AGE_INT tag to 0. The age modifier keeps
    /// applying on subsequent OnAge calls; only the stored age count is wiped.
    /// </summary>
    public static void ResetAge(GameItem item)
    {
        // Only the count is cleared. unitValue keeps what earlier OnAge calls added, and the next
        // OnAge counts from 0 to 1.
        item.ModifyTag(AGE_INT, (state) =>
        {
            state.Disable();
            state.SetInt(0);
        });
    }

    /// <summary>
    /// Build the tooltip's aging-info line.
    /// Caller is responsible for the surrounding AddLine("", true); this helper
    /// emits only the sentence itself.
    /// </summary>
    public static void AddAgingInfoTooltipLine(RichTextBuilder builder)
    {
        builder.AddLine(
            LocHelper.GetLocalizedMechanic("mech_aging_item_tooltip"),
            true,
            RenderHandler.ColorPalette.LightOrange,
            false,
            true
        );
    }

    /// <summary>
    /// Build the tooltip's current-age line from the given localization key.
    /// </summary>
    public static void AddAgeTooltipLine(RichTextBuilder builder, GameItem item, string locKey = "mech_wine_age")
    {
        // age is passed as the format argument of the localized string named by locKey.
        int age = GetAge(item);
        builder.AddLine(
            LocHelper.GetLocalizedMechanic(locKey, age),
            true,
            RenderHandler.ColorPalette.LightCyan
        );
    }
}
