/*
 * Tracks energy for power cells held inside power-source furniture, either on the ship or in the
 * non-ship area listed by the raid manager. Each cell keeps its charge, capacity and per-draw
 * bandwidth in integer tags; furniture is found by tag, and every item below it joins the pool of
 * sources. SimulatePower and HandlePower compare the bandwidth-capped output of the pool against
 * the drawn power of the powered-on machines, then flag machines as powered and, in HandlePower,
 * drain cells. Other helpers charge, draw from, value and describe single cells, build tooltips,
 * and wire battery swapping between inventories.
 */
using System;
using System.Collections.Generic;

public class PowerHelper
{

    // Shared
    // power source item
    public const string POWER_SOURCE_FURNITURE_TAG = "power_source_furniture";
    /// <summary>
    /// Tag every cell carries; the energy getters, value and tooltip methods return 0 or write
    /// nothing for items without it.
    /// </summary>
    public const string POWER_SOURCE_ITEM_TAG = "power_source_item";
    /// <summary>
    /// Per-cell cap on how much energy one draw can take; GetAvailableEnergyFromItem and the
    /// removal methods clamp to it.
    /// </summary>
    public const string POWER_SOURCE_ITEM_BANDWIDTH = "power_source_item_bandwidth";
    public const string POWER_SOURCE_ITEM_ENERGY = "power_source_item_energy";
    /// <summary>
    /// Capacity tag that ChargeBattery clamps charge to and that the sprite and tooltip percentages
    /// divide by.
    /// </summary>
    public const string POWER_SOURCE_ITEM_MAX_ENERGY = "power_source_item_max_energy";
    public const string POWER_ANALYSER_TAG = "power_analyser";
    public const string POWER_UNIT = "kW";
    public const string ENERGY_UNIT = "kJ";

    //Breeder
    public const int BREEDER_RECHARGE_RATE = 4;
    /// <summary>
    /// Tag that InitRecharge enables next to the recharge rate.
    /// </summary>
    public const string BREEDER_POWER_SOURCE_ITEM_TAG = "BREEDER_POWER_SOURCE_ITEM_TAG";
    /// <summary>
    /// Rate that ChargeBattery(GameItem) adds on each call; whether this tag is enabled also
    /// decides if that overload charges at all.
    /// </summary>
    public const string POWER_SOURCE_ITEM_RECHARGE = "power_source_item_recharge";

    //Disposable
    public const string POWER_SOURCE_ITEM_DISPOSABLE_TAG = "POWER_SOURCE_ITEM_DISPOSABLE_TAG";

    //Payable
    public const string POWER_SOURCE_ITEM_VALUE_PERCENT_INT = "POWER_SOURCE_ITEM_VALUE_PERCENT_INT";

    // Simulation
    // Simulate if there is enough power to power all generator
    public static void SimulatePower(bool isFromShip = true)
    {
        // Preview only: results go to WILL_MACHINERY_RECEIVED_POWER rather than the tag
        // HandlePower sets, and no cell energy changes. Available power is the sum of each cell's
        // bandwidth-capped output, so a full 100 kJ cell with bandwidth 10 counts as 10.
        int availablePower = CheckAvailablePower(isFromShip);
        int powerUsage = CheckCurrentPowerUsage(isFromShip);
        var allPowerMachinery = MachineryHelper.GetAllPoweredOnMachinery(isFromShip);
        // When supply covers total demand every machine is flagged true; otherwise machines are
        // served greedily in list order. Example: 15 available and machines drawing 10, 8 and 4
        // give true, false (8 > 5) and true (4 ≤ 5), leaving 1.
        if (availablePower >= powerUsage)
        {
            foreach(GameItem machinery in allPowerMachinery)
            {
                machinery.ModifyTag("WILL_MACHINERY_RECEIVED_POWER", state => { state.Enable().SetBool(true); });
            }
        }
        else
        {
            foreach (GameItem machinery in allPowerMachinery)
            {
                availablePower = TryToPowerMachinerySimulation(machinery, availablePower);
            }
        }
    }
    // Handle power during combat
    public static void HandlePower(bool isFromShip = true)

    {
        // Supply and demand are read before ChargeAllRechargable runs, so this turn's recharge
        // does not count toward the supply used to decide which branch is taken.
        var powerSources = GetAllPowerSourceItem(GetAllPowerSourceFourniture(isFromShip));
        var allPowerMachinery = MachineryHelper.GetAllPoweredOnMachinery(isFromShip);
        int availablePower = CheckAvailablePower(isFromShip);
        int powerUsage = CheckCurrentPowerUsage(isFromShip);
        // Recharge is applied before the drains below, so they act on the topped-up charge.
        ChargeAllRechargable(powerSources);
        if(availablePower >= powerUsage)
        {
            foreach (GameItem machinery in allPowerMachinery)
            {
                // Enough supply: every powered-on machine is flagged as receiving power before any
                // energy is taken.
                machinery.ModifyTag("machinery_received_power", state => { state.Enable().SetBool(true); });
            }
            // Usage is paid from cells in list order; each call takes at most min(bandwidth,
            // charge, remaining usage) and the rest passes to the next cell. Example: usage 12 and
            // cells with bandwidth 5 and plenty of charge give 5, 5, then 2, after which later
            // cells give 0.
            foreach (GameItem source in powerSources)
            {
                int taken = TryRemoveEnergy(source, powerUsage, true);
                int depleted = taken;
                powerUsage -= depleted;
            }
        }
        else
        {
            // Short of supply, every cell loses its full bandwidth-capped amount whether or not
            // that power ends up used, and then machines are served greedily as in SimulatePower.
            foreach (GameItem source in powerSources)
            {
                RemoveMaxEnergy(source);
            }
            foreach (GameItem machinery in allPowerMachinery)
            {
                // Only machines that fit the remaining budget are written here; one that doesn't
                // fit keeps whatever machinery_received_power value it already had.
                availablePower = TryToPowerMachinery(machinery, availablePower);
            }
        }
    }
    /// <summary>
    /// Returns the budget left after this machine: unchanged when its drawn power exceeds the
    /// budget, otherwise reduced by that draw. Example: budget 7 with a draw of 5 returns 2, and
    /// with a draw of 9 returns 7.
    /// </summary>
    public static int TryToPowerMachinery(GameItem machinery, int availableEnergy)
    {
        int machineryDrawn = machinery.GetTagReadonly("machinery_drawn_power").GetInt();
        if (machinery.GetTagReadonly("machinery_drawn_power").GetInt() <= availableEnergy)
        {
            machinery.ModifyTag("machinery_received_power", state => { state.Enable().SetBool(true); });
            return availableEnergy - machineryDrawn;
        }
        return availableEnergy;
    }
    /// <summary>
    /// Same greedy step as TryToPowerMachinery, but it writes the preview tag and also sets it
    /// false on a shortfall, so a machine that no longer fits shows false.
    /// </summary>
    public static int TryToPowerMachinerySimulation(GameItem machinery, int availableEnergy)
    {
        int machineryDrawn = machinery.GetTagReadonly("machinery_drawn_power").GetInt();
        if (machinery.GetTagReadonly("machinery_drawn_power").GetInt() <= availableEnergy)
        {
            machinery.ModifyTag("WILL_MACHINERY_RECEIVED_POWER", state => { state.Enable().SetBool(true); });
            return availableEnergy - machineryDrawn;
        }
        machinery.ModifyTag("WILL_MACHINERY_RECEIVED_POWER", state => { state.Enable().SetBool(false); });
        return availableEnergy;
    }

    // Handle Energy removal from GameItem
    public static void RemoveMaxEnergy(GameItem powerSourceItem)
    {
        // Takes min(charge, bandwidth) from the cell without looking at demand. Example: charge 3
        // with bandwidth 5 removes 3 and leaves 0; charge 20 removes 5 and leaves 15.
        int availableEnergy = powerSourceItem.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
        int powerBandwidth = powerSourceItem.GetTagReadonly(POWER_SOURCE_ITEM_BANDWIDTH).GetInt();
        
        int bottleNeck = powerBandwidth;
        // energy is less than bandwidth remove all energy
        if(availableEnergy < powerBandwidth)
        {
            bottleNeck = availableEnergy;
        }

        powerSourceItem.ModifyTag(POWER_SOURCE_ITEM_ENERGY, state => { state.SetInt(availableEnergy - bottleNeck); });
    }

    /// <summary>
    /// Try removes energy from gameItem amount that is less the maximum bandwidth, which will return the amount removed
    /// </summary>
    /// <param name="powerSourceItem"></param>
    /// <param name="desiredEnergy"></param>
    /// <param name="useBandwidth"></param>
    /// <returns></returns>
    public static int TryRemoveEnergy(GameItem powerSourceItem, int desiredEnergy, bool useBandwidth = true)
    {
        int availableEnergy = powerSourceItem.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
        int powerBandwidth = powerSourceItem.GetTagReadonly(POWER_SOURCE_ITEM_BANDWIDTH).GetInt();
        int bottleNeck = 0;

        // With useBandwidth false the cap becomes the current charge, so only the charge limits
        // the draw.
        if(!useBandwidth)
        {
            powerBandwidth = availableEnergy;
        }

        // bottleNeck is min(charge, cap); it is what gets taken whenever the request can't be met
        // in full.
        if (availableEnergy < powerBandwidth)
        {
            bottleNeck = availableEnergy;
        }
        else
        {
            bottleNeck = powerBandwidth;
        }

        // power requirement is within bandwidth range
        if (desiredEnergy <= powerBandwidth && desiredEnergy <= availableEnergy)
        {
            // The request fits both cap and charge, so exactly desiredEnergy is removed and
            // returned. Example: charge 20, bandwidth 5 and request 3 return 3 and leave 17.
            powerSourceItem.ModifyTag(POWER_SOURCE_ITEM_ENERGY, state => { state.SetInt(availableEnergy - desiredEnergy); });
            return desiredEnergy;
        }
        // power requirement is less than item's energy but the item's bandwidth bottleneck it
        else
        {
            // Otherwise the cell gives up its bottleneck. Example: charge 20, bandwidth 5 and
            // request 8 return 5 and leave 15; with charge 2 it returns 2 and leaves 0. Callers
            // subtract the return from what they still need.
            powerSourceItem.ModifyTag(POWER_SOURCE_ITEM_ENERGY, state => { state.SetInt(availableEnergy - bottleNeck); });
            return bottleNeck;
        }
    }
    // Handle Energy Check and Value Across all powered source items
    public static int CheckAvailablePower(bool isFromShip = true)
    {
        // Per-turn deliverable power: each cell adds min(charge, bandwidth), so two 100 kJ cells
        // with bandwidth 10 give 20, not 200.
        var powerStorages = GetAllPowerSourceFourniture(isFromShip);
        var powerSources = GetAllPowerSourceItem(powerStorages);
        var totalEnergy = 0;

        foreach (GameItem powerSource in powerSources)
        {
            totalEnergy += GetAvailableEnergyFromItem(powerSource);
        }
        return totalEnergy;
    }
    public static int CheckAvailablePower(GameItem gameItem)
    {
        // Overload for one machine: reads the item in its first body slot and returns that cell's
        // full charge without the bandwidth cap. It returns 0 when the storage isn't a
        // GameSlotInventory or the slot is empty.
        var hasSlot = MachineHelper.GetBodyStorage(gameItem, 0) as GameSlotInventory;
        if (hasSlot != null)
        {
            if (hasSlot.childItem != null)
            {
                return GetAvailableEnergyFromItem(hasSlot.childItem, false);
            }
        }
        return 0;
    }
    public static int CheckAvailablePowerStored(bool isFromShip = true)
    {
        // Sums raw charge with no bandwidth cap; the analyser tooltip pairs it with
        // CheckAvailableMaxPower for its fill bar.
        var powerStorages = GetAllPowerSourceFourniture(isFromShip);
        var powerSources = GetAllPowerSourceItem(powerStorages);
        var totalEnergy = 0;

        foreach (GameItem powerSource in powerSources)
        {
            var energy = powerSource.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
            
            totalEnergy += energy;
        }
        return totalEnergy;
    }
    public static int CheckAvailableMaxPower(bool isFromShip = true)
    {
        // Sums each cell's capacity tag over the same pool that CheckAvailablePowerStored reads.
        var powerStorages = GetAllPowerSourceFourniture(isFromShip);
        var powerSources = GetAllPowerSourceItem(powerStorages);
        var totalEnergy = 0;

        foreach (GameItem powerSource in powerSources)
        {
            int maxEnergy = powerSource.GetTagReadonly(POWER_SOURCE_ITEM_MAX_ENERGY).GetInt();

            totalEnergy += maxEnergy;
        }
        return totalEnergy;
    }

    public static int CheckCurrentPowerUsage(bool isFromShip = true)
    {
        // Demand is the sum of machinery_drawn_power over the machines MachineryHelper lists as
        // powered on; SimulatePower and HandlePower compare it with CheckAvailablePower.
        var allPowerMachinery = MachineryHelper.GetAllPoweredOnMachinery(isFromShip);
        int usage = 0;
        foreach (GameItem machinery in allPowerMachinery)
        {
            usage += machinery.GetTagReadonly("machinery_drawn_power").GetInt();
        }
        return usage;
    }
    /// <summary>
    /// Inits the power source item, use when spawning energy type item. Starts fully charged
    /// </summary>
    /// <param name="item"></param>
    /// <param name="energy">set the value for the energy and the max energy</param>
    /// <param name="bandiwith">how much energy can be drawn at once</param>
    public static void InitPowerSourceItem(GameItem item, int energy = -1, int bandiwith = -1)
    {
        // Energy is written to both charge and maximum, so a new cell always starts full. A
        // negative energy or bandwidth keeps the item's current value, so re-initialising a loaded
        // item (OnLoad) neither recharges nor empties it.
        item.SetGameItemType("ENERGY_CELL");
        // Every getter in this class checks this tag before it reads a cell's energy tags.
        item.EnableTag(POWER_SOURCE_ITEM_TAG, false);
        item.ModifyTag(POWER_SOURCE_ITEM_ENERGY, state => { state.Enable(); if (energy >= 0) state.SetInt(energy); });
        item.ModifyTag(POWER_SOURCE_ITEM_MAX_ENERGY, state => { state.Enable(); if (energy >= 0) state.SetInt(energy); });
        item.ModifyTag(POWER_SOURCE_ITEM_BANDWIDTH, state => { state.Enable(); if (bandiwith >= 0) state.SetInt(bandiwith); });

        item.canUseOutsideCombat = true;
        //handle swap
        item.mayThisTargetItemFunc += MayBatterySwap;
        item.canThisTargetItemFunc += MayBatterySwap;
        item.onThisTargetItemFunc += SwapBatteries;
        AudioHelper.InitBattery(item);
    }
    private static bool MayBatterySwap(GameItem source, GameItem target)
    {
        // A swap is allowed only between two distinct power cells that would not stack together
        // and that sit in different, non-null parent inventories; the same check serves as both
        // the may-target and can-target predicate.
        if (source == null || target == null || (object)source == (object)target)
        {
            return false;
        }

        if (!source.IsTag(POWER_SOURCE_ITEM_TAG))
        {
            return false;
        }

        if (!target.IsTag(POWER_SOURCE_ITEM_TAG))
        {
            return false;
        }
        //we want to prevent stacking
        if (target.MayStack(source))
        {
            return false;
        }  

        if(source.parentInventory == null || target.parentInventory == null)
        {
            return false;
        }

        // if from same parent
        if((object)source.parentInventory == (object)target.parentInventory)
        {
            return false;
        }
        return true;
    }

    private static void SwapBatteries(GameItem source, GameItem target)
    {
        // The rule is checked again here, so a pair that fails it is left in place even when
        // SwapBatteries is called directly.
        if(MayBatterySwap(source, target))
        {
            GraphUtils.SwapItemsInPlace(source, target);
        }
    }
    public static bool IsPowerSourceFull(GameItem gameItem)
    {
        // Items without the cell tag count as not full; a cell whose charge is at or above its
        // capacity counts as full, and so does a 0/0 cell.
        if (gameItem.IsTag(POWER_SOURCE_ITEM_TAG))
        {
            var availableEnergy = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
            var maximumEnergy = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_MAX_ENERGY).GetInt();
            if (availableEnergy >= maximumEnergy)
            {
                return true;
            }
        }
        return false;
    }
    public static void SetPowerSourceAt(GameItem item, int energy)
    {
        // Sets the charge without clamping it to capacity, then refreshes the sprite.
        item.ModifyTag(POWER_SOURCE_ITEM_ENERGY, state => { state.Enable().SetInt(energy); });
        
        UpdateEnergyCreditSprite(item);
    }
    public static void UpdateEnergyCreditSprite(GameItem item)
    {
        var energy = item.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
        var maxEnergy = item.GetTagReadonly(POWER_SOURCE_ITEM_MAX_ENERGY).GetInt();
        // A zero or negative capacity leaves the sprite unchanged and keeps the division below
        // from running.
        if (maxEnergy <= 0)
        {
            return;
        }
        // The integer percentage rounds down: 89 of 100 gives 89 and the 70 band, and 9 of 1000
        // gives 0 and the empty sprite even though some charge remains.
        int percentage = (energy * 100) / maxEnergy;

        // Three cell identifiers map to their own sprite sets, with bands at 90, 70, 50, 30, 10
        // and 1 percent; any other identifier leaves the sprite unchanged.
        if (item.identifier.Equals("energy_credit"))
        {
            if (percentage >= 90)
                item.SetSpriteAndShape("Items/items_tool", "battery100");
            else if (percentage >= 70)
                item.SetSpriteAndShape("Items/items_tool", "battery80");
            else if (percentage >= 50)
                item.SetSpriteAndShape("Items/items_tool", "battery60");
            else if (percentage >= 30)
                item.SetSpriteAndShape("Items/items_tool", "battery40");
            else if (percentage >= 10)
                item.SetSpriteAndShape("Items/items_tool", "battery20");
            else if (percentage >= 1)
                item.SetSpriteAndShape("Items/items_tool", "battery10");
            else
                item.SetSpriteAndShape("Items/items_tool", "battery0");
        }
        if (item.identifier.Equals("energy_credit_ext"))
        {
            if (percentage >= 90)
                item.SetSpriteAndShape("Items/items_tool", "battery_ext100");
            else if (percentage >= 70)
                item.SetSpriteAndShape("Items/items_tool", "battery_ext80");
            else if (percentage >= 50)
                item.SetSpriteAndShape("Items/items_tool", "battery_ext60");
            else if (percentage >= 30)
                item.SetSpriteAndShape("Items/items_tool", "battery_ext40");
            else if (percentage >= 10)
                item.SetSpriteAndShape("Items/items_tool", "battery_ext20");
            else if (percentage >= 1)
                item.SetSpriteAndShape("Items/items_tool", "battery_ext10");
            else
                item.SetSpriteAndShape("Items/items_tool", "battery_ext0");
        }
        if (item.identifier.Equals("energy_credit_breeder"))
        {
            if (percentage >= 90)
                item.SetSpriteAndShape("Items/items_tool2", "sbattery100");
            else if (percentage >= 70)
                item.SetSpriteAndShape("Items/items_tool2", "sbattery80");
            else if (percentage >= 50)
                item.SetSpriteAndShape("Items/items_tool2", "sbattery60");
            else if (percentage >= 30)
                item.SetSpriteAndShape("Items/items_tool2", "sbattery40");
            else if (percentage >= 10)
                item.SetSpriteAndShape("Items/items_tool2", "sbattery20");
            else if (percentage >= 1)
                item.SetSpriteAndShape("Items/items_tool2", "sbattery10");
            else
                item.SetSpriteAndShape("Items/items_tool2", "sbattery0");
        }
    }
    /// <summary>
    /// Inits the power source fourniture, use when spawning furniture type item that hold power, the fourniture container. Whether thei's powergen, batteryholder or breeder
    /// </summary>
    /// <param name="item"></param>
    public static void InitPowerSourceFourniture(GameItem item)
    {
        // Only the tag is set; GetAllPowerSourceFourniture finds the container by it.
        item.EnableTag(POWER_SOURCE_FURNITURE_TAG, false);
    }
    // Handle Energy fourniture
    public static List<GameItem> GetAllPowerSourceFourniture(bool isFromShip = true)
    {
        List<GameItem> powerStorages;
        // The ship side scans every descendant item of the ship; otherwise the raid manager's
        // non-ship items are used.
        if (isFromShip)
        {
            powerStorages = GraphUtils.FindAllChildrenType<GameItem>(GameMaster.current.shipManager.ship);
        }
        else
        {
            powerStorages = GameMaster.current.raidManager.GetAllGameItemExcludeOnShip();
        }
        List<GameItem> result = new List<GameItem>();

        // Walking backward returns matches in reverse order of the source list, and that order
        // decides which cells HandlePower drains first.
        for (int i = (powerStorages.Count - 1); i >= 0; i--)
        {
            if (powerStorages[i].IsTag(POWER_SOURCE_FURNITURE_TAG))result.Add(powerStorages[i]);
        }

        return result;
    }
    // Handle Energy item in some furniture that have it
    public static List<GameItem> GetAllPowerSourceItem(List<GameItem> powerStorage)
    {
        List<GameItem> result = new List<GameItem>();
        for (int i = (powerStorage.Count - 1); i >= 0; i--)
        {
            // Every descendant GameItem of each container is added, not only tagged cells;
            // untagged ones add 0 to the bandwidth-capped sums.
            result.AddRange(GraphUtils.FindAllChildrenType<GameItem>(powerStorage[i]));
        }
        return result;
    }

    //Tooltip creator 
    public static void CreatePowerSourceFournitureTooltip(RichTextBuilder builder, GameItem item)
    {
        // Adds up charge and capacity over all descendants, while power adds bandwidth-capped
        // output only from children with non-zero charge. The block appears only when total charge
        // is positive, so an empty container shows no energy section.
        if (item.IsTag(POWER_SOURCE_FURNITURE_TAG))
        {
            var children = new List<GameItem>();
            children.AddRange(GraphUtils.FindAllChildrenType<GameItem>(item));
            var energy = 0;
            var energyMax = 0;
            var power = 0;
            foreach (var child in children)
            {
                energy += child.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
                energyMax += child.GetTagReadonly(POWER_SOURCE_ITEM_MAX_ENERGY).GetInt();
                var childPower = child.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
                if (childPower != 0)
                {
                    power += GetAvailableEnergyFromItem(child);
                }
            }
            if (energy > 0)
            {
                builder.AddLine(" ");
                builder.AddLine("Container Energy Data ", true, RenderHandler.ColorPalette.LightCyan);
                builder.AddLine("Total Power: " + power.ToString() + POWER_UNIT, true, RenderHandler.ColorPalette.LightBlue);
                builder.Add("Total Energy: ", RenderHandler.ColorPalette.LightCyan);
                // Fill ratio for a ten-segment bar; 30 of 120 kJ gives 0.25.
                builder.AddProgressBar((float)energy / (float)energyMax, 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan);
                builder.AddLine("(" + energy.ToString() + "/" + ((float)energyMax).ToString() + "kJ)", true, RenderHandler.ColorPalette.LightCyan);
            }
        }
    }
    public static void CreatePowerSourceItemTooltip(RichTextBuilder builder, GameItem item)
    {
        // The energy block needs a positive capacity; the recharge line appears for any non-zero
        // rate, and disposable cells get a warning line.
        if (item.IsTag(POWER_SOURCE_ITEM_TAG))
        {
            var energy = item.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
            var energyMax = item.GetTagReadonly(POWER_SOURCE_ITEM_MAX_ENERGY).GetInt();
            var bandwidth = item.GetTagReadonly(POWER_SOURCE_ITEM_BANDWIDTH).GetInt();
            var recharge = item.GetTagReadonly(POWER_SOURCE_ITEM_RECHARGE).GetInt();
            if (energyMax > 0)
            {
                builder.AddLine(" ");
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_power_energy_data"), true, RenderHandler.ColorPalette.Cyan);
                builder.Add(LocHelper.GetLocalizedMechanic("mech_power_energy_label"), RenderHandler.ColorPalette.LightCyan);
                builder.AddProgressBar((float)energy / (float)energyMax, 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan);
                builder.AddLine("(" + energy.ToString() + "/" + ((float)energyMax).ToString() + "kJ)", true, RenderHandler.ColorPalette.LightCyan);
            }
            if (recharge != 0)
            {
                builder.AddLine(LocHelper.GetLocalizedMechanic("mech_power_self_recharge", new object[] { recharge.ToString() + ENERGY_UNIT }), true, RenderHandler.ColorPalette.Purple);
            }
            if (IsDisposablePowerSource(item))
            {
                builder.AddLine("Disposable: cannot be recharged", true, RenderHandler.ColorPalette.LightOrange);
            }
        }
    }
    public static void CreatePowerAnalyserTooltip(RichTextBuilder builder, GameItem item)
    {
        if(item.IsTag(POWER_ANALYSER_TAG))
        {
            var isFromShip = false;
            // Figures come from the non-ship pool: stored and capacity totals feed the bar, and
            // the text lines show bandwidth-capped supply against machine demand.
            var totalEnergyMax = CheckAvailableMaxPower(isFromShip);
            var totalEnergy = CheckAvailablePowerStored(isFromShip);
            builder.AddLine(" ");
            if (isFromShip)
            {
                builder.AddLine("Shipwide Energy Data ", true, RenderHandler.ColorPalette.LightCyan);
            }
            else
            {
                builder.AddLine("Stationwide Energy Data ", true, RenderHandler.ColorPalette.LightCyan);
            }
            builder.AddLine("Totale Power: " + CheckAvailablePower(isFromShip).ToString() + POWER_UNIT, true, RenderHandler.ColorPalette.LightBlue);
            builder.AddLine("Totale Use: " + CheckCurrentPowerUsage(isFromShip).ToString() + POWER_UNIT, true, RenderHandler.ColorPalette.LightRed);
            builder.Add("Totale Energy: ", RenderHandler.ColorPalette.LightCyan);
            builder.AddProgressBar((float)totalEnergy / (float)totalEnergyMax, 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan);
            builder.AddLine("(" + totalEnergy.ToString()+ "/" + ((float)totalEnergyMax).ToString() +"kJ)", true, RenderHandler.ColorPalette.LightCyan);
        }
    }
    public static bool IsAvailableEnergyFromItem(GameItem powerSourceItem)
    {
        // True for any tagged cell, whatever its charge.
        return powerSourceItem.IsTag(POWER_SOURCE_ITEM_TAG);
    }
    public static int GetAvailableEnergyFromItem(GameItem powerSourceItem, bool useBandwidth = true)
    {
        // Returns min(bandwidth, charge) when useBandwidth is true, the raw charge otherwise, and
        // 0 for untagged items. Example: bandwidth 5 with charge 3 gives 3, and with charge 40
        // gives 5.
        if (powerSourceItem.IsTag(POWER_SOURCE_ITEM_TAG))
        {
            var bandwidth = powerSourceItem.GetTagReadonly(POWER_SOURCE_ITEM_BANDWIDTH).GetInt();
            var energy = powerSourceItem.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
            if (bandwidth < energy && useBandwidth)
            {
                return bandwidth;
            }
            return energy;
        }
        return 0;
    }
    public static void ChargeBattery(GameItem gameItem)
    {
        // Per-turn self-recharge that acts only when the recharge tag is enabled, as InitRecharge
        // sets; it adds the rate and clamps to capacity. Example: 95/100 at rate 4 gives 99, then
        // 100. Unlike the amount overload it skips the disposable, converter, hypertech and
        // blackout checks and doesn't refresh the sprite.
        if (gameItem.IsTag(POWER_SOURCE_ITEM_RECHARGE))
        {
            var energy = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
            var max = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_MAX_ENERGY).GetInt();
            var recharge = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_RECHARGE).GetInt();
            if (energy + recharge <= max)
            {
                gameItem.ModifyTag(POWER_SOURCE_ITEM_ENERGY, state => { state.SetInt(energy + recharge); });
            }
            else
            {
                gameItem.ModifyTag(POWER_SOURCE_ITEM_ENERGY, state => { state.SetInt(max); });
            }
        }
    }
    /// <summary>
    /// Adds amount up to capacity. Disposable cells, current converters and hypertech batteries are
    /// left alone, and so is every cell while a blackout event affects the player, unless
    /// ignoreBlackout is set.
    /// </summary>
    public static void ChargeBattery(GameItem gameItem, int amount, bool ignoreBlackout = false)
    {
        // Disposable 
        if (IsDisposablePowerSource(gameItem) || CurrentConverterHelper.IsCurrentConverter(gameItem))
        {
            return;
        }
        if (HypertechBatteryHelper.IsHypertechBattery(gameItem))
        {
            return;
        }
        // Blackout
        if (!ignoreBlackout && StoreStation.Instance.storeEventManager.IsBlackoutEventActive() && StoreStation.Instance.storeEventManager.IsPlayerAffectedByBlackout())
        {
            return;
        }
        var energy = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
        var max = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_MAX_ENERGY).GetInt();

        // Clamp example: 90/100 plus 25 stores 100, not 115.
        if (energy + amount <= max)
        {
            gameItem.ModifyTag(POWER_SOURCE_ITEM_ENERGY, state => { state.SetInt(energy + amount); });

        }
        else
        {
            gameItem.ModifyTag(POWER_SOURCE_ITEM_ENERGY, state => { state.SetInt(max); });
        }
        var newEnergyValue = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
        // The sprite is refreshed on both branches, even when charge was already at capacity.
        UpdateEnergyCreditSprite(gameItem);
    }
    public static void InitRecharge(GameItem gameItem, int rechargeRate)
    {
        // Enabling the recharge tag is what makes ChargeBattery(GameItem) act on this cell during
        // HandlePower.
        gameItem.ModifyTag(POWER_SOURCE_ITEM_RECHARGE, state => { state.Enable().SetInt(rechargeRate); });
        gameItem.EnableTag(BREEDER_POWER_SOURCE_ITEM_TAG, false);
    }
    
    /// <summary>
    /// HandlePower calls this on the whole pool each turn; items without the recharge tag are
    /// skipped inside ChargeBattery.
    /// </summary>
    public static void ChargeAllRechargable(List<GameItem> powerSources)
    {
        foreach (GameItem source in powerSources)
        {
            ChargeBattery(source);
        }
    }
    public static int GetPowerSourceItemValue(GameItem gameItem)
    {
        // Value is the charge, optionally scaled by an integer percent, plus unitBaseValue, cast
        // to int. Example: 80 kJ at 50 percent with base 10 gives 40 + 10 = 50; integer division
        // drops fractions, so 3 kJ at 50 percent adds 1.
        if (gameItem.IsTag(POWER_SOURCE_ITEM_TAG))
        {
            int value = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
            if (gameItem.IsTag(POWER_SOURCE_ITEM_VALUE_PERCENT_INT))
            {
                value = (value * gameItem.GetTagReadonly(POWER_SOURCE_ITEM_VALUE_PERCENT_INT).GetInt())/100;
            }
            return (int)(value + gameItem.unitBaseValue);
        }
        return 0;
    }

    public static void SetPowerSourceValuePercent(GameItem gameItem, int valuePercent)
    {
        // Enabling this tag turns on the percent scaling in GetPowerSourceItemValue.
        gameItem.ModifyTag(POWER_SOURCE_ITEM_VALUE_PERCENT_INT, state => { state.Enable().SetInt(valuePercent); });
    }


    public static void InitDisposable(GameItem gameItem)
    {
        // Marks a cell that ChargeBattery(GameItem, int) won't charge and whose tooltip says it
        // cannot be recharged.
        gameItem.EnableTag(POWER_SOURCE_ITEM_DISPOSABLE_TAG, false);
    }
    public static bool IsDisposablePowerSource(GameItem gameItem)
    {
        // A null item counts as not disposable.
        if (gameItem == null) return false;

        return gameItem.IsTag(POWER_SOURCE_ITEM_DISPOSABLE_TAG);
    }

    public static void RandomizedEnergyCredit(GameItem gameItem)
    {
        // Sets charge to a value from RNG.GetRandomInt between 0 and capacity; items without the
        // cell tag are left unchanged.
        if (gameItem.IsTag(POWER_SOURCE_ITEM_TAG))
        {
            var maxEnergy = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_MAX_ENERGY).GetInt();
            int randomizedEnergyValue = RNG.GetRandomInt(0, maxEnergy);
            gameItem.ModifyTag(POWER_SOURCE_ITEM_ENERGY, state => { state.Enable().SetInt(randomizedEnergyValue); });
        }

    }
    /// <summary>
    /// Current converters and hypertech batteries go to their own helpers before the plain cell
    /// path. A plain cell loses amount only when its charge covers all of it, with no bandwidth
    /// cap; otherwise nothing is taken and false is returned. Example: a 10 kJ cell drawing 10 is
    /// left at 0 and returns true, while drawing 11 returns false.
    /// </summary>
    public static bool DrawPowerSource(GameItem gameItem, int amount)
    {
        if (CurrentConverterHelper.IsCurrentConverter(gameItem))
        {
            return CurrentConverterHelper.Supply(gameItem, amount);
        }
        if (HypertechBatteryHelper.IsHypertechBattery(gameItem))
        {
            return HypertechBatteryHelper.CanSupply(gameItem, amount);
        }

        if (gameItem.IsTag(POWER_SOURCE_ITEM_TAG))
        {
            var energy = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
            var max = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_MAX_ENERGY).GetInt();

            if (energy - amount >= 0)
            {
                gameItem.ModifyTag(POWER_SOURCE_ITEM_ENERGY, state => { state.SetInt(energy - amount); });
                UpdateEnergyCreditSprite(gameItem);
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Makes the same decision as DrawPowerSource without changing any charge, and returns false
    /// for null.
    /// </summary>
    public static bool CanDrawPowerSource(GameItem gameItem, int amount)
    {
        if (gameItem == null) return false;

        if (CurrentConverterHelper.IsCurrentConverter(gameItem))
        {
            return CurrentConverterHelper.CanSupply(gameItem, amount);
        }
        if (HypertechBatteryHelper.IsHypertechBattery(gameItem))
        {
            return HypertechBatteryHelper.CanSupply(gameItem, amount);
        }

        if (gameItem.IsTag(POWER_SOURCE_ITEM_TAG))
        {
            var energy = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_ENERGY).GetInt();
            var max = gameItem.GetTagReadonly(POWER_SOURCE_ITEM_MAX_ENERGY).GetInt();

            if (energy - amount >= 0)
            {
                return true;
            }
            return false;
        }
        return false;
    }
}
