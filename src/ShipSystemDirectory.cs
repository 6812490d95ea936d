/*
 * Registers storage items under string ids and builds each one on demand. InitDirectory maps each
 * id to a lambda that calls a builder. Each builder creates an inventory and window, wraps them in
 * an empty item with a sprite, then sets its value, localized text and tags, and hands the
 * inventory to ContainerHelper. The smuggler bays use InitSmugglerBay with a shared identifier.
 * The machine bays and the hypertech bay also install an add check on their inventory, and the
 * small machine bay swaps its sprite as its contents change.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using static DirectoryUtils;

public class ShipSystemDirectory : ItemDirectory
{
    protected override void InitDirectory()
    {
        // Each lambda runs its builder when invoked, so every invocation produces a new item with
        // its own inventory and window rather than a shared instance.
        Add("makeshift_storage_bay", () => { return MakeshiftStorageBay(); });
        Add("storage_bay", () => { return StorageBay(); });
        Add("storage_bay_large", () => { return StorageBayLarge(); });
        // Unlike the other ids, the expansion kit is built by StorageExpansionHelper rather than
        // by a builder in this class.
        Add("storage_bay_expansion_kit", () => { return StorageExpansionHelper.CreateKit(); });
        Add("machine_bay", () => { return MachineBay(); });
        Add("machine_bay_ext", () => { return MachineBayExt(); });
        Add("storage_bay_gun", () => { return GunsmithStorageBay(); });
        Add("storage_bay_chem", () => { return ChemistStorageBay(); });
        Add("smuggler_bay_mini", () => { return MiniSmugglerBay(); });
        Add("smuggler_bay", () => { return SmugglerBay(); });
        Add("smuggler_bay_mod", () => { return SmugglerBayMod(); });
        Add("hypertech_bay", () => { return HyperTechBay(); });
    }

    private GameItem MakeshiftStorageBay()
    {
        (PixelWindow win, GameInventory storage) = CreateInventoryWindow("1100001111100000011100000000010000000000000000000000000000110000000001100000100110000110011110111111", 10, true);

        GameItem item = Empty().SetContentWindow(win).SetSpriteAndShape("Items/items_ship", "storage_bay");
        item.unitValue = 250;
        // The inventory goes to ContainerHelper together with the item whose content window was
        // just built from it.
        ContainerHelper.InitContainerItem(storage, item);

        item.name = LocHelper.GetLocalizedItem("item_makeshift_storage_bay_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_makeshift_storage_bay_desc");
        item.EnableTag("SYSTEM_TAG", false);
        item.EnableTag(ShipHelper.SYSTEM_TAG_UTILITY, false);
        item.SetGameItemType(TypeHelper.STORAGE);
        // MAKESHIFT is added as a second game item type after STORAGE, and unlike the plain bays
        // this one gets no cyclable sprite list.
        item.SetGameItemType("MAKESHIFT");

        return item;
    }

    private GameItem StorageBay()
    {
        (PixelWindow win, GameInventory storage) = CreateInventoryWindow(10, 10, true);

        GameItem item = Empty().SetContentWindow(win).SetSpriteAndShape("Items/items_ship", "storage_bay");
        item.unitValue = 300;
        ContainerHelper.InitContainerItem(storage, item);

        item.name = LocHelper.GetLocalizedItem("item_storage_bay_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_storage_bay_desc");
        item.EnableTag("SYSTEM_TAG", false);
        item.EnableTag(ShipHelper.SYSTEM_TAG_UTILITY, false);
        item.SetGameItemType(TypeHelper.STORAGE);

        // Registers three sprite names from the same sheet, the first matching the sprite set
        // above, so the bay's appearance can be cycled among them.
        ToggleAppearanceHelper.MakeSpriteCyclable(item, "Items/items_ship", 
            new string[] {"storage_bay", "storage_bay1", "storage_bay2",});

        return item;
    }

    private GameItem StorageBayLarge()
    {
        (PixelWindow win, GameInventory storage) = CreateInventoryWindow(17, 10, true);

        GameItem item = Empty().SetContentWindow(win).SetSpriteAndShape("Items/items_ship", "storage_bay_large");
        item.unitValue = 850;
        ContainerHelper.InitContainerItem(storage, item);

        item.name = LocHelper.GetLocalizedItem("item_storage_bay_large_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_storage_bay_large_desc");
        item.EnableTag("SYSTEM_TAG", false);
        item.EnableTag(ShipHelper.SYSTEM_TAG_UTILITY, false);
        item.SetGameItemType(TypeHelper.STORAGE);

        ToggleAppearanceHelper.MakeSpriteCyclable(item, "Items/items_ship",
            new string[] { "storage_bay_large", "storage_bay_large1", "storage_bay_large2", });

        return item;
    }

    private GameItem GunsmithStorageBay()
    {
        (PixelWindow win, GameInventory storage) = CreateInventoryWindow(17, 10, true);

        GameItem item = Empty().SetContentWindow(win).SetSpriteAndShape("Items/items_ship", "storage_bay_gun");
        item.unitValue = 400;
        // The first list holds the item types this bay is set up for, and the second holds names
        // passed as exclusions; both go to the four-argument InitContainerItem overload, which the
        // plain bays do not use.
        var itemTags = new List<string>() { TypeHelper.FIREARM, "GUN_MOD", TypeHelper.AMMUNITION };
        var itemExcludeTags = new List<string>() { "gun_part", "printer_plastic", "screwdriver", "tazer", "stun_gun" };
        ContainerHelper.InitContainerItem(storage, item, itemTags, itemExcludeTags);
        
        item.name = LocHelper.GetLocalizedItem("item_storage_bay_gun_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_storage_bay_gun_desc");
        item.EnableTag("SYSTEM_TAG", false);
        item.EnableTag(ShipHelper.SYSTEM_TAG_UTILITY, false);
        item.SetGameItemType(TypeHelper.STORAGE);

        return item;
    }

    private GameItem ChemistStorageBay()
    {
        (PixelWindow win, GameInventory storage) = CreateInventoryWindow(17, 10, true);

        GameItem item = Empty().SetContentWindow(win).SetSpriteAndShape("Items/items_ship", "storage_bay_chem");
        item.unitValue = 400;
        var itemTags = new List<string>()
        {
            TypeHelper.CHEMICAL_SUPPLIES, 
            "LIQUID_CONTAINER_TAG", 
            TypeHelper.NARCOTIC, 
            TypeHelper.MEDICAL, 
            TypeHelper.WATER_PURIFICATION_SUPPLY, 
            "CHEMICAL_PRODUCT_TAG"
        };
        var itemExcludeTags = new List<string>() { "aquascan", "chem_scanner" };
        // chem_module is appended after construction, so the exclusion list ends with three
        // entries: aquascan, chem_scanner, chem_module.
        itemExcludeTags.Add("chem_module");
        ContainerHelper.InitContainerItem(storage, item, itemTags, itemExcludeTags);
        
        item.name = LocHelper.GetLocalizedItem("item_storage_bay_chem_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_storage_bay_chem_desc");
        item.EnableTag("SYSTEM_TAG", false);
        item.EnableTag(ShipHelper.SYSTEM_TAG_UTILITY, false);
        item.SetGameItemType(TypeHelper.STORAGE);

        return item;
    }

    private GameItem MachineBay()
    {
        (PixelWindow window, GameInventory itemInventory) = CreateInventoryWindow(6, 8, true);

        GameItem box = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_tool2", "machine_bay0");
        box.unitValue = 300;
        ContainerHelper.InitContainerItem(itemInventory, box);

        box.name = LocHelper.GetLocalizedItem("item_machine_bay_name");
        box.shortDescription = LocHelper.GetLocalizedItem("item_machine_bay_desc");
        box.EnableTag("SYSTEM_TAG", false);
        box.EnableTag(ShipHelper.SYSTEM_TAG_UTILITY, false);
        box.SetGameItemType(TypeHelper.STORAGE);

        // The add check rejects, in order: an unowned item, an existing parent item that is
        // unowned, any backpack, and any storage item that ContainerHelper will not nest into the
        // parent item. A null parent skips the ownership test but is still passed to
        // IsNestingAllowed, and anything that passes every test is accepted.
        itemInventory.mayInventoryAddItemFunc = (addedItem, inv) =>
        {
            if (!addedItem.IsItemOwned()) { return false; }
            var parentItem = inv.GetParentItem();
            if (parentItem != null && !parentItem.IsItemOwned()) { return false; }
            if (addedItem.IsTag(ContainerHelper.BACKPACK_TAG)) { return false; }
            if (addedItem.IsTag(TypeHelper.STORAGE) && !ContainerHelper.IsNestingAllowed(addedItem, parentItem)) { return false; }
            return true;
        };
        // After each add, the sprite name becomes machine_bay plus the child count clamped to
        // 0..4. For example, 2 items give machine_bay2 and 7 give machine_bay4, so the sheet needs
        // exactly the five names machine_bay0 to machine_bay4.
        itemInventory.onSlotAddItemEndFunc = (item, parentInventory, slot) =>
        {
            int childCount = itemInventory.childItems.Count;
            childCount = Math.Clamp(childCount, 0, 4);
            box.SetSpriteAndShape("Items/items_tool2", "machine_bay" + childCount);
        };
        // Removal applies the same clamp so the sprite can step back down, reaching machine_bay0,
        // the sprite set at creation, when the count reads 0.
        itemInventory.onSlotRemoveItemEndFunc = (item, parentInventory, slot) =>
        {
            int childCount = itemInventory.childItems.Count;
            childCount = Math.Clamp(childCount, 0, 4);
            box.SetSpriteAndShape("Items/items_tool2", "machine_bay" + childCount);
        };
        return box;
    }

    private GameItem MachineBayExt()
    {
        (PixelWindow window, GameInventory itemInventory) = CreateInventoryWindow(11, 14, true);

        GameItem box = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_tool2", "machine_bay_ext");
        box.unitValue = 1200;
        ContainerHelper.InitContainerItem(itemInventory, box);

        box.name = LocHelper.GetLocalizedItem("item_machine_bay_ext_name");
        box.shortDescription = LocHelper.GetLocalizedItem("item_machine_bay_ext_desc");
        box.EnableTag("SYSTEM_TAG", false);
        box.EnableTag(ShipHelper.SYSTEM_TAG_UTILITY, false);
        box.SetGameItemType(TypeHelper.STORAGE);

        // Same add check as the small machine bay, but this bay keeps one fixed sprite and
        // installs no add or remove hooks.
        itemInventory.mayInventoryAddItemFunc = (addedItem, inv) =>
        {
            if (!addedItem.IsItemOwned()) { return false; }
            var parentItem = inv.GetParentItem();
            if (parentItem != null && !parentItem.IsItemOwned()) { return false; }
            if (addedItem.IsTag(ContainerHelper.BACKPACK_TAG)) { return false; }
            if (addedItem.IsTag(TypeHelper.STORAGE) && !ContainerHelper.IsNestingAllowed(addedItem, parentItem)) { return false; }
            return true;
        };
        return box;
    }

    private GameItem HyperTechBay()
    {
        // Two separate 16 by 30 grids, one per tab; they bypass CreateInventoryWindow, so the
        // window is assembled through MachineHelper below.
        var storage1 = new GameGridInventory(16, 30);
        var storage2 = new GameGridInventory(16, 30);

        MachineryTabs tabs = new MachineryTabs();
        // Both tab labels use one localized mechanic key, passed 1 or 2, and each grid is wrapped
        // in an intake before it becomes a tab.
        tabs.AddTab(LocHelper.GetLocalizedMechanic("mech_storage_bay_tab", 1), MachineHelper.WrapInIntake(storage1, true));
        tabs.AddTab(LocHelper.GetLocalizedMechanic("mech_storage_bay_tab", 2), MachineHelper.WrapInIntake(storage2, true));

        var window = MachineHelper.CreateMachineryWindow(true,
            MachineHelper.Panel(null, tabs, "storage", true));

        GameItem item = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_tool2", "hypertech_bay");
        item.unitValue = 10000;
        ContainerHelper.InitContainerItem(storage1, item);

        item.name = LocHelper.GetLocalizedItem("item_hypertech_bay_name");
        // Instead of a short description, this bay gets its tab names set up through
        // StorageExpansionHelper.
        StorageExpansionHelper.InitTabNames(item);
        item.EnableTag("SYSTEM_TAG", false);
        item.EnableTag(ShipHelper.SYSTEM_TAG_UTILITY, false);
        item.SetGameItemType(TypeHelper.STORAGE);

        storage1.mayInventoryAddItemFunc = (addedItem, inv) =>
        {
            if (!addedItem.IsItemOwned()) { return false; }
            var parentItem = inv.GetParentItem();
            if (parentItem != null && !parentItem.IsItemOwned()) { return false; }
            if (addedItem.IsTag(ContainerHelper.BACKPACK_TAG)) { return false; }
            if (addedItem.IsTag(TypeHelper.STORAGE) && !ContainerHelper.IsNestingAllowed(addedItem, parentItem)) { return false; }
            return true;
        };
        // The second grid reuses the first grid's delegate, so both tabs apply the same ownership,
        // backpack and nesting rules; this line must follow the assignment above, because it
        // copies whatever delegate storage1 holds at this moment.
        storage2.mayInventoryAddItemFunc = storage1.mayInventoryAddItemFunc;

        return item;
    }

    private GameItem SmugglerBay()
    {
        (PixelWindow win, GameInventory storage) = CreateInventoryWindow(5, 5, true);

        GameItem item = Empty().SetContentWindow(win).SetSpriteAndShape("Items/items_ship", "smuggler_bay");
        // All three smuggler variants give their inventory the same identifier, smuggler_bay,
        // whatever id they are registered under.
        storage.identifier = "smuggler_bay";
        item.unitValue = 250;
        // Smuggler bays are set up through InitSmugglerBay instead of InitContainerItem, and then
        // enable CONTAINER_TAG and ITEM_HIDDEN_TAG explicitly.
        ContainerHelper.InitSmugglerBay(storage, item);

        item.name = LocHelper.GetLocalizedItem("item_smuggler_bay_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_smuggler_bay_desc");
        item.EnableTag(ContainerHelper.CONTAINER_TAG, false);
        item.EnableTag("ITEM_HIDDEN_TAG", false);
        item.SetGameItemType(TypeHelper.STORAGE);

        storage.onSlotAddItemEndFunc += (item, inv, _) =>
        {
        };
        storage.onSlotRemoveItemFunc += (item, inv, _) =>
        {
        };

        item.EnableTag("SYSTEM_TAG", false);
        item.EnableTag(ShipHelper.SYSTEM_TAG_UTILITY, false);

        return item;
    }

    private GameItem SmugglerBayMod()
    {
        (PixelWindow win, GameInventory storage) = CreateInventoryWindow(8, 8, true);

        // Registered as smuggler_bay_mod, but it uses the smuggler_bay_large sprite with an 8 by 8
        // inventory.
        GameItem item = Empty().SetContentWindow(win).SetSpriteAndShape("Items/items_ship", "smuggler_bay_large");
        storage.identifier = "smuggler_bay";
        item.unitValue = 400;
        ContainerHelper.InitSmugglerBay(storage, item);

        item.name = LocHelper.GetLocalizedItem("item_smuggler_bay_mod_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_smuggler_bay_mod_desc");
        item.EnableTag(ContainerHelper.CONTAINER_TAG, false);
        item.EnableTag("ITEM_HIDDEN_TAG", false);
        item.SetGameItemType(TypeHelper.STORAGE);

        storage.onSlotAddItemEndFunc += (item, inv, _) =>
        {
        };
        storage.onSlotRemoveItemFunc += (item, inv, _) =>
        {
        };

        item.EnableTag("SYSTEM_TAG", false);
        item.EnableTag(ShipHelper.SYSTEM_TAG_UTILITY, false);

        return item;
    }

    private GameItem MiniSmugglerBay()
    {
        (PixelWindow win, GameInventory storage) = CreateInventoryWindow(3, 3, true);

        GameItem item = Empty().SetContentWindow(win).SetSpriteAndShape("Items/items_ship", "smuggler_bay_mini");
        storage.identifier = "smuggler_bay";
        item.unitValue = 150;
        ContainerHelper.InitSmugglerBay(storage, item);

        item.name = LocHelper.GetLocalizedItem("item_smuggler_bay_mini_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_smuggler_bay_mini_desc");
        item.EnableTag(ContainerHelper.CONTAINER_TAG, false);
        item.EnableTag("ITEM_HIDDEN_TAG", false);
        item.SetGameItemType(TypeHelper.STORAGE);
        // Among the builders here, only the mini smuggler bay gets the small-machine audio setup.
        AudioHelper.InitSmallMachine(item);

        storage.onSlotAddItemEndFunc += (item, inv, _) =>
        {
        };
        storage.onSlotRemoveItemFunc += (item, inv, _) =>
        {
        };

        item.EnableTag("SYSTEM_TAG", false);
        item.EnableTag(ShipHelper.SYSTEM_TAG_UTILITY, false);

        return item;
    }
}
