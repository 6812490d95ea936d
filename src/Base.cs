/*
 * Models a base as a root storage node that owns three inventories: inside, outside and a
 * scrollable systems inventory that only accepts items tagged "systems". Slot queries go to these
 * children in a fixed order. Parent links are refused, so the base always stays a root. Hull
 * upgrades are crafting recipes applied one at a time. The currentUpgrade index picks the next
 * recipe, its materials are checked and consumed from the inside and outside items, and then the
 * ship scene is revalidated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class Base : GraphNodeStorage
{
    public string displayName { get; set; }
    public GameGridInventory insideInventory { get; private set; }
    public GameGridInventory outsideInventory { get; private set; }
    public GameGridScrollableInventory systemsInventory { get; private set; }

    /// <summary>
    /// Always a new empty list, so nothing above the base is ever reported.
    /// </summary>
    public List<GraphNodeStorage> parents { get => new List<GraphNodeStorage>(); }
    /// <summary>
    /// Builds a new list on every read. The order inside, outside, systems decides which inventory
    /// slot searches try first.
    /// </summary>
    public List<GraphNodeStorage> children {
        get
        {
            List<GraphNodeStorage> childrenNodes = new List<GraphNodeStorage>();
            childrenNodes.AddRange(new GraphNodeStorage[]
            {
                insideInventory,
                outsideInventory,
                systemsInventory
            });
            return childrenNodes;
        }
    }

    public List<CraftingRecipe> upgrades;
    /// <summary>
    /// Index of the next recipe in upgrades. It equals upgrades.Count once every upgrade has been
    /// applied.
    /// </summary>
    public int currentUpgrade;

    public Base(string displayName = "Base")
    {
        this.displayName = displayName;

        insideInventory = new GameGridInventory(12, 20);
        outsideInventory = new GameGridInventory(8, 15);
        // Systems inventory scrolls vertically and only accepts items tagged as systems.
        systemsInventory = new GameGridScrollableInventory(6, 20, 400, 0.5f);
        systemsInventory.EnableTag("systems");
        systemsInventory.mayInventoryAddItemFunc = (item, _inv) => item.IsTag("systems");

        currentUpgrade = 0;
        CraftingRecipe recipe1 = new CraftingRecipe("Hull Upgrade 1")
            .SetDescription("Upgrades the size of the interior from 14x20 to 20x20.");
        recipe1.AddToolIdentifier("Wrench", "wrench_orange");
        recipe1.AddMaterial(
                new CraftingIdentifierFilter("Tough building material (steel_sheet, ...)", 5, "steel_sheet",
                    "plasteel_sheet", "durasteel_sheet", "magic_wood_planks")
            );
        recipe1.AddMaterial(
                new CraftingIdentifierFilter("Binding material (nuts, nails, ...)", 10, "nuts_metal",
                    "nails_metal")
            );
        // The recipe yields no items. Its only effect is resizing the inside and systems
        // inventories. Upgrade also calls Validate after Craft, so the scene is validated twice
        // per upgrade.
        recipe1.SetCraftingFunc((_, _) =>
            {
                insideInventory.SetShape(18, 20);
                systemsInventory.SetShape(6, 20, 400); // width stays; 20 rows * 20px
                GameMaster.current.shipScene.Validate(true);
                return new List<GameItem>();
            });

        CraftingRecipe recipe2 = new CraftingRecipe("Hull Upgrade 2")
            .SetDescription("Upgrades the size of the interior from 20x20 to 24x24.");
        recipe2.AddToolIdentifier("Wrench", "wrench_orange");
        recipe2.AddMaterial(
                new CraftingIdentifierFilter("Tough building material (steel_sheet, ...)", 10, "steel_sheet",
                    "plasteel_sheet", "durasteel_sheet", "magic_wood_planks")
            );
        recipe2.AddMaterial(
                new CraftingIdentifierFilter("Binding material (nuts, nails, ...)", 20, "nuts_metal", "nails_metal")
            );
        recipe2.SetCraftingFunc((_, _) =>
            {
                insideInventory.SetShape(20, 24);
                systemsInventory.SetShape(6, 24, 400); // width stays; 24 rows * 20px
                GameMaster.current.shipScene.Validate(true);
                return new List<GameItem>();
            });

        // List order is upgrade order, because currentUpgrade walks it from 0 upward.
        upgrades = new List<CraftingRecipe>();
        upgrades.Add(recipe1);
        upgrades.Add(recipe2);
    }

    public List<GameItem> GetAllItemsInside()
    {
        return GraphUtils.FindAllChildrenType<GameItem>(insideInventory);
    }

    public List<GameItem> GetAllItemsOutside()
    {
        return GraphUtils.FindAllChildrenType<GameItem>(outsideInventory);
    }

    /// <summary>
    /// Inside items come first, then outside items. Items in the systems inventory are not
    /// included, so upgrades cannot check or consume them.
    /// </summary>
    public List<GameItem> GetAllItems()
    {
        List<GameItem> items = GetAllItemsInside();
        items.AddRange(GetAllItemsOutside());
        return items;
    }

    public bool CanUpgrade()
    {
        // Stops indexing past the end. With two recipes, currentUpgrade 2 returns false here
        // instead of reading upgrades[2].
        if (currentUpgrade >= upgrades.Count()) return false;
        return upgrades[currentUpgrade].CanCraft(GetAllItems());
    }

    public void Upgrade()
    {
        if (!CanUpgrade()) return; // Can't upgrade, don't upgrade
        // Crafts from the same inside and outside item list that CanUpgrade checked. The index
        // advances only after the craft succeeds.
        upgrades[currentUpgrade].Craft(GetAllItems());
        GameMaster.current.shipScene.Validate(true);
        currentUpgrade++;
    }

    public RichTextBuilder GetUpgradeRichText()
    {
        // Once all upgrades are done, shows a fixed message instead of recipe details.
        if (currentUpgrade >= upgrades.Count())
        {
            return new RichTextBuilder(100).Add("No more upgrades available");
        }
        return upgrades[currentUpgrade].GetCraftingDetails(GetAllItems());
    }

    public void Validate() { }

    /// <summary>
    /// True as soon as any child inventory reports a possible slot.
    /// </summary>
    public bool MayHaveValidInventorySlot(GameItem item)
    {
        foreach (GraphNodeStorage child in children)
        {
            if (child.MayHaveValidInventorySlot(item)) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first valid marker in child order, so an inside slot wins over outside and
    /// systems slots. Returns null when no child has one.
    /// </summary>
    public SlotMarker TryFindOneValidInventorySlot(GameItem item)
    {
        foreach (GraphNodeStorage child in children)
        {
            SlotMarker slotMarker = child.TryFindOneValidInventorySlot(item);
            if (slotMarker.IsValid()) return slotMarker;
        }
        return null;
    }

    /// <summary>
    /// Always refuses, which keeps parents empty.
    /// </summary>
    public bool AddParent(GraphNodeStorage node)
    {
        return false;
    }

    public bool RemoveParent(GraphNodeStorage node)
    {
        return false;
    }
}
