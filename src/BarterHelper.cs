/*
 * Computes and shows per-trader price multipliers and payment rules, all stored as tags on the
 * trader character. Setters write a flag tag plus a value or list tag, and the readers use the
 * value only while the flag is enabled. Item-specific adjustments come from parallel lists of tags
 * and percents. GetVendorDiscount multiplies that adjustment by the trader's buy multiplier for
 * items tagged TAG_NOT_PURCHASED, or by the sell multiplier for all other items. The tooltip
 * builders take the trader from OverlayHandler.current.currentBarterCharacter and add nothing when
 * it is null.
 */
using System.Collections.Generic;
using UnityEngine;

public class BarterHelper
{

    public const double GLOBAL_BUY_PRICE_PENALTY = 1.1;
    public const double GLOBAL_SELL_PRICE_PENALTY = 0.9;

    /// <summary>
    /// Key for the trader's parallel lists of item tags and integer percent adjustments.
    /// SetVendorDiscount writes these lists, and both GetVendorDiscount variants read them.
    /// </summary>
    public const string DISCOUNT_TAG_LIST = "DISCOUNT_TAG_LIST";

    /// <summary>
    /// Each payment rule has a flag tag that switches it on and a list tag naming the item tags it
    /// matches. DoesTraderAcceptThisItemAsPayment shows how the two rules combine.
    /// </summary>
    public const string ONLY_ACCEPT_AS_PAYMENT_TAG_ITEM_LIST = "ONLY_ACCEPT_AS_PAYMENT_TAG_ITEM_LIST";
    public const string ONLY_ACCEPT_AS_PAYMENT_TAG = "ONLY_ACCEPT_AS_PAYMENT_TAG";
    public const string NEVER_ACCEPT_AS_PAYMENT_TAG_ITEM_LIST = "NEVER_ACCEPT_AS_PAYMENT_TAG_ITEM_LIST";
    public const string NEVER_ACCEPT_AS_PAYMENT_TAG = "NEVER_ACCEPT_AS_PAYMENT_TAG";

    /// <summary>
    /// Flag and value tag pairs. The stored double is read only while its flag tag is enabled;
    /// otherwise the multiplier is 1.
    /// </summary>
    public const string TRADER_PRICE_BUY_MULTIPLIER_TAG = "TRADER_PRICE_BUY_MULTIPLIER_TAG";
    public const string TRADER_PRICE_BUY_MULTIPLIER_DOUBLE = "TRADER_PRICE_BUY_MULTIPLIER_DOUBLE";
    public const string TRADER_PRICE_SELL_MULTIPLIER_TAG = "TRADER_PRICE_SELL_MULTIPLIER_TAG";
    public const string TRADER_PRICE_SELL_MULTIPLIER_DOUBLE = "TRADER_PRICE_SELL_MULTIPLIER_DOUBLE";

    /// <summary>
    /// Starts from 1 and adds each matching tag's percent divided by 100, so the percents stack by
    /// addition. With tags [a, b] and percents [-20, 50], an item tagged only a gets 1 - 0.2 = 0.8,
    /// and an item tagged with both gets 1.3.
    /// </summary>
    public static double GetDiscountMultipler(GameItem item, List<string> tagList, List<int> discountList)
    {
        // The lists are paired by index, so lists of different lengths log an error and return a
        // neutral 1.
        if (tagList.Count != discountList.Count)
        {
            Debug.Log("Error: Barter taglist and discout list count is not matching!");
            return 1;


        }

        double discount = 1;

        for (int i = 0; i < tagList.Count; i++) 
        {
            if (item.IsTag(tagList[i]))
            {
                double tagDiscontToBe = discountList[i];
                discount += tagDiscontToBe / 100;
            }
        }

        // A total below zero is raised to 0.01. A total of exactly 0 is returned unchanged.
        if (discount < 0)
        {
            discount = 0.01;
        }

        return discount;
    }

    public static double GetVendorDiscount(GameCharacterItem gci, GameItem item)
    {
        (List<string> tagList, List<int> discountList) = MetaHelper.RetrieveListInTagSystemStringInt(DISCOUNT_TAG_LIST, gci);

        double tagMultiplier = 1;

        // TAG_NOT_PURCHASED decides which multiplier applies, so at most one of these two branches
        // runs: the buy multiplier for such items, and the sell multiplier for the rest.
        if (gci.IsTag(TRADER_PRICE_BUY_MULTIPLIER_TAG) && item.IsTag(GameCharacterItem.TAG_NOT_PURCHASED))
        {
            tagMultiplier = gci.GetTagReadonly(TRADER_PRICE_BUY_MULTIPLIER_DOUBLE).GetDouble();
        }

        if (gci.IsTag(TRADER_PRICE_SELL_MULTIPLIER_TAG) && !item.IsTag(GameCharacterItem.TAG_NOT_PURCHASED))
        {
            tagMultiplier = gci.GetTagReadonly(TRADER_PRICE_SELL_MULTIPLIER_DOUBLE).GetDouble();
        }


        // Example: an item adjustment of 0.8 and a buy multiplier of 1.5 give 1.2.
        return GetDiscountMultipler(item, tagList, discountList) * tagMultiplier;
    }

    /// <summary>
    /// Same lookup without the trader-wide multiplier, so the tooltip can show the two parts on
    /// separate lines.
    /// </summary>
    public static double GetVendorDiscountItemOnly(GameCharacterItem gci, GameItem item)
    {
        (List<string> tagList, List<int> discountList) = MetaHelper.RetrieveListInTagSystemStringInt(DISCOUNT_TAG_LIST, gci);
        return GetDiscountMultipler(item, tagList, discountList);
    }

    /// <summary>
    /// Returns the stored buy multiplier when its flag tag is enabled, and 1 otherwise.
    /// </summary>
    public static double GetVendorOverrallBuyMultiplier(GameCharacterItem gci, GameItem item)
    {
        double tagMultiplier = 1;

        if (gci.IsTag(TRADER_PRICE_BUY_MULTIPLIER_TAG))
        {
            tagMultiplier = gci.GetTagReadonly(TRADER_PRICE_BUY_MULTIPLIER_DOUBLE).GetDouble();
        }

        return tagMultiplier;
    }

    public static double GetVendorOverrallSellMultiplier(GameCharacterItem gci, GameItem item)
    {
        double tagMultiplier = 1;

        if (gci.IsTag(TRADER_PRICE_SELL_MULTIPLIER_TAG))
        {
            tagMultiplier = gci.GetTagReadonly(TRADER_PRICE_SELL_MULTIPLIER_DOUBLE).GetDouble();
        }

        return tagMultiplier;
    }

    /// <summary>
    /// The two lists should have the same length and are paired by index. A length mismatch makes
    /// GetDiscountMultipler return 1 for every item.
    /// </summary>
    public static void SetVendorDiscount(GameCharacterItem gci, List<string> tagList, List<int> discountList)
    {
        MetaHelper.StoreListInTagSystemStringInt(tagList, discountList, DISCOUNT_TAG_LIST, gci);
    }

    public static void CreateDiscountedBarteringItemTooltip(RichTextBuilder builder, GameItem item)
    {
        var currentBarterCharacter = OverlayHandler.current.currentBarterCharacter;

        if (currentBarterCharacter != null) 
        {
            double itemModifier = GetVendorDiscountItemOnly(currentBarterCharacter, item);
            double overrallBuyModifier = GetVendorOverrallBuyMultiplier(currentBarterCharacter, item);
            double overrallSellModifier = GetVendorOverrallSellMultiplier(currentBarterCharacter, item);

            // The colours show which way the modifier goes for the player. For trader goods tagged
            // TAG_NOT_PURCHASED, a value above 1 is red and a value below 1 is green; for the
            // player's own items it is the reverse. A modifier of exactly 1 adds no line.
            if (itemModifier > 1)
            {
                if (item.IsTag(GameCharacterItem.TAG_NOT_PURCHASED))
                {
                    builder.AddLine("Value Modifier (Shortage): x" + itemModifier.ToString(), true, RenderHandler.ColorPalette.LightRed);
                }
                else
                {
                    builder.AddLine("Value Modifier (Shortage): x" + itemModifier.ToString(), true, RenderHandler.ColorPalette.LightGreen);
                }

            }
            else if (itemModifier < 1)
            {
                if (item.IsTag(GameCharacterItem.TAG_NOT_PURCHASED))
                {
                    builder.AddLine("Value Modifier (Discount): x" + itemModifier.ToString(), true, RenderHandler.ColorPalette.LightGreen);
                }
                else
                {
                    builder.AddLine("Value Modifier (Surplus): x" + itemModifier.ToString(), true, RenderHandler.ColorPalette.LightRed);
                }
            }

            // The trader buy modifier is listed only for items tagged TAG_NOT_PURCHASED and the
            // sell modifier only for the rest, matching the choice made in GetVendorDiscount. An
            // exact value of 1 is not shown.
            if (!overrallBuyModifier.Equals(1) && item.IsTag(GameCharacterItem.TAG_NOT_PURCHASED))
            {
                if (overrallBuyModifier > 1)
                {
                    builder.AddLine("Trader Buy Modifier: x" + overrallBuyModifier.ToString(), true, RenderHandler.ColorPalette.LightRed);
                }
                else
                {
                    builder.AddLine("Trader Buy Modifier: x" + overrallBuyModifier.ToString(), true, RenderHandler.ColorPalette.LightGreen);
                }

            }

            if (!overrallSellModifier.Equals(1) && !item.IsTag(GameCharacterItem.TAG_NOT_PURCHASED))
            {
                if (overrallSellModifier > 1)
                {
                    builder.AddLine("Trader Sell Modifier: x" + overrallSellModifier.ToString(), true, RenderHandler.ColorPalette.LightGreen);
                }
                else
                {
                    builder.AddLine("Trader Sell Modifier: x" + overrallSellModifier.ToString(), true, RenderHandler.ColorPalette.LightRed);
                }

            }


        }
    }

    public static void CreateTaggedItemAsPaymentTooltip(RichTextBuilder builder, GameItem item)
    {
        var currentBarterCharacter = OverlayHandler.current.currentBarterCharacter;

        // Only items without TAG_NOT_PURCHASED get this warning. It appears whenever the payment
        // check does not return 1.
        if (currentBarterCharacter != null && !item.IsTag(GameCharacterItem.TAG_NOT_PURCHASED))
        {

            if (DoesTraderAcceptThisItemAsPayment(item, currentBarterCharacter) != 1)
            {
                builder.AddLine("The Trader's not interested to trade this", true, RenderHandler.ColorPalette.LightRed);
            }

        }
    }

    /// <summary>
    /// Enables the only-accept flag and stores its tag list. From then on, an item passes only if
    /// it carries at least one of the listed tags.
    /// </summary>
    public static void SetOnlyAcceptTaggedItemAsPayment(List<string> itemTags, GameCharacterItem trader)
    {
        trader.EnableTag(ONLY_ACCEPT_AS_PAYMENT_TAG, false);
        MetaHelper.StoreListInTagSystem(itemTags, ONLY_ACCEPT_AS_PAYMENT_TAG_ITEM_LIST, trader);
    }

    /// <summary>
    /// Returns 1 to accept and 0 to refuse. The only-accept list is checked first and returns in
    /// every case, so when both flags are set the never-accept list has no effect. An empty
    /// only-accept list refuses every item, an empty never-accept list accepts every item, and with
    /// neither flag set every item is accepted.
    /// </summary>
    public static double DoesTraderAcceptThisItemAsPayment(GameItem item, GameCharacterItem trader) 
    {
        if (trader.IsTag(ONLY_ACCEPT_AS_PAYMENT_TAG))
        {
            var acceptTags = MetaHelper.RetrieveListInTagSystem(ONLY_ACCEPT_AS_PAYMENT_TAG_ITEM_LIST, trader);

            foreach (var tag in acceptTags) 
            { 
                if (item.IsTag(tag)) return 1;
            }

            return 0;
        }

        if (trader.IsTag(NEVER_ACCEPT_AS_PAYMENT_TAG))
        {
            var acceptTags = MetaHelper.RetrieveListInTagSystem(NEVER_ACCEPT_AS_PAYMENT_TAG_ITEM_LIST, trader);

            foreach (var tag in acceptTags)
            {
                if (item.IsTag(tag)) return 0;
            }

            return 1;

        }

        return 1;
    }

    /// <summary>
    /// The flag is enabled before the value is stored, because the multiplier readers ignore the
    /// value tag while the flag is off.
    /// </summary>
    public static void SetTraderOverrallBuyPrice(GameCharacterItem trader, double multiplier) 
    {
        trader.EnableTag(TRADER_PRICE_BUY_MULTIPLIER_TAG, false);

        trader.ModifyTag(TRADER_PRICE_BUY_MULTIPLIER_DOUBLE, (state) => state.SetDouble(multiplier), false);
    }

    public static void SetTraderOverrallSellPrice(GameCharacterItem trader, double multiplier)
    {
        trader.EnableTag(TRADER_PRICE_SELL_MULTIPLIER_TAG, false);

        trader.ModifyTag(TRADER_PRICE_SELL_MULTIPLIER_DOUBLE, (state) => state.SetDouble(multiplier), false);
    }
}
