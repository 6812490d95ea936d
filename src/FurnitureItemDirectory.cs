/*
 * Builds furniture and machine game items on demand by registering one factory delegate per string
 * key, and defines two of those builders here. InitDirectory only stores the lambdas, so each
 * builder runs only when its delegate is invoked. CreateTestGizmo assembles a window of grids,
 * buttons, indicators and tags whose handlers only change each other's light and lock state.
 * CreatePowerBlock builds a machine whose end-of-cycle callback reads global power state and
 * charges neighbouring items.
 */
using UnityEngine.Localization.Settings;


public class FurnitureItemDirectory : ItemDirectory
{
    /// <summary>
    /// The power block's registry key doubles as its unpowered sprite name, so changing this value
    /// changes both at once.
    /// </summary>
    private const string SPRITE_POWERBLOCK = "powerblock";
    private const string SPRITE_POWERBLOCK_ON = "powerblock_on";
    private const string SPRITE_SHEET_TOOL = "Items/items_tool";

    protected override void InitDirectory()
    {
        Add("furnace", () => MachineFurnace.Furnace());
        Add("hydroponic", () => MachineHydroponic.Hydroponic());
        Add("plant_dna_manipulator", () => MachineDnaManipulator.DnaManipulator());
        Add("printer", () => MachinePrinter.Printer());
        Add("deal_maker", () => MachineDealMaker.DealMaker());
        Add("recharger", () => MachineRecharger.Recharger());
        Add(SPRITE_POWERBLOCK, () => CreatePowerBlock());
        Add("makeshift_reactor", () => ReactorHelper.CreateReactor());
        Add("security_alarm", () => MachineAlarm.Alarme());
        Add("storage_coordinator", () => MachineStorageCoordinator.StorageCoordinator());
        Add("mirage_projector", () => MachineProjector.Projector());
        Add("moisture_farm", () => MachineMoistureFarm.MoistureFarm());
        Add("water_purifier", () => MachinePurifier.WaterPurifier());

        Add("desequencer", () => MachineDesequencer.Desequencer());
        Add("bottle_printer", () => MachineBottlePrinter.BottlePrinter());
        Add("box_dispenser", () => MachineBoxDispenser.BoxDispenser());
        Add("heating_plate", () => MachineHeatingPlate.HeatingPlate());

        Add("blender", () => MachineBlender.Blender());
        Add("evaporator", () => MachineEvaporator.Evaporator());
        Add("chem_finisher", () => MachineChemFinisher.ChemFinisher());

        Add("cassette_player", () => MachineCassettePlayer.CassettePlayer());

        Add("vending_machine", () => VendingMachineHelper.VendingMachine());
        Add("vending_fountain", () => VendingFountainHelper.VendingFountain());
        Add("vending_machine_core", () => VendingMachineHelper.VendingMachineCore());
        Add("vending_fountain_core", () => VendingFountainHelper.VendingFountainCore());

        Add("test_gizmo", () => CreateTestGizmo());
        Add("wine_rack", () => MachineWineRack.AgeWell());
        Add("fridge", () => MachineFridge.Fridge());
    }

    private GameItem CreateTestGizmo()
    {
        // The window is handed to SetContentWindow first and filled with elements afterwards, so
        // the item holds the same window object that the following lines populate.
        var window = new PixelWindow(true, null, WindowStyle.Classic);
        var gameItem = Empty()
            .SetName("Test Gizmo")
            .SetContentWindow(window)
            .SetSpriteAndShape("Items/items_module", "core");

        // Grids nest: horiz is placed at position 0,2 of vert, while the button and indicators are
        // attached to vert in order with their size arguments.
        var vert = new GridPixelElement(3, 3, true);
        window.Attach(vert);

        var horiz = new GridPixelElement(2, 3, true);
        vert.AttachPos(horiz, 0, 2);

        var button0 = new PushButtonElement()
            .SetColor(IndicatorElement.IndicatorColor.Cyan);
        vert.Attach(button0, 100, 50);

        var ind0 = new IndicatorElement()
            .SetColor(IndicatorElement.IndicatorColor.Red)
            .Light();
        vert.Attach(ind0, 30);

        var ind1 = new IndicatorElement();
        vert.Attach(ind1, 30);
        // One press toggles the cyan button and both indicators together; since ind0 starts lit
        // and ind1 starts dark, the two indicators always show opposite states.
        button0.onDown = () =>
        {
            button0.ToggleLight();
            ind0.ToggleLight();
            ind1.ToggleLight();
        };

        var buttonSelect0 = new PushButtonElement()
            .SetToggle(true)
            .SetColor(IndicatorElement.IndicatorColor.Red);
        var buttonSelect1 = new PushButtonElement()
            .SetToggle(true)
            .SetColor(IndicatorElement.IndicatorColor.Yellow);
        var buttonSelect2 = new PushButtonElement()
            .SetToggle(true)
            .SetColor(IndicatorElement.IndicatorColor.Green);
        // The three toggle buttons behave as a single choice: the pressed one locks and lights,
        // the other two are reset, unlocked and darkened, so at most one stays selected.
        buttonSelect0.onDown = () =>
        {
            buttonSelect0.Lock().Light();
            buttonSelect1.Reset().Unlock().Dark();
            buttonSelect2.Reset().Unlock().Dark();
        };
        buttonSelect1.onDown = () =>
        {
            buttonSelect0.Reset().Unlock().Dark();
            buttonSelect1.Lock().Light();
            buttonSelect2.Reset().Unlock().Dark();
        };
        buttonSelect2.onDown = () =>
        {
            buttonSelect0.Reset().Unlock().Dark();
            buttonSelect1.Reset().Unlock().Dark();
            buttonSelect2.Lock().Light();
        };
        // Called only after all three onDown handlers are assigned, making the red choice the
        // starting selection.
        buttonSelect0.Activate();

        var tag0 = new TagElement(-1, true)
            .SetText("Choice ( 10g)", 10000, RenderHandler.ColorPalette.VeryLightRed);
        var tag1 = new TagElement(-1, true)
            .SetText("Choice (200g)", 10000, RenderHandler.ColorPalette.VeryLightRed);
        var tag2 = new TagElement(-1, true)
            .SetText("Choice (360g)", 10000, RenderHandler.ColorPalette.VeryLightRed);

        // Attach order alternates button then tag, so each price tag sits next to the button it
        // labels.
        horiz.Attach(buttonSelect0);
        horiz.Attach(tag0);
        horiz.Attach(buttonSelect1);
        horiz.Attach(tag1);
        horiz.Attach(buttonSelect2);
        horiz.Attach(tag2);

        return gameItem;
    }

    private GameItem CreatePowerBlock()
    {
        GameItem gameItem = Empty()
            .SetName(LocHelper.GetLocalizedItem("item_powerblock_name"))
            .SetSpriteAndShape(SPRITE_SHEET_TOOL, SPRITE_POWERBLOCK);
        gameItem.EnableTag("IMPORTANT_TAG", false);
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_powerblock_flavor");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_powerblock_desc");
        gameItem.unitValue = 200L;
        AudioHelper.InitSmallMachine(gameItem);
        gameItem.SetGameItemType("MACHINE");
        // The callback captures gameItem to swap the block's own sprite, while slotItem supplies
        // the neighbours; when power is off it shows the unlit sprite and charges nothing.
        gameItem.onCycleEndEarlySlotItemFunc = (GameItem slotItem, GameInventory gameInventory, SlotMarker _) =>
        {
            if (!PlayerStore.Instance.isPowerOn)
            {
                gameItem.SetSprite(SPRITE_SHEET_TOOL, SPRITE_POWERBLOCK);
                return;
            }

            gameItem.SetSprite(SPRITE_SHEET_TOOL, SPRITE_POWERBLOCK_ON);
            // Each matching neighbour gets 2 units per cycle, or 4 once commercial power is
            // unlocked; for example three adjacent batteries receive 4 each, 12 in total.
            int amount = 2;
            if (NetworkUpgrade.IsCommercialPowerUnlocked())
            {
                amount = 4;
            }
            foreach (var item in slotItem.FindAdjacentType<GameItem>())
            {
                // The power source tag is checked first, so an item carrying both tags is only
                // charged as a battery; neighbours with neither tag are skipped.
                if (item.IsTag("power_source_item"))
                {
                    PowerHelper.ChargeBattery(item, amount, false);
                }
                else if (item.IsTag("MACHINE_RECHARGABLE_TAG"))
                {
                    MachineHelper.RechargeMachineBattery(item, amount, false);
                }
            }
        };

        return gameItem;
    }
}
