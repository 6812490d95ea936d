using System;

// One appraisal item type: how to roll it, recognize it and value it.
public class AppraisalItemType
{
    // Unique key.
    public string id;

    // First rank at which this type is delivered. 0 = from the start.
    public int unlockRank;

    // Builds a fresh random roll of this type, each call independent.
    public Func<GameItem> createRandom;

    // Recognizes an item of this type. null means "the item's identifier equals itemId".
    public Func<GameItem, bool> isType;

    // The correct base value of an item of this type (feeds AppraisalHelper.GetCorrectBaseValue).
    public Func<GameItem, int> getCorrectValue;

    // Registered key of the item.
    public string itemId;

    // Which item the "Qualification Guide" appendix shows.
    public string guideItemId;

    // Display name. null falls back to the name looked up from itemId; a set value
    // is NOT run through LocHelper.GetLocalizedUI.
    public Func<string> displayName;

    // "vanilla" for the built-in types.
    public string source = "vanilla";

    public string GetDisplayName()
    {
        if (displayName != null)
        {
            // A throwing delegate is logged and falls back to the itemId name, so callers never
            // see the exception.
            try { return displayName(); }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("[AppraisalItemRegistry] Display name of '" + id + "' threw: " + e);
            }
        }
        return GeneralHelper.GetDisplayNameFromID(itemId);
    }

    public bool Matches(GameItem item)
    {
        if (item == null) return false;

        // When isType is set it replaces the identifier check entirely. An item whose identifier
        // equals itemId but fails isType does not match.
        if (isType != null) return isType(item);
        return item.identifier == itemId;
    }
}
