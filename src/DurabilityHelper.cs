/*
 * Stores item durability in tags (a real value, a displayed fake value, a max and a default) and
 * mirrors them into an item feature whose value modifiers and display strings feed pricing and
 * tooltips. While real and fake are equal, the feature is marked as matching. When they differ,
 * the public and pre-exposed side reflects the fake value and the actual side reflects the real
 * one, and GetExposeDialog builds the conversation that exposes the feature. A pricing-mode tag
 * picks between two modifier formulas. One of the init methods must run first, because the
 * SetDurability overloads look up the feature and use it directly.
 */
using UnityEngine;

public class DurabilityHelper
{
    public const string DURABILITY_TAG = "DURABILITY_TAG";
    public const string MAX_DURABILITY_TAG = "MAX_DURABILITY_TAG";
    public const string DURABILITY_FAKE_TAG = "DURABILITY_FAKE_TAG";
    public const string MAX_DURABILITY_FAKE_TAG = "MAX_DURABILITY_FAKE_TAG";
    public const string DEFAULT_DURABILITY_TAG = "DEFAULT_DURABILITY_TAG";
    public const string DURABILITY_PRICING_MODE_TAG = "DURABILITY_PRICING_MODE_TAG";
    public const string DURABILITY_ZERO_VALUE_TAG = "DURABILITY_ZERO_VALUE_TAG";
    public const int PRICING_MODE_1 = 1; // Durability price modifier % from unit value (negative number)
    public const int PRICING_MODE_2 = 2; // Durability price modifier % from fixed points
    public const string DURABILITY_INCONCLUSIVE = "DURABILITY_INCONCLUSIVE";

    /// <summary>
    /// Adds the feature only if it is missing, so calling this twice keeps a single feature. It
    /// then sets real, max and default all to maxDurability, which gives a mode 1 modifier of 0.
    /// </summary>
    public static void InitItemWithDurability(GameItem gameItem, int maxDurability)
    {
        gameItem.EnableTag(DURABILITY_TAG);
        if (!gameItem.IsAlreadyContainFeatureWithId(DURABILITY_TAG))
        {
            gameItem.AddItemFeature(FeatureDurability());
        }
        SetDurability(gameItem, maxDurability, maxDurability, maxDurability);
    }

    /// <summary>
    /// Writes the mode and the value at zero durability before SetDurability computes any
    /// modifiers, so the very first modifier already uses mode 2.
    /// </summary>
    public static void InitItemWithDurabilityPricingMode2(GameItem gameItem, int maxDurability, int valueAtZeroDurability)
    {
        gameItem.EnableTag(DURABILITY_TAG);
        if (!gameItem.IsAlreadyContainFeatureWithId(DURABILITY_TAG))
        {
            gameItem.AddItemFeature(FeatureDurability());
        }
        gameItem.ModifyTag(DURABILITY_PRICING_MODE_TAG, state => state.Enable().SetInt(PRICING_MODE_2));
        gameItem.ModifyTag(DURABILITY_ZERO_VALUE_TAG, state => state.Enable().SetInt(valueAtZeroDurability));
        SetDurability(gameItem, maxDurability, maxDurability, maxDurability);
    }

    /// <summary>
    /// A new feature starts as matching with a zero pre-exposed modifier. SetDurability then
    /// replaces its display strings and modifiers.
    /// </summary>
    public static ItemFeature FeatureDurability()
    {
        var itemFeature = new ItemFeature
        {
            identifier = DURABILITY_TAG,
            category = DURABILITY_TAG,
        };
        itemFeature.SetPublicDisplay("Durability: ");
        itemFeature.SetActualDisplay("Durability");
        itemFeature.isFeatureMatch = true;
        itemFeature.SetPreExposedValueMod(0);
        return itemFeature;
    }

    /// <summary>
    /// If real and fake are equal, this hands off to the three-value overload, which also stores
    /// def. Otherwise it writes real, fake and max but not the default, marks the feature as not
    /// matching, and computes the public and pre-exposed values from fake and the actual values
    /// from real.
    /// </summary>
    public static void SetDurability(GameItem gameItem, int real, int fake, int max, int def)
    {
        if (real == fake)
        {
            SetDurability(gameItem, real, max, def);
            return;
        }
        gameItem.ModifyTag(DURABILITY_TAG, state => state.SetInt(real));
        gameItem.ModifyTag(DURABILITY_FAKE_TAG, state => state.SetInt(fake));
        gameItem.ModifyTag(MAX_DURABILITY_TAG, state => state.SetInt(max));
        var itemFeature = gameItem.FindItemFeatureByID(DURABILITY_TAG);
        itemFeature.isFeatureMatch = false;
        itemFeature.SetPreExposedValueMod(GetValueModifier(gameItem, fake, max, def));
        itemFeature.SetValueModifier(GetValueModifier(gameItem, real, max, def));
        itemFeature.SetPublicDisplay(GetDisplayString(fake, max, def));
        itemFeature.SetActualDisplay(GetDisplayString(real, max, def));
    }

    /// <summary>
    /// Returns null when the feature has no parent item. When real is greater than fake, the player
    /// says durability is higher; in every other case, including equal values, the player says it
    /// is lower. Starting the dialogue exposes the feature with lowkey set to false.
    /// </summary>
    public static Dialogue GetExposeDialog(ItemFeature itemFeature)
    {
        var gameItem = itemFeature.GetParentItem();
        if (gameItem == null)
        {
            return null;
        }
        var realDur = GetRealDurability(gameItem);
        var fakeDur = GetFakeDurability(gameItem);
        var dialogue = "";
        var response = "";
        if (realDur > fakeDur)
        {
            dialogue = "The thing's durability is actually higher";
            response = "Really? Thank you for being honest.";
        }
        else
        {
            dialogue = "The thing's durability is actually lower";
            response = "Okay, i'll drop the price.";
        }
        Dialogue dialog = new Dialogue();
        dialog.SetStartAction(() => itemFeature.ExposeFeature(lowkey: false))
             .SetText("PLAYER", dialogue)
             .NextDialogue()
             .SetText("CLIENT", response);
        return dialog;
    }

    /// <summary>
    /// Writes the same value as both real and fake, stores max and default, and derives both
    /// modifiers and both display strings from that value, so the feature counts as matching.
    /// </summary>
    public static void SetDurability(GameItem gameItem, int real, int max, int def)
    {
        gameItem.ModifyTag(DURABILITY_TAG, state => state.SetInt(real));
        gameItem.ModifyTag(DURABILITY_FAKE_TAG, state => state.SetInt(real));
        gameItem.ModifyTag(MAX_DURABILITY_TAG, state => state.SetInt(max));
        gameItem.ModifyTag(DEFAULT_DURABILITY_TAG, state => state.SetInt(def));
        var itemFeature = gameItem.FindItemFeatureByID(DURABILITY_TAG);
        itemFeature.isFeatureMatch = true;
        itemFeature.SetPreExposedValueMod(GetValueModifier(gameItem, real, max, def));
        itemFeature.SetValueModifier(GetValueModifier(gameItem, real, max, def));
        itemFeature.SetPublicDisplay(GetDisplayString(real, max, def));
        itemFeature.SetActualDisplay(GetDisplayString(real, max, def));
    }

    /// <summary>
    /// The mode is read from each item; any tag value other than 2 uses the mode 1 formula.
    /// </summary>
    public static int GetValueModifier(GameItem gameItem, int cur, int max, int def)
    {
        if (gameItem.GetTagReadonly(DURABILITY_PRICING_MODE_TAG).GetInt() == PRICING_MODE_2)
        {
            return GetValueModifierMode2(gameItem, cur, max);
        }
        return GetValueModifier(cur, max, def);
    }

    /// <summary>
    /// Uses integer division. For example, cur 40, max 80 and def 100 give -(100 - 50) / 2 - (100 -
    /// 80) / 2 = -25 - 10 = -35.
    /// </summary>
    public static int GetValueModifier(int cur, int max, int def)
    {
        // current_durability_penalty + max_durability_penalty
        return -(100 - (cur * 100) / max) / 2 - (100 - (max * 100) / def) / 2;
    }

    /// <summary>
    /// Returns 0 when the unit value or max is not positive, which avoids dividing by either.
    /// Clamp01 keeps the ratio within 0 to 1. Example: unit value 100, value at zero 20, cur 25 of
    /// max 100 gives ratio 0.25 and value 20 + 80 * 0.25 = 40, so the result is round((40 - 100) /
    /// 100 * 100) = -60.
    /// </summary>
    private static int GetValueModifierMode2(GameItem gameItem, int cur, int max)
    {
        // Linear interpolation between value at zero durability and full unit value
        float unitValue = gameItem.unitValue;
        if (unitValue <= 0 || max <= 0)
        {
            return 0;
        }

        int valueAtZeroDurability = gameItem.GetTagReadonly(DURABILITY_ZERO_VALUE_TAG).GetInt();
        float durabilityRatio = Mathf.Clamp01((float)cur / max);
        float currentValue = valueAtZeroDurability + (unitValue - valueAtZeroDurability) * durabilityRatio;

        // Calculate and return the percent difference from unit value
        return Mathf.RoundToInt(((currentValue - unitValue) / unitValue) * 100);
    }

    /// <summary>
    /// Fills the localized durability template with cur and max.
    /// </summary>
    public static string GetDisplayString(int cur, int max, int def)
    {
        return LocHelper.GetLocalizedMechanic("mech_durability_display", cur, max);
    }

    public static string GetFakeDisplayString(GameItem gameItem)
    {
        return LocHelper.GetLocalizedMechanic("mech_durability_display", GetFakeDurability(gameItem), GetMaxDurability(gameItem));
    }

    public static string GetRealDisplayString(GameItem gameItem)
    {
        return LocHelper.GetLocalizedMechanic("mech_durability_display", GetRealDurability(gameItem), GetMaxDurability(gameItem));
    }

    /// <summary>
    /// Shifts real and fake by the same amount, each clamped to 0..max, so a gap between them lasts
    /// unless clamping closes it. For example, with real 10, fake 30 and max 40, adding 20 gives 30
    /// and 40. If the two values end up equal, the feature is marked as matching again.
    /// </summary>
    public static void ChangeDurability(GameItem gameItem, int amount)
    {
        var curRealDurability = GetRealDurability(gameItem);
        var curFakeDurability = GetFakeDurability(gameItem);
        var maxDurability = GetMaxDurability(gameItem);
        var realDurability = Mathf.Clamp(curRealDurability + amount, 0, maxDurability);
        var fakeDurability = Mathf.Clamp(curFakeDurability + amount, 0, maxDurability);
        SetDurability(gameItem, realDurability, fakeDurability, maxDurability, GetDefDurability(gameItem));
    }

    /// <summary>
    /// Writes one clamped value as both real and fake, which removes any gap between them.
    /// </summary>
    public static void SetCurrentDurability(GameItem gameItem, int value)
    {
        var maxDurability = GetMaxDurability(gameItem);
        var durability = Mathf.Clamp(value, 0, maxDurability);
        SetDurability(gameItem, durability, maxDurability, GetDefDurability(gameItem));
    }

    public static int GetRealDurability(GameItem gameItem)
    {
        return gameItem.GetTagReadonly(DURABILITY_TAG).GetInt();
    }

    public static int GetFakeDurability(GameItem gameItem)
    {
        return gameItem.GetTagReadonly(DURABILITY_FAKE_TAG).GetInt();
    }

    public static int GetMaxDurability(GameItem gameItem)
    {
        return gameItem.GetTagReadonly(MAX_DURABILITY_TAG).GetInt();
    }

    public static int GetDefDurability(GameItem gameItem)
    {
        return gameItem.GetTagReadonly(DEFAULT_DURABILITY_TAG).GetInt();
    }

    /// <summary>
    /// The real value appears only after the feature is discovered. The bar fills by real divided
    /// by max as a float; 30 of 40, for example, fills 0.75.
    /// </summary>
    public static void CreateIngotTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(DURABILITY_TAG) && item.FindItemFeatureByID(DURABILITY_TAG).IsFeatureDiscovered())
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_tooltip_tested"), color: RenderHandler.ColorPalette.LightCyan);
            builder.AddLine(GetRealDisplayString(item), color: RenderHandler.ColorPalette.LightCyan);
            builder.AddProgressBar(GetRealDurability(item) / (float)GetMaxDurability(item), 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan, null, " ");
            builder.AddLine("");
        }
    }
}
