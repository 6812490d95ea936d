/*
 * Tags an item with a string id held in the UNIQUE_ITEM_ID tag and tests for it. IsUniqueId
 * compares the stored string exactly. IsHaveUniqueId requires both that the tag is enabled and
 * that its string is not empty.
 */
using System;

public class UniqueItemHelper
{
    public const string UNIQUE_ITEM_ID = "UNIQUE_ITEM_ID";
    public const string georgio2_cigarette1 = "georgio2_cigarette1";
    public const string georgio2_cigarette2 = "georgio2_cigarette2";
    public static void SetUniqueItemId(GameItem item, string uniqueId)
    {
        // Enables the tag and overwrites any id already stored.
        item.ModifyTag(UNIQUE_ITEM_ID, (TagState state) =>
        {
            state.Enable().SetString(uniqueId);
        }, false);
    }
    public static bool IsUniqueId(GameItem item, string uniqueId)
    {
        // The comparison is an exact ordinal Equals, so the tag's state is not checked here.
        if (item.GetTagReadonly(UNIQUE_ITEM_ID).GetString().Equals(uniqueId))
            return true;
        return false;
    }
    public static bool IsHaveUniqueId(GameItem item)
    {
        if (!item.IsTag(UNIQUE_ITEM_ID))
            return false;
        if (item.GetTagReadonly(UNIQUE_ITEM_ID).GetString().Equals(""))
            return false;
        return true;
    }
}
