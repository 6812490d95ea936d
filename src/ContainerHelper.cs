/*
 * Configures how item-holding objects behave. It marks items with string tags, sets admission
 * predicates on a GameInventory through mayInventoryAddItemFunc, adds tooltip lines, and hooks
 * slot callbacks that keep a box's value in step with its contents. The Init methods usually do
 * two things: they tag the holder item (for example with CONTAINER_TAG), then attach a lambda to
 * its inventory that captures the arguments given at setup. Other containers' predicates judge
 * items by those same tags, so a container tagged here can itself be refused elsewhere. Methods
 * that assign with = discard any predicate set before them, while those using += add to it, so
 * call order on one inventory matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ContainerHelper
{
    /// <summary>
    /// Each tag constant's value is its own name; these are the strings passed to IsTag, EnableTag
    /// and SetType below.
    /// </summary>
    public const string POUCH_TAG = "POUCH_TAG";
    public const string BACKPACK_TAG = "BACKPACK_TAG";
    public const string CONTAINER_TAG = "CONTAINER_TAG";
    public const string TRACK_OPENED_TAG = "TRACK_OPENED_TAG";
    public const string OPENED_TAG = "OPENED_TAG";
    public const string CONTAINER_TOOLTIP_TAG = "CONTAINER_TOOLTIP_TAG";
    public const string SAFE_TAG = "SAFE_TAG";
    public const string ITEM_MEDICAL_TAG = "ITEM_MEDICAL_TAG";
    public const string PRE_CONTAINER_TAG = "PRE_CONTAINER_TAG";
    public const string NESTABLE_DEVICE_TAG = "NESTABLE_DEVICE_TAG";
    public const string STORABLE_PACKAGE_TAG = "STORABLE_PACKAGE_TAG";
    /// <summary>
    /// Replaces the inventory's admission predicate with a single-tag filter. With ownedOnly set,
    /// unowned items are refused before the tag is checked. With excludeContainer set, an item
    /// carrying both CONTAINER_TAG and the wanted tag is still refused.
    /// </summary>
    public static void AllowOnlyTaggedItem(GameInventory itemInventory, string tag, bool ownedOnly = false, bool excludeContainer = false)
    {
        itemInventory.mayInventoryAddItemFunc = new Func<GameItem, GameInventory, bool>((GameItem item, GameInventory inv) =>
        {
            if (ownedOnly && !GeneralHelper.IsItemOwned(item))
            {
                return false;
            }

            if (excludeContainer && item.IsTag(CONTAINER_TAG))
            {
                return false;
            }

            if (item.IsTag(tag))
            {
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// Works like AllowOnlyTaggedItem, but ownership is not checked. Instead, the captured invItem
    /// is passed to GeneralHelper.CanAddItemToInv for every candidate, and both that call and the
    /// tag test must pass.
    /// </summary>
    public static void AllowOnlyTaggedItemOwn(GameInventory itemInventory, GameItem invItem, string tag, bool excludeContainer = false)
    {
        itemInventory.mayInventoryAddItemFunc = new Func<GameItem, GameInventory, bool>((GameItem item, GameInventory inv) =>
        {
            if (excludeContainer && item.IsTag(CONTAINER_TAG))
            {
                return false;
            }

            if (item.IsTag(tag) && GeneralHelper.CanAddItemToInv(item, invItem))
            {
                return true;
            }
            return false;
        });
    }

    public static void AllowOnlyTaggedItemsOr(GameInventory itemInventory, string[] tags, bool ownedOnly = false)
    {
        // If any listed tag is a module type tag, the inventory itself gets
        // NO_HOPPER_INVENTORY_TAG; this happens once at setup, not per item.
        if (Array.Exists(tags, ModuleHelper.IsModuleTypeTag))
        {
            itemInventory.EnableTag("NO_HOPPER_INVENTORY_TAG");
        }
        // Adds an any-of filter rather than replacing the existing one. An empty tags array makes
        // the loop match nothing, so every item is refused.
        itemInventory.mayInventoryAddItemFunc += new Func<GameItem, GameInventory, bool>((GameItem item, GameInventory inv) =>
        {
            if (ownedOnly && !GeneralHelper.IsItemOwned(item))
            {
                return false;
            }

            foreach (var tag in tags)
            {
                if (item.IsTag(tag))
                {
                    return true;
                }
            }
            return false;
        });
    }

    public static void AllowOnlyTaggedItemsAnd(GameInventory itemInventory, string[] tags)
    {
        // All-of filter, also added with +=: the first missing tag refuses the item, so an empty
        // tags array accepts everything.
        itemInventory.mayInventoryAddItemFunc += new Func<GameItem, GameInventory, bool>((GameItem item, GameInventory inv) =>
        {
            foreach (var tag in tags)
            {
                if (!item.IsTag(tag))
                {
                    return false;
                }
            }

            return true;
        });
    }

    public static void AllowOnlyOwnedItems(GameInventory itemInventory)
    {
        // Replaces any earlier predicate, so tag filters set before this call are lost.
        itemInventory.mayInventoryAddItemFunc = new Func<GameItem, GameInventory, bool>((GameItem item, GameInventory inv) =>
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                return true;
            }

            return false;
        });
    }

    public static void AllowOnlyOwnedItemsExcludeContainers(GameInventory itemInventory)
    {
        // Items set up through InitContainerItem or InitBackpackItem carry CONTAINER_TAG and are
        // refused here even when owned.
        itemInventory.mayInventoryAddItemFunc = new Func<GameItem, GameInventory, bool>((GameItem item, GameInventory inv) =>
        {
            if (GeneralHelper.IsItemOwned(item) && !item.IsTag(CONTAINER_TAG))
            {
                return true;
            }

            return false;
        });
    }

    public static void InitPouchItem(GameItem item)
    {
        // Sets the type to the pouch tag and overwrites shortDescription outright, unlike
        // InitModularBackpack, which appends.
        item.EnableTag(POUCH_TAG);
        item.SetType(POUCH_TAG);
        item.shortDescription = " Can be attached to a Modular Backpack to expand it's storage capacity.";
    }

    public static bool IsNestableDevice(GameItem item)
    {
        return item.IsTag(NESTABLE_DEVICE_TAG);
    }

    public static bool IsStorablePackage(GameItem item)
    {
        // Backpacks are excluded even when they carry STORABLE_PACKAGE_TAG.
        return item.IsTag(STORABLE_PACKAGE_TAG) && !item.IsTag(BACKPACK_TAG);
    }    

    /// <summary>
    /// Decides whether a backpack or container may go inside another container. A nestable device
    /// may go anywhere. A storable package may go in only when the inventory's parent item exists
    /// and is of type STORAGE. Example: a package-tagged crate going into a STORAGE parent is
    /// allowed, but into a null parent it is refused.
    /// </summary>
    public static bool IsNestingAllowed(GameItem addedItem, GameItem parentItem)
    {
        if (IsNestableDevice(addedItem))
        {
            return true;
        }

        if (IsStorablePackage(addedItem) && parentItem != null && parentItem.IsGameItemType("STORAGE"))
        {
            return true;
        }

        return false;
    } 

    

    /// <summary>
    /// Tags the item as an important container and adds a predicate to its inventory. Checks run in
    /// order: the added item must be owned, the inventory's parent (if any) must be owned, nested
    /// backpacks or containers need IsNestingAllowed, and machines must be nestable devices. Only
    /// after these do the whitelists apply.
    /// </summary>
    public static void InitContainerItem(GameInventory itemInventory, GameItem item, List<string> allowedTags = null, List<string> allowedId = null)
    {
        item.EnableTag("IMPORTANT_TAG");
        item.EnableTag(CONTAINER_TAG);
        itemInventory.mayInventoryAddItemFunc += new Func<GameItem, GameInventory, bool>((addedItem, inv) =>
        {
            if (!GeneralHelper.IsItemOwned(addedItem))
            {
                return false;
            }

            GameItem parentItem = inv.GetParentItem();

            if (parentItem != null && !GeneralHelper.IsItemOwned(parentItem))
            {
                return false;
            }

            if (addedItem.IsTag(BACKPACK_TAG) || addedItem.IsTag(CONTAINER_TAG))
            {
                if (!IsNestingAllowed(addedItem, parentItem))
                {
                    return false;
                }
            }

            if (addedItem.IsGameItemType("MACHINE"))
            {
                if (!IsNestableDevice(addedItem))
                {
                    return false;
                }
            }
            

            // A match in either whitelist accepts the item. Example: with allowedTags ["A"] and
            // allowedId ["x"], an item tagged A or with identifier x passes, and anything else
            // falls through to return false.
            if (allowedTags != null)
            {
                if (addedItem.IsOneOfTags(allowedTags))
                {                    
                    return true;
                }                    
            }
            if (allowedId != null)
            {
                if (allowedId.Contains(addedItem.identifier))
                {                    
                    return true;
                }                    
            }

            // With allowedTags null, every item that survived the checks above is accepted, even
            // if allowedId was given and did not match; allowedId only narrows the result when
            // allowedTags is set.
            if (allowedTags == null)
            {
                return true;                    
            }

            return false;
        });
    }

    /// <summary>
    /// Standalone check with the same ownership steps as InitContainerItem's predicate but stricter
    /// rules. A backpack or container must be a nestable device (there is no storable-package
    /// case), and every MACHINE item is refused afterwards. So an item tagged CONTAINER_TAG and
    /// NESTABLE_DEVICE_TAG whose type is MACHINE passes the first test but is still refused.
    /// </summary>
    public static bool CanContainerStoredItem(GameItem addedItem, GameInventory inv)
    {
        if (!GeneralHelper.IsItemOwned(addedItem))
        {
            return false;
        }

        GameItem parentItem = inv.GetParentItem();

        if (parentItem != null && !GeneralHelper.IsItemOwned(parentItem))
        {
            return false;
        }

        if (addedItem.IsTag(BACKPACK_TAG) || addedItem.IsTag(CONTAINER_TAG))
        {
            if (!IsNestableDevice(addedItem))
            {
                return false;
            }
        }

        if (addedItem.IsGameItemType("MACHINE"))
        {
            return false;
        }

        return true;
    }

    public static void InitSmugglerBay(GameInventory itemInventory, GameItem item)
    {
        item.EnableTag("IMPORTANT_TAG");
        item.EnableTag(CONTAINER_TAG);
        // After the same ownership checks, refuses a fixed list of bay identifiers, backpacks and
        // CAGE_TAG items. Other CONTAINER_TAG items are accepted, unlike in InitContainerItem.
        itemInventory.mayInventoryAddItemFunc += new Func<GameItem, GameInventory, bool>((addedItem, inv) =>
        {
            if (!GeneralHelper.IsItemOwned(addedItem))
            {
                return false;
            }

            GameItem parentItem = inv.GetParentItem();

            if (parentItem != null && !GeneralHelper.IsItemOwned(parentItem))
            {
                return false;
            }

            // Identifiers are compared exactly, one per check, so a bay identifier not listed here
            // is accepted.
            if (addedItem.identifier == "makeshift_storage_bay")
            {
                return false;
            }

            if (addedItem.identifier == "storage_bay")
            {
                return false;
            }

            if (addedItem.identifier == "storage_bay_large")
            {
                return false;
            }

            if (addedItem.identifier == "storage_bay_gun")
            {
                return false;
            }

            if (addedItem.identifier == "storage_bay_chem")
            {
                return false;
            }

            if (addedItem.identifier == "hypertech_bay")
            {
                return false;
            }

            if (addedItem.identifier == "machine_bay")
            {
                return false;
            }

            if (addedItem.identifier == "machine_bay_ext")
            {
                return false;
            }

            if (addedItem.identifier == "smuggler_bay")
            {
                return false;
            }

            if (addedItem.identifier == "smuggler_bay_mod")
            {
                return false;
            }

            if (addedItem.identifier == "smuggler_bay_mini")
            {
                return false;
            }

            if (addedItem.IsTag(BACKPACK_TAG))
            {
                return false;
            }

            if (addedItem.IsTag("CAGE_TAG"))
            {
                return false;
            }
            
            return true;
        });
    }

    public static void InitContainerItemIncludeContainer(GameInventory itemInventory, GameItem item)
    {
        item.EnableTag("IMPORTANT_TAG");
        item.EnableTag(CONTAINER_TAG);
        // Checks only ownership of the added item and one identifier, so containers and backpacks
        // may be nested here. The parent item's ownership is not checked.
        itemInventory.mayInventoryAddItemFunc += new Func<GameItem, GameInventory, bool>((addedItem, inv) =>
        {
            if (!GeneralHelper.IsItemOwned(addedItem))
            {
                return false;
            }

            if (addedItem.identifier.Equals("machine_bay"))
            {
                return false;
            }
            
            return true;
        });
    }
    /// <summary>
    /// Applies only the tags and sets no predicate, leaving the inventory's admission rule as it
    /// was.
    /// </summary>
    public static void InitContainerItemTagOnly(GameInventory itemInventory, GameItem item)
    {
        item.EnableTag("IMPORTANT_TAG");
        item.EnableTag(CONTAINER_TAG);
    }

    public static void InitContainerItemTagOnly(GameItem item)
    {
        item.EnableTag("IMPORTANT_TAG");
        item.EnableTag(CONTAINER_TAG);
    }    
    

    /// <summary>
    /// BACKPACK_TAG is enabled before InitContainerItem runs. Because InitContainerItem is called
    /// without whitelists, the backpack's inventory accepts any owned item that passes the nesting
    /// and machine checks. The item type is then set to BACKPACK_TAG.
    /// </summary>
    public static void InitBackpackItem(GameInventory itemInventory, GameItem item)
    {
        item.EnableTag(BACKPACK_TAG);
        InitContainerItem(itemInventory, item);
        item.SetType(BACKPACK_TAG);
        item.EnableTag("IMPORTANT_TAG");
    }

    public static void InitModularBackpack(GameItem item)
    {        
        // Appends to the existing description, so the base text already set is kept; calling this
        // twice repeats the sentence.
        item.shortDescription += " This backpack allows attaching additional Modular Pouches to expand its storage capacity.";
    }

    public static void CreateArmorItemTooltip(RichTextBuilder builder, GameItem item)
    {        
        // Only backpack-tagged items get a line; isCombatBackpack chooses between the green
        // satchel line and the orange restriction line.
        if (item.IsTag(BACKPACK_TAG))
        {
            if (item.isCombatBackpack)
            {
                builder.AddLine($" +Satchel can be accessed during combat", true, RenderHandler.ColorPalette.LightGreen);
            }
            else
            {
                builder.AddLine($" -Backpack cannot be accessed during combat", true, RenderHandler.ColorPalette.LightOrange);
            }            
        }
    }

    public static void SetBasicContainerValueChangeRule(GameItem box, GameInventory itemInventory)
    {
        // Keeps box.unitValue equal to its starting value plus its contents: a box at 10 becomes
        // 13 when an item worth 3 is added, and returns to 10 when it is removed. Removal
        // subtracts the item's unitValue at removal time, so a value changed while stored leaves a
        // difference. Both callbacks are assigned with =, so this method and
        // SetLateContainerValueChangeRule replace each other's hooks on the same inventory.
        itemInventory.onSlotAddItemEndFunc = new Action<GameItem, GameInventory, SlotMarker>((item, inv, _) =>
        {
            box.unitValue += item.unitValue;
        });
        itemInventory.onSlotRemoveItemEndFunc = new Action<GameItem, GameInventory, SlotMarker>((item, inv, _) =>
        {
            box.unitValue -= item.unitValue;
        });
    }
    
    public static void SetLateContainerValueChangeRule(GameItem box, GameInventory itemInventory)
    {
        // Same bookkeeping applied to lateUnitValue; unitValue is left alone.
        itemInventory.onSlotAddItemEndFunc = new Action<GameItem, GameInventory, SlotMarker>((item, inv, _) =>
        {
            box.lateUnitValue += item.unitValue;
        });
        itemInventory.onSlotRemoveItemEndFunc = new Action<GameItem, GameInventory, SlotMarker>((item, inv, _) =>
        {
            box.lateUnitValue -= item.unitValue;
        });
    }

    public static void CreateContainerTooltip(RichTextBuilder builder, GameItem item)
    {
        // SCRATCHER_TAG suppresses the line even when a container tag is present.
        if (item.IsTag("SCRATCHER_TAG"))
        {
            return;
        }
        // Either the real container tag or the tooltip-only tag set by AddContainerTooltipTag
        // shows the localized container line.
        if (item.IsTag(CONTAINER_TAG) || item.IsTag(CONTAINER_TOOLTIP_TAG))
        {
            builder.AddLine($" " + LocHelper.GetLocalizedMechanic("mech_container_tooltip"), true, RenderHandler.ColorPalette.LightBlue);
        }
    }

    /// <summary>
    /// Lets an item show the container tooltip without gaining CONTAINER_TAG, so admission
    /// predicates keyed on that tag do not treat it as a container.
    /// </summary>
    public static void AddContainerTooltipTag(GameItem item)
    {
        item.EnableTag(CONTAINER_TOOLTIP_TAG);
    }

    /// <summary>
    /// Removes only the tooltip-only tag; an item with CONTAINER_TAG still shows the line.
    /// </summary>
    public static void RemoveContainerTooltipTag(GameItem item)
    {
        item.DisableTag(CONTAINER_TOOLTIP_TAG);
    }
}
