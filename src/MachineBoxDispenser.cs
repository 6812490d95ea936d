/// <summary>
/// Builds a battery-powered box dispenser that reuses the bottle printer's sprite, with a 2x3
/// output grid and a single Dispense button. Each press creates an ammo_box item and places it in
/// the output grid if it fits, drawing 1 power only in that case; a box that does not fit is
/// destroyed instead. The battery slot must hold an item that can supply the cost, or the press
/// does nothing.
/// </summary>
public class MachineBoxDispenser
{
    public static GameItem BoxDispenser() {
        var (window, itemInventory, outputGrid, buttonControl) = CreateMachineInventoryWindow();
        
        // Any owned item may be placed in the output grid; unowned items are refused.
        outputGrid.mayInventoryAddItemFunc = (item, _) => {
            if (!GeneralHelper.IsItemOwned(item)) {
                return false;
            }
            return true;
        };
        
        var machine = ItemDirectory.CreateEmptyItem().SetContentWindow(window).SetSpriteAndShape("Items/items_tool", "bottle_printer");
        machine.name = "Box Dispenser";
        machine.flavorText = "A simple container that can dispense boxes";
        MachineHelper.SetupBatterySlot(itemInventory, machine);
        machine.EnableTag("IMPORTANT_TAG", false);
        machine.unitValue = 250;
        
        void Dispense() {
            var boxPrintCost = 1;
            // Only try printing if there's a battery installed
            if (itemInventory.childItems.Count == 0) {
                return;
            }

            if (!PowerHelper.CanDrawPowerSource(itemInventory.childItem, boxPrintCost)) {
                return;
            }
            
            // Check if the outputGrid has space for another box
            var box = DirectoryMaster.Item("ammo_box");
            
            // Power is drawn only after the box is accepted, so a full grid costs nothing and the
            // unplaced box is discarded.
            var acceptable = GraphUtils.CanAccept(outputGrid, box);
            if (acceptable) {
                GraphUtils.TryAcceptAll(outputGrid, box);
                PowerHelper.DrawPowerSource(itemInventory.childItem, boxPrintCost);
            } else {
                box.Destroy();
            }
        }

        
        buttonControl.SetCallback(() => {
            Dispense();
        });

        return machine;
    }

    public static (PixelWindow, GameSlotInventory, GameInventory, MachineryButton)
        CreateMachineInventoryWindow(bool isDraggable = true, bool isCentered = true, int minWidth = 150) {

        var itemInventory = new GameSlotInventory();
        var outputGrid = new GameGridInventory(2, 3);

        var buttonControl = new MachineryButton("Dispense");

        var panels = new[]
        {
            MachineHelper.PowerPanel(itemInventory),
            MachineHelper.Panel("Output", outputGrid, "output", true),
            MachineHelper.Panel("Control", buttonControl, "control", true)
        };

        var window = MachineHelper.CreateMachineryWindow(isDraggable, panels);
        return (window, itemInventory, outputGrid, buttonControl);
    }
}
