/// <summary>
/// A single stat threshold on an order: IsMet reads the tag as an integer and compares it to value,
/// strictly greater by default or strictly less when isMustBeLargerThan is false, while caliber
/// entries require an advanced gun with an exactly equal index.
/// </summary>
public class GunOrderRequirement
{
    public int value;
    public string id;
    public int reward;
    public bool isCaliber;
    public bool isMustBeLargerThan = true;
    public bool IsMet(GameItem item)
    {
        int itemValue = item.GetTagReadonly(id).GetInt();
        if (isCaliber)
        {
            return item.IsTag(GunHelper.ADV_GUN_TAG) && itemValue == value; // itemValue = caliberIndex.
        }
        // An equal value fails in either direction, so value is the last failing number.
        if (itemValue > value && isMustBeLargerThan)
        {
            return true;
        }
        if (itemValue < value && !isMustBeLargerThan)
        {
            return true;
        }

        return false;
    }
    
    public string GetCompareSymbol()
    {
        return isMustBeLargerThan ? ">" : "<";
    }

    // The suppressor requirement reads as a presence flag rather than a number.
    public bool IsFlag() => id == GunHelper.GUN_SUPPRESSED_TAG;

    public string GetDisplayName()
    {
        if (isCaliber)
        {
            return GunHelper.IDToString(GunHelper.GUN_CALIBER_TAG) + ": " + GunHelper.GetCaliberName(value);
        }
        if (IsFlag())
        {
            return value < 1
                ? LocHelper.GetLocalizedItem("item_silencer_makeshift_name")
                : LocHelper.GetLocalizedItem("item_silencer_name");
        }
        return GunHelper.IDToString(id) + " " + GetCompareSymbol() + " " + value.ToString();
    }
    
    public int GetReward()
    {
        // Scaled per requirement, so each bonus is rounded on its own.
        return GunOrderData.ApplyRewardModifiers(reward);
    }
}
