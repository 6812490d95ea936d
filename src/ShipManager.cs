/*
 * Holds the player's ship item and its travel, event and docking state, and answers questions
 * about everything on board. Each query collects every item below the ship with
 * GraphUtils.FindAllChildrenType and matches tags or identifiers, so results follow that traversal
 * order. StartTransit resets the scene, events and log, sets the ETA and destination, builds
 * navigation and saves. With no travel time it calls EndTransit at once, which sets up a station
 * raid when the destination is a station. Dock and Undock switch between the raid and the ship
 * scene, and resource methods sum or deduct tagged values across items.
 */
using System.Collections.Generic;
using System.Linq;

public class ShipManager
{
    // Reference to the ship scene instance (set at construction, no runtime lookups needed)
    private readonly ShipScene shipScene;

    /// <summary>
    /// Root of the item graph the queries walk. SaveManager.Load replaces it.
    /// </summary>
    public GameItem ship { get; set; } = null;

    public EventData currentEvent { get; set; } = null;
    public bool hasEventRun { get; set; }

    public bool isTransit { get; set; }
    /// <summary>
    /// Set by StartTransit. A value of 0 or less ends the transit in the same call.
    /// </summary>
    public int transitETA { get; set; }

    public bool isDocked { get; set; }

    public OverworldPOI nextPOI { get; set; }

    // Constructor takes dependencies as parameters for explicit initialization order
    public ShipManager(ShipScene shipScene)
    {
        this.shipScene = shipScene;
    }

    /// <summary>
    /// The station is cleared before the ship scene restarts. The game is saved after the event,
    /// log, transit and navigation state are reset, and before any immediate EndTransit.
    /// </summary>
    public ShipManager StartTransit(int eta, OverworldPOI nextPOI)
    {
        // Safety: clear the station now that we will restart with the ship
        GameMaster.current.raidManager.ClearStation();

        // Reload the ship scene
        shipScene.StartShip(ship);

        // Delete any current events
        if (currentEvent != null) currentEvent.ForceEnd();
        // Cleared even when no event was running, so a later SetEvent starts from nothing.
        currentEvent = null;
        // Clear the event log
        OverlayHandler.current.ClearEventLog();
        hasEventRun = false;

        // Start it
        isTransit = true;
        transitETA = eta;

        // Start docked
        isDocked = false;

        // Set up the dest
        this.nextPOI = nextPOI;

        // Prepare the events
        OverlayHandler.current.CreateNav(NavigationHelper.ScanForEncounters());

        // Save the game before starting
        SaveManager.Save();

        // If no transit time, then don't
        if (transitETA <= 0)
        {
            // With eta 0 the save above runs first, then the station, if any, is initialized right
            // away.
            EndTransit();
        }
        return this;
    }

    /// <summary>
    /// For a destination that is not a station, this only clears the transit flag.
    /// </summary>
    public ShipManager EndTransit()
    {
        isTransit = false;

        if (nextPOI is OverworldStation station) {
            if (station.generatedStation == null) {
                // Should normally be generated as you enter, but lets make
                // sure it's already generated before you dock.
                station.PrepareEncounter(forceTrade: true);
            }

            // Now start the station event
            GameMaster.current.raidManager.InitStation(station.generatedStation);
        }
        
        return this;
    }

    /// <summary>
    /// Any running event is force-ended first. A null eventData is accepted through ?. and still
    /// sets hasEventRun and pushes the overlay.
    /// </summary>
    public ShipManager SetEvent(EventData eventData)
    {
        if (currentEvent != null) currentEvent.ForceEnd();
        currentEvent = eventData;
        currentEvent?.ValidateState();
        hasEventRun = true;

        // Push the current event on screen
        OverlayHandler.current.PushEvent();

        return this;
    }

    /// <summary>
    /// Assigns the ship before restarting the scene, so the scene starts with the new item.
    /// </summary>
    public ShipManager StartShip(GameItem ship)
    {
        this.ship = ship;

        // Reload the ship scene
        shipScene.StartShip(ship);

        return this;
    }

    /// <summary>
    /// Resets the ship scene instead of restarting it, and resumes the raid.
    /// </summary>
    public ShipManager Dock()
    {
        // Reload the ship scene
        shipScene.Reset();

        // Station is either still loaded, or we are on a station already
        // (station-in-station), so unlock the raid before reloading.
        GameMaster.current.raidManager.ResumeRaid();

        // Update docked flag
        isDocked = true;

        return this;
    }

    /// <summary>
    /// Leaves the raid before restarting the ship scene with the current ship.
    /// </summary>
    public ShipManager Undock()
    {
        GameMaster.current.raidManager.LeaveRaid();

        // Reload the ship scene
        shipScene.StartShip(ship);

        // Update docked flag
        isDocked = false;

        return this;
    }

    /// <summary>
    /// Counts matching items, not their unitCount. A single stack of 5 counts as 1 toward quantity.
    /// </summary>
    public bool IsShipHaveItem(string identifier, int quantity = 1)
    {
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(ship);

        int counter = 0;
        foreach (GameItem item in items)
        {
            if (item.identifier.Equals(identifier))
            {
                counter ++;
                if (counter >= quantity) return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Destroys each match as it is counted. If only 2 of 3 requested items exist, both are
    /// destroyed and false is returned.
    /// </summary>
    public bool RemoveItemFromShip(string identifier, int quantity = 1)
    {
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(ship);

        int counter = 0;
        foreach (GameItem item in items)
        {
            if (item.identifier.Equals(identifier))
            {
                counter++;
                item.Destroy();
                if (counter >= quantity) return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sums the current mining power tag of every mining-drill item. The result is 0 when there are
    /// none.
    /// </summary>
    public int GetShipMiningCapacity()
    {
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(ship);

        int result = 0;
        foreach (GameItem item in items)
        {
            if (item.IsTag("MINING_DRILL_SYSTEM"))
            {
                result += item.GetTagReadonly("CURRENT_MINING_POWER_INT").GetInt();
            }
        }

        return result;
    }

    // Sums the salvage power of every salvage gantry on the ship.
    public int GetShipSalvageCapacity()
    {
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(ship);

        int result = 0;
        foreach (GameItem item in items)
        {
            if (item.IsTag("SALVAGE_GANTRY_SYSTEM"))
            {
                result += item.GetTagReadonly("CURRENT_SALVAGE_POWER_INT").GetInt();
            }
        }

        return result;
    }

    /// <summary>
    /// Only the first hull-tagged item in traversal order takes damage. Returns false when the ship
    /// has no hull.
    /// </summary>
    public bool DamageHull(int amount)
    {
        // Find hull
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(ship);

        GameItem hull = null;
        foreach (GameItem item in items)
        {
            if (item.IsTag("SYSTEM_TAG_HULL"))
            {
                hull = item; break;
            }
        }

        if (hull == null) return false;
        return HullHelper.DamageHull(hull, amount);
    }

    // Helper function for hull repair, returns 0 if we could not find the Hull or the ship has full health
    public int CheckMissingHullPoint()
    {
        // Find hull
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(ship);

        GameItem hull = null;
        foreach (GameItem item in items)
        {
            if (item.IsTag("SYSTEM_TAG_HULL"))
            {
                hull = item; break;
            }
        }

        if (hull == null) return 0;
        return HullHelper.GetMissingHull(hull);
    }

    /// <summary>
    /// Unlike the other hull helpers, this loops on after a match, so every hull-tagged item is
    /// repaired.
    /// </summary>
    public void RepairFullHull(bool juryRigged)
    {
        // Find hull
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(ship);

        GameItem hull = null;
        foreach (GameItem item in items)
        {
            if (item.IsTag("SYSTEM_TAG_HULL"))
            {
                hull = item; 
                if (juryRigged) {
                    /* Juryrigged repair is a permanent failing. Restore health
                     * up to original health - 1 point only. */
                    HullHelper.RepairHull(hull, 999);
                    HullHelper.RemoveMaxHull(hull, 1);
                } else {
                    HullHelper.RepairHull(hull, 999);
                }
            }
        }
    }

    /// <summary>
    /// Armor is subtracted from the hit before the hull takes damage. Amount 7 with armor 3 applies
    /// 4, and amount 2 with armor 3 applies 0. Health is read again after the damage. With no hull
    /// the result is (false, 0, 0, 0).
    /// </summary>
    public (bool died, int health, int armor, int remainingDamage) DamageHullVerbose(int amount)
    {
        // Find hull
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(ship);

        GameItem hull = null;
        foreach (GameItem item in items)
        {
            if (item.IsTag("SYSTEM_TAG_HULL"))
            {
                hull = item;
                int health = hull.GetTagReadonly("HULL_INTEGRITY_INT").GetInt();
                int armor = hull.GetTagReadonly("HULL_ARMOR_INT").GetInt();
                int remainingDamage = 0;
                if (amount > armor) {
                    remainingDamage = amount - armor;
                }

                bool died = HullHelper.DamageHull(hull, remainingDamage);
                health = hull.GetTagReadonly("HULL_INTEGRITY_INT").GetInt();
                return (died, health, armor, remainingDamage);
            }
        }
        return (false, 0, 0, 0);
    }

    public int GetTotalAvailableEnergyCredit()
    {
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(ship);

        // Warning: Do not use PowerHelper.GetAvailableEnergyFromSystem!!!
        // It will silently fail to add any rich sources of energy (breeders)
        // to the credit since they are not designated as "power_source_item"
        int result = 0;
        foreach (GameItem item in items)
        {
            if (item.IsTag("power_source_item"))
            {
                result += item.GetTagReadonly("power_source_item_energy").GetInt();
            }
        }

        return result;
    }

    /// <summary>
    /// Adds unit counts, so fuel is measured in units across all fuel stacks.
    /// </summary>
    public int GetTotalAvailableFuel()
    {
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(ship);

        int result = 0;
        foreach (GameItem item in items)
        {
            if (item.IsTag("EXOTIC_FUEL_TAG"))
            {
                result += item.unitCount;
            }
        }

        return result;
    }

    /// <summary>
    /// Drains fuel stacks in traversal order. Needing 5 from stacks of 3 and 4 destroys the first
    /// and leaves the second at 2. An exact match destroys the stack and returns true. When total
    /// fuel falls short, every stack is destroyed and false is returned.
    /// </summary>
    public bool RemoveExoticFuel(int amountToRemove)
    {
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(ship);

        foreach (GameItem item in items)
        {
            if (item.IsTag("EXOTIC_FUEL_TAG"))
            {
                if (amountToRemove < item.unitCount)
                {
                    item.unitCount -= amountToRemove;
                    return true;
                }
                else
                {
                    amountToRemove -= item.unitCount;
                    item.Destroy();
                    if (amountToRemove == 0) return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Drains breeders before other power sources. Removing 10 from a breeder with 6 and another
    /// source with 8 empties the breeder and takes 4 from the other, then returns true. An amount
    /// equal to one item's energy is removed in the else branch and returns true. If total energy
    /// falls short, every source is emptied and false is returned.
    /// </summary>
    public bool RemoveEnergyCredit(int amountToRemove)
    {
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(ship);
        List<GameItem> powerSourceItems = new List<GameItem>();

        foreach (GameItem item in items)
        {
            if (item.IsTag("power_source_item"))
            {
                powerSourceItems.Add(item);
            }
        }

        int eachDeductAmount = 0;

        // First, we remove energy from breeders
        foreach (GameItem item in powerSourceItems)
        {
            if (item.IsTag("BREEDER_POWER_SOURCE_ITEM_TAG"))
            {
                eachDeductAmount = PowerHelper.GetAvailableEnergyFromItem(item, false);
                if (amountToRemove > eachDeductAmount)
                {
                    PowerHelper.TryRemoveEnergy(item, eachDeductAmount, false);
                    amountToRemove -= eachDeductAmount;
                }
                else 
                {
                    PowerHelper.TryRemoveEnergy(item, amountToRemove, false);
                    return true;
                }
            }
        }

        // Then we deduct from everything else
        foreach (GameItem item in powerSourceItems)
        {
            if (!item.IsTag("BREEDER_POWER_SOURCE_ITEM_TAG"))
            {
                eachDeductAmount = PowerHelper.GetAvailableEnergyFromItem(item, false);
                if (amountToRemove > eachDeductAmount)
                {
                    PowerHelper.TryRemoveEnergy(item, eachDeductAmount, false);
                    amountToRemove -= eachDeductAmount;
                }
                else
                {
                    PowerHelper.TryRemoveEnergy(item, amountToRemove, false);
                    return true;
                }
            }
        }

        return false;
    }

    public List<GameCharacterItem> GetCrew()
    {
        List<GameCharacterItem> characters = GraphUtils.FindAllChildrenType<GameCharacterItem>(ship);
        // Dead characters are dropped, so only living crew are returned.
        characters.RemoveAll(s => s.isDead);

        return characters;
    }

    public bool IsShipArmed()
    {
        List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(ship);

        foreach (GameItem item in items)
        {
            if (item.IsTag("SYSTEM_TAG_WEAPON"))
            {
                return true;
            }
        }

        return false;
    }

    public (int contrabandCountFound, int contrabandValue) InspectCargoHold()
    {
        List<GameItem> contrabandItems = ContrabandHelper.FindAllContrabandItem(ship, false);
        int contrabandNumber = contrabandItems.Count;
        int contrabandValue = ContrabandHelper.GetContrabandValue(contrabandItems);

        // Contraband is disposed of only when the check reports it found. Otherwise (0, 0) is
        // returned and the items stay aboard.
        if (ContrabandHelper.CheckIfContrabandWasFound(ship, contrabandValue))
        {
            ContrabandHelper.DisposeContraband(contrabandItems);
            return (contrabandNumber, contrabandValue);
        }
        else
        {
            return (0, 0);
        }
    }
}
