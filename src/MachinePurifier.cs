/*
 * Builds the water purifier machine item and runs its purification step. WaterPurifier wires the
 * window from CreateMachineInventoryWindow (power slot, module grid, water container slot, note
 * slot) to callbacks. At the end of each machine cycle it checks for a filled container and enough
 * power, calls PurifyContainer, and draws power only when something was removed. PurifyContainer
 * turns the container's purity and the machine's performance and quality bonuses into a removal
 * budget and a purity ceiling. RemoveLargestFirst spends that budget by turning contaminant volume
 * into water, and the amount removed is stored in a tag on the machine that CreateTooltip shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MachinePurifier
{
    /// <summary>
    /// Holds the microlitres removed in the machine's latest cycle; it is reset to 0 at every cycle
    /// end and read by CreateTooltip.
    /// </summary>
    public const string TOTAL_CONTAMINANT_REMOVED_TAG = "TOTAL_CONTAMINANT_REMOVED_TAG";

    /// <summary>
    /// The per-cycle removal budget is the container volume (capped at BUDGET_VOLUME_CAP_UL) times
    /// BUDGET_VOLUME_PERMILLE per thousand, plus BUDGET_FLAT_UL, then scaled by the dirt multiplier
    /// in PurifyContainer.
    /// </summary>
    public const int BUDGET_VOLUME_PERMILLE = 3;
    public const int BUDGET_FLAT_UL = 25000;
    public const int BUDGET_VOLUME_CAP_UL = 10_000_000;
    public const double REMOVAL_MULTIPLIER = 1.25;
    public const int BASE_MAX_PURITY = 9901;

    /// <summary>
    /// Purity in hundredths of a percent paired with a removal bonus; entries must stay in falling
    /// purity order because GetDirtBonus interpolates between neighbours.
    /// </summary>
    private static readonly (int Purity, double Bonus)[] DIRT_BONUS_CURVE = {
        (9800, 1), (9400, 2), (8850, 5), (8000, 10), (6250, 15), (3750, 20)
    };

    /// <summary>
    /// These identifiers get a large priority offset in RemoveLargestFirst, so they are drained
    /// after the other contaminants.
    /// </summary>
    private static readonly HashSet<string> REMOVED_LAST = new HashSet<string> {
        "mineral", "chemical_contaminant", "heavy_metal"
    };

    public static GameItem WaterPurifier()
    {
        // The tuple order must match what CreateMachineInventoryWindow returns: window, power,
        // module grid, container, note.
        var (b, powerInv, itemInventoryModule, bottleInv, note) = CreateMachineInventoryWindow();
        note.mayInventoryAddItemFunc = (item, inventory) => item.identifier.Equals("postit");
        note.SetBackgroundFadeSprite("Items/items_tool", "postit", 0.5f, 0.5f);

        // The container slot only accepts owned items tagged as liquid containers.
        bottleInv.mayInventoryAddItemFunc = (item, inventory) => GeneralHelper.IsItemOwned(item) && item.IsTag("LIQUID_CONTAINER_TAG");
        bottleInv.SetBackgroundFadeSprite("Items/water_container4", "xl", 0.5f, 0.5f);

        var machine = ItemDirectory.CreateEmptyItem()
            .SetContentWindow(b)
            .SetSpriteAndShape("Items/items_tool2", "purifier");
        machine.name = LocHelper.GetLocalizedItem("item_water_purifier_name");
        machine.flavorText = LocHelper.GetLocalizedItem("item_water_purifier_flavor");
        machine.shortDescription = LocHelper.GetLocalizedItem("item_water_purifier_desc");
        machine.unitValue = 250;

        MachineHelper.SetupBatterySlot(powerInv, machine);
        machine.EnableTag(ContainerHelper.CONTAINER_TAG, skipValidate: false);
        machine.EnableTag("manufacture");
        machine.EnableTag(MachineHelper.STANDARD_MACHINE_TAG);
        machine.SetGameItemType("MACHINE");
        MachineryHelper.InitMachinery(machine, 4);
        machine.ModifyTag(MachineHelper.MACHINE_QUALITY_RATIO_INT, state => { state.Enable().SetInt(2); });

        string[] allowsTags = { "MODULE_TYPE_UNIVERSAL" };
        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, allowsTags);
        // Adding or removing a module recomputes the module effects and then the power usage, so
        // the next cycle draws the updated amount.
        itemInventoryModule.onSlotAddItemEndFunc = (addedItem, parentInventory, slot) =>
        {
            ModuleEffectHelper.OnAddedModuleToGrid(addedItem, machine, itemInventoryModule.childItems);
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, machine);
                ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, machine);
            }

            MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);
        };

        itemInventoryModule.onSlotRemoveItemEndFunc = (addedItem, parentInventory, slot) =>
        {
            ModuleEffectHelper.OnRemovedModuleFromGrid(addedItem, machine, itemInventoryModule.childItems);
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, machine);
                ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, machine);
            }

            MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);
        };

        // The item passed here is treated as the machine. The tag is zeroed first, so a cycle that
        // stops early shows no removal in the tooltip.
        machine.onCycleEndSlotItemFunc = (item, parentInventory, slot) =>
        {
            item.ModifyTag(TOTAL_CONTAMINANT_REMOVED_TAG, state => { state.Enable().SetInt(0); });

            if (bottleInv.childItem == null || WaterHelper.IsEmpty(bottleInv.childItem))
                return;

            var machineUsePower = MachineryHelper.GetMachinePowerUsage(item);
            if (powerInv.childItem == null || !PowerHelper.CanDrawPowerSource(powerInv.childItem, machineUsePower))
                return;

            // Power is only checked before purifying and drawn afterwards, so a cycle that removes
            // nothing costs no power.
            var removedAmount = PurifyContainer(item, bottleInv.childItem);
            if (removedAmount <= 0)
                return;

            PowerHelper.DrawPowerSource(powerInv.childItem, machineUsePower);
            item.ModifyTag(TOTAL_CONTAMINANT_REMOVED_TAG, state => { state.Enable().SetInt(removedAmount); });

            MachineHelper.OnMachineActioned(machine, itemInventoryModule);
        };


        // The sprite switches to the filled variant while a container sits in the slot.
        bottleInv.onSlotAddItemEndFunc = (item, parentInventory, slot) => machine.SetSpriteAndShape("Items/items_tool2", "purifier_w");
        bottleInv.onSlotRemoveItemEndFunc = (item, parentInventory, slot) => machine.SetSpriteAndShape("Items/items_tool2", "purifier");
        
        return machine;
    }

    /*
     * Returns amount removed in ul.
     */
    public static int PurifyContainer(GameItem machine, GameItem waterContainer, bool ignoreBonus = false)
    {
        // Items without the liquid container tag are left untouched and report 0 removed.
        if (!waterContainer.IsTag(WaterHelper.LIQUID_CONTAINER_TAG))
            return 0;

        Debug.Log("Purifying water container");

        var effectiveness = MachineryHelper.GetCurrentPerformanceBonus(machine);
        var quality = MachineryHelper.GetCurrentQualityBonus(machine);
        var currentVolume = WaterHelper.GetTotalVolume(waterContainer);

        // With bonuses ignored, the cap falls to the quality-0 value of 9901 and only purity
        // drives the multiplier.
        if (ignoreBonus)
        {
            effectiveness = 0;
            quality = 0;
        }

        // Example: purity 9600 gives 1.5, effectiveness 0 adds nothing, and 1.5 × 1.25 = 1.875. A
        // negative effectiveness can push the sum below zero, so it is clamped and the budget
        // cannot go negative.
        var dirtBonus = GetDirtBonus(WaterHelper.GetWaterPurity(waterContainer));
        dirtBonus += effectiveness / 100.0;
        if (dirtBonus < 0)
            dirtBonus = 0;
        dirtBonus *= REMOVAL_MULTIPLIER;
        Debug.Log("Amount multiplier: " + dirtBonus);

        // Example: 1,000,000 ul gives 3000 + 25000 = 28000, and 28000 × 1.875 = 52500 ul. Volume
        // beyond 10,000,000 ul adds nothing to the budget.
        var budget = (long)((Math.Min(currentVolume, BUDGET_VOLUME_CAP_UL) * (long)BUDGET_VOLUME_PERMILLE / 1000
            + BUDGET_FLAT_UL) * dirtBonus);

        var removedAmount = RemoveLargestFirst(waterContainer, GetMaxPurityCap(quality), budget);
        WaterFeatureHelper.UpdateWaterFeature(waterContainer);

        return removedAmount;
    }

    public static (PixelWindow window, GameSlotInventory, GameInventory, GameSlotInventory, GameSlotInventory) CreateMachineInventoryWindow(bool isDraggable = true,
        bool isCentered = true, int minWidth = 5)
    {
        var noteInventory = new GameSlotInventory();
        var powerInventory = new GameSlotInventory();
        var itemInventoryModule = new GameGridInventory("10000010001000001110000010001000001", 7);
        var bottleInventory = new GameSlotInventory();

        var machineParts = new MachineryPanel[]
        {
            MachineHelper.PowerPanel(powerInventory),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_purifier_label_module"), itemInventoryModule, "module", true),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_purifier_label_container"), bottleInventory, "container", true),
            MachineHelper.NotePanel(noteInventory)
        };

        var window = MachineHelper.CreateMachineryWindow(isDraggable, machineParts);
        return (window, powerInventory, itemInventoryModule, bottleInventory, noteInventory);
    }

    public static GameItem CreateNote()
    {
        // Builds the instruction document; as a "postit" item it passes the note slot's filter.
        var note = DirectoryMaster.Item("postit");
        note.name = LocHelper.GetLocalizedItem("item_water_purifier_instruction_name");
        note.flavorText = LocHelper.GetLocalizedItem("item_water_purifier_instruction_flavor");
        note.shortDescription = LocHelper.GetLocalizedItem("item_water_purifier_instruction_short");
        note.SetGameItemType("DOCUMENT");
        note.EnableTag(GeneralHelper.IMPORTANT_TAG);
        note.unitValue = 0;

        return note;
    }

    /// <summary>
    /// Steps down at bonus quality 15, 25, 50, 75, 100 and 200. The result scales the 99 hundredths
    /// of impurity that GetMaxPurityCap leaves behind.
    /// </summary>
    public static double GetPurityMult(int bonusQuality)
    {
        if (bonusQuality >= 200)
            return 0.0;

        if (bonusQuality >= 100)
            return 0.1;

        if (bonusQuality >= 75)
            return 0.2;

        if (bonusQuality >= 50)
            return 0.35;

        if (bonusQuality >= 25)
            return 0.65;

        if (bonusQuality >= 15)
            return 0.85;

        return 1;
    }
    
    // repersents a bonus curve where lower quality purity will be better and cut higher quality purity quick
    // bonus goes from 1 to 20
    public static double GetDirtBonus(int purity)
    {
        // Purity at or above the first point gets the minimum bonus of 1.
        if (purity >= DIRT_BONUS_CURVE[0].Purity)
            return DIRT_BONUS_CURVE[0].Bonus;
        
        for (var i = 1; i < DIRT_BONUS_CURVE.Length; i++)
        {
            var (hi, hiBonus) = DIRT_BONUS_CURVE[i - 1];
            var (lo, loBonus) = DIRT_BONUS_CURVE[i];
            if (purity >= lo)
            {
                // Example: purity 9600 lies between 9800 and 9400, so t = 200 / 400 = 0.5 and the
                // bonus is 1 + 0.5 × (2 − 1) = 1.5.
                var t = (double)(hi - purity) / (hi - lo);
                return hiBonus + t * (loBonus - hiBonus);
            }
        }

        // Purity below 3750 gets the maximum bonus of 20.
        return DIRT_BONUS_CURVE[DIRT_BONUS_CURVE.Length - 1].Bonus;
    }

    /// <summary>
    /// Example: quality 0 gives 10000 − 99 = 9901, quality 50 gives 10000 − round(34.65) = 9965,
    /// and quality 200 gives 10000.
    /// </summary>
    public static int GetMaxPurityCap(int bonusQuality) =>
        10000 - (int)Math.Round(99.0 * GetPurityMult(bonusQuality));

    // Removes up to the given budget that is removed (in ul)
    // while not going above the max purity. Drains least-refined particles first.
    // Returns the amount actually removed in ul.
    private static int RemoveLargestFirst(GameItem container, int cap, long budget)
    {
        // An empty container or one with no water is left unchanged and returns 0.
        var volume = WaterHelper.GetTotalVolume(container);
        if (volume <= 0)
            return 0;

        var waterPart = Liquid.GetCurrentPartFromId("water");
        var water = container.GetTagReadonly(waterPart).GetInt();

        if (water <= 0)
            return 0;

        // Minimum volume up to the max purity (in ul).
        var mustNotRemove = (long)volume * (10000 - cap) / 10000;
        // The budget is capped by the contaminant volume above the impurity floor. Example: volume
        // 1,000,000 with cap 9901 keeps 9900; with 980,000 water that leaves 1,000,000 − 989,900 =
        // 10,100 ul.
        var removeBudget = Math.Min(budget, volume - (water + mustNotRemove));
        if (removeBudget <= 0)
            return 0;

        // Group by tiers.
        var groups = new SortedDictionary<int, List<Liquid>>();
        // Only removable, non-water liquids with a positive amount are grouped, which keeps every
        // group total above zero for the division below.
        foreach (var liquid in Liquid.Liquids)
        {
            if (liquid.identifier == "water")
                continue;
            if (!liquid.canBeRemovedByPurifier)
                continue;
            if (container.GetTagReadonly(liquid.currentPart).GetInt() <= 0)
                continue;
            // SortedDictionary iterates keys in ascending order, so larger particles come first.
            // REMOVED_LAST liquids come after the rest unless particle sizes differ by a million
            // or more.
            var priority = (REMOVED_LAST.Contains(liquid.identifier) ? 1_000_000 : 0) - liquid.particleSize;
            if (!groups.TryGetValue(priority, out var list))
            {
                list = new List<Liquid>();
                groups[priority] = list;
            }
            list.Add(liquid);
        }

        long removed = 0;
        foreach (var group in groups.Values)
        {
            if (removeBudget <= 0)
                break;

            // Divide up combined budget left of group.
            long groupAmount = 0;
            foreach (var liquid in group)
                groupAmount += container.GetTagReadonly(liquid.currentPart).GetInt();
            
            // A group is shared proportionally, and later groups only get what is left of the
            // budget.
            var becomesRemoved = Math.Min(groupAmount, removeBudget);
            long newlyRemoved = 0;
            // Evenly distribute the removed stuffy stuff amongst this group.
            for (var i = 0; i < group.Count; i++)
            {
                var part = group[i].currentPart;
                var current = container.GetTagReadonly(part).GetInt();
                // Example: amounts 3000 and 1000 with 2000 to remove; the first takes 3000 × 2000
                // / 4000 = 1500 and the last takes the remaining 500, which absorbs integer
                // rounding. Each take is clamped to what the part holds.
                var take = i == group.Count - 1
                    ? becomesRemoved - newlyRemoved
                    : current * becomesRemoved / groupAmount;
                take = Math.Min(take, current);
                newlyRemoved += take;

                var left = current - (int)take;
                container.ModifyTag(part, state => { state.Enable().SetInt(left); });
            }
            removed += newlyRemoved;
            removeBudget -= newlyRemoved;
        }

        // Removed contaminant is added to water rather than deleted, so the total volume stays the
        // same and the purity rises toward the cap.
        container.ModifyTag(waterPart, state => { state.Enable().SetInt(water + (int)removed); });
        return (int)removed;
    }

    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        // Only shown for the purifier item while it is not broken.
        if (item.identifier.Equals("water_purifier") && !item.IsTag(MachineBrokenHelper.BROKEN_MACHINE_TAG))
        {
            var pureAcc = item.GetTagReadonly(TOTAL_CONTAMINANT_REMOVED_TAG).GetInt();
            if (pureAcc != 0)
            {
                // Microlitres are shown as millilitres; for example, 10100 is shown as "10.1".
                var pureAccDisplay = pureAcc / 1000f;
                builder.AddLine(
                    LocHelper.GetLocalizedMechanic("mech_purifier_tooltip_removed", pureAccDisplay.ToString("0.#")),
                    ignoreEmpty: true,
                    color: RenderHandler.ColorPalette.LightGreen);
            }

            // The cap is in hundredths of a percent; for example, 9901 is shown as "99.01".
            var maxQualityPlease = GetMaxPurityCap(MachineryHelper.GetCurrentQualityBonus(item)) / 100.0;
            var maxQualityDisplay = maxQualityPlease.ToString("0.##");
            builder.AddLine(
                LocHelper.GetLocalizedMechanicOrDefault("mech_purifier_tooltip_max_purity", "Max Purity: {0}%",
                    maxQualityDisplay),
                ignoreEmpty: true,
                color: RenderHandler.ColorPalette.LightCyan);
        }
    }
}
