using UnityEngine;

/// <summary>
/// Calorie bags that split in halves and merge up to a full bag. Calories are stored in
/// CALORIE_VALUE_TAG and drive the item's value.
/// </summary>
public class IndustrialFishFeedHelper
{
    public const string INDUSTRIAL_FISH_FEED_TAG = "INDUSTRIAL_FISH_FEED_TAG";
    public const string FEED_ID = "industrial_fish_feed";
    /// <summary>Calories in a full bag, also the most a bag can hold after merging.</summary>
    public const int DEFAULT_KCAL = 5000;
    /// <summary>Calories per unit of item value.</summary>
    public const int KCAL_PER_CREDIT = 50;
    /// <summary>Smallest piece a split may leave.</summary>
    public const int MIN_PIECE_KCAL = 500;
    /// <summary>Growth rate shown in the tooltip as a percentage.</summary>
    public const float GROWTH_RATE = 0.75f;

    public static bool IsFeed(GameItem item)
    {
        return item != null && item.IsTag(INDUSTRIAL_FISH_FEED_TAG);
    }

    public static int GetKcal(GameItem feed)
    {
        return feed.GetTagReadonly("CALORIE_VALUE_TAG").GetInt();
    }

    public static GameItem CreateFeed(int kcal = DEFAULT_KCAL)
    {
        GameItem item = ItemDirectory.CreateEmptyItem()
            .SetName(LocHelper.GetLocalizedItem("item_industrial_fish_feed_name"))
            .SetSpriteAndShape("Items/items_aquaculture", "fish_food2");
        item.shortDescription = LocHelper.GetLocalizedItem("item_industrial_fish_feed_desc");
        item.EnableTag(INDUSTRIAL_FISH_FEED_TAG);
        FoodItemHelper.InitFoodItem(item, kcal);
        SetKcal(item, kcal);
        // Activating the item in its slot splits a portion off.
        item.mayActivateSlotItemFunc = (s, _inv, _slot) => GeneralHelper.IsItemOwned(s) && CanSplit(s);
        item.canActivateSlotItemFunc = (s, _inv, _slot) => GeneralHelper.IsItemOwned(s) && CanSplit(s);
        item.onActivateSlotItemFunc = (s, inv, _slot) => Split(s);
        item.maySelectSlotItemFunc = (s, _inv, _slot) => true;
        item.canSelectSlotItemFunc = (s, _inv, _slot) => true;
        // Dropping onto another feed item merges them when the total fits.
        item.mayThisTargetItemFunc += (s, t) => GeneralHelper.IsItemOwned(s, t) && CanMerge(s, t);
        item.canThisTargetItemFunc += (s, t) => GeneralHelper.IsItemOwned(s, t) && CanMerge(s, t);
        item.onThisTargetItemFunc += (s, t) => Merge(s, t);
        AudioHelper.InitProduce(item);
        return item;
    }

    /// <summary>Sets the calorie value; a value of zero or less destroys the item.</summary>
    public static void SetKcal(GameItem feed, int kcal)
    {
        if (kcal <= 0)
        {
            feed.Destroy();
            return;
        }
        feed.ModifyTag("CALORIE_VALUE_TAG", state => state.Enable().SetInt(kcal));
        // Integer division drops the remainder. For example, 5000 kcal is worth 100, 549 kcal is
        // worth 10, and 49 kcal is worth 0.
        feed.unitValue = kcal / KCAL_PER_CREDIT;
    }

    /// <summary>Splittable while both halves stay at or above MIN_PIECE_KCAL.</summary>
    public static bool CanSplit(GameItem feed)
    {
        // 1000 kcal is the smallest splittable bag, giving two pieces of 500. A bag of 999 kcal
        // cannot be split.
        return GetKcal(feed) >= MIN_PIECE_KCAL * 2;
    }

    /// <summary>Merge source's whole content into target while it fits (max 5000 kcal).</summary>
    public static bool CanMerge(GameItem source, GameItem target)
    {
        // For example, 3000 + 2000 merges but 3000 + 2001 does not. The identity check stops a bag
        // being merged into itself.
        return IsFeed(target) && target != source && GetKcal(source) + GetKcal(target) <= DEFAULT_KCAL;
    }

    /// <summary>Removes up to `wanted` kcal from the bag and returns the drawn amount.</summary>
    public static int Draw(GameItem feed, int wanted)
    {
        int kcal = GetKcal(feed);
        // A negative request draws nothing. Drawing the whole bag sets it to 0 kcal, which
        // destroys it.
        int drawn = Mathf.Clamp(wanted, 0, kcal);
        if (drawn <= 0)
        {
            return 0;
        }
        SetKcal(feed, kcal - drawn);
        return drawn;
    }

    /// <summary>Splits the bag in half; the new piece is added to the same inventory.
    /// No-op below the minimum piece size.</summary>
    private static void Split(GameItem feed)
    {
        if (!CanSplit(feed))
        {
            return;
        }
        int kcal = GetKcal(feed);
        // The new piece gets the rounded-down half, so the odd calorie stays in the original bag:
        // 1001 gives a piece of 500 and leaves 501.
        int remainder = kcal / 2;
        GameItem piece = ItemSpawner.Spawn(FEED_ID);
        // If spawning fails, the original bag keeps all its calories.
        if (piece == null)
        {
            return;
        }
        SetKcal(piece, remainder);
        SetKcal(feed, kcal - remainder);
        GraphUtils.EmporiumTryAdd(feed.parentInventory, piece);
        AudioManager.Instance.Play3("click_vintage");
    }

    /// <summary>Source's content moves into target, source consumed.</summary>
    private static void Merge(GameItem source, GameItem target)
    {
        if (!CanMerge(source, target))
        {
            return;
        }
        int kcal = GetKcal(source);
        if (kcal <= 0)
        {
            return;
        }
        // The CanMerge check above keeps this total at or below DEFAULT_KCAL.
        SetKcal(target, GetKcal(target) + kcal);
        source.Destroy();
        AudioManager.Instance.Play3("click_vintage");
    }

    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!IsFeed(item))
        {
            return;
        }
        // 0.75 is shown as 75.
        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_industrial_fish_feed_growth", Mathf.RoundToInt(GROWTH_RATE * 100)),
            true, RenderHandler.ColorPalette.Yellow);
        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_industrial_fish_feed_controls"),
            true, RenderHandler.ColorPalette.LightBlue);
    }
}
