/*
 * Permits exempt owned contraband items by giving each covered item a RESTRICTED_n item type that
 * matches its contraband level, and each granted (itemType, level) pair is recorded in
 * PlayerStore.Instance.ActivePermits. A grant, passed as arguments or read from a permit item's
 * tags, scans owned items, converts the covered ones and records the pair. Revocation reverses the
 * retagging, drops the pair and destroys the matching permit item. OnNewItemCreated and
 * ReapplyPermits apply the recorded pairs to items seen later. A level-1 FIREARM permit also
 * notifies Shotgun on grant and revoke.
 */
using System;
using System.Collections.Generic;

public class PermitHelper
{
    /// <summary>
    /// Tag names for permit data stored on a permit item; item types go under PERMIT_ITEM_TAG plus
    /// a 1-based index, e.g. PERMIT_ITEM_TAG1, PERMIT_ITEM_TAG2.
    /// </summary>
    public const string PERMIT_ITEM_TAG = "PERMIT_ITEM_TAG";
    public const string PERMIT_ITEM_TYPE = "PERMIT_ITEM_TYPE";
    public const string PERMIT_ITEM_LEVEL = "PERMIT_ITEM_LEVEL";
    public const string PERMIT_ITEM_COUNT = "PERMIT_ITEM_COUNT";

    public static void OnPermitGranted(int contrabandLevel, string itemType)
    {
        foreach (var item in EmporiumEntry.Instance.GetAllOwnedItems(false, true))
        {
            //There are two situations for a item to be covered by a permit:
            //1. This item is of that type, e.g. a gun;
            //2. If this item is a gun frame, and the permit type is FIREARM.
            if (contrabandLevel == ContrabandHelper.GetContrabandLevel(item) && IsCoveredType(item,itemType) ) 
            {
                // SetRestrictedClass reads the contraband level, so it runs before
                // RemoveContrabandStatus while the level just matched is still on the item.
                SetRestrictedClass(item);
                ContrabandHelper.RemoveContrabandStatus(item);
            }
        }
        // Add does not check for duplicates, so granting the same pair twice stores it twice.
        PlayerStore.Instance.ActivePermits.Add((itemType, contrabandLevel));
        if (itemType == "FIREARM" && contrabandLevel == 1)
        {
            Shotgun.OnGunPermitIGranted();
        }
    }
    /// <summary>
    /// A gun frame is covered by a FIREARM permit even when its own item type is not FIREARM; for
    /// any other permit type, only the item type is compared.
    /// </summary>
    public static bool IsCoveredType(GameItem gameItem, string itemType)
    {
        if (gameItem.IsGameItemType(itemType))
        {
            return true;
        }
        else if (itemType == "FIREARM" && gameItem.IsTag("GUN_FRAME_TAG"))
        {
            return true;
        }
        return false;
    }
    public static void ReapplyPermits()
    {
        // Returns with no change when the emporium or the permit list is not available.
        if (EmporiumEntry.Instance == null || PlayerStore.Instance?.ActivePermits == null)
        {
            return;
        }

        var items = EmporiumEntry.Instance.GetAllOwnedItems(false, true);
        foreach (var item in items)
        {
            // Each owned item gets the same check as a newly created item, so every recorded
            // permit is applied again.
            OnNewItemCreated(item);
        }
    }

    /// <summary>
    /// Items without PERMIT_ITEM_TAG are ignored. For a permit item with count 2 and level 3, the
    /// tags PERMIT_ITEM_TAG1 and PERMIT_ITEM_TAG2 are read, and each type is granted at level 3
    /// just as OnPermitGranted does.
    /// </summary>
    public static void GrantedFromPermit(GameItem permit)
    {
        if (!permit.IsTag(PERMIT_ITEM_TAG))
        {
            return;
        }
        var contrabandLevel = permit.GetTagReadonly(PERMIT_ITEM_LEVEL).GetInt();
        var itemCount = permit.GetTagReadonly(PERMIT_ITEM_COUNT).GetInt();
        for (int i = 1; i <= itemCount; i++)
        {
            string itemTypeTagName = string.Format("{0}{1}", PERMIT_ITEM_TAG, i);
            var itemType = permit.GetTagReadonly(itemTypeTagName).GetString();
            foreach (var item in EmporiumEntry.Instance.GetAllOwnedItems(false, true))
            {
                if (ContrabandHelper.GetContrabandLevel(item) == contrabandLevel && IsCoveredType(item, itemType) )
                {
                    SetRestrictedClass(item);
                    ContrabandHelper.RemoveContrabandStatus(item);
                }
            }
            PlayerStore.Instance.ActivePermits.Add((itemType, contrabandLevel));
            if (itemType == "FIREARM" && contrabandLevel == 1)
            {
                Shotgun.OnGunPermitIGranted();
            }
        }

    }
    public static void OnPermitRevoked(int contrabandLevel, string itemType)
    {
        foreach (var item in EmporiumEntry.Instance.GetAllOwnedItems(false, true))
        {
            // Matching uses the restricted level because covered items have had their contraband
            // status removed.
            if (contrabandLevel == ContrabandHelper.GetRestrictedLevel(item) && IsCoveredType(item, itemType) )
            {
                RemoveRestrictedClass(item);
            }
        }
        // RemoveAll clears every copy of the pair, including duplicates from repeated grants.
        PlayerStore.Instance.ActivePermits.RemoveAll((permit) => permit.Item1 == itemType && permit.Item2 == contrabandLevel);
        // Only the first owned permit item that lists this type at this level is destroyed.
        FindAndDeletePermitItem(contrabandLevel, itemType);
        if (itemType == "FIREARM" && contrabandLevel == 1)
        {
            Shotgun.OnGunPermitIRevoked();
        }
    }
    /// <summary>
    /// Turns RESTRICTED_n back into contraband level n and drops the type; only the first of 1, 2,
    /// 3 found is handled, and an item with none is left unchanged.
    /// </summary>
    public static void RemoveRestrictedClass(GameItem gameItem)
    {
        if (gameItem.IsGameItemType("RESTRICTED_1"))
        {
            ContrabandHelper.InitContrabandItem(gameItem, 1);
            gameItem.RemoveGameItemType("RESTRICTED_1");
        }
        else if (gameItem.IsGameItemType("RESTRICTED_2"))
        {
            ContrabandHelper.InitContrabandItem(gameItem, 2);
            gameItem.RemoveGameItemType("RESTRICTED_2");
        }
        else if (gameItem.IsGameItemType("RESTRICTED_3"))
        {
            ContrabandHelper.InitContrabandItem(gameItem, 3);
            gameItem.RemoveGameItemType("RESTRICTED_3");
        }
    }
    public static bool HavePermit(string itemType, int contrabandLevel)
    {
        return PlayerStore.Instance.ActivePermits.Exists((permit) => permit.Item1 == itemType && permit.Item2 == contrabandLevel);
    }
    /// <summary>
    /// Level 1 to 3 maps to RESTRICTED_1 to RESTRICTED_3; level 0 or any other value leaves the
    /// item untouched.
    /// </summary>
    public static void SetRestrictedClass(GameItem gameItem)
    {
        var contrabandLevel = ContrabandHelper.GetContrabandLevel(gameItem);
        if (contrabandLevel != 0)
        {
            if (contrabandLevel == 1)
            {
                gameItem.SetGameItemType("RESTRICTED_1");
            }
            else if (contrabandLevel == 2)
            {
                gameItem.SetGameItemType("RESTRICTED_2");
            }
            else if (contrabandLevel == 3)
            {
                gameItem.SetGameItemType("RESTRICTED_3");
            }
        }
    }
    /// <summary>
    /// Maps RESTRICTED_1, 2 and 3 to low, mid and high markup features; no method in this class
    /// calls it.
    /// </summary>
    public static void ApplyRestrictedFeature(GameItem gameItem)
    {
        if (gameItem.IsGameItemType("RESTRICTED_1"))
        {
            gameItem.AddItemFeature(ItemFeatureList.RestrictedLowMarkUp());
        }
        else if (gameItem.IsGameItemType("RESTRICTED_2"))
        {
            gameItem.AddItemFeature(ItemFeatureList.RestrictedMidMarkUp());

        }
        else if (gameItem.IsGameItemType("RESTRICTED_3"))
        {
            gameItem.AddItemFeature(ItemFeatureList.RestrictedHighMarkUp());
        }
    }
    public static void OnNewItemCreated(GameItem gameItem)
    {
        // Items that are not contraband can't be covered, so they are skipped.
        if (!ContrabandHelper.IsContraband(gameItem))
        {
            return;
        }
        // Each recorded pair is checked against the item's type and current contraband level.
        foreach ((string permitType, int level) in PlayerStore.Instance.ActivePermits)
        {
            if ((IsCoveredType(gameItem, permitType)) && ContrabandHelper.GetContrabandLevel(gameItem) == level)
            {
                SetRestrictedClass(gameItem);
                ContrabandHelper.RemoveContrabandStatus(gameItem);
            }
        }
    }
    /// <summary>
    /// Writes the tag layout that GrantedFromPermit and FindAndDeletePermitItem read back: count,
    /// level, then one type per 1-based indexed tag.
    /// </summary>
    public static void InitPermitItem(GameItem gameItem, int level, List<string> itemTypes)
    {
        gameItem.EnableTag(PERMIT_ITEM_TAG, false);
        gameItem.ModifyTag(PERMIT_ITEM_COUNT, (state) => state.Enable().SetInt(itemTypes.Count), false);
        gameItem.ModifyTag(PERMIT_ITEM_LEVEL, (state) => state.Enable().SetInt(level), false);
        for (int i = 0; i < itemTypes.Count; i++)
        {
            // i + 1 makes the first type land on PERMIT_ITEM_TAG1, matching the readers' loops
            // that start at 1.
            string itemTypeTagName = string.Format("{0}{1}", PERMIT_ITEM_TAG, i + 1);
            gameItem.ModifyTag(itemTypeTagName, (state) => state.Enable().SetString(itemTypes[i]), false);
        }
    }
    public static void FindAndDeletePermitItem(int level, string itemType)
    {
        foreach (var item in EmporiumEntry.Instance.GetAllOwnedItems(false, true))
        {
            if (item.IsTag(PERMIT_ITEM_TAG) && item.GetTagReadonly(PERMIT_ITEM_LEVEL).GetInt() == level)
            {
                var itemCount = item.GetTagReadonly(PERMIT_ITEM_COUNT).GetInt();
                // Each listed type is compared in turn; at most one item is destroyed before the
                // method returns.
                for (int i = 1; i <= itemCount; i++)
                {
                    string itemTypeTagName = string.Format("{0}{1}", PERMIT_ITEM_TAG, i);
                    if (item.GetTagReadonly(itemTypeTagName).GetString() == itemType)
                    {
                        item.Destroy();
                        return;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Each of these checks for FIREARM at exactly one level.
    /// </summary>
    public static bool IsGunPermitI()
    {
        return PlayerStore.Instance.ActivePermits.Exists((permit) => permit.Item1 == "FIREARM" && permit.Item2 == 1);
    }
    public static bool IsGunPermitII()
    {
        return PlayerStore.Instance.ActivePermits.Exists((permit) => permit.Item1 == "FIREARM" && permit.Item2 == 2);
    }
    public static bool IsGunPermitIII()
    {
        return PlayerStore.Instance.ActivePermits.Exists((permit) => permit.Item1 == "FIREARM" && permit.Item2 == 3);
    }
    public static bool IsNoGunPermit()
    {
        // True only when no FIREARM permit at level 1, 2 or 3 is recorded.
        return !IsGunPermitI() && !IsGunPermitII() && !IsGunPermitIII();
    }
}
