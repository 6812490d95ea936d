/*
 * Builds the age-well machine: a window with power, module, wine and manual panels, wired so that
 * each cycle end ages every agable wine in the grid. The number of days of ageing follows the
 * machine's quality bonus, and ageing happens only if cycle power can be drawn. The wine grid
 * accepts only owned, agable wine, and adding or removing wine revalidates the machine. A
 * sprite-modifier callback draws one bottle per stored wine at fixed offsets, up to six.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MachineWineRack
{
    /// <summary>
    /// Six pixel offsets in two columns and three rows; wine beyond the sixth item is not drawn.
    /// </summary>
    static readonly Vector2[] WINE_RACK_BOTTLE_OFFSET = new Vector2[] {
        new Vector2(15, -19), new Vector2(27, -19),
        new Vector2(15, -27), new Vector2(27, -27),
        new Vector2(15, -36), new Vector2(27, -36) };

    public const int AGE_WELL_BASE_DAYS = 1;
    /// <summary>
    /// Every full 125 points of quality bonus add one day of ageing per cycle.
    /// </summary>
    public const int AGE_WELL_QUALITY_PER_EXTRA_DAY = 125;

    public static GameItem AgeWell()
    {
        // The tuple order here must match the order returned by CreateMachineInventoryWindow.
        var (window, itemInventoryBattery, itemInventoryModule, wineSlot, itemInventoryManual) = CreateMachineInventoryWindow();

        MachineHelper.SetupManualSlot(itemInventoryManual);
        SetupWineSlot(wineSlot);

        GameItem machine = ItemDirectory.CreateEmptyItem().SetContentWindow(window).SetSpriteAndShape("Items/items_winemaking", "wine_rack");
        machine.name = LocHelper.GetLocalizedItem("item_age_well_name");
        machine.shortDescription = LocHelper.GetLocalizedItem("item_age_well_desc");
        machine.unitValue = 350;
        machine.SetGameItemType("MACHINE");
        machine.EnableTag("CONTAINER_TAG", false);
        machine.EnableTag("STANDARD_MACHINE_TAG", false);

        AudioHelper.InitMetalMachine(machine);

        MachineHelper.SetupBatterySlot(itemInventoryBattery, machine);

        machine.ModifyTag("MACHINE_EFFICIENCY_RATIO_INT", (state) => state.Enable().SetInt(2), false);
        machine.ModifyTag("MACHINE_PERFORMANCE_RATIO_INT", (state) => state.Enable().SetInt(2), false);
        machine.EnableTag("MACHINE_PERFORMANCE_REDUCES_POWER_TAG", false);

        MachineryHelper.InitMachinery(machine, 24, false);

        MachineHelper.SetupModuleBay(itemInventoryModule, machine, () => machine.Validate(), null);

        // Adding or removing wine revalidates the machine.
        wineSlot.onSlotAddItemLateFunc = (_, _, _) => machine.Validate();
        wineSlot.onSlotRemoveItemLateFunc = (_, _, _) => machine.Validate();

        machine.onCycleEndSlotItemFunc = (item, parentInventory, slot) =>
        {
            // Agable wine is gathered before power is drawn, so a rack that is empty or holds only
            // non-agable items uses no power.
            List<GameItem> wineList = GraphUtils.FindAllChildrenType<GameItem>(wineSlot, (w) => CanAgeWine(w));
            if (wineList.Count == 0)
            {
                return;
            }

            // If cycle power cannot be drawn, nothing ages and the machine is not marked as
            // actioned.
            if (!MachineHelper.TryDrawCyclePower(machine, itemInventoryBattery))
            {
                return;
            }

            int days = GetAgingDays(machine);
            foreach (GameItem wine in wineList)
            {
                // OnAgeWine runs once per day for each wine, so 3 wines over 2 days make 6 calls.
                for (int i = 0; i < days; i++)
                {
                    WineHelper.OnAgeWine(wine);
                }
            }

            // The machine is marked as actioned only after a powered cycle has aged at least one
            // wine.
            MachineHelper.OnMachineActioned(machine, itemInventoryModule);
        };

        machine.getItemSpriteModifierForItemFunc = (rack) =>
        {
            List<ItemSpriteModifier> modifierList = new List<ItemSpriteModifier>();
            int index = 0;
            foreach (GameItem wine in wineSlot.childItems)
            {
                // Stops once every bottle offset has been used.
                if (index >= WINE_RACK_BOTTLE_OFFSET.Length)
                {
                    break;
                }
                modifierList.Add(new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/items_winemaking", "wine_bottom"), WINE_RACK_BOTTLE_OFFSET[index], 0, false));
                index++;
            }
            return modifierList;
        };

        return machine;
    }

    public static int GetAgingDays(GameItem machine)
    {
        int qualityBonus = MachineryHelper.GetCurrentQualityBonus(machine);
        // A negative bonus counts as zero, and integer division drops partial steps. A bonus of
        // 300 gives 1 + 2 = 3 days, while 124 gives only the base 1 day.
        return AGE_WELL_BASE_DAYS + System.Math.Max(0, qualityBonus) / AGE_WELL_QUALITY_PER_EXTRA_DAY;
    }

    public static bool CanAgeWine(GameItem wine)
    {
        if (wine == null)
        {
            return false;
        }
        // To be agable, wine must be a wine container, must not be counterfeit, and must have its
        // container-state tag equal to 2.
        if (!wine.IsTag("WINE_CONTAINER_TAG"))
        {
            return false;
        }
        if (wine.IsTag("WINE_COUNTERFEIT_TAG"))
        {
            return false;
        }
        return wine.GetTagReadonly("WINE_CONTAINER_STATE").GetInt() == 2;
    }

    static void SetupWineSlot(GameGridInventory wineSlot)
    {
        // An item must be owned and agable to enter the wine grid.
        wineSlot.mayInventoryAddItemFunc = (item, _) => GeneralHelper.IsItemOwned(item) && CanAgeWine(item);
    }

    public static (PixelWindow, GameSlotInventory, GameGridInventory, GameGridInventory, GameSlotInventory) CreateMachineInventoryWindow(bool isDraggable = true, bool isCentered = true, int minWidth = 20)
    {
        var itemInventoryPower = new GameSlotInventory();
        var itemInventoryModule = new GameGridInventory("10000010001000001110000010001000001", 7);
        var itemInventoryWine = new GameGridInventory(6, 4);
        var itemInventoryManual = new GameSlotInventory();

        var window = MachineHelper.CreateMachineryWindow(isDraggable, new MachineryPanel[]
        {
            MachineHelper.PowerPanel(itemInventoryPower),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_purifier_label_module"), itemInventoryModule, "module", true),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_evaporator_label_container"), itemInventoryWine, "wine", true),
            MachineHelper.NotePanel(itemInventoryManual),
        });

        return (window, itemInventoryPower, itemInventoryModule, itemInventoryWine, itemInventoryManual);
    }

    public static GameItem CreateNote()
    {
        // Manual item built from this machine's localization keys.
        return MachineHelper.CreateManual("item_age_well_instruction_name", "item_age_well_instruction_flavor");
    }
}
