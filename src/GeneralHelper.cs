/*
 * Static helpers that record item state as named tags on GameItem: ownership, locking,
 * display-only status, weight, custom names, parent links, and a few flags chosen by item
 * identifier. The Load* methods apply identifier-based tags, and LoadLockItem sets the removal
 * callback for items whose LOCKED_TAG is enabled. Lock and display-only state each pair a tag with
 * mayInventoryRemoveItemFunc, so changing one without the other leaves them out of step. Weight
 * setters keep the real weight in WEIGHT_TAG and pass a weight, possibly a fake one, to
 * PriceHelper. Ownership checks climb the inventory graph through GraphUtils.FindParentType.
 */
using QFSW.QC;
using System.Collections.Generic;

public static class GeneralHelper
{
    //Colors
    public const string COLOR_GREEN = "5c6f46";
    public const string COLOR_RED = "9c3738";
    public const string COLOR_ORANGE = "cc7755";
    
    // General Tags
    public const string WEIGHT_TAG = "WEIGHT_TAG";     // INT
    public const string IMPORTANT_TAG = "IMPORTANT_TAG";
    public const string CONFIGURE_TAG = "CONFIGURE_TAG";
    public const string REPO_ELIGIBLE_OVERRIDE_TAG = "REPO_ELIGIBLE_OVERRIDE_TAG";
    public const string IS_OWNED_TAG = "IS_OWNED_TAG";
    public const string JUST_SOLD_TAG = "JUST_SOLD_TAG";
    public const string LOCKED_TAG = "LOCKED_TAG";
    public const string IS_UNLOAD_DISABLED_TAG = "IS_UNLOAD_DISABLED_TAG";
    public const string PARENT_ITEM_ID = "PARENT_ITEM_ID";
    public const string CUSTOM_NAME_TAG = "CUSTOM_NAME_TAG";
    public const string CUSTOM_NAME_MODE_TAG = "CUSTOM_NAME_MODE_TAG";   // INT
    public const string IS_ITEM_TOGGLE_ON_TAG = "IS_ITEM_TOGGLE_ON_TAG";
    public const string IS_TOOLTIP_DISABLED_TAG = "IS_TOOLTIP_DISABLED_TAG";
    public const string CAN_USE_ON_NON_OWNED_TAG = "CAN_USE_ON_NON_OWNED_TAG";
    public const string HAZARDOUS_WASTE_TAG = "HAZARDOUS_WASTE_TAG";
    public const string DISPLAY_ONLY_TAG = "DISPLAY_ONLY_TAG";

    /// <summary>
    /// Identifiers that LoadHazardousWasteTag marks with HAZARDOUS_WASTE_TAG.
    /// </summary>
    private static readonly HashSet<string> hazardousWasteIds = new HashSet<string>
    {
        "nuclear_waste"
    };

    // Only tools in this set may be used on non-owned items
    private static readonly HashSet<string> nonOwnedCapableToolIds = new HashSet<string>
    {
        "magnifier",
        "xray_scanner",
        "chem_scanner",
        "water_test_strip",
        "aquascan",
        "plant_analyser",
        "gun_part"
    };

    // Tools whose non-owned permission is revoked on load
    private static readonly HashSet<string> nonOwnedTagRevokedIds = new HashSet<string>
    {
        "uv_filter"
    };

    /// <summary>
    /// A null item returns false rather than throwing.
    /// </summary>
    public static bool IsHazardousWaste(GameItem item) => item != null && item.IsTag(HAZARDOUS_WASTE_TAG);

    public static void LoadHazardousWasteTag(GameItem item)
    {
        // This only ever enables the tag, so an item whose identifier is not in the set keeps
        // whatever tag state it already had.
        if (hazardousWasteIds.Contains(item.identifier))
            item.EnableTag(HAZARDOUS_WASTE_TAG);
    }

    // Story-essential items
    private static readonly HashSet<string> importantStoryItemIds = new HashSet<string>
    {
        "luxury_supply_crate",
        "self_refilling_neuroactive_perfume"
    };

    public static void LoadImportantStoryItemTag(GameItem item)
    {
        // Like the hazardous-waste loader, this only enables IMPORTANT_TAG and never clears it.
        if (importantStoryItemIds.Contains(item.identifier))
            item.EnableTag(IMPORTANT_TAG);
    }

    public static void LoadNonOwnedToolTag(GameItem item)
    {
        // The capable set is checked first, so an identifier in both sets ends up enabled.
        // Identifiers in neither set keep their current tag.
        if (nonOwnedCapableToolIds.Contains(item.identifier))
        {
            item.EnableTag(CAN_USE_ON_NON_OWNED_TAG);
        }
        else if (nonOwnedTagRevokedIds.Contains(item.identifier))
        {
            item.DisableTag(CAN_USE_ON_NON_OWNED_TAG);
        }
    }

    #region Parent Item Tagging

    public static void SetParentItem(GameItem vendingMachineCore, GameItem parentItem)
    {
        // The link is stored as the parent's uniqueId int rather than a reference, and
        // GetParentItem resolves it back through EmporiumEntry.
        vendingMachineCore.ModifyTag(PARENT_ITEM_ID, state => state.SetInt(parentItem.uniqueId));
    }

    public static GameItem GetParentItem(GameItem vendingMachineCore)
    {
        return EmporiumEntry.Instance.FindItemByUniqueID(vendingMachineCore.GetTagReadonly(PARENT_ITEM_ID).GetInt());
    }

    #endregion

    #region Display Only Tagging

    public static void SetDisplayOnly(GameItem gameItem)
    {
        gameItem.EnableTag(DISPLAY_ONLY_TAG);
        // UnlockItem overwrites this same callback with one returning true, so unlocking a
        // display-only item also lets it be removed again.
        gameItem.mayInventoryRemoveItemFunc = (item, inv) => false;
    }

    public static bool IsDisplayOnly(GameItem gameItem)
    {
        return gameItem != null && gameItem.IsTag(DISPLAY_ONLY_TAG);
    }

    #endregion

    #region Locking Functions

    public static void LockItem(GameItem gameItem)
    {
        gameItem.EnableTag(GeneralHelper.LOCKED_TAG);
        // The tag and the callback are set together. The tag is what IsItemLocked and LoadLockItem
        // read, while the callback is what actually blocks removal.
        gameItem.mayInventoryRemoveItemFunc = (item, inv) => false;
    }

    public static void UnlockItem(GameItem gameItem)
    {
        gameItem.DisableTag(GeneralHelper.LOCKED_TAG);
        gameItem.mayInventoryRemoveItemFunc = (item, inv) => true;
    }

    public static bool IsItemLocked(GameItem gameItem)
    {
        return gameItem.IsTag(GeneralHelper.LOCKED_TAG);
    }

    public static void LoadLockItem(GameItem gameItem)
    {
        if (gameItem.IsTag(GeneralHelper.LOCKED_TAG))
        {
            // Items without LOCKED_TAG are left with whatever removal callback they already have.
            gameItem.mayInventoryRemoveItemFunc = (item, inv) => false;
        }
    }

    #endregion

    #region Weighing Functions

    public static void SetItemWeight(GameItem item, int weight)
    {
        item.ModifyTag(WEIGHT_TAG, state =>
        {
            state.Enable().SetInt(weight);
        });

        // If the item already has a "weight" category, only the price is adjusted. Otherwise
        // InitWeight rewrites the same tag and then calls HandleWeightPrice too, so both branches
        // end in a price update with the same weight. For example, SetItemWeight(item, 3) on an
        // item with no weight category writes 3 twice and then calls HandleWeightPrice(item, 3).
        if (item.GetIndexByCategory("weight") != -1)
        {
            PriceHelper.HandleWeightPrice(item, weight);
        }
        else
        {
            InitWeight(item, weight);
        }
    }

    /// <summary>
    /// The tag keeps actualWeight, which GetWeight returns, while pricing sees fakeWeight. For
    /// example, fake 5 with actual 2 makes GetWeight return 2 and HandleWeightPrice receive 5.
    /// </summary>
    public static void SetItemWeightFake(GameItem item, int fakeWeight, int actualWeight)
    {
        item.ModifyTag(WEIGHT_TAG, state =>
        {
            state.Enable().SetInt(actualWeight);
        });

        if (item.GetIndexByCategory("weight") != -1)
        {
            PriceHelper.HandleWeightPrice(item, fakeWeight);
        }
        else
        {
            InitWeightFake(item, fakeWeight, actualWeight);
        }
    }

    public static void InitWeight(GameItem item, int weight)
    {
        item.ModifyTag(WEIGHT_TAG, state =>
        {
            state.Enable().SetInt(weight);
        });

        PriceHelper.HandleWeightPrice(item, weight);
    }

    public static void InitWeightFake(GameItem item, int fakeWeight, int actualWeight)
    {
        item.ModifyTag(WEIGHT_TAG, state =>
        {
            state.Enable().SetInt(actualWeight);
        });

        PriceHelper.HandleWeightPrice(item, fakeWeight);
    }

    public static int GetWeight(GameItem item)
    {
        // This reads valueInt without checking whether the tag is enabled.
        return item.GetTagReadonly(WEIGHT_TAG).valueInt;
    }

    #endregion

    #region Ownership
    public static void SetItemOwned(GameItem item, bool own = true)
    {
        if (own)
        {
            item.EnableTag(GeneralHelper.IS_OWNED_TAG);
        }
        else
        {
            item.DisableTag(GeneralHelper.IS_OWNED_TAG);
        }
    }

    /// <summary>
    /// As an extension method this can be called as item.IsItemOwned(). The two-item overload below
    /// relies on it.
    /// </summary>
    public static bool IsItemOwned(this GameItem item)
    {
        return item.IsTag(GeneralHelper.IS_OWNED_TAG);
    }
    
    // Check if both items are owned
    public static bool IsItemOwned(this GameItem item1, GameItem item2)
    {
        return GeneralHelper.IsItemOwned(item1) && GeneralHelper.IsItemOwned(item2);
    }

    /// <summary>
    /// The item and every GameItem found up its parentInventory chain must be owned. For example,
    /// an owned item in a non-owned crate in an owned bag returns false when the loop reaches the
    /// crate.
    /// </summary>
    public static bool IsItemEffectivelyOwned(GameItem item)
    {
        if (!IsItemOwned(item)) return false;

        GameItem parent = item.parentInventory == null ? null :
            GraphUtils.FindParentType<GameItem>(item.parentInventory);
        while (parent != null)
        {
            if (!IsItemOwned(parent)) return false;
            parent = parent.parentInventory == null ? null :
                GraphUtils.FindParentType<GameItem>(parent.parentInventory);
        }

        return true;
    }

    public static void CreateGeneralItemTooltip(RichTextBuilder builder, GameItem item)
    {
        // A line is added only for items that are not effectively owned. Owned items get nothing
        // from this method.
        if (!IsItemEffectivelyOwned(item))
        {
            builder.Add(LocHelper.GetLocalizedMechanic("mech_tooltip_not_owned"),
                RenderHandler.ColorPalette.LightRed);
        }
    }

    public static void TrackBuyPrice(GameItem gameItem, int boughtPrice)
    {
        // The tag name here is a literal, not one of the constants above.
        gameItem.EnableTag("BOUGHT_PRICE_TAG");
        gameItem.ModifyTag("BOUGHT_PRICE_TAG", state =>
        {
            state.Enable().SetInt(boughtPrice);
        });
    }

    public static string CreditIcon(bool spaced = false)
    {
        // With spaced set, the same sprite markup is prefixed by a single space.
        return spaced ? " <sprite name=\"c\" tint=1 >" : "<sprite name=\"c\" tint=1 >";
    }

    public static void DestroyGameItems(List<GameItem> items)
    {
        if (items == null || items.Count == 0) 
            return;
        
        // Null entries are skipped. Walking from the last index down keeps the remaining indices
        // valid even if destroying an item removes it from this list.
        for (int i = items.Count - 1; i >= 0; i--)
        {
            var cItem = items[i];
            if (cItem != null)
            {
                cItem.Destroy();
            }
        }
    }
    
    public static bool CanAddItemToInv(GameItem gameItem, GameItem invItem)
    {
        // A null container always allows the add. Otherwise ownership must match both ways, so
        // owned items go into owned containers and unowned items into unowned ones.
        if (invItem == null) return true;
        return GeneralHelper.IsItemOwned(gameItem) == GeneralHelper.IsItemOwned(invItem);
    }

    public static bool MayInteractNonOwnedActivate(GameItem item)
    {
        // This is true only for items tagged DOCUMENT that are not of game item type LOTTERY.
        return item.IsTag("DOCUMENT") && !item.IsGameItemType("LOTTERY");
    }

    public static bool MayPlayerInsertInto(GameItem containerItem)
    {
        if (containerItem == null) return true;
        // Service guns accept insertion even when they are not owned.
        return IsItemOwned(containerItem) || GunHelper.IsServiceGun(containerItem);
    }

    public static bool MayPlayerInsertInto(GameInventory targetInventory)
    {
        if (targetInventory == null) return true;
        // An inventory with no GameItem above it passes null to the item overload, which returns
        // true.
        return MayPlayerInsertInto(GraphUtils.FindParentType<GameItem>(targetInventory));
    }

    public static bool MayOwnershipAcceptItem(GameItem item, GameInventory inventory)
    {
        // Unowned items may go anywhere. Owned items may only enter inventories with no item
        // parent or whose parent is owned or a service gun.
        if (!IsItemOwned(item)) return true;
        GameItem parent = GraphUtils.FindParentType<GameItem>(inventory);
        if (parent == null) return true;
        return IsItemOwned(parent) || GunHelper.IsServiceGun(parent);
    }

    // True when an item sits inside a container that is not owned, so tools acting on it should be blocked
    public static bool IsInsideNonOwnedContainer(GameItem item)
    {
        // A null item or an item with no inventory counts as not inside a non-owned container.
        if (item?.parentInventory == null) return false;
        GameItem parent = GraphUtils.FindParentType<GameItem>(item.parentInventory);
        if (parent == null) return false;
        // Inside a service gun, the item's own ownership decides the result. Only the nearest
        // parent is checked, unlike IsItemEffectivelyOwned, which walks the whole chain.
        if (GunHelper.IsServiceGun(parent)) return !IsItemOwned(item);
        return !IsItemOwned(parent);
    }

    public static string GetDisplayNameFromID(string itemID)
    {
        // Null and empty IDs return a placeholder and skip both the cache and the lookup.
        if (string.IsNullOrEmpty(itemID)) return "[Invalid ID]";

        if (PlayerStore.Instance.itemDisplayNameCache.TryGetValue(itemID, out string cachedName))
        {
            return cachedName;
        }

        GameItem refItem = DirectoryMaster.Item(itemID, true);
        // Failed lookups are not cached, so an unknown ID is looked up again on every call.
        if (refItem == null) return "[Unknown Item]";

        string result = refItem.name;
        PlayerStore.Instance.itemDisplayNameCache[itemID] = result;
        return result;
    }
    
    
    #endregion
    
    #region Custom Naming

    /// <summary>
    /// Sets a custom player-given name on an item.
    /// </summary>
    public static void SetCustomName(GameItem item, string customName)
    {
        if (string.IsNullOrEmpty(customName))
        {
            // An empty name disables the tag instead of storing "". Any earlier string stays in
            // the state, but GetCustomName returns null because it checks IsTag first.
            item.DisableTag(CUSTOM_NAME_TAG);
        }
        else
        {
            item.ModifyTag(CUSTOM_NAME_TAG, state =>
            {
                state.Enable().SetString(customName);
            });
        }
    }

    public static void RemoveCustomName(GameItem item)
    {
        // The string is cleared before disabling so no old name is left behind in the disabled
        // tag.
        item.ModifyTag(CUSTOM_NAME_TAG, state => state.SetString(""));
        item.DisableTag(CUSTOM_NAME_TAG);
    }

    public static string GetCustomName(GameItem item)
    {
        // This returns null whenever the tag is disabled, even if a string is still stored.
        if (!item.IsTag(CUSTOM_NAME_TAG))
            return null;
        return item.GetTagReadonly(CUSTOM_NAME_TAG).valueString;
    }

    public static bool HasCustomName(GameItem item)
    {
        return item.IsTag(CUSTOM_NAME_TAG);
    }

    /// <summary>
    /// Sets the item's custom name display mode.
    /// </summary>
    public static void SetCustomNameModel(GameItem item, int mode)
    {
        item.ModifyTag(CUSTOM_NAME_MODE_TAG, state =>
        {
            state.Enable().SetInt(mode);
        });
    }
    #endregion
}
