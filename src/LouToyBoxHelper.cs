/*
 * Builds, hands out and later inspects a container of tool items for the Lou storyline.
 * CreateToyBox fills an evidence box with an old-orders document plus either the player's bought
 * items or a default set, and records how many went in. GiveToyBox places that box in the front
 * inventory, or sets isLouBoxNotPlaced when no spot is found. CollectBox later finds the box again
 * and compares the recorded count with the tagged items still inside to pick an Outcome.
 * IsInsideLouBox lets other code test whether an item sits, at any depth, inside this box or a Lou
 * locker.
 */
using System.Collections.Generic;

public static class LouToyBoxHelper
{
    public const string TOY_BOX_TAG = "LOU_TOY_BOX_TAG";
    public const string TOY_TAG = "LOU_TOY_TAG";
    public const string TOY_COUNT_INT = "LOU_TOY_COUNT_INT";

    public const string OLD_ORDERS_ID = "lou_old_orders";
    public const string LOU_BOMBED_ENDING = "lou_bombed";
    public const string LOU_DEBT_ENDING = "lou_bombed_debt";

    private static readonly string[] DEFAULT_TOYS = new string[]
    {
        "wire_cutter",
        "welder",
        "tazer",
        "kitchen_knife"
    };

    /// <summary>
    /// Result of CollectBox, ranked by how much the player disturbed the box.
    /// </summary>
    public enum Outcome
    {
        Untouched,
        Peeked,
        Taken
    }

    public static bool IsInsideLouBox(GameItem item)
    {
        // Starts at the item's direct container, so the item itself is never tested. A null item
        // or a loose item gives false.
        var currentParent = item?.parentInventory?.GetParentItem();
        int depth = 0;
        // Climbs at most 32 levels of nested containers before giving up.
        while (currentParent != null && depth < 32)
        {
            if (currentParent.IsTag(TOY_BOX_TAG) || currentParent.IsTag("LOU_LOCKER_TAG"))
            {
                return true;
            }
            currentParent = currentParent.parentInventory?.GetParentItem();
            depth++;
        }
        return false;
    }

    public static GameItem CreateOldOrders()
    {
        var item = ItemDirectory
            .CreateEmptyItem()
            .SetSpriteAndShape("Items/items_misc", "aug_id_guide");

        item.name = LocHelper.GetLocalizedItem("item_lou_old_orders_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_lou_old_orders_desc");
        item.flavorText = LocHelper.GetLocalizedItem("item_lou_old_orders_flavor");
        item.SetGameItemType("DOCUMENT");
        item.unitValue = 0;
        return item;
    }

    public static GameItem CreateToyBox()
    {
        var box = DirectoryMaster.Item("evidence_box");

        var toys = new List<GameItem> { DirectoryMaster.Item(OLD_ORDERS_ID) };

        var purchased = PlayerStore.Instance.storeClientData.louBoughtItemIds;
        // Bought ids take priority; DEFAULT_TOYS is used only when the list is null or empty. Ids
        // the directory cannot resolve are skipped.
        var source = purchased != null && purchased.Count > 0 ? purchased.ToArray() : DEFAULT_TOYS;
        foreach (var toyId in source)
        {
            var toy = DirectoryMaster.Item(toyId);
            if (toy != null)
            {
                toys.Add(toy);
            }
        }

        int placed = 0;
        foreach (var toy in toys)
        {
            // TOY_TAG marks exactly the items CollectBox will count later, so every candidate gets
            // it before placement.
            toy.EnableTag(TOY_TAG);
            toy.EnableTag("IMPORTANT_TAG");
            // A return of 0 counts as fully placed. For example, five candidates with one rejected
            // give placed = 4.
            if (GraphUtils.TryAcceptAll(box, toy) == 0)
            {
                placed++;
            }
            else
            {
                GraphUtils.DestroyIfUnplaced(toy, "Lou's box of toys is full");
            }
        }

        LockHelper.UnlockContainer(box, true);

        box.name = LocHelper.GetLocalizedItem("item_lou_toy_box_name");
        box.shortDescription = "";
        box.flavorText = LocHelper.GetLocalizedItem("item_lou_toy_box_flavor");
        box.EnableTag(TOY_BOX_TAG);
        box.EnableTag("IMPORTANT_TAG");
        box.EnableTag("TRACK_OPENED_TAG");
        // Stores the number actually placed, which is the baseline CollectBox compares against.
        box.ModifyTag(TOY_COUNT_INT, (state) => state.Enable().SetInt(placed));

        return box;
    }

    public static void GiveToyBox()
    {
        var box = CreateToyBox();
        // Ownership is set before placement, so the box is owned even if no spot is found.
        GeneralHelper.SetItemOwned(box);

        if (GraphUtils.TryAcceptAllMid(EmporiumEntry.Instance.frontInvinvElement, box) == 0)
        {
            return;
        }

        GraphUtils.EmporiumTryAdd(
            EmporiumEntry.Instance.frontInvinvElement,
            box);

        // Still without a parent after both attempts, so CollectBox will later read this flag and
        // report Untouched instead of Taken.
        if (box.parentInventory == null)
        {
            PlayerStore.Instance.storeClientData.isLouBoxNotPlaced = true;
        }
    }

    public static Outcome CollectBox()
    {
        GameItem box = EmporiumEntry.Instance
            .GetAllItems()
            .Find(item => item != null && item.IsTag(TOY_BOX_TAG));

        if (box == null)
        {
            // No box in the inventory: if it was never placed, the player had no chance to touch
            // it; otherwise it was removed.
            return PlayerStore.Instance.storeClientData.isLouBoxNotPlaced
                ? Outcome.Untouched
                : Outcome.Taken;
        }

        // Both counts and the opened state are read first, because the steps below change the
        // box's contents and then destroy it.
        int placedAtPurchase = box.GetTagReadonly(TOY_COUNT_INT).GetInt();
        int placedNow = GraphUtils.FindChildrenType<GameItem>(
            box, item => item.IsTag(TOY_TAG), _ => true).Count;
        bool wasOpened = box.IsTag("OPENED_TAG");

        LouOperativeHelper.TryCaptureThroughContainer(box);

        // Items the player put into the box, without TOY_TAG, are moved back to the front
        // inventory before the box goes away.
        var leftovers = GraphUtils.FindChildrenType<GameItem>(
            box, item => !item.IsTag(TOY_TAG));
        foreach (var leftover in leftovers)
        {
            GraphUtils.EmporiumTryAdd(
                EmporiumEntry.Instance.frontInvinvElement, leftover);
        }

        box.Destroy();

        // For example, placed 5 at purchase and 4 found now gives Taken, even if the box shows no
        // opened state.
        if (placedNow < placedAtPurchase)
        {
            return Outcome.Taken;
        }

        return wasOpened ? Outcome.Peeked : Outcome.Untouched;
    }

    public static void PlantRealBomb(string ending = LOU_BOMBED_ENDING)
    {
        var bomb = DirectoryMaster.Item("c4_set");
        // A result above 0 means the middle placement failed, so a plain TryAcceptAll is tried.
        // The bombing is triggered whether or not the bomb found a spot.
        if (GraphUtils.TryAcceptAllMid(EmporiumEntry.Instance.frontInvinvElement, bomb) > 0)
        {
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.frontInvinvElement, bomb);
        }
        StoreUIManager.Instance.TriggerBombing(ending);
    }
}
