/*
 * Builds the blender machine item: a window with a module grid, a 4x4 input grid, a single
 * liquid-container slot and a start button, all wired together through callbacks on the item.
 * Pressing the button blends each input item tagged BLENDABLE_TAG into the container slot's item
 * until that item is full. Each blend loses a percentage that falls as chemistry modules are added
 * to the module grid. GetUpgradeCount and GetLoss read the module grid back from the item's
 * content window, so the tooltip and the blend use the same loss figure.
 */
using System;
using System.Linq;

public class MachineBlender
{
    public static GameItem Blender() {
        // Create UI window and inventory slots
        var (window, moduleGrid, inputGrid, containerSlot, buttonControl) = CreateMachineInventoryWindow(8, 8, true, true, 150);

        // Setup inventory item rules
        SetupInputGrid(inputGrid);
        SetupWaterSlot(containerSlot);

        var machine = ItemDirectory.CreateEmptyItem().SetContentWindow(window).SetSpriteAndShape("Items/items_tool2", "blender");

        // The sprite swaps while a container sits in the slot and is restored when the container
        // is removed.
        containerSlot.onSlotAddItemEndFunc = (_item, _, _) => machine.SetSpriteAndShape("Items/items_tool2", "blender_b");
        containerSlot.onSlotRemoveItemEndFunc = (_item, _, _) => machine.SetSpriteAndShape("Items/items_tool2", "blender");
        SetupChemModuleGrid(moduleGrid, machine);

        AudioHelper.InitMetalMachine(machine);

        machine.name = LocHelper.GetLocalizedItem("item_blender_name");
        machine.shortDescription = LocHelper.GetLocalizedItem("item_blender_desc");
        machine.flavorText = "";
        machine.unitValue = 200;
        machine.EnableTag("CONTAINER_TAG", false);
        machine.SetGameItemType("MACHINE");

        buttonControl.SetCallback(() => {
            // With no container, or one already full, there is nothing to blend into, so the sound
            // is skipped too.
            if (containerSlot.childItem == null || WaterHelper.IsFull(containerSlot.childItem)) {
                return;
            }
            
            AudioManager.Instance.Play2("blender");
        
            // Use a copy since we're removing stuff along the way
            foreach (var item in inputGrid.childItems.ToList()) {
                // Re-checked for each item because every blend adds to the container; once it
                // fills, the remaining inputs stay untouched.
                if (containerSlot.childItem == null || WaterHelper.IsFull(containerSlot.childItem)) {
                    return;
                }

                if (item.IsTag("BLENDABLE_TAG")) {
                    // Loss is read on each pass from the modules currently in the grid; for
                    // example, two modules give 10.
                    var loss = GetLoss(machine);
                    ChemicalHelper.BlendInto(item, containerSlot.childItem, loss);
                }
            }
        });
        return machine;
    }
    
    private static void SetupWaterSlot(GameSlotInventory waterSlot) {
        waterSlot.mayInventoryAddItemFunc = (item, _) => GeneralHelper.IsItemOwned(item) && item.IsTag("LIQUID_CONTAINER_TAG");
        waterSlot.SetBackgroundFadeSprite("Items/water_container4", "xl");
    }
    
    private static void SetupInputGrid(GameGridInventory inputGrid) {
        inputGrid.mayInventoryAddItemFunc = (item, inv) => ContainerHelper.CanContainerStoredItem(item, inv);
    }

    public static void SetupChemModuleGrid(GameGridInventory moduleGrid, GameItem machine) {
        ContainerHelper.AllowOnlyTaggedItemsOr(moduleGrid, new [] { "MODULE_TYPE_CHEM" });

        // The module grid gets the same priority value of 3 as the container slot, above the input
        // grid's 2.
        moduleGrid.slotPriorityFunc = (_, _, _) => 3;

        moduleGrid.onSlotAddItemEndFunc = (addedItem, parentInventory, slot) => {
            if (addedItem.IsTag("MODULE_TAG")) {
                // The count is read before the module is stuck in place and then written back plus
                // one; removal mirrors this with minus one.
                var count = machine.GetTagReadonly("CHEMICAL_MACHINE_UPGRADE_COUNT").GetInt();
                ModuleHelper.SetModuleStuck(addedItem);
                machine.ModifyTag("CHEMICAL_MACHINE_UPGRADE_COUNT", state => state.Enable().SetInt(count + 1), false);
            }
        };
        moduleGrid.onSlotRemoveItemEndFunc = (addedItem, parentInventory, slot) => {
            if (addedItem.IsTag("MODULE_TAG")) {
                var count = machine.GetTagReadonly("CHEMICAL_MACHINE_UPGRADE_COUNT").GetInt();
                machine.ModifyTag("CHEMICAL_MACHINE_UPGRADE_COUNT", state => state.Enable().SetInt(count - 1), false);
            }
        };
    }

    public static (PixelWindow, GameGridInventory, GameGridInventory, GameSlotInventory, MachineryButton)
        CreateMachineInventoryWindow(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth = 150) {

        var itemInventory = new GameGridInventory(4, 4);
        var itemPriorityInventory = new GameGridInventory(4, 4);
        var waterInventory = new GameSlotInventory();

        var buttonControl = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_blender_btn_start"));

        itemPriorityInventory.slotPriorityFunc = (_, _, _) => 2;
        waterInventory.slotPriorityFunc = (item, inv, slot) => 3;

        var panels = new[]
        {
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_blender_label_module"), itemInventory, "module", true),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_blender_label_input"), itemPriorityInventory, "input", true),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_blender_label_container"), waterInventory, "container", true),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_blender_label_control"), buttonControl, "control", true)
        };

        var window = MachineHelper.CreateMachineryWindow(isDraggable, panels);

        return (window, itemInventory, itemPriorityInventory, waterInventory, buttonControl);
    }

    // Tooltip generation for machine upgrades & contents
    public static void CreateTooltip(RichTextBuilder builder, GameItem item) {
        if (item.identifier.Equals("blender")) {
            var loss = GetLoss(item);
            // A positive loss is shown in red; otherwise the same line reads 0 in green.
            if (loss > 0) {
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_blender_content_lost", loss), true, RenderHandler.ColorPalette.LightRed);
            } else {
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_blender_content_lost", 0), true, RenderHandler.ColorPalette.LightGreen);
            }
        }
    }

    //Gets number of upgrades installed in the item inventory
    public static int GetUpgradeCount(GameItem item) {
        // Items with no built window, or whose window has no child, count as having no upgrades.
        if (item.contentWindow == null || item.contentWindow.child == null) {
            return 0;
        }
        // Index 0 is the first panel's storage, which CreateMachineInventoryWindow makes the
        // module grid.
        var moduleGrid = (GameInventory)MachineHelper.GetBodyStorage(item, 0);
        return moduleGrid.childItems.FindAll(i => i.IsTag("MODULE_TAG")).Count;
    }

    //Gets the material loss % for the given machine
    public static int GetLoss(GameItem item) {
        // Traced values: 0 modules give 35, 1 gives 20, 2 gives 10, 3 gives 5, and 4 or more fall
        // through to 0.
        var upgradeCount = GetUpgradeCount(item);
        if (upgradeCount == 0) {
            return 35;
        }else if (upgradeCount == 1) {
            return 20;
        }else if (upgradeCount == 2) {
            return 10;
        }else if (upgradeCount == 3) {
            return 5;
        }
        return 0;
    }
}
