/// <summary>
/// Tracks stolen items through STOLEN_TAG, with the heat stored in STOLEN_VALUE_INT. InitStolenItem
/// derives the starting heat from the item's base value, and UpdateStolenItem lowers it on each
/// call until the status clears. IsFound, ApplyStolenDiscount and GetStolenItemTradingRepBonus read
/// the heat in bands of 25, 50 and 75. SetHeat and RemoveStolenStatus write it directly. Most of
/// the methods do nothing, or return a neutral value, for items without the tag.
/// </summary>
public class StolenHelper
{
    public const string STOLEN_TAG = "STOLEN_TAG";
    public const string STOLEN_VALUE_INT = "STOLEN_VALUE_INT";
    public const int DEFAULT_HEAT_LOSS = 18;
    public const int MINIMAL_THRESHOLD = 17;
    public const int LOW_THRESHOLD = 50;
    public const int MID_THRESHOLD = 85;
    public const int HIGH_THRESHOLD = 140;

    public static void CreateStolenItemTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(STOLEN_TAG))
        {
            int intValue = item.GetTagReadonly(STOLEN_VALUE_INT).GetInt();
            builder.Add(LocHelper.GetLocalizedMechanic("mech_stolen_tooltip", intValue), RenderHandler.ColorPalette.LightRed);
        }
    }

    public static bool IsStolenItem(GameItem item)
    {
        return item.IsTag(STOLEN_TAG);
    }

    public static void SetHeat(GameItem item, int heat)
    {
        // An already stolen item only gets its value overwritten; otherwise both tags are enabled
        // first.
        if (item.IsTag(STOLEN_TAG))
        {
            item.ModifyTag(STOLEN_VALUE_INT, (state) => 
            {
                state.SetInt(heat);
            });
        }
        else
        {
            item.EnableTag(STOLEN_TAG);
            item.ModifyTag(STOLEN_VALUE_INT, (state) => 
            {
                state.Enable();
                state.SetInt(heat);
            });
        }
    }

    public static int GetFoundChance(GameItem item){
        return item.GetTagReadonly(STOLEN_VALUE_INT).GetInt();
    }

    public static bool IsFound(GameItem item)
    {
        // The heat itself is passed to RNG.Roll as the chance, and the roll happens only for items
        // carrying the tag.
        return item.IsTag(STOLEN_TAG) && RNG.Roll(GetFoundChance(item));
    }

    public static void InitStolenItem(GameItem item, int forcedHeat = 0)
    {
        // Items that are already stolen keep their current heat.
        if (item.IsTag(STOLEN_TAG))
        {
            return;
        }
        // When stealing an item, the heat value is set from its base value
        // and decreases over the days.
        // A price too low won't trigger a stolen status.

        item.EnableTag(STOLEN_TAG);
        // A positive forcedHeat skips the value bands; zero or a negative value falls through to
        // them.
        if (forcedHeat > 0)
        {
            item.ModifyTag(STOLEN_VALUE_INT, (state) => 
            {
                state.Enable();
                state.SetInt(forcedHeat);
            });
            return;
        }
        int itemValue = (int)item.GetBaseValue();
        // Base value bands: 17 or less clears the status again and zeroes the heat, 18–49 gives
        // 25, 50–84 gives 50, 85–139 gives 75, and 140 or more gives 100. For example, base value
        // 60 yields heat 50.
        if (itemValue<= MINIMAL_THRESHOLD)
        {
            item.DisableTag(STOLEN_TAG);
            item.ModifyTag(STOLEN_VALUE_INT, (state) => 
            {
                state.SetInt(0);
            });
            item.DisableTag(STOLEN_VALUE_INT);
        }
        else if (itemValue < LOW_THRESHOLD)
        {
            item.ModifyTag(STOLEN_VALUE_INT, (state) => 
            {
                state.Enable();
                state.SetInt(25);
            });
        }
        else if (itemValue < MID_THRESHOLD)
        {
            item.ModifyTag(STOLEN_VALUE_INT, (state) =>
            {
                state.Enable();
                state.SetInt(LOW_THRESHOLD);
            });
        }
        else if (itemValue < HIGH_THRESHOLD)
        {
            item.ModifyTag(STOLEN_VALUE_INT, (state) =>
            {
                state.Enable();
                state.SetInt(75);
            });
        }
        else
        {
            item.ModifyTag(STOLEN_VALUE_INT, (state) =>
            {
                state.Enable();
                state.SetInt(100);
            });
        }
    }

    public static void RemoveStolenStatus(GameItem item)
    {
        if (item.IsTag(STOLEN_TAG))
        {
            // The value is zeroed while its tag is left as it is; the master tag alone marks the
            // item as not stolen.
            item.DisableTag(STOLEN_TAG);
            item.ModifyTag(STOLEN_VALUE_INT, (state) =>{
                state.SetInt(0);
            });
        }
    }

    public static void UpdateStolenItem(GameItem item)
    {
        if (!item.IsTag(STOLEN_TAG))
        {
            return;
        }
        int heat = item.GetTagReadonly(STOLEN_VALUE_INT).GetInt();
        // Loss per call is 18, or 16, 14, 12 or 10 for the LOW, MID, HIGH or CRITICAL contraband
        // tags; only the first match in that order counts.
        int decreaseFactor = DEFAULT_HEAT_LOSS;
        if(item.IsTag("CONTRABAND_LEVEL_LOW")) {
            decreaseFactor -= 2;
        } else if(item.IsTag("CONTRABAND_LEVEL_MID")) {
            decreaseFactor -= 4;
        } else if(item.IsTag("CONTRABAND_LEVEL_HIGH")) {
            decreaseFactor -= 6;
        } else if(item.IsTag("CONTRABAND_LEVEL_CRITICAL")) {
            decreaseFactor -= 8;
        }

        heat -= decreaseFactor;
        // Heat 100 with no contraband tag goes 82, 64, 46, 28, 10, and the sixth call reaches -8,
        // which clears the status.
        if (heat <= 0)
        {
            item.DisableTag(STOLEN_TAG);
            item.ModifyTag(STOLEN_VALUE_INT, (state) => 
            {
                state.SetInt(0);
            });
        }
        else
        {
            item.ModifyTag(STOLEN_VALUE_INT, (state) => 
            {
                state.SetInt(heat);
            });
        }
    }

    public static void ApplyStolenDiscount(GameItem item)
    {
        if (item.IsTag(STOLEN_TAG))
        {
            int value = item.GetTagReadonly(STOLEN_VALUE_INT).GetInt();
            // Each call adds one feature, chosen by band: up to 25 low, 26–50 mid, 51–75 high, and
            // above 75 the base StolenBonusBuying.
            if (value <= 25)
            {
                item.AddItemFeature(ItemFeatureList.StolenBonusBuyingLow());
            }
            else if (value <= LOW_THRESHOLD)
            {
                item.AddItemFeature(ItemFeatureList.StolenBonusBuyingMid());
            }
            else if (value <= 75)
            {
                item.AddItemFeature(ItemFeatureList.StolenBonusBuyingHigh());
            }
            else
            {
                item.AddItemFeature(ItemFeatureList.StolenBonusBuying());
            }
        }
    }

    public static float GetStolenItemTradingRepBonus(GameItem item)
    {
        if (item.IsTag(STOLEN_TAG))
        {
            int value = item.GetTagReadonly(STOLEN_VALUE_INT).GetInt();
            // Trading-rep multipliers use the same bands, 1.5, 2.0, 2.5 and 3.0, while items that
            // are not stolen return 1.0.
            if (value <= 25)
            {
                return 1.5f;
            }
            if (value <= LOW_THRESHOLD)
            {
                return 2.0f;
            }
            if (value <= 75)
            {
                return 2.5f;
            }
            return 3.0f;
        }
        return 1.0f;
    }
}
