/*
 * Builds the automatic meat culture lab, whose window has one input slot taking small_raw_meat or
 * raw_meat and an output grid closed to outside adds. At each cycle end the handler adds one fresh
 * item matching the input, preferring small_raw_meat, and only reads the input slot.
 */
using System;
using System.Linq;

public class MachineMeatCulture
{
    public static GameItem AutomaticMeatCultureLab()
    {
        // The width and height of 8 size the output grid.
        var (itemWindow, inputInventory, outputInventory) = CreateDoubleInventoryWindowSlotInput(8, 8);
        inputInventory.mayInventoryAddItemFunc = delegate (GameItem item, GameInventory _)
        {
            return item.identifier.Equals("small_raw_meat") || item.identifier.Equals("raw_meat");
        };
        ((GameSlotInventory)inputInventory).SetBackgroundFadeSprite("Items/items_food", "raw_meat");
        // The output stays closed except inside the cycle handler.
        outputInventory.mayInventoryAddItemFunc = (GameItem _, GameInventory _) => false;
        GameItem gameItem = ItemDirectory.CreateEmptyItem().SetContentWindow(itemWindow).SetSpriteAndShape("Items/items_machine", "meat_culture_machine");
        gameItem.name = "Automatic Meat Culture Lab";
        gameItem.shortDescription = "Fully automatic meat culture lab that produce fresh lab grown meat from a sample";
        gameItem.EnableTag("manufacture", enableNetworking: false);
        gameItem.SetGameItemType("MACHINE");
        // The output check opens only around the add, so the handler can place its item while
        // nothing else can be dropped into the output.
        gameItem.onCycleEndSlotItemFunc = delegate
        {
            outputInventory.mayInventoryAddItemFunc = (GameItem _, GameInventory _) => true;
            var source = GraphUtils.FindAllChildrenType(inputInventory, (GameItem d) => d.identifier == "small_raw_meat");
            var source2 = GraphUtils.FindAllChildrenType(inputInventory, (GameItem e) => e.identifier == "raw_meat");
            // A small sample wins if both searches match; with an empty input slot nothing is
            // added.
            if (source.Any())
            {
                GraphUtils.EmporiumTryAdd(outputInventory, DirectoryMaster.Item("small_raw_meat"));
            }
            else if (source2.Any())
            {
                GraphUtils.EmporiumTryAdd(outputInventory, DirectoryMaster.Item("raw_meat"));
            }
            outputInventory.mayInventoryAddItemFunc = (GameItem _, GameInventory _) => false;
        };
        return gameItem;
    }

    /// <summary>
    /// Pairs a single input slot with a width × height output grid in a two-panel window.
    /// </summary>
    public static (PixelWindow window, GameInventory inputInv, GameInventory outputInv) CreateDoubleInventoryWindowSlotInput(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth = 150)
    {
        GameSlotInventory gameSlotInventory = new GameSlotInventory();
        GameGridInventory gameGridInventory = new GameGridInventory(width, height);
        return (window: MachineHelper.CreateMachineryWindow(isDraggable, MachineHelper.Panel(null, gameSlotInventory, "input", styleInventories: true), MachineHelper.Panel(null, gameGridInventory, "storage", styleInventories: true)), inputInv: gameSlotInventory, outputInv: gameGridInventory);
    }
}
