/*
 * Builds a battery-powered machine item that, when activated while a customer is present, spends
 * power and records a bargain-chance bonus for that customer on the PlayerStore singleton.
 * DealMaker wires the window from CreateMachineInventoryWindow to the item. Adding or removing a
 * module recomputes power use through UpdatePowerUse. Both the control button and slot activation
 * go through TryActivate, which repeats the CanActivate checks before drawing power. State shared
 * with the rest of the game lives in two PlayerStore fields and in tags on the machine item, which
 * CreateTooltip reads back.
 */
using Febucci.Attributes;
using System;

public class MachineDealMaker
{
    /// <summary>
    /// Base draw handed to InitMachinery; UpdatePowerUse later derives the actual draw from the
    /// base tag stored on the machine.
    /// </summary>
    private const int BASE_POWER_USE = 25;
    /// <summary>
    /// Flat percentage added to the bargain chance before module quality adjusts it.
    /// </summary>
    private const int BASE_CHANCE_INCREASE = 10;

    public static GameItem DealMaker()
    {
        // The fifth element is the note slot created by CreateMachineInventoryWindow; here it is
        // limited to postit items.
        var (window, powerInv, moduleGrid, moduleControl, tagInventory) = CreateMachineInventoryWindow(true, true, 20);
        tagInventory.mayInventoryAddItemFunc = (GameItem item, GameInventory _) =>
        {
            // Only accept postit.
            if (item.identifier.Equals("postit"))
                return true;

            return false;
        };
        tagInventory.SetBackgroundFadeSprite("Items/items_tool", "postit");

        GameItem machine = ItemDirectory.CreateEmptyItem().SetContentWindow(window).SetSpriteAndShape("Items/items_tool", "dealmaker");
        machine.name = "Deal Maker";
        machine.flavorText = "Handheld customer-analysis unit. Scans posture, speech, and spending tells to generate a real-time negotiation script. ";
        machine.shortDescription = "Activate while a customer is present for a better chance at a successful bargain.";
        // The quality ratio tag starts at the same value as the flat bonus.
        machine.ModifyTag("MACHINE_QUALITY_RATIO_INT", state => { state.Enable().SetInt(BASE_CHANCE_INCREASE); });
        machine.unitValue = 400;

        MachineHelper.SetupBatterySlot(powerInv, machine);

        machine.EnableTag("STANDARD_MACHINE_TAG");
        machine.SetGameItemType("MACHINE");
        MachineryHelper.InitMachinery(machine, BASE_POWER_USE);

        string[] moduleTag = {"MODULE_TYPE_UNIVERSAL"};
        ContainerHelper.AllowOnlyTaggedItemsOr(moduleGrid, moduleTag);
        // Module effects are applied before UpdatePowerUse so that the bonus-total tags it reads
        // already include the change.
        moduleGrid.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) =>
        {
            ModuleEffectHelper.OnAddedModuleToGrid(addedItem, machine, moduleGrid.childItems);
            if (addedItem.IsTag("MODULE_TAG"))
                ModuleHelper.ComputeModuleEffect(moduleGrid, addedItem, machine);
            UpdatePowerUse(machine);
        };
        moduleGrid.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) =>
        {
            ModuleEffectHelper.OnRemovedModuleFromGrid(addedItem, machine, moduleGrid.childItems);
            if (addedItem.IsTag("MODULE_TAG"))
                ModuleHelper.ComputeModuleEffect(moduleGrid, addedItem, machine);
            UpdatePowerUse(machine);
        };

        // The button closure passes the machine built here, while slot activation passes whatever
        // item is activated.
        moduleControl.SetCallback(() =>
        {
            TryActivate(machine, powerInv);
        });

        // Slot activation is offered only for owned items; whether it can actually fire is left to
        // CanActivate.
        machine.mayActivateSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) =>
        {
            return GeneralHelper.IsItemOwned(item);
        };
        machine.canActivateSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) =>
        {
            return CanActivate(item, powerInv);
        };
        machine.onActivateSlotItemFunc = (GameItem item, GameInventory _, SlotMarker _) =>
        {
            TryActivate(item, powerInv);
        };

        return machine;
    }

    /// <summary>
    /// Returns false when the store singleton is missing, no customer is present, the current
    /// customer was already boosted, or the battery slot is empty or cannot supply the current
    /// power usage. The null check comes first so the later Instance accesses cannot throw.
    /// </summary>
    public static bool CanActivate(GameItem machine, GameSlotInventory powerInv)
    {
        if (PlayerStore.Instance == null || !PlayerStore.Instance.IsClientPresent())
            return false;
        if (PlayerStore.Instance.dealMakerActivatedThisCustomer)
            return false;

        int cost = MachineryHelper.GetMachinePowerUsage(machine);
        return powerInv.childItem != null && PowerHelper.CanDrawPowerSource(powerInv.childItem, cost);
    }

    /// <summary>
    /// Setting dealMakerActivatedThisCustomer makes later CanActivate calls fail for the same
    /// customer, so the bonus is stored and the power drawn once per customer.
    /// </summary>
    public static void TryActivate(GameItem machine, GameSlotInventory powerInv)
    {
        if (!CanActivate(machine, powerInv))
            return;
        int cost = MachineryHelper.GetMachinePowerUsage(machine);
        PowerHelper.DrawPowerSource(powerInv.childItem, cost);
        PlayerStore.Instance.dealMakerBargainBonus = GetChanceIncrease(machine);
        PlayerStore.Instance.dealMakerActivatedThisCustomer = true;
        AudioManager.Instance.Play2("module_insert");
    }

    /// <summary>
    /// Subtracts the summed power and performance percentages from the base draw using integer
    /// math. For example, base 25 with 20% and 10% gives 25 - 750/100 = 25 - 7 = 18. Totals of 100%
    /// or more clamp to 1, and negative totals raise the draw.
    /// </summary>
    public static void UpdatePowerUse(GameItem machine)
    {
        int basePowerUsage = machine.GetTagReadonly("MACHINERY_DRAWN_POWER_BASE").GetInt();
        int powerBonusPercentage = machine.GetTagReadonly("TOTAL_PERCENTAGE_POWER_BONUS_INT").GetInt();
        int basicModuleEffect = machine.GetTagReadonly("TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT").GetInt();
        int powerReducePercentage = powerBonusPercentage + basicModuleEffect;
        int newPowerUse = basePowerUsage - (basePowerUsage * powerReducePercentage / 100);
        if (newPowerUse < 1)
            newPowerUse = 1;
        machine.ModifyTag("machinery_drawn_power", state => { state.SetInt(newPowerUse); });
    }

    /// <summary>
    /// Flat bonus plus the module-adjusted quality, floored at zero; with quality -15 the result is
    /// -5, which becomes 0.
    /// </summary>
    public static int GetChanceIncrease(GameItem machine)
    {
        int increase = BASE_CHANCE_INCREASE + ModuleHelper.GetAjustedQuality(machine);
        if (increase < 0) increase = 0;
        return increase;
    }

    /// <summary>
    /// Lays out power, module, control and note panels and returns their inventories in the order
    /// DealMaker destructures them.
    /// </summary>
    public static (PixelWindow, GameSlotInventory, GameGridInventory, MachineryButton, GameSlotInventory) CreateMachineInventoryWindow(bool isDraggable = true, bool isCentered = true, int minWidth = 20)
    {
        var powerInv = new GameSlotInventory();
        var moduleGrid = new GameGridInventory("10000010001000001110000010001000001", 7);
        var machineryButton = new MachineryButton("Activate", null, -1, -1);
        var infoInv = new GameSlotInventory();
        var window = MachineHelper.CreateMachineryWindow(isDraggable, new MachineryPanel[] {
            MachineHelper.PowerPanel(powerInv),
            MachineHelper.Panel("Modules", moduleGrid, "module"),
            MachineHelper.Panel("Control", machineryButton, "control"),
            MachineHelper.NotePanel(infoInv),
        });
        return (window, powerInv, moduleGrid, machineryButton, infoInv);
    }

    /// <summary>
    /// Acts only on items whose identifier is "deal_maker". It writes one status line for no
    /// customer, already boosted (showing the stored bonus) or ready, then the bonus this machine
    /// would grant now, computed live from GetChanceIncrease.
    /// </summary>
    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.identifier.Equals("deal_maker"))
        {
            if (PlayerStore.Instance == null || !PlayerStore.Instance.IsClientPresent())
                builder.AddLine("No customer present.", true, RenderHandler.ColorPalette.LightOrange);
            else if (PlayerStore.Instance.dealMakerActivatedThisCustomer)
                builder.AddLine("Customer already under effect (+" + PlayerStore.Instance.dealMakerBargainBonus.ToString() + "%).", true, RenderHandler.ColorPalette.LightGreen);
            else
                builder.AddLine("Ready: activate to boost this customer's bargain odds.", true, RenderHandler.ColorPalette.LightCyan);
            builder.AddLine("Bargain success chance when activated: +" + GetChanceIncrease(item).ToString() + "%", true, RenderHandler.ColorPalette.LightCyan);
        }
    }

    public static GameItem CreateNote()
    {
        // Starts from the generic postit item and overrides its text so it fits the note slot's
        // postit-only rule.
        GameItem note = DirectoryMaster.Item("postit");
        note.name = "Deal Maker Manual";
        note.flavorText = "[Module Impact]: \n" +
            "  Efficiency: Power Consumption\n" +
            "  Performance: Power Consumption\n" +
            "  Quality (0.1 Ratio): Bargain Success Chance\n" +
            "Activate while a customer is present for a better chance at a successful bargain.";
        note.SetGameItemType("DOCUMENT");
        note.EnableTag("IMPORTANT_TAG");
        note.unitValue = 0;
        return note;
    }
}
