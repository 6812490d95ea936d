/*
 * Keeps a limited-use counter for a game item in its tags and keeps that counter consistent
 * through setup, spending, merging, nightly refill and tooltip display. InitUseCountItem writes
 * the tags and attaches targeting callbacks so that one item can pour its remaining uses into
 * another item with the same identifier. All other methods read and rewrite those same tags. Use,
 * ReplenishUseCount, SetCurrentUseCount and the merge callback change the current count, and when
 * the auto-value flag is set they recompute unitValue as base plus current count times per-use
 * value. OnNight counts refill progress on items that carry a refill period and adds one use
 * whenever the progress reaches that period.
 */
using System;
using System.Linq;
using UnityEngine;

public class UseCountHelper
{
    /// <summary>
    /// These are the tag names that hold all of the counter's state. Tags ending in _INT are read
    /// with GetInt and tags ending in _BOOL with GetBool.
    /// </summary>
    public const string USE_COUNT_ITEM_TAG = "USE_COUNT_ITEM_TAG";
    public const string MAX_USE_COUNT_INT = "MAX_USE_COUNT_INT";
    public const string CURRENT_USE_COUNT_INT = "CURRENT_USE_COUNT_INT";
    public const string USE_COUNT_TRANSFERABLE_BOOL = "USE_COUNT_TRANSFERABLE_BOOL";
    public const string USE_COUNT_DESTROY_ON_EMPTY_BOOL = "USE_COUNT_DESTROY_ON_EMPTY_BOOL";
    public const string USE_COUNT_AUTO_VALUE_BOOL = "USE_COUNT_AUTO_VALUE_BOOL";
    public const string USE_COUNT_BASE_VALUE_INT = "USE_COUNT_BASE_VALUE_INT";
    public const string USE_COUNT_VALUE_PER_USE_INT = "USE_COUNT_VALUE_PER_USE_INT";
    public const string USE_COUNT_REFILL_DAYS_INT = "USE_COUNT_REFILL_DAYS_INT";
    public const string USE_COUNT_REFILL_PROGRESS_INT = "USE_COUNT_REFILL_PROGRESS_INT";
    /// <summary>
    /// The current count starts equal to maxUseCount, so a new item is full. unitValue is not
    /// touched here; it is recalculated only by later calls that change the count.
    /// </summary>
    public static void InitUseCountItem(
        GameItem item,
        int maxUseCount,
        bool transferable = true,
        bool destroyOnEmpty = true,
        bool useAutoValue = false,
        int baseValue = 0,
        int valuePerUse = 0)
    {
        item.ModifyTag(USE_COUNT_ITEM_TAG, delegate (TagState state)
        {
            state.Enable().SetBool(true);
        }, false);
        item.ModifyTag(MAX_USE_COUNT_INT, delegate (TagState state)
        {
            state.Enable().SetInt(maxUseCount);
        }, false);
        item.ModifyTag(CURRENT_USE_COUNT_INT, delegate (TagState state)
        {
            state.Enable().SetInt(maxUseCount);
        }, false);
        item.ModifyTag(USE_COUNT_TRANSFERABLE_BOOL, delegate (TagState state)
        {
            state.Enable().SetBool(transferable);
        }, false);
        item.ModifyTag(USE_COUNT_DESTROY_ON_EMPTY_BOOL, delegate (TagState state)
        {
            state.Enable().SetBool(destroyOnEmpty);
        }, false);
        // The three auto-value tags are written only when useAutoValue is true. Otherwise they
        // stay unwritten, and later GetBool reads of USE_COUNT_AUTO_VALUE_BOOL decide whether
        // unitValue is recomputed.
        if (useAutoValue)
        {
            item.ModifyTag(USE_COUNT_AUTO_VALUE_BOOL, delegate (TagState state)
            {
                state.Enable().SetBool(true);
            }, false);
            item.ModifyTag(USE_COUNT_BASE_VALUE_INT, delegate (TagState state)
            {
                state.Enable().SetInt(baseValue);
            }, false);
            item.ModifyTag(USE_COUNT_VALUE_PER_USE_INT, delegate (TagState state)
            {
                state.Enable().SetInt(valuePerUse);
            }, false);
        }
        // Delegate.Combine appends these handlers to any existing ones. When a combined Func is
        // invoked, it returns the result of the last appended handler, which here is the
        // identifier match.
        if (transferable)
        {
            item.mayThisTargetItemFunc = (Func<GameItem, GameItem, bool>)Delegate.Combine(item.mayThisTargetItemFunc, new Func<GameItem, GameItem, bool>(delegate (GameItem s, GameItem t)
            {
                return s.identifier.Equals(t.identifier);
            }));
            item.canThisTargetItemFunc = (Func<GameItem, GameItem, bool>)Delegate.Combine(item.canThisTargetItemFunc, new Func<GameItem, GameItem, bool>(delegate (GameItem s, GameItem t)
            {
                return s.identifier.Equals(t.identifier);
            }));
        }
        // The merge handler is attached even when transferable is false. At run time it checks the
        // source's transferable tag, an identifier match and GeneralHelper.IsItemOwned before it
        // moves any uses.
        item.onThisTargetItemFunc = (Action<GameItem, GameItem>)Delegate.Combine(item.onThisTargetItemFunc, new Action<GameItem, GameItem>(delegate (GameItem s, GameItem t)
        {
            if (s.GetTagReadonly(USE_COUNT_TRANSFERABLE_BOOL).GetBool() && s.identifier.Equals(t.identifier) && GeneralHelper.IsItemOwned(s, t))
            {
                int sourceCurrent = s.GetTagReadonly(CURRENT_USE_COUNT_INT).GetInt();
                int targetCurrent = t.GetTagReadonly(CURRENT_USE_COUNT_INT).GetInt();
                int targetMax = t.GetTagReadonly(MAX_USE_COUNT_INT).GetInt();
                // space is clamped at 0 so that a target already above its max receives nothing.
                // Example: source 3, target 4 of 5 gives space 1, transferred 1, remaining 2, and
                // the target ends at 5.
                int space = Mathf.Max(0, targetMax - targetCurrent);
                int transferred = Mathf.Min(sourceCurrent, space);
                int remaining = sourceCurrent - transferred;
                int newTargetCurrent = targetCurrent + transferred;
                t.ModifyTag(CURRENT_USE_COUNT_INT, delegate (TagState state)
                {
                    state.Enable().SetInt(newTargetCurrent);
                }, false);
                s.ModifyTag(CURRENT_USE_COUNT_INT, delegate (TagState state)
                {
                    state.Enable().SetInt(remaining);
                }, false);
                // The source and target each recompute their value from their own base and per-use
                // tags, so the two items can be priced differently.
                if (t.GetTagReadonly(USE_COUNT_AUTO_VALUE_BOOL).GetBool())
                {
                    int targetBase = t.GetTagReadonly(USE_COUNT_BASE_VALUE_INT).GetInt();
                    int targetPerUse = t.GetTagReadonly(USE_COUNT_VALUE_PER_USE_INT).GetInt();
                    t.unitValue = targetBase + newTargetCurrent * targetPerUse;
                }
                if (s.GetTagReadonly(USE_COUNT_AUTO_VALUE_BOOL).GetBool())
                {
                    int sourceBase = s.GetTagReadonly(USE_COUNT_BASE_VALUE_INT).GetInt();
                    int sourcePerUse = s.GetTagReadonly(USE_COUNT_VALUE_PER_USE_INT).GetInt();
                    s.unitValue = sourceBase + remaining * sourcePerUse;
                }
                // The source is destroyed only when the transfer empties it completely and its
                // destroy flag is set. A partial transfer leaves it in place with the leftover
                // uses.
                if (s.GetTagReadonly(USE_COUNT_DESTROY_ON_EMPTY_BOOL).GetBool() && remaining == 0)
                {
                    s.Destroy();
                }
            }
        }));
    }

    /// <summary>
    /// Use spends charge uses without first checking that enough remain, and the count floors at 0.
    /// Example: current 2, charge 3 gives 0, and the item is destroyed if flagged. Items without
    /// USE_COUNT_ITEM_TAG are ignored.
    /// </summary>
    public static void Use(GameItem item, int charge = 1)
    {
        if (item.IsTag(USE_COUNT_ITEM_TAG))
        {
            int current = item.GetTagReadonly(CURRENT_USE_COUNT_INT).GetInt();
            int newCharge = Mathf.Max(0, current - charge);
            item.ModifyTag(CURRENT_USE_COUNT_INT, delegate (TagState state)
            {
                state.Enable().SetInt(newCharge);
            }, false);
            bool destroyOnEmpty = item.GetTagReadonly(USE_COUNT_DESTROY_ON_EMPTY_BOOL).GetBool();
            if (item.GetTagReadonly(USE_COUNT_AUTO_VALUE_BOOL).GetBool())
            {
                int baseValue = item.GetTagReadonly(USE_COUNT_BASE_VALUE_INT).GetInt();
                int valuePerUse = item.GetTagReadonly(USE_COUNT_VALUE_PER_USE_INT).GetInt();
                item.unitValue = baseValue + newCharge * valuePerUse;
            }
            // The destroy check comes after the count and value have been written, so both updates
            // land on the item before Destroy is called.
            if (destroyOnEmpty && newCharge <= 0)
            {
                item.Destroy();
            }
        }
    }
    /// <summary>
    /// Returns false for items without the counter tag. A charge of 0 or less is always allowed for
    /// tagged items, because the count never goes below 0 through Use or SetCurrentUseCount.
    /// </summary>
    public static bool CanUse(GameItem item, int charge = 1)
    {
        return item.IsTag(USE_COUNT_ITEM_TAG) && item.GetTagReadonly(CURRENT_USE_COUNT_INT).GetInt() >= charge;
    }
    /// <summary>
    /// Adds a localized header, a 10-segment progress bar filled to current/max, and a
    /// "(current/max)" line. Refill lines are added only when the item has a refill period.
    /// </summary>
    public static void CreateUseCountItemTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(USE_COUNT_ITEM_TAG))
        {
            int current = item.GetTagReadonly(CURRENT_USE_COUNT_INT).GetInt();
            int max = item.GetTagReadonly(MAX_USE_COUNT_INT).GetInt();
            // A max of 0 is replaced by 1 to avoid dividing by zero. This replacement also changes
            // the shown max and the current < max test below. Example: 0/0 displays as an empty
            // bar and "(0/1)".
            if (max == 0) max = 1;
            builder.Add(LocHelper.GetLocalizedMechanic("mech_use_count_use_left"), RenderHandler.ColorPalette.None, "", false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
            builder.AddProgressBar(current / (float)max, 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan, null, " ", true, false);
            builder.AddLine("(" + current.ToString() + "/" + ((float)max).ToString() + ")", true, RenderHandler.ColorPalette.LightCyan, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
            if (item.IsTag(USE_COUNT_REFILL_DAYS_INT))
            {
                int days = Mathf.Max(1, item.GetTagReadonly(USE_COUNT_REFILL_DAYS_INT).GetInt());
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_use_count_refill", days), true, RenderHandler.ColorPalette.LightCyan, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
                if (current < max)
                {
                    int curDays = item.GetTagReadonly(USE_COUNT_REFILL_PROGRESS_INT).GetInt();
                    // daysLeft is at least 1. Example: a 3-day period with progress 1 gives 2 and
                    // the "next" text. Progress 2 gives 1, which shows the "tomorrow" text
                    // instead.
                    int daysLeft = Mathf.Max(1, days - curDays);
                    string _text = (daysLeft == 1 ? LocHelper.GetLocalizedMechanic("mech_use_count_refill_tomorrow") : LocHelper.GetLocalizedMechanic("mech_use_count_refill_next", daysLeft));
                    builder.AddLine(_text, true, RenderHandler.ColorPalette.LightCyan, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
                }
            }
        }
    }
    /// <summary>
    /// The period is floored at 1 and progress is reset to 0. Refill only happens in OnNight, and
    /// only when the item also carries USE_COUNT_ITEM_TAG from InitUseCountItem.
    /// </summary>
    public static void InitAutoRefill(GameItem item, int daysPerUse)
    {
        item.ModifyTag(USE_COUNT_REFILL_DAYS_INT, delegate (TagState state)
        {
            state.Enable().SetInt(Mathf.Max(1, daysPerUse));
        }, false);
        item.ModifyTag(USE_COUNT_REFILL_PROGRESS_INT, delegate (TagState state)
        {
            state.Enable().SetInt(0);
        }, false);
    }
    /// <summary>
    /// Walks every item returned by EmporiumEntry.Instance.GetAllItems() and skips nulls, untagged
    /// items and items without a refill period.
    /// </summary>
    public static void OnNight()
    {
        foreach (GameItem gameItem in EmporiumEntry.Instance.GetAllItems())
        {
            if (gameItem != null && gameItem.IsTag(USE_COUNT_ITEM_TAG) && gameItem.IsTag(USE_COUNT_REFILL_DAYS_INT))
            {
                int maxCount = gameItem.GetTagReadonly(MAX_USE_COUNT_INT).GetInt();
                // A full item has its progress reset to 0 each time. This means the countdown to
                // the next refill begins only on the first night the item is below max.
                if (gameItem.GetTagReadonly(CURRENT_USE_COUNT_INT).GetInt() >= maxCount)
                {
                    gameItem.ModifyTag(USE_COUNT_REFILL_PROGRESS_INT, delegate (TagState state)
                    {
                        state.Enable().SetInt(0);
                    }, false);
                }
                else
                {
                    int refillDays = Mathf.Max(1, gameItem.GetTagReadonly(USE_COUNT_REFILL_DAYS_INT).GetInt());
                    int progress = gameItem.GetTagReadonly(USE_COUNT_REFILL_PROGRESS_INT).GetInt() + 1;
                    // Example with refillDays 3: progress goes 1, then 2, then reaches 3. At that
                    // point one use is replenished and progress returns to 0, so the item gains
                    // one use every third night. A period of 1 refills every night.
                    if (progress >= refillDays)
                    {
                        UseCountHelper.ReplenishUseCount(gameItem, 1);
                        progress = 0;
                    }
                    gameItem.ModifyTag(USE_COUNT_REFILL_PROGRESS_INT, delegate (TagState state)
                    {
                        state.Enable().SetInt(progress);
                    }, false);
                }
            }
        }
    }

    /// <summary>
    /// The new max is floored at 0. The current count is lowered to fit the new max but is never
    /// raised by this method. Example: 4/5 with amount -2 becomes 3/3. unitValue is not recomputed.
    /// </summary>
    public static void ModMaxUseCount(GameItem item, int amount)
    {
        if (item.IsTag(USE_COUNT_ITEM_TAG))
        {
            int max = item.GetTagReadonly(MAX_USE_COUNT_INT).GetInt();
            int current = item.GetTagReadonly(CURRENT_USE_COUNT_INT).GetInt();
            int newMax = Mathf.Max(0, max + amount);
            int newCurrent = Mathf.Min(newMax, current);
            item.ModifyTag(MAX_USE_COUNT_INT, delegate (TagState state)
            {
                state.Enable().SetInt(newMax);
            }, false);
            item.ModifyTag(CURRENT_USE_COUNT_INT, delegate (TagState state)
            {
                state.Enable().SetInt(newCurrent);
            }, false);
        }
    }

    /// <summary>
    /// The count is capped at max. The value is recomputed only when the count actually rose, so
    /// calling this on a full item leaves unitValue unchanged.
    /// </summary>
    public static void ReplenishUseCount(GameItem item, int amount)
    {
        if (item.IsTag(USE_COUNT_ITEM_TAG))
        {
            int max = item.GetTagReadonly(MAX_USE_COUNT_INT).GetInt();
            int current = item.GetTagReadonly(CURRENT_USE_COUNT_INT).GetInt();
            int newCurrent = Mathf.Min(max, current + amount);
            item.ModifyTag(CURRENT_USE_COUNT_INT, delegate (TagState state)
            {
                state.Enable().SetInt(newCurrent);
            }, false);
            // added is 0 when the item was already full. Example: max 5, current 4, amount 3 gives
            // newCurrent 5 and added 1.
            int added = newCurrent - current;
            if (item.GetTagReadonly(USE_COUNT_AUTO_VALUE_BOOL).GetBool() && added > 0)
            {
                int baseValue = item.GetTagReadonly(USE_COUNT_BASE_VALUE_INT).GetInt();
                int valuePerUse = item.GetTagReadonly(USE_COUNT_VALUE_PER_USE_INT).GetInt();
                item.unitValue = baseValue + newCurrent * valuePerUse;
            }
        }
    }

    /// <summary>
    /// The amount is clamped to the range 0 to max, so 7 on a max of 5 stores 5 and -1 stores 0.
    /// The value is recomputed whenever auto value is on. Unlike Use, reaching 0 here never
    /// destroys the item.
    /// </summary>
    public static void SetCurrentUseCount(GameItem item, int amount)
    {
        if (item.IsTag(USE_COUNT_ITEM_TAG))
        {
            int max = item.GetTagReadonly(MAX_USE_COUNT_INT).GetInt();
            int newCurrent = Mathf.Clamp(amount, 0, max);
            item.ModifyTag(CURRENT_USE_COUNT_INT, delegate (TagState state)
            {
                state.Enable().SetInt(newCurrent);
            }, false);
            if (item.GetTagReadonly(USE_COUNT_AUTO_VALUE_BOOL).GetBool())
            {
                int baseValue = item.GetTagReadonly(USE_COUNT_BASE_VALUE_INT).GetInt();
                int valuePerUse = item.GetTagReadonly(USE_COUNT_VALUE_PER_USE_INT).GetInt();
                item.unitValue = baseValue + newCurrent * valuePerUse;
            }
        }
    }
}
